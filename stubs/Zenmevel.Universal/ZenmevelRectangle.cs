// Stands in for the maker's integer rectangle (X, Y is the top-left corner; Y grows downward).
// Written from its callers.
public struct ZenmevelRectangle
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public static readonly UnityEngine.Rect UnityRect_Empty = new UnityEngine.Rect( 0, 0, 0, 0 );

    public static ZenmevelRectangle Create( int X, int Y, int Width, int Height )
    {
        ZenmevelRectangle result;
        result.X = X;
        result.Y = Y;
        result.Width = Width;
        result.Height = Height;
        return result;
    }

    public int Left { get { return X; } }
    public int Top { get { return Y; } }
    public int Right { get { return X + Width; } }
    public int Bottom { get { return Y + Height; } }

    public bool ContainsPoint( ZenmevelPoint Point )
    {
        return Point.X >= Left && Point.X <= Right && Point.Y >= Top && Point.Y <= Bottom;
    }

    public override string ToString() { return X + "," + Y + "," + Width + "," + Height; }
}
