/*
 * Tracks whether the game window and process have focus, holds game-wide static settings and
 * shared rendering state, and scatters energy capsules, junk and rock fields and starfield styles
 * across a new map's planets using the map seed. It also plays one-shot sounds through a pool of
 * AudioSources, throttling each file separately. It caches images per texture wrap mode and queues
 * them for loading. It also routes commands and general tasks to the main thread. PopulateJunk
 * runs its planet passes in a fixed order and may call itself once more. InitializeSound fills the
 * InstantSounds cache, and both PlaySound and IsSoundPotentiallyPlaying read from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Threading;

public partial class Game
{
    /// <summary>
    /// Set to true the first time the Windows focus query fails, either from a missing native
    /// library or from an error in Process.GetCurrentProcess. After that, GetProcessHasFocus
    /// reports focus for the rest of the run without trying again.
    /// </summary>
    private static bool HasEverGottenDLLNotFoundExceptionOn_GetProcessIDThatHasFocusInternal = false;
    /// <summary>
    /// Checks run in order. Windowed mode (when ReturnFalseIfWindowed is set) returns false, and so
    /// does the disable-pause setting (when ConsiderAutoPauseDisablingToggle is set). Next, a
    /// process without focus returns true. If settings are not loaded yet, or the process does have
    /// focus, the answer is the inverse of ApplicationHasFocus. Example: fullscreen, auto-pause
    /// enabled and another process focused gives true.
    /// </summary>
    public static bool GetApplicationShouldActAsIfItDoesNotHaveFocus(bool ConsiderAutoPauseDisablingToggle, bool ReturnFalseIfWindowed)
    {
        if (Game.Instance != null && Game.Instance.GameSettings != null)
        {
            if (ReturnFalseIfWindowed && !Game.Instance.GameSettings.IsFullscreen)
                return false;

            if (ConsiderAutoPauseDisablingToggle && Game.Instance.GameSettings.DisablePauseOnLostFocus)
                return false;

            if (!GetProcessHasFocus())
                return true;
        }

        return !ApplicationHasFocus;
    }
    /// <summary>
    /// Reports focus as true whenever the answer cannot be found: during GameStart, on any
    /// non-Windows platform, after the flag above is set, or when an exception escapes. On Windows
    /// it compares the id returned by GetProcessIDThatHasFocusInternal with this process's id.
    /// </summary>
    public static bool GetProcessHasFocus()
    {
        //when not in main game mode, always say we have focus
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return true;

        try
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    // Once the flag is set the native call is skipped entirely, so a missing DLL
                    // costs one caught exception per run rather than one per query.
                    if (HasEverGottenDLLNotFoundExceptionOn_GetProcessIDThatHasFocusInternal)
                        return true;

                    uint id;
                    try
                    {
                        id = GetProcessIDThatHasFocusInternal();
                    }
                    catch (System.DllNotFoundException)
                    {
                        HasEverGottenDLLNotFoundExceptionOn_GetProcessIDThatHasFocusInternal = true;
                        return true;
                    }

                    try
                    {
                        return id == System.Diagnostics.Process.GetCurrentProcess().Id;
                    }
                    catch (Exception exc)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("Well that is very odd to get an error on Process.GetCurrentProcess.  Error was caught, but just FYI:" + exc);
                        HasEverGottenDLLNotFoundExceptionOn_GetProcessIDThatHasFocusInternal = true; //we won't be able to proceed in this case either, so just give up forever
                        return true;
                    }
                default:
                    return true;
            }
        }
        catch (Exception exc)
        {
            ZenmevelDebugging.ZenmevelDebugLog("Error was caught, but just FYI:" + exc);
            return true; //if we can't figure it out, just say we have focus
        }
    }
    #region Global settings
    public static bool IS_STEAM_VERSION = false;

    public static ShipType TestAIType = ShipType.None;
    public static bool IsTrialMode = false;
    public static bool IsExpansionTrial = false;
    public static bool IsUILess = false;
    /// <summary>
    /// Both arrays have seven slots. IsTrialModeLocal scans the statuses only from index 1 upward,
    /// so slot 0 never makes the game count as a trial.
    /// </summary>
    public static ExpansionsStatus[] ExpansionStatusesInternal = new ExpansionsStatus[7];
    public static GameImage[] ExpansionLogos = new GameImage[7];
    public static string VendorCode = "";
    public static string[] VendorLines = null;
    public static string VendorURL = "http://www.vendor.example/store.php";
    /// <summary>
    /// True when the base game is in trial mode or when any expansion slot from index 1 upward is
    /// TrialOnly. A null status array counts as no expansion on trial.
    /// </summary>
    public bool IsTrialModeLocal
    {
        get
        {
            if (IsTrialModeBaseGame)
                return true;

            //expansions can be playable as demos
            if (ExpansionStatusesInternal != null)
            {
                for (int index = 1; index < ExpansionStatusesInternal.Length; index++)
                {
                    if (ExpansionStatusesInternal[index] == ExpansionsStatus.TrialOnly)
                        return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Widens IsTrialModeLocal to the whole session: any player flagged IsTrialPlayer makes the
    /// game count as a trial. A null player list is treated as having no players.
    /// </summary>
    public bool IsTrialModeEffective
    {
        get
        {
            if (IsTrialModeLocal)
                return true;

            //test if anyone else is playing in a trial, be it playing with a friend but they didn't buy
            //or anything else
            if (players != null)
            {
                foreach (Player player in players)
                {
                    if (player.IsTrialPlayer)
                        return true;
                }
            }

            return false;
        }
    }

    public static bool IsFirstOnGUICallOfGUIFrame = false;
    public static bool IsLastOnGUICallBeforeActualRepaint = false;

    public static GameSmallButton zoom0 = null;
    public static GameSmallButton zoom1 = null;
    public static GameSmallButton zoom2 = null;
    public static GameSmallButton zoom3 = null;
    public static GameSmallButton priority0 = null;
    public static GameSmallButton priority1 = null;
    public static GameSmallButton priority2 = null;
    public static GameSmallButton priority3 = null;
    public static GameSmallButton priority4 = null;
    public static GameSmallButton priority5 = null;
    public static GameSmallButton priority6 = null;
    public static GameSmallButton priority7 = null;
    public static GameSmallButton priority8 = null;
    public static GameSmallButton priority9 = null;
    public static GameSmallButton notes = null;
    public static GameSmallButton combat = null;
    public static GameSmallButton flare = null;
    public static GameSmallButton flareGalaxy = null;
    public static GameSmallButton message = null;
    public static GameSmallButton messageGalaxy = null;
    public static GameSmallButton dispGalaxy = null;
    public static GameSmallButton filterGalaxy = null;
    private static int drawCycleNonSim = 0;

    #endregion Global settings

    #region Rendering state

    public static GameImage imgMainMenu = null; //isn't used anymore, but keep it in case mods are trying to reference it
    public static float MainMenuImageAlpha = 0f; //isn't used anymore, but keep it in case mods are trying to reference it
    public static GameImage knowledgeImageSmall = null; //used in multiple places, always kept in memory
    public static GameImage hackingImageSmall = null; //used in multiple places, always kept in memory
    public static GameImage metalImageSmall = null; //used in multiple places, always kept in memory
    public static GameImage aiLevelImageSmall = null; //used in multiple places, always kept in memory
    static GameImage[] energyImages = null;
    public static int currentEnergyImage = 0;
    static Counter energyImageCounter = new Counter(3.0f, 0, 3, false, true);
    public static GameImage gameLogo = null;
    public static GameImage zenmevelLogo = null;
    public static GameImage vendorLogo = null;
    public static GameImage aiwSequel = null;
    public static GameImage aiwSequeInGameHeader = null;

    public static ColorCycle attritionColors = new ColorCycle(ColorMath.Firebrick, ColorMath.DarkOrange);

    //continuously looping animations
    static GameImage[] gatherPointImages = null;
    static int currentGatherPointImage = 0;
    static Counter gatherPointCounter = new Counter(10.0f, 0, 4, true, true);
    
    public static MiniMap miniMap = null;
    public static ScoreDisplay scoreDisplay = null;
    public static PlanetarySummary planetarySummary = null;
    #endregion

    #region Spawning time rate throttling

    public static int MAX_RELATIVE_TIME = 250; //normal mode max
    #endregion Spawning time rate throttling

    
    #region Commands
    /// <summary>
    /// Reusable static lists and rotating indexes named for path and planet-set queries. Being
    /// static, they are shared by every Game instance and every call rather than allocated per
    /// call.
    /// </summary>
    private static readonly List<List<Planet>> WorkingSet_GetPathToNearestFriendlyPlanetSimOnly = new List<List<Planet>>();
    private static int nextRawIndex_GetPathToNearestFriendlyPlanetSimOnly = 0;
    private static readonly List<List<Planet>> WorkingSet_GetPathToNearestUnexploredPlanetSimOnly = new List<List<Planet>>();
    private static int nextRawIndex_GetPathToNearestUnexploredPlanetSimOnly = 0;
    private static readonly List<List<Planet>> WorkingSet_GetPathToNearestPlanetInList = new List<List<Planet>>();
    private static int nextRawIndex_GetPathToNearestPlanetInListSim = 0;
    private static readonly List<Planet> Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket = new List<Planet>();
    private static readonly List<Planet> WorkingSet_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket = new List<Planet>();
    private static readonly List<Planet> WorkingSet_GetFriendlyPlanetsConnectedToThisByFriendlyPlanets = new List<Planet>();
    private static readonly List<Planet> WorkingDiscardedSet_GetFriendlyPlanetsConnectedToThisByFriendlyPlanets = new List<Planet>();
    private static readonly List<Planet> WorkingFilteredSet_GetFriendlyPlanetsConnectedToThisByFriendlyPlanets = new List<Planet>();
    #endregion Commands

    private static int RedundantCommandCount = 0;
    private static int CommandSentCount = 0;
    private static int AICommandSentCount = 0;

    /// <summary>
    /// Each instance holds three fixed ints and allocates an int array of MIN_WIDTH entries filled
    /// with 0 up to MIN_WIDTH-1. Constructing one therefore always makes a fresh heap allocation of
    /// that size.
    /// </summary>
    private class GCClass
    {
        public int Int1, Int2, Int3;
        public int[] tmp;
        public GCClass()
        {
            this.Int1 = 1;
            this.Int2 = 2;
            this.Int3 = 3;
            this.tmp = new int[MIN_WIDTH];
            for (int i = 0; i < tmp.Length; i++)
                this.tmp[i] = i;
        }
    }

    #region Profiling
    public static readonly ZenmevelProfilingStopwatchSet_MainThread ProfilingStopwatchSet = ZenmevelProfilingStopwatchSet_MainThread.Create();
    public static readonly ProfilingLevel DoProfilingLevel = ProfilingLevel.None;
    public static readonly string ProfilingPlanetName = "";
    #endregion Profiling

    #region Logging
    public static bool DESYNC_LOG = false;
    public static bool COMMAND_LOG = false;
    #endregion Logging
    
    #region Populate junk

    private static readonly List<OptionalShipCategoryData> tempOptionalShipCategoryDatas = new List<OptionalShipCategoryData>();
    /// <summary>
    /// Places energy capsules on every non-obstacle, non-offroad planet. When PopulateMinor is set
    /// it also scatters decorative junk or rock pieces around each capsule and, on call 1, assigns
    /// starfield styles. Every generator is freshly seeded from MapRandomSeed on each call, so
    /// draws repeat for the same seed and call number. Call 1 also spawns wormholes. Call 2 is
    /// reached only by the recursion at the end and adds extra capsules scaled by player count.
    /// </summary>
    public void PopulateJunk(bool PopulateMinor, int CallNumber)
    {
        const bool UseRandomGroups = true;
        int numPlayers = Options.OriginalStartingHumanPlayers;
        // Three generators share the seed but keep separate streams. RandomObj drives counts and
        // capsule positions, RandForAsteroids drives the decorative scatter and starfield shuffle,
        // and RandForCap drives the player-scaled extras. Because decoration draws use their own
        // stream, turning PopulateMinor on or off does not move any capsule.
        MersenneTwister RandomObj = new MersenneTwister(MapRandomSeed);
        MersenneTwister RandForAsteroids = new MersenneTwister(MapRandomSeed);
        MersenneTwister RandForCap = new MersenneTwister(MapRandomSeed);
        int numObjs;
        int numAsteroids;
        int spread;
        int asteroidType;
        ZenmevelPoint RandPoint;
        ZenmevelPoint AsteroidPoint;
        OtherObject newObj;
        FInt rotationRadians = Mat.Zero;
        int planetsActuallyPopulated = planets.Count;
        bool retryPointGeneration = false;
        int retryPointGenerationCounter = 0;
        bool isHomePlanet;
        // Collects the objects placed on the current planet. Pass one hands it to
        // SpawnNecessaryWormholes, and pass two uses it to keep new capsules apart from existing
        // ones.
        List<OtherObject> ObjsOnThisPlanetInclWorms = new List<OtherObject>();


        foreach (Planet planet in planets)
        {
            if (planet.IsObstacle)
                continue;

            ObjsOnThisPlanetInclWorms.Clear();
            
            if(!planet.IsOffroad)
            {
                isHomePlanet = planet.WasOriginallyHomePlanet;
                // Planets with stored deposit points get exactly one capsule per stored point on
                // call 1 and none on later calls. The random counts below apply only to planets
                // without stored points.
                if (planet.OnLoadOnly_MetalDepositPoints != null)
                {
                    if (CallNumber > 1)
                        numObjs = 0;
                    else
                        numObjs = planet.OnLoadOnly_MetalDepositPoints.Count;
                }
                else if (CallNumber > 1)
                {
                    // On call 2 every eligible planet, home or not, draws its count only from
                    // RandForCap, between 0 and the starting human player count.
                    numObjs = RandForCap.NextNewOrOld(0, numPlayers, UseRandomGroups);
                }
                else
                {
                    // First-call counts: home planets draw between 4 and 10 capsules. Other
                    // planets draw between 0 and 5, plus a player-scaled extra when more than one
                    // human started, which weights the chance by player count.
                    if (isHomePlanet)
                    {
                        numObjs = RandomObj.NextNewOrOld(4, 10, UseRandomGroups);
                    }
                    else
                    {
                        numObjs = RandomObj.NextNewOrOld(0, 5, UseRandomGroups);
                        if (numPlayers > 1)
                            numObjs += RandForCap.NextNewOrOld(0, numPlayers, UseRandomGroups);
                    }
                }
                for (int i = 0; i < numObjs; i++)
                {
                    // Each capsule gets its own field size, with spread scaling by the asteroid
                    // count. For example, 100 asteroids with a multiplier of 10 give a scatter
                    // radius of 1000 around the field centre.
                    numAsteroids = RandomObj.NextNewOrOld(20, 150, UseRandomGroups);
                    spread = numAsteroids * RandomObj.NextNewOrOld(5, 20, UseRandomGroups);

                    if (planet.OnLoadOnly_MetalDepositPoints != null && planet.OnLoadOnly_MetalDepositPoints.Count > i)
                    {
                        // Stored points are used as they are for both the field centre and the
                        // capsule, without the 16-unit offset applied to random ones.
                        RandPoint = planet.OnLoadOnly_MetalDepositPoints[i];
                        AsteroidPoint = RandPoint;
                    }
                    else
                    {
                        // The field centre is drawn in a ring between 6000 and 45000 from the
                        // planet origin. The capsule lands within spread of that centre, then
                        // shifts by 16 on each axis.
                        RandPoint = Mat.GetRandomPointFromCircleCenter(RandomObj, ZenmevelPoint.Create(0, 0), 6000, 45000, UseRandomGroups);
                        AsteroidPoint = Mat.GetRandomPointFromCircleCenter(RandomObj, RandPoint, 0, spread, UseRandomGroups);
                        AsteroidPoint.X -= 16;
                        AsteroidPoint.Y -= 16;
                    }

                    // Only the capsule joins the per-planet list, so the list passed to
                    // SpawnNecessaryWormholes holds capsules but not the junk pieces placed below.
                    newObj = DatabaseContent.GetNewReusableObject(AsteroidPoint.X, AsteroidPoint.Y, planet, ForegroundObjectType.EnergyCapsule);
                    ObjsOnThisPlanetInclWorms.Add(newObj);
                    if (PopulateMinor)
                    {
                        for (int b = 0; b < numAsteroids; b++)
                        {
                            asteroidType = RandForAsteroids.NextNewOrOld(1, 39, UseRandomGroups);
                            AsteroidPoint = Mat.GetRandomPointFromCircleCenter(RandForAsteroids, RandPoint, 0, spread, UseRandomGroups);
                            rotationRadians = Mat.DegreesToRadiansF(RandForAsteroids.NextNewOrOld(0, 360, UseRandomGroups));
                            // The junk type is chosen by enum name, "Junk" followed by the drawn
                            // number. Every number this range can produce must therefore exist as
                            // a ForegroundObjectType member, or Enum.Parse throws.
                            newObj = DatabaseContent.GetNewReusableObject(AsteroidPoint.X, AsteroidPoint.Y, planet, (ForegroundObjectType)Enum.Parse(typeof(ForegroundObjectType), "Junk" + asteroidType));
                            newObj.RotationRadians = rotationRadians;
                        }
                    }
                }
            }

            //only call it on the first call, which sets up the wormholes
            //on all planets
            if(CallNumber <= 1)
            {
                // Offroad planets also reach this step, since only the capsule block above is
                // skipped for them.
                planet.SpawnNecessaryWormholes(UseRandomGroups, RandomObj, ObjsOnThisPlanetInclWorms, true);
            }
            planetsActuallyPopulated--;
        }


        // The second pass tops up ordinary planets that have no stored deposit points, spacing new
        // capsules away from the wormholes and capsules already there. Planets with stored points
        // keep exactly what the first pass gave them.
        foreach (Planet planet in planets)
        {
            if (planet.IsObstacle || planet.IsOffroad)
                continue;

            if (planet.OnLoadOnly_MetalDepositPoints != null)
                continue;

            isHomePlanet = planet.WasOriginallyHomePlanet;
            ObjsOnThisPlanetInclWorms.Clear();
            // The list is rebuilt from the planet's own wormhole and capsule collections, so
            // spacing also respects objects placed earlier in this call or by an earlier call.
            foreach (OtherObject obj in planet.FgWormholes)
                ObjsOnThisPlanetInclWorms.Add(obj);
            foreach (OtherObject obj in planet.FgEnergyCapsules)
                ObjsOnThisPlanetInclWorms.Add(obj);

            if (CallNumber > 1)
            {
                numObjs = RandForCap.NextNewOrOld(0, numPlayers, UseRandomGroups);
            }
            else if(isHomePlanet)
            {
                // Home planets are topped up toward about 12 capsules. For example, with 7 already
                // placed the draw is NextNewOrOld(5, 7). The floor of 2 means a planet that
                // already has 11 still gains at least 2.
                numObjs = 12 - planet.FgEnergyCapsules.Count;
                numObjs = RandomObj.NextNewOrOld(numObjs, numObjs + 2, UseRandomGroups);
                if (numObjs < 2) numObjs = 2;
            }
            else
            {
                numObjs = RandomObj.NextNewOrOld(0, 5, UseRandomGroups); //random per star

                //add in the group component - this keeps the chance weighted by how many players
                if (numPlayers > 1)
                    numObjs += RandForCap.NextNewOrOld(0, numPlayers, UseRandomGroups);
            }

            for (int i = 0; i < numObjs; i++)
            {
                retryPointGeneration = true;
                RandPoint = ZenmevelPoint.Create(0, 0);

                retryPointGenerationCounter = 0;
                // Rejection sampling in a ring from 25000 to 50000: a point closer than the
                // current limit to any listed object is redrawn. The limit loosens as failures
                // build up: 6000 for the first three tries, 3000 for the next two, 1200 through
                // the tenth, then 600. The loop keeps drawing until a point passes.
                while (retryPointGeneration)
                {
                    RandPoint = Mat.GetRandomPointFromCircleCenter(RandomObj, ZenmevelPoint.Create(0, 0), 25000, 50000, UseRandomGroups);
                    retryPointGeneration = false;
                    foreach (OtherObject otherObj in ObjsOnThisPlanetInclWorms)
                    {
                        int MaximumAllowedClosenessFromAny;
                        if (retryPointGenerationCounter < 3)
                            MaximumAllowedClosenessFromAny = 6000;
                        else if (retryPointGenerationCounter < 5)
                            MaximumAllowedClosenessFromAny = 3000;
                        else if (retryPointGenerationCounter < 10)
                            MaximumAllowedClosenessFromAny = 1200;
                        else 
                            MaximumAllowedClosenessFromAny = 600;

                        if (Mat.ApproxDistanceBetweenPointsFast(otherObj.LocationCenter, RandPoint, -1) < MaximumAllowedClosenessFromAny)
                        {
                            retryPointGeneration = true;
                            break;
                        }
                    }
                    if (retryPointGeneration)
                        retryPointGenerationCounter++;
                }

                // Pass-two fields are smaller: 20 to 50 pieces with a multiplier of 3 to 6, so 40
                // pieces times 5 give a spread of 200. The capsule is offset by 8 rather than 16.
                numAsteroids = RandomObj.NextNewOrOld(20, 50, UseRandomGroups);
                spread = numAsteroids * RandomObj.NextNewOrOld(3, 6, UseRandomGroups);

                AsteroidPoint = RandPoint;
                AsteroidPoint.X -= 8;
                AsteroidPoint.Y -= 8;
                newObj = DatabaseContent.GetNewReusableObject(AsteroidPoint.X, AsteroidPoint.Y, planet, ForegroundObjectType.EnergyCapsule);
                // Added so that later capsules on this planet keep their distance from this one as
                // well.
                ObjsOnThisPlanetInclWorms.Add(newObj);

                if (PopulateMinor)
                {
                    for (int b = 0; b < numAsteroids; b++)
                    {
                        // Rock pieces follow the same naming rule as junk: "Rock" plus the drawn
                        // number must parse as a ForegroundObjectType member.
                        asteroidType = RandForAsteroids.NextNewOrOld(1, 13, UseRandomGroups);
                        AsteroidPoint = Mat.GetRandomPointFromCircleCenter(RandForAsteroids, RandPoint, 0, spread, UseRandomGroups);
                        rotationRadians = Mat.DegreesToRadiansF(RandForAsteroids.NextNewOrOld(0, 360, UseRandomGroups));
                        newObj = DatabaseContent.GetNewReusableObject(AsteroidPoint.X, AsteroidPoint.Y, planet, (ForegroundObjectType)Enum.Parse(typeof(ForegroundObjectType), "Rock" + asteroidType));
                        newObj.RotationRadians = rotationRadians;
                    }
                }
            }
        }

        // Starfield styles are assigned only on the first call with PopulateMinor set. The
        // recursion for the extra population round also sits inside this block, so without
        // PopulateMinor no second call happens.
        if(PopulateMinor && CallNumber == 1)
        {
            List<Planet> shuffledPlanets = new List<Planet>();
            foreach (Planet planet in this.planets)
            {
                if (planet.IsObstacle)
                    continue;
                shuffledPlanets.Add(planet);
            }
            // Four successive shuffles using the decoration stream. They consume RandForAsteroids
            // draws, so the resulting order is fixed by the seed.
            Configuration.Randomize(shuffledPlanets, RandForAsteroids);
            Configuration.Randomize(shuffledPlanets, RandForAsteroids);
            Configuration.Randomize(shuffledPlanets, RandForAsteroids);
            Configuration.Randomize(shuffledPlanets, RandForAsteroids);

            // Styles are handed out consecutively from a random start, wrapping back to 1 after
            // MAX_STARFIELD_INDEX. For example, with a maximum of 8 and a start of 7 the shuffled
            // planets get 7, 8, 1, 2 and so on. Styles repeat only after every style has been used
            // once.
            int currentStarfieldStyle = RandForAsteroids.NextNewOrOld(1, Starfield.MAX_STARFIELD_INDEX, UseRandomGroups);
            foreach (Planet planet in shuffledPlanets)
            {
                planet.StarfieldStyle = currentStarfieldStyle;
                currentStarfieldStyle++;
                if (currentStarfieldStyle > Starfield.MAX_STARFIELD_INDEX)
                    currentStarfieldStyle = 1;
            }

            Starfield.PopulateGalaxyFlavorImages();


            // Inside this block CallNumber is 1. With three or more starting humans, a second call
            // with CallNumber 2 runs, and that call cannot recurse again because it fails the
            // CallNumber == 1 test.
            if(CallNumber < 2)
            {
                if(numPlayers >= 3)
                    PopulateJunk(PopulateMinor, CallNumber + 1); //call again to reach population quota
            }
        }
        

    }
    #endregion Populate junk

    #region Sound

    /// <summary>
    /// Picks the repeat throttle from the sound type: 200 ms for interface sounds, 500 ms for
    /// explosions and 700 ms otherwise. It plays at full contextual volume and allows overlap with
    /// a copy that is still playing.
    /// </summary>
    public bool PlaySound(string Filename, SoundType Type)
    {
        int maxMsPerSound = 700;
        switch (Type)
        {
            case SoundType.Interface:
                maxMsPerSound = 200;
                break;
            case SoundType.Explosion:
                maxMsPerSound = 500;
                break;
        }
        return PlaySound(Filename, Type, true, maxMsPerSound, 1.0f);
    }
    /// <summary>
    /// Uses the same throttle choice as the two-argument overload, plus a caller-supplied volume
    /// multiplier that GetVolume applies only when it is below 1.
    /// </summary>
    public bool PlaySound(string Filename, SoundType Type, float ContextualVolumeMultiplier)
    {
        int maxMsPerSound = 700;
        switch (Type)
        {
            case SoundType.Interface:
                maxMsPerSound = 200;
                break;
            case SoundType.Explosion:
                maxMsPerSound = 500;
                break;
        }
        return PlaySound(Filename, Type, true, maxMsPerSound, ContextualVolumeMultiplier);
    }
    /// <summary>
    /// Returns false only when throttling suppressed the sound; an empty name, disabled sound or a
    /// missing clip all return true without playing. The last-played time is stamped only when a
    /// free AudioSource is found. A call that finds the pool full therefore neither plays nor
    /// delays the next attempt, yet still returns true.
    /// </summary>
    public bool PlaySound(string Filename, SoundType Type, bool PlayEvenIfMightAlreadyBePlaying, int MaxMsPerSound, float ContextualVolumeMultiplier)
    {
        if (Filename == "" || this.GameSettings.DisableSound)
            return true;
        // Must run before the dictionary read below. It guarantees an entry exists for the
        // filename, possibly null, so the indexer cannot throw for a missing key.
        InitializeSound(Filename); //makes sure the AudioClip is there

        RefPair<AudioClip, DateTime> soundRefPair = InstantSounds[Filename];
        if (soundRefPair == null || soundRefPair.LeftItem == null)
            return true;

        // Example: an interface click replayed 150 ms after its last start is under the 200 ms
        // limit and is dropped.
        if (DateTime.Now.Subtract(soundRefPair.RightItem).TotalMilliseconds < MaxMsPerSound)
            return false; //don't play the sound too often, to avoid clutter

        if (!PlayEvenIfMightAlreadyBePlaying)
        {
            // In exclusive mode the clip's own length sets the gap, so a 2.5-second clip cannot
            // restart until 2.5 seconds after its last start.
            if (DateTime.Now.Subtract(soundRefPair.RightItem).TotalSeconds < soundRefPair.LeftItem.length)
                return false; //only let the sound play once at a time, to avoid clutter
        }

        GameObject soundObj = GetFirstAvailableSoundObject();
        if (soundObj != null)
        {
            soundRefPair.RightItem = DateTime.Now;
            soundObj.GetComponent<AudioSource>().volume = GetVolume(Type, Filename, ContextualVolumeMultiplier);
            soundObj.GetComponent<AudioSource>().clip = soundRefPair.LeftItem;
            soundObj.GetComponent<AudioSource>().Play();
        }
        return true;
    }
    /// <summary>
    /// Looks the clip up under InstantSounds/ and then InstantSounds/AI/, caching the result per
    /// filename. A missing clip is cached as null, so the lookup and the warning message happen
    /// only once per name. Found clips are stamped one minute in the past, so the first play clears
    /// both throttles unless the clip is longer than a minute.
    /// </summary>
    public void InitializeSound(string Filename)
    {
        if (!InstantSounds.ContainsKey(Filename))
        {
            AudioClip clip = (AudioClip)Resources.Load("InstantSounds/" + Filename);
            if (clip == null)
                clip = (AudioClip)Resources.Load("InstantSounds/AI/" + Filename);
            if (clip == null)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( Language.Current.GetValue( "CouldNotFindSound" ) + " '" + Filename + "'", Verbosity.Silent);
                ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotFindSound" ) + " '" + Filename + "'", ColorMath.LightRed);
                InstantSounds[Filename] = null;
            }
            else
                InstantSounds[Filename] = RefPair<AudioClip, DateTime>.Create(clip, DateTime.Now.AddMinutes(-1.0f));
        }
    }
    /// <summary>
    /// Only reads the cache, so a filename never initialized, or one with no clip, counts as not
    /// playing. Otherwise it counts as playing for 400 ms after its last start, or for the clip's
    /// full length if that is longer.
    /// </summary>
    public bool IsSoundPotentiallyPlaying(string Filename)
    {
        //play only if this sound hasn't already played within a certain margin of time
        if (!InstantSounds.ContainsKey(Filename))
            return false;

        RefPair<AudioClip, DateTime> soundRefPair = InstantSounds[Filename];
        if (soundRefPair == null || soundRefPair.LeftItem == null)
            return false;

        if (DateTime.Now.Subtract(soundRefPair.RightItem).TotalMilliseconds < 400)
            return true;

        if (DateTime.Now.Subtract(soundRefPair.RightItem).TotalSeconds < soundRefPair.LeftItem.length)
            return true; //only let the sound play once at a time, to avoid clutter

        return false;
    }
    /// <summary>
    /// Returns without playing when sound is off or while IsExportingUnitRelativeChart is set.
    /// Otherwise it applies the IsSoundPotentiallyPlaying window before handing off to the
    /// throttled PlaySound.
    /// </summary>
    public void PlaySoundIfNotPlaying(string Filename, SoundType Type)
    {
        if (Filename == "" || this.GameSettings.DisableSound || this.IsExportingUnitRelativeChart)
            return;

        if (IsSoundPotentiallyPlaying(Filename))
            return;

        PlaySound(Filename, Type);
    }

    /// <summary>
    /// Scans soundObjs in order and returns the first object whose AudioSource exists and is idle.
    /// It returns null when every source is busy or missing, in which case PlaySound plays nothing.
    /// </summary>
    public static GameObject GetFirstAvailableSoundObject()
    {
        GameObject soundObj;
        for (int index = 0; index < Instance.soundObjs.Length; index++)
        {
            soundObj = Instance.soundObjs[index];
            if (soundObj == null || soundObj.GetComponent<AudioSource>() == null || soundObj.GetComponent<AudioSource>().isPlaying)
                continue;
            return soundObj;
        }
        return null;
    }
    /// <summary>
    /// Reads the per-type effective volume, clamps it to 1 and scales it by 0.8. The contextual
    /// multiplier is applied only below 1, so it can soften a sound but never boost it. Example: a
    /// setting of 1.3 becomes 1.0, then 0.8, and a multiplier of 0.5 gives 0.4. Any sound type not
    /// listed throws.
    /// </summary>
    public static float GetVolume(SoundType Type, string Filename, float ContextualMultiplier)
    {
        float volume;
        switch (Type)
        {
            case SoundType.Alerts:
                volume = Instance.GameSettings.EffectiveAlertsVolume;
                break;
            case SoundType.Explosion:
                volume = Instance.GameSettings.EffectiveExplosionVolume;
                break;
            case SoundType.Interface:
                volume = Instance.GameSettings.EffectiveInterfaceVolume;
                break;
            case SoundType.ShipSounds:
                volume = Instance.GameSettings.EffectiveShipSoundsVolume;
                break;
            case SoundType.Voice:
                volume = Instance.GameSettings.EffectiveVoiceVolume;
                break;
            case SoundType.Weapon:
                volume = Instance.GameSettings.EffectiveWeaponVolume;
                break;
            default:
                throw new Exception("Unknown sound type!");
        }
        if (volume > 1f)
            volume = 1f;
        volume = volume * 0.8f; //need to make it quieter than it would normally be, otherwise when multiple squads attack
        //the sound volume bleeds out and becomes really loud
        if (ContextualMultiplier < 1.0f)
            volume = volume * ContextualMultiplier;
        if (volume > 1f)
            volume = 1f;
        return volume;
    }
    #endregion Sound

    /// <summary>
    /// Returns the one shared spriteObjectList for any image with a ready texture and a positive
    /// sprite size. A zero or negative size gets one repair attempt before the method gives up with
    /// null.
    /// </summary>
    public SpriteObjectList GetSpriteListForImage(IGameImage Img)
    {
        if (Img == null || !Img.IsTextureReady)
            return null;

        if (Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0)
        {
            Img.TryToRepairMissingTexture();
            if (Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0)
                return null;
        }
        return spriteObjectList;
    }
    /// <summary>
    /// UseDrawMeshNow selects the list's single direct sprite object instead of taking the next one
    /// from the list. A null list, meaning the image is not drawable, gives null; the basic and
    /// extended variants below follow the same rule.
    /// </summary>
    public SpriteObjectNone GetSpriteNoneForImage(IGameImage Img, bool UseDrawMeshNow)
    {
        SpriteObjectList list = GetSpriteListForImage(Img);
        if (list == null)
            return null;
        if (UseDrawMeshNow)
            return list.SpriteObjectNoneDirect;
        return list.GetNextSpriteObjectNone();
    }
    public SpriteObjectBasic GetSpriteBasicForImage(IGameImage Img, bool UseDrawMeshNow)
    {
        SpriteObjectList list = GetSpriteListForImage(Img);
        if (list == null)
            return null;
        if (UseDrawMeshNow)
            return list.SpriteObjectBasicDirect;
        return list.GetNextSpriteObjectBasic();
    }
    public SpriteObjectExtended GetSpriteExtendedForImage(IGameImage Img, bool UseDrawMeshNow)
    {
        SpriteObjectList list = GetSpriteListForImage(Img);
        if (list == null)
            return null;
        if (UseDrawMeshNow)
            return list.SpriteObjectExtendedDirect;
        return list.GetNextSpriteObjectExtended();
    }



	/// <summary>
	/// Normal, non-raw load at standard priority.
	/// </summary>
	public GameImage LoadImage( string TextureLookupName, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode )
    {
        return LoadImage(TextureLookupName, LoadImmediately, false, Compression, WrapMode);
    }
	public GameImage LoadImage( string TextureLookupName, bool LoadImmediately, bool IsHighPriorityLoad, CompressionType Compression, TextureWrapMode WrapMode )
	{
		return LoadImageInner( TextureLookupName, false, Compression, LoadImmediately, IsHighPriorityLoad, WrapMode );
	}
	/// <summary>
	/// Images are cached in two dictionaries keyed by lookup name: one for Clamp and one for every
	/// other wrap mode. A cache hit returns the stored image unchanged, ignoring the compression,
	/// priority and LoadImmediately arguments and queuing nothing.
	/// </summary>
	public GameImage LoadImageInner( string TextureLookupName, bool IsRaw, CompressionType Compression, bool LoadImmediately, bool IsHighPriorityLoad, TextureWrapMode WrapMode )
	{
        if (WrapMode == TextureWrapMode.Clamp)
        {
            if (GameImage.GameImagesClamp.ContainsKey(TextureLookupName))
                return GameImage.GameImagesClamp[TextureLookupName];
        }
        else
        {
            if (GameImage.GameImagesRepeat.ContainsKey(TextureLookupName))
                return GameImage.GameImagesRepeat[TextureLookupName];
        }

        GameImage newImg = new GameImage( TextureLookupName, IsRaw, Compression, WrapMode, true, LoadImmediately );
        newImg.IsHighPriorityLoad = IsHighPriorityLoad;
        // Registered before queuing, so a repeat request for the same name returns this instance
        // instead of creating another.
        if (WrapMode == TextureWrapMode.Clamp)
            GameImage.GameImagesClamp[TextureLookupName] = newImg;
        else
            GameImage.GameImagesRepeat[TextureLookupName] = newImg;
		if( LoadImmediately )
			newImg.QueueForLoading();
		return newImg;
	}
    public GameImage LoadImageRaw(string TextureLookupName, bool LoadImmediately, bool IsHighPriorityLoad, CompressionType CompressionType, TextureWrapMode WrapMode)
    {
        return LoadImageInner(TextureLookupName, true, CompressionType, LoadImmediately, IsHighPriorityLoad, WrapMode);
    }
    
    /// <summary>
    /// On a miss this overload always loads immediately with AlwaysCompressed. On a hit it returns
    /// the cached image without queuing it.
    /// </summary>
    public GameImage GetGameImage(string TextureLookupName, TextureWrapMode WrapMode)
    {
        if (WrapMode == TextureWrapMode.Clamp)
        {
            if (GameImage.GameImagesClamp.ContainsKey(TextureLookupName))
                return GameImage.GameImagesClamp[TextureLookupName];
        }
        else
        {
            if (GameImage.GameImagesRepeat.ContainsKey(TextureLookupName))
                return GameImage.GameImagesRepeat[TextureLookupName];
        }
        return LoadImage(TextureLookupName, true, CompressionType.AlwaysCompressed, WrapMode);
    }
    /// <summary>
    /// Returns the cached image, loading it first when no one has yet.
    /// </summary>
    public GameImage GetGameImage(string TextureLookupName, bool LoadImmediately, TextureWrapMode WrapMode)
    {
        if (WrapMode == TextureWrapMode.Clamp)
        {
            if (GameImage.GameImagesClamp.ContainsKey(TextureLookupName))
            {
                GameImage img = GameImage.GameImagesClamp[TextureLookupName];
                // Unlike the two-argument overload, a hit with LoadImmediately queues the cached
                // image again.
                if (LoadImmediately && img != null)
                    img.QueueForLoading();
                return img;
            }
        }
        else
        {
            if (GameImage.GameImagesRepeat.ContainsKey(TextureLookupName))
            {
                GameImage img = GameImage.GameImagesRepeat[TextureLookupName];
                if (LoadImmediately && img != null)
                    img.QueueForLoading();
                return img;
            }
        }
        return LoadImage(TextureLookupName, LoadImmediately, CompressionType.AlwaysCompressed, WrapMode);
    }


    
    
    public int RemainingItems { get { return GameImage.LoadingGameImages.Count; } }

    /// <summary>
    /// True on any thread other than MainThread. InvokeCommand and InvokeGeneral use it to choose
    /// between running now and enqueuing.
    /// </summary>
    public bool InvokeRequired
    {
        get
        {
            return MainThread != System.Threading.Thread.CurrentThread;
        }
    }

    public void ProcessProducerConsumerQueue()
    {
    }

	/// <summary>
	/// Async file handling is shut down first with any exception swallowed. That way settings are
	/// still saved and Steamworks is still shut down even if the first step fails.
	/// </summary>
	public void PreQuitHandling()
	{
		try
		{
			ZenmevelAsyncFile.ShutdownAllPermanently();
		}
		catch (System.Exception)
		{
		}
        if(Game.Instance.GameSettings != null)
		    Instance.GameSettings.SaveToDisk();
        SteamworksController.Shutdown();
	}

	/// <summary>
	/// Does nothing on the listed OS X and Windows editor and web player platforms. Everywhere else
	/// it shuts Steamworks down before calling Application.Quit.
	/// </summary>
	public void ForceClose()
	{
		switch( Application.platform )
		{
		case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXWebPlayer:
        case RuntimePlatform.WindowsWebPlayer:
        case RuntimePlatform.WindowsEditor:
			break;
		default:
            SteamworksController.Shutdown();
			Application.Quit();
			break;
		}
	}

    /// <summary>
    /// Runs the importer at most once per session unless ForceRun is set. The flag is set before
    /// launching, so a failed launch also counts as a run. On success the game closes itself right
    /// after starting the importer; if starting it throws, a localized error popup is shown
    /// instead.
    /// </summary>
    public void RunExternalImporter(bool ForceRun)
    {
        if (!ForceRun)
        {
            if (hasExternalImporterBeenRun)
                return;
        }
        hasExternalImporterBeenRun = true;
        try
        {
            System.Diagnostics.Process.Start(Configuration.CurrentDirectory + "AIWarImportSettings.exe");
            Game.Instance.ForceClose();
        }
        catch
        {
            Popup.Instance.Show(Language.Current.GetValue("ErrorStartingImporter"));
        }
    }

    /// <summary>
    /// From a worker thread the command is queued for the main thread and runs later. On the main
    /// thread it executes immediately, before this method returns.
    /// </summary>
    public void InvokeCommand(RequestAICommandsQueueItem Item)
    {
        if (InvokeRequired)
        {
            QueueToMainThread.EnqueueCommandsTask(Item);
        }
        else
        {
            Item.Execute();
        }
    }
    public void InvokeGeneral(GeneralParameterlessQueueItem Item)
    {
        if (InvokeRequired)
            QueueToMainThread.EnqueueGeneralTask(Item);
        else
            Item.Execute();
    }

    private static int ContinueInitializeGame_DatabaseUpdateStep = 0;

    public bool PlatformSupportsInGameResolutionChanges
    {
        get
        {
            return true;
        }
    }

	/// <summary>
	/// The single shared instance. Static helpers such as GetProcessHasFocus, GetVolume and
	/// GetFirstAvailableSoundObject read run status, settings and the sound pool through it.
	/// </summary>
	public static Game Instance = new Game();
	public static bool DEBUG_MODE = true;

    public static bool HasHadPThreadError = false;
    public static string StartingDirectory = "";
    /// <summary>
    /// Formatted with the current culture, so the decimal separator follows the machine's locale;
    /// under a comma-decimal culture this gives "8,024".
    /// </summary>
    public static string GameVersionString = 8.024.ToString("0.000");
    public static bool ForceImmediateLoadOfAllImages = false;
    public static bool DisableAllImages = false;
    public static bool DisableAllWWWCallsExceptImages = false;

    public static int numberOfFrames = 0;
    public static float AverageFramesPerSecond = 0f;
    public static int[] FramesPerSecond = new int[4];
    public static int lastUpdateSecond = 0;

    #region Game time real-to-virtual calculation
    static DateTime RunFrame_LastDateTime = DateTime.Now;
    static TimeSpan RunFrame_AccumulatedSubSecondRealTime = TimeSpan.Zero;

    public static Stopwatch HyperspeedStopwatch = new Stopwatch();
    public static Stopwatch SimFrameLimiterStopwatch = new Stopwatch();
    public static float TimeRemainingForNextFrame = 0;

    #endregion Game time real-to-virtual calculation

    #region Rendering

    /// <summary>
    /// Starts true. GetApplicationShouldActAsIfItDoesNotHaveFocus falls back to its inverse when
    /// the settings checks do not decide the answer.
    /// </summary>
    public static bool ApplicationHasFocus = true;
    public static bool IsThereAnyReasonToDrawAFrameRightNow = true;
    public static int NumberUpdateCallsSinceLastPostRender = 0;
    public static long NumberSkippedCallsWhileApplicationDoesNotHaveFocus = 0;
    public static int OnGUICallsSinceApplicationLastGotFocus = 0;
    #endregion Rendering
}
