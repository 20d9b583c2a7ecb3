/// <summary>
/// None is the base game and 1 to 6 the expansions, in the order Game.CheckForNonLicenseKeyProofOfExpansionOwnership
/// lists them (LicenseKeysWindow counts them 1 to 6 and keys those before Vengeance). The values index 7-slot arrays
/// such as CurrentOptions.EnabledExpansions. The other names callers use are the same expansions: FactionFour is the
/// fourth, AIPersonalities the fifth (secondary AI types), and the rest each describe one expansion's content.
/// </summary>
public enum Expansion
{
    None,
    ZenithRemnant,
    ChildrenOfNeinzul,
    LightOfTheSpire,
    AncientShadows,
    Vengeance,
    DestroyerOfWorlds,
    Length,
    Base = None,
    Cloaking = ZenithRemnant,
    TallNeinzulCarriersAndNinjaStuffAndMore = ChildrenOfNeinzul,
    Dusk = LightOfTheSpire,
    FactionFour = AncientShadows,
    AncientProtector = AncientShadows,
    AIPersonalities = Vengeance,
    AlienMachine = Vengeance,
    AdvancedPlanetDestruction = DestroyerOfWorlds,
    _Max = Length,
    Final = Length,
    MAX = Length
}
