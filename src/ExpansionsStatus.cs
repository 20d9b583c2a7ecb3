/// <summary>
/// States an expansion can be in, from none to missing.
/// </summary>
public enum ExpansionsStatus
{
    None,
    Available,
    TrialOnly,
    EvenIfChildrenOnly,
    DisabledFull,
    DisabledTrial,
    Missing
}
