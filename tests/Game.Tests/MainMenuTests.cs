/*
 * Scripts one run from start-up to quitting, checking the main menu buttons, the tip pager and the
 * final quit.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void StartReachesTheMainMenuAndItsTipAndQuitButtonsWork()
    {
        string screen = GameRun.Run( "wait 300\nscreen\nclick >\nscreen\nclick MainMen_btnQuit\n", 2000 );
        foreach ( string button in new[] { "btnHost", "btnJoin", "btnLoad", "btnTutorial", "btnHighScores", "btnAchievements", "btnLicenseKey", "btnSetting", "btnQuit" } )
            Assert.Contains( "MainMen_" + button, screen );
        // The script captures the screen before and after "click >", so both pager states appear
        // in the returned text.
        Assert.Contains( "(1/3)", screen );
        Assert.Contains( "(2/3)", screen );
        // After one advance the second tip, index 1, is shown.
        Assert.Contains( DailyTip.ListOfAll[1].Text, screen );
        Assert.True( Application.IsQuitting );
        Assert.True( Game.IsTrialMode );
    }
}
