using System.Collections.Generic;

/// <summary>
/// Lobby entry for one fog of war type, named from the language table under "FogOfWarType_Name_"
/// and "FogOfWarType_Desc_" followed by the enum name. The table fills itself on first use.
/// </summary>
public class FogOfWarTypeData
{
    public readonly FogOfWarType Type;
    public readonly string Text;
    public readonly string Description;

    public static readonly Dictionary<FogOfWarType, FogOfWarTypeData> Dictionary = new Dictionary<FogOfWarType, FogOfWarTypeData>();
    public static readonly List<FogOfWarTypeData> List = new List<FogOfWarTypeData>();

    private FogOfWarTypeData(FogOfWarType Type)
    {
        this.Type = Type;
        this.Text = Language.Current.GetValue("FogOfWarType_Name_" + Type);
        this.Description = Language.Current.GetValue("FogOfWarType_Desc_" + Type);
    }

    static FogOfWarTypeData()
    {
        foreach (FogOfWarType type in new FogOfWarType[] { FogOfWarType.None, FogOfWarType.PlanetOwnershipAlwaysVisible, FogOfWarType.Full, FogOfWarType.Extra })
        {
            FogOfWarTypeData data = new FogOfWarTypeData(type);
            Dictionary[type] = data;
            List.Add(data);
        }
    }
}
