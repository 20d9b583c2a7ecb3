using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// A joining player's side of multiplayer: one TCP link to the host at the address the player
/// gave, and LAN discovery over UDP. Messages from the host are handed to
/// Game.ClientReceivingEncodedData in CheckClient, on the main thread. Without a remote host this
/// process is the host: requests go to its own server and its own server's messages come back here.
/// </summary>
public class NetworkClientWrapper
{
    public static readonly NetworkClientWrapper Instance = new NetworkClientWrapper();
    private const int ConnectTimeoutMilliseconds = 5000;

    private NetworkServerWrapper.Connection server = null;
    private string lastAddress = null;
    private readonly List<string> localMessages = new List<string>();
    private readonly List<string> receivedMessages = new List<string>();

    // LAN discovery runs while this is true; answers are kept by host address.
    public bool IsDiscovering = false;
    public readonly Dictionary<string, string> DiscoveredServers = new Dictionary<string, string>();
    private UdpClient discovery = null;
    private DateTime lastDiscoveryRequest = DateTime.MinValue;

    public bool IsClientRunning { get { return this.server != null; } }

    /// <summary>
    /// Connects to the host at Address (a name or an IP the player gave) and announces this
    /// player. A failed connection is reported like a lost one.
    /// </summary>
    public void StartClient( string Address ) {
        this.ShutDown( false );
        TcpClient client = new TcpClient();
        try {
            // An address that never answers fails after a few seconds rather than hanging the game.
            if ( !client.ConnectAsync( Address, Game.Instance.GameSettings.NetworkPort ).Wait( ConnectTimeoutMilliseconds ) )
                throw new SocketException( (int)SocketError.TimedOut );
        } catch ( Exception ex ) when ( ex is SocketException || ex is AggregateException ) {
            client.Close();
            Game.Instance.ClientDisconnectedFromServer( ( ex.InnerException ?? ex ).Message );
            return;
        }
        this.server = new NetworkServerWrapper.Connection( client, 0 );
        this.lastAddress = Address;
        string expansions = "";
        for ( int i = 1; i < Game.ExpansionStatusesInternal.Length; i++ )
            if ( Game.GetExpansionStatus( (Expansion)i ) == ExpansionsStatus.Available ) expansions += ( expansions == "" ? "" : "-" ) + i;
        this.SendMessageToServer( NetworkMessageType.S_LobbyPlayerConnecting, Game.Instance.GameSettings.CurrentPlayerName + "|" + Game.IsTrialMode + "|" + expansions );
    }

    public void TryReconnect() {
        if ( this.lastAddress != null ) this.StartClient( this.lastAddress );
    }

    public void ShutDown( bool IsForApplicationExit ) {
        if ( this.server != null ) this.server.Close();
        this.server = null;
    }

    public void SendMessageToServer( NetworkMessageType Type, string Message ) {
        if ( this.server != null ) this.server.Send( Type, Message );
        else NetworkServerWrapper.Instance.DeliverLocally( Type, Message );
    }

    /// <summary>
    /// A message of this process's own server, handed on in the next CheckClient.
    /// </summary>
    public void DeliverLocally( NetworkMessageType Type, string Message ) {
        this.localMessages.Add( (int)Type + "|" + Message );
    }

    /// <summary>
    /// Called every frame: hands on what arrived, and notices a lost host.
    /// </summary>
    public void CheckClient() {
        this.receivedMessages.Clear();
        this.receivedMessages.AddRange( this.localMessages );
        this.localMessages.Clear();
        if ( this.server != null ) this.server.Receive( this.receivedMessages );
        foreach ( string encoded in this.receivedMessages )
            Game.Instance.ClientReceivingEncodedData( encoded );
        if ( this.server != null && this.server.IsClosed ) {
            this.server = null;
            Game.Instance.ClientDisconnectedFromServer( Language.ConnectionLost );
        }
    }

    /// <summary>
    /// Called every frame: while discovering, asks the LAN (and this machine) every 2 seconds for
    /// hosts, and collects their answers.
    /// </summary>
    public void DiscoveryStatusCheck() {
        if ( !this.IsDiscovering ) {
            if ( this.discovery != null ) this.discovery.Close();
            this.discovery = null;
            return;
        }
        if ( this.discovery == null ) {
            this.discovery = new UdpClient();
            this.discovery.EnableBroadcast = true;
            this.DiscoveredServers.Clear();
            this.lastDiscoveryRequest = DateTime.MinValue;
        }
        if ( ( DateTime.Now - this.lastDiscoveryRequest ).TotalSeconds >= 2 ) {
            this.lastDiscoveryRequest = DateTime.Now;
            byte[] request = Encoding.UTF8.GetBytes( Game.Instance.GameSettings.CurrentPlayerName );
            int port = Game.Instance.GameSettings.NetworkPort;
            foreach ( IPAddress address in new IPAddress[] { IPAddress.Broadcast, IPAddress.Loopback } ) {
                try {
                    this.discovery.Send( request, request.Length, new IPEndPoint( address, port ) );
                } catch ( SocketException ) {
                    //no route for a broadcast on this machine; the other address may still answer
                }
            }
        }
        while ( this.discovery.Available > 0 ) {
            IPEndPoint from = null;
            string answer = Encoding.UTF8.GetString( this.discovery.Receive( ref from ) );
            this.DiscoveredServers[from.Address.ToString()] = answer;
        }
    }

    public string GetPerformanceString() {
        if ( this.server == null ) return "Not connected";
        return "Connected to " + this.lastAddress + ": sent " + this.server.MessagesSent + " / " + this.server.BytesSent + " bytes, received "
            + this.server.MessagesReceived + " / " + this.server.BytesReceived + " bytes";
    }
}
