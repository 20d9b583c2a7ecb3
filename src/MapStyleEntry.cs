/*
 * Builds an entry for every MapStyle except Unknown when the type is first used, and keeps each
 * one both in a lookup by style and in a list. Each entry takes its expansion from its style's
 * name. It reads its text and description from the current language on every access, so they
 * follow a language change.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A map style as the lobby lists it. Styles named EXPn_... belong to expansion n; the texts come
/// from the language entries MapStyle_STYLE and MapStyle_STYLE_Description.
/// </summary>
public class MapStyleEntry
{
    public static readonly Dictionary<MapStyle, MapStyleEntry> Dictionary = new Dictionary<MapStyle, MapStyleEntry>();
    public static readonly List<MapStyleEntry> List = new List<MapStyleEntry>();

    public readonly MapStyle Style;
    public readonly Expansion AssociatedExpansion = Expansion.None;

    static MapStyleEntry()
    {
        foreach ( MapStyle style in Enum.GetValues( typeof( MapStyle ) ) )
        {
            // Unknown gets no entry, so Dictionary[MapStyle.Unknown] throws.
            if ( style == MapStyle.Unknown )
                continue;
            MapStyleEntry entry = new MapStyleEntry( style );
            Dictionary[style] = entry;
            List.Add( entry );
        }
    }

    private MapStyleEntry( MapStyle Style )
    {
        this.Style = Style;
        string name = Style.ToString();
        // Only the one character after "EXP" is read: a name starting "EXP2_" gives '2' - '0' = 2,
        // which is cast to Expansion.
        if ( name.StartsWith( "EXP" ) && name.Length > 3 && char.IsDigit( name[3] ) )
            this.AssociatedExpansion = (Expansion)( name[3] - '0' );
    }

    public string Text
    {
        get { return Language.Current.GetValue( "MapStyle_" + Style ); }
    }

    public string Description
    {
        get { return Language.Current.GetValue( "MapStyle_" + Style + "_Description" ); }
    }

    public override string ToString()
    {
        return Text;
    }
}
