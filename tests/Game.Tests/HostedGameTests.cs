using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class HostedGameTests
{
    // The first visit to the lobby shows a welcome popup; the click on its OK lands on empty space
    // when it is not there. The first pick waits the dropdowns' pause after it, as after a pick.
    private const string Host = "wait 300\nclick MainMen_btnHost\nwait 30\nclickat 1002 573\n" + AfterPick;
    // The lobby's dropdowns ignore a click within 200 ms (real time) of the last one opening or
    // closing, so the scripts wait that long after each pick.
    private const string AfterPick = "waitms 250\n";
    // The lobby's escape leads back to the main menu, where the next run in this process starts.
    private const string LeaveLobby = "wait 30\nkey Escape\nwait 30\nquit\n";

    /// <summary>The planet count, map style and seed set through the lobby's controls, then the
    /// map generated.</summary>
    private static string SetUpMap( int Planets, int Seed )
    {
        StringBuilder script = new StringBuilder();
        script.Append( "clickat 287 928\nclick " ).Append( Planets ).Append( '\n' ).Append( AfterPick );
        script.Append( "clickat 231 958\nclick MapStyle_Realistic\n" ).Append( AfterPick );
        script.Append( "clickat 219 1013\n" );
        for ( int i = 0; i < 11; i++ )
            script.Append( "key Backspace\n" );
        script.Append( "type " ).Append( Seed ).Append( "\nclick GenerateMap\nwait 10\n" );
        return script.ToString();
    }

    private static string GalaxyText()
    {
        return string.Join( ";", Game.Instance.planets.Select( p => p.Name + "@" + p.GalaxyLocationOriginalCenter + ( p.IsObstacle ? "!" : "" ) + ">" +
            string.Join( ",", p.LinkedPlanets.Select( l => l.PlanetNumber ) ) ) );
    }

    [Fact]
    public void HostingFromTheLobbyStartsAGalaxyWherePlayersHaveHomesAndTimePasses()
    {
        try
        {
            // Aosgen (the x3 at 776,343 marks it) is a starting position of the 40-planet map of
            // seed 12345; clicking it makes it the host's homeworld.
            string screen = GameRun.Run( Host + SetUpMap( 40, 12345 ) + "clickat 1785 432\nclick AIDifficulty_9\n" + AfterPick +
                "clickat 768 333\nwait 10\nscreen\nclick StartGame\nwait 120\nscreen\nwait 600\nscreen\nquit\n" );

            Assert.Contains( "Aosgen (", screen );
            Game game = Game.Instance;
            Assert.Equal( 40, game.planets.Count( p => !p.IsObstacle ) );
            Player human = game.players[0];
            Assert.Equal( PlayerType.Player, human.Type );
            Assert.Equal( "Aosgen", human.CommandStationsHome.Single().CurrentPlanet.Name );
            foreach ( Player ai in new[] { game.players[8], game.players[9] } )
            {
                Assert.Equal( PlayerType.AI, ai.Type );
                Assert.True( ai.CommandStationsHome.Single().UnitData.Immutable.IsAIHomeCommandStation );
                Assert.True( game.planets.Count( p => p.ControllingPlayer == ai.Number ) > 5 );
            }
            Assert.Equal( (FInt)9, game.players[8].AIDifficulty );
            // One human start: an AI home's final strength is its level times the difficulty (capped at 7).
            Planet aiHome = game.players[8].CommandStationsHome.Single().CurrentPlanet;
            Assert.Equal( 7 * aiHome.AIDefensiveLevel, aiHome.AIStrengthLevelFinal );
            // The next lobby opens with it: the settings keep its index among the valid difficulties.
            Assert.Equal( 8, GameSettings.LoadFromDisk().LastAI1Difficulty );
            // The resource window's clock moves on with the game seconds, and the AI homes' barracks
            // stay while the core shield generators shield their command stations.
            string[] clocks = screen.Split( '\n' ).Where( l => l.Contains( "[48,42 " ) ).ToArray();
            Assert.Equal( 2, clocks.Length );
            Assert.NotEqual( clocks[0], clocks[1] );
            Assert.True( game.GameSecond >= 10 );
            Assert.DoesNotContain( "AIBarracksDeployed", screen );
            Assert.Contains( game.players[8].CommandStationsHome.Concat( game.players[9].CommandStationsHome ), s => s.CurrentPlanet.GetCountOfType( ForegroundObjectType.AIBarracks ) > 0 );
        }
        finally
        {
            // What the in-game menu's quit does (the menu has no key yet), so the next run in this
            // process starts at the main menu.
            Game.Instance.ShutdownGame( false, true );
        }
    }

    [Fact]
    public void AHostWhoChoseNoHomeworldStartsOnAStartingPosition()
    {
        try
        {
            GameRun.Run( Host + "click StartGame\nwait 120\nquit\n" );
            Planet home = Game.Instance.players[0].CommandStationsHome.Single().CurrentPlanet;
            Assert.True( home.IsValidStartingPosition );
            Assert.Same( home, Game.Instance.LocalCurrentPlanetNonSim );

            // The select-scout key (unbound by default) takes the scout there.
            InputBindings.InputKeyBinding selectScout = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.SelectScout];
            selectScout.Key = KeyCode.K;
            GameRun.Run( "move 960 540\nkey K\nwait 5\nquit\n" );
            selectScout.Key = KeyCode.None;
            Assert.Equal( ForegroundObjectType.ArmoredScout, Game.Instance.selectedObjs.Single().UnitData.Immutable.Type );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }

    [Fact]
    public void TheLobbyBuildsTheSameGalaxyFromTheSameSeedWithAsManyPlanetsAsChosen()
    {
        try
        {
            GameRun.Run( Host + SetUpMap( 60, 777 ) + "quit\n" );
            Assert.Equal( 60, Game.Instance.planets.Count( p => !p.IsObstacle ) );
            string first = GalaxyText();

            GameRun.Run( LeaveLobby.Replace( "quit\n", "" ) + Host + SetUpMap( 30, 4242 ) + SetUpMap( 60, 777 ) + "quit\n" );
            Assert.Equal( first, GalaxyText() );
        }
        finally
        {
            GameRun.Run( LeaveLobby );
        }
    }
}
