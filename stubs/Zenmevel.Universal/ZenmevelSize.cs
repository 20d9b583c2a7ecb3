// Stands in for the maker's integer size (text and control measurements). Written from its callers.
public struct ZenmevelSize
{
    public int Width;
    public int Height;

    public static ZenmevelSize Create( int Width, int Height )
    {
        ZenmevelSize result;
        result.Width = Width;
        result.Height = Height;
        return result;
    }
}
