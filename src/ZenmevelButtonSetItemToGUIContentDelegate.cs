/// <summary>
/// Maps an item to the images and text its button shows.
/// </summary>
public delegate ZenmevelGUIContent ZenmevelButtonSetItemToGUIContentDelegate<T>( T Item );
