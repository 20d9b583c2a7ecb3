using System;

//chat window
public class ChatPopup : AbstractZenmevelWindow
{
    #region instance variables
    private ZenmevelLabel label;
    private ZenmevelTextbox txtInput;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;
    public String Content = "";
    /// <summary>
    /// Starts a minute in the past so the window does not look as if it was drawn recently before
    /// it ever shows.
    /// </summary>
    public DateTime LastDrawnTime = DateTime.Now.AddMinutes(-1);
    #endregion
    #region startup
    private ChatPopup()
        : base(WindowOrderTier.Top) //the basic window layer. There are 4 distinct ones we can use here, to make sure that popups always appear above things that they should
    {
        this.IsPaletteStyleWindow = true;
        this.CountsAsMainMenuWindow = false;
        this.AllowsDragging = false;
        // Keeps input to other windows working while the mouse is inside the chat box.
        this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Content = "";
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("WindowHeader_Chat");

        this.label = this.AddLabel(20, 20, this.Content);
        this.IsAlwaysOnTop = true;
        this.CanBeAutoClosed = false;
        // Cleared after the label was made with the old value; SubclassPreShow later sets the
        // label from Content.
        this.Content = "";
        this.txtInput = this.AddTextbox(300, 26, "");
        // The textbox takes all input while shown, so typed keys do not reach game hotkeys.
        this.txtInput.ShouldCaptureAllInputWhileDisplayed = true;
        this.txtInput.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;

        this.BeginRow();
        {
            this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), this.ChatPopup_Cancel);
            this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("Send"), this.ChatPopup_Send);
        }
        this.EndRow();
        this.SetFromControls();
        this.CenterWindow();
    }

    /// <summary>
    /// Called when the user clicks the Cancel button.
    /// </summary>
    public void ChatPopup_Cancel()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }
	public void ChatPopup_Send()
	{
		String result = this.txtInput.GetText();
		// Empty or null text sends nothing, but the window still closes.
		if (result != null && result != "")
		{
			// This exact text also triggers an AI voice command before the chat is sent.
			if (result == "talktome")
				Game.Instance.SendAIVoiceCommand(global::AIVoiceCommand.HumanPlanetLost);
			Game.Instance.ComposeAndSendIngameChat(result);
		}
		ShouldBeDrawnNextGUIFrame = false;
	}

    /// <summary>
    /// This is where we do the window layout
    /// </summary>
    protected override void SubclassPreShow()
    {
        // Text wraps at 450 wide; the label takes the measured size so the controls below it are
        // placed under it.
        ZenmevelSize size = Game.Instance.renderer.MeasureGUIText(this.Content, 450, FontType.LightNormal);
        this.label.childBounds.width = size.Width;
        this.label.childBounds.height = size.Height;
        this.label.SetText(this.Content, FontType.LightNormal);

        this.txtInput.childBounds.y = this.label.childBounds.yMax + 10;
        this.txtInput.childBounds.x = this.label.childBounds.x;

        this.btnConfirm.childBounds.y = this.txtInput.childBounds.yMax + 10;
        this.btnCancel.childBounds.y = this.txtInput.childBounds.yMax + 10;

        // Bounds are only correct after SetFromControls, so the centering below must run after it.
        this.SetFromControls();

        //and actually do the centering at the end, having sized the inner controls
        //we don't really need to do this here, but eh, may as well make sense at this point
        this.txtInput.childBounds.x = (this.Bounds.width - this.txtInput.childBounds.width) / 2;
        // Centers both buttons as a pair with a 10-pixel gap between them; Cancel goes on the
        // left.
        this.btnCancel.childBounds.x = (this.Bounds.width - this.btnConfirm.childBounds.width - this.btnCancel.childBounds.width - 10) / 2;
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;
    }

    /// <summary>
    /// Since our GUI will change size based on what text we put in it, we need to keep it centered each
    /// time we draw it.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        // Updated each frame the window draws, so LastDrawnTime tells callers when it was last on
        // screen.
        this.LastDrawnTime = DateTime.Now;
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Show this window
    /// </summary>
    public void Show()
    {
        // Updated even when already showing, before the early return.
        this.LastDrawnTime = DateTime.Now;
        if (this.ShouldBeDrawnNextGUIFrame) //already showing, so don't have to do anything
            return;

        //if we're trying to show it but it's not already initialized, let's do that first.
        //this call will be idempotent
        if (!this.HasInitialized)
            this.PreShow();

        // The chat box closes any interrupt window, such as ConfirmPopup, before it opens.
        ZenmevelGUIManager.Instance.HideAnyVisibleInterruptWindows();

        this.ShouldBeDrawnNextGUIFrame = true;
        txtInput.SetText("");
        txtInput.SetFocus();
    }

    /// <summary>
    /// Singleton instance reference
    /// </summary>
    public static ChatPopup Instance = new ChatPopup();
    #endregion
}
