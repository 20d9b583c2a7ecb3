/// <summary>
/// Names the bars a game button can sit on; Length, last, counts the four before it.
/// </summary>
public enum GameButtonCategory
{
    Global,
    BuyOrTech,
    BuyQueue,
    ShipSpecific,
    Length
}
