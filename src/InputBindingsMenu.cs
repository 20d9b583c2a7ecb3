public class InputBindingsMenu : AbstractZenmevelWindow
{
	public static InputBindingsMenu Instance = new InputBindingsMenu();

	#region Subclasses
	private enum InputBindingsWindowTab
	{
		StaticMouseControls,
		AnyTimeBindings,
		InGameBindings,
		GalaxyViewBindings,
		PlanetViewBindings,
		WithSelectionBindings,
		WithSelectedHeroBindings,
		ContextMenuBindings,
		/// <summary>
		/// Length is a sentinel used for array sizing and loop bounds, never a real tab; new tabs
		/// must be added above it.
		/// </summary>
		Length
	}
	#endregion

	#region Constants
	private const InputBindingsWindowTab DefaultTab = InputBindingsWindowTab.StaticMouseControls;
	/// <summary>
	/// Tabs from this one on go in a second header row, so reordering the enum moves buttons
	/// between rows.
	/// </summary>
	private const InputBindingsWindowTab FirstTabOfSecondRow = InputBindingsWindowTab.AnyTimeBindings;
	/// <summary>
	/// The page holds exactly this many reusable line item rows; a list of 23 bindings gives 3
	/// pages, the last showing 3 rows.
	/// </summary>
	private const int MAX_BINDINGS_PER_PAGE = 10;
	#endregion
	
	#region Public members
	/// <summary>
	/// When set, Back only clears this flag and does not reopen the settings menu.
	/// </summary>
	public bool WasNotOpenedFromSettingsThisTime = false;

	/// <summary>
	/// Set by a line item's edit button so that returning from the editor keeps the current tab and
	/// page instead of resetting to the default tab.
	/// </summary>
	public bool SkipReinitializationOnNextPreShow = false;
	#endregion
	
	#region Private members
	private InputBindingsWindowTab currentTab = InputBindingsWindowTab.StaticMouseControls;
	/// <summary>
	/// Indexed by the enum's integer value; Length is the count of real tabs, so every tab has
	/// exactly one slot here.
	/// </summary>
	private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)InputBindingsWindowTab.Length];

	private System.Collections.Generic.Dictionary<InputBindingsWindowTab, System.Collections.Generic.List<AbstractZenmevelControl>> tabSpecificControls = new System.Collections.Generic.Dictionary<InputBindingsWindowTab, System.Collections.Generic.List<AbstractZenmevelControl>>();
	private InputBindingsWindowTab tabCurrentlyAddingControlsTo = InputBindingsWindowTab.StaticMouseControls;

	private readonly System.Collections.Generic.List<InputBindingLineItemControlSet> visibleInputBindingControlSets = new System.Collections.Generic.List<InputBindingLineItemControlSet>();
	
	//controls
	private ZenmevelLabel staticMouseControlsLabel = null;

	private ZenmevelSingleSelectDropdown<ContextMenuItemSet> targetContextMenu = null;
	
	private int currentPageOfInputBindings = 0;
	private ZenmevelButton previousBindingPageButton = null;
	private ZenmevelButton nextBindingPageButton = null;
	private ZenmevelLabel pagingDescriptionLabel = null;
	private System.Collections.Generic.List<InputBindings.InputKeyBinding> keyBindsCurrentlyBeingWorkedWith = null;
	private int numberOfPagesInCurrentKeyBindList = 0;
	#endregion

	private InputBindingsMenu() : base(WindowOrderTier.Bottom)
	{
		AllowsDragging = false;
		SuppressesGameHUD = true; //hide game HUD and tooltip
	}

	protected override void SubclassReinitializeForNewGame()
	{
		//nothing here
	}

	/// <summary>
	/// IsForPreShow forces a full restyle and reload even when the tab is unchanged, because the
	/// previous showing may have left other tabs' controls visible.
	/// </summary>
	private void SwitchToTab( InputBindingsWindowTab NewTab, bool IsForPreShow )
	{
		if (currentTab != NewTab || IsForPreShow)
		{
			//turn off the styling for the current button
			tabButtons[(int)currentTab].RevertTextColorToDefault();
			tabButtons[(int)currentTab].Style = null;
			//set the new tab and update the styling
			currentTab = NewTab;
			tabButtons[(int)currentTab].TextColor = ColorMath.Yellow;
			tabButtons[(int)currentTab].Style = MainCameraLogic.Instance.CurrentSkin.customStyles[8];

			// Every tab's controls are hidden first so that only the new tab's set ends up
			// visible.
			HideAllTabSpecificElements();
			ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();

			//show the elements for that tab
			ShowElementsForTab( currentTab );

			//update the paging to account for the new tab
			UpdatePagingAfterTabChange( NewTab );
		}
	}

	/// <summary>
	/// Each call opens a new alternate content block in the unioned area, so controls added after
	/// it only share space with the other tabs' blocks.
	/// </summary>
	private void StartAddingControlsToTab( InputBindingsWindowTab Tab )
	{
		tabCurrentlyAddingControlsTo = Tab;
		if (!tabSpecificControls.ContainsKey(tabCurrentlyAddingControlsTo))
			tabSpecificControls.Add(tabCurrentlyAddingControlsTo, new System.Collections.Generic.List<AbstractZenmevelControl>());

		StartNewAlternateContentForUnionedArea();
	}

	private void AddControlToCurrentTab( AbstractZenmevelControl Control )
	{
		tabSpecificControls[tabCurrentlyAddingControlsTo].Add(Control);
	}

	private void HideAllTabSpecificElements()
	{
		//iterate over all tabs
		foreach (System.Collections.Generic.KeyValuePair<InputBindingsWindowTab, System.Collections.Generic.List<AbstractZenmevelControl>> pair in tabSpecificControls)
		{
			foreach (AbstractZenmevelControl ctrl in pair.Value)
				ctrl.IsVisible = false;
		}
	}

	private void ShowElementsForTab( InputBindingsWindowTab Tab )
	{
		// Throws if the tab never went through StartAddingControlsToTab, so each tab must be
		// registered in SubclassInit even when it adds no controls.
		System.Collections.Generic.List<AbstractZenmevelControl> list = tabSpecificControls[Tab];
		foreach (AbstractZenmevelControl ctrl in list)
			ctrl.IsVisible = true;
	}
	
	protected override void SubclassInit()
	{
		this.ToolbarText = Language.Current.GetValue("WindowHeader_ViewInputBinding");

		this.BeginRow();
			//headers
			for ( InputBindingsWindowTab currTab = InputBindingsWindowTab.StaticMouseControls; currTab < InputBindingsWindowTab.Length; ++currTab )
			{
				if (currTab == FirstTabOfSecondRow)
				{
					//create a second row
					this.EndRow();
					this.BeginRow();
				}
				
				//create a button for the tab
				InputBindingsWindowTab tabForDelegate = currTab;
				int width = 100;
				if (currTab == InputBindingsWindowTab.WithSelectedHeroBindings)
					width = 160;
				tabButtons[(int)currTab] = this.AddButton(width, 26, Language.Current.GetValue("InputBindingsWindowTab_Name_" + currTab.ToString()),
					delegate { SwitchToTab(tabForDelegate, false); });
			}
		this.EndRow();
		this.EndLayoutHorizontalSectionAndStartAnother();

		//start unioned area
		this.BeginUnionedArea();

		//static mouse controls
		this.StartAddingControlsToTab(InputBindingsWindowTab.StaticMouseControls);
		this.AddControlToCurrentTab(staticMouseControlsLabel = this.AddLabel(500, 300, ""));
		staticMouseControlsLabel.UseScrolling = true;
		staticMouseControlsLabel.SetText(Language.Current.GetValue("StaticMouseControls"));
		
		//begin adding tab specific controls, with initial tab
		this.StartAddingControlsToTab(InputBindingsWindowTab.AnyTimeBindings);
		//don't really need to do anything...

		this.StartAddingControlsToTab(InputBindingsWindowTab.InGameBindings);
		//don't really need to do anything...

		this.StartAddingControlsToTab(InputBindingsWindowTab.GalaxyViewBindings);
		//don't really need to do anything...

		this.StartAddingControlsToTab(InputBindingsWindowTab.PlanetViewBindings);
		//don't really need to do anything...

		this.StartAddingControlsToTab(InputBindingsWindowTab.WithSelectionBindings);
		//don't really need to do anything...

		this.StartAddingControlsToTab(InputBindingsWindowTab.WithSelectedHeroBindings);
		//don't really need to do anything...

		this.StartAddingControlsToTab(InputBindingsWindowTab.ContextMenuBindings);
		//target selection controls
		this.AddControlToCurrentTab( targetContextMenu = this.AddSingleSelect<ContextMenuItemSet>(400, 26, null,
			delegate(ContextMenuItemSet Item, ContextMenuItemSet OldItem)
			{
				// Choosing a different context menu changes the binding list, so paging is rebuilt
				// and reset to the first page.
				UpdatePagingAfterTabChange(InputBindingsWindowTab.ContextMenuBindings);
			},
			delegate(ContextMenuItemSet Item, bool IsForExpandedList)
			{
				if (Item == null)
					return "Error";
				return Language.Current.GetValue("ContextMenuItemSet_" + Item.InputContext.ToString() + "_Name");
			}));
		targetContextMenu.SetItemMouseoverDelegate(delegate(ContextMenuItemSet Item)
		{
			if (Item != null)
				ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("ContextMenuItemSet_" + Item.ToString() + "_Description"), TooltipLinePriorityType.DropdownItem);
		});
		
		//switch back to no tab so that we can create our base common elements
		this.StartNewAlternateContentForUnionedArea();
		
		//add header for buttons area
		this.AddLabel(20, 28, "");
		
		//initialize controls for buttons on each page
		for ( int i = 0; i < MAX_BINDINGS_PER_PAGE; ++i )
		{
			this.BeginRow();
			visibleInputBindingControlSets.Add(new InputBindingLineItemControlSet(this));
			this.EndRow();
		}
		
		//create paging header
		this.AddLabel(20, 30, "");
		//create paging buttons
		this.BeginRow();
			previousBindingPageButton = this.AddButton(30, 26, "<", delegate
			{
				Game.Instance.PlaySound("TabChange", SoundType.Interface);
				if (currentPageOfInputBindings > 0)
					--currentPageOfInputBindings;
				UpdatePagingAfterPageChange();
			});
			pagingDescriptionLabel = this.AddLabel(100, 20, "");
			nextBindingPageButton = this.AddButton(30, 26, ">", delegate
			{
				Game.Instance.PlaySound("TabChange", SoundType.Interface);
				// Keeps the page below the page count; with an empty list the count is 0, so the
				// page never advances.
				if (currentPageOfInputBindings + 1 < numberOfPagesInCurrentKeyBindList)
					++currentPageOfInputBindings;
				UpdatePagingAfterPageChange();
			});
		this.EndRow();
		
		//end unioned area
		this.EndUnionedArea();

		//create footer header
		this.AddLabel(20, 30, "");
		//create buttons
		this.BeginRow();
			ZenmevelButton backButton = this.AddButton(150, 26, Language.Current.GetValue("Back"), delegate
			{
				Game.Instance.PlaySound("TabChange", SoundType.Interface);
				ShouldBeDrawnNextGUIFrame = false;
				if (WasNotOpenedFromSettingsThisTime)
					WasNotOpenedFromSettingsThisTime = false;
				else
					SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
			});
		this.EndRow();

		// Layout must be resolved before the bounds below are read.
		SetFromControls();
		
		//adjust static mouse control overflow size
		staticMouseControlsLabel.childBounds.width = Bounds.width - 2f;
		// Stretches the scrolling label down to just above the Back button.
		staticMouseControlsLabel.childBounds.height = backButton.childBounds.yMin - 2f - staticMouseControlsLabel.childBounds.yMin;
	}

	protected override void SubclassPreShow()
	{
		//initial tab
		targetContextMenu.SetItems(ContextMenuItemSet.GetInstancesWithBindings());
		targetContextMenu.SetSelectionToFirstItemIfCurrentlyNull();

		if (SkipReinitializationOnNextPreShow)
		{
			//on a return from the edit binding window, simply reinitialize the page with the current binds
			SkipReinitializationOnNextPreShow = false;
			// Keeps the current tab and page but redraws rows so edited bindings show their new
			// values.
			UpdatePagingAfterPageChange();
		}
		else
			SwitchToTab(DefaultTab, true); //on an initial entry, start with the default tab
	}

	protected override bool SubclassPreRender()
	{
		CenterWindow();
		return base.SubclassPreRender();
	}

	private void UpdatePagingAfterTabChange( InputBindingsWindowTab NewTab )
	{
		//reset stuff that doesn't belong
		if (NewTab == InputBindingsWindowTab.StaticMouseControls)
		{
			//if the tab is the static mouse controls, hide all page elements and leave
			keyBindsCurrentlyBeingWorkedWith = null;
			for ( int i = 0; i < MAX_BINDINGS_PER_PAGE; ++i )
			{
				visibleInputBindingControlSets[i].Hide();
			}
			previousBindingPageButton.IsVisible = false;
			nextBindingPageButton.IsVisible = false;
			pagingDescriptionLabel.IsVisible = false;
		}
		else
		{
			//if it's some other page, make sure all those controls are visible right away
			previousBindingPageButton.IsVisible = true;
			nextBindingPageButton.IsVisible = true;
			pagingDescriptionLabel.IsVisible = true;

			//designate the list of key binds with which we'll be working
			switch (NewTab)
			{
				case InputBindingsWindowTab.AnyTimeBindings:
					keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[InputContext.AnyTime];
					break;
				case InputBindingsWindowTab.InGameBindings:
					keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[InputContext.InGame];
					break;
				case InputBindingsWindowTab.GalaxyViewBindings:
					keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[InputContext.GalaxyView];
					break;
				case InputBindingsWindowTab.PlanetViewBindings:
					keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[InputContext.PlanetView];
					break;
				case InputBindingsWindowTab.WithSelectionBindings:
					keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[InputContext.WithSelection];
					break;
				case InputBindingsWindowTab.WithSelectedHeroBindings:
					keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[InputContext.WithHeroSelected];
					break;
				case InputBindingsWindowTab.ContextMenuBindings:
					ContextMenuItemSet contextMenu = targetContextMenu.GetSelectedItem();
					// With no selected context menu, the list keeps whatever the previous tab set;
					// if it is null, the Count below throws.
					if (contextMenu != null)
						keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByContext[contextMenu.InputContext];
					break;
				default:
					keyBindsCurrentlyBeingWorkedWith = null;
					break;
			}
			
			//set paging to the front of the page for now
			currentPageOfInputBindings = 0;
			//determine the number of pages
			numberOfPagesInCurrentKeyBindList = keyBindsCurrentlyBeingWorkedWith.Count / MAX_BINDINGS_PER_PAGE;
			if (keyBindsCurrentlyBeingWorkedWith.Count % MAX_BINDINGS_PER_PAGE > 0)
				++numberOfPagesInCurrentKeyBindList;

			//after all reinitialization is deemed complete...
			UpdatePagingAfterPageChange();
		}
	}

	private void UpdatePagingAfterPageChange()
	{
		//set the paging label
		pagingDescriptionLabel.SetText(Language.Current.GetValue("Page") + " " + (currentPageOfInputBindings + 1)
			+ " " + Language.Current.GetValue("Of") + " " + numberOfPagesInCurrentKeyBindList);

		//update controls
		int currPageIndexBase = currentPageOfInputBindings * MAX_BINDINGS_PER_PAGE;
		int currPageIndexWithOffset;
		for ( int i = 0; i < MAX_BINDINGS_PER_PAGE; ++i )
		{
			currPageIndexWithOffset = currPageIndexBase + i;
			if (keyBindsCurrentlyBeingWorkedWith.Count > currPageIndexWithOffset)
				visibleInputBindingControlSets[i].InitializeFromKeyBind( keyBindsCurrentlyBeingWorkedWith[currPageIndexWithOffset] );
			else
				visibleInputBindingControlSets[i].Hide();
		}
	}
}
