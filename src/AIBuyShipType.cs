/// <summary>
/// Tags how an AI-bought unit came to exist; the mapgen seeding passes ExistedSinceStart for
/// everything it places.
/// </summary>
public enum AIBuyShipType
{
    ExistedSinceStart
}
