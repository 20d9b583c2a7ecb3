using System.Text;

/// <summary>
/// Behaviour overrides for the units of one control group; each Ternary one either leaves the
/// galaxy setting alone or forces it on or off. Written like the galaxy settings, joined by ','.
/// </summary>
public class PlayerControlGroupSettings
{
    public TernarySetting AutoFRDEngineer;
    public TernarySetting AutoFRDMilitary;
    public TernarySetting AutoFRDRebuilder;
    public TernarySetting AutoKite;
    public TernarySetting IsShipMovementGrouped;
    public TernarySetting MakeFormationOffsetsSticky;
    public bool BatchAutoExplore;
    public bool BatchAutoScoutPicket;
    public int SuspendBuildingIfMPlusCLessThan;

    public void SerializeToStringBuilder( StringBuilder Builder )
    {
        PlayerGalaxySettings.WriteSettingFields( this, Builder, ',' );
    }

    public static PlayerControlGroupSettings DeserializeFromString( string Value )
    {
        PlayerControlGroupSettings settings = new PlayerControlGroupSettings();
        PlayerGalaxySettings.ReadSettingFields( settings, Value.Split( ',' ) );
        return settings;
    }
}
