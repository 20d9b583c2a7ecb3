/*
 * Builds the whole control layout of the in-game stats window once, inside SubclassInit. It
 * creates a two-row strip of tab buttons, then a unioned area where each tab's controls are
 * registered after a StartAddingControlsToTab call, then a footer shared by all tabs, and finally
 * a sizing pass. Most controls are kept in fields that the rest of the partial class fills at
 * runtime. The handlers wired here mostly raise flags such as forceUpdateOfDataGrid or
 * referencePossibleOpponentsDataNeedsRefresh, or hand ascending/descending comparer pairs to
 * UpdateComparerList, rather than recomputing data themselves. The sizing pass must come after
 * SetFromControls, because it reads the laid-out bounds of the close button to stretch grids, text
 * lists and journal controls down to the footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Zenmevel.Universal;
using Zenmevel.HotM.Core;
using Zenmevel.HotM.ExternalVis;
using UnityEngine;

public partial class InGameStatsWindow : AbstractZenmevelWindow
{
    #region setup

    /// <summary>
    /// Lays out every control of the window in one pass. Order matters: rows are opened and closed
    /// around groups of controls, each tab's controls must follow its StartAddingControlsToTab
    /// call, and the final size adjustments read bounds that only exist after SetFromControls has
    /// run.
    /// </summary>
    protected override void SubclassInit()
    {
        #region top row tabs

        // One 120x26 button is created per tab value, from 0 up to but not including _Max. Each
        // button is stored in tabButtons at the tab's integer value, so that array must hold at
        // least _Max entries. The label key is "StatsWindowTab_Name_" plus the enum member name,
        // so renaming a member also changes the localization key it needs.
        this.BeginRow();
        for ( StatsWindowTab type = (StatsWindowTab)0; type < StatsWindowTab._Max; type++ )
        {
            // Tabs that come before StatsMilitary in enum order go on the first row, and
            // StatsMilitary plus every tab after it go on the second. Reordering the enum
            // therefore moves buttons between the rows.
            if ( type == StatsWindowTab.StatsMilitary )
            {
                //go to the lower row
                this.EndRow();
                this.BeginRow();
            }

            //enclose this so the reference below is properly timed
            StatsWindowTab typeForDelegate = type;
            this.tabButtons[(int)type] = this.AddButton( 120, 26, Language.Current.GetValue( "StatsWindowTab_Name_" + type.ToString() ),
                () =>
                {
                    this.SwitchToTab( typeForDelegate, false );
                } );
        }
        this.EndRow();

        // Closes the tab-button section so that the tab contents below are laid out in a separate
        // section under the button rows.
        this.EndLayoutHorizontalSectionAndStartAnother();

        #endregion

        #region within unioned area

        // Everything up to EndUnionedArea is the per-tab content. The current tab set by
        // StartAddingControlsToTab decides which tab each AddControlToCurrentTab call files the
        // control under.
        this.BeginUnionedArea();

        #region resourceFlowBreakout

        this.StartAddingControlsToTab( StatsWindowTab.ResourceFlowBreakout );
        // The 600x350 size is only the starting size; the width is reset to the window width minus
        // 10 after layout, at the end of this method.
        this.resourceFlowBreakoutGrid = this.AddZenmevelGrid( 600, 350 );
        this.AddControlToCurrentTab( this.resourceFlowBreakoutGrid );
        // The grid-wide click and mouseover events are routed to handler methods of this class
        // rather than to per-cell lambdas, except for the header cells below.
        this.resourceFlowBreakoutGrid.OverallClickDelegate = ResourceFlowsGridOverallClickHandler;
        this.resourceFlowBreakoutGrid.OverallMouseoverDelegate = ResourceFlowsGridOverallMouseoverHandler;
        // Five columns whose minimum and maximum widths are equal, so they never stretch: 300 +
        // 135 + 135 + 70 + 100 = 740 pixels. Their order must match the five header cells added
        // below: object, planet, reason, metal rate, energy rate.
        ZenmevelGridColumnDefinition column = this.resourceFlowBreakoutGrid.AddColumn();
        column.MinimumWidth = 300;
        column.MaximumWidth = 300;
        column = this.resourceFlowBreakoutGrid.AddColumn();
        column.MinimumWidth = 135;
        column.MaximumWidth = 135;
        column = this.resourceFlowBreakoutGrid.AddColumn();
        column.MinimumWidth = 135;
        column.MaximumWidth = 135;
        column = this.resourceFlowBreakoutGrid.AddColumn();
        column.MinimumWidth = 70;
        column.MaximumWidth = 70;
        column = this.resourceFlowBreakoutGrid.AddColumn();
        column.MinimumWidth = 100;
        column.MaximumWidth = 100;
        // The first row is the header row; its height may range from 20 to 60 pixels.
        ZenmevelGridRow row = this.resourceFlowBreakoutGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;

        {
            // Each header cell sits in its own brace block so the name HeaderCell can be reused.
            // Clicking a header passes both an ascending and a descending comparer for that column
            // to UpdateComparerList, which decides which one applies.
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ResourceFlowBreakoutGrid_Header_ForegroundObject" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_ForegroundObjectShortName_Ascending ), new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_ForegroundObjectShortName_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ResourceFlowBreakoutGrid_Header_Planet" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_PlanetName_Ascending ), new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_PlanetName_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ResourceFlowBreakoutGrid_Header_Reason" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_Reason_Ascending ), new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_Reason_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ResourceFlowBreakoutGrid_Header_MetalRate" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_MetalRate_Ascending ), new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_MetalRate_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ResourceFlowBreakoutGrid_Header_EnergyRate" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_EnergyRate_Ascending ), new ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem.CompareBy_EnergyRate_Descending ) );
            };
        }

        // The field is assigned inside the AddControlToCurrentTab argument, so a single expression
        // both stores the toggle and files it under the current tab. Its change handler only marks
        // the data grid for a forced refresh and returns true on every change.
        this.AddControlToCurrentTab( this.resourceFlowBreakoutSummaryModeToggle = AddToggle( 300, 26, Language.Current.GetValue( "resourceFlowBreakoutSummaryModeToggle" ),
            ( a ) =>
            {
                this.forceUpdateOfDataGrid = true;
                return true;
            } ) );
        // The tooltip line is added each time the mouse is over the toggle, through the shared GUI
        // manager, with normal priority.
        this.resourceFlowBreakoutSummaryModeToggle.SetMouseoverDelegate( () =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "resourceFlowBreakoutSummaryModeToggle_Tooltip" ), TooltipLinePriorityType.Normal );
        } );

        #endregion

        #region galaxy stats tab

        this.StartAddingControlsToTab( StatsWindowTab.GalaxyStats );
        // The galaxy stats tab is a single empty 900x400 label whose text is filled in elsewhere.
        this.AddControlToCurrentTab( this.galaxyStatsLabel = AddLabel( 900, 400, "" ) );

        #endregion

        #region scores tab

        this.StartAddingControlsToTab( StatsWindowTab.Scores );

        // Header labels for the scores table. Their widths (250, 100, 100, 60, 50, 100, 100, 370)
        // match the per-player controls below so the columns line up. The blank 100-wide label
        // sits above the "SwitchUITo" buttons.
        this.BeginRow();
        this.AddControlToCurrentTab( AddLabel( 250, 20, Language.Current.GetValue( "Scores_Header_PlayerName" ) ) );
        this.AddControlToCurrentTab( AddLabel( 100, 20, Language.Current.GetValue( "Scores_Header_Score" ) ) );
        this.AddControlToCurrentTab( AddLabel( 100, 20, Language.Current.GetValue( "Scores_Header_Score_Raw" ) ) );
        this.AddControlToCurrentTab( AddLabel( 60, 20, Language.Current.GetValue( "Scores_Header_Color" ) ) );
        this.AddControlToCurrentTab( AddLabel( 50, 20, Language.Current.GetValue( "Scores_Header_FPS" ) ) );
        this.AddControlToCurrentTab( AddLabel( 100, 20, Language.Current.GetValue( "Scores_Header_CurrentlyViewing" ) ) );
        this.AddControlToCurrentTab( AddLabel( 100, 20, "" ) );
        this.AddControlToCurrentTab( AddLabel( 370, 20, Language.Current.GetValue( "Scores_Header_Status" ) ) );
        this.EndRow();

        // A fixed block of 10 player rows. Row i's controls are added at index i of each scores
        // list, and the button lambdas use i as an index into Game.Instance.players, so list
        // index, row and player index all match. The name label is 30 pixels tall on rows 8 and 9
        // and 20 on the others.
        for ( int i = 0; i < 10; i++ )
        {
            this.BeginRow();
            ZenmevelLabel l;
            ZenmevelButton b;

            l = this.AddLabel( 250, i >= 8 ? 30 : 20, "" );
            this.AddControlToCurrentTab( l );
            this.scoresPlayerNameLabels.Add( l );

            l = this.AddLabel( 100, 20, "" );
            this.AddControlToCurrentTab( l );
            this.scoresPlayerScoreLabels.Add( l );

            l = this.AddLabel( 100, 20, "" );
            this.AddControlToCurrentTab( l );
            this.scoresPlayerScoreRawLabels.Add( l );

            l = this.AddLabel( 60, 20, "" );
            this.AddControlToCurrentTab( l );
            this.scoresPlayerColorLabels.Add( l );

            l = this.AddLabel( 50, 20, "" );
            this.AddControlToCurrentTab( l );
            this.scoresPlayerFPSLabels.Add( l );

            // Same per-iteration copy as in the tab loop, so each row's buttons refer to their own
            // player index.
            int indexForDelegate = i;
            b = this.AddButton( 100, 20, "",
                () =>
                {
                    // The player is looked up when the button is clicked, not at setup, so the
                    // button follows whatever is at that index of the players list at that moment.
                    // A PlanetNumber of -10 is handled by switching to the galaxy view if it is
                    // not already shown.
                    Player eachPlayer = Game.Instance.players[indexForDelegate];
                    if ( eachPlayer.SyncedLocalDataSim.PlanetNumber == -10 )
                    {
                        if ( !Game.Instance.ShowGalaxyView )
                            Game.Instance.SwitchBetweenPlanetAndGalaxyView();
                    }
                    else
                    {
                        // Any other planet number is range-checked against the planets list.
                        // Negative values other than -10, or indexes at or past Count, do nothing.
                        int planetIndex = eachPlayer.SyncedLocalDataSim.PlanetNumber;
                        if ( planetIndex >= 0 && planetIndex < Game.Instance.planets.Count )
                        {
                            Planet eachPlanet = Game.Instance.planets[planetIndex];
                            // Obstacles and planets not known to humans are skipped silently.
                            // Otherwise the camera jumps to that player's planet, viewport centre
                            // and zoom level, and only then leaves galaxy view so the planet view
                            // is what shows.
                            if ( !eachPlanet.IsObstacle && eachPlanet.KnownToHumans() )
                            {
                                Game.Instance.SetCurrentPlanet( eachPlanet, true );
                                Game.Instance.SetViewportCenter( eachPlayer.SyncedLocalDataSim.ViewportCenterX, eachPlayer.SyncedLocalDataSim.ViewportCenterY );
                                Game.Instance.SetZoomWithSpeed( eachPlayer.SyncedLocalDataSim.ZoomLevel, true, false, Mat.Zero );
                                if ( Game.Instance.ShowGalaxyView )
                                    Game.Instance.SwitchBetweenPlanetAndGalaxyView();
                            }
                        }
                    }
                } );
            this.AddControlToCurrentTab( b );
            this.scoresPlayerCurrentlyViewingButtons.Add( b );

            b = this.AddButton( 100, 20, Language.Current.GetValue( "SwitchUITo" ),
                () =>
                {
                    Player eachPlayer = Game.Instance.players[indexForDelegate];

                    // Switches the UI to that player's Number field, which is not necessarily the
                    // same as the row index.
                    Game.Instance.SetUserInterfaceLocalPlayerNumber( eachPlayer.Number, false );
                } );
            this.AddControlToCurrentTab( b );
            this.scoresPlayerSwitchUIToButtons.Add( b );

            l = this.AddLabel( 370, 20, "" );
            this.AddControlToCurrentTab( l );
            this.scoresPlayerStatusLabels.Add( l );

            this.EndRow();
        }

        // A blank 20x30 label acts as vertical spacing between the player rows and the game-speed
        // line.
        this.AddControlToCurrentTab( AddLabel( 20, 30, "" ) );

        this.BeginRow();
        this.AddControlToCurrentTab( this.gameSpeedLabel = AddLabel( 150, 20, "" ) );
        this.AddControlToCurrentTab( this.gameSpeedAnalysisLabel = AddLabel( 550, 20, "" ) );
        this.EndRow();

        this.AddControlToCurrentTab( this.performanceModeLabel = AddLabel( 700, 20, "" ) );
        this.BeginRow();
        // Lists every entry of PerformanceModeData.List with no change handler (null), showing
        // each item's Text, so choosing an entry has no effect until Apply is pressed.
        this.AddControlToCurrentTab( this.performanceModeSelect = AddSingleSelect<PerformanceModeData>( 300, 26, PerformanceModeData.List, null, ( PerformanceModeData Item, bool IsForExpandedList ) =>
        {
            return Item.Text;
        } ) );
        this.performanceModeSelect.SetItemMouseoverDelegate( ( PerformanceModeData Item ) =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.Description, TooltipLinePriorityType.DropdownItem );
        } );
        this.AddControlToCurrentTab( AddButton( 150, 26, Language.Current.GetValue( "Apply" ), () =>
        {
            // Apply acts only when something is selected and that item is still in
            // PerformanceModeData.List.
            PerformanceModeData data = this.performanceModeSelect.GetSelectedItem();

            if ( data != null && PerformanceModeData.List.Contains( data ) )
            {
                // A command is sent only when no performance options exist yet or the chosen mode
                // differs from the current one, so applying the mode already in use sends nothing.
                // The change is requested as a game command carrying the mode's integer value
                // rather than written to the options directly.
                if ( Game.Instance.Options.Performance == null || Game.Instance.Options.Performance.Mode != data.Mode )
                {
                    //fire off command to do a profile change
                    GameCommand command = GameCommand.Create( GameCommandType.ChangePerformanceProfile, false );
                    command.Fill( (int)data.Mode );
                    Game.Instance.RequestGameCommand( command );
                }
            }
        } ) );
        this.EndRow();


        #endregion

        #region objectives tab

        this.StartAddingControlsToTab( StatsWindowTab.Objectives );

        ZenmevelButtonTextlineSet textlineSet;

        // The objectives list takes no initial items (null). A click runs the line's own
        // ClickDelegate if it has one, and the double-click flag is ignored. Each line is drawn
        // from a GUIContent taken from GetNextFree, showing DrawnText followed by AddedText in the
        // line's colour and font.
        this.objectivesTextlineSet = textlineSet = AddButtonTextlineSet( 400, 300,
            null,
            ( TextLine Item, bool IsDoubleClick ) =>
        {
            if ( Item.ClickDelegate != null )
                Item.ClickDelegate();
        },
            ( TextLine Item ) =>
        {
            ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
            content.Text = Item.DrawnText + Item.AddedText;
            content.TextMainColor = Item.InnerColor;
            content.TextFont = Item.DrawnFontType;
            return content;
        } );
        this.AddControlToCurrentTab( textlineSet );
        this.objectivesTextlineSet.SetItemMouseoverDelegate(
        ( TextLine Item ) =>
        {
            // Mouseover is handed to the line's own MouseoverDelegate, if set, so each objective
            // line supplies its own tooltip.
            if ( Item.MouseoverDelegate != null )
                Item.MouseoverDelegate();
        } );
        this.objectivesTextlineSet.AlwaysShowScrollbar = false;
        this.objectivesTextlineSet.CenterTextHorizontally = false;
        // Every line uses the current skin's custom style at index 1. The list's final width and
        // height are set after layout.
        this.objectivesTextlineSet.SetGetGUIStyleForItemDelegate( ( TextLine a ) => { return MainCameraLogic.Instance.CurrentSkin.customStyles[1]; } );

        #endregion

        #region chat tab

        this.StartAddingControlsToTab( StatsWindowTab.Chat );

        // The chat list is built like the objectives list but with no click handler, so chat lines
        // are display only.
        this.chatTextlineSet = textlineSet = AddButtonTextlineSet( 400, 300,
            null,
            null,
            ( TextLine Item ) =>
            {
                ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
                content.Text = Item.DrawnText + Item.AddedText;
                content.TextMainColor = Item.InnerColor;
                content.TextFont = Item.DrawnFontType;
                return content;
            } );
        this.AddControlToCurrentTab( textlineSet );
        this.chatTextlineSet.AlwaysShowScrollbar = false;
        this.chatTextlineSet.CenterTextHorizontally = false;
        this.chatTextlineSet.SetGetGUIStyleForItemDelegate( ( TextLine a ) => { return MainCameraLogic.Instance.CurrentSkin.customStyles[1]; } );

        this.BeginRow();
        // The text box and Send button are later moved down to the close button's y position,
        // putting them on the footer line. Sending goes through SendChat.
        this.AddControlToCurrentTab( this.chatTextbox = AddTextbox( 500, 26, "" ) );
        this.AddControlToCurrentTab( this.chatSendButton = AddButton( 100, 26, Language.Current.GetValue("Send"),
            () =>
            {
                SendChat();
            } ) );
        this.EndRow();

        #endregion

        #region reference tab

        this.StartAddingControlsToTab( StatsWindowTab.Reference );

        this.BeginRow();
        this.AddControlToCurrentTab( AddLabel( 150, 40, Language.Current.GetValue( "Reference_referenceUnitTypeSelect" ) ) );
        // The unit-type list starts empty (null) and is filled elsewhere. Changing the selection
        // only marks the matchup data for a refresh.
        this.AddControlToCurrentTab( this.referenceUnitTypeSelect = AddSingleSelect<ForegroundUnitType>( 350, 26, null, ( ForegroundUnitType Old, ForegroundUnitType New ) =>
        {
            referencePossibleOpponentsDataNeedsRefresh = true;
        }, ( ForegroundUnitType Item, bool IsForExpandedList ) =>
        {
            //dependent on other controls;
            //this is the hacky way of determining that we should toss in the "works up to X", which
            //elsewhere in the system is the actual final number of "cap count" for that
            if ( Item.Immutable.UsesShipCap )
            {
                // This reads referenceComparisonTypeSelect, which is assigned further down in this
                // method. For ship-capped types under CapVsOne or CapVsCap the label becomes the
                // type name followed by the effective ship cap in parentheses; all other cases
                // show the bare type name.
                InGameStatsWindow.ReferenceComparisonType refType = this.referenceComparisonTypeSelect.GetSelectedItem();
                switch ( refType )
                {
                    case InGameStatsWindow.ReferenceComparisonType.CapVsOne:
                    case InGameStatsWindow.ReferenceComparisonType.CapVsCap:
                        return Item.Immutable.TypeName + " (" + Item.GetEffectiveShipCap( null, true ) + ")";
                }
            }
            return Item.Immutable.TypeName;
        } ) );
        this.referenceUnitTypeSelect.AllowTextFiltering = true;
        this.referenceUnitTypeSelect.SetItemMouseoverDelegate(
            ( ForegroundUnitType Item ) =>
            {
                // The detail window shows the UI player's own copy of the hovered type when that
                // player's UnitTypes array has one at the type's index, and the hovered item
                // itself otherwise.
                Player localPlayer = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
                ForegroundUnitType uTFP = localPlayer.UnitTypes[(int)Item.Immutable.Type];
                if ( uTFP != null )
                {
                    BuyTypeDetailWindow.Instance.Show( uTFP, true );
                }
                else
                {
                    BuyTypeDetailWindow.Instance.Show( Item, true );
                }
            } );
        // The expanded dropdown is kept above half of the screen height, measured once, at setup.
        this.referenceUnitTypeSelect.RestrictExpandedDropdownToBeAboveThisY = Game.Instance.ActualHeight / 2;
        this.AddControlToCurrentTab( AddLabel( 20, 20, "" ) );
        // Every ReferenceComparisonType value from 0 up to but not including _Max becomes a
        // choice. The mark, category and scope filters below are built the same way, and any
        // change to these selects marks the matchup data for a refresh.
        List<ReferenceComparisonType> typeList = new List<InGameStatsWindow.ReferenceComparisonType>();
        for ( int i = 0; i < (int)ReferenceComparisonType._Max; i++ )
            typeList.Add( (ReferenceComparisonType)i );
        this.AddControlToCurrentTab( AddLabel( 80, 40, Language.Current.GetValue( "Reference_referenceComparisonTypeSelect" ) ) );
        this.AddControlToCurrentTab( this.referenceComparisonTypeSelect = AddSingleSelect<ReferenceComparisonType>( 200, 26, typeList, ( ReferenceComparisonType Old, ReferenceComparisonType New ) =>
        {
            referencePossibleOpponentsDataNeedsRefresh = true;
        }, ( ReferenceComparisonType Item, bool IsForExpandedList ) =>
        {
            return Language.Current.GetValue( "ReferenceComparisonType_" + Item.ToString() );
        } ) );
        // Default comparison is OneVsOne; the filters below default to NoFilter,
        // NonWarheadCombatants and ShipsICanBuild.
        this.referenceComparisonTypeSelect.SetSelectedItem( ReferenceComparisonType.OneVsOne );
        this.EndRow();

        this.BeginRow();

        List<ReferenceMarkFilter> markFilterList = new List<InGameStatsWindow.ReferenceMarkFilter>();
        for ( int i = 0; i < (int)ReferenceMarkFilter._Max; i++ )
            markFilterList.Add( (ReferenceMarkFilter)i );
        this.AddControlToCurrentTab( AddLabel( 50, 40, Language.Current.GetValue( "Reference_referenceMarkFilterSelect" ) ) );
        this.AddControlToCurrentTab( this.referenceMarkFilterSelect = AddSingleSelect<ReferenceMarkFilter>( 200, 26, markFilterList, ( ReferenceMarkFilter Old, ReferenceMarkFilter New ) =>
        {
            referencePossibleOpponentsDataNeedsRefresh = true;
        }, ( ReferenceMarkFilter Item, bool IsForExpandedList ) =>
        {
            return Language.Current.GetValue( "ReferenceMarkFilter_" + Item.ToString() );
        } ) );
        this.referenceMarkFilterSelect.SetSelectedItem( ReferenceMarkFilter.NoFilter );

        this.AddControlToCurrentTab( AddLabel( 20, 20, "" ) );

        List<ReferenceCategoryFilter> referenceCategoryFilterList = new List<InGameStatsWindow.ReferenceCategoryFilter>();
        for ( int i = 0; i < (int)ReferenceCategoryFilter._Max; i++ )
            referenceCategoryFilterList.Add( (ReferenceCategoryFilter)i );
        this.AddControlToCurrentTab( AddLabel( 55, 40, Language.Current.GetValue( "Reference_referenceCategoryFilterSelect" ) ) );
        this.AddControlToCurrentTab( this.referenceCategoryFilterSelect = AddSingleSelect<ReferenceCategoryFilter>( 200, 26, referenceCategoryFilterList, ( ReferenceCategoryFilter Old, ReferenceCategoryFilter New ) =>
        {
            referencePossibleOpponentsDataNeedsRefresh = true;
        }, ( ReferenceCategoryFilter Item, bool IsForExpandedList ) =>
        {
            return Language.Current.GetValue( "ReferenceCategory_" + Item.ToString() );
        } ) );
        this.referenceCategoryFilterSelect.SetSelectedItem( ReferenceCategoryFilter.NonWarheadCombatants );

        this.AddControlToCurrentTab( AddLabel( 20, 20, "" ) );

        List<ReferenceScopeFilter> referenceScopeFilterList = new List<InGameStatsWindow.ReferenceScopeFilter>();
        for ( int i = 0; i < (int)ReferenceScopeFilter._Max; i++ )
            referenceScopeFilterList.Add( (ReferenceScopeFilter)i );
        this.AddControlToCurrentTab( AddLabel( 50, 40, Language.Current.GetValue( "Reference_referenceScopeSelect" ) ) );
        this.AddControlToCurrentTab( this.referenceScopeFilterSelect = AddSingleSelect<ReferenceScopeFilter>( 200, 26, referenceScopeFilterList, ( ReferenceScopeFilter Old, ReferenceScopeFilter New ) =>
        {
            referencePossibleOpponentsDataNeedsRefresh = true;
        }, ( ReferenceScopeFilter Item, bool IsForExpandedList ) =>
        {
            return Language.Current.GetValue( "ReferenceScope_" + Item.ToString() );
        } ) );
        this.referenceScopeFilterSelect.SetSelectedItem( ReferenceScopeFilter.ShipsICanBuild );

        this.EndRow();

        ZenmevelGrid grid;
        // Ten columns, the first 160 to 300 pixels wide and the other nine 40 to 135. They match,
        // in order, the ten sortable header cells added below.
        this.referencePossibleOpponentsGrid = grid = AddZenmevelGrid( 600, 300 );
        this.AddControlToCurrentTab( grid );
        this.referencePossibleOpponentsGrid.OverallClickDelegate = ReferenceGridOverallClickHandler;
        this.referencePossibleOpponentsGrid.OverallMouseoverDelegate = ReferenceGridOverallMouseoverHandler;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 160;
        column.MaximumWidth = 300;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        column = this.referencePossibleOpponentsGrid.AddColumn();
        column.MinimumWidth = 40;
        column.MaximumWidth = 135;
        row = this.referencePossibleOpponentsGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleOpponentsGrid_Header_Opponent" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_Opponent_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_Opponent_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleMyGrid_Header_OpponentToMy_Multiplier" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_Multiplier_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_Multiplier_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleMyGrid_Header_OpponentToMy_ActualDamage" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_ActualDamage_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_ActualDamage_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleMyGrid_Header_OpponentToMy_ShotsToKill" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_ShotsToKill_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_ShotsToKill_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleMyGrid_Header_OpponentToMy_SecondsToKill" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_SecondsToKill_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_OpponentToMy_SecondsToKill_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleOpponentsGrid_Header_ResultType" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_ResultType_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_ResultType_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleOpponentsGrid_Header_MyToOpponent_Multiplier" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_Multiplier_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_Multiplier_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleOpponentsGrid_Header_MyToOpponent_ActualDamage" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_ActualDamage_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_ActualDamage_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleOpponentsGrid_Header_MyToOpponent_ShotsToKill" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_ShotsToKill_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_ShotsToKill_Descending ) );
            };
        }

        {
            ZenmevelGridCell HeaderCell = row.AddCell( Language.Current.GetValue( "ReferencePossibleOpponentsGrid_Header_MyToOpponent_SecondsToKill" ), true );
            HeaderCell.ClickDelegate = () =>
            {
                this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_SecondsToKill_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_MyToOpponent_SecondsToKill_Descending ) );
            };
        }

        // Sets an initial sort of opponent ascending/descending at setup, so the matchup list has
        // an order before any header is clicked.
        this.UpdateComparerList( new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_Opponent_Ascending ), new ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem.CompareBy_Opponent_Descending ) );

        // A blank 20x40 label separates the grid from the export button.
        this.AddControlToCurrentTab( AddLabel( 20, 40, "" ) );
        ZenmevelButton exportButton;
        this.AddControlToCurrentTab( exportButton = AddButton( 150, 26, Language.Current.GetValue("ExportBalanceStats"),
            () =>
            {
                // Exports balance statistics through ExportBalanceStatisticsForSelectedSet; the
                // tooltip comes from "ExportBalanceStats_Tooltip".
                ExportBalanceStatisticsForSelectedSet();
            } ) );
        exportButton.SetMouseoverDelegate( () =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("ExportBalanceStats_Tooltip"), TooltipLinePriorityType.Normal );
        } );
        #endregion

        #region journal tab

        this.StartAddingControlsToTab( StatsWindowTab.Journal );
        this.BeginRow();
        // Clicking a journal entry shows its full text in journalDisplay and drops it from
        // JournalEntriesNotViewedYet, so an entry counts as viewed the first time it is clicked.
        this.AddControlToCurrentTab( journalButtonSet = AddButtonSet<JournalEntry>( 250, 200, 26, null,
            ( JournalEntry Item, bool IsDoubleClick ) =>
            {
                this.journalDisplay.SetText( Item.GetJournalText() );
                //if in the new list, remove it
                if ( this.JournalEntriesNotViewedYet.Contains( Item ) )
                    this.JournalEntriesNotViewedYet.Remove( Item );
            },
            ( JournalEntry Item ) =>
            {
                string shortName = Item.GetJournalShortTitle();
                // Short titles starting with "(Beta Duplicate" are replaced by a single localized
                // prefix string; the hover tooltip still shows the long title.
                if ( shortName.StartsWith( "(Beta Duplicate" ) )
                    shortName = Language.Current.GetValue( "BetaDuplicateJournalEntryPrefixForShortTitle" );
                return ZenmevelGUIContent.GetNextFree( shortName );
            } ) );
        this.journalButtonSet.SetItemMouseoverDelegate(
            ( JournalEntry Item ) =>
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.GetJournalLongTitle(), TooltipLinePriorityType.Normal );
            } );
        this.AddControlToCurrentTab( AddLabel( 20, 20, "" ) );
        // The journal text label scrolls; its width and height are set after layout so it fills
        // the space beside the button list down to the footer.
        this.AddControlToCurrentTab( this.journalDisplay = AddLabel( 200, 200, "" ) );
        this.journalDisplay.UseScrolling = true;
        this.EndRow();

        #endregion

        #region stats tab: military

        this.StartAddingControlsToTab( StatsWindowTab.StatsMilitary );
        this.statsMilitaryGrid = grid = AddZenmevelGrid( 600, 350 );
        this.AddControlToCurrentTab( grid );
        // 22 columns, one for each of the 22 header cells below. The groups of player totals,
        // military, defensive and economic figures are separated by empty spacer cells, and the
        // "killed" and "lost" headers start with a newline so they sit on a second line under
        // their group heading.
        for ( int i = 0; i < 22; i++ )
        {
            column = this.statsMilitaryGrid.AddColumn();
            column.MinimumWidth = 20;
            column.MaximumWidth = 120;
        }
        row = this.statsMilitaryGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;
        ZenmevelGridCell cell;
        cell = row.AddCell( Language.StatPlayer, true );
        cell = row.AddCell( Language.Current.GetValue( "StatKillToLoss" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNKilled" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNLost" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNBuilt" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatPSurviving" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNScrap" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNGiven" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNReceived" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNReclaimed" ), true );
        cell = row.AddCell( "", true );
        cell = row.AddCell( Language.Current.GetValue( "StatMilitaryB" ), true );
        cell = row.AddCell( "\n" + Language.Current.GetValue( "StatKilled" ), true );
        cell = row.AddCell( "\n" + Language.Current.GetValue( "StatLost" ), true );
        cell = row.AddCell( "", true );
        cell = row.AddCell( Language.Current.GetValue( "StatDefensiveB" ), true );
        cell = row.AddCell( "\n" + Language.Current.GetValue( "StatKilled" ), true );
        cell = row.AddCell( "\n" + Language.Current.GetValue( "StatLost" ), true );
        cell = row.AddCell( "", true );
        cell = row.AddCell( Language.Current.GetValue( "StatEconomicB" ), true );
        cell = row.AddCell( "\n" + Language.Current.GetValue( "StatKilled" ), true );
        cell = row.AddCell( "\n" + Language.Current.GetValue( "StatLost" ), true );

        #endregion

        #region stats tab: economy

        this.StartAddingControlsToTab( StatsWindowTab.StatsEconomy );
        this.statsEconomyGrid = grid = AddZenmevelGrid( 600, 350 );
        this.AddControlToCurrentTab( grid );
        // 17 columns with a header of player, a metal group, a producers column, an empty spacer,
        // then a knowledge group. "Out", "Net" and "Best" repeat in both groups.
        for ( int i = 0; i < 17; i++ )
        {
            column = this.statsEconomyGrid.AddColumn();
            column.MinimumWidth = 20;
            column.MaximumWidth = 120;
        }
        row = this.statsEconomyGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;
        cell = row.AddCell( Language.StatPlayer, true );
        cell = row.AddCell( Language.Current.GetValue( "StatMetalI" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatOut" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNet" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatBest" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatProducers" ), true );
        cell = row.AddCell( "", true );
        cell = row.AddCell( Language.Current.GetValue( "StatKnowledgeI" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatOut" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatNet" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatBest" ), true );

        #endregion

        #region stats tab: technology

        this.StartAddingControlsToTab( StatsWindowTab.StatsTechnology );
        this.statsTechnologyGrid = grid = AddZenmevelGrid( 600, 350 );
        this.AddControlToCurrentTab( grid );
        // Nine columns: a "StatTech" heading and eight empty header cells, 9 in total.
        for ( int i = 0; i < 9; i++ )
        {
            column = this.statsTechnologyGrid.AddColumn();
            column.MinimumWidth = 20;
            column.MaximumWidth = 120;
        }
        row = this.statsTechnologyGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;
        cell = row.AddCell( Language.Current.GetValue( "StatTech" ), true );
        for ( int i = 0; i < 8; i++ )
            cell = row.AddCell( "", true );

        #endregion

        #region stats tab: ships by player

        this.StartAddingControlsToTab( StatsWindowTab.StatsShipsByPlayer );
        this.statsShipsByPlayerGrid = grid = AddZenmevelGrid( 600, 350 );
        this.AddControlToCurrentTab( grid );
        // Five columns with the ship, built, killed, lost and kills-made-by headers. The
        // types-by-player grid below uses the same shape with a type column first.
        for ( int i = 0; i < 5; i++ )
        {
            column = this.statsShipsByPlayerGrid.AddColumn();
            column.MinimumWidth = 20;
            column.MaximumWidth = 120;
        }
        row = this.statsShipsByPlayerGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;
        cell = row.AddCell( Language.Current.GetValue( "StatShip" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatBuilt" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatKilled" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatLost" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatKillsMadeBy" ), true );

        #endregion

        #region stats tab: types by player

        this.StartAddingControlsToTab( StatsWindowTab.StatsTypesByPlayer );
        this.statsTypesByPlayerGrid = grid = AddZenmevelGrid( 600, 350 );
        this.AddControlToCurrentTab( grid );
        for ( int i = 0; i < 5; i++ )
        {
            column = this.statsTypesByPlayerGrid.AddColumn();
            column.MinimumWidth = 20;
            column.MaximumWidth = 120;
        }
        row = this.statsTypesByPlayerGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;
        cell = row.AddCell( Language.Current.GetValue( "StatType" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatBuilt" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatKilled" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatLost" ), true );
        cell = row.AddCell( Language.Current.GetValue( "StatKillsMadeBy" ), true );

        #endregion

        #endregion

        // Ends the per-tab content. Controls created after this are added without
        // AddControlToCurrentTab, so they belong to the shared footer rather than to any tab.
        this.EndUnionedArea();

        #region footer

        this.BeginRow();
        this.liveDataGridPlayerLabel = AddLabel( 200, 20, Language.Current.GetValue( "StatsWindow_liveDataGridPlayerLabel" ) );
        // The player select starts with no items (null) and shows each player's Name. Changing it
        // forces a refresh of the data grid.
        this.liveDataGridPlayerSelect = AddSingleSelect<Player>( 250, 26, null, ( Player Old, Player New ) =>
        {
            this.forceUpdateOfDataGrid = true;
        }, ( Player Item, bool IsForExpandedList ) =>
        {
            return Item.Name;
        } );

        AddLabel( 20, 20, "" );

        // Plays the tab sound, then steps back one page only while the page index is above 0, so
        // it never goes negative. UpdatePagingAfterPageChange runs even when the page did not
        // change.
        this.previousReferencePageButton = AddButton( 30, 26, "<",
            () =>
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                if ( this.currentPageOfReferenceResults > 0 )
                    this.currentPageOfReferenceResults--;
                this.UpdatePagingAfterPageChange();
            } );
        this.pagingDescriptionLabel = AddLabel( 100, 20, "" );
        // Steps forward only while page + 1 is below the page count. With 3 pages, indexes run 0
        // to 2; at page 2, 3 < 3 fails and the page stays put. With 0 pages the index stays at 0.
        this.nextReferencePageButton = AddButton( 30, 26, ">",
            () =>
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                if ( this.currentPageOfReferenceResults + 1 < this.currentNumberOfReferencePages )
                    this.currentPageOfReferenceResults++;
                this.UpdatePagingAfterPageChange();
            } );

        ZenmevelButton closeButton;
        closeButton = AddButton( 150, 26, Language.Current.GetValue( "Close" ),
            () =>
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                // Closing only stops the window from being drawn on the next GUI frame; no state
                // is cleared.
                this.ShouldBeDrawnNextGUIFrame = false;
            } );
        this.EndRow();

        #endregion

        // SetFromControls lays out all controls; every line after it depends on the bounds it
        // produces. The window is then capped at 950 pixels wide.
        this.SetFromControls();
        //put the close button back down to where it should be
        if ( this.Bounds.width > 950f )
            this.SetWidth( 950 );
        // Right-aligns the close button with a 2-pixel margin. At a width of 950 and a button
        // width of 150, x = 950 - 150 - 2 = 798.
        closeButton.childBounds.x = this.Bounds.width - closeButton.childBounds.width - 2;
        // Each grid and list is stretched to the window width minus 10, for example 940 at the 950
        // cap.
        this.resourceFlowBreakoutGrid.SetWidth( (int)this.Bounds.width - 10 );
        this.objectivesTextlineSet.SetWidth( (int)this.Bounds.width - 10 );
        // The height runs from the list's top edge to the close button's top edge, minus a
        // 10-pixel gap, so the list fills the space down to the footer.
        this.objectivesTextlineSet.SetHeight( (int)( closeButton.childBounds.yMin - this.objectivesTextlineSet.childBounds.yMin ) - 10 );
        this.chatTextlineSet.SetWidth( (int)this.Bounds.width - 10 );
        // The chat list's height is measured from the objectives list's top edge, so it gets the
        // same height as the objectives list.
        this.chatTextlineSet.SetHeight( (int)( closeButton.childBounds.yMin - this.objectivesTextlineSet.childBounds.yMin ) - 10 );
        // The text box and Send button are moved to the close button's y position so they share
        // the footer line.
        this.chatTextbox.childBounds.y = closeButton.childBounds.y;
        this.chatSendButton.childBounds.y = closeButton.childBounds.y;
        this.referencePossibleOpponentsGrid.SetWidth( (int)this.Bounds.width - 10 );
        // The journal text spans from its own left edge to the window's right edge minus 10. It
        // and the journal button list both extend down to 10 pixels above the close button.
        this.journalDisplay.SetWidth( (int)this.Bounds.width - this.journalDisplay.childBounds.xMin - 10 );
        this.journalDisplay.SetHeight( (int)( closeButton.childBounds.yMin - this.journalDisplay.childBounds.yMin ) - 10 );
        this.journalButtonSet.SetHeight( (int)( closeButton.childBounds.yMin - this.journalButtonSet.childBounds.yMin ) - 10 );
        this.statsMilitaryGrid.SetWidth( (int)this.Bounds.width - 10 );
        this.statsEconomyGrid.SetWidth( (int)this.Bounds.width - 10 );
        this.statsTechnologyGrid.SetWidth( (int)this.Bounds.width - 10 );
        this.statsShipsByPlayerGrid.SetWidth( (int)this.Bounds.width - 10 );
        this.statsTypesByPlayerGrid.SetWidth( (int)this.Bounds.width - 10 );
    }

    #endregion
}
