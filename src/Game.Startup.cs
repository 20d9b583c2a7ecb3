using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public partial class Game {
    #region startup
    /// <summary>
    /// Runs on the engine's first Update, before the shaders and sound objects are looked up and
    /// before LoadFirstCriticalData. Only what needs nothing loaded is set up here.
    /// </summary>
    public void DoFirstUpdateInitialization() {
        Game.StartingDirectory = Directory.GetCurrentDirectory();
        this.MainThread = System.Threading.Thread.CurrentThread;
        this.renderer = new UnityRenderer();
        this.spriteObjectList = new SpriteObjectList();
        this.RunStatus = RunStatus.GameStart;
        this.CircularShipPostionOffsets = CreateCircularShipPositionOffsets();
    }

    /// <summary>
    /// The centre first, then rings 100 units apart with six more slots on each ring, so ships
    /// sent to one point stand side by side instead of on top of each other.
    /// </summary>
    private static ZenmevelPoint[] CreateCircularShipPositionOffsets() {
        List<ZenmevelPoint> offsets = new List<ZenmevelPoint>();
        offsets.Add( ZenmevelPoint.Create( 0, 0 ) );
        for ( int ring = 1; ring <= 12; ring++ ) {
            int count = ring * 6;
            for ( int i = 0; i < count; i++ ) {
                double angle = 2 * Math.PI * i / count;
                offsets.Add( ZenmevelPoint.Create( (int)Math.Round( Math.Cos( angle ) * ring * 100 ), (int)Math.Round( Math.Sin( angle ) * ring * 100 ) ) );
            }
        }
        return offsets.ToArray();
    }

    /// <summary>
    /// Called from the main update once settings and language are loaded. The work itself runs
    /// one stage per frame as the GameInit process, so the loading window can show each stage.
    /// </summary>
    public void InitializeGame() {
        if ( this.HasStartedInit ) return;
        this.HasStartedInit = true;
        // The mouse's world point is the point of the planet view under the cursor.
        ZenmevelMouseInput.ScreenToWorldPoint = this.PointFromCursor;
        // A press over a shown window is the window's, not the game's.
        ZenmevelMouseInput.IsPointInsideGUIWindow = ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow;
        this.SetRunStatus( RunStatus.GameStart, false );
        this.StartMultiStageProcess( MultiStageProcessType.GameInit );
        this.CurrentMultiStageProcessMessage = Language.Current.GetValue( "Start_Loading" );
    }

    /// <summary>
    /// One stage per call: the data tables nothing else initializes, the database in its update
    /// steps, the players, the trial check and the title screen images, and last the main menu.
    /// Returns false when the process is done.
    /// </summary>
    private bool ContinueInitializeGame() {
        switch ( CurrentMultiStageProcessStep ) {
            case 0:
                AIModifierData.Initialize();
                HumanPlayerRoleData.Initialize();
                AISubcommanderTypeData.Initialize();
                AISubroutineMissionTypeData.Initialize();
                AISubroutineTypeData.Initialize();
                PerformanceThrottling.Initialize();
                Circle.Initialize( IsUILess );
                VoiceCommands.Intialize();
                return true;
            case 1:
                // One database update step per frame; the step counter is held back until the
                // last one has run.
                ContinueInitializeGame_DatabaseUpdateStep++;
                DatabaseContent.Update( ContinueInitializeGame_DatabaseUpdateStep );
                if ( ContinueInitializeGame_DatabaseUpdateStep < DatabaseContent.NUMBER_OF_STEPS_IN_UPDATE )
                    CurrentMultiStageProcessStep--;
                return true;
            case 2:
                for ( int i = 0; i < this.players.Length; i++ )
                    this.players[i] = new Player( i );
                this.SetLoggedInLocalPlayerNumberAs( 0 );
                // The licence and expansion checks in LoadFirstCriticalData decide this: the base
                // game is a trial when trial mode is on for a reason other than an expansion.
                this.IsTrialModeBaseGame = IsTrialMode && !IsExpansionTrial;
                this.GalaxyDisplay = this.GameSettings.LastGalaxyDisplay;
                this.GalaxyFilter = this.GameSettings.LastGalaxyFilter;
                this.CreateButtonRows();
                this.PopulateMusicLists();
                return true;
            case 3:
                if ( !IsUILess ) {
                    imgMainMenu = this.LoadImage( "MainMenu", false, CompressionType.None, TextureWrapMode.Clamp );
                    gameLogo = this.LoadImage( "Logo", false, CompressionType.None, TextureWrapMode.Clamp );
                    zenmevelLogo = this.LoadImage( "ZenmevelLogo", false, CompressionType.None, TextureWrapMode.Clamp );
                    aiwSequel = this.LoadImage( "Sequel/Button", false, CompressionType.None, TextureWrapMode.Clamp );
                    aiwSequeInGameHeader = this.LoadImage( "Sequel/InGameHeader", false, CompressionType.None, TextureWrapMode.Clamp );
                    if ( VendorCode != "" )
                        vendorLogo = this.LoadImage( "Vendor/" + VendorCode, false, CompressionType.None, TextureWrapMode.Clamp );
                    for ( int i = 1; i < ExpansionLogos.Length; i++ )
                        if ( ExpansionStatusesInternal[i] == ExpansionsStatus.Available || ExpansionStatusesInternal[i] == ExpansionsStatus.TrialOnly )
                            ExpansionLogos[i] = this.LoadImage( "Expansions/Logo" + i, false, CompressionType.None, TextureWrapMode.Clamp );
                }
                return true;
            default:
                IsThereAnyReasonToDrawAFrameRightNow = true;
                MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                return false;
        }
    }

    /// <summary>
    /// Row 0 holds the buy or tech, give, unload and production pause buttons. Rows 1 to 7 hold 20
    /// slots each for the categories, the shop items and the build queue below them. Row 8 holds
    /// the global buttons.
    /// </summary>
    private void CreateButtonRows() {
        if ( this.ButtonRows.Count > 0 ) return;
        this.BuyTechButton = new GameButton( 0, 0, GameButtonType.Buy );
        this.GiveButton = new GameButton( 0, 1, GameButtonType.Blank );
        this.UnloadButton = new GameButton( 0, 2, GameButtonType.Blank );
        this.ProductionPlayPauseButton = new GameButton( 0, 3, GameButtonType.Blank );
        this.ButtonRows.Add( new GameButton[] { this.BuyTechButton, this.GiveButton, this.UnloadButton, this.ProductionPlayPauseButton } );
        for ( int row = 1; row < 9; row++ ) {
            GameButton[] buttons = new GameButton[20];
            for ( int col = 0; col < buttons.Length; col++ )
                buttons[col] = new GameButton( row, col, GameButtonType.None );
            this.ButtonRows.Add( buttons );
        }
        this.SetGlobalButtonRow();
    }

    /// <summary>
    /// The last row takes the global buttons (GameButtonTypeData's Global category) in type order.
    /// A buy or tech menu clears every row after the first, so the planet view sets them again
    /// each frame.
    /// </summary>
    private void SetGlobalButtonRow() {
        GameButton[] row = this.ButtonRows[this.ButtonRows.Count - 1];
        int col = 0;
        foreach ( GameButtonTypeData data in GameButtonTypeData.Dictionary )
            if ( data != null && data.Category == GameButtonCategory.Global )
                row[col++].Type = data.Type;
    }

    /// <summary>
    /// Title and in-game tracks come from the Music folder and from the Music folder of each
    /// expansion that is installed and enabled.
    /// </summary>
    public void PopulateMusicLists() {
        this.titleMusicList.Clear();
        this.titleMusicRemainingList.Clear();
        this.ingameMusicList.Clear();
        this.ingameMusicRemainingList.Clear();
        this.AddMusicFromFolder( Configuration.CurrentDirectory + "Music/" );
        for ( int i = 1; i < ExpansionStatusesInternal.Length; i++ ) {
            if ( ExpansionStatusesInternal[i] == ExpansionsStatus.Available || ExpansionStatusesInternal[i] == ExpansionsStatus.TrialOnly )
                this.AddMusicFromFolder( Configuration.CurrentDirectory + "Expansions/" + i + "/Music/" );
        }
    }
    private void AddMusicFromFolder( string Folder ) {
        if ( Directory.Exists( Folder + "Title" ) )
            this.titleMusicList.AddRange( Directory.GetFiles( Folder + "Title" ) );
        if ( Directory.Exists( Folder + "InGame" ) )
            this.ingameMusicList.AddRange( Directory.GetFiles( Folder + "InGame" ) );
        if ( Directory.Exists( Folder + "Victory" ) && Directory.GetFiles( Folder + "Victory" ).Length > 0 )
            this.victoryMusic = Directory.GetFiles( Folder + "Victory" )[0];
        if ( Directory.Exists( Folder + "Defeat" ) && Directory.GetFiles( Folder + "Defeat" ).Length > 0 )
            this.defeatMusic = Directory.GetFiles( Folder + "Defeat" )[0];
    }
    #endregion

    #region licence and expansions
    /// <summary>
    /// Only a key from the list that LoadFirstCriticalData builds is valid.
    /// </summary>
    public bool IsValidLicenseKey( string Key ) {
        return Key != null && this.licenseKeys.ContainsKey( Key );
    }

    /// <summary>
    /// The game holds no list of expansion keys, so no key unlocks an expansion; an expansion is
    /// owned only through CheckForNonLicenseKeyProofOfExpansionOwnership.
    /// </summary>
    public bool IsValidExpansionKey( string Key, Expansion Expansion, bool IsSilent ) {
        return false;
    }

    /// <summary>
    /// The base game is always available.
    /// </summary>
    public static ExpansionsStatus GetExpansionStatus( Expansion Expansion ) {
        if ( Expansion == Expansion.None )
            return ExpansionsStatus.Available;
        return ExpansionStatusesInternal[(int)Expansion];
    }
    #endregion

    #region focus
    [DllImport( "user32.dll" )]
    private static extern IntPtr GetForegroundWindow();
    [DllImport( "user32.dll" )]
    private static extern uint GetWindowThreadProcessId( IntPtr WindowHandle, out uint ProcessId );
    /// <summary>
    /// The id of the process that owns the window in front. Windows only; elsewhere the library is
    /// missing and GetProcessHasFocus catches that.
    /// </summary>
    private static uint GetProcessIDThatHasFocusInternal() {
        uint processId;
        GetWindowThreadProcessId( GetForegroundWindow(), out processId );
        return processId;
    }
    #endregion
}
