/// <summary>
/// Integer operations a text scenario can apply: add or subtract.
/// </summary>
public enum TextScenarioIntOperatorType
{
    None,
    Add,
    Subtract
}
