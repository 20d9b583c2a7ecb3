// Stands in for the game engine (UnityEngine): a 2D vector.
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2( float x, float y ) { this.x = x; this.y = y; }

        public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0f ); }
        public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }

        public override string ToString()
        {
            return string.Format( CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y );
        }
    }
}
