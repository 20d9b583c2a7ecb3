// Stands in for the maker's text serialization reader: reads back, in order, the values a
// ZenmevelSerializationBuffer wrote. Written from its callers.
using System.Globalization;
using System.Text;

public class ZenmevelDeserializationBuffer
{
    private readonly string text;
    private int position;
    private readonly StringBuilder value = new StringBuilder();

    public ZenmevelDeserializationBuffer( string Text ) { text = Text ?? ""; }

    /// <summary>The next value, unescaped; reading moves past the delimiter that ends it.</summary>
    public string ReadString()
    {
        value.Length = 0;
        while ( position < text.Length )
        {
            char c = text[position++];
            if ( c == ZenmevelSerializationBuffer.Delimiter ) break;
            if ( c == ZenmevelSerializationBuffer.Escape && position < text.Length ) c = text[position++];
            value.Append( c );
        }
        return value.ToString();
    }

    public int ReadInt32() { return int.Parse( ReadString(), NumberStyles.Integer, CultureInfo.InvariantCulture ); }
    public bool ReadBool() { return ReadString() == "1"; }
}
