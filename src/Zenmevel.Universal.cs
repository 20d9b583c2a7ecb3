/*
 * Gives a map unit its AI chase targeting, its per-planet guard cap check, its cursor hover test,
 * its enemy test, its drawing and its border colour. TryToFindAIGuardPostToChase searches planets
 * breadth-first outward from the unit's planet and stores the first command post it can use in
 * TargetOfGalaxyWideChase. SetCursorIsOver and Render apply the same visibility rules: full cloak
 * hides the unit unless it is on the viewing player's team. At far zoom, hover and drawing use
 * screen-space icons. Otherwise they use world-space positions and radii. CalculateBorderColor
 * supplies the far-zoom icon tint, and GetLinesLayer maps ownership and transparency to a draw
 * layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ForegroundObject
{
    public void TryToFindAIGuardPostToChase()
    {
        // Without a current planet there is no place to start the search, so the chase target is
        // left as it was.
        if ( CurrentPlanet == null ) return;
        // The scratch list is kept on the object and reused on every call. It is emptied first so
        // that the search starts from the current planet alone.
        TryToFindHumanCommandStationToChase_tempList.Clear();
        TryToFindHumanCommandStationToChase_tempList.Add( CurrentPlanet );
        //go through all planets that are up for consideration here, doing an
        //iterative breadth-first search closer and closer to planets that have
        //human command stations
        Planet planet, otherLinkedPlanet;
        ForegroundObject commandPost;
        // The list grows while it is being walked, and Count is read again on each pass. Planets
        // are therefore visited in breadth-first order, nearest hops first. Because the Contains
        // check stops duplicates, each planet is visited at most once, so the loop ends on any
        // finite set of links.
        for ( int i = 0; i < TryToFindHumanCommandStationToChase_tempList.Count; i++ )
        {
            planet = TryToFindHumanCommandStationToChase_tempList[i];
            // A planet with no command posts and no links gives nothing to check and nothing to
            // expand, so it is skipped.
            if ( planet.CommandPosts.Count <= 0 && planet.LinkedPlanets.Count <= 0 ) continue;
            bool isFound = false;
            // isFound stops the scan at the first usable post, so on the nearest planet that has
            // one, the lowest-index eligible post wins.
            for ( int j = 0; j < planet.CommandPosts.Count && !isFound; j++ )
            {
                commandPost = planet.CommandPosts[j];
                // A post that is temporarily invincible cannot usefully be chased, so the scan
                // moves on to the next post on the same planet.
                if ( commandPost.GetHasTemporaryInvincibility() ) continue;
                switch ( commandPost.UnitData.Immutable.Type )
                {
                    case ForegroundObjectType.WormholeCommandPost: 
                    case ForegroundObjectType.AIWarpCounterattackGuardPost:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostII:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostIII:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostIV:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostV:
                        //nope, this is an AI command post
                        break;
                    // Any post type not listed above counts as a target. Only wormhole posts and
                    // the five warp counterattack guard post tiers are passed over.
                    default:
                        //sweet, we have found one! go!
                        TargetOfGalaxyWideChase = commandPost;
                        isFound = true;
                        break;
                }
            }
            // The search stops as soon as TargetOfGalaxyWideChase holds a value. If nothing is
            // found, the linked planets are queued and the scratch list is cleared once the loop
            // ends.
            if ( TargetOfGalaxyWideChase != null ) break;
            //nope, nothing of note... find linked planets
            for ( int j = 0; j < planet.LinkedPlanets.Count; j++ )
            {
                otherLinkedPlanet = planet.LinkedPlanets[j];
                if ( !TryToFindHumanCommandStationToChase_tempList.Contains( otherLinkedPlanet ) )
                {
                    TryToFindHumanCommandStationToChase_tempList.Add( otherLinkedPlanet );
                }
            }
            //move on to thex next chunk
        }
        //having not found anything after all that, get out
        TryToFindHumanCommandStationToChase_tempList.Clear();
    }

    /// <summary>
    /// Tells whether another unit of ProposedType may join this unit as a guard. Only AI-owned
    /// units that coordinate no ships are limited. The limit is the type's AIPerPlanetShipCap,
    /// counted against idle matching units already on the current planet.
    /// </summary>
    public bool GetCanHaveAdditionalGuardOfType( ForegroundObjectType ProposedType )
    {
        // A missing player or a non-AI owner never faces the cap.
        if ( UnitData.Player == null || UnitData.Player.Type != PlayerType.AI ) {
            return true;
        }
        // A unit that already coordinates ships is let through without counting.
        if ( CoordinatedShips != null && CoordinatedShips.Count > 0 ) return true;

        // The enum value is used directly as an index into the player's unit type table.
        ForegroundUnitType exampleType = UnitData.Player.UnitTypes[(int)ProposedType];
        int limit = exampleType.Immutable.AIPerPlanetShipCap;
        // A cap of zero or less means no limit, and so does having no current planet. In both
        // cases the method returns true.
        if (limit > 0 && CurrentPlanet != null)
        {
            int found = 0;
            List<ForegroundObject> list;
            ForegroundObject cand;
            for (int i = 0; i < CurrentPlanet.AllUnitLists.Length; i++)
            {
                list = CurrentPlanet.AllUnitLists[i];
                for (int j = 0; j < list.Count; j++)
                {
                    cand = list[j];
                    if (cand.UnitData.Immutable.Type != exampleType.Immutable.Type) continue;
                    // Only loose units count toward the cap: AI-owned or minor-faction units that
                    // neither coordinate nor are coordinated, are not on a galaxy-wide chase, and
                    // are roaming the planet or guarding something. Example: with a cap of 3, two
                    // such units give true, and a third gives false.
                    if ((cand.UnitData.Player.Type == PlayerType.AI || cand.ActionStatus == ActionStatus.MinorFaction)
                        && cand.CoordinatingShip == null
                        && (cand.CoordinatedShips == null || cand.CoordinatedShips.Count <= 0)
                        && cand.TargetOfGalaxyWideChase == null
                        && (cand.AIBehaviorType == AIBehaviorType.PlantaryRoamer || cand.GuardingObject != null)
                        )
                    {
                        found++;
                        // Counting stops as soon as the cap is reached, because only whether it is
                        // reached matters.
                        if (found >= limit) break;
                    }
                }
                if (found >= limit) break;
            }
            if (found >= limit) return false;
        }
        return true;
    }


    /// <summary>
    /// Resets the hover flag and the turn marker that SetCursorIsOver uses to throttle its
    /// recomputation.
    /// </summary>
    public void ClearCursorIsOver()
    {
        CursorIsOver = false;
        lastCursorIsOverTurn = 0;
    }
    public void SetCursorIsOver( bool IsFarZoom, bool OverrideLastTurn )
    {
        // While a turn is not pending, the hover test runs at most once per game turn during
        // normal running, unless OverrideLastTurn forces it. Example: if the marker is 10 and the
        // turn is 10, the old value is kept. At turn 11 the test runs again. While waiting on the
        // next turn, the marker is not touched and every call recomputes.
        if ( !Game.Instance.WaitingOnNextTurn )
        {
            if ( lastCursorIsOverTurn >= Game.Instance.Turn && Game.Instance.RunStatus == RunStatus.Running && !OverrideLastTurn && Game.Instance.RunStatus != RunStatus.Paused ) return; //can reduce some processing time with this
            lastCursorIsOverTurn = Game.Instance.Turn;
        }


        // Ship modules are never hoverable at far zoom. Render does not draw them there either.
        if ( IsFarZoom && this.UnitData.Immutable.ShipType == ShipType.ShipModule )
        {
            CursorIsOver = false;
            return;
        }

        // The visibility gates apply only to units outside the viewing player's team. A fully
        // cloaked unit can never be hovered.
        if ( !Player.AreSameTeam( UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
        {
            if ( CloakingLevel == CloakingLevel.Full )
            {
                CursorIsOver = false;
                return;
            }
            else if ( Game.Instance.currentVisNonSim != FoWVisibilityType.Visible )
            {
                // When the view is not fully visible, moving units and modules are hidden. So is a
                // stationary unit, unless its current planet or its cold storage planet was
                // scouted at or after the second the unit appeared. Example: a unit that appeared
                // at second 100 on a planet last scouted at 120 stays hoverable. If both planets
                // are null, the unit is hidden.
                if ( ( UnitData.MoveSpeed > 0 || UnitData.Immutable.ShipType == ShipType.ShipModule )
                    || ( ( CurrentPlanet == null || ExistedSinceGameSecond > CurrentPlanet.LastScoutedGameSecond )
                    && ( ColdStoragePlanet == null || ExistedSinceGameSecond > ColdStoragePlanet.LastScoutedGameSecond ) ) )
                {
                    CursorIsOver = false;
                    return;
                }
            }
        }
        if (IsFarZoom )
        {
            // At far zoom the icon's screen position is compared with the mouse screen point,
            // using the sprite's half height as the hit radius.
            ZenmevelPoint cursorLocation = Game.Instance.PointToCursor( LocationCenter );
            int halfDim = UnitData.Immutable.Animator.FarZoomImage.SpriteHalfHeight; //SpriteHalfWidth == SpriteHalfHeight
            int distanceBetweenCenterPlanetAndMouse = Mat.ApproxDistanceBetweenPointsFast( ZenmevelMouseInput.NonGUIInstance.ScreenPoint, cursorLocation, halfDim );

            CursorIsOver = ( distanceBetweenCenterPlanetAndMouse <= halfDim );
        }
        else
        {
            // At normal zoom the test is done in world units against the unit's lone radius.
            int distanceToMouse = Mat.ApproxDistanceBetweenPointsFast( ZenmevelMouseInput.NonGUIInstance.WorldPoint, LocationCenter, UnitData.Immutable.LoneUnitRadius );
            
            CursorIsOver = ( distanceToMouse <= UnitData.Immutable.LoneUnitRadius);
        }
    }
    /// <summary>
    /// Units on different teams are always enemies. On the same team, units with the same minor
    /// faction stance are never enemies. Differing stances are resolved by the tables below, and
    /// any stance pair not listed returns false.
    /// </summary>
    private bool IsEnemyOf( ForegroundObject OtherShip )
    {
        if ( !Player.AreSameTeam( UnitData.PlayerNumber, OtherShip.UnitData.PlayerNumber ) )  return true;
        if ( UnitData.Immutable.MinorFactionStance != OtherShip.UnitData.Immutable.MinorFactionStance )
        {
            switch ( UnitData.Immutable.MinorFactionStance )
            {
                case MinorFactionStance.AIAlly:
                    switch ( OtherShip.UnitData.Immutable.MinorFactionStance )
                    {
                        // An AI ally is hostile to a non-faction unit only when that unit's player
                        // is not AI.
                        case MinorFactionStance.NeverAMinorFaction: return ( OtherShip.UnitData.Player.Type != PlayerType.AI );
                        case MinorFactionStance.AllyToAll: return false;
                        case MinorFactionStance.EnemyToAll: return true;
                        case MinorFactionStance.PlayerAlly: return true; 
                    }
                    break;
                case MinorFactionStance.AllyToAll: return false;
                case MinorFactionStance.EnemyToAll: return true;
                case MinorFactionStance.NeverAMinorFaction:
                    switch ( OtherShip.UnitData.Immutable.MinorFactionStance )
                    {
                        case MinorFactionStance.AIAlly: return true;
                        case MinorFactionStance.AllyToAll: return false;
                        case MinorFactionStance.EnemyToAll: return true;
                        // A non-faction unit is hostile to a player ally only when this unit's own
                        // player is AI.
                        case MinorFactionStance.PlayerAlly: return ( UnitData.Player.Type == PlayerType.AI );
                    }
                    break;
                case MinorFactionStance.PlayerAlly:
                    switch ( OtherShip.UnitData.Immutable.MinorFactionStance )
                    {
                        case MinorFactionStance.NeverAMinorFaction: return ( OtherShip.UnitData.Player.Type == PlayerType.AI );
                        case MinorFactionStance.AllyToAll: return false;
                        case MinorFactionStance.EnemyToAll: return true;
                        case MinorFactionStance.AIAlly: return true;
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Drawing is split into phases. Phase 0 draws underlays, and phase 1 and above draw the ship.
    /// Both zoom modes return early so the branches never mix.
    /// </summary>
    public void Render( UnityRenderer R, int RenderPhase, DrawLayer Layer )
    {
        CloakingLevel localCloak = CloakingLevel;
        // The test-mode highlight key treats every unit as friendly, which makes cloaked minor
        // factions visible.
        bool pretendToBeOnTeam = GetIsOnPlayersTeam( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) );
        if ( Game.Instance.TestMode )
        {
            if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.HighlightMinorFactions] ) pretendToBeOnTeam = true;
        }
        if ( localCloak == CloakingLevel.Full && !pretendToBeOnTeam )
        {
            return; //skip rendering this this otherwise
        }
        if ( R.IsFarZoom )
        {
            // At far zoom, dead, removed and module units are not drawn at all.
            if ( Health <= 0 || ToBeRemoved ) return;
            if ( this.UnitData.Immutable.ShipType == ShipType.ShipModule ) return;
            //ORDER:
            //Underlays
            //Ship Icon
            //border
            ZenmevelPoint loc = Game.Instance.PointToCursor( LocationCenter );
            // Phase 0 draws the stealth silhouette and the selection circle underneath the icon.
            // Only phase 1 draws anything above; higher phases draw nothing at far zoom.
            if ( RenderPhase == 0 )
            {
                //render the stealth silhouette, which is a bit bigger than the ship
                if ( localCloak != CloakingLevel.None ) //this should be sort- of accurate
                    UnitData.Immutable.FarZoomCircle.RenderStealth( R, loc, ColorMath.White, DrawFrom.CenterScreen, DrawLayer.FarZoomShipUnderlaysBySeriesSorted );

                if ( isSelectedNonSim && Game.Instance.IsHUDEnabled )
                    UnitData.Immutable.FarZoomCircle.Render( R, loc, ColorMath.White, true, DrawFrom.CenterScreen, DrawLayer.FarZoomShipUnderlaysBySeriesSorted );
            }
            else if ( RenderPhase >= 1 && ( localCloak == CloakingLevel.None || pretendToBeOnTeam ) )
            {
                if ( RenderPhase == 1 )
                {
                    // The icon is tinted by CalculateBorderColor and faded by FadeInAmount. It is
                    // rotated only for types whose far-zoom image rotates, using the sim rotation
                    // minus the image offset converted to degrees. Its inner part is gray when
                    // buying is disabled.
                    UnitData.GetCurrentFarZoomIcon( ActionStatus ).Render( R, loc.X, loc.Y, CalculateBorderColor(), FadeInAmount, UnitData.Immutable.Animator.FarZoomImageRotates ? (RotationRadiansSim - UnitData.Immutable.Animator.FarZoomImageRotationOffsetRadians).ToFloatNonSimRadiansToDegrees() : 0, IsBuyQueueEnabled ? ColorMath.White : ColorMath.A100Gray, Layer );
                    if ( ProtectingForceField != null )
                        UnitData.Immutable.FarZoomCircle.RenderForce( R, loc, ColorMath.White, DrawFrom.CenterScreen, DrawLayer.FarZoomShipUnderlaysBySeriesSorted );
                }
            }
            return;
        }
        if ( RenderPhase == 0 )
        {
            // The circle is fully opaque only when the unit is selected and all selection circles
            // are shown. In every other shown case it uses the partly transparent player colour.
            if ( ( IsSelectedNonSim || Game.Instance.ShowAllSelectionCircles ) && Game.Instance.IsHUDEnabled )
            {
                UnitData.Immutable.LoneUnitRadiusCircle
                    .Render( R, this.locationCenter, !IsSelectedNonSim || !Game.Instance.ShowAllSelectionCircles ? UnitData.GetPlayerColorPartTrans( ActionStatus == ActionStatus.MinorFaction ) : UnitData.GetPlayerColor( ActionStatus == ActionStatus.MinorFaction ),
                    true, DrawFrom.CenterGameUnits, DrawLayer.MainShipUnderlaysBySeriesSorted );
            }
            if ( localCloak != CloakingLevel.None )
                UnitData.Immutable.LoneUnitRadiusCircle.RenderStealth( R, this.locationCenter,
                    ColorMath.White,
                    DrawFrom.CenterGameUnits, DrawLayer.MainShipUnderlaysBySeriesSorted );
            if ( localCloak == CloakingLevel.None || pretendToBeOnTeam )
            {
                if ( UnitData.Immutable.HasBuildQueue && BuildImage != null && StoredBuildMetal > FInt.Zero && NextBuildUnitData != null )
                {
                    // The build image fades in with progress. Alpha is 255 times the build
                    // percent, clamped to 0–255. Example: 40% gives 102.
                    int colorAmount = ( (FInt)255 * UnitData.GetBuildPercent( StoredBuildMetal ) ).IntValue;
                    if ( colorAmount > 255 ) colorAmount = 255;
                    else if ( colorAmount < 0 ) colorAmount = 0;
                    R.DrawImage( this.BuildImage, locationCenter.X, locationCenter.Y,
                        ColorMath.FromARGB( colorAmount, ColorMath.White ), ShaderType.Normal,
                        this.rotationDegreesNonSim, DrawFrom.CenterGameUnits, DrawLayer.MainShipUnderlaysBySeriesSorted );
                }
            }
            return;
        }

        // Only negative phase numbers reach this return, since phase 0 has already returned.
        if ( RenderPhase < 1 ) return;
        //NOTE: This is inside non-zoomed-out only!
        if ( localCloak == CloakingLevel.None || pretendToBeOnTeam)
        {
            // The red warning tint applies only when Circle.UseAltColorForBuilding is set. It
            // covers a paralysed unit, a unit stalled despite having speed, a unit that is
            // building or queued while failing to assist, or a unit without supply.
            bool areaInnerAltColor = ( ParalysisSeconds > 0 ||
                ( EffectiveMoveSpeed == 0 && UnitData.MoveSpeed > 0 ) ||
                ( ( IsSelfBuilding || NextBuildUnitData != null ) && IsFailingToAssist || !HasSupply ) ) && Circle.UseAltColorForBuilding;

            bool blackAreaInner = !IsBuyQueueEnabled;

            bool forceBlack = ActionStatus == ActionStatus.Zombie || ( ColdStoragePlanet != null && Game.Instance.DebugOutputOn );
            // With the HUD off, the ship is drawn plain, with no warning, zombie or paused tints.
            if ( !Game.Instance.IsHUDEnabled )
            {
                areaInnerAltColor = false;
                blackAreaInner = false;
                forceBlack = false;
            }
            if ( RenderPhase == 1 )
            {
                if ( UnitData.Immutable.Animator.Image != null )
                {
                    if ( UnitData.Immutable.Animator.SkipIfSmallerThan > 0)
                    {
                        // Tiny on-screen sprites are skipped. The size is the sprite width scaled
                        // by the current zoom, compared with the type's threshold.
                        int spriteScale = ( UnitData.Immutable.Animator.Image.SpriteWidth*Game.Instance.Zoom ).IntValue;
                        if ( spriteScale < UnitData.Immutable.Animator.SkipIfSmallerThan)
                        {
                            return;
                        }
                    }
                    // Tint priority is red warning, then black, then gray for a disabled buy
                    // queue, then white.
                    Color c = areaInnerAltColor ? ColorMath.Red : forceBlack ? ColorMath.Black : blackAreaInner ? ColorMath.A100Gray : ColorMath.White;

                    // While fading in, the tint's alpha is replaced by FadeInAmount.
                    if ( FadeInAmount < 255 )
                        c = ColorMath.FromARGB( FadeInAmount, c );

                    R.DrawImage( UnitData.Immutable.Animator.Image, locationCenter.X, locationCenter.Y,
                        c, ShaderType.Normal, this.rotationDegreesNonSim, DrawFrom.CenterGameUnits, DrawLayer.ShipsUnsorted );
                }
            }
            else if ( RenderPhase == 2 )
            {
                //render the color mask
                if ( UnitData.Immutable.Animator.ColorMaskImage != null ) 
                    R.DrawImage( UnitData.Immutable.Animator.ColorMaskImage, locationCenter.X, locationCenter.Y,
                        FadeInAmount < 255 ? ColorMath.FromARGB( FadeInAmount, UnitData.GetPlayerColor( ActionStatus == ActionStatus.MinorFaction ) ) : UnitData.GetPlayerColor( ActionStatus == ActionStatus.MinorFaction ),
                        ShaderType.Normal,
                        rotationDegreesNonSim, DrawFrom.CenterGameUnits, DrawLayer.ShipsUnsorted );
                // The force field ring is drawn on the overlay layer so that it sits above the
                // ship.
                if ( ProtectingForceField != null && UnitData.Immutable.LoneUnitRadiusCircle != null ) UnitData.Immutable.LoneUnitRadiusCircle.RenderForce( R, this.locationCenter, ColorMath.White, DrawFrom.CenterGameUnits, DrawLayer.MainShipOverlaysBySeriesSorted );
            }
        }
    }


    /// <summary>
    /// Picks the border tint in three steps. A zombie, or a cold-stored unit while debug output is
    /// on, is black and nothing else applies. Otherwise a stance or movement colour is chosen, and
    /// a final chain of overrides can replace it.
    /// </summary>
    public BorderColor CalculateBorderColor()
    {
        BorderColor result = BorderColor.Border;
        if ( ActionStatus == ActionStatus.Zombie || (ColdStoragePlanet != null && Game.Instance.DebugOutputOn ) )
        {
            result = BorderColor.Black;
        }
        else
        {
            // Minor factions are coloured by stance. Any stance not listed keeps the plain border.
            if ( ActionStatus == ActionStatus.MinorFaction )
            {
                switch ( UnitData.Immutable.MinorFactionStance )
                {
                    case MinorFactionStance.PlayerAlly: result = BorderColor.YellowGreen; break;
                    case MinorFactionStance.AllyToAll: result = BorderColor.PowderBlue; break;
                    case MinorFactionStance.EnemyToAll: result = BorderColor.DarkViolet; break;
                    case MinorFactionStance.AIAlly: result = BorderColor.DarkRed; break;
                }
            }
            else if ( Player.AreSameTeam( UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                && ActionStatus == ActionStatus.Normal)
            {
                // For the local team's normal units, the first matching movement state wins:
                // unsettled in debug, free roaming, attack moving, group-speed moving, then having
                // a formation offset.
                if ( !IsSettledAtLocation && Game.Instance.DebugOutputOn ) result = BorderColor.Red;
                else if ( IsFreeRoaming ) result = BorderColor.HotPink;
                else if ( IsAttackMoving ) result = BorderColor.YellowFull;
                else if ( SlowestBoostableGroupMoveSpeed > 0 || SlowestNonBoostableGroupMoveSpeed > 0 )
                    result = BorderColor.Turquoise;
                else if ( FormationOffsetX != 0 || FormationOffsetY != 0 ) result = BorderColor.LightBlue;
            }
            else
            {
                if ( Game.Instance.DebugOutputOn )
                {
                    if ( IsWaitingAtFocalPoint ) result = BorderColor.YellowFull;
                    else if ( WasAIShipLastMarkedAsAttackOrThreatSim ) result = BorderColor.HotPink;
                }
            }
            // This chain overrides every colour chosen above. Self-building wins first, then
            // paused production, then the impaired cases. The impaired cases keep the earlier
            // colour unless the alternate building colour is enabled.
            if ( IsSelfBuilding ) result = BorderColor.BorderBuildingInner;
            else if ( !IsBuyQueueEnabled && (UnitData.Immutable.CanPauseProduction || UnitData.Immutable.BuyCategories.Length > 0) ) result = BorderColor.SemiBlack;
            else if ( ParalysisSeconds > 0 ||
                ( EffectiveMoveSpeed == 0 && UnitData.MoveSpeed > 0 )
                || ( (IsSelfBuilding || NextBuildUnitData != null) && IsFailingToAssist )
                || !HasSupply) result = Circle.UseAltColorForBuilding ? BorderColor.Red : result;
        }
        return result;
    }
    /// <summary>
    /// Part-transparent wins over mid-transparent, and anything else gets the full-transparency
    /// layer. Minor factions, and any player number outside 0 to 9, share the minor faction layers.
    /// </summary>
    private DrawLayer GetLinesLayer( bool IsPartTrans, bool IsMidTrans )
    {
        if ( ActionStatus == ActionStatus.MinorFaction )
        {
            if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_MinorFactions_PartTransBySeries;
            else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_MinorFactions_MidTransBySeries;
            else return DrawLayer.ShipRangesAndDestinations_Lines_MinorFactions_FullTransBySeries;
        }
        switch ( UnitData.PlayerNumber )
        {
            case 0: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player0_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player0_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player0_FullTransBySeries;
            case 1: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player1_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player1_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player1_FullTransBySeries;
            case 2: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player2_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player2_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player2_FullTransBySeries;
            case 3: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player3_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player3_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player3_FullTransBySeries;
            case 4: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player4_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player4_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player4_FullTransBySeries;
            case 5: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player5_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player5_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player5_FullTransBySeries;
            case 6: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player6_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player6_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player6_FullTransBySeries;
            case 7: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player7_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player7_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player7_FullTransBySeries;
            case 8: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player8_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player8_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player8_FullTransBySeries;
            case 9: if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player9_PartTransBySeries;
                else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_Player9_MidTransBySeries;
                else return DrawLayer.ShipRangesAndDestinations_Lines_Player9_FullTransBySeries;
        }
        if ( IsPartTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_MinorFactions_PartTransBySeries;
        else if ( IsMidTrans ) return DrawLayer.ShipRangesAndDestinations_Lines_MinorFactions_MidTransBySeries;
        else return DrawLayer.ShipRangesAndDestinations_Lines_MinorFactions_FullTransBySeries;
    }
}
