// Stands in for the maker's profiling settings: how much the game times and reports
// (Game.DoProfilingLevel; 0 is off), and the named levels that reports are nested by.
public enum ProfilingLevel
{
    None,
    Normal,
    LocalPlanetAndUnitTypes
}

public static class ProfilingReportNesting
{
    public const ProfilingLevel LocalPlanetAndUnitTypes = ProfilingLevel.LocalPlanetAndUnitTypes;
}
