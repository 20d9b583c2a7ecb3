/// <summary>
/// Which sprite dictionaries an animator's frames come from: each dNNN part is one dictionary of
/// that texture size, in the order the frames are added.
/// </summary>
public enum SpriteDict
{
    None,
    d64,
    d128,
    d128_128,
    d512,
    d512_512,
    d1024,
    d1024_1024,
    d1024_1024_1024,
    d1024_1024_512,
    d1024_1024_256,
    d1024_512,
    d1024_1024_1024_1024
}
