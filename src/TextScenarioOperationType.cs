/// <summary>
/// Operations a text scenario script can perform; _Count comes after the last one, so its value,
/// 11, is the number of kinds.
/// </summary>
public enum TextScenarioOperationType
{
    None,
    DeclareAndInitializeVariable,
    Loop,
    IfElseBranch,
    DeclareNamedSequenceOfOperations,
    ChangeVariable,
    ChangeLobby,
    TerminateLoop,
    GoBackToStartOfLoop,
    ExecuteNamedSequenceOfOperations,
    TerminateScript,
    _Count
}
