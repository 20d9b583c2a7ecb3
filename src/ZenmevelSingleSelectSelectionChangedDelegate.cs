/// <summary>
/// Receives the newly chosen item first, then the item it replaced.
/// </summary>
public delegate void ZenmevelSingleSelectSelectionChangedDelegate<T>( T NewSelection, T OldSelection );
