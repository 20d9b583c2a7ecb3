/*
 * Drives the game from the main camera's Unity callbacks. Until the static HasStarted flag is set,
 * Update and OuterRunFrame only call StartInternal. After that, Update chooses a target frame rate
 * and a simulation step interval from the loading state, run status and GameSpeed, and runs
 * MainUpdateLogic for resize, input and network polling. It then calls OuterRunFrame zero or more
 * times to advance the simulation, and finally updates the display and calls ActuallyRender. OnGUI
 * draws the interface, while OnPostRender and ActuallyRender share counters on Game to tell when
 * frames are no longer being rendered. Unity log output and caught exceptions both go through
 * LogWritten, which writes errors to files.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class MainCameraLogic : MonoBehaviour
{
    /// <summary>
    /// Set by StartInternal. Until it is true, OnGUI, MainUpdateLogic, OnPostRender and
    /// ActuallyRender return early, and Update and OuterRunFrame only attempt startup.
    /// </summary>
    public static bool HasStarted = false;

    /// <summary>
    /// Assigned in Start and again in StartInternal, whichever runs first.
    /// </summary>
    public static MainCameraLogic Instance = null;
    public GUIStyle StyleLightNormal;
    public GUIStyle StyleLightNormalNowrap;
    public GUIStyle StyleLightSmall;
    public GUIStyle StyleBlackBig;
    public GUIStyle StyleBlackSemiSmall; //formerly StyleSurveyNormal
    public GUIStyle StyleBlackSmall;
    public GUIStyle StyleChatText;
    public GUIStyle StyleMediumBold;
    public GUIStyle StyleMediumInfo;
    public GUIStyle StyleMediumSmallerInfo;
    public GUIStyle StyleMediumTooltip; 
    public GUIStyle StyleNormal; // formerly StyleSmallerBold
    public GUIStyle StyleNormalSmaller; // formerly StyleSurveyComplete
    public GUIStyle StyleSemiMiniscule;
    public GUIStyle StyleSmallBold; // formerly StyleSmallInfo
    public GUIStyle StyleSmallInfo; // formerly StyleSmallInfoLink
    public GUIStyle StyleTinyBold;
    public GUIStyle StyleTinyTiny; // formerly StyleWinLossResults
    public GUIStyle StyleIngameOverlay; //formerly StyleIngameShortcutString
    public GUIStyle StyleWinLossGiant; // formerly StyleClickMeNow
	/// <summary>
	/// Passed to the GUI manager's EnsureSkinIsSet on every OnGUI call that gets past the startup
	/// and focus checks.
	/// </summary>
	public GUISkin CurrentSkin;

    /// <summary>
    /// Every string Unity has logged this run. Outside the editor it is used to drop repeats, so
    /// each distinct message reaches LogWritten only once.
    /// </summary>
    private readonly List<string> errorMessagesReceivedFromUnityDuringThisExecution = new List<string>();
    public static Texture2D texture1 = null;

    /// <summary>
    /// Checked together with HasStarted. When true, startup, simulation steps, GUI drawing and
    /// post-render work are all skipped.
    /// </summary>
    private bool hasHadError = false;

    /// <summary>
    /// Background loading priority High gives Unity's asynchronous asset loading more time per
    /// frame.
    /// </summary>
    void Start()
    {
        Instance = this;
        RegisterLogCallback();
        Application.backgroundLoadingPriority = ThreadPriority.High;
    }

    /// <summary>
    /// In Unity, OnEnable runs before Start, so Steamworks is initialized and the log handler is in
    /// place before the first Start or Update.
    /// </summary>
    void OnEnable()
    {
        SteamworksController.Initialize();
        RegisterLogCallback();
    }

    /// <summary>
    /// Called from OnEnable, from Start and again during the first four frames of MainUpdateLogic.
    /// The legacy Unity API keeps one handler, and each call installs this one again.
    /// </summary>
    void RegisterLogCallback()
    {
        Application.RegisterLogCallback(LogWrittenFromUnity);
    }

    /// <summary>
    /// Runs its body at most once, the first time Update or OuterRunFrame finds HasStarted false.
    /// </summary>
    private void StartInternal()
    {
        if ( HasStarted || hasHadError )
            return;
        
        Instance = this;

        // The flag is set before any initialization work, so an exception below does not cause
        // startup to be retried on the next frame.
        HasStarted = true;

        // Writes the hardware and driver details to the log once per run.
        Debug.Log("graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel +
        	   "\ngraphicsDeviceID:" + SystemInfo.graphicsDeviceID +
        	   "\ngraphicsDeviceName:" + SystemInfo.graphicsDeviceName +
        	   "\ngraphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor +
        	   "\ngraphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID +
        	   "\ngraphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion +
        	   "\ngraphicsMemorySize:" + SystemInfo.graphicsMemorySize +
        	   "\ngraphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate +
        	   "\noperatingSystem:" + SystemInfo.operatingSystem +
        	   "\nprocessorCount:" + SystemInfo.processorCount +
        	   "\nprocessorType:" + SystemInfo.processorType +
        	   "\nsupportsImageEffects:" + SystemInfo.supportsImageEffects +
        	   "\nsupportsRenderTextures:" + SystemInfo.supportsRenderTextures +
        	   "\nsupportsShadows:" + SystemInfo.supportsShadows +
        	   "\nsupportsVertexPrograms:" + SystemInfo.supportsVertexPrograms +
        	   "\nsystemMemorySize:" + SystemInfo.systemMemorySize);

        // A failure here is logged and the remaining steps in this block are skipped.
        // LoadFirstCriticalData still runs afterwards, outside this try.
        try
        {
            Game.Instance.DoFirstUpdateInitialization();

            // Shader.Find returns null for a shader name it cannot find, so a missing shader shows
            // up later as a null field on Game.
            Game.Instance.ssNormal = Shader.Find("Sprite Shader Main");
            Game.Instance.ssAdditive = Shader.Find("Sprite Shader Additive");
            Game.Instance.ssPartialBlend = Shader.Find("Sprite Shader Partial Blend");
            Game.Instance.ssMultiplicative = Shader.Find("Sprite Shader Multiplicative");
            Game.Instance.ssInverseAdditive = Shader.Find("Sprite Shader Inverse Additive");
            Game.Instance.ssAdditiveDouble = Shader.Find("Sprite Shader Additive Double");
            Game.Instance.ssExperimental = Shader.Find("Sprite Shader Experimental");
            Game.Instance.ssHSV = Shader.Find("Sprite Shader HSV");
            Game.Instance.ssHSVAdditive = Shader.Find("Sprite Shader HSV Additive");

            // The scene object named "audio" acts as a template: each slot of soundObjs receives
            // its own clone, and the array's length decides how many.
            Game.Instance.musicObj = GameObject.Find("audio");
            for (int i = 0; i < Game.Instance.soundObjs.Length; i++)
            {
                Game.Instance.soundObjs[i] = (GameObject) Instantiate(Game.Instance.musicObj);
            }
            // The camera clears to solid black before each frame.
            Game.Instance.MainCameraCamera = gameObject.GetComponent<Camera>();
            Game.Instance.MainCameraCamera.backgroundColor = Color.black;
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
        }
        catch ( Exception e )
        {
            LogWritten( "StartInternal: " + e.ToString(), e.StackTrace, LogType.Error, e );
        }

        Game.Instance.LoadFirstCriticalData();
    }

    /// <summary>
    /// Unity log handler. Example: in a built player, the same error logged three times is passed
    /// on once. In the editor, every message is passed on, although it is still recorded in the
    /// list.
    /// </summary>
    public void LogWrittenFromUnity( string LogString, string StackTrace, LogType Type )
    {
        if ( Application.platform != RuntimePlatform.WindowsEditor
             && Application.platform != RuntimePlatform.OSXEditor )
        {
            if ( errorMessagesReceivedFromUnityDuringThisExecution.Contains(LogString) )
                return;
        }
        errorMessagesReceivedFromUnityDuringThisExecution.Add( LogString );

        LogWritten( LogString, StackTrace, Type, null, true );
    }

    public void LogWritten( string LogString, string StackTrace, LogType Type, Exception Cause )
    {
        LogWritten( LogString, StackTrace, Type, Cause, false );
    }

    /// <summary>
    /// Log and Warning entries are ignored; every other LogType is formatted and written to an
    /// error file.
    /// </summary>
    public void LogWritten( string LogString, string StackTrace, LogType Type, Exception Cause, bool CameFromUnity )
    {
        switch ( Type )
        {
            case LogType.Warning:
            case LogType.Log:
                break;
            default:
                // The first pthread_getschedparam error gets a snapshot of audio, WWW and memory
                // counters appended, and the player is shown a message. Every later occurrence
                // leaves through the break below, so it is not written at all.
                if ( LogString.Contains( "pthread_getschedparam" ) )
                {
                    if (!Game.HasHadPThreadError)
                    {
                        LogString += " (audioObjects: " + Game.Instance.audioObjects.Count
                                     + ", inProgressWWWs: " + Game.Instance.inProgressWWWCount
                                     + ", GC.GetTotalMemory: " + GC.GetTotalMemory(false).ToString("#,##0")
                                     + ", LoadedTextureWWWs: " + GameImage.LoadedTextureWWWs.ToString("#,##0") + " [" + GameImage.LoadedTextureWWWErrors.ToString("#,##0") + "]"
                                     + ", LoadedMusicWWWs: " + GameMusic.LoadedMusicWWWs.ToString("#,##0") + " [" + GameMusic.LoadedMusicWWWErrors.ToString("#,##0") + "]"
                                     + ", LoadedWebServiceWWWs: " + ZenmevelWebServices.LoadedWebServiceWWWs.ToString("#,##0") + " [" + ZenmevelWebServices.LoadedWebServiceWWWErrors.ToString("#,##0") + "]"
                                     + ", LoadedUpdateWWWs: " + ZenmevelAsyncFile.LoadedUpdateWWWs.ToString("#,##0") + " [" + ZenmevelAsyncFile.LoadedUpdateWWWErrors.ToString("#,##0") + "]"
                                     + ")";
                        Game.HasHadPThreadError = true;
                        ZenmevelGUIManager.Instance.AddLocalMessage("Sound disabled by pthread_getschedparam error!  Advice: save your game and restart the program asap.");
                    }
                    else
                    {
                        break;
                    }
                }
                // The full entry holds the local time, the game version, the log type, the message
                // and the stack trace. A null message or stack trace becomes empty text.
                string FullText = DateTime.Now + " (" + Game.GameVersionString + ")" + "\n" + "-----------------------------------" + Type
                                  + "-----------------------------------" + "Log String: "
                                  + (null == LogString ? "" : LogString) + "\nStack Trace: "
                                  + (null == StackTrace ? "" : StackTrace) + "\n";
                // Unity reports this Debug.Log back to LogWrittenFromUnity as LogType.Log. That
                // type is ignored above, so writing an entry does not loop.
                Debug.Log( FullText );

                // Errors reported by the engine and exceptions caught in this class go to separate
                // files.
                if ( CameFromUnity )
                    Configuration.WriteToErrorFile( "ErrorsReportedByEngine.txt", "ErrorsReportedByEngine", FullText );
                else
                    Configuration.WriteToErrorFile( "UnhandledErrors.txt", "UnhandledErrors", FullText );
                break;
        }
    }

    private static bool hasAlerted = false;
    /// <summary>
    /// The first call only sets hasAlerted. The second and any later call opens the error file and
    /// closes the game. The parameters are not read.
    /// </summary>
    private static void AlertAndClose( String LogString, LogType Type )
    {
        if ( hasAlerted )
        {
            ExitAndOpen();
        }
        else
            hasAlerted = true;
    }

    /// <summary>
    /// Asks the operating system to open UnhandledErrors.txt from the local application data
    /// folder, then forces the game to close whether or not that succeeded.
    /// </summary>
    private static void ExitAndOpen()
    {
        try
        {
            Process.Start( Configuration.GetLocalApplicationDataFolder() + "UnhandledErrors.txt" );
        }
            //that's fine, it just means it doesn't exist yet--so we can start up as normal
        catch
        {
        }
        Game.Instance.ForceClose();
    }

    /// <summary>
    /// Starts one hour in the past, so the four-second wait for the held-keys overlay is already
    /// over on the first repaint.
    /// </summary>
    private static DateTime lastNoKeysTime = DateTime.Now.AddHours( -1 );
    /// <summary>
    /// Unity calls this once per IMGUI event, with several events per displayed frame.
    /// </summary>
    private void OnGUI ()
    {
        if ( !HasStarted || Game.Instance.GameSettings == null|| hasHadError )
            return;

        // While the application counts as unfocused, no GUI is drawn and the OnGUI counter is not
        // incremented.
        if ( Game.GetApplicationShouldActAsIfItDoesNotHaveFocus( true, true ) )
            return;

        if ( Event.current.type == EventType.KeyDown || Event.current.type == EventType.KeyUp )
        {
            // Key events can be consumed by input binding overrides before anything is drawn.
            if ( InputBindings.CheckOnGUIEventOverrides() )
                return;
        }
        // While the Steam overlay is open, all game input is cleared on every GUI event.
        if ( SteamworksController.IsOverlayActive )
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();

        GUI.depth = 1;

        // Layout is the first IMGUI event of a GUI frame and Repaint is the last one. Other code
        // reads these flags to do once-per-frame work.
        Game.IsFirstOnGUICallOfGUIFrame = (Event.current.rawType == EventType.Layout);
        Game.IsLastOnGUICallBeforeActualRepaint = (Event.current.rawType == EventType.Repaint);

        if ( Game.IsLastOnGUICallBeforeActualRepaint )
            Game.Instance.SetLastGUIMultiStageProcess();

        // Mouse input from the GUI is read only after more than 20 OnGUI calls since focus was
        // regained. OnApplicationFocus resets the counter, and the end of this method increments
        // it.
        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 20 )
            Game.Instance.CheckMouseInputFromGUI();

        try
        {
            if ( Game.Instance.GameSettings != null && Language.Current != null )
            {
                // Queued text rendering and image initialization run once per GUI frame, on the
                // repaint event.
                if ( Game.IsLastOnGUICallBeforeActualRepaint )
                {
                    DelayedGUIText.RenderAll();
                    Game.Instance.InitializeImages();
                }
                ZenmevelGUIManager.Instance.EnsureSkinIsSet( CurrentSkin );
                ZenmevelGUIManager.Instance.DrawGUI();
                // Held-keys overlay. Whenever a check finds no key held, lastNoKeysTime is set to
                // now, and no check runs for the next 4000 ms. Example: keys released at t=0, so a
                // combination pressed at t=1 s first appears at t=4 s. Once shown, it is redrawn
                // on every repaint for as long as a key stays held.
                if ( Game.IsLastOnGUICallBeforeActualRepaint && Game.Instance.IsHUDEnabled
                     && (DateTime.Now - lastNoKeysTime).TotalMilliseconds >= 4000.0f )
                {
                    StringBuilder keyText = new StringBuilder();
                    for ( int i = 0; i < Game.Instance.ActiveKeyboardKeyCodes.Length; i++ )
                    {
                        if ( Game.Instance.ActiveKeyboardKeyCodes[i] )
                        {
                            if ( keyText.Length > 0 )
                                keyText.Append( "+" );
                            // The index is cast to KeyCode, so ActiveKeyboardKeyCodes is indexed
                            // by KeyCode value. Held keys are joined with "+", for example
                            // "LeftControl+S".
                            keyText.Append( ((KeyCode) i).ToString() );
                        }
                    }
                    if ( keyText.Length > 0 )
                    {
                        // The style's text colour is set to white before drawing. The label is
                        // drawn 20 pixels right of and 20 pixels below the mouse point, in a 1000
                        // by 40 box.
                        GUIStyle style = UnityRenderer.GetGUIStyle( FontType.TinyTiny );
                        style.normal.textColor = ColorMath.White;
                        GUI.Label( new Rect(
                                      ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X + 20,
                                      ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y + 20,
                                      1000, 40 ), keyText.ToString(), style );
                    }
                    else
                        lastNoKeysTime = DateTime.Now;
                }
            }
        }
        catch ( Exception e )
        {
            LogWritten( "OnGUI: " + e.ToString(), e.StackTrace, LogType.Error, e );
        }
        Game.OnGUICallsSinceApplicationLastGotFocus++;
    }

    /// <summary>
    /// Performs at most one simulation step. Update may call it several times in a single frame.
    /// </summary>
    private void OuterRunFrame()
    {
        if ( Game.GetApplicationShouldActAsIfItDoesNotHaveFocus( true, false ) )
            return;

        if ( hasHadError )
            return;

        if ( !HasStarted )
        {
            StartInternal();
            return; //can't issue actual logic until the first frame has passed
        }
        try
        {
            // During a multi-stage process, the current music is paused (argument 0.2) and no step
            // is taken.
            if ( Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
            {
                if (Game.Instance.currentMusic != null) Game.Instance.currentMusic.Pause( 0.2f );
                return;
            }

            if ( Game.Instance == null )
                return;

            // No step is taken while items remain to load and ConsecutiveTurnCount is zero.
            if ( Game.Instance.RemainingItems > 0 && Game.Instance.ConsecutiveTurnCount == 0 )
                return;

            Game.Instance.RunFrame();
        }
        catch ( Exception e )
        {
            LogWritten( "OuterRunFrame: " + e.ToString(), e.StackTrace, LogType.Error, e );
        }
    }

    /// <summary>
    /// Unity's mouse y counts from the bottom of the screen. Subtracting it from ActualHeight gives
    /// a top-down y. Example: height 1080 and mouse y 1000 give 80.
    /// </summary>
    public void HandleMouseFronmUpdate()
    {
        int mouseX = Mathf.RoundToInt(Input.mousePosition.x);
        int mouseY = Game.Instance.ActualHeight - Mathf.RoundToInt(Input.mousePosition.y);
        ZenmevelMouseInput.NonGUIInstance.Update( mouseX, mouseY );
    }

    /// <summary>
    /// Each Update runs in this order: optional startup, frame rate and step interval selection,
    /// MainUpdateLogic, simulation steps, scroll handling and display update, then ActuallyRender.
    /// </summary>
    void Update()
    {
        if ( !HasStarted )
        {
            StartInternal();
            return; //can't issue actual logic until the first frame has passed
        }
        // A value of -1 stays in place while loading or at game start. Any value of zero or less
        // means one simulation step per Update with no time accumulation.
        float secondsPerFrame = -1;

        if (Game.Instance.LoadingItems > 0)
        {
            Application.targetFrameRate = 400;
        }
        else if ( Game.Instance.RunStatus == RunStatus.GameStart )
        {
            Application.targetFrameRate = 240;
        }
        else
        {
            // Without performance options, steps are 0.66 seconds apart at a 60 fps target.
            if ( Game.Instance.Options == null || Game.Instance.Options.Performance == null )
            {
                secondsPerFrame = 0.66f;
                Application.targetFrameRate = 60;
            }
            else
            {
                // Positive GameSpeed shrinks the interval and negative GameSpeed stretches it.
                // Example: TargetTiming 0.1 gives 0.07 at speed 3, 0.2 at speed -8 and 0.097 at
                // speed 0. Speeds above 9 use 0.05 and speeds below -9 use 3.5.
                secondsPerFrame = Game.Instance.Options.Performance.TargetTiming;
                Application.targetFrameRate = Game.Instance.Options.Performance.TargetFramerate;
                if ( Game.Instance.GameSpeed > 0 )
                {
                    float multiplyHowMuch = 1;
                    switch ( Game.Instance.GameSpeed )
                    {
                        case 1:
                            multiplyHowMuch = 0.87f;
                            break;
                        case 2:
                            multiplyHowMuch = 0.8f;
                            break;
                        case 3:
                            multiplyHowMuch = 0.7f;
                            break;
                        case 4:
                            multiplyHowMuch = 0.6f;
                            break;
                        case 5:
                            multiplyHowMuch = 0.5f;
                            break;
                        case 6:
                            multiplyHowMuch = 0.4f;
                            break;
                        case 7:
                            multiplyHowMuch = 0.3f;
                            break;
                        case 8:
                            multiplyHowMuch = 0.2f;
                            break;
                        case 9:
                            multiplyHowMuch = 0.1f;
                            break;
                        default:
                            multiplyHowMuch = 0.05f;
                            break;
                    }
                    secondsPerFrame *= multiplyHowMuch;
                }
                else if ( Game.Instance.GameSpeed < 0 )
                {
                    float multiplyHowMuch = 1;
                    switch ( Game.Instance.GameSpeed )
                    {
                        case -1:
                            multiplyHowMuch = 1.05f;
                            break;
                        case -2:
                            multiplyHowMuch = 1.1f;
                            break;
                        case -3:
                            multiplyHowMuch = 1.15f;
                            break;
                        case -4:
                            multiplyHowMuch = 1.2f;
                            break;
                        case -5:
                            multiplyHowMuch = 1.4f;
                            break;
                        case -6:
                            multiplyHowMuch = 1.6f;
                            break;
                        case -7:
                            multiplyHowMuch = 1.8f;
                            break;
                        case -8:
                            multiplyHowMuch = 2.0f;
                            break;
                        case -9:
                            multiplyHowMuch = 2.4f;
                            break;
                        default:
                            multiplyHowMuch = 3.5f;
                            break;
                    }
                    secondsPerFrame *= multiplyHowMuch;
                }
                else //must be 0
                {
                    float multiplyHowMuch = 0.97f;
                    secondsPerFrame *= multiplyHowMuch;
                }
            }
        }

        // SimFrameLimiterStopwatch measures how long the catch-up loop below has been running, so
        // it is started if it is not already running.
        if (!Game.SimFrameLimiterStopwatch.IsRunning)
        {
            Game.SimFrameLimiterStopwatch.Reset();
            Game.SimFrameLimiterStopwatch.Start();
        }

        // Time accumulator. Example: interval 0.1, remaining 0.02, deltaTime 0.016 leaves 0.004,
        // so no step. The next frame gives -0.012, which becomes 0.088 after adding the interval,
        // and a step is taken.
        bool limitSimulation = true;
        if (secondsPerFrame <= 0)
        {
            Game.TimeRemainingForNextFrame = 0;
        }
        else
        {
            Game.TimeRemainingForNextFrame -= Time.deltaTime;

            if (Game.TimeRemainingForNextFrame > 0)
            {
                limitSimulation = false;
            }
            else
            {
                Game.TimeRemainingForNextFrame += secondsPerFrame;
            }
        }

        // MainUpdateLogic runs on every Update, whether or not a step is due. Its result controls
        // scrolling and display updates.
        bool shouldSyncDisplay = MainUpdateLogic();

        if (limitSimulation)
        {
            Game.SimFrameLimiterStopwatch.Reset();
            Game.SimFrameLimiterStopwatch.Start();

            bool forgetTheFrameLimiterForThisUpdate = false;
            // Hyperspeed. While running at GameSpeed 10 or above with exactly one Open or Player
            // slot among the eight players, steps repeat for 250 ms of wall time and the normal
            // limiter is skipped.
            if ( Game.Instance.RunStatus == RunStatus.Running && Game.Instance.GameSpeed >= 10 ) {
                int humanCount = 0;
                for ( int i = 0; i < 8; i++ ) {
                    Player player = Game.Instance.players[i];
                    switch ( player.Type ) {
                        case PlayerType.Open:
                        case PlayerType.Player:
                            humanCount++;
                            break;
                    }
                }
                if ( humanCount == 1 ) {
                    forgetTheFrameLimiterForThisUpdate = true;
                    Game.HyperspeedStopwatch.Stop();
                    Game.HyperspeedStopwatch.Reset();
                    Game.HyperspeedStopwatch.Start();
                    while ( Game.HyperspeedStopwatch.ElapsedMilliseconds < 250 ) {
                        OuterRunFrame();
                    }
                    Game.HyperspeedStopwatch.Stop();
                }
            }

            if ( !forgetTheFrameLimiterForThisUpdate ) {

                if (secondsPerFrame <= 0)
                {
                    OuterRunFrame();
                }
                else
                {
                    // One step is always taken. Steps then repeat while the accumulator stays
                    // negative. Example: interval 0.05, remaining 0.01, deltaTime 0.23 gives
                    // -0.17, so five steps run in total. When runawaySafety drops below zero
                    // (seven steps) or 125 ms pass, the accumulator is zeroed, which ends the
                    // loop.
                    OuterRunFrame();
                    int runawaySafety = 5;
                    while (Game.TimeRemainingForNextFrame < 0)
                    {
                        Game.TimeRemainingForNextFrame += secondsPerFrame;
                        OuterRunFrame();
                        runawaySafety--;
                        if (runawaySafety < 0 || Game.SimFrameLimiterStopwatch.ElapsedMilliseconds >= 125 )
                        {
                            Game.TimeRemainingForNextFrame = 0;
                            Game.SimFrameLimiterStopwatch.Reset();
                            Game.SimFrameLimiterStopwatch.Start();
                        }
                    }
                }
            }
        }

        // Scrolling and display updates happen only when MainUpdateLogic returned true.
        if ( !Game.IsUILess && shouldSyncDisplay )
            Game.Instance.ScrollHandling();

        // The display is rebuilt only when a reason to draw was flagged or the galaxy view is
        // shown, and the flag is cleared afterwards.
        if ( shouldSyncDisplay &&
                         (Game.IsThereAnyReasonToDrawAFrameRightNow
                       || Game.Instance.ShowGalaxyView ) ) {
            Game.Instance.UpdateDisplay(true);
            Game.IsThereAnyReasonToDrawAFrameRightNow = false;
        }

        // Runs on every Update. Its own checks decide whether anything is drawn.
        ActuallyRender();
    }

    /// <summary>
    /// Returns true only when startup is complete, no error has occurred, no multi-stage process is
    /// running, and both settings and language are loaded. Before any of those checks, it reads the
    /// mouse and handles resizing.
    /// </summary>
    private bool MainUpdateLogic()
    {
        HandleMouseFronmUpdate();

        try
        {
            // Camera pixel sizes are compared with the stored ones. A change, or a pending lobby
            // options draw, recomputes the display variables.
            int newActualWidth = Mathf.CeilToInt(GetComponent<Camera>().pixelWidth);
            int newActualHeight = Mathf.CeilToInt(GetComponent<Camera>().pixelHeight);

            if (Game.Instance.ActualWidth != newActualWidth || Game.Instance.ActualHeight != newActualHeight
                || LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame )
            {
                Game.Instance.ActualWidth = newActualWidth;
                Game.Instance.ActualHeight = newActualHeight;
                Game.Instance.InitializeDisplayVariablesFromDeviceDimensions();
            }

            // Runs on every Update, whether or not the size changed.
            Game.Instance.SetOrthographicPerfect();
        }
        catch (Exception e)
        {
            LogWritten("MainUpdateLogic: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        // While the application is treated as unfocused, the game is paused if it is not paused
        // already.
        if ( Game.GetApplicationShouldActAsIfItDoesNotHaveFocus( true, false ) )
            Game.Instance.PeriodicallyPauseIfNotPausedAlready();

        if ( !HasStarted || hasHadError )
        {
            return false;
        }
        // A running multi-stage process advances by one stage per Update. Returning false keeps
        // Update from scrolling or redrawing while it runs.
        if ( Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
        {
            Game.Instance.ContinueMultiStageProcess();
            return false;
        }
        if ( Game.Instance.GameSettings == null || Language.Current == null )
            return false;
        else 
        {
           
            //FROM HERE ON OUT, THIS SHOULD ONLY BE NON-LOGIC THINGS LIKE ASYNC ASSET CHECKING!
            //THE GAME IS NOT INITIALIZED!
            Game.Instance.UpdateNonFixedAnimations();
            // From here on, every call assumes settings and language are loaded.
            Game.Instance.UpdateStreaming();

            // Ping timeout handling for online multiplayer
            Game.Instance.PingHandling();

            // numberOfFrames is a static count that stops at 4, so the log handler is
            // re-registered on the first four frames that reach this point.
            if (Game.numberOfFrames < 4)
            {
                Game.numberOfFrames++;
                RegisterLogCallback();
            }

            // Game initialization starts on the first Update that gets this far.
            if (!Game.Instance.HasStartedInit)
                Game.Instance.InitializeGame();

            // The count of remaining items is read before the delta times and input are processed.
            int dataToLoad = Game.Instance.RemainingItems;
            // All three delta times come from the same Unity frame time. The GUI manager
            // accumulates its repaint time from the controls delta.
            Game.Instance.GameDeltaTime = Time.deltaTime;
            Game.Instance.RealFullDeltaTime = Time.deltaTime;
            Game.Instance.RealControlsDeltaTime = Time.deltaTime;
            ZenmevelGUIManager.Instance.DeltaTimeSinceLastRepaint += Game.Instance.RealControlsDeltaTime;

            Game.Instance.DeltaTimeSinceLastDoubleClickSelect += Game.Instance.GameDeltaTime;

            // Uses the same threshold of more than 20 OnGUI calls as OnGUI. Until it is reached,
            // input is cleared on each frame instead of being read.
            if (Game.OnGUICallsSinceApplicationLastGotFocus > 20)
            {
                Game.Instance.CanDoFullInputCheck = true;
                Game.Instance.CheckInput();
            }
            else
            {
                Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
            }

            // Steam callbacks, client, server and discovery checks are polled only when the game
            // has a UI.
            if ( !Game.IsUILess ) {
                SteamworksController.PerCycleCheck();
                NetworkClientWrapper.Instance.CheckClient();
                NetworkServerWrapper.Instance.CheckServer();

                NetworkClientWrapper.Instance.DiscoveryStatusCheck();
            }

            try
            {
                if ((Game.Instance.LoadingItems > 0 || dataToLoad > 100) && Game.Instance.ConsecutiveTurnCount == 0)
                {
                    if (Game.Instance.LoadingItems < dataToLoad)
                        Game.Instance.LoadingItems = dataToLoad;

                    if (dataToLoad == 0)
                        Game.Instance.LoadingItems = 0;
                }

                Game.Instance.LoadingItems = 0;
            }
            catch (Exception e)
            {
                LogWritten("Update: " + e.ToString(), e.StackTrace, LogType.Error, e);
            }
            // Reaching this point allows Update to scroll and refresh the display.
            return true;
        }
    }

    /// <summary>
    /// Unity calls this after the camera renders. It resets the Update counter that ActuallyRender
    /// increments and marks the application as focused again.
    /// </summary>
    private void OnPostRender()
    {
        if ( !HasStarted || hasHadError )
        {
            // Before startup, skipped calls are counted here under the same counter that is used
            // for unfocused skips.
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            return;
        }

        if ( Game.GetApplicationShouldActAsIfItDoesNotHaveFocus( false, false ) )
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();

        Game.NumberUpdateCallsSinceLastPostRender = 0;
        Game.ApplicationHasFocus = true;
        Game.Instance.HasIssuedPauseCommandSinceFocusWasLost = false;

        // The argument true selects the post-render pass. ActuallyRender calls the same method
        // with false.
        DelayedRenderer.RenderAll( true );
    }

    /// <summary>
    /// Example: after a post-render the counter is 0. Two Updates raise it to 2, and a third Update
    /// with no post-render in between finds it above 1, marks the application unfocused and draws
    /// nothing.
    /// </summary>
    private void ActuallyRender()
    {
        if ( Game.GetApplicationShouldActAsIfItDoesNotHaveFocus( false, true ) )
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            return;
        }

        if ( !HasStarted || Game.Instance == null )
            return;

        if ( Game.NumberUpdateCallsSinceLastPostRender > 1 )
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            Game.ApplicationHasFocus = false;
            return;
        }
        Game.NumberUpdateCallsSinceLastPostRender++;

        // FramesPerSecond[0] counts frames in the current wall-clock second. When the second
        // changes, the history shifts one slot towards the end, dropping the oldest value.
        if ( Game.lastUpdateSecond != DateTime.Now.Second ) {
            Game.lastUpdateSecond = DateTime.Now.Second;
            for ( int i = Game.FramesPerSecond.Length - 1; i > 0; i-- )
                Game.FramesPerSecond[i] = Game.FramesPerSecond[i - 1];
            Game.FramesPerSecond[0] = 0;
        }
        Game.FramesPerSecond[0]++;
        float total = 0;
        float divisor = 0;
        int thisOne = 0;
        // Only completed seconds (slot 1 onwards) with a non-zero count are averaged. Example:
        // [30, 60, 0, 58] gives (60+58)/2 = 59.
        for ( int i = 1; i < Game.FramesPerSecond.Length; i++ ) {
            thisOne = Game.FramesPerSecond[i];
            if ( thisOne == 0 )
                continue;
            total += thisOne;
            divisor++;
        }
        if ( divisor > 0 )
            Game.AverageFramesPerSecond = total / divisor;

        DelayedRenderer.RenderAll( false );
    }

    void OnApplicationPause()
    {
    }

    /// <summary>
    /// Resetting the OnGUI counter makes input reading wait for more than 20 GUI calls again, and
    /// any held input is cleared.
    /// </summary>
    void OnApplicationFocus()
    {
        Game.ApplicationHasFocus = true;
        Game.OnGUICallsSinceApplicationLastGotFocus = 0;
        Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
    }

    void OnApplicationQuit()
    {
        // PreQuitHandling always runs. The teardown below runs only in the editor, and exceptions
        // from clearing the game are ignored there.
        Game.Instance.PreQuitHandling();
        
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            if ( AILoop.Instance != null )
                AILoop.Instance.PerformEditorOnApplicationQuitDuties();
            MapUntangling.StopUntanglingMap();
            try {
                if ( Game.Instance != null )
                    Game.Instance.ClearEntireGame( true, true );
            } catch {
            }
        }
    }
}
