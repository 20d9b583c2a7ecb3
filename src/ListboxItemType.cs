/// <summary>
/// What a GameListboxItem does when it is clicked.
/// </summary>
public enum ListboxItemType
{
    ChangeGalaxyDisplay,
    ChangeGalaxyFilter,
    ChangeMinimapDisplay,
    ExecuteDelegate,
    GalaxyFindMobileMilitary,
    GalaxyFindShip,
    GalaxyFindShipShipType,
    GalaxyFindShipType,
    GiftShips,
    GotoShip,
    SelectShipType
}
