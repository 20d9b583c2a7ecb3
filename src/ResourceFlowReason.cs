/// <summary>
/// Reasons resources flow to a unit: running, building, repairing, assisting or buying.
/// </summary>
public enum ResourceFlowReason
{
    NormalOperation,
    LowPowerOperation,
    SelfBuilding,
    Repairing,
    Assisting,
    BuyQueue
}
