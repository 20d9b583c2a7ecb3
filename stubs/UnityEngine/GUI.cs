// Stands in for the game engine (UnityEngine): the immediate-mode GUI. Nothing is drawn; during a
// Repaint each control's text and screen rect are recorded, and the controls answer the host's
// scripted events: a button or toggle takes a mouse-up inside its rect, a text field takes typed
// characters while it has focus.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>A control drawn in the last Repaint: its text and rect in screen pixels.</summary>
        internal struct DrawnControl
        {
            public string Text;
            public Rect Rect;
        }

        internal static readonly List<DrawnControl> Drawn = new List<DrawnControl>();

        private static GUISkin currentSkin;
        private static string nextControlName;
        private static string focusedControlName;
        private static Vector2 lastMouseDown = new Vector2( -1f, -1f );

        // Each open scroll view: the screen offset of its content and the visible screen area.
        private static readonly Stack<Vector2> offsets = new Stack<Vector2>();
        private static readonly Stack<Rect> clips = new Stack<Rect>();
        private static Rect screen;

        public static int depth { get; set; }

        public static GUISkin skin
        {
            get { return currentSkin ?? ( currentSkin = new GUISkin() ); }
            set { currentSkin = value; }
        }

        internal static string FocusedControlName { get { return focusedControlName; } }

        /// <summary>The text is recorded where it shows: a line longer than the rect runs on past its right edge.</summary>
        public static void Label( Rect position, string text, GUIStyle style )
        {
            if ( style != null )
                position.width = Math.Max( position.width, style.CalcSize( new GUIContent { text = text } ).x );
            Control( position, text );
        }

        public static void Box( Rect position, string text, GUIStyle style )
        {
            Control( position, text );
        }

        public static bool Button( Rect position, string text )
        {
            Control( position, text );
            return TakeClick( position );
        }

        public static bool Button( Rect position, string text, GUIStyle style )
        {
            return Button( position, text );
        }

        /// <summary>The check box is recorded as "[x]" or "[ ]" before the text.</summary>
        public static bool Toggle( Rect position, bool value, string text )
        {
            Control( position, ( value ? "[x] " : "[ ] " ) + text );
            return TakeClick( position ) ? !value : value;
        }

        public static string TextField( Rect position, string text )
        {
            return Field( position, text, null );
        }

        public static string PasswordField( Rect position, string password, char maskChar )
        {
            return Field( position, password, maskChar );
        }

        public static void DrawTexture( Rect position, Texture image ) { }
        public static void DrawTexture( Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend ) { }

        public static void SetNextControlName( string name )
        {
            nextControlName = name;
        }

        public static void FocusControl( string name )
        {
            focusedControlName = name;
        }

        /// <summary>Controls drawn until EndScrollView are placed at Position, shifted by ScrollPosition
        /// (kept between 0 and the part of ViewRect that does not fit), and only what falls inside
        /// Position is seen or clicked.</summary>
        public static Vector2 BeginScrollView( Rect position, Vector2 scrollPosition, Rect viewRect,
                                               bool alwaysShowHorizontal, bool alwaysShowVertical )
        {
            scrollPosition.x = Math.Max( 0f, Math.Min( scrollPosition.x, viewRect.width - position.width ) );
            scrollPosition.y = Math.Max( 0f, Math.Min( scrollPosition.y, viewRect.height - position.height ) );
            Rect onScreen = ToScreen( position );
            offsets.Push( new Vector2( onScreen.x - scrollPosition.x, onScreen.y - scrollPosition.y ) );
            clips.Push( Intersect( onScreen, clips.Peek() ) );
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if ( offsets.Count > 1 )
            {
                offsets.Pop();
                clips.Pop();
            }
        }

        /// <summary>Called by the host before each OnGUI pass.</summary>
        internal static void BeginPass( Event e, int screenWidth, int screenHeight )
        {
            Event.current = e;
            screen = new Rect( 0f, 0f, screenWidth, screenHeight );
            offsets.Clear();
            clips.Clear();
            offsets.Push( new Vector2( 0f, 0f ) );
            clips.Push( screen );
            nextControlName = null;
            if ( e.rawType == EventType.Repaint )
                Drawn.Clear();
            if ( e.rawType == EventType.MouseDown )
                lastMouseDown = e.mousePosition;
        }

        internal static void Reset()
        {
            Drawn.Clear();
            currentSkin = null;
            nextControlName = null;
            focusedControlName = null;
            lastMouseDown = new Vector2( -1f, -1f );
            depth = 0;
        }

        private static string Field( Rect position, string text, char? mask )
        {
            string name = nextControlName;
            Event e = Event.current;
            if ( e.type == EventType.MouseDown && IsUnderMouse( position ) )
                focusedControlName = name;
            bool hasFocus = name != null ? name == focusedControlName : ToScreen( position ).Contains( lastMouseDown );
            if ( hasFocus && e.type == EventType.KeyDown )
            {
                if ( e.character >= ' ' )
                {
                    text += e.character;
                    e.type = EventType.Used;
                }
                else if ( e.keyCode == KeyCode.Backspace && text.Length > 0 )
                {
                    text = text.Substring( 0, text.Length - 1 );
                    e.type = EventType.Used;
                }
            }
            Control( position, mask.HasValue ? new string( mask.Value, text.Length ) : text );
            return text;
        }

        private static void Control( Rect position, string text )
        {
            nextControlName = null;
            if ( Event.current.rawType != EventType.Repaint )
                return;
            Rect onScreen = ToScreen( position );
            if ( Intersect( onScreen, clips.Peek() ).width > 0f )
                Drawn.Add( new DrawnControl { Text = text ?? "", Rect = onScreen } );
        }

        private static bool TakeClick( Rect position )
        {
            Event e = Event.current;
            if ( e.type != EventType.MouseUp || !IsUnderMouse( position ) )
                return false;
            e.type = EventType.Used;
            return true;
        }

        private static bool IsUnderMouse( Rect position )
        {
            Vector2 mouse = Event.current.mousePosition;
            return clips.Peek().Contains( mouse ) && ToScreen( position ).Contains( mouse );
        }

        private static Rect ToScreen( Rect r )
        {
            Vector2 o = offsets.Peek();
            return new Rect( r.x + o.x, r.y + o.y, r.width, r.height );
        }

        private static Rect Intersect( Rect a, Rect b )
        {
            float x = Math.Max( a.xMin, b.xMin ), y = Math.Max( a.yMin, b.yMin );
            float w = Math.Min( a.xMax, b.xMax ) - x, h = Math.Min( a.yMax, b.yMax ) - y;
            return w > 0f && h > 0f ? new Rect( x, y, w, h ) : new Rect( x, y, 0f, 0f );
        }
    }

    public static class GUIUtility
    {
        private static readonly Dictionary<Type, object> stateObjects = new Dictionary<Type, object>();

        /// <summary>Nonzero while a named control has keyboard focus.</summary>
        public static int keyboardControl { get { return GUI.FocusedControlName == null ? 0 : 1; } }

        public static object GetStateObject( Type t, int controlID )
        {
            object state;
            if ( !stateObjects.TryGetValue( t, out state ) )
                stateObjects[t] = state = Activator.CreateInstance( t );
            return state;
        }
    }

    public class TextEditor
    {
        /// <summary>Typing always goes at the end of the text here, so there is no cursor to move.</summary>
        public void MoveTextEnd() { }
    }
}
