/// <summary>
/// How the download of the found updates is going: how many have arrived, and how many requests
/// finished or failed.
/// </summary>
public class UpdateProgress : AbstractZenmevelWindow
{
    /// <summary>
    /// One shared window, which UpdaterLaunchWindow opens, that rewrites its label from
    /// ZenmevelAsyncFile's counters and recentres itself before every draw. The first line shows
    /// downloaded updates over official plus beta found; the second shows loaded requests, with
    /// errors in brackets.
    /// </summary>
    public static UpdateProgress Instance = new UpdateProgress();

    private ZenmevelLabel progressLabel = null;

    private UpdateProgress() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "UpdateProgress" );
        this.progressLabel = this.AddLabel( 300, 40, "" );
        this.AddButton( 300, 26, Language.Current.GetValue( "Close" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        // For example, 3 downloaded out of 4 official and 2 beta, with 1234 loaded and 5 errors,
        // shows "3 / 6" then "1,234 [5]" under a culture that groups digits with commas.
        this.progressLabel.SetText( ZenmevelAsyncFile.DownloadedUpdates.Count + " / " + ( ZenmevelAsyncFile.OfficialUpdates.Count + ZenmevelAsyncFile.BetaUpdates.Count ) + "\n" +
            ZenmevelAsyncFile.LoadedUpdateWWWs.ToString( "#,##0" ) + " [" + ZenmevelAsyncFile.LoadedUpdateWWWErrors.ToString( "#,##0" ) + "]" );
        this.CenterWindow();
        return true;
    }
}
