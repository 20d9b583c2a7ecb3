/*
 * Shows a two-tab window: one tab lists the profile's best per-map game results as a sorted
 * high-score grid, and the other lists every displayable achievement with completion marks and a
 * per-level summary. SubclassInit builds both grids' header rows once and files each tab's
 * controls in tabSpecificControls through StartAddingControlsToTab and AddControlToCurrentTab.
 * Showing a tab hides every filed control, makes that tab's controls visible and refills its grid
 * from the current profile, so data rows are rebuilt on each tab switch or Show. The tab buttons
 * call SwitchToTab, which also moves the highlight styling between buttons. AchievementStatus
 * carries one achievement's row data and picks its medal icon.
 */
using System.Collections.Generic;

/// <summary>
/// Window that shows the player's achievements and all-time high scores
/// </summary>
public class AchievementsWindow : AbstractZenmevelWindow
{
    #region constants
    private const int MAXIMUM_HIGH_SCORES_TO_SHOW = 20;
    private const int GRID_HEIGHT = 500;
    private const AchievementsWindowTab DEFAULT_TAB = AchievementsWindowTab.AllTimeHighScores;
    #endregion
    #region instance variables
    /// <summary>
    /// The tab whose controls are visible; it is also the index of the highlighted button in
    /// tabButtons, so it must stay below AchievementsWindowTab.Length.
    /// </summary>
    private AchievementsWindowTab currentTab = AchievementsWindowTab.AllTimeHighScores;
    /// <summary>
    /// One button per tab, indexed by the enum's integer value; the Length member serves as the
    /// count, so any tab value placed before Length gets a slot. Filled in SubclassInit.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)AchievementsWindowTab.Length];
        
    /// <summary>
    /// This holds a list of all the controls we've added, keyed by the tab we added them to. This is so that we can
    /// hide controls we shouldn't be seeing right now, and show ones we should be seeing now or last time.
    /// </summary>
    private Dictionary<AchievementsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<AchievementsWindowTab, List<AbstractZenmevelControl>> (); // so we know which one to hide
    /// <summary>
    /// The current tab that we're adding controls to. Relevant for the tabSpecificControls stuff above.
    /// </summary>
    private AchievementsWindowTab tabCurrentlyAddingControlsTo = AchievementsWindowTab.AllTimeHighScores;

    /// <summary>
    /// Both grids, the summary label and the close button stay null until SubclassInit runs; the
    /// populate methods and SubclassPreShow rely on it having run first.
    /// </summary>
    private ZenmevelGrid allTimeHighScoreGrid = null;
    private ZenmevelGrid achievementsGrid = null;
    private ZenmevelLabel achievementsSummaryLabel = null;
    private ZenmevelButton closeButton = null;

    #endregion
    #region startup
    /// <summary>
    /// Private so the static Instance field is the only instance. Dragging is turned off and the
    /// window is flagged to suppress the game HUD.
    /// </summary>
    private AchievementsWindow()
        : base(WindowOrderTier.Bottom)
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Called when the user switches tabs (or when we're switching to the initial tab) to do what's needed with the UI to process this
    /// </summary>
    /// <param name="NewTab"></param>
    /// <param name="IsForPreShow"></param>
    private void SwitchToTab(AchievementsWindowTab NewTab, bool IsForPreShow)
    {
        // IsForPreShow forces the restyle and refill even when NewTab is already current;
        // otherwise a click on the selected tab does nothing.
        if (this.currentTab != NewTab || IsForPreShow)
        {
            // The old button loses its highlight before currentTab changes, because after the
            // assignment the same index points at the new button.
            this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
            this.tabButtons[(int)this.currentTab].Style = null;

            this.currentTab = NewTab;
            this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
            // Skin custom style 8 marks the selected tab; setting Style to null above returns the
            // old button to its default look.
            this.tabButtons[(int)this.currentTab].Style = MainCameraLogic.Instance.CurrentSkin.customStyles[8];

            // Hiding everything and then showing one tab leaves exactly one tab's controls
            // visible. Any open dropdown or active textbox is closed in between so it does not
            // linger over the newly shown content.
            this.HideAllTabSpecificElements();
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            this.ShowElementsForTab(this.currentTab);
            
        }
    }

    /// <summary>
    /// If starting a new tab to fill out the controls for...do that now
    /// </summary>
    /// <param name="Tab"></param>
    private void StartAddingControlsToTab(AchievementsWindowTab Tab)
    {
        // Sets the tab that later AddControlToCurrentTab calls file controls under, creating its
        // list only on first use so repeat calls for the same tab append to the existing list.
        // StartNewAlternateContentForUnionedArea then begins a new content block inside the area
        // opened by BeginUnionedArea, one block per tab.
        this.tabCurrentlyAddingControlsTo = Tab;
        if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
            this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
        this.StartNewAlternateContentForUnionedArea();
    }
    /// <summary>
    /// Called when you generate a control that only should show up on certain tabs.
    /// </summary>
    /// <param name="Control"></param>
    private void AddControlToCurrentTab(AbstractZenmevelControl Control)
    {
        // Throws if no StartAddingControlsToTab call has created a list for the current tab; the
        // field's initial value alone creates none.
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
    }

    /// <summary>
    /// Hides all tab-specific elements.
    /// </summary>
    private void HideAllTabSpecificElements()
    {
        // Hides every tab's controls, including the current one; controls never passed to
        // AddControlToCurrentTab, such as the tab buttons and the close button, are untouched.
        foreach (var kv in this.tabSpecificControls)
        {
            foreach (var control in kv.Value)
                control.IsVisible = false;
        }
    }
    
    /// <summary>
    /// Called to show only the elements that are tab-specific that should show for this AchievementsWindowTab
    /// </summary>
    /// <param name="Tab"></param>
    private void ShowElementsForTab(AchievementsWindowTab Tab)
    {
        // Indexing throws for a tab with no filed controls; SubclassInit files both tabs, so this
        // must run after initialization.
        var controls = this.tabSpecificControls[Tab];
        foreach (var control in controls)
            control.IsVisible = true;

        // Rows are rebuilt from the profile each time a tab is shown, so new achievements or best
        // results appear on the next show. A tab with no case here only changes visibility.
        switch (Tab)
        {
            case AchievementsWindowTab.Achievements: this.PopulateAchievementsGrid(); break;
            case AchievementsWindowTab.AllTimeHighScores: this.PopulateHighScoresGrid(); break;
            default: break;
        }
    }

    /// <summary>
    /// Begin the real init process
    /// </summary>
    protected override void SubclassInit()
    {
        // Tab buttons sit in one row; each label comes from a language key built from the enum
        // name, e.g. AchievementsWindowTab_Achievements.
        this.BeginRow();
        {
            for (var tab = AchievementsWindowTab.AllTimeHighScores; tab < AchievementsWindowTab.Length; tab++)
            {
                var tabForDelegate = tab; // pass this in for the anonymous delegate below so we don't get an obscurely captured variable
                this.tabButtons[(int)tab] = this.AddButton(120, 26, Language.Current.GetValue("AchievementsWindowTab_" + tab.ToString()), () => { this.SwitchToTab(tabForDelegate, false); });
            }
        }
        this.EndRow();



        // Content below the tab row starts a new horizontal section, and BeginUnionedArea opens
        // the area that both tabs' content blocks share.
        this.EndLayoutHorizontalSectionAndStartAnother();
        this.BeginUnionedArea();
        // totalSize is computed in the achievements block and reused as the width of the
        // high-score grid, so both grids are equally wide.
        int totalSize;
        this.StartAddingControlsToTab(AchievementsWindowTab.Achievements);
        {
            int firstColumnSize = 102;
            int iconColumnSize = 36;
            int nameColumnSize = 250;
            int descriptionColumnSize = 400;
            // Every column but the last adds 2 to its width. With SteamworksController.IsRunning
            // false: 104 + 38 + 252 + 400 = 794; when true, a second 104 makes 898.
            totalSize = (firstColumnSize + 2);
            if (SteamworksController.IsRunning)
                totalSize += (firstColumnSize + 2);
            totalSize += (iconColumnSize + 2);
            totalSize += (nameColumnSize + 2);
            totalSize += descriptionColumnSize;

            ZenmevelGridColumnDefinition column;
            ZenmevelGridRow headerRow;
            ZenmevelGridCell headerCell;

            this.achievementsGrid = this.AddZenmevelGrid(totalSize, GRID_HEIGHT);
            this.AddControlToCurrentTab(this.achievementsGrid);
            this.achievementsGrid.OverallSizeShrinkageHack = 0.54f;

            // This header row is the grid's first row; the populate methods clear from row 1 so it
            // survives each refill.
            headerRow = this.achievementsGrid.AddRow();
            headerRow.MinimumHeight = 20;
            headerRow.MaximumHeight = 60;
            headerCell = headerRow.AddCell(Language.Current.GetValue("Achievements_Complete"), true);
            headerCell.ForegoundColor = ColorMath.LightYellow;
            headerCell.BackgroundColor = UnityEngine.Color.black;
                // Each header cell is paired with one column whose minimum and maximum widths are
                // equal, fixing its width. The cells added per row in PopulateAchievementsGrid
                // must follow this same order.
                column = this.achievementsGrid.AddColumn();
                column.MinimumWidth = firstColumnSize;
                column.MaximumWidth = firstColumnSize;
                
            // The extra column exists only when SteamworksController.IsRunning is true at init;
            // PopulateAchievementsGrid checks the same flag to add the matching cell, and the two
            // checks must agree or later cells shift by one column.
            if (SteamworksController.IsRunning)
            {
                headerCell = headerRow.AddCell(Language.Current.GetValue("Achievements_Steam"), true);
                headerCell.ForegoundColor = ColorMath.LightYellow;
                headerCell.BackgroundColor = UnityEngine.Color.black;
                column = this.achievementsGrid.AddColumn();
                column.MinimumWidth = firstColumnSize;
                column.MaximumWidth = firstColumnSize;
            }
            
                // The icon column gets an empty, unstyled header.
                headerCell = headerRow.AddCell("", true);

                column = this.achievementsGrid.AddColumn();
                column.MinimumWidth = iconColumnSize;
                column.MaximumWidth = iconColumnSize;

            headerCell = headerRow.AddCell(Language.Current.GetValue("Achievements_Name"), true);
            headerCell.ForegoundColor = ColorMath.LightYellow;
            headerCell.BackgroundColor = UnityEngine.Color.black;
                column = this.achievementsGrid.AddColumn();
                column.MinimumWidth = nameColumnSize;
                column.MaximumWidth = nameColumnSize;

            headerCell = headerRow.AddCell(Language.Current.GetValue("Achievements_Description"), true);
            headerCell.ForegoundColor = ColorMath.LightYellow;
            headerCell.BackgroundColor = UnityEngine.Color.black;
                column = this.achievementsGrid.AddColumn();
                column.MinimumWidth = descriptionColumnSize;
                column.MaximumWidth = descriptionColumnSize;

            // The summary label sits below the grid on the achievements tab and is filled by
            // PopulateAchievementsGrid.
            this.achievementsSummaryLabel = this.AddLabel(550, 20, "");
            AddControlToCurrentTab(this.achievementsSummaryLabel);
        }
        

        this.StartAddingControlsToTab(AchievementsWindowTab.AllTimeHighScores);
        {
            ZenmevelGridRow headerRow;
            
            // Entries are language keys except Language.AI1 and Language.AI2, which are passed as
            // they are; AddHighScoreGridColumn shows an entry itself when its lookup comes back
            // empty. The 21 entries must match, in order, the 21 cells each row gets in
            // PopulateHighScoresGrid.
            List<string> headersToProcess = new List<string>();
            headersToProcess.Add("HighScores_Players");
            headersToProcess.Add("HighScores_AdjustedScore");
            headersToProcess.Add("HighScores_Result");
            headersToProcess.Add("HighScores_MapSeed");
            headersToProcess.Add("HighScores_ScoreOverTime");
            headersToProcess.Add("HighScores_PlayerScore");
            headersToProcess.Add("HighScores_TeamScore");
            headersToProcess.Add("HighScores_GameTime");
            headersToProcess.Add("HighScores_PlayerKillToLoss");
            headersToProcess.Add("HighScores_TeamKillToLoss");
            headersToProcess.Add(Language.AI1);
            headersToProcess.Add(Language.AI2);
            headersToProcess.Add("HighScores_HandicapDiff");
            headersToProcess.Add("HighScores_Cheats");
            headersToProcess.Add("HighScores_PlayerKills");
            headersToProcess.Add("HighScores_PlayerMostBuilt");
            headersToProcess.Add("HighScores_AvailableShips");
            headersToProcess.Add("HighScores_DisabledShips");
            headersToProcess.Add("HighScores_AIModifiers");
            headersToProcess.Add("HighScores_AIMinorFactions");
            headersToProcess.Add("HighScores_Expansions");

            this.allTimeHighScoreGrid = this.AddZenmevelGrid(totalSize, GRID_HEIGHT);
            this.AddControlToCurrentTab(this.allTimeHighScoreGrid);
            headerRow = this.allTimeHighScoreGrid.AddRow();
            headerRow.MinimumHeight = 20;
            headerRow.MaximumHeight = 60;
            foreach (var header in headersToProcess)
                this.AddHighScoreGridColumn(headerRow, header);

            // The close button is created while the high-score tab is current but is never passed
            // to AddControlToCurrentTab, so tab switching never hides it. Clicking it only stops
            // the window from being drawn.
            closeButton = this.AddButton(200, 26, Language.Current.GetValue("OK"), () =>
            {
                this.ShouldBeDrawnNextGUIFrame = false;
            });

        }
        // SetFromControls sizes the window from the controls added above; SubclassPreShow then
        // positions against the resulting Bounds.
        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Places the close button in the bottom-right corner: with a 900 by 600 window and the 200
        // by 26 button it lands at x 700, y 574.
        this.closeButton.childBounds.y = this.Bounds.height - this.closeButton.childBounds.height;
        this.closeButton.childBounds.x = this.Bounds.width - this.closeButton.childBounds.width;
        CenterWindow();
    }

    /// <summary>
    /// Since our GUI will change size based on what text we put in it, we need to keep it centered each
    /// time we draw it.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return true; //don't skip rendering this window
    }

    /// <summary>
    /// Show this window
    /// </summary>
    public void Show(AchievementsWindowTab Tab)
    {
        // When already showing, the Tab argument is ignored and the current tab stays.
        if (this.ShouldBeDrawnNextGUIFrame) //already showing, so don't have to do anything
            return;

        //if we're trying to show it but it's not already initialized, let's do that first.
        //this call will be idempotent
        if (!this.HasInitialized)
            this.PreShow();

        this.ShouldBeDrawnNextGUIFrame = true;
        
        // The tab is set directly rather than through SwitchToTab, so tab button highlighting is
        // not changed here.
        this.currentTab = Tab;
        HideAllTabSpecificElements();
        ShowElementsForTab(this.currentTab);
    }

    private void AddHighScoreGridColumn(ZenmevelGridRow HeaderRow, string ColumnHeadLabelLocaKey)
    {
        // When the lookup gives an empty string the key itself becomes the header text, e.g. an
        // untranslated HighScores_Cheats shows as HighScores_Cheats.
        string label = Language.Current.GetValueIfExists(ColumnHeadLabelLocaKey);
        if (label == "")
            label = ColumnHeadLabelLocaKey;

        ZenmevelGridCell headerCell = HeaderRow.AddCell(label, true);
        headerCell.ForegoundColor = ColorMath.LightYellow;
        headerCell.BackgroundColor = UnityEngine.Color.black;

        // Columns are added through the header row's Table, the high-score grid; unlike the fixed
        // achievement columns, each may range from 20 to 175 wide.
        ZenmevelGridColumnDefinition column = HeaderRow.Table.AddColumn();
        column.MinimumWidth = 20;
        column.MaximumWidth = 175;
    }

    private void PopulateHighScoresGrid()
    {
        // Removes the rows from the previous refill while keeping the header row.
        this.allTimeHighScoreGrid.ClearRowCellContents(1, true);

        List<PlayerGameResult> bestMapGameResults = new List<PlayerGameResult>();
        // Only the values of BestMapResults are needed; they are copied into a list so they can be
        // sorted.
        foreach (var result in Game.Instance.GameSettings.CurrentProfile.BestMapResults.Values)
            bestMapGameResults.Add(result);

        // Order: higher AdjustedScore first, then lower PScoreOverTime, then shorter
        // TotalGameTime, then higher TotalPlayerScore. Two results tied at AdjustedScore 5,000
        // with PScoreOverTime 40 and 55 put the 40 first.
        bestMapGameResults.Sort(delegate(PlayerGameResult s1, PlayerGameResult s2) 
        {
            int firstPass = s2.AdjustedScore.CompareTo(s1.AdjustedScore); // flip these - highest first
            if (firstPass == 0)
                firstPass = s1.PScoreOverTime.CompareTo(s2.PScoreOverTime); // not the normal way around - lower is better
            if (firstPass == 0)
                firstPass = s1.TotalGameTime.CompareTo(s2.TotalGameTime); // not the normal way around - lower is better
            if (firstPass == 0)
                firstPass = s2.TotalPlayerScore.CompareTo(s1.TotalPlayerScore); // flip these - highest first
            return firstPass;
        }); // invert these - we want to sort them by most points scored

        foreach (PlayerGameResult result in bestMapGameResults)
        {
            ZenmevelGridRow row = this.allTimeHighScoreGrid.AddRow();
            row.MinimumHeight = 20;
            row.MaximumHeight = 200;
            // Each AddCell fills the next column, so the cells follow the header order from
            // SubclassInit. Counts use #,##0, so 12345 shows as 12,345.
            ZenmevelGridCell cell = row.AddCell(result.PlayerNames);
            cell = row.AddCell(result.AdjustedScore.ToString("#,##0"));
            // Finished games show win or loss and unfinished ones show incomplete; the color
            // follows the same three cases: light green, red, light yellow.
            cell = row.AddCell(result.IsGameOver ? (result.IsVictory ? Language.Current.GetValue("HighScores_Win") : Language.Current.GetValue("HighScores_Loss")) : Language.Current.GetValue("HighScores_Incomplete"));
            cell.ForegoundColor = result.IsGameOver ? (result.IsVictory ? ColorMath.LightGreen : ColorMath.Red) : ColorMath.LightYellow;
            cell = row.AddCell(result.MapSeed.ToString());
            cell = row.AddCell(result.PScoreOverTime.ToString("#,##0"));
            cell = row.AddCell(result.TotalPlayerScore.ToString("#,##0"));
            cell = row.AddCell(result.TotalTeamScore.ToString("#,##0"));
            cell = row.AddCell(Configuration.ToTimespanString(result.TotalGameTime));
            cell = row.AddCell(result.PlayerKillToLossRatio.ToString("#,##0") + "%");
            // Ratios print as percentages; only values strictly above 100 are green, so exactly
            // 100 shows orange.
            cell.ForegoundColor = result.PlayerKillToLossRatio > 100 ? ColorMath.LightGreen : ColorMath.Orange;
            cell = row.AddCell(result.TeamKillToLossRatio.ToString("#,##0") + "%");
            cell.ForegoundColor = result.TeamKillToLossRatio > 100 ? ColorMath.LightGreen : ColorMath.Orange;
            // Difficulty is rounded to two places and printed without trailing zeros, e.g. 2.50
            // becomes 2.5 and 3.00 becomes 3.
            cell = row.AddCell(Language.CurrentAITypes.GetValue(result.AIType1.ToString()) + " (" + System.Math.Round(result.AIDifficulty1.ToDoubleNonSim(),2).ToString("0.##") + Language.Current.GetValue("AIDifficulty"));
            cell = row.AddCell(Language.CurrentAITypes.GetValue(result.AIType2.ToString()) + " (" + System.Math.Round(result.AIDifficulty2.ToDoubleNonSim(), 2).ToString("0.##") + Language.Current.GetValue("AIDifficulty"));
            cell = row.AddCell(System.Math.Round(result.HandicapDiff.ToDoubleNonSim(), 2).ToString("#,##0.##"));
            cell = row.AddCell(result.Options.HasUsedCheats ? Language.Yes : Language.No);
            cell = row.AddCell(result.TotalPlayerKills.ToString("#,##0"));
            // Stays empty when the ship's _Short language entry is missing; otherwise the short
            // name is followed by the build count in parentheses.
            string mostBuilt = "";
            if (Language.CurrentShips.Contains(result.MostBuiltPlayerShip + "_Short"))
                mostBuilt = Language.CurrentShips.GetValue(result.MostBuiltPlayerShip + "_Short") + " (" + result.MostBuiltPlayerShipCount.ToString("#,##0") + ")";
            cell = row.AddCell(mostBuilt);
            // ??? remains for any AvailableShips value other than the three handled cases.
            string availableShips = "???";
            switch (result.Options.AvailableShips)
            {
                case ShipDifficulty.Normal: availableShips = Language.Current.GetValue("TNormalShips"); break;
                case ShipDifficulty.Simple: availableShips = Language.Current.GetValue("TSimpleShips"); break;
                case ShipDifficulty.Complex: availableShips = Language.Current.GetValue("TComplexShips"); break;
            }
            cell = row.AddCell(availableShips);
            cell = row.AddCell(result.Options.GetDisabledShipTypesString());

            // Names of the enabled AI modifiers are joined with commas; the array index is also
            // the AIModifierData.Dictionary key, so true at 0 and 2 lists the names of entries 0
            // and 2.
            string aiMods = "";
            for (int i = 0; i < result.Options.AIMods.Length; i++)
            {
                if (!result.Options.AIMods[i])
                {
                    continue;
                }
                if (aiMods != "")
                    aiMods += ", ";
                aiMods += AIModifierData.Dictionary[i].Name;
            }
            cell = row.AddCell(aiMods);
            string minorFactions = "";
            // Factions at intensity 0 or less are skipped, and the index is cast to AIMinorFaction
            // for the language key. The intensity is appended only where MaximumIntensity is above
            // 1, so intensity 3 gives the name followed by 3.
            for (int i = 0; i < result.Options.AIMinorFactions.Length; i++)
            {
                if (result.Options.AIMinorFactions[i] <= 0)
                {
                    continue;
                }
                if (minorFactions != "")
                    minorFactions += ", ";
                minorFactions += Language.CurrentMinorFactions.GetValue(((AIMinorFaction)i).ToString());
                if (AIMinorFactionData.Dictionary[i].MaximumIntensity > 1)
                    minorFactions += " " + result.Options.AIMinorFactions[i];
            }
            cell = row.AddCell(minorFactions);
            cell = row.AddCell(result.Options.GetExpansionsString());
        }
    }

    private void PopulateAchievementsGrid()
    {
        this.achievementsGrid.ClearRowCellContents(1, true);
        PlayerProfile profile = Game.Instance.GameSettings.CurrentProfile;
        // hasMine and hasSteam are reset for each achievement inside the loop; the counters
        // accumulate over all displayed achievements.
        bool hasMine = false, hasSteam = false;
        int completeCount = 0, totalCount = 0, goldCount = 0, goldTotal = 0, silverCount = 0, silverTotal = 0, bronzeCount = 0, bronzeTotal = 0;
        List<AchievementStatus> achievementsList = new List<AchievementStatus>();
        // Walks every AchievementType value below the LENGTH sentinel, skipping types with no
        // registered Achievement and those not marked for display, so neither kind counts toward
        // any total.
        for (AchievementType achievementType = (AchievementType)0; achievementType < AchievementType.LENGTH; achievementType++)
        {
            if (!Achievement.Achievements.ContainsKey(achievementType))
                continue;
            Achievement ach = Achievement.Achievements[achievementType];
            if (!ach.IsToBeDisplayed)
                continue;
            hasMine = false;
            hasSteam = false;
            // With no profile nothing counts as complete, but totals still include every displayed
            // achievement, giving e.g. 0/40.
            if (profile != null)
            {
                if (profile.CompletedAchievements.ContainsKey(ach.Type))
                {
                    hasMine = true;
                    completeCount++;
                }
                if (profile.CompletedAchievementsSteam.ContainsKey(ach.Type))
                {
                    hasSteam = true;
                }
            }
            // Incomplete entries get DateTime.Now as a filler date; it is not shown, because the
            // date cell stays empty for them.
            achievementsList.Add(new AchievementStatus(ach.Level, ach.Name, ach.Description, ach.OrderName, hasMine, hasMine ? profile.CompletedAchievements[ach.Type] : System.DateTime.Now, hasSteam));
            totalCount++;
            // Any level other than Gold or Silver is tallied as bronze.
            switch (ach.Level)
            {
                case AchievementLevel.Gold:
                    goldTotal++;
                    if (hasMine)
                        goldCount++;
                    break;
                case AchievementLevel.Silver:
                    silverTotal++;
                    if (hasMine)
                        silverCount++;
                    break;
                default:
                    bronzeTotal++;
                    if (hasMine)
                        bronzeCount++;
                    break;
            }
        }
        // Reads total, then bronze, silver and gold as completed/available pairs, e.g. (12/40 ...,
        // 8/20 ..., 3/12 ..., 1/8 ...). Only CompletedAchievements feeds these counts; the Steam
        // set does not.
        this.achievementsSummaryLabel.SetText(Language.Current.GetValue("Achievements_Header") + " (" + completeCount + "/" + totalCount + " " + Language.Current.GetValue("Achievements_Header_Total") + ", " + bronzeCount + "/" + bronzeTotal + " " + Language.Current.GetValue("Achievements_Header_Bronze") + ", " + silverCount + "/" + silverTotal + " " + Language.Current.GetValue("Achievements_Header_Silver") + ", " + goldCount + "/" + goldTotal + " " + Language.Current.GetValue("Achievements_Header_Gold") + ")");
        // Rows sort by OrderName, then by level value for equal names, so achievements sharing an
        // OrderName sit together.
        achievementsList.Sort(delegate(AchievementStatus a1, AchievementStatus a2)
        {
            int firstPass = a1.OrderName.CompareTo(a2.OrderName);
            if (firstPass == 0)
                firstPass = a1.Level.CompareTo(a2.Level);
            return firstPass;
        });
        foreach (AchievementStatus status in achievementsList)
        {
            ZenmevelGridRow row = this.achievementsGrid.AddRow();
            row.MinimumHeight = 20;
            row.MaximumHeight = 200;
            ZenmevelGridCell cell;
            // Cells follow the header columns: date, the optional Steam cell, icon, name,
            // description. Completed rows show date, name and description in light green.
            cell = row.AddCell(status.Complete ? status.CompletionDate.ToShortDateString() : "");
            if (status.Complete)
                cell.ForegoundColor = ColorMath.LightGreen;
            if (SteamworksController.IsRunning)
            {
                cell = row.AddCell(status.SteamComplete ? Language.Yes : "", true);
            }
            cell = row.AddCell(status.Icon);
            cell = row.AddCell(status.Name);
            if (status.Complete)
                cell.ForegoundColor = ColorMath.LightGreen;
            cell = row.AddCell(status.Description);
            if (status.Complete)
                cell.ForegoundColor = ColorMath.LightGreen;
        }
    }

    /// <summary>
    /// Singleton instance reference
    /// </summary>
    public static AchievementsWindow Instance = new AchievementsWindow();

    /// <summary>
    /// Length is a count sentinel rather than a tab: it sizes tabButtons and ends the button loop
    /// in SubclassInit.
    /// </summary>
    public enum AchievementsWindowTab { AllTimeHighScores, Achievements, Length }
    
    /// <summary>
    /// Row data for one achievement in the achievements grid, with a medal icon chosen from its
    /// level and completion.
    /// </summary>
    public class AchievementStatus
    {
        public AchievementLevel Level;
        public GameImage Icon;
        public string Name;
        public string OrderName;
        public string Description;
        public bool Complete;
        public bool SteamComplete;
        public System.DateTime CompletionDate;
        public AchievementStatus(AchievementLevel Level, string Name, string Description, string OrderName, bool Complete, System.DateTime CompletionDate, bool SteamComplete)
        {
            this.Level = Level;
            this.Name = Name;
            this.Description = Description;
            this.OrderName = OrderName;
            this.Complete = Complete;
            this.CompletionDate = CompletionDate;
            this.SteamComplete = SteamComplete;
            // The six medal images are loaded on the first construction and shared by all
            // instances through static fields; BronzeOff alone is checked as the marker for all
            // six.
            if (BronzeOff == null)
            {
                BronzeOff = Game.Instance.LoadImage("Achievements/Bronze32Off", true, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                BronzeOn = Game.Instance.LoadImage("Achievements/Bronze32On", true, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                SilverOff = Game.Instance.LoadImage("Achievements/Silver32Off", true, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                SilverOn = Game.Instance.LoadImage("Achievements/Silver32On", true, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                GoldOff = Game.Instance.LoadImage("Achievements/Gold32Off", true, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                GoldOn = Game.Instance.LoadImage("Achievements/Gold32On", true, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
            }
            // Completion picks the On or Off image; any level other than Silver or Gold uses the
            // bronze pair.
            switch (this.Level)
            {
                case AchievementLevel.Silver:
                    if (this.Complete)
                        this.Icon = AchievementsWindow.AchievementStatus.SilverOn;
                    else
                        this.Icon = AchievementsWindow.AchievementStatus.SilverOff;
                    break;
                case AchievementLevel.Gold:
                    if (this.Complete)
                        this.Icon = AchievementsWindow.AchievementStatus.GoldOn;
                    else
                        this.Icon = AchievementsWindow.AchievementStatus.GoldOff;
                    break;
                default:
                    if (this.Complete)
                        this.Icon = AchievementsWindow.AchievementStatus.BronzeOn;
                    else
                        this.Icon = AchievementsWindow.AchievementStatus.BronzeOff;
                    break;
            }
        }

        private static GameImage BronzeOff = null;
        private static GameImage BronzeOn = null;
        private static GameImage SilverOff = null;
        private static GameImage SilverOn = null;
        private static GameImage GoldOff = null;
        private static GameImage GoldOn = null;
    }
    #endregion
}
