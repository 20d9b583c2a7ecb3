// Stands in for the maker's random number generator: a real MT19937 (Matsumoto and Nishimura), so the
// same seed gives the same run on every machine. The Next* forms are the ones the game calls.
using System;

public class MersenneTwister
{
    private const int N = 624, M = 397;
    private readonly uint[] mt = new uint[N];
    private int mti;

    public MersenneTwister( int Seed ) { ReinitializeWithSeed( Seed ); }

    public void ReinitializeWithSeed( int Seed )
    {
        mt[0] = (uint)Seed;
        for ( mti = 1; mti < N; mti++ )
            mt[mti] = 1812433253u * ( mt[mti - 1] ^ ( mt[mti - 1] >> 30 ) ) + (uint)mti;
    }

    /// <summary>The next 32 random bits (MT19937 genrand_int32).</summary>
    public uint NextUInt32()
    {
        uint y;
        if ( mti >= N )
        {
            int k;
            for ( k = 0; k < N - M; k++ )
            {
                y = ( mt[k] & 0x80000000u ) | ( mt[k + 1] & 0x7fffffffu );
                mt[k] = mt[k + M] ^ ( y >> 1 ) ^ ( ( y & 1u ) * 0x9908b0dfu );
            }
            for ( ; k < N - 1; k++ )
            {
                y = ( mt[k] & 0x80000000u ) | ( mt[k + 1] & 0x7fffffffu );
                mt[k] = mt[k + ( M - N )] ^ ( y >> 1 ) ^ ( ( y & 1u ) * 0x9908b0dfu );
            }
            y = ( mt[N - 1] & 0x80000000u ) | ( mt[0] & 0x7fffffffu );
            mt[N - 1] = mt[M - 1] ^ ( y >> 1 ) ^ ( ( y & 1u ) * 0x9908b0dfu );
            mti = 0;
        }
        y = mt[mti++];
        y ^= y >> 11;
        y ^= ( y << 7 ) & 0x9d2c5680u;
        y ^= ( y << 15 ) & 0xefc60000u;
        y ^= y >> 18;
        return y;
    }

    /// <summary>A non-negative int, 0 to int.MaxValue.</summary>
    public int Next() { return (int)( NextUInt32() >> 1 ); }

    /// <summary>An int in [Min, Max): the range is scaled from 32 random bits. Returns Min when Max &lt;= Min.</summary>
    public int Next( int Min, int Max )
    {
        if ( Max <= Min ) return Min;
        return (int)( Min + (long)( ( (ulong)NextUInt32() * (ulong)( (long)Max - Min ) ) >> 32 ) );
    }

    public int NextWithInclusiveUpperBound( int Min, int Max ) { return Next( Min, Max + 1 ); }

    /// <summary>The older form of Next: an int in [Min, Max) taken as the remainder of the 31-bit Next().</summary>
    public int NextOldStyle( int Min, int Max )
    {
        if ( Max <= Min ) return Min;
        return (int)( Min + Next() % ( (long)Max - Min ) );
    }

    /// <summary>Next or NextOldStyle, for map generation that can reproduce either.</summary>
    public int NextNewOrOld( int Min, int Max, bool UseOldStyle )
    {
        return UseOldStyle ? NextOldStyle( Min, Max ) : Next( Min, Max );
    }

    public bool NextBool() { return ( NextUInt32() & 0x80000000u ) != 0; }

    /// <summary>A float in [Min, Max), from 24 random bits.</summary>
    public float NextFloat( float Min, float Max )
    {
        return Min + ( Max - Min ) * ( ( NextUInt32() >> 8 ) * ( 1.0f / 16777216.0f ) );
    }
}
