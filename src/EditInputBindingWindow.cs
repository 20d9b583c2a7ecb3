/// <summary>
/// Waits for the next key pressed, which InputBindings makes the new key of the binding being
/// edited; then the bindings menu comes back.
/// </summary>
public class EditInputBindingWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The one shared instance; Show is how it is opened, since the constructor is private.
    /// </summary>
    public static EditInputBindingWindow Instance = new EditInputBindingWindow();

    private ZenmevelLabel bindingLabel = null;

    private EditInputBindingWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "EditInputBinding" );
        this.bindingLabel = this.AddLabel( 400, 40, "" );
        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "ClearInputBinding" ), delegate
        {
            // Sets the key to None and saves the settings straight away. Clearing
            // BindingBeingEdited is what makes SubclassPreRender close this window and bring the
            // bindings menu back.
            InputBindings.BindingBeingEdited.Key = UnityEngine.KeyCode.None;
            InputBindings.BindingBeingEdited = null;
            Game.Instance.GameSettings.SaveToDisk();
        } );
        this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            // Cancel only drops the binding being edited: its key stays as it was and nothing is
            // saved. SubclassPreRender then swaps the menus back.
            InputBindings.BindingBeingEdited = null;
        } );
        this.EndRow();
        this.SetFromControls();
    }

    public void Show( InputBindings.InputKeyBinding Binding )
    {
        // PreShow runs first on a window that has not been set up yet, because bindingLabel stays
        // null until SubclassInit creates it.
        if ( !this.HasInitialized )
            this.PreShow();
        this.bindingLabel.SetText( KeyBindData.GetDataForBind( Binding.Bind ).Name + ": " + Binding.GetHumanReadableDescription() + "\n" + Language.Current.GetValue( "PressNewKey" ) );
        // Setting this keeps the window open, because SubclassPreRender closes the window whenever
        // the value is null.
        InputBindings.BindingBeingEdited = Binding;
        InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool SubclassPreRender()
    {
        // InputBindings clears the binding being edited once the key is taken.
        if ( InputBindings.BindingBeingEdited == null )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            return false;
        }
        // Reached only while a binding is still waiting for a key; the window is centered again on
        // every frame it is drawn.
        this.CenterWindow();
        return true;
    }
}
