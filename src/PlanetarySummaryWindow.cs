/*
 * Draws the unit-type summaries of the viewed planet as an icon grid in the bottom-right corner.
 * Each frame PerformPreGUILogic decides whether the window is shown. SubclassPreRender then
 * reloads the items from Game.planetarySummary, sizes the grid to fit them and moves the window
 * into place. Mouseover hands the hovered entry to PlanetarySummaryItemDetailWindow.
 */
using System;
using UnityEngine;

/// <summary>
/// Bottom-right panel listing the unit types present on the viewed planet, as drawn by each
/// ShipTypeSummary. Hovering an entry shows it in PlanetarySummaryItemDetailWindow.
/// </summary>
public class PlanetarySummaryWindow : AbstractZenmevelWindow
{
    public static PlanetarySummaryWindow Instance = new PlanetarySummaryWindow();

    /// <summary>
    /// Icons are 40 pixels square and eight to a row, so the grid is 320 pixels wide.
    /// </summary>
    private const int ITEM_SIZE = 40;
    private const int ITEMS_PER_ROW = 8;

    /// <summary>
    /// Set once the player has moused over any entry; the tutorial waits for it.
    /// </summary>
    public bool HasHadMouseoverEvent = false;
    private ZenmevelButtonSetSelfRender buttonSet = null;

    private PlanetarySummaryWindow() : base( WindowOrderTier.Bottom )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.HasHadMouseoverEvent = false;
    }

    protected override void SubclassInit()
    {
        this.buttonSet = this.AddButtonSetSelfRender( ITEM_SIZE * ITEMS_PER_ROW, ITEM_SIZE, ITEM_SIZE, null, null );
        this.buttonSet.SetWidthPerItem( ITEM_SIZE );
        this.buttonSet.AlwaysShowScrollbar = false;
        this.buttonSet.NeverShowScrollbar = true;
        this.buttonSet.MouseoverCorrectionType = ZenmevelButtonSetSelfRenderMouseoverCorrectionType.ForPlanetarySummaryWindow;
        this.buttonSet.SetItemMouseoverDelegate( delegate( IBoundedSelfRenderer Item )
        {
            this.HasHadMouseoverEvent = true;
            // An entry that is not a ShipTypeSummary is passed on as null.
            PlanetarySummaryItemDetailWindow.Instance.Item = Item as ShipTypeSummary;
        } );
        this.SetFromControls();
    }

    public override void PerformPreGUILogic()
    {
        // The window is hidden in the lobby, before the run starts, in galaxy view, when the
        // planet has no unit types, and while a HUD-suppressing window is open.
        this.ShouldBeDrawnNextGUIFrame = Game.Instance != null && !Game.Instance.InLobby &&
            Game.Instance.RunStatus != RunStatus.NotYetStarted && !Game.Instance.ShowGalaxyView &&
            Game.planetarySummary != null && Game.planetarySummary.CurrentPlanetShipTypes.Count > 0 &&
            !ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow();
    }

    protected override bool SubclassPreRender()
    {
        if ( Game.planetarySummary == null )
            return false;
        this.buttonSet.SetItems( Game.planetarySummary.CurrentPlanetShipTypes );
        // Ceiling division with at least one row: 9 items give (9 + 7) / 8 = 2 rows, or 80 pixels;
        // 0 items still give one row.
        int rows = Math.Max( 1, ( this.buttonSet.GetItems().Count + ITEMS_PER_ROW - 1 ) / ITEMS_PER_ROW );
        this.buttonSet.SetHeight( rows * ITEM_SIZE );
        this.SetFromControls();
        // Keeps a 10-pixel margin from the right and bottom edges, using the bounds that
        // SetFromControls has just worked out.
        this.SetPosition( Game.Instance.ActualWidth - this.Bounds.width - 10, Game.Instance.ActualHeight - this.Bounds.height - 10 );
        return true;
    }
}
