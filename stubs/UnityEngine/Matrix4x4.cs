// Stands in for the game engine (UnityEngine): a 4x4 transform matrix.
namespace UnityEngine
{
    /// <summary>
    /// Without a ToString override this prints its type name; Unity prints all sixteen entries.
    /// </summary>
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        /// <summary>Translation * rotation * scale.</summary>
        public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
        {
            Vector3 ax = q * new Vector3( 1f, 0f, 0f );
            Vector3 ay = q * new Vector3( 0f, 1f, 0f );
            Vector3 az = q * new Vector3( 0f, 0f, 1f );
            Matrix4x4 m = new Matrix4x4();
            m.m00 = ax.x * s.x; m.m01 = ay.x * s.y; m.m02 = az.x * s.z; m.m03 = pos.x;
            m.m10 = ax.y * s.x; m.m11 = ay.y * s.y; m.m12 = az.y * s.z; m.m13 = pos.y;
            m.m20 = ax.z * s.x; m.m21 = ay.z * s.y; m.m22 = az.z * s.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }
    }
}
