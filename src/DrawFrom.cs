/// <summary>
/// Five draw origins: a default, or upper-left or center, each in screen or game units.
/// </summary>
public enum DrawFrom
{
    Default,
    UpperLeftScreen,
    CenterScreen,
    UpperLeftGameUnits,
    CenterGameUnits
}
