using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>The click on the unit of that type on planet 0, where the view is; a run starts with
    /// the mouse in the corner, which scrolls the view, so the click comes first.</summary>
    private static string ClickOn( ForegroundObjectType Type )
    {
        ForegroundObject unit = Game.Instance.planets[0].FgPlayerUnits.First( u => u.UnitData.Immutable.Type == Type );
        ZenmevelPoint point = Game.Instance.PointToCursor( unit.LocationCenter );
        return "clickat " + point.X + " " + point.Y + "\nwait 60\n";
    }

    /// <summary>
    /// A tutorial whose lobby is left ends there. The first basic tutorial, picked in the tutorials
    /// window, starts a game from the lobby on planet 0, with its neighbours 1 and 2 and the AI on
    /// its homes only; step 0 leaves the home command station and one scout, step 1 welcomes and
    /// waits for Enter, step 2 for the home command station to be selected and Enter, step 3 for the
    /// scout. In the second basic tutorial, the command station's Economy queues labs and engineers
    /// and places a harvester on a metal spot, which ends its economy steps (3 to 6).
    /// </summary>
    [Fact]
    public void ATutorialFromTheTutorialsWindowStartsAGameAndItsStepsAdvance()
    {
        GameRun.Run( "wait 300\nclick MainMen_btnTutorial\nwait 5\nclick Tutorial_Basic2\nwait 30\nclickat 1002 573\nwait 10\nkey Escape\nwait 30\nquit\n" );
        Assert.Null( Game.Instance.CurrentTutorial );

        // Enter, the tutorial's key by default.
        InputBindings.InputKeyBinding advance = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.AdvanceTutorial];
        KeyCode oldAdvance = advance.Key;
        advance.Key = KeyBindData.GetDataForBind( KeyBind.AdvanceTutorial ).DefaultKey;
        try
        {
            string screen = GameRun.Run( "wait 5\nclick MainMen_btnTutorial\nwait 5\nclick Tutorial_Basic1\nwait 30\n" +
                "click StartGame\nwait 120\nscreen\nkey Return\nwait 60\nscreen\nquit\n" );
            string[] screens = screen.Split( "screen (" );
            Assert.Contains( "Bas_1Wel_1", screens[1] );
            Assert.Contains( "All_Cmplt", screens[1] );
            Assert.Contains( "Bas_Home_1", screens[2] );
            Assert.Contains( "All_Incmplt", screens[2] );
            Assert.DoesNotContain( "Bas_1Wel_1", screens[2] );

            Game game = Game.Instance;
            Planet home = game.planets[0];
            Assert.Equal( 0, home.PlayerHomePlanet );
            Assert.Equal( new[] { ForegroundObjectType.ArmoredScout, ForegroundObjectType.OrbitalCommandStationHome }.OrderBy( t => t ),
                home.FgPlayerUnits.Select( u => u.UnitData.Immutable.Type ).OrderBy( t => t ) );
            Assert.Contains( game.planets[1], home.LinkedPlanets );
            Assert.Contains( game.planets[2], home.LinkedPlanets );
            foreach ( Planet planet in game.planets.Where( p => p.ControllingPlayer >= 8 ) )
                Assert.Equal( planet.ControllingPlayer, planet.PlayerHomePlanet );
            Assert.True( game.planets.Count( p => p.ControllingPlayer >= 8 ) >= 1 );

            screen = GameRun.Run( ClickOn( ForegroundObjectType.OrbitalCommandStationHome ) + "screen\nkey Return\nwait 60\nscreen\nquit\n" );
            screens = screen.Split( "screen (" );
            Assert.Contains( "Bas_Home_1", screens[1] );
            Assert.Contains( "Bas_SelScout_1", screens[2] );
            Assert.Contains( "All_Incmplt", screens[2] );

            screen = GameRun.Run( ClickOn( ForegroundObjectType.ArmoredScout ) + "key Return\nwait 60\nscreen\nquit\n" );
            Assert.Contains( "Bas_ZoomOut_1", screen );
            Assert.Equal( 4, game.CurrentTutorial.InternalStepNumber );
            Assert.False( game.IsGameOver );

            // Basic 2: two labs to the home one, four engineers to the one it adds (Economy's twelfth
            // and second items), then Enter past the poor metal.
            game.ShutdownGame( false, true );
            GameRun.Run( "wait 5\nclick MainMen_btnTutorial\nwait 5\nclick Tutorial_Basic2\nwait 30\nclick StartGame\nwait 120\nkey Return\nwait 60\nkey Return\nwait 60\nquit\n" );
            screen = GameRun.Run( ClickOn( ForegroundObjectType.OrbitalCommandStationHome ) + "clickat 40 946\nwait 10\n" +
                string.Concat( Enumerable.Repeat( "clickat 480 896\nwait 5\n", 2 ) ) + "wait 300\nscreen\nkey Return\nwait 60\n" +
                string.Concat( Enumerable.Repeat( "clickat 80 896\nwait 5\n", 4 ) ) + "wait 300\nscreen\nkey Return\nwait 60\nkey Return\nwait 60\nscreen\nquit\n" );
            screens = screen.Split( "screen (" );
            Assert.Contains( "Bas_BuildLab_1", screens[1] );
            Assert.Contains( "Bas_BuildEng_1", screens[2] );
            Assert.Contains( "Bas_BuildMetl_1", screens[3] );
            Assert.Equal( 6, game.CurrentTutorial.InternalStepNumber );

            // The metal spot nearest the planet's centre, brought to the middle of the view through
            // the minimap (80,000 to 540 pixels from the middle), takes the harvester (Economy's first).
            OtherObject spot = game.planets[0].FgEnergyCapsules.OrderBy( c => Math.Abs( c.LocationCenter.X ) + Math.Abs( c.LocationCenter.Y ) ).First();
            GameRun.Run( "clickat 120 1029\nwait 5\nclick ContextMenu_Minimap\nwait 5\nclickat " + ( 960 + spot.LocationCenter.X * 540 / 80000 ) + " " +
                ( 540 + spot.LocationCenter.Y * 540 / 80000 ) + "\nwait 5\nclickat 120 1029\nwait 5\nclickat 40 896\nwait 5\nquit\n" );
            // The click that starts a placement places nothing for 300 ms (real time).
            System.Threading.Thread.Sleep( 400 );
            ZenmevelPoint at = game.PointToCursor( spot.LocationCenter );
            Assert.Contains( "Bas_MoveLabs_1", GameRun.Run( "move " + at.X + " " + at.Y + "\nwait 10\nclickat " + at.X + " " + at.Y + "\nwait 120\nkey Return\nwait 120\nscreen\nquit\n" ) );
            Assert.Equal( 9, game.CurrentTutorial.InternalStepNumber );
            Assert.True( game.players[0].MetalInPerEvent > 0 );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
            advance.Key = oldAdvance;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }
}
