/// <summary>
/// Ways an event attack's forces can be composed.
/// </summary>
public enum EventAttackCompositionType
{
    Normal,
    LeadShipHeavy,
    SmallPicketForce,
    TinyPicketForce,
    NoPicketForce
}
