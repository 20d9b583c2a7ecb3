// Stands in for the game engine (UnityEngine): a rotation quaternion.
using System;

namespace UnityEngine
{
    /// <summary>
    /// With no ToString override here, a quaternion prints as its type name, unlike Unity, which
    /// prints its four components.
    /// </summary>
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

        /// <summary>Rotation of Angle degrees about Axis (normalized here).</summary>
        public static Quaternion AngleAxis( float angle, Vector3 axis )
        {
            float length = (float)Math.Sqrt( axis.x * axis.x + axis.y * axis.y + axis.z * axis.z );
            if ( length == 0f )
                return identity;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin( half ) / length;
            return new Quaternion( axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos( half ) );
        }

        /// <summary>Rotates the point by the quaternion.</summary>
        public static Vector3 operator *( Quaternion q, Vector3 v )
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                ( 1f - ( yy + zz ) ) * v.x + ( xy - wz ) * v.y + ( xz + wy ) * v.z,
                ( xy + wz ) * v.x + ( 1f - ( xx + zz ) ) * v.y + ( yz - wx ) * v.z,
                ( xz - wy ) * v.x + ( yz + wx ) * v.y + ( 1f - ( xx + yy ) ) * v.z );
        }
    }
}
