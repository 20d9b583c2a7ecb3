/*
 * Menu item that unloads transported units from the selected transports, either of one unit type
 * or, with a null type, of any type. A left click picks an amount from the held binds and spreads
 * it round-robin over the transports holding matching units. It then sends one unload command per
 * transport that got a share. TransportedCount only feeds the label and is filled in by
 * SpecialUnloadContextMenuItemSet.Refresh.
 */
using System.Collections.Generic;

public class SpecialUnloadContextMenuItem : ContextMenuItem
{
    public readonly ForegroundUnitType TransportedType;
    public int TransportedCount;

    public SpecialUnloadContextMenuItem(ForegroundUnitType TransportedType)
    {
        this.TransportedType = TransportedType;
        TransportedCount = 0;
    }

    public override void HandleClick(ContextMenuClickData ClickData)
    {
        if (ClickData.IsLeftClick)
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);

            int AmountToTryToUnload = 1;
            // The default is 1. Unload50 beats Unload10, and either one beats UnloadAll's 99999.
            if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SpecialUnload_UnloadAll]) AmountToTryToUnload = 99999;
            if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SpecialUnload_Unload50]) AmountToTryToUnload = 50;
            else if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SpecialUnload_Unload10]) AmountToTryToUnload = 10;
            int TransportedAvailable;
            // A null type maps to None, which counts every transported unit whatever its type.
            ForegroundObjectType DesiredType = TransportedType == null ? ForegroundObjectType.None : TransportedType.Immutable.Type;

            //first gather all the info as to what can be transported...
            temp_HandleClick_transportAvailableAndActualCounts.Clear();
            // The static dictionary is shared by every item and cleared before each click. It maps
            // a transport to (units still available, units assigned).
            foreach (ForegroundObject FG in Game.Instance.selectedObjs)
            {
                if (FG.TransportObjects == null || FG.TransportObjects.Count <= 0) continue;
                if (DesiredType == ForegroundObjectType.None)
                    TransportedAvailable = FG.TransportObjects.Count;
                else
                {
                    TransportedAvailable = 0;
                    foreach (ForegroundObject Transported in FG.TransportObjects)
                    {
                        if (Transported.UnitData.Immutable.Type == DesiredType)
                            TransportedAvailable++;
                    }
                }
                if (TransportedAvailable <= 0) continue;
                temp_HandleClick_transportAvailableAndActualCounts.Add(FG, RefPair<int, int>.Create(TransportedAvailable, 0));
            }

            //now distribute the transported units...
            bool DidThisCycle;
            // Each pass takes one unit from every transport that still has some, until the amount
            // is spent or a pass takes nothing. Example: transports with 3 and 1 units and an
            // amount of 3 end with 2 and 1 assigned.
            while (AmountToTryToUnload > 0)
            {
                DidThisCycle = false;

                foreach (KeyValuePair<ForegroundObject, RefPair<int, int>> KVP in temp_HandleClick_transportAvailableAndActualCounts)
                {
                    if (KVP.Value.LeftItem <= 0) continue;
                    KVP.Value.LeftItem--;
                    KVP.Value.RightItem++;
                    AmountToTryToUnload--;
                    DidThisCycle = true;
                    if (AmountToTryToUnload <= 0) break;
                }
                if (!DidThisCycle) break;
            }

            //now see what to actually try to transport
            foreach (KeyValuePair<ForegroundObject, RefPair<int, int>> KVP in temp_HandleClick_transportAvailableAndActualCounts)
            {
                if (KVP.Value.RightItem <= 0) continue;
                GameCommand gameCommand = GameCommand.Create(GameCommandType.UnloadTransport, false);
                // The type is None for an all-type unload, and the count is this transport's
                // share.
                gameCommand.Fill(KVP.Key.FGObjectNumber, (int)DesiredType, KVP.Value.RightItem);
                Game.Instance.RequestGameCommand(gameCommand);
            }
        }
    }

    public override string GetStringForDisplay()
    {
        // A null type labels the item as the "all" entry.
        if (TransportedType == null)
        {
            return Language.Current.GetValue("TransportUnloadUnits") + " x" + this.TransportedCount;
        }
        else
        {
            return this.TransportedType.Immutable.ShortName + " x" + this.TransportedCount;
        }
    }
    private static readonly Dictionary<ForegroundObject, RefPair<int, int>> temp_HandleClick_transportAvailableAndActualCounts =
        new Dictionary<ForegroundObject, RefPair<int, int>>();
}
