/*
 * Builds one row of the player-management grid: a name textbox, an Active/Disabled state dropdown,
 * a role dropdown and a colour dropdown, added to the given window in that order. The owning
 * window reads and writes the four public controls directly, and the row holds no other state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagePlayersLineItem
{
	public enum LineItemState
	{
		Active,
		Disabled
	}

	/// <summary>
	/// Fixed option list shared by every row's state dropdown, filled once by the static
	/// constructor.
	/// </summary>
	private static readonly List<ManagePlayersLineItem.LineItemState> StateList;

	public readonly ZenmevelSingleSelectDropdown<ManagePlayersLineItem.LineItemState> StateSelect = null;

	public readonly ZenmevelSingleSelectDropdown<HumanPlayerRoleData> RoleSelect = null;

	public readonly ZenmevelTextbox NameTextbox = null;

	public readonly ZenmevelSingleSelectDropdown<Color> ColorSelect = null;

	static ManagePlayersLineItem()
	{
		ManagePlayersLineItem.StateList = new List<ManagePlayersLineItem.LineItemState>();
		ManagePlayersLineItem.StateList.Add(ManagePlayersLineItem.LineItemState.Active);
		ManagePlayersLineItem.StateList.Add(ManagePlayersLineItem.LineItemState.Disabled);
	}

	public ManagePlayersLineItem(AbstractZenmevelWindow ParentWindow)
	{
		this.NameTextbox = ParentWindow.AddTextbox(150, 26, "");
		this.StateSelect = ParentWindow.AddSingleSelect<ManagePlayersLineItem.LineItemState>(100, 26, ManagePlayersLineItem.StateList, null, (ManagePlayersLineItem.LineItemState Item, bool IsForExpandedList) => Language.Current.GetValue("ManagePlayers_Status" + Item.ToString()));
		// Starts with no items because the owning window supplies the role list each time it is
		// shown. Each label is looked up under a language key built from the role name.
		this.RoleSelect = ParentWindow.AddSingleSelect<HumanPlayerRoleData>(130, 26, null, null, (HumanPlayerRoleData Item, bool IsForExpandedList) => Language.Current.GetValue("ManagePlayers_HumanPlayerRole_" + Item.Role.ToString()));
		this.ColorSelect = ParentWindow.AddSingleSelect<Color>(25, 26, Player.AvailableColors, null, (Color Item, bool IsForExpandedList) => ColorMath.GetSolidColorTexture_SideLength16_Alpha1(Item));
		this.ColorSelect.InternalContentDrawingOffsetX = 3;
		this.ColorSelect.InternalContentDrawingOffsetY = 3;
	}
}
