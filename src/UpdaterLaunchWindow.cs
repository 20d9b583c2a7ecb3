/// <summary>
/// Lists the official and beta updates that were found; opened from the main menu's updates
/// button. Progress shows how their download is going.
/// </summary>
public class UpdaterLaunchWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Lists how many official and beta updates were found, in one shared window. Its buttons
    /// either close it or swap it for UpdateProgress, so only one of the two is visible at a time.
    /// </summary>
    public static UpdaterLaunchWindow Instance = new UpdaterLaunchWindow();

    private ZenmevelLabel updatesLabel = null;

    private UpdaterLaunchWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.FoundUpdates;
        this.updatesLabel = this.AddLabel( 300, 40, "" );
        this.BeginRow();
        // Two 148-wide buttons in one row fit the 300-wide label with a few pixels to spare.
        this.AddButton( 148, 26, Language.Current.GetValue( "UpdateProgress" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        this.AddButton( 148, 26, Language.Current.GetValue( "Close" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Filled only when the window is about to be shown, unlike UpdateProgress, which refreshes
        // every frame; counts that change while it stays open are not reflected.
        this.updatesLabel.SetText( ZenmevelAsyncFile.OfficialUpdates.Count + " " + Language.Official + "\n" + ZenmevelAsyncFile.BetaUpdates.Count + " " + Language.Beta );
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
