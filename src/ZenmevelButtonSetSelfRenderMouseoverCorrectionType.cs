/// <summary>
/// Offset applied to the mouse position before a ZenmevelButtonSetSelfRender tests its items.
/// </summary>
public enum ZenmevelButtonSetSelfRenderMouseoverCorrectionType
{
    None,
    ForGameButtonWindow,
    ForPlanetarySummaryWindow
}
