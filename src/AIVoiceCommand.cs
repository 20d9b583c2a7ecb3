/// <summary>
/// Lists the AI voice commands; TypeCount, the last value, equals the number of commands before it.
/// </summary>
public enum AIVoiceCommand
{
    HumanPlanetLost,
    AIPlanetLost,
    HumanFailedAttack,
    AIVictory,
    ShowdownLaunch,
    TypeCount
}
