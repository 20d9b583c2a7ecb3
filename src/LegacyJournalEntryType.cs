/// <summary>
/// Kinds of legacy journal entry. Only the epilogue is defined.
/// </summary>
public enum LegacyJournalEntryType
{
    EPILOGUE
}
