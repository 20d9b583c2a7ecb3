/// <summary>
/// Separator characters of the game's string formats.
/// </summary>
public static class Constants
{
    public const char CommaChar = ',';
    public const char PipeChar = '|';
    public const char NewlineChar = '\n';
}
