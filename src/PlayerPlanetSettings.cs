using System.Collections.Generic;
using System.Text;

/// <summary>
/// A player's settings for one planet: extra auto-built units, and limits on what the planet's
/// units do. Written like the galaxy settings, joined by ','.
/// </summary>
public class PlayerPlanetSettings
{
    public bool AutoBuildEnergyCollector;
    public int AutoBuildEngineerI;
    public int AutoBuildEngineerII;
    public int AutoBuildEngineerIII;
    public int AutoBuildMatterConverter;
    public int AutoBuildRebuilder;
    public bool AvoidThisPlanetDuringAutoPathing;
    public int EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge;
    public bool PlanetSpecificNonMilitaryDoesNotRallyToRallyPost;
    public int SuppressLocalMilitaryBuildQueuesIfMoreThanThisManyAlliedMobileMilitary;
    public int SuppressRedirectIfLessThanThisManyAlliedMobileMilitary;

    /// <summary>
    /// Found once a game second: the planet's military build queues are held back.
    /// </summary>
    private bool isSuppressingLocalMilitaryBuildQueues;

    public void PerformPerGameSecondLogic( Player Player, Planet Planet )
    {
        isSuppressingLocalMilitaryBuildQueues = SuppressLocalMilitaryBuildQueuesIfMoreThanThisManyAlliedMobileMilitary > 0
            && Planet.TeamUnits[0].AlliedMobileMilitary.Count >= SuppressLocalMilitaryBuildQueuesIfMoreThanThisManyAlliedMobileMilitary;
    }

    /// <summary>
    /// Tells the local player which of these settings are holding the planet back.
    /// </summary>
    public void RenderToAlertsWindowList( List<IncomingWaveInfo> AlertList, Planet Planet )
    {
        if ( AvoidThisPlanetDuringAutoPathing )
            AlertList.Add( new IncomingWaveInfo( Language.Current.GetValue( "PlanetAvoidedDuringAutoPathing" ) + " " + Planet.Name, AlertsWindow.GENERAL_LOW_PRIORITY_MESSAGE, Planet ) );
        if ( isSuppressingLocalMilitaryBuildQueues )
            AlertList.Add( new IncomingWaveInfo( Language.Current.GetValue( "PlanetMilitaryBuildQueuesSuppressed" ) + " " + Planet.Name, AlertsWindow.GENERAL_LOW_PRIORITY_MESSAGE, Planet ) );
    }

    public void SerializeToStringBuilder( StringBuilder Builder )
    {
        PlayerGalaxySettings.WriteSettingFields( this, Builder, ',' );
    }

    public static PlayerPlanetSettings DeserializeFromString( string Value )
    {
        PlayerPlanetSettings settings = new PlayerPlanetSettings();
        PlayerGalaxySettings.ReadSettingFields( settings, Value.Split( ',' ) );
        return settings;
    }
}
