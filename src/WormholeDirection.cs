/// <summary>
/// Holds the single value NotSpecified, so no direction can be named.
/// </summary>
public enum WormholeDirection
{
    NotSpecified
}
