/*
 * Holds images that are created with a lookup name and loaded only when needed. CheckIfNeedsToLoad
 * puts an image that has no texture onto LoadingGameImages. StartLoading reads the png
 * synchronously, falling back to a blank texture and logging the name when that fails. The second
 * constructor wraps a texture made in code and counts it as custom. Sizes come from the texture
 * once it exists and from DesiredImageSize before that.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An image read from Images/(name).png in the data folder when it is first needed. An image that
/// is not there becomes a blank placeholder of its desired size and is listed in MissingImages.txt.
/// </summary>
public class GameImage : IGameImage
{
    #region registry
    /// <summary>
    /// Nothing shown here adds to these two tables; CountImagesInUnmanagedMemory walks both.
    /// </summary>
    public static readonly Dictionary<string, GameImage> GameImagesClamp = new Dictionary<string, GameImage>();
    public static readonly Dictionary<string, GameImage> GameImagesRepeat = new Dictionary<string, GameImage>();
    // Worked through by Game.UpdateStreaming each frame.
    public static readonly List<GameImage> LoadingGameImages = new List<GameImage>();
    /// <summary>
    /// Bumped once per StartLoading call; the error count rises when the file is missing or cannot
    /// be decoded.
    /// </summary>
    public static int LoadedTextureWWWs = 0;
    public static int LoadedTextureWWWErrors = 0;
    private static int lastID = 0;
    private static int customImageCount = 0;

    /// <summary>
    /// The counter is pre-incremented, so IDs start at 1; GameImageIndexer draws from the same
    /// counter, so no two images share an ID.
    /// </summary>
    public static int GetNextID() {
        return ++lastID;
    }

    public static FinalShaderType GetFinalShaderType( ShaderType ShaderType ) {
        return Game.Instance.GetFinalShaderType( ShaderType );
    }

    public static void CountImagesInUnmanagedMemory( out int ImageCount, out int TextureCount, out int CustomCount, out int PermanentCount ) {
        // The custom count comes from the counter, while the other counts come from walking both
        // tables; an image held in both is counted twice.
        ImageCount = TextureCount = PermanentCount = 0;
        CustomCount = customImageCount;
        foreach ( Dictionary<string, GameImage> images in new Dictionary<string, GameImage>[] { GameImagesClamp, GameImagesRepeat } ) {
            foreach ( GameImage image in images.Values ) {
                ImageCount++;
                if ( image.Texture != null ) TextureCount++;
                if ( image.IsPermanent ) PermanentCount++;
            }
        }
    }
    #endregion

    /// <summary>
    /// The initializer runs for both constructors, so every image gets an ID.
    /// </summary>
    public readonly int id = GetNextID();
    public readonly string TextureLookupName;
    public readonly bool IsRaw;
    public readonly bool IsPermanent;
    public Texture2D Texture;
    public int DesiredImageSize { get; set; }
    public ShaderType PreferredShader = ShaderType.Normal;
    public bool IsHighPriorityLoad = false;
    public bool IsCurrentlyLoading = false;
    public bool FailedToLoad = false;
    public bool ShouldSkipSortingBasedOnShader { get; set; }
    public bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    private readonly CompressionType compression;
    private readonly TextureWrapMode wrapMode;

    /// <summary>
    /// Only stores the settings; nothing is read until CheckIfNeedsToLoad or StartLoading.
    /// </summary>
    public GameImage( string TextureLookupName, bool IsRaw, CompressionType Compression, TextureWrapMode WrapMode, bool IsPermanent, bool LoadImmediately ) {
        this.TextureLookupName = TextureLookupName;
        this.IsRaw = IsRaw;
        this.compression = Compression;
        this.wrapMode = WrapMode;
        this.IsPermanent = IsPermanent;
    }

    /// <summary>
    /// An image made by the code itself; the texture may be set later.
    /// </summary>
    public GameImage( Texture2D Texture ) {
        // No lookup name is set, so queueing, loading and repair all do nothing for this image.
        this.Texture = Texture;
        customImageCount++;
    }

    #region IGameImage
    public int ID { get { return this.id; } }
    /// <summary>
    /// Before the load, a DesiredImageSize of 64 reports 64 by 64, with half sizes of 32.
    /// </summary>
    public int SpriteWidth { get { return this.Texture != null ? this.Texture.width : this.DesiredImageSize; } }
    public int SpriteHeight { get { return this.Texture != null ? this.Texture.height : this.DesiredImageSize; } }
    public int SpriteHalfWidth { get { return this.SpriteWidth / 2; } }
    public int SpriteHalfHeight { get { return this.SpriteHeight / 2; } }
    public int ImageWidth { get { return this.SpriteWidth; } }
    public int ImageHeight { get { return this.SpriteHeight; } }
    public float TextureScale { get { return 1f; } }
    public bool IsTextureReady { get { return this.Texture != null; } }
    public bool HasFailedToLoad { get { return this.FailedToLoad; } }

    public Texture2D GetTexture() {
        return this.Texture;
    }

    public void SetTexture( Texture2D Texture ) {
        this.Texture = Texture;
    }

    /// <summary>
    /// True means the image was put on the queue, or was already there; false once the texture
    /// exists.
    /// </summary>
    public bool CheckIfNeedsToLoad() {
        if ( this.Texture != null ) return false;
        this.QueueForLoading();
        return true;
    }

    public void TryToRepairMissingTexture() {
        // Unlike CheckIfNeedsToLoad, this loads right away instead of queueing.
        if ( this.TextureLookupName != null ) this.StartLoading();
    }

    public Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw ) {
        return Game.Instance.GetMaterial( this, ShaderType, IsForImmediateDraw );
    }
    #endregion

    #region loading
    public void QueueForLoading() {
        // The Contains check keeps an image from being queued twice.
        if ( this.Texture == null && this.TextureLookupName != null && !LoadingGameImages.Contains( this ) )
            LoadingGameImages.Add( this );
    }

    /// <summary>
    /// True once the texture is there.
    /// </summary>
    public bool CheckLoad() {
        return this.Texture != null;
    }

    /// <summary>
    /// Reads the file at once; true when a load was made.
    /// </summary>
    public bool StartLoading() {
        if ( this.TextureLookupName == null ) return false;
        string path = Configuration.CurrentDirectory + "Images/" + this.TextureLookupName + ".png";
        LoadedTextureWWWs++;
        // LoadImage replaces this 2 by 2 texture's size with that of the decoded file.
        Texture2D texture = new Texture2D( 2, 2 );
        if ( !File.Exists( path ) || !texture.LoadImage( File.ReadAllBytes( path ) ) ) {
            LoadedTextureWWWErrors++;
            // The placeholder is DesiredImageSize square, or 1 by 1 when that is zero or less.
            int size = this.DesiredImageSize > 0 ? this.DesiredImageSize : 1;
            texture = new Texture2D( size, size );
            // Each failure appends another line, so a name can appear more than once.
            Configuration.AppendTextToFile( Configuration.GetLocalApplicationDataFolder() + "MissingImages.txt", this.TextureLookupName + "\n", 0 );
        }
        // Wrap mode and compression are applied to real and placeholder textures alike.
        texture.wrapMode = this.wrapMode;
        Game.Instance.SetGameImageCompression( this.compression, texture );
        this.Texture = texture;
        // Returns true on failure too, since a placeholder still fills Texture.
        return true;
    }
    #endregion
}
