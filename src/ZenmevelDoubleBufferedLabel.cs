using UnityEngine;

/// <summary>
/// A label whose text is written into Buffer before each draw and taken out again by the draw,
/// so text that changes every frame allocates no new strings while it stays the same.
/// </summary>
public class ZenmevelDoubleBufferedLabel : AbstractZenmevelControl
{
    public readonly ZenmevelCharacterDoubleBuffer Buffer = new ZenmevelCharacterDoubleBuffer();
    public Color InnerColor = ColorMath.AlmostWhite;
    private readonly FontType font;
    private readonly bool centerText;

    public ZenmevelDoubleBufferedLabel( FontType Font, bool CenterText )
    {
        this.font = Font;
        this.centerText = CenterText;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect bounds = this.GetBounds( ParentBounds );
        string text = this.Buffer.GetStringAndResetForNextUpdate();
        if ( text.Length > 0 )
            ZenmevelGUIManager.Instance.DrawTextViaRenderer( bounds, text, this.font, this.centerText, this.centerText, this.InnerColor );
        this.TryMouseoverEvent( bounds, MousePositionFromTopLeft );
    }
}
