/// <summary>
/// ContextMenuWindow offers the 10 values from AllUnits upward.
/// </summary>
public enum GalaxyDisplayFilter
{
    AllUnits,
    MyUnits,
    AlliedUnits,
    MyAndAlliedUnits,
    MobileMilitaryUnits,
    AllFirepower,
    MyFirepower,
    AlliedFirepower,
    MyAndAlliedFirepower,
    MobileMilitaryFirepower
}
