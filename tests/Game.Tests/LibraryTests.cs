/*
 * Pins exact results of the game's number library with xUnit facts: FInt kept as whole 4096ths,
 * its rounding and int conversions, exact angle math, the MersenneTwister stream, and delimited
 * save text read back call for call. Because the comparisons are exact, any change of scale,
 * rounding rule, stream or text format fails here.
 */
using Xunit;

// The rules the game's simulation rests on: fixed-point arithmetic and rounding, a repeatable random
// sequence, and save data that reads back as written.
public class LibraryTests
{
    [Fact]
    public void FIntArithmeticIsExactFixedPoint()
    {
        // A raw value of 4096 for one means an FInt counts 4096ths. For example, 0.75 is 3072 raw,
        // and times 2 that gives 6144, which is 1.5. Likewise 2.5 * 1.5 is 10240 * 6144 / 4096 =
        // 15360, which is 3.75.
        Assert.Equal( 4096, Mat.One.RawValue );
        Assert.Equal( FInt.FromParts( 1, 500 ), FInt.FromParts( 0, 750 ) * 2 );
        Assert.Equal( FInt.FromParts( 3, 750 ), FInt.FromParts( 2, 500 ) * FInt.FromParts( 1, 500 ) );
        Assert.Equal( FInt.FromParts( 2, 500 ), (FInt)10 / 4 );
        Assert.Equal( FInt.FromParts( 0, 250 ), Mat.One - FInt.FromParts( 0, 750 ) );
        // A negative whole part makes the thousandths negative too, so FromParts(-1, 250) is
        // -1.25, not -0.75.
        Assert.Equal( -( FInt.FromParts( 1, 250 ) * 3 ), FInt.FromParts( -1, 250 ) * 3 );
        // ReadableString drops trailing zeros ("1.5", not "1.500") and keeps both the sign and the
        // leading zero of a small negative.
        Assert.Equal( "1.5", FInt.FromParts( 1, 500 ).ReadableString );
        Assert.Equal( "-0.075", ( -FInt.FromParts( 0, 75 ) ).ReadableString );
    }

    [Fact]
    public void FIntRoundsAsDocumented()
    {
        // thousandths are rounded to the nearest raw unit: 0.333 * 4096 = 1363.97
        Assert.Equal( 1364, FInt.FromParts( 0, 333 ).RawValue );
        // products and quotients truncate toward zero, like int arithmetic
        Assert.Equal( 1, ( FInt.Smallest * FInt.FromParts( 1, 999 ) ).RawValue );
        // For example, 1.999 is 8188 raw, and 1 * 8188 / 4096 = 1.999 raw units becomes 1. The
        // negative product becomes -1, not -2.
        Assert.Equal( -1, ( -FInt.Smallest * FInt.FromParts( 1, 999 ) ).RawValue );
        // 4096 / 3 = 1365.33, which truncates to 1365.
        Assert.Equal( 1365, ( Mat.One / 3 ).RawValue );
        // IntValue also truncates toward zero, so -2.9 gives -2.
        Assert.Equal( -2, FInt.FromParts( -2, 900 ).IntValue );
        // Only an exact half follows each method's preference. 2.501 is above the half, so even
        // PreferringLower gives 3.
        Assert.Equal( 2, FInt.FromParts( 2, 500 ).GetNearestIntPreferringLower() );
        Assert.Equal( 3, FInt.FromParts( 2, 500 ).GetNearestIntPreferringHigher() );
        Assert.Equal( 3, FInt.FromParts( 2, 501 ).GetNearestIntPreferringLower() );
        Assert.Equal( 12, Mat.Sqrt( (FInt)144 ).IntValue );
    }

    [Fact]
    public void FIntAnglesComeFromIntegerMath()
    {
        // Equality here is exact, so Sin and Cos must land exactly on One and Zero at a quarter
        // turn, not merely near them.
        Assert.Equal( Mat.One, Mat.Sin( Mat.HalfPIF ) );
        Assert.Equal( Mat.Zero, Mat.Cos( Mat.HalfPIF ) );
        // Degrees run from the +x axis toward +y. A point straight up in y gives 90, and one
        // down-left on the diagonal gives 225, so angles past 180 are not returned as negatives.
        Assert.Equal( 90, Mat.AngleBetweenPointsDegrees( ZenmevelPoint.Create( 5, 5 ), ZenmevelPoint.Create( 5, 900 ) ).IntValue );
        Assert.Equal( 225, Mat.AngleBetweenPointsDegrees( ZenmevelPoint.Create( 0, 0 ), ZenmevelPoint.Create( -70, -70 ) ).IntValue );
        // The same convention puts a point 1000 away at 90 degrees exactly on +y, with no drift
        // left in x.
        Assert.Equal( ZenmevelPoint.Create( 0, 1000 ), Mat.GetPointFromCircleCenter( ZenmevelPoint.ZeroZeroInstance, 1000, 90 ) );
    }

    [Fact]
    public void MersenneTwisterIsMT19937AndRepeatsItsRun()
    {
        // MT19937's published first output for the reference seed 5489
        Assert.Equal( 3499211612u, new MersenneTwister( 5489 ).NextUInt32() );

        // Two twisters on the same seed must give identical draws. Next(10, 20) excludes its upper
        // bound, so values run from 10 to 19.
        MersenneTwister a = new MersenneTwister( 12345 ), b = new MersenneTwister( 12345 );
        int[] run = new int[2000];
        for ( int i = 0; i < run.Length; i++ )
        {
            run[i] = a.Next( 10, 20 );
            Assert.Equal( run[i], b.Next( 10, 20 ) );
            Assert.InRange( run[i], 10, 19 );
        }
        // Reseeding restarts the stream, so the same 2000 draws must come out again.
        a.ReinitializeWithSeed( 12345 );
        for ( int i = 0; i < run.Length; i++ ) Assert.Equal( run[i], a.Next( 10, 20 ) );
    }

    [Fact]
    public void SerializationRoundTrips()
    {
        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        buffer.Add( 7 );
        // The value holds a pipe and a backslash, so the round trip checks that such characters
        // inside a value survive.
        buffer.AddDelimiterAnd( "a|b\\c" );
        buffer.AddDelimiterAnd( -42 );
        buffer.AddDelimiterAnd( true );
        // This char is read back below with ReadInt32, so '0' must come out as the number 0.
        buffer.AddDelimiterAnd( '0' );
        // An empty string as the last value checks that a trailing empty field reads back as ""
        // instead of being lost.
        buffer.AddDelimiterAnd( "" );
        string text = buffer.ToString();
        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();

        ZenmevelDeserializationBuffer input = new ZenmevelDeserializationBuffer( text );
        Assert.Equal( 7, input.ReadInt32() );
        Assert.Equal( "a|b\\c", input.ReadString() );
        Assert.Equal( -42, input.ReadInt32() );
        Assert.True( input.ReadBool() );
        Assert.Equal( 0, input.ReadInt32() );
        Assert.Equal( "", input.ReadString() );

        // Text with a pipe and a line break must survive GZip compression and decompression
        // unchanged.
        string notes = "Planet notes | with\nlines";
        Assert.Equal( notes, Compressor.DecompressStringGZip( Compressor.CompressStringGZip( notes, false ), false ) );
    }
}
