/// <summary>
/// A journal entry of the older kind, written out in full when it is made (the epilogue).
/// </summary>
public class LegacyJournalEntry
{
    public readonly LegacyJournalEntryType Type;
    public readonly string Title;
    public readonly string Text;
    public readonly int GameSecond;

    public LegacyJournalEntry( LegacyJournalEntryType Type, string Title, string Text, int GameSecond )
    {
        this.Type = Type;
        this.Title = Title;
        this.Text = Text;
        this.GameSecond = GameSecond;
    }
}
