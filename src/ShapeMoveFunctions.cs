using Zenmevel.Universal;
using System;
using System.Collections.Generic;

/// <summary>
/// Position generators for formations and spawn points. The FInt versions give deterministic
/// results. The double versions are marked as not for simulation use.
/// </summary>
public static class ShapeMoveFunctions {

    /// <summary>
    /// NOTE: PruneDuplicates is probably TERRIBLY SLOW
    /// </summary>
    public static void FillListWithPointsOnCircle( List<ZenmevelPoint> listToFill, ZenmevelPoint Origin, int Radius, FInt CentralDegreeOfArc, FInt DegreesOfArc, FInt RadiusOfPoints, int maximumPointsRequired, bool PruneDuplicates ) {
        FInt CircleCircumference = Mat.PI * Radius * 2;
        // Each point is given a spacing of about 2.5 times RadiusOfPoints of arc length. Point
        // count is circumference divided by spacing. For radius 600 and RadiusOfPoints 60: 3770 /
        // 150, about 25 points.
        FInt unitLength = RadiusOfPoints * FInt.FromParts( 2, 250 ); //Linear approximation, can undershoot circles by up to 21%
        FInt MaximumPossiblePointsInCircle = CircleCircumference / unitLength;
        int int_unitLength = unitLength.IntValue;

        // The count is capped at the caller's remaining need. The arc is then split by that count,
        // so fewer points are spread wider apart.
        if ( MaximumPossiblePointsInCircle.ToInt() > maximumPointsRequired )
            MaximumPossiblePointsInCircle = (FInt)maximumPointsRequired;

        FInt AngleJump_PerPoint = DegreesOfArc / MaximumPossiblePointsInCircle;

        FInt CurrentDegreeValue;
        FInt realRadius = (FInt)Radius;
        ZenmevelPoint newPoint;
        bool tooClose;

        // Starting at center minus half the arc centers the points on CentralDegreeOfArc.
        FInt cme = CentralDegreeOfArc - DegreesOfArc / 2;

        for ( int i = 0; i < MaximumPossiblePointsInCircle; i++ ) {
            //Arc
            CurrentDegreeValue = cme + AngleJump_PerPoint * (FInt)i;

            //Radius/Point
            newPoint = Mat.GetPointFromCircleCenter( Origin, realRadius, CurrentDegreeValue );

            //Pruning
            if ( PruneDuplicates ) {
                tooClose = false;
                foreach ( ZenmevelPoint point in listToFill ) {
                    // A candidate is skipped if any earlier point in the list is closer than one
                    // spacing. This scans the whole list for every candidate, so the cost grows
                    // with list size.
                    if ( Mat.ApproxDistanceBetweenPointsFast( point, newPoint, int_unitLength ) < int_unitLength ) {
                        tooClose = true;
                        break;
                    }
                }
                if ( tooClose )
                    continue;
            }
            listToFill.Add( newPoint );
        }
    }

    public static readonly ZenmevelPoint[] WormholeExitOffsets;
    /// <summary>
    /// Builds 8000 offsets around (0,0) once, in rings spaced 180 apart with the origin left out.
    /// </summary>
    static ShapeMoveFunctions() {
        List<ZenmevelPoint> list = new List<ZenmevelPoint>();
        FillListWithPointsInCircleFromOrigin( list, Mat.ZeroPoint, Mat.Zero, (FInt)360, (FInt)60, 8000, true, false );
        WormholeExitOffsets = list.ToArray();
        list.Clear();
        list = null;
    }
    public static void FillListWithPointsInCircleFromOrigin( List<ZenmevelPoint> listToFill, ZenmevelPoint Origin, FInt CentralDegreeOfArc, FInt DegreesOfArc, FInt RadiusOfPoints, int ExactPointsRequired, bool OmitOrigin, bool PruneDuplicates ) {
        // ExactPointsRequired counts toward the list's total length, including points already in
        // it before the call.
        int points_left = ExactPointsRequired - listToFill.Count;
        int origin_listCount = listToFill.Count;

        FInt difference_between_radii = RadiusOfPoints * 3;

        if ( !OmitOrigin )
            listToFill.Add( Origin );

        // Rings grow outward three point radii at a time. A ring that adds nothing ends the loop,
        // so a saturated area can return fewer points than requested.
        for ( FInt radius = difference_between_radii; points_left > 0; radius += difference_between_radii ) {
            //add the points for the current radius
            FillListWithPointsOnCircle( listToFill, Origin, radius.ToInt(), CentralDegreeOfArc, DegreesOfArc, RadiusOfPoints, points_left, PruneDuplicates );
            if ( origin_listCount >= listToFill.Count )
                return; //break out because we're done
            points_left -= listToFill.Count - origin_listCount;
            origin_listCount = listToFill.Count;
        }

        //if we get here, we couldn't place all the points we needed, because the area is saturated, so just end the function
        //Note that we're not filling the circle with the exact number of points that were requested if this happens
    }


    public static void FillListWithPointsInCircleFromOuterEdge( List<ZenmevelPoint> listToFill, ZenmevelPoint Origin, int Radius, FInt CentralDegreeOfArc, FInt DegreesOfArc, FInt RadiusOfPoints, int ExactPointsRequired ) {
        int points_left = ExactPointsRequired - listToFill.Count;
        int origin_listCount = listToFill.Count;

        FInt difference_between_radii = RadiusOfPoints * 3;

        // Rings are filled from the outer edge inward, with pruning always on, until the count is
        // met or the radius drops below 1.
        for ( FInt radius = (FInt)Radius; points_left > 0 && radius >= 1; radius -= difference_between_radii ) {
            FillListWithPointsOnCircle( listToFill, Origin, radius.ToInt(), CentralDegreeOfArc, DegreesOfArc, RadiusOfPoints, points_left, true );
            points_left -= listToFill.Count - origin_listCount;
            origin_listCount = listToFill.Count;
        }
    }

    public static void FillListWithPointsInSquare( List<ZenmevelPoint> listToFill, ZenmevelPoint Center, int ExactPointsRequired, int NecessaryDistanceBetweenPoints ) {
        // The grid side is floor(sqrt(n)) + 1, so it always holds at least n points and often
        // more. For n = 9 it gives a 4x4 grid of 16 points, and every point is added.
        int xList = ((int)Mat.Sqrt( (FInt)ExactPointsRequired ))+1;
        int size = xList * NecessaryDistanceBetweenPoints;
        int half;
        // An odd size rounds half upward.
        if ( size % 2 == 1 ) {
            half = size / 2 + 1;
        } else {
            half = size / 2;
        }
        ZenmevelPoint start = ZenmevelPoint.Create( Center.X - half, Center.Y - half );

        for ( int j = 0, xOff, yOff; j < xList; j++ ) {
            xOff = j * NecessaryDistanceBetweenPoints;
            for ( int k = 0; k < xList; k++ ) {
                yOff = k * NecessaryDistanceBetweenPoints;
                listToFill.Add( ZenmevelPoint.Create( start.X + xOff, start.Y + yOff ) );
            }
        }
    }



    /// <summary>
    /// NonSim!
    /// </summary>
    public static void FillListWithPointsOnLine_NonSim( List<ZenmevelPoint> listToFill, ZenmevelPoint StartingPoint, ZenmevelPoint EndingPoint, int ExactPointsRequired, FInt NecessaryDistanceBetweenPoints, bool PackItIn ) {
        // Non-positive spacing or a non-positive count returns without adding points.
        if ( NecessaryDistanceBetweenPoints <= 0 )
            return;
        if ( ExactPointsRequired <= 0 )
            return;

        double x, y; //nonsim used

        double Angle = Mat.AngleBetweenPointsRadiansDouble( StartingPoint, EndingPoint );

        double DesiredDistance = NecessaryDistanceBetweenPoints.ToDoubleNonSim(); //nonsim used
        double angleCos = Math.Cos( Angle ); //nonsim used
        double angleSin = Math.Sin( Angle ); //nonsim used
        x = angleCos * DesiredDistance;
        y = angleSin * DesiredDistance;

        bool treatAsTooClose = false;
        //First see if the distance we want is way too close for this comparison, and goose it up by a factor of 2 (basically, moving the 2nd point outwards)
        //then, see if it still isn't far enough - in which case we would always have used two points.  just move it out by a factor of 4 at that point (just structured like this to be a bit more efficient, which
        //isn't entirely necessary here, but is more efficient for move list calc)
        ZenmevelPoint TestingPoint;
        // Grows the step until the step vector, and the step doubled, both measure longer than the
        // spacing after integer truncation, then adds 2 more.
        while ( !treatAsTooClose ) {
            TestingPoint.X = (int)x; TestingPoint.Y = (int)y;
            treatAsTooClose = false;
            if ( Mat.DistanceBetweenPoints( ZenmevelPoint.ZeroZeroInstance, TestingPoint ) > NecessaryDistanceBetweenPoints ) { //if the two points need to be farther out
                TestingPoint.X = (int)( x * 2 ); TestingPoint.Y = (int)( y * 2 );//try again at 2x distance
                if ( Mat.DistanceBetweenPoints( ZenmevelPoint.ZeroZeroInstance, TestingPoint ) > NecessaryDistanceBetweenPoints * 2 )
                    treatAsTooClose = true; //if still too close, move out to 4x distance
            }
            if ( !treatAsTooClose ) {
                DesiredDistance++;
                x = angleCos * DesiredDistance;
                y = angleSin * DesiredDistance;
            }
        }
        DesiredDistance += 2; //Move it out just a skosh further, because it may not be far enough due to int math potential rounding
        x = angleCos * DesiredDistance;
        y = angleSin * DesiredDistance;

        if ( !PackItIn ) {
            //first see if there's a limit according to distance
            int DirectDistance = Mat.DistanceBetweenPoints( StartingPoint, EndingPoint );
            // Unless PackItIn is set, the count is limited to how many spacings fit along the
            // line. A line too short for one spacing adds nothing.
            int MaxPointsAllowedViaDistance = ( ( (FInt)DirectDistance ) / NecessaryDistanceBetweenPoints ).IntValue;
            if ( ExactPointsRequired > MaxPointsAllowedViaDistance )
                ExactPointsRequired = MaxPointsAllowedViaDistance;
            //then see if the limit should be the amount requested
            if ( ExactPointsRequired <= 0 )
                return;

            // This divides ints, so each per-point step is truncated before it is widened to
            // double.
            double actualXVector = ( EndingPoint.X - StartingPoint.X ) / ExactPointsRequired;
            double actualYVector = ( EndingPoint.Y - StartingPoint.Y ) / ExactPointsRequired;

            //don't let the calculated to be less than the desired, only the other way around
            if ( Math.Abs( actualXVector ) > Math.Abs( x ) )
                x = actualXVector;
            if ( Math.Abs( actualYVector ) > Math.Abs( y ) )
                y = actualYVector;
        }

        //These fancy insquare calculations should ensure that even if making the math close to an enormous X/Y combo, we dont' actually overshoot
        //due to rounding errors
        bool enteredPositiveXCalculation = EndingPoint.X > StartingPoint.X;
        bool enteredPositiveYCalculation = EndingPoint.Y > StartingPoint.Y;
        // Points that would pass EndingPoint on either axis are skipped rather than clamped, so
        // fewer points than requested can be added.
        for ( int j = 0; j < ExactPointsRequired; j++ ) {
            TestingPoint.X = StartingPoint.X + (int)Math.Round( x * j );
            TestingPoint.Y = StartingPoint.Y + (int)Math.Round( y * j );

            if ( enteredPositiveXCalculation && TestingPoint.X > EndingPoint.X ) {
                continue;
            } else if ( !enteredPositiveXCalculation && TestingPoint.X < EndingPoint.X ) {
                continue;
            }

            if ( enteredPositiveYCalculation && TestingPoint.Y > EndingPoint.Y ) {
                continue;
            } else if ( !enteredPositiveYCalculation && TestingPoint.Y < EndingPoint.Y ) {
                continue;
            }

            listToFill.Add( TestingPoint );
        }
    }

    public static void FillListWithPointsForAdvancedRectangleLayout( RectanglePlacementParameterSet ParameterSet, List<ZenmevelPoint> ListToFill ) {
        FInt HBound, VBound;
        FInt[] VectorX = new FInt[2];
        FInt[] VectorY = new FInt[2];
        int Iterator, innerIterator;
        FInt rowPosition, columnPosition;
        FInt Rotation = (FInt)ParameterSet.RotationInDegrees * ( Mat.PI / (FInt)180 );

        // The half extents of the grid: cell pitches plus division gaps, halved, so the layout is
        // centered on (0,0) before rotation.
        HBound = ( ( (FInt)( ParameterSet.UnitsAlongXAxis - 1 ) * 2 * ParameterSet.UnitRadius ) + ( (FInt)ParameterSet.LengthBetweenDivisionsOnXAxis * ( (FInt)( ParameterSet.UnitsAlongXAxis - 1 ) / (FInt)ParameterSet.UnitsPerDivisionAlongXAxis ) ) ) / 2;
        VBound = ( ( (FInt)( ParameterSet.UnitsAlongYAxis - 1 ) * 2 * ParameterSet.UnitRadius ) + ( (FInt)ParameterSet.LengthBetweenDivisionsOnYAxis * ( (FInt)( ParameterSet.UnitsAlongYAxis - 1 ) / (FInt)ParameterSet.UnitsPerDivisionAlongYAxis ) ) ) / 2;

        // A 2D rotation basis. It is applied to column and row offsets so the whole grid rotates
        // around the origin.
        VectorX[0] = Mat.Cos( Rotation );
        VectorX[1] = Mat.Zero - Mat.Sin( Rotation );
        VectorY[0] = Mat.Zero - VectorX[1];
        VectorY[1] = VectorX[0];

        for ( Iterator = 0; Iterator < ParameterSet.UnitsAlongYAxis; Iterator++ ) {
            // The Iterator / UnitsPerDivisionAlongYAxis division is what inserts a gap after each
            // group of rows. A per-division value of zero would divide by zero.
            rowPosition = Iterator * 2 * ParameterSet.UnitRadius + ParameterSet.LengthBetweenDivisionsOnYAxis * ( Iterator / ParameterSet.UnitsPerDivisionAlongYAxis ) - VBound;
            for ( innerIterator = 0; innerIterator < ParameterSet.UnitsAlongXAxis; innerIterator++ ) {
                columnPosition = innerIterator * 2 * ParameterSet.UnitRadius + ParameterSet.LengthBetweenDivisionsOnXAxis * ( innerIterator / ParameterSet.UnitsPerDivisionAlongXAxis ) - HBound;

                ListToFill.Add( ZenmevelPoint.Create( (int)( VectorX[0] * columnPosition + VectorY[0] * rowPosition ), (int)( VectorX[1] * columnPosition + VectorY[1] * rowPosition ) ) );
            }
        }
    }


    public static void FillListWithPointsForAdvancedArcLayout( ArcPlacementParameterSet ParameterSet, List<ZenmevelPoint> ListToFill ) {
        FInt RingIter, PointsInRing, RadiusToCurrentRing, AngleToCurrentRing, AngleBetweenPoints;
        FInt innerRadius = (FInt)ParameterSet.InnerRadius;
        // The name says diameter, but the value is UnitRadius times FromParts(1, 500).
        FInt unitDiameter = (FInt)ParameterSet.UnitRadius * FInt.FromParts( 1, 500 );
        FInt lenBetDiv = (FInt)ParameterSet.LengthBetweenDivisions;
        FInt ringsPerDivison = (FInt)ParameterSet.RingsPerDivision;
        FInt arcAngleInRadians = (FInt)ParameterSet.ArcAngleInDegrees * ( Mat.PI / (FInt)180 );
        FInt lenBetweenSegments = (FInt)ParameterSet.LengthBetweenSegments;
        FInt Rotation = (FInt)ParameterSet.RotationInDegrees * ( Mat.PI / (FInt)180 );
        // sin(pi/4) is about 0.707, so the first ring sits at InnerRadius plus about 1.41 unit
        // diameters.
        FInt angleOffset = Mat.Sin( Mat.QuarterPIF );
        for ( RingIter = Mat.Zero; RingIter < ParameterSet.RingCount; RingIter += Mat.One ) {
            RadiusToCurrentRing = ( innerRadius + ( unitDiameter / angleOffset ) + ( unitDiameter * ( 2 * RingIter ) ) + ( lenBetDiv * ( RingIter / ringsPerDivison ) ) );
            AngleToCurrentRing = Rotation - ( arcAngleInRadians / 2 ) + Mat.Asin( unitDiameter / RadiusToCurrentRing );
            // Points per ring is half the arc divided by the angle one spacing covers on that
            // ring. Bigger rings therefore hold more points.
            PointsInRing = arcAngleInRadians / 2 / Mat.Asin( ( 2 * unitDiameter + lenBetweenSegments ) / ( 2 * RadiusToCurrentRing ) );
            for ( AngleBetweenPoints = Mat.Zero; AngleBetweenPoints < PointsInRing; AngleBetweenPoints += Mat.One ) {
                FInt currentPointAngle = AngleToCurrentRing + ( ( ( arcAngleInRadians * AngleBetweenPoints ) / PointsInRing ) ); //cosin and sin both use radians as inputs so currentpointangle should be in radians
                // Y is negated, so positive angles go the opposite way from the usual
                // counterclockwise convention.
                ListToFill.Add( ZenmevelPoint.Create( (int)( RadiusToCurrentRing * Mat.Cos( currentPointAngle ) ), (int)( ( Mat.Zero - RadiusToCurrentRing ) * Mat.Sin( currentPointAngle ) ) ) );
            }
        }
    }

    /// <summary>
    /// Same layout in double math. Note that unitDiameter here is computed differently from the
    /// FInt version, so the two can place points differently.
    /// </summary>
    public static void FillListWithPointsForAdvancedArcLayout_IfYouUseThisInTheSimulationYouWillBeShot( ArcPlacementParameterSet ParameterSet, List<ZenmevelPoint> ListToFill ) {
        double RingIter, RadiusToCurrentRing, AngleToCurrentRing;
        int PointsInRing, AngleBetweenPoints;
        double innerRadius = (float)ParameterSet.InnerRadius;
        double unitDiameter = ParameterSet.UnitRadius + 2f;
        double lenBetDiv = (float)ParameterSet.LengthBetweenDivisions;
        double ringsPerDivison = (float)ParameterSet.RingsPerDivision;
        double arcAngleInRadians = (float)ParameterSet.ArcAngleInDegrees * ( Math.PI / 180 );
        double lenBetweenSegments = (float)ParameterSet.LengthBetweenSegments;
        double Rotation = (float)ParameterSet.RotationInDegrees * ( Math.PI / 180 );
        double angleOffset = Math.Sin( Math.PI / 4 );
        for ( RingIter = 0; RingIter < ParameterSet.RingCount; RingIter += 1 ) {
            RadiusToCurrentRing = ( innerRadius + ( unitDiameter / angleOffset ) + ( unitDiameter * ( 2 * RingIter ) ) + ( lenBetDiv * ( RingIter / ringsPerDivison ) ) );
            AngleToCurrentRing = Rotation - ( arcAngleInRadians / 2 ) + Math.Asin( unitDiameter / RadiusToCurrentRing );
            PointsInRing = (int)( arcAngleInRadians / 2 / Math.Asin( ( 2 * unitDiameter + lenBetweenSegments ) / ( 2 * RadiusToCurrentRing ) ) );
            for ( AngleBetweenPoints = 0; AngleBetweenPoints < PointsInRing; AngleBetweenPoints += 1 ) {
                double currentPointAngle = AngleToCurrentRing + ( ( ( arcAngleInRadians * AngleBetweenPoints ) / PointsInRing ) ); //cosin and sin both use radians as inputs so currentpointangle should be in radians
                ListToFill.Add( ZenmevelPoint.Create( (int)( RadiusToCurrentRing * Math.Cos( currentPointAngle ) ), (int)( ( ( (float)0 ) - RadiusToCurrentRing ) * Math.Sin( currentPointAngle ) ) ) );
            }
        }
    }

    /// <summary>
    /// Removes any point closer than the minimum to a point still kept. Which one survives depends
    /// on list order. This is O(n²) for each pass.
    /// </summary>
    public static void PruneCollisionsFromPointList( List<ZenmevelPoint> ListToCull, int MinimumRequiredDistanceBetweenPoints ) {
        for ( int Iter = 0; Iter < ListToCull.Count; Iter++ ) {
            for ( int InnerIter = 0; InnerIter < ListToCull.Count; InnerIter++ ) {
                if ( Iter != InnerIter && Mat.DistanceBetweenPoints( ListToCull[Iter], ListToCull[InnerIter] ) < MinimumRequiredDistanceBetweenPoints ) {
                    ListToCull.RemoveAt( InnerIter ); //container element list should automatically adjust to account for the removed point
                    // A removal before Iter shifts the current point down, so Iter is adjusted to
                    // keep pointing at it.
                    if ( Iter > InnerIter )
                        Iter--; //need to adjust the iterator, since we just did something to move elements within the container...
                    InnerIter--;
                }
            }
        }
    }


}
