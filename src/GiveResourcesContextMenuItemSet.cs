/// <summary>
/// Builds the menu for giving metal to other players: one toggle per eligible player, a metal
/// amount with increase and decrease binds, an execute item and a Back item to the top-level menu.
/// The public flags and amount are the state the menu shows; Refresh compares them with private
/// snapshots and rebuilds the items only when they differ or a full refresh is forced.
/// </summary>
public class GiveResourcesContextMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
    public static readonly GiveResourcesContextMenuItemSet Instance = new GiveResourcesContextMenuItemSet();
    private GiveResourcesContextMenuItemSet()
    {
        this.InputContext = InputContext.ContextMenu_GiveResources;
    }

    /// <summary>
    /// Per-player flags indexed by player ordinal 0 to 7; a set flag shows as an asterisk before
    /// that player's name.
    /// </summary>
    public bool[] IsIndicated_ByPlayerOrdinal = new bool[8];
    public int AmountOfMetalToGive = 0;
    
    /// <summary>
    /// Snapshots from the previous Refresh, used only for change detection.
    /// </summary>
    private bool[] lastIsIndicated_ByPlayerOrdinal = new bool[8];
    private int lastAmountOfMetalToGive = 0;
    public override bool Refresh( bool ForceFullRefresh )
    {
        bool changed;
        if (ForceFullRefresh)
        {
            changed = true;
        }
        else
        {
            changed = this.lastAmountOfMetalToGive != this.AmountOfMetalToGive;
            if (!changed)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (this.lastIsIndicated_ByPlayerOrdinal[i] != this.IsIndicated_ByPlayerOrdinal[i])
                    {
                        changed = true;
                        break;
                    }
                }
            }
        }
        this.lastAmountOfMetalToGive = this.AmountOfMetalToGive;
        // The flags are copied element by element; assigning the array itself would make the
        // snapshot the same array, and later flag changes would never be seen as changes.
        for (int i = 0; i < 8; i++)
            this.lastIsIndicated_ByPlayerOrdinal[i] = this.IsIndicated_ByPlayerOrdinal[i];

        if (changed)
        {
            this.MenuItems.Clear();

            Player player;
            KeyBind bind;
            for (int i = 0; i < 8; i++)
            {
                // The player the UI is shown for, and players who may not be given resources or
                // ships, get no toggle.
                if (Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) == i)
                    continue;
                player = Game.Instance.players[i];
                if (!player.GetMayBeGivenResourcesOrShips())
                    continue;
                bind = GetKeyBindForTogglingGivingToPlayerNumber(i);
                this.MenuItems.Add(new KeyBindContextMenuItem(bind, (IsIndicated_ByPlayerOrdinal[i] ? "*" : "") + player.Name));
            }
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_GiveResources_IncreaseMetal, KeyBind.ContextMenu_GiveResources_DecreaseMetal, Language.Metal + ":" + this.AmountOfMetalToGive));
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_GiveResources_ExecuteGive, KeyBindData.GetDataForBind(KeyBind.ContextMenu_GiveResources_ExecuteGive).Name));

            this.MenuItems.Add(new SwitchMenuContextMenuItem(TopLevelContextMenuItemSet.Instance, Language.Current.GetValue("ContextMenu_Back")));
            return true;
        }
        return false;
    }

    private static KeyBind GetKeyBindForTogglingGivingToPlayerNumber(int PlayerNumber)
    {
        // Ordinals 0 to 7 map to the one-based Player1 to Player8 binds, e.g. ordinal 2 gives
        // ToggleGivingToPlayer3; anything else gives None.
        if (PlayerNumber < 0 || PlayerNumber >= 8)
            return KeyBind.None;
        switch (PlayerNumber)
        {
            case 0: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer1;
            case 1: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer2;
            case 2: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer3;
            case 3: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer4;
            case 4: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer5;
            case 5: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer6;
            case 6: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer7;
            case 7: return KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer8;
        }
        return KeyBind.None;
    }
}
