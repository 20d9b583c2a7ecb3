using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
    /// <summary>A port free now for TCP and UDP alike (the host takes both), so no other game on
    /// this machine answers.</summary>
    private static int FreePort()
    {
        while ( true )
        {
            TcpListener listener = new TcpListener( IPAddress.Any, 0 );
            listener.Start();
            int port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
            listener.Stop();
            try
            {
                new UdpClient( port ).Close();
                return port;
            }
            catch ( SocketException )
            {
            }
        }
    }

    /// <summary>Runs Script in-process with the settings' port set to Port and chat on Return,
    /// after Before; Check sees what it showed and the game it left, before the settings are put
    /// back and the game is left.</summary>
    private static void RunOnPort( int Port, string Script, Action Before, Action<string> Check )
    {
        GameRun.Run( "wait 5\n", 5 );
        // Earlier runs in this process may have left a server on another port.
        NetworkServerWrapper.Instance.ShutDown( false );
        GameSettings settings = Game.Instance.GameSettings;
        int port = settings.NetworkPort;
        KeyCode chat = settings.Bindings.Bindings[KeyBind.OpenChatPopup].Key;
        settings.NetworkPort = Port;
        settings.Bindings.Bindings[KeyBind.OpenChatPopup].Key = KeyCode.Return;
        settings.SaveToDisk();
        try
        {
            if ( Before != null )
                Before();
            Check( GameRun.Run( Script ) );
        }
        finally
        {
            NetworkServerWrapper.Instance.ShutDown( false );
            NetworkClientWrapper.Instance.ShutDown( false );
            Game.Instance.ShutdownGame( false, true );
            settings = GameSettings.LoadFromDisk();
            settings.NetworkPort = port;
            settings.Bindings.Bindings[KeyBind.OpenChatPopup].Key = chat;
            settings.SaveToDisk();
        }
    }

    /// <summary>
    /// This process hosts and takes its home the moment the joiner shows in its lobby; the host
    /// program joins it from its own data folder, found through LAN discovery, leaves the lobby
    /// and joins again into the slot it freed. Both lobbies see both players, readiness and lobby
    /// chat go across, the game starts, chat goes across in game, the joiner keeps up turn by turn
    /// with no desync, and once it quits it is shown not connected.
    /// </summary>
    [Fact]
    public void AJoiningProgramPlaysTheHostedGameInStep()
    {
        int port = FreePort();
        string folder = Path.Combine( Path.GetTempPath(), "mp-join-" + port );
        Process joiner = null;
        try
        {
            string repo = Directory.GetCurrentDirectory();
            while ( !File.Exists( Path.Combine( repo, "Game.sln" ) ) )
                repo = Path.GetDirectoryName( repo );
            Directory.CreateDirectory( Path.Combine( folder, "RuntimeData", "Settings" ) );
            foreach ( string file in Directory.GetFiles( Path.Combine( repo, "RuntimeData" ), "*", SearchOption.AllDirectories ) )
            {
                if ( !file.Contains( "Language" ) && !file.Contains( "Logic" ) )
                    continue;
                string copy = Path.Combine( folder, Path.GetRelativePath( repo, file ) );
                Directory.CreateDirectory( Path.GetDirectoryName( copy ) );
                File.Copy( file, copy, true );
            }
            File.WriteAllText( Path.Combine( folder, "RuntimeData", "Settings", "Settings.txt" ),
                "NetworkPort=" + port + "\nProfile=0°Joiner°-16776961°°°1\nCurrentProfile=0\nBinding=OpenChatPopup,Return,0\n" );
            File.WriteAllText( Path.Combine( folder, "join.txt" ),
                "waitfor 60 MainMen_btnJoin\nclick MainMen_btnJoin\nwaitfor 120 |Lobby\nclick |Lobby\nwaitfor 60 12345\nwait 60\n" +
                "click Exit\nwaitfor 60 MainMen_btnJoin\nclick MainMen_btnJoin\nwait 30\nwaitfor 120 |Lobby\nclick |Lobby\nwaitfor 60 12345\nwait 60\n" +
                "clickat 282 223\nwait 10\nclickat 1673 214\nclickat 1684 764\ntype hello from joiner\nclick Send\n" +
                "waitfor 120 TrialRemaining\nwaitfor 60 in game from host\nkey Return\nwait 5\ntype in game from joiner\nclick Send\nwaitms 3000\nscreen\nquit\n" );
            ProcessStartInfo start = new ProcessStartInfo( "dotnet" );
            start.ArgumentList.Add( typeof( Host ).Assembly.Location );
            start.ArgumentList.Add( "--script" );
            start.ArgumentList.Add( "join.txt" );
            start.WorkingDirectory = folder;
            start.RedirectStandardOutput = true;
            string joined = "";

            RunOnPort( port,
                "waitfor 60 MainMen_btnHost\nclick MainMen_btnHost\nwait 30\nclickat 1002 573\nwait 5\n" +
                "clickat 287 928\nclick 40\nwait 5\nclickat 219 1013\n" +
                "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\n" +
                "type 12345\nwait 5\nclick GenerateMap\nwait 30\nwaitfor 120 JoinerTrialPlayer\nclickat 768 333\nwaitfor 120 Joiner: hello from joiner\nscreen\nclickat 1673 184\nwait 10\nclick StartGame\n" +
                "waitfor 120 TrialRemaining\nwait 30\nkey Return\nwait 5\ntype in game from host\nclick Send\nwaitfor 60 in game from joiner\nscreen\nwaitms 3500\n" +
                "click GameButton_OpenStatsWindow\nwaitfor 60 Score_NotConn\nscreen\nquit\n",
                delegate
                {
                    joiner = Process.Start( start );
                    joiner.OutputDataReceived += ( sender, line ) => { if ( line.Data != null ) lock ( start ) joined += line.Data + "\n"; };
                    joiner.BeginOutputReadLine();
                }, delegate( string screen )
                {
                    // The lobby showed both players and their chat, the game started (so both were
                    // ready and the freed slot the joiner took again had its role), and the game
                    // showed the joiner's line.
                    Assert.Contains( "JoinerTrialPlayer", screen );
                    Assert.Contains( "Joiner: hello from joiner", screen );
                    Assert.Contains( "Joiner:    in game from joiner", screen );
                    // The joiner has quit: the statistics window shows it not connected.
                    Assert.Contains( "(Score_NotConn)", screen.Substring( screen.LastIndexOf( "screen (" ) ) );
                    Player host = Game.Instance.players[0], other = Game.Instance.players[1];
                    Assert.Equal( "Joiner", other.Name );
                    // Turns went on in step (the host runs at most the one turn it issued ahead),
                    // and at each turn the joiner reported the same state as the host.
                    Assert.True( host.LastStartedTurn > 10 );
                    Assert.InRange( host.LastStartedTurn - other.LastStartedTurn, 0, 1 );
                    Assert.NotEmpty( other.LastFullScoreString );
                    Assert.Equal( host.LastFullScoreString, other.LastFullScoreString );
                    Assert.False( Game.Instance.HasHadDesync );
                } );

            Assert.True( joiner.WaitForExit( 60000 ) );
            joiner.WaitForExit();
            lock ( start )
            {
                Assert.Contains( "in game from host", joined );
                Assert.Contains( "TrialRemaining", joined );
            }
            // The host's pick, made as the joiner showed in its lobby, waited there for the map.
            Assert.False( File.Exists( Path.Combine( folder, "RuntimeData", "ClientReceivingData.txt" ) ) );
            Assert.Equal( 0, joiner.ExitCode );
        }
        finally
        {
            if ( joiner != null && !joiner.HasExited )
                joiner.Kill( true );
            Directory.Delete( folder, true );
        }
    }

    /// <summary>Joining an address where no game is hosted fails at once and leaves the player
    /// at the main menu with the reason.</summary>
    [Fact]
    public void JoiningAWrongAddressFailsWithoutAHang()
    {
        Stopwatch watch = Stopwatch.StartNew();
        RunOnPort( FreePort(),
            "waitfor 60 MainMen_btnJoin\nclick MainMen_btnJoin\nwait 5\nclick DirectConnect\nwait 5\ntype 127.0.0.1\nclick Connect\nwait 30\nscreen\nclick OK\nwait 5\nscreen\nquit\n",
            null, delegate( string screen )
            {
                Assert.True( watch.Elapsed.TotalSeconds < 60 );
                Assert.Contains( "ConnectionFailedT", screen );
                Assert.Contains( "refused", screen );
                Assert.Contains( "MainMen_btnHost", screen.Substring( screen.LastIndexOf( "screen (" ) ) );
                Assert.False( NetworkClientWrapper.Instance.IsClientRunning );
            } );
    }
}
