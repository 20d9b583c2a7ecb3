// Stands in for the game engine (UnityEngine): the running application.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback( string condition, string stackTrace, LogType type );

        private static LogCallback logCallback;

        /// <summary>None of the platforms the code names, so it finds its data folder itself.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>The folder the player's files are in.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd( '/', '\\' ); } }

        public static int targetFrameRate { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>Set by Quit; the host ends its frame loop when it sees it.</summary>
        internal static bool IsQuitting { get; private set; }

        public static void Quit()
        {
            IsQuitting = true;
        }

        public static void RegisterLogCallback( LogCallback handler )
        {
            logCallback = handler;
        }

        /// <summary>There is no renderer, so no picture is taken.</summary>
        public static void CaptureScreenshot( string filename ) { }

        internal static void CallLogCallback( string condition, string stackTrace, LogType type )
        {
            LogCallback handler = logCallback;
            if ( handler != null )
                handler( condition, stackTrace, type );
        }

        /// <summary>An exception that escaped a script message: printed and passed to the log callback.</summary>
        internal static void ReportException( Exception e )
        {
            Console.Error.WriteLine( e );
            CallLogCallback( e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception );
        }

        internal static void Reset()
        {
            IsQuitting = false;
            logCallback = null;
            targetFrameRate = 0;
        }
    }
}
