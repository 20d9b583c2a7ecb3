/*
 * Lets the player name and write a save file in the Save folder under
 * Configuration.CurrentDirectory, and delete or re-sort existing saves. SubclassPreShow rescans
 * the folder and fills the file list, and both the delete confirmation and the sort button call it
 * again to refresh. Clicking a file copies its name into the textbox, and DoSave writes under
 * whatever name the textbox holds.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class SaveGameMenu : AbstractZenmevelWindow
{
	public static SaveGameMenu Instance = new SaveGameMenu();

	/// <summary>
	/// Scratch list shared by the folder scan and the delete handler; each use clears it first.
	/// </summary>
	private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();

	private ZenmevelButtonFileDataSet saveGameToggleSet = null;

	private ZenmevelTextbox saveNameTextbox = null;

	private SaveGameMenu() : base(WindowOrderTier.Bottom)
	{
		this.AllowsDragging = false;
		this.SuppressesGameHUD = true;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		this.ToolbarText = Language.Current.GetValue("WindowHeader_SaveGame");
		this.saveGameToggleSet = base.AddButtonFileDataSet(800, 400, ZenmevelSize.Create(400, 20), null, delegate(ZenmevelButtonFileDataSet.FileData Item, bool IsDoubleClick)
		{
			if (this.saveGameToggleSet.SelectedItemCount > 1)
			{
				bool[] activeKeyBinds = Game.Instance.ActiveKeyBinds;
				// A multi-selection is collapsed to the clicked file unless either of these two
				// key binds is held.
				if (!activeKeyBinds[9] && !activeKeyBinds[5])
				{
					this.saveGameToggleSet.ClearSelection();
					this.saveGameToggleSet.AddSelectedItem(Item);
				}
			}
			this.saveNameTextbox.SetText(Item.Filename);
			if (IsDoubleClick)
			{
				this.DoSave();
			}
		});
		this.saveNameTextbox = base.AddTextbox(700, 26, "");
		base.BeginRow();
		base.AddLabel(20, 20, "");
		base.AddButton(100, 26, Language.Current.GetValue("Cancel"), delegate
		{
			this.ShouldBeDrawnNextGUIFrame = false;
		});
		base.AddLabel(20, 20, "");
		base.AddButton(100, 26, Language.Current.GetValue("Delete"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			SaveGameMenu.tempFileDataList.Clear();
			SaveGameMenu.tempFileDataList.AddRange(this.saveGameToggleSet.GetSelectedItems());
			// Delete requires exactly one selected file. After confirmation the file is removed
			// and the list is rescanned.
			if (SaveGameMenu.tempFileDataList.Count != 1)
			{
				Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoSave"), Language.Current.GetValue("DeleteNoSaveSelected"));
			}
			else
			{
				string fileToDelete = SaveGameMenu.tempFileDataList[0].Filename;
				ConfirmPopup.Instance.Show("DeleteSave '" + fileToDelete + "'?", delegate
				{
					File.Delete(Configuration.CurrentDirectory + "Save/" + fileToDelete + ".sav");
					this.SubclassPreShow();
				}, null);
			}
		});
		base.AddLabel(20, 20, "");
		base.AddButton(140, 26, Language.Current.GetValue("SortByDate"), delegate
		{
			// Flips the date-sort setting and rescans so the new order shows at once.
			Game.Instance.GameSettings.LastShowSaveLoadByDate = !Game.Instance.GameSettings.LastShowSaveLoadByDate;
			this.SubclassPreShow();
		});
		base.AddLabel(20, 20, "");
		base.AddButton(140, 26, Language.Current.GetValue("Save"), delegate
		{
			this.DoSave();
		});
		base.EndRow();
		base.SetFromControls();
	}

	private void DoSave()
	{
		string filename = this.saveNameTextbox.GetText();
		// An invalid name, or a game still at GameStart, leaves the window open and saves nothing.
		if (!Configuration.ValidateFilename(filename))
		{
			return;
		}
		string savePath = Configuration.CurrentDirectory + "Save/" + filename + ".sav";
		if (Game.Instance.RunStatus != RunStatus.GameStart)
		{
			this.ShouldBeDrawnNextGUIFrame = false;
			Game.Instance.DoSaveGame(savePath, true);
		}
	}

	protected override void SubclassPreShow()
	{
		// Any exception during the scan is swallowed, and the file list keeps the items it showed
		// before.
		try
		{
			string path = Configuration.CurrentDirectory + "Save/";
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			// Only files ending in .sav are listed, each by its name without extension and its
			// last write time.
			string[] files = Directory.GetFiles(path, "*.sav");
			SaveGameMenu.tempFileDataList.Clear();
			string[] fileList = files;
			for (int i = 0; i < fileList.Length; i++)
			{
				string filePath = fileList[i];
				SaveGameMenu.tempFileDataList.Add(new ZenmevelButtonFileDataSet.FileData(Path.GetFileNameWithoutExtension(filePath), File.GetLastWriteTime(filePath)));
			}
			if (Game.Instance.GameSettings.LastShowSaveLoadByDate)
			{
				// Date order puts the newest file first and breaks ties by name. When date order
				// is off, the list keeps the order returned by the directory scan.
				SaveGameMenu.tempFileDataList.Sort(delegate(ZenmevelButtonFileDataSet.FileData s1, ZenmevelButtonFileDataSet.FileData s2)
				{
					int comparison = s2.LastUpdated.CompareTo(s1.LastUpdated);
					if (comparison != 0)
					{
						return comparison;
					}
					return s1.Filename.CompareTo(s2.Filename);
				});
			}
			this.saveGameToggleSet.SetItems(SaveGameMenu.tempFileDataList);
		}
		catch (Exception)
		{
		}
	}

	protected override bool SubclassPreRender()
	{
		this.CenterWindow();
		return true;
	}
}
