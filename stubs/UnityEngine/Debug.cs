// Stands in for the game engine (UnityEngine): logging and the profiler's sample markers.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Printed to the console and passed to the log callback.</summary>
        public static void Log( object message )
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine( text );
            Application.CallLogCallback( text, "", LogType.Log );
        }
    }

    /// <summary>There is no profiler: the sample markers record nothing.</summary>
    public static class Profiler
    {
        public static void BeginSample( string name ) { }
        public static void EndSample() { }
    }
}
