// Stands in for the game engine (UnityEngine): sound clips and sources; they keep their settings
// and play nothing (there is no sound device).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Component
    {
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }

        /// <summary>Nothing is ever playing.</summary>
        public bool isPlaying { get { return false; } }

        public void Play() { }
    }
}
