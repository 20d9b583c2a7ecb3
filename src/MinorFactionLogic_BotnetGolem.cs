/*
 * Raises a counter once per game minute. When the counter passes a growing threshold, or a
 * synchronized launch is due, it sends an event attack at human targets, sized from the counter
 * and the faction's intensity option. PerformPerGameSecondMainThreadLogic does the gating,
 * counting, target choice and launch in one pass, and CheckForAlertsToAdd reports progress. Both
 * use MinorFactionLogic_BrokenGolems for the minimum effective AIP and the scheduled
 * synchronization second. The counter and threshold persist through the comma-separated save
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmevel.Universal;
using Zenmevel.HotM.External;

    /// <summary>
    /// Holds the counter and threshold in one shared instance reached through Instance.
    /// </summary>
    public class MinorFactionLogic_BotnetGolem
    {

        #region Instance and Construction/Destruction, plus Serialization
        public static MinorFactionLogic_BotnetGolem Instance = new MinorFactionLogic_BotnetGolem();
        private MinorFactionLogic_BotnetGolem()
        {
        }

        /// <summary>
        /// Must match the field initializers, because the one static instance is reused from game
        /// to game.
        /// </summary>
        public void PerformClearEntireGameLogic()
        {
            this.AccumulatedEventWaveCounter = 0;
            this.NextRawEventWaveSize = StartingRawEventWaveSize;
        }
        private const int StartingRawEventWaveSize = 26000; //this matches the CPA at AI Difficulty 1 of 26000.
        private const int MaximumAllowableRawEventWaveSize = 110000; //cannot get longer than this at AI Difficulty 1
        /// <summary>
        /// Can go negative after a synchronized launch spends more than it holds.
        /// </summary>
        private int AccumulatedEventWaveCounter = 0;
        private int NextRawEventWaveSize = StartingRawEventWaveSize;

        const int CurrentSerializationVersion = 1;
        /// <summary>
        /// Writes version, counter and threshold; ReadStateFromString reads them back by position.
        /// </summary>
        public void SerializeStateToStringBuilder(StringBuilder Builder)
        {
            Builder.Append(CurrentSerializationVersion);
            Builder.Append(',').Append(this.AccumulatedEventWaveCounter);
            Builder.Append(',').Append(this.NextRawEventWaveSize);
        }

        public void ReadStateFromString(string SerializedString)
        {
            string[] pieces = SerializedString.Split(',');
            int version = Convert.ToInt32(pieces[0]);
            this.AccumulatedEventWaveCounter = Convert.ToInt32(pieces[1]);
            this.NextRawEventWaveSize = Convert.ToInt32(pieces[2]);

            // Clamps the threshold to its cap and the counter below the threshold, so loading
            // alone never meets the strict launch test.
            if (this.NextRawEventWaveSize > MaximumAllowableRawEventWaveSize)
                this.NextRawEventWaveSize = MaximumAllowableRawEventWaveSize;
            if (this.AccumulatedEventWaveCounter >= this.NextRawEventWaveSize)
                this.AccumulatedEventWaveCounter = this.NextRawEventWaveSize - 1;
        }

        #endregion Instance and Construction/Destruction, plus Serialization

        /// <summary>
        /// Runs once per game second. Each guard returns before any state changes: expansion and
        /// faction off, the first 120 seconds, or a shut-down warp grid.
        /// </summary>
        public void PerformPerGameSecondMainThreadLogic()
        {
            if (!Game.Instance.Options.EnabledExpansions[1])
                return; //must have either expansions!

            if (Game.Instance.Options.AIMinorFactions[20] <= 0)
                return;

            if (Game.Instance.GameSecond < 120) //delay for a little early game auras
                return;

            if (MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown())
                return; //when breakthrough happens, also stop this

            bool synchingForCPA;

            //skip every second
            if (Game.Instance.GameSecond % 60 == 22)
            {
                // At second 22 of each minute, adds player 8's effective AIP, raised to the golem
                // minimum when lower. At an AIP of 100 the counter grows by 100 a minute.
                Player aiPlayer = Game.Instance.players[8];
                int effectiveAIP = aiPlayer.AIProgressionLevelEffective;
                int effectiveMinimumAIP = MinorFactionLogic_BrokenGolems.GetMinimumEffectiveAIPForGolemOrSpirecraftExo(aiPlayer.AIDifficulty);
                if (effectiveAIP < effectiveMinimumAIP)
                    effectiveAIP = effectiveMinimumAIP;
                // Keep in mind that the CPA trigger does all 4 fleets simultaneously, so for the spirecraft to be a viable threat, we need to scale to a modified AIP
                int eventAttackCounterIncrement = (effectiveAIP * FInt.FromParts(1, 000)).IntValue;
                AccumulatedEventWaveCounter += eventAttackCounterIncrement;
            }

            // With true passed, this holds only on the exact scheduled second and with the counter
            // at 60% or more of the threshold.
            synchingForCPA = MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA(true, AccumulatedEventWaveCounter, NextRawEventWaveSize);
            // Needs the counter strictly above the threshold unless a synchronized launch is due.
            if (AccumulatedEventWaveCounter > NextRawEventWaveSize || synchingForCPA)
            {
                // The list starts empty, so whichever branch runs below always does its first
                // lookup.
                List<ForegroundObject> possibleTargets = new List<ForegroundObject>();

                EventAttackCompositionType compType;
                // Values 0 to 4 pick a lead-ship-heavy attack on up to one irreplaceable; the rest
                // pick a normal attack on irreplaceables.
                switch (Game.Instance.GameRandomSim.Next(0, 10))
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        compType = EventAttackCompositionType.LeadShipHeavy;

                        if (possibleTargets.Count <= 0 || Game.Instance.GameRandomSim.NextBool())
                            EventAttackLogic.Instance.GetSomeHumanIrreplaceables(50, 1, true, possibleTargets, Game.Instance.GameRandomSim);
                        break;
                    default:
                        compType = EventAttackCompositionType.Normal;

                        if (possibleTargets.Count <= 0 || Game.Instance.GameRandomSim.NextBool())
                            EventAttackLogic.Instance.GetSomeHumanIrreplaceables(40, 2, true, possibleTargets, Game.Instance.GameRandomSim);
                        break;
                }

                // A normal attack always adds the home station and then normal command stations. A
                // lead-ship-heavy attack falls back to them only when no irreplaceable was found.
                if (possibleTargets.Count <= 0 || compType == EventAttackCompositionType.Normal)
                {
                    ForegroundObject home = EventAttackLogic.Instance.GetHumanHomeCommandStation();
                    if (home != null)
                    {
                        possibleTargets.Add(home);
                    }
                }

                //if all else failed to produce a nice main target to use, give enemies something else to attack
                if (possibleTargets.Count <= 0 || compType == EventAttackCompositionType.Normal)
                    EventAttackLogic.Instance.GetSomeNormalHumanCommandStations(10, 2, possibleTargets, Game.Instance.GameRandomSim);


                // With no targets the counter is kept, but the threshold below still grows.
                if (possibleTargets.Count > 0)
                {
                    // Spends at least the threshold, so a synchronized launch at 60% leaves the
                    // counter negative.
                    int sizeToUse = Math.Max( NextRawEventWaveSize, AccumulatedEventWaveCounter);
                    AccumulatedEventWaveCounter -= sizeToUse; //wipe out count

                    // Scales the size by intensity, multiplying before dividing. For 26000:
                    // intensity 1 sends 6500, 3 sends 19500, 4 or any unlisted value sends 26000,
                    // 5 sends 39000, 10 sends 156000.
                    switch (Game.Instance.Options.AIMinorFactions[20])
                    {
                        case 1:
                            sizeToUse /= 4;
                            break;
                        case 2:
                            sizeToUse /= 2;
                            break;
                        case 3:
                            sizeToUse *= 3;
                            sizeToUse /= 4;
                            break;
                        default: //nothing changes for 4!
                            break;
                        case 5:
                            sizeToUse *= 3;
                            sizeToUse /= 2;
                            break;
                        case 6:
                            sizeToUse *= 2;
                            break;
                        case 7:
                            sizeToUse *= 3;
                            break;
                        case 8:
                            sizeToUse *= 4;
                            break;
                        case 9:
                            sizeToUse *= 5;
                            break;
                        case 10:
                            sizeToUse *= 6;
                            break;
                    }

                    //do it
                    EventAttackLogic.Instance.SendEventAttack(possibleTargets, sizeToUse, false, null, ArmadaCoordinationType.CoordinateAgainstAllTargets, compType, Game.Instance.GameRandomSim);
                }

				// Grows the threshold by 25% after every trigger, even one that found no targets,
				// capped at 110000.
				NextRawEventWaveSize = ((FInt)NextRawEventWaveSize * FInt.FromParts( 1, 250 )).IntValue; //increment for next time
				if (NextRawEventWaveSize > MaximumAllowableRawEventWaveSize)
                    NextRawEventWaveSize = MaximumAllowableRawEventWaveSize; //cap
            }
        }

        /// <summary>
        /// Shows a countdown when a synchronized launch is pending; otherwise it shows a percentage
        /// once the counter is at half the threshold. Example: 13000 of 26000 shows 50%.
        /// </summary>
        public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
        {
            if (MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA(false, AccumulatedEventWaveCounter, NextRawEventWaveSize))
            {
                int secondsLeft = MinorFactionLogic_BrokenGolems.Instance.SynchronizingWithCPATargetGameSecond - Game.Instance.GameSecond;
                AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttackSyncCPA") + " " + Configuration.ToMinutesString(secondsLeft > 0 ? secondsLeft : 0) + Language.Current.GetValue( "IncomingEventAttack_GolemRelated" ), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
            }
            else
            {
                int cpcCheck = (int)(NextRawEventWaveSize / 2);
                bool greaterThanOrEqualToThreshold = AccumulatedEventWaveCounter >= cpcCheck;

                if (greaterThanOrEqualToThreshold)
                {
                    int buildPercentage = (AccumulatedEventWaveCounter * 100) / NextRawEventWaveSize;
                    
                    AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttack") + " (" + buildPercentage + "%)"
                        + Language.Current.GetValue( "IncomingEventAttack_GolemRelated" ), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
                }
            }
        }
    }
