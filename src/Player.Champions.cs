/*
 * Decides when and where the AI player spawns its extra forces: heroic champions, defensive and
 * offensive nemesis champions, respawns, mining golems and rebel colonies. It also computes the
 * base strength of hacking responses, picks buy categories for hacking rolls, and times and sizes
 * normal waves. The spawn checks are gated by the game clock, usually with a modulo test or an
 * elapsed-time test against a stored last-spawn second, and draw from GameRandomSim so every
 * simulation makes the same choices. Only the host outside the simulation (IsGameHostNonSim) turns
 * a decision into an AIBuyShip command sent through RequestGameCommand. CheckForWave builds up
 * strength using GetNormalWaveStrengthGainedPerSecond and GetNumberOfSecondsBetweenNormalWaves and
 * then passes the finished wave to WaveLogic.
 */
using System;
using System.Collections.Generic;

public partial class Player {
    #region Heroic AI Champions
    /// <summary>
    /// Multiplies a fixed base of 14 by the player's handicap, by the difficulty-driven special
    /// modifier and by the knowledge-raid multiplier from HackingLogic, in that order. For example,
    /// with handicap 1, modifier 1 and a raid multiplier of 1.5, the result is 21. When advanced
    /// logging is on, each step is added to the shared HackingLogic logging buffer. The method does
    /// not clear that buffer, so the caller decides when to start and flush a log.
    /// </summary>
    public FInt GetHackingResponsePulseBaseStrength_NonSuperterminal(bool IsForSim, bool IsForPostResponse)
    {
        //base value
        FInt spawnStrength = FInt.FromParts(14, 0); //7 at 0.5x, use as the baseline, it seems about right where that puts the intended difficulty by sabotage mark
        if (Game.Instance.GameSettings.EnableAdvancedLogging)
            HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("spawnStrength = base value = "                     ).Add(spawnStrength.ReadableString);
        
        //point 0
        spawnStrength *= this.GetHandicapMultiplier(false);
        if (Game.Instance.GameSettings.EnableAdvancedLogging)
            HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("spawnStrength *= handicap = "                     ).Add(spawnStrength.ReadableString);

        //point 1
        spawnStrength *= Game.Instance.Options.GetDifficultyCausedSpecialDifficultyModifier(true);
        if (Game.Instance.GameSettings.EnableAdvancedLogging)
            HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("spawnStrength *= Game.Instance.Options.GetDifficultyCausedSpecialDifficultyModifier = ").Add(spawnStrength.ReadableString);

        // Both flags are passed straight to HackingLogic, so only that multiplier changes between
        // the simulation and post-response cases. The other factors are the same for every call.
        FInt multiplierForSabotageResponseSpawn = HackingLogic.Instance.GetMultiplierForKnowledgeRaidSpawns(IsForSim, IsForPostResponse);
        spawnStrength                          *=                                       multiplierForSabotageResponseSpawn;
        if (Game.Instance.GameSettings.EnableAdvancedLogging)
        HackingLogic.temp_HackingResponseLoggingBuffer.Add(Environment.NewLine).Add("spawnStrength *= multiplierForSabotageResponseSpawn = ").Add(spawnStrength.ReadableString);
        // The return value is only the base strength. Any scaling that depends on the target is
        // left to the caller.
        return spawnStrength;
    }
    #endregion Heroic AI Champions

    #region HeroicAIChampionSpawn

    /// <summary>
    /// Runs the timer for the heroic champion. After second 60, every 25 game seconds adds 25 to
    /// ChampionCounter. When the counter reaches 1200, the method picks a spawn planet and a ship
    /// type. On the host, it issues one buy command for each whole unit of the total special
    /// difficulty modifier, then sets the counter back to zero.
    /// </summary>
    private void CheckForHeroicAIChampionSpawn()
    {
        // This flag is a local constant that is false, so every timing gate below depends only on
        // the game clock.
        bool HasForcefullyDone = false; //set this to true to fire every tick for debugging
        int defensiveHeroicAIChampionSpawnFrequency = 25;
        // The checks happen only on seconds that are multiples of 25, such as 25, 50 and 75. If
        // this method is not called on one of those exact seconds, that window is missed.
        if (Game.Instance.GameSecond % defensiveHeroicAIChampionSpawnFrequency == 0 || HasForcefullyDone)
        {
            int minimumTimeBeforeFirstDefensiveHeroicAIChampionChampionSpawn = 60;
            // Strictly after second 60, so second 75 is the first check that adds to the counter.
            // The counter then reaches 1200 after 48 checks, which is about 1200 game seconds.
            if (Game.Instance.GameSecond > minimumTimeBeforeFirstDefensiveHeroicAIChampionChampionSpawn || HasForcefullyDone)
            {
                //increment the heroic AI champion counter
                this.ChampionCounter += defensiveHeroicAIChampionSpawnFrequency;

                int defensiveHeroicAIChampionSpawnCounterValue = 1200;
                if (this.ChampionCounter >= defensiveHeroicAIChampionSpawnCounterValue || HasForcefullyDone)
                {
                    // The candidate list is a field that this method shares with other code. It is
                    // cleared before it is filled and again after a planet is picked, so it is
                    // left empty between uses.
                    CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Clear();
                    bool hasFoundNonStartingPossibility = false;
                    bool hasFoundNonHomeworldPossibility = false;
                    Planet possiblePlanet = null;
                    // Keeps only the best tier of candidates. If this player controls a planet
                    // that was originally a home planet, only those planets remain. Otherwise, if
                    // it controls any planet, only its own planets remain. Otherwise, every
                    // eligible planet remains. Clearing the list when a better tier first appears
                    // removes the lower tier collected so far.
                    for (int planetIndex = 0; planetIndex < Game.Instance.planets.Count; planetIndex++)
                    {
                        possiblePlanet = Game.Instance.planets[planetIndex];
                        // A planet qualifies only if its controller number is 8 or higher, it is
                        // not an obstacle and it is not offroad.
                        if ( !(possiblePlanet.ControllingPlayer >= 8 && !possiblePlanet.IsObstacle) ||
                             possiblePlanet.IsOffroad )
                            continue;

                        // When the first planet owned by this player is found, the list is cleared
                        // of planets owned by other players. After that, planets not owned by this
                        // player are skipped.
                        if (possiblePlanet.ControllingPlayer == this.Number)
                        {
                            if (!hasFoundNonStartingPossibility)
                            {
                                CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Clear();
                                hasFoundNonStartingPossibility = true;
                            }

                            // When the first owned original home planet is found, the owned
                            // non-home planets gathered so far are cleared. From then on, only
                            // home planets are added.
                            if (possiblePlanet.WasOriginallyHomePlanet)
                            {
                                if (!hasFoundNonHomeworldPossibility)
                                {
                                    CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Clear();
                                    hasFoundNonHomeworldPossibility = true;
                                }
                            }
                            else
                            {
                                if (hasFoundNonHomeworldPossibility)
                                    continue;
                            }
                        }
                        else
                        {
                            // Once an owned planet has been found, planets controlled by other
                            // players are never added again.
                            if (hasFoundNonStartingPossibility)
                                continue;
                        }

                        CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Add(possiblePlanet);
                    }
                    // No candidate means the method returns before ChampionCounter is reset. The
                    // counter stays at or above 1200, so the spawn is tried again on the next
                    // 25-second check.
                    if (CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Count == 0)
                        return;

                    Planet planetToSpawnAt;
                    // A single candidate is taken directly without a random draw. This keeps the
                    // GameRandomSim sequence the same as in the one-planet case.
                    if (CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Count == 1)
                        planetToSpawnAt = CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets[0];
                    else
                        planetToSpawnAt = CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets[ Game.Instance.GameRandomSim.Next(0, CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Count) ];
                    
                    CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Clear();

                    ForegroundObjectType placementType = ForegroundObjectType.None;
                    // The roll covers 1 to 4 inclusive and picks one of four hull families within
                    // the tier chosen by AITechLevel.
                    int raceChoice = Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(1, 4);
                    // Tech levels 1 to 3 map to frigate, destroyer and cruiser ships. Level 4 and
                    // any other value fall through to the battleship set.
                    switch (this.AITechLevel)
                    {
                        case 1: //frigate
                        switch (raceChoice)
                        {
                            case 1:
                                placementType = ForegroundObjectType.AIFreeAgentBasicCommandShip;
                                break;
                            case 2:
                                placementType = ForegroundObjectType.AIHeroZenithFrigate;
                                break;
                            case 3:
                                placementType = ForegroundObjectType.AIHeroNeinzulFrigate;
                                break;
                            case 4:
                                placementType = ForegroundObjectType.AIHeroSpireFrigate;
                                break;
                        }
                        break;
                        case 2: //destroyer
                        switch (raceChoice)
                        {
                            case 1:
                                placementType = ForegroundObjectType.AIHeroHumanDestroyer;
                                break;
                            case 2:
                                placementType = ForegroundObjectType.AIHeroZenithDestroyer;
                                break;
                            case 3:
                                placementType = ForegroundObjectType.AIHeroNeinzulDestroyer;
                                break;
                            case 4:
                                placementType = ForegroundObjectType.AIHeroSpireDestroyer;
                                break;
                        }
                        break;
                        case 3: //cruiser
                        switch (raceChoice)
                        {
                            case 1:
                                placementType = ForegroundObjectType.AIHeroHumanCruiser;
                                break;
                            case 2:
                                placementType = ForegroundObjectType.AIHeroZenithCruiser;
                                break;
                            case 3:
                                placementType = ForegroundObjectType.AIHeroNeinzulCruiser;
                                break;
                            case 4:
                                placementType = ForegroundObjectType.AIHeroSpireCruiser;
                                break;
                        }
                        break;
                        case 4: //battlecruiser: not existent
                        // Case 4 has no body of its own and shares this branch. A tech level of 4,
                        // 0 or anything above 4 therefore spawns a battleship.
                        default: //titan
                        switch (raceChoice)
                        {
                            case 1:
                                placementType = ForegroundObjectType.AIHeroHumanBattleship;
                                break;
                            case 2:
                                placementType = ForegroundObjectType.AIHeroZenithBattleship;
                                break;
                            case 3:
                                placementType = ForegroundObjectType.AIHeroNeinzulBattleship;
                                break;
                            case 4:
                                placementType = ForegroundObjectType.AIHeroSpireBattleship;
                                break;
                        }
                        break;
                    }
                    // placementType stays None only if raceChoice lands outside 1 to 4. In that
                    // case nothing is bought, but the counter is still reset.
                    if (placementType != ForegroundObjectType.None)
                    {
                        // The number of copies is the whole part of the total special difficulty
                        // modifier. If that is 0, no ship is bought but the counter is still
                        // reset.
                        int numberOfTimesToAdd = Game.Instance.Options.TotalSpecialDifficultyModifier.IntValue;
                        for (int spawnAdditionCounter = 0; spawnAdditionCounter < numberOfTimesToAdd; spawnAdditionCounter++)
                        {
                            // Only the host outside the simulation sends commands, so the purchase
                            // happens once and reaches every client through the command system.
                            // The non-simulation random drawn here for the X and Y position
                            // therefore does not affect other machines.
                            if (Game.Instance.IsGameHostNonSim)
                            {
                                GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                                command.Fill(-1, (int)placementType, this.Number, planetToSpawnAt.PlanetNumber, Configuration.NonSimRandom.Next(4000, 10000), Configuration.NonSimRandom.Next(4000, 10000), -33);
                                Game.Instance.RequestGameCommand(command);
                            }
                        }
                    }
                    
                    //reset the heroic AI champion counter
                    this.ChampionCounter = 0;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the homeworld's strategic-reserve frigate champions up to a cap. The cap comes from
    /// the number of champions in the game, the AI difficulty and the highest champion mark
    /// unlocked. It is halved and then shrunk in bands as AI progression rises. Each check buys at
    /// most a tenth of the cap (at least one), up to the shortfall.
    /// </summary>
    private void CheckForDefensiveNemesisChampionSpawn()
    {
        bool HasForcefullyDone = false; //set this to true to fire every tick for debugging
        // The period is 55 plus the player number. For example, player 8 checks every 63 seconds
        // and player 9 every 64, so different AI players rarely check on the same second.
        int gameSecondAsUniqueAsPossible = 55 + Number;
        if (Game.Instance.GameSecond % gameSecondAsUniqueAsPossible == 0 || HasForcefullyDone) //unique for every player in the game so they all don't echo on this
        {
            // A worked example: 3 champions × difficulty 7 × mark 2 = 42, halved to 21. If
            // progression is below 30, no band applies and the cap stays 21.
            FInt maxNumberOfDefensiveNemesisChampions = (FInt)OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame()
                                              * this.AIDifficulty
                                              * OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked();
            if (maxNumberOfDefensiveNemesisChampions <= Mat.Zero)
                return;

            maxNumberOfDefensiveNemesisChampions /= 2; //since this includes logistical units like the maintenance frigates (which don't defend the planet), cut in halfish

            // The bands are checked from the highest down, and only the first match applies. At
            // progression 150 or more the cap is set to exactly 1 instead of being scaled.
            if (this.AIProgressionLevelEffective >= 150)
                maxNumberOfDefensiveNemesisChampions = Mat.One;
            else if (this.AIProgressionLevelEffective >= 130)
                maxNumberOfDefensiveNemesisChampions *= FInt.FromParts(0, 100);
            else if (this.AIProgressionLevelEffective >= 110)
                maxNumberOfDefensiveNemesisChampions *= FInt.FromParts(0, 250);
            else if (this.AIProgressionLevelEffective >= 90)
                maxNumberOfDefensiveNemesisChampions *= FInt.FromParts(0, 400);
            else if (this.AIProgressionLevelEffective >= 70)
                maxNumberOfDefensiveNemesisChampions *= FInt.FromParts(0, 550);
            else if (this.AIProgressionLevelEffective >= 50)
                maxNumberOfDefensiveNemesisChampions *= FInt.FromParts(0, 700);
            else if (this.AIProgressionLevelEffective >= 30)
                maxNumberOfDefensiveNemesisChampions *= FInt.FromParts(0, 850);

            // The floor of one means that, once a positive cap exists, the homeworld always aims
            // to keep at least one reserve frigate.
            if (maxNumberOfDefensiveNemesisChampions < Mat.One)
                maxNumberOfDefensiveNemesisChampions = Mat.One;

            int numberOfExistingSuitableChampions = 0;
            // Both the count and the spawns use this planet, and it is found by original home
            // ownership. A player with no such planet returns here and spawns nothing.
            Planet homeworld = this.AIPlayerOnly_GetHomeworld();
            if (homeworld == null)
                return;

            ForegroundObject unitPossiblyToUse;
            // Only units on the homeworld with StrategicReserve behaviour count, and only if they
            // are one of the four frigate types this method spawns. Other champions, or these
            // frigates elsewhere, do not use up the cap.
            for (int i = 0; i < homeworld.FgPlayerUnits.Count; i++)
            {
                unitPossiblyToUse = homeworld.FgPlayerUnits[i];
                if (unitPossiblyToUse.AIBehaviorType != AIBehaviorType.StrategicReserve)
                    continue;

                switch (unitPossiblyToUse.UnitData.Immutable.Type)
                {
                    case ForegroundObjectType.AIFreeAgentBasicCommandShip: //the free agent frigate)
                    case ForegroundObjectType.AIHeroZenithFrigate: // zenith AI heroic frigate
                    case ForegroundObjectType.AIHeroNeinzulFrigate: // neinzul AI heroic frigate
                    case ForegroundObjectType.AIHeroSpireFrigate: // spire AI heroic frigate
                        break;
                    default:
                        continue;
                }

                numberOfExistingSuitableChampions++;
            }
            // The comparison is between an integer count and the fractional cap. A cap of 1.5 with
            // one existing frigate passes this test.
            if (numberOfExistingSuitableChampions < maxNumberOfDefensiveNemesisChampions || HasForcefullyDone)
            {
                ForegroundObjectType amountToSpawn;
                // The roll from 1 to 4 chooses the frigate family. The default branch makes sure a
                // type is always assigned.
                int raceChoice = Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(1, 4);
                switch (raceChoice)
                {
                    case 1:
                        amountToSpawn = ForegroundObjectType.AIFreeAgentBasicCommandShip;
                        break;
                    case 2:
                        amountToSpawn = ForegroundObjectType.AIHeroZenithFrigate;
                        break;
                    case 3:
                        amountToSpawn = ForegroundObjectType.AIHeroNeinzulFrigate;
                        break;
                    case 4:
                    default:
                        amountToSpawn = ForegroundObjectType.AIHeroSpireFrigate;
                        break;
                }
                if (amountToSpawn != ForegroundObjectType.None)
                {
                    // The shortfall is floored. With cap 1.5 and one existing frigate, it is 0, so
                    // nothing spawns even though the count is below the cap. With cap 21 and none
                    // existing, it is 21.
                    int amountToSpawnEachTime = (maxNumberOfDefensiveNemesisChampions - numberOfExistingSuitableChampions).IntValue;
                    // A cap of 21 gives at most 2 per check. Any cap below 20 gives a per-check
                    // limit of 1 after the floor below.
                    int maxToSpawnEachTime = (maxNumberOfDefensiveNemesisChampions / 10).IntValue; //have a bit of a cap so they don't spawn instantly
                    if (maxToSpawnEachTime < 1)
                        maxToSpawnEachTime = 1; //but also have a bit of an anti-cap, so they always spawn in at least 1 instance
                    
                    if (amountToSpawnEachTime > maxToSpawnEachTime)
                        amountToSpawnEachTime = maxToSpawnEachTime;
                    // With cap 21 and none existing, this buys 2 now. Later checks each buy up to
                    // 2 more until the homeworld holds 21.
                    for (int spawnCounter = 0; spawnCounter < amountToSpawnEachTime; spawnCounter++)
                    {
                        if (Game.Instance.IsGameHostNonSim)
                        {
                            GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                            command.Fill(-1, (int)amountToSpawn, this.Number, homeworld.PlanetNumber, Configuration.NonSimRandom.Next(4000, 10000), Configuration.NonSimRandom.Next(4000, 10000), -460);
                            Game.Instance.RequestGameCommand(command);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps a number of roaming champions, all spawned at the homeworld, up to a cap. Nothing
    /// happens before game hour one. Nothing happens before hour three unless at least one offroad
    /// scenario has finished, successfully or not. The cap uses a seventh of the difficulty and is
    /// halved. Only champions whose behaviour is not a home-defence type count against it.
    /// </summary>
    private void CheckForOffensiveNemesisChampionSpawn()
    {
        bool HasForcefullyDone = false; //set this to true to fire every tick for debugging
        // 3600 seconds is one hour and 10800 is three. Both gates are checked before the modulo
        // test, so early calls return without using any random numbers.
        if (Game.Instance.GameSecond < 3600 && !HasForcefullyDone)
            return; //not during the first hour

        if (OffroadScenarioLogic.Instance.GetNumberOfScenariosCompletedSuccessfullyOrUnsuccessfully() <= 0 && Game.Instance.GameSecond < 10800 && !HasForcefullyDone)
            return; //without any finished scenario, wait for three hours

        // The period is 289 plus the player number, which again spreads the checks of different AI
        // players across seconds.
        int gameSecondAsUniqueAsPossible = 289 + Number;
        if (Game.Instance.GameSecond % gameSecondAsUniqueAsPossible == 0 || HasForcefullyDone) //unique for every player in the game so they all don't echo on this
        {
            // A worked example: 3 champions × (difficulty 7 / 7) × mark 2 = 6, halved to 3.
            FInt maxNumberOfOffensiveNemesisChampions = (FInt)OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame()
                                              * (this.AIDifficulty / (FInt)7)
                                              * OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked();
            if (maxNumberOfOffensiveNemesisChampions <= Mat.Zero)
                return;

            maxNumberOfOffensiveNemesisChampions /= 2;

            // Only player number 8 has its cap raised to 1. For other players, a cap between 0 and
            // 1 passes the count test when they have no champions, but its floored shortfall is 0,
            // so none spawn.
            if (maxNumberOfOffensiveNemesisChampions < Mat.One && this.Number == 8)
                maxNumberOfOffensiveNemesisChampions = Mat.One;

            int numberOfExistingOffensiveChampions = 0;
            Planet homeworld = this.AIPlayerOnly_GetHomeworld();
            if (homeworld == null)
                return;

            ForegroundObject champion;
            // Counts every entry in Champions except those with SpecialForces or StrategicReserve
            // behaviour. Frigates kept by the defensive check above therefore do not reduce this
            // allowance.
            for (int i = 0; i < this.Champions.Count; i++)
            {
                champion = this.Champions[i];
                switch (champion.AIBehaviorType)
                {
                    case AIBehaviorType.SpecialForces:
                    case AIBehaviorType.StrategicReserve:
                        break; //these stay at home, so they don't count
                    default:
                        numberOfExistingOffensiveChampions++;
                        break;
                }
            }
            // With cap 3 and one roaming champion, the test passes. The shortfall of 2 is then
            // limited to 1 per check, because 3 / 10 floors to 0 and is raised to 1.
            if (numberOfExistingOffensiveChampions < maxNumberOfOffensiveNemesisChampions || HasForcefullyDone)
            {
                ForegroundObjectType typeToSpawn;
                int raceChoice = Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(1, 4);
                switch (raceChoice)
                {
                    case 1:
                        typeToSpawn = ForegroundObjectType.AIFreeAgentBasicCommandShip;
                        break;
                    case 2:
                        typeToSpawn = ForegroundObjectType.AIHeroZenithFrigate;
                        break;
                    case 3:
                        typeToSpawn = ForegroundObjectType.AIHeroNeinzulFrigate;
                        break;
                    case 4:
                    default:
                        typeToSpawn = ForegroundObjectType.AIHeroSpireFrigate;
                        break;
                }
                if (typeToSpawn != ForegroundObjectType.None)
                {
                    // The same floored shortfall and per-check limit as the defensive spawn, but
                    // the ships are placed at the homeworld position set by the command.
                    int amountToSpawnEachTime = (maxNumberOfOffensiveNemesisChampions - numberOfExistingOffensiveChampions).IntValue;
                    int maxToSpawnEachTime = (maxNumberOfOffensiveNemesisChampions / 10).IntValue; //have a bit of a cap so they don't spawn instantly
                    if (maxToSpawnEachTime < 1)
                        maxToSpawnEachTime = 1; //but always spawn at least 1

                    if (amountToSpawnEachTime > maxToSpawnEachTime)
                        amountToSpawnEachTime = maxToSpawnEachTime;
                    for (int spawnCounter = 0; spawnCounter < amountToSpawnEachTime; spawnCounter++)
                    {
                        if (Game.Instance.IsGameHostNonSim)
                        {
                            GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
                            command.Fill(-1, (int)typeToSpawn, this.Number, homeworld.PlanetNumber, Configuration.NonSimRandom.Next(4000, 10000), Configuration.NonSimRandom.Next(4000, 10000), -570);
                            Game.Instance.RequestGameCommand(command);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first planet, in planet-list order, that was originally this player's home
    /// planet and is neither an obstacle nor offroad. It does not look at who controls the planet
    /// now, so a captured homeworld is still returned.
    /// </summary>
    public Planet AIPlayerOnly_GetHomeworld()
    {
        // Non-AI players always get null. Callers such as the nemesis checks then return without
        // spawning.
        if (this.Type != PlayerType.AI)
            return null;

        Planet planet;
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            planet = Game.Instance.planets[i];
            if (planet.IsObstacle || planet.IsOffroad)
                continue;

            if (planet.WasOriginallyHomePlanet
            && planet.PlayerHomePlanet == this.Number)
                return planet;
        }

        return null;
    }

    #endregion HeroicAIChampionSpawn

    #region Respawn

    /// <summary>
    /// Spawns the given ship type on the least threatened suitable planet. Threat is the number of
    /// enemy units counted for the first team slot. The method also stamps
    /// LastHomeCoreCreatedSecond with the current second, even when no spawn command ends up being
    /// sent.
    /// </summary>
    private void DoRespawn(ForegroundObjectType placementType, bool IsHeroRespawn)
    {
        //this will attempt to find the planet with the least threat, because aren't I nice
        this.LastHomeCoreCreatedSecond = Game.Instance.GameSecond;
        // There are three candidate buckets, each holding its lowest threat so far. They are: team
        // planets with a home-type command station, team planets with any other station, and
        // planets with no station at all. Planets whose station belongs to another team are
        // ignored entirely.
        Planet exPlanet = null;
        Planet tempLowestNormalPlanet = null;
        // The starting value of 100000 means a planet is considered only if its enemy count is
        // below that. Because the comparison is strict, the first planet in list order wins a tie.
        int lowestNormalThreat = 100000;
        Planet tempLowestNunPlanet = null;
        int lowestNunThreat = 100000;
        Planet tempLowestUnownedPlanet = null;
        int lowestUnownedThreat = 100000; //entirely unowned, for a player to spawn at
        int thisThreat = 0;
        ZenmevelPoint placementLoc = ZenmevelPoint.Create(0, 0);
        Planet planet;
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            planet = Game.Instance.planets[i];
            if (planet.IsObstacle)
                continue;

            // This reads team slot 0 for every planet, whatever this player's own team is.
            thisThreat = planet.TeamUnits[0].EnemyUnits.Count;

            if (planet.OrbitalCommandStation != null)
            {
                if (AreSameTeam(planet.ControllingPlayer, this.Number))
                {
                    if (planet.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
                    {
                        // For a hero respawn, the first home station owned by this player is taken
                        // at once, whatever its threat, and the loop stops. Home stations owned by
                        // a teammate are still compared by threat until that happens.
                        if (IsHeroRespawn && planet.OrbitalCommandStation.UnitData.PlayerNumber == this.Number) //for hero spawns, we want to do them on our own homeworld
                        {
                            lowestNormalThreat = thisThreat;
                            tempLowestNormalPlanet = planet;
                            break;
                        }

                        // For a normal respawn, every team home station competes only on enemy
                        // count.
                        if (thisThreat < lowestNormalThreat)
                        {
                            lowestNormalThreat = thisThreat;
                            tempLowestNormalPlanet = planet;
                        }
                    }
                    else
                    {
                        if (thisThreat < lowestNunThreat)
                        {
                            lowestNunThreat = thisThreat;
                            tempLowestNunPlanet = planet;
                        }
                    }
                }
            }
            else
            {
                if (thisThreat < lowestUnownedThreat)
                {
                    lowestUnownedThreat = thisThreat;
                    tempLowestUnownedPlanet = planet;
                }
            }
        }
        // The buckets are tried in order of preference. A planet with no station is used only when
        // the team holds no planet with a station.
        if (tempLowestNormalPlanet != null)
            exPlanet = tempLowestNormalPlanet;
        else if (tempLowestNunPlanet != null)
            exPlanet = tempLowestNunPlanet;
        else
            exPlanet = tempLowestUnownedPlanet;
        // Planets without a station keep the placement at (0, 0). The command is still sent with
        // those coordinates.
        if (exPlanet != null && exPlanet.OrbitalCommandStation != null)
            placementLoc = exPlanet.OrbitalCommandStation.LocationCenter;
        // exPlanet is null only when no planet qualifies in any bucket. Then nothing is bought,
        // but the timestamp set above remains.
        if (Game.Instance.IsGameHostNonSim
            && exPlanet != null
            && placementType != ForegroundObjectType.None)
        {
            GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
            command.Fill( -1, (int)placementType, this.Number, exPlanet.PlanetNumber, placementLoc.X, placementLoc.Y, -1 );
            Game.Instance.RequestGameCommand( command );
        }
    }

    #endregion Respawn

    #region SpawnFromExisting

    #region MiningGolem
    /// <summary>
    /// Every 80 seconds, while that minor-faction option is active, it checks whether enough time
    /// has passed since LastMiningGolemGameSecond. If so, it spawns golems on random planets that
    /// are not home planets and that the distance search places within 1 of a planet held by
    /// another team.
    /// </summary>
    void CheckForZenithMiningGolem()
    {
        // A setting of 0 or below turns the feature off. Values 1 to 10 select a row of the table
        // below, and any other positive value keeps the defaults set just before it.
        if (Game.Instance.Options.AIMinorFactions[4] <= 0)
            return;

        //every 80 sec, because they are good at getting across the map and I want the AI to have to deal with them
        if( Game.Instance.GameSecond % 80 != 0 )
            return;

        // The defaults are 14400 seconds, plus or minus up to 3000, with 2 planets per round. They
        // match the case 4 row.
        int MiningGolem_SpawnInterval_BaseSeconds = ( 240 * 60 );
        int MiningGolem_SpawnInterval_Variance = 3000;
        int MiningGolem_SimultaneousSpawnsPerInterval = 2;
        switch (Game.Instance.Options.AIMinorFactions[4])
        {
            case 1: //0.25x
                MiningGolem_SpawnInterval_BaseSeconds = ( 240 * 60 * 4 );
                MiningGolem_SpawnInterval_Variance = 3000 * 4;
                MiningGolem_SimultaneousSpawnsPerInterval = 1;
                break;
            case 2: //0.5x
                MiningGolem_SpawnInterval_BaseSeconds = ( 240 * 60 * 2 );
                MiningGolem_SpawnInterval_Variance = 3000 * 2;
                MiningGolem_SimultaneousSpawnsPerInterval = 1;
                break;
            case 3: //1x
                MiningGolem_SpawnInterval_BaseSeconds = ( 240 * 60 * 2 );
                MiningGolem_SpawnInterval_Variance = 3000 * 2;
                MiningGolem_SimultaneousSpawnsPerInterval = 2;
                break;
            case 4: //2x
                MiningGolem_SpawnInterval_BaseSeconds = ( 240 * 60 );
                MiningGolem_SpawnInterval_Variance = 3000;
                MiningGolem_SimultaneousSpawnsPerInterval = 2;
                break;
            case 5: //2.5x
                MiningGolem_SpawnInterval_BaseSeconds = 10000;
                MiningGolem_SpawnInterval_Variance = 3000 * 7 / 10;
                MiningGolem_SimultaneousSpawnsPerInterval = 2;
                break;
            case 6: //3x
                MiningGolem_SpawnInterval_BaseSeconds = 10000;
                MiningGolem_SpawnInterval_Variance = 3000 * 7 / 10;
                MiningGolem_SimultaneousSpawnsPerInterval = 3;
                break;
            case 7: //4x
                MiningGolem_SpawnInterval_BaseSeconds = 8000;
                MiningGolem_SpawnInterval_Variance = 3000 * 7 / 10;
                MiningGolem_SimultaneousSpawnsPerInterval = 3;
                break;
            case 8: //5x
                MiningGolem_SpawnInterval_BaseSeconds = 8000;
                MiningGolem_SpawnInterval_Variance = 3000 * 7 / 10;
                MiningGolem_SimultaneousSpawnsPerInterval = 4;
                break;
            case 9: //6x
                MiningGolem_SpawnInterval_BaseSeconds = 8000;
                MiningGolem_SpawnInterval_Variance = 3000 * 7 / 10;
                MiningGolem_SimultaneousSpawnsPerInterval = 5;
                break;
            case 10: //10x
                MiningGolem_SpawnInterval_BaseSeconds = 8000;
                MiningGolem_SpawnInterval_Variance = 3000 * 7 / 10;
                MiningGolem_SimultaneousSpawnsPerInterval = 6;
                break;
        }

        // The interval gets a new random offset on each 80-second check. With setting 3 (base
        // 28800, variance 6000), a spawn becomes possible after roughly 22800 to 34800 seconds
        // since the last stamp.
        if( this.LastMiningGolemGameSecond < Game.Instance.GameSecond - MiningGolem_SpawnInterval_BaseSeconds + Game.Instance.GameRandomSim.Next( -MiningGolem_SpawnInterval_Variance, MiningGolem_SpawnInterval_Variance ) )
        {
            List<Planet> possibleTargetPlanets = new List<Planet>();
            List<Planet> possiblePlayerPlanets = new List<Planet>();
            Planet pnTemp = null;
            for( int planetIndex = 0; planetIndex < Game.Instance.planets.Count; planetIndex++ )
            {
                pnTemp = Game.Instance.planets[ planetIndex ];
                // Destroyed, obstacle and offroad planets are never targets. Original home planets
                // are also left out, but planets controlled by other teams stay in as targets.
                if( pnTemp.IsObstacle || pnTemp.IsOffroad || pnTemp.IsDestroyed )
                    continue;
                // Planets controlled by other teams become the sources for the distance search.
                // Every qualifying planet, including those, stays a possible target.
                if( !pnTemp.WasOriginallyHomePlanet )
                {
                    if( !AreSameTeam( this.Number, pnTemp.ControllingPlayer ) )
                        possiblePlayerPlanets.Add( pnTemp );
                    possibleTargetPlanets.Add( pnTemp );
                }
            }
            // Fills DistanceFromOtherPlanet on the planets relative to the source planets. The
            // filter below reads that field right after this call, so the call must come first.
            MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim( this.Number, false, false, false, possiblePlayerPlanets.ToArray() );
            //cut out anything more than 1 away
            for( int planetIndex = 0; planetIndex < possibleTargetPlanets.Count; planetIndex++ )
            {
                // Stepping the index back after RemoveAt stops the loop from skipping the element
                // that moves into the freed slot.
                if( possibleTargetPlanets[ planetIndex ].DistanceFromOtherPlanet > 1 )
                {
                    possibleTargetPlanets.RemoveAt( planetIndex );
                    planetIndex--;
                }
            }
            if( possibleTargetPlanets.Count > 0 )
            {
                // Each chosen planet gets one golem per player that reports it should count, with
                // a minimum of one. More qualifying players mean larger groups at each spot.
                int totalPlayersToSpawnFor = 0;
                Player otherPlayer;
                for( int playerIndex = 0; playerIndex < Game.Instance.players.Length; playerIndex++ )
                {
                    otherPlayer = Game.Instance.players[ playerIndex ];
                    if( otherPlayer.GetShouldCountForNumberOfMiningGolemsPerSpawn() )
                        totalPlayersToSpawnFor++;
                }
                if( totalPlayersToSpawnFor < 1 )
                    totalPlayersToSpawnFor = 1;
                // Each round removes its chosen planet from the pool, so a planet is never picked
                // twice in one burst. The loop stops early once the pool is empty.
                for( int spawnCounter = 0; spawnCounter <= MiningGolem_SimultaneousSpawnsPerInterval; spawnCounter++ )
                {
                    if( possibleTargetPlanets.Count <= 0 )
                        break;
                    // Using GameRandomSim keeps the choice the same across the simulation, even
                    // though SpawnMiningGolem itself is not shown here.
                    Planet chosenPlanet = possibleTargetPlanets[ Game.Instance.GameRandomSim.Next( 0, possibleTargetPlanets.Count ) ];
                    possibleTargetPlanets.Remove( chosenPlanet );
                    for( int multiPlayerCounter = 0; multiPlayerCounter < totalPlayersToSpawnFor; multiPlayerCounter++ )
                        this.SpawnMiningGolem( chosenPlanet );
                }
            }
            else //if there are no suitable spawns, hold off for another interval of time (because there will be later)
                this.LastMiningGolemGameSecond = Game.Instance.GameSecond;
        }
    }
    #endregion MiningGolem

    #region HumanColony
    /// <summary>
    /// Every 80 seconds, while that minor-faction option is active, it checks whether the rebellion
    /// interval has passed. If so, it picks one low-tech team planet at a chosen distance band from
    /// non-team planets and calls SpawnRebelColony on it.
    /// </summary>
    void CheckForHumanColonyRebellion()
    {
        // A setting of 0 or below turns the feature off. Values 1 to 10 select a row, and other
        // positive values keep the defaults of 36000 seconds plus or minus 8000.
        if( Game.Instance.Options.AIMinorFactions[ 2 ] <= 0 )
            return;

        //every 80 sec, similar to mining golems
        if( Game.Instance.GameSecond % 80 != 0 )
            return;
        //the mining golems and the human colonies are both mid-range, so set them to be a bit out of sync. not sure they need it though.
        if( this.LastRebelColonyGameSecond < 1700 )
            this.LastRebelColonyGameSecond = 2700 + Game.Instance.GameRandomSim.Next( - 1000, 1000 );

        // Each row's base is a multiple of 20. For example, setting 3 gives 2200 × 20 = 44000
        // seconds, plus or minus up to 10000, on each check.
        int HumanColony_RebellionInterval_BaseSeconds = (600 * 60);
        int HumanColony_RebellionInterval_Variance = 8000;
        switch (Game.Instance.Options.AIMinorFactions[2])
        {
            case 1: //0.25x
                HumanColony_RebellionInterval_BaseSeconds = 3000 * 20;
                HumanColony_RebellionInterval_Variance = 14000;
                break;
            case 2: //0.5x
                HumanColony_RebellionInterval_BaseSeconds = 2600 * 20;
                HumanColony_RebellionInterval_Variance = 12000;
                break;
            case 3: //1x
                HumanColony_RebellionInterval_BaseSeconds = 2200 * 20;
                HumanColony_RebellionInterval_Variance = 10000;
                break;
            case 4: //2x
                HumanColony_RebellionInterval_BaseSeconds = 1800 * 20;
                HumanColony_RebellionInterval_Variance = 8000;
                break;
            case 5: //2.5x
                HumanColony_RebellionInterval_BaseSeconds = 1600 * 20;
                HumanColony_RebellionInterval_Variance = 7000;
                break;
            case 6: //3x
                HumanColony_RebellionInterval_BaseSeconds = 1400 * 20;
                HumanColony_RebellionInterval_Variance = 6000;
                break;
            case 7: //4x
                HumanColony_RebellionInterval_BaseSeconds = 1200 * 20;
                HumanColony_RebellionInterval_Variance = 5000;
                break;
            case 8: //5x
                HumanColony_RebellionInterval_BaseSeconds = 1000 * 20;
                HumanColony_RebellionInterval_Variance = 4000;
                break;
            case 9: //6x
                HumanColony_RebellionInterval_BaseSeconds = 800 * 20;
                HumanColony_RebellionInterval_Variance = 3000;
                break;
            case 10: //10x
                HumanColony_RebellionInterval_BaseSeconds = 600 * 20;
                HumanColony_RebellionInterval_Variance = 2000;
                break;
        }

        // The same elapsed-time test as the mining golems. The stamp set earlier, around 2700,
        // delays the first rebellion compared with a stamp of zero.
        if( this.LastRebelColonyGameSecond < Game.Instance.GameSecond - HumanColony_RebellionInterval_BaseSeconds + Game.Instance.GameRandomSim.Next( -HumanColony_RebellionInterval_Variance, HumanColony_RebellionInterval_Variance ) )
        {
            List<Planet> possibleTargetPlanets = new List<Planet>();
            List<Planet> otherAllPlanets = new List<Planet>();
            Planet pnTemp = null;
            for( int planetIndex = 0; planetIndex < Game.Instance.planets.Count; planetIndex++ )
            {
                pnTemp = Game.Instance.planets[planetIndex];
                // Planets with a negative controller are skipped completely. They are neither
                // distance sources nor targets.
                if (pnTemp.IsObstacle || pnTemp.IsOffroad || pnTemp.IsDestroyed || pnTemp.ControllingPlayer < 0)
                    continue;
                // Planets controlled by another team are used only as distance sources.
                if (!AreSameTeam(this.Number, pnTemp.ControllingPlayer))
                {
                    otherAllPlanets.Add(pnTemp);
                    continue;
                }
                // Only this team's planets that were not original homes, are not core AI planets
                // and had an original tech level of 2 or less can rebel.
                if (!pnTemp.WasOriginallyHomePlanet && !pnTemp.IsCoreAIPlanet && pnTemp.AIOriginalTechLevel <= 2)
                    possibleTargetPlanets.Add(pnTemp);
            }
            // Distances are measured from the non-team planets. The band filter below relies on
            // the field this call fills in.
            MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(this.Number, false, false, false, otherAllPlanets.ToArray());
            // highPlanetDistance becomes the largest candidate distance below 4 (0 if none).
            // lowPlanetDistance becomes the smallest above 5 (10000 if none).
            int highPlanetDistance = 0;
            int lowPlanetDistance = 10000;
            foreach (Planet vPlant in possibleTargetPlanets)
            {
                if (vPlant.DistanceFromOtherPlanet > highPlanetDistance && vPlant.DistanceFromOtherPlanet < 4)
                    highPlanetDistance = vPlant.DistanceFromOtherPlanet;
                if (vPlant.DistanceFromOtherPlanet < lowPlanetDistance && vPlant.DistanceFromOtherPlanet > 5)
                    lowPlanetDistance = vPlant.DistanceFromOtherPlanet;
            }
            // Keeps candidates whose distance lies between the two bounds, inclusive. For
            // distances {1, 3, 7, 9}, high is 3 and low is 7, so the planets at 3 and 7 stay. If
            // every candidate is at 4 or 5, the bounds stay at 0 and 10000 and all candidates
            // stay.
            for (int planetIndex = 0; planetIndex < possibleTargetPlanets.Count; planetIndex++)
            {
                if (possibleTargetPlanets[planetIndex].DistanceFromOtherPlanet < highPlanetDistance || possibleTargetPlanets[planetIndex].DistanceFromOtherPlanet > lowPlanetDistance)
                {
                    possibleTargetPlanets.RemoveAt(planetIndex);
                    planetIndex--;
                }
            }
            // Exactly one colony is spawned per interval, at a random survivor.
            if (possibleTargetPlanets.Count > 0)
            {
                SpawnRebelColony(possibleTargetPlanets[Game.Instance.GameRandomSim.Next(0, possibleTargetPlanets.Count)]);
            }
            else
            {//if there are no suitable spawns, hold off for another interval of time (because there will be later)
                this.LastRebelColonyGameSecond = Game.Instance.GameSecond;
            }
        }
    }
    #endregion HumanColony

    #endregion SpawnFromExisting

    #region Hacking

    /// <summary>
    /// Maps a wild-roll result to a base buy category, looked up by mark. The mark is capped at 4
    /// so the by-mark tables are never read beyond that entry. Values below 0 are not clamped.
    /// </summary>
    public Buy GetBuyForRoll(Hacking_WildRollResultType RollType, int EffectiveTechlevel)
    {
        //don't fall off the end of the array
        if (EffectiveTechlevel > 4)
            EffectiveTechlevel = 4;

        // An AI type that uses only starships, or only guardians, ignores the roll type
        // completely. Starship-only is checked first, so it wins if both flags are set.
        if (this.AITypeData.UsesOnlyStarships)
            return this.AIBuyCategoriesBase[(int)HackingResponse_StarshipsByMark[EffectiveTechlevel]];
        if (this.AITypeData.UsesOnlyGuardians)
            return this.AIBuyCategoriesBase[(int)HackingResponse_MainCombatGuardiansByMark[EffectiveTechlevel]];

        // Each special roll selects its own by-mark table. The table entry is cast to int to index
        // AIBuyCategoriesBase.
        switch (RollType)
        {
            case Hacking_WildRollResultType.SwitchToZombieGuardianSpawn:
                return this.AIBuyCategoriesBase[(int)HackingResponse_ZombieByMark[EffectiveTechlevel]];
            case Hacking_WildRollResultType.SwitchToGravityGuardianSpawn:
                return this.AIBuyCategoriesBase[(int)HackingResponse_GravityByMark[EffectiveTechlevel]];
            case Hacking_WildRollResultType.SwitchToSniperGuardianSpawn:
                return this.AIBuyCategoriesBase[(int)HackingResponse_SniperByMark[EffectiveTechlevel]];
            case Hacking_WildRollResultType.SwitchToCombatGuardianSpawn:
                return this.AIBuyCategoriesBase[(int)HackingResponse_MainCombatGuardiansByMark[EffectiveTechlevel]];
            case Hacking_WildRollResultType.SwitchToRaidStarshipSpawn:
                return this.AIBuyCategoriesBase[(int)HackingResponse_RaidByMark[EffectiveTechlevel]];
        }

        // Any roll type not listed above, including the plain result, uses the normal by-mark
        // table.
        return this.AIBuyCategoriesBase[(int)HackingResponse_NormalByMark[EffectiveTechlevel]];
    }
    #endregion Hacking

    #region Waves

    /// <summary>
    /// Fires a normal wave when one has been forced or when enough strength has built up. It then
    /// schedules the announcement and hands the wave to WaveLogic. For a normal wave, every call
    /// adds the per-second gain to AccumulatedStrengthForNextWave, and the wave fires once that
    /// total reaches the current normal wave strength.
    /// </summary>
    private void CheckForWave()
    {
        //OK, so copy and reset the force wave stuff. Do that no matter what
        bool forceWaveOnNextCheckToUse = this.ForceWaveOnNextCheck;
        // The type and planet are copied from the stored force-wave fields whether or not a wave
        // is forced. They are passed to TriggerNormalWave in both cases.
        ForegroundObjectType fgObjectTypeToUse = this.ForceWaveFGObjectType;
        int planetToUse = this.ForceWavePlanetNumber;
        FInt amountToUse = (FInt)this.ForceWaveAmount;
        // The force fields are reset before any early return. A forced request is therefore used
        // up by exactly one call, and type or planet values set without the force flag are thrown
        // away.
        this.ForceWaveOnNextCheck = false;
        this.ForceWaveFGObjectType = ForegroundObjectType.None;
        this.ForceWavePlanetNumber = -1;
        this.ForceWaveAmount = -1;

        //now some calculation!
        FInt waveStrength;
        // A forced wave uses the stored amount as its strength and skips the timing gates, the
        // accumulator and the donated surplus.
        if (forceWaveOnNextCheckToUse)
        {
            waveStrength = amountToUse;
        }
        else
        {
            // Defenders get no normal waves during the first 20 seconds.
            if (Game.Instance.Options.Campaign.IsDefender && Game.Instance.GameSecond <= 20)
                return; //defenders can't wave until 20 seconds, to give them some time to repair

            if (Game.Instance.Options.AIMods[5] && !Game.Instance.Options.Campaign.IsDefender)
                return; //Never Waves not valid for defenders

            // The full normal strength is computed on every call. It is both the threshold for
            // firing and the value the accumulator is held at before waves begin.
            FInt normalWaveStrength = GetNormalWaveStrength(null);

            FInt minTimeBeforeWaves;
            if (Game.Instance.Options.Campaign.IsDefender)
                minTimeBeforeWaves = (FInt)20;
            else
            {
                // Before the first wave, the delay is (14 − difficulty) × 60 seconds. For example,
                // difficulty 7 gives 420 seconds. Player number 9's delay is then multiplied by a
                // further factor.
                minTimeBeforeWaves = (14 - this.AIDifficulty) * 60;
                if (Number == 9)
                    minTimeBeforeWaves *= FInt.FromParts(1,500);
            }
            
            // Until the delay has passed, the accumulator is pinned at the full threshold. The
            // first call after that adds one more second of gain and fires at once.
            if (Game.Instance.GameSecond < minTimeBeforeWaves)
            {
                this.AccumulatedStrengthForNextWave = normalWaveStrength;
                return;
            }

            // The gain per call is the base wave strength divided by the interval. The threshold,
            // however, is the full normal strength, so gaps between later waves can differ from
            // the interval.
            FInt amountToGainPerSecond = this.GetNormalWaveStrengthGainedPerSecond();
            this.AccumulatedStrengthForNextWave += amountToGainPerSecond;

            // Most calls end here, with the accumulator carried over to the next call.
            if (this.AccumulatedStrengthForNextWave < normalWaveStrength)
                return; //still not there

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                tempBuffer_WaveTimeOrCPACalculation.Clear();
                tempBuffer_WaveTimeOrCPACalculation.Add("= CheckForWave proceeding with wave for player ").Add(this.Number).Add(" because AccumulatedStrengthForNextWave is now >= normalWaveStrength")
                                                   .Add(" at Game Time: ").Add(Configuration.ToTimespanString(Game.Instance.GameSecond));
                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add("normalWaveStrength:").Add(normalWaveStrength.ReadableString);
                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add("AccumulatedStrengthForNextWave:").Add(AccumulatedStrengthForNextWave.ReadableString);

                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add(Environment.NewLine).Add("= computation of normalWaveStrength:");
                GetNormalWaveStrength(tempBuffer_WaveTimeOrCPACalculation);
                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add(Environment.NewLine).Add("= AccumulatedStrengthForNextWave (after the first wave) is based on, every second, adding ( baseWaveStrength / normalWaveIntervalInSeconds )");
                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add("computation of baseWaveStrength is the same as normalWaveStrength, but without the entry-point-multiplier and later stuff");
                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add(Environment.NewLine).Add("= computation of normalWaveIntervalInSeconds:");
                GetNumberOfSecondsBetweenNormalWaves(tempBuffer_WaveTimeOrCPACalculation);
                tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add(Environment.NewLine).Add("so, if you're curious, amountToGainPerSecond is ").Add(amountToGainPerSecond.ReadableString);
            }
            // The whole accumulated amount becomes the wave, including any amount past the
            // threshold. The accumulator then starts again from zero.
            waveStrength = this.AccumulatedStrengthForNextWave;
            this.AccumulatedStrengthForNextWave = Mat.Zero;

            // Reinforcement budget donated by other code is added to this wave once and then
            // cleared, so it is never counted twice.
            if (this.SurplusWaveStrengthDonatedFromReinforcements > Mat.Zero)
            {
                waveStrength += this.SurplusWaveStrengthDonatedFromReinforcements;
                this.SurplusWaveStrengthDonatedFromReinforcements = Mat.Zero;

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine).Add("since player.SurplusWaveStrengthDonatedFromReinforcements > 0 (from donated reinforcement budget that couldn't be used due to capping) :")
                                                        .Add(Environment.NewLine).Add("waveStrength += this.SurplusWaveStrengthDonatedFromReinforcements = ").Add(waveStrength.ReadableString);
                }
            }

            // The log buffer filled above is written to its own info file and then cleared. Only
            // normal waves are logged this way.
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                Configuration.WriteToInfoFile("LogicLog_AIMechanic_Waves_MainThread.txt", tempBuffer_WaveTimeOrCPACalculation.ToString());
                tempBuffer_WaveTimeOrCPACalculation.Clear();
            }
        }

        // A forced wave is announced for the next second. A normal wave uses the lead time from
        // GetNormalWaveAnnouncementLeadTime.
        int effectiveAnnouncementGameSecond;
        if (forceWaveOnNextCheckToUse)
            effectiveAnnouncementGameSecond = Game.Instance.GameSecond + 1;
        else
            effectiveAnnouncementGameSecond = Game.Instance.GameSecond + GetNormalWaveAnnouncementLeadTime();

        // At difficulty 8 or higher, only the first cross-planet attack in the inbound list is
        // considered. The new wave is pushed to at least 90 seconds after it emerges. For example,
        // an attack emerging at 5000 moves an announcement planned for 5030 to 5090.
        if (AIDifficulty >= (FInt)8)
        {
            for (int waveIndex = 0; waveIndex < Game.Instance.InboundWaves.Count; waveIndex++)
            {
                InboundWave wave = Game.Instance.InboundWaves[waveIndex];
                if (!wave.IsCrossPlanetAttack)
                    continue;
                int thatWavesArrival = wave.GameSecondToEmerge;
                if (effectiveAnnouncementGameSecond < thatWavesArrival + 90)
                    effectiveAnnouncementGameSecond = thatWavesArrival + 90;
                break; //don't look any further
            }
        }

        // Only normal waves can split. The player also needs the beachheads plot at intensity 1 or
        // more, and the random roll has to come out at 10 or below.
        bool doWaveSplit = false;
        if( !forceWaveOnNextCheckToUse
         && Game.Instance.Options.GetPlayerPlotIntensity( this.Number, AIPlot.EXP3_Beachheads ) >= 1
         && Game.Instance.GameRandomSim.Next( 0, 100 ) <= 10 )
        {
            doWaveSplit = true;
        }

        // The strength, announcement time, split flag and any forced type or planet all go to
        // WaveLogic, which builds the wave.
        WaveLogic.TriggerNormalWave(this, fgObjectTypeToUse, planetToUse, effectiveAnnouncementGameSecond, doWaveSplit, waveStrength, false, -1, "", WaveOverrideType.None);

        if (Game.Instance.Options.Campaign.IsDefender && Game.Instance.Options.Campaign.AIPPerWave > 0)
            IncrementAIProgression(Game.Instance.Options.Campaign.AIPPerWave, Language.Current.GetValue(Number == 8 ? "AIPChangeDescription_DefenderCampaignAI1" : "AIPChangeDescription_DefenderCampaignAI2"));
        // Saves how many eligible human planets exist right after this wave was announced. Other
        // code compares later counts against this value.
        this.NumberOfEntryPointsDetectedAfterAnnouncingLastWave = this.FindNumberOfWaveEligibleHumanPlanets();
        // The multiplier for the next wave is 1 plus a random step from 0 to 9, scaled by
        // difficulty.
        this.WaitingBasedMultiplierForNextNormalWave = Mat.One + FInt.FromParts(0,1) * AIDifficulty * Game.Instance.GameRandomSim.Next(0, 10);

        // The count goes up for forced and normal waves alike.
        this.TotalNormalWavesSentThusFar++;
    }

    /// <summary>
    /// Divides the base wave strength by the wave interval. For example, a base of 1260 with
    /// difficulty 7's 1260-second interval gives 1 per call. Both helpers are called without a log
    /// target, so nothing is logged.
    /// </summary>
    private FInt GetNormalWaveStrengthGainedPerSecond()
    {
        FInt totalWaveStrength = this.GetBaseWaveStrength( null );
        int normalWaveIntervalInSeconds = GetNumberOfSecondsBetweenNormalWaves(null);

        // The interval is an integer, so the division is of a fractional strength by whole
        // seconds.
        FInt amountToGainPerSecond = totalWaveStrength / normalWaveIntervalInSeconds;

        return amountToGainPerSecond;
    }

    /// <summary>
    /// Returns the normal gap between waves in seconds. If LogTarget is not null, each step is also
    /// written to it. The same result comes back whether or not logging is on.
    /// </summary>
    public int GetNumberOfSecondsBetweenNormalWaves(ZenmevelCharacterBuffer LogTarget)
    {
        int normalWaveIntervalInSeconds;

        // Defenders simply reuse the announcement lead time, so waves follow each other with no
        // extra gap.
        if (Game.Instance.Options.Campaign.IsDefender)
        {
            normalWaveIntervalInSeconds = GetNormalWaveAnnouncementLeadTime();
            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine)
                                .Add("since defender mode, interval = GetNormalWaveAnnouncementLeadTime() = ").Add(normalWaveIntervalInSeconds);
            }
        }
        else
        {
            // Other games use (14 − difficulty) × 180 seconds, floored. For example, difficulty 7
            // gives 1260 and difficulty 10 gives 720.
            normalWaveIntervalInSeconds = ( ( 14 - this.AIDifficulty ) * 3 * 60 ).IntValue;
            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine)
                                .Add("interval = floor( ( 14 - this.AIDifficulty ) * 3 * 60 ) = ").Add(normalWaveIntervalInSeconds);
            }
        }

        // The option that halves the interval is checked first and uses integer division, so 1260
        // becomes 630. If both options are set, the doubling one is ignored.
        if (Game.Instance.Options.AIMods[2])
        {
            normalWaveIntervalInSeconds = normalWaveIntervalInSeconds / 2;
            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine).Add("Due to AIModifier.DoubleWaves, interval /= 2 = ").Add(normalWaveIntervalInSeconds);
            }
        }
        else if (Game.Instance.Options.AIMods[3])
        {
            normalWaveIntervalInSeconds = normalWaveIntervalInSeconds * 2;
            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine).Add("Due to AIModifier.HalfWaves, interval *= 2 = ").Add(normalWaveIntervalInSeconds);
            }
        }

        // The AI type's multiplier is applied last and floored. For example, 630 × 1.5 gives 945.
        if (this.AITypeData.WaveIntervalMultiplier != Mat.One)
        {
            normalWaveIntervalInSeconds = (normalWaveIntervalInSeconds * this.AITypeData.WaveIntervalMultiplier).IntValue;
            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine).Add("Due to AITypeData.WaveIntervalMultiplier, interval *= ").Add(this.AITypeData.WaveIntervalMultiplier.ReadableString).Add(" = ").Add(normalWaveIntervalInSeconds);
            }
        }

        // The result is in whole seconds and is used both as the per-second divisor and in the
        // wave log.
        return normalWaveIntervalInSeconds;
    }

    #endregion Waves
}
