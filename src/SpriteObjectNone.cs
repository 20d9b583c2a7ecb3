using UnityEngine;

/// <summary>
/// A sprite drawn whole at the image's size, with no flips or tiling.
/// </summary>
public class SpriteObjectNone : SpriteObject
{
    public Mesh MeshNone { get { return mesh; } }

    public void InitMeshNone()
    {
        InitMesh();
    }

    public void CalcSizeMeshNone( float Width, float Height )
    {
        SetSize( Width, Height );
    }
}
