/*
 * Holds one player's lobby identity, economy, AI wave-planning state, unit-type tables and
 * per-category object lists. It also defines how that state is created, reset and extended by
 * researching tech. The constructor makes the ten control-group lists, and the rest of the
 * lifecycle relies on them existing. Reset clears per-game state, plus lobby identity when
 * FullReset is set, then calls ResetShips and finally ResetUnitTypes. Because ResetUnitTypes runs
 * last, AI buy categories are rebuilt from the final Type, AIDifficulty and AITypeData and from
 * the just-cleared unlock lists. ResearchTech unlocks a tech either through a hacked planet's
 * bonus ship type or by paying knowledge or hero module unlock points.
 */
using System;
using System.Collections.Generic;

public partial class Player {
    /// <summary>
    /// Backing field for the Color property that the constructor and Reset assign through.
    /// </summary>
    private UnityEngine.Color color = ColorMath.White;
    public UnityEngine.Color ColorFullTrans = ColorMath.White;
    public UnityEngine.Color ColorMidTrans = ColorMath.White;
    public UnityEngine.Color ColorPartTrans = ColorMath.White;

    public int Number = 0;
    public int Team = 1;

    public string Name = "???";
    public bool IsTrialPlayer = false;
    /// <summary>
    /// Seven flags, all set to false by a full Reset.
    /// </summary>
    public bool[] AvailableExpansions = new bool[7];
    public PlayerType Type = PlayerType.Open;

    public bool SlotIsReservedInLobby = false;

    /// <summary>
    /// Restored to one by a full Reset, and passed into every AI Buy that ResetUnitTypes builds.
    /// </summary>
    public FInt AIDifficulty = Mat.One;

    public AITypeData AITypeData = null;

    public int HandicapInteger = 0;

    public bool IsReadyToStart = false;
    public bool IsUpdatingFromData = false;
    public bool HasWon = false;
    public bool IsBeingWaitedOn = false;
    public int OutstandingMessages = 0;
    public string LoadStatus = "";
    public int LastCrossPlanetGameSecond_FirstAIPlayerOnly = 0;
    public int NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly = 0;
    public bool IsConnected = false;
    public bool HasDesync = false;

    public PlayerStats Stats = new PlayerStats();
    public bool HasHadResourceEvent = false;

    public HumanPlayerRole HumanPlayerRole = HumanPlayerRole.None;

    public PlayerGalaxySettings GalaxySettings = new PlayerGalaxySettings();
    /// <summary>
    /// Keyed by an int; emptied by ResetShips rather than replaced, since the field is readonly.
    /// </summary>
    public readonly Dictionary<int, PlayerPlanetSettings> PerPlanetSettings = new Dictionary<int, PlayerPlanetSettings>();
    /// <summary>
    /// ResetShips fills each of the ten slots with a fresh settings object.
    /// </summary>
    public readonly PlayerControlGroupSettings[] PerControlGroupSettings = new PlayerControlGroupSettings[10];

    public ForegroundObjectType CurrentlySelectedHeroUnitType = ForegroundObjectType.FreeAgentBasicCommandShip;
    public readonly List<ForegroundObjectType> LastChosenHeroUnitModuleLoadout = new List<ForegroundObjectType>();

    // hero stuff
    public int ExperiencePoints = 0;
    public int ExperienceLevel = 1;
    public int SpentModuleUnlockPoints = 0;
    /// <summary>
    /// Both the field default and each reset put this back to 100.
    /// </summary>
    public int StoredShadowCapacitor = 100;

    // ai attack planning
    public long AISalvage = 0;
    public int GameSecondOfLastTimeAISalvageIncreasedFromZero = 0;
    public int GameSecondOfLastSalvageWave = 0;
    public FInt SurplusWaveStrengthDonatedFromReinforcements = Mat.Zero;
    public FInt SurplusCPAStrengthDonatedFromReinforcements = Mat.Zero;
    public FInt AccumulatedStrengthForNextWave = Mat.Zero;
    public int NumberOfEntryPointsDetectedAfterAnnouncingLastWave = 0;
    public FInt WaitingBasedMultiplierForNextNormalWave = Mat.One;
    /// <summary>
    /// Starts at 10, and ResetShips restores that same value.
    /// </summary>
    private int aIProgressionLevelTotal = 10;
    /// <summary>
    /// ResetShips zeroes this through the NegativeAIProgressionOffset property rather than the
    /// field.
    /// </summary>
    private int negativeAIProgressionOffset = 0;
    public int AITechLevel = 1;
    private int extraAIPFloor = 0;
    public int ReinforcementCounter = 0;
    public int LastHomeCoreLevel = 0;
    public int LastHomeCoreCreatedSecond = 0;
    public int MarauderCounter = 0;
    public int ResistanceFighterCounter = 0;
    public int PreservationWardenCounter = 0;
    public int RoamingEnclaveCounter = 0;
    public int ChampionCounter = 0;
    public int LastMiningGolemGameSecond = 0;
    public int LastRebelColonyGameSecond = 0;
    public int LastAIScrapWaveGameSecond = 0;
    public long LastAutoAIProgressIncrementGameSecond = 0;
    private int score = 0;

    public int TotalNormalWavesSentThusFar = 0;
    public int CannotBuildWarheadFlaggedThingsUntil = 0;

    public readonly List<TechType> UnlockedTechTypes = new List<TechType>();
    public readonly List<ShipType> UnlockedBonusShipTypes = new List<ShipType>();
    public readonly List<ShipType> CorruptedBonusShipTypes = new List<ShipType>();
    public readonly List<ForegroundObjectType> UnlockedCoreBonusTypes = new List<ForegroundObjectType>();
    public readonly List<ForegroundObjectType> UnlockedSpecialTypes = new List<ForegroundObjectType>();
    /// <summary>
    /// Cleared by Reset along with the other unlock collections.
    /// </summary>
    public readonly ZenmevelSparseLookup<ForegroundObjectType, int> MimeSalvagedTypes = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
    public readonly List<ForegroundObjectType> AIUnitCapturablePopulation = new List<ForegroundObjectType>();
    /// <summary>
    /// One slot per BuyCategory value 0 through 225, filled only for AI players by ResetUnitTypes;
    /// these are the Buy objects built with the base flag false.
    /// </summary>
    public Buy[] AIBuyCategoriesWave = new Buy[226];
    /// <summary>
    /// Counterpart of AIBuyCategoriesWave, holding the Buy objects built with the base flag true.
    /// </summary>
    public Buy[] AIBuyCategoriesBase = new Buy[226];
    /// <summary>
    /// UnitTypes and UnitTypeCounts are indexed by ForegroundObjectType and must share the length,
    /// ForegroundObjectType.Length, that ResetUnitTypes loops over.
    /// </summary>
    public ForegroundUnitType[] UnitTypes = new ForegroundUnitType[(int)ForegroundObjectType.Length];
    public int[] UnitTypeCounts = new int[(int)ForegroundObjectType.Length];
    /// <summary>
    /// Zeroed by ResetShips together with UnitTypeCounts.
    /// </summary>
    public int[] ShipTypeCounts = new int[257];

    public int PositiveEnergy;
    public int NegativeEnergy;
    public int NetEnergy;

    //note that these only resolve every X frames
    public FInt MetalInPerEvent = Mat.Zero;
    public FInt CurrentActualMetalOutPerEvent = Mat.Zero;
    public FInt LastActualMetalOutPerEvent = Mat.Zero;
    /// <summary>
    /// Starts at -1, the same sentinel ResetShips restores.
    /// </summary>
    public FInt LastStoredMetal = FInt.Create(-1);
    public int LastMetalHarvesterCount = 0;
    public int LastConstructionEventGameSecond;
    private FInt storedMetal = Mat.Zero;

    private List<Player> workingPlayers = new List<Player>();
    public int LastKnowledgePerEvent = 0;
    public int LastExhaustedKnowledge = 0;
    public int LastUnusedMetal = 0;
    private int storedKnowledge = 0;

    public int LastStartedTurn = 0;

    public string LastScoreString = "";
    public string LastFullScoreString = "";
    public bool IsLastStartedTurnSet = false;

    /// <summary>
    /// All 300 entries are zeroed by Reset.
    /// </summary>
    public int[] KnowledgeFromPlanets = new int[300];
    private int debugOnly_checksSinceLastReinforcement = 0;
    public bool IsOmnipotent = false;
    public bool HideAITypeOnGalaxyStats = false;
    public bool HideAIDifficultyOnGalaxyStats = false;
    public bool HideHandicapOnGalaxyStats = false;
    public bool IsShortOnEnergy = false;
    public FInt WorkingFInt = Mat.Zero;

    private BuyCategory[] HackingResponse_ZombieByMark = new BuyCategory[] { BuyCategory.HackingResponse_ZombieI, BuyCategory.HackingResponse_ZombieII, BuyCategory.HackingResponse_ZombieIII, BuyCategory.HackingResponse_ZombieIV, BuyCategory.HackingResponse_ZombieV };
    private BuyCategory[] HackingResponse_GravityByMark = new BuyCategory[] { BuyCategory.HackingResponse_GravityI, BuyCategory.HackingResponse_GravityII, BuyCategory.HackingResponse_GravityIII, BuyCategory.HackingResponse_GravityIV, BuyCategory.HackingResponse_GravityV };
    private BuyCategory[] HackingResponse_SniperByMark = new BuyCategory[] { BuyCategory.HackingResponse_SniperI, BuyCategory.HackingResponse_SniperII, BuyCategory.HackingResponse_SniperIII, BuyCategory.HackingResponse_SniperIV, BuyCategory.HackingResponse_SniperV };
    private BuyCategory[] HackingResponse_RaidByMark = new BuyCategory[] { BuyCategory.HackingResponse_RaidI, BuyCategory.HackingResponse_RaidII, BuyCategory.HackingResponse_RaidIII, BuyCategory.HackingResponse_RaidIV, BuyCategory.HackingResponse_RaidV };
    private BuyCategory[] HackingResponse_MainCombatGuardiansByMark = new BuyCategory[] { BuyCategory.MainCombatGuardiansI, BuyCategory.MainCombatGuardiansII, BuyCategory.MainCombatGuardiansIII, BuyCategory.MainCombatGuardiansIV, BuyCategory.MainCombatGuardiansV };
    /// <summary>
    /// Here index 4 is StarshipCore rather than a mark V category; the normal array below likewise
    /// ends in Core.
    /// </summary>
    private BuyCategory[] HackingResponse_StarshipsByMark = new BuyCategory[] { BuyCategory.StarshipI, BuyCategory.StarshipII, BuyCategory.StarshipIII, BuyCategory.StarshipIV, BuyCategory.StarshipCore };
    private BuyCategory[] HackingResponse_NormalByMark = new BuyCategory[] { BuyCategory.I, BuyCategory.II, BuyCategory.III, BuyCategory.IV, BuyCategory.Core };

    public bool ForceWaveOnNextCheck = false;
    public ForegroundObjectType ForceWaveFGObjectType = ForegroundObjectType.None;
    public int ForceWavePlanetNumber = -1;
    public ForegroundObjectType ForGameCommandProcessing_ForceWaveFGObjectType = ForegroundObjectType.None;
    public int ForceWaveAmount = -1;
    public bool ForceCPAOnNextCheck = false;
    public bool ForceMassiveCPA = false;
    public bool ForceMarauderSpawnOnNextCheck = false;
    public bool ForceResistanceSpawnOnNextCheck = false;
    public bool ForceRoamingEnclaveSpawnOnNextCheck = false;

    /// <summary>
    /// The constructor creates all ten lists, and ResetShips clears them in place, so no slot may
    /// be null when ResetShips runs.
    /// </summary>
    public List<ForegroundObject>[] HumanControlGroups = new List<ForegroundObject>[10];

    public List<ForegroundObject> StarshipsAttacked = new List<ForegroundObject>();
    public List<ForegroundObject> StarshipsIdle = new List<ForegroundObject>();
    public List<ForegroundObject> ColonyShips = new List<ForegroundObject>();

    public List<ForegroundObject> CommandStationsHome = new List<ForegroundObject>();
    public List<ForegroundObject> CommandStations = new List<ForegroundObject>();
    public List<ForegroundObject> CommandStationCores = new List<ForegroundObject>();
    public List<ForegroundObject> ScienceLabs = new List<ForegroundObject>();
    public List<ForegroundObject> HumanBuildQueues = new List<ForegroundObject>();
    public List<ForegroundObject> SelfBuilders = new List<ForegroundObject>();
    public List<ForegroundObject> Repairers = new List<ForegroundObject>();
    public List<ForegroundObject> Engineers = new List<ForegroundObject>();
    public List<ForegroundObject> MobileBuilders = new List<ForegroundObject>();
    public List<ForegroundObject> SpaceDocks = new List<ForegroundObject>();
    public List<ForegroundObject> IntragalacticWarpGates = new List<ForegroundObject>();
    public List<ForegroundObject> Scouts = new List<ForegroundObject>();
    public List<ForegroundObject> ScoutsAndMissiles = new List<ForegroundObject>();

    public List<ForegroundObject> DataCenters = new List<ForegroundObject>();
    public List<ForegroundObject> AdvancedResearchStations = new List<ForegroundObject>();
    public List<ForegroundObject> AdvancedFactories = new List<ForegroundObject>();
    public List<ForegroundObject> AdvancedStarshipConstructors = new List<ForegroundObject>();

    public List<ForegroundObject> CaptiveSettlements = new List<ForegroundObject>();
    public List<ForegroundObject> BrokenGolems = new List<ForegroundObject>();
    public List<ForegroundObject> Fabricators = new List<ForegroundObject>();
    public List<ForegroundObject> ReserveCaches = new List<ForegroundObject>();
    public List<ForegroundObject> DistributionNodes = new List<ForegroundObject>();
    public List<ForegroundObject> AISuperTerminals = new List<ForegroundObject>();
    public List<ForegroundObject> AICoProcessors = new List<ForegroundObject>();
    public List<ForegroundObject> HumanReactors = new List<ForegroundObject>();
    public List<ForegroundObject> HumanLowPower = new List<ForegroundObject>();
    public List<ForegroundObject> HumanAllShips = new List<ForegroundObject>();
    public List<ForegroundObject> AstroTrains = new List<ForegroundObject>();
    public List<ForegroundObject> AstroTrainStations = new List<ForegroundObject>();
    public List<ForegroundObject> Champions = new List<ForegroundObject>();
    /// <summary>
    /// This and the five mark counters are zeroed by ResetShips.
    /// </summary>
    public int AllMyShipCount = 0;
    public int MarkIShipCount = 0;
    public int MarkIIShipCount = 0;
    public int MarkIIIShipCount = 0;
    public int MarkIVShipCount = 0;
    public int MarkVShipCount = 0;
    public List<ForegroundObject> HumanMetalProducers = new List<ForegroundObject>();
    public List<ForegroundObject> HumanKnowledgeProducers = new List<ForegroundObject>();
    public List<ForegroundObject> HumanEnergyProducers = new List<ForegroundObject>();
    public List<ForegroundObject> HumanHackers = new List<ForegroundObject>();
    public List<ForegroundObject> HumanHeroShips = new List<ForegroundObject>();

    /// <summary>
    /// ResetShips replaces this with a new object, so references to the old one held elsewhere keep
    /// the old data.
    /// </summary>
    public PlayerSyncedLocalData SyncedLocalDataSim = new PlayerSyncedLocalData();

    #region lifecycle
    /// <summary>
    /// Number indexes AvailableColors directly, so it must be a valid index into that table. The
    /// name set here is "Default", while a full Reset later sets "???", which ResearchTech treats
    /// as unnamed when deciding whether to announce unlocks.
    /// </summary>
    public Player(int Number) {
        AITypeData = AITypeData.Dictionary[0];
        this.Number = Number;
        Color = AvailableColors[Number];
        Name = "Default";
        IsTrialPlayer = false;
        for ( int i = 0; i < HumanControlGroups.Length; i++) HumanControlGroups[i] = new List<ForegroundObject>();
    }
    /// <summary>
    /// With FullReset false, lobby settings such as color, name, type, team, difficulty and
    /// handicap are kept, and only game-progress and connection state are cleared. Either way the
    /// method ends by calling ResetShips and then ResetUnitTypes, in that order.
    /// </summary>
    public void Reset(bool FullReset) {
        if (FullReset) {
            Color = ColorMath.White;
            Name = "???";
            IsTrialPlayer = false;
            for (int i = 0; i < AvailableExpansions.Length; i++) AvailableExpansions[i] = false;
            Type = PlayerType.Open;
            AIDifficulty = Mat.One;
            AITypeData = AITypeData.Dictionary[0];
            Team = 1;
            HandicapInteger = 0;
            SlotIsReservedInLobby = false;
            HumanPlayerRole = HumanPlayerRole.None;
        }
        LastStartedTurn = 0;
        IsLastStartedTurnSet = false;
        IsReadyToStart = false;
        IsUpdatingFromData = false;
        HasDesync = false;
        HasHadResourceEvent = false;
        IsBeingWaitedOn = false;
        OutstandingMessages = 0;
        LoadStatus = "";
        IsConnected = false;
        score = 0;
        HasWon = false;
        // Clears every per-entry knowledge tally in place.
        for (int i = 0; i < KnowledgeFromPlanets.Length; i++) KnowledgeFromPlanets[i] = 0;

        // These lists are cleared before ResetUnitTypes runs, so the AI Buy objects built there
        // receive empty unlock lists.
        UnlockedTechTypes.Clear();
        UnlockedBonusShipTypes.Clear();
        CorruptedBonusShipTypes.Clear();
        UnlockedCoreBonusTypes.Clear();
        AIUnitCapturablePopulation.Clear();
        UnlockedSpecialTypes.Clear();
        MimeSalvagedTypes.Clear();
        ExperiencePoints = 0;
        // ResetShips, called below, sets ExperienceLevel to 1, so after Reset the level is 1, not
        // 0.
        ExperienceLevel = 0;
        SpentModuleUnlockPoints = 0;
        StoredShadowCapacitor = 100;

        AISalvage = 0;
        GameSecondOfLastTimeAISalvageIncreasedFromZero = 0;
        GameSecondOfLastSalvageWave = 0;
        SurplusWaveStrengthDonatedFromReinforcements = Mat.Zero;
        SurplusCPAStrengthDonatedFromReinforcements = Mat.Zero;
        AccumulatedStrengthForNextWave = Mat.Zero;
        NumberOfEntryPointsDetectedAfterAnnouncingLastWave = 0;
        WaitingBasedMultiplierForNextNormalWave = Mat.One;
        TotalNormalWavesSentThusFar = 0;
        CannotBuildWarheadFlaggedThingsUntil = 0;

        CurrentlySelectedHeroUnitType = ForegroundObjectType.FreeAgentBasicCommandShip;
        LastChosenHeroUnitModuleLoadout.Clear();
        // ResetShips zeroes economy, counters and object lists; ResetUnitTypes must come after it
        // and after the fields above so it sees the final player type.
        ResetShips();
        ResetUnitTypes();
        debugOnly_checksSinceLastReinforcement = 0;
    }
    /// <summary>
    /// Creates this player's unit-type objects once, rebuilds both AI buy tables from scratch, then
    /// refreshes text on every existing unit type. Player 0 additionally refreshes the shared
    /// prototypes.
    /// </summary>
    public void ResetUnitTypes() {
        #region create prototypes for me
        //This code ONLY creates ones that I 100% know that I don't have. All others are considered uninitialized. I am doing this to get rid of
        // a lot of allocations.
        if (UnitTypes[1] == null) {
            // Slot 1 serves as the "already built" marker, so on later calls the existing objects
            // are kept and only reinitialized below. Each result is stored at the index of its own
            // immutable Type, and any type whose immutable source is null leaves its slot null.
            for (int i = 0; i < (int)ForegroundObjectType.Length; i++) {
                ForegroundUnitTypeImmutable source = DatabaseContent.ImmutableUnitTypes[i]; if (source == null) continue;
                ForegroundUnitType result = new ForegroundUnitType(source, Number,false);
                UnitTypes[(int)result.Immutable.Type] = result;
            }
        }
        #endregion

        #region clear buy categories out
        // Both tables are emptied first, so a non-AI player ends with all 226 slots null.
        for (int i = 0; i < AIBuyCategoriesBase.Length; i++) AIBuyCategoriesBase[i] = null;
        for (int i = 0; i < AIBuyCategoriesWave.Length; i++) AIBuyCategoriesWave[i] = null;
        #endregion

        #region create buy categories again
        if (Type == PlayerType.AI) {
            // The bound 226 matches both array lengths, so each BuyCategory from 0 to 225 gets one
            // wave Buy and one base Buy.
            for (int i = 0; i < 226; i++) {
                Buy buy = new Buy((BuyCategory)i, true, false, AIDifficulty, AITypeData, Number, UnlockedBonusShipTypes, CorruptedBonusShipTypes, UnlockedCoreBonusTypes, UnlockedSpecialTypes);
                // Stored by the Buy's own Type rather than by i.
                AIBuyCategoriesWave[(int)buy.Type] = buy;
                // Identical to the wave Buy except that the third argument is true, which is what
                // places it in the base table.
                Buy buy2 = new Buy((BuyCategory)i, true, true, AIDifficulty, AITypeData, Number, UnlockedBonusShipTypes, CorruptedBonusShipTypes, UnlockedCoreBonusTypes, UnlockedSpecialTypes);
                AIBuyCategoriesBase[(int)buy2.Type] = buy2;
            }
        }
        #endregion
        #region reinitialize all unit types so that they get the text refreshed in the new language, if appropriate
        // Null slots are the ones left empty by the creation loop above.
        for (int i = 0; i < UnitTypes.Length; i++) {
            ForegroundUnitType u = UnitTypes[i];
            if (u == null) continue; //this is normal to run into now that we only initialize what is really needed for a given game
            u.PerformAnyNecessaryReinitialization();
            u.ResetTextLines();
        }
        //but do the flavor ones too
        if (Number == 0) { //hop on this only if we are player 0
            // FgPrototypes are shared rather than per player, so restricting this to player 0
            // refreshes them once per reset cycle instead of once per player.
            foreach (ForegroundObject proto in DatabaseContent.FgPrototypes) {
                if (proto == null) continue;
                proto.UnitData.PerformAnyNecessaryReinitialization();
                proto.UnitData.ResetTextLines();
            }
        }
        #endregion
    }
    /// <summary>
    /// Returns energy, stored metal and knowledge, AI progression and spawn counters, hero
    /// progress, settings objects and every tracked object list to starting values. The counts here
    /// are zeroed rather than recomputed.
    /// </summary>
    public void ResetShips() { 
        NetEnergy = 0;
        NegativeEnergy = 0;
        PositiveEnergy = 0;
        storedKnowledge = 0;
        storedMetal = Mat.Zero;
        MetalInPerEvent = Mat.Zero;
        LastActualMetalOutPerEvent = Mat.Zero;
        CurrentActualMetalOutPerEvent = Mat.Zero;
        LastMetalHarvesterCount = 0;
        LastKnowledgePerEvent = 0;
        LastExhaustedKnowledge = 0;
        LastUnusedMetal = 0;
        LastStoredMetal = FInt.Create(-1); //forces a new event on the initial frame
        LastConstructionEventGameSecond = 0;
        // The same starting value of 10 as the field default.
        aIProgressionLevelTotal = 10;
        NegativeAIProgressionOffset = 0;
        extraAIPFloor = 0;
        ReinforcementCounter = 0;
        MarauderCounter = 0;
        ResistanceFighterCounter = 0;
        PreservationWardenCounter = 0;
        RoamingEnclaveCounter = 0;
        ChampionCounter = 0;
        LastMiningGolemGameSecond = 0;
        LastRebelColonyGameSecond = 0;
        LastAIScrapWaveGameSecond = 0;
        LastAutoAIProgressIncrementGameSecond = 0;
        LastCrossPlanetGameSecond_FirstAIPlayerOnly = 0;
        NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly = 0;
        // AITechLevel restarts at 1, matching its field default.
        AITechLevel = 1;

        LastScoreString = "";
        LastFullScoreString = "";

        IsShortOnEnergy = false;

        ExperiencePoints = 0;
        // This is the value a Reset leaves in place, overriding the 0 that Reset writes just
        // before calling this method.
        ExperienceLevel = 1;
        SpentModuleUnlockPoints = 0;
        StoredShadowCapacitor = 100;

        SyncedLocalDataSim = new PlayerSyncedLocalData();

        // Settings objects are replaced rather than cleared; PerPlanetSettings is readonly, so it
        // is cleared in place instead.
        GalaxySettings = new PlayerGalaxySettings();
        PerPlanetSettings.Clear();
        // Runs over all ten slots, giving each control group its own new settings object.
        for (int i = 0; i < PerControlGroupSettings.Length; i++) PerControlGroupSettings[i] = new PlayerControlGroupSettings();
        LastHomeCoreLevel = 0;
        LastHomeCoreCreatedSecond = 0;

        // A fresh PlayerStats, so tech times logged by ResearchTech start over.
        Stats = new PlayerStats();

        StarshipsAttacked.Clear();
        StarshipsIdle.Clear();
        ColonyShips.Clear();

        CommandStations.Clear();
        CommandStationsHome.Clear();
        CommandStationCores.Clear();
        ScienceLabs.Clear();
        HumanBuildQueues.Clear();
        SelfBuilders.Clear();
        Repairers.Clear();
        Engineers.Clear();
        DataCenters.Clear();
        BrokenGolems.Clear();
        Fabricators.Clear();
        ReserveCaches.Clear();
        DistributionNodes.Clear();
        AISuperTerminals.Clear();
        AICoProcessors.Clear();
        CaptiveSettlements.Clear();
        AdvancedResearchStations.Clear();
        AdvancedFactories.Clear();
        AdvancedStarshipConstructors.Clear();
        MobileBuilders.Clear();
        SpaceDocks.Clear();
        IntragalacticWarpGates.Clear();
        HumanReactors.Clear();
        HumanLowPower.Clear();
        HumanAllShips.Clear();
        Scouts.Clear();
        ScoutsAndMissiles.Clear();
        AstroTrains.Clear();
        AstroTrainStations.Clear();
        Champions.Clear();

        for (int i = 0; i < UnitTypeCounts.Length; i++) UnitTypeCounts[i] = 0; //these will be filled in by the OnUnitAddedOrRemoved stuff
        for (int i = 0; i < ShipTypeCounts.Length; i++) ShipTypeCounts[i] = 0; //these will be filled in by the OnUnitAddedOrRemoved stuff
        AllMyShipCount = 0;
        MarkIShipCount = 0;
        MarkIIShipCount = 0;
        MarkIIIShipCount = 0;
        MarkIVShipCount = 0;
        MarkVShipCount = 0;
        HumanMetalProducers.Clear();
        HumanKnowledgeProducers.Clear();
        HumanEnergyProducers.Clear();
        HumanHackers.Clear();
        HumanHeroShips.Clear();
        // This relies on the constructor having created every control-group list; a null entry
        // would throw here.
        foreach ( List<ForegroundObject> controlGroup in HumanControlGroups) controlGroup.Clear();
        TrimHeapUsageDuringPlay(false);
    }
    #endregion

    /// <summary>
    /// Does nothing if the tech is already unlocked. A non-AI player outside deserialization whose
    /// tech maps to a not-yet-owned bonus ship type takes the planet path. Every other call pays
    /// knowledge or hero unlock points unless IgnoreCosts is true, then records the tech.
    /// </summary>
    public void ResearchTech(TechType TechType, bool IgnoreCosts, bool SendNoticeOfUnlock, bool IsDuringPlayerDeserialization) {
        if (UnlockedTechTypes.Contains(TechType)) return; //if we already have it, don't do anything
        // Both lookup tables are indexed by the TechType value.
        Tech prototype = DatabaseContent.TechPrototypes[(int)TechType];

        ShipType shipType = DatabaseContent.TechShipTypes[(int)TechType];
        bool isBonusShipType = false;
        // During deserialization, or for an AI, this stays false, so those callers always take the
        // cost-or-ignore branch below.
        if (!IsDuringPlayerDeserialization && //if we're doing usual stuff, and 
            Type != PlayerType.AI && //we're not an AI, and 
            shipType != ShipType.None && //this is a real ship type, and
            DatabaseContent.BonusShipTypeDictionary[(int)shipType] && //this is a bonus ship type, and
            !UnlockedBonusShipTypes.Contains(shipType)) //we don't already have it
            isBonusShipType = true; //then yeah, we're doing this. 
        Planet planetWeAreGettingBonusShipTypeFrom = null;
        if (isBonusShipType) {
            //in order to get a shiptype, we first have to find a planet
            //that is owned by us, and that we've performed the right kind of hacking on
            //that still has a bonus shiptype unlocks remaining
            //and which contains the shiptype in question
            //if it doesn't find it, you don't get it, and can't research it
            for (int i = 0; i < Game.Instance.planets.Count; i++) {
                Planet p = Game.Instance.planets[i];
                if (p.OrbitalCommandStation == null) continue;
                // The planet counts if its command station belongs to this player or to a
                // teammate, as decided by AreSameTeam.
                if (!AreSameTeam(p.OrbitalCommandStation.UnitData.Player.Number, Number)) continue;
                if (!p.PreviouslyPerformedHackingTypes.Contains(HackerType.ShipDesignHacker)) continue;
                // Unlocks are counted per player, indexed by this player's Number.
                if (!(p.RemainingBonusShipTypeUnlocksByPlayer[Number] > 0)) continue;
                if (!p.AvailableBonusTypes.Contains(shipType)) continue;
                planetWeAreGettingBonusShipTypeFrom = p;
            }
            //if that never succeeded, bail now
            if (planetWeAreGettingBonusShipTypeFrom == null) return;

            //at this point it succeeded, so we need to unlock the ship type and reduce the number of unlocks remaining
            UnlockBonusShipType(shipType, false);
            // Consumes one unlock from the chosen planet for this player, for example 2 remaining
            // becomes 1.
            planetWeAreGettingBonusShipTypeFrom.RemainingBonusShipTypeUnlocksByPlayer[Number]--;
            ZenmevelGUIManager.Instance.AddLocalMessage(new TextLine("", Language.Current.GetValue("ShipUnlocked") + ShipTypeData.Dictionary[(int)shipType].Name, FontType.ChatText, ColorMath.Gold));
            // The UI refresh flags are set only on the process that is showing this player's UI.
            if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number) {
                Game.Instance.SelectedChangedNonSim = true;
                Game.IsThereAnyReasonToDrawAFrameRightNow = true;
            }
        } else {
            // With IgnoreCosts true, the whole payment block is skipped, including the hero design
            // upgrades inside it.
            if (!IgnoreCosts) { //this is in here to bypass the check if it is being called from deserialization
                if (prototype.CostsHeroUnlockPointsInsteadOfKnowledge) {
                    // Not enough points means a buzz for the local player and an early return, so
                    // nothing is spent or unlocked.
                    if (prototype.PurchaseCost > GetAvailableModuleUnlockPoints()) {
                        if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number) Game.Instance.PlaySound("Buzz", SoundType.Interface);
                        return;
                    }
                    SpentModuleUnlockPoints += prototype.PurchaseCost;
                    //if this is a hero module, we need to not only unlock the module but then go back to our hero(es) and replace the old module with the new
                    ForegroundUnitTypeImmutable heroModuleType = null;
                    // Finds the first unit type, in index order, whose prerequisite is this tech;
                    // only that one is treated as the possible hero module.
                    for (int i = 0; i < UnitTypes.Length; i++) {
                        ForegroundUnitType fgUnit = UnitTypes[i]; if (fgUnit == null) continue;
                        if (fgUnit.Immutable.Prerequisite != prototype.Type) continue; //only this type of tech unlocks this unit
                        heroModuleType = fgUnit.Immutable;
                        break;
                    }
                    // Designs are only rewritten when that unit is a hero-type module; other
                    // point-cost techs just spend the points.
                    if (heroModuleType != null && heroModuleType.SpecialModuleType.GetIsHeroType()) {
                        if (GalaxySettings != null && GalaxySettings.ShipDesigns.Count > 0) {
                            for (int i = 0; i < GalaxySettings.ShipDesigns.Count; i++) {
                                PlayerShipDesign design = GalaxySettings.ShipDesigns[i]; if (design.Design == null || design.Design.ModuleTypes == null) continue;

                                // The design's parent ship type must have a non-null UnitTypes
                                // slot, since its Immutable is read without a check.
                                ForegroundUnitTypeImmutable hero = UnitTypes[(int)design.Design.ParentShipType].Immutable;
                                if (hero.ShipAttachmentPoints == null) continue; //can't do anything for this one

                                // j is capped by both the module list and the hero's attachment
                                // points, so a design longer than the hero's slots is only partly
                                // scanned.
                                for (int j = 0; j < design.Design.ModuleTypes.Length && j < hero.ShipAttachmentPoints.Length; j++) {
                                    ForegroundObjectType test = design.Design.ModuleTypes[j]; if (test == ForegroundObjectType.None) continue;
                                    ForegroundUnitTypeImmutable test3 = UnitTypes[(int)test].Immutable;
                                    // A module is replaced only if it has the same special module
                                    // type, the same loaded description type and a lower ship
                                    // level. For example, a level 1 module gives way to a level 2
                                    // unlock, but a level 2 or level 3 module is kept.
                                    if (test3.SpecialModuleType != heroModuleType.SpecialModuleType) continue; //not the right control point type
                                    if (test3.LoadedDescriptionType != heroModuleType.LoadedDescriptionType) continue; //not the right range type
                                    if (test3.ShipLevel >= heroModuleType.ShipLevel) continue; //not upgradeable
                                    ShipAttachmentPoint pointForReplacingThisModule = hero.ShipAttachmentPoints[j];
                                    // The hero's attachment point at the same index must also list
                                    // the new module type as allowed.
                                    if (pointForReplacingThisModule == null || pointForReplacingThisModule.AllowedObjectTypes == null || !Configuration.ArrayContains(pointForReplacingThisModule.AllowedObjectTypes, heroModuleType.Type)) continue; //we can't perform the replacement, completely legitimately
                                    //if we found it then we are good to go, so do the swap
                                    design.Design.ModuleTypes[j] = heroModuleType.Type;
                                }
                            }
                        }
                        //also look in the list of last chosen hero loadout
                        if (LastChosenHeroUnitModuleLoadout != null && CurrentlySelectedHeroUnitType != ForegroundObjectType.None) {
                            ForegroundUnitTypeImmutable hero = UnitTypes[(int)CurrentlySelectedHeroUnitType].Immutable;

                            for (int i = 0; hero.ShipAttachmentPoints != null && i < LastChosenHeroUnitModuleLoadout.Count && i < hero.ShipAttachmentPoints.Length; i++) {
                                ForegroundObjectType test = LastChosenHeroUnitModuleLoadout[i]; if (test == ForegroundObjectType.None) continue;
                                ForegroundUnitTypeImmutable test3 = UnitTypes[(int)test].Immutable;
                                if (test3.SpecialModuleType != heroModuleType.SpecialModuleType) continue; //not the right control point type
                                if (test3.LoadedDescriptionType != heroModuleType.LoadedDescriptionType) continue; //not the right range type
                                if (test3.ShipLevel >= heroModuleType.ShipLevel) continue; //not upgradeable
                                // Reaching this line means hero.ShipAttachmentPoints is non-null,
                                // because the loop condition checks it before every index.
                                ShipAttachmentPoint pointForReplacingThisModule = hero.ShipAttachmentPoints[i];
                                if (pointForReplacingThisModule == null || pointForReplacingThisModule.AllowedObjectTypes == null || !Configuration.ArrayContains(pointForReplacingThisModule.AllowedObjectTypes, heroModuleType.Type)) continue; //we can't perform the replacement, completely legitimately
                                //if we found it then we are good to go, so do the swap
                                LastChosenHeroUnitModuleLoadout[i] = heroModuleType.Type;
                            }
                        }
                    }
                } else {
                    // Example: with a cost of 3000 and 2500 stored, this buzzes and returns with
                    // nothing unlocked; with 4000 stored, 1000 is left after the subtraction
                    // below.
                    if (prototype.PurchaseCost > StoredKnowledge) {
                        if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number) Game.Instance.PlaySound("Buzz", SoundType.Interface);
                        return; //not enough cash
                    }
                    StoredKnowledge -= prototype.PurchaseCost; //subtract cost
                }
                // Runs after either kind of payment succeeds, and only for the process showing
                // this player's UI.
                if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number) {
                    Game.Instance.SelectedChangedNonSim = true;
                    Game.IsThereAnyReasonToDrawAFrameRightNow = true;
                }
            }
            // The Contains check keeps UnlockedTechTypes free of duplicates.
            if (!UnlockedTechTypes.Contains(prototype.Type)) UnlockedTechTypes.Add(prototype.Type); //unlock tech
            // Logged on every unlock reached here, including cost-free ones during
            // deserialization.
            Stats.LogTechTime(prototype.Type);

            //send message
            if (SendNoticeOfUnlock && Type != PlayerType.AI && Name != "" && Name != "???") ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine("", Name + " " + Language.Current.GetValue("CoopUnlocked") + " " + prototype.NamePart, FontType.ChatText, ColorMath.Gold));
            // The per-player controls window is notified only for the local player, and only while
            // it is due to be drawn.
            if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == Number) if (PerPlayerControlsWindow.Instance.ShouldBeDrawnNextGUIFrame) PerPlayerControlsWindow.Instance.NotifyOfNewlyUnlockedTech();
        }
    }
}
