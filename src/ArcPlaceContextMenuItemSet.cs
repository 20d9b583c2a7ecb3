/*
 * Builds the context menu for placing a formation of the currently chosen unit type, and turns two
 * clicked world points plus a ship count, a line count and a packing toggle into the game's ship
 * placement template. CheckOutsideMouseDownEvent takes the first click as the destination and the
 * second as the point on the circle, then rebuilds the template; HandleKeyBind changes the counts
 * or the toggle and rebuilds it too. Refresh reads the same settings and window points, compares
 * them with snapshots from its previous call, and rebuilds the explanation and menu items only
 * when something differs. A forced Refresh has to come first, because it sets the unit type that a
 * template rebuild reads.
 */
using System;
using System.Collections.Generic;

public class ArcPlaceContextMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
    /// <summary>
    /// Unit type whose placements are generated; set from the local player's unit types during a
    /// forced Refresh and read by RecalculateConstructionTemplate for both the spacing radius and
    /// the type stored in each placement.
    /// </summary>
    public ForegroundUnitType DataOfUnitBeingPlaced = null;

    /// <summary>
    /// Single shared instance with a private constructor, so the counts and the toggle below carry
    /// over from one opening of the menu to the next.
    /// </summary>
    public static readonly ArcPlaceContextMenuItemSet Instance = new ArcPlaceContextMenuItemSet();
    private ArcPlaceContextMenuItemSet()
    {
        this.InputContext = InputContext.ContextMenu_ArcPlace;
    }

    /// <summary>
    /// Current formation settings, changed by HandleKeyBind, which keeps both counts within 1 to
    /// 9999.
    /// </summary>
    private int shipsToPlace = 10, linesToPlace = 1;
    private bool packItIn = false, last_packItIn = false;
    /// <summary>
    /// Snapshots of the settings and the two window points as of the previous Refresh; a non-forced
    /// Refresh compares against them to decide whether the menu must be rebuilt.
    /// </summary>
    private int last_shipsToPlace = 10, last_linesToPlace = 1;
    private ZenmevelPoint last_point1 = ZenmevelPoint.ZeroZeroInstance, last_point2 = ZenmevelPoint.ZeroZeroInstance;

    public override bool Refresh(bool ForceFullRefresh)
    {
        List<ForegroundObject> selectedObjects = Game.Instance.selectedObjs;
        // With nothing selected the menu is emptied and true is returned, so PopulateButtonSet
        // clears the buttons as well.
        if (selectedObjects == null || selectedObjects.Count == 0)
        {
            this.MenuItems.Clear();
            return true;
        }

		bool changed;
        // A full refresh restarts placement: both window points go back to ZeroZeroInstance with
        // their markers drawn, and the unit type is read from the first entry of the default
        // single-placement template.
        if (ForceFullRefresh)
        {
            changed = true;
            ContextMenuWindow.Instance.ShouldDrawDestination = true;
            ContextMenuWindow.Instance.DestinationPoint = ZenmevelPoint.ZeroZeroInstance;
            ContextMenuWindow.Instance.ShouldDrawArcRadius = true;
            ContextMenuWindow.Instance.PointOnCircle = ZenmevelPoint.ZeroZeroInstance;
            ConstructionTemplate template = Game.Instance.ShipPlacementConstructionTemplate;
            // Only the default single-placement template with at least one entry supplies a unit
            // type; any other template, or a None type in that entry, leaves the menu empty.
            if (template != null && template == Game.Instance.DefaultSinglePlacementConstructionTemplate && template.UnitPlacements.Count > 0)
            {
                ForegroundObjectType fot = template.UnitPlacements[0].RightItem;
                if (fot == ForegroundObjectType.None)
                {
                    this.MenuItems.Clear();
                    return true;
                }
                Player currentPlayingPlayer = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                // The type enum's integer value is the index into the UI player's UnitTypes table.
                this.DataOfUnitBeingPlaced = currentPlayingPlayer.UnitTypes[(int)fot];
            }
            else
            {
                this.MenuItems.Clear();
                return true;
            }
        }
        else
        {
            // Outside a full refresh, any difference between the current counts, the toggle or
            // either window point and the snapshots counts as a change.
            changed = (this.last_shipsToPlace != this.shipsToPlace || this.last_linesToPlace != this.linesToPlace || this.last_packItIn != this.packItIn)
                    || (this.last_point1 != ContextMenuWindow.Instance.DestinationPoint) || (this.last_point2 != ContextMenuWindow.Instance.PointOnCircle);
        }
        // Snapshots are taken on every call, forced or not, so the next call compares against this
        // one rather than against the last rebuild.
        this.last_shipsToPlace = this.shipsToPlace;
        this.last_linesToPlace = this.linesToPlace;
        this.last_packItIn = this.packItIn;
        this.last_point1 = ContextMenuWindow.Instance.DestinationPoint;
        this.last_point2 = ContextMenuWindow.Instance.PointOnCircle;

        if ( changed )
        {
            // The explanation follows the placement steps: an empty destination asks for the
            // centre, then an empty point on the circle asks for that point, and once both are set
            // it asks for the quantity.
            ExplanationBuffer.Clear();
            if (Mat.IsPointEmpty(ContextMenuWindow.Instance.DestinationPoint))
            {
                ExplanationBuffer.Add(Language.Current.GetValue("ArcPlaceExplanation_1_SetCircleCenter"));
            }
            else if ( Mat.IsPointEmpty( ContextMenuWindow.Instance.PointOnCircle ))
            {
                ExplanationBuffer.Add(Language.Current.GetValue("ArcPlaceExplanation_2_SetPointOnCircle"));
            } else {
                ExplanationBuffer.Add(Language.Current.GetValue("ArcPlaceExplanation_3_SpecifyQuantity"));
            }

            this.MenuItems.Clear();

            // Each counter item pairs an increase and a decrease bind and shows the current value
            // after its label, e.g. the ships label followed by 10 at the start.
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_ArcPlace_IncreaseShipsToPlace, KeyBind.ContextMenu_ArcPlace_DecreaseShipsToPlace, Language.Current.GetValue("ArcPlace_ShipsToPlace") + this.shipsToPlace));
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_ArcPlace_IncreaseLinesToPlace, KeyBind.ContextMenu_ArcPlace_DecreaseLinesToPlace, Language.Current.GetValue("ArcPlace_LinesToPlace") + this.linesToPlace));
            // A leading asterisk marks packing as switched on.
            this.MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_ArcPlace_TogglePackItIn, (this.packItIn ? "*" : "") + KeyBindData.GetDataForBind(KeyBind.ContextMenu_ArcPlace_TogglePackItIn).Name));
            // Back returns to the generic top-level selection menu.
            this.MenuItems.Add(new SwitchMenuContextMenuItem(GenericForegroundObjectTopLevelContextMenuItemSet.Instance, Language.Current.GetValue("ContextMenu_Back")));
            return true;
        }
        else
        {
            // False tells PopulateButtonSet that the items are unchanged, so the buttons stay as
            // they are unless the refresh was forced.
            return false;
        }
    }

    public override ContextMenuCheckOutsideMouseDownEventResultType CheckOutsideMouseDownEvent(ClickType ClickType)
    {
        // Two-click sequence: while the destination is being set, the click's world point becomes
        // the destination and the window moves on to waiting for the point on the circle.
        if (ContextMenuWindow.Instance.IsSettingDestination)
        {
            ContextMenuWindow.Instance.DestinationPoint = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
            ContextMenuWindow.Instance.IsSettingDestination = false;
            ContextMenuWindow.Instance.IsSettingPointOnCircle = true;
            return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
        }
        else if (ContextMenuWindow.Instance.IsSettingPointOnCircle)
        {
            // The second click fixes the point on the circle and rebuilds the template at once,
            // then both waiting flags are cleared.
            ContextMenuWindow.Instance.PointOnCircle = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
            RecalculateConstructionTemplate();
            ContextMenuWindow.Instance.IsSettingDestination = false;
            ContextMenuWindow.Instance.IsSettingPointOnCircle = false;
            return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
        }
        else
        {
            // A click outside either step clears both flags and reports no result.
            ContextMenuWindow.Instance.IsSettingDestination = false;
            ContextMenuWindow.Instance.IsSettingPointOnCircle = false;
            return ContextMenuCheckOutsideMouseDownEventResultType.EventHadNoResult;
        }
    }

    private void RecalculateConstructionTemplate()
    {
        // Nothing is rebuilt until both points are set and differ, since two identical points give
        // no direction for the line; the current template then stays as it was.
        if (Mat.IsPointEmpty(ContextMenuWindow.Instance.DestinationPoint))
            return;
        if (Mat.IsPointEmpty(ContextMenuWindow.Instance.PointOnCircle))
            return;
        if (ContextMenuWindow.Instance.DestinationPoint.X == ContextMenuWindow.Instance.PointOnCircle.X &&
            ContextMenuWindow.Instance.DestinationPoint.Y == ContextMenuWindow.Instance.PointOnCircle.Y)
            return;

        ZenmevelPoint highPrecisionP1;
        highPrecisionP1.X = ContextMenuWindow.Instance.DestinationPoint.X;
        highPrecisionP1.Y = ContextMenuWindow.Instance.DestinationPoint.Y;

        ZenmevelPoint highPrecisionP2;
        highPrecisionP2.X = ContextMenuWindow.Instance.PointOnCircle.X;
        highPrecisionP2.Y = ContextMenuWindow.Instance.PointOnCircle.Y;

        List<ZenmevelPoint> pointsInFirstLine = new List<ZenmevelPoint>();
        int actualLoneUnitRadius = this.DataOfUnitBeingPlaced.Immutable.LoneUnitRadius;
        FInt intermediaryMultFactor = FInt.FromParts(1, 0);
        FInt spacingPerShip = actualLoneUnitRadius * intermediaryMultFactor; //don't do this multiply all at once.  First part gets the expression into an FInt, then the second part will do the actual multiply.  If you do it all at once, you get an int, and we didn't want that.
        // Neighbouring ships sit twice the lone-unit radius apart, e.g. a radius of 15 gives 30.
        FInt distanceBetweenShips = spacingPerShip * 2;
        // Fills the list along the line from the destination towards the point on the circle,
        // using the ship count, that spacing and the packing toggle.
        ShapeMoveFunctions.FillListWithPointsOnLine_NonSim(pointsInFirstLine, highPrecisionP1, highPrecisionP2, this.shipsToPlace, distanceBetweenShips, this.packItIn);

        if (pointsInFirstLine.Count > 0)
        {
            //now wrap it into the number of lines specified
            //start by separating it out into more sequences:
            ZenmevelPoint average;
            // Midpoint of the first line's end points, taken before any extra lines are appended;
            // every point is later shifted by it, so the template is laid out relative to the
            // middle of the first line.
            average.X = (pointsInFirstLine[0].X + pointsInFirstLine[pointsInFirstLine.Count - 1].X) / 2;
            average.Y = (pointsInFirstLine[0].Y + pointsInFirstLine[pointsInFirstLine.Count - 1].Y) / 2;

            // Count of the first line alone; bounding the copy loop by it makes each new line a
            // copy of the first line only, while the live Count would keep growing with the points
            // being appended.
            int startingIndex = pointsInFirstLine.Count;

            //to move it 90 degrees from the line, we use the opposite for what they use
            int xChangeForGettingPerpendicularToPreviousLines;
            int yChangeForGettingPerpendicularToPreviousLines;
            // With a single point there is no step to rotate, so a sideways step of twice the ship
            // spacing is used instead, e.g. a spacing of 30 gives 60 and the extra lines stack 60
            // apart along Y.
            if (pointsInFirstLine.Count == 1)
            {
                //it would be easier to define it as they do normally, but then we'd get a weird behavior of always placing the single ship at left corners
                xChangeForGettingPerpendicularToPreviousLines = (distanceBetweenShips * 2).GetNearestIntPreferringHigher();
                yChangeForGettingPerpendicularToPreviousLines = 0;
            }
            else
            {
                // Otherwise the step between the first two points gives the line's direction and
                // spacing.
                xChangeForGettingPerpendicularToPreviousLines = pointsInFirstLine[1].X - pointsInFirstLine[0].X;
                yChangeForGettingPerpendicularToPreviousLines = pointsInFirstLine[1].Y - pointsInFirstLine[0].Y;
            }

            //first, loop through each new line we need to add.
            //this loops 0 times if we need just the original line
            for (int lineIndex = 1; lineIndex < this.linesToPlace; lineIndex++)
            {
                // Offsets grow every two lines and alternate sides: line indexes 1, 2, 3, 4 give
                // multipliers -1, 1, -2, 2.
                int multForCurrentLine = (lineIndex - 1) / 2 + 1; //+1 in there because we start with 1, since we don't need to move the first line
                if (lineIndex % 2 == 1)
                {
                    //on odd lines we invert the multiplier, so the added lines alternate between the two sides of the first line
                    multForCurrentLine = -multForCurrentLine;
                }
                ZenmevelPoint adjustmentThisLine;
                // Rotating the step (dx, dy) to (dy, -dx) gives a perpendicular offset of the same
                // length; e.g. a step of (30, 0) with multiplier -1 shifts the copy by (0, 30).
                adjustmentThisLine.X = yChangeForGettingPerpendicularToPreviousLines * multForCurrentLine;
                adjustmentThisLine.Y = -xChangeForGettingPerpendicularToPreviousLines * multForCurrentLine;

                for (int pointIndex = 0; pointIndex < startingIndex; pointIndex++)
                {
                    ZenmevelPoint existingThroughList = pointsInFirstLine[pointIndex];
                    pointsInFirstLine.Add(ZenmevelPoint.Create(existingThroughList.X + adjustmentThisLine.X, existingThroughList.Y + adjustmentThisLine.Y));
                }
            }

            //now, adjust ALL the points
            for (int i = 0; i < pointsInFirstLine.Count; i++)
            {
                // ZenmevelPoint is a struct, so the shifted copy has to be stored back; changing
                // the copy alone would leave the list untouched.
                ZenmevelPoint pointInFirstLine = pointsInFirstLine[i];
                pointInFirstLine.X -= average.X;
                pointInFirstLine.Y -= average.Y;
                pointsInFirstLine[i] = pointInFirstLine; //modify it within the list
            }
        }

        // The game's template is replaced by a new one holding one placement per point with the
        // unit's type; if the line fill yielded no points it is replaced by an empty one.
        Game.Instance.ShipPlacementConstructionTemplate = new ConstructionTemplate();
        foreach (ZenmevelPoint XY in pointsInFirstLine)
        {
            Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements.Add( new RefPair<ZenmevelPoint, ForegroundObjectType>( XY, this.DataOfUnitBeingPlaced.Immutable.Type ));
        }
    }

    public void HandleKeyBind( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.ContextMenu_ArcPlace_IncreaseShipsToPlace:
            case KeyBind.ContextMenu_ArcPlace_DecreaseShipsToPlace:
                // Step size is 1, times 10 and/or 5 while the modifier binds are active, so both
                // together give 50; e.g. 10 ships decreased with both held gives -40, which is
                // clamped to 1.
                int plusOrMinusVal = 1;
                if (Game.Instance.ActiveKeyBinds[(int)KeyBind.MetaIncreasedEffectBy10])
                    plusOrMinusVal *= 10;
                if (Game.Instance.ActiveKeyBinds[(int)KeyBind.MetaIncreasedEffectBy5])
                    plusOrMinusVal *= 5;
                if (Bind == KeyBind.ContextMenu_ArcPlace_DecreaseShipsToPlace)
                     plusOrMinusVal = -plusOrMinusVal;
                shipsToPlace += plusOrMinusVal;
                if (shipsToPlace < 1)
                    shipsToPlace = 1;
                if (shipsToPlace > 9999)
                    shipsToPlace = 9999;
                // Rebuilt straight away so the template follows the new count; the menu label
                // catches up when Refresh sees the count differ from its snapshot.
                RecalculateConstructionTemplate();
                break;
            case KeyBind.ContextMenu_ArcPlace_IncreaseLinesToPlace:
            case KeyBind.ContextMenu_ArcPlace_DecreaseLinesToPlace:
                // Lines change by exactly one per press, within the same 1 to 9999 bounds.
                int plusOrMinus = 1;
                if (Bind == KeyBind.ContextMenu_ArcPlace_DecreaseLinesToPlace)
                    plusOrMinus = -plusOrMinus;
                linesToPlace += plusOrMinus;
                if (linesToPlace < 1)
                    linesToPlace = 1;
                if (linesToPlace > 9999)
                    linesToPlace = 9999;
                RecalculateConstructionTemplate();
                break;
            case KeyBind.ContextMenu_ArcPlace_TogglePackItIn:
                // Flipping packing also rebuilds the template, which passes the flag on to the
                // line fill.
                this.packItIn = !this.packItIn;
                RecalculateConstructionTemplate();
                break;
        }
    }
}
