/// <summary>
/// A button of the game's HUD (GameButton, GameSmallButton) that can open a popup listbox.
/// </summary>
public interface IGameButton
{
}
