using Zenmevel.Universal;

/// <summary>
/// A circle already accounted for this pass (a range ring drawn, an emitter kept), so that others
/// of the same radius near its centre can be skipped.
/// </summary>
public struct RangeData
{
    public ZenmevelPoint Center;
    public int Radius;
}
