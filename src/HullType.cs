/// <summary>
/// InGameStatsWindow walks the 17 values from Scout upward.
/// </summary>
public enum HullType
{
    Scout,
    FighterBomberCurve,
    Light,
    Medium,
    Heavy,
    Artillery,
    Neutron,
    Swarmer,
    UltraLight,
    CloseCombat,
    CommandGrade,
    Refractive,
    Composite,
    Turret,
    UltraHeavy,
    Structural,
    Polycrystal
}
