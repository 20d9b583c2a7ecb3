// Stands in for the game engine (UnityEngine): keyboard and mouse state, set by the host from its
// script each frame. Mouse buttons are the keys Mouse0, Mouse1...
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>Pixels from the bottom left of the screen.</summary>
        public static Vector3 mousePosition { get; internal set; }

        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Released = new HashSet<KeyCode>();

        public static bool GetKey( KeyCode key ) { return Held.Contains( key ); }
        public static bool GetKeyDown( KeyCode key ) { return Pressed.Contains( key ); }
        public static bool GetKeyUp( KeyCode key ) { return Released.Contains( key ); }

        public static bool GetMouseButton( int button ) { return GetKey( KeyCode.Mouse0 + button ); }
        public static bool GetMouseButtonDown( int button ) { return GetKeyDown( KeyCode.Mouse0 + button ); }
        public static bool GetMouseButtonUp( int button ) { return GetKeyUp( KeyCode.Mouse0 + button ); }

        /// <summary>Every key and button reads as up until pressed again.</summary>
        public static void ResetInputAxes()
        {
            Held.Clear();
            Pressed.Clear();
            Released.Clear();
        }

        internal static void Press( KeyCode key )
        {
            Held.Add( key );
            Pressed.Add( key );
        }

        internal static void Release( KeyCode key )
        {
            Held.Remove( key );
            Released.Add( key );
        }

        /// <summary>Called at the end of each frame: presses and releases last one frame.</summary>
        internal static void EndFrame()
        {
            Pressed.Clear();
            Released.Clear();
        }

        internal static void Reset()
        {
            ResetInputAxes();
            mousePosition = Vector3.zero;
        }
    }
}
