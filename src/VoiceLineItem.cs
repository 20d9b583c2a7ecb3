/// <summary>
/// Pairs a voice clip's sound name with its localized text.
/// </summary>
public class VoiceLineItem
{
    public VoiceLineItem(string SoundName, string LocaText)
    {
        this.LocaText = LocaText;
        this.SoundName = SoundName;
    }

    public string LocaText = "";
    public string SoundName = "";
}
