using System.Collections.Generic;
using Zenmevel.Universal;

public partial class InGameStatsWindow : AbstractZenmevelWindow {
    /// <summary>
    /// The constructor is private, so instances can only be created from inside this class. The
    /// window sits in the bottom order tier, can't be dragged, and hides the game HUD while it
    /// shows.
    /// </summary>
    private InGameStatsWindow()
        : base( WindowOrderTier.Bottom ) {
        base.AllowsDragging = false;
        base.SuppressesGameHUD = true;
    }

    #region Tabs
        //the current tab
        public StatsWindowTab CurrentTab = StatsWindowTab.Scores;
        /// <summary>
        /// Indexed directly by (int)StatsWindowTab, so every tab value must be below 12 or
        /// SwitchToTab throws IndexOutOfRangeException.
        /// </summary>
        private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[12];
        private const StatsWindowTab DEFAULT_TAB = StatsWindowTab.Scores;
        //there's a range of numbers for the tabs, which makes it a little easier to determine if one is in the
        //2nd row of them, and thus needs its color indicated in a special way
        private const StatsWindowTab START_OF_SECOND_TAB_ROW = StatsWindowTab.StatsMilitary;
        //this is a dictionary of lists of controls that each individual tab uses. 
        //It's used to turn them on and off as necessary, 
        //and to avoid having to check the individual tab every frame, instead only doing it when we switch tabs.
        private Dictionary<StatsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new
            Dictionary<StatsWindowTab, List<AbstractZenmevelControl>>();
        //used when setting up the tabs, so that we can quickly add controls to it
        private StatsWindowTab tabCurrentlyAddingControlsTo = StatsWindowTab.Scores;
        //when requesting the window from elswhere, this is the tab it should switch to
        private StatsWindowTab externallyRequestedTab = StatsWindowTab.Scores;

        //When other tabs want to request the opening of this one, 
        //they should use this object, mostly so they can 
        //avoid requesting other Stuff that would interfere with the initialization of the reference window,
        //so that critical unit type is already pre-loaded
        public ForegroundObjectType ReferenceTabShouldUseThisTypeOnNextOpen = ForegroundObjectType.None;

        //used for the live data grid, where we display the current shields of divisions and the like
        private ZenmevelLabel liveDataGridPlayerLabel = null;
        private ZenmevelSingleSelectDropdown<Player> liveDataGridPlayerSelect = null;

        //used on the ResourceFlowBreakout tab
        private ZenmevelGrid resourceFlowBreakoutGrid = null;
        private ZenmevelToggle resourceFlowBreakoutSummaryModeToggle = null;

        //used on the GalaxyStats tab
        private ZenmevelLabel galaxyStatsLabel = null;

        //used on the Stats tabs
        private ZenmevelGrid statsMilitaryGrid = null;
        private ZenmevelGrid statsEconomyGrid = null;
        private ZenmevelGrid statsTechnologyGrid = null;
        private ZenmevelGrid statsShipsByPlayerGrid = null;
        private ZenmevelGrid statsTypesByPlayerGrid = null;

        # region scores tab control references
            //used on the scores tab, since we have a bunch of elements that show up across several rows
            private readonly List<ZenmevelLabel> scoresPlayerNameLabels =      new List<ZenmevelLabel>();
            private readonly List<ZenmevelLabel> scoresPlayerScoreLabels =     new List<ZenmevelLabel>();
            private readonly List<ZenmevelLabel> scoresPlayerScoreRawLabels =  new List<ZenmevelLabel>();
            private readonly List<ZenmevelLabel> scoresPlayerColorLabels =     new List<ZenmevelLabel>();
            private readonly List<ZenmevelLabel> scoresPlayerStatusLabels =    new List<ZenmevelLabel>();
            private readonly List<ZenmevelLabel> scoresPlayerFPSLabels =       new List<ZenmevelLabel>();
            //buttons for the player rows
            private readonly List<ZenmevelButton> scoresPlayerCurrentlyViewingButtons = new List<ZenmevelButton>();
            private readonly List<ZenmevelButton> scoresPlayerSwitchUIToButtons = new List<ZenmevelButton>();
            //used during the score tab display
            public bool WaitingForPlayersMessageIsShowing = false;
        #endregion

        # region history tab control references
            public bool ChatLineHasComeInSinceLastLogDisplay = false;
        #endregion

        #region options tab control references
            private ZenmevelLabel gameSpeedLabel = null;
            private ZenmevelLabel gameSpeedAnalysisLabel = null;
            private ZenmevelLabel performanceModeLabel = null;
            private ZenmevelSingleSelectDropdown<PerformanceModeData> performanceModeSelect = null;
        #endregion

        #region objectives tab control references
            //used on the objectives tab
            private ZenmevelButtonTextlineSet objectivesTextlineSet = null;
            //used on the chat tab
            private ZenmevelButtonTextlineSet chatTextlineSet = null;
            private ZenmevelTextbox chatTextbox = null;
            private ZenmevelButton chatSendButton = null;
        #endregion

        #region reference tab control references
            private ZenmevelSingleSelectDropdown<ForegroundUnitType> referenceUnitTypeSelect = null;
            private ZenmevelSingleSelectDropdown<ReferenceMarkFilter> referenceMarkFilterSelect = null;
            private ZenmevelSingleSelectDropdown<ReferenceScopeFilter> referenceScopeFilterSelect = null;
            private ZenmevelSingleSelectDropdown<ReferenceCategoryFilter> referenceCategoryFilterSelect = null;
            private ZenmevelSingleSelectDropdown<ReferenceComparisonType> referenceComparisonTypeSelect = null;

            private ZenmevelGrid referencePossibleOpponentsGrid = null;
        #endregion

        #region journal tab control references
            private ZenmevelButtonSet<JournalEntry> journalButtonSet = null;
            private ZenmevelLabel journalDisplay = null;
        #endregion
    #endregion

    #region new game start up
        /// <summary>
        /// The dropdowns are null-checked because they may not be built yet when a new game starts.
        /// </summary>
        protected override void SubclassReinitializeForNewGame()
        {
            if ( this.liveDataGridPlayerSelect != null )
                this.liveDataGridPlayerSelect.SetItems(null);

            if ( this.referenceUnitTypeSelect != null )
                this.referenceUnitTypeSelect.SetItems(null);

            if ( this.journalButtonSet != null )
                this.journalButtonSet.SetItems(null);

            this.JournalEntriesNotViewedYet.Clear();
            this.journalToShowOnNextShow = null;

            this.WaitingForPlayersMessageIsShowing = false;
            this.ChatLineHasComeInSinceLastLogDisplay = false;
            this.ReferenceTabShouldUseThisTypeOnNextOpen = ForegroundObjectType.None;
            // -1 is the same "no update yet" value that SwitchToTab uses, so the first live grid
            // update after a new game isn't taken from the previous game's timing.
            this.gameSecondOfLastLiveDataGridUpdate = -1;
            this.forceUpdateOfDataGrid = false;

            this.resourceFlowData.Clear();
            resourceFlowDataSorters.Clear();

            //objectives
            objectivesNeedsRefresh = false;
            haveAddedObjective = false;
            objectiveNestingLevel = 0;
            lastAddedObjectiveTextLine = null;
            // The font and color go back to their defaults so that styling left over from the last
            // objective of the previous game doesn't carry into the next.
            WorkingObjectiveFontType = defaultWorkingObjectiveFontType;
            WorkingObjectiveColor = defaultWorkingObjectiveColor;

            //reference
            referencePossibleOpponentsDataNeedsRefresh = false;
            referencePossibleOpponentsDisplayNeedsRefresh = false;
            referencePossibleOpponentsData.Clear();
            referencePossibleOpponentsSorters.Clear();

            //history
            this.journalToShowOnNextShow = null;
        }
    #endregion

    #region tabs
        private void SwitchToTab( StatsWindowTab NewTab, bool IsForPreShow )
        {
            // IsForPreShow forces the restyle and visibility pass even when the tab hasn't
            // changed, since every tab's controls may have been left hidden or stale since the
            // window was last shown. Without it, reopening on the same tab would skip showing its
            // controls.
            if ( ( this.CurrentTab != NewTab ) || IsForPreShow == true )
            {
                //turn the previous tab button off
                this.tabButtons[(int)this.CurrentTab].RevertTextColorToDefault();
                this.tabButtons[(int)this.CurrentTab].Style = null;
                //actually switch to the new tab
                this.CurrentTab = NewTab;
                //turn the new button on
                this.tabButtons[(int)this.CurrentTab].TextColor = ColorMath.Yellow;
                // Order matters here. Everything is hidden and the expanded dropdown and active
                // textbox are closed before the new tab's controls are shown, so the focus the
                // chat tab sets while being shown isn't closed again straight away.
                this.tabButtons[(int)this.CurrentTab].Style = MainCameraLogic.Instance.CurrentSkin.customStyles[8];
                //hide the old stuff
                this.HideAllTabSpecificElements();
                //reset where we are in active textboxes, so that we aren't either typing
                //in the wrong place, or potentially crashing because we can't see the expanded box
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
                //turn the new stuff on
                this.ShowElementsForTab( this.CurrentTab );

                //set the first update time to something that won't update right away--blank it, in other words
                this.gameSecondOfLastLiveDataGridUpdate = -1;
                // The force flag is cleared as well, so a forced refresh requested for the
                // previous tab doesn't carry over to the new one.
                this.forceUpdateOfDataGrid = false;
            }
        }

        private void StartAddingControlsToTab( StatsWindowTab Tab )
        {
            this.tabCurrentlyAddingControlsTo = Tab;
            // Calling this again for a tab already started keeps its existing list and appends to
            // it, so controls are never dropped by a second call.
            if ( this.tabSpecificControls.ContainsKey( this.tabCurrentlyAddingControlsTo ) == false )
                this.tabSpecificControls.Add( this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>() );
            this.StartNewAlternateContentForUnionedArea();
        }

        private void AddControlToCurrentTab( AbstractZenmevelControl Control )
        {
            // StartAddingControlsToTab must run first for the target tab. Otherwise the default
            // target is used, and that throws if it was never registered.
            this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add( Control );
        }

        //turns off all of the tab specific controls
        private void HideAllTabSpecificElements()
        {
            // This hides the current tab's controls too, so it must always be followed by
            // ShowElementsForTab or the window stays empty.
            foreach ( KeyValuePair<StatsWindowTab, List<AbstractZenmevelControl>> entry in this.tabSpecificControls )
            {
                foreach ( AbstractZenmevelControl Control in entry.Value )
                {
                    Control.IsVisible = false;
                }
            }
        }

        //shows all elements a specific tab has; does nothing with visibility for others
        private void ShowElementsForTab( StatsWindowTab Tab )
        {
            // This indexer throws KeyNotFoundException for a tab that never had
            // StartAddingControlsToTab called on it, so every tab reachable through SwitchToTab
            // must be registered during setup, even if it has no controls.
            List<AbstractZenmevelControl> controls = this.tabSpecificControls[Tab];
            foreach ( AbstractZenmevelControl control in controls )
                control.IsVisible = true;

            if ( Tab == StatsWindowTab.Scores )
                this.PrepareForShowingScoresTab();
            // The chat box is emptied and focused every time the tab is shown, so half-typed text
            // doesn't survive a tab switch.
            if ( Tab == StatsWindowTab.Chat )
            {
                this.chatTextbox.SetText( "" );
                this.chatTextbox.SetFocus();
            }

            // The paging controls are toggled here on every show rather than through the per-tab
            // lists, so they end up visible only on the Reference tab.
            this.previousReferencePageButton.IsVisible = Tab == StatsWindowTab.Reference;
            this.pagingDescriptionLabel.IsVisible = Tab == StatsWindowTab.Reference;
            this.nextReferencePageButton.IsVisible = Tab == StatsWindowTab.Reference;

            // The player selector is shared by three tabs, so it is switched on or off here for
            // each tab instead of being added to one tab's list.
            switch ( Tab )
            {
                case StatsWindowTab.ResourceFlowBreakout:
                case StatsWindowTab.StatsShipsByPlayer:
                case StatsWindowTab.StatsTypesByPlayer:
                    this.liveDataGridPlayerLabel.IsVisible = true;
                    this.liveDataGridPlayerSelect.IsVisible = true;
                    break;
                default:
                    this.liveDataGridPlayerLabel.IsVisible = false;
                    this.liveDataGridPlayerSelect.IsVisible = false;
                    break;
            }
        }
    #endregion

    #region live data grid
        /// <summary>
        /// -1 means the live data grid hasn't been updated since the last tab switch or new game.
        /// </summary>
        private int gameSecondOfLastLiveDataGridUpdate = -1;
        private bool forceUpdateOfDataGrid = false;
    #endregion 

    #region Resource flow tab
        private readonly List<ResourceFlowBreakoutLineItem> resourceFlowData = new
            List<ResourceFlowBreakoutLineItem>();
        private readonly List<ResourceFlowBreakoutLineItemComparer> resourceFlowDataSorters = new
            List<ResourceFlowBreakoutLineItemComparer>();
    #endregion

    #region Objectives tab
        public bool HasViewedObjectives = false;

        //just to prevent it from unnecessarily updating
        //so it'll only update when this is true
        //and when it gets into PreShow() it'll only continue if it's needed
        //that way things like bot commands won't slow the game down nearly so much
        private bool objectivesNeedsRefresh = false;

        //used when dynamically filling in the objectives tab
        private bool haveAddedObjective = false;
        private int objectiveNestingLevel = 0;
        private TextLine lastAddedObjectiveTextLine = null;
        private bool havePendingHeader = false;
        //these are some tuning values we're using to make it obvious between the headers and standard
        //objectives
        private const FontType defaultWorkingObjectiveFontType = FontType.MediumInfo;
        private FontType WorkingObjectiveFontType = defaultWorkingObjectiveFontType;
        private UnityEngine.Color WorkingObjectiveColor = defaultWorkingObjectiveColor;
    #endregion

    #region reference tab
        /// <summary>
        /// This is the number of reference result rows shown on one page.
        /// </summary>
        private const int MAX_ROWS_PER_PAGE = 15;

        private bool referencePossibleOpponentsDataNeedsRefresh = false;
        private bool referencePossibleOpponentsDisplayNeedsRefresh = false;

        private readonly List<ReferenceCombatMatchupLineItem> referencePossibleOpponentsData = new
            List<ReferenceCombatMatchupLineItem>();
        private readonly List<ReferenceCombatMatchupLineItemComparer> referencePossibleOpponentsSorters =
            new List<ReferenceCombatMatchupLineItemComparer>();
        private readonly List<ForegroundObjectType> RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes =
            new List<ForegroundObjectType>();

        private int currentPageOfReferenceResults = 0;
        private int currentNumberOfReferencePages = 0;
        private ZenmevelButton previousReferencePageButton = null;
        private ZenmevelButton nextReferencePageButton = null;
        private ZenmevelLabel pagingDescriptionLabel = null;
    #endregion

    #region history tab
        /// <summary>
        /// This is public so outside code can see unread entries. It is cleared for each new game.
        /// </summary>
        public readonly List<JournalEntry> JournalEntriesNotViewedYet = new List<JournalEntry>();
        private JournalEntry journalToShowOnNextShow = null;
    #endregion

    #region stats tab
        private readonly List<StatsMilitaryLineItem> statsMilitaryData = new List<StatsMilitaryLineItem>();
        private readonly List<StatsMilitaryLineItemComparer> statsMilitarySorters = new List<StatsMilitaryLineItemComparer>();
        private readonly List<StatsEconomyLineItem> statsEconomyData = new List<StatsEconomyLineItem>();
        private readonly List<StatsEconomyLineItemComparer> statsEconomySorters = new List<StatsEconomyLineItemComparer>();
        private readonly List<StatsTechnologyLineItem> statsTechnologyData = new List<StatsTechnologyLineItem>();
        private readonly List<StatsTechnologyLineItemComparer> statsTechnologySorters = new List<StatsTechnologyLineItemComparer>();
        private readonly List<StatsShipsByPlayerLineItem> statsShipsByPlayerData = new List<StatsShipsByPlayerLineItem>();
        private readonly List<StatsShipsByPlayerLineItemComparer> statsShipsByPlayerSorters = new List<StatsShipsByPlayerLineItemComparer>();
        private readonly List<StatsTypesByPlayerLineItem> statsTypesByPlayerData = new List<StatsTypesByPlayerLineItem>();
        private readonly List<StatsTypesByPlayerLineItemComparer> statsTypesByPlayerSorters = new List<StatsTypesByPlayerLineItemComparer>();
    #endregion

    #region showing
        /// <summary>
        /// This doesn't switch tabs itself. It only stores the requested tab and flags the window
        /// to draw next GUI frame, so calling it more than once before that frame keeps only the
        /// last tab.
        /// </summary>
        public void Show( StatsWindowTab Tab )
        {
            this.ShouldBeDrawnNextGUIFrame = true;
            this.externallyRequestedTab = Tab;
        }
    #endregion
}
