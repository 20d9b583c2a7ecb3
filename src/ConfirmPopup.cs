/*
 * Shows a message popup with a confirm button, a cancel button and an optional third button, each
 * running a caller-supplied delegate before the popup hides. Show stores the text, delegates and
 * button labels for one request and records which other windows were being drawn;
 * PerformLayoutFromContent sizes the label to the text and stacks the buttons beneath it,
 * centered. A confirm delegate can keep the popup open by setting
 * ShouldStayShowingAfterProcessingConfirmClick. The single shared instance is reached through
 * Instance.
 */
using System;
using System.Collections.Generic;

//OK / Cancel popup window
public class ConfirmPopup : AbstractZenmevelWindow
{
    #region instance variables
    private ZenmevelLabel label;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;
    private ZenmevelButton btnThirdOption;
    public String Content = "";
    public ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;
    private ZenmevelButtonClickDelegate ThirdOptionClickedDelegate = null;
    /// <summary>
    /// Read right after the confirm delegate runs in HandleConfirmClick; setting it true inside
    /// that delegate keeps the popup showing for that one click.
    /// </summary>
    public bool ShouldStayShowingAfterProcessingConfirmClick = false;
    /// <summary>
    /// Filled by Show with every other window being drawn when the popup opened, and emptied on a
    /// new game.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();
    #endregion
    #region startup
    /// <summary>
    /// Private so Instance is the only popup. It is flagged as a popup that prevents other input
    /// and as an interrupt window.
    /// </summary>
    private ConfirmPopup()
        : base(WindowOrderTier.Bottom) //the basic window layer. There are 4 distinct ones we can use here, to make sure that popups always appear above things that they should
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.CountsAsMainMenuWindow = false;
        this.IsInterruptWindow = true;
        this.IsCenteredDarkness = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Content = "";
        this.windowsVisibleOnLastShow.Clear();
    }

    protected override void SubclassInit()
    {
        this.label = this.AddLabel(20, 20, this.Content);
        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("OK"), this.HandleConfirmClick);
        this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), this.HandleCancelClick);
        // The third button is created once with a placeholder label; PerformLayoutFromContent
        // shows and enables it only when a third-option delegate is set.
        this.btnThirdOption = this.AddButton(200, 26, "(default)", this.HandleThirdOptionClick);
        this.SetFromControls();
        this.CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        this.PerformLayoutFromContent();
    }

    public void PerformLayoutFromContent()
    {
        // The label is sized to Content measured with 450 as the width argument, so the layout
        // must run again whenever Content changes.
        ZenmevelSize size = Game.Instance.renderer.MeasureGUIText(this.Content, 450, FontType.LightNormal);
        this.label.childBounds.width = size.Width;
        this.label.childBounds.height = size.Height;
        this.label.SetText(this.Content, FontType.LightNormal);

        this.btnConfirm.childBounds.y = this.label.childBounds.yMax + 10;
        this.btnConfirm.childBounds.x = this.label.childBounds.x;
        // lastOption tracks the lowest button placed so far, so Cancel goes below the third option
        // when it is shown and directly below confirm otherwise.
        ZenmevelButton lastOption = this.btnConfirm;
        this.btnThirdOption.IsVisible = btnThirdOption.IsEnabled = (this.ThirdOptionClickedDelegate != null);
        if (this.btnThirdOption.IsVisible)
        {
            this.btnThirdOption.childBounds.y = this.btnConfirm.childBounds.yMax + 10;
            this.btnThirdOption.childBounds.x = this.btnConfirm.childBounds.x;
            lastOption = this.btnThirdOption;
        }
        this.btnCancel.childBounds.y = lastOption.childBounds.yMax + 10;
        this.btnCancel.childBounds.x = lastOption.childBounds.x;

        // SetFromControls recomputes Bounds from the stacked controls first; only then can the
        // buttons be centered, e.g. a window 500 wide puts a 200 wide button at x 150.
        this.SetFromControls();
        this.btnConfirm.childBounds.x = (this.Bounds.width - this.btnConfirm.childBounds.width) / 2;
        this.btnCancel.childBounds.x = (this.Bounds.width - this.btnCancel.childBounds.width) / 2;
        if (this.btnThirdOption.IsVisible)
            this.btnThirdOption.childBounds.x = (this.Bounds.width - this.btnThirdOption.childBounds.width) / 2;
    }

    /// <summary>
    /// Since our GUI will change size based on what text we put in it, we need to keep it centered each
    /// time we draw it.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Show this window
    /// </summary>
    public void Show(String Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate)
    {
        this.Show( Content,  ConfirmClickedDelegate,  null,  CancelClickedDelegate,  null,  null,  null);
    }
    /// <summary>
    /// Show this window with custom button texts
    /// </summary>
    public void Show(String Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, String CustomConfirmButtonContent, ZenmevelButtonClickDelegate CancelClickedDelegate, String CustomCancelButtonContent, ZenmevelButtonClickDelegate ThirdOptionClickedDelegate, String CustomThirdOptionButtonContent)
    {
        // A second request while showing is dropped: its content, delegates and labels are not
        // applied.
        if (this.ShouldBeDrawnNextGUIFrame) //already showing, so don't have to do anything
            return;

        //if we're trying to show it but it's not already initialized, let's do that first.
        //this call will be idempotent
        if (!this.HasInitialized)
            this.PreShow();

        this.windowsVisibleOnLastShow.Clear();
        foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
            if (window.ShouldBeDrawnNextGUIFrame && window != this)
                this.windowsVisibleOnLastShow.Add(window);
        this.Content = Content;
        this.ConfirmClickedDelegate = ConfirmClickedDelegate;
        this.CancelClickedDelegate = CancelClickedDelegate;
        this.ThirdOptionClickedDelegate = ThirdOptionClickedDelegate;
        // Each label falls back to its default when no custom text is given, so custom text from
        // an earlier Show does not carry over.
        if (CustomConfirmButtonContent == null)
            this.btnConfirm.SetText(Language.Current.GetValue("OK"));
        else
            this.btnConfirm.SetText(CustomConfirmButtonContent);
        if (CustomCancelButtonContent == null)
            this.btnCancel.SetText(Language.Current.GetValue("Cancel"));
        else
            this.btnCancel.SetText(CustomCancelButtonContent);
        if (CustomThirdOptionButtonContent == null)
            this.btnThirdOption.SetText("(default)");
        else
            this.btnThirdOption.SetText(CustomThirdOptionButtonContent);
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Called when the user clicks the OK button
    /// </summary>
    public void HandleConfirmClick()
    {
        // Each click handler returns early when the popup is hidden, so a stray click runs no
        // delegate.
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;

        // Cleared before the delegate runs so only a request made during this click keeps the
        // popup open; it is cleared again afterwards.
        this.ShouldStayShowingAfterProcessingConfirmClick = false;
        
        if (this.ConfirmClickedDelegate != null)
            this.ConfirmClickedDelegate();

        if (this.ShouldStayShowingAfterProcessingConfirmClick)
            this.ShouldStayShowingAfterProcessingConfirmClick = false;
        else
            this.ShouldBeDrawnNextGUIFrame = false;
    }
    /// <summary>
    /// Called when the user clicks the Cancel button.
    /// </summary>
    public void HandleCancelClick()
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;

        if (this.CancelClickedDelegate != null)
            this.CancelClickedDelegate();

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    public void HandleThirdOptionClick()
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;

        if (this.ThirdOptionClickedDelegate != null)
            this.ThirdOptionClickedDelegate();

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Singleton instance reference
    /// </summary>
    public static ConfirmPopup Instance = new ConfirmPopup();
    #endregion
}
