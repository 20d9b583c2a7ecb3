// Stands in for the maker's XML helpers, over System.Xml: load a file's root element, read
// attributes with defaults, list child elements, and remember which attribute names were asked for
// (so a reader can reject attributes it does not know). Written from its callers.
using System;
using System.Collections.Generic;
using System.Xml;

public static class ZenmevelXML
{
    private static List<string> rememberedAttributeNames = null;

    public static void StartRememberingRequestedAttributeNames() { rememberedAttributeNames = new List<string>(); }
    public static List<string> GetRememberedRequestedAttributeNames() { return rememberedAttributeNames ?? new List<string>(); }

    /// <summary>The root element of the XML file, or null when it is missing or does not parse.</summary>
    public static XmlElement ZenmevelLoadRootElement( string Filename )
    {
        try
        {
            XmlDocument document = new XmlDocument();
            document.Load( Filename );
            return document.DocumentElement;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelLoadRootElement: could not load " + Filename + ": " + e.Message, Verbosity.Silent );
            return null;
        }
    }

    private static string GetAttribute( XmlElement Element, string Name )
    {
        if ( rememberedAttributeNames != null && !rememberedAttributeNames.Contains( Name ) ) rememberedAttributeNames.Add( Name );
        return Element.HasAttribute( Name ) ? Element.GetAttribute( Name ) : null;
    }

    public static string ZenmevelGetAttributeAsString( XmlElement Element, string Name ) { return ZenmevelGetAttributeAsString( Element, Name, "" ); }
    public static string ZenmevelGetAttributeAsString( XmlElement Element, string Name, string Default )
    {
        return GetAttribute( Element, Name ) ?? Default;
    }

    public static int ZenmevelGetAttributeAsInt( XmlElement Element, string Name ) { return ZenmevelGetAttributeAsInt( Element, Name, 0 ); }
    public static int ZenmevelGetAttributeAsInt( XmlElement Element, string Name, int Default )
    {
        string value = GetAttribute( Element, Name );
        return value == null ? Default : Convert.ToInt32( value.Trim() );
    }

    /// <summary>The enum member named by the attribute; throws on a name the enum does not have.</summary>
    public static T ZenmevelGetAttributeAsEnum<T>( XmlElement Element, string Name ) where T : struct, Enum { return ZenmevelGetAttributeAsEnum( Element, Name, default( T ) ); }
    public static T ZenmevelGetAttributeAsEnum<T>( XmlElement Element, string Name, T Default ) where T : struct, Enum
    {
        string value = GetAttribute( Element, Name );
        return value == null ? Default : (T)Enum.Parse( typeof( T ), value.Trim() );
    }

    public static List<string> ZenmevelGetAllAttributeNames( XmlElement Element )
    {
        List<string> result = new List<string>();
        foreach ( XmlAttribute attribute in Element.Attributes ) result.Add( attribute.Name );
        return result;
    }

    public static List<XmlElement> ZenmevelGetChildren( XmlElement Element ) { return ZenmevelGetChildrenOfType( Element, null ); }
    /// <summary>The child elements with the given name (all child elements when Name is null).</summary>
    public static List<XmlElement> ZenmevelGetChildrenOfType( XmlElement Element, string Name )
    {
        List<XmlElement> result = new List<XmlElement>();
        foreach ( XmlNode node in Element.ChildNodes )
            if ( node is XmlElement && ( Name == null || node.Name == Name ) ) result.Add( (XmlElement)node );
        return result;
    }
}
