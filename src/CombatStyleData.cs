using System.Collections.Generic;

/// <summary>
/// Lobby entry for one combat style, named from the language table under "CombatStyle_Name_" and
/// "CombatStyle_Desc_" followed by the enum name. The table fills itself on first use.
/// </summary>
public class CombatStyleData
{
    public readonly CombatStyle Type;
    public readonly string Text;
    public readonly string Description;

    public static readonly Dictionary<CombatStyle, CombatStyleData> Dictionary = new Dictionary<CombatStyle, CombatStyleData>();
    public static readonly List<CombatStyleData> List = new List<CombatStyleData>();

    private CombatStyleData(CombatStyle Type)
    {
        this.Type = Type;
        this.Text = Language.Current.GetValue("CombatStyle_Name_" + Type);
        this.Description = Language.Current.GetValue("CombatStyle_Desc_" + Type);
    }

    static CombatStyleData()
    {
        foreach (CombatStyle type in System.Enum.GetValues(typeof(CombatStyle)))
        {
            CombatStyleData data = new CombatStyleData(type);
            Dictionary[type] = data;
            List.Add(data);
        }
    }
}
