using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    /// <summary>Hosts a game on a set map, picks the home planet and starts it.</summary>
    private const string HostAndStart =
        "wait 5\nclick MainMen_btnHost\nwait 30\nclickat 287 928\nclick 40\nwait 5\nclickat 219 1013\n" +
        "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\n" +
        "type 12345\nwait 5\nclick GenerateMap\nwait 30\nclickat 768 333\nwait 10\nclick StartGame\nwait 200\n";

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
            game.globalFgObjectsInternal[number].CreateStateString( builder, false );
            state.Add( builder.ToString() );
        }
        return state;
    }

    /// <summary>
    /// A running game is saved from the in-game save menu, which refuses an empty name and one
    /// that is not a file name; back at the main menu the load menu lists the save and loads it:
    /// the planets (with their wormholes and deposits), the units and the clock are those saved,
    /// and the clock goes on. The load menu then deletes the save.
    /// </summary>
    [Fact]
    public void ASavedGameLoadsBackAsItWasAndIsDeleted()
    {
        GameRun.Run( "wait 300\n", 300 );
        string save = Configuration.CurrentDirectory + "Save/RoundTrip.sav";
        File.Delete( save );
        InputBindings.InputKeyBinding menuKey = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.ShowInGameMenu];
        KeyCode oldKey = menuKey.Key;
        menuKey.Key = KeyCode.F10;
        try
        {
            string screen = GameRun.Run( HostAndStart +
                "key F10\nwait 3\nclick SaveGame\nwait 3\nclick Save\nwait 3\nscreen\nclickat 910 737\nwait 2\ntype a/b\nclick Save\nwait 3\nscreen\n" +
                "key Backspace\nkey Backspace\nkey Backspace\ntype RoundTrip\nclick Save\nquit\n" );
            // Both refused names leave the window open and write nothing.
            Assert.Equal( 3, screen.Split( "WindowHeader_SaveGame" ).Length );
            Assert.Equal( new[] { save }, Directory.GetFileSystemEntries( Configuration.CurrentDirectory + "Save/" ) );
            List<string> saved = Galaxy();
            int savedSecond = Game.Instance.GameSecond, savedTurn = Game.Instance.Turn;

            screen = GameRun.Run( "wait 5\nkey F10\nwait 3\nclick QuitGame\nwait 3\nclick OK\nwait 30\nclick MainMen_btnLoad\nwait 5\nscreen\n" +
                "click RoundTrip\nwait 3\nclick Load\nwait 25\nquit\n" );
            Assert.Contains( "RoundTrip   (", screen );
            Assert.Equal( saved, Galaxy() );
            Assert.InRange( Game.Instance.GameSecond, savedSecond, savedSecond + 1 );
            Assert.True( Game.Instance.Turn > savedTurn );

            // The engine's clock starts again with each run: the wait keeps the click on the save
            // from counting as the second of a double click, which would load it.
            screen = GameRun.Run( "wait 5\nkey F10\nwait 3\nclick QuitGame\nwait 3\nclick OK\nwait 30\nclick MainMen_btnLoad\nwait 60\n" +
                "click RoundTrip\nwait 3\nclick Delete\nwait 3\nclick OK\nwait 3\nscreen\nclick Cancel\nwait 3\n", 300 );
            Assert.False( File.Exists( save ) );
            Assert.DoesNotContain( "RoundTrip   (", screen );
        }
        finally
        {
            menuKey.Key = oldKey;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }
}
