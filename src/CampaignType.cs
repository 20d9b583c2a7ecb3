/// <summary>
/// Two campaign kinds, with Conquest as zero and Skirmish as one.
/// </summary>
public enum CampaignType
{
    Conquest,
    Skirmish
}
