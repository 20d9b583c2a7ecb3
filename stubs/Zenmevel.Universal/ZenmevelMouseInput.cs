// Stands in for the maker's mouse tracker outside the GUI: the game feeds it the cursor's screen point
// each frame (Update), reads it back as a screen or world point and whether it is over a GUI window,
// keeps the held-button flags, and
// asks which button the current engine mouse event is for (UnityEngine.Event).
using System;

public enum ClickType
{
    Unrecognized,
    Left,
    Right,
    Middle
}

public class ZenmevelMouseInput
{
    public static readonly ZenmevelMouseInput NonGUIInstance = new ZenmevelMouseInput();

    /// <summary>Turns a screen point into a world point; the game sets it to its own camera transform.
    /// While it is unset, the world point is the screen point.</summary>
    public static Func<ZenmevelPoint, ZenmevelPoint> ScreenToWorldPoint = null;

    public ZenmevelPoint ScreenPoint = ZenmevelPoint.Create( 0, 0 );
    public ZenmevelPoint WorldPoint { get { return ScreenToWorldPoint == null ? ScreenPoint : ScreenToWorldPoint( ScreenPoint ); } }

    /// <summary>Tells whether a screen point is over a shown GUI window; the game sets it to its GUI's
    /// own test. While it is unset, no point is.</summary>
    public static Func<ZenmevelPoint, bool> IsPointInsideGUIWindow = null;

    /// <summary>Whether the cursor was over a shown GUI window at the last Update; Update moves the
    /// previous answer into PreviousUpdateWasInsideGUIWindow.</summary>
    public bool InsideGUIWindow = false;
    public bool PreviousUpdateWasInsideGUIWindow = false;

    public bool LeftBeingHeldDown = false;
    public bool RightBeingHeldDown = false;
    public bool MiddleBeingHeldDown = false;

    public void Update( int ScreenX, int ScreenY )
    {
        ScreenPoint = ZenmevelPoint.Create( ScreenX, ScreenY );
        PreviousUpdateWasInsideGUIWindow = InsideGUIWindow;
        InsideGUIWindow = IsPointInsideGUIWindow != null && IsPointInsideGUIWindow( ScreenPoint );
    }

    /// <summary>The button of the engine's current mouse event: 0 left, 1 right, 2 middle.</summary>
    public ClickType ForGUI_GetClickType()
    {
        UnityEngine.Event current = UnityEngine.Event.current;
        if ( current == null ) return ClickType.Unrecognized;
        switch ( current.button )
        {
            case 0: return ClickType.Left;
            case 1: return ClickType.Right;
            case 2: return ClickType.Middle;
            default: return ClickType.Unrecognized;
        }
    }
}
