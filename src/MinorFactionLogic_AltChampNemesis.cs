/*
 * Counts up toward periodic waves of AI hero ships aimed at the human home command station, and
 * also slowly accrues progress toward single hero ships bought at the AI homeworlds.
 * PerformPerGameSecondMainThreadLogic checks options, game time and the warp grid, then runs
 * CheckForOffensiveNemesisSpawn and CheckForNemesisExo in that order. The wave counter and its
 * threshold are passed by ref into the static wave and alert methods. Those methods consult
 * MinorFactionLogic_BrokenGolems so that a wave can fire on its scheduled second.
 * GetTotalResponseMultiplier scales both spawning paths, which share one static log buffer that is
 * cleared before use and written to a file only when a spawn happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmevel.Universal;
using Zenmevel.HotM.External;

    /// <summary>
    /// Holds this faction's counters in one shared instance; the private constructor leaves
    /// Instance as the only object.
    /// </summary>
    public class MinorFactionLogic_AltChampNemesis
    {
        #region Instance and Construction/Destruction, plus Serialization
        public static MinorFactionLogic_AltChampNemesis Instance = new MinorFactionLogic_AltChampNemesis();
        private MinorFactionLogic_AltChampNemesis()
        {
        }

        /// <summary>
        /// Must restore the same defaults as the field initializers, because the single static
        /// instance carries its fields from one game into the next.
        /// </summary>
        public void PerformClearEntireGameLogic()
        {
            this.AccumulatedEventWaveCounter = 0;
            this.NextRawEventWaveSize = StartingRawEventWaveSize;
            this.SavedProgressForOffensiveNemesisSpawns = Mat.Zero;
            loggingBuffer.Clear();
        }
        /// <summary>
        /// The threshold starts at 26000 and grows by a quarter after each wave, clamped at 110000:
        /// 26000, then 32500, then 40625 and so on.
        /// </summary>
        private const int StartingRawEventWaveSize = 26000;
        private const int MaximumAllowableRawEventWaveSize = 110000;
        /// <summary>
        /// Raised once a game minute by the effective AIP. A wave fires once it reaches
        /// NextRawEventWaveSize, and launching subtracts the spent budget, which can leave it
        /// negative.
        /// </summary>
        private int AccumulatedEventWaveCounter = 0;
        private int NextRawEventWaveSize = StartingRawEventWaveSize;
        /// <summary>
        /// Fixed-point progress toward the next offensive spawn. Each second adds the response
        /// multiplier, and every full 5000 is spent on one round of spawns.
        /// </summary>
        private FInt SavedProgressForOffensiveNemesisSpawns = Mat.Zero;

        const int CurrentSerializationVersion = 1;
        /// <summary>
        /// Writes version, counter, threshold and the raw fixed-point spawn progress, comma
        /// separated; ReadStateFromString depends on this exact order.
        /// </summary>
        public void SerializeStateToStringBuilder(StringBuilder Builder)
        {
            Builder.Append(CurrentSerializationVersion);
            Builder.Append(',').Append(this.AccumulatedEventWaveCounter);
            Builder.Append(',').Append(this.NextRawEventWaveSize);
            Builder.Append(',').Append(this.SavedProgressForOffensiveNemesisSpawns.RawValue);
        }

        /// <summary>
        /// Reads fields by position from the layout written above and skips the leading version
        /// field; a string with fewer than four pieces throws.
        /// </summary>
        public void ReadStateFromString(string SerializedString)
        {
            string[] pieces = SerializedString.Split(',');
            this.AccumulatedEventWaveCounter = Convert.ToInt32(pieces[1]);
            this.NextRawEventWaveSize = Convert.ToInt32(pieces[2]);
            // Rebuilds the fixed-point value from the raw long that SerializeStateToStringBuilder
            // wrote.
            this.SavedProgressForOffensiveNemesisSpawns = FInt.Create(Convert.ToInt64(pieces[3]), false);

            // Clamps loaded values: the threshold to the 110000 cap, and the counter to one below
            // the threshold, so loading alone never meets the launch test; a synchronized launch
            // can still fire.
            if (this.NextRawEventWaveSize > MaximumAllowableRawEventWaveSize)
                this.NextRawEventWaveSize = MaximumAllowableRawEventWaveSize;
            if (this.AccumulatedEventWaveCounter >= this.NextRawEventWaveSize)
                this.AccumulatedEventWaveCounter = this.NextRawEventWaveSize - 1;
        }

        #endregion Instance and Construction/Destruction, plus Serialization

        /// <summary>
        /// Called once per game second. Each guard returns before any state changes, so the
        /// counters freeze while the expansion or faction is off, before second 1800 (thirty
        /// minutes), and once the warp grid is shut down.
        /// </summary>
        public void PerformPerGameSecondMainThreadLogic()
        {
            if (!Game.Instance.Options.EnabledExpansions[4])
                return; //must have this expansion!

            // A value of zero or less disables the faction. Otherwise it selects the strength
            // multiplier and, from 5 up, also enables offensive spawns.
            int intensity = Game.Instance.Options.AIMinorFactions[26];
            if (intensity <= 0)
                return;

            if (Game.Instance.GameSecond < 1800) //delay for a little early game money...
                return;

            if (MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown())
                return; //when breakthrough happens, also stop the nemesis exos

            // The offensive check runs first and the wave check second. Each clears the shared log
            // buffer before writing, so neither leaks entries into the other's log.
            this.CheckForOffensiveNemesisSpawn(intensity);

            CheckForNemesisExo(intensity, ref AccumulatedEventWaveCounter, ref NextRawEventWaveSize);
        }

        /// <summary>
        /// Because it is static and takes the counter and threshold by ref, it updates whatever
        /// fields the caller passes; the instance passes its own. It grows the counter, and returns
        /// unless the counter reached the threshold or a synchronized launch is due. Otherwise it
        /// turns the counter into a budget, sizes a nemesis count and sends one pre-composed exo
        /// from each AI homeworld at the home station, then raises the threshold.
        /// </summary>
        public static void CheckForNemesisExo(int intensity, ref int AccumulatedEventWaveCounter, ref int NextRawEventWaveSize)
        {
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Clear();
                loggingBuffer.Add("= CheckForNemesisExo; Game Time: ").Add(Configuration.ToTimespanString(Game.Instance.GameSecond));
                loggingBuffer.Add(Environment.NewLine).Add("intensity: ").Add(intensity);
                loggingBuffer.Add(Environment.NewLine).Add("AccumulatedEventWaveCounter : ").Add(AccumulatedEventWaveCounter);
                loggingBuffer.Add(Environment.NewLine).Add("NextRawEventWaveSize : ").Add(NextRawEventWaveSize);
            }

            // The counter rises only at second 22 of each game minute, by the larger of player 8's
            // effective AIP and the golem minimum. Example: an AIP of 80 against a minimum of 55
            // adds 80 a minute, so reaching 26000 takes 325 minutes.
            if (Game.Instance.GameSecond % 60 == 22)
            {
                Player counterPlayer = Game.Instance.players[8];
                int effectiveAIP = counterPlayer.AIProgressionLevelEffective;
                int effectiveMinimumAIP = MinorFactionLogic_BrokenGolems.GetMinimumEffectiveAIPForGolemOrSpirecraftExo(counterPlayer.AIDifficulty);
                if (effectiveAIP < effectiveMinimumAIP)
                    effectiveAIP = effectiveMinimumAIP;
                // Multiplying by 1.000 leaves the AIP unchanged; IntValue turns the fixed-point
                // product back into an int.
                int eventAttackCounterIncrement = ((FInt)effectiveAIP * FInt.FromParts(1, 000)).IntValue;
                AccumulatedEventWaveCounter += eventAttackCounterIncrement;
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    loggingBuffer.Add(Environment.NewLine).Add("since GameSecond % 22 == 0, AccumulatedEventWaveCounter += eventAttackCounterIncrement ").Add(eventAttackCounterIncrement);
                }
            }

            // Passing true means this holds only on the exact scheduled second, and only with the
            // counter at 60% or more of the threshold, so a partly built wave can launch then.
            bool synchingForCPA = MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA(true, AccumulatedEventWaveCounter, NextRawEventWaveSize);
            // Unlike the golem factions, which need the counter strictly above the threshold, this
            // check also lets the wave fire when the counter equals the threshold.
            if (AccumulatedEventWaveCounter < NextRawEventWaveSize && !synchingForCPA)
            {
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    loggingBuffer.Clear(); //abort, clear logging
                }
                return;
            }

            //they always go after the human home command station
            ForegroundObject target = EventAttackLogic.Instance.GetHumanHomeCommandStation();
            // Returning here leaves the counter and threshold untouched, so the whole check
            // repeats each second until a home station exists.
            if (target == null)
            {
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    loggingBuffer.Clear(); //abort, clear logging
                }
                return;
            }


            #region Channel Accumulated Exo Counter into Nemeses
            // The budget is never less than the threshold, even for an early synchronized launch.
            // Example: counter 15600 and threshold 26000 give a budget of 26000 and leave the
            // counter at -10400, which must be rebuilt before the next wave.
            FInt adjustedExoBudget = (FInt)Math.Max(NextRawEventWaveSize, AccumulatedEventWaveCounter);
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("adjustedExoBudget = Max( NextRawEventWaveSize, AccumulatedEventWaveCounter ) = ").Add(adjustedExoBudget.ReadableString);
            }
            // When the counter exceeded the threshold, the whole counter is spent and it returns
            // to zero.
            AccumulatedEventWaveCounter -= adjustedExoBudget.IntValue; //wipe out count. Furthermore, we now know this value. 
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("AccumulatedEventWaveCounter -= adjustedExoBudget = ").Add(AccumulatedEventWaveCounter);
            }

            // Scales the budget for champions, difficulty, intensity and the early-game ramp.
            // Example: intensity 5, one champion, modifier 1 and past two hours turn 26000 into
            // 28600.
            adjustedExoBudget *= GetTotalResponseMultiplier(intensity);
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("adjustedExoBudget *= this.GetTotalResponseMultiplier( intensity ) = ").Add(adjustedExoBudget.ReadableString);
            }
            #endregion Channel Accumulated Exo Counter into Nemeses
            #region Determine how many nemeses to spawn
            // Fixed unit type indices supply the two wave strengths used in the conversion below.
            FInt strengthPerChampion = DatabaseContent.UnitTypes[1365].GetCostForAIWave();
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("strengthPerChampion = (human shadow frigate).GetCostForAIWave() = ").Add(strengthPerChampion.ReadableString);
            }

            ForegroundUnitType referenceUnitType = DatabaseContent.UnitTypes[901];
            FInt strengthPerReferenceUnit = referenceUnitType.GetCostForAIWave();
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("strengthPerReferenceUnit = (mkI hunter killer).GetCostForAIWave() = ").Add(strengthPerReferenceUnit.ReadableString);
            }

            // The reference unit's exo cost comes from its event attack tier and sub-tier.
            FInt exoCostPerRefernceUnit = (FInt)EventAttackLogic.GetReferenceCostForTier(referenceUnitType.Immutable.EventAttackTier, referenceUnitType.Immutable.EventAttackSubTier);
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("exoCostPerRefernceUnit = (mkI hunter killer).GetReferenceCostForTier() = ").Add(exoCostPerRefernceUnit.ReadableString);
            }

            // Prices one nemesis in exo budget by scaling the reference unit's exo cost by the
            // ratio of the two strengths. Example: a reference cost of 100 and a ratio of 20 give
            // 2000 per nemesis.
            FInt theoreticalExoCostPerChampion = exoCostPerRefernceUnit * (strengthPerChampion / strengthPerReferenceUnit);
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("theoreticalExoCostPerChampion = exoCostPerRefernceUnit * ( strengthPerChampion / strengthPerReferenceUnit ) = ").Add(theoreticalExoCostPerChampion.ReadableString);
            }


            // The result is halved and truncated. A 28600 budget at 2000 each gives 7 per
            // homeworld, and any budget under twice the cost gives 0.
            int championsPerExo = (adjustedExoBudget / theoreticalExoCostPerChampion / 2).IntValue;
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("championsPerExo = ( ( adjustedExoBudget / theoreticalExoCostPerChampion ) / 2 ).IntValue = ").Add(championsPerExo);
            }

            #endregion Determine Many Many Nemesis Wanted
            #region Spawn nemeses
            // Players 8 and 9 each get their own exo of championsPerExo ships. A player without a
            // homeworld is skipped, and the threshold still grows below.
            for ( int i = 8; i <= 9; i++ )
            {
                Player aiPlayer = Game.Instance.players[i];
                Planet myHomeworld = aiPlayer.AIPlayerOnly_GetHomeworld();
                if ( myHomeworld == null )
                    continue;

                // Tallies ships by type, drawing once per nemesis from the simulation random
                // stream; with a count of 0 the lookup stays empty.
                ZenmevelSparseLookup<ForegroundObjectType, int> TypesToQuantity = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
                for ( int z = 0; z < championsPerExo; z++ )
                {
                    ForegroundObjectType steeledType = GetRandomNemesisType();
                    TypesToQuantity[steeledType]++;
                }

                // Both players' exos are aimed at the same home station.
                EventAttackLogic.Instance.TriggerPreComposedExo(myHomeworld, target, TypesToQuantity);
            }
			#endregion Spawn Nemeses
			#region Adjust Count Expectations
			// Grows the threshold by 25% after every launch, and IntValue drops the fraction:
			// 40625 becomes 50781.
			NextRawEventWaveSize = ( (FInt)NextRawEventWaveSize * FInt.FromParts( 1, 250 ) ).IntValue; //increment for next time
			if ( NextRawEventWaveSize > MaximumAllowableRawEventWaveSize )
				NextRawEventWaveSize = MaximumAllowableRawEventWaveSize; //cap
            #endregion

            // The log file is written only on a completed launch; the early returns cleared the
            // buffer instead.
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                Configuration.WriteToInfoFile(@"LogicLog_MinorFaction_AltNemesis.txt", loggingBuffer.ToString());
                loggingBuffer.Clear();
            }
        }

		/// <summary>
		/// Does nothing below intensity 5. Each second the response multiplier is added to the
		/// saved progress, and every full 5000 buys one nemesis at each AI homeworld. Example: a
		/// multiplier of 1.1 gives one round about every 4546 seconds.
		/// </summary>
		private void CheckForOffensiveNemesisSpawn(int intensity)
		{
            if (intensity < 5)
                return;

			if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Clear();
                loggingBuffer.Add("= CheckForOffensiveNemesisSpawn; Game Time: ").Add(Configuration.ToTimespanString(Game.Instance.GameSecond));
                loggingBuffer.Add(Environment.NewLine).Add("intensity: ").Add(intensity);
            }

            FInt progressToAddPerSecond = GetTotalResponseMultiplier(intensity);
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("ProgressToAddPerSecond = GetTotalResponseMultiplier( intensity ) = ").Add(progressToAddPerSecond.ReadableString);
            }

			// Progress carries across seconds and saves, so any remainder under 5000 is kept.
			this.SavedProgressForOffensiveNemesisSpawns += progressToAddPerSecond;
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("SavedProgressForOffensiveNemesisSpawns += ProgressToAddPerSecond = ").Add(SavedProgressForOffensiveNemesisSpawns.ReadableString);
            }

            //Since we do this every second, we should do multiple spawns if we are above the threshold
            int chanceBasedOnBetweenElementsOf2CPCCheck = 5000;
			int howManyNemesisSpawnedThisCheck = 0;
			// The loop spends several thresholds in one call if progress ever exceeds 10000.
			// Subtracting first keeps the remainder, and a player without a homeworld is skipped
			// although the 5000 is still spent.
			while (SavedProgressForOffensiveNemesisSpawns >= chanceBasedOnBetweenElementsOf2CPCCheck)
            {
				howManyNemesisSpawnedThisCheck++;
				SavedProgressForOffensiveNemesisSpawns -= chanceBasedOnBetweenElementsOf2CPCCheck;
                for (int i = 8; i <= 9; i++)
                {
                    Player aiPlayer = Game.Instance.players[i];
					Helper_CheckPlayerForOffensiveNemesisSpawn(aiPlayer);
                }//for player range
			}//while chances for spawns remain
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
				// The file is written only when a spawn happened; the buffer is cleared either
				// way.
				if (howManyNemesisSpawnedThisCheck > 0)
				{
					loggingBuffer.Add(Environment.NewLine).Add("takes ").Add(chanceBasedOnBetweenElementsOf2CPCCheck).Add(" to do one spawn, so triggered ").Add(howManyNemesisSpawnedThisCheck).Add(" times this check.");
					loggingBuffer.Add(Environment.NewLine).Add("SavedProgressForOffensiveNemesisSpawns is now ").Add(SavedProgressForOffensiveNemesisSpawns.ReadableString);
					Configuration.WriteToInfoFile(@"LogicLog_MinorFaction_AltNemesis.txt", loggingBuffer.ToString());
				}
                loggingBuffer.Clear();
            }
        }

        /// <summary>
        /// Multiplies up to four factors, logging each when advanced logging is on: 1 plus 0.142
        /// per extra champion, the special difficulty modifier, the intensity multiplier, and a
        /// linear ramp before two hours. Example: 3 champions, modifier 1, intensity 5 and one hour
        /// in give 1.284 × 1.1 × 0.5, about 0.706.
        /// </summary>
        private static FInt GetTotalResponseMultiplier( int intensity )
        {
            #region Determine Multiplier For Further Guidance On How Many
			FInt multiplier = Mat.One;
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("multiplier = ").Add(multiplier.ReadableString);
            }

			int championCount = OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame();
            if (championCount > 1)
            {
                // With one champion or none this factor stays 1; each champion beyond the first
                // adds 0.142.
                multiplier *= Mat.One + ((championCount - 1) * FInt.FromParts(0, 142));
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    loggingBuffer.Add(Environment.NewLine).Add("multiplier *= Mat.One + ( ( championCount - 1 ) * FInt.FromParts( 0, 142 ) ) = ").Add(multiplier.ReadableString);
                }
            }

            multiplier *= Game.Instance.Options.TotalSpecialDifficultyModifier;
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("multiplier *= Game.Instance.Options.TotalSpecialDifficultyModifier = ").Add(multiplier.ReadableString);
            }

            multiplier *= MinorFactionLogic_AltChampNemesis.GetStrengthMultiplierForPlotIntensity( intensity );
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("multiplier *= this.GetStrengthMultiplierForPlotIntensity( intensity ) = ").Add(multiplier.ReadableString);
            }

            // Ramps from 0 at game start to 1 at 7200 seconds. When reached through
            // PerformPerGameSecondMainThreadLogic, which waits until second 1800, the ramp starts
            // at 0.25.
            if (Game.Instance.GameSecond < (60 * 60 * 2))
            {
                multiplier *= ((FInt)Game.Instance.GameSecond / (FInt)(60 * 60 * 2));
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    loggingBuffer.Add(Environment.NewLine).Add("since before the two-hour mark, multiplier *= ( (FInt)Game.Instance.GameSecond / (FInt)( 60 * 60 * 2 ) ) = ").Add(multiplier.ReadableString);
                }
            }

            return multiplier;
            #endregion
        }

        /// <summary>
        /// Picks a random type and, only on the host, requests an AIBuyShip command that places it
        /// at this player's homeworld.
        /// </summary>
        private void Helper_CheckPlayerForOffensiveNemesisSpawn(Player aiPlayer)
        {
            Planet myHomeworld = aiPlayer.AIPlayerOnly_GetHomeworld();
            if (myHomeworld == null)
                return;

            // The draw from the simulation random stream happens before the host check, so every
            // machine advances that stream the same way.
            ForegroundObjectType typeToSpawn = GetRandomNemesisType();
            if (typeToSpawn == ForegroundObjectType.None)
                return;

            // Coordinates come from the non-simulation random source, between 4000 and 10000 on
            // each axis, so the simulation stream is not touched.
            if (Game.Instance.IsGameHostNonSim)
            {
                //so they don't all spawn in the same spot
                int planetX = Configuration.NonSimRandom.Next(4000, 10000),
                planetZ = Configuration.NonSimRandom.Next(4000, 10000);

                GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
				//turntimingdelay value of -570 manages to also produce some ambushes
				object[] objs = new object[] { -1, (int)typeToSpawn, aiPlayer.Number, myHomeworld.PlanetNumber, planetX, planetZ, -570 };
                command.Fill( objs );
                Game.Instance.RequestGameCommand(command);
            }
        }

        /// <summary>
        /// Draws from 1 to 4 inclusive, one value per type, so each of the four types is equally
        /// likely; default shares case 4 so every value yields a type.
        /// </summary>
        private static ForegroundObjectType GetRandomNemesisType()
        {
            ForegroundObjectType typeToSpawn;
            switch (Game.Instance.GameRandomSim.NextWithInclusiveUpperBound( 1, 4 ))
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

            return typeToSpawn;
        }

        /// <summary>
        /// Intensities 1 to 4 step by 0.2 from 0.2 to 0.8, and 5 to 10 step by 0.3 from 1.1 to 2.6;
        /// any other value gives 1.
        /// </summary>
        private static FInt GetStrengthMultiplierForPlotIntensity(int Intensity)
        {
            switch (Intensity)
            {
                case 1: return FInt.FromParts(0, 200);
                case 2: return FInt.FromParts(0, 400);
                case 3: return FInt.FromParts(0, 600);
                case 4: return FInt.FromParts(0, 800);
                case 5: return FInt.FromParts(1, 100);
                case 6: return FInt.FromParts(1, 400);
                case 7: return FInt.FromParts(1, 700);
                case 8: return FInt.FromParts(2, 000);
                case 9: return FInt.FromParts(2, 300);
                case 10: return FInt.FromParts(2, 600);
            }
            return Mat.One;
        }

        /// <summary>
        /// Passes the instance's own counter and threshold to the static alert check.
        /// </summary>
        public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
        {
            CheckForExoAlert(AlertList, ref AccumulatedEventWaveCounter, ref NextRawEventWaveSize);
        }

        /// <summary>
        /// Adds at most one alert. When a synchronized launch is pending it shows a countdown to
        /// the scheduled second; otherwise it shows a build percentage once the counter reaches
        /// half the threshold. Example: 19500 of 26000 shows 75%.
        /// </summary>
        public static void CheckForExoAlert(List<IncomingWaveInfo> AlertList, ref int AccumulatedEventWaveCounter, ref int NextRawEventWaveSize)
        {
            if (MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA(false, AccumulatedEventWaveCounter, NextRawEventWaveSize))
            {
                // Clamped at zero so a passed target never shows a negative time.
                int secondsLeft = MinorFactionLogic_BrokenGolems.Instance.SynchronizingWithCPATargetGameSecond - Game.Instance.GameSecond;
                AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttackSyncCPA") + " " + Configuration.ToMinutesString(secondsLeft > 0 ? secondsLeft : 0) + Language.Current.GetValue("IncomingEventAttack_Nemesis"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
            }
            else
            {
                // Integer halving: a threshold of 32500 shows alerts from 16250 up.
                int cpcCheck = (int)(NextRawEventWaveSize / 2);
                bool greaterThanOrEqualToThreshold = AccumulatedEventWaveCounter >= cpcCheck;

                if (greaterThanOrEqualToThreshold)
                {
                    int buildPercentage = (AccumulatedEventWaveCounter * 100) / NextRawEventWaveSize;

                    AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttack") + " (" + buildPercentage + "%)"
                        + Language.Current.GetValue("IncomingEventAttack_Nemesis"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
                }
            }
        }
		/// <summary>
		/// Shared by every method here; it is appended to only when advanced logging is on.
		/// </summary>
		private static readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();
	}
