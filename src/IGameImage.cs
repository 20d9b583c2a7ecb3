using UnityEngine;

/// <summary>
/// Anything the renderer can draw as a sprite: a whole image (GameImage) or one cell of a sprite
/// sheet (GameImageIndexer).
/// </summary>
public interface IGameImage
{
    int ID { get; }
    int SpriteWidth { get; }
    int SpriteHeight { get; }
    int SpriteHalfWidth { get; }
    int SpriteHalfHeight { get; }
    int DesiredImageSize { get; }
    float TextureScale { get; }
    bool IsTextureReady { get; }
    bool HasFailedToLoad { get; }
    bool ShouldSkipSortingBasedOnShader { get; }
    bool ShouldInvertSortingBasedOnDrawOrder { get; }
    Texture2D GetTexture();
    /// <summary>
    /// True while the texture is not there yet; loading is then queued.
    /// </summary>
    bool CheckIfNeedsToLoad();
    void TryToRepairMissingTexture();
    Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw );
}
