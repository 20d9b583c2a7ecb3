/// <summary>
/// Nine anchor points: the center, four sides and four corners.
/// </summary>
public enum AnchorLocation
{
    Center,
    Up,
    Down,
    Left,
    Right,
    UpLeft,
    UpRight,
    DownLeft,
    DownRight
}
