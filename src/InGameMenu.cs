/*
 * Builds a centred, non-draggable menu window, flagged to suppress the game HUD, whose buttons
 * lead to other game windows or end the session. SubclassInit lays out five full-width buttons and
 * then two rows of paired half-width buttons; every handler plays the same interface sound, and
 * most pass control on by clearing this window's ShouldBeDrawnNextGUIFrame and setting another
 * window's. Quit and exit to the OS first open ConfirmPopup and hide this menu only inside its
 * confirm callback.
 */
using UnityEngine;

public class InGameMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so other windows reach this menu only
    /// through this field.
    /// </summary>
    public static InGameMenu Instance = new InGameMenu();

    private InGameMenu() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        // Returning to the game only clears this window's draw flag; no other window is raised.
        this.AddButton( 400, 40, Language.Current.GetValue( "ReturnToGame" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
        } );

        this.AddButton( 400, 40, Language.Current.GetValue( "SaveGame" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            SaveGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );

        this.AddButton( 400, 40, Language.Current.GetValue( "btnManagePlayers" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
			ManagePlayersMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );

        this.AddButton( 400, 40, Language.Current.GetValue( "MainMen_btnSetting" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );

        this.AddButton( 400, 40, Language.Current.GetValue( "ViewControls" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            // Set before the bindings window's draw flag is raised, so the flag is already in
            // place when that window is next drawn.
            InputBindingsMenu.Instance.WasNotOpenedFromSettingsThisTime = true;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );

        this.BeginRow();
        this.AddButton( 190, 40, Language.Current.GetValue( "MainMen_btnHighScores" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.AllTimeHighScores );
        } );
        // The empty 18-wide label is a spacer: 190 + 18 + 190 gives 398, close to the 400 width of
        // the full-size buttons above, so each pair lines up with them.
        this.AddLabel( 18, 20, "" );
        this.AddButton( 190, 40, Language.Current.GetValue( "MainMen_btnAchievements" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.Achievements );
        } );
        this.EndRow();

        this.BeginRow();
        this.AddButton( 190, 40, Language.Current.GetValue( "QuitGame" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            // The menu stays flagged for drawing while the popup is up; hiding every window and
            // shutting down happen only in the confirm delegate, and null is passed as the third
            // argument.
            ConfirmPopup.Instance.Show( Language.Current.GetValue( "ReallyQuit" ) + "\n" + Language.Current.GetValue( "ConfirmQuit" ), delegate() {
                this.ShouldBeDrawnNextGUIFrame = false;
                Game.Instance.HideAllWindows();
                Game.Instance.ShutdownGame( false, true );
            }, null );
        } );
        this.AddLabel( 18, 20, "" );
        this.AddButton( 190, 40, Language.Current.GetValue( "ExitToOS" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            ConfirmPopup.Instance.Show( Language.Current.GetValue( "ReallyExit" ) + "\n" + Language.Current.GetValue( "ConfirmExit" ), delegate() {
                this.ShouldBeDrawnNextGUIFrame = false;
                Game.Instance.HideAllWindows();
                Game.Instance.ForceClose(); //no need for confirmation asking whether you really meant it, we did that prior
            }, null );
        } );

        this.EndRow();
        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
    }

    protected override bool SubclassPreRender()
    {
        // Re-centres on every call of this hook before returning the base result.
        this.CenterWindow();
        return base.SubclassPreRender();
    }
}
