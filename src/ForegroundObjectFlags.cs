/// <summary>
/// Bit flags, combined in ForegroundObject.Flags.
/// </summary>
[System.Flags]
public enum ForegroundObjectFlags
{
    None = 0,
    IsCurrentlyNotCountingForUnitCountsDueToSwallowed = 1
}
