// Stands in for the game engine (UnityEngine): shaders, materials and per-draw property blocks.
// They hold their settings; there is no graphics card to use them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find( string name )
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material( Shader shader )
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2( 1f, 1f );
        public Color color { get; set; } = Color.white;

        public void SetFloat( string propertyName, float value )
        {
            floats[propertyName] = value;
        }

        /// <summary>Would make the material current for drawing; reports success.</summary>
        public bool SetPass( int pass )
        {
            return true;
        }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Clear()
        {
            values.Clear();
        }

        public void AddColor( string name, Color value )
        {
            values[name] = value;
        }

        public void AddFloat( string name, float value )
        {
            values[name] = value;
        }
    }
}
