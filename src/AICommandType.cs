/// <summary>
/// Identifies which payload layout ParseDataIntoAILoop expects for a command.
/// </summary>
public enum AICommandType
{
    None,
    Planet,
    PlanetUpdate,
    SetInitialMissionsForUnit,
    RemoveUnit,
    WormholeGridUpdate,
    AITurn,
    AddPlot
}
