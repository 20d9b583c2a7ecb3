/*
 * Builds a catalogue of minor factions: for each enum value it records the linked expansion, the
 * intensity range, whether it affects map generation, and a localized name and description. The
 * static Initialize runs once and creates one data object per enum value. It stores each in List,
 * which is sorted by expansion and then type, and in Dictionary, which is indexed by the enum's
 * integer. FillWorkingList then copies from List only the factions whose expansion is both
 * available and switched on in the game options. The instance methods pass per-second updates,
 * clearing, save and load, and alert checks to a shared singleton logic object for ten of the
 * types; the other types do nothing in those methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// A minor faction is a entity that we will use a small number of special rules to handle the behavior of instead of just rewarding them like we would for a faction.
/// Because we will we will only have a few rules for each type of enemies we will have a list of the enemies we will handle and if they aren't on the list just use the default rules.
/// 
/// Do NOT change the numbers since it will mess with the config save
/// 
/// Below an expansion in the list are all the minor factions tied to that number
/// </summary>
public enum AIMinorFaction
{
    /// <summary>
    /// Values run from 0 upward with no gaps, so Initialize can walk them with a simple increment
    /// and use each value directly as an index into Dictionary.
    /// </summary>
    HumanMarauders = 0,
    HumanResistanceFighters = 1,
    HumanColonyRebellions = 2,

    ZenithTraders = 3,
    ZenithMiners = 4,
    ZenithDysonSphere = 5,
    ZenithDevourer = 6,
    BrokenGolemsEasy = 7,
    BrokenGolemsModerate = 8,
    BrokenGolemsHard = 9,
    BotnetGolemEasy = 10,
    BotnetGolemModerate = 11,
    BotnetGolemHard = 12,

    NeinzulRocketryCorps = 13,
    NeinzulPreservationWardens = 14,
    NeinzulRoamingEnclaves = 15,

    FallenSpire = 16,
    SpireCivilianLeaders = 17,
    SpirecraftEasy = 18,
    SpirecraftModerate = 19,
    SpirecraftHard = 20,

    DarkSpire = 21,

    ChampionAltProgress = 22,
    ChampionNemesis = 23,

    ShowdownDevices = 24,

    NomadPlanets = 25,
    ExodianBlade = 26,


    /// <summary>
    /// Because the values above are 0 to 26 with no gaps, Length equals 27, the number of factions;
    /// it sizes Dictionary and is where the Initialize loop stops.
    /// </summary>
    Length,
    /// <summary>
    /// _Max is just another name for Length and adds no extra slot.
    /// </summary>
    _Max = Length
}


/// <summary>
/// Holds the fixed settings for one minor faction and routes that faction's runtime work, such as
/// ticking, clearing and save state, to its logic singleton.
/// </summary>
public class AIMinorFactionData
{
    public string Name = "";
    public string Description = "";
    /// <summary>
    /// Length is not a real faction; the constructor always replaces it with the requested type.
    /// </summary>
    public AIMinorFaction Type = AIMinorFaction.Length;
    public Expansion AssociatedExpansion = Expansion.None;
    /// <summary>
    /// Set to true only for ChampionAltProgress and NomadPlanets.
    /// </summary>
    public bool ImpactsMapGen = false;

    /// <summary>
    /// These defaults of 1 apply to any type whose case below sets no intensity, so for example
    /// ZenithTraders ends up with MaximumIntensity 1 and DefaultIntensity 1.
    /// </summary>
    public int MaximumIntensity = 1;
    public int DefaultIntensity = 1;


    /// <summary>
    /// Fills in the expansion and intensity for the given type, then looks up the display text;
    /// Initialize calls it once per enum value.
    /// </summary>
    public AIMinorFactionData(AIMinorFaction Type)
    {
        this.Type = Type;

        // Every enum value from 0 to 26 has its own case, so every faction gets an expansion;
        // cases that set no intensity keep the field defaults.
        switch (this.Type)
        {
            case AIMinorFaction.HumanMarauders:
                AssociatedExpansion = Expansion.None;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.HumanResistanceFighters:
                AssociatedExpansion = Expansion.None;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.HumanColonyRebellions:
                AssociatedExpansion = Expansion.None;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.ZenithTraders:
                AssociatedExpansion = Expansion.ZenithRemnant;
                break;

            case AIMinorFaction.ZenithMiners:
                AssociatedExpansion = Expansion.ZenithRemnant;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.ZenithDysonSphere:
                AssociatedExpansion = Expansion.ZenithRemnant;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.ZenithDevourer:
                AssociatedExpansion = Expansion.ZenithRemnant;
                break;

            case AIMinorFaction.BrokenGolemsEasy:
                AssociatedExpansion = Expansion.ZenithRemnant;
                break;

            case AIMinorFaction.BrokenGolemsModerate:
                AssociatedExpansion = Expansion.ZenithRemnant;
                break;

            case AIMinorFaction.BrokenGolemsHard:
                AssociatedExpansion = Expansion.ZenithRemnant;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.BotnetGolemEasy:
                AssociatedExpansion = Expansion.ZenithRemnant;
                break;

            case AIMinorFaction.BotnetGolemModerate:
                AssociatedExpansion = Expansion.ZenithRemnant;
                break;

            case AIMinorFaction.BotnetGolemHard:
                AssociatedExpansion = Expansion.ZenithRemnant;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.NeinzulRocketryCorps:
                AssociatedExpansion = Expansion.ChildrenOfNeinzul;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.NeinzulPreservationWardens:
                AssociatedExpansion = Expansion.ChildrenOfNeinzul;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.NeinzulRoamingEnclaves:
                AssociatedExpansion = Expansion.ChildrenOfNeinzul;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.FallenSpire:
                AssociatedExpansion = Expansion.LightOfTheSpire;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.SpireCivilianLeaders:
                AssociatedExpansion = Expansion.LightOfTheSpire;
                break;

            case AIMinorFaction.SpirecraftEasy:
                AssociatedExpansion = Expansion.LightOfTheSpire;
                break;

            case AIMinorFaction.SpirecraftModerate:
                AssociatedExpansion = Expansion.LightOfTheSpire;
                break;

            case AIMinorFaction.SpirecraftHard:
                AssociatedExpansion = Expansion.LightOfTheSpire;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.DarkSpire:
                AssociatedExpansion = Expansion.AncientShadows;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.ChampionAltProgress:
                AssociatedExpansion = Expansion.AncientShadows;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                ImpactsMapGen = true;
                break;

            case AIMinorFaction.ChampionNemesis:
                AssociatedExpansion = Expansion.AncientShadows;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                break;

            case AIMinorFaction.ShowdownDevices:
                AssociatedExpansion = Expansion.Vengeance;
                MaximumIntensity = 1;
                DefaultIntensity = 1;
                break;

            case AIMinorFaction.NomadPlanets:
                AssociatedExpansion = Expansion.DestroyerOfWorlds;
                MaximumIntensity = 10;
                DefaultIntensity = 4;
                ImpactsMapGen = true;
                break;

            case AIMinorFaction.ExodianBlade:
                AssociatedExpansion = Expansion.DestroyerOfWorlds;
                MaximumIntensity = 1;
                DefaultIntensity = 1;
                break;
        }


        //Set these after the expansion status is set
        if(Language.CurrentMinorFactions.Contains(Type.ToString()))
            Name = Language.CurrentMinorFactions.GetValue(Type.ToString());
        else
            Name = Type.ToString() + "*";

        // Adding Type to a string uses the enum name, so the key is, for example,
        // "DarkSpire_Desc"; if that key is missing, Description falls back to Name, which may be
        // the starred placeholder such as "DarkSpire*".
        if (Language.CurrentMinorFactions.Contains(Type + "_Desc"))
            Description = Language.CurrentMinorFactions.GetValue(Type + "_Desc");
        else
            Description = Name;
    }


    /// <summary>
    /// A faction with no expansion is always enabled; otherwise only the Available and TrialOnly
    /// statuses count, and every other status makes it disabled. This does not look at the per-game
    /// options; FillWorkingList checks those separately.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            if (AssociatedExpansion != Expansion.None)
            {
                ExpansionsStatus Info = Game.GetExpansionStatus(AssociatedExpansion);

                if (Info == ExpansionsStatus.Available || Info == ExpansionsStatus.TrialOnly)
                    return true;
                else
                    return false;
            }
            else
            {
                return true;
            }
        }
    }


    /// <summary>
    /// Only ten types have logic here: FallenSpire, the Hard golem and Spirecraft variants,
    /// DarkSpire, RoamingEnclaves, ShowdownDevices, NomadPlanets, ExodianBlade and ChampionNemesis;
    /// every other type, including the Easy and Moderate variants, returns without doing anything.
    /// </summary>
    public void PerformPerGameSecondLogic()
    {
        switch (Type)
        {
            case AIMinorFaction.FallenSpire:
                SpecialLogic_FallenSpire.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.BrokenGolemsHard:
                MinorFactionLogic_BrokenGolems.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.BotnetGolemHard:
                MinorFactionLogic_BotnetGolem.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.SpirecraftHard:
                MinorFactionLogic_Spirecraft.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.DarkSpire:
                MinorFactionLogic_DarkSpire.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.NeinzulRoamingEnclaves:
                MinorFactionLogic_RoamingEnclaves.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.ShowdownDevices:
                MinorFactionLogic_ShowdownDevices.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.NomadPlanets:
                MinorFactionLogic_NomadPlanets.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.ExodianBlade:
                MinorFactionLogic_ExodianBlade.Instance.PerformPerGameSecondMainThreadLogic();
                break;

            case AIMinorFaction.ChampionNemesis:
                MinorFactionLogic_AltChampNemesis.Instance.PerformPerGameSecondMainThreadLogic();
                break;
        }
    }

    /// <summary>
    /// Uses the same ten types as the per-second method and tells each matching singleton to drop
    /// its whole-game state; other types do nothing.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        switch (Type)
        {
            case AIMinorFaction.FallenSpire:
                SpecialLogic_FallenSpire.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.BrokenGolemsHard:
                MinorFactionLogic_BrokenGolems.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.BotnetGolemHard:
                MinorFactionLogic_BotnetGolem.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.SpirecraftHard:
                MinorFactionLogic_Spirecraft.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.DarkSpire:
                MinorFactionLogic_DarkSpire.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.NeinzulRoamingEnclaves:
                MinorFactionLogic_RoamingEnclaves.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.ShowdownDevices:
                MinorFactionLogic_ShowdownDevices.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.NomadPlanets:
                MinorFactionLogic_NomadPlanets.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.ExodianBlade:
                MinorFactionLogic_ExodianBlade.Instance.PerformClearEntireGameLogic();
                break;

            case AIMinorFaction.ChampionNemesis:
                MinorFactionLogic_AltChampNemesis.Instance.PerformClearEntireGameLogic();
                break;
        }
    }


    public bool SerializeStateToStringBuilder(StringBuilder Builder, bool AddLeadingDelimiter)
    {
        switch (Type)
        {
            case AIMinorFaction.FallenSpire:
                // The number written is the enum's integer value, so save data depends on those
                // values staying the same.
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                SpecialLogic_FallenSpire.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.BrokenGolemsHard:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_BrokenGolems.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.BotnetGolemHard:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_BotnetGolem.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.SpirecraftHard:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_Spirecraft.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.DarkSpire:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_DarkSpire.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.NeinzulRoamingEnclaves:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_RoamingEnclaves.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.ShowdownDevices:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_ShowdownDevices.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.NomadPlanets:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_NomadPlanets.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.ExodianBlade:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_ExodianBlade.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            case AIMinorFaction.ChampionNemesis:
                if (AddLeadingDelimiter) Builder.Append('@');
                Builder.Append("MinorFactionState|").Append((int)Type).Append('|');
                MinorFactionLogic_AltChampNemesis.Instance.SerializeStateToStringBuilder(Builder);
                return true;

            // Types without a logic singleton have no state to save.
            default:
                return false;
        }
    }

    /// <summary>
    /// Handles the same ten types as the serializer and passes Data unchanged to the matching
    /// singleton, so any state written above can be read back. For other types Data is ignored.
    /// </summary>
    public void ReadStateFromString(string Data)
    {
        switch (Type)
        {
            case AIMinorFaction.FallenSpire:
                SpecialLogic_FallenSpire.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.BrokenGolemsHard:
                MinorFactionLogic_BrokenGolems.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.BotnetGolemHard:
                MinorFactionLogic_BotnetGolem.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.SpirecraftHard:
                MinorFactionLogic_Spirecraft.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.DarkSpire:
                MinorFactionLogic_DarkSpire.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.NeinzulRoamingEnclaves:
                MinorFactionLogic_RoamingEnclaves.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.ShowdownDevices:
                MinorFactionLogic_ShowdownDevices.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.NomadPlanets:
                MinorFactionLogic_NomadPlanets.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.ExodianBlade:
                MinorFactionLogic_ExodianBlade.Instance.ReadStateFromString(Data);
                break;

            case AIMinorFaction.ChampionNemesis:
                MinorFactionLogic_AltChampNemesis.Instance.ReadStateFromString(Data);
                break;
        }
    }



    /// <summary>
    /// Passes the caller's alert list to the matching singleton, which may add incoming-wave
    /// entries to it; types without logic leave the list unchanged.
    /// </summary>
    public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
    {
        switch (Type)
        {
            case AIMinorFaction.FallenSpire:
                SpecialLogic_FallenSpire.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.BrokenGolemsHard:
                MinorFactionLogic_BrokenGolems.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.BotnetGolemHard:
                MinorFactionLogic_BotnetGolem.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.SpirecraftHard:
                MinorFactionLogic_Spirecraft.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.DarkSpire:
                MinorFactionLogic_DarkSpire.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.NeinzulRoamingEnclaves:
                MinorFactionLogic_RoamingEnclaves.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.ShowdownDevices:
                MinorFactionLogic_ShowdownDevices.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.NomadPlanets:
                MinorFactionLogic_NomadPlanets.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.ExodianBlade:
                MinorFactionLogic_ExodianBlade.Instance.CheckForAlertsToAdd(AlertList);
                break;

            case AIMinorFaction.ChampionNemesis:
                MinorFactionLogic_AltChampNemesis.Instance.CheckForAlertsToAdd(AlertList);
                break;
        }
    }



    /// <summary>
    /// Filtered copy of List, rebuilt by FillWorkingList to hold only the factions usable under the
    /// current options.
    /// </summary>
    public static List<AIMinorFactionData> WorkingList = new List<AIMinorFactionData>();
    /// <summary>
    /// Every faction, one entry per enum value, sorted by expansion and then type once Initialize
    /// has run.
    /// </summary>
    public static List<AIMinorFactionData> List = new List<AIMinorFactionData>();
    /// <summary>
    /// The same objects as List, but indexed by (int)AIMinorFaction so a lookup by type is direct;
    /// each slot is filled by Initialize.
    /// </summary>
    public static AIMinorFactionData[] Dictionary = new AIMinorFactionData[(int)AIMinorFaction.Length];

    /// <summary>
    /// Stops a second Initialize call from adding duplicate entries to List and rebuilding the
    /// objects.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Because this runs only once, the names and descriptions reflect whatever language table is
    /// loaded at that first call.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        AIMinorFactionData Temp;

        // Walks 0 to 26 in order, so each Dictionary slot is set exactly once and List gets one
        // object per faction.
        for (AIMinorFaction i = AIMinorFaction.HumanMarauders; i < AIMinorFaction.Length; i++)
        {
            Temp = new AIMinorFactionData(i);
            AIMinorFactionData.List.Add(Temp);
            AIMinorFactionData.Dictionary[(int)i] = Temp;
        }


        // Only List is sorted; Dictionary keeps its index-by-type layout.
        SortListOfMinorFactions(AIMinorFactionData.List);
    }

    /// <summary>
    /// Sorts in place by the expansion's underlying value and then by faction number within an
    /// expansion. For example, ZenithTraders (3) comes before ZenithMiners (4) under ZenithRemnant.
    /// Since no two entries share a Type, the result is fully determined even though List.Sort is
    /// not stable.
    /// </summary>
    private static void SortListOfMinorFactions(List<AIMinorFactionData> ListToSort)
    {
        ListToSort.Sort(delegate (AIMinorFactionData s1, AIMinorFactionData s2) {

            // Comparing enums compares their integer values, so the order between expansions
            // follows the Expansion enum's numbering.
            int Result = s1.AssociatedExpansion.CompareTo(s2.AssociatedExpansion);

            if (Result != 0)
                return (Result);

            Result = s1.Type.CompareTo(s2.Type);

            return Result;
        });
    }


    /// <summary>
    /// Rebuilds WorkingList from scratch each time it is called, so older entries never remain; if
    /// Initialize has not run, List is empty and so is WorkingList.
    /// </summary>
    public static void FillWorkingList()
    {
        // Clearing first means calling this repeatedly does not create duplicates.
        AIMinorFactionData.WorkingList.Clear();

        foreach (AIMinorFactionData Data in AIMinorFactionData.List)
        {
            // Drops factions whose expansion is not Available or TrialOnly.
            if (!Data.IsEnabled)
                continue;

            // Even an available expansion must also be switched on in the current game options;
            // factions with no expansion skip this check.
            if (Data.AssociatedExpansion != Expansion.None)
            {
                // EnabledExpansions is indexed by the expansion's integer value.
                if (!Game.Instance.Options.EnabledExpansions[(int)Data.AssociatedExpansion])
                    continue;
            }

            AIMinorFactionData.WorkingList.Add(Data);
        }

        // Keeps WorkingList in the same expansion-then-type order as List.
        SortListOfMinorFactions(AIMinorFactionData.WorkingList);
    }
}
