// Stands in for the game engine (UnityEngine): frame time. The host's frame loop advances it by a
// fixed step per frame, so a scripted run takes the same course every time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance( float step )
        {
            deltaTime = step;
            time += step;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            time = 0f;
        }
    }
}
