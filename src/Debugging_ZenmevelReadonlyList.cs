using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Exposes lookup, count, indexing and enumeration over a private list. Nothing in this class
/// writes to that list.
/// </summary>
public class Debugging_ZenmevelReadonlyList<T> : IEnumerable<T> { //implements the IEnumerable interface
    readonly List<T> list = new List<T>();

    public Debugging_ZenmevelReadonlyList() {
    }

    //we don't give a setter
    public bool Contains(T Item) {
        return list.Contains(Item);
    }
    public int Count { get { return list.Count; } }

    public T this[int index] {
        get { return list[index]; }
    }
    public IEnumerator<T> GetEnumerator() {
        return list.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
        return list.GetEnumerator();
    }
}

/// <summary>
/// This is a read-only variant of an array, to help keep us from mistakenly writing to a place where we didn't intend to
/// </summary>
public class Debugging_ZenmevelReadonlyArray<T> : IEnumerable<T> {
    readonly List<T> list;

    public Debugging_ZenmevelReadonlyArray(int Size) {
        // A capacity alone leaves Count at 0. The loop fills Size slots with default(T) so that
        // Length equals Size and indices 0 to Size-1 are valid.
        this.list = new List<T>(Size);
        for (int i = 0; i < Size; i++)
            this.list.Add(default(T));
    }

    //we don't give a setter
    public bool Contains(T Item) {
        return list.Contains(Item);
    }
    public int Length { get { return list.Count; } }

    /// <summary>
    /// An out-of-range index throws from the list, just as an array would.
    /// </summary>
    public T this[int index] {
        get { return list[index]; }
    }
    public IEnumerator<T> GetEnumerator() {
        return list.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
        return list.GetEnumerator();
    }
}
