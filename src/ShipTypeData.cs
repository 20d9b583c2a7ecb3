/// <summary>
/// Display name of one ship type, read from the language table under "ShipType_Name_" followed by
/// the enum name. Dictionary is indexed by the ship type's value. The table fills itself on first
/// use.
/// </summary>
public class ShipTypeData
{
    public readonly ShipType ShipType;
    public readonly string Name;
    /// <summary>A bonus ship type with this set is never handed out in a new game.</summary>
    public readonly bool DoNotSeedIntoNewGame = false;

    public static readonly ShipTypeData[] Dictionary = new ShipTypeData[(int)ShipType.Length];

    private ShipTypeData(ShipType ShipType)
    {
        this.ShipType = ShipType;
        this.Name = Language.Current.GetValue("ShipType_Name_" + ShipType);
    }

    static ShipTypeData()
    {
        for (int i = 0; i < Dictionary.Length; i++)
            Dictionary[i] = new ShipTypeData((ShipType)i);
    }
}
