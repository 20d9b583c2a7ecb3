using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// The host's side of multiplayer: a TCP listener on GameSettings.NetworkPort, and a UDP socket on
/// the same port that answers LAN discovery. Messages read from clients are handed to
/// Game.ServerReceivingData in CheckServer, on the main thread. The host's own requests to the
/// server (NetworkClientWrapper with no remote server) arrive the same way, from connection -1.
/// </summary>
public class NetworkServerWrapper
{
    /// <summary>
    /// One TCP link. Each message is "(type number)|(text)" in UTF-8, sent after its byte count.
    /// </summary>
    public class Connection
    {
        public readonly int Index;
        public int PlayerNumber = -1;
        public bool IsClosed = false;
        public int MessagesSent = 0, MessagesReceived = 0;
        public long BytesSent = 0, BytesReceived = 0;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly List<byte> received = new List<byte>();

        public Connection( TcpClient Client, int Index ) {
            this.client = Client;
            this.client.NoDelay = true;
            this.stream = Client.GetStream();
            this.Index = Index;
        }

        public void Send( NetworkMessageType Type, string Message ) {
            if ( this.IsClosed ) return;
            byte[] body = Encoding.UTF8.GetBytes( (int)Type + "|" + Message );
            try {
                this.stream.Write( BitConverter.GetBytes( body.Length ), 0, 4 );
                this.stream.Write( body, 0, body.Length );
                this.MessagesSent++;
                this.BytesSent += body.Length + 4;
            } catch ( Exception ex ) when ( ex is IOException || ex is SocketException ) {
                //the other side went away: Receive finds the link closed, so CheckServer hands it on
            }
        }

        /// <summary>
        /// Adds every whole message that has arrived, without waiting for more.
        /// </summary>
        public void Receive( List<string> Messages ) {
            try {
                while ( this.client.Available > 0 ) {
                    byte[] chunk = new byte[this.client.Available];
                    int count = this.stream.Read( chunk, 0, chunk.Length );
                    for ( int i = 0; i < count; i++ ) this.received.Add( chunk[i] );
                    this.BytesReceived += count;
                }
                // Readable with nothing to read means the other side closed the link.
                if ( this.client.Client.Poll( 0, SelectMode.SelectRead ) && this.client.Available == 0 ) this.IsClosed = true;
            } catch ( Exception ex ) when ( ex is IOException || ex is SocketException ) {
                this.IsClosed = true;
            }
            while ( this.received.Count >= 4 ) {
                int length = BitConverter.ToInt32( this.received.GetRange( 0, 4 ).ToArray(), 0 );
                if ( this.received.Count < 4 + length ) break;
                Messages.Add( Encoding.UTF8.GetString( this.received.GetRange( 4, length ).ToArray() ) );
                this.received.RemoveRange( 0, 4 + length );
                this.MessagesReceived++;
            }
        }

        public void Close() {
            this.client.Close();
            this.IsClosed = true;
        }
    }

    public static readonly NetworkServerWrapper Instance = new NetworkServerWrapper();

    private TcpListener listener = null;
    private UdpClient discovery = null;
    // A connection's index is its place here, for as long as the server runs.
    private readonly List<Connection> connections = new List<Connection>();
    // Names of the human players of a loaded game, so a returning player gets his slot back.
    private readonly Dictionary<string, int> rememberedPlayers = new Dictionary<string, int>();
    private readonly List<KeyValuePair<NetworkMessageType, string>> localMessages = new List<KeyValuePair<NetworkMessageType, string>>();
    private readonly List<string> receivedMessages = new List<string>();

    public bool IsServerRunning { get { return this.listener != null; } }

    public void StartServer() {
        if ( this.IsServerRunning ) return;
        int port = Game.Instance.GameSettings.NetworkPort;
        this.listener = new TcpListener( IPAddress.Any, port );
        this.listener.Start();
        this.discovery = new UdpClient( port );
    }

    public void ShutDown( bool IsForApplicationExit ) {
        foreach ( Connection connection in this.connections ) connection.Close();
        this.connections.Clear();
        this.rememberedPlayers.Clear();
        if ( this.listener != null ) this.listener.Stop();
        this.listener = null;
        if ( this.discovery != null ) this.discovery.Close();
        this.discovery = null;
    }

    /// <summary>
    /// Called every frame: takes new connections, hands on what arrived, answers discovery.
    /// </summary>
    public void CheckServer() {
        if ( this.localMessages.Count > 0 ) {
            List<KeyValuePair<NetworkMessageType, string>> messages = new List<KeyValuePair<NetworkMessageType, string>>( this.localMessages );
            this.localMessages.Clear();
            int localPlayer = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs );
            foreach ( KeyValuePair<NetworkMessageType, string> message in messages )
                Game.Instance.ServerReceivingData( -1, localPlayer, message.Key, message.Value );
        }
        if ( !this.IsServerRunning ) return;

        while ( this.listener != null && this.listener.Pending() )
            this.connections.Add( new Connection( this.listener.AcceptTcpClient(), this.connections.Count ) );

        for ( int i = 0; i < this.connections.Count; i++ ) {
            Connection connection = this.connections[i];
            if ( connection.IsClosed ) continue;
            this.receivedMessages.Clear();
            connection.Receive( this.receivedMessages );
            foreach ( string encoded in this.receivedMessages ) {
                int split = encoded.IndexOf( '|' );
                NetworkMessageType type = (NetworkMessageType)Convert.ToInt32( encoded.Substring( 0, split ) );
                string message = encoded.Substring( split + 1 );
                if ( type == NetworkMessageType.S_LobbyPlayerConnecting && connection.PlayerNumber < 0 && this.rememberedPlayers.ContainsKey( message.Split( '|' )[0] ) )
                    connection.PlayerNumber = this.rememberedPlayers[message.Split( '|' )[0]];
                Game.Instance.ServerReceivingData( connection.Index, connection.PlayerNumber, type, message );
            }
            if ( connection.IsClosed && connection.PlayerNumber >= 0 )
                Game.Instance.players[connection.PlayerNumber].IsConnected = false;
            if ( connection.IsClosed )
                Game.Instance.ServerHasDisconnectedClient( connection.PlayerNumber, connection.Index );
        }

        // A discovery request holds the asking player's name; the answer is the host's name and
        // what the game is doing for that player.
        while ( this.discovery != null && this.discovery.Available > 0 ) {
            IPEndPoint from = null;
            string askingPlayer = Encoding.UTF8.GetString( this.discovery.Receive( ref from ) );
            byte[] answer = Encoding.UTF8.GetBytes( Game.Instance.GameSettings.CurrentPlayerName + "|" + Game.Instance.GetDiscoveryStatus( askingPlayer ) );
            this.discovery.Send( answer, answer.Length, from );
        }
    }

    /// <summary>
    /// A request from this process's own client side, handed on in the next CheckServer.
    /// </summary>
    public void DeliverLocally( NetworkMessageType Type, string Message ) {
        this.localMessages.Add( new KeyValuePair<NetworkMessageType, string>( Type, Message ) );
    }

    public void SendGlobalMessage( bool SendToSelf, NetworkMessageType Type, string Message ) {
        foreach ( Connection connection in this.connections ) connection.Send( Type, Message );
        if ( SendToSelf ) NetworkClientWrapper.Instance.DeliverLocally( Type, Message );
    }

    public void SendPerPlayerMessage( bool SendToSelf, NetworkMessageType Type, string Message, int PlayerNumber ) {
        foreach ( Connection connection in this.connections )
            if ( connection.PlayerNumber == PlayerNumber ) connection.Send( Type, Message );
        if ( SendToSelf && PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) )
            NetworkClientWrapper.Instance.DeliverLocally( Type, Message );
    }

    /// <summary>
    /// Sends to one connection. The slot assignments sent this way ("number|name|...") also tie
    /// the connection to that player; S_RememberPlayerConnection is kept here.
    /// </summary>
    public void SendPerConnectionIndexMessage( bool SendToSelf, NetworkMessageType Type, string Message, int ConnectionIndex ) {
        string[] parts = Message.Split( '|' );
        if ( Type == NetworkMessageType.S_RememberPlayerConnection ) {
            this.rememberedPlayers[parts[1]] = Convert.ToInt32( parts[0] );
            return;
        }
        if ( ConnectionIndex >= 0 && ConnectionIndex < this.connections.Count ) {
            Connection connection = this.connections[ConnectionIndex];
            if ( Type == NetworkMessageType.C_LobbyPlayerNumberAssigned || Type == NetworkMessageType.C_ReconnectPlayer )
                connection.PlayerNumber = Convert.ToInt32( parts[0] );
            connection.Send( Type, Message );
        }
        if ( SendToSelf ) NetworkClientWrapper.Instance.DeliverLocally( Type, Message );
    }

    public string GetPerformanceString() {
        StringBuilder builder = new StringBuilder();
        builder.Append( "Running: " ).Append( this.IsServerRunning ).Append( ", connections: " ).Append( this.connections.Count ).Append( '\n' );
        foreach ( Connection connection in this.connections )
            builder.Append( "#" ).Append( connection.Index ).Append( " player " ).Append( connection.PlayerNumber ).Append( connection.IsClosed ? " (closed)" : "" )
                .Append( ": sent " ).Append( connection.MessagesSent ).Append( " / " ).Append( connection.BytesSent ).Append( " bytes, received " )
                .Append( connection.MessagesReceived ).Append( " / " ).Append( connection.BytesReceived ).Append( " bytes\n" );
        return builder.ToString();
    }
}
