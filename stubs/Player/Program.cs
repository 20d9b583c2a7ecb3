// The host's part of the game engine (UnityEngine): the player program. Run from the repo root:
//   dotnet run --project stubs/Player -- [--frames N] [--script FILE]
using System;
using System.IO;

public static class Program
{
    public static int Main( string[] args )
    {
        int frames = -1;
        string script = "";
        for ( int i = 0; i < args.Length; i++ )
        {
            if ( args[i] == "--frames" && i + 1 < args.Length )
                frames = int.Parse( args[++i] );
            else if ( args[i] == "--script" && i + 1 < args.Length )
                script = File.ReadAllText( args[++i] );
            else
            {
                Console.Error.WriteLine( "usage: Player [--frames N] [--script FILE]" );
                return 2;
            }
        }
        Host.Run( script, frames, Console.Out );
        return Host.Errors.Count == 0 ? 0 : 1;
    }
}
