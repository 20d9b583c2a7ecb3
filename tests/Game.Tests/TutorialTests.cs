using System.Linq;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// A tutorial whose lobby is left ends there. The first basic tutorial, picked in the tutorials
    /// window, starts a game from the lobby on planet 0, with its neighbours 1 and 2 and the AI on
    /// its homes only; step 0 leaves the home
    /// command station and one scout, step 1 welcomes and waits for Enter (its completion line,
    /// clicked), step 2 asks for the home command station.
    /// </summary>
    [Fact]
    public void ATutorialFromTheTutorialsWindowStartsAGameAndItsStepsAdvance()
    {
        try
        {
            // A tutorial whose lobby is left is over: the next game is no tutorial.
            GameRun.Run( "wait 300\nclick MainMen_btnTutorial\nwait 5\nclick Tutorial_Basic2\nwait 30\nclickat 1002 573\nwait 10\nkey Escape\nwait 30\nquit\n" );
            Assert.Null( Game.Instance.CurrentTutorial );

            string screen = GameRun.Run( "wait 5\nclick MainMen_btnTutorial\nwait 5\nclick Tutorial_Basic1\nwait 30\n" +
                "click StartGame\nwait 120\nscreen\nclick All_Cmplt\nwait 60\nscreen\nquit\n" );

            string[] screens = screen.Split( "screen (" );
            Assert.Contains( "Bas_1Wel_1", screens[1] );
            Assert.Contains( "All_Cmplt", screens[1] );
            Assert.Contains( "Bas_Home_1", screens[2] );
            Assert.Contains( "All_Incmplt", screens[2] );
            Assert.DoesNotContain( "Bas_1Wel_1", screens[2] );

            Game game = Game.Instance;
            Assert.Equal( 2, game.CurrentTutorial.InternalStepNumber );
            Planet home = game.planets[0];
            Assert.Equal( 0, home.PlayerHomePlanet );
            Assert.Equal( new[] { ForegroundObjectType.ArmoredScout, ForegroundObjectType.OrbitalCommandStationHome }.OrderBy( t => t ),
                home.FgPlayerUnits.Select( u => u.UnitData.Immutable.Type ).OrderBy( t => t ) );
            Assert.Contains( game.planets[1], home.LinkedPlanets );
            Assert.Contains( game.planets[2], home.LinkedPlanets );
            foreach ( Planet planet in game.planets.Where( p => p.ControllingPlayer >= 8 ) )
                Assert.Equal( planet.ControllingPlayer, planet.PlayerHomePlanet );
            Assert.True( game.planets.Count( p => p.ControllingPlayer >= 8 ) >= 1 );
            Assert.False( game.IsGameOver );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }
}
