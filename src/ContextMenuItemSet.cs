/*
 * Typed base for menu item sets: PopulateButtonSet always calls Refresh first, then, when Refresh
 * reports a change or a full refresh is forced, replaces the button set's items with MenuItems in
 * order.
 */
using System.Collections.Generic;

public abstract class ContextMenuItemSet<ItemType> : ContextMenuItemSet where ItemType : ContextMenuItem
{
    public readonly List<ItemType> MenuItems = new List<ItemType>();

	public override void PopulateButtonSet( ZenmevelButtonSet<ContextMenuItem> ButtonSet, bool ForceFullRefresh )
    {
        if (this.Refresh(ForceFullRefresh) || ForceFullRefresh)
        {
            ButtonSet.ClearItems();
            foreach (ItemType menuItem in this.MenuItems)
            {
                ButtonSet.AddItem( menuItem );
            }
        }
    }
}
