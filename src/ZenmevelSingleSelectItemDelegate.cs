/// <summary>
/// Returns what to draw for an item: a string, a Texture2D or a GameImage[].
/// </summary>
public delegate object ZenmevelSingleSelectItemDelegate<T>( T Item, bool IsForExpandedList );
