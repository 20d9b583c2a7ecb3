/*
 * Seeds AI-owned ships onto planets at game start and trims excess AI units and reactors from
 * loaded games. Most placement paths shuffle a planet or type list with the map random, filter
 * planets by command station, home/core status and DistanceFromOtherPlanet, then create each unit
 * through AIBuyShip. The distance filters read DistanceFromOtherPlanet, so
 * MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim runs against the human planets before
 * those filters. Command-post guards are chosen from the owning player's buy categories and pass
 * through PreGameAIBuyShipsFromList, which resizes each type's count by strength before buying.
 * Several methods reorder, clear or remove from the lists their callers pass in.
 */
using System;
using System.Collections.Generic;

public static partial class AIStartup
{
    private static Planet GetRandomPlanetWithCommandStationFrom(List<Planet> PlanetList, MersenneTwister Random)
    {
        // Shuffles the caller's list in place, so the caller sees the new order afterwards. The
        // result is the first planet in that order with an orbital command station, or null when
        // the list is empty or no planet has one.
        Configuration.Randomize(PlanetList, Random);
        Configuration.Randomize(PlanetList, Random);
        Configuration.Randomize(PlanetList, Random);
        for (int i = 0; i < PlanetList.Count; i++)
        {
            Planet p = PlanetList[i];
            if (p.OrbitalCommandStation == null)
                continue;
            return p;
        }

        return null;
    }

    /// <summary>
    /// Works planet by planet. On each planet it keeps the first AdvancedFactory among the good
    /// capturables and caps AI roamers and guards at their per-planet ship cap for each type.
    /// Everything over the limit is queued, and the queue is removed only after every planet has
    /// been scanned.
    /// </summary>
    public static void CleanupErroneousShipPopulationsFromPreviousVersions()
    {
        bool hasSeenAdvancedEnergy;
        // Holds per-type counts for the current planet only. It is cleared at the start of each
        // planet, so caps never carry across planets.
        Dictionary<ForegroundObjectType, int> hasSeenTable = new Dictionary<ForegroundObjectType,int>();
        // Collects units across all planets. Nothing is removed until the scan ends, so no unit
        // list is altered while it is still being walked.
        List<ForegroundObject> Remove = new List<ForegroundObject>();
        Planet p;
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            p = Game.Instance.planets[i];
            hasSeenAdvancedEnergy = false;
            hasSeenTable.Clear();

            foreach (ForegroundObject fg in p.FgCapturablesGood)
            {
                // The first AdvancedFactory seen on a planet is kept. Every later one on the same
                // planet is queued for removal.
                if (fg.UnitData.Immutable.Type == ForegroundObjectType.AdvancedFactory)
                {
                    if (!hasSeenAdvancedEnergy)
                        hasSeenAdvancedEnergy = true;
                    else
                        Remove.Add(fg);
                }
            }

            //everything else
            List<ForegroundObject> UnitList;
            int ToCompareAgainst = 0;
            for (int i2 = 0; i2 < p.AllUnitLists.Length; i2++)
            {
                UnitList = p.AllUnitLists[i2];
                for( int i3 = 0; i3 < UnitList.Count; i3++ )
                {
                    ForegroundObject fg = UnitList[i3];
                    // Only AI-owned units, or units whose ActionStatus is MinorFaction, are
                    // candidates. Units that coordinate or are coordinated, or that are the target
                    // of a galaxy-wide chase, are left alone whatever their count.
                    if ((fg.UnitData.Player.Type != PlayerType.AI && fg.ActionStatus != ActionStatus.MinorFaction) || 
                        fg.CoordinatingShip != null ||
                        (fg.CoordinatedShips != null && fg.CoordinatedShips.Count > 0) ||
                        fg.TargetOfGalaxyWideChase != null )
                        continue;

                    // The cap depends on the planet's original AI tech level. A cap of zero or
                    // less means the type has no per-planet limit, so the unit is skipped.
                    ToCompareAgainst = fg.UnitData.Immutable.GetEffectiveAIPerPlanetShipCap(p.AIOriginalTechLevel);
                    if (ToCompareAgainst <= 0)
                        continue;
                    // Only planetary roamers and units guarding something are counted against the
                    // cap.
                    if (fg.AIBehaviorType != AIBehaviorType.PlantaryRoamer && fg.GuardingObject == null)
                        continue;

                    // The count is shared by all unit lists of the planet. For example, with a cap
                    // of 3 and five qualifying units of one type, the first three raise the count
                    // to 3 and the last two are queued for removal.
                    if( !hasSeenTable.ContainsKey(fg.UnitData.Immutable.Type) )
                        hasSeenTable[fg.UnitData.Immutable.Type] = 0;
                    if (hasSeenTable[fg.UnitData.Immutable.Type] < ToCompareAgainst)
                        hasSeenTable[fg.UnitData.Immutable.Type]++;
                    else
                        Remove.Add(fg);
                }
            }
        }
        // The false argument is passed to RemoveFgObject for each queued unit.
        foreach (ForegroundObject fg in Remove)
            Game.Instance.RemoveFgObject(fg, false);
    }

    /// <summary>
    /// Places ToAdd fabricators on the AI's own planets, cycling through TypesToAdd round-robin. It
    /// uses two passes: a strict distance pass, then a widening pass.
    /// </summary>
    private static void PopulateFabricatorsFromList(Player player, MersenneTwister mapRandom, 
        List<ForegroundObjectType> TypesToAdd, List<Planet> humanPlanets, List<Planet> myPlanets, 
        int ToAdd, int FirstPassDistanceFromPlayerHomes, AIBuyShipType Unused)
    {

        //look at my planet list; throw all those not on the outskirts
        if (TypesToAdd.Count > 0)
        {
            // TypesToAdd is reordered in place, which decides which type each placement gets in
            // the round-robin.
            Configuration.Randomize(TypesToAdd, mapRandom);
            Configuration.Randomize(TypesToAdd, mapRandom);
            Configuration.Randomize(TypesToAdd, mapRandom);

            // The distance checks below read DistanceFromOtherPlanet, so this runs first against
            // the human planets.
            MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, false, false, false, humanPlanets.ToArray());

            Configuration.Randomize(myPlanets, mapRandom);
            Configuration.Randomize(myPlanets, mapRandom);
            Configuration.Randomize(myPlanets, mapRandom);

            ZenmevelPoint placementLocation;
            int CountAdded = 0;
            int CurrentIndex = 0;
            // First pass: the planet needs a command station, must be at least
            // FirstPassDistanceFromPlayerHomes away, and must be neither a home nor a core AI
            // planet. Each planet is used at most once in this pass.
            foreach (Planet p in myPlanets)
            {
                if (p.OrbitalCommandStation == null)
                    continue;

                if (p.DistanceFromOtherPlanet < FirstPassDistanceFromPlayerHomes)
                    continue;

                if (p.PlayerHomePlanet >= 0 || p.IsCoreAIPlanet)
                    continue;
                placementLocation = GetLocationForIrreplaceableThatShouldNotGoNearWormhole(p, true, mapRandom);
                // Each placement is recorded as having existed since the game started.
                AIBuyShip(TypesToAdd[CurrentIndex], player.Number, p.PlanetNumber, placementLocation, -1, AIBuyShipType.ExistedSinceStart);
                CurrentIndex++;
                // Wraps the type index. With 2 types and 5 placements, the types go 0,1,0,1,0.
                if (CurrentIndex >= TypesToAdd.Count)
                    CurrentIndex = 0;
                CountAdded++;
                if (CountAdded >= ToAdd)
                    break;
            }

            //second pass: while we still need to add more, close in distance until those are added
            int LastCountAdded = -1;
            // Starts one below the first-pass distance. Because it is decremented before use, the
            // first widening round filters at FirstPassDistanceFromPlayerHomes minus 2.
            int IdealDistance = FirstPassDistanceFromPlayerHomes - 1;
            // Each round reshuffles and lowers the threshold by one, and planets already used may
            // receive more fabricators. For example, with a first-pass distance of 4 the rounds
            // filter at 2, then 1, then not at all. The loop can only stop without reaching ToAdd
            // after the threshold has hit zero and a whole round then adds nothing.
            while (CountAdded < ToAdd && LastCountAdded != CountAdded)
            {
                Configuration.Randomize(myPlanets, mapRandom);
                Configuration.Randomize(myPlanets, mapRandom);
                Configuration.Randomize(myPlanets, mapRandom);

                // LastCountAdded is recorded only once the threshold is at or below zero. If the
                // following round adds nothing, the while condition then fails.
                if (IdealDistance <= 0)
                    LastCountAdded = CountAdded; //prevent infinite loops

                IdealDistance--;
                foreach (Planet p in myPlanets)
                {
                    if (p.OrbitalCommandStation == null)
                        continue;

                    // Once IdealDistance is zero or below, both the distance check and the
                    // home-planet check are dropped, so any planet with a command station
                    // qualifies. This pass never checks for core AI planets.
                    if (IdealDistance > 0)
                    {
                        if (p.DistanceFromOtherPlanet < IdealDistance)
                            continue;
                        if (p.PlayerHomePlanet >= 0)
                            continue;
                    }

                    placementLocation = GetLocationForIrreplaceableThatShouldNotGoNearWormhole(p, true, mapRandom);
                    AIBuyShip(TypesToAdd[CurrentIndex], player.Number, p.PlanetNumber, placementLocation, -1, AIBuyShipType.ExistedSinceStart);
                    CurrentIndex++;
                    if (CurrentIndex >= TypesToAdd.Count)
                        CurrentIndex = 0;
                    CountAdded++;
                    if (CountAdded >= ToAdd)
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only saves whose InternalVersion is below 5040 are adjusted. For them, matter converters are
    /// killed one at a time until the player's net energy is no longer above 60000.
    /// </summary>
    public static void CheckPlayerPopulation(Player player, int InternalVersion)
    {
        if (InternalVersion < 5040)
        {
            //reactors
            Planet BestPlanet = null;
            // Each round rescans every planet, because one death can change which planet holds the
            // most of the player's reactors.
            while (player.CalculateNetEnergy(true) > 60000)
            {
                BestPlanet = null;
                int BestPlanetScore = 0;
                int Score;
                ForegroundObject BestReactor = null;
                ForegroundObject ReactorOnPlanet;
                ForegroundObject fg2;
                Planet plan;
                for (int i = 0; i < Game.Instance.planets.Count; i++)
                {
                    plan = Game.Instance.planets[i];
                    Score = 0;
                    ReactorOnPlanet = null;
                    // Converters already marked ToBeRemoved or owned by another player are not
                    // counted. ReactorOnPlanet ends as the last qualifying one in the list.
                    for (int i2 = 0; i2 < plan.FgMatterConverters.Count; i2++)
                    {
                        fg2 = plan.FgMatterConverters[i2];
                        if (fg2.ToBeRemoved)
                            continue;
                        if (fg2.UnitData.Player.Number != player.Number)
                            continue;
                        Score++;
                        ReactorOnPlanet = fg2;
                    }
                    // The comparison is strict, so on a tie the earlier planet wins. For example,
                    // if planet A has 2 reactors and planet B has 3, B's last counted reactor
                    // dies.
                    if (Score > BestPlanetScore)
                    {
                        BestPlanet = plan;
                        BestPlanetScore = Score;
                        BestReactor = ReactorOnPlanet;
                    }
                }
                // Both stay null only when no planet has a qualifying converter left, which ends
                // the loop even if energy is still high.
                if (BestPlanet == null || BestReactor == null)
                    break; //nothing more to remove

                BestReactor.Die(DeathCause.RemoveExcessEnergyReactorsOnLoad, null);
            }
        }
    }

    /// <summary>
    /// Tries to place TypeToAdd on a random share of candidate planets. It returns true whenever
    /// the type is not already in the player's AIUnitCapturablePopulation, even if no unit ends up
    /// placed, and false when that check fails or the defender rule below applies.
    /// </summary>
    public static bool SmallChanceToRandomlyAdd(ForegroundObjectType TypeToAdd, List<Planet> myPlanets, 
        List<Planet> humanPlanets, MersenneTwister mapRandom, Player player, int ChancesToAdd, int RequiredDistanceFromHumans, 
        int OutOfPercent, AIBuyShipType AIBuyShipType, List<Planet> FilterPlanets, bool FilterToGood, 
        bool DoNotPlaceOnCoreOrHomeAIWorlds, bool RequirePlacement )
    {
        // In a defender campaign, good capturables are never placed here.
        if (Game.Instance.Options.Campaign.IsDefender
            && FilterToGood)
            return false;

        bool DidAdd = false;
        if (!player.AIUnitCapturablePopulation.Contains(TypeToAdd))
        {
            DidAdd = true;
            // The distance filter below depends on distances measured from the human planets, so
            // this call comes before it.
            MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(player.Number, 
                false,
                false, false, humanPlanets.ToArray());

            Configuration.Randomize(myPlanets, mapRandom);
            Configuration.Randomize(myPlanets, mapRandom);
            Configuration.Randomize(myPlanets, mapRandom);

            // When FilterPlanets is given, the caller's list is cleared and refilled from the
            // shuffled myPlanets. It then becomes the working set, in that shuffled order.
            List<Planet> WorkingSet = null;
            if (FilterPlanets != null)
            {
                if (FilterToGood)
                    FillViableGoodCapturablesLocation(FilterPlanets, myPlanets);
                else
                    FillViableBadCapturablesLocation(FilterPlanets, myPlanets);
                WorkingSet = FilterPlanets;
            }
            else
                WorkingSet = myPlanets;

            int AddedCount = 0;
            ZenmevelPoint placementLocation;
            foreach (Planet p in WorkingSet)
            {
                // Without RequirePlacement, a chance is spent on every planet visited, before the
                // roll. With RequirePlacement, a chance is spent only once all checks pass, so
                // ChancesToAdd caps actual placements rather than attempts.
                if (!RequirePlacement)
                {
                    if (ChancesToAdd <= 0)
                        break;
                    ChancesToAdd--;
                }
                // Rolls of 10 or less pass. With OutOfPercent at 100, roughly a tenth of the
                // planets visited qualify.
                if (mapRandom.Next(0, OutOfPercent) > 10) //only 10%, otherwise it's going to be uniquitous
                    continue;

                if (p.OrbitalCommandStation == null)
                    continue;

                if (p.DistanceFromOtherPlanet < RequiredDistanceFromHumans)
                    continue;

                // Core and AI home planets are skipped only when DoNotPlaceOnCoreOrHomeAIWorlds is
                // set.
                if ((p.IsCoreAIPlanet || p.PlayerHomePlanet >= 0) && DoNotPlaceOnCoreOrHomeAIWorlds)
                    continue;
                
                if (RequirePlacement)
                {
                    if (ChancesToAdd <= 0)
                        break;
                    ChancesToAdd--;
                }
                
                // The unit goes to a randomly chosen command post's center, or to the orbital
                // command station when the planet has no posts.
                if(p.CommandPosts.Count == 0)
                    placementLocation = p.OrbitalCommandStation.LocationCenter;
                else
                    placementLocation = p.CommandPosts[mapRandom.Next(0, p.CommandPosts.Count)].LocationCenter;
                AIBuyShip(TypeToAdd, player.Number, p.PlanetNumber, placementLocation, -1, AIBuyShipType.ExistedSinceStart);
                AddedCount++;
            }
            // Debug text is appended only when something was placed.
            if ((Game.Instance.TestMode || Game.Instance.DebugOutputOn) && AddedCount > 0)
                Game.Instance.NextDebugText += " +" + AddedCount + " " + TypeToAdd.ToString();
        }
        return DidAdd;
    }

    /// <summary>
    /// Guard populations are seeded only on planets that have command posts and whose
    /// ControllingPlayer is 8 or higher.
    /// </summary>
    public static void PopulateCommandPosts(MersenneTwister mapRandom)
    {
        Planet p;
        for( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            p = Game.Instance.planets[i];
            if (p.CommandPosts.Count == 0 || p.ControllingPlayer < 8)
                continue;

            PopulatePlanetCommandPosts(p, mapRandom);
        }
    }
    private static void PopulatePlanetCommandPosts(Planet Planet, MersenneTwister mapRandom)
    {
        // A negative controlling player means there is no owner to look up in the players array.
        if (Planet.ControllingPlayer < 0)
            return; //nobody here
        //assume there has been no combat

        Player player = Game.Instance.players[Planet.ControllingPlayer];

        Buy[] InterestingTypes = player.AIBuyCategoriesBase;

        // A planet counts as home-adjacent when any linked planet is a home planet numbered 0
        // through 7.
        bool HomeAdjacent = false;
        foreach (Planet p in Planet.LinkedPlanets)
        {
            if (p.PlayerHomePlanet >= 0 && p.PlayerHomePlanet < 8)
            {
                HomeAdjacent = true;
                break;
            }
        }

        int AIOriginalTechLevelToUse = Planet.AIOriginalTechLevel;
        // A home-adjacent planet without a tech upgrade and above level 1 may drop one level. The
        // chance shrinks as AIStrengthLevelFinal rises: at a strength of 600, only rolls above 600
        // out of the 0 to 800 range cause the drop.
        if( Planet.AIUpgradeTechLevelAmount <= 0 && HomeAdjacent && AIOriginalTechLevelToUse > 1 )
        {
            if (mapRandom.Next(0, 800) > Planet.AIStrengthLevelFinal)
                AIOriginalTechLevelToUse--;
        }
        if (AIOriginalTechLevelToUse < 1)
            AIOriginalTechLevelToUse = 1;

        BuyCategory[] ToUse;
        if (player.AITypeData.UsesOnlyGuardians)
            ToUse = new BuyCategory[] { BuyCategory.MainCombatGuardiansI, BuyCategory.MainCombatGuardiansII, BuyCategory.MainCombatGuardiansIII, BuyCategory.MainCombatGuardiansIV, BuyCategory.MainCombatGuardiansV };
        else if (player.AITypeData.UsesOnlyStarships)
            ToUse = new BuyCategory[] { BuyCategory.StarshipI, BuyCategory.StarshipII, BuyCategory.StarshipIII, BuyCategory.StarshipIV, BuyCategory.StarshipCore };
        else
            ToUse = new BuyCategory[] { BuyCategory.I, BuyCategory.II, BuyCategory.III, BuyCategory.IV, BuyCategory.Core };

        List<ForegroundObjectType> AllCommandPostBuysByTechLevel;
        // Core and home planets always draw from the core category. Other planets map tech level 1
        // to entry 0, 2 to 1, 3 to 2, and any higher level to entry 3.
        if (Planet.IsCoreAIPlanet || Planet.PlayerHomePlanet >= 0)
        {
            //core AI
            AllCommandPostBuysByTechLevel = InterestingTypes[(int)ToUse[4]].SubTypes;
        }
        else
        {
            if (AIOriginalTechLevelToUse == 1)
            {
                AllCommandPostBuysByTechLevel = InterestingTypes[(int)ToUse[0]].SubTypes;
            }
            else if (AIOriginalTechLevelToUse == 2)
            {
                AllCommandPostBuysByTechLevel = InterestingTypes[(int)ToUse[1]].SubTypes; 
            }
            else if (AIOriginalTechLevelToUse == 3)
            {
                AllCommandPostBuysByTechLevel = InterestingTypes[(int)ToUse[2]].SubTypes;
            }
            else
            {
                AllCommandPostBuysByTechLevel = InterestingTypes[(int)ToUse[3]].SubTypes;
            }
        }

        // Pruning by the planet's reinforcement types applies only to AIs that are not restricted
        // to guardians or starships.
        if (!player.AITypeData.UsesOnlyGuardians && !player.AITypeData.UsesOnlyStarships)
            AllCommandPostBuysByTechLevel = ReinforcementLogic.PruneFGTypeListAccordingToPlanetReinforcementTypes(AllCommandPostBuysByTechLevel, 
                Planet, player);

        List<ForegroundObjectType> AllOptionalBoostBuys = InterestingTypes[(int)BuyCategory.OptionalBoost].SubTypes;

        int ChanceToBuyOptionalBoost = 0;

        // Half the startup difficulty is scaled by the AI ship-count option and floored at 3. For
        // example, a difficulty of 8 at scale 1 gives 4.
        int NumToAddOptionalBoost = (player.StartupEffectiveAIDifficulty / 2).IntValue;
        NumToAddOptionalBoost = (NumToAddOptionalBoost * Game.Instance.Options.UnitCapScale.AIShipCountScale).IntValue;
        if( NumToAddOptionalBoost < 3 )
            NumToAddOptionalBoost = 3;

        // Starts from the difficulty, may halve it on a home-adjacent planet with the same
        // strength roll as above, and grows it by half or doubles it for tech upgrade 1 or 2. It
        // is then floored at 1, randomized between N and 2N, scaled, and floored at 2. For
        // example, difficulty 7 halved is 3, upgrade 1 makes 4, and the result is drawn from
        // Next(4, 8).
        int NumToAdd = player.StartupEffectiveAIDifficulty.IntValue;
        if (HomeAdjacent)
        {
            if (mapRandom.Next(0, 800) > Planet.AIStrengthLevelFinal)
                NumToAdd /= 2;
        }
        if (Planet.AIUpgradeTechLevelAmount == 2)
            NumToAdd *= 2;
        else if (Planet.AIUpgradeTechLevelAmount == 1)
            NumToAdd += (NumToAdd / 2);

        if (NumToAdd < 1)
            NumToAdd = 1;

        NumToAdd = mapRandom.Next(NumToAdd, NumToAdd * 2);
        NumToAdd = (NumToAdd * Game.Instance.Options.UnitCapScale.AIShipCountScale).IntValue;
        if (NumToAdd < 2)
            NumToAdd = 2;
        

        List<ForegroundObjectType> ToBuyOptionalBoost = new List<ForegroundObjectType>();
        List<ForegroundObjectType> ToBuy = new List<ForegroundObjectType>();

        // Both buy lists are reused and cleared for each command post, because
        // PreGameAIBuyShipsFromList reorders and refills the lists it receives.
        foreach (ForegroundObject fg in Planet.CommandPosts)
        {
            ToBuyOptionalBoost.Clear();
            ToBuy.Clear();

            // Special-forces command posts get no guards from this method.
            if (fg.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPost || 
                fg.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPostNoAIP )
                continue;

            if (AllCommandPostBuysByTechLevel.Count > 0)
            {
                // Unit choices here use AILoop's AIRandom, not the map random passed in.
                for( int i = 0; i < NumToAdd; i++ )
                    ToBuy.Add(AllCommandPostBuysByTechLevel[AILoop.Instance.AIRandom.Next(0, AllCommandPostBuysByTechLevel.Count)]);
            }

            if (AllOptionalBoostBuys.Count > 0 && ChanceToBuyOptionalBoost > 0)
            {
                if (AILoop.Instance.AIRandom.Next(0, 100) > ChanceToBuyOptionalBoost)
                {
                    for(int i = 0; i < NumToAddOptionalBoost; i++ )
                        ToBuyOptionalBoost.Add(AllOptionalBoostBuys[AILoop.Instance.AIRandom.Next(0, AllOptionalBoostBuys.Count)]);
                }
            }

            // Experimentalist AIs get four independent 50% rolls, each adding a random unique type
            // to the boost list.
            if (player.AITypeData.GetsExperimentalistLogic)
            {
                List<ForegroundObjectType> UniqueCP2 = InterestingTypes[(int)BuyCategory.ExperimentalistUniques].SubTypes;
                if (UniqueCP2.Count > 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (AILoop.Instance.AIRandom.Next(0, 100) < 50)
                        {
                            ToBuyOptionalBoost.Add(UniqueCP2[AILoop.Instance.AIRandom.Next(0, UniqueCP2.Count)]);
                        }
                    }
                }
            }

            // The boost list is bought without the pay-for model and the main list with it. Both
            // buys guard the command post by its object number.
            PreGameAIBuyShipsFromList(ToBuyOptionalBoost, player.Number, Planet.PlanetNumber, fg.LocationCenter, fg.FGObjectNumber,
                player.UnitTypes, false);

            PreGameAIBuyShipsFromList(ToBuy, player.Number, Planet.PlanetNumber, fg.LocationCenter, fg.FGObjectNumber,
                player.UnitTypes, true);
        }
    }

    /// <summary>
    /// Reshapes the list into a count per type, resizes each count by strength, and then buys every
    /// resulting unit at one location.
    /// </summary>
    public static void PreGameAIBuyShipsFromList(List<ForegroundObjectType> ObjectsToBuild,
        int PlayerNumber, int PlanetNumber, ZenmevelPoint PlacementLocation, int GuardingObjectNumber,
        ForegroundUnitType[] UnitTypes, bool UsePayForModel)
    {
        Configuration.Randomize(ObjectsToBuild, AILoop.Instance.AIRandom);
        Dictionary<ForegroundObjectType, int> strengthDictionaryPreAdd = new Dictionary<ForegroundObjectType, int>();
        foreach (ForegroundObjectType foType in ObjectsToBuild)
        {
            if (!strengthDictionaryPreAdd.ContainsKey(foType))
                strengthDictionaryPreAdd[foType] = 1;
            else
                strengthDictionaryPreAdd[foType]++;
        }
        // In the pay-for model, the list is rebuilt entirely from the adjusted counts. Otherwise
        // the original entries stay and only the difference is appended.
        if (UsePayForModel)
            ObjectsToBuild.Clear();
        foreach (KeyValuePair<ForegroundObjectType, int> kv in strengthDictionaryPreAdd)
        {
            int BaseToUse = kv.Value;

            //during old, non-pay-for-start games, we just use the strength defined for the level to make those were pregenerated
            //cheaper from a processing point of view.  Later, it's assumed that the generator has already done a proper pay-for model
            //from beginning to end, so it just uses what we say.
            if (UsePayForModel)
                BaseToUse *= 2;
            // For ship-cap types whose per-strength count is not one, the count is multiplied by
            // it. With the pay-for model, 3 copies of a type that fits 2 per strength give 3 times
            // 2, doubled, so 12 entries.
            ForegroundUnitType foUnitType = UnitTypes[(int)kv.Key];
            if (foUnitType.Immutable.UsesShipCap &&
                foUnitType.NumberThatFitInOneStrengthIgnoringMark != Mat.One)
                BaseToUse = ((FInt)BaseToUse * foUnitType.NumberThatFitInOneStrengthIgnoringMark).IntValue;

            if (BaseToUse < 1)
                BaseToUse = 1;

            // Without the pay-for model, the same 3 copies at 2 per strength give 6, minus the 3
            // already present, so 3 are appended. If the result is at or below the original count,
            // nothing is appended.
            if (!UsePayForModel)
                BaseToUse -= kv.Value; //only subtract if the strength dictionary is really filled out like the old version

            for (int i = 0; i < BaseToUse; i++)
                ObjectsToBuild.Add(kv.Key);
        }

        // A second shuffle mixes the appended copies with the rest before buying.
        Configuration.Randomize(ObjectsToBuild, AILoop.Instance.AIRandom);

        foreach (ForegroundObjectType foType in ObjectsToBuild)
        {
            // AIBuyShip can return null when the guarded object takes no more of a type. The
            // remaining entries are still tried.
            AIBuyShip(foType, PlayerNumber, PlanetNumber, PlacementLocation, GuardingObjectNumber, AIBuyShipType.ExistedSinceStart);
        }
    }

    /// <summary>
    /// Get all planets how have the least number of GoodCapturables greater than n
    /// Pass in a new set, where that set will also be filled out with the ones 
    /// that we have determined have the fewest GoodCapturables
    /// </summary>
    private static void FillViableGoodCapturablesLocation(List<Planet> PlanetsToReturn, List<Planet> PlanetsToSearch)
    {
        // Tries a limit of 0, then 1, and stops at the first limit that yields any planet. If
        // every planet has more than one good capturable, the list is left empty.
        PlanetsToReturn.Clear();
        int CompareCount = 0;
        while( PlanetsToReturn.Count == 0 && CompareCount <= 1 )
        {
            foreach (Planet p in PlanetsToSearch)
            {
                //basically, we'll put together a list of all the ones with
                //zero, then all with one, then all with two
                //ideally we could have all be at the same number, but then the game might
                //have to give up on creating the base in some cases to make sure it gets to the desired amount of that capturable that we want
                if (p.FgCapturablesGood.Count > CompareCount)
                    continue;
                PlanetsToReturn.Add(p);
            }
            CompareCount++;
        }
    }
    /// <summary>
    /// Get all planets how have the least number of BadCapturables greater than n
    /// Pass in a new set, where that set will also be filled out with the ones 
    /// that we have determined have the fewest BadCapturables
    /// </summary>
    private static void FillViableBadCapturablesLocation(List<Planet> PlanetsToReturn, List<Planet> PlanetsToSearch)
    {
        // Same scheme as for good capturables, but the limit can rise to 2 before the list is left
        // empty.
        PlanetsToReturn.Clear();
        int CompareCount = 0;
        while (PlanetsToReturn.Count == 0 && CompareCount <= 2)
        {
            foreach (Planet p in PlanetsToSearch)
            {
                //basically, we'll put together a list of all the ones with
                //zero, then all with one, then all with two
                //ideally we could have all be at the same number, but then the game might
                //have to give up on creating the base in some cases to make sure it gets to the desired amount of that capturable that we want
                if (p.FgCapturablesBad.Count > CompareCount)
                    continue;
                PlanetsToReturn.Add(p);
            }
            CompareCount++;
        }
    }

    /// <summary>
    /// Removes and returns one planet from the caller's list. The threshold drops by one after each
    /// full miss, so the farthest acceptable distance found wins. For example, with a threshold of
    /// 3 and shuffled distances 1, 2, 0, the first planet at distance 2 is taken once the threshold
    /// reaches 2.
    /// </summary>
    private static Planet FindAndRemoveRandomPlanetFromListIdeallyXFarAway(List<Planet> WorkingPlanets, int OptimalDistanceOtherPlanet,
        MersenneTwister MapRandom)
    {
        // An empty list returns null.
        if (WorkingPlanets.Count <= 0)
            return null;

        //this has to be extremely performance light, as it can get called arbitrarily many times per frame during pregenerate
        //don't add new logic here if you can avoid it!

        Configuration.Randomize(WorkingPlanets, MapRandom);
        // The distances read here are not recalculated, so they come from whatever distance
        // calculation ran before this call.
        while (OptimalDistanceOtherPlanet >= 0)
        {
            for (int i = 0; i < WorkingPlanets.Count; i++)
            {
                Planet p = WorkingPlanets[i];
                if (p.DistanceFromOtherPlanet < OptimalDistanceOtherPlanet)
                    continue;
                WorkingPlanets.RemoveAt(i);
                return p;
            }
            OptimalDistanceOtherPlanet--;
        }
        // This is reached only when every planet's distance is below zero. The first planet in
        // shuffled order is then taken.
        Planet p2 = WorkingPlanets[0];
        WorkingPlanets.RemoveAt(0);
        return p2;
    }

    /// <summary>
    /// Creates one unit for PlayerNumber at PlacementLocation on the given planet and optionally
    /// assigns it to guard an existing object. It returns null when the guard refuses another unit
    /// of this type or when AddFgObject returns null.
    /// </summary>
    public static ForegroundObject AIBuyShip(ForegroundObjectType BuyType, int PlayerNumber, int PlanetNumber, ZenmevelPoint PlacementLocation,
            int GuardingObjectNumber = -1, AIBuyShipType AIBuyShipType = AIBuyShipType.ExistedSinceStart)
    {
        // The guard is looked up by number. When no object is found, the unit is created without a
        // guard.
        ForegroundObject guardingObject = Game.Instance.TryGetFgObject(GuardingObjectNumber);

        // The guard's limit is checked before anything is created, so a refused unit leaves
        // nothing behind.
        if (guardingObject != null && !guardingObject.GetCanHaveAdditionalGuardOfType(BuyType))
            return null;


        // A guarding number of -97 makes the new unit start in the Sleeping action status. Any
        // other number uses the default status.
        ForegroundObject newShip = Game.Instance.AddFgObject(
            Game.Instance.GetNextFGObjectNumber(), PlacementLocation.X, PlacementLocation.Y,
            Game.Instance.planets[PlanetNumber], BuyType, PlayerNumber, false, false, false, false, false, false, false,
            GuardingObjectNumber == -97 ? ActionStatus.Sleeping : default(ActionStatus), null, -1, false);


        if (newShip != null)
        {
            // Units marked as existing since the start get an ExistedSinceGameSecond of zero.
            if (AIBuyShipType == AIBuyShipType.ExistedSinceStart)
                newShip.ExistedSinceGameSecond = 0;

            if (guardingObject != null)
                newShip.SetGuardingObject(guardingObject, true);
        }

        return newShip;
    }

    /// <summary>
    /// Adds the type to the player's capturable population only if it is not already there, so the
    /// list holds no duplicates.
    /// </summary>
    private static void SetAICapture(Player player, ForegroundObjectType Type, AIBuyShipType Unused = AIBuyShipType.ExistedSinceStart)
    {
        if (!player.AIUnitCapturablePopulation.Contains(Type))
            player.AIUnitCapturablePopulation.Add(Type);


    }
}
