/// <summary>
/// Player numbers of the two AI players.
/// </summary>
public enum PlayerIndex
{
    Player8 = 8,
    Player9 = 9
}
