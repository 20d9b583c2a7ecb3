using System.IO;
using Xunit;

// The game keeps its state in statics, as the engine's one process does: runs go one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Starts the game in-process the way stubs/Player does, from the repo root.</summary>
public static class GameRun
{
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
}
