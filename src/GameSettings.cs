/*
 * Saves and loads the settings by reflection. SaveToDisk writes each public field through ToText,
 * skipping the profile and binding fields, then adds Profile lines, the CurrentProfile index and
 * the bindings. LoadFromDisk sends the three special names to their own readers and every other
 * name to ReadField, which finds the field by name and converts the value with FromText. A new
 * public field is saved and loaded with no further code, as long as FromText can convert its type;
 * names in the file that match no field are ignored.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's settings, kept in Settings/Settings.txt in the data folder, one "Name=Value" a
/// line: every public field below, then the profiles and the key bindings. A missing file gives
/// the defaults and is written back.
/// </summary>
public class GameSettings
{
    #region display and controls
    public bool IsFullscreen = false;
    public bool UseVSync = true;
    public int MaxLoadingThreads = 4;
    public bool OnlyDoDirectDraws = false;
    public bool DestroyMaterialsBetweenFrames = false;
    public bool SuppressMidgameMemoryTrimming = false;
    public bool ReduceVisualStimulation = false;
    public bool DisableNewTitleScreen = false;
    public bool DisableStarfields = false;
    public bool DisableNebulae = false;
    public int NebulaAlpha = 100;
    public bool DisablePlanetDisplay = false;
    public bool DisableJunkRockDisplay = false;
    public bool DisableGravWellDisplay = false;
    public bool DisableForceFieldRotation = false;
    public bool DisableBoostLines = false;
    public bool HideShots = false;
    public bool HideExplosions = false;
    public bool HideShipBarsInFarZoom = false;
    public bool ShowShipRechargeBars = true;
    public bool OmitMarkINumerals = false;
    public bool AlwaysShowPlanetNames = false;
    public bool AlwaysDisplayWormholeNamesTopmost = false;
    public bool ShowMinimapBoxOnTopOfShipBlips = false;
    public bool ShowStrengthInsteadOfShipCountsInResourceBar = false;
    public bool ShowBuildMenuForModularShipsInsteadOfShipDesignButton = false;
    public bool ShowScoreByDefault = false;
    public bool ShowFPSInChatLog = false;
    public int MinimapSize = 2;
    public int IconGroupingDistance = 0;
    public int IconGroupingLeaveGroupThreshold = 0;
    public FInt ShowIconsAtLevel = FInt.FromParts( 0, 500 );
    public FInt KeyboardDirectZoomSpeed = FInt.FromParts( 0, 100 );
    public FInt WheelZoomSpeed = FInt.FromParts( 2, 0 );
    public FInt ScenicZoomSpeed = FInt.FromParts( 1, 0 );
    public bool ReverseZoomSpeed = false;
    public bool ZoomInHotkeysCenterOnCursor = false;
    public bool RestoreZoomWhenActivatingControlGroup = false;
    public FInt BasePanSpeed = FInt.FromParts( 1500, 0 );
    public bool ReversePanSpeed = false;
    public bool AllowEdgePanning = true;
    public bool DisableHoldShiftToMultiPlace = false;
    public bool DisablePauseOnLostFocus = false;
    public bool DisableDangerousEventAutoPause = false;
    public bool UseTBSFriendlyPause = false;
    public GalaxyDisplayMode LastGalaxyDisplay;
    public GalaxyDisplayFilter LastGalaxyFilter;
    public bool LastShowSaveLoadByDate = false;
    #endregion

    #region sound
    public bool DisableSound = false;
    public bool DisableMusic = false;
    public bool KeepPlayingMusicWhilePaused = false;
    // Each volume runs from 0 to 1 and is scaled by MasterVolume.
    public float MasterVolume = 1f;
    public float MusicVolume = 1f;
    public float AlertsVolume = 1f;
    public float ExplosionVolume = 1f;
    public float InterfaceVolume = 1f;
    public float ShipSoundsVolume = 1f;
    public float VoiceVolume = 1f;
    public float WeaponVolume = 1f;
    #endregion

    #region game, network, logging
    public int AutosaveInterval = 10; //minutes; 0 turns autosaving off
    public bool KeepAutosaves = false;
    public int NetworkPort = 41234;
    public bool EnableAdvancedLogging = false;
    public bool EnableReinforcementLogging = false;
    public bool EnableEdgeScrollingDebugging = false;
    // Checked at start by Game; nothing here makes or accepts a key.
    public string LicenseKey = "";
    /// <summary>
    /// Seven slots, like ExpansionsDisabled; loading keeps array lengths, so the file cannot add
    /// slots.
    /// </summary>
    public string[] ExpansionLicenseKeys = new string[] { "", "", "", "", "", "", "" };
    public bool[] ExpansionsDisabled = new bool[7];
    #endregion

    #region last lobby values
    public int LastNumberOfPlanets = 80;
    public MapStyle LastMapStyle = MapStyle.Realistic;
    public CampaignType LastCampaignType = CampaignType.Conquest;
    /// <summary>
    /// A new random seed every time the object is built, replaced when the file has a LastMapSeed
    /// line.
    /// </summary>
    public int LastMapSeed = Configuration.NonSimRandom.Next( 1, 2000000000 );
    public ShipDifficulty LastShipDifficulty = ShipDifficulty.Simple;
    public bool LastHasCloaking = true;
    public bool LastHasHeavyDefense = true;
    public bool LastHasMines = true;
    public bool LastHasParasites = true;
    public bool LastHasStarships = true;
    public bool LastHasTeleporting = true;
    public bool LastHasTractorBeams = true;
    public bool LastHasTurrets = true;
    public bool LastHasCoreShieldGenerators = true;
    public bool LastHasSwallowers = true;
    public bool LastHasFastDrones = true;
    public bool LastHasDireGuardianLairs = true;
    public CombatStyle LastCombatStyle = CombatStyle.Normal;
    public UnitCapScaleType LastUnitCapScaleType = UnitCapScaleData.Default;
    public PerformanceMode LastPerformanceMode = PerformanceModeData.Default;
    public FogOfWarType LastFowType = FogOfWarType.Full;
    public bool LastEnableCheats = false;
    public bool LastShowsNonScoutedWormholeLinks = true;
    public int LastAutoAIProgressAmount = 1;
    public int LastAutoAIProgressMinutes = 30;
    /// <summary>
    /// Lengths come from the _Max enum members and survive loading unchanged.
    /// </summary>
    public int[] LastAIMinorFactions = new int[(int)AIMinorFaction._Max];
    public bool[] LastAIMods = new bool[(int)AIModifier._Max];
    public int[] LastFirstAIPlayerPlots = new int[(int)AIPlot._Max];
    public int[] LastSecondAIPlayerPlots = new int[(int)AIPlot._Max];
    public List<AIType> LastAI1Type = new List<AIType>();
    public List<AIType> LastAI2Type = new List<AIType>();
    public int LastAI1Difficulty = 6; //index into Configuration.ValidPlayerAIDifficulties
    public int LastAI2Difficulty = 6;
    public int LastAI1Handicap = 0;
    public int LastAI2Handicap = 0;
    public Color LastAI1Color = Player.AvailableColors[5];
    public Color LastAI2Color = Player.AvailableColors[9];
    #endregion

    #region profiles and bindings
    public List<PlayerProfile> PlayerProfiles = new List<PlayerProfile>();
    /// <summary>
    /// Saved as an index into PlayerProfiles rather than by value.
    /// </summary>
    public PlayerProfile CurrentProfile = null;
    public InputBindings Bindings = new InputBindings();
    #endregion

    #region derived values
    /// <summary>
    /// Needs a current profile; with CurrentProfile null, reading this throws.
    /// </summary>
    public string CurrentPlayerName { get { return this.CurrentProfile.PlayerName; } }
    /// <summary>
    /// NebulaAlpha runs 0 to 100: 50 gives 0.5.
    /// </summary>
    public float EffectiveNebulaAlpha { get { return this.NebulaAlpha / 100f; } }
    /// <summary>
    /// MasterVolume 0.5 times MusicVolume 0.8 gives 0.4.
    /// </summary>
    public float EffectiveMusicVolume { get { return this.MasterVolume * this.MusicVolume; } }
    public float EffectiveAlertsVolume { get { return this.MasterVolume * this.AlertsVolume; } }
    public float EffectiveExplosionVolume { get { return this.MasterVolume * this.ExplosionVolume; } }
    public float EffectiveInterfaceVolume { get { return this.MasterVolume * this.InterfaceVolume; } }
    public float EffectiveShipSoundsVolume { get { return this.MasterVolume * this.ShipSoundsVolume; } }
    public float EffectiveVoiceVolume { get { return this.MasterVolume * this.VoiceVolume; } }
    public float EffectiveWeaponVolume { get { return this.MasterVolume * this.WeaponVolume; } }
    #endregion

    #region disk
    private static string FilePath { get { return Configuration.CurrentDirectory + "Settings/Settings.txt"; } }

    public static GameSettings LoadFromDisk() {
        GameSettings settings = new GameSettings();
        // With no file, the defaults are written right away so the next run finds one.
        if ( !File.Exists( FilePath ) ) {
            settings.SaveToDisk();
            return settings;
        }
        int currentProfileIndex = -1;
        foreach ( string line in File.ReadAllLines( FilePath ) ) {
            // Splitting at the first '=' lets values contain '='; a line without '=' or starting
            // with one is skipped.
            int split = line.IndexOf( '=' );
            if ( split <= 0 ) continue;
            string name = line.Substring( 0, split );
            string value = line.Substring( split + 1 );
            // Profiles are added in file order, which is the order the CurrentProfile index refers
            // to.
            if ( name == "Profile" ) settings.PlayerProfiles.Add( PlayerProfile.DeserializeFromString( value ) );
            else if ( name == "CurrentProfile" ) currentProfileIndex = Convert.ToInt32( value );
            else if ( name == "Binding" ) settings.Bindings.ReadBinding( value );
            else {
                // GetField finds only public fields and matches case; derived properties and
                // unknown names come back null and are skipped.
                FieldInfo field = typeof( GameSettings ).GetField( name );
                if ( field != null ) ReadField( settings, field, value );
            }
        }
        // An index of -1 or one outside the list leaves CurrentProfile null.
        if ( currentProfileIndex >= 0 && currentProfileIndex < settings.PlayerProfiles.Count )
            settings.CurrentProfile = settings.PlayerProfiles[currentProfileIndex];
        return settings;
    }

    public void SaveToDisk() {
        StringBuilder builder = new StringBuilder();
        foreach ( FieldInfo field in typeof( GameSettings ).GetFields() ) {
            // These three are written by their own code below.
            if ( field.FieldType == typeof( PlayerProfile ) || field.FieldType == typeof( List<PlayerProfile> ) || field.FieldType == typeof( InputBindings ) ) continue;
            object value = field.GetValue( this );
            builder.Append( field.Name ).Append( '=' );
            // Arrays and lists become comma-joined items; an empty one gives "Name=".
            if ( value is IList ) {
                bool first = true;
                foreach ( object item in (IList)value ) {
                    if ( !first ) builder.Append( ',' );
                    first = false;
                    builder.Append( ToText( item ) );
                }
            } else
                builder.Append( ToText( value ) );
            builder.Append( '\n' );
        }
        foreach ( PlayerProfile profile in this.PlayerProfiles ) {
            builder.Append( "Profile=" );
            profile.WriteStateToStringBuilder( builder );
            builder.Append( '\n' );
        }
        // IndexOf gives -1 when there is no current profile, which loading reads back as none.
        builder.Append( "CurrentProfile=" ).Append( this.PlayerProfiles.IndexOf( this.CurrentProfile ) ).Append( '\n' );
        this.Bindings.WriteBindings( builder );
        // Creates the Settings folder first, so the first save does not fail.
        Directory.CreateDirectory( Path.GetDirectoryName( FilePath ) );
        File.WriteAllText( FilePath, builder.ToString() );
    }

    private static void ReadField( GameSettings Settings, FieldInfo Field, string Value ) {
        // Strings are not IList, so they take this plain path.
        if ( !typeof( IList ).IsAssignableFrom( Field.FieldType ) ) {
            Field.SetValue( Settings, FromText( Field.FieldType, Value ) );
            return;
        }
        // Arrays keep their current length, so a file from a version with fewer entries still
        // fits; lists take every entry.
        IList list = (IList)Field.GetValue( Settings );
        // An empty value gives no parts instead of one empty part that would fail to convert.
        string[] parts = Value.Length > 0 ? Value.Split( ',' ) : new string[0];
        if ( Field.FieldType.IsArray ) {
            Type itemType = Field.FieldType.GetElementType();
            // A 7-slot array read from "a,b" changes only its first two slots.
            for ( int i = 0; i < parts.Length && i < list.Count; i++ ) list[i] = FromText( itemType, parts[i] );
        } else {
            Type itemType = Field.FieldType.GetGenericArguments()[0];
            // Cleared first, so the defaults are not mixed with the file's entries.
            list.Clear();
            foreach ( string part in parts ) list.Add( FromText( itemType, part ) );
        }
    }

    private static string ToText( object Value ) {
        // FInt is stored as its raw integer, so it comes back exactly as saved.
        if ( Value is FInt ) return ( (FInt)Value ).RawValue.ToString();
        if ( Value is Color ) return ColorMath.SerializeToInt( (Color)Value ).ToString();
        // Written with Configuration.WriteBool and read back with Configuration.ReadBool in
        // FromText.
        if ( Value is bool ) return Configuration.WriteBool( (bool)Value );
        // Invariant culture writes 0.5 with a dot on every system; enums are written by name.
        return Convert.ToString( Value, CultureInfo.InvariantCulture );
    }

    private static object FromText( Type Type, string Text ) {
        if ( Type == typeof( FInt ) ) return FInt.Create( Convert.ToInt64( Text ), false );
        if ( Type == typeof( Color ) ) return ColorMath.DeserializeFromInt( Convert.ToInt32( Text ) );
        if ( Type == typeof( bool ) ) return Configuration.ReadBool( Text );
        // Reads the name ToText wrote; an unknown name throws, and the exception passes out of
        // LoadFromDisk.
        if ( Type.IsEnum ) return Enum.Parse( Type, Text );
        // Covers int, float, string and the like; a number that will not parse throws.
        return Convert.ChangeType( Text, Type, CultureInfo.InvariantCulture );
    }
    #endregion
}
