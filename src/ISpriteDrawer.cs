using UnityEngine;

/// <summary>
/// Takes one sprite draw: a pooled DelayedRenderer, or a whole draw layer that batches by series.
/// </summary>
public interface ISpriteDrawer
{
    void SetUVUseTypeNone( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, float HueShift );
    void SetUVUseTypeBasic( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float HueShift );
    void SetUVUseTypeExtended( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews,
        float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType );
}
