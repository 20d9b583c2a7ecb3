using System;
using System.IO;
using Xunit;

// The game keeps its state in statics, as the engine's one process does: runs go one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Starts the game in-process the way stubs/Player does, from the repo root.</summary>
public static class GameRun
{
    /// <summary>Hosts a game on a set map, picks the home planet and starts it.</summary>
    public const string HostAndStart =
        "wait 5\nclick MainMen_btnHost\nwait 30\nwaitms 250\nclickat 287 928\nclick 40\nwait 5\nclickat 219 1013\n" +
        "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\n" +
        "type 12345\nwait 5\nclick GenerateMap\nwait 30\nclickat 768 333\nwait 10\nclick StartGame\nwait 200\n";

    /// <summary>Lets the game reach the main menu when this process has not started it yet. The
    /// lobby's first-visit welcome is taken as seen, so that a script may go straight into the
    /// lobby whichever test runs first.</summary>
    public static void StartAtMainMenu()
    {
        Run( "wait 300\n", 300 );
        Game.Instance.GameSettings.CurrentProfile.HasSeenLobbyWelcomeMessage = true;
    }

    public static string Run( string Script, int Frames = -1 )
    {
        string dir = Directory.GetCurrentDirectory();
        while ( !File.Exists( Path.Combine( dir, "Game.sln" ) ) )
            dir = Path.GetDirectoryName( dir );
        Directory.SetCurrentDirectory( dir );
        string screen = Host.Run( Script, Frames );
        Assert.Empty( Host.Errors );
        return screen;
    }

    /// <summary>Goes on with the running game. Each run starts with the mouse at the top left,
    /// where it would scroll the planet view, so it is brought to the middle first.</summary>
    public static string Play( string Script, int Frames = -1 )
    {
        return Run( "move 960 540\n" + Script, Frames );
    }

    /// <summary>Lets the game run until Done holds; the simulation keeps real time, so frames alone
    /// say little about how far it got.</summary>
    public static void RunUntil( Func<bool> Done )
    {
        for ( int i = 0; i < 40 && !Done(); i++ )
            Play( "", 60 );
        Assert.True( Done() );
    }

    /// <summary>A chat line sent from the chat box (opened with Return).</summary>
    public static string Chat( string Line )
    {
        return "key Return\nwait 3\ntype " + Line + "\nclick Send\nwait 20\n";
    }
}
