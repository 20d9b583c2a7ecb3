/// <summary>
/// FarZoomIcon keeps one texture per value in 14 slots, from Border upward.
/// </summary>
public enum BorderColor
{
    Border,
    BorderBuildingInner,
    AlmostWhite,
    Black,
    SemiBlack,
    Red,
    DarkRed,
    HotPink,
    DarkViolet,
    PowderBlue,
    LightBlue,
    Turquoise,
    YellowGreen,
    YellowFull
}
