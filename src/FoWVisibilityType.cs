/// <summary>
/// What the local view of a planet shows. Visible is Normal's other name (the full view the planet
/// view sets while an allied unit is there), under which enemies show on the minimap and can be
/// pointed at.
/// </summary>
public enum FoWVisibilityType
{
    Normal,
    WormholesOnly,
    WormholesAndResources,
    LocalPlayerObjects,
    Visible = Normal
}
