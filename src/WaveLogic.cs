/*
 * Builds AI attack waves and sends them into the game. TriggerNormalWave picks target planets
 * through FindValidEnemyPlanetEntryPoints, or through FindValidNearbyEnemyPlanetEntryPoints as a
 * fallback, then calls CreateWaveToPlanet once per wave. That method spends a strength budget in
 * phases, through the two Helper_PickUnitsForWave methods, into a type-to-count lookup. It then
 * splits the units into direct and carrier counts and issues an AddInboundWave game command. The
 * planet searches write scratch fields on every planet (WorkingInt,
 * WorkingDistanceFromTargetPlanet) and a static 500-slot array, so their results hold only until
 * the next search; GetTargetPlanetForCounterWave and TriggerCPA pick a counter-wave target and
 * queue a cross-planet attack wave directly.
 */
using System;
using System.Text;

public static class WaveLogic
{
    /// <summary>
    /// Scratch tally shared by every call of Helper_PickUnitsForWave. Only its schizo branch uses
    /// it: that branch clears it first, then counts each picked type so the log can print one line
    /// per type instead of one per unit. It never affects what is built.
    /// </summary>
    private static readonly ZenmevelSparseLookup<ForegroundObjectType, int> loggingStatic_Helper_PickUnitsForWave = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
    /// <summary>
    /// Nulls every slot of the static planet scratch array that FindDistancesFromPlanets fills, so
    /// references to the finished game's planets are released; the array itself stays allocated.
    /// </summary>
    public static void ReinitializeAtEndOfGame()
    {
        for (int i = 0; i < workingPlanetArray_FindDistancesFromPlanets.Length; i++)
            workingPlanetArray_FindDistancesFromPlanets[i] = null;//this makes sure we're not holding on to stuff all year
    }
    /// <summary>
    /// Entry point for a normal wave. A negative overrideAIP means the player's own effective AIP
    /// is used; a forceWavePlanetNumber of -1 and a ForceWaveType of None mean nothing is forced.
    /// The exo substitution is checked first and replaces the wave entirely; all other work happens
    /// only on the host in a non-sim phase.
    /// </summary>
    public static void TriggerNormalWave( Player player, ForegroundObjectType ForceWaveType, int forceWavePlanetNumber, int waveArrivalTime, bool useBeachhead, FInt WaveStrength, bool canWarpAnywhere, int overrideAIP, string WaveSource, WaveOverrideType UseOverrideBehavior )
    {
            // An overrideAIP of 0 still counts as an override. For example, overrideAIP -1 with an
            // effective AIP of 120 gives 120, while overrideAIP 0 gives 0.
            int effectiveAIP = overrideAIP >= 0 ? overrideAIP : player.AIProgressionLevelEffective;
            // The exo substitution needs a positive multiplier on the AI type and nothing forced
            // or overridden. The wave strength is scaled by that multiplier and handed to
            // EventAttackLogic, and neither waves nor the reinforcement counter change in this
            // path.
            if (player.AITypeData.UsesExoAttacksInsteadOfWavesWithThisMultiplier > Mat.Zero && ForceWaveType == ForegroundObjectType.None && forceWavePlanetNumber == -1 && UseOverrideBehavior == WaveOverrideType.None) {
                EventAttackLogic.Instance.TriggerWaveSubstitueExo( player, WaveStrength * player.AITypeData.UsesExoAttacksInsteadOfWavesWithThisMultiplier );
            } else if (Game.Instance.IsGameHostNonSim) { //only host and only in non-sim-phases
                // The schizo flag reaches Helper_PickUnitsForWave, where it switches from one
                // homogeneous unit type to a fresh random type per unit. Neinzul youngster AIs
                // always get it; otherwise AI mod 1 gives a 75 in 100 chance, since Next(0, 100) <
                // 75 accepts 0 through 74.
                bool schizo = false;
                if( player.AITypeData.GetsNeinzulYoungsterLogic ) schizo = true;
                else if( Game.Instance.Options.AIMods[1] && Configuration.NonSimRandom.Next( 0, 100 ) < 75 ) schizo = true;
                // Splitting applies only to unforced, unoverridden waves. With more than one human
                // player or extra homeworld, a coin flip makes two waves at half strength each, so
                // a strength of 100 becomes two waves of 50. Forced waves stay a single wave at
                // full strength.
                int numWaves = 1;
                if (ForceWaveType == ForegroundObjectType.None && UseOverrideBehavior == WaveOverrideType.None)
                {
                    if (Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount > 1 && Configuration.NonSimRandom.NextBool())
                    {
                        numWaves = 2;
                        WaveStrength /= 2;
                    }
                    else
                    {
                        numWaves = 1;
                    }
                }
                // Maps each target planet to the planets a wave aimed at it may emerge from. It is
                // built even when a destination is forced, and is used again below to choose the
                // emergence planet.
                var possibleEntryPoints = FindValidEnemyPlanetEntryPoints( player, true, canWarpAnywhere, forceWavePlanetNumber );
                Planet wavePlanetDestination = null;
                // The forced number is used directly as an index into Game.Instance.planets, so it
                // must be a valid planet index.
                if( forceWavePlanetNumber >= 0 )
                    wavePlanetDestination = Game.Instance.planets[ forceWavePlanetNumber ];
                var waveTargetPlanetCandidates = new System.Collections.Generic.List<Planet>();
                // Order of choice: a forced destination is the only candidate; otherwise every
                // target from the entry-point map is a candidate unless AI mod 8 is on; otherwise
                // the nearby fallback is used. With AI mod 8 on and no forced destination, targets
                // come only from the fallback.
                if (wavePlanetDestination != null)
                    waveTargetPlanetCandidates.Add(wavePlanetDestination);
                else if (possibleEntryPoints.Count > 0 && !Game.Instance.Options.AIMods[8])
                {
                    foreach ( Planet planet in possibleEntryPoints.Keys )
                        waveTargetPlanetCandidates.Add(planet);
                    // Candidates are shuffled here, and each wave below still draws its target at
                    // a random index.
                    Configuration.Randomize(waveTargetPlanetCandidates, Configuration.NonSimRandom);
                }
                else //fallback behavior if we can't find somewhere nearby to spawn, wooooo
                {
                    // Below difficulty 6 and without AI mod 8, the fallback is skipped and the
                    // candidate list stays empty. No wave is created, and the reinforcement
                    // counter below is raised instead.
                    if( player.AIDifficulty >= 6 || Game.Instance.Options.AIMods[8] ) //don't use this on the easier difficulties because they're dumb, and because this means easier difficulties will cheat with late rallies/waves more
                    {
                        System.Collections.Generic.List<Planet> nearbyEntryPoints = FindValidNearbyEnemyPlanetEntryPoints(player, canWarpAnywhere);
                        waveTargetPlanetCandidates.AddRange(nearbyEntryPoints);
                    }
                }
                if (waveTargetPlanetCandidates.Count > 0)
                {
                    // Each wave draws its target independently from the same list, so both waves
                    // of a split can hit the same planet.
                    while (numWaves > 0)
                    {
                        Planet planet = waveTargetPlanetCandidates[Configuration.NonSimRandom.Next(0, waveTargetPlanetCandidates.Count)];
                        Planet fromPlanet;
                        // A target held by a non-AI command station and present in the map emerges
                        // from one of its listed entry planets, which can be the target itself or
                        // a linked planet on the AI's team. Anything else, including fallback
                        // targets absent from the map, emerges directly at the target.
                        if (planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI && possibleEntryPoints.ContainsKey(planet))
                        {
                            // This is the list stored in the map; after the shuffles, the
                            // emergence planet is taken at a random index.
                            System.Collections.Generic.List<Planet> planetEntries = possibleEntryPoints[planet];
                            Configuration.Randomize(planetEntries, Configuration.NonSimRandom);
                            Configuration.Randomize(planetEntries, Configuration.NonSimRandom);
                            Configuration.Randomize(planetEntries, Configuration.NonSimRandom);
                            fromPlanet = planetEntries[Configuration.NonSimRandom.Next(0, planetEntries.Count)];
                        }
                        else
                        {
                            fromPlanet = planet;
                        }
                        // A log buffer exists only with advanced logging on, and each wave gets
                        // its own buffer. CreateWaveToPlanet fills it and writes it to the wave
                        // log file once the wave is built.
                        StringBuilder logger = null; 
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            logger = new StringBuilder();
                        CreateWaveToPlanet(player, planet, fromPlanet, waveArrivalTime, effectiveAIP, player.AITechLevel, WaveStrength, ForceWaveType, useBeachhead, WaveSource, UseOverrideBehavior, schizo, logger);
                        numWaves--;
                    }
                }
                // Adds 40 * 60 = 2400 to the reinforcement counter when no target was found. It
                // also adds this on every call for AI types with
                // GetsAReinforcementWhenItNormallyWouldGetAWave set, even when waves were sent.
                if (waveTargetPlanetCandidates.Count <= 0 || player.AITypeData.GetsAReinforcementWhenItNormallyWouldGetAWave)
                    player.ReinforcementCounter += 40 * 60;

            }
    }

    /// <summary>
    /// This also calls should add the wave to the game's AddInboundWave method at the end due to the passed in values
    /// </summary>
    public static void CreateWaveToPlanet(Player player, Planet ToPlanet, Planet FromPlanet, int GameSecondToEmerge, int EffectiveAIP, int AITechLevel, FInt WaveStrength, ForegroundObjectType ForcedType, bool UseBeachhead, String WaveSource, WaveOverrideType UseOverrideBehavior, bool IsSchizo, StringBuilder LogTarget)
    {
        // The method runs in phases over one shared lookup, objectsToBuild: forced type or
        // beachhead, mimic reprisal, main pick by wave type, starships or guardians, then AI-type
        // specials. After that the units are split into direct and carrier counts and sent. Only
        // the main phase draws on numToBuild; the later phases get their own budgets derived from
        // originalFleetShipBudget. The log header here records the inputs before any adjustment.
        if (LogTarget != null)
        {
            LogTarget.Append( "Starting CreateWaveToPlanet at Game Time: " ).Append( Configuration.ToTimespanString( Game.Instance.GameSecond ) );
            if( player != null )
            {
                LogTarget.Append( " ; Player.AIType: " ).Append( player.AITypeData.AITypes[ 0 ].ToString() );
                LogTarget.Append( " ; Player.AIDifficulty: " ).Append( player.AIDifficulty.ReadableString );
            }
            LogTarget.Append( " ; EffectiveAIP: " ).Append( EffectiveAIP );
            LogTarget.Append( " ; AITechLevel: " ).Append( AITechLevel.ToString() );
            LogTarget.Append( " ; IsSchizo: " ).Append( IsSchizo.ToString() );
            LogTarget.Append( Environment.NewLine );
            LogTarget.Append( "WaveStrength = " ).Append( WaveStrength.ReadableString ).Append( Environment.NewLine );
            LogTarget.Append( Environment.NewLine );
        }
        // Technologist AIs work one tech level higher, capped at 4: level 2 becomes 3, and 4 stays
        // 4. The level is later used as a one-based index into five-entry arrays, so it must be
        // between 1 and 5 on entry.
        if( player.AITypeData.GetsHighTechLevels )
        {
            AITechLevel++;
            if( AITechLevel > 4 ) //clamp max
                AITechLevel = 4;
            if( LogTarget != null )
            {
                LogTarget.Append( "since technologist AI, AITechLevel = Min(4,AITechLevel+1) = " ).Append( AITechLevel ).Append( Environment.NewLine );
            }
        }
        // Collects type-to-count for the whole wave across all phases. It becomes wave.Units
        // below; every phase adds to it and none removes.
        ZenmevelSparseLookup<ForegroundObjectType, int> objectsToBuild = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

        Buy[] buyCategories = player.AIBuyCategoriesWave;

        // A forced type bypasses every pick phase, budget split and beachhead. The loop adds one
        // unit of that type per strength point, so a strength of 5 gives five units and nothing
        // else.
        if (ForcedType != ForegroundObjectType.None)
        {
            for( int i = 0; i < WaveStrength; i++ )
                objectsToBuild[ForcedType]++;
        }
        else
        {
            FInt numToBuild = WaveStrength;

            // Indexed by AITechLevel - 1, so tech 1 gets AIBeachhead and tech 5 gets AIBeachheadV.
            ForegroundObjectType[] catsToBeachheadTypesByTech = {
                ForegroundObjectType.AIBeachhead,
                ForegroundObjectType.AIBeachheadII,
                ForegroundObjectType.AIBeachheadIII,
                ForegroundObjectType.AIBeachheadIV,
                ForegroundObjectType.AIBeachheadV };
            // A beachhead costs half the budget and is never added at a planet that was originally
            // a home planet. For example, a budget of 80 becomes 40 of fleet-ship strength plus
            // one beachhead of the current tech.
            if( UseBeachhead && !ToPlanet.WasOriginallyHomePlanet )
            {
                numToBuild /= 2;
                objectsToBuild[catsToBeachheadTypesByTech[AITechLevel - 1]]++;
                if( LogTarget != null )
                {
                    LogTarget.Append( "Adding a beachhead, so FleetShipBudget /= 2 = " ).Append( numToBuild.ReadableString ).Append( Environment.NewLine );
                }
            }
            // Snapshot taken after any beachhead halving and before any spending. The starship,
            // guardian and special phases scale from it, so their budgets come on top of what the
            // main phase spends, and the wave's total can exceed WaveStrength.
            var originalFleetShipBudget = numToBuild;
            if (LogTarget != null)
            {
                LogTarget.Append("= FleetShipBudget for this wave's fleet ships = ").Append(numToBuild.ReadableString).Append(Environment.NewLine);
                LogTarget.Append(Environment.NewLine);
            }

            // The wave type roll happens only without override behavior and not for Neinzul
            // youngster AIs. Each check draws a new number, and the chance values are fractions
            // multiplied by 100, so a bomber chance of 0.1 accepts 0 to 9 out of 0 to 99. Stealth
            // is tried only if bomber failed, and parasite only if both failed.
            AIWaveType waveType = AIWaveType.Normal;
            if (UseOverrideBehavior == WaveOverrideType.None) {
                if (!player.AITypeData.GetsNeinzulYoungsterLogic) {
                    double percentChanceParasiteWave = player.AITypeData.HostOnly_percentChanceParasiteWave;
                    double percentChanceBomberWave = player.AITypeData.HostOnly_percentChanceBomberWave;
                    double percentChanceStealthWave = player.AITypeData.HostOnly_percentChanceStealthWave;

                    if( Configuration.NonSimRandom.Next( 0, 100 ) < percentChanceBomberWave * 100 ) waveType = AIWaveType.Bomber;
                    else if( Configuration.NonSimRandom.Next( 0, 100 ) < percentChanceStealthWave * 100 ) waveType = AIWaveType.Stealth;
                    else if( Configuration.NonSimRandom.Next( 0, 100 ) < percentChanceParasiteWave * 100 ) waveType = AIWaveType.Parasite;
                    if( LogTarget != null ) {
                        LogTarget.Append( "percentChanceParasiteWave (from AI type) = " ).Append( percentChanceParasiteWave.ToString( "0.##" ) ).Append( Environment.NewLine )
                            .Append( "percentChanceBomberWave (from AI type) = " ).Append( percentChanceBomberWave.ToString( "0.##" ) ).Append( Environment.NewLine )
                            .Append( "percentChanceStealthWave (from AI type) = " ).Append( percentChanceStealthWave.ToString( "0.##" ) ).Append( Environment.NewLine )
                            .Append( "= actually chosen WaveType: " ).Append( waveType ).Append( Environment.NewLine ).Append( Environment.NewLine );
                    }
                }
            }

            // Mimic reprisal: for a salvage reprisal from an AI type that sends mimic reprisals,
            // the budget is first spent on the mimic forms of unit types recorded in
            // MimeSalvagedTypes.
            bool validForWaveMainStrengthPhase = true;
            if (UseOverrideBehavior == WaveOverrideType.SalvageReprisal && player.AITypeData.SendsMimicReprisals) {
                bool haveSpecialUnitsToUse = false;

                // Repeated passes cap each salvaged type by its recorded count and by what the
                // remaining budget buys. With a budget of 10, a mimic cost of 3 and 5 recorded,
                // the first pass takes 3 (10 / 3 = 3.33), leaving 1. The second pass can afford
                // none, so pickedAny stays false and the loop ends.
                while( numToBuild > 0 ) {
                    bool pickedAny = false;
                    for( int i = 0; i < player.MimeSalvagedTypes.GetPairCount(); i++ ) {
                        var pair = player.MimeSalvagedTypes.GetPairByIndex( i );
                        ForegroundObjectType sourceUnit = pair.Key;
                        ForegroundUnitType salvagedType = player.UnitTypes[ (int)sourceUnit ];
                        // Salvaged types are passed over when the player has no unit type for
                        // them, when they have no mimic form, or when no count is left.
                        if( salvagedType == null )
                            continue;
                        ForegroundObjectType targetUnit = salvagedType.Immutable.MimeType;

                        if( targetUnit == ForegroundObjectType.None || pair.Value <= 0 )
                            continue;

                        int reduceToNumberAvailable = pair.Value;
                        // The mimic's cost is looked up on the player's unit type for the mimic
                        // form, and the chosen count times that cost comes off the budget.
                        FInt strengthCost = player.UnitTypes[ (int)targetUnit ].GetCostForAIWave();
                        if( strengthCost > Mat.Zero ) {
                            FInt maxWeCanBuildBasedOnCost = numToBuild / strengthCost;
                            if( reduceToNumberAvailable > maxWeCanBuildBasedOnCost )
                                reduceToNumberAvailable = maxWeCanBuildBasedOnCost.IntValue;
                        }

                        if( reduceToNumberAvailable <= 0 )
                            continue;

                        reduceToNumberAvailable = Math.Min( reduceToNumberAvailable, pair.Value );
                        haveSpecialUnitsToUse = true;
                        pickedAny = true;
                        objectsToBuild[ targetUnit ] += reduceToNumberAvailable;
                        numToBuild -= strengthCost * reduceToNumberAvailable;
                    }

                    if( !pickedAny )
                        break; //there are literally 0 that we could re-use
                }

                // The salvage record is emptied whether or not anything was picked, so each
                // reprisal consumes it.
                player.MimeSalvagedTypes.Clear(); //clear at the end of stats
                // Once any mimic unit has been picked, the normal main pick phase is skipped and
                // the rest of numToBuild goes unspent; later phases still run.
                if( haveSpecialUnitsToUse )
                    validForWaveMainStrengthPhase = false;
            }

            bool wasUseOnlyGuardians_Or_UseOnlyStarshipsLogic = false;
            // Guardian-only and starship-only AI types also skip the main pick phase. The flag set
            // here instead adds the full fleet budget to the starship phase and lets that phase
            // run at any difficulty.
            if( validForWaveMainStrengthPhase ) {
                if( player.AITypeData.UsesOnlyGuardians || player.AITypeData.UsesOnlyStarships ) {
                    wasUseOnlyGuardians_Or_UseOnlyStarshipsLogic = true;
                    validForWaveMainStrengthPhase = false;
                }
            }

            #region Wave (non-special) Main Pick Phase
            #region Early Normal Wave Defense Craft
            if( validForWaveMainStrengthPhase ) {

                // promotionRatio is the share of each pick's budget moved to the next tech level's
                // category. It is zero below difficulty 5; otherwise it depends on where
                // EffectiveAIP sits between the AIP thresholds for the current and next tech
                // levels.
                FInt promotionRatio;
                if( player.AIDifficulty < 5 ) {
                    promotionRatio = Mat.Zero; //NOT ALLOWED on the lower difficulties
                    if( LogTarget != null ) {
                        LogTarget.Append( "Diff < 5, so promotionRatio (percent of fleet ships to be bought from next tech level up) = 0" ).Append( Environment.NewLine );
                    }
                } else {
                    int nextTechLevelAIPIndex = player.GetAIPThresholdForTechLevel(AITechLevel+1);
                    // A threshold of zero or less is read as meaning no next tech level exists.
                    if( nextTechLevelAIPIndex <= 0 ) {
                        promotionRatio = Mat.Zero; //if we couldn't find it, then don't add
                        if( LogTarget != null ) {
                            LogTarget.Append( "Already at max tech level, so promotionRatio (percent of fleet ships to be bought from next tech level up) = 0" ).Append( Environment.NewLine );
                        }
                    } else if( nextTechLevelAIPIndex <= EffectiveAIP ) {
                        promotionRatio = Mat.One; //if we are above the next tech level's index, then it should be everything
                        if( LogTarget != null ) {
                            LogTarget.Append( "EffectiveAIP is somehow already at the next tech threshold, so promotionRatio (percent of fleet ships to be bought from next tech level up) = 1" ).Append( Environment.NewLine );
                        }
                    } else {
                        int currentTechLevelAIPIndex = player.GetAIPThresholdForTechLevel(AITechLevel);
                        if( currentTechLevelAIPIndex >= EffectiveAIP ) {
                            promotionRatio = Mat.Zero; //if we should be using a lower tech level, don't apply this at all
                            if( LogTarget != null ) {
                                LogTarget.Append( "EffectiveAIP is somehow below the CURRENT tech level's threshold, so promotionRatio (percent of fleet ships to be bought from next tech level up) = 0" ).Append( Environment.NewLine );
                            }
                        } else if( currentTechLevelAIPIndex == nextTechLevelAIPIndex ) {
                            promotionRatio = Mat.One; //if our current and next tech level are the same thing, then this is pointless, just use the current units
                            if( LogTarget != null ) {
                                LogTarget.Append( "Current tech level's AIP threshold is somehow the same as the next tech level's, so promotionRatio (percent of fleet ships to be bought from next tech level up) = 1" ).Append( Environment.NewLine );
                            }
                        } else {
                            // Linear interpolation: with the current threshold at 100, the next at
                            // 200 and EffectiveAIP at 150, the ratio is (150 - 100) / (200 - 100)
                            // = 0.5, so half of each main-phase pick goes to next-level types.
                            promotionRatio = (FInt)EffectiveAIP - (FInt)currentTechLevelAIPIndex;
                            promotionRatio /= (FInt)nextTechLevelAIPIndex - (FInt)currentTechLevelAIPIndex;
                            if( LogTarget != null ) {
                                LogTarget.Append( "AIP is between the current tech level's AIP threshold and the next tech level's, so promotionRatio (percent of fleet ships to be bought from next tech level up) = " ).Append( promotionRatio.ReadableString ).Append( Environment.NewLine );
                            }
                        }
                    }
                }

                //Now decide what type of wave to use
                switch( waveType ) {
                    case AIWaveType.Bomber:
                        // Bomber waves set aside 90% of the budget for the bomber group; the rest,
                        // reduced by any overshoot, falls to the normal group below. With a budget
                        // of 100 and bombers costing 20, the helper buys while the 90 stays
                        // positive (90, 70, 50, 30, 10), uses 100 and leaves nothing for the
                        // normal group.
                        FInt bomberBudget = numToBuild * FInt.FromParts( 0, 900 );
                        if( LogTarget != null ) {
                            LogTarget.Append( "Bomber waves try to spend 90% of the strength budget on types from the Bomber group" ).Append( Environment.NewLine );
                        }
                        // Each category list has five entries indexed by tech levels 1 to 5. The
                        // fourth entry is repeated, so tech 5 uses the IV group, and a promotion
                        // from tech 4 looks up the same IV group again.
                        numToBuild -= Helper_PickUnitsForWave( player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, bomberBudget, LogTarget, BuyCategory.BomberI, BuyCategory.BomberII, BuyCategory.BomberIII, BuyCategory.BomberIV, BuyCategory.BomberIV );
                        break;
                    case AIWaveType.Stealth:
                        if( LogTarget != null ) {
                            LogTarget.Append( "Stealth waves try to spend 100% of the strength budget on types from the Stealth group" ).Append( Environment.NewLine );
                        }
                        // Stealth waves offer the whole remaining budget, so after a stealth pick
                        // that buys anything, nothing is left for the normal group.
                        numToBuild -= Helper_PickUnitsForWave( player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, numToBuild, LogTarget, BuyCategory.StealthI, BuyCategory.StealthII, BuyCategory.StealthIII, BuyCategory.StealthIV, BuyCategory.StealthIV );
                        break;
                    case AIWaveType.Parasite:
                        // Parasite waves use the thief group instead when the AI type has thief
                        // logic; either way, the whole budget is offered.
                        if( player.AITypeData.GetsThiefLogic )
                        {
                            if (LogTarget != null)
                            {
                                LogTarget.Append("Parasite wave, and the AIType has the GetsThiefLogic flag, so try to spend 100% of the strength budget on types from the Thief group").Append(Environment.NewLine);
                            }
                            numToBuild -= Helper_PickUnitsForWave(player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, numToBuild, LogTarget, BuyCategory.ThiefI, BuyCategory.ThiefII, BuyCategory.ThiefIII, BuyCategory.ThiefIV, BuyCategory.ThiefIV);
                        }
                        else
                        {
                            if (LogTarget != null)
                            {
                                LogTarget.Append("Parasite waves try to spend 100% of the strength budget on types from the Parasite group").Append(Environment.NewLine);
                            }
                            numToBuild -= Helper_PickUnitsForWave( player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, numToBuild, LogTarget, BuyCategory.ParasiteI, BuyCategory.ParasiteII, BuyCategory.ParasiteIII, BuyCategory.ParasiteIV, BuyCategory.ParasiteIV );
                        }
                        break;
                    case AIWaveType.Normal:
                        // The explosive share is taken only when the AI type's
                        // HostOnly_percentExplosive is positive. numToBuild is multiplied directly
                        // by that value, so it acts as the fraction of the budget. The Neinzul or
                        // normal pick then shares what is left.
                        if (player.AITypeData.HostOnly_percentExplosive > 0)
                        {
                            if( LogTarget != null ) {
                                LogTarget.Append( "Normal wave, but AIType has HostOnly_percentExplosive of " ).Append( player.AITypeData.HostOnly_percentExplosive.ReadableString ).Append( "% so try to spend that % of the strength budget on types from the Explosive group" ).Append( Environment.NewLine );
                            }
                            FInt explosiveBudget = numToBuild * player.AITypeData.HostOnly_percentExplosive;
                            numToBuild -= Helper_PickUnitsForWave( player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, explosiveBudget, LogTarget, BuyCategory.ExplosiveI, BuyCategory.ExplosiveII, BuyCategory.ExplosiveIII, BuyCategory.ExplosiveIV, BuyCategory.ExplosiveIV );
                        }

                        if (player.AITypeData.GetsNeinzulYoungsterLogic)
                        {
                            if (LogTarget != null)
                            {
                                LogTarget.Append("Normal wave, but AIType has GetsNeinzulYoungsterLogic flag, so spend 100% of the strength budget on types from the Neinzul group").Append(Environment.NewLine);
                            }
                            FInt neinzulBudget = numToBuild; 
                            numToBuild -= Helper_PickUnitsForWave( player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, neinzulBudget, LogTarget, BuyCategory.NeinzulI, BuyCategory.NeinzulII, BuyCategory.NeinzulIII, BuyCategory.NeinzulIV, BuyCategory.NeinzulIV );
                            // numToBuild is zeroed so the normal leftover phase never runs for
                            // Neinzul youngster AIs, even if the Neinzul pick spent nothing.
                            numToBuild = Mat.Zero;
                        }
                        break;
                }

                if (numToBuild > Mat.Zero)
                { //if we have anything left
                    if (LogTarget != null)
                    {
                        LogTarget.Append("Some strength budget remaining from previous pick phases (if any), so spend what remains on types from the Normal group").Append(Environment.NewLine);
                    }
                    numToBuild -= Helper_PickUnitsForWave(player, AITechLevel, promotionRatio, IsSchizo, ToPlanet, objectsToBuild, buyCategories, numToBuild, LogTarget, BuyCategory.I, BuyCategory.II, BuyCategory.III, BuyCategory.IV, BuyCategory.IV);
                }
                if( LogTarget != null )
                {
                    LogTarget.Append( "= After picking fleet ships, FleetShipBudget is now " ).Append( numToBuild.ReadableString ).Append( Environment.NewLine );
                    LogTarget.Append( Environment.NewLine );
                }
            }
            #endregion

            #region Starships or Guardian Pick Phase
            //do run this even during WaveOverrideType.SalvageReprisal, as it may indeed send starships, if that is in its AI type
            if ( player.AIDifficulty >= 6 || wasUseOnlyGuardians_Or_UseOnlyStarshipsLogic) //can't have starships or guardians on easier difficulties
            {
                // The starship or guardian budget scales the original fleet budget. For example,
                // 40 with a multiplier of 0.5 gives 20, and a guardian-only or starship-only AI
                // adds the full 40 for 60, since its main phase was skipped. This phase runs at
                // difficulty 6 and up, and for those AI types at any difficulty, including during
                // a salvage reprisal.
                var StarshipBudget = originalFleetShipBudget * player.AITypeData.StarshipBudgetMultiplier;
                if (LogTarget != null)
                {
                    LogTarget.Append("player.AITypeData.StarshipBudgetMultiplier: ").Append(player.AITypeData.StarshipBudgetMultiplier.ReadableString).Append(Environment.NewLine);
                    LogTarget.Append("= StarshipBudget = originalFleetShipBudget * player.AITypeData.StarshipBudgetMultiplier = ").Append(StarshipBudget.ReadableString).Append(Environment.NewLine);
                }
                if ( wasUseOnlyGuardians_Or_UseOnlyStarshipsLogic )
                {
                    StarshipBudget += originalFleetShipBudget;
                    if (LogTarget != null)
                    {
                        LogTarget.Append("since AIType is either Vanguard or Starship Fanatic, StarshipBudget += originalFleetShipBudget = ").Append(StarshipBudget.ReadableString).Append(Environment.NewLine);
                    }
                }

                // Guardian-only AIs buy guardians. Every other AI reaching this phase, including
                // starship-only ones, buys starships, with the starship core category at tech 5.
                BuyCategory[] typesToUse;
                if (player.AITypeData.UsesOnlyGuardians) {
                    typesToUse = new BuyCategory[] {BuyCategory.MainCombatGuardiansI, BuyCategory.MainCombatGuardiansII, BuyCategory.MainCombatGuardiansIII, BuyCategory.MainCombatGuardiansIV, BuyCategory.MainCombatGuardiansV };
                }
                else {
                    typesToUse = new BuyCategory[] {BuyCategory.StarshipI, BuyCategory.StarshipII, BuyCategory.StarshipIII, BuyCategory.StarshipIV, BuyCategory.StarshipCore };
                }

                // Starships never get promotion, and the schizo flag is rolled per call: Next(0,
                // 100) <= 80 accepts 0 through 80, an 81 in 100 chance. Whatever is left of
                // StarshipBudget is only logged.
                StarshipBudget -= Helper_PickUnitsForWave( player, AITechLevel, Mat.Zero, (Configuration.NonSimRandom.Next(0, 100) <= 80), ToPlanet, objectsToBuild, buyCategories, StarshipBudget, LogTarget, typesToUse);
                if (LogTarget != null)
                {
                    LogTarget.Append("= After picking starships, StarshipBudget is now ").Append(StarshipBudget.ReadableString).Append(Environment.NewLine);
                    LogTarget.Append(Environment.NewLine);
                }
            }
            #endregion

            #region AI Type-Specific Pick Phases
            // AI-type special phases run only for plain waves. Each gets its own budget from
            // originalFleetShipBudget, so several flags on one AI type add up.
            if (UseOverrideBehavior == WaveOverrideType.None) //don't send everything the AI normally would with their wave type & modifiers
            {

                if( player.AITypeData.GetsExtraBomberStarships ) //For Mad Bomber, which actively wants this
                {
                    // FInt.FromParts(0, 100) is the 0.1 factor shown in the log, so a fleet budget
                    // of 40 gives a special budget of 4. The leftover special budget is only
                    // logged.
                    FInt specialBudget = originalFleetShipBudget * FInt.FromParts( 0, 100 );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("What bombs at midnight?  player.AITypeData has GetsExtraBomberStarships flag, so:").Append(Environment.NewLine);
                        LogTarget.Append("= SpecialBudget = originalFleetShipBudget * 0.1 = ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                    }
                    specialBudget -= Helper_PickUnitsForWave( player, AITechLevel, Mat.Zero, (Configuration.NonSimRandom.Next(0, 100) <= 80), ToPlanet, objectsToBuild, buyCategories, specialBudget, LogTarget, BuyCategory.AIMadBomberStarshipsI, BuyCategory.AIMadBomberStarshipsII, BuyCategory.AIMadBomberStarshipsIII, BuyCategory.AIMadBomberStarshipsIV, BuyCategory.AIMadBomberStarshipsV );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("= After picking AI-type-specific ships, SpecialBudget is now ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                        LogTarget.Append(Environment.NewLine);
                    }
                }

                if ( player.AITypeData.GetsExtraRaidStarships ) //For Extreme Raider, which actively wants this
                {
                    FInt specialBudget = originalFleetShipBudget * FInt.FromParts( 0, 100 );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("player.AITypeData has GetsExtraRaidStarships flag, so:").Append(Environment.NewLine);
                        LogTarget.Append("= SpecialBudget = originalFleetShipBudget * 0.1 = ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                    }
                    specialBudget -= Helper_PickUnitsForWave( player, AITechLevel, Mat.Zero, (Configuration.NonSimRandom.Next(0, 100) <= 80), ToPlanet, objectsToBuild, buyCategories, specialBudget, LogTarget,
                        BuyCategory.AIExtremeRaiderStarshipsI, BuyCategory.AIExtremeRaiderStarshipsII, BuyCategory.AIExtremeRaiderStarshipsIII, BuyCategory.AIExtremeRaiderStarshipsIV, BuyCategory.AIExtremeRaiderStarshipsV );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("= After picking AI-type-specific ships, SpecialBudget is now ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                        LogTarget.Append(Environment.NewLine);
                    }
                }

                if (player.AITypeData.GetsExperimentalistLogic)
                {
                    FInt specialBudget = originalFleetShipBudget * FInt.FromParts(0, 100);
                    if (LogTarget != null)
                    {
                        LogTarget.Append("player.AITypeData has GetsExperimentalistLogic flag, so:").Append(Environment.NewLine);
                        LogTarget.Append("= SpecialBudget = originalFleetShipBudget * 0.1 = ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                    }
                    // The experimental category is passed at every tech slot, so the same group is
                    // used at any tech level.
                    specialBudget -= Helper_PickUnitsForWave(player, AITechLevel, Mat.Zero, (Configuration.NonSimRandom.Next(0, 100) <= 80), ToPlanet, objectsToBuild, buyCategories, specialBudget, LogTarget,
                        BuyCategory.Experimental, BuyCategory.Experimental, BuyCategory.Experimental, BuyCategory.Experimental, BuyCategory.Experimental );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("= After picking AI-type-specific ships, SpecialBudget is now ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                        LogTarget.Append(Environment.NewLine);
                    }
                }

                // Player numbers 8 and 9 are paired with each other. Support corps ships join this
                // player's wave when the other player's AI type has support corps logic.
                Player otherTeamsAI = null; 
                if( player.Number == 8 )
                    otherTeamsAI = Game.Instance.players[ 9 ];
                else if( player.Number == 9 )
                    otherTeamsAI = Game.Instance.players[ 8 ];
                if ( otherTeamsAI != null && otherTeamsAI.AITypeData.GetsSupportCorpsLogic ) //For Support Corps, which actively wants this
                {
                    FInt specialBudget = originalFleetShipBudget * FInt.FromParts( 0, 100 );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("The OTHER AI player's AIType has GetsSupportCorpsLogic flag, so:").Append(Environment.NewLine);
                        LogTarget.Append("= SpecialBudget = originalFleetShipBudget * 0.1 = ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                    }
                    specialBudget -= Helper_PickUnitsForWave( player, AITechLevel, Mat.Zero, (Configuration.NonSimRandom.Next(0, 100) <= 80), ToPlanet, objectsToBuild, buyCategories, specialBudget, LogTarget, BuyCategory.SupportCorps, BuyCategory.SupportCorps, BuyCategory.SupportCorps, BuyCategory.SupportCorps, BuyCategory.SupportCorps );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("= After picking AI-type-specific ships, SpecialBudget is now ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                        LogTarget.Append(Environment.NewLine);
                    }
                }

                if (player.AITypeData.GetsSpireCapitalShipsInWaves) //for HostileSpire
                {
                    // Unlike Helper_PickUnitsForWave,
                    // Helper_PickUnitsForWavePreferringHighestAffordable returns the remaining
                    // budget rather than the amount used, so its result is assigned, not
                    // subtracted. The Spire types are listed lowest to highest because the helper
                    // walks from the end.
                    FInt specialBudget = originalFleetShipBudget * FInt.FromParts( 1, 000 );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("player.AITypeData has GetsSpireCapitalShipsInWaves flag, so:").Append(Environment.NewLine);
                        LogTarget.Append("= SpecialBudget = originalFleetShipBudget * 1.0 = ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                    }
                    specialBudget = Helper_PickUnitsForWavePreferringHighestAffordable( objectsToBuild, specialBudget, LogTarget,
                        ForegroundObjectType.SpireHeavyBeamFrigate, ForegroundObjectType.SpireDestroyer, ForegroundObjectType.SpireCruiser, ForegroundObjectType.SpireBattleship, ForegroundObjectType.SpireDreadnought );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("= After picking AI-type-specific ships, SpecialBudget is now ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                        LogTarget.Append(Environment.NewLine);
                    }
                }

                if (player.AITypeData.GetsChampionsInWaves) //for ZenithHohWatsits
                {
                    // The budget factor here is FInt.FromParts(1, 500), not the FromParts(1, 000)
                    // used for the Spire phase.
                    FInt specialBudget = originalFleetShipBudget * FInt.FromParts( 1, 500 );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("player.AITypeData has GetsChampionsInWaves flag, so:").Append(Environment.NewLine);
                        LogTarget.Append("= SpecialBudget = originalFleetShipBudget * 1.0 = ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                    }
                    ForegroundObjectType[] typesToUse;
                    // NextWithInclusiveUpperBound(1, 4) picks one of four hero families, and the
                    // default arm shares the Spire family with case 4. Each family is listed
                    // lowest to highest for the helper.
                    switch ( Configuration.NonSimRandom.NextWithInclusiveUpperBound( 1, 4 ) )
                    {
                        case 1: typesToUse = new ForegroundObjectType[] { ForegroundObjectType.AIFreeAgentBasicCommandShip, ForegroundObjectType.AIHeroHumanDestroyer, ForegroundObjectType.AIHeroHumanCruiser, ForegroundObjectType.AIHeroHumanBattleship }; break;
                        case 2: typesToUse = new ForegroundObjectType[] { ForegroundObjectType.AIHeroZenithFrigate, ForegroundObjectType.AIHeroZenithDestroyer, ForegroundObjectType.AIHeroZenithCruiser, ForegroundObjectType.AIHeroZenithBattleship }; break;
                        case 3: typesToUse = new ForegroundObjectType[] { ForegroundObjectType.AIHeroNeinzulFrigate, ForegroundObjectType.AIHeroNeinzulDestroyer, ForegroundObjectType.AIHeroNeinzulCruiser, ForegroundObjectType.AIHeroNeinzulBattleship }; break;
                        case 4://incase bad roll
                        default: typesToUse = new ForegroundObjectType[] { ForegroundObjectType.AIHeroSpireFrigate, ForegroundObjectType.AIHeroSpireDestroyer, ForegroundObjectType.AIHeroSpireCruiser, ForegroundObjectType.AIHeroSpireBattleship }; break;
                    }
                    specialBudget = Helper_PickUnitsForWavePreferringHighestAffordable( objectsToBuild, specialBudget, LogTarget, typesToUse );
                    if (LogTarget != null)
                    {
                        LogTarget.Append("= After picking AI-type-specific ships, SpecialBudget is now ").Append(specialBudget.ReadableString).Append(Environment.NewLine);
                        LogTarget.Append(Environment.NewLine);
                    }
                }
            }
            #endregion
            #endregion Wave (non-special) Main Pick Phase
        }

        // The wave records the two planet numbers, the emergence second, the player number and the
        // source text. Its unit list is set from objectsToBuild on the next line.
        InboundWave wave = new InboundWave(FromPlanet.PlanetNumber, ToPlanet.PlanetNumber, GameSecondToEmerge, player.Number, WaveSource);

        wave.Units = objectsToBuild;

        int typeCount = wave.Units.GetPairCount();


        var ShipTypeList = new System.Collections.Generic.List<ForegroundObjectType>();
        for ( int i = 0; i < typeCount; i++ )
        {
            ZenmevelSparseLookupPair<ForegroundObjectType,int> pair = wave.Units.GetPairByIndex(i);
            if ( ShipTypeList.Contains( pair.Key ) ) continue;

            ShipTypeList.Add( pair.Key );
        }

        //sort the types by strength, strongest first
        ShipTypeList.Sort((Left,Right)=>
            {
                return DatabaseContent.UnitTypes[(int)Right].Strength.CompareTo(DatabaseContent.UnitTypes[(int)Left].Strength);
            });

        int totalShipsAdded = 0; // Needs to be reset here or it will calc the total new cap for each pair, if this gets moved inside of the pair.key loop above
        // Units are counted across types in the lookup's pair order. The first
        // WaveFleetShipOverflow units go into TypesForDirectAdd and the rest into
        // TypesForCarrierAdd. With a cap of 100 and 60 of type A followed by 70 of type B, A gets
        // 60 direct, and B gets 40 direct and 30 carrier.
        for ( int i = 0; i < typeCount; i++ )
        {
            ZenmevelSparseLookupPair<ForegroundObjectType,int> pair = wave.Units.GetPairByIndex(i);
            for ( int j = 0; j < pair.Value; j++ )
            {
                if ( totalShipsAdded >= Game.Instance.Options.UnitCapScale.WaveFleetShipOverflow )
                {
                    wave.TypesForCarrierAdd[pair.Key]++;
                }
                else
                {
                    wave.TypesForDirectAdd[pair.Key]++;
                }
                totalShipsAdded++;
            }
        }

        if (LogTarget != null)
        {
            LogTarget.Append(Environment.NewLine).Append("== Wave total ships: ").AppendLine(wave.TotalShipsInWave.ToString());

            LogTarget.AppendLine("TypesForDirectAdd count by type: ");
            // The logged grand total sums each type's DatabaseContent Strength times its count
            // over both sets, rather than the GetCostForAIWave cost the budgets use.
            FInt globalPowerLevelOfWave = Mat.Zero;
            typeCount = wave.TypesForDirectAdd.GetPairCount();
            for (int i = 0; i < typeCount; i++)
            {
                ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = wave.TypesForDirectAdd.GetPairByIndex(i);
                LogTarget.Append(pair.Key.ToString()).Append(" : ").AppendLine(pair.Value.ToString());
                globalPowerLevelOfWave += DatabaseContent.UnitTypes[(int)pair.Key].Strength * pair.Value;
            }
            LogTarget.AppendLine("TypesForCarrierAdd count by type: ");
            typeCount = wave.TypesForCarrierAdd.GetPairCount();
            for (int i = 0; i < typeCount; i++)
            {
                ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = wave.TypesForCarrierAdd.GetPairByIndex(i);
                LogTarget.Append(pair.Key.ToString()).Append(" : ").AppendLine(pair.Value.ToString());
                globalPowerLevelOfWave += DatabaseContent.UnitTypes[(int)pair.Key].Strength * pair.Value;
            }
            LogTarget.Append("== For a grand-total Strength value of ").AppendLine(globalPowerLevelOfWave.ReadableString);
        }

        if (LogTarget != null)
        {
            // The whole log for this wave is written in one call after the wave is complete, so
            // the file holds each wave's lines together.
            Configuration.WriteToInfoFile("LogicLog_AIMechanic_Waves_MainThread.txt", LogTarget.ToString()); //writing logchunk only after creation of wave finished
        }

        // The wave reaches the game only through this command, built from its comma string. Unlike
        // TriggerCPA, nothing here adds it to a planet's or the game's inbound lists.
        GameCommand command = GameCommand.Create( GameCommandType.AddInboundWave, true ); //send to all clients
        command.Fill( wave.GetCommaString() );
        Game.Instance.RequestGameCommand( command );
    }
    /// <summary>
    /// Walks the type list from its last, highest entry down to its first and returns the budget
    /// left, which goes negative after a rounded-up final buy. Types costing more than the
    /// remaining budget are skipped, and every type but the first also has a 25% chance of being
    /// skipped, so the first entry is the catch-all. Example: with a budget of 100, costs of 10,
    /// 30, 60 and 150, and no random skips, 150 is skipped, 60 buys 1 leaving 40, 30 buys 1 leaving
    /// 10, and 10 buys 1 leaving 0.
    /// </summary>
    private static FInt Helper_PickUnitsForWavePreferringHighestAffordable( ZenmevelSparseLookup<ForegroundObjectType, int> objectsToBuild, FInt SpecialBudget, StringBuilder LogTarget,
        params ForegroundObjectType[] types )
    {
        for ( int i = types.Length - 1; i >= 0; i-- )
        {
            ForegroundObjectType objToPick = types[i];
            ForegroundUnitType unitType = DatabaseContent.UnitTypes[(int)objToPick];
            FInt strengthCostOfEachUnit = unitType.GetCostForAIWave();
            if ( strengthCostOfEachUnit > SpecialBudget && i > 0 ) { // as we only need to pick 1 unit to make this work - often a higher-level-tech unit - don't skip this time if it's the last option...
                if (LogTarget != null)
                {
                    LogTarget.Append("skipping").Append(objToPick.ToString()).Append(" because its strength cost (").Append(strengthCostOfEachUnit.ReadableString).Append(") is more than our total remaining SpecialBudget (").Append(SpecialBudget.ReadableString).Append(")").Append(Environment.NewLine);
                    LogTarget.Append(Environment.NewLine);
                }
                continue; //don't pick this unit if it's higher cost than our budget - unless it is the last option
            }
            if (i > 0 && Configuration.NonSimRandom.Next(0, 4) == 0 )
            {// 25% chance to skip a tech choice, IF this is not the lowest one left in the list
                if (LogTarget != null)
                {
                    LogTarget.Append("skipping").Append(objToPick.ToString()).Append(" because of taking the 25% chance of skipping each tier").Append(Environment.NewLine);
                    LogTarget.Append(Environment.NewLine);
                }
                continue;
            }

            // Buys whole units only, so a budget of 70 at a cost of 30 buys 2 and carries 10 down
            // to the next type.
            int unitsToPickInThisCat = (SpecialBudget / strengthCostOfEachUnit).IntValue;
            FInt unitsToPickInThisCatStrengthUsed = strengthCostOfEachUnit * unitsToPickInThisCat;
            // Worked case: a remaining 25 at a cost of 10 buys 2 for 20, which falls short, so a
            // third is added and the budget ends at -5. The last type thus spends the budget down
            // to zero or below.
            if ( i == 0 && unitsToPickInThisCatStrengthUsed < SpecialBudget ) { //if this is the very last group, call it to make sure it is an EXACT match; this way it can always divide into existence...
                unitsToPickInThisCat++;
                unitsToPickInThisCatStrengthUsed = strengthCostOfEachUnit * unitsToPickInThisCat;
            }
            SpecialBudget -= unitsToPickInThisCatStrengthUsed;
            objectsToBuild[objToPick] += unitsToPickInThisCat;
            if (LogTarget != null)
            {
                LogTarget.Append("** Picked ").Append(unitsToPickInThisCat).Append(" ").Append(objToPick.ToString()).Append(" @ ").Append(strengthCostOfEachUnit.ReadableString).Append(" each = ").Append(unitsToPickInThisCatStrengthUsed.ReadableString).Append(Environment.NewLine);
            }

            if ( SpecialBudget < Mat.Zero ) {
                break;
            }
        }
        return SpecialBudget;
    }
    /// <summary>
    /// Picks units for one category group and returns the strength spent. This usually exceeds
    /// StrengthToSpend, because each loop keeps buying while any budget is positive. The group is
    /// chosen by CatsByTech[AITechLevel - 1], so AITechLevel must be between 1 and
    /// CatsByTech.Length, and the next entry, if any, is the promotion group. An empty group, or
    /// one with no eligible types in the homogeneous branch, returns zero and adds nothing.
    /// </summary>
    private static FInt Helper_PickUnitsForWave( Player player, int AITechLevel, FInt PromotionRatio, bool IsSchizo, Planet ToPlanet, ZenmevelSparseLookup<ForegroundObjectType, int> objectsToBuild, Buy[] buyCategories, FInt StrengthToSpend, StringBuilder LogTarget,params BuyCategory[] CatsByTech )
    {
        System.Collections.Generic.List<ForegroundObjectType> typesToUse = buyCategories[ (int)CatsByTech[ AITechLevel - 1 ] ].SubTypes;
        if( LogTarget != null ) {
            LogTarget.Append( "* called PickUnitsForWave with: " );
            if( !( typesToUse.Count > 0 ) )
                LogTarget.Append( " (... an empty list, how cute)" ).Append( Environment.NewLine );
            else {
                for( int i = 0; i < typesToUse.Count; i++ ) {
                    if( i > 0 )
                        LogTarget.Append( ", " );
                    LogTarget.Append( typesToUse[ i ].ToString() );
                }
                LogTarget.Append( Environment.NewLine );
            }
        }
        if ( typesToUse.Count <= 0 ) // That shouldn't happen, but can if the buy categories were set up improperly... don't crash, at any rate
            return Mat.Zero; //should never happen, but if somehow it does

        FInt strengthUsed = Mat.Zero;
        ForegroundUnitType utype;
        // Schizo branch: every unit is a fresh random draw from the group, and the promotion share
        // goes to random draws from the next group.
        if (IsSchizo)
        {
            loggingStatic_Helper_PickUnitsForWave.Clear(); //to make logging easier to read
            FInt promotionBudget = Mat.Zero;
            System.Collections.Generic.List<ForegroundObjectType> typesToUse2 = null;
            // The promotion group is used only if a next category exists, the ratio is positive,
            // and the list is non-empty and not the same list as the main group (as happens with
            // the repeated IV entry at tech 4). Otherwise promotionBudget stays zero.
            if (CatsByTech.Length > AITechLevel)
            {
                if ( PromotionRatio > 0 )
                    typesToUse2 = buyCategories[ (int)CatsByTech[ AITechLevel ] ].SubTypes;
                if (typesToUse2 != null && typesToUse2.Count <= 0)
                    typesToUse2 = null;
                else if (typesToUse2 == typesToUse)
                    typesToUse2 = null;
                if (typesToUse2 != null)
                {
                    promotionBudget = StrengthToSpend * PromotionRatio;
                    StrengthToSpend -= promotionBudget;
                }
            }
            // A null unit type makes the loop draw again without spending. The main loop
            // overshoots, and the overshoot is taken from the promotion share. For example, a
            // budget of 100 at a ratio of 0.3 gives 30 for promotion and 70 for main; main units
            // at 25 take the 70 down through 45 and 20 to -5, so promotion has 25 left, and one
            // promotional unit at 40 ends it at -15, for a total of 115 used.
            while (StrengthToSpend > 0 )
            {
                utype = player.UnitTypes[(int)typesToUse[(Configuration.NonSimRandom.Next(0, typesToUse.Count))]]; 
                if ( utype == null )
                    continue;
                FInt individualUnitCost = utype.GetCostForAIWave();
                StrengthToSpend -= individualUnitCost;
                strengthUsed += individualUnitCost;
                objectsToBuild[utype.Immutable.Type]++;
                loggingStatic_Helper_PickUnitsForWave[utype.Immutable.Type]++;
            }
            // Without a promotion group, promotionBudget was zero, so adding the overshoot makes
            // it negative and the promotion loop below never runs.
            if (StrengthToSpend < 0)
            {
                promotionBudget += StrengthToSpend;
                StrengthToSpend = Mat.Zero;
            }
            while (promotionBudget > 0 )
            {
                ForegroundUnitType ptype = player.UnitTypes[(int)typesToUse2[(Configuration.NonSimRandom.Next(0, typesToUse2.Count))]];
                if ( ptype == null )
                    continue;
                FInt individualUnitCost = ptype.GetCostForAIWave();
                promotionBudget -= individualUnitCost;
                strengthUsed += individualUnitCost;
                objectsToBuild[ptype.Immutable.Type]++;
                loggingStatic_Helper_PickUnitsForWave[ptype.Immutable.Type]++;
            }

            if (LogTarget != null)
            {
                LogTarget.Append("** Picked ").Append(Environment.NewLine);
                for ( int i = 0; i < loggingStatic_Helper_PickUnitsForWave.GetPairCount(); i++ )
                {
                    var pair = loggingStatic_Helper_PickUnitsForWave.GetPairByIndex( i );
                    ForegroundUnitType unitType = player.UnitTypes[ (int)pair.Key ];
                    if ( unitType == null )
                        continue;
                    FInt strengthCostOfEachUnit = unitType.GetCostForAIWave();
                    LogTarget.Append(pair.Value).Append(" ").Append(unitType.Immutable.Type.ToString()).Append(" @ ").Append(strengthCostOfEachUnit.ReadableString).Append(" each = ").Append((pair.Value * strengthCostOfEachUnit).ReadableString).Append(Environment.NewLine);
                }
            }
        }
        else
        {
            #region Normal Wave Group
            // Homogeneous branch: the group is reduced to distinct unit types that the player has
            // and that are eligible for homogeneous waves. One of them is then picked at random to
            // take the whole main budget.
            System.Collections.Generic.List<ForegroundObjectType> performedTypesToUse = new System.Collections.Generic.List<ForegroundObjectType>();//fix for non-unique types in that group... 
            for ( int i = 0; i < typesToUse.Count; i++ ) {
                ForegroundUnitType unitType = player.UnitTypes[ (int)typesToUse[ i ] ] ;
                if ( unitType == null )
                    continue;
                if ( !unitType.Immutable.IsEligibleForHomogenousWave )
                    continue;
                if ( !performedTypesToUse.Contains( unitType.Immutable.Type ) )
                    performedTypesToUse.Add( unitType.Immutable.Type );
            }

            if ( !( performedTypesToUse.Count > 0 ) ) // That shouldn't happen, but can if the buy categories were set up improperly... don't crash, at any rate
                return Mat.Zero;

            ForegroundUnitType mainType = player.UnitTypes[(int)performedTypesToUse[(Configuration.NonSimRandom.Next(0, performedTypesToUse.Count))]];

            ForegroundUnitType promotionalType = null;
            // A promotional type exists only for triangle or bonus fleet ships of level 1 to 4. It
            // is the first of the player's unit types with the same ShipType and a level one
            // higher, so a level 2 ship promotes to the first level 3 ship of that ship type.
            if ( PromotionRatio > 0
                && mainType.Immutable.IsTriangleOrBonusFleetShip
                && mainType.Immutable.ShipLevel >= 1
                && mainType.Immutable.ShipLevel < 5 )
            {
                for ( int i = 0; i < player.UnitTypes.Length; i++ ) {
                    ForegroundUnitType otherUnitType = player.UnitTypes[ i ];
                    if ( otherUnitType == null )
                        continue;
                    if ( otherUnitType.Immutable.ShipType != mainType.Immutable.ShipType )
                        continue;
                    if ( otherUnitType.Immutable.ShipLevel != mainType.Immutable.ShipLevel + 1 )
                        continue;
                    promotionalType = otherUnitType;
                    break;
                }
            }

            // Same split and overshoot rule as the schizo branch: the promotional share is set
            // aside first, the main loop buys until its share is used up or exceeded, and the
            // overshoot is taken from the promotional share before it is spent.
            FInt promotionBudget = Mat.Zero;
            if ( promotionalType != null )
            {
                promotionBudget = StrengthToSpend * PromotionRatio;
                StrengthToSpend -= promotionBudget;
            }

            int numOfMain = 0;
            // The main loop buys while any budget is positive, so 70 at a cost of 25 each buys
            // three for 75 and leaves -5 to come off the promotional share.
            FInt strengthCostOfMain = mainType.GetCostForAIWave();
            while ( StrengthToSpend > 0 )
            {
                StrengthToSpend -= strengthCostOfMain;
                strengthUsed += strengthCostOfMain;
                objectsToBuild[ mainType.Immutable.Type ]++;
                numOfMain++;
            }
            if ( StrengthToSpend < 0 )
            {
                promotionBudget += StrengthToSpend;
                StrengthToSpend = Mat.Zero;
            }
            if( numOfMain > 0 ) {
                if( LogTarget != null ) {
                    LogTarget.Append( "** Picked " ).Append( numOfMain ).Append( " " ).Append( mainType.Immutable.Type.ToString() ).Append( " @ " ).Append( strengthCostOfMain.ReadableString ).Append( " each = " ).Append( ( numOfMain * strengthCostOfMain ).ReadableString ).Append( Environment.NewLine );
                }
            }
            if ( promotionalType != null )
            {
                int numOfPromotion = 0;
                FInt strengthCostOfEachPromotionalUnit = promotionalType.GetCostForAIWave();
                while ( promotionBudget > 0 )
                {
                    promotionBudget -= strengthCostOfEachPromotionalUnit;
                    strengthUsed += strengthCostOfEachPromotionalUnit;
                    objectsToBuild[ promotionalType.Immutable.Type ]++;
                    numOfPromotion++;
                }
                if ( numOfPromotion > 0 ) {
                    if( LogTarget != null ) {
                        LogTarget.Append( "** Picked " ).Append( numOfPromotion ).Append( " " ).Append( promotionalType.Immutable.Type.ToString() ).Append( " @ " ).Append( strengthCostOfEachPromotionalUnit.ReadableString ).Append( " each = " ).Append( ( numOfPromotion * strengthCostOfEachPromotionalUnit ).ReadableString ).Append( Environment.NewLine );
                    }
                }
            }
            #endregion
        }

        return strengthUsed;
    }


    /// <summary>
    /// Holds one slot per planet. FindDistancesFromPlanets fills it on every call and
    /// ReinitializeAtEndOfGame clears it. The planet count must stay within its 500 entries.
    /// </summary>
    static readonly Planet[] workingPlanetArray_FindDistancesFromPlanets = new Planet[ 500 ]; //we shouldn't ever have that many, this is just to avoid allocations


    /// <summary>
    /// Returns each enemy target planet with the planets a wave for it may emerge from. A target
    /// must not be on the AI's team, must be inhabited, must have enemy units in TeamUnits[1] and
    /// must not hold a warp jammer. On the initial call it must also belong to the lowest- or
    /// highest-scoring player when the AI type picks on one. The forced planet skips all these
    /// checks. An empty result on the initial call triggers one retry without the score filter.
    /// </summary>
    private static System.Collections.Generic.Dictionary<Planet, System.Collections.Generic.List<Planet>> FindValidEnemyPlanetEntryPoints(Player player, bool IsInitialCall, bool CanWarpAnywhere, int ForcedPlanetNumber)
    {

        System.Collections.Generic.Dictionary<Planet, System.Collections.Generic.List<Planet>> possibleEntryPoints = new System.Collections.Generic.Dictionary<Planet, System.Collections.Generic.List<Planet>>();
        // Nothing is collected when the AI type does not send waves, unless the campaign is a
        // defender one. In that case the initial call retries once and returns the empty map.
        if (Game.Instance.Options.Campaign.IsDefender || !player.AITypeData.DoesNotSendWaves)//No target for No Quarter
        {
            //Now figure out what enemy planets we want to send to
            for (int i = 0; i < Game.Instance.planets.Count; i++) {
                Planet planet = Game.Instance.planets[i];
                // WorkingInt is reset to -1, meaning unreachable, on every planet before the reach
                // values are seeded.
                planet.WorkingInt = -1;
            }
            // Reach seeds: a planet with a warp relay gets the AI tech level plus one, a planet
            // with a wave warp gate gets at least 1, and all others stay at -1.
            int minWarpRelayBasedReachLevel = player.AITechLevel + 1;
            for (int i = 0; i < Game.Instance.planets.Count; i++) {
                Planet planet = Game.Instance.planets[i];
                if (planet.FgWarpRelays.Count > 0)
                    planet.WorkingInt = minWarpRelayBasedReachLevel;
                else if ( planet.FgWarpGatesWave.Count > 0 && planet.WorkingInt < 1 )
                    planet.WorkingInt = 1;
            }
            // Each pass raises a planet to one less than its best neighbour, until nothing
            // changes. A relay planet at tech 2 gets 3, its neighbours 2, theirs 1 and the next
            // ring 0, while planets further out keep -1. Values only rise and are bounded by the
            // seeds, so the loop ends.
            bool anyChange = true;
            while( anyChange ) {
                anyChange = false;
                //these set the standard path targets - so that planets 1 away from a starting point have a 1, and planets 2 away have a 2, etc
                for( int i = 0; i < Game.Instance.planets.Count; i++ ) {
                    Planet planet = Game.Instance.planets[ i ];
                    for( int j = 0; j < planet.LinkedPlanets.Count; j++ ) {
                        Planet linked = planet.LinkedPlanets[ j ];
                        if( planet.WorkingInt < linked.WorkingInt - 1 ) {
                            planet.WorkingInt = linked.WorkingInt - 1;
                            anyChange = true;
                        }
                    }
                }
            }
            for( int i = 0; i < Game.Instance.planets.Count; i++ ) {
                Planet planet = Game.Instance.planets[ i ];

                if ( planet.PlanetNumber != ForcedPlanetNumber ) { //even if it is invalid in some other way, we should attack this, since it was forced
                    if ( Player.AreSameTeam( planet.ControllingPlayer, player.Number ) ) continue;
                    if( planet.ControllingPlayer < 0 ) continue; //skip uninhabited planets
                    PlanetUnitRollup enemyUnits = planet.TeamUnits[ 1 ];
                    if( enemyUnits.EnemyUnits.Count == 0 ) continue; //skip planets where the AI has already won - as otherwise they will send wave after wave at them erroneously.
                    if ( planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Immutable.IsWarpJammer ) continue; //skip warp jammers
                    if( IsInitialCall ) {
                        if ( player.AITypeData.PicksOnLowestScorePlayer ) {
                            if ( planet.ControllingPlayer != Game.Instance.HostOnly_PlayerNumberWithLowestScore )
                                continue; //spite AIs are angrier at the guy that is punching above their weight class; skip all planets that aren't owned by them
                        }
                        else {
                            if( player.AITypeData.PicksOnHighestScorePlayer ) {
                                if ( planet.ControllingPlayer != Game.Instance.HostOnly_PlayerNumberWithHighestScore )
                                    continue;
                            }
                        }
                    }
                }
                // A target is its own entry when it has a wave warp gate, the AI type has warp
                // jumper logic, or the wave can warp anywhere.
                if ( planet.FgWarpGatesWave.Count > 0
                    || player.AITypeData.GetsWarpJumperLogic
                    || CanWarpAnywhere ) //bypass for high difficulty, stuff with warpjumper logic, etc
                {
                    if( !possibleEntryPoints.ContainsKey( planet ) )
                        possibleEntryPoints[ planet ] = new System.Collections.Generic.List<Planet>();
                    possibleEntryPoints[ planet ].Add( planet );
                }

                // Each linked planet on the AI's team becomes an entry for the target, provided it
                // has a wave warp gate or one of the same bypasses applies.
                for( int j = 0; j < planet.LinkedPlanets.Count; j++ ) {
                    Planet linked = planet.LinkedPlanets[ j ]; //linked it friendly
                    if ( !Player.AreSameTeam( linked.ControllingPlayer, player.Number ) )
                        continue;
                    PlanetUnitRollup friendlyUnits = linked.TeamUnits[ 1 ];
                    if ( linked.FgWarpGatesWave.Count == 0
                        && !player.AITypeData.GetsWarpJumperLogic
                        && !CanWarpAnywhere )
                        continue;
                    if( !possibleEntryPoints.ContainsKey( planet ) )
                        possibleEntryPoints[ planet ] = new System.Collections.Generic.List<Planet>();
                    possibleEntryPoints[ planet ].Add( linked );
                }

                // A target reached by the warp relay spread (WorkingInt of 0 or more) becomes its
                // own entry only if nothing above added it. The forced planet is added the same
                // way, so it is in the map whenever planets are collected at all.
                if ( planet.WorkingInt >= 0
                    //make sure we don't already cover it
                    && !possibleEntryPoints.ContainsKey( planet ) )
                {
                    possibleEntryPoints[ planet ] = new System.Collections.Generic.List<Planet>();
                    possibleEntryPoints[ planet ].Add( planet );
                }
                if ( planet.PlanetNumber == ForcedPlanetNumber
                    //make sure we don't already cover it
                    && !possibleEntryPoints.ContainsKey( planet ) )
                {
                    possibleEntryPoints[ planet ] = new System.Collections.Generic.List<Planet>();
                    possibleEntryPoints[ planet ].Add( planet );
                }
            }
        }
        // The retry passes IsInitialCall as false, so the recursion goes at most one level deep.
        if ( possibleEntryPoints.Count == 0 && IsInitialCall )
            return FindValidEnemyPlanetEntryPoints( player, false, CanWarpAnywhere, ForcedPlanetNumber ); //try it again, once again, with feeling
        else
            return possibleEntryPoints;
    }
    /// <summary>
    /// Fallback search: returns the warp-capable planets nearest to any planet whose controlling
    /// player number is below 8, which includes uninhabited planets. Planets with a warp jammer are
    /// left out of both lists.
    /// </summary>
    private static System.Collections.Generic.List<Planet> FindValidNearbyEnemyPlanetEntryPoints(Player player, bool CanWarpAnywhere)
    {
        System.Collections.Generic.List<Planet> possibleEntryPoints = new System.Collections.Generic.List<Planet>();
        if ( Game.Instance.Options.Campaign.IsDefender || !player.AITypeData.DoesNotSendWaves )//No target for No Quarter
        {
            //Now figure out what enemy planets we want to send to
            System.Collections.Generic.List<Planet> warpPlanets = new System.Collections.Generic.List<Planet>();
            System.Collections.Generic.List<Planet> targetPlanets = new System.Collections.Generic.List<Planet>();
            PlanetUnitRollup enemyUnits;
            for( int i = 0; i < Game.Instance.planets.Count; i++ ) {

                Planet planet = Game.Instance.planets[i];
                enemyUnits = planet.TeamUnits[1];
                if ( planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Immutable.IsWarpJammer ) continue; //skip warp jammers

                if ( planet.FgWarpGatesWave.Count > 0
                    || player.AITypeData.GetsWarpJumperLogic
                    || CanWarpAnywhere ) //bypass for high difficulty, stuff with warpjumper logic, etc
                {
                    warpPlanets.Add( planet );
                }
                if ( planet.ControllingPlayer < 8 ) //We include & attack uninhabited planets as opportunities, NOT Inversus planets
                    targetPlanets.Add( planet );
            }

            if( warpPlanets.Count > 0 ) {
                // Distances come from a breadth-first search started from all targets at once,
                // with player planets allowed. Each warp planet's WorkingDistanceFromTargetPlanet
                // is then its hop count to the nearest target, or 0 for a target itself.
                FindDistancesFromPlanets( true, targetPlanets.ToArray() ); // check the whole map - this should take less than 100ms even on the biggest maps...

                    Configuration.Randomize(warpPlanets, Configuration.NonSimRandom);
                    // sort by in the order we want...
                warpPlanets.Sort( ( r1, r2 ) => {
                    return r1.WorkingDistanceFromTargetPlanet.CompareTo( r2.WorkingDistanceFromTargetPlanet );
                } );
                int distanceOfClosestPlanet = warpPlanets[ 0 ].WorkingDistanceFromTargetPlanet; 
                Planet planet = null;
                // Takes every planet tied with the closest, then keeps taking farther ones until
                // more than five are held. Distances 0, 0, 1, 1, 2, 2, 2, 3 give six entries: the
                // loop breaks at the seventh, a distance-2 planet, once six are held.
                for ( int i = 0; i < warpPlanets.Count; i++ ) {
                    planet = warpPlanets[ i ];
                    int distance = planet.WorkingDistanceFromTargetPlanet;
                    if ( distance > distanceOfClosestPlanet && possibleEntryPoints.Count > 5 ) { //if we have 5 spots to be in by this point, give up on the rest and only have equal or closer
                        break;
                    }
                    possibleEntryPoints.Add( planet );
                }
            }
        }
        return possibleEntryPoints;
    }

    /// <summary>
    /// Convenience overload with no hostility exceptions and no strength threshold.
    /// </summary>
    private static void FindDistancesFromPlanets( bool AllowPlayerPlanets, params Planet[] StartingPlanets )
    {
        FindDistancesFromPlanets(AllowPlayerPlanets, Mat.Zero, null, false, StartingPlanets);
    }
    /// <summary>
    /// Breadth-first distance fill from StartingPlanets into WorkingDistanceFromTargetPlanet.
    /// Starting planets get 0; each round then gives the unmarked neighbours of the previous ring
    /// the round number, and the search ends when a round marks nothing. Unreached planets keep -1.
    /// With A as the start, A linked to B and B linked to C, B gets 1 and C gets 2.
    /// </summary>
    private static void FindDistancesFromPlanets( bool AllowPlayerPlanets, FInt IgnoreHostilityOfPlanetsWithStrengthLessThan, Planet IgnoreHostilityOfThisPlanet, bool IgnoreHostilityOfStartingPlanets, params Planet[] StartingPlanets )
    {
        //first we empty out the working array
        int count = 0;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            Planet planet = Game.Instance.planets[ i ];
            // A null planet aborts the search after logging, with only the planets before it
            // reset.
            if ( planet == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "WaveLogic.FindDistancesFromPlanets:ParanoiaAssert21" );
                return;
            }
            workingPlanetArray_FindDistancesFromPlanets[ count++ ] = planet;
            planet.WorkingDistanceFromTargetPlanet = -1;
        }
        // Without any non-null starting planet, every distance stays at -1.
        if ( StartingPlanets == null || StartingPlanets.Length == 0 )
            return;
        bool foundAny = false;
        //first we set up the starting points
        for ( int i = 0; i < StartingPlanets.Length; i++ )
        {
            if ( StartingPlanets[ i ] != null )
            {
                StartingPlanets[ i ].WorkingDistanceFromTargetPlanet = 0;
                foundAny = true;
            }
        }
        if ( !foundAny )
            return; //no need to do this if everything's invalid

        int counter = 0;
        //now we do a breadth-first search out until we don't find any; each time we go out 1 more, we go to the next planets; this means that we will
        //be able to tell them that they are CounterAttackDestinationDistance places away.  Any that don't have that, can't have an attack leg
        int currentLevel = 1;
        Planet workingPlanet = null;
        // currentLevel counts the planets marked in a round, and the loop ends when it is zero.
        // counter is the distance being assigned, and counter - 1 is the ring being expanded.
        while ( currentLevel > 0 )
        {
            counter++;
            int previousLevel = counter - 1;
            currentLevel = 0;
            for (int i = 0; i < count; i++)
            {
                workingPlanet = workingPlanetArray_FindDistancesFromPlanets[ i ];
                if ( workingPlanet.WorkingDistanceFromTargetPlanet != previousLevel )
                    continue;
                // Obstacle planets receive a distance but do not pass it on, so nothing is reached
                // through them.
                if ( workingPlanet.IsObstacle )
                    continue;
                for ( int j = 0; j < workingPlanet.LinkedPlanets.Count; j++ )
                {
                    Planet linkedPlanet = workingPlanet.LinkedPlanets[ j ];
                    if ( linkedPlanet.WorkingDistanceFromTargetPlanet >= 0 ) //skip those that already have a distance assigned... we can't overbid this thing
                        continue;
                    // When player planets are not allowed, planets controlled by players 0 to 7
                    // are not entered unless an exception applies: a starting planet, the single
                    // named planet, or, with a positive threshold, a planet whose
                    // LastHumanMilitaryStrengthSim is below that threshold.
                    if( !AllowPlayerPlanets ) {
                        if ( linkedPlanet.ControllingPlayer >= 0 && linkedPlanet.ControllingPlayer < 8 ) //don't go into player or other AI planets - as those will get run into by defenders
                        {
                            bool ignoredByException = false;
                            if ( IgnoreHostilityOfStartingPlanets )
                            {
                                for ( int k = 0; k < StartingPlanets.Length; k++ )
                                    if ( StartingPlanets[ k ] == linkedPlanet )
                                    {
                                        ignoredByException = true;
                                        break;
                                    }
                            }
                            if ( !ignoredByException && IgnoreHostilityOfThisPlanet == linkedPlanet )
                                ignoredByException = true;
                            if (!ignoredByException && IgnoreHostilityOfPlanetsWithStrengthLessThan > 0)
                            {
                                PlanetUnitRollup linkedPlanetEnemyUnits = linkedPlanet.TeamUnits[1];
                                if (linkedPlanetEnemyUnits != null && linkedPlanet.LastHumanMilitaryStrengthSim < IgnoreHostilityOfPlanetsWithStrengthLessThan)
                                    ignoredByException = true;
                            }
                            if ( !ignoredByException )
                                continue;
                        }
                    }
                    linkedPlanet.WorkingDistanceFromTargetPlanet = counter;
                    currentLevel++;
                }
            }
        }
    }
    /// <summary>
    /// Picks a counter-wave destination within DepthAllowed of the planets a wave can enter
    /// through: non-obstacle, non-offroad planets with a wave warp gate, or all such planets for
    /// warp jumper AIs. After MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim runs on those
    /// entry points, the code reads each planet's DistanceFromOtherPlanet. All random draws here
    /// use Game.Instance.GameRandomSim, not the NonSimRandom used by the wave code.
    /// </summary>
    public static Planet GetTargetPlanetForCounterWave( Player player, int DepthAllowed )
    {
        System.Collections.Generic.List<Planet> possibleEntryPoints = new System.Collections.Generic.List<Planet>();
        Planet p = null;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ ) {
            p = Game.Instance.planets[ i ];
            if ( p.IsObstacle || p.IsOffroad ) continue;
            if( !player.AITypeData.GetsWarpJumperLogic
                && !( p.FgWarpGatesWave.Count > 0 ) )
                continue;
            possibleEntryPoints.Add( p );
        }

        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim( player.Number, false, true, false, possibleEntryPoints.ToArray() );


        int turnDepthAllowed = DepthAllowed;
        //Now figure out what enemy planets we want to send to
        Planet planetToGoTo = null;
        System.Collections.Generic.List<Planet> targetPlanets = new System.Collections.Generic.List<Planet>();
        System.Collections.Generic.List<Planet> validTargetPlanets = new System.Collections.Generic.List<Planet>();

        Planet homePlanet = null;
        int maxDistance = 0;
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            p = Game.Instance.planets[ i ];
            if ( p.IsObstacle || p.IsOffroad ) continue;
            // Candidates are enemy-held, inhabited planets within the allowed depth whose command
            // station is not a warp jammer.
            if (p.DistanceFromOtherPlanet <= turnDepthAllowed &&
                p.OrbitalCommandStation != null &&
                p.ControllingPlayer >= 0 && //don't go to uninhabited ones; they are usually military outposts
                !Player.AreSameTeam(p.ControllingPlayer, player.Number) &&
                 !p.OrbitalCommandStation.UnitData.Immutable.IsWarpJammer //don't go into stuff with warp jammers - they are too good at beating people back
                )
            {
                targetPlanets.Add(p);
                // validTargetPlanets keeps only the farthest candidates, so distances of 1, 3, 2
                // and 3 leave the two planets at 3. homePlanet ends up as the last candidate with
                // a home command station.
                if (p.DistanceFromOtherPlanet > maxDistance)
                {
                    maxDistance = p.DistanceFromOtherPlanet;
                    validTargetPlanets.Clear();
                }
                if( p.DistanceFromOtherPlanet == maxDistance )
                {
                    validTargetPlanets.Add(p);
                }

                if (p.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
                {
                    homePlanet = p;
                }
            }
        }

        // NextWithInclusiveUpperBound(0, 2) < 2 accepts 0 and 1 out of 0 to 2, a two in three
        // chance. The farthest-planet choice then accepts 0 to 2 out of 0 to 3, a three in four
        // chance.
        if (homePlanet != null && Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(0, 2) < 2)// 2 in 3 chance of targeting the homeworld - to avoid pure predictability
            planetToGoTo = homePlanet;
        else if (validTargetPlanets.Count > 0 && Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(0, 3) < 3)// 3 in 4 chance of targeting the most-advanced planet - to avoid pure predictability
            planetToGoTo = validTargetPlanets[Game.Instance.GameRandomSim.Next(0, validTargetPlanets.Count)];
        else if (targetPlanets.Count > 0)//otherwise random
            planetToGoTo = targetPlanets[Game.Instance.GameRandomSim.Next(0, targetPlanets.Count)];
        else //After looking for everything, we give up
        {
            // With no candidate at all, random planets are drawn until one is neither offroad nor
            // an obstacle.
            while (planetToGoTo == null || planetToGoTo.IsOffroad || planetToGoTo.IsObstacle)
                planetToGoTo = Game.Instance.planets[Game.Instance.GameRandomSim.Next(0, Game.Instance.planets.Count)];
        }
        return planetToGoTo;
    }
    /// <summary>
    /// Queues a cross-planet attack wave that starts and ends at the same planet. An origin of -1
    /// becomes the first non-obstacle, non-offroad planet.
    /// </summary>
    public static void TriggerCPA(Player playerForCPA, int originPlanetNumber, int targetTime, String sourceName, bool IsUnannounced, bool ShouldLaunchEverything)
    {
        if ( originPlanetNumber == -1 )
        {
            Planet planet = null;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                planet = Game.Instance.planets[ i ];
                if ( planet.IsObstacle || planet.IsOffroad ) continue;
                originPlanetNumber = planet.PlanetNumber;
                break;
            }
        }
        int numberOfShipsForCPA = playerForCPA.ComputeNumberOfShipsForCPA();

        //Make wave to hit
        InboundWave wave = new InboundWave(originPlanetNumber, originPlanetNumber, targetTime, playerForCPA.Number, sourceName);

        // ShouldLaunchEverything sets the ship count to 10,000,000 and marks the wave as final;
        // otherwise the player's computed CPA ship count is used.
        wave.OverrideNumberOfShipsForCPA = ShouldLaunchEverything ? (FInt)10000000 : (FInt)numberOfShipsForCPA;
        wave.IsCrossPlanetAttack = true;
        wave.IsFinalCPA = ShouldLaunchEverything;

        // The wave is added straight to its target planet's and the game's inbound lists, with no
        // game command of the kind CreateWaveToPlanet issues.
        wave.ToPlanet.InboundWaves.Add(wave);
        Game.Instance.InboundWaves.Add(wave);

        // AI mod 7 suppresses the incoming-wave sound.
        if (!Game.Instance.Options.AIMods[7])
            Game.Instance.PlaySoundIfNotPlaying("IncomingWaveAdded", SoundType.Interface);
    }
}
