/// <summary>
/// Lists the AI subcommander types; Length, the last value, equals the number of values before it.
/// </summary>
public enum AISubcommanderType
{
    None,
    Normal,
    Obstructionist,
    KnifeFighter,
    Lobber,
    Bunkerer,
    RudeGesture,
    Paranoid,
    Length
}
