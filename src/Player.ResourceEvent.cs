/*
 * Runs one resource tick for a single player, split by player type. Human and closed players
 * collect metal from powered harvesters and from salvage on planets they control. They also
 * recharge the shadow capacitor, gather knowledge, fire ready hackers and refresh UI counters. AI
 * players advance waves, reinforcements, minor-faction spawns, the bonus-ship switcheroo,
 * champions, skirmish spawns and counter-hacking responses, and ask for spawns through game
 * commands that only the host requests; random draws come from Game.Instance.GameRandomSim on
 * every process. Every present player then records stored metal, stats snapshots, achievements and
 * respawns in a shared tail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Color = UnityEngine.Color32;
using UnityEngine;

public partial class Player
{

    /// <summary>
    /// Runs once per resource event for this player. The human-and-closed branch settles income,
    /// knowledge and hacks, and the AI branch runs its spawning schedules. A shared tail then runs
    /// for both. Several schedules below test GameSecond with a modulo, so their timing is counted
    /// in game seconds.
    /// </summary>
    public void DoResourceEvent()
    {
        // Set before the presence check, so even a player that is not in the game is marked as
        // having had its event.
        this.HasHadResourceEvent = true;

        // Returning here also skips all of the tail work at the end: the stored metal snapshot,
        // stats, achievements and respawns.
        if ( !this.GetIsHumanOrAIPlayerInTheGame() )
            return; //do nothing for nonpresent players

        // Closed players take the same economy path as humans, so their harvesters, salvage,
        // knowledge producers and hackers are processed too.
        if ( this.Type == PlayerType.Player || this.Type == PlayerType.Closed )
        {
            // Each event for a closed player clears the global constructor pause again, not just
            // the first one.
            if ( this.Type == PlayerType.Closed )
                GalaxySettings.PauseAllConstructors = false;

            // Beyond that gate, each grant is keyed on lifetime gathering stats rather than stored
            // amounts. A grant is added only while nothing of that resource has been gathered, so
            // an empty store after some gathering gets nothing.
            if(this.GetShouldGetInitialResourceAllocation())
            {
                if ( this.Stats.MetalGatheredTotal <= 0 )
                    this.StoredMetal += (FInt)400000; //write direct so it's not counted as "produced"
                // The else pairs with the defender test, not with the gathered test. Defender
                // campaigns get 30000 and others 10000, and both only when no knowledge has been
                // gathered yet.
                if ( this.Stats.KnowledgeGathered <= 0 )
                    if ( Game.Instance.Options.Campaign.IsDefender )
                        this.StoredKnowledge += 30000;
                    else
                        this.StoredKnowledge += 10000;
            }
            // Reset before the harvester pass and the salvage pass, which both add to it. The
            // total then feeds StoredMetal and the best-rate stat below.
            this.MetalInPerEvent = Mat.Zero;

            //sort in descending order
            int totalMetalProdFromHumanHarvesters = 0;
            // Ties on production fall back to the higher object number first. This gives a fixed
            // order that does not depend on how the list was filled.
            this.HumanMetalProducers.Sort( delegate ( ForegroundObject s1, ForegroundObject s2 )
            {
                int prodCompare = s2.UnitData.FinalMetalProduction.CompareTo( s1.UnitData.FinalMetalProduction );
                if ( prodCompare == 0 )
                    prodCompare = s2.FGObjectNumber.CompareTo( s1.FGObjectNumber );
                return prodCompare;
            } );
            // Counts only producers with zero or positive output that passed every check; drains
            // are not counted.
            int numberOfMetalHarvesters = 0;
            for ( int i = 0; i < HumanMetalProducers.Count; i++ )
            {
                ForegroundObject fgo = HumanMetalProducers[i];
                // Units skipped here keep whatever LastMetalProduced they had. The two cases below
                // set it to zero instead.
                if ( fgo.IsSelfBuilding || fgo.Health <= 0 || fgo.ToBeRemoved )
                    continue; //cannot use it!
                // Disabled or unsupplied producers report 0 so the UI and stats treat them as idle
                // this tick.
                if(!fgo.IsBuyQueueEnabled || !fgo.HasSupply)
                {
                    fgo.LastMetalProduced = 0;
                    continue;
                }

                // Power comes from the planet's command station. It must exist, be finished and
                // belong to this player's team; if any of these fails, output is zero.
                if ( fgo.CurrentPlanet == null ||
                    fgo.CurrentPlanet.OrbitalCommandStation == null ||
                    fgo.CurrentPlanet.OrbitalCommandStation.IsSelfBuilding ||
                    !AreSameTeam( this.Number, fgo.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Number ) )
                {
                    fgo.LastMetalProduced = 0;
                    continue; //cannot benefit the player while unpowered
                }
                // The value is used as-is: positive output goes to income, and negative output is
                // handled as upkeep.
                int maxProduction = fgo.GetEffectiveMetalProduction();

                // A negative value is a drain. Subtracting it makes CurrentActualMetalOutPerEvent
                // and the drain total each grow by its size; for example, -50 adds 50 to both, and
                // that 50 is later taken from StoredMetal.
                if(maxProduction < 0)
                {
                    this.CurrentActualMetalOutPerEvent -= maxProduction;
                    fgo.LastMetalProduced = maxProduction;
                    totalMetalProdFromHumanHarvesters -= maxProduction;
                    continue;
                }

                numberOfMetalHarvesters++;

                fgo.LastMetalProduced = maxProduction;
                // Income example: producers of 300 and 200 plus a -50 drain give MetalInPerEvent
                // 500 and a drain total of 50. StoredMetal then rises by 450 before salvage is
                // added.
                MetalInPerEvent += maxProduction;
            }

            //now, check if we have any resources left over for this player
            int effectiveResourceCap = this.GetEffectiveResourceCap() * 2;
            // Salvage is drained only from planets this player controls. Each pile is first
            // clamped to twice the effective resource cap, then loses one slice per event.
            Planet onePlanet = null; ;
            for(int i = 0; i < Game.Instance.planets.Count; i++)
            {
                onePlanet = Game.Instance.planets[i];
                if ( onePlanet.ControllingPlayer != this.Number )
                    continue;
                {
                    if(onePlanet.AvailableSalvage > 0)
                    {
                        // Salvage above the cap is discarded for good before the slice is worked
                        // out.
                        if ( onePlanet.AvailableSalvage > effectiveResourceCap )
                            onePlanet.AvailableSalvage =  effectiveResourceCap; //cap it

                        FInt salvageRate = onePlanet.GetHumanSalvageRate();

                        // The slice is a percentage of what remains, raised to at least 100 and
                        // capped at what remains. A pile shrinks toward zero and a small pile ends
                        // in one event; for example, 70 left gives 100, which is clamped back to
                        // 70.
                        int salvage = ( onePlanet.AvailableSalvage * Configuration.SalvagePercentPerSecond ).IntValue;
                        if ( salvage < 100 )
                            salvage = 100;
                        if ( salvage > onePlanet.AvailableSalvage )
                            salvage = onePlanet.AvailableSalvage;

                        // Only the harvested share becomes metal. For example, a slice of 100 at a
                        // salvage rate of 0.6 yields 60 metal and leaves 40 behind.
                        int resourcesToHarvest = ( salvage * salvageRate ).IntValue; //based on the player harvesting
                        int resourcesToLeaveBehind = salvage - resourcesToHarvest;
                        MetalInPerEvent += resourcesToHarvest;
                        // The planet loses the whole slice, harvested and left-behind together. A
                        // lower salvage rate therefore wastes salvage rather than keeping it on
                        // the planet.
                        onePlanet.AvailableSalvage -= resourcesToHarvest + resourcesToLeaveBehind;
                    }
                }
            }

            // Drains are subtracted once, after all harvester and salvage income is summed, so
            // stored metal falls when drains exceed income.
            this.StoredMetal += this.MetalInPerEvent - totalMetalProdFromHumanHarvesters;
            // Drains and unpowered, disabled or unsupplied producers are not part of this count.
            this.LastMetalHarvesterCount = numberOfMetalHarvesters;

            // Recharge is added first and then clamped, so after this step storage is at most the
            // maximum.
            this.StoredShadowCapacitor += this.GetEffectiveShadowCapacitorRechargeRate();
            if ( this.StoredShadowCapacitor > this.GetMaxStoredShadowCapacitor() )
                this.StoredShadowCapacitor = this.GetMaxStoredShadowCapacitor();

            //done for now
            this.LastKnowledgePerEvent = 0;
            // Both knowledge counters are zeroed for each event, and the loop below rebuilds
            // LastExhaustedKnowledge.
            this.LastExhaustedKnowledge = 0;
            foreach ( ForegroundObject fgo in this.HumanKnowledgeProducers )
            {
                // Units off a planet or outside a rollup are ignored entirely; they are not even
                // counted as exhausted.
                if ( fgo.CurrentPlanet == null || fgo.CurrentRollup == null )
                    continue;
                int planetNumber = fgo.CurrentPlanet.PlanetNumber;
                // Compares this player's KnowledgeFromPlanets entry for the planet, indexed by
                // planet number, with this unit's effective gather limit.
                bool isExhausted = this.KnowledgeFromPlanets[planetNumber] >= fgo.GetEffectiveMaxKnowledgeCanGather();
                // A raid means the planet's command station belongs to another team than the
                // unit's owner. Planets without a station never count as raids.
                bool isEnemyPlanetRaid = fgo.CurrentPlanet.OrbitalCommandStation != null
                        && !AreSameTeam( fgo.UnitData.PlayerNumber, fgo.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber );
                // Only knowledge hacker units get past a raid. Because of the order of checks,
                // another unit on a raided planet is not counted as exhausted either.
                if ( isEnemyPlanetRaid && fgo.UnitData.Immutable.HackerType != HackerType.KnowledgeHacker )
                    continue; // human void ruiners can not generally raid planets unless hidden

                if ( fgo.IsSelfBuilding )
                    continue; //cannot use it!

                // Units still recharging neither gather nor count as exhausted.
                if(fgo.AbilityRechargeSeconds > 0)
                    continue;  //haven't recharged yet!

                if(isExhausted)
                {
                    // Exhausted gatherers are only counted, except units under spire archive
                    // rules, which are destroyed once their planet is exhausted.
                    this.LastExhaustedKnowledge++;
                    if(fgo.UnitData.Immutable.UsesSpireArchiveKnowledgeProductionRules )
                        fgo.Die( DeathCause.ExhaustedSpireArchive );
                }
                else
                {
                    int actualAmountGathered;
                    // Spire archive rules credit a fixed 5 to each non-AI player for this planet,
                    // each limited by this unit's own gather limit. actualAmountGathered keeps
                    // only the value returned for the last such player in the array.
                    if(fgo.UnitData.Immutable.UsesSpireArchiveKnowledgeProductionRules )
                    {
                        actualAmountGathered = 0;
                        for ( int i = 0; i < Game.Instance.players.Length; i++ )
                        {
                            Player aPlayer = Game.Instance.players[i];
                            if ( aPlayer.Type == PlayerType.AI )
                                continue;
                            actualAmountGathered = aPlayer.AddKnowledgeForEvent( 5, planetNumber, fgo.GetEffectiveMaxKnowledgeCanGather() );
                        }
                    }
                    else
                    {
                        // Normal gatherers credit only this player, with the unit's effective
                        // knowledge production.
                        actualAmountGathered = this.AddKnowledgeForEvent( 
                            fgo.UnitData.EffectiveKnowledgeProduction, planetNumber, fgo.GetEffectiveMaxKnowledgeCanGather() );
                    }
                    // Hacking logic records the amount returned by AddKnowledgeForEvent, not the
                    // amount that was requested.
                    if ( isEnemyPlanetRaid )
                        HackingLogic.Instance.RecordKnowledgeRaided( actualAmountGathered );
                }
            }

            //now do "ignore queue" hackers, like the territory scramblers
            foreach(ForegroundObject fgo in HumanHackers)
            {
                //a disabled or still-building hacker, or one that has only just appeared, gets its recharge reset
                if ( ( !fgo.IsBuyQueueEnabled || fgo.IsSelfBuilding )
                    || ( fgo.ExistedSinceGameSecond >= Game.Instance.GameSecond - 1 && fgo.AbilityRechargeSeconds == 0 ) )
                {
                    // The counter is set to the unit's movement recharge value, so unless that
                    // value is zero the test below skips this unit. A new, disabled or
                    // still-building hacker therefore cannot fire on this tick.
                    fgo.AbilityRechargeSeconds = fgo.UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo;
                }
                if ( fgo.AbilityRechargeSeconds > (FInt)0 )
                    continue;  //haven't recharged yet!

                if ( fgo.CurrentPlanet == null )
                    continue;
                if ( fgo.CurrentPlanet.OrbitalCommandStation == null )
                    continue;
                // Hackers act only on planets whose command station is held by an AI-type player.
                // The hack itself is left to TryDoHack on the unit's hacker type.
                if ( fgo.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                    continue;
                fgo.UnitData.Immutable.HackerType.TryDoHack( fgo.CurrentPlanet, fgo, this );
            }

            // Best rates compare this event's totals, salvage included, with the stored records;
            // the metal record keeps the IntValue of the total.
            if ( this.MetalInPerEvent > this.Stats.BestMetalRate )
                this.Stats.BestMetalRate = this.MetalInPerEvent.IntValue;
            if ( this.LastKnowledgePerEvent > this.Stats.BestKnowledgeRate )
                this.Stats.BestKnowledgeRate = this.LastKnowledgePerEvent;


            //compute unused metal spots for the UI
            this.LastUnusedMetal = 0;
            // Each controlled planet adds its energy capsules minus its metal harvesters when that
            // is positive. For example, 3 capsules and 1 harvester add 2, while 1 capsule and 2
            // harvesters add nothing.
            Planet planet = null;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                planet = Game.Instance.planets[i];
                if ( planet.ControllingPlayer != this.Number )
                    continue;
                
                {
                    if ( planet.FgEnergyCapsules.Count > planet.FgMetalHarvesters.Count )
                        this.LastUnusedMetal += planet.FgEnergyCapsules.Count - planet.FgMetalHarvesters.Count;

                    // This method adds to the game-wide extractor tally and never resets it.
                    if ( this.Type != PlayerType.AI )
                        Game.Instance.NumberOfHumanControlledExtractors += planet.FgMetalHarvesters.Count;
                }
            }
        }
        else if ( this.Type == PlayerType.AI )
        {
            // Read once, so every AI step in this event sees the same warp grid state.
            bool isWarpGridShutDown = MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown();

            // Waves, reinforcements, minor AI spawns and the switcheroo are all skipped while a
            // tutorial is running.
            if ( Game.Instance.CurrentTutorial == null )
            {
                if( !isWarpGridShutDown )
                {
                    this.CheckForWave();

                    this.CheckForSalvageReprisalWave();
                }

                //AI specialized reinforcement ability
                if ( !isWarpGridShutDown )
                {
                    // Each event adds the difficulty's integer value plus 2 or 3. For example, at
                    // difficulty 7 the counter gains 9 or 10, so about 240 to 267 events pass
                    // between reinforcements.
                    this.ReinforcementCounter += this.AIDifficulty.IntValue + Game.Instance.GameRandomSim.Next( 2, 4 );
                    debugOnly_checksSinceLastReinforcement++;
                    // This is a while loop, so a counter above 4800 pays out more than one
                    // reinforcement in the same event, each taking 2400.
                    while ( this.ReinforcementCounter > 2400 )
                    {
                        // Logging clears the shared buffer first so each reinforcement entry
                        // starts fresh.
                        if ( Game.Instance.GameSettings.EnableReinforcementLogging )
                            tempBuffer_ReinforcementsLoggingMainThread.Clear();
                        if ( Game.Instance.GameSettings.EnableReinforcementLogging )
                            tempBuffer_ReinforcementsLoggingMainThread
                                .Add( Configuration.ToTimespanString( Game.Instance.GameSecond ) ).Add( '\t' )
                                .Add( "ReinforcementCounter reached > 2400 for player " ).Add( this.Number ).Add( " (since game was loaded, took " ).Add( this.debugOnly_checksSinceLastReinforcement ).Add( " checks" )
                                .Add( " of (" ).Add( this.AIDifficulty.IntValue ).Add( "+rand(2 or 3)) or alternatively a wave was converted to a reinforcement because Turtle or whatever" )
                                .Add( Environment.NewLine ).Add( "AIProgressionLevelEffective = " ).Add( AIProgressionLevelEffective )
                                .Add( Environment.NewLine ).Add( "AITechLevel = " ).Add( AITechLevel );
                        // Only the host runs the reinforcement logic, but the counter is reduced
                        // below on every process either way.
                        if ( Game.Instance.IsGameHostNonSim )
                        {
                            // At 125000 ships or more the reinforcement is dropped, yet its 2400
                            // is still taken from the counter.
                            if ( Game.Instance.GlobalShipCount < 125000 ) //Avoid reinforcement craziness
                            {
                                ReinforcementLogic.DoReinforcementsLogic( this );
                            }
                            else
                            {
                                if ( Game.Instance.GameSettings.EnableReinforcementLogging )
                                        tempBuffer_ReinforcementsLoggingMainThread
                                        .Add( Environment.NewLine ).Add( "CANCELLED because global ship count >= 125000" )
                                        ;
                            }

                        }
                        this.ReinforcementCounter -= 2400;
                        this.debugOnly_checksSinceLastReinforcement = 0;
                        if ( Game.Instance.GameSettings.EnableReinforcementLogging )
                        {
                            tempBuffer_ReinforcementsLoggingMainThread.Add( Environment.NewLine ).Add( Environment.NewLine );
                            // The buffer is written and cleared after each payout, so each
                            // reinforcement gets its own log entry.
                            Configuration.WriteToInfoFile( "LogicLog_AIMechanic_Reinforcements_MainThread.txt", true, true, tempBuffer_ReinforcementsLoggingMainThread.ToString() );
                            tempBuffer_ReinforcementsLoggingMainThread.Clear();
                        }
                    }
                }

                //think about special events for special AI
                if ( this.Number == 8 )
                {
                    //this is the enemy player, so let's handle the special cases in the enemy here:
                    // - Minor AIs
                    if ( !isWarpGridShutDown )
                        this.CheckForCPA();
                    // Apart from CPA, these minor-faction spawn checks run even while the warp
                    // grid is shut down.
                    this.CheckForMarauderSpawn();
                    this.CheckForResistanceSpawn();
                    this.CheckForPreservationWardenSpawn();
                    this.CheckForRoamingEnclaveSpawn();
                    this.CheckForZenithMiningGolem();
                    this.CheckForHumanColonyRebellion();
                }

                //switcheroo check
                for ( int i = 0; i < this.UnlockedBonusShipTypes.Count; i++ )
                {
                    // For each unlocked bonus ship type, the switcheroo ties the type to one more
                    // AI-held planet. This happens only when no such planet is already tied to it.
                    ShipType shipType = this.UnlockedBonusShipTypes[i];
                    switch ( shipType )
                    {
                        // The continue inside the switch applies to the for loop, so these types
                        // move on to the next ship type.
                        case ShipType.Fighter:
                        case ShipType.Cruiser:
                        case ShipType.Bomber:
                            continue; //cannot unlock these
                    }
                    if ( HackingLogic.Instance.DownloadedDesigns.Contains( shipType ) )
                        continue; //already in the list, so no need for this check
                    if ( this.CorruptedBonusShipTypes.Contains( shipType ) )
                        continue; //in the corrupted list, so we don't want to go grabbing it back

                    //first, let's see if there's a reason to try
                    bool foundEligibleStrongball = false;
                    bool foundEligibleSpecialPlanet = false;
                    // Home planets and planets not held by this AI are left out of both the tie
                    // search and eligibility.
                    for ( int i2 = 0; i2 < Game.Instance.planets.Count; i2++)
                    {
                        Planet aPlanet = Game.Instance.planets[i2];
                        if ( aPlanet.OrbitalCommandStation == null )
                            continue;
                        if ( aPlanet.OrbitalCommandStation.UnitData.PlayerNumber != this.Number )
                            continue;
                        if ( aPlanet.WasOriginallyHomePlanet )
                            continue;
                        // Finding one planet already tied to this type ends the search, and the
                        // type is skipped whatever eligibility was found before.
                        if ( aPlanet.AIBonusTypesTiedToThisPlanet.Contains( shipType ) )
                        {
                            foundEligibleStrongball = true;
                            break; //one is fine, we should stop there
                        }
                        // Planets that have ever seen either ship-design hack cannot receive new
                        // ties.
                        if ( aPlanet.PreviouslyPerformedHackingTypes.Contains( HackerType.ShipDesignCorruptor ) ||
                            aPlanet.PreviouslyPerformedHackingTypes.Contains( HackerType.ShipDesignDownloader ) )
                            continue;
                        foundEligibleSpecialPlanet = true;
                    }

                    if ( foundEligibleStrongball )
                        continue; //already hold the new one

                    // Eligibility does not depend on the ship type. A miss here therefore ends the
                    // whole scan of bonus types, not just this one.
                    if ( !foundEligibleSpecialPlanet )
                        break; //we don't hold anything that hasn't taken our switcheroo bonus, so stop checking

                    //at this point, we've hit, so let's only take from those that are in recovery

                    //let's find if there are planets that are in recovery (that is, not the ones with special bonus types on them)
                    List<Planet> eligiblePlanets = new List<Planet>();
                    // Repeats the eligibility test above, but collects every qualifying planet
                    // instead of stopping at a flag.
                    for ( int i2 = 0; i2 < Game.Instance.planets.Count; i2++ )
                    {
                        Planet aPlanet = Game.Instance.planets[i2];
                        if ( aPlanet.OrbitalCommandStation == null )
                            continue;
                        if ( aPlanet.OrbitalCommandStation.UnitData.PlayerNumber != this.Number )
                            continue;
                        if ( aPlanet.WasOriginallyHomePlanet )
                            continue;
                        if ( aPlanet.PreviouslyPerformedHackingTypes.Contains( HackerType.ShipDesignCorruptor ) ||
                            aPlanet.PreviouslyPerformedHackingTypes.Contains( HackerType.ShipDesignDownloader ) )
                            continue;
                        eligiblePlanets.Add( aPlanet );
                    }

                    if ( eligiblePlanets.Count <= 0 )
                        break; //all must have had switcheroo triggered at some point, or something...

                    //ascending order
                    eligiblePlanets.Sort( delegate ( Planet Left, Planet Right )
                    {
                        // Ascending order by the number of bonus types each planet already holds
                        // puts the least loaded planets first.
                        return Left.AIBonusTypesTiedToThisPlanet.Count.CompareTo( Right.AIBonusTypesTiedToThisPlanet.Count );
                    } );

                    //pick from the ones that are tied with the min
                    int lastIndex = 0;
                    // lastIndex becomes the index just before the first planet holding more ties
                    // than the first one. It stays 0 when every planet ties with the first; for
                    // example, counts 0,0,0,1 give lastIndex 2.
                    for ( int i2 = 0; i2 < eligiblePlanets.Count; i2++ )
                    {
                        Planet aPlanet = eligiblePlanets[i2];
                        if ( aPlanet.AIBonusTypesTiedToThisPlanet.Count > eligiblePlanets[0].AIBonusTypesTiedToThisPlanet.Count )
                        {
                            lastIndex = i2 - 1;
                            break;
                        }
                    }
                    Planet chosenPlanet = eligiblePlanets[ Game.Instance.GameRandomSim.Next(0, lastIndex) ];

                    //and now bam! switch it away
                    chosenPlanet.AIBonusTypesTiedToThisPlanet.Add( shipType );

                    //and restart pre-buy
                    if ( chosenPlanet.GetCountOfType( ForegroundObjectType.AIDesignBackupServer ) <= 0 )
                    {
                        // The pre-buy is requested only on the host, and only when the chosen
                        // planet has no AI design backup server. It spawns the listed type number
                        // at the planet's command station with no target.
                        if(Game.Instance.IsGameHostNonSim)
                        {
                            GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                            command.Fill( new object[]{
                                        -1,  //use an ID of -1 for AI buying ships for free
                                        2198, //ship type being bought
                                        this.Number, //player
                                        chosenPlanet.PlanetNumber,
                                        chosenPlanet.OrbitalCommandStation.LocationCenter.X,
                                        chosenPlanet.OrbitalCommandStation.LocationCenter.Y,
                                        -1, //target identifier, which we shouldn't even get here without
                                    } );
                            Game.Instance.RequestGameCommand( command );
                        }
                    }
                }
            }

            // Champion, skirmish and counter-hacking logic runs only while the warp grid is up.
            // Unlike the block above, counter-hacking also runs during tutorials.
            if ( !isWarpGridShutDown )
            {
                //mega evo!
                if ( Game.Instance.CurrentTutorial == null )
                {
                    if ( AITypeData.GetsHeroicLogic )
                        this.CheckForHeroicAIChampionSpawn();
                    // Nemesis champion checks need at least one champion in play and the
                    // minor-faction option at index 25 at zero or below.
                    if ( OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame() > 0 && Game.Instance.Options.AIMinorFactions[25] <= 0 )
                    {
                        this.CheckForOffensiveNemesisChampionSpawn();
                        this.CheckForDefensiveNemesisChampionSpawn();
                    }

                    //now skirmish for units as a whole
                    if ( Game.Instance.GameSecond % ( 220 - ( this.AIDifficulty * 20 ).IntValue ) == 0 )
                    {
                        // The skirmish runs every (220 - difficulty*20) game seconds. For example,
                        // difficulty 7 gives every 80 seconds and difficulty 10 every 20.
                        temp_EligibleSpawnTargets.Clear();
                        Planet onePlanet = null;
                        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            onePlanet = Game.Instance.planets[i];
                            // Spawn targets are command stations on this AI's own team that sit on
                            // a planet. They are gathered in a shared temporary list, which is
                            // cleared again afterwards.
                            if ( onePlanet.OrbitalCommandStation != null && onePlanet.OrbitalCommandStation.CurrentPlanet != null &&
                                 AreSameTeam( this.Number, onePlanet.OrbitalCommandStation.UnitData.PlayerNumber ) )
                                temp_EligibleSpawnTargets.Add( onePlanet.OrbitalCommandStation );
                        }
                        // The skirmish needs at least one such station, and then each planet
                        // flagged as aware of a player deep strike spawns one batch.
                        if ( temp_EligibleSpawnTargets.Count > 0 ) //have to be at one human planet for this check
                        {
                            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                            {
                                onePlanet = Game.Instance.planets[i];
                                if ( !onePlanet.IsAIAwareOfPlayerDeepStrike )
                                    continue; //no spawn right now!


                                // The spawn level is the tech level plus one, forced to 5 on core
                                // or home planets, and clamped to 1..5. For example, tech level 2
                                // gives 3 and tech level 6 gives 5.
                                int levelToSpawn = this.AITechLevel + 1;
                                if ( onePlanet.IsCoreAIPlanet || onePlanet.PlayerHomePlanet >= 0 )
                                    levelToSpawn = 5;
                                if ( levelToSpawn > 5 )
                                    levelToSpawn = 5;
                                if ( levelToSpawn < 1 )
                                    levelToSpawn = 1;

                                Buy buy = this.GetBuyForRoll( Hacking_WildRollResultType.SwitchBackToNormalSpawn, levelToSpawn );
                                if ( buy != null && buy.SubTypes.Count > 0 )
                                {
                                    // Quantity is difficulty*10, scaled by the handicap multiplier
                                    // and divided by one unit's strength, with a minimum of 1. For
                                    // example, difficulty 7, multiplier 1 and unit strength 20
                                    // give 3.5, whose IntValue becomes the count.
                                    FInt strength = AIDifficulty * 10;
                                    strength *= GetHandicapMultiplier(false);
                                    ForegroundObjectType toBuy = buy.SubTypes[Game.Instance.GameRandomSim.Next( 0, buy.SubTypes.Count )];
                                    ForegroundUnitType aType = UnitTypes[(int)toBuy];
                                    strength /= aType.StrengthIgnoringMark;
                                    int quantity = strength.IntValue;
                                    if ( quantity < 1 )
                                        quantity = 1;

                                    // One random target and one random subtype are drawn per
                                    // planet, and every unit in that batch uses them.
                                    ForegroundObject target = temp_EligibleSpawnTargets[Game.Instance.GameRandomSim.Next( 0, temp_EligibleSpawnTargets.Count )];

                                    for ( int k = 0; k < quantity; k++ )
                                    {
                                        // The loop runs on every process, but only the host
                                        // requests the buy commands.
                                        if ( Game.Instance.IsGameHostNonSim )
                                        {
                                            GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                                            command.Fill( new object[]{
                                        -1, //use an ID of -1 for AI buying ships for free 
                                        (int)toBuy, //ship type being bought
                                        Number, //player
                                        target.CurrentPlanet.PlanetNumber,
                                        target.LocationCenter.X,
                                        target.LocationCenter.Y,
                                        -570, //target identifier
                                    } );
                                            Game.Instance.RequestGameCommand( command );
                                        }
                                    }
                                }
                            }
                        }
                        temp_EligibleSpawnTargets.Clear();
                    }
                }

                #region hacker conter-hacking missions
                // The counter-hacking log buffer is cleared once per event. Entries for all of
                // this AI's planets build up and are written together at the end.
                HackingLogic.temp_HackingResponseLoggingBuffer.Clear();
                {
                    Planet onePlanet = null;
                    for ( int i = 0; i < Game.Instance.planets.Count; i++)
                    {
                        onePlanet = Game.Instance.planets[i];
                        if ( onePlanet.OrbitalCommandStation == null ||
                            onePlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI ||
                            onePlanet.OrbitalCommandStation.UnitData.Player.Number != this.Number )
                        {
                            // Planets not held by this AI are skipped. Their aftermath timer is
                            // cleared only when they have no station or when the station's player
                            // number is this one, so other players' planets keep their timers.
                            if ( onePlanet.OrbitalCommandStation == null || onePlanet.OrbitalCommandStation.UnitData.Player.Number == this.Number )
                                onePlanet.HackingResponseSecondsToDoAfterProvocationEnds = Mat.Zero;
                            continue;
                        }

                        bool wasProvokedNow = false;
                        // There are two triggers. While hacking is active, a response fires every
                        // 10 game seconds; after hacking stops, one response fires per event until
                        // the aftermath timer runs out.
                        if ( onePlanet.ActivePlayerHackingTypes.Count <= 0 )
                        {
                            //no one is hacking, so let's determine if this is shortly after the end of a spawn
                            if ( onePlanet.HackingResponseSecondsToDoAfterProvocationEnds <= 0 )
                                continue;
                            // Each aftermath response uses one second of the timer. For example,
                            // 0.75 left allows one more response and leaves -0.25, which the test
                            // above then stops.
                            onePlanet.HackingResponseSecondsToDoAfterProvocationEnds -= Mat.One;
                            wasProvokedNow = true;
                        }
                        else
                        {
                            //The hackers show up every 10 seconds while they are active
                            if ( Game.Instance.GameSecond % 10 != 0)
                                continue; //not time for a response yet!
                        }


                        //if we're here, then it is time to do a counter-hack, so determine what level we should spawn
                        bool queueOneMore = true;
                        bool queuedAtLeastOne = false;
                        // Normally there is one pass. A QueueAnotherSpawnAfterThisOne roll allows
                        // one extra pass, and never more, because queuedAtLeastOne stays set.
                        while( queueOneMore )
                        {
                            queueOneMore = false;

                            // The level rule is the same as the skirmish: tech level plus one, 5
                            // on core or home planets, clamped to 1..5.
                            int levelToSpawn = this.AITechLevel + 1;
                            if ( onePlanet.IsCoreAIPlanet || onePlanet.PlayerHomePlanet >= 0 ) 
                                levelToSpawn = 5;
                            if ( levelToSpawn > 5 )
                                levelToSpawn = 5;
                            if ( levelToSpawn < 1 )
                                levelToSpawn = 1;

                            // Without a usable buy nothing spawns on this pass, and the aftermath
                            // timer is not extended either.
                            Buy buy = this.GetBuyForRoll( Hacking_WildRollResultType.SwitchBackToNormalSpawn, levelToSpawn );
                            if ( buy != null && buy.SubTypes.Count > 0 )
                            {
                                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                                {
                                    HackingLogic.temp_HackingResponseLoggingBuffer.Add( Configuration.ToTimespanString( Game.Instance.GameSecond ) );
                                    HackingLogic.temp_HackingResponseLoggingBuffer.Add( '\t' );
                                    HackingLogic.temp_HackingResponseLoggingBuffer.Add( "Counter-Saboteur Spawn on " );
                                    HackingLogic.temp_HackingResponseLoggingBuffer.Add( onePlanet.Name );
                                    HackingLogic.temp_HackingResponseLoggingBuffer.Add( " (playerNumber:" ).Add(this.Number).Add( ")" );
                                }

                                // The base strength comes from this AI; wasProvokedNow marks an
                                // aftermath response.
                                FInt spawnStrength = this.GetHackingResponsePulseBaseStrength_NonSuperterminal( true, wasProvokedNow );
                                if(!wasProvokedNow)
                                {
                                    // During active hacking, strength scales with the saboteur
                                    // count when it is above one, and each response adds a quarter
                                    // second per saboteur to the aftermath timer. For example, 3
                                    // saboteurs triple strength and add 0.75, so four responses
                                    // bank 3 seconds, which gives three aftermath responses.
                                    int numberOfSaboteurs = onePlanet.TeamUnits[1].EnemyHumanSaboteurs.Count;
                                    if(numberOfSaboteurs > 1)
                                    {
                                        spawnStrength *= (FInt)numberOfSaboteurs;
                                        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                                            HackingLogic.temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "spawnStrength *= numberOfSaboteurs = " ).Add( spawnStrength.ReadableString);
                                    }

                                    onePlanet.HackingResponseSecondsToDoAfterProvocationEnds += numberOfSaboteurs / (FInt)4;
                                }

                                // Defaults: spawn on the hacked planet, at its command station
                                // unless a roll picks a point, and with no general to target.
                                Planet targetPlanet = onePlanet;
                                ZenmevelPoint locationPoint = ZenmevelPoint.ZeroZeroInstance;
                                ForegroundObject targetGeneral = null;
                                bool specialSpawnTypes = false;

                                // Wild rolls happen only during active hacking, so aftermath
                                // responses spawn the base buy at unmodified strength.
                                if ( !wasProvokedNow )
                                {
                                    //see if there's a counter for what the human is already doing
                                    bool tackleOrBladeCheeseDetected = false;
                                    bool engineDamageCheeseDetected = false;
                                    // Scans the non-AI units on the planet for tackle, blade and
                                    // riot starship types, and passes both flags into each roll.
                                    for ( int i2 = 0; i2 < onePlanet.FgPlayerUnits.Count; i2++ )
                                    {
                                        ForegroundObject enemy = onePlanet.FgPlayerUnits[i2];
                                        if ( enemy.UnitData.Player.Type == PlayerType.AI ) //EnemyPlayerUnits)
                                            continue;
                                        switch ( enemy.UnitData.Immutable.ShipType )
                                        {
                                            case ShipType.TackleDroneLauncher:
                                            case ShipType.TackleDrone:
                                            case ShipType.SpireBladeSpawner:
                                            case ShipType.SpireBlade:
                                                tackleOrBladeCheeseDetected = true;
                                                break;
                                            case ShipType.RiotStarship:
                                                engineDamageCheeseDetected = true;
                                                break;
                                        }
                                        if ( tackleOrBladeCheeseDetected && engineDamageCheeseDetected )
                                            break; //can't do anything more
                                    }
                                    if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                                        HackingLogic.temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "tackleOrBladeCheeseDetected = " ).Add( tackleOrBladeCheeseDetected )
                                            .Add( Environment.NewLine ).Add( "engineDamageCheeseDetected = " ).Add( engineDamageCheeseDetected );

                                    int maxNumberOfRolls = HackingLogic.Instance.GetMaxNumberOfRollsForKnowledgeRaidingSpawn( this, true, wasProvokedNow );
                                    // Bonuses are figured from this snapshot, so they add together
                                    // rather than compound. For example, a base of 100 with a
                                    // times-two and a times-one roll ends at 400.
                                    FInt preRollSpawnStrength = spawnStrength;
                                    bool hasSwitchedBuy = false;
                                    bool hasDoneTachyonPulse = false;
                                    bool hasDoneEMPPulse = false;
                                    // One-shot effects (tachyon, EMP, warp point, buy switch and
                                    // queue) turn into +0.5 times the pre-roll strength when they
                                    // are rolled again.
                                    for ( int i2 = 0; i2 < maxNumberOfRolls; i2++ )
                                    {
                                        Hacking_WildRollResultType rollResult = HackingLogic.Instance
                                            .GetKnowledgeRaidingSpawnRollResultType( true, Game.Instance.GameRandomSim, tackleOrBladeCheeseDetected, engineDamageCheeseDetected );
                                        switch ( rollResult )
                                        {
                                            default: //like innocuous and stuff
                                                break;
                                            case Hacking_WildRollResultType.TachyonPulse:
                                                if ( hasDoneTachyonPulse )
                                                { 
                                                    spawnStrength += preRollSpawnStrength * FInt.FromParts( 0, 500 );
                                                    break;
                                                }
                                                hasDoneTachyonPulse = true;
                                                // Tachyon and EMP hit the hacked planet immediately
                                                // with the arguments given, whatever planet the
                                                // spawn later targets.
                                                onePlanet.HitPlanetWithTachyon( null, 60 );
                                                break;
                                            case Hacking_WildRollResultType.TriggerEMPPulse:
                                                if ( hasDoneEMPPulse )
                                                {
                                                    spawnStrength += preRollSpawnStrength * FInt.FromParts( 0, 500 );
                                                    break;
                                                }
                                                hasDoneEMPPulse = true;
                                                //Medium EMP Pulse so it's killable by a voidsinger's Super
                                                onePlanet.HitPlanetWithEMP( null, 20, true, false );
                                                break;
                                            case Hacking_WildRollResultType.TriggerWaveOnPlanet:
                                            {
                                                // The three wave rolls differ in origin and delay.
                                                // One comes from this planet in 30 seconds, one from
                                                // origin -1 in 120, and one from a counter-wave
                                                // planet picked by WaveLogic in 240, using -1 when
                                                // none is found.
                                                WaveLogic.TriggerNormalWave(
                                                    this, //attacker playerData
                                                    ForegroundObjectType.None, //atType,
                                                    onePlanet.PlanetNumber, //attackingFromPlanetNumber
                                                    Game.Instance.GameSecond + 30, //gameSecondWhenWaveArrives
                                                    false, //useProgression_defunctParam_isAlwaysFalse,
                                                    Mat.One * GetBaseWaveStrength(null), //computeStrengthGivenPlayerNumber,
                                                    true, //spawnAtPlanetIfTargetIsGone,
                                                    -1, //onlyValidAgainstPlanetType, 
                                                    Language.Current.GetValue("HackingWave"), //reasonText,
                                                    WaveOverrideType.None ); //overrideType)
                                                break;
                                            }
                                            case Hacking_WildRollResultType.TriggerNormalWave:
                                            {
                                                WaveLogic.TriggerNormalWave(
                                                    this, //attacker playerData
                                                    ForegroundObjectType.None, //atType,
                                                    -1, //attackingFromPlanetNumber
                                                    Game.Instance.GameSecond + 120, //gameSecondWhenWaveArrives
                                                    false, //useProgression_defunctParam_isAlwaysFalse,
                                                    Mat.One * GetBaseWaveStrength(null), //computeStrengthGivenPlayerNumber,
                                                    false, //spawnAtPlanetIfTargetIsGone,
                                                    -1, //onlyValidAgainstPlanetType, 
                                                    Language.Current.GetValue("HackingWave"), //reasonText,
                                                    WaveOverrideType.None ); //overrideType)
                                                break;
                                            }
                                            case Hacking_WildRollResultType.TriggerCounterWave:
                                            {
                                                Planet chosenTarget = WaveLogic.GetTargetPlanetForCounterWave( this, 3 );
                                                int overridePlanetNumber = chosenTarget == null ? -1 : chosenTarget.PlanetNumber;
                                                WaveLogic.TriggerNormalWave(
                                                    this, //attacker playerData
                                                    ForegroundObjectType.None, //atType,
                                                    overridePlanetNumber, //attackingFromPlanetNumber
                                                    Game.Instance.GameSecond + 240, //gameSecondWhenWaveArrives
                                                    false, //useProgression_defunctParam_isAlwaysFalse,
                                                    Mat.One * GetBaseWaveStrength(null), //computeStrengthGivenPlayerNumber,
                                                    true, //spawnAtPlanetIfTargetIsGone,
                                                    -1, //onlyValidAgainstPlanetType, 
                                                    Language.Current.GetValue("HackingWave"), //reasonText,
                                                    WaveOverrideType.None ); //overrideType)
                                                break;
                                            }
                                            case Hacking_WildRollResultType.TriggerMiniExo:
                                            {
                                                // The exo rolls start a quick exo of 5000 or 25000
                                                // and post a local chat message on this process.
                                                EventAttackLogic.Instance.TriggerQuickExo( 5000, false, (Planet)null );
                                                TextLine exoNow = new TextLine
                                                    ( "", Language.Current.GetValue("HackingResponse_SmallExo"),
                                                            FontType.ChatText, ColorMath.LightRed);
                                                ZenmevelGUIManager.Instance.AddLocalMessage( exoNow );
                                                break;
                                            }
                                            case Hacking_WildRollResultType.TriggerExo:
                                            {
                                                EventAttackLogic.Instance.TriggerQuickExo( 25000, false, (Planet)null ); //so not a tiny exo
                                                TextLine exoNow = new TextLine
                                                    ( "", Language.Current.GetValue("HackingResponse_NonSmallExo"),
                                                    FontType.ChatText, ColorMath.LightRed );
                                                ZenmevelGUIManager.Instance.AddLocalMessage( exoNow );
                                                break;
                                            }
                                            case Hacking_WildRollResultType.ShortRangeWarpJump:
                                                // A nonzero locationPoint means a jump was already
                                                // rolled, so a repeat adds +0.5 strength instead.
                                                if ( locationPoint.X != 0 || locationPoint.Y != 0 )
                                                {
                                                    spawnStrength += preRollSpawnStrength * FInt.FromParts( 0, 500 );
                                                }
                                                else
                                                { 
                                                    // Each axis is drawn between 5000 and 50000. When
                                                    // their sum is under 50000 the rest goes onto one
                                                    // axis, so X plus Y ends at 50000 or more. For
                                                    // example, 12000 and 20000 leave 18000, giving
                                                    // 30000,20000 or 12000,38000, after which each sign
                                                    // may flip. The point is used directly as
                                                    // coordinates, not as an offset from the station.
                                                    locationPoint.X = Game.Instance.GameRandomSim.Next( 5000, 50000 );
                                                    locationPoint.Y = Game.Instance.GameRandomSim.Next( 5000, 50000 );
                                                    int remainder = 50000 - locationPoint.X - locationPoint.Y;
                                                    if(remainder > 0 )
                                                    {
                                                        //add the rest so it's shorter distance
                                                        if ( Game.Instance.GameRandomSim.NextBool() )
                                                            locationPoint.X += remainder;
                                                        else
                                                            locationPoint.Y += remainder;
                                                    }
                                                    if ( Game.Instance.GameRandomSim.NextBool() )
                                                        locationPoint.X = -locationPoint.X;
                                                    if ( Game.Instance.GameRandomSim.NextBool() )
                                                        locationPoint.Y = -locationPoint.Y;
                                                }
                                                break;
                                            case Hacking_WildRollResultType.PickNeighboringAIPlanet:
                                                //we've already stored locationPoint while rolling, so we just override targetPlanet
                                                temp_EligiblePlanetIDs.Clear();
                                                // Neighbors come from the current targetPlanet, so a
                                                // second such roll can move one more hop. Only
                                                // linked planets whose station is on the hacked
                                                // planet owner's team qualify; with none, the target
                                                // stays where it is.
                                                for( int i3 = 0; i3 < targetPlanet.LinkedPlanets.Count; i3++ )
                                                {
                                                    Planet aPlanet = targetPlanet.LinkedPlanets[i3];
                                                    if ( aPlanet.OrbitalCommandStation == null )
                                                        continue;
                                                    if ( !AreSameTeam( onePlanet.OrbitalCommandStation.UnitData.Player.Number, 
                                                        aPlanet.OrbitalCommandStation.UnitData.Player.Number ) )
                                                        continue;
                                                    temp_EligiblePlanetIDs.Add( aPlanet.PlanetNumber );
                                                }
                                                if ( temp_EligiblePlanetIDs.Count > 0 )
                                                {
                                                    targetPlanet = Game.Instance.planets[
                                                        temp_EligiblePlanetIDs[Game.Instance.GameRandomSim.Next( 0, temp_EligiblePlanetIDs.Count )] ];
                                                }
                                                temp_EligiblePlanetIDs.Clear();
                                                break;
                                            case Hacking_WildRollResultType.AddStrength_PreRollStrengthTimesOne:
                                                // These rolls add one, two or three times the
                                                // pre-roll strength, and may repeat.
                                                spawnStrength += preRollSpawnStrength * FInt.FromParts( 1, 000 );
                                                break;
                                            case Hacking_WildRollResultType.AddStrength_PreRollStrengthTimesTwo:
                                                spawnStrength += preRollSpawnStrength * FInt.FromParts( 2, 000 );
                                                break;
                                            case Hacking_WildRollResultType.AddStrength_PreRollStrengthTimesThree:
                                                spawnStrength += preRollSpawnStrength * FInt.FromParts( 3, 000 );
                                                break;
                                            case Hacking_WildRollResultType.SwitchToZombieGuardianSpawn: //handled below
                                            case Hacking_WildRollResultType.SwitchToRaidStarshipSpawn: //handled below
                                            case Hacking_WildRollResultType.SwitchBackToNormalSpawn: //handled below
                                            case Hacking_WildRollResultType.SwitchToGravityGuardianSpawn: //handled below
                                            case Hacking_WildRollResultType.SwitchToCombatGuardianSpawn: //handled below
                                                // A switch replaces the buy for the rest of this
                                                // pass when GetBuyForRoll returns a nonempty one.
                                                // Every successful switch after the first also adds
                                                // +0.5, and an empty buy adds +0.5 instead of
                                                // switching.
                                                Buy switchToBuy = GetBuyForRoll( rollResult, levelToSpawn );
                                                if ( switchToBuy != null && switchToBuy.SubTypes.Count > 0 )
                                                { 
                                                    if ( hasSwitchedBuy )
                                                        spawnStrength += preRollSpawnStrength * FInt.FromParts( 0, 500 );
                                                    buy = switchToBuy; //just switch this side's buy
                                                    hasSwitchedBuy = true;

                                                    // The ring layout is used only for a gravity
                                                    // guardian switch while tackle or blade units are
                                                    // present, and any later switch overwrites it.
                                                    specialSpawnTypes = ( rollResult == Hacking_WildRollResultType.SwitchToGravityGuardianSpawn && tackleOrBladeCheeseDetected );

                                                    if ( rollResult == Hacking_WildRollResultType.SwitchToRaidStarshipSpawn )
                                                    {
                                                        //note that we still switch the type, so the final spawn... should one of them live in the end... is the switched
                                                        //type rather than the humanity-killers
                                                        switch(Game.Instance.GameRandomSim.Next( 0, 5 ))
                                                        {
                                                            case 0:
                                                            case 1:
                                                            case 2:
                                                                EventAttackLogic.Instance.GetSomeHumanIrreplaceables( 100, -1, false,
                                                                    temp_EligibleSpawnTargets,
                                                                    Game.Instance.GameRandomSim );
                                                                if ( temp_EligibleSpawnTargets.Count > 0 )
                                                                    targetGeneral = temp_EligibleSpawnTargets[
                                                                        Game.Instance.GameRandomSim.Next( 0, temp_EligibleSpawnTargets.Count )];
                                                                break;
                                                            case 3:
                                                                EventAttackLogic.Instance.GetSomeNormalHumanCommandStations( 100, -1,
                                                                    temp_EligibleSpawnTargets,
                                                                    Game.Instance.GameRandomSim );
                                                                if ( temp_EligibleSpawnTargets.Count > 0 )
                                                                    targetGeneral = temp_EligibleSpawnTargets[
                                                                        Game.Instance.GameRandomSim.Next( 0, temp_EligibleSpawnTargets.Count )];
                                                                break;
                                                            case 4: //no targeting, just random
                                                                break;
                                                        }
                                                        if ( targetGeneral == null )
                                                            targetGeneral = EventAttackLogic.Instance.GetHumanHomeCommandStation();
                                                    }
                                                    else
                                                        targetGeneral = null;
                                                }
                                                else
                                                {
                                                    spawnStrength += preRollSpawnStrength * FInt.FromParts( 0, 500 );
                                                }
                                                break;
                                            case Hacking_WildRollResultType.QueueAnotherSpawnAfterThisOne:
                                                // Only the first queue roll, across both passes,
                                                // adds a pass. queueOneMore is false at the start of
                                                // each pass, so queuedAtLeastOne is the check that
                                                // matters.
                                                if ( queueOneMore || queuedAtLeastOne )
                                                { 
                                                    //minor increase instead of queueing. Having this later out, because I
                                                    //wanted them to see the spawn start before adding more.
                                                    spawnStrength += preRollSpawnStrength * FInt.FromParts( 0, 500 );
                                                    break; 
                                                }
                                                queueOneMore = true;
                                                queuedAtLeastOne = true;
                                                break;
                                        }
                                        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                                            HackingLogic.temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "wild-roll:" ).Add( rollResult.ToString() )
                                                .Add( ", spawnStrength = " ).Add( spawnStrength.ReadableString );
                                    }
                                }

                                // Without a warp point, units spawn at the target planet's command
                                // station, which the neighbor pick requires to exist.
                                if ( locationPoint.X == 0 && locationPoint.Y == 0 )
                                    locationPoint = targetPlanet.OrbitalCommandStation.LocationCenter;

                                //track what's in the composition string
                                HackingLogic.temp_HackingResponseTypesSpawned.Clear();

                                //scale the strength
                                ForegroundObjectType type;
                                ForegroundUnitType aType;
                                // The fleet offset starts at zero and moves only for the special
                                // layout, so normal spawns all stack on one point.
                                ZenmevelPoint fleetOffset = ZenmevelPoint.ZeroZeroInstance;
                                FInt fleetStep = (FInt)45;
                                FInt nextFleetPos = fleetStep;
                                FInt inFleetOrbitOffset = (FInt)90;
                                int fleetOrbitMultiplier = 1;
                                int fleetOrbitInnerChange = 3500;
                                int fleetOrbitInnerSwitch = 4;
                                int fleetOrbitInnerRemaining = 4;
                                // Units are bought one at a time until the strength is used up, so
                                // the last unit can overshoot. For example, strength 100 with
                                // units of strength 30 spawns four, ending at -20. Each draw picks
                                // a random subtype and counts it for the composition and the log.
                                while ( spawnStrength > Mat.Zero )
                                {
                                    type = buy.SubTypes[Game.Instance.GameRandomSim.Next( 0, buy.SubTypes.Count )];
                                    aType = this.UnitTypes[(int)type];
                                    HackingLogic.temp_HackingResponseTypesSpawned.SetItemForKey( type, 
                                        HackingLogic.temp_HackingResponseTypesSpawned.GetItemForKey( type ) + 1);
                                    spawnStrength -= aType.StrengthIgnoringMark;

                                    // With a target general, no ships are bought here; the counted
                                    // types become a single event attack below instead.
                                    if ( targetGeneral == null )
                                    {
                                        if ( Game.Instance.IsGameHostNonSim )
                                        {
                                            GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                                            command.Fill( new object[]{
                                        -1, //use an ID of -1 for AI buying ships for free 
                                        (int)type, //ship type being bought
                                        Number, //player
                                        targetPlanet.PlanetNumber,
                                        locationPoint.X + fleetOffset.X,
                                        locationPoint.Y + fleetOffset.Y,
                                        -165, //target identifier
                                    } );
                                            Game.Instance.RequestGameCommand( command );
                                        }


                                        if ( specialSpawnTypes )
                                        { 
                                            // In the special layout the first unit sits on the
                                            // point itself, and each unit then places the next one
                                            // on a ring of radius 3500 times the ring number. The
                                            // angle advances by the in-ring step; when a ring's
                                            // count runs out, the ring number grows, the step
                                            // halves and the next ring's count doubles.
                                            fleetOffset = Mat.GetPointFromCircleCenter( ZenmevelPoint.ZeroZeroInstance, 
                                                (FInt)( fleetOrbitInnerChange * fleetOrbitMultiplier ), nextFleetPos );
                                            if ( fleetOrbitInnerRemaining > 0 )
                                            {
                                                nextFleetPos += inFleetOrbitOffset;
                                                fleetOrbitInnerRemaining--;
                                            }
                                            else
                                            {
                                                fleetOrbitMultiplier++;
                                                inFleetOrbitOffset /= 2;
                                                fleetOrbitInnerSwitch *= 2;
                                                fleetOrbitInnerRemaining = fleetOrbitInnerSwitch;
                                            }
                                        }
                                    }
                                }
                                // The event attack needs both a general and at least one counted
                                // type.
                                if( targetGeneral != null && HackingLogic.temp_HackingResponseTypesSpawned.GetPairCount() > 0 )
                                {
                                    // compositionCount is advanced as entries are added to the
                                    // composition string and is sent negated as the base count.
                                    // The first counted type is also passed on its own.
                                    int compositionCount = 0;
                                    StringBuilder composition = new StringBuilder();
                                    ZenmevelSparseLookupPair<ForegroundObjectType, int> pair;
                                    for ( int i2 = 0; i2 < HackingLogic.temp_HackingResponseTypesSpawned.GetPairCount(); i2++ )
                                    {
                                        pair = HackingLogic.temp_HackingResponseTypesSpawned.GetPairByIndex( i2 );
                                        EventAttackLogic.AddEntryToCompositionStringBuilder( composition, pair.Key, pair.Value, ref compositionCount );
                                    }
                                    if(Game.Instance.IsGameHostNonSim)
                                    { 
                                        GameCommand command = GameCommand.Create( GameCommandType.SpawnEventAttack, false );
                                        command.Fill( new object[]{
                                            -compositionCount, //base count 
                                            this.Number, //playerNumber
                                            targetPlanet.PlanetNumber,
                                            locationPoint.X,
                                            locationPoint.Y,
                                            targetGeneral.FGObjectNumber,
                                            composition.ToString(),
                                            (int)HackingLogic.temp_HackingResponseTypesSpawned.GetPairByIndex( 0 ).Key,
                                        } );
                                        Game.Instance.RequestGameCommand( command );
                                    }
                                }

                                // Runs for every spawn pass with the final target planet and
                                // point, whether or not any units were bought.
                                HackingLogic.Instance.CheckForPunishTheNumericTransgressor( targetPlanet, locationPoint, this.Number );

                                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                                {
                                    ForegroundObjectType previewType;
                                    ForegroundUnitType previewUnitType;
                                    for ( int i2 = 0; i2 < HackingLogic.temp_HackingResponseTypesSpawned.GetPairCount(); i2++ )
                                    {
                                        previewType = HackingLogic.temp_HackingResponseTypesSpawned.GetPairByIndex( i2 ).Key;
                                        previewUnitType = UnitTypes[(int)previewType];
                                        HackingLogic.temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( "spawnedType:" ).Add( previewType.ToString() )
                                            .Add( " quantity:" ).Add( HackingLogic.temp_HackingResponseTypesSpawned.GetItemForKey( previewType ) )
                                            .Add( " (strength-each:" ).Add( previewUnitType.StrengthIgnoringMark.ReadableString ).Add( ')' );
                                    }
                                    HackingLogic.temp_HackingResponseLoggingBuffer.Add( Environment.NewLine ).Add( Environment.NewLine );
                                }
                            }
                        }
                    }
                }
                #endregion

                // The log file gets one write per event, and only when something was logged for
                // this AI.
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                {
                    if(HackingLogic.temp_HackingResponseLoggingBuffer.GetLength() > 0)
                    {
                        Configuration.WriteToInfoFile( "LogicLog_AIMechanic_CounterHacking.txt", true, true, HackingLogic.temp_HackingResponseLoggingBuffer.ToString() );
                        HackingLogic.temp_HackingResponseLoggingBuffer.Clear();

                    }
                }
            }
        }


        // Recorded for every present player after its branch, so it reflects this event's income,
        // drains and grants.
        this.LastStoredMetal = this.StoredMetal;


        // Snapshots are taken at game seconds up to 5, and after that whenever GameSecond is a
        // multiple of MAX_AI_PROGRESS_FLOOR.
        if ( Game.Instance.GameSecond <= 5 || Game.Instance.GameSecond % Player.MAX_AI_PROGRESS_FLOOR == 0 )
        {
            this.Stats.LogPlayerSnapshot( this );
        }


        // Achievement checks run only in the process logged in as this player, so each process
        // checks its own player.
        if ( this.Number == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) )
        {
            Achievement.CheckSpecificIngameCompletion( AchievementType.ExtremeKSaver_Ingame_Gold );
            Achievement.CheckSpecificIngameCompletion( AchievementType.MaxedOutResources_Ingame_Gold );
        }



        // Respawns come last, after this event's resources are settled. A hero respawn also
        // empties the shadow capacitor that was recharged earlier in this event.
        if(GetShouldRespawnHumanHomeCommandStation())
            DoRespawn( GetRespawnHomeCommandStationType(), false );
        if ( GetShouldRespawnHeroUnit() )
        {
            DoRespawn( GetRespawnHeroType(), true );
            this.StoredShadowCapacitor = 0;
        }
    }
}
