public enum AchievementLevel
{
    Silver,
    Gold
}
