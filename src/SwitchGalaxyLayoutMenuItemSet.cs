/*
 * A context menu page listing galaxy layout commands as key-bound items, followed by a Back item
 * leading to the top-level page. The single instance binds its own input context, and Refresh
 * builds the list once or whenever forced.
 */
using System;
using System.Linq;

public class SwitchGalaxyLayoutMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
	public static readonly SwitchGalaxyLayoutMenuItemSet Instance = new SwitchGalaxyLayoutMenuItemSet();
	private SwitchGalaxyLayoutMenuItemSet(){
		InputContext = global::InputContext.ContextMenu_SwitchGalaxyLayout;
	}
	/// <summary>
	/// Rebuilds and returns true only when forced or empty; otherwise it returns false and keeps
	/// the items. Labels come from the key bind names at the time of building.
	/// </summary>
	public override bool Refresh(bool ForceFullRefresh)
	{
		if ( ForceFullRefresh || MenuItems.Count <= 0 ) {
			MenuItems.Clear();				
			// Switch to the official layout, then to the local player's own alternate.
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToOfficial, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToOfficial).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToMyAlternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToMyAlternate).Name) );
			
			// Alternates for players 1 through 8 are always added, whatever number of players the
			// game has.
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer1Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer1Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer2Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer2Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer3Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer3Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer4Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer4Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer5Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer5Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer6Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer6Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer7Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer7Alternate).Name) );
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer8Alternate, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer8Alternate).Name) );				
			// Resets the local player's alternate layout back to the official one.
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_SwitchGalaxyLayout_ResetMyAlternateLayoutToOfficial, KeyBindData.GetDataForBind(KeyBind.ContextMenu_SwitchGalaxyLayout_ResetMyAlternateLayoutToOfficial).Name) );
			// Back switches to the top-level menu page.
			MenuItems.Add( new SwitchMenuContextMenuItem(TopLevelContextMenuItemSet.Instance,    Language.Current.GetValue("ContextMenu_Back")) );
			return true;
		}
		return false;
	}
}
