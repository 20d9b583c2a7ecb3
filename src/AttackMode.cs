/// <summary>
/// The move command reads 1 as an attack move and 2 as free roaming.
/// </summary>
public enum AttackMode
{
    NormalMove,
    AttackMove,
    RoamMove
}
