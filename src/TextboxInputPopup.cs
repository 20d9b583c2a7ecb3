/// <summary>
/// Asks for one line of text; OK hands the text to the delegate given to Show.
/// </summary>
public class TextboxInputPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// The one shared instance; callers reach it through Show.
    /// </summary>
    public static TextboxInputPopup Instance = new TextboxInputPopup();

    private ZenmevelLabel promptLabel = null;
    private ZenmevelTextbox textbox = null;
    /// <summary>
    /// Each Show replaces this receiver. After a new game it is null, and the OK button then only
    /// closes the popup.
    /// </summary>
    private ContextMenuCaptureTextInputDelegate textReceivingDelegate = null;

    private TextboxInputPopup() : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.textReceivingDelegate = null;
    }

    protected override void SubclassInit()
    {
        this.promptLabel = this.AddLabel( 400, 20, "" );
        this.textbox = this.AddTextbox( 400, 26, "" );
        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "OK" ), delegate
        {
            // The popup hides before the delegate is called, so a delegate that opens the popup
            // again through Show is not undone by this line.
            this.ShouldBeDrawnNextGUIFrame = false;
            if ( this.textReceivingDelegate != null )
                this.textReceivingDelegate( this.textbox.GetText() );
        } );
        this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            // Cancel never calls the delegate, so the caller receives nothing.
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
        this.SetFromControls();
    }

    public void Show( string Prompt, string InitialText, ContextMenuCaptureTextInputDelegate TextReceivingDelegate )
    {
        // Runs PreShow on first use, before the lines below touch promptLabel and textbox, which
        // stay null until SubclassInit has run.
        if ( !this.HasInitialized )
            this.PreShow();
        this.promptLabel.SetText( Prompt );
        this.textbox.SetText( InitialText );
        this.textReceivingDelegate = TextReceivingDelegate;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override void SubclassPreShow()
    {
        // Gives the textbox keyboard focus so typing goes straight into it.
        this.textbox.SetAsActiveTextbox();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
