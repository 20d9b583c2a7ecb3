// Stands in for the game engine (UnityEngine): assets built into the player. None are shipped.
namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Null: no built-in asset exists.</summary>
        public static Object Load( string path )
        {
            return null;
        }
    }
}
