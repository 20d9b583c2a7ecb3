/// <summary>
/// Holds a set item's click handler together with the item and double-click flag fixed at click
/// time, so Execute later passes those values even if the set has changed since.
/// </summary>
public class ZenmevelQueuedButtonSetItemClickDelegate<T> : ZenmevelQueuedClickDelegate
{
    private readonly ZenmevelButtonSetItemClicked<T> clickDelegate;
    private readonly T item;
    private readonly bool isDoubleClick;

    public ZenmevelQueuedButtonSetItemClickDelegate( ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick )
    {
        this.clickDelegate = Delegate;
        this.item = Item;
        this.isDoubleClick = IsDoubleClick;
    }

    public override void Execute()
    {
        this.clickDelegate( this.item, this.isDoubleClick );
    }
}
