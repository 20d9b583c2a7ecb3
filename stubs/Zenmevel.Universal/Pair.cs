// Stands in for the maker's value pair. Written from its callers.
public struct Pair<L, R>
{
    public L LeftItem;
    public R RightItem;

    public Pair( L LeftItem, R RightItem )
    {
        this.LeftItem = LeftItem;
        this.RightItem = RightItem;
    }

    public static Pair<L, R> Create( L LeftItem, R RightItem ) { return new Pair<L, R>( LeftItem, RightItem ); }
}
