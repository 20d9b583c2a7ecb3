/// <summary>
/// Sent in the target slot of an AI buy command, where negative numbers are signals rather than object
/// numbers; none of these asks that command for special handling.
/// </summary>
public enum AIProgressTrackingTypes
{
    AddedShipOwnership = -2,
    AddedInitialShipToTriggerExpDecay = -3,
    AddedShipFromThreateningEye = -4,
    AddedAlienDysonSwarm = -5
}
