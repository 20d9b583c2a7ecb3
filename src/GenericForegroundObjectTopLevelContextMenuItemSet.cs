/*
 * Builds the top-level context menu for the current selection, choosing which commands to offer
 * from the properties of the selected objects. Refresh rebuilds only on a forced refresh: it scans
 * the selection once for flags that gate the optional items, then checks the game's placement
 * template and the selected objects' kill targets. The arc placement menu's Back item returns to
 * this menu.
 */
using System;
using System.Collections.Generic;

public class GenericForegroundObjectTopLevelContextMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
    /// <summary>
    /// Single shared instance; the private constructor ties it to the top-level selection input
    /// context.
    /// </summary>
    public static readonly GenericForegroundObjectTopLevelContextMenuItemSet Instance = new GenericForegroundObjectTopLevelContextMenuItemSet();
    private GenericForegroundObjectTopLevelContextMenuItemSet()
    {
        this.InputContext = InputContext.ContextMenu_Selection_TopLevel;
    }

    public override bool Refresh(bool ForceFullRefresh)
    {
        List<ForegroundObject> selectedObjects = Game.Instance.selectedObjs;
        // An empty selection empties the menu and still reports a change, so the buttons are
        // cleared.
        if (selectedObjects == null || selectedObjects.Count == 0)
        {
            this.MenuItems.Clear();
            return true;
        }

        // Items are rebuilt only on a forced refresh; otherwise false is returned and the existing
        // list stands.
        if (ForceFullRefresh)
        {
            this.MenuItems.Clear();

            // Special move and Stop are offered for any non-empty selection.
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_OpenMoveContextMenu, Language.Current.GetValue("ContextMenu_SpecialMove")));
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_Stop, Language.Current.GetValue("ContextMenu_Stop")));

            //these will all be false at start
            bool scoutSelected = false, shouldAllowOptionsWithShips = false, shouldAllowShipSwap = false, shouldAllowLoadUnits = false;
            ForegroundObjectType first = ForegroundObjectType.None;
            bool foundSecond = false;
            // Each flag is set if any selected object qualifies, so one matching unit is enough to
            // show its item.
            foreach (ForegroundObject selectedObj in selectedObjects)
            {
                if (selectedObj.UnitData.Immutable.IsScout && !selectedObj.UnitData.Immutable.IsHeroShip)
                    scoutSelected = true;
                if (selectedObj.UnitData.Immutable.BaseKnowledgeProduction > 0 && selectedObj.UnitData.MoveSpeed > 0)
                    shouldAllowOptionsWithShips = true;
                if (selectedObj.UnitData.Immutable.CanBeTransported)
                    shouldAllowLoadUnits = true;
                
                // Ship swap requires every selected unit that has attachment points to share one
                // type; units without them are ignored. E.g. types A, B without points, A allows
                // it, while A followed by C with points clears it and foundSecond stops further
                // checks.
                if (!foundSecond)
                {
                    if (selectedObj.UnitData.Immutable.ShipAttachmentPoints != null && selectedObj.UnitData.Immutable.ShipAttachmentPoints.Length > 0)
                    {
                        if (first == ForegroundObjectType.None || first == selectedObj.UnitData.Immutable.Type)
                        {
                            first = selectedObj.UnitData.Immutable.Type;
                            shouldAllowShipSwap = true;
                        }
                        else if (first != selectedObj.UnitData.Immutable.Type)
                        {
                            shouldAllowShipSwap = false;
                            foundSecond = true;
                        }
                    }
                }
            }

            if (shouldAllowLoadUnits)
            {
                this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_AutoLoad, KeyBindData.GetDataForBind(KeyBind.SelectionContextMenuTop_AutoLoad).Name));
            }

            if (scoutSelected)
            {
                this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_SetAutoExplore, Language.Current.GetValue("ContextMenu_SetAutoExplore")));
                this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.AutoPicket, KeyBindData.GetDataForBind(KeyBind.AutoPicket).Name));
            }

            if (shouldAllowOptionsWithShips)
            {
                this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_SetAutoGatherKnowledge, Language.Current.GetValue("ContextMenu_SetAutoGatherKnowledge")));
            }
            // Arc placement is offered only while the game uses its default single-placement
            // template whose first entry names a real type that the UI player has a unit type for,
            // mirroring the template checks the arc placement menu makes on a forced refresh.
            if (Game.Instance.ShipPlacementConstructionTemplate == Game.Instance.DefaultSinglePlacementConstructionTemplate &&
                Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count > 0 &&
                Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements[0].RightItem != ForegroundObjectType.None)
            {
                ForegroundUnitType selectedType = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor).UnitTypes[(int)Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements[0].RightItem];
                if (selectedType != null)
                {
                    this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_OpenArcPlaceContextMenu, Language.Current.GetValue("ContextMenu_ArcPlace")));
                }
            }
            // The reference item for the ship itself is offered for any non-empty selection.
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_OpenReferenceForShip, KeyBindData.GetDataForBind(KeyBind.SelectionContextMenuTop_OpenReferenceForShip).Name));

            ForegroundObject target = null;
            // Finds the first selected object whose kill target has a real type; that target only
            // decides whether the target reference item is shown.
            for (int i = 0; i < Game.Instance.selectedObjs.Count; i++)
            {
                ForegroundObject thisObj = Game.Instance.selectedObjs[i];
                if (thisObj.ObjectToKill == null || thisObj.ObjectToKill.UnitData.Immutable.Type == ForegroundObjectType.None)
                    continue;
                target = thisObj.ObjectToKill;
                break;
            }
            if (target != null)
            {
                this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_OpenReferenceForTarget, KeyBindData.GetDataForBind(KeyBind.SelectionContextMenuTop_OpenReferenceForTarget).Name));
            }
            if (shouldAllowShipSwap)
            {
                this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.SelectionContextMenuTop_OpenShipDesignForTarget, KeyBindData.GetDataForBind(KeyBind.SelectionContextMenuTop_OpenShipDesignForTarget).Name));
            }
            return true;
        }
        return false;
    }
}
