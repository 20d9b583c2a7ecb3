/// <summary>
/// Holds the grid settings that FillListWithPointsForAdvancedRectangleLayout turns into rotated
/// points centred on the origin. An extra gap is inserted after every UnitsPerDivision units along
/// each axis.
/// </summary>
public class RectanglePlacementParameterSet {
    public int UnitsAlongXAxis;
    public int UnitsAlongYAxis;
    public int UnitsPerDivisionAlongXAxis;
    public int UnitsPerDivisionAlongYAxis;
    public int LengthBetweenDivisionsOnXAxis;
    public int LengthBetweenDivisionsOnYAxis;
    public int RotationInDegrees;
    public int UnitRadius;
    public static readonly RectanglePlacementParameterSet Default;
    public static readonly RectanglePlacementParameterSet Last;
    public RectanglePlacementParameterSet(RectanglePlacementParameterSet ObjectToCopy) {
        this.UnitsAlongXAxis = ObjectToCopy.UnitsAlongXAxis;
        this.UnitsAlongYAxis = ObjectToCopy.UnitsAlongYAxis;
        this.UnitsPerDivisionAlongXAxis = ObjectToCopy.UnitsPerDivisionAlongXAxis;
        this.UnitsPerDivisionAlongYAxis = ObjectToCopy.UnitsPerDivisionAlongYAxis;
        this.LengthBetweenDivisionsOnXAxis = ObjectToCopy.LengthBetweenDivisionsOnXAxis;
        this.LengthBetweenDivisionsOnYAxis = ObjectToCopy.LengthBetweenDivisionsOnYAxis;
        this.RotationInDegrees = ObjectToCopy.RotationInDegrees;
        this.UnitRadius = ObjectToCopy.UnitRadius;
    }

    /// <summary>
    /// Being private, this constructor forces outside code to build sets through the copy
    /// constructor.
    /// </summary>
    private RectanglePlacementParameterSet(){}
    static RectanglePlacementParameterSet() {
        Default = new RectanglePlacementParameterSet();
        Default.UnitsAlongXAxis = 3;
        Default.UnitsAlongYAxis = 3;
        // Both per-division counts are divisors in the rectangle layout, so they must stay
        // nonzero. A value of 1 puts a division gap after every unit.
        Default.UnitsPerDivisionAlongXAxis = 1;
        Default.UnitsPerDivisionAlongYAxis = 1;
        Default.LengthBetweenDivisionsOnXAxis = 0;
        Default.LengthBetweenDivisionsOnYAxis = 0;
        Default.RotationInDegrees = 0;
        // With radius 0 and no gaps, the layout gives HBound = (2*2*0 + 0*(2/1))/2 = 0, so all
        // nine default points land on the origin.
        Default.UnitRadius = 0;
        // Last is an independent copy, so its fields can be changed without touching Default.
        Last = new RectanglePlacementParameterSet( Default ); 
    }
}
