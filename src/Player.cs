/*
 * Keeps per-player setup values and the game-economy rules derived from them: colour tints, team
 * constants, handicap and difficulty multipliers, AI progress (AIP) and tech level, score, energy,
 * metal and knowledge. Several setters recalculate as soon as they are written. Writing
 * AIProgressionLevelTotal or NegativeAIProgressionOffset re-runs RecalculateTechLevel, which
 * compares the effective AIP (total minus offset, held at a floor) with difficulty-based
 * thresholds. The StoredMetal setter caps the stock at GetEffectiveResourceCap, splits any
 * overflow among uncapped allies through their own setters, then records the net change as
 * gathered or spent. Many members read the shared Game.Instance for options, game time and the
 * player list, and static lists serve as reusable working buffers.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player {

    #region Player Setup

    #region Numbers and Colors

    /// <summary>
    /// Setting the colour also rebuilds three translucent variants from the same RGB at alpha 50,
    /// 100 and 200, so the tints stay matched to the base colour; writing the backing field
    /// directly would leave them stale.
    /// </summary>
    public Color Color {
        get { return this.color; }
        set {
            this.color = value;
            this.ColorFullTrans = ColorMath.FromARGB( 50, this.color );
            this.ColorMidTrans = ColorMath.FromARGB( 100, this.color );
            this.ColorPartTrans = ColorMath.FromARGB( 200, this.color );
        }
    }

    /// <summary>
    /// Indexed by (int)SplinterFactionType and sized by its Length member, so each value from
    /// Default up to Length-1 has a slot; the static constructor fills these arrays.
    /// </summary>
    public static Color[] MinorFactionColors = new Color[ (int)SplinterFactionType.Length ];
    public static Color[] MinorFactionColorsFullTrans = new Color[ (int)SplinterFactionType.Length ];
    public static Color[] MinorFactionColorsMidTrans = new Color[ (int)SplinterFactionType.Length ];
    public static Color[] MinorFactionColorsPartTrans = new Color[ (int)SplinterFactionType.Length ];

    /// <summary>
    /// Palette of player colours built from named ColorMath constants and explicit RGB triples; an
    /// entry is identified only by its position in the array.
    /// </summary>
    public static Color[] AvailableColors = new Color[] {
        ColorMath.Red,
        ColorMath.Blue,
        ColorMath.RoyalBlue,
        ColorMath.SkyBlue,
        ColorMath.YellowFull,
        ColorMath.Green,
        ColorMath.LimeGreen,
        ColorMath.FromRGB( 132, 218, 0 ),
        ColorMath.FromRGB( 20, 210, 100 ),
        ColorMath.Purple,
        ColorMath.FromRGB( 164, 79, 79 ),
        ColorMath.IndianRed,
        ColorMath.HotPink,
        ColorMath.FromRGB( 181, 137, 80 ),
        ColorMath.FromRGB( 81, 0, 0 ),
        ColorMath.FromRGB( 140, 140, 140 ),
        ColorMath.FromRGB( 80, 80, 80 ),
        ColorMath.FromRGB( 10, 10, 10 ),
        ColorMath.FromRGB( 145, 61, 0 ),
        ColorMath.Brown,
        ColorMath.FromRGB( 243, 80, 1 ),
        ColorMath.FromRGB( 255, 170, 0 )
    };

    /// <summary>
    /// Runs once, before Player is first used, and walks each faction value from Default up to but
    /// not including Length. It assigns a base colour, then derives the same three alpha variants
    /// that the instance Color setter makes. A value in that range with no case keeps the array's
    /// default Color.
    /// </summary>
    static Player() {
        for ( SplinterFactionType specificColor = SplinterFactionType.Default; specificColor < SplinterFactionType.Length; specificColor++ ) {
            switch ( specificColor ) {
                case SplinterFactionType.Default:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.White;
                    break;
                case SplinterFactionType.HumanMarauder:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 80, 56, 119 );
                    break;
                case SplinterFactionType.HumanMiner:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 106, 142, 35 );
                    break;
                case SplinterFactionType.HumanResistance:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 150, 134, 212 );
                    break;
                case SplinterFactionType.ZenithRefugee:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 40, 195, 142 );
                    break;
                case SplinterFactionType.ZenithArchitect:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 142, 195, 40 );
                    break;
                case SplinterFactionType.NeinzulAstrid:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 205, 82, 21 );
                    break;
                case SplinterFactionType.NeinzulMourner:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 66, 165, 17 );
                    break;
                case SplinterFactionType.DarkSpire:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 168, 148, 148 );
                    break;
                case SplinterFactionType.GraySpire:
                    MinorFactionColors[ (int)specificColor ] = ColorMath.FromRGB( 120, 190, 210 );
                    break;
            }
            // The tints are derived after the switch so that every index gets them, including any
            // index the switch left unset.
            MinorFactionColorsFullTrans[ (int)specificColor ] = ColorMath.FromARGB( 50, MinorFactionColors[ (int)specificColor ] );
            MinorFactionColorsMidTrans[ (int)specificColor ] =  ColorMath.FromARGB( 100, MinorFactionColors[ (int)specificColor ] );
            MinorFactionColorsPartTrans[ (int)specificColor ] =  ColorMath.FromARGB( 200, MinorFactionColors[ (int)specificColor ] );
        }//for each specific color type
    }//constructor

    #endregion
    #region Teams

    /// <summary>
    /// NULL_TEAM is -1, so it cannot collide with a real team index such as 0 or 1.
    /// </summary>
    public const int NULL_TEAM = -1;
    public const int HUMAN_TEAM = 0;
    public const int AI_TEAM = 1;

    #endregion
    #region Difficulty

    /// <summary>
    /// Turns the integer handicap into an FInt multiplier. Positive values add handicap/100, so 50
    /// gives 1.5. Negative values use /325, so -100 gives about 0.69, and -325 or lower would reach
    /// zero or less; that case is lifted to FInt.FromParts(0, 1). With the flag set in a defender
    /// campaign, 200 is added first, so a handicap of 0 becomes 3.0.
    /// </summary>
    public FInt GetHandicapMultiplier( bool AllowForDefenderModeInflation ) {
        int actualHandicapInt = this.HandicapInteger;
        if ( AllowForDefenderModeInflation ) {
            if ( Game.Instance.Options.Campaign.IsDefender ) actualHandicapInt += 200;
        }
        if ( actualHandicapInt == 0 ) return Mat.One;
        if ( actualHandicapInt > 0 ) return Mat.One + ( (FInt)actualHandicapInt / 100 );

        FInt HandicapMultiplier = Mat.One + ( (FInt)actualHandicapInt / 325 );
        if ( HandicapMultiplier.RawValue < 1 ) return FInt.FromParts( 0, 1 );
        return HandicapMultiplier;
    }

    /// <summary>
    /// Caps the difficulty at 7 for startup purposes: 5 stays 5 and 9 becomes 7.
    /// </summary>
    public FInt StartupEffectiveAIDifficulty {
        get {
            if ( AIDifficulty < 7 )
                return AIDifficulty;
            return 7;
        }
    }

    #endregion
    #region AI Progression Level

    /// <summary>
    /// Base AIP threshold for tech level 2, before GetAIPThresholdForTechLevel applies its
    /// difficulty reductions.
    /// </summary>
    private const int MAX_AI_PROGRESS_FLOOR = 300;

    /// <summary>
    /// Writing the total re-derives AITechLevel at once, so callers never need to call
    /// RecalculateTechLevel themselves afterward.
    /// </summary>
    public int AIProgressionLevelTotal {
        get { return this.aIProgressionLevelTotal; }
        set {
            this.aIProgressionLevelTotal = value;
            this.RecalculateTechLevel();
        }
    }
    /// <summary>
    /// Takes the highest level whose threshold the effective AIP strictly exceeds, checking 4, then
    /// 3, then 2, with 1 as the default. At difficulty 7 the thresholds are 230, 730 and 1130, so
    /// an AIP of 230 stays at level 1 and 231 gives level 2.
    /// </summary>
    public void RecalculateTechLevel() {
        int AIPEffective = this.AIProgressionLevelEffective;

        int NewLevel = 0;
        if ( AIPEffective > this.GetAIPThresholdForTechLevel( 4 ) )
            NewLevel = 4;
        else if ( AIPEffective > this.GetAIPThresholdForTechLevel( 3 ) )
            NewLevel = 3;
        else if ( AIPEffective > this.GetAIPThresholdForTechLevel( 2 ) )
            NewLevel = 2;
        else
            NewLevel = 1;

        // AI types flagged for high tech levels are raised: a computed level 1 becomes 3, and any
        // level of 2 or more becomes 4.
        if ( this.AITypeData.GetsHighTechLevels ) {
            if ( NewLevel >= 2 )
                NewLevel = 4;
            else
                NewLevel = 3;
        }
        
        this.AITechLevel = NewLevel;
    }
    /// <summary>
    /// Thresholds drop by 10 per difficulty point, and above 9 by a further 200 for each point over
    /// 9, never going below 0. At difficulty 10: level 2 is 300-100-200=0, level 3 is 500 and level
    /// 4 is 900. Any other TechLevel, level 1 included, gives 0.
    /// </summary>
    public int GetAIPThresholdForTechLevel( int TechLevel ) {
        int threshold;
        switch ( TechLevel ) {
            case 2:
                threshold = ( MAX_AI_PROGRESS_FLOOR - this.AIDifficulty * 10 ).IntValue;
                break;
            case 3:
                threshold = ( 800 - this.AIDifficulty * 10 ).IntValue;
                break;
            case 4:
                threshold = ( 1200 - this.AIDifficulty * 10 ).IntValue;
                break;
            default:
                threshold = 0;
                break;
        }
        int reduction = 0;
        if ( this.AIDifficulty > 9 ) {
            reduction = ( ( this.AIDifficulty - 9 ) * 200 ).IntValue;
            threshold -= reduction;
            if ( threshold < 0 )
                threshold = 0;
        }
        return threshold;
    }

    /// <summary>
    /// This offset is subtracted from the total in AIProgressionLevelEffective; like the total,
    /// writing it re-derives the tech level.
    /// </summary>
    public int NegativeAIProgressionOffset {
        get { return this.negativeAIProgressionOffset; }
        set {
            this.negativeAIProgressionOffset = value;
            this.RecalculateTechLevel();
        }
    }

    /// <summary>
    /// Reductions can pull the effective AIP down only as far as the floor. With a total of 600, an
    /// offset of 550, a highest AI difficulty of 7 and no extra floor, the floor is 600/5=120, so
    /// the result is 120 rather than 50.
    /// </summary>
    public int AIProgressionLevelEffective {
        get {
            int Result = this.aIProgressionLevelTotal - this.negativeAIProgressionOffset;
            int Floor = this.AIProgressionLevelFloor;
            if ( Result < Floor )
                Result = Floor;
            return Result;
        }
    }
    /// <summary>
    /// The floor is a share of the total that grows with the hardest AI difficulty among players: a
    /// third above 9, a quarter above 8, a fifth otherwise. It is at least 10, and extraAIPFloor is
    /// added afterward; a total of 40 at difficulty 7 gives 8, which is raised to 10. A negative
    /// total returns 0, with neither the minimum nor the extra applied.
    /// </summary>
    public int AIProgressionLevelFloor {
        get {
            if ( this.aIProgressionLevelTotal < 0 )
                return 0;

            int flatDivisor;
            FInt Difficulty = GetHighestAIPlayerDifficulty();
            if ( Difficulty > 9 ) {
                flatDivisor = (int)( this.aIProgressionLevelTotal / 3 );
            } else if ( Difficulty > 8 ) {
                flatDivisor = (int)( this.aIProgressionLevelTotal / 4 );
            } else {
                flatDivisor = (int)( this.aIProgressionLevelTotal / 5 );
            }
            if ( flatDivisor < 10 )
                flatDivisor = 10;

            flatDivisor += this.extraAIPFloor;

            return flatDivisor;
        }
    }
    /// <summary>
    /// Formats the change as game time, signed amount, label and description, and posts it as a
    /// local message. A "+" is added by hand for zero or positive changes, while negatives carry
    /// their own minus. Decreases show light green; increases and zero show light red.
    /// </summary>
    public static void AddAIProgressionAlert( int AIProgressChange, int GameSecondOfIncrease, string Description ) {
        string message = Configuration.ToTimespanString( GameSecondOfIncrease ) + ": " + (AIProgressChange >= 0 ? "+" : "") + AIProgressChange + " " + Language.AIProgress + " " + Description;
        TextLine line = new TextLine( "", message, FontType.ChatText,
            AIProgressChange < 0 ? ColorMath.LightGreen : ColorMath.LightRed );
        ZenmevelGUIManager.Instance.AddLocalMessage(line);
    }
    /// <summary>
    /// Posts a local message in light blue; the overload below takes any colour.
    /// </summary>
    public static void AddGeneralTextAlert( string Message ) {
        TextLine line = new TextLine( "", Message, FontType.ChatText, ColorMath.LightBlue );
        ZenmevelGUIManager.Instance.AddLocalMessage( line );
    }
    public static void AddGeneralTextAlert( string Message, Color C ) {
        TextLine line = new TextLine( "", Message, FontType.ChatText, C );
        ZenmevelGUIManager.Instance.AddLocalMessage( line );
    }
    /// <summary>
    /// Difficulty 8 or more allows level 10, and below 7 allows only 2. In between, meaning 7 up to
    /// but not including 8, the current AITechLevel is used, but never less than 2.
    /// </summary>
    public int AIMaxCrossPlanetTechLevel {
        get {
            if ( AIDifficulty >= 8 ) return 10;
            if ( AIDifficulty < 7 ) return 2;
            if ( AITechLevel < 2 ) return 2;
            if ( AITechLevel == 1 ) return 2;
            return AITechLevel;
        }
    }

    #endregion
    #region Score

    /// <summary>
    /// Builds a final score from score-per-second and then applies a chain of option-driven
    /// multipliers and divisors. The long working value gives the products of the *75 step and the
    /// two difficulty multiplications more room than int would. The result is clamped before
    /// narrowing.
    /// </summary>
    public int AdjustedScore {
        get {
            long adjustedScore = this.PScoreOverTime * 10;
            // The kill-to-loss ratio scales the score by ratio/50 tenths, capped at 400 (40x), and
            // only takes effect when that factor is above 10 (1x). A ratio of 1000 gives 20, which
            // doubles the score.
            if ( this.Stats.KillToLossRatio > 0 ) {
                int adjustment = ( this.Stats.KillToLossRatio ) / 50;
                if ( adjustment > 400 ) adjustment = 400;
                if ( adjustment > 10 ) {
                    adjustedScore *= adjustment;
                    adjustedScore /= 10;
                }
            }


            // Adds one point per five minutes of game time, but only once the bonus exceeds 1. At
            // 7 minutes the bonus is 1 and is not added; at 10 minutes 2 is added.
            int minuteBonus = Game.Instance.GameSecond / 60 / 5;
            if ( minuteBonus > 1 )
                adjustedScore += minuteBonus;

            // A flat 300 goes to games without cheats that are still running or that this player
            // has won.
            if ( !Game.Instance.Options.HasUsedCheats && ( !Game.Instance.IsGameOver || this.HasWon ) )
                adjustedScore += 300;

            // With cheats used, the score is divided by 1000 with a minimum of 1 instead of being
            // multiplied by 75.
            if ( !Game.Instance.Options.HasUsedCheats ) {
                adjustedScore *= 75;
            } else {
                adjustedScore /= 1000;
                if ( adjustedScore < 1 ) adjustedScore = 1;
            }

            // Multiplied by the integer AI difficulty of the players at indexes 8 and 9.
            adjustedScore *= Game.Instance.players[ 8 ].AIDifficulty.IntValue;
            adjustedScore *= Game.Instance.players[ 9 ].AIDifficulty.IntValue;

            // No fog quarters the score, always-visible planet ownership halves it, and extra fog
            // doubles it; any other setting leaves it unchanged.
            switch ( Game.Instance.Options.FowType ) {
                case FogOfWarType.None:
                    adjustedScore /= 4;
                    break;
                case FogOfWarType.PlanetOwnershipAlwaysVisible:
                    adjustedScore /= 2;
                    break;
                case FogOfWarType.Extra:
                    adjustedScore *= 2;
                    break;
            }

            // Because of the else chain, only the first of these health modifiers that is set
            // applies, in this order.
            if ( Game.Instance.Options.AIMods[(int)AIModifier.SeventyFivePercentHealthShipsAndPlanets] ) adjustedScore /= 50; else if ( Game.Instance.Options.AIMods[(int)AIModifier.FiftyPercentHealthShipsAndPlanets] ) adjustedScore /= 25; else if ( Game.Instance.Options.AIMods[(int)AIModifier.FivePercentMoreHealthShipsAndPlanets] ) adjustedScore *= 25;

            // Each of these three minor-faction slots halves the score on its own when its value
            // is above 0.
            if ( Game.Instance.Options.AIMinorFactions[ 12 ] > 0 ) adjustedScore /= 2;
            if ( Game.Instance.Options.AIMinorFactions[ 18 ] > 0 ) adjustedScore /= 2;
            if ( Game.Instance.Options.AIMinorFactions[ 15 ] > 0 ) adjustedScore /= 2;

            // Multiplying before dividing keeps the 3/2 and 7/6 factors from being lost to integer
            // truncation.
            if ( Game.Instance.Options.AIMods[(int)AIModifier.AdditionalEnergyCosts] ) adjustedScore = adjustedScore * 3 / 2;
            if ( Game.Instance.Options.AIMods[(int)AIModifier.AdditionalResourceCustCaps] ) adjustedScore = adjustedScore * 7 / 6;

            // Averages handicap separately over human players and over AI players; other player
            // types are left out. The AI sum is only divided when at least one AI player exists.
            FInt TotalHumanHandicap = Mat.Zero;
            FInt TotalAIHandicap = Mat.Zero;
            int HumanHandicapInstances = 0;
            int AIHandicapInstances = 0;
            foreach (Player player in Game.Instance.players ) {
                if ( player.Type == PlayerType.Player ) {
                    TotalHumanHandicap += player.HandicapInteger;
                    HumanHandicapInstances += 1;
                } else if ( player.Type == PlayerType.AI ) {
                    TotalAIHandicap += player.HandicapInteger;
                    AIHandicapInstances += 1;
                }
            }
            TotalHumanHandicap /= HumanHandicapInstances;
            if ( AIHandicapInstances > 0 ) TotalAIHandicap /= AIHandicapInstances;
            // When the human average is above the AI average, the score is scaled by 100/gap, so a
            // gap of 200 halves it and a gap of 50 doubles it. When it is below, the score is
            // scaled by -gap/100, so a gap of -200 doubles it.
            FInt handicapGap = TotalHumanHandicap - TotalAIHandicap;
            if ( handicapGap.IntValue > 0 ) adjustedScore = adjustedScore * 100 / handicapGap.IntValue;
            else if ( handicapGap < 0 ) adjustedScore = adjustedScore * -handicapGap.IntValue / 100;

            // Within the first hour (3600 game seconds) the score cannot exceed 100000.
            if ( Game.Instance.GameSecond < 3600 ) {
                if ( adjustedScore > 100000 ) adjustedScore = 100000;
            }

            // Clamping before the cast keeps an oversized long from wrapping into a wrong int.
            if ( adjustedScore > int.MaxValue ) return int.MaxValue;
            return (int)adjustedScore;
        }
    }

    /// <summary>
    /// Writes are ignored once the game is over, so the final score stays fixed.
    /// </summary>
    public int Score {
        get { return this.score; }
        set {
            if ( Game.Instance.IsGameOver ) return;

            this.score = value;
        }
    }

    /// <summary>
    /// Gives score per game second, at least 1 once time has passed; a score of 500 after 1000
    /// seconds gives 0, raised to 1. At 0 or fewer seconds the raw score is returned, which avoids
    /// dividing by zero.
    /// </summary>
    public int PScoreOverTime {
        get {
            if ( Game.Instance.GameSecond <= 0 ) return this.score;

            int Result = this.score / Game.Instance.GameSecond;
            if ( Result < 1 )
                Result = 1;

            return Result;
        }
    }

    #endregion
    #region Energy

    /// <summary>
    /// CalculateNetEnergy returns this value unchanged in test mode, with no producer or consumer
    /// accounting.
    /// </summary>
    public const int TEST_ENERGY = 33287;

    /// <summary>
    /// Counts only producers that are finished, alive, not being removed, on a planet, enabled,
    /// supplied and in normal status, and writes LastEnergyProduced for each, with 0 for the
    /// skipped ones. Consumption is recounted only when RecalculateNegative is true; otherwise the
    /// NegativeEnergy stored by an earlier call is reused. Players that ignore energy constraints
    /// get a fixed 100000000 positive and 0 negative.
    /// </summary>
    public int CalculateNetEnergy( bool RecalculateNegative ) {
        if ( Game.Instance.TestMode ) return TEST_ENERGY;

        if ( this.GetIgnoresEnergyConstraints() ) {
            this.PositiveEnergy = 100000000;
            this.NegativeEnergy = 0;
            return this.PositiveEnergy - this.NegativeEnergy;
        }

        int positive = 0;
        foreach ( ForegroundObject producer in this.HumanEnergyProducers ) {
            if ( producer.IsSelfBuilding || producer.Health <= 0 || producer.ToBeRemoved || producer.CurrentPlanet == null ||
                !producer.IsBuyQueueEnabled || !producer.HasSupply || producer.ActionStatus != ActionStatus.Normal ) {
                producer.LastEnergyProduced = 0;
                continue;
            }

            // A nominal output of 1000 with a computed output of 40 records 100 and adds 100 to
            // the total.
            producer.LastEnergyProduced = producer.ComputeActualEnergyOutput();
            //never drop below a tenth of the nominal output
            if ( producer.LastEnergyProduced < producer.UnitData.EnergyProduction / 10 )
                producer.LastEnergyProduced = producer.UnitData.EnergyProduction / 10;
            positive += producer.LastEnergyProduced;
        }

        if ( RecalculateNegative ) {
            int negative = 0;
            // Ships outside normal status draw nothing; ships whose buy queue is disabled count
            // their low-power use instead of their full use.
            foreach ( ForegroundObject ship in this.HumanAllShips ) {
                if ( ship.ActionStatus != ActionStatus.Normal ) continue;
                if ( ship.IsBuyQueueEnabled )
                    negative += ship.UnitData.EnergyUse;
                else
                    negative += ship.UnitData.LowPowerEnergyUse;
            }
            this.NegativeEnergy = negative;
        }

        this.PositiveEnergy = positive;
        return this.PositiveEnergy - this.NegativeEnergy;
    }

    /// <summary>
    /// Subtracts the galaxy setting's buffer only when one exists and is positive; a net of 500
    /// with a buffer of 200 gives 300, and the result can be negative.
    /// </summary>
    public int GetNetEnergyMinusBuffer() {
        int result = this.NetEnergy;
        if ( this.GalaxySettings != null && this.GalaxySettings.EnergyBufferToMaintain > 0 )
            result -= this.GalaxySettings.EnergyBufferToMaintain;
        return result;
    }

    public int GetNetEnergyIgnoringBuffer() {
        return this.NetEnergy;
    }

    #endregion
    #region RU

    /// <summary>
    /// The change is taken against the old stock before capping; it later decides whether the
    /// gathered or spent stats are updated.
    /// </summary>
    public FInt StoredMetal {
        get { return this.storedMetal; }
        set {
            FInt change = value - this.storedMetal;
            this.storedMetal = value;

            int cap = this.GetEffectiveResourceCap();
            if ( this.storedMetal > cap ) {
                //get the difference
                FInt diff = this.storedMetal - cap;
                //now, we must cap our metal
                this.storedMetal = cap;
                //we also must update the passed in value, so that the Stats get updated correctly
                value -= diff;
                //so we have to lose the diff for this operation
                change -= diff;
                
                //here's where we handle any leftover diff
                if ( diff > 0 ) {
                    //first, let's assemble a list of any allied players that are allowed to recieve the overflow
                    if ( this.workingPlayers.Count == 0 ) {
                        // An ally qualifies only if it is on the same team, is not this player, is
                        // allowed overflow and is below its own cap. The list must be empty on
                        // entry, and it is filled, used and cleared within this block.
                        foreach ( Player otherPlayer in Game.Instance.players ) {
                            if ( !AreSameTeam( otherPlayer.Number, this.Number ) || otherPlayer.Number == this.Number ) continue;
                            if ( !otherPlayer.GetShouldGetResourceOverflowAllocation() ) continue;
                            if ( otherPlayer.StoredMetal >= otherPlayer.GetEffectiveResourceCap() ) continue;

                            this.workingPlayers.Add( otherPlayer );
                        }
                        //now, we have a list of all allied players who are not capped, so first, we assume they are all going to
                        //want an equal split of the overflow
                        if ( this.workingPlayers.Count > 0 ) {
                            // Each ally gets an equal share, so an overflow of 300 split among 3
                            // allies gives 100 each. Each recipient's own setter caps the amount
                            // again, so any excess can pass on to that ally's allies.
                            FInt eachPlayerGets = diff / this.workingPlayers.Count;
                            //now, give each player that amount - that function will handle any player capping that is required,
                            //and will generate metal gain report generation if need be
                            foreach ( Player playerToGetRU in this.workingPlayers ) playerToGetRU.StoredMetal += eachPlayerGets;
                        }
                        // Cleared so that the next overflow rebuilds the list from current caps.
                        this.workingPlayers.Clear();
                    }
                }//if diff was > 0

                if ( change == 0 ) return; //if there was no change, then we don't need to bother with calculations or reports
            }

            //finally, update the stats, now that we have any overflow handled
            if ( change > 0 )
                FInt.AddFIntToFractionalAndIntegralLongPair( ref this.Stats.MetalGatheredTotal, ref this.Stats.MetalGatheredRunningFractionalRawValue, change );
            else
                FInt.AddFIntToFractionalAndIntegralLongPair( ref this.Stats.MetalSpentTotal, ref this.Stats.MetalSpentRunningFractionalRawValue, change.Inverse );

            // The reset to zero comes after the stats update, so an overspend is still recorded in
            // full as spent.
            if ( this.storedMetal < 0 ) this.storedMetal = Mat.Zero; //case 1515
        }
    }

    /// <summary>
    /// Sums MetalStorage over this player's command stations and adds the SpireCity type's storage
    /// for each counted city hub; the result is never below 2000000.
    /// </summary>
    public int GetEffectiveResourceCap() {
        int cap = 0;
        for ( int i = 0; i < this.CommandStations.Count; i++ ) {
            ForegroundObject commandStation = this.CommandStations[i];
            cap += commandStation.UnitData.Immutable.MetalStorage;
        }
        int cityCount = this.GetUnitTypeCount( ForegroundObjectType.FallenSpire_SpireCityHub );
        if ( cityCount > 0 )
            cap += cityCount * DatabaseContent.ImmutableUnitTypes[ (int)ForegroundObjectType.FallenSpire_SpireCity ].MetalStorage;

        if ( cap < 2000000 )
            cap = 2000000;
        return cap;
    }

    #endregion
    #region K

    /// <summary>
    /// Positive changes add to KnowledgeGathered and negative ones to KnowledgeSpent; a zero change
    /// adds 0 to spent.
    /// </summary>
    public int StoredKnowledge {
        get { return this.storedKnowledge; }
        set {
            int diff = value - this.storedKnowledge; //positive means they gained, negative means they spent
            this.storedKnowledge = value;

            if ( diff > 0 )
                this.Stats.KnowledgeGathered += diff;
            else
                this.Stats.KnowledgeSpent += -diff;
        }
    }
    /// <summary>
    /// Limits the grant so this player's total from the planet does not exceed PerPlanetCap, then
    /// adds it to stored knowledge, the per-event tally and the per-planet total, and returns the
    /// amount granted. With a cap of 1000, 900 already gained and 250 requested, 100 is granted. A
    /// total already above the cap makes the grant negative.
    /// </summary>
    public int AddKnowledgeForEvent( int KnowledgeToAdd, int PlanetNumber, int PerPlanetCap ) {
        int alreadyThere = this.KnowledgeFromPlanets[PlanetNumber];

        //see if it would be above the cap
        if ( KnowledgeToAdd + alreadyThere > PerPlanetCap )
            KnowledgeToAdd = PerPlanetCap - alreadyThere;

        //minor faction experience
        if ( Game.Instance.Options.AIMinorFactions[ 25 ] > 0 ) {
            // When slot 25 is set, only the knowledge that takes this player past the best
            // per-planet total among players 0 to 7 turns into champion experience, scaled by that
            // slot's value. With this player at 300, the best other at 500 and a grant of 400, 200
            // is catch-up and 200 counts as excess.
            int mostAmongOtherPlayers = this.KnowledgeFromPlanets[ PlanetNumber ];
            for ( int i = 0; i < 8; i++ ) {
                if ( i == this.Number ) continue;
                Player otherPlayer = Game.Instance.players[i];
                int among = otherPlayer.KnowledgeFromPlanets[ PlanetNumber ];
                if ( among > mostAmongOtherPlayers ) mostAmongOtherPlayers = among;
            }

            int diffToThem = mostAmongOtherPlayers - this.KnowledgeFromPlanets[PlanetNumber];
            int difference = KnowledgeToAdd - diffToThem;
            if ( difference > 0 )
                OffroadScenarioLogic.Instance.GrantBonusExperienceToAllChampions( difference * Game.Instance.Options.AIMinorFactions[ 25 ] );
        }

        this.StoredKnowledge += KnowledgeToAdd;
        this.LastKnowledgePerEvent += KnowledgeToAdd;

        this.KnowledgeFromPlanets[PlanetNumber] += KnowledgeToAdd;
        return KnowledgeToAdd;
    }

    public int GetUnlockedCoreBonusTypesCount() {
        return this.UnlockedCoreBonusTypes.Count;
    }
    public int GetUnlockedTechTypesCount() {
        return this.UnlockedTechTypes.Count;
    }
    public int GetUnlockedBonusShipTypesCount() {
        return this.UnlockedBonusShipTypes.Count;
    }
    
    #endregion
    #region Player Control Group

    /// <summary>
    /// Static scratch lists shared by all Player instances.
    /// </summary>
    private static readonly List<ShipType> workingShipTypes = new List<ShipType>();
    private static readonly List<ForegroundObjectType> workingSpecialTypes = new List<ForegroundObjectType>();

    /// <summary>
    /// Rebuilds one human control group from scratch by checking that group's flag on every ship;
    /// AI players and players without group or ship lists are skipped. The group's list is created
    /// on first use and cleared on later calls rather than replaced, so anyone holding it sees the
    /// new membership.
    /// </summary>
    public void RecalculateControlGroup( int ControlGroup ) {
        if ( this.Type == PlayerType.AI || this.HumanControlGroups == null || this.HumanAllShips == null ) return;
        if ( this.HumanControlGroups[ControlGroup] == null )
            this.HumanControlGroups[ControlGroup] = new List<ForegroundObject>();
        List<ForegroundObject> group = this.HumanControlGroups[ControlGroup];
        group.Clear();
        
        for ( int i = 0; i < this.HumanAllShips.Count; i++ ) {
            ForegroundObject ship = this.HumanAllShips[i];
            // A ship with no control-group flag array is never placed in any group.
            if ( ship.ControlGroup == null ) continue;
            if ( ship.ControlGroup[ControlGroup] ) group.Add( ship );
        }
    }
    #endregion
    #region New Platforms and Spawn Types

        #region Garrison Spawn Logic

    private static readonly List<int> NewGuardianTypeThresholds = new List<int>();
    private static readonly List<int> NewBonusShipTypeThresholds = new List<int>();

        #endregion

        #region Preservation Ward Eligibility

    private static readonly List<int> temp_EligiblePlanetIDs = new List<int>();
    private static readonly List<ForegroundObject> temp_EligibleSpawnTargets = new List<ForegroundObject>();
    #endregion
        #region Reinforcements Logging
    public static readonly ZenmevelCharacterBuffer tempBuffer_ReinforcementsLoggingMainThread = new ZenmevelCharacterBuffer();
    private static readonly ZenmevelCharacterBuffer tempBuffer_WaveTimeOrCPACalculation = new ZenmevelCharacterBuffer();
        #endregion

    #endregion

    #region Saving and Loading
    public const int PlayerVersionToWrite = 3;
    #endregion
    #region Reinforcements

    public static readonly FInt METAL_TO_CRYSTAL_CONVERSION_COST_PER_1 = FInt.FromParts(1, 500);

    private static readonly List<Planet> CheckForPreservationWardenOrChampionSpawn_PossibleSpawnPlanets = new List<Planet>();

    private static readonly List<Planet> CheckForRoamingEnclaveSpawn_PossibleSpawnPlanets = new List<Planet>();

    #endregion

    #region Production and Research Eligibility

    private static readonly List<Planet> CanBuildTypeOnPlanet_TempList = new List<Planet>();

    #endregion
    #endregion
}
