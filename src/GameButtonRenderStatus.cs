/// <summary>
/// States a game button can be drawn in; each value is its position, with Normal as 0.
/// </summary>
public enum GameButtonRenderStatus
{
    Normal,
    Light,
    DisabledLight,
    DisabledFull,
    Red,
    Maroon,
    LightHardpointBuy,
    AdvancedLightHardpointBuy,
    MediumHardpointBuy,
    HeavyHardpointBuy
}
