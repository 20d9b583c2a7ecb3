/*
 * Holds one grid row: its cells in column order and its height limits, which ZenmevelGrid reads on
 * every Render. With the default 20 and 20 the row stays 20 high and no text is measured. Each
 * AddCell appends a single text or image cell and returns it for further setup.
 */
using System.Collections.Generic;

public class ZenmevelGridRow
{
    public readonly ZenmevelGrid Table;
    public readonly List<ZenmevelGridCell> Cells = new List<ZenmevelGridCell>();
    public int MinimumHeight = 20;
    /// <summary>
    /// A row taller than its minimum grows with its wrapped text up to this height.
    /// </summary>
    public int MaximumHeight = 20;

    public ZenmevelGridRow( ZenmevelGrid Table )
    {
        this.Table = Table;
    }

    public ZenmevelGridCell AddCell( string Text )
    {
        return this.AddCell( Text, false );
    }

    public ZenmevelGridCell AddCell( string Text, bool IsHeader )
    {
        ZenmevelGridCell cell = new ZenmevelGridCell();
        cell.Text = Text;
        cell.IsHeader = IsHeader;
        this.Cells.Add( cell );
        return cell;
    }

    public ZenmevelGridCell AddCell( GameImage Image )
    {
        ZenmevelGridCell cell = new ZenmevelGridCell();
        cell.Image = Image;
        this.Cells.Add( cell );
        return cell;
    }
}
