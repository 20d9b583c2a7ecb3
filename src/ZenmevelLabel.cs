using System;
using UnityEngine;

/// <summary>
/// Static text, an optional texture under it and an optional box style behind both. With
/// UseScrolling, text taller than the label scrolls.
/// </summary>
public class ZenmevelLabel : AbstractZenmevelControl
{
    private string text = "";
    private FontType font = FontType.LightNormal;
    private Texture2D texture = null;
    public int TextureOffsetX = 0;
    public int TextureOffsetY = 0;
    public Color InnerColor = ColorMath.AlmostWhite;
    public GUIStyle CustomBoxStyle = null;
    /// <summary>
    /// Centers the text both ways within the label.
    /// </summary>
    public bool CenterText = false;
    /// <summary>
    /// Zero or less means AutosizeToText does not wrap.
    /// </summary>
    public int MaximumWidthForAutosizeToText = 0;
    public bool UseScrolling = false;
    public bool ScrollToBottomOnNextDraw = false;
    private Vector2 scrollPosition;

    public void SetText( string NewText )
    {
        this.text = NewText;
    }

    public void SetText( string NewText, FontType Font )
    {
        this.text = NewText;
        this.font = Font;
    }

    public string GetText()
    {
        return this.text;
    }

    public void SetTexture( Texture2D NewTexture )
    {
        this.texture = NewTexture;
    }

    public Texture2D GetTexture()
    {
        return this.texture;
    }

    /// <summary>
    /// Resizes the label to its text, wrapping at MaximumWidthForAutosizeToText when that is set.
    /// </summary>
    public void AutosizeToText()
    {
        ZenmevelSize size = this.MaximumWidthForAutosizeToText > 0 ?
            ZenmevelGUIManager.Instance.MeasureTextViaRenderer( this.text, this.font, this.MaximumWidthForAutosizeToText ) :
            ZenmevelGUIManager.Instance.MeasureTextViaRenderer( this.text, this.font );
        this.childBounds.width = size.Width;
        this.childBounds.height = size.Height;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect bounds = this.GetBounds( ParentBounds );
        if ( this.CustomBoxStyle != null )
            GUI.Box( bounds, "", this.CustomBoxStyle );
        if ( this.texture != null && Game.IsLastOnGUICallBeforeActualRepaint )
            Game.Instance.renderer.DrawGUITexture( this.texture, bounds.x + this.TextureOffsetX, bounds.y + this.TextureOffsetY );
        if ( this.UseScrolling )
        {
            // The scrollbar takes 20 pixels of the width; the text wraps in what is left.
            ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer( this.text, this.font, (int)bounds.width - 20 );
            Rect viewRect = new Rect( 0, 0, bounds.width - 20, Math.Max( size.Height, bounds.height ) );
            if ( this.ScrollToBottomOnNextDraw )
            {
                this.scrollPosition = new Vector2( 0, viewRect.height );
                this.ScrollToBottomOnNextDraw = false;
            }
            this.scrollPosition = GUI.BeginScrollView( bounds, this.scrollPosition, viewRect, false, true );
            ZenmevelGUIManager.Instance.DrawTextViaRenderer( viewRect, this.text, this.font, false, false, this.InnerColor );
            GUI.EndScrollView();
        }
        else if ( !string.IsNullOrEmpty( this.text ) )
            ZenmevelGUIManager.Instance.DrawTextViaRenderer( bounds, this.text, this.font, this.CenterText, this.CenterText, this.InnerColor );
        this.TryMouseoverEvent( bounds, MousePositionFromTopLeft );
    }
}
