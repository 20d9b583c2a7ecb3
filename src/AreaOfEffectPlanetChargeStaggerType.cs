/// <summary>
/// Indexes PlanetUnitRollup.CurrentAreaOfEffectPlanetDelay (16 slots).
/// </summary>
public enum AreaOfEffectPlanetChargeStaggerType
{
    None,
    Unset,
    RiotTazer
}
