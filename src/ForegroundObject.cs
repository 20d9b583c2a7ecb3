/*
 * Holds the per-unit state of a game object and can turn that state into one line of tagged text.
 * CreateStateString always writes a "00" entry first, holding the object number, position, planet,
 * type, player and creation second. It then appends an entry for each other piece of state whose
 * condition holds, which is mostly when the state differs from its resting value or is recent
 * enough. Each entry is a two-character tag followed by its values. The private
 * AddStateStringValue(s) helpers put a "|" before every entry except the first of the line and
 * join multiple values with ":". The constructors set the creation second, record the object
 * number globally and resolve UnitData before any optional full initialisation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public partial class ForegroundObject {
    public const int INFINITE_ENGINE_HEALTH = 200000000;
    /// <summary>
    /// Max collision range for any unit
    /// </summary>
    public const int MAX_COLLISION_RANGE = 20000;
    /// <summary>
    /// Written in place of an object number for an empty module slot in the "42" entry, so the
    /// entry still has one item per slot of Modules.
    /// </summary>
    private const string SERIALIZED_NULL = "-1";
    public const int FgVersionToWrite = 11;
    private const int MaximumWorkingDamageValueToMultiply = 33554431;
    private const int ProcessMinorFactionNeinzulEnclaveMainThreadLogic_RetreatThresholdPercent = 75;
    private const int PREFER_SHIP_1 = -1;
    private const int PREFER_SHIP_2 = 1;
    private const int PREFER_NEITHER_SHIP = 0;

    private FInt rotationRadiansSim = Mat.Zero;
    public float rotationDegreesNonSim = 0;
    public ActionStatus ActionStatus = ActionStatus.Normal;
    public ForegroundUnitType UnitData = null;
    public bool IsAIRefreshNeededNonSim = true;
    public bool IsSelfBuilding = false;
    public bool IsFunctionRedundant = false;
    public AIBehaviorType AIBehaviorType = AIBehaviorType.Normal;
    private int lastContainedUnitsCount = -1;
    public FInt LastContainedUnitsStrength = (FInt)(-1);
    public bool IsSettledAtLocation = false;
    public bool HasCheckedDestination = false;
    public bool IsAttackMoving = false;
    public bool IsFreeRoaming = false;
    public bool IsAutoExploring = false;
    /// <summary>
    /// Serialized together with cloakingNoneSeconds under tag 02, read through the
    /// CloakingNoneSeconds and CloakingRechargeSeconds properties.
    /// </summary>
    private int cloakingRechargeSeconds = 0;
    private int cloakingNoneSeconds = 0;
    public ZenmevelPoint GatherPoint = ZenmevelPoint.Create(0, 0);
    private ZenmevelPoint locationCenter;
    public ZenmevelPoint FocalPoint = ZenmevelPoint.Create(0, 0);
    public bool IsWaitingAtFocalPoint = false;
    public ZenmevelPoint BeamWeaponPoint = ZenmevelPoint.Create(0, 0);
    public List<ZenmevelPoint> ExtraBeamWeaponPoints = null;
    public FInt BeamWeaponSecondsRemaining = Mat.Zero;
    public int ExistedSinceGameSecond = 0;
    public int BeenFreeThreatSinceGameSecond = 0;
    /// <summary>
    /// Starts negative, and CreateStateString writes tag 18 only when this is above zero, so the
    /// initial value never appears in the state line.
    /// </summary>
    public int LastAngeredGameSecond = -60;
    /// <summary>
    /// Starts negative, and tag 55 is written only when this is positive and recent: within 30
    /// seconds for AI players, within 6 for other player types.
    /// </summary>
    public int LastDamagedGameSecond = -60;
    public int LastAlertedGameSecond = -60;
    /// <summary>
    /// Written under tag 51 only while it is positive and no more than 10 seconds old.
    /// </summary>
    public int LastDamagedByMineGameSecond = 0;
    public int LastHomeHitSoundGameSecond = 0;
    /// <summary>
    /// Written under tag 17 only while it is positive and no more than 6 seconds old.
    /// </summary>
    public int LastShotFiredGameSecond = 0;
    public int LastAISyncCycleNonSim = 0;
    public int LastRebuildGameSecond = 0;
    public int ParalysisSeconds = 0;
    public int InvisibilityCloakFailCount = 0;
    public int PutIntoColdStorageCycle = -1;
    public int LastMetalProduced = -1;
    public int LastEnergyProduced = -1;
    /// <summary>
    /// Indexed by player. When one of these three arrays is non-null, tags 59 to 61 write one value
    /// for each entry of Game.Instance.players, so each array must be at least that long.
    /// </summary>
    public int[] PlayerReclamationAmounts = null;
    public int[] PlayerReprocessingAmounts = null;
    public int[] PlayerOverloadingAmounts = null;
    public bool IsCamouflaged = false;

    public CloakingLevel CloakingLevel = CloakingLevel.None;

    //primary aspects of planet, if any
    public Planet ColdStoragePlanet = null;
    /// <summary>
    /// Supplies the planet number in the 00 entry only when ColdStoragePlanet is null; with neither
    /// planet set, -1 is written.
    /// </summary>
    public Planet CurrentPlanet = null;
    public PlanetUnitRollup CurrentRollup = null;
    public PlanetUnitHumanRollup CurrentMyRollup = null;
    public bool HasBeenRemoved = false;

    public ZenmevelPoint WorkingScreenCenter;
    public List<ForegroundObject> TractorBeamObjects;

    private bool isSelectedNonSim = false;
    /// <summary>
    /// Stays -1 until assigned. A negative number makes CreateStateString return without writing
    /// anything, not even the line break.
    /// </summary>
    public int FGObjectNumber = -1;

    public IconGroup WorkingIconGroup = null;
    private int health = 1;
    public int HealthAfterSniperShots = 100000;
    public int HealthAfterNonSniperShots = 100000;
    public int EngineHealthAfterShots = 100000;
    public FInt EngineHealthPercentageAfterShots = Mat.One;
    public int CurrentForceFieldRadius = 0;
    public List<ForegroundObjectType> BarracksContainedUnits = null;
    public bool HasAssistableBuildQueue = false;
    public List<UnitCommand> CurrentCommands = null;
    public ForegroundObject ObjectThatTriggeredAreaDamage = null;
    public ForegroundObject TargetOfGalaxyWideChase = null;
    public int TargetedBy = 0;
    public int TargetedByParalyzers = 0;
    public List<OtherObject> TargetedByShots = null;
    public int NonSniperIncomingShotDamage = 0;
    public int SniperIncomingShotDamage = 0;
    public int IncomingEngineDamage = 0;
    public ForegroundObject ObjectToKill = null;
    public int LastTotalIncomingShotDamageSetGameSecond = 0;
    public int HasBeenFiringAtSameTargetSinceSecond = 0;
    public bool FailedToFindAttackTarget = false;
    /// <summary>
    /// Only a kill target with this set is serialized under tag 14; targets picked any other way
    /// leave nothing in the state line.
    /// </summary>
    public bool ObjectToKillSetByPlayer = false;
    public bool ShouldChaseObjectToKill = false;
    public ForegroundObjectType PreferredTargetType = ForegroundObjectType.None;
    public ForegroundUnitType PreferredTargetUnitType = null;
    public List<ForegroundObject> BestObjectsToKillWorking = null;
    public List<ForegroundObject> BestObjectsToKillAll = null;
    public List<ForegroundObject> BestObjectsToKillInRange = null;
    public bool IntentionallyOverkilling = false;
    public bool IntentionallyOverkillingEngines = false;
    public ForegroundObject AggregateTargettingDataSource = null;
    public int AggregateTargettingDataSubscriberCount = 0;
    public int AggregateTargettingRollAmount_All = 0;
    public int AggregateTargettingRollAmount_InRange = 0;
    public FastForegroundObjectDump IsPotentialLeaderInThisAggregateTargettingList = null;
    public ForegroundObject CoordinatingShip = null;
    public List<ForegroundObject> CoordinatedShips = null;
    public AISubroutineType SubroutineType = AISubroutineType.None;
    public int SubroutineMaturityExperiencePoints = 0;
    public int LastGameSecond_SubroutineMaturityExperienceIncrement = 0;
    public List<AISubroutineMissionDescription> SubroutineMissions = null;
    public List<ForegroundObject> TachyonBeamObjects = null;
    public List<ForegroundObject> CloakingBoostObjects = null;
    public List<ForegroundObject> MultiRepairObjects = null;
    public List<ForegroundObject> MunitionsBoostObjects = null;
    public List<ForegroundObject> ArmorBoostObjects = null;
    public FInt InternalMunitionsBoostedAmount = Mat.Zero;
    public FInt EffectiveMunitionsBoostedAmount = Mat.Zero;
    public ForegroundObject LastMunitionsBoostedBy = null;
    public int InternalArmorBoostedCount = 0;
    public int EffectiveArmorBoostedCount = 0;
    public int LastCloakingBoostedGameSecond = -10;
    public bool WasAIShipLastMarkedAsAttackOrThreatSim = false;
    public List<ForegroundObject> TransportObjects = null;
    public List<TransportUnloadQueueItem> TransportUnloadQueue = null;
    public bool Unloading = false;
    public int LastTransportUnloadGameSecond = 0;
    public ForegroundObject ObjectToTransport = null;
    private ForegroundObject transportingObject = null;
    public ForegroundObject HeldByTractorBeam = null;
    public List<ForegroundObject> AssistingObjects = null;
    private ForegroundObject objectToAssist = null;
    public bool IsInAssistanceRange = false;
    public bool IsFailingToAssist = false;
    /// <summary>
    /// Only an assist target with this set is serialized under tag 15, through the ObjectToAssist
    /// property.
    /// </summary>
    public bool ObjectToAssistSetByPlayer = false;
    public OtherObject OtherObjectToMoveTowards = null;
    public List<ForegroundObject> GuardingObjects = null;
    public ForegroundObject CurrentExoShield = null;
    public ForegroundObject GuardingObject = null;
    /// <summary>
    /// Written as its integer value under tag 08 whenever it is not None.
    /// </summary>
    private ForegroundObjectType nextBuildType = ForegroundObjectType.None;
    public ForegroundUnitType NextBuildUnitData = null;
    private GameImage BuildImage = null;
    public bool IsForceFieldOn = false;
    public bool PlayerHasNegativeEnergy = false;
    public ForegroundObject ProtectingForceField = null;
    public ForegroundObject ProtectingHumanOnlyAttackReducingForceField = null;
    public ForegroundObject ProtectingCounterMissile = null;
    public ForegroundObject ProtectingCounterDarkMatter = null;
    public ForegroundObject ProtectingCounterSniper = null;
    public ForegroundObject ProtectingLaserReducer = null;
    public ForegroundObject ProtectingCounterAll = null;
    public ForegroundObject ProtectingDecoyMissile = null;
    public ForegroundObject ProtectingDecoyLaser = null;
    public List<ForegroundObject> ProtectingFiniteCounters = null;
    /// <summary>
    /// Defaults to true. A disabled queue is marked by a bare tag 09 with no value.
    /// </summary>
    private bool isBuyQueueEnabled = true;
    public List<BuyQueueItem> BuyQueue;
    public bool HasSupply = true;
    public bool IsBuyQueueLooping = false;
    /// <summary>
    /// CreateStateString reads indices 0 to 9 of this tracker and lists each index that reports
    /// true.
    /// </summary>
    public ControlGroupTracker ControlGroup = null;
    public bool IsMoving = false;
    public int LastMovedX = 0;
    public int LastMovedY = 0;
    public int AttackRechargeSeconds = 0;
    public int FullAttackRechargeSeconds = 0;
    public int AbilityRechargeSeconds = 0;
    public FInt PerSecondMetalGathered = Mat.Zero;
    public int InternalBuildPoints = 0;
    /// <summary>
    /// Serialized through the StoredBuildMetal property as its raw value inside tag 07.
    /// </summary>
    private FInt storedBuildMetal = Mat.Zero;
    public int NextBuildFGObjectNumber = 0;
    public ScrappedType WasScrapped = ScrappedType.NotScrapped;
    public bool IsFadingOut = false;
    public int FadeInAmount = 255;
    public int WorkingHitPercent = 0;
    public int WorkingRange = 0;
    public int WorkingQuadRange = 0;
    public int WorkingDistance = 0;
    public int WorkingDistanceComparator = 0;
    public int WorkingDamage = 0;
    public int WorkingDamage10X = 0;
    public FInt WorkingShotsToKill = Mat.Zero;
    public ForegroundObject WorkingTargetOfParentOrCoordinatorShip = null;
    public bool WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow = false;
    public int WorkingCollisionPointX = 0;
    public int WorkingCollisionPointY = 0;
    public FInt WorkingHealthPercent = Mat.Zero;
    public bool DidRender = false;
    public bool WorkingToBeSkipped = false;
    public ZenmevelPoint WorkingDestination = ZenmevelPoint.Create(0, 0);
    public string DebugText = "";
    public OtherObject FadingOutToWormhole = null;
    /// <summary>
    /// Serialized through the EngineDamage property under tag 22 when positive.
    /// </summary>
    private int engineDamage = 0;
    public int ArmorDamage = 0;
    public FInt EngineHealthRemaining = Mat.One;
    private int damagedMoveSpeed = 0;
    public int SlowestBoostableGroupMoveSpeed = 0;
    public int SlowestNonBoostableGroupMoveSpeed = 0;
    public int LastSpeedCapFromGravity = 0;
    public int FormationOffsetX = 0;
    public int FormationOffsetY = 0;
    public int LastPerPlanetTimerStarted = 0;
    public int CurrentAcceleration = 1;
    public int EffectiveMoveSpeed = 0;
    public int EffectiveAcceleration = 0;
    public int EffectiveMoveSpeedBeforeGravityEffectsOrLimits = 0;
    public bool ToBeRemoved = false;
    public bool ToBeRegeneratedOnAnotherPlanet = false;
    public ZenmevelPoint DestinationPoint = ZenmevelPoint.Create(0, 0);
    public bool IsDestinationAIBlocking = false;
    public bool IsDestinationSetByPlayer = false;
    public bool IsDestinationLockedInForAttackRun = false;
    /// <summary>
    /// When the unit type has attachment points, CreateStateString iterates this array and
    /// LastModuleTypeToAttachmentPointMappings with no null check, so both must be non-null then.
    /// Null slots inside Modules are allowed and are written as SERIALIZED_NULL.
    /// </summary>
    public ForegroundObject[] Modules = null;
    public ForegroundObjectType[] LastModuleTypeToAttachmentPointMappings = null;

    public ForegroundObject ParentShip = null;
    public int FullRecalculateSkipCount = 0;
    private int lastPerSecondRecalculations = 0;
    public int NextCircularShipPlacementOffsetIndex = 0;
    public int LastGameSecondReset_NextCircularShipPlacementOffsetIndex = 0;

    //other targetting
    public int LastOtherTargetSearchCycle = -1;
    public int LastCommandStationLogicSecond = 0;
    public int LastTractorTargetSearchCycle = -1;
    public int LastProtectionsTargetSearchCycle = -1;
    public bool NeedsToRetryProtectionsRegardlessOfPerformanceImpact = false;
    private int GameSecondWhenTargetListWasReceived = 0;
    private const int OLD_TARGET_LIST_THRESHOLD_IN_SECONDS = 10;
    public LoadedForegroundObjectData OnlyForDuringLoadingData = null;
    private bool WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList = false;
    private int GameSecondOfLast_CheckIfIShouldStopChasing = 0;
    public bool IWasChasingSomethingLastTimeIChecked = false;
    private int LastChaseObjectToKillGameSecond = 0;
    private int LastChaseObjectToKillHitPercent = 0;
    public bool CursorIsOver = false;
    private int lastCursorIsOverTurn = 0;
    public bool useAggressiveFocusFiringAlgorithm = false;
    public int CarrierOnly_PartialDamageDone = 0;
    /// <summary>
    /// Written as its integer value under tag 64 whenever any flag is set.
    /// </summary>
    private ForegroundObjectFlags Flags = ForegroundObjectFlags.None;

    /// <summary>
    /// Leaves identity at its defaults: FGObjectNumber stays -1 and UnitData stays null. It only
    /// sets the creation second to 1, the same floor the full constructor enforces.
    /// </summary>
    public ForegroundObject() {
        ExistedSinceGameSecond = 1;
    }

    /// <summary>
    /// Reads the creation second from the current game second. It raises
    /// Game.Instance.GlobalLastFGObjectNumber to this number when that is larger, so the global
    /// value tracks the highest number seen. Passing UnitData uses it directly, while null looks it
    /// up from PlayerNumber and Type. X and Y are used only when DoFullInit is true.
    /// </summary>
    public ForegroundObject(int FGObjectNumber, int X, int Y, int PlayerNumber, ForegroundObjectType Type, ActionStatus AStatus, bool DoFullInit, ForegroundUnitType UnitData) {
        this.ActionStatus = AStatus;
        this.FGObjectNumber = FGObjectNumber;
        this.ExistedSinceGameSecond = Game.Instance.GameSecond;
        // Clamped so that a unit created at game second 0 or below still gets a creation second of
        // 1.
        if (this.ExistedSinceGameSecond < 1)
            this.ExistedSinceGameSecond = 1;
        if (this.FGObjectNumber > Game.Instance.GlobalLastFGObjectNumber)
            Game.Instance.GlobalLastFGObjectNumber = this.FGObjectNumber;
        if (UnitData != null)
            this.UnitData = UnitData;
        else
            SetUnitDataFromPlayer(PlayerNumber, Type);
        if (DoFullInit)
            InitializeDependentVariables(X, Y, PlayerNumber, Type);
    }

    /// <summary>
    /// Appends this object's state as one line. Entries appear in ascending tag order. A
    /// conditional entry is left out entirely when its condition is false; it is never written with
    /// a default value. HasDesynced affects only the rotation entry, tag 03.
    /// </summary>
    public void CreateStateString(StringBuilder Builder, bool HasDesynced) {
        #region Setup
        // An object without a valid number produces no line at all.
        if (FGObjectNumber < 0) return;
        // Lets the helpers tell whether this line already has content. The first entry is written
        // without a leading "|" and every later one gets it, even when Builder already holds
        // earlier text.
        int startingBuilderLength = Builder.Length;
        // Reset before each list-valued entry. True means the next item must open the entry with
        // its tag; false means the item is appended after ":".
        bool isFirstState = true;

        #region Standard and TypeBytes
        // Always written, and always first. Example: object 5 at (100, 200) on planet 3, type
        // value 7, player 1, created at second 12 gives "005:100:200:3:7:1:12". The planet comes
        // from ColdStoragePlanet when set, otherwise from CurrentPlanet, and is -1 when neither
        // exists.
        AddStateStringValues(Builder, startingBuilderLength, "00",
            FGObjectNumber,
            this.locationCenter.X,
            this.locationCenter.Y,
            ColdStoragePlanet != null ? ColdStoragePlanet.PlanetNumber : (CurrentPlanet == null ? -1 : CurrentPlanet.PlanetNumber),
            (int)UnitData.Immutable.Type,
            UnitData.PlayerNumber,
            ExistedSinceGameSecond
            );
        #endregion
        if (GuardingObject != null) AddStateStringValue(Builder, startingBuilderLength,
            "01", GuardingObject.FGObjectNumber                                        );
        // Both cloaking timers share one entry. If either is positive both are written, so one
        // slot may hold a zero.
        if (CloakingNoneSeconds > 0 || CloakingRechargeSeconds > 0) AddStateStringValues(Builder, startingBuilderLength,
            "02",
            CloakingNoneSeconds,
            CloakingRechargeSeconds
            );
        // Written only for units that move, do not rotate toward their target and have a rotation
        // speed of zero, and never when HasDesynced is true. The FInt is stored as its raw value.
        if (UnitData.MoveSpeed > 0 && !UnitData.Immutable.RotatesToTarget && UnitData.Immutable.RotationSpeed == Mat.Zero && !HasDesynced) AddStateStringValue(Builder, startingBuilderLength,
            "03", RotationRadiansSim.RawValue                                        );
        // Written when health is below maximum, or when the type has a nonzero starting health
        // that current health differs from. Example: max 1000, starting 500 and health 1000 is
        // still written, because 1000 is not 500.
        if (Health < UnitData.MaxHealth || (UnitData.StartingHealth != 0 && Health != UnitData.StartingHealth)) AddStateStringValue(Builder, startingBuilderLength,
            "04", Health                                                            );
        if (AttackRechargeSeconds > 0) AddStateStringValue(Builder, startingBuilderLength,
            "05",                                                                AttackRechargeSeconds  );
        // Boolean state with no payload, such as tags 06, 09, 12 and 21, is written with an empty
        // value, so the bare tag alone means the condition is true.
        if (IsSelfBuilding) AddStateStringValue(Builder, startingBuilderLength,
            "06", ""                                                            );
        // Written when either build points or stored metal is positive. Both are written together,
        // followed by a constant 0.
        if (InternalBuildPoints > 0 || StoredBuildMetal > Mat.Zero) AddStateStringValues(Builder, startingBuilderLength,
            "07",
            InternalBuildPoints,
            StoredBuildMetal.RawValue,
            0
            );
        if (nextBuildType != ForegroundObjectType.None) AddStateStringValue(Builder, startingBuilderLength,
            "08",                                                                            (int)nextBuildType  );
        if (!isBuyQueueEnabled) AddStateStringValue(Builder, startingBuilderLength,
            "09", ""                                                                        );
        // The whole queue becomes a single entry. The first item's comma string opens tag 10 and
        // each later item follows after ":", so two items give "|10" + first + ":" + second.
        if (BuyQueue != null && BuyQueue.Count > 0) {
            isFirstState = true;
            foreach (BuyQueueItem bqi in BuyQueue) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "10",                                                bqi.GetCommaString()  );
                } else {
                    Builder.Append(":");
                    Builder.Append(bqi.GetCommaString());
                }
            }
        }
        // A non-null tracker with no index set writes nothing, because only a set index emits the
        // tag. Groups 2 and 5 give "|112:5".
        if (ControlGroup != null) {
            isFirstState = true;
            for (int i = 0; i < 10; i++) {
                if (ControlGroup[i]) {
                    if (isFirstState) {
                        isFirstState = false;
                        AddStateStringValue(Builder, startingBuilderLength,
                            "11",                                                    i  );
                    } else {
                        Builder.Append(":");
                        Builder.Append(i);
                    }
                }
            }
        }
        if (IsBuyQueueLooping) AddStateStringValue(Builder, startingBuilderLength,
            "12", ""                                                                    );
        // GatherPoint, DestinationPoint and FocalPoint are each written only when Mat.IsPointEmpty
        // reports them as non-empty.
        if (!Mat.IsPointEmpty(GatherPoint)) AddStateStringValues(Builder, startingBuilderLength,
            "13",
            GatherPoint.X,
            GatherPoint.Y
            );
        if (ObjectToKill != null && ObjectToKillSetByPlayer) AddStateStringValue(Builder, startingBuilderLength,
            "14",                                                      ObjectToKill.FGObjectNumber      );
        if (ObjectToAssist != null && ObjectToAssistSetByPlayer) AddStateStringValue(Builder, startingBuilderLength,
            "15",                                                      ObjectToAssist.FGObjectNumber    );
        // An empty list writes nothing, since only the first loop pass emits the tag. Items are
        // object numbers joined by ":".
        if (TractorBeamObjects != null) {
            isFirstState = true;
            foreach (ForegroundObject fgObject in TractorBeamObjects) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "16",                                                fgObject.FGObjectNumber  );
                } else {
                    Builder.Append(":");
                    Builder.Append(fgObject.FGObjectNumber);
                }
            }
        }
        // Kept only while recent. At GameSecond 100 the value is written for shots at 94 through
        // 100 and dropped at 93.
        if (LastShotFiredGameSecond > 0 && LastShotFiredGameSecond >= Game.Instance.GameSecond - 6) AddStateStringValue(Builder, startingBuilderLength,
            "17", LastShotFiredGameSecond                                                );
        if (LastAngeredGameSecond > 0) AddStateStringValue(Builder, startingBuilderLength,
            "18", LastAngeredGameSecond                                                  );
        if (!Mat.IsPointEmpty(DestinationPoint)) AddStateStringValues(Builder, startingBuilderLength,
            "19",
            DestinationPoint.X,
            DestinationPoint.Y
            );
        if (this.AIBehaviorType != AIBehaviorType.Normal) AddStateStringValue(Builder, startingBuilderLength,
            "20",                                                            (int)this.AIBehaviorType    );
        if (IsDestinationAIBlocking) AddStateStringValue(Builder, startingBuilderLength,
            "21", ""                                                        );
        if (this.EngineDamage > 0) AddStateStringValue(Builder, startingBuilderLength,
            "22",                                                    this.EngineDamage    );
        if (IsSettledAtLocation == true && UnitData.MoveSpeed > 0) AddStateStringValue(Builder, startingBuilderLength,
            "23", ""                                                             );
        if (IsAttackMoving) AddStateStringValue(Builder, startingBuilderLength,
            "24", ""                                                );
        if (IsDestinationSetByPlayer) AddStateStringValue(Builder, startingBuilderLength,
            "25", ""                                                      );
        if (!Mat.IsPointEmpty(FocalPoint)) AddStateStringValues(Builder, startingBuilderLength,
            "26",
            FocalPoint.X,
            FocalPoint.Y
            );
        // Commands are serialized only for units of non-AI players, or for AI units whose ship
        // type is Astro_Train.
        if (CurrentCommands != null && (UnitData.Player.Type != PlayerType.AI || UnitData.Immutable.ShipType == ShipType.Astro_Train)) {
            isFirstState = true;
            for (int i = 0; i < CurrentCommands.Count; i++) {
                UnitCommand command = CurrentCommands[i];
                int pre = Builder.Length;
                // Each command writes itself. The first is given the "|27" opener, which includes
                // the separator because the 00 entry always precedes it; later commands are given
                // ":".
                command.CreateStateString(Builder, isFirstState ? "|27" : ":");
                // A command may write nothing, which shows up as an unchanged builder length.
                // isFirstState stays true until a command actually writes, so the tag is not lost
                // when the leading commands are skipped.
                if (pre == Builder.Length) continue;
                if (isFirstState) isFirstState = false;
            }
        }
        if (ParalysisSeconds > 0) AddStateStringValue(Builder, startingBuilderLength,
            "28", this.ParalysisSeconds                                                     );
        // Tag 29 carries one or two values. Both speeds are written when both are positive, and
        // only the boostable speed when just that one is positive. Nothing is written when only
        // the non-boostable speed is positive.
        if (SlowestBoostableGroupMoveSpeed > 0 && SlowestNonBoostableGroupMoveSpeed > 0) AddStateStringValues(Builder, startingBuilderLength,
            "29",
            this.SlowestBoostableGroupMoveSpeed,
            this.SlowestNonBoostableGroupMoveSpeed
            );
        else if (SlowestBoostableGroupMoveSpeed > 0) AddStateStringValues(Builder, startingBuilderLength,
            "29",
            this.SlowestBoostableGroupMoveSpeed
            );
        if (IsFreeRoaming) AddStateStringValue(Builder, startingBuilderLength,
            "30", ""                                                        );
        // Object numbers of the transported units, first under tag 31, then after ":". An empty
        // list writes nothing.
        if (TransportObjects != null) {
            isFirstState = true;
            foreach (ForegroundObject fgObject in TransportObjects) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "31",                                                fgObject.FGObjectNumber  );
                } else {
                    Builder.Append(":");
                    Builder.Append(fgObject.FGObjectNumber);
                }
            }
        }
        if (ObjectToTransport != null) AddStateStringValue(Builder, startingBuilderLength,
            "32",                                                ObjectToTransport.FGObjectNumber);
        // Repeats FocalPoint under tag 33. This is written in addition to the tag 26 entry above
        // whenever the point is non-empty.
        if (IsWaitingAtFocalPoint) AddStateStringValues(Builder, startingBuilderLength,
            "33",
            FocalPoint.X,
            FocalPoint.Y
            );
        if (this.NextBuildFGObjectNumber > 0) AddStateStringValue(Builder, startingBuilderLength,
            "34",                                                   this.NextBuildFGObjectNumber);
        if (PreferredTargetType != ForegroundObjectType.None) AddStateStringValue(Builder, startingBuilderLength,
            "35",                                                          (int)this.PreferredTargetType);
        if (ActionStatus != ActionStatus.Normal) AddStateStringValue(Builder, startingBuilderLength,
            "36",                                                          (int)this.ActionStatus  );
        if (ToBeRegeneratedOnAnotherPlanet) AddStateStringValue(Builder, startingBuilderLength,
            "37", ""                                                           );
        if (LastPerPlanetTimerStarted > 0) AddStateStringValue(Builder, startingBuilderLength,
            "38",                                                         LastPerPlanetTimerStarted);
        if (InvisibilityCloakFailCount > 0) AddStateStringValue(Builder, startingBuilderLength,
            "39",                                                        InvisibilityCloakFailCount);

        if (FormationOffsetX != 0 || FormationOffsetY != 0) AddStateStringValues(Builder, startingBuilderLength,
            "40",
            FormationOffsetX,
            FormationOffsetY
            );
        // Module slots and their last type mappings are written only for unit types with
        // attachment points.
        if (UnitData.Immutable.ShipAttachmentPoints != null && UnitData.Immutable.ShipAttachmentPoints.Length > 0) {
            #region Modules
            isFirstState = true;
            foreach (ForegroundObject fgObject in this.Modules) {
                if (isFirstState) {
                    isFirstState = false;
                    // Null slots become SERIALIZED_NULL. Three slots with only the middle one
                    // holding object 9 give "|42-1:9:-1".
                    AddStateStringValue(Builder, startingBuilderLength,
                        "42", fgObject == null ? SERIALIZED_NULL : fgObject.FGObjectNumber.ToString());
                } else {
                    Builder.Append(":");
                    Builder.Append(fgObject == null ? SERIALIZED_NULL : fgObject.FGObjectNumber.ToString());
                }
            }

            isFirstState = true;
            // The mapping types are written as integers in array order under tag 43, one item per
            // array entry.
            foreach (ForegroundObjectType fot in this.LastModuleTypeToAttachmentPointMappings) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "43",                                                                      (int)fot);
                } else {
                    Builder.Append(":");
                    Builder.Append((int)fot);
                }
            }
            #endregion
        }
        if (Unloading) AddStateStringValue(Builder, startingBuilderLength,
            "44", "");
        // Written only during the same game second as the last unload, so it drops out of the line
        // one second later.
        if (LastTransportUnloadGameSecond == Game.Instance.GameSecond) AddStateStringValue(Builder, startingBuilderLength,
            "45", LastTransportUnloadGameSecond);

        // Written bare when the coordinating ship is the object being guarded. No number is
        // needed, because tag 01 already holds that object's number whenever this holds.
        if (CoordinatingShip != null && CoordinatingShip == GuardingObject) AddStateStringValue(Builder, startingBuilderLength,
            "46", "");
        if (SubroutineType != AISubroutineType.None) AddStateStringValue(Builder, startingBuilderLength,
            "47", (int)SubroutineType);
        // Each mission description writes its own serialized text. The first opens tag 48 and the
        // rest follow after ":".
        if (SubroutineMissions != null && SubroutineMissions.Count > 0) {
            isFirstState = true;
            foreach (AISubroutineMissionDescription desc in SubroutineMissions) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "48", desc.SerializeToString());
                } else {
                    Builder.Append(":").Append(desc.SerializeToString());
                }
            }
        }
        if (SubroutineMaturityExperiencePoints != 0) AddStateStringValue(Builder, startingBuilderLength,
            "49", SubroutineMaturityExperiencePoints);
        // Contained unit types are written as integers, first under tag 50, then after ":".
        if (BarracksContainedUnits != null && BarracksContainedUnits.Count > 0) {
            isFirstState = true;
            foreach (ForegroundObjectType fot in BarracksContainedUnits) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "50", ((int)fot).ToString());
                } else {
                    Builder.Append(":");
                    Builder.Append(((int)fot).ToString());
                }
            }
        }

        // Kept for 10 seconds. At second 100 a mine hit at 90 is written and one at 89 is not.
        if (LastDamagedByMineGameSecond > 0 && LastDamagedByMineGameSecond >= Game.Instance.GameSecond - 10) AddStateStringValue(Builder, startingBuilderLength,
            "51", LastDamagedByMineGameSecond);
        // Each queue item writes its type and its amount joined by ","; items are separated by
        // ":". Type 3 amount 5 followed by type 4 amount 2 gives "|523,5:4,2".
        if (TransportUnloadQueue != null && TransportUnloadQueue.Count > 0) {
            isFirstState = true;
            foreach (TransportUnloadQueueItem tuqi in TransportUnloadQueue) {
                if (isFirstState) {
                    isFirstState = false;
                    AddStateStringValue(Builder, startingBuilderLength,
                        "52", ((int)tuqi.Type).ToString());
                } else {
                    Builder.Append(":");
                    Builder.Append(((int)tuqi.Type).ToString());
                }
                Builder.Append(",");
                Builder.Append(tuqi.AmountToUnload.ToString());
            }
        }
        if (TargetOfGalaxyWideChase != null) AddStateStringValue(Builder, startingBuilderLength,
            "53", TargetOfGalaxyWideChase.FGObjectNumber);
        if (AbilityRechargeSeconds > 0) AddStateStringValue(Builder, startingBuilderLength,
            "54", AbilityRechargeSeconds);
        // The recency window depends on the owner. At second 100, an AI unit damaged at 75 is
        // written because the window is 30 seconds, while a non-AI unit damaged at 75 is not
        // because its window is 6.
        if (LastDamagedGameSecond > 0 && LastDamagedGameSecond >= Game.Instance.GameSecond - (UnitData.Player.Type == PlayerType.AI ? 30 : 6)) AddStateStringValue(Builder, startingBuilderLength,
            "55", LastDamagedGameSecond);
        if (ArmorDamage > 0) AddStateStringValue(Builder, startingBuilderLength,
            "56", ArmorDamage);
        if (IsAutoExploring) AddStateStringValue(Builder, startingBuilderLength,
            "57", "");
        if (IsDestinationLockedInForAttackRun) AddStateStringValue(Builder, startingBuilderLength,
            "58", "");
        // The tag is opened with an empty value and the per-player amounts follow, separated by
        // ":". Three players holding 10, 0 and 5 give "|5910:0:5". The same layout is used for
        // tags 60 and 61.
        if (PlayerReclamationAmounts != null) {
            AddStateStringValue(Builder, startingBuilderLength,
                "59", "");
            for (int i = 0; i < Game.Instance.players.Length; i++) {
                if (i > 0) Builder.Append(':');
                Builder.Append(PlayerReclamationAmounts[i]);
            }
        }
        if (PlayerReprocessingAmounts != null) {
            AddStateStringValue(Builder, startingBuilderLength,
                "60", "");
            for (int i = 0; i < Game.Instance.players.Length; i++) {
                if (i > 0) Builder.Append(':');
                Builder.Append(PlayerReprocessingAmounts[i]);
            }
        }
        if (PlayerOverloadingAmounts != null) {
            AddStateStringValue(Builder, startingBuilderLength,
                "61", "");
            for (int i = 0; i < Game.Instance.players.Length; i++) {
                if (i > 0) Builder.Append(':');
                Builder.Append(PlayerOverloadingAmounts[i]);
            }
        }
        if (BeenFreeThreatSinceGameSecond > 0) AddStateStringValue(Builder, startingBuilderLength,
            "62", BeenFreeThreatSinceGameSecond);
        if (CarrierOnly_PartialDamageDone > 0) AddStateStringValue(Builder, startingBuilderLength,
            "63", CarrierOnly_PartialDamageDone);
        if (Flags != ForegroundObjectFlags.None) AddStateStringValue(Builder, startingBuilderLength,
            "64", (int)Flags);

        // Ends this object's line, separating it from whatever is appended to Builder afterwards.
        Builder.Append("\n");
        #endregion
    }

    /// <summary>
    /// Writes "|" unless nothing has been written since StartingBuilderLength, then the prefix and
    /// the value. A prefix that is not exactly two characters throws, and by then the "|" has
    /// already been appended.
    /// </summary>
    private void AddStateStringValue(StringBuilder Builder, int StartingBuilderLength, string Prefix, int Value) {
        if (StartingBuilderLength < Builder.Length) Builder.Append("|");
        if (Prefix.Length != 2) throw new Exception("Invalid prefix '" + Prefix + "'!");
        Builder.Append(Prefix);
        Builder.Append(Value.ToString());
    }
    /// <summary>
    /// Same layout as the int overload, for a single long value.
    /// </summary>
    private void AddStateStringValue(StringBuilder Builder, int StartingBuilderLength, string Prefix, long Value) {
        if (StartingBuilderLength < Builder.Length) Builder.Append("|");
        if (Prefix.Length != 2) throw new Exception("Invalid prefix '" + Prefix + "'!");
        Builder.Append(Prefix);
        Builder.Append(Value.ToString());
    }
    /// <summary>
    /// Used for bare flags, which pass an empty value, and for text that is already formatted.
    /// Value must not be null, because ToString is called on it.
    /// </summary>
    private void AddStateStringValue(StringBuilder Builder, int StartingBuilderLength, string Prefix, string Value) {
        if (StartingBuilderLength < Builder.Length) Builder.Append("|");
        if (Prefix.Length != 2) throw new Exception("Invalid prefix '" + Prefix + "'!");
        Builder.Append(Prefix);
        Builder.Append(Value.ToString());
    }
    /// <summary>
    /// Joins several values with ":" after the prefix. Prefix "13" with 4 and 9 gives "134:9", with
    /// a leading "|" when this is not the first entry. Passing no values writes the prefix alone.
    /// </summary>
    private void AddStateStringValues(StringBuilder Builder, int StartingBuilderLength, string Prefix, params int[] Values) {
        if (StartingBuilderLength < Builder.Length) Builder.Append("|");
        if (Prefix.Length != 2) throw new Exception("Invalid prefix '" + Prefix + "'!");
        Builder.Append(Prefix);
        bool isFirst = true;
        foreach (int val in Values) {
            if (isFirst) isFirst = false; else Builder.Append(":");
            Builder.Append(val.ToString());
        }
    }
    /// <summary>
    /// Long counterpart of the int overload. C# overload resolution picks it whenever any argument
    /// is a long, since every argument then converts to long.
    /// </summary>
    private void AddStateStringValues(StringBuilder Builder, int StartingBuilderLength, string Prefix, params long[] Values) {
        if (StartingBuilderLength < Builder.Length) Builder.Append("|");
        if (Prefix.Length != 2) throw new Exception("Invalid prefix '" + Prefix + "'!");
        Builder.Append(Prefix);
        bool isFirst = true;
        foreach (long val in Values) {
            if (isFirst) isFirst = false; else Builder.Append(":");
            Builder.Append(val.ToString());
        }
    }
}
