// Stands in for the maker's spreadsheet table (Zenmevel.Universal.FileParsing.Excel): a named list of
// rows of (text, style name) cells, filled by the game and written out by its ExcelExport.
using System.Collections.Generic;

public class ExcelDataTable
{
    public string TableName = "";
    public readonly List<ExcelDataRow> Rows = new List<ExcelDataRow>();

    public ExcelDataRow AddRow()
    {
        ExcelDataRow row = new ExcelDataRow();
        Rows.Add( row );
        return row;
    }
}

public class ExcelDataRow
{
    /// <summary>LeftItem: the cell text; RightItem: the style name (e.g. "s22").</summary>
    public readonly List<Pair<string, string>> Cells = new List<Pair<string, string>>();

    public void AddCell( string Text, string StyleID )
    {
        Cells.Add( Pair<string, string>.Create( Text, StyleID ) );
    }
}
