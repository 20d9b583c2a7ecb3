/// <summary>
/// Shader modes for final drawing, including additive, HSV and not drawing.
/// </summary>
public enum FinalShaderType
{
    PartialBlend,
    Normal,
    Additive,
    AdditiveDouble,
    InverseAdditive,
    HSV,
    HSVAdditive,
    Experimental,
    DontDrawAtAll
}
