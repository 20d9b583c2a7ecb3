/// <summary>
/// Which of a planet's two team rollups: 0 for the human team, 1 for the AI team (Planet.TeamUnits).
/// </summary>
public enum planetUnitRollupIndex
{
    ForHuman,
    ForAI
}
