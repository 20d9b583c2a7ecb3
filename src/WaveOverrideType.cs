/// <summary>
/// Overrides for an AI wave; None applies no override at all.
/// </summary>
public enum WaveOverrideType
{
    None,
    SalvageReprisal
}
