/*
 * Draws a unit's on-screen overlays and answers a few questions about its shields, health and
 * knowledge cap. It also adjusts player settings and unit types while a save loads. RenderHealth
 * is called in two passes. With IsForHealthBarsOnly true it draws the shield, health and
 * attack-recharge bars. With it false it draws debug and targeting text, control-group icons,
 * energy and knowledge labels, countdowns, cargo counts and the gather-point marker.
 * GetCurrentAndMaxShieldStrength feeds both the shield bar and GetShieldPercentNonSim.
 * CheckNonAIRemoveUnusedFGTypeOnLoad tells the loader whether to drop an object type, and may
 * rewrite that type in place through its ref parameter.
 */
using System;
using UnityEngine;

public partial class ForegroundObject {

    /// <summary>
    /// Both passes read Game.Instance state, such as the zoom, the key binds and the local player
    /// number, on every call. Cloaked units of another team stop before any bar or overlay is
    /// drawn, but any debug text set on them is drawn first.
    /// </summary>
    public void RenderHealth( UnityRenderer R, bool IsForHealthBarsOnly ) {
        // Targeting info is part of the overlay pass only, and only while the game's
        // ShowShipTargetingInfoDisplay flag is on. When DebugOutputOn is also set, the debug
        // readout replaces the hover damage number.
        if ( !IsForHealthBarsOnly &&
            Game.Instance.ShowShipTargetingInfoDisplay ) {
            if ( Game.Instance.DebugOutputOn ) {
                // In test mode the debug readout shows even for cloaked units. Otherwise it shows
                // only for units with no cloak.
                if ( this.CloakingLevel == CloakingLevel.None ||
                    Game.Instance.TestMode ) {
                    // The text anchor is the top edge of the sprite: its center Y minus the half
                    // height, converted by PointToCursor into the screen units used for drawing.
                    ZenmevelPoint drawPoint = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    drawPoint.X += OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;
                    R.DrawDelayedGUIText( "S:" + -1 + "/" + this.FailedToFindAttackTarget + "\nAI:" + this.LastAISyncCycleNonSim,
                                         drawPoint.X, drawPoint.Y, ColorMath.LightGreen, FontType.MediumInfo, DrawIn.ScreenUnits );
                }
            } else {
                // Hover damage appears only for units on the local player's team that have an
                // ObjectToKill and are selected or under the cursor. The number is whatever
                // ObjectToKill.GetAttackPowerAgainstThis(this) returns, formatted with thousands
                // separators.
                if ( ( this.IsSelectedNonSim || this.CursorIsOver ) &&
                    this.ObjectToKill != null &&
                    Player.AreSameTeam(
                        this.UnitData.PlayerNumber,
                        Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor )
                    )
                ) {
                    int hitChance = this.ObjectToKill.GetAttackPowerAgainstThis(this);
                    ZenmevelPoint drawPoint = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    R.DrawDelayedGUIText( Language.HoverDamage + hitChance.ToString("#,##0"),
                                         drawPoint.X, drawPoint.Y, ColorMath.HitChanceGT70, FontType.TinyBold, DrawIn.ScreenUnits );
                }
            }
        }
        // DebugText is anchored at the sprite's upper-left corner, so it sits apart from the
        // centered labels.
        if ( !IsForHealthBarsOnly &&
            this.DebugText.Length > 0 ) {
            ZenmevelPoint drawPoint = Game.Instance.PointToCursor(
                this.locationCenter.X - this.UnitData.Immutable.Animator.Image.SpriteHalfWidth,
                this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
            );
            R.DrawDelayedGUIText( this.DebugText, drawPoint.X, drawPoint.Y, ColorMath.LightRed, FontType.TinyBold, DrawIn.ScreenUnits );
        }

        // Any cloak level other than None hides every later element from players outside the
        // unit's team. This check comes after the targeting and debug text, so that text is not
        // affected by it.
        if ( this.CloakingLevel != CloakingLevel.None &&
            !Player.AreSameTeam(
                this.UnitData.PlayerNumber,
                Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor )
            ) ) {
            return;
        }

        if ( IsForHealthBarsOnly ) {
            // DrawSmallBars is true only when the hide-bars-in-far-zoom setting is on and the
            // renderer is at far zoom. In that case the shield and health bars are skipped, but
            // the recharge bar can still show through its second condition.
            bool DrawSmallBars = Game.Instance.GameSettings.HideShipBarsInFarZoom && R.IsFarZoom;

            //forcefield GUI
            if ( !DrawSmallBars &&
                this.Modules != null &&
                this.Modules.Length > 0 ) {
                // The out order matters. The callee fills its first out parameter with the maximum
                // total and its second with the current total. So ModuleShieldCurrent receives the
                // maximum and ModuleShieldMax the current value.
                int ModuleShieldCurrent;
                int ModuleShieldMax;
                this.GetCurrentAndMaxShieldStrength( out ModuleShieldCurrent, out ModuleShieldMax );
                // Given the out order above, this needs a nonzero maximum, a nonzero current value
                // and the two to differ. A ship with no shield modules, or with modules at full
                // strength, shows no shield bar.
                if ( ModuleShieldCurrent != 0 &&
                    ModuleShieldMax != 0 &&
                    ModuleShieldMax != ModuleShieldCurrent ) { //we don't show it at all if the ship has no shields at any
                                                               //percent, or if it's at 100%
                    ZenmevelPoint movePoint = R.IsFarZoom ?
                        Game.Instance.PointToCursor( this.LocationCenter ) : this.LocationCenter;
                    // The bar is sized from the far-zoom sprite width at far zoom and from
                    // LoneUnitRadius2X otherwise.
                    int firstRadius = R.IsFarZoom ?
                        this.UnitData.Immutable.Animator.FarZoomImage.SpriteWidth : this.UnitData.Immutable.LoneUnitRadius2X;
                    // Because of the swapped outs, this is current strength over maximum strength,
                    // for example 600 / 1000. A negative result is clamped to zero so the filled
                    // segment never runs backwards.
                    FInt percentOn = ( FInt ) ModuleShieldMax / ( FInt ) ModuleShieldCurrent;
                    if ( percentOn < 0 )
                        percentOn = Mat.Zero;

                    int lineY = movePoint.Y - ( firstRadius * FInt.FromParts( 0, 400 ) ).IntValue;
                    int width = ( firstRadius * FInt.FromParts( 0, 700 ) ).IntValue;
                    // Width is capped at 60 pixels so large units don't get oversized bars.
                    if ( width > 60 )
                        width = 60;
                    // The fill is measured over width minus 2, so a full bar leaves one pixel of
                    // the outer line showing at each end. For example, width 60 at 0.5 gives 29
                    // filled pixels.
                    int barLengthOn = ( ( FInt ) ( width - 2 ) * percentOn ).IntValue;

                    // Far zoom uses a fixed 4-pixel lift. Near zoom uses 7 × (2 − Zoom): 7 at Zoom
                    // 1, and 10.5 at Zoom 0.5 before IntValue converts it.
                    if ( R.IsFarZoom )
                        lineY -= 4;
                    else
                        lineY -= ( 7 * ( 1 + ( 1 - Game.Instance.Zoom ) ) ).IntValue;

                    // Outer and inner here are just the left and right ends of the background
                    // line, centered on movePoint.X.
                    ZenmevelPoint destinationPointOuter = ZenmevelPoint.Create( movePoint.X - width / 2, lineY );
                    ZenmevelPoint destinationPointInner = ZenmevelPoint.Create( movePoint.X + width / 2, lineY );

                    R.DrawLineHorizontal(
                        destinationPointOuter.X, destinationPointInner.X,
                        destinationPointOuter.Y,
                        1.5f, ColorMath.ShipBasedForcefieldStrengthOuter,
                        R.IsFarZoom ? DrawIn.AbsoluteUnits : DrawIn.ScreenUnits, DrawLayer.ShipLowBarsBySeriesSorted
                    );
                    // The fill starts one pixel inside the left end and extends barLengthOn
                    // pixels. It is drawn thinner, on the same layer, over the background line.
                    destinationPointOuter.X++;
                    destinationPointInner.X = destinationPointOuter.X + barLengthOn;
                    R.DrawLineHorizontal(
                        destinationPointOuter.X, destinationPointInner.X,
                        destinationPointOuter.Y,
                        0.5f, ColorMath.ShipBasedForcefieldStrengthInner,
                        R.IsFarZoom ? DrawIn.AbsoluteUnits : DrawIn.ScreenUnits, DrawLayer.ShipLowBarsBySeriesSorted
                    );
                }
            }

            // These locals default to the unit's own health. They are replaced only for the
            // damaged-carrier case below.
            int localHealth           = this.Health;
            int localMaxHealth        = this.UnitData.MaxHealth;
            if ( this.UnitData.Immutable.ShipType == ShipType.Carrier &&
                this.BarracksContainedUnits != null &&
                this.BarracksContainedUnits.Count > 0 &&
                this.CarrierOnly_PartialDamageDone > 0
            ) { //for a semi-damaged carrier, we use the partial damage done, but the health of the unit in the front of the line
                // The last entry of BarracksContainedUnits is treated as the unit at the front of
                // the line. Its type indexes the owner's UnitTypes table.
                ForegroundObjectType targetFGType = this.BarracksContainedUnits[this.BarracksContainedUnits.Count - 1];
                ForegroundUnitType targetUnitData = this.UnitData.Player.UnitTypes[(int)targetFGType];
                if ( targetUnitData != null ) {
                    // Example: front unit MaxHealth 1000 and partial damage 300 give a bar of 700
                    // out of 1000. Damage above max clamps health to 0. If the type entry is null,
                    // the carrier's own values stay.
                    localMaxHealth = targetUnitData.MaxHealth;
                    localHealth = localMaxHealth - this.CarrierOnly_PartialDamageDone;
                    if ( localHealth < 0 )
                        localHealth = 0;
                }
            }

            //health GUI
            if ( !DrawSmallBars && localHealth != localMaxHealth ) {
                ZenmevelPoint movePoint = R.IsFarZoom ?
                    Game.Instance.PointToCursor( this.LocationCenter ) : this.LocationCenter;
                int targetRadius = R.IsFarZoom ?
                    this.UnitData.Immutable.Animator.FarZoomImage.SpriteWidth : this.UnitData.Immutable.LoneUnitRadius2X;
                int lineY = movePoint.Y - ( targetRadius * FInt.FromParts( 0, 400 ) ).IntValue;
                int width = ( targetRadius * FInt.FromParts( 0, 700 ) ).IntValue;
                if ( width > 60 )
                    width = 60;
                // The bar has 20 blocks. Health 150 of 200 rounds to 15 lit blocks. A max of 0
                // leaves all 20 lit and avoids dividing by zero.
                int healthBlocksOn = 20;
                if ( localMaxHealth > 0 ) {
                    healthBlocksOn = Mathf.RoundToInt((float) localHealth / (float) localMaxHealth * 20);
                }

                // width >> 1 halves the width, so the texture's left edge is placed half a bar
                // left of center.
                int drawX = movePoint.X - ( width >> 1 );
                int drawY = lineY;

                // Render scaling is switched on just for this near-zoom image and off right after,
                // so later draws on the shared renderer are not scaled.
                if ( !R.IsFarZoom )
                    R.UseRenderScale = true;
                R.DrawImage( ColorMath.GetHealthBarTexture( width, healthBlocksOn ),
                            drawX, drawY, R.IsFarZoom ? DrawFrom.UpperLeftScreen : DrawFrom.Default, DrawLayer.ShipHealthBarsBySeriesSorted );
                if ( !R.IsFarZoom )
                    R.UseRenderScale = false;
            }

            //recharging attack GUI
            if ( this.AttackRechargeSeconds > 0 &&
                this.FullAttackRechargeSeconds > 0 &&
                (
                    ( !DrawSmallBars && this.FullAttackRechargeSeconds > 2 &&
                        Game.Instance.GameSettings.ShowShipRechargeBars ) ||
                    ( !this.IsBuyQueueEnabled && (
                        ( this.UnitData.Player.Type != PlayerType.AI && this.ActionStatus != ActionStatus.MinorFaction )
                        )
                        ) ) ) {
                // The recharge bar shows only while both recharge values are positive. It then
                // needs one of two things. The first is that bars are not hidden, the full
                // recharge is over 2 seconds and the recharge-bar setting is on. The second is
                // that the unit's buy queue is off and its owner is not AI with a non-MinorFaction
                // status.
                ZenmevelPoint movePoint = R.IsFarZoom ?
                    Game.Instance.PointToCursor( this.LocationCenter ) : this.LocationCenter;
                int targetRadius = R.IsFarZoom ?
                    this.UnitData.Immutable.Animator.FarZoomImage.SpriteWidth : this.UnitData.Immutable.LoneUnitRadius2X;
                
                // The fill is AttackRechargeSeconds over FullAttackRechargeSeconds, clamped at
                // zero. For example, 3 of 12 fills a quarter of the bar.
                FInt percentOn = ( FInt ) this.AttackRechargeSeconds / ( FInt ) this.FullAttackRechargeSeconds;
                if ( percentOn < 0 )
                    percentOn = Mat.Zero;

                int lineY = movePoint.Y - ( targetRadius * FInt.FromParts( 0, 400 ) ).IntValue;
                int width = ( targetRadius * FInt.FromParts( 0, 700 ) ).IntValue;
                if ( width > 60 )
                    width = 60;
                int barLengthOn = ( ( FInt )( width - 2 ) * percentOn ).IntValue;

                // Unlike the shield bar, this offset is added, so the recharge bar sits below the
                // health-bar line.
                if ( R.IsFarZoom )
                    lineY += 4;
                else
                    lineY += ( 7 * ( 1 + ( 1 - Game.Instance.Zoom ) ) ).IntValue;

                ZenmevelPoint destinationPointOuter = ZenmevelPoint.Create( movePoint.X - width / 2, lineY );
                ZenmevelPoint destinationPointInner = ZenmevelPoint.Create( movePoint.X + width / 2, lineY );

                // Same two-line pattern as the shield bar: a thicker full-width background line,
                // then a thinner fill starting one pixel in.
                R.DrawLineHorizontal( destinationPointOuter.X, destinationPointInner.X, destinationPointOuter.Y,
                                    1.5f, ColorMath.RechargeOuter,
                                    R.IsFarZoom ? DrawIn.AbsoluteUnits : DrawIn.ScreenUnits, DrawLayer.ShipLowBarsBySeriesSorted );
                destinationPointOuter.X++;
                destinationPointInner.X = destinationPointOuter.X + barLengthOn;
                R.DrawLineHorizontal( destinationPointOuter.X, destinationPointInner.X, destinationPointOuter.Y,
                                    0.5f, ColorMath.RechargeInner,
                                    R.IsFarZoom ? DrawIn.AbsoluteUnits : DrawIn.ScreenUnits, DrawLayer.ShipLowBarsBySeriesSorted );
            }
        } else {

            // Control-group icons show only for the local player's own units, and only while the
            // ShowControlGroups key bind is active.
            if ( this.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) &&
                Game.Instance.ActiveKeyBinds[(int) KeyBind.ShowControlGroups] ) {

                //control group indicators
                ShipLevelImagesToDraw.Clear();
                // ShipLevelImagesToDraw is a reused list. It is cleared before this fill so icons
                // from an earlier unit don't carry over. A null ControlGroup draws nothing.
                if ( this.ControlGroup != null ) {
                    // All 10 group slots are checked in order. Each set slot adds its matching
                    // image from ControlGroupImages.
                    for ( int i = 0; i < 10; i++ ) {
                        if ( this.ControlGroup[i] &&
                            this.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                            ShipLevelImagesToDraw.Add( ControlGroupImages[i] );
                    }
                }
                if ( ShipLevelImagesToDraw.Count > 0 ) {
                    // Icons start one LoneUnitRadius left of center and step 16 pixels right. Each
                    // is placed 7 pixels above the sprite top.
                    int currentOffset = -this.UnitData.Immutable.LoneUnitRadius;
                    for ( int i = 0; i < ShipLevelImagesToDraw.Count; i++ ) {
                        GameImage gi = ShipLevelImagesToDraw[i];
                        ZenmevelPoint loc2 = Game.Instance.PointToCursor(
                            this.locationCenter.X + currentOffset,
                            this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight - 7
                        );
                        R.DrawImage( gi, loc2.X, loc2.Y, DrawFrom.UpperLeftScreen, DrawLayer.ShipControlGroups );
                        currentOffset += 16;
                    }
                }
            }


            // While the ExcludeOverlayText key bind is active, everything below is skipped:
            // labels, countdowns, cargo counts and the gather-point marker.
            if ( Game.Instance.ActiveKeyBinds[(int) KeyBind.ExcludeOverlayText] )
                return;


            //my player GUI things for both player and AI
            if ( Player.AreSameTeam( this.UnitData.PlayerNumber,
                                    Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) &&
                this.ActionStatus == ActionStatus.Normal ) {

                // alsoAddToY is added to the Y of the knowledge and story labels.
                int alsoAddToY = 0;
                // Because < binds tighter than !=, the middle test is an exclusive-or. Energy
                // shows when net energy is under 2000 with ShowEnergyDisplay off, or at least 2000
                // with it on. It also needs a unit owned by the local player and a player that has
                // had a resource event.
                if ( this.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) &&
                    this.UnitData.Player.GetNetEnergyIgnoringBuffer() < 2000 != Game.Instance.ShowEnergyDisplay &&
                    this.UnitData.Player.HasHadResourceEvent ) {
                    // Energy use counts the full EnergyUse when the buy queue is enabled and
                    // LowPowerEnergyUse otherwise. Each transported unit is counted the same way.
                    int energyUse = this.IsBuyQueueEnabled ? this.UnitData.EnergyUse : this.UnitData.LowPowerEnergyUse;
                    if ( this.TransportObjects != null ) {
                        for ( int i = 0; i < this.TransportObjects.Count; i++ ) {
                            ForegroundObject fg = this.TransportObjects[i];
                            energyUse += fg.IsBuyQueueEnabled ? fg.UnitData.EnergyUse : fg.UnitData.LowPowerEnergyUse;
                        }
                    }
                    // Totals under 500 are not drawn. For example, 300 own plus 250 carried gives
                    // 550 and is shown.
                    if ( energyUse >= 500 ) {
                        ZenmevelPoint loc = Game.Instance.PointToCursor(
                            this.locationCenter.X,
                            this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                        );
                        R.DrawDelayedGUITextAutosized( energyUse.ToString("#,##0"),
                                                     loc.X, loc.Y, 10000,
                                                     AnchorLocation.Up, ColorMath.EnergyInner,
                                                     FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                    }
                }
                // Only the first true branch of this chain draws. The order is poor efficiency,
                // then exhausted knowledge, then paused constructors, then the knowledge count,
                // then the story label. Poor efficiency means the unit's last output was above
                // zero but below its listed EnergyProduction.
                if ( this.LastEnergyProduced > 0 &&
                    this.UnitData.EnergyProduction > this.LastEnergyProduced ) {
                    ZenmevelPoint loc = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    R.DrawDelayedGUITextAutosized( Language.PoorEfficiency,
                                                  loc.X, loc.Y, 10000,
                                                  AnchorLocation.Up, ColorMath.LightRed,
                                                  FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                } else if ( this.UnitData.Immutable.BaseKnowledgeProduction > 0 &&
                    !this.IsSelfBuilding && //don't do this for things like queues
                    this.CurrentPlanet != null &&
                    this.UnitData.Player.KnowledgeFromPlanets[this.CurrentPlanet.PlanetNumber] >= this.GetEffectiveMaxKnowledgeCanGather() ) {
                    ZenmevelPoint loc = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    R.DrawDelayedGUITextAutosized( Language.Exhausted,
                                                  loc.X, loc.Y, 10000,
                                                  AnchorLocation.Up, ColorMath.LightRed,
                                                  FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                } else if ( !this.IsSelfBuilding && //don't do this for things like queues
                    this.BuyQueue != null && this.BuyQueue.Count > 0 &&
                    this.UnitData.Player.GalaxySettings.PauseAllConstructors ) {
                    ZenmevelPoint loc = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    R.DrawDelayedGUITextAutosized( Language.HoverPauseAll,
                                                  loc.X, loc.Y, 10000,
                                                  AnchorLocation.Up, ColorMath.LightRed,
                                                  FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                }
                else if ( this.UnitData.EffectiveKnowledgeProduction > 0 &&
                    this.CurrentPlanet != null &&
                    !this.IsSelfBuilding &&
                    ( this.UnitData.Immutable.HackerType == HackerType.KnowledgeHacker ||
                          this.CurrentPlanet.OrbitalCommandStation == null ||
                          Player.AreSameTeam( this.UnitData.PlayerNumber, this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber ) ) ) {
                    // Zero or negative planet knowledge shows as the literal "0" instead of a
                    // formatted number.
                    string knowledge = "0";
                    if ( this.UnitData.Player.KnowledgeFromPlanets[this.CurrentPlanet.PlanetNumber] > 0 )
                        knowledge = this.UnitData.Player.KnowledgeFromPlanets[this.CurrentPlanet.PlanetNumber].ToString("#,##0");
                    ZenmevelPoint loc = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    // The label is shifted left 5 pixels per character. "1,500" moves 25 pixels.
                    loc.X -= knowledge.Length * 5;
                    loc.Y += alsoAddToY;
                    R.DrawDelayedGUITextAutosized( knowledge,
                                                  loc.X, loc.Y, 10000,
                                                  AnchorLocation.Up, ColorMath.KnowledgeInner,
                                                  FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                }
                else if ( this.UnitData.Immutable.IsRelatedToFallenSpireSpecialLogic ) {
                    // A null label from the story logic means nothing is drawn for this unit.
                    String label2 = SpecialLogic_FallenSpire.Instance.GetLabelForRenderHealthPhaseOfStoryRelatedObject(this);
                    if ( label2 != null ) {
                        ZenmevelPoint loc = Game.Instance.PointToCursor(
                            this.locationCenter.X,
                            this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                        );
                        loc.X -= label2.Length * 5;
                        loc.Y += alsoAddToY;
                        R.DrawDelayedGUITextAutosized( label2,
                                                      loc.X, loc.Y, 10000,
                                                      AnchorLocation.Up, ColorMath.KnowledgeInner,
                                                      FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                    }
                }
            }


            //attack and ability recharges and transport capacity
            if ( this.UnitData.Immutable.ShowAbilityRechargeCountdown ) {

                //special logic to handle cases where we want to suppress showing the ability recharge countdown on this object but not in general
                bool suppress = false;
                // With this flag set, the countdown is suppressed unless the planet has a command
                // station owned by an AI player and the unit's hacker type reports itself active
                // there.
                if ( this.UnitData.Immutable.SuppressAbilityRechargeCountdownIfPlanetNotHackable ) {
                    if ( this.CurrentPlanet == null ||
                        this.CurrentPlanet.OrbitalCommandStation == null ||
                        this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                        suppress = true;
                    if ( !suppress ) {
                        // Reaching this check means the planet and station are non-null, so the
                        // hacker call gets a real planet.
                        if ( this.UnitData.Immutable.HackerType.GetIsHackerActive( this.CurrentPlanet, this ) == false )
                            suppress = true;
                    }
                }
                if ( !suppress ) {
                    ZenmevelPoint loc = Game.Instance.PointToCursor(
                        this.locationCenter.X,
                        this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                    );
                    // Countdowns are drawn 18 pixels below the sprite top, under the label row
                    // above, and formatted by Configuration.ToMinutesString.
                    R.DrawDelayedGUITextAutosized( Configuration.ToMinutesString( this.AbilityRechargeSeconds ),
                                                 loc.X, loc.Y + 18, 10000,
                                                 AnchorLocation.Up, ColorMath.White,
                                                 FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
                }
            } else if ( this.UnitData.Immutable.ShowAttackRechargeCountdown &&
                this.AttackRechargeSeconds > 0 ) {
                ZenmevelPoint loc = Game.Instance.PointToCursor(
                    this.locationCenter.X,
                    this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                );
                R.DrawDelayedGUITextAutosized( Configuration.ToMinutesString( this.AttackRechargeSeconds ),
                                             loc.X, loc.Y + 18, 10000,
                                             AnchorLocation.Up, ColorMath.White,
                                             FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
            }
            // Units with transport capacity on the local team show their load as "(carried /
            // capacity)". A null transport list counts as 0, giving "(0 / 4)" for capacity 4.
            if ( this.UnitData.Immutable.TransportCapacity > 0 && Player.AreSameTeam( this.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) ) {
                ZenmevelPoint loc = Game.Instance.PointToCursor(
                    this.locationCenter.X,
                    this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                );
                R.DrawDelayedGUITextAutosized( "(" + ((this.TransportObjects == null) ? 0 : this.TransportObjects.Count) + " / " + this.UnitData.Immutable.TransportCapacity + ")",
                    loc.X, loc.Y + 18, 10000,
                    AnchorLocation.Up, ColorMath.SkyBlue,
                    FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
            } else if ( this.BarracksContainedUnits != null ) {
                ZenmevelPoint loc = Game.Instance.PointToCursor(
                    this.locationCenter.X,
                    this.locationCenter.Y - this.UnitData.Immutable.Animator.Image.SpriteHalfHeight
                );
                R.DrawDelayedGUITextAutosized( "(" + this.BarracksContainedUnits.Count + ")",
                    loc.X, loc.Y + 18, 10000,
                    AnchorLocation.Up, ColorMath.SkyBlue,
                    FontType.IngameOverlay, DrawIn.ScreenUnits, 6 );
            }


            //gather point antenna
            if ( this.IsSelectedNonSim &&
                !Mat.IsPointEmpty( this.GatherPoint ) ) {
                GameImage gatherPointImageLocal = Game.gatherPointImage;
                if ( gatherPointImageLocal != null ) {
                    ZenmevelPoint gatherPoint = Game.Instance.PointToCursor( this.GatherPoint.X, this.GatherPoint.Y );
                    // Subtracting half the image size centers the marker on the gather point,
                    // because drawing starts from the upper-left corner.
                    gatherPoint.X -= gatherPointImageLocal.SpriteHalfWidth;
                    gatherPoint.Y -= gatherPointImageLocal.SpriteHalfHeight;
                    R.DrawImage( gatherPointImageLocal, gatherPoint.X, gatherPoint.Y,
                                ColorMath.White, ShaderType.Normal, 0f,
                                DrawFrom.UpperLeftScreen, DrawLayer.Flares );
                }
            }
        }
    }

    /// <summary>
    /// Sums forcefield strength over every module slot. Slots with a module add that module's max
    /// and current health if it creates a forcefield. Empty slots add only the max health of the
    /// type last mapped to that slot. For example, two 1000-strength shield modules with one
    /// destroyed and the other whole give 1000 current out of 2000 max.
    /// </summary>
    private void GetCurrentAndMaxShieldStrength( out int TotalForcefieldMaxStrength, out int TotalForcefieldCurrentStrength ) {
        TotalForcefieldMaxStrength = 0;
        TotalForcefieldCurrentStrength = 0;
        for ( int i = 0; i < this.Modules.Length; i++ ) {
            ForegroundObject fg = this.Modules[i];
            if ( fg == null ) {
                // The mapping array may be shorter than Modules or null. Slots beyond it
                // contribute nothing.
                if (this.LastModuleTypeToAttachmentPointMappings != null &&
                    this.LastModuleTypeToAttachmentPointMappings.Length > i) {
                    ForegroundObjectType type = this.LastModuleTypeToAttachmentPointMappings[i];
                    if ( type != ForegroundObjectType.None &&
                        this.UnitData.Player.UnitTypes[(int)type] != null ) {
                        ForegroundUnitType unitData = this.UnitData.Player.UnitTypes[(int)type];
                        if ( unitData.Immutable.CreatesForceField == true ) {
                            TotalForcefieldMaxStrength += unitData.MaxHealth;
                        }
                    }
                }
                // An empty slot never adds current strength, so lost shield modules lower the
                // shown percentage instead of being ignored.
                continue; //no module present in this one
            }
            if ( fg.UnitData.Immutable.CreatesForceField == true ) {
                TotalForcefieldMaxStrength += fg.UnitData.MaxHealth;
                TotalForcefieldCurrentStrength += fg.Health;
            }
        }
    }
    /// <summary>
    /// Rounds current over max to a whole percent, for example 750 of 1000 gives 75. It returns 0
    /// when no forcefield module counts toward the maximum.
    /// </summary>
    public int GetShieldPercentNonSim() {
        int TotalForcefieldCurrentStrength;
        int TotalForcefieldMaxStrength;
        this.GetCurrentAndMaxShieldStrength( out TotalForcefieldMaxStrength, out TotalForcefieldCurrentStrength );
        if ( TotalForcefieldMaxStrength == 0 )
            return 0;
        else
            return Mathf.RoundToInt((float) TotalForcefieldCurrentStrength / (float) TotalForcefieldMaxStrength * 100);
    }
    /// <summary>
    /// Rounds health over MaxHealth to a whole percent, for example 333 of 1000 gives 33.
    /// </summary>
    public int GetHealthPercentNonSim() {
        return Mathf.RoundToInt((float) this.Health / (float) this.UnitData.MaxHealth * 100);
    }
    /// <summary>
    /// Supplies the knowledge cap used by the Exhausted label: 9000 for units with the
    /// spire-archive rule and 3000 for all others.
    /// </summary>
    public int GetEffectiveMaxKnowledgeCanGather() {
        if ( this.UnitData.Immutable.UsesSpireArchiveKnowledgeProductionRules )
            return 9000;
        else
            return 3000;
    }

    /// <summary>
    /// True only for a fully cloaked unit whose status is not Normal, or whose owner is AI, or
    /// which is not a ship module. A fully cloaked ship module with Normal status and a non-AI
    /// owner keeps its forcefield.
    /// </summary>
    private bool GetEffectiveIsForcefieldSuppressedByCloak() {
        bool ToReturn = false;
        if ( this.CloakingLevel == CloakingLevel.Full ) {
            if ( this.ActionStatus != ActionStatus.Normal ||
                this.UnitData.Player.Type == PlayerType.AI )
                ToReturn = true;
            else if ( this.UnitData.Immutable.ShipType != ShipType.ShipModule )
                ToReturn = true;
        }
        return ToReturn;
    }


    /// <summary>
    /// Used while loading. Returning true tells the caller to drop this object type, and false
    /// keeps it, possibly after changing Type through the ref parameter. AI players always get
    /// false with no changes.
    /// </summary>
    private bool CheckNonAIRemoveUnusedFGTypeOnLoad( Planet PlanetToBe, ref ForegroundObjectType Type, int PlayerNumber ) {
        Player p = Game.Instance.players[PlayerNumber];

        if ( p.Type == PlayerType.AI )
            return false;

        PlayerPlanetSettings singlePlanetSettings = null;
        // Looking up a planet adds an empty settings entry for it if none exists. This happens
        // whatever the type, so the lookup below can't miss.
        if ( PlanetToBe != null ) {
            if ( !p.PerPlanetSettings.ContainsKey( PlanetToBe.PlanetNumber ) )
                p.PerPlanetSettings[PlanetToBe.PlanetNumber] = new PlayerPlanetSettings();

            singlePlanetSettings = p.PerPlanetSettings[PlanetToBe.PlanetNumber];
        }
        
        // Each control-node type stores its effect in the player's galaxy settings and is then
        // removed. Flags just turn on. Counters go up by one per node, so three AutoBuildEngineerI
        // nodes give 3.
        switch ( Type ) {
            case ForegroundObjectType.UnusedControlNodeAllowTeamControlOfShips:
                p.GalaxySettings.AllowTeamControlOfShips = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerI:
                p.GalaxySettings.AutoBuildEngineerI++;
                return true;
            case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerII:
                p.GalaxySettings.AutoBuildEngineerII++;
                return true;
            case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerIII:
                p.GalaxySettings.AutoBuildEngineerIII++;
                return true;
            case ForegroundObjectType.UnusedControlNodeAutoBuildRebuilders:
                p.GalaxySettings.AutoBuildRebuilder++;
                return true;
            case ForegroundObjectType.UnusedControlNodeAutoFRDMilitary:
                p.GalaxySettings.AutoFRDMilitary = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeAutoFRDEngineers:
                p.GalaxySettings.AutoFRDEngineers = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeFRDLimitedTo80000:
                p.GalaxySettings.FRDLimitedTo80000 = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistAllies:
                p.GalaxySettings.EngineersDoNotAutoAssistAllies = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistQueues:
                p.GalaxySettings.EngineersDoNotAutoAssistQueues = true;
                return true;                   
            case ForegroundObjectType.UnusedControlNodeMakeFormationOffsetsSticky:
                p.GalaxySettings.MakeFormationOffsetsSticky = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeNoEvadeBehaviorOnFriendlyPlanets:
                p.GalaxySettings.NoEvadeBehaviorOnFriendlyPlanets = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeMRSRepairedShipsStayAtMRS:
                p.GalaxySettings.MRSRepairedShipsStayAtMRS = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeEngineersPreferNonMilitary:
                p.GalaxySettings.EngineersPreferNonMilitary = true;
                return true;
            // This node is removed without changing any setting.
            case ForegroundObjectType.UnusedControlNodeDisableAutoManufactoryManagement:
                return true;
            case ForegroundObjectType.UnusedControlNodeSniperFocusFire:
                p.GalaxySettings.SniperFocusFire = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeNonSniperFocusFire:
                p.GalaxySettings.NonSniperFocusFire = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeNoRallyingToAlliedRallyPost:
                p.GalaxySettings.NoRallyingToAlliedRallyPost = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeReclaimedShipsRallyToRallyPost:
                p.GalaxySettings.ReclaimedShipsRallyToRallyPost = true;
                return true;
            case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistLowPowerShips:
                p.GalaxySettings.EngineersDoNotAutoAssistLowPowerShips = true;
                return true;


            #region Single Planet
            // Per-planet counters go up only when a planet was given. Without one, the node is
            // still removed.
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerI:
                if (singlePlanetSettings != null)
                    singlePlanetSettings.AutoBuildEngineerI++;
                return true;
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerII:
                if (singlePlanetSettings != null)
                    singlePlanetSettings.AutoBuildEngineerII++;
                return true;            
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerIII:
                if (singlePlanetSettings != null)
                    singlePlanetSettings.AutoBuildEngineerIII++;
                return true;            
            case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildRebuilders:
                if (singlePlanetSettings != null)
                    singlePlanetSettings.AutoBuildRebuilder++;
                return true;
            #endregion


            #region Fix Deprecated Energy Units
            // Old reactor types are kept but rewritten. The unit becomes a MatterConverter if the
            // same player has an EnergyCollector loaded on the same planet, and an EnergyCollector
            // otherwise.
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactor:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorII:
            case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIII:
                bool HasMatterConverter = false;
                // The search goes through the global object table. It reads each object's
                // loading-time planet, because objects without loading data or a loaded planet are
                // skipped. The first match ends the search.
                foreach ( ForegroundObject fg in Game.Instance.globalFgObjectsInternal.Values ) {
                    if ( fg.UnitData.Immutable.Type != ForegroundObjectType.EnergyCollector )
                        continue;
                    if ( fg.UnitData.Player.Number != PlayerNumber )
                        continue;
                    if ( fg.OnlyForDuringLoadingData == null )
                        continue;
                    if ( fg.OnlyForDuringLoadingData.LoadedPlanet == null )
                        continue;
                    // With no target planet, no collector can match, so the type falls back to
                    // EnergyCollector.
                    if ( PlanetToBe == null ||
                        fg.OnlyForDuringLoadingData.LoadedPlanet.PlanetNumber != PlanetToBe.PlanetNumber )
                        continue;
                    HasMatterConverter = true;
                    break;
                }
                if ( HasMatterConverter )
                    Type = ForegroundObjectType.MatterConverter;

                else
                    Type = ForegroundObjectType.EnergyCollector;
                return false; //do not remove
            #endregion
        }

        // Any other type is removed when the database does not mark it as a player unit, and kept
        // when it does.
        if ( !DatabaseContent.FgObjectIsPlayerUnit[(int) Type] )
            return true;
        else
            return false;
    }
}
