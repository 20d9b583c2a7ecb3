/// <summary>
/// Music for the title screen, in game, or at game over.
/// </summary>
public enum MusicType
{
    Title,
    InGame,
    GameOver,
}
