// Stands in for the game engine (UnityEngine): a download. Only local files are read (a file://
// address or a plain path), at once.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        public WWW( string url )
        {
            this.url = url;
            string path = url.StartsWith( "file://", StringComparison.OrdinalIgnoreCase ) ? new Uri( url ).LocalPath : url;
            try
            {
                bytes = File.ReadAllBytes( path );
            }
            catch ( Exception e )
            {
                error = e.Message;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }

        /// <summary>Null when the file was read.</summary>
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString( bytes ); } }
    }
}
