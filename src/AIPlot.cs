/// <summary>
/// Indexes the per-AI plot intensity arrays (sized by _Max). Code reads some plots by number: 3 for the
/// subroutine avatars, 5 for the advanced hybrids, 8 and 9 for the two shark plots, 0 and 11 for two plots it names
/// nowhere else, so those slots are kept. Length (no required plot) and _Max are the same sentinel.
/// </summary>
public enum AIPlot
{
    FightToDeath = 1,
    AstroTrains,
    EXP2_Subroutines,
    EXP2_AdvancedSubroutines,
    Plot5_AdvancedHybrids,
    EXP3_Beachheads,
    HybridHives,
    Shark,
    Capitalist = 10,
    Plot_11_ReinforcementsFleetLevel,
    AllowDecolonize,
    OfferDecolonize,
    Length,
    _Max = Length
}
