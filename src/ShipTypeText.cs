/// <summary>
/// A ship type with its display name, for lists sorted by name.
/// </summary>
public class ShipTypeText
{
    public readonly ShipType Type;
    public readonly string Text;

    public ShipTypeText( ShipType Type, string Text )
    {
        this.Type = Type;
        this.Text = Text;
    }
}
