/// <summary>
/// The AI tech level (mark) of a planet's command station, as GetEffectiveAIPerPlanetShipCap takes it.
/// </summary>
public enum OrbitalAICoreLevel
{
    CMk3 = 3
}
