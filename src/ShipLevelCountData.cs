/// <summary>
/// A working tally for the planet summary; Planet keeps a pool of them.
/// </summary>
public class ShipLevelCountData
{
}
