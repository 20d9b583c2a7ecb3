/// <summary>
/// Ways a unit can be scrapped or removed, plus NotScrapped.
/// </summary>
public enum ScrappedType
{
    NotScrapped,
    Scrapped,
    Replaced,
    Decolonization,
    ZeroHealthOnLoad,
    DeathEffectsDisabled,
    KilledByDevourerOrEnemyToAllEnclave
}
