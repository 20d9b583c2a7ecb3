using UnityEngine;

/// <summary>
/// A clickable button. Its click delegate is queued with ZenmevelGUIManager and runs after the
/// whole GUI pass is drawn.
/// </summary>
public class ZenmevelButton : AbstractZenmevelControl
{
    private string text = "";
    private readonly ZenmevelButtonClickDelegate clickDelegate;
    /// <summary>
    /// Null draws the skin's plain button.
    /// </summary>
    public GUIStyle Style = null;
    public Color TextColor = ColorMath.AlmostWhite;
    /// <summary>
    /// Drawn over the button, scaled to it.
    /// </summary>
    public GameImage OverlayImage = null;

    public ZenmevelButton( string Text, ZenmevelButtonClickDelegate ClickDelegate )
    {
        this.text = Text;
        this.clickDelegate = ClickDelegate;
    }

    public void SetText( string NewText )
    {
        this.text = NewText;
    }

    public string GetText()
    {
        return this.text;
    }

    public void RevertTextColorToDefault()
    {
        this.TextColor = ColorMath.AlmostWhite;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect bounds = this.GetBounds( ParentBounds );
        bool clicked = this.Style == null ? GUI.Button( bounds, "" ) : GUI.Button( bounds, "", this.Style );
        if ( clicked && this.IsEnabled && this.clickDelegate != null )
            ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( this.clickDelegate );
        if ( this.OverlayImage != null )
            Game.Instance.renderer.DrawGUIImage( this.OverlayImage, bounds );
        if ( !string.IsNullOrEmpty( this.text ) )
            ZenmevelGUIManager.Instance.DrawTextViaRenderer( bounds, this.text, FontType.LightNormal, true, true, this.TextColor );
        this.TryMouseoverEvent( bounds, MousePositionFromTopLeft );
    }
}
