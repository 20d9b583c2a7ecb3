/// <summary>
/// Input modes, from normal play to ship placement, ship finding, planet priority, planet notes and
/// flares.
/// </summary>
public enum InputMode
{
    Normal,
    ShipPlacement,
    FindShips,
    PlanetPriority,
    PlanetNotes,
    Flare
}
