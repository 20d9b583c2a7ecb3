/// <summary>
/// Kinds of planet, from playable ones to asteroid belts, gas and black holes.
/// </summary>
public enum PlanetType
{
    None,
    PlayablePlanetFast,
    PlayablePlanetSlow,
    AsteroidBelt,
    InterstellarGas,
    BlackHole
}
