/// <summary>
/// Modes for ForegroundUnitType.GetTextLines; the tech detail window asks for Normal lines.
/// </summary>
public enum UnitTypeTextLinesType
{
    Normal,
    Buy,
    IgnorePlayer
}
