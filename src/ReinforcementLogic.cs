/*
 * Decides, for one AI player per call, how many reinforcement rounds it gets and ranks the planets
 * it can reinforce. It then turns per-planet strength balances into one AIBuyShip game command per
 * unit. DoReinforcementsLogic sizes the rounds, scores the planets, and walks them in widening
 * tiers until the rounds are spent or a whole pass spends nothing.
 * CalculateBaseReinforcementFleetShipBudget gives the per-round budget, and
 * Helper_PickUnitsForReinforcement spends a balance into the shared tempStatic_objectsToBuild
 * tally, weighted by PruneFGTypeListAccordingToPlanetReinforcementTypes. Budget that cannot become
 * ships goes out as one donation command. The static collections are shared scratch space, so
 * calls must not overlap.
 */
using System;
using System.Collections.Generic;

public static class ReinforcementLogic
{
    /// <summary>
    /// Scratch list reused for each planet in the main walk. It collects the spawn anchors that new
    /// units are placed at in turn: the orbital command station when it is on player 8's team, plus
    /// the guard posts. It is cleared before filling and again after spawning, so nothing carries
    /// from one planet to the next.
    /// </summary>
    private readonly static List<ForegroundObject> workingUnits = new List<ForegroundObject>();
    /// <summary>
    /// Backing store for the list that PruneFGTypeListAccordingToPlanetReinforcementTypes returns.
    /// The caller receives this same instance, so its contents are only valid until the next prune
    /// call.
    /// </summary>
    private readonly static List<ForegroundObjectType> tempList_PossibleBuyableShips = new List<ForegroundObjectType>();
    /// <summary>
    /// Empties the static scratch and logging collections so that nothing left from a finished game
    /// is seen by the next one.
    /// </summary>
    public static void ReinitializeAtEndOfGame()
    {
        //these are used on the main thread as static things, purely for calculation purposes and not for logging
        workingUnits.Clear();
        // Only the weighted buy list is cleared here among the calculation scratch; the per-planet
        // build tally is emptied at the start of each planet's turn inside DoReinforcementsLogic.
        tempList_PossibleBuyableShips.Clear();

        //these are used on the main thread as static things, purely for logging / debugging purposes
        logging_AIBuyShipsFromListTotals.Clear();
        logging_AIBuyShipsFromListTotalsByPlanet.Clear();
        loggingStatic_Helper_PickUnitsForReinforcement.Clear();
    }
    /// <summary>
    /// Runs one whole reinforcement cycle for the given AI player: sizing, ranking, spending,
    /// redirecting the remainder and, with logging on, writing the trace. It reads the global
    /// planet list and game options, changes planet priorities, reinforcement balances and
    /// WorkingWasReinforced flags, and requests game commands for every unit bought plus at most
    /// one donation.
    /// </summary>
    public static void DoReinforcementsLogic(Player player)
    {
        // The totals are reset at the start so that the per-type and per-planet summary printed at
        // the end covers only this call.
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            logging_AIBuyShipsFromListTotals.Clear();
            logging_AIBuyShipsFromListTotalsByPlanet.Clear();
        }

        int numberOfReinforcements = 0;

        // Counts the planets not held by the player's team, skipping obstacles and offroad
        // planets; each such planet is worth half a round. Example: 7 such planets give 7 / 2 = 3
        // with integer division, while a single one gives 0, which the minimum below raises to 1.
        foreach (Planet planet in Game.Instance.planets)
        {
            if (planet.IsObstacle || planet.IsOffroad)
                continue;
            if (!Player.AreSameTeam(player.Number, planet.ControllingPlayer))
                numberOfReinforcements++;
        }
        numberOfReinforcements /= 2;

        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            // Trace lines are appended to a buffer on Player. It is only written to the log file
            // at the two flush points: the early exit with no candidates, and the end of the
            // method.
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("numberOfReinforcements = (number of planets not controlled by the AI / 2) = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(numberOfReinforcements);
        }


        // Even when the AI's team holds every eligible planet, the AI still gets one round.
        if (numberOfReinforcements < 1)
        {
            numberOfReinforcements = 1;
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("numberOfReinforcements = Max(1,numberOfReinforcements)");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(numberOfReinforcements);
            }
        }
        // Rounds cut off by the cap are counted here rather than dropped, so that they can be
        // priced into the redirected budget later.
        int reinforcementsRedirectedByCap = 0;
        // Rounds above 15 are converted later into redirected budget at the uncapped per-round
        // rate. Example: 40 foreign planets give 20 rounds, so 5 are redirected and 15 remain to
        // be spent.
        if (numberOfReinforcements > 15) //the game slows down too much past here. 15 is a good number, 16 is max
        { //so, it should never exceed that number in cases where a  lot of planets are getting conquered
            reinforcementsRedirectedByCap = (numberOfReinforcements - 15);
            numberOfReinforcements -= reinforcementsRedirectedByCap;

            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementsRedirectedByCap = numberOfReinforcements - 15 = ");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementsRedirectedByCap);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("numberOfReinforcements -= reinforcementsRedirectedByCap = ");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(numberOfReinforcements);
            }
        }

        // The difficulty bonus is added after the cap of 15. The most rounds a call can run is
        // therefore 17 at difficulty 10 or above, and 16 at difficulty 8 or 9.
        if (player.AIDifficulty >= 10)
        {
            numberOfReinforcements += 2;
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since AIDifficulty >= 10, numberOfReinforcements += 2 = ");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(numberOfReinforcements);
            }
        }
        else if (player.AIDifficulty >= 8)
        {
            numberOfReinforcements += 1;
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since AIDifficulty >= 8, numberOfReinforcements += 1 = ");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(numberOfReinforcements);
            }
        }

        // Collects every piece of budget that cannot go into ships in this call. That is the gap
        // between the uncapped and capped budgets, rounds cut by the cap, starship/guardian
        // balances with no allowed outlet, and rounds left unspent. It is scaled by difficulty and
        // sent as one donation command at the end.
        FInt tempForReinforce_ReinforcementBudgetToRedirectToOtherThings = Mat.Zero;

        #region Reinforcements

        // Local copy, so the cap below changes only the AIP used for the capped budget; the
        // uncapped budget later reads player.AIProgressionLevelEffective directly.
        int AIProgressionLevelEffective = player.AIProgressionLevelEffective;
        // AIs flagged DoesNotSendWaves skip this cap and use their full AIP in both budget runs.
        // Their two budgets can then differ only through the fixed limit of 35 inside the budget
        // calculation.
        if (!player.AITypeData.DoesNotSendWaves)
        {
            #region Cap Reinforcement Size Past 200 AIP
            var maxAIPPart = (FInt)200;
            // Above 200, only part of the excess AIP counts: 20% for each spire city hub returned
            // by the count, at most 100%. Example: AIP 260 with 2 hubs keeps 60 * 0.4 = 24 and
            // gives 224. With no hubs the result is 200 flat, and with 5 or more hubs the full 260
            // is kept.
            if (AIProgressionLevelEffective > maxAIPPart)
            {
                //also cap the reinforcement fleets at AIP 200
                var extraAIPPast = AIProgressionLevelEffective - maxAIPPart;
                int numberOfCompletedSpireCityHubs = SpecialLogic_FallenSpire.Instance.GetStoryRelatedUnitTypeCountExcludingSelfBuildingUnits(ForegroundObjectType.FallenSpire_SpireCityHub);
                var percentToCountForReinforcements = numberOfCompletedSpireCityHubs * FInt.FromParts(0, 200); //20% per spire city hub!
                if (percentToCountForReinforcements > Mat.One)
                    percentToCountForReinforcements = Mat.One;//capped at 100% even if that somehow size
                var actualExtraForReinforcements = extraAIPPast * percentToCountForReinforcements;

                // Both parts are converted with IntValue before adding, because the effective AIP
                // used from here on is an int.
                AIProgressionLevelEffective = maxAIPPart.IntValue + actualExtraForReinforcements.IntValue;

                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                {
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("Effective reinforcement AIP capped at 200 + (the extra * 20% * the number of completed spire city hubs:");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(AIProgressionLevelEffective);
                }
            }
            #endregion Cap Reinforcement Size Past 200 AIP
        }

        // Two candidate lists. allPlanetsAITeam holds every planet that passes the gate and
        // command checks; yesReinforcePlanetsAITeam is the subset flagged IsLikelyToReinforce,
        // called alerted in the trace. Both are ranked the same way and walked in that order
        // later.
        List<Planet> allPlanetsAITeam = new List<Planet>();
        List<Planet> yesReinforcePlanetsAITeam = new List<Planet>();
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            Planet planet = Game.Instance.planets[i];
            if (planet.IsObstacle || planet.IsOffroad)
                continue;

            // This method treats TeamUnits[1] as the AI side's rollup; TeamUnits[0] is read later
            // as the enemy side.
            PlanetUnitRollup AIRollup = planet.TeamUnits[1];
            // The priority is reset before the eligibility checks, so a skipped planet is left at
            // 0 instead of keeping a score from an earlier call.
            planet.WorkingReinforcePriority = 0;
            // A planet needs at least one gate in FgWarpGatesReinforce, and either an orbital
            // command station or a command post. Otherwise it is neither scored nor a candidate,
            // though the last widening tier of the walk can still reach it.
            if (AIRollup.Planet.FgWarpGatesReinforce.Count == 0)
                continue;//they don't have warpgates which get reinforcements!  So OFF LIMITS!
            if (AIRollup.Planet.OrbitalCommandStation == null && AIRollup.Planet.CommandPosts.Count == 0)
                continue;//they don't have a place to put those reinforcements!  So OFF LIMITS!

            // Alerted planets join the first-tier list before scoring, and they are scored the
            // same way as all other candidates.
            if (planet.IsLikelyToReinforce)
                yesReinforcePlanetsAITeam.Add(planet);

            #region Reinforce priority stuff
            // Scores stack: core +300, nomad +100, original home +500, plus at most one of the
            // enemy strength bonuses below. Example: an original homeworld where the enemy
            // outnumbers the AI scores 500 + 2000 = 2500. That later doubles its budget and makes
            // it use two rounds.
            if (planet.IsCoreAIPlanet)
                planet.WorkingReinforcePriority += 300;
            if (planet.IsNomad)
                planet.WorkingReinforcePriority += 100;
            if (planet.WasOriginallyHomePlanet)
            {
                planet.WorkingReinforcePriority += 500;
                #region Increase Reinforce Priority for Home Planets on Higher Difficulties
                /// On the higher difficulties, we want to reward the AI for either protecting their homeworld, or for moving out from their homeworld
                /// And they need some reward for this, since it's early ships.  To that end, the higher the AI difficulty, the more likely that
                /// this next part for these early units makes the AI reinforce a habitual home planet over others.
                
                int barIn400 = 0;
                // The roll uses Next(0, 400), which returns 0 to 399, so barIn400 values of 4, 2
                // and 1 succeed with chance 4/400, 2/400 and 1/400 per call. Below difficulty 7
                // barIn400 stays 0 and the short-circuit skips the roll entirely.
                if (player.AIDifficulty >= 9)
                    barIn400 = 4; //1% chance per reinforcement
                else if (player.AIDifficulty >= 8)
                    barIn400 = 2; // 1/2% chance per reinforcement
                else if (player.AIDifficulty >= 7)
                    barIn400 = 1; // 1/4% chance per reinforcement

                if (barIn400 > 0 && Configuration.NonSimRandom.Next(0, 400) < barIn400) // 1 in 400
                {
                    // Any planet with this +10000 bonus outranks every planet without it, since
                    // all the other bonuses together total at most 300 + 100 + 500 + 2000 = 2900.
                    planet.WorkingReinforcePriority += 10000; //if it passes, then huge priority now because that'll mean it buys everything it misses out on!
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("Homeworld ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.Name);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" rolled under the occasionally-prioritize-homeworld threshold which is ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(barIn400);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" out of 400 on this difficulty, so +10000 to its priority");
                    }
                }
                #endregion Increase Reinforce Priority for Home Planets on Higher Difficulties
            }
            #region Priority by Enemy Strength
            // Human strength above 1.5 times the AI strength gives +2000; otherwise, human
            // strength above 300 gives +1000. The two never stack. Example: AI 200 and human 301
            // gives +2000, because the first test wins. AI 400 and human 350 gives +1000, since
            // 350 is below 600 but above 300.
            if (AIRollup.Planet.LastHumanMilitaryStrengthSim > AIRollup.Planet.LastAIMilitaryStrengthSim * FInt.FromParts(1, 500)) //if there's more than 50% more human stuff than AI
                planet.WorkingReinforcePriority += 2000;
            else if (AIRollup.Planet.LastHumanMilitaryStrengthSim > (FInt)300)
                planet.WorkingReinforcePriority += 1000;
            #endregion Priority by Enemy Strength
            #endregion Reinforce priority stuff

            allPlanetsAITeam.Add(planet);
        }

        // With no candidate at all, nothing is spent and no donation is sent. With logging on, the
        // trace so far is flushed here, because the end-of-method flush sits in the else branch.
        if (allPlanetsAITeam.Count <= 0)
        {
            //this is impossible!  Everywhere owned by team 2 must have warped gates which get reinforcements, and an orbital or a post!
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= no reinforceable planets at all!  I'm not sure I want to know what happened.  Anyway, skipping rest of reinforcement logic");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Configuration.WriteToInfoFile("LogicLog_AIMechanic_Reinforcements_MainThread.txt", true, true, Player.tempBuffer_ReinforcementsLoggingMainThread.ToString());
                logging_AIBuyShipsFromListTotals.Clear();
                logging_AIBuyShipsFromListTotalsByPlanet.Clear();
            }
        }
        else
        {
            // Shuffling before sorting varies the order among planets whose sort keys tie, so
            // equal planets do not come out in the same order on every call.
            Configuration.Randomize(yesReinforcePlanetsAITeam, Configuration.NonSimRandom);
            Configuration.Randomize(allPlanetsAITeam, Configuration.NonSimRandom);
            
            // Sorts by priority descending, then by guardables divided by 3 descending, using
            // integer division. Counts of 6, 7 and 8 all compare as 2, so they tie.
            yesReinforcePlanetsAITeam.Sort((r1, r2) =>
            {
                int compare = r2.WorkingReinforcePriority.CompareTo(r1.WorkingReinforcePriority);
                if (compare != 0)
                    return compare;

                compare = (r2.GetNumberOfGuardables() / 3).CompareTo(r1.GetNumberOfGuardables() / 3);
                return compare;
            });
            allPlanetsAITeam.Sort((r1, r2) =>
            {
                int compare = r2.WorkingReinforcePriority.CompareTo(r1.WorkingReinforcePriority);
                if (compare != 0)
                    return compare;

                compare = (r2.GetNumberOfGuardables() / 3).CompareTo(r1.GetNumberOfGuardables() / 3);
                return compare;
            });
            // WorkingWasReinforced is cleared for every candidate, so only planets that pass the
            // population check in this call end up marked true.
            for (int i = 0; i < allPlanetsAITeam.Count; i++)
            {
                //we're already iterating the whole thing here, so no reason to not check
                Planet planet = allPlanetsAITeam[i];
                planet.TeamUnits[1].WorkingWasReinforced = false;

            }

            // Trace only. It lists candidates in the order they will be tried: first the alerted
            // list, then the full list, with planets that have no alert, core or home flag and no
            // enemy strength condition counted instead of printed.
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine).Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= Planets in order of planned reinforcement attempt (note: alerted planets will get two lines, and a line with priority >= 2000 will get tried twice) :");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                int cantReinforceCount = 0;
                List<Planet> listYesReinforces = yesReinforcePlanetsAITeam;
                bool hasHitNonAlerted = false;
                bool hasDoneAllPlanets = false;
                // The loop counter selects which list to print; a third value can never occur, so
                // the break is never reached.
                for (int secondTry=0;secondTry<2;secondTry++)
                {
                    if (secondTry == 0)
                        listYesReinforces = yesReinforcePlanetsAITeam;
                    else if (secondTry == 1)
                        listYesReinforces = allPlanetsAITeam;
                    else
                        break; //if we've done both, then get out

                    for (int i=0;i<listYesReinforces.Count;i++)
                    {

                        Planet planet = listYesReinforces[i];
                        var rollup = planet.TeamUnits[1];
                        // A planet with no alert, no core or home flag and neither enemy strength
                        // condition is only counted. A nomad planet matching this is counted too,
                        // even though its priority is 100.
                        if (!planet.IsLikelyToReinforce
                            && !planet.IsCoreAIPlanet
                            && !planet.WasOriginallyHomePlanet
                            && !(rollup.Planet.LastHumanMilitaryStrengthSim>rollup.Planet.LastAIMilitaryStrengthSim*FInt.FromParts(1, 500))
                            && !(rollup.Planet.LastHumanMilitaryStrengthSim > (FInt)300)
                            )
                        {
                            cantReinforceCount++;
                            continue;
                        }
                        // In the full list, the first non-alerted planet prints the retry note and
                        // sets hasDoneAllPlanets; alerted planets after that point are skipped as
                        // already listed. Alerted planets ranked before it are printed a second
                        // time.
                        if (hasHitNonAlerted && !hasDoneAllPlanets && !planet.IsLikelyToReinforce)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= (if it gets down here and was able to reinforce any of them, it goes back to the top of the list and tries them again.)").Add(Environment.NewLine);
                        }
                        hasHitNonAlerted = hasHitNonAlerted || planet.IsLikelyToReinforce;
                        hasDoneAllPlanets = hasDoneAllPlanets || !planet.IsLikelyToReinforce;
                        if (hasDoneAllPlanets && planet.IsLikelyToReinforce)
                            continue;//already done this one!
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.PlanetNumber).Add(" (").Add(planet.Name).Add(") ");
                        if (planet.IsLikelyToReinforce)
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(alerted) ");
                        if (planet.IsCoreAIPlanet)
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(core, +300) ");
                        if (planet.IsNomad)
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(nomad, +100) ");
                        if (planet.WasOriginallyHomePlanet)
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(homeworld, +500) ");
                        if (rollup.Planet.LastHumanMilitaryStrengthSim > rollup.Planet.LastAIMilitaryStrengthSim * FInt.FromParts(1, 500)) //if there's more than 50% more human stuff than AI
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(outnumbered, +2000) ");
                        else if (rollup.Planet.LastHumanMilitaryStrengthSim > (FInt)300)
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(enemy strength nontrivial [> 300], +1000) ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" reinforce priority = ").Add(planet.WorkingReinforcePriority);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    }
                }
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("(").Add(cantReinforceCount).Add(" more reinforceable planets that are not alerted and have reinforcement priority = 0");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            }

            // Indexed by (int)BuyCategory inside Helper_PickUnitsForReinforcement to get the unit
            // types available in a category.
            Buy[] AIBuyCategoriesBase = player.AIBuyCategoriesBase;

            #region Reinforcements!
            
            int baseReinforcementAITechLevel;
            // Player number 8 reads the fleet level from the first AI player's plot table; every
            // other player number reads the second.
            if (player.Number == 8)
                baseReinforcementAITechLevel = Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.Plot_11_ReinforcementsFleetLevel];
            else
                baseReinforcementAITechLevel = Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Plot_11_ReinforcementsFleetLevel];

            FInt strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks;
            // Sets how much each spawned unit adds to storedPercentToAddForUnits: 0.05 at level 1,
            // rising to 1.0 at level 10. Any other level gives 0, so the accumulator never reaches
            // 1 and no unit gets the alternate destination number.
            switch (baseReinforcementAITechLevel)
            {
                case 1:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 050);
                    break;
                case 2:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 100);
                    break;
                case 3:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 175);
                    break;
                case 4:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 250);
                    break;
                case 5:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 375);
                    break;
                case 6:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 500);
                    break;
                case 7:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 625);
                    break;
                case 8:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 750);
                    break;
                case 9:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(0, 875);
                    break;
                case 10:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = FInt.FromParts(1, 000);
                    break;
                default:
                    strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks = Mat.Zero;
                    break;
            }

            // Declared outside the planet walk, so the fraction carries across every unit of every
            // planet in this call. It starts from zero on each call.
            FInt storedPercentToAddForUnits = Mat.Zero;
            

            // The same formula runs twice: once with the capped AIP and the limit of 35, once with
            // the raw AIP and no limit. Only the capped budget is spent on ships; the uncapped one
            // only prices redirected budget.
            FInt baseReinforcementFleetShipBudget = CalculateBaseReinforcementFleetShipBudget(player, AIProgressionLevelEffective, false);
            FInt uncappedAIPReinforcementFleetShipBudget = CalculateBaseReinforcementFleetShipBudget(player, player.AIProgressionLevelEffective, true);
            // Each planned round is bought at the capped rate, so the gap to the uncapped rate is
            // redirected for every round up front. Example: capped 29.4, uncapped 40 and 5 rounds
            // redirect 10.6 * 5 = 53.
            if (uncappedAIPReinforcementFleetShipBudget > baseReinforcementFleetShipBudget)
            {
                tempForReinforce_ReinforcementBudgetToRedirectToOtherThings += (uncappedAIPReinforcementFleetShipBudget - baseReinforcementFleetShipBudget) * numberOfReinforcements;
                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                {
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("**** reinforcementBudgetToRedirectToOtherThings += ( uncappedAIPReinforcementFleetShipBudget - baseReinforcementFleetShipBudget ) * numberOfReinforcements = ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.ReadableString);
                }
            }

            // Rounds cut by the cap of 15 buy no ships at all, so they are redirected at the full
            // uncapped rate.
            if (reinforcementsRedirectedByCap > 0)
            {
                tempForReinforce_ReinforcementBudgetToRedirectToOtherThings += (uncappedAIPReinforcementFleetShipBudget * reinforcementsRedirectedByCap);
                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                {
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("**** reinforcementBudgetToRedirectToOtherThings += uncappedAIPReinforcementFleetShipBudget * reinforcementsRedirectedByCap = ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.ReadableString);
                }
            }

            // State for the tiered walk. maybeAlertedPlanets starts as the alerted list, and the
            // two flags record how far it has been widened. previousLoopRemainingReinforcement
            // detects a pass that spent nothing, which is the only thing that widens the tier or
            // ends the loop early.
            int remainingReinforcements = numberOfReinforcements;
            int previousLoopRemainingReinforcement = remainingReinforcements;
            bool didExpandBeyondAlerts = false;
            bool didExpandToAllPlanets = false;
            int fallbackEmergencyLoopBreaker = 0;
            List<Planet> maybeAlertedPlanets = yesReinforcePlanetsAITeam;
            // Each pass walks the current tier in ranked order. A pass that spends some rounds but
            // not all repeats the same tier from the top, so high-ranked planets that still pass
            // the population check can be reinforced more than once.
            while (remainingReinforcements > 0)
            {
                //if remainingReinforcements > 0, then we couldn't get to all the alerted planets on our first loop through... still have some to go!
                //so check more!  This time, include even non-alerted planets, and go down the list from there
                //Now that we obey those points anyway, on occasion the alerted planets won't be enough to use up the reinforcements!
                //Because of that, after we run out of alerted planets, want to expand
                //And for those same reasons, ALSO want to expand if the amount of remaining reinforcements is not changing

                for (int i = 0; i < maybeAlertedPlanets.Count; i++)
                {
                    Planet planet = maybeAlertedPlanets[i];
                    PlanetUnitRollup rollup = planet.TeamUnits[1];
                    PlanetUnitRollup enemyRollup = planet.TeamUnits[0];

                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= Trying to reinforce ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.Name);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" (#");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.PlanetNumber);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(")");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("planet.CurrentFleetshipReinforcementBalance = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentFleetshipReinforcementBalance.ReadableString);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("Reinforcement focus types: ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.PrimaryReinforcementType.ToString());
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(',');
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.SecondaryReinforcementType.ToString());
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(',');
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.TertiaryReinforcementType.ToString());
                    }


                    //because of the way AI rollups work, all that the rollup has on hand to compare to what the player has here are enemy units that the AI currently has in town.
                    //so, it's guardians and commands and not much else.  That's why this is so different from the human calc
                    int numberOfGuardables = planet.GetNumberOfGuardables();
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("numberOfGuardables = planet.FgNonWormholeNonSpecialForcesGuardPosts.Count + ( planet.OrbitalCommandStation == null ? 0 : 1 ) = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(numberOfGuardables);
                    }
                    // Population counts the allied units in the rollup plus the planet's cold
                    // storage units.
                    int currentPopulation = rollup.AlliedUnits.Count + rollup.Planet.FgColdStorageUnits.Count;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("currentPopulation = rollup.AlliedUnits.Count + rollup.Planet.FgColdStorageUnits.Count = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(currentPopulation);
                    }
                    // The cap is guardables times AIShipCapPerPost, clamped down to the maximum
                    // for the planet kind and then raised to the minimum, so the minimum wins when
                    // they conflict. Example with assumed settings of 10 per post, maximum 30 and
                    // minimum 20: 4 guardables give 40, clamped to 30. One guardable gives 10,
                    // raised to 20.
                    int populationCap = numberOfGuardables;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("populationCap = numberOfGuardables = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(populationCap);
                    }
                    populationCap *= Game.Instance.Options.UnitCapScale.AIShipCapPerPost;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("populationCap *= Game.Instance.Options.UnitCapScale.AIShipCapPerPost = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(populationCap);
                    }
                    int maximumPopulationCap;
                    // Original homeworlds and core planets share the larger maximum; every other
                    // planet uses the normal maximum.
                    if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                    {
                        maximumPopulationCap = Game.Instance.Options.UnitCapScale.AIShipCapMaxCoreOrHome;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet, maximum = Game.Instance.Options.UnitCapScale.AIShipCapMaxCoreOrHome = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(maximumPopulationCap);
                        }
                    }
                    else
                    {
                        maximumPopulationCap = Game.Instance.Options.UnitCapScale.AIShipCapMaxNormal;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since !(planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet), maximum = Game.Instance.Options.UnitCapScale.AIShipCapMaxNormal = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(maximumPopulationCap);
                        }
                    }
                    if (populationCap > maximumPopulationCap)
                    {
                        populationCap = maximumPopulationCap;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("populationCap = Min(populationCap,maximum) = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(populationCap);
                        }
                    }
                    int minimumPopulationCap = Game.Instance.Options.UnitCapScale.AIShipCapMinimum;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("minimum = Game.Instance.Options.UnitCapScale.AIShipCapMinimum = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(minimumPopulationCap);
                    }
                    // The homeworld minimum scales with difficulty and is converted with IntValue.
                    // Example: a minimum of 20 at difficulty 7 becomes 20 * 7 / 2 = 70, which can
                    // exceed the home maximum and then wins. At difficulty 1 the minimum halves to
                    // 10.
                    if (planet.WasOriginallyHomePlanet)
                    {
                        minimumPopulationCap = ((FInt)minimumPopulationCap * player.AIDifficulty / 2).IntValue;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since planet.WasOriginallyHomePlanet minimum *= player.AIDifficulty / 2 = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(minimumPopulationCap);
                        }
                    }

                    if (populationCap < minimumPopulationCap)
                    {
                        populationCap = minimumPopulationCap;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("populationCap = Max(populationCap,mimimum) = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(populationCap);
                        }
                    }
                    // A planet at or over its cap is skipped, and the skip costs no round.
                    if (currentPopulation >= populationCap)
                    {
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("currentPopulation >= populationCap, so not spending reinforcements here");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                        continue; //too much here, skip to next one
                    }
                    else
                    {
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("currentPopulation < populationCap, so proceeding with reinforcement here");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                    }
                    // Marks the planet as reinforced in this call. The flag was cleared for all
                    // candidates before the walk; planets in the last tier were not cleared.
                    rollup.WorkingWasReinforced = true;

                    // The build tally is emptied here because the fleet, experimental and
                    // starship/guardian picks below all add into it. The spawn step then reads the
                    // combined tally for this planet alone.
                    tempStatic_objectsToBuild.Clear();
                    ReinforcementLogic.workingUnits.Clear();
                    List<ForegroundObject> atLocation = ReinforcementLogic.workingUnits;
                    // The orbital command station counts as a spawn anchor only if its owner is on
                    // player 8's team; guard posts are added without that check.
                    if (planet.OrbitalCommandStation != null && Player.AreSameTeam(planet.OrbitalCommandStation.UnitData.PlayerNumber, 8))
                    {
                        ForegroundObject RandomUnit = planet.OrbitalCommandStation;
                        atLocation.Add(RandomUnit);
                    }
                    for (int j = 0; j < rollup.Planet.FgNonWormholeNonSpecialForcesGuardPosts.Count; j++)
                    {
                        ForegroundObject RandomUnit = rollup.Planet.FgNonWormholeNonSpecialForcesGuardPosts[j];
                        atLocation.Add(RandomUnit);
                    }

                    // The planet's tech level selects which of the five buy categories each pick
                    // uses. Helper_PickUnitsForReinforcement indexes them with level - 1, so
                    // levels 1 to 5 are expected.
                    int planetReinforcementAITechLevel = planet.GetReinforcementTechLevel(player);
                    int multiplierFromPriority = 1;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("multiplierFromPriority = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(multiplierFromPriority);
                    }

                    // Priority 2000 or more, reached by the outnumbered bonus or the homeworld
                    // roll, doubles this planet's budget and makes it use two rounds instead of
                    // one.
                    if (planet.WorkingReinforcePriority >= 2000)
                    {
                        multiplierFromPriority += 1;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("due to reinforce priority >= 2000, multiplierFromPriority += 1 = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(multiplierFromPriority);
                        }
                    }

                    int multiplierFromSpecialStructures = 1;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("multiplierFromSpecialStructures = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(multiplierFromSpecialStructures);
                    }
                    // One flag covers the whole loop. Only the first structure carrying
                    // OnlyAppliesAIReinforceBonusOnceForThisType applies, and every later flagged
                    // structure is skipped whatever its type. Bonuses of 1 or less are ignored.
                    // Example: two flagged x2 structures and one unflagged x3 give 2 * 3 = 6.
                    bool doneBonusFromOnlyAppliesOnceForThisType = false;
                    for (int j=0;j<enemyRollup.EnemyReinforcementMultipliers.Count;j++)
                    {
                        ForegroundObject AIBonusStructure = enemyRollup.EnemyReinforcementMultipliers[j];
                        if (AIBonusStructure.UnitData.Immutable.AIReinforceBonus <= 1)
                            continue;
                        if (AIBonusStructure.UnitData.Immutable.OnlyAppliesAIReinforceBonusOnceForThisType)
                        {
                            if (doneBonusFromOnlyAppliesOnceForThisType)
                                continue;
                            doneBonusFromOnlyAppliesOnceForThisType = true;
                        }
                        multiplierFromSpecialStructures *= AIBonusStructure.UnitData.Immutable.AIReinforceBonus;                        
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("because of ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(AIBonusStructure.UnitData.Immutable.Type.ToString());
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(", multiplierFromSpecialStructures *= ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(AIBonusStructure.UnitData.Immutable.AIReinforceBonus);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(multiplierFromSpecialStructures);
                        }
                    }

                    // Each guard post adds 10%, so 3 posts give a multiplier of 1.3.
                    FInt multiplierFromGuardPosts = Mat.One;
                    multiplierFromGuardPosts += planet.FgNonWormholeNonSpecialForcesGuardPosts.Count * FInt.FromParts(0, 100);
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("multiplierFromGuardPosts = 1 + planet.FgNonWormholeNonSpecialForcesGuardPosts.Count * 0.1 = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(multiplierFromGuardPosts.ReadableString);
                    }

                    // The multipliers compound. Example: base 20, priority multiplier 2, structure
                    // multiplier 2 and 3 posts give 20 * 2 * 2 * 1.3 = 104.
                    FInt reinforcementFleetShipBudget = baseReinforcementFleetShipBudget;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementFleetShipBudget = baseReinforcementFleetShipBudget = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementFleetShipBudget.ReadableString);
                    }
                    reinforcementFleetShipBudget *= multiplierFromPriority;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementFleetShipBudget *= multiplierFromPriority = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementFleetShipBudget.ReadableString);
                    }
                    reinforcementFleetShipBudget *= multiplierFromSpecialStructures;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementFleetShipBudget *= multiplierFromSpecialStructures = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementFleetShipBudget.ReadableString);
                    }
                    reinforcementFleetShipBudget *= multiplierFromGuardPosts;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementFleetShipBudget *= multiplierFromGuardPosts = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementFleetShipBudget.ReadableString);
                    }

                    // AIs limited to guardians or starships put the whole fleet budget into the
                    // starship/guardian balance and buy no fleet ships. The starship/guardian step
                    // below then adds its own budget on top of that.
                    bool AIHasOnlyGuardianOrStarship = player.AITypeData.UsesOnlyGuardians || player.AITypeData.UsesOnlyStarships;
                    if (AIHasOnlyGuardianOrStarship)
                    {
                        planet.CurrentStarshipGuardianReinforcementBalance += reinforcementFleetShipBudget;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since AI is Vanguard or Starship Fanatic, planet.CurrentStarshipGuardianReinforcementBalance += reinforcementFleetShipBudget = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentStarshipGuardianReinforcementBalance.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                    }
                    else
                    {
                        // Balances live on the planet and carry across calls. The helper returns
                        // what it spent, which can exceed the balance, so the balance can go
                        // negative until later calls refill it.
                        planet.CurrentFleetshipReinforcementBalance += reinforcementFleetShipBudget;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("planet.CurrentFleetshipReinforcementBalance += reinforcementFleetShipBudget = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentFleetshipReinforcementBalance.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }

                        // The fleet tiers map tech levels 1 to 5 to categories I, II, III, IV and
                        // IV, so levels 4 and 5 buy from the same category.
                        planet.CurrentFleetshipReinforcementBalance -= Helper_PickUnitsForReinforcement(player, planetReinforcementAITechLevel, planet, AIBuyCategoriesBase, planet.CurrentFleetshipReinforcementBalance,
                            BuyCategory.I, BuyCategory.II, BuyCategory.III, BuyCategory.IV, BuyCategory.IV);
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("After picking fleet ships, planet.CurrentFleetshipReinforcementBalance = is now ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentFleetshipReinforcementBalance.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                    }
                    // Experimentalist AIs also get 10% of the fleet budget as a separate
                    // experimental balance. All five tiers name the Experimental category, so the
                    // tech level does not change the list.
                    if (player.AITypeData.GetsExperimentalistLogic)
                    {
                        planet.CurrentExperimentalReinforcementBalance += reinforcementFleetShipBudget * FInt.FromParts(0, 100);
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("player.AITypeData has GetsExperimentalistLogic flag, so:").Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= planet.CurrentExperimentalReinforcementBalance = reinforcementFleetShipBudget * 0.1 = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentExperimentalReinforcementBalance.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                        planet.CurrentExperimentalReinforcementBalance -= Helper_PickUnitsForReinforcement(player, planetReinforcementAITechLevel, planet, AIBuyCategoriesBase, planet.CurrentExperimentalReinforcementBalance,
                            BuyCategory.Experimental, BuyCategory.Experimental, BuyCategory.Experimental, BuyCategory.Experimental, BuyCategory.Experimental);
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("After picking experimental ships, planet.CurrentExperimentalReinforcementBalance = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentExperimentalReinforcementBalance.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                    }

                    // The starship/guardian budget is the fleet budget times the AI type's
                    // StarshipBudgetMultiplier times 8. It is added only at difficulty 6 or above,
                    // or for guardian-only and starship-only AIs.
                    if (player.AIDifficulty >= 6 || AIHasOnlyGuardianOrStarship)
                    {
                        #region Starship and Guardian Budget
                        FInt reinforcementStarshipBudget = reinforcementFleetShipBudget * player.AITypeData.StarshipBudgetMultiplier * 8;
                        planet.CurrentStarshipGuardianReinforcementBalance += reinforcementStarshipBudget;
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= checking for starship or guardian reinforcements");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementFleetShipBudget: ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementFleetShipBudget.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("player.AITypeData.StarshipBudgetMultiplier: ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(player.AITypeData.StarshipBudgetMultiplier.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("= reinforcementStarshipBudget = reinforcementFleetShipBudget * player.AITypeData.StarshipBudgetMultiplier * 8 = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(reinforcementStarshipBudget.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("planet.CurrentStarshipGuardianReinforcementBalance += reinforcementStarshipBudget = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentStarshipGuardianReinforcementBalance.ReadableString);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }

                        // A balance left at or below zero by earlier overspending is not spent
                        // this time; it keeps accumulating on the planet until it is positive
                        // again.
                        if (planet.CurrentStarshipGuardianReinforcementBalance <= Mat.Zero)
                        {
                            if (Game.Instance.GameSettings.EnableReinforcementLogging)
                            {
                                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since CurrentStarshipGuardianReinforcementBalance <= 0, skipping starship/guardians this time around.");
                                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                            }
                        }
                        else
                        {
                            bool canPickStarship, canPickGuardian;
                            // For restricted AIs the permissions follow their flags:
                            // only-guardians allows guardians and only-starships allows starships.
                            // None of the time, count or adjacency limits below apply to them.
                            if (player.AITypeData.UsesOnlyGuardians || player.AITypeData.UsesOnlyStarships)
                            {
                                canPickStarship = true;
                                canPickGuardian = true;
                                if (!player.AITypeData.UsesOnlyGuardians)
                                    canPickGuardian = false;
                                if (!player.AITypeData.UsesOnlyStarships)
                                    canPickStarship = false;
                            }
                            else
                            {
                                // Example: tech level 2 allows up to 6 starships, compared against
                                // enemyRollup.EnemyStarships.Count at this planet.
                                int maxStarshipsAtPlanet = planetReinforcementAITechLevel * 3;
                                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                {
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("maxStarshipsAtPlanet = planetReinforcementAITechLevel * 3 = ");
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(maxStarshipsAtPlanet);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("current starship count: ");
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(enemyRollup.EnemyStarships.Count);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                }
                                canPickStarship = true;
                                // 60 * 40 is 2400 game seconds. Before that, starships are never
                                // picked for normal AIs.
                                if (Game.Instance.GameSecond < (60 * 40))
                                {
                                    canPickStarship = false;
                                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                    {
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("Game is before the 40-minute mark, so we can't pick starships this time.");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    }
                                }
                                if (enemyRollup.EnemyStarships.Count >= maxStarshipsAtPlanet)
                                {
                                    canPickStarship = false;
                                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                    {
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("humanRollup.EnemyStarships.Count is ");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(enemyRollup.EnemyStarships.Count);
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" which is >= the max, so we can't pick starships this time");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    }
                                }

                                canPickGuardian = true;
                                // Any linked planet that was originally a home planet and whose
                                // controlling player number is below 8 blocks guardians here. Only
                                // the first such planet is needed, hence the break.
                                for (int j=0;j<planet.LinkedPlanets.Count;j++)
                                {
                                    Planet linkedPlanet = planet.LinkedPlanets[j];
                                    if (!linkedPlanet.WasOriginallyHomePlanet)
                                        continue; //we don't care about non-home planets
                                    if (linkedPlanet.ControllingPlayer < 8)
                                    {
                                        canPickGuardian = false;
                                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                        {
                                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("this planet is adjacent to a human homeworld, so can't pick guardians");
                                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                        }
                                        break;
                                    }
                                }




                                // The guardian limit counts spawn anchors, not numberOfGuardables.
                                // Example: a qualifying station plus 3 posts at difficulty 10
                                // allows 4 * 3 = 12 guardians.
                                int maxGuardiansPerGuardable = 1;
                                if (player.AIDifficulty >= 8)
                                    maxGuardiansPerGuardable += 1;
                                if (player.AIDifficulty >= 10)
                                    maxGuardiansPerGuardable += 1;
                                int currentGuardianCount = enemyRollup.EnemyGuardians.Count;
                                int totalAllowedGuardians = atLocation.Count * maxGuardiansPerGuardable;

                                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                {
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("maxGuardiansPerGuardable is 1, plus 1 if Diff >= 8, plus 1 if Diff >= 10: ");
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(maxGuardiansPerGuardable);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("totalAllowedGuardians = numberOfGuardables * maxGuardiansPerGuardable = ");
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(totalAllowedGuardians);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("currentGuardianCount: ");
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(currentGuardianCount);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                }

                                if (currentGuardianCount >= totalAllowedGuardians)
                                {
                                    canPickGuardian = false;
                                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                    {
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("currentGuardianCount >= totalAllowedGuardians, so can't pick guardians");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    }
                                }
                            }

                            // With no allowed outlet, a positive balance is moved whole into the
                            // redirected budget and reset to 0, so it does not build up at the
                            // planet.
                            if (!canPickStarship && !canPickGuardian)
                            {
                                if (planet.CurrentStarshipGuardianReinforcementBalance > Mat.Zero)
                                {
                                    tempForReinforce_ReinforcementBudgetToRedirectToOtherThings += planet.CurrentStarshipGuardianReinforcementBalance;
                                    planet.CurrentStarshipGuardianReinforcementBalance = Mat.Zero;
                                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                    {
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("neither starships nor guardians are allowed for this reinforcemenmt, and starship budget is > 0, so:");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("**** reinforcementBudgetToRedirectToOtherThings += planet.CurrentStarshipGuardianReinforcementBalance = ");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.ReadableString);
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("planet.CurrentStarshipGuardianReinforcementBalance = ");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentStarshipGuardianReinforcementBalance.ReadableString);
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    }
                                }
                                else
                                {
                                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                    {
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("neither starships nor guardians are allowed for this reinforcemenmt");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    }
                                }
                            }
                            else
                            {
                                if (canPickStarship && canPickGuardian)
                                {
                                    // Next(0, 5) == 0 gives a 1 in 5 chance of starships;
                                    // otherwise guardians are bought.
                                    bool pickStarship = Configuration.NonSimRandom.Next(0, 5) == 0;//ships are more common than guardians

                                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                    {
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("both starships and guardians are allowed for this reinforcemenmt, so flipping a coin: ");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(pickStarship ? "starships" : "guardians");
                                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                    }

                                    canPickStarship = pickStarship;
                                    canPickGuardian = !pickStarship;
                                }

                                if (canPickStarship)
                                {
                                    // Starship tiers map tech levels 1 to 5 to StarshipI through
                                    // StarshipIV, then StarshipCore.
                                    planet.CurrentStarshipGuardianReinforcementBalance -= Helper_PickUnitsForReinforcement(player, planetReinforcementAITechLevel, planet, AIBuyCategoriesBase, planet.CurrentStarshipGuardianReinforcementBalance,
                                        BuyCategory.StarshipI, BuyCategory.StarshipII, BuyCategory.StarshipIII, BuyCategory.StarshipIV, BuyCategory.StarshipCore);
                                }
                                else
                                {
                                    // Guardians are bought one tech level lower than the planet's
                                    // level, but never below 1. Example: level 3 buys from
                                    // AIGuardiansII, and level 1 stays at AIGuardiansI.
                                    int planetReinforcementAITechLevelForGuardians = planetReinforcementAITechLevel;
                                    if (planetReinforcementAITechLevelForGuardians > 1)
                                        planetReinforcementAITechLevelForGuardians -= 1;
                                    planet.CurrentStarshipGuardianReinforcementBalance -= Helper_PickUnitsForReinforcement(player, planetReinforcementAITechLevelForGuardians, planet, AIBuyCategoriesBase, planet.CurrentStarshipGuardianReinforcementBalance,
                                        BuyCategory.AIGuardiansI, BuyCategory.AIGuardiansII, BuyCategory.AIGuardiansIII, BuyCategory.AIGuardiansIV, BuyCategory.AIGuardiansV);
                                }
                                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                                {
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("After picking, planet.CurrentStarshipGuardianReinforcementBalance = ");
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(planet.CurrentStarshipGuardianReinforcementBalance.ReadableString);
                                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                                }
                            }
                        }
                        #endregion Starship and Guardian Budget
                    }

                    // Only planets with at least one anchor spawn anything. Each unit in the tally
                    // becomes its own AIBuyShip command, and the tally and anchor list are cleared
                    // afterwards.
                    if (atLocation.Count > 0)
                    {
                        ZenmevelPoint overallPoint = ZenmevelPoint.Create(1000, 1000);
                        // previousObjectIndex spans all unit types, so units rotate through the
                        // anchors in order. Example: 3 anchors and 5 units go to anchors 0, 1, 2,
                        // 0, 1.
                        for (int k = tempStatic_objectsToBuild.GetPairCount(), previousObjectIndex = 0, l = 0; l < k; l++)
                        {
                            ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = tempStatic_objectsToBuild.GetPairByIndex(l);
                            for (int m = 0; m < pair.Value; m++)
                            {
                                ZenmevelPoint point;
                                int destinationUnit;
                                if (atLocation.Count <= 0)
                                {
                                    point = overallPoint;
                                    destinationUnit = -1;
                                }
                                else
                                {
                                    if (previousObjectIndex >= atLocation.Count)
                                        previousObjectIndex = 0;
                                    point = atLocation[previousObjectIndex].LocationCenter;
                                    destinationUnit = atLocation[previousObjectIndex].FGObjectNumber;
                                    previousObjectIndex++;
                                }

                                // Every spawned unit adds the per-level fraction. When the total
                                // reaches 1, one is subtracted and this unit's destination number
                                // is replaced by -570. Example at level 3, 0.175 each: the sixth
                                // unit brings the total to 1.05, gets -570, and leaves 0.05.
                                storedPercentToAddForUnits += strengthToAddToPlanetReinforceBalanceForEachReinforcementStacks;
                                if (storedPercentToAddForUnits >= Mat.One)
                                {
                                    storedPercentToAddForUnits -= Mat.One;
                                    destinationUnit = -570;
                                }

                                GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, true);
                                // Fields in order: -1, the unit type, the player number, the
                                // planet number, the spawn coordinates and the destination unit
                                // number.
                                command.Fill(-1, (int)pair.Key, player.Number, planet.PlanetNumber, point.X, point.Y, destinationUnit);
                                Game.Instance.RequestGameCommand(command);
                            }

                            if (Game.Instance.GameSettings.EnableReinforcementLogging)
                            {
                                // Trace only. It adds this type's count, and count times unit
                                // strength, into the overall totals and the per-planet totals,
                                // creating a planet's lookup the first time it is used.
                                ForegroundUnitType fgUnitType = player.UnitTypes[(int)pair.Key];
                                FInt fgUnitUnitStrength = (FInt)pair.Value * fgUnitType.Strength;

                                Pair<int, FInt> pairForLogging = logging_AIBuyShipsFromListTotals.GetItemForKey(fgUnitType.Immutable.Type);
                                pairForLogging.LeftItem += pair.Value;
                                pairForLogging.RightItem += fgUnitUnitStrength;
                                logging_AIBuyShipsFromListTotals.SetItemForKey(fgUnitType.Immutable.Type, pairForLogging);

                                if (!logging_AIBuyShipsFromListTotalsByPlanet.GetHasKey(planet.PlanetNumber))
                                    logging_AIBuyShipsFromListTotalsByPlanet[planet.PlanetNumber] = ZenmevelSparseLookup<ForegroundObjectType, Pair<int, FInt>>.Create();
                                pairForLogging = logging_AIBuyShipsFromListTotalsByPlanet[planet.PlanetNumber][fgUnitType.Immutable.Type];
                                pairForLogging.LeftItem += pair.Value;
                                pairForLogging.RightItem += fgUnitUnitStrength;
                                logging_AIBuyShipsFromListTotalsByPlanet[planet.PlanetNumber][fgUnitType.Immutable.Type] = pairForLogging;
                            }
                        }
                        tempStatic_objectsToBuild.Clear();
                        ReinforcementLogic.workingUnits.Clear();
                    }


                    // A planet uses as many rounds as its priority multiplier. A priority-2 planet
                    // with one round left drives the count to -1, and the walk ends.
                    remainingReinforcements -= multiplierFromPriority;
                    if (Game.Instance.GameSettings.EnableReinforcementLogging)
                    {
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add("remainingReinforcements -= multiplierFromPriority = ");
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(remainingReinforcements);
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    }


                    if (remainingReinforcements <= 0)
                    {
                        break;
                    }
                }

                //no point in looping at all if we couldn't spend any of the previous values
                if (previousLoopRemainingReinforcement == remainingReinforcements)
                {
                    if (didExpandToAllPlanets)
                    {
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("still have reinforcements remaining, stopping planet checks since have already expanded to all planets, remainingReinforcements = ");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(remainingReinforcements);
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                        break;//we're done here
                    }
                    else if (didExpandBeyondAlerts)
                    {
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("still have reinforcements remaining, expanding to all planets");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                        // The last tier is every planet on the player's team that is not already a
                        // candidate. That includes obstacles, offroad planets and planets without
                        // gates or command.
                        List<Planet> expanded = new List<Planet>();
                        for(int i=0;i<Game.Instance.planets.Count;i++)
                        {
                            Planet planet = Game.Instance.planets[i];
                            if (Player.AreSameTeam(planet.ControllingPlayer, player.Number)) //if I control this
                            {
                                if (!allPlanetsAITeam.Contains(planet)) //and it's not one of the planets alerted already
                                    expanded.Add(planet); //then it's one we will get to check on
                            }
                        }
                        didExpandToAllPlanets = true;
                        // The last tier is shuffled but not sorted, so its planets are tried in
                        // random order.
                        Configuration.Randomize(expanded, Configuration.NonSimRandom);
                        maybeAlertedPlanets = expanded;
                    }
                    else
                    {
                        if (Game.Instance.GameSettings.EnableReinforcementLogging)
                        {
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("still have reinforcements remaining, expanding to all reinforceable planets (both alerted and non-alerted)");
                            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                        }
                        didExpandBeyondAlerts = true;
                        // The second tier reuses the ranked full candidate list, so alerted
                        // planets are walked again there along with the rest.
                        maybeAlertedPlanets = allPlanetsAITeam;
                    }
                }
                previousLoopRemainingReinforcement = remainingReinforcements;

                // Caps the walk at 10000 passes.
                fallbackEmergencyLoopBreaker++;
                if (fallbackEmergencyLoopBreaker > 10000)
                {
                    break;
                }
            }

            //this catches anything that was left unspent
            //which we want to count as BUDGET TO REDIRECT TO OTHER THINGS
            if (remainingReinforcements > 0)
            {
                // Unspent rounds are priced at the uncapped per-round budget, the same rate used
                // for rounds cut by the cap.
                tempForReinforce_ReinforcementBudgetToRedirectToOtherThings += (uncappedAIPReinforcementFleetShipBudget * remainingReinforcements);
                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                {
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("**** reinforcementBudgetToRedirectToOtherThings += uncappedAIPReinforcementFleetShipBudget * remainingReinforcements = ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.ReadableString);
                }
            }
            #endregion Reinforcements

            if (tempForReinforce_ReinforcementBudgetToRedirectToOtherThings > Mat.Zero)
            {
                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                {
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("**** total resulting reinforcementBudgetToRedirectToOtherThings = ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.ReadableString);
                }
                //AI doesn't spend everything it's going to.  So, see which planet is at war, and give all of what remains to that planet
                //(with a multiplier, so they can eventually overcome the enemy and go around or something, hopefully)
                FInt difficultyFactor;
                // The factor by difficulty is 0.5 up to difficulty 7, 0.6 at 8, 0.8 at 9 and 1.0
                // at 10, rising by 0.2 per step above 9.
                if (player.AIDifficulty <= 7)
                    difficultyFactor = FInt.FromParts(0, 500);
                else if (player.AIDifficulty <= 8)
                    difficultyFactor = FInt.FromParts(0, 500) + (FInt.FromParts(0, 100) * (player.AIDifficulty - 7));
                else if (player.AIDifficulty <= 9)
                    difficultyFactor = FInt.FromParts(0, 600) + (FInt.FromParts(0, 200) * (player.AIDifficulty - 8));
                else
                    difficultyFactor = FInt.FromParts(0, 800) + (FInt.FromParts(0, 200) * (player.AIDifficulty - 9));
                tempForReinforce_ReinforcementBudgetToRedirectToOtherThings *= difficultyFactor;
                if (Game.Instance.GameSettings.EnableReinforcementLogging)
                {
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("reinforcementBudgetToRedirectToOtherThings *= difficultyFactor = ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.ReadableString);
                }

                // The donation carries the player number and the raw fixed-point value of the
                // scaled budget. The local is then reset to zero.
                GameCommand command = GameCommand.Create(GameCommandType.DoAIReinforcementsDonation, false);
                command.Fill(player.Number, tempForReinforce_ReinforcementBudgetToRedirectToOtherThings.RawValue);
                Game.Instance.RequestGameCommand(command);

                tempForReinforce_ReinforcementBudgetToRedirectToOtherThings = Mat.Zero;
            }
            #endregion Reinforcements

            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                int grandTotalCount = 0;
                FInt grandTotalStrength = Mat.Zero;
                // Trace only. It prints per-planet totals, then per-type totals with a grand
                // total, then appends the buffer to the log file and clears both totals lookups.
                for (int i = 0; i < logging_AIBuyShipsFromListTotalsByPlanet.GetPairCount(); i++)
                {
                    ZenmevelSparseLookupPair<int, ZenmevelSparseLookup<ForegroundObjectType, Pair<int, FInt>>> planetPair = logging_AIBuyShipsFromListTotalsByPlanet.GetPairByIndex(i);
                    Planet planet = Game.Instance.planets[planetPair.Key];
                    if (planet == null)
                        continue;

                    int totalCount = 0;
                    FInt totalStrength = Mat.Zero;
                    for (int j = 0; j < planetPair.Value.GetPairCount(); j++)
                    {
                        ZenmevelSparseLookupPair<ForegroundObjectType, Pair<int, FInt>> shipPair = planetPair.Value.GetPairByIndex(j);
                        totalCount += shipPair.Value.LeftItem;
                        totalStrength += shipPair.Value.RightItem;
                    }
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("totals for planet ").Add(planet.PlanetNumber).Add(" (").Add(planet.Name).Add("); count: ").Add(totalCount).Add(", strength: ").Add(totalStrength.ReadableString).Add(Environment.NewLine);
                }
                for (int i = 0; i < logging_AIBuyShipsFromListTotals.GetPairCount(); i++)
                {
                    ZenmevelSparseLookupPair<ForegroundObjectType, Pair<int, FInt>> pair = logging_AIBuyShipsFromListTotals.GetPairByIndex(i);
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add("totals for ").Add(pair.Key.ToString()).Add("; count: ").Add(pair.Value.LeftItem).Add(", strength: ").Add(pair.Value.RightItem.ReadableString).Add(Environment.NewLine);
                    grandTotalCount += pair.Value.LeftItem;
                    grandTotalStrength += pair.Value.RightItem;
                }
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("== grand totals; count: ").Add(grandTotalCount).Add(", strength: ").Add(grandTotalStrength.ReadableString).Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);

                Configuration.WriteToInfoFile("LogicLog_AIMechanic_Reinforcements_MainThread.txt", true, true, Player.tempBuffer_ReinforcementsLoggingMainThread.ToString());
                logging_AIBuyShipsFromListTotals.Clear();
                logging_AIBuyShipsFromListTotalsByPlanet.Clear();
            }
        }
    }

    /// <summary>
    /// Computes the per-round strength budget: 1.5 * difficulty * handicap, plus 4 + difficulty /
    /// 2, plus AIP/10 * difficulty/10. It then multiplies by 0.175, applies the limit of 35 unless
    /// uncapped, and multiplies by 1 + AIP * 0.05, the homeworld multiplier and the AI type's
    /// multiplier. Example at difficulty 8, handicap 1, AIP 100, one homeworld and multiplier 1: 12
    /// + 8 + 8 = 28, times 0.175 is 4.9, times 6 is about 29.4.
    /// </summary>
    private static FInt CalculateBaseReinforcementFleetShipBudget(Player player, int AIProgressionLevel, bool IsForUncapped)
    {
        // The name only labels trace lines, so the capped and uncapped runs can be told apart in
        // the log.
        string variableName;
        if (IsForUncapped)
            variableName = "uncappedAIPReinforcementFleetShipBudget";
        else
            variableName = "baseReinforcementFleetShipBudget";

        FInt MultiplierFromHumanHomeworlds = Mat.One;
        // Each human homeworld past the first adds 1, so 3 homeworlds give a multiplier of 3.
        if (Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount > 1)
            MultiplierFromHumanHomeworlds += Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount - 1;

        FInt baseReinforcementFleetShipBudget = FInt.FromParts(1, 500) * player.AIDifficulty * player.GetHandicapMultiplier(false);
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" = 1.5 * AIDiff * handicapMultiplier = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
        }
        baseReinforcementFleetShipBudget += 4 + player.AIDifficulty / 2;
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" += 4 + ( player.AIDifficulty / 2 ) = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
        }
        // AIP and difficulty are cast to FInt before dividing, so fractions are kept. Example: AIP
        // 100 at difficulty 8 adds 10 * 0.8 = 8.
        baseReinforcementFleetShipBudget += (FInt)AIProgressionLevel / (FInt)10 * (player.AIDifficulty / (FInt)10);
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" += ((AIP/10) * (AIDiff/10)) = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
        }

        baseReinforcementFleetShipBudget *= FInt.FromParts(0, 175);
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" *= 0.175 = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
        }

        // The limit of 35 applies before the AIP multiplier, so the capped budget still grows with
        // AIP afterwards. Only the uncapped run skips it.
        if (!IsForUncapped)
        {
            //cap reinforcement budget at roughly AIP 200.  As of launch, the AIP caps at about 230, though, so this isn't EXACT
            baseReinforcementFleetShipBudget = Mat.Min(baseReinforcementFleetShipBudget, (FInt)35);
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" must be at most 35; = ");
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
            }
        }

        baseReinforcementFleetShipBudget *= Mat.One + (FInt)AIProgressionLevel * FInt.FromParts(0, 050);
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" *= 1 + ( AIP * 0.08 ) = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
        }
        baseReinforcementFleetShipBudget *= MultiplierFromHumanHomeworlds;
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" *= MultiplierFromHumanHomeworlds = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
        }
        baseReinforcementFleetShipBudget *= player.AITypeData.ReinforcementsMultiplier;
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(variableName);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" *= player.AITypeData.ReinforcementsMultiplier = ");
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(baseReinforcementFleetShipBudget.ReadableString);
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
        }

        return baseReinforcementFleetShipBudget;
    }

    //Returns how much was spent
    private static FInt Helper_PickUnitsForReinforcement(Player player, int AITechLevel, Planet ToPlanet, Buy[] buyCategories, FInt StrengthToSpend, params BuyCategory[] CatsByTech)
    {
        // CatsByTech is indexed with the tech level minus 1, so every caller passes five
        // categories, one per level from 1 to 5.
        var workingList = buyCategories[(int)CatsByTech[AITechLevel - 1]].SubTypes;
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("called Helper_PickUnitsForReinforcement with: ");
            if (workingList.Count <= 0)
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" (... an empty list, how cute)").Add(Environment.NewLine);
            else
            {
                for (int i = 0; i < workingList.Count; i++)
                {
                    if (i > 0)
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(", ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(workingList[i].ToString());
                }
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            }
        }
        // An empty category spends nothing, and the caller's balance is left unchanged.
        if (workingList.Count <= 0) //no units!
            return Mat.Zero;

        // From here on, workingList is the shared prune result, which may repeat types in order to
        // weight the random pick.
        workingList = PruneFGTypeListAccordingToPlanetReinforcementTypes(workingList, ToPlanet, player);
        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("which became, after calling PruneFGTypeListAccordingToPlanetReinforcementTypes, : ");
            if (workingList.Count <= 0)
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(" (... an empty list, how cute)").Add(Environment.NewLine);
            else
            {
                for (int i = 0; i < workingList.Count; i++)
                {
                    if (i > 0)
                        Player.tempBuffer_ReinforcementsLoggingMainThread.Add(", ");
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(workingList[i].ToString());
                }
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add(Environment.NewLine);
            }
        }
        if (workingList.Count <= 0) //no units!
            return Mat.Zero;




        FInt spentAmount = Mat.Zero;
        // This is a trace-only tally of this call's picks. The real tally,
        // tempStatic_objectsToBuild, is not cleared here, so it keeps picks from earlier calls for
        // the same planet.
        loggingStatic_Helper_PickUnitsForReinforcement.Clear();
        // Keeps picking random types until the amount to spend reaches zero or below, so it
        // overshoots by up to one unit's strength. Example: 10 to spend with strength-4 units
        // picks three for 12 and returns 12, and the caller's balance becomes -2. A balance of 0
        // or less at entry picks nothing.
        while (StrengthToSpend > 0)
        {
            ForegroundUnitType type = player.UnitTypes[(int)workingList[Configuration.NonSimRandom.Next(0, workingList.Count)]];
            if (type == null)
                continue;
            FInt typeStrength = type.Strength;
            StrengthToSpend -= typeStrength;
            spentAmount += typeStrength;

            tempStatic_objectsToBuild[type.Immutable.Type]++;
            loggingStatic_Helper_PickUnitsForReinforcement[type.Immutable.Type]++;
        }

        if (Game.Instance.GameSettings.EnableReinforcementLogging)
        {
            Player.tempBuffer_ReinforcementsLoggingMainThread.Add("** Picked ").Add(Environment.NewLine);
            for (int i = 0; i < loggingStatic_Helper_PickUnitsForReinforcement.GetPairCount(); i++)
            {
                ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = loggingStatic_Helper_PickUnitsForReinforcement.GetPairByIndex(i);
                ForegroundUnitType type = player.UnitTypes[(int)pair.Key];
                if (type != null)
                {
                    FInt strength = type.Strength;
                    Player.tempBuffer_ReinforcementsLoggingMainThread.Add(pair.Value).Add(" ").Add(type.Immutable.Type.ToString()).Add(" @ ").Add(strength.ReadableString).Add(" each = ").Add((pair.Value * strength).ReadableString).Add(Environment.NewLine);
                }
            }
        }

        // The caller subtracts this total from the planet's balance.
        return spentAmount;
    }

    /// <summary>
    /// Builds a weighted list. Each buyable type whose ship type matches the planet's primary,
    /// secondary or tertiary reinforcement type is added 9, 3 or 1 times, and other types are left
    /// out. A later match overwrites an earlier one, so a type matching both primary and tertiary
    /// gets 1. Example: one primary type and one secondary type are picked at 9:3, which is 75% and
    /// 25%.
    /// </summary>
    public static List<ForegroundObjectType> PruneFGTypeListAccordingToPlanetReinforcementTypes(List<ForegroundObjectType> BuyableTypes, Planet Planet, Player Player)
    {
        tempList_PossibleBuyableShips.Clear();
        if (Planet != null)
        {
            for (int i = 0; i < BuyableTypes.Count; i++)
            {
                ForegroundObjectType type = BuyableTypes[i];
                var unitType = Player.UnitTypes[(int)type];
                ShipType shipType = unitType.Immutable.ShipType;
                int timesToAdd = 0;
                if (shipType == Planet.PrimaryReinforcementType)
                    timesToAdd = 9;//the primary is three times more likely to appear than the normal expected frequency
                if (shipType == Planet.SecondaryReinforcementType)
                    timesToAdd = 3;//the seconday is thrice as likely to appear than the normal expected frequency
                if (shipType == Planet.TertiaryReinforcementType)
                    timesToAdd = 1;//the tertiary is as likely to appear as the rest of the stuff.  A side effect of this is the tertiary increases variety

                // Repeating a type in the list is how the weights work, since the caller picks a
                // uniformly random index.
                for (int j = 0; j < timesToAdd; j++)
                    tempList_PossibleBuyableShips.Add(type);
            }
        }

        // If nothing matched, which is always the case when the planet is null, or on a 5 in 100
        // roll, the full list is returned with each type once and unweighted.
        if (tempList_PossibleBuyableShips.Count <= 0 //if we filtered too aggressively
            || Configuration.NonSimRandom.Next(0, 100) < 5) //or we landed by chance
        { //just return the full list
            tempList_PossibleBuyableShips.Clear();
            tempList_PossibleBuyableShips.AddRange(BuyableTypes);
        }
        // Returns the shared static list, not a copy, so the next call overwrites it.
        return tempList_PossibleBuyableShips;
    }

    #region Logging
    /// <summary>
    /// Trace-only totals per unit type over one call: the number of units bought and their summed
    /// strength.
    /// </summary>
    private readonly static ZenmevelSparseLookup<ForegroundObjectType, Pair<int, FInt>> logging_AIBuyShipsFromListTotals = ZenmevelSparseLookup<ForegroundObjectType, Pair<int, FInt>>.Create();
    /// <summary>
    /// The same totals kept separately for each planet number, printed per planet at the end of the
    /// call.
    /// </summary>
    private readonly static ZenmevelSparseLookup<int, ZenmevelSparseLookup<ForegroundObjectType, Pair<int, FInt>>> logging_AIBuyShipsFromListTotalsByPlanet = ZenmevelSparseLookup<int, ZenmevelSparseLookup<ForegroundObjectType, Pair<int, FInt>>>.Create();
    /// <summary>
    /// Per-type pick counts for one helper call, used only to print what that call picked.
    /// </summary>
    private readonly static ZenmevelSparseLookup<ForegroundObjectType, int> loggingStatic_Helper_PickUnitsForReinforcement = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
    #endregion Logging

    /// <summary>
    /// Unit counts per type to spawn at the planet being processed.
    /// Helper_PickUnitsForReinforcement fills it, and the spawn step reads it and clears it.
    /// </summary>
    private readonly static ZenmevelSparseLookup<ForegroundObjectType, int> tempStatic_objectsToBuild = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
}
