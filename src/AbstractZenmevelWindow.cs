/*
 * Gives each window a list of controls placed by a layout cursor, and draws them through the
 * manager's queue each pass. The constructor registers the window with ZenmevelGUIManager; turning
 * ShouldBeDrawnNextGUIFrame on raises NeedsPreShow, and PreShow or Render, whichever runs first,
 * calls Init, which resets the layout and runs SubclassInit, where the Add methods go through
 * Place. Render handles dragging and queues RenderContent, which the manager calls back with the
 * window's screen corner to draw the toolbar text, the visible controls and then the subclass's
 * own drawing. The layout fields are shared by Place and the Begin/End calls, and the cursor is
 * set only at the first layout call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window. A subclass adds its controls in SubclassInit; each Add call places the
/// control at the layout cursor (in a column, a row, a vertical group within a row, or one of the
/// alternate contents of a unioned area) and returns it. ZenmevelGUIManager calls Render once per
/// OnGUI pass while the window is shown, and the window queues itself to be drawn in its tier.
/// </summary>
public abstract class AbstractZenmevelWindow
{
    #region Constants
    /// <summary>
    /// Inset for the start of the layout, the gap between columns, and the right and bottom padding
    /// SetFromControls adds.
    /// </summary>
    private const int MARGIN = 10;
    /// <summary>
    /// Gap left after each control in a column, row or vertical group, and between a band and the
    /// one below it.
    /// </summary>
    private const int SPACING = 4;
    /// <summary>
    /// Height reserved above the controls when ToolbarText is set, and also the strip at the top
    /// that starts a drag.
    /// </summary>
    private const int TOOLBAR_HEIGHT = 30;
    #endregion

    #region Flags and settings
    public readonly WindowOrderTier OrderTier;
    /// <summary>
    /// Place appends to this list, and RenderContent and SetFromControls walk it in that order, so
    /// controls are drawn in the order they were added.
    /// </summary>
    public readonly List<AbstractZenmevelControl> controls = new List<AbstractZenmevelControl>();
    public bool AllowsDragging = true;
    public bool IsWindowBackgroundDrawn = true;
    public bool IsPopupAndShouldPreventOtherInput = false;
    public bool IsPaletteStyleWindow = false;
    public bool CountsAsMainMenuWindow = true;
    public bool IsInterruptWindow = false;
    /// <summary>
    /// A centered-darkness window is drawn in the CenteredDarkness tier, above the others.
    /// </summary>
    public bool IsCenteredDarkness = false;
    public bool SuppressesGameHUD = false;
    public bool CanBeAutoClosed = true;
    public bool IsAlwaysOnTop = false;
    public bool IsTooltipStyleWindow = false;
    public bool AllowsTitleScreenWindowOpeningButtons = false;
    public bool AllowsSettingsButton = false;
    public bool ContainsTextbox = false;
    public bool ShouldConsumeMouseClicksWithinThemBeforeGameDoes = true;
    public bool ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = false;
    /// <summary>
    /// Render sets this true on each pass that gets past SubclassPreRender; nothing in this class
    /// clears it.
    /// </summary>
    public bool WasDrawnLastNonInterruptRepaint = false;
    /// <summary>
    /// Drawn across the top of the window; controls added after it is set start below it.
    /// </summary>
    public string ToolbarText = "";
    public FontType ToolbarTextFont = FontType.BlackBig;
    #endregion

    #region State
    /// <summary>
    /// Screen position and size; a window is 100 by 100 at the origin until something sets them.
    /// </summary>
    private Rect bounds = new Rect( 0, 0, 100, 100 );
    /// <summary>
    /// Rect is a struct, so changing the returned value does not move or resize the window.
    /// </summary>
    public Rect Bounds { get { return this.bounds; } }

    public bool HasInitialized { get; private set; }
    /// <summary>
    /// Set whenever the window goes from hidden to shown; the manager then calls PreShow before
    /// drawing it.
    /// </summary>
    public bool NeedsPreShow { get; private set; }

    private bool shouldBeDrawnNextGUIFrame = false;
    public bool ShouldBeDrawnNextGUIFrame
    {
        get { return this.shouldBeDrawnNextGUIFrame; }
        set
        {
            // Only a change from false to true raises the flag, so setting true again while
            // already shown does not make PreShow run again.
            if ( value && !this.shouldBeDrawnNextGUIFrame )
                this.NeedsPreShow = true;
            this.shouldBeDrawnNextGUIFrame = value;
        }
    }

    /// <summary>
    /// Kept from Render because RenderContent runs later, when the manager calls it, and passes
    /// this to the controls.
    /// </summary>
    private Vector3 lastMousePosition;
    private bool isBeingDragged = false;
    /// <summary>
    /// Mouse position relative to the window's top-left corner at the press, so the window keeps
    /// that grip instead of jumping to the pointer.
    /// </summary>
    private Vector2 dragOffset;
    #endregion

    protected AbstractZenmevelWindow( WindowOrderTier OrderTier )
    {
        this.OrderTier = OrderTier;
        // Every window built is added to the manager's list at construction, before any of its
        // controls exist.
        ZenmevelGUIManager.Instance.AllWindows.Add( this );
    }

    #region Subclass hooks
    protected abstract void SubclassInit();
    protected abstract void SubclassReinitializeForNewGame();
    protected virtual void SubclassPreShow()
    {
    }
    /// <summary>
    /// Runs before every draw; returning false skips drawing the window this pass.
    /// </summary>
    protected virtual bool SubclassPreRender()
    {
        return true;
    }
    /// <summary>
    /// Draws anything beyond the controls, with the window's top-left corner in screen units.
    /// </summary>
    protected virtual void SubclassCustomRender( UnityRenderer R, int WindowLeftX, int WindowTopY )
    {
    }
    /// <summary>
    /// Runs once per frame, shown or not; windows use it to decide whether they should be shown.
    /// </summary>
    public virtual void PerformPreGUILogic()
    {
    }
    public virtual void HandleKeyDown( KeyCode KeyCode, EventModifiers EventModifiers )
    {
    }
    #endregion

    #region Life cycle
    private void Init()
    {
        this.HasInitialized = true;
        // The layout is reset before SubclassInit because each Add call in it reads and moves the
        // layout cursor.
        this.ResetLayout();
        this.SubclassInit();
    }

    /// <summary>
    /// Creates the controls on first use, then lets the subclass get ready to be shown.
    /// </summary>
    public void PreShow()
    {
        if ( !this.HasInitialized )
            this.Init();
        this.NeedsPreShow = false;
        this.SubclassPreShow();
    }

    /// <summary>
    /// Does not run Init again or rebuild the controls; only the subclass's hook runs.
    /// </summary>
    public void ReinitializeForNewGame()
    {
        this.SubclassReinitializeForNewGame();
    }

    public bool GetContainsControl( AbstractZenmevelControl Control )
    {
        return this.controls.Contains( Control );
    }
    #endregion

    #region Rendering
    public void Render( Vector3 MousePosition )
    {
        // Render may be reached before PreShow, so the controls are created here too if needed.
        if ( !this.HasInitialized )
            this.Init();
        // A false here also skips drag handling and queuing, so the window neither moves nor
        // appears this pass.
        if ( !this.SubclassPreRender() )
            return;
        this.WasDrawnLastNonInterruptRepaint = true;
        this.lastMousePosition = MousePosition;
        // Dragging runs before queuing so the bounds queued below already include this event's
        // move.
        this.HandleDragging( MousePosition );
        // The manager gets its own copy of the bounds and calls RenderContent back later with the
        // window's top-left corner.
        ZenmevelGUIManager.Instance.QueueWindowDisplay( this.bounds,
            this.IsCenteredDarkness ? WindowOrderTier.CenteredDarkness : this.OrderTier,
            this.IsWindowBackgroundDrawn ? MainCameraLogic.Instance.CurrentSkin.window : AbstractZenmevelControl.NoBackgroundStyle,
            this.RenderContent, this, this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow );
    }

    private void RenderContent( int WindowLeftX, int WindowTopY )
    {
        // Controls add their childBounds to this rect's corner (GetBounds), turning
        // window-relative positions into screen ones.
        Rect parentBounds = new Rect( WindowLeftX, WindowTopY, this.bounds.width, this.bounds.height );
        // The toolbar text sits MARGIN in from both sides and 5 down, in a box TOOLBAR_HEIGHT
        // minus 5 tall.
        if ( !string.IsNullOrEmpty( this.ToolbarText ) )
            ZenmevelGUIManager.Instance.DrawTextViaRenderer( new Rect( WindowLeftX + MARGIN, WindowTopY + 5, this.bounds.width - MARGIN * 2, TOOLBAR_HEIGHT - 5 ),
                this.ToolbarText, this.ToolbarTextFont, false, false );
        for ( int i = 0; i < this.controls.Count; i++ )
        {
            AbstractZenmevelControl control = this.controls[i];
            if ( !control.IsVisible )
                continue;
            // Set just before each Render so the control can refer to the window that is drawing
            // it.
            control.LastDrawnInWindow = this;
            // Window contents are never scrolled here, so every control gets a zero scroll
            // position.
            control.Render( parentBounds, new Vector2( 0, 0 ), this.lastMousePosition );
        }
        // Runs after the controls, so the subclass's drawing goes over them.
        this.SubclassCustomRender( Game.Instance.renderer, WindowLeftX, WindowTopY );
    }

    /// <summary>
    /// A draggable window follows the mouse while the button that went down on its top strip is
    /// held.
    /// </summary>
    private void HandleDragging( Vector3 MousePosition )
    {
        if ( !this.AllowsDragging )
            return;
        // A drag starts only on a press inside the window and within TOOLBAR_HEIGHT of its top;
        // with the window at y 100, a press at y 120 starts one and a press at y 140 does not.
        if ( Event.current.type == EventType.MouseDown && this.bounds.Contains( MousePosition ) && MousePosition.y < this.bounds.y + TOOLBAR_HEIGHT )
        {
            this.isBeingDragged = true;
            this.dragOffset = new Vector2( MousePosition.x - this.bounds.x, MousePosition.y - this.bounds.y );
        }
        else if ( Event.current.type == EventType.MouseUp )
            this.isBeingDragged = false;
        else if ( this.isBeingDragged )
            this.SetPosition( MousePosition.x - this.dragOffset.x, MousePosition.y - this.dragOffset.y );
    }
    #endregion

    #region Position and size
    public void SetPosition( float X, float Y )
    {
        this.bounds.x = X;
        this.bounds.y = Y;
    }
    public void SetX( float X )
    {
        this.bounds.x = X;
    }
    public void SetY( float Y )
    {
        this.bounds.y = Y;
    }
    public void SetSize( float Width, float Height )
    {
        this.bounds.width = Width;
        this.bounds.height = Height;
    }
    public void SetWidth( float Width )
    {
        this.bounds.width = Width;
    }
    public void SetHeight( float Height )
    {
        this.bounds.height = Height;
    }
    public void CenterWindow()
    {
        // Rounded to whole units; a 500-wide window on a 1920-wide screen gets x 710.
        this.bounds.x = Mathf.Round( ( Game.Instance.ActualWidth - this.bounds.width ) / 2 );
        this.bounds.y = Mathf.Round( ( Game.Instance.ActualHeight - this.bounds.height ) / 2 );
    }
    public void FillScreen()
    {
        // Replaces the whole rect, so any earlier position and size are lost.
        this.bounds = new Rect( 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight );
    }
    /// <summary>
    /// Sizes the window to just hold its visible controls, plus the margin.
    /// </summary>
    public void SetFromControls()
    {
        float width = 0;
        float height = 0;
        // Hidden controls are left out, so the window can shrink when some are hidden.
        for ( int i = 0; i < this.controls.Count; i++ )
        {
            AbstractZenmevelControl control = this.controls[i];
            if ( !control.IsVisible )
                continue;
            width = Math.Max( width, control.childBounds.xMax );
            height = Math.Max( height, control.childBounds.yMax );
        }
        // Only one MARGIN is added because each control's xMax and yMax already include the left
        // and top margin; a control at (10,40) sized 200 by 30 gives a window 220 by 80.
        this.bounds.width = width + MARGIN;
        this.bounds.height = height + MARGIN;
    }
    /// <summary>
    /// Where tooltips for this window's controls go: just right of the window, level with its top.
    /// </summary>
    public int GetTooltipAnchorX()
    {
        return (int)this.bounds.xMax + ZenmevelGUIManager.NECESSARY_SPACE_BETWEEN_WINDOWS;
    }
    public int GetTooltipAnchorY()
    {
        // The anchor sits 30 above the window's top edge.
        return (int)this.bounds.y - 30;
    }
    #endregion

    #region Layout
    /// <summary>
    /// Layout cursor state, shared by Place and the Begin/End calls; columnMaxX is the right edge
    /// reached since the current column or band began, and layoutMaxY the lowest bottom edge of
    /// anything placed.
    /// </summary>
    private bool layoutStarted;
    private float cursorX;
    private float cursorY;
    private float columnX;
    private float columnTopY;
    private float columnMaxX;
    private float layoutMaxY;
    private bool isInRow;
    private float rowHeight;
    private bool isInVerticalGroup;
    private float groupY;
    private float groupWidth;
    private bool isInUnionedArea;
    private float unionX;
    private float unionY;

    private void ResetLayout()
    {
        // Coordinates are not touched here; clearing layoutStarted makes the next layout call
        // reset them.
        this.layoutStarted = false;
        this.isInRow = false;
        this.isInVerticalGroup = false;
        this.isInUnionedArea = false;
    }

    /// <summary>
    /// The layout starts at the first layout call, so a toolbar text set before it is left room.
    /// </summary>
    private void StartLayoutIfNeeded()
    {
        if ( this.layoutStarted )
            return;
        this.layoutStarted = true;
        this.cursorX = this.columnX = this.columnMaxX = MARGIN;
        // Starts at MARGIN, or MARGIN plus TOOLBAR_HEIGHT (40) when ToolbarText is already set.
        this.cursorY = this.columnTopY = this.layoutMaxY = MARGIN + ( string.IsNullOrEmpty( this.ToolbarText ) ? 0 : TOOLBAR_HEIGHT );
    }

    /// <summary>
    /// A vertical group takes precedence over a row, and a row over the plain column; in a column,
    /// controls 30 tall starting at y 10 land at y 10, 44 and 78.
    /// </summary>
    private T Place<T>( T Control, float Width, float Height ) where T : AbstractZenmevelControl
    {
        this.StartLayoutIfNeeded();
        float x;
        float y;
        if ( this.isInVerticalGroup )
        {
            x = this.cursorX;
            y = this.groupY;
            // Inside a group, x stays at the row's cursorX so the whole group shares one slot of
            // the row.
            this.groupY += Height + SPACING;
            this.groupWidth = Math.Max( this.groupWidth, Width );
        }
        else if ( this.isInRow )
        {
            x = this.cursorX;
            y = this.cursorY;
            // Inside a row, x advances while y stays put; the row's height is its tallest item.
            this.cursorX += Width + SPACING;
            this.rowHeight = Math.Max( this.rowHeight, Height );
        }
        else
        {
            x = this.columnX;
            y = this.cursorY;
            this.cursorY += Height + SPACING;
        }
        Control.childBounds = new Rect( x, y, Width, Height );
        // These extremes are updated in every mode, so new columns, bands and union ends clear
        // everything placed.
        this.columnMaxX = Math.Max( this.columnMaxX, x + Width );
        this.layoutMaxY = Math.Max( this.layoutMaxY, y + Height );
        this.controls.Add( Control );
        return Control;
    }

    public void BeginRow()
    {
        this.StartLayoutIfNeeded();
        this.isInRow = true;
        // An open row is not ended here, and cursorX goes back to the column's left edge.
        this.rowHeight = 0;
        this.cursorX = this.columnX;
    }

    public void EndRow()
    {
        if ( !this.isInRow )
            return;
        this.isInRow = false;
        // An empty row adds no vertical space.
        if ( this.rowHeight > 0 )
            this.cursorY += this.rowHeight + SPACING;
        this.cursorX = this.columnX;
    }

    /// <summary>
    /// Controls added until EndVerticalGroupWithinRow stack downward in one slot of the row.
    /// </summary>
    public void BeginVerticalGroupWithinRow()
    {
        this.StartLayoutIfNeeded();
        this.isInVerticalGroup = true;
        this.groupY = this.cursorY;
        this.groupWidth = 0;
    }

    public void EndVerticalGroupWithinRow()
    {
        if ( !this.isInVerticalGroup )
            return;
        this.isInVerticalGroup = false;
        this.cursorX += this.groupWidth + SPACING;
        // groupY minus the trailing SPACING, minus cursorY, is the group's stacked height; items
        // 20 and 30 tall from y 50 leave groupY at 108, giving 54.
        this.rowHeight = Math.Max( this.rowHeight, this.groupY - SPACING - this.cursorY );
    }

    /// <summary>
    /// Starts a new column to the right of everything in the current column, at the same top.
    /// </summary>
    public void EndLayoutColumnAndStartAnother()
    {
        this.StartLayoutIfNeeded();
        this.EndRow();
        // The new column starts MARGIN to the right of the widest control so far; a widest right
        // edge of 210 puts it at x 220.
        this.columnX = this.columnMaxX + MARGIN;
        this.cursorX = this.columnX;
        this.cursorY = this.columnTopY;
    }

    /// <summary>
    /// Starts a new band below everything placed so far, back at the left margin.
    /// </summary>
    public void EndLayoutHorizontalSectionAndStartAnother()
    {
        this.StartLayoutIfNeeded();
        this.EndRow();
        // columnMaxX goes back to the margin so columns in the new band are measured from scratch.
        this.columnX = this.columnMaxX = this.cursorX = MARGIN;
        this.cursorY = this.columnTopY = this.layoutMaxY + SPACING;
    }

    /// <summary>
    /// A unioned area holds several alternate contents in the same space (such as tabs); each
    /// StartNewAlternateContentForUnionedArea goes back to the area's top-left corner.
    /// </summary>
    public void BeginUnionedArea()
    {
        this.StartLayoutIfNeeded();
        // The unioned area always starts on a fresh line below any open row.
        this.EndRow();
        this.isInUnionedArea = true;
        this.unionX = this.columnX;
        this.unionY = this.cursorY;
    }

    public void StartNewAlternateContentForUnionedArea()
    {
        if ( !this.isInUnionedArea )
            return;
        this.EndRow();
        // Each alternate restarts at the area's corner with its own column width, while layoutMaxY
        // keeps growing to the tallest alternate.
        this.columnX = this.columnMaxX = this.cursorX = this.unionX;
        this.cursorY = this.columnTopY = this.unionY;
    }

    public void EndUnionedArea()
    {
        if ( !this.isInUnionedArea )
            return;
        this.EndRow();
        this.isInUnionedArea = false;
        this.columnX = this.columnMaxX = this.cursorX = this.unionX;
        // Layout continues below the tallest alternate, since layoutMaxY spans all of them.
        this.cursorY = this.columnTopY = this.layoutMaxY + SPACING;
    }
    #endregion

    #region Adding controls
    public ZenmevelButton AddButton( int Width, int Height, string Text, ZenmevelButtonClickDelegate ClickDelegate )
    {
        return this.Place( new ZenmevelButton( Text, ClickDelegate ), Width, Height );
    }

    public ZenmevelLabel AddLabel( int Width, int Height, string Text )
    {
        return this.AddLabel( Width, Height, Text, FontType.LightNormal );
    }

    public ZenmevelLabel AddLabel( int Width, int Height, string Text, FontType Font )
    {
        return this.AddLabel( Width, Height, Text, Font, false );
    }

    public ZenmevelLabel AddLabel( int Width, int Height, string Text, FontType Font, bool CenterText )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, Font );
        label.CenterText = CenterText;
        return this.Place( label, Width, Height );
    }

    public ZenmevelLabel AddAutosizedOneLineLabel( string Text )
    {
        return this.AddAutosizedOneLineLabel( Text, FontType.LightNormal );
    }

    public ZenmevelLabel AddAutosizedOneLineLabel( string Text, FontType Font )
    {
        // The label is sized to the measured width and height of its text in that font.
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer( Text, Font );
        return this.AddLabel( size.Width, size.Height, Text, Font );
    }

    public ZenmevelLabel AddAutosizedMultiLineLabel( string Text, FontType Font, int MaxWidth )
    {
        // The measurement wraps at MaxWidth, so the label's height grows with the wrapped lines.
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer( Text, Font, MaxWidth );
        return this.AddLabel( size.Width, size.Height, Text, Font );
    }

    /// <summary>
    /// The label's text is refilled through its Buffer before every draw.
    /// </summary>
    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel( int Width, int Height, FontType Font, bool CenterText )
    {
        return this.Place( new ZenmevelDoubleBufferedLabel( Font, CenterText ), Width, Height );
    }

    public ZenmevelTextbox AddTextbox( int Width, int Height, string Text )
    {
        ZenmevelTextbox textbox = new ZenmevelTextbox();
        textbox.SetText( Text );
        return this.Place( textbox, Width, Height );
    }

    public ZenmevelToggle AddToggle( int Width, int Height, string LabelText, ZenmevelToggleChangedDelegate ChangedDelegate )
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetLabelText( LabelText );
        toggle.SetChangedDelegate( ChangedDelegate );
        return this.Place( toggle, Width, Height );
    }

    /// <summary>
    /// A dropdown; each item of the expanded list is as tall as the dropdown itself.
    /// </summary>
    public ZenmevelSingleSelectDropdown<T> AddSingleSelect<T>( int Width, int Height, IEnumerable<T> Items,
        ZenmevelSingleSelectSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<T> ItemDelegate = null )
    {
        ZenmevelSingleSelectDropdown<T> dropdown = new ZenmevelSingleSelectDropdown<T>();
        dropdown.SetItemDelegate( ItemDelegate );
        dropdown.SetSelectionChangedDelegate( SelectionChangedDelegate );
        // The expanded list's item height is the dropdown's own height.
        dropdown.SetHeightPerItem( Height );
        dropdown.SetItems( Items );
        return this.Place( dropdown, Width, Height );
    }

    /// <summary>
    /// NoButtonBackgrounds draws the items' buttons without a background, for sets whose content
    /// images are the whole look.
    /// </summary>
    public ZenmevelButtonSet<T> AddButtonSet<T>( int Width, int Height, int HeightPerItem, IEnumerable<T> Items,
        ZenmevelButtonSetItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate, bool NoButtonBackgrounds = false )
    {
        ZenmevelButtonSet<T> set = new ZenmevelButtonSet<T>();
        set.SetItems( Items );
        set.SetHeightPerItem( HeightPerItem );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        set.SetItemToGUIContentDelegate( ItemToGUIContentDelegate );
        set.NoButtonBackgrounds = NoButtonBackgrounds;
        return this.Place( set, Width, Height );
    }

    public ZenmevelButtonSetSelfRender AddButtonSetSelfRender( int Width, int Height, int HeightPerItem, IEnumerable<IBoundedSelfRenderer> Items,
        ZenmevelButtonSetItemClicked<IBoundedSelfRenderer> ItemClickedDelegate )
    {
        ZenmevelButtonSetSelfRender set = new ZenmevelButtonSetSelfRender();
        set.SetItems( Items );
        set.SetHeightPerItem( HeightPerItem );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        return this.Place( set, Width, Height );
    }

    public ZenmevelButtonToggleSet<T> AddButtonToggleSet<T>( int Width, int Height, ZenmevelSize SizePerItem, IEnumerable<T> Items,
        ZenmevelButtonSetItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate )
    {
        return this.SetUpToggleSet( new ZenmevelButtonToggleSet<T>(), Width, Height, SizePerItem, Items, ItemClickedDelegate, ItemToGUIContentDelegate );
    }

    public ZenmevelButtonFileDataSet AddButtonFileDataSet( int Width, int Height, ZenmevelSize SizePerItem, IEnumerable<ZenmevelButtonFileDataSet.FileData> Items,
        ZenmevelButtonSetItemClicked<ZenmevelButtonFileDataSet.FileData> ItemClickedDelegate )
    {
        // No content delegate is given, so this set is left to present its file data itself.
        return this.SetUpToggleSet( new ZenmevelButtonFileDataSet(), Width, Height, SizePerItem, Items, ItemClickedDelegate, null );
    }

    /// <summary>
    /// Shared setup for toggle sets and their subclasses, so each Add method returns its own
    /// concrete type.
    /// </summary>
    private S SetUpToggleSet<S, T>( S Set, int Width, int Height, ZenmevelSize SizePerItem, IEnumerable<T> Items,
        ZenmevelButtonSetItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate ) where S : ZenmevelButtonToggleSet<T>
    {
        Set.SetItems( Items );
        Set.SetSizePerItem( SizePerItem );
        Set.SetItemClickedDelegate( ItemClickedDelegate );
        Set.SetItemToGUIContentDelegate( ItemToGUIContentDelegate );
        return this.Place( Set, Width, Height );
    }

    public ZenmevelButtonSpinnerSet<T> AddButtonSpinnerSet<T>( int Width, int Height, ZenmevelSize SizePerItem, IEnumerable<T> Items,
        ZenmevelButtonSpinnerClickDelegate<T> ItemClickedDelegate, ZenmevelButtonSpinnerSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate )
    {
        ZenmevelButtonSpinnerSet<T> set = new ZenmevelButtonSpinnerSet<T>();
        set.SetItems( Items );
        set.SetSizePerItem( SizePerItem );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        set.SetItemToGUIContentDelegate( ItemToGUIContentDelegate );
        return this.Place( set, Width, Height );
    }

    public ZenmevelButtonTextlineSet AddButtonTextlineSet( int Width, int Height, IEnumerable<TextLine> Items,
        ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<TextLine> ItemToGUIContentDelegate )
    {
        ZenmevelButtonTextlineSet set = new ZenmevelButtonTextlineSet();
        set.SetItems( Items );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        set.SetItemToGUIContentDelegate( ItemToGUIContentDelegate );
        return this.Place( set, Width, Height );
    }

    public ZenmevelGrid AddZenmevelGrid( int Width, int Height )
    {
        return this.Place( new ZenmevelGrid(), Width, Height );
    }
    #endregion
}
