// Stands in for the maker's small ordered key-value list: pairs keep their insertion order (or the order
// of the last Sort) and can be walked by index. A missing key reads as the value type's default.
// Written from its callers.
using System;
using System.Collections.Generic;

public class ZenmevelSparseLookupPair<K, V>
{
    public K Key;
    public V Value;
}

public class ZenmevelSparseLookup<K, V>
{
    private readonly List<ZenmevelSparseLookupPair<K, V>> pairs = new List<ZenmevelSparseLookupPair<K, V>>();
    private static readonly EqualityComparer<K> comparer = EqualityComparer<K>.Default;

    public ZenmevelSparseLookup() { }
    public static ZenmevelSparseLookup<K, V> Create() { return new ZenmevelSparseLookup<K, V>(); }

    private int IndexOf( K Key )
    {
        for ( int i = 0; i < pairs.Count; i++ )
            if ( comparer.Equals( pairs[i].Key, Key ) ) return i;
        return -1;
    }

    public int GetPairCount() { return pairs.Count; }
    public ZenmevelSparseLookupPair<K, V> GetPairByIndex( int Index ) { return pairs[Index]; }
    public bool GetHasKey( K Key ) { return IndexOf( Key ) >= 0; }

    public V GetItemForKey( K Key )
    {
        int i = IndexOf( Key );
        return i < 0 ? default( V ) : pairs[i].Value;
    }

    /// <summary>Replaces the value of an existing key, or adds the pair at the end.</summary>
    public void SetItemForKey( K Key, V Value )
    {
        int i = IndexOf( Key );
        if ( i < 0 ) AddPair( Key, Value ); else pairs[i].Value = Value;
    }

    /// <summary>Adds the pair at the end without looking for the key.</summary>
    public void AddPair( K Key, V Value )
    {
        pairs.Add( new ZenmevelSparseLookupPair<K, V> { Key = Key, Value = Value } );
    }

    public V this[K Key]
    {
        get { return GetItemForKey( Key ); }
        set { SetItemForKey( Key, value ); }
    }

    public void Clear() { pairs.Clear(); }
    public void Sort( Comparison<ZenmevelSparseLookupPair<K, V>> Comparison ) { pairs.Sort( Comparison ); }
}
