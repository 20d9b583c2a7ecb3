/*
 * Shows a filterable, paged list of unit type names taken from the prototypes in
 * DatabaseContent.FgPrototypes. The name textbox and the three dropdowns only set a data-dirty
 * flag; SubclassPreRender sees it, rebuilds the list through RefreshPossibleOpponentsData (mark,
 * scope, category, then name filters) and redraws the grid through
 * RefreshPossibleOpponentsDisplay, while the page buttons set only a display-dirty flag. The grid
 * has 18 rows by three columns, filled column by column, so each page holds 54 entries, and the
 * click and mouseover handlers map a cell back to a list index with the same arithmetic. Clicking
 * hands the type to the galaxy display; hovering passes it to BuyTypeDetailWindow.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitTypeSelectionWindow : AbstractZenmevelWindow {
	public static UnitTypeSelectionWindow Instance = new UnitTypeSelectionWindow();

	private UnitTypeSelectionWindow() : base( WindowOrderTier.Bottom ) {
		this.AllowsDragging = false;
		this.SuppressesGameHUD = true;
	}
	/// <summary>
	/// Drops both dirty flags and the built list when a new game starts, so no types from the
	/// previous game remain; the next show sets the data flag again.
	/// </summary>
	protected override void SubclassReinitializeForNewGame() {
		this.referencePossibleOpponentsDataNeedsRefresh = false;
		this.referencePossibleOpponentsDisplayNeedsRefresh = false;
		this.referencePossibleOpponentsData.Clear();
	}

	//filtering options
	private const int MAX_ROWS_PER_PAGE = 18;
	/// <summary>
	/// These controls are assigned only in SubclassInit; the textbox and dropdowns are read on
	/// every data rebuild, and MAX_ROWS_PER_PAGE, 18, fixes both the grid height and the page size
	/// of 18 × 3 = 54 entries.
	/// </summary>
	private ZenmevelTextbox nameFilterTextbox = null;
	private ZenmevelSingleSelectDropdown<ReferenceMarkFilter> referenceMarkFilterSelect = null;
	private ZenmevelSingleSelectDropdown<ReferenceScopeFilter> referenceScopeFilterSelect = null;
	private ZenmevelSingleSelectDropdown<ReferenceCategoryFilter> referenceCategoryFilterSelect = null;
	private ZenmevelGrid referencePossibleOpponentsGrid = null;
	/// <summary>
	/// Set by any filter change and by each show; tells the next pre-render to rebuild the list and
	/// then redraw.
	/// </summary>
	private bool referencePossibleOpponentsDataNeedsRefresh = false;
	/// <summary>
	/// Set when only the visible page changes, where a redraw alone is enough.
	/// </summary>
	private bool referencePossibleOpponentsDisplayNeedsRefresh = false;

	//code-specific
	private readonly List<ReferenceCombatMatchupLineItem> referencePossibleOpponentsData = new List<ReferenceCombatMatchupLineItem>();
	/// <summary>
	/// Scratch list of the types the current scope allows, kept as a field and cleared at the start
	/// of each rebuild so types from an earlier scope never carry over.
	/// </summary>
	private readonly List<ForegroundObjectType> RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes = new List<ForegroundObjectType>();
	
	/// <summary>
	/// Zero-based page index, shown plus one in the label; the page count is recomputed only when
	/// the data is rebuilt.
	/// </summary>
	private int currentPageOfReferenceResults = 0;
	private int currentNumberOfReferencePages = 0;
	private ZenmevelButton previousReferencePageButton = null;
	private ZenmevelButton nextReferencePageButton = null;
	private ZenmevelLabel pagingDescriptionLabel = null;

	/// <summary>
	/// One list entry: the type id, used to index the prototype and player unit-type tables, and
	/// the name, used for sorting and display.
	/// </summary>
	public struct ReferenceCombatMatchupLineItem {
		public ForegroundObjectType OpponentType;
		public string OpponentTypeShortName;

		/// <summary>
		/// Copies the type id and name out of the unit type's Immutable data.
		/// </summary>
		public static ReferenceCombatMatchupLineItem Create( ForegroundUnitType OpponentUnitData ) {
			ReferenceCombatMatchupLineItem result;

			result.OpponentType = OpponentUnitData.Immutable.Type;
			result.OpponentTypeShortName = OpponentUnitData.Immutable.TypeName;

			ForegroundObject opponentSnapshot = DatabaseContent.FgPrototypes[ (int)OpponentUnitData.Immutable.Type ];
			
			return result;
		}
	}

	public void Show() {
		this.ShouldBeDrawnNextGUIFrame = true;
	}

	protected override void SubclassInit() {
		this.ToolbarText = Language.Current.GetValue( "UnitTypeSelectionWindow_Header" );

		//here in the settings, you create the controls that will be shown
		this.BeginRow();
		this.AddAutosizedOneLineLabel( Language.Current.GetValue( "UnitTypeSelectionWindow_NameFilter" ) );
		this.nameFilterTextbox = this.AddTextbox( 150, 26, "" );
		this.nameFilterTextbox.OnChangeDelegate = ( string OldValue, string NewValue ) => {
			this.referencePossibleOpponentsDataNeedsRefresh = true;
		};
		this.EndRow();
		{
			this.BeginRow();


			List<ReferenceMarkFilter> referenceMarkFilterOptions = new List<ReferenceMarkFilter>();
			// Options are every value below the Length sentinel in numeric order, so a value added
			// before Length appears in the dropdown and needs a matching ReferenceMarkFilter_
			// language key for its label.
			for( int i = 0; i < (int)ReferenceMarkFilter.Length; i++ )
				referenceMarkFilterOptions.Add( (ReferenceMarkFilter)i );
			this.AddLabel( 50, 40, Language.Current.GetValue( "Reference_referenceMarkFilterSelect" ) );
			this.referenceMarkFilterSelect = this.AddSingleSelect<ReferenceMarkFilter>( 200, 26, referenceMarkFilterOptions, ( ReferenceMarkFilter OldValue, ReferenceMarkFilter NewValue ) => {
				this.referencePossibleOpponentsDataNeedsRefresh = true;
			}, ( ReferenceMarkFilter Item, bool IsForExpandedList ) => {
				return Language.Current.GetValue( "ReferenceMarkFilter_" + Item.ToString() );
			} );
			// Defaults on first open are no mark filter, combatants that are not warheads, and
			// types the local player can build.
			this.referenceMarkFilterSelect.SetSelectedItem( ReferenceMarkFilter.NoFilter );
			this.AddLabel( 20, 20, "" );
			
		
			List<ReferenceCategoryFilter> referenceCategoryFilterOptions = new List<ReferenceCategoryFilter>();
			for( int i = 0; i < (int)ReferenceCategoryFilter.Length; i++ )
				referenceCategoryFilterOptions.Add( (ReferenceCategoryFilter)i );
			this.AddLabel( 55, 40, Language.Current.GetValue( "Reference_referenceCategoryFilterSelect" ) );
			this.referenceCategoryFilterSelect = this.AddSingleSelect<ReferenceCategoryFilter>( 200, 26, referenceCategoryFilterOptions, ( ReferenceCategoryFilter OldValue, ReferenceCategoryFilter NewValue ) => {
				this.referencePossibleOpponentsDataNeedsRefresh = true;
			}, ( ReferenceCategoryFilter Item, bool IsForExpandedList ) => {
				return Language.Current.GetValue( "ReferenceCategory_" + Item.ToString() );
			} );
			this.referenceCategoryFilterSelect.SetSelectedItem( ReferenceCategoryFilter.NonWarheadCombatants );
			this.AddLabel( 20, 20, "" );
			
		
			List<ReferenceScopeFilter> referenceScopeFilterOptions = new List<ReferenceScopeFilter>();
			for( int i = 0; i < (int)ReferenceScopeFilter.Length; i++ )
				referenceScopeFilterOptions.Add( (ReferenceScopeFilter)i );
			this.AddLabel( 50, 40, Language.Current.GetValue( "Reference_referenceScopeSelect" ) );
			this.referenceScopeFilterSelect = this.AddSingleSelect<ReferenceScopeFilter>( 200, 26, referenceScopeFilterOptions, ( ReferenceScopeFilter OldValue, ReferenceScopeFilter NewValue ) => {
				this.referencePossibleOpponentsDataNeedsRefresh = true;
			}, ( ReferenceScopeFilter Item, bool IsForExpandedList ) => {
				return Language.Current.GetValue( "ReferenceScope_" + Item.ToString() );
			} );
			this.referenceScopeFilterSelect.SetSelectedItem( ReferenceScopeFilter.ShipsICanBuild );

			this.EndRow();
		}
		// Height is 18 × 16 + 2 + 10 = 300 pixels, derived from MAX_ROWS_PER_PAGE, so changing
		// that constant also resizes the grid.
		this.referencePossibleOpponentsGrid = this.AddZenmevelGrid( 920, MAX_ROWS_PER_PAGE * 16 + 2 + 10 );
		this.referencePossibleOpponentsGrid.DisableDrawingOfBackground = true;
		this.referencePossibleOpponentsGrid.DisableDrawingOfDividers = true;
		this.referencePossibleOpponentsGrid.FreezeFirstRow = false;
		this.referencePossibleOpponentsGrid.OverallClickDelegate = this.ReferenceGridOverallClickHandler;
		this.referencePossibleOpponentsGrid.OverallMouseoverDelegate = this.ReferenceGridOverallMouseoverHandler;
		{
			// Three columns of 300 to 310 pixels each; the display code writes cells 0, 1 and 2 of
			// every row, so a change in column count has to be matched there.
			int rowWidth = 300;
			ZenmevelGridColumnDefinition column = this.referencePossibleOpponentsGrid.AddColumn();
			column.MinimumWidth = rowWidth;
			column.MaximumWidth = rowWidth + 10;
			column = this.referencePossibleOpponentsGrid.AddColumn();
			column.MinimumWidth = rowWidth;
			column.MaximumWidth = rowWidth + 10;
			column = this.referencePossibleOpponentsGrid.AddColumn();
			column.MinimumWidth = rowWidth;
			column.MaximumWidth = rowWidth + 10;
		}


		this.AddLabel( 20, 40, "" );


		this.BeginRow();
		this.AddLabel( 20, 20, "" );
		this.previousReferencePageButton = this.AddButton( 30, 26, "<", delegate() {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface );
			// On the first page the index stays at 0, but the label is still refreshed and a
			// redraw flagged.
			if( this.currentPageOfReferenceResults > 0 )
				this.currentPageOfReferenceResults--;
			this.UpdatePagingAfterPageChange();
		} );
		this.pagingDescriptionLabel = this.AddLabel( 100, 20, "" );
		this.nextReferencePageButton = this.AddButton( 30, 26, ">", delegate() {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface );
			// With 3 pages the index stops at 2, since 2 + 1 < 3 fails.
			if( this.currentPageOfReferenceResults + 1 < this.currentNumberOfReferencePages )
				this.currentPageOfReferenceResults++;
			this.UpdatePagingAfterPageChange();
		} );		
		ZenmevelButton closeButton = this.AddButton( 150, 26, Language.Current.GetValue( "Close" ), delegate() {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface );
			this.ShouldBeDrawnNextGUIFrame = false;
		} );
		
		this.SetFromControls();
		// Width is capped after the layout is measured; with a 950 window the close button lands
		// at x = 950 - 150 - 2 = 798, against the right edge, and the grid is set to 940.
		if ( this.Bounds.width > 950f )
			this.SetWidth( 950 ); //we want our window to have a very specific width.			
		//relocate button to the very corner
		closeButton.childBounds.x = this.Bounds.width - closeButton.childBounds.width - 2f;

		//now fix grid width
		this.referencePossibleOpponentsGrid.SetWidth( (int)this.Bounds.width - 10 );
	}

	protected override void SubclassPreShow() {
		List<ForegroundUnitType> referenceableTypes = new List<ForegroundUnitType>();
		foreach( ForegroundObject fgoPrototype in DatabaseContent.FgPrototypes ) {
			if ( fgoPrototype == null )
				continue;
			ForegroundUnitType fubPrototype = fgoPrototype.UnitData;
			if ( fubPrototype.Immutable.IsOmittedFromReferenceComparison )
				continue;
			if ( fubPrototype.Immutable.TypeName == "" )
				continue;
			referenceableTypes.Add( fubPrototype );
		}
		referenceableTypes.Sort( delegate( ForegroundUnitType Left, ForegroundUnitType Right ) {
			if ( Left == null || Right == null ) return 0;
			return Left.Immutable.TypeName.CompareTo( Right.Immutable.TypeName );
		});
		// Each show forces a full rebuild on the next pre-render, so scopes that read the current
		// selection, planets or build list reflect the state at the time of showing.
		this.referencePossibleOpponentsDataNeedsRefresh = true;
	}

	protected override bool SubclassPreRender() {
		this.CenterWindow();
		// Replaces the vertical part of the centring by placing the window 15 pixels below the
		// bottom of ResourceWindow.
		this.SetY( (int)ResourceWindow.Instance.Bounds.yMax + 15 );

		// A data rebuild already flags a redraw through UpdateReferencePagingInfo, so this branch
		// redraws and then clears both flags; otherwise a page change alone only redraws.
		if ( this.referencePossibleOpponentsDataNeedsRefresh ) {
			this.RefreshPossibleOpponentsData();
			this.RefreshPossibleOpponentsDisplay();
			
			this.referencePossibleOpponentsDataNeedsRefresh = false;
			this.referencePossibleOpponentsDisplayNeedsRefresh = false;
		} else if ( this.referencePossibleOpponentsDisplayNeedsRefresh ) {
			this.RefreshPossibleOpponentsDisplay();
			this.referencePossibleOpponentsDisplayNeedsRefresh = false;
		}
		return true;
	}

	private void RefreshPossibleOpponentsData() {
		// All four filter values are read once per rebuild, and the scope list is filled before
		// the prototype scan because each candidate is tested against it.
		this.referencePossibleOpponentsData.Clear();
		
		string nameFilter = this.nameFilterTextbox.GetText();
		ReferenceMarkFilter markFilter = this.referenceMarkFilterSelect.GetSelectedItem();
		ReferenceScopeFilter scopeFilter = this.referenceScopeFilterSelect.GetSelectedItem();

		//fill in scope-based filtering
		this.RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes.Clear();
		FillEligibleForegroundObjectTypes( this.RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes, scopeFilter );

		ReferenceCategoryFilter categoryFilter = this.referenceCategoryFilterSelect.GetSelectedItem();

		//primary filtering is here
		foreach( ForegroundObject fgoPrototype in DatabaseContent.FgPrototypes ) {
			if ( fgoPrototype == null )
				continue;
			ForegroundUnitType possibleOpponentSnapshot = fgoPrototype.UnitData;
			if ( possibleOpponentSnapshot.Immutable.IsOmittedFromReferenceComparison )
				continue;
			if ( possibleOpponentSnapshot.Immutable.TypeName == "" )
				continue;

			// The mark filter compares ShipLevel: MarkI to MarkV keep levels 1 to 5, NoMarkShips
			// keeps level 0 and NoFilter keeps all; a level 3 type passes only MarkIII or
			// NoFilter.
			bool isDesired = false;

			//filter by mark of ship
			switch( markFilter ) {
				case ReferenceMarkFilter.MarkIShips:
				isDesired = possibleOpponentSnapshot.Immutable.ShipLevel == 1;
				break;
				case ReferenceMarkFilter.MarkIIShips:
				isDesired = possibleOpponentSnapshot.Immutable.ShipLevel == 2;
				break;
				case ReferenceMarkFilter.MarkIIIShips:
				isDesired = possibleOpponentSnapshot.Immutable.ShipLevel == 3;
				break;
				case ReferenceMarkFilter.MarkIVShips:
				isDesired = possibleOpponentSnapshot.Immutable.ShipLevel == 4;
				break;
				case ReferenceMarkFilter.MarkVShips:
				isDesired = possibleOpponentSnapshot.Immutable.ShipLevel == 5;
				break;
				case ReferenceMarkFilter.NoMarkShips:
				isDesired = possibleOpponentSnapshot.Immutable.ShipLevel == 0;
				break;
				case ReferenceMarkFilter.NoFilter:
				isDesired = true;
				break;
			}
			if ( !isDesired )
				continue;
			

			//scope filtering
			if ( scopeFilter == ReferenceScopeFilter.NoFilter ) {
				//nothing to see here, this check is not necessary, but i like it there
			} else {
				// This membership test has to stay behind the NoFilter check: for NoFilter the
				// scope list is never filled, so testing an empty list would drop every prototype.
				if ( !this.RefreshPossibleOpponentsData_scopeEligibleForegroundObjectTypes.Contains( possibleOpponentSnapshot.Immutable.Type ) ) {
					continue;
				}
			}

			//filter by category of unit
			isDesired = false;
			// Non-combatants have AttackPower of 0 or less, non-warhead combatants have positive
			// AttackPower and are not Launched_Missile, and warheads are exactly Launched_Missile.
			switch( categoryFilter ) {
				case ReferenceCategoryFilter.NoFilter:
				isDesired = true;
				break;
				case ReferenceCategoryFilter.NonCombatants:
				isDesired = possibleOpponentSnapshot.AttackPower <= 0;
				break;
				case ReferenceCategoryFilter.NonWarheadCombatants:
				isDesired = possibleOpponentSnapshot.AttackPower > 0 && possibleOpponentSnapshot.Immutable.ShipType != ShipType.Launched_Missile;
				break;
				case ReferenceCategoryFilter.FleetShips:
				// Fighter, bomber and cruiser always count as fleet ships; any other ship type
				// counts only if BonusShipTypeDictionary, indexed by the ship type's number, holds
				// true for it.
				if ( possibleOpponentSnapshot.Immutable.ShipType == ShipType.Fighter
				  || possibleOpponentSnapshot.Immutable.ShipType == ShipType.Bomber
                  || possibleOpponentSnapshot.Immutable.ShipType == ShipType.Cruiser )
					isDesired = true;
				else
					isDesired = DatabaseContent.BonusShipTypeDictionary[ (int)possibleOpponentSnapshot.Immutable.ShipType ];
				break;
				case ReferenceCategoryFilter.Starships:
				isDesired = possibleOpponentSnapshot.Immutable.IsStarship;
				break;
				case ReferenceCategoryFilter.Turrets:
				isDesired = possibleOpponentSnapshot.Immutable.IsTurret;
				break;
				case ReferenceCategoryFilter.Warheads:
				isDesired = possibleOpponentSnapshot.Immutable.ShipType == ShipType.Launched_Missile;
				break;
			}
			if ( !isDesired )
				continue;
			
			//now name has to match
			if ( nameFilter.Length > 0 ) {
				// Case-insensitive substring match with both sides lower-cased: a filter of "cru"
				// keeps any name containing "Cru" anywhere, and an empty filter skips the test.
				if ( !possibleOpponentSnapshot.Immutable.TypeName.ToLower().Contains( nameFilter.ToLower() ) )
					continue;
			}

			//assume desired
			this.referencePossibleOpponentsData.Add( ReferenceCombatMatchupLineItem.Create( possibleOpponentSnapshot ) );
		}
		// Every rebuild resets to the first page and recomputes the page count.
		this.UpdateReferencePagingInfo();
	}

	/// <summary>
	/// Adds each type the scope allows at most once; the caller clears List first, and for NoFilter
	/// it stays empty because the scan then skips the scope test.
	/// </summary>
	private static void FillEligibleForegroundObjectTypes( List<ForegroundObjectType> List, ReferenceScopeFilter Scope ) {
		switch( Scope ) {
			case ReferenceScopeFilter.NoFilter:
			break; //nothing to do, no need to fill the list
			

			case ReferenceScopeFilter.ShipsInMySelection:
			{
				List<ForegroundObject> selectedForegroundObjects = Game.Instance.selectedObjs;
				// A null or empty selection leaves the list empty, so with this scope no prototype
				// passes and the grid shows nothing.
				if ( selectedForegroundObjects != null && selectedForegroundObjects.Count > 0 ) {
					for ( int i = 0; i < selectedForegroundObjects.Count; i++ ) {
						ForegroundObject fgo = selectedForegroundObjects[ i ];
						if ( !List.Contains( fgo.UnitData.Immutable.Type ) )
							List.Add( fgo.UnitData.Immutable.Type );
					}
				}
			}
			break; //end of ReferenceScopeFilter.ShipsInMySelection logic
			

			// The six planet-based scopes share one scan of all planets, with three flags choosing
			// which planets and which units count.
			case ReferenceScopeFilter.MyShipsOnThisPlanet:
			case ReferenceScopeFilter.MyShipsInTheGalaxy:
			case ReferenceScopeFilter.FriendlyShipsOnThisPlanet:
			case ReferenceScopeFilter.FriendlyShipsInTheGalaxy:
			case ReferenceScopeFilter.HostileShipsOnThisPlanet:
			case ReferenceScopeFilter.HostileShipsInTheGalaxy:
			{
				//only these are restricted to this planet at all
				bool isRestrictedToCurrentPlanet = Game.Instance.LocalCurrentPlanetNonSim != null
				        && ( Scope == ReferenceScopeFilter.MyShipsOnThisPlanet
				        || Scope == ReferenceScopeFilter.FriendlyShipsOnThisPlanet
				        || Scope == ReferenceScopeFilter.HostileShipsOnThisPlanet );
				//only these restrict to my ownership
				bool isRestrictedToMyShipsOnly = ( Scope == ReferenceScopeFilter.MyShipsOnThisPlanet || Scope == ReferenceScopeFilter.MyShipsInTheGalaxy );
				//only these allow allies
				bool isAllowingFriendlies = ( Scope == ReferenceScopeFilter.FriendlyShipsOnThisPlanet || Scope == ReferenceScopeFilter.FriendlyShipsInTheGalaxy );
				
				// Used both to pick the local team's view of each planet and to test ownership for
				// the My scopes.
				int localPlayerNumber = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );

				for( int i = 0; i < Game.Instance.planets.Count; i++ ) {
					Planet p = Game.Instance.planets[i];
					// The current-planet flag is false when LocalCurrentPlanetNonSim is null, so
					// an OnThisPlanet scope then scans every planet like its InTheGalaxy
					// counterpart.
					if ( isRestrictedToCurrentPlanet && p != Game.Instance.LocalCurrentPlanetNonSim )
						continue; //for most cases, it must be THIS planet only

					if ( p.IsObstacle ) continue;

					if ( !p.KnownToHumans() ) continue;

					// Skips planets last scouted more than 10 game seconds ago: scouted at 100, a
					// planet is kept at second 110 and skipped at 111.
					if ( p.LastScoutedGameSecond + 10 < Game.Instance.GameSecond ) continue;
					PlanetUnitRollup planetUnits = p.TeamUnits[Player.PlayerToTeam(localPlayerNumber, false)];
				
					List<ForegroundObject> listOfRelevantUnits;
					// My and Friendly scopes read the allied units of the local team, Hostile
					// scopes its enemy units.
					if ( isRestrictedToMyShipsOnly || isAllowingFriendlies )
						listOfRelevantUnits = planetUnits.AlliedUnits;
					else
						listOfRelevantUnits = planetUnits.EnemyUnits;

					for( int j = 0; j < listOfRelevantUnits.Count; j++ ) {
						ForegroundObject fgo = listOfRelevantUnits[ j ];
						// Friendly and Hostile scopes keep every unit in their list; My scopes
						// keep only units owned by the local player whose ActionStatus is not
						// MinorFaction.
						if ( isRestrictedToMyShipsOnly ) {
							if ( fgo.UnitData.PlayerNumber != localPlayerNumber )
								continue; //not mine

							if ( fgo.ActionStatus == ActionStatus.MinorFaction )
								continue; //i don't count minor faction units as mine
						}

						//if we made it here, it is eligible
						if ( !List.Contains( fgo.UnitData.Immutable.Type ) )
							List.Add( fgo.UnitData.Immutable.Type );
					}
				}
			}
			break; //end of code for a bunch of the filters at once
			
			case ReferenceScopeFilter.ShipsICanBuild:
			case ReferenceScopeFilter.ShipsICanBuildOrUnlock:
			{
				// True only for ShipsICanBuildOrUnlock; it is passed as the second argument of
				// FillListWithTypesBuildableByThisPlayer.
				bool includeNOtherRestrictions = ( Scope == ReferenceScopeFilter.ShipsICanBuildOrUnlock );

				Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).FillListWithTypesBuildableByThisPlayer( List, includeNOtherRestrictions, false );
			}
			break; //end of code for a bunch of the filters at once
		}
	}

	private void RefreshPossibleOpponentsDisplay() {
		this.referencePossibleOpponentsDisplayNeedsRefresh = false;

		//the prior process populates referencePossibleOpponentsData without bothering to sort it
		//so we save a little time by not bothering to sort it there and save that time until the paging
		//here, which may span multiple pages
		this.referencePossibleOpponentsData.Sort( delegate( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			// string.CompareTo compares with the current culture, so the order of names can differ
			// between locales.
			return Left.OpponentTypeShortName.CompareTo( Right.OpponentTypeShortName );
		});

		//display here
		this.referencePossibleOpponentsGrid.ClearRowCellContents( 0, false );
		// The first call adds 18 rows of three empty cells; later calls find 18 rows and add none,
		// so the row count stays at one page's height.
		int rowsNeededToMatchUnitsCount = MAX_ROWS_PER_PAGE - this.referencePossibleOpponentsGrid.Rows.Count;
		for( int i = 0; i < rowsNeededToMatchUnitsCount; i++ ) {
			ZenmevelGridRow row = this.referencePossibleOpponentsGrid.AddRow();
			row.AddCell( "", false );
			row.AddCell( "", false );
			row.AddCell( "", false );
		}

		// Page p starts at entry p × 54; with 120 entries, page index 1 puts 54 to 71 in column 0,
		// 72 to 89 in column 1 and 90 to 107 in column 2.
		int startIndexToPresent = this.currentPageOfReferenceResults * ( MAX_ROWS_PER_PAGE * 3 ); //paging math is straightforward
		// Each column loop stops at the end of the list, so on a short last page only cells that
		// have an entry are written.
		for( int i = 0; i < MAX_ROWS_PER_PAGE && ( i + startIndexToPresent ) < this.referencePossibleOpponentsData.Count; i++ ) {
			ZenmevelGridRow row = this.referencePossibleOpponentsGrid.Rows[i];
			ReferenceCombatMatchupLineItem opponent = this.referencePossibleOpponentsData[ i + startIndexToPresent ];
			row.Cells[0].Text = opponent.OpponentTypeShortName;
			row.Cells[0].ShouldDrawAsButton = true;
		}
		for( int i = 0; i < MAX_ROWS_PER_PAGE && ( i + MAX_ROWS_PER_PAGE + startIndexToPresent ) < this.referencePossibleOpponentsData.Count; i++ ) {
			ZenmevelGridRow row = this.referencePossibleOpponentsGrid.Rows[i];
			ReferenceCombatMatchupLineItem opponent = this.referencePossibleOpponentsData[ i + MAX_ROWS_PER_PAGE + startIndexToPresent ];
			row.Cells[1].Text = opponent.OpponentTypeShortName;
			row.Cells[1].ShouldDrawAsButton = true;
		}
		for( int i = 0; i < MAX_ROWS_PER_PAGE && ( i + MAX_ROWS_PER_PAGE + MAX_ROWS_PER_PAGE + startIndexToPresent ) < this.referencePossibleOpponentsData.Count; i++ ) {
			ZenmevelGridRow row = this.referencePossibleOpponentsGrid.Rows[i];
			ReferenceCombatMatchupLineItem opponent = this.referencePossibleOpponentsData[ i + MAX_ROWS_PER_PAGE + MAX_ROWS_PER_PAGE + startIndexToPresent ];
			row.Cells[2].Text = opponent.OpponentTypeShortName;
			row.Cells[2].ShouldDrawAsButton = true;
		}
	}

	private void ReferenceGridOverallClickHandler( int RowIndex, int ColumnIndex ) {
		// Inverts the display layout: on page index 1, row 5 of column 2 gives 54 + 5 + 18 + 18 =
		// 95.
		int index = ( MAX_ROWS_PER_PAGE * 3 ) * this.currentPageOfReferenceResults
			+ RowIndex;
		if ( ColumnIndex >= 1 )
			index += MAX_ROWS_PER_PAGE;
		if ( ColumnIndex >= 2 )
			index += MAX_ROWS_PER_PAGE;
			
		// Cells past the end of the list fall outside the range and do nothing.
		if ( index < 0 || index >= this.referencePossibleOpponentsData.Count )
			return;

		ReferenceCombatMatchupLineItem opponent = this.referencePossibleOpponentsData[ index ];
		ForegroundObject opponentSnapshot = DatabaseContent.FgPrototypes[ (int)opponent.OpponentType ];
		// Only a type with a prototype closes this window and hands its id to the galaxy display.
		if ( opponentSnapshot != null ) {
			//open up the galaxy display to show them
			ShouldBeDrawnNextGUIFrame = false;
			Game.Instance.GalaxyDisplay_CustomObjectType = opponent.OpponentType;
		}
	}
	private void ReferenceGridOverallMouseoverHandler( int RowIndex, int ColumnIndex ) {
		// Same index arithmetic as the click handler; both have to stay in step with the display
		// loops.
		int index = ( MAX_ROWS_PER_PAGE * 3 ) * this.currentPageOfReferenceResults
			+ RowIndex;
		if ( ColumnIndex >= 1 )
			index += MAX_ROWS_PER_PAGE;
		if ( ColumnIndex >= 2 )
			index += MAX_ROWS_PER_PAGE;
			
		if ( index < 0 || index >= this.referencePossibleOpponentsData.Count )
			return;
		
		ReferenceCombatMatchupLineItem opponent = this.referencePossibleOpponentsData[ index ];
		Player localPlayer = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
		ForegroundUnitType opponentPlayerSnapshot = localPlayer.UnitTypes[ (int)opponent.OpponentType ];
		ForegroundObject opponentSnapshot = DatabaseContent.FgPrototypes[ (int)opponent.OpponentType ];
		// Prefers the local player's own unit type entry and falls back to the prototype's unit
		// data when the player has none.
		if ( opponentPlayerSnapshot != null ) {
			BuyTypeDetailWindow.Instance.Show( opponentPlayerSnapshot, true );
		} else if ( opponentSnapshot != null ) {
			BuyTypeDetailWindow.Instance.Show( opponentSnapshot.UnitData, true );
		}
	}

	private void UpdateReferencePagingInfo() {
		// Returning to page 0 keeps the page index in range when the rebuilt list is shorter.
		this.currentPageOfReferenceResults = 0;
		//we show 54 results at a time (18 vertically, then 3 columns)
		this.currentNumberOfReferencePages = this.referencePossibleOpponentsData.Count / ( MAX_ROWS_PER_PAGE * 3 );
		// Partial pages round up: 120 entries give 120 / 54 = 2 full pages plus 12 left over, so 3
		// pages, while exactly 108 gives 2.
		if ( this.referencePossibleOpponentsData.Count % ( MAX_ROWS_PER_PAGE * 3 ) > 0 )
			this.currentNumberOfReferencePages++;
		UpdatePagingAfterPageChange();
	}

	private void UpdatePagingAfterPageChange() {
		// The label shows the page one-based, and setting the display flag defers the redraw to
		// the next pre-render.
		this.pagingDescriptionLabel.SetText( Language.Current.GetValue( "Page" ) + " " + ( this.currentPageOfReferenceResults + 1 ) + " " + Language.Current.GetValue( "Of" ) + " " + this.currentNumberOfReferencePages );
		this.referencePossibleOpponentsDisplayNeedsRefresh = true;
	}

	private enum ReferenceMarkFilter {
		NoFilter,
		MarkIShips,
		MarkIIShips,
		MarkIIIShips,
		MarkIVShips,
		MarkVShips,
		NoMarkShips,
		/// <summary>
		/// Length is a sentinel that sizes the option loops in SubclassInit, not a selectable
		/// filter.
		/// </summary>
		Length
	}
	private enum ReferenceCategoryFilter {
		NoFilter = 0, //so that this is the default value
		NonCombatants = 1,
		NonWarheadCombatants = 2,
		FleetShips = 3,
		Starships = 4,
		Turrets = 5,
		Warheads = 6,
		Length = 7
	}
	/// <summary>
	/// The dropdown lists these in numeric order, not in the order of the cases in
	/// FillEligibleForegroundObjectTypes.
	/// </summary>
	private enum ReferenceScopeFilter {
		NoFilter = 0, //so that this is the default value
		ShipsInMySelection = 1,
		MyShipsOnThisPlanet = 2,
		FriendlyShipsOnThisPlanet = 3,
		HostileShipsOnThisPlanet = 4,
		MyShipsInTheGalaxy = 5,
		FriendlyShipsInTheGalaxy = 6,
		HostileShipsInTheGalaxy = 7,
		ShipsICanBuild = 8,
		ShipsICanBuildOrUnlock = 9,
		Length = 10
	}
}
