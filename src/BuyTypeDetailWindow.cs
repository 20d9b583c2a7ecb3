/*
 * Draws the hover tooltip for a unit type on the buy panels and reference tabs, and during ship
 * placement for the unit being placed. A caller sets the item through Show; PerformPreGUILogic
 * decides each frame whether the window appears, and SubclassCustomRender consumes and clears the
 * item on every repaint, so the caller must call Show again each frame to keep it up. The text
 * lines are rebuilt only when one of the inputs held in the lastRendered fields changes. The
 * window then lays the lines out top to bottom, sets its height to fit them, and positions itself
 * for the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

public class BuyTypeDetailWindow : AbstractZenmevelWindow
{
    #region SubclassInternals
    #region SubclassVariables
    /// <summary>
    /// Private and written only through Show. It is cleared on every repaint, so a null here in
    /// PerformPreGUILogic means no caller asked for the tooltip since the last draw.
    /// </summary>
    private ForegroundUnitType Item = null;
    /// <summary>
    /// Stays -1 when there is no modular ship template; any other value adds a template description
    /// line to the tooltip.
    /// </summary>
    public int TemplateIndex = -1;
    public bool IsForShipPlacement = false;
    public bool ParentButtonIsEnabled = false;
    public bool AreAllButtonsDisabled = false;
    public bool IsNonStandardDisplay = false;

    //just for internal processing
    private List<TextLine> workingLines = new List<TextLine>();
    private List<TextLine> mouseOverLines = new List<TextLine>(); //persistent and reused to prevent GC

    //our control processing routines need to be containerized into a different function, as they're only processed at certain times
    private ForegroundUnitType lastRenderedItem = null;
    /// <summary>
    /// These lastRendered values hold the inputs the current mouseOverLines were built from. The
    /// lines are rebuilt only when at least one of them differs from this frame's inputs.
    /// </summary>
    private int lastRenderedTemplateIndex = -1;
    private bool lastRenderedIsForShipPlacement = false;
    private bool lastRenderedParentButtonIsEnabled = false;
    private bool lastRenderedAreAllButtonsDisabled = false;
    private bool lastRenderedForReferenceTab = false;
    private bool lastRenderedIsNonStandardDisplay = false;
    private string lastRenderedCannotPlaceReason = "";
    #endregion

    #region Window Life Cycle
    private BuyTypeDetailWindow()
        : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        this.Item = null;
        this.TemplateIndex = -1;
        this.IsForShipPlacement = false;
        this.ParentButtonIsEnabled = false;
        this.AreAllButtonsDisabled = false;
        this.IsNonStandardDisplay = false;

        //our internal processing
        this.workingLines.Clear();
        this.mouseOverLines.Clear();

        this.lastRenderedItem = null;
        this.lastRenderedTemplateIndex = -1;
        this.lastRenderedIsForShipPlacement = false;
        this.lastRenderedParentButtonIsEnabled = false;
        this.lastRenderedAreAllButtonsDisabled = false;
        this.lastRenderedForReferenceTab = false;
        this.lastRenderedIsNonStandardDisplay = false;
        this.lastRenderedCannotPlaceReason = "";
    }
    protected override void SubclassInit()
    {
        this.SetSize( 740, 300 );
    }
    public override void PerformPreGUILogic()
    {
        // This is reset every frame, so placement mode only lasts while the no-item branch below
        // keeps setting it.
        this.IsForShipPlacement = false;
        // The window is hidden in the lobby, before the run starts, in galaxy view, and while
        // exporting the unit chart. A HUD-suppressing window also hides it, unless the stats, unit
        // type selection or per-player controls window is open.
        if ( Game.Instance == null ||
            Game.Instance.InLobby ||
            Game.Instance.IsExportingUnitRelativeChart ||
            Game.Instance.RunStatus == RunStatus.NotYetStarted ||
            Game.Instance.ShowGalaxyView ||
            ( ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() &&
            !InGameStatsWindow.Instance.ShouldBeDrawnNextGUIFrame && !UnitTypeSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame &&
            !PerPlayerControlsWindow.Instance.ShouldBeDrawnNextGUIFrame ) )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else if ( this.Item == null )
        {
            // With no item requested, the tooltip appears only in ship placement mode, showing the
            // unit that is being placed.
            if ( Game.Instance.InputMode == InputMode.ShipPlacement )
            {
                this.ShouldBeDrawnNextGUIFrame = true;
                this.IsForShipPlacement = true; //don't draw the button set in this case
                this.IsNonStandardDisplay = false;
            }
            else
            {
                this.ShouldBeDrawnNextGUIFrame = false;
            }
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }
    protected override void SubclassCustomRender( UnityRenderer R, int WindowLeftX, int WindowTopY )
    {
        // Layout and drawing happen only on the repaint event, so each frame builds and positions
        // the tooltip just once.
        if ( Event.current.type != EventType.Repaint ) return;

        ForegroundUnitType itemToShow = null;
        string cannotPlaceReason = "";
        if ( this.IsForShipPlacement )
        {
            // The first placement's RightItem picks the unit type, which is used as an index into
            // the local player's UnitTypes. If that entry is null nothing is shown and the method
            // returns below.
            if ( Game.Instance.ShipPlacementConstructionTemplate != null &&
                Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count > 0 &&
                Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements[0].RightItem != ForegroundObjectType.None )
            {
                ForegroundObjectType objType = Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements[0].RightItem;
                Player localPlayer = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
                if ( localPlayer.UnitTypes[(int)objType] != null )
                    itemToShow = localPlayer.UnitTypes[(int)objType];
                cannotPlaceReason = Game.Instance.LastShipPlacementModeRedReason;
            }
        }
        else
        {
            itemToShow = this.Item;
        }
        // Clearing the item here means the tooltip shows for one frame per Show call. If it is not
        // called again, PerformPreGUILogic hides the window on the next frame.
        this.Item = null;

        if ( itemToShow == null ) return;

        // Ship placement and non-standard display count as a reference view as well. As a result
        // the name line gets no locked suffix, and the window is anchored at the bottom-right
        // corner.
        bool forReferenceTab = InGameStatsWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            UnitTypeSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            PerPlayerControlsWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            this.IsForShipPlacement ||
            this.IsNonStandardDisplay;

        // The cannot-place reason is compared as a string, so a new placement message rebuilds the
        // lines even when the item is unchanged.
        if ( this.lastRenderedItem != itemToShow ||
            this.lastRenderedTemplateIndex != this.TemplateIndex ||
            this.lastRenderedIsForShipPlacement != this.IsForShipPlacement ||
            this.lastRenderedParentButtonIsEnabled != this.ParentButtonIsEnabled ||
            this.lastRenderedAreAllButtonsDisabled != this.AreAllButtonsDisabled ||
            this.lastRenderedForReferenceTab != forReferenceTab ||
            this.lastRenderedIsNonStandardDisplay != this.IsNonStandardDisplay ||
            this.lastRenderedCannotPlaceReason != cannotPlaceReason )
        {
            this.lastRenderedItem = itemToShow;
            this.lastRenderedTemplateIndex = this.TemplateIndex;
            this.lastRenderedIsForShipPlacement = this.IsForShipPlacement;
            this.lastRenderedParentButtonIsEnabled = this.ParentButtonIsEnabled;
            this.lastRenderedAreAllButtonsDisabled = this.AreAllButtonsDisabled;
            this.lastRenderedForReferenceTab = forReferenceTab;
            this.lastRenderedIsNonStandardDisplay = this.IsNonStandardDisplay;
            this.lastRenderedCannotPlaceReason = cannotPlaceReason;

            List<ForegroundObject> selectedObjs = Game.Instance.selectedObjs;
            this.mouseOverLines.Clear();
            this.workingLines = itemToShow.GetTextLines( R, UnitTypeTextLinesType.Buy, Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) );

            // Extra lines added here carry the descriptor "tmp", which marks them so the placement
            // filter and the trailing cleanup below can recognise them.
            if ( itemToShow.Immutable.CanAutoPlaceAtPlanet )
            {
                this.workingLines.Add( new TextLine( "tmp", Language.CtrlClickBuild1 + itemToShow.Immutable.TypeName + Language.CtrlClickBuild2, FontType.MediumTooltip, ColorMath.TemplateColor ) );
            }
            if ( this.TemplateIndex != -1 )
            {
                ModularShipTemplate template = ModularShipTemplate.GetModuleTemplateObjectFromTemplateIndex( itemToShow, this.TemplateIndex );
                if ( template != null )
                {
                    this.workingLines.Add( new TextLine( "tmp", Language.ModularShipTemplate + ": " + template.DisplayName + "\n" + template.Description, FontType.MediumTooltip, ColorMath.TemplateColor ) );
                }
            }
            // The red reason line is added only while placement is flagged red and a reason string
            // exists. An empty reason adds nothing.
            if ( this.IsForShipPlacement && Game.Instance.LastShipPlacementModeRed && cannotPlaceReason != "" )
                this.workingLines.Add( new TextLine( "tmp", Language.CannotPlace + cannotPlaceReason, FontType.MediumTooltip, ColorMath.DarkRed ) );

            foreach ( TextLine line in this.workingLines )
            {
                // Only the name line ("Nm") is changed. Its AddedText becomes a ships-in-service
                // count, an empty string, or a locked notice.
                if ( line.Descriptor != "Nm" ) continue;

                if ( this.ParentButtonIsEnabled )
                {
                    bool showShipsInService = true;
                    // Whether the local player's cap is used depends only on the first selected
                    // object's flag. With no selection the other branches decide.
                    bool useLocalPlayerShipCap = selectedObjs != null && selectedObjs.Count > 0 &&
                        selectedObjs[0].UnitData.Immutable.NeedToDisplayLocalPlayerShipCapOnBuyUI;
                    int shipsInService;
                    if ( useLocalPlayerShipCap )
                        shipsInService = itemToShow.ShipCapUsedByLocalPlayer_NonSimOnly;
                    else if ( itemToShow.Player == null )
                    {
                        // A type with no owning player shows no count at all. A player with a
                        // negative number still shows a count, fixed at 0.
                        shipsInService = 0;
                        showShipsInService = false;
                    }
                    else if ( itemToShow.Player.Number < 0 )
                        shipsInService = 0;
                    else if ( itemToShow.Immutable.HumanPerPlanetShipCap > 0 && Game.Instance.LocalCurrentPlanetNonSim != null )
                        shipsInService = Game.Instance.LocalCurrentPlanetNonSim.GetNumberOfHumanPerPlanetCapUnitsOfThisTypeAndPlayer( itemToShow.Immutable.Type, itemToShow.PlayerNumber );
                    else
                        shipsInService = itemToShow.ShipCapUsed;

                    // For a capped type the text reads as the count, ShipsInService1, the
                    // effective cap, then ShipsInService2; for example 3, then the separator, then
                    // 10. For an uncapped type it is the bare count followed by ShipsInService2.
                    // The leading spaces push this text to the right along the name.
                    if ( showShipsInService )
                        line.AddedText = "                    (" +
                            ( itemToShow.Immutable.UsesShipCap ?
                                string.Concat( shipsInService, Language.ShipsInService1, itemToShow.GetEffectiveShipCap( null, false ) ) :
                                shipsInService.ToString() ) +
                            Language.ShipsInService2;
                }
                else if ( forReferenceTab || this.AreAllButtonsDisabled )
                {
                    // On reference views, or when all buttons are disabled, the name line is left
                    // with no suffix.
                    line.AddedText = "";
                }
                else
                {
                    line.AddedText = Language.Locked;
                    // Hero module types with a prerequisite tech that has a cost above 0 add that
                    // cost to the locked text, using the localized LockedSuffixForHeroModuleCost
                    // format.
                    if ( SpecialModuleTypeExtensionMethods.GetIsHeroType( itemToShow.Immutable.SpecialModuleType ) && itemToShow.Immutable.Prerequisite != TechType.None )
                    {
                        Tech prerequisite = DatabaseContent.TechPrototypes[(int)itemToShow.Immutable.Prerequisite];
                        if ( prerequisite.PurchaseCost > 0 )
                            line.AddedText = line.AddedText + " " + string.Format( Language.Current.GetValue( "LockedSuffixForHeroModuleCost" ), prerequisite.PurchaseCost );
                    }
                }
            }

            foreach ( TextLine line in this.workingLines )
            {
                // In placement mode only the name line and the "tmp" notes are kept. Every other
                // stat line is dropped.
                if ( this.IsForShipPlacement && line.Descriptor != "Nm" && line.Descriptor != "tmp" )
                    continue; //only the name and the extra notes when placing
                this.mouseOverLines.Add( line );
            }

            // After the copy, consecutive "tmp" lines are removed from the end of workingLines.
            // mouseOverLines keeps its own references to them. The removal stops at the first line
            // that is not "tmp".
            while ( this.workingLines.Count > 0 && this.workingLines[this.workingLines.Count - 1].Descriptor == "tmp" )
                this.workingLines.RemoveAt( this.workingLines.Count - 1 );
        }

        //now that we've done all of our processing logic, draw it
        int topYOffset = 5;

        // This holds the height of the last measured line, which is reused as the step for cost
        // lines drawn by RenderCostLine.
        int heightOfPrevLine = 0;

        string drawnText;
        bool needsSpecialCostDrawing;

        int innerBorderSize = 5;

        int calculatedHeight = 0;

        foreach ( TextLine line in mouseOverLines )
        {
            drawnText = line.DrawnText + line.AddedText;
            // Cost lines (purpose 1 with an effective cost line) are drawn by the unit type itself
            // at the current position, and then any DrawnText plus AddedText is drawn at the same
            // spot.
            needsSpecialCostDrawing = line.UnitTypePurposeID == 1 && line.UnitType != null && line.UnitType.GetEffectiveHasCostLine();

            if ( needsSpecialCostDrawing )
            {
                line.UnitType.RenderCostLine( Game.Instance.renderer, WindowLeftX + innerBorderSize, WindowTopY + topYOffset, Game.Instance.selectedObjs );
            }

            int maxWidth = (int)this.Bounds.width - (innerBorderSize * 2);

            Game.Instance.renderer.DrawGUIText( drawnText, WindowLeftX + innerBorderSize, WindowTopY + topYOffset, maxWidth, 10000f, line.InnerColor, FontType.MediumTooltip );

            if ( needsSpecialCostDrawing )
            {
                // A cost line is not measured. The offset advances by the previous line's height
                // instead, and that height is 0 if the cost line comes first.
                topYOffset += heightOfPrevLine;
            }
            else
            {
                heightOfPrevLine = Game.Instance.renderer.MeasureGUIText( drawnText, maxWidth, FontType.MediumTooltip ).Height;
                topYOffset += heightOfPrevLine;
            }
        }

        // The final offset includes the 5 px top margin. For example, two measured lines of 20 px
        // each give a window height of 45.
        calculatedHeight = topYOffset;

        //set our height so it'll fit, but make sure to call this only after the lines above
        this.SetHeight( calculatedHeight );

        if ( forReferenceTab )
        {
            // Anchored 10 px from the bottom-right corner. On a 1920x1080 screen a 740x300 window
            // lands at (1170, 770). The position takes effect on the next frame.
            this.SetPosition( Game.Instance.ActualWidth - 10 - (int)this.Bounds.width, Game.Instance.ActualHeight - 10 - (int)this.Bounds.height ); //sets it up for the next frame
        }
        else
        {
            // The window starts 10 px above the screen bottom. Any visible Global, BuyOrTech or
            // BuyQueue button window whose top minus 15 is higher lifts it. For example, a bar at
            // y 900 gives yPos 885, so a 300 px tall tooltip is placed at y 585, x 10.
            float yPos = Game.Instance.ActualHeight - 10;
            foreach ( GameButtonWindow window in GameButtonWindow.Instances )
            {
                if ( !window.ShouldBeDrawnNextGUIFrame ) continue;

                switch ( window.GameButtonCategory )
                {
                    case GameButtonCategory.Global:
                    case GameButtonCategory.BuyOrTech:
                    case GameButtonCategory.BuyQueue:
                        if ( window.Bounds.yMin - 15f < yPos )
                            yPos = window.Bounds.yMin - 15f;
                        break;
                    default:
                        break; //don't care about anything else, since it's Top related; they'll get the top and the query window will get the middle
                }
            }
            this.SetPosition( 10f, yPos - (int)this.Bounds.height ); //sets it up for the next frame
        }
    }
    #endregion
    #endregion
    #region SubclassExternals
    #region PublicMethods
    //the responsibility for this derives from the button above, hover or not he invokes this
    public void Show( ForegroundUnitType Item, bool IsNonStandardDisplay )
    {
        // Must be called on every frame that the tooltip should stay visible, because the render
        // step clears Item after using it.
        this.Item = Item;
        this.IsNonStandardDisplay = IsNonStandardDisplay;
    }
    #endregion
    #region Singleton
    //the main singleton of this class that nearly everything else works off of
    public static BuyTypeDetailWindow Instance = new BuyTypeDetailWindow();
    #endregion
    #endregion
}
