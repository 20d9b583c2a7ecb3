using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detail panel for the tech under the mouse: its name, whether it can be unlocked, and the unit
/// type it unlocks. The fields are set each frame by the hovered tech button and cleared after each
/// draw, so the panel only stays open while the button keeps setting them.
/// </summary>
public class TechTypeDetailWindow : AbstractZenmevelWindow
{
    public static TechTypeDetailWindow Instance = new TechTypeDetailWindow();

    public ForegroundUnitType Item = null;
    public Tech Tech = null;
    public bool ParentButtonIsEnabled = false;
    public bool IsAlreadyUnlocked = false;
    public bool IsShipDesignHack = false;

    private readonly List<TextLine> mouseOverLines = new List<TextLine>();

    private TechTypeDetailWindow() : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Item = null;
        this.Tech = null;
        this.mouseOverLines.Clear();
    }

    protected override void SubclassInit()
    {
        this.SetSize( 740, 300 );
    }

    public override void PerformPreGUILogic()
    {
        this.ShouldBeDrawnNextGUIFrame = Game.Instance != null && !Game.Instance.InLobby &&
            Game.Instance.RunStatus != RunStatus.NotYetStarted && this.Tech != null;
    }

    protected override void SubclassCustomRender( UnityRenderer R, int WindowLeftX, int WindowTopY )
    {
        if ( Event.current.type != EventType.Repaint ) return;
        if ( this.Tech == null ) return;

        this.mouseOverLines.Clear();
        this.mouseOverLines.Add( new TextLine( "Nm", this.Tech.NameFull, FontType.MediumTooltip, ColorMath.White ) );
        if ( this.IsAlreadyUnlocked )
            this.mouseOverLines.Add( new TextLine( "", Language.Current.GetValue( "TechAlreadyUnlocked" ), FontType.MediumTooltip, ColorMath.LightGreen ) );
        else if ( !this.ParentButtonIsEnabled )
            this.mouseOverLines.Add( new TextLine( "", Language.Locked, FontType.MediumTooltip, ColorMath.LightRed ) );
        if ( this.IsShipDesignHack )
            this.mouseOverLines.Add( new TextLine( "", Language.Current.GetValue( "TechIsShipDesignHack" ), FontType.MediumTooltip, ColorMath.LightYellow ) );
        if ( this.Item != null )
            this.mouseOverLines.AddRange( this.Item.GetTextLines( R, UnitTypeTextLinesType.Normal, Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) );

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
        // Anchored to the bottom-right corner; the position takes effect on the next frame.
        this.SetPosition( Game.Instance.ActualWidth - 10 - (int)this.Bounds.width, Game.Instance.ActualHeight - 10 - (int)this.Bounds.height );

        this.Item = null;
        this.Tech = null;
    }
}
