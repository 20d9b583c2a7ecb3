// Stands in for the maker's reference pair: like Pair, but a class, so its items can be changed in place.
// Written from its callers.
public class RefPair<L, R>
{
    public L LeftItem;
    public R RightItem;

    public RefPair( L LeftItem, R RightItem )
    {
        this.LeftItem = LeftItem;
        this.RightItem = RightItem;
    }

    public static RefPair<L, R> Create( L LeftItem, R RightItem ) { return new RefPair<L, R>( LeftItem, RightItem ); }
}
