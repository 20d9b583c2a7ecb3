/// <summary>
/// Edits the notes of a planet. Saving sends the text as a game command, so every player gets it.
/// </summary>
public class PlanetNotesWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The one shared window; the private constructor means no other instance is made.
    /// </summary>
    public static PlanetNotesWindow Instance = new PlanetNotesWindow();

    /// <summary>
    /// Set by Show; SubclassPreShow and the Save button both read it, so Show must run before the
    /// window is drawn.
    /// </summary>
    private Planet planet = null;
    private ZenmevelTextbox notesTextbox = null;

    private PlanetNotesWindow() : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // A new game drops the planet left over from the previous one.
        this.planet = null;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "PlanetNotes" );
        this.notesTextbox = this.AddTextbox( 500, 26, "" );
        this.BeginRow();
        this.AddButton( 248, 26, Language.Current.GetValue( "Save" ), delegate
        {
            GameCommand command = GameCommand.Create( GameCommandType.SetPlanetNotes, false );
            // The notes travel GZip-compressed, together with the planet number; this only
            // requests the command and does not change planet.Notes itself.
            command.Fill( this.planet.PlanetNumber, Compressor.CompressStringGZip( this.notesTextbox.GetText(), false ) );
            Game.Instance.RequestGameCommand( command );
            // The window closes right after the request, without waiting for the command to be
            // carried out.
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.AddButton( 248, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
        this.SetFromControls();
    }

    public void Show( Planet Planet )
    {
        this.planet = Planet;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override void SubclassPreShow()
    {
        this.ToolbarText = Language.Current.GetValue( "PlanetNotes" ) + ": " + this.planet.Name;
        // Fills the textbox from the planet's stored notes, so Cancel can simply hide the window
        // and its edits are dropped.
        this.notesTextbox.SetText( this.planet.Notes );
        this.notesTextbox.SetAsActiveTextbox();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }
}
