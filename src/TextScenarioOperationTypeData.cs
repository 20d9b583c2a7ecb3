/// <summary>
/// One entry per text scenario operation type, so an operation can hold its type as a shared
/// object. Lookup is indexed by the type's value, from None up to _Count.
/// </summary>
public class TextScenarioOperationTypeData
{
    public readonly TextScenarioOperationType Type;

    public static readonly TextScenarioOperationTypeData[] Lookup = new TextScenarioOperationTypeData[(int)TextScenarioOperationType._Count];

    private TextScenarioOperationTypeData(TextScenarioOperationType Type)
    {
        this.Type = Type;
    }

    public static void Initialize()
    {
        if (Lookup[0] != null)
            return;
        for (TextScenarioOperationType type = TextScenarioOperationType.None; type < TextScenarioOperationType._Count; type++)
            Lookup[(int)type] = new TextScenarioOperationTypeData(type);
    }
}
