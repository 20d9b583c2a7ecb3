// Stands in for the maker's fixed-point math helpers (Mat, also reached as
// Zenmevel.Universal.ZenmevelMath): constants, square root, trigonometry, angles, distances and
// geometry on FInt and ZenmevelPoint. Everything the simulation calls uses integer arithmetic only, so
// it gives the same answers on every machine; the *Double/*D/NonSim forms are for display.
// Angles run from +X toward +Y: a point straight along +Y is at 90 degrees. Written from its callers.
using System;
using System.Collections.Generic;

public class Mat
{
    protected Mat() { }

    public static readonly FInt Zero = FInt.Zero;
    public static readonly FInt One = FInt.Create( 1, true );
    public static readonly FInt NegativeOne = FInt.Create( -1, true );

    private const long PI_Q30 = 3373259426L; // pi * 2^30
    private const long HALF_PI_Q30 = PI_Q30 / 2;
    private const long TWO_PI_Q30 = PI_Q30 * 2;
    private const long RAD_TO_DEG_Q30 = 61520874894L; // 180/pi * 2^30
    private const long DEG_TO_RAD_Q30 = 18740330L; // pi/180 * 2^30

    public static readonly FInt PI = FromQ30( PI_Q30 );
    public static readonly FInt TwoPIF = FromQ30( TWO_PI_Q30 );
    public static readonly FInt HalfPIF = FromQ30( HALF_PI_Q30 );
    public static readonly FInt QuarterPIF = FromQ30( PI_Q30 / 4 );
    public static readonly FInt ThreeHalfPIF = FromQ30( PI_Q30 * 3 / 2 );

    public static readonly FInt CommonRotationAngleRadians_0 = Zero;
    public static readonly FInt CommonRotationAngleRadians_45 = FromQ30( PI_Q30 / 4 );
    public static readonly FInt CommonRotationAngleRadians_90 = FromQ30( PI_Q30 / 2 );
    public static readonly FInt CommonRotationAngleRadians_135 = FromQ30( PI_Q30 * 3 / 4 );
    public static readonly FInt CommonRotationAngleRadians_180 = FromQ30( PI_Q30 );
    public static readonly FInt CommonRotationAngleRadians_225 = FromQ30( PI_Q30 * 5 / 4 );
    public static readonly FInt CommonRotationAngleRadians_270 = FromQ30( PI_Q30 * 3 / 2 );
    public static readonly FInt CommonRotationAngleRadians_315 = FromQ30( PI_Q30 * 7 / 4 );

    /// <summary>(0,0) stands for "no point" (IsPointEmpty); DefaultNonEmptyPoint is the nearest point that is not.</summary>
    public static readonly ZenmevelPoint ZeroPoint = ZenmevelPoint.Create( 0, 0 );
    public static readonly ZenmevelPoint DefaultNonEmptyPoint = ZenmevelPoint.Create( 1, 1 );

    /// <summary>Index: a slope from 0 to 1 as a raw FInt (0..4096). Value: atan of that slope in raw FInt radians.</summary>
    public static readonly long[] SlopeToAngleConversionTable_InRawFIntUnits = BuildSlopeToAngleTable();

    private static FInt FromQ30( long Q30 ) { return FInt.Create( ( Q30 + ( 1L << 17 ) ) >> 18, false ); }

    /// <summary>sin of an angle in Q30 radians, as Q30, by Taylor series after folding into [0, pi/2].</summary>
    private static long SinQ30( long A )
    {
        A %= TWO_PI_Q30;
        if ( A < 0 ) A += TWO_PI_Q30;
        bool negative = false;
        if ( A >= PI_Q30 ) { A -= PI_Q30; negative = true; }
        if ( A > HALF_PI_Q30 ) A = PI_Q30 - A;
        long x2 = ( A * A ) >> 30;
        long term = A, sum = A;
        for ( int n = 1; n < 12 && term != 0; n++ )
        {
            term = -( ( term * x2 ) >> 30 ) / ( ( 2 * n ) * ( 2 * n + 1 ) );
            sum += term;
        }
        return negative ? -sum : sum;
    }

    private static long[] BuildSlopeToAngleTable()
    {
        long[] table = new long[FInt.OneRaw + 1];
        for ( long s = 0; s <= FInt.OneRaw; s++ )
        {
            // largest angle in [0, pi/4] whose tangent is at most s/4096
            long lo = 0, hi = PI_Q30 / 4 + 1;
            while ( hi - lo > 1 )
            {
                long mid = ( lo + hi ) >> 1;
                if ( SinQ30( mid ) * FInt.OneRaw <= s * SinQ30( mid + HALF_PI_Q30 ) ) lo = mid; else hi = mid;
            }
            table[s] = ( lo + ( 1L << 17 ) ) >> 18;
        }
        return table;
    }

    public static FInt Sin( FInt Radians ) { return FromQ30( SinQ30( Radians.RawValue << 18 ) ); }
    public static FInt Cos( FInt Radians ) { return FromQ30( SinQ30( ( Radians.RawValue << 18 ) + HALF_PI_Q30 ) ); }

    /// <summary>Arcsine in radians, between -pi/2 and pi/2; the input is clamped to [-1, 1].</summary>
    public static FInt Asin( FInt Value )
    {
        long v = Math.Max( -FInt.OneRaw, Math.Min( FInt.OneRaw, Value.RawValue ) ) << 18;
        long lo = -HALF_PI_Q30, hi = HALF_PI_Q30;
        while ( hi - lo > 1 )
        {
            long mid = ( lo + hi ) >> 1;
            if ( SinQ30( mid ) <= v ) lo = mid; else hi = mid;
        }
        return FromQ30( lo );
    }

    public static FInt RadiansToDegrees( FInt Radians ) { return FInt.Create( ( Radians.RawValue * RAD_TO_DEG_Q30 + ( 1L << 29 ) ) >> 30, false ); }
    public static FInt DegreesToRadiansF( FInt Degrees ) { return FInt.Create( ( Degrees.RawValue * DEG_TO_RAD_Q30 + ( 1L << 29 ) ) >> 30, false ); }

    /// <summary>Adds Change degrees and wraps the result into [0, 360).</summary>
    public static FInt SafeAngleAddDegrees( FInt Degrees, int Change )
    {
        long full = 360L << FInt.SHIFT_AMOUNT;
        long raw = ( Degrees.RawValue + ( (long)Change << FInt.SHIFT_AMOUNT ) ) % full;
        return FInt.Create( raw < 0 ? raw + full : raw, false );
    }

    /// <summary>Integer square root, rounded down.</summary>
    public static long ISqrt( long Value )
    {
        if ( Value <= 0 ) return 0;
        long r = (long)Math.Sqrt( (double)Value );
        while ( r * r > Value ) r--;
        while ( ( r + 1 ) * ( r + 1 ) <= Value ) r++;
        return r;
    }

    public static FInt Sqrt( FInt Value ) { return FInt.Create( ISqrt( Value.RawValue << FInt.SHIFT_AMOUNT ), false ); }
    public static FInt Min( FInt A, FInt B ) { return A < B ? A : B; }

    public static bool IsPointEmpty( ZenmevelPoint Point ) { return Point.IsPointEmpty(); }

    /// <summary>Exact distance, rounded down.</summary>
    public static int DistanceBetweenPoints( ZenmevelPoint P1, ZenmevelPoint P2 )
    {
        long dx = P2.X - P1.X, dy = P2.Y - P1.Y;
        return (int)ISqrt( dx * dx + dy * dy );
    }
    public static double DistanceBetweenPointsD( double X1, double Y1, double X2, double Y2 )
    {
        return Math.Sqrt( ( X2 - X1 ) * ( X2 - X1 ) + ( Y2 - Y1 ) * ( Y2 - Y1 ) );
    }

    public static int ApproxDistanceBetweenPointsFast( ZenmevelPoint P1, ZenmevelPoint P2 )
    {
        return ApproxDistanceBetweenPointsFast( P1, P2, -1 );
    }
    /// <summary>Octagonal estimate of the distance, within about 4%. Callers pass the range they compare the
    /// result with (-1: none); the estimate is the same either way.</summary>
    public static int ApproxDistanceBetweenPointsFast( ZenmevelPoint P1, ZenmevelPoint P2, int RangeOfInterest )
    {
        long dx = Math.Abs( (long)P2.X - P1.X ), dy = Math.Abs( (long)P2.Y - P1.Y );
        long max = Math.Max( dx, dy ), min = Math.Min( dx, dy );
        long d = max * 1007 + min * 441;
        if ( max < min << 4 ) d -= max * 40;
        return (int)( ( d + 512 ) >> 10 );
    }

    /// <summary>The sum of the axis differences: never below the true distance.</summary>
    public static int VeryBasicWrongRange( ZenmevelPoint P1, ZenmevelPoint P2 )
    {
        return Math.Abs( P2.X - P1.X ) + Math.Abs( P2.Y - P1.Y );
    }

    /// <summary>True when both axis differences are within Range (a square, not a circle).</summary>
    public static bool BasicRangeCheck( int X1, int Y1, int X2, int Y2, int Range )
    {
        return Math.Abs( (long)X2 - X1 ) <= Range && Math.Abs( (long)Y2 - Y1 ) <= Range;
    }
    public static bool BasicRangeCheck( ZenmevelPoint P1, ZenmevelPoint P2, int Range )
    {
        return BasicRangeCheck( P1.X, P1.Y, P2.X, P2.Y, Range );
    }

    /// <summary>Angle from From to To in radians, in [0, 2pi).</summary>
    public static FInt AngleBetweenPointsRadians( ZenmevelPoint From, ZenmevelPoint To )
    {
        long dx = (long)To.X - From.X, dy = (long)To.Y - From.Y;
        if ( dx == 0 && dy == 0 ) return Zero;
        long ax = Math.Abs( dx ), ay = Math.Abs( dy );
        long a = ax >= ay ? SlopeToAngleConversionTable_InRawFIntUnits[( ay << FInt.SHIFT_AMOUNT ) / ax]
            : HalfPIF.RawValue - SlopeToAngleConversionTable_InRawFIntUnits[( ax << FInt.SHIFT_AMOUNT ) / ay];
        if ( dx < 0 ) a = PI.RawValue - a;
        if ( dy < 0 ) a = TwoPIF.RawValue - a;
        if ( a >= TwoPIF.RawValue ) a -= TwoPIF.RawValue;
        return FInt.Create( a, false );
    }
    /// <summary>Angle from From to To in degrees, in [0, 360).</summary>
    public static FInt AngleBetweenPointsDegrees( ZenmevelPoint From, ZenmevelPoint To )
    {
        return SafeAngleAddDegrees( RadiansToDegrees( AngleBetweenPointsRadians( From, To ) ), 0 );
    }
    public static double AngleBetweenPointsRadiansDouble( ZenmevelPoint From, ZenmevelPoint To )
    {
        double a = Math.Atan2( (double)To.Y - From.Y, (double)To.X - From.X );
        return a < 0 ? a + 2 * Math.PI : a;
    }
    public static double AngleBetweenPointsDegreesDouble( double X1, double Y1, double X2, double Y2 )
    {
        double a = Math.Atan2( Y2 - Y1, X2 - X1 ) * 180.0 / Math.PI;
        return a < 0 ? a + 360 : a;
    }

    public static ZenmevelPoint GetPointFromCircleCenterRadians( ZenmevelPoint Center, FInt Distance, FInt Radians )
    {
        return ZenmevelPoint.Create( Center.X + ( Distance * Cos( Radians ) ).IntValue, Center.Y + ( Distance * Sin( Radians ) ).IntValue );
    }
    public static ZenmevelPoint GetPointFromCircleCenter( ZenmevelPoint Center, FInt Distance, FInt Degrees )
    {
        return GetPointFromCircleCenterRadians( Center, Distance, DegreesToRadiansF( Degrees ) );
    }

    /// <summary>A point at a random whole-degree angle and a random distance in [MinDistance, MaxDistance).</summary>
    public static ZenmevelPoint GetRandomPointFromCircleCenter( MersenneTwister Random, ZenmevelPoint Center, int MinDistance, int MaxDistance, bool UseOldRandom )
    {
        int distance = Random.NextNewOrOld( MinDistance, MaxDistance, UseOldRandom );
        int degrees = Random.NextNewOrOld( 0, 360, UseOldRandom );
        return GetPointFromCircleCenter( Center, distance, degrees );
    }
    public static ZenmevelPoint GetRandomPointFromCircleCenter( MersenneTwister Random, ZenmevelPoint Center, int MinDistance, int MaxDistance )
    {
        return GetRandomPointFromCircleCenter( Random, Center, MinDistance, MaxDistance, false );
    }

    /// <summary>The point DistanceWanted along the line from Start toward End.</summary>
    public static ZenmevelPoint GetPointOnLine( ZenmevelPoint Start, ZenmevelPoint End, int DistanceWanted )
    {
        return GetPointOnLine( Start, End, DistanceBetweenPoints( Start, End ), DistanceWanted );
    }
    /// <summary>The point DistanceWanted along the line from Start toward End, given the Start-End distance.</summary>
    public static ZenmevelPoint GetPointOnLine( ZenmevelPoint Start, ZenmevelPoint End, int DistanceBetween, int DistanceWanted )
    {
        if ( DistanceBetween <= 0 ) return Start;
        return ZenmevelPoint.Create( Start.X + (int)( ( (long)End.X - Start.X ) * DistanceWanted / DistanceBetween ),
            Start.Y + (int)( ( (long)End.Y - Start.Y ) * DistanceWanted / DistanceBetween ) );
    }

    /// <summary>Writes Count points on the line through End perpendicular to Start-End, Spacing apart and
    /// alternating sides (+1, -1, +2, -2 spacings...), into Output from index 0, overwriting what is there.</summary>
    public static void GetPointsOnPerpendicularLine( ZenmevelPoint Start, ZenmevelPoint End, int Spacing, int Count, List<ZenmevelPoint> Output )
    {
        FInt perpendicular = AngleBetweenPointsRadians( Start, End ) + HalfPIF;
        for ( int i = 0; i < Count; i++ )
        {
            int offset = Spacing * ( i / 2 + 1 ) * ( i % 2 == 0 ? 1 : -1 );
            ZenmevelPoint point = GetPointFromCircleCenterRadians( End, offset, perpendicular );
            if ( i < Output.Count ) Output[i] = point; else Output.Add( point );
        }
    }

    /// <summary>Moves Point toward Anchor so that it lies at most MaxDistance from it.</summary>
    public static ZenmevelPoint BringPointsTogether( ZenmevelPoint Point, ZenmevelPoint Anchor, int MaxDistance, int Radius )
    {
        int distance = DistanceBetweenPoints( Anchor, Point );
        if ( distance <= MaxDistance ) return Point;
        return GetPointOnLine( Anchor, Point, distance, MaxDistance );
    }

    /// <summary>Distance from C to the segment A-B is at most Radius (exact integer test).</summary>
    public static bool PotentiallySlowLineIntersectsCircle( ZenmevelPoint A, ZenmevelPoint B, ZenmevelPoint C, int Radius )
    {
        long abx = (long)B.X - A.X, aby = (long)B.Y - A.Y, acx = (long)C.X - A.X, acy = (long)C.Y - A.Y;
        long lengthSquared = abx * abx + aby * aby, r2 = (long)Radius * Radius;
        long t = abx * acx + aby * acy;
        if ( lengthSquared == 0 || t <= 0 ) return acx * acx + acy * acy <= r2;
        if ( t >= lengthSquared ) { long bcx = (long)C.X - B.X, bcy = (long)C.Y - B.Y; return bcx * bcx + bcy * bcy <= r2; }
        long cross = abx * acy - aby * acx;
        // cross^2 / lengthSquared <= r2, compared without overflow
        return (decimal)cross * cross <= (decimal)r2 * lengthSquared;
    }
    /// <summary>Like PotentiallySlowLineIntersectsCircle, after a cheap bounding-box rejection.</summary>
    public static bool LineIntersectsCircle( ZenmevelPoint A, ZenmevelPoint B, ZenmevelPoint C, int Radius )
    {
        if ( C.X + Radius < Math.Min( A.X, B.X ) || C.X - Radius > Math.Max( A.X, B.X )
            || C.Y + Radius < Math.Min( A.Y, B.Y ) || C.Y - Radius > Math.Max( A.Y, B.Y ) ) return false;
        return PotentiallySlowLineIntersectsCircle( A, B, C, Radius );
    }

    private static long Cross( ZenmevelPoint O, ZenmevelPoint A, ZenmevelPoint B )
    {
        return ( (long)A.X - O.X ) * ( (long)B.Y - O.Y ) - ( (long)A.Y - O.Y ) * ( (long)B.X - O.X );
    }
    private static bool OnSegment( ZenmevelPoint P, ZenmevelPoint A, ZenmevelPoint B )
    {
        return Math.Min( A.X, B.X ) <= P.X && P.X <= Math.Max( A.X, B.X ) && Math.Min( A.Y, B.Y ) <= P.Y && P.Y <= Math.Max( A.Y, B.Y );
    }
    /// <summary>Segments A1-A2 and B1-B2 touch or cross.</summary>
    public static bool LineIntersectsLine( ZenmevelPoint A1, ZenmevelPoint A2, ZenmevelPoint B1, ZenmevelPoint B2 )
    {
        long d1 = Math.Sign( Cross( B1, B2, A1 ) ), d2 = Math.Sign( Cross( B1, B2, A2 ) );
        long d3 = Math.Sign( Cross( A1, A2, B1 ) ), d4 = Math.Sign( Cross( A1, A2, B2 ) );
        if ( d1 * d2 < 0 && d3 * d4 < 0 ) return true;
        return ( d1 == 0 && OnSegment( A1, B1, B2 ) ) || ( d2 == 0 && OnSegment( A2, B1, B2 ) )
            || ( d3 == 0 && OnSegment( B1, A1, A2 ) ) || ( d4 == 0 && OnSegment( B2, A1, A2 ) );
    }

    /// <summary>The segment P1-P2 has a point inside the rectangle (X, Y, Width, Height).</summary>
    public static bool LineIntersectsRectangle( int X, int Y, int Width, int Height, ZenmevelPoint P1, ZenmevelPoint P2 )
    {
        ZenmevelRectangle r = ZenmevelRectangle.Create( X, Y, Width, Height );
        if ( r.ContainsPoint( P1 ) || r.ContainsPoint( P2 ) ) return true;
        ZenmevelPoint tl = ZenmevelPoint.Create( r.Left, r.Top ), tr = ZenmevelPoint.Create( r.Right, r.Top );
        ZenmevelPoint bl = ZenmevelPoint.Create( r.Left, r.Bottom ), br = ZenmevelPoint.Create( r.Right, r.Bottom );
        return LineIntersectsLine( P1, P2, tl, tr ) || LineIntersectsLine( P1, P2, tr, br )
            || LineIntersectsLine( P1, P2, br, bl ) || LineIntersectsLine( P1, P2, bl, tl );
    }

    public static bool RectIntersectsCircle( ZenmevelRectangle Rect, ZenmevelPoint Center, int Radius )
    {
        long nearestX = Math.Max( Rect.Left, Math.Min( Center.X, Rect.Right ) );
        long nearestY = Math.Max( Rect.Top, Math.Min( Center.Y, Rect.Bottom ) );
        long dx = Center.X - nearestX, dy = Center.Y - nearestY;
        return dx * dx + dy * dy <= (long)Radius * Radius;
    }
}

namespace Zenmevel.Universal
{
    /// <summary>The same helpers under the library's own name.</summary>
    public class ZenmevelMath : Mat { }
}
