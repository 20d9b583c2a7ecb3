/*
 * Builds and runs the lobby's game-setup window: five tabs of controls (map, ships, game options,
 * AI options, AI plots), all laid out once in SubclassInit and shown or hidden per tab through the
 * tabSpecificControls registry. On the host, a control change takes one of two routes.
 * GenericSomethingGameImpactingChangedMethod reads the controls into Game.Instance.Options and
 * broadcasts at once. HandleChangeToMapGenerationImpactingOption instead arms a two-frame counter
 * that SubclassPreRender counts down, then reads, broadcasts and schedules a map rebuild on a
 * second counter. The Initialize*List methods rebuild dropdown and toggle items, filtered by the
 * expansions held in the shared static tempExpansions list, so that list must be filled before
 * they run. SubclassPreShow fills the controls from saved GameSettings once, and
 * PopulateFromGameOptions fills them from the live options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single window instance: the constructor is private, and Instance is the only object created,
/// built when the class is first touched.
/// </summary>
public class LobbyOptions : AbstractZenmevelWindow {
    public static LobbyOptions Instance = new LobbyOptions();
    /// <summary>
    /// Shared scratch list of expansions, refilled by
    /// InitializeTempExpansionsListFromAvailableList, InitializeTempExpansionsListFromEnabledList
    /// and PopulateFromGameOptions. The lobby-script, map-style, campaign, minor-faction and plot
    /// filters all read it, so what they keep depends on which of those fillers ran last.
    /// </summary>
    private static readonly List<Expansion> tempExpansions = new List<Expansion>();
    /// <summary>
    /// Scratch item lists, each cleared at the start of the matching Initialize method and then
    /// handed to that control's SetItems.
    /// </summary>
    private static readonly List<MapStyleEntry> tempMapStyleEntries = new List<MapStyleEntry>();
    private static readonly List<CampaignTypeData> tempCampaignTypeDatas = new List<CampaignTypeData>();
    private static readonly List<AIMinorFactionData> tempMinorFactions = new List<AIMinorFactionData>();
    /// <summary>
    /// Previous (type, intensity) picks, captured from the spinner sets before their item lists are
    /// replaced, so that the picks can be re-added afterwards when the caller asks to keep the
    /// current selection.
    /// </summary>
    private static readonly List<Pair<AIMinorFaction, int>> tempPreviousMinorFactions = new List<Pair<AIMinorFaction, int>>();
    private static readonly List<Pair<AIPlot, int>> tempPreviousFirstPlayerAIPlots = new List<Pair<AIPlot, int>>();
    private static readonly List<Pair<AIPlot, int>> tempPreviousSecondPlayerAIPlots = new List<Pair<AIPlot, int>>();
    private static readonly List<AIPlotData> tempAIPlots = new List<AIPlotData>();

    /// <summary>
    /// Sits in the bottom ordering tier, uses the palette look and cannot be dragged; its position
    /// is set every frame in SubclassPreRender instead.
    /// </summary>
    private LobbyOptions() : base( WindowOrderTier.Bottom ) {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = true; //the default is zero, so, we'd be tied, and not count
    }

    /// <summary>
    /// Left empty; lobby state is refreshed through NeedToPopulateControlsFromSettings in
    /// SubclassPreShow rather than per new game.
    /// </summary>
    protected override void SubclassReinitializeForNewGame() {
    }

    /// <summary>
    /// Each value indexes tabButtons, and Length is the count sentinel that sizes that array and
    /// ends the button loop in SubclassInit. The value names also form language keys, so Map looks
    /// up "MapTab". A new tab must go before Length and needs a matching "&lt;Name&gt;Tab" entry.
    /// </summary>
    private enum LobbyOptionsWindowTab : int {
        Map = 0,
        Ships,
        GameOptions,
        AIOptions,
        AIPlots,
        Length
    }

    /// <summary>
    /// Tab whose controls are visible now; SwitchToTab compares against it to skip needless work.
    /// </summary>
    LobbyOptionsWindowTab currentTab = LobbyOptionsWindowTab.Map;
    /// <summary>
    /// One button per tab, indexed by the enum's int value and filled in SubclassInit.
    /// </summary>
    readonly ZenmevelButton[] tabButtons = new ZenmevelButton[ (int)LobbyOptionsWindowTab.Length ];
    /// <summary>
    /// Registry of which controls belong to which tab; only controls added through
    /// AddControlToCurrentTab are hidden or shown when tabs change.
    /// </summary>
    Dictionary<LobbyOptionsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<LobbyOptionsWindowTab, List<AbstractZenmevelControl>>();
    /// <summary>
    /// Target tab for AddControlToCurrentTab, moved forward by StartAddingControlsToTab while
    /// SubclassInit lays out each tab in turn.
    /// </summary>
    LobbyOptionsWindowTab tabCurrentlyAddingControlsTo = LobbyOptionsWindowTab.Map;

    /// <summary>
    /// Switching to the tab already shown does nothing unless IsForPreShow is true, which
    /// SubclassPreShow uses to force the highlight and visibility to be applied again. The old
    /// button loses its yellow text and skin style, the new one gains them, every registered
    /// control is hidden, and then only the new tab's list is shown.
    /// </summary>
    void SwitchToTab( LobbyOptionsWindowTab NewTab, bool IsForPreShow ) {
        if ( currentTab != NewTab || IsForPreShow ) {
            tabButtons[ ( int ) currentTab ].RevertTextColorToDefault();
            tabButtons[ ( int ) currentTab ].Style = null;

            currentTab = NewTab;

            tabButtons[ ( int ) currentTab ].TextColor = ColorMath.Yellow;
            tabButtons[ ( int ) currentTab ].Style = MainCameraLogic.Instance.CurrentSkin.customStyles[ 8 ];

            this.HideAllTabSpecificElements();
            // Closes any open dropdown list or active textbox, so one that belongs to a tab being
            // hidden does not stay open over the new tab.
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            this.ShowElementsForTab( currentTab );
        }
    }

    /// <summary>
    /// Creates the tab's control list only on first use, so calling this again for the same tab
    /// appends to the existing list. Each call also starts a new alternate block inside the unioned
    /// area, so it must run between BeginUnionedArea and EndUnionedArea.
    /// </summary>
    void StartAddingControlsToTab( LobbyOptionsWindowTab Tab ) {
        tabCurrentlyAddingControlsTo = Tab;
        if ( !tabSpecificControls.ContainsKey( tabCurrentlyAddingControlsTo ) )
            tabSpecificControls.Add( tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>() );
        StartNewAlternateContentForUnionedArea();
    }
    /// <summary>
    /// Requires StartAddingControlsToTab to have run; otherwise the dictionary has no list for the
    /// target tab and the indexer throws KeyNotFoundException.
    /// </summary>
    void AddControlToCurrentTab( AbstractZenmevelControl Control ) {
        tabSpecificControls[ tabCurrentlyAddingControlsTo ].Add( Control );
    }
    /// <summary>
    /// Hides every registered control of every tab. Unregistered controls, such as the tab buttons
    /// and the empty spacer labels between columns, keep their visibility.
    /// </summary>
    void HideAllTabSpecificElements() {
        foreach ( KeyValuePair<LobbyOptionsWindowTab, List<AbstractZenmevelControl>> pair in tabSpecificControls ) {
            foreach ( AbstractZenmevelControl control in pair.Value )
                control.IsVisible = false;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a tab that never had StartAddingControlsToTab; SubclassInit
    /// registers all five.
    /// </summary>
    void ShowElementsForTab(LobbyOptionsWindowTab Tab) {
        List<AbstractZenmevelControl> elements = tabSpecificControls[ Tab ];
        foreach ( AbstractZenmevelControl control in elements )
            control.IsVisible = true;
    }

    /// <summary>
    /// Lays out the whole window in one pass: the row of tab buttons, then a unioned area that
    /// holds each tab's controls in enum order, each control wired to its change, label and tooltip
    /// delegates. Lists that depend on expansions or saved settings start empty here and are filled
    /// later by SubclassPreShow and the Initialize methods.
    /// </summary>
    protected override void SubclassInit() {
        this.BeginRow();
        for ( LobbyOptionsWindowTab i = LobbyOptionsWindowTab.Map; i < LobbyOptionsWindowTab.Length; i++ ) {
            // Copies the loop variable into a per-iteration local, because a C# for-loop variable
            // is shared across iterations; without the copy every button's delegate would see the
            // final value, Length, and index past tabButtons.
            LobbyOptionsWindowTab tabForDelegate = i;
            tabButtons[ ( int ) i ] = this.AddButton( 120, 26, Language.Current.GetValue( i.ToString() + "Tab" ), delegate() {
                this.SwitchToTab( tabForDelegate, false );
            } );
        }
        this.EndRow();
        this.EndLayoutHorizontalSectionAndStartAnother();

        // Everything up to EndUnionedArea is tab content; each StartAddingControlsToTab below
        // opens another alternate inside this area.
        this.BeginUnionedArea();

        StartAddingControlsToTab( LobbyOptionsWindowTab.Map );

        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "LobbySetupScriptSelect" ) ) );
        // Script dropdown, with its items filled by InitializeLobbySetupScriptList. Only the host
        // reacts. Choosing the empty entry resets every lock to Normal and re-reads all controls
        // through the deferred map path. Choosing a script resets locks first, so locks from a
        // previous script do not carry over, then runs the script's start operations and re-reads
        // everything. Any exception is logged and not rethrown, so steps finished before it stay
        // applied.
        this.AddControlToCurrentTab( this.LobbySetupScriptSelect = this.AddSingleSelect<TextScenario>( 150, 26, null, delegate( TextScenario NewSelection, TextScenario OldSelection ) {
            if ( NewSelection == null ) {
                if ( Game.Instance.IsGameHostNonSim ) {
                    this.SetAllAccessibilityToNormal();
                    this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.All );
                }
            } else {
                if ( Game.Instance.IsGameHostNonSim ) {
                    try {
                        this.SetAllAccessibilityToNormal();
                        NewSelection.ExecuteStartOfScenarioOperations();
                        //Care needs to be taken here: the ai player control sets need to get this set in a certain order
                        this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.All );
                        // AI control sets are refreshed after the full re-read is queued, the
                        // first set before the second.
                        LobbyPlayer.Instance.AIPlayerControlSets[ 0 ].HandleChangeToAIPlayer();
                        LobbyPlayer.Instance.AIPlayerControlSets[ 1 ].HandleChangeToAIPlayer();
                    } catch ( Exception e ) {
                        ZenmevelDebugging.ZenmevelDebugLog( e );
                    }
                }
            }
        }, delegate( TextScenario Item, bool IsForExpandedList ) { 
            // The empty entry displays as Language.NoneSelected; every other entry displays its
            // Name.
            if ( Item == null )
                return Language.NoneSelected;
            return Item.Name;
        } ));
        this.LobbySetupScriptSelect.SetItemMouseoverDelegate(
            delegate( TextScenario Item ) {
                // Adds a tooltip only when no dropdown is expanded or this one is, so hovering
                // here while another dropdown's list is open adds nothing.
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.LobbySetupScriptSelect ) ) {
                    // Tooltip is the title, a newline, the general description, and then, for a
                    // real script, a blank line and that script's own Description; the empty entry
                    // gets no third part.
                    ZenmevelCharacterBuffer zenmevelCharacterBuffer = new ZenmevelCharacterBuffer();
                    zenmevelCharacterBuffer.Add( Language.Current.GetValue( "TLobbySetupScript" ) );
                    zenmevelCharacterBuffer.Add( "\n" );
                    zenmevelCharacterBuffer.Add( Language.Current.GetValue( "DLobbySetupScript" ) );
                    if ( Item != null )
                        zenmevelCharacterBuffer.Add( "\n\n" ).Add( Item.Description );
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( zenmevelCharacterBuffer.ToString(), TooltipLinePriorityType.DropdownItem );
                }
            } );
        this.EndRow();

        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "NumPlanets" ) ) );
        // Items come from Configuration.ValidPlanetCounts. The change passes None because
        // ReadControlsIntoOptions stores no planet count; GenerateMap reads the count straight
        // from this dropdown when the deferred change fires.
        this.AddControlToCurrentTab( this.NumberOfPlanetsSelect = this.AddSingleSelect<int>( 150, 26, Configuration.ValidPlanetCounts, delegate( int NewSelection, int OldSelection ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.None );
        }, null ) );
        this.NumberOfPlanetsSelect.SetItemMouseoverDelegate(
            delegate(int Item) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.NumberOfPlanetsSelect ) ) {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TNumPlanets" ) + "\n" + Language.Current.GetValue( "DNumPlanets" ), TooltipLinePriorityType.DropdownItem );
                }
            } );
        this.EndRow();
        
        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "MapStyle" ) ) );
        // Items are filtered by expansion in InitializeMapStyleList. A change re-reads the Basics
        // group, which includes the map style, and then rebuilds the map.
        this.AddControlToCurrentTab( this.MapStyleSelect = this.AddSingleSelect<MapStyleEntry>( 150, 26, null, delegate ( MapStyleEntry NewSelection, MapStyleEntry OldSelection ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.Basics );
        }, null ) );
        this.MapStyleSelect.SetItemMouseoverDelegate(
            delegate( MapStyleEntry Item ) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.MapStyleSelect ) ) {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TMapStyle" ) + "\n" + Language.Current.GetValue( "DMapStyle" ) + "\n\n" + Item.Text + "\n" + Item.Description, TooltipLinePriorityType.DropdownItem );
                }
            } );
        this.EndRow();
        
        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "CampaignType" ) ) );
        // Items are filtered in InitializeCampaignTypeList. Basics is where the campaign is read,
        // including the fallback to Conquest when nothing is selected.
        this.AddControlToCurrentTab( this.CampaignTypeSelect = this.AddSingleSelect<CampaignTypeData>( 150, 26, null, delegate( CampaignTypeData NewSelection, CampaignTypeData OldSelection ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.Basics );
        }, null ) );
        this.CampaignTypeSelect.SetItemMouseoverDelegate(
            delegate( CampaignTypeData Item ) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.CampaignTypeSelect ) ) {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TCampaignType" ) + "\n" + Language.Current.GetValue( "DCampaignType" ) + "\n\n" + Item.Text + "\n" + Item.Description, TooltipLinePriorityType.DropdownItem );
                }
            } );
        this.EndRow();

        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "MapSeed" ) ) );
        // Seed textbox limited to integers from 0 to 2,000,000,000. That fits in an int, whose
        // maximum is 2,147,483,647, so Convert.ToInt32 in GenerateMap and GenerateMapNow can hold
        // any accepted value. The text starts empty and is set from saved settings in
        // SubclassPreShow.
        this.AddControlToCurrentTab( this.MapSeedTextbox = this.AddTextbox( 150, 26, "" ) );
        this.MapSeedTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.MapSeedTextbox.MinimumValueDelegate = delegate( ZenmevelTextbox a ) {
            return 0;
        };
        this.MapSeedTextbox.MaximumValueDelegate = delegate( ZenmevelTextbox a ) {
            return 2000000000;
        };
        this.MapSeedTextbox.SetMouseoverDelegate( delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TMapSeed" ) + "\n" + Language.Current.GetValue( "DMapSeed" ), TooltipLinePriorityType.Normal );
        } );
        this.EndRow();

        // Regenerates with the current controls. Passing None reads no controls into options, but
        // the deferred path still clears player readiness, broadcasts and rebuilds the map.
        this.AddControlToCurrentTab( this.GenerateMapButton = this.AddButton( 272, 26, Language.Current.GetValue( "GenerateMap" ), delegate(){
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.None );
        } ) );
        // Closes the first column of the map tab, so the next button stands to its right.
        this.EndLayoutColumnAndStartAnother();
        
        // Writes a random seed from Configuration.NonSimRandom into the textbox before scheduling,
        // so the deferred rebuild reads the new text.
        this.AddControlToCurrentTab( this.GenerateNewMapSeedButton = this.AddButton( 100, 112, Language.Current.GetValue( "NewSeed" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.MapSeedTextbox.SetText( Configuration.NonSimRandom.Next( 1, 2000000000 ).ToString() );
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.Basics );
        } ) );
        
        // One button both starts and stops untangling, depending on
        // MapUntangling.IsUntanglingRunningNow at click time; SubclassPreRender swaps its caption
        // each frame to match.
        this.AddControlToCurrentTab( this.UntangleMapButton = this.AddButton( 100, 26, Language.Current.GetValue( "Untangle" ), delegate (){
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            if (MapUntangling.IsUntanglingRunningNow) {
                MapUntangling.StopUntanglingMap();
            }
            else {
                MapUntangling.StartUntanglingMap(-1);
            }
        }) );
        this.UntangleMapButton.SetMouseoverDelegate(delegate(){
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "UntangleTooltip" ), TooltipLinePriorityType.Normal );
        } );
        this.EndLayoutColumnAndStartAnother();

        this.AddControlToCurrentTab( this.AddLabel( 250, 20, Language.Current.GetValue( "Expansions" ) ) );
        // Toggle set with one button per usable expansion; InitializeExpansionsList supplies the
        // items. Each label uses a key built from the enum's int value, so an expansion whose
        // value is 3 looks up "Expansion3NamePart". A click takes the EnabledExpansions path,
        // which rebuilds every list filtered by expansion.
        this.AddControlToCurrentTab( this.EnabledExpansionsToggleSet = this.AddButtonToggleSet<Expansion>( 250, 156, ZenmevelSize.Create( 250, 26 ), null, delegate( Expansion Item, bool IsDoubleClick ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.EnabledExpansions );
        }, delegate( Expansion Item ) {
            return ZenmevelGUIContent.GetNextFree( Language.Current.GetValue( "Expansion" + (int) Item + "NamePart" ) ) ;
        } ) );
        this.EnabledExpansionsToggleSet.SetItemMouseoverDelegate( delegate( Expansion a ) {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TExpansions" ) + "\n" + Language.Current.GetValue( "DExpansions" ), TooltipLinePriorityType.Normal );
        } );

        StartAddingControlsToTab( LobbyOptionsWindowTab.Ships );
        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "AvailableShips" ) ) );
        // Items are set in SubclassPreShow: the trial list when trial mode is in effect, the full
        // list otherwise.
        this.AddControlToCurrentTab( this.ShipDifficultySelect = this.AddSingleSelect<ShipDifficultyData>( 150, 26, null, delegate( ShipDifficultyData NewSelection, ShipDifficultyData OldSelection ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.Basics );
        }, delegate( ShipDifficultyData Item, bool IsForExpandedList ) {
            return Item.Text;
        } ) );
        this.ShipDifficultySelect.SetItemMouseoverDelegate(
            delegate( ShipDifficultyData Item ) {
                // For Simple and Normal, the tooltip gets one " - Name" line for each ship type in
                // the matching list that IsTriangleOrBonusShipTypeDisabled does not skip; every
                // other difficulty adds nothing. Unlike the other dropdown tooltips, this one is
                // not gated on which dropdown is expanded.
                string excludedShipsListing;
                switch (Item.Type) {
                    case ShipDifficulty.Simple:
                        System.Text.StringBuilder simpleSB = new System.Text.StringBuilder();
                        foreach ( ShipType st in DatabaseContent.SimpleShipTypeList ) {
                            if ( DatabaseContent.IsTriangleOrBonusShipTypeDisabled(st, true, true ) )
                                continue;
                            simpleSB.AppendLine( " - " + ShipTypeData.Dictionary[(int)st].Name);
                        }
                        excludedShipsListing = "\n\n" + simpleSB.ToString();
                        break;
                    case ShipDifficulty.Normal:
                        System.Text.StringBuilder normalSB = new System.Text.StringBuilder();
                        foreach ( ShipType st in DatabaseContent.ComplexShipTypeList ) {
                            if (DatabaseContent.IsTriangleOrBonusShipTypeDisabled(st, true, true))
                                continue;
                            normalSB.AppendLine(" - " + ShipTypeData.Dictionary[(int)st].Name);
                        }
                        excludedShipsListing = "\n\n" + normalSB.ToString();
                        break;
                    default:
                        excludedShipsListing = "";
                        break;
                }
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TAvailShips" ) + "\n" + Language.Current.GetValue("DAvailShips") + "\n\n" + Item.Text + "\n" + Item.Description + excludedShipsListing, TooltipLinePriorityType.DropdownItem );
            } );
        this.EndRow();

        // Fixed items from OptionalShipCategoryData.List. A click reads the twelve category flags
        // into options and then rebuilds the dependent lists, because ReadControlsIntoOptions
        // treats OptionalShipCategories as a list-changing type.
        this.AddControlToCurrentTab( this.OptionalShipCategoryToggleSet = this.AddButtonToggleSet<OptionalShipCategoryData>( 360, 104, ZenmevelSize.Create( 120, 26 ), OptionalShipCategoryData.List, delegate( OptionalShipCategoryData Item, bool IsDoubleClick ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.OptionalShipCategories );
        }, delegate( OptionalShipCategoryData Item ) {
            return ZenmevelGUIContent.GetNextFree( Item.Text );
        } ) );
        this.OptionalShipCategoryToggleSet.SetItemMouseoverDelegate( delegate( OptionalShipCategoryData Item ) {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TEnableShips" ) + "\n" + Language.Current.GetValue( "DEnableShips" ) + "\n" + Item.Text + "\n" + Item.Description, TooltipLinePriorityType.Normal );
        } );

        // Controls on this tab apply at once through GenericSomethingGameImpactingChangedMethod
        // and do not rebuild the map. The one exception is the wormhole-links toggle, which takes
        // the deferred map path.
        StartAddingControlsToTab( LobbyOptionsWindowTab.GameOptions );
        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 200, 20, Language.Current.GetValue( "CombatStyle" ) ) );
        this.AddControlToCurrentTab( this.CombatStyleSelect = this.AddSingleSelect<CombatStyleData>( 150, 26, CombatStyleData.List, delegate( CombatStyleData NewSelection, CombatStyleData OldSelection ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.Basics );
        }, delegate( CombatStyleData Item, bool IsForExpandedList ) {
            return Item.Text;
        } ) );
        this.CombatStyleSelect.SetItemMouseoverDelegate(
            delegate( CombatStyleData Item ) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.CombatStyleSelect ) ) {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TLobbyCombatStyle" ) + "\n" + Language.Current.GetValue("DLobbyCombatStyle") + "\n\n" + Item.Text + "\n" + Item.Description, TooltipLinePriorityType.DropdownItem );
                }
            } );
        this.EndRow();

        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 200, 20, Language.Current.GetValue( "UnitCapScale" ) ) );
        this.AddControlToCurrentTab( this.UnitCapScaleSelect = this.AddSingleSelect<UnitCapScaleData>( 150, 26, UnitCapScaleData.List, delegate( UnitCapScaleData NewSelection, UnitCapScaleData OldSelection ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.Basics );
        }, delegate( UnitCapScaleData Item, bool IsForExpandedList ) {
            return Item.Text;
        } ) );
        this.UnitCapScaleSelect.SetItemMouseoverDelegate(
            delegate( UnitCapScaleData Item ) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.UnitCapScaleSelect ) )
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.Description, TooltipLinePriorityType.DropdownItem );
            } );
        this.EndRow();
        
        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 200, 20, Language.Current.GetValue( "PerformanceMode" ) ) );
        this.AddControlToCurrentTab( this.PerformanceModeSelect = this.AddSingleSelect<PerformanceModeData>( 150, 26, PerformanceModeData.List, delegate( PerformanceModeData NewSelection, PerformanceModeData OldSelection ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.Basics );
        }, delegate( PerformanceModeData Item, bool IsForExpandedList ) {
            return Item.Text;
        } ) );
        this.PerformanceModeSelect.SetItemMouseoverDelegate(
            delegate( PerformanceModeData Item ) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.PerformanceModeSelect ) )
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.Description, TooltipLinePriorityType.DropdownItem );
            } );
        this.EndRow();

        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 200, 20, Language.Current.GetValue( "Visibility" ) ) );
        this.AddControlToCurrentTab( this.FogOfWarTypeSelect = this.AddSingleSelect<FogOfWarTypeData>( 150, 26, FogOfWarTypeData.List, delegate( FogOfWarTypeData NewSelection, FogOfWarTypeData OldSelection ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.Basics );
        }, delegate( FogOfWarTypeData Item, bool IsForExpandedList ) {
            return Item.Text;
        } ) );
        this.FogOfWarTypeSelect.SetItemMouseoverDelegate(
            delegate( FogOfWarTypeData Item ) {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown == null ||
                       ZenmevelGUIManager.Instance.ExpandedDropdown == this.FogOfWarTypeSelect ) ) {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TVisibility" ) + "\n" + Language.Current.GetValue("DVisibility") + "\n\n" + Item.Text + "\n" + Item.Description, TooltipLinePriorityType.DropdownItem );
                }
            } );
        this.EndRow();

        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 200, 20, "" ) );
        // Takes effect at once on the host: Basics is re-read, readiness is cleared and options
        // are broadcast, with no map rebuild.
        this.AddControlToCurrentTab( this.EnableCheatsToggle = this.AddToggle( 220, 20, Language.Current.GetValue( "EnableCheats" ), delegate ( bool NewValue ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.Basics );
            return true;
        } ) );
        this.EnableCheatsToggle.SetMouseoverDelegate( delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TEnableCheats" ) + "\n" + Language.Current.GetValue( "NEnableCheats" ), TooltipLinePriorityType.Normal );
        } );
        this.EndRow();
        
        this.BeginRow();
        this.AddControlToCurrentTab( this.AddLabel( 200, 20, "" ) );
        // Unlike the other toggles on this tab, this one goes through the deferred map path, so
        // flipping it rebuilds the map.
        this.AddControlToCurrentTab( this.ShowUnexploredPlanetsToggle = this.AddToggle( 220, 20, Language.Current.GetValue( "ShowsNonScoutedWormholeLinks" ), delegate ( bool NewValue ) {
            this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.Basics );
            return true;
        } ) );
        this.ShowUnexploredPlanetsToggle.SetMouseoverDelegate( delegate (){
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TShowsNonScoutedWormholeLinks" ) + "\n" + Language.Current.GetValue( "NShowsNonScoutedWormholeLinks" ), TooltipLinePriorityType.Normal );
        } );
        this.EndRow();
        
        StartAddingControlsToTab( LobbyOptionsWindowTab.AIOptions );

        this.AddControlToCurrentTab( this.AddLabel( 220, 20, Language.Current.GetValue( "IncludedMinorFactions" ) ) );
        // Spinner set whose click delegate returns each faction's new intensity. A left click from
        // 0 jumps to DefaultIntensity, then climbs by one up to MaximumIntensity, then wraps to 0;
        // with default 1 and maximum 3 that is 0, 1, 2, 3, 0. A right click from 0 or below jumps
        // to the maximum and then steps down: 0, 3, 2, 1, 0. Any other click type returns the
        // value unchanged.
        this.AddControlToCurrentTab( this.MinorFactionToggleSet = this.AddButtonSpinnerSet<AIMinorFactionData>( 220, 130, ZenmevelSize.Create( 220, 26 ), null, delegate ( AIMinorFactionData Item, int ValueBeforeClick, ClickType MouseClickType ) {
            int newValue = ValueBeforeClick;
            switch ( MouseClickType ) {
                case ClickType.Left:
                    if ( ValueBeforeClick == 0 )
                        newValue = Item.DefaultIntensity;
                    else if ( ValueBeforeClick < Item.MaximumIntensity )
                        newValue = ValueBeforeClick + 1;
                    else
                        newValue = 0;
                    break;
                case ClickType.Right:
                    if ( ValueBeforeClick <= 0 )
                        newValue = Item.MaximumIntensity;
                    else
                        newValue = ValueBeforeClick - 1;
                    break;
            }
            return newValue;
        }, delegate ( AIMinorFactionData Item, int CurrentValue ) {
            // When the minor factions are hidden by a preset, each button shows only the inline
            // hidden text. Otherwise a multi-level faction that is switched on shows its level,
            // for example "Name 2/3"; single-level factions and switched-off ones show just the
            // name.
            if ( this.Accessibility_MinorFactions == LobbySettingAccessibility.LockAndDoNotShow )
                return ZenmevelGUIContent.GetNextFree( Language.Current.GetValue( "HiddenByPreset_Inline" ) );
            string itemName = Item.Name;
            if ( Item.MaximumIntensity > 1 && CurrentValue > 0 )
                itemName = itemName + " " + CurrentValue + "/" + Item.MaximumIntensity;
            return ZenmevelGUIContent.GetNextFree( itemName );
        } ) );
        // Factions flagged ImpactsMapGen take the deferred path, which also rebuilds the map; all
        // other factions, and a null item, apply at once without a rebuild.
        this.MinorFactionToggleSet.SetOnChangeDelegate( delegate ( AIMinorFactionData Item, int NewValue ) {
            if ( Item != null && Item.ImpactsMapGen )
                this.HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType.MinorFactions );
            else
                this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.MinorFactions );
        } );
        // When shown but locked, the tooltip starts with the locked notice and a blank line. When
        // hidden, it holds only the hidden notice, so no faction details appear. In every other
        // state it shows the plain details.
        this.MinorFactionToggleSet.SetItemMouseoverDelegate( delegate ( AIMinorFactionData Item ) {
            string mainText = "";
            switch ( this.Accessibility_MinorFactions ) {
                case LobbySettingAccessibility.ShowButLock:
                    mainText = Language.Current.GetValue( "LockedByPreset_Tooltip" ) + "\n\n";
                    break;
                case LobbySettingAccessibility.LockAndDoNotShow:
                    mainText = Language.Current.GetValue( "HiddenByPreset_Tooltip" );
                    break;
            }
            if ( this.Accessibility_MinorFactions != LobbySettingAccessibility.LockAndDoNotShow ) {
                mainText = mainText +
                           Language.Current.GetValue( "TMinorFaction" ) +
                           "\n" +
                           Language.Current.GetValue( "DMinorFaction" ) +
                           "\n\n" +
                           Item.Name + "\n" + Item.Description;
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( mainText, TooltipLinePriorityType.Normal );
        } );
        // The empty 20-wide label is a column spacer; it is not registered with any tab, so tab
        // switches never change its visibility.
        this.EndLayoutColumnAndStartAnother();
        this.AddLabel( 20, 20, "" );
        this.EndLayoutColumnAndStartAnother();

        this.AddControlToCurrentTab( this.AddLabel( 180, 20, Language.Current.GetValue( "AIModifier" ) ) );
        // Modifiers are plain on/off toggles rather than intensities. A click applies at once
        // through the AIMods group with no map rebuild.
        this.AddControlToCurrentTab( this.AIModifierToggleSet = this.AddButtonToggleSet<AIModifierData>( 180, 130, ZenmevelSize.Create( 180, 26 ), null, delegate( AIModifierData Item, bool IsDoubleClick ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.AIMods );
        }, delegate( AIModifierData Item ) {
            // Follows the same hidden-by-preset label rule as the minor factions, driven by
            // Accessibility_AIModifiers.
            if ( this.Accessibility_AIModifiers == LobbySettingAccessibility.LockAndDoNotShow )
                return ZenmevelGUIContent.GetNextFree( Language.Current.GetValue( "HiddenByPreset_Inline" ) );
            return ZenmevelGUIContent.GetNextFree( Item.Name );
        } ) );
        this.AIModifierToggleSet.SetItemMouseoverDelegate( delegate( AIModifierData Item ) {
            string mainText = "";
            switch ( this.Accessibility_AIModifiers ) {
                case LobbySettingAccessibility.ShowButLock:
                    mainText = Language.Current.GetValue( "LockedByPreset_Tooltip" ) + "\n\n";
                    break;
                case LobbySettingAccessibility.LockAndDoNotShow:
                    mainText = Language.Current.GetValue( "HiddenByPreset_Tooltip" );
                    break;
            }
            if ( this.Accessibility_AIModifiers != LobbySettingAccessibility.LockAndDoNotShow ) {
                mainText = mainText +
                           Language.Current.GetValue( "TAIMod" ) +
                           "\n" +
                           Language.Current.GetValue( "DAIMod" ) +
                           "\n\n" +
                           Item.Name + "\n" + Item.Description;
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( mainText, TooltipLinePriorityType.Normal );
        } );
        this.EndLayoutColumnAndStartAnother();
        this.AddLabel( 20, 20, "" );
        this.EndLayoutColumnAndStartAnother();

        // One sentence split across a leading label, the amount dropdown, a middle label, the
        // interval dropdown and a trailing label. Both dropdowns write the same AutoAIProgress
        // group and share one lock setting.
        this.AddControlToCurrentTab( this.AddLabel( 120, 20, Language.Current.GetValue( "AutoAIProgress1" ) ) );
        this.BeginRow();
        // Items come from Configuration.ValidAutoAIProgressAmounts. While hidden by a preset,
        // every entry displays the inline hidden text in place of its number.
        this.AddControlToCurrentTab( this.AutoAIProgressAmountSelect = this.AddSingleSelect<int>( 100, 26, Configuration.ValidAutoAIProgressAmounts, delegate( int NewSelection, int OldSelection ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.AutoAIProgress );
        }, delegate( int Item, bool IsForExpandedList ) {
            if ( this.Accessibility_AutoAIP == LobbySettingAccessibility.LockAndDoNotShow )
                return Language.Current.GetValue( "HiddenByPreset_Inline" );
            return Item.ToString();
        } ) );
        this.AddControlToCurrentTab( this.AddLabel( 50, 20, Language.Current.GetValue( "AutoAIProgress2" ) ) );
        this.AutoAIProgressAmountSelect.SetMouseoverDelegate( delegate() {
            string mainText = "";
            switch ( this.Accessibility_AutoAIP ) {
                case LobbySettingAccessibility.ShowButLock:
                    mainText = Language.Current.GetValue( "LockedByPreset_Tooltip" ) + "\n\n";
                    break;
                case LobbySettingAccessibility.LockAndDoNotShow:
                    mainText = Language.Current.GetValue( "HiddenByPreset_Tooltip" );
                    break;
            }
            if ( this.Accessibility_AutoAIP != LobbySettingAccessibility.LockAndDoNotShow ) {
                mainText = mainText + 
                      Language.Current.GetValue( "TAutoAIProgAmnt" ) + 
                      "\n" + 
                      Language.Current.GetValue( "DAutoAIProgAmnt" );
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( mainText, TooltipLinePriorityType.Normal );
        } );
        this.EndRow();
        this.BeginRow();
        // Items come from Configuration.ValidAutoAIProgressIntervals; ReadControlsIntoOptions
        // stores the selection as options.AutoAIProgressMinutes.
        this.AddControlToCurrentTab( this.AutoAIProgressIntervalSelect = this.AddSingleSelect<int>( 100, 26, Configuration.ValidAutoAIProgressIntervals, delegate( int NewSelection, int OldSelection ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.AutoAIProgress );
        }, delegate( int Item, bool IsForExpandedList ) {
            if ( this.Accessibility_AutoAIP == LobbySettingAccessibility.LockAndDoNotShow )
                return Language.Current.GetValue( "HiddenByPreset_Inline" );
            return Item.ToString();
        } ) );
        this.AddControlToCurrentTab( this.AddLabel( 50, 20, Language.Current.GetValue( "AutoAIProgress3" ) ) );
        this.AutoAIProgressIntervalSelect.SetMouseoverDelegate( delegate() {
            string mainText = "";
            switch ( this.Accessibility_AutoAIP ) {
                case LobbySettingAccessibility.ShowButLock:
                    mainText = Language.Current.GetValue( "LockedByPreset_Tooltip" ) + "\n\n";
                    break;
                case LobbySettingAccessibility.LockAndDoNotShow:
                    mainText = Language.Current.GetValue( "HiddenByPreset_Tooltip" );
                    break;
            }
            if ( this.Accessibility_AutoAIP != LobbySettingAccessibility.LockAndDoNotShow ) {
                mainText = mainText +
                           Language.Current.GetValue( "TAutoAIProgTime" ) +
                           "\n" +
                           Language.Current.GetValue( "DAutoAIProgTime" );
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( mainText, TooltipLinePriorityType.Normal );
        } );

        this.EndRow();

        // Two spinner sets, one per AI player, built from the same item list. They use the same
        // click cycling as the minor factions, but each has its own lock setting and its own
        // options array.
        StartAddingControlsToTab( LobbyOptionsWindowTab.AIPlots );

        this.AddControlToCurrentTab( this.AddLabel( 180, 20, Language.Current.GetValue( "FirstAI" ) ) );
        this.AddControlToCurrentTab( this.FirstAIPlayerPlotsToggleSet = this.AddButtonSpinnerSet<AIPlotData>( 180, 130, ZenmevelSize.Create( 180, 26 ), null, delegate ( AIPlotData Item, int ValueBeforeClick, ClickType MouseClickType ) {
            int newValue = ValueBeforeClick;
            switch ( MouseClickType ) {
                case ClickType.Left:
                    if ( ValueBeforeClick == 0 )
                        newValue = Item.DefaultIntensity;
                    else if ( ValueBeforeClick < Item.MaximumIntensity )
                        newValue = ValueBeforeClick + 1;
                    else
                        newValue = 0;
                    break;
                case ClickType.Right:
                    if ( ValueBeforeClick <= 0 )
                        newValue = Item.MaximumIntensity;
                    else
                        newValue = ValueBeforeClick - 1;
                    break;
            }
            return newValue;
        }, delegate( AIPlotData Item, int CurrentValue ) {
            if ( this.Accessibility_FirstPlayerAIPlots == LobbySettingAccessibility.LockAndDoNotShow )
                return ZenmevelGUIContent.GetNextFree( Language.Current.GetValue( "HiddenByPreset_Inline" ) );
            string itemName = Item.Name;
            if ( Item.MaximumIntensity > 1 && CurrentValue > 0 )
                itemName = itemName + " " + CurrentValue + "/" + Item.MaximumIntensity;
            return ZenmevelGUIContent.GetNextFree( itemName );
        } ) );
        // Plot changes always apply at once through the AIPlots group and never rebuild the map.
        // Because AIPlots is a list-changing type, the read also rebuilds the dependent lists.
        this.FirstAIPlayerPlotsToggleSet.SetOnChangeDelegate( delegate(AIPlotData Item, int NewValue) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.AIPlots );
        } );
        this.FirstAIPlayerPlotsToggleSet.SetItemMouseoverDelegate( delegate( AIPlotData Item ) {
            string mainText = "";
            switch ( this.Accessibility_FirstPlayerAIPlots ) {
                case LobbySettingAccessibility.ShowButLock:
                    mainText = Language.Current.GetValue( "LockedByPreset_Tooltip" ) + "\n\n";
                    break;
                case LobbySettingAccessibility.LockAndDoNotShow:
                    mainText = Language.Current.GetValue( "HiddenByPreset_Tooltip" );
                    break;
            }
            if ( this.Accessibility_FirstPlayerAIPlots != LobbySettingAccessibility.LockAndDoNotShow ) {
                mainText = mainText +
                           Language.Current.GetValue( "TAIPlot" ) +
                           "\n" +
                           Language.Current.GetValue( "DAIPlot" ) +
                           "\n\n" +
                           Item.Name + "\n" + Item.Description;
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( mainText, TooltipLinePriorityType.Normal );
        } );
        this.EndLayoutColumnAndStartAnother();
        this.AddLabel( 20, 20, "" );
        this.EndLayoutColumnAndStartAnother();

        this.AddControlToCurrentTab( this.AddLabel( 180, 20, Language.Current.GetValue( "SecondAI" ) ) );
        // Mirrors the first player's set, but reads Accessibility_SecondPlayerAIPlots and writes
        // options.SecondAIPlayerPlots.
        this.AddControlToCurrentTab( this.SecondAIPlayerPlotsToggleSet = this.AddButtonSpinnerSet<AIPlotData>( 180, 130, ZenmevelSize.Create( 180, 26 ), null, delegate( AIPlotData Item, int ValueBeforeClick, ClickType MouseClickType ) {
            int newValue = ValueBeforeClick;
            switch ( MouseClickType ) {
                case ClickType.Left:
                    if ( ValueBeforeClick == 0 )
                        newValue = Item.DefaultIntensity;
                    else if ( ValueBeforeClick < Item.MaximumIntensity )
                        newValue = ValueBeforeClick + 1;
                    else
                        newValue = 0;
                    break;
                case ClickType.Right:
                    if ( ValueBeforeClick <= 0 )
                        newValue = Item.MaximumIntensity;
                    else
                        newValue = ValueBeforeClick - 1;
                    break;
            }
            return newValue;
        }, delegate( AIPlotData Item, int CurrentValue ) {
            if ( this.Accessibility_SecondPlayerAIPlots == LobbySettingAccessibility.LockAndDoNotShow )
                return ZenmevelGUIContent.GetNextFree( Language.Current.GetValue( "HiddenByPreset_Inline" ) );
            string itemName = Item.Name;
            if ( Item.MaximumIntensity > 1 && CurrentValue > 0 )
                itemName = itemName + " " + CurrentValue + "/" + Item.MaximumIntensity;
            return ZenmevelGUIContent.GetNextFree( itemName );
        } ) );
        this.SecondAIPlayerPlotsToggleSet.SetOnChangeDelegate( delegate ( AIPlotData Item, int NewValue ) {
            this.GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType.AIPlots );
        } );
        this.SecondAIPlayerPlotsToggleSet.SetItemMouseoverDelegate( delegate( AIPlotData Item ) {
            string mainText = "";
            switch ( this.Accessibility_SecondPlayerAIPlots ) {
                case LobbySettingAccessibility.ShowButLock:
                    mainText = Language.Current.GetValue( "LockedByPreset_Tooltip" ) + "\n\n";
                    break;
                case LobbySettingAccessibility.LockAndDoNotShow:
                    mainText = Language.Current.GetValue( "HiddenByPreset_Tooltip" );
                    break;
            }
            if ( this.Accessibility_SecondPlayerAIPlots != LobbySettingAccessibility.LockAndDoNotShow ) {
                mainText = mainText +
                           Language.Current.GetValue( "TAIPlot" ) +
                           "\n" +
                           Language.Current.GetValue( "DAIPlot" ) +
                           "\n\n" +
                           Item.Name + "\n" + Item.Description;
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( mainText, TooltipLinePriorityType.Normal );
        } );

        // Closes the area that every StartAddingControlsToTab call above added an alternate to.
        this.EndUnionedArea();

        this.SetFromControls();
    }

    /// <summary>
    /// Rebuilds the script dropdown. The list starts with a null "none" entry, followed by each
    /// .xml file found directly in the local application data LobbySetupScripts folder, loaded by
    /// its file name. A script is listed only if it loads and every expansion it requires, other
    /// than Expansion.None, is in tempExpansions, so this must run after tempExpansions is filled.
    /// </summary>
    private void InitializeLobbySetupScriptList() {
        // Runs before any script below is parsed.
        TextScenarioOperationTypeData.Initialize();

        List<TextScenario> filenames = new List<TextScenario>();
        filenames.Add( null );
        string[] files = System.IO.Directory.GetFiles( Configuration.GetLocalApplicationDataFolder() + "Logic/LobbySetupScripts/", "*.xml", System.IO.SearchOption.TopDirectoryOnly );
        for ( int i = 0; i < files.Length; i++ ) {
            string filename = System.IO.Path.GetFileNameWithoutExtension( files[ i ] );
            bool skip = false;
            try {
                TextScenario troop = TextScenario.CreateBrandNewFromTemplateFilename(Configuration.CurrentDirectory + "Logic/LobbySetupScripts/" + filename + ".xml");
                if ( troop != null ) {
                    // Example: a script that requires None and one expansion absent from
                    // tempExpansions skips the None entry, then sets skip at the absent one and
                    // stops checking.
                    for ( int j = 0; j < troop.RequiredExpansions.Count; j++ ) {
                        Expansion expansion = troop.RequiredExpansions[ j ];
                        if ( expansion == Expansion.None )
                            continue;
                        if ( tempExpansions.Contains( expansion ) ) {
                            continue;
                        } else {
                            skip = true;
                            break;
                        }
                    }
                }
                // A script that failed to load was reported and is not listed.
                if ( skip || troop == null )
                    continue;
                filenames.Add( troop );
            } catch ( Exception deleteEx ) {
                ZenmevelDebugging.ZenmevelDebugLog( deleteEx );
            }
        }
        // (Left != null).CompareTo(Right != null) sorts null before any script, because false
        // compares below true, and treats two nulls as equal; scripts are ordered by SortOrder.
        // List.Sort is not stable, so scripts with equal SortOrder may come out in any order.
        filenames.Sort( delegate( TextScenario Left, TextScenario Right ) {
            if ( Left == null || Right == null )
                return ( Left != null ).CompareTo( Right != null );
            return Left.SortOrder.CompareTo( Right.SortOrder );
        } );
        // The previous pick is remembered by Name rather than by reference, because every rebuild
        // creates new TextScenario objects.
        string oldSelectionName = this.LobbySetupScriptSelect.GetSelectedItem() == null ? null : this.LobbySetupScriptSelect.GetSelectedItem().Name;
        this.LobbySetupScriptSelect.SetItems( filenames );
        // Reselects the null entry if nothing was picked before, otherwise the first script with
        // the same name. If neither is found, the fallback below selects the first item, which
        // after sorting is the null entry.
        for ( int i = 0; i < this.LobbySetupScriptSelect.GetItems().Count; i++ ) {
            TextScenario item = this.LobbySetupScriptSelect.GetItems()[ i ];
            if ( item == null ) {
                if ( oldSelectionName == null ) {
                    this.LobbySetupScriptSelect.SetSelectedItemByIndex( i );
                    break;
                }
            } else if ( item.Name == oldSelectionName ) {
                this.LobbySetupScriptSelect.SetSelectedItemByIndex( i );
                break;
            }
        }
        this.LobbySetupScriptSelect.SetSelectionToFirstItemIfCurrentlyNull();
    }


    /// <summary>
    /// Clears every preset lock: the three per-player settings on each AI control set, and this
    /// window's five. Each setter re-enables its controls and restores highlighting of selected
    /// items.
    /// </summary>
    public void SetAllAccessibilityToNormal() {
        for ( int i = 0; i < LobbyPlayer.Instance.AIPlayerControlSets.Count; i++ ) {
            LobbyAIPlayerControlSet controlSet = LobbyPlayer.Instance.AIPlayerControlSets[ i ];
            controlSet.Accessibility_AIDifficulty = LobbySettingAccessibility.Normal;
            controlSet.Accessibility_AIHandicap = LobbySettingAccessibility.Normal;
            controlSet.Accessibility_AIType = LobbySettingAccessibility.Normal;
        }
        this.Accessibility_MinorFactions = LobbySettingAccessibility.Normal;
        this.Accessibility_AIModifiers = LobbySettingAccessibility.Normal;
        this.Accessibility_AutoAIP = LobbySettingAccessibility.Normal;
        this.Accessibility_FirstPlayerAIPlots = LobbySettingAccessibility.Normal;
        this.Accessibility_SecondPlayerAIPlots = LobbySettingAccessibility.Normal;
    }

    /// <summary>
    /// The block guarded by NeedToPopulateControlsFromSettings fills every control from saved
    /// GameSettings once. The rest runs on every show: controls are enabled only for the host, tab
    /// buttons for everyone, the Map tab is forced visible, and a new starfield style is picked.
    /// </summary>
    protected override void SubclassPreShow() {
        if ( this.NeedToPopulateControlsFromSettings ) {
            Game.Instance.ClearEntireGame( true, true );
            Instance.SetAllAccessibilityToNormal();
            GameSettings settings = Game.Instance.GameSettings;

            // Cleared before population starts; nothing in this class sets it back to true.
            this.NeedToPopulateControlsFromSettings = false;
            
            // Expansions must be filled first, because the script, map-style and campaign lists
            // that follow, and later the minor faction and plot lists, filter on tempExpansions.
            this.InitializeExpansionsList();
            this.InitializeLobbySetupScriptList();
            this.InitializeMapStyleList();
            this.InitializeCampaignTypeList();
            
            this.NumberOfPlanetsSelect.SetSelectedItem( settings.LastNumberOfPlanets );
            // The dictionary lookups require the saved value to be a valid key. If the saved item
            // is not in the filtered list, the following call falls back to the first item.
            this.MapStyleSelect.SetSelectedItem( MapStyleEntry.Dictionary[ settings.LastMapStyle ] );
            this.MapStyleSelect.SetSelectionToFirstItemIfCurrentlyNull();
            this.CampaignTypeSelect.SetSelectedItem( CampaignTypeData.Dictionary[ settings.LastCampaignType ] );
            this.CampaignTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();

            this.MapSeedTextbox.SetText( settings.LastMapSeed.ToString() );

            if ( Game.Instance.IsTrialModeEffective )
                this.ShipDifficultySelect.SetItems( ShipDifficultyData.TrialList );
            else
                this.ShipDifficultySelect.SetItems( ShipDifficultyData.List );
            this.ShipDifficultySelect.SetSelectedItem( ShipDifficultyData.Dictionary[ settings.LastShipDifficulty ] );
            this.ShipDifficultySelect.SetSelectionToFirstItemIfCurrentlyNull();

            // The twelve saved category flags become selections, one at a time.
            // ReadControlsIntoOptions and PopulateFromGameOptions handle the same twelve, so a new
            // category must be added in all three places.
            this.OptionalShipCategoryToggleSet.ClearSelection();
            if ( settings.LastHasCloaking )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Cloaking ] );
            if ( settings.LastHasHeavyDefense )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.HeavyDefense ] );
            if ( settings.LastHasMines )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Mines ] );
            if ( settings.LastHasParasites )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Parasites ] );
            if ( settings.LastHasStarships )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Starships ] );
            if ( settings.LastHasTeleporting )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Teleporting ] );
            if ( settings.LastHasTractorBeams )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.TractorBeams ] );
            if ( settings.LastHasTurrets )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Turrets ] );
            if ( settings.LastHasCoreShieldGenerators )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.CoreShieldGenerators ] );
            if ( settings.LastHasSwallowers )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Swallowers ] );
            if ( settings.LastHasFastDrones )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.FastDrones ] );
            if ( settings.LastHasDireGuardianLairs )
                this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.DireGuardianLairs ] );

            this.CombatStyleSelect.SetSelectedItem( CombatStyleData.Dictionary[ settings.LastCombatStyle ] );
            this.CombatStyleSelect.SetSelectionToFirstItemIfCurrentlyNull();

            this.UnitCapScaleSelect.SetSelectedItem( UnitCapScaleData.Dictionary[ ( int ) settings.LastUnitCapScaleType ] );
            this.UnitCapScaleSelect.SetSelectionToFirstItemIfCurrentlyNull();

            this.PerformanceModeSelect.SetSelectedItem( PerformanceModeData.Dictionary[ ( int ) settings.LastPerformanceMode ] );
            this.PerformanceModeSelect.SetSelectionToFirstItemIfCurrentlyNull();

            this.FogOfWarTypeSelect.SetSelectedItem( FogOfWarTypeData.Dictionary[ settings.LastFowType ] );
            this.FogOfWarTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();

            this.EnableCheatsToggle.SetIsOn( settings.LastEnableCheats );
            this.ShowUnexploredPlanetsToggle.SetIsOn( settings.LastShowsNonScoutedWormholeLinks );

            // Passing false, false takes the selections from saved settings rather than from live
            // options or the current selection.
            this.InitializeMinorFactionList( false, false );
            this.InitializeAIModifiersList( false, false );
            this.AutoAIProgressAmountSelect.SetSelectedItem( settings.LastAutoAIProgressAmount );
            this.AutoAIProgressAmountSelect.SetSelectionToFirstItemIfCurrentlyNull();
            this.AutoAIProgressIntervalSelect.SetSelectedItem( settings.LastAutoAIProgressMinutes );
            this.AutoAIProgressIntervalSelect.SetSelectionToFirstItemIfCurrentlyNull();
            this.InitializePlotLists( false, false );
        } //NeedToPopulateControlsFromSettings

        // Clients see every control greyed out; only the host may edit.
        foreach ( AbstractZenmevelControl control in this.controls )
            control.IsEnabled = Game.Instance.IsGameHostNonSim;
        // Runs after the host-only loop, so tab buttons end up enabled for everyone and clients
        // can still browse the tabs.
        foreach ( AbstractZenmevelControl control in this.tabButtons )
            control.IsEnabled = true;
        // Forced with IsForPreShow, so the Map tab's highlight and visibility are applied even
        // when Map is already the current tab.
        this.SwitchToTab( LobbyOptionsWindowTab.Map, true );

        // A new background starfield style is drawn from NonSimRandom on every show.
        Game.Instance.BaseStarfieldStyle = Configuration.NonSimRandom.Next( 1, Starfield.MAX_STARFIELD_INDEX + 1 );

        this.HasInitializedSinceLastNonDraw = true;
    }

    /// <summary>
    /// Lists every usable expansion and selects all of them, so each population from settings
    /// starts with every available expansion enabled.
    /// </summary>
    private void InitializeExpansionsList() {
        InitializeTempExpansionsListFromAvailableList();
        this.EnabledExpansionsToggleSet.SetItems( tempExpansions );
        this.EnabledExpansionsToggleSet.AddSelectedItems( tempExpansions );
    }
    /// <summary>
    /// Starts at ZenithRemnant, so Expansion.None and any value before it are never listed. Only
    /// TrialOnly and Available expansions are kept; any other status is skipped.
    /// </summary>
    private static void InitializeTempExpansionsListFromAvailableList() {
        tempExpansions.Clear();
        for ( Expansion i = Expansion.ZenithRemnant; i < Expansion.Length; i++ ) {
            switch ( Game.GetExpansionStatus( i ) ) {
                case ExpansionsStatus.TrialOnly:
                case ExpansionsStatus.Available:
                    tempExpansions.Add( i );
                    break;
            }
        }
    }

    /// <summary>
    /// Same scan, then drops the expansions that options mark as disabled. The i-- makes the loop
    /// re-check the element that shifts into the removed slot. Example: with [A, B, C] and A
    /// disabled, removing index 0 gives [B, C]; i goes to -1 and then 0, so B is checked next.
    /// </summary>
    private void InitializeTempExpansionsListFromEnabledList() {
        tempExpansions.Clear();
        for ( Expansion i = Expansion.ZenithRemnant; i < Expansion.Length; i++ ) {
            switch ( Game.GetExpansionStatus( i ) ) {
                case ExpansionsStatus.TrialOnly:
                case ExpansionsStatus.Available:
                    tempExpansions.Add( i );
                    break;
            }
        }
        for ( int i = 0; i < tempExpansions.Count; i++ ) {
            if ( !Game.Instance.Options.EnabledExpansions[ (int) tempExpansions[ i ] ] ) {
                tempExpansions.RemoveAt( i );
                i--;
            }
        }
    }

    /// <summary>
    /// Keeps styles that need no expansion or whose expansion is in tempExpansions. The previous
    /// pick is restored if it survived the filter; otherwise the first style is selected.
    /// </summary>
    private void InitializeMapStyleList() {
        tempMapStyleEntries.Clear();
        foreach ( MapStyleEntry entry in MapStyleEntry.List ) {
            if ( entry.AssociatedExpansion == Expansion.None || tempExpansions.Contains( entry.AssociatedExpansion ) )
                tempMapStyleEntries.Add( entry );
        }
        MapStyleEntry oldValue = this.MapStyleSelect.GetSelectedItem();
        this.MapStyleSelect.SetItems( tempMapStyleEntries );
        this.MapStyleSelect.SetSelectedItem( oldValue );
        this.MapStyleSelect.SetSelectionToFirstItemIfCurrentlyNull();
    }

    /// <summary>
    /// Same filter-and-restore pattern as map styles, applied to campaign types.
    /// </summary>
    private void InitializeCampaignTypeList() {
        tempCampaignTypeDatas.Clear();
        foreach ( CampaignTypeData entry in CampaignTypeData.List ) {
            if( entry.AssociatedExpansion == Expansion.None || tempExpansions.Contains( entry.AssociatedExpansion ) )
                tempCampaignTypeDatas.Add( entry );
        }
        CampaignTypeData oldValue = this.CampaignTypeSelect.GetSelectedItem();
        this.CampaignTypeSelect.SetItems( tempCampaignTypeDatas );
        this.CampaignTypeSelect.SetSelectedItem( oldValue );
        this.CampaignTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
    }

    /// <summary>
    /// Rebuilds the faction items and restores picks from one of three sources, in priority order:
    /// the current selection, then live options, then saved settings. Current intensities are
    /// captured only for factions that pass the new filter, so picks belonging to a removed
    /// expansion are dropped.
    /// </summary>
    private void InitializeMinorFactionList( bool SetSelectionFromOptionsInsteadOfSettings, bool UseCurrentSelectionWherePossible ) {
        GameSettings settings = Game.Instance.GameSettings;
        CurrentOptions options = Game.Instance.Options;
        tempMinorFactions.Clear();
        tempPreviousMinorFactions.Clear();
        foreach ( AIMinorFactionData entry in AIMinorFactionData.List ) {
            if ( entry.AssociatedExpansion == Expansion.None || tempExpansions.Contains( entry.AssociatedExpansion ) ) {
                tempMinorFactions.Add( entry );
                if ( this.MinorFactionToggleSet.GetCurrentValueOf( entry ) > 0 )
                    tempPreviousMinorFactions.Add( Pair<AIMinorFaction, int>.Create( entry.Type, this.MinorFactionToggleSet.GetCurrentValueOf( entry ) ) );
            }
        }
        this.MinorFactionToggleSet.SetItems( tempMinorFactions );
        this.MinorFactionToggleSet.ClearSelection();
        if ( UseCurrentSelectionWherePossible ) {
            for ( int i = 0; i < tempPreviousMinorFactions.Count; i++ ) {
                // Dictionary keys are the faction enum's int values, so the saved type maps back
                // to its data entry.
                this.MinorFactionToggleSet.AddSelectedItem( AIMinorFactionData.Dictionary[ (int) tempPreviousMinorFactions[ i ].LeftItem ], tempPreviousMinorFactions[ i ].RightItem );
            }
        } else if ( SetSelectionFromOptionsInsteadOfSettings ) {
            // Array index i is the faction's key, and any value of 1 or more is added with that
            // value as its intensity.
            for ( int i = 0; i < options.AIMinorFactions.Length; i++ ) {
                if( options.AIMinorFactions[i] >= 1 )
                    this.MinorFactionToggleSet.AddSelectedItem( AIMinorFactionData.Dictionary[ i ], options.AIMinorFactions[ i ] );
            }
        } else {
            for ( int i = 0; i < settings.LastAIMinorFactions.Length; i++ ) {
                if ( settings.LastAIMinorFactions[ i ] >= 1 )
                    this.MinorFactionToggleSet.AddSelectedItem( AIMinorFactionData.Dictionary[ i ], settings.LastAIMinorFactions[ i ] );
            }
        }
    }
    /// <summary>
    /// Unlike the other lists, this one is filtered by GetShouldBeShown rather than by expansion,
    /// and the picks are booleans. The options and settings paths also check GetShouldBeShown, so a
    /// modifier that is not shown is never selected.
    /// </summary>
    private void InitializeAIModifiersList( bool SetSelectionFromOptionsInsteadOfSettings, bool UseCurrentSelectionWherePossible ) {
        GameSettings settings = Game.Instance.GameSettings;
        CurrentOptions options = Game.Instance.Options;
        List<AIModifierData> entries = new List<AIModifierData>();
        List<AIModifierData> oldSelected = new List<AIModifierData>();
        foreach ( AIModifierData entry in AIModifierData.List ) {
            if ( entry.GetShouldBeShown() ) {
                entries.Add( entry );
                if ( this.AIModifierToggleSet.GetHasSelectedItem( entry ) )
                    oldSelected.Add( entry );
            }
        }
        this.AIModifierToggleSet.SetItems( entries );
        this.AIModifierToggleSet.ClearSelection();
        if ( UseCurrentSelectionWherePossible ) {
            for ( int i = 0; i < oldSelected.Count; i++ ) {
                this.AIModifierToggleSet.AddSelectedItem( oldSelected[ i ] );
            }
        } else if ( SetSelectionFromOptionsInsteadOfSettings ) {
            for ( int i = 0; i < options.AIMods.Length; i++ ) {
                if ( options.AIMods[ i ] && AIModifierData.Dictionary[ i ].GetShouldBeShown() )
                    this.AIModifierToggleSet.AddSelectedItem( AIModifierData.Dictionary[ i ] );
            }
        } else {
            for ( int i = 0; i < settings.LastAIMods.Length; i++ ) {
                if ( settings.LastAIMods[ i ] && AIModifierData.Dictionary[ i ].GetShouldBeShown())
                    this.AIModifierToggleSet.AddSelectedItem( AIModifierData.Dictionary[ i ] );
            }
        }
    }
    /// <summary>
    /// Both plot sets receive the same filtered list, but each player's current intensities are
    /// captured and restored separately, using the same three-way priority as the minor factions.
    /// </summary>
    private void InitializePlotLists( bool SetSelectionFromOptionsInsteadOfSettings, bool UseCurrentSelectionWherePossible ) {
        GameSettings settings = Game.Instance.GameSettings;
        CurrentOptions options = Game.Instance.Options;
        tempAIPlots.Clear();
        tempPreviousFirstPlayerAIPlots.Clear();
        tempPreviousSecondPlayerAIPlots.Clear();
        foreach ( AIPlotData entry in AIPlotData.List ) {
            if ( entry.AssociatedExpansion == Expansion.None || tempExpansions.Contains( entry.AssociatedExpansion ) ) {
                tempAIPlots.Add( entry );
                if ( this.FirstAIPlayerPlotsToggleSet.GetCurrentValueOf( entry ) > 0 )
                    tempPreviousFirstPlayerAIPlots.Add( Pair<AIPlot, int>.Create( entry.Type, this.FirstAIPlayerPlotsToggleSet.GetCurrentValueOf( entry ) ) );
                if ( this.SecondAIPlayerPlotsToggleSet.GetCurrentValueOf( entry ) > 0 )
                    tempPreviousSecondPlayerAIPlots.Add( Pair<AIPlot, int>.Create( entry.Type, this.SecondAIPlayerPlotsToggleSet.GetCurrentValueOf( entry ) ) );
            }
        }
        this.FirstAIPlayerPlotsToggleSet.SetItems( tempAIPlots );
        this.FirstAIPlayerPlotsToggleSet.ClearSelection();
        this.SecondAIPlayerPlotsToggleSet.SetItems( tempAIPlots );
        this.SecondAIPlayerPlotsToggleSet.ClearSelection();
        if ( UseCurrentSelectionWherePossible ) {
            for ( int i = 0; i < tempPreviousFirstPlayerAIPlots.Count; i++ ) {
                this.FirstAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ (int) tempPreviousFirstPlayerAIPlots[ i ].LeftItem ], tempPreviousFirstPlayerAIPlots[ i ].RightItem );
            }
            for ( int i = 0; i < tempPreviousSecondPlayerAIPlots.Count; i++ ) {
                this.SecondAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ (int) tempPreviousSecondPlayerAIPlots[ i ].LeftItem ], tempPreviousSecondPlayerAIPlots[ i ].RightItem );
            }
        } else if ( SetSelectionFromOptionsInsteadOfSettings ) {
            for ( int i = 0; i < options.FirstAIPlayerPlots.Length; i++ ) {
                if ( options.FirstAIPlayerPlots[ i ] >= 1 )
                    this.FirstAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ i ], options.FirstAIPlayerPlots[ i ] );
            }
            for ( int i = 0; i < options.SecondAIPlayerPlots.Length; i++ ) {
                if ( options.SecondAIPlayerPlots[ i ] >= 1 )
                    this.SecondAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ i ], options.SecondAIPlayerPlots[ i ] );
            }
        } else {
            for ( int i = 0; i < settings.LastFirstAIPlayerPlots.Length; i++ ) {
                if ( settings.LastFirstAIPlayerPlots[ i ] >= 1 )
                    this.FirstAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ i ], settings.LastFirstAIPlayerPlots[ i ] );
            }
            for ( int i = 0; i < settings.LastSecondAIPlayerPlots.Length; i++ ) {
                if ( settings.LastSecondAIPlayerPlots[ i ] >= 1 )
                    this.SecondAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ i ], settings.LastSecondAIPlayerPlots[ i ] );
            }
        }
    }

    /// <summary>
    /// Pushes the live Game.Instance.Options into the controls. It changes only the selections of
    /// the expansion set, not its items, and it leaves the planet count, seed, map style and
    /// campaign alone. Unlike the other fillers, its tempExpansions loop starts at Expansion.None,
    /// so None is included whenever it is enabled.
    /// </summary>
    public void PopulateFromGameOptions() {
        tempExpansions.Clear();
        for ( Expansion i = Expansion.None; i < Expansion.Length; i++ ) {
            if ( !Game.Instance.Options.EnabledExpansions[ (int) i ] )
                continue;
            tempExpansions.Add( i );
        }
        this.EnabledExpansionsToggleSet.ClearSelection();
        this.EnabledExpansionsToggleSet.AddSelectedItems( tempExpansions );

        // The ship and game-option dropdowns are set without the first-item fallback that
        // SubclassPreShow uses.
        this.ShipDifficultySelect.SetSelectedItem( ShipDifficultyData.Dictionary[ Game.Instance.Options.AvailableShips ] );
        this.OptionalShipCategoryToggleSet.ClearSelection();
        if ( Game.Instance.Options.HasCloaking )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Cloaking ] );
        if ( Game.Instance.Options.HasHeavyDefense )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.HeavyDefense ] );
        if ( Game.Instance.Options.HasMines )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Mines ] );
        if ( Game.Instance.Options.HasParasites )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Parasites ] );
        if ( Game.Instance.Options.HasStarships )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Starships ] );
        if ( Game.Instance.Options.HasTeleporting )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Teleporting ] );
        if ( Game.Instance.Options.HasTractorBeams )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.TractorBeams ] );
        if ( Game.Instance.Options.HasTurrets )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Turrets ] );
        if ( Game.Instance.Options.HasCoreShieldGenerators )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.CoreShieldGenerators ] );
        if ( Game.Instance.Options.HasSwallowers )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.Swallowers ] );
        if ( Game.Instance.Options.HasFastDrones )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.FastDrones ] );
        if ( Game.Instance.Options.HasDireGuardianLairs )
            this.OptionalShipCategoryToggleSet.AddSelectedItem( OptionalShipCategoryData.Dictionary[ (int) OptionalShipCategory.DireGuardianLairs ] );

        this.CombatStyleSelect.SetSelectedItem( CombatStyleData.Dictionary[ Game.Instance.Options.CurrentCombatStyle ] );
        this.UnitCapScaleSelect.SetSelectedItem( Game.Instance.Options.UnitCapScale );
        this.PerformanceModeSelect.SetSelectedItem( Game.Instance.Options.Performance );
        this.FogOfWarTypeSelect.SetSelectedItem( FogOfWarTypeData.Dictionary[ Game.Instance.Options.FowType ] );
        this.EnableCheatsToggle.SetIsOn( Game.Instance.Options.EnableCheats );
        this.ShowUnexploredPlanetsToggle.SetIsOn( Game.Instance.Options.ShowsNonScoutedWormholeLinks );

        // Intensities are copied straight from the options arrays, and entries of 0 are left
        // unselected.
        this.MinorFactionToggleSet.ClearSelection();
        for ( int i = 0; i < Game.Instance.Options.AIMinorFactions.Length; i++ ) {
            if ( Game.Instance.Options.AIMinorFactions[ i ] >= 1 )
                this.MinorFactionToggleSet.AddSelectedItem( AIMinorFactionData.Dictionary[ i ], Game.Instance.Options.AIMinorFactions[ i ] );
        }
        this.AIModifierToggleSet.ClearSelection();
        for ( int i = 0; i < Game.Instance.Options.AIMods.Length; i++ ) {
            if (Game.Instance.Options.AIMods[i] && AIModifierData.Dictionary[i].GetShouldBeShown())
                this.AIModifierToggleSet.AddSelectedItem( AIModifierData.Dictionary[ i ] );
        }
        this.AutoAIProgressAmountSelect.SetSelectedItem( Game.Instance.Options.AutoAIProgressAmount );
        this.AutoAIProgressIntervalSelect.SetSelectedItem( Game.Instance.Options.AutoAIProgressMinutes );
        this.FirstAIPlayerPlotsToggleSet.ClearSelection();
        for ( int i = 0; i < Game.Instance.Options.FirstAIPlayerPlots.Length; i++ ) {
            if ( Game.Instance.Options.FirstAIPlayerPlots[ i ] >= 1 )
                this.FirstAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ i ], Game.Instance.Options.FirstAIPlayerPlots[ i ] );
        }
        this.SecondAIPlayerPlotsToggleSet.SetItems( tempAIPlots );
        this.SecondAIPlayerPlotsToggleSet.ClearSelection();
        for ( int i = 0; i < Game.Instance.Options.SecondAIPlayerPlots.Length; i++ ) {
            if ( Game.Instance.Options.SecondAIPlayerPlots[ i ] >= 1 )
                this.SecondAIPlayerPlotsToggleSet.AddSelectedItem( AIPlotData.Dictionary[ i ], Game.Instance.Options.SecondAIPlayerPlots[ i ] );
        }
        // Each lock becomes LockAndDoNotShow when the matching Hide flag is set, and Normal
        // otherwise, never ShowButLock. ReadControlsIntoOptions with All performs the reverse
        // mapping.
        this.Accessibility_MinorFactions = Game.Instance.Options.HideMinorFactionsOnGalaxyStats ? LobbySettingAccessibility.LockAndDoNotShow : LobbySettingAccessibility.Normal;
        this.Accessibility_AIModifiers = Game.Instance.Options.HideAIModifiersOnGalaxyStats ? LobbySettingAccessibility.LockAndDoNotShow : LobbySettingAccessibility.Normal;
        this.Accessibility_AutoAIP = Game.Instance.Options.HideAutoAIPOnGalaxyStats ? LobbySettingAccessibility.LockAndDoNotShow : LobbySettingAccessibility.Normal;
        this.Accessibility_FirstPlayerAIPlots = Game.Instance.Options.HideFirstAIPlayerPlotsOnGalaxyStats ? LobbySettingAccessibility.LockAndDoNotShow : LobbySettingAccessibility.Normal;
        this.Accessibility_SecondPlayerAIPlots = Game.Instance.Options.HideSecondAIPlayerPlotsOnGalaxyStats ? LobbySettingAccessibility.LockAndDoNotShow : LobbySettingAccessibility.Normal;
    }

    /// <summary>
    /// The setter stores the value and then updates the control. Only Normal leaves the set
    /// enabled; ShowButLock and LockAndDoNotShow both disable it and suppress the highlight on
    /// selected items. The setter dereferences the control, so it needs SubclassInit to have run.
    /// </summary>
    LobbySettingAccessibility accessibility_MinorFactions = LobbySettingAccessibility.Normal;
    public LobbySettingAccessibility Accessibility_MinorFactions {
        get {
            return this.accessibility_MinorFactions;
        }
        set {
            this.accessibility_MinorFactions = value;
            this.MinorFactionToggleSet.IsEnabled = this.accessibility_MinorFactions == LobbySettingAccessibility.Normal;
            this.MinorFactionToggleSet.SuppressHighlightStyleForSelectedItems = this.accessibility_MinorFactions != LobbySettingAccessibility.Normal;
        }
    }
    LobbySettingAccessibility accessibility_AIModifiers = LobbySettingAccessibility.Normal;
    public LobbySettingAccessibility Accessibility_AIModifiers {
        get {
            return this.accessibility_AIModifiers;
        }
        set {
            this.accessibility_AIModifiers = value;
            this.AIModifierToggleSet.IsEnabled = this.accessibility_AIModifiers == LobbySettingAccessibility.Normal;
            this.AIModifierToggleSet.SuppressHighlightStyleForSelectedItems = this.accessibility_AIModifiers != LobbySettingAccessibility.Normal;
        }
    }
    /// <summary>
    /// Covers both auto-progress dropdowns. There is no highlight to suppress here, so only their
    /// enabled state follows the lock.
    /// </summary>
    LobbySettingAccessibility accessibility_AutoAIP = LobbySettingAccessibility.Normal;
    public LobbySettingAccessibility Accessibility_AutoAIP {
        get {
            return this.accessibility_AutoAIP;
        }
        set {
            this.accessibility_AutoAIP = value;
            this.AutoAIProgressAmountSelect.IsEnabled = this.accessibility_AutoAIP == LobbySettingAccessibility.Normal;
            this.AutoAIProgressIntervalSelect.IsEnabled = this.accessibility_AutoAIP == LobbySettingAccessibility.Normal;
        }
    }
    LobbySettingAccessibility accessibility_FirstPlayerAIPlots = LobbySettingAccessibility.Normal;
    public LobbySettingAccessibility Accessibility_FirstPlayerAIPlots {
        get {
            return this.accessibility_FirstPlayerAIPlots;
        }
        set {
            this.accessibility_FirstPlayerAIPlots = value;
            this.FirstAIPlayerPlotsToggleSet.IsEnabled = this.accessibility_FirstPlayerAIPlots == LobbySettingAccessibility.Normal;
            this.FirstAIPlayerPlotsToggleSet.SuppressHighlightStyleForSelectedItems = this.accessibility_FirstPlayerAIPlots != LobbySettingAccessibility.Normal;
        }
    }
    LobbySettingAccessibility accessibility_SecondPlayerAIPlots = LobbySettingAccessibility.Normal;
    public LobbySettingAccessibility Accessibility_SecondPlayerAIPlots {
        get {
            return this.accessibility_SecondPlayerAIPlots;
        }
        set {
            this.accessibility_SecondPlayerAIPlots = value;
            this.SecondAIPlayerPlotsToggleSet.IsEnabled = this.accessibility_SecondPlayerAIPlots == LobbySettingAccessibility.Normal;
            this.SecondAIPlayerPlotsToggleSet.SuppressHighlightStyleForSelectedItems = this.accessibility_SecondPlayerAIPlots != LobbySettingAccessibility.Normal;
        }
    }
    /// <summary>
    /// True at start; SubclassPreShow consumes it. Setting it to true again makes the next show
    /// repopulate from saved settings.
    /// </summary>
    public bool NeedToPopulateControlsFromSettings = true;
    /// <summary>
    /// Set by SubclassPreShow and, for HasDrawnSinceLastNonDraw, by SubclassPreRender.
    /// PerformPreGUILogic clears both when the window leaves the lobby.
    /// </summary>
    public bool HasInitializedSinceLastNonDraw = false;
    public bool HasDrawnSinceLastNonDraw = false;

    #region Controls
    /// <summary>
    /// All remain null until SubclassInit creates them.
    /// </summary>
    public ZenmevelSingleSelectDropdown<TextScenario> LobbySetupScriptSelect = null;
    public ZenmevelSingleSelectDropdown<int> NumberOfPlanetsSelect = null;
    public ZenmevelSingleSelectDropdown<MapStyleEntry> MapStyleSelect = null;
    public ZenmevelSingleSelectDropdown<CampaignTypeData> CampaignTypeSelect = null;
    public ZenmevelTextbox MapSeedTextbox = null;
    public ZenmevelButton GenerateMapButton = null;
    public ZenmevelButton GenerateNewMapSeedButton = null;
    public ZenmevelButton UntangleMapButton = null;
    public ZenmevelButtonToggleSet<Expansion> EnabledExpansionsToggleSet = null;
    public ZenmevelSingleSelectDropdown<ShipDifficultyData> ShipDifficultySelect = null;
    public ZenmevelButtonToggleSet<OptionalShipCategoryData> OptionalShipCategoryToggleSet = null;
    public ZenmevelSingleSelectDropdown<CombatStyleData> CombatStyleSelect = null;
    public ZenmevelSingleSelectDropdown<UnitCapScaleData> UnitCapScaleSelect = null;
    public ZenmevelSingleSelectDropdown<PerformanceModeData> PerformanceModeSelect = null;
    public ZenmevelSingleSelectDropdown<FogOfWarTypeData> FogOfWarTypeSelect = null;
    public ZenmevelToggle EnableCheatsToggle = null;
    public ZenmevelToggle ShowUnexploredPlanetsToggle = null;
    public ZenmevelButtonSpinnerSet<AIMinorFactionData> MinorFactionToggleSet = null;
    public ZenmevelButtonToggleSet<AIModifierData> AIModifierToggleSet = null;
    public ZenmevelSingleSelectDropdown<int> AutoAIProgressAmountSelect = null;
    public ZenmevelSingleSelectDropdown<int> AutoAIProgressIntervalSelect = null;
    public ZenmevelButtonSpinnerSet<AIPlotData> FirstAIPlayerPlotsToggleSet = null;
    public ZenmevelButtonSpinnerSet<AIPlotData> SecondAIPlayerPlotsToggleSet = null;
    #endregion

    /// <summary>
    /// On the host's first PreRender, this triggers a full read of the controls and an immediate
    /// map build, skipping the frame countdown.
    /// </summary>
    public bool NeedToPopulateOptionsFromControls = true;

    /// <summary>
    /// Last IsFirstOnClient value given to the public GenerateMap. It is passed on to MapGenerator
    /// and compared when deciding whether a request is already queued.
    /// </summary>
    private bool IsFirstOnClient = false;

    /// <summary>
    /// Frames left before GenerateMapNow runs; 0 means no build is pending.
    /// </summary>
    private int NeedsMapGenerationCounter = 0;

    /// <summary>
    /// Frames left before HandleChangeToMapGenerationImpactingOptionNow runs, and the merged group
    /// to read at that point.
    /// </summary>
    private int ChangeToMapGenerationImpactingOptionCounter = 0;
    private LobbyReadControlsIntoOptionsType NextLobbyReadControlsIntoOptionsType = LobbyReadControlsIntoOptionsType.None;

    /// <summary>
    /// Runs each frame in this order: the host's one-time full read and build, positioning, the
    /// change countdown, the map countdown, and the untangle caption. Worked trace for a deferred
    /// change: a click sets the change counter to 2. Frame 1 takes it to 1. Frame 2 takes it to 0,
    /// reads and broadcasts, and GenerateMap sets the map counter to 2, which the same frame lowers
    /// to 1. Frame 3 takes it to 0 and builds the map.
    /// </summary>
    protected override bool SubclassPreRender() {
        if ( Game.Instance.IsGameHostNonSim ) {
            if ( this.NeedToPopulateOptionsFromControls ) {
                this.NeedToPopulateOptionsFromControls = false;
                this.ReadControlsIntoOptions( LobbyReadControlsIntoOptionsType.All );
                this.GenerateMapNow();
            }
        }
        // Pins the window 10 pixels from the left and bottom edges. With a 1080-pixel screen and a
        // 300-pixel-tall window, y is 1080 - 300 - 10 = 770.
        this.SetPosition( 10, Game.Instance.ActualHeight - (int) this.Bounds.height - 10 );

        if ( this.ChangeToMapGenerationImpactingOptionCounter > 0 ) {
            this.ChangeToMapGenerationImpactingOptionCounter--;
            if ( this.ChangeToMapGenerationImpactingOptionCounter <= 0 ) {
                this.HandleChangeToMapGenerationImpactingOptionNow();
            }
        }

        if ( this.NeedsMapGenerationCounter > 0 ) {
            this.NeedsMapGenerationCounter--;

            if ( this.NeedsMapGenerationCounter <= 0 ) {
                this.GenerateMapNow();
            }
        } else {
            // When nothing is pending and the galaxy has no planets, a build is scheduled. This
            // runs on clients as well, since nothing here checks for the host.
            if ( Game.Instance.planets.Count == 0 ) {
                this.GenerateMap();
            }
        }

        this.HasDrawnSinceLastNonDraw = true;

        if ( MapUntangling.IsUntanglingRunningNow )
            this.UntangleMapButton.SetText( Language.Current.GetValue( "StopUntangle" ) );
        else
            this.UntangleMapButton.SetText( Language.Current.GetValue( "Untangle" ) );
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Leaving the lobby stops drawing and resets both draw flags. Entering it starts drawing and,
    /// if the window was built earlier, re-reads all controls, which ReadControlsIntoOptions
    /// ignores on clients.
    /// </summary>
    public override void PerformPreGUILogic() {
        if ( Game.Instance == null || !Game.Instance.InLobby ) {
            if ( this.ShouldBeDrawnNextGUIFrame ) {
                this.ShouldBeDrawnNextGUIFrame = false;
                this.HasInitializedSinceLastNonDraw = false;
                this.HasDrawnSinceLastNonDraw = false;
            }
        } else {
            if ( !this.ShouldBeDrawnNextGUIFrame ) {
                this.ShouldBeDrawnNextGUIFrame = true;
                if ( this.HasInitialized )
                    this.ReadControlsIntoOptions( LobbyReadControlsIntoOptionsType.All );
            }
        }
    }

    /// <summary>
    /// Clears the game, parses the seed text and schedules a build from the current controls,
    /// marked as not first on the client.
    /// </summary>
    private void GenerateMap() {
        Game.Instance.ClearEntireGame( false, false );

        int mapSeed = Convert.ToInt32( this.MapSeedTextbox.GetText() );

        GenerateMap( mapSeed, this.NumberOfPlanetsSelect.GetSelectedItem(), this.MapStyleSelect.GetSelectedItem().Style, this.CampaignTypeSelect.GetSelectedItem().Type, false );
    }
    /// <summary>
    /// Skips the request when a build is already pending with the same seed, count, style, campaign
    /// and IsFirstOnClient. Otherwise it sets the style and campaign in options. The host then
    /// broadcasts the map parameters, while a client copies the received values into its own
    /// controls. Either way a build is scheduled a couple of frames ahead.
    /// </summary>
    public void GenerateMap( int MapSeed, int NumberOfPlanets, MapStyle Style, CampaignType CampaignType, bool IsFirstOnClient ) {
        if ( this.NeedsMapGenerationCounter > 0 &&
             Convert.ToInt32( this.MapSeedTextbox.GetText() ) == MapSeed &&
             NumberOfPlanets == this.NumberOfPlanetsSelect.GetSelectedItem() &&
             Game.Instance.Options.MapStyle == Style &&
             Game.Instance.Options.Campaign.Type == CampaignType &&
             this.IsFirstOnClient == IsFirstOnClient ) {
            return; //we've already got one in the queue!
        }

        Game.Instance.Options.MapStyle = Style;
        Game.Instance.Options.Campaign = CampaignTypeData.Dictionary[ CampaignType ];

        if ( Game.Instance.IsGameHostNonSim ) {
            Game.Instance.SendLobbyMapUpdate( NumberOfPlanets, MapSeed, Style, CampaignType, -1, false );
        } else {
            this.MapSeedTextbox.SetText( MapSeed.ToString() );
            this.NumberOfPlanetsSelect.SetSelectedItem( NumberOfPlanets );
            Game.Instance.Options.MapStyle = Style;
            this.MapStyleSelect.SetSelectedItem( MapStyleEntry.Dictionary[ Style ] );
            this.MapStyleSelect.SetSelectionToFirstItemIfCurrentlyNull();
            Game.Instance.Options.Campaign = CampaignTypeData.Dictionary[ CampaignType ];
            this.CampaignTypeSelect.SetSelectedItem( CampaignTypeData.Dictionary[ CampaignType ] );
            this.CampaignTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
        }
        this.IsFirstOnClient = IsFirstOnClient;

        this.NeedsMapGenerationCounter = 2; //wait 2, I think.  Used to be one, but we got a bunch of mouse down events from the lobby window in one case
    }

    /// <summary>
    /// Returns without doing anything while any needed control is missing or has no selection, for
    /// example before SubclassInit. Otherwise it hands the seed, count, style, campaign entry and
    /// IsFirstOnClient to a new MapGenerator, and the generator object is not kept here.
    /// </summary>
    private void GenerateMapNow() {
        if ( this.MapSeedTextbox == null ||
             this.NumberOfPlanetsSelect == null ||
             !this.NumberOfPlanetsSelect.HasSelectedItem() ||
             this.MapStyleSelect == null ||
             !this.MapStyleSelect.HasSelectedItem() ||
             this.CampaignTypeSelect == null ||
             !this.CampaignTypeSelect.HasSelectedItem() ) return;

        Debug.Log( "Generating map now" );
        new MapGenerator( Convert.ToInt32( this.MapSeedTextbox.GetText() ),
                          this.NumberOfPlanetsSelect.GetSelectedItem(),
                          this.MapStyleSelect.GetSelectedItem().Style,
                          this.CampaignTypeSelect.GetSelectedItem(),
                          this.IsFirstOnClient );
    }

    /// <summary>
    /// Merges groups while a change is pending. If the pending group differs from the new one and
    /// is not None, the two become All. Examples: Basics then MinorFactions gives All; Basics then
    /// Basics stays Basics; None then Basics gives Basics; Basics then None gives All. When nothing
    /// is pending, the new group is taken as is. Each call resets the counter, so rapid changes
    /// keep postponing the work.
    /// </summary>
    public void HandleChangeToMapGenerationImpactingOption( LobbyReadControlsIntoOptionsType Type ) {
        if ( this.ChangeToMapGenerationImpactingOptionCounter > 0 && 
             this.NextLobbyReadControlsIntoOptionsType != Type && 
             this.NextLobbyReadControlsIntoOptionsType != LobbyReadControlsIntoOptionsType.None )
            this.NextLobbyReadControlsIntoOptionsType = LobbyReadControlsIntoOptionsType.All;
        else
            this.NextLobbyReadControlsIntoOptionsType = Type;//that works because no two checkbox changes will happen at once

        this.ChangeToMapGenerationImpactingOptionCounter = 2; //wait 2, I think.  Used to be one, but we got a bunch of mouse down events from the lobby window in one case
    }

    /// <summary>
    /// Host only: reads the merged group unless it is None, resets the group, clears every player's
    /// ready state, broadcasts the options and schedules a map rebuild. On clients, the countdown
    /// still reaches this point but nothing happens.
    /// </summary>
    private void HandleChangeToMapGenerationImpactingOptionNow() {
        if ( Game.Instance.IsGameHostNonSim ) {
            if(this.NextLobbyReadControlsIntoOptionsType != LobbyReadControlsIntoOptionsType.None) 
                this.ReadControlsIntoOptions( this.NextLobbyReadControlsIntoOptionsType );
            this.NextLobbyReadControlsIntoOptionsType = LobbyReadControlsIntoOptionsType.None;

            LobbyPlayer.Instance.ClearPlayerReadiness();

            Game.Instance.SendLobbyGameOptionsUpdate( -1 );

            this.GenerateMap();
        }
    }

    /// <summary>
    /// Host-only immediate path: reads the given group, clears readiness and broadcasts, without
    /// touching the map.
    /// </summary>
    private void GenericSomethingGameImpactingChangedMethod( LobbyReadControlsIntoOptionsType Type ) {
        if ( Game.Instance.IsGameHostNonSim ) {
            this.ReadControlsIntoOptions( Type );

            LobbyPlayer.Instance.ClearPlayerReadiness();

            Game.Instance.SendLobbyGameOptionsUpdate( -1 );
        }
    }

    /// <summary>
    /// Copies control state into Game.Instance.Options, one group at a time; All runs every group.
    /// Clients return at once. The group is also what decides whether the dependent item lists are
    /// rebuilt near the end.
    /// </summary>
    public void ReadControlsIntoOptions(LobbyReadControlsIntoOptionsType Type) {
        if ( !Game.Instance.IsGameHostNonSim ) return;

        CurrentOptions options = Game.Instance.Options;

        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.EnabledExpansions ) {
            // Clears every flag and then sets one per selected expansion, indexed by the enum's
            // int value, so expansions that are not selected end up false.
            for ( int i = 0; i < options.EnabledExpansions.Length; i++ )
                options.EnabledExpansions[ i ] = false;
            foreach ( Expansion value in this.EnabledExpansionsToggleSet.GetSelectedItems() ) {
                int index = (int) value;
                options.EnabledExpansions[ index ] = true;
            }
            
            options.DoOnEnabledExpansionsPossiblyChangedLogic();
            LobbyPlayer.Instance.DoEnabledExpansionsPossiblyChangedLogic();

            // First rebuild after an expansion change. The true, true arguments keep the current
            // on-screen picks wherever their items survive the new filter.
            this.InitializeTempExpansionsListFromEnabledList();
            this.InitializeLobbySetupScriptList();
            this.InitializeMapStyleList();
            this.InitializeCampaignTypeList();
            this.InitializeMinorFactionList( true, true );
            this.InitializeAIModifiersList( true, true );
            this.InitializePlotLists( true, true );
        }
        
        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.MinorFactions ) {
            // Zeroes the whole array before writing the selected pairs (faction data, intensity),
            // so a deselected faction becomes 0.
            for ( int i = 0; i < options.AIMinorFactions.Length; i++ )
                options.AIMinorFactions[ i ] = 0;
            foreach ( Pair<AIMinorFactionData,int> value in this.MinorFactionToggleSet.GetSelectedItems() )
                options.AIMinorFactions[ (int) value.LeftItem.Type ] = value.RightItem;
        }

        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.AIMods ) {
            for ( int i = 0; i < options.AIMods.Length; i++ )
                options.AIMods[ i ] = false;
            foreach ( AIModifierData value in this.AIModifierToggleSet.GetSelectedItems() )
                options.AIMods[ (int) value.Type ] = true;
        }

        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.AutoAIProgress ) {
            options.AutoAIProgressAmount = this.AutoAIProgressAmountSelect.GetSelectedItem();
            options.AutoAIProgressMinutes = this.AutoAIProgressIntervalSelect.GetSelectedItem();
        }

        // Each dropdown value is copied only when something is selected, so an empty dropdown
        // keeps the old option. The performance mode and the cheats toggle are written without
        // that check.
        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.Basics ) {
            ShipDifficultyData availShipsData = this.ShipDifficultySelect.GetSelectedItem();
            if ( availShipsData != null )
                options.AvailableShips = availShipsData.Type;

            CombatStyleData combatStyleData = this.CombatStyleSelect.GetSelectedItem();
            if ( combatStyleData != null )
                options.CurrentCombatStyle = combatStyleData.Type;

            UnitCapScaleData capScaleData = this.UnitCapScaleSelect.GetSelectedItem();
            if ( capScaleData != null )
                options.UnitCapScale = UnitCapScaleData.Dictionary[ (int) capScaleData.Type ];

            options.Performance = this.PerformanceModeSelect.GetSelectedItem();
            options.EnableCheats = this.EnableCheatsToggle.GetIsOn();
        
            FogOfWarTypeData fowTypeData = this.FogOfWarTypeSelect.GetSelectedItem();
            if ( fowTypeData != null )
                options.FowType = fowTypeData.Type;
            options.ShowsNonScoutedWormholeLinks = this.ShowUnexploredPlanetsToggle.GetIsOn();
            options.HasUsedCheats = false;//this setting only gets permanently changed based on what happens in the actual game
            
            MapStyleEntry entry = this.MapStyleSelect.GetSelectedItem();
            if ( entry != null )
                options.MapStyle = entry.Style;

            // If no campaign is selected, this tries Conquest, then the first item in the list. If
            // that still yields null, the options get the Conquest entry directly.
            if ( this.CampaignTypeSelect.GetSelectedItem() == null ) {
                this.CampaignTypeSelect.SetSelectedItem( CampaignTypeData.Dictionary[ CampaignType.Conquest ] );
                this.CampaignTypeSelect.SetSelectionToFirstItemIfCurrentlyNull();
            }
            options.Campaign = this.CampaignTypeSelect.GetSelectedItem();
            if ( options.Campaign == null ) {
                options.Campaign = CampaignTypeData.Dictionary[ CampaignType.Conquest ];
            }
            options.ParasitesSkipShipCap = false; //obsolete
            options.ShowsNonScoutedWormholeLinks = this.ShowUnexploredPlanetsToggle.GetIsOn();
            options.UseShipCap = true; //obsolete
        }

        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.AIPlots ) {
            // Same zero-then-write pattern as minor factions, done separately for each AI player.
            for ( int i = 0; i < options.FirstAIPlayerPlots.Length; i++ )
                options.FirstAIPlayerPlots[ i ] = 0;
            foreach ( Pair<AIPlotData, int> value in this.FirstAIPlayerPlotsToggleSet.GetSelectedItems() )
                options.FirstAIPlayerPlots[ (int) value.LeftItem.Type ] = value.RightItem;
            for ( int i = 0; i < options.SecondAIPlayerPlots.Length; i++ )
                options.SecondAIPlayerPlots[ i ] = 0;
            foreach ( Pair<AIPlotData, int> value in this.SecondAIPlayerPlotsToggleSet.GetSelectedItems() )
                options.SecondAIPlayerPlots[ (int) value.LeftItem.Type ] = value.RightItem;
        }

        // Collects the selected categories, then sets each of the twelve flags from whether its
        // category is in that list; a category that is not selected becomes false.
        if ( Type == LobbyReadControlsIntoOptionsType.All || Type == LobbyReadControlsIntoOptionsType.OptionalShipCategories ) {
            List<OptionalShipCategory> selected = new List<OptionalShipCategory>();
            foreach ( OptionalShipCategoryData item in this.OptionalShipCategoryToggleSet.GetSelectedItems() )
                selected.Add( item.Category );
            options.HasCloaking = selected.Contains( OptionalShipCategory.Cloaking );
            options.HasTeleporting = selected.Contains( OptionalShipCategory.Teleporting );
            options.HasHeavyDefense = selected.Contains( OptionalShipCategory.HeavyDefense );
            options.HasMines = selected.Contains( OptionalShipCategory.Mines );
            options.HasParasites = selected.Contains( OptionalShipCategory.Parasites );
            options.HasStarships = selected.Contains( OptionalShipCategory.Starships );
            options.HasTurrets = selected.Contains( OptionalShipCategory.Turrets );
            options.HasTractorBeams = selected.Contains( OptionalShipCategory.TractorBeams );
            options.HasCoreShieldGenerators = selected.Contains( OptionalShipCategory.CoreShieldGenerators );
            options.HasSwallowers = selected.Contains( OptionalShipCategory.Swallowers );
            options.HasFastDrones = selected.Contains( OptionalShipCategory.FastDrones );
            options.HasDireGuardianLairs = selected.Contains( OptionalShipCategory.DireGuardianLairs );
        }

        // Rebuilds every list filtered by expansion, with selections reloaded from the options
        // just written (true, false). When the group is EnabledExpansions alone, the minor
        // faction, modifier and plot arrays were not re-read above, so their selections return to
        // the values the options already held. AI control sets are re-initialized only when there
        // are at least two: the first with true, the second with false, after
        // AITypeData.ReinitializeDescriptions.
        if ( Type == LobbyReadControlsIntoOptionsType.All || 
             Type == LobbyReadControlsIntoOptionsType.OptionalShipCategories ||
             Type == LobbyReadControlsIntoOptionsType.MinorFactions ||
             Type == LobbyReadControlsIntoOptionsType.AIPlots ||
             Type == LobbyReadControlsIntoOptionsType.EnabledExpansions ) {
            this.InitializeTempExpansionsListFromEnabledList();
            this.InitializeLobbySetupScriptList();
            this.InitializeMapStyleList();
            this.InitializeCampaignTypeList();
            this.InitializeMinorFactionList( true, false );
            this.InitializeAIModifiersList( true, false );
            this.InitializePlotLists( true, false );
            if ( LobbyPlayer.Instance.AIPlayerControlSets.Count >= 2 ) {
                AITypeData.ReinitializeDescriptions(true);
                if ( LobbyPlayer.Instance.AIPlayerControlSets[ 0 ] != null )
                    LobbyPlayer.Instance.AIPlayerControlSets[ 0 ].Initialize( true );
                if ( LobbyPlayer.Instance.AIPlayerControlSets[ 1 ] != null )
                    LobbyPlayer.Instance.AIPlayerControlSets[ 1 ].Initialize( false );
            }
        }

        // Only a full read stores the hide flags. A setting counts as hidden only for
        // LockAndDoNotShow, so ShowButLock is saved as not hidden.
        if ( Type == LobbyReadControlsIntoOptionsType.All ) {
            options.HideMinorFactionsOnGalaxyStats = this.Accessibility_MinorFactions == LobbySettingAccessibility.LockAndDoNotShow;
            options.HideAIModifiersOnGalaxyStats = this.Accessibility_AIModifiers == LobbySettingAccessibility.LockAndDoNotShow;
            options.HideAutoAIPOnGalaxyStats = this.Accessibility_AutoAIP == LobbySettingAccessibility.LockAndDoNotShow;
            options.HideFirstAIPlayerPlotsOnGalaxyStats = this.Accessibility_FirstPlayerAIPlots == LobbySettingAccessibility.LockAndDoNotShow;
            options.HideSecondAIPlayerPlotsOnGalaxyStats = this.Accessibility_SecondPlayerAIPlots == LobbySettingAccessibility.LockAndDoNotShow;
        }
    }
}
