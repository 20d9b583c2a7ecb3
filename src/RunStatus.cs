public enum RunStatus
{
    NotInited,
    NotYetStarted,
    NotRunning,
    LobbyOnly,
    Setup,
    GameStart,
    Running,
    Paused
}
