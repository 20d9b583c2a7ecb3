/// <summary>
/// Cluster layouts a map can use, including concentric and crosshatch variants on a simple layout.
/// </summary>
public enum MapClusterStyle
{
    Simple,
    Concentric,
    Crosshatch,
    ConcentricWithSimpleLayout,
    CrosshatchWithSimpleLayout
}
