/// <summary>
/// Joins the game hosted at the address the player types (a name or an IP; the port is the one in
/// the settings).
/// </summary>
public class DirectConnectWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The one shared instance, created when the type loads; the private constructor means no other
    /// instance can exist.
    /// </summary>
    public static DirectConnectWindow Instance = new DirectConnectWindow();

    private ZenmevelTextbox addressTextbox = null;

    /// <summary>
    /// Placed in the bottom tier and cannot be dragged, because SubclassPreRender centers it again
    /// on every frame.
    /// </summary>
    private DirectConnectWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "DirectConnect" );
        this.BeginRow();
        this.AddLabel( 120, 20, Language.Current.GetValue( "ServerAddress" ) );
        this.addressTextbox = this.AddTextbox( 276, 26, "" );
        this.EndRow();
        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "Connect" ), delegate
        {
            // Trimming means an address made only of spaces counts as empty, so the click does
            // nothing and the window stays open.
            string address = this.addressTextbox.GetText().Trim();
            if ( address == "" )
                return;
            // The window is hidden before Join is called, so this click closes it.
            this.ShouldBeDrawnNextGUIFrame = false;
            FindLANGameWindow.Join( address );
        } );
        this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Focus moves to the address box every time the window is shown, so the player can start
        // typing at once.
        this.addressTextbox.SetAsActiveTextbox();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
