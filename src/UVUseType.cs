/// <summary>
/// Ways texture coordinates are used: none, basic, or extended and tiled or stretched.
/// </summary>
public enum UVUseType
{
    None,
    Basic,
    ExtendedTiled,
    ExtendedStretched
}
