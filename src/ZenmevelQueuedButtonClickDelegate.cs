/// <summary>
/// Lets a parameterless click handler wait in the click queue; Execute calls it, and throws if it
/// was given null.
/// </summary>
public class ZenmevelQueuedButtonClickDelegate : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelButtonClickDelegate clickDelegate;

    public ZenmevelQueuedButtonClickDelegate( ZenmevelButtonClickDelegate Delegate )
    {
        this.clickDelegate = Delegate;
    }

    public override void Execute()
    {
        this.clickDelegate();
    }
}
