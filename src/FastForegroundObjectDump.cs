using System;

/// <summary>
/// An array-backed list of objects for hot loops: callers walk InternalArray up to
/// NumberOfValidElements. Removal moves the last element into the gap, so order is not kept.
/// </summary>
public class FastForegroundObjectDump
{
    public ForegroundObject[] InternalArray;
    public int NumberOfValidElements = 0;

    public FastForegroundObjectDump( int StartingSize )
    {
        InternalArray = new ForegroundObject[StartingSize];
    }

    public void AddItem( ForegroundObject Item )
    {
        if ( NumberOfValidElements == InternalArray.Length )
            Array.Resize( ref InternalArray, Math.Max( 4, InternalArray.Length * 2 ) );
        InternalArray[NumberOfValidElements++] = Item;
    }

    public void RemoveAt( int Index )
    {
        NumberOfValidElements--;
        InternalArray[Index] = InternalArray[NumberOfValidElements];
        InternalArray[NumberOfValidElements] = null;
    }

    public void EnsureRemoved( ForegroundObject Item )
    {
        for ( int i = 0; i < NumberOfValidElements; i++ )
        {
            if ( InternalArray[i] != Item )
                continue;
            RemoveAt( i );
            return;
        }
    }

    /// <summary>
    /// Empties the list and drops every reference it held.
    /// </summary>
    public void SlowClear()
    {
        Array.Clear( InternalArray, 0, InternalArray.Length );
        NumberOfValidElements = 0;
    }
}
