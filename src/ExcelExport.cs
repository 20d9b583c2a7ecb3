/*
 * One pass over the rows builds the cell XML and the list of style declarations together, adding
 * each style name the first time it is met. The finished pieces are then wrapped in a workbook
 * with one worksheet. Every name and value goes through SecurityElement.Escape, so markup
 * characters in cells cannot break the XML.
 */
using System.IO;
using System.Security;
using System.Text;

/// <summary>
/// Writes a table as an Excel XML spreadsheet (one worksheet named after the table; each cell
/// keeps its style name, all of which are declared as plain styles).
/// </summary>
public static class ExcelExport
{
    public static void ExportExcel( string FileName, ExcelDataTable Table )
    {
        StringBuilder styles = new StringBuilder();
        StringBuilder rows = new StringBuilder();
        // Style names already declared, kept in the order first seen. Styles appears before the
        // rows in the output, so each is declared once before any cell uses it.
        System.Collections.Generic.List<string> styleIDs = new System.Collections.Generic.List<string>();
        foreach ( ExcelDataRow row in Table.Rows )
        {
            rows.Append( "<Row>" );
            foreach ( Pair<string, string> cell in row.Cells )
            {
                if ( !styleIDs.Contains( cell.RightItem ) )
                {
                    styleIDs.Add( cell.RightItem );
                    styles.Append( "<Style ss:ID=\"" ).Append( SecurityElement.Escape( cell.RightItem ) ).Append( "\"/>" );
                }
                // Every cell is written with type String, so numbers appear as text in the sheet.
                rows.Append( "<Cell ss:StyleID=\"" ).Append( SecurityElement.Escape( cell.RightItem ) ).Append( "\"><Data ss:Type=\"String\">" )
                    .Append( SecurityElement.Escape( cell.LeftItem ) ).Append( "</Data></Cell>" );
            }
            rows.Append( "</Row>\n" );
        }

        // Worksheet names are cut to 31 characters, so a 40-character table name keeps only its
        // first 31.
        string sheetName = Table.TableName.Length > 31 ? Table.TableName.Substring( 0, 31 ) : Table.TableName;
        StringBuilder xml = new StringBuilder();
        xml.Append( "<?xml version=\"1.0\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n" );
        xml.Append( "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\n" );
        xml.Append( "<Styles>" ).Append( styles ).Append( "</Styles>\n" );
        xml.Append( "<Worksheet ss:Name=\"" ).Append( SecurityElement.Escape( sheetName ) ).Append( "\"><Table>\n" );
        xml.Append( rows );
        xml.Append( "</Table></Worksheet>\n</Workbook>\n" );

        // A bare file name gives an empty directory, so nothing is created and the file goes to
        // the current directory.
        string directory = Path.GetDirectoryName( FileName );
        if ( directory.Length > 0 )
            Directory.CreateDirectory( directory );
        // Overwrites any file already at that path.
        File.WriteAllText( FileName, xml.ToString() );
    }
}
