/// <summary>
/// Off is None (no fog of war) under another name.
/// </summary>
public enum FogOfWarType
{
    None,
    PlanetOwnershipAlwaysVisible,
    Full,
    Extra,
    Off = None
}
