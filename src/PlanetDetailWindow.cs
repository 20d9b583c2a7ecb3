using UnityEngine;

/// <summary>
/// Detail panel for the planet under the mouse on the galaxy map: its name, who holds it and its
/// notes.
/// </summary>
public class PlanetDetailWindow : AbstractZenmevelWindow
{
    public static PlanetDetailWindow Instance = new PlanetDetailWindow();

    private PlanetDetailWindow() : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        this.SetSize( 300, 100 );
    }

    public override void PerformPreGUILogic()
    {
        this.ShouldBeDrawnNextGUIFrame = Game.Instance != null && !Game.Instance.InLobby &&
            Game.Instance.RunStatus != RunStatus.NotYetStarted && Game.Instance.ShowGalaxyView &&
            Game.Instance.HoverPlanet != null && Game.Instance.HoverPlanet.KnownToHumans() &&
            !ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow();
    }

    protected override void SubclassCustomRender( UnityRenderer R, int WindowLeftX, int WindowTopY )
    {
        if ( Event.current.type != EventType.Repaint ) return;
        Planet planet = Game.Instance.HoverPlanet;
        if ( planet == null ) return;

        string text = planet.Name;
        if ( planet.ControllingPlayer >= 0 )
            text += "\n" + Game.Instance.players[planet.ControllingPlayer].Name;
        if ( planet.Notes != "" )
            text += "\n" + planet.Notes;
        int maxWidth = (int)this.Bounds.width - 10;
        R.DrawGUIText( text, WindowLeftX + 5, WindowTopY + 5, maxWidth, 10000f, ColorMath.White, FontType.MediumTooltip );
        this.SetHeight( R.MeasureGUIText( text, maxWidth, FontType.MediumTooltip ).Height + 10 );
        // Sits at the top-right corner of the screen; the position takes effect on the next frame.
        this.SetPosition( Game.Instance.ActualWidth - 10 - (int)this.Bounds.width, 10 );
    }
}
