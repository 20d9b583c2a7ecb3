using System;
using System.Collections.Generic;

/// <summary>
/// This is a simple class that implements IComparer, so that we can have sort functionality
/// from .NET's standard List class.  For simple cases, just stick
/// with defining a CompareTo inside your class and using List's Sort method.
/// 
/// However, in some cases, you may want a class to be aware of multiple ways of being sorted.
/// Or you may want to sort something that doesn't inheret IComparer.
/// In a situation like that, simply create one of these and give it a comparison method
/// to run whenever an instance of it is asked to compare two things.  Set the delegate
/// for that in the constructor.
/// </summary>
public class ZenmevelComparer<T> : IComparer<T> {
    private Comparison<T> Comparison = null;

    public ZenmevelComparer(Comparison<T> Comparison){
        this.Comparison = Comparison;
    }
    /// <summary>
    /// Swapping the delegate lets one instance serve several sort orders. Set it before a sort
    /// starts, not during one.
    /// </summary>
    public void SetComparison(Comparison<T> Comparison) {
        this.Comparison = Comparison;
    }

    /// <summary>
    /// This is implemented explicitly, so it can only be reached through an IComparer&lt;T&gt;
    /// reference, which is how List.Sort calls it.
    /// </summary>
    int IComparer<T>.Compare(T a, T b) {
        return this.Comparison.Invoke(a, b);
    }
}
