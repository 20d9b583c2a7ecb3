using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class InGameWindowsTests
{
    /// <summary>The units the galaxy statistics count as the local player's.</summary>
    private static int UnitsInGalaxyStats( string screen )
    {
        MatchCollection counts = Regex.Matches( screen, "DTotals4([0-9,]+)DTotals5" );
        return int.Parse( counts[counts.Count - 1].Groups[1].Value.Replace( ",", "" ) );
    }

    private static int UnitsOfLocalPlayer( ForegroundObjectType Type )
    {
        int count = 0;
        foreach ( ForegroundObject unit in Game.Instance.globalFgObjectsInternal.Values )
            if ( unit.UnitData.Immutable.Type == Type && unit.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) )
                count++;
        return count;
    }

    /// <summary>
    /// In a running game a cheat sent from the chat box is refused while cheats are off: nothing
    /// is made and the chat log shows the line as plain chat. The chat command that enables
    /// cheats lets the same cheat make its 50 fighters; the statistics window, opened from its
    /// global button, counts them among the player's units and as built, and shows that cheats are
    /// on and used; its chat tab logs the command and the cheat. The in-game menu then leaves for
    /// the main menu.
    /// </summary>
    [Fact]
    public void AChatCommandEnablesCheatsAndTheStatisticsWindowCountsWhatTheyMake()
    {
        GameRun.StartAtMainMenu();
        InputBindings.InputKeyBinding chatKey = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.OpenChatPopup];
        InputBindings.InputKeyBinding menuKey = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.ShowInGameMenu];
        KeyCode oldChatKey = chatKey.Key, oldMenuKey = menuKey.Key;
        chatKey.Key = KeyCode.Return;
        menuKey.Key = KeyCode.F10;
        try
        {
            const string galaxyStats = "click GameButton_OpenStatsWindow\nwait 3\nclick StatsWindowTab_Name_GalaxyStats\nwait 5\nscreen\n";
            // The home command station places a harvester on each metal spot by itself: the units
            // are counted once it has.
            GameRun.Run( GameRun.HostAndStart + "quit\n" );
            Planet home = Game.Instance.planets.First( p => p.PlayerHomePlanet == 0 );
            GameRun.RunUntil( () => home.FgMetalHarvesters.Count == home.FgEnergyCapsules.Count );
            string screen = GameRun.Run( GameRun.Chat( "iv fighters" ) + galaxyStats + "click Close\nwait 3\nquit\n" );
            Assert.Equal( 0, UnitsOfLocalPlayer( ForegroundObjectType.FighterIV ) );
            Assert.False( Game.Instance.Options.HasUsedCheats );
            Assert.Contains( "DTotals8FalseDTotals8aaFalse", screen );
            Assert.Matches( "TestPlayerName: +iv fighters$", ZenmevelGUIManager.Instance.LocalMessages[ZenmevelGUIManager.Instance.LocalMessages.Count - 1].DrawnText );
            int units = UnitsInGalaxyStats( screen );

            screen = GameRun.Run( GameRun.Chat( "cmd:enable cheats" ) + GameRun.Chat( "iv fighters" ) + galaxyStats +
                "click StatsWindowTab_Name_StatsShipsByPlayer\nwait 5\nscreen\nclick StatsWindowTab_Name_Chat\nwait 5\nscreen\nclick Close\nwait 3\nquit\n" );
            Assert.True( Game.Instance.Options.EnableCheats );
            Assert.Equal( 50, UnitsOfLocalPlayer( ForegroundObjectType.FighterIV ) );
            Assert.Contains( "DTotals8TrueDTotals8aaTrue", screen );
            Assert.Equal( units + 50, UnitsInGalaxyStats( screen ) );
            Assert.Matches( @"\] FighterIV_Full\n  \[[0-9,. x]+\] 50\n", screen );
            Assert.Contains( "cmd:enable cheatsCommand", screen );
            Assert.Contains( "iv fightersCheat", screen );

            screen = GameRun.Run( "wait 5\nkey F10\nwait 3\nclick QuitGame\nwait 3\nclick OK\nwait 30\nscreen\n", 300 );
            Assert.Contains( "MainMen_btnHost", screen );
        }
        finally
        {
            chatKey.Key = oldChatKey;
            menuKey.Key = oldMenuKey;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }

    /// <summary>
    /// In a hosted game the per-player controls window's field for engineer drones (mark I) to
    /// build, set to 2, makes the home command station build two of them by itself.
    /// </summary>
    [Fact]
    public void ThePerPlayerControlsMakeTheHomeCommandStationBuildEngineers()
    {
        try
        {
            GameRun.StartAtMainMenu();
            GameRun.Run( GameRun.HostAndStart + "quit\n" );
            Assert.Equal( 0, UnitsOfLocalPlayer( ForegroundObjectType.EngineerDrone ) );
            GameRun.Play( "click GameButton_OpenPerPlayerControlsWindow\nwait 5\nclickat 1402 353\nwait 2\nkey Backspace\ntype 2\nwait 5\nclick Close\nwait 3\nquit\n" );
            GameRun.RunUntil( () => UnitsOfLocalPlayer( ForegroundObjectType.EngineerDrone ) >= 2 );
            GameRun.Play( "", 120 );
            Assert.Equal( 2, UnitsOfLocalPlayer( ForegroundObjectType.EngineerDrone ) );
        }
        finally
        {
            Game.Instance.ShutdownGame( false, true );
        }
    }
}
