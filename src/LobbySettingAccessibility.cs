/// <summary>
/// How a lobby setting is offered: normal, shown but locked, locked and hidden, or shown as not
/// accessible with its toggle off.
/// </summary>
public enum LobbySettingAccessibility
{
    Normal,
    ShowButLock,
    LockAndDoNotShow,
    ShowNotAccessibleToggleOff
}
