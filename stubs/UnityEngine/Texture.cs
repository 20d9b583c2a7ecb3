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

        /// <summary>Takes the size from a PNG file's header; the pixels stay blank, since nothing is
        /// drawn. False for data that is not a PNG file.</summary>
        public bool LoadImage( byte[] data )
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if ( data == null || data.Length < 24 ) return false;
            for ( int i = 0; i < signature.Length; i++ )
                if ( data[i] != signature[i] ) return false;
            width = ( data[16] << 24 ) | ( data[17] << 16 ) | ( data[18] << 8 ) | data[19];
            height = ( data[20] << 24 ) | ( data[21] << 16 ) | ( data[22] << 8 ) | data[23];
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>There is no graphics card to upload to.</summary>
        public void Apply() { }

        /// <summary>Compression only changes how the graphics card holds it; nothing to do.</summary>
        public void Compress( bool highQuality ) { }
    }
}
