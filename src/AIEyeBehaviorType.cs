/// <summary>
/// Bit flags; an eye may combine several behaviours.
/// </summary>
[System.Flags]
public enum AIEyeBehaviorType
{
    None = 0,
    StandardSpawning = 1,
    StandsDownWhenNotTriggered = 2
}
