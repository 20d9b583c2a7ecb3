/// <summary>
/// Holds the settings for laying units out in rings along an arc, which
/// FillListWithPointsForAdvancedArcLayout reads. Code outside the class can only get a set by
/// copying Default, Last or another instance.
/// </summary>
public class ArcPlacementParameterSet {
    public int RingCount;
    public int InnerRadius;
    public int RingsPerDivision;
    public int LengthBetweenDivisions;
    public int LengthBetweenSegments;
    public int UnitRadius;
    public int ArcAngleInDegrees;
    public int RotationInDegrees;
    public static readonly ArcPlacementParameterSet Default;
    public static readonly ArcPlacementParameterSet Last;
    /// <summary>
    /// Copies all eight fields one by one, so the new set shares nothing with the source. A null
    /// argument throws.
    /// </summary>
    public ArcPlacementParameterSet(ArcPlacementParameterSet ObjectToCopy) {
        this.RingCount = ObjectToCopy.RingCount;
        this.InnerRadius = ObjectToCopy.InnerRadius;
        this.RingsPerDivision = ObjectToCopy.RingsPerDivision;
        this.LengthBetweenDivisions = ObjectToCopy.LengthBetweenDivisions;
        this.LengthBetweenSegments = ObjectToCopy.LengthBetweenSegments;
        this.UnitRadius = ObjectToCopy.UnitRadius;
        this.ArcAngleInDegrees = ObjectToCopy.ArcAngleInDegrees;
        this.RotationInDegrees = ObjectToCopy.RotationInDegrees;
    }
    private ArcPlacementParameterSet() { }
    static ArcPlacementParameterSet() {
        Default = new ArcPlacementParameterSet();
        // With this default, four rings fill a full 360-degree circle, with no inner gap, no
        // spacing and no rotation.
        Default.RingCount = 4;
        Default.InnerRadius = 0;
        Default.RingsPerDivision = 1;
        Default.LengthBetweenDivisions = 0;
        Default.LengthBetweenSegments = 0;
        Default.ArcAngleInDegrees = 360;
        Default.RotationInDegrees = 0;
        Default.UnitRadius = 0;
        // Last starts as a separate copy of Default, so writing to Last's fields leaves Default
        // unchanged. readonly fixes only the reference, not the fields.
        Last = new ArcPlacementParameterSet( Default );
    }
}
