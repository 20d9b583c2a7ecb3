/// <summary>
/// Names the behaviour roles an AI unit can be given, from None to SpecialForces.
/// </summary>
public enum AIBehaviorType
{
    None,
    Normal,
    PlantaryRoamer,
    StrategicReserve,
    StandGround,
    ThreatFleet,
    SpecialForces
}
