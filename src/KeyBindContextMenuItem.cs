/// <summary>
/// Menu item that stands for one key bind, or two when a right-click bind is given. A left click
/// activates the main bind and a right click activates the second bind. The label is the given text
/// plus the current key assignments in parentheses. That suffix is computed once in the
/// constructor, so a later rebind shows only after the item is rebuilt. On mouseover, while the
/// show-descriptions bind is held, it adds the bind descriptions to the next tooltip. Display and
/// tooltip text share one character buffer that is reset after each read.
/// </summary>
public class KeyBindContextMenuItem : ContextMenuItem
{
    private readonly KeyBind keyBind;
    private readonly KeyBindData bindData;
    private readonly string bindingDescription;
    public string DisplayText;

    /// <summary>
    /// None and null mark a single-bind item; HandleClick then ignores right clicks.
    /// </summary>
    private readonly KeyBind rightClickKeyBind = KeyBind.None;
    private readonly KeyBindData rightClickKeyBindData = null;

    public KeyBindContextMenuItem(KeyBind KeyBind, string DisplayText)
    {
        this.keyBind = KeyBind;
        this.bindData = KeyBindData.GetDataForBind(KeyBind);
        this.bindingDescription = "";
        // A bind with no assignment in the settings leaves the suffix empty.
        if (Game.Instance.GameSettings.Bindings.Bindings.ContainsKey(this.keyBind))
        {
            InputBindings.InputKeyBinding b = Game.Instance.GameSettings.Bindings.Bindings[this.keyBind];
            this.bindingDescription = b.GetHumanReadableDescription();
            // Example: a description "Q" becomes " (Q)". An empty description stays empty, so no
            // bare "()" is ever shown.
            if (this.bindingDescription.Length > 0)
                this.bindingDescription = " (" + this.bindingDescription + ")";
        }
        this.DisplayText = DisplayText;
    }

    
    public KeyBindContextMenuItem(KeyBind KeyBind, KeyBind RightClickKeyBind, string DisplayText)
    {
        this.keyBind = KeyBind;
        this.bindData = KeyBindData.GetDataForBind(KeyBind);
        this.rightClickKeyBind = RightClickKeyBind;
        this.rightClickKeyBindData = KeyBindData.GetDataForBind(RightClickKeyBind);
        this.bindingDescription = "";
        string EachDescription;
        // The opening parenthesis is added by whichever part is first non-empty, and the closing
        // one is added once at the end. Example: left "Q" and right "E" give " (Q / E)"; an empty
        // left with a right of "E" gives " (E)".
        if (Game.Instance.GameSettings.Bindings.Bindings.ContainsKey(this.keyBind))
        {
            InputBindings.InputKeyBinding b = Game.Instance.GameSettings.Bindings.Bindings[this.keyBind];
            EachDescription = b.GetHumanReadableDescription();
            if (EachDescription.Length > 0)
                this.bindingDescription = " (" + EachDescription;
        }
        // With no right-click bind, the suffix comes from the left bind only.
        if (RightClickKeyBind != KeyBind.None) 
        {
            if (Game.Instance.GameSettings.Bindings.Bindings.ContainsKey(this.rightClickKeyBind))
            {
                InputBindings.InputKeyBinding b = Game.Instance.GameSettings.Bindings.Bindings[this.rightClickKeyBind];
                EachDescription = b.GetHumanReadableDescription();
                if (EachDescription.Length > 0)
                {
                    if (this.bindingDescription.Length > 0) this.bindingDescription = this.bindingDescription + " / " + EachDescription;
                    else this.bindingDescription = " (" + EachDescription;
                }
            }
        }
        if (this.bindingDescription.Length > 0)
            this.bindingDescription += ")";
        this.DisplayText = DisplayText;
    }

    public override void HandleClick(ContextMenuClickData ClickData)
    {
        if (ClickData.IsLeftClick)
        {
            // The click does not run the bind's action here. Its only effect on game state is
            // adding the bind to this game-wide set.
            if (Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Contains(this.keyBind))
            {
                //already activated this frame; keeps the keybind from firing multiple times
            }
            else
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Add(this.keyBind);
                // This indexes Bindings directly, unlike the constructor, which checks ContainsKey
                // first. Binds flagged this way ask the game to check whether the context menu
                // should close.
                if (Game.Instance.GameSettings.Bindings.Bindings[this.keyBind].TriesToAutoCloseContextMenu)
                    Game.Instance.CheckForContextMenuAutoClose();
            }
        }
        else if (this.rightClickKeyBind != KeyBind.None && ClickData.IsRightClick)
        {
            if (Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Contains(this.rightClickKeyBind))
            {
                //To prevent double activations
            }
            else
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Add(this.rightClickKeyBind);
                if (Game.Instance.GameSettings.Bindings.Bindings[this.rightClickKeyBind].TriesToAutoCloseContextMenu)
                    Game.Instance.CheckForContextMenuAutoClose();
            }
        }
    }

    /// <summary>
    /// GetStringForDisplay uses this buffer too. Each use ends with GetStringAndResetForNextUpdate,
    /// so no text carries over between the two.
    /// </summary>
    private readonly ZenmevelCharacterDoubleBuffer HandleMouseover_tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    public override void HandleMouseover()
    {
        // Tooltips appear only while the ShowContextMenuItemDescriptions bind is active.
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowContextMenuItemDescriptions])
        {
            if (this.rightClickKeyBind == KeyBind.None)
            {
                HandleMouseover_tooltipBuffer.Add(this.bindData.Description);
            }
            else
            {
                // Two-bind layout: a localized left-click heading, then its description, a blank
                // line, a right-click heading, then its description.
                HandleMouseover_tooltipBuffer.Add(Language.Current.GetValue("KeyBindContextMenuItem_LeftClick"));
                HandleMouseover_tooltipBuffer.Add('\n');
                HandleMouseover_tooltipBuffer.Add(this.bindData.Description);
                HandleMouseover_tooltipBuffer.Add("\n\n");
                HandleMouseover_tooltipBuffer.Add(Language.Current.GetValue("KeyBindContextMenuItem_RightClick"));
                HandleMouseover_tooltipBuffer.Add('\n');
                HandleMouseover_tooltipBuffer.Add(this.rightClickKeyBindData.Description);
                HandleMouseover_tooltipBuffer.Add('\n');
            }
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(HandleMouseover_tooltipBuffer.GetStringAndResetForNextUpdate(),
                TooltipLinePriorityType.Normal);
        }
    }

    public override string GetStringForDisplay()
    {
        // Builds the label as the display text followed by the binding suffix, e.g. "Move" + "
        // (Q)".
        HandleMouseover_tooltipBuffer.Add(this.DisplayText);
        HandleMouseover_tooltipBuffer.Add(this.bindingDescription);
        return HandleMouseover_tooltipBuffer.GetStringAndResetForNextUpdate();
    }
}
