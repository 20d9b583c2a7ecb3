/// <summary>
/// Difficulty ratings a ship can have: Simple, Normal or Complex.
/// </summary>
public enum ShipDifficulty
{
    Simple,
    Normal,
    Complex
}
