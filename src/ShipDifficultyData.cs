using System.Collections.Generic;

/// <summary>
/// Lobby entry for one available-ships setting, named from the language table under
/// "ShipDifficulty_Name_" and "ShipDifficulty_Desc_" followed by the enum name. A trial game is
/// offered only the simple ship list. The table fills itself on first use.
/// </summary>
public class ShipDifficultyData
{
    public readonly ShipDifficulty Type;
    public readonly string Text;
    public readonly string Description;

    public static readonly Dictionary<ShipDifficulty, ShipDifficultyData> Dictionary = new Dictionary<ShipDifficulty, ShipDifficultyData>();
    public static readonly List<ShipDifficultyData> List = new List<ShipDifficultyData>();
    public static readonly List<ShipDifficultyData> TrialList = new List<ShipDifficultyData>();

    private ShipDifficultyData(ShipDifficulty Type)
    {
        this.Type = Type;
        this.Text = Language.Current.GetValue("ShipDifficulty_Name_" + Type);
        this.Description = Language.Current.GetValue("ShipDifficulty_Desc_" + Type);
    }

    static ShipDifficultyData()
    {
        foreach (ShipDifficulty type in new ShipDifficulty[] { ShipDifficulty.Simple, ShipDifficulty.Normal, ShipDifficulty.Complex })
        {
            ShipDifficultyData data = new ShipDifficultyData(type);
            Dictionary[type] = data;
            List.Add(data);
        }
        TrialList.Add(Dictionary[ShipDifficulty.Simple]);
    }
}
