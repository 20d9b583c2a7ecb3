/// <summary>
/// Shader choices for drawing, from normal and additive blends to HSV.
/// </summary>
public enum ShaderType
{
    Invalid,
    Normal,
    Additive,
    AdditiveDouble,
    Experimental,
    HSV,
    HSVAdditive
}
