/*
 * Decides when this AI player launches special attacks and when minor factions spawn on its
 * behalf: salvage-reprisal waves, cross-planet attacks (CPAs), marauders, resistance fighters,
 * preservation wardens and roaming enclaves. Each check method is meant to be called repeatedly
 * against Game.Instance.GameSecond. It gates itself on a game-second modulus, on counters kept on
 * this Player, or on timestamps kept on this Player, and only then picks a target and hands off to
 * a spawn or wave routine. Most checks read their one-shot force flag and clear it before any
 * early return, so a forced request is used up even if nothing spawns. The shared
 * tempBuffer_WaveTimeOrCPACalculation collects advanced-logging text and is cleared by the helpers
 * that fill it.
 */
using System;
using System.Linq;

	public partial class Player
	{
        #region CheckForSalvageReprisalWave
        /// <summary>
        /// Turns accumulated AISalvage into one wave whose whole strength comes from that salvage.
        /// It runs only when salvage is positive and at least 180 game seconds have passed since
        /// the stored salvage timestamp, and it fires only if the converted strength reaches the
        /// reprisal minimum.
        /// </summary>
        private void CheckForSalvageReprisalWave()
        {
            //if invasion mode, skip us
            if (Game.Instance.Options.AIMods[(int)AIModifier.InvasionsOnly] && !Game.Instance.Options.Campaign.IsDefender)
                return;

            //not salvaging anything? don't do anything!
            if (this.AISalvage <= 0)
                return;

            //bail if we're still within the leadup window, don't let back to back waves happen too quickly
            if (this.GameSecondOfLastTimeAISalvageIncreasedFromZero >= Game.Instance.GameSecond - 180)
                return;

            // The log buffer is passed only when advanced logging is on, and otherwise null.
            // GetAvailableStrengthForSalvageReprisal clears the buffer before writing, so it has
            // to run before the minimum-strength call or anything that call logged would be wiped.
            FInt availableStrength = GetAvailableStrengthForSalvageReprisal( Game.Instance.GameSettings.EnableAdvancedLogging ? tempBuffer_WaveTimeOrCPACalculation : null );
            FInt reprisalWaveMinimumStrength = GetReprisalWaveMinimumStrength( Game.Instance.GameSettings.EnableAdvancedLogging ? tempBuffer_WaveTimeOrCPACalculation : null );

            // Too little strength leaves AISalvage untouched so it can keep growing. Moving the
            // timestamp to now makes the 180-second gate above hold off the next attempt.
            if ( availableStrength < reprisalWaveMinimumStrength )
            {
                //but, just check again in about 3 minutes
                this.GameSecondOfLastTimeAISalvageIncreasedFromZero = Game.Instance.GameSecond;

                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                {
                    tempBuffer_WaveTimeOrCPACalculation.Add( Environment.NewLine )
                                                       .Add( "= not enough salvage strength to launch a salvage-reprisal (requires 1.5x the normal wave size), so we'll check again in about 3 minutes" )
                                                       .Add( Environment.NewLine );
                    Configuration.WriteToInfoFile( "LogicLog_AIMechanic_Waves_MainThread.txt", "Salvage-Reprisal Wave Check; Current Game Time: " + Configuration.ToTimespanString( Game.Instance.GameSecond ) + tempBuffer_WaveTimeOrCPACalculation.ToString() );
                }
            }
            else
            {
                // The whole salvage pool is spent at once, and the wave is offered exactly the
                // strength that pool converted to.
                this.AISalvage = 0;
                FInt waveStrengthOverride = availableStrength;  //don't update the collection budget at all; salvage reprisals just use up the salvage.

                this.GameSecondOfLastSalvageWave = Game.Instance.GameSecond;
                // The wave appears after the normal announcement lead time, for example 180
                // seconds later at difficulty 7 with no wave-time multiplier.
                int appareance = Game.Instance.GameSecond + this.GetNormalWaveAnnouncementLeadTime();

                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                {
                    tempBuffer_WaveTimeOrCPACalculation.Add( Environment.NewLine )
                                                        .Add( "= Enough salvage strength to launch a salvage-reprisal, so calling TriggerNormalWave with OverrideStrength = " )
                                                        .Add( waveStrengthOverride.ReadableString )//strength
                                                        .Add( Environment.NewLine );
                    Configuration.WriteToInfoFile( "LogicLog_AIMechanic_Waves_MainThread.txt", "Salvage-Reprisal Wave Check; Current Game Time: " + Configuration.ToTimespanString( Game.Instance.GameSecond ) + tempBuffer_WaveTimeOrCPACalculation.ToString() );
                }

                // The computed strength is passed as the wave's strength offer and the wave is
                // tagged as a SalvageReprisal, with the localized suffix appended to its name.
                WaveLogic.TriggerNormalWave(
                    this, //player
                    ForegroundObjectType.None, //leader
                    -1, //leaderPlanetNumber
                    appareance, //appareance
                    false, //spawnConflict
                    waveStrengthOverride, //waveStrengthOffer
                    false, //noBudgetImpact
                    -1, //primaryTargetPlanetOverride
                    Language.Current.GetValue("SalvageWaveSuffix"),//waveNameSuffix
                    WaveOverrideType.SalvageReprisal //WaveOverrideType
                );
            }
        }
        /// <summary>
        /// Converts AISalvage into wave strength using the strength-per-metal ratio of one fixed
        /// reference unit type. The value is first narrowed to an int-sized number so it can be
        /// cast to FInt, then scaled back up. When LogTarget is not null, the buffer is cleared and
        /// refilled with the derivation.
        /// </summary>
        private FInt GetAvailableStrengthForSalvageReprisal( ZenmevelCharacterBuffer LogTarget )
        {
            int shiftsout = 0;
            long tmp = this.AISalvage;
            // Halves the value until it fits in an int and counts the halvings. Example:
            // 5,000,000,000 becomes 2,500,000,000 and then 1,250,000,000, with shiftsout = 2.
            while (tmp > int.MaxValue) //> int.maxvalue
            {
                tmp = tmp >> 1;
                shiftsout++;
            }
            // Any low bits shifted away are lost, so the rebuilt amount is rounded down to a
            // multiple of 2 to the power shiftsout.
            int potentialSalvage = (int)tmp;

            FInt effectiveMetalForSalvageWave = (FInt)potentialSalvage;
            // Doubles once per halving to restore the magnitude. In the example above,
            // 1,250,000,000 is doubled twice, back to 5,000,000,000.
            for (int i = 0; i < shiftsout; i++)
                effectiveMetalForSalvageWave *= 2;

            //1. this calc is related to how the AI computes number of ships, which currently is strength based but ignores apex factors based on diff,
            //and applies other modifiers splintered in various places;
            // using those factors is not good because we need to be able to use *all* the salvage, to a degree that any haggling over the composition
            // of the spawn wave could hurt us badly
            //2. this calc approach is also carefully crafted such that wherever a SALVAGE wave bumps up against the soft maximum size it can safely do so,
            // because this is the whole point of the fractional number of ships being kept around and carried as a fraction to the next time they save up enough
            // to hit the cap by a bit; somewhat re-entrant with wave size having nothing to do with AIP and numbers of planets now with progression-free-play :D
            //3. because of all the modifications for wave type, board size, etc. that get overridden, it is ideal if we generate the composition first and
            // *then* use that for the budget number, rather than try and budget number before slamming a composition in afterwards;
            // for salvage reprisals this could confuse the computation because they technically can expand the wave with the infinite strength
            // widener, but will not have extra cost because they use all the salvage
            FInt referenceMetalCost = (FInt)UnitTypes[(int)ForegroundObjectType.SharkMkIA].MetalCost;
            // Strength per unit of metal is taken from a single reference unit type's stats in
            // this game. Example: a cost of 100 and a strength of 50 give a ratio of 0.5, so 1000
            // salvage converts to 500 strength.
            FInt referenceStrength =  UnitTypes[(int)ForegroundObjectType.SharkMkIA].Strength;
            FInt metalToStrengthRatio = referenceStrength / referenceMetalCost;
            FInt potentialSalvageStrength = effectiveMetalForSalvageWave * metalToStrengthRatio;

            if ( LogTarget != null )
            {
                // Clearing here drops whatever the shared buffer held before, so this log section
                // starts fresh each time.
                LogTarget.Clear();
                LogTarget.Add( Environment.NewLine );
                LogTarget.Add( "= Salvage is non-zero, so checking if player ")
                            .Add( this.Number )//player#
                            .Add( "'s AISalvage is high enough for a salvage-reprisal wave" )
                            .Add( Environment.NewLine );
                
                LogTarget.Add( "AISalvage: " ).Add( AISalvage.ToString() ).Add( Environment.NewLine );
                LogTarget.Add( "effectiveMetalForSalvageWave = floor(AISalvage) = " ).Add( effectiveMetalForSalvageWave.ReadableString ).Add( Environment.NewLine );

                LogTarget.Add( "referenceMetalCost = (metal cost of a mkI bomber in this game) = " )
                            .Add( referenceMetalCost.ReadableString ) //metalcost
                            .Add( Environment.NewLine );

                LogTarget.Add( "referenceStrength = (strength of a mkI bomber in this game) = " )
                            .Add( referenceStrength.ReadableString ) //strength
                            .Add( Environment.NewLine );

                LogTarget.Add( "metalToStrengthRatio = referenceStrength / referenceMetalCost = " )
                            .Add( metalToStrengthRatio.ToDoubleNonSim().ToString("0.#####") ) //ratio
                            .Add( Environment.NewLine );

                LogTarget.Add( "= potentialSalvageStrength = effectiveMetalForSalvageWave * metalToStrengthRatio = " )
                            .Add( potentialSalvageStrength.ReadableString ) //potential strength
                            .Add( Environment.NewLine );
            }
            if (LogTarget != null)
            {
                // Leaves a header line at the end of the buffer so the minimum-strength
                // calculation logged next reads as its continuation.
                LogTarget.Add( "computing strength budget of a normal wave for threshold check" ).Add( Environment.NewLine );
            }

            return potentialSalvageStrength;
        }

        /// <summary>
        /// Returns how many seconds ahead a normal wave is announced. Example: difficulty 7 gives
        /// 90 + 3 * 30 = 180, and difficulty 10 gives 90.
        /// </summary>
        private int GetNormalWaveAnnouncementLeadTime()
        {
            int mainFactor =  90 + ( ( 10 - this.AIDifficulty ) * 30 ).IntValue ;

            // The campaign multiplier applies only when it is positive, so zero or a negative
            // value leaves the base lead time as it is.
            if ( Game.Instance.Options.Campaign.WaveTimeMultiplier > 0 )
                mainFactor *= Game.Instance.Options.Campaign.WaveTimeMultiplier;

            return mainFactor;
        }
        #endregion CheckForSalvageReprisalWave

        #region WaveTimeOrCPACalculationHelpers
        /// <summary>
        /// Counts planets where waves could be routed against a player. A planet counts when it is
        /// neither obstacle nor offroad, has an orbital command station that is neither on player
        /// 8's team nor a warp jammer, and passes a spawn-route test.
        /// </summary>
        private int FindNumberOfWaveEligibleHumanPlanets()
		{			
			int count = 0;
			for ( int i = 0; i < Game.Instance.planets.Count; i++ )
			{
				Planet planet = Game.Instance.planets[i];
				if ( planet.IsObstacle || planet.IsOffroad )
					continue; //not this one
				// A missing station, a station on player 8's team, or a warp-jammer station each
				// rule the planet out.
				if ( planet.OrbitalCommandStation == null || AreSameTeam( 8, planet.OrbitalCommandStation.UnitData.PlayerNumber ) ||
                    planet.OrbitalCommandStation.UnitData.Immutable.IsWarpJammer)
					continue; //no OCS on a human planet -> not this one

				//dupe check: no real need for another loop here, because this logic is easily more simple; an OCS or its CP warp gate will be enough to qualify
				bool qualifyingPlanetWithSpecialSpawnLogic = (this.AITypeData.GetsWarpJumperLogic || planet.FgWarpGatesWave.Count > 0);// must be ai type that uses warp jumpers
				if ( !qualifyingPlanetWithSpecialSpawnLogic )
				{
					// One linked planet with a wave warp gate is enough, so the loop stops at the
					// first one it finds.
					for ( int i2 = 0; i2 < planet.LinkedPlanets.Count; i2++ )
					{
						Planet linkedPlanetButMostLikelyIsntReally = planet.LinkedPlanets[i2];
						if ( linkedPlanetButMostLikelyIsntReally.FgWarpGatesWave.Count > 0 )
						{
							qualifyingPlanetWithSpecialSpawnLogic = true;
							break;
						}
					}
				}
				if ( !qualifyingPlanetWithSpecialSpawnLogic )
					continue;

				count++;
			}
            return count;
		}
        #endregion WaveTimeOrCPACalculationHelpers

        #region CheckForCPA
        /// <summary>
        /// Launches a cross-planet attack on the AI-held planet with the most allied units once
        /// enough time has passed since the last one and the computed ship count is large enough.
        /// ForceCPAOnNextCheck skips only the timing gates. The ship-count threshold and the need
        /// for a target planet still apply.
        /// </summary>
        public void CheckForCPA()
        {
            bool forceCPANow = this.ForceCPAOnNextCheck;
            // The force flag is cleared before the difficulty test, so a forced CPA requested at
            // difficulty below 5 is discarded.
            this.ForceCPAOnNextCheck = false;

            if ( this.AIDifficulty < 5 )
                return; //not appropriate on diff < 5

            // A last-CPA timestamp in the future is pulled back to now, so the interval is never
            // measured from a point that has not happened yet.
            if ( this.LastCrossPlanetGameSecond_FirstAIPlayerOnly > Game.Instance.GameSecond )
                this.LastCrossPlanetGameSecond_FirstAIPlayerOnly = Game.Instance.GameSecond; //if it is greater, reset it to now
            if ( this.LastCrossPlanetGameSecond_FirstAIPlayerOnly == 0 )
                this.LastCrossPlanetGameSecond_FirstAIPlayerOnly = Game.Instance.GameSecond; //set it to now if starting out at 0

            // A zero interval is filled lazily on the first call, and again after every launch
            // further down.
            if ( this.NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly == 0 )
                this.NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly = this.ComputeNextCrossPlanetAnnounceInterval();

            if ( !forceCPANow )
            {
                // Checks happen only on game seconds divisible by 90. A call on any other second
                // returns without doing anything.
                if ( Game.Instance.GameSecond % 90 != 0 )
                    return; //only do the check every 90 seconds or so

                // No unforced CPA can launch before game second 2400.
                if ( Game.Instance.GameSecond < 2400 )
                    return; //timeout before the first cpa can be launched

                //make sure that we are always waiting at least the CPA warning time before ever letting
                //NextCrossPlanetAnnounceInterval anything again
                int timespanToWaitBeforeCountingForNextCPAAfterLasts = ( this.NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly
                    * AIPlotLogic_Shark_B.Instance.GetCPAWarningTimeAndAnnounceIntervalMultiplier() ).IntValue;
                // The next CPA may launch once the stored interval, scaled by the plot-logic
                // multiplier, has elapsed since the last one.
                int targetNextCPATimestamp = this.LastCrossPlanetGameSecond_FirstAIPlayerOnly + timespanToWaitBeforeCountingForNextCPAAfterLasts;
                if ( Game.Instance.GameSecond < targetNextCPATimestamp )
                    return; //CPA counting should start back up after the last one
            } 
            //else we are forcing it this time, so don't concern ourselves with not having LastCrossPlanetGameSecond_FirstAIPlayerOnly or NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly set or anything
            //just, don't void those things as "used", yknow?

            int numberOfShipsToUpgradeCPAToMassiveCPA = ComputeNumberOfShipsForCPA();
            // ForceMassiveCPA replaces the computed count with 100000, which clears every
            // threshold below.
            if (this.ForceMassiveCPA)
                numberOfShipsToUpgradeCPAToMassiveCPA = 100000;

            // The minimum ship count needed to launch shrinks with the unit-cap scale: 100 on
            // Normal, 50 on Low, 25 on UltraLow, and 200 for any other scale type.
            int damnNeinzulsTooManyIntsMinimumShipsForCPAToSideways = 200;
            switch ( Game.Instance.Options.UnitCapScale.Type )
            {
                case UnitCapScaleType.Normal: damnNeinzulsTooManyIntsMinimumShipsForCPAToSideways /= 2; break;
                case UnitCapScaleType.Low: damnNeinzulsTooManyIntsMinimumShipsForCPAToSideways /= 4; break;
                case UnitCapScaleType.UltraLow: damnNeinzulsTooManyIntsMinimumShipsForCPAToSideways /= 8; break;
            }


            // Returning here leaves both timestamps untouched, so the next 90-second check tries
            // again with a count that may have grown.
            if (numberOfShipsToUpgradeCPAToMassiveCPA < damnNeinzulsTooManyIntsMinimumShipsForCPAToSideways)
            {
                return;
            }
            
            //find the planet with the most allies
            int cntAllies = 0;
            Planet planetWithMostAllies = null;
            Planet planet;
            for (int i = 0; i < Game.Instance.planets.Count; i++)
            {
                planet = Game.Instance.planets[i];
                // Only planets controlled by this AI's team are candidates, and a home planet of
                // this team is excluded.
                if (!AreSameTeam(planet.ControllingPlayer, this.Number) ||
                    AreSameTeam(planet.PlayerHomePlanet, this.Number))
                    continue; //keep looping
                
                // Team rollup index 1 is read for every planet, and its AlliedUnits count is
                // compared across candidates.
                PlanetUnitRollup roll = planet.TeamUnits[1];

                // Because of >=, a planet that ties the current best replaces it, so the last
                // planet with the maximum count wins. The null test makes sure the first candidate
                // is taken even when it has zero allies.
                if (roll.AlliedUnits.Count >= cntAllies || planetWithMostAllies == null)
                {
                    cntAllies = roll.AlliedUnits.Count;
                    planetWithMostAllies = planet;
                }
            }
            if (planetWithMostAllies == null)
                return; //there's nothing we can do, without allies to hit

            // The wave starts and ends on the same planet. A forced CPA arrives one second from
            // now, and an unforced one after the computed warning time.
            InboundWave wave = new InboundWave(planetWithMostAllies.PlanetNumber, planetWithMostAllies.PlanetNumber, (forceCPANow ? Game.Instance.GameSecond + 1 : this.ComputeWarningTimeForCPA()), this.Number, "");
            wave.OverrideNumberOfShipsForCPA = (FInt)numberOfShipsToUpgradeCPAToMassiveCPA;
            wave.IsCrossPlanetAttack = true;
            // The wave is registered both on its target planet and in the global inbound list.
            wave.ToPlanet.InboundWaves.Add(wave);
            Game.Instance.InboundWaves.Add(wave);
            // The alert sound is suppressed when the HideAndDepthStrikes AI modifier is on.
            if ( !Game.Instance.Options.AIMods[ (int)AIModifier.HideAndDepthStrikes ] )
                Game.Instance.PlaySoundIfNotPlaying("IncomingWaveAdded", SoundType.Interface);

            // Launching resets the clock and draws a fresh interval, and a forced launch does this
            // too.
            this.LastCrossPlanetGameSecond_FirstAIPlayerOnly = Game.Instance.GameSecond;
            this.NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly = this.ComputeNextCrossPlanetAnnounceInterval();
        }

        /// <summary>
        /// Computes the CPA ship count from effective AIP, raised to a time-based floor, times
        /// several difficulty and setup factors, then scaled by the unit-cap setting. Any donated
        /// reinforcement surplus is added on top. The shared log buffer is cleared at the start and
        /// at the end, and the surplus is reset to zero.
        /// </summary>
        public int ComputeNumberOfShipsForCPA()
        {
            tempBuffer_WaveTimeOrCPACalculation.Clear();

            int effectiveAIPForCPAPurposes = this.AIProgressionLevelEffective;

            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                tempBuffer_WaveTimeOrCPACalculation.Add( "effectiveAIPForCPAPurposes = this.AIProgressionLevelEffective = " ).Add( effectiveAIPForCPAPurposes ).Add( Environment.NewLine );

            int numberOfSecondsPerPointOfMinimumAIPForCPAPurposes;
            // Game seconds needed per point of the AIP floor, by difficulty: below 7 uses 360 + 51
            // * (7 - d), so d = 5 gives 462. Exactly 7 gives 360. Above 7 and below 9 uses 360 +
            // 60 * (7 - d), so d = 8 gives 300. Difficulty 9 and up uses 240 + 120 * (9 - d), so d
            // = 9 gives 240 and d = 10 gives 120.
            if ( this.AIDifficulty < 7 )
            {
                numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 360 + ( (FInt)51 * ( (FInt)7 - this.AIDifficulty ) ).IntValue ;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    tempBuffer_WaveTimeOrCPACalculation.Add( "since diff < 7, numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 360 + ( (FInt)51 * ( (FInt)7 - this.AIDifficulty ) ).IntValue = " )
                                                        .Add( numberOfSecondsPerPointOfMinimumAIPForCPAPurposes ).Add( Environment.NewLine );
            }
            else if ( this.AIDifficulty == 7 )
            {
                numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 360 ;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    tempBuffer_WaveTimeOrCPACalculation.Add( "since diff == 7, numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = " )
                                                        .Add( numberOfSecondsPerPointOfMinimumAIPForCPAPurposes ).Add( Environment.NewLine );
            }
            else if ( this.AIDifficulty < 9 )
            {
                numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 360 + ( (FInt)60 * ( (FInt)7 - this.AIDifficulty ) ).IntValue ;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    tempBuffer_WaveTimeOrCPACalculation.Add( "since diff > 7 but <= 9, numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 360 + ( (FInt)60 * ( (FInt)7 - this.AIDifficulty ) ).IntValue = " )
                                                        .Add( numberOfSecondsPerPointOfMinimumAIPForCPAPurposes ).Add( Environment.NewLine );
            }
            else
            {
                numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 240 + ( (FInt)120 * ( (FInt)9 - this.AIDifficulty ) ).IntValue ;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    tempBuffer_WaveTimeOrCPACalculation.Add( "since diff > 9, numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = 240 + ( (FInt)120 * ( (FInt)9 - this.AIDifficulty ) ).IntValue = " )
                                                        .Add( numberOfSecondsPerPointOfMinimumAIPForCPAPurposes ).Add( Environment.NewLine );
            }

            // Example: at game second 7200 and difficulty 7, the floor is 7200 / 360 = 20 AIP.
            int minimumAIPForCPAPurposes = Game.Instance.GameSecond / numberOfSecondsPerPointOfMinimumAIPForCPAPurposes;

            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                tempBuffer_WaveTimeOrCPACalculation.Add( "minimumAIPForCPAPurposes = Game.Instance.GameSecond / numberOfSecondsPerPointOfMinimumAIPForCPAPurposes = " )
                                                    .Add( minimumAIPForCPAPurposes ).Add( Environment.NewLine );

            // The effective AIP becomes whichever is larger, the actual AIP or the time floor, so
            // a long game guarantees CPA growth even if AIP stays low.
            if ( minimumAIPForCPAPurposes > effectiveAIPForCPAPurposes ) //if the AIP would be lower than minimum AIP, bump up and use the minimum aip instead of the AIP
                effectiveAIPForCPAPurposes = minimumAIPForCPAPurposes;

            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                tempBuffer_WaveTimeOrCPACalculation.Add( "effectiveAIPForCPAPurposes = Max(effectiveAIPForCPAPurposes,minimumAIPForCPAPurposes) = " )
                                                    .Add( effectiveAIPForCPAPurposes ).Add( Environment.NewLine );


            //Logic for how it's different than the regular wave logic
            FInt difficultyFactor = ( this.AIDifficulty * this.GetHandicapMultiplier(false) ) / ( 13 - this.AIDifficulty );

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("difficultyFactor = ( this.AIDifficulty * this.GetHandicapMultiplier() ) / ( 13 - this.AIDifficulty ) : ")
                                                    .Add(difficultyFactor.ReadableString)
                                                    .Add(Environment.NewLine);

            FInt aiTypeFactor = this.AITypeData.CPASizeMultiplier;

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("aiTypeFactor = ")
                                                    .Add(aiTypeFactor.ReadableString)
                                                    .Add(Environment.NewLine);

            // Example: difficulty 7 gives 1 + 14 / 21 ≈ 1.667, and difficulty 10 gives 1 + 20 / 12
            // ≈ 2.667.
            FInt simulateMaxTimeWaveFactor = Mat.One + ( ( this.AIDifficulty * 2 ) / ( (14- this.AIDifficulty) * 3 ) );

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("simulateMaxTimeWaveFactor = Mat.One + ( ( this.AIDifficulty * 2 ) / ( ( 14 - this.AIDifficulty ) * 3 ) ) : ")
                                                    .Add(simulateMaxTimeWaveFactor.ReadableString)
                                                    .Add(Environment.NewLine);

            FInt simulateDoubleWaveFactor = (FInt)2;

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("simulateDoubleWaveFactor = ")
                                                    .Add(simulateDoubleWaveFactor.ReadableString)
                                                    .Add(Environment.NewLine);

            FInt simulateDifficultySpecificWaveSizeMultiplier = this.GetDifficultySpecificWaveSizeMultiplier();

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("simulateDifficultySpecificWaveSizeMultiplier = ")
                                                    .Add(simulateDifficultySpecificWaveSizeMultiplier.ReadableString)
                                                    .Add(Environment.NewLine);

            int humanHomeworldCount = Game.Instance.GetOriginalNumberOfHumanHomeworlds();
            // This works out to the original number of human homeworlds itself, so 1 homeworld
            // gives 1 and 3 homeworlds give 3.
            FInt humanHomeworldCountMultiplier = Mat.One + ( (FInt)( humanHomeworldCount - 1 ) );

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("humanHomeworldCountMultiplier = Mat.One + (FInt)( humanHomeworldCount - 1 ) = ")
                                                    .Add(humanHomeworldCountMultiplier.ReadableString)
                                                    .Add(Environment.NewLine);

            // Example: AIP 100 at difficulty 7, handicap 1, type factor 1 and one homeworld gives
            // 100 * 1.167 * 1.667 * 2 * 2.25 ≈ 875 ships before the cap-scale shift.
            int numberOfShips = ( ( (FInt)effectiveAIPForCPAPurposes )
                                   * difficultyFactor
                                   * aiTypeFactor
                                   * simulateMaxTimeWaveFactor
                                   * simulateDoubleWaveFactor
                                   * simulateDifficultySpecificWaveSizeMultiplier
                                   * humanHomeworldCountMultiplier ).IntValue ;

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("numberOfShips (before applying cap-scale) = ( (FInt)effectiveAIPForCPAPurposes * difficultyFactor * aiTypeFactor * simulateMaxTimeWaveFactor * simulateDoubleWaveFactor * simulateDifficultySpecificWaveSizeMultiplier * humanHomeworldCountMultiplier ).IntValue = ")
                                                    .Add(numberOfShips)
                                                    .Add(Environment.NewLine);

            // Normal halves the count, Low quarters it and UltraLow divides it by eight, dropping
            // any remainder. Other scale types keep the full count. Example: 875 on Normal becomes
            // 437.
            switch ( Game.Instance.Options.UnitCapScale.Type )
            {
                case UnitCapScaleType.Normal: numberOfShips >>= 1; break;
                case UnitCapScaleType.Low: numberOfShips >>= 2; break;
                case UnitCapScaleType.UltraLow: numberOfShips >>= 3; break;
            }

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                tempBuffer_WaveTimeOrCPACalculation.Add("numberOfShips (after applying cap-scale) = ")
                                                    .Add(numberOfShips)
                                                    .Add(Environment.NewLine);

            // Every 5 points of donated surplus strength add one ship, and the whole surplus is
            // reset, so it is spent on this single computation.
            if ( this.SurplusCPAStrengthDonatedFromReinforcements > Mat.Zero )
            {
                numberOfShips += ( this.SurplusCPAStrengthDonatedFromReinforcements / 5 ).IntValue;
                this.SurplusCPAStrengthDonatedFromReinforcements = Mat.Zero;

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempBuffer_WaveTimeOrCPACalculation.Add(Environment.NewLine)
                                                        .Add( "since player.SurplusCPAStrengthDonatedFromReinforcements > 0 (from donated reinforcement budget that couldn't be used due to capping) :" )
                                                        .Add( Environment.NewLine )
                                                        .Add( "waveStrength += this.SurplusCPAStrengthDonatedFromReinforcements / 5 = " )
                                                        .Add( numberOfShips );
                }
            }

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                Configuration.WriteToInfoFile("LogicLog_AIMechanic_Waves_MainThread.txt",
                                                "Triggering CPA (always from first AI); Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine
                                                + tempBuffer_WaveTimeOrCPACalculation.ToString());

            // Clearing the buffer after writing the log keeps this CPA trace from leaking into the
            // next log entry.
            tempBuffer_WaveTimeOrCPACalculation.Clear(); 

            return numberOfShips;
        }

        /// <summary>
        /// Picks the delay before the next CPA. The delay starts at 24 * (15 - difficulty) * 60
        /// seconds and grows in 90-second steps until a random roll below three times that minimum
        /// falls under it. Setting continueBuilding to true ends the loop.
        /// </summary>
        private int ComputeNextCrossPlanetAnnounceInterval()
        {
            //CPA INTERVAL
            int minInterval = ( (FInt)24 *(FInt) (15 - this.AIDifficulty) * (FInt)60 ).IntValue;
            int minIntervalExtraCheckIncrement = 90;

            bool continueBuilding = false;
            int builtInterval = minInterval;

            //this uses a system that is kind of like the "keep it going" you see in blackjack
            //where there's a pleasant little chance to keep building anyway if the roll worked out
            //up until a certain point
            //so it can never be *super* far off, but most of the time should be close enough

            while (!continueBuilding)
            {
                builtInterval += minIntervalExtraCheckIncrement;

                // The roll uses the game's simulation random source, and its upper bound is three
                // times the minimum. Once builtInterval reaches that bound every roll succeeds.
                // The result therefore lies between the minimum plus 90 and roughly three times
                // the minimum, with early stops being likely, since the first roll succeeds about
                // one time in three.
                int roll = Game.Instance.GameRandomSim.Next(0, minInterval * 3);

                if (roll < builtInterval)
                    continueBuilding = true;
            }

            return builtInterval;
        }

        /// <summary>
        /// Returns the absolute game second at which a CPA hits. It is now plus twice
        /// (MAX_AI_PROGRESS_FLOOR plus 30 seconds per difficulty point below 10), scaled by the
        /// same plot-logic multiplier that stretches the CPA interval.
        /// </summary>
        public int ComputeWarningTimeForCPA()
        {
            return Game.Instance.GameSecond
                + ( ( MAX_AI_PROGRESS_FLOOR + ( ( 10 - this.AIDifficulty ) * 30 ) ) * 2
                       * AIPlotLogic_Shark_B.Instance.GetCPAWarningTimeAndAnnounceIntervalMultiplier() ).IntValue;
        }

        /// <summary>
        /// Maps difficulty to a stepped wave-size multiplier. The comparisons are made against
        /// fractional difficulties such as FromParts(7, 300), so in-between difficulties get their
        /// own steps. The first bracket that the difficulty fits under wins. For example,
        /// difficulty 7.5 falls past 7.3 and into the FromParts(2, 750) bracket, and anything above
        /// FromParts(9, 800) gets FromParts(12, 000).
        /// </summary>
        public FInt GetDifficultySpecificWaveSizeMultiplier()
        {
            FInt simulateDifficultySpecificWaveSizeMultiplier;
            if ( this.AIDifficulty <= 3 )
                simulateDifficultySpecificWaveSizeMultiplier = Mat.One;
            else if ( this.AIDifficulty <= 4 )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 1, 500 );
            else if ( this.AIDifficulty <= 5 )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 1, 750 );
            else if ( this.AIDifficulty <= 6 )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 2, 000 );
            else if ( this.AIDifficulty <= 7 )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 2, 250 );
            else if ( this.AIDifficulty <= FInt.FromParts( 7, 300 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 2, 500 );
            else if ( this.AIDifficulty <= FInt.FromParts( 7, 600 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 2, 750 );
            else if ( this.AIDifficulty <= 8 )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 3, 000 );
            else if ( this.AIDifficulty <= FInt.FromParts( 8, 300 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 3, 750 );
            else if ( this.AIDifficulty <= FInt.FromParts( 8, 600 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 4, 500 );
            else if ( this.AIDifficulty <= 9 )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 6, 000 );
            else if ( this.AIDifficulty <= FInt.FromParts( 9, 300 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 7, 800 );
            else if ( this.AIDifficulty <= FInt.FromParts( 9, 600 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 9, 600 );
            else if ( this.AIDifficulty <= FInt.FromParts( 9, 800 ) )
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 10, 800 );
            else
                simulateDifficultySpecificWaveSizeMultiplier = FInt.FromParts( 12, 000 );

            return simulateDifficultySpecificWaveSizeMultiplier;
        }
        #endregion CheckForCPA

        #region CheckFor_____Spawn
        /// <summary>
        /// Spawns human marauders on a contested planet once enough periodic checks have built up
        /// MarauderCounter. The planet chosen is the one whose military ratio the counter can
        /// afford and which has the lowest ratio. A forced spawn skips the intensity, timing and
        /// counter gates, but it still needs a valid target planet.
        /// </summary>
        private void CheckForMarauderSpawn()
        {
            bool marauderForceSpawn = this.ForceMarauderSpawnOnNextCheck;
            this.ForceMarauderSpawnOnNextCheck = false;
            if ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.HumanMarauders] >= 1
                || marauderForceSpawn )
            {
                // Intensity 1 to 10 maps to a check interval from 320 down to 20 seconds. Any
                // other value, such as zero for a forced spawn, keeps 80.
                int frequency = 80;
                switch ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.HumanMarauders] )
                {
                    case 1: frequency = 320; break;
                    case 2: frequency = 240; break;
                    case 3: frequency = 160; break;
                    case 4: frequency = 80; break;
                    case 5: frequency = 70; break;
                    case 6: frequency = 60; break;
                    case 7: frequency = 50; break;
                    case 8: frequency = 40; break;
                    case 9: frequency = 30; break;
                    case 10: frequency = 20; break;
                }
                if ( Game.Instance.GameSecond % frequency == 0
                    || marauderForceSpawn )
                {
                    int chance = 1;
                    // The counter gains exactly 1 per check and is capped at 40 below difficulty
                    // 9, or at 80 otherwise. Example: at intensity 1 the first spawn needs 40
                    // checks, which is 40 * 320 = 12800 seconds.
                    this.MarauderCounter += chance;
                    int spawnOffset = this.AIDifficulty < 9 ? 40 : 80;
                    int spawnThreshold = spawnOffset;
                    if ( this.MarauderCounter > spawnThreshold ) this.MarauderCounter = spawnThreshold; //cap it

                    // The +400 is added after the cap, so a forced spawn can afford any planet
                    // ratio likely to come up.
                    if ( marauderForceSpawn )
                        this.MarauderCounter += 400; //force it!

                    if ( this.MarauderCounter >= spawnOffset
                        || marauderForceSpawn )
                    {
                        Planet targetPlanet = null;

                        //have to scan every planet to check this; probably should only do this infrequently
                        int bestMilitaryRatio = 1000000;
                        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            Planet planet = Game.Instance.planets[i];
                            // Only owned planets count. Obstacles, offroad planets, player home
                            // planets and core AI planets are never targets.
                            if ( planet.ControllingPlayer < 0
                                || planet.IsObstacle
                                || planet.IsOffroad )
                            {
                                continue; //not this one
                            }
                            if ( planet.PlayerHomePlanet >= 0
                                || planet.IsCoreAIPlanet )
                            {
                                continue; //not valid at all
                            }
                            PlanetUnitRollup roll = planet.TeamUnits[1];
                            // On this AI's team's own planets, at least 100 enemy human military
                            // units must be present. On any other owner's planet, at least 10 of
                            // this AI's allied military units are needed instead.
                            if ( planet.ControllingPlayer < 0 || AreSameTeam( planet.ControllingPlayer, this.Number ) )
                            {
                                //if this is controlled by us, or unclaimed 
                                // then we want to have a real CLEAR enemy immense military superiority over allies
                                if ( roll.EnemyHumanMilitaryUnits.Count < 100 )
                                    continue; //not valid
                            }
                            else
                            {
                                //if controlled by the enemy
                                // then let's do it on any planet, to make some magic occur and we want to balance military roughly equally
                                if ( roll.AlliedMilitary.Count < 10 )
                                    continue; //not valid
                            }

                            int planetRatio;

                            // The ratio is the larger of the two military counts, capped at four
                            // times the smaller one, then divided by 8. Example: 200 enemy against
                            // 30 allied is capped to 120 and then becomes 15.
                            if ( roll.EnemyMilitary.Count > roll.AlliedMilitary.Count )
                            {
                                planetRatio = roll.EnemyMilitary.Count;
                                if ( planetRatio > ( roll.AlliedMilitary.Count << 2 ) ) planetRatio = ( roll.AlliedMilitary.Count << 2 ); //cap it
                            }
                            else
                            {
                                planetRatio = roll.AlliedMilitary.Count;
                                if ( planetRatio > ( roll.EnemyMilitary.Count << 2 ) ) planetRatio = ( roll.EnemyMilitary.Count << 2 ); //cap it
                            }
                            planetRatio >>= 3;

                            // The ratio is scaled back up for smaller unit caps: doubled on
                            // Normal, times 4 on Low, times 8 on UltraLow. In the example, 15
                            // becomes 30 on Normal.
                            switch ( Game.Instance.Options.UnitCapScale.Type )
                            {
                                case UnitCapScaleType.Normal: planetRatio <<= 1; break;
                                case UnitCapScaleType.Low: planetRatio <<= 2; break;
                                case UnitCapScaleType.UltraLow: planetRatio <<= 3; break;
                            }

                            if ( planetRatio < 0 ) planetRatio = -planetRatio; //absolute

                            // The first candidate is always taken. A later planet replaces it only
                            // if the counter can afford its ratio and either its ratio is lower or
                            // the current best is not affordable. Example with counter 40: an
                            // unaffordable 60 is replaced by 30, then by 20, and a later 35 does
                            // not replace it.
                            if ( targetPlanet == null || ( planetRatio <= this.MarauderCounter && ( planetRatio < bestMilitaryRatio || bestMilitaryRatio > this.MarauderCounter ) ) )
                            {
                                targetPlanet = planet;
                                bestMilitaryRatio = planetRatio; //this is a better one, because lower
                            }
                        }

                        if ( targetPlanet != null )
                            this.SpawnMarauders( targetPlanet, ref this.MarauderCounter, bestMilitaryRatio, ( 400 ) * ( 400 ) );
                    }
                }
            }
        }

        /// <summary>
        /// Spawns resistance fighters where this AI's allied military already outnumbers a sizable
        /// enemy force and the per-planet ship caps still leave room for more. The planet with the
        /// largest usable allied surplus wins. ResistanceFighterCounter builds up faster at higher
        /// AI tech levels.
        /// </summary>
        private void CheckForResistanceSpawn()
        {
            bool resistanceForceSpawn = this.ForceResistanceSpawnOnNextCheck;
            this.ForceResistanceSpawnOnNextCheck = false;
            if ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.HumanResistanceFighters] >= 1
                || resistanceForceSpawn )
            {
                int frequency = 80;
                switch ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.HumanResistanceFighters] )
                {
                    case 1: frequency = 320; break;
                    case 2: frequency = 240; break;
                    case 3: frequency = 160; break;
                    case 4: frequency = 80; break;
                    case 5: frequency = 70; break;
                    case 6: frequency = 60; break;
                    case 7: frequency = 50; break;
                    case 8: frequency = 40; break;
                    case 9: frequency = 30; break;
                    case 10: frequency = 20; break;
                }
                if ( Game.Instance.GameSecond % frequency == 0
                    || resistanceForceSpawn )
                {
                    // Each check adds AITechLevel to the counter, capped at 3.
                    int chance = 1;
                    chance += this.AITechLevel - 1;
                    if ( chance > 3 ) chance = 3; //cap it
                    this.ResistanceFighterCounter += chance;
                    // The counter is capped at twice spawnMax, which is 80 or 160. A spawn happens
                    // once the counter reaches a random roll between spawnMin and spawnMax, so the
                    // moment varies from one spawn to the next.
                    int spawnMin = this.AIDifficulty < 8 ? 10 : 20;
                    int spawnMax = this.AIDifficulty < 8 ? 40 : 80;
                    int spawnThreshold = spawnMax << 1;
                    if ( this.ResistanceFighterCounter > spawnThreshold ) this.ResistanceFighterCounter = spawnThreshold; //cap it

                    if ( resistanceForceSpawn )
                        this.ResistanceFighterCounter += 400; //force it!

                    if ( this.ResistanceFighterCounter >= Game.Instance.GameRandomSim.Next( spawnMin, spawnMax )
                        || resistanceForceSpawn )
                    {
                        Planet targetPlanet = null;
                        int bestDiff = 0;
                        Buy buy = this.AIBuyCategoriesBase[(int)BuyCategory.MassManufacturing];
                        // With no mass-manufacturing unit types to buy there is nothing to spawn.
                        // Returning here keeps the counter for later checks.
                        if ( buy.SubTypes.Count == 0 ) return; //nothing to do

                        //early detection of planets we should not bother evaluating
                        int modifiedMinUnitLevel = 300;
                        int modifiedMaxUnitLevel = 400;
                        int modifiedExistingFightersTooLargeThreshold = this.ResistanceFighterCounter;
                        int modifiedLargestPossibleRemainingRoomThreshold = this.ResistanceFighterCounter * 8;
                        switch ( Game.Instance.Options.UnitCapScale.Type )
                        {
                            case UnitCapScaleType.Normal:
                                modifiedMinUnitLevel >>= 1;
                                modifiedMaxUnitLevel >>= 1;
                                modifiedLargestPossibleRemainingRoomThreshold >>= 1;
                                break;
                            case UnitCapScaleType.Low:
                                modifiedMinUnitLevel >>= 2;
                                modifiedMaxUnitLevel >>= 2;
                                modifiedLargestPossibleRemainingRoomThreshold >>= 2;
                                break;
                            case UnitCapScaleType.UltraLow:
                                modifiedMinUnitLevel >>= 3;
                                modifiedMaxUnitLevel >>= 3;
                                modifiedLargestPossibleRemainingRoomThreshold >>= 3;
                                break;
                        }
                        
                        
                        
                        //have to scan every planet to check this; probably should only do this infrequently
                        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            Planet planet = Game.Instance.planets[i];
                            // Obstacles, offroad planets, planets that were originally home
                            // planets and core AI planets are skipped.
                            if ( planet.IsObstacle
                                || planet.IsOffroad )
                            {
                                continue; //not this one
                            }
                            if ( planet.WasOriginallyHomePlanet
                                || planet.IsCoreAIPlanet )
                            {
                                continue; //not valid at all
                            }
                            PlanetUnitRollup roll = planet.TeamUnits[1];
                            int alliedCount = roll.AlliedMilitary.Count;
                            int enemyCount = roll.EnemyMilitary.Count;

                            // Both forces must be large and the allies must strictly outnumber the
                            // enemy. A tie is rejected.
                            if ( enemyCount < modifiedMaxUnitLevel )
                                continue; //not enough enemy military here

                            if ( alliedCount < modifiedMinUnitLevel )
                                continue; //not enough allied military here

                            if ( alliedCount <= enemyCount )
                                continue; //allies must already outnumber the enemy

                            int diff = alliedCount - enemyCount;
                            //skip this one if the allied surplus is already too large
                            if ( diff > modifiedExistingFightersTooLargeThreshold + modifiedLargestPossibleRemainingRoomThreshold )
                                continue;

                            //another predicate is that we have at least one actual slot left to stuff a unit into
                            int readyCount = 0;
                            foreach ( ForegroundObjectType subType in buy.SubTypes )
                            {
                                // Free build slots are each unit type's per-planet cap, taken at
                                // the CMk3 core level, minus this AI's ships of that type already
                                // on the planet. Types that are already full add nothing rather
                                // than subtracting.
                                int readyToBuild = this.UnitTypes[(int)subType].Immutable.GetEffectiveAIPerPlanetShipCap( (int)OrbitalAICoreLevel.CMk3 ); // be optimistic and assume guardians have been upgraded to cmk3
                                readyToBuild -= roll.GetNumberOfAlliedShipsOfType( subType );
                                if ( readyToBuild > 0 )
                                    readyCount += readyToBuild;
                            }
                            if ( readyCount <= 0 )
                                continue; //no more legal builds

                            // The surplus used for ranking is limited to the free slots, so a
                            // planet cannot win on a margin it could not fill.
                            if ( diff > readyCount )
                                diff = readyCount; //cap off by the number of new legal slots you should spawn

                            // The highest surplus wins. Ties keep the earlier planet because the
                            // comparison is strict.
                            if ( targetPlanet == null || diff > bestDiff )
                            {
                                targetPlanet = planet;
                                bestDiff = diff; //this is a better one, because higher
                            }
                        }

                        if ( targetPlanet != null )
                            this.SpawnResistanceFighters( targetPlanet, ref this.ResistanceFighterCounter, bestDiff, ( 400 ) * ( 400 ) );
                    }
                }
            }
        }

        private void CheckForPreservationWardenSpawn()
        {
            // The force flag here is a local constant of false, so spawning depends only on the
            // option and the counter.
            bool preservationWardenForceSpawn = false;
            if ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulPreservationWardens] >= 1
                || preservationWardenForceSpawn )
            {
                // Intensity 1 to 10 maps to check intervals from 100 down to 7 seconds, and any
                // other value keeps 25.
                int frequency = 25;
                switch ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulPreservationWardens] )
                {
                    case 1: frequency = 100; break;
                    case 2: frequency = 75; break;
                    case 3: frequency = 50; break;
                    case 4: frequency = 25; break;
                    case 5: frequency = 22; break;
                    case 6: frequency = 19; break;
                    case 7: frequency = 16; break;
                    case 8: frequency = 13; break;
                    case 9: frequency = 10; break;
                    case 10: frequency = 7; break;
                }
                if ( Game.Instance.GameSecond % frequency == 0
                    || preservationWardenForceSpawn )
                {
                    // The counter grows by the last recorded number of human-controlled extractors
                    // at each check. Example: 5 extractors checked every 25 seconds reach 1300
                    // after 260 checks, which is 6500 seconds.
                    this.PreservationWardenCounter += Game.Instance.LastNumberOfHumanControlledExtractors;
                    int spawnThreshold = 1300; // dragon eggs at 500 if you need a match
                    if ( this.PreservationWardenCounter >= spawnThreshold
                        || preservationWardenForceSpawn )
                    {
                        // The candidate list is a shared field. It is cleared before use and again
                        // after the pick, so no stale planets carry over.
                        CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Clear();
                        Planet planet = null;
                        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                        {
                            planet = Game.Instance.planets[i];
                            // Candidates must be non-obstacle, non-offroad planets whose
                            // controlling player number is at least 8, and each must be a player
                            // home planet or a core AI planet.
                            if ( planet.ControllingPlayer < 8
                                || planet.IsObstacle
                                || planet.IsOffroad )
                            {
                                continue; //not this one
                            }
                            if ( planet.PlayerHomePlanet >= 0
                                || planet.IsCoreAIPlanet )
                            {
                                CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Add( planet );
                            }
                        }
                        // With no candidates the method returns without spending the counter, so
                        // the next check will try again straight away.
                        if ( CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Count == 0 )
                            return;
                        Planet targetPlanet;
                        // With several candidates, one is picked uniformly with the simulation
                        // random source.
                        if ( CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Count == 1 )
                            targetPlanet = CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets[0];
                        else
                            targetPlanet = CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets[Game.Instance.GameRandomSim.Next( 0, CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Count )];
                        CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets.Clear();

                        // One warden is bought per whole unit of the total special difficulty
                        // modifier. A value of zero buys none, but the counter is still reduced
                        // below.
                        int spawns = Game.Instance.Options.TotalSpecialDifficultyModifier.IntValue;
                        for ( int i = 0; i < spawns; i++ )
                        {
                            // Only the host issues the buy commands. The position offsets come
                            // from the non-sim random source and are sent inside each command, so
                            // they are not drawn during simulation.
                            if ( Game.Instance.IsGameHostNonSim ) //write only on host client
                            {
                                GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                                command.Fill( -1, (int)ForegroundObjectType.MinorDefender_Mkz, this.Number, targetPlanet.PlanetNumber, //planet at which the unit is to be bought at
                                    Configuration.NonSimRandom.Next( 4000, 10000 ), //xOffset
                                    Configuration.NonSimRandom.Next( 4000, 10000 ), //yOffset
                                    -1
                                );
                                Game.Instance.RequestGameCommand( command );
                            }
                        }


                        // Each spawn costs one threshold's worth of counter, and any remainder
                        // carries over. The clamp keeps the counter from going below zero.
                        this.PreservationWardenCounter -= spawnThreshold;

                        if ( this.PreservationWardenCounter < 0 )
                            this.PreservationWardenCounter = 0; //don't let a large remainder carry forth


                    }
                }
            }
        }

        /// <summary>
        /// Spawns Neinzul roaming enclaves after an intensity-dependent startup delay. Each check
        /// after the delay increments RoamingEnclaveCounter, and a spawn happens once the counter
        /// reaches a random roll between 25 and 37.
        /// </summary>
        private void CheckForRoamingEnclaveSpawn()
        {
            bool roamingEnclaveForceSpawn = this.ForceRoamingEnclaveSpawnOnNextCheck;
            this.ForceRoamingEnclaveSpawnOnNextCheck = false;
            if ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulRoamingEnclaves] >= 1
                || roamingEnclaveForceSpawn )
            {
                int faction = Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulRoamingEnclaves];
                int frequency = 75;
                switch ( faction )
                {
                    case 1: frequency = 300; break;
                    case 2: frequency = 225; break;
                    case 3: frequency = 150; break;
                    case 4: frequency = 75; break;
                    case 5: frequency = 66; break;
                    case 6: frequency = 57; break;
                    case 7: frequency = 48; break;
                    case 8: frequency = 39; break;
                    case 9: frequency = 30; break;
                    case 10: frequency = 21; break;
                }
                if ( Game.Instance.GameSecond % frequency == 0
                    || roamingEnclaveForceSpawn )
                {
                    // Startup delay is 14 * (10 - intensity) minutes in seconds. Example:
                    // intensity 4 waits 5040 seconds, intensity 10 waits 0, and a forced spawn at
                    // intensity 0 would wait 8400 but skips the wait anyway.
                    int minSecondsToWait = ( (FInt)14 * ( (FInt)10 - (FInt)faction ) * (FInt)60 ).IntValue;

                    if ( Game.Instance.GameSecond > minSecondsToWait
                        || roamingEnclaveForceSpawn )
                    {
                        this.RoamingEnclaveCounter++;
                        int checkMinValueForSpawnAtThisFrequency = 25;
                        int checkMaxValueForSpawnAtThisFrequency = 37;
                        // Example: at intensity 4 with 75-second checks, spawns come between 25 *
                        // 75 = 1875 and 37 * 75 = 2775 seconds after counting starts, as the log
                        // text below reports.
                        int randomResult = Game.Instance.GameRandomSim.Next( checkMinValueForSpawnAtThisFrequency, checkMaxValueForSpawnAtThisFrequency );

                        // The flag holds GetPopulationCapAllowsMoreFriendlyEnclaves' result as it
                        // is. Further down, a true value is what lets the human-allied enclave
                        // spawn.
                        bool noMoreFriendlyEnclaves = MinorFactionLogic_RoamingEnclaves.Instance.GetPopulationCapAllowsMoreFriendlyEnclaves();

                        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                        {
                            // A fresh buffer is built here so the shared wave or CPA buffer is
                            // left alone.
                            ZenmevelCharacterBuffer rollLogger = new ZenmevelCharacterBuffer();
                            rollLogger.Add( "Doing check-for-spawn" )
                                .Add( "; Game Time: " ).Add( Configuration.ToTimespanString( Game.Instance.GameSecond ) ).Add( Environment.NewLine )
                                .Add( "due to faction intensity " ).Add( faction ).Add( " checks are being done every " ).Add( frequency ).Add( " seconds" ).Add( Environment.NewLine )
                                .Add( "minimum number of checks per spawn:" ).Add( checkMinValueForSpawnAtThisFrequency ).Add( Environment.NewLine )
                                .Add( "maximum number of checks per spawn:" ).Add( checkMaxValueForSpawnAtThisFrequency ).Add( Environment.NewLine )
                                .Add( "so minimum wait between spawns is:" ).Add( Configuration.ToTimespanString( checkMinValueForSpawnAtThisFrequency * frequency ) ).Add( Environment.NewLine )
                                .Add( "and maximum wait between spawns is:" ).Add( Configuration.ToTimespanString( checkMaxValueForSpawnAtThisFrequency * frequency ) ).Add( Environment.NewLine )
                                .Add( "number of checks since last spawn:" ).Add( this.RoamingEnclaveCounter ).Add( Environment.NewLine )
                                .Add( "random roll between min and max value:" ).Add( randomResult ).Add( Environment.NewLine )
                                .Add( "is number of checks >= random roll, and thus we do the spawn?:" ).Add( this.RoamingEnclaveCounter >= randomResult ).Add( Environment.NewLine )
                            ;
                            rollLogger.Add( "friendly-enclave-pop-cap: " );
                            if ( noMoreFriendlyEnclaves ) rollLogger.Add( "not" );
                            rollLogger.Add( " preventing friendly spawn because current friendly population is " )
                                .Add( MinorFactionLogic_RoamingEnclaves.Instance.LastFriendlyEnclaveCount )
                                .Add( " and pop-cap is " )
                                .Add( MinorFactionLogic_RoamingEnclaves.Instance.GetFriendlyEnclavePopulationCap().ReadableString );
                            Configuration.WriteToInfoFile( "LogicLog_MinorFaction_RoamingEnclaves.txt", rollLogger.ToString() );
                        }

                        if ( this.RoamingEnclaveCounter >= randomResult
                            || roamingEnclaveForceSpawn )
                        {
                            // A forced spawn skips the enemy-to-all and AI-allied enclaves and can
                            // only produce the human-allied one. An unforced spawn always produces
                            // the first two.
                            if ( !roamingEnclaveForceSpawn )
                            {
                                Helper_SpawnRoamingEnclave( MinorFactionStance.EnemyToAll, ForegroundObjectType.NeinzulRoamingEnclaveEnemyToAll, 0 );
                                Helper_SpawnRoamingEnclave( MinorFactionStance.AIAlly, ForegroundObjectType.NeinzulRoamingEnclaveAIAlly, 8 );
                            }
                            // The human-allied enclave spawns only when the population-cap flag is
                            // true, whether or not the spawn was forced.
                            if ( noMoreFriendlyEnclaves )
                                Helper_SpawnRoamingEnclave( MinorFactionStance.PlayerAlly, ForegroundObjectType.NeinzulRoamingEnclaveHumanAlly, 0 );
                        }
                    }
                }
            }
        }
        #endregion CheckFor_____Spawn
    }
