/// <summary>
/// Three unit choices for drawing: screen units, game units or absolute units.
/// </summary>
public enum DrawIn
{
    ScreenUnits,
    GameUnits,
    AbsoluteUnits
}
