// Stands in for the maker's debug logging: every message is appended, with the time, to a log file
// in the working directory (ZenmevelDebugLog.log, or LobbySetupScriptLog.log for lobby scripts);
// Displayed messages are also echoed through UnityEngine.Debug.Log, and assertion failures and
// developer notes are written to the console's error stream. Safe to call from the AI thread.
using System;
using System.IO;

public enum Verbosity
{
    Silent,
    Displayed
}

public enum DebugLogDestination
{
    MainLog,
    LobbySetupScriptLog
}

public static class ZenmevelDebugging
{
    private static readonly object fileLock = new object();

    private static void WriteToFile( DebugLogDestination Destination, string Text )
    {
        string file = Destination == DebugLogDestination.LobbySetupScriptLog ? "LobbySetupScriptLog.log" : "ZenmevelDebugLog.log";
        lock ( fileLock )
        {
            try { File.AppendAllText( file, Text + Environment.NewLine ); }
            catch ( IOException ) { }
            catch ( UnauthorizedAccessException ) { }
        }
    }

    public static void ZenmevelDebugLog( string Message ) { ZenmevelDebugLog( Message, DebugLogDestination.MainLog, Verbosity.Displayed ); }
    public static void ZenmevelDebugLog( string Message, Verbosity Verbosity ) { ZenmevelDebugLog( Message, DebugLogDestination.MainLog, Verbosity ); }
    public static void ZenmevelDebugLog( string Message, DebugLogDestination Destination, Verbosity Verbosity )
    {
        WriteToFile( Destination, DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + Environment.NewLine + Message + Environment.NewLine );
        if ( Verbosity == Verbosity.Displayed ) UnityEngine.Debug.Log( Message );
    }

    /// <summary>Like ZenmevelDebugLog, as one line without the blank line after it.</summary>
    public static void ZenmevelDebugLogSingleLine( string Message, Verbosity Verbosity )
    {
        WriteToFile( DebugLogDestination.MainLog, DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + " " + Message );
        if ( Verbosity == Verbosity.Displayed ) UnityEngine.Debug.Log( Message );
    }

    /// <summary>Records a broken expectation with its stack trace; the caller carries on.</summary>
    public static void ProcessAssertionFailure( string Message )
    {
        string text = "Assertion failed: " + Message;
        Console.Error.WriteLine( text );
        ZenmevelDebugLog( text + Environment.NewLine + Environment.StackTrace, Verbosity.Silent );
    }

    /// <summary>A case the developer should hear about; logged like an assertion failure.</summary>
    public static void TellTheDeveloper( string Message )
    {
        ProcessAssertionFailure( Message );
    }
}
