// The host's part of the game engine (UnityEngine): builds the scene the game looks up, calls the
// script messages the way the engine does, and runs the frames, driven by a script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host
{
    public const int ScreenWidth = 1920;
    public const int ScreenHeight = 1080;
    private const float FrameSeconds = 1f / 60f;

    /// <summary>Exceptions that escaped a script message in the last run (the engine logs them and goes on).</summary>
    public static readonly List<string> Errors = new List<string>();

    private static int frame;
    private static int frameLimit;
    private static Vector2 mouse;
    private static TextWriter output;
    private static StringBuilder screenText;
    private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

    /// <summary>
    /// Starts the game and runs its frames until Application.Quit, the script's quit, or Frames
    /// frames (no limit when negative). Script holds one command a line: wait N, waitfor SECONDS TEXT, click TEXT,
    /// clickat X Y [right], move X Y (the mouse, for a frame), drag X1 Y1 X2 Y2 (the left button), wheel N, type TEXT, key NAME[+NAME...], hold NAME, release NAME, screen, quit. Returns what the screen commands printed, which is also
    /// written to Echo when given.
    /// </summary>
    public static string Run( string script, int frames = -1, TextWriter echo = null )
    {
        GameObject.Scene.Clear();
        Application.Reset();
        Time.Reset();
        Input.Reset();
        GUI.Reset();
        Errors.Clear();
        frame = 0;
        frameLimit = frames;
        mouse = new Vector2( 0f, 0f );
        output = echo;
        screenText = new StringBuilder();

        BuildScene();
        SendToAll( "OnEnable" );
        SendToAll( "Start" );

        foreach ( string rawLine in ( script ?? "" ).Split( '\n' ) )
        {
            string line = rawLine.Trim();
            if ( line.Length == 0 )
                continue;
            if ( !RunCommand( line ) )
                break;
        }
        while ( !IsDone() && Frame() ) { }

        SendToAll( "OnApplicationQuit" );
        return screenText.ToString();
    }

    private static void BuildScene()
    {
        new GameObject( "audio" ).AddComponent<AudioSource>();

        GameObject cameraObject = new GameObject( "Main Camera" );
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.pixelWidth = ScreenWidth;
        camera.pixelHeight = ScreenHeight;
        MainCameraLogic logic = cameraObject.AddComponent<MainCameraLogic>();
        // The scene's settings for the script: a style for each text style and the skin.
        foreach ( FieldInfo field in typeof( MainCameraLogic ).GetFields( BindingFlags.Public | BindingFlags.Instance ) )
            if ( field.FieldType == typeof( GUIStyle ) )
                field.SetValue( logic, new GUIStyle() );
        GUIStyle[] customStyles = new GUIStyle[10];
        for ( int i = 0; i < customStyles.Length; i++ )
            customStyles[i] = new GUIStyle();
        logic.CurrentSkin = new GUISkin { name = "Skin", customStyles = customStyles };
    }

    /// <summary>Runs one command; false once the run is over.</summary>
    private static bool RunCommand( string line )
    {
        int space = line.IndexOf( ' ' );
        string command = space < 0 ? line : line.Substring( 0, space );
        string argument = space < 0 ? "" : line.Substring( space + 1 ).Trim();
        switch ( command )
        {
            case "wait":
                for ( int i = int.Parse( argument, CultureInfo.InvariantCulture ); i > 0; i-- )
                    if ( !Frame() )
                        return false;
                return true;
            case "waitms":
                // waitms N: frames for N milliseconds of real time, for what the game times by the
                // clock rather than by frames.
                return FramesUntil( DateTime.Now.AddMilliseconds( int.Parse( argument, CultureInfo.InvariantCulture ) ), () => false );
            case "waitfor":
                // waitfor N TEXT: frames until a control showing TEXT is drawn, at most N seconds of
                // real time (another program may be what it waits on).
                int split = argument.IndexOf( ' ' );
                return FramesUntil( DateTime.Now.AddSeconds( double.Parse( argument.Substring( 0, split ), CultureInfo.InvariantCulture ) ),
                    () => GUI.Drawn.Exists( c => c.Text.Contains( argument.Substring( split + 1 ) ) ) );
            case "click":
                return Click( argument );
            case "clickat":
            case "move":
                string[] xy = argument.Split( ' ' );
                Vector2 point = new Vector2( float.Parse( xy[0], CultureInfo.InvariantCulture ), float.Parse( xy[1], CultureInfo.InvariantCulture ) );
                if ( command == "clickat" )
                    return ClickAt( point, xy.Length > 2 && xy[2] == "right" ? 1 : 0 );
                mouse = point;
                return Frame();
            case "drag":
                float[] ends = Array.ConvertAll( argument.Split( ' ' ), v => float.Parse( v, CultureInfo.InvariantCulture ) );
                return ClickAt( new Vector2( ends[0], ends[1] ), 0, new Vector2( ends[2], ends[3] ) );
            case "wheel":
                // wheel N: N notches of the mouse wheel at the mouse, a frame each; towards the
                // user (the engine's positive delta.y) when N is positive.
                int notches = int.Parse( argument, CultureInfo.InvariantCulture );
                for ( int i = 0; i < Math.Abs( notches ); i++ )
                {
                    UnityEngine.Event scroll = MakeEvent( EventType.ScrollWheel, KeyCode.None, '\0' );
                    scroll.delta = new Vector2( 0f, Math.Sign( notches ) );
                    if ( !Frame( scroll ) )
                        return false;
                }
                return true;
            case "type":
                List<UnityEngine.Event> typed = new List<UnityEngine.Event>();
                foreach ( char c in argument )
                    typed.Add( MakeEvent( EventType.KeyDown, KeyCode.None, c ) );
                return Frame( typed.ToArray() );
            case "key":
                // NAME+NAME holds the first keys down from a frame before the last is pressed
                // (LeftControl+Alpha1).
                KeyCode[] keys = Array.ConvertAll( argument.Split( '+' ), k => (KeyCode)Enum.Parse( typeof( KeyCode ), k ) );
                KeyCode key = keys[keys.Length - 1];
                foreach ( KeyCode held in keys )
                    if ( held != key )
                        Input.Press( held );
                if ( keys.Length > 1 && !Frame() )
                    return false;
                Input.Press( key );
                if ( !Frame( MakeEvent( EventType.KeyDown, key, '\0' ) ) )
                    return false;
                foreach ( KeyCode held in keys )
                    Input.Release( held );
                return Frame( MakeEvent( EventType.KeyUp, key, '\0' ) );
            case "hold":
            case "release":
                // hold NAME keeps a key down (a click made with it held) until release NAME.
                KeyCode heldKey = (KeyCode)Enum.Parse( typeof( KeyCode ), argument );
                if ( command == "hold" )
                    Input.Press( heldKey );
                else
                    Input.Release( heldKey );
                return Frame();
            case "screen":
                Print( "screen (frame " + frame + ")" );
                foreach ( GUI.DrawnControl control in GUI.Drawn )
                    if ( control.Text.Length > 0 )
                        Print( string.Format( CultureInfo.InvariantCulture, "  [{0},{1} {2}x{3}] {4}",
                            control.Rect.x, control.Rect.y, control.Rect.width, control.Rect.height,
                            control.Text.Replace( "\n", "\\n" ) ) );
                return true;
            case "quit":
                Application.Quit();
                return false;
            default:
                throw new ArgumentException( "unknown script command: " + line );
        }
    }

    /// <summary>Moves the mouse to the centre of the control last drawn whose text contains Text,
    /// then presses and releases the left button there, a frame each.</summary>
    private static bool Click( string text )
    {
        int found = GUI.Drawn.FindLastIndex( c => c.Text.Contains( text ) );
        if ( found < 0 )
            throw new InvalidOperationException( "click: nothing on screen shows '" + text + "'" );
        Rect r = GUI.Drawn[found].Rect;
        return ClickAt( new Vector2( r.x + r.width / 2f, r.y + r.height / 2f ) );
    }

    /// <summary>Moves the mouse to Point (screen pixels from the top left), then presses and
    /// releases Button there (0 left, 1 right), a frame each; with ReleaseAt, the mouse is dragged
    /// there for a frame before the release.</summary>
    private static bool ClickAt( Vector2 point, int button = 0, Vector2? releaseAt = null )
    {
        mouse = point;
        if ( !Frame() )
            return false;
        Input.Press( KeyCode.Mouse0 + button );
        UnityEngine.Event down = MakeEvent( EventType.MouseDown, KeyCode.None, '\0' );
        down.button = button;
        if ( !Frame( down ) )
            return false;
        mouse = releaseAt ?? point;
        if ( releaseAt.HasValue && !Frame() )
            return false;
        Input.Release( KeyCode.Mouse0 + button );
        UnityEngine.Event up = MakeEvent( EventType.MouseUp, KeyCode.None, '\0' );
        up.button = button;
        return Frame( up );
    }

    private static UnityEngine.Event MakeEvent( EventType type, KeyCode key, char character )
    {
        UnityEngine.Event e = new UnityEngine.Event( type );
        e.mousePosition = mouse;
        e.keyCode = key;
        e.character = character;
        if ( type == EventType.MouseDown || type == EventType.MouseUp )
            e.clickCount = 1;
        return e;
    }

    /// <summary>One frame: Update, OnGUI for Layout, the given events and Repaint, then OnPostRender.
    /// False once the run is over.</summary>
    /// <summary>Runs frames until Done holds or the real time Until has come; each frame leaves the
    /// processor a few milliseconds. False when the game quit.</summary>
    private static bool FramesUntil( DateTime Until, Func<bool> Done )
    {
        while ( !Done() && DateTime.Now < Until )
        {
            if ( !Frame() )
                return false;
            System.Threading.Thread.Sleep( 5 );
        }
        return true;
    }

    private static bool Frame( params UnityEngine.Event[] events )
    {
        if ( IsDone() )
            return false;
        Time.Advance( FrameSeconds );
        Input.mousePosition = new Vector3( mouse.x, ScreenHeight - mouse.y, 0f );

        SendToAll( "Update" );
        OnGUI( MakeEvent( EventType.Layout, KeyCode.None, '\0' ) );
        foreach ( UnityEngine.Event e in events )
            OnGUI( e );
        OnGUI( MakeEvent( EventType.Repaint, KeyCode.None, '\0' ) );
        SendToAll( "OnPostRender" );

        Input.EndFrame();
        frame++;
        return !IsDone();
    }

    private static void OnGUI( UnityEngine.Event e )
    {
        GUI.BeginPass( e, ScreenWidth, ScreenHeight );
        SendToAll( "OnGUI" );
    }

    private static bool IsDone()
    {
        return Application.IsQuitting || ( frameLimit >= 0 && frame >= frameLimit );
    }

    /// <summary>Calls the parameterless message Name on every script in the scene that has it,
    /// public or private. An exception is logged as the engine does, and the run goes on.</summary>
    private static void SendToAll( string name )
    {
        foreach ( GameObject go in GameObject.Scene.ToArray() )
            foreach ( Component component in go.Components.ToArray() )
            {
                if ( !( component is MonoBehaviour ) )
                    continue;
                MethodInfo method = FindMessage( component.GetType(), name );
                if ( method == null )
                    continue;
                try
                {
                    method.Invoke( component, null );
                }
                catch ( TargetInvocationException e )
                {
                    Errors.Add( name + ": " + e.InnerException );
                    Application.ReportException( e.InnerException );
                }
            }
    }

    private static MethodInfo FindMessage( Type type, string name )
    {
        string key = type.FullName + "." + name;
        MethodInfo method;
        if ( messages.TryGetValue( key, out method ) )
            return method;
        for ( Type t = type; t != null && method == null; t = t.BaseType )
            method = t.GetMethod( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                  null, Type.EmptyTypes, null );
        messages[key] = method;
        return method;
    }

    private static void Print( string line )
    {
        screenText.AppendLine( line );
        if ( output != null )
            output.WriteLine( line );
    }
}
