/// <summary>
/// Adapts a legacy listbox item to the context menu: its text is the label, and a click passes the
/// left-click flag to the item, clearing the popup listbox when the item reports success.
/// </summary>
public class LegacyPopupListboxContextMenuItem : ContextMenuItem
{
    private readonly GameListboxItem internalItem;

    public LegacyPopupListboxContextMenuItem(GameListboxItem Item)
    {
        this.internalItem = Item;
    }

    public override void HandleClick(ContextMenuClickData ClickData)
    {
        bool result = this.internalItem.DoTypeClicked(ClickData.IsLeftClick);
        if (result)
        {
            Game.Instance.PopupListbox.ClearItems();
        }
    }

    public override string GetStringForDisplay()
    {
        return this.internalItem.Text;
    }
}
