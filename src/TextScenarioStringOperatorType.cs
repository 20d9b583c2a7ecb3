/// <summary>
/// String operations a text scenario can apply; concatenation is the only one.
/// </summary>
public enum TextScenarioStringOperatorType
{
    None,
    Concatenate
}
