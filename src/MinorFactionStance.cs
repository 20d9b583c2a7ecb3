/// <summary>
/// NONE is NeverAMinorFaction under another name.
/// </summary>
public enum MinorFactionStance
{
    NeverAMinorFaction,
    EnemyToAll,
    AIAlly,
    PlayerAlly,
    AllyToAll,
    NONE = NeverAMinorFaction
}
