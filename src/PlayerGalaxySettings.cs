/*
 * Turns a settings object into a flat string and back, using reflection. SettingFields picks out
 * the public int, bool and enum fields in declaration order. WriteSettingFields and
 * ReadSettingFields walk that list by position, so the string holds no names and the field order
 * is itself the format. DeserializeFromString splits off at most one extra part after the fields,
 * and that part holds the ship designs joined by '#'. GetCopy makes its copy through this round
 * trip, so only what gets serialized is copied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

/// <summary>
/// A player's galaxy-wide behaviour settings and ship designs. The host syncs them as a string:
/// the settings in field order joined by ',', then the designs joined by '#'. The string holds no
/// '|', ':' or ';', which the player state string and the command data use.
/// </summary>
public class PlayerGalaxySettings
{
    public bool AllowAllyRebuildersToRebuildMyRemains;
    public bool AllowTeamControlOfShips;
    public bool AutoBuildEnergyCollector;
    public int AutoBuildEngineerI;
    public int AutoBuildEngineerII;
    public int AutoBuildEngineerIII;
    public int AutoBuildMatterConverter;
    public int AutoBuildRebuilder;
    public bool AutoFRDEngineers;
    public bool AutoFRDMilitary;
    public bool AutoFRDRebuilders;
    public bool AutoTargetCarriers;
    public int EnergyBufferToMaintain;
    public bool EngineersDoNotAutoAssistAllies;
    public bool EngineersDoNotAutoAssistLowPowerShips;
    public bool EngineersDoNotAutoAssistQueues;
    public int EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge;
    public bool EngineersPreferNonMilitary;
    public bool FRDLimitedTo80000;
    public bool HarvesterAutobuildIgnoresCloakedShips;
    public bool IsShipMovementGrouped;
    public bool MRSRepairedShipsStayAtMRS;
    public bool MakeCloakerStarshipsBrave;
    public bool MakeEnclaveStarshipsBrave;
    public bool MakeFormationOffsetsSticky;
    public bool MakeMobileSpaceDocksBrave;
    public bool MakeMultiPlanetFRDPatrol;
    public bool MakeScoutsBrave;
    public bool MobileTractorsRally;
    public bool NoEvadeBehaviorOnFriendlyPlanets;
    public bool NoRallyingToAlliedRallyPost;
    public bool NonMilitaryDoesNotRallyToRallyPost;
    public bool NonSniperFocusFire;
    public bool PauseAllConstructors;
    public bool PreventGalaxyAutoBuildOnAllyPlanets;
    public bool PreventWarheadFRD;
    public bool ReclaimedShipsRallyToRallyPost;
    public bool SniperFocusFire;
    public int UseAutoRetreatBehaviorForShipsWithAtLeastThisRange;
    /// <summary>
    /// SettingFields does not pick this up; SerializeToString appends the designs after the setting
    /// fields.
    /// </summary>
    public List<PlayerShipDesign> ShipDesigns = new List<PlayerShipDesign>();

    public PlayerGalaxySettings GetCopy()
    {
        // The copy gets new ship design objects, rebuilt from their serialized form.
        return DeserializeFromString( SerializeToString() );
    }

    public string SerializeToString()
    {
        StringBuilder builder = new StringBuilder();
        WriteSettingFields( this, builder, ',' );
        for ( int i = 0; i < ShipDesigns.Count; i++ )
        {
            // The first design follows the last setting after a ',' and later ones follow after a
            // '#'; with no designs nothing is appended.
            builder.Append( i == 0 ? ',' : '#' );
            ShipDesigns[i].Design.SerializeToStringBuilder( builder );
        }
        return builder.ToString();
    }

    public static PlayerGalaxySettings DeserializeFromString( string Value )
    {
        PlayerGalaxySettings settings = new PlayerGalaxySettings();
        // The limit keeps everything after the last field in one part. With the 39 fields here the
        // limit is 40, so the 40th part holds all the designs, commas included.
        string[] parts = Value.Split( new char[] { ',' }, SettingFields( typeof( PlayerGalaxySettings ) ).Count + 1 );
        ReadSettingFields( settings, parts );
        // Only a part beyond the field count holds designs; a string without designs leaves the
        // list empty.
        if ( parts.Length > SettingFields( typeof( PlayerGalaxySettings ) ).Count )
        {
            foreach ( string design in parts[parts.Length - 1].Split( '#' ) )
                settings.ShipDesigns.Add( new PlayerShipDesign( ModularShipTemplate.DeserializeFromString( design ) ) );
        }
        return settings;
    }

    /// <summary>
    /// The int, bool and enum fields of a settings class, in the order they are declared; the
    /// per-planet and per-control-group settings are written the same way.
    /// </summary>
    public static List<FieldInfo> SettingFields( Type SettingsType )
    {
        List<FieldInfo> fields = new List<FieldInfo>();
        foreach ( FieldInfo field in SettingsType.GetFields( BindingFlags.Public | BindingFlags.Instance ) )
        {
            if ( field.FieldType == typeof( int ) || field.FieldType == typeof( bool ) || field.FieldType.IsEnum )
                fields.Add( field );
        }
        // Sorting by metadata token gives declaration order, which GetFields does not guarantee;
        // reordering or inserting fields changes the format.
        fields.Sort( ( a, b ) => a.MetadataToken.CompareTo( b.MetadataToken ) );
        return fields;
    }

    public static void WriteSettingFields( object Settings, StringBuilder Builder, char Separator )
    {
        List<FieldInfo> fields = SettingFields( Settings.GetType() );
        for ( int i = 0; i < fields.Count; i++ )
        {
            if ( i > 0 )
                Builder.Append( Separator );
            object value = fields[i].GetValue( Settings );
            // Bools are written in their ToString form and read back with Convert.ToBoolean; enums
            // are written as their integer value.
            Builder.Append( value is bool ? value.ToString() : Convert.ToInt32( value ).ToString() );
        }
    }

    /// <summary>
    /// A string written by an older version with fewer fields leaves the rest at their defaults.
    /// </summary>
    public static void ReadSettingFields( object Settings, string[] Parts )
    {
        List<FieldInfo> fields = SettingFields( Settings.GetType() );
        // Stops at whichever runs out first, so the design part, which sits at the index equal to
        // the field count, is never read as a setting.
        for ( int i = 0; i < fields.Count && i < Parts.Length; i++ )
        {
            Type type = fields[i].FieldType;
            if ( type == typeof( bool ) )
                fields[i].SetValue( Settings, Convert.ToBoolean( Parts[i] ) );
            else if ( type.IsEnum )
                fields[i].SetValue( Settings, Enum.ToObject( type, Convert.ToInt32( Parts[i] ) ) );
            else
                fields[i].SetValue( Settings, Convert.ToInt32( Parts[i] ) );
        }
    }
}
