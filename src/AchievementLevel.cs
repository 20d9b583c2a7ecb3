/// <summary>
/// Three achievement tiers in rising order: Bronze 0, Silver 1, Gold 2.
/// </summary>
public enum AchievementLevel
{
    Bronze,
    Silver,
    Gold
}
