/// <summary>
/// None has the value zero, so a default TileType is None.
/// </summary>
public enum TileType
{
    None,
    XY
}
