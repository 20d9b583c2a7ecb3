/// <summary>
/// Indexes CurrentOptions.AIMods (sized by _Max). The waves code reads slot 1 as schizophrenic waves,
/// 2 as double waves and 3 as half waves, and AIModifierData fills slots from Schizophrenic up to 10.
/// </summary>
public enum AIModifier
{
    None,
    Schizophrenic,
    DoubleWaves,
    HalfWaves,
    Humanoid,
    DeprecatedDoNotRemove_NonNebulaChampions,
    _Max = 11
}
