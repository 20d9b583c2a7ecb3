/*
 * Singleton context-menu page for ordering the selected ships to move, with options for group,
 * formation, stance, queued, right-click-as-execute, remembered modes and an arc mode. Arc mode
 * targets a circle center, a radius and a number of degrees. HandleKeyBind flips these flags or
 * the degrees. Refresh compares every option with its Last copy and rebuilds the items only when
 * something differs. CheckOutsideMouseDownEvent turns world clicks into the destination and
 * point-on-circle, both stored in ContextMenuWindow. For caught right clicks it also calls
 * IssueSpecialMoveOrder, which reads those shared points and flags and sends one game command.
 */
using System.Collections.Generic;
using System.Text;

public class SpecialMoveContextMenuItemSet : ContextMenuItemSet<ContextMenuItem>
{
    public static readonly SpecialMoveContextMenuItemSet Instance = new SpecialMoveContextMenuItemSet();
    /// <summary>
    /// HandleKeyBind steps DegreesOfArc by 30 and clamps it between MIN_DEGREES and MAX_DEGREES.
    /// </summary>
    public const int DEGREES_OF_ARC_INCREMENT = 30;
    public const int MAX_DEGREES = 360;
    public const int MIN_DEGREES = 30;


    public bool IsGroupMove = false;
    public bool IsFormationMove = false;
    public bool IsAttackMove = false;
    public bool IsFreeRoamingDefenderMove = false;
    public bool IsQueuedMove = false;
    /// <summary>
    /// Right-click catching is stored separately for normal and arc mode: off by default for normal
    /// moves, on for arc moves. The IsCatchingRightClicks property chooses between them.
    /// </summary>
    private bool IsCatchingRightClicks_Move = false;
    private bool IsCatchingRightClicks_ArcMove = true;
    /// <summary>
    /// When true, a forced Refresh keeps the current mode flags instead of reloading them from the
    /// selected ships.
    /// </summary>
    public bool IsRememberingModes = false;

    /// <summary>
    /// Arc mode hides the set-destination, formation, execute and right-click-toggle items and
    /// shows the degrees and filled-arc items.
    /// </summary>
    public bool IsArcMoveEnabled = false;
    public int DegreesOfArc = 360;
    public bool IsFilledArc = false;


    /// <summary>
    /// Snapshot of the previous Refresh, used only to detect changes.
    /// </summary>
    private bool LastIsGroupMove = false;
    private bool LastIsFormationMove = false;
    private bool LastIsAttackMove = false;
    private bool LastIsFreeRoamingDefenderMove = false;
    private bool LastIsQueuedMove = false;
    private bool LastIsCatchingRightClicks = false;
    private bool LastIsRememberingModes = false;

    private bool LastIsArcMoveEnabled = false;
    private int LastDegreesOfArc = 360;
    private bool LastIsFilledArc = false;
    private ZenmevelPoint LastPointOnCircle = ZenmevelPoint.ZeroZeroInstance;
    public bool LastIsSettingPointOnCircle = false;

    /// <summary>
    /// Private constructor, so Instance is the only object of this class.
    /// </summary>
    private SpecialMoveContextMenuItemSet()
    {
        this.InputContext = InputContext.ContextMenu_SpecialMove;
    }
    public override bool Refresh(bool ForceFullRefresh)
    {
        // With no selection the menu is emptied, and true is returned to report a change.
        List<ForegroundObject> SelectedShips = Game.Instance.selectedObjs;
        if (SelectedShips == null || SelectedShips.Count == 0)
        {
            MenuItems.Clear();
            return true;
        }



        bool HasChanged;
        // A forced refresh always rebuilds. It also resets both window points to ZeroZeroInstance,
        // the same value used to clear them after an arc order.
        if (ForceFullRefresh)
        {
            HasChanged = true;
            ContextMenuWindow.Instance.ShouldDrawDestination = true;
            ContextMenuWindow.Instance.DestinationPoint = ZenmevelPoint.ZeroZeroInstance;
            ContextMenuWindow.Instance.ShouldDrawArcRadius = true;
            ContextMenuWindow.Instance.PointOnCircle = ZenmevelPoint.ZeroZeroInstance;
            // SetMoveFlagsFromSelectedShips writes the four mode flags through out parameters.
            if (!IsRememberingModes)
                Game.Instance.SetMoveFlagsFromSelectedShips(out IsGroupMove, out IsFormationMove, out IsAttackMove, out IsFreeRoamingDefenderMove);
        }
        else
        {
            // Window state is compared too, so picking the point on the circle or starting to pick
            // it updates the explanation text.
            HasChanged = LastIsGroupMove != IsGroupMove
                        || LastIsFormationMove != IsFormationMove
                        || LastIsAttackMove != IsAttackMove
                        || LastIsFreeRoamingDefenderMove != IsFreeRoamingDefenderMove
                        || LastIsQueuedMove != IsQueuedMove
                        || LastIsCatchingRightClicks != IsCatchingRightClicks
                        || LastIsRememberingModes != IsRememberingModes
                        || LastIsArcMoveEnabled != IsArcMoveEnabled
                        || LastDegreesOfArc != DegreesOfArc
                        || LastIsFilledArc != IsFilledArc
                        || LastPointOnCircle != ContextMenuWindow.Instance.PointOnCircle
                        || LastIsSettingPointOnCircle != ContextMenuWindow.Instance.IsSettingPointOnCircle
                        ;
        }

        // The snapshot is taken on every call, changed or not, so the next call compares against
        // the current state.
        LastIsGroupMove = IsGroupMove;
        LastIsFormationMove = IsFormationMove;
        LastIsAttackMove = IsAttackMove;
        LastIsFreeRoamingDefenderMove = IsFreeRoamingDefenderMove;
        LastIsQueuedMove = IsQueuedMove;
        LastIsCatchingRightClicks = IsCatchingRightClicks;
        LastIsRememberingModes = IsRememberingModes;
        LastIsArcMoveEnabled = IsArcMoveEnabled;
        LastDegreesOfArc = DegreesOfArc;
        LastIsFilledArc = IsFilledArc;
        LastPointOnCircle = ContextMenuWindow.Instance.PointOnCircle;
        LastIsSettingPointOnCircle = ContextMenuWindow.Instance.IsSettingPointOnCircle;

        if (HasChanged)
        {
            if (IsArcMoveEnabled)
            {
                // Arc-mode explanation walks the user through two steps: first set the circle
                // center, then set a point on the circle. Once both are set, or outside arc mode,
                // a single space is written.
                if (Mat.IsPointEmpty(ContextMenuWindow.Instance.DestinationPoint)) ExplanationBuffer.Add(Language.Current.GetValue("ArcMoveExplanation_1_SetCircleCenter"));
                else if (Mat.IsPointEmpty(ContextMenuWindow.Instance.PointOnCircle)) ExplanationBuffer.Add(Language.Current.GetValue("ArcMoveExplanation_2_SetPointOnCircle"));
                else ExplanationBuffer.Add(' ');
            }
            else
                ExplanationBuffer.Add(' ');


            // Items are rebuilt from scratch each time. A leading "*" marks an option that is on.
            MenuItems.Clear();

            if (!IsArcMoveEnabled) MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_SetDestination, Language.Current.GetValue("ContextMenu_SetDestination")));
            if (IsArcMoveEnabled)
            {
                // Left click raises the arc and right click lowers it. Example: with DegreesOfArc
                // 90, the label is the localized text followed by "90".
                MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_IncreaseDegreesOfArc, KeyBind.ContextMenu_Move_DecreaseDegreesOfArc, Language.Current.GetValue("ArcMove_DegreesOfArc") + DegreesOfArc));
                MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleIsFilledArc, (IsFilledArc ? "*" : "") + KeyBindData.GetDataForBind(KeyBind.ContextMenu_Move_ToggleIsFilledArc).Name));
            }
            MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleGroupMove, (IsGroupMove ? "*" : "") + Language.Current.GetValue("ContextMenu_GroupMove")));
            if (!IsArcMoveEnabled)
            {
                MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleFormationMove, (IsFormationMove ? "*" : "") + Language.Current.GetValue("ContextMenu_FormationMove")));
            }
            // The label is chosen in the same order as the stance code sent in
            // IssueSpecialMoveOrder: free-roaming defender (2), then attack (1), otherwise fire
            // while moving (0).
            MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleMoveStance, Language.Current.GetValue(IsFreeRoamingDefenderMove ? "ContextMenu_FreeRoamingDefenderMove" : IsAttackMove ? "ContextMenu_AttackMove" : "ContextMenu_FireWhileMoving")));
            MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleQueuedMove, (IsQueuedMove ? "*" : "") + Language.Current.GetValue("ContextMenu_QueuedMove")));
            if (!IsArcMoveEnabled) MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_Execute, Language.Current.GetValue("ContextMenu_Execute")));
            if (!IsArcMoveEnabled) MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleTreatRightClickAsShiftExecute, (IsCatchingRightClicks ? "*" : "") + KeyBindData.GetDataForBind(KeyBind.ContextMenu_Move_ToggleTreatRightClickAsShiftExecute).Name));
            MenuItems.Add(new KeyBindContextMenuItem(KeyBind.ContextMenu_Move_ToggleRememberModes, (IsRememberingModes ? "*" : "") + KeyBindData.GetDataForBind(KeyBind.ContextMenu_Move_ToggleRememberModes).Name));
            MenuItems.Add(new SwitchMenuContextMenuItem(GenericForegroundObjectTopLevelContextMenuItemSet.Instance, Language.Current.GetValue("ContextMenu_Back")));

            return true;
        }

        // False means the existing items are still correct.
        return false;
    }

    public override ContextMenuCheckOutsideMouseDownEventResultType CheckOutsideMouseDownEvent(ClickType ClickType)
    {
        ContextMenuCheckOutsideMouseDownEventResultType Result = ContextMenuCheckOutsideMouseDownEventResultType.EventHadNoResult;

        // A left click stores the clicked world point into whichever point is being picked. The
        // menu stays open.
        if (ClickType == ClickType.Left)
        {
            if (ContextMenuWindow.Instance.IsSettingDestination)
            {
                ContextMenuWindow.Instance.DestinationPoint = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
                ContextMenuWindow.Instance.IsSettingDestination = false;
                return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
            }


            if (ContextMenuWindow.Instance.IsSettingPointOnCircle)
            {
                ContextMenuWindow.Instance.PointOnCircle = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
                ContextMenuWindow.Instance.IsSettingPointOnCircle = false;
                return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
            }
        }
        else if (ClickType == ClickType.Right)
        {
            // In normal mode a caught right click sets the destination and orders at once. In arc
            // mode the first right click sets the center and starts picking the point on the
            // circle. The second right click sets that point, orders, and then clears both points
            // for the next arc.
            if (IsCatchingRightClicks)
            {
                // The first branch runs in normal mode, or in arc mode while no center is set yet.
                if (!IsArcMoveEnabled || Mat.IsPointEmpty(ContextMenuWindow.Instance.DestinationPoint))
                {
                    ContextMenuWindow.Instance.DestinationPoint = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
                    ContextMenuWindow.Instance.IsSettingDestination = false;
                    if (!IsArcMoveEnabled)
                    {
                        IssueSpecialMoveOrder();
                        return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldTryToCloseContextMenu;
                    }
                    else
                    {
                        ContextMenuWindow.Instance.IsSettingPointOnCircle = true;
                        return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
                    }
                }
                else
                {
                    ContextMenuWindow.Instance.PointOnCircle = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
                    ContextMenuWindow.Instance.IsSettingDestination = false;
                    ContextMenuWindow.Instance.IsSettingPointOnCircle = false;
                    IssueSpecialMoveOrder();
                    ContextMenuWindow.Instance.PointOnCircle = ZenmevelPoint.ZeroZeroInstance;
                    ContextMenuWindow.Instance.DestinationPoint = ZenmevelPoint.ZeroZeroInstance;
                    return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldTryToCloseContextMenu;
                }
            }

            // Without catching, a right click cancels a pending pick and leaves the menu open.
            if (ContextMenuWindow.Instance.IsSettingDestination)
            {
                ContextMenuWindow.Instance.IsSettingDestination = false;
                return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
            }

            if (ContextMenuWindow.Instance.IsSettingPointOnCircle)
            {
                ContextMenuWindow.Instance.IsSettingPointOnCircle = false;
                return ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu;
            }
        }



        // Still EventHadNoResult when no branch above handled the click.
        return Result;
    }

    public void IssueSpecialMoveOrder()
    {
        // Does nothing without a destination, or in arc mode without a point on the circle or with
        // that point equal to the center (radius zero).
        if (Mat.IsPointEmpty(ContextMenuWindow.Instance.DestinationPoint)) return;
        if (IsArcMoveEnabled)
        {
            if (Mat.IsPointEmpty(ContextMenuWindow.Instance.PointOnCircle)) return;
            if (ContextMenuWindow.Instance.DestinationPoint.X == ContextMenuWindow.Instance.PointOnCircle.X
                && ContextMenuWindow.Instance.DestinationPoint.Y == ContextMenuWindow.Instance.PointOnCircle.Y) return;
        }

        StringBuilder sb = new StringBuilder();
        int shipsIssued = 0;
        int shipsNotIssued = 0;
        // Instance is this same object, so this reads the field. The copy is passed by ref and may
        // be changed by the call.
        bool IsGroupMove = Instance.IsGroupMove;
        Game.Instance.GetSelectedShipsAsCommaDelimitedFGObjectNumberList(sb, ref shipsIssued, ref shipsNotIssued,
                                                                         false, false, ref IsGroupMove);

        // Ship counts are kept only when the local group flag is still true after the call;
        // otherwise both are sent as zero.
        if (!IsGroupMove)
        {
            shipsIssued = 0;
            shipsNotIssued = 0;
        }

        // An empty list means no ship numbers were written, so no command is sent.
        if (sb.Length > 0)
        {
            GameCommand gameCommand;

            if (IsArcMoveEnabled)
            {
                // The radius is the distance from the center to the point on the circle, e.g.
                // center (0,0) and point (100,0) give 100. The start angle is that point's
                // direction from the center, in degrees.
                int RadiusOfArc = Mat.DistanceBetweenPoints(ContextMenuWindow.Instance.DestinationPoint, ContextMenuWindow.Instance.PointOnCircle);
                int StartAngleOfArc = Mat.AngleBetweenPointsDegrees(ContextMenuWindow.Instance.DestinationPoint, ContextMenuWindow.Instance.PointOnCircle).IntValue;
                gameCommand = GameCommand.Create(GameCommandType.ArcMove, false);
                // Arguments: ship list, center X and Y, stance code 2/1/0, queued 1/0, the two
                // ship counts, 0, radius, start angle, degrees, and filled 1/0.
                gameCommand.Fill(sb,
                                 ContextMenuWindow.Instance.DestinationPoint.X,
                                 ContextMenuWindow.Instance.DestinationPoint.Y,
                                 IsFreeRoamingDefenderMove ? 2 : IsAttackMove ? 1 : 0,
                                 IsQueuedMove ? 1 : 0,
                                 shipsIssued,
                                 shipsNotIssued,
                                 0,
                                 RadiusOfArc,
                                 StartAngleOfArc,
                                 DegreesOfArc,
                                 IsFilledArc ? 1 : 0);
            }
            else if (Instance.IsFormationMove)
            {
                gameCommand = GameCommand.Create(GameCommandType.SetFormation, false);
                // Same leading arguments as a plain move, with a trailing 1.
                gameCommand.Fill(sb,
                                 ContextMenuWindow.Instance.DestinationPoint.X,
                                 ContextMenuWindow.Instance.DestinationPoint.Y,
                                 Instance.IsFreeRoamingDefenderMove ? 2 : Instance.IsAttackMove ? 1 : 0,
                                 Instance.IsQueuedMove ? 1 : 0,
                                 shipsIssued,
                                 shipsNotIssued,
                                 1);
            }
            else
            {
                gameCommand = GameCommand.Create(GameCommandType.SetMoveDestination, false);
                gameCommand.Fill(sb,
                                 ContextMenuWindow.Instance.DestinationPoint.X,
                                 ContextMenuWindow.Instance.DestinationPoint.Y,
                                 Instance.IsFreeRoamingDefenderMove ? 2 : Instance.IsAttackMove ? 1 : 0,
                                 Instance.IsQueuedMove ? 1 : 0,
                                 shipsIssued,
                                 shipsNotIssued);
            }
            Game.Instance.RequestGameCommand(gameCommand);
        }
    }

    /// <summary>
    /// Toggling changes only the flag for the current mode. Example: in arc mode, true becomes
    /// false, and the normal-mode flag keeps its value.
    /// </summary>
    public bool IsCatchingRightClicks
    {
        get
        {
            if (IsArcMoveEnabled) return IsCatchingRightClicks_ArcMove;
            return IsCatchingRightClicks_Move;
        }
        set
        {
            if (IsArcMoveEnabled) IsCatchingRightClicks_ArcMove = value;
            else IsCatchingRightClicks_Move = value; 
        }
    }
    /// <summary>
    /// Changes made here reach the menu on the next Refresh, through the Last comparison.
    /// </summary>
    public void HandleKeyBind(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.ContextMenu_Move_SetDestination:
                ContextMenuWindow.Instance.IsSettingDestination = !ContextMenuWindow.Instance.IsSettingDestination;
                ContextMenuWindow.Instance.IsSettingPointOnCircle = false;
                break;
            case KeyBind.ContextMenu_Move_ToggleGroupMove:
                IsGroupMove = !IsGroupMove;
                break;
            case KeyBind.ContextMenu_Move_ToggleFormationMove:
                IsFormationMove = !IsFormationMove;
                break;
            case KeyBind.ContextMenu_Move_ToggleMoveStance:
                // Stance cycles fire-while-moving (both false) → attack → free-roaming defender →
                // fire-while-moving.
                if (!IsAttackMove) { if (!IsFreeRoamingDefenderMove) IsAttackMove = true; else IsFreeRoamingDefenderMove = false; }
                else { IsAttackMove = false; IsFreeRoamingDefenderMove = true; }


                break;
            case KeyBind.ContextMenu_Move_ToggleQueuedMove:
                IsQueuedMove = !IsQueuedMove;
                break;
            case KeyBind.ContextMenu_Move_Execute:
                IssueSpecialMoveOrder();
                break;
            case KeyBind.ContextMenu_Move_ToggleTreatRightClickAsShiftExecute:
                IsCatchingRightClicks = !IsCatchingRightClicks;
                break;
            case KeyBind.ContextMenu_Move_ToggleRememberModes:
                IsRememberingModes = !IsRememberingModes;
                break;



            // Arc binds are ignored outside arc mode. Example: 360 + 30 clamps to 360, and 30 − 30
            // clamps to 30, so from the start value of 360 the degrees stay multiples of 30 from
            // 30 to 360.
            case KeyBind.ContextMenu_Move_IncreaseDegreesOfArc:
                if (!IsArcMoveEnabled) return;
                DegreesOfArc += 30;
                if (DegreesOfArc > MAX_DEGREES) DegreesOfArc = MAX_DEGREES;
                break;
            case KeyBind.ContextMenu_Move_DecreaseDegreesOfArc:
                if (!IsArcMoveEnabled) return;
                DegreesOfArc -= 30;
                if (DegreesOfArc < MIN_DEGREES) DegreesOfArc = MIN_DEGREES;
                break;
            case KeyBind.ContextMenu_Move_ToggleIsFilledArc:
                if (!IsArcMoveEnabled) return;
                IsFilledArc = !IsFilledArc;
                break;


            case KeyBind.ContextMenu_Move_ToggleIsSettingPointOnCircle:
                if (!IsArcMoveEnabled) return;
                ContextMenuWindow.Instance.IsSettingPointOnCircle = !ContextMenuWindow.Instance.IsSettingPointOnCircle;
                ContextMenuWindow.Instance.IsSettingDestination = false;
                break;
        }
    }
}
