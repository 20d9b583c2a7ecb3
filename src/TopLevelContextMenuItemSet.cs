/*
 * The root context menu page, a single instance with its own input context, built once or on a
 * forced Refresh.
 */
using System;
using System.Linq;

public class TopLevelContextMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
	public static readonly TopLevelContextMenuItemSet Instance = new TopLevelContextMenuItemSet();
	private TopLevelContextMenuItemSet(){
		InputContext = global::InputContext.ContextMenu_TopLevel;
	}
	public override bool Refresh(bool ForceFullRefresh)
	{
		if ( ForceFullRefresh || MenuItems.Count <= 0 ) {
			MenuItems.Clear();
			
			MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_TopLevel_OpenGiveResourcesContextMenu, KeyBindData.GetDataForBind(KeyBind.ContextMenu_TopLevel_OpenGiveResourcesContextMenu).Name) );
			
			// The layout entry depends on the galaxy view at build time, so a later toggle shows
			// only after a forced refresh.
			if ( Game.Instance.ShowGalaxyView )
				MenuItems.Add( new KeyBindContextMenuItem(KeyBind.ContextMenu_TopLevel_OpenContextMenu_SwitchGalaxyLayout, KeyBindData.GetDataForBind(KeyBind.ContextMenu_TopLevel_OpenContextMenu_SwitchGalaxyLayout).Name) );
			
			// Back carries a null target page.
			MenuItems.Add( new SwitchMenuContextMenuItem(null,    Language.Current.GetValue("ContextMenu_Back")) );
			return true;
		}
		return false;
	}
}
