// Stands in for the game engine (UnityEngine): meshes and the draw calls. A mesh holds its data;
// there is no renderer, so the draw calls draw nothing.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
    }

    public static class Graphics
    {
        public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer ) { }

        public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera,
                                     int submeshIndex, MaterialPropertyBlock properties ) { }

        public static void DrawMeshNow( Mesh mesh, Matrix4x4 matrix ) { }
    }
}
