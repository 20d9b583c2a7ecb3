/// <summary>
/// Which lobby controls are read back into the game options: none, all, or one named group.
/// </summary>
public enum LobbyReadControlsIntoOptionsType
{
    None,
    All,
    Basics,
    EnabledExpansions,
    OptionalShipCategories,
    MinorFactions,
    AIMods,
    AutoAIProgress,
    AIPlots
}
