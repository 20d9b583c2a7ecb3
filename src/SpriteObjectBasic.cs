using UnityEngine;

/// <summary>
/// A sprite drawn at the image's size that may be flipped; the flips of the last draw are kept so
/// the UVs are rebuilt only when they change.
/// </summary>
public class SpriteObjectBasic : SpriteObject
{
    public bool BasicFlipX = false;
    public bool BasicFlipY = false;
    public GameImageIndexer BasicIndexer = null;
    public IZenmevelSkews BasicSkews = null;

    public Mesh MeshBasic { get { return mesh; } }

    public void InitMeshBasic()
    {
        InitMesh();
    }

    public void SetUVsMeshBasic()
    {
        SetUVs( 0f, 0f, 1f, 1f, BasicFlipX, BasicFlipY );
    }

    public void CalcSizeMeshBasic( float Width, float Height )
    {
        SetSize( Width, Height );
    }
}
