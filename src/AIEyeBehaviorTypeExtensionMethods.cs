public static class AIEyeBehaviorTypeExtensionMethods
{
    /// <summary>True when every flag of Flag is set in Behavior.</summary>
    public static bool Contains(this AIEyeBehaviorType Behavior, AIEyeBehaviorType Flag)
    {
        return (Behavior & Flag) == Flag;
    }
}
