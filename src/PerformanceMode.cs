/// <summary>
/// Performance modes for the game; Normal is the only value defined.
/// </summary>
public enum PerformanceMode
{
    Normal
}
