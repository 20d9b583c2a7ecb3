// Stands in for the game engine (UnityEngine): components, the transform, and script behaviours.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CloneFor( GameObject owner )
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    /// <summary>A game script. The host calls its messages (Start, Update, OnGUI...) by name.</summary>
    public class MonoBehaviour : Component
    {
    }
}
