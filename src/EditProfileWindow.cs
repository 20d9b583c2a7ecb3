/*
 * The window is built once in SubclassInit, and Show then points it at a profile and asks for it
 * to be drawn next frame. SubclassPreShow copies that profile into the controls, so Show must run
 * before the window appears. Save writes the edited values straight back into the same profile
 * object. It also stores the settings, and both buttons hand drawing back to ProfileMenu.
 */
using UnityEngine;

/// <summary>
/// Edits a player profile's name and preferred colour. A new profile is added to the settings on
/// Save; either button goes back to the profile menu.
/// </summary>
public class EditProfileWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance, since the constructor is private; callers reach the window through
    /// Instance.Show.
    /// </summary>
    public static EditProfileWindow Instance = new EditProfileWindow();

    private PlayerProfile profile = null;
    private ZenmevelTextbox nameTextbox = null;
    private ZenmevelSingleSelectDropdown<Color> colorSelect = null;

    private EditProfileWindow() : base( WindowOrderTier.Bottom )
    {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "EditProfile" );
        this.BeginRow();
        this.AddLabel( 120, 20, Language.Current.GetValue( "PlayerName" ) );
        // Starts empty, because SubclassPreShow fills it from the profile each time the window is
        // shown.
        this.nameTextbox = this.AddTextbox( 250, 26, "" );
        this.nameTextbox.ValidationType = ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT;
        this.EndRow();
        this.BeginRow();
        this.AddLabel( 120, 20, Language.Current.GetValue( "PlayerColor" ) );
        // Offers Player.AvailableColors, and each entry is drawn as a solid colour square made by
        // ColorMath for that colour.
        this.colorSelect = this.AddSingleSelect<Color>( 25, 26, Player.AvailableColors, null,
            ( Color Item, bool IsForExpandedList ) => ColorMath.GetSolidColorTexture_SideLength16_Alpha1( Item ) );
        this.colorSelect.InternalContentDrawingOffsetX = 3;
        this.colorSelect.InternalContentDrawingOffsetY = 3;
        this.EndRow();
        this.BeginRow();
        this.AddButton( 120, 26, Language.Current.GetValue( "Cancel" ), delegate
        {
            this.Close();
        } );
        this.AddButton( 120, 26, Language.Current.GetValue( "Save" ), delegate
        {
            // A profile needs a name; without one the window stays open.
            if ( this.nameTextbox.GetText().Trim() == "" )
                return;
            // The trimmed text is stored, so "  Ann " is saved as "Ann".
            this.profile.PlayerName = this.nameTextbox.GetText().Trim();
            // With nothing selected, the profile keeps its previous PreferredColor.
            if ( this.colorSelect.HasSelectedItem() )
                this.profile.PreferredColor = this.colorSelect.GetSelectedItem();
            // Editing a profile already in the list changes it in place, and this check keeps it
            // from being added a second time.
            if ( !Game.Instance.GameSettings.PlayerProfiles.Contains( this.profile ) )
                Game.Instance.GameSettings.PlayerProfiles.Add( this.profile );
            // Saves every setting, not just this profile.
            Game.Instance.GameSettings.SaveToDisk();
            this.Close();
        } );
        this.EndRow();
        this.SetFromControls();
    }

    public void Show( PlayerProfile Profile )
    {
        // This is the object SubclassPreShow reads and Save writes into.
        this.profile = Profile;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override void SubclassPreShow()
    {
        this.nameTextbox.SetText( this.profile.PlayerName );
        this.nameTextbox.SetAsActiveTextbox();
        // Selects the profile's stored colour in the dropdown, so Save keeps it when the user
        // picks nothing else.
        this.colorSelect.SetSelectedItem( this.profile.PreferredColor );
    }

    protected override bool SubclassPreRender()
    {
        // Runs before every render, so the window stays centred even if the screen size changes.
        this.CenterWindow();
        return true;
    }

    private void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        ProfileMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }
}
