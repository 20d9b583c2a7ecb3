/// <summary>
/// UnitCapScaleData builds one entry per value up to High; Normal is its default.
/// </summary>
public enum UnitCapScaleType
{
    UltraLow,
    Low,
    Normal,
    High
}
