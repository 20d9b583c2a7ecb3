/// <summary>
/// Lists the AI types, numbered from zero in the order they are declared.
/// </summary>
public enum AIType
{
    LocalPeaceful,
    LocalCrappyVanilla,
    Fortress_Baron
}
