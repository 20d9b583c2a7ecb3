/*
 * Holds the per-planet state of a galaxy map and the actions that change that state directly:
 * building a planet, wiping it out, naming it, pulsing it with EMP or tachyon effects and tracking
 * hacking debuffs. The constructor allocates every per-category object list and gathers the
 * player-unit and cold-storage lists into AllUnitLists. It then fills the per-player arrays with
 * -1 and, when asked, runs the full init that loads the image and builds the team and player
 * rollups. DestroyPlanet and the pulse methods walk those same lists, and the EMP path also reads
 * the team rollups. That means a planet built without full init has no rollups to read yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
 
public partial class Planet
{
    public readonly List<Planet> LinkedPlanets = new List<Planet>();

    #region OnLoadOnly lists

    /// <summary>
    /// These start as null rather than empty, so any code that reads them has to check for null
    /// before iterating.
    /// </summary>
    public List<ZenmevelPoint> OnLoadOnly_MetalDepositPoints = null;
    public List<ZenmevelPoint> OnLoadOnly_WormholePoints = null;

    #endregion

    public int WorkingGridX = 0;
    public int WorkingGridY = 0;
    /// <summary>
    /// Ten slots, but only the first DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS are visited by
    /// InitializeDependentVariables, so that constant must not exceed the array length. Any visited
    /// slot still equal to Mat.ZeroPoint there is replaced with GalaxyLocationOriginalCenter.
    /// </summary>
    public ZenmevelPoint[] DisplayOnly_AlternateGalaxyLayoutLocationCenters = new ZenmevelPoint[10]; //GalaxyLocationOriginalCenter but for different layouts
    public int PlanetNumber = 0;
    public int StarfieldStyle = 1;
    public bool IsValidStartingPosition = false;
    public bool HasFriendlyPathToOtherPlanet = false;
    public int DistanceFromFirstPlanet = -1; //Will remain the same throughout the whole game
    public int DistanceFromOtherPlanet = -1; //Specially temporarily set to show how close a given planet is to a planet that it shouldn't be too close to
    public int PlayerHomePlanet = -1;
    public int AIStrengthLevel = 0; 
    public int AIStrengthLevelFinal = 0;
    public int AIOriginalTechLevel = 0;
    public int AIDefensiveLevel = 0;
    public int AIUpgradeTechLevelAmount = 0;
    public bool IsCoreAIPlanet = false;
    public bool WasOriginallyHomePlanet = false;
    public int LastLocalPlayerCommandHitNonSim = -1;
    public int LastCarrierDeployedSecondSim = 0;
    public int AvailableSalvage = 0;
    public PlanetType Type = PlanetType.None;
    public float PlanetRotationDegreesNonSim = 0;
    public float GalaxyRotationDegreesNonSim = 0;
    public bool ShowGalaxyTextAbove = false;
    public bool IsObstacle = false;
    public bool IsDestroyed = false;
    public bool IsRemovedFromGame = false;
    public int DevelopmentLevel = 0;

    /// <summary>
    /// Note that this lasts through galaxy, too
    /// </summary>
    public int HumanCommandStationDeathRebuildStalledUntil = 0;

    /// <summary>
    /// Note that this lasts through galaxy, too
    /// </summary>
    public int DecolonizingAtGameSecond = 0;

    /// <summary>
    /// Values are absolute game seconds written by ApplyHackingDebuff, or -1 for a debuff with no
    /// end. A type with no entry has never been applied.
    /// </summary>
    public readonly ZenmevelSparseLookup<HackerType, int> HackingExpirationGameSecondsByType = ZenmevelSparseLookup<HackerType, int>.Create();
    public bool IsOffroad = false;
    public bool IsNomad = false;
    public int NomadMapSeedUsedForPlacingWormholes = -1;
    public int WorkingInt = 0;
    public long WorkingInt64 = 0;
    public FInt WorkingFInt = Mat.Zero;
    public int WorkingDistanceFromTargetPlanet = 0;
    public int WorkingReinforcePriority = 0;
    public GameImage Image = null;
    public ShipType StartingBonusShipType = ShipType.None;
    public GameImage StartingBonusShipTypeImage = null;
    public GameImage StartingBonusShipTypeBorderImage = null;
    public List<Flare> Flares = new List<Flare>();
    public string Notes = "";
    public List<ShipType> AvailableBonusTypes = new List<ShipType>();
    public int[] RemainingBonusShipTypeUnlocksByPlayer = new int[10];
    public readonly List<HackerType> PreviouslyPerformedHackingTypes = new List<HackerType>();
    public List<ShipType> AIBonusTypesTiedToThisPlanet = new List<ShipType>();

    private string name = "";
    
    public bool HasEverBeenSeen = false;

    public int NameWidth = 0; //Used by GalaxyView, UI element

    public int LocalPlayerLastFiredOnNonSim = -1; 

    private bool IsFiredOnDrawSkip = false;
    Counter firedOnCounter = new Counter(3, 0, 2, false, true);

    public int LocalPlayerLastInstaKilledNonSim = -1;

    public ForegroundObjectType LocalPlayerLastInstaKilledByTypeNonSim = ForegroundObjectType.None;


    public int LastScoutedGameSecond = -1;

    public int ImageTypeAddendum = 1;

    public int LocalPlayerLastAutoSpawnedNonSim = -1;


    public ForegroundObjectType LocalPlayerLastAutoSpawnTypeNonSim = ForegroundObjectType.None;

    public int LocalPlayerLastAutoSpawnHowFarOverThreshold = -1;

    public bool IsAIAwareOfPlayerDeepStrike = false;
    public readonly List<HackerType> ActivePlayerHackingTypes = new List<HackerType>();

    public bool HasLastLocalPlayerPositionsNonSim = false;
    public ZenmevelPoint LastLocalPlayerViewportCenterNonSim = ZenmevelPoint.Create(0, 0);
    public FInt LastLocalPlayerZoomNonSim = Mat.Zero;

    public int ControllingPlayer = -1;
    /// <summary>
    /// The constructor sets every entry to -1. It also uses this array's length to fill
    /// PlanetPriorities and PlanetPriorityLastSetBy, so those three arrays must stay the same size.
    /// </summary>
    public int[] LastKnownControllingPlayers = new int[10];
    public bool HasEverBeenControlledByHumanPlayer = false;

    public readonly int[] GameSecondOfLastViolentUnitDeathByControllingPlayer = new int[10];
    /// <summary>
    /// Both entries stay null until InitializeDependentVariables runs.
    /// GetPlayerHasBasicVisionOnThisPlanet returns false when entry 0 is null, and HitPlanetWithEMP
    /// indexes this array by team.
    /// </summary>
    public PlanetUnitRollup[] TeamUnits = new PlanetUnitRollup[2];
    /// <summary>
    /// Ten entries, one per player index, each created with its own index and a back-reference to
    /// this planet during full init.
    /// </summary>
    public PlanetUnitHumanRollup[] PlayerUnits = new PlanetUnitHumanRollup[10];
    public Dictionary<ForegroundObjectAnimator, ForegroundObjectAnimatorDisplay> IntelSummaryTopIndex = new Dictionary<ForegroundObjectAnimator, ForegroundObjectAnimatorDisplay>();
    public List<ForegroundObjectAnimatorDisplay> IntelSummaryTopList = new List<ForegroundObjectAnimatorDisplay>();
    public Dictionary<ForegroundObjectAnimator, ForegroundObjectAnimatorDisplay> IntelSummaryBottomIndex = new Dictionary<ForegroundObjectAnimator, ForegroundObjectAnimatorDisplay>();
    public List<ForegroundObjectAnimatorDisplay> IntelSummaryBottomList = new List<ForegroundObjectAnimatorDisplay>();
    public List<string> ClickablePresenceAlertLocaValues = new List<string>();
    public List<string> NonClickablePresenceAlertLocaValues = new List<string>();
    public List<int> LinkedPlanetIds = new List<int>();
    public List<InboundWave> InboundWaves = new List<InboundWave>();
    private int[] playerIncomingWaveCount = new int[10];
    public ForegroundObject OrbitalCommandStation = null;
    int LastSummaryGenerationSecond = -1;

    /// <summary>
    /// Filled with -1 by the constructor. PlanetPriorityLastSetBy uses -1 to mean the AI set the
    /// priority.
    /// </summary>
    public int[] PlanetPriorities = new int[10];
    public int[] PlanetPriorityLastSetBy = new int[10];

    
    public int WhiteoutAmount = 0;

    public int FindCount = 0;
    public int TransportFindCount = 0;
    public bool IsFindSelected = true;
    public bool IsFullColdStorage = false;

    public int AttackingShipsCountSim = 0;
    public FInt AttackingShipsStrengthSim = Mat.Zero;

    public int ThreatShipsCountSim = 0;

    public FInt LastThreatShipsStrengthSim = Mat.Zero;
    public FInt LastAIMilitaryStrengthSim = Mat.Zero;
    public FInt LastAINonTransportedMilitaryStrengthSim = Mat.Zero;
    public FInt LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim = Mat.Zero;
    public FInt LastHumanMilitaryStrengthSim = Mat.Zero;
    public FInt LastWaitingAIThreatSim = Mat.Zero;

    public FInt NextThreatShipsStrengthSim = Mat.Zero;
    public FInt NextAIMilitaryStrengthSim = Mat.Zero;
    public FInt NextAINonTransportedMilitaryStrengthSim = Mat.Zero;
    public FInt NextAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim = Mat.Zero;
    public FInt NextHumanMilitaryStrengthSim = Mat.Zero;
    public FInt NextWaitingAIThreatSim = Mat.Zero; 
    
    public bool HasEverHadCoreShieldGeneratorDuringThisSession = false;

    public ShipType PrimaryReinforcementType = ShipType.None;
    public ShipType SecondaryReinforcementType = ShipType.None;
    public ShipType TertiaryReinforcementType = ShipType.None;

    public FInt CurrentStarshipGuardianReinforcementBalance = Mat.Zero;
    public FInt CurrentFleetshipReinforcementBalance = Mat.Zero;
    public FInt CurrentExperimentalReinforcementBalance = Mat.Zero;

    public int SuperterminalTicksToDoAfterSuperterminalDies = 0;
    public FInt HackingResponseSecondsToDoAfterProvocationEnds = Mat.Zero;

    public AISubcommanderType SubcommanderType = AISubcommanderType.None;

    public int DistanceFromHiddenExodianBlade = -1;
    public bool DistanceFromHiddenExodianBladeIsKnownToHumans = false;
    public bool HasBeenCheckedForRevealingDistanceFromHiddenExodianBladeOnCapture = false;

    /// <summary>
    /// Planet types other than the fast and slow playable kinds keep this default, because
    /// InitializeType only overrides it for those two.
    /// </summary>
    public float RotationSpeed = 0.72f;

    private bool haveAlreadyCalledSinceStart_EnsurePlanetHasAvailableBonusTypesIfHasAIControlledARS = false;

    #region constructor
    /// <summary>
    /// When DoFullInit is false, Image, the rollup entries, the obstacle flag and the rotation
    /// settings stay at their field defaults. InitializeDependentVariables is private, so this
    /// constructor is its only caller in the code shown.
    /// </summary>
    public Planet(int PlanetNumber, int GalaxyNonCenterX, int GalaxyNonCenterY, PlanetType Type, int ImageTypeAddendum, bool DoFullInit)
    {
        this.Type = Type;
        this.ImageTypeAddendum = ImageTypeAddendum;
        // The given coordinates are the top-left corner and are shifted 16 units on each axis to
        // get the center. For example, (100, 200) becomes (116, 216).
        GalaxyLocationOriginalCenter = ZenmevelPoint.Create(GalaxyNonCenterX + 16, GalaxyNonCenterY + 16);

        FgPlayerUnits = new List<ForegroundObject>();
        FgColdStorageUnits = new List<ForegroundObject>();
        FgColdStorageDangerousUnits = new List<ForegroundObject>();
        FgColdStorageExtendedMobileMilitary = new List<ForegroundObject>();
        FgMetalHarvesters = new List<ForegroundObject>();
        FgMetalProducers = new List<ForegroundObject>();
        FgOtherResources = new List<ForegroundObject>();
        FgHarvesters = new List<ForegroundObject>();
        FgEnergyProducers = new List<ForegroundObject>();
        FgEnergyCollectors = new List<ForegroundObject>();
        FgMatterConverters = new List<ForegroundObject>();
        FgPlanetaryCloakers = new List<ForegroundObject>();
        FgWarpGates = new List<ForegroundObject>();
        FgWarpGatesWave = new List<ForegroundObject>();
        FgWarpGatesReinforce = new List<ForegroundObject>();
        FgAlarms = new List<ForegroundObject>();
        FgNonWormholeNonSpecialForcesGuardPosts = new List<ForegroundObject>();
        FgMiningGolems = new List<ForegroundObject>();
        FgRebellingColonies = new List<ForegroundObject>();
        FgTraders = new List<ForegroundObject>();
        FgDevourers = new List<ForegroundObject>();
        FgEventFlareCreators = new List<ForegroundObject>();
        FgWarpJammers = new List<ForegroundObject>();
        FgGravityDrills = new List<ForegroundObject>();
        FgCapturablesBad = new List<ForegroundObject>();
        FgCapturablesGood = new List<ForegroundObject>();
        CommandPosts = new List<ForegroundObject>();
        FgFoldouts = new List<ForegroundObject>();
        FgAIWormholes = new List<ForegroundObject>();
        FgAICommandShieldingGuardPosts = new List<ForegroundObject>();
        FgAIBarracks = new List<ForegroundObject>();
        FgExperienceGainingUnits = new List<ForegroundObject>();
        FgPerPlanetShipCapUnits = new List<ForegroundObject>();
        FgBugsForBugsprayPurposesUnits = new List<ForegroundObject>();
        FgAITachyonJammers = new List<ForegroundObject>();
        FgAITractorJammers = new List<ForegroundObject>();
        FgAIGravityJammers = new List<ForegroundObject>();
        FgAIForcefieldJammers = new List<ForegroundObject>();
        FgAISupplyJammers = new List<ForegroundObject>();
        FgShowdownDevices = new List<ForegroundObject>();
        FgDesignBackupServers = new List<ForegroundObject>();
        FgCanBeSabotagedUnits = new List<ForegroundObject>();
        FgNomadBeacons = new List<ForegroundObject>();
        FgWarpRelays = new List<ForegroundObject>();
        FgExodianBlades = new List<ForegroundObject>();
        FgSpireHubs = new List<ForegroundObject>();

        this.PlanetNumber = PlanetNumber;
        FgOther = new List<OtherObject>();
        FgOtherMoving = new List<OtherObject>();
        FgOtherShotsExplosions = new List<OtherObject>();
        FgEnergyCapsules = new List<OtherObject>();
        FgWormholes = new List<OtherObject>();
        FgResources = new List<OtherObject>();

        // This array holds the same list objects as the two fields, not copies. Units added to
        // either list later are seen here, but assigning a new list to either field would leave
        // this array pointing at the old one.
        AllUnitLists = new List<ForegroundObject>[]{ FgPlayerUnits, FgColdStorageUnits};

        for (int i = 0; i < LastKnownControllingPlayers.Length; i++)
        {
            LastKnownControllingPlayers[i] = -1;
            PlanetPriorities[i] = -1;
            PlanetPriorityLastSetBy[i] = -1;//-1 = AI
        }

        if (DoFullInit)
            InitializeDependentVariables();
    }

    /// <summary>
    /// Basically the constructor, but if we want to make a planet in RAM before saving it  or what-have-you
    /// </summary>
    private void InitializeDependentVariables()
    {
        // InitializeType runs first so that IsObstacle and RotationSpeed are set before anything
        // else uses them.
        InitializeType();
        // Lookup first tries the plain type path, then the variant path. For example, a BlackHole
        // with addendum 1 tries "GalaxyView/BlackHole" and then "GalaxyView/BlackHole/1".
        Image = Game.Instance.GetGameImage("GalaxyView/" + Type, UnityEngine.TextureWrapMode.Clamp);
        if (Image == null)
            Image = Game.Instance.GetGameImage("GalaxyView/" + Type + "/" + ImageTypeAddendum, UnityEngine.TextureWrapMode.Clamp);

        // Only slots still at the zero point are overwritten, so a layout center that was already
        // assigned is kept.
        for( int j = 0; j < DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS; j++ )
        {
            if(DisplayOnly_AlternateGalaxyLayoutLocationCenters[j] == Mat.ZeroPoint)
                DisplayOnly_AlternateGalaxyLayoutLocationCenters[j] = GalaxyLocationOriginalCenter;
        }

        for (int i = 0; i < PlayerUnits.Length; i++)
            PlayerUnits[i] = new PlanetUnitHumanRollup(i, this);
        for (int i = 0; i < TeamUnits.Length; i++)
            TeamUnits[i] = new PlanetUnitRollup(i, this);
    }

    #endregion


    #region building furnished planets
    /// <summary>
    /// Same as the full overload, with DestroyAllForegroundObjects and UnlinkFromWormholeNetwork
    /// both false.
    /// </summary>
    public void DestroyPlanet(bool DestroyPlanetItself, bool DoNuclearExplosion, bool DestroyShips, bool OverrideShipTypeDestructionAvoidance, bool DestroyCommandStation)
    {
        DestroyPlanet(DestroyPlanetItself, DoNuclearExplosion, DestroyShips, OverrideShipTypeDestructionAvoidance, DestroyCommandStation, false, false);
    }

    /// <summary>
    /// Steps run in a fixed order: clearing planet objects and resources, then killing ships, then
    /// unlinking, then setting the flags, and the explosion effect last.
    /// </summary>
    public void DestroyPlanet(bool DestroyPlanetItself, bool DoNuclearExplosion, bool DestroyShips, bool OverrideShipTypeDestructionAvoidance, bool DestroyCommandStation, bool DestroyAllForegroundObjects, bool UnlinkFromWormholeNetwork)
    {
        if (DestroyPlanetItself)
        {
            // Each of these loops always works on index 0 and relies on the call removing that
            // item from the list; if an item stayed in the list, the loop would not end.
            while (FgOther.Count > 0)
                Game.Instance.RemoveOtherObject(FgOther[0]); //will remove from the list
            while (FgEnergyCapsules.Count > 0)
                Game.Instance.RemoveOtherObject(FgEnergyCapsules[0]);
            while (FgMetalHarvesters.Count > 0)
                FgMetalHarvesters[0].Die(DeathCause.Nuked, null);
            while (FgOtherResources.Count > 0)
                FgOtherResources[0].Die(DeathCause.Nuked, null);
            // The command station dies only when all three conditions hold: the planet itself is
            // being destroyed, the station is not nuke-immune, and DestroyCommandStation is true.
            if (OrbitalCommandStation != null && !OrbitalCommandStation.UnitData.Immutable.IsImmuneToNuclearExplosions && DestroyCommandStation)
                OrbitalCommandStation.Die(DeathCause.Nuked, null);
        }
        if (DestroyShips)
        {
            // The index moves forward only when a unit is skipped, because a unit that dies is
            // expected to leave the list and the next one slides into the same slot. For example,
            // with [invincible A, B, C], A is skipped at 0, then B dies at 1, then C shifts to 1
            // and dies.
            foreach (List<ForegroundObject> list in AllUnitLists)
            {
                int i = 0;
                while (list.Count > i)
                {
                    ForegroundObject obj = list[i];
                    // DestroyAllForegroundObjects bypasses the invincible and nuke-immune checks,
                    // so those units are killed too.
                    if (!DestroyAllForegroundObjects && (obj.UnitData.Immutable.IsInvincible || obj.UnitData.Immutable.IsImmuneToNuclearExplosions))
                    {
                        i++;
                        continue;
                    }
                    // With the override, every unit that reaches this point dies; without it, the
                    // advanced structure types listed below are skipped.
                    if (OverrideShipTypeDestructionAvoidance)
                    {
                        // Contained units that are not nuke-immune are removed from a barracks
                        // before its owner dies.
                        if( obj.BarracksContainedUnits != null )
                            obj.PruneNonNukeImmuneTypesFromBarracksContainedUnits();
                        obj.Die(DeathCause.Nuked, null); //Die just wants one of the target data types, so this is fine.
                    }
                    else
                    {
                        switch (obj.UnitData.Immutable.Type)
                        {
                            case ForegroundObjectType.AdvancedResearchStation:
                            case ForegroundObjectType.AdvancedFactory:
                            case ForegroundObjectType.AdvancedFactoryCore:
                            case ForegroundObjectType.AdvancedStarshipConstructor:
                            case ForegroundObjectType.AdvancedStarshipConstructorFoldout:
                                i++;
                                continue;
                            default:
                                if( obj.BarracksContainedUnits != null )
                                    obj.PruneNonNukeImmuneTypesFromBarracksContainedUnits();
                                obj.Die(DeathCause.Nuked, null); //Die just wants one of the target data types, so this is fine.
                                break;
                        }
                    }
                }
            }
        }
        if (UnlinkFromWormholeNetwork)
        {
            // The flag is set before unlinking, so it is already true while UnlinkFromWormholeGrid
            // runs.
            IsRemovedFromGame = true;
            UnlinkFromWormholeGrid();
        }
        if (DestroyPlanetItself)
            IsDestroyed = true;
        if (DoNuclearExplosion)
            this.DoNuclearExplosion();
    }

    /// <summary>
    /// Shared by DestroyPlanet and both pulse methods. It plays two explosion sounds and sets
    /// WhiteoutAmount to 255.
    /// </summary>
    public void DoNuclearExplosion()
    {
        Game.Instance.PlaySound("NuclearExplosion", SoundType.Explosion);
        Game.Instance.PlaySound("NuclearExplosion2", SoundType.Explosion);
        WhiteoutAmount = 255;
    }


    private void InitializeType()
    {
        // Only the fast and slow playable types change the spin speed: fast gives 1.52 and slow
        // gives 0.52. Every other type keeps 0.72.
        switch (Type)
        {
            case PlanetType.PlayablePlanetFast:
                RotationSpeed = 1.52f;
            break;
            case PlanetType.PlayablePlanetSlow:
                RotationSpeed = 0.52f;
            break;
        }
        IsObstacle = IsTypeObstacle(Type);
        // The starting spin angle comes from the non-sim random source, so it does not touch the
        // simulation's random state.
        PlanetRotationDegreesNonSim = Configuration.NonSimRandom.Next(0, 360);
    }

    /// <summary>
    /// Only BlackHole, AsteroidBelt and InterstellarGas count as obstacles. Obstacles are skipped
    /// by SetAltNameFromList.
    /// </summary>
    public static bool IsTypeObstacle(PlanetType Type)
    {
        switch (Type)
        {
            case PlanetType.BlackHole:
            case PlanetType.AsteroidBelt:
            case PlanetType.InterstellarGas:
            return true;
            default:
                return false;
        }
    }

    #endregion

    #region random naming

    public void SetRandomName( MersenneTwister Random, bool UseOldRandom )
    {
        // The syllable count comes from NextNewOrOld(2, 4, ...), and each syllable is an index
        // into PlanetNameSyllables drawn from the same generator.
        int Syllables = Random.NextNewOrOld(2, 4, UseOldRandom);
        Name = "";
        for (int i = 0; i < Syllables; i++)
            Name += (Planet.PlanetNameSyllables[Random.NextNewOrOld(0, Planet.PlanetNameSyllables.Length, UseOldRandom)]);
        // Each Replace is a single pass over the text, so runs longer than a pair can survive. For
        // example, "mii"+"ra" gives "miira", which becomes "mira", and the next line turns it into
        // "Mira".
        Name = Name.Replace("ss", "s").Replace("ff", "f").Replace("aa", "a").Replace("ii", "i").Replace("ee", "e").Replace("ooo", "oo").Replace("eao", "eo").Replace("aea", "ea").Replace("aoo", "ao");
        Name = Name.Substring(0, 1).ToUpper() + Name.Substring(1);
        // A name that matches a BadNameList entry causes a recursive call, which draws a fresh
        // name from the same generator.
        foreach (string name in Planet.BadNameList)
            if (name == Name)
                SetRandomName(Random, UseOldRandom);
    }

    /// <summary>
    /// The file is read only while AllAltPlanetNames is still null. A missing file or a failed read
    /// leaves it null, and then the current list ends up empty. CurrentAltPlanetNames is rebuilt on
    /// every call, which restores any names already handed out.
    /// </summary>
    public static void PrepareAltNamesList()
    {
        if (Planet.AllAltPlanetNames == null)
        {
            string path = Configuration.CurrentDirectory + "altplanetnames.txt";
            if (File.Exists(path))
            {
                try
                {
                    Planet.AllAltPlanetNames = File.ReadAllLines(path);
                }
                catch
                {
                }
            }
        }

        if (CurrentAltPlanetNames != null)
            CurrentAltPlanetNames.Clear();
        else
            CurrentAltPlanetNames = new List<string>();

        if (Planet.AllAltPlanetNames != null)
        {
            foreach (string name in Planet.AllAltPlanetNames)
            {
                if (name == "" || name == null)
                    continue;

                // Names longer than 30 characters are cut to their first 30. Null and empty lines
                // were skipped just above.
                if (name.Length > 30)
                    CurrentAltPlanetNames.Add(name.Substring(0, 30));
                else
                    CurrentAltPlanetNames.Add(name);
            }
        }
    }

    /// <summary>
    /// Call PrepareAltNamesList first; with a null or empty list the planet keeps its current name.
    /// Obstacles are never renamed this way.
    /// </summary>
    public void SetAltNameFromList(MersenneTwister Rand, bool UseOldRandomo)
    {
        if (IsObstacle || CurrentAltPlanetNames == null || CurrentAltPlanetNames.Count < 1)
            return;

        int index = Rand.NextNewOrOld(0, CurrentAltPlanetNames.Count, UseOldRandomo);
        Name = CurrentAltPlanetNames[index];
        // The picked name is removed, so two planets cannot receive the same name until the list
        // is rebuilt.
        CurrentAltPlanetNames.RemoveAt(index);
    }

    #endregion

    public void TriggerAlarms()
    {
        // Every alarm in FgAlarms is triggered, and each is passed null.
        foreach (ForegroundObject obj in FgAlarms)
            obj.TriggerAlarm(null);
    }

    /// <summary>
    /// Counts are relative to the player this process shows the UI for. Each unit counts at most
    /// once, even if it matches several requested types, because of the break. Intel ship types are
    /// only checked for units in FgPlayerUnits, never in cold storage.
    /// </summary>
    public int GetCountOfShipTypes(bool IncludeAIShips, bool IncludeMyShips, bool IncludeAllyShips, bool CheckIntelTypesToo, int doNotShowEnemiesIfMobileOrCreatedAfterSecond, params ShipType[] ShipTypes)
    {
        int PlayerNumber = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
        int toReturn = 0;
        List<List<ForegroundObject>> globalListCombo = new List<List<ForegroundObject>>();
        globalListCombo.Add(FgPlayerUnits);
        if (FgColdStorageUnits != null)
            globalListCombo.Add(FgColdStorageUnits);
        foreach (List<ForegroundObject> list in globalListCombo)
        {
            bool checkIntelInThisList = CheckIntelTypesToo && list == FgPlayerUnits;
            for (int i = 0; i < list.Count; i++)
            {
                ForegroundObject unit = list[i];
                ShipType myType = unit.UnitData.Immutable.ShipType;
                // This skips units on the local player's team that belong to another player, so it
                // only affects allies and leaves the local player's own units alone.
                if (!IncludeAllyShips && unit.UnitData.PlayerNumber != PlayerNumber && unit.GetIsOnPlayersTeam(PlayerNumber))
                    continue;

                if (!IncludeMyShips && unit.UnitData.PlayerNumber == PlayerNumber)
                    continue;
                //The end result: if my ship & I am looking for my ships, or it's an ally ship and I am looking for allies, or it's not an ally ship and I'm not looking for allies

                bool enemy = !unit.GetIsOnPlayersTeam(PlayerNumber);

                // A unit counts as an enemy when it is not on the local player's team, whether it
                // belongs to the AI or to anyone else.
                if (!IncludeAIShips && enemy)
                    continue;

                // A negative second turns this filter off. With 300, an immobile enemy that has
                // existed since second 250 is still counted, while one that appeared at second
                // 400, or any enemy that can move, is skipped.
                if (doNotShowEnemiesIfMobileOrCreatedAfterSecond >= 0 && enemy &&
                    (unit.UnitData.Immutable.BaseMoveSpeed > 0 || unit.ExistedSinceGameSecond > doNotShowEnemiesIfMobileOrCreatedAfterSecond))
                    continue;

                for (int j = 0; j < ShipTypes.Length; j++)
                    if( myType == ShipTypes[j] || (checkIntelInThisList && (unit.UnitData.Immutable.IntelShipTypeMyTeam == ShipTypes[j] || unit.UnitData.Immutable.IntelShipTypeEnemyTeam == ShipTypes[j])))
                    {
                        toReturn++;
                        break;
                    }
            }
        }
        return toReturn;
    }

    /// <summary>
    /// With HitEnemiesOnly, the pulse lands on the enemies of the Object's team, or of team 1 when
    /// Object is null. Cold-storage units are added only when that team is 0. The chat message
    /// appears only when the local player has basic vision here.
    /// </summary>
    public void HitPlanetWithEMP(ForegroundObject Object, int EMPSeconds, bool HitEnemiesOnly, bool IsFromCheat) //If object is NOT supplied, then we aren't going to create a "blame!" alert anywhere, and we will forget the planet we're going too.
    {
        DoNuclearExplosion();
        if (HitEnemiesOnly)
        {
            int team = Object == null ? 1 : Player.PlayerToTeam(Object.UnitData.PlayerNumber, false);
            PlanetUnitRollup TargetRollup = TeamUnits[team];
            HitShipListWithEMP(TargetRollup.EnemyUnits, EMPSeconds);
            if (team == 0)
                HitShipListWithEMP(FgColdStorageUnits, EMPSeconds);
        }
        else
        {
            HitShipListWithEMP(FgPlayerUnits, EMPSeconds);
            HitShipListWithEMP(FgColdStorageUnits, EMPSeconds);
        }
        if (GetPlayerHasBasicVisionOnThisPlanet(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
        {
            if (Object != null)
            {
                string message = Object.UnitData.Player.Name + " " + Object.UnitData.Immutable.TypeName + " " + Language.Current.GetValue("DetonatedOn") + " " + Name;
                TextLine line = new TextLine("", message, FontType.ChatText, ColorMath.LightRed);
                // The message is only clickable when the detonating object is on this planet.
                if (Object.CurrentPlanet == this)
                    line.ClickDelegate = delegate() { Game.Instance.GoToPlanet(PlanetNumber, Object.LocationCenter.X, Object.LocationCenter.Y); };
                ZenmevelGUIManager.Instance.AddLocalMessage(line);
            }
            else
            {
                if (!IsFromCheat)
                {
                    string message = string.Format(Language.Current.GetValue("HackingResponse_AIEMPPulsed"), Name);
                    // When there is no command station, the click target stays at the zero point.
                    // The point is read now, so the delegate keeps it even if the station changes
                    // later.
                    ZenmevelPoint centerPointForDelegate = ZenmevelPoint.ZeroZeroInstance;
                    if (OrbitalCommandStation != null)
                        centerPointForDelegate = OrbitalCommandStation.LocationCenter;
                    TextLine line = new TextLine("", message, FontType.ChatText, ColorMath.LightRed);
                    line.ClickDelegate = delegate()
                    {
                        Game.Instance.GoToPlanet(PlanetNumber, centerPointForDelegate.X, centerPointForDelegate.Y);
                    };
                    ZenmevelGUIManager.Instance.AddLocalMessage(line);
                }
            }
        }
    }

    /// <summary>
    /// Player numbers 8 and up, and games with no fog of war, always return true. Otherwise the
    /// check looks at team 0's HumanAlliedNonBlind count, whatever player was passed in.
    /// </summary>
    bool GetPlayerHasBasicVisionOnThisPlanet(int PlayerNumber)
    {
        if (PlayerNumber >= 8)
            return true;

        if (Game.Instance.Options.FowType == FogOfWarType.None)
            return true;

        PlanetUnitRollup who = TeamUnits[0];
        if (who == null)
            return false;
        return (who.HumanAlliedNonBlind.Count > 0);
    }

    /// <summary>
    /// Units that absorb EMPs are healed to full and have their engine damage cleared instead of
    /// being paralyzed. Immune units, self-building units and units whose parent ship absorbs or
    /// ignores EMPs are left alone.
    /// </summary>
    static void HitShipListWithEMP(List<ForegroundObject> enemyUnits, int EMPSeconds)
    {
        ForegroundObject unit;
        for (int i = 0; i < enemyUnits.Count; i++)
        {
            unit = enemyUnits[i];
            if (unit.UnitData.Immutable.AbsorbsEMPs)
            {
                unit.SetHealth(unit.UnitData.MaxHealth, false, false, false, null);
                unit.EngineDamage = 0;
            }
            else if (unit.UnitData.Immutable.ImmuneToEMPs || unit.IsSelfBuilding)
                continue;
            else if (unit.ParentShip != null && (unit.ParentShip.UnitData.Immutable.AbsorbsEMPs || unit.ParentShip.UnitData.Immutable.ImmuneToEMPs))
                continue;
            else
            {
                // Paralysis stacks. For example, 10 seconds left plus a 30-second pulse gives 40.
                unit.ParalysisSeconds += EMPSeconds;
                unit.Anger();
            }
        }
    }

    /// <summary>
    /// Unlike the EMP, both unit lists are always hit. The chat message is also added without any
    /// vision check.
    /// </summary>
    public void HitPlanetWithTachyon(ForegroundObject Object, int TachyonSeconds, bool FromCheat = false) //If object is NOT supplied, then we aren't going to create a "blame!" alert anywhere, and we will forget the planet we're going too.
    {
        DoNuclearExplosion();
        HitShipListWithTachyon(FgPlayerUnits, TachyonSeconds);
        HitShipListWithTachyon(FgColdStorageUnits, TachyonSeconds);
        if (Object != null)
        {
            string message = Object.UnitData.Player.Name + " " + Object.UnitData.Immutable.TypeName + " " + Language.Current.GetValue("DetonatedOn") + " " + Name;
            TextLine line = new TextLine("", message, FontType.ChatText, ColorMath.LightRed);
            line.ClickDelegate = delegate()
            {
                Game.Instance.GoToPlanet(PlanetNumber, Object.LocationCenter.X, Object.LocationCenter.Y);
            };
            ZenmevelGUIManager.Instance.AddLocalMessage(line);
        }
        else
        {
            if (!FromCheat)
            {
                string message = string.Format(Language.Current.GetValue("HackingResponse_AITachyonPulsed"), Name);
                ZenmevelPoint centerPointForDelegate = ZenmevelPoint.ZeroZeroInstance;
                if (OrbitalCommandStation != null)
                    centerPointForDelegate = OrbitalCommandStation.LocationCenter;
                TextLine line = new TextLine("", message, FontType.ChatText, ColorMath.LightRed);
                line.ClickDelegate = delegate()
                {
                    Game.Instance.GoToPlanet(PlanetNumber, centerPointForDelegate.X, centerPointForDelegate.Y);
                };
                ZenmevelGUIManager.Instance.AddLocalMessage(line);
            }
        }
    }

    static void HitShipListWithTachyon(List<ForegroundObject> enemyUnits, int TachyonSeconds)
    {
        ForegroundObject unit;
        for (int i = 0; i < enemyUnits.Count; i++)
        {
            unit = enemyUnits[i];
            // Only cloaked or cloak-boosted units are affected, and units that are always cloaked
            // are excluded. The decloak time stacks the same way EMP paralysis does.
            if( ( unit.UnitData.Immutable.HasCloaking || unit.IsCloakingBoosted ) && !unit.UnitData.Immutable.IsAbsolutelyPositivelyAlwaysCloaked )
                unit.CloakingNoneSeconds += TachyonSeconds;
        }
    }


    /// <summary>
    /// A duration of -1 is stored as is, meaning permanent; any other duration becomes an absolute
    /// second. For example, at second 1000 a 60-second debuff stores 1060. A new call replaces the
    /// old value, so a shorter reapply shortens the debuff.
    /// </summary>
    public void ApplyHackingDebuff(HackerType HackerType, int SecondsDuration)
    {
        int expiration;
        if (SecondsDuration == -1)
            expiration = SecondsDuration;
        else
            expiration = Game.Instance.GameSecond + SecondsDuration;

        HackingExpirationGameSecondsByType[HackerType] = expiration;
    }

    public bool GetIsHackingDebuffActive(HackerType HackerType)
    {
        // The stored -1 is checked here before the subtraction, because
        // GetSecondsLeftOnHackingDebuff also returns -1 for other cases.
        int expiration = HackingExpirationGameSecondsByType[HackerType];
        if (expiration == -1)
            return true;//it's forever!

        // Continuing the example, at second 1030 there are 30 seconds left, so the debuff is
        // active; at second 1060 there are 0 left, so it is not.
        return GetSecondsLeftOnHackingDebuff(HackerType) > 0;
    }

    /// <summary>
    /// Returns -1 for a type that was never applied and for a permanent debuff. Past expiry the
    /// result is negative: a debuff ending at 1060 gives -1 at second 1061 and -10 at second 1070.
    /// </summary>
    public int GetSecondsLeftOnHackingDebuff(HackerType HackerType)
    {
        if (!HackingExpirationGameSecondsByType.GetHasKey(HackerType))
            return -1;

        int expiration = HackingExpirationGameSecondsByType[HackerType];
        if (expiration == -1)
            return -1;//it's forever!

        return expiration - Game.Instance.GameSecond;
    }

    #region HackerCache
    readonly ZenmevelSparseLookup<int, ZenmevelPoint> tempComputed_GetNonCommandStationWaitPoint = ZenmevelSparseLookup<int, ZenmevelPoint>.Create();
    #endregion
}
