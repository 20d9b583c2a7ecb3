using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detail panel for the planetary summary entry under the mouse: the unit type's text lines and
/// how many of it are on the planet. Item is set each frame by the hovered entry and cleared after
/// each draw.
/// </summary>
public class PlanetarySummaryItemDetailWindow : AbstractZenmevelWindow
{
    public static PlanetarySummaryItemDetailWindow Instance = new PlanetarySummaryItemDetailWindow();

    public ShipTypeSummary Item = null;
    /// <summary>
    /// The entry drawn last, which the summary leaves unhighlighted.
    /// </summary>
    public ShipTypeSummary lastRenderedSummaryItem = null;
    private readonly List<TextLine> mouseOverLines = new List<TextLine>();

    private PlanetarySummaryItemDetailWindow() : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Item = null;
        this.lastRenderedSummaryItem = null;
        this.mouseOverLines.Clear();
    }

    protected override void SubclassInit()
    {
        this.SetSize( 400, 300 );
    }

    public override void PerformPreGUILogic()
    {
        this.ShouldBeDrawnNextGUIFrame = PlanetarySummaryWindow.Instance.ShouldBeDrawnNextGUIFrame && this.Item != null && this.Item.LocalPlayerUnitData != null;
    }

    protected override void SubclassCustomRender( UnityRenderer R, int WindowLeftX, int WindowTopY )
    {
        if ( Event.current.type != EventType.Repaint ) return;
        if ( this.Item == null || this.Item.LocalPlayerUnitData == null ) return;

        this.lastRenderedSummaryItem = this.Item;
        this.mouseOverLines.Clear();
        this.mouseOverLines.AddRange( this.Item.LocalPlayerUnitData.GetTextLines( R, UnitTypeTextLinesType.Normal, Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) );
        this.mouseOverLines.Add( new TextLine( "", Language.Current.GetValue( "PlanetarySummary_Mine" ) + " " + this.Item.TotalMy + "   " +
            Language.Current.GetValue( "PlanetarySummary_Allied" ) + " " + this.Item.TotalAllies + "   " +
            Language.Current.GetValue( "PlanetarySummary_Enemy" ) + " " + this.Item.TotalEnemy, FontType.MediumTooltip, ColorMath.White ) );

        int innerBorderSize = 5;
        int topYOffset = 5;
        int maxWidth = (int)this.Bounds.width - ( innerBorderSize * 2 );
        foreach ( TextLine line in this.mouseOverLines )
        {
            string drawnText = line.DrawnText + line.AddedText;
            R.DrawGUIText( drawnText, WindowLeftX + innerBorderSize, WindowTopY + topYOffset, maxWidth, 10000f, line.InnerColor, FontType.MediumTooltip );
            topYOffset += R.MeasureGUIText( drawnText, maxWidth, FontType.MediumTooltip ).Height;
        }
        this.SetHeight( topYOffset );
        // Sits just above the planetary summary; the position takes effect on the next frame.
        this.SetPosition( PlanetarySummaryWindow.Instance.Bounds.xMax - this.Bounds.width, PlanetarySummaryWindow.Instance.Bounds.y - this.Bounds.height - 15 );
        this.Item = null;
    }
}
