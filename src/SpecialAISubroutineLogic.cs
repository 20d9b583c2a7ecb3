using System;
using System.Collections.Generic;

public static class SpecialAISubroutineLogic
{
    public static void ProcessSpawnerMainThreadLogic(ForegroundObject Spawner)
    {
        // Spawners whose plot requirement is not met by either AI player do nothing at all.
        // AIPlot.Length stands for no requirement.
        if (Spawner.UnitData.Immutable.AutoCreatesOutsideRequiresAIPlot != AIPlot.Length &&
            Game.Instance.Options.FirstAIPlayerPlots[(int)Spawner.UnitData.Immutable.AutoCreatesOutsideRequiresAIPlot] < Spawner.UnitData.Immutable.AutoCreatesOutsideRequiresAIPlotMagnitude &&
            Game.Instance.Options.SecondAIPlayerPlots[(int)Spawner.UnitData.Immutable.AutoCreatesOutsideRequiresAIPlot] < Spawner.UnitData.Immutable.AutoCreatesOutsideRequiresAIPlotMagnitude )
            return;//don't even bother; we can't do anything with this.

        //first step...does it produce the long way?
        if ( Spawner.UnitData.Immutable.AutoCreatesOutsidePossibilities != null &&
            Spawner.UnitData.AbstractedAutoFactoryBuildPointsPerShip <= 0 && //abstracted ones produce a ship when you switch the browser to the planet
                Spawner.UnitData.Immutable.AutoCreatesOutsidePossibilities.Length >= 1 && //and it only has one type in there
                    Spawner.UnitData.Immutable.AutoCreatesOutsidePossibilities[0] != ForegroundObjectType.None ) //and the thing it spawns is not "None"
        {
            // Player 8 reads the first AI player's plot levels. Every other player reads the
            // second player's.
            int[] plotLevels = Spawner.UnitData.PlayerNumber == 8 ? Game.Instance.Options.FirstAIPlayerPlots : Game.Instance.Options.SecondAIPlayerPlots;
            if (Spawner.InternalBuildPoints < Spawner.UnitData.AutoCreateAtBuildPointCount)
            {
                // Build points per tick. A planet in full cold storage doubles the base to 40.
                // While the advanced hybrids rally is active, the amount is shifted left by 6,
                // which multiplies it by 64. Example: 20 becomes 1280 and 40 becomes 2560.
                // Spawners that produce the dyson pulse do not get this boost.
                int amount = 20;
                if (Spawner.CurrentPlanet != null && Spawner.CurrentPlanet.IsFullColdStorage)
                    amount += amount; //note that this is less than it looks, because this also halves the energy usage
				if ( plotLevels[(int)AIPlot.Plot5_AdvancedHybrids] >= 1 &&
				AIPlotLogic_AdvancedHybrids.Instance.ConvertDefendersToAttackersUntilGameSecond > Game.Instance.GameSecond &&
                !Spawner.UnitData.Immutable.AutoCreatesOutsideInsteadProducesDysonPulse )
				amount <<= 6; //fast-eject headway when pushing dyson pulse
                Spawner.InternalBuildPoints += amount;
            } else 
            {
                // Production stops with no rollup or with 100 or more enemy military units. The
                // points stay at the threshold, so production goes ahead as soon as this clears.
                if (Spawner.CurrentRollup == null || Spawner.CurrentRollup.EnemyMilitaryNonMines.Count >= 100 )
                    return;

                //we've met the threshold, so let us now check for spawn criteria
                bool spawn = true;
                if (Spawner.UnitData.Immutable.AutoCreatesOutsideSpawningHasPopulationCap)
                {
                    int targetPopulation;
                    if (USE_TESTING_VALUES_FOR_HYBRIDS)
                    {
                        targetPopulation = 25;
                    }
                    else
                    {
                        // The base cap is a quarter of the normal planets times the difficulty
                        // modifier, and the hard limit is four times that. Example: 80 planets at
                        // modifier 1 give 20, capped at 80. Each existing spawner of this type
                        // adds 2 times the modifier on top.
                        targetPopulation = ((FInt)Game.Instance.Options.TotalNormalPlanets * Game.Instance.Options.TotalSpecialDifficultyModifier / (FInt)4).IntValue;
                        int maxAllotment = targetPopulation * 4;
                        //increase the value based upon existing quantity
                        if (Spawner.UnitData.Player.UnitTypeCounts[(int)Spawner.UnitData.Immutable.Type] > 0)
                        {
                            targetPopulation += ( ( (FInt)Spawner.UnitData.Player.UnitTypeCounts[(int)Spawner.UnitData.Immutable.Type] ) * 2 * Game.Instance.Options.TotalSpecialDifficultyModifier ).IntValue;
                        }
                        if (targetPopulation > maxAllotment)
                            targetPopulation = maxAllotment;
                    }
                    // A cap of zero or less never blocks spawning, because a count of zero fails
                    // the first test.
                    if (Spawner.UnitData.Player.UnitTypeCounts[(int)Spawner.UnitData.Immutable.AutoCreatesOutsidePossibilities[0]] > 0 &&
                        Spawner.UnitData.Player.UnitTypeCounts[(int)Spawner.UnitData.Immutable.AutoCreatesOutsidePossibilities[0]] >= targetPopulation)
                        spawn = false; //but if we DO meet one of those, do NOT spawn!
                }
                if (spawn)
                {
                    // The dyson pulse kills every dyson sphere golem and destroys every planet
                    // that is not an obstacle or offroad. Then it posts both messages locally.
                    if ( Spawner.UnitData.Immutable.AutoCreatesOutsideInsteadProducesDysonPulse )
                    {
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_MainThread.txt", true, true, Configuration.ToTimespanString(Game.Instance.GameSecond) + "\tBlowing up the Dyson Sphere!");
                        foreach ( ForegroundObject fgo in Game.Instance.globalFgObjectsInternal.Values )
                        {
                            if (fgo.UnitData.Immutable.Type == ForegroundObjectType.DysonSphereGolem)
                                fgo.Die(DeathCause.HybridsBlewUpTheMoon);
                        }
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_MainThread.txt", true, true, Configuration.ToTimespanString(Game.Instance.GameSecond) + "\t(Dyson sphere explosion) Blowing up the Galaxy!");
                        Planet p;
                        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            p = Game.Instance.planets[i];
                            if (!p.IsObstacle && !p.IsOffroad)
                                p.DestroyPlanet(true, true, true, true, true);
                        }
                        ZenmevelGUIManager.Instance.AddLocalMessage(new TextLine("", Language.Current.GetValue("DysonSphereDestroyedBySubspacePulse"), FontType.ChatText, ColorMath.LightRed));
                        ZenmevelGUIManager.Instance.AddLocalMessage(new TextLine("", Language.Current.GetValue("GalaxyDevestatedByDysonSphereDestruction"), FontType.ChatText, ColorMath.LightRed));
                    }
                    else
                    {
                        // Only the non-sim host sends the spawn command. The reset of build points
                        // below runs on every machine.
                        if (Game.Instance.IsGameHostNonSim)
                        {
                            GameCommand gc = GameCommand.Create(GameCommandType.AutoCreateUnitOutside, false);
                            gc.Fill(
                                -1,//nothing produces this
                                Spawner.CurrentPlanet.PlanetNumber, //limit which planet this command can be attempted to resolve on
                                Spawner.UnitData.PlayerNumber, //player
                                (int)Spawner.UnitData.Immutable.Type,//parent type
                                (int)Spawner.ActionStatus, //parent action status
                                Spawner.LocationCenter.X, Spawner.LocationCenter.Y
                                );
                            Game.Instance.RequestGameCommand(gc);
                        }
                    }

                    // Points are reset only after a spawn. A blocked spawn keeps them at the
                    // threshold so it can try again next tick.
                    Spawner.InternalBuildPoints = 0;
                    if (Spawner.UnitData.Immutable.AutoCreatesOutsideConsumesSelf)
                        Spawner.Die(DeathCause.AutoCreateOutsideConsumesSelf);
                }
            }

            return; //done here
        }

        //next, is this the spawner of ships the hybrid hives use?
        if (Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives != 0)
        {
            // This is the hybrid-hive drone path. It builds 20 points, or 40 on a cold-storage
            // planet, until the threshold is reached. Then it feeds each allied hive on the same
            // planet.
            if (Spawner.CurrentRollup == null)
                return;
            //Is it just producing itself over time?
            if (Spawner.InternalBuildPoints < Spawner.UnitData.AutoCreateAtBuildPointCount)
            {
				if ( Spawner.CurrentPlanet != null && Spawner.CurrentPlanet.IsFullColdStorage )
                	Spawner.InternalBuildPoints += 40; //note that this is less than it looks, because this also halves the energy usage
				else
					Spawner.InternalBuildPoints += 20;
            }
            else
            {
                if (Spawner.CurrentRollup.EnemyMilitaryNonMines.Count >= 100 )
                    return;
                //If we have enough, then let's check for the presence of Hybrid Hives
                if (Spawner.CurrentRollup.AlliedHybridHives.Count > 0)
                {
                    // These lists are static and reused. They are cleared on each use, and this is
                    // only safe because the logic runs on one thread.
                    CheckForSpawn_PossibleSpawnShipTypes.Clear();
                    CheckForSpawn_PossibleSpawnShipTypes.Add(ShipType.Fighter);
                    CheckForSpawn_PossibleSpawnShipTypes.Add(ShipType.Bomber);
                    CheckForSpawn_PossibleSpawnShipTypes.Add(ShipType.Cruiser);
                    for (int i = 0; i < Spawner.UnitData.Player.UnlockedBonusShipTypes.Count; i++)
                    {
                        if ( Spawner.UnitData.Player.GetCanUseBonusType( Spawner.UnitData.Player.UnlockedBonusShipTypes[i] ) )
                            CheckForSpawn_PossibleSpawnShipTypes.Add( Spawner.UnitData.Player.UnlockedBonusShipTypes[i] );
                    }

                    CheckForSpawn_PossibleSpawnTypes.Clear();
                    CheckForSpawn_PossibleMkISpawnTypes.Clear();
                    CheckForSpawn_PossibleMkIISpawnTypes.Clear();
                    CheckForSpawn_PossibleMkIIISpawnTypes.Clear();

                    foreach (ShipType shipTypeToLookup in CheckForSpawn_PossibleSpawnShipTypes)
                    {
                        // Scans every unit type from Fighter upward that this player owns. Exact
                        // tech matches go in one list. Each mark up to the spawner's tech level
                        // goes in its own fallback list.
                        for (ForegroundObjectType i = ForegroundObjectType.Fighter; i < ForegroundObjectType.Length; i ++)
                        {
                            if (Spawner.UnitData.Player.UnitTypes[(int)i] != null)
                            {
                                ForegroundUnitType unitType = Spawner.UnitData.Player.UnitTypes[(int)i];
                                if (unitType.Immutable.ShipType == shipTypeToLookup)
                                {
                                    if (unitType.Immutable.ShipLevel == Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives )
                                        CheckForSpawn_PossibleSpawnTypes.Add( unitType );
                                    if ( Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives >= 1 && unitType.Immutable.ShipLevel == 1 )
                                        CheckForSpawn_PossibleMkISpawnTypes.Add( unitType );
                                    if ( Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives >= 2 && unitType.Immutable.ShipLevel == 2 )
                                        CheckForSpawn_PossibleMkIISpawnTypes.Add( unitType );
                                    if ( Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives >= 3 && unitType.Immutable.ShipLevel == 3 )
                                        CheckForSpawn_PossibleMkIIISpawnTypes.Add( unitType );
                                }
                            }
                        }
                    }

                    // Without an exact match at the spawner's tech level, nothing spawns and the
                    // build points are kept.
                    if (CheckForSpawn_PossibleSpawnTypes.Count <= 0)
                        return;
                    foreach (ForegroundObject alliedHybridHive in Spawner.CurrentRollup.AlliedHybridHives)
                    {
                        //see if any of the Hybrid Hives are mature enough to give this
                        AISubroutineTypeData typeData = AISubroutineTypeData.Dictionary[(int) alliedHybridHive.SubroutineType];
                        bool alliedHybridHiveIsAlreadyWormholeing = alliedHybridHive.CurrentCommands != null &&
                                                                    alliedHybridHive.CurrentCommands.Count > 0 &&
                                                                    alliedHybridHive.CurrentCommands[0].Type ==
                                                                    UnitCommandType.Wormhole;
                        ForegroundObjectType spawnedType = ForegroundObjectType.None;
                        List<ForegroundUnitType> listForFailback = null;
                        // A hive below the spawner's level picks from the list for its own mark.
                        // An equal hive, or a higher hive that is not in the middle of a wormhole
                        // jump, picks from the exact-tech list. Any other hive is skipped.
                        if (typeData.MaturityLevel < Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives)
                        {
                            //this is a lower-tech Hive than this drone spawner is supposed to support, so pick things that the hive actually can spawn
                            if ( typeData.MaturityLevel == 1 && Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives >= 1 )
                                listForFailback = CheckForSpawn_PossibleMkISpawnTypes;
                            else if ( typeData.MaturityLevel == 2 && Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives >= 2 )
                                listForFailback = CheckForSpawn_PossibleMkIISpawnTypes;
                            else if ( typeData.MaturityLevel == 3 && Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives >= 3 )
                                listForFailback = CheckForSpawn_PossibleMkIIISpawnTypes;
                        }
                        else if ( typeData.MaturityLevel == Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives ||
                            ( !alliedHybridHiveIsAlreadyWormholeing && typeData.MaturityLevel > Spawner.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives ) )
                        {
                            //same level, or a higher-tech hive that is not already on its way somewhere
                            listForFailback = CheckForSpawn_PossibleSpawnTypes;
                        }

                        if ( listForFailback == null )
                            continue;

                        int[] plotLevels = alliedHybridHive.UnitData.PlayerNumber == 8
                            ? Game.Instance.Options.FirstAIPlayerPlots
                            : Game.Instance.Options.SecondAIPlayerPlots;
                        ForegroundUnitType unitTypePicked = typeData.PickUnitTypeForDrone(listForFailback, plotLevels, Game.Instance.GameRandomSim);
                        if ( unitTypePicked == null )
                        {
                            continue;
                        }
                        spawnedType = unitTypePicked.Immutable.Type;

                        if (spawnedType != ForegroundObjectType.None)
                        {
                            // A hive that is already at its drone cap gets nothing, but the build
                            // points are still reset below.
                            if (alliedHybridHive.CoordinatedShips == null ||
                                alliedHybridHive.CoordinatedShips.Count < typeData.MaximumCoordinatedDrones)
                            {
                                if (Game.Instance.IsGameHostNonSim)
                                {
                                    GameCommand gc = GameCommand.Create(GameCommandType.AutoCreateDroneForHybridHive, false);
                                    gc.Fill(
                                        -1, //nothing produces this
                                        Spawner.FGObjectNumber, //parent
                                        (int)spawnedType, // spawned type
                                        alliedHybridHive.FGObjectNumber //target swarm/hive
                                    );
                                    Game.Instance.RequestGameCommand(gc);
                                }
                            }
                        }
                    }
                    //end iterating through Allied Hybrid Hives
                }

                // The reset happens even when no hive was present, so each threshold allows one
                // attempt at most.
                Spawner.InternalBuildPoints = 0;
            }
            return;
        }
    }

    /// <summary>
    /// Runs on the main thread. It matures hives about every 10 seconds, and it runs construction
    /// modules while the unit sits on its mission planet.
    /// </summary>
    public static void ProcessSubroutineAvatarMainThreadLogic(ForegroundObject SubroutineAvatar)
    {
        if (SubroutineAvatar == null || SubroutineAvatar.SubroutineType == AISubroutineType.None)
            return;

        //don't do this while we're exporting
        if (Game.Instance.IsExportingUnitRelativeChart)
            return;

        //see if we need to mature this thing -------------------------------

        if (Game.Instance.GameSecond - SubroutineAvatar.LastGameSecond_SubroutineMaturityExperienceIncrement > 10 )
        {
            AISubroutineTypeData typeData = AISubroutineTypeData.Dictionary[(int)SubroutineAvatar.SubroutineType];
            int[] plotLevels = SubroutineAvatar.UnitData.PlayerNumber == 8
                    ? Game.Instance.Options.FirstAIPlayerPlots
                    : Game.Instance.Options.SecondAIPlayerPlots;

            // The advanced hybrids rally overrides normal maturing. It changes the hive straight
            // to its rally type and ignores experience.
            if (plotLevels[(int)AIPlot.Plot5_AdvancedHybrids] >= 1 &&
                AIPlotLogic_AdvancedHybrids.Instance.ConvertDefendersToAttackersUntilGameSecond > Game.Instance.GameSecond &&
                typeData.GlobalRallyCallMaturesThisIntoType != AISubroutineType.None )
            {
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_MainThread.txt", true, true, Configuration.ToTimespanString(Game.Instance.GameSecond) + "\tHybrid:"+SubroutineAvatar.SubroutineType
                        +" ("+SubroutineAvatar.FGObjectNumber+" xp:"+SubroutineAvatar.SubroutineMaturityExperiencePoints+")"
                        +"  rally-call-maturing to "+typeData.GlobalRallyCallMaturesThisIntoType+" on "+ (SubroutineAvatar.CurrentPlanet == null ? "null-planet" : SubroutineAvatar.CurrentPlanet.Name));
                MakeSubroutineAvatarMatureToType(SubroutineAvatar, typeData.GlobalRallyCallMaturesThisIntoType );
            }
            else if ( !typeData.CanMature )
            {
                //ok, so this type can't mature, i.e. it has reached its peak
                SubroutineAvatar.LastGameSecond_SubroutineMaturityExperienceIncrement = Game.Instance.GameSecond;
                // A hive that cannot mature any further puts 100 into the central bank instead of
                // earning experience itself.
                AIPlotLogic_StandardHybrids.Instance.AddToCentralMaturityPointsBank(100);
            }
            else
            {
                SubroutineAvatar.LastGameSecond_SubroutineMaturityExperienceIncrement = Game.Instance.GameSecond;
                // Each check gives 100 experience to the hive and 20 to the central bank. Example:
                // a requirement of 500 is reached after 5 checks, a little over 50 seconds.
                SubroutineAvatar.SubroutineMaturityExperiencePoints += 100;
                AIPlotLogic_StandardHybrids.Instance.AddToCentralMaturityPointsBank(20);

                if ( typeData.CanMature && SubroutineAvatar.SubroutineMaturityExperiencePoints >=
                     typeData.RequiredMaturityExperiencePointsForMaturingOutOfThisType )
                { //ok, so by spending points on it
                    AISubroutineType typeToMatureTo = typeData.GetTypeToMatureToSim( plotLevels );
                    // Maturing happens only to a different type that is not None. Otherwise the
                    // experience keeps building.
                    if (SubroutineAvatar.SubroutineType != typeToMatureTo &&
                        typeToMatureTo != AISubroutineType.None)
                    {
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_MainThread.txt", true, true, Configuration.ToTimespanString(Game.Instance.GameSecond) + "\tHybrid:"+SubroutineAvatar.SubroutineType
                            +" ("+SubroutineAvatar.FGObjectNumber+" xp:"+SubroutineAvatar.SubroutineMaturityExperiencePoints+")"
                            +"  maturing to "+typeToMatureTo+" on "+ (SubroutineAvatar.CurrentPlanet == null ? "null-planet" : SubroutineAvatar.CurrentPlanet.Name));
                        MakeSubroutineAvatarMatureToType(SubroutineAvatar, typeToMatureTo);
                    }
                }
            } //end of seeing if we matured
        } //end limiting to only doing maturity checks every so often
        
        //OK, so first -- if we don't have any missions, or if we've completed our mission, let's take a new one
        if (SubroutineAvatar.CurrentPlanet != null && SubroutineAvatar.SubroutineMissions != null
            && SubroutineAvatar.SubroutineMissions.Count > 0 && SubroutineAvatar.SubroutineMissions[0].MissionLocationPlanetNumber == SubroutineAvatar.CurrentPlanet.PlanetNumber )
        {
            switch (SubroutineAvatar.SubroutineMissions[0].MissionType )
            { //let's check for any mission types that depend upon module production
                case AISubroutineMissionType.BuildSubroutineFacility:
                case AISubroutineMissionType.BuildDefensiveStructure:
                case AISubroutineMissionType.ColonizePlanet:
                case AISubroutineMissionType.BuildDysonAntagonizer:
                    foreach (ForegroundObject module in SubroutineAvatar.Modules)
                    {
                        if (module != null && module.UnitData.Immutable.ConstructionModuleChargeBuildPoints > 0)
                            ProcessConstructionModuleMainThreadLogic(module);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Resets experience and clears missions, because they may not suit the new type. It also flags
    /// an AI refresh.
    /// </summary>
    static void MakeSubroutineAvatarMatureToType(ForegroundObject SubroutineAvatar, AISubroutineType newType)
    {
        SubroutineAvatar.SubroutineType = newType;
        SubroutineAvatar.SubroutineMaturityExperiencePoints = 0;

        if ( SubroutineAvatar.SubroutineMissions != null )
            SubroutineAvatar.SubroutineMissions.Clear(); //clear any missions it may have had, in case they were based on the old type

        SubroutineAvatar.IsAIRefreshNeededNonSim = true;
    }

    public static void ProcessConstructionModuleMainThreadLogic( ForegroundObject ConstructionModule )
    {
        if ( ConstructionModule.UnitData.Immutable.ConstructionModuleChargeBuildPoints > 0 )
        {
            //yay, get work done
            if (ConstructionModule.CurrentPlanet != null && ConstructionModule.CurrentPlanet.IsFullColdStorage)
                ConstructionModule.InternalBuildPoints += 40; //note that this is less than it looks, because this also halves the energy usage
            else
                ConstructionModule.InternalBuildPoints += 20;

            // Example: a charge of 200 at 20 per tick deploys on the 10th tick. On a cold-storage
            // planet at 40 per tick, it deploys on the 5th.
            if ( ConstructionModule.InternalBuildPoints >= ConstructionModule.UnitData.Immutable.ConstructionModuleChargeBuildPoints )
            {
                ForegroundObjectType[] typesToProduce;
                // A single result set is used as it is. With more than one, a random set is chosen
                // with the simulation random generator, so every machine makes the same choice.
                if (ConstructionModule.UnitData.Immutable.ConstructionModulePossibleResults.Length == 1)
                    typesToProduce = ConstructionModule.UnitData.Immutable.ConstructionModulePossibleResults[0];
                else
                    typesToProduce = ConstructionModule.UnitData.Immutable.ConstructionModulePossibleResults[
                        Game.Instance.GameRandomSim.Next(0, ConstructionModule.UnitData.Immutable.ConstructionModulePossibleResults.Length)];

                // The spacing is taken from the first produced type: its force field radius, or
                // else its counter-shooter radius, or else its attack range. Zero means no
                // spacing.
                int minLimitFromCenter = 0;
                if (typesToProduce.Length > 0 && DatabaseContent.UnitTypes[(int) typesToProduce[0]] != null)
                {
                    ForegroundUnitType type = DatabaseContent.UnitTypes[(int) typesToProduce[0]];
                    if (type.Immutable.MaxForceFieldRadius > 0)
                        minLimitFromCenter = type.Immutable.MaxForceFieldRadius;
                    else if (type.Immutable.CounterShooterRadius > 0)
                        minLimitFromCenter = type.Immutable.CounterShooterRadius;
                    else
                        minLimitFromCenter = type.Immutable.AttackRange;
                }

                ZenmevelPoint pointToUse = ZenmevelPoint.Create(0, 0);
                bool pointFound = false;
                if (ConstructionModule.CurrentPlanet != null && ConstructionModule.CurrentRollup != null)
                {
                    if (!ConstructionModule.UnitData.Immutable.ConstructionModulePreferPlacingNearCommandStation)
                    {
                        //try to place it between or near wormholes first
                        foreach (OtherObject wormHole in ConstructionModule.CurrentPlanet.FgWormholes)
                        {
                            foreach (OtherObject wormHole2 in ConstructionModule.CurrentPlanet.FgWormholes)
                            {
                                if (wormHole == wormHole2)
                                    continue;
                                // Picks the midpoint of the first pair of wormholes closer
                                // together than that spacing. With a spacing of zero, no pair can
                                // match.
                                if (Mat.VeryBasicWrongRange(wormHole.LocationCenter, wormHole2.LocationCenter) <
                                    minLimitFromCenter)
                                {
                                    // The midpoint uses a shift right by 1, which halves the sum.
                                    // Example: 1000 and 3001 give 2000.
                                    pointToUse.X = (wormHole.LocationCenter.X + wormHole2.LocationCenter.X) >> 1;
                                    pointToUse.Y = (wormHole.LocationCenter.Y + wormHole2.LocationCenter.Y) >> 1;
                                    pointFound = true;
                                    break;
                                }
                            }
                            if (pointFound)
                            {
                                break;
                            }
                        }
                    }
                    //if no luck, try planting it at the command station itself
                    if ( !pointFound && ConstructionModule.CurrentPlanet.OrbitalCommandStation != null )
                    {
                        pointToUse = ConstructionModule.CurrentPlanet.OrbitalCommandStation.LocationCenter;
                        pointFound = true;
                    }
                    if (!pointFound && ConstructionModule.CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts.Count > 0)
                    {
                        pointToUse = ConstructionModule.CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts[0].LocationCenter;
                        pointFound = true;
                    }
                }
                // The last fallback is the fixed point 4000, 4000.
                if (!pointFound)
                {
                    pointToUse.X = 4000;
                    pointToUse.Y = 4000;
                    pointFound = true;
                }

                //now, make the stuff
                foreach (ForegroundObjectType typeToProduce in typesToProduce)
                {
                    if (Game.Instance.IsGameHostNonSim)
                    {
                        GameCommand gc = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                        gc.Fill(
                            -1, //it was never produced by a unit
                            -1, //haven't defined this yet
                            (int) typeToProduce, //the type to produce
                            ConstructionModule.UnitData.PlayerNumber, //the player
                            ConstructionModule.CurrentPlanet.PlanetNumber, //destination
                            pointToUse.X, //points
                            pointToUse.Y, //points
                            0, 0, 0 //no starting power
                            );
                        Game.Instance.RequestGameCommand(gc);
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_MainThread.txt", true, true, Configuration.ToTimespanString(Game.Instance.GameSecond) + "\tConstructionModule: "+ConstructionModule.UnitData.Immutable.Type+" Spawned:" + typeToProduce + " on " + (ConstructionModule.CurrentPlanet == null ? "null-planet" : ConstructionModule.CurrentPlanet.Name));
                    }
                }

                //and hooray, clean up
                ConstructionModule.Die(DeathCause.ConstructionModuleDeployed);
                ConstructionModule.InternalBuildPoints = 0;
            }
        }
    }
    
    public static void BuildCurrentOngoingMissionData()
    {
        // Rebuilds the per-target table from scratch before each planning pass. It reads only
        // units in the avatar team rollups.
        OngoingHybridMissionData.Clear();
        for ( int i = 0; i < AILoop.Instance.globalPlanetsList.Count; i ++ )
        {
            AIPlanet planet = AILoop.Instance.globalPlanetsList[ i ];
            AIUnitRollup avatarRollup = planet.TeamUnits[(int) planetUnitRollupIndex.ForAI];
            if ( avatarRollup != null )
                BuildCurrentOngoingMissionData_Inner( avatarRollup );
        }
    }

    /// <summary>
    /// Sorts each attacking hybrid by its position relative to the target: on it, next to it and
    /// within 5000 of the linking wormhole, next to it but further away, or elsewhere. Units with
    /// no current planet are counted only in the overall attacker list.
    /// </summary>
    static void BuildCurrentOngoingMissionData_Inner( AIUnitRollup rollup )
    {
        foreach ( AIUnit unit in rollup.AlliedAIUnitsWithUniqueBehavior )
        {
            if ( unit.SubroutineType != AISubroutineType.None )
            {
                if ( unit.SubroutineMissions != null && unit.SubroutineMissions.Count > 0 )
                {
                    AISubroutineMissionDescription firstMission = unit.SubroutineMissions[0];
                    if ( firstMission.MissionType == AISubroutineMissionType.AttackPlanet )
                    {
                        HybridOngoingMissionDataTableEntry data = OngoingHybridMissionData.GetDataFor( firstMission.MissionLocationPlanetNumber );
                        data.UnitsWithAttackMission.Add( unit );

                        if ( unit.CurrentPlanet != null && unit.CurrentPlanet.PlanetNumber == firstMission.MissionLocationPlanetNumber )
                            data.UnitsWithAttackMissionOnTargetPlanet.Add( unit );
                        else
                        {
                            if ( unit.CurrentPlanet != null )
                            {
                                //see if we're actually adjacent to it, or something else has happened
                                AIPlanet.AIPlanetWormhole wormhole = null;
                                foreach ( AIPlanet.AIPlanetWormhole wh in unit.CurrentPlanet.Wormholes )
                                    if ( wh.LinkedPlanetID == firstMission.MissionLocationPlanetNumber )
                                    {
                                        wormhole = wh;
                                        break;
                                    }
                                if ( wormhole != null )
                                {
                                    //yep, adjacent
                                    data.UnitsWithAttackMissionOnAdjacentPlanet.Add( unit );

                                    //now see if we're closeish to the hole
                                    if ( Mat.VeryBasicWrongRange( unit.LocationCenter, wormhole.LocationCenter ) <= 5000 )
                                        data.UnitsWithAttackMissionAtWormholeOnAdjacentPlanet.Add( unit );
                                    else
                                        data.UnitsWithAttackMissionNotAtWormholeOnAdjacentPlanet.Add( unit );
                                } else
                                {
                                    //nah, must be something else going on
                                    data.UnitsWithAttackMissionOnDistantPlanet.Add( unit );
                                }
                            }
                        }
                    }
                }
            }
        } //end iterating units

        
    }
    
    #region Planning Future Missions
    //type data out the wazoo here!
    static readonly ZenmevelSparseLookup<AISubroutineMissionType, bool> PlanMission_EligibilityByMissionType =
        ZenmevelSparseLookup<AISubroutineMissionType, bool>.Create();
    /// <summary>
    /// These are static working tables shared by every call to PlanNewMission. Each call resets
    /// them before use.
    /// </summary>
    static readonly ZenmevelSparseLookup<AISubroutineMissionType, ZenmevelSparseLookup<AIPlanet, int>> PlanMission_PotentialPlanetsByMissionType =
        ZenmevelSparseLookup<AISubroutineMissionType, ZenmevelSparseLookup<AIPlanet, int>>.Create();
    static readonly ZenmevelSparseLookup<AISubroutineMissionType, int> PlanMission_TotalPriorityByMissionType =
        ZenmevelSparseLookup<AISubroutineMissionType, int>.Create();

    /// <summary>
    /// The order here sets both the bandwagon check and the order of the weighted walk. Adding a
    /// type here makes the planner consider it.
    /// </summary>
    static readonly AISubroutineMissionType[] PlanMission_MainMissionsToCheckFor = new AISubroutineMissionType[]
    {
        AISubroutineMissionType.AttackPlanet, //should outweigh other missions, but there should be one attack per target at a time; will loop one at a time until all are gone?
        AISubroutineMissionType.DefendPlanet, //want to have some on the base planet at least so the circle is complete -- compare number on a planet with the modulo
        AISubroutineMissionType.ColonizePlanet, //check colony in the planet to see if we have enough for our purposes -- sort by resources
        AISubroutineMissionType.BuildDefensiveStructure, //can we stick some defenses where our hives are, that are our plots generate?  compare count of defenses generated by our plots with maybe 2 per planet or 10 per planet
        AISubroutineMissionType.BuildSubroutineFacility, //same thing, except with the hive building modules
        AISubroutineMissionType.RecoverArtifact, //recover an artifact, if there are more than our target amount out there
        AISubroutineMissionType.BuildDysonAntagonizer, //make dyson pulse, if haven't yet
        AISubroutineMissionType.BuildDysonConverter, //make dyson converter, if haven't yet and if have a dyson pulse
        AISubroutineMissionType.BuildDysonAnnihilator, //make dyson kill if haven't yet and if have a dyson gatherer
    };
    private static readonly List<ShipType> CheckForSpawn_PossibleSpawnShipTypes = new List<ShipType>();
    private static readonly List<ForegroundUnitType> CheckForSpawn_PossibleSpawnTypes = new List<ForegroundUnitType>();
    private static readonly List<ForegroundUnitType> CheckForSpawn_PossibleMkISpawnTypes = new List<ForegroundUnitType>();
    private static readonly List<ForegroundUnitType> CheckForSpawn_PossibleMkIISpawnTypes = new List<ForegroundUnitType>();
    private static readonly List<ForegroundUnitType> CheckForSpawn_PossibleMkIIISpawnTypes = new List<ForegroundUnitType>();

    static readonly ForegroundObjectType[] DroneSpawners = new ForegroundObjectType[]
    {
        ForegroundObjectType.SubroutineMkIDroneSpawner,
        ForegroundObjectType.SubroutineMkIIDroneSpawner,
        ForegroundObjectType.SubroutineMkIIIDroneSpawner,
        ForegroundObjectType.SubroutineMkIVDroneSpawner,
    };
    static readonly ForegroundObjectType[] EquipmentModuleFactories = new ForegroundObjectType[]
    {
        ForegroundObjectType.SubroutineMkIEquipmentModuleFactory,
        ForegroundObjectType.SubroutineMkIIEquipmentModuleFactory,
        ForegroundObjectType.SubroutineMkIIIEquipmentModuleFactory,
        ForegroundObjectType.SubroutineMkIVEquipmentModuleFactory,
    };
    static readonly ForegroundObjectType[] ConstructionModuleFactories = new ForegroundObjectType[]
    {
        ForegroundObjectType.SubroutineMkIConstructionModuleFactory,
        ForegroundObjectType.SubroutineMkIIConstructionModuleFactory,
        ForegroundObjectType.SubroutineMkIIIConstructionModuleFactory,
        ForegroundObjectType.SubroutineMkIVConstructionModuleFactory,
    };

    private static readonly HybridOngoingMissionDataTable OngoingHybridMissionData = new HybridOngoingMissionDataTable();
    private static int DebugOnly_LastPercentOfTargetPlanetStrength = 0;

    /// <summary>
    /// When true, the hive population cap is a fixed 25 and the planet-based formula is ignored.
    /// </summary>
    public static readonly bool USE_TESTING_VALUES_FOR_HYBRIDS = false;
    public static Dictionary<int, List<AISubroutineMissionDescription>> InitialMissionTable = null;

    #endregion

    /// <summary>
    /// Sends the unit toward the first allied command station when it is more than 4000 away.
    /// Nothing happens if the unit has a destination, or if it is attacking and cancelling was
    /// asked for.
    /// </summary>
    static void MoveTowardsCommandStationIfApplicable( AIUnit SubroutineControlledUnit, AIUnitRollup Rollup, bool CancelOrderIfCurrentlyAttackingSomething )
    {
        if ( ( !CancelOrderIfCurrentlyAttackingSomething || SubroutineControlledUnit.ObjectToKill == null ) 
            //also, don't do it if we have a destination, just in case we were told to stand around or anything in particular like that
            && Mat.IsPointEmpty( SubroutineControlledUnit.DestinationPoint ) )
        {
            //make sure we're not on a dumb course, and not just immediately next to it either; we want to be further away than 4000
            AIUnit commandStation = null;
            if (Rollup.AlliedCommandStations != null && Rollup.AlliedCommandStations.Count > 0)
                commandStation = Rollup.AlliedCommandStations[0];

            //make sure we don't think our friends are enemies somehow; we'd get into trouble then
            if ( commandStation != null && AIPlayer.AreSameTeam(SubroutineControlledUnit.PlayerNumber, commandStation.PlayerNumber) )
            {
                if (Mat.VeryBasicWrongRange(SubroutineControlledUnit.LocationCenter, commandStation.LocationCenter) >
                     4000)
                    AITactics.Move(SubroutineControlledUnit, commandStation.LocationCenter );
            }
        }
    }

    /// <summary>
    /// Maps a maturity level and a preference from 1 to 4 onto one entry of a four-element facility
    /// array, from MkI to MkIV.
    /// </summary>
    private static ForegroundObjectType GetPreferredFacilityType( int SeekerMaturityLevel, int PreferenceOrder, ForegroundObjectType[] FacilityTypeArray )
    {
        return FacilityTypeArray[ GetPreferredFacilityTypeIndex( SeekerMaturityLevel, PreferenceOrder ) ];
    }

    /// <summary>
    /// Preference order per maturity level. Level 1 goes MkI, MkII, MkIII, MkIV. Level 2 goes MkII,
    /// MkIII, MkIV, MkI. Level 3 goes MkIII, MkIV, MkII, MkI. Levels 4 and 5 go MkIV, MkIII, MkII,
    /// MkI. Any other level or order gives index 0.
    /// </summary>
    private static int GetPreferredFacilityTypeIndex( int SeekerMaturityLevel, int PreferenceOrder )
    {
        //first preference is the facility of our own level, then the others in turn
        switch ( SeekerMaturityLevel )
        {
            case 1:
                //work upwards from MkI
                if ( PreferenceOrder >= 1 && PreferenceOrder <= 4 )
                    return PreferenceOrder - 1;
                return 0;
            case 2:
                //MkII, then upwards, then MkI last
                if ( PreferenceOrder >= 1 && PreferenceOrder <= 3 )
                    return PreferenceOrder;
                return 0;
            case 3:
                //MkIII, then MkIV, then downwards
                switch ( PreferenceOrder )
                {
                    case 1: return 2;
                    case 2: return 3;
                    case 3: return 1;
                    default: return 0;
                }
            case 4:
            case 5:
                //work downwards from MkIV
                if ( PreferenceOrder >= 1 && PreferenceOrder <= 3 )
                    return 4 - PreferenceOrder;
                return 0;
        }
        return 0;
    }
    
    #region Executing / Planning Missions

    
    
    /// <summary>
    /// This runs on the AI thread for one subroutine unit. It makes sure a mission list exists,
    /// plans a mission when the list is empty, and then drives the missions from the head.
    /// </summary>
    public static void PlanAndExecuteMissions(AIUnit SubroutineControlledUnit)
    {
        if ( SubroutineControlledUnit.CurrentPlanet == null )
            return;
        
        //variable setup
        AIUnitRollup Rollup = SubroutineControlledUnit.CurrentPlanet.TeamUnits[(int)planetUnitRollupIndex.ForAI];
        if ( Rollup == null )
            return; //eh?

        if ( SubroutineControlledUnit.SubroutineMissions == null )
            SubroutineControlledUnit.SubroutineMissions = new List<AISubroutineMissionDescription>();

        //First: see if the unit doesn't have a current mission...if not, give it one suited to its personality
        if ( SubroutineControlledUnit.SubroutineMissions.Count <= 0 )
        {
            // The planned mission is acted on in this same call, because the list is checked again
            // just below.
            PlanNewMission( SubroutineControlledUnit, Rollup );
        }

        //ok, now, let's see if we have missions
        if ( SubroutineControlledUnit.SubroutineMissions.Count > 0 )
        {
            GameCommand gc;
            //iterate outward, acting on the missions as we go.
            //Simulatenously, if any are completed, delete them
            for ( int i = 0; i < SubroutineControlledUnit.SubroutineMissions.Count; i++ )
            {
                AISubroutineMissionDescription mission = SubroutineControlledUnit.SubroutineMissions[ i ];

                //first, do we see a mission completion?
                //if so delete this item (but do NOT advance i), and then continue on this loop 
                if ( CheckForMissionCompletion( SubroutineControlledUnit, mission ) )
                {
                    // This always removes the head of the list. The loop only gets past the head
                    // by removing it, and it breaks on the first mission that is still active, so
                    // the mission at index i is always the head here.
                    SubroutineControlledUnit.SubroutineMissions.RemoveAt( 0 ); //only remove it locally and from-now
                    // Stepping i back means the next pass reads index 0 again, which now holds the
                    // following mission.
                    i--;

                    // The removal is applied locally at once and also sent as an AI command, so
                    // other machines drop the same first mission.
                    gc = GameCommand.Create( GameCommandType.RemoveFirstAISubroutineMission, true ); //but sync it in async for everyone else
                    gc.Fill( SubroutineControlledUnit.FGObjectNumber );
                    SubroutineControlledUnit.LastAICommand = gc.AICommand;
                    AILoop.Instance.RequestCommand( gc );

                    continue;
                }

                //if not, let's issue the command for this next mission
                if ( IssueAnyCommandsNecessaryToFurtherMission( SubroutineControlledUnit, mission, Rollup ) )
                {
                    //if we've issued a command that we deem to be the conclusion of the mission, mark it so that the next mission will be the one to act!
                    SubroutineControlledUnit.SubroutineMissions.RemoveAt( 0 ); //only remove it locally and from-now
                    i--;

                    gc = GameCommand.Create( GameCommandType.RemoveFirstAISubroutineMission, true ); //but sync it in async for everyone else
                    gc.Fill( SubroutineControlledUnit.FGObjectNumber );
                    SubroutineControlledUnit.LastAICommand = gc.AICommand;
                    AILoop.Instance.RequestCommand( gc );

                    continue;
                }

                //otherwise, we don't want that lower-priority mission to act yet, so we leave it in place
                break;
            }
            //and now we continue...
        }
    }

    /// <summary>
    /// Returns true when a mission should be dropped, whether because it is done or because it can
    /// no longer go on.
    /// </summary>
    private static bool CheckForMissionCompletion(AIUnit SubroutineControlledUnit, AISubroutineMissionDescription Mission)
    {
        AISubroutineTypeData typeData = AISubroutineTypeData.Dictionary[(int)SubroutineControlledUnit.SubroutineType];
        List<Pair<AIPlot, int>> EnabledPlots = AILoop.Instance.players[SubroutineControlledUnit.PlayerNumber].EnabledPlots;

        switch (Mission.MissionType)
        {
            case AISubroutineMissionType.ReplenishDrones:
                if ( SubroutineControlledUnit.NumberOfCoordinatedShips < typeData.MaximumCoordinatedDrones )
                    return false;
                return true;
            case AISubroutineMissionType.RefitModules:
                int slotsInNeedOfRefit = GetNumberOfModuleSlotsInNeedOfRefit(SubroutineControlledUnit, typeData, EnabledPlots);
                if ( slotsInNeedOfRefit > 0 )
                {
                    return false;
                }
                return true;
            case AISubroutineMissionType.AttackPlanet:
                AIPlanet targetAttackPlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );
                if ( targetAttackPlanet == null )
                    return true; //if we don't know where it is, then sure the mission is over
                // A negative controlling player means nobody owns the planet.
                if (targetAttackPlanet.ControllingPlayer < 0)
                    return true; //unowned means the attack is over
                if ( AIPlayer.AreSameTeam( SubroutineControlledUnit.PlayerNumber, targetAttackPlanet.ControllingPlayer ) )
                    return true; //we own it now!
                // The integer test health*5 < max*4 means below 80 percent without any division.
                // Example: max 1000 aborts at 799 but not at 800.
                if ( SubroutineControlledUnit.GetHealth(true) * 5 < SubroutineControlledUnit.UnitData.MaxHealth * 4 )
                    return true; //abort if health falls below 80%
                // This applies only to units with more than four module slots. An empty
                // UtilityModulePt2 slot ends the attack.
                if ( SubroutineControlledUnit.ModuleTypes != null && SubroutineControlledUnit.ModuleTypes.Length > 4 && SubroutineControlledUnit.ModuleTypes[(int) ShipAttachmentPointType.UtilityModulePt2] == ForegroundObjectType.None )
                    return true; //abort if mkiii constructor has been lost!
                return false;
            case AISubroutineMissionType.DefendPlanet:
            case AISubroutineMissionType.BuildSubroutineFacility:
            case AISubroutineMissionType.BuildDefensiveStructure:
                AIPlanet targetDefendPlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );
                if ( targetDefendPlanet == null )
                    return true; //if we don't know where it is, then sure the mission is over
                if (targetDefendPlanet.ControllingPlayer < 0)
                    return true;//unowned means the mission is over
                if ( !AIPlayer.AreSameTeam( SubroutineControlledUnit.PlayerNumber, targetDefendPlanet.ControllingPlayer ) )
                    return true; //they took it back!
                if ( SubroutineControlledUnit.GetHealth(true) * 5 < SubroutineControlledUnit.UnitData.MaxHealth * 4 )
                    return true; //abort if health falls below 80%
                return false;
            case AISubroutineMissionType.ColonizePlanet:
                AIPlanet targetColonizePlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );
                if (targetColonizePlanet == null)
                    return true; //if we don't know where it is, then sure the mission is over
                if ( AIPlayer.AreSameTeam( SubroutineControlledUnit.PlayerNumber, targetColonizePlanet.ControllingPlayer ) )
                    return true; //we got it
                return false;
            case AISubroutineMissionType.RecoverArtifact:
                if ( SubroutineControlledUnit.SubroutineType == AISubroutineType.SuperHybridInvestigatorWithArtifact )
                    return true; //we got the artifact
                return false;
            case AISubroutineMissionType.BuildDysonAntagonizer:
                if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonAntagonizer ) > 0 )
                {
                    //alright already, geesh
                    return true;
                }
                return false;
            case AISubroutineMissionType.BuildDysonConverter:
                if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonConverter ) > 0 )
                {
                    //alright already, geesh
                    return true;
                }
                // A converter mission cannot go on without an antagonizer somewhere in the galaxy,
                // so losing it ends the mission.
                if (AILoop.Instance.GetGalaxyWideCountOfSpecialType(ForegroundObjectType.DysonAntagonizer) <= 0)
                {
                    //shit went wrong, so we can't build a converter
                    return true;
                }
                return false;
            case AISubroutineMissionType.BuildDysonAnnihilator:
                if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonSphereGolem ) <= 0 )
                {
                    //the sphere is already gone
                    return true;
                }
                // An annihilator mission needs both the sphere and a converter to exist. If either
                // is gone, the mission ends.
                if (AILoop.Instance.GetGalaxyWideCountOfSpecialType(ForegroundObjectType.DysonConverter) <= 0)
                {
                    //shit went wrong, so we can't build an annihilator
                    return true;
                }
                return false;

        }
        // Mission types not listed here count as finished straight away, so they are dropped on
        // the next pass.
        return true; //by default mark us as done
    }
    
    /// <summary>
    /// Returns true only when the mission should be abandoned, such as an unknown planet, no route,
    /// or no facility reachable through any preference. False means keep the mission and check
    /// again later.
    /// </summary>
    private static bool IssueAnyCommandsNecessaryToFurtherMission(AIUnit SubroutineControlledUnit, AISubroutineMissionDescription Mission, AIUnitRollup Rollup)
    {
        AISubroutineTypeData typeData = AISubroutineTypeData.Dictionary[(int) SubroutineControlledUnit.SubroutineType];
        List<Pair<AIPlot, int>> EnabledPlots = AILoop.Instance.players[SubroutineControlledUnit.PlayerNumber].EnabledPlots;

        switch ( Mission.MissionType )
        {
            case AISubroutineMissionType.ReplenishDrones:
                //see if we have a suitable spawner on the same planet, as they are typically best for just mass production; if so, try to use that!
                int tryingNthPreference = 1;
                // The first preference is the spawner matching the unit's maturity level. Later
                // preferences follow the order set by GetPreferredFacilityTypeIndex.
                ForegroundObjectType idealDroneFactoryType = GetPreferredFacilityType( typeData.MaturityLevel, tryingNthPreference, DroneSpawners );
                bool nearbySpawnerAllowsForTheThing = Rollup != null &&
                     Rollup.AlliedShipTypeCounts[(int)idealDroneFactoryType] > 0;
                // These local fallbacks accept a higher-mark spawner on the current planet: first
                // MkIV, then MkIII, then MkII. A lower-mark spawner is never accepted without
                // travelling.
                if (!nearbySpawnerAllowsForTheThing)
                {
                    //failback to higher-rank spawners without moving
                    switch (idealDroneFactoryType)
                    {
                        case ForegroundObjectType.SubroutineMkIDroneSpawner:
                        case ForegroundObjectType.SubroutineMkIIDroneSpawner:
                        case ForegroundObjectType.SubroutineMkIIIDroneSpawner:
                            nearbySpawnerAllowsForTheThing = Rollup != null &&
     (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIVDroneSpawner] > 0);
                            break;
                    }
                }

                if (!nearbySpawnerAllowsForTheThing)
                {
                    //failback to higher-rank spawners without moving
                    if ( idealDroneFactoryType == ForegroundObjectType.SubroutineMkIDroneSpawner ||
                         idealDroneFactoryType == ForegroundObjectType.SubroutineMkIIDroneSpawner)
                    {
                        nearbySpawnerAllowsForTheThing = Rollup != null &&
(Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIIIDroneSpawner] > 0);
                    }
                }
                if (!nearbySpawnerAllowsForTheThing)
                {
                    //failback to higher-rank spawners without moving
                    if (idealDroneFactoryType == ForegroundObjectType.SubroutineMkIDroneSpawner)
                    {
                        nearbySpawnerAllowsForTheThing = Rollup != null &&
(Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIIDroneSpawner] > 0);
                    }
                }

                if ( nearbySpawnerAllowsForTheThing )
                {
                    //ok, so that's all well and good: move towards the center being well within range;
                    //then, after we get there, it'll go Guard instead of move, because it knows it's close! 
                    //And autofactory will kick in after that!
                    MoveTowardsCommandStationIfApplicable(SubroutineControlledUnit, Rollup, true);
                } else
                {
                    //damn, maybe go off to another planet to get it?
                    if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                        SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet )
                    {
                        //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                    }
                    else if (SubroutineControlledUnit.NextWormholePathPlanet == null )
                    {
                        //first thing we want to do is see if there are any of this reasonably nearby
                        while ( true )
                        {
                            List<AIPlanet> potentialPathSpawner =
                            AIRouting.FindShortestPathToPlanetWithAtLeastOneOfThisObjectType(
                                SubroutineControlledUnit.CurrentPlanet, idealDroneFactoryType,
                                true, true, 100);
                            if (potentialPathSpawner != null && potentialPathSpawner.Count > 0)
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  Telling replenish-drones to ride to drone spawner: possiblePathToSpawner:" + AIRouting.ConvertPathToString(potentialPathSpawner));
                                AITactics.SetWormholePath(SubroutineControlledUnit, AIRouting.ConvertPathToString(potentialPathSpawner));
                                break;
                            }
                            else if (tryingNthPreference < 4)
                            {
                                tryingNthPreference ++;
                                idealDroneFactoryType =
                                    GetPreferredFacilityType(typeData.MaturityLevel, tryingNthPreference,
                                        DroneSpawners);
                            }
                            else
                            {
                                //nothing found anywhere, so give up on this mission
                                return true;
                            }
                        }
                    } //else do nothing... we're already moving towards it at full-speed ahead!
                }
                break;

            case AISubroutineMissionType.RefitModules:
                // Starts at 1 because GetPreferredFacilityTypeIndex maps preference orders 1 to 4
                // onto the four mark levels.
                int upgradeTryingTag = 1;
                ForegroundObjectType idealFactoryUpgradeType = GetPreferredFacilityType( typeData.MaturityLevel, upgradeTryingTag, EquipmentModuleFactories );

                bool upgradeSpawnerAllowsForTheThing;
                // With 100 or more enemy units on the planet, or after being angered in the last
                // 30 AI seconds, refitting is not tried here and the unit goes looking elsewhere.
                if ( Rollup.EnemyUnits.Count >= 100 )
                    upgradeSpawnerAllowsForTheThing = false;
                else if ( AILoop.Instance.GameSecond - SubroutineControlledUnit.LastAngeredGameSecond < 30 )
                    upgradeSpawnerAllowsForTheThing = false; //recently chased by troops that we couldn't handle, so abort for now as we're not near the center
                else
                {
                    //nearby equipment factories allow for this
                    upgradeSpawnerAllowsForTheThing = Rollup != null && Rollup.AlliedShipTypeCounts[(int) idealFactoryUpgradeType] > 0;
                    if (!upgradeSpawnerAllowsForTheThing)
                    {
                        //failback to higher-rank starbases without moving
                        switch (idealFactoryUpgradeType)
                        {
                            case ForegroundObjectType.SubroutineMkIEquipmentModuleFactory:
                            case ForegroundObjectType.SubroutineMkIIEquipmentModuleFactory:
                            case ForegroundObjectType.SubroutineMkIIIEquipmentModuleFactory:
                                upgradeSpawnerAllowsForTheThing = Rollup != null &&
     (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIVEquipmentModuleFactory] > 0);
                                break;
                        }
                    }

                    if (!upgradeSpawnerAllowsForTheThing)
                    {
                        //failback to higher-rank starbases without moving
                        if (idealFactoryUpgradeType == ForegroundObjectType.SubroutineMkIEquipmentModuleFactory ||
                            idealFactoryUpgradeType == ForegroundObjectType.SubroutineMkIIEquipmentModuleFactory)
                        {
                            upgradeSpawnerAllowsForTheThing = Rollup != null &&
    (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIIIEquipmentModuleFactory] > 0);
                        }
                    }
                    if (!upgradeSpawnerAllowsForTheThing)
                    {
                        //failback to higher-rank starbases without moving
                        if (idealFactoryUpgradeType == ForegroundObjectType.SubroutineMkIEquipmentModuleFactory)
                        {
                            upgradeSpawnerAllowsForTheThing = Rollup != null &&
    (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIIEquipmentModuleFactory] > 0);
                        }
                    }
                }

                if ( upgradeSpawnerAllowsForTheThing )
                {
                    //ok, now, let's Replace as many upgradable modules as we can !

                    for ( int moduleSlot = 0; moduleSlot < SubroutineControlledUnit.UnitData.Immutable.ShipAttachmentPoints.Length; moduleSlot ++ )
                    {
                        ForegroundObjectType currentModuleType = SubroutineControlledUnit.ModuleTypes[ moduleSlot ];
                        ForegroundUnitType existingModuleUnitType;
                        if ( DatabaseContent.UnitTypes[ (int) currentModuleType ] != null )
                        {
                            existingModuleUnitType = DatabaseContent.UnitTypes[ (int) currentModuleType ];
                            // Slots whose module is already at or above the unit's maturity level
                            // are skipped. Slots whose type has no database entry get treated as
                            // empty and stay candidates.
                            if ( existingModuleUnitType.Immutable.ModuleTechLevel >= typeData.MaturityLevel )
                                continue; //don't bother doing anything, we already are same-level or higher
                        }
                        else
                            existingModuleUnitType = null;

                        ShipAttachmentPoint point = SubroutineControlledUnit.UnitData.Immutable.ShipAttachmentPoints[ moduleSlot ];
                        // The argument order here differs from the construction branch, which
                        // passes 0 and the maturity level the other way round.
                        ForegroundObjectType desiredModule = typeData.GetModuleToBuild( point.AllowedObjectTypes, EnabledPlots, typeData.MaturityLevel, 0 ); //if we need to level up, we obviously don't need Attack Drone Bays
                        if ( desiredModule != ForegroundObjectType.None &&
                             desiredModule != currentModuleType )
                        {
                            // One replace command goes out per slot that needs it. The mission
                            // itself is finished by CheckForMissionCompletion once no slot needs a
                            // refit.
                            GameCommand gc = GameCommand.Create( GameCommandType.AIReplaceModule, true );
                            gc.Fill(
                               -1,//ai-driven commands can have this because they use the AICommand concept
                               SubroutineControlledUnit.FGObjectNumber, //object number
                               moduleSlot, //where to put it
                               (int) currentModuleType, //previous type of module it had there
                               (int) desiredModule ); //and what we want to swap it to
                            AILoop.Instance.RequestCommand( gc );
                        }

                    }
                    
                }
                else
                {
                    //damn, maybe go off to another planet to get it?
                    if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                        SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                    {
                        //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                    }
                    else if (SubroutineControlledUnit.NextWormholePathPlanet == null)
                    {
                        //first thing we want to do is see if there are any of this reasonably nearby
                        while (true)
                        {
                            List<AIPlanet> potentialPathFactory =
                                AIRouting.FindShortestPathToPlanetWithAtLeastOneOfThisObjectType(
                                    SubroutineControlledUnit.CurrentPlanet, idealFactoryUpgradeType,
                                    true, true, 100);
                            if (potentialPathFactory != null && potentialPathFactory.Count > 0)
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  wormholing to upgrade-modules facility: possiblePathToFactory:" + AIRouting.ConvertPathToString(potentialPathFactory));
                                AITactics.SetWormholePath(SubroutineControlledUnit, AIRouting.ConvertPathToString(potentialPathFactory));
                                break;
                            }
                            else if (upgradeTryingTag < 4)
                            {
                                upgradeTryingTag++;
                                idealFactoryUpgradeType =
                                    GetPreferredFacilityType(typeData.MaturityLevel, upgradeTryingTag,
                                        EquipmentModuleFactories);
                            }
                            else
                            {
                                //nothing found anywhere, so give up on this mission
                                return true;
                            }
                        }
                    } //else do nothing... we're already moving towards it at full-speed ahead!

                }
                break;

            case AISubroutineMissionType.AttackPlanet:
                AIPlanet targetAttackPlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );

                HybridOngoingMissionDataTableEntry missionData = null;
                // The data table is rebuilt by BuildCurrentOngoingMissionData. A target with no
                // attacker entry leaves missionData null, and then no group orders are given.
                if ( OngoingHybridMissionData.GetHasDataFor( Mission.MissionLocationPlanetNumber ))
                    missionData = OngoingHybridMissionData.GetDataFor( Mission.MissionLocationPlanetNumber );
                
                if ( targetAttackPlanet == null )
                    return true; //if we don't know where it is, then sure the mission is over
                if ( SubroutineControlledUnit.CurrentPlanet == targetAttackPlanet ) //if already there
                {
                    //go for any resources, starport flags, command stations, whatever else can be found

                    AIUnit priorityTarget = null;
                    //first priority: Command station
                    foreach ( AIUnit enemyCommandStation in Rollup.AllCommandStations )
                    {
                        if ( enemyCommandStation.Type == ForegroundObjectType.OrbitalCommandStationHome &&
                             !AIPlayer.AreSameTeam( SubroutineControlledUnit.PlayerNumber,
                                 enemyCommandStation.PlayerNumber ) )
                            priorityTarget = enemyCommandStation;
                    }

                    //second priority: Irreplaceables, if allowed
                    if ( priorityTarget == null && !SubroutineControlledUnit.UnitData.Player.AITypeData.DoesNotTargetNonGameWinningIrreplaceables )
                    {
                        foreach ( AIUnit irreplaceable in Rollup.EnemyToAIIrreplaceables )
                        {
                            if ( irreplaceable.Type == ForegroundObjectType.AdvancedFactory ||
                                 irreplaceable.Type == ForegroundObjectType.AdvancedStarshipConstructor )
                                priorityTarget = irreplaceable;
                        }
                    }

                    //third priority: Command stations!
                    if ( priorityTarget == null )
                    {
                        foreach ( AIUnit enemyCommandStation in Rollup.AllCommandStations )
                        {
                            if ( enemyCommandStation.UnitData.Immutable.ShipType ==
                                 ShipType.Command_Station &&
                                 !AIPlayer.AreSameTeam( SubroutineControlledUnit.PlayerNumber,
                                     enemyCommandStation.PlayerNumber ) )
                                priorityTarget = enemyCommandStation;
                        }
                    }

                    //and get on it!
                    //Essentially we're putting a higher priority on attacking irreplaceable buildings, and only if those fail then against anything else!
                    if (priorityTarget != null && missionData != null && !missionData.AlreadyGaveTargetingOrderThisIteration )
                    {
                        if ( AITactics.Attack(missionData.UnitsWithAttackMissionOnTargetPlanet, priorityTarget.FGObjectNumber) )
                            missionData.AlreadyGaveTargetingOrderThisIteration = true;
                    }

                    //done here
                    break;
                }
                else if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                        SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                {
                    //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                }
                else if (SubroutineControlledUnit.NextWormholePathPlanet == null  && SubroutineControlledUnit.CurrentPlanet != null)
                {
                    AIPlanet.AIPlanetWormhole wormhole = null;
                    foreach ( AIPlanet.AIPlanetWormhole wh in SubroutineControlledUnit.CurrentPlanet.Wormholes )
                    {
                        if ( wh != null && wh.LinkedPlanet == targetAttackPlanet )
                        {
                            wormhole = wh;
                            break;
                        }
                    }
                    if ( wormhole == null )
                    {
                        List<AIPlanet> possiblePathAutoCalculated =
                            AIRouting.FindShortestPathBetweenPlanets( SubroutineControlledUnit.CurrentPlanet,
                                targetAttackPlanet, false, true, true );
                        // No route means the attack is abandoned.
                        if ( possiblePathAutoCalculated.Count <= 0 )
                        {
                            return true;
                        }

                        //otherwise on at least the Nth iteration approach this! strip off the last planet, since we want to be only AT the target -- but only do it if that leaves more than just the current!
                        possiblePathAutoCalculated.RemoveAt(possiblePathAutoCalculated.Count - 1);
                        if (possiblePathAutoCalculated.Count > 0)
                            AITactics.SetWormholePath(SubroutineControlledUnit,
                                AIRouting.ConvertPathToString(possiblePathAutoCalculated));
                    }
                    else if ( missionData != null )
                    {
                        //wormhole is adjacent!
                        //so, if we have more nearby units coming... wait for them.
                        //but first...see if we can clear the way!
                        int smallGroupCount = (missionData.UnitsWithAttackMission.Count >> 3);
                        if ( missionData.UnitsWithAttackMissionOnDistantPlanet.Count > smallGroupCount )
                        {
                            //so ok, things are pretty bad: move to the center of the hub
                            MoveTowardsCommandStationIfApplicable( SubroutineControlledUnit, Rollup, true );
                        }
                        else
                        {
                            bool holdUp = false;
                            FInt theirStrength = Mat.Zero;
                            FInt ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget = Mat.Zero;
                            FInt ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget = Mat.Zero;
                            FInt ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget = Mat.Zero;
                            FInt alliedStrengthOnTheTargetPlanet = Mat.Zero;
                            AIUnitRollup planetRollup = SubroutineControlledUnit.CurrentPlanet.TeamUnits[(int)planetUnitRollupIndex.ForAI];

                            // Drones are counted only when they are coordinated by a guarded
                            // object whose owner is one of the attackers on a planet next to the
                            // target.
                            for ( int i = 0; i < planetRollup.AlliedUnits.Count; i ++ )
                            {
                                AIUnit alliedUnit = planetRollup.AlliedUnits[ i ];
                                if ( !alliedUnit.BeingCoordinatedByGuardedObject )
                                    continue;
                                if ( alliedUnit.GuardingUnit == null )
                                    continue;
                                //see if we're in the list on the next planet...if so, then count us
                                bool foundGood = false;
                                for ( int j = 0; j < missionData.UnitsWithAttackMissionOnAdjacentPlanet.Count; j ++ )
                                {
                                    if ( missionData.UnitsWithAttackMissionOnAdjacentPlanet[ j ].FGObjectNumber ==
                                         alliedUnit.GuardingUnitNumber )
                                    {
                                        foundGood = true;
                                        break;
                                    }
                                }
                                if ( !foundGood )
                                    continue;
                                ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget += alliedUnit.GetCurrentStrength();
                            }

                            //try to see if any other ones of our units are on an adjacent planet
                            for ( int i = 0; i < missionData.UnitsWithAttackMissionOnAdjacentPlanet.Count; i ++ )
                            {
                                AIUnit enemyUnit = missionData.UnitsWithAttackMissionOnAdjacentPlanet[i];
                                ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget += enemyUnit.GetCurrentStrength();
                                // Module strength comes from the unit type of each filled slot and
                                // is added on top of the hull strength.
                                if ( enemyUnit.ModuleTypes != null && enemyUnit.UnitData.Player != null )
                                    for ( int j = 0; j < enemyUnit.ModuleTypes.Length; j++ )
                                    {
                                        ForegroundObjectType purchasedModuleOpt = enemyUnit.ModuleTypes[j];
                                        if ( purchasedModuleOpt != ForegroundObjectType.None )
                                        {
                                            ForegroundUnitType moduleUnitType = enemyUnit.UnitData.Player.UnitTypes[(int) purchasedModuleOpt];
                                            ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget += moduleUnitType.Strength;
                                        }
                                    }
                            }

                            alliedStrengthOnTheTargetPlanet = targetAttackPlanet.GetAILocalStrength();

                            //now, see how tough they are to beat
                            FInt ourStrength;
                            theirStrength = targetAttackPlanet.GetHumanLocalAndNearbyMobileStrength();
                            ourStrength = ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget + ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget + ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget + alliedStrengthOnTheTargetPlanet;
                            //want lbs on both sides
                            //take out for difficulty - if setting is really hard, we want to spend that point the planet is gonna use
                            theirStrength /= AITactics.GetOverallAIEagernessToAttackMultiplier(null);

                            //ye also have to time your clicking
                            if (ourStrength < (theirStrength << 1) ) //if our strength is not at least 200%
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                {
                                    // Only for the log. The message is written only when the
                                    // percentage rises above the highest value seen so far, which
                                    // keeps repeats out. This static value is shared by all
                                    // targets.
                                    int percentOverlap = (int) ((ourStrength*100)/theirStrength);
                                    if ( percentOverlap > DebugOnly_LastPercentOfTargetPlanetStrength )
                                    {
                                        DebugOnly_LastPercentOfTargetPlanetStrength = percentOverlap;
                                        Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt",
                                            true, true,
                                            Configuration.ToTimespanString(AILoop.Instance.GameSecond) +
                                            "\tAttack Hybrids (count:" + missionData.UnitsWithAttackMissionOnAdjacentPlanet.Count + ")  on (at least) " +
                                            SubroutineControlledUnit.CurrentPlanet.Name +
                                            " holding back from attacking " + targetAttackPlanet.Name +
                                            " because 200 > our current percent of target planet strength (" +
                                            percentOverlap + ") " +
                                            " ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget:" +
                                            ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget.ReadableString +
                                            " ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget:" +
                                            ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget.ReadableString +
                                            " ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget:" +
                                            ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget.ReadableString +
                                            " alliedStrengthOnTheTargetPlanet:" +
                                            alliedStrengthOnTheTargetPlanet.ReadableString +
                                            " theirStrength:" + theirStrength.ReadableString);
                                    }
                                }
                                holdUp = true;
                            }

                            if (!holdUp)
                            {
                                //alright, so do a full one and have them all go think about it
                                bool alreadyClustered = Mat.VeryBasicWrongRange(SubroutineControlledUnit.LocationCenter, wormhole.LocationCenter) <= 5000;
                                //for the cluster battlegroup, though, only tell them off to regroup if they're not already on their way there
                                if ( !alreadyClustered )
                                {
                                    // A move is reissued only when the unit has no destination or
                                    // is heading somewhere more than 5000 from the wormhole, so
                                    // repeated orders do not reset its path.
                                    if (Mat.IsPointEmpty(SubroutineControlledUnit.DestinationPoint) ||
                                        Mat.VeryBasicWrongRange(SubroutineControlledUnit.DestinationPoint,
                                            wormhole.LocationCenter) > 5000)
                                        AITactics.Move(SubroutineControlledUnit, wormhole.LocationCenter);
                                    
                                }
                                else
                                {
                                    //if they're all there, then proceed! Just make sure that we haven't already given it, because it can do that movements typically do of resetting pathfinding
                                    if (missionData.UnitsWithAttackMissionNotAtWormholeOnAdjacentPlanet.Count <= 0)
                                    {
                                        if ( !missionData.AlreadyGaveWormholeTraversalOrderThisIteration )
                                        {
                                            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                                Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt",
                                                true, true,
                                                 Configuration.ToTimespanString(AILoop.Instance.GameSecond) +
                                                 "\tAttack Hybrids (count:" + missionData.UnitsWithAttackMissionOnAdjacentPlanet.Count + ")  on (at least) " +
                                                 SubroutineControlledUnit.CurrentPlanet.Name + " charging " +
                                                 targetAttackPlanet.Name + " ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget:" + ourStrikeforceMainHullsStrengthOnPlanetsAdjacentToTheTarget.ReadableString + " ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget:" + ourStrikeforceModulesStrengthOnPlanetsAdjacentToTheTarget.ReadableString + " ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget:" + ourStrikeforceDronesStrengthOnPlanetsAdjacentToTheTarget.ReadableString + " alliedStrengthOnTheTargetPlanet:" + alliedStrengthOnTheTargetPlanet.ReadableString + " theirStrength:" + theirStrength.ReadableString);
                                            if (AITactics.SetWormholePath(missionData.UnitsWithAttackMissionAtWormholeOnAdjacentPlanet,
                                                Mission.MissionLocationPlanetNumber.ToString()))
                                                missionData.AlreadyGaveWormholeTraversalOrderThisIteration = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                break;
            case AISubroutineMissionType.DefendPlanet:
            case AISubroutineMissionType.RecoverArtifact:
            case AISubroutineMissionType.BuildDysonConverter:
            case AISubroutineMissionType.BuildDysonAnnihilator:
                AIPlanet targetDefendPlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );
                if (targetDefendPlanet == null)
                    return true; //if we don't know where it is, then sure the mission is over
                if (SubroutineControlledUnit.CurrentPlanet == targetDefendPlanet)
                {
                    //ok defend, aka move towards the center!
                    MoveTowardsCommandStationIfApplicable(SubroutineControlledUnit, Rollup, true);
                }
                else if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                    SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                { 
                    //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                }
                else if (SubroutineControlledUnit.NextWormholePathPlanet == null )
                {
                    List<AIPlanet> possiblePath =
                        AIRouting.FindShortestPathBetweenPlanets( SubroutineControlledUnit.CurrentPlanet,
                            targetDefendPlanet, false, true, false );
                    if ( possiblePath.Count <= 0 )
                    {
                        return true;
                    }
                    else
                        AITactics.SetWormholePath( SubroutineControlledUnit, AIRouting.ConvertPathToString( possiblePath ) );
                } else
                { //do nothing, we're already moving towards it at full-speed ahead!
                }
                break;
            case AISubroutineMissionType.BuildSubroutineFacility:
            case AISubroutineMissionType.BuildDefensiveStructure:
            case AISubroutineMissionType.BuildDysonAntagonizer:
                //first see if we should replace a construction module, or go to another planet
                if ( SubroutineControlledUnit.ModuleTypes[ (int) SubroutineControlledUnit.UnitData.Immutable.ShipAttachmentPointIndexOfConstructionModuleBay ] ==
                     ForegroundObjectType.None )
                {
                    int constructionUpgradeTryingtag = 1;
                    ForegroundObjectType idealConstructionFactoryUpgradeType = GetPreferredFacilityType( typeData.MaturityLevel, constructionUpgradeTryingtag, ConstructionModuleFactories );

                    bool constructionSpawnerAllowsForTheThing;
                    if ( Rollup.EnemyUnits.Count >= 100 )
                        constructionSpawnerAllowsForTheThing = false;
                    else
                    {
                        //nearby construction factories allow for this
                        constructionSpawnerAllowsForTheThing = Rollup != null && Rollup.AlliedShipTypeCounts[(int) idealConstructionFactoryUpgradeType] > 0;
                        if (!constructionSpawnerAllowsForTheThing)
                        {
                            //failback to higher-rank starbases without moving
                            switch (idealConstructionFactoryUpgradeType)
                            {
                                case ForegroundObjectType.SubroutineMkIConstructionModuleFactory:
                                case ForegroundObjectType.SubroutineMkIIConstructionModuleFactory:
                                case ForegroundObjectType.SubroutineMkIIIConstructionModuleFactory:
                                    constructionSpawnerAllowsForTheThing = Rollup != null &&
         (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIVConstructionModuleFactory] > 0);
                                    break;
                            }
                        }

                        if (!constructionSpawnerAllowsForTheThing)
                        {
                            //failback to higher-rank starbases without moving
                            if (idealConstructionFactoryUpgradeType ==
                                ForegroundObjectType.SubroutineMkIConstructionModuleFactory ||
                                idealConstructionFactoryUpgradeType ==
                                ForegroundObjectType.SubroutineMkIIConstructionModuleFactory)
                            {
                                constructionSpawnerAllowsForTheThing = Rollup != null &&
        (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIIIConstructionModuleFactory] > 0);
                            }
                        }
                        if (!constructionSpawnerAllowsForTheThing)
                        {
                            //failback to higher-rank starbases without moving
                            if (idealConstructionFactoryUpgradeType ==
                                ForegroundObjectType.SubroutineMkIConstructionModuleFactory)
                            {
                                constructionSpawnerAllowsForTheThing = Rollup != null &&
        (Rollup.AlliedShipTypeCounts[(int)ForegroundObjectType.SubroutineMkIIConstructionModuleFactory] > 0);
                            }
                        }
                    }

                    if (constructionSpawnerAllowsForTheThing)
                    {
                        //ok, now, let's Replace as many upgradable modules as we can !

                        for (int moduleSlot = 0;
                            moduleSlot < SubroutineControlledUnit.UnitData.Immutable.ShipAttachmentPoints.Length;
                            moduleSlot++)
                        {
                            ForegroundObjectType currentModuleType = SubroutineControlledUnit.ModuleTypes[moduleSlot];
                            ForegroundUnitType existingModuleUnitType;
                            if (DatabaseContent.UnitTypes[(int) currentModuleType] != null)
                            {
                                existingModuleUnitType = DatabaseContent.UnitTypes[(int) currentModuleType];
                                if (existingModuleUnitType.Immutable.ModuleTechLevel >= typeData.MaturityLevel)
                                    continue; //don't bother doing anything, we already are same-level or higher
                            }
                            else
                                existingModuleUnitType = null;

                            ShipAttachmentPoint point =
                                SubroutineControlledUnit.UnitData.Immutable.ShipAttachmentPoints[moduleSlot];
                            // This is the reverse of the refit call. Here the maturity level goes
                            // in the fourth argument and 0 in the third.
                            ForegroundObjectType desiredModule = typeData.GetModuleToBuild(point.AllowedObjectTypes,
                                EnabledPlots, 0,
                                typeData.MaturityLevel); //if we need to level up, we obviously don't need Attack Drone Bays
                            if (desiredModule != ForegroundObjectType.None &&
                                desiredModule != currentModuleType)
                            {
                                GameCommand gc = GameCommand.Create(GameCommandType.AIReplaceModule, true);
                                gc.Fill(
                                    -1, //ai-driven commands can have this because they use the AICommand concept
                                    SubroutineControlledUnit.FGObjectNumber, //object number
                                    moduleSlot, //where to put it
                                    (int) currentModuleType, //previous type of module it had there
                                    (int) desiredModule); //and what we want to swap it to
                                AILoop.Instance.RequestCommand(gc);
                            }
                        }
                        // This breaks out of the switch and returns false, so the mission stays
                        // and the unit travels once the new module is in place.
                        break; //and head on down the planet to as near where we need to go as possible
                    }
                    else
                    {
                        //damn, maybe go off to another planet to get it?
                        if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                            SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                        {
                            //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                        }
                        else if (SubroutineControlledUnit.NextWormholePathPlanet == null)
                        {
                            //first thing we want to do is see if there are any of this reasonably nearby
                            while (true)
                            {
                                AIPlanet currentPlanet = SubroutineControlledUnit.CurrentPlanet;
                                List<AIPlanet> potentialPathFactory =
                                    AIRouting.FindShortestPathToPlanetWithAtLeastOneOfThisObjectType(
                                        currentPlanet, idealConstructionFactoryUpgradeType,
                                        true, true, 100);
                                if (potentialPathFactory != null && potentialPathFactory.Count > 0)
                                {
                                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                        Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  wormholing to upgrade-modules facility: possiblePathToFactory:" + AIRouting.ConvertPathToString(potentialPathFactory));
                                    AITactics.SetWormholePath(SubroutineControlledUnit, AIRouting.ConvertPathToString(potentialPathFactory));
                                    break;
                                }
                                else if (constructionUpgradeTryingtag < 4)
                                {
                                    constructionUpgradeTryingtag++;
                                    idealConstructionFactoryUpgradeType =
                                        GetPreferredFacilityType(typeData.MaturityLevel, constructionUpgradeTryingtag,
                                            ConstructionModuleFactories);
                                }
                                else
                                {
                                    //nothing found anywhere, so give up on this mission
                                    return true;
                                }
                            }
                        } //else do nothing... we're already moving towards it at full-speed ahead!

                    }
                }
                else
                {
                    AIPlanet targetBuildingPlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );
                    if (targetBuildingPlanet == null)
                        return true; //if we don't know where it is, then sure the mission is over

                    if (SubroutineControlledUnit.CurrentPlanet == targetBuildingPlanet)
                    {
                        //move towards the center, where the construction module will deploy
                        MoveTowardsCommandStationIfApplicable(SubroutineControlledUnit, Rollup, true);
                    }
                    else if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                        SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                    {
                        //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                    }
                    else if (SubroutineControlledUnit.NextWormholePathPlanet == null)
                    {
                        List<AIPlanet> possiblePath =
                            AIRouting.FindShortestPathBetweenPlanets(SubroutineControlledUnit.CurrentPlanet,
                                targetBuildingPlanet, false, true, false);
                        if (possiblePath.Count <= 0)
                        {
                            return true;
                        }
                        else
                            AITactics.SetWormholePath(SubroutineControlledUnit,
                                AIRouting.ConvertPathToString(possiblePath));
                    }
                    else
                    {
                        //do nothing, we're already moving towards it at full-speed ahead!
                    }
                }
                break;
            case AISubroutineMissionType.ColonizePlanet:
                //first see if we should replace a construction module, or go to another planet
                if ( SubroutineControlledUnit.ModuleTypes[ 11 ] !=
                     ForegroundObjectType.ColonizerModule )
                {
                    // Colonizer modules can be fitted only where a FacilityConstructionModuleIV
                    // exists. There is no fallback to other types, and if no path to one is found,
                    // the mission is abandoned.
                    ForegroundObjectType colonizationFacilityModule = ForegroundObjectType.FacilityConstructionModuleIV;

                    bool colonizerFacilityExists;
                    if ( Rollup.EnemyUnits.Count >= 100 )
                        colonizerFacilityExists = false;
                    else
                    {
                        //nearby facilities allow for this
                        colonizerFacilityExists = Rollup != null &&
                                                  Rollup.AlliedShipTypeCounts[ (int)colonizationFacilityModule ] > 0;
                    }

                    if ( colonizerFacilityExists )
                    {
                        //ok, now, let's Replace it with a colonizer module

                        GameCommand gc = GameCommand.Create( GameCommandType.AIReplaceModule, true );
                        gc.Fill(
                            -1, //ai-driven commands can have this because they use the AICommand concept
                            SubroutineControlledUnit.FGObjectNumber, //object number
                            11, //constructor module is at this slot
                            (int)SubroutineControlledUnit.ModuleTypes[ 11 ], //previous type of module it had there
                            (int)ForegroundObjectType.ColonizerModule ); //and what we want to swap it to
                        AILoop.Instance.RequestCommand( gc );

                        break; //and head on down the planet to as near where we need to go as possible
                    }
                    else
                    {
                        //damn, maybe go off to another planet to get it?
                        if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                            SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                        {
                            //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                        }
                        else if (SubroutineControlledUnit.NextWormholePathPlanet == null)
                        {
                            //first thing we want to do is see if there are any of this reasonably nearby
                            AIPlanet currentPlanet = SubroutineControlledUnit.CurrentPlanet;
                            List<AIPlanet> potentialPathFactory =
                                AIRouting.FindShortestPathToPlanetWithAtLeastOneOfThisObjectType( currentPlanet,
                                    colonizationFacilityModule,
                                    true, true, 100 );
                            if ( potentialPathFactory != null && potentialPathFactory.Count > 0 )
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  wormholing to upgrade-modules facility: colonizationFacilityModule:"+colonizationFacilityModule+" possiblePathToFactory:" + AIRouting.ConvertPathToString(potentialPathFactory));
                                AITactics.SetWormholePath( SubroutineControlledUnit,
                                    AIRouting.ConvertPathToString( potentialPathFactory ) );
                                break;
                            }
                            //nothing found anywhere, so give up on this mission
                            return true;
                        } //else do nothing... we're already moving towards it at full-speed ahead!

                    }
                }
                else
                {
                    //we have the colonizer module, so let's go settle the target planet
                    AIPlanet targetPlanet = AILoop.Instance.TryGetAIPlanet( Mission.MissionLocationPlanetNumber );
                    if (targetPlanet == null)
                        return true; //if we don't know where it is, then sure the mission is over

                    if (SubroutineControlledUnit.CurrentPlanet == targetPlanet)
                    {
                        //move towards the center of the target planet
                        MoveTowardsCommandStationIfApplicable(SubroutineControlledUnit, Rollup, true);
                    }
                    else if (SubroutineControlledUnit.NextWormholePathPlanet != null &&
                        SubroutineControlledUnit.NextWormholePathPlanet != SubroutineControlledUnit.CurrentPlanet)
                    {
                        //ok, they're already headed this way, so don't waste the CPU on us here, and also don't change course partway!

                    }
                    else if (SubroutineControlledUnit.NextWormholePathPlanet == null)
                    {
                        List<AIPlanet> possiblePath = AIRouting.FindShortestPathBetweenPlanets(
                            SubroutineControlledUnit.CurrentPlanet, targetPlanet, false, true, false);
                        if (possiblePath.Count <= 0)
                        {
                            return true;
                        }
                        else
                        {
                            AITactics.SetWormholePath(SubroutineControlledUnit,
                                AIRouting.ConvertPathToString(possiblePath));
                        }
                    }
                    else
                    {
                        //do nothing, we're already moving towards it at full-speed ahead!
                    }
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// This appends at most one mission to a unit that has none. If nothing qualifies, the list
    /// stays empty and the unit plans again later.
    /// </summary>
    private static void PlanNewMission(AIUnit SubroutineControlledUnit, AIUnitRollup Rollup)
    {
        //step one: gather needs and personalities
        AISubroutineTypeData typeData = AISubroutineTypeData.Dictionary[(int) SubroutineControlledUnit.SubroutineType];
        List<Pair<AIPlot, int>> EnabledPlots = AILoop.Instance.players[ SubroutineControlledUnit.PlayerNumber ].EnabledPlots;
        // Half of the drone cap, rounded down. Example: a cap of 9 gives 4, so replenishing starts
        // below 4 drones. It stops only once the full cap is back, as checked in
        // CheckForMissionCompletion.
        int halfReplenishCount = typeData.MaximumCoordinatedDrones >> 1;
        int moduleCountInNeedOfRefit = GetNumberOfModuleSlotsInNeedOfRefit(SubroutineControlledUnit, typeData, EnabledPlots);

        //critical: if it has upgradable modules, use those ASAP
        if (moduleCountInNeedOfRefit > 0)
        {
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  taking refit modules mission");
            SubroutineControlledUnit.AppendMission(
                new AISubroutineMissionDescription(AISubroutineMissionType.RefitModules, -1, ForegroundObjectType.None ) );
        }
        //nextly: replenish swarm if running low
        else if ( SubroutineControlledUnit.NumberOfCoordinatedShips < halfReplenishCount )
        {
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  taking replenish drones mission");
            SubroutineControlledUnit.AppendMission(
                new AISubroutineMissionDescription( AISubroutineMissionType.ReplenishDrones, -1, ForegroundObjectType.None ) );
        }
        else
        {
            AISubroutineMissionType missionType;
            //OK -- get a RANDOM mission, weighted of course by local surroundings and personality

            //so, why an array of their Main Missions -- this just needs quick and easy enumeration of them: we want to make sure that adding a main mission type results in this code automatically looking for it!
            for ( int i = 0; i < PlanMission_MainMissionsToCheckFor.Length; i ++ )
            {
                // The shared lookups are static and get reused for every unit. Each entry is reset
                // on every call, so eligibility, candidate planets and totals from a previous unit
                // cannot leak into this one.
                missionType = PlanMission_MainMissionsToCheckFor[i];
                if ( !PlanMission_EligibilityByMissionType.GetHasKey( missionType ) )
                    PlanMission_EligibilityByMissionType.AddPair( missionType, false );
                PlanMission_EligibilityByMissionType.SetItemForKey(missionType, typeData.GetCanTakeMissionsOfType( missionType, EnabledPlots, Rollup.BasicTeamNumber ) );
                if ( !PlanMission_PotentialPlanetsByMissionType.GetHasKey( missionType ) )
                    PlanMission_PotentialPlanetsByMissionType.AddPair(missionType, ZenmevelSparseLookup<AIPlanet, int>.Create());
                PlanMission_PotentialPlanetsByMissionType.GetItemForKey( missionType ).Clear();

                if ( !PlanMission_TotalPriorityByMissionType.GetHasKey( missionType ) )
                    PlanMission_TotalPriorityByMissionType.AddPair( missionType, 0 );
                PlanMission_TotalPriorityByMissionType.SetItemForKey( missionType, 0 );
            }
            
            // This stays false here, so GetPriorityValueForPlanet always receives false from this
            // path.
            bool doesOpponentTeamHaveReplaceableMkIVCapacity = false;

            //now, iterate every planet in the entire universe and pile it into the category
            AIPlanet targetPlanet;
            for ( int j = 0; j < AILoop.Instance.globalPlanetsList.Count; j ++ )
            {
                targetPlanet = AILoop.Instance.globalPlanetsList[ j ];
                // Obstacle and offroad planets are never candidates for any mission type.
                if ( targetPlanet.IsObstacle || targetPlanet.IsOffroad )
                    continue; //skip that one, it's not a target we ever want to follow up on
                        // Only eligible mission types are tested against each planet. This avoids
                        // validity checks for missions the unit cannot take.
                        for ( int k = 0; k < PlanMission_MainMissionsToCheckFor.Length; k++ )
                {
                    missionType = PlanMission_MainMissionsToCheckFor[k];
                    if ( !PlanMission_EligibilityByMissionType.GetItemForKey( missionType ) )
                        continue; //nope, can't use that
                    AISubroutineMissionTypeData type = AISubroutineMissionTypeData.Lookup[(int) missionType];
                    if ( type.GetIsPlanetValidTarget( targetPlanet, Rollup.BasicTeamNumber ) )
                        PlanMission_PotentialPlanetsByMissionType.GetItemForKey( missionType ).AddPair( targetPlanet, 0 );
                }
            }

            //ok, so now we have this huge amount of data ABOOOOOT what's going on -- now, let's weight it all for our intentions here!
            int totalPriorityValueAcrossAllMissions = 0;
            ZenmevelSparseLookup<AIPlanet, int> potentialPlanets;
            ZenmevelSparseLookupPair<AIPlanet, int> potentialPlanetPair;
            HybridOngoingMissionDataTableEntry bestAttackTargetMissionDataEntry;
            // Planet numbers start at zero, so -1 is the only value that means no bandwagon
            // target.
            int bestPlanetToAttackTargetNumber = -1; //-1 because 0 is valid
            AIPlanet bestPlanetToAttack = null; //just for display
            int bestAttackPlanetGreatest = 0;
            for ( int j = 0; j < PlanMission_MainMissionsToCheckFor.Length; j ++ )
            {
                missionType = PlanMission_MainMissionsToCheckFor[j];
                if ( !PlanMission_EligibilityByMissionType.GetItemForKey( missionType ) )
                    continue; //nope, can't use that
                AISubroutineMissionTypeData type = AISubroutineMissionTypeData.Lookup[(int) missionType];
                potentialPlanets = PlanMission_PotentialPlanetsByMissionType.GetItemForKey( missionType );
                //ok, now, enumerate the PotentialPlanets and give each one the weighting and see what we can come up with
                for ( int k = 0; k < potentialPlanets.GetPairCount(); k ++ )
                {
                    potentialPlanetPair = potentialPlanets.GetPairByIndex( k );
                    // The priority is worked out fresh each time. The planet sets were cleared and
                    // refilled with zero above, so values from an earlier unit never carry over.
                    potentialPlanetPair.Value = type.GetPriorityValueForPlanet( potentialPlanetPair.Key, doesOpponentTeamHaveReplaceableMkIVCapacity );
                    //ok, so we now have the total sum for this mission type, so add it up and later sum it per type for total weight
                    PlanMission_TotalPriorityByMissionType.SetItemForKey( missionType, PlanMission_TotalPriorityByMissionType.GetItemForKey( missionType ) + potentialPlanetPair.Value );

                    totalPriorityValueAcrossAllMissions += potentialPlanetPair.Value;


                    if ( missionType == AISubroutineMissionType.AttackPlanet )
                    {
                        //but also, let's give them a tag-along bonus when there are other units already going to attack the important planet --

                        //start by checking to see if it's the most important planet from a bandwagon perspective of what we'd have to do anyway ...
                        if ( OngoingHybridMissionData.GetHasDataFor( potentialPlanetPair.Key.PlanetNumber ) )
                        {
                            bestAttackTargetMissionDataEntry = OngoingHybridMissionData.GetDataFor( potentialPlanetPair.Key.PlanetNumber );
                            if ( bestAttackTargetMissionDataEntry != null )
                            {
                                // This keeps the attack target with the most hybrids already on
                                // it. Because the comparison is strict, the first planet found
                                // wins a tie.
                                if ( bestAttackPlanetGreatest < bestAttackTargetMissionDataEntry.UnitsWithAttackMission.Count )
                                {
                                    bestAttackPlanetGreatest = bestAttackTargetMissionDataEntry.UnitsWithAttackMission.Count;
                                    bestPlanetToAttackTargetNumber = potentialPlanetPair.Key.PlanetNumber;
                                    bestPlanetToAttack = potentialPlanetPair.Key;
                                }
                            }
                        }
                    }
                } //end same-mission, different-planet setup

                //then also start by checking to see if it's the most important planet from a bandwagon perspective of what we'd have to do anyway ...
                if ( missionType == AISubroutineMissionType.AttackPlanet )
                {
                    // The bandwagon shortcut is a 50 percent coin flip. It is taken only when at
                    // least one eligible attack target already has hybrids assigned to it, and it
                    // skips the weighted pick entirely.
                    if (bestPlanetToAttackTargetNumber != -1 && AILoop.Instance.AIRandom.Next( 0, 100 ) < 50 )
                    {
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  bandwagoning onto attack mission against "+bestPlanetToAttack.Name);
                        SubroutineControlledUnit.AppendMission(new AISubroutineMissionDescription(
                            AISubroutineMissionType.AttackPlanet, bestPlanetToAttackTargetNumber, ForegroundObjectType.None ) );
                        return;
                    }
                }

            } //end of checking all planets for mission eligibility

            //ok, so we've totalled it up across everything!
            if ( totalPriorityValueAcrossAllMissions <= 0 )
                return; //if no good missions, nothing to do

            // The roll falls in 0 to total-1. Because the walk below stops when the remainder is
            // zero or less, a zero-weight planet can only be picked when everything before it adds
            // up exactly to the roll.
            int randomMissionData = AILoop.Instance.AIRandom.Next( 0, totalPriorityValueAcrossAllMissions );
            ZenmevelSparseLookup<AIPlanet, int> possibleTargetsForPlanet;
            ZenmevelSparseLookupPair<AIPlanet, int> probableTarget;
            for ( int j = 0; j < PlanMission_MainMissionsToCheckFor.Length; j++ )
            {
                missionType = PlanMission_MainMissionsToCheckFor[j];
                if ( !PlanMission_EligibilityByMissionType.GetItemForKey( missionType ) )
                    continue; //nope, can't use that
                possibleTargetsForPlanet = PlanMission_PotentialPlanetsByMissionType.GetItemForKey( missionType );
                for ( int k = 0; k < possibleTargetsForPlanet.GetPairCount(); k ++ )
                {
                    probableTarget = possibleTargetsForPlanet.GetPairByIndex( k );
                    // Weighted random pick. Each planet owns a band of width equal to its
                    // priority, walked in the same order the totals were built. Example: weights
                    // 5, 0 and 3 with a roll of 5 give 5-5=0, so the first planet is taken. A roll
                    // of 6 reaches 6-5=1, then 1-0=1, then 1-3=-2, so the third is taken.
                    randomMissionData -= probableTarget.Value;
                    if ( randomMissionData <= 0 )
                    {
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_AIThread.txt", true, true, Configuration.ToTimespanString(AILoop.Instance.GameSecond) + "\tHybrid " + SubroutineControlledUnit.SubroutineType + " (" + SubroutineControlledUnit.FGObjectNumber + ")  taking mission: "+missionType+" with related planet: "+probableTarget.Key.Name);
                        SubroutineControlledUnit.AppendMission( new AISubroutineMissionDescription( missionType, probableTarget.Key.PlanetNumber, ForegroundObjectType.None ) );
                        return; //done with this unit
                    }
                }

            }
        }
    }

    /// <summary>
    /// Counts the slots where some buildable module has a higher tech level than the one fitted.
    /// Empty or unknown slots count whenever anything buildable fits there. Each slot counts at
    /// most once.
    /// </summary>
    private static int GetNumberOfModuleSlotsInNeedOfRefit(AIUnit SubroutineControlledUnit, AISubroutineTypeData subroutineTypeData, List<Pair<AIPlot, int>> EnabledPlots)
    {
        int recommendedModuleSlotsInWhichToRefitCount = 0;
        //first iterate any lower tech modules
        for ( int i = 0; i < SubroutineControlledUnit.ModuleTypes.Length; i ++ )
        {
            ForegroundObjectType thisSlotsModule = SubroutineControlledUnit.ModuleTypes[ i ];
            ForegroundUnitType existingModuleUnitType;
            if ( DatabaseContent.UnitTypes[ (int) thisSlotsModule ] != null )
                existingModuleUnitType = DatabaseContent.UnitTypes[ (int) thisSlotsModule ];
            else
                existingModuleUnitType = null; //null is for a blank/empty module too

            ShipAttachmentPoint point = SubroutineControlledUnit.UnitData.Immutable.ShipAttachmentPoints[ i ];

            foreach ( ForegroundObjectType desiredModuleType in point.AllowedObjectTypes )
            {
                if ( !subroutineTypeData.GetCanBuildModuleOfType( desiredModuleType, EnabledPlots ) )
                    continue; //nope, not from this unit
                //let's make sure we're not replacing a construction module with a fancy module!
                if ( DatabaseContent.UnitTypes[ (int) desiredModuleType ] != null )
                {
                    ForegroundUnitType desiredModuleUnitType = DatabaseContent.UnitTypes[ (int) desiredModuleType ];
                    // Modules that need a construction module factory never count as refits, so
                    // construction bays are not swapped out for them.
                    if ( desiredModuleUnitType.Immutable.RequiresConstructionModuleFactory )
                        continue; //don't try to remove them, since we only boost with these!
                    if ( existingModuleUnitType == null || existingModuleUnitType.Immutable.ModuleTechLevel < desiredModuleUnitType.Immutable.ModuleTechLevel )
                    {
                        recommendedModuleSlotsInWhichToRefitCount ++;
                        break;
                    }
                }
            }
        }

        return recommendedModuleSlotsInWhichToRefitCount;
    }
    
    #endregion
    
    #region Misc
    
    /// <summary>
    /// The score starts at 1, so a valid planet never weighs zero. Home stations, and when the
    /// opponent cannot replace MkIV capacity also starship constructors, each add the irreplaceable
    /// value. Threatened neighbours and resource buildings add their per-item values. Example: a
    /// home planet worth 50, with 2 threatened neighbours at 10 each and 3 resource buildings at 2
    /// each, scores 1+50+20+6=77.
    /// </summary>
    public static int AssignPlanetPriority(bool DoesOpponentTeamHaveReplaceableMkIVCapacity, int PriorityValueForIrreplaceableMkIVCapacity, int PriorityValuePerIncreaseInThreatenedPlanetCount, int PriorityValuePerResourcePoint, AIPlanet Planet)
    {
        AIUnitRollup allyRollup = null;
        if ( Planet.ControllingPlayer >= 0 )
            allyRollup = Planet.TeamUnits[AIPlayer.PlayerToTeam( Planet.ControllingPlayer )];
        AIUnitRollup enemyRollup = Planet.TeamUnits[(int)planetUnitRollupIndex.ForAI];

        // An unowned planet, or an owner whose team has no rollup, falls back to the avatar rollup
        // for the counts.
        if ( allyRollup == null )
            allyRollup = enemyRollup;
        int totalPriorityValue = 1;
        //alright, so let's see if it's one of the ally home planets
        if ( allyRollup.AlliedShipTypeCounts[(int)ForegroundObjectType.OrbitalCommandStationHome] > 0 )
            totalPriorityValue += PriorityValueForIrreplaceableMkIVCapacity;
        //alright, so let's see if they have a super-factory
        if ( !DoesOpponentTeamHaveReplaceableMkIVCapacity )
        {
            if ( allyRollup.AlliedShipTypeCounts[(int) ForegroundObjectType.StarshipConstructor] > 0 )
            {
                //we want to kill all the ways their players can ever get to MkIV, so they lose when we kill their last command station! 
                totalPriorityValue += PriorityValueForIrreplaceableMkIVCapacity;
            }
        }

        
        //alright, so let's see how many friendly planets this targets
        int planetsAtRiskFromThisPlanet = 0;
        for (int i = 0; i < Planet.LinkedPlanets.Count; i++)
        {
            AIPlanet potentialRiskPlanet = Planet.LinkedPlanets[i];
            // Only neighbours on the same team as this planet are counted.
            if (!AIPlayer.AreSameTeam(Planet.ControllingPlayer, potentialRiskPlanet.ControllingPlayer))
                continue; //only count the neighbors on the same team as this planet
            bool potentialRiskStillAlliedAfterwards = false;
            // One link to another team is enough to stop this neighbour from counting.
            for (int j = 0; j < potentialRiskPlanet.LinkedPlanets.Count; j++)
            {
                AIPlanet secondRingPotentialRiskPlanet = potentialRiskPlanet.LinkedPlanets[j];
                if (!AIPlayer.AreSameTeam(potentialRiskPlanet.ControllingPlayer,
                    secondRingPotentialRiskPlanet.ControllingPlayer))
                {
                    potentialRiskStillAlliedAfterwards = true;
                    break;
                }
            }
            // A neighbour counts as at risk only when all of its own links are on its team.
            if ( !potentialRiskStillAlliedAfterwards )
                planetsAtRiskFromThisPlanet++;
        } //done checking whose around

        //adjust for the risk 
        totalPriorityValue += PriorityValuePerIncreaseInThreatenedPlanetCount * planetsAtRiskFromThisPlanet;

        //finally, budget in the stuff worth capturing
        int planetsResourcePoints = 0;
        planetsResourcePoints += allyRollup.AlliedShipTypeCounts[(int) ForegroundObjectType.Mine];
        planetsResourcePoints += allyRollup.AlliedShipTypeCounts[(int) ForegroundObjectType.EnergyProducer];
        planetsResourcePoints += allyRollup.AlliedShipTypeCounts[(int) ForegroundObjectType.ShipyardResourceRefinery];
        totalPriorityValue += PriorityValuePerResourcePoint*planetsResourcePoints;

        return totalPriorityValue;
    }

    #endregion
}
