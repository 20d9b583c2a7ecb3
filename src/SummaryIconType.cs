/// <summary>
/// Summary icon groups: fixed or mobile, military or non-military.
/// </summary>
public enum SummaryIconType
{
    FixedMilitary,
    FixedNonMilitary,
    MobileMilitary,
    MobileNonMilitary
}
