public enum FoWVisibilityType
{
    Normal,
    WormholesOnly,
    WormholesAndResources,
    LocalPlayerObjects,
    Visible
}
