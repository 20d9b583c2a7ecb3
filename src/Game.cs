/*
 * Handles per-frame display, popups, camera alignment, game-result logging, shutdown and
 * first-time startup for the game. UpdateDisplay runs once per frame. It resets per-frame render
 * state, then draws exactly one of three views: the lobby, the running game with an optional
 * minimap overlay, or the title screen with its logos and version line. It also keeps render-time
 * statistics. LoadFirstCriticalData has to run before anything that reads
 * Configuration.CurrentDirectory, because it resolves that path first. It then loads settings and
 * derives trial mode and each expansion's status from license checks and files on disk.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Zenmevel.Universal;
using System.Security.Cryptography;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;
using Ionic.Zip;

public partial class Game {

    #region update/render stuff
    /// <summary>
    /// Runs at the start of each drawn frame. The counter wraps to 0 once it passes 200000, so it
    /// stays within 0..200000. The delayed renderer and delayed text pools are reset so this
    /// frame's draw calls start from zero usage.
    /// </summary>
    public void IncrementDrawCycle() {
        Game.drawCycleNonSim++;
        if ( Game.drawCycleNonSim > 200000 ) Game.drawCycleNonSim = 0;
        DelayedRenderer.ResetUsage();
        DelayedGUIText.ResetUsage();
        this.ClearDisplay();
        this.renderer.Reset();
    }
    /// <summary>
    /// Returns before any drawing or timing when UI-less, so the render statistics are not updated
    /// in that mode. The lobby takes precedence over every other view. Any run status other than
    /// GameStart draws the game, and GameStart draws the title screen.
    /// </summary>
    public void UpdateDisplay( bool IsFullVisualUpdate ) {
        if ( Game.IsUILess ) return;

        this.IncrementDrawCycle();
        this.IsDrawingMinimap = false;

        Stopwatch watch = new Stopwatch( );
        watch.Start();

        if (LobbyOptions.Instance != null &&
            LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame) this.DrawLobby();
        else if (Game.Instance.RunStatus != RunStatus.GameStart) {
            this.DrawGame();
            // Cleared on every frame before the overlay decision, so it stays false unless
            // DrawMinimap below changes it. The overlay opens when its toggle bind is active, when
            // the map menu forces it, or when the middle mouse button is held and the bind that
            // assigns the overlay to that button is on.
            miniMap.DrewMiniMapLastFrame = false;
            //draw the minimap over the normal game window when asked for
            if (this.ActiveKeyBinds[(int)KeyBind.ToggleOverlayMap] ||
                MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen ||
                (ZenmevelMouseInput.NonGUIInstance.MiddleBeingHeldDown &&
                this.ActiveKeyBinds[(int)KeyBind.SetMiddleMouseButtonToBringUpOverlayMap]))
                this.DrawMinimap();
        }
        else {

   

            // With the new title screen turned off, the plain starfield is rendered instead of the
            // main-menu image.
            if (Instance.GameSettings.DisableNewTitleScreen) {
                Starfield.RenderStarfield(this.renderer,
                    this.BaseStarfieldStyle, true, false, false, 0, false);
            }
            else {

                // The menu image is drawn only when nothing else is pending: no loading window, no
                // multi-stage process, and the image already loaded. The alpha rises by half the
                // frame's delta time, so it grows by 1 over two seconds of game time. On any other
                // frame it drops back to 0.
                if (Instance.RunStatus.Equals(RunStatus.GameStart) && !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame && 
                    Instance.CurrentMultiStageProcess == MultiStageProcessType.None && !imgMainMenu.CheckIfNeedsToLoad()) {
                    
                    
                    MainMenuImageAlpha += Instance.GameDeltaTime * .5f;
                    
                    // Centres the 1920x1080 image on the screen. At 2560x1440 the offsets are
                    // (320, 180). On a smaller screen they go negative, which crops the image
                    // equally on both sides.
                    int x = (Instance.ActualWidth-1920)/2;
                    int y = (Instance.ActualHeight-1080)/2;
                    
                    this.renderer.DrawImage(imgMainMenu, x, y, DrawFrom.UpperLeftScreen, DrawLayer.SkyboxPlanets);
                }
                else {
                    MainMenuImageAlpha = 0;
                }
            }

            if (Instance.RunStatus == RunStatus.GameStart) {
                // Logos are stacked from the bottom-right corner. With a vendor logo on a
                // 1080-high screen, that logo sits at y=824 and the next logo 170 above it at 654.
                // Without a vendor logo, the next logo sits at 1080-170=910.
                int y = Instance.ActualHeight;
                if (vendorLogo != null) {
                    y = Instance.ActualHeight - 256;
                    this.renderer.DrawImage(vendorLogo, Game.Instance.ActualWidth - 210, y,
                        DrawFrom.UpperLeftScreen, DrawLayer.SkyboxLogos);
                }
                this.renderer.DrawImage(zenmevelLogo, Game.Instance.ActualWidth - 250, y - 170, DrawFrom.UpperLeftScreen, DrawLayer.SkyboxLogos);


                // The game logo is placed 405 pixels in from the right edge with a 5-pixel top
                // margin. Expansion logos start 130 pixels below it, indented a further 10.
                int x = Game.Instance.ActualWidth - 400 - 5;
                y = 5;

                this.renderer.DrawImage(gameLogo, x, y,
                    DrawFrom.UpperLeftScreen, DrawLayer.SkyboxLogos);
                y += 130;
                x += 10;
                
                // Starts at index 1, so entry 0 is never drawn. A logo whose texture is not loaded
                // yet is queued for loading and skipped without advancing y, so later logos move
                // up by 60 for that frame.
                for (int i = 1; i < Game.ExpansionLogos.Length; i++) {
                    GameImage logo = Game.ExpansionLogos[i];
                    if (logo == null) continue;
                    if (logo.Texture == null) {
                        logo.QueueForLoading();
                        continue;
                    }
                    this.renderer.DrawImage(logo, x, y,
                        DrawFrom.UpperLeftScreen, DrawLayer.SkyboxLogos);
                    y += 60;
                }
            }
        }

        this.DrawDebugText();

        // Each optional part of the version line is an empty string unless its condition holds.
        // The line is drawn at (2, 2) in screen units.
        if (Instance.RunStatus == RunStatus.GameStart) {
            this.renderer.DrawDelayedGUIText(Language.Start_version+" " + GameVersionString +
                                             (Instance.IsTrialModeEffective ? Language.Trial : "") +
                                             (NetworkServerWrapper.Instance.IsServerRunning ? " ("+Language.Start_server+" " + Game.Instance.GameSettings.NetworkPort + ")" : "") +
                                             (NetworkClientWrapper.Instance.IsClientRunning ? " ("+Language.Start_client+" " + Game.Instance.GameSettings.NetworkPort + ")" : "") +
                                             (Instance.IsGameHostNonSim ? " "+Language.Start_host : "") +
                                             (Instance.IsTrialModeEffective ? "\n"+Language.Start_trial : "")+
                                             (Instance.IsTrialModeEffective && IsExpansionTrial ? "\n"+Language.Start_trial_expansion : "") +
                                             (IS_STEAM_VERSION || SteamworksController.IsRunning ? "\n"+Language.Start_Steam + " (" + SteamworksController.PersonaName + ")" : "")
                                             ,2,2, ColorMath.White, FontType.LightSmall, DrawIn.ScreenUnits );
        
        }

        // The peak render time is held until ten seconds pass without a new peak. At that point it
        // is zeroed together with both turn-time maxima, so those maxima also reset on this
        // render-driven timer.
        watch.Stop();
        watch.Stop();
        this.LastRenderMS = (int)watch.ElapsedMilliseconds;
        this.TotalTurnRenderMS += this.LastRenderMS;
        if ( this.LastRenderMS > this.MaxRenderMS ) {
            this.MaxRenderMS = this.LastRenderMS;
            this.MaxRenderTime = System.DateTime.Now;
        } else if ( (System.DateTime.Now - this.MaxRenderTime).TotalSeconds > 10.0 ) {
            this.MaxRenderMS = 0;
            this.MaxTurnFullMS = 0;
            this.MaxTurnPartMS = 0;
        }

        // Runs after every draw call for the frame has been queued, so the sort covers the whole
        // frame.
        DelayedRenderer.SortToOptimize();
    }

    public void ClearDisplay() {
        Instance.MainCameraCamera.backgroundColor = Color.black;
    }

    /// <summary>
    /// The visible flag is cleared before the content changes, which replaces any popup already
    /// showing. A null or empty header falls back to the localized "GeneralNotice" text.
    /// </summary>
    public void ShowExternalPopup( string Header, string Text ) {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ) Popup.Instance.ShouldBeDrawnNextGUIFrame = false;
        if ( Header != null && Header != "" )
            Popup.Instance.ToolbarText = Header;
        else
            Popup.Instance.ToolbarText = Language.Current.GetValue( "GeneralNotice" );
        Popup.Instance.Content = Text;
        Popup.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Same steps as ShowExternalPopup: it replaces any open popup and falls back to the localized
    /// notice header.
    /// </summary>
    public void ShowInternalPopup( string Header, string Text ) {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ) Popup.Instance.ShouldBeDrawnNextGUIFrame = false;
        if ( Header != null && Header != "" )
            Popup.Instance.ToolbarText = Header;
        else
            Popup.Instance.ToolbarText = Language.Current.GetValue( "GeneralNotice" );
        Popup.Instance.Content = Text;
        Popup.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Caption and text are joined with a newline and passed as one string to Popup.Show.
    /// </summary>
    public void ShowModelessPopup( string Caption, string Text ) {
        Popup.Instance.Show( Caption+"\n"+Text );
    }

    public void ShowPopup( string Caption, string Text ) {
        Popup.Instance.Show( Caption+"\n"+Text );
    }
    #endregion

    /// <summary>
    /// Does nothing unless the screen size changed since the last call. Setting the orthographic
    /// size to half the pixel height makes one world unit equal one pixel. Placing the camera at
    /// the screen centre maps world (0,0) to the lower-left corner. For example, at 1920x1080 the
    /// size is 540 and the camera sits at (960, 540, -1).
    /// </summary>
    public void SetOrthographicPerfect() {
        if ( this.LastWidth != this.ActualWidth || this.LastHeight != this.ActualHeight ) {
            this.LastWidth = this.ActualWidth;
            this.LastHeight = this.ActualHeight;
            Instance.MainCameraCamera.orthographicSize = Instance.MainCameraCamera.pixelHeight / 2f;

            Vector3 v = new Vector3( Instance.MainCameraCamera.pixelWidth / 2f, Instance.MainCameraCamera.pixelHeight / 2f, -1f );
            Instance.MainCameraCamera.transform.position = v;

            // The music and sound objects are moved to the camera's position, so positional audio
            // plays at the listener. musicObj and soundObjs entries are null-checked, but the
            // audioObjects loop below is not.
            if ( Instance.musicObj != null)
                Instance.musicObj.transform.position = v;

            foreach (GameObject g in Instance.soundObjs) {
                if (g != null)
                    g.transform.position = v;
            }

            foreach (GameObject g in this.audioObjects)
            {
                g.transform.position = v;
            }

            // The viewport is resized only after the camera and audio have been moved for the new
            // size.
            SetViewportSize(this.ActualWidth, this.ActualHeight);
       }
    }

    #region logging game result
    /// <summary>
    /// Skips spectators, games with no turns, tutorials, and sessions without a profile. The result
    /// is written through the profile held by GameSettings, and then the whole settings object is
    /// saved to disk.
    /// </summary>
    public void LogGameResult() {
        Player localPlayer = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs );
        if (localPlayer == null) return; //spectators can't record info
        if (this.ConsecutiveTurnCount <= 0) return; //don't record 0 turn games
        if ( this.GameSettings.CurrentProfile != null && CurrentTutorial == null ) {
            //we're logging the game complete stats
            this.GameSettings.CurrentProfile.LogGameResult( new PlayerGameResult( MapRandomSeed, this.Options, this.players, localPlayer.Number, GameSecondDisplay, this.IsGameOver ) );
            
            this.GameSettings.SaveToDisk();
        }
    }
    #endregion

    #region game startup/shutdown
    /// <summary>
    /// The result is logged first, while players and turn counts still hold the finished game's
    /// values. A return to the menu resets the seed to -1, clears the tutorial, switches to
    /// GameStart and clears the game. An application exit instead shuts down the platform
    /// integration. Both paths then stop networking, the AI loop and network discovery.
    /// </summary>
    public void ShutdownGame( bool IsForApplicationExit, bool ShowWindows ) {
        this.LogGameResult();

        //and regardless of trial/non-trial nor whether it's a new game, we do the shared cleanup
        MapUntangling.StopUntanglingMap();

        if ( !IsForApplicationExit ) {
            this.MapRandomSeed = -1;
            this.CurrentTutorial = null;
            this.SetRunStatus( RunStatus.GameStart, ShowWindows );
            Instance.ClearEntireGame( true, true );
        } else {
            SteamworksController.Shutdown();
        }

        Instance.IsGameHostNonSim = false;

        NetworkServerWrapper.Instance.ShutDown( true );
        NetworkClientWrapper.Instance.ShutDown( true );

        AILoop.Instance.IsAIRunning = false;

        NetworkClientWrapper.Instance.IsDiscovering = false;
    }
    #endregion

    #region utility methods
    /// <summary>
    /// The current stack trace is appended to the message. The result goes both to the engine log
    /// and to the FailedAssertions error file.
    /// </summary>
    public static void MainThreadOnly_DebugLogParanoiaAssertFailed( string Message ) {
        string finalmessage = Message + "\n-----------------------------------Stack Trace: " + Environment.StackTrace + "\n";
        UnityEngine.Debug.Log( finalmessage );
        Configuration.WriteToErrorFile( "FailedAssertions.txt", "FailedAssertions", finalmessage );
    }
    #endregion

    #region data initialization
    /// <summary>
    /// The guard flag is set before the try block, so a failure part-way through never causes a
    /// second run. The main thread is recorded here for later thread checks.
    /// </summary>
    public void LoadFirstCriticalData() {
        if ( this.hasLoadedFirstCriticalData ) return; //don't run it more than once
        this.hasLoadedFirstCriticalData = true;
        try {
            Instance.MainThread = Thread.CurrentThread;
            Configuration.CurrentDirectory = Application.dataPath;
            // Backslashes are normalised to forward slashes and a trailing slash is guaranteed, so
            // the suffix tests below match on every platform.
            Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace( "\\", "/" );
            bool foundIt = false;
            if ( !Configuration.CurrentDirectory.EndsWith( "/" ) ) Configuration.CurrentDirectory += "/";
            switch ( Application.platform ) {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor: //in the editor it needs to use the subfolder...
                    // In the editor, the folder suffix is stripped and replaced with RuntimeData.
                    // For example, ".../Project/Assets/" becomes ".../Project/RuntimeData/". The
                    // player cases do the same with their own data-folder suffixes.
                    if ( Configuration.CurrentDirectory.EndsWith( "Assets/" ) ) {
                        Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "Assets/" ) );
                        Configuration.CurrentDirectory += "RuntimeData/";
                        foundIt = true;
                    }
                    break;
                case RuntimePlatform.WindowsPlayer:
                    if ( Configuration.CurrentDirectory.EndsWith( "AIWar_Data/" ) ) {
                        Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "AIWar_Data/" ) );
                        Configuration.CurrentDirectory += "RuntimeData/";
                        foundIt = true;
                    }
                    break;
                case RuntimePlatform.OSXPlayer:
                    if ( Configuration.CurrentDirectory.EndsWith( "AIWar.app/Contents/" ) ) {
                        Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "AIWar.app/Contents/" ) );
                        Configuration.CurrentDirectory += "RuntimeData/";
                        foundIt = true;
                    }
                    break;
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.OSXDashboardPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                    foundIt = false; //let it figure it out automatically
                    break;
            }
            // When no platform rule matched, the path is resolved against the process's current
            // working directory instead.
            if ( !foundIt ) {
                Configuration.CurrentDirectory = Path.GetFullPath( "RuntimeData/" );
                Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace( "\\", "/" );
            }
            // The first cut only removes the trailing slash, so the three cuts climb two levels.
            // For example, "/a/b/c/d/RuntimeData/" becomes "/a/b/c", and the final path is
            // "/a/b/c/RuntimeData/".
            if ( !Directory.Exists( Configuration.CurrentDirectory ) ) {
                //strip the last 3 path segments and look for the RuntimeData folder there
                for ( int i = 0; i < 3; i++ )
                    Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "/" ) );
                Configuration.CurrentDirectory += "/RuntimeData/";
            }
            // The base directory is the resolved path with "/RuntimeData" removed. Any exception
            // above is logged and startup continues with whatever path was set.
            Configuration.CurrentBaseDirectory = Configuration.CurrentDirectory.Replace( "/RuntimeData", "" );
        } catch ( Exception e ) {
            MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
        }
        
        // The language is initialised before the data tables below, which may read localized
        // strings.
        Language.Initialize( "en" );

        PerformanceModeData.Initialize();
        UnitCapScaleData.Initialize();
        CampaignTypeData.Initialize();
        AIMinorFactionData.Initialize();
        AIPlotData.Initialize();
        OffroadScenarioTypeData.Initialize();

        //always make sure the options exist...
        Instance.Options = new CurrentOptions();
        
        // Options are created before the settings load, so later code always finds an options
        // object.
        this.GameSettings = global::GameSettings.LoadFromDisk();

        // vSyncCount is written only when it differs from the setting.
        if ( this.GameSettings.UseVSync ) {
            if ( QualitySettings.vSyncCount != 1 ) QualitySettings.vSyncCount = 1;
        } else {
            if ( QualitySettings.vSyncCount != 0 ) QualitySettings.vSyncCount = 0;
        }

        // In UI-less mode the platform integration and the base license check are skipped, so
        // trial mode is not set here in that mode.
        if (!IsUILess) {

            SteamworksController.Initialize();

            //generate a large list of valid license keys
            MersenneTwister random = new MersenneTwister( 7 );
            while ( licenseKeys.Count < 1000 ) {
                StringBuilder builder = new StringBuilder();
                for ( int i = 0; i < 3; i++ ) {
                    if ( i > 0 ) builder.Append( "-" );
                    builder.Append( random.NextOldStyle( 100, 9999 ) );
                }
                licenseKeys[builder.ToString()] = true;
            }
            if ( !IsValidLicenseKey( this.GameSettings.LicenseKey ) ) {
                Game.IsTrialMode = true;
            }
        }
        // Entry 0 is the base game and is never touched. An expansion is marked Missing when its
        // Version.txt is absent. If the file exists, ownership comes from the proof file, or for
        // numbers below 5 from a non-empty valid license key. Owned expansions become Available or
        // DisabledFull. Unowned ones become TrialOnly or DisabledTrial.
        if ( Instance.GameSettings.ExpansionLicenseKeys == null ) Instance.GameSettings.ExpansionLicenseKeys = new string[7];
        for ( int i = 1; i < 7; i++ ) { //skip the base game; just loop over the expansions
            if ( File.Exists( Configuration.CurrentDirectory + "/Expansions/" + i + "/Version.txt" ) ) {
                bool HasFile = CheckForNonLicenseKeyProofOfExpansionOwnership( i );

                //no file; let's do the license key thing
                if ( !HasFile )
                    if ( i < 5 )
                        if ( Instance.GameSettings.ExpansionLicenseKeys[i] != "" && IsValidExpansionKey( Instance.GameSettings.ExpansionLicenseKeys[i], (Expansion)i, true ) )
                            HasFile = true;
                if ( HasFile) {
                    Game.ExpansionStatusesInternal[i] = ExpansionsStatus.Available;
                    if ( Instance.GameSettings.ExpansionsDisabled[i] ) Game.ExpansionStatusesInternal[i] = ExpansionsStatus.DisabledFull;
                } else {
                    Game.ExpansionStatusesInternal[i] = ExpansionsStatus.TrialOnly;
                    // An unowned expansion that is not disabled switches the whole game into trial
                    // mode. It marks that as an expansion trial only if trial mode was not already
                    // on.
                    if ( Instance.GameSettings.ExpansionsDisabled[i] ) Game.ExpansionStatusesInternal[i] = ExpansionsStatus.DisabledTrial; else {
                        //this expansion went missing...so we want to trial it!
                        if ( !Game.IsTrialMode ) {
                            Game.IsTrialMode = true;
                            Game.IsExpansionTrial = true;
                        }
                    }
                }
            } else {
                Game.ExpansionStatusesInternal[i] = ExpansionsStatus.Missing;
            }
        }

        // Each session's error files start empty, so they only collect this run's missing entries.
        Game.ClearErrorFileIfExists( "LocalizationMissingErrors.txt" );
        Game.ClearErrorFileIfExists( "MissingImages.txt" );

        // Only the first line is used. A read failure or an empty file throws and is ignored,
        // leaving VendorCode unchanged.
        string path = Configuration.CurrentDirectory + "vendor.dat";
        if (File.Exists(path)) {
            try {
                Game.VendorCode = File.ReadAllLines(path)[0];
            } catch
            {}
        }

        // Two vendor codes switch the UI culture. Any other value keeps the system culture.
        switch (VendorCode) {
            case "TGC":
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de");
                break;
            case "NOVIY":
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ru");
                break;
        }

        Starfield.Initialize();

        // Initialize the default construction template.
        this.DefaultSinglePlacementConstructionTemplate = new ConstructionTemplate();
        // The default template places a single unit at offset (0,0) with type None.
        this.DefaultSinglePlacementConstructionTemplate.UnitPlacements.Add( new RefPair<ZenmevelPoint, ForegroundObjectType>( ZenmevelPoint.Create( 0, 0 ), ForegroundObjectType.None ) );
    }
    /// <summary>
    /// Maps the expansion to one file path inside its folder. It returns true only when that file
    /// exists and its first line exactly equals the expected text. Any expansion without a mapped
    /// path returns false.
    /// </summary>
    static public bool CheckForNonLicenseKeyProofOfExpansionOwnership( int expansionNumber ) {
        Expansion expansion = (Expansion)expansionNumber;
        string checkFilename = "";
        //this block of strings is the non-steam authentication method
        //just upload one of these in each expansion, any one, and it will count as proof of ownership if found
        //it must be the file name exactly as found, and equal the text exactly as specified here
        switch ( expansion ) {
            case Expansion.ZenithRemnant:
                checkFilename = "/Images/Ships/CamoflaguedZenithChameleon/1.png";
                break;
            case Expansion.ChildrenOfNeinzul:
                checkFilename = "/Images/Ships/YounglingNanoswarm/1.png";
                break;
            case Expansion.LightOfTheSpire:
                checkFilename = "/Images/Ships/SpireDoorKicker/1.png";
                break;
            case Expansion.AncientShadows:
                checkFilename = "/Images/Ships/IMTTerraformerShip/1.png";
                break;
            case Expansion.Vengeance:
                checkFilename = "/Images/Ships/FireGuardianLair/1.png";
                break;
            case Expansion.DestroyerOfWorlds:
                checkFilename = "/Images/Ships/TractorDevourer/1.png";
                break;
                
        }
        if ( checkFilename != "" ) {
            checkFilename = Configuration.CurrentDirectory + "/Expansions/" + expansionNumber + checkFilename;
            if ( File.Exists( checkFilename ) ) {
                string[] lines = File.ReadAllLines( checkFilename );
                if ( lines.Length > 0 && lines[0] == "Post Tenebras Lux" ) return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The file name is appended directly to the local application data folder path, and the file
    /// is deleted only if it exists.
    /// </summary>
    static public void ClearErrorFileIfExists( string ErrorFilename ) {
        string errorFileName = Configuration.GetLocalApplicationDataFolder() + ErrorFilename;
        if ( File.Exists( errorFileName ) ) File.Delete( errorFileName );
    }
    #endregion

    #region properties
    /// <summary>
    /// Each property returns the image at the currently selected index of its array.
    /// </summary>
    static public GameImage energyImage { get { return energyImages[currentEnergyImage]; } }
    static public GameImage gatherPointImage { get { return gatherPointImages[currentGatherPointImage]; } }
    #endregion
}
