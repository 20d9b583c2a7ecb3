using System.Collections.Generic;

/// <summary>
/// The draws of one layer that share an image and a shader, rendered together.
/// </summary>
public class SpriteSeries
{
    public GameImage Image;
    public FinalShaderType Shader;
    public readonly List<DelayedRenderer> Items = new List<DelayedRenderer>();

    public void Render( bool UseDrawMeshNow )
    {
        for ( int i = 0; i < Items.Count; i++ )
            Items[i].Render( UseDrawMeshNow );
    }
}
