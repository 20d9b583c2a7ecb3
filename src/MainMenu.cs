/*
 * Runs the full-screen main menu, with its navigation buttons, a tip-of-the-day panel and a slowly
 * scrolling block of intro and credit text. SubclassInit creates every control once without
 * positions. SubclassPreRender then places them each frame relative to the bottom-left corner of
 * the screen and, on the last GUI call before a repaint, advances and draws the scrolling text.
 * PerformPreGUILogic decides each frame whether the menu is drawn at all. Several buttons clear
 * this window's draw flag and raise another window's flag, and the menu stays hidden while any
 * other window is flagged. currentlyDisplayedTipIndex is shared by the arrow buttons, the link
 * button and the tip labels.
 */
using System;
using System.Collections.Generic;

public class MainMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// The only instance, since the constructor is private; it is created when the type is
    /// initialized.
    /// </summary>
    public static MainMenu Instance = new MainMenu();

    /// <summary>
    /// Each control field stays null until SubclassInit runs; SubclassPreRender and SubclassPreShow
    /// read them, so both rely on init having happened first.
    /// </summary>
    ZenmevelButton btnProfile = null;
    ZenmevelButton btnHost = null;
    ZenmevelButton btnJoin = null;
    ZenmevelButton btnLoad = null;
    ZenmevelButton btnTutorial = null;
    ZenmevelButton btnHighScores = null;
    ZenmevelButton btnAchievements = null;
    ZenmevelButton btnLicenseKey = null;
    ZenmevelButton btnSetting = null;
    ZenmevelButton btnQuit = null;
    ZenmevelButton btnUpdates = null;
    ZenmevelButton btnNewZenmevelTitle = null;

    ZenmevelLabel lblTipOfTheHeader = null;
    ZenmevelLabel lblTipOfTheDay = null;
    ZenmevelButton btnNextTip = null;
    ZenmevelButton btnPreviousTip = null;
    ZenmevelButton btnOpenBrowserForTip = null;
    /// <summary>
    /// Zero-based position in DailyTip.ListOfAll of the tip being shown. It wraps in both
    /// directions through the arrow buttons and is read by the labels, the link button and the
    /// per-frame link visibility check.
    /// </summary>
    int currentlyDisplayedTipIndex = 0;


    /// <summary>
    /// Placed in the bottom order tier with dragging disabled and no window background, so only the
    /// controls and the scrolling text appear.
    /// </summary>
    private MainMenu() : base( WindowOrderTier.Bottom )
    {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = false;
    }

    /// <summary>
    /// Nothing here needs resetting for a new game; the scroll offset is reset in
    /// PerformPreGUILogic instead.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// No control gets a position here: every x and y is assigned each frame in SubclassPreRender,
    /// where most controls are placed relative to a neighbour's bounds.
    /// </summary>
    protected override void SubclassInit()
    {
        FillScreen();

        // This text is only a starting value; SubclassPreShow replaces it with the label plus the
        // current player name each time the menu is shown.
        btnProfile = AddButton( 400, 20, Language.Current.GetValue( "MainMen_lblProfile" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            ProfileMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        // Host does not clear this window's flag itself; setting InLobby makes PerformPreGUILogic
        // hide the menu on its next pass.
        btnHost = AddButton( 400, 40, Language.Current.GetValue( "MainMen_btnHost" ), delegate {
            NetworkServerWrapper.Instance.StartServer();
            Game.Instance.IsGameHostNonSim = true;
            Game.Instance.InLobby = true;
        } );
        // Hiding this window and flagging the target window is the usual hand-off. Because
        // PerformPreGUILogic keeps the menu hidden while another window is flagged, the menu comes
        // back only after that window's flag is cleared.
        btnJoin = AddButton( 400, 40, Language.Current.GetValue( "MainMen_btnJoin" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        btnLoad = AddButton( 400, 40, Language.Current.GetValue( "MainMen_btnLoad" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        btnTutorial = AddButton( 84, 84, Language.Current.GetValue( "MainMen_btnTutorial" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            TutorialsWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        // High scores and achievements open the same window through Show, each selecting a
        // different tab instead of setting a draw flag directly.
        btnHighScores = AddButton( 185, 40, Language.Current.GetValue( "MainMen_btnHighScores" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.AllTimeHighScores );
        } );
        btnAchievements = AddButton( 185, 40, Language.Current.GetValue( "MainMen_btnAchievements" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.Achievements );
        } );
        // The menu's own flag is left alone here; the per-frame check in PerformPreGUILogic hides
        // the menu once another window is flagged for drawing.
        btnLicenseKey = AddButton( 185, 40, Language.Current.GetValue( "MainMen_btnLicenseKey" ), delegate {
            LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        btnSetting = AddButton( 185, 40, Language.Current.GetValue( "MainMen_btnSetting" ), delegate {
            ShouldBeDrawnNextGUIFrame = false;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        // Closes the game directly from the click, with no confirmation step in this handler.
        btnQuit = AddButton( 84, 84, Language.Current.GetValue( "MainMen_btnQuit" ), delegate {
            Game.Instance.ForceClose();
        } );
        btnUpdates = AddButton( 148, 152, Language.Current.GetValue( "MainMen_btnUpdates" ), delegate {
            UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        // Created with empty text because its content is the overlay image set on the next line.
        btnNewZenmevelTitle = AddButton( 280, 82, string.Empty, delegate {
            NewZenmevelProjectWindow.Instance.Show();
        } );
        btnNewZenmevelTitle.OverlayImage = Game.aiwSequel;

        // Both tip labels start empty, are filled by SetTipOfTheDayText, and share the same custom
        // box style taken from the current skin.
        lblTipOfTheHeader = AddLabel( 280, 20, "" );
        lblTipOfTheHeader.CustomBoxStyle = MainCameraLogic.Instance.CurrentSkin.customStyles[6];
        lblTipOfTheDay = AddLabel( 280, 170, "" );
        lblTipOfTheDay.CustomBoxStyle = MainCameraLogic.Instance.CurrentSkin.customStyles[6];

        // Steps forward and wraps to the first tip after the last. With 5 tips, index 4 becomes 0
        // and any other index goes up by one. The labels are refreshed afterwards.
        btnNextTip = AddButton( 26, 26, ">", delegate {
            if ( currentlyDisplayedTipIndex < DailyTip.ListOfAll.Count - 1 )
                currentlyDisplayedTipIndex++;
            else
                currentlyDisplayedTipIndex = 0;

            SetTipOfTheDayText();
        } );
        // Steps back and wraps to the last tip from the first. With 5 tips, index 0 becomes 4.
        btnPreviousTip = AddButton( 26, 26, "<", delegate {
            if ( currentlyDisplayedTipIndex > 0 )
                currentlyDisplayedTipIndex--;
            else
                currentlyDisplayedTipIndex = DailyTip.ListOfAll.Count - 1;

            SetTipOfTheDayText();
        } );
        // Opens the current tip's hyperlink with the system handler only when it is non-empty. The
        // button is also hidden each frame for tips without a link.
        btnOpenBrowserForTip = AddButton( 150, 26, Language.Current.GetValue( "OpenLinkInBrowser" ), delegate {
            DailyTip tip = DailyTip.ListOfAll[currentlyDisplayedTipIndex];
            if ( tip.Hyperlink.Length > 0 )
            {
                System.Diagnostics.Process.Start( tip.Hyperlink );
            }
        } );
    }

    /// <summary>
    /// Scroll speed in pixels per second. Lines are 20 pixels apart, so a new line rises into view
    /// about every two seconds.
    /// </summary>
    private const float storyScrollProgressStepPerSecond = 10f;
    /// <summary>
    /// Accumulated upward scroll offset of the story text. It grows only on repaint passes in
    /// SubclassPreRender and is set back to zero whenever the menu is not eligible to show.
    /// </summary>
    private float storyScrollProgress = 0;
    /// <summary>
    /// Runs before each GUI frame and sets this window's draw flag.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // The menu is ineligible while in the lobby, whenever the run status is anything other
        // than GameStart, or while any multi-stage process is active.
        if ( Game.Instance.InLobby || Game.Instance.RunStatus != RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
        {
            //always reset the main menu story scroll progress to zero if we aren't in the main menu, to make sure it is
            //fresh when someone hits the main menu again.
            storyScrollProgress = 0f;
            ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            // The first other window found with its draw flag set hides the menu and returns
            // before the flag can be set back to true. Unlike the branch above, this branch leaves
            // the scroll offset as it is.
            foreach ( AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows )
                if ( window != this && window.ShouldBeDrawnNextGUIFrame )
                {
                    ShouldBeDrawnNextGUIFrame = false;
                    return;
                }
            ShouldBeDrawnNextGUIFrame = true;
        }
    }

    /// <summary>
    /// Header is the localized label followed by a 1-based position and the total count; index 2 of
    /// 7 tips shows "(3/7)". The body is the text of the same tip.
    /// </summary>
    private void SetTipOfTheDayText()
    {
        lblTipOfTheHeader.SetText(Language.Current.GetValue("MainMen_btnTipOfTheDay") + " (" + ( this.currentlyDisplayedTipIndex + 1 ) + "/" + DailyTip.ListOfAll.Count + ")" );
        lblTipOfTheDay.SetText( DailyTip.ListOfAll[this.currentlyDisplayedTipIndex].Text );
    }
    /// <summary>
    /// Before showing, makes sure a current profile exists so the profile button can read its
    /// player name. If none exists, a default profile using the first available colour is created,
    /// made current and added to the profile list.
    /// </summary>
    protected override void SubclassPreShow()
    {
        if ( Game.Instance.GameSettings.CurrentProfile == null )
        {
            Game.Instance.GameSettings.CurrentProfile = new PlayerProfile( "TestPlayerName", Player.AvailableColors[0] );
            Game.Instance.GameSettings.PlayerProfiles.Add( Game.Instance.GameSettings.CurrentProfile );
        }
        // Label and name are joined with no separator, so any spacing must come from the localized
        // value.
        btnProfile.SetText( Language.Current.GetValue( "MainMen_lblProfile" ) + Game.Instance.GameSettings.CurrentProfile.PlayerName );
        SetTipOfTheDayText();
    }

    /// <summary>
    /// Cache for GetScrollingStrings. It is built on the first repaint pass and nothing in this
    /// class resets it, so the localized lines are read only once.
    /// </summary>
    private List<string> scrollingStrings = null;
    /// <summary>
    /// Lays out all controls each frame, then on the final GUI call before a repaint advances and
    /// draws the scrolling text, and finally defers to the base class.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        FillScreen();
        
        // Order matters: each placement reads bounds that earlier lines set this frame. With a
        // screen height of 768 and initial sizes, Quit lands at (4, 674) and Settings at x =
        // 4+84+4 = 92. License Key sits below Settings at y = 674+40+4 = 718, High Scores at x =
        // 92+185+4 = 281, and Tutorial at x = 281+185+4 = 470.
        btnQuit.childBounds.x = 4; btnQuit.childBounds.y = Game.Instance.ActualHeight - btnQuit.childBounds.height - 10;
        btnSetting.childBounds.x = btnQuit.childBounds.xMax + 4; btnSetting.childBounds.y = btnQuit.childBounds.y;
        btnLicenseKey.childBounds.x = btnSetting.childBounds.x; btnLicenseKey.childBounds.y = btnSetting.childBounds.yMax + 4;
        btnHighScores.childBounds.x = btnSetting.childBounds.xMax + 4; btnHighScores.childBounds.y = btnSetting.childBounds.y;
        btnAchievements.childBounds.x = btnHighScores.childBounds.x; btnAchievements.childBounds.y = btnHighScores.childBounds.yMax + 4;
        btnTutorial.childBounds.x = btnHighScores.childBounds.xMax + 4; btnTutorial.childBounds.y = btnHighScores.childBounds.y;
        // The left column stacks upward from Quit, 4 pixels apart. Continuing the example: Load is
        // at y = 674-4-40 = 630, Join at 586, Host at 542 and Profile at 542-4-20 = 518.
        btnLoad.childBounds.x = btnQuit.childBounds.x; btnLoad.childBounds.y = btnQuit.childBounds.y - 4 - btnLoad.childBounds.height;
        btnJoin.childBounds.x = btnLoad.childBounds.x; btnJoin.childBounds.y = btnLoad.childBounds.y - 4 - btnJoin.childBounds.height;
        btnHost.childBounds.x = btnJoin.childBounds.x; btnHost.childBounds.y = btnJoin.childBounds.y - 4 - btnHost.childBounds.height;
        btnProfile.childBounds.x = btnHost.childBounds.x; btnProfile.childBounds.y = btnHost.childBounds.y - 4 - btnProfile.childBounds.height;

        // Shown only when at least one official or beta update is known and none has been
        // downloaded. It sits right of Profile, at x = 4+400+4 = 408 in the example.
        if ( ( ZenmevelAsyncFile.OfficialUpdates.Count > 0 || ZenmevelAsyncFile.BetaUpdates.Count > 0 ) && ZenmevelAsyncFile.DownloadedUpdates.Count == 0 )
        {
            btnUpdates.IsVisible = true;
            btnUpdates.childBounds.x = btnProfile.childBounds.xMax + 4; btnUpdates.childBounds.y = btnProfile.childBounds.y;
            // Each update kind appears only when its count is non-zero. With 2 official and 0
            // beta, the text is the found-updates line followed by the official count line.
            btnUpdates.SetText( Language.FoundUpdates + "\n" + ( ZenmevelAsyncFile.OfficialUpdates.Count > 0 ? ZenmevelAsyncFile.OfficialUpdates.Count + " " + Language.Official + "\n" : "" ) + ( ZenmevelAsyncFile.BetaUpdates.Count > 0 ? ZenmevelAsyncFile.BetaUpdates.Count + " " + Language.Beta : "" ) );
        }
        else
            btnUpdates.IsVisible = false;
        
        // The tip panel sits right of Tutorial, top-aligned with Profile, and the body height is
        // stretched so the row of tip buttons below it ends level with Tutorial's bottom. In the
        // example the body starts at y = 518+20+4 = 542 and Tutorial ends at 674+84 = 758. The
        // height is 758-542-26-4 = 186, and the arrows land at y = 732.
        lblTipOfTheHeader.childBounds.x = btnTutorial.childBounds.xMax + 4; lblTipOfTheHeader.childBounds.y = btnProfile.childBounds.y;
        lblTipOfTheDay.childBounds.x = lblTipOfTheHeader.childBounds.x; lblTipOfTheDay.childBounds.y = lblTipOfTheHeader.childBounds.yMax + 4;
        lblTipOfTheDay.childBounds.height = btnTutorial.childBounds.yMax - lblTipOfTheDay.childBounds.y - btnNextTip.childBounds.height - 4;
        // The image button sits directly above the tip header, at y = 518-82-4 = 432 in the
        // example.
        btnNewZenmevelTitle.childBounds.x = lblTipOfTheDay.childBounds.x; btnNewZenmevelTitle.childBounds.y = lblTipOfTheHeader.childBounds.y - btnNewZenmevelTitle.childBounds.height - 4;
        // The tip buttons are right-aligned under the body: Next at its right edge, Previous 4
        // pixels to its left, and the link button to the left of Previous.
        btnNextTip.childBounds.x = lblTipOfTheDay.childBounds.xMax - btnNextTip.childBounds.width;
        btnNextTip.childBounds.y = lblTipOfTheDay.childBounds.yMax + 4;
        btnPreviousTip.childBounds.x = btnNextTip.childBounds.x - 4 - btnPreviousTip.childBounds.width;
        btnPreviousTip.childBounds.y = btnNextTip.childBounds.y;
        btnOpenBrowserForTip.childBounds.x = btnPreviousTip.childBounds.x - 4 - btnOpenBrowserForTip.childBounds.width;
        btnOpenBrowserForTip.childBounds.y = btnPreviousTip.childBounds.y;
        // Link visibility and text are re-applied every frame, so they follow tip changes made by
        // the arrow buttons.
        DailyTip tip = DailyTip.ListOfAll[this.currentlyDisplayedTipIndex];
        btnOpenBrowserForTip.IsVisible = tip.Hyperlink.Length > 0;
        btnOpenBrowserForTip.SetText( Language.Current.GetValue("OpenLinkInBrowser") );

        // Guarding on the last GUI call before the real repaint makes the scroll advance once per
        // repaint, scaled by the elapsed time, rather than once per GUI event.
        if ( Game.IsLastOnGUICallBeforeActualRepaint )
        {
            // For example, 0.5 seconds since the last repaint adds 5 pixels of scroll.
            storyScrollProgress += ZenmevelGUIManager.Instance.DeltaTimeSinceLastRepaint * storyScrollProgressStepPerSecond;
            List<string> strings = this.GetScrollingStrings();
            const float fadeInDistance = 60f; const float fadeOutDistance = 40f;
            // This is the lower limit of the text band, 20 pixels above Profile's top; with
            // Profile at 518 it is 498. Line i is drawn at 478 - progress + 20·i, so lines rise
            // into view from this limit as progress grows.
            float distanceFromTop = ((btnProfile.childBounds.yMin - 20f) - (0));
            float stringY = distanceFromTop - storyScrollProgress - 20f;
            for ( int i = 0; i < strings.Count; i++ )
            {
                // A line is visible only when it lies between y = 60 (fadeInDistance used as the
                // top margin) and the lower limit.
                float distanceUntilBottom = stringY - fadeInDistance;
                float distanceSinceTop = distanceFromTop - stringY;
                // The smaller distance decides the fade. A line at y = 478 gets min(418, 20) = 20,
                // which gives alpha 20/40 = 0.5. Once every line has passed the top margin nothing
                // is drawn until the offset is reset.
                float drawGUIColorFactor = (distanceUntilBottom < distanceSinceTop ? distanceUntilBottom : distanceSinceTop); //min the distances
                if ( drawGUIColorFactor > 0 )
                {
                    UnityEngine.Color mainColor, bgColor;
                    // Within 40 pixels of either edge, the alpha of both text and outline ramps
                    // linearly from 0 to 1.
                    if ( drawGUIColorFactor < fadeOutDistance )
                    {
                        mainColor = ColorMath.FromAlphaAndColor( ColorMath.White, drawGUIColorFactor / fadeOutDistance );
                        bgColor = ColorMath.FromAlphaAndColor( ColorMath.Black, drawGUIColorFactor / fadeOutDistance );
                    }
                    else
                    {
                        mainColor = ColorMath.White;
                        bgColor = ColorMath.Black;
                    }
                    float theWidth = Game.Instance.renderer.MeasureGUIText( strings[i], FontType.LightNormal ).Width;
                    // Centres each line in a 500-pixel span that starts 8 pixels right of
                    // Profile's left edge. A 200-pixel-wide line with Profile at x = 4 starts at
                    // 4+8+150 = 162.
                    float widthOffset = ( 500 - theWidth ) / 2;
                    int x = (int)( btnProfile.childBounds.x + 8 + widthOffset );
                    int y = (int)stringY;
                    // Four copies in the background colour, offset one pixel left, right, up and
                    // down, form an outline. The main-colour copy is drawn last so it lies on top.
                    Game.Instance.renderer.DrawGUIText( strings[i], x - 1, y, 10000, 10000, bgColor, FontType.LightNormal );
                    Game.Instance.renderer.DrawGUIText( strings[i], x + 1, y, 10000, 10000, bgColor, FontType.LightNormal );
                    Game.Instance.renderer.DrawGUIText( strings[i], x, y - 1, 10000, 10000, bgColor, FontType.LightNormal );
                    Game.Instance.renderer.DrawGUIText( strings[i], x, y + 1, 10000, 10000, bgColor, FontType.LightNormal );
                    Game.Instance.renderer.DrawGUIText( strings[i], x, y, 10000, 10000, mainColor, FontType.LightNormal );
                }
                // Every line advances the position, including those that are not drawn, so spacing
                // stays fixed at 20 pixels.
                stringY += 20;
            }
        }
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Builds the scrolling lines once, mixing localized values with literal lines. Each
    /// single-space entry is a blank spacer that still takes a 20-pixel row.
    /// </summary>
    private List<string> GetScrollingStrings()
    {
        if ( this.scrollingStrings == null )
        {
            this.scrollingStrings = new List<string>();
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_header1" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_header2" ) );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story1" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story2" ) );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story3" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story4" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story5" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story6" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story7" ) );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story8" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story9" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story10" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story11" ) );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story12" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story13" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story14" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_story15" ) );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( "ZENMEVEL GAMES, LLC" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits1" ) );
            this.scrollingStrings.Add( "Alex M. Sample" );
            this.scrollingStrings.Add( "Jamie Example" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits1a" ) );
            this.scrollingStrings.Add( "Alex M. Sample" );
            this.scrollingStrings.Add( "Jamie Example" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits2a" ) );
            this.scrollingStrings.Add( "Robin Demo" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits2a1" ) );
            this.scrollingStrings.Add( "Robin Demo" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits3" ) );
            this.scrollingStrings.Add( "Sam Tester" );
            this.scrollingStrings.Add( "Alex M. Sample" );
            this.scrollingStrings.Add( "Taylor Mock" );
            this.scrollingStrings.Add( "Drew Standin" );
            this.scrollingStrings.Add( "Casey Placeholder" );
            this.scrollingStrings.Add( "Handle Alpha" );
            this.scrollingStrings.Add( "Handle Beta" );
            this.scrollingStrings.Add( "Jesse Fictive" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits2a2" ) );
            this.scrollingStrings.Add( "Quinn Sample" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits2a3" ) );
            this.scrollingStrings.Add( "Avery Example" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits2b" ) );
            this.scrollingStrings.Add( "Robin Demo" );
            this.scrollingStrings.Add( "Various" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits4a" ) );
            this.scrollingStrings.Add( "Parker Demo" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits4b" ) );
            this.scrollingStrings.Add( "Reese Sample" );
            this.scrollingStrings.Add( "Rowan Sample" );
            this.scrollingStrings.Add( "Dakota Mock" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits5" ) );
            this.scrollingStrings.Add( "Skyler Sample" );
            this.scrollingStrings.Add( "Emerson Example" );
            this.scrollingStrings.Add( "Hayden Tester" );
            this.scrollingStrings.Add( "The Unity 3D Team" );
            this.scrollingStrings.Add( "Finley Standin" );
            this.scrollingStrings.Add( "Sawyer Fictive" );
            this.scrollingStrings.Add( "The SlimDX Team" );
            this.scrollingStrings.Add( " " );

            // The special line and its spacer are added only when the localized value is
            // non-empty, so languages without it get no extra gap.
            String special = Language.Current.GetValue( "Intro_creditsSpecial" );
            if ( special.Length > 0 )
            {
                this.scrollingStrings.Add( special );
                this.scrollingStrings.Add( " " );
            }

            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits7" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits8" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_credits9" ) );
            this.scrollingStrings.Add( "Tester001" );
            this.scrollingStrings.Add( "Tester002" );
            this.scrollingStrings.Add( "Tester003" );
            this.scrollingStrings.Add( "Tester004" );
            this.scrollingStrings.Add( "Tester005" );
            this.scrollingStrings.Add( "Tester006" );
            this.scrollingStrings.Add( "Tester007" );
            this.scrollingStrings.Add( "Tester008" );
            this.scrollingStrings.Add( "Tester009" );
            this.scrollingStrings.Add( "Tester010" );
            this.scrollingStrings.Add( "Parker Demo" );
            this.scrollingStrings.Add( "Tester011" );
            this.scrollingStrings.Add( "Tester012" );
            this.scrollingStrings.Add( "Tester013" );
            this.scrollingStrings.Add( "Tester014" );
            this.scrollingStrings.Add( "Tester015" );
            this.scrollingStrings.Add( "Tester016" );
            this.scrollingStrings.Add( "Tester017" );
            this.scrollingStrings.Add( "Tester018" );
            this.scrollingStrings.Add( "Tester019" );
            this.scrollingStrings.Add( "Tester020" );
            this.scrollingStrings.Add( "Tester021" );
            this.scrollingStrings.Add( "Tester022" );
            this.scrollingStrings.Add( "Tester023" );
            this.scrollingStrings.Add( "Tester024" );
            this.scrollingStrings.Add( "Tester025" );
            this.scrollingStrings.Add( "Tester026" );
            this.scrollingStrings.Add( "Tester027" );
            this.scrollingStrings.Add( "Tester028" );
            this.scrollingStrings.Add( "Tester029" );
            this.scrollingStrings.Add( "Tester030" );
            this.scrollingStrings.Add( "Tester031" );
            this.scrollingStrings.Add( "Tester032" );
            this.scrollingStrings.Add( "Casey Placeholder" );
            this.scrollingStrings.Add( "Tester033" );
            this.scrollingStrings.Add( "Tester034" );
            this.scrollingStrings.Add( "Tester035" );
            this.scrollingStrings.Add( "Handle Beta" );
            this.scrollingStrings.Add( "Tester036" );
            this.scrollingStrings.Add( "Tester037" );
            this.scrollingStrings.Add( "Handle Alpha" );
            this.scrollingStrings.Add( "Tester038" );
            this.scrollingStrings.Add( "Tester039" );
            this.scrollingStrings.Add( "Tester040" );
            this.scrollingStrings.Add( "Tester041" );
            this.scrollingStrings.Add( "Tester042" );
            this.scrollingStrings.Add( "Tester043" );
            this.scrollingStrings.Add( "Tester044" );
            this.scrollingStrings.Add( "Tester045" );
            this.scrollingStrings.Add( "Tester046" );
            this.scrollingStrings.Add( "Tester047" );
            this.scrollingStrings.Add( "Tester048" );
            this.scrollingStrings.Add( "Tester049" );
            this.scrollingStrings.Add( "Tester050" );
            this.scrollingStrings.Add( "Tester051" );
            this.scrollingStrings.Add( "Tester052" );
            this.scrollingStrings.Add( "Tester053" );
            this.scrollingStrings.Add( "Tester054" );
            this.scrollingStrings.Add( "Tester055" );
            this.scrollingStrings.Add( "Tester056" );
            this.scrollingStrings.Add( "Tester057" );
            this.scrollingStrings.Add( "Tester058" );
            this.scrollingStrings.Add( "Tester059" );
            this.scrollingStrings.Add( "Tester060" );
            this.scrollingStrings.Add( "Tester061" );
            this.scrollingStrings.Add( "Tester062" );
            this.scrollingStrings.Add( "Tester063" );
            this.scrollingStrings.Add( "Tester064" );
            this.scrollingStrings.Add( "Tester065" );
            this.scrollingStrings.Add( "Tester066" );
            this.scrollingStrings.Add( "Tester067" );
            this.scrollingStrings.Add( "Tester068" );
            this.scrollingStrings.Add( "Tester069" );
            this.scrollingStrings.Add( "Tester070" );
            this.scrollingStrings.Add( "Tester071" );
            this.scrollingStrings.Add( "Tester072" );
            this.scrollingStrings.Add( "Tester073" );
            this.scrollingStrings.Add( "Tester074" );
            this.scrollingStrings.Add( "Tester075" );
            this.scrollingStrings.Add( "Tester076" );
            this.scrollingStrings.Add( "Tester077" );
            this.scrollingStrings.Add( "Tester078" );
            this.scrollingStrings.Add( "Tester079" );
            this.scrollingStrings.Add( "Tester080" );
            this.scrollingStrings.Add( "Tester081" );
            this.scrollingStrings.Add( "Tester082" );
            this.scrollingStrings.Add( "Tester083" );
            this.scrollingStrings.Add( "Tester084" );
            this.scrollingStrings.Add( "Tester085" );
            this.scrollingStrings.Add( "Tester086" );
            this.scrollingStrings.Add( "Tester087" );
            this.scrollingStrings.Add( "Tester088" );
            this.scrollingStrings.Add( "Tester089" );
            this.scrollingStrings.Add( "Tester090" );
            this.scrollingStrings.Add( "Tester091" );
            this.scrollingStrings.Add( "Tester092" );
            this.scrollingStrings.Add( "Tester093" );
            this.scrollingStrings.Add( "Tester094" );
            this.scrollingStrings.Add( "Tester095" );
            this.scrollingStrings.Add( "Tester096" );
            this.scrollingStrings.Add( "Tester097" );
            this.scrollingStrings.Add( "Tester098" );
            this.scrollingStrings.Add( "Tester099" );
            this.scrollingStrings.Add( "Tester \"Sample\" 100" );
            this.scrollingStrings.Add( "Tester101" );
            this.scrollingStrings.Add( "Tester102" );
            this.scrollingStrings.Add( "Tester103" );
            this.scrollingStrings.Add( "Tester104" );
            this.scrollingStrings.Add( "Tester105" );
            this.scrollingStrings.Add( "Tester106" );
            this.scrollingStrings.Add( "Tester107" );
            this.scrollingStrings.Add( "Tester108" );
            this.scrollingStrings.Add( "Tester109" );
            this.scrollingStrings.Add( "Tester110" );
            this.scrollingStrings.Add( "Tester111" );
            this.scrollingStrings.Add( "Tester112" );
            this.scrollingStrings.Add( "Tester113" );
            this.scrollingStrings.Add( "Tester114" );
            this.scrollingStrings.Add( "Tester115" );
            this.scrollingStrings.Add( "Tester116" );
            this.scrollingStrings.Add( "Tester117" );
            this.scrollingStrings.Add( "Tester118" );
            this.scrollingStrings.Add( "Tester119" );
            this.scrollingStrings.Add( "Tester120" );
            this.scrollingStrings.Add( "Tester121" );
            this.scrollingStrings.Add( "Tester122" );
            this.scrollingStrings.Add( "Tester123" );
            this.scrollingStrings.Add( "Tester124" );
            this.scrollingStrings.Add( "Tester125" );
            this.scrollingStrings.Add( "Tester126" );
            this.scrollingStrings.Add( "Tester127" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsDE" ) );
            this.scrollingStrings.Add( "Translator01" );
            this.scrollingStrings.Add( "Translator02" );
            this.scrollingStrings.Add( "Translator03 (sample)" );
            this.scrollingStrings.Add( "Translator04" );
            this.scrollingStrings.Add( "Translator05" );
            this.scrollingStrings.Add( "Casey Placeholder" );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( " " );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_copyright" ) );
            this.scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsEnd" ) );
        }
        // Returns the same cached list on every later call.
        return this.scrollingStrings;
    }
}
