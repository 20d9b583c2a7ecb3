/// <summary>
/// A click or selection handler that a control has caught during drawing, kept by
/// ZenmevelGUIManager and run once the whole GUI pass is drawn.
/// </summary>
public abstract class ZenmevelQueuedClickDelegate
{
    public abstract void Execute();
}
