/// <summary>
/// Lists the kinds of AI wave, numbered zero through three.
/// </summary>
public enum AIWaveType
{
    Normal,
    Bomber,
    Stealth,
    Parasite
}
