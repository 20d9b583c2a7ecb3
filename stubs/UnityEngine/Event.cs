// Stands in for the game engine (UnityEngine): the GUI event that OnGUI is called for. The host
// makes one for each pass: Layout, the script's input events, then Repaint.
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; internal set; }

        internal Event( EventType type )
        {
            this.type = type;
            rawType = type;
        }

        /// <summary>Set to Used once a control has taken the event.</summary>
        public EventType type { get; set; }

        /// <summary>The type the event was made with, whatever type says now.</summary>
        public EventType rawType { get; private set; }

        /// <summary>Pixels from the top left of the screen.</summary>
        public Vector2 mousePosition { get; internal set; }
        public Vector2 delta { get; internal set; }
        public int button { get; internal set; }
        public int clickCount { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public char character { get; internal set; }
        public EventModifiers modifiers { get; internal set; }

        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp; } }
    }
}
