/*
 * Counts up to golem-related event attacks: a per-minute counter launches an attack at human
 * targets once it passes a growing threshold or a scheduled synchronization second arrives. The
 * class also holds pieces the other exo factions call. These are the minimum effective AIP, the
 * public scheduled second SynchronizingWithCPATargetGameSecond, and
 * CalculateIsSynchronizingWithCPA. That method decides both whether a synchronized launch fires
 * now and whether an alert shows a countdown. State persists through comma-separated save methods,
 * whose version 2 adds the scheduled second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmevel.Universal;
using Zenmevel.HotM.External;

    /// <summary>
    /// Holds this faction's counters and the shared scheduled second in one instance reached
    /// through Instance.
    /// </summary>
    public class MinorFactionLogic_BrokenGolems
    {

        #region Instance and Construction/Destruction, plus Serialization
        public static MinorFactionLogic_BrokenGolems Instance = new MinorFactionLogic_BrokenGolems();
        private MinorFactionLogic_BrokenGolems()
        {
        }

        /// <summary>
        /// Resetting the scheduled second to 0 cancels any pending synchronized launch, for this
        /// faction and the others that read it.
        /// </summary>
        public void PerformClearEntireGameLogic()
        {
            this.AccumulatedEventWaveCounter = 0;
            this.NextRawEventWaveSize = StartingRawEventWaveSize;
            this.SynchronizingWithCPATargetGameSecond = 0;
        }
        private const int StartingRawEventWaveSize = 26000; //this matches the CPA at AI Difficulty 1 of 26000
        private const int MaximumAllowableRawEventWaveSize = 110000; //cannot get longer than this at AI Difficulty 1
        private int AccumulatedEventWaveCounter = 0;
        private int NextRawEventWaveSize = StartingRawEventWaveSize;
        /// <summary>
        /// Read through Instance by the static sync check and by the alerts. A value of 0 never
        /// passes after second 120, because the check requires it to be at least the current
        /// second.
        /// </summary>
        public int SynchronizingWithCPATargetGameSecond = 0; //an exo is being held until this time is hit

        const int CurrentSerializationVersion = 2;
        public void SerializeStateToStringBuilder(StringBuilder Builder)
        {
            Builder.Append(CurrentSerializationVersion);
            Builder.Append(',').Append(this.AccumulatedEventWaveCounter);
            Builder.Append(',').Append(this.NextRawEventWaveSize);
            Builder.Append(',').Append(this.SynchronizingWithCPATargetGameSecond);
        }

        /// <summary>
        /// Reads by position with a running index. Version 1 strings end after the threshold, so
        /// the scheduled second is read only from version 2 on and otherwise keeps its current
        /// value.
        /// </summary>
        public void ReadStateFromString(string SerializedString)
        {
            string[] pieces = SerializedString.Split(',');
            int current = 0;
            int version = Convert.ToInt32(pieces[current++]);
            this.AccumulatedEventWaveCounter = Convert.ToInt32(pieces[current++]);
            this.NextRawEventWaveSize = Convert.ToInt32(pieces[current++]);

            // Clamps the threshold to its cap and the counter below the threshold, so loading
            // alone never meets the strict launch test.
            if (this.NextRawEventWaveSize > MaximumAllowableRawEventWaveSize)
                this.NextRawEventWaveSize = MaximumAllowableRawEventWaveSize;
            if (this.AccumulatedEventWaveCounter >= this.NextRawEventWaveSize)
                this.AccumulatedEventWaveCounter = this.NextRawEventWaveSize - 1;

            if (version >= 2)
                this.SynchronizingWithCPATargetGameSecond = Convert.ToInt32(pieces[current++]);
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

            if (Game.Instance.Options.AIMinorFactions[14] <= 0)
                return;

            if (Game.Instance.GameSecond < 120) //delay for a little early game auras
                return;

            if (MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown())
                return; //when breakthrough happens, also stop the golem exos

            //skip every second
            bool synchingForCPA;
            // At second 22 of each minute, adds 1.25 times the effective AIP. At an AIP of 100
            // that is 125 a minute, so 26000 takes 208 minutes.
            if (Game.Instance.GameSecond % 60 == 22)
            {
                Player aiPlayer = Game.Instance.players[8];
                int effectiveAIP = aiPlayer.AIProgressionLevelEffective;
                int effetiveMinimumAIP = MinorFactionLogic_BrokenGolems.GetMinimumEffectiveAIPForGolemOrSpirecraftExo(aiPlayer.AIDifficulty);
                if (effectiveAIP < effetiveMinimumAIP)
                    effectiveAIP = effetiveMinimumAIP;
                // Keep in mind that the CPA trigger does all 4 fleets simultaneously, so for the spirecraft exo to be a realistic threat, we need to scale to a modified AIP
                int eventAttackCounterIncrement = (effectiveAIP * FInt.FromParts(1, 250)).IntValue;
                AccumulatedEventWaveCounter += eventAttackCounterIncrement;
            }

            synchingForCPA = CalculateIsSynchronizingWithCPA(true, AccumulatedEventWaveCounter, NextRawEventWaveSize);
            // Needs the counter strictly above the threshold unless the scheduled synchronized
            // launch is due this second.
            if (AccumulatedEventWaveCounter > NextRawEventWaveSize || synchingForCPA)
            {
                List<ForegroundObject> possibleTargets = new List<ForegroundObject>();

                EventAttackCompositionType compType;
                // Values 0 to 4 pick a lead-ship-heavy attack; the rest pick a normal attack,
                // which also gets the home and normal command stations below.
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


                // With no targets the counter is kept, but the threshold still grows below.
                if (possibleTargets.Count > 0)
                {
                    // Spends at least the threshold. Example: a synchronized launch at 15600 of
                    // 26000 leaves the counter at -10400.
                    int sizeToUse = Math.Max( NextRawEventWaveSize, AccumulatedEventWaveCounter);
                    AccumulatedEventWaveCounter -= sizeToUse; //wipe out count
                    // Scales by intensity as in the other golem faction: 1 quarters the size, 4 or
                    // any unlisted value keeps it, and 10 multiplies it by six.
                    switch (Game.Instance.Options.AIMinorFactions[14])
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

				// Grows the threshold by 25% after every trigger, capped at 110000.
				NextRawEventWaveSize = ((FInt)NextRawEventWaveSize * FInt.FromParts( 1, 250 )).IntValue; //increment for next time
				if ( NextRawEventWaveSize > MaximumAllowableRawEventWaveSize )
                    NextRawEventWaveSize = MaximumAllowableRawEventWaveSize; //cap
            }
        }

        /// <summary>
        /// Gives a floor for the AIP used to grow exo counters: 50 plus one per timeOffset seconds,
        /// with game time capped at 15 hours. Example: difficulty 7 at one hour gives 50 + 3600 /
        /// 360 = 60, and at the cap it gives 200.
        /// </summary>
        public static int GetMinimumEffectiveAIPForGolemOrSpirecraftExo(FInt AIDifficulty)
        {
            int timeOffset = 6 * 60; //for every 6 minutes of game time, increment the AIP
            // From difficulty 8 the interval shrinks by 30 seconds per point, truncated.
            // Difficulty 10 gives 300, so the cap value becomes 50 + 54000 / 300 = 230.
            if (AIDifficulty >= 8)
                timeOffset -= (30 * (AIDifficulty - 8)).IntValue;

            int cappedSecond = Game.Instance.GameSecond;
            if (cappedSecond > (15 * 3600))
                cappedSecond = 15 * 3600; //cap this AIP at some point

            int effectiveMinimumAIP = 50 + cappedSecond / timeOffset;
            return effectiveMinimumAIP;
        }

        /// <summary>
        /// Shows a countdown to the scheduled second when a synchronized launch is pending;
        /// otherwise it shows a percentage once the counter reaches half the threshold.
        /// </summary>
        public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
        {
            if (CalculateIsSynchronizingWithCPA(false, AccumulatedEventWaveCounter, NextRawEventWaveSize))
            {
                int secondsLeft = SynchronizingWithCPATargetGameSecond - Game.Instance.GameSecond;
                AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttackSyncCPA") + " " + Configuration.ToMinutesString(secondsLeft > 0 ? secondsLeft : 0) + Language.Current.GetValue("IncomingEventAttack_GolemRelated"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
            }
            else
            {
                int cpcCheck = (int)(NextRawEventWaveSize / 2);
                bool greaterThanOrEqualToThreshold = AccumulatedEventWaveCounter >= cpcCheck;

                if (greaterThanOrEqualToThreshold)
                {
                    int buildPercentage = (AccumulatedEventWaveCounter * 100) / NextRawEventWaveSize;
                    
                    AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttack") + " (" + buildPercentage + "%)"
                        + Language.Current.GetValue("IncomingEventAttack_GolemRelated"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
                }
            }
        }

        /// <summary>
        /// With ShouldActuallyLaunch true, the first test rejects seconds before the target or more
        /// than 5 past it. The second test rejects any second past it, so only the exact target
        /// second passes. With it false, any second after 120 up to the target passes. Either way
        /// the counter must be at least 60% of NextExoSize.
        /// </summary>
        public static bool CalculateIsSynchronizingWithCPA(bool ShouldActuallyLaunch, int ExoCounter, int NextExoSize)
        {
            if (ShouldActuallyLaunch)
                if (Game.Instance.GameSecond < Instance.SynchronizingWithCPATargetGameSecond || Instance.SynchronizingWithCPATargetGameSecond < Game.Instance.GameSecond - 5)
                    return false; //obey the schedule
            if (Game.Instance.GameSecond > 120 && Instance.SynchronizingWithCPATargetGameSecond >= Game.Instance.GameSecond) //after first two minutes of the game, and while the target time has not yet passed
            {
                // Integer percentage, truncated: 15600 of 26000 gives 60 and passes, while 15599
                // gives 59 and fails.
                int buildPercentage = (ExoCounter * 100) / NextExoSize;
                if (buildPercentage >= 60)
                {
                    return true;
                }
            }
            return false;
        }
    }
