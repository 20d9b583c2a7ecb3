/// <summary>
/// Three cheat kinds, with None as the default zero value.
/// </summary>
public enum CheatType
{
    None,
    Command,
    Cheat
}
