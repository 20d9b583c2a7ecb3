// Stands in for the maker's integer point (game and screen coordinates). Written from its callers.
public struct ZenmevelPoint
{
    public int X;
    public int Y;

    public static readonly ZenmevelPoint ZeroZeroInstance = Create( 0, 0 );

    public static ZenmevelPoint Create( int X, int Y )
    {
        ZenmevelPoint result;
        result.X = X;
        result.Y = Y;
        return result;
    }

    /// <summary>(0,0) stands for "no point".</summary>
    public bool IsPointEmpty() { return X == 0 && Y == 0; }

    public UnityEngine.Vector2 ToVector2() { return new UnityEngine.Vector2( X, Y ); }

    public static bool operator ==( ZenmevelPoint A, ZenmevelPoint B ) { return A.X == B.X && A.Y == B.Y; }
    public static bool operator !=( ZenmevelPoint A, ZenmevelPoint B ) { return A.X != B.X || A.Y != B.Y; }
    public override bool Equals( object Obj ) { return Obj is ZenmevelPoint && this == (ZenmevelPoint)Obj; }
    public override int GetHashCode() { return X * 397 ^ Y; }
    public override string ToString() { return X + "," + Y; }
}
