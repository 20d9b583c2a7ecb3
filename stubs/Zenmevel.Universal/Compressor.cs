// Stands in for the maker's string compressor: GZip (System.IO.Compression) over UTF-8, carried as
// Base64 so the result fits in '|'-separated save lines and network messages.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

public static class Compressor
{
    /// <summary>IsForNetwork only tells where the text goes; the format is the same.</summary>
    public static string CompressStringGZip( string Text, bool IsForNetwork )
    {
        byte[] raw = Encoding.UTF8.GetBytes( Text ?? "" );
        using ( MemoryStream output = new MemoryStream() )
        {
            using ( GZipStream gzip = new GZipStream( output, CompressionLevel.Optimal, true ) )
                gzip.Write( raw, 0, raw.Length );
            return Convert.ToBase64String( output.ToArray() );
        }
    }

    public static string DecompressStringGZip( string Compressed, bool IsForNetwork )
    {
        if ( string.IsNullOrEmpty( Compressed ) ) return "";
        using ( GZipStream gzip = new GZipStream( new MemoryStream( Convert.FromBase64String( Compressed ) ), CompressionMode.Decompress ) )
        using ( StreamReader reader = new StreamReader( gzip, Encoding.UTF8 ) )
            return reader.ReadToEnd();
    }
}
