/// <summary>
/// Callback given a value's old and new text when that value changes.
/// </summary>
public delegate void OnChangeDelegate( string OldValue, string NewValue );
