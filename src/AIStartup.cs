/*
 * Places the starting forces on a planet during game setup, and derives the per-planet AI strength
 * and tech values that placement reads. CreateStartingUnits branches on the owner's type. For a
 * human player it finds a spot clear of wormholes and resources and lays out a fixed base at
 * offsets from that spot. For an AI player it makes sure a command station exists, fills an
 * important list and a less important list of ship types from the player's buy categories, and
 * passes both to PreGameAIBuyShipsFromList. SetAITechLevel writes AIStrengthLevelFinal,
 * AIDefensiveLevel and AIOriginalTechLevel, which the AI branch of CreateStartingUnits reads; both
 * methods draw from mapRandom in a fixed order, so adding or reordering draws changes every later
 * result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public static partial class AIStartup
{
    /// <summary>
    /// Returns without placing anything on a non-host, for a negative player number, or on an
    /// offroad planet. Every human placement goes through Game.Instance.AddFgObject with a fresh
    /// object number, and every AI placement goes through AIBuyShip or PreGameAIBuyShipsFromList.
    /// </summary>
    public static void CreateStartingUnits( int PlayerNumber, Planet Planet, MersenneTwister mapRandom, bool IsForTutorial, bool IsIntermediateTutorial )
    {
        //both the host and the clients run this!
        if (!Game.Instance.IsGameHostNonSim)
            return;
        if ( PlayerNumber < 0 )
            return;
        if (Planet.IsOffroad)
            return;
        // Reinforcement types are filled in here, before the AI branch passes its category lists
        // through PruneFGTypeListAccordingToPlanetReinforcementTypes, which filters against this
        // planet and player.
        if (Planet.PrimaryReinforcementType == ShipType.None)
            Planet.PickNewReinforcementTypes();


        Player player = Game.Instance.players[PlayerNumber];

        
        //First off, let's get the count of human players in the game, and also the max AI difficulty in the game
        int humanPlayerCount = 0;
        Player otherPlayer;
        // Starts at one, so the result is at least one. Human players' AIDifficulty values are
        // compared as well as those of AI players.
        FInt maxAIDifficulty = Mat.One;
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            otherPlayer = Game.Instance.players[i];
            if ( otherPlayer.Type == PlayerType.Player )
                humanPlayerCount++;
            if (otherPlayer.AIDifficulty > maxAIDifficulty)
                maxAIDifficulty = otherPlayer.AIDifficulty;
        }

        if (player.Type == PlayerType.Player)
        {
            ZenmevelPoint loc;
            // Discards PlanetNumber draws before choosing the spot. For example, planet 3 skips
            // three values, so the spot depends on the planet's number as well as on the seed.
            for (int i = 0; i < Planet.PlanetNumber; i++)
                mapRandom.Next();
            // Passing false selects the random-ring search, which rejects points near wormholes
            // and resources.
            loc = GetLocationForIrreplaceableThatShouldNotGoNearWormhole(Planet, false, mapRandom);

            if (player.GetStartsWithHumanHomeCommandStation())
            {
                // The defender campaign starts with an OrbitalCommandStationIII in place of the
                // home station. All later base buildings sit at fixed X/Y offsets from loc.
                if (Game.Instance.Options.Campaign.IsDefender)
                    Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), loc.X, loc.Y, Planet,
                        ForegroundObjectType.OrbitalCommandStationIII, PlayerNumber, false, false, false, false, false, true, false);
                else
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X, loc.Y, Planet,
                        ForegroundObjectType.OrbitalCommandStationHome, PlayerNumber, false, false, false, false, false, true, false );
                //if low, it has no "heavy defense" aka forcefields
                if ( Game.Instance.Options.HasHeavyDefense && (!IsForTutorial || IsIntermediateTutorial) )
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 400, loc.Y, Planet, ForegroundObjectType.PlayerHomeForceFieldGenerator, PlayerNumber, false, false, false, false, false, true, false );

                Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X, loc.Y + 400, Planet, ForegroundObjectType.EnergyCollector, PlayerNumber, false, false, false, false, false, true, false );
                Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 500, loc.Y, Planet, ForegroundObjectType.ScienceLab, PlayerNumber, false, false, false, false, false, true, false );
                Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 600, loc.Y + 400, Planet, ForegroundObjectType.EngineerDroneII, PlayerNumber, false, false, false, false, false, true, false );

                if (!Game.Instance.Options.Campaign.IsDefender)
                {
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 520, loc.Y + 400, Planet, ForegroundObjectType.EngineerDroneII, PlayerNumber, false, false, false, false, false, true, false );
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 600, loc.Y + 500, Planet, ForegroundObjectType.ArmoredScout, PlayerNumber, false, false, false, false, false, true, false );
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 520, loc.Y + 500, Planet, ForegroundObjectType.ArmoredScout, PlayerNumber, false, false, false, false, false, true, false );
                }

                // Only multi-human games outside tutorials get an extra mobile builder.
                if (humanPlayerCount > 1 && !IsForTutorial)
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 290, loc.Y + 740, Planet, ForegroundObjectType.MobileBuilder, PlayerNumber, false, false, false, false, false, true, false );


                Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X + 800, loc.Y, Planet, ForegroundObjectType.SpaceDock, PlayerNumber, false, false, false, false, false, true, false );
                if (Game.Instance.Options.Campaign.IsDefender)
                {
                    // In the defender campaign, both advanced buildings share the same offset from
                    // loc.
                    Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), loc.X + 800, loc.Y - 600, Planet, ForegroundObjectType.AdvancedFactory, PlayerNumber, false, false, false, false, false, false, false);
                    Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), loc.X + 800, loc.Y - 600, Planet, ForegroundObjectType.AdvancedStarshipConstructor, PlayerNumber, false, false, false, false, false, false, false);
                }
                else
                {

                    // A mercenary dock is added once any player's difficulty reaches 7 or more,
                    // counted from maxAIDifficulty.
                    if (maxAIDifficulty >= (FInt)7 && !IsForTutorial)
                        Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), loc.X + 800, loc.Y - 600, Planet, ForegroundObjectType.MercenarySpaceDock, PlayerNumber, false, false, false, false, false, true, false);
                }
                if (!IsForTutorial || IsIntermediateTutorial)
                    Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X + 800, loc.Y + 400, Planet, ForegroundObjectType.StarshipConstructor, PlayerNumber, false, false, false, false, false, true, false );

                if (!IsForTutorial || IsIntermediateTutorial)
                {
                    if (!IsIntermediateTutorial)
                    {
                        // The settlement count is the integer difficulty minus 5. For example,
                        // difficulty 8 gives 3 settlements, at X offsets -1200, -1000 and -800.
                        if ( maxAIDifficulty >= 6 )
                        {
                            for ( int i = maxAIDifficulty.IntValue - 5, i2 = 0; i2 < i; i2++ )
                                Game.Instance.AddFgObject( Game.Instance.GetNextFGObjectNumber(), loc.X - 1200 + 200 * i2, loc.Y + 900, Planet, ForegroundObjectType.HomeHumanSettlement, PlayerNumber, false, false, false, false, false, true, false );
                        }
                        if ( maxAIDifficulty >= 7 )
                        {
                            // Places ten cryogenic pods per difficulty step above 6. The column
                            // index i runs from 0 to 10, so each row holds 11 pods, and each new
                            // row is 120 further in Y. For example, difficulty 9 gives 30 pods in
                            // rows of 11, 11 and 8.
                            for (int count = (maxAIDifficulty.IntValue - 6) * 10, i = 0, yAdditional = 0, i2 = 0; i2 < count; i2++)
                            {
                                Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), loc.X - 1400 + 120 * i, loc.Y + 1100 + yAdditional, Planet, ForegroundObjectType.HumanCryogenicPod, PlayerNumber, false, false, false, false, false, true, false);
                                i++;
                                if (i > 10)
                                {
                                    i = 0;
                                    yAdditional += 120;
                                }
                            }
                        }
                    }

                    // Every energy capsule on the planet gets a metal harvester at its center.
                    foreach (OtherObject obj in Planet.FgEnergyCapsules)
                    {
                        Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), obj.LocationCenter.X, obj.LocationCenter.Y, Planet, ForegroundObjectType.MetalHarvester, PlayerNumber, false, false, false, false, false, false, false);
                    }
                }
            }

            ForegroundObjectType heroObjectType = player.GetStartingHeroUnitType();
            // The hero is placed at loc only when the player has a hero type and no hero ships
            // yet. This holds whether or not the home station block ran.
            if (heroObjectType != ForegroundObjectType.None && player.HumanHeroShips.Count <= 0)
            {
                Game.Instance.AddFgObject(Game.Instance.GetNextFGObjectNumber(), loc.X, loc.Y, Planet, heroObjectType, PlayerNumber, false, false, false, false, false, true, false);
            }
        }
        else if ( player.Type == PlayerType.AI )
        {
            // The subcommander type is chosen once and kept on the planet, and its type data then
            // picks the command station point.
            if (Planet.SubcommanderType == AISubcommanderType.None)
                Planet.SubcommanderType = player.AITypeData.SelectSubcommanderTypeForPlanet(Planet, mapRandom);
            AISubcommanderTypeData typeData = AISubcommanderTypeData.Lookup[(int)Planet.SubcommanderType];
            if ( Planet.OrbitalCommandStation == null )
            {
                ForegroundObjectType objectType;
                // The AI's own home planet gets its home station type, and every other planet
                // draws a normal station type from mapRandom.
                if (Planet.PlayerHomePlanet == player.Number)
                    objectType = player.AIPlayersOnly_GetHomeCommandStationType();
                else
                    objectType = player.AIPlayersOnly_GetNormalOrbitalCommandStationType(Planet, mapRandom);
                ZenmevelPoint locationToTry = typeData.GetPointToTryForCommandStation(objectType, Planet, mapRandom);
                AIBuyShip( objectType, player.Number, Planet.PlanetNumber, locationToTry, -1, AIBuyShipType.ExistedSinceStart);
            }


            //we're done if it's purely a tutorial planet
            if (IsForTutorial)
                return;

            // Positions and the parent object number of every later purchase come from the command
            // station, so nothing more is bought when no station exists.
            if (Planet.OrbitalCommandStation == null)
                return;

            Buy[] buyCategories = player.AIBuyCategoriesBase; //cache for performance
            ZenmevelPoint loc = Planet.OrbitalCommandStation.LocationCenter;

            // Both values are fractions of totalCount: the defensive share and the explosive
            // share.
            double percentPassive = player.AITypeData.StartupOnly_PercentDefensive;
            double percentExplosive = player.AITypeData.StartupOnly_PercentExplosive;

            List<ForegroundObjectType> importantShips = new List<ForegroundObjectType> ();
            List<ForegroundObjectType> lessImportantShips = new List<ForegroundObjectType> ();
            bool buyCoreAIForceField = false;
            bool buyForceField = false;
            int fortressCount = 0;
            int starfortCount = 0;
            int superCount = 0;
            double strengthMultiplier = 0;
            int warpGateCount = 1;
            bool isForCoreAI = false;

            // The AI home planet always gets both force fields and no warp gate. It also gets
            // randomly sized super, starfort and strength-multiplier values, the largest ranges
            // here.
            if (Planet.PlayerHomePlanet == PlayerNumber)
            {
                buyCoreAIForceField = true;
                buyForceField = true;
                isForCoreAI = true;
                warpGateCount = 0;
                superCount = mapRandom.Next( 2, 4 );
                starfortCount = mapRandom.Next( 1, 3 );

                strengthMultiplier = mapRandom.Next( 80, 200 );
            }
            else if ( Planet.IsCoreAIPlanet )
            {
                // A higher AIDefensiveLevel makes these random comparisons succeed more often.
                // Core planets get two warp gates.
                buyCoreAIForceField = mapRandom.Next( 0, 10 ) <= Planet.AIDefensiveLevel;
                buyForceField = mapRandom.Next( 0, 15 ) <= Planet.AIDefensiveLevel;
                warpGateCount = 2;


                isForCoreAI = true;
                superCount = mapRandom.Next( 1, 2 );
                starfortCount = mapRandom.Next( 1, 3 );

                strengthMultiplier = mapRandom.Next( 30, 70 );
            }
            else if (!Planet.GetHasAdjacentHumanHomeworld())
            {
                // Ordinary planets use wider random ranges, giving a rarer chance of force fields,
                // a small chance of one starfort and a somewhat larger chance of one fortress.
                // Planets beside a human homeworld skip this block and keep zero counts, one warp
                // gate and no force fields.
                buyCoreAIForceField = mapRandom.Next(0, 150) <= Planet.AIDefensiveLevel;
                buyForceField = mapRandom.Next(0, 100) <= Planet.AIDefensiveLevel;
                starfortCount = mapRandom.Next(1, 100) <= 4 ? 1 : 0;
                fortressCount = mapRandom.Next(1, 100) <= 12 ? 1 : 0;
            }


            // At difficulty 7 and above, every heavy count doubles. Zero counts stay zero.
            if ( player.AIDifficulty >= 7 )
            {
                fortressCount *= 2;
                starfortCount *= 2;
                superCount *= 2;
            }


            // With 800 cancelling out, totalCount equals AIStrengthLevelFinal rounded. For
            // example, a final strength of 400 gives 400 before the unit-cap scale, and the result
            // never drops below 5.
            double strengthMultiplierNormal = Planet.AIStrengthLevelFinal / 800d; //this number is actually hardly what you'd associate with "normal"
            int totalCount = (int)Math.Round( 800 * strengthMultiplierNormal );


            totalCount = ( totalCount * Game.Instance.Options.UnitCapScale.AIShipCountScale ).IntValue;
            if ( totalCount < 5 )
                totalCount = 5;

            // For example, with totalCount 400 and an explosive share of 0.25,
            // percentExplosiveCount is 100. Normal ships take whatever the two shares leave.
            int percentPassiveCount = (int)Math.Round( totalCount * percentPassive );
            int percentExplosiveCount = (int)Math.Round( totalCount * percentExplosive );


            int percentNormalCount = totalCount - percentPassiveCount - percentExplosiveCount;

            // strengthMultiplier is only nonzero on home and core planets, so ordinary planets get
            // no extra defenses here. For example, a multiplier of 120 and a normal multiplier of
            // 0.5 give 60.
            int fortressNStarfortCount = (int)Math.Round( strengthMultiplier * strengthMultiplierNormal );

            if (buyCoreAIForceField)
            {
                // Without heavy defense, the fortress is replaced by 40 extra normal ships.
                if (Game.Instance.Options.HasHeavyDefense)
                    AIBuyShip(ForegroundObjectType.AIFortressIII, PlayerNumber, Planet.PlanetNumber, loc, -1, AIBuyShipType.ExistedSinceStart);
                else
                    percentNormalCount += 40;
            }
            // On a spokes map, a hub with five or more links gets a CoreAIForceField whether or
            // not buyForceField is set. The buyForceField branch is then skipped.
            if (Game.Instance.Options.MapStyle == MapStyle.EXP1_Spokes && Planet.LinkedPlanets.Count >= 5)
                AIBuyShip(ForegroundObjectType.CoreAIForceField, PlayerNumber, Planet.PlanetNumber, loc, -1, AIBuyShipType.ExistedSinceStart);
            else
                if (buyForceField)
                {
                    // Core and home planets also get the core force field. The regular field's
                    // grade follows the planet's original tech level, and without heavy defense 30
                    // normal ships replace both.
                    if (Game.Instance.Options.HasHeavyDefense)
                    {
                        if ( isForCoreAI )
                            AIBuyShip( ForegroundObjectType.CoreAIForceField, PlayerNumber, Planet.PlanetNumber, loc, -1, AIBuyShipType.ExistedSinceStart );

                        //should not be getting these at low tech level of the planet, but other sources can apply higher tech modifiers :(
                        if (Planet.AIOriginalTechLevel > 2 )
                            AIBuyShip(ForegroundObjectType.AIForceFieldIII, PlayerNumber, Planet.PlanetNumber, loc, -1, AIBuyShipType.ExistedSinceStart);
                        else
                            AIBuyShip(ForegroundObjectType.AIForceFieldII, PlayerNumber, Planet.PlanetNumber, loc, -1, AIBuyShipType.ExistedSinceStart);
                    }
                    else
                        percentNormalCount += 30;
                }

            // Every AI planet that reaches this point gets nine more normal ships.
            percentNormalCount += 9;

            // Heavy starships are skipped only for guardian-only AIs that are not also
            // starship-only.
            if (!player.AITypeData.UsesOnlyGuardians || player.AITypeData.UsesOnlyStarships)
            {
                List<ForegroundObjectType> subTypes = buyCategories[15].SubTypes;
                // Core planets and planets whose home number is 8 or higher draw super ships from
                // category 36, and all others from category 15.
                if ( Planet.IsCoreAIPlanet || Planet.PlayerHomePlanet >= 8 )
                    subTypes = buyCategories[36].SubTypes;
                // A starship-only AI triples its first nonzero count, checked in the order super,
                // starfort, fortress. With all three at zero it gets three fortresses.
                if (player.AITypeData.UsesOnlyStarships)
                {
                    if (superCount > 0)
                        superCount *= 3;
                    else if (starfortCount > 0)
                        starfortCount *= 3;
                    else if (fortressCount > 0)
                        fortressCount *= 3;
                    else
                        fortressCount = 3;
                }
                // These picks use AILoop.Instance.AIRandom, not mapRandom. Any count left over
                // because a category is empty becomes normal ships: 40 per super, 20 per fortress
                // and 30 per starfort.
                while (superCount > 0 && subTypes.Count > 0)
                {
                    importantShips.Add(subTypes[AILoop.Instance.AIRandom.Next(0, subTypes.Count)]);
                    superCount--;
                }
                if (superCount > 0)
                    percentNormalCount += superCount * 40;
                subTypes = buyCategories[13].SubTypes;
                while (fortressCount > 0 && subTypes.Count > 0)
                {
                    importantShips.Add(subTypes[AILoop.Instance.AIRandom.Next(0, subTypes.Count)]);
                    fortressCount--;
                }
                if (fortressCount > 0)
                    percentNormalCount += 20 * fortressCount;
                subTypes = buyCategories[14].SubTypes;
                while (starfortCount > 0 && subTypes.Count > 0)
                {
                    importantShips.Add(subTypes[AILoop.Instance.AIRandom.Next(0, subTypes.Count)]);
                    starfortCount--;
                }
                if (starfortCount > 0)
                    percentNormalCount += starfortCount * 30;
            }

            if (!player.AITypeData.UsesOnlyStarships && !player.AITypeData.UsesOnlyGuardians)
            {
                // Defense types go through the planet's reinforcement pruning first. Each defense
                // that cannot be placed becomes 3 normal ships.
                List<ForegroundObjectType> defensesList = buyCategories[17].SubTypes;
                defensesList = ReinforcementLogic.PruneFGTypeListAccordingToPlanetReinforcementTypes(defensesList, Planet, player);
                while (fortressNStarfortCount > 0 && defensesList.Count > 0)
                {
                    lessImportantShips.Add(defensesList[mapRandom.Next(0, defensesList.Count)]);
                    fortressNStarfortCount--;
                }
                if (fortressNStarfortCount > 0)
                    percentNormalCount += fortressNStarfortCount * 3;
            }


            // The loop always counts down, but AIs with warp-jumper logic get no gates.
            while ( warpGateCount > 0 )
            {
                if ( !player.AITypeData.GetsWarpJumperLogic )
                    importantShips.Add( ForegroundObjectType.WarpGate );
                warpGateCount--;
            }


            ForegroundObjectType firstNormalShip = ForegroundObjectType.None;

            //experimentalists
            List<ForegroundObjectType> subTypes44 = buyCategories[44].SubTypes;
            // Runs four independent even-chance draws, and each success adds one random
            // experimental type.
            if (player.AITypeData.GetsExperimentalistLogic && subTypes44.Count > 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (AILoop.Instance.AIRandom.Next(0, 100) < 50)
                        importantShips.Add(subTypes44[AILoop.Instance.AIRandom.Next(0, subTypes44.Count)]);
                }
            }


            //mine
            List<ForegroundObjectType> subTypes54 = buyCategories[54].SubTypes;
            if (subTypes54.Count > 0 && player.AITypeData.GetsMineEnthusiastLogic )
            {
                // The mine count is effective difficulty × 8 × (strength + 20) / 100. For example,
                // difficulty 5 and AIStrengthLevel 30 give 5 × 8 × 0.5 = 20 mines.
                for ( int i = ( player.StartupEffectiveAIDifficulty * 8 * ((Planet.AIStrengthLevel + 20) / (FInt)100)).IntValue; i > 0; i-- )
                    importantShips.Add( subTypes54[mapRandom.Next(0, subTypes54.Count)] );
            }



            if (!player.AITypeData.UsesOnlyStarships && !player.AITypeData.UsesOnlyGuardians)
            {
                List<ForegroundObjectType> subTypes;
                // Explosive ships come from category 10, 9 or 8 for tech levels 4, 3 and 2, and
                // from category 7 otherwise. Normal ships below use categories 1 to 4 in the
                // opposite order.
                if ( Planet.AIOriginalTechLevel == 4 )
                    subTypes = buyCategories[10].SubTypes;
                else if ( Planet.AIOriginalTechLevel == 3 )
                    subTypes = buyCategories[9].SubTypes;
                else if ( Planet.AIOriginalTechLevel == 2 )
                    subTypes = buyCategories[8].SubTypes;
                else
                    subTypes = buyCategories[7].SubTypes;
                subTypes = ReinforcementLogic.PruneFGTypeListAccordingToPlanetReinforcementTypes( subTypes, Planet, player );
                // Each loop stops early if pruning left the list empty. Unfilled counts are then
                // dropped, not converted.
                while (percentExplosiveCount > 0 && subTypes.Count > 0)
                {
                    percentExplosiveCount--;
                    firstNormalShip = subTypes[mapRandom.Next(0, subTypes.Count)];
                    lessImportantShips.Add(firstNormalShip);
                }

                //normal units
                if ( Planet.AIOriginalTechLevel == 1 )
                    subTypes = buyCategories[1].SubTypes;
                else if ( Planet.AIOriginalTechLevel == 2 )
                    subTypes = buyCategories[2].SubTypes;
                else if ( Planet.AIOriginalTechLevel == 3 )
                    subTypes = buyCategories[3].SubTypes;
                else
                    subTypes = buyCategories[4].SubTypes;
                subTypes = ReinforcementLogic.PruneFGTypeListAccordingToPlanetReinforcementTypes( subTypes, Planet, player );
                while (percentNormalCount > 0 && subTypes.Count > 0)
                {
                    percentNormalCount--;
                    firstNormalShip = subTypes[mapRandom.Next(0, subTypes.Count)];
                    lessImportantShips.Add(firstNormalShip);
                }

            }
            // The important list is submitted before the less important one, each with the command
            // station's object number. The final argument is the only difference between the two
            // calls.
            PreGameAIBuyShipsFromList(importantShips, player.Number, Planet.PlanetNumber, loc, Planet.OrbitalCommandStation.FGObjectNumber, player.UnitTypes, false);
            PreGameAIBuyShipsFromList(lessImportantShips, player.Number, Planet.PlanetNumber, loc, Planet.OrbitalCommandStation.FGObjectNumber, player.UnitTypes, true);
        }
    }


    /// <summary>
    /// Uses the normal search that ignores command posts.
    /// </summary>
    public static ZenmevelPoint GetLocationForIrreplaceableThatShouldNotGoNearWormhole( Planet Planet, bool TryForReallyOutOfTheWay, MersenneTwister Random )
    {
        return GetLocationForIrreplaceableThatShouldNotGoNearWormhole( Planet, TryForReallyOutOfTheWay, false, Random );
    }
    /// <summary>
    /// Picks a spot for something meant to stay clear of wormholes, in one of two modes. The
    /// far-ring mode scores fixed candidates; the random mode resamples until a point is accepted.
    /// </summary>
    public static ZenmevelPoint GetLocationForIrreplaceableThatShouldNotGoNearWormhole(Planet Planet, bool TryForReallyOutOfTheWay, bool AlsoAvoidGuardPosts, MersenneTwister Random)
    {
        List<OtherObject> wormholes = Planet.FgWormholes;
        List<OtherObject> resources = Planet.FgResources;
        List<ForegroundObject> cps = Planet.CommandPosts;
        if ( TryForReallyOutOfTheWay )
        {
            //the out-of-the-way grounds: on a far ring around the center, at the spot farthest from any wormhole
            int heightDistance = 52000;
            ZenmevelPoint loc = ZenmevelPoint.ZeroZeroInstance;
            int bestWormholeDistance = -1;
            ZenmevelPoint sanePoint;
            int myDistance;
            // Checks 36 points at 10-degree steps on a ring of radius 52000 around the origin.
            // Each point scores its smallest distance to any wormhole, and also to any command
            // post when AlsoAvoidGuardPosts is set, starting from a cap of 9,000,000. The highest
            // score wins, and ties keep the earlier angle.
            for ( int i1 = 0; i1 < 360; i1+=10 )
            {
                sanePoint = Mat.GetPointFromCircleCenter( ZenmevelPoint.ZeroZeroInstance, heightDistance, i1 );
                myDistance = 3000 * 3000;
                foreach ( OtherObject obj in wormholes )
                    myDistance = Math.Min( myDistance, Mat.ApproxDistanceBetweenPointsFast( sanePoint, obj.LocationCenter ) );
                if ( AlsoAvoidGuardPosts )
                {
                    foreach (ForegroundObject obj in cps)
                        myDistance = Math.Min(myDistance, Mat.ApproxDistanceBetweenPointsFast(sanePoint, obj.LocationCenter));
                }
                if ( bestWormholeDistance == -1 || myDistance > bestWormholeDistance )
                {
                    loc = sanePoint;
                    bestWormholeDistance = myDistance;
                }
            }
            if ( bestWormholeDistance == -1 )
                return GetLocationForIrreplaceableThatShouldNotGoNearWormhole(Planet, false, Random ); //start over with bad chances
            else
                return loc;
        }
        else
        {
            bool good = true;
            //the dangerous grounds: anywhere but on top of a resource or wormhole
            ZenmevelPoint loc = ZenmevelPoint.Create( 0, 0 );
            int tries = 0;
            while (good)
            {
                // Samples a random point between 600 and 51100 from the origin. The flag good
                // stays true while the point must be rejected, so the loop repeats until both
                // checks pass.
                loc = Mat.GetRandomPointFromCircleCenter(Random, ZenmevelPoint.Create(0, 0), 600, 51100, false);
                good = false;
                foreach (OtherObject obj in wormholes)
                {
                    // Wormhole clearance relaxes with tries: 20000 for the first 100 tries, then
                    // 15000 up to 200, 10000 up to 300, and 600 after that.
                    if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, loc) < (tries < 100 ? 20000 : tries < 200 ? 15000 : tries < 300 ? 10000 : 600))
                    {
                        good = true;
                        break;
                    }
                }
                if (!good)
                {
                    foreach (OtherObject obj in resources)
                    {
                        // Resource clearance relaxes much faster: 2000, 1500 and 1000 at the 10,
                        // 20 and 30 try marks, then 600. The loop has no cap on tries.
                        if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, loc) < (tries < 10 ? 2000 : tries < 20 ? 1500 : tries < 30 ? 1000 : 600))
                        {
                            good = true;
                            break;
                        }
                    }
                }
                tries++;
            }
            return loc;
        }
    }



    /// <summary>
    /// Sets the planet's defensive level, final strength and original tech level from the human
    /// start count, the AI player's difficulty and type data, the planet's position and random
    /// draws. Returns early under the same host and player-number conditions as
    /// CreateStartingUnits.
    /// </summary>
    public static void SetAITechLevel( int PlayerNumber, Planet Planet, MersenneTwister mapRandom )
    {
        //both the host and the clients run this!
        if ( !Game.Instance.IsGameHostNonSim )
            return;
        if ( PlayerNumber < 0 )
            return;


        //first off, count up the human-controlled starting planets in the game
        int humanControlledPlayerStartCount = 0;
        Planet otherPlanet = null;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            otherPlanet = Game.Instance.planets[i];
            // Counts planets whose home owner number is 0 to 7. The strength of every AI planet
            // scales with this count.
            if ( otherPlanet.PlayerHomePlanet >= 0 && otherPlanet.PlayerHomePlanet < 8 )
                humanControlledPlayerStartCount++;
        }


        Player player = Game.Instance.players[PlayerNumber];
        int techLevel = 1;

        // The final strength is start count × effective difficulty × a defensive factor. For
        // example, 2 starts × 7 × round(10 × 50/100) = 70 for a regular planet with defensive
        // level 10 and AIStrengthLevel 50.
        FInt playersTimesPlayer = ((FInt)humanControlledPlayerStartCount) * player.StartupEffectiveAIDifficulty;

        double strengthMultiplier = Planet.AIStrengthLevel / 100d;

        // Difficulty 4 and above raises the base tech level from 1 to 2.
        if (player.AIDifficulty >= 4)
            techLevel = 2;


        int regularPlanetDefensiveLevel = player.AITypeData.StartupOnly_RegularPlanetDefensiveLevel;
        int corePlanetDefensiveLevel = player.AITypeData.StartupOnly_CorePlanetDefensiveLevel;
        int homePlanetDefensiveLevel = player.AITypeData.StartupOnly_HomePlanetDefensiveLevel;

        // Home and core planets start at tech 4 and use their full defensive level. Regular
        // planets scale their defensive level by AIStrengthLevel / 100 before multiplying.
        if (Planet.PlayerHomePlanet == PlayerNumber)
        {
            techLevel = 4;
            playersTimesPlayer *= homePlanetDefensiveLevel;
            Planet.AIDefensiveLevel = homePlanetDefensiveLevel;
        }
        else if (Planet.IsCoreAIPlanet)
        {
            techLevel = 4;
            playersTimesPlayer *= corePlanetDefensiveLevel;
            Planet.AIDefensiveLevel = corePlanetDefensiveLevel;
        }
        else
        {
            playersTimesPlayer *= (int)Math.Round(regularPlanetDefensiveLevel * strengthMultiplier);
            Planet.AIDefensiveLevel = regularPlanetDefensiveLevel;
        }

        Planet.AIStrengthLevelFinal = playersTimesPlayer.IntValue;

        double strengthMultiplierNormal = Planet.AIStrengthLevelFinal / 800d; //this number is actually hardly what you'd associate with "normal"
        // This is the final strength divided by 8, rounded. For example, 70 gives 9.
        int totalCount = (int)Math.Round(strengthMultiplierNormal * 100d);


        if (!Planet.GetHasAdjacentHumanHomeworld())
        {
            if (techLevel <= 2)
            {
                // A planet not beside a human homeworld at tech 2 or less jumps to 4 once
                // totalCount reaches 100. Otherwise up to three draws each succeed on a result of
                // 1 or less, trying tech 4, then 3, then 2. A larger totalCount narrows the draw
                // range, which makes an upgrade likelier.
                if (totalCount >= 100)
                    techLevel = 4;
                else if (mapRandom.Next(0, 101 - totalCount) <= 1)
                    techLevel = 4;
                else if (mapRandom.Next(0, 101 - totalCount) <= 1)
                    techLevel = 3;
                else if (mapRandom.Next(0, 101 - totalCount) <= 1)
                    techLevel = 2;
            }

            //bonus for particularly into it planets
            if (Planet.AIUpgradeTechLevelAmount > 0)
            {
                // The upgrade bonus is capped at tech 4.
                techLevel += Planet.AIUpgradeTechLevelAmount;
                if (techLevel > 4)
                    techLevel = 4;
            }
        }

        // AIs with this flag never go below tech 3 at this step, though the adjacency drop below
        // can still lower it.
        if ( player.AITypeData.GetsHighTechLevels )
            if ( techLevel < 3 )
                techLevel = 3;

        //Now, AIs that are adjacent to human-controlled planets may lose a tech level
        bool isAdjacentToHuman = false;
        foreach (Planet otherPlanetLinked in Planet.LinkedPlanets)
        {
            if (otherPlanetLinked.PlayerHomePlanet >= 0 && otherPlanetLinked.PlayerHomePlanet < 8) //8 is when minor player starts
            {
                isAdjacentToHuman = true;
                break;
            }
        }
        // A planet next to a human start with no upgrade bonus loses a level when a draw below 800
        // beats its final strength. For example, a final strength of 70 drops most of the time,
        // and a strength of 800 or more never drops.
        if (Planet.AIUpgradeTechLevelAmount <= 0 && isAdjacentToHuman && techLevel > 1)
        {
            if (mapRandom.Next(0, 800) > Planet.AIStrengthLevelFinal)
                techLevel--;
        }

        // Nomad planets always end at tech 4, whatever was decided above.
        if (Planet.IsNomad)
            techLevel = 4;

        // CreateStartingUnits reads this value to choose its force-field grade and ship
        // categories.
        Planet.AIOriginalTechLevel = techLevel;

    }

}
