// Stands in for the maker's text serialization writer: values written as text, separated by a
// delimiter; ZenmevelDeserializationBuffer reads them back in the same order. A string's own
// delimiter and escape characters are escaped, so any string round-trips. Written from its callers.
using System.Globalization;
using System.Text;

public class ZenmevelSerializationBuffer
{
    public const char Delimiter = '|';
    public const char Escape = '\\';

    private readonly StringBuilder builder = new StringBuilder();
    private static readonly ZenmevelSerializationBuffer temporaryBuffer = new ZenmevelSerializationBuffer();

    /// <summary>The shared scratch buffer, emptied; give it back with ReleaseTemporaryBuffer.</summary>
    public static ZenmevelSerializationBuffer AcquireTemporaryBuffer()
    {
        temporaryBuffer.builder.Length = 0;
        return temporaryBuffer;
    }
    public static void ReleaseTemporaryBuffer() { temporaryBuffer.builder.Length = 0; }

    public void Add( int Value ) { builder.Append( Value.ToString( CultureInfo.InvariantCulture ) ); }
    public void Add( bool Value ) { builder.Append( Value ? '1' : '0' ); }
    public void Add( char Value ) { Add( Value.ToString() ); }
    public void Add( string Value )
    {
        if ( Value == null ) return;
        foreach ( char c in Value )
        {
            if ( c == Delimiter || c == Escape ) builder.Append( Escape );
            builder.Append( c );
        }
    }

    public void AddDelimiter() { builder.Append( Delimiter ); }
    public void AddDelimiterAnd( int Value ) { AddDelimiter(); Add( Value ); }
    public void AddDelimiterAnd( bool Value ) { AddDelimiter(); Add( Value ); }
    public void AddDelimiterAnd( char Value ) { AddDelimiter(); Add( Value ); }
    public void AddDelimiterAnd( string Value ) { AddDelimiter(); Add( Value ); }

    public override string ToString() { return builder.ToString(); }
}
