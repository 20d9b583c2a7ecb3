/// <summary>
/// default(ActionStatus) stands for Normal, so Normal is 0. The other names that normal-unit checks use
/// are Normal under other names; Sleeping is what the minor-faction spawn (guard number -97) gets, as in GameCommand.
/// </summary>
public enum ActionStatus
{
    Normal,
    MinorFaction,
    Zombie,
    Nothing = Normal,
    UpNext = Normal,
    Idle = Normal,
    JustCreated = Normal,
    Active = Normal,
    NoTaskBuilt = Normal,
    Default = Normal,
    Sleeping = MinorFaction
}
