/// <summary>
/// Two sizes for a small game button: Normal and Half.
/// </summary>
public enum GameSmallButtonSize
{
    Normal,
    Half
}
