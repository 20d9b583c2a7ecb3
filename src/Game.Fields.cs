/*
 * Declares the shared state of the Game class as fields, one constant enum and one property,
 * grouped by region: constants, startup flags, loading progress, players and planets, turn and
 * simulation counters, statistics, display, sound, input, and unit chart export. Most fields start
 * at zero, false, null, an empty string or -1, and every DateTime field starts at the local time
 * when the Game instance is constructed, because field initializers run then. Collections marked
 * readonly keep one instance for the object's whole life and can only be cleared or refilled,
 * never replaced. Fields without an initializer start at their type's default value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public partial class Game {
    #region constants
    /// <summary>
    /// The width of the 1024 by 768 base that the display scales are worked out from.
    /// </summary>
    public const int MIN_WIDTH = 1024;
    public const int LAYER_NORMAL = 20;
    public const int LAYER_SECONDARY = 2;
    public const int LAYER_HIDDEN = 54;
    public const int MAX_ONSCREEN_ALERTS = 24;
    /// <summary>
    /// Written as the first field of every save, so a save from a newer version is refused.
    /// </summary>
    public static int GameVersion = 8024;
    /// <summary>
    /// Has a single member, allied_guide, whose underlying value is 0 because none is given.
    /// </summary>
    public enum SCREEN_TOOLTIP_FLEET_SIZES {
        allied_guide
    }
    #endregion

    #region startup and global state
    public bool HasStartedInit = false;
    private bool hasLoadedFirstCriticalData = false;
    private bool hasExternalImporterBeenRun = false;
    /// <summary>
    /// Starts empty. Reading an absent key with the indexer throws KeyNotFoundException rather than
    /// returning false, so a missing key has to be checked with ContainsKey or TryGetValue.
    /// </summary>
    private readonly Dictionary<string, bool> licenseKeys = new Dictionary<string, bool>();
    public bool IsTrialModeBaseGame = true;
    public Thread MainThread = null;
    public CurrentOptions Options = null;
    public GameSettings GameSettings = null;
    /// <summary>
    /// Has no initializer, so it starts as the default value of RunStatus.
    /// </summary>
    public RunStatus RunStatus;
    public bool IsGameHostNonSim = false;
    public bool InLobby = false;
    public TutorialStep CurrentTutorial = null;
    public bool TestMode = false;
    public bool DebugOutputOn = false;
    public bool NetworkOutputOn = false;
    public string DebugText = "";
    public string NextDebugText = "";
    private string lastDebugText = "";
    /// <summary>
    /// Set to the construction time, not DateTime.MinValue, so the first interval measured from it
    /// is short rather than huge.
    /// </summary>
    private DateTime lastDebugTextTime = DateTime.Now;
    public bool IsHUDEnabled = true;
    public bool FreezeGameLoop = false;
    /// <summary>
    /// Readonly, so this buffer instance is reused and emptied instead of being replaced.
    /// </summary>
    public readonly ZenmevelCharacterBuffer debugBuffer_LogAILogicConcerningUnitID = new ZenmevelCharacterBuffer();
    #endregion

    #region multi-stage processes and loading
    /// <summary>
    /// None paired with step -1 marks that no step has run. The GUI pair below starts with the same
    /// values, so the two pairs are equal at startup.
    /// </summary>
    public MultiStageProcessType CurrentMultiStageProcess = MultiStageProcessType.None;
    public int CurrentMultiStageProcessStep = -1;
    public string CurrentMultiStageProcessMessage = "";
    public MultiStageProcessType LastGUIMultiStageProcess = MultiStageProcessType.None;
    public int LastGUIMultiStageProcessStep = -1;
    public string LoadingGameFilename = "";
    /// <summary>
    /// Starts null rather than as an empty array, so it has to be null-checked before its Length or
    /// items are read.
    /// </summary>
    public string[] LoadingGameMessages = null;
    public int LoadingVersionInternal = 0;
    public int MessageParsingIndex = 0;
    public bool MustFullSyncAfterLoad = false;
    public MersenneTwister StartGameFromLobby_mapRandom = null;
    /// <summary>
    /// Readonly int-to-int map; it can be cleared and refilled but never swapped for another
    /// dictionary.
    /// </summary>
    public readonly Dictionary<int, int> ClientReceivingData_tempParentToModuleFGNumberMappings = new Dictionary<int, int>();
    public int LoadingItems = 0;
    public int LoadingImageCount = 0;
    public int LoadingHighPriorityItems = 0;
    public int inProgressWWWCount = 0;
    #endregion

    #region players, planets and objects
    /// <summary>
    /// Ten slots, all null at first, indexed 0 to 9. A player number of 10 or more is out of range,
    /// and an empty slot must be null-checked.
    /// </summary>
    public Player[] players = new Player[10];
    /// <summary>
    /// Both local player numbers start at 0, which is already a valid index into players.
    /// </summary>
    private int loggedInLocalPlayerNumber = 0;
    private int userInterfaceLocalPlayerNumber = 0;
    public int relatedPlayer = 0;
    public List<Planet> planets = new List<Planet>();
    public Planet LocalCurrentPlanetNonSim = null;
    public Planet HoverPlanet = null;
    public List<Planet> HoverPlanetPathNonSim = new List<Planet>();
    private Planet currentPlanetLobbyNonSim = null;
    public Planet PlanetCurrentlyBeingDragged = null;
    public int PlanetPriorityLevel = 0;
    /// <summary>
    /// Keyed by an int number; starts empty, and as a readonly field it keeps the same dictionary
    /// instance.
    /// </summary>
    public readonly Dictionary<int, ForegroundObject> globalFgObjectsInternal = new Dictionary<int, ForegroundObject>();
    private ZenmevelSparseLookup<ForegroundObjectType, int> galaxyWideUnitTypeCountsForSpecialTypesOnly = new ZenmevelSparseLookup<ForegroundObjectType, int>();
    public int GlobalLastFGObjectNumber = 0;
    public int GlobalShipCount = 0;
    public int AggregateShipHash = 0;
    /// <summary>
    /// Three readonly working lists, each a single reused instance that starts empty.
    /// </summary>
    private readonly List<ForegroundObject> removingFG = new List<ForegroundObject>();
    private readonly List<OtherObject> removingOther = new List<OtherObject>();
    private readonly List<ForegroundObject> workingForegoundObjects = new List<ForegroundObject>();
    /// <summary>
    /// Next and Last are two separate readonly lists, so they cannot be swapped by reference;
    /// moving items from one to the other means copying contents, for example with Clear and
    /// AddRange.
    /// </summary>
    public readonly List<ForegroundObject> NextAIProtectingCoreAIGuardPostsSim = new List<ForegroundObject>();
    public readonly List<ForegroundObject> LastAIProtectingCoreAIGuardPostsSim = new List<ForegroundObject>();
    public List<IncomingWaveInfo> incomingWaveInfo = new List<IncomingWaveInfo>();
    /// <summary>
    /// InboundWaves and InboundWavesSorted are distinct list instances, so changing one does not
    /// change the other. Neither is readonly, so either can also be reassigned.
    /// </summary>
    public List<InboundWave> InboundWaves = new List<InboundWave>();
    public List<InboundWave> InboundWavesSorted = new List<InboundWave>();
    public int LastWaveInfoGameSecond = 0;
    public List<JournalEntry> JournalEntries = new List<JournalEntry>();
    public List<LegacyJournalEntry> LegacyJournalEntries = new List<LegacyJournalEntry>();
    /// <summary>
    /// Offsets around a point, ring by ring, at which ships that arrive together are spread out.
    /// </summary>
    public ZenmevelPoint[] CircularShipPostionOffsets = null;
    #endregion

    #region turns and simulation
    public int GameSecond = 0;
    public int Turn = 0;
    public int ProcessingTurn = 0;
    public int ProcessCycle = 0;
    /// <summary>
    /// Starts at one, not zero, so the cycles-per-turn count is never zero before it is first set.
    /// </summary>
    public int CurrentCyclesPerTurn = 1;
    public int GameSpeed = 0;
    public int AddedNetworkCycles = 0;
    public int ConsecutiveTurnCount = 0;
    private int missingTurnCount = 0;
    private int maxMissingTurnCount = 0;
    public int NextServerGameSecond = 0;
    private int GameSecondCycleCountNonSim = 0;
    public int ServerNextGameSpeedOffset = 0;
    public bool DoFullRunOnCurrentTurn = true;
    public bool WaitingOnNextTurn = false;
    public bool IsPausing = false;
    public bool DisconnectedFromServer = false;
    public bool HasHadDesync = false;
    public bool IsGameOver = false;
    /// <summary>
    /// Both start at construction time in local time, like the other DateTime fields here.
    /// </summary>
    public DateTime LastTurnEnd = DateTime.Now;
    public DateTime LastTriedReconnect = DateTime.Now;
    private DateTime lastPauseAttempted = DateTime.Now;
    /// <summary>
    /// Null until a generator is created, so any use before then throws a NullReferenceException.
    /// </summary>
    public MersenneTwister GameRandomSim = null;
    public int MapRandomSeed = -1;
    /// <summary>
    /// Readonly queues and scratch buffers: each is one instance, filled and emptied in place.
    /// </summary>
    public readonly List<NextTurnData> NextTurns = new List<NextTurnData>();
    public readonly List<GameCommand> ServerCommands = new List<GameCommand>();
    private readonly ZenmevelCharacterBuffer tempGameCommandBuffer = new ZenmevelCharacterBuffer();
    private readonly ZenmevelCharacterBuffer tempNextTurnDataBuffer = new ZenmevelCharacterBuffer();
    public bool IsFullStatisticsAndColdStorageTurn = false;
    public bool IsSimulatingFirstCycleOfThisGameSecond = false;
    public bool IsSimulatingFirstCycleOfGameMinute = false;
    /// <summary>
    /// Starts at -1 while GameSecond starts at 0, so a comparison of the two sees second 0 as not
    /// yet checked. LastResourceGameSecondSim works the same way, while LastBarracksGameSecondSim
    /// and the autosave and achievement fields start at 0, equal to GameSecond.
    /// </summary>
    private int LastGameSecondCheckedPerGameSecondEvents = -1;
    private int LastAutoSaveGameSecond = 0;
    private int LastAchievementsGameSecond = 0;
    private int LastResourceGameSecondSim = -1;
    private int LastBarracksGameSecondSim = 0;
    private int LastBarracksPlanetIndexSim = -1;
    public int LastFullAISyncGameSecond = 0;
    public int LastLocalPlayerHomeHitNonSim = 0;
    public int CurrentAISyncCycleNonSim = 0;
    public int PutIntoColdStorageCycle = 0;
    /// <summary>
    /// Both start at -1, below any valid index of 0 or more.
    /// </summary>
    public int HighestPlanetIndexAISyncReachedLastTime = -1;
    public int HighestFGObjectIndexAISyncReachedLastTime = -1;
    public int LastAICommandNonSim = 0;
    public int HostOnly_PlayerNumberWithHighestScore = 0;
    public int HostOnly_PlayerNumberWithLowestScore = 0;
    public int NonSimRealSecondsElapsedDuringGame = 0;
    #endregion

    #region statistics
    public int NumberOtherMovingObjects = 0;
    public int NumberAIGuardingShips = 0;
    public int NumberAISpecialForcesShips = 0;
    public int NumberAIColdStorageShips = 0;
    public int NumberAIFreeShips = 0;
    public int NumberAIAstroTrains = 0;
    public int NumberAIAstroTrainsMoving = 0;
    public int NumberOutstandingCollisions = 0;
    public int CollisionsSoFar = 0;
    public int NumberOfHumanControlledExtractors = 0;
    public int LastNumberOfHumanControlledExtractors = 0;
    public int PlayerTotalPlanetCountSim = 0;
    /// <summary>
    /// Fixed-point values, starting at Mat.Zero like the other FInt strengths in this region.
    /// </summary>
    public FInt PlayerMilitaryStrengthSim = Mat.Zero;
    public int EnemyWaveCountSim = 0;
    public int EnemyAttackingPlanetCountSim = 0;
    public readonly List<int> EnemyAttackingPlanetIDsNonSim = new List<int>();
    public int EnemyAttackingCountSim = 0;
    public FInt EnemyAttackingStrengthSim = Mat.Zero;
    public int EnemyThreateningCountSim = 0;
    public FInt EnemyThreateningStrengthSim = Mat.Zero;
    public int EnemyMassiveThreateningCountSim = 0;
    public FInt EnemyMassiveThreateningStrengthSim = Mat.Zero;
    public int EnemySwallowedCountSim = 0;
    /// <summary>
    /// Held as long, so totals above int.MaxValue (2,147,483,647) still fit.
    /// </summary>
    public long EnemySwallowedHealthSim = 0L;
    public long EnemySwallowedMaxHealthSim = 0L;
    /// <summary>
    /// Millisecond timings and their maxima, all zero at first; each maximum has a matching
    /// DateTime that starts at construction time.
    /// </summary>
    public int LastRenderMS = 0;
    public int MaxRenderMS = 0;
    public DateTime MaxRenderTime = DateTime.Now;
    public int TotalTurnRenderMS = 0;
    public int AvgTurnRenderMS = 0;
    public int LastProcessCycleMS = 0;
    public int MaxProcessCycleMS = 0;
    public int MaxProcessCycleCycle = 0;
    public DateTime MaxProcessCycleTime = DateTime.Now;
    public int TotalTurnProcessCycleMS = 0;
    public int AvgTurnProcessCycleMS = 0;
    public int LastTurnPartMS = 0;
    public int LastTurnFullMS = 0;
    public int MaxTurnPartMS = 0;
    public int MaxTurnFullMS = 0;
    public int MaxCommandMS = 0;
    /// <summary>
    /// Each Stopwatch starts stopped with zero elapsed time and keeps the same instance because it
    /// is readonly.
    /// </summary>
    private readonly Stopwatch turnSWPart = new Stopwatch();
    private readonly Stopwatch turnSWFull = new Stopwatch();
    private readonly Stopwatch swProcessing = new Stopwatch();
    private readonly Stopwatch debugTimer = new Stopwatch();
    private bool debugMeasureTimePerPlanet = false;
    /// <summary>
    /// One slot per planet index from 0 to 999; an index of 1000 or more is outside the array.
    /// </summary>
    private readonly long[] lastProcessingTimeByPlanet = new long[1000];
    #endregion

    #region display
    public UnityRenderer renderer = null;
    public Camera MainCameraCamera = null;
    /// <summary>
    /// The actual size, the last size and all viewport values start at 0 until the display size is
    /// known.
    /// </summary>
    public int ActualWidth = 0;
    public int ActualHeight = 0;
    private int LastWidth = 0;
    private int LastHeight = 0;
    private int viewportX = 0;
    private int viewportY = 0;
    private int viewportWidth = 0;
    private int viewportHeight = 0;
    private int viewportBaseWidth = 0;
    private int viewportBaseHeight = 0;
    private int viewportCenterX = 0;
    private int viewportCenterY = 0;
    /// <summary>
    /// Starts at one, which the MaxZoom note gives as the closest zoom. targetZoom starts at zero
    /// and isTargetZooming starts false, so no target zoom is active at first.
    /// </summary>
    private FInt zoom = Mat.One;
    private FInt targetZoom = Mat.Zero;
    private FInt targetZoomSpeed = Mat.Zero;
    private bool isTargetZooming = false;
    private bool isCenterZooming = true;
    /// <summary>
    /// Float accumulator starting at zero.
    /// </summary>
    private float accumulatedCheckZoomTicks = 0f;
    /// <summary>
    /// Has no initializer, so it starts as the default ZenmevelPoint.
    /// </summary>
    private ZenmevelPoint nonCenterZoomScreenPoint;
    /// <summary>
    /// The farthest out the camera can zoom; one is the closest.
    /// </summary>
    public readonly FInt MaxZoom = FInt.FromParts( 0, 15 );
    /// <summary>
    /// The zoom a game opens at, before it zooms in to one.
    /// </summary>
    public readonly FInt StartingScenicZoom = FInt.FromParts( 0, 250 );
    /// <summary>
    /// All scales start at Mat.One, so nothing is scaled until they are set.
    /// </summary>
    public FInt WidthScale = Mat.One;
    public FInt WidthScaleF = Mat.One;
    public FInt HeightScaleF = Mat.One;
    public FInt WidthScaleFGalaxy = Mat.One;
    public FInt HeightScaleFGalaxy = Mat.One;
    public FInt WidthScaleFGalaxyLobby = Mat.One;
    public FInt HeightScaleFGalaxyLobby = Mat.One;
    public bool IsRendering = false;
    public bool IsDrawingMinimap = false;
    public bool IsRunningCycle = false;
    public bool ShowGalaxyView = false;
    public bool ShowScore = false;
    public bool ShowAllSelectionCircles = false;
    public bool ShowEnergyDisplay = false;
    public bool ShowShipTargetingInfoDisplay = false;
    /// <summary>
    /// Starts at -1, below any valid index, like
    /// IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer.
    /// </summary>
    public int ShowGuideForMark = -1;
    public int BaseStarfieldStyle = 1;
    public int BaseInfoY = 0;
    public int LastMessageYOffset = 0;
    private GameButtonWindow HighestVisibleGameButton = null;
    public FoWVisibilityType currentVisNonSim = FoWVisibilityType.Normal;
    /// <summary>
    /// Neither display field has an initializer, so both start at their enum's default value.
    /// </summary>
    public GalaxyDisplayMode GalaxyDisplay;
    public GalaxyDisplayFilter GalaxyFilter;
    public ForegroundObjectType GalaxyDisplay_CustomObjectType = ForegroundObjectType.Fighter;
    public ShipType GalaxyDisplay_CustomShipType = ShipType.None;
    public int IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = -1;
    public MiniMapDisplayMode MiniMapDisplay = MiniMapDisplayMode.Normal;
    /// <summary>
    /// Returns MiniMapDisplay unchanged, so reading either member gives the same value.
    /// </summary>
    public MiniMapDisplayMode MiniMapDisplayEffective { get { return this.MiniMapDisplay; } }
    /// <summary>
    /// Null at first rather than an empty dictionary, so it has to be null-checked before lookups.
    /// </summary>
    private Dictionary<Planet, List<Planet>> lastPlanetPaths = null;
    private int LastPlanetPathsGameSecond = 0;
    public int LastCurrentPlanetShipTypesGameSecond = -1;
    private int LastPausedPlanetarySummaryUpdateRealMillisecond = 0;
    /// <summary>
    /// Every shader reference starts null until it is assigned.
    /// </summary>
    public Shader ssNormal = null;
    public Shader ssAdditive = null;
    public Shader ssPartialBlend = null;
    public Shader ssMultiplicative = null;
    public Shader ssInverseAdditive = null;
    public Shader ssAdditiveDouble = null;
    public Shader ssExperimental = null;
    public Shader ssHSV = null;
    public Shader ssHSVAdditive = null;
    private SpriteObjectList spriteObjectList = null;
    #endregion

    #region sound and music
    public GameObject musicObj = null;
    /// <summary>
    /// Sixteen slots, indexed 0 to 15, all null at first.
    /// </summary>
    public GameObject[] soundObjs = new GameObject[16];
    public readonly List<GameObject> audioObjects = new List<GameObject>();
    /// <summary>
    /// Each name maps to a mutable pair of a clip and a time; starts empty.
    /// </summary>
    private readonly Dictionary<string, RefPair<AudioClip, DateTime>> InstantSounds = new Dictionary<string, RefPair<AudioClip, DateTime>>();
    public GameMusic currentMusic = null;
    /// <summary>
    /// Title and in-game music each have a full list and a remaining list, all readonly and empty
    /// at first.
    /// </summary>
    private readonly List<string> titleMusicList = new List<string>();
    private readonly List<string> titleMusicRemainingList = new List<string>();
    private readonly List<string> ingameMusicList = new List<string>();
    private readonly List<string> ingameMusicRemainingList = new List<string>();
    private string defeatMusic = "";
    private string victoryMusic = "";
    public bool HasGameOverMusicFinished = false;
    #endregion

    #region input, selection and buttons
    public readonly bool[] ActiveKeyBinds = new bool[(int)KeyBind.DisplayPlanetNames + 1]; // one for each bind, the last included
    /// <summary>
    /// Indexed by key code from 0 to 511; a code of 512 or higher is outside the array.
    /// </summary>
    public readonly bool[] ActiveKeyboardKeyCodes = new bool[512];
    public readonly List<KeyBind> KeyBindsActivatedByGUIAliasLastFrame = new List<KeyBind>();
    /// <summary>
    /// Two readonly maps from KeyBind to a time, both starting empty.
    /// </summary>
    private readonly Dictionary<KeyBind, DateTime> lastButtonDownFirst = new Dictionary<KeyBind, DateTime>();
    private readonly Dictionary<KeyBind, DateTime> nextToLastButtonDownFirst = new Dictionary<KeyBind, DateTime>();
    private InputMode inputMode = InputMode.Normal;
    public bool CanDoFullInputCheck = false;
    public bool HasIssuedPauseCommandSinceFocusWasLost = false;
    public bool SkipNextMouseUp = false;
    private bool IsMouseDownLeftOnEmpty = false;
    private bool IsMouseDownGalaxyView = false;
    public float GameDeltaTime = 0f;
    public float RealFullDeltaTime = 0f;
    public float RealControlsDeltaTime = 0f;
    public float DeltaTimeSinceLastDoubleClickSelect = 0f;
    public List<ForegroundObject> selectedObjs = new List<ForegroundObject>();
    /// <summary>
    /// Ten slots, indexed 0 to 9.
    /// </summary>
    public readonly bool[] selectedObjControlGroups = new bool[10];
    /// <summary>
    /// Both arrays have 3110 slots, indexed 0 to 3109, all false at first.
    /// </summary>
    public readonly bool[] selectedObjIconsMy = new bool[3110];
    public readonly bool[] selectedObjIconsAllies = new bool[3110];
    public ZenmevelPoint SelectedCenter;
    public bool SelectedChangedNonSim = false;
    public bool ShipPauseChangedNonSim = false;
    public ForegroundObject objectWithCursorOver = null;
    public bool HadButtonMouseOver = false;
    public ForegroundObject buildingObject = null;
    /// <summary>
    /// SelectionRectangle and SelectionOrigin have no initializer, so they start as their types'
    /// default values.
    /// </summary>
    public ZenmevelRectangle SelectionRectangle;
    private ZenmevelPoint SelectionOrigin;
    public int SelectionRectangleAllMy = 0;
    public int SelectionRectangleMilitaryMy = 0;
    public int SelectionRectangleAllAllied = 0;
    public int SelectionRectangleMilitaryAllied = 0;
    public int SelectionRectangleAllEnemy = 0;
    public int SelectionRectangleMilitaryEnemy = 0;
    public ConstructionTemplate ShipPlacementConstructionTemplate = null;
    public ConstructionTemplate DefaultSinglePlacementConstructionTemplate = null;
    public bool LastShipPlacementModeRed = false;
    public string LastShipPlacementModeRedReason = "";
    private ZenmevelPoint LastShipPlacementModePoint;
    private ZenmevelPoint SnappedCursorPosition;
    private DateTime LastShipPlacementModeTime = DateTime.Now;
    private OtherObject LastShipPlacementModeHarvestPoint = null;
    public ForegroundUnitType FindShipType = null;
    public ShipType FindShipShipType = ShipType.None;
    public bool IsFindByShipShipType = false;
    /// <summary>
    /// Created when Game is constructed. It is not readonly, so the listbox can be replaced later.
    /// </summary>
    public GameListbox PopupListbox = new GameListbox();
    public readonly List<GameButton[]> ButtonRows = new List<GameButton[]>();
    private GameButton BuyTechButton = null;
    private GameButton GiveButton = null;
    private GameButton UnloadButton = null;
    private GameButton ProductionPlayPauseButton = null;
    private bool CanBuy = false;
    private bool CanTech = false;
    private bool CanUnload = false;
    private bool CanGive = false;
    private readonly List<GameSmallButton> SmallButtons = new List<GameSmallButton>();
    public readonly List<GameSmallButton> GalaxySmallButtons = new List<GameSmallButton>();
    public readonly Dictionary<string, BuyCategory> LastBuyGroupCategories = new Dictionary<string, BuyCategory>();
    /// <summary>
    /// One slot for each TechGroup value from 0 up to Tier3; indexing with a larger value is out of
    /// range.
    /// </summary>
    public readonly TechType[] LastTechGroupCategories = new TechType[(int)TechGroup.Tier3 + 1];
    #endregion

    #region unit relative chart export
    public bool IsExportingUnitRelativeChart = false;
    private readonly List<UnitRelativeStrengthResult> UnitRelativeStrengthResults = new List<UnitRelativeStrengthResult>();
    private bool UnitRelativeHasFinished = false;
    /// <summary>
    /// Starts empty.
    /// </summary>
    private string UnitTypesCoreFilename = "";
    private int UnitTypesCoreIndex = 0;
    /// <summary>
    /// The core count starts at one and the core index at zero, so index 0 is the only valid index
    /// at first.
    /// </summary>
    private int UnitTypesNumberOfCores = 1;
    private int unitTypesForExportTimer = 0;
    #endregion
}
