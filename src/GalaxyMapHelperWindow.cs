/*
 * A palette window shown only while the galaxy view is on, holding two tabs of controls that share
 * one unioned area: display and filter buttons with two type pickers, and a label naming what is
 * being searched for. SubclassInit builds every control once and files each under its tab.
 * PerformPreGUILogic decides each frame whether to draw and picks the tab from the game's input
 * mode. SubclassPreRender fills the pickers on first use, docks the window beside the first game
 * button window and refreshes the texts. Switching tabs hides every filed control, then shows only
 * the chosen tab's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class GalaxyMapHelperWindow : AbstractZenmevelWindow
{

	#region Instance and singleton pattern
	public static GalaxyMapHelperWindow Instance = new GalaxyMapHelperWindow();
	#endregion


	#region Window state

	/// <summary>
	/// Length is a count sentinel placed after the real tabs, not a tab itself.
	/// </summary>
	public enum GalaxyViewHelperWindowTab : int
	{
		DisplayAndFilter = 0,
		Find,

		Length
	}

	private const GalaxyViewHelperWindowTab DEFAULT_TAB = GalaxyViewHelperWindowTab.DisplayAndFilter;

	private GalaxyViewHelperWindowTab currentTab = GalaxyViewHelperWindowTab.DisplayAndFilter;

	/// <summary>
	/// Controls per tab, filled in SubclassInit through StartAddingControlsToTab and
	/// AddControlToCurrentTab; the hide and show helpers walk these lists.
	/// </summary>
	private Dictionary<GalaxyViewHelperWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<GalaxyViewHelperWindowTab, List<AbstractZenmevelControl>>();
	/// <summary>
	/// The tab that AddControlToCurrentTab files new controls under; StartAddingControlsToTab sets
	/// it, so anything added before the first such call lands in DisplayAndFilter.
	/// </summary>
	private GalaxyViewHelperWindowTab tabCurrentlyAddingControlsTo = GalaxyViewHelperWindowTab.DisplayAndFilter;

	#endregion


	#region Controls

	// Display And Filter tab
	private ZenmevelButton galaxyDisplayButton = null;
	private ZenmevelSingleSelectDropdown<ForegroundUnitType> customObjectTypeSelect = null;
	private ZenmevelSingleSelectDropdown<ShipTypeData> customShipTypeSelect = null;
	private ZenmevelButton galaxyFilterButton = null;

	// Find tab
	private ZenmevelLabel findLabel = null;
	#endregion






	private GalaxyMapHelperWindow() : base(WindowOrderTier.Bottom)
	{
		IsPaletteStyleWindow = true;
		AllowsDragging = false;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}


	/// <summary>
	/// Does nothing when NewTab is already current, unless IsForPreShow forces the hide-and-show
	/// pass anyway. Open dropdowns and text boxes are closed first so none is left expanded on a
	/// tab that just went hidden.
	/// </summary>
	private void SwitchToTab(GalaxyViewHelperWindowTab NewTab, bool IsForPreShow)
	{
		if (currentTab != NewTab || IsForPreShow)
		{
			currentTab = NewTab;
			HideAllTabSpecificElements();
			ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
			ShowElementsForTab(currentTab);
		}
	}
	/// <summary>
	/// Creates the tab's list on first use and opens a new alternate content block in the unioned
	/// area, so each tab's controls take up the same space.
	/// </summary>
	private void StartAddingControlsToTab(GalaxyViewHelperWindowTab Tab)
	{
		tabCurrentlyAddingControlsTo = Tab;
		if (!tabSpecificControls.ContainsKey(tabCurrentlyAddingControlsTo))
			tabSpecificControls.Add(tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
		StartNewAlternateContentForUnionedArea();
	}

	private void AddControlToCurrentTab(AbstractZenmevelControl Control)
	{
		tabSpecificControls[tabCurrentlyAddingControlsTo].Add(Control);
	}

	private void HideAllTabSpecificElements()
	{
		foreach (KeyValuePair<GalaxyViewHelperWindowTab, List<AbstractZenmevelControl>> kv in tabSpecificControls) 
		{
			foreach (AbstractZenmevelControl a in kv.Value)
				a.IsVisible = false;
		}
	}
	/// <summary>
	/// The indexer throws if the tab never had a list made; SubclassInit makes lists for both tabs.
	/// </summary>
	private void ShowElementsForTab(GalaxyViewHelperWindowTab Tab)
	{
		List<AbstractZenmevelControl> acs = tabSpecificControls[Tab];
		foreach (AbstractZenmevelControl a in acs)
			a.IsVisible = true;
	}

	protected override void SubclassInit()
	{
		this.BeginUnionedArea();
		
		this.StartAddingControlsToTab(GalaxyViewHelperWindowTab.DisplayAndFilter);
			this.BeginRow();
				this.BeginVerticalGroupWithinRow();
					this.AddControlToCurrentTab(this.AddLabel(200,20,Language.Current.GetValue("GalaxyMapHelperWindow_Displaying")));
					// The click handler opens the display menu at the button's top-left corner in
					// screen terms, adding the window origin to the button's window-relative
					// bounds: window at (400, 600) and button at (10, 20) give (410, 620). The
					// empty text is filled in SubclassPreRender.
					this.AddControlToCurrentTab(galaxyDisplayButton = this.AddButton(200,26,"", delegate{
						ZenmevelPoint menuPoint = ZenmevelPoint.Create((int)this.Bounds.x + (int)galaxyDisplayButton.childBounds.x, (int)this.Bounds.y + (int)galaxyDisplayButton.childBounds.y);
						ContextMenuWindow.Instance.ShowGalaxyDisplayContextMenu( menuPoint);
					}));
				this.EndVerticalGroupWithinRow();
				// An empty 30-wide label that serves as a gap between the two columns.
				this.AddControlToCurrentTab(this.AddLabel(30,20,""));
				this.BeginVerticalGroupWithinRow();
					this.AddControlToCurrentTab(this.AddLabel(200,20,Language.Current.GetValue("GalaxyMapHelperWindow_Filter")));
					this.AddControlToCurrentTab(galaxyFilterButton = this.AddButton(200,26,"", delegate{
						ZenmevelPoint menuPoint = ZenmevelPoint.Create((int)this.Bounds.x + (int)galaxyFilterButton.childBounds.x, (int)this.Bounds.y + (int)galaxyFilterButton.childBounds.y);
						ContextMenuWindow.Instance.ShowGalaxyFilterContextMenu( menuPoint);
					}));
				this.EndVerticalGroupWithinRow();
			this.EndRow();
			// Items start null and are filled lazily in SubclassPreRender; picking one stores its
			// type on the game, and the second delegate supplies the text shown for each item.
			this.AddControlToCurrentTab(this.customObjectTypeSelect = this.AddSingleSelect<ForegroundUnitType>(350, 26, null, delegate(ForegroundUnitType Item, ForegroundUnitType OldItem) {
				Game.Instance.GalaxyDisplay_CustomObjectType = Item.Immutable.Type;
			}, delegate(ForegroundUnitType Item, bool IsForExpandedList) {
				
				return Item.Immutable.TypeName;
			}));
			this.customObjectTypeSelect.IncludeClearingButtonInDropdown = false;
			this.customObjectTypeSelect.AllowTextFiltering = true;
			// Hovering shows details from the local player's own entry for that unit type when one
			// exists, otherwise from the prototype item.
			this.customObjectTypeSelect.SetItemMouseoverDelegate( delegate(ForegroundUnitType Item) {
				Player p = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
				if ( p.UnitTypes[(int)Item.Immutable.Type] != null ) {
					BuyTypeDetailWindow.Instance.Show(p.UnitTypes[(int)Item.Immutable.Type], true);
				} else {
					BuyTypeDetailWindow.Instance.Show(Item, true);
				}
			});
			this.AddControlToCurrentTab(this.customShipTypeSelect = this.AddSingleSelect<ShipTypeData>(350, 26, null, delegate(ShipTypeData Item, ShipTypeData OldItem) {
				Game.Instance.GalaxyDisplay_CustomShipType = Item.ShipType;
			}, delegate(ShipTypeData Item, bool IsForExpandedList) {
				return Item.Name;
			}));
			this.customShipTypeSelect.IncludeClearingButtonInDropdown = false;
			this.customShipTypeSelect.AllowTextFiltering = true;
			// Copying the object picker's bounds puts both pickers in one spot; SubclassPreRender
			// shows at most one of them, according to the display mode.
			this.customShipTypeSelect.childBounds = this.customObjectTypeSelect.childBounds;


		this.StartAddingControlsToTab(GalaxyViewHelperWindowTab.Find);
			this.AddControlToCurrentTab(this.findLabel = this.AddLabel(400, 40,""));

		this.EndUnionedArea();
		this.SetFromControls();
	}


	public override void PerformPreGUILogic()
	{
		// The window is hidden with no game, in the lobby, while the unit chart exports, in a
		// lobby-only run, while a HUD-suppressing window is open, or whenever the galaxy view is
		// off.
		if ( !( Game.Instance != null && !Game.Instance.InLobby && !Game.Instance.IsExportingUnitRelativeChart && Game.Instance.RunStatus != RunStatus.LobbyOnly &&
			!ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() ) || !Game.Instance.ShowGalaxyView ) {
			this.ShouldBeDrawnNextGUIFrame = false;
		} else {
			this.ShouldBeDrawnNextGUIFrame = true;
			// The input mode decides the tab: FindShips gives Find, every other mode gives
			// DisplayAndFilter.
			if (Game.Instance.InputMode == InputMode.FindShips)
			{
				if (currentTab != GalaxyViewHelperWindowTab.Find)
					SwitchToTab(GalaxyViewHelperWindowTab.Find, false);
			} else {
				if (currentTab != GalaxyViewHelperWindowTab.DisplayAndFilter)
					SwitchToTab(GalaxyViewHelperWindowTab.DisplayAndFilter, false);
			}
		}
	}
	protected override bool SubclassPreRender()
	{
		// Each picker is filled only while its list is empty, so this work normally runs on the
		// first render alone.
		if (customObjectTypeSelect.GetItems().Count <= 0)
		{
			List<ForegroundUnitType> theList = new List<ForegroundUnitType>();
			foreach (ForegroundObject fgo in DatabaseContent.FgPrototypes)
			{
				if (fgo == null) continue;
				ForegroundUnitType type = fgo.UnitData;
				if (type == null || type.Immutable == null)
					continue;
				// Skips null prototypes, those without unit data, those flagged as omitted from
				// reference comparison, and those with an empty type name.
				if (!type.Immutable.IsOmittedFromReferenceComparison && type.Immutable.TypeName != "")
					theList.Add(type);
			}
			// Sorted by type name; a null side counts as equal, though only non-null items are
			// added.
			theList.Sort(delegate (ForegroundUnitType Left, ForegroundUnitType Right){
				if (Left == null || Right == null) return 0;
				return Left.Immutable.TypeName.CompareTo(Right.Immutable.TypeName);
			});
			customObjectTypeSelect.SetItems(theList);
			// The initial selection is the prototype found at the index of the game's stored
			// custom object type.
			customObjectTypeSelect.SetSelectedItem(DatabaseContent.FgPrototypes[(int)Game.Instance.GalaxyDisplay_CustomObjectType].UnitData);
		}
		if (customShipTypeSelect.GetItems().Count <= 0) {
			List<ShipTypeData> theList = new List<ShipTypeData>();
			ShipTypeData data;
			// Takes every ship type from Scout up to but not including the Length sentinel; values
			// ordered before Scout are not offered.
			for (ShipType s = ShipType.Scout; s < ShipType.Length; s++)
			{
				data = ShipTypeData.Dictionary[(int)s];
				theList.Add(data);
			}
			theList.Sort(delegate (ShipTypeData Left, ShipTypeData Right){
				if (Left == null || Right == null) return 0;
				return Left.Name.CompareTo(Right.Name);
			});
			customShipTypeSelect.SetItems(theList);
			customShipTypeSelect.SetSelectedItem(ShipTypeData.Dictionary[(int)Game.Instance.GalaxyDisplay_CustomShipType]);
		}
		// Docks 15 pixels to the right of the first game button window with the bottoms aligned;
		// GameButtonWindow.Initialize must have run, or Instances[0] throws.
		AbstractZenmevelWindow parent = GameButtonWindow.Instances[0];
		this.SetPosition(parent.Bounds.xMax + 15, parent.Bounds.yMax - this.Bounds.height);

		
		if (currentTab == GalaxyViewHelperWindowTab.DisplayAndFilter) 
		{
			// Button texts are looked up in localization tables keyed by the enum names of the
			// current display mode and filter.
			this.galaxyDisplayButton.SetText(Language.CurrentGalaxyDisplay.GetValue(Game.Instance.GalaxyDisplay.ToString()));
			
			this.galaxyFilterButton.SetText(Language.CurrentGalaxyDisplayFilter.GetValue(Game.Instance.GalaxyFilter.ToString()));
			// Each picker is shown and enabled only in its matching display mode, overriding the
			// blanket visibility that ShowElementsForTab gave the whole tab.
			this.customObjectTypeSelect.IsEnabled = this.customObjectTypeSelect.IsVisible = Game.Instance.GalaxyDisplay == GalaxyDisplayMode.Custom;
			this.customShipTypeSelect.IsEnabled = this.customShipTypeSelect.IsVisible = Game.Instance.GalaxyDisplay == GalaxyDisplayMode.CustomShipType;
		}
		if (currentTab == GalaxyViewHelperWindowTab.Find)
		{
			// Order of precedence: a non-planet object type being searched for, then a ship type
			// that is not None and has data; otherwise the label is cleared.
			if (Game.Instance.FindShipType != null && Game.Instance.FindShipType.Immutable.Type != ForegroundObjectType.Planet) {
				findLabel.SetText(Language.Current.GetValue("GalaxyMapHelperWindow_Finding") + " " + Game.Instance.FindShipType.Immutable.ShortName);
			} else if (Game.Instance.FindShipShipType != ShipType.None && ShipTypeData.Dictionary[(int)Game.Instance.FindShipShipType] != null) {
				findLabel.SetText(Language.Current.GetValue("GalaxyMapHelperWindow_Finding") + " " + ShipTypeData.Dictionary[(int)Game.Instance.FindShipShipType].Name);
			} else {
				findLabel.SetText("");
			}
		}

		// Recomputes the window size from the controls after their visibility and texts changed.
		SetFromControls();

		return true;
	}
}
