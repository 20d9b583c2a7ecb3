/// <summary>
/// Lists twelve categories of ship, from Starships to DireGuardianLairs, by name alone.
/// </summary>
public enum OptionalShipCategory
{
    Starships,
    Turrets,
    HeavyDefense,
    Mines,
    Cloaking,
    Parasites,
    Teleporting,
    TractorBeams,
    Swallowers,
    FastDrones,
    CoreShieldGenerators,
    DireGuardianLairs
}
