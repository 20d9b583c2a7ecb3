/*
 * Builds three parts of the in-game statistics window: the objectives text list, the chat log, and
 * the reference tab's combat-matchup grid. The objective helpers append TextLine entries to
 * objectivesTextlineSet. Indentation follows objectiveNestingLevel, and a header can be held back
 * until its first child line arrives, so BeginNewObjectivesSection and EndCurrentObjectivesSection
 * calls must be paired. On the reference tab, RefreshPossibleOpponentsData filters unit prototypes
 * into referencePossibleOpponentsData. UpdateComparerList reorders the sort keys, and
 * RefreshPossibleOpponentsDisplay sorts the data and fills one page of the grid. The click and
 * mouseover handlers turn a grid row back into an index in that same data list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Window for the In Game Objectives window (under Statistics)
/// </summary>
public partial class InGameStatsWindow : AbstractZenmevelWindow
{
    #region Objectives Related

    /// <summary>
    /// Adds one clickable line per unit, using the unit's current planet or, failing that, its
    /// cold-storage planet. Units with neither planet are skipped and add nothing. Each line's text
    /// comes from objectiveKey with a space and the planet name appended.
    /// </summary>
    private void Helper_DoStandardSingleObjectiveForEachFromUnitList( List<ForegroundObject> unitList, string objectiveKey )
    {
        Planet planet;
        foreach ( ForegroundObject fg in unitList )
        {
            planet = fg.CurrentPlanet != null ? fg.CurrentPlanet : fg.ColdStoragePlanet;

            if ( planet != null )
                this.AddObjectiveLineWithStandardTooltipAndClickDelegate( objectiveKey, " " + planet.Name, fg );
        }
    }

    /// <summary>
    /// Adds a single unknown-objective line only when nothing is known but something exists.
    /// Otherwise it lists every known unit the same way as the helper above, and the unknown list
    /// is then ignored. With both lists empty, nothing is added.
    /// </summary>
    private void Helper_StandardUnknownAndKnownObjectivePair( List<ForegroundObject> knownList, List<ForegroundObject> unknownList, string unknownObjectiveKey, string knownObjectiveKey )
    {
        if ( knownList.Count <= 0 && unknownList.Count > 0 )
        {
            this.AddObjectiveLineWithStandardTooltip( unknownObjectiveKey );
        }
        else
        {
            Planet planet;
            foreach ( ForegroundObject fg in knownList )
            {
                planet = fg.CurrentPlanet != null ? fg.CurrentPlanet : fg.ColdStoragePlanet;

                if ( planet != null )
                    this.AddObjectiveLineWithStandardTooltipAndClickDelegate( knownObjectiveKey, " " + planet.Name, fg );
            }
        }
    }

    /// <summary>
    /// Nothing is added when AllObjectList is empty. If some objects are known, each one gets a
    /// clickable destroy line. If none are known, a single find line is added instead.
    /// </summary>
    private void AddDestroyOrFindObjectivesIfApplicable( List<ForegroundObject> AllObjectList, List<ForegroundObject> KnownObjectList, string DestroyObjectiveTooltip, string FindObjectiveTooltip )
    {
        if ( AllObjectList.Count > 0 )
        {
            if ( KnownObjectList.Count > 0 )
            {
                ForegroundObject obj;
                Planet planet;
                for ( int i = 0; i < KnownObjectList.Count; i++ )
                {
                    obj = KnownObjectList[i];
                    // Only CurrentPlanet is used here, with no cold-storage fallback, so a known
                    // object that is off-planet produces no line.
                    planet = obj.CurrentPlanet;
                    if ( planet != null )
                        this.AddObjectiveLineWithStandardTooltipAndClickDelegate( DestroyObjectiveTooltip, " " + planet.Name, obj );
                }
            }
            else
            {
                this.AddObjectiveLineWithStandardTooltip( FindObjectiveTooltip );
            }
        }
    }

    /// <summary>
    /// This overload always shows the header at once, even if the section stays empty.
    /// </summary>
    private void BeginNewObjectivesSection( string ObjectiveTextLocaKey )
    {
        this.BeginNewObjectivesSection( ObjectiveTextLocaKey, false );
    }
    /// <summary>
    /// The header is indented four spaces per current nesting level, counted before the increment
    /// at the end. A top-level header gets no indent, and a header opened inside one section gets
    /// four spaces. Calling this again while an earlier header is still pending replaces that
    /// header in lastAddedObjectiveTextLine, so the earlier one is never shown.
    /// </summary>
    private void BeginNewObjectivesSection( string ObjectiveTextLocaKey, bool OnlyShowHeaderIfAnySubItemsAdded )
    {
        string tab = "";
        for ( int i = 0; i < objectiveNestingLevel; i++ )
            tab += "    ";

        string objText = tab + Language.Current.GetValue( ObjectiveTextLocaKey );
        this.lastAddedObjectiveTextLine = new TextLine( "ObjectiveHeader", objText, FontType.BlackSmall, ColorMath.YouBlue );
        // The tooltip key is the header key plus "_Tooltip", and it is looked up each time the
        // mouse hovers over the header.
        this.lastAddedObjectiveTextLine.MouseoverDelegate = delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( ObjectiveTextLocaKey + "_Tooltip" ), TooltipLinePriorityType.Normal );
        };

        // A pending header sits only in lastAddedObjectiveTextLine. CheckForPendingHeader adds it
        // when the first child line or spacer arrives.
        this.havePendingHeader = OnlyShowHeaderIfAnySubItemsAdded;
        if ( !havePendingHeader )
            this.objectivesTextlineSet.AddItem( this.lastAddedObjectiveTextLine );
        // Cleared for each new section; AddRawStringObjectiveLine sets it again once a line is
        // added.
        haveAddedObjective = false;
        this.objectiveNestingLevel++;
    }
    /// <summary>
    /// Only lowers the nesting level and does not touch any header that is still pending.
    /// </summary>
    private void EndCurrentObjectivesSection()
    {
        this.objectiveNestingLevel--;
    }

    private void AddObjectiveSpacer()
    {
        // A spacer counts as content, so it makes a pending header appear above it.
        CheckForPendingHeader();
        this.objectivesTextlineSet.AddItem( new TextLine( "ObjectiveSpacer", "", FontType.Normal, ColorMath.Transparent ) );
    }

    private void CheckForPendingHeader()
    {
        // This relies on lastAddedObjectiveTextLine still being the header. Every line-adding path
        // calls this check before it overwrites that field, and that order must be kept.
        if ( havePendingHeader )
        {
            this.objectivesTextlineSet.AddItem( this.lastAddedObjectiveTextLine );
            havePendingHeader = false;
        }
    }

    /// <summary>
    /// Child lines are indented seven spaces per nesting level, while headers use four. For
    /// example, one section deep, the header has no indent and its lines start with seven spaces.
    /// </summary>
    private void AddRawStringObjectiveLine( string RawString, FontType FontType, UnityEngine.Color Color )
    {
        CheckForPendingHeader();
        string group = "";
        for ( int i = 0; i < objectiveNestingLevel; i++ )
            group += "       ";

        string completeResultText = group + RawString;
        this.lastAddedObjectiveTextLine = new TextLine( "Objective", completeResultText, FontType, Color );
        this.objectivesTextlineSet.AddItem( this.lastAddedObjectiveTextLine );
        // Records that the current section now has at least one line.
        this.haveAddedObjective = true;
    }
    private void AddObjectiveLine( string ObjectiveTextLocaKey, FontType FontType, UnityEngine.Color Color )
    {
        this.AddRawStringObjectiveLine( Language.Current.GetValue( ObjectiveTextLocaKey ), FontType, Color );
    }

    private void AddObjectiveLine( string ObjectiveTextLocaKey )
    {
        this.AddObjectiveLine( ObjectiveTextLocaKey, WorkingObjectiveFontType, WorkingObjectiveColor );
    }
    /// <summary>
    /// The tooltip reuses the text key with "_Tooltip" appended and an empty format argument.
    /// </summary>
    private void AddObjectiveLineWithStandardTooltip( string ObjectiveTextLocaKey )
    {
        this.AddObjectiveLine( ObjectiveTextLocaKey, WorkingObjectiveFontType, WorkingObjectiveColor );
        this.SetMouseoverLocaKeyOfLastAddedObjectiveTextLine( ObjectiveTextLocaKey + "_Tooltip", "" );
    }
    private void AddObjectiveLineWithStandardTooltip( string ObjectiveTextLocaKey, string TitleSuffix )
    {
        // The suffix is appended after localization, so it is never treated as part of a format
        // string.
        this.AddRawStringObjectiveLine( Language.Current.GetValue( ObjectiveTextLocaKey ) + TitleSuffix, WorkingObjectiveFontType, WorkingObjectiveColor );
        this.SetMouseoverLocaKeyOfLastAddedObjectiveTextLine( ObjectiveTextLocaKey + "_Tooltip", "" );
    }
    /// <summary>
    /// The localized text is used as a format string. Argument 0 is the unit's type name, and
    /// argument 1 is the AI bonus design list in parentheses, or empty. The design list is only
    /// built for AI design backup servers that are currently on a planet. The same list is passed
    /// as the tooltip's format argument, and the suffix is appended after formatting.
    /// </summary>
    private void AddObjectiveLineWithStandardTooltipAndClickDelegate( string ObjectiveTextLocaKey, string TitleSuffix, ForegroundObject ObjectToGoToWhenClicked )
    {
        string aiDesignTypeListString = "";
        if ( ObjectToGoToWhenClicked != null && ObjectToGoToWhenClicked.UnitData.Immutable.Type == ForegroundObjectType.AIDesignBackupServer )
        {
            if ( ObjectToGoToWhenClicked.CurrentPlanet != null )
                aiDesignTypeListString = ObjectToGoToWhenClicked.CurrentPlanet.GetStringOfAllAIBonusShipDesignsTiedToHere();
        }

        this.AddRawStringObjectiveLine( string.Format( Language.Current.GetValue( ObjectiveTextLocaKey ), ( ObjectToGoToWhenClicked == null ? "" : ObjectToGoToWhenClicked.UnitData.Immutable.TypeName ), ( aiDesignTypeListString.Length <= 0 ? "" : "(" + aiDesignTypeListString + ")" ) ) + TitleSuffix, WorkingObjectiveFontType, WorkingObjectiveColor );
        this.SetMouseoverLocaKeyOfLastAddedObjectiveTextLine( ObjectiveTextLocaKey + "_Tooltip", aiDesignTypeListString );
        this.SetClickPlanetOfLastAddedObjectiveTextLine( ObjectToGoToWhenClicked );
    }
    private void AddObjectiveLineWithStandardTooltipAndClickDelegate( string ObjectiveTextLocaKey, string TitleSuffix, Planet PlanetToGoToWhenClicked )
    {
        this.AddRawStringObjectiveLine( Language.Current.GetValue( ObjectiveTextLocaKey ) + TitleSuffix, WorkingObjectiveFontType, WorkingObjectiveColor );
        this.SetMouseoverLocaKeyOfLastAddedObjectiveTextLine( ObjectiveTextLocaKey + "_Tooltip", "" );
        // Clicking jumps to the planet at coordinates 0,0 rather than to any unit.
        this.SetClickPlanetOfLastAddedObjectiveTextLine( PlanetToGoToWhenClicked.PlanetNumber, 0, 0 );
    }
    private void AddRawStringObjectiveLine( string RawString )
    {
        this.AddRawStringObjectiveLine( RawString, WorkingObjectiveFontType, WorkingObjectiveColor );
    }

    private void SetMouseoverLocaKeyOfLastAddedObjectiveTextLine( string LocaKey, string FormatParam )
    {
        // Replaces any mouseover already set on the last line. The key and argument are captured
        // now, but the localized text is looked up at hover time.
        this.lastAddedObjectiveTextLine.MouseoverDelegate = delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( string.Format( Language.Current.GetValue( LocaKey ), FormatParam ), TooltipLinePriorityType.Normal );
        };
    }
    private void SetClickPlanetOfLastAddedObjectiveTextLine( int PlanetNumber, int X, int Y )
    {
        this.lastAddedObjectiveTextLine.ClickDelegate = delegate ()
        {
            Game.Instance.GoToPlanet( PlanetNumber, X, Y );
        };
    }
    /// <summary>
    /// The planet number is fixed now, from the current planet or else the cold-storage planet. The
    /// coordinates are read from Obj.LocationCenter when the line is clicked, because the delegate
    /// captures Obj itself. If the unit has no planet at all, the line gets no click delegate.
    /// </summary>
    private void SetClickPlanetOfLastAddedObjectiveTextLine( ForegroundObject Obj )
    {
        int planetNumber;
        if ( Obj.CurrentPlanet != null )
            planetNumber = Obj.CurrentPlanet.PlanetNumber;
        else if ( Obj.ColdStoragePlanet != null )
            planetNumber = Obj.ColdStoragePlanet.PlanetNumber;
        else
            return;

        this.lastAddedObjectiveTextLine.ClickDelegate = delegate ()
        {
            Game.Instance.GoToPlanet( planetNumber, Obj.LocationCenter.X, Obj.LocationCenter.Y );
        };
    }

    #endregion

    private void RefreshChatContent()
    {
        // Rebuilds the whole chat list from the GUI manager's local messages on every refresh,
        // rather than appending only new ones.
        this.chatTextlineSet.ClearItems();

        foreach ( TextLine line in ZenmevelGUIManager.Instance.LocalMessages )
            this.chatTextlineSet.AddItem( line );

        this.chatTextlineSet.ScrollToBottomOnNextDraw = true;
    }

    public void SendChat()
    {
        // The text box is cleared only after the text has been passed on to be composed and sent.
        Game.Instance.ComposeAndSendIngameChat( this.chatTextbox.GetText() );
        this.chatTextbox.SetText("");
    }

    /// <summary>
    /// The sorter list acts as a multi-key sort, with the front entry having the highest priority.
    /// Choosing a column moves that column's comparer to the front. If the front is already this
    /// column's ascending comparer, the order flips to descending; in every other case it becomes
    /// ascending. For example, [A_asc, B_desc] followed by choosing A gives [A_desc, B_desc], and
    /// choosing A again gives [A_asc, B_desc].
    /// </summary>
    private void UpdateComparerList( ReferenceCombatMatchupLineItemComparer matchingAscendingComparer, ReferenceCombatMatchupLineItemComparer matchingDescendingComparer )
    {
        ReferenceCombatMatchupLineItemComparer curComparer;
        bool wantAscending = true;
        if ( this.referencePossibleOpponentsSorters.Count > 0 )
        {
            wantAscending = this.referencePossibleOpponentsSorters[0] != matchingAscendingComparer;
            for ( int i = 0; i < this.referencePossibleOpponentsSorters.Count; i++ )
            {
                curComparer = this.referencePossibleOpponentsSorters[i];
                if ( curComparer == matchingAscendingComparer || curComparer == matchingDescendingComparer )
                {
                    // Only the first match is removed. Because insertion happens only here, the
                    // list keeps at most one comparer per column.
                    this.referencePossibleOpponentsSorters.RemoveAt( i );
                    break;
                }
            }
        }
        if ( wantAscending )
            this.referencePossibleOpponentsSorters.Insert( 0, matchingAscendingComparer );
        else
            this.referencePossibleOpponentsSorters.Insert( 0, matchingDescendingComparer );

        // Sorting is deferred; the display refresh re-sorts the data when it next runs.
        this.referencePossibleOpponentsDisplayNeedsRefresh = true;
    }

    /// <summary>
    /// Rebuilds the unsorted matchup list from scratch. A prototype is skipped if it is null,
    /// omitted from comparison, or has an empty TypeName. Survivors then pass the mark filter, the
    /// scope filter and the category filter in that order. Each surviving type is paired with the
    /// selected reference unit type under the chosen comparison type, and paging info is updated at
    /// the end.
    /// </summary>
    private void RefreshPossibleOpponentsData()
    {
        this.referencePossibleOpponentsData.Clear();

        ForegroundUnitType compareWithThis = this.referenceUnitTypeSelect.GetSelectedItem();

        ReferenceMarkFilter filterMarkWith = this.referenceMarkFilterSelect.GetSelectedItem();

        ReferenceScopeFilter filterScopeWith = this.referenceScopeFilterSelect.GetSelectedItem();
        // The list is reused across refreshes and FillEligibleForegroundObjectTypes only appends,
        // so it must be cleared first.
        this.RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes.Clear();
        InGameStatsWindow.FillEligibleForegroundObjectTypes( this.RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes, filterScopeWith );

        ReferenceCategoryFilter filterCatWith = this.referenceCategoryFilterSelect.GetSelectedItem();

        ReferenceComparisonType comparisonType = this.referenceComparisonTypeSelect.GetSelectedItem();
        
        bool mayUse;
        ForegroundUnitType ToUse;
        foreach ( ForegroundObject fg in DatabaseContent.FgPrototypes )
        {
            if ( fg == null )
                continue;
            ToUse = fg.UnitData;

            if ( ToUse.Immutable.IsOmittedFromReferenceComparison || ToUse.Immutable.TypeName == "" )
                continue;

            mayUse = false;
            switch ( filterMarkWith )
            {
                case ReferenceMarkFilter.MarkIShips:
                    mayUse = ToUse.Immutable.ShipLevel == 1;
                    break;
                case ReferenceMarkFilter.MarkIIShips:
                    mayUse = ToUse.Immutable.ShipLevel == 2;
                    break;
                case ReferenceMarkFilter.MarkIIIShips:
                    mayUse = ToUse.Immutable.ShipLevel == 3;
                    break;
                case ReferenceMarkFilter.MarkIVShips:
                    mayUse = ToUse.Immutable.ShipLevel == 4;
                    break;
                case ReferenceMarkFilter.MarkVShips:
                    mayUse = ToUse.Immutable.ShipLevel == 5;
                    break;
                case ReferenceMarkFilter.NoMarkShips:
                    mayUse = ToUse.Immutable.ShipLevel == 0;
                    break;
                case ReferenceMarkFilter.NoFilter:
                    mayUse = true;
                    break;
            }
            if ( !mayUse )
                continue;

            // The no-filter scope leaves the eligible list empty, so the Contains check is skipped
            // rather than rejecting everything.
            if ( filterScopeWith != ReferenceScopeFilter.NoFilter )
            {
                if ( !RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes.Contains( ToUse.Immutable.Type ) )
                    continue;
            }

            mayUse = false;
            switch ( filterCatWith )
            {
                case ReferenceCategoryFilter.NoFilter:
                    mayUse = true;
                    break;
                case ReferenceCategoryFilter.NonCombatants:
                    // Any type with zero or negative attack power counts as a non-combatant.
                    mayUse = ToUse.AttackPower <= 0;
                    break;
                case ReferenceCategoryFilter.NonWarheadCombatants:
                    mayUse = ToUse.AttackPower > 0 && ToUse.Immutable.ShipType != ShipType.Launched_Missile;
                    break;
                case ReferenceCategoryFilter.FleetShips:
                    // Besides fighters, bombers and cruisers, any ship type flagged true in
                    // BonusShipTypeDictionary, indexed by the ShipType value, counts as a fleet
                    // ship.
                    mayUse = ( ToUse.Immutable.ShipType == ShipType.Fighter || ToUse.Immutable.ShipType == ShipType.Bomber || ToUse.Immutable.ShipType == ShipType.Cruiser ||
                        DatabaseContent.BonusShipTypeDictionary[(int)ToUse.Immutable.ShipType] );
                    break;
                case ReferenceCategoryFilter.Starships:
                    mayUse = ToUse.Immutable.IsStarship;
                    break;
                case ReferenceCategoryFilter.Turrets:
                    mayUse = ToUse.Immutable.IsTurret;
                    break;
                case ReferenceCategoryFilter.Warheads:
                    mayUse = ToUse.Immutable.ShipType == ShipType.Launched_Missile;
                    break;
            }
            if ( !mayUse )
                continue;

            referencePossibleOpponentsData.Add( InGameStatsWindow.ReferenceCombatMatchupLineItem.Create( compareWithThis, ToUse, comparisonType ) );
        }

        this.UpdateReferencePagingInfo();
    }
    /// <summary>
    /// Appends the unit types that match the chosen scope to List, skipping types already present.
    /// The no-filter scope leaves the list untouched.
    /// </summary>
    private static void FillEligibleForegroundObjectTypes( List<ForegroundObjectType> List, ReferenceScopeFilter Scope )
    {
        if ( Scope == ReferenceScopeFilter.NoFilter )
            return;

        if ( Scope == ReferenceScopeFilter.ShipsInMySelection )
        {
            List<ForegroundObject> objects = Game.Instance.selectedObjs;
            if ( objects != null && objects.Count > 0 )
            {
                for ( int i = 0; i < objects.Count; i++ )
                {
                    ForegroundObject obj = objects[i];
                    if ( !List.Contains( obj.UnitData.Immutable.Type ) )
                        List.Add( obj.UnitData.Immutable.Type );
                }
            }
        }
        //Either my ships everywhere, or any ships anywhere
        if ( Scope == ReferenceScopeFilter.MyShipsOnThisPlanet ||
            Scope == ReferenceScopeFilter.MyShipsInTheGalaxy ||
            Scope == ReferenceScopeFilter.FriendlyShipsOnThisPlanet ||
            Scope == ReferenceScopeFilter.FriendlyShipsInTheGalaxy ||
            Scope == ReferenceScopeFilter.HostileShipsOnThisPlanet ||
            Scope == ReferenceScopeFilter.HostileShipsInTheGalaxy )
        {
            // The on-this-planet scopes only narrow to one planet when a local current planet
            // exists; otherwise they cover the whole galaxy.
            bool IsTiedToLocalPlanet = ( Game.Instance.LocalCurrentPlanetNonSim != null &&
                ( Scope == ReferenceScopeFilter.MyShipsOnThisPlanet ||
                 Scope == ReferenceScopeFilter.FriendlyShipsOnThisPlanet ||
                 Scope == ReferenceScopeFilter.HostileShipsOnThisPlanet ) );
            bool IsMyOwnShips = ( Scope == ReferenceScopeFilter.MyShipsOnThisPlanet ||
                                  Scope == ReferenceScopeFilter.MyShipsInTheGalaxy );
            bool IsAnyAlliedShips = ( Scope == ReferenceScopeFilter.FriendlyShipsOnThisPlanet ||
                                 Scope == ReferenceScopeFilter.FriendlyShipsInTheGalaxy );

            Planet planet;
            int localPlayerNumber = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
            PlanetUnitRollup allUnits;
            List<ForegroundObject> units;
            ForegroundObject fg;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            { 
                planet = Game.Instance.planets[i];
                if ( IsTiedToLocalPlanet && planet != Game.Instance.LocalCurrentPlanetNonSim )
                    continue;
                // Obstacles, planets unknown to humans, and planets scouted more than 10 game
                // seconds ago are skipped. For example, with a last scout at second 100, the
                // planet is kept up to game second 110 and skipped from second 111.
                if ( planet.IsObstacle )
                    continue;
                if ( !planet.KnownToHumans() )
                    continue;
                if ( planet.LastScoutedGameSecond + 10 < Game.Instance.GameSecond )
                    continue;
                // The rollup is read from the local player's team. My and friendly scopes use its
                // allied units, and hostile scopes use its enemy units.
                allUnits = planet.TeamUnits[Player.PlayerToTeam( localPlayerNumber, false )];
                if ( IsMyOwnShips || IsAnyAlliedShips )
                    units = allUnits.AlliedUnits;
                else
                    units = allUnits.EnemyUnits;
                for ( int j = 0; j < units.Count; j++ )
                {
                    fg = units[j];
                    if ( IsMyOwnShips )
                    {
                        // For my-ships scopes, allied units not owned by the local player and
                        // units with minor-faction status are dropped.
                        if ( fg.UnitData.PlayerNumber != localPlayerNumber || fg.ActionStatus == ActionStatus.MinorFaction )
                            continue;
                    }
                    if ( !List.Contains( fg.UnitData.Immutable.Type ) )
                        List.Add( fg.UnitData.Immutable.Type );//I don't care about quick pool; this is an infrequent user action
                }
            }
        }
        
        if ( Scope == ReferenceScopeFilter.ShipsICanBuild || Scope == ReferenceScopeFilter.ShipsICanBuildOrUnlock )
        {
            bool includeUnlockRequirements = Scope == ReferenceScopeFilter.ShipsICanBuildOrUnlock;
            // Both build scopes are delegated to the local player's buildable-types fill. The
            // first flag adds types the player can still unlock.
            Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).FillListWithTypesBuildableByThisPlayer( List,
                includeUnlockRequirements, false );
        }
    }

    private void RefreshPossibleOpponentsDisplay()
    {
        // The flag is cleared first, so a change requested during this refresh triggers another
        // one.
        this.referencePossibleOpponentsDisplayNeedsRefresh = false;

        //first, sort them
        this.referencePossibleOpponentsData.Sort( delegate ( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right )
        {
            // Comparers are tried in priority order, null entries are skipped, and the first
            // non-zero result decides. If every comparer ties, the result is 0, and List.Sort may
            // then leave those items in any order.
            if ( this.referencePossibleOpponentsSorters == null ) return 0;

            int result;
            ReferenceCombatMatchupLineItemComparer comparer;
            for ( int i = 0; i < this.referencePossibleOpponentsSorters.Count; i++ )
            {
                comparer = this.referencePossibleOpponentsSorters[i];
                if ( comparer == null )
                    continue;

                result = comparer( Left, Right );
                if ( result != 0 )
                    return result;
            }

            return 0;
        } );

        //second, decide which ones we're using
        this.referencePossibleOpponentsGrid.ClearRowCellContents(1, false);
        // Row 0 is the header, so this tops the grid up to MAX_ROWS_PER_PAGE data rows. For
        // example, with 20 rows per page and 6 existing rows (header plus 5), 15 rows of ten empty
        // cells are added. A full grid adds none.
        int numRows = MAX_ROWS_PER_PAGE - ( this.referencePossibleOpponentsGrid.Rows.Count - 1 );
        for ( int i = 0; i < numRows; i++ )
        {
            ZenmevelGridRow row = this.referencePossibleOpponentsGrid.AddRow();
            row.AddCell("", false); //name
            row.AddCell( "", false ); //multiplier
            row.AddCell( "", false ); //damage
            row.AddCell( "", false ); // # attacks to kill
            row.AddCell( "", false ); // time to kill
            row.AddCell( "", false ); //comparison
            row.AddCell( "", false ); //multiplier
            row.AddCell( "", false ); //damage
            row.AddCell( "", false ); // # attacks to kill
            row.AddCell( "", false ); // time to kill
        }
        // Page 2 with 20 rows per page starts at data index 40. The loop stops when the data runs
        // out, leaving the remaining rows on the last page empty.
        int offset = this.currentPageOfReferenceResults * MAX_ROWS_PER_PAGE;
        for ( int i = 0; i < MAX_ROWS_PER_PAGE; i++ )
        {
            if ( i + offset >= this.referencePossibleOpponentsData.Count )
                break;
            ZenmevelGridRow row = this.referencePossibleOpponentsGrid.Rows[1 + i];
            ReferenceCombatMatchupLineItem line = this.referencePossibleOpponentsData[i + offset];

            row.Cells[0].Text = line.OpponentTypeShortName;
            row.Cells[0].ShouldDrawAsButton = true;
            row.Cells[1].Text = line.OpponentToMy_Multiplier.ReadableString;
            row.Cells[2].Text = line.OpponentToMy_ActualDamage.ToString();
            // -1 shots and Mat.NegativeOne seconds mean there is no value, and these are shown as
            // blank cells.
            if ( line.OpponentToMy_ShotsToKill != -1 )
                row.Cells[3].Text = line.OpponentToMy_ShotsToKill.ToString();
            else
                row.Cells[3].Text = "";
            if ( line.OpponentToMy_SecondsToKill != Mat.NegativeOne )
                row.Cells[4].Text = line.OpponentToMy_SecondsToKill.ReadableString;
            else
                row.Cells[4].Text = "";
            // The result type's name is appended to a localization key prefix. When a magnitude is
            // present, it is shown as a whole-number percent, so 37.6 becomes "(38%)".
            row.Cells[5].Text = Language.Current.GetValue( "ReferenceComparisonResultType_" + line.ResultType );
            if ( line.ResultMagnitude != Mat.NegativeOne )
            {
                row.Cells[5].Text += "(" + line.ResultMagnitude.ToDoubleNonSim().ToString("0") + "%)";
            }
            row.Cells[6].Text = line.MyToOpponent_Multiplier.ReadableString;
            row.Cells[7].Text = line.MyToOpponent_ActualDamage.ToString();
            if ( line.MyToOpponent_ShotsToKill != -1 )
                row.Cells[8].Text = line.MyToOpponent_ShotsToKill.ToString();
            else
                row.Cells[8].Text = "";
            if ( line.MyToOpponent_SecondsToKill != Mat.NegativeOne )
                row.Cells[9].Text = line.MyToOpponent_SecondsToKill.ReadableString;
            else
                row.Cells[9].Text = "";
        }
    }

    /// <summary>
    /// Only clicks on the name column of data rows count. The row is mapped back to the data list,
    /// so page 1, row 3, with 20 rows per page gives index 20+3-1=22. Rows past the end of the data
    /// on the last page fail the bounds check.
    /// </summary>
    private void ReferenceGridOverallClickHandler( int RowIndex, int ColumnIndex )
    {
        if ( ColumnIndex != 0 ) return;
        if ( RowIndex == 0 ) return;

        int currentIndex = ( currentPageOfReferenceResults * MAX_ROWS_PER_PAGE ) + RowIndex - 1;
        if ( currentIndex < 0 || currentIndex >= referencePossibleOpponentsData.Count )
            return;//avoid a crash

        ReferenceCombatMatchupLineItem Line = this.referencePossibleOpponentsData[currentIndex];
        if ( ColumnIndex == 0 ) //this is an unit by shortname, so it's a "pick the reference unit" shortcut
        {

            if ( DatabaseContent.FgPrototypes[(int)Line.OpponentType] != null )
            {
                // Makes the clicked opponent the new reference unit type and only flags the data
                // for a rebuild instead of recomputing immediately.
                this.referenceUnitTypeSelect.SetSelectedItem( DatabaseContent.FgPrototypes[(int)Line.OpponentType].UnitData );
                this.referencePossibleOpponentsDataNeedsRefresh = true;
            }
        }
    }

    /// <summary>
    /// Uses the same row-to-index mapping as the click handler.
    /// </summary>
    private void ReferenceGridOverallMouseoverHandler( int RowIndex, int ColumnIndex )
    {
        if ( ColumnIndex != 0 ) return;
        if ( RowIndex == 0 ) return;

        int currentIndex = ( currentPageOfReferenceResults * MAX_ROWS_PER_PAGE ) + RowIndex - 1;
        if ( currentIndex < 0 || currentIndex >= referencePossibleOpponentsData.Count )
            return;//avoid a crash

        ReferenceCombatMatchupLineItem Line = this.referencePossibleOpponentsData[currentIndex];
        if ( ColumnIndex == 0 ) //this is an unit by shortname, so it's a tooltip
        {
            Player player = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
            // The detail window prefers the local player's own unit type entry and falls back to
            // the database prototype when the player has none.
            if ( player.UnitTypes[(int)Line.OpponentType] != null )
            {
                BuyTypeDetailWindow.Instance.Show( player.UnitTypes[(int)Line.OpponentType], true );
            }
            else if ( DatabaseContent.FgPrototypes[(int)Line.OpponentType] != null )
            {
                BuyTypeDetailWindow.Instance.Show( DatabaseContent.FgPrototypes[(int)Line.OpponentType].UnitData, true );
            }
        }
    }
}
