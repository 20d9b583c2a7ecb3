using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    /// <summary>Each planet and unit as the game's own writers put them.</summary>
    private static List<string> Galaxy()
    {
        Game game = Game.Instance;
        List<string> state = new List<string>();
        StringBuilder builder = new StringBuilder();
        foreach ( Planet planet in game.planets )
        {
            builder.Length = 0;
            planet.CreateStateString( builder );
            state.Add( builder.ToString() );
        }
        List<int> numbers = new List<int>( game.globalFgObjectsInternal.Keys );
        numbers.Sort();
        foreach ( int number in numbers )
        {
            builder.Length = 0;
            ForegroundObject unit = game.globalFgObjectsInternal[number];
            unit.CreateStateString( builder, false );
            string[] fields = builder.ToString().TrimEnd( '\n' ).Split( '|' );
            if ( unit.UnitData.Player.Type == PlayerType.AI )
            {
                // The unit reader settles AI units afresh (field 23) and brings an AI unit's
                // type up to date where the game says so (e.g. force fields on its home planet).
                string[] core = fields[0].Split( ':' );
                core[4] = "";
                fields[0] = string.Join( ":", core );
                fields = System.Array.FindAll( fields, f => f != "23" );
            }
            state.Add( string.Join( "|", fields ) );
        }
        return state;
    }

    /// <summary>
    /// A running game is saved from the in-game save menu, which refuses an empty name and one
    /// that is not a file name; back at the main menu the load menu lists the save and loads it:
    /// the planets (with their wormholes and deposits), the units and the clock are those saved,
    /// and the clock goes on. The load menu then deletes the save. Quitting, even while the AI
    /// thread takes in the loaded game, leaves it no error.
    /// </summary>
    [Fact]
    public void ASavedGameLoadsBackAsItWasAndIsDeleted()
    {
        GameRun.StartAtMainMenu();
        string folder = Configuration.CurrentDirectory + "Save/", save = folder + "RoundTrip.sav", errors = Configuration.CurrentDirectory + "AIErrors.txt";
        if ( File.Exists( save ) )
            File.Delete( save );
        if ( File.Exists( errors ) )
            File.Delete( errors );
        InputBindings.InputKeyBinding menuKey = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.ShowInGameMenu];
        KeyCode oldKey = menuKey.Key;
        menuKey.Key = KeyCode.F10;
        try
        {
            GameRun.Run( GameRun.HostAndStart + "quit\n" );
            // A hack's aftermath left on the home planet (1.5 seconds).
            int home = Game.Instance.planets.FindIndex( p => p.OrbitalCommandStation != null && p.OrbitalCommandStation.UnitData.Player.Type == PlayerType.Player );
            Game.Instance.planets[home].HackingResponseSecondsToDoAfterProvocationEnds = 6 / (FInt)4;
            string screen = GameRun.Run( "key F10\nwait 3\nclick SaveGame\nwait 3\nclick Save\nwait 3\nscreen\nclickat 910 737\nwait 2\ntype a/b\nclick Save\nwait 3\nscreen\n" +
                "key Backspace\nkey Backspace\nkey Backspace\ntype RoundTrip\nclick Save\nquit\n" );
            // Both refused names leave the window open and write nothing.
            Assert.Equal( 3, screen.Split( "WindowHeader_SaveGame" ).Length );
            Assert.False( File.Exists( folder + ".sav" ) || Directory.Exists( folder + "a" ) );
            Assert.True( File.Exists( save ) );
            List<string> saved = Galaxy();
            int savedSecond = Game.Instance.GameSecond, savedTurn = Game.Instance.Turn;

            screen = GameRun.Run( "wait 5\nkey F10\nwait 3\nclick QuitGame\nwait 3\nclick OK\nwait 30\nclick MainMen_btnLoad\nwait 5\nscreen\n" +
                "click RoundTrip\nwait 3\nclick Load\nwait 5\nquit\n" );
            Assert.Contains( "RoundTrip   (", screen );
            // Frame by frame to the load's last step (17), before the game has gone on: the frame
            // that takes that step also runs the next cycle, the rest of a turn saved midway.
            for ( int i = 0; i < 100 && Game.Instance.CurrentMultiStageProcessStep < 17; i++ )
                GameRun.Run( "", 1 );
            Assert.Equal( saved, Galaxy() );
            Assert.Equal( 6 / (FInt)4, Game.Instance.planets[home].HackingResponseSecondsToDoAfterProvocationEnds );
            Assert.Equal( savedSecond, Game.Instance.GameSecond );
            Assert.Equal( savedTurn, Game.Instance.Turn );
            // The quit is asked, and the game goes on until the AI thread takes it in: the quit
            // comes while the thread works.
            GameRun.Run( "wait 5\nkey F10\nwait 3\nclick QuitGame\nwait 3\nquit\n" );
            for ( int i = 0; i < 2000 && AILoop.Instance.globalUnitsList.Count == 0; i++ )
                GameRun.Run( "", 1 );
            Assert.True( Game.Instance.Turn > savedTurn );

            // The engine's clock starts again with each run: the wait keeps the click on the save
            // from counting as the second of a double click, which would load it.
            screen = GameRun.Run( "wait 1\nclick OK\nwait 30\nclick MainMen_btnLoad\nwait 60\n" +
                "click RoundTrip\nwait 3\nclick Delete\nwait 3\nclick OK\nwait 3\nscreen\nclick Cancel\nwait 3\n", 300 );
            Assert.False( File.Exists( save ) );
            Assert.DoesNotContain( "RoundTrip   (", screen );
            Assert.False( File.Exists( errors ) );
        }
        finally
        {
            menuKey.Key = oldKey;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }
}
