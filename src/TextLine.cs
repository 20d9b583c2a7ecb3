using Zenmevel.Universal;
using System;
using UnityEngine;

/// <summary>
/// One line of text in a message log, tooltip or detail window: a descriptor that identifies the
/// kind of line, the text (DrawnText plus a changing AddedText), its font and colour, and its
/// measured size. Lines are measured when made; without a renderer (no UI) they stay unmeasured.
/// </summary>
public class TextLine
{
    public readonly string Descriptor;
    public string DrawnText;
    public string AddedText = "";
    public readonly FontType DrawnFontType;
    public Color InnerColor;
    /// <summary>
    /// Width at which the text wraps; 0 or less means none.
    /// </summary>
    public readonly int MaxWidth;
    public ZenmevelSize TextSize;
    public int LastActualWidth = 10000;

    public bool IsNew;
    public DateTime DisplayUntil;
    public bool IsDisplayUntilSet;
    public ZenmevelProcedureDelegate ClickDelegate;
    public ZenmevelProcedureDelegate MouseoverDelegate;

    /// <summary>
    /// For a line that stands for a unit type; purpose 1 is its cost line, drawn by the type itself.
    /// </summary>
    public readonly ForegroundUnitType UnitType;
    public readonly int UnitTypePurposeID;

    public TextLine( string Descriptor, string Text, FontType FontType, Color InnerColor )
        : this( Descriptor, Text, FontType, InnerColor, 0 )
    {
    }

    public TextLine( string Descriptor, string Text, FontType FontType, Color InnerColor, int MaxWidth )
    {
        this.Descriptor = Descriptor;
        this.DrawnText = Text;
        this.DrawnFontType = FontType;
        this.InnerColor = InnerColor;
        this.MaxWidth = MaxWidth;
        SetLastActualWidth();
    }

    public TextLine( ForegroundUnitType UnitType, int UnitTypePurposeID, Color InnerColor )
        : this( "", UnitTypePurposeID == 1 ? UnitType.GetCostLineAsString() : "", FontType.MediumTooltip, InnerColor, 0 )
    {
        this.UnitType = UnitType;
        this.UnitTypePurposeID = UnitTypePurposeID;
    }

    public void SetDrawnText( string Text )
    {
        this.DrawnText = Text;
        SetLastActualWidth();
    }

    /// <summary>
    /// Measures the full text (DrawnText plus AddedText) in its font.
    /// </summary>
    public void SetLastActualWidth()
    {
        if ( Game.Instance.renderer == null )
            return;
        this.TextSize = Game.Instance.renderer.MeasureGUIText( this.DrawnText + this.AddedText, this.MaxWidth, this.DrawnFontType );
        this.LastActualWidth = this.TextSize.Width;
    }

    public override string ToString()
    {
        return this.DrawnText + this.AddedText;
    }
}
