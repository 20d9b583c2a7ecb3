/// <summary>
/// String inputs a text scenario can take from game state; EmptyString is the only real value.
/// </summary>
public enum TextScenarioStringGamestateInputType
{
    None,
    EmptyString
}
