/// <summary>
/// Plain pair of a unit type and how many of it to unload; both fields stay mutable.
/// </summary>
public class TransportUnloadQueueItem
{
    public ForegroundObjectType Type;
    public int AmountToUnload;

    public TransportUnloadQueueItem(ForegroundObjectType Type, int AmountToUnload)
    {
        this.Type = Type;
        this.AmountToUnload = AmountToUnload;
    }
}
