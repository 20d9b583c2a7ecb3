// Stands in for the game engine (UnityEngine): float and byte colours.
using System;
using System.Globalization;

namespace UnityEngine
{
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
