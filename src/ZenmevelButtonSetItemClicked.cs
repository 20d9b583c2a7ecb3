/// <summary>
/// Receives the clicked item and a double-click flag from the set.
/// </summary>
public delegate void ZenmevelButtonSetItemClicked<T>( T Item, bool IsDoubleClick );
