using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The traits of an AI player's type. Dictionary holds one entry per AIType, indexed by its value;
/// a player with a secondary AI type gets a combined entry built from a list of types, in which a
/// flag is set when any of the types sets it and each multiplier is the product of the types'
/// multipliers. No AI type sets any trait yet, so every type plays with the plain values below.
/// Name and description come from the AI types language table under the enum name and the enum
/// name followed by "_Desc". The table fills itself on first use.
/// </summary>
public class AITypeData
{
    public readonly List<AIType> AITypes = new List<AIType>();
    public string Name = "";
    public string Description = "";

    public bool IsRandom;
    public bool IsTechnologist;
    public bool IsRandom_IncludesEasier;
    public bool IsRandom_IncludesModerate;
    public bool IsRandom_IncludesHard;
    public bool IsRandom_IncludesTechnologist;

    public bool DoesNotSendWaves;
    public bool DoesNotTargetNonGameWinningIrreplaceables;
    public bool DoesQuadraticWaves;
    public bool GetsAReinforcementWhenItNormallyWouldGetAWave;
    public bool GetsBackdoorHackerLogic;
    public bool GetsCamouflagerLogic;
    public bool GetsChampionsInWaves;
    public bool GetsExperimentalistLogic;
    public bool GetsExtraBomberStarships;
    public bool GetsExtraBrutalPostsAllOver;
    public bool GetsExtraRaidStarships;
    public bool GetsExtraWormholePosts;
    public bool GetsHeroicLogic;
    public bool GetsHighTechLevels;
    public bool GetsMineEnthusiastLogic;
    public bool GetsNeinzulYoungsterLogic;
    public bool GetsScorchedEarthLogic;
    public bool GetsSpeedRacerLogic;
    public bool GetsSpireCapitalShipsInWaves;
    public bool GetsSupportCorpsLogic;
    public bool GetsTagTeamerLogic;
    public bool GetsThiefLogic;
    public bool GetsTrainMasterLogic;
    public bool GetsWarpJumperLogic;
    public bool IsCowardly;
    public bool IsVengeful;
    public bool KitesWithEverything;
    public bool NeverGetsMoreThanOneWormholePostPerWormhole;
    public bool PicksOnHighestScorePlayer;
    public bool PicksOnLowestScorePlayer;
    public bool SendsMimicReprisals;
    public bool UsesNormalGuardPostsInsteadOfWormholeGuardPosts;
    public bool UsesOnlyGuardians;
    public bool UsesOnlyStarships;
    public bool UsesStrategicReserveToDefendImportantPlanets;

    public FInt CPASizeMultiplier = Mat.One;
    public FInt DataCenterCountMultiplier = Mat.One;
    public FInt NumberOfForcefieldsPerPlanetMulitplier = Mat.One;
    public FInt NumberOfPlanetsToGetExtraForcefieldsMultiplier = Mat.One;
    public FInt NumberOfPlanetsToGetExtraFortressesMultiplier = Mat.One;
    public FInt ReinforcementsMultiplier = Mat.One;
    public FInt SalvageMultiplier = Mat.One;
    public FInt StarshipBudgetMultiplier = Mat.One;
    public FInt StrategicReserveMultiplier = Mat.One;
    public FInt WaveIntervalMultiplier = Mat.One;
    public FInt WaveSizeMultiplier = Mat.One;
    /// <summary>Above zero, exo attacks of the wave strength times this replace normal waves.</summary>
    public FInt UsesExoAttacksInsteadOfWavesWithThisMultiplier = Mat.Zero;
    /// <summary>Share of a normal wave's ships spent on explosive ships.</summary>
    public FInt HostOnly_percentExplosive = Mat.Zero;

    /// <summary>Chances from 0 to 1 that a wave is of that kind.</summary>
    public double HostOnly_percentChanceBomberWave;
    public double HostOnly_percentChanceParasiteWave;
    public double HostOnly_percentChanceStealthWave;
    public double StartupOnly_PercentDefensive;
    public double StartupOnly_PercentExplosive;

    /// <summary>Multiplies the starting defences of each kind of AI planet.</summary>
    public int StartupOnly_RegularPlanetDefensiveLevel = 1;
    public int StartupOnly_CorePlanetDefensiveLevel = 1;
    public int StartupOnly_HomePlanetDefensiveLevel = 1;
    /// <summary>One eye per this many viable planets, per point of difficulty.</summary>
    public int EyeFrequencyDivisor = 20;

    public readonly List<ForegroundObjectType> ExtraStructureTypesToSeedInMapgen = new List<ForegroundObjectType>();
    public ForegroundObjectType HomeCommandStationType = ForegroundObjectType.OrbitalCommandStationHomeCore;
    /// <summary>None lets each planet's subcommander pick its command station.</summary>
    public ForegroundObjectType OverridingNonHomeCommandStationType = ForegroundObjectType.None;

    public static readonly AITypeData[] Dictionary;
    public static readonly List<AITypeData> WorkingList = new List<AITypeData>();

    private AITypeData(AIType Type)
    {
        this.AITypes.Add(Type);
        this.SetDescriptions();
    }

    /// <summary>
    /// A combined entry for a primary type followed by secondary types.
    /// </summary>
    public AITypeData(List<AIType> Types)
    {
        this.AITypes.AddRange(Types);
        foreach (FieldInfo field in typeof(AITypeData).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(Dictionary[(int)Types[0]]);
            for (int i = 1; i < Types.Count; i++)
            {
                object other = field.GetValue(Dictionary[(int)Types[i]]);
                if (value is bool)
                    value = (bool)value || (bool)other;
                else if (value is FInt && field.Name.EndsWith("Multiplier"))
                    value = (FInt)value * (FInt)other;
            }
            if (!field.IsInitOnly && field.FieldType != typeof(string))
                field.SetValue(this, value);
        }
        this.ExtraStructureTypesToSeedInMapgen.AddRange(Dictionary[(int)Types[0]].ExtraStructureTypesToSeedInMapgen);
        this.SetDescriptions();
    }

    static AITypeData()
    {
        AIType[] types = (AIType[])System.Enum.GetValues(typeof(AIType));
        Dictionary = new AITypeData[types.Length];
        foreach (AIType type in types)
            Dictionary[(int)type] = new AITypeData(type);
    }

    private void SetDescriptions()
    {
        this.Name = "";
        this.Description = "";
        foreach (AIType type in this.AITypes)
        {
            if (this.Name != "")
            {
                this.Name += " / ";
                this.Description += "\n";
            }
            this.Name += Language.CurrentAITypes.GetValue(type.ToString());
            this.Description += Language.CurrentAITypes.GetValue(type + "_Desc");
        }
    }

    /// <summary>Reloads the names and descriptions, as after a change of language.</summary>
    public static void ReinitializeDescriptions(bool IncludeCombinedEntries)
    {
        foreach (AITypeData data in Dictionary)
            data.SetDescriptions();
    }

    /// <summary>
    /// Fills WorkingList with the single types a player may pick; random types only when
    /// IncludeRandom is set.
    /// </summary>
    public static void FillWorkingList(bool IncludeEasier, bool IncludeModerate, bool IncludeHard, bool IncludeTechnologist,
        bool IncludeUnlisted, bool IncludeRandom, bool OnlyEnabledExpansions, bool IsFirstAIPlayer)
    {
        WorkingList.Clear();
        foreach (AITypeData data in Dictionary)
        {
            if (data.IsRandom && !IncludeRandom)
                continue;
            if (data.IsTechnologist && !IncludeTechnologist)
                continue;
            WorkingList.Add(data);
        }
    }

    /// <summary>Every planet gets the normal subcommander.</summary>
    public AISubcommanderType SelectSubcommanderTypeForPlanet(Planet Planet, MersenneTwister RandomToUse)
    {
        return AISubcommanderType.Normal;
    }
}
