/// <summary>
/// Named ship levels beside the marks: marks I to V are levels 1 to 5.
/// </summary>
public static class ShipLevel
{
    public const int Boss = 6;
}
