/// <summary>
/// Game.SetRunStatus only ever sets GameStart, Running and Paused; GameStart is also the state before a game runs,
/// which callers name NotInited, NotYetStarted, NotRunning, LobbyOnly and Setup.
/// </summary>
public enum RunStatus
{
    GameStart,
    Running,
    Paused,
    NotInited = GameStart,
    NotYetStarted = GameStart,
    NotRunning = GameStart,
    LobbyOnly = GameStart,
    Setup = GameStart
}
