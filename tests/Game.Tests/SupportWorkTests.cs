using System.Linq;
using Xunit;

public class SupportWorkTests
{
    private static Planet Home { get { return Game.Instance.planets.First( p => p.PlayerHomePlanet == 0 ); } }

    private static ForegroundObject UnitOf( ForegroundObjectType Type )
    {
        return Home.FgPlayerUnits.First( u => u.UnitData.PlayerNumber == 0 && u.UnitData.Immutable.Type == Type );
    }

    /// <summary>The screen point of a unit; a run starts with the mouse in the corner, which scrolls
    /// the view, so a click there comes first.</summary>
    private static string At( ForegroundObject Unit )
    {
        ZenmevelPoint point = Game.Instance.PointToCursor( Unit.LocationCenter );
        return point.X + " " + point.Y;
    }

    /// <summary>
    /// In a hosted game the home command station places a harvester on each of its planet's metal
    /// spots by itself, and they make metal. A mine layer bought from its Economy menu (tenth) and
    /// left idle rebuilds the energy collector destroyed some seconds later from its remains. A
    /// mobile repair station bought there too (eleventh), sent with the right button beside the
    /// space dock, goes there; with the engineers gone, it repairs the damaged dock to full with no
    /// order given, while a damaged metal harvester far from it keeps its damage.
    /// </summary>
    [Fact]
    public void TheHomeCommandStationPlacesHarvestersOnItsMetalSpotsByItself()
    {
        try
        {
            GameRun.StartAtMainMenu();
            GameRun.Run( GameRun.HostAndStart + "quit\n" );
            Assert.NotEmpty( Home.FgEnergyCapsules );
            GameRun.RunUntil( () => Home.FgMetalHarvesters.Count( h => h.UnitData.PlayerNumber == 0 && !h.IsSelfBuilding ) == Home.FgEnergyCapsules.Count );
            GameRun.RunUntil( () => Game.Instance.players[0].MetalInPerEvent > 0 );

            GameRun.Play( "clickat 960 540\nwait 10\nclickat 40 946\nwait 10\nclickat 400 896\nwait 10\nclickat 440 896\nwait 10\nquit\n" );
            GameRun.RunUntil( () => Home.FgPlayerUnits.Any( u => u.UnitData.Immutable.Type == ForegroundObjectType.MineLayer && !u.IsSelfBuilding ) );
            GameRun.Play( "", 600 );
            ForegroundObject collector = UnitOf( ForegroundObjectType.EnergyCollector );
            collector.Die( DeathCause.Cheat, null );
            GameRun.RunUntil( () => Home.FgPlayerUnits.Any( u => u.UnitData.Immutable.Type == ForegroundObjectType.EnergyCollector && u != collector ) );

            GameRun.RunUntil( () => Home.FgPlayerUnits.Any( u => u.UnitData.Immutable.Type == ForegroundObjectType.MobileRepairStation && !u.IsSelfBuilding ) );
            ForegroundObject station = UnitOf( ForegroundObjectType.MobileRepairStation );
            ForegroundObject dock = UnitOf( ForegroundObjectType.SpaceDock );
            GameRun.Play( "clickat " + At( station ) + "\nwait 5\nclickat 1560 700 right\nwait 5\nquit\n" );
            GameRun.RunUntil( () => At( station ) == "1560 700" );
            foreach ( ForegroundObject engineer in Home.FgPlayerUnits.Where( u => u.UnitData.Immutable.ShipType == ShipType.Engineer ).ToList() )
                engineer.Die( DeathCause.Cheat, null );
            ForegroundObject far = Home.FgMetalHarvesters.First( h => Mat.ApproxDistanceBetweenPointsFast( h.LocationCenter, station.LocationCenter ) > 8000 );
            dock.SetHealth( dock.UnitData.MaxHealth * 9 / 10, false, false, false, null );
            far.SetHealth( far.UnitData.MaxHealth * 9 / 10, false, false, false, null );
            GameRun.RunUntil( () => dock.Health == dock.UnitData.MaxHealth );
            Assert.Equal( far.UnitData.MaxHealth * 9 / 10, far.Health );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }

    /// <summary>
    /// A home engineer drone, selected and sent with the right button onto the damaged space dock,
    /// assists it and brings its health up.
    /// </summary>
    [Fact]
    public void AnEngineerOrderedToAssistADamagedUnitRepairsIt()
    {
        try
        {
            GameRun.StartAtMainMenu();
            GameRun.Run( GameRun.HostAndStart + "quit\n" );
            ForegroundObject engineer = UnitOf( ForegroundObjectType.EngineerDroneII );
            ForegroundObject dock = UnitOf( ForegroundObjectType.SpaceDock );
            dock.SetHealth( dock.UnitData.MaxHealth / 2, false, false, false, null );
            GameRun.Run( "clickat " + At( engineer ) + "\nwait 5\nclickat " + At( dock ) + " right\nwait 5\nquit\n" );
            GameRun.RunUntil( () => engineer.ObjectToAssist == dock && engineer.ObjectToAssistSetByPlayer );
            GameRun.RunUntil( () => dock.Health > dock.UnitData.MaxHealth / 2 );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }
}
