/// <summary>
/// Takes an item together with the new int value it changed to.
/// </summary>
public delegate void ZenmevelButtonSpinnerOnChangeDelegate<T>( T Item, int NewValue );
