/*
 * Advances one side mission by a single game second. It reads TypeData and Stage, compares counts
 * of unit types on the first involved planet, and then changes Stage, writes journal entries,
 * grants rewards or keeps the starbases building. The state carried between calls lives on this
 * object: Stage, TimePassedCounter, EnemySpawnCounter, HighestExperienceValueOfEnemiesAtOnce,
 * EnclaveSpawnsLeft, NumberOfEnclavesSaved, and the per-unit build entries returned by
 * GetEntryForObject. New ships appear in two ways: directly through
 * Helper_SpawnMinorFactionOrFirstNormalPlayerUnit, or through Helper_DoQuasiBuildingIncrement
 * working through a base's queued batch. Random draws come from Game.Instance.GameRandomSim,
 * except at selection, which uses a local MersenneTwister, so the number and order of draws each
 * second decide the game's later rolls.
 */
using System;
using System.Linq;
using UnityEngine;
using Steamworks;

public partial class OffroadScenario
{
    /// <summary>
    /// Per-second state machine for one side mission. The outer switch selects the scenario type
    /// and the inner switch selects its stage. Each NotActive stage waits for its marker starbase
    /// on the first involved planet. It then advances the stage, writes a journal entry and spawns
    /// starting escorts. Each active stage checks for loss before win, and otherwise keeps the
    /// starbases producing. Only InvolvedPlanetIDs[0] is read once a scenario type is chosen.
    /// </summary>
    public void PerformPerGameSecondLogic()
    {
        // While the scenario under test is this one (and is a real scenario type), success rewards
        // are granted every game second until the third champion mark is unlocked. The scenario's
        // own stage logic below still runs afterwards.
        if (OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE == this.TypeData.Type && OffroadScenarioTypeData.TESTING_THIS_SCENARIO_TYPE != OffroadScenarioType.ScenarioNotYetSelected && OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked() < 3)
            OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, 1, 1, 1, Mat.One, true, true, true, true);

        // Both multipliers are filled by ComputeAllyAndEnemyStrengthMultiplier in the stages that
        // call it. Allied bases build with heroToEnemyMultiplier and hostile bases build with
        // enemyToHeroMultiplier.
        FInt enemyToHeroMultiplier, heroToEnemyMultiplier;
        // This flag is shared by every large-starbase build loop below.
        bool good;
        // There is no default case, so a scenario type not listed here gets no per-second work
        // from this switch. Only the testing reward above can still fire for it.
        switch (this.TypeData.Type)
        {
            // This case never touches Stage, so the newly picked type's inner switch later sees
            // whatever Stage was already stored.
            case OffroadScenarioType.ScenarioNotYetSelected:
                // Nothing is chosen until a hero unit stands on one of the involved planets. Until
                // then this case returns early each second, and the scenario stays unselected.
                if (this.Helper_GetNumberOfHeroUnitsOnAnyInvolvedPlanet() <= 0)
                    return; //Can't do anything yet

                //Otherwise: Let's get this one ready
                int seed = 0;
                // The stage cases below read InvolvedPlanetIDs[0] without this check, so they rely
                // on the list having at least one entry.
                if (this.InvolvedPlanetIDs.Count > 0)
                    seed = this.InvolvedPlanetIDs[0]; //We use the 0th one to set a predictable first random
                // The seed is the first involved planet ID plus half the map seed. For example,
                // planet 7 on map seed 1000 gives 7 + 500 = 507. The same planet on the same map
                // always makes the same pick, and the same planet on another map usually makes a
                // different one.
                seed += Game.Instance.MapRandomSeed >> 1; //And then we take half of the map's random first so it'll vary from match to match
                // This local generator is used for both the pick and the per-planet seeding below.
                // The order of those calls fixes which random values each one receives.
                MersenneTwister Sim = new MersenneTwister(seed);

                // A null result means no scenario type is eligible. The type then stays
                // ScenarioNotYetSelected, so the pick is retried every second while a hero is
                // present.
                OffroadScenarioTypeData pickedScenario = OffroadScenarioLogic.Instance.PickRandomScenarioTypeData(Sim, false);
                if (pickedScenario != null)
                {
                    // TypeData must be replaced before seeding, because from the next second the
                    // switch dispatches on the new type.
                    this.TypeData = pickedScenario;
                    // Seeding happens only here, once, in the second the type is picked. None of
                    // the stage cases below call DoSeedingLogicForPlanet again.
                    for (int i = 0; i < this.InvolvedPlanetIDs.Count; i++)
                    {
                        // Each involved ID is used directly as an index into
                        // Game.Instance.planets.
                        this.DoSeedingLogicForPlanet(Game.Instance.planets[this.InvolvedPlanetIDs[i]], Sim);
                    }
                }
                else
                {
                    // The existence check keeps the "no eligible scenarios" journal entry from
                    // being written again on each of those retries.
                    if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.OffroadScenario_NoEligibleScenariosToSpawn))
                        JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_NoEligibleScenariosToSpawn, seed);
                }
                break;
            // Miners are the side whose loss fails this mission, and marauders are the side that
            // must be destroyed.
            case OffroadScenarioType.HumanMinersVsHumanMarauders:
                // Only NotActive and _1_HeroArrived have cases. The Lost and _2_ stages reach no
                // code, so the mission goes quiet once it ends either way.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            // The first involved planet both gates the start and receives every
                            // escort.
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Only the large miner starbase gates the start. Small miner bases
                            // alone never start this scenario.
                            bool anyFound = (planet.GetCountOfType(ForegroundObjectType.HumanMinerStarbaseLarge) > 0);
                            // This break leaves only the inner switch. The outer break that
                            // follows ends the second with Stage still NotActive, so the check
                            // repeats next second.
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            // The stage advances before the escort loop, so the starting escorts
                            // are spawned exactly once.
                            this.Stage = OffroadScenarioStage.HumanMinersVsHumanMarauders_1_HeroArrived;

                            // The hero-arrived entry is written in the same second as the stage
                            // change, so it too appears only once.
                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanMinersVsHumanMarauders_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // Escorts are placed at each starbase's centre. A large base gets 1
                            // command, 2 advanced and 4 normal ships, and a small base gets 1
                            // advanced and 2 normal ships.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                // The escorts spawned in this loop are combat ships, which match
                                // none of the starbase cases. They cannot trigger further escorts
                                // even if they join FgPlayerUnits while the loop runs.
                                fg = planet.FgPlayerUnits[i];
                                // Every starbase on the planet gets escorts, hostile marauder
                                // bases included, so both sides start with ships in the same
                                // second.
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.HumanMinerStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanMinerStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerNormalCombatShip, 4);
                                        break;
                                    // Marauder bases receive the same counts as miner bases of the
                                    // same size. Each side therefore starts with 3 ships per small
                                    // base and 7 per large one.
                                    case ForegroundObjectType.HumanMarauderStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanMarauderStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    // This is the only running stage. It moves to the Lost stage when the miners'
                    // last base is gone, or to the _2_ stage when the marauders' last base is.
                    case OffroadScenarioStage.HumanMinersVsHumanMarauders_1_HeroArrived:

                        // The counter starts rising from the first active second, so it is at
                        // least 1 when the reward divides by it.
                        this.TimePassedCounter++;
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // The strength multipliers are computed every second from the current
                            // planet state, before any build step uses them.
                            this.ComputeAllyAndEnemyStrengthMultiplier(planet, FInt.FromParts(0, 200), FInt.FromParts(0, 500), 7, 7, out heroToEnemyMultiplier, out enemyToHeroMultiplier);

                            // A base of either size keeps the miners alive. The start needed a
                            // large base, but once the mission is running one small base is
                            // enough.
                            bool anyMinerBasesLeft = (planet.GetCountOfType(ForegroundObjectType.HumanMinerStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.HumanMinerStarbaseLarge) > 0);
                            // Loss is checked before win. If both sides lose their last base in
                            // the same second, the scenario counts as lost.
                            if (!anyMinerBasesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.HumanMinersVsHumanMarauders_Lost_MinersDestroyed;
                                // No case handles the Lost stage, so from the next second the
                                // miners' bases get no more build points from this method.
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanMinersVsHumanMarauders_Lost_MinersDestroyed, planet.PlanetNumber);
                            }
                            else
                            {
                                // Either marauder base size counts, so a lone small marauder base
                                // keeps the fight going.
                                bool anyMaraudersLeft = (planet.GetCountOfType(ForegroundObjectType.HumanMarauderStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.HumanMarauderStarbaseLarge) > 0);
                                if (!anyMaraudersLeft)
                                {
                                    //SUCCESS!
                                    FInt multiplier = (FInt)2100 / this.TimePassedCounter;
                                    // The cap applies to every win at a count of 420 or less,
                                    // since 2100 / 420 = 5.
                                    if (multiplier > 5) multiplier = 5;
                                    // The four flags that follow the multiplier differ by
                                    // scenario. In this scenario only the first flag is set.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, 1, 0, multiplier, true, false, false, false);

                                    // Moving to a stage that no case handles ends all per-second
                                    // work for this scenario.
                                    this.Stage = OffroadScenarioStage.HumanMinersVsHumanMarauders_2_MaraudersDestroyed;
                                    // Journal entry types are numbered one below the stages they
                                    // go with: stage _2_ writes entry _1_, just as stage _1_ came
                                    // with entry _0_.
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanMinersVsHumanMarauders_1_MaraudersDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    //The battle continues!
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        // Each unit is matched by its current type every second.
                                        // Combat ships and other units match no case and keep
                                        // their own orders.
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            case ForegroundObjectType.HumanMinerStarbaseSmall:
                                                {
                                                    // The entry is this base's own build state. It is
                                                    // kept between seconds, so a batch started in one
                                                    // second carries on in the next.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    // A small base builds one randomly chosen ship at a
                                                    // time and gains only 1 point per second. The
                                                    // numbers passed after each ship type are handed to
                                                    // the helper as given.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanMinerNormalCombatShip, 50, 16, ForegroundObjectType.HumanMinerAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);                                            
                                                    // A small base gains the same 1 point whatever the
                                                    // strength multipliers are, so only large bases
                                                    // respond to the balance of strength.
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanMinerStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    // good is reset for each large base, because the
                                                    // previous base's loop always leaves it false.
                                                    good = true;
                                                    // The loop repeats only when the increment has
                                                    // emptied the queue (the batch finished). A fresh
                                                    // batch is then chosen and advanced in the same
                                                    // second, and the loop stops once a batch is still
                                                    // in progress.
                                                    while (good)
                                                    {
                                                        // A new batch is picked only when nothing is queued,
                                                        // so a batch in progress is never replaced by a
                                                        // fresh roll.
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                            // Rolls below 34 queue the first batch, 34 to 66 the
                                                            // second, and 67 to 99 the third. Each roll is drawn
                                                            // from the shared GameRandomSim.
                                                            if (ship < 34)
                                                            {
                                                                // First batch: 3 command, 3 advanced and 3 normal
                                                                // ships, 9 in all. Two command ships come first in
                                                                // the queue and the third comes last.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                // This goal is the build points the whole queued
                                                                // batch needs.
                                                                entry.AccumulatedQuasiBuildPointGoal = 4020;
                                                            }
                                                            else if (ship < 67)
                                                            {
                                                                // Second batch: 2 command, 6 advanced and 4 normal
                                                                // ships, 12 in all, with a command ship at each end
                                                                // of the queue.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                // The second batch holds more ships than the first
                                                                // but has a lower goal, 3940 against 4020.
                                                                entry.AccumulatedQuasiBuildPointGoal = 3940;
                                                            }
                                                            else if (ship < 100)
                                                            {
                                                                // Third batch: 2 command, 3 advanced and 11 normal
                                                                // ships, 16 in all. It has the most ships and the
                                                                // highest goal, 4040.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMinerCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4040;
                                                            }
                                                        }
                                                        // Build speed is ten times the strength multiplier,
                                                        // with a floor of 20. For example, 3.5 gives 35,
                                                        // while 1.2 gives 12 and is raised to 20.
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < 20)
                                                            pointsToAdd = 20;
                                                        // As a worked figure, the 4040-point goal equals 202
                                                        // increments of the 20-point floor, or about 116
                                                        // increments of 35.
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        // Each extra pass of the loop rolls a new batch from
                                                        // GameRandomSim, so a second in which a batch
                                                        // finishes takes one more random draw.
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Marauder small bases get the same numbers as miner
                                            // small bases, so small bases on both sides build
                                            // alike.
                                            case ForegroundObjectType.HumanMarauderStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanMarauderNormalCombatShip, 50, 16, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanMarauderStarbaseLarge:
                                                {
                                                    // Hostile large bases run the same batch loop, with
                                                    // the same three batches and goals, as the miners'
                                                    // large bases. Only the multiplier they read
                                                    // differs.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                            // Same bands as the miners' roll: below 34, 34 to
                                                            // 66, and 67 to 99.
                                                            if (ship < 34)
                                                            {
                                                                // First marauder batch: 3 command, 3 advanced and 3
                                                                // normal ships, goal 4020.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4020;
                                                            }
                                                            else if (ship < 67)
                                                            {
                                                                // Second marauder batch: 2 command, 6 advanced and 4
                                                                // normal ships, goal 3940.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 3940;
                                                            }
                                                            else if (ship < 100)
                                                            {
                                                                // Third marauder batch: 2 command, 3 advanced and 11
                                                                // normal ships, goal 4040.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.HumanMarauderCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4040;
                                                            }
                                                        }
                                                        // Hostile large bases use the mirrored multiplier,
                                                        // so the two sides' build rates follow the current
                                                        // balance of strength.
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        // The marauders' floor of 20 matches the miners'.
                                                        // Whenever both multipliers are below 2, both sides
                                                        // build at the same 20 points.
                                                        if (pointsToAdd < 20)
                                                            pointsToAdd = 20;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // Refugees are the side to protect. The Astrid and Dark Spire factions must both be
            // destroyed, in either order.
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
                // The handled stages are NotActive, _1_, _2a_ and _2b_. The Lost stage and _3_
                // have no case.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            // The first involved planet gates the start and receives every escort.
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Only the large refugee starbase gates the start of this scenario.
                            bool anyFound = (planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseLarge) > 0);
                            // This leaves Stage at NotActive, so the large refugee base is looked
                            // for again next second.
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            // Stage changes before the escort loop, so no later second can spawn
                            // these escorts again.
                            this.Stage = OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVsNeinzulAstridsVsDarkSpire_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // All six base types, allied and hostile, receive their escorts in
                            // this one pass.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 4);
                                        break;
                                    // Astrid bases get the same 3-ship and 7-ship escorts as the
                                    // refugees. So do the Dark Spire bases below.
                                    case ForegroundObjectType.NeinzulAstridStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.NeinzulAstridStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.DarkSpireStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.DarkSpireStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    // Three stages share the same per-second body. The inner switch below handles
                    // their different win steps.
                    case OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_1_HeroArrived:
                    case OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2a_AstridsDestroyedFirst:
                    case OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2b_DarkSpireDestroyedFirst:
                        
                        // The counter rises in all three shared stages, so the reward time runs
                        // from the start of the fight, not from when the first enemy faction fell.
                        this.TimePassedCounter++;
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // The first four arguments differ from the miners scenario and change
                            // how strongly each side's build rate responds to the balance of
                            // strength.
                            this.ComputeAllyAndEnemyStrengthMultiplier(planet, FInt.FromParts(0, 200), (FInt)1, 5, 8, out heroToEnemyMultiplier, out enemyToHeroMultiplier);

                            // The check covers refugee bases of either size, so one small refugee
                            // base keeps the mission alive.
                            bool anyMinerBasesLeft = (planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseLarge) > 0);
                            // The refugee loss check runs before any enemy check, so losing the
                            // refugees overrides progress made in the same second.
                            if (!anyMinerBasesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_Lost_RefugeesDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVsNeinzulAstridsVsDarkSpire_Lost_RefugeesDestroyed, planet.PlanetNumber);
                            }
                            else
                            {
                                // Only the _2a_ and _2b_ cases can set this flag, so victory
                                // always comes at least one second after the stage first leaves
                                // _1_.
                                bool didIncrementToNextStageOrVictory = false;
                                switch (this.Stage)
                                {
                                    case OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_1_HeroArrived:
                                        // Either Astrid base size keeps that faction counted as
                                        // present.
                                        bool anyAstridLeft = (planet.GetCountOfType(ForegroundObjectType.NeinzulAstridStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.NeinzulAstridStarbaseLarge) > 0);
                                        // Whichever enemy faction is wiped out first fixes the
                                        // stage path (2a or 2b) and its journal entry. If both are
                                        // gone in the same second, the Astrid branch wins, and the
                                        // Dark Spire check waits until the next second.
                                        if (!anyAstridLeft)
                                        {
                                            this.Stage = OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2a_AstridsDestroyedFirst;
                                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVsNeinzulAstridsVsDarkSpire_1a_AstridsDestroyedFirst, planet.PlanetNumber);
                                        }
                                        else
                                        {
                                            bool anyDarkSpireLeft = (planet.GetCountOfType(ForegroundObjectType.DarkSpireStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.DarkSpireStarbaseLarge) > 0);
                                            if (!anyDarkSpireLeft)
                                            {
                                                // Reaching _2b_ means the Dark Spire fell while at
                                                // least one Astrid base still stood.
                                                this.Stage = OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2b_DarkSpireDestroyedFirst;
                                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVsNeinzulAstridsVsDarkSpire_1b_DarkSpireDestroyedFirst, planet.PlanetNumber);
                                            }
                                        }
                                        break;
                                    // Stage _2a_ waits only for the last Dark Spire base. The
                                    // Astrid count is not checked again here.
                                    case OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2a_AstridsDestroyedFirst:
                                        bool anyDarkSpireLeftB = (planet.GetCountOfType(ForegroundObjectType.DarkSpireStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.DarkSpireStarbaseLarge) > 0);
                                        if (!anyDarkSpireLeftB)
                                        {
                                            // Victory needs both enemy factions gone. The stage
                                            // path records only which faction fell first.
                                            didIncrementToNextStageOrVictory = true;
                                        }
                                        break;
                                    // Mirror of _2a_: the Dark Spire is gone, and only Astrid
                                    // bases remain to be counted.
                                    case OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2b_DarkSpireDestroyedFirst:
                                        bool anyAstridLeftB = (planet.GetCountOfType(ForegroundObjectType.NeinzulAstridStarbaseSmall) > 0 || planet.GetCountOfType(ForegroundObjectType.NeinzulAstridStarbaseLarge) > 0);
                                        if (!anyAstridLeftB)
                                        {
                                            didIncrementToNextStageOrVictory = true;
                                        }
                                        break;
                                }
                                if (didIncrementToNextStageOrVictory)
                                {
                                    //SUCCESS!
                                    FInt multiplier = (FInt)2400 / this.TimePassedCounter;
                                    if (multiplier > 5) multiplier = 5;
                                    // Both offsets are 1 here, where the miners' mission passed 1
                                    // and 0. The second flag is the one set.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, 1, 1, multiplier, false, true, false, false);

                                    // Stage _3_ has no case, so this ends the mission's per-second
                                    // work after success.
                                    this.Stage = OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_3_EnemiesDestroyed;
                                    // Entry _2_ goes with stage _3_, following the one-below
                                    // numbering.
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVsNeinzulAstridsVsDarkSpire_2_EnemiesDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    //The battle continues!
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        // Production continues in every shared stage. A faction
                                        // already destroyed has no bases left for these cases to
                                        // match.
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    // Refugee small bases use the same numbers as the
                                                    // miners' small bases in the previous mission.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 50, 16, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Refugee large bases roll the same three batches and
                                            // goals as the miners' large bases, and build with
                                            // heroToEnemyMultiplier.
                                            case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                            // Bands as elsewhere: below 34, 34 to 66, and 67 to
                                                            // 99.
                                                            if (ship < 34)
                                                            {
                                                                // First refugee batch: 3 command, 3 advanced and 3
                                                                // normal ships, goal 4020.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4020;
                                                            }
                                                            else if (ship < 67)
                                                            {
                                                                // Second refugee batch: 2 command, 6 advanced and 4
                                                                // normal ships, goal 3940.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 3940;
                                                            }
                                                            else if (ship < 100)
                                                            {
                                                                // Third refugee batch: 2 command, 3 advanced and 11
                                                                // normal ships, goal 4040.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4040;
                                                            }
                                                        }
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        // Refugee large bases here have a floor of 30
                                                        // points, higher than the floor of 20 used for their
                                                        // enemies.
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        // At the floor of 30, the 4020-point first batch
                                                        // equals 134 increments.
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Astrid small bases use the same numbers as every
                                            // other small base in this mission.
                                            case ForegroundObjectType.NeinzulAstridStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.NeinzulAstridNormalCombatShip, 50, 16, ForegroundObjectType.NeinzulAstridAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Astrid large bases roll smaller batches than the
                                            // refugees and build with enemyToHeroMultiplier.
                                            case ForegroundObjectType.NeinzulAstridStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                            if (ship < 34)
                                                            {
                                                                // First Astrid batch: 3 command, 1 advanced and 1
                                                                // normal ship, 5 in all, goal 3020.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                // Astrid and Dark Spire large batches are shorter,
                                                                // with goals near 3000 instead of 4000.
                                                                entry.AccumulatedQuasiBuildPointGoal = 3020;
                                                            }
                                                            else if (ship < 67)
                                                            {
                                                                // Second Astrid batch: 2 command, 4 advanced and 2
                                                                // normal ships, 8 in all, goal 2940.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 2940;
                                                            }
                                                            else if (ship < 100)
                                                            {
                                                                // Third Astrid batch: 2 command, 2 advanced and 7
                                                                // normal ships, 11 in all, with the highest goal of
                                                                // the three, 3060.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.NeinzulAstridCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 3060;
                                                            }
                                                        }
                                                        // The floor here is 20. At that rate the 2940-point
                                                        // batch equals 147 increments.
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < 20)
                                                            pointsToAdd = 20;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Dark Spire small bases use the same numbers as the
                                            // Astrid and refugee small bases.
                                            case ForegroundObjectType.DarkSpireStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.DarkSpireNormalCombatShip, 50, 16, ForegroundObjectType.DarkSpireAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Dark Spire large bases roll exactly the Astrid
                                            // batches and goals, and also build with
                                            // enemyToHeroMultiplier.
                                            case ForegroundObjectType.DarkSpireStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                            if (ship < 34)
                                                            {
                                                                // First Dark Spire batch: 3 command, 1 advanced and
                                                                // 1 normal ship, goal 3020.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 3020;
                                                            }
                                                            else if (ship < 67)
                                                            {
                                                                // Second Dark Spire batch: 2 command, 4 advanced and
                                                                // 2 normal ships, goal 2940.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 2940;
                                                            }
                                                            else if (ship < 100)
                                                            {
                                                                // Third Dark Spire batch: 2 command, 2 advanced and
                                                                // 7 normal ships, goal 3060.
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.DarkSpireCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 3060;
                                                            }
                                                        }
                                                        // Both hostile factions share the floor of 20 and
                                                        // the same multiplier, so equal bases of the two
                                                        // build at equal speed.
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < 20)
                                                            pointsToAdd = 20;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // The Mourners must survive while the prisons and their detained ships are cleared.
            // This mission keeps no time count and computes no strength multipliers. Its reward
            // comes from HighestExperienceValueOfEnemiesAtOnce.
            case OffroadScenarioType.MournersArcade:
                // Only NotActive and _1_ are handled. The Lost and _2_ stages end the mission's
                // per-second work.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // The scenario starts only when a small Mourner starbase is present.
                            // Its escort is the full command, advanced and normal set.
                            bool anyFound = (planet.GetCountOfType(ForegroundObjectType.NeinzulMournerStarbaseSmall) > 0);
                            // Stage stays NotActive, so the small Mourner base is looked for again
                            // next second.
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.MournersArcade_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_MournersArcade_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // Only small Mourner bases receive escorts. Prisons and any other
                            // units on the planet get none.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.MournersArcade_1_HeroArrived:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];

                            // Losing every Mourner base fails the scenario. Any dimensional
                            // prisons still on the planet are then removed.
                            bool anyMinerBasesLeft = (planet.GetCountOfType(ForegroundObjectType.NeinzulMournerStarbaseSmall) > 0);
                            // Loss needs every small Mourner base gone. No other unit type counts
                            // toward survival.
                            if (!anyMinerBasesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.MournersArcade_Lost_MournersDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_MournersArcade_Lost_MournersDestroyed, planet.PlanetNumber);
                                // Prison removal follows the stage change and journal entry. The
                                // Lost stage has no case, so this removal runs only once.
                                this.RemoveAllOfType(planet, ForegroundObjectType.DimensionalPrisonController, true);
                            }
                            else
                            {
                                // Victory needs no prison controllers and no detained ships at the
                                // same time. Either one alone keeps the fight going.
                                bool anyPrisonsLeft = (planet.GetCountOfType(ForegroundObjectType.DimensionalPrisonController) > 0);
                                // BuyCategories 146 to 148 are read as the detained-ship
                                // categories. Any surviving unit of those types blocks victory.
                                bool anyDetainedShipsLeft = (planet.GetCountOfTypes(DatabaseContent.BuyCategories[146].SubTypes) > 0 || planet.GetCountOfTypes(DatabaseContent.BuyCategories[147].SubTypes) > 0 || planet.GetCountOfTypes(DatabaseContent.BuyCategories[148].SubTypes) > 0);
                                if (!anyPrisonsLeft && !anyDetainedShipsLeft)
                                {
                                    // The reward follows the peak enemy experience value seen at
                                    // once, divided by 1000 and capped at 5. For example, a peak
                                    // of 2500 gives 2.5, which adds 1 marauder offset and raises
                                    // the miner offset to 2.
                                    FInt multiplier = (FInt)this.HighestExperienceValueOfEnemiesAtOnce / (FInt)1000;
                                    // The cap is reached at a peak of 5000.
                                    if (multiplier > 5) multiplier = 5;
                                    // Tiers from the peak: below 1000 gives offsets 1 and 0, 1000
                                    // to 1999 gives 1 and 1, 2000 to 3999 gives 2 and 1, and 4000
                                    // or more gives 3 and 1.
                                    int minerOffset = 1;
                                    int marauderOffset = 0;
                                    if (multiplier >= 1)
                                        marauderOffset++;
                                    if (multiplier >= 2)
                                        minerOffset++;
                                    if (multiplier >= 4)
                                        minerOffset++;
                                    // The multiplier passed is the same capped value that set the
                                    // tiers. Only the third flag is set.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, minerOffset, marauderOffset, multiplier, false, false, true, false);

                                    // Stage _2_ has no case, so the prisons, ships and peak are
                                    // not touched again.
                                    this.Stage = OffroadScenarioStage.MournersArcade_2_PrisonsAndPrisonersCleared;
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_MournersArcade_1_PrisonsAndPrisonersCleared, planet.PlanetNumber);
                                }
                                else
                                {
                                    // At most one prison dies per second, and only after every
                                    // detained ship is gone. The prisons therefore fall one by one
                                    // over successive seconds.
                                    bool killedPrison = false;
                                    // This sum restarts at zero each second, so it measures what
                                    // is on the planet now, not what has ever arrived.
                                    int currentHighestExperienceValueFound = 0;
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        // Units already marked for removal are skipped so they
                                        // neither build, die twice nor add experience.
                                        if (fg.ToBeRemoved)
                                            continue;
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    // The Mourner small base here uses 60, 12, 100 and
                                                    // 24, not the 50, 16, 80 and 34 given to small bases
                                                    // in the earlier missions.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.NeinzulMournerNormalCombatShip, 60, 12, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 100, 24, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // The detained-ship test uses the count taken before
                                            // this loop, so it cannot change while the loop runs.
                                            case ForegroundObjectType.DimensionalPrisonController:
                                                if (!anyDetainedShipsLeft && !killedPrison)
                                                {
                                                    fg.Die(DeathCause.OffroadScenario_DimensionalPrison, null);
                                                    killedPrison = true;
                                                }
                                                break;
                                            case ForegroundObjectType.NeinzulMournerNormalCombatShip:
                                            case ForegroundObjectType.NeinzulMournerAdvancedCombatShip:
                                            case ForegroundObjectType.NeinzulMournerCommandShip:
                                                // Mourner ships about to take a wormhole have their
                                                // commands cleared, which keeps them on this planet.
                                                if (fg.CurrentCommands != null && fg.CurrentCommands.Count > 0 && fg.CurrentCommands[0].Type == UnitCommandType.Wormhole)
                                                    fg.ClearCommands(true, false, false, true);
                                                break;
                                            default:
                                                // Every other unit with an experience value adds to
                                                // this second's total. The total is compared with
                                                // the stored peak below, so the peak only ever
                                                // grows.
                                                if (fg.UnitData.Immutable.WorthThisManyExperiencePoints > 0)
                                                    currentHighestExperienceValueFound += fg.UnitData.Immutable.WorthThisManyExperiencePoints;
                                                break;
                                        }
                                    }
                                    if (currentHighestExperienceValueFound > this.HighestExperienceValueOfEnemiesAtOnce)
                                        this.HighestExperienceValueOfEnemiesAtOnce = currentHighestExperienceValueFound;
                                }
                            }
                        }
                        break;
                }
                break;
            // The Gray Spire must survive gatling waves that arrive from the side of the planet
            // facing its normal-space neighbour. Victory comes only after the spawning period,
            // with every gatling gone.
            case OffroadScenarioType.GraySpireArcade:
                // Only NotActive and _1_ are handled.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Either Gray Spire base size starts this scenario.
                            bool anyFound = (planet.GetCountOfType(ForegroundObjectType.GraySpireStarbaseLarge) > 0 || planet.GetCountOfType(ForegroundObjectType.GraySpireStarbaseSmall) > 0);
                            // Stage stays NotActive, so the check repeats next second.
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.GraySpireArcade_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_GraySpireArcade_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // Large bases get 1 command, 2 advanced and 4 normal ships, and small
                            // ones 1 advanced and 2 normal, as in the other missions.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.GraySpireStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.GraySpireStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireNormalCombatShip, 2);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.GraySpireArcade_1_HeroArrived:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Either base size keeps the mission running.
                            bool anyMinerBasesLeft = (planet.GetCountOfType(ForegroundObjectType.GraySpireStarbaseLarge) > 0 || planet.GetCountOfType(ForegroundObjectType.GraySpireStarbaseSmall) > 0);
                            if (!anyMinerBasesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.GraySpireArcade_Lost_GraySpireDestroyed;
                                // The loss entry is written before any gatlings are spawned. Both
                                // happen only once, because the Lost stage has no case.
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_GraySpireArcade_Lost_GraySpireDestroyed, planet.PlanetNumber);

                                //The boss can't actually attack anymore, so let's spawn a malfunctioning dyson particle gatling thing, just out of range of the normal space neighbor
                                Planet normalNeighbor = this.GetNormalSpaceNeighborToPlanet(planet);
                                // Without a normal-space neighbour, or without a wormhole to it,
                                // the loss still stands but no gatlings are spawned.
                                if (normalNeighbor != null)
                                {
                                    OtherObject wormhole = planet.GetWormholeToPlanet(normalNeighbor);
                                    if (wormhole != null)
                                    {
                                        // Spawn points lie on a circle of radius 60000 around the
                                        // planet centre, in the wormhole's direction with a random
                                        // offset of about ±22 degrees.
                                        FInt angle = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                                        // The random offset is drawn from GameRandomSim only when
                                        // both the neighbour and the wormhole exist.
                                        FInt spawnAngle = this.SafeAddAngle(angle, Game.Instance.GameRandomSim.Next(-22, 22));
                                        ZenmevelPoint spawnPoint = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 60000, spawnAngle);
                                        // Ten gatlings appear together at one point on that
                                        // circle.
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.MalfunctioningDysonGatling, 10);
                                    }
                                }
                            }
                            else
                            {
                                //ongoing. Spawn stuff!
                                int currentMalfunctionsThere = planet.GetCountOfType(ForegroundObjectType.MalfunctioningDysonGatling);
                                // Waves run for the first 480 counted seconds. After that, victory
                                // needs every gatling destroyed.
                                int totalSecondsToSpawnOver = 480;
                                if (this.TimePassedCounter < totalSecondsToSpawnOver)
                                {
                                    // The counter stops rising at 480, so from then on every
                                    // second takes the else branch below.
                                    this.TimePassedCounter++;
                                    // Progress rises linearly from 1 to 3 over the 480 seconds.
                                    // For example, 240 seconds gives 1 + 240 / 480 × 2 = 2.
                                    FInt progress = Mat.One + (FInt)this.TimePassedCounter / (FInt)totalSecondsToSpawnOver * 2;
                                    // The target population is 5 × difficulty × progress. For
                                    // example, difficulty 1 at progress 2 gives 10 gatlings.
                                    int desiredCount = (5 * this.GetDifficultyMultiplier() * progress).IntValue;
                                    // IntValue drops the fraction. For example, at a count of 1
                                    // and difficulty 1, 5 × (1 + 2 / 480) gives 5.02, so the
                                    // target is 5.
                                    if (currentMalfunctionsThere < desiredCount)
                                    {
                                        // A missing neighbour or wormhole skips the spawn for this
                                        // second, and EnemySpawnCounter does not rise either.
                                        Planet normalNeighbor = this.GetNormalSpaceNeighborToPlanet(planet);
                                        if (normalNeighbor != null)
                                        {
                                            OtherObject wormhole = planet.GetWormholeToPlanet(normalNeighbor);
                                            if (wormhole != null)
                                            {
                                                FInt angle = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                                                // Each spawn tick draws one angle offset from
                                                // GameRandomSim.
                                                FInt spawnAngle = this.SafeAddAngle(angle, Game.Instance.GameRandomSim.Next(-22, 22));
                                                ZenmevelPoint spawnPoint = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 60000, spawnAngle);
                                                // The per-second cap is one gatling per 10 elapsed
                                                // seconds. Before second 10 this is 0, so nothing
                                                // spawns, although EnemySpawnCounter still rises.
                                                int wavesAtOnce = this.TimePassedCounter / 10;
                                                // For example, at a count of 100 and difficulty 2
                                                // the target is 14. With 3 present, 11 are wanted,
                                                // and the cap of 10 trims that to 10.
                                                int countToSpawn = desiredCount - currentMalfunctionsThere;
                                                if (countToSpawn > wavesAtOnce)
                                                    countToSpawn = wavesAtOnce;
                                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.MalfunctioningDysonGatling, countToSpawn);
                                                // EnemySpawnCounter counts spawn ticks and sets the
                                                // reward below.
                                                this.EnemySpawnCounter++; //Now the stage ends sooner
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Victory is checked only after the spawning period, so
                                    // clearing every gatling early does not end the mission.
                                    if (currentMalfunctionsThere <= 0)
                                    {
                                        // The reward is spawn ticks / 22, capped at 5. For
                                        // example, 66 ticks give 3, which adds 1 to both the miner
                                        // and marauder offsets.
                                        FInt multiplier = (FInt)this.EnemySpawnCounter / (FInt)22;
                                        // At most one tick is counted per second over 480 seconds,
                                        // so the cap of 5, which needs 110 ticks, can be reached.
                                        if (multiplier > 5) multiplier = 5;
                                        // Tiers: a multiplier below 2 gives offsets 1 and 0, 2 up
                                        // to 3 gives 2 and 0, and 3 or more gives 2 and 1.
                                        int minerOffset = 1;
                                        int marauderOffset = 0;
                                        if (multiplier >= 2)
                                            minerOffset++;
                                        if (multiplier >= 3)
                                            marauderOffset++;
                                        // Only the fourth flag is set in this mission.
                                        OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, minerOffset, marauderOffset, multiplier, false, false, false, true);

                                        //give a defensive gatling here that will be player controlled
                                        int count = (5 * multiplier).IntValue;
                                        // The defensive gatlings spawn at the fixed point (1000,
                                        // 1000), not beside a base.
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, ZenmevelPoint.Create(1000, 1000), ForegroundObjectType.PlayerControlledDysonGatling, count);

                                        // Stage _2_ has no case, so this is the mission's last
                                        // per-second work.
                                        this.Stage = OffroadScenarioStage.GraySpireArcade_2_MalfunctionsStopped;
                                        JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_GraySpireArcade_1_MalfunctionsStopped, planet.PlanetNumber);
                                        // This break leaves the stage switch, so the production
                                        // loop below is skipped on the victory second.
                                        break;
                                    }
                                }
                                // Production and the wormhole hold run in every second of this
                                // stage, both during the spawning period and after it, until the
                                // victory second.
                                ForegroundObject fg;
                                OffroadScenarioObjectEntry entry;
                                for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                {
                                    fg = planet.FgPlayerUnits[i];
                                    if (fg.ToBeRemoved)
                                        continue;
                                    switch (fg.UnitData.Immutable.Type)
                                    {
                                        // Small Gray Spire bases use the same numbers as the
                                        // Mourners' small bases.
                                        case ForegroundObjectType.GraySpireStarbaseSmall:
                                            entry = this.GetEntryForObject(fg);
                                            this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.GraySpireNormalCombatShip, 60, 12, ForegroundObjectType.GraySpireAdvancedCombatShip, 100, 24, ForegroundObjectType.None, 0, 0);
                                            this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                            break;
                                        case ForegroundObjectType.GraySpireStarbaseLarge:
                                            entry = this.GetEntryForObject(fg);
                                            // The large Gray Spire base can also roll command
                                            // ships and gains 2 points per second instead of 1.
                                            this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.GraySpireNormalCombatShip, 60, 12, ForegroundObjectType.GraySpireAdvancedCombatShip, 90, 24, ForegroundObjectType.GraySpireCommandShip, 100, 72);
                                            this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 2);
                                            break;
                                        // Gray Spire ships are held on the planet in the same way
                                        // as the Mourners' ships in the arcade mission.
                                        case ForegroundObjectType.GraySpireNormalCombatShip:
                                        case ForegroundObjectType.GraySpireAdvancedCombatShip:
                                        case ForegroundObjectType.GraySpireCommandShip:
                                            if (fg.CurrentCommands != null && fg.CurrentCommands.Count > 0 && fg.CurrentCommands[0].Type == UnitCommandType.Wormhole)
                                                fg.ClearCommands(true, false, false, true);
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // The refugees must survive while the architect bases, and the colony ships they bring
            // in, are destroyed. A loss leaves a large colony-ship force behind.
            case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips:
                // Only NotActive and _1_ are handled.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Either refugee base size starts this scenario. The architects' small
                            // base gets the full three-ship escort.
                            bool anyFound = (planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseLarge) > 0 || planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseSmall) > 0);
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.ZenithRefugeesVZenithArchitectsAndColonyShips_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVZenithArchitectsAndColonyShips_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // Refugee bases of both sizes and the small architect base receive
                            // escorts. The large architect base has no case in this mission.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 2);
                                        break;
                                    // The small architect base gets the full 1, 2 and 4 escort,
                                    // where small bases elsewhere get 1 and 2.
                                    case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.ZenithRefugeesVZenithArchitectsAndColonyShips_1_HeroArrived:
                        // The counter rises every second of this stage. It sets both the reward
                        // and the timing of the colony waves below.
                        this.TimePassedCounter++;
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];

                            // Either refugee base size keeps the mission alive.
                            bool anyHeroBasesLeft = (planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseLarge) > 0 || planet.GetCountOfType(ForegroundObjectType.ZenithRefugeeStarbaseSmall) > 0);
                            if (!anyHeroBasesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.ZenithRefugeesVZenithArchitectsAndColonyShips_Lost_RefugeesDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVZenithArchitectsAndColonyShips_Lost_RefugeesDestroyed, planet.PlanetNumber);

                                //The boss can't actually attack anymore, so let's spawn a colony ship set, just out of range of the normal space neighbor
                                Planet normalNeighbor = this.GetNormalSpaceNeighborToPlanet(planet);
                                if (normalNeighbor != null)
                                {
                                    OtherObject wormhole = planet.GetWormholeToPlanet(normalNeighbor);
                                    if (wormhole != null)
                                    {
                                        FInt angle = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                                        FInt spawnAngle = this.SafeAddAngle(angle, Game.Instance.GameRandomSim.Next(-22, 22));
                                        ZenmevelPoint spawnPoint = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 60000, spawnAngle);
                                        // After a loss, 200 colony ships are spawned near the
                                        // wormhole side. The same neighbour and wormhole checks
                                        // apply.
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.MysteriousColonyShip, 200);
                                    }
                                }
                            }
                            else
                            {
                                // Only the small architect base type is counted, matching the
                                // escort cases above.
                                bool anyArchitectsLeft = (planet.GetCountOfType(ForegroundObjectType.ZenithArchitectStarbaseSmall) > 0);
                                bool anyColonyShipsLeft = (planet.GetCountOfType(ForegroundObjectType.MysteriousColonyShip) > 0);
                                // Victory needs the architect bases and every colony ship gone.
                                if (!anyArchitectsLeft && !anyColonyShipsLeft)
                                {
                                    //SUCCESS!
                                    FInt multiplier = (FInt)900 / this.TimePassedCounter;
                                    if (multiplier > 5) multiplier = 5;
                                    // Same offsets and flags as the three-faction refugee mission.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, 1, 1, multiplier, false, true, false, false);

                                    // Stage _2_ has no case, so production and colony waves stop
                                    // here.
                                    this.Stage = OffroadScenarioStage.ZenithRefugeesVZenithArchitectsAndColonyShips_2_ArchitectsDestroyed;
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_ZenithRefugeesVZenithArchitectsAndColonyShips_1_ArchitectsDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    // Colony waves come every 5 seconds (counts 1, 6, 11 and so
                                    // on) while any architect base remains, spread over ±120
                                    // degrees.
                                    if (anyArchitectsLeft && this.TimePassedCounter % 5 == 1)
                                    {
                                        // Once the last architect base falls no new waves come,
                                        // and only the colony ships already present remain to be
                                        // destroyed.
                                        Planet normalNeighbor = this.GetNormalSpaceNeighborToPlanet(planet);
                                        if (normalNeighbor != null)
                                        {
                                            OtherObject wormhole = planet.GetWormholeToPlanet(normalNeighbor);
                                            if (wormhole != null)
                                            {
                                                FInt angle = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                                                // This spread is much wider than the ±22 degrees
                                                // used for the spawn after a loss.
                                                FInt spawnAngle = this.SafeAddAngle(angle, Game.Instance.GameRandomSim.Next(-120, 120));
                                                ZenmevelPoint spawnPoint = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, 60000, spawnAngle);
                                                // The difficulty is halved toward 1. For example,
                                                // difficulty 3 gives (3 − 1) / 2 + 1 = 2, and 5 × 2
                                                // = 10 colony ships.
                                                FInt multiplier = this.GetDifficultyMultiplier();
                                                multiplier -= Mat.One;
                                                multiplier /= 2;
                                                multiplier += Mat.One;
                                                // At difficulty 1 the halved value stays 1, so each
                                                // wave brings 5 colony ships.
                                                int count = (5 * multiplier).IntValue;
                                                this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.MysteriousColonyShip, count);
                                            }
                                        }
                                    }

                                    ForegroundObject fg;
                                    OffroadScenarioObjectEntry entry;
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        fg = planet.FgPlayerUnits[i];
                                        if (fg.ToBeRemoved)
                                            continue;
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                                {
                                                    entry = this.GetEntryForObject(fg);
                                                    // Here the small bases use much larger per-ship
                                                    // values and get a flat 135 points per second.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 60, 1200, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 100, 2400, ForegroundObjectType.None, 0, 0);
                                                    // A flat 135 points a second, with no strength or
                                                    // time multiplier.
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 135);
                                                }
                                                break;
                                            case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                                {
                                                    // Large refugee bases roll the usual three batches,
                                                    // with goals of 4020, 3940 and 4040.
                                                    entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                            // Bands as elsewhere: below 34, 34 to 66, and 67 to
                                                            // 99.
                                                            if (ship < 34)
                                                            {
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4020;
                                                            }
                                                            else if (ship < 67)
                                                            {
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 3940;
                                                            }
                                                            else if (ship < 100)
                                                            {
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeAdvancedCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeNormalCombatShip);
                                                                entry.AddQuasiBuildingType(ForegroundObjectType.ZenithRefugeeCommandShip);
                                                                entry.AccumulatedQuasiBuildPointGoal = 4040;
                                                            }
                                                        }
                                                        // Large refugee bases get a flat 70 points per
                                                        // second in this scenario, independent of any
                                                        // strength multiplier.
                                                        int pointsToAdd = 70;
                                                        // At 70 points, the 4020-point batch needs 58
                                                        // increments to reach its goal.
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Architect small bases use the same large per-ship
                                            // numbers as the refugees' small bases.
                                            case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                                                {
                                                    entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithArchitectNormalCombatShip, 60, 1200, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 100, 2400, ForegroundObjectType.None, 0, 0);
                                                    // Architect production grows with difficulty. For
                                                    // example, difficulty 2 gives 240 points per second.
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, (120 * this.GetDifficultyMultiplier()).IntValue);
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // The resistance must survive while enclaves spawn and flee to the wormhole and the
            // RavenousShadow hunts them. Victory comes when the boss is gone, with a reward built
            // from base health and enclaves.
            case OffroadScenarioType.HumanRebelsRoamingEnclaveRescue:
                // Only NotActive and _1_ are handled.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Either resistance base size starts the mission.
                            bool anyFound = (planet.GetCountOfType(ForegroundObjectType.HumanResistanceStarbaseLarge) > 0 || planet.GetCountOfType(ForegroundObjectType.HumanResistanceStarbaseSmall) > 0);
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.HumanRebelsRoamingEnclaveRescue_1_HeroArrived;
                            // This sets the total number of enclaves that will ever spawn in this
                            // scenario.
                            this.EnclaveSpawnsLeft = 47;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanRebelsRoamingEnclaveRescue_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // Large bases get 1, 2 and 4 escorts and small ones 1 and 2.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceNormalCombatShip, 2);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.HumanRebelsRoamingEnclaveRescue_1_HeroArrived:
                        {
                            // This stage computes no strength multipliers. TimePassedCounter rises
                            // only in the boss-alive branch, where it times the enclave spawns.
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];

                            // Either base size keeps the mission alive.
                            bool anyResistanceLeft = (planet.GetCountOfType(ForegroundObjectType.HumanResistanceStarbaseLarge) > 0 || planet.GetCountOfType(ForegroundObjectType.HumanResistanceStarbaseSmall) > 0);
                            if (!anyResistanceLeft)
                            {
                                //failure!
                                this.RemoveAllOfType(planet, ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave, false);
                                this.Stage = OffroadScenarioStage.HumanRebelsRoamingEnclaveRescue_Lost_AlliesDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanRebelsRoamingEnclaveRescue_Lost_AlliesDestroyed, planet.PlanetNumber);
                            }
                            else
                            {
                                // Victory needs only that no RavenousShadow is left on the planet.
                                // Enemy bases play no part.
                                bool bossAlive = (planet.GetCountOfType((ForegroundObjectType.RavenousShadow)) > 0);
                                if (!bossAlive)
                                {
                                    // The offset adds up surviving base health and saved enclaves.
                                    // A large base at full health adds 1.5, a small one 0.75, and
                                    // each enclave 0.03.
                                    FInt offsetCounter = Mat.Zero;
                                    //SUCCESS!
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                                // For example, a large base at half health adds 0.5
                                                // × 1.5 = 0.75.
                                                offsetCounter += (FInt) fg.Health / (FInt) fg.UnitData.MaxHealth * FInt.FromParts(1, 500);
                                                break;
                                            case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                                // A small base at full health adds 0.75, and one at
                                                // a third of its health adds 0.25.
                                                offsetCounter += (FInt) fg.Health / (FInt) fg.UnitData.MaxHealth * FInt.FromParts(0, 750);
                                                break;
                                        }
                                    }
                                    // Enclaves not yet spawned, saved and still present all count.
                                    // The 47 enclaves together can add at most 47 × 0.03 = 1.41.
                                    offsetCounter += ((FInt) this.EnclaveSpawnsLeft + (FInt) this.NumberOfEnclavesSaved + planet.GetCountOfType(ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave)) * FInt.FromParts(0, 30);
                                    // Removal happens after the count above, so the enclaves still
                                    // present are credited before they vanish.
                                    this.RemoveAllOfType(planet, ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave, false);

                                    // The offset is capped at 5 before it sets the reward tiers.
                                    // At 1 or more the marauder offset gains 1, at 2 the miner
                                    // offset gains 1, and at 4 the miner offset gains another 1.
                                    if (offsetCounter > 5)
                                        offsetCounter = 5;
                                    int minerOffset = 1;
                                    int marauderOffset = 0;
                                    if (offsetCounter >= 1)
                                        marauderOffset++;
                                    if (offsetCounter >= 2)
                                        minerOffset++;
                                    if (offsetCounter >= 4)
                                        minerOffset++;
                                    // The capped offset is also passed as the reward multiplier,
                                    // and the first and third flags are set.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, minerOffset, marauderOffset, offsetCounter, true, false, true, false);

                                    // The home station is looked up only after the rewards are
                                    // given.
                                    ForegroundObject neinzulAllyStarbase = EventAttackLogic.Instance.GetHumanHomeCommandStation();
                                    // Allied enclaves are spawned at the human home station only
                                    // when that station exists on a planet and expansion index 2
                                    // is enabled.
                                    if (neinzulAllyStarbase != null && neinzulAllyStarbase.CurrentPlanet != null && Game.Instance.Options.EnabledExpansions[2])
                                    {
                                        // The count is twice the offset, with a minimum of 1. For
                                        // example, an offset of 2.7 gives 5.
                                        int count = ((FInt) 2 * offsetCounter).IntValue;
                                        // The minimum of 1 applies whenever the offset is below
                                        // 0.5.
                                        if (count < 1) count = 1;
                                        // These allies spawn on the home station's planet, at the
                                        // station's centre, not on the mission planet.
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(neinzulAllyStarbase.CurrentPlanet, neinzulAllyStarbase.LocationCenter, ForegroundObjectType.NeinzulRoamingEnclaveHumanAlly, count);
                                    }

                                    // Stage _2_ has no case, so enclave spawning and the boss
                                    // chase stop here.
                                    this.Stage = OffroadScenarioStage.HumanRebelsRoamingEnclaveRescue_2_BossDestroyed;
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanRebelsRoamingEnclaveRescue_1_BossDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    // The wormhole to the normal-space neighbour is the enclaves'
                                    // exit and the reference for spawn angles below.
                                    Planet normalNeighbor = this.GetNormalSpaceNeighborToPlanet(planet);
                                    // normalNeighbor and wormhole are fetched once per second and
                                    // shared by every enclave and spawn below.
                                    OtherObject wormhole = planet.GetWormholeToPlanet(normalNeighbor);
                                    ForegroundObject fg;
                                    OffroadScenarioObjectEntry entry;
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        fg = planet.FgPlayerUnits[i];
                                        if (fg.ToBeRemoved)
                                            continue;
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                                {
                                                    entry = this.GetEntryForObject(fg);
                                                    // Small resistance bases use 60, 12, 100 and 24.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanResistanceNormalCombatShip, 60, 12, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 100, 24, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                                {
                                                    entry = this.GetEntryForObject(fg);
                                                    // No while loop is used here, so at most one batch
                                                    // is advanced per base each second.
                                                    if (!entry.GetHasAnyQuasiBuildingType())
                                                    {
                                                        //new entry needed!
                                                        int ship = Game.Instance.GameRandomSim.Next(0, 100);
                                                        // Bands as elsewhere: below 34, 34 to 66, and 67 to
                                                        // 99, giving the usual three batches.
                                                        if (ship < 34)
                                                        {
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AccumulatedQuasiBuildPointGoal = 4020;
                                                        }
                                                        else if (ship < 67)
                                                        {
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AccumulatedQuasiBuildPointGoal = 3940;
                                                        }
                                                        else if (ship < 100)
                                                        {
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceAdvancedCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceNormalCombatShip);
                                                            entry.AddQuasiBuildingType(ForegroundObjectType.HumanResistanceCommandShip);
                                                            entry.AccumulatedQuasiBuildPointGoal = 4040;
                                                        }
                                                    }
                                                    // A flat 70 points, as for the large refugee bases
                                                    // in the colony-ship mission.
                                                    int pointsToAdd = 70;
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                }
                                                break;
                                            case ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave:
                                                //If we've reached the wormhole, bling
                                                if (Mat.ApproxDistanceBetweenPointsFast(fg.LocationCenter, wormhole.LocationCenter, 3000) <= 3000)
                                                {
                                                    // An enclave within 3000 of the wormhole is removed
                                                    // and counted as saved.
                                                    fg.Die(DeathCause.RescuedEnclaveInNebulaMission, null);
                                                    // Saved enclaves count toward the reward at 0.03
                                                    // each, the same as those still waiting to spawn.
                                                    this.NumberOfEnclavesSaved++;
                                                }
                                                else if (Mat.ApproxDistanceBetweenPointsFast(fg.DestinationPoint, wormhole.LocationCenter, 1000) >= 1000)
                                                {
                                                    // The destination is reset only when it is 1000 or
                                                    // more from the wormhole, so an enclave already
                                                    // headed there is not given the same order every
                                                    // second.
                                                    fg.SetDestination(wormhole.LocationCenter, false, true);
                                                }
                                                break;
                                            case ForegroundObjectType.RavenousShadow:
                                                // The boss chases the nearest enclave first. If none
                                                // is targeted, it chases a small resistance base,
                                                // and failing that a large one.
                                                this.MakeSureIsChasingNearestOfTypes(planet, fg, new ForegroundObjectType[] { ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave });
                                                if (fg.TargetOfGalaxyWideChase == null || fg.TargetOfGalaxyWideChase.UnitData.Immutable.Type != ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave)
                                                {
                                                    this.MakeSureIsChasingNearestOfTypes(planet, fg, new ForegroundObjectType[] { ForegroundObjectType.HumanResistanceStarbaseSmall });
                                                    if (fg.TargetOfGalaxyWideChase == null || fg.TargetOfGalaxyWideChase.UnitData.Immutable.Type != ForegroundObjectType.HumanResistanceStarbaseSmall)
                                                    {
                                                        this.MakeSureIsChasingNearestOfTypes(planet, fg, new ForegroundObjectType[] { ForegroundObjectType.HumanResistanceStarbaseLarge });
                                                    }
                                                }
                                                break;
                                        }
                                    }

                                    // The counter rises after the unit loop and only while the
                                    // boss lives, so spawn timing starts at a count of 1 on the
                                    // first running second.
                                    this.TimePassedCounter++;
                                    // The value is seconds between spawns and is rounded up. For
                                    // example, 2.3 gives a spawn every 3 seconds.
                                    FInt spawnsPerSecond = this.Helper_RoamingEnclaveRescue_GetNumberOfSecondsPerSpawn();
                                    // For example, 3.0 stays 3 because its fraction is zero, while
                                    // 3.01 becomes 4.
                                    int iterationMod = spawnsPerSecond.IntValue;
                                    if (spawnsPerSecond - iterationMod > Mat.Zero)
                                        iterationMod++;
                                    // Enclaves spawn 45000 to 50000 from centre, within about ±40
                                    // degrees of the wormhole's direction, until the 47 are used
                                    // up.
                                    if (this.TimePassedCounter % iterationMod == 0 && this.EnclaveSpawnsLeft > 0)
                                    {
                                        // For example, with a spacing of 3, enclaves spawn at
                                        // counts 3, 6, 9 and so on until EnclaveSpawnsLeft reaches
                                        // zero.
                                        int angleRandomVariation = Game.Instance.GameRandomSim.Next(-40, 40);
                                        FInt angle = Mat.AngleBetweenPointsDegrees(wormhole.LocationCenter, ZenmevelPoint.ZeroZeroInstance);
                                        FInt spawnAngle = this.SafeAddAngle(angle, angleRandomVariation);
                                        // The distance is drawn after the angle, so the two draws
                                        // always come from GameRandomSim in that order.
                                        int distanceRandomVariation = Game.Instance.GameRandomSim.Next(45000, 50000);
                                        ZenmevelPoint spawnPoint = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, distanceRandomVariation, spawnAngle);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.NebulaFleeingPlayerAllyRoamingEnclave, 1);
                                        // A spawn moves one enclave from the waiting count to the
                                        // planet, and the reward counts both, so only enclaves
                                        // lost after spawning lower it.
                                        this.EnclaveSpawnsLeft--;
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // Human resistance and Mourners are allied against Zenith architects and the Dark
            // Spire. Either allied faction's bases keep the mission alive, and every enemy base
            // must fall.
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
                // Only NotActive and _1_ are handled.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Any resistance or Mourner base starts this scenario. Only the allied
                            // base types gate the start.
                            bool anyFound = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanResistanceStarbaseLarge, ForegroundObjectType.HumanResistanceStarbaseSmall, ForegroundObjectType.NeinzulMournerStarbaseLarge, ForegroundObjectType.NeinzulMournerStarbaseSmall }) > 0);
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // All eight base types receive escorts in this one pass.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.NeinzulMournerStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerNormalCombatShip, 4);
                                        break;
                                    // Unlike the colony-ship mission, the small architect base
                                    // here gets only 1 advanced and 2 normal ships.
                                    case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.ZenithArchitectStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.DarkSpireStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.DarkSpireStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_1_HeroArrived:
                        this.TimePassedCounter++;
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // The strength multipliers are recomputed every second from the
                            // planet's current forces.
                            this.ComputeAllyAndEnemyStrengthMultiplier(planet, Mat.Zero, FInt.FromParts(0,200), 8, 8, out heroToEnemyMultiplier, out enemyToHeroMultiplier);

                            // A base of either allied faction, of either size, keeps the mission
                            // alive.
                            bool anyAlliesLeft = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanResistanceStarbaseLarge, ForegroundObjectType.HumanResistanceStarbaseSmall, ForegroundObjectType.NeinzulMournerStarbaseLarge, ForegroundObjectType.NeinzulMournerStarbaseSmall }) > 0);
                            if (!anyAlliesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_Lost_AlliesDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_Lost_AlliesDestroyed, planet.PlanetNumber);
                            }
                            else
                            {
                                // All four hostile base types must be gone before victory.
                                bool anyEnemiesLeft = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.ZenithArchitectStarbaseLarge, ForegroundObjectType.ZenithArchitectStarbaseSmall, ForegroundObjectType.DarkSpireStarbaseLarge, ForegroundObjectType.DarkSpireStarbaseSmall }) > 0);
                                if (!anyEnemiesLeft)
                                {
                                    //SUCCESS!
                                    FInt multiplier = (FInt)1800 / this.TimePassedCounter;
                                    if (multiplier > 5) multiplier = 5;
                                    // Both offsets are 1, and the first and third flags are set.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, 1, 1, multiplier, true, false, true, false);

                                    this.Stage = OffroadScenarioStage.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_2_EnemiesDestroyed;
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_1_EnemiesDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    //The battle continues!
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            // Allied small resistance bases use 65, 16, 100 and
                                            // 34. The small bases of the other three factions here
                                            // use 50, 16, 80 and 34.
                                            case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanResistanceNormalCombatShip, 65, 16, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                                {
                                                    // Large bases here call
                                                    // DoStandardLargeStarbaseProductionSelection where
                                                    // earlier missions queued batches inline. Its
                                                    // numbers, 34 with 3, 3, 3 and 4020, 67 with 2, 6, 4
                                                    // and 3940, and 100 with 2, 3, 11 and 4040, match
                                                    // the bands, ship counts and goals of those inline
                                                    // batches.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.HumanResistanceNormalCombatShip, ForegroundObjectType.HumanResistanceAdvancedCombatShip, ForegroundObjectType.HumanResistanceCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        // The allied floor here is 30, above the 20 used by
                                                        // the first miners' mission.
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Mourner small bases here are given the same numbers
                                            // as the hostile small bases, 50, 16, 80 and 34.
                                            case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.NeinzulMournerNormalCombatShip, 50, 16, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.NeinzulMournerStarbaseLarge:
                                                {
                                                    // Mourner large bases share the resistance's batch
                                                    // numbers, multiplier and floor.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.NeinzulMournerNormalCombatShip, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, ForegroundObjectType.NeinzulMournerCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithArchitectNormalCombatShip, 50, 16, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);                                            
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.ZenithArchitectStarbaseLarge:
                                                {
                                                    // Architect large bases use the same batch numbers
                                                    // but build with enemyToHeroMultiplier.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.ZenithArchitectNormalCombatShip, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, ForegroundObjectType.ZenithArchitectCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        
                                                        // Hostile large bases also get a floor of 30 in this
                                                        // mission.
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }

                                                    // If an earlier colony-ship scenario was lost,
                                                    // architect large bases also release colony ships
                                                    // every 20 counts.
                                                    if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips) > 0)
                                                    {
                                                        // Counts 1, 21, 41 and so on. Each large architect
                                                        // base spawns its own group, so two bases double the
                                                        // colony ships.
                                                        if (this.TimePassedCounter % 20 == 1)
                                                        {
                                                            ZenmevelPoint spawnPoint = Mat.GetRandomPointFromCircleCenter(Game.Instance.GameRandomSim, fg.LocationCenter, 4000, 6000, false);
                                                            // For example, difficulty 2 gives 10 colony ships
                                                            // per group.
                                                            int count = (5 * this.GetDifficultyMultiplier()).IntValue;
                                                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.MysteriousColonyShip, count);
                                                        }
                                                    }
                                                    // If an earlier Gray Spire scenario was lost, these
                                                    // bases also release gatlings every 23 counts, one
                                                    // per whole difficulty point.
                                                    if (OffroadScenarioLogic.Instance.GetNumberOfScenariosOfTypeCompletedUnsuccessfully(OffroadScenarioType.GraySpireArcade) > 0)
                                                    {
                                                        // Counts 1, 24, 47 and so on, again once per large
                                                        // architect base.
                                                        if (this.TimePassedCounter % 23 == 1)
                                                        {
                                                            ZenmevelPoint spawnPoint = Mat.GetRandomPointFromCircleCenter(Game.Instance.GameRandomSim, fg.LocationCenter, 4000, 6000, false);
                                                            // For example, difficulty 2.5 has an IntValue of 2,
                                                            // so 2 gatlings are spawned.
                                                            int count = 1*this.GetDifficultyMultiplier().IntValue;
                                                            this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, spawnPoint, ForegroundObjectType.MalfunctioningDysonGatling, count);
                                                        }
                                                    }
                                                }
                                                break;
                                            // Dark Spire small bases use 50, 16, 80 and 34, like
                                            // the architects'.
                                            case ForegroundObjectType.DarkSpireStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.DarkSpireNormalCombatShip, 50, 16, ForegroundObjectType.DarkSpireAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.DarkSpireStarbaseLarge:
                                                {
                                                    // Dark Spire large bases share the architects' batch
                                                    // numbers, multiplier and floor.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.DarkSpireNormalCombatShip, ForegroundObjectType.DarkSpireAdvancedCombatShip, ForegroundObjectType.DarkSpireCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // Miners, refugees and Gray Spire are allied against the marauders and the EnemyToAll
            // Astrids. Allied large bases also speed up as time passes.
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
                // Only NotActive and _1_ are handled.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Any of the six allied base types starts this mission. Hostile bases
                            // do not.
                            bool anyFound = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanMinerStarbaseLarge, ForegroundObjectType.HumanMinerStarbaseSmall, ForegroundObjectType.ZenithRefugeeStarbaseLarge, ForegroundObjectType.ZenithRefugeeStarbaseSmall, ForegroundObjectType.GraySpireStarbaseLarge, ForegroundObjectType.GraySpireStarbaseSmall }) > 0);
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // All ten base types receive escorts in this one pass.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.HumanMinerStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanMinerStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.GraySpireStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.GraySpireStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.HumanMarauderStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanMarauderStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderNormalCombatShip, 4);
                                        break;
                                    // The hostile Astrids here are the EnemyToAll variant, with
                                    // their own ship types.
                                    case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_1_HeroArrived:
                        // The counter drives both the reward and the allies' time multiplier set
                        // just below.
                        this.TimePassedCounter++;
                        {
                            // Allied build speed grows with time at 1 + count / 1380, capped at
                            // 2.2. For example, a count of 690 gives 1.5.
                            FInt difficultyMultiplier = Mat.One + (FInt)this.TimePassedCounter / (FInt)1380;
                            // The cap of 2.2 is reached at a count of 1.2 × 1380 = 1656.
                            if (difficultyMultiplier > FInt.FromParts(2,200)) difficultyMultiplier = FInt.FromParts(2,200);
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            this.ComputeAllyAndEnemyStrengthMultiplier(planet, Mat.Zero, FInt.FromParts(0,200), 6, 10, out heroToEnemyMultiplier, out enemyToHeroMultiplier);

                            // A base of any of the three allied factions keeps the mission alive.
                            bool anyAlliesLeft = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanMinerStarbaseLarge, ForegroundObjectType.HumanMinerStarbaseSmall, ForegroundObjectType.ZenithRefugeeStarbaseLarge, ForegroundObjectType.ZenithRefugeeStarbaseSmall, ForegroundObjectType.GraySpireStarbaseLarge, ForegroundObjectType.GraySpireStarbaseSmall }) > 0);
                            if (!anyAlliesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_Lost_AlliesDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_Lost_AlliesDestroyed, planet.PlanetNumber);
                            }
                            else
                            {
                                // Both marauder and EnemyToAll Astrid bases must be gone before
                                // victory.
                                bool anyEnemiesLeft = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanMarauderStarbaseLarge, ForegroundObjectType.HumanMarauderStarbaseSmall, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall }) > 0);
                                if (!anyEnemiesLeft)
                                {
                                    //SUCCESS!
                                    FInt multiplier = (FInt)1800 / this.TimePassedCounter;
                                    if (multiplier > 5) multiplier = 5;
                                    // Both offsets are 1, and the first, second and fourth flags
                                    // are set.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, 1, 1, multiplier, true, true, false, true);

                                    this.Stage = OffroadScenarioStage.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_2_EnemiesDestroyed;
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_1_EnemiesDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    //The battle continues!
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            // Allied small bases here use 65, 16, 100 and 34, and
                                            // the time multiplier does not speed them up.
                                            case ForegroundObjectType.HumanMinerStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanMinerNormalCombatShip, 65, 16, ForegroundObjectType.HumanMinerAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanMinerStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.HumanMinerNormalCombatShip, ForegroundObjectType.HumanMinerAdvancedCombatShip, ForegroundObjectType.HumanMinerCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        // For example, a strength multiplier of 4 gives 40
                                                        // points, which a time multiplier of 2.2 turns into
                                                        // 88.
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        // Only allied large bases use this time multiplier.
                                                        // For example, 30 points at 1.5 become 45.
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, ((FInt)pointsToAdd * difficultyMultiplier).IntValue);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                                {
                                                    // Refugee small bases use the same allied numbers
                                                    // and 1 point.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 65, 16, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                                {
                                                    // Refugee large bases get the same floor of 30 and
                                                    // the same time scaling as the miners'.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.ZenithRefugeeNormalCombatShip, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, ForegroundObjectType.ZenithRefugeeCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, ((FInt) pointsToAdd * difficultyMultiplier).IntValue);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            case ForegroundObjectType.GraySpireStarbaseSmall:
                                                {
                                                    // Gray Spire small bases use the same allied numbers
                                                    // and 1 point.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.GraySpireNormalCombatShip, 65, 16, ForegroundObjectType.GraySpireAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.GraySpireStarbaseLarge:
                                                {
                                                    // Gray Spire large bases are scaled by time like the
                                                    // other allied large bases.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.GraySpireNormalCombatShip, ForegroundObjectType.GraySpireAdvancedCombatShip, ForegroundObjectType.GraySpireCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        int pointsToAdd = (10 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, ((FInt)pointsToAdd * difficultyMultiplier).IntValue);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            case ForegroundObjectType.HumanMarauderStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    // Marauder small bases use the hostile numbers 50,
                                                    // 16, 80 and 34.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanMarauderNormalCombatShip, 50, 16, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanMarauderStarbaseLarge:
                                                {
                                                    // Hostile large bases pass their points unscaled, so
                                                    // the time multiplier favours only the allies.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.HumanMarauderNormalCombatShip, ForegroundObjectType.HumanMarauderAdvancedCombatShip, ForegroundObjectType.HumanMarauderCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    // EnemyToAll Astrid small bases use the hostile
                                                    // numbers and 1 point.
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, 50, 16, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);                                            
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge:
                                                {
                                                    // EnemyToAll Astrid large bases build like the
                                                    // marauders', with no time scaling.
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, ForegroundObjectType.NeinzulAstridEnemyToAllCommandShip, 34, 3, 3, 3, 4020, 67, 2, 6, 4, 3940, 100, 2, 3, 11, 4040);
                                                        }
                                                        int pointsToAdd = (10 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < 30)
                                                            pointsToAdd = 30;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // Five allied factions face four hostile ones. The allies must keep at least one base
            // and destroy every hostile base.
            case OffroadScenarioType.BrawlRoyale:
                // Only NotActive and _1_ are handled.
                switch (this.Stage)
                {
                    case OffroadScenarioStage.NotActive:
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Any of the ten allied base types starts this mission.
                            bool anyFound = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanMinerStarbaseLarge, ForegroundObjectType.HumanMinerStarbaseSmall, ForegroundObjectType.HumanResistanceStarbaseLarge, ForegroundObjectType.HumanResistanceStarbaseSmall, ForegroundObjectType.ZenithRefugeeStarbaseLarge, ForegroundObjectType.ZenithRefugeeStarbaseSmall, ForegroundObjectType.NeinzulMournerStarbaseLarge, ForegroundObjectType.NeinzulMournerStarbaseSmall, ForegroundObjectType.GraySpireStarbaseLarge, ForegroundObjectType.GraySpireStarbaseSmall }) > 0);
                            if (!anyFound)
                                break; //didn't find what we're looking for

                            this.Stage = OffroadScenarioStage.BrawlRoyale_1_HeroArrived;

                            JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_BrawlRoyale_0_HeroArrived, this.InvolvedPlanetIDs[0]);
                            ForegroundObject fg;
                            // All eighteen base types, ten allied and eight hostile, receive
                            // escorts in this one pass.
                            for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                            {
                                fg = planet.FgPlayerUnits[i];
                                switch (fg.UnitData.Immutable.Type)
                                {
                                    case ForegroundObjectType.HumanMinerStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanMinerStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMinerNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanResistanceNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.NeinzulMournerStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulMournerNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.GraySpireStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.GraySpireStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.GraySpireNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.HumanMarauderStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.HumanMarauderStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.HumanMarauderNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.ZenithArchitectStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.ZenithArchitectNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, 4);
                                        break;
                                    case ForegroundObjectType.DarkSpireStarbaseSmall:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireAdvancedCombatShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireNormalCombatShip, 2);
                                        break;
                                    case ForegroundObjectType.DarkSpireStarbaseLarge:
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireCommandShip, 1);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireAdvancedCombatShip, 2);
                                        this.Helper_SpawnMinorFactionOrFirstNormalPlayerUnit(planet, fg.LocationCenter, ForegroundObjectType.DarkSpireNormalCombatShip, 4);
                                        break;
                                }
                            }
                        }
                        break;
                    case OffroadScenarioStage.BrawlRoyale_1_HeroArrived:
                        this.TimePassedCounter++;
                        {
                            Planet planet = Game.Instance.planets[this.InvolvedPlanetIDs[0]];
                            // Both values are scaled right after this call, so the build steps
                            // below read the scaled figures, not the raw ones.
                            this.ComputeAllyAndEnemyStrengthMultiplier(planet, Mat.Zero, FInt.FromParts(0,200), 20, 20, out heroToEnemyMultiplier, out enemyToHeroMultiplier);

                            // Allied build rates are multiplied by 1.1 and hostile ones by 0.65.
                            heroToEnemyMultiplier *= FInt.FromParts(1, 100);
                            enemyToHeroMultiplier *= FInt.FromParts(0, 650);

                            // A base of any of the five allied factions keeps the mission alive.
                            bool anyAlliesLeft = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanMinerStarbaseLarge, ForegroundObjectType.HumanMinerStarbaseSmall, ForegroundObjectType.HumanResistanceStarbaseLarge, ForegroundObjectType.HumanResistanceStarbaseSmall, ForegroundObjectType.ZenithRefugeeStarbaseLarge, ForegroundObjectType.ZenithRefugeeStarbaseSmall, ForegroundObjectType.NeinzulMournerStarbaseLarge, ForegroundObjectType.NeinzulMournerStarbaseSmall, ForegroundObjectType.GraySpireStarbaseLarge, ForegroundObjectType.GraySpireStarbaseSmall}) > 0);
                            if (!anyAlliesLeft)
                            {
                                //failure!
                                this.Stage = OffroadScenarioStage.BrawlRoyale_Lost_AlliesDestroyed;
                                JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_BrawlRoyale_Lost_AlliesDestroyed, planet.PlanetNumber);
                            }
                            else
                            {
                                // Victory needs every hostile base type gone.
                                bool anyEnemiesLeft = (planet.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.HumanMarauderStarbaseLarge, ForegroundObjectType.HumanMarauderStarbaseSmall, ForegroundObjectType.ZenithArchitectStarbaseLarge, ForegroundObjectType.ZenithArchitectStarbaseSmall, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge, ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall, ForegroundObjectType.DarkSpireStarbaseLarge, ForegroundObjectType.DarkSpireStarbaseSmall }) > 0);
                                // All eight hostile base types are tested together.
                                if (!anyEnemiesLeft)
                                {
                                    //SUCCESS!
                                    FInt multiplier = (FInt)2400 / this.TimePassedCounter;
                                    if (multiplier > 5) multiplier = 5;
                                    // Every flag is set here, unlike the other missions' success
                                    // calls.
                                    OffroadScenarioLogic.GiveSuccessRewards(this.TypeData.Type, planet.PlanetNumber, 1, 1, multiplier, true, true, true, true);

                                    this.Stage = OffroadScenarioStage.BrawlRoyale_2_EnemiesDestroyed;
                                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.OffroadScenario_BrawlRoyale_1_EnemiesDestroyed, planet.PlanetNumber);
                                }
                                else
                                {
                                    //The battle continues!
                                    // Brawl goals are 100 times the usual ones (40200, 39400 and
                                    // 40400). Points are 100 × multiplier with a floor of 250,
                                    // which keeps batches from finishing in a few seconds.
                                    int minimumBuildSpeed = 250;
                                    // The same floor serves allied and hostile large bases. Small
                                    // bases keep their 1 point.
                                    for (int i = 0; i < planet.FgPlayerUnits.Count; i++)
                                    {
                                        ForegroundObject fg = planet.FgPlayerUnits[i];
                                        switch (fg.UnitData.Immutable.Type)
                                        {
                                            // Allied small bases use 65, 16, 100 and 34 and are
                                            // untouched by the hundredfold scale.
                                            case ForegroundObjectType.HumanMinerStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanMinerNormalCombatShip, 65, 16, ForegroundObjectType.HumanMinerAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            case ForegroundObjectType.HumanMinerStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.HumanMinerNormalCombatShip, ForegroundObjectType.HumanMinerAdvancedCombatShip, ForegroundObjectType.HumanMinerCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        // For example, a multiplier of 1.1 gives 110 points,
                                                        // which is raised to 250.
                                                        int pointsToAdd = (100 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        // At the floor of 250, the 40200-point batch equals
                                                        // about 161 increments.
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Resistance small bases match the miners' small
                                            // bases.
                                            case ForegroundObjectType.HumanResistanceStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanResistanceNormalCombatShip, 65, 16, ForegroundObjectType.HumanResistanceAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Resistance large bases build like the miners' large
                                            // bases, at 100 × heroToEnemyMultiplier.
                                            case ForegroundObjectType.HumanResistanceStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.HumanResistanceNormalCombatShip, ForegroundObjectType.HumanResistanceAdvancedCombatShip, ForegroundObjectType.HumanResistanceCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        int pointsToAdd = (100 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Refugee small bases match the other allied small
                                            // bases.
                                            case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithRefugeeNormalCombatShip, 65, 16, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Refugee large bases use the same hundredfold goals
                                            // and floor.
                                            case ForegroundObjectType.ZenithRefugeeStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.ZenithRefugeeNormalCombatShip, ForegroundObjectType.ZenithRefugeeAdvancedCombatShip, ForegroundObjectType.ZenithRefugeeCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        int pointsToAdd = (100 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Mourner small bases here get the allied numbers 65,
                                            // 16, 100 and 34.
                                            case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.NeinzulMournerNormalCombatShip, 65, 16, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Mourner large bases use the same hundredfold goals
                                            // and floor.
                                            case ForegroundObjectType.NeinzulMournerStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.NeinzulMournerNormalCombatShip, ForegroundObjectType.NeinzulMournerAdvancedCombatShip, ForegroundObjectType.NeinzulMournerCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        int pointsToAdd = (100 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Gray Spire small bases match the other allied small
                                            // bases.
                                            case ForegroundObjectType.GraySpireStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.GraySpireNormalCombatShip, 65, 16, ForegroundObjectType.GraySpireAdvancedCombatShip, 100, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Gray Spire large bases use the same hundredfold
                                            // goals and floor.
                                            case ForegroundObjectType.GraySpireStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.GraySpireNormalCombatShip, ForegroundObjectType.GraySpireAdvancedCombatShip, ForegroundObjectType.GraySpireCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        int pointsToAdd = (100 * heroToEnemyMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Hostile small bases use 50, 16, 80 and 34.
                                            case ForegroundObjectType.HumanMarauderStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.HumanMarauderNormalCombatShip, 50, 16, ForegroundObjectType.HumanMarauderAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Hostile large bases build from the 0.65-scaled
                                            // enemyToHeroMultiplier.
                                            case ForegroundObjectType.HumanMarauderStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.HumanMarauderNormalCombatShip, ForegroundObjectType.HumanMarauderAdvancedCombatShip, ForegroundObjectType.HumanMarauderCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        // For example, a raw enemy multiplier of 3, scaled
                                                        // by 0.65, gives 1.95 and so 195 points, which is
                                                        // raised to the floor of 250.
                                                        int pointsToAdd = (100 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Architect small bases use the hostile numbers.
                                            case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.ZenithArchitectNormalCombatShip, 50, 16, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Architect large bases build like the marauders',
                                            // from the scaled enemy multiplier.
                                            case ForegroundObjectType.ZenithArchitectStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.ZenithArchitectNormalCombatShip, ForegroundObjectType.ZenithArchitectAdvancedCombatShip, ForegroundObjectType.ZenithArchitectCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }                                
                                                        int pointsToAdd = (100 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // EnemyToAll Astrid small bases use the hostile
                                            // numbers.
                                            case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, 50, 16, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // EnemyToAll Astrid large bases build from the scaled
                                            // enemy multiplier.
                                            case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.NeinzulAstridEnemyToAllNormalCombatShip, ForegroundObjectType.NeinzulAstridEnemyToAllAdvancedCombatShip, ForegroundObjectType.NeinzulAstridEnemyToAllCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        int pointsToAdd = (100 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                            // Dark Spire small bases use the hostile numbers.
                                            case ForegroundObjectType.DarkSpireStarbaseSmall:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    this.Helper_PickSingleRandomShipType(entry, ForegroundObjectType.DarkSpireNormalCombatShip, 50, 16, ForegroundObjectType.DarkSpireAdvancedCombatShip, 80, 34, ForegroundObjectType.None, 0, 0);
                                                    this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, 1);
                                                }
                                                break;
                                            // Dark Spire large bases build from the scaled enemy
                                            // multiplier, with the same floor as every other large
                                            // base here.
                                            case ForegroundObjectType.DarkSpireStarbaseLarge:
                                                {
                                                    OffroadScenarioObjectEntry entry = this.GetEntryForObject(fg);
                                                    good = true;
                                                    while (good)
                                                    {
                                                        if (!entry.GetHasAnyQuasiBuildingType())
                                                        {
                                                            //new entry needed!
                                                            this.DoStandardLargeStarbaseProductionSelection(entry, ForegroundObjectType.DarkSpireNormalCombatShip, ForegroundObjectType.DarkSpireAdvancedCombatShip, ForegroundObjectType.DarkSpireCommandShip, 34, 3, 3, 3, 100 * 402, 67, 2, 6, 4, 100 * 394, 100, 2, 3, 11, 100 * 404);
                                                        }
                                                        int pointsToAdd = (100 * enemyToHeroMultiplier).IntValue;
                                                        if (pointsToAdd < minimumBuildSpeed)
                                                            pointsToAdd = minimumBuildSpeed;
                                                        this.Helper_DoQuasiBuildingIncrement(planet, fg, entry, pointsToAdd);
                                                        good = (entry.GetHasAnyQuasiBuildingType() == false);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
        }
    }
}
