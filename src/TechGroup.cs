/// <summary>
/// Groups a tech can belong to: Amendment and Tier3.
/// </summary>
public enum TechGroup
{
    Amendment,
    Tier3
}
