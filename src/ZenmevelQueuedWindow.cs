using UnityEngine;

/// <summary>
/// A box queued for drawing in one OnGUI pass: ZenmevelGUIManager draws the box in its tier and
/// then calls the content delegate with the box's top-left corner.
/// </summary>
public class ZenmevelQueuedWindow
{
    public Rect Bounds;
    public WindowOrderTier OrderTier;
    public GUIStyle Style;
    public ZenmevelQueuedWindowDelegate ContentGenerationDelegate;
    public AbstractZenmevelWindow WindowObject;
    public bool ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = false;

    public static ZenmevelQueuedWindow Create( Rect Bounds, WindowOrderTier OrderTier, GUIStyle Style, ZenmevelQueuedWindowDelegate ContentGenerationDelegate, AbstractZenmevelWindow WindowObject )
    {
        ZenmevelQueuedWindow window = new ZenmevelQueuedWindow();
        window.Bounds = Bounds;
        window.OrderTier = OrderTier;
        window.Style = Style;
        window.ContentGenerationDelegate = ContentGenerationDelegate;
        window.WindowObject = WindowObject;
        return window;
    }
}
