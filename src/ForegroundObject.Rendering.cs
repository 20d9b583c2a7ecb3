using System;
using System.Collections.Generic;
using UnityEngine;

using Color = UnityEngine.Color;

/// <summary>
/// An object in the foreground (PlanetFacing) scene itself.
/// </summary>
public partial class ForegroundObject
{
    public void RenderShipToShipLines(UnityRenderer R)
    {
        if (Game.Instance.IsHUDEnabled)
        {

            // HUD lines are computed in screen units, so render scale is off here. It is switched
            // back on after the HUD block and before the beams, which are drawn in game units with
            // zoom already baked into the scale.
            R.UseRenderScale = false;
            // Lines appear only when a show-lines key is held, or a click-lines key with this
            // object selected. The object must also belong to the viewing player's team, excluding
            // minor factions that are not player allies, unless the game is in test mode.
            if ( //this is a ship that we want to show lines for
                (Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowLinesFromAllObjects] ||
                (Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowLinesFromClickedObject] && this.IsSelectedNonSim))
                &&
                (
                    (Player.AreSameTeam(this.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) &&
                    !(this.ActionStatus == ActionStatus.MinorFaction && this.UnitData.Immutable.MinorFactionStance != MinorFactionStance.PlayerAlly)) ||
                    Game.Instance.TestMode
                )
              )
            {
                // The sentinel layer means no layer has been chosen yet. The lines layer is looked
                // up lazily, only once a line is actually needed, and then shared by both lines
                // below.
                DrawLayer link = DrawLayer.BottommostHiddenJunkUnsorted;
                if ((this.IsAttackMoving || this.IsFreeRoaming) && this.ActionStatus == ActionStatus.Normal)
                {
                    if(link == DrawLayer.BottommostHiddenJunkUnsorted)
                        link = GetLinesLayer(false, false);
                    //so if attack-moving, draw a line to the focal point
                    ZenmevelPoint locationC = Game.Instance.PointToCursor(this.LocationCenter);
                    ZenmevelPoint focalC = Game.Instance.PointToCursor(this.FocalPoint);
                    if (Mat.LineIntersectsRectangle(0, 0, Game.Instance.ViewportBaseWidth, Game.Instance.ViewportBaseWidth, locationC, focalC))
                    {
                        R.DrawLineAngled((float)locationC.X, (float)locationC.Y, (float)focalC.X, (float)focalC.Y, //point-to-point
                            1.0f, //pixel width
                            this.UnitData.GetPlayerColorFullTrans(this.ActionStatus == ActionStatus.MinorFaction), //trans white
                            ShaderType.Additive, null, //mostly transparent shader; no image, use untextured version
                            DrawIn.ScreenUnits, link);
                    }
                }
                if (this.ObjectToKill != null)
                {
                    if (link == DrawLayer.BottommostHiddenJunkUnsorted)
                        link = GetLinesLayer(false, false);
                    //draw a line to the object we're trying to kill
                    ZenmevelPoint locationC = Game.Instance.PointToCursor(this.LocationCenter);
                    ZenmevelPoint focalC = Game.Instance.PointToCursor(this.ObjectToKill.LocationCenter);
                    if (Mat.LineIntersectsRectangle(0, 0, Game.Instance.ViewportBaseWidth, Game.Instance.ViewportBaseWidth, locationC, focalC))
                    {
                        R.DrawLineAngled((float)locationC.X, (float)locationC.Y, (float)focalC.X, (float)focalC.Y, //point-to-point
                            1.5f, //pixel width
                            this.UnitData.GetPlayerColorFullTrans(this.ActionStatus == ActionStatus.MinorFaction), //trans white
                            ShaderType.Additive, null, //mostly transparent shader; no image, use untextured version
                            DrawIn.ScreenUnits, link);
                    }
                }
            }

            if ( //this is a ship that we want to show lines for
                (Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowLinesFromAllObjects] ||
                (Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowLinesFromClickedObject] && this.IsSelectedNonSim))
                &&
                (this.UnitData.MoveSpeed > 0 || (this.UnitData.Immutable.BuyCategories.Length > 0 && this.UnitData.Immutable.HasBuildQueue && !this.UnitData.Immutable.CanNotSetGatherPointDespiteBuyMenu || this.UnitData.Immutable.CanSetGatherPoint))
                &&
                (
                    (Player.AreSameTeam(this.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) &&
                    !(this.ActionStatus == ActionStatus.MinorFaction && this.UnitData.Immutable.MinorFactionStance != MinorFactionStance.PlayerAlly)) ||
                    Game.Instance.TestMode
                )
              )
            {
                //now draw a line to our destination, if we have one (and we're on the same planet)
                if (!Mat.IsPointEmpty(this.DestinationPoint))
                {
                    DrawLayer link = GetLinesLayer(true, false);
                    ZenmevelPoint locationC = Game.Instance.PointToCursor(this.LocationCenter);
                    ZenmevelPoint destC = Game.Instance.PointToCursor(this.DestinationPoint);
                    if (Mat.LineIntersectsRectangle(0, 0, Game.Instance.ViewportBaseWidth, Game.Instance.ViewportBaseWidth, locationC, destC))
                    {
                        R.DrawLineAngled((float)locationC.X, (float)locationC.Y, (float)destC.X, (float)destC.Y, //point-to-point
                            2.0f, //pixel width
                            this.UnitData.GetPlayerColorPartTrans(this.ActionStatus == ActionStatus.MinorFaction), //trans light
                            ShaderType.Additive, null, //mostly transparent shader; no image, use untextured version
                            DrawIn.ScreenUnits, link);
                    }
                }

                if (this.CurrentCommands != null && this.CurrentCommands.Count > 0)
                {
                    DrawLayer link = GetLinesLayer(false, true);
                    // The queued-command chain starts at the current destination, or at the unit
                    // itself when it has none. That way the first segment joins the solid
                    // destination line already drawn.
                    ZenmevelPoint lastPoint = Game.Instance.PointToCursor(Mat.IsPointEmpty(this.DestinationPoint) ? this.LocationCenter : this.DestinationPoint);
                    ZenmevelPoint worldPoint;
                    bool continueToNext = true;
                    bool wormholing = false;
                    ZenmevelPoint actualPoint;
                    UnitCommand c;
                    for (int i = 0; i < this.CurrentCommands.Count; i++ )
                    {
                        c = this.CurrentCommands[i];

                        //now, don't let moves take precedence over wormholes.  or attack orders that were left over after a wormhole was trigged.
                        if(wormholing)
                        {
                            break;
                        }

                        switch(c.Type)
                        {
                            case UnitCommandType.Attack:
                            case UnitCommandType.Assist:
                            case UnitCommandType.GetInTransport:
                                if (c.TargetObject == null)
                                    continue;
                                actualPoint = c.TargetObject.LocationCenter;
                                break;
                            case UnitCommandType.Move:
                                actualPoint = c.TargetPoint;
                                break;
                            case UnitCommandType.Wormhole:
                                // Set before the null checks, so even a wormhole with no
                                // resolvable target stops the chain on the next iteration.
                                wormholing = true;
                                if (c.TargetPlanet != null)
                                {
                                    OtherObject wormBall = GetWormholeToPlanet(c.TargetPlanet);
                                    if (wormBall == null)
                                        continue;
                                    actualPoint = wormBall.LocationCenter;
                                }
                                else
                                    continue;
                                break;

                            default:
                                continue;
                        }
                        //now check to see if we're already at the destination (otherwise if you hit queue-moves, it draws a needless line into itself)
                        if (continueToNext)
                        {
                            continueToNext = false;
                            if (actualPoint == this.DestinationPoint)
                                continue;
                        }


                        worldPoint = Game.Instance.PointToCursor(actualPoint);
                        if (Mat.LineIntersectsRectangle(0, 0, Game.Instance.ViewportBaseWidth, Game.Instance.ViewportBaseWidth, lastPoint, worldPoint))
                        {
                            R.DrawLineAngled((float)lastPoint.X, (float)lastPoint.Y, (float)worldPoint.X, (float)worldPoint.Y, //point-to-point
                                2.0f, //pixel width
                                this.UnitData.GetPlayerColorMidTrans(this.ActionStatus == ActionStatus.MinorFaction), //middleish color dude
                                ShaderType.Additive, null, //mostly transparent shader; no image, use untextured version
                                DrawIn.ScreenUnits, link);
                        }
                        // Each segment starts where the previous drawn or skipped-as-offscreen one
                        // ended, so the chain stays continuous even when parts fall outside the
                        // viewport.
                        lastPoint = worldPoint;
                    }
                }
            }
        }

        // This runs even when the HUD is disabled, so beams always render with render scale
        // restored.
        R.UseRenderScale = true;
        // The repair beam needs an assist target on the same planet and within range. It is
        // suppressed while the build queue is disabled or the unit is building itself. A failing
        // assist swaps to the failure image and layer.
        if (this.IsInAssistanceRange && this.ObjectToAssist != null && this.ObjectToAssist.CurrentPlanet == this.CurrentPlanet && this.IsBuyQueueEnabled && !this.IsSelfBuilding)
        {
            //so: in range and have a target
            ZenmevelPoint point = this.LocationCenter;
            ZenmevelPoint endPoint = this.ObjectToAssist.LocationCenter;
            if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
            {
                //draw a line from point to endPoint
                if (this.IsFailingToAssist)
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamRepairFailureImage, Circle.Offset32MediumNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipRepairFailBeamsBySeries); //use series sorting
                else
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamRepairImage, Circle.Offset32MediumNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipRepairSuccessBeamsBySeries); //use series sorting
            }
        }
        if (this.BeamWeaponSecondsRemaining > Mat.Zero)
        {
            ZenmevelPoint point = this.LocationCenter;
            ZenmevelPoint endPoint = this.BeamWeaponPoint;
            GameImage beamImage = null;
            int width = 32;
            DrawLayer beamLayer = DrawLayer.ShipBeamWeapons0Unsorted;
            // Beam level picks the image and layer. Only level 5 widens the beam, to 128. Any
            // level outside 0 to 5 leaves the image null on the level-0 layer.
            switch (this.UnitData.Immutable.BeamWeaponLevel)
            {
                case 0:
                    beamImage = BeamWeaponImage; break;
                case 1:
                    beamImage = BeamWeaponIImage;
                    beamLayer = DrawLayer.ShipBeamWeapons1Unsorted;
                    break;
                case 2:
                    beamImage = BeamWeaponIIImage;
                    beamLayer = DrawLayer.ShipBeamWeapons2Unsorted;
                    break;
                case 3:
                    beamImage = BeamWeaponIIIImage;
                    beamLayer = DrawLayer.ShipBeamWeapons3Unsorted;
                    break;
                case 4:
                    beamImage = BeamWeaponIVImage;
                    beamLayer = DrawLayer.ShipBeamWeapons4Unsorted;
                    break;
                case 5:
                    beamImage = BeamWeaponVImage;
                    width = 128;
                    beamLayer = DrawLayer.ShipBeamWeapons5Unsorted;
                    break;
            }
            
            if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
            {
                //draw a line from point to endPoint
                R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                    width, Color.white, ShaderType.Additive, //image and shader
                    beamImage, Circle.Offset64FastNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                    DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                    true, beamLayer); //use series sorting
            }

            // Extra beam endpoints all start from the same origin and use the level's image and
            // width.
            if (this.ExtraBeamWeaponPoints != null && this.ExtraBeamWeaponPoints.Count > 0)
            {
                ZenmevelPoint extra;
                for (int i = 0; i < this.ExtraBeamWeaponPoints.Count; i++)
                {
                    extra = this.ExtraBeamWeaponPoints[i];
                    endPoint = extra;

                    if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                    {
                        //draw a line from point to endPoint
                        R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                            width, Color.white, ShaderType.Additive, //image and shader
                            beamImage, Circle.Offset64FastNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                            DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                            true, beamLayer); //use series sorting
                    }
                }
            }
        }
        if (this.MultiRepairObjects != null && this.MultiRepairObjects.Count > 0)
        {
            ZenmevelPoint point = this.LocationCenter;
            ZenmevelPoint endPoint;
            ForegroundObject fgo;
            for (int i = 0; i < this.MultiRepairObjects.Count; i++)
            {
                fgo = this.MultiRepairObjects[i];
                // Targets on another planet are skipped, since their coordinates do not belong in
                // this scene.
                if (fgo.CurrentPlanet != this.CurrentPlanet)
                    continue;

                endPoint = fgo.LocationCenter;
                if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                {
                    //draw a line from point to endPoint
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamRepairImage, Circle.Offset32MediumNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipRepairSuccessBeamsBySeries); //use series sorting
                }
            }
        }
        if (this.TractorBeamObjects != null && this.TractorBeamObjects.Count > 0)
        {
            ZenmevelPoint point = this.LocationCenter;
            ForegroundObject fgo;
            for (int i = 0; i < this.TractorBeamObjects.Count; i++)
            {
                fgo = this.TractorBeamObjects[i];
                if (fgo.CurrentPlanet != this.CurrentPlanet)
                    continue;
                ZenmevelPoint endPoint = fgo.LocationCenter;
                if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                {
                    //draw a line from point to endPoint
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamTractorImage, Circle.Offset32MediumNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipTractorBeamsBySeries); //use series sorting
                }
            }
        }
        if (this.TachyonBeamObjects != null && this.TachyonBeamObjects.Count > 0)
        {
            ZenmevelPoint point = this.LocationCenter;
            ForegroundObject fgo;
            for (int i = 0; i < this.TachyonBeamObjects.Count; i++)
            {
                fgo = this.TachyonBeamObjects[i];
                if (fgo.CurrentPlanet != this.CurrentPlanet)
                    continue;
                ZenmevelPoint endPoint = fgo.LocationCenter;
                if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                {
                    //draw a line from point to endPoint
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamTachyonImage, Circle.Offset32MediumNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipTachyonBeamsBySeries); //use series sorting
                }
            }
        }
        // Cloaking boost beams are shown only to the owner's team, and only to targets that can
        // actually cloak, so they do not give away cloaked allies.
        if (this.CloakingBoostObjects != null && this.CloakingBoostObjects.Count > 0 && Player.AreSameTeam(this.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
        {
            ZenmevelPoint point = this.LocationCenter;
            ForegroundObject fgo;
            for (int i = 0; i < this.CloakingBoostObjects.Count; i++)
            {
                fgo = this.CloakingBoostObjects[i];
                if (fgo.CurrentPlanet != this.CurrentPlanet)
                    continue;
                if (!fgo.UnitData.Immutable.HasCloaking)
                    continue;
                ZenmevelPoint endPoint = fgo.LocationCenter;
                if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                {
                    //draw a line from point to endPoint
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamCloakingBoostImage, Circle.Offset32MediumNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipCloakingBoostBeamsBySeries); //use series sorting
                }
            }
        }

        if (Game.Instance.IsHUDEnabled)
        {
            // Boost lines are hidden by the player setting. The exo-shield link below is still
            // drawn because it sits outside this check.
            bool allowBoostLines = !Game.Instance.GameSettings.DisableBoostLines; //This is a setting the player can turn on or off, because lines can dominate the screen
            if (allowBoostLines)
            {
                // The munitions boost beam is 2 wide, much thinner than the other beams.
                if (this.MunitionsBoostObjects != null && this.MunitionsBoostObjects.Count > 0 && this.UnitData.Immutable.MunitionsBoostRange < 100000) //at 100000, don't show it - it's buffers, and that's just silly
                {
                    ZenmevelPoint point = this.LocationCenter;
                    ForegroundObject fgo;
                    for (int i = 0; i < this.MunitionsBoostObjects.Count; i++)
                    {
                        fgo = this.MunitionsBoostObjects[i];
                        if (fgo.CurrentPlanet != this.CurrentPlanet)
                            continue;

                        ZenmevelPoint endPoint = fgo.LocationCenter;
                        if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                        {
                            //draw a line from point to endPoint
                            R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                                2, Color.white, ShaderType.Additive, //image and shader
                                BeamMunitionsBoostImage, Circle.Offset8SlowNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                                DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                                true, DrawLayer.ShipMunitionsBoostBeamsBySeries); //use series sorting
                        }
                    }
                }
                if (this.ArmorBoostObjects != null && this.ArmorBoostObjects.Count > 0)
                {
                    ZenmevelPoint point = this.LocationCenter;
                    ForegroundObject fgo;
                    for (int i = 0; i < this.ArmorBoostObjects.Count; i++)
                    {
                        fgo = this.ArmorBoostObjects[i];
                        if (fgo.CurrentPlanet != this.CurrentPlanet)
                            continue;

                        ZenmevelPoint endPoint = fgo.LocationCenter;
                        if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                        {
                            //draw a line from point to endPoint
                            R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                                32, Color.white, ShaderType.Additive, //image and shader
                                BeamShieldBoostImage, Circle.Offset32SlowNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                                DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                                true, DrawLayer.ShipShieldBoostBeamsBySeries); //use series sorting
                        }
                    }
                }
            }
            // Links this unit to the exo-shield protecting it, when both are on the same planet.
            if (this.CurrentExoShield != null && this.CurrentExoShield.CurrentPlanet == this.CurrentPlanet)
            {
                ZenmevelPoint point = this.LocationCenter;
                ZenmevelPoint endPoint = this.CurrentExoShield.LocationCenter;
                if (Mat.LineIntersectsRectangle(Game.Instance.ViewportX, Game.Instance.ViewportY, Game.Instance.ViewportWidth, Game.Instance.ViewportHeight, point, endPoint))
                {
                    //draw a line from point to endPoint
                    R.DrawLineAngled((float)point.X, (float)point.Y, (float)endPoint.X, (float)endPoint.Y,
                        32, Color.white, ShaderType.Additive, //image and shader
                        BeamShieldBoostImage, Circle.Offset32SlowNonSim.Count, 0f, UVUseType.ExtendedStretched, // 32-wide beam; actual line image, offset random, no rotation as its UVs are always stretched
                        DrawIn.GameUnits, //we already baked Game.Instance.Zoom into RenderScale, so use game units to not scale it
                        true, DrawLayer.ShipShieldBoostBeamsBySeries); //use series sorting
                }

            }
        }
    }

    /// <summary>
    /// Draws the force-field bubble. The temporary-invincibility bubble is sized to the unit's lone
    /// radius against a 256-unit image. Alpha and grey pulse together, so a higher pulse makes the
    /// bubble more opaque and darker.
    /// </summary>
    public void RenderForceField(UnityRenderer R, bool IsForTemporaryInvincibility, int ViewportBottom, int ViewportRight)
    {
        GameImage fieldImage; FInt fieldImageSize; int alpha;
        float circleRotation = Circle.InverseRotationDegreesFloatNonSim;
        if (Game.Instance.GameSettings.DisableForceFieldRotation)
            circleRotation = 0f;
        // Temporary invincibility bypasses the on/off state and the viewport check and is always
        // drawn.
        if (IsForTemporaryInvincibility)
        {
            int x = this.LocationCenter.X;
            int y = this.LocationCenter.Y;
            FInt sizeZoom = (FInt)this.UnitData.Immutable.LoneUnitRadius / (FInt)256;

            int offset = 255 - Circle.Offset50NonSim.IntValue;

            R.DrawImageScaled(TemporaryInvincibilityForceFieldImage,
                x, y, ColorMath.FromARGB(120 + Circle.Offset50NonSim.IntValue, offset, offset, offset), ShaderType.Normal,
                circleRotation, sizeZoom.ToFloatNonSim(), DrawFrom.CenterGameUnits, DrawLayer.MainForceFieldsBySeriesSorted);
        }
        else
        {
            if (this.UnitData.Immutable.IsShipBasedForceField)
            {
                fieldImage = ShipBasedForceFieldImage;
                fieldImageSize = (FInt)256;
                alpha = 120;
            }
            else if (this.UnitData.Immutable.IsWeakForceField)
            {
                fieldImage = WeakForceFieldImage;
                fieldImageSize = (FInt)512;
                alpha = 120;
            }
            else if (this.UnitData.Immutable.IsAIHomeCommandStation)
            {
                fieldImage = StrongForceFieldImage;
                // AI home command stations scale their image size by their own radius.
                // CurrentForceFieldRadius divided by that size gives the zoom, so a station whose
                // field radius equals its lone radius draws at a scale of 1.
                fieldImageSize = (FInt)this.UnitData.Immutable.LoneUnitRadius;
                alpha = 120;
            }
            else
            {
                fieldImage = StrongForceFieldImage;
                fieldImageSize = (FInt)512;
                alpha = 120;
            }

            // A field acting as another unit's exo-shield is drawn around the guarded unit, at
            // that unit's radius, using the ship-based image, instead of at its own position.
            if (this.GuardingObject != null && this.GuardingObject.CurrentExoShield == this)
            {
                if (!this.IsForceFieldOn)
                    return;
                int x = this.GuardingObject.LocationCenter.X;
                int y = this.GuardingObject.LocationCenter.Y;
                FInt sizeZoom = (FInt)this.GuardingObject.UnitData.Immutable.LoneUnitRadius / (FInt)256;

                int offset = 255 - Circle.Offset50NonSim.IntValue;

                R.DrawImageScaled(ShipBasedForceFieldImage,
                    x, y, ColorMath.FromARGB(120 + Circle.Offset50NonSim.IntValue, offset, offset, offset), ShaderType.Normal,
                    circleRotation, sizeZoom.ToFloatNonSim(), DrawFrom.CenterGameUnits, DrawLayer.MainForceFieldsBySeriesSorted);
            }
            else
            {
                if (this.IsForceFieldOn)
                {
                    // A bounding-box rejection using the field radius. ViewportRight and
                    // ViewportBottom are supplied by the caller as world coordinates.
                    if (this.LocationCenter.X + this.CurrentForceFieldRadius >= Game.Instance.ViewportX
                        && this.LocationCenter.Y + this.CurrentForceFieldRadius >= Game.Instance.ViewportY
                        && this.LocationCenter.X - this.CurrentForceFieldRadius <= ViewportRight
                        && this.LocationCenter.Y - this.CurrentForceFieldRadius <= ViewportBottom) //early rejection optimization
                    {
                        // For example, a radius of 1024 with the 512 image gives a scale of 2.
                        FInt sizeZoom = (FInt)this.CurrentForceFieldRadius / fieldImageSize;

                        int offset = 255 - Circle.Offset50NonSim.IntValue;

                        R.DrawImageScaled(fieldImage,
                            this.LocationCenter.X, this.LocationCenter.Y, ColorMath.FromARGB(alpha + Circle.Offset50NonSim.IntValue, offset, offset, offset), ShaderType.Normal,
                            circleRotation, sizeZoom.ToFloatNonSim(), DrawFrom.CenterGameUnits, DrawLayer.MainForceFieldsBySeriesSorted);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws a unit's counter-shot radius, or if it has none, its engineering radius. Counter-shot
    /// wins when both are present. Unlike the firing and build ranges, these circles are drawn in
    /// game units at world coordinates, so only the de-duplication test works in screen space.
    /// </summary>
    public void RenderCounterShotRange(UnityRenderer R, bool Filled)
    {
        bool isForCounterShots = this.UnitData.Immutable.CounterShooterRadius > 0;
        bool isForEngineering = !isForCounterShots && (this.UnitData.Immutable.EngineeringRange > 0 || this.UnitData.Immutable.SecondaryEngineeringRange > 0);
        if( !isForCounterShots && !isForEngineering )
            return;
        
        if (isForCounterShots)
        {
            // Holding the cursor-preview key centres the ring on the mouse's world point instead
            // of on the unit.
            ZenmevelPoint point = Game.Instance.ActiveKeyBinds[(int)KeyBind.UseCursorForRangePreviewLines] ? ZenmevelMouseInput.NonGUIInstance.WorldPoint : this.LocationCenter; 
            int range = this.UnitData.Immutable.CounterShooterRadius;
            FInt sizeZoom;
            ZenmevelPoint pC = Game.Instance.PointToCursor(point);
            int rangeAdjusted = (range * Game.Instance.Zoom).IntValue;
            List<RangeData> relevantRangeList = Filled ? counterRangesFilled : counterRanges;
            RangeData rd;
            for (int i = 0; i < relevantRangeList.Count; i++)
            {
                rd = relevantRangeList[i];

                // A circle is skipped only if an earlier one this frame has exactly the same
                // zoomed radius and a centre within CounterRangeCutoff screen units. Many units of
                // one type stacked together then draw a single ring instead of dozens of
                // overlapping ones.
                if ((rd.Radius != rangeAdjusted))
                    continue;
                // The cutoff is passed as the early-out bound as well as the threshold. Any
                // distance the fast approximation reports above the cutoff simply means "not a
                // duplicate".
                if (Mat.ApproxDistanceBetweenPointsFast(pC, rd.Center, CounterRangeCutoff) > CounterRangeCutoff)
                    continue;
                else
                {
                    SkippedCounterRanges++;
                    return;
                }
            }
            // Each ring drawn is recorded so later units this frame can be tested against it. The
            // lists are only emptied by ResetRangeDrawingData, so that must run once per frame
            // before any range rendering, or rings from the previous frame would suppress new
            // ones.
            RangeData rangeToAdd = new RangeData();
            rangeToAdd.Center = pC;
            rangeToAdd.Radius = rangeAdjusted;
            relevantRangeList.Add(rangeToAdd);

            sizeZoom = (FInt)range / (FInt)512;

            R.DrawImageScaled(Filled ? CounterShotImage : Circle.RangeImage, point.X, point.Y, //draw it at the center of the ship
                this.UnitData.GetPlayerColorPartTrans(this.ActionStatus == ActionStatus.MinorFaction), //on the player's color
                ShaderType.Normal, Filled ? 0f : Circle.RotationDegreesFloatNonSim, //standard shader, and no rotation for the filled version
                sizeZoom.ToFloatNonSim(), DrawFrom.CenterGameUnits, DrawLayer.ShipRangesAndDestinations_CirclesBySeries); //draw from its center, in front of the building range...
        }
        else
        {
            ZenmevelPoint point = Game.Instance.ActiveKeyBinds[(int)KeyBind.UseCursorForRangePreviewLines] ? ZenmevelMouseInput.NonGUIInstance.WorldPoint : this.LocationCenter; 
            // The primary engineering range takes precedence, and the secondary is used only when
            // the primary is not positive.
            FInt sizeZoom = (FInt)(this.UnitData.Immutable.EngineeringRange > 0 ? this.UnitData.Immutable.EngineeringRange : this.UnitData.Immutable.SecondaryEngineeringRange) / (FInt)512;


            R.DrawImageScaled(Filled ? EngineeringRangeImage : Circle.RangeImage, point.X, point.Y, //draw it at the center of the ship
                this.UnitData.GetPlayerColorPartTrans(this.ActionStatus == ActionStatus.MinorFaction), //on the player's color
                ShaderType.Normal, Filled ? 0f : Circle.RotationDegreesFloatNonSim, //standard shader, and no rotation for the filled version
                sizeZoom.ToFloatNonSim(), DrawFrom.CenterGameUnits, DrawLayer.ShipRangesAndDestinations_CirclesBySeries); //draw from its center, in front of the building range...
        }
    }
    /// <summary>
    /// Per-frame reset for the range de-duplication lists and counters. The cutoffs scale with the
    /// current zoom. At a zoom of 0.5, for example, both become 137 screen units, so the merge
    /// distance stays the same in world terms.
    /// </summary>
    public static void ResetRangeDrawingData()
    {
        firingRanges.Clear();
        firingRangesFilled.Clear();
        counterRanges.Clear();
        counterRangesFilled.Clear();
        SkippedFiringRanges = 0;
        SkippedCounterRanges = 0;
        FiringRangeCutoff = (275 * Game.Instance.Zoom).IntValue;
        CounterRangeCutoff = (275 * Game.Instance.Zoom).IntValue;
    }
    /// <summary>
    /// Compares two queues by position, type, scheduled count and built count only. Two null queues
    /// are equal, while null against an empty list is not.
    /// </summary>
    public bool AreBuyQueuesIdentical(List<BuyQueueItem> OtherQueue)
    {
        if(OtherQueue == null || this.BuyQueue == null)
        {
            if(OtherQueue == null && BuyQueue == null)
                return true;
            else
                return false;
        }
        if(this.BuyQueue.Count != OtherQueue.Count)
            return false;

        BuyQueueItem BQI;
        BuyQueueItem oldBQI;
        for(int i = 0; i < this.BuyQueue.Count; i++)
        {
            BQI = this.BuyQueue[i];
            oldBQI = OtherQueue[i];
            if(BQI.TypeToBuild != oldBQI.TypeToBuild)
                return false;
            if(BQI.NumberScheduled != oldBQI.NumberScheduled)
                return false;
            if(BQI.NumberBuilt != oldBQI.NumberBuilt)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Energy collectors multiply their base production by the owner's home command station count,
    /// with a minimum of one. For example, 100 energy with 3 home stations gives 300, and with 0
    /// stations gives 100.
    /// </summary>
    public int ComputeActualEnergyOutput()
    {
        Player player = this.UnitData.Player;
        int energyRate = this.UnitData.EnergyProduction;
        int planetNumber = this.CurrentPlanet.PlanetNumber;
        ForegroundObjectType t = this.UnitData.Immutable.Type;
        if (t == ForegroundObjectType.EnergyCollector)
        {
            {
                int commandCount = this.UnitData.Player.CommandStationsHome.Count;
                // Keeps the multiplier at one or more, so a player with no home stations still
                // gets base output instead of zero.
                if (commandCount < 1) //never let this drop below 1
                    commandCount = 1;
                energyRate *= commandCount;
            }
        }
        return energyRate;
    }

    /// <summary>
    /// Planet may be null, in which case the base worth is returned unchanged. Splinter-faction
    /// mobile units grant none on normal planets. On offroad planets they grant the worth divided
    /// by OLD_TARGET_LIST_THRESHOLD_IN_SECONDS, but never less than 1 if the base worth was
    /// positive.
    /// </summary>
    public int GetExperienceThatShouldBeGrantedForKill(Planet Planet)
    {
        // Zero or negative worth skips every adjustment and is returned as is.
        int expI = this.UnitData.Immutable.WorthThisManyExperiencePoints;
        if (expI > 0)
        { //NOTE: the "Planet" parameter can be NULL in this method

            if (Planet != null && this.UnitData.Immutable.SplinterFactionType != SplinterFactionType.NotASplinterFaction)
            {
                if (this.UnitData.Immutable.BaseMoveSpeed > 0)
                {
                    //air unit
                    if (Planet.IsOffroad)
                    {
                        // Integer division. The minimum of one keeps a positive worth from
                        // rounding down to nothing.
                        expI /= OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;
                        if (expI < 1)
                            expI = 1;
                    }
                    else
                    {
                        expI = 0;
                    }
                }
            }
        }
        return expI;
    }

    /// <summary>
    /// Draws in screen space at the zoomed size. For example, a build range of 2048 at zoom 0.25
    /// gives a scale of 4 × 0.25 = 1.
    /// </summary>
    public void RenderBuildRange(UnityRenderer R, bool Filled, int BuildRange)
    {
        ZenmevelPoint point = LocationCenter;
        ZenmevelPoint pC = Game.Instance.PointToCursor(point);
        int rangeAdjusted = (BuildRange * Game.Instance.Zoom).IntValue;
        FInt sizeZoom = (FInt)BuildRange / (FInt)512;
        sizeZoom *= Game.Instance.Zoom;

        R.DrawImageScaled(Filled ? Circle.RangeImageFilled : Circle.RangeImage,
            pC.X, pC.Y,
            this.UnitData.GetPlayerColor(this.ActionStatus == ActionStatus.MinorFaction), ShaderType.Normal,
            Circle.RotationDegreesFloatNonSim, sizeZoom.ToFloatNonSim(), DrawFrom.CenterScreen, DrawLayer.ShipRangesAndDestinations_CirclesBySeries);
    }
    public void RenderAttackRange(UnityRenderer R, bool Filled)
    {
        if (this.UnitData.AttackPower <= 0 && this.UnitData.Immutable.ExplosionAfterDeathPower <= 0)
            return;
        int range = 0;
        // Attack range is preferred and melee uses the seek range instead. The death-explosion
        // range is only a fallback when that still leaves the range at zero or below.
        if (this.UnitData.AttackPower > 0)
        {
            range = this.UnitData.Immutable.AttackRange; //only use explosion range if this isn't an asteroid
            if (this.UnitData.Immutable.ShotIsMelee)
                range = this.UnitData.Immutable.TargetSeekRange;
        }
        if (range <= 0)
            if (this.UnitData.Immutable.ExplosionAfterDeathRange > 0)
                range = this.UnitData.Immutable.ExplosionAfterDeathRange;
        if (range <= 0)
            return;
        // Ranges above ten million are not drawn at all.
        if (range > 10000000)
            return; //this is presumably an infinite range unet or something
        // Halves the ranged-attack circle when enemy radar jammers are present on the rollup or
        // the planet is offroad. Melee shots and units whose explosion equals death keep their
        // full range. For example, 3000 becomes 1500.
        if (!this.UnitData.Immutable.ShotIsMelee
            && !this.UnitData.Immutable.ExplosionsEqualsDeath
            && ((this.CurrentRollup != null && this.CurrentRollup.EnemyRadarJammers.Count > 0) ||
               (this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad))
            )
            range = range / 2;

        CloakingLevel level = this.CloakingLevel;
        bool localPlayerOwns = this.GetIsOnPlayersTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
        if (Game.Instance.TestMode && Game.Instance.ActiveKeyBinds[(int)KeyBind.TestModeShowAllCloaked])
            localPlayerOwns = true;
        // A fully cloaked unit shows no range to players outside its team, so the ring cannot
        // reveal its position. Test mode with the show-cloaked key overrides this.
        if (level == CloakingLevel.Full && !localPlayerOwns)
            return; //don't render anything for these


        ZenmevelPoint point = Game.Instance.ActiveKeyBinds[(int)KeyBind.UseCursorForRangePreviewLines] ? ZenmevelMouseInput.NonGUIInstance.WorldPoint : this.LocationCenter;
        ZenmevelPoint pC = Game.Instance.PointToCursor(point);

        FInt sizeZoom;
        int rangeAdjusted = (range * Game.Instance.Zoom).IntValue;
        List<RangeData> relevantRangeList = Filled ? firingRangesFilled : firingRanges;
        RangeData rd;
        // Same de-duplication as the counter-shot ranges, kept in separate lists. Filled and
        // outline rings are tracked apart, so drawing one style never hides the other.
        for (int i = 0; i < relevantRangeList.Count; i++)
        {
            rd = relevantRangeList[i];

            if ((rd.Radius != rangeAdjusted))
                continue;
            if (Mat.ApproxDistanceBetweenPointsFast(pC, rd.Center, FiringRangeCutoff) > FiringRangeCutoff)
                continue;
            else
            {
                SkippedFiringRanges++;
                return;
            }
        }
        RangeData rangeToAdd = new RangeData();
        rangeToAdd.Center = pC;
        rangeToAdd.Radius = rangeAdjusted;
        relevantRangeList.Add(rangeToAdd);

        // The range image is treated as 512 units across, so a range of 1024 at zoom 0.5 gives a
        // scale of 2 × 0.5 = 1. Zoom is applied here because this draws from screen coordinates.
        sizeZoom = (FInt)range / (FInt)512;
        sizeZoom *= Game.Instance.Zoom;

        R.DrawImageScaled(Filled ? Circle.RangeImageFilled : Circle.RangeImage, pC.X, pC.Y, //draw it at the center of the ship
            this.UnitData.GetPlayerColor(this.ActionStatus == ActionStatus.MinorFaction),//on the player's color
            ShaderType.Normal, Circle.RotationDegreesFloatNonSim, //standard shader, and normal rotation
            sizeZoom.ToFloatNonSim(), DrawFrom.CenterScreen, DrawLayer.ShipRangesAndDestinations_CirclesBySeries);
    }
}
