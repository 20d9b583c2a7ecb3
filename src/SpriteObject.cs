/*
 * Holds a quad mesh with its own arrays of vertices, UVs and colours. InitMesh must run before any
 * setter, because each setter writes straight into mesh. InitMesh builds a unit square with UVs
 * covering the whole texture and a white colour, then sets the triangles.
 */
using UnityEngine;

/// <summary>
/// A quad mesh that DelayedRenderer fills for one sprite draw: four corners, their UVs and colours.
/// </summary>
public abstract class SpriteObject
{
    protected Mesh mesh;
    protected readonly Vector3[] vertices = new Vector3[4];
    protected readonly Vector2[] uvs = new Vector2[4];
    protected readonly Color[] colors = new Color[4];

    protected void InitMesh()
    {
        // A second call keeps the existing mesh along with its current size, UVs and colour.
        if ( mesh != null )
            return;
        mesh = new Mesh();
        SetSize( 1f, 1f );
        SetUVs( 0f, 0f, 1f, 1f, false, false );
        SetColor( Color.white );
        // The triangles are set after the vertices, since their indices must point to vertices
        // that exist; the two triangles are 0-2-1 and 2-3-1.
        mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
    }

    /// <summary>
    /// Corners from the lower left: (0,0), (w,0), (0,h), (w,h).
    /// </summary>
    protected void SetSize( float Width, float Height )
    {
        vertices[0] = new Vector3( 0f, 0f, 0f );
        vertices[1] = new Vector3( Width, 0f, 0f );
        vertices[2] = new Vector3( 0f, Height, 0f );
        vertices[3] = new Vector3( Width, Height, 0f );
        mesh.vertices = vertices;
    }

    protected void SetUVs( float U0, float V0, float U1, float V1, bool FlipX, bool FlipY )
    {
        // Flipping swaps the edges: UVs (0,0,1,1) with FlipX give corner 0 U=1 and corner 1 U=0,
        // which mirrors the texture.
        if ( FlipX ) { float u = U0; U0 = U1; U1 = u; }
        if ( FlipY ) { float v = V0; V0 = V1; V1 = v; }
        uvs[0] = new Vector2( U0, V0 );
        uvs[1] = new Vector2( U1, V0 );
        uvs[2] = new Vector2( U0, V1 );
        uvs[3] = new Vector2( U1, V1 );
        mesh.uv = uvs;
    }

    public void SetColor( Color DiffuseColor )
    {
        // The same colour on all four corners gives a flat tint.
        for ( int i = 0; i < colors.Length; i++ )
            colors[i] = DiffuseColor;
        mesh.colors = colors;
    }
}
