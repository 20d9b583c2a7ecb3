/// <summary>
/// Kinds of multi-stage process: none, game start-up, loading a savegame, and starting a game from
/// the lobby.
/// </summary>
public enum MultiStageProcessType
{
    None,
    GameInit,
    LoadSavegame,
    StartGameFromLobby
}
