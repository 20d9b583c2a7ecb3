/// <summary>
/// Variable types a text scenario can declare: integer or string.
/// </summary>
public enum TextScenarioVariableType
{
    None,
    Int,
    String
}
