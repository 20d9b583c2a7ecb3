/// <summary>
/// StrategicReservesLogic keeps nine slots per role, from None upward. The roles that
/// ForegroundUnitTypeImmutable.GetSpecialForcesRole hands out share those slots.
/// </summary>
public enum SpecialForcesShipRole
{
    None,
    Anti_Flagship,
    EngineStalker,
    Killer,
    Tank,
    FleetCommander,
    Harasser,
    HangarBreaker,
    CopperPlatedBastard = Tank,
    LongRange = Harasser,
    DefenseCracker = HangarBreaker,
    AntiBomber = Anti_Flagship,
    Tractor = EngineStalker,
    Gravity = FleetCommander,
    Reclamator = Killer
}
