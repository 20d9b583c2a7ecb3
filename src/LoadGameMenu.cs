/*
 * Lists the .sav files in the Save folder under Configuration.CurrentDirectory and lets the player
 * load or delete one of them, or dump it when debug output is on. SubclassPreShow rescans the
 * folder into the shared scratch list tempFileDataList and hands that list to the button set; the
 * Delete confirmation and the sort toggle call it again to refresh. Load, a left double-click and
 * Dump act only when exactly one save is selected and RunStatus is GameStart. All three build the
 * file path from the selected filename in the same way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class LoadGameMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance reached only through this field, since the constructor is private.
    /// </summary>
    public static LoadGameMenu Instance = new LoadGameMenu();
    ZenmevelButtonFileDataSet saveGameToggleSet = null;
    private LoadGameMenu() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }
    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "WindowHeader_LoadGame" );

        saveGameToggleSet = this.AddButtonFileDataSet( 800, 400, ZenmevelSize.Create( 400, 20 ), null,
            delegate ( ZenmevelButtonFileDataSet.FileData Item, bool IsDoubleClick )
            {
                // A left double-click with at most one save selected adds the clicked save to the
                // selection and tries to load. When several saves are selected, a click without
                // Shift or Ctrl reduces the selection to the clicked save, while holding either
                // key leaves the selection as it is.
                if ( ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Left && IsDoubleClick && saveGameToggleSet.SelectedItemCount <= 1 )
                {
                    saveGameToggleSet.AddSelectedItem( Item );
                    this.HandleRequestToActuallyLoadGame();
                }
                else if ( saveGameToggleSet.SelectedItemCount > 1 )
                {
                    if ( !Game.Instance.ActiveKeyBinds[(int)KeyBind.Shift] && !Game.Instance.ActiveKeyBinds[(int)KeyBind.Ctrl] )
                    { saveGameToggleSet.ClearSelection(); saveGameToggleSet.AddSelectedItem( Item ); }
                }
            } );

        this.BeginRow();
        // Filler label that pushes the buttons to the right. Its width is the button set's width
        // minus 700 pixels of buttons and spacers, so an 800-wide set leaves a 100-pixel filler.
        this.AddLabel( (int)saveGameToggleSet.childBounds.width - 120 - 20 - 100 - 20 - 100 - 20 - 140 - 20 - 20 - 140, 20, "" );
        dumpButton = this.AddButton( 120, 26, Language.Current.GetValue( "Dump" ), delegate
        {
            tempFileDataList.Clear();
            tempFileDataList.AddRange( saveGameToggleSet.GetSelectedItems() );
            if ( tempFileDataList.Count == 1 )
            {
                if ( Game.Instance.RunStatus == RunStatus.GameStart )
                {
                    // The dump reads the save as text lines. It handles only saves that have a
                    // second line and whose first line starts with COMP; that second line is
                    // gzip-decompressed.
                    string filePath = Configuration.CurrentDirectory + "Save/" + tempFileDataList[0].Filename + ".sav";

                    string[] allLines = System.IO.File.ReadAllLines( filePath );
                    if ( allLines.Length > 1 && allLines[0].StartsWith( "COMP" ) )
                    {
                        string saveContents = allLines[1];
                        string serializedSaveContents = Compressor.DecompressStringGZip( saveContents, false );
                        saveContents = null;

                        // The dump is written next to the save with .dmp appended. Any earlier
                        // dump is deleted first so the appends start from an empty file; the
                        // output is the header line followed by the decompressed contents.
                        filePath += ".dmp";
                        if ( System.IO.File.Exists( filePath ) )
                            System.IO.File.Delete( filePath );

                        Configuration.AppendTextToFile( filePath, allLines[0] + "\n", 0 );
                        Configuration.AppendTextToFile( filePath, serializedSaveContents, 0 );

                        GC.Collect();
                    }
                    else
                        Game.Instance.ShowModelessPopup( "Could not dump", "Dump file is from too old of a version of the game to dump." );
                }
            }
        } );

        this.AddLabel( 20, 20, "" );
        this.AddButton( 100, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } );

        this.AddLabel( 20, 20, "" );
        this.AddButton( 100, 26, Language.Current.GetValue( "Delete" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            tempFileDataList.Clear();
            tempFileDataList.AddRange( saveGameToggleSet.GetSelectedItems() );
            if ( tempFileDataList.Count == 1 )
            {
                // The filename is copied before the popup opens, so the confirmation deletes the
                // save that was selected when Delete was pressed, even if the selection changes
                // meanwhile. After the file is deleted, SubclassPreShow rescans the folder.
                String fileToDelete = tempFileDataList[0].Filename;
                ConfirmPopup.Instance.Show( "DeleteSave '" + fileToDelete + "'?", delegate
                {
                    System.IO.File.Delete( Configuration.CurrentDirectory + "Save/" + fileToDelete + ".sav" );
                    SubclassPreShow();
                }, (ZenmevelButtonClickDelegate)null );
            }
            else
                Game.Instance.ShowModelessPopup( Language.Current.GetValue("NoSave"), Language.Current.GetValue( "DeleteNoSaveSelected" ) );
        } );

        this.AddLabel( 20, 20, "" );
        this.AddButton( 140, 26, Language.Current.GetValue( "SortByDate" ), delegate
        {
            // Flips the stored sort setting and rebuilds the list straight away.
            Game.Instance.GameSettings.LastShowSaveLoadByDate = !Game.Instance.GameSettings.LastShowSaveLoadByDate;
            SubclassPreShow();
        } );

        this.AddLabel( 20, 20, "" );
        this.AddButton( 140, 26, Language.Current.GetValue( "Load" ), delegate
        {
            this.HandleRequestToActuallyLoadGame();
        } );

        this.EndRow();
        SetFromControls();

    }
    /// <summary>
    /// Loads only when exactly one save is selected and the game is at GameStart. The window is
    /// hidden before DoLoadGame receives the full .sav path.
    /// </summary>
    private void HandleRequestToActuallyLoadGame()
    {
        tempFileDataList.Clear();
        tempFileDataList.AddRange( saveGameToggleSet.GetSelectedItems() );
        if ( tempFileDataList.Count == 1 )
        {
            if ( Game.Instance.RunStatus == RunStatus.GameStart )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                Game.Instance.DoLoadGame( Configuration.CurrentDirectory + "Save/" + tempFileDataList[0].Filename + ".sav" );
            }
        }
    }
    protected override void SubclassPreShow()
    {
        // Any exception during the scan is swallowed, which leaves the button set with the items
        // it had before.
        try
        {
            string saveFolderDirectory = Configuration.CurrentDirectory + "Save/";
            // Creates the Save folder on first use, because GetFiles throws when the directory is
            // missing.
            if ( !System.IO.Directory.Exists( saveFolderDirectory ) )
                System.IO.Directory.CreateDirectory( saveFolderDirectory );

            string[] allSaveFiles = System.IO.Directory.GetFiles( saveFolderDirectory, "*.sav", System.IO.SearchOption.TopDirectoryOnly );

            tempFileDataList.Clear();
            foreach ( string file in allSaveFiles )
            {
                // Each entry keeps the name without .sav and the file's last write time, which the
                // date sort uses.
                tempFileDataList.Add( new ZenmevelButtonFileDataSet.FileData( System.IO.Path.GetFileNameWithoutExtension( file ), System.IO.File.GetLastWriteTime( file ) ) );
            }

            // With date sorting on, the newest saves come first and saves with equal times fall
            // back to filename order. With it off, the list keeps the order GetFiles returned.
            if ( Game.Instance.GameSettings.LastShowSaveLoadByDate )
            {
                tempFileDataList.Sort( delegate ( ZenmevelButtonFileDataSet.FileData s1, ZenmevelButtonFileDataSet.FileData s2 )
                {
                    int dateComparison = s2.LastUpdated.CompareTo( s1.LastUpdated );
                    if ( dateComparison != 0 ) return dateComparison;
                    return s1.Filename.CompareTo( s2.Filename );
                } );
            }

            saveGameToggleSet.SetItems( tempFileDataList );
        }
        catch ( Exception )
        {
            //do nothing
        }
    }
    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        // The dump button is visible only while debug output is on; this is checked every frame.
        this.dumpButton.IsVisible = Game.Instance.DebugOutputOn;
        return true;
    }
    private ZenmevelButton dumpButton = null;
    /// <summary>
    /// Static scratch list shared by the refresh, load, delete and dump handlers. Each handler
    /// clears and refills it before use, so its contents are valid only within that one handler.
    /// </summary>
    private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();
}
