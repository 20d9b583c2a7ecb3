/// <summary>
/// NotSet (0, the default) leaves the general setting in force; the overrides replace it.
/// </summary>
public enum TernarySetting
{
    NotSet,
    OverrideOff,
    OverrideOn
}
