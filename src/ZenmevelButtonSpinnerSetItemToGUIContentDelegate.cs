/// <summary>
/// Like the button set's content delegate, but also given a selection state.
/// </summary>
public delegate ZenmevelGUIContent ZenmevelButtonSpinnerSetItemToGUIContentDelegate<T>( T Item, int SelectionState );
