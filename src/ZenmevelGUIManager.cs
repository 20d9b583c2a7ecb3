/*
 * Runs the immediate-mode GUI pass for the game. One shared instance tracks every registered
 * window, the expanded dropdown, the active textbox, the pending tooltip text and one deferred
 * click callback. DrawGUI is called once per GUI event: it records the incoming event, draws
 * floating controls, renders each visible window, then queues the dropdown and tooltip as tiered
 * boxes and draws every queued box from the Bottom tier down to tier 0, so lower-numbered tiers
 * end up on top. Tooltip lines gathered through AddLineToNextTooltip before DrawGUI reaches its
 * tooltip step are laid out there, and then the buffer is emptied. Other helpers query or change
 * which windows are visible, snapshot and restore that set, hit-test screen points and post chat
 * lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Primary class that handles drawing out all GUI elements, other than Floating Controls
/// </summary>
public class ZenmevelGUIManager
{
    /// <summary>
    /// Sentinel stored in InitialCharacter before any event has been captured; it is the same char
    /// that is received when a Unity event carries no character.
    /// </summary>
    public const char NoCharacterReceived = '\0';

    /// <summary>
    /// Eager single instance; the constructor is private, so every caller shares this object's
    /// window list, dropdown, textbox and tooltip state.
    /// </summary>
    public static ZenmevelGUIManager Instance = new ZenmevelGUIManager();
    /// <summary>
    /// Reset to 0 inside DrawGUI on the last OnGUI call before an actual repaint.
    /// </summary>
    public float DeltaTimeSinceLastRepaint = 0;

    public const int SCROLLBAR_WIDTH = 20;
    public const int SCROLLBAR_HEIGHT = 20;

    public const int NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW = 10;
    public const int NECESSARY_SPACE_BETWEEN_WINDOWS = 15;

    /// <summary>
    /// The bounds, in pixels, of the window that the currently expanded dropdown is in.
    /// </summary>
    public Rect ExpandedDropdownWindowBounds;

    private ZenmevelGUIManager()
    {
    }

    /// <summary>
    /// One running counter per tier value 0 through 4, shared by all callers and never reset, so an
    /// ID is never issued twice within a process.
    /// </summary>
    private static int[] NextWindowIDsByTier = new int[5];
    /// <summary>
    /// Width of each tier's ID band; IDs from different tiers cannot collide as long as a tier
    /// hands out fewer than this many.
    /// </summary>
    private const int MAX_WINDOW_IDS_PER_TIER = 1000000;
    /// <summary>
    /// Gets a perpetually unique ID for this tier of window
    /// </summary>
    /// <param name="Tier">The tier that you need a unique ID for</param>
    public static int GetNextWindowIDForTier(WindowOrderTier Tier)
    {
        // The tier's counter is offset by its band. For example, the third request for tier 2
        // finds a counter of 2 and returns 2 + 2 * 1000000 = 2000002.
        int ReturnValue = NextWindowIDsByTier[(int)Tier] +
            ((int)(Tier) * MAX_WINDOW_IDS_PER_TIER);

        //Window ids must be unique per the Unity GUI system, hence this
        NextWindowIDsByTier[(int)Tier]++;
        // The counter was incremented before returning, so the next call for the same tier gets
        // the following number.
        return ReturnValue;
    }

    public void EnsureSkinIsSet(GUISkin Skin)
    {
        // Both checks are needed: the cached skin alone would miss a case where other code has
        // assigned GUI.skin since the last call, and that case is restored here.
        if (this.lastSkinSet != Skin ||
            GUI.skin != Skin)
        {
            GUI.skin = Skin;
            this.lastSkinSet = Skin;
        }
    }


    /// <summary>
    /// Read by ShowLastShownWindowOrThis, which prefers this window over its argument when it is
    /// not null.
    /// </summary>
    public AbstractZenmevelWindow LastShownWindow = null;

    /// <summary>
    /// Queues the window so that it will become visible on the next GUI frame
    /// </summary>
    public void ShowWindow(AbstractZenmevelWindow Window)
    {
        // A null window is ignored rather than raising an error, which lets callers pass optional
        // windows straight through.
        if (Window == null)
            return;
        Window.ShouldBeDrawnNextGUIFrame = true;
    }
    public void ShowLastShownWindowOrThis(AbstractZenmevelWindow Window)
    {
        // Only one window is flagged: the remembered one if there is one, otherwise the argument.
        if (LastShownWindow != null)
            LastShownWindow.ShouldBeDrawnNextGUIFrame = true;
        else
            Window.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Snapshot filled by PushCurrentVisibleWindowSet and consumed by
    /// PopAndShowLastPushedWindowSet; it holds one level only, so a second push replaces the first.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> lastPushedWindowSet = new List<AbstractZenmevelWindow>();
    /// <summary>
    /// Records every window currently flagged for drawing. Nothing is hidden here; callers usually
    /// hide windows afterwards and later restore them through the matching pop.
    /// </summary>
    public void PushCurrentVisibleWindowSet()
    {
        lastPushedWindowSet.Clear();
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame)
                lastPushedWindowSet.Add(Window);
        }
    }
    /// <summary>
    /// Reshows each snapshotted window but does not hide windows that were opened in between. The
    /// snapshot is cleared afterwards, so a second pop without a push does nothing.
    /// </summary>
    public void PopAndShowLastPushedWindowSet()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < lastPushedWindowSet.Count; i++)
        {
            Window = lastPushedWindowSet[i];
            this.ShowWindow(Window);
        }
        lastPushedWindowSet.Clear();
    }
    public void HideAllWindows()
    {
        this.HideAllWindows(false);
    }
    /// <summary>
    /// Windows that refuse auto-closing stay open unless the force flag is set. The expanded
    /// dropdown and the active textbox are closed in either case.
    /// </summary>
    public void HideAllWindows(bool ReallyForceCloseEverything)
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame &&
                (Window.CanBeAutoClosed || ReallyForceCloseEverything))
            {
                Window.ShouldBeDrawnNextGUIFrame = false;
            }
        }
        this.CloseExpandedDropdownAndActiveTextbox();
    }
    /// <summary>
    /// Unlike HideAllWindows, this hides only interrupt windows, ignores CanBeAutoClosed, and
    /// leaves the dropdown and textbox alone.
    /// </summary>
    public void HideAnyVisibleInterruptWindows()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame && Window.IsInterruptWindow)
            {
                Window.ShouldBeDrawnNextGUIFrame = false;
            }
        }
    }
    /// <summary>
    /// True as soon as any visible window is flagged as an input-blocking popup; the list order
    /// does not matter.
    /// </summary>
    public bool GetIsPopupBlockingOtherInput()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame && Window.IsPopupAndShouldPreventOtherInput)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Master switch checked first in DrawGUI and GetIsPointWithinAShownWindow; when false, nothing
    /// is drawn and no point counts as inside the GUI.
    /// </summary>
    public bool ShouldRenderAnyGUI = true;

    /// <summary>
    /// Affects both drawing and hit-testing of FloatingControls. Drawing also requires that no
    /// darkness or interrupt window is open, but hit-testing checks only this flag.
    /// </summary>
    private bool shouldShowFloatingControls = true;
    public void HideFloatingControls()
    {
        this.shouldShowFloatingControls = false;
    }
    public void ShowFloatingControls()
    {
        this.shouldShowFloatingControls = true;
    }

    /// <summary>
    /// Controls drawn against the whole screen before any window. They are tested last in
    /// GetIsPointWithinAShownWindow, using each control's childBounds.
    /// </summary>
    public List<AbstractZenmevelControl> FloatingControls = new List<AbstractZenmevelControl>();
    /// <summary>
    /// The registry every visibility query, hide and reshow helper walks through. DrawGUI renders
    /// these windows in list order, so a later entry draws over an earlier one.
    /// </summary>
    public List<AbstractZenmevelWindow> AllWindows = new List<AbstractZenmevelWindow>();
    private GUISkin lastSkinSet = null;
    /// <summary>
    /// Updated only when an open dropdown is closed through CloseExpandedDropdownAndActiveTextbox.
    /// </summary>
    public DateTime LastDropdownExpandedChangedTime = DateTime.Now;
    /// <summary>
    /// Cleared at the start of DrawGUI when the window it was last drawn in is no longer flagged
    /// for drawing, so a textbox hidden along with its window stops being active.
    /// </summary>
    public AbstractZenmevelControl ActiveTextbox = null;
    public AbstractZenmevelControl ExpandedDropdown = null;
    /// <summary>
    /// Set during DrawGUI to whether the dropdown popup was rendered in that pass.
    /// AddLineToNextTooltip reads it to reject ordinary tooltip lines while a dropdown is showing.
    /// </summary>
    public bool RenderedExpandedDropdownLastFrame = false;
    /// <summary>
    /// Tooltip being gathered for the current pass. The Next fields are copied into the Current
    /// fields when the tooltip is laid out, and the text is reset to empty at the end of every
    /// DrawGUI.
    /// </summary>
    private string NextToolTipText = "";
    private FontType NextToolTipFont = FontType.LightNormal;
    private int NextToolTipAnchorX = 0;
    private int NextToolTipAnchorY = 0;

    /// <summary>
    /// The Current tooltip fields are what TooltipWindowFunctionCall draws. Context-menu placement
    /// overwrites the anchor values here and leaves the Next values untouched.
    /// </summary>
    private string CurrentToolTipText = "";
    private FontType CurrentToolTipFont = FontType.LightNormal;
    private int CurrentToolTipAnchorX = 0;
    private int CurrentToolTipAnchorY = 0;

    /// <summary>
    /// The event type, key and character as they were when DrawGUI began, saved before any window
    /// can mark the event as used.
    /// </summary>
    public UnityEngine.EventType InitialEventType = UnityEngine.EventType.Ignore;
    public KeyCode InitialKeyCode = KeyCode.None;
    public char InitialCharacter = NoCharacterReceived;

    /// <summary>
    /// Placement of the tooltip box, recomputed during any pass that shows a tooltip and then
    /// passed to the queued tooltip window.
    /// </summary>
    private Rect tooltipWindowBoxBounds = new Rect(-1, -1, -1, -1);

    /// <summary>
    /// Zero scroll offset handed to every floating control's Render call.
    /// </summary>
    private readonly UnityEngine.Vector2 FloatingControlsScrollArea = new Vector2(0, 0);

    /// <summary>
    /// The four tier lists are filled together the first time DrawGUI runs. An empty bottom list is
    /// the marker that the filling has not happened yet.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> bottomLayerWindows = new List<AbstractZenmevelWindow>();
    private readonly List<AbstractZenmevelWindow> popupWindows = new List<AbstractZenmevelWindow>();
    private readonly List<AbstractZenmevelWindow> psuedoTooltipWindows = new List<AbstractZenmevelWindow>();
    private readonly List<AbstractZenmevelWindow> interruptWindows = new List<AbstractZenmevelWindow>();

    /// <summary>
    /// Tooltip-style windows never count. Each flag, when false, also excludes visible windows of
    /// that category. For example, (false, true, true) ignores palette-style windows but counts
    /// windows that allow title-screen or settings buttons.
    /// </summary>
    public bool GetHasOpenWindow(bool IncludePaletteStyleWindows, bool IncludeWindowsThatAllowTitleScreenWindowOpeningButtons, bool IncludeWindwosThatAllowSettingsButton)
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame &&
                !Window.IsTooltipStyleWindow &&
                (IncludePaletteStyleWindows || !Window.IsPaletteStyleWindow) &&
                (IncludeWindowsThatAllowTitleScreenWindowOpeningButtons || !Window.AllowsTitleScreenWindowOpeningButtons) &&
                (IncludeWindwosThatAllowSettingsButton || !Window.AllowsSettingsButton))
            {
                return true;
            }
        }
        return false;
    }
    public bool GetHasOpenInterruptWindow()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame && Window.IsInterruptWindow)
            {
                return true;
            }
        }
        return false;
    }
    public bool GetHasOpenDarknessWindow()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame && Window.IsCenteredDarkness)
            {
                return true;
            }
        }
        return false;
    }
    public bool GetHasOpenTextboxWindow()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (!Window.ShouldBeDrawnNextGUIFrame)
                continue;
            if (Window.ContainsTextbox)
                return true;
            // A window with no declared textbox still counts if it holds the currently active
            // textbox control.
            if (Instance.ActiveTextbox != null && Window.GetContainsControl(Instance.ActiveTextbox))
                return true;
        }
        return false;
    }
    public bool GetHasOpenGameHUDSuppressingWindow()
    {
        // A disabled HUD is reported as suppressed even when no window is open.
        if (!Game.Instance.IsHUDEnabled)
            return true;

        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame && Window.SuppressesGameHUD)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Each visible window gets a false then true assignment on its flag and ends up still visible;
    /// windows that were hidden are not touched.
    /// </summary>
    public void ReOpenOpenWindows()
    {
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (Window.ShouldBeDrawnNextGUIFrame)
            {
                Window.ShouldBeDrawnNextGUIFrame = false;
                Window.ShouldBeDrawnNextGUIFrame = true;
            }
        }
    }
    /// <summary>
    /// Returns whether the specified point (in GUI coordinates, with 0,0 at the top left) is within a window that should receive mouse clicks, even if the game backdrop also wants it
    /// </summary>
    public bool GetIsPointWithinAShownWindow(Vector2 Point)
    {
        // The checks run in order: visible windows that consume clicks, then the expanded
        // dropdown's popup area, then visible floating controls. The first hit returns true.
        if (!this.ShouldRenderAnyGUI)
            return false;

        AbstractZenmevelWindow Window;
        AbstractZenmevelControl Control;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            if (!Window.ShouldBeDrawnNextGUIFrame)
                continue;
            
            // Visible windows that do not claim clicks are skipped even when the point lies inside
            // them, so the game still receives those clicks.
            if (!Window.ShouldConsumeMouseClicksWithinThemBeforeGameDoes)
                continue;

            if (Window.Bounds.Contains(Point)) return true;
        }
        // The dropdown popup can extend past its window's bounds, so its last drawn content area
        // is tested on its own.
        if (ExpandedDropdown != null && ExpandedDropdown.GetLastPopupContentBounds().Contains(Point))
        {
            return true;
        }

        if (!this.shouldShowFloatingControls)
            return false;

        for (int i = 0; i < this.FloatingControls.Count; i++)
        {
            Control = this.FloatingControls[i];
            if (!Control.IsVisible)
                continue;
            
            if (Control.childBounds.Contains(Point)) return true;
        }
        return false;
    }
    /// <summary>
    /// Returns whether the specified point (in GUI coordinates, with 0,0 at the top left) is within a window that should receive mouse clicks, even if the game backdrop also wants it
    /// </summary>
    public bool GetIsZenmevelPointWithinAShownWindow(ZenmevelPoint ZenmevelPoint)
    {
        // ZenmevelPoint coordinates are used as GUI coordinates unchanged, with 0,0 at the top
        // left.
        return GetIsPointWithinAShownWindow(new Vector2(ZenmevelPoint.X, ZenmevelPoint.Y));
    }
    public void CloseExpandedDropdownAndActiveTextbox()
    {
        // The timestamp is only refreshed when a dropdown was actually open; the two fields are
        // cleared either way.
        if (ExpandedDropdown != null) Instance.LastDropdownExpandedChangedTime = DateTime.Now;
        ExpandedDropdown = null;
        ActiveTextbox = null;
    }

    public void AddLineToNextTooltip(string Line, TooltipLinePriorityType PriorityType)
    {
        // The three shorter overloads fill in the LightNormal font and/or a 0,0 anchor. A 0,0
        // anchor is what DrawGUI treats as "place near the cursor".
        this.AddLineToNextTooltip(Line, FontType.LightNormal, PriorityType, 0, 0);
    }
    public void AddLineToNextTooltip(string Line, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY)
    {
        this.AddLineToNextTooltip(Line, FontType.LightNormal, PriorityType, AnchorX, AnchorY);
    }
    public void AddLineToNextTooltip(string Line, FontType Font, TooltipLinePriorityType PriorityType)
    {
        this.AddLineToNextTooltip(Line, Font, PriorityType, 0, 0);
    }
    public void AddLineToNextTooltip(string Line, FontType Font, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY)
    {
        // Non-dropdown lines are first-come: once any text is queued for this pass, later ordinary
        // lines are dropped. Dropdown item lines are always appended.
        if (PriorityType != TooltipLinePriorityType.DropdownItem &&
            NextToolTipText != null &&
            NextToolTipText != "")
            return;

        // While a dropdown was rendered in the previous pass, only its own item lines may build
        // the tooltip.
        if (PriorityType != TooltipLinePriorityType.DropdownItem &&
            RenderedExpandedDropdownLastFrame)
            return;

        // Empty lines are ignored. Whitespace-only lines are accepted, but DrawGUI shows no
        // tooltip unless the combined text has a non-whitespace character.
        if (Line == "")
            return;

        // Font and anchor come from the last accepted line, so a block of appended dropdown lines
        // uses the settings of its final line.
        NextToolTipFont = Font;
        NextToolTipAnchorX = AnchorX;
        NextToolTipAnchorY = AnchorY;

        if (NextToolTipText == null || NextToolTipText.Length == 0)
        {
            NextToolTipText = Line;
        }
        else
        {
            // For example, the dropdown lines "A" then "B" produce "A\nB".
            NextToolTipText = NextToolTipText + '\n' + Line;
        }
    }

    /// <summary>
    /// Measured in DrawGUI before the tooltip is queued, then read by TooltipWindowFunctionCall
    /// when the queued tooltip is drawn later in the same pass.
    /// </summary>
    private ZenmevelSize tooltipSize;
    /// <summary>
    /// Draw callback for the queued tooltip box. Its arguments are the box's left and top edges,
    /// and the text is inset by the same 6 pixel margin that DrawGUI added around the measured
    /// size.
    /// </summary>
    private void TooltipWindowFunctionCall(int WindowLeftX, int WindowTopY)
    {
        // The renderer is created here on demand, as it is in DrawGUI, so drawing does not depend
        // on setup order.
        if (Game.Instance.renderer == null)
            Game.Instance.renderer = new UnityRenderer();
        if (CurrentToolTipText != null &&
            CurrentToolTipText != "" &&
            ContainsNonWhitespace(CurrentToolTipText))
        {
            Game.Instance.renderer.DrawGUIText(CurrentToolTipText,
                        WindowLeftX + 6,
                        WindowTopY + 6,
                        tooltipSize.Width,
                        tooltipSize.Height,
                        Color.white,
                        CurrentToolTipFont);
        }
    }

    /// <summary>
    /// Only space, newline and tab count as blank, so a string holding just "\r" counts as having
    /// content.
    /// </summary>
    private bool ContainsNonWhitespace(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            switch (text[i])
            {
                case ' ':
                case '\n':
                case '\t':
                    continue;
                default:
                    return true;
            }
        }
        return false;
    }
    
    //Convenience methods for common GUI rendering needs
    public void DrawTextViaRenderer(Rect Bounds, string Text, FontType FontType, bool CenterHorizontally, bool CenterVertically)
    {
        // Default overload that draws in ColorMath.AlmostWhite.
        this.DrawTextViaRenderer(Bounds, Text, FontType, CenterHorizontally, CenterVertically, ColorMath.AlmostWhite);
    }
	/// <summary>
	/// The text is measured first so that it can be centered. Horizontally, bounds x 100 and width
	/// 200 with text 50 wide give startX = round(100 + 75) = 175. The full bounds width and height
	/// are still passed to the renderer.
	/// </summary>
	public void DrawTextViaRenderer(Rect Bounds, string Text, FontType FontType, bool CenterHorizontally, bool CenterVertically, Color Inner)
    {
        ZenmevelSize size = Game.Instance.renderer.MeasureGUIText(Text, FontType);

        int startX;
        if (CenterHorizontally) startX = (int)Mathf.Round(Bounds.x + (Bounds.width - size.Width) / 2);
        else startX = (int)Mathf.Round(Bounds.x);

        int startY;
        if (CenterVertically) startY = (int)Mathf.Round(Bounds.y + (Bounds.height - size.Height) / 2);
        else startY = (int)Mathf.Round(Bounds.y);

        Game.Instance.renderer.DrawGUIText(Text, startX, startY, Bounds.width, Bounds.height, Inner, FontType);
    }
    public ZenmevelSize MeasureTextViaRenderer(string Text, FontType FontType)
    {
        return Game.Instance.renderer.MeasureGUIText(Text, FontType);
    }
    /// <summary>
    /// MaxWidth is the wrapping width handed to the renderer, and the result reports the wrapped
    /// size.
    /// </summary>
    public ZenmevelSize MeasureTextViaRenderer(string Text, FontType FontType, int MaxWidth)
    {

        return Game.Instance.renderer.MeasureGUIText(Text, MaxWidth, FontType);
    }

    /// <summary>
    /// Highest tier value that may still see the real event while a dropdown holds attention. Tiers
    /// numbered above it are drawn while the event is marked Used.
    /// </summary>
    private WindowOrderTier LowestTierThatMayHandleTheEvent = WindowOrderTier.Bottom;
    /// <summary>
    /// The real event type saved before it is temporarily replaced with Used, and restored partway
    /// through the tiered drawing.
    /// </summary>
    private UnityEngine.EventType EventTypeToHandle = EventType.Used;
    
    /// <summary>
    /// Called for every GUI event. The order matters: the event is captured before windows can
    /// consume it, windows render and queue boxes before the dropdown and tooltip are decided, and
    /// the queued click delegate runs only after all drawing.
    /// </summary>
    public void DrawGUI()
    {
        if (!ShouldRenderAnyGUI)
            return;

        if (ActiveTextbox != null)
        {
            // A textbox whose last window is unknown stays active; only one whose window is known
            // to be hidden is dropped.
            if (ActiveTextbox.LastDrawnInWindow != null && !ActiveTextbox.LastDrawnInWindow.ShouldBeDrawnNextGUIFrame)
                ActiveTextbox = null;
        }

        this.InitialEventType = UnityEngine.Event.current.type;
        this.InitialKeyCode = UnityEngine.Event.current.keyCode;
        this.InitialCharacter = UnityEngine.Event.current.character;
       
        // Boxes left from an earlier pass are discarded so that only boxes queued during this pass
        // are drawn.
        QueuedWindows.Clear();
        
        Vector3 mousePosition = (Vector3)Event.current.mousePosition;

        // Computed once and reused, so floating controls, window rendering and dropdown
        // eligibility all see the same interrupt state.
        bool hasOpenInterruptWindow = this.GetHasOpenInterruptWindow();

        //Draw the FloatingControls
        if (this.shouldShowFloatingControls && 
            !this.GetHasOpenDarknessWindow() &&
            !hasOpenInterruptWindow)
        {
            // Floating controls are laid out against the whole screen and get the shared zero
            // scroll offset.
            Rect fullScreenBox = new Rect(0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight);
            for (int i = 0; i < FloatingControls.Count; i++)
            {
                var control = FloatingControls[i];
                if (control.IsVisible)
                    control.Render(fullScreenBox, FloatingControlsScrollArea, mousePosition);
            }
        }
        
        // Runs once, on the first DrawGUI. The permanent button windows are created first if none
        // exist yet, so their instances can be listed.
        if (bottomLayerWindows.Count == 0)
        {
            //make sure the permanent buttons are there
            if (GameButtonWindow.Instances.Count == 0) GameButtonWindow.Initialize();

            bottomLayerWindows.Add(AlertsWindow.Instance);
            bottomLayerWindows.Add(MessagesWindow.Instance);
            bottomLayerWindows.Add(ResourceWindow.Instance);
            bottomLayerWindows.Add(PlanetarySummaryWindow.Instance);
            foreach (var item in GameButtonWindow.Instances)
                bottomLayerWindows.Add(item);
            bottomLayerWindows.Add(GameSmallButtonWindow.Instance);
            bottomLayerWindows.Add(SelectionDescriptionWindow.Instance);
            bottomLayerWindows.Add(LobbyOptions.Instance);
            bottomLayerWindows.Add(LobbyPlayer.Instance);

            popupWindows.Add(InGameStatsWindow.Instance);
            popupWindows.Add(UnitTypeSelectionWindow.Instance);
            popupWindows.Add(InGameMenu.Instance);
            popupWindows.Add(SaveGameMenu.Instance);
            popupWindows.Add(SettingsMenu.Instance);
            popupWindows.Add(InputBindingsMenu.Instance);
            popupWindows.Add(ChatPopup.Instance);
            popupWindows.Add(TextboxInputPopup.Instance);
            popupWindows.Add(PlanetNotesWindow.Instance);
            popupWindows.Add(PerPlayerControlsWindow.Instance);
            popupWindows.Add(ProfileMenu.Instance);
            popupWindows.Add(EditProfileWindow.Instance);
            popupWindows.Add(DirectConnectWindow.Instance);
            popupWindows.Add(FindLANGameWindow.Instance);
            popupWindows.Add(LoadGameMenu.Instance);
            popupWindows.Add(UpdateProgress.Instance);
            popupWindows.Add(LicenseKeysWindow.Instance);
            popupWindows.Add(ContextMenuWindow.Instance);
            
            psuedoTooltipWindows.Add(BonusShipTypeDetailWindow.Instance);
            psuedoTooltipWindows.Add(PlanetarySummaryItemDetailWindow.Instance);
            psuedoTooltipWindows.Add(ShipDetailWindow.Instance);
            psuedoTooltipWindows.Add(BuyTypeDetailWindow.Instance);
            psuedoTooltipWindows.Add(TechTypeDetailWindow.Instance);
            psuedoTooltipWindows.Add(PlanetDetailWindow.Instance);
         
            interruptWindows.Add(ConfirmPopup.Instance);
            interruptWindows.Add(ConnectionStatusWindow.Instance);
            interruptWindows.Add(Popup.Instance);
            interruptWindows.Add(LoadingWindow.Instance);
        }

        // Per-window logic runs once per real repaint, not on every Layout or input event that
        // also goes through OnGUI.
        if (Game.IsLastOnGUICallBeforeActualRepaint)
        {
            LoadingWindow.Instance.PerformPreGUILogic();
            LobbyPlayer.Instance.PerformPreGUILogic();
            LobbyOptions.Instance.PerformPreGUILogic();
            BonusShipTypeDetailWindow.Instance.PerformPreGUILogic();
            AlertsWindow.Instance.PerformPreGUILogic();
            MessagesWindow.Instance.PerformPreGUILogic();
            PlanetarySummaryWindow.Instance.PerformPreGUILogic();
            PlanetarySummaryItemDetailWindow.Instance.PerformPreGUILogic();
            ResourceWindow.Instance.PerformPreGUILogic();
            SelectionDescriptionWindow.Instance.PerformPreGUILogic();
            ShipDetailWindow.Instance.PerformPreGUILogic();
            BuyTypeDetailWindow.Instance.PerformPreGUILogic();
            TechTypeDetailWindow.Instance.PerformPreGUILogic();
            PlanetDetailWindow.Instance.PerformPreGUILogic();
            ManagePlayersMenu.Instance.PerformPreGUILogic();
            ContextMenuWindow.Instance.PerformPreGUILogic();
            MessageLogButtonWindow.Instance.PerformPreGUILogic();
            GalaxyMapHelperWindow.Instance.PerformPreGUILogic();

            // Each button window instance is included, however many the initialization created.
            for (int i = 0; i < GameButtonWindow.Instances.Count; i++)
            {
                GameButtonWindow gb = GameButtonWindow.Instances[i];
                gb.PerformPreGUILogic();
            }

            GameSmallButtonWindow.Instance.PerformPreGUILogic();
            MainMenu.Instance.PerformPreGUILogic();
        }

        bool allowedToShowAlwaysOnTopWindows = true;
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            // On the first OnGUI call of a frame with no interrupt window open, every window's
            // flag is cleared and set again only by rendering. While an interrupt window is open,
            // the flags keep their earlier values.
            if (Game.IsFirstOnGUICallOfGUIFrame)
            {
                if (!hasOpenInterruptWindow)
                    Window.WasDrawnLastNonInterruptRepaint = false;
            }
            // While an interrupt window is open, only interrupt windows render, and everything
            // else stays hidden for that pass.
            if (Window.ShouldBeDrawnNextGUIFrame && (!hasOpenInterruptWindow || Window.IsInterruptWindow))
            {
                if (Window.NeedsPreShow)
                    Window.PreShow();
                // Each window is kept so that at least 30 pixels of its top-left corner stay on
                // screen. With ActualHeight 1080, a window at y 1200 is moved to y 1050, and one
                // at y -40 is moved to 0.
                if (Window.Bounds.y < 0)
                    Window.SetY(0);
                else if (Window.Bounds.y > Game.Instance.ActualHeight - 30)
                    Window.SetY(Game.Instance.ActualHeight - 30);
                if (Window.Bounds.x < 0)
                    Window.SetX(0);
                else if (Window.Bounds.x > Game.Instance.ActualWidth - 30)
                    Window.SetX(Game.Instance.ActualWidth - 30);
                Window.Render(mousePosition);
                
                // The saved type is checked because Render may already have marked the event Used.
                // The key code is still read from the live event.
                if (this.InitialEventType == EventType.KeyDown && Event.current.keyCode != KeyCode.None)
                {
                    Window.HandleKeyDown(Event.current.keyCode, Event.current.modifiers);
                }
                // Any always-on-top window that is rendered suppresses both the expanded dropdown
                // and the tooltip for this pass.
                if (Window.IsAlwaysOnTop)
                    allowedToShowAlwaysOnTopWindows = false;
            }
        }

        // During an interrupt, a dropdown stays open only if it was last drawn inside an interrupt
        // window.
        bool shouldHaveExpandedDropdown = this.ExpandedDropdown != null &&
            (!hasOpenInterruptWindow || this.ExpandedDropdown.LastDrawnInWindow.IsInterruptWindow) &&
            allowedToShowAlwaysOnTopWindows;
        bool shouldShowTimedTooltip = this.NextToolTipText != null &&
            this.ContainsNonWhitespace(this.NextToolTipText) &&
            allowedToShowAlwaysOnTopWindows;

        if (shouldHaveExpandedDropdown)
        {
            this.RenderedExpandedDropdownLastFrame = true;
            ExpandedDropdown.RenderPopupContent();
        }
        else
        {
            this.RenderedExpandedDropdownLastFrame = false;
        }

        // The tooltip is laid out in four steps: copy the pending values, choose an anchor
        // (cursor, caller anchor, or beside a context menu), measure with a width limit that may
        // be widened, then pull the box back on screen and away from the cursor.
        if (shouldShowTimedTooltip)
        {
            CurrentToolTipText = NextToolTipText;
            CurrentToolTipFont = NextToolTipFont;
            CurrentToolTipAnchorX = NextToolTipAnchorX;
            CurrentToolTipAnchorY = NextToolTipAnchorY;

            if (Game.Instance.renderer == null)
                Game.Instance.renderer = new UnityRenderer();

            // A 0,0 anchor means the caller gave no position. Caller-anchored tooltips keep the
            // right-to-left default with no side limit (-1).
            bool isCustomPositioned = CurrentToolTipAnchorX != 0 || CurrentToolTipAnchorY != 0;
            bool rightToLeftCustomOnly = true;
            int remainingSpaceOnThatSide = -1;
            int numCharactersToUse;

            

            //If CurrentToolTipAnchorX & CurrentToolTipAnchorY are 0, assume it is a default tooltip and place it near the cursor.
            //otherwise, use the values set to set locations

            if (!isCustomPositioned)
            {
                //see if this is for the context menu. if it is, offset it off to the left or right
                bool isContextMenu = false;
                Rect parentWindowRect = ZenmevelRectangle.UnityRect_Empty;
                // A tooltip shown while the cursor is over the expanded dropdown's window, or over
                // a visible context menu, is placed beside that window instead of under the
                // cursor.
                if (ExpandedDropdown != null && ExpandedDropdownWindowBounds.Contains(mousePosition))
                {
                    isContextMenu = true;
                    parentWindowRect = this.ExpandedDropdownWindowBounds;
                }
                else if (ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame &&
                    ContextMenuWindow.Instance.Bounds.Contains(mousePosition))
                {
                    isContextMenu = true;
                    parentWindowRect = ContextMenuWindow.Instance.Bounds;
                }

                if (isContextMenu)
                {
                    isCustomPositioned = true;

                    // The tooltip goes on the side with more room. With width 1920 and a parent
                    // spanning x 1500 to 1700, left room is 1490 and right room is 210, so it goes
                    // left with anchor x 1495.
                    int remainingSpaceOnLeft = (int)parentWindowRect.x - ZenmevelGUIManager.NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW; //until 0
                    int remainingSpaceOnRight = Game.Instance.ActualWidth -
                        ZenmevelGUIManager.NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW -
                        (int)parentWindowRect.xMax; //until game width - right margin
                    if (remainingSpaceOnRight > remainingSpaceOnLeft)
                    {
                        this.CurrentToolTipAnchorX = (int)parentWindowRect.xMax + 5;
                        rightToLeftCustomOnly = false;

                        remainingSpaceOnThatSide = remainingSpaceOnRight;
                    }
                    else
                    {
                        this.CurrentToolTipAnchorX = (int)parentWindowRect.x - 5;
                        rightToLeftCustomOnly = true;

                        remainingSpaceOnThatSide = remainingSpaceOnLeft;
                    }
                    // Vertically the tooltip follows the cursor even when it is placed beside a
                    // context menu.
                    this.CurrentToolTipAnchorY = (int)mousePosition.y;
                }
            }

            if (isCustomPositioned)
            {
                // Right-to-left boxes start 256 pixels to the left of the anchor, enough for the
                // 250 pixel base width plus margin; for anchor 1495 that gives x 1239.
                if (rightToLeftCustomOnly)
                    this.tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - 250 - 6;//because we are going back 12, for the margins I'm going to need around the text, thus the + 6 and -6
                else
                    this.tooltipWindowBoxBounds.x = CurrentToolTipAnchorX;
                this.tooltipWindowBoxBounds.y = CurrentToolTipAnchorY + 30;
                // The base width limit is 250, reduced to the room on the chosen side when that
                // room is known and smaller.
                numCharactersToUse = 250;//want it avoid overlapping wherever the other box was
                if (remainingSpaceOnThatSide >= 0)
                    if (numCharactersToUse > remainingSpaceOnThatSide)
                        numCharactersToUse = remainingSpaceOnThatSide;
            }
            else
            {
                //lower slightly, and make it nudge over slightly, so that the mouse cursor won't obscure the box itself
                this.tooltipWindowBoxBounds.x = mousePosition.x - 6;
                // For example, with screen width 1920 and the cursor at x 1800, the box x is 1794
                // and the limit is 1920 - 1794 - 12 = 114, which is raised to the 250 minimum.
                this.tooltipWindowBoxBounds.y = mousePosition.y + 30;

                numCharactersToUse = Game.Instance.ActualWidth - Mathf.RoundToInt(this.tooltipWindowBoxBounds.x) - 6 - 6;
                if (numCharactersToUse < 250)
                    numCharactersToUse = 250;
            }

            // The width limit is passed as the maximum wrap width. If the text comes out taller
            // than 500, 400 or 300, the first matching step widens the limit to that value and
            // measures again. A step applies only if the limit is still narrower than that value
            // and the side room is unknown or large enough. For example, 450 pixels of room with
            // height 600 skips 500 and uses 400.
            this.tooltipSize = Game.Instance.renderer.MeasureGUIText(this.CurrentToolTipText, numCharactersToUse, CurrentToolTipFont);
            if (this.tooltipSize.Height > 500 && numCharactersToUse < 500 && (remainingSpaceOnThatSide < 0 || !(remainingSpaceOnThatSide < 500)))
            {
                numCharactersToUse = 500;
                this.tooltipSize = Game.Instance.renderer.MeasureGUIText(this.CurrentToolTipText, numCharactersToUse, CurrentToolTipFont);
            }
            else if (this.tooltipSize.Height > 400 && numCharactersToUse < 400 && (remainingSpaceOnThatSide < 0 || !(remainingSpaceOnThatSide < 400)))
            {
                numCharactersToUse = 400;
                this.tooltipSize = Game.Instance.renderer.MeasureGUIText(this.CurrentToolTipText, numCharactersToUse, CurrentToolTipFont);
            }
            else if (this.tooltipSize.Height > 300 && numCharactersToUse < 300 && (remainingSpaceOnThatSide < 0 || !(remainingSpaceOnThatSide < 300)))
            {
                numCharactersToUse = 300;
                this.tooltipSize = Game.Instance.renderer.MeasureGUIText(this.CurrentToolTipText, numCharactersToUse, CurrentToolTipFont);
            }

            // 6 pixels of padding on each side, matching the offset used by
            // TooltipWindowFunctionCall.
            this.tooltipWindowBoxBounds.width = tooltipSize.Width + 6 + 6;
            this.tooltipWindowBoxBounds.height = tooltipSize.Height + 6 + 6;

            if (isCustomPositioned)
            {
                if (rightToLeftCustomOnly)
                {
                    //don't need to readjust for the ride when it's pointing off to the left as measured menu item or mouse coordinate, but do need to readjust when it's pointing off to the right
                    if (this.tooltipWindowBoxBounds.xMax > CurrentToolTipAnchorX)
                        this.tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - this.tooltipWindowBoxBounds.width;
                }
                else
                {
                    //this is fine. for now.
                }
            }
            else
            {
                // Cursor tooltips are pulled back from the right edge. Continuing the example, a
                // 250 wide box at x 1794 would end at 2044, so it moves to x 1670.
                if (this.tooltipWindowBoxBounds.xMax > Game.Instance.ActualWidth)
                    this.tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - this.tooltipWindowBoxBounds.width;
            }
			// Every tooltip kind is pulled up so that its bottom fits on screen.
			if (this.tooltipWindowBoxBounds.yMax > Game.Instance.ActualHeight)
                this.tooltipWindowBoxBounds.y = Game.Instance.ActualHeight - this.tooltipWindowBoxBounds.height;

            // A box pulled above the usual spot below the cursor is flipped to sit above the
            // cursor instead. If that would cross the top of the screen, the box keeps its clamped
            // position.
            if (this.tooltipWindowBoxBounds.y < mousePosition.y + 30)
            {
                //have it hang upwards, so it can avoid the cursor
                float trueTopY = mousePosition.y - 30 - this.tooltipWindowBoxBounds.height;
                if (trueTopY > 0)
                    this.tooltipWindowBoxBounds.y = trueTopY;
            }
            
        }
        // Cleared on every pass, whether or not a tooltip was shown, so lines must be added again
        // for the next pass.
        this.NextToolTipText = "";

        if (allowedToShowAlwaysOnTopWindows)
        {
            // The dropdown box is queued with strict z-order handling, so clicks inside it can be
            // kept from windows drawn beneath it.
            if (shouldHaveExpandedDropdown)
            {
                //placed it in here, so that the tooltip is always in focus, unless the dropdown needs it in focus
                QueueWindowDisplay(this.ExpandedDropdownWindowBounds, WindowOrderTier.Dropdown,
                    MainCameraLogic.Instance.CurrentSkin.window, this.ExpandedDropdown.RenderActualPopupContent, null, true);
            }
            if (shouldShowTimedTooltip)
            {
                QueueWindowDisplay(this.tooltipWindowBoxBounds, WindowOrderTier.Tooltip,
                    MainCameraLogic.Instance.CurrentSkin.customStyles[5], this.TooltipWindowFunctionCall, null, false);
            }
        }

        if (Game.IsLastOnGUICallBeforeActualRepaint)
            DeltaTimeSinceLastRepaint = 0;

        // Key, repaint and layout events are never redirected. Only events like mouse input take
        // the z-order path, and only while a dropdown is shown.
        bool shouldDropdownGetPrimaryAttention = true;
        switch (Event.current.type)
        {
            case EventType.KeyDown:
            case EventType.Repaint:
            case EventType.Layout:
                shouldDropdownGetPrimaryAttention = false;
                break;
        }

        if (!shouldHaveExpandedDropdown)
            shouldDropdownGetPrimaryAttention = false;
        //take this chance to set the Event type properly
        if (shouldDropdownGetPrimaryAttention)
        {
            LowestTierThatMayHandleTheEvent = WindowOrderTier.Bottom;
            EventTypeToHandle = Event.current.type;
            bool canHandleEvent = false;
            // Tiers are scanned from CenteredDarkness up to just below Bottom, and the first
            // strict box containing the cursor fixes the tier. The event is then marked Used, so
            // boxes drawn earlier, in higher tiers, ignore it.
            for (WindowOrderTier tier = WindowOrderTier.CenteredDarkness; tier < WindowOrderTier.Bottom; tier++)
            {
                for (int i = 0; i < QueuedWindows.Count; i++)
                {
                    var window = QueuedWindows[i];
                    if (window.OrderTier != tier)
                        continue;
                    if (!window.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow)
                        continue;
                    if (window.Bounds.Contains(mousePosition))
                    {
                        LowestTierThatMayHandleTheEvent = tier;
                        canHandleEvent = true;
                        break;
                    }
                }
                if (canHandleEvent)
                {
                    break;
                }
            }

            if (canHandleEvent)
            {
                Event.current.type = EventType.Used;
            }
        }

        bool hasHadEventSet = false;
        // Boxes are drawn from the highest tier value down to 0, so later tiers appear on top.
        // When z-order handling is on, the saved event type is restored once the loop reaches the
        // tier that was found, so that tier and the tiers above it get the real event.
        for (WindowOrderTier tier = WindowOrderTier.Bottom; tier >= 0; tier--)
        {
            if (shouldDropdownGetPrimaryAttention)
            {
                if (!hasHadEventSet)
                {
                    if (tier <= LowestTierThatMayHandleTheEvent)
                    {
                        Event.current.type = this.EventTypeToHandle;
                        hasHadEventSet = true;
                    }
                }
            }

            for (int i = 0; i < QueuedWindows.Count; i++)
            {
                var window = QueuedWindows[i];
                if (window.OrderTier != tier)
                    continue;
                // Each queued box draws its style's background with GUI.Box, then its content
                // callback receives the box's top-left corner.
                GUI.Box(window.Bounds, "", window.Style);
                window.ContentGenerationDelegate((int)window.Bounds.xMin, (int)window.Bounds.yMin);
            }
        }

        // Queued boxes last for one pass only.
        QueuedWindows.Clear();

        //call a queued delegate now
        if (queuedClickDelegate != null)
        {
            try
            {
                // Runs after all drawing, so a click handler can change windows without disturbing
                // this pass. Only the most recently set delegate runs, and any exception it throws
                // is logged rather than propagated.
                queuedClickDelegate.Execute();
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("QueuedClickDelegate failed with exception" + Environment.NewLine + e.ToString() + Environment.NewLine + e.StackTrace);
            }
        }

        // Cleared whether or not it ran, so each click callback fires at most once.
        ClearQueuedDelegates();
    }

    /// <summary>
    /// Resets GUI state between games: chat lines go, every window is reset, and all windows except
    /// the two lobby windows are hidden. The dropdown, textbox and queued boxes are cleared, and
    /// the minimap is no longer forced open.
    /// </summary>
    public void ReinitializeForNewGame()
    {
        this.LocalMessages.Clear();
        AbstractZenmevelWindow Window;
        for (int i = 0; i < AllWindows.Count; i++)
        {
            Window = AllWindows[i];
            Window.ReinitializeForNewGame();
            if (Window != LobbyOptions.Instance &&
                Window != LobbyPlayer.Instance)
                Window.ShouldBeDrawnNextGUIFrame = false;
        }
        this.CloseExpandedDropdownAndActiveTextbox();

        this.QueuedWindows.Clear();

        MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen = false;
    }
    

    #region Chat
    /// <summary>
    /// True while any stored chat line still has its new flag set; the scan stops at the first one
    /// found.
    /// </summary>
    public bool HasNewMessage
    {
        get
        {
            TextLine message;
            for (int i = 0; i < LocalMessages.Count; i++)
            {
                message = LocalMessages[i];
                if (message.IsNew)
                    return true;
            }
            return false;
        }
    }
    public readonly List<TextLine> LocalMessages = new List<TextLine>();
    /// <summary>
    /// Every added line is marked new, and the stats window is told a chat line has arrived,
    /// whichever overload the caller used.
    /// </summary>
    public void AddLocalMessage(TextLine MessageTextLine)
    {
        MessageTextLine.IsNew = true;
        LocalMessages.Add(MessageTextLine);
        InGameStatsWindow.Instance.ChatLineHasComeInSinceLastLogDisplay = true;
    }
    public void AddLocalMessage(string MessageText)
    {
        // Chat lines added from plain text get an empty first argument, the LightNormal font and
        // light blue unless a color is given.
        TextLine newTextLine = new TextLine("", MessageText, FontType.LightNormal, ColorMath.LightBlue);
        AddLocalMessage(newTextLine);
    }
    public void AddLocalMessage(string MessageText, Color Color)
    {
        TextLine newTextLine = new TextLine("", MessageText, FontType.LightNormal, Color);
        AddLocalMessage(newTextLine);
    }
    #endregion


    /// <summary>
    /// Boxes queued for the current pass and drawn in tier order at the end of DrawGUI. It is
    /// cleared at the start and end of each pass and on a new game.
    /// </summary>
    private readonly List<ZenmevelQueuedWindow> QueuedWindows = new List<ZenmevelQueuedWindow>();

    /// <summary>
    /// The five-argument overload leaves the strict z-order flag at whatever
    /// ZenmevelQueuedWindow.Create sets.
    /// </summary>
    public void QueueWindowDisplay(Rect Bounds, WindowOrderTier OrderTier,
        GUIStyle Style, ZenmevelQueuedWindowDelegate ContentGenerationDelegate, AbstractZenmevelWindow WindowObject)
    {
        ZenmevelQueuedWindow newWindow = ZenmevelQueuedWindow.Create(Bounds, OrderTier, Style, ContentGenerationDelegate, WindowObject);
        QueuedWindows.Add(newWindow);
    }

    public void QueueWindowDisplay(Rect Bounds, WindowOrderTier OrderTier,
        GUIStyle Style, ZenmevelQueuedWindowDelegate ContentGenerationDelegate, AbstractZenmevelWindow WindowObject, bool ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow)
    {
        ZenmevelQueuedWindow newWindow = ZenmevelQueuedWindow.Create(Bounds, OrderTier, Style, ContentGenerationDelegate, WindowObject);
        newWindow.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow;
        QueuedWindows.Add(newWindow);
    }



    #region Queued click or selection changed delegates
    /// <summary>
    /// Holds at most one pending callback. Each setter clears the previous one first, so during a
    /// pass the last click or selection change wins.
    /// </summary>
    private ZenmevelQueuedClickDelegate queuedClickDelegate = null;
    public void SetClickDelegateToBeCalled(ZenmevelButtonClickDelegate Delegate)
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedButtonClickDelegate(Delegate);
    }
    public void SetClickDelegateToBeCalled<T>(ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick)
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedButtonSetItemClickDelegate<T>(Delegate, Item, IsDoubleClick);
    }
    /// <summary>
    /// The selection-change form stores both the new and the previous item, so the handler receives
    /// both when it runs after drawing.
    /// </summary>
    public void SetClickDelegateToBeCalled<T>(ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item, T OldItem)
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedSingleSelectItemClickDelegate<T>(Delegate, Item, OldItem);
    }
    private void ClearQueuedDelegates()
    {
        queuedClickDelegate = null;
    }
    #endregion
    
}
