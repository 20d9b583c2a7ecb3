/// <summary>
/// Called during Render with the item under the mouse.
/// </summary>
public delegate void ZenmevelButtonSetItemMouseoverDelegate<T>( T Item );
