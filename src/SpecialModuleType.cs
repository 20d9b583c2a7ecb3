/// <summary>
/// Special module kinds: hero or corvette, each small or large, or none.
/// </summary>
public enum SpecialModuleType
{
    None,
    HeroSmall,
    HeroLarge,
    CorvetteSmall,
    CorvetteLarge
}
