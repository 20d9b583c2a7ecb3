/// <summary>
/// A button of the game's HUD (GameButton, GameSmallButton) that can open a popup listbox, and is
/// clicked again when that listbox is closed.
/// </summary>
public interface IGameButton
{
    void DoTypeClicked( bool IsLeftClick, bool IsPlayerClick );
}
