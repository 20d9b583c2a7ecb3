using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Detail panel for a bonus ship chosen in the lobby; it is shown only while the lobby options
/// window is shown, and is drawn at that window's top-left corner.
/// </summary>
public class BonusShipTypeDetailWindow : AbstractZenmevelWindow
{
    #region SubclassInternals
    #region SubclassVariables
    public ForegroundObject BonusShipPrototype = null;
    private List<TextLine> mouseOverLines = new List<TextLine>(); //persistent and reused to prevent GC

    //our control processing routines need to be containerized into a different function, as they're only processed at certain times
    private ForegroundObject lastRenderedBonusShipPrototype = null;
    #endregion

    #region Window Life Cycle
    private BonusShipTypeDetailWindow()
        : base( WindowOrderTier.Top )
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        this.BonusShipPrototype = null;
        this.mouseOverLines.Clear();
        this.lastRenderedBonusShipPrototype = null;
    }
    protected override void SubclassInit()
    {
        this.SetSize( 740, 300 );
    }
    public override void PerformPreGUILogic()
    {
        // Hidden outside the lobby, when no prototype is set, or when the lobby options window
        // itself is hidden.
        if ( Game.Instance == null ||
            !Game.Instance.InLobby ||
            this.BonusShipPrototype == null ||
            !LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }
    #endregion

    #region Render Event
    protected override void SubclassCustomRender( UnityRenderer R, int WindowLeftX, int WindowTopY )
    {
        // Layout and drawing happen only on the repaint pass, so the text is not drawn twice per
        // frame by layout events.
        if ( Event.current.type != EventType.Repaint ) return;

        if ( this.BonusShipPrototype == null ) return; //no prototype for now

        // Lines are rebuilt only when the prototype changes. The last-rendered field is never
        // assigned here, so as written the rebuild runs on every repaint.
        if ( this.lastRenderedBonusShipPrototype != this.BonusShipPrototype )
        {
            List<TextLine> workingLines = this.BonusShipPrototype.UnitData.GetTextLines( Game.Instance.renderer, UnitTypeTextLinesType.Normal, null );
            this.mouseOverLines.Clear();
            foreach ( TextLine line in workingLines )
            {
                // Lines with the "St" and "Wr" descriptors are left out of this panel.
                if ( line.Descriptor == "St" || line.Descriptor == "Wr" ) continue;
                this.mouseOverLines.Add( line );
            }
        }

        //now that we've done all of our processing logic, draw it

        int topYOffset = 5;

        int innerBorderSize = 5;

        int calculatedHeight = 0;

        string drawnText;

        foreach ( TextLine line in mouseOverLines )
        {
            // Purpose 1 marks the cost line, which is shown as the unit type's cost string instead
            // of its stored text.
            if ( line.UnitTypePurposeID == 1 )
                drawnText = line.UnitType.GetCostLineAsString();
            else
                drawnText = line.DrawnText + line.AddedText;
            int maxWidth = (int)this.Bounds.width - ( innerBorderSize * 2 );
            Game.Instance.renderer.DrawGUIText( drawnText, WindowLeftX + innerBorderSize, WindowTopY + topYOffset, maxWidth, 10000f, line.InnerColor, FontType.MediumTooltip );

            ZenmevelSize textSize = Game.Instance.renderer.MeasureGUIText( drawnText, maxWidth, FontType.MediumTooltip );

            // Each line advances by its measured wrapped height, so the window grows to fit. For
            // example, three lines of 20, 40 and 20 pixels under the 5 pixel top margin give a
            // height of 85.
            topYOffset += textSize.Height;
        }

        calculatedHeight = topYOffset;

        //set our height so it'll fit, but make sure to call this only after the lines above
        this.SetHeight( calculatedHeight );

        // The position set here takes effect on the next frame, after the height above is known.
        this.SetPosition( LobbyOptions.Instance.Bounds.xMin, LobbyOptions.Instance.Bounds.yMin ); //sets it up for the next frame

        // Make sure the window is on the screen
        if ( this.Bounds.yMin + this.Bounds.height > Game.Instance.ActualHeight )
        {
            this.SetY( Game.Instance.ActualHeight - (int)this.Bounds.height );
        }
    }
    #endregion
    #endregion
    #region SubclassExternals

    //the main singleton of this class that nearly everything else works off of
    public static BonusShipTypeDetailWindow Instance = new BonusShipTypeDetailWindow();
    #endregion
}
