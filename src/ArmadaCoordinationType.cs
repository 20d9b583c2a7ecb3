/// <summary>
/// Three armada coordination modes, from none to all targets but the first.
/// </summary>
public enum ArmadaCoordinationType
{
    NoCoordination,
    CoordinateAgainstAllTargets,
    CoordinateAgainstAllButFirstTarget
}
