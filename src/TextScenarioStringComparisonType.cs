/// <summary>
/// String comparisons a text scenario can make: equal or not equal.
/// </summary>
public enum TextScenarioStringComparisonType
{
    None,
    EqualTo,
    NotEqualTo
}
