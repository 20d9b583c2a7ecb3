using System.Linq;
using UnityEngine;
using Xunit;

public class KeyBindsReadByNumberTests
{
    /// <summary>Hosts a game on the 40-planet map of seed 12345 from Aosgen, whose planet view
    /// shows the command station at 960,540 and the space dock at 1760,540.</summary>
    private const string HostAndStart =
        "wait 300\nclick MainMen_btnHost\nwait 30\nclickat 1002 573\nwaitms 250\nclickat 287 928\nclick 40\nwait 5\nclickat 219 1013\n" +
        "key Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\nkey Backspace\n" +
        "type 12345\nwait 5\nclick GenerateMap\nwait 10\nclickat 768 333\nwait 10\nclick StartGame\nwait 30\nmove 960 540\n";

    private static Player Human { get { return Game.Instance.players[0]; } }

    /// <summary>
    /// With Ctrl held, the harvester's buy button on the command station's Economy category (40,946)
    /// places one on every metal spot of the planet in that click, before the station's own search
    /// for free spots has first run.
    /// </summary>
    [Fact]
    public void ACtrlClickOnTheHarvesterPlacesOneOnEveryMetalSpotOfThePlanet()
    {
        try
        {
            GameRun.Run( HostAndStart + "clickat 960 540\nwait 5\nclickat 40 946\nwait 5\nhold LeftControl\nclickat 40 896\nrelease LeftControl\nwait 60\nquit\n" );
            Planet home = Game.Instance.LocalCurrentPlanetNonSim;
            Assert.Equal( 0, Human.CommandStationsHome.Single().LastCommandStationLogicSecond );
            Assert.True( home.FgEnergyCapsules.Count > 1 );
            Assert.Equal( home.FgEnergyCapsules.Count, home.FgMetalHarvesters.Count );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }

    /// <summary>
    /// Ctrl and a digit make the command station group 1; with the add bind held too, the space dock
    /// joins it, and with the remove bind held, the dock leaves it again.
    /// </summary>
    [Fact]
    public void AUnitIsAddedToAControlGroupAndRemovedAgain()
    {
        try
        {
            GameRun.Run( HostAndStart + "wait 90\nquit\n" );
            // Settings saved before these binds had keys keep them unbound.
            foreach ( KeyBind bind in new[] { KeyBind.SetControlGroup, KeyBind.ControlGroup_1 } )
                Game.Instance.GameSettings.Bindings.Bindings[bind].Key = KeyBindData.GetDataForBind( bind ).DefaultKey;
            Game.Instance.GameSettings.Bindings.Bindings[KeyBind.AddToControlGroup].Key = KeyCode.A;
            Game.Instance.GameSettings.Bindings.Bindings[KeyBind.RemoveFromControlGroup].Key = KeyCode.R;
            ForegroundObject station = Human.CommandStationsHome.Single();

            GameRun.Run( "move 960 540\nclickat 960 540\nwait 5\nkey LeftControl+Alpha1\nwait 5\nclickat 1760 540\nwait 5\nkey LeftControl+A+Alpha1\nwait 30\nquit\n" );
            ForegroundObject dock = Game.Instance.selectedObjs.Single();
            Assert.Equal( ForegroundObjectType.SpaceDock, dock.UnitData.Immutable.Type );
            Assert.Equal( new[] { station, dock }, Human.HumanControlGroups[1].OrderBy( u => u != station ) );

            GameRun.Run( "move 960 540\nkey LeftControl+R+Alpha1\nwait 30\nquit\n" );
            Assert.Equal( new[] { station }, Human.HumanControlGroups[1] );
        }
        finally
        {
            Game.Instance.GameSettings.Bindings.Bindings[KeyBind.AddToControlGroup].Key = KeyCode.None;
            Game.Instance.GameSettings.Bindings.Bindings[KeyBind.RemoveFromControlGroup].Key = KeyCode.None;
            Game.Instance.ShutdownGame( false, true );
        }
    }
}
