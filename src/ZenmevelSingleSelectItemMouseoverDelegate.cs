/// <summary>
/// Called with the single-select item that is under the mouse.
/// </summary>
public delegate void ZenmevelSingleSelectItemMouseoverDelegate<T>( T Item );
