/*
 * Builds a popup list of clickable entries, shows it through the shared ContextMenuWindow, and
 * turns a click on an entry into a game action. Callers fill it in three steps. StartAddingItems
 * clears old entries and measures the title, AddItem pushes each entry to the front, and
 * EndAddingItems sets the bounds, marks the list visible and passes the entries to
 * ContextMenuWindow in the order they were added. IsClicked maps a mouse point to an entry by its
 * vertical distance from the popup position and calls that entry's DoTypeClicked, clearing the
 * list when it returns true. Some entry types refill Game.Instance.PopupListbox themselves to show
 * a second-level list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameListbox
{
    /// <summary>
    /// Gates IsClicked and HasMouseOver. EndAddingItems sets it true, and ClearItems sets it false.
    /// </summary>
    public bool IsVisible = false;
    
    /// <summary>
    /// Pixel height of one row, used both for the height of the bounds and for turning a click
    /// offset into an entry index.
    /// </summary>
    public const int ITEM_HEIGHT = 16;
    /// <summary>
    /// Cached rectangle that only RecalculateBounds refreshes, so it goes stale when Items or
    /// popupPosition change until that is called.
    /// </summary>
    private ZenmevelRectangle bounds;
    /// <summary>
    /// Anchor of the list. The bounds run from this Y minus the total row height up to this Y, and
    /// row indices are counted from this Y.
    /// </summary>
    private ZenmevelPoint popupPosition;
    public string Title = "";
    public int TitleWidth = 0;
    public List<GameListboxItem> Items;

    /// <summary>
    /// Set by every StartAddingItems call, including those made when one entry opens a second list.
    /// </summary>
    public IGameButton ButtonThatSpawnedThisListbox = null;
    /// <summary>
    /// Set by the ExecuteDelegate entry type to the delegate it has just run.
    /// </summary>
    public ZenmevelProcedureDelegate DelegateThatSpawnedThisListbox = null;

    public GameListbox()
    {
        this.Items = new List<GameListboxItem>();
    }

    public void StartAddingItems(string Title, IGameButton SpawningButton)
    {
        StartAddingItems(Title, true, SpawningButton);
    }
    /// <summary>
    /// When ClearSelected is true and a current planet exists, every local player unit on it is
    /// deselected before the list is rebuilt.
    /// </summary>
    public void StartAddingItems(string Title, bool ClearSelected, IGameButton SpawningButton)
    {
        if (ClearSelected && Game.Instance.LocalCurrentPlanetNonSim != null)
        {
            foreach (ForegroundObject obj in Game.Instance.LocalCurrentPlanetNonSim.FgPlayerUnits)
                obj.IsSelectedNonSim = false;
        }
        this.ClearItems();
        this.Title = Title;
        // Measured with the same SmallInfo font as the entries, so RecalculateBounds can use it as
        // the minimum width.
        this.TitleWidth = Game.Instance.renderer.MeasureGUIText(this.Title, FontType.SmallInfo).Width;
        this.ButtonThatSpawnedThisListbox = SpawningButton;
    }

    public void ClearItems()
    {
        this.IsVisible = false;
        this.Items.Clear();
        // Hiding the list also stops the forwarded context menu from being drawn on the next GUI
        // frame.
        ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
    }

    public void AddItem(GameListboxItem Item)
    {
        // For example, adding A and then B leaves Items as [B, A], so Items[0] is always the most
        // recently added entry.
        this.Items.Insert(0, Item); //because it is based on a stack, things like title and sorting need to be added in reverse
    }

    public void EndAddingItems(ZenmevelPoint PopupPosition, bool ShouldSnapToTopOfGlobalGameButtonWindow)
    {
        popupPosition = PopupPosition;
        RecalculateBounds();
        IsVisible = true;
        // Walking Items from last to first restores the order in which entries were added: with
        // Items [B, A], the menu receives A and then B.
        tempContextMenuItemList.Clear();
        for (int i = Items.Count - 1; i >= 0; i--)
            tempContextMenuItemList.Add(new LegacyPopupListboxContextMenuItem(Items[i]));

        // Y starts 5 above ActualHeight and is replaced by 10 above yMin of each Global button
        // window found, so if there are several, the last one wins. The bounds are then
        // recalculated so that clicks match the snapped position.
        if (ShouldSnapToTopOfGlobalGameButtonWindow)
        {
            int YToUse = Game.Instance.ActualHeight - 5;
            foreach (GameButtonWindow gbw in GameButtonWindow.Instances)
            {
                if (gbw.GameButtonCategory == GameButtonCategory.Global)
                {
                    YToUse = (int)(gbw.Bounds.yMin - 10);
                }
            }
            popupPosition.Y = YToUse;
            RecalculateBounds();
            ContextMenuWindow.Instance.Show(popupPosition.X, popupPosition.Y, tempContextMenuItemList, true);
        }
        else
        {
            ContextMenuWindow.Instance.Show(popupPosition.X, popupPosition.Y, tempContextMenuItemList, true);
        }
    }
    public ZenmevelRectangle Bounds
    {
        get
        {
            return bounds;
        }
    }
    public void RecalculateBounds()
    {
        int widthToUse = TitleWidth;
        foreach (GameListboxItem item in this.Items)
            if (item.TextWidth > widthToUse)
                widthToUse = item.TextWidth;
        // Example: TitleWidth 40 and entries of width 30 and 55 give width 55. Three entries at
        // popup Y 300 give a rectangle starting at Y 252 with height 48.
        this.bounds = ZenmevelRectangle.Create(popupPosition.X, popupPosition.Y - (Items.Count * ITEM_HEIGHT) , widthToUse, Items.Count * ITEM_HEIGHT);
    }
    /// <summary>
    /// Static, so every GameListbox shares this one list. EndAddingItems clears it before each
    /// fill.
    /// </summary>
    private static readonly List<ContextMenuItem> tempContextMenuItemList = new List<ContextMenuItem>(); //was always cleared out immediately before use, but let's recycle to avoid randomgarbage

    public bool IsClicked(ZenmevelPoint MousePoint, bool IsLeftClick)
    {        
        if (!this.IsVisible) return false;
        if (!this.Bounds.ContainsPoint(MousePoint)) return false;

        //this is now sure to be a real click
        int yDiff = this.popupPosition.Y - MousePoint.Y;
        // Example: popup Y 300 and mouse Y 270 give 30 / 16 = 1, so Items[1] is chosen. The range
        // check rejects offsets that fall outside the entries.
        int listItem = yDiff / ITEM_HEIGHT;
        if (listItem >= 0 && listItem < this.Items.Count)
        {
            // A true result from the entry closes the list. A false result leaves it open, either
            // because the entry wants it kept or because the entry rebuilt it.
            if (this.Items[listItem].DoTypeClicked(IsLeftClick))
                this.ClearItems();
            // The click counts as handled even when the list stays open.
            return true;
        }
            
        return false;
    }
    /// <summary>
    /// Runs the same visibility and bounds tests as IsClicked but takes no action, so callers can
    /// tell whether the pointer is over the list.
    /// </summary>
    public bool HasMouseOver(ZenmevelPoint MousePoint)
    {
        if (!this.IsVisible) return false;
        if (!this.Bounds.ContainsPoint(MousePoint)) return false;

        return true;
    }

    public void Render( UnityRenderer R )
    {

    }
}

/// <summary>
/// One row of the list. Type decides how DoTypeClicked casts RelatedObject and RelatedObject2, so
/// the objects passed in must match the chosen type.
/// </summary>
public class GameListboxItem
{
    public string Text = "";
    public int TextWidth;
    public ListboxItemType Type;
    public object RelatedObject;
    public object RelatedObject2;
    public GameListboxItem(ListboxItemType Type, object RelatedObject, string Text)
    {
        this.Type = Type;
        this.RelatedObject = RelatedObject;
        this.Text = Text;
        // Width is measured once here, so any later change to Text does not update TextWidth.
        this.TextWidth = Game.Instance.renderer.MeasureGUIText(this.Text, FontType.SmallInfo).Width;
    }
    public GameListboxItem(ListboxItemType Type, object RelatedObject, object RelatedObject2, string Text)
    {
        this.Type = Type;
        this.RelatedObject = RelatedObject;
        this.RelatedObject2 = RelatedObject2;
        this.Text = Text;
        this.TextWidth = Game.Instance.renderer.MeasureGUIText(this.Text, FontType.SmallInfo).Width;
    }
    /// <summary>
    /// Performs the action for this entry's Type and returns whether the owning list should close.
    /// Cases that break out of the switch return true.
    /// </summary>
    public bool DoTypeClicked(bool IsLeftClick)
    {
        switch (this.Type)
        {
            case ListboxItemType.GotoShip:
                ForegroundObject unit = (ForegroundObject)this.RelatedObject;
                // With the batch key held, this pauses or unpauses the unit and keeps the list
                // open. Otherwise it moves to the unit and closes the list only if
                // InputHelper_GotoUnit succeeds.
                if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Info_TriggerBatchOperation])
                {
                    unit.InputHelper_TogglePauseOnUnit();
                    return false;
                }
                else
                {
                    if (!unit.InputHelper_GotoUnit())
                        return false; //don't close the box
                }
                break;
            case ListboxItemType.GiftShips:
                Player otherPlayer = (Player)this.RelatedObject;
                ConfirmPopup.Instance.Show(Language.Current.GetValue("ReallyGift"), otherPlayer.GiftingToCallback, null);
                break;
            case ListboxItemType.SelectShipType:
                ForegroundObjectType type = (ForegroundObjectType)this.RelatedObject;
                ForegroundUnitType fut = DatabaseContent.UnitTypes[(int)type];
                List<ForegroundObject> unitsToCheck = Game.Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
                // A left click keeps only the selected units that match: by ShipType when the
                // batch key is held and the unit type is known, otherwise by exact Type. A right
                // click instead deselects the units of this Type.
                foreach (ForegroundObject obj in unitsToCheck)
                {
                    if (IsLeftClick)
                    {
                        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Info_TriggerBatchOperation] && fut != null)
                        {
                            if (obj.IsSelectedNonSim && obj.UnitData.Immutable.ShipType != fut.Immutable.ShipType)
                                obj.IsSelectedNonSim = false;
                        }
                        else
                        {
                            if (obj.IsSelectedNonSim && obj.UnitData.Immutable.Type != type)
                                obj.IsSelectedNonSim = false;
                        }
                    }
                    else
                    {
                        if (obj.IsSelectedNonSim && obj.UnitData.Immutable.Type == type)
                            obj.IsSelectedNonSim = false;
                    }
                }
                // With the batch key held, the list is hidden and emptied, then the button in
                // RelatedObject2 is clicked again. The method returns false because the list is
                // already cleared.
                if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Info_TriggerBatchOperation])
                {
                    Game.Instance.PopupListbox.IsVisible = false;
                    Game.Instance.PopupListbox.Title = "";
                    Game.Instance.PopupListbox.ClearItems();
                    ((GameButton)this.RelatedObject2).DoTypeClicked( true, true/*have to use true here otherwise it initiates a wait*/ );
                    return false;
                }
                break;
            // The new mode is saved to disk at once, so it carries over into later sessions.
            case ListboxItemType.ChangeGalaxyDisplay:
                GalaxyDisplayMode newState = (GalaxyDisplayMode)this.RelatedObject;
                Game.Instance.GalaxyDisplay = newState;
                Game.Instance.GameSettings.LastGalaxyDisplay = newState;
                Game.Instance.GameSettings.SaveToDisk();
                break;
            case ListboxItemType.ChangeGalaxyFilter:
                GalaxyDisplayFilter newFilter = (GalaxyDisplayFilter)this.RelatedObject;
                Game.Instance.GalaxyFilter = newFilter;
                Game.Instance.GameSettings.LastGalaxyFilter = newFilter;
                Game.Instance.GameSettings.SaveToDisk();
                break;
            case ListboxItemType.ChangeMinimapDisplay:
                MiniMapDisplayMode newMode = (MiniMapDisplayMode)this.RelatedObject;
                Game.Instance.MiniMapDisplay = newMode;
                ((GameSmallButton)this.RelatedObject2).PopupText = Language.DMinimapModes 
                    + "   " 
                    + Language.CurrentMinimapDisplay.GetValue(newMode.ToString()); //we can't use GetLanguageString with this in the context
                break;
            // Reuses the shared PopupListbox as a second list without clearing the selection. It
            // adds one entry for each ship type flagged as mobile military that the local player
            // owns at least one of.
            case ListboxItemType.GalaxyFindMobileMilitary:
                GameSmallButton moffGSB = (GameSmallButton)this.RelatedObject2;
                Game.Instance.PopupListbox.StartAddingItems(Language.Current.GetValue("MFindMilitaryT"), false, moffGSB); //with clearselected = false
                Player owner = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                List<ShipTypeText> types = new List<ShipTypeText>();
                for (int i = 0; i < owner.ShipTypeCounts.Length; i++)
                {
                    if (owner.ShipTypeCounts[i] <= 0) continue;
                    if (!DatabaseContent.MobileMilitaryShipTypes[i]) continue;
                    ShipTypeData std = ShipTypeData.Dictionary[i];
                    types.Add(new ShipTypeText((ShipType)i, std.Name));
                }
                // Sorted ascending by name. AddItem reverses them in Items, but the menu still
                // receives them in ascending order.
                types.Sort((ShipTypeText s1, ShipTypeText s2) => { return s1.Text.CompareTo(s2.Text); });
                foreach (ShipTypeText type2 in types)
                {
                    Game.Instance.PopupListbox.AddItem(new GameListboxItem(ListboxItemType.GalaxyFindShipShipType, type2.Type, moffGSB, type2.Text));
                }
                // Bounds must be current before the next call, because Bounds.Height sets the
                // popup Y. For example, four entries give height 64, so Y is the window's y plus
                // 84.
                Game.Instance.PopupListbox.RecalculateBounds();
                Game.Instance.PopupListbox.EndAddingItems(ZenmevelPoint.Create(Mathf.RoundToInt(GameSmallButtonWindow.Instance.Bounds.xMax) + 10,
                    Mathf.RoundToInt(GameSmallButtonWindow.Instance.Bounds.y) + 20 + Game.Instance.PopupListbox.Bounds.Height),
                    false); //false for not snap to top
                // Returning false stops IsClicked from calling ClearItems, which would wipe the
                // list just built when this entry belongs to Game.Instance.PopupListbox.
                return false; //to not close the other listbox
            // Lists the unit types the player owns at least one of whose ShipType matches, sorted
            // by TypeName. Each becomes a GalaxyFindShip entry.
            case ListboxItemType.GalaxyFindShipType:
                GameSmallButton offGSB = (GameSmallButton)this.RelatedObject2;
                ShipType type4 = (ShipType)this.RelatedObject;
                Game.Instance.PopupListbox.StartAddingItems(Language.Current.GetValue("MFindShipsT") + ShipTypeData.Dictionary[(int)type4].Name, 
                    false, offGSB); //with clearselected = false
                Player owner2 = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                List<ForegroundUnitType> unitTypes = new List<ForegroundUnitType>();
                ForegroundUnitType fut2;
                for (int i = 0; i < owner2.UnitTypeCounts.Length; i++)
                {
                    if (owner2.UnitTypeCounts[i] <= 0) continue;
                    fut2 = owner2.UnitTypes[i];
                    if (fut2.Immutable.ShipType == type4)
                        unitTypes.Add(fut2);
                }
                unitTypes.Sort((ForegroundUnitType s1, ForegroundUnitType s2) => { return s1.Immutable.TypeName.CompareTo(s2.Immutable.TypeName); });
                foreach (ForegroundUnitType type3 in unitTypes)
                {
                    Game.Instance.PopupListbox.AddItem(new GameListboxItem(ListboxItemType.GalaxyFindShip, type3, this.RelatedObject2, type3.Immutable.TypeName));
                }
                Game.Instance.PopupListbox.RecalculateBounds();
                Game.Instance.PopupListbox.EndAddingItems(ZenmevelPoint.Create(Mathf.RoundToInt(GameSmallButtonWindow.Instance.Bounds.xMax) + 10,
                    Mathf.RoundToInt(GameSmallButtonWindow.Instance.Bounds.y) + 20 + Game.Instance.PopupListbox.Bounds.Height),
                    false); //false for not snap to top
                return false; //to not close the other listbox
            // Enters find mode for a single unit type. It resets the find counters on every planet
            // and marks each planet as find-selected before searching.
            case ListboxItemType.GalaxyFindShip:
                Game.Instance.InputMode = InputMode.FindShips;
                Game.Instance.IsFindByShipShipType = false;
                Game.Instance.FindShipType = (ForegroundUnitType)this.RelatedObject;
                Planet planet;
                for (int i = 0; i < Game.Instance.planets.Count; i++)
                {
                    planet = Game.Instance.planets[i];
                    planet.FindCount = 0;
                    planet.TransportFindCount = 0;
                    planet.IsFindSelected = true;
                }
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                break;
            // Same as GalaxyFindShip, but searches by ship type instead of by exact unit type.
            case ListboxItemType.GalaxyFindShipShipType:
                Game.Instance.InputMode = InputMode.FindShips;
                Game.Instance.IsFindByShipShipType = true;
                Game.Instance.FindShipShipType = (ShipType)this.RelatedObject;
                Planet planetToReset;
                for (int i = 0; i < Game.Instance.planets.Count; i++)
                {
                    planetToReset = Game.Instance.planets[i];
                    planetToReset.FindCount = 0;
                    planetToReset.TransportFindCount = 0;
                    planetToReset.IsFindSelected = true;
                }
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                break;
            // Runs the delegate, records it on the shared PopupListbox, and keeps the list open.
            case ListboxItemType.ExecuteDelegate:
                ZenmevelProcedureDelegate del = (ZenmevelProcedureDelegate)this.RelatedObject;
                del();
                Game.Instance.PopupListbox.DelegateThatSpawnedThisListbox = del;
                return false;
            // Any other type does nothing and closes the list.
            default:
                return true ;
        }

        return true;
    }

    public void Render( UnityRenderer R, ZenmevelPoint Position, bool IsAltColor, int Width )
    {
    }
}
