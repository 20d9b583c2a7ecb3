/// <summary>
/// Sent as the last value of a wormhole path command, where 1 would keep the path to friendly planets.
/// </summary>
public enum TargetLogicType
{
    Continuous_Picket
}
