/// <summary>
/// Width limits of one grid column; the grid spreads its width between them.
/// </summary>
public class ZenmevelGridColumnDefinition
{
    public int MinimumWidth = 20;
    public int MaximumWidth = 200;
}
