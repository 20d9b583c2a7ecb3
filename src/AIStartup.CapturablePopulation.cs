/*
 * Seeds one AI player's starting structures into a newly generated map. A first scan sorts on-road
 * planets into working lists and derives map-size and player-count figures that later blocks scale
 * by. Stage 1 places each owned planet's command station; stage 2, which needs those stations,
 * runs a series of blocks, one per structure family. Most blocks are keyed by one
 * ForegroundObjectType in AIUnitCapturablePopulation and end with SetAICapture, so a later call
 * skips families already seeded. Every random choice draws from mapRandom in a fixed order, so
 * reordering blocks or adding draws shifts all later placements for a seed.
 */
using System;
using System.Collections.Generic;

public static partial class AIStartup {
    /// <summary>
    /// stage selects the work: 1 places command stations, 2 places everything else, and any other
    /// value does nothing after the planet scan. LoadingExistingGameOfVersion is compared with -1
    /// and with a save version only in the Dire Guardian check; -1 is treated as a new game.
    /// mapRandom is shared by every block, so the same map comes out only when the caller passes a
    /// generator in the same state.
    /// </summary>
    public static void CheckCapturablePopulation(Player player, MersenneTwister mapRandom, int stage, int LoadingExistingGameOfVersion) {
        // Map seeding runs only on the non-sim host and never during a tutorial. Every other peer
        // must get these structures from the host.
        if (!Game.Instance.IsGameHostNonSim || Game.Instance.CurrentTutorial != null)
            return;
        // Short alias for the base buy categories. It is used only by the minelayer block below.
        Buy[] possible = player.AIBuyCategoriesBase;
        // Planets owned by this AI or an ally according to Player.AreSameTeam. Several blocks
        // shuffle this list in place before use, so its order at any point is whatever the last
        // shuffle left.
        List<Planet> planets = new List<Planet>();
        // Planets this AI controls directly, home and core planets included. Most per-planet
        // blocks walk this list, and many shuffle it first, so each block sees the order left by
        // the previous shuffle.
        List<Planet> normalPlanets = new List<Planet>();
        List<Planet> homePlanets = new List<Planet>();
        List<Planet> originalPlanets = new List<Planet>();
        List<Planet> spireUnits = new List<Planet>();
        // Planets held by player numbers 0 to 7. The fabricator placements receive it, and a
        // backdoor hacker AI puts wormholes near the home planets in it.
        List<Planet> originalPlanetsWithoutPossibliltyOfBeingCaptured = new List<Planet>();
        // Non-AI planets plus team home and core planets, each at most once. The Dyson golem, Dark
        // Spire spawner, Showdown and Genesis blocks measure distance from this wider set, which
        // also keeps them away from AI strongholds.
        List<Planet> viableProductionPlanets = new List<Planet>();
        // Filled by FillViableGoodCapturablesLocation before the factory, shipyard and research
        // station passes. The random-structure calls later receive it with whatever the last fill
        // left in it, or empty if none of those blocks ran this call.
        List<Planet> boostPlanetsNearHome = new List<Planet>();
        // Shared working list for the shield generator and Reptite blocks; each clears it before
        // filling, so neither sees the other's entries.
        List<Planet> scratchPlanets = new List<Planet>();
        // Per-planet views used by the ring rejection loops: resources for the 600 spacing test,
        // commandPosts (below) for the 4000 spacing test.
        List<OtherObject> resources;
        List<ForegroundObject> commandPosts;
        Planet planetToCheck = null;
        // One scan sorts every on-road planet into the working lists. Offroad planets never reach
        // any of them.
        for (int i = 0; i < Game.Instance.planets.Count; i++) {
            planetToCheck = Game.Instance.planets[i];
            if (planetToCheck.IsOffroad)
                continue;
            // Planets owned by this AI. Its own home planets and its core planets are also kept in
            // separate lists, which the Spire Archive fallback uses.
            if (planetToCheck.ControllingPlayer == player.Number) {
                normalPlanets.Add(planetToCheck);
                if (planetToCheck.PlayerHomePlanet == player.Number)
                    homePlanets.Add(planetToCheck);
                else if (planetToCheck.IsCoreAIPlanet)
                    originalPlanets.Add(planetToCheck);
            }
            // Player numbers 0 to 7 are treated as the non-AI side here. Their planets are the
            // seeds for every later distance pass.
            if (planetToCheck.ControllingPlayer >= 0 && planetToCheck.ControllingPlayer < 8) {
                originalPlanetsWithoutPossibliltyOfBeingCaptured.Add(planetToCheck);
                // The Contains test matters because the team test below may add the same planet
                // again when a player numbered 0 to 7 is on this AI's team.
                if (!viableProductionPlanets.Contains(planetToCheck))
                    viableProductionPlanets.Add(planetToCheck);
            }
            // Team planets include allies' planets. Research stations, golems, fabricators and the
            // Showdown and Genesis blocks choose from this wider list.
            if (Player.AreSameTeam(planetToCheck.ControllingPlayer, player.Number)) {
                planets.Add(planetToCheck);
                // From the team side only home planets of any player and core planets join the
                // production list; plain team planets do not.
                if (planetToCheck.PlayerHomePlanet >= 0 && !viableProductionPlanets.Contains(planetToCheck))
                    viableProductionPlanets.Add(planetToCheck);
                else if (planetToCheck.IsCoreAIPlanet && !viableProductionPlanets.Contains(planetToCheck))
                    viableProductionPlanets.Add(planetToCheck);
                // A team planet that is neither a home nor a core planet, but links to a core
                // planet, can hold the Spire Archive. It is skipped if it already has one.
                if (planetToCheck.PlayerHomePlanet < 0 && !planetToCheck.IsCoreAIPlanet) {
                    // Reset for each candidate planet; set when any neighbour is a core planet.
                    bool isSpireEnclave = false;
                    foreach (Planet lp in planetToCheck.LinkedPlanets) {
                        if (lp.IsCoreAIPlanet) {
                            isSpireEnclave = true;
                            break;
                        }
                    }
                    if (isSpireEnclave && planetToCheck.GetCountOfType(ForegroundObjectType.SpireArchive) <= 0)
                        spireUnits.Add(planetToCheck);
                }
            }
        }
        // Sums difficulty over AI players and tracks the highest value, which gates the easy-game
        // research station.
        int humanCount = 0;
        FInt highestDifficulty = Mat.Zero;
        FInt totalDifficultySpread = Mat.Zero;
        int aiPlayerCount = 0;
        foreach (Player aPlayer in Game.Instance.players) {
            if (aPlayer.Type == PlayerType.AI) {
                // aiPlayerCount also serves as the divisor for the average below.
                totalDifficultySpread += aPlayer.AIDifficulty; aiPlayerCount++;
                if (aPlayer.AIDifficulty > highestDifficulty)
                    highestDifficulty = aPlayer.AIDifficulty;
            }
        }
        Planet countedPlanet = null;
        // Counts every planet that was originally a home planet, whoever owns it now.
        for(int i = 0; i < Game.Instance.planets.Count; i++) {
            countedPlanet = Game.Instance.planets[i];
            // Counts planets whatever they are now, so a captured or abandoned original home still
            // adds to humanCount.
            if (countedPlanet.WasOriginallyHomePlanet)
                humanCount++;
        }
        // The count is reduced by 2. With 4 such planets humanCount is 2, and with fewer than 2 it
        // goes negative. Factory, shipyard, golem, fabricator and Reptite totals below all start
        // from this value.
        humanCount -= 2;
        // Divides by the number of AI players, so the average assumes at least one AI is present.
        totalDifficultySpread /= aiPlayerCount;
        // Used throughout as the retry flag of every rejection-sampling loop: true means no point
        // has been tried yet or the last candidate was rejected, so the loop draws again.
        bool appliesPanSpireBonus = true;
        // Carries over between blocks; every placement in this method assigns it before calling
        // AIBuyShip except the easy-game research station.
        ZenmevelPoint locationFromStart = ZenmevelPoint.Create(0, 0);
        int viableProductionPlanetCount = 0;
        // Counts planets that are neither obstacles nor offroad. Many totals below scale with this
        // map-size figure.
        for (int i = 0; i < Game.Instance.planets.Count; i++) {
            countedPlanet = Game.Instance.planets[i];
            if (!countedPlanet.IsObstacle && !countedPlanet.IsOffroad) {
                // Owner does not matter here, so the figure measures the whole map rather than
                // this AI's share of it.
                viableProductionPlanetCount++;
            }
        }
        // Scales small maps down. 40 viable planets give 40/80 = 0.5, and 80 or more give 1.
        FInt viableHomeModifier = Mat.One;
        // The division is done on FInt values, so 50 planets give 0.625 instead of truncating to
        // 0.
        if (viableProductionPlanetCount < 80)
            viableHomeModifier = (FInt)viableProductionPlanetCount / (FInt)80;
        // Stage 1 places only the command stations. Stage 2 relies on them, because nearly every
        // later loop skips planets whose OrbitalCommandStation is null.
        if (stage == 1) {
            // Walks every planet this AI owns in scan order; stage 1 does not shuffle, so station
            // types and points depend only on that order and the seed.
            foreach (Planet planet in normalPlanets) {
                // A station is already present, so the planet is skipped and the step does not
                // double up.
                if (planet.OrbitalCommandStation != null)
                    continue;//we're already gone
                // A planet with no subcommander gets one picked here. Stage 2 looks up the same
                // SubcommanderType later.
                if (planet.SubcommanderType == AISubcommanderType.None)
                    planet.SubcommanderType = player.AITypeData.SelectSubcommanderTypeForPlanet(planet, mapRandom);
                // Lookup is indexed by the subcommander enum's integer value, so every
                // AISubcommanderType used here needs an entry.
                AISubcommanderTypeData subcommander = AISubcommanderTypeData.Lookup[(int)planet.SubcommanderType];
                ForegroundObjectType toTryType;
                // Only this AI's own home planets get the home station type; any other owned
                // planet, including another player's home, takes the normal type, chosen with a
                // planet-specific roll.
                if (planet.PlayerHomePlanet == player.Number)
                    toTryType = player.AIPlayersOnly_GetHomeCommandStationType();
                else
                    toTryType = player.AIPlayersOnly_GetNormalOrbitalCommandStationType(planet, mapRandom);
                // The subcommander chooses the station position for the home or normal station
                // type.
                locationFromStart = subcommander.GetPointToTryForCommandStation(toTryType, planet, mapRandom);
                // The return value is not kept; stage 2 finds the station through
                // planet.OrbitalCommandStation instead.
                AIBuyShip(toTryType, player.Number, planet.PlanetNumber, locationFromStart);
            }
        } else if (stage == 2) {
            //first command posts
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.SpecialForcesCommandPost)) {
                // Shuffled three times with the map seed, so the order stays reproducible for the
                // same seed.
                Configuration.Randomize(normalPlanets, mapRandom);
                // Three shuffles in a row draw more values from the map seed than one would, so
                // changing the number of shuffles anywhere changes every placement after it.
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // The planet count is divided by 20 as an integer before multiplying. Difficulty 7
                // on 80 viable planets gives 7 * 4 = 28. The floor of 5 covers small maps.
                int leftToAdd = (player.AIDifficulty * (viableProductionPlanetCount / 20)).IntValue;
                // The floor applies after truncation, so a small map at any difficulty still gets
                // 5 posts if there are planets to hold them.
                if (leftToAdd < 5)
                    leftToAdd = 5;
                // Holds how many posts the current planet still takes; set fresh for each planet.
                int amountPlaced = 0;
                // Drops once per placed post, not once per planet. With 10 stationed planets and a
                // budget of 28, every planet sees more posts left than this count and takes 2, so
                // the 10 planets place 20 and 8 of the 28 remain when the loop ends.
                int totalPlanetsRemaining = normalPlanets.Count;
                // Command-post placement visits each AI planet in shuffled order.
                foreach (Planet planet in normalPlanets) {
                    // A planet without a station is skipped before any budget is spent on it,
                    // because the spacing test below reads the station position.
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    // When more posts remain than planets, each planet takes 2 so the budget can
                    // still be spent.
                    amountPlaced = (leftToAdd > totalPlanetsRemaining ? 2 : 1);
                    // About 6 in 1000 planets get one extra post. leftToAdd is raised as well, so
                    // the bonus does not reduce the total.
                    if (mapRandom.Next(0, 1000) <= 5) {
                        // The extra post raises both this planet's quota and the overall budget,
                        // so it comes on top of the planned total.
                        amountPlaced++;
                        leftToAdd++;
                    }
                    // Places this planet's posts one at a time, stopping early once the budget is
                    // spent.
                    while (amountPlaced > 0) {
                        // Set true before each post so the sampling loop below runs at least once.
                        appliesPanSpireBonus = true;
                        resources = planet.FgResources;
                        commandPosts = planet.CommandPosts;
                        // Rejection sampling picks a point in the ring 45600 to 55100 from the
                        // planet centre. It retries while the point lies within 600 of a resource,
                        // or within 4000 of the station or an existing command post. There is no
                        // retry cap, so a crowded ring keeps looping.
                        while(appliesPanSpireBonus) {
                            // Candidates are drawn around (0, 0) between radius 45600 and 55100;
                            // each rejection draws a fresh point from the map seed.
                            locationFromStart = Mat.GetRandomPointFromCircleCenter(mapRandom, ZenmevelPoint.Create(0, 0), 45600, 55100, false);
                            appliesPanSpireBonus = false;
                            foreach (OtherObject obj in resources) {
                                if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 600) < 600) {
                                    appliesPanSpireBonus = true;
                                    break;
                                }
                            }
                            if (!appliesPanSpireBonus) {
                                // The station test runs only after the resource test passes, so a
                                // point near a resource never reaches it.
                                if (Mat.ApproxDistanceBetweenPointsFast(planet.OrbitalCommandStation.LocationCenter, locationFromStart, 4000) < 4000)
                                    appliesPanSpireBonus = true;
                            }
                            if (!appliesPanSpireBonus) {
                                // Posts placed earlier on this planet count here only if they
                                // appear in planet.CommandPosts.
                                foreach (ForegroundObject obj in commandPosts) {
                                    if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 4000) < 4000) {
                                        appliesPanSpireBonus = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Each placed post lowers the remaining total, the remaining-planet count
                        // and this planet's quota.
                        AIBuyShip(ForegroundObjectType.SpecialForcesCommandPost, player.Number, planet.PlanetNumber, locationFromStart);
                        // Each post counts against the remaining-planet figure as well, which is
                        // why that figure falls faster than the planet list.
                        totalPlanetsRemaining--;
                        leftToAdd--;
                        amountPlaced--;
                        // Ends the current planet's posts as soon as the overall budget is spent;
                        // the check after this loop then ends the planet loop too.
                        if (leftToAdd <= 0)
                            break;
                    }
                    // Leaves the planet loop, so later planets in the shuffled order get no posts
                    // once the budget is used up.
                    if (leftToAdd <= 0)
                        break;
                }
                // Marks the type as seeded, so a later run for this player skips the block. Every
                // block below ends the same way.
                SetAICapture(player, ForegroundObjectType.SpecialForcesCommandPost);
            }
            // This guard-post block is keyed by UnusedCommandPostOld; it places no object of that
            // type, and the key only records that the block has run.
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.UnusedCommandPostOld)) {
                // Builds a tab-separated table of each planet's inputs. It is written to a log
                // file only when advanced logging is on.
                ZenmevelCharacterBuffer debug = new ZenmevelCharacterBuffer();
                // The header row names eight columns; each planet row below fills them in the same
                // order.
                debug.Add("Name").Add("\t").Add("AIOriginalTechLevel").Add("\t").Add("AIUpgradeTechLevelAmount").Add("\t").Add("WasOriginallyHomePlanet").Add("\t").Add("IsCoreAIPlanet").Add("\t").Add("AIStrengthLevel").Add("\t").Add("CommandPoints").Add("\t").Add("MetalSpots").Add(Environment.NewLine);
                // guardTypes is the regular pool for the current planet and normalTypes the pool
                // of special extras; both are reassigned for each planet.
                List<ForegroundObjectType> guardTypes = null;
                List<ForegroundObjectType> normalTypes = null;
                // Difficulty 9 gives 6 posts, which is also the cap of 7 at most. The per-planet
                // maximum is that value times 2.5, rounded, so 6 becomes 15.
                int maxAmountOfPostsToAdd = (player.AIDifficulty * 2 / 3).IntValue;
                // The cap holds at difficulty 10 and below: 10 * 2 / 3 truncates to 6.
                if (maxAmountOfPostsToAdd > 7) maxAmountOfPostsToAdd = 7;
                // Math.Round uses banker's rounding by default, so difficulty 8 gives 5, and 5 *
                // 2.5 = 12.5 rounds to 12 rather than 13.
                int absoluteMaximumAmountOfPostsPerPlanet = (int)Math.Round(maxAmountOfPostsToAdd * 2.5);
                // The current planet's remaining post budget, spent first at resources and then at
                // free points.
                int amountToSpendHere = 0;
                // Counts posts on the current planet that must take guardTypes[0]; it comes from
                // the subcommander and stays 0 on home-style planets.
                int amountOfEnergyToUse = 0;
                // True when the planet uses category 72; only then can the first pass place an
                // eye-behaviour special post.
                bool normalTypesGetsHomePlanetTypes = false;
                bool isHumanNeighbor = false;
                ForegroundObjectType guardPostTypeToAdd;
                // Records that the current planet already has one eye-behaviour special post.
                bool bringsGuardianPost;
                foreach (Planet planet in normalPlanets) {
                    // A planet whose station is missing gets no guard posts at all from this
                    // block.
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    // Home planets always get 8 guard posts.
                    if (planet.PlayerHomePlanet >= 0)
                        amountToSpendHere = 8;
                    else {
                        // AIStrengthLevel is read as a percentage of the per-planet maximum.
                        // Strength 40 with a maximum of 15 gives 6. The result is then raised to
                        // at least the base amount, and core planets get the full maximum.
                        amountToSpendHere = (int)Math.Round(planet.AIStrengthLevel / 100d * absoluteMaximumAmountOfPostsPerPlanet);
                        // Math.Round rounds halves to even, so strength 25 with a maximum of 10
                        // gives 2.5, rounded to 2, which this floor lifts to 4 at difficulty 6.
                        if (amountToSpendHere < maxAmountOfPostsToAdd)
                            amountToSpendHere = maxAmountOfPostsToAdd;
                        if (planet.IsCoreAIPlanet && amountToSpendHere < absoluteMaximumAmountOfPostsPerPlanet)
                            amountToSpendHere = absoluteMaximumAmountOfPostsPerPlanet;
                    }
                    // Checks whether any linked planet is a home planet numbered 0 to 7.
                    isHumanNeighbor = false;
                    foreach (Planet linked in planet.LinkedPlanets) {
                        // Only home planets count here; a neighbour that is merely owned by player
                        // 0 to 7 does not trigger the cut.
                        if (linked.PlayerHomePlanet >= 0 && linked.PlayerHomePlanet < 8) {
                            isHumanNeighbor = true;
                            break;
                        }
                    }
                    // An unupgraded ordinary planet beside such a home gets a third of its posts
                    // below difficulty 10, using integer division: 6 becomes 2.
                    if (isHumanNeighbor && player.AIDifficulty < 10 && !planet.IsCoreAIPlanet && planet.PlayerHomePlanet < 0 && planet.AIUpgradeTechLevelAmount <= 0)
                        amountToSpendHere /= 3;
                    // The column headed CommandPoints receives amountToSpendHere after the
                    // neighbour cut, and the one headed MetalSpots receives the planet's energy
                    // capsule count.
                    debug.Add(planet.Name).Add("\t").Add(planet.AIOriginalTechLevel).Add("\t").Add(planet.AIUpgradeTechLevelAmount).Add("\t").Add(planet.WasOriginallyHomePlanet).Add("\t").Add(planet.IsCoreAIPlanet).Add("\t").Add(planet.AIStrengthLevel).Add("\t").Add(amountToSpendHere).Add("\t").Add(planet.FgEnergyCapsules.Count).Add(Environment.NewLine);
                    // Uses the SubcommanderType stage 1 chose or kept for the planet, so the same
                    // subcommander that placed the station now places the guard posts.
                    AISubcommanderTypeData subcommander = AISubcommanderTypeData.Lookup[(int)planet.SubcommanderType];
                    // These three are reset for every planet because the branches below assign
                    // them only on some paths.
                    guardTypes = null;
                    amountOfEnergyToUse = 0;
                    normalTypesGetsHomePlanetTypes = false;
                    // Home planets, and any planet whose subcommander returns no guard types, use
                    // category 72. Only they may receive the special types from category 127.
                    if (planet.PlayerHomePlanet >= 0) {
                        guardTypes = player.AIBuyCategoriesBase[72].SubTypes;
                        // Set so that eye-behaviour specials from category 127 are allowed on this
                        // planet.
                        normalTypesGetsHomePlanetTypes = true;
                    } else {
                        // The subcommander can also reserve a number of energy posts. These always
                        // use guardTypes[0].
                        guardTypes = subcommander.GetNonCoreGuardPostTypes(planet, mapRandom, out amountOfEnergyToUse);
                        // An ordinary planet with subcommander guard types cannot take an
                        // eye-behaviour special in the first pass.
                        normalTypesGetsHomePlanetTypes = false;
                    }
                    if (guardTypes == null) {
                        // The energy reservation is dropped together with the subcommander's list,
                        // since guardTypes[0] now comes from category 72.
                        amountOfEnergyToUse = 0;
                        guardTypes = player.AIBuyCategoriesBase[72].SubTypes;
                        normalTypesGetsHomePlanetTypes = true;
                    }
                    // Category 127 is read for every planet; whether its types are used depends on
                    // realAmountToAdd, which stays 0 on most ordinary planets.
                    normalTypes = player.AIBuyCategoriesBase[127].SubTypes;
                    int realAmountToAdd;
                    // Home-style planets get 3 extra special posts at difficulty 9 and above. At 8
                    // they get 2 or 3, at 7 they get 1 or 2, and below that 0 or 1. AI types with
                    // extra brutal posts add one more.
                    if (normalTypesGetsHomePlanetTypes) {
                        // Difficulty 9 and 10 always give 3, with no random draw, so those
                        // difficulties consume one fewer value from the map seed here.
                        if (player.AIDifficulty >= 9)
                            realAmountToAdd = 3;
                        else if (player.AIDifficulty >= 8)
                            realAmountToAdd = mapRandom.NextWithInclusiveUpperBound(2, 3);
                        else if (player.AIDifficulty >= 7)
                            realAmountToAdd = mapRandom.NextWithInclusiveUpperBound(1, 2);
                        else
                            realAmountToAdd = mapRandom.NextWithInclusiveUpperBound(0, 1);
                        // The bonus applies after the difficulty tier, so an extra-brutal AI at
                        // difficulty 9 gets 4.
                        if (player.AITypeData.GetsExtraBrutalPostsAllOver)
                            realAmountToAdd += 1;
                    } else {
                        // Ordinary planets start with no extras; only the extra-brutal branch
                        // below can raise this.
                        realAmountToAdd = 0;
                        // Other planets get one special post only for extra-brutal AI types, and
                        // only on non-nomad core planets or planets of tech level 4 and up. It is
                        // withheld when a home command station sits within two links.
                        if (player.AITypeData.GetsExtraBrutalPostsAllOver && !planet.IsNomad && (planet.IsCoreAIPlanet || planet.AIOriginalTechLevel >= 4)) {
                            // Looks for a home command station on a neighbour or on a neighbour's
                            // neighbour.
                            bool isAnEscapePoint = false;
                            for (int i = 0; i < planet.LinkedPlanets.Count; i++) {
                                Planet link = planet.LinkedPlanets[i];
                                if (link.OrbitalCommandStation != null && link.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome) {
                                    isAnEscapePoint = true;
                                    break;
                                }
                                // Second-hop planets are checked for each first-hop planet; a
                                // planet reached through two neighbours is checked twice, which
                                // only costs time.
                                for (int j = 0; j < link.LinkedPlanets.Count; j++) {
                                    Planet link2 = link.LinkedPlanets[j];
                                    if (link2.OrbitalCommandStation != null && link2.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome) {
                                        isAnEscapePoint = true;
                                        break;
                                    }
                                }
                                // Ends the neighbour loop once any home station is found at either
                                // depth.
                                if (isAnEscapePoint) break;
                            }
                            // The extra post is granted only when no home station is within two
                            // links.
                            if (!isAnEscapePoint)
                                realAmountToAdd += 1;
                        }
                    }
                    // Walks FgResources in list order; each non-wormhole resource takes at most
                    // one post.
                    int index = 0;
                    resources = planet.FgResources;
                    bringsGuardianPost = false;
                    // Set once the reserved energy posts are used up and other types exist; from
                    // then on random picks start at index 1.
                    bool skipFirstGuardType = false;
                    #region Add Guard Posts at Wormholes
                    // First pass puts one guard post at each non-wormhole resource until the
                    // planet's budget runs out.
                    while (amountToSpendHere > 0 && index < resources.Count) {
                        // Steps past consecutive wormhole entries so the next test lands on a
                        // resource that can take a post.
                        while (index < resources.Count && (resources[index].TypeData.Type == ForegroundObjectType.Wormhole || resources[index].TypeData.Type == ForegroundObjectType.WormholeAI))
                            index++;//skip the wormholes
                        // Ends the first pass when only wormholes remain at or after index.
                        if (index >= resources.Count)
                            break;
                        guardPostTypeToAdd = ForegroundObjectType.None;
                        // A special post is tried first while extras remain. An eye-behaviour type
                        // is allowed at most once per planet, and in this pass only on home-style
                        // planets. A rejected pick falls back to a regular guard type.
                        if (normalTypes != null && realAmountToAdd > 0) {
                            // A None entry in category 127 yields no special post and does not use
                            // up an extra.
                            guardPostTypeToAdd = normalTypes[mapRandom.Next(0, normalTypes.Count)];
                            if (guardPostTypeToAdd != ForegroundObjectType.None) {
                                // player.UnitTypes is indexed by the type's integer value.
                                ForegroundUnitType typeToTry = player.UnitTypes[(int)guardPostTypeToAdd];
                                if (typeToTry.Immutable.AIEyeBehaviorType != AIEyeBehaviorType.None) {
                                    // In the first pass an eye-behaviour pick is dropped when the
                                    // planet is not home-style or already has one; the dropped
                                    // pick does not use an extra, so another special can be tried
                                    // at the next resource.
                                    if (bringsGuardianPost || !normalTypesGetsHomePlanetTypes)
                                        guardPostTypeToAdd = ForegroundObjectType.None;
                                    else
                                        bringsGuardianPost = true;
                                }
                            }
                            if (guardPostTypeToAdd != ForegroundObjectType.None)
                                realAmountToAdd--;
                        }
                        // Energy posts override any pick and always take guardTypes[0]. Once they
                        // are used up, index 0 is excluded from random picks when other types
                        // exist.
                        if (amountOfEnergyToUse > 0) {
                            // Every reserved energy post takes guardTypes[0], whatever special was
                            // picked just before.
                            guardPostTypeToAdd = guardTypes[0];
                            amountOfEnergyToUse--;
                            if (amountOfEnergyToUse <= 0 && guardTypes.Count > 1)
                                skipFirstGuardType = true;
                        }
                        if (guardPostTypeToAdd == ForegroundObjectType.None)
                            guardPostTypeToAdd = guardTypes[mapRandom.Next(skipFirstGuardType ? 1 : 0, guardTypes.Count)];
                        locationFromStart = subcommander.GetPointToTryForGuardPost(guardPostTypeToAdd, planet, mapRandom);
                        // A zero point from the subcommander means no position was chosen, so the
                        // post sits on the resource itself.
                        if (locationFromStart == ZenmevelPoint.ZeroZeroInstance)
                            locationFromStart = resources[index].LocationCenter;
                        // Each post goes either at the subcommander's point or on the resource
                        // itself.
                        AIBuyShip(guardPostTypeToAdd, player.Number, planet.PlanetNumber, locationFromStart);
                        // One resource and one unit of budget per post; when resources run out
                        // first, the rest of the budget passes to the free-point pass.
                        index++;
                        amountToSpendHere--;
                    }
                    #endregion
                    // Ordinary, unupgraded planets stop after the resource pass. Only home, core
                    // and upgraded planets spend the rest of their budget.
                    if (!planet.IsCoreAIPlanet && planet.PlayerHomePlanet < 0 && planet.AIUpgradeTechLevelAmount <= 0)
                        amountToSpendHere = 0;
                    // Second pass spends the leftover budget at free positions. Here an
                    // eye-behaviour post is allowed once on any planet, unless the first pass
                    // already placed one.
                    while (amountToSpendHere > 0) {
                        // Set true for each post so the point search below runs at least once.
                        appliesPanSpireBonus = true;
                        resources = planet.FgResources;
                        commandPosts = planet.CommandPosts;
                        guardPostTypeToAdd = ForegroundObjectType.None;
                        // A special is still tried while extras remain, even after the first pass
                        // has used some.
                        if (normalTypes != null && realAmountToAdd > 0) {
                            guardPostTypeToAdd = normalTypes[mapRandom.Next(0, normalTypes.Count)];
                            if (guardPostTypeToAdd != ForegroundObjectType.None) {
                                ForegroundUnitType typeToTry = player.UnitTypes[(int)guardPostTypeToAdd];
                                if (typeToTry.Immutable.AIEyeBehaviorType != AIEyeBehaviorType.None) {
                                    if (bringsGuardianPost)
                                        guardPostTypeToAdd = ForegroundObjectType.None;
                                    else
                                        bringsGuardianPost = true;
                                }
                            }
                            if (guardPostTypeToAdd != ForegroundObjectType.None)
                                realAmountToAdd--;
                        }
                        // Energy posts left over from the first pass are spent here the same way.
                        if (amountOfEnergyToUse > 0) {
                            guardPostTypeToAdd = guardTypes[0];
                            amountOfEnergyToUse--;
                            if (amountOfEnergyToUse <= 0 && guardTypes.Count > 1)
                                skipFirstGuardType = true;
                        }
                        if (guardPostTypeToAdd == ForegroundObjectType.None)
                            guardPostTypeToAdd = guardTypes[mapRandom.Next(skipFirstGuardType ? 1 : 0, guardTypes.Count)];
                        // The ring retry runs only when the subcommander returns the zero point.
                        // The fallback ring spans 600 to 51100, with the same 600 and 4000 spacing
                        // rules as above.
                        while (appliesPanSpireBonus) {
                            // Cleared before the subcommander call, so a non-zero point from it
                            // ends the search after one try.
                            appliesPanSpireBonus = false;
                            // Each retry asks the subcommander again first, so a later call may
                            // return a real point and end the search without ring sampling.
                            locationFromStart = subcommander.GetPointToTryForGuardPost(guardPostTypeToAdd, planet, mapRandom);
                            if (locationFromStart == ZenmevelPoint.ZeroZeroInstance) {
                                // The fallback ring starts at 600, much closer in than the 45600
                                // ring used for special-forces command posts.
                                locationFromStart = Mat.GetRandomPointFromCircleCenter(mapRandom, ZenmevelPoint.Create(0, 0), 600, 51100, false);
                                appliesPanSpireBonus = false;
                                foreach (OtherObject obj in resources) {
                                    if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 600) < 600) {
                                        appliesPanSpireBonus = true;
                                        break;
                                    }
                                }
                                if (!appliesPanSpireBonus) {
                                    if (Mat.ApproxDistanceBetweenPointsFast(planet.OrbitalCommandStation.LocationCenter, locationFromStart, 4000) < 4000)
                                        appliesPanSpireBonus = true;
                                }
                                if (!appliesPanSpireBonus) {
                                    foreach (ForegroundObject obj in commandPosts) {
                                        if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 4000) < 4000) {
                                            appliesPanSpireBonus = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        AIBuyShip(guardPostTypeToAdd, player.Number, planet.PlanetNumber, locationFromStart);
                        // The free-point pass has no resource limit, so it runs until the whole
                        // budget is placed.
                        amountToSpendHere--;
                    }
                }
                // Marked after every planet has been processed, including planets skipped for a
                // missing station.
                SetAICapture(player, ForegroundObjectType.UnusedCommandPostOld);
                // The table covers every planet of this AI and is written once, after the loop.
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    Configuration.WriteToInfoFile("LogicLog_Mapgen.txt", debug.ToString());
            }
            //barracks
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AIBarracks)) {
                // Recomputes DistanceFromOtherPlanet as hops from the non-AI-owned planets. The
                // distance filters below read it. Blocks further down repeat this call because
                // other steps may overwrite the value.
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                // Barracks are stocked with units: 24 mobile core units on home and core planets
                // plus a difficulty-scaled strength budget of special units chosen by tech level.
                // The shuffle decides which far planets fall inside the barracks count.
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // 24 mobile core units are stocked into barracks on home and core planets.
                const int defaultToAdd = 12 * 2;
                // A strength budget, not a unit count; the loop further down keeps adding units
                // until their summed strength reaches it.
                int toAdd;
                // Strength budget for the special units. Difficulty 5 gives 350, 7 gives 500, and
                // 9 gives 500 + 160 * 2 = 820.
                if (player.AIDifficulty < 7)
                    toAdd = ((FInt)70 * player.AIDifficulty).IntValue;
                else if (player.AIDifficulty == 7)
                    toAdd = 500;
                else
                    toAdd = ((FInt)500 + (FInt)160 * (player.AIDifficulty - (FInt)7)).IntValue;
                // normalTypes here is a local that hides the guard-post block's variable only in
                // name; it holds category 83.
                List<ForegroundObjectType> normalTypes;
                List<ForegroundObjectType> specialTypes;
                ForegroundObjectType typeToAdd;
                ForegroundUnitType prototypeToTry;
                // FromParts(0, 66) is 0.066. Difficulty 7 with 30 planets gives 13.86, which
                // becomes 13 barracks.
                int amountOfBarracksToPlace = (player.AIDifficulty * normalPlanets.Count * FInt.FromParts(0, 66)).IntValue;
                // Running total of the strength already stocked in the current barracks.
                FInt contentionBetween;
                ForegroundObject barracks;
                foreach (Planet planet in normalPlanets) {
                    // A planet without a station cannot host a barracks, because the point below
                    // falls back to the station.
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    // Barracks go only on planets at least 3 hops from a non-AI planet. Skipped
                    // planets do not use up the count.
                    if (planet.DistanceFromOtherPlanet < 3)
                        continue;
                    // The barracks sits on a random command post, or on the station when the
                    // planet has none.
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    // The count below drops even when no barracks object comes back.
                    barracks = AIBuyShip(ForegroundObjectType.AIBarracks, player.Number, planet.PlanetNumber, locationFromStart);
                    // Stocking is skipped when no barracks object comes back, but the barracks
                    // count below still drops.
                    if (barracks != null) {
                        // Capacity is only the starting size of the list; the real count depends
                        // on unit strengths, so the list can grow past it.
                        barracks.BarracksContainedUnits = new List<ForegroundObjectType>(defaultToAdd + toAdd);
                        #region Determine Types
                        // Tech level picks the unit pool. Level 5 uses category 17, and levels
                        // outside 2 to 5 use category 1.
                        switch (planet.AIOriginalTechLevel) {
                            // Tech level 5 reads category 17 rather than 5; tech 1, 0 and any
                            // level above 5 read category 1.
                            case 2: specialTypes = player.AIBuyCategoriesBase[2].SubTypes; break;
                            case 3: specialTypes = player.AIBuyCategoriesBase[3].SubTypes; break;
                            case 4: specialTypes = player.AIBuyCategoriesBase[4].SubTypes; break;
                            case 5: specialTypes = player.AIBuyCategoriesBase[17].SubTypes; break;
                            default: specialTypes = player.AIBuyCategoriesBase[1].SubTypes; break;
                        }
                        // Home and core planets receive the 24 core units from category 83; other
                        // planets get only the special units.
                        if (planet.IsCoreAIPlanet || planet.PlayerHomePlanet >= 0) {
                            normalTypes = player.AIBuyCategoriesBase[83].SubTypes;
                            // An empty category skips the core units; without this check the
                            // random pick would index an empty list.
                            if (normalTypes.Count > 0) {
                                for (int i = 0; i < defaultToAdd; i++) {
                                    typeToAdd = ForegroundObjectType.None;
                                    prototypeToTry = null;
                                    // Rerolls until it finds a unit type with positive MoveSpeed,
                                    // so barracks hold only mobile units. At least one such type
                                    // must exist in the pool or this loop does not end.
                                    while (prototypeToTry == null || prototypeToTry.MoveSpeed <= 0) {
                                        typeToAdd = normalTypes[mapRandom.Next(0, normalTypes.Count)];
                                        prototypeToTry = player.UnitTypes[(int)typeToAdd];
                                    }
                                    // Each of the 24 units is a separate random draw, so one type
                                    // can appear many times.
                                    barracks.BarracksContainedUnits.Add(typeToAdd);
                                }
                            }
                        }
                        // Reset for each barracks, so the budget applies per barracks rather than
                        // across all of them.
                        contentionBetween = Mat.Zero;
                        #endregion
                        // Adds units until their summed StrengthIgnoringMark reaches the budget.
                        // The last unit may push the total past it.
                        while (contentionBetween < toAdd) {
                            typeToAdd = ForegroundObjectType.None;
                            prototypeToTry = null;
                            // The same mobility reroll as above; the special pool must contain at
                            // least one type with positive MoveSpeed or this loop does not end.
                            while (prototypeToTry == null || prototypeToTry.MoveSpeed <= 0) {
                                typeToAdd = specialTypes[mapRandom.Next(0, specialTypes.Count)];
                                prototypeToTry = player.UnitTypes[(int)typeToAdd];
                            }
                            barracks.BarracksContainedUnits.Add(typeToAdd);
                            // A budget of 500 filled with units of strength 120 takes 5 units and
                            // reaches 600.
                            contentionBetween += prototypeToTry.StrengthIgnoringMark;
                        }
                    }
                    // Counts barracks whether or not one was actually placed, ending the loop
                    // after this many eligible planets.
                    amountOfBarracksToPlace--;
                    // Only planets at 3 or more hops reach this count, so a map with few far
                    // planets places fewer barracks than the figure allows.
                    if (amountOfBarracksToPlace <= 0)
                        break;
                }
                // Marked even when no planet qualified, so a later call will not try again for
                // this player.
                SetAICapture(player, ForegroundObjectType.AIBarracks);
            }//end barracks
             //astro trains
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AstroTrainStation)) {
                // Astro train stations are placed only when their plot intensity is at least 1.
                int lookupValueForTrainLogic = Game.Instance.Options.GetPlayerPlotIntensity(player.Number, AIPlot.AstroTrains);
                // Below intensity 1 no stations are placed, but the type is still marked seeded
                // below.
                if (lookupValueForTrainLogic >= 1) {
                    // Astro train stations go at random outer-ring points on shuffled AI planets,
                    // at most one per planet.
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    int divisor = 30;
                    // AI types with the train-master logic use divisor 1, which places roughly 30
                    // times as many stations.
                    if (player.AITypeData.GetsTrainMasterLogic)
                        divisor = 1;
                    // The intensity is divided by 4 as an integer. Intensity 4 with 60 planets and
                    // divisor 30 gives 7 * 2 * 1 = 14. Intensity 1 to 3 makes the last factor 0,
                    // so the floor of 3 applies.
                    int amountOfTrainStationsToPlace = ((FInt)7 * ((FInt)viableProductionPlanetCount / divisor) * (lookupValueForTrainLogic / 4)).IntValue;
                    // The floor of 3 applies at every intensity of 1 or more, even on tiny maps,
                    // as long as there are stationed planets to take them.
                    if (amountOfTrainStationsToPlace < 3)
                        amountOfTrainStationsToPlace = 3;
                    // Each planet takes at most one station, so the count can exceed what this
                    // AI's planet list can hold.
                    foreach (Planet planet in normalPlanets) {
                        // The budget is checked before the station check, so a spent budget ends
                        // the loop at once.
                        if (amountOfTrainStationsToPlace <= 0)
                            break;
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Set true for each station so the point search runs at least once.
                        appliesPanSpireBonus = true;
                        resources = planet.FgResources;
                        commandPosts = planet.CommandPosts;
                        // Uses the same ring and spacing rejection sampling as the command posts.
                        while (appliesPanSpireBonus) {
                            locationFromStart = Mat.GetRandomPointFromCircleCenter(mapRandom, ZenmevelPoint.Create(0, 0), 45600, 55100, false);
                            appliesPanSpireBonus = false;
                            foreach (OtherObject obj in resources) {
                                if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 600) < 600) {
                                    appliesPanSpireBonus = true;
                                    break;
                                }
                            }
                            if (!appliesPanSpireBonus) {
                                if (Mat.ApproxDistanceBetweenPointsFast(planet.OrbitalCommandStation.LocationCenter, locationFromStart, 4000) < 4000)
                                    appliesPanSpireBonus = true;
                            }
                            if (!appliesPanSpireBonus) {
                                foreach (ForegroundObject obj in commandPosts) {
                                    if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 4000) < 4000) {
                                        appliesPanSpireBonus = true;
                                        break;
                                    }
                                }
                            }
                        }
                        AIBuyShip(ForegroundObjectType.AstroTrainStation, player.Number, planet.PlanetNumber, locationFromStart);
                        // Only placed stations reduce the count; planets without a station are
                        // skipped before reaching here.
                        amountOfTrainStationsToPlace--;
                    }
                }
                // Marked whether or not the plot intensity allowed any stations.
                SetAICapture(player, ForegroundObjectType.AstroTrainStation);
            }
            //Advanced Factory
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AdvancedFactory) && !Game.Instance.Options.Campaign.IsDefender) {
                // Advanced factories are skipped in defender campaigns. The distances are
                // recomputed here because the filters below read DistanceFromOtherPlanet.
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // Rebuilds the candidate list from normalPlanets in its just-shuffled order; every
                // pass below reads only boostPlanetsNearHome.
                FillViableGoodCapturablesLocation(boostPlanetsNearHome, normalPlanets);
                // Factory count is humanCount, capped by the number of team planets and then by 4.
                int amountOfFactoriesToPlace = humanCount;
                // With 6 planets that were originally home planets humanCount is 4, which is also
                // the cap; the planet-count cap matters only on very small teams.
                if (amountOfFactoriesToPlace > planets.Count)
                    amountOfFactoriesToPlace = planets.Count;
                if (amountOfFactoriesToPlace > 4)
                    amountOfFactoriesToPlace = 4;    //limit it
                int amountPlacedSoFar = 0;
                // First pass takes the filled candidate list in order, keeps to planets 3 or more
                // hops out, and leaves out home and core planets.
                foreach (Planet planet in boostPlanetsNearHome) {
                    // Planets without a station are never candidates in any pass.
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 3)
                        continue;
                    if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                        continue;
                    // The first pass uses GetLocationForIrreplaceableThatShouldNotGoNearWormhole
                    // for the point, while the fallback passes use a command post or the station.
                    locationFromStart = GetLocationForIrreplaceableThatShouldNotGoNearWormhole(planet, true, mapRandom);
                    AIBuyShip(ForegroundObjectType.AdvancedFactory, player.Number, planet.PlanetNumber, locationFromStart);
                    amountPlacedSoFar++;
                    // The count is checked after each placement, so the loop ends exactly when the
                    // target is reached.
                    if (amountPlacedSoFar >= amountOfFactoriesToPlace)
                        break;
                }
                #region How This Works
                //this is first pass: it puts a bunch near a home planet.  Then the next loops put a couple random places from their linked planets, over and over
                #endregion
                int lastCount = -1;
                // Traced from 2: the first fallback pass filters at 1 hop and excludes home and
                // core planets, the second has no filter, and from the third on a pass that places
                // nothing ends the loop.
                int minimumDistance = 2;
                // Fallback passes loosen the rules. The first needs 1 or more hops and a non-home,
                // non-core planet, and later passes take any planet with a station. Once
                // minimumDistance reaches 0, lastCount is recorded, so a pass that places nothing
                // ends the loop.
                while (amountPlacedSoFar < amountOfFactoriesToPlace && lastCount != amountPlacedSoFar) {//this second pass puts them anywhere, but with a preference toward not just one planet away
                    // Reshuffled for every pass, so fallback placements do not follow the first
                    // pass's order.
                    Configuration.Randomize(boostPlanetsNearHome, mapRandom);
                    Configuration.Randomize(boostPlanetsNearHome, mapRandom);
                    Configuration.Randomize(boostPlanetsNearHome, mapRandom);
                    // lastCount stays -1 for the first two passes, so they always run when the
                    // target is unmet, even if one places nothing.
                    if (minimumDistance <= 0)
                        lastCount = amountPlacedSoFar; //make sure we don't make it forever in this case
                    minimumDistance--;
                    foreach (Planet planet in boostPlanetsNearHome) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // While minimumDistance is positive the home and core exclusion holds;
                        // once it reaches 0 any stationed planet qualifies, including one that
                        // already got a factory.
                        if (minimumDistance > 0) {
                            if (planet.DistanceFromOtherPlanet < minimumDistance)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                        }
                        // A planet without command posts gets its factory at the station point.
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.AdvancedFactory, player.Number, planet.PlanetNumber, locationFromStart);
                        amountPlacedSoFar++;
                        if (amountPlacedSoFar >= amountOfFactoriesToPlace)
                            break;
                    }
                }
                // Marked whether or not the target was reached.
                SetAICapture(player, ForegroundObjectType.AdvancedFactory);
            }//end Advanced Factory
            //Advanced Star Shipyard
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AdvancedStarshipConstructor) && !Game.Instance.Options.Campaign.IsDefender) {
                // Advanced starship constructors follow the factory scheme and count, but the
                // first pass also avoids planets already holding a factory or a Dark Spire
                // spawner.
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // The list is refilled from the reshuffled normalPlanets, so it does not keep the
                // factory block's order.
                FillViableGoodCapturablesLocation(boostPlanetsNearHome, normalPlanets);
                // The shipyard count uses the same cap rules as the factories.
                int amountOfShipsToPlace = humanCount;
                // Capped exactly as the factories: humanCount, then the team planet count, then 4.
                if (amountOfShipsToPlace > planets.Count)
                    amountOfShipsToPlace = planets.Count;
                if (amountOfShipsToPlace > 4)
                    amountOfShipsToPlace = 4;    //limit it
                int amountPlacedSoFar = 0;
                foreach (Planet planet in boostPlanetsNearHome) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 3)
                        continue;
                    if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                        continue;
                    // A planet that already has a factory or a Dark Spire spawner is left for
                    // those.
                    if (planet.GetCountOfType(ForegroundObjectType.AdvancedFactory) > 0 || planet.GetCountOfType(ForegroundObjectType.DarkSpireVengeanceSpawner) > 0)//have higher value priorities
                        continue;
                    // The first pass places at the irreplaceable-structure point, as for
                    // factories.
                    locationFromStart = GetLocationForIrreplaceableThatShouldNotGoNearWormhole(planet, true, mapRandom);
                    AIBuyShip(ForegroundObjectType.AdvancedStarshipConstructor, player.Number, planet.PlanetNumber, locationFromStart);
                    amountPlacedSoFar++;
                    if (amountPlacedSoFar >= amountOfShipsToPlace)
                        break;
                }
                #region How This Works
                //this is first pass: it puts a bunch near a home planet.  Then the next loops put a couple random places from their linked planets, over and over
                #endregion
                int lastCount = -1;
                int minimumDistance = 2;
                // Same relaxation as the factory loop, traced from minimumDistance 2. These
                // fallback passes do not check for factories or spawners, so a shipyard can share
                // a planet with either here.
                while (amountPlacedSoFar < amountOfShipsToPlace && lastCount != amountPlacedSoFar) {//this second pass puts them anywhere, but with a preference toward not just one planet away
                    Configuration.Randomize(boostPlanetsNearHome, mapRandom);
                    Configuration.Randomize(boostPlanetsNearHome, mapRandom);
                    Configuration.Randomize(boostPlanetsNearHome, mapRandom);
                    if (minimumDistance <= 0)
                        lastCount = amountPlacedSoFar; //make sure we don't make it forever in this case
                    minimumDistance--;
                    foreach (Planet planet in boostPlanetsNearHome) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (minimumDistance > 0) {
                            if (planet.DistanceFromOtherPlanet < minimumDistance)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                        }
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.AdvancedStarshipConstructor, player.Number, planet.PlanetNumber, locationFromStart);
                        amountPlacedSoFar++;
                        if (amountPlacedSoFar >= amountOfShipsToPlace)
                            break;
                    }
                }
                // Marked whether or not the target was reached.
                SetAICapture(player, ForegroundObjectType.AdvancedStarshipConstructor);
            }//end Advanced Star Shipyard
             //Data Center
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.DataCenter)) {
                // Data centres are not skipped in defender campaigns. One pass only: stationed
                // planets 3 or more hops out that are neither home nor core.
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                int amountPlaced = 0;
                // Four data centres, scaled by the AI type's multiplier and truncated.
                int totalDataCentersToPlace = (4 * player.AITypeData.DataCenterCountMultiplier).IntValue;
                // There is no fallback pass, so if too few planets qualify, fewer data centres are
                // placed.
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 3)
                        continue;
                    if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                        continue;
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.DataCenter, player.Number, planet.PlanetNumber, locationFromStart);
                    amountPlaced++;
                    // Stops as soon as the scaled count is placed.
                    if (amountPlaced >= totalDataCentersToPlace)
                        break;
                }
                // Marked even when fewer than the target were placed.
                SetAICapture(player, ForegroundObjectType.DataCenter);
            }//end Data Center
             //Research Station
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AdvancedResearchStation) && !Game.Instance.Options.Campaign.IsDefender) {
                // Only player 8 seeds research stations, and each station's owner is drawn from
                // players 8 up to the last.
                if (player.Number == 8) {
                    // Research stations are seeded once by player 8, in passes that loosen the
                    // rules until five are placed, then a second series sized from what AI players
                    // and the first human player already have.
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    Configuration.Randomize(planets, mapRandom);
                    Configuration.Randomize(planets, mapRandom);
                    Configuration.Randomize(planets, mapRandom);
                    // Used as a set: a key means the planet received a station in the current
                    // series.
                    Dictionary<Planet, bool> stationForgettable = new Dictionary<Planet, bool>();
                    int amountPlaced = 0;
                    // Candidates come from team planets, not only this AI's, so stations can sit
                    // on allied AI planets.
                    FillViableGoodCapturablesLocation(boostPlanetsNearHome, planets);
                    // When every AI is below difficulty 7, one station goes on the first candidate
                    // exactly 2 hops out. It reuses whatever locationFromStart held last.
                    if (highestDifficulty < 7) {
                        foreach (Planet planet in boostPlanetsNearHome) {
                            // Only the first candidate at exactly 2 hops is used; later candidates
                            // at 2 hops are not considered here.
                            if (planet.DistanceFromOtherPlanet == 2) {
                                stationForgettable[planet] = true;
                                // Next excludes its upper bound, so the owner is a random player
                                // from 8 to the last one; each station draws its own owner.
                                AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                                amountPlaced++;
                                break;
                            }
                        }
                    }
                    bool isBuddyAlready = false;
                    // Only the first pass compares against this constant; the second pass uses the
                    // literal 5, which equals it.
                    const int totalToMake = 5;
                    #region First Pass: Not Exactly Adjacent
                    // Stations need 2 or more hops, may not be on home or core planets, and may
                    // not neighbour a planet that already has one from this series, which spreads
                    // them out.
                    foreach (Planet planet in boostPlanetsNearHome) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 2)
                            continue;
                        if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                            continue;
                        // The easy-game station counts here too, so its planet and its neighbours
                        // are kept out of this pass.
                        if (stationForgettable.ContainsKey(planet))
                            continue;
                        isBuddyAlready = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (stationForgettable.ContainsKey(neighbor)) {
                                isBuddyAlready = true;
                                break;
                            }
                        }
                        // A planet next to any station of this series is skipped, even if the
                        // neighbour's station came from the easy-game placement.
                        if (isBuddyAlready) continue;
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        // Recorded before placement so later planets in this pass see it as a
                        // neighbour.
                        stationForgettable[planet] = true;
                        AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                        amountPlaced++;
                        // The easy-game station counts toward the five, so at most four more come
                        // from this pass in that case.
                        if (amountPlaced >= totalToMake)
                            break;
                    }
                    #endregion
                    #region Second Pass: Further Away
                    // Second pass drops the adjacency rule but needs 3 or more hops. It stops at
                    // the same 5.
                    if (amountPlaced < totalToMake) {
                        // Same candidate list and order as the first pass, now with a 3-hop
                        // minimum.
                        foreach (Planet planet in boostPlanetsNearHome) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (planet.DistanceFromOtherPlanet < 3)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            // Planets already holding a station of this series are skipped, so no
                            // planet takes two here.
                            if (stationForgettable.ContainsKey(planet))
                                continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            stationForgettable[planet] = true;
                            AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                            amountPlaced++;
                            // The literal 5 equals totalToMake.
                            if (amountPlaced >= 5)
                                break;
                        }
                    }
                    #endregion
                    #region Third Pass: Remove The Player Types Possibly Already Made
                    // Third pass recomputes the target from scratch. It starts at 5 and subtracts
                    // each AI player's count in UnitTypeCounts[69]. It then adds the first human
                    // player's home stations (at least 1) and subtracts that player's unlocked
                    // bonus ship types. It needs at least one human player whenever the total is
                    // still positive.
                    int remainingToMake = 5;
                    // The first PlayerType.Player found is kept; later human players do not change
                    // the count.
                    Player playerToBeSettingUpProblemTypes = null;
                    foreach (Player otherPlayer in Game.Instance.players) {
                        if (otherPlayer.Type == PlayerType.Player && playerToBeSettingUpProblemTypes == null)
                            playerToBeSettingUpProblemTypes = otherPlayer;
                        if (otherPlayer.Type != PlayerType.AI)
                            continue; //not us
                        // Two AI players with one each in UnitTypeCounts[69] leave 3.
                        remainingToMake -= otherPlayer.UnitTypeCounts[69];
                    }
                    if (remainingToMake > 0) {
                        // When the total is still positive this dereferences the chosen human
                        // player, so at least one PlayerType.Player must exist in that case.
                        int amountOfCommandPointStationsInUse = playerToBeSettingUpProblemTypes.CommandStationsHome.Count;
                        if (amountOfCommandPointStationsInUse < 1) amountOfCommandPointStationsInUse = 1;
                        // Example: 3 left, 2 home command stations and 3 unlocked bonus types give
                        // 3 + 2 - 3 = 2.
                        remainingToMake += amountOfCommandPointStationsInUse;
                        // The result can drop to 0 or below here, in which case none of the later
                        // passes run.
                        remainingToMake -= playerToBeSettingUpProblemTypes.GetUnlockedBonusShipTypesCount();
                    }
                    #endregion
                    #region Fourth Pass: Not Adjacent To Each Other
                    // Fourth pass starts a fresh station map, so planets used by the first two
                    // passes can take another station.
                    if (remainingToMake > 0) {
                        // A fresh dictionary means planets that got a station in the first series
                        // can take another one now.
                        stationForgettable = new Dictionary<Planet, bool>();
                        isBuddyAlready = false;
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        // The candidate list is refilled from the newly shuffled team list.
                        FillViableGoodCapturablesLocation(boostPlanetsNearHome, planets);
                        foreach (Planet planet in boostPlanetsNearHome) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            // Same rules as the first pass: 2 or more hops, not home or core, and
                            // no neighbour with a station from this series.
                            if (planet.DistanceFromOtherPlanet < 2)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            if (stationForgettable.ContainsKey(planet))
                                continue;
                            isBuddyAlready = false;
                            foreach (Planet neighbor in planet.LinkedPlanets) {
                                if (stationForgettable.ContainsKey(neighbor)) {
                                    isBuddyAlready = true;
                                    break;
                                }
                            }
                            if (isBuddyAlready) continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            stationForgettable[planet] = true;
                            AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                            // Counted down per station; the pass ends as soon as the new target is
                            // met.
                            remainingToMake--;
                            if (remainingToMake <= 0)
                                break;
                        }
                    }
                    #endregion
                    #region Fifth Pass: Further Away
                    // The fifth pass walks the freshly shuffled team list directly instead of the
                    // filtered candidates, needing 3 or more hops and a planet without a station
                    // from this series.
                    if (remainingToMake > 0) {
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        foreach (Planet planet in planets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (planet.DistanceFromOtherPlanet < 3)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            // The dictionary still holds the fourth pass's planets, so none of
                            // them take a second station here.
                            if (stationForgettable.ContainsKey(planet))
                                continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            stationForgettable[planet] = true;
                            AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                            remainingToMake--;
                            if (remainingToMake <= 0)
                                break;
                        }
                    }
                    #endregion
                    #region Sixth Pass: Anything
                    // The sixth pass drops every distance and home/core rule; only stationed
                    // planets not yet used in this series qualify.
                    if (remainingToMake > 0) {
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        foreach (Planet planet in planets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (stationForgettable.ContainsKey(planet))
                                continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            stationForgettable[planet] = true;
                            AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                            remainingToMake--;
                            if (remainingToMake <= 0)
                                break;
                        }
                    }
                    #endregion
                    #region Seventh Pass: Anything, Repeatedly
                    // Last resort places stations round-robin on any planet with a station. A pass
                    // that places nothing ends the loop.
                    if (remainingToMake > 0) {
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        // Starts at 0 so the first comparison differs from any positive remainder.
                        int lastCount = 0;
                        while (remainingToMake > 0 && lastCount != remainingToMake) {
                            // Recorded before the pass; an unchanged remainder afterwards ends the
                            // loop.
                            lastCount = remainingToMake;
                            foreach (Planet planet in planets) {
                                if (planet.OrbitalCommandStation == null)
                                    continue;//we're already gone
                                if (planet.CommandPosts.Count == 0)
                                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                                else
                                    locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                                // Planets can take several stations in this pass, since the
                                // dictionary is written here but no longer read.
                                stationForgettable[planet] = true;
                                AIBuyShip(ForegroundObjectType.AdvancedResearchStation, mapRandom.Next(8, Game.Instance.players.Length), planet.PlanetNumber, locationFromStart);
                                remainingToMake--;
                                if (remainingToMake <= 0)
                                    break;
                            }
                        }
                    }
                    #endregion
                }
                // Marked for every player that reaches here, so other AI players only record the
                // type without placing anything.
                SetAICapture(player, ForegroundObjectType.AdvancedResearchStation);
            }//end Research Station
             //Ion Cannon III
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.IonCannonIII)) {
                // Ion cannons start at difficulty 3. There is 1 per planet, 2 at difficulty 9 and
                // 3 at 10.
                if (player.AIDifficulty >= 3) {
                    // One cannon per eligible planet below difficulty 9.
                    int amountToSpend = 1;
                    if (player.AIDifficulty >= 9)
                        amountToSpend++;
                    if (player.AIDifficulty >= 10)
                        amountToSpend++;
                    // Reset for each planet; set when any neighbour is a home planet numbered 0 to
                    // 7.
                    bool appliesToHumanPlanets = false;
                    // The list order is whatever the last shuffle left; it does not affect which
                    // planets qualify, only the order of draws.
                    foreach (Planet planet in normalPlanets) {
                        // Only planets this player controls directly. Planets linked to a home
                        // planet numbered 0 to 7 are skipped.
                        if (planet.OrbitalCommandStation == null || planet.ControllingPlayer != player.Number)
                            continue;//we're already gone
                        // Cleared before each planet's neighbour scan.
                        appliesToHumanPlanets = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                appliesToHumanPlanets = true;
                                break;
                            }
                        }
                        if (appliesToHumanPlanets)
                            continue;
                        // Each cannon on a planet is a separate placement, each with its own point
                        // and, for core-II rolls, its own chance.
                        for (int i = 0; i < amountToSpend; i++) {
                            // Each cannon picks its own random post, so two cannons can land on
                            // the same post.
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else {
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            }
                            // Home planets and planets upgraded by 2 get the III. Core planets get
                            // the II. Planets upgraded by 1 get the II only at difficulty 5 or
                            // more, and only with chance (42 + difficulty) percent. Every other
                            // planet gets nothing.
                            if (planet.PlayerHomePlanet >= 0 || planet.AIUpgradeTechLevelAmount == 2)
                                AIBuyShip(ForegroundObjectType.IonCannonIII, player.Number, planet.PlanetNumber, locationFromStart);
                            else if (planet.IsCoreAIPlanet || (planet.AIUpgradeTechLevelAmount == 1 && player.AIDifficulty >= 5 && mapRandom.Next(0, 100) > 57 - player.AIDifficulty))
                                AIBuyShip(ForegroundObjectType.IonCannonII, player.Number, planet.PlanetNumber, locationFromStart);
                        }
                    }
                }
                // Marked whether or not difficulty allowed any cannons.
                SetAICapture(player, ForegroundObjectType.IonCannonIII);
            }//end Ion Cannon IIIs
             //Ion Cannon IV
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.IonCannonIV)) {
                // Ion Cannon IV: from difficulty 6, one independent roll per shuffled planet, with
                // no overall cap.
                if (player.AIDifficulty >= 6) {
                    // Per-planet chance is about difficulty*10 in 400. Difficulty 8 gives about 81
                    // in 400, or roughly 20%.
                    int totalPlanets = (player.AIDifficulty * 10).IntValue;
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    bool applyAbandon;
                    // Every stationed planet in the list gets its own roll, so the expected count
                    // grows with this AI's planet count.
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Next excludes 400, so values up to totalPlanets pass.
                        if (mapRandom.Next(0, 400) > totalPlanets)
                            continue;
                        // The roll is drawn before the neighbour check, so planets skipped for a
                        // home neighbour still consume one value from the map seed.
                        applyAbandon = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                applyAbandon = true;
                                break;
                            }
                        }
                        if (applyAbandon)
                            continue;
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        // All IV cannons go on one point per planet: a random post or the station.
                        AIBuyShip(ForegroundObjectType.IonCannonIV, player.Number, planet.PlanetNumber, locationFromStart);
                    }
                }
                // Marked whether or not difficulty allowed any cannons.
                SetAICapture(player, ForegroundObjectType.IonCannonIV);
            }//end Ion Cannon IVs
             //Ion Cannon Vs
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.IonCannonV)) {
                // Ion Cannon V follows the IV scheme from difficulty 7.
                if (player.AIDifficulty >= 7) {
                    // Same pattern with a 700 range. Difficulty 9 gives about 91 in 700.
                    int totalPlanets = (player.AIDifficulty * 10).IntValue;
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    bool applyAbandon;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Difficulty 10 lets values 0 to 100 of 700 pass, 101 in 700, about 14%.
                        if (mapRandom.Next(0, 700) > totalPlanets)
                            continue;
                        applyAbandon = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                applyAbandon = true;
                                break;
                            }
                        }
                        if (applyAbandon)
                            continue;
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.IonCannonV, player.Number, planet.PlanetNumber, locationFromStart);
                    }
                }
                // Marked whether or not difficulty allowed any cannons.
                SetAICapture(player, ForegroundObjectType.IonCannonV);
            }//end Ion Cannon Vs
             //Ion Cannon VIs
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.IonCannonVI)) {
                // Ion Cannon VI follows the same scheme from difficulty 8.
                if (player.AIDifficulty >= 8) {
                    // Same pattern with an 800 range, from difficulty 8 up.
                    int totalPlanets = (player.AIDifficulty * 10).IntValue;
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    bool applyAbandon;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Difficulty 10 lets 101 of 800 values pass, about 13%.
                        if (mapRandom.Next(0, 800) > totalPlanets)
                            continue;
                        applyAbandon = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                applyAbandon = true;
                                break;
                            }
                        }
                        if (applyAbandon)
                            continue;
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.IonCannonVI, player.Number, planet.PlanetNumber, locationFromStart);
                    }
                }
                // Marked whether or not difficulty allowed any cannons.
                SetAICapture(player, ForegroundObjectType.IonCannonVI);
            }//end Ion Cannon VIs
             //AIEyes
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AIEye)) {
                // AI eyes start at difficulty 6 and go at the station of shuffled non-home planets
                // away from 0 to 7 homes.
                if (player.AIDifficulty >= 6) {
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    // Eye count is difficulty times viable planets divided by the AI type's
                    // divisor, with at least 1. Difficulty 8 with 60 planets and divisor 20 gives
                    // 24.
                    int divisor = player.AITypeData.EyeFrequencyDivisor;
                    // The division is done on FInt values, so 30 planets with divisor 20 at
                    // difficulty 6 give 6 * 1.5 = 9.
                    int totalPlanets = (player.AIDifficulty * ((FInt)viableProductionPlanetCount / (FInt)divisor)).IntValue;
                    // The floor of 1 means even a tiny map gets one eye if any planet qualifies.
                    if (totalPlanets < 1) totalPlanets = 1;
                    List<ForegroundObjectType> eyeTypes = player.AIBuyCategoriesBase[134].SubTypes;
                    bool applyAbandon;
                    ForegroundObjectType toTry;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Eyes never go on home planets, nor on planets linked to a home planet
                        // numbered 0 to 7.
                        if (planet.PlayerHomePlanet >= 0)
                            continue;
                        // The count is checked after the home check; either way, once it reaches 0
                        // the loop ends.
                        if (totalPlanets <= 0) break;
                        applyAbandon = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                applyAbandon = true;
                                break;
                            }
                        }
                        if (applyAbandon)
                            continue;
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        // Each eye picks its type at random from category 134, and every eye sits
                        // on its planet's station.
                        toTry = eyeTypes[mapRandom.Next(0, eyeTypes.Count)];
                        AIBuyShip(toTry, player.Number, planet.PlanetNumber, locationFromStart);
                        totalPlanets--;
                    }
                }
                // Marked whether or not any eye was placed.
                SetAICapture(player, ForegroundObjectType.AIEye);
            }
            //End AIEyes
            if (Game.Instance.Options.HasHeavyDefense && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.ForceFieldGenerator)) {
                // Force fields need the heavy-defense option and difficulty 3; a difficulty-scaled
                // number of shuffled planets each get one or two fields chosen by tech level.
                if (player.AIDifficulty >= 3) {
                    //force fields
                    int totalPlanets = (player.AIDifficulty * player.AITypeData.NumberOfPlanetsToGetExtraForcefieldsMultiplier * 2).IntValue;
                    // The count is in planets, not fields: difficulty 7 with multiplier 1 gives 14
                    // planets.
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    int amount = 0;
                    ForegroundObjectType toTry;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (totalPlanets <= 0) break;
                        // Next(1, 3) yields 1 or 2, which is then scaled by the per-planet
                        // multiplier.
                        amount = (mapRandom.Next(1, 3) * player.AITypeData.NumberOfForcefieldsPerPlanetMulitplier).IntValue;
                        // Tech level 1 takes the base field, 2 takes II, and every other level,
                        // including 0, takes III.
                        switch (planet.AIOriginalTechLevel) {
                            case 1:
                                toTry = ForegroundObjectType.AIForceField;
                                break;
                            case 2:
                                toTry = ForegroundObjectType.AIForceFieldII;
                                break;
                            default:
                                toTry = ForegroundObjectType.AIForceFieldIII;
                                break;
                        }
                        // Planets that were originally home planets get the core force field
                        // whatever their tech level.
                        if (planet.WasOriginallyHomePlanet)
                            toTry = ForegroundObjectType.CoreAIForceField;
                        // Holds the post indices already used on this planet so its fields do not
                        // stack on one post.
                        Dictionary<int, bool> commandPostsUsed = new Dictionary<int, bool>();
                        int commandPostIndex = 0;
                        // Each field takes a distinct command post. A planet without posts stacks
                        // all its fields on the station.
                        while (amount > 0) {
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else {
                                // First draw for this field; the loop below redraws only when the
                                // index is already taken.
                                commandPostIndex = mapRandom.Next(0, planet.CommandPosts.Count);
                                // Redraws until it finds an unused post. When every post is used,
                                // the remaining fields on this planet are dropped.
                                while (commandPostsUsed.ContainsKey(commandPostIndex)) {
                                    commandPostIndex = mapRandom.Next(0, planet.CommandPosts.Count);
                                    if (commandPostsUsed.Count >= planet.CommandPosts.Count) {
                                        commandPostIndex = -1; //doh, give up now
                                        break;
                                    }
                                }
                                // Leaving the loop this way drops the remaining fields, but the
                                // planet still counts toward totalPlanets.
                                if (commandPostIndex < 0) break;
                                commandPostsUsed[commandPostIndex] = true;
                                locationFromStart = planet.CommandPosts[commandPostIndex].LocationCenter;
                            }
                            AIBuyShip(toTry, player.Number, planet.PlanetNumber, locationFromStart);
                            amount--;
                        }
                        // Every planet that reaches here counts, even one whose fields were cut
                        // short.
                        totalPlanets--;
                        if (totalPlanets <= 0) break;
                    }
                }
                // Keyed by ForceFieldGenerator and marked whether or not difficulty allowed any
                // fields.
                SetAICapture(player, ForegroundObjectType.ForceFieldGenerator);
                //end force fields
            }
            if (Game.Instance.Options.HasHeavyDefense && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.Fortress)) {
                // Fortresses need the heavy-defense option and difficulty 4.
                if (player.AIDifficulty >= 4) {
                    //fortresses
                    int totalPlanets = (player.AIDifficulty / (FInt)2 * player.AITypeData.NumberOfPlanetsToGetExtraFortressesMultiplier * viableHomeModifier).IntValue;
                    // The count is difficulty / 2 times the AI type multiplier times the map-size
                    // modifier: difficulty 8, multiplier 1 and 50 viable planets give 4 * 1 *
                    // 0.625 = 2.5, truncated to 2.
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    ForegroundObjectType toTry;
                    foreach (Planet planet in normalPlanets) {
                        if (totalPlanets <= 0) break;
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Tech levels 1 and 2 get FortressI; every other level, including 0 and 5,
                        // gets FortressII.
                        switch (planet.AIOriginalTechLevel) {
                            case 1:
                            case 2:
                                toTry = ForegroundObjectType.AIFortressI;
                                break;
                            default:
                                toTry = ForegroundObjectType.AIFortressII;
                                break;
                        }
                        // A guard kept in case the switch ever yields None. Neither case assigns
                        // it.
                        if (toTry == ForegroundObjectType.None)
                            continue;
                        // Planets that were originally home planets get FortressII instead of the
                        // AI fortress.
                        if (planet.WasOriginallyHomePlanet)
                            toTry = ForegroundObjectType.FortressII;
                        // One fortress per chosen planet, at a random post or the station.
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(toTry, player.Number, planet.PlanetNumber, locationFromStart);
                        totalPlanets--;
                        if (totalPlanets <= 0) break;
                    }
                }
                // Keyed by Fortress and marked whether or not any were placed.
                SetAICapture(player, ForegroundObjectType.Fortress);
            }//end fortresses
             //mines
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.TachyonBeamEmitter)) {
                // Mines and tachyons start at difficulty 4. Mine-enthusiast AI types get them at
                // any difficulty.
                if (player.AIDifficulty >= 4 || player.AITypeData.GetsMineEnthusiastLogic) {
                    // Mines and tachyons go at each wormhole of AI-held planets, with counts and
                    // chances tiered by the planet's rank.
                    List<ForegroundObjectType> tachyonTypes;
                    List<ForegroundObjectType> mineTypes;
                    int amountOfTachyonsToMake,
                        amountOfTachyonsToMakeHigh,
                        amountOfMinesToMake,
                        amountOfMinesToMakeHigh,
                        amountOfTachyonsToAdd,
                        amountOfMinesToAdd,
                        chanceToAddTachyonWhenNoneInMinefield,
                        chanceToAddMinesWhenNoneInMinefield;
                    bool appliesToMineFields;
                    bool appliesToCloakFields = false;
                    foreach (Planet planet in normalPlanets) {
                        // Only planets this AI controls directly; allied planets in the list are
                        // skipped.
                        if (planet.OrbitalCommandStation == null || planet.ControllingPlayer != player.Number)
                            continue;//we're already gone
                        // Home and core planets get the most. Planets upgraded by 2, then by 1,
                        // get less. Other planets qualify only with a difficulty*3 percent chance,
                        // then get the least.
                        if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet) {
                            // Home and core planets draw tachyons from category 34, upgraded
                            // planets from 33 or 32, and the rest from 32.
                            tachyonTypes = player.AIBuyCategoriesBase[34].SubTypes;
                            // Effective difficulty 7 gives 7 tachyons as the base and a high count
                            // between 7 and 13; mines get a base of 7 and a high count between 7
                            // and 11.
                            amountOfTachyonsToMake = (player.StartupEffectiveAIDifficulty).IntValue;
                            // Next's upper bound is exclusive, so the high count stays below twice
                            // the base. When the base is 0 the range is empty, which Next must
                            // accept.
                            amountOfTachyonsToMakeHigh = mapRandom.Next(amountOfTachyonsToMake, amountOfTachyonsToMake + player.StartupEffectiveAIDifficulty.IntValue);
                            amountOfMinesToMake = player.StartupEffectiveAIDifficulty.IntValue;
                            amountOfMinesToMakeHigh = mapRandom.Next(amountOfMinesToMake, amountOfMinesToMake + 5);
                            // Chances are compared with Next(0, 100); home and core planets always
                            // get tachyons at every wormhole.
                            chanceToAddTachyonWhenNoneInMinefield = 100;
                            chanceToAddMinesWhenNoneInMinefield = 30;
                            appliesToMineFields = true;
                        }
                        else if (planet.AIUpgradeTechLevelAmount == 2) {
                            tachyonTypes = player.AIBuyCategoriesBase[33].SubTypes;
                            // Effective difficulty 8 gives a tachyon base of 4 and a mine base of
                            // 6, since 8 * 0.8 = 6.4 truncates to 6.
                            amountOfTachyonsToMake = (player.StartupEffectiveAIDifficulty / (FInt)2).IntValue;
                            amountOfTachyonsToMakeHigh = mapRandom.Next(amountOfTachyonsToMake, amountOfTachyonsToMake + (player.StartupEffectiveAIDifficulty / (FInt)2).IntValue);
                            amountOfMinesToMake = (player.StartupEffectiveAIDifficulty * FInt.FromParts(0, 800)).IntValue;
                            amountOfMinesToMakeHigh = mapRandom.Next(amountOfMinesToMake, amountOfMinesToMake + 4);
                            chanceToAddTachyonWhenNoneInMinefield = 95;
                            chanceToAddMinesWhenNoneInMinefield = 20;
                            appliesToMineFields = true;
                        } else if (planet.AIUpgradeTechLevelAmount == 1) {
                            tachyonTypes = player.AIBuyCategoriesBase[32].SubTypes;
                            // Effective difficulty 9 gives a tachyon base of 3 and a mine base of
                            // 5, since 9 * 0.6 = 5.4.
                            amountOfTachyonsToMake = (player.StartupEffectiveAIDifficulty / (FInt)3).IntValue;
                            amountOfTachyonsToMakeHigh = mapRandom.Next(amountOfTachyonsToMake, amountOfTachyonsToMake + (player.StartupEffectiveAIDifficulty / (FInt)3).IntValue);
                            amountOfMinesToMake = (player.StartupEffectiveAIDifficulty * FInt.FromParts(0, 600)).IntValue;
                            amountOfMinesToMakeHigh = mapRandom.Next(amountOfMinesToMake, amountOfMinesToMake + 3);
                            chanceToAddTachyonWhenNoneInMinefield = 80;
                            chanceToAddMinesWhenNoneInMinefield = 10;
                            appliesToMineFields = false;
                        } else { //a random planet
                            // Difficulty 7 lets values 0 to 21 through, 22 in 100; other planets
                            // that fail the roll get nothing at all.
                            if (mapRandom.Next(0, 100) > player.AIDifficulty * 3)
                                continue;
                            tachyonTypes = player.AIBuyCategoriesBase[32].SubTypes;
                            // Effective difficulty 8 gives a tachyon base of 2 and a mine base of
                            // 3, since 8 * 0.4 = 3.2.
                            amountOfTachyonsToMake = (player.StartupEffectiveAIDifficulty / (FInt)4).IntValue;
                            amountOfTachyonsToMakeHigh = mapRandom.Next(amountOfTachyonsToMake, amountOfTachyonsToMake + (player.StartupEffectiveAIDifficulty / (FInt)4).IntValue);
                            amountOfMinesToMake = (player.StartupEffectiveAIDifficulty * FInt.FromParts(0, 400)).IntValue;
                            amountOfMinesToMakeHigh = mapRandom.Next(amountOfMinesToMake, amountOfMinesToMake + 2);
                            chanceToAddTachyonWhenNoneInMinefield = 30;
                            chanceToAddMinesWhenNoneInMinefield = 40;
                            appliesToMineFields = false;
                        }
                        // Category 54 supplies mine types for every tier.
                        mineTypes = player.AIBuyCategoriesBase[54].SubTypes;
                        // Mine enthusiasts double both mine counts.
                        if (player.AITypeData.GetsMineEnthusiastLogic) {
                            amountOfMinesToMake *= 2;
                            amountOfMinesToMakeHigh *= 2;
                        }

                        // Each wormhole is rolled separately. Non-enthusiasts skip a wormhole when
                        // the roll exceeds the tachyon chance.
                        for (int j = 0; j < planet.FgWormholes.Count; j++) {
                            // Next returns at most 99, so chance 100 never skips a wormhole.
                            if (mapRandom.Next(0, 100) > chanceToAddTachyonWhenNoneInMinefield) {
                                if (player.AITypeData.GetsMineEnthusiastLogic)
                                    appliesToMineFields = false;
                                else
                                    continue;
                            }
                            OtherObject wormhole = planet.FgWormholes[j];
                            locationFromStart = wormhole.LocationCenter;
                            // Drawn per wormhole, between the base and the planet's high count,
                            // inclusive of both.
                            amountOfTachyonsToAdd = mapRandom.Next(amountOfTachyonsToMake, amountOfTachyonsToMakeHigh + 1);
                            bool appliesToCloakField;
                            if (player.AITypeData.GetsMineEnthusiastLogic) {
                                appliesToCloakField = true;
                                appliesToMineFields = true;
                            } else
                                appliesToCloakField = mapRandom.Next(0, 100) <= chanceToAddMinesWhenNoneInMinefield;
                            // Without both cloaking and mines enabled, wormholes get tachyons
                            // only.
                            if (!Game.Instance.Options.HasCloaking || !Game.Instance.Options.HasMines) {
                                appliesToCloakField = false;
                                appliesToMineFields = false;
                            }
                            // Tachyons go down unless the wormhole got a mine-only roll with no
                            // minefield flag.
                            if (!appliesToCloakField || appliesToMineFields) {
                                //normal tachyons
                                if (tachyonTypes.Count > 0) {
                                    // Each tachyon picks its own type at random and shares the
                                    // wormhole's point.
                                    ForegroundObjectType toAdd;
                                    for (int i = 0; i < amountOfTachyonsToAdd; i++) {
                                        toAdd = tachyonTypes[mapRandom.Next(0, tachyonTypes.Count)];
                                        AIBuyShip(toAdd, player.Number, planet.PlanetNumber, locationFromStart);
                                    }
                                }
                            }
                            // Mines need a successful mine roll and at least one type in category
                            // 54.
                            if ((appliesToCloakField || appliesToCloakFields) && mineTypes.Count > 0) {
                                //mines
                                ForegroundObjectType toAdd = mineTypes[mapRandom.Next(0, mineTypes.Count)];
                                // One mine type is picked per wormhole, and that many copies share
                                // the wormhole's position.
                                amountOfMinesToAdd = mapRandom.Next(amountOfMinesToMake, amountOfMinesToMakeHigh + 1);
                                if (!appliesToCloakField)
                                    appliesToCloakFields = false;
                                for (int i = 0; i < amountOfMinesToAdd; i++) {
                                    AIBuyShip(toAdd, player.Number, planet.PlanetNumber, locationFromStart);
                                }
                                if (player.AITypeData.GetsMineEnthusiastLogic)
                                    appliesToMineFields = true; //now we have mines...
                            }
                        }
                    }
                }
                // Keyed by TachyonBeamEmitter and marked whether or not difficulty allowed any
                // placement.
                SetAICapture(player, ForegroundObjectType.TachyonBeamEmitter);
            } //end mines
              //command posts
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.WormholeCommandPost)) {
                // Wormhole posts start above difficulty 3. The base is 1 per wormhole, or 2 for
                // types with extra posts. Difficulty 8 adds 1, and the never-more-than-one flag
                // overrides all of this.
                if (player.AIDifficulty > 3) {
                    // Wormhole command posts go at every wormhole of AI-held planets, from
                    // difficulty 4.
                    int amountPerWormholeToAdd = 1;
                    if (player.AITypeData.GetsExtraWormholePosts)
                        amountPerWormholeToAdd = 2;
                    if (player.AIDifficulty >= 8)
                        amountPerWormholeToAdd++;
                    // Applied last, so it overrides both the extra-posts setting and the
                    // difficulty 8 bonus.
                    if (player.AITypeData.NeverGetsMoreThanOneWormholePostPerWormhole)
                        amountPerWormholeToAdd = 1;
                    int amountOfCommandWormholeStationToPutOnThisOne = 0;
                    List<ForegroundObjectType> commandPostTypes = null;
                    // The list holds only WormholeCommandPost unless the AI type uses normal guard
                    // posts, in which case each planet's list comes from its subcommander.
                    if (!player.AITypeData.UsesNormalGuardPostsInsteadOfWormholeGuardPosts) {
                        commandPostTypes = new List<ForegroundObjectType>(1);
                        commandPostTypes.Add(ForegroundObjectType.WormholeCommandPost);
                    }
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null || planet.ControllingPlayer != player.Number)
                            continue;//we're already gone
                        int amountOfEnergyToUse = 0;
                        if (player.AITypeData.UsesNormalGuardPostsInsteadOfWormholeGuardPosts)
                            commandPostTypes = AISubcommanderTypeData.Lookup[(int)planet.SubcommanderType].GetNonCoreGuardPostTypes(planet, mapRandom, out amountOfEnergyToUse);
                        amountOfCommandWormholeStationToPutOnThisOne = amountPerWormholeToAdd;
                        // Planets that were originally home planets get 3 more, and core planets 1
                        // more.
                        if (planet.WasOriginallyHomePlanet)
                            amountOfCommandWormholeStationToPutOnThisOne += 3;
                        if (planet.IsCoreAIPlanet)
                            amountOfCommandWormholeStationToPutOnThisOne += 1;
                        bool commandPostTypesHasEnergy = amountOfEnergyToUse > 0;
                        // A core planet that was originally a home planet, at difficulty 8 without
                        // extra posts, gets 2 + 3 + 1 = 6 posts at each wormhole.
                        foreach (OtherObject wormhole in planet.FgWormholes) {
                            // Wormholes leading to an offroad planet get no posts.
                            if (wormhole.MobileData != null && wormhole.MobileData.WormholeData != null && wormhole.MobileData.WormholeData.WormholeEndpoint != null && wormhole.MobileData.WormholeData.WormholeEndpoint.IsOffroad)
                                continue;
                            // Every post for a wormhole shares its centre point.
                            locationFromStart = wormhole.LocationCenter;
                            ForegroundObjectType toAdd;
                            for (int i = 0; i < amountOfCommandWormholeStationToPutOnThisOne; i++) {
                                // When the subcommander reserved energy posts, index 0 is left out
                                // of the random pick.
                                toAdd = commandPostTypes[mapRandom.Next(commandPostTypesHasEnergy ? 1 : 0, commandPostTypes.Count)];//first one is no energy
                                AIBuyShip(toAdd, player.Number, planet.PlanetNumber, locationFromStart);
                            }
                        }
                    }
                }
                // Keyed by WormholeCommandPost and marked whether or not difficulty allowed any
                // posts.
                SetAICapture(player, ForegroundObjectType.WormholeCommandPost);
            }//end command posts
             //minelayer
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.MineLayer)) {
                // Difficulty 7 and up gives 2 minelayers and 4 to 6 gives 1. Because 7 is tested
                // first, the 3 branch is never reached.
                int totalMineLayersUnconditionally = player.AIDifficulty >= 7 ? 2 : player.AIDifficulty >= 10 ? 3 : player.AIDifficulty >= 4 ? 1 : 0;
                // Difficulty below 4 gives 0 and skips the block apart from marking it.
                if (totalMineLayersUnconditionally > 0) {
                    foreach (Planet planet in normalPlanets) {
                        // Minelayers go only where team 1 already has enemy mines listed.
                        if (planet.OrbitalCommandStation == null || planet.TeamUnits[1].EnemyMines.Count == 0)
                            continue;//we're already gone
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        // possible is the base category array, so each layer is the first type
                        // listed in category 55; all of a planet's layers share the station point.
                        for (int i = 0; i < totalMineLayersUnconditionally; i++)
                            AIBuyShip(possible[55].SubTypes[0], player.Number, planet.PlanetNumber, locationFromStart);
                    }
                }
                // Keyed by MineLayer and marked whether or not any were placed.
                SetAICapture(player, ForegroundObjectType.MineLayer);
            } //end minelayers
              //guardian tachyons
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AIGuardianTachyon)) {
                // Reassigned for every planet that reaches the type choice, so this starting value
                // is only a default.
                ForegroundObjectType toUse = ForegroundObjectType.AIGuardianTachyon;
                // Guardian tachyons are placed only when cloaking is enabled. Each wormhole on a
                // planet gets one, tiered by tech level.
                if (Game.Instance.Options.HasCloaking) {
                    // Cleared for each planet before its neighbour scan.
                    bool appliesToNeighbor = false;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null || planet.ControllingPlayer != player.Number)
                            continue;//we're already gone
                        appliesToNeighbor = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                appliesToNeighbor = true;
                                break;
                            }
                        }
                        if (appliesToNeighbor)
                            continue;
                        // Home and core planets take tier V; tech level 1, 0 or anything above 5
                        // takes the base type.
                        if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                            toUse = ForegroundObjectType.AIGuardianTachyonV;
                        else {
                            switch (planet.AIOriginalTechLevel) {
                                case 2:
                                    toUse = ForegroundObjectType.AIGuardianTachyonII;
                                    break;
                                case 3:
                                    toUse = ForegroundObjectType.AIGuardianTachyonIII;
                                    break;
                                case 4:
                                    toUse = ForegroundObjectType.AIGuardianTachyonIV;
                                    break;
                                case 5:
                                    toUse = ForegroundObjectType.AIGuardianTachyonV;
                                    break;
                                default:
                                    toUse = ForegroundObjectType.AIGuardianTachyon;
                                    break;
                            }
                        }
                        // Every wormhole on the planet gets exactly one guardian tachyon, at the
                        // wormhole's centre.
                        foreach (OtherObject wormhole in planet.FgWormholes) {
                            AIBuyShip(toUse, player.Number, planet.PlanetNumber, wormhole.LocationCenter);
                        }
                    }
                }
                // Keyed by AIGuardianTachyon and marked even when cloaking is off.
                SetAICapture(player, ForegroundObjectType.AIGuardianTachyon);
            }
            //end guardian tachyons
            //guardian artillery
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AIGuardianArtillery)) {
                // Guardian artillery is paid for with points earned per command post and carried
                // from planet to planet, so a planet late in the list can receive groups funded by
                // earlier ones.
                List<ForegroundObjectType> artyTypes = null;
                // Artillery units placed per spent point; difficulty 6 and 7 give 1.
                int amountPerArtyBasePoint = 1;
                if (player.AIDifficulty >= 8)
                    amountPerArtyBasePoint++;
                if (player.AIDifficulty >= 10)
                    amountPerArtyBasePoint++;
                // Difficulty 8 gives 2 artillery per point and 10 gives 3, while 5 or less gives
                // none. Starship-only types get none. Guardian-only types get at least 1, tripled.
                if (player.AIDifficulty <= 5)
                    amountPerArtyBasePoint = 0;
                // A guardian-only AI type at difficulty 9 gets 2 * 3 = 6 per point, and at
                // difficulty 5 gets 1 * 3 = 3.
                if (player.AITypeData.UsesOnlyStarships && !player.AITypeData.UsesOnlyGuardians)
                    amountPerArtyBasePoint = 0;
                else if (player.AITypeData.UsesOnlyGuardians) {
                    if (amountPerArtyBasePoint < 1) amountPerArtyBasePoint = 1;
                    amountPerArtyBasePoint *= 3;
                }
                if (amountPerArtyBasePoint > 0) {
                    // Fraction of a point earned per post. Difficulty 9 earns 0.3.
                    FInt amountPerTurretAsAPoint;
                    if (player.AIDifficulty <= 7)
                        amountPerTurretAsAPoint = FInt.FromParts(0, 250);
                    else if (player.AIDifficulty <= 8)
                        amountPerTurretAsAPoint = FInt.FromParts(0, 275);
                    else if (player.AIDifficulty <= 9)
                        amountPerTurretAsAPoint = FInt.FromParts(0, 300);
                    else
                        amountPerTurretAsAPoint = FInt.FromParts(0, 325);
                    // normalPlanets keeps the order left by the last shuffle above, so that order
                    // decides where the carried points are spent.
                    FInt totalOfTurretPoints = Mat.Zero;
                    bool appliesToNeighbor = false;
                    foreach (Planet planet in normalPlanets) {
                        // Only planets this AI controls directly earn or spend points.
                        if (planet.OrbitalCommandStation == null || planet.ControllingPlayer != player.Number)
                            continue;//we're already gone
                        appliesToNeighbor = false;
                        foreach (Planet neighbor in planet.LinkedPlanets) {
                            if (neighbor.PlayerHomePlanet >= 0 && neighbor.PlayerHomePlanet < 8) {
                                appliesToNeighbor = true;
                                break;
                            }
                        }
                        if (appliesToNeighbor)
                            continue;
                        // Home and core planets use category 83; tech 2 uses 79, 3 uses 80, 4 uses
                        // 81, 5 uses 82, and other levels fall back to 79.
                        if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                            artyTypes = player.AIBuyCategoriesBase[83].SubTypes;
                        else {
                            switch (planet.AIOriginalTechLevel) {
                                case 2:
                                    artyTypes = player.AIBuyCategoriesBase[79].SubTypes;
                                    break;
                                case 3:
                                    artyTypes = player.AIBuyCategoriesBase[80].SubTypes;
                                    break;
                                case 4:
                                    artyTypes = player.AIBuyCategoriesBase[81].SubTypes;
                                    break;
                                case 5:
                                    artyTypes = player.AIBuyCategoriesBase[82].SubTypes;
                                    break;
                                default:
                                    artyTypes = player.AIBuyCategoriesBase[79].SubTypes;
                                    break;
                            }
                        }
                        // A planet with an empty pool neither earns nor spends points.
                        if (artyTypes.Count > 0) {
                            // The station counts as 1. Other posts add 1 each, except
                            // special-forces and wormhole posts.
                            int amount = 1; //for command centers
                            FInt arty;
                            foreach (ForegroundObject gat in planet.CommandPosts) {
                                if (gat.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPost || gat.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPostNoAIP || gat.UnitData.Immutable.Type == ForegroundObjectType.WormholeCommandPost)
                                    continue;
                                amount++;
                            }
                            // The rate starts at the difficulty figure and is then raised by the
                            // planet's importance.
                            arty = amountPerTurretAsAPoint;
                            // Importance multiplies the rate by 3, 2.25 or 1.5.
                            if (planet.GetIsAtVeryImportantToTheAI())
                                arty *= 3;
                            else if (planet.GetIsAtLeastMildlyImportantToTheAI())
                                arty *= FInt.FromParts(2, 250);
                            else if (planet.GetIsAtLeastSlightlyImportantToTheAI())
                                arty *= FInt.FromParts(1, 500);
                            // Points carry over between planets. A station plus 3 posts at
                            // difficulty 9 and weight 1 adds 4 * 0.3 = 1.2.
                            totalOfTurretPoints += amount * arty;
                            // Spending one point places a group at the station. Any remaining
                            // whole points place groups at eligible posts, one point per post.
                            if (totalOfTurretPoints > Mat.One) {
                                // At exactly 1 the station gets nothing and the post loop below
                                // spends the point instead. A total of 2.5 with three eligible
                                // posts places a group at the station, leaving 1.5, then one group
                                // at a post, leaving 0.5 to carry on.
                                totalOfTurretPoints -= Mat.One;
                                for (int i = 0; i < amountPerArtyBasePoint; i++) {
                                    // The fifth argument passes the station's FGObjectNumber; the
                                    // post loop below passes each post's own number instead.
                                    AIBuyShip(artyTypes[mapRandom.Next(0, artyTypes.Count)],
                                        player.Number, planet.PlanetNumber, planet.OrbitalCommandStation.LocationCenter, planet.OrbitalCommandStation.FGObjectNumber);
                                }
                            }
                            // Posts are visited in list order, so the first eligible posts take
                            // the groups.
                            foreach (ForegroundObject gat in planet.CommandPosts) {
                                if (gat.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPost || gat.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPostNoAIP || gat.UnitData.Immutable.Type == ForegroundObjectType.WormholeCommandPost)
                                    continue;
                                // Stops as soon as less than one point remains; the fraction
                                // carries to the next planet.
                                if (totalOfTurretPoints < Mat.One)
                                    break;
                                totalOfTurretPoints -= Mat.One;
                                for (int i = 0; i < amountPerArtyBasePoint; i++) {
                                    AIBuyShip(artyTypes[mapRandom.Next(0, artyTypes.Count)],
                                        player.Number, planet.PlanetNumber, gat.LocationCenter, gat.FGObjectNumber);
                                }
                            }
                        }
                    }
                }
                // Keyed by AIGuardianArtillery and marked whether or not any artillery was placed.
                SetAICapture(player, ForegroundObjectType.AIGuardianArtillery);
            }
            //end art
            #region Add pretty much any unit type to the AI
            List<ForegroundObjectType> doTypes = new List<ForegroundObjectType>();
            // Optional structures handed to SmallChanceToRandomlyAdd in shuffled order. This
            // section has no seeded check of its own, and the loop at the end of the method marks
            // every listed type.
            doTypes.Add(ForegroundObjectType.CaptiveHumanSettlement);
            doTypes.Add(ForegroundObjectType.CounterSpy);
            doTypes.Add(ForegroundObjectType.AISuperFortress);
            doTypes.Add(ForegroundObjectType.PlanetaryCloaker);
            doTypes.Add(ForegroundObjectType.AttritionEmitter);
            doTypes.Add(ForegroundObjectType.AITroopAccelerator);
            // The first expansion adds more optional types to the random list.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant]) {//Raid Engines, Alarm Posts, etc!
                doTypes.Add(ForegroundObjectType.RaidEngine);
                doTypes.Add(ForegroundObjectType.AlarmPost);
                doTypes.Add(ForegroundObjectType.AlarmPostSpecialForces);
                doTypes.Add(ForegroundObjectType.ZenithPowerGenerator);
                doTypes.Add(ForegroundObjectType.CoreWarheadInterceptor);
                doTypes.Add(ForegroundObjectType.RadarJammer);
                doTypes.Add(ForegroundObjectType.RadarJammerII);
                doTypes.Add(ForegroundObjectType.PlanetaryShieldBooster);
                doTypes.Add(ForegroundObjectType.NewPlanetaryArmorInhibitor);
                doTypes.Add(ForegroundObjectType.InterplanetaryMunitionsBooster);
                doTypes.Add(ForegroundObjectType.BlackHoleMachine);
                doTypes.Add(ForegroundObjectType.GravityDrillStation);
                doTypes.Add(ForegroundObjectType.ZenithReserveShipsI);
                doTypes.Add(ForegroundObjectType.ZenithReserveShipsII);
                doTypes.Add(ForegroundObjectType.ZenithReserveShipsIII);
                doTypes.Add(ForegroundObjectType.ZenithReserveShipsIV);
                doTypes.Add(ForegroundObjectType.ZenithReserveShipsV);
                doTypes.Add(ForegroundObjectType.DistributionNode);
                doTypes.Add(ForegroundObjectType.AICoProcessor);
                doTypes.Add(ForegroundObjectType.AISuperTerminal);
            }
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.Vengeance]) {
                // Dire Guardian lairs need their option, difficulty 7 or more, and a new game or a
                // save from version 6035 up. Older saves do not gain them when reloaded.
                if (Game.Instance.Options.HasDireGuardianLairs && player.AIDifficulty >= 7 && (LoadingExistingGameOfVersion == -1 || LoadingExistingGameOfVersion >= 6035))
                    doTypes.Add(ForegroundObjectType.DireGuardianLair);
            }
            // The shuffle decides which types are handled first, and so which ones draw from the
            // map seed earlier.
            Configuration.Randomize(doTypes, mapRandom);
            // The shuffle order matters because each call draws from the same map seed as it goes.
            Configuration.Randomize(doTypes, mapRandom);
            Configuration.Randomize(doTypes, mapRandom);
            // Targets scale with map size and never drop below 1. A 40-planet map gives 2, 3, 4
            // and 6.
            int doAverage = (viableHomeModifier * 4).IntValue;
            // The floor of 1 keeps even very small maps at a count of at least 1 for every target.
            if (doAverage < 1) doAverage = 1;
            int doAverageGoFor = (viableHomeModifier * 6).IntValue;
            if (doAverageGoFor < 1) doAverageGoFor = 1;
            int doAverageNormal = (viableHomeModifier * 8).IntValue;
            if (doAverageNormal < 1) doAverageNormal = 1;
            int doAverageKindOfAnnoying = (viableHomeModifier * 12).IntValue;
            if (doAverageKindOfAnnoying < 1) doAverageKindOfAnnoying = 1;
            // Every call passes the same planet lists, seed and player; the count, the two numbers
            // after it, the boost list and the three flags are what differ between types.
            foreach (ForegroundObjectType typeToAdd in doTypes) {
                switch (typeToAdd) {
                    case ForegroundObjectType.CaptiveHumanSettlement:
                        // Captive settlements use a fixed count of 2 and pass the boost list with
                        // the first flag set.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.CaptiveHumanSettlement, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 2, 2, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.CounterSpy:
                        // Counter spies pass null instead of the boost list, with all three flags
                        // clear.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.CounterSpy, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 2, 2, 200, AIBuyShipType.ExistedSinceStart, null, false, false, false);
                        break;
                    case ForegroundObjectType.AISuperFortress:
                        // Super fortresses use a count of 1 and have no difficulty gate.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.AISuperFortress, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 1, 2, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.PlanetaryCloaker:
                        // Planetary cloakers start at difficulty 4.
                        if (player.AIDifficulty >= 4)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.PlanetaryCloaker, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 2, 2, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.AttritionEmitter:
                        // Attrition emitters start at difficulty 4.
                        if (player.AIDifficulty >= 4)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.AttritionEmitter, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 2, 2, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.AITroopAccelerator:
                        // Troop accelerators start at difficulty 5 and use the smallest map-scaled
                        // count, with 1 and 150 as the next numbers.
                        if (player.AIDifficulty >= 5)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.AITroopAccelerator, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 150, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.RaidEngine:
                        // Raid engines start at difficulty 7 and use the 8-based count.
                        if (player.AIDifficulty >= 7)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.RaidEngine, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 2, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.AlarmPost:
                        // Alarm posts start at difficulty 7 and use the 8-based count.
                        if (player.AIDifficulty >= 7)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.AlarmPost, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.AlarmPostSpecialForces:
                        // Special-forces alarm posts start at difficulty 7 and use the 4-based
                        // count.
                        if (player.AIDifficulty >= 7)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.AlarmPostSpecialForces, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.ZenithPowerGenerator:
                        // Power generators have no difficulty gate and take 30 as their third
                        // number, with the first flag set.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.ZenithPowerGenerator, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 2, 30, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.CoreWarheadInterceptor:
                        // Interceptors have no difficulty gate.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.CoreWarheadInterceptor, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        // The interceptor entry also seeds orbital mass drivers under the same
                        // settings.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.OrbitalMassDriver, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.RadarJammer:
                        // Radar jammers start at difficulty 6.
                        if (player.AIDifficulty >= 6)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.RadarJammer, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.RadarJammerII:
                        // Radar jammer II starts at difficulty 7, with the 4-based count and 150
                        // as its third number.
                        if (player.AIDifficulty >= 7)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.RadarJammerII, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 150, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.PlanetaryShieldBooster:
                        // Shield boosters start at difficulty 5.
                        if (player.AIDifficulty >= 5)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.PlanetaryShieldBooster, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.NewPlanetaryArmorInhibitor:
                        // Armor inhibitors start at difficulty 5.
                        if (player.AIDifficulty >= 5)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.NewPlanetaryArmorInhibitor, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.InterplanetaryMunitionsBooster:
                        // Munitions boosters start at difficulty 7 and are the only 8-based entry
                        // with the second flag set.
                        if (player.AIDifficulty >= 7)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.InterplanetaryMunitionsBooster, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 2, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, true, false);
                        break;
                    case ForegroundObjectType.BlackHoleMachine:
                        // Black hole machines start at difficulty 5.
                        if (player.AIDifficulty >= 5)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.BlackHoleMachine, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageNormal, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, false, false, false);
                        break;
                    case ForegroundObjectType.GravityDrillStation:
                        // Gravity drills start at difficulty 4 and set the first two flags.
                        if (player.AIDifficulty >= 4)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.GravityDrillStation, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, true, false);
                        break;
                    case ForegroundObjectType.ZenithReserveShipsI:
                        SmallChanceToRandomlyAdd(ForegroundObjectType.ZenithReserveShipsI, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageGoFor, 1, 50, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.ZenithReserveShipsII:
                        SmallChanceToRandomlyAdd(ForegroundObjectType.ZenithReserveShipsII, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 75, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.ZenithReserveShipsIII:
                        SmallChanceToRandomlyAdd(ForegroundObjectType.ZenithReserveShipsIII, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 100, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.ZenithReserveShipsIV:
                        SmallChanceToRandomlyAdd(ForegroundObjectType.ZenithReserveShipsIV, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 150, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.ZenithReserveShipsV:
                        SmallChanceToRandomlyAdd(ForegroundObjectType.ZenithReserveShipsV, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverage, 1, 200, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, false);
                        break;
                    case ForegroundObjectType.DistributionNode:
                        // Distribution nodes are attempted three times with the same settings.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.DistributionNode, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageKindOfAnnoying, 1, 40, AIBuyShipType.ExistedSinceStart, null, false, false, false);//this happens 3 times for same chance
                        // The second and third of the three distribution node attempts.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.DistributionNode, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageKindOfAnnoying, 1, 40, AIBuyShipType.ExistedSinceStart, null, false, false, false);
                        SmallChanceToRandomlyAdd(ForegroundObjectType.DistributionNode, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, doAverageKindOfAnnoying, 1, 40, AIBuyShipType.ExistedSinceStart, null, false, false, false);
                        break;
                    case ForegroundObjectType.AICoProcessor:
                        // Co-processors need at least 40 viable planets.
                        if (viableProductionPlanetCount >= 40)
                            SmallChanceToRandomlyAdd(ForegroundObjectType.AICoProcessor, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 2, 1, 1, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, true);
                        // On maps under 40 viable planets nothing is added, but the type is still
                        // marked at the end.
                        break;
                    case ForegroundObjectType.AISuperTerminal:
                        if (viableProductionPlanetCount < 40)
                            break;
                        // Only one super terminal may exist across players 8 and 9, so a player
                        // that already has one blocks the other.
                        if (Game.Instance.players[8].GetUnitTypeCount(ForegroundObjectType.AISuperTerminal) > 0)
                            break;
                        // Both players are checked, so the order in which players 8 and 9 run
                        // decides which one can hold it.
                        if (Game.Instance.players[9].GetUnitTypeCount(ForegroundObjectType.AISuperTerminal) > 0)
                            break;
                        // Player 8 gets only a 50% chance, which leaves room for player 9.
                        if (player.Number == 8 && !mapRandom.NextBool())
                            break;
                        // Placed with a count of 1 and all three flags set.
                        SmallChanceToRandomlyAdd(ForegroundObjectType.AISuperTerminal, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, 1, 1, 1, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, true, true);
                        break;
                    case ForegroundObjectType.DireGuardianLair:
                        // The lair also had to pass the difficulty check when it was added to the
                        // list; this repeats it.
                        if (player.AIDifficulty >= 7) {
                            // One lair per 25 viable planets, plus 1 at each of difficulty 8, 9
                            // and 10. 60 planets at difficulty 9 gives 4.
                            int amount = viableProductionPlanetCount / 25;
                            // 25 viable planets at difficulty 7 give exactly 1, and fewer than 25
                            // give 0, which skips the call.
                            if (player.AIDifficulty >= 8)
                                amount++;
                            if (player.AIDifficulty >= 9)
                                amount++;
                            if (player.AIDifficulty >= 10)
                                amount++;
                            if (amount > 0)
                                SmallChanceToRandomlyAdd(ForegroundObjectType.DireGuardianLair, normalPlanets, originalPlanetsWithoutPossibliltyOfBeingCaptured, mapRandom, player, amount, 4, 1, AIBuyShipType.ExistedSinceStart, boostPlanetsNearHome, true, false, true);
                        }
                        break;
                    default:
                        break;
                }
            }
            #endregion
            //Armored Golems
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && !Game.Instance.Options.Campaign.IsDefender && (Game.Instance.Options.AIMinorFactions[12] >= 1 || Game.Instance.Options.AIMinorFactions[13] >= 1 || Game.Instance.Options.AIMinorFactions[14] >= 1)) {
                // Broken golems need the expansion, a non-defender game and at least one of
                // minor-faction slots 12, 13 or 14 set.
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.ArmoredGolemBroken)) {
                    // Only player 8 places golems; other players only mark the type.
                    if (player.Number == 8) {
                        // Distances are measured from the non-AI planets, so the 3-hop filter
                        // below means 3 hops from any player 0 to 7.
                        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        // Six golem types, picked so that no two consecutive golems share a type.
                        List<ForegroundObjectType> allTypes = new List<ForegroundObjectType>();
                        allTypes.Add(ForegroundObjectType.ArmoredGolemBroken);
                        allTypes.Add(ForegroundObjectType.ArtilleryGolemBroken);
                        allTypes.Add(ForegroundObjectType.BlackWidowGolemBroken);
                        allTypes.Add(ForegroundObjectType.RegeneratorGolemBroken);
                        allTypes.Add(ForegroundObjectType.CursedGolemBroken);
                        allTypes.Add(ForegroundObjectType.HiveGolemBroken);
                        // Three per humanCount, clamped to 9 through 14.
                        int totalGolemsToAdd = humanCount * 3;
                        // humanCount 4 gives 12; 2 or fewer give the floor of 9.
                        if (totalGolemsToAdd < 9)
                            totalGolemsToAdd = 9;
                        if (totalGolemsToAdd > 14)
                            totalGolemsToAdd = 14;
                        int totalGolemsAdded = 0;
                        // chosen starts equal to lastAdded, so the first draw always runs;
                        // afterwards each draw repeats until it differs from the previous golem.
                        ForegroundObjectType lastAdded = ForegroundObjectType.None;
                        ForegroundObjectType chosen = ForegroundObjectType.None;
                        foreach (Planet planet in planets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (planet.DistanceFromOtherPlanet < 3)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            // The shuffle before the random pick does not change which types can
                            // come up, but it advances the map seed, so removing it would change
                            // every later placement.
                            Configuration.Randomize(allTypes, mapRandom);
                            Configuration.Randomize(allTypes, mapRandom);
                            Configuration.Randomize(allTypes, mapRandom);
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            while (chosen == lastAdded) chosen = allTypes[mapRandom.Next(0, allTypes.Count)];
                            AIBuyShip(chosen, player.Number, planet.PlanetNumber, locationFromStart);
                            // Remembered so the next golem, in this pass or a fallback pass, must
                            // be a different type.
                            lastAdded = chosen;
                            totalGolemsAdded++;
                            if (totalGolemsAdded >= totalGolemsToAdd)
                                break;
                        }
                        // Fallback passes follow the factory pattern. Here only home planets are
                        // excluded while the distance rule applies.
                        int lastCount = -1;
                        // Traced from 2: the first fallback pass requires 1 hop and excludes home
                        // planets, the second has no filter, and from the third on a pass that
                        // places nothing ends the loop.
                        int minimumDistance = 2;
                        while (totalGolemsAdded < totalGolemsToAdd && lastCount != totalGolemsAdded) {//this second pass puts them anywhere, but with a preference toward not just one planet away
                            Configuration.Randomize(planets, mapRandom);
                            Configuration.Randomize(planets, mapRandom);
                            Configuration.Randomize(planets, mapRandom);
                            if (minimumDistance <= 0)
                                lastCount = totalGolemsAdded; //make sure we don't make it forever in this case
                            minimumDistance--;
                            foreach (Planet planet in planets) {
                                if (planet.OrbitalCommandStation == null)
                                    continue;//we're already gone
                                if (minimumDistance > 0) {
                                    if (planet.DistanceFromOtherPlanet < minimumDistance)
                                        continue;
                                    if (planet.PlayerHomePlanet >= 0)
                                        continue;
                                }
                                Configuration.Randomize(allTypes, mapRandom);
                                Configuration.Randomize(allTypes, mapRandom);
                                Configuration.Randomize(allTypes, mapRandom);
                                if (planet.CommandPosts.Count == 0)
                                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                                else
                                    locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                                while (chosen == lastAdded) chosen = allTypes[mapRandom.Next(0, allTypes.Count)];
                                AIBuyShip(chosen, player.Number, planet.PlanetNumber, locationFromStart);
                                lastAdded = chosen;
                                totalGolemsAdded++;
                                if (totalGolemsAdded >= totalGolemsToAdd)
                                    break;
                            }
                        }
                    }
                    // Marked for every player that reaches here, so non-8 players record the type
                    // without placing anything.
                    SetAICapture(player, ForegroundObjectType.ArmoredGolemBroken);
                }
            }
            //end Armored Golems
            //Botnet Golems
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && !Game.Instance.Options.Campaign.IsDefender && (Game.Instance.Options.AIMinorFactions[18] >= 1 || Game.Instance.Options.AIMinorFactions[19] >= 1 || Game.Instance.Options.AIMinorFactions[20] >= 1)) {
                // Botnet golems need the expansion, a non-defender game and at least one of
                // minor-faction slots 18, 19 or 20.
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.BotnetGolemBroken)) {
                    if (player.Number == 8) {
                        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        List<ForegroundObjectType> allTypes = new List<ForegroundObjectType>();
                        allTypes.Add(ForegroundObjectType.BotnetGolemBroken);
                        // A single broken botnet golem, placed only by player 8.
                        int totalGolemsToAdd = 1;
                        int totalGolemsAdded = 0;
                        ForegroundObjectType chosen;
                        foreach (Planet planet in planets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            // The botnet golem goes only on a planet 4 or 5 hops out.
                            if (planet.DistanceFromOtherPlanet < 4)
                                continue;
                            if (planet.DistanceFromOtherPlanet > 5)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            // With one type in the list the shuffle and pick always give
                            // BotnetGolemBroken, but both still draw from the map seed.
                            Configuration.Randomize(allTypes, mapRandom);
                            Configuration.Randomize(allTypes, mapRandom);
                            Configuration.Randomize(allTypes, mapRandom);
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            chosen = allTypes[mapRandom.Next(0, allTypes.Count)];
                            AIBuyShip(chosen, player.Number, planet.PlanetNumber, locationFromStart);
                            totalGolemsAdded++;
                            if (totalGolemsAdded >= totalGolemsToAdd)
                                break;
                        }
                        int lastCount = -1;
                        // Traced from 3: the fallback passes take the bands 2 to 3 hops, then 1 to
                        // 2, then any stationed planet, and from the fourth pass on a pass that
                        // places nothing ends the loop.
                        int minimumDistance = 3;
                        while (totalGolemsAdded < totalGolemsToAdd && lastCount != totalGolemsAdded) {//this second pass puts them anywhere, but with a preference toward not just one planet away
                            Configuration.Randomize(planets, mapRandom);
                            Configuration.Randomize(planets, mapRandom);
                            Configuration.Randomize(planets, mapRandom);
                            if (minimumDistance <= 0)
                                lastCount = totalGolemsAdded; //make sure we don't make it forever in this case
                            minimumDistance--;
                            foreach (Planet planet in planets) {
                                if (planet.OrbitalCommandStation == null)
                                    continue;//we're already gone
                                if (minimumDistance > 0) {
                                    if (planet.DistanceFromOtherPlanet < minimumDistance)
                                        continue;
                                    // Fallback passes keep to a two-hop band around the current
                                    // minimumDistance.
                                    if (planet.DistanceFromOtherPlanet > minimumDistance + 1)
                                        continue;
                                    if (planet.PlayerHomePlanet >= 0)
                                        continue;
                                }
                                Configuration.Randomize(allTypes, mapRandom);
                                Configuration.Randomize(allTypes, mapRandom);
                                Configuration.Randomize(allTypes, mapRandom);
                                if (planet.CommandPosts.Count == 0)
                                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                                else
                                    locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                                chosen = allTypes[mapRandom.Next(0, allTypes.Count)];
                                AIBuyShip(chosen, player.Number, planet.PlanetNumber, locationFromStart);
                                totalGolemsAdded++;
                                if (totalGolemsAdded >= totalGolemsToAdd)
                                    break;
                            }
                        }
                    }
                    // Marked for every player that reaches here.
                    SetAICapture(player, ForegroundObjectType.BotnetGolemBroken);
                }
            }
            //end Botnet Golems
            //other Fabricators
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.CoreArmorShipFabricator) && !Game.Instance.Options.Campaign.IsDefender) {
                // Core armor ship fabricators: player 8 gathers every seedable chassis of this
                // family whose built type the ship setting and buy category allow.
                if (player.Number == 8) {
                    List<ForegroundObjectType> chassisTypes = new List<ForegroundObjectType>();
                    // Walks every prototype, so the chassis list follows the prototype order
                    // before it is shuffled.
                    foreach (ForegroundObject prototype in DatabaseContent.FgPrototypes) {
                        // Collects non-foldout fabricator prototypes of this family that may be
                        // seeded into new games.
                        if (prototype == null || prototype.UnitData == null
                            || prototype.UnitData.Immutable.LoadedNameType != ForegroundObjectType.CoreArmorShipFabricator
                            || prototype.UnitData.Immutable.IsFoldout
                            || prototype.UnitData.Immutable.DoNotSeedIntoNewGames)
                            continue;
                        // ImmutableUnitTypes is indexed by the built type's integer value; an
                        // empty entry skips the chassis.
                        ForegroundUnitTypeImmutable type = DatabaseContent.ImmutableUnitTypes[(int)prototype.UnitData.Immutable.BuildLimitedToType];
                        if (type == null)
                            continue;
                        // Bonus ship types follow the ship setting. Simple allows only simple
                        // types, and anything below Complex excludes complex types.
                        if (Configuration.ArrayContains(DatabaseContent.AllBonusShipTypes, type.ShipType)) {
                            // Only bonus ship types go through the ship setting; other built types
                            // pass straight on.
                            if (Game.Instance.Options.AvailableShips == ShipDifficulty.Simple && !DatabaseContent.SimpleShipTypeList.Contains(type.ShipType))
                                continue;
                            if (Game.Instance.Options.AvailableShips != ShipDifficulty.Complex && DatabaseContent.ComplexShipTypeList.Contains(type.ShipType))
                                continue;
                        }
                        // Only the prototype's first buy category is consulted.
                        Buy watchBack = DatabaseContent.BuyCategories[(int)prototype.UnitData.Immutable.BuyCategories[0]];
                        // The built type must appear in the prototype's first buy category.
                        if (watchBack.SubTypes.Contains(prototype.UnitData.Immutable.BuildLimitedToType))
                            chassisTypes.Add(prototype.UnitData.Immutable.Type);
                    }
                    if (chassisTypes.Count > 0) {
                        // The chassis order after shuffling decides which types are used when the
                        // count is below the list length.
                        Configuration.Randomize(chassisTypes, mapRandom);
                        Configuration.Randomize(chassisTypes, mapRandom);
                        Configuration.Randomize(chassisTypes, mapRandom);
                        // 7 plus humanCount, at most 18, and never more than the distinct chassis
                        // types available.
                        int totalAmount = 7 + humanCount;
                        // humanCount 2 gives 9, and 11 or more reaches the cap of 18.
                        if (totalAmount > 18)
                            totalAmount = 18;
                        if (totalAmount > chassisTypes.Count)
                            totalAmount = chassisTypes.Count;
                        // The arguments are the player, the seed, the shuffled chassis, the non-AI
                        // planets, the team planets, the count, 3 for this family and the
                        // ExistedSinceStart tag.
                        PopulateFabricatorsFromList(player, mapRandom, chassisTypes, originalPlanetsWithoutPossibliltyOfBeingCaptured, planets, totalAmount, 3, AIBuyShipType.ExistedSinceStart);
                    }
                }
                // Marked even when no chassis qualified.
                SetAICapture(player, ForegroundObjectType.CoreArmorShipFabricator);
            }
            // Beam starship fabricators use the same filter as the core armor family.
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.BeamStarshipFabricator) && !Game.Instance.Options.Campaign.IsDefender) {
                if (player.Number == 8) {
                    List<ForegroundObjectType> chassisTypes = new List<ForegroundObjectType>();
                    foreach (ForegroundObject prototype in DatabaseContent.FgPrototypes) {
                        if (prototype == null || prototype.UnitData == null
                            || prototype.UnitData.Immutable.LoadedNameType != ForegroundObjectType.BeamStarshipFabricator
                            || prototype.UnitData.Immutable.IsFoldout
                            || prototype.UnitData.Immutable.DoNotSeedIntoNewGames)
                            continue;
                        ForegroundUnitTypeImmutable type = DatabaseContent.ImmutableUnitTypes[(int)prototype.UnitData.Immutable.BuildLimitedToType];
                        if (type == null)
                            continue;
                        if (Configuration.ArrayContains(DatabaseContent.AllBonusShipTypes, type.ShipType)) {
                            if (Game.Instance.Options.AvailableShips == ShipDifficulty.Simple && !DatabaseContent.SimpleShipTypeList.Contains(type.ShipType))
                                continue;
                            if (Game.Instance.Options.AvailableShips != ShipDifficulty.Complex && DatabaseContent.ComplexShipTypeList.Contains(type.ShipType))
                                continue;
                        }
                        Buy watchBack = DatabaseContent.BuyCategories[(int)prototype.UnitData.Immutable.BuyCategories[0]];
                        if (watchBack.SubTypes.Contains(prototype.UnitData.Immutable.BuildLimitedToType))
                            chassisTypes.Add(prototype.UnitData.Immutable.Type);
                    }
                    if (chassisTypes.Count > 0) {
                        Configuration.Randomize(chassisTypes, mapRandom);
                        Configuration.Randomize(chassisTypes, mapRandom);
                        Configuration.Randomize(chassisTypes, mapRandom);
                        // Beam fabricators: 2 plus humanCount, at most 6.
                        int totalAmount = 2 + humanCount;
                        // Unlike the core armor family, this count is not capped by the chassis
                        // list length.
                        if (totalAmount > 6)
                            totalAmount = 6;
                        // Passes 5 where the core armor family passes 3.
                        PopulateFabricatorsFromList(player, mapRandom, chassisTypes, originalPlanetsWithoutPossibliltyOfBeingCaptured, planets, totalAmount, 5, AIBuyShipType.ExistedSinceStart);
                    }
                }
                // Marked even when no chassis qualified.
                SetAICapture(player, ForegroundObjectType.BeamStarshipFabricator);
            }
            // Decoy drone fabricators use the same filter again.
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.DecoyDroneFabricator) && !Game.Instance.Options.Campaign.IsDefender) {
                if (player.Number == 8) {
                    List<ForegroundObjectType> chassisTypes = new List<ForegroundObjectType>();
                    foreach (ForegroundObject prototype in DatabaseContent.FgPrototypes) {
                        if (prototype == null || prototype.UnitData == null
                            || prototype.UnitData.Immutable.LoadedNameType != ForegroundObjectType.DecoyDroneFabricator
                            || prototype.UnitData.Immutable.IsFoldout
                            || prototype.UnitData.Immutable.DoNotSeedIntoNewGames)
                            continue;
                        ForegroundUnitTypeImmutable type = DatabaseContent.ImmutableUnitTypes[(int)prototype.UnitData.Immutable.BuildLimitedToType];
                        if (type == null)
                            continue;
                        if (Configuration.ArrayContains(DatabaseContent.AllBonusShipTypes, type.ShipType)) {
                            if (Game.Instance.Options.AvailableShips == ShipDifficulty.Simple && !DatabaseContent.SimpleShipTypeList.Contains(type.ShipType))
                                continue;
                            if (Game.Instance.Options.AvailableShips != ShipDifficulty.Complex && DatabaseContent.ComplexShipTypeList.Contains(type.ShipType))
                                continue;
                        }
                        Buy watchBack = DatabaseContent.BuyCategories[(int)prototype.UnitData.Immutable.BuyCategories[0]];
                        if (watchBack.SubTypes.Contains(prototype.UnitData.Immutable.BuildLimitedToType))
                            chassisTypes.Add(prototype.UnitData.Immutable.Type);
                    }
                    if (chassisTypes.Count > 0) {
                        Configuration.Randomize(chassisTypes, mapRandom);
                        Configuration.Randomize(chassisTypes, mapRandom);
                        Configuration.Randomize(chassisTypes, mapRandom);
                        // Decoy fabricators: 1 plus humanCount, at most 5.
                        int totalAmount = 1 + humanCount;
                        // humanCount 4 or more reaches the cap of 5.
                        if (totalAmount > 5)
                            totalAmount = 5;
                        // Passes 5 as the family number, like the beam family.
                        PopulateFabricatorsFromList(player, mapRandom, chassisTypes, originalPlanetsWithoutPossibliltyOfBeingCaptured, planets, totalAmount, 5, AIBuyShipType.ExistedSinceStart);
                    }
                }
                // Marked even when no chassis qualified.
                SetAICapture(player, ForegroundObjectType.DecoyDroneFabricator);
            }
            // Needler turret controllers are collected by buy category 198 instead of the
            // prototype's own category.
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.CoreNeedlerTurretController) && !Game.Instance.Options.Campaign.IsDefender) {
                if (player.Number == 8) {
                    List<ForegroundObjectType> needlers = new List<ForegroundObjectType>();
                    Buy needlerFind;
                    foreach (ForegroundObject prototype in DatabaseContent.FgPrototypes) {
                        if (prototype == null || prototype.UnitData == null
                            || prototype.UnitData.Immutable.LoadedNameType != ForegroundObjectType.CoreNeedlerTurretController
                            || prototype.UnitData.Immutable.IsFoldout
                            || prototype.UnitData.Immutable.DoNotSeedIntoNewGames)
                            continue;
                        // Needler controllers qualify through buy category 198. Eight are spawned.
                        needlerFind = DatabaseContent.BuyCategories[198];
                        // The built type must appear in category 198 for the controller to
                        // qualify.
                        if (needlerFind.SubTypes.Contains(prototype.UnitData.Immutable.BuildLimitedToType))
                            needlers.Add(prototype.UnitData.Immutable.Type);
                    }
                    if (needlers.Count > 0) {
                        Configuration.Randomize(needlers, mapRandom);
                        Configuration.Randomize(needlers, mapRandom);
                        Configuration.Randomize(needlers, mapRandom);
                        // Eight controllers regardless of map size or humanCount.
                        int totalSpawn = 8;
                        PopulateFabricatorsFromList(player, mapRandom, needlers, originalPlanetsWithoutPossibliltyOfBeingCaptured, planets, totalSpawn, 3, AIBuyShipType.ExistedSinceStart);
                        // Unlike the fabricators, this type is marked seeded only after needlers
                        // were actually placed.
                        SetAICapture(player, ForegroundObjectType.CoreNeedlerTurretController);
                    }
                }
            }
            // The nomad beacon needs its expansion and minor-faction slot 23 set to 1 or more.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.DestroyerOfWorlds] && !(Game.Instance.Options.AIMinorFactions[23] < 1)) {
                //Nomad Beacon Broken
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.NomadBeaconBroken)) {
                    // Only player 8 places the beacon; team planets are searched in their current
                    // order.
                    if (player.Number == 8) {
                        foreach (Planet planet in planets) {
                            if (!planet.IsNomad)
                                continue;
                            // Only the first nomad planet whose name ends in " 1" gets the beacon.
                            if (!planet.Name.EndsWith(" 1"))
                                continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            AIBuyShip(ForegroundObjectType.NomadBeaconBroken, player.Number, planet.PlanetNumber, locationFromStart);
                            // At most one beacon is placed, on the first matching planet found.
                            break;
                        }
                    }
                    // Marked whether or not a matching planet existed.
                    SetAICapture(player, ForegroundObjectType.NomadBeaconBroken);
                }
            }
            // Mass drivers and interceptors are added for every AI player with the expansion
            // enabled.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant]) {//Mass Drivers
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.OrbitalMassDriver)) {
                    if (player.AIDifficulty >= 7) {
                        foreach (Planet planet in normalPlanets) {
                            // Only planets this AI controls directly get them.
                            if (planet.OrbitalCommandStation == null || planet.ControllingPlayer != player.Number)
                                continue;//we're already gone
                            // Mass drivers and interceptors go only on home and core planets, from
                            // difficulty 7.
                            if (planet.PlayerHomePlanet < 0 && !planet.IsCoreAIPlanet)
                                continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            // The mass driver and the interceptor each pick their own random post.
                            AIBuyShip(ForegroundObjectType.OrbitalMassDriver, player.Number, planet.PlanetNumber, locationFromStart);
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            AIBuyShip(ForegroundObjectType.CoreWarheadInterceptor, player.Number, planet.PlanetNumber, locationFromStart);
                        }
                    }
                    // Keyed by OrbitalMassDriver and marked whether or not difficulty allowed any.
                    SetAICapture(player, ForegroundObjectType.OrbitalMassDriver);
                }
            }
            // Core shield generators are tiered. A goes on research-station planets, B on factory
            // or shipyard planets, and C on fabricator or turret-controller planets. D and E each
            // take up to an eighth of the rest.
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.CoreShieldGeneratorGroupAPrime) && !Game.Instance.Options.Campaign.IsDefender && Game.Instance.Options.HasCoreShieldGenerators) {
                // Difficulty 4 and up; each candidate planet receives at most one generator group,
                // A first.
                if (player.AIDifficulty >= 4) {
                    // Cleared so entries from any earlier use do not leak in.
                    scratchPlanets.Clear();
                    Planet shieldPlanetToTry;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        // Planets that are or were home planets are excluded, as are planets
                        // already holding any generator.
                        if (planet.WasOriginallyHomePlanet || planet.PlayerHomePlanet >= 0)
                            continue;
                        // Any existing generator of any group keeps the planet out, so a repeated
                        // run adds none twice.
                        if (planet.GetCountOfTypes(new ForegroundObjectType[] {
							ForegroundObjectType.CoreShieldGeneratorGroupAPrime, ForegroundObjectType.CoreShieldGeneratorGroupBSecondary,
							ForegroundObjectType.CoreShieldGeneratorGroupCSecondary, ForegroundObjectType.CoreShieldGeneratorGroupDSecondary,
							ForegroundObjectType.CoreShieldGeneratorGroupESecondary
						}) > 0)
                            continue;
                        scratchPlanets.Add(planet);
                    }
                    // The shuffle decides which planets take the capped D and E groups.
                    Configuration.Randomize(scratchPlanets, mapRandom);
                    Configuration.Randomize(scratchPlanets, mapRandom);
                    Configuration.Randomize(scratchPlanets, mapRandom);
                    //A units first
                    for (int i = 0; i < scratchPlanets.Count; i++) {
                        // Group A needs an advanced research station on the planet.
                        shieldPlanetToTry = scratchPlanets[i];
                        if (shieldPlanetToTry.GetCountOfType(ForegroundObjectType.AdvancedResearchStation) > 0) {
                            if (shieldPlanetToTry.CommandPosts.Count == 0)
                                locationFromStart = shieldPlanetToTry.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = shieldPlanetToTry.CommandPosts[mapRandom.Next(0, shieldPlanetToTry.CommandPosts.Count)].LocationCenter;
                            AIBuyShip(ForegroundObjectType.CoreShieldGeneratorGroupAPrime, player.Number, shieldPlanetToTry.PlanetNumber, locationFromStart);
                            // Removing an entry and stepping i back keeps later groups from
                            // reusing a planet.
                            scratchPlanets.RemoveAt(i);
                            i--;
                        }
                    }
                    //now B units
                    for (int i = 0; i < scratchPlanets.Count; i++) {
                        // Group B needs an advanced factory or shipyard; planets already taken by
                        // A are gone from the list.
                        shieldPlanetToTry = scratchPlanets[i];
                        if (shieldPlanetToTry.GetCountOfTypes(new ForegroundObjectType[] { ForegroundObjectType.AdvancedFactory, ForegroundObjectType.AdvancedStarshipConstructor }) > 0) {
                            if (shieldPlanetToTry.CommandPosts.Count == 0)
                                locationFromStart = shieldPlanetToTry.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = shieldPlanetToTry.CommandPosts[mapRandom.Next(0, shieldPlanetToTry.CommandPosts.Count)].LocationCenter;
                            AIBuyShip(ForegroundObjectType.CoreShieldGeneratorGroupBSecondary, player.Number, shieldPlanetToTry.PlanetNumber, locationFromStart);
                            scratchPlanets.RemoveAt(i);
                            i--;
                        }
                    }
                    //now C units
                    for (int i = 0; i < scratchPlanets.Count; i++) {
                        shieldPlanetToTry = scratchPlanets[i];
                        // Group C needs any fabricator or core turret controller, counted by ship
                        // type.
                        if (shieldPlanetToTry.GetCountOfShipTypes(new ShipType[] { ShipType.FabricatorCore, ShipType.FabricatorExperimentalStarship,
						ShipType.FabricatorExperimental, ShipType.CoreTurretController}) > 0) {
                            if (shieldPlanetToTry.CommandPosts.Count == 0)
                                locationFromStart = shieldPlanetToTry.OrbitalCommandStation.LocationCenter;
                            else
                                locationFromStart = shieldPlanetToTry.CommandPosts[mapRandom.Next(0, shieldPlanetToTry.CommandPosts.Count)].LocationCenter;
                            AIBuyShip(ForegroundObjectType.CoreShieldGeneratorGroupCSecondary, player.Number, shieldPlanetToTry.PlanetNumber, locationFromStart);
                            scratchPlanets.RemoveAt(i);
                            i--;
                        }
                    }
                    //now D units
                    int amountForD = (int)Math.Ceiling(normalPlanets.Count / 8f);
                    // The D count is the ceiling of normalPlanets.Count / 8: 30 AI planets give 4.
                    for (int i = 0; i < scratchPlanets.Count; i++) {//note that it's a hard cap here, at 1/8
                        shieldPlanetToTry = scratchPlanets[i];
                        if (shieldPlanetToTry.CommandPosts.Count == 0)
                            locationFromStart = shieldPlanetToTry.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = shieldPlanetToTry.CommandPosts[mapRandom.Next(0, shieldPlanetToTry.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.CoreShieldGeneratorGroupDSecondary, player.Number, shieldPlanetToTry.PlanetNumber, locationFromStart);
                        scratchPlanets.RemoveAt(i);
                        i--;
                        amountForD--;
                        // Planets left after D and E get no generator.
                        if (amountForD <= 0)
                            break; //hit the cap as promised
                    }
                    // Reshuffled, so the E picks do not just follow the D order.
                    Configuration.Randomize(scratchPlanets, mapRandom);
                    Configuration.Randomize(scratchPlanets, mapRandom);
                    Configuration.Randomize(scratchPlanets, mapRandom);
                    //and the final E units
                    int amountForE = (int)Math.Ceiling(normalPlanets.Count / 8f);
                    // E takes the same ceiling count from the reshuffled leftovers.
                    for (int i = 0; i < scratchPlanets.Count; i++) {//note that it's a hard cap here, at 1/8
                        shieldPlanetToTry = scratchPlanets[i];
                        if (shieldPlanetToTry.CommandPosts.Count == 0)
                            locationFromStart = shieldPlanetToTry.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = shieldPlanetToTry.CommandPosts[mapRandom.Next(0, shieldPlanetToTry.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.CoreShieldGeneratorGroupESecondary, player.Number, shieldPlanetToTry.PlanetNumber, locationFromStart);
                        scratchPlanets.RemoveAt(i);
                        i--;
                        amountForE--;
                        if (amountForE <= 0)
                            break; //hit the cap as promised
                    }
                }
                // Keyed by the group A type and marked whether or not difficulty allowed
                // placement.
                SetAICapture(player, ForegroundObjectType.CoreShieldGeneratorGroupAPrime);
            }
            // Extra structures listed by the AI type follow; each runs only when its type appears
            // in ExtraStructureTypesToSeedInMapgen and is not yet seeded.
            if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.CaptiveHumanSettlement) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.CaptiveHumanSettlement)) {
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // FromParts(0, 500) is 0.5. 30 planets at difficulty 8 gives 30 * 0.5 * 0.8 = 12
                // settlements.
                int totalToSpawn = (normalPlanets.Count * FInt.FromParts(0, 500) * (player.AIDifficulty / (FInt)10)).IntValue;
                // Planets at least 2 hops from any non-AI planet qualify.
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 2)
                        continue;
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.CaptiveHumanSettlement, player.Number, planet.PlanetNumber, locationFromStart);
                    totalToSpawn--;
                    if (totalToSpawn <= 0)
                        break;
                }
                // Marked whether or not the count was reached.
                SetAICapture(player, ForegroundObjectType.CaptiveHumanSettlement);
            }
            // Every AI planet with a station gets one counter spy, with no count limit.
            if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.CounterSpy) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.CounterSpy)) {
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.CounterSpy, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.CounterSpy);
            }
            // Listed as SuperFortress but places AISuperFortress; the key stays SuperFortress.
            if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.SuperFortress) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.SuperFortress)) {
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // 0.2 of the planets times difficulty/10. 30 planets at difficulty 10 gives 6
                // super fortresses.
                int totalToSpawn = (normalPlanets.Count * FInt.FromParts(0, 200) * (player.AIDifficulty / (FInt)10)).IntValue;
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 2)
                        continue;
                    // Super fortresses always sit at the station point.
                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    AIBuyShip(ForegroundObjectType.AISuperFortress, player.Number, planet.PlanetNumber, locationFromStart);
                    totalToSpawn--;
                    if (totalToSpawn <= 0)
                        break;
                }
                SetAICapture(player, ForegroundObjectType.SuperFortress);
            }
            // Every AI planet with a station gets one cloaker.
            if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.PlanetaryCloaker) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.PlanetaryCloaker)) {
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.PlanetaryCloaker, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.PlanetaryCloaker);
            }
            // Every AI planet with a station gets one emitter.
            if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.AttritionEmitter) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AttritionEmitter)) {
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.AttritionEmitter, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.AttritionEmitter);
            }
            // Not gated by the AI type list, so every AI player runs it.
            if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.WormholeAI)) {
                //wormholes on the AI home planets
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    // Every home planet this AI controls gets an AI wormhole at its station.
                    if (planet.PlayerHomePlanet != player.Number)
                        continue;
                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    AIBuyShip(ForegroundObjectType.WormholeAI, player.Number, planet.PlanetNumber, locationFromStart);
                }
                // Backdoor hacker AI types also place wormholes on the non-AI side.
                if (player.AITypeData.GetsBackdoorHackerLogic) {
                    //wormholes on every home planet
                    foreach (Planet planet in originalPlanetsWithoutPossibliltyOfBeingCaptured) {
                        // Only home planets among the 0 to 7 planets qualify.
                        if (planet.OrbitalCommandStation == null || planet.PlayerHomePlanet < 0)
                            continue;//we're already gone
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        // Backdoor hackers also get one near each non-AI home, 14000 to 15000 from
                        // its station.
                        locationFromStart = Mat.GetRandomPointFromCircleCenter(mapRandom, locationFromStart, 14000, 15000, false);
                        // Owned by this AI but placed on the non-AI home planet's number.
                        AIBuyShip(ForegroundObjectType.WormholeAI, player.Number, planet.PlanetNumber, locationFromStart);
                    }
                }
                SetAICapture(player, ForegroundObjectType.WormholeAI);
            }
            // Raid engines for AI types that list them, with the expansion enabled; each sits at a
            // station.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.RaidEngine) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.RaidEngine)) {
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // Distances are recomputed after the shuffle; neither step depends on the other.
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                // 0.95 of the planets times difficulty/10. 20 planets at difficulty 10 gives 19.
                int totalToSpawn = (normalPlanets.Count * FInt.FromParts(0, 950) * (player.AIDifficulty / (FInt)10)).IntValue;
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 2)
                        continue;
                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    AIBuyShip(ForegroundObjectType.RaidEngine, player.Number, planet.PlanetNumber, locationFromStart);
                    totalToSpawn--;
                    if (totalToSpawn <= 0)
                        break;
                }
                SetAICapture(player, ForegroundObjectType.RaidEngine);
            }
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.AlarmPost) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AlarmPost)) {
                // Every planet 2 or more hops out gets one alarm post, with no count limit.
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 2)
                        continue;
                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    // Roughly 91% plain alarm posts, the rest special-forces ones.
                    if (mapRandom.Next(0, 100) <= 90)
                        AIBuyShip(ForegroundObjectType.AlarmPost, player.Number, planet.PlanetNumber, locationFromStart);
                    else
                        AIBuyShip(ForegroundObjectType.AlarmPostSpecialForces, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.AlarmPost);
            }
            // AI golems for AI types that list ArmoredGolem.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.ArmoredGolem) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.ArmoredGolem)) {
                List<ForegroundObjectType> golTypes = new List<ForegroundObjectType>();
                golTypes.Add(ForegroundObjectType.ArmoredGolemAI);
                golTypes.Add(ForegroundObjectType.ArtilleryGolemAI);
                golTypes.Add(ForegroundObjectType.BlackWidowGolemAI);
                golTypes.Add(ForegroundObjectType.RegeneratorGolemAI);
                golTypes.Add(ForegroundObjectType.BotnetGolemAI);
                // Difficulty 7 gives 70, so values 0 to 70 pass, 71 in 100.
                int chance = (10 * player.AIDifficulty).IntValue;
                int constant = 0;
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 3)
                        continue;
                    // Home and core planets always get a golem. Others get one with a
                    // difficulty*10 percent chance, and types cycle in a fixed order.
                    if (!planet.IsCoreAIPlanet && planet.PlayerHomePlanet < 0) {
                        if (mapRandom.Next(0, 100) > chance)
                            continue;
                    }
                    // Each golem has a 50% chance of the station point when posts exist.
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 50)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    // The index cycles through the five types in placement order, not by planet.
                    AIBuyShip(golTypes[constant], player.Number, planet.PlanetNumber, locationFromStart);
                    constant++;
                    if (constant >= golTypes.Count) constant = 0;
                }
                SetAICapture(player, ForegroundObjectType.ArmoredGolem);
            }
            // One radar jammer II on every stationed AI planet.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.RadarJammerII) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.RadarJammerII)) {
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    // 30 percent at the station, otherwise a random post.
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.RadarJammerII, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.RadarJammerII);
            }
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.CoreWarheadInterceptor) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.CoreWarheadInterceptor)) {
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    // Each of the structures below draws its own point with the same 30 percent
                    // station chance.
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.OrbitalMassDriver, player.Number, planet.PlanetNumber, locationFromStart);
                    // Difficulty 8 and up adds a second mass driver per planet.
                    if (player.AIDifficulty >= 8) {
                        if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        AIBuyShip(ForegroundObjectType.OrbitalMassDriver, player.Number, planet.PlanetNumber, locationFromStart);
                    }
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.CoreWarheadInterceptor, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.CoreWarheadInterceptor);
            }
            // One black hole machine on every stationed AI planet.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.BlackHoleMachine) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.BlackHoleMachine)) {
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.BlackHoleMachine, player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.BlackHoleMachine);
            }
            // One of the two booster types on every stationed AI planet.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.PlanetaryShieldBooster) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.PlanetaryShieldBooster)) {
                List<ForegroundObjectType> boosterTypes = new List<ForegroundObjectType>();
                boosterTypes.Add(ForegroundObjectType.PlanetaryShieldBooster);
                boosterTypes.Add(ForegroundObjectType.NewPlanetaryArmorInhibitor);
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    // Each planet gets one of the two types at random.
                    AIBuyShip(boosterTypes[mapRandom.Next(0, boosterTypes.Count)], player.Number, planet.PlanetNumber, locationFromStart);
                }
                SetAICapture(player, ForegroundObjectType.PlanetaryShieldBooster);
            }
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.GravityDrillStation) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.GravityDrillStation)) {
                MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                Configuration.Randomize(normalPlanets, mapRandom);
                // 20 planets at difficulty 6 give 20 * 0.5 * 0.6 = 6 drills.
                int totalToSpawn = (normalPlanets.Count * FInt.FromParts(0, 500) * (player.AIDifficulty / (FInt)10)).IntValue;
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 2)
                        continue;
                    // Home planets are excluded, though core planets are not.
                    if (planet.PlayerHomePlanet >= 0)
                        continue;
                    if (planet.CommandPosts.Count == 0)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    AIBuyShip(ForegroundObjectType.GravityDrillStation, player.Number, planet.PlanetNumber, locationFromStart);
                    totalToSpawn--;
                    if (totalToSpawn <= 0)
                        break;
                }
                SetAICapture(player, ForegroundObjectType.GravityDrillStation);
            }
            // The devourer golem needs the expansion, minor-faction slot 6, player 8 and 30 or
            // more viable planets.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.DevourerGolem)) {
                if (Game.Instance.Options.AIMinorFactions[6] >= 1 && player.Number == 8 && viableProductionPlanetCount >= 30) {
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    // One golem at most, on the first shuffled planet 2 or more hops out.
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 2)
                            continue;
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        // The devourer is given to player 0 rather than this AI.
                        AIBuyShip(ForegroundObjectType.DevourerGolem, 0, planet.PlanetNumber, locationFromStart, -97);
                        break;
                    }
                }
                // Marked for every player that reaches here.
                SetAICapture(player, ForegroundObjectType.DevourerGolem);
            }
            // The trade ship needs the expansion, minor-faction slot 3, player 8 and 30 or more
            // viable planets.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.ZenithTradeShip)) {
                if (Game.Instance.Options.AIMinorFactions[3] >= 1 && player.Number == 8 && viableProductionPlanetCount >= 30) {
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    // There is no distance rule; the first shuffled planet with a station takes
                    // it.
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.CommandPosts.Count == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                        // The trade ship is given to player 8.
                        AIBuyShip(ForegroundObjectType.ZenithTradeShip, 8, planet.PlanetNumber, locationFromStart, -97);
                        // Only one trade ship is placed.
                        break;
                    }
                }
                SetAICapture(player, ForegroundObjectType.ZenithTradeShip);
            }
            // The Dyson golem needs the expansion, minor-faction slot 5, player 8 and 30 or more
            // viable planets.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant] && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.DysonSphereGolem)) {
                if (Game.Instance.Options.AIMinorFactions[5] >= 1 && player.Number == 8 && viableProductionPlanetCount >= 30) {
                    // Distances here start from every production planet, AI homes and core planets
                    // included. The golem therefore lands 3 or more hops from all of them.
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, viableProductionPlanets.ToArray());
                    Configuration.Randomize(planets, mapRandom);
                    Configuration.Randomize(planets, mapRandom);
                    Configuration.Randomize(planets, mapRandom);
                    foreach (Planet planet in planets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 3)
                            continue;
                        if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                            continue;
                        // The golem sits this far from the planet centre rather than at a post or
                        // the station.
                        int distance = 80000;
                        // The angle comes from NonSimRandom, not the map seed, so it can differ
                        // between runs of the same seed.
                        FInt randomRadians = Mat.DegreesToRadiansF((FInt)Configuration.NonSimRandom.Next(0, 360));
                        locationFromStart = ZenmevelPoint.Create(0, 0);
                        // Angle 0 gives (80000, 0) and 90 degrees gives (0, 80000), so the point
                        // always lies 80000 from the centre.
                        locationFromStart.Y += (distance * Mat.Sin(randomRadians)).IntValue;
                        locationFromStart.X += (distance * Mat.Cos(randomRadians)).IntValue;
                        // Owned by player 0 with the extra -97 argument.
                        AIBuyShip(ForegroundObjectType.DysonSphereGolem, 0, planet.PlanetNumber, locationFromStart, -97);
                        break;
                    }
                }
                SetAICapture(player, ForegroundObjectType.DysonSphereGolem);
            }
            //Subroutines and Neinzuls
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ChildrenOfNeinzul]) {
                // Subroutine structures need their plot intensity at 1 or more and are keyed by
                // the avatar spawner type.
                if (Game.Instance.Options.GetPlayerPlotIntensity(player.Number, AIPlot.EXP2_Subroutines) >= 1 && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.SubroutineAvatarSpawner)) {
                    // Density is difficulty times the role modifier divided by 2.75. Difficulty 8
                    // with modifier 1 gives about 2.9 per planet.
                    FInt subroutineDensity = player.AIDifficulty * Game.Instance.Options.TotalPlayerRoleCausedDifficultyModifier / FInt.FromParts(2, 750);
                    // 30 planets at about 2.909 give a budget of about 87.3.
                    FInt subroutineBudget = subroutineDensity * normalPlanets.Count;
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    // Counts stationed planets of tech level 4 and up; the loop below depends on
                    // it being positive.
                    int highTechPlanetCount = 0;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.AIOriginalTechLevel < 4)
                            continue;
                        highTechPlanetCount++;
                    }
                    // One avatar spawner per planet of tech level 4 or more, times the role
                    // modifier and the plot multiplier, with at least 1.
                    FInt avatarSpawnerAmount = Game.Instance.Options.TotalPlayerRoleCausedDifficultyModifier * (FInt)highTechPlanetCount;
                    // Scaled by the multiplier of plot entry 3 for this player.
                    avatarSpawnerAmount *= AIPlotData.Dictionary[3].GetAIPlotIntensityMultiplier(player.Number);
                    int avatarSpawnersToPlace = avatarSpawnerAmount.IntValue;
                    if (avatarSpawnersToPlace < 1) avatarSpawnersToPlace = 1;
                    // Repeats passes until the count is met. The planet-count check keeps a map
                    // without such planets from looping forever.
                    while (avatarSpawnersToPlace > 0 && highTechPlanetCount > 0) {
                        // Each pass walks every qualifying planet, so planets can take several
                        // spawners when the count exceeds them.
                        foreach (Planet planet in normalPlanets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (planet.AIOriginalTechLevel < 4)
                                continue;
                            if (planet.CommandPosts.Count == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else {
                                // The extra index, equal to the post count, stands for the
                                // station.
                                int postIndex = mapRandom.Next(0, planet.CommandPosts.Count + 1);
                                if (postIndex == planet.CommandPosts.Count)
                                    locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                                else
                                    locationFromStart = planet.CommandPosts[postIndex].LocationCenter;
                            }
                            AIBuyShip(ForegroundObjectType.SubroutineAvatarSpawner, player.Number, planet.PlanetNumber, locationFromStart);
                            // One spawner per visit; the pass ends once the count is met.
                            avatarSpawnersToPlace--;
                            if (avatarSpawnersToPlace <= 0)
                                break;
                        }
                    }
                    // This one key covers the spawners and all three subroutine passes below.
                    SetAICapture(player, ForegroundObjectType.SubroutineAvatarSpawner);
                    //drone spawners, then equipment module factories, then construction module factories; each by mark I through IV
                    ForegroundObjectType[,] subroutineTiers = new ForegroundObjectType[,] {
                        { ForegroundObjectType.SubroutineMkIDroneSpawner, ForegroundObjectType.SubroutineMkIIDroneSpawner,
                          ForegroundObjectType.SubroutineMkIIIDroneSpawner, ForegroundObjectType.SubroutineMkIVDroneSpawner },
                        { ForegroundObjectType.SubroutineMkIEquipmentModuleFactory, ForegroundObjectType.SubroutineMkIIEquipmentModuleFactory,
                          ForegroundObjectType.SubroutineMkIIIEquipmentModuleFactory, ForegroundObjectType.SubroutineMkIVEquipmentModuleFactory },
                        { ForegroundObjectType.SubroutineMkIConstructionModuleFactory, ForegroundObjectType.SubroutineMkIIConstructionModuleFactory,
                          ForegroundObjectType.SubroutineMkIIIConstructionModuleFactory, ForegroundObjectType.SubroutineMkIVConstructionModuleFactory } };
                    // Shares are thousandths of the budget per tier. A budget of 87 gives 0.09 *
                    // 87 = 7 for tier 0 of the first pass.
                    int[,] subroutineShares = new int[,] { { 90, 80, 70, 60 }, { 90, 80, 70, 60 }, { 45, 40, 35, 30 } };
                    // Base minimums for drones, equipment factories and construction factories.
                    int[] subroutineMinimumBase = new int[] { 2, 2, 1 };
                    // Per-tier counts for the current pass, rewritten at the start of each pass.
                    int[] tierAmounts = new int[4];
                    ZenmevelPoint secondLocation;
                    ForegroundObjectType firstType, secondType;
                    int firstTier, secondTier;
                    // Each pass reshuffles the planets and computes its own four tier counts from
                    // the shared budget.
                    for (int pass = 0; pass < 3; pass++) {
                        Configuration.Randomize(normalPlanets, mapRandom);
                        Configuration.Randomize(normalPlanets, mapRandom);
                        Configuration.Randomize(normalPlanets, mapRandom);
                        for (int tier = 0; tier < 4; tier++)
                            tierAmounts[tier] = (FInt.FromParts(0, subroutineShares[pass, tier]) * subroutineBudget).IntValue;
                        // Minimum per tier is 2, 2 or 1 for the three kinds, plus 1 at difficulty
                        // 8 and 2 at difficulty 9 and up.
                        int minimumAmount = subroutineMinimumBase[pass] + (player.AIDifficulty >= 9 ? 2 : player.AIDifficulty >= 8 ? 1 : 0);
                        // Difficulty 9 lifts each tier to at least 4 for drones and equipment and
                        // 3 for construction.
                        for (int tier = 0; tier < 4; tier++) {
                            if (tierAmounts[tier] < minimumAmount)
                                tierAmounts[tier] = minimumAmount;
                        }
                        // When USE_TESTING_VALUES_FOR_HYBRIDS is set each tier's count becomes the
                        // planet count, which the loop cannot exhaust since a planet takes at most
                        // one per tier.
                        if (SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS) {
                            for (int tier = 0; tier < 4; tier++)
                                tierAmounts[tier] = normalPlanets.Count;
                        }
                        foreach (Planet planet in normalPlanets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            // Tech-1 planets get no subroutine structures.
                            if (planet.AIOriginalTechLevel < 2)
                                continue;
                            // Without posts both structures share the station point.
                            if (planet.CommandPosts.Count == 0) {
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                                secondLocation = locationFromStart;
                            } else {
                                locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                                // The two picks are independent, so both may land on the same
                                // post.
                                secondLocation = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                            }
                            firstTier = -1;
                            secondTier = -1;
                            // Home and core planets take tiers IV and III. Tech 2 takes I, tech 3
                            // takes II and I, and tech 4+ takes III and II. Each tier stops at its
                            // own count.
                            if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet) {
                                firstTier = 3;
                                secondTier = 2;
                            } else if (planet.AIOriginalTechLevel == 2) {
                                firstTier = 0;
                            } else if (planet.AIOriginalTechLevel == 3) {
                                firstTier = 1;
                                secondTier = 0;
                            } else if (planet.AIOriginalTechLevel >= 4) {
                                firstTier = 2;
                                secondTier = 1;
                            }
                            firstType = ForegroundObjectType.None;
                            secondType = ForegroundObjectType.None;
                            // A tier with no count left places nothing; the planet's other tier
                            // can still place.
                            if (firstTier >= 0 && tierAmounts[firstTier] > 0) {
                                firstType = subroutineTiers[pass, firstTier];
                                tierAmounts[firstTier]--;
                            }
                            if (secondTier >= 0 && tierAmounts[secondTier] > 0) {
                                secondType = subroutineTiers[pass, secondTier];
                                tierAmounts[secondTier]--;
                            }
                            // Both placements happen after both counts are taken, so each uses its
                            // own point.
                            if (firstType != ForegroundObjectType.None)
                                AIBuyShip(firstType, player.Number, planet.PlanetNumber, locationFromStart);
                            if (secondType != ForegroundObjectType.None)
                                AIBuyShip(secondType, player.Number, planet.PlanetNumber, secondLocation);
                        }
                    }
                }
                // Neinzul nests for AI types that list them.
                if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.NeinzulNest) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.NeinzulNest)) {
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    // 30 planets at difficulty 8 give 30 * 0.5 * 0.8 = 12 nests.
                    int totalToSpawn = (normalPlanets.Count * FInt.FromParts(0, 500) * (player.AIDifficulty / (FInt)10)).IntValue;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 3)
                            continue;
                        // Index 0 is the station, the next indices are command posts, and the rest
                        // are wormholes.
                        int spot = mapRandom.Next(0, 1 + planet.CommandPosts.Count + planet.FgWormholes.Count);
                        if (spot == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else if (spot <= planet.CommandPosts.Count)
                            locationFromStart = planet.CommandPosts[spot - 1].LocationCenter;
                        else if (spot <= planet.CommandPosts.Count + planet.FgWormholes.Count)
                            locationFromStart = planet.FgWormholes[spot - 1 - planet.CommandPosts.Count].LocationCenter;
                        else
                            locationFromStart = ZenmevelPoint.Create(4000, 4000);
                        // Home and core planets override their own tech level.
                        int normalizedTechLevel;
                        // Home and core planets count as level 5. Other planets are clamped to 4,
                        // and anything else falls to tier I.
                        if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                            normalizedTechLevel = 5;
                        else {
                            normalizedTechLevel = planet.AIOriginalTechLevel;
                            if (normalizedTechLevel > 4) normalizedTechLevel = 4;
                        }
                        ForegroundObjectType toSpawn;
                        switch (normalizedTechLevel) {
                            // Levels below 1 fall to the base nest through the default label.
                            default:
                            case 1: toSpawn = ForegroundObjectType.NeinzulNest; break;
                            case 2: toSpawn = ForegroundObjectType.NeinzulNestII; break;
                            case 3: toSpawn = ForegroundObjectType.NeinzulNestIII; break;
                            case 4: toSpawn = ForegroundObjectType.NeinzulNestIV; break;
                            case 5: toSpawn = ForegroundObjectType.NeinzulNestV; break;
                        }
                        // One nest per qualifying planet until the count runs out.
                        AIBuyShip(toSpawn, player.Number, planet.PlanetNumber, locationFromStart);
                        totalToSpawn--;
                        if (totalToSpawn <= 0)
                            break;
                    }
                    SetAICapture(player, ForegroundObjectType.NeinzulNest);
                }
                // Neinzul clusters for AI types that list them.
                if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.NeinzulCluster) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.NeinzulCluster)) {
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    // The count equals the list size, so every planet 2 or more hops out gets one
                    // cluster.
                    int totalToSpawn = normalPlanets.Count;
                    int roll;
                    int spot;
                    ForegroundObjectType toSpawn;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 2)
                            continue;
                        // Out of 21 rolls, 0 puts a privacy cluster on a random wormhole, 1 to 10
                        // a plain cluster, and 11 to 20 an infested one.
                        roll = mapRandom.Next(0, 21);
                        // A privacy cluster ignores the tech level and sits on a random wormhole.
                        if (roll == 0) {//wormhole
                            spot = mapRandom.Next(0, planet.FgWormholes.Count);
                            locationFromStart = planet.FgWormholes[spot].LocationCenter;
                            toSpawn = ForegroundObjectType.NeinzulPrivacyCluster;
                        } else {
                            spot = mapRandom.Next(0, 1 + planet.CommandPosts.Count + planet.FgWormholes.Count);
                            if (spot == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else if (spot <= planet.CommandPosts.Count)
                                locationFromStart = planet.CommandPosts[spot - 1].LocationCenter;
                            else if (spot <= planet.CommandPosts.Count + planet.FgWormholes.Count)
                                locationFromStart = planet.FgWormholes[spot - 1 - planet.CommandPosts.Count].LocationCenter;
                            else
                                locationFromStart = ZenmevelPoint.Create(4000, 4000);
                            int normalizedTechLevel;
                            if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                                normalizedTechLevel = 5;
                            else {
                                normalizedTechLevel = planet.AIOriginalTechLevel;
                                if (normalizedTechLevel > 4) normalizedTechLevel = 4;
                            }
                            // A tech 3 planet rolling 15 gets a regenerating infested cluster.
                            switch (normalizedTechLevel) {
                                default:
                                case 1:
                                    toSpawn = roll <= 10 ? ForegroundObjectType.NeinzulCluster : ForegroundObjectType.NeinzulInfestedCluster;
                                    break;
                                case 2:
                                    toSpawn = roll <= 10 ? ForegroundObjectType.NeinzulArmoredCluster : ForegroundObjectType.NeinzulArmoredInfestedCluster;
                                    break;
                                case 3:
                                    toSpawn = roll <= 10 ? ForegroundObjectType.NeinzulRegeneratingCluster : ForegroundObjectType.NeinzulRegeneratingInfestedCluster;
                                    break;
                                case 4:
                                    toSpawn = roll <= 10 ? ForegroundObjectType.NeinzulHiveCluster : ForegroundObjectType.NeinzulHiveInfestedCluster;
                                    break;
                                case 5:
                                    toSpawn = roll <= 10 ? ForegroundObjectType.NeinzulHybridCluster : ForegroundObjectType.NeinzulHybridInfestedCluster;
                                    break;
                            }
                        }
                        AIBuyShip(toSpawn, player.Number, planet.PlanetNumber, locationFromStart);
                        totalToSpawn--;
                        if (totalToSpawn <= 0)
                            break;
                    }
                    // Marked after the loop, whether or not every planet took one.
                    SetAICapture(player, ForegroundObjectType.NeinzulCluster);
                }
                // Viral clusters for AI types that list them; the list is not reshuffled first,
                // though every eligible planet is visited.
                if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.NeinzulViralCluster) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.NeinzulViralCluster)) {
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 2)
                            continue;
                        int normalizedTechLevel;
                        if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                            normalizedTechLevel = 5;
                        else {
                            normalizedTechLevel = planet.AIOriginalTechLevel;
                            if (normalizedTechLevel > 4) normalizedTechLevel = 4;
                        }
                        ForegroundObjectType toSpawn;
                        switch (normalizedTechLevel) {
                            default:
                            case 1: toSpawn = ForegroundObjectType.NeinzulViralCluster; break;
                            case 2: toSpawn = ForegroundObjectType.NeinzulViralClusterII; break;
                            case 3: toSpawn = ForegroundObjectType.NeinzulViralClusterIII; break;
                            case 4: toSpawn = ForegroundObjectType.NeinzulViralClusterIV; break;
                            case 5: toSpawn = ForegroundObjectType.NeinzulViralClusterV; break;
                        }
                        // Difficulty 8 with 4 wormholes gives (0.5 + 0.4) * 4 = 3.6, so 3
                        // clusters. There is at least 1 but never more than the wormholes present.
                        int toAdd = ((FInt.FromParts(0, 500) + FInt.FromParts(0, 500) * player.AIDifficulty / 10) * planet.FgWormholes.Count).IntValue;
                        if (toAdd < 1) toAdd = 1;
                        int added = 0;
                        // Clusters take wormholes in list order, starting from the first.
                        for (; added < toAdd && added < planet.FgWormholes.Count; added++) {
                            AIBuyShip(toSpawn, player.Number, planet.PlanetNumber, planet.FgWormholes[added].LocationCenter);
                        }
                    }
                    SetAICapture(player, ForegroundObjectType.NeinzulViralCluster);
                }
                // Regeneration chambers are not gated by the AI type list; every AI player with
                // the expansion runs this block.
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.NeinzulRegenerationChamber)) {
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 2)
                            continue;
                        // Skips a planet that has, or is linked to a planet that has, a
                        // regeneration chamber, so chambers are never adjacent.
                        if (planet.TeamUnits[1].GetNumberOfAlliedShipsOfType(ForegroundObjectType.NeinzulRegenerationChamber) > 0)
                            continue;
                        bool applyAbandon = false;
                        foreach (Planet linked in planet.LinkedPlanets) {//only 1 in this range
                            if (linked.TeamUnits[1].GetNumberOfAlliedShipsOfType(ForegroundObjectType.NeinzulRegenerationChamber) > 0) {
                                applyAbandon = true;
                                break;
                            }
                        }
                        if (applyAbandon)
                            continue;
                        // Index 0 is the station, then the command posts, then the wormholes.
                        int spot = mapRandom.Next(0, 1 + planet.CommandPosts.Count + planet.FgWormholes.Count);
                        if (spot == 0)
                            locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        else if (spot <= planet.CommandPosts.Count)
                            locationFromStart = planet.CommandPosts[spot - 1].LocationCenter;
                        else if (spot <= planet.CommandPosts.Count + planet.FgWormholes.Count)
                            locationFromStart = planet.FgWormholes[spot - 1 - planet.CommandPosts.Count].LocationCenter;
                        else
                            locationFromStart = ZenmevelPoint.Create(4000, 4000);
                        // Every qualifying planet gets one chamber.
                        AIBuyShip(ForegroundObjectType.NeinzulRegenerationChamber, player.Number, planet.PlanetNumber, locationFromStart);
                    }
                    SetAICapture(player, ForegroundObjectType.NeinzulRegenerationChamber);
                }
                // Silos need minor-faction slot 7, player 8 and 20 or more viable planets.
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.NeinzulMinorFactionSilo)) {
                    if (Game.Instance.Options.AIMinorFactions[7] >= 1 && player.Number == 8 && viableProductionPlanetCount >= 20) {
                        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        FInt per = FInt.FromParts(0, 160);
                        // Faction intensity 1 to 10 sets the share of team planets. Other values
                        // keep 0.16.
                        switch (Game.Instance.Options.AIMinorFactions[7]) {
                            case 1:
                                per = FInt.FromParts(0, 40);
                                break;
                            case 2:
                                per = FInt.FromParts(0, 80);
                                break;
                            case 3:
                                per = FInt.FromParts(0, 120);
                                break;
                            case 4:
                                per = FInt.FromParts(0, 160);
                                break;
                            case 5:
                                per = FInt.FromParts(0, 200);
                                break;
                            case 6:
                                per = FInt.FromParts(0, 280);
                                break;
                            case 7:
                                per = FInt.FromParts(0, 360);
                                break;
                            case 8:
                                per = FInt.FromParts(0, 440);
                                break;
                            case 9:
                                per = FInt.FromParts(0, 520);
                                break;
                            case 10:
                                per = FInt.FromParts(0, 600);
                                break;
                        }
                        // 50 team planets at intensity 5 give 50 * 0.2 = 10 silos.
                        int totalToSpawn = (planets.Count * per).IntValue;
                        if (totalToSpawn < 1) totalToSpawn = 1;
                        int spot = 0;
                        int normalizedTechLevel;
                        ForegroundObjectType toSpawn = ForegroundObjectType.None;
                        foreach (Planet planet in planets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            // Silos need 4 or more hops and an ordinary planet.
                            if (planet.DistanceFromOtherPlanet < 4)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            spot = mapRandom.Next(0, 1 + planet.CommandPosts.Count + planet.FgWormholes.Count);
                            if (spot == 0)
                                locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                            else if (spot <= planet.CommandPosts.Count)
                                locationFromStart = planet.CommandPosts[spot - 1].LocationCenter;
                            else if (spot <= planet.CommandPosts.Count + planet.FgWormholes.Count)
                                locationFromStart = planet.FgWormholes[spot - 1 - planet.CommandPosts.Count].LocationCenter;
                            else
                                locationFromStart = ZenmevelPoint.Create(4000, 4000);
                            if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                                normalizedTechLevel = 5;
                            else {
                                normalizedTechLevel = planet.AIOriginalTechLevel;
                                if (normalizedTechLevel > 4) normalizedTechLevel = 4;
                            }
                            switch (normalizedTechLevel) {
                                default:
                                case 1: toSpawn = ForegroundObjectType.NeinzulMinorFactionSilo; break;
                                case 2: toSpawn = ForegroundObjectType.NeinzulMinorFactionSiloII; break;
                                case 3: toSpawn = ForegroundObjectType.NeinzulMinorFactionSiloIII; break;
                                case 4:
                                    // Silo IV needs difficulty 8. At difficulty 9, rolls below 10
                                    // give V and below 20 give IV.
                                    int tryV = ((player.AIDifficulty - (FInt)8) * (FInt)10).IntValue;
                                    // Difficulty 8 gives tryV 0 and tryVI -10, so no V and rolls
                                    // below 10 give IV. Difficulty 10 gives V below 20 and IV
                                    // below 30.
                                    if (tryV < 0)
                                        toSpawn = ForegroundObjectType.NeinzulMinorFactionSiloIII;
                                    else {
                                        int tryVI = ((player.AIDifficulty - (FInt)9) * (FInt)10).IntValue;
                                        int roll = mapRandom.Next(0, 100);
                                        if (roll < tryVI + 10)
                                            toSpawn = ForegroundObjectType.NeinzulMinorFactionSiloV;
                                        else if (roll < tryV + 10)
                                            toSpawn = ForegroundObjectType.NeinzulMinorFactionSiloIV;
                                        else
                                            toSpawn = ForegroundObjectType.NeinzulMinorFactionSiloIII;
                                    }
                                    break;
                                // Only a planet that was originally a home planet reaches level 5
                                // here, since current home and core planets were skipped; it gets
                                // the base silo.
                                case 5:
                                    toSpawn = ForegroundObjectType.NeinzulMinorFactionSilo;
                                    break;
                            }
                            // Owned by player 8 with the extra -97 argument.
                            AIBuyShip(toSpawn, 8, planet.PlanetNumber, locationFromStart, -97);
                            totalToSpawn--;
                            if (totalToSpawn <= 0)
                                break;
                        }
                    }
                    // Marked for every player that reaches here.
                    SetAICapture(player, ForegroundObjectType.NeinzulMinorFactionSilo);
                }
            }
            //End Neinzuls
            //Empires
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.LightOfTheSpire]) {
                // Reptite lairs need at least one of minor-faction slots 15, 16 or 17.
                if (Game.Instance.Options.AIMinorFactions[15] >= 1 || Game.Instance.Options.AIMinorFactions[16] >= 1 || Game.Instance.Options.AIMinorFactions[17] >= 1) {

                    if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.Reptite)) {
                        // Only player 8 places lairs.
                        if (player.Number == 8) {
                            scratchPlanets.Clear();
                            bool applyAbandon = false;
                            // Candidates come from every planet on the map, whoever owns it.
                            foreach (Planet candidate in Game.Instance.planets) {
                                // Candidates are any on-road, non-obstacle planet that is not a
                                // home or core planet. Planets linked to a home planet numbered 0
                                // to 7 are also excluded.
                                if (!candidate.IsCoreAIPlanet && candidate.PlayerHomePlanet < 0 && !candidate.WasOriginallyHomePlanet && !candidate.IsObstacle && !candidate.IsOffroad) {
                                    applyAbandon = false;
                                    foreach (Planet linked in candidate.LinkedPlanets) {
                                        if (linked.PlayerHomePlanet >= 0 && linked.PlayerHomePlanet < 8) {
                                            applyAbandon = true;
                                            break;
                                        }
                                    }
                                    if (applyAbandon)
                                        continue;
                                    scratchPlanets.Add(candidate);
                                }
                            }
                            MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                            Configuration.Randomize(scratchPlanets, mapRandom);
                            Configuration.Randomize(scratchPlanets, mapRandom);
                            Configuration.Randomize(scratchPlanets, mapRandom);
                            // Scales both the lair counts and the units per lair.
                            FInt calc = Mat.One;
                            // Each humanCount above 1 adds half. humanCount 3 gives 2.
                            if (humanCount > 1)
                                calc += FInt.FromParts(0, 500) * (humanCount - 1);
                            // Lower tiers use smaller divisors and get more lairs. 76 candidates
                            // at 1.0 give 2, 3, 7, 15, 25 and 38. Every tier has a floor of 2.
                            int totalToSpawnNormal = ((FInt)scratchPlanets.Count * calc / (FInt)38).IntValue;
                            // The floor of 2 applies to every tier, so even a small map gets 2 of
                            // the rarest lair.
                            if (totalToSpawnNormal < 2) totalToSpawnNormal = 2;
                            int totalToSpawnDouble = ((FInt)scratchPlanets.Count * calc / (FInt)20).IntValue;
                            if (totalToSpawnDouble < 2) totalToSpawnDouble = 2;
                            int totalToSpawnHexa = ((FInt)scratchPlanets.Count * calc / (FInt)10).IntValue;
                            if (totalToSpawnHexa < 2) totalToSpawnHexa = 2;
                            int totalToSpawnOcta = ((FInt)scratchPlanets.Count * calc / (FInt)5).IntValue;
                            if (totalToSpawnOcta < 2) totalToSpawnOcta = 2;
                            int totalToSpawnDeca = ((FInt)scratchPlanets.Count * calc / (FInt)3).IntValue;
                            if (totalToSpawnDeca < 2) totalToSpawnDeca = 2;
                            int totalToSpawnDoub = ((FInt)scratchPlanets.Count * calc / (FInt)2).IntValue;
                            if (totalToSpawnDoub < 2) totalToSpawnDoub = 2;
                            List<ForegroundObjectType> lairTypes = null;
                            int lairsToPlace = 0;
                            int desiredSpacing = 0;
                            int unitsPerLair = 0;
                            int unitsLeftToSpawn = 0;
                            Planet toUse;
                            // Rarest tier first, with the widest spacing, before the candidate
                            // list is used up.
                            for (int lairTier = 6; lairTier > 0; lairTier--) {
                                // Unit rolls before scaling: tier 6 gives 6 or 7, tier 5 gives 3
                                // to 7, tiers 4 and 3 give 3 to 11, and tiers 2 and 1 give 3 to
                                // 15.
                                lairTypes = null;
                                switch (lairTier) {
                                    case 6:
                                        lairTypes = player.AIBuyCategoriesBase[100].SubTypes;
                                        lairsToPlace = totalToSpawnNormal;
                                        desiredSpacing = 8;
                                        unitsPerLair = mapRandom.Next(6, 8);
                                        break;
                                    case 5:
                                        lairTypes = player.AIBuyCategoriesBase[99].SubTypes;
                                        lairsToPlace = totalToSpawnDouble;
                                        desiredSpacing = 8;
                                        unitsPerLair = mapRandom.Next(3, 8);
                                        break;
                                    case 4:
                                        lairTypes = player.AIBuyCategoriesBase[98].SubTypes;
                                        lairsToPlace = totalToSpawnHexa;
                                        desiredSpacing = 8;
                                        unitsPerLair = mapRandom.Next(3, 12);
                                        break;
                                    case 3:
                                        lairTypes = player.AIBuyCategoriesBase[97].SubTypes;
                                        lairsToPlace = totalToSpawnOcta;
                                        desiredSpacing = 5;
                                        unitsPerLair = mapRandom.Next(3, 12);
                                        break;
                                    case 2:
                                        lairTypes = player.AIBuyCategoriesBase[96].SubTypes;
                                        lairsToPlace = totalToSpawnDeca;
                                        desiredSpacing = 3;
                                        unitsPerLair = mapRandom.Next(3, 16);
                                        break;
                                    case 1:
                                        lairTypes = player.AIBuyCategoriesBase[95].SubTypes;
                                        lairsToPlace = totalToSpawnDoub;
                                        desiredSpacing = 2;
                                        unitsPerLair = mapRandom.Next(3, 16);
                                        break;
                                }
                                // Units per lair scale with the same factor.
                                unitsPerLair = ((FInt)unitsPerLair * calc).IntValue;
                                if (lairTypes == null) continue;//don't do anything
                                // Stops early when candidates run out, leaving the later, more
                                // common tiers with fewer lairs or none.
                                while (lairsToPlace > 0 && scratchPlanets.Count > 0) {
                                    // Candidates are removed as they are used, so no planet hosts
                                    // two lairs.
                                    toUse = FindAndRemoveRandomPlanetFromListIdeallyXFarAway(scratchPlanets, desiredSpacing, mapRandom);
                                    // Set true so the point search runs at least once.
                                    appliesPanSpireBonus = true;
                                    resources = toUse.FgResources;
                                    commandPosts = toUse.CommandPosts;
                                    // Same 600 to 51100 ring and spacing tests as the guard-post
                                    // fallback, with no retry cap.
                                    while (appliesPanSpireBonus) {
                                        locationFromStart = Mat.GetRandomPointFromCircleCenter(mapRandom, ZenmevelPoint.Create(0, 0), 600, 51100, false);
                                        appliesPanSpireBonus = false;
                                        foreach (OtherObject obj in resources) {
                                            if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 600) < 600) {
                                                appliesPanSpireBonus = true;
                                                break;
                                            }
                                        }
                                        // A planet may lack a station, so station spacing is
                                        // checked only when one exists.
                                        if (!appliesPanSpireBonus && toUse.OrbitalCommandStation != null) {
                                            if (Mat.ApproxDistanceBetweenPointsFast(toUse.OrbitalCommandStation.LocationCenter, locationFromStart, 4000) < 4000)
                                                appliesPanSpireBonus = true;
                                        }
                                        if (!appliesPanSpireBonus) {
                                            foreach (ForegroundObject obj in commandPosts) {
                                                if (Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, locationFromStart, 4000) < 4000) {
                                                    appliesPanSpireBonus = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // All units of a lair share one point and are owned by this AI
                                    // player.
                                    unitsLeftToSpawn = unitsPerLair;
                                    while (unitsLeftToSpawn > 0) {
                                        AIBuyShip(lairTypes[mapRandom.Next(0, lairTypes.Count)], player.Number, toUse.PlanetNumber, locationFromStart, -97);
                                        unitsLeftToSpawn--;
                                    }
                                    lairsToPlace--;
                                }
                            }
                        }
                        // Marked for every player that reaches here.
                        SetAICapture(player, ForegroundObjectType.Reptite);
                    }

                }
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.SpireCivilianLeaderOutpost)) {
                    // Spire civilian outposts need minor-faction slot 11; any AI player runs this
                    // block, but the outposts go to player 8.
                    if (Game.Instance.Options.AIMinorFactions[11] >= 1) {
                        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                        Configuration.Randomize(normalPlanets, mapRandom);
                        Configuration.Randomize(normalPlanets, mapRandom);
                        Configuration.Randomize(normalPlanets, mapRandom);
                        // Five outposts at most, all 3 or more hops out on ordinary planets.
                        int totalSpareDisplaced = 5;
                        foreach (Planet planet in normalPlanets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet || planet.PlayerHomePlanet >= 0)
                                continue;
                            if (planet.DistanceFromOtherPlanet < 3)
                                continue;
                            locationFromStart = GetLocationForIrreplaceableThatShouldNotGoNearWormhole(planet, true, mapRandom);
                            // Owned by player 8 with the extra -97 argument.
                            AIBuyShip(ForegroundObjectType.SpireCivilianLeaderOutpost, 8, planet.PlanetNumber, locationFromStart, -97);
                            totalSpareDisplaced--;
                            if (totalSpareDisplaced <= 0)
                                break;
                        }
                    }
                    // Marked whether or not the slot is set.
                    SetAICapture(player, ForegroundObjectType.SpireCivilianLeaderOutpost);
                }
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.SpireArchive)) {
                    // One archive per AI player.
                    Planet chosen = null;
                    // Spire-enclave planets are tried first, then core planets, then this AI's
                    // home planets.
                    if (chosen == null && spireUnits.Count > 0) chosen = GetRandomPlanetWithCommandStationFrom(spireUnits, mapRandom);
                    // GetRandomPlanetWithCommandStationFrom may return null, in which case the
                    // next list is tried.
                    if (chosen == null && originalPlanets.Count > 0) chosen = GetRandomPlanetWithCommandStationFrom(originalPlanets, mapRandom);
                    if (chosen == null && homePlanets.Count > 0) chosen = GetRandomPlanetWithCommandStationFrom(homePlanets, mapRandom);
                    if (chosen != null) {
                        if (chosen.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 30)
                            locationFromStart = chosen.OrbitalCommandStation.LocationCenter;
                        else
                            locationFromStart = chosen.CommandPosts[mapRandom.Next(0, chosen.CommandPosts.Count)].LocationCenter;
                        // If no list offers a planet with a station, no archive is placed but the
                        // type is still marked below.
                        AIBuyShip(ForegroundObjectType.SpireArchive, player.Number, chosen.PlanetNumber, locationFromStart);
                    }
                    SetAICapture(player, ForegroundObjectType.SpireArchive);
                }
                // Warp counterattack guard posts for AI types that list them, tiered by tech
                // level.
                if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.AIWarpCounterattackGuardPost) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.AIWarpCounterattackGuardPost)) {
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    Configuration.Randomize(normalPlanets, mapRandom);
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, originalPlanetsWithoutPossibliltyOfBeingCaptured.ToArray());
                    // 0.95 of the planets times difficulty/10, tiered by tech level.
                    int totalToSpawn = (normalPlanets.Count * FInt.FromParts(0, 950) * (player.AIDifficulty / (FInt)10)).IntValue;
                    foreach (Planet planet in normalPlanets) {
                        if (planet.OrbitalCommandStation == null)
                            continue;//we're already gone
                        if (planet.DistanceFromOtherPlanet < 2)
                            continue;
                        int normalizedTechLevel;
                        if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                            normalizedTechLevel = 5;
                        else {
                            normalizedTechLevel = planet.AIOriginalTechLevel;
                            if (normalizedTechLevel > 4) normalizedTechLevel = 4;
                        }
                        ForegroundObjectType toSpawn;
                        switch (normalizedTechLevel) {
                            default:
                            case 1: toSpawn = ForegroundObjectType.AIWarpCounterattackGuardPost; break;
                            case 2: toSpawn = ForegroundObjectType.AIWarpCounterattackGuardPostII; break;
                            case 3: toSpawn = ForegroundObjectType.AIWarpCounterattackGuardPostIII; break;
                            case 4: toSpawn = ForegroundObjectType.AIWarpCounterattackGuardPostIV; break;
                            case 5: toSpawn = ForegroundObjectType.AIWarpCounterattackGuardPostV; break;
                        }
                        // Every post sits at the station point.
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                        AIBuyShip(toSpawn, player.Number, planet.PlanetNumber, locationFromStart);
                        totalToSpawn--;
                        if (totalToSpawn <= 0)
                            break;
                    }
                    SetAICapture(player, ForegroundObjectType.AIWarpCounterattackGuardPost);
                }
            }
            //End Empires
            //Mad Science
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.AncientShadows]) {
                // Dark Spire spawners need minor-faction slot 21 and player 8.
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.DarkSpireVengeanceSpawner)) {
                    if (Game.Instance.Options.AIMinorFactions[21] >= 1 && player.Number == 8) {
                        // Two spawners per faction intensity level, kept off planets already
                        // holding major structures.
                        int totalToAdd = Game.Instance.Options.AIMinorFactions[21] * 2;
                        // Distances run from the non-AI, home and core planets, so spawners stay 3
                        // or more hops from all of them.
                        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, viableProductionPlanets.ToArray());
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        Configuration.Randomize(planets, mapRandom);
                        foreach (Planet planet in planets) {
                            if (planet.OrbitalCommandStation == null)
                                continue;//we're already gone
                            if (planet.DistanceFromOtherPlanet < 3)
                                continue;
                            if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet)
                                continue;
                            // Planets already holding a factory, shipyard, super terminal or Dyson
                            // golem are skipped.
                            if (planet.GetCountOfType(ForegroundObjectType.AdvancedFactory) > 0
                                || planet.GetCountOfType(ForegroundObjectType.AdvancedStarshipConstructor) > 0
                                || planet.GetCountOfType(ForegroundObjectType.AISuperTerminal) > 0 || planet.GetCountOfType(ForegroundObjectType.DysonSphereGolem) > 0)
                                continue;
                            // A point 50000 from the centre at a whole-degree angle from the map
                            // seed; the spawner is owned by player 0.
                            locationFromStart = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, (FInt)50000, (FInt)mapRandom.Next(0, 360));
                            AIBuyShip(ForegroundObjectType.DarkSpireVengeanceSpawner, 0, planet.PlanetNumber, locationFromStart, -97);
                            totalToAdd--;
                            if (totalToAdd <= 0)
                                break;
                        }
                    }
                    SetAICapture(player, ForegroundObjectType.DarkSpireVengeanceSpawner);
                }
            }
            //End Mad Science
            //Showdown
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.Vengeance]) {
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.ShowdownDevice)) {
                    // Showdown devices need minor-faction slot 22, player 8 and 30 or more viable
                    // planets.
                    if (Game.Instance.Options.AIMinorFactions[22] >= 1 && player.Number == 8 && viableProductionPlanetCount >= 30) {
                        int totalToSpawn = 4;
                        List<Planet> spenting = new List<Planet>();
                        spenting.AddRange(viableProductionPlanets);
                        // Each device reseeds the distances with the planets chosen so far. The
                        // next device goes on the team planet farthest from all of them.
                        for (int i = 0; i < totalToSpawn; i++) {
                            MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, spenting.ToArray());
                            // Planets already holding a device are not filtered out here, but
                            // their distance of 0 sorts them last.
                            List<Planet> possibles = new List<Planet>();
                            foreach (Planet planet in planets) {
                                if (planet.GetCountOfType(ForegroundObjectType.DysonSphereGolem) > 0
                                    || planet.GetCountOfType(ForegroundObjectType.DarkSpireVengeanceSpawner) > 0
                                    || planet.GetCountOfType(ForegroundObjectType.AISuperTerminal) > 0)
                                    continue;
                                possibles.Add(planet);
                            }
                            // The shuffle before the sort randomises which of the equally distant
                            // planets comes first.
                            Configuration.Randomize(possibles, mapRandom);
                            Configuration.Randomize(possibles, mapRandom);
                            Configuration.Randomize(possibles, mapRandom);
                            // Sorted by distance, largest first; List.Sort is not stable, so equal
                            // distances end up in an order set by the shuffle and the sort
                            // together.
                            possibles.Sort((Planet Left, Planet Right) => {
                                return Right.DistanceFromOtherPlanet.CompareTo(Left.DistanceFromOtherPlanet);
                            });
                            // With no candidates the device is skipped but the loop still runs its
                            // remaining rounds.
                            if (possibles.Count > 0) {
                                Planet chosen = possibles[0];
                                locationFromStart = Mat.GetPointFromCircleCenter(ZenmevelPoint.ZeroZeroInstance, (FInt)50000, (FInt)mapRandom.Next(0, 360));
                                // Owned by the chosen planet's controller.
                                AIBuyShip(ForegroundObjectType.ShowdownDevice, chosen.ControllingPlayer, chosen.PlanetNumber, locationFromStart, -97);
                                spenting.Add(chosen);
                            }
                        }
                    }
                    // Marked for every player that reaches here.
                    SetAICapture(player, ForegroundObjectType.ShowdownDevice);
                }
            }
            //End Showdown
            //Genesis
            bool canToggle = false;
            // Genesis needs its expansion, minor-faction slot 24 above 0 and player 8.
            if (Game.Instance.Options.EnabledExpansions[(int)Expansion.DestroyerOfWorlds]) {
                if (Game.Instance.Options.AIMinorFactions[24] > 0 && player.Number == 8)
                    canToggle = true;
            }
            if (canToggle) {
                // This block places no object; it sets each planet's
                // DistanceFromHiddenExodianBlade and one hint flag.
                if (!player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.ExodianBladeBroken)) {
                    List<Planet> spenting = new List<Planet>();
                    spenting.AddRange(viableProductionPlanets);
                    MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, spenting.ToArray());
                    List<Planet> possibles = new List<Planet>();
                    // Tracks the farthest distance among candidates, used for both thresholds
                    // below.
                    int maxDistanceSoFar = 0;
                    foreach (Planet planet in planets) {
                        if (planet.IsNomad)
                            continue;
                        if (planet.GetCountOfType(ForegroundObjectType.DysonSphereGolem) > 0
                            || planet.GetCountOfType(ForegroundObjectType.DarkSpireVengeanceSpawner) > 0
                            || planet.GetCountOfType(ForegroundObjectType.AISuperTerminal) > 0)
                            continue;
                        possibles.Add(planet);
                        if (planet.DistanceFromOtherPlanet > maxDistanceSoFar)
                            maxDistanceSoFar = planet.DistanceFromOtherPlanet;
                    }
                    int minimumDistanceFromPlayer = 4;
                    // The minimum distance is half the farthest distance, at least 4 but never
                    // more than that farthest distance.
                    if (minimumDistanceFromPlayer < maxDistanceSoFar / 2) minimumDistanceFromPlayer = maxDistanceSoFar / 2;
                    // A farthest distance of 10 gives 5; a farthest distance of 3 gives 4, which
                    // this cap lowers to 3.
                    if (minimumDistanceFromPlayer > maxDistanceSoFar) minimumDistanceFromPlayer = maxDistanceSoFar;
                    // Index steps back after RemoveAt so the entry that shifts into the slot is
                    // checked too.
                    for (int possibleIndex = 0; possibleIndex < possibles.Count; possibleIndex++) {
                        Planet planet = possibles[possibleIndex];
                        if (planet.DistanceFromOtherPlanet < minimumDistanceFromPlayer) {
                            possibles.RemoveAt(possibleIndex);
                            possibleIndex--;
                        }
                    }
                    if (possibles.Count > 0) {
                        Planet chosen = possibles[mapRandom.Next(0, possibles.Count)];
                        // Distance 0 marks the chosen planet. Distances are then recomputed
                        // outward from it alone.
                        chosen.DistanceFromHiddenExodianBlade = 0;
                        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, new Planet[] { chosen });
                        // A farthest distance of 12 gives 9, so planets more than 9 hops from the
                        // chosen one store -9.
                        int distanceToUse = 4;
                        if (distanceToUse < maxDistanceSoFar * 3 / 4) distanceToUse = maxDistanceSoFar * 3 / 4;
                        int actualMaxDistance = 0;
                        foreach (Planet planet in planets) {
                            if (planet.IsNomad)
                                continue;
                            if (planet.DistanceFromOtherPlanet > distanceToUse) {
                                // Planets beyond three quarters of the farthest distance, or
                                // beyond 4 hops, store a negative value, marking the distance as
                                // unknown to players.
                                planet.DistanceFromHiddenExodianBlade = -distanceToUse;//distance is not known to players
                            } else {
                                planet.DistanceFromHiddenExodianBlade = planet.DistanceFromOtherPlanet;
                                if (actualMaxDistance < planet.DistanceFromOtherPlanet)
                                    actualMaxDistance = planet.DistanceFromOtherPlanet;
                            }
                        }
                        // Candidates for the hint are planets whose stored distance equals the
                        // largest one kept.
                        List<Planet> possiblesHumanCanKnow = new List<Planet>();
                        foreach (Planet planet in planets) {
                            if (planet.DistanceFromHiddenExodianBlade == actualMaxDistance)
                                possiblesHumanCanKnow.Add(planet);
                        }
                        // One planet at the farthest known distance is flagged as the hint shown
                        // to humans.
                        if (possiblesHumanCanKnow.Count > 0)
                            possiblesHumanCanKnow[mapRandom.Next(0, possiblesHumanCanKnow.Count)].DistanceFromHiddenExodianBladeIsKnownToHumans = true;
                    }
                    // Marked even when no planet met the minimum distance.
                    SetAICapture(player, ForegroundObjectType.ExodianBladeBroken);
                }
            }
            //End Genesis
            //Foldouts
            if (player.AITypeData.ExtraStructureTypesToSeedInMapgen.Contains(ForegroundObjectType.SpirecraftAttritioner) && !player.AIUnitCapturablePopulation.Contains(ForegroundObjectType.SpirecraftAttritioner)) {
                // Seven foldout families, each with five levels indexed 0 to 4.
                List<ForegroundObjectType[]> foldoutTypes = new List<ForegroundObjectType[]>();
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftAttritioner,
			ForegroundObjectType.SpirecraftAttritionerII, ForegroundObjectType.SpirecraftAttritionerIII,
			ForegroundObjectType.SpirecraftAttritionerIV, ForegroundObjectType.SpirecraftAttritionerV});
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftImplosion,
			ForegroundObjectType.SpirecraftImplosionII, ForegroundObjectType.SpirecraftImplosionIII,
			ForegroundObjectType.SpirecraftImplosionIV, ForegroundObjectType.SpirecraftImplosionV});
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftIon,
			ForegroundObjectType.SpirecraftIonII, ForegroundObjectType.SpirecraftIonIII,
			ForegroundObjectType.SpirecraftIonIV, ForegroundObjectType.SpirecraftIonV});
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftMartyr,
			ForegroundObjectType.SpirecraftMartyrII, ForegroundObjectType.SpirecraftMartyrIII,
			ForegroundObjectType.SpirecraftMartyrIV, ForegroundObjectType.SpirecraftMartyrV});
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftRam,
			ForegroundObjectType.SpirecraftRamII, ForegroundObjectType.SpirecraftRamIII,
			ForegroundObjectType.SpirecraftRamIV, ForegroundObjectType.SpirecraftRamV});
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftShieldBearer,
			ForegroundObjectType.SpirecraftShieldBearerII, ForegroundObjectType.SpirecraftShieldBearerIII,
			ForegroundObjectType.SpirecraftShieldBearerIV, ForegroundObjectType.SpirecraftShieldBearerV});
                foldoutTypes.Add(new ForegroundObjectType[] { ForegroundObjectType.SpirecraftSiegeTower,
			ForegroundObjectType.SpirecraftSiegeTowerII, ForegroundObjectType.SpirecraftSiegeTowerIII,
			ForegroundObjectType.SpirecraftSiegeTowerIV, ForegroundObjectType.SpirecraftSiegeTowerV});
                // Difficulty 6 gives 60, letting 61 of 100 values pass.
                int chance = (10 * player.AIDifficulty).IntValue;
                int constant = 0;
                foreach (Planet planet in normalPlanets) {
                    if (planet.OrbitalCommandStation == null)
                        continue;//we're already gone
                    if (planet.DistanceFromOtherPlanet < 3)
                        continue;
                    // Home and core planets always get a foldout. Others get one with a
                    // difficulty*10 percent chance, and the families cycle in order.
                    if (planet.PlayerHomePlanet < 0 && !planet.IsCoreAIPlanet) {
                        if (mapRandom.Next(0, 100) > chance)
                            continue;
                    }
                    int normalizedTechLevel;
                    if (planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet)
                        normalizedTechLevel = 5;
                    else {
                        normalizedTechLevel = planet.AIOriginalTechLevel;
                        if (normalizedTechLevel > 4) normalizedTechLevel = 4;
                    }
                    // Each foldout has a 50% chance of the station point when posts exist.
                    if (planet.CommandPosts.Count == 0 || mapRandom.Next(0, 100) < 50)
                        locationFromStart = planet.OrbitalCommandStation.LocationCenter;
                    else
                        locationFromStart = planet.CommandPosts[mapRandom.Next(0, planet.CommandPosts.Count)].LocationCenter;
                    // Level 1 to 5 maps to array index 0 to 4.
                    AIBuyShip(foldoutTypes[constant][normalizedTechLevel - 1], player.Number, planet.PlanetNumber, locationFromStart);
                    // The family index cycles in placement order, so a tech 3 planet reached third
                    // gets SpirecraftIonIII.
                    constant++;
                    if (constant >= foldoutTypes.Count) constant = 0;
                }
                // Marked whether or not any foldout was placed.
                SetAICapture(player, ForegroundObjectType.SpirecraftAttritioner);
            }
            // Every type in the random list is marked seeded, even those skipped by difficulty or
            // map size.
            foreach (ForegroundObjectType toDo in doTypes) {
                // Includes types added by expansions; the Dire Guardian lair is in the list only
                // when its own gate passed.
                SetAICapture(player, toDo);
            }
        }
    }
}
