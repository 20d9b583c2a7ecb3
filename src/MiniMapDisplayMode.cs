/// <summary>
/// Minimap display modes. TOTAL comes after the four real modes, so its value is their count.
/// </summary>
public enum MiniMapDisplayMode
{
    Normal,
    ResourcesAndWormholes,
    MilitaryShips,
    EnemyShips,
    TOTAL
}
