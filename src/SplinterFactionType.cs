/// <summary>
/// Player colours are kept per value from Default up to Length; None and NotASplinterFaction are Default.
/// </summary>
public enum SplinterFactionType
{
    Default,
    HumanMiner,
    HumanResistance,
    HumanMarauder,
    ZenithRefugee,
    ZenithArchitect,
    NeinzulAstrid,
    NeinzulMourner,
    DarkSpire,
    GraySpire,
    Length,
    None = Default,
    NotASplinterFaction = Default
}
