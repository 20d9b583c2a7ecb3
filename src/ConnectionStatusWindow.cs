/// <summary>
/// Shown while this process waits on the server it joined; the game loop hides it as soon as turns
/// arrive, and it hides itself once the lobby is reached or the connection is gone. Cancel drops
/// the connection.
/// </summary>
public class ConnectionStatusWindow : AbstractZenmevelWindow
{
    public static ConnectionStatusWindow Instance = new ConnectionStatusWindow();

    private ConnectionStatusWindow() : base( WindowOrderTier.Bottom )
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.CountsAsMainMenuWindow = false;
        this.IsInterruptWindow = true;
        this.IsCenteredDarkness = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.AddLabel( 300, 20, Language.Current.GetValue( "ConnectingToServer" ) );
        this.AddButton( 300, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            NetworkClientWrapper.Instance.ShutDown( false );
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        if ( Game.Instance.InLobby || !NetworkClientWrapper.Instance.IsClientRunning )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return false;
        }
        this.CenterWindow();
        return true;
    }
}
