using System;
using UnityEngine;
using Xunit;

public class MainMenuWindowsTests
{
    /// <summary>
    /// From the main menu: a profile is created and chosen, a setting toggled and a key bind
    /// rebound, each saved and read back from the settings file; a key the game does not accept is
    /// refused and the trial stays; the achievements and high scores tabs show what the profile
    /// holds; the updates and sequel windows open and close. The rebound key acts at once. What the run changed is put back afterwards.
    /// </summary>
    [Fact]
    public void MainMenuWindowsDoTheirWorkAndSaveIt()
    {
        GameRun.Run( "wait 300\n", 300 );
        GameSettings settings = Game.Instance.GameSettings;
        PlayerProfile previous = settings.CurrentProfile;
        bool showFps = settings.ShowFPSInChatLog;
        // An achievement earned in a game and a game result, as the game records them.
        AchievementType earned = AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze;
        bool wasEarned = previous.CompletedAchievements.ContainsKey( earned );
        Achievement.ImmediatelyMarkComplete( earned );
        // At the highest difficulty, so that it is listed above the other tests' games.
        string ten = ( Mat.One * 10 ).RawValue.ToString();
        previous.LogGameResult( PlayerGameResult.DeserializeFromString( string.Join( "³",
            "1", "1", "987654", "5000", "5000", "1", "600", "150", "150", "12", "0", "987654", "HighScorer", "2", "2", "0", ten, ten, "0", "" ) ) );
        int earnedCount = previous.CompletedAchievements.Count;
        // An update found, as the downloader would list it; the updates button shows only then.
        ZenmevelAsyncFile.OfficialUpdates.Add( "update" );
        try
        {
            string screen = GameRun.Run(
                "wait 5\nclick MainMen_btnHighScores\nwait 3\nscreen\nclick AchievementsWindowTab_Achievements\nwait 3\nscreen\nclick OK\nwait 3\n" +
                "click MainMen_lblProfile\nwait 3\nclick AddNew\nwait 3\ntype Tester\nclick Save\nwait 3\nclick Tester\nwait 3\nclick SetSelected\nwait 3\n" +
                "click MainMen_btnSetting\nwait 3\nclick Settings_ShowFPSInChatLog\nclick Save\nwait 3\n" +
                "click MainMen_btnSetting\nwait 3\nclick ViewControls\nwait 3\nclick InputBindingsWindowTab_Name_AnyTimeBindings\nwait 3\n" +
                "click EditInputBinding\nwait 3\nkey F5\nwait 3\nclick Back\nwait 3\nclick Cancel\nwait 3\n" +
                "click MainMen_btnLicenseKey\nwait 3\nclickat 1092 385\ntype ABCD-1234-EFGH\nclick Save\nwait 3\nscreen\nclick OK\nwait 3\nclick ContinueTrial\nwait 3\n" +
                "click FoundUpdates\nwait 3\nscreen\nclick Close\nwait 3\nclickat 698 785\nwait 3\nscreen\nclickat 1155 802\nwait 3\nscreen\n", 600 );

            Assert.Contains( "HighScorer", screen );
            Assert.Contains( "987654", screen );
            Assert.Contains( DateTime.Now.ToShortDateString(), screen );
            Assert.Contains( "Achievements_Header (" + earnedCount + "/", screen );
            Assert.Contains( "1 Official\\n0 Beta", screen );
            Assert.Contains( "SequelText", screen );
            // Every window has closed again: the main menu shows only then.
            string last = screen.Substring( screen.LastIndexOf( "screen (" ) );
            Assert.Contains( "MainMen_lblProfileTester", last );
            Assert.Contains( "InvalidKeyT", screen );
            Assert.True( Game.IsTrialMode );

            GameSettings saved = GameSettings.LoadFromDisk();
            Assert.Equal( "Tester", saved.CurrentProfile.PlayerName );
            Assert.Equal( !showFps, saved.ShowFPSInChatLog );
            Assert.Equal( KeyCode.F5, saved.Bindings.Bindings[KeyBind.Alt].Key );
            Assert.Equal( "", saved.LicenseKey );

            // The new key fires the bind at once; the old one no longer does.
            Input.Press( KeyCode.F5 );
            Game.Instance.CheckInput();
            Assert.True( Game.Instance.ActiveKeyBinds[(int)KeyBind.Alt] );
            Input.Reset();
            Input.Press( KeyCode.LeftAlt );
            Game.Instance.CheckInput();
            Assert.False( Game.Instance.ActiveKeyBinds[(int)KeyBind.Alt] );
        }
        finally
        {
            Input.Reset();
            ZenmevelAsyncFile.OfficialUpdates.Clear();
            settings.PlayerProfiles.RemoveAll( p => p.PlayerName == "Tester" );
            settings.CurrentProfile = previous;
            settings.ShowFPSInChatLog = showFps;
            settings.Bindings.Bindings[KeyBind.Alt].Key = KeyCode.LeftAlt;
            previous.BestMapResults.Remove( 987654 );
            if ( !wasEarned )
                previous.CompletedAchievements.Remove( earned );
            settings.SaveToDisk();
        }
    }
}
