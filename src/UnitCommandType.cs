/// <summary>
/// Kinds of order given to a unit; None stands for no command.
/// </summary>
public enum UnitCommandType
{
    None,
    Move,
    Attack,
    Assist,
    Wormhole,
    GetInTransport
}
