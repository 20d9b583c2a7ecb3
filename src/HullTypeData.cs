using System.Collections.Generic;

/// <summary>
/// Display name of one hull type, read from the language table under "HullType_Name_" followed by
/// the enum name. Dictionary is indexed by the hull type's value. The table fills itself on first
/// use.
/// </summary>
public class HullTypeData
{
    public readonly HullType Type;
    public readonly string Name;

    public static readonly List<HullTypeData> List = new List<HullTypeData>();
    public static readonly HullTypeData[] Dictionary;

    private HullTypeData(HullType Type)
    {
        this.Type = Type;
        this.Name = Language.Current.GetValue("HullType_Name_" + Type);
    }

    static HullTypeData()
    {
        HullType[] types = (HullType[])System.Enum.GetValues(typeof(HullType));
        Dictionary = new HullTypeData[types.Length];
        foreach (HullType type in types)
        {
            Dictionary[(int)type] = new HullTypeData(type);
            List.Add(Dictionary[(int)type]);
        }
    }
}
