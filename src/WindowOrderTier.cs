/// <summary>
/// Drawing tiers for queued windows. Tiers are drawn from Bottom down to Tooltip, so a lower value
/// appears on top of a higher one.
/// </summary>
public enum WindowOrderTier
{
    Tooltip,
    CenteredDarkness,
    Dropdown,
    Top,
    Bottom
}
