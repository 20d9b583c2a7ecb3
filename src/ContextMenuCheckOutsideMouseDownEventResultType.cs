/// <summary>
/// What a context menu did with a mouse-down that landed outside it.
/// </summary>
public enum ContextMenuCheckOutsideMouseDownEventResultType
{
    EventHadNoResult,
    EventHadResultShouldTryToCloseContextMenu,
    EventHadResultShouldNotTryToCloseContextMenu
}
