/// <summary>
/// Integer inputs a text scenario can read from game state, or a random integer.
/// </summary>
public enum TextScenarioIntGamestateInputType
{
    None,
    CurrentMinorFactionIntensity,
    CurrentFirstPlayerAIPlotIntensity,
    CurrentSecondPlayerAIPlotIntensity,
    RandomInt
}
