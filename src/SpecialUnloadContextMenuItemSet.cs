/*
 * Singleton menu page that lists what the selected transports carry. The first item, with a null
 * type, counts every transported unit; after it comes one item per unit type with that type's
 * count. Refresh recounts on every call, adds items for new types, drops zero-count items and
 * re-sorts whenever the list changed. It always returns true.
 */
using System;
using System.Collections.Generic;

public class SpecialUnloadContextMenuItemSet : ContextMenuItemSet<SpecialUnloadContextMenuItem>
{
    public static readonly SpecialUnloadContextMenuItemSet Instance = new SpecialUnloadContextMenuItemSet();
    private bool needsFullRefresh = true;

    private SpecialUnloadContextMenuItemSet()
    {
        this.InputContext = InputContext.ContextMenu_SpecialUnload;
    }
    private readonly List<ForegroundObject> tempTransportingObjects = new List<ForegroundObject>();
    public override bool Refresh(bool ForceFullRefresh)
    {
        List<ForegroundObject> SelectedShips = Game.Instance.selectedObjs;
        // A null selection, or a selection with no loaded transports, empties the menu.
        if (SelectedShips == null)
        {
            MenuItems.Clear();
            return true;
        }
        tempTransportingObjects.Clear();
        foreach (ForegroundObject FG in SelectedShips)
        {
            if (FG.TransportObjects == null || FG.TransportObjects.Count <= 0) continue;
            tempTransportingObjects.Add(FG);
        }
        if (tempTransportingObjects.Count == 0)
        {
            MenuItems.Clear();
            return true;
        }

        bool HasChanged = false;
        if (needsFullRefresh || ForceFullRefresh)
        {
            MenuItems.Clear();
            MenuItems.Add(new SpecialUnloadContextMenuItem(null));
            HasChanged = true;
        }

        // Counts are recomputed from zero. Index 0 is taken to be the "all" item, which the full
        // refresh adds first and the sort keeps first.
        foreach (SpecialUnloadContextMenuItem EachItem in MenuItems)
        {
            EachItem.TransportedCount = 0;
        }

        bool FoundIt;
        foreach (ForegroundObject FG in tempTransportingObjects)
        {
            foreach (ForegroundObject Transported in FG.TransportObjects)
            {
                MenuItems[0].TransportedCount++;
                // FoundIt stays true when no item from index 1 onward has this unit's type, and
                // that leads to a new item being added.
                FoundIt = true;
                for (int Index = 1; Index < MenuItems.Count; Index++)
                {
                    if (MenuItems[Index].TransportedType.Immutable.Type ==
                        Transported.UnitData.Immutable.Type)
                    {
                        MenuItems[Index].TransportedCount++;
                        FoundIt = false;
                        break;
                    }
                }
                if (FoundIt)
                {
                    MenuItems.Add(new SpecialUnloadContextMenuItem(Transported.UnitData));
                    HasChanged = true;
                }
            }
        }
        tempTransportingObjects.Clear();


        // Walking backwards lets RemoveAt run without shifting items that have not been checked
        // yet.
        for (int Index = MenuItems.Count - 1; Index >= 0; Index--)
        {
            if (MenuItems[Index].TransportedCount != 0) continue;
            MenuItems.RemoveAt(Index);
            HasChanged = true;
        }

        if (HasChanged && MenuItems.Count > 1)
        {
            // The null-type "all" item sorts before everything else. The rest are ordered by
            // string CompareTo on their short names.
            MenuItems.Sort(delegate(SpecialUnloadContextMenuItem Left, SpecialUnloadContextMenuItem Right)
            {
                //keep the "all" at the top
                if (Left.TransportedType  == null)
                {
                    if (Right.TransportedType == null)
                        return 0;
                    else
                        return -1;
                }
                if (Right.TransportedType == null)
                    return 1;
                else
                    return Left.TransportedType.Immutable.ShortName.CompareTo(Right.TransportedType.Immutable.ShortName);
            });
        }
        return true;
    }
}
