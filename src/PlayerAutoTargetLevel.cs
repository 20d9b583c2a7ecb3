/// <summary>
/// Levels of automatic targeting for a player's ships, including a carrier option.
/// </summary>
public enum PlayerAutoTargetLevel
{
    None,
    Normal,
    DirectOnly,
    AccordingToPlayerOptionForTargetingCarriers
}
