using System.Collections.Generic;

/// <summary>
/// Reuses IconGroup instances between render cycles instead of allocating new ones.
/// </summary>
public class IconGroupAllocationPool
{
    private readonly List<IconGroup> all = new List<IconGroup>();
    private readonly Stack<IconGroup> free = new Stack<IconGroup>();

    public IconGroup GetNextFreeItem()
    {
        if ( free.Count > 0 )
            return free.Pop();
        IconGroup group = new IconGroup();
        all.Add( group );
        return group;
    }

    /// <summary>
    /// Returns the group to the pool. The members keep their links to it (the next reset clears
    /// them); ClearCollection empties its member list.
    /// </summary>
    public void Release( IconGroup Group, bool ClearCollection )
    {
        if ( free.Contains( Group ) )
            return;
        if ( ClearCollection )
            Group.FGObjectCollection.Clear();
        Group.FirstFGObject = null;
        Group.FGObjectWithLowestHealthPercent = null;
        Group.NumberOfShipsRepresented = 0;
        Group.NumberOfShipsRendered = 0;
        Group.IsDetectable = false;
        free.Push( Group );
    }

    public void ClearAll()
    {
        free.Clear();
        foreach ( IconGroup group in all )
            Release( group, true );
    }
}
