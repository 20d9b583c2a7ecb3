/// <summary>
/// The threat fleet, special forces and strategic reserve move and fight as one fleet; the other
/// behaviours act on their own.
/// </summary>
public static class AIBehaviorTypeExtensionMethods
{
    public static bool GetIsPartOfCoherentFleet(this AIBehaviorType Behavior)
    {
        switch (Behavior)
        {
            case AIBehaviorType.ThreatFleet:
            case AIBehaviorType.SpecialForces:
            case AIBehaviorType.StrategicReserve:
                return true;
            default:
                return false;
        }
    }

    /// <summary>Fleet ships heal in their fleet's carriers rather than at regenerators.</summary>
    public static bool GetAllowsRegeneration(this AIBehaviorType Behavior)
    {
        return !Behavior.GetIsPartOfCoherentFleet();
    }

    /// <summary>A fleet ship never goes into cold storage; it would leave its fleet.</summary>
    public static bool ShouldBeConsideredForColdStorage(this AIBehaviorType Behavior)
    {
        return !Behavior.GetIsPartOfCoherentFleet();
    }

    /// <summary>Ships holding a post of their own drop it to fight; fleet ships stay with their fleet.</summary>
    public static bool GetMayRevertToNormalWhenAttacking(this AIBehaviorType Behavior)
    {
        return Behavior == AIBehaviorType.PlantaryRoamer || Behavior == AIBehaviorType.StandGround;
    }
}
