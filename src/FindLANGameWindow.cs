using System.Collections.Generic;

/// <summary>
/// Looks for hosted games on the local network while it is open and lists the hosts that answer;
/// clicking one joins it. Direct connect asks for an address instead.
/// </summary>
public class FindLANGameWindow : AbstractZenmevelWindow
{
    public static FindLANGameWindow Instance = new FindLANGameWindow();

    private ZenmevelButtonSet<string> serverSet = null;
    private readonly List<string> serverAddresses = new List<string>();

    private FindLANGameWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "MainMen_btnJoin" );
        this.serverSet = this.AddButtonSet<string>( 400, 200, 26, null,
            delegate( string Address, bool IsDoubleClick )
            {
                this.Close();
                Join( Address );
            },
            ( string Address ) => ZenmevelGUIContent.GetNextFree( Address + "   " + NetworkClientWrapper.Instance.DiscoveredServers[Address] ) );
        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "DirectConnect" ), delegate
        {
            this.Close();
            DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            this.Close();
        } );
        this.EndRow();
        this.SetFromControls();
    }

    /// <summary>
    /// Connects to the host at Address; the connection status window stays up until the lobby
    /// arrives or the connection fails.
    /// </summary>
    public static void Join( string Address )
    {
        NetworkClientWrapper.Instance.IsDiscovering = false;
        NetworkClientWrapper.Instance.StartClient( Address );
        if ( NetworkClientWrapper.Instance.IsClientRunning )
            ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override void SubclassPreShow()
    {
        NetworkClientWrapper.Instance.IsDiscovering = true;
    }

    /// <summary>
    /// Discovery runs only while this window is open.
    /// </summary>
    private void Close()
    {
        NetworkClientWrapper.Instance.IsDiscovering = false;
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool SubclassPreRender()
    {
        this.serverAddresses.Clear();
        this.serverAddresses.AddRange( NetworkClientWrapper.Instance.DiscoveredServers.Keys );
        this.serverSet.SetItems( this.serverAddresses );
        this.CenterWindow();
        return true;
    }
}
