/// <summary>
/// Menu item that shows a fixed text and, on a click of any kind, passes the click data to the
/// delegate given at construction; with a null delegate, clicks do nothing.
/// </summary>
public class ClickDelegateContextMenuItem : ContextMenuItem
{
    private readonly ContextMenuClickDelegate clickDelegate;
    public string DisplayText;

    public ClickDelegateContextMenuItem(ContextMenuClickDelegate ClickDelegate, string DisplayText)
    {
        clickDelegate = ClickDelegate;
        this.DisplayText = DisplayText;
    }

    public override void HandleClick(ContextMenuClickData ClickData)
    {
        if (clickDelegate != null)
            clickDelegate(ClickData);
    }

    public override string GetStringForDisplay()
    {
        return DisplayText;
    }
}
