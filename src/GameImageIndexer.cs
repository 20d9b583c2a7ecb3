/*
 * Lets one sheet cell act as an image of its own. Sizes come from Size, while texture, load state,
 * sorting flags, loading and material all pass through to the sheet image.
 */
using UnityEngine;

/// <summary>
/// One square cell of a sprite sheet. Cells are Size pixels wide and counted row by row from the
/// top left of the sheet.
/// </summary>
public class GameImageIndexer : IGameImage
{
    public readonly GameImage ImageBeingIndexed;
    public readonly int Size;
    public readonly int Index;
    /// <summary>
    /// Taken from the counter GameImage uses, so a cell's ID never clashes with an image's.
    /// </summary>
    private readonly int id = GameImage.GetNextID();

    public GameImageIndexer( GameImage ImageBeingIndexed, int Size, int Index ) {
        this.ImageBeingIndexed = ImageBeingIndexed;
        this.Size = Size;
        this.Index = Index;
    }

    public int ID { get { return this.id; } }
    public int SpriteWidth { get { return this.Size; } }
    public int SpriteHeight { get { return this.Size; } }
    /// <summary>
    /// Integer division: a Size of 33 gives 16.
    /// </summary>
    public int SpriteHalfWidth { get { return this.Size / 2; } }
    public int SpriteHalfHeight { get { return this.Size / 2; } }
    public int DesiredImageSize { get { return this.Size; } }
    public float TextureScale { get { return 1f; } }
    public bool IsTextureReady { get { return this.ImageBeingIndexed.IsTextureReady; } }
    public bool HasFailedToLoad { get { return this.ImageBeingIndexed.HasFailedToLoad; } }
    public bool ShouldSkipSortingBasedOnShader { get { return this.ImageBeingIndexed.ShouldSkipSortingBasedOnShader; } }
    public bool ShouldInvertSortingBasedOnDrawOrder { get { return this.ImageBeingIndexed.ShouldInvertSortingBasedOnDrawOrder; } }
    /// <summary>
    /// Hands back the whole sheet texture; Size and Index are not applied here.
    /// </summary>
    public Texture2D GetTexture() { return this.ImageBeingIndexed.Texture; }
    public bool CheckIfNeedsToLoad() { return this.ImageBeingIndexed.CheckIfNeedsToLoad(); }
    public void TryToRepairMissingTexture() { this.ImageBeingIndexed.TryToRepairMissingTexture(); }
    /// <summary>
    /// Asks the sheet image for its material, so each cell gets whatever the sheet gets.
    /// </summary>
    public Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw ) {
        return this.ImageBeingIndexed.GetMaterial( ShaderType, IsForImmediateDraw );
    }
}
