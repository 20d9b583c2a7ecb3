using System.Collections.Generic;

/// <summary>
/// Lobby entry for one map style. The name comes from the map styles language table, the
/// description from "MapStyle_Desc_" followed by the enum name. A style named "EXPn_..." belongs to
/// expansion n. Unknown is not offered. The table fills itself on first use.
/// </summary>
public class MapStyleEntry
{
    public readonly MapStyle Style;
    public readonly string Text;
    public readonly string Description;
    public readonly Expansion AssociatedExpansion = Expansion.None;

    public static readonly Dictionary<MapStyle, MapStyleEntry> Dictionary = new Dictionary<MapStyle, MapStyleEntry>();
    public static readonly List<MapStyleEntry> List = new List<MapStyleEntry>();

    private MapStyleEntry(MapStyle Style)
    {
        this.Style = Style;
        string name = Style.ToString();
        this.Text = Language.CurrentMapStyles.GetValue(name);
        this.Description = Language.Current.GetValue("MapStyle_Desc_" + name);
        if (name.StartsWith("EXP"))
            this.AssociatedExpansion = (Expansion)(name[3] - '0');
    }

    static MapStyleEntry()
    {
        foreach (MapStyle style in System.Enum.GetValues(typeof(MapStyle)))
        {
            if (style == MapStyle.Unknown)
                continue;
            MapStyleEntry entry = new MapStyleEntry(style);
            Dictionary[style] = entry;
            List.Add(entry);
        }
    }

    public override string ToString()
    {
        return this.Text;
    }
}
