// Stands in for the game engine (UnityEngine): the camera; it keeps its settings and renders nothing.
namespace UnityEngine
{
    public class Camera : Component
    {
        public int pixelWidth { get; internal set; }
        public int pixelHeight { get; internal set; }
        public float orthographicSize { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
    }
}
