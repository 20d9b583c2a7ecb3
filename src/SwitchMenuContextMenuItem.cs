/// <summary>
/// Menu item that, on a left click, plays the interface sound and switches the context menu window
/// to the given item set. When that set is null, it hides the window from the next GUI frame. Other
/// clicks do nothing.
/// </summary>
public class SwitchMenuContextMenuItem : ContextMenuItem
{
    private readonly ContextMenuItemSet menuToSwitchTo;
    public string DisplayText;

    public SwitchMenuContextMenuItem(ContextMenuItemSet MenuToSwitchTo, string DisplayText)
    {
        this.menuToSwitchTo = MenuToSwitchTo;
        this.DisplayText = DisplayText;
    }

    public override void HandleClick(ContextMenuClickData ClickData)
    {
        if (ClickData.IsLeftClick)
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            if (this.menuToSwitchTo == null)
                ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
            else
                ContextMenuWindow.Instance.SwitchTo(this.menuToSwitchTo);
        }
    }

    public override string GetStringForDisplay()
    {
        return DisplayText;
    }
}
