using Zenmevel.Universal;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance per distinct combination of colour, border, icon, overlay and overlay offset;
/// obtain instances only through GetFarZoomIcon so the cache stays the single owner.
/// </summary>
public class FarZoomIcon
{
    /// <summary>
    /// This static dictionary is how we lookup from the serialized set of data to the FarZoomIcon instance; there should only ever be one instance of this class per unique concept
    /// </summary>
    private static Dictionary<string, FarZoomIcon> farZoomIconsByName = new Dictionary<string, FarZoomIcon>();


    public int HalfIconSize = 0;

    public int OverlayImageYOffset;

    public string FarZoomName;

    public Color IconColor;

    public IGameImage BorderImage;

    public IGameImage IconImage;

    public IGameImage OverlayImage;

    /// <summary>
    /// This pre-computes a grayscale mask that will be applied to the base image for the zoomed out icons, so it shows in the player team color everywhere that the base image was gray
    /// </summary>
    private Texture2D iconMaskTexture;

    public static FarZoomIcon GetFarZoomIcon(Color IconColor, IGameImage BorderImage, IGameImage IconImage, IGameImage OverlayImage, int OverlayImageYOffset)
    {
        // The key joins the colour as an int with each image ID, using -1 for a null image; the
        // offset is appended only when positive, so offsets of 0 and below share one key. Example:
        // colour 255, border 3, no icon, overlay 7, offset 4 gives "255,3,-1,7,4".
        string serializedData = ColorMath.SerializeToInt(IconColor) + "," + (BorderImage == null ? -1 : BorderImage.ID) + "," + (IconImage == null ? -1 : IconImage.ID) + "," + (OverlayImage == null ? -1 : OverlayImage.ID) + (OverlayImageYOffset > 0 ? "," + OverlayImageYOffset : "");
        if (farZoomIconsByName.ContainsKey(serializedData))
            return farZoomIconsByName[serializedData];
        FarZoomIcon newItem = new FarZoomIcon(IconColor, BorderImage, IconImage, OverlayImage, OverlayImageYOffset);
        newItem.FarZoomName = serializedData;
        farZoomIconsByName[serializedData] = newItem;
        return newItem;
    }

    /// <summary>
    /// Fourteen slots, one per BorderColor value from Border upward; Combine and InitImages both
    /// loop to 14, so this size must match the enum count.
    /// </summary>
    public GameImageIndexer[] BorderColorTexturesBase = new GameImageIndexer[14];
    public GameImage[] BorderColorTexturesForGUI = new GameImage[14];

    GameImage ImageBeingIndexed = null;
    Texture2D indexTexture = null;

    /// <summary>
    /// HalfIconSize stays 0 when there is no icon image.
    /// </summary>
    private FarZoomIcon(Color IconColor, IGameImage BorderImage, IGameImage IconImage, IGameImage OverlayImage, int OverlayImageYOffset)
    {
        this.IconColor = IconColor;
        this.BorderImage = BorderImage;
        this.IconImage = IconImage;
        this.OverlayImage = OverlayImage;
        this.OverlayImageYOffset = OverlayImageYOffset;
        if (this.IconImage != null)
            HalfIconSize = this.IconImage.SpriteHalfWidth;
        InitImages();
    }
    private void InitImages()
    {
        // Every GUI slot gets an empty GameImage so CombineForGUI can test its Texture for null
        // instead of testing the slot.
        for (BorderColor color = BorderColor.Border; (int)color < 14; color++)
            BorderColorTexturesForGUI[(int)color] = new GameImage((Texture2D)null);
    }

    /// <summary>
    /// Returns false while any needed texture is still loading, and asks each to load, so callers
    /// skip drawing this frame and retry later. A border or overlay that failed to load does not
    /// block; the icon image must be ready.
    /// </summary>
    private bool Combine(BorderColor Border)
    {
        if (!IconImage.IsTextureReady || (BorderImage != null && !BorderImage.IsTextureReady && !BorderImage.HasFailedToLoad) || (OverlayImage != null && !OverlayImage.IsTextureReady && !OverlayImage.HasFailedToLoad))
        {
            IconImage.CheckIfNeedsToLoad();
            if (BorderImage != null)
                BorderImage.CheckIfNeedsToLoad();
            if (OverlayImage != null)
                OverlayImage.CheckIfNeedsToLoad();
            return false;
        }

        // Each border colour is composed into the shared sheet once and then reused.
        if (BorderColorTexturesBase[(int)Border] != null)
            return true;

        int Width = IconImage.GetTexture().width;
        int Height = IconImage.GetTexture().height;

        // One sheet per instance, four icons wide and four high, so 16 cells hold the 14 colours.
        // Its size comes from the icon texture at the first successful call.
        if (ImageBeingIndexed == null)
        {
            indexTexture = ColorMath.CreateColoredTexture(Width * 4, Height * 4, new Color(0.0f, 0.0f, 0.0f, 0.0f), false);
            ImageBeingIndexed = new GameImage(indexTexture);
        }
        if (iconMaskTexture == null)
            iconMaskTexture = ColorMath.CreateTextureColorMask(IconImage.GetTexture(), IconColor, false);

        int dex = 0;//index of which color from colors() enum
        int OffsetX = 0;//pixel offset of texturee to draw from IconImage underlay on ImageBeingIndexed indexed image
        // Rows advance by Width, not Height, so the layout assumes square icons. Example: a 32 px
        // icon gives a 128 px sheet; the first row starts at y 96 and each later row is 32 lower.
        int YFromBottom = indexTexture.height - Width;//pixel offset from bottom so that textures are drawn with row 0 corresponding to the top of ImageBeingIndexed indexed image
        int ColorsInRow = 0;//how many border colors have been placed in the current row of the indexed texture
        // Walks all colours so the cell position and index for the requested colour match the
        // fixed layout; only that colour's cell is drawn.
        for (BorderColor color = BorderColor.Border; (int)color < 14; color++)
        {
            if (Border == color)
            {
                CombineInner(color, OffsetX, YFromBottom);
                BorderColorTexturesBase[(int)color] = new GameImageIndexer(ImageBeingIndexed, Width, dex);
            }
            dex++;
            ColorsInRow++;
            OffsetX += Width;
            // After four cells the row wraps: x returns to 0 and y drops one cell.
            if (ColorsInRow >= 4)
            {
                OffsetX = 0;
                YFromBottom -= Width;
                ColorsInRow = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// Layer order matters: icon first, then the team-colour mask, then the border tinted by border
    /// colour, then the overlay on top.
    /// </summary>
    private bool CombineInner(BorderColor BorderColor, int OffsetX, int YFromBottom)
    {
        //not expecting opacities here or on the colormask; nothing is transparent at all right  now, but either or bots can be easily changed if things are needed
        //diffusing the black back corners from the icons, to ideally abstractly merge with the border when over complex backgrounds
        ColorMath.LayerTextureIntoTexture(IconImage.GetTexture(), indexTexture, TextureLayerType.CopyOver, 0.0f, true, OffsetX, YFromBottom, false);
        if (iconMaskTexture != null)
            ColorMath.LayerTextureIntoTexture(iconMaskTexture, indexTexture, TextureLayerType.Diffuse, 0.0f, true, OffsetX, YFromBottom, false);

        if (BorderImage != null && BorderImage.GetTexture() != null)
            ColorMath.LayerTextureIntoTexture(BorderImage.GetTexture(), indexTexture, TextureLayerType.CopyOverColorMask, 0.0f, true, OffsetX, YFromBottom, ColorMath.GetColorFromBorderColor(BorderColor), false);

        if (OverlayImage != null && OverlayImage.GetTexture() != null)
        {
            // The overlay is centred horizontally on the icon and raised by its offset, plus 2
            // more pixels when the overlay sprite is 8 wide.
            ColorMath.LayerTextureIntoTexture(OverlayImage.GetTexture(), indexTexture, TextureLayerType.CopyOver, 0.0f, true, OffsetX + IconImage.GetTexture().width / 2 - OverlayImage.GetTexture().width / 2, OverlayImageYOffset + (OverlayImage.SpriteWidth == 8 ? 2 : 0) + YFromBottom, false);
        }

        return true;
    }

    /// <summary>
    /// Same layering as CombineInner, but into a separate texture per colour sized to the icon, for
    /// GUI drawing from the upper left corner.
    /// </summary>
    private bool CombineForGUI(BorderColor BorderColor)
    {
        if (!IconImage.IsTextureReady || (BorderImage != null && !BorderImage.IsTextureReady && !BorderImage.HasFailedToLoad) || (OverlayImage != null && !OverlayImage.IsTextureReady && !OverlayImage.HasFailedToLoad))
        {
            IconImage.CheckIfNeedsToLoad();
            if (BorderImage != null)
                BorderImage.CheckIfNeedsToLoad();

            if (OverlayImage != null)
                OverlayImage.CheckIfNeedsToLoad();
            return false;
        }
        if (BorderColorTexturesForGUI[(int)BorderColor].Texture == null)
        {
            if (iconMaskTexture == null)
                iconMaskTexture = ColorMath.CreateTextureColorMask(IconImage.GetTexture(), IconColor, false);

            Texture2D resultTexture = ColorMath.CreateColoredTexture(IconImage.GetTexture().width, IconImage.GetTexture().height, new Color(0.0f, 0.0f, 0.0f, 0.0f), false);

            ColorMath.LayerTextureIntoTexture(IconImage.GetTexture(), resultTexture, TextureLayerType.CopyOver, 0.0f, true, false);

            //not expecting opacities here or on the colormask; nothing is transparent at all right  now, but either or bots can be easily changed if things are needed
            //diffusing the black back corners from the icons, to ideally abstractly merge with the border when over complex backgrounds
            if (iconMaskTexture != null)
                ColorMath.LayerTextureIntoTexture(iconMaskTexture, resultTexture, TextureLayerType.Diffuse, 0.0f, true, false);

            if (BorderImage != null && BorderImage.GetTexture() != null)
                ColorMath.LayerTextureIntoTexture(BorderImage.GetTexture(), resultTexture, TextureLayerType.CopyOverColorMask, 0.0f, true, ColorMath.GetColorFromBorderColor(BorderColor), false);

            if (OverlayImage != null && OverlayImage.GetTexture() != null)
            {
                ColorMath.LayerTextureIntoTexture(OverlayImage.GetTexture(), resultTexture, TextureLayerType.CopyOver, 0.0f, true, IconImage.GetTexture().width / 2 - OverlayImage.GetTexture().width / 2, OverlayImageYOffset + (OverlayImage.SpriteWidth == 8 ? 2 : 0), false);
            }
            BorderColorTexturesForGUI[(int)BorderColor].SetTexture(resultTexture);
        }
        return true;
    }

    //CenterX and CenterY are the coords of the center of the image
    public void Render(UnityRenderer R, int CenterX, int CenterY, BorderColor BorderColor, int FadeInAmount, float RotationDegrees, Color FinalTextureDiffuse, DrawLayer Layer)
    {
        // Nothing is drawn until the images are ready and this colour's cell exists.
        if (!Combine(BorderColor))
            return;

        // A fade amount below 255 replaces the alpha of the diffuse colour; 255 or more leaves it
        // as given.
        Color Diffuse = FadeInAmount < 255 ? ColorMath.FromARGB(FadeInAmount, FinalTextureDiffuse) : FinalTextureDiffuse;
        GameImageIndexer IMG = BorderColorTexturesBase[(int)BorderColor];
        R.DrawImage(IMG, CenterX, CenterY, Diffuse, ShaderType.Normal, RotationDegrees, DrawFrom.CenterScreen, Layer);
    }

    //X and Y are the coords of the upper left corner of the image
    public void RenderGUI(int X, int Y, BorderColor BorderColor)
    {
        if (!CombineForGUI(BorderColor))
            return;

        GameImage IMG = BorderColorTexturesForGUI[(int)BorderColor];
        Game.Instance.renderer.DrawGUIImage(IMG, X, Y);
    }
}
