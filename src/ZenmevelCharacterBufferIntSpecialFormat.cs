/// <summary>
/// How ZenmevelCharacterDoubleBuffer writes an int.
/// </summary>
public enum ZenmevelCharacterBufferIntSpecialFormat
{
    None,
    ThousandsCommas,
    Timespan_HH_MM_SS
}
