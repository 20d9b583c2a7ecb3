using UnityEngine;

/// <summary>
/// A sprite drawn at a given size: tiled (the texture repeats from the UVX/UVY offset) or, with
/// TileType.None, stretched over it.
/// </summary>
public class SpriteObjectExtended : SpriteObject
{
    public GameImageIndexer BasicIndexer = null;
    public IZenmevelSkews BasicSkews = null;
    public float ExtendedDrawWidth;
    public float ExtendedDrawHeight;
    public float ExtendedUVX;
    public float ExtendedUVY;
    public bool ExtendedFlipX;
    public bool ExtendedFlipY;
    public TileType ExtendedTileType = TileType.XY;

    public Mesh MeshExtended { get { return mesh; } }

    public void InitMeshExtended()
    {
        InitMesh();
    }

    public void SetUVsMeshExtended( float SpriteWidth, float SpriteHeight )
    {
        if ( ExtendedTileType == TileType.None )
            SetUVs( 0f, 0f, 1f, 1f, ExtendedFlipX, ExtendedFlipY );
        else
            SetUVs( ExtendedUVX, ExtendedUVY, ExtendedUVX + ExtendedDrawWidth / SpriteWidth, ExtendedUVY + ExtendedDrawHeight / SpriteHeight, ExtendedFlipX, ExtendedFlipY );
    }

    public void CalcSizeMeshExtended()
    {
        SetSize( ExtendedDrawWidth, ExtendedDrawHeight );
    }
}
