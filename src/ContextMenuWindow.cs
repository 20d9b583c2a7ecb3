/*
 * Runs a right-click style menu window that lists ContextMenuItem buttons, either from a fixed
 * list or from a ContextMenuItemSet that fills the button set each frame. Show, SwitchTo and
 * ShowDefaultIfAny open the window; SubclassPreRender then refreshes it from the active set,
 * resizes it to its rows, and keeps it on screen through TryForPosition. Alongside the menu it
 * holds input state for multi-step commands (destination, arc point, painted areas, text prompt,
 * snap flags), which is cleared whenever the window hides or the menu changes. It also builds the
 * galaxy display mode and filter popups in the shared PopupListbox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

public class ContextMenuWindow : AbstractZenmevelWindow
{
    #region SubclassInternals
    #region SubclassVariables
    /// <summary>
    /// Caps the visible rows. Past 20 items the button set keeps the height of 20 rows, and its
    /// scrollbar covers the rest.
    /// </summary>
    private const int maxButtonsToShowAtOnce = 20;

    protected ZenmevelLabel subclassExplanationLabel = null;
    private ZenmevelButtonSet<ContextMenuItem> buttonSet = null;

    public ContextMenuItemSet Menu = null;
    /// <summary>
    /// This is the menu drawn on the previous frame. When Menu differs from it, the label is reset
    /// and PopulateButtonSet is asked for a full refresh.
    /// </summary>
    private ContextMenuItemSet lastDrawnMenu = null;

    /// <summary>
    /// The fields from here to SnapToSignificantObject are the multi-step input state for the
    /// active menu. ClearMultiStageInputFields and new-game reinitialisation reset them to the same
    /// defaults.
    /// </summary>
    public bool ShouldDrawDestination = false;
    public bool IsSettingDestination = false;
    public ZenmevelPoint DestinationPoint = ZenmevelPoint.Create( 0, 0 );

    public bool ShouldDrawArcRadius = false;
    public bool IsSettingPointOnCircle = false;
    public ZenmevelPoint PointOnCircle = ZenmevelPoint.Create( 0, 0 );

    public bool ShouldDrawPaintedAreas = false;
    /// <summary>
    /// Readonly, so it is cleared in place rather than replaced, and any outside reference to the
    /// list stays valid.
    /// </summary>
    public readonly List<ZenmevelRectangle> PaintedAreas = new List<ZenmevelRectangle>();

    public ContextMenuCaptureTextInputDelegate TextReceivingDelegate = null;
    public string TextReceivingPrompt = null;

    public bool ShouldCheckForSnap = false;
    public bool ShouldCheckForSnapIfShiftKeyHeld = false;
    public bool SnapToSignificantObject = false;
    #endregion

    #region Window Life Cycle
    private ContextMenuWindow()
        : base( WindowOrderTier.Top )
    {
        // Unlike the detail tooltips, this window can be dragged by the player.
        this.AllowsDragging = true;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        this.Menu = null;
        this.lastDrawnMenu = null;
        this.ShouldDrawDestination = false;
        this.IsSettingDestination = false;
        this.DestinationPoint = ZenmevelPoint.Create( 0, 0 );
        this.ShouldDrawArcRadius = false;
        this.IsSettingPointOnCircle = false;
        this.PointOnCircle = ZenmevelPoint.Create( 0, 0 );
        this.ShouldDrawPaintedAreas = false;
        this.PaintedAreas.Clear();

        this.TextReceivingDelegate = null;
        this.TextReceivingPrompt = null;
        this.ShouldCheckForSnap = false;
        this.ShouldCheckForSnapIfShiftKeyHeld = false;
        this.SnapToSignificantObject = false;
    }
    protected override void SubclassInit()
    {
        this.subclassExplanationLabel = this.AddLabel( 400, 40, "" );
        // Autosizing to the text may not grow the label past its initial 400 px width.
        this.subclassExplanationLabel.MaximumWidthForAutosizeToText = (int)this.subclassExplanationLabel.childBounds.width;
        // Rows are 26 px high, the same step Resize uses. The 520 px height holds the 20 rows
        // allowed by maxButtonsToShowAtOnce.
        this.buttonSet = this.AddButtonSet<ContextMenuItem>( 400, 520, 26, null,
            delegate( ContextMenuItem Item, bool IsDoubleClick ) //item clicked
            {
                // Each flag compares the same current click type, so at most one of left, right
                // and middle is true. The double-click flag comes from the button set.
                Item.HandleClick( ContextMenuClickData.Create(
                    ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Left,
                    IsDoubleClick,
                    ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Right,
                    ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Middle
                    ) );
            },
            delegate( ContextMenuItem Item ) //item to content
            {
                return ZenmevelGUIContent.GetNextFree( Item.GetStringForDisplay() );
            }
        );
        this.buttonSet.SetItemMouseoverDelegate(
            delegate( ContextMenuItem Item ) //on mouseover
            {
                Item.HandleMouseover();
            }
        );
        this.buttonSet.NeverShowScrollbar = false;
        // Fits the window to its child controls straight after they are created.
        SetFromControls();
    }
    public override void PerformPreGUILogic()
    {
        // While the window is hidden, lastDrawnMenu is cleared so reopening the same menu forces a
        // full refresh, and leftover multi-step input is dropped.
        if ( !this.ShouldBeDrawnNextGUIFrame )
        {
            this.lastDrawnMenu = null;
            this.ClearMultiStageInputFields();
            return;
        }

        // These game states close an open menu. Because the window is still visible at this check,
        // the input fields are cleared by the hidden branch on a later frame.
        if ( Game.Instance == null ||
            Game.Instance.InLobby ||
            Game.Instance.IsExportingUnitRelativeChart ||
            Game.Instance.RunStatus == RunStatus.NotYetStarted ||
            ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
    }

    protected override void SubclassPreShow()
    {
    }

    protected override bool SubclassPreRender()
    {
        if ( this.Menu != null )
        {
            if ( this.Menu != this.lastDrawnMenu )
            {
                // A new menu starts with an empty label, so an explanation from the previous menu
                // does not carry over.
                this.subclassExplanationLabel.SetText( "" );
                this.subclassExplanationLabel.AutosizeToText();
            }

            if ( !this.Menu.ExplanationBuffer.GetIsEmpty() )
            {
                // The buffer's text is taken and reset at once. The label keeps its last text on
                // frames where the buffer stays empty.
                this.subclassExplanationLabel.SetText( this.Menu.ExplanationBuffer.GetStringAndResetForNextUpdate() );
                this.subclassExplanationLabel.AutosizeToText();
            }

            // The refresh is forced only on the first frame of a menu. On later frames the set
            // decides what to update.
            this.Menu.PopulateButtonSet( this.buttonSet, this.Menu != this.lastDrawnMenu );

            //we might get to this point and it be empty due to showing an active buy window when you weren't
            //when this call was made
            if ( this.buttonSet.GetItems().Count <= 0 )
            {
                // Returning false leaves an empty menu hidden, which can happen after its state
                // changed since it was opened.
                this.ShouldBeDrawnNextGUIFrame = false;
                return false;
            }

            // Resizing and repositioning again at the current spot keeps a menu whose rows changed
            // inside the screen edges.
            Resize();
            this.TryForPosition( (int)this.Bounds.x, (int)this.Bounds.y, false );
        }

        this.lastDrawnMenu = this.Menu;
        return true;
    }
    #endregion
    #endregion
    #region SubclassUtilityMethods
    private void Resize()
    {
        // The row count is held between 1 and 20. For example, 0 items still give a 26 px set, and
        // 25 items give 520 px.
        int buttons = this.buttonSet.GetItems().Count;
        if ( buttons > maxButtonsToShowAtOnce )
            buttons = maxButtonsToShowAtOnce;
        if ( buttons < 1 )//need room for the ! even by itself
            buttons = 1;

        this.buttonSet.childBounds.y = this.subclassExplanationLabel.childBounds.yMax + 2f;

        //button set height is the full number of buttons
        this.buttonSet.SetHeight( buttons * 26 );

        // With no explanation text the button set moves up to the label's own top, so the empty
        // label takes no space. Otherwise it sits 2 px below the label.
        if ( this.subclassExplanationLabel.GetText() == "" )
            this.buttonSet.childBounds.y = this.subclassExplanationLabel.childBounds.y;
        else
            this.buttonSet.childBounds.y = this.subclassExplanationLabel.childBounds.yMax + 2f;

        // The window bounds are recomputed from the resized children, and TryForPosition then
        // reads them.
        SetFromControls();
    }
    #endregion
    #region SubclassExternals
    #region PublicMethods
    public void Show( int DesiredX, int DesiredY, List<ContextMenuItem> MenuItems, bool PositionIsForBottomLeft )
    {
        // Allows a Show call before the first draw, so that buttonSet exists before it is used.
        if ( !this.HasInitialized ) 
        {
            this.PreShow(); 
        }
        this.ClearMultiStageInputFields();
        // A fixed item list runs with no menu set. SubclassPreRender then skips its refresh, and
        // the given items stay as they are.
        this.Menu = null;
        this.buttonSet.ClearItems();
        this.buttonSet.SetItems( MenuItems );
        Resize();
        this.TryForPosition( DesiredX, DesiredY, PositionIsForBottomLeft );
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    public void Show( int DesiredX, int DesiredY, ContextMenuItemSet Menu, bool PositionIsForBottomLeft )
    {
        // Items are cleared here and filled by the set in SubclassPreRender. Until then Resize
        // sizes the window for a single row.
        if ( !this.HasInitialized )
        {
            this.PreShow();
        }
        // Multi-step input survives when the same menu is shown again and is reset only when the
        // menu changes.
        if ( this.Menu != Menu )
            this.ClearMultiStageInputFields();
        this.Menu = Menu;
        this.buttonSet.ClearItems();
        Resize();
        this.TryForPosition( DesiredX, DesiredY, PositionIsForBottomLeft );
        this.ShouldBeDrawnNextGUIFrame = true;
    }
    public void SwitchTo( ContextMenuItemSet Menu )
    {
        if ( !this.HasInitialized )
        {
            this.PreShow();
        }
        // The window jumps to the mouse only when no menu was active before. Switching between
        // menus keeps the current position.
        bool needsSnap = this.Menu == null;
        if ( this.Menu != Menu )
            this.ClearMultiStageInputFields();
        this.Menu = Menu;
        this.buttonSet.ClearItems();
        Resize();
        if ( needsSnap )
            this.TryForPosition( ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y, false );
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    public void ShowDefaultIfAny( int DesiredX, int DesiredY, bool PositionIsForBottomLeft = false )
    {
        // An open menu is never replaced by the default one.
        if ( this.ShouldBeDrawnNextGUIFrame ) return; //it's already open, leave it alone
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            return;

        // Marks the next mouse-up to be skipped, so the release of the opening click is not also
        // handled by the game.
        Game.Instance.SkipNextMouseUp = true;

        // A non-empty selection opens the per-object menu. Otherwise the top-level menu is shown.
        if ( Game.Instance.selectedObjs != null && Game.Instance.selectedObjs.Count > 0 )
        {
            Show( DesiredX, DesiredY, GenericForegroundObjectTopLevelContextMenuItemSet.Instance, PositionIsForBottomLeft );
        }
        else
        {
            Show( DesiredX, DesiredY, TopLevelContextMenuItemSet.Instance, PositionIsForBottomLeft );
        }
    }
    private void TryForPosition( int X, int Y, bool PositionIsForBottomLeft )
    {
        // Only the right and bottom edges are checked, with a 10 px margin, and the window only
        // moves left or up. For example, a 400 px window at X 1700 on a 1920 px screen ends 190 px
        // past 1910, so x becomes 1510.
        int width = (int)this.Bounds.width;
        int x = X;
        int rightX = x + width;
        int overTheRight = rightX - ( Game.Instance.ActualWidth - 10 );
        if ( overTheRight > 0 )
        {
            x -= overTheRight;
        }

        int height = (int)this.Bounds.height;
        int y = Y;
        // For bottom-left anchoring the window is first raised by its height, so its lower-left
        // corner lands on the point. The bottom check then runs on that position.
        if ( PositionIsForBottomLeft )
            y -= height;
        int bottomY = y + height;
        int overTheBottom = bottomY - ( Game.Instance.ActualHeight - 10 );
        if ( overTheBottom > 0 )
        {
            y -= overTheBottom;
        }

        this.SetPosition( x, y );
    }
    //should never touch the context menu set
    private void ClearMultiStageInputFields()
    {
        // This resets the same values as new-game reinitialisation, but keeps Menu and
        // lastDrawnMenu.
        this.ShouldDrawDestination = false;
        this.IsSettingDestination = false;
        this.DestinationPoint = ZenmevelPoint.Create( 0, 0 );
        this.ShouldDrawArcRadius = false;
        this.IsSettingPointOnCircle = false;
        this.PointOnCircle = ZenmevelPoint.Create( 0, 0 );
        this.ShouldDrawPaintedAreas = false;
        this.PaintedAreas.Clear();

        this.TextReceivingDelegate = null;
        this.TextReceivingPrompt = null;
        this.ShouldCheckForSnap = false;
        this.ShouldCheckForSnapIfShiftKeyHeld = false;
        this.SnapToSignificantObject = false;
    }

    public ContextMenuCheckOutsideMouseDownEventResultType CheckOutsideMouseDownEvent( ClickType ClickType )
    {
        if ( this.Menu != null )
        {
            // The active set decides how to handle a click outside the window. With no set, or in
            // the base class, the result is EventHadNoResult.
            return this.Menu.CheckOutsideMouseDownEvent( ClickType );
        }
        return ContextMenuCheckOutsideMouseDownEventResultType.EventHadNoResult;
    }

    public void ShowGalaxyDisplayContextMenu( ZenmevelPoint WindowOpeningPoint )
    {
        // The listbox is filled between StartAddingItems and EndAddingItems. The bounds are
        // recalculated before EndAddingItems opens the list at the given point.
        Game.Instance.PopupListbox.StartAddingItems( Language.MMapModes, false, null );
        List<GalaxyDisplayMode> processedOptions = new List<GalaxyDisplayMode>();
        //add all the radio options
        processedOptions.Add( GalaxyDisplayMode.Normal );

        processedOptions.Add( GalaxyDisplayMode.My_Ships );
        processedOptions.Add( GalaxyDisplayMode.My_And_Allied_Ships );
        processedOptions.Add( GalaxyDisplayMode.Starships );
        processedOptions.Add( GalaxyDisplayMode.Metal_Used );
        processedOptions.Add( GalaxyDisplayMode.Knowledge_Found );
        processedOptions.Add( GalaxyDisplayMode.My_Science_Labs );
        processedOptions.Add( GalaxyDisplayMode.Scouts_And_Missiles );
        processedOptions.Add( GalaxyDisplayMode.Last_Scouted );
        processedOptions.Add( GalaxyDisplayMode.All_Constructors );
        processedOptions.Add( GalaxyDisplayMode.DetectedThreat );
        processedOptions.Add( GalaxyDisplayMode.Incoming_Waves );
        processedOptions.Add( GalaxyDisplayMode.Hostile_Wormholes );
        processedOptions.Add( GalaxyDisplayMode.DetectedAIPReducers ); //hacky hacky, but it's ok for now
        processedOptions.Add( GalaxyDisplayMode.DetectedAdvancedResearchStations ); //hacky hacky, but it's ok for now
        processedOptions.Add( GalaxyDisplayMode.DetectedAdvancedFactories ); //hacky hacky, but it's ok for now
        processedOptions.Add( GalaxyDisplayMode.DetectedAdvancedStarshipConstructors ); //hacky hacky, but it's ok for now
        processedOptions.Add( GalaxyDisplayMode.DetectedAIDesignBackupServers ); //hacky hacky, but it's ok for now
        processedOptions.Add( GalaxyDisplayMode.DetectedFabricators ); //hacky hacky, but it's ok for now
        processedOptions.Add( GalaxyDisplayMode.DetectedMinorFactionObjects ); //hacky hacky, but it's ok for now
        // The entries below are conditional and depend on game options, active minor factions,
        // plots and champion players. They are appended in this order, so the list order stays
        // fixed for any given game.
        if ( !Game.Instance.Options.ShowsNonScoutedWormholeLinks )
            processedOptions.Add( GalaxyDisplayMode.Unexplored_Wormholes ); //in that case, this is unscanned links
        if ( Game.Instance.Options.HasCoreShieldGenerators )
            processedOptions.Add( GalaxyDisplayMode.DetectedCoreShieldGenerators ); //hacky hacky, but it's ok for now
        if ( Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.BrokenGolemsEasy ) ||
            Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.BrokenGolemsModerate ) ||
            Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.BrokenGolemsHard ) ||
            Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.BotnetGolemEasy ) ||
            Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.BotnetGolemModerate ) ||
            Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.BotnetGolemHard ) ) //hacky hacky, but it's ok for now
            processedOptions.Add( GalaxyDisplayMode.DetectedBrokenGolems );
        if ( Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.SpirecraftEasy ) || Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.SpirecraftModerate ) || Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.SpirecraftHard ) ) //hacky hacky, but it's ok for now
            processedOptions.Add( GalaxyDisplayMode.DetectedAsteroids );
        if ( Game.Instance.Options.GetHasPlot( AIPlot.EXP2_Subroutines ) )
        {
            processedOptions.Add( GalaxyDisplayMode.Detected_Hybrids );
            processedOptions.Add( GalaxyDisplayMode.Detected_HybridFacilities );
        }
        if ( OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers() )
        {
            processedOptions.Add( GalaxyDisplayMode.Champions );
            processedOptions.Add( GalaxyDisplayMode.Nebula_Wormholes );
        }
        if ( Game.Instance.Options.GetHasMinorFaction( AIMinorFaction.ExodianBlade ) )
            processedOptions.Add( GalaxyDisplayMode.DistanceToHiddenExodianBlade );

        // The two custom modes are always added last, after all conditional entries.
        processedOptions.Add( GalaxyDisplayMode.Custom );
        processedOptions.Add( GalaxyDisplayMode.CustomShipType );

        for ( int i = 0; i < processedOptions.Count; i++ )
        {
            // Each label is looked up by the enum value's name.
            Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ChangeGalaxyDisplay, processedOptions[i], null, Language.CurrentGalaxyDisplay.GetValue( processedOptions[i].ToString() ) ) );
        }

        Game.Instance.PopupListbox.RecalculateBounds();
        Game.Instance.PopupListbox.EndAddingItems( WindowOpeningPoint, false );
    }
    public void ShowGalaxyFilterContextMenu( ZenmevelPoint WindowOpeningPoint )
    {
        Game.Instance.PopupListbox.StartAddingItems( Language.MMapFilters, false, null );
        // This walks the filter enum by integer value from AllUnits up to 9, one popup row for
        // each, with each label looked up by name.
        for ( GalaxyDisplayFilter i = GalaxyDisplayFilter.AllUnits; (int)i < 10; i++ )
        {
            Game.Instance.PopupListbox.AddItem( new GameListboxItem( ListboxItemType.ChangeGalaxyFilter, i, null, Language.CurrentGalaxyDisplayFilter.GetValue( i.ToString() ) ) );
        }

        Game.Instance.PopupListbox.RecalculateBounds();
        Game.Instance.PopupListbox.EndAddingItems( WindowOpeningPoint, false );
    }
    #endregion
    #region Singleton
    //the main singleton of this class that nearly everything else works off of
    public static ContextMenuWindow Instance = new ContextMenuWindow();
    #endregion
    #endregion
}
/// <summary>
/// One row in the context menu. The window calls HandleClick when it is clicked,
/// GetStringForDisplay to get its button text, and HandleMouseover while the mouse is over it,
/// which does nothing by default.
/// </summary>
public abstract class ContextMenuItem
{
    public abstract void HandleClick( ContextMenuClickData ClickData );

    public abstract string GetStringForDisplay();

    public virtual void HandleMouseover()
    {
    }

    protected ContextMenuItem()
    {
    }
}
/// <summary>
/// A menu that fills the window's button set from its own state. The window calls PopulateButtonSet
/// each frame while the set is active, with ForceFullRefresh true only on its first frame.
/// ExplanationBuffer supplies the text shown above the buttons.
/// </summary>
public abstract class ContextMenuItemSet
{
    public abstract bool Refresh( bool ForceFullRefresh );
    public abstract void PopulateButtonSet( ZenmevelButtonSet<ContextMenuItem> ButtonSet, bool ForceFullRefresh );

    /// <summary>
    /// The list is built on first use and the same instance is returned afterwards, so a change a
    /// caller makes to it is seen by all callers.
    /// </summary>
    public static List<ContextMenuItemSet> GetInstances()
    {
        if ( instances == null )
        {
            instances = new List<ContextMenuItemSet>();
            instances.Add( TopLevelContextMenuItemSet.Instance );
            instances.Add( GiveResourcesContextMenuItemSet.Instance );
            instances.Add( SwitchGalaxyLayoutMenuItemSet.Instance );
            instances.Add( MapButtonContextMenuItemSet.Instance );
            instances.Add( GenericForegroundObjectTopLevelContextMenuItemSet.Instance );
            instances.Add( SpecialUnloadContextMenuItemSet.Instance );
            instances.Add( SpecialMoveContextMenuItemSet.Instance );
            instances.Add( ArcPlaceContextMenuItemSet.Instance );
        }
        return instances;
    }

    /// <summary>
    /// Holds the same sets as GetInstances except MapButtonContextMenuItemSet, and is also built
    /// once and shared.
    /// </summary>
    public static List<ContextMenuItemSet> GetInstancesWithBindings()
    {
        if ( instancesWithBindings == null )
        {
            instancesWithBindings = new List<ContextMenuItemSet>();
            instancesWithBindings.Add( TopLevelContextMenuItemSet.Instance );
            instancesWithBindings.Add( GiveResourcesContextMenuItemSet.Instance );
            instancesWithBindings.Add( SwitchGalaxyLayoutMenuItemSet.Instance );
            instancesWithBindings.Add( GenericForegroundObjectTopLevelContextMenuItemSet.Instance );
            instancesWithBindings.Add( SpecialUnloadContextMenuItemSet.Instance );
            instancesWithBindings.Add( SpecialMoveContextMenuItemSet.Instance );
            instancesWithBindings.Add( ArcPlaceContextMenuItemSet.Instance );
        }
        return instancesWithBindings;
    }

    public virtual ContextMenuCheckOutsideMouseDownEventResultType CheckOutsideMouseDownEvent( ClickType ClickType )
    {
        return ContextMenuCheckOutsideMouseDownEventResultType.EventHadNoResult;
    }

    /// <summary>
    /// SubclassPreRender reads it through GetStringAndResetForNextUpdate, so text written here
    /// shows once, on the next frame it is read.
    /// </summary>
    public readonly ZenmevelCharacterDoubleBuffer ExplanationBuffer = new ZenmevelCharacterDoubleBuffer();

    public InputContext InputContext = InputContext.AnyTime;

    protected ContextMenuItemSet()
    {
    }
    private static List<ContextMenuItemSet> instances = null;
    private static List<ContextMenuItemSet> instancesWithBindings = null;
}
