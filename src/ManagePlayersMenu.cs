/*
 * Shows a window where the host edits eight player slots at once: name, colour, whether the slot
 * is active, and human role. Each time it opens, SubclassPreShow copies the matching entry of
 * Game.Instance.players into each row. Save then validates the rows, checks every role change,
 * writes an autosave, copies the rows back into the players and triggers a full sync. Rows and
 * players are paired purely by position, so row i edits players[i]. PerformPreGUILogic closes the
 * window unless the local game is the non-sim host and no tutorial is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ManagePlayersMenu : AbstractZenmevelWindow
{
	public static ManagePlayersMenu Instance = new ManagePlayersMenu();

	private readonly List<ManagePlayersLineItem> lineItems = new List<ManagePlayersLineItem>();

	private ManagePlayersMenu() : base(WindowOrderTier.Bottom)
	{
		this.AllowsDragging = false;
		this.SuppressesGameHUD = true;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		base.AddLabel(300, 20, Language.Current.GetValue("ManagePlayers"));
		// The eight rows are created once. The Save and PreShow loops read Game.Instance.players
		// by the same index, so the player list must hold at least this many entries.
		for (int i = 0; i < 8; i++)
		{
			base.BeginRow();
			this.lineItems.Add(new ManagePlayersLineItem(this));
			base.EndRow();
		}
		base.BeginRow();
		// Empty label that only serves as horizontal padding before the buttons.
		base.AddLabel(76, 20, "");
		base.AddButton(100, 40, Language.Current.GetValue("Cancel"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			Game.Instance.InputMode = InputMode.Normal;
			this.ShouldBeDrawnNextGUIFrame = false;
		});
		base.AddButton(100, 40, Language.Current.GetValue("Save"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			Player playerByIndex_Unsafe;
			ManagePlayersLineItem managePlayersLineItem;
			int activeCount = 0;
			bool hasDupeNames = false;
			bool hasDupeColors = false;
			bool hasMissingColors = false;
			bool hasMissingRole = false;
			Dictionary<string, bool> usedNames = new Dictionary<string, bool>();
			Dictionary<Color, bool> usedColors = new Dictionary<Color, bool>();
			// The first pass gathers problems from active rows only, so disabled rows are ignored
			// for names, colours and roles, and two disabled slots may share a name.
			for (int j = 0; j < this.lineItems.Count; j++)
			{
				playerByIndex_Unsafe = Game.Instance.players[j];
				managePlayersLineItem = this.lineItems[j];
				if (managePlayersLineItem.StateSelect.GetSelectedItem() == ManagePlayersLineItem.LineItemState.Active)
				{
					activeCount++;
					if (usedNames.ContainsKey(managePlayersLineItem.NameTextbox.GetText()))
					{
						hasDupeNames = true;
					}
					usedNames[managePlayersLineItem.NameTextbox.GetText()] = true;
					// hasMissingColors is never set, so the missing-colour popup below does not fire.
					if (usedColors.ContainsKey(managePlayersLineItem.ColorSelect.GetSelectedItem()))
					{
						hasDupeColors = true;
					}
					usedColors[managePlayersLineItem.ColorSelect.GetSelectedItem()] = true;
					if (managePlayersLineItem.RoleSelect.GetSelectedItem() == null || managePlayersLineItem.RoleSelect.GetSelectedItem().Role == HumanPlayerRole.None)
					{
						hasMissingRole = true;
					}
				}
			}
			// One message is shown per click, in this priority: no active slot, missing role,
			// duplicate name, duplicate colour. For example, two active rows both named Ann, one
			// of them without a role, report only the missing role.
			if (activeCount < 1)
			{
				Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_OnePlayerHeader"), Language.Current.GetValue("ManagePlayers_OnePlayerText"));
			}
			else if (hasMissingRole)
			{
				Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_HasActivePlayerWithNoRoleHeader"), Language.Current.GetValue("ManagePlayers_HasActivePlayerWithNoRoleText"));
			}
			else if (hasDupeNames)
			{
				Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_DupeNamesHeader"), Language.Current.GetValue("ManagePlayers_DupeNamesText"));
			}
			else if (hasDupeColors)
			{
				Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_DupeColorsHeader"), Language.Current.GetValue("ManagePlayers_DupeColorsText"));
			}
			else if (hasMissingColors)
			{
				Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_MissColorsHeader"), Language.Current.GetValue("ManagePlayers_MissColorsText"));
			}
			else
			{
				PlayerType type;
				for (int k = 0; k < this.lineItems.Count; k++)
				{
					playerByIndex_Unsafe = Game.Instance.players[k];
					managePlayersLineItem = this.lineItems[k];
					if (managePlayersLineItem.StateSelect.GetSelectedItem() == ManagePlayersLineItem.LineItemState.Active)
					{
						type = PlayerType.Player;
					}
					else
					{
						type = PlayerType.Closed;
					}
					HumanPlayerRoleData selectedItem = managePlayersLineItem.RoleSelect.GetSelectedItem();
					// Each row's role change is checked against the type the row will have after
					// saving. The first refused change shows the message and returns before the
					// autosave is written or any player is modified.
					if (playerByIndex_Unsafe.HumanPlayerRole != selectedItem.Role && !playerByIndex_Unsafe.GetMayChangeToRole(selectedItem, type))
					{
						Game.Instance.ShowModelessPopup(Language.Current.GetValue("ManagePlayers_InvalidRoleSwitchHeader"), string.Format(Language.Current.GetValue("ManagePlayers_InvalidRoleSwitchText"), playerByIndex_Unsafe.Name, Language.Current.GetValue("ManagePlayers_HumanPlayerRole_" + playerByIndex_Unsafe.HumanPlayerRole), Language.Current.GetValue("ManagePlayers_HumanPlayerRole_" + selectedItem.Role)));
						return;
					}
				}
				// The current state is autosaved before any edit is applied.
				Game.Instance.DoSaveGame(Configuration.GetLocalApplicationDataFolder() + "Save/" + Language.Current.GetValue("Autosave") + "_" + Language.Current.GetValue("Autosave_PrePlayerEdit") + ".sav", true);
				for (int l = 0; l < this.lineItems.Count; l++)
				{
					playerByIndex_Unsafe = Game.Instance.players[l];
					managePlayersLineItem = this.lineItems[l];
					// Name and colour are copied for every row, active or not.
					playerByIndex_Unsafe.Name = managePlayersLineItem.NameTextbox.GetText();
					playerByIndex_Unsafe.Color = managePlayersLineItem.ColorSelect.GetSelectedItem();
					if (managePlayersLineItem.StateSelect.GetSelectedItem() == ManagePlayersLineItem.LineItemState.Active)
					{
						playerByIndex_Unsafe.Type = PlayerType.Player;
					}
					else
					{
						playerByIndex_Unsafe.Type = PlayerType.Closed;
					}
					HumanPlayerRoleData selectedItem = managePlayersLineItem.RoleSelect.GetSelectedItem();
					// Type was already updated above, so this permission check uses the new type,
					// matching the check in the validation pass.
					if (playerByIndex_Unsafe.HumanPlayerRole != selectedItem.Role && playerByIndex_Unsafe.GetMayChangeToRole(selectedItem, playerByIndex_Unsafe.Type))
					{
						playerByIndex_Unsafe.HumanPlayerRole = selectedItem.Role;
					}
				}
				this.ShouldBeDrawnNextGUIFrame = false;
				// The edited players are pushed out with a full sync after the window is hidden.
				Game.Instance.DoFullSync(false, false, -1, true);
			}
		});
		base.EndRow();
		base.SetFromControls();
	}

	public override void PerformPreGUILogic()
	{
		if (!Game.Instance.IsGameHostNonSim || Game.Instance.CurrentTutorial != null)
		{
			this.ShouldBeDrawnNextGUIFrame = false;
		}
	}

	protected override void SubclassPreShow()
	{
		for (int i = 0; i < this.lineItems.Count; i++)
		{
			Player playerByIndex_Unsafe = Game.Instance.players[i];
			ManagePlayersLineItem managePlayersLineItem = this.lineItems[i];
			managePlayersLineItem.NameTextbox.SetText(playerByIndex_Unsafe.Name);
			managePlayersLineItem.ColorSelect.SetSelectedItem(playerByIndex_Unsafe.Color);
			// If the player's colour does not end up selected, the dropdown falls back to its
			// first colour so the row starts with a colour chosen.
			managePlayersLineItem.ColorSelect.SetSelectionToFirstItemIfCurrentlyNull();
			if (playerByIndex_Unsafe.Type == PlayerType.Player)
			{
				managePlayersLineItem.StateSelect.SetSelectedItem(ManagePlayersLineItem.LineItemState.Active);
			}
			else
			{
				managePlayersLineItem.StateSelect.SetSelectedItem(ManagePlayersLineItem.LineItemState.Disabled);
			}
			// Role options are reloaded on every show from the list for enabled expansions. The
			// current role is selected by using the role's integer value as an index into Lookup.
			managePlayersLineItem.RoleSelect.SetItems(HumanPlayerRoleData.ListForEnabledExpansions);
			managePlayersLineItem.RoleSelect.SetSelectedItem(HumanPlayerRoleData.Lookup[(int)playerByIndex_Unsafe.HumanPlayerRole]);
		}
	}

	protected override bool SubclassPreRender()
	{
		this.CenterWindow();
		return base.SubclassPreRender();
	}
}
