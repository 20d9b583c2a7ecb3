/// <summary>
/// Contexts an input can be bound to: any time, in game, galaxy or planet view, with a selection or
/// a hero, and each context menu.
/// </summary>
public enum InputContext
{
    AnyTime,
    InGame,
    GalaxyView,
    PlanetView,
    WithSelection,
    WithHeroSelected,
    ChampionExplodesAtPlanetLevel,
    ContextMenu_TopLevel,
    ContextMenu_Selection_TopLevel,
    ContextMenu_ArcPlace,
    ContextMenu_GiveResources,
    ContextMenu_MapButton,
    ContextMenu_SpecialMove,
    ContextMenu_SpecialUnload,
    ContextMenu_SwitchGalaxyLayout
}
