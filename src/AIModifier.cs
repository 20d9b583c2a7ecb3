/// <summary>
/// Indexes CurrentOptions.AIMods (sized by _Max). The waves code reads slot 1 as schizophrenic waves, 2 as
/// double waves, 3 as half waves, 5 as no waves (invasions only) and 7 as hidden waves, and 8 and 9 by number
/// only. AIModifierData offers the slots from Schizophrenic up to 10 in the lobby; the modifiers from TheBugs on
/// have no lobby entry, so they stay off.
/// </summary>
public enum AIModifier
{
    None,
    Schizophrenic,
    DoubleWaves,
    HalfWaves,
    Humanoid,
    InvasionsOnly,
    DeprecatedDoNotRemove_NonNebulaChampions,
    HideAndDepthStrikes,
    AIsUseRandomStartingTechTree = 10,
    TheBugs,
    Temporal,
    Volatile,
    Rush,
    Snowball,
    Recovery,
    SeventyFivePercentHealthShipsAndPlanets,
    FiftyPercentHealthShipsAndPlanets,
    FivePercentMoreHealthShipsAndPlanets,
    AdditionalEnergyCosts,
    AdditionalResourceCustCaps,
    _Max
}
