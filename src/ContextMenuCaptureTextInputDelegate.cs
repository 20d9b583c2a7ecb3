/// <summary>
/// Callback that takes a context menu's captured text as one string.
/// </summary>
public delegate void ContextMenuCaptureTextInputDelegate( string Text );
