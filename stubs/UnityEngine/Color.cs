// Stands in for the game engine (UnityEngine): float and byte colours.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Float and byte colour structs with conversions between them; converting to bytes clamps each
    /// channel to 0 to 1 and rounds its value times 255, so 0.5 becomes 128.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color( float r, float g, float b ) : this( r, g, b, 1f ) { }

        public static Color black { get { return new Color( 0f, 0f, 0f, 1f ); } }
        public static Color white { get { return new Color( 1f, 1f, 1f, 1f ); } }

        /// <summary>Equal when the channels differ by a squared distance under 1e-10.</summary>
        public static bool operator ==( Color x, Color y )
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }

        public static bool operator !=( Color x, Color y ) { return !( x == y ); }

        public override bool Equals( object other ) { return other is Color c && r.Equals( c.r ) && g.Equals( c.g ) && b.Equals( c.b ) && a.Equals( c.a ); }
        public override int GetHashCode() { return HashCode.Combine( r, g, b, a ); }

        public override string ToString()
        {
            return string.Format( CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a );
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32( byte r, byte g, byte b, byte a ) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32( Color c )
        {
            return new Color32( ToByte( c.r ), ToByte( c.g ), ToByte( c.b ), ToByte( c.a ) );
        }

        public static implicit operator Color( Color32 c )
        {
            return new Color( c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f );
        }

        private static byte ToByte( float f )
        {
            return (byte)Math.Round( Math.Clamp( f, 0f, 1f ) * 255f );
        }
    }
}
