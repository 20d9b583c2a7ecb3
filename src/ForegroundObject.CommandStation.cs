/*
 * Runs per-unit logic for a ForegroundObject. It has four parts. The first is a command-station
 * routine that counts the owner's units on the current planet and queues PlaceNewShip commands to
 * meet auto-build targets; it also switches eligible units to free roaming, kills marked enemy
 * cloaked units, and balances harvesters against energy capsules. The second is a set of getters
 * that resolve a galaxy-wide setting against the ten per-control-group overrides, where any
 * OverrideOff wins and any OverrideOn turns the setting on. The third is a set of boost finders
 * for armor, munitions, cloaking and tachyon beams, each keeping its own target list. The armor
 * and munitions finders also keep a counter or amount on each target that must match list
 * membership, so they release previous targets before adding new ones. Every boost finder drops or
 * releases its targets while the player has negative energy.
 */
using Zenmevel.Universal;
using Zenmevel.Universal.Save;
using System;
using System.Collections.Generic;

public partial class ForegroundObject
{
    #region DoCommandStationLogic
    /// <summary>
    /// Assumes the headquarters.. but may be used by a regular command station, it just needs the personalized controls honored (ObeyPerPlanetAutoBuildControls)
    /// </summary>
    private int DoCommandStationLogic(bool ObeyGlobalAutoBuildControls, bool ObeyPerPlanetAutoBuildControls)
    {
        // The game second is stamped at entry, so it records every run whatever the rest of the
        // method does.
        LastCommandStationLogicSecond = Game.Instance.GameSecond;

        // Per-planet settings are created on first use and stored, so the indexer read just below
        // always finds an entry for this planet.
        int planetIndex = CurrentRollup.Planet.PlanetNumber;
        if (!UnitData.Player.PerPlanetSettings.ContainsKey(planetIndex))
            UnitData.Player.PerPlanetSettings[planetIndex] = new PlayerPlanetSettings();

        PlayerPlanetSettings settings = UnitData.Player.PerPlanetSettings[planetIndex];

        // Each auto-build target is a sum: the galaxy value when ObeyGlobalAutoBuildControls is
        // set, plus this planet's value when ObeyPerPlanetAutoBuildControls is set. For example,
        // global 2 and planet 1 with both flags gives 3. With neither flag every target is 0 and
        // nothing is requested.
        int engy1 = 0;
        if (ObeyGlobalAutoBuildControls)
            engy1 += UnitData.Player.GalaxySettings.AutoBuildEngineerI;
        if (ObeyPerPlanetAutoBuildControls)
            engy1 += settings.AutoBuildEngineerI;

        int engy2 = 0;
        // The second and third tiers only contribute once their tech is unlocked. Otherwise their
        // target stays 0, and the shortfall checks below can never fire for them.
        if (UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockEngineerDroneII))
        {
            if (ObeyGlobalAutoBuildControls)
                engy2 += UnitData.Player.GalaxySettings.AutoBuildEngineerII;
            if (ObeyPerPlanetAutoBuildControls)
                engy2 += settings.AutoBuildEngineerII;
        }

        int engy3 = 0;
        if (UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockEngineerDroneIII))
        {
            if (ObeyGlobalAutoBuildControls)
                engy3 += UnitData.Player.GalaxySettings.AutoBuildEngineerIII;
            if (ObeyPerPlanetAutoBuildControls)
                engy3 += settings.AutoBuildEngineerIII;
        }

        int rebuild = 0;
        if (ObeyGlobalAutoBuildControls)
            rebuild += UnitData.Player.GalaxySettings.AutoBuildRebuilder;
        if (ObeyPerPlanetAutoBuildControls)
            rebuild += settings.AutoBuildRebuilder;

        // The energy collector target is a flag, 0 or 1, not a sum. Either enabled source that is
        // on sets it to 1, and a source that is off leaves it unchanged.
        int aligned = 0;
        if (ObeyGlobalAutoBuildControls)
            if (UnitData.Player.GalaxySettings.AutoBuildEnergyCollector)
                aligned = UnitData.Player.GalaxySettings.AutoBuildEnergyCollector ? 1 : 0;
        if (ObeyPerPlanetAutoBuildControls)
            if (settings.AutoBuildEnergyCollector)
                aligned = settings.AutoBuildEnergyCollector ? 1 : 0;

        // The matter converter target takes the larger of the enabled sources rather than adding
        // them. For example, global 1 and planet 2 gives 2.
        int matConverter = 0;
        if (ObeyGlobalAutoBuildControls)
            if (matConverter < UnitData.Player.GalaxySettings.AutoBuildMatterConverter)
                matConverter = UnitData.Player.GalaxySettings.AutoBuildMatterConverter;
        if (ObeyPerPlanetAutoBuildControls)
            if (matConverter < settings.AutoBuildMatterConverter)
                matConverter = settings.AutoBuildMatterConverter;

        // These counters hold existing units of each type owned here; they are compared against
        // the targets above.
        int engyCounted = 0;
        int engy2Counted = 0;
        int engy3Counted = 0;
        int rebuildCounted = 0;
        int alignedCounted = 0;
        int matConverterCounted = 0;
        ForegroundObject unit;
        // A single pass over the owner's units on this planet both applies auto free roaming and
        // counts units by type.
        for (int i = 0; i < CurrentMyRollup.Units.Count; i++)
        {
            unit = CurrentMyRollup.Units[i];

            //auto-FRD
            if (unit.GetEffectiveShouldAutoFRDMilitary() || unit.GetEffectiveShouldAutoFRDEngineers() || unit.GetEffectiveShouldAutoFRDRebuilder())
            {
                // Any of the three auto-FRD checks switches the unit to free roaming. Each check
                // returns false once the unit is already free roaming, so this branch fires once
                // per unit.
                unit.SetIsFreeRoaming(true);
                // Mat.ZeroPoint is treated as "no focal point". Such a unit is given its move
                // destination as its focal point, or its current center if it has no destination,
                // so free roaming has a point to hold.
                if (unit.FocalPoint == Mat.ZeroPoint)
                {
                    if (unit.DestinationPoint == Mat.ZeroPoint)
                        unit.FocalPoint = unit.LocationCenter;
                    else
                        unit.FocalPoint = unit.DestinationPoint;
                }
            }

            // Only the listed types are counted. Collector and converter remains count toward
            // their live type, so a destroyed collector or converter keeps the shortfall check
            // from requesting another.
            switch (unit.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.EngineerDrone:
                    engyCounted++;
                    break;
                case ForegroundObjectType.EngineerDroneII:
                    engy2Counted++;
                    break;
                case ForegroundObjectType.EngineerDroneIII:
                    engy3Counted++;
                    break;
                case ForegroundObjectType.MineLayer:
                    rebuildCounted++;
                    break;
                case ForegroundObjectType.EnergyCollector:
                case ForegroundObjectType.EnergyCollectorRemains:
                    alignedCounted++;
                    break;
                case ForegroundObjectType.MatterConverter:
                case ForegroundObjectType.MatterConverterRemains:
                    matConverterCounted++;
                    break;
            }
        }
        // Remains held in MyRemains add to the collector and converter totals in the same way.
        for (int i = 0; i < CurrentMyRollup.MyRemains.Count; i++)
        {
            unit = CurrentMyRollup.MyRemains[i];

            switch (unit.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.EnergyCollectorRemains:
                    alignedCounted++;
                    break;
                case ForegroundObjectType.MatterConverterRemains:
                    matConverterCounted++;
                    break;
            }
        }

        // Requests are issued only on the host, and only while fewer than 100 enemy mobile units
        // are on the planet. Each shortfall requests at most one unit per call, so a gap of 3
        // closes over three runs.
        if (Game.Instance.IsGameHostNonSim && CurrentRollup.EnemyMobile.Count < 100)
        {
            ForegroundUnitType newUnit;
            if (engyCounted < engy1)
            {
                // The type in the player's UnitTypes slot 103 is requested only if this planet's
                // cap has room and it uses no energy or less than GetNetEnergyMinusBuffer.
                newUnit = UnitData.Player.UnitTypes[103];
                if (newUnit.GetShipCapRemaining(CurrentPlanet) > 0 && (newUnit.EnergyUse == 0 || newUnit.EnergyUse < UnitData.Player.GetNetEnergyMinusBuffer()))
                {
                    // The command carries this station's object number, owner, planet and center
                    // as the placement point. RequestGameCommand queues it instead of creating the
                    // unit here.
                    GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                    command.Fill(-1, this.FGObjectNumber, 103, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, 1, 0, 1);
                    Game.Instance.RequestGameCommand(command);
                }
            }
            if (engy2Counted < engy2)
            {
                newUnit = UnitData.Player.UnitTypes[292];
                if (newUnit.GetShipCapRemaining(CurrentPlanet) > 0 && (newUnit.EnergyUse == 0 || newUnit.EnergyUse < UnitData.Player.GetNetEnergyMinusBuffer()))
                {
                    GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                    command.Fill(-1, this.FGObjectNumber, 292, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, 1, 0, 1);
                    Game.Instance.RequestGameCommand(command);
                }
            }
            if (engy3Counted < engy3)
            {
                newUnit = UnitData.Player.UnitTypes[298];
                if (newUnit.GetShipCapRemaining(CurrentPlanet) > 0 && (newUnit.EnergyUse == 0 || newUnit.EnergyUse < UnitData.Player.GetNetEnergyMinusBuffer()))
                {
                    GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                    command.Fill(-1, this.FGObjectNumber, 298, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, 1, 0, 1);
                    Game.Instance.RequestGameCommand(command);
                }
            }
            // The MineLayer type is indexed directly by its enum value, unlike the numeric slots
            // used for the tiers above.
            if (rebuildCounted < rebuild)
            {
                newUnit = UnitData.Player.UnitTypes[(int)ForegroundObjectType.MineLayer];
                if (newUnit.GetShipCapRemaining(CurrentPlanet) > 0 && (newUnit.EnergyUse == 0 || newUnit.EnergyUse < UnitData.Player.GetNetEnergyMinusBuffer()))
                {
                    GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                    command.Fill(-1, this.FGObjectNumber, (int)ForegroundObjectType.MineLayer, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, 1, 0, 1);
                    Game.Instance.RequestGameCommand(command);
                }
            }
            // The collector and converter requests skip the cap and energy checks applied to the
            // other types.
            if (alignedCounted < aligned)
            {
                GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                command.Fill(-1, this.FGObjectNumber, (int)ForegroundObjectType.EnergyCollector, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, 1, 0, 1);
                Game.Instance.RequestGameCommand(command);
            }
            if (matConverterCounted < matConverter)
            {
                GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                command.Fill(-1, this.FGObjectNumber, (int)ForegroundObjectType.MatterConverter, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, 1, 0, 1);
                Game.Instance.RequestGameCommand(command);
            }
        }
        // Enemy units in the cloaking list are killed if their type is flagged
        // IsDestroyedWithConstructionOfEnemyCommandStation, they are idle, and they are not on
        // this owner's team. This runs on every machine, not only the host.
        for (int i = 0; i < CurrentRollup.EnemyCloaking.Count; i++)
        {
            unit = CurrentRollup.EnemyCloaking[i];
            if (unit.UnitData.Immutable.IsDestroyedWithConstructionOfEnemyCommandStation && unit.ActionStatus == ActionStatus.Nothing && !Player.AreSameTeam(unit.UnitData.PlayerNumber, UnitData.PlayerNumber))
            {
                unit.Die(DeathCause.IsDestroyedWithConstructionOfEnemyCommandStation, null);
            }
        }

        //auto-harvester building logic
        if (ObeyGlobalAutoBuildControls)
        {
            // A running tutorial whose internal number casts below 2 disables auto-harvesting;
            // with no tutorial running it proceeds.
            bool skipAutoHarvesting = Game.Instance.CurrentTutorial != null && (int)Game.Instance.CurrentTutorial.InternalTutorialNumber < 2;
            if (!skipAutoHarvesting)
            {
                // Any enemy non-mine military unit on the planet blocks harvester building by
                // default.
                bool suppressHarvesterBuilding = CurrentRollup.EnemyMilitaryNonMines.Count > 0;
                if (suppressHarvesterBuilding)
                {
                    // With HarvesterAutobuildIgnoresCloakedShips set, the block is recomputed.
                    // Only an enemy that can move and is not fully cloaked keeps it, and the first
                    // such enemy ends the scan.
                    if (UnitData.Player.GalaxySettings.HarvesterAutobuildIgnoresCloakedShips)
                    {
                        suppressHarvesterBuilding = false;
                        for (int i = 0; i < CurrentRollup.EnemyMilitaryNonMines.Count; i++)
                        {
                            unit = CurrentRollup.EnemyMilitaryNonMines[i];
                            if (unit.UnitData.Immutable.BaseMoveSpeed <= 0)
                                continue; //ignore enemy FRD turrets for this, as they otherwise will break it

                            if (unit.CloakingLevel == CloakingLevel.Full)
                                continue; //cloaked enemies are ignored for this

                            suppressHarvesterBuilding = true;
                            break;
                        }
                    }
                    else
                        suppressHarvesterBuilding = true;
                }

                if (!suppressHarvesterBuilding)
                {
                    // When harvesters are fewer than energy capsules, harvesters are built.
                    if (CurrentPlanet.FgMetalHarvesters.Count < CurrentPlanet.FgEnergyCapsules.Count)
                    {
                        ForegroundUnitType unitToBuild;
                        // The highest unlocked tier is chosen: slot 774 with the third tech, slot
                        // 773 with the second, and slot 81 otherwise.
                        if (UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockMetalHarvesterIII))
                            unitToBuild = UnitData.Player.UnitTypes[774];
                        else if (UnitData.Player.UnlockedTechTypes.Contains(TechType.UnlockMetalHarvesterII))
                            unitToBuild = UnitData.Player.UnitTypes[773];
                        else
                            unitToBuild = UnitData.Player.UnitTypes[81];

                        // Cap and energy are checked once for the chosen type, and then every
                        // capsule gets a request at its own center, not only the unclaimed ones.
                        // For example, 3 capsules and 1 harvester yield three requests in one
                        // pass.
                        if (unitToBuild.GetShipCapRemaining(CurrentPlanet) > 0 && (unitToBuild.EnergyUse == 0 || unitToBuild.EnergyUse < UnitData.Player.GetNetEnergyMinusBuffer()))
                        {
                            OtherObject target;
                            for (int i = 0; i < CurrentPlanet.FgEnergyCapsules.Count; i++)
                            {
                                target = CurrentPlanet.FgEnergyCapsules[i];

                                // Only the host sends placements; other machines reach this loop
                                // but send nothing.
                                if (Game.Instance.IsGameHostNonSim)
                                {
                                    GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                                    command.Fill(-1, this.FGObjectNumber, (int)unitToBuild.Immutable.Type, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, target.LocationCenter.X, target.LocationCenter.Y, 1, 0);
                                    Game.Instance.RequestGameCommand(command);
                                }
                            }
                        }
                    }
                    else if (CurrentPlanet.FgMetalHarvesters.Count > CurrentPlanet.FgEnergyCapsules.Count)
                    {
                        //In this case there are too many harvesters, so we should kill them off!
                        ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("MetalHarvestersReset") + CurrentPlanet.Name);
                        // When harvesters outnumber capsules, every harvester on the planet is
                        // killed, not just the surplus. A later pass that finds fewer harvesters
                        // than capsules then requests new ones.
                        for (int i = 0; i < CurrentPlanet.FgMetalHarvesters.Count; i++)
                        {
                            CurrentPlanet.FgMetalHarvesters[i].Die(DeathCause.ResetMetalHarvester, null);
                        }
                    }
                }
            }
        }

        // The method returns 1 on every path, so callers learn nothing about what was requested.
        return 1;
    }
    #endregion

    #region GetEffectiveShouldAutoFRDMilitary
    /// <summary>
    /// Decides whether an armed unit should be switched to free roaming automatically. The galaxy
    /// setting is combined with the control-group overrides, and the unit must then pass several
    /// state gates.
    /// </summary>
    private bool GetEffectiveShouldAutoFRDMilitary()
    {
        // A unit already free roaming reports false, which keeps the caller from repeating
        // SetIsFreeRoaming.
        if (IsFreeRoaming)
            return false;

        bool result = UnitData.Player.GalaxySettings.AutoFRDMilitary;
        bool isOn = false;
        if (ControlGroup != null)
        {
            PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
            PlayerControlGroupSettings settings;
            // ControlGroup holds ten membership flags. For each group the unit belongs to,
            // OverrideOff returns false at once, OverrideOn marks isOn, and any other value
            // defers. For example, membership in a group set to OverrideOn and another set to
            // OverrideOff gives false, whatever the order.
            for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
            {
                if (!ControlGroup[i])
                    continue;

                settings = perControlGroupSettings[i];

                switch (settings.AutoFRDMilitary)
                {
                    case TernarySetting.OverrideOff:
                        return false;
                    case TernarySetting.OverrideOn:
                        isOn = true;
                        break;
                } //otherwise leave it alone
            }
        }

        // Turning the setting on only makes the unit a candidate. It must still have attack power
        // and move speed, not be attack-moving, have its buy queue enabled, have no queued
        // commands, and be of an eligible type.
        if (isOn || result)
        {
            if (UnitData.AttackPower <= 0)
                return false;

            if (UnitData.MoveSpeed <= 0)
                return false;

            //leave attack-moving units alone
            if (IsAttackMoving)
                return false;

            if (!IsBuyQueueEnabled)
                return false;

            //if we are under manual command, don't go crazy
            if (CurrentCommands != null && CurrentCommands.Count > 0)
                return false;

            if (!UnitData.Immutable.EligibleForAutoFRDBehavior)
                return false;

            return true;
        }

        // This line is reached only when both isOn and result are false, so it returns false.
        return result;
    }

    #endregion

    #region GetEffectiveShouldAutoFRDEngineers

    /// <summary>
    /// Decides auto free roaming for engineer-type ships other than MineLayers. It reads the galaxy
    /// AutoFRDEngineers setting and each group's AutoFRDEngineer override.
    /// </summary>
    private bool GetEffectiveShouldAutoFRDEngineers()
    {
        if (IsFreeRoaming)
            return false;

        // Other ship types return false here, and MineLayers are left to
        // GetEffectiveShouldAutoFRDRebuilder.
        if (UnitData.Immutable.ShipType != ShipType.Engineer)
            return false;

        //Handle rebuilders separately
        if (UnitData.Immutable.Type == ForegroundObjectType.MineLayer)
            return false;

        bool result = UnitData.Player.GalaxySettings.AutoFRDEngineers;
        bool isOn = false;
        if (ControlGroup != null)
        {
            PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
            PlayerControlGroupSettings settings;
            for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
            {
                if (!ControlGroup[i])
                    continue;

                settings = perControlGroupSettings[i];

                switch (settings.AutoFRDEngineer)
                {
                    case TernarySetting.OverrideOff:
                        return false;
                    case TernarySetting.OverrideOn:
                        isOn = true;
                        break;
                } //otherwise leave it alone
            }
        }

        // The gates match the military check without the attack power, move speed and attack-move
        // tests.
        if (isOn || result)
        {
            //but do NOT limit by unarmed status, as the engineers might well have their own munitions and such

            if (!IsBuyQueueEnabled)
                return false;

            //if we are under manual command, don't go crazy
            if (CurrentCommands != null && CurrentCommands.Count > 0)
                return false;

            if (!UnitData.Immutable.EligibleForAutoFRDBehavior)
                return false;

            return true;
        }

        // This line is reached only when both flags are false, so it returns false.
        return result;
    }
    /// <summary>
    /// Applies the same logic as the engineer check, but accepts only MineLayers of Engineer ship
    /// type. It reads AutoFRDRebuilders and each group's AutoFRDRebuilder override.
    /// </summary>
    private bool GetEffectiveShouldAutoFRDRebuilder()
    {
        if (IsFreeRoaming)
            return false;

        //Handle rebuilders separately
        if (UnitData.Immutable.ShipType != ShipType.Engineer)
            return false;
        if (UnitData.Immutable.Type != ForegroundObjectType.MineLayer)
            return false;

        bool result = UnitData.Player.GalaxySettings.AutoFRDRebuilders;
        bool isOn = false;
        if (ControlGroup != null)
        {
            PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
            PlayerControlGroupSettings settings;
            for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
            {
                if (!ControlGroup[i])
                    continue;

                settings = perControlGroupSettings[i];

                switch (settings.AutoFRDRebuilder)
                {
                    case TernarySetting.OverrideOff:
                        return false;
                    case TernarySetting.OverrideOn:
                        isOn = true;
                        break;
                } //otherwise leave it alone
            }
        }

        if (isOn || result)
        {
            //but do NOT limit by unarmed status, as the engineers might well have their own munitions and such

            if (!IsBuyQueueEnabled)
                return false;

            //if we are under manual command, don't go crazy
            if (CurrentCommands != null && CurrentCommands.Count > 0)
                return false;

            if (!UnitData.Immutable.EligibleForAutoFRDBehavior)
                return false;

            return true;
        }
        // Both flags are false at this point, so this returns false.
        return result;
    }
    #endregion

    #region GetEffectiveShouldAutoKite
    /// <summary>
    /// Decides whether a ship should kite. The default is a range rule, and control groups can
    /// force kiting off or on.
    /// </summary>
    private bool GetEffectiveShouldAutoKite()
    {
        // Ineligible or busy units never kite. These tests come before the group overrides, so
        // OverrideOn cannot force them.
        if (!UnitData.Immutable.EligibleForAutoRetreatBehavior)
            return false;

        if (ActionStatus != ActionStatus.Nothing)
            return false;

        // A ship kites when its AttackRange is strictly greater than the threshold; a threshold of
        // 0 or less disables the range rule. With a threshold of 1000, a range of 1200 kites and a
        // range of 1000 does not.
        int baseThreshold = UnitData.Player.GalaxySettings.UseAutoRetreatBehaviorForShipsWithAtLeastThisRange;
        if (UnitData.Player.AITypeData.KitesWithEverything)
            baseThreshold = 1000; //1k, basically always kite

        bool result = false;
        if (baseThreshold > 0 && UnitData.Immutable.AttackRange > baseThreshold)
            result = true;

        // Without group membership the range result is final.
        if (ControlGroup == null)
            return result;

        PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
        bool isOn = false;
        PlayerControlGroupSettings settings;
        // OverrideOff in any group the unit is in returns false. Otherwise OverrideOn returns
        // true, and without either the range result stands.
        for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
        {
            if (!ControlGroup[i])
                continue;

            settings = perControlGroupSettings[i];

            switch (settings.AutoKite)
            {
                case TernarySetting.OverrideOff:
                    return false;
                case TernarySetting.OverrideOn:
                    isOn = true;
                    break;
            } //otherwise leave it alone
        }

        if (isOn)
        {
            return true;
        }

        return result;
    }

    #endregion

    #region GetEffectiveShouldDefaultToGroupMove
    /// <summary>
    /// Decides whether this unit's selection moves as a group. Selections that are all teleporters
    /// never group. Holding the InvertGroupMove key flips the outcome.
    /// </summary>
    public bool GetEffectiveShouldDefaultToGroupMoveNonSim(bool DoesSelectionHaveNonTeleporters)
    {
        if (!DoesSelectionHaveNonTeleporters)
            return false;

        bool result = UnitData.Player.GalaxySettings.IsShipMovementGrouped;
        bool heldDown = Game.Instance.ActiveKeyBinds[(int)KeyBind.InvertGroupMove];
        // Without groups the galaxy setting applies, flipped while the key is held. For example, a
        // setting of true with the key held gives false.
        if (ControlGroup == null)
            return heldDown ? !result : result;

        PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
        bool isOn = false;
        PlayerControlGroupSettings settings;
        for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
        {
            if (!ControlGroup[i])
                continue;

            settings = perControlGroupSettings[i];

            // OverrideOff returns heldDown, which is off normally and on with the key. OverrideOn
            // gives the reverse, and Off still wins over On across groups.
            switch (settings.IsShipMovementGrouped)
            {
                case TernarySetting.OverrideOff:
                    return heldDown;
                case TernarySetting.OverrideOn:
                    isOn = true;
                    break;
            } //otherwise leave it alone
        }

        if (isOn)
        {
            return heldDown ? false : true;
        }

        return heldDown ? !result : result;
    }
    #endregion


    #region GetEffectiveShouldStickyFormationOffsets
    /// <summary>
    /// Resolves sticky formation offsets: the galaxy default applies unless a group has
    /// OverrideOff, which gives false, or OverrideOn, which gives true.
    /// </summary>
    public bool GetEffectiveShouldStickyFormationOffsets()
    {
        bool result = UnitData.Player.GalaxySettings.MakeFormationOffsetsSticky;
        if (ControlGroup == null)
            return result;

        PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
        bool isOn = false;
        PlayerControlGroupSettings settings;
        for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
        {
            if (!ControlGroup[i])
                continue;

            settings = perControlGroupSettings[i];

            switch (settings.MakeFormationOffsetsSticky)
            {
                case TernarySetting.OverrideOff:
                    return false;
                case TernarySetting.OverrideOn:
                    isOn = true;
                    break;
            } //otherwise leave it alone
        }

        if (isOn)
        {
            return true;
        }

        return result;
    }
    #endregion

    #region GetEffectiveShouldSuspendSpendingDueToLowReserves
    /// <summary>
    /// Takes the largest SuspendBuildingIfMPlusCLessThan among the unit's groups and compares it
    /// with stored metal only. For example, thresholds of 500 and 2000 with 1200 metal gives 2000
    /// &gt; 1200, which is true. Without groups the result is false.
    /// </summary>
    public bool GetEffectiveShouldSuspendSpendingDueToLowReserves()
    {
        if (ControlGroup == null)
            return false;

        PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
        int val = 0;
        PlayerControlGroupSettings settings;
        for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
        {
            if (!ControlGroup[i])
                continue;

            settings = perControlGroupSettings[i];

            if (val < settings.SuspendBuildingIfMPlusCLessThan)
                val = settings.SuspendBuildingIfMPlusCLessThan;
        }
        return val > UnitData.Player.StoredMetal.IntValue;
    }
    #endregion

    #region GetEffectiveShouldBatchAutoExplore
    /// <summary>
    /// Returns true if any group the unit is in has BatchAutoExplore set. There is no galaxy
    /// default, so a unit without groups returns false.
    /// </summary>
    public bool GetEffectiveShouldBatchAutoExplore()
    {
        if (ControlGroup == null)
            return false;

        PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
        PlayerControlGroupSettings settings;
        for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
        {
            if (!ControlGroup[i])
                continue;

            settings = perControlGroupSettings[i];

            if (settings.BatchAutoExplore)
                return true;
        }
        return false;
    }
    #endregion

    #region GetEffectiveShouldBatchAutoScoutPicket
    /// <summary>
    /// Returns true if any group the unit is in has BatchAutoScoutPicket set. A unit without groups
    /// returns false.
    /// </summary>
    public bool GetEffectiveShouldBatchAutoScoutPicket()
    {
        if (ControlGroup == null)
            return false;

        PlayerControlGroupSettings[] perControlGroupSettings = UnitData.Player.PerControlGroupSettings;
        PlayerControlGroupSettings settings;
        for (int i = 0; i < 10; i++) //10 control groups, 0 - 9
        {
            if (!ControlGroup[i])
                continue;

            settings = perControlGroupSettings[i];

            if (settings.BatchAutoScoutPicket)
                return true;
        }
        return false;
    }
    #endregion

    #region TryFindArmorBoostTargets
    /// <summary>
    /// Picks allied armored units in range for this booster. It returns 1 when a scan ran and 0
    /// otherwise, not the number of targets taken.
    /// </summary>
    private int TryFindArmorBoostTargets()
    {
        int targetsEngaged = 0;

        // On negative energy every held target is released: its InternalArmorBoostedCount drops by
        // one and it is flagged for an AI refresh. The list is then cleared, keeping each counter
        // equal to the number of boosters holding that target.
        if (PlayerHasNegativeEnergy)
        {
            if (ArmorBoostObjects != null)
            {
                ForegroundObject boostTarget;
                for (int i = 0; i < ArmorBoostObjects.Count; i++)
                {
                    boostTarget = ArmorBoostObjects[i];

                    boostTarget.InternalArmorBoostedCount--;
                    boostTarget.IsAIRefreshNeededNonSim = true;
                }
                ArmorBoostObjects.Clear();
            }
            return targetsEngaged;
        }



        if (ArmorBoostObjects == null)
            ArmorBoostObjects = new List<ForegroundObject>();

        // With one allied armored unit or none, the previous targets stay in the list and 0 is
        // returned.
        List<ForegroundObject> shieldboosttargets = CurrentRollup.AlliedArmored;

        if (shieldboosttargets.Count > 1)
        {
            //clear the boosted balance of the current targets.. because we are just about to remove them from the target list
            ForegroundObject boostTarget;
            // Previous targets are released before rescanning. Without this, the
            // InternalArmorBoostedCount > 0 test below would reject targets that this same booster
            // held on the last pass.
            for (int i = 0; i < ArmorBoostObjects.Count; i++)
            {
                boostTarget = ArmorBoostObjects[i];

                boostTarget.InternalArmorBoostedCount--;
                boostTarget.IsAIRefreshNeededNonSim = true;
            }
            ArmorBoostObjects.Clear();

            int maximumRange = UnitData.Immutable.ShieldBoostRange;

            targetsEngaged = 1;
            int existingArmorCircularArea = 0;


            boostTarget = null;
            for (int i = 0; i < shieldboosttargets.Count; i++)
            {
                boostTarget = shieldboosttargets[i];
                // Capacity is measured in area. The targets' areas add up, and the scan stops once
                // the total reaches ShieldBoostCircularArea. Because the check runs before adding,
                // the last target may overshoot: with a cap of 100 and areas of 60 each, two
                // targets are added (120) and the third stops the scan.
                if (existingArmorCircularArea >= UnitData.ShieldBoostCircularArea)
                {
                    break;
                }
                // A target already boosted by any booster is skipped, so each unit holds at most
                // one armor booster. Self, dead, removed, immune, minor-faction and fully cloaked
                // units are skipped as well.
                if (boostTarget == this ||
                    boostTarget.Health <= 0 ||
                    boostTarget.ToBeRemoved ||
                    boostTarget.UnitData.Immutable.ImmuneToShieldBoosting ||
                    boostTarget.InternalArmorBoostedCount > 0 ||
                    boostTarget.ActionStatus == ActionStatus.MinorFaction ||
                    boostTarget.CloakingLevel == CloakingLevel.Full)
                    continue;

                //relatively near in x and y, at least
                if (!Mat.BasicRangeCheck(LocationCenter, boostTarget.LocationCenter, UnitData.Immutable.ShieldBoostRange))
                    continue;

                //check distance the actual final check, using pythagorean
                if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, boostTarget.LocationCenter, maximumRange) > maximumRange)
                    continue;

                // The list entry, the target's counter, the area total and the refresh flag change
                // together; the release loops undo the counter and refresh for each entry.
                ArmorBoostObjects.Add(boostTarget);
                boostTarget.InternalArmorBoostedCount++;
                existingArmorCircularArea += boostTarget.UnitData.LoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
                boostTarget.IsAIRefreshNeededNonSim = true;
            }
        }

        return targetsEngaged;
    }
    #endregion

    #region TryFindMunitionsBoostTargets
    /// <summary>
    /// Picks allied military units for munitions boosting. It tracks an amount on each target
    /// rather than a count, and it returns 1 when a scan ran.
    /// </summary>
    private int TryFindMunitionsBoostTargets()
    {
        int targetsEngaged = 0;

        // On negative energy each held target's InternalMunitionsBoostedAmount is set to zero
        // outright, not reduced by this booster's share, and the list is cleared.
        if (PlayerHasNegativeEnergy)
        {
            if (MunitionsBoostObjects != null)
            {
                ForegroundObject boostTarget;
                for (int i = 0; i < MunitionsBoostObjects.Count; i++)
                {
                    boostTarget = MunitionsBoostObjects[i];

                    boostTarget.InternalMunitionsBoostedAmount = Mat.Zero;
                }
                MunitionsBoostObjects.Clear();
            }
            return targetsEngaged;
        }

        if (MunitionsBoostObjects == null)
            MunitionsBoostObjects = new List<ForegroundObject>();



        //Regular/cracked munitions pattern: target all allied military units.
        List<ForegroundObject> ftcList = CurrentRollup.AlliedMilitary;

        // With one allied military unit or none, the previous targets keep their list entry and
        // amount, and 0 is returned.
        if (ftcList.Count > 1)
        {
            //clear the boosted balance of the current targets.. because we are just about to remove them from the target list
            ForegroundObject boostTarget;
            for (int i = 0; i < MunitionsBoostObjects.Count; i++)
            {
                boostTarget = MunitionsBoostObjects[i];

                boostTarget.InternalMunitionsBoostedAmount = Mat.Zero;
            }
            MunitionsBoostObjects.Clear();

            int maximumRange = UnitData.Immutable.MunitionsBoostRange;

            targetsEngaged = 1; //1 because the boosting booster is one of the targets


            int existingMunitionsArea = 0;

            boostTarget = null;
            for (int i = 0; i < ftcList.Count; i++)
            {
                boostTarget = ftcList[i];

                // Targets are skipped if they are self, dead, removed, immune, already at their
                // own MaximumPersonalMunitionsBoost, or fully cloaked.
                if (boostTarget == this ||
                    boostTarget.Health <= 0 ||
                    boostTarget.ToBeRemoved ||
                    boostTarget.UnitData.Immutable.ImmuneToMunitionsBoosting ||
                    boostTarget.InternalMunitionsBoostedAmount >= boostTarget.UnitData.Immutable.MaximumPersonalMunitionsBoost ||
                    boostTarget.CloakingLevel == CloakingLevel.Full)
                    continue;

                // A range of 100000 or more skips both the area cap and the distance checks, so
                // every remaining allied military unit on the planet qualifies. Below that, the
                // area cap works as it does for armor.
                if (maximumRange < 100000)
                {
                    if (existingMunitionsArea >= UnitData.MunitionsBoostCircularArea)
                    {
                        break;
                    }

                    //relatively near in x and y, at least
                    if (!Mat.BasicRangeCheck(LocationCenter, boostTarget.LocationCenter, UnitData.Immutable.MunitionsBoostRange))
                        continue;

                    //check distance the actual final check, using pythagorean
                    if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, boostTarget.LocationCenter, maximumRange) > maximumRange)
                        continue;
                }


                // otherwise, we can proceed to buff
                // first, do a few last minute checks
                if (boostTarget.InternalMunitionsBoostedAmount >= UnitData.Immutable.MunitionsBoostAmount)
                {
                    continue; //skip this one, it is already boosted by something else
                }

                //we need to be able to track the last booster that gave it the booster, so we can correct it if they die or something
                if (boostTarget.LastMunitionsBoostedBy != this)
                {
                    //but first, we gotta make sure to clean up in case this booster hasn't cleared it properly
                    if (boostTarget.LastMunitionsBoostedBy != null && boostTarget.LastMunitionsBoostedBy.MunitionsBoostObjects != null)
                    {
                        // When another booster last boosted this target and still lists it, the
                        // target is removed from that list and its amount zeroed. This booster
                        // then becomes LastMunitionsBoostedBy, so only one list accounts for the
                        // amount.
                        if (boostTarget.LastMunitionsBoostedBy.MunitionsBoostObjects.Contains(boostTarget))
                        {
                            boostTarget.LastMunitionsBoostedBy.MunitionsBoostObjects.Remove(boostTarget);
                            boostTarget.InternalMunitionsBoostedAmount = Mat.Zero;
                        }
                    }

                    boostTarget.LastMunitionsBoostedBy = this;
                }

                //do the actual boosting for the target
                MunitionsBoostObjects.Add(boostTarget);
                // The amount is added to the current value, which the check above keeps below
                // MunitionsBoostAmount. For example, an amount of 10 added to a current 4 gives
                // 14.
                boostTarget.InternalMunitionsBoostedAmount = (boostTarget.InternalMunitionsBoostedAmount + UnitData.Immutable.MunitionsBoostAmount);
                existingMunitionsArea += boostTarget.UnitData.LoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
            }
        }

        return targetsEngaged;
    }
    #endregion

    #region TryFindCloakingBoostTargets
    /// <summary>
    /// Adds allied units to this booster's cloaking list, up to CloakingBoosterCount, then sorts
    /// them by priority and trims the extras. A non-null argument narrows the run to that one ship
    /// with capacity 1, ignoring its speed, through a shared temporary list that is cleared on
    /// exit.
    /// </summary>
    public int TryFindCloakingBoostTargets(ForegroundObject OnlyTryToBoostThisShipIfNotNull)
    {
        int targetsEngaged = 0;

        // On negative energy the list is cleared; the temporary list is also cleared when a single
        // ship was passed.
        if (PlayerHasNegativeEnergy)
        {
            if (CloakingBoostObjects != null)
                CloakingBoostObjects.Clear();

            if (OnlyTryToBoostThisShipIfNotNull != null)
                tempList_TryFindCloakingBoostTargets.Clear();

            return targetsEngaged;
        }



        if (CloakingBoostObjects == null)
            CloakingBoostObjects = new List<ForegroundObject>();


        List<ForegroundObject> cbList = CurrentRollup.AlliedCloaking;
        int maximumTargetCapacity = UnitData.Immutable.CloakingBoosterCount;
        int maximumRange = UnitData.Immutable.CloakingBoostRange;

        // Mass boosters, meaning those with a super cloaking booster or any ExoShieldShipType,
        // choose from all allied units instead of cloaking ones and skip the ship-level rule
        // below.
        bool isMass = UnitData.Immutable.HasSuperCloakingBooster || UnitData.Immutable.ExoShieldShipType != ShipType.None;
        bool ignoreSpeed = false;
        if (isMass)
            cbList = CurrentRollup.AlliedUnits;

        if (OnlyTryToBoostThisShipIfNotNull != null)
        {
            tempList_TryFindCloakingBoostTargets.Clear();
            cbList = tempList_TryFindCloakingBoostTargets;
            cbList.Add(OnlyTryToBoostThisShipIfNotNull);

            maximumTargetCapacity = 1;
            maximumRange = 10000; //doesn't matter, we basically ignore that anyway
            ignoreSpeed = true;
        }

        // The list is not cleared between calls. New targets are appended only while it is below
        // capacity and this unit is not itself cloaking-boosted, and a full list is left as it is.
        if (cbList.Count > 0 && CloakingBoostObjects.Count < maximumTargetCapacity && !IsCloakingBoosted)
        {
            targetsEngaged = 1;
            ForegroundObject boostTarget;
            for (int i = 0; i < cbList.Count; i++)
            {
                boostTarget = cbList[i];
                // Units that cannot move are skipped unless a single ship was passed.
                if (boostTarget == this || boostTarget.Health <= 0 || (boostTarget.UnitData.MoveSpeed <= 0 && !ignoreSpeed) || boostTarget.ToBeRemoved)
                    continue;
                if (boostTarget.CloakingBoostObjects != null && boostTarget.CloakingBoostObjects.Count > 0)
                    continue; //don't have multiple cloak boosters in range of the same target, since it doesn't do anything

                if (boostTarget.WillStillBeCloakingBoostedNextSecond)
                    continue; //it would still be boosted next second

                if (boostTarget.UnitData.Immutable.ShipType == ShipType.ShipModule)
                    continue;//Can't boost these now

                if (boostTarget.UnitData.Immutable.HasSuperCloakingBooster)
                    continue; //cloak generators and similar ships can never be boosted at all

                if (boostTarget.UnitData.Immutable.CreatesForceField && !boostTarget.UnitData.Immutable.IsWeakForceField)
                    continue;//Cannot cloak these forcefields

                if (boostTarget.UnitData.Immutable.ImmuneToCloaking)
                    continue; //it specifically wants not to be boosted

                // Only the approximate distance test is applied here, with no BasicRangeCheck
                // first.
                if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, boostTarget.LocationCenter, maximumRange) > maximumRange)
                    continue;
                if (!isMass)
                {
                    if (boostTarget.UnitData.Immutable.ShipLevel > UnitData.Immutable.ShipLevel && boostTarget.UnitData.Immutable.CloakingBoosterCount > 0)
                        continue; //don't boost the owned ship if it itself has boosts and we are of lower level
                }
                // This rule breaks ties between same-level boosters. The higher-numbered booster
                // skips a lower-numbered same-level booster, so with boosters 12 and 40, 40 skips
                // 12 while 12 may still take 40.
                if (this.FGObjectNumber > boostTarget.FGObjectNumber && boostTarget.UnitData.Immutable.ShipLevel == UnitData.Immutable.ShipLevel && boostTarget.UnitData.Immutable.CloakingBoosterCount > 0)
                    continue; //don't boost the same-level ship by the higher number
                // Because the list persists between calls, this check keeps a target from being
                // added twice.
                if (CloakingBoostObjects.Contains(boostTarget))
                    continue;

                CloakingBoostObjects.Add(boostTarget);
            }

            if (CloakingBoostObjects.Count > 1)
            {
                // The priority order is: buy queue enabled, then scouts, then ships with transport
                // capacity, then ships with buy categories, then higher ship level, higher metal
                // cost, and finally higher object number. Each rule decides only when the two
                // ships differ on it.
                CloakingBoostObjects.Sort(delegate (ForegroundObject s1, ForegroundObject s2)
                {
                    if (s1.IsBuyQueueEnabled && !s2.IsBuyQueueEnabled)
                        return -1;
                    if (s2.IsBuyQueueEnabled && !s1.IsBuyQueueEnabled)
                        return 1;

                    if (s1.UnitData.Immutable.IsScout && !s2.UnitData.Immutable.IsScout)
                        return -1;
                    if (s2.UnitData.Immutable.IsScout && !s1.UnitData.Immutable.IsScout)
                        return 1;

                    if (s1.UnitData.Immutable.TransportCapacity > 0 && s2.UnitData.Immutable.TransportCapacity <= 0)
                        return -1;
                    if (s2.UnitData.Immutable.TransportCapacity > 0 && s1.UnitData.Immutable.TransportCapacity <= 0)
                        return 1;

                    if (s1.UnitData.Immutable.BuyCategories != null && s1.UnitData.Immutable.BuyCategories.Length > 0 && ( s2.UnitData.Immutable.BuyCategories == null || s2.UnitData.Immutable.BuyCategories.Length == 0 ) )
                        return -1;
                    if (s2.UnitData.Immutable.BuyCategories != null && s2.UnitData.Immutable.BuyCategories.Length > 0 && ( s1.UnitData.Immutable.BuyCategories == null || s1.UnitData.Immutable.BuyCategories.Length == 0 ) )
                        return 1;

                    if (s1.UnitData.Immutable.ShipLevel > s2.UnitData.Immutable.ShipLevel)
                        return -1;
                    if (s2.UnitData.Immutable.ShipLevel > s1.UnitData.Immutable.ShipLevel)
                        return 1;

                    if (s1.UnitData.MetalCost > s2.UnitData.MetalCost)
                        return -1;
                    if (s2.UnitData.MetalCost > s1.UnitData.MetalCost)
                        return 1;

                    if (s1.FGObjectNumber > s2.FGObjectNumber)
                        return -1;
                    if (s2.FGObjectNumber > s1.FGObjectNumber)
                        return 1;

                    return 0;
                });
            }

            // Entries at the end, which have the lowest priority, are dropped past capacity.
            // Targets held from earlier passes are sorted with the new ones, so a new
            // higher-priority target can push one out.
            while (CloakingBoostObjects.Count > maximumTargetCapacity)
                CloakingBoostObjects.RemoveAt(CloakingBoostObjects.Count - 1);
        }

        // Clearing the shared temporary list keeps it from holding the passed ship after the call.
        if (OnlyTryToBoostThisShipIfNotNull != null)
            tempList_TryFindCloakingBoostTargets.Clear();

        return targetsEngaged;
    }
    #endregion

    #region TryFindTachyonTargets
    /// <summary>
    /// Finds enemy cloaked units to reveal and returns 1 when any enemy cloaking units are present.
    /// </summary>
    private int TryFindTachyonTargets()
    {
        int targetsEngaged = 0;

        // Negative energy, or AI tachyon jammers on the planet while GetIsOnPlayersTeam(8) is
        // false, clears the list and returns 0.
        if (PlayerHasNegativeEnergy || (CurrentPlanet != null && CurrentPlanet.FgAITachyonJammers.Count > 0 && !GetIsOnPlayersTeam(8)))
        {
            if (TachyonBeamObjects != null)
                TachyonBeamObjects.Clear();

            return targetsEngaged;
        }



        if (TachyonBeamObjects == null)
            TachyonBeamObjects = new List<ForegroundObject>();

        List<ForegroundObject> cList = CurrentRollup.EnemyCloaking;

        if (cList.Count > 0)
        {
            // Unlike the cloaking list, this list is rebuilt from empty on every pass, and it is
            // also cleared when no enemy cloaking units remain.
            TachyonBeamObjects.Clear();


            int maximumRange = UnitData.Immutable.TachyonBeamRange;

            targetsEngaged = 1;
            ForegroundObject boostTarget;
            for (int i = 0; i < cList.Count; i++)
            {
                boostTarget = cList[i];

                // Dead, removed, uncloaked and immune units are skipped.
                if (boostTarget.Health <= 0 ||
                    boostTarget.ToBeRemoved ||
                    boostTarget.CloakingLevel == CloakingLevel.None ||
                    boostTarget.UnitData.Immutable.IsImmuneToTachyonBeams)
                    continue;

                // Below a range of 100000, cloaking-boosted and out-of-range units are skipped and
                // the rest are listed. At 100000 or more nothing is listed, but every filtered
                // target is still revealed.
                if (maximumRange < 100000)
                {
                    if (boostTarget.IsCloakingBoosted) //don't even use it if it will be strong anyway
                        continue;

                    if (maximumRange < 100000 && Mat.ApproxDistanceBetweenPointsFast(LocationCenter, boostTarget.LocationCenter, maximumRange) > maximumRange)
                        continue;

                    TachyonBeamObjects.Add(boostTarget);
                }
                // Each kept target's CloakingNoneSeconds is set to 15, not added to, so repeated
                // passes only refresh the timer.
                boostTarget.CloakingNoneSeconds = 15;
            }
        }
        else
            TachyonBeamObjects.Clear();

        // The return is 1 when the enemy cloaking list was non-empty, even if no target was kept.
        return targetsEngaged;
    }
    #endregion
}
