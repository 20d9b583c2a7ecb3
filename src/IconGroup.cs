using Zenmevel.Universal;
using System.Collections.Generic;

/// <summary>
/// A set of far-zoom objects drawn as one icon; FarZoomIconCombination builds them each render
/// cycle and takes them from an IconGroupAllocationPool.
/// </summary>
public class IconGroup
{
    public ForegroundObject FirstFGObject;
    public readonly List<ForegroundObject> FGObjectCollection = new List<ForegroundObject>();
    public ForegroundObject FGObjectWithLowestHealthPercent;
    public int NumberOfShipsRepresented;
    public int NumberOfShipsRendered;
    public bool IsDetectable;
    public BorderColor MajorityBorderColor;
    public ZenmevelPoint WorkingScreenCoordinatesCenter;
    public ZenmevelPoint WorkingGameCoordinatesCenter;
}
