/// <summary>
/// Callback that takes a ContextMenuClickData from a context menu click.
/// </summary>
public delegate void ContextMenuClickDelegate( ContextMenuClickData ClickData );
