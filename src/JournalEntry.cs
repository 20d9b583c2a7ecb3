using System.Collections.Generic;

/// <summary>
/// A story entry shown in the journal tab of the stats window. Its titles and text come from the
/// journal strings under keys named after its type; a related planet's name fills in {0}.
/// </summary>
public class JournalEntry
{
    public readonly JournalEntryType Type;
    public readonly int RelatedPlanetNumber;
    public readonly int GameSecondCreated;

    private JournalEntry( JournalEntryType Type, int RelatedPlanetNumber )
    {
        this.Type = Type;
        this.RelatedPlanetNumber = RelatedPlanetNumber;
        this.GameSecondCreated = Game.Instance.GameSecond;
    }

    public static JournalEntry GenerateNewJournalEntry( JournalEntryType Type )
    {
        return GenerateNewJournalEntry( Type, -1 );
    }

    /// <summary>
    /// Adds the entry to the game's journal, marks it not yet read and returns it.
    /// </summary>
    public static JournalEntry GenerateNewJournalEntry( JournalEntryType Type, int RelatedPlanetNumber )
    {
        JournalEntry entry = new JournalEntry( Type, RelatedPlanetNumber );
        Game.Instance.JournalEntries.Add( entry );
        InGameStatsWindow.Instance.JournalEntriesNotViewedYet.Add( entry );
        return entry;
    }

    public static bool CheckForExistenceOfJournalEntry( JournalEntryType Type )
    {
        foreach ( JournalEntry entry in Game.Instance.JournalEntries )
        {
            if ( entry.Type == Type )
                return true;
        }
        return false;
    }

    public static void RemoveJournalEntriesOfType( JournalEntryType Type )
    {
        Game.Instance.JournalEntries.RemoveAll( entry => entry.Type == Type );
        InGameStatsWindow.Instance.JournalEntriesNotViewedYet.RemoveAll( entry => entry.Type == Type );
    }

    private string GetString( string Suffix )
    {
        string value = Language.CurrentJournalStrings.GetValue( "Journal_" + Type + Suffix );
        if ( RelatedPlanetNumber >= 0 && RelatedPlanetNumber < Game.Instance.planets.Count )
            value = value.Replace( "{0}", Game.Instance.planets[RelatedPlanetNumber].Name );
        return value;
    }

    public string GetJournalShortTitle()
    {
        return GetString( "_ShortTitle" );
    }

    public string GetJournalLongTitle()
    {
        return GetString( "_LongTitle" );
    }

    public string GetJournalText()
    {
        return GetString( "_Text" );
    }
}
