/*
 * Recomputes one unit's derived state and runs its per-type periodic behaviour in a single pass.
 * The state covered includes cloaking, AI behaviour, move speed and acceleration, armour and
 * munitions boosts, supply, force fields, boost and protection links, and incoming shot damage.
 * Most sections run only when RecalculateFull is set. The assistable build queue, move speed,
 * auto-create and ammunition reload sections run on every call unless IsAllProcessingSkipped is
 * set. Several sections read fields that later sections rewrite, so they see the values from the
 * previous full pass. Effects that change unit ownership or spawn units go out as GameCommands
 * through Game.Instance.RequestGameCommand, and only when IsGameHostNonSim is true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public partial class ForegroundObject
{
    /// <summary>
    /// RecalculateFull selects the heavy pass: cloaking, death checks, boosts, protection bounds
    /// and per-type behaviour. Without it, only the cheaper speed, build-queue and build-point
    /// sections run. IsDuringTheGameAndNotDuringLoad defaults to true; a false value stops
    /// auto-creation and the spawn, raid and carrier behaviours from firing. Calls to Die do not
    /// return early, so every later section still runs in the same call on a unit that has just
    /// died.
    /// </summary>
    public void DoRecalculations(bool RecalculateFull, bool IsDuringTheGameAndNotDuringLoad = true)
    {
        if (RecalculateFull)
        {
            #region Cloaking
            // A unit with a ParentShip takes its cloaking level directly from that ship and skips
            // its own cloak rules.
            if (this.ParentShip != null)
            {
                if (this.CloakingLevel != this.ParentShip.CloakingLevel)
                {
                    // Any change to CloakingLevel sets IsAIRefreshNeededNonSim, so AI and
                    // visibility state is refreshed for the new level.
                    this.CloakingLevel = this.ParentShip.CloakingLevel;
                    this.IsAIRefreshNeededNonSim = true;
                }
            }
            else
            {
                // The old level is saved so that a refresh is flagged only when the rules below
                // actually change the result. The level then starts from None, and the branches
                // below pick at most one reason to cloak.
                CloakingLevel oldCloakingLevel = this.CloakingLevel;
                this.CloakingLevel = CloakingLevel.None;
                // Paralysis, self-building or immunity leave the unit uncloaked. Otherwise the
                // else-if chain applies in priority order: a sensor hack on a hostile unit, the
                // invisibility timer, camouflage, allied planetary cloakers, and finally the
                // unit's own cloaking.
                if (this.UnitData.Immutable.IsAbsolutelyPositivelyAlwaysCloaked)
                    this.CloakingLevel = CloakingLevel.Full;
                else if (this.ParalysisSeconds == 0 && !this.IsSelfBuilding && !this.UnitData.Immutable.ImmuneToCloaking)
                {
                    // The sensor-hacker debuff is checked on the planet the unit is on. If
                    // CurrentPlanet is null, the cold-storage planet is checked instead.
                    bool IsNegatingCloakViaSensorHackOnThisUnit = false;
                    if (this.CurrentPlanet != null)
                    {
                        if (this.CurrentPlanet.GetIsHackingDebuffActive(HackerType.SensorHacker))
                            IsNegatingCloakViaSensorHackOnThisUnit = true;
                    }
                    else if (this.ColdStoragePlanet != null)
                        if (this.ColdStoragePlanet.GetIsHackingDebuffActive(HackerType.SensorHacker))
                            IsNegatingCloakViaSensorHackOnThisUnit = true;
                    if (IsNegatingCloakViaSensorHackOnThisUnit && this.GetEffectiveIsHostileToHumanTeam())
                    {
                        //Don't set the CloakingLevel here -- if the player has the sensor specialist active on the planet with this unit in his
                        //garrison, he'll be able to see everything
                    }
                    else if (this.UnitData.Immutable.InvisibilityCloakTimer > 0)
                    {
                        // The timer allows a full cloak only while the fail count is below
                        // InvisibilityCloakTimer. For example, with a timer of 3, fail counts 0 to
                        // 2 stay cloaked and a count of 3 or more drops the cloak.
                        if (this.InvisibilityCloakFailCount < this.UnitData.Immutable.InvisibilityCloakTimer)
                            this.CloakingLevel = CloakingLevel.Full;
                    }
                    else if (this.IsCamouflaged)
                        this.CloakingLevel = CloakingLevel.Full;
                    else if (this.CurrentRollup != null && this.CurrentRollup.AlliedPlanetaryCloakers.Count > 0)
                    {
                        // Units under any allied planetary cloaker in the rollup are fully
                        // cloaked, except planetary cloakers themselves.
                        if (this.UnitData.Immutable.Type != ForegroundObjectType.PlanetaryCloaker)
                            this.CloakingLevel = CloakingLevel.Full;
                    }
                    else if ((this.UnitData.Immutable.HasCloaking || this.IsCloakingBoosted || IsNegatingCloakViaSensorHackOnThisUnit) && CloakingRechargeSeconds <= 0)
                    {
                        // Reaching this branch with an active sensor hack means the unit is not
                        // hostile to the human team, because that case was caught above. Such a
                        // unit is given a full cloak even if it has no cloaking of its own.
                        if (IsNegatingCloakViaSensorHackOnThisUnit)
                            this.CloakingLevel = CloakingLevel.Full;
                        else if (this.EngineHealthRemaining > 0 && !this.PlayerHasNegativeEnergy)
                        {
                            // Ordinary cloaking also needs a working engine and non-negative
                            // player energy. Any positive CloakingNoneSeconds keeps the unit
                            // visible. Cloaking helpers in range reset that counter to 0 in the
                            // cloaking-bounds section further down.
                            if (this.CloakingNoneSeconds > 0)
                                this.CloakingLevel = CloakingLevel.None;
                            else
                                this.CloakingLevel = CloakingLevel.Full;
                        }
                    }
                }
                if (oldCloakingLevel != this.CloakingLevel)
                    this.IsAIRefreshNeededNonSim = true;
            }
            #endregion

            #region AIBehavior Suppression
            //Don't let planetary roamers stick around if the planet is an enemy's -- there's a different dedicated behavior type
            //for enemy planetary roaming.
            if (this.AIBehaviorType == AIBehaviorType.PlantaryRoamer && (this.CurrentPlanet == null || this.CurrentPlanet.OrbitalCommandStation == null || !Player.AreSameTeam(this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, this.UnitData.PlayerNumber)))
                this.AIBehaviorType = AIBehaviorType.Normal;
            #endregion

            #region Various unit-class-type death checks
            // die when station is offline due to corehackers
            if (this.UnitData.Immutable.IsDestroyedWithCommandStation || (this.UnitData.Immutable.DiesOnPlanetOwnershipChangeIfNotHackedWith != HackerType.None && this.CurrentPlanet != null && !this.CurrentPlanet.GetIsHackingDebuffActive(this.UnitData.Immutable.DiesOnPlanetOwnershipChangeIfNotHackedWith)))
            {
                // This applies to units flagged to die with the command station, or units whose
                // required hack type is set and is not active on their planet. They die when there
                // is no planet, no orbital command station, or a station on another team.
                if (this.CurrentPlanet == null || this.CurrentPlanet.OrbitalCommandStation == null || !Player.AreSameTeam(this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, this.UnitData.PlayerNumber))
                {
                    this.Die(DeathCause.DyingWithCommandStation);
                }
            }

            //update the object to move towards
            this.OtherObjectToMoveTowards = this.CalcOtherObjectToMoveTowards();

            // The unit dies when it has no planet or the planet has no guard posts left that are
            // neither wormhole nor special-forces posts.
            if (this.UnitData.Immutable.IsDestroyedWhenNoGuardPosts)
            {
                if (this.CurrentPlanet == null || this.CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts.Count == 0)
                    this.Die(DeathCause.AIEyeDyingDueToNoSupportingGuardPosts);
            }

            // AI and minor-faction units with this flag are captured once their planet is
            // controlled and its command station belongs to a non-AI player. Health above the
            // unit's starting health is first clamped down to it.
            if (this.UnitData.Immutable.IsCapturedOnPlanetOwnershipChange && (this.UnitData.Player.Type == PlayerType.AI || this.ActionStatus == ActionStatus.MinorFaction) &&
                this.CurrentPlanet != null && this.CurrentPlanet.ControllingPlayer >= 0 && CurrentPlanet.OrbitalCommandStation != null &&
                CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
            {
                if (this.Health > this.UnitData.StartingHealth)
                    this.SetHealth(this.UnitData.StartingHealth, false);
                if (Game.Instance.IsGameHostNonSim)
                {
                    GameCommand command = GameCommand.Create(GameCommandType.GiveUnits, false);
                    // The GiveUnits command carries this unit's number, the command station
                    // owner's player number and 1. The host is the only one that issues it, so the
                    // change of owner applies through the command path on every machine.
                    command.Fill(-1, this.FGObjectNumber, this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, 1);
                    Game.Instance.RequestGameCommand(command);
                }
            }

            // Self-building units and units already being removed are skipped, so a unit is never
            // replaced while under construction or twice.
            if (this.UnitData.Immutable.ChecksForAutomaticFreeUpgrading && !this.IsSelfBuilding && !this.ToBeRemoved)
            {
                ForegroundObjectType UpgradeTo = ForegroundObjectType.None;
                switch (this.UnitData.Immutable.Type)
                {
                    case ForegroundObjectType.MetalHarvester:
                        if (this.UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockMetalHarvesterIII))
                            UpgradeTo = ForegroundObjectType.MetalHarvesterIII;
                        else if (this.UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockMetalHarvesterII))
                            UpgradeTo = ForegroundObjectType.MetalHarvesterII;
                        break;
                    case ForegroundObjectType.MetalHarvesterII:
                        if (this.UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockMetalHarvesterIII))
                            UpgradeTo = ForegroundObjectType.MetalHarvesterIII;
                        break;
                    default:
                        break;
                }
                if (UpgradeTo != ForegroundObjectType.None)
                {
                    // The old unit dies first. The host then buys the upgraded type for the same
                    // player, at the same planet and position, tagged as added ship ownership.
                    this.Die(DeathCause.AutoupgradedUnit);
                    if (Game.Instance.IsGameHostNonSim)
                    {
                        GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                        command.Fill(-1, (int)UpgradeTo, this.UnitData.PlayerNumber, this.CurrentPlanet.PlanetNumber, this.LocationCenter.X, this.LocationCenter.Y, (int)AIProgressTrackingTypes.AddedShipOwnership);
                        Game.Instance.RequestGameCommand(command);
                    }
                }
            }
            #endregion
        }

        #region Gates and remains
        // The non-short-circuit & evaluates both operands. Invincible units are never removed by
        // this block.
        if (!this.UnitData.Immutable.IsInvincible & RecalculateFull)
        {
            switch (this.UnitData.Immutable.ShipType)
            {
                case ShipType.Gate:
                case ShipType.Remains:
                    //kill off the gate/remains if it is being destroyed.
                    //later we'll do a capture thing if a command station is present.
                    if (this.UnitData.Player.Type == PlayerType.AI && this.UnitData.Immutable.Type != ForegroundObjectType.WarpRelay)
                    {
                        // AI gates and remains, other than warp relays, die once their planet's
                        // controller is no longer on their team.
                        if (this.CurrentPlanet != null && !Player.AreSameTeam(this.CurrentPlanet.ControllingPlayer, this.UnitData.PlayerNumber))
                            this.Die(DeathCause.LackOfAlliedCommandStation);
                    }
                    break;
            }
        }
        #endregion

        // Units flagged to skip all processing stop here, after the cloaking, death and gate
        // checks above.
        if (!this.UnitData.Immutable.IsAllProcessingSkipped)
        {
            #region adjust foldouts (StartingPoint)
            // GameSecond & 7 is zero only on multiples of 8, such as 0, 8 and 16. Foldout checks
            // therefore run at most once every eight game seconds, and only on full
            // recalculations.
            if (this.UnitData.Immutable.FoldsOutIntoOneOfThesePerExtraPlayerOnceCaptured.Count > 0 && this.UnitData.Player.Type != PlayerType.AI &&
                this.ActionStatus == ActionStatus.Normal && RecalculateFull && (Game.Instance.GameSecond & 7) == 0)
            {
                this.EnsureOneFoldoutPerHumanPlayerForCapturable();
            }
            #endregion
            #region adjust foldouts (SingularNeuron)
            if (this.UnitData.Immutable.FoldsOutIntoOneOfThesePerPlayerInWonOffroadSpace != ForegroundObjectType.None && RecalculateFull && (Game.Instance.GameSecond & 7) == 0)
            {
                if (this.CurrentPlanet != null)
                {
                    bool IsValidSituation = false;
                    // On an offroad planet, foldouts are made only after the scenario containing
                    // it has been completed successfully. On any other planet they are always
                    // allowed.
                    if (this.CurrentPlanet.IsOffroad)
                    {
                        OffroadScenario scenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet(this.CurrentPlanet);
                        if (scenario != null && scenario.GetHasBeenCompletedSuccessfully())
                            IsValidSituation = true;
                    }
                    else
                        IsValidSituation = true;
                    if (IsValidSituation)
                        this.EnsureOneFoldoutPerHumanPlayerForCapturable();
                }
            }
            #endregion

            #region build queue
            // i'm still leaving non-buildqueue units as having the enabled-for-buys flag
            // its easier than sanity checking all the code that uses that flag
            if (this.ActionStatus == ActionStatus.Normal)
            {
                // A normal-status unit that cannot pause, and has no real build queue or no buy
                // categories, is switched on for buying. The flag is only ever set here, never
                // cleared.
                if (!this.IsBuyQueueEnabled
                    && !this.GetEffectiveCanPause()
                    && (!this.UnitData.Immutable.HasBuildQueue
                        || this.UnitData.Immutable.BuyCategories.Length == 0))
                    this.IsBuyQueueEnabled = true;
            }
            #endregion

            #region assistable build queue
            // The galaxy-wide PauseAllConstructors setting forces the assistable flag off before
            // any per-unit checks.
            if (this.UnitData.Player.GalaxySettings.PauseAllConstructors)
                this.HasAssistableBuildQueue = false;
            else if (this.UnitData.Immutable.BuyCategories.Length == 0 || !this.UnitData.Immutable.HasBuildQueue)
            {
                //do nothing! leave it as is off the getgo even if it can build units, etc
            }
            else
            {
                #region Check to See if There is Any Upgrade to Assist or Research to Continue
                // The flag starts as a copy of IsBuyQueueEnabled, and each later check can only
                // turn it off. A disabled queue is therefore never assistable.
                this.HasAssistableBuildQueue = this.IsBuyQueueEnabled;
                if (this.HasAssistableBuildQueue)
                {
                    if (this.UnitData.Immutable.BuildQueueShouldObeyGarrisonConstraints 
                        && this.CurrentPlanet != null && this.CurrentRollup != null
                        && this.UnitData.Player.PerPlanetSettings.ContainsKey(this.CurrentPlanet.PlanetNumber))
                    {
                        PlayerPlanetSettings settings = this.UnitData.Player.PerPlanetSettings[this.CurrentPlanet.PlanetNumber];
                        // A positive per-planet limit suppresses local military queues once allied
                        // mobile military reaches it. For example, with a limit of 20 and 20 or
                        // more allied mobile units present, the queue is not assistable. A limit
                        // of 0 disables the check.
                        if (settings.SuppressLocalMilitaryBuildQueuesIfMoreThanThisManyAlliedMobileMilitary > 0
                            && this.CurrentRollup.AlliedMobileMilitary.Count >= settings.SuppressLocalMilitaryBuildQueuesIfMoreThanThisManyAlliedMobileMilitary)
                        {
                            this.HasAssistableBuildQueue = false;
                        }
                    }
                }
                if (this.HasAssistableBuildQueue)
                {
                    // An empty or missing queue, or negative energy on a unit that is affected by
                    // it, makes the queue unassistable without scanning the items.
                    if (this.BuyQueue == null || this.BuyQueue.Count == 0 || (this.PlayerHasNegativeEnergy && !this.UnitData.Immutable.IsUnaffectedByNegativeEnergy))
                        this.HasAssistableBuildQueue = false;
                    else
                    {
                        // The flag is cleared again before the scan, so it ends true only if some
                        // item in the queue qualifies.
                        this.HasAssistableBuildQueue = false;//reset due to the system initting as true
                        bool hasgeneratedenergyrecently = true;
                        ForegroundUnitType ueffect;
                        BuyQueueItem queueitem;
                        for (int i = 0; i < this.BuyQueue.Count; i++)
                        {
                            queueitem = this.BuyQueue[i];
                            ueffect = this.UnitData.Player.UnitTypes[(int)queueitem.TypeToBuild];
                            // The queue is walked front to back, and the first item that decides
                            // the result stops the scan. An item whose metal is already stocked
                            // but whose positive energy use exceeds the owner's net energy minus
                            // buffer ends the scan with the flag off. Items that need no energy
                            // never trigger this check.
                            if (hasgeneratedenergyrecently && this.StoredBuildMetal >= ueffect.MetalCost &&
                                ueffect.EnergyUse > 0 && //need to check that the energy use is not just zero
                                ueffect.EnergyUse > this.UnitData.Player.GetNetEnergyMinusBuffer())
                            {
                                // can't assist on the front of the queue if you don't have energy to do this sucker
                                this.HasAssistableBuildQueue = false;
                                break;
                            }
                            else if (ueffect.Immutable.ShipType == ShipType.ShipModule)
                            {
                                // A ship-module item counts as assistable only when this unit
                                // still has a free attachment point for that module type.
                                if (ShipModuleFunctions.GetNumberOfAttachmentPointsAvailableForModuleType(this, queueitem.TypeToBuild, true) > 0)
                                {
                                    this.HasAssistableBuildQueue = true;
                                    break;
                                }
                            }
                            else if (ueffect.GetShipCapRemaining(this.CurrentPlanet) > 0)
                            {
                                // Any other item counts as assistable when its ship cap on the
                                // current planet still has room. Items that fail every test are
                                // passed over and the scan moves to the next one.
                                this.HasAssistableBuildQueue = true;
                                break;
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion

            #region EffectiveMoveSpeed calc
            // Units with a base MoveSpeed of 0 never enter the speed section, so their
            // EffectiveMoveSpeed and acceleration are left as they were.
            if (this.UnitData.MoveSpeed > 0)
            {
                if (this.ParalysisSeconds > 0)
                    this.EffectiveMoveSpeed = 0;
                else
                {
                    // Normal-status threat-fleet units take the global threat-fleet speed limit as
                    // both group speed caps. A negative limit clears both caps to 0, which means
                    // no cap.
                    if (this.AIBehaviorType == AIBehaviorType.ThreatFleet && this.ActionStatus == ActionStatus.Normal)
                    {
                        if (ThreatFleetLogic.Instance.CurrentThreatFleetSpeedLimit < 0)
                        {
                            this.SlowestBoostableGroupMoveSpeed = 0;
                            this.SlowestNonBoostableGroupMoveSpeed = 0;
                        }
                        else
                        {
                            this.SlowestBoostableGroupMoveSpeed = ThreatFleetLogic.Instance.CurrentThreatFleetSpeedLimit;
                            this.SlowestNonBoostableGroupMoveSpeed = ThreatFleetLogic.Instance.CurrentThreatFleetSpeedLimit;
                        }
                    }
                    // Group speeds between 1 and 5 are treated as no cap by zeroing them. For
                    // example, a slowest boostable speed of 4 becomes 0, so the group no longer
                    // holds the unit back.
                    if (this.SlowestBoostableGroupMoveSpeed > 0 && this.SlowestBoostableGroupMoveSpeed < 6)
                        this.SlowestBoostableGroupMoveSpeed = 0;
                    if (this.SlowestNonBoostableGroupMoveSpeed > 0 && this.SlowestNonBoostableGroupMoveSpeed < 6)
                        this.SlowestNonBoostableGroupMoveSpeed = 0;
                    int tempMoveSpeed = 0;
                    int baseMoveSpeedAfterBuffs = 0;
                    // The boostable group cap is itself boosted, then clamped to 1400. The
                    // non-boostable cap replaces it when it is positive and is either lower, or
                    // the boosted value is below 6. For example, a non-boostable 30 against a
                    // boosted 50 gives a group cap of 30.
                    int boostedMoveSpeed = this.BoostSpeed(this.SlowestBoostableGroupMoveSpeed, true);
                    if (boostedMoveSpeed > 1400) boostedMoveSpeed = 1400;
                    if (this.SlowestNonBoostableGroupMoveSpeed > 0 && (this.SlowestNonBoostableGroupMoveSpeed < boostedMoveSpeed || boostedMoveSpeed < 6))
                        baseMoveSpeedAfterBuffs = this.SlowestNonBoostableGroupMoveSpeed;
                    else
                        baseMoveSpeedAfterBuffs = boostedMoveSpeed;
                    // Boosts are withheld from units immune to speed boosting and from
                    // minor-faction units.
                    bool shouldGetBoosts = !this.UnitData.Immutable.ImmuneToSpeedBoosting && this.ActionStatus != ActionStatus.MinorFaction;
                    // An undamaged engine starts from the base MoveSpeed. Any engine damage
                    // switches to damagedMoveSpeed before boosts are applied.
                    if (engineDamage == 0)
                        tempMoveSpeed = this.UnitData.MoveSpeed;
                    else
                        tempMoveSpeed = this.damagedMoveSpeed;
                    // A unit that should teleport, with no enemy teleport preventers in its
                    // rollup, loses boosts. That rule applies only when the game options have
                    // teleporting enabled.
                    if (shouldGetBoosts)
                        shouldGetBoosts = !(this.GetEffectiveShouldTeleport() && this.CurrentRollup != null && this.CurrentRollup.EnemyTeleportPreventers.Count == 0) || !Game.Instance.Options.HasTeleporting;
                    tempMoveSpeed = this.BoostSpeed(tempMoveSpeed, shouldGetBoosts);
                    // The boosted speed is kept before the 1400 clamp, the group cap and gravity
                    // are applied, so other code can see the unlimited value.
                    this.EffectiveMoveSpeedBeforeGravityEffectsOrLimits = tempMoveSpeed;
                    if (tempMoveSpeed > 1400) tempMoveSpeed = 1400;
                    // A positive group cap lowers the unit's speed to the group's pace and never
                    // raises it.
                    if (baseMoveSpeedAfterBuffs > 0 && baseMoveSpeedAfterBuffs < tempMoveSpeed) tempMoveSpeed = baseMoveSpeedAfterBuffs;
                    if (this.CurrentRollup != null)
                    {
                        if (!this.UnitData.Immutable.ImmuneToGravity)
                        {
                            // Gravity effects use bit shifts. With a speed of 100, a fifty-percent
                            // reducer gives 100 >> 1 = 50. Thirty-seven-point-five percent gives
                            // 100 - (12 + 25) = 63, and eighteen-point-seven-five percent gives
                            // 100 - (6 + 12) = 82. Only the strongest applicable reduction is
                            // used, and offroad planets always take the halving. Units immune to
                            // gravity skip all three.
                            if (this.CurrentRollup.ReducesEnemySpeedByFiftyPercent.Count > 0 || (this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad))
                                tempMoveSpeed = tempMoveSpeed >> 1;
                            else if (this.CurrentRollup.ReducesEnemySpeedByThirtySevenPointFivePercent.Count > 0 || (this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad))
                                tempMoveSpeed = tempMoveSpeed - ((tempMoveSpeed >> 3) + (tempMoveSpeed >> 2));
                            else if (this.CurrentRollup.ReducesEnemySpeedByEighteenPointSevenFivePercent.Count > 0 || (this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad))
                                tempMoveSpeed = tempMoveSpeed - ((tempMoveSpeed >> 4) + (tempMoveSpeed >> 3));
                        }
                    }
                    // A positive gravity speed cap recorded earlier lowers the result when it is
                    // smaller than the computed speed.
                    if (this.LastSpeedCapFromGravity > 0 && this.LastSpeedCapFromGravity < tempMoveSpeed)
                        this.EffectiveMoveSpeed = this.LastSpeedCapFromGravity;
                    else
                        this.EffectiveMoveSpeed = tempMoveSpeed;
                    // A unit following a coordinating ship is moved to that ship's speed plus 5.
                    // If the unit has engine damage and is at or below that target, it keeps its
                    // own speed unless the coordinator uses tight coordination rules. For example,
                    // with a coordinator at 40 and an undamaged unit at 60, the unit becomes 45.
                    if (this.CoordinatingShip != null && shouldGetBoosts && (this.EffectiveMoveSpeed != this.CoordinatingShip.EffectiveMoveSpeed + 5))
                    {
                        if (this.CoordinatingShip.UnitData.Immutable.UseTightCoordinationRules || this.engineDamage == 0 || this.EffectiveMoveSpeed > this.CoordinatingShip.EffectiveMoveSpeed + 5)
                            this.EffectiveMoveSpeed = this.CoordinatingShip.EffectiveMoveSpeed + 5;
                    }
                }
                // For normal-status human-player units, speed is capped by distance from the
                // origin. VeryBasicWrongRange gives a quick first test, and
                // ApproxDistanceBetweenPointsFast confirms it before any cap is applied. Beyond
                // 160000 the speed becomes 1, beyond 100000 it becomes 8, and beyond 80000 it
                // becomes 16. Only the first band whose cheap distance and current speed both
                // exceed its limit is tried.
                if (this.UnitData.Player.Type == PlayerType.Player && this.ActionStatus == ActionStatus.Normal)
                {
                    int dist = Mat.VeryBasicWrongRange(this.LocationCenter, Mat.ZeroPoint);
                    //performance improvements 2016-7-7
                    if (dist > 160000 && this.EffectiveMoveSpeed > 1)
                    {
                        if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, Mat.ZeroPoint, 160000) > 160000)
                            this.EffectiveMoveSpeed = 1;
                    }
                    else if (dist > 100000 && this.EffectiveMoveSpeed > 8)
                    {
                        if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, Mat.ZeroPoint, 100000) > 100000)
                            this.EffectiveMoveSpeed = 8;
                    }
                    else if (dist > 80000 && this.EffectiveMoveSpeed > 16)
                    {
                        if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, Mat.ZeroPoint, 80000) > 80000)
                            this.EffectiveMoveSpeed = 16;
                    }
                }

                // Acceleration comes in three steps by speed, and both the thresholds and the
                // steps scale with combat style. Normal gives 3 at 40 or more, 2 at 18 or more,
                // else 1. Fast-and-dangerous doubles both, and blitz quadruples them. For example,
                // a speed of 50 gives 3 in Normal, 2 in fast-and-dangerous and 4 in blitz.
                switch (Game.Instance.Options.CurrentCombatStyle)
                {
                    case CombatStyle.Normal:
                        if (this.EffectiveMoveSpeed >= 40)
                            this.EffectiveAcceleration = 3;
                        else if (this.EffectiveMoveSpeed >= 18)
                            this.EffectiveAcceleration = 2;
                        else
                            this.EffectiveAcceleration = 1;
                        break;
                    case CombatStyle.FastAndDangerous:
                        if (this.EffectiveMoveSpeed >= 80)
                            this.EffectiveAcceleration = 6;
                        else if (this.EffectiveMoveSpeed >= 36)
                            this.EffectiveAcceleration = 4;
                        else
                            this.EffectiveAcceleration = 2;
                        break;
                    case CombatStyle.Blitz:
                        if (this.EffectiveMoveSpeed >= 160)
                            this.EffectiveAcceleration = 12;
                        else if (this.EffectiveMoveSpeed >= 72)
                            this.EffectiveAcceleration = 8;
                        else
                            this.EffectiveAcceleration = 4;
                        break;
                }
            }
            #endregion

            #region habitat (AutoCreate)
            // The auto-create section runs at most once per game second, and only while buying is
            // enabled and the game is not loading. LastRebuildGameSecond is shared with the
            // ammunition reload and golem sections below, so whichever runs first in a given
            // second stamps it for the others.
            if ((this.UnitData.Immutable.AutoCreatesInside.Count > 0 || this.UnitData.Immutable.AutoCreatesOneFromCategoryInside.Count > 0) &&
                this.LastRebuildGameSecond < Game.Instance.GameSecond &&
                IsDuringTheGameAndNotDuringLoad && this.IsBuyQueueEnabled)
            {
                bool gainsbuildpoints = true;
                // Units that only build up on alerted planets gain points on planets controlled by
                // another team, or on planets likely to reinforce. Other units always gain points.
                if (this.UnitData.Immutable.OnlyIncrementsBuildPointsWhenOnAlertedPlanet)
                {
                    gainsbuildpoints = false;
                    if (this.CurrentPlanet != null)
                    {
                    if (!Player.AreSameTeam(this.UnitData.PlayerNumber, this.CurrentPlanet.ControllingPlayer))
                        gainsbuildpoints = true;
                    else if (this.CurrentPlanet.IsLikelyToReinforce)
                        gainsbuildpoints = true;
                    }
                }

                // The two flags are kept apart on purpose. Units that gain build points from
                // damage still stamp the second and still spend points they already hold, but get
                // no per-second increment here.
                bool actuallygainsbuildpoints = gainsbuildpoints;

                // if it takes damage also need to skip this
                if (this.UnitData.Immutable.GainsBuildPointsWhenTakesDamage)
                    gainsbuildpoints = false;

                if (actuallygainsbuildpoints)
                {
                    this.LastRebuildGameSecond = Game.Instance.GameSecond;
                    if (gainsbuildpoints)
                    {
                        // Build points climb by one per second and stop at
                        // AutoCreateAtBuildPointCount. Reaching that count allows one auto-create
                        // execution, provided GetEffectiveMayAutoCreateUnit permits it.
                        if (this.InternalBuildPoints < this.UnitData.AutoCreateAtBuildPointCount)
                            this.InternalBuildPoints++;
                    }
                    //check if there are any build points to spend them on new units inside
                    if (this.InternalBuildPoints >= this.UnitData.AutoCreateAtBuildPointCount)
                    {
                        //Only the host can run the logic for actually deciding to purchase something
                        if (this.GetEffectiveMayAutoCreateUnit())
                            this.DoOneExecutionOfAutoCreatesInsideLogic(false, this.CurrentPlanet);
                    }
                }
            }
            #endregion

            #region Finite Counter Ships / Gettin' Ammunition
            if (this.UnitData.Immutable.NumberOfFiniteCounterReloadsPerSecond > 0 &&
                this.LastRebuildGameSecond < Game.Instance.GameSecond &&
                this.IsBuyQueueEnabled)
            {
                this.LastRebuildGameSecond = Game.Instance.GameSecond;
                // The ammunition cap is the first non-zero of the missile, laser, shell and
                // energy-shot maximums, checked in that order.
                int max = this.UnitData.Immutable.MaxFiniteCounterMissiles;
                if (max == 0)
                    max = this.UnitData.Immutable.MaxFiniteCounterLasers;
                if (max == 0)
                    max = this.UnitData.Immutable.MaxFiniteCounterShells;
                if (max == 0)
                    max = this.UnitData.Immutable.MaxFiniteCounterEnergyShots;
                // InternalBuildPoints here holds the ammunition count. Each second it gains the
                // reload amount, clamped to the cap. For example, with 3 reloads per second, a cap
                // of 10 and a current count of 9, the count becomes 12 and is clamped to 10. A
                // count already at the cap is left alone.
                if (this.InternalBuildPoints < max)
                {
                    this.InternalBuildPoints += this.UnitData.Immutable.NumberOfFiniteCounterReloadsPerSecond;
                    if (this.InternalBuildPoints > max)
                        this.InternalBuildPoints = max;
                }
            }
            #endregion

            if (RecalculateFull)
            {
                #region Forcefield toggling
                // Units with an exo-shield ship type run the same toggling logic as force-field
                // creators, but also need a guarded object of that type.
                bool mustMatchProtectedShipType = (this.UnitData.Immutable.ExoShieldShipType != ShipType.None);
                if (this.UnitData.Immutable.CreatesForceField || mustMatchProtectedShipType)
                {
                    bool shouldforcefieldbeon = true;
                    // The field must be off when the unit has no planet, is self-building, lacks
                    // energy or supply, has buying disabled, is paralysed, or is suppressed by
                    // cloak. HasSupply and PlayerHasNegativeEnergy are only recomputed further
                    // down, so this check uses their values from the previous full pass.
                    if (this.CurrentPlanet == null || this.IsSelfBuilding || this.PlayerHasNegativeEnergy || !this.IsBuyQueueEnabled || this.GetEffectiveIsForcefieldSuppressedByCloak() || !this.HasSupply
                        || this.ParalysisSeconds > 0)
                        shouldforcefieldbeon = false;
                    if (shouldforcefieldbeon && this.CurrentRollup != null && this.CurrentRollup.EnemyOldStylePlanetArmorInhibitors.Count > 0)
                        shouldforcefieldbeon = false;
                    // AI force-field jammers on the planet switch the field off, unless this unit
                    // is on the team of player number 8.
                    if (shouldforcefieldbeon && this.CurrentPlanet != null && this.CurrentPlanet.FgAIForcefieldJammers.Count > 0 && !this.GetIsOnPlayersTeam(8))
                        shouldforcefieldbeon = false;

                    // An exo shield without a guarded object searches this unit's rollup for one
                    // of its own units of the matching ship type. The search reaches
                    // LoneUnitRadius2X plus 500 from this unit's centre.
                    if (mustMatchProtectedShipType && this.GuardingObject == null)
                    {
                        //if we don't have a guarding object and need one, find what we should guard
                        ForegroundObject obj = Configuration.ObjectCollidesWithSpecificShipTypeOfMineFromList(this.LocationCenter,
                        this.UnitData.Immutable.LoneUnitRadius2X + 500, this.CurrentMyRollup.Units,
                            this.UnitData.Immutable.ExoShieldShipType, this.UnitData.PlayerNumber, true);
                        if (obj != null)
                            this.SetGuardingObject(obj, false);
                    }

                    // Work is done only when the on/off state changes. Turning the field on
                    // re-applies the current position, the unit's own and the guarded object's AI
                    // refresh are flagged, and repeated calls with an unchanged state cost
                    // nothing.
                    if (shouldforcefieldbeon != this.IsForceFieldOn)
                    {
                        this.SetIsForceFieldOn(shouldforcefieldbeon);
                        if (shouldforcefieldbeon)
                            this.SetPosition(this.locationCenter.X, this.locationCenter.Y); //this brings it in line with the position of the unit
                        this.IsAIRefreshNeededNonSim = true; //needed to update visibility of shields or force fields if the buff changes
                        if (mustMatchProtectedShipType && this.GuardingObject != null)
                            this.GuardingObject.IsAIRefreshNeededNonSim = true;
                    }
                }

                switch (this.UnitData.Immutable.ShipType)
                {
                    case ShipType.Command_Station:
                        // Command stations are forced on after the toggle above has run, with the
                        // radius set to LoneUnitRadius. Whatever the conditions above decided, a
                        // command station's field always ends up on.
                        this.SetIsForceFieldOn(true);
                        this.CurrentForceFieldRadius = this.UnitData.Immutable.LoneUnitRadius;
                        break;
                }
                #endregion

                #region Boost Recalcs
                #region armor boost recalc
                // The base armour boost is twice the internal boosted count. Minor factions always
                // get 0. Any enemy armour inhibitor sets the sum to -2. Otherwise each allied
                // planet booster adds 2 more, and the total is capped at 2. For example, no
                // internal boosts and one booster give 2, and internal 1 with one booster gives 4,
                // capped to 2.
                int armorboostamountsum = this.InternalArmorBoostedCount + this.InternalArmorBoostedCount;
                if (this.ActionStatus == ActionStatus.MinorFaction)
                    armorboostamountsum = 0;
                else
                {
                    if (this.CurrentRollup != null)
                    {
                        if (this.CurrentRollup.EnemyOldStylePlanetArmorInhibitors.Count > 0 || this.CurrentRollup.EnemyNewStylePlanetArmorInhibitors.Count > 0)
                            armorboostamountsum = -2;
                        else if (this.CurrentRollup.AlliedPlanetArmorBoosters.Count > 0)
                            armorboostamountsum = armorboostamountsum + this.CurrentRollup.AlliedPlanetArmorBoosters.Count + this.CurrentRollup.AlliedPlanetArmorBoosters.Count;
                    }
                }
                if (armorboostamountsum > 2)
                    armorboostamountsum = 2;
                // The AI refresh is flagged only when the effective value actually changes, so a
                // steady boost triggers no extra refreshes.
                if (this.EffectiveArmorBoostedCount != armorboostamountsum)
                {
                    this.EffectiveArmorBoostedCount = armorboostamountsum;
                    this.IsAIRefreshNeededNonSim = true; //needed to update visibility of shields or force fields if the buff changes
                }
                #endregion

                #region munitions boost recalc
                // Each allied inter-planet munitions unit in the rollup adds 1 to the internal
                // munitions boost. The total is capped at the unit's
                // MaximumPersonalMunitionsBoost.
                FInt munitionsboostamountsum = this.InternalMunitionsBoostedAmount;
                if (this.CurrentRollup != null)
                {
                    if (this.CurrentRollup.AlliedInterPlanetMunitions.Count > 0)
                        munitionsboostamountsum = munitionsboostamountsum + this.CurrentRollup.AlliedInterPlanetMunitions.Count;
                }
                if (munitionsboostamountsum > this.UnitData.Immutable.MaximumPersonalMunitionsBoost)
                    munitionsboostamountsum = this.UnitData.Immutable.MaximumPersonalMunitionsBoost;
                if (this.EffectiveMunitionsBoostedAmount != munitionsboostamountsum)
                {
                    this.EffectiveMunitionsBoostedAmount = munitionsboostamountsum;
                    this.IsAIRefreshNeededNonSim = true; //needed to update visibility of shields or force fields if the buff changes
                }
                #endregion
                #endregion

                // The energy flag is updated only for non-AI, normal-status units whose player has
                // had a resource event. It turns on when net energy, ignoring the buffer, is below
                // -30000 and the unit is affected by negative energy.
                if (this.UnitData.Player.Type != PlayerType.AI && this.UnitData.Player.HasHadResourceEvent && this.ActionStatus == ActionStatus.Normal)
                {
                    if (this.UnitData.Player.GetNetEnergyIgnoringBuffer() < -30000 && !this.UnitData.Immutable.IsUnaffectedByNegativeEnergy)
                        this.PlayerHasNegativeEnergy = true;
                    else
                        this.PlayerHasNegativeEnergy = false;
                }

                #region Camouflaging
                if (this.UnitData.Immutable.UsesCamouflageWhenNotMoving ||
                    (this.UnitData.Player.AITypeData.GetsCamouflagerLogic && !this.UnitData.Immutable.ImmuneToCamouflaging))
                {
                    // A camouflage-capable unit is camouflaged while it is standing still, its
                    // attack has recharged, it has a positive speed and it does not teleport. The
                    // cloaking section at the top reads this flag before it is set here, so
                    // cloaking follows the value from the previous full pass.
                    this.IsCamouflaged = !this.IsMoving
                        && this.AttackRechargeSeconds <= 0
                        && this.EffectiveMoveSpeed > 0
                        && !this.UnitData.Immutable.UsesTeleportation;
                }
                #endregion

                #region supply
                if (this.CurrentRollup != null)
                {
                    // HasSupply changes only when the unit has a rollup. Non-normal units are
                    // always supplied. Units needing supply, or needing it to operate while not
                    // self-building, follow the planet's supply. All other units are always
                    // supplied.
                    if (this.ActionStatus != ActionStatus.Normal)
                        this.HasSupply = true;
                    else if (this.UnitData.Immutable.RequiresSupply)
                        this.HasSupply = this.CurrentRollup.PlanetHasSupply;
                    else if (this.UnitData.Immutable.RequiresSupplyToOperate && !this.IsSelfBuilding)
                        this.HasSupply = this.CurrentRollup.PlanetHasSupply;
                    else
                        this.HasSupply = true;
                }
                #endregion

                #region Munitions Boost Object Bounds
                if (this.MunitionsBoostObjects != null && this.MunitionsBoostObjects.Count > 0)
                {
                    ForegroundObject munitionsObj;
                    // Each entry is dropped when the boosted unit is dead, removed, or on another
                    // planet. Dropping it resets that unit's internal munitions boost to zero. The
                    // i-- after RemoveAt makes the loop revisit the index that now holds the next
                    // entry.
                    for (int i = 0; i < this.MunitionsBoostObjects.Count; i++)
                    {
                        munitionsObj = this.MunitionsBoostObjects[i];
                        if (munitionsObj.Health <= 0 || munitionsObj.ToBeRemoved || munitionsObj.CurrentPlanet != this.CurrentPlanet)
                        {
                            this.MunitionsBoostObjects.RemoveAt(i);
                            munitionsObj.InternalMunitionsBoostedAmount = Mat.Zero;
                            i--;
                        }
                        else
                        {
                            //performance improvement 2016-7-7
                            if (this.UnitData.Immutable.MunitionsBoostRange < 100000)
                            {
                                // Ranges of 100000 or more skip the distance check, so at those
                                // ranges only death, removal and planet changes can drop a link.
                                if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter,
                                    munitionsObj.LocationCenter, this.UnitData.Immutable.MunitionsBoostRange) > this.UnitData.Immutable.MunitionsBoostRange)
                                {
                                    this.MunitionsBoostObjects.RemoveAt(i);
                                    munitionsObj.InternalMunitionsBoostedAmount = Mat.Zero;
                                    i--;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Shield Boost Object Bounds
                if (this.ArmorBoostObjects != null && this.ArmorBoostObjects.Count > 0)
                {
                    for (int i = 0; i < this.ArmorBoostObjects.Count; i++)
                    {
                        // A boosted unit leaves the list when it is dead, removed, off this
                        // planet, or beyond ShieldBoostRange. Its internal armour count is
                        // decremented and its AI refreshed, undoing the +1 this link had given.
                        ForegroundObject shieldObj = this.ArmorBoostObjects[i];
                        //performance improvement 2016-7-7
                        if (shieldObj.Health <= 0 || shieldObj.ToBeRemoved || shieldObj.CurrentPlanet != this.CurrentPlanet
                            || Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, shieldObj.LocationCenter, this.UnitData.Immutable.ShieldBoostRange)
                                > this.UnitData.Immutable.ShieldBoostRange)
                        {
                            this.ArmorBoostObjects.RemoveAt(i);
                            shieldObj.InternalArmorBoostedCount--;
                            shieldObj.IsAIRefreshNeededNonSim = true;
                            i--;
                        }
                    }
                }
                #endregion

                #region cloaking bounds
                if (this.CloakingBoostObjects != null && this.CloakingBoostObjects.Count > 0)
                {
                    for (int i = 0; i < this.CloakingBoostObjects.Count; i++)
                    {
                        // Helpers out of range are dropped. Helpers still in range have
                        // CloakingNoneSeconds reset to 0 on every full pass, which lets the
                        // cloaking section grant them a full cloak.
                        ForegroundObject helper = this.CloakingBoostObjects[i];
                        //performance improvement 2016-7-7
                        if (helper.Health <= 0 || helper.ToBeRemoved || helper.CurrentPlanet != this.CurrentPlanet
                            || Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, helper.LocationCenter, this.UnitData.Immutable.CloakingBoostRange)
                            > this.UnitData.Immutable.CloakingBoostRange)
                        {
                            this.CloakingBoostObjects.RemoveAt(i);
                            i--;
                        }
                        else
                            helper.CloakingNoneSeconds = 0;
                    }
                }
                #endregion

                #region recalc incomingDamage
                // Incoming damage is rebuilt from scratch at most once per game second, and the
                // stamp is taken first. The sniper, non-sniper and engine totals restart at zero
                // and are summed over the current shot list.
                if (this.LastTotalIncomingShotDamageSetGameSecond < Game.Instance.GameSecond)
                {
                    this.LastTotalIncomingShotDamageSetGameSecond = Game.Instance.GameSecond;
                    this.SniperIncomingShotDamage = 0;
                    this.NonSniperIncomingShotDamage = 0;
                    this.IncomingEngineDamage = 0;
                    OtherObject oobj;
                    if (this.TargetedByShots != null)
                        for (int i = 0; i < this.TargetedByShots.Count; i++)
                        {
                            oobj = this.TargetedByShots[i];
                            // Counter shots, and shots that are being countered, are skipped and
                            // contribute no damage.
                            if (oobj.MobileData.ShotData.IsCounterShot || oobj.MobileData.ShotData.IsShotBeingCountered)
                                continue;
                            // A shot is treated as stale when it is on another planet, is removed,
                            // is aimed at a different unit with no force field of this unit
                            // blocking it, or has a kill-target second below 3.
                            if (oobj.CurrentPlanet != this.CurrentPlanet
                                || oobj.ToBeRemoved
                                || (oobj.MobileData.ShotData.FGObjectToKill != this && oobj.MobileData.ShotData.ShotBlockedForceField != this)
                                || oobj.MobileData.ShotData.LastShotObjectToKillSetGameSecond < 3) //valid for a long time 2013-06-10
                            {
                                //Should never be needed because we unregister in ShotData, but just to be safe...
                                oobj.SetShotObjectToKill(null, null, false, 0, 0, null); //this removes us from its list, and gets it to quit targeting its main targetedobject
                                oobj.ToBeRemoved = true; //HAD TO BE ADDED to double down on this; we've still got some that wind up persisting, and not sure how that would be possible anymore
                                // The shot is taken out of TargetedByShots here as well, and the
                                // index is stepped back so the loop revisits the slot.
                                if (this.TargetedByShots.Contains(oobj))
                                    this.TargetedByShots.Remove(oobj); //manually remove it.  Be nice to not have to do this, but for some bizarre reason, the unregistration fails, and this likewise
                                i--;
                            }
                            else
                            {
                                // Shots with an attack range above SNIPER_SHOT_RANGE_THRESHOLD
                                // count as sniper damage, and all other shots as non-sniper
                                // damage. Engine damage is summed for every valid shot either way.
                                if (oobj.MobileData.ShotData.ShotAttackRange > OtherObject.SNIPER_SHOT_RANGE_THRESHOLD)
                                {
                                    this.SniperIncomingShotDamage += oobj.MobileData.ShotData.ShotDamage;
                                }
                                else
                                {
                                    this.NonSniperIncomingShotDamage += oobj.MobileData.ShotData.ShotDamage;
                                }
                                this.IncomingEngineDamage += oobj.MobileData.ShotData.ShotEngineDamage;
                            }
                        }

                    // RecalculateHealthAfter runs once per rebuild, after all three totals are
                    // final.
                    this.RecalculateHealthAfter();
                }

                #endregion

                #region Protecting Force Field Range Bounds
                // A protecting field link is cleared when the field is dead, removed, on another
                // planet, or when this unit lies outside the field's current radius.
                // BasicRangeCheck performs the radius test.
                if (this.ProtectingHumanOnlyAttackReducingForceField != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingHumanOnlyAttackReducingForceField.Health <= 0 || this.ProtectingHumanOnlyAttackReducingForceField.ToBeRemoved
                        || this.ProtectingHumanOnlyAttackReducingForceField.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingHumanOnlyAttackReducingForceField.LocationCenter,
                            this.ProtectingHumanOnlyAttackReducingForceField.CurrentForceFieldRadius)))
                    {
                        if (this.ProtectingForceField == this.ProtectingHumanOnlyAttackReducingForceField)
                            this.ProtectingForceField = null; //don't leave a stale reference
                        this.ProtectingHumanOnlyAttackReducingForceField = null;
                        // After losing a force-field protection, units with this flag request a
                        // retry of their protections whatever the performance cost.
                        if (this.UnitData.Immutable.RetryProtectionsImmediatelyAfterLosingForcefieldProtections)
                            this.NeedsToRetryProtectionsRegardlessOfPerformanceImpact = true;
                    }
                }
                // The general field is checked only when it is a different object from the
                // human-only field above, so a shared reference is never tested twice.
                if (this.ProtectingForceField != null && this.ProtectingForceField != this.ProtectingHumanOnlyAttackReducingForceField)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingForceField.Health <= 0 || this.ProtectingForceField.ToBeRemoved
                        || this.ProtectingForceField.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingForceField.LocationCenter, this.ProtectingForceField.CurrentForceFieldRadius)))
                    {
                        this.ProtectingForceField = null;
                        if (this.UnitData.Immutable.RetryProtectionsImmediatelyAfterLosingForcefieldProtections)
                            this.NeedsToRetryProtectionsRegardlessOfPerformanceImpact = true;
                    }
                }
                #endregion

                #region Protecting Exo Shield Bounds
                // An exo-shield link is dropped only when the shield dies or is removed. Unlike
                // the other links, distance and planet are not checked.
                if (this.CurrentExoShield != null)
                {
                    if (this.CurrentExoShield.Health <= 0 || this.CurrentExoShield.ToBeRemoved)
                        this.CurrentExoShield = null;
                }
                #endregion

                #region Protecting Missile Counter Range Bounds
                // Each counter-type protector below is cleared when it is dead, removed, on
                // another planet, or when this unit is outside that protector's
                // CounterShooterRadius.
                if (this.ProtectingCounterMissile != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingCounterMissile.Health <= 0 || this.ProtectingCounterMissile.ToBeRemoved
                        || this.ProtectingCounterMissile.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingCounterMissile.LocationCenter,
                            this.ProtectingCounterMissile.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingCounterMissile = null;
                }
                #endregion

                #region Protecting Finite Counter Range Bounds
                if (this.ProtectingFiniteCounters != null && this.ProtectingFiniteCounters.Count > 0)
                {
                    // The finite-counter list is filtered in place with RemoveAt and i--. The list
                    // is kept even when it ends up empty.
                    for (int i = 0; i < this.ProtectingFiniteCounters.Count; i++)
                    {
                        ForegroundObject obj = this.ProtectingFiniteCounters[i];
                        //performance improvement 2016-7-7
                        if (obj.Health <= 0 || obj.ToBeRemoved || obj.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, obj.LocationCenter, obj.UnitData.Immutable.CounterShooterRadius)))
                        {
                            this.ProtectingFiniteCounters.RemoveAt(i);
                            i--;
                        }
                    }
                }
                #endregion

                #region Protecting Dark Matter Range Bounds
                if (this.ProtectingCounterDarkMatter != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingCounterDarkMatter.Health <= 0 || this.ProtectingCounterDarkMatter.ToBeRemoved
                        || this.ProtectingCounterDarkMatter.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingCounterDarkMatter.LocationCenter, this.ProtectingCounterDarkMatter.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingCounterDarkMatter = null;
                }
                #endregion

                #region Protecting Sniper Counter Range Bounds
                if (this.ProtectingCounterSniper != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingCounterSniper.Health <= 0 || this.ProtectingCounterSniper.ToBeRemoved
                        || this.ProtectingCounterSniper.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingCounterSniper.LocationCenter, this.ProtectingCounterSniper.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingCounterSniper = null;
                }
                #endregion

                #region Protecting Reducing Counter Range Bounds
                if (this.ProtectingLaserReducer != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingLaserReducer.Health <= 0 || this.ProtectingLaserReducer.ToBeRemoved
                        || this.ProtectingLaserReducer.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingLaserReducer.LocationCenter, this.ProtectingLaserReducer.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingLaserReducer = null;
                }
                #endregion

                #region Protecting Counter All Range Bounds
                if (this.ProtectingCounterAll != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingCounterAll.Health <= 0 || this.ProtectingCounterAll.ToBeRemoved
                        || this.ProtectingCounterAll.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingCounterAll.LocationCenter, this.ProtectingCounterAll.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingCounterAll = null;
                }
                #endregion

                #region Protecting Decoy Missile Range Bounds
                if (this.ProtectingDecoyMissile != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingDecoyMissile.Health <= 0 || this.ProtectingDecoyMissile.ToBeRemoved
                        || this.ProtectingDecoyMissile.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingDecoyMissile.LocationCenter, this.ProtectingDecoyMissile.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingDecoyMissile = null;
                }
                #endregion

                #region Protecting Decoy Laser Range Bounds
                if (this.ProtectingDecoyLaser != null)
                {
                    //performance improvement 2016-7-7
                    if (this.ProtectingDecoyLaser.Health <= 0 || this.ProtectingDecoyLaser.ToBeRemoved
                        || this.ProtectingDecoyLaser.CurrentPlanet != this.CurrentPlanet
                        || !(Mat.BasicRangeCheck(this.LocationCenter, ProtectingDecoyLaser.LocationCenter, this.ProtectingDecoyLaser.UnitData.Immutable.CounterShooterRadius)))
                        this.ProtectingDecoyLaser = null;
                }
                #endregion

                #region nuclear bomb death check
                // Once the unit has existed for longer than
                // PlanetOnlyNuclearExplosionAfterSeconds, it destroys its planet and sets its own
                // health to 0. For example, with a limit of 30, the blast fires on the first full
                // pass at which more than 30 seconds have passed since ExistedSinceGameSecond.
                if (this.UnitData.Immutable.PlanetOnlyNuclearExplosionAfterSeconds > 0)
                {
                    if (Game.Instance.GameSecond - this.ExistedSinceGameSecond > this.UnitData.Immutable.PlanetOnlyNuclearExplosionAfterSeconds)
                    {
                        this.CurrentPlanet.DestroyPlanet(true, true);
                        this.SetHealth(0, false);
                    }
                }
                #endregion

                #region scouting intel
                // I've moved this here because this is some sort of end-of-turn processing
                // and that will let this logic actually take into account the turn and
                // the unit being pushed to the planet they are moving to immediately
                // because the Step time is subtracted here
                if (this.CurrentPlanet != null && this.UnitData.Player.Type != PlayerType.AI && this.ActionStatus == ActionStatus.Normal)
                {
                    if (this.UnitData.Immutable.IsScout)
                    {
                        // A negative LastScoutedGameSecond means the planet has never been
                        // scouted, so the intel sound plays only for the first scout to arrive.
                        // Each later pass just updates the timestamp.
                        if (this.CurrentPlanet.LastScoutedGameSecond < 0)
                            Game.Instance.PlaySound("NewPlanetIntel", SoundType.Interface);
                        this.CurrentPlanet.LastScoutedGameSecond = Game.Instance.GameSecond;
                        if (!this.CurrentPlanet.HasEverBeenSeen)
                            this.CurrentPlanet.HasEverBeenSeen = true;
                    }
                }
                #endregion

                #region Accidental Transformations
                //Accidental transformation
                if (this.UnitData.Immutable.BecomesAtFullHealth != ForegroundObjectType.None)
                {
                    // A unit at or above max health transforms into BecomesAtFullHealth. Human
                    // players must have enough net energy minus buffer for the new type's positive
                    // energy use. AI players need AIAutomaticallyAssistsConstruction. Other player
                    // types always qualify.
                    if (this.Health >= this.UnitData.MaxHealth)
                    {
                        bool shouldbecome = true;
                        if (this.UnitData.Player.Type == PlayerType.Player)
                        {
                            ForegroundUnitType ueffect = this.UnitData.Player.UnitTypes[(int)this.UnitData.Immutable.BecomesAtFullHealth];
                            if (ueffect.EnergyUse > 0 && ueffect.EnergyUse > this.UnitData.Player.GetNetEnergyMinusBuffer())
                                shouldbecome = false;
                        }
                        else if (this.UnitData.Player.Type == PlayerType.AI)
                        {
                            if (!this.UnitData.Immutable.AIAutomaticallyAssistsConstruction)
                                shouldbecome = false;
                        }
                        if (Game.Instance.IsGameHostNonSim && shouldbecome)
                        {
                            // The host requests the metamorphosis as a command carrying this
                            // unit's number, so the change goes through the command path.
                            GameCommand command = GameCommand.Create(GameCommandType.MetamorphoseUnit, false);
                            command.Fill(-1, this.FGObjectNumber);
                            Game.Instance.RequestGameCommand(command);
                        }
                    }
                }
                #endregion
                #region GenericSiloForConstructionShipsWitInternalDelay
                // Once construction finishes, a silo removes itself, sets its health to 0 and has
                // the host buy its BuildLimitedToType at its own position. The number bought is
                // BuildLimitedToCount, with a minimum of one.
                if (this.UnitData.Immutable.AutoBuildsLimitedToTypeWhenComplete && !this.IsSelfBuilding)
                {
                    this.ToBeRemoved = true;
                    this.SetHealth(0, false);
                    if (Game.Instance.IsGameHostNonSim && this.UnitData.Immutable.BuildLimitedToType != ForegroundObjectType.None)
                    {
                        int spawncount = 1;
                        if (this.UnitData.Immutable.BuildLimitedToCount > 1)
                            spawncount = this.UnitData.Immutable.BuildLimitedToCount;
                        for (int i = 0; i < spawncount; i++)
                        {
                            GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                            command.Fill(-1, (int)this.UnitData.Immutable.BuildLimitedToType, this.UnitData.PlayerNumber, CurrentPlanet.PlanetNumber,
                                this.LocationCenter.X, this.LocationCenter.Y, (int)AIProgressTrackingTypes.AddedShipOwnership);
                            Game.Instance.RequestGameCommand(command);
                        }
                    }
                }
                #endregion

                #region ai-related - AIEyeBehavior
                if (this.UnitData.Immutable.AIEyeBehaviorType != AIEyeBehaviorType.None)
                {
                    if (RecalculateFull && !Game.Instance.IsExportingUnitRelativeChart)
                    {
                        // An eye triggers when the number of enemy human units exceeds twice the
                        // allied units and the warp grid is not shut down. The margin by which
                        // enemies exceed twice the allies also sizes the spawn. For example, 30
                        // enemies and 5 allies trigger it with a margin of 20.
                        bool enemyHumanCountExceedsCutoff = this.CurrentPlanet != null && this.CurrentRollup != null && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() && this.CurrentRollup.EnemyHumanUnits.Count > this.CurrentRollup.AlliedUnits.Count + this.CurrentRollup.AlliedUnits.Count;
                        int baseCommandPointValue = this.CurrentRollup == null ? 0 : this.CurrentRollup.EnemyHumanUnits.Count - (this.CurrentRollup.AlliedUnits.Count + this.CurrentRollup.AlliedUnits.Count);
                        #region standard spawning
                        if(this.UnitData.Immutable.AIEyeBehaviorType.Contains(AIEyeBehaviorType.StandardSpawning))
                        {
                            if (enemyHumanCountExceedsCutoff)
                            {
                                // The Mace type's strength sets the point scale. The budget is the
                                // margin times that strength divided by 2, and the largest ship
                                // allowed is twice that strength or the budget, whichever is
                                // smaller. For example, with a margin of 20 and a strength of S,
                                // the budget is 10S and ships up to 2S are allowed.
                                FInt fleetPointLevel = this.UnitData.Player.UnitTypes[(int)ForegroundObjectType.Mace].StrengthIgnoringMark;
                                FInt fleetPointLimit = baseCommandPointValue * fleetPointLevel / 2;
                                FInt minPointLevel = fleetPointLevel * 2;
                                if (minPointLevel > fleetPointLimit)
                                    minPointLevel = fleetPointLimit;

                                Buy bc = null;
                                // The buy category is chosen from AI tech level plus one: light,
                                // medium, heavy, very heavy, and really heavy for tier 5 or
                                // higher.
                                int tier = this.UnitData.Player.AITechLevel + 1;
                                switch (tier)
                                {
                                    case 1:
                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.LightShips];
                                        break;
                                    case 2:
                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.MediumShips];
                                        break;
                                    case 3:
                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.HeavyShips];
                                        break;
                                    case 4:
                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.VeryHeavyShips];
                                        break;
                                    default:
                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.ReallyHeavyShips];
                                        break;
                                }
                                if (bc != null && bc.SubTypes.Count > 0)
                                {
                                    ForegroundUnitType ufg = null;
                                    const int MAX_SPAWN_COUNT = 100;
                                    int failcount = MAX_SPAWN_COUNT;
                                    // The loop draws random subtypes until the budget reaches
                                    // zero. A draw stronger than the allowed maximum counts as a
                                    // failure, and 100 failures in a row end the loop. Each
                                    // accepted ship is paid from the budget, which can overshoot
                                    // below zero on the last pick, and the failure count resets.
                                    while (fleetPointLimit > Mat.Zero)
                                    {
                                        ufg = this.UnitData.Player.UnitTypes[(int)bc.SubTypes[Game.Instance.GameRandomSim.Next(0, bc.SubTypes.Count)]];
                                        FInt pointValue = ufg.StrengthIgnoringMark;
                                        if (pointValue > minPointLevel)
                                        {
                                            failcount--;
                                            if (failcount <= 0)
                                                break;
                                            continue;
                                        }
                                        fleetPointLimit -= pointValue;

                                        #region Wave Creation
                                        if (Game.Instance.IsGameHostNonSim)
                                        {
                                            GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                                            command.Fill(-1, (int)ufg.Immutable.Type, this.UnitData.PlayerNumber, CurrentPlanet.PlanetNumber,
                                                this.LocationCenter.X, this.LocationCenter.Y, (int)AIProgressTrackingTypes.AddedInitialShipToTriggerExpDecay);
                                            Game.Instance.RequestGameCommand(command);
                                        }
                                        #endregion

                                        //Dictated by the Spawner, can be retrieved any time after it's dished out these ships.
                                        CurrentPlanet.LocalPlayerLastAutoSpawnedNonSim = Game.Instance.GameSecond;
                                        // The planet records the spawn time, the spawner's type
                                        // and the margin for every ship spawned, so these fields
                                        // always describe the latest wave.
                                        CurrentPlanet.LocalPlayerLastAutoSpawnTypeNonSim = this.UnitData.Immutable.Type;
                                        CurrentPlanet.LocalPlayerLastAutoSpawnHowFarOverThreshold = baseCommandPointValue;
                                        failcount = MAX_SPAWN_COUNT;
                                    }
                                }
                            }
                        }
                        #endregion

                        if (this.UnitData.Immutable.AIEyeBehaviorType.Contains(AIEyeBehaviorType.StandsDownWhenNotTriggered))
                        {
                            // A stand-down eye's buy queue stays enabled only while it is
                            // triggered, and is switched off again as soon as the cutoff is no
                            // longer exceeded.
                            this.IsBuyQueueEnabled = enemyHumanCountExceedsCutoff;
                            if (enemyHumanCountExceedsCutoff)
                            {
                                this.CurrentPlanet.LocalPlayerLastAutoSpawnedNonSim = Game.Instance.GameSecond; //Dictated by the Spawner, can be retrieved any time after it's dished out these ships.
                                this.CurrentPlanet.LocalPlayerLastAutoSpawnTypeNonSim = this.UnitData.Immutable.Type;
                                this.CurrentPlanet.LocalPlayerLastAutoSpawnHowFarOverThreshold = baseCommandPointValue;
                                switch (this.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.NuclearEye:
                                        // A recharged nuclear eye raises AI progression by 50 and
                                        // destroys its planet, then starts its ability recharge,
                                        // so it cannot detonate again before the recharge ends.
                                        if (this.CurrentPlanet != null && this.AbilityRechargeSeconds <= 0)
                                        {
                                            Player.IncrementAIProgression(50, Language.Current.GetValue("AIPChangeDescription_DetonationOf") + " " + this.UnitData.Immutable.ShortName);
                                            this.CurrentPlanet.DestroyPlanet(true, true, true, true, true);
                                            this.SetAbilityRecharge(false);
                                        }
                                        break;
                                    case ForegroundObjectType.ThreateningEye:
                                        if (this.CurrentPlanet != null && this.AbilityRechargeSeconds <= 0)
                                        {
                                            //Build spawn list of all AI player owned planets
                                            temp_EligibleSpawnTargets.Clear();
                                            Planet planet = null;
                                            for (int i = 0; i < Game.Instance.planets.Count; i++)
                                            {
                                                planet = Game.Instance.planets[i];
                                                // Every planet whose orbital command station is
                                                // placed on a planet and is on this eye's team
                                                // becomes a possible spawn target. The scratch list
                                                // is cleared before and after use, so no targets
                                                // carry over from another unit.
                                                if (planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.CurrentPlanet != null && Player.AreSameTeam(this.UnitData.PlayerNumber, planet.OrbitalCommandStation.UnitData.PlayerNumber))
                                                    temp_EligibleSpawnTargets.Add(planet.OrbitalCommandStation);
                                            }
                                            if (temp_EligibleSpawnTargets.Count > 0)
                                            {
                                                planet = this.CurrentPlanet;
                                                Buy bc = null;
                                                int tier = this.UnitData.Player.AITechLevel + 1;
                                                // Core AI planets and human home planets always use
                                                // tier 5. Other tiers are clamped to the range 1 to
                                                // 5.
                                                if (planet.IsCoreAIPlanet || planet.PlayerHomePlanet >= 0)
                                                    tier = 5;
                                                if (tier > 5) tier = 5;
                                                if (tier < 1) tier = 1;
                                                switch (tier)
                                                {
                                                    case 1:
                                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.LightShips];
                                                        break;
                                                    case 2:
                                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.MediumShips];
                                                        break;
                                                    case 3:
                                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.HeavyShips];
                                                        break;
                                                    case 4:
                                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.VeryHeavyShips];
                                                        break;
                                                    case 5:
                                                        bc = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.ReallyHeavyShips];
                                                        break;
                                                }
                                                if (bc != null && bc.SubTypes.Count > 0)
                                                {
                                                    // The strength budget is AI difficulty times
                                                    // OLD_TARGET_LIST_THRESHOLD_IN_SECONDS times the
                                                    // handicap multiplier. It is divided by the strength
                                                    // of one random subtype, and the whole part gives
                                                    // the ship count, with a minimum of one. Every ship
                                                    // of the wave goes to one randomly chosen allied
                                                    // command station.
                                                    FInt fleetPointLimit = this.UnitData.Player.AIDifficulty * OLD_TARGET_LIST_THRESHOLD_IN_SECONDS * this.UnitData.Player.GetHandicapMultiplier(false);
                                                    ForegroundObjectType sendType = bc.SubTypes[Game.Instance.GameRandomSim.Next(0, bc.SubTypes.Count)];
                                                    var spawnData = this.UnitData.Player.UnitTypes[(int)sendType];
                                                    fleetPointLimit /= spawnData.StrengthIgnoringMark;
                                                    int spawnCount = fleetPointLimit.IntValue;
                                                    if (spawnCount < 1)
                                                        spawnCount = 1;
                                                    var spawnTarget = temp_EligibleSpawnTargets[Game.Instance.GameRandomSim.Next(0, temp_EligibleSpawnTargets.Count)];
                                                    for (int i = 0; i < spawnCount; i++)
                                                    {
                                                        if (Game.Instance.IsGameHostNonSim)
                                                        {
                                                            GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                                                            command.Fill(-1, (int)sendType, this.UnitData.PlayerNumber, spawnTarget.CurrentPlanet.PlanetNumber,
                                                                spawnTarget.LocationCenter.X, spawnTarget.LocationCenter.Y, (int)AIProgressTrackingTypes.AddedShipFromThreateningEye);
                                                            Game.Instance.RequestGameCommand(command);
                                                        }
                                                    }
                                                }
                                            }
                                            temp_EligibleSpawnTargets.Clear();
                                            // The recharge starts even when no targets or
                                            // categories were found, so a failed attempt still
                                            // waits out the full recharge.
                                            this.SetAbilityRecharge(false);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region ai-related - bugsprayers
                if (this.UnitData.Immutable.IsBugsprayerForBugsprayPurposes && this.CurrentPlanet != null)
                {
                    // Only live bugs not on this sprayer's team are counted, and the spray needs
                    // more than 40 of them, so 40 bugs are not enough.
                    int count = 0;
                    for (int i = 0; i < this.CurrentPlanet.FgBugsForBugsprayPurposesUnits.Count; i++)
                    {
                        ForegroundObject obj = this.CurrentPlanet.FgBugsForBugsprayPurposesUnits[i];
                        if (obj.GetIsOnPlayersTeam(this.UnitData.PlayerNumber))
                            continue;
                        if (obj.Health <= 0 || obj.ToBeRemoved) continue;
                        count++;
                    }
                    if (count > 40)
                    {
                        //kill everything
                        for (int i = 0; i < this.CurrentPlanet.FgBugsForBugsprayPurposesUnits.Count; i++)
                        {
                            // The kill pass goes over the whole bug list, skipping only units
                            // already dead or removed, and credits each death to this sprayer. A
                            // local message names the planet.
                            ForegroundObject obj = this.CurrentPlanet.FgBugsForBugsprayPurposesUnits[i];
                            if (obj.Health <= 0 || obj.ToBeRemoved) continue;
                            obj.SetHealth(0, false, false, true);
                            obj.Die(DeathCause.BugSpray, this);
                        }
                        ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("AIDeployedBugspray"), this.CurrentPlanet.Name), ColorMath.LightRed);
                    }
                }
                #endregion
                switch (this.UnitData.Immutable.Type)
                {
                    #region raid engine
                    case ForegroundObjectType.RaidEngine:
                    case ForegroundObjectType.AICoreRaidEngineGuardPost:
                    case ForegroundObjectType.OneShotRaidEngineNoAIP:
                    case ForegroundObjectType.RaidEye:
                    case ForegroundObjectType.CoreRaidEye:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            // Raid-style units fire only when recharged, outside chart export,
                            // with the warp grid up, and after the first 60 game seconds.
                            if (this.CurrentPlanet != null && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() && this.AbilityRechargeSeconds <= 0 && !Game.Instance.IsExportingUnitRelativeChart &&
                                Game.Instance.GameSecond > 60)
                            {
                                bool succeeded = false;
                                // The wave tech level is the higher of the AI's tech level and the
                                // planet's original tech level. Home planets, core planets and
                                // core raid guard posts use 5.
                                int effectiveTechLevel = this.UnitData.Player.AITechLevel;
                                if (this.CurrentPlanet.AIOriginalTechLevel > effectiveTechLevel)
                                    effectiveTechLevel = this.CurrentPlanet.AIOriginalTechLevel;
                                if (this.CurrentPlanet.PlayerHomePlanet >= 0 || this.CurrentPlanet.IsCoreAIPlanet || this.UnitData.Immutable.Type == ForegroundObjectType.AICoreRaidEngineGuardPost)
                                    effectiveTechLevel = 5; //go all out

                                // Units without an eye behaviour first try linked planets. Offroad
                                // planets are skipped. An AI-held linked planet qualifies only if
                                // it holds at least one normal-status enemy human military unit. A
                                // linked planet not held by the AI qualifies without that check.
                                if(this.UnitData.Immutable.AIEyeBehaviorType == AIEyeBehaviorType.None)
                                {//raid engines should launch from their owned linked planets with hostile, attacking stuff on them
                                    Planet otherplanet;
                                    List<ForegroundObject> enemyList;
                                    for(int i = 0; i < this.CurrentPlanet.LinkedPlanets.Count; i++)
                                    {
                                        otherplanet = this.CurrentPlanet.LinkedPlanets[i];
                                        if (otherplanet.IsOffroad)
                                            continue;
                                        if (otherplanet.OrbitalCommandStation != null && otherplanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
                                        {
                                            enemyList = otherplanet.TeamUnits[1].EnemyHumanMilitaryUnits;
                                            if (enemyList.Count < 1)
                                                continue;
                                            bool foundNonCitadel = false;
                                            for(int j = 0; j < enemyList.Count; j++)
                                            {
                                                if (enemyList[j].ActionStatus == ActionStatus.Normal)
                                                {
                                                    foundNonCitadel = true;
                                                    break;
                                                }
                                            }
                                            if (!foundNonCitadel)
                                                continue;
                                        }
                                        FInt waveSizeMarker = FInt.FromParts(2, 0);
                                        if (this.UnitData.Immutable.Type == ForegroundObjectType.AICoreRaidEngineGuardPost)
                                            waveSizeMarker = FInt.FromParts(2, 0);

                                        bool doLog = false;
                                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                        {
                                            Configuration.WriteToInfoFile("LogicLog_AIMechanic_Waves_MainThread.txt",
                                                "Triggering " + this.UnitData.Immutable.Type + " for linked planet " + otherplanet.Name + ", wave size factor: "
                                                + waveSizeMarker.ReadableString + " ; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond));
                                            doLog = true;
                                        }

                                        succeeded = true;
                                        if (Game.Instance.IsGameHostNonSim)
                                        {
                                            StringBuilder sb = null;
                                            if (doLog)
                                                sb = new StringBuilder();
                                            FInt multiplierBonusForMultiHumanMultiAlienMaps = Mat.One;
                                            // With more than one human player or extra homeworld,
                                            // the wave multiplier equals that total. For example,
                                            // 3 gives 1 + 3 - 1 = 3, so the wave strength is 2
                                            // times base strength times 3.
                                            if (Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount > 1)
                                                multiplierBonusForMultiHumanMultiAlienMaps = multiplierBonusForMultiHumanMultiAlienMaps + Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount - 1;
                                            WaveLogic.CreateWaveToPlanet(this.UnitData.Player, otherplanet, this.CurrentPlanet,
                                                Game.Instance.GameSecond + 60, this.UnitData.Player.AIProgressionLevelEffective,
                                                effectiveTechLevel, waveSizeMarker * this.UnitData.Player.GetBaseWaveStrength(null) * multiplierBonusForMultiHumanMultiAlienMaps,
                                                ForegroundObjectType.None, false, this.UnitData.Immutable.ShortName, WaveOverrideType.None,
                                                true, sb);
                                        }
                                        // The wave targets the first qualifying linked planet,
                                        // arrives 60 seconds from now, and ends the search. Each
                                        // trigger launches at most one linked-planet wave.
                                        break; //one only per raid engine
                                    }
                                }
                                if (!succeeded)
                                {
                                    List<ForegroundObject> enemyList = this.CurrentPlanet.TeamUnits[1].EnemyHumanMilitaryUnits;
                                    // If no linked-planet wave was sent, the own planet is tried.
                                    // It qualifies at once unless the AI holds it and it has at
                                    // most one enemy human military unit. In that case it still
                                    // qualifies if one of those units has normal status.
                                    bool foundNonCitadel = !(enemyList.Count <= 1 && this.CurrentPlanet.OrbitalCommandStation != null
                                        && this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI);
                                    if (!foundNonCitadel)
                                    {
                                        for (int j = 0; j < enemyList.Count; j++)
                                        {
                                            if (enemyList[j].ActionStatus == ActionStatus.Normal)
                                            {
                                                foundNonCitadel = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (foundNonCitadel)
                                    {
                                        FInt waveSizeMarker = FInt.FromParts(2, 0);
                                        if (this.UnitData.Immutable.Type == ForegroundObjectType.AICoreRaidEngineGuardPost)
                                            waveSizeMarker = FInt.FromParts(2, 0);

                                        bool doLog = false;
                                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                        {
                                            Configuration.WriteToInfoFile("LogicLog_AIMechanic_Waves_MainThread.txt",
                                                "Triggering " + this.UnitData.Immutable.Type + " for own planet " + this.CurrentPlanet.Name + ", wave size factor: "
                                                + waveSizeMarker.ReadableString + " ; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond));
                                            doLog = true;
                                        }

                                        succeeded = true;
                                        if (Game.Instance.IsGameHostNonSim)
                                        {
                                            StringBuilder sb = null;
                                            if (doLog)
                                                sb = new StringBuilder();
                                            FInt multiplierBonusForMultiHumanMultiAlienMaps = Mat.One;
                                            if (Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount > 1)
                                                multiplierBonusForMultiHumanMultiAlienMaps = multiplierBonusForMultiHumanMultiAlienMaps + Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount - 1;
                                            WaveLogic.CreateWaveToPlanet(this.UnitData.Player, this.CurrentPlanet, this.CurrentPlanet,
                                                Game.Instance.GameSecond + 60, this.UnitData.Player.AIProgressionLevelEffective,
                                                effectiveTechLevel, waveSizeMarker * this.UnitData.Player.GetBaseWaveStrength(null) * multiplierBonusForMultiHumanMultiAlienMaps,
                                                ForegroundObjectType.None, false, this.UnitData.Immutable.ShortName, WaveOverrideType.None,
                                                true, sb);
                                        }
                                    }
                                }
                                // After a successful launch, a one-shot engine dies and every
                                // other raid type restarts its ability recharge. Without a target,
                                // nothing is charged, so the engine tries again on the next full
                                // pass.
                                if (succeeded)
                                {
                                    if (this.UnitData.Immutable.Type == ForegroundObjectType.OneShotRaidEngineNoAIP)
                                    {
                                        //single use, so it dies
                                        this.Die(DeathCause.OneShotRaidEnginePostUse);
                                    }
                                    else
                                    {
                                        this.SetAbilityRecharge(true);
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    #region cross planet attack
                    case ForegroundObjectType.AICoreCrossPlanetAttackGuardPost:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            if (this.CurrentPlanet != null && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() && this.AbilityRechargeSeconds <= 0 && !Game.Instance.IsExportingUnitRelativeChart &&
                                Game.Instance.GameSecond > 60)
                            {
                                // A cross-planet attack needs at least one enemy human military
                                // unit on the planet. It is scheduled 10 seconds ahead, and the
                                // recharge starts immediately.
                                if (this.CurrentPlanet.TeamUnits[1].EnemyHumanMilitaryUnits.Count >= 1)
                                {
                                    WaveLogic.TriggerCPA(this.UnitData.Player, this.CurrentPlanet.PlanetNumber,
                                        Game.Instance.GameSecond + 10, this.UnitData.Immutable.ShortName,
                                        false, false);
                                    this.SetAbilityRecharge(true);
                                }
                            }
                        }
                        break;
                    #endregion

                    #region command station
                    case ForegroundObjectType.AIWarpCounterattackGuardPost:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostII:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostIII:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostIV:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostV:
                        // Warp counterattack guard posts die as soon as the planet's controller is
                        // not on their team.
                        if (this.CurrentPlanet != null && !Player.AreSameTeam(this.CurrentPlanet.ControllingPlayer, this.UnitData.PlayerNumber))
                        {
                            // die when command station gets taken
                            this.Die(DeathCause.LackOfAlliedCommandStation);
                        }
                        break;
                    #endregion

                    #region ai spawners
                    case ForegroundObjectType.AIBarracks:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            if (this.CurrentPlanet != null && this.BarracksContainedUnits != null && this.BarracksContainedUnits.Count > 0)
                            {
                                // The barracks releases its contents once it has taken damage, or
                                // the planet is controlled by another team, or the planet's AI
                                // home command station has a temporary external invincibility
                                // count of 2 or less. Everything is deployed with no cap, then the
                                // barracks dies.
                                bool foundAReasonToEmerge = this.Health < this.UnitData.MaxHealth;
                                if (!foundAReasonToEmerge && !Player.AreSameTeam(this.UnitData.PlayerNumber,
                                    this.CurrentPlanet.ControllingPlayer))
                                    foundAReasonToEmerge = true;
                                if (!foundAReasonToEmerge)
                                {
                                    if (this.CurrentPlanet.OrbitalCommandStation != null
                                        && this.CurrentPlanet.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation
                                        && this.CurrentPlanet.OrbitalCommandStation.GetTemporaryExternalInvincibilityCount() <= 2)
                                        foundAReasonToEmerge = true; //max level, can emerge
                                }
                                if (foundAReasonToEmerge)
                                {
                                    this.CarrierOrBarracksDeploy(this.CurrentPlanet, this.CurrentRollup, this.UnitData.Player, 0, false);
                                    this.Die(DeathCause.FullyDeployedCarrierOrBarracks);
                                }
                            }
                        }
                        break;
                    case ForegroundObjectType.AICarrier:
                    case ForegroundObjectType.AICarrierII:
                    case ForegroundObjectType.AICarrierIII:
                    case ForegroundObjectType.AICarrierIV:
                    case ForegroundObjectType.AICarrierV:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            if (this.CurrentPlanet != null && this.CurrentRollup != null && this.BarracksContainedUnits != null && this.BarracksContainedUnits.Count > 0)
                            {
                                // Target allied counts escalate with human strength against AI
                                // strength. If AI strength is 1000, human strength above 500 gives
                                // 2000, above 250 gives 1500, above 125 gives 1000, above 62 gives
                                // 500, and anything lower gives 250.
                                int maxTarget = 250;
                                //escalate as more enemies show up, up to 2000
                                if (this.CurrentPlanet.LastHumanMilitaryStrengthSim > (this.CurrentPlanet.LastAINonTransportedMilitaryStrengthSim >> 1))
                                    maxTarget = 2000;
                                else if (this.CurrentPlanet.LastHumanMilitaryStrengthSim > (this.CurrentPlanet.LastAINonTransportedMilitaryStrengthSim >> 2))
                                    maxTarget = 1500;
                                else if (this.CurrentPlanet.LastHumanMilitaryStrengthSim > (this.CurrentPlanet.LastAINonTransportedMilitaryStrengthSim >> 3))
                                    maxTarget = 1000;
                                else if (this.CurrentPlanet.LastHumanMilitaryStrengthSim > (this.CurrentPlanet.LastAINonTransportedMilitaryStrengthSim >> 4))
                                    maxTarget = 500;

                                // The threshold is one fifth of the target, clamped to the range
                                // 50 to 100. For example, a target of 250 gives 50, so deployment
                                // needs fewer than 200 allied units. A target of 2000 gives 400,
                                // clamped to 100, so the limit is 1900.
                                int threshhold = maxTarget / 5;
                                if (threshhold < 50) threshhold = 50;
                                else if (threshhold > 100) threshhold = 100;

                                //Account for fleet composition changes -- IS-251
                                int thresholdmaxTarget = maxTarget - threshhold;
                                if (this.CurrentRollup.AlliedUnits.Count < thresholdmaxTarget)
                                {
                                    // Deployment needs human strength above a quarter of AI
                                    // strength, or the planet held by another team. It also needs
                                    // enemy non-mine military or a command station present, and at
                                    // least 2 seconds since this planet's last carrier deployment.
                                    if ((this.CurrentPlanet.LastHumanMilitaryStrengthSim > (this.CurrentPlanet.LastAINonTransportedMilitaryStrengthSim >> 2) || !Player.AreSameTeam(this.CurrentPlanet.ControllingPlayer, this.UnitData.PlayerNumber))
                                        && (this.CurrentRollup.EnemyMilitaryNonMines.Count > 0 || this.CurrentPlanet.OrbitalCommandStation != null)
                                        && Game.Instance.GameSecond - this.CurrentPlanet.LastCarrierDeployedSecondSim >= 2)
                                    {
                                        // The carrier may deploy up to the room left below the
                                        // target. The carrier dies only when
                                        // CarrierOrBarracksDeploy returns true.
                                        int maxTargetToPass = maxTarget - this.CurrentRollup.AlliedUnits.Count;
                                        if (this.CarrierOrBarracksDeploy(this.CurrentPlanet, this.CurrentRollup, this.UnitData.Player, maxTargetToPass, true))
                                            this.Die(DeathCause.FullyDeployedCarrierOrBarracks);
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    #region AI Terminals
                    case ForegroundObjectType.AISuperTerminal:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            // A super terminal ticks only on planets a human has ever controlled,
                            // when recharged and with the warp grid up.
                            if (RecalculateFull && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() && this.CurrentPlanet != null && this.AbilityRechargeSeconds <= 0 &&
                                this.CurrentPlanet.HasEverBeenControlledByHumanPlayer && !Game.Instance.IsExportingUnitRelativeChart)
                            {
                                // The recharge is set first, because the response tick below
                                // receives AbilityRechargeSeconds by reference and may adjust the
                                // new value. Each tick adds 1 AI progression, records a -2 alert,
                                // and raises every player's negative offset by 2.
                                this.SetAbilityRecharge(true);
                                Player.IncrementAIProgression(1, Language.Current.GetValue("AIPChangeDescription_SuperTerminal"));
                                Player.AddAIProgressionAlert(-2, Game.Instance.GameSecond, Language.Current.GetValue("AIPChangeDescription_SuperTerminal"));
                                foreach (Player otherplayer in Game.Instance.players)
                                {
                                    otherplayer.NegativeAIProgressionOffset += 2; //only applies to the AI players, the logic doesn't differentiate, it's just an offset
                                }
                                HackingLogic.Instance.RecordSuperTerminalTick();
                                this.CurrentPlanet.SuperterminalTicksToDoAfterSuperterminalDies++;
                                this.CurrentPlanet.DoSuperterminalHackResponseTick(this.LocationCenter, ref this.AbilityRechargeSeconds, false);
                            }
                        }
                        break;
                    #endregion

                    #region rebelling human colony
                    case ForegroundObjectType.RebellingHumanColony:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            // A rebelling colony draws attacks only after its fail count exceeds
                            // InvisibilityCloakTimer. The cloaking section drops its cloak once
                            // the count reaches the timer, so at exactly the timer it is visible
                            // but not yet targeted.
                            if (this.CurrentRollup != null && this.InvisibilityCloakFailCount > this.UnitData.Immutable.InvisibilityCloakTimer)
                            {
                                List<ForegroundObject> units = this.CurrentRollup.EnemyMilitary;
                                foreach (ForegroundObject obj in units)
                                {
                                    // Only enemy military with no AI behaviour, or planetary
                                    // roamers, are redirected. They are switched to Normal, their
                                    // commands are cleared and this colony becomes their kill
                                    // target.
                                    if (obj.AIBehaviorType == AIBehaviorType.None || obj.AIBehaviorType == AIBehaviorType.PlantaryRoamer)
                                    {
                                        obj.AIBehaviorType = AIBehaviorType.Normal;
                                        obj.ClearCommands(true, false, false);
                                        obj.SetObjectToKill(this, true, "rhc", true);
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    #region golem
                    case ForegroundObjectType.DysonSphereGolem:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            const int baseTimerFrequency = 20;
                            int timerFrequency = baseTimerFrequency;
                            // The galaxy-wide cap starts from player 8's effective AI progression.
                            // Each option value scales the spawn interval and the cap. For
                            // example, a progression of 100 under value 3 gives an interval of 27
                            // and a cap of 300 / 4 = 75. Values outside 1 to 10 keep 20 and the
                            // unscaled cap.
                            int maxGalaxyWideCount = Game.Instance.players[8].AIProgressionLevelEffective;

                            switch (Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.ZenithDysonSphere])
                            {
                                case 1: //Off
                                    timerFrequency = baseTimerFrequency * 4;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                                case 2: //Minimal
                                    timerFrequency = baseTimerFrequency * 2;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 2;
                                    break;
                                case 3: //CamperOnly
                                    timerFrequency = baseTimerFrequency + 7;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 3;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                                case 4: //Normal
                                    timerFrequency = baseTimerFrequency;
                                    break;
                                case 5: //IntenseNearEnd
                                    timerFrequency = baseTimerFrequency - 3;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 5;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                                case 6: //IntenseThird to end
                                    timerFrequency = baseTimerFrequency - 5;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 6;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                                case 7: //IntenseHalfway to End
                                    timerFrequency = baseTimerFrequency - 8;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 7;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                                case 8: //Continuous
                                    timerFrequency = baseTimerFrequency - 10;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 2;
                                    break;
                                case 9: //IntenseAlways!
                                    timerFrequency = baseTimerFrequency - 12;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 9;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                                case 10: //Rampancy!!!!!!! IntenseMuchMoreThanAlways!
                                    timerFrequency = baseTimerFrequency - 14;
                                    maxGalaxyWideCount = maxGalaxyWideCount * 10;
                                    maxGalaxyWideCount = maxGalaxyWideCount / 4;
                                    break;
                            }

                            // The golem spawns once more than the interval has passed since its
                            // last spawn. It shares LastRebuildGameSecond with the earlier
                            // build-point sections.
                            if (this.CurrentRollup != null && this.CurrentPlanet != null && Game.Instance.GameSecond - this.LastRebuildGameSecond > (timerFrequency))
                            {
                                this.LastRebuildGameSecond = Game.Instance.GameSecond;
                                bool gameHaveAnar = Game.Instance.GetGalaxyWideCountOfSpecialType(ForegroundObjectType.DysonAntagonizer) > 0;
                                bool gameHaveConv = Game.Instance.GetGalaxyWideCountOfSpecialType(ForegroundObjectType.DysonConverter) > 0;
                                ForegroundObjectType objectType;
                                int spawnCountBase;
                                int spawnPlayerNumber;
                                // A galaxy with any converter makes AI-ally gatlings for player 8,
                                // 8 of them, or 13 when a non-AI player holds the station. With
                                // only an antagonizer the base is 2, or 7 on such planets.
                                // Converters are checked first.
                                if (gameHaveConv)
                                {
                                    int derivedBaseSpawnCount = 8;
                                    if (this.CurrentPlanet.OrbitalCommandStation != null && this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
                                        derivedBaseSpawnCount += 5;

                                    objectType = ForegroundObjectType.DysonGatlingAIAlly;
                                    spawnCountBase = derivedBaseSpawnCount;
                                    spawnPlayerNumber = 8;
                                }
                                else if (gameHaveAnar)
                                {
                                    int derivedBaseSpawnCount = 2;
                                    if (this.CurrentPlanet.OrbitalCommandStation != null && this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
                                        derivedBaseSpawnCount += 5;

                                    objectType = ForegroundObjectType.DysonGatlingAIAlly;
                                    spawnCountBase = derivedBaseSpawnCount;
                                    spawnPlayerNumber = 8;
                                }
                                else if (this.CurrentPlanet != null
                                    && this.CurrentPlanet.OrbitalCommandStation != null)
                                {
                                    // Without those special types, an AI-held planet spawns one
                                    // plain gatling for player 0 only when non-minor-faction
                                    // allies are present, and nothing otherwise. A planet held by
                                    // a non-AI player gets 5 AI-ally gatlings, and a planet
                                    // without a station gets one player-ally gatling.
                                    if (this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
                                    {
                                        if (this.CurrentRollup.AlliedNonMinorFaction.Count > 0)
                                        {
                                            objectType = ForegroundObjectType.DysonGatling;
                                            spawnCountBase = 1;
                                            spawnPlayerNumber = 0;
                                        }
                                        else
                                        {
                                            objectType = ForegroundObjectType.None;
                                            spawnCountBase = 0;
                                            spawnPlayerNumber = 0;
                                        }
                                    }
                                    else
                                    {
                                        objectType = ForegroundObjectType.DysonGatlingAIAlly;
                                        spawnCountBase = 5;
                                        spawnPlayerNumber = 8;
                                    }
                                }
                                else
                                {
                                    objectType = ForegroundObjectType.DysonGatlingPlayerAlly;
                                    spawnCountBase = 1;
                                    spawnPlayerNumber = 0;
                                }
                                // Spawning is skipped when the galaxy already holds at least the
                                // cap of that type. The check is made once per batch, so one batch
                                // can push the count past the cap.
                                if (objectType != ForegroundObjectType.None
                                    && Game.Instance.GetGalaxyWideCountOfSpecialType(objectType) < maxGalaxyWideCount)
                                {
                                    for (int i = 0; i < spawnCountBase; i++)
                                    {
                                        if (Game.Instance.IsGameHostNonSim)
                                        {
                                            #region ship creation
                                            GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                                            command.Fill(-1, (int)objectType, spawnPlayerNumber, this.CurrentPlanet.PlanetNumber,
                                                this.LocationCenter.X, this.LocationCenter.Y, (int)AIProgressTrackingTypes.AddedAlienDysonSwarm);
                                            Game.Instance.RequestGameCommand(command);
                                            #endregion
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    #region spire
                    case ForegroundObjectType.SpireCivilianLeaderOutpost:
                        if (IsDuringTheGameAndNotDuringLoad)
                        {
                            // Spire outposts start acting only after 3600 game seconds, and then
                            // once per recharge.
                            if (this.CurrentPlanet != null && this.AbilityRechargeSeconds <= 0 && !Game.Instance.IsExportingUnitRelativeChart &&
                                Game.Instance.GameSecond > 3600)
                            {
                                // An AI-owned outpost on an AI-held planet adds 1 AI progression.
                                // In any other case it records a -3 alert and raises every
                                // player's negative offset by 3. The recharge starts either way.
                                if (this.UnitData.Player.Type == PlayerType.AI && this.CurrentPlanet != null && this.CurrentPlanet.OrbitalCommandStation != null &&
                                    this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
                                    Player.IncrementAIProgression(1, Language.Current.GetValue("AIPChangeDescription_SpireCivilianLeaders"));
                                else
                                {
                                    Player.AddAIProgressionAlert(-3, Game.Instance.GameSecond, Language.Current.GetValue("AIPChangeDescription_SpireCivilianLeaders"));
                                    foreach (Player otherplayer in Game.Instance.players)
                                    {
                                        otherplayer.NegativeAIProgressionOffset += 3; //only applies to the AI players, the logic doesn't differentiate, it's just an offset
                                    }
                                }
                                this.SetAbilityRecharge(true);
                            }
                        }
                        break;
                        #endregion
                }
            }
        }
    }
}
