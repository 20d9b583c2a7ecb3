/// <summary>
/// Lists the tutorials; picking one opens a single-player lobby whose game runs that tutorial's
/// steps. The basic tutorials keep the AI passive (level 0); the intermediate one does not.
/// </summary>
public class TutorialsWindow : AbstractZenmevelWindow
{
    public static TutorialsWindow Instance = new TutorialsWindow();

    private static readonly TutorialType[] tutorials = new TutorialType[] { TutorialType.Basic1, TutorialType.Basic2, TutorialType.Basic3, TutorialType.Basic4, TutorialType.Intermediate };

    private TutorialsWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "MainMen_btnTutorial" );
        foreach ( TutorialType tutorial in tutorials )
        {
            TutorialType tutorialForDelegate = tutorial;
            this.AddButton( 400, 26, Language.Current.GetValue( "Tutorial_" + tutorial.ToString() ), delegate
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                Game.Instance.CurrentTutorial = new TutorialStep( tutorialForDelegate, tutorialForDelegate == TutorialType.Intermediate ? 1 : 0, 0 );
                // No server is started: a tutorial is played alone.
                Game.Instance.IsGameHostNonSim = true;
                Game.Instance.InLobby = true;
            } );
        }
        this.AddButton( 400, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
