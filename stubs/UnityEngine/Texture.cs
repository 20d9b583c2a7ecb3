// Stands in for the game engine (UnityEngine): textures. They hold their size and pixels; nothing
// is uploaded or drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D( int width, int height )
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Rows from the bottom up, as the engine stores them.</summary>
        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels( Color[] colors )
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>There is no graphics card to upload to.</summary>
        public void Apply() { }

        /// <summary>Compression only changes how the graphics card holds it; nothing to do.</summary>
        public void Compress( bool highQuality ) { }
    }
}
