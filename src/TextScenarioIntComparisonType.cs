/// <summary>
/// Comparisons a text scenario can make between integer values, or None.
/// </summary>
public enum TextScenarioIntComparisonType
{
    None,
    EqualTo,
    NotEqualTo,
    LessThan,
    LessThanOrEqualTo,
    GreaterThanOrEqualTo,
    GreaterThan
}
