/*
 * Holds a match's setup options and converts them to and from one comma-separated state string.
 * CreateStateString writes the options in a fixed field order, and ReadStateString reads the same
 * positions back. The reader gives defaults to fields that shorter strings lack and converts
 * legacy fields into their current form. Static helpers encode the option arrays as dash-separated
 * sub-lists. CalculateNonSerializedMembers derives difficulty totals from the players and planets
 * in Game.Instance; these totals are not in the state string and keep their values until it is
 * called again.
 */
using System;
using System.Text;
using System.Collections.Generic;

public enum PlotDuplicateSelf
{
    Always,
    WhenNoDisable,
    Never
};

public enum PlotOnly
{
    Always,
    WhenNotDisabled,
    Never
};

/// <summary>
/// Stored in the state string as its integer value (field 6), so reordering these members would
/// change how saved strings read back.
/// </summary>
public enum CombatStyle
{
    Classic,
    Normal,
    Flow,
    FastAndDangerous,
    Blitz
};

public class CurrentOptions
{
    #region Public
    /// <summary>
    /// Recomputes the Total* fields from Game.Instance. The planet count, role modifier and the
    /// special difficulty modifier all come out of one pass over players and one over planets.
    /// </summary>
    public void CalculateNonSerializedMembers()
    {
        int NumHumanPlayers = 0;
        FInt ExtraSpecialDueToRoles = Mat.Zero;
        FInt HighestHumanDifficulty = Mat.One;
        int HighestHandicap = 0;
        // Counts players that qualify for special difficulty and sums each player's role-based
        // extra. AI players also raise the running highest difficulty and handicap, which both
        // start at their floor values.
        foreach (Player Pl in Game.Instance.players)
        {
            if (Pl.GetShouldCountAsNormalHumanPlayerForSpecialDifficulty())
                NumHumanPlayers++;

            ExtraSpecialDueToRoles += Pl.GetExtraSpecialDifficultyDueToRole();

            if (Pl.Type == PlayerType.AI)
            {
                if (Pl.AIDifficulty > HighestHumanDifficulty)
                    HighestHumanDifficulty = Pl.AIDifficulty;

                if (Pl.HandicapInteger > HighestHandicap)
                    HighestHandicap = Pl.HandicapInteger;
            }
        }

        TotalNormalPlanets = 0;
        int NumNonHomeworld = 0;
        // Obstacle and offroad planets are excluded from TotalNormalPlanets. Of the rest, only
        // planets that were originally home planets and still have a ControllingPlayer of zero or
        // more add to NumNonHomeworld.
        foreach (var Plan in Game.Instance.planets)
        {
            if (Plan.IsObstacle || Plan.IsOffroad) continue;
            TotalNormalPlanets++;
            if (!Plan.WasOriginallyHomePlanet) continue;
            if (Plan.ControllingPlayer < 0) continue;
            NumNonHomeworld++;
        }
        // The first two such planets are not counted as extra. For example, 4 qualifying planets
        // give 2, and 1 qualifying planet gives -1.
        int ExtraHomeworldsCount = NumNonHomeworld - 2;

        // Floored at 1, so at least one player's worth of knowledge is granted even when no player
        // qualifies.
        TotalHumanPlayersThatGetKnowledgeCount = NumHumanPlayers;
        if (TotalHumanPlayersThatGetKnowledgeCount < 1)
            TotalHumanPlayersThatGetKnowledgeCount = 1;

        // Takes the larger of the two counts. For example, 1 human and 2 extra homeworlds gives 2,
        // and 3 humans and 2 extra homeworlds gives 3.
        if (NumHumanPlayers >= ExtraHomeworldsCount)
            TotalHumanPlayerPlusExtraHomeworldsCount = NumHumanPlayers;
        else
            TotalHumanPlayerPlusExtraHomeworldsCount = ExtraHomeworldsCount;

        TotalPlayerRoleCausedDifficultyModifier = TotalHumanPlayerPlusExtraHomeworldsCount + ExtraSpecialDueToRoles;

        FInt DifficultyModifier = GetDifficultyCausedSpecialDifficultyModifier(false);

        FInt HandicapModifier;
        if (HighestHandicap < 0)
            HandicapModifier = Mat.One;
        else
        {
            // The handicap adds 1% per point, expressed in thousandths. A handicap of 5 gives 1050
            // parts, which splits into whole part 1 and fraction 50, for a multiplier of 1.050. A
            // handicap of 0 gives exactly 1.
            int NumThousandParts = 1000 + (HighestHandicap * 10);
            HandicapModifier = FInt.FromParts(NumThousandParts / 1000, NumThousandParts % 1000);
        }

        // The three factors multiply. For example, a role modifier of 2, a difficulty modifier of
        // 1.625 and a handicap modifier of 1.05 give about 3.41.
        TotalSpecialDifficultyModifier = TotalPlayerRoleCausedDifficultyModifier * DifficultyModifier * HandicapModifier;
    }
    /// <summary>
    /// Maps the highest AIDifficulty among AI players, starting from a floor of 1, to a
    /// piecewise-linear multiplier. With ReturnNoLessThanOne set, any result below 1 is raised to
    /// 1.
    /// </summary>
    public FInt GetDifficultyCausedSpecialDifficultyModifier(bool ReturnNoLessThanOne)
    {
        FInt HighestHumanDifficulty = Mat.One;
        foreach (Player Pl in Game.Instance.players)
        {
            if (Pl.Type != PlayerType.AI)
                continue;

            if (Pl.AIDifficulty > HighestHumanDifficulty)
                HighestHumanDifficulty = Pl.AIDifficulty;
        }

        FInt DifficultyModifier;
        // FromParts takes a whole part and thousandths, as the handicap code above shows. Below 7
        // the result is 0.15 per point, so 6 gives 0.9. From 7 it is 1 plus 1.25 per point, so 7.5
        // gives 1.625. From 8 it is 2.25 plus 2.25 per point, and 9 gives 4.5. From 9 it is 4.5
        // plus 4.5 per point. At 10 and above the value is a fixed 9, which equals the value the
        // previous segment reaches at 10.
        if (HighestHumanDifficulty < (FInt)7)
            DifficultyModifier = HighestHumanDifficulty * FInt.FromParts(0, 150);
        else if (HighestHumanDifficulty < (FInt)8)
            DifficultyModifier = Mat.One + ((HighestHumanDifficulty - (FInt)7) * FInt.FromParts(1, 250));
        else if (HighestHumanDifficulty < (FInt)9)
            DifficultyModifier = FInt.FromParts(2, 250) + ((HighestHumanDifficulty - (FInt)8) * FInt.FromParts(2, 250));
        else if (HighestHumanDifficulty < (FInt)10)
            DifficultyModifier = FInt.FromParts(4, 500) + ((HighestHumanDifficulty - (FInt)9) * FInt.FromParts(4, 500));
        else
            DifficultyModifier = (FInt)9;

        if (ReturnNoLessThanOne && DifficultyModifier < Mat.One) DifficultyModifier = Mat.One;

        return DifficultyModifier;
    }

    public bool UseShipCap = true;
    public bool ParasitesSkipShipCap = false;
    public int AutoAIProgressAmount = 1;
    public int AutoAIProgressMinutes = 30;
    public int OriginalStartingHumanPlayers = 1;
    public MapStyle MapStyle = global::MapStyle.Unknown;

    /// <summary>
    /// Indexed by AIModifier. Each entry is true when that modifier is active.
    /// </summary>
    public bool[] AIMods = new bool[(int)AIModifier._Max];

    /// <summary>
    /// Plot intensities for the two AI players, indexed by AIPlot, where 0 means off. The arrays
    /// are readonly, so ReadStateString clears and refills them in place instead of replacing them.
    /// </summary>
    public readonly int[] FirstAIPlayerPlots = new int[(int)AIPlot._Max];
    public readonly int[] SecondAIPlayerPlots = new int[(int)AIPlot._Max];

    /// <summary>
    /// Minor faction intensities indexed by AIMinorFaction, where 0 means disabled.
    /// </summary>
    public readonly int[] AIMinorFactions = new int[(int)AIMinorFaction._Max];

    public readonly bool[] EnabledExpansions = new bool[(int)Expansion._Max];

    public FogOfWarType FowType = FogOfWarType.Full;
    public bool ShowsNonScoutedWormholeLinks = true;
    public ShipDifficulty AvailableShips = ShipDifficulty.Simple;
    public CombatStyle CurrentCombatStyle = CombatStyle.Normal;

    public bool HasCloaking = true;
    public bool HasTeleporting = true;
    public bool HasHeavyDefense = true;
    public bool HasMines = true;
    public bool HasParasites = true;
    public bool HasStarships = true;
    public bool HasTurrets = true;
    public bool HasTractorBeams = true;
    public bool HasCoreShieldGenerators = true;
    public bool HasSwallowers = true;
    public bool HasFastDrones = true;
    public bool HasDireGuardianLairs = true;

    public bool EnableCheats = false;
    public bool HasUsedCheats = false;

    public bool HideMinorFactionsOnGalaxyStats = false;
    public bool HideAIModifiersOnGalaxyStats = false;
    public bool HideAutoAIPOnGalaxyStats = false;
    public bool HideFirstAIPlayerPlotsOnGalaxyStats = false;
    public bool HideSecondAIPlayerPlotsOnGalaxyStats = false;
    /// <summary>
    /// Null until SetStartingData fills each of these three with its type's DefaultData, which
    /// happens when the constructor runs.
    /// </summary>
    public PerformanceModeData Performance = null;
    public UnitCapScaleData UnitCapScale = null;
    public CampaignTypeData Campaign = null;
    /// <summary>
    /// Defaults to -1, which is also what ReadStateString assigns when the state string has no
    /// field 20.
    /// </summary>
    public int GameOverSecond = -1;

    /// <summary>
    /// These five fields are outputs of CalculateNonSerializedMembers and are not written to the
    /// state string.
    /// </summary>
    public int TotalHumanPlayerPlusExtraHomeworldsCount = 1;
    public int TotalHumanPlayersThatGetKnowledgeCount = 1;
    public FInt TotalPlayerRoleCausedDifficultyModifier = Mat.One;
    public FInt TotalSpecialDifficultyModifier = Mat.One;
    public int TotalNormalPlanets = 0;
    #endregion

    #region Helpers
    public CurrentOptions()
    {
        SetStartingData();
    }
    /// <summary>
    /// Only player numbers 8 and 9 have plots, read from the first and second arrays respectively.
    /// Any other number returns 0.
    /// </summary>
    public int GetPlayerPlotIntensity(int PlayerNumber, AIPlot Plot)
    {
        if (PlayerNumber < 8)
            return 0;
        else if (PlayerNumber == 8)
            return FirstAIPlayerPlots[(int)Plot];
        else if (PlayerNumber == 9)
            return SecondAIPlayerPlots[(int)Plot];
        else
            return 0;
    }

    /// <summary>
    /// Builds a localized, comma-separated list of the ship types switched off. It returns an empty
    /// string when every Has* flag is true.
    /// </summary>
    public string GetDisabledShipTypesString()
    {
        string ToReturn = "";

        if(!HasCloaking) AppendShipType(ref ToReturn, "TCloaking");
        if(!HasTeleporting) AppendShipType(ref ToReturn, "TTeleporting");
        if(!HasHeavyDefense) AppendShipType(ref ToReturn, "THeavyDefense");
        if(!HasMines) AppendShipType(ref ToReturn, "TMines");
        if(!HasParasites) AppendShipType(ref ToReturn, "TParasites");
        if(!HasStarships) AppendShipType(ref ToReturn, "TStarships");
        if(!HasTurrets) AppendShipType(ref ToReturn, "TTurrets");
        if(!HasTractorBeams) AppendShipType(ref ToReturn, "TTractorBeams");
        if(!HasCoreShieldGenerators) AppendShipType(ref ToReturn, "TCoreShieldGenerators");
        if(!HasSwallowers) AppendShipType(ref ToReturn, "TSwallowers");
        if(!HasFastDrones) AppendShipType(ref ToReturn, "TFastDrones");
        if(!HasDireGuardianLairs) AppendShipType(ref ToReturn, "TDireGuardianLairs");

        return ToReturn;
    }

    /// <summary>
    /// The key goes through Language.Current.GetValue. A ", " separator is added only when the
    /// string already holds an entry, so the list never starts with a comma.
    /// </summary>
    private void AppendShipType(ref string FullString, string TypeName)
    {
        if(FullString != "")
        {
            FullString += ", ";
        }

        FullString += Language.Current.GetValue(TypeName);
    }

    /// <summary>
    /// Walks every Expansion value from None up to _Max and joins the localized names of the
    /// enabled ones. The lookup key is built from the expansion's integer value.
    /// </summary>
    public string GetExpansionsString()
    {
        string ToReturn = "";

        for (Expansion i = Expansion.None; i < Expansion._Max; i++)
        {
            if (!EnabledExpansions[(int)i]) continue;
            if (ToReturn != "") ToReturn += ", ";
            ToReturn += Language.Current.GetValue("Expansion" + (int)i + "NamePart");
        }

        return ToReturn;
    }

    /// <summary>
    /// Recounts the players whose Type is Player, skipping null entries and tolerating a missing
    /// game or player list. It then fills any of Performance, UnitCapScale and Campaign that is
    /// still null with its DefaultData, leaving values already set untouched.
    /// </summary>
    public void SetStartingData()
    {
        OriginalStartingHumanPlayers = 0;
        if (Game.Instance != null && Game.Instance.players != null)
        {
            foreach (Player Pl in Game.Instance.players)
            {
                if (Pl == null)
                    continue;
                if (Pl.Type == PlayerType.Player)
                    OriginalStartingHumanPlayers++;
            }
        }

        if (Performance == null)
            Performance = PerformanceModeData.DefaultData;

        if (UnitCapScale == null)
            UnitCapScale = UnitCapScaleData.DefaultData;

        if (Campaign == null)
            Campaign = CampaignTypeData.DefaultData;
    }

    /// <summary>
    /// Only when MainFaction has an intensity of at least 1 is each listed faction with a positive
    /// intensity reset to 0. Otherwise nothing changes.
    /// </summary>
    public void RemoveMinorFactionsIfHasOtherMinorFaction(AIMinorFaction MainFaction, params AIMinorFaction[] FactionsToRemove)
    {
        if (AIMinorFactions[(int)MainFaction] < 1)
            return;
        foreach (var Fac in FactionsToRemove)
        {
            if (AIMinorFactions[(int)Fac] < 1)
                continue;
            AIMinorFactions[(int)Fac] = 0;
        }
    }

    /// <summary>
    /// Appends every option as one comma-terminated field, so the output ends with a comma. Field
    /// positions are the contract with ReadStateString: index 0 is UseShipCap, 4 is the AI mods, 22
    /// is the expansions, 32 to 34 are the minor factions and plots, and 40 to 41 are the last two
    /// ship flags.
    /// </summary>
    public void CreateStateString(StringBuilder Builder)
    {
        string AIMString = GetStringFromAIMods(AIMods);
        string FAIPPString = GetStringFromAIPlots(FirstAIPlayerPlots);
        string SAIPPString = GetStringFromAIPlots(SecondAIPlayerPlots);
        string EEString = GetStringFromEnabledExpansions(EnabledExpansions);
        string AIMFSString = GetStringFromAIMinorFactions(AIMinorFactions);

        Builder.Append(Configuration.WriteBool(UseShipCap)).Append(",");
        Builder.Append(AutoAIProgressAmount).Append(",");
        Builder.Append(AutoAIProgressMinutes).Append(",");
        Builder.Append((int)FowType).Append(",");
        Builder.Append(AIMString).Append(",");
        Builder.Append((int)AvailableShips).Append(",");
        Builder.Append((int)CurrentCombatStyle).Append(",");
        Builder.Append(Configuration.WriteBool(false)).Append(","); // Unused CommanderShipAlwaysFights
        Builder.Append(Configuration.WriteBool(HasCloaking)).Append(",");
        Builder.Append(Configuration.WriteBool(HasTeleporting)).Append(",");
        Builder.Append(Configuration.WriteBool(HasHeavyDefense)).Append(",");
        Builder.Append(Configuration.WriteBool(HasMines)).Append(",");
        Builder.Append(Configuration.WriteBool(HasParasites)).Append(",");
        Builder.Append(Configuration.WriteBool(HasStarships)).Append(",");
        Builder.Append(Configuration.WriteBool(HasTurrets)).Append(",");
        Builder.Append(Configuration.WriteBool(HasTractorBeams)).Append(",");
        Builder.Append(Configuration.WriteBool(EnableCheats)).Append(",");
        Builder.Append(Configuration.WriteBool(ParasitesSkipShipCap)).Append(",");
        Builder.Append(OriginalStartingHumanPlayers).Append(",");
        Builder.Append((int)MapStyle).Append(",");
        Builder.Append(GameOverSecond).Append(",");
        // Appended through StringBuilder's bool overload rather than Configuration.WriteBool, and
        // ReadStateString reads it back with Convert.ToBoolean to match.
        Builder.Append(HasUsedCheats).Append(",");
        Builder.Append(EEString).Append(",");
        // Sections 23 to 25 are left empty. When ReadStateString meets an empty value, the _Old
        // parsers return without changing the arrays they were given, while the current data is in
        // fields 32 to 34.
        Builder.Append("").Append(","); // Section 23, unused
        Builder.Append("").Append(","); // Section 24, unused
        Builder.Append("").Append(","); // Section 25, unused
        Builder.Append(Configuration.WriteBool(ShowsNonScoutedWormholeLinks)).Append(",");
        // Falls back to the default mode when Performance is null. UnitCapScale and Campaign are
        // dereferenced directly, so they rely on SetStartingData or ReadStateString having set
        // them.
        Builder.Append((int)(Performance == null ? PerformanceModeData.Default : Performance.Mode)).Append(",");
        Builder.Append((int)UnitCapScale.Type).Append(",");
        Builder.Append((int)Campaign.Type).Append(",");
        Builder.Append(Configuration.WriteBool(HasCoreShieldGenerators)).Append(",");
        Builder.Append(Configuration.WriteBool(HasSwallowers)).Append(",");
        Builder.Append(AIMFSString).Append(",");
        Builder.Append(FAIPPString).Append(",");
        Builder.Append(SAIPPString).Append(",");
        Builder.Append(Configuration.WriteBool(HideMinorFactionsOnGalaxyStats)).Append(",");
        Builder.Append(Configuration.WriteBool(HideAIModifiersOnGalaxyStats)).Append(",");
        Builder.Append(Configuration.WriteBool(HideAutoAIPOnGalaxyStats)).Append(",");
        Builder.Append(Configuration.WriteBool(HideFirstAIPlayerPlotsOnGalaxyStats)).Append(",");
        Builder.Append(Configuration.WriteBool(HideSecondAIPlayerPlotsOnGalaxyStats)).Append(",");

        Builder.Append(Configuration.WriteBool(HasFastDrones)).Append(",");
        Builder.Append(Configuration.WriteBool(HasDireGuardianLairs)).Append(",");
    }
    /// <summary>
    /// An empty string returns at once and leaves every field unchanged. Fields 0 to 16, except 4,
    /// are indexed unconditionally, so a shorter non-empty string throws. Later fields are each
    /// guarded by a length check and given a default when absent.
    /// </summary>
    public void ReadStateString(string StateString, bool UpdateLobby)
    {
        if (StateString == "")
            return;

        var Split = StateString.Split(',');

        UseShipCap = Configuration.ReadBool(Split[0]);
        AutoAIProgressAmount = Convert.ToInt32(Split[1]);
        AutoAIProgressMinutes = Convert.ToInt32(Split[2]);
        FowType = (FogOfWarType)Convert.ToInt32(Split[3]);
        AvailableShips = (ShipDifficulty)Convert.ToInt32(Split[5]);
        CurrentCombatStyle = (CombatStyle)Convert.ToInt32(Split[6]);
        // Field 7 is kept only for the migration near the end. When set, it raises the
        // FightToDeath plot for both AI players.
        bool OldCommanderShipAlwaysFights = Configuration.ReadBool(Split[7]);
        HasCloaking = Configuration.ReadBool(Split[8]);
        HasTeleporting = Configuration.ReadBool(Split[9]);
        HasHeavyDefense = Configuration.ReadBool(Split[10]);
        HasMines = Configuration.ReadBool(Split[11]);
        HasParasites = Configuration.ReadBool(Split[12]);
        HasStarships = Configuration.ReadBool(Split[13]);
        HasTurrets = Configuration.ReadBool(Split[14]);
        HasTractorBeams = Configuration.ReadBool(Split[15]);
        EnableCheats = Configuration.ReadBool(Split[16]);
        // The fallback branches below give old strings defaults. Without field 18, the human count
        // is recomputed from the current players through SetStartingData. Without field 21,
        // HasUsedCheats copies EnableCheats.
        if (Split.Length > 17)
            ParasitesSkipShipCap = Configuration.ReadBool(Split[17]);
        if (Split.Length > 18)
            OriginalStartingHumanPlayers = Convert.ToInt32(Split[18]);
        else
            SetStartingData();
        if (Split.Length > 19)
            MapStyle = (MapStyle)Convert.ToInt32(Split[19]);
        else
            MapStyle = global::MapStyle.Unknown;
        if (Split.Length > 20)
            GameOverSecond = Convert.ToInt32(Split[20]);
        else
            GameOverSecond = -1;
        if (Split.Length > 21)
            HasUsedCheats = Convert.ToBoolean(Split[21]);
        else
            HasUsedCheats = EnableCheats;

        // Each array is cleared before parsing, so values from a previous read cannot survive into
        // the new state.
        for (int i = 0; i < AIMods.Length; i++)
            AIMods[i] = false;
        if (Split.Length > 4)
            GetAIModsFromString(AIMods, Split[4]);

        for (int i = 0; i < EnabledExpansions.Length; i++)
            EnabledExpansions[i] = false;
        if (Split.Length > 22)
            GetEnabledExpansionsFromString(EnabledExpansions, Split[22]);
        // Runs after the expansions are read, so the role list is rebuilt for the newly loaded
        // set.
        DoOnEnabledExpansionsPossiblyChangedLogic();

        for (int i = 0; i < AIMinorFactions.Length; i++)
            AIMinorFactions[i] = 0;
        // Fields 23 to 25 hold the old format of bare indices set to default intensity. Fields 32
        // to 34, when present, hold index-intensity pairs that are parsed afterwards and overwrite
        // the entries they name.
        if (Split.Length > 23)
            GetAIMinorFactionsFromString_Old(AIMinorFactions, Split[23]);

        for (int i = 0; i < FirstAIPlayerPlots.Length; i++)
            FirstAIPlayerPlots[i] = 0;
        if (Split.Length > 24)
            GetAIPlotsFromString_Old(FirstAIPlayerPlots, Split[24]);

        for (int i = 0; i < SecondAIPlayerPlots.Length; i++)
            SecondAIPlayerPlots[i] = 0;
        if (Split.Length > 25)
            GetAIPlotsFromString_Old(SecondAIPlayerPlots, Split[25]);

        if (Split.Length > 26)
            ShowsNonScoutedWormholeLinks = Configuration.ReadBool(Split[26]);

        // The index from the string is used directly as the lookup key, with no fallback for an
        // unknown value.
        if (Split.Length > 27)
            Performance = PerformanceModeData.Dictionary[Convert.ToInt32(Split[27])];
        else
            Performance = PerformanceModeData.DefaultData;

        if (Split.Length > 28)
            UnitCapScale = UnitCapScaleData.Dictionary[Convert.ToInt32(Split[28])];
        else
            UnitCapScale = UnitCapScaleData.DefaultData;

        // Campaign types missing from the dictionary, or fields that fail to parse, fall back to
        // Conquest. Conquest is also used when the field is absent.
        if (Split.Length > 29)
        {
            try
            {
                CampaignType CampaignTypeToUse = (CampaignType)Convert.ToInt32(Split[29]);
                if (CampaignTypeData.Dictionary.ContainsKey(CampaignTypeToUse))
                    Campaign = CampaignTypeData.Dictionary[CampaignTypeToUse];
                else
                    Campaign = CampaignTypeData.Dictionary[CampaignType.Conquest];
            }
            catch
            {
                Campaign = CampaignTypeData.Dictionary[CampaignType.Conquest];
            }
        }
        else
            Campaign = CampaignTypeData.Dictionary[CampaignType.Conquest];
        // When these fields are absent, defaults differ by flag: core shield generators are off,
        // while swallowers are on.
        if (Split.Length > 30)
            HasCoreShieldGenerators = Configuration.ReadBool(Split[30]);
        else
            HasCoreShieldGenerators = false;
        if (Split.Length > 31)
            HasSwallowers = Configuration.ReadBool(Split[31]);
        else
            HasSwallowers = true;

        if (Split.Length > 32)
            GetAIMinorFactionsFromString_New(AIMinorFactions, Split[32]);
        if (Split.Length > 33)
            GetAIPlotsFromString_New(FirstAIPlayerPlots, Split[33]);
        if (Split.Length > 34)
            GetAIPlotsFromString_New(SecondAIPlayerPlots, Split[34]);

        // The five hide flags are read only when all of fields 35 to 39 are present. Otherwise
        // they are all cleared.
        if (Split.Length > 39)
        {
            HideMinorFactionsOnGalaxyStats = Configuration.ReadBool(Split[35]);
            HideAIModifiersOnGalaxyStats = Configuration.ReadBool(Split[36]);
            HideAutoAIPOnGalaxyStats = Configuration.ReadBool(Split[37]);
            HideFirstAIPlayerPlotsOnGalaxyStats = Configuration.ReadBool(Split[38]);
            HideSecondAIPlayerPlotsOnGalaxyStats = Configuration.ReadBool(Split[39]);
        }
        else
        {
            HideMinorFactionsOnGalaxyStats = false;
            HideAIModifiersOnGalaxyStats = false;
            HideAutoAIPOnGalaxyStats = false;
            HideFirstAIPlayerPlotsOnGalaxyStats = false;
            HideSecondAIPlayerPlotsOnGalaxyStats = false;
        }

        if (Split.Length > 41)
        {
            HasFastDrones = Configuration.ReadBool(Split[40]);
            HasDireGuardianLairs = Configuration.ReadBool(Split[41]);
        }
        else
        {
            HasFastDrones = true;
            HasDireGuardianLairs = true;
        }

        // Must run after the plot arrays are parsed, or the clearing loops above would wipe it.
        // Intensities are only raised to the plot's default, never lowered.
        if (OldCommanderShipAlwaysFights)
        {
            if (FirstAIPlayerPlots[(int)AIPlot.FightToDeath] < AIPlotData.Dictionary[(int)AIPlot.FightToDeath].DefaultIntensity)
                FirstAIPlayerPlots[(int)AIPlot.FightToDeath] = AIPlotData.Dictionary[(int)AIPlot.FightToDeath].DefaultIntensity;
            if (SecondAIPlayerPlots[(int)AIPlot.FightToDeath] < AIPlotData.Dictionary[(int)AIPlot.FightToDeath].DefaultIntensity)
                SecondAIPlayerPlots[(int)AIPlot.FightToDeath] = AIPlotData.Dictionary[(int)AIPlot.FightToDeath].DefaultIntensity;
        }

        // Converts the Humanoid modifier into two minor factions at intensity 1 and clears the
        // modifier, so it never stays active after a read.
        if (AIMods[(int)AIModifier.Humanoid])
        {
            AIMods[(int)AIModifier.Humanoid] = false;
            AIMinorFactions[(int)AIMinorFaction.HumanResistanceFighters] = 1;
            AIMinorFactions[(int)AIMinorFaction.HumanMarauders] = 1;
        }

        // Comes last so the lobby is filled from the fully migrated options.
        if (UpdateLobby)
            LobbyOptions.Instance.PopulateFromGameOptions();
    }

    #region Stringify Things
    /// <summary>
    /// Encodes the indices of active modifiers joined by "-" and skips the None entry. For example,
    /// modifiers 2 and 5 give "2-5". A null array gives an empty string.
    /// </summary>
    public static string GetStringFromAIMods(bool[] AIMods)
    {
        string Return = "";
        if (AIMods != null)
        {
            for (int i = 0; i < AIMods.Length; i++)
            {
                if (!AIMods[i])
                    continue;
                if (i == (int)AIModifier.None)
                    continue;

                if (Return != "")
                    Return += "-";

                Return += i;
            }
        }

        return Return;
    }

    /// <summary>
    /// Clears the array, then sets each listed index. The None value is ignored, and an empty
    /// string leaves all entries false.
    /// </summary>
    public static void GetAIModsFromString(bool[] AIMods, string Data)
    {
        for (int i = 0; i < AIMods.Length; i++)
            AIMods[i] = false;
        if (Data != "")
        {
            var Split = Data.Split('-');
            if (Split.Length > 0)
            {
                foreach (string S in Split)
                {
                    AIModifier AIM = (AIModifier)Convert.ToInt32(S);
                    if (AIM == AIModifier.None)
                        continue;
                    AIMods[(int)AIM] = true;
                }
            }
        }
    }

    /// <summary>
    /// Writes index-intensity pairs for plots above 0, all joined by "-". For example, plot 3 at 2
    /// and plot 7 at 1 give "3-2-7-1". The loop bound is AIPlot.Length rather than the array's
    /// length.
    /// </summary>
    public static string GetStringFromAIPlots(int[] AIPlots)
    {
        string Return = "";
        if (AIPlots != null)
        {
            for (int i = 0; i < (int)AIPlot.Length; i++)
            {
                if (AIPlots[i] <= 0)
                    continue;

                if (Return != "")
                    Return += "-";

                Return += i + "-" + AIPlots[i];
            }
        }

        return Return;
    }

    /// <summary>
    /// Each element is a plot index whose entry is set to that plot's DefaultIntensity. Other
    /// entries keep their values, since nothing is cleared here.
    /// </summary>
    public static void GetAIPlotsFromString_Old(int[] AIPlots, string Data)
    {
        if (Data != "")
        {
            var Split = Data.Split('-');
            if (Split.Length > 0)
            {
                foreach (string S in Split)
                {
                    AIPlot Plot = (AIPlot)Convert.ToInt32(S);
                    AIPlots[(int)Plot] = AIPlotData.Dictionary[(int)Plot].DefaultIntensity;
                }
            }
        }
    }

    /// <summary>
    /// Reads elements two at a time as index and intensity. An unpaired last element is ignored
    /// because of the Pointer + 1 check. For example, "3-2-7" sets only plot 3 to 2.
    /// </summary>
    public static void GetAIPlotsFromString_New(int[] AIPlots, string Data)
    {
        if (Data != "")
        {
            var Split = Data.Split('-');
            if (Split.Length > 0)
            {
                for (int Pointer = 0; Pointer + 1 < Split.Length; Pointer+=2)
                {
                    AIPlot Plot = (AIPlot)Convert.ToInt32(Split[Pointer]);
                    AIPlots[(int)Plot] = Convert.ToInt32(Split[Pointer + 1]);
                }
            }
        }
    }

    /// <summary>
    /// Same pair encoding as GetStringFromAIPlots, but the loop bound is the array's own length.
    /// </summary>
    public static string GetStringFromAIMinorFactions(int[] AIMinorFactions)
    {
        string Return = "";
        if (AIMinorFactions != null)
        {
            for (int i = 0; i < AIMinorFactions.Length; i++)
            {
                if (AIMinorFactions[i] <= 0)
                    continue;

                if (Return != "")
                    Return += "-";

                Return += i + "-" + AIMinorFactions[i];
            }
        }

        return Return;
    }

    /// <summary>
    /// Each listed faction index is set to that faction's DefaultIntensity. Unlisted entries are
    /// left as they are.
    /// </summary>
    public static void GetAIMinorFactionsFromString_Old(int[] AIMinorFactions, string Data)
    {
        if (Data != "")
        {
            var Split = Data.Split('-');
            if (Split.Length > 0)
            {
                foreach (string S in Split)
                {
                    AIMinorFaction Plot = (AIMinorFaction)Convert.ToInt32(S);
                    AIMinorFactions[(int)Plot] = AIMinorFactionData.Dictionary[(int)Plot].DefaultIntensity;
                }
            }
        }
    }

    /// <summary>
    /// Pairs are read as index then intensity, and an unpaired trailing element is skipped.
    /// </summary>
    public static void GetAIMinorFactionsFromString_New(int[] AIMinorFactions, string Data)
    {
        if (Data != "")
        {
            var Split = Data.Split('-');
            if (Split.Length > 0)
            {
                for (int Pointer = 0; Pointer + 1 < Split.Length; Pointer += 2)
                {
                    AIMinorFaction Plot = (AIMinorFaction)Convert.ToInt32(Split[Pointer]);
                    AIMinorFactions[(int)Plot] = Convert.ToInt32(Split[Pointer + 1]);
                }
            }
        }
    }

    /// <summary>
    /// Lists the integer values of the enabled expansions joined by "-", starting from None, so
    /// index 0 is included when set.
    /// </summary>
    public static string GetStringFromEnabledExpansions(bool[] EnabledExpansions)
    {
        string Return = "";
        if (EnabledExpansions != null)
        {
            for (Expansion i = Expansion.None; i < Expansion._Max; i++)
            {
                if (!EnabledExpansions[(int)i]) continue;
                if (Return != "") Return += "-";
                Return += (int)i;
            }
        }

        return Return;
    }

    /// <summary>
    /// Clears the array, then marks each listed index. Each element is used as an array index
    /// directly.
    /// </summary>
    public static void GetEnabledExpansionsFromString(bool[] EnabledExpansions, string Data)
    {
        for (int i = 0; i < EnabledExpansions.Length; i++)
            EnabledExpansions[i] = false;

        if (Data != "")
        {
            var Split = Data.Split('-');
            if (Split.Length > 0)
            {
                foreach (string S in Split)
                {
                    int AsInt = Convert.ToInt32(S);
                    EnabledExpansions[AsInt] = true;
                }
            }
        }
    }

    /// <summary>
    /// ReadStateString calls this after loading expansions so the human role list is rebuilt to
    /// match.
    /// </summary>
    public void DoOnEnabledExpansionsPossiblyChangedLogic()
    {
        HumanPlayerRoleData.ReinitializeListForEnabledExpansions();
    }
    #endregion

    /// <summary>
    /// True when either AI player has the plot at an intensity above 0.
    /// </summary>
    public bool GetHasPlot(AIPlot plot)
    {
        if (FirstAIPlayerPlots[(int)plot] > 0)
            return true;
        if (SecondAIPlayerPlots[(int)plot] > 0)
            return true;
        return false;
    }

    /// <summary>
    /// A faction counts as present at any intensity above 0.
    /// </summary>
    public bool GetHasMinorFaction(AIMinorFaction faction)
    {
        return (AIMinorFactions[(int)faction] > 0);
    }
    #endregion
}
