/*
 * Lists the stored player profiles and lets the user make one current, add, edit or delete
 * profiles. Each show reloads the list from Game.Instance.GameSettings and preselects the current
 * profile. Choosing a current profile or deleting one writes the settings to disk at once. Adding
 * or editing hands the profile to EditProfileWindow and hides this window.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfileMenu : AbstractZenmevelWindow
{
	public static ProfileMenu Instance = new ProfileMenu();

	private ZenmevelButtonToggleSet<PlayerProfile> profileButtonSet = null;

	private ProfileMenu() : base(WindowOrderTier.Bottom)
	{
		this.AllowsDragging = false;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		this.ToolbarText = Language.Current.GetValue("Profiles");
		// Each entry's text is the profile name, with the localized word for current appended to
		// the active profile.
		this.profileButtonSet = base.AddButtonToggleSet<PlayerProfile>(350, 208, ZenmevelSize.Create(350, 26), null, delegate(PlayerProfile Item, bool IsDoubleClick)
		{
			// A click collapses any multi-selection to the clicked profile, and a double-click
			// makes that profile current.
			if (this.profileButtonSet.SelectedItemCount > 1)
			{
				this.profileButtonSet.ClearSelection();
				this.profileButtonSet.AddSelectedItem(Item);
			}
			if (IsDoubleClick)
			{
				this.ChangeSelection(Item);
			}
		}, (PlayerProfile Item) => ZenmevelGUIContent.GetNextFree(Item.PlayerName + ((Game.Instance.GameSettings.CurrentProfile != Item) ? "" : (" " + Language.Current.GetValue("Current")))));
		base.BeginRow();
		base.AddButton(100, 26, Language.Current.GetValue("Close"), delegate
		{
			this.ShouldBeDrawnNextGUIFrame = false;
			MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
		});
		base.AddLabel(20, 20, "");
		base.AddButton(200, 26, Language.Current.GetValue("SetSelected"), delegate
		{
			this.ChangeSelection(null);
		});
		base.EndRow();
		base.EndLayoutColumnAndStartAnother();
		base.AddButton(110, 26, Language.Current.GetValue("AddNew"), delegate
		{
			this.ShouldBeDrawnNextGUIFrame = false;
			// A new profile starts with an empty name and the first available colour; this handler
			// does not add it to the profile list.
			EditProfileWindow.Instance.Show(new PlayerProfile("", Player.AvailableColors[0]));
		});
		base.AddButton(110, 26, Language.Current.GetValue("EditSelected"), delegate
		{
			// Edit and Delete act only when exactly one profile is selected; otherwise the click
			// is ignored.
			List<PlayerProfile> list = new List<PlayerProfile>(this.profileButtonSet.GetSelectedItems());
			if (list.Count != 1)
			{
				return;
			}
			this.ShouldBeDrawnNextGUIFrame = false;
			EditProfileWindow.Instance.Show(list[0]);
		});
		base.AddButton(110, 26, Language.Current.GetValue("DeleteSelected"), delegate
		{
			List<PlayerProfile> list = new List<PlayerProfile>(this.profileButtonSet.GetSelectedItems());
			if (list.Count != 1)
			{
				return;
			}
			PlayerProfile profileForDelegate = list[0];
			ConfirmPopup.Instance.Show(Language.Current.GetValue("AreYouSure") + Language.Current.GetValue("DeleteThisProfile") + profileForDelegate.PlayerName + "'?", delegate
			{
				// After removal the settings are saved and the list is reloaded with no selection.
				Game.Instance.GameSettings.PlayerProfiles.Remove(profileForDelegate);
				Game.Instance.GameSettings.SaveToDisk();
				this.profileButtonSet.SetItems(Game.Instance.GameSettings.PlayerProfiles);
				this.profileButtonSet.ClearSelection();
			}, delegate
			{
			});
		});
		base.SetFromControls();
	}

	private void ChangeSelection(PlayerProfile Item)
	{
		// A null argument means use the current selection, which must be exactly one profile. The
		// change is saved and the main menu is shown again.
		if (Item == null)
		{
			List<PlayerProfile> list = new List<PlayerProfile>(this.profileButtonSet.GetSelectedItems());
			if (list.Count != 1)
			{
				return;
			}
			Item = list[0];
		}
		Game.Instance.GameSettings.CurrentProfile = Item;
		Game.Instance.GameSettings.SaveToDisk();
		this.ShouldBeDrawnNextGUIFrame = false;
		MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
	}

	protected override void SubclassPreShow()
	{
		this.profileButtonSet.SetItems(Game.Instance.GameSettings.PlayerProfiles);
		this.profileButtonSet.ClearSelection();
		this.profileButtonSet.AddSelectedItem(Game.Instance.GameSettings.CurrentProfile);
	}

	protected override bool SubclassPreRender()
	{
		this.CenterWindow();
		return base.SubclassPreRender();
	}
}
