public enum TextureLayerType
{
    CopyOver,
    CopyOverColorMask,
    Diffuse
}
