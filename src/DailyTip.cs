using System.Collections.Generic;

/// <summary>
/// The tips of the day shown on the main menu, read from the language entries DailyTip1,
/// DailyTip2, ... up to the first that is missing. A web address in a tip is its Hyperlink.
/// </summary>
public class DailyTip
{
    private static List<DailyTip> listOfAll = null;

    public readonly string Text;
    public readonly string Hyperlink;

    private DailyTip( string Text )
    {
        this.Text = Text;
        int start = Text.IndexOf( "http" );
        if ( start < 0 )
            this.Hyperlink = "";
        else
        {
            int end = Text.IndexOfAny( new char[] { ' ', '\n', '\t' }, start );
            this.Hyperlink = end < 0 ? Text.Substring( start ) : Text.Substring( start, end - start );
        }
    }

    /// <summary>
    /// Never empty: the first tip is listed even when its entry is missing.
    /// </summary>
    public static List<DailyTip> ListOfAll
    {
        get
        {
            if ( listOfAll == null )
            {
                listOfAll = new List<DailyTip>();
                for ( int i = 1; Language.Current.GetValueIfExists( "DailyTip" + i ) != ""; i++ )
                    listOfAll.Add( new DailyTip( Language.Current.GetValue( "DailyTip" + i ) ) );
                if ( listOfAll.Count == 0 )
                    listOfAll.Add( new DailyTip( Language.Current.GetValue( "DailyTip1" ) ) );
            }
            return listOfAll;
        }
    }
}
