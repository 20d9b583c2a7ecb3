using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a button set draws for one item: up to three stacked images, each with a tint, a main text
/// and a secondary text.
/// </summary>
public class ZenmevelGUIContent
{
    public string Text = "";
    public FontType TextFont = FontType.LightNormal;
    public Color TextMainColor = ColorMath.White;
    public string SecondaryText = "";
    public FontType SecondaryTextFont = FontType.LightNormal;
    public Color SecondaryTextMainColor = ColorMath.White;
    public Texture2D BottomImage = null;
    public Color BottomImageDiffuseColor = ColorMath.White;
    public Texture2D MiddleImage = null;
    public Color MiddleImageDiffuseColor = ColorMath.White;
    public Texture2D TopImage = null;
    public Color TopImageDiffuseColor = ColorMath.White;

    public static ZenmevelGUIContent GetNextFree()
    {
        return new ZenmevelGUIContent();
    }

    public static ZenmevelGUIContent GetNextFree( string Text )
    {
        ZenmevelGUIContent content = new ZenmevelGUIContent();
        content.Text = Text;
        return content;
    }

    private static readonly Dictionary<Texture2D, Dictionary<Color, Texture2D>> tintedTextures = new Dictionary<Texture2D, Dictionary<Color, Texture2D>>();
    /// <summary>
    /// A copy of Image tinted with Color, made once per image and color and kept for later calls.
    /// </summary>
    public static Texture2D GetTextureByColorAndSideLength( Texture2D Image, Color Color, int SideLength )
    {
        Dictionary<Color, Texture2D> byColor;
        if ( !tintedTextures.TryGetValue( Image, out byColor ) )
        {
            byColor = new Dictionary<Color, Texture2D>();
            tintedTextures[Image] = byColor;
        }
        Texture2D texture;
        if ( !byColor.TryGetValue( Color, out texture ) )
        {
            texture = ColorMath.CreateTextureColorMask( Image, Color );
            byColor[Color] = texture;
        }
        return texture;
    }
}
