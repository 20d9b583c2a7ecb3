using System.Collections.Generic;

/// <summary>
/// Lobby entry and rules for one campaign type. Name and description come from the language table
/// under "CampaignType_Name_" and "CampaignType_Desc_" followed by the enum name.
/// </summary>
public class CampaignTypeData
{
    public readonly CampaignType Type;
    public readonly string Text;
    public readonly string Description;
    public readonly Expansion AssociatedExpansion = Expansion.None;

    /// <summary>
    /// Neither campaign type is a defender campaign or a simple multiplanet one, so the defender
    /// values below stay at 0, which callers read as "not used".
    /// </summary>
    public readonly bool IsDefender = false;
    public readonly bool IsSimpleMultiplanet = false;
    public readonly int AIPPerWave = 0;
    public readonly int AIPStartingDivisor = 0;
    public readonly int MaxGameSecond = 0;
    public readonly int WaveTimeMultiplier = 0;

    /// <summary>Game seconds a trial game may run before it ends.</summary>
    public readonly int MaxTrialTime = 60 * 60;

    public static readonly Dictionary<CampaignType, CampaignTypeData> Dictionary = new Dictionary<CampaignType, CampaignTypeData>();
    public static readonly List<CampaignTypeData> List = new List<CampaignTypeData>();
    public static CampaignTypeData DefaultData;

    private CampaignTypeData(CampaignType Type)
    {
        this.Type = Type;
        this.Text = Language.Current.GetValue("CampaignType_Name_" + Type);
        this.Description = Language.Current.GetValue("CampaignType_Desc_" + Type);
    }

    public static void Initialize()
    {
        if (List.Count > 0)
            return;
        foreach (CampaignType type in new CampaignType[] { CampaignType.Conquest, CampaignType.Skirmish })
        {
            CampaignTypeData data = new CampaignTypeData(type);
            Dictionary[type] = data;
            List.Add(data);
        }
        DefaultData = Dictionary[CampaignType.Conquest];
    }

    public override string ToString()
    {
        return this.Text;
    }
}
