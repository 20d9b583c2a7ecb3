// Stands in for the game engine (UnityEngine): the base of every engine object.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>A game object leaves the scene; other objects hold nothing to free.</summary>
        public static void Destroy( Object obj )
        {
            GameObject go = obj as GameObject;
            if ( go != null )
                GameObject.Scene.Remove( go );
        }

        /// <summary>A game object is copied with copies of its components and joins the scene.</summary>
        public static Object Instantiate( Object original )
        {
            GameObject go = original as GameObject;
            if ( go != null )
                return go.Clone();
            return (Object)original.MemberwiseClone();
        }
    }
}
