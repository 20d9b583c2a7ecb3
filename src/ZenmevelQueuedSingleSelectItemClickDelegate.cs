/// <summary>
/// Holds a selection-changed handler with the new and previous items fixed when it is queued;
/// Execute passes the new item first and the old one second, in the delegate's NewSelection,
/// OldSelection order.
/// </summary>
public class ZenmevelQueuedSingleSelectItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelSingleSelectSelectionChangedDelegate<T> changedDelegate;
    private readonly T item;
    private readonly T oldItem;

    public ZenmevelQueuedSingleSelectItemClickDelegate( ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item, T OldItem )
    {
        this.changedDelegate = Delegate;
        this.item = Item;
        this.oldItem = OldItem;
    }

    public override void Execute()
    {
        this.changedDelegate( this.item, this.oldItem );
    }
}
