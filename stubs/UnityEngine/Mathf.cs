// Stands in for the game engine (UnityEngine): float maths helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        // Round and RoundToInt round halves to even, as Math.Round does.
        public static float Round( float f ) { return (float)Math.Round( f ); }
        public static int RoundToInt( float f ) { return (int)Math.Round( f ); }
        public static float Floor( float f ) { return (float)Math.Floor( f ); }
        public static int FloorToInt( float f ) { return (int)Math.Floor( f ); }
        public static int CeilToInt( float f ) { return (int)Math.Ceiling( f ); }
    }
}
