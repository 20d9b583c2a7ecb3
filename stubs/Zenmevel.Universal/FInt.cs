// Stands in for the maker's fixed-point number (FInt): a long raw value with 12 fractional bits, so
// Mat.One.RawValue is 4096. All arithmetic is integer arithmetic and gives the same result on every
// machine; the simulation and the multiplayer desync checks rest on that. Written from its callers.
using System;
using System.Globalization;

public struct FInt : IComparable<FInt>, IEquatable<FInt>
{
    public const int SHIFT_AMOUNT = 12;
    public const long OneRaw = 1L << SHIFT_AMOUNT;

    public long RawValue;

    public static readonly FInt Zero = new FInt();
    /// <summary>Whole-number zero, for int fields that take FInt-style constants.</summary>
    public const int ZERO = 0;
    public static readonly FInt OneF = Create( 1, true );
    public static readonly FInt Smallest = Create( 1, false );

    /// <summary>A whole number.</summary>
    public FInt( int WholeNumber ) { RawValue = (long)WholeNumber << SHIFT_AMOUNT; }

    public static FInt Create( long WholeNumber ) { return Create( WholeNumber, true ); }

    /// <summary>UseMultiple: StartingValue is a whole number; otherwise it is taken as the raw value.</summary>
    public static FInt Create( long StartingValue, bool UseMultiple )
    {
        FInt result;
        result.RawValue = UseMultiple ? StartingValue << SHIFT_AMOUNT : StartingValue;
        return result;
    }

    /// <summary>PreDecimal plus PostDecimal thousandths, rounded to the nearest raw unit: FromParts(1, 500) is 1.5.
    /// A negative PreDecimal makes the whole value negative: FromParts(-1, 500) is -1.5.</summary>
    public static FInt FromParts( int PreDecimal, int PostDecimal )
    {
        long fraction = ( (long)PostDecimal * OneRaw + 500 ) / 1000;
        return Create( PreDecimal < 0 ? ( (long)PreDecimal << SHIFT_AMOUNT ) - fraction : ( (long)PreDecimal << SHIFT_AMOUNT ) + fraction, false );
    }

    /// <summary>Only for display and non-simulation code: the double is rounded to the nearest raw unit.</summary>
    public static FInt CreateFromDoubleNonSim( double Value )
    {
        return Create( (long)Math.Round( Value * OneRaw ), false );
    }

    /// <summary>Adds Value to a running total kept as whole units plus a raw fraction below one.</summary>
    public static void AddFIntToFractionalAndIntegralLongPair( ref long Integral, ref long FractionalRawValue, FInt Value )
    {
        FractionalRawValue += Value.RawValue;
        Integral += FractionalRawValue >> SHIFT_AMOUNT;
        FractionalRawValue &= OneRaw - 1;
    }

    /// <summary>The whole part, truncated toward zero like an int cast.</summary>
    public int IntValue { get { return (int)( RawValue / OneRaw ); } }
    public int ToInt() { return IntValue; }
    public FInt Inverse { get { return Create( -RawValue, false ); } }

    public int GetNearestIntPreferringLower()
    {
        return (int)( ( RawValue + ( OneRaw >> 1 ) - 1 ) >> SHIFT_AMOUNT );
    }
    public int GetNearestIntPreferringHigher()
    {
        return (int)( ( RawValue + ( OneRaw >> 1 ) ) >> SHIFT_AMOUNT );
    }

    public double ToDoubleNonSim() { return (double)RawValue / OneRaw; }
    public float ToFloatNonSim() { return (float)RawValue / OneRaw; }
    public float ToFloatNonSimRadiansToDegrees() { return (float)( (double)RawValue / OneRaw * 180.0 / Math.PI ); }

    /// <summary>The value with up to three decimals, e.g. "1.5" or "-0.075".</summary>
    public string ReadableString
    {
        get
        {
            long abs = Math.Abs( RawValue );
            long whole = abs >> SHIFT_AMOUNT;
            long thousandths = ( ( abs & ( OneRaw - 1 ) ) * 1000 + ( OneRaw >> 1 ) ) >> SHIFT_AMOUNT;
            if ( thousandths == 1000 ) { whole++; thousandths = 0; }
            string text = whole.ToString( CultureInfo.InvariantCulture );
            if ( thousandths > 0 ) text += "." + thousandths.ToString( "000", CultureInfo.InvariantCulture ).TrimEnd( '0' );
            return RawValue < 0 && ( whole > 0 || thousandths > 0 ) ? "-" + text : text;
        }
    }
    public override string ToString() { return ReadableString; }

    public static implicit operator FInt( int Value ) { return Create( Value, true ); }
    public static explicit operator FInt( long Value ) { return Create( Value, true ); }
    public static explicit operator int( FInt Value ) { return Value.IntValue; }

    public static FInt operator +( FInt A, FInt B ) { return Create( A.RawValue + B.RawValue, false ); }
    public static FInt operator -( FInt A, FInt B ) { return Create( A.RawValue - B.RawValue, false ); }
    public static FInt operator -( FInt A ) { return Create( -A.RawValue, false ); }
    /// <summary>The product is truncated toward zero, so (-a)*b == -(a*b).</summary>
    public static FInt operator *( FInt A, FInt B ) { return Create( A.RawValue * B.RawValue / OneRaw, false ); }
    public static FInt operator *( FInt A, int B ) { return Create( A.RawValue * B, false ); }
    public static FInt operator *( int A, FInt B ) { return Create( A * B.RawValue, false ); }
    /// <summary>The quotient is truncated toward zero.</summary>
    public static FInt operator /( FInt A, FInt B ) { return Create( ( A.RawValue << SHIFT_AMOUNT ) / B.RawValue, false ); }
    public static FInt operator /( FInt A, int B ) { return Create( A.RawValue / B, false ); }
    public static FInt operator >>( FInt A, int B ) { return Create( A.RawValue >> B, false ); }
    public static FInt operator <<( FInt A, int B ) { return Create( A.RawValue << B, false ); }

    public static bool operator ==( FInt A, FInt B ) { return A.RawValue == B.RawValue; }
    public static bool operator !=( FInt A, FInt B ) { return A.RawValue != B.RawValue; }
    public static bool operator <( FInt A, FInt B ) { return A.RawValue < B.RawValue; }
    public static bool operator >( FInt A, FInt B ) { return A.RawValue > B.RawValue; }
    public static bool operator <=( FInt A, FInt B ) { return A.RawValue <= B.RawValue; }
    public static bool operator >=( FInt A, FInt B ) { return A.RawValue >= B.RawValue; }

    public int CompareTo( FInt Other ) { return RawValue.CompareTo( Other.RawValue ); }
    public bool Equals( FInt Other ) { return RawValue == Other.RawValue; }
    public override bool Equals( object Obj ) { return Obj is FInt && ( (FInt)Obj ).RawValue == RawValue; }
    public override int GetHashCode() { return RawValue.GetHashCode(); }
}
