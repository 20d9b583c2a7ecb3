/// <summary>
/// Returns the item's new selection state.
/// </summary>
public delegate int ZenmevelButtonSpinnerClickDelegate<T>( T Item, int ValueBeforeClick, ClickType MouseClickType );
