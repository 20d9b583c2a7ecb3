using System.Collections.Generic;

/// <summary>
/// Counts the border colours of an icon group's members to find the one most of them share.
/// </summary>
public class BorderColorCounter
{
    private readonly Dictionary<BorderColor, int> counts = new Dictionary<BorderColor, int>();

    public void ResetCount()
    {
        counts.Clear();
    }

    public void IncrementCountForColor( BorderColor Color )
    {
        int count;
        counts.TryGetValue( Color, out count );
        counts[Color] = count + 1;
    }

    /// <summary>
    /// With nothing counted the group keeps its default, AlmostWhite.
    /// </summary>
    public BorderColor GetColorWithHighestCount()
    {
        BorderColor best = BorderColor.AlmostWhite;
        int bestCount = 0;
        foreach ( KeyValuePair<BorderColor, int> pair in counts )
        {
            if ( pair.Value > bestCount )
            {
                best = pair.Key;
                bestCount = pair.Value;
            }
        }
        return best;
    }
}
