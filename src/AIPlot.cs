/// <summary>
/// Indexes the per-AI plot intensity arrays (sized by _Max). Code reads slot 5 as the advanced hybrids plot
/// and slots 0, 8, 9 and 11 by number, so the named plots keep clear of those; Length (no required plot) and _Max
/// are the same sentinel.
/// </summary>
public enum AIPlot
{
    FightToDeath = 1,
    AstroTrains,
    EXP2_Subroutines,
    EXP2_AdvancedSubroutines,
    Plot5_AdvancedHybrids = 5,
    EXP3_Beachheads,
    Length = 12,
    _Max = Length
}
