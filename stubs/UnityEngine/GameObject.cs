// Stands in for the game engine (UnityEngine): a scene object that holds components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every game object now in the scene, in creation order.</summary>
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();

        public GameObject( string name )
        {
            this.name = name;
            AddComponent<Transform>();
            Scene.Add( this );
        }

        public Transform transform { get { return GetComponent<Transform>(); } }

        public static GameObject Find( string name )
        {
            // This compares whole names only; Unity's Find also accepts a '/' path and skips
            // inactive objects.
            return Scene.Find( g => g.name == name );
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance( typeof( T ), true );
            component.gameObject = this;
            Components.Add( component );
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach ( Component c in Components )
                if ( c is T )
                    return (T)c;
            return null;
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject( name + "(Clone)" );
            copy.Components.Clear();
            foreach ( Component c in Components )
                copy.Components.Add( c.CloneFor( copy ) );
            return copy;
        }
    }
}
