/*
 * Shows a hover panel describing the foreground object under the cursor, rebuilt and redrawn every
 * GUI frame. PerformPreGUILogic decides whether the panel shows at all. SubclassCustomRender then
 * gathers the unit type's text lines, adds addendum lines and a status suffix on the name line,
 * builds a summary of health, damage and movement, and sends a damage range and optional debug
 * text to the shared tooltip. It sets the window height from the laid-out lines, and
 * SubclassPreRender pins the window to the bottom-left corner using that height. The line list
 * returned by GetTextLines is changed in place: an energy line is inserted before drawing and
 * removed afterwards, and the name line's AddedText is rewritten each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipDetailWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so all callers go through this field.
    /// </summary>
    public static ShipDetailWindow Instance = new ShipDetailWindow();
    private static readonly Dictionary<ForegroundUnitType, int> workingCountByUnitType = new Dictionary<ForegroundUnitType, int>();
    /// <summary>
    /// Reused list that holds only the cloaked-enemy notice. It is cleared and refilled on every
    /// frame that needs it, so no entries carry over between frames.
    /// </summary>
    private static List<TextLine> workingLines = new List<TextLine>();
    /// <summary>
    /// Reused across frames for the debug tooltip line and cleared before each rebuild, so output
    /// from the previous hover never leaks in.
    /// </summary>
    private readonly ZenmevelCharacterBuffer debugInfoForTooltipBuffer = new ZenmevelCharacterBuffer();

    /// <summary>
    /// Top tier, palette style and fixed in place. It does not swallow clicks inside its bounds, so
    /// clicks over the panel still reach the game.
    /// </summary>
    private ShipDetailWindow() : base(WindowOrderTier.Top)
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
    }

    /// <summary>
    /// Drops all shared per-frame state so nothing from the previous game survives into the new
    /// one.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        workingCountByUnitType.Clear();
        workingLines.Clear();
        this.debugInfoForTooltipBuffer.Clear();
    }
    protected override void SubclassInit()
    {
        // Starting size only; the height is replaced on every render by SetHeight, and the width
        // sets the room for wrapped text.
        this.SetSize(780, 300);
    }

    /// <summary>
    /// Shows the panel only when a game is running outside the lobby and no chart export is in
    /// progress. The cursor must be over an object, neither now nor last update inside a GUI
    /// window, and not on the galaxy view. It also hides when a HUD-suppressing window, the buy or
    /// tech detail window, or last frame's minimap is showing, or when input is not in Normal mode.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if (Game.Instance == null || Game.Instance.InLobby || Game.Instance.RunStatus == RunStatus.NotRunning || Game.Instance.IsExportingUnitRelativeChart ||
            ZenmevelMouseInput.NonGUIInstance.InsideGUIWindow || ZenmevelMouseInput.NonGUIInstance.PreviousUpdateWasInsideGUIWindow ||
            Game.Instance.ShowGalaxyView || Game.Instance.objectWithCursorOver == null || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() ||
            BuyTypeDetailWindow.Instance.ShouldBeDrawnNextGUIFrame || TechTypeDetailWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            Game.miniMap.DrewMiniMapLastFrame || Game.Instance.InputMode != InputMode.Normal)
            this.ShouldBeDrawnNextGUIFrame = false;
        else { 
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    /// <summary>
    /// Linear search that returns the first line whose Descriptor matches, or null when none does.
    /// </summary>
    private static TextLine FindLineByDescriptor(List<TextLine> lines, string descriptor)
    {
        foreach (TextLine line in lines)
        {
            if (line.Descriptor == descriptor)
                return line;
        }
        return null;
    }

    /// <summary>
    /// Adds or refreshes up to two salmon addendum lines, keyed "DBS" and "USH", and only when the
    /// hovered object is on a planet. Looking a key up before adding means a list passed in again
    /// gets its existing line updated instead of a second copy.
    /// </summary>
    private static void UpdateAddendumLines(List<TextLine> lines)
    {
        ForegroundObject hovered = Game.Instance.objectWithCursorOver;
        if (hovered.UnitData.Immutable.DescriptionIncludesAIBonusTypesFromThisPlanet && hovered.CurrentPlanet != null)
        {
            // Fills the localized template with the planet's list of AI bonus ship designs tied to
            // it.
            string designText = string.Format(Language.Current.GetValue("DesignBackupAddendum"), hovered.CurrentPlanet.GetStringOfAllAIBonusShipDesignsTiedToHere());
            TextLine designLine = FindLineByDescriptor(lines, "DBS");
            if (designLine == null)
            {
                designLine = new TextLine("DBS", designText, FontType.MediumTooltip, ColorMath.Salmon);
                lines.Add(designLine);
            }
            // The text is reassigned even for a line that already existed, so it follows the
            // current planet state, and SetLastActualWidth runs after every change.
            designLine.DrawnText = designText;
            designLine.SetLastActualWidth();
        }
        if (hovered.UnitData.Immutable.HackerType == HackerType.UnitSabotageHacker && hovered.CurrentPlanet != null)
        {
            // Shown when GetCurrentUnitSabotageTargetSimOrNonSim finds no target on the current
            // planet.
            string targetName = "(None)";
            ForegroundObject target = hovered.GetCurrentUnitSabotageTargetSimOrNonSim(hovered.CurrentPlanet);
            if (target != null) targetName = target.UnitData.Immutable.ShortName;
            string sabotageText = string.Format(Language.Current.GetValue("UnitSabotageHackerAddendum"), targetName);
            TextLine sabotageLine = FindLineByDescriptor(lines, "USH");
            if (sabotageLine == null)
            {
                sabotageLine = new TextLine("USH", sabotageText, FontType.MediumTooltip, ColorMath.Salmon);
                lines.Add(sabotageLine);
            }
            sabotageLine.DrawnText = sabotageText;
            sabotageLine.SetLastActualWidth();
        }
    }

    /// <summary>
    /// Builds the suffix drawn after the name line. The first statement assigns AddedText rather
    /// than appending, so the suffix is rebuilt from scratch each frame instead of growing.
    /// </summary>
    private static void AppendNameLineStatus(TextLine line, bool drawDamageLine)
    {
        ForegroundObject hovered = Game.Instance.objectWithCursorOver;
        // A Normal status shows the owner's name. Any other status is looked up in the
        // action-status language table by its enum name.
        if (hovered.ActionStatus == ActionStatus.Normal)
            line.AddedText = " - " + hovered.UnitData.Player.Name;
        else
            line.AddedText = " - " + Language.CurrentActionStatus.GetValue(hovered.ActionStatus.ToString());

        // Replicating units show progress toward their threshold: 30 points with a threshold of
        // 100 gives " (30 / 100 BP)", using Language.BP's text. A health note follows if health is
        // too low to replicate. Other units show only the raw point count.
        if (hovered.InternalBuildPoints > 0)
        {
            if (hovered.UnitData.Immutable.ReplicatesAtBuildPointCount != 0)
            {
                line.AddedText += " (" + hovered.InternalBuildPoints + " / " + hovered.GetEffectiveBuildPointsToReplicate() + " " + Language.BP + ")";
                if (!hovered.HasEnoughHealthToReplicate())
                    line.AddedText += " " + Language.InsufficientHealthToReplicate;
            }
            else
                line.AddedText += " (" + hovered.InternalBuildPoints + " " + Language.BP + ")";
        }
        // Stored metal is shown as a whole number.
        if (hovered.StoredBuildMetal > Mat.Zero)
            line.AddedText += " (" + hovered.StoredBuildMetal.IntValue + " " + Language.M + ")";
        // Build time is shown only when no damage line is drawn. Instant-build types say
        // "Materializing" instead of a time.
        if (!drawDamageLine && hovered.IsSelfBuilding)
        {
            int buildSeconds = hovered.UnitData.GetBuildSecondsDisplayOnly(hovered, hovered.AssistingObjects, hovered.StoredBuildMetal);
            if (hovered.UnitData.Immutable.IsActuallyInstantBuild)
                line.AddedText += " (" + Language.Current.GetValue("Materializing") + ")";
            else
                line.AddedText += " (" + Language.BuildTimeRemain + ": " + Configuration.ToMinutesString(buildSeconds) + ")";
        }
        // The shown multiplier is the boost plus one, so a boost of 0.5 reads "1.50x".
        if (hovered.EffectiveMunitionsBoostedAmount > 0)
            line.AddedText += " (" + Language.AttackBoosted + " " + (hovered.EffectiveMunitionsBoostedAmount + Mat.One).ToDoubleNonSim().ToString("0.00") + "x)";
        // External invincibility takes precedence over armor state. A positive armor boost count
        // is shown plus one (count 2 reads "3x"), and a negative count shows the inhibited note
        // with no number.
        int invincibilityCount = hovered.GetTemporaryExternalInvincibilityCount();
        if (invincibilityCount > 0)
            line.AddedText += " (" + Language.ExternalInvincibilityProvided + " " + invincibilityCount + "x)";
        else if (hovered.EffectiveArmorBoostedCount > 0)
            line.AddedText += " (" + Language.ArmorBoosted + " " + (hovered.EffectiveArmorBoostedCount + 1) + "x)";
        else if (hovered.EffectiveArmorBoostedCount < 0)
            line.AddedText += " (" + Language.ArmorInhibited + ")";
        if (hovered.IsCloakingBoosted)
            line.AddedText += " (" + Language.CloakingBoosted + ")";
        // Only for types destroyed when no guard posts remain; a count of zero adds nothing.
        if (hovered.CurrentPlanet != null && hovered.UnitData.Immutable.IsDestroyedWhenNoGuardPosts)
        {
            int guardPostCount = hovered.CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts.Count;
            if (guardPostCount > 0)
                line.AddedText += " (" + Language.GuardPostsKeepingThisAlive + " " + guardPostCount + ")";
        }
    }

    /// <summary>
    /// Builds and draws the panel contents. It runs only in Normal input mode, with no button under
    /// the mouse, an object hovered and test mode off.
    /// </summary>
    protected override void SubclassCustomRender(UnityRenderer R, int WindowLeftX, int WindowTopY)
    {
        if ( Game.Instance.InputMode == InputMode.Normal && !Game.Instance.HadButtonMouseOver && Game.Instance.objectWithCursorOver != null && !Game.Instance.TestMode)
        {
            bool onlyShowCloakingLine = false;
            // An enemy whose cloaking level is anything but Visible reveals nothing except the
            // notice line.
            if (Game.Instance.objectWithCursorOver.CloakingLevel != CloakingLevel.Visible && !Player.AreSameTeam(Game.Instance.objectWithCursorOver.UnitData.PlayerNumber,
                Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
            {   //show a simple text line if they're cloaked and not our ship
                onlyShowCloakingLine = true;
            }

            // A damage line needs at least one selected object and a hovered object on another
            // team. Minor factions count only when their stance is EnemyToAll or AIAlly.
            bool drawDamageLine = Game.Instance.selectedObjs.Count > 0;
            if (drawDamageLine)
            {
                if (Game.Instance.objectWithCursorOver.ActionStatus == ActionStatus.MinorFaction)
                {
                    drawDamageLine = Game.Instance.objectWithCursorOver.UnitData.Immutable.MinorFactionStance == MinorFactionStance.EnemyToAll ||
                        Game.Instance.objectWithCursorOver.UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly; //or else we don't draw our own damage, as they always say it does nothing
                }
                else
                {
                    drawDamageLine = !Player.AreSameTeam(Game.Instance.objectWithCursorOver.UnitData.PlayerNumber,
                        Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
                }
            }

            // This local hides the static field of the same name, which is why the static list is
            // reached through the class name below.
            List<TextLine> workingLines;
            if (onlyShowCloakingLine)
            {
                ShipDetailWindow.workingLines.Clear();
                workingLines = ShipDetailWindow.workingLines;
                ShipDetailWindow.workingLines.Add(new TextLine("CloakedEnemyShipNotice", Language.CloakedEnemyShip, FontType.MediumTooltip, ColorMath.Salmon));
            }
            else
                workingLines = Game.Instance.objectWithCursorOver.UnitData.GetTextLines(R, UnitTypeTextLinesType.Normal, null);

            int X = 4;
            int requiredHeight = 0, requiredWidth = 0;
            bool insertedEnergyLine = false;
            // Added only when energy produced last time is non-negative yet below the type's full
            // production, and the object is not self-building. It is inserted at index 1, so the
            // list must already hold at least one line.
            if (!onlyShowCloakingLine && Game.Instance.objectWithCursorOver.LastEnergyProduced >= 0 && !Game.Instance.objectWithCursorOver.IsSelfBuilding &&
                Game.Instance.objectWithCursorOver.LastEnergyProduced < Game.Instance.objectWithCursorOver.UnitData.EnergyProduction)
            {
                insertedEnergyLine = true;
                // The label depends on whether the buy queue is enabled. The amount uses thousands
                // separators.
                workingLines.Insert(1, new TextLine("Pr", (Game.Instance.objectWithCursorOver.IsBuyQueueEnabled ? Language.Ship_EnerEffDown : Language.Ship_ResEffDown) + "    " +
                    Game.Instance.objectWithCursorOver.LastEnergyProduced.ToString("#,##0") + " " + Language.Energy, FontType.MediumTooltip, ColorMath.Salmon));
            }
            if (!onlyShowCloakingLine)
                UpdateAddendumLines(workingLines);
            // The "Nm" name line gets its status suffix during this pass, before its size is read.
            foreach (TextLine line in workingLines)
            {
                if (line.Descriptor == "Nm")
                    AppendNameLineStatus(line, drawDamageLine);
                requiredHeight += line.TextSize.Height;
                if (line.TextSize.Width > requiredWidth) requiredWidth = line.TextSize.Width;
            }
            // One summary string placed under the first line. It stays empty, with size 0×0, for
            // minimum-hover types and cloaked enemies.
            string moreInfoString = "";
            ZenmevelSize moreTextSize = ZenmevelSize.Create(0, 0);
            if (!Game.Instance.objectWithCursorOver.UnitData.Immutable.ShowMinimumHoverInfo && !onlyShowCloakingLine)
            {
                string StringFormatInvariant = "#,##0";
                if ( !Game.Instance.objectWithCursorOver.UnitData.GetEffectiveIsHealthless() )
                    moreInfoString += Language.Health + ":    " + Game.Instance.objectWithCursorOver.Health.ToString(StringFormatInvariant) + " (" + (((FInt)Game.Instance.objectWithCursorOver.Health / (FInt)Game.Instance.objectWithCursorOver.UnitData.MaxHealth) * 100).IntValue + ")%";
                // Each optional segment begins with eight spaces and is empty when not applicable.
                // Armor shown is rating minus damage, so 200 and 50 give 150. Low-power units show
                // their low-power use and the difference needed to re-enable: 1000 use and 100 low
                // give 900. The no-supply wording depends on whether the object is on the local
                // team.
                moreInfoString += (Game.Instance.objectWithCursorOver.EngineDamage > 0 ? "        " + Language.Engine + ":    " + (Game.Instance.objectWithCursorOver.EngineHealthRemaining.ToDoubleNonSim() * 100).ToString("##0") + "%" : "") +
                    (Game.Instance.objectWithCursorOver.ArmorDamage > 0 ? "        " + Language.CurrentArmor + ":    " + (Game.Instance.objectWithCursorOver.UnitData.ArmorRating - Game.Instance.objectWithCursorOver.ArmorDamage).ToString("#,##0") : "") +
                    (Game.Instance.objectWithCursorOver.ParalysisSeconds > 0 ? "        " + Language.Paralysis + ":    " + Configuration.ToMinutesString( Game.Instance.objectWithCursorOver.ParalysisSeconds ) : "") +
                    (!Game.Instance.objectWithCursorOver.IsBuyQueueEnabled && Game.Instance.objectWithCursorOver.UnitData.Immutable.UsesLessEnergyInLowPowerMode ? "        " + Language.LowPowerEnergy + ":    " + Game.Instance.objectWithCursorOver.UnitData.LowPowerEnergyUse.ToString("#,##0") : "") +
                    (!Game.Instance.objectWithCursorOver.IsBuyQueueEnabled && Game.Instance.objectWithCursorOver.UnitData.Immutable.UsesLessEnergyInLowPowerMode ?
                    "        " + Language.NeededEnergyReenable + ": " + (Game.Instance.objectWithCursorOver.UnitData.EnergyUse - Game.Instance.objectWithCursorOver.UnitData.LowPowerEnergyUse).ToString("#,##0") : "") +
                    (!Game.Instance.objectWithCursorOver.HasSupply ? "        " + (Player.AreSameTeam(Game.Instance.objectWithCursorOver.UnitData.PlayerNumber,
                        Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) ? Language.NoSupply : Language.NoSupplyAI) : "");
                // Speed notes appear only when not paralyzed. Faster than base wins first, then
                // group movement, then slower than base; equal speed with no group move adds
                // nothing.
                if (Game.Instance.objectWithCursorOver.ParalysisSeconds <= 0)
                {
                    if (Game.Instance.objectWithCursorOver.EffectiveMoveSpeed > Game.Instance.objectWithCursorOver.UnitData.MoveSpeed)
                        moreInfoString += "    " + Language.SpeedUp + ": " + Game.Instance.objectWithCursorOver.EffectiveMoveSpeed;
                    else if (Game.Instance.objectWithCursorOver.GetIsGroupMovingForOnlyDisplay())
                        moreInfoString += "    " + Language.GroupSpeed + ": " + Game.Instance.objectWithCursorOver.EffectiveMoveSpeed;
                    else if (Game.Instance.objectWithCursorOver.EffectiveMoveSpeed < Game.Instance.objectWithCursorOver.UnitData.MoveSpeed)
                        moreInfoString += "    " + Language.SpeedDown + ": " + Game.Instance.objectWithCursorOver.EffectiveMoveSpeed;
                }
                // Free roaming takes precedence over attack-move.
                if (Game.Instance.objectWithCursorOver.IsFreeRoaming)
                    moreInfoString += "    " + Language.FreeRoaming;
                else if (Game.Instance.objectWithCursorOver.IsAttackMoving)
                    moreInfoString += "    " + Language.AttackMove;
                if (Game.Instance.objectWithCursorOver.TransportObjects != null && Game.Instance.objectWithCursorOver.TransportObjects.Count > 0)
                    moreInfoString += "    " + Language.Transporting + " " + Game.Instance.objectWithCursorOver.TransportObjects.Count;
                // Debug details go into the shared tooltip rather than this window.
                if (Game.Instance.DebugOutputOn)
                {
                    this.debugInfoForTooltipBuffer.Clear();
                    debugInfoForTooltipBuffer.Add(" (# ").Add(Game.Instance.objectWithCursorOver.FGObjectNumber);
                    debugInfoForTooltipBuffer.Add(",S").Add(Game.Instance.objectWithCursorOver.ExistedSinceGameSecond).Add(")");
                    if (Game.Instance.objectWithCursorOver.AIBehaviorType != AIBehaviorType.None)
                        debugInfoForTooltipBuffer.Add("    ").Add(Game.Instance.objectWithCursorOver.AIBehaviorType.ToString());
                    if (Game.Instance.objectWithCursorOver.TargetOfGalaxyWideChase != null)
                        debugInfoForTooltipBuffer.Add("    [GWC ").Add(Game.Instance.objectWithCursorOver.TargetOfGalaxyWideChase.UnitData.Immutable.ShortName).Add("]");
                    if (Game.Instance.objectWithCursorOver.GuardingObject != null)
                        debugInfoForTooltipBuffer.Add("    [Guarding ").Add(Game.Instance.objectWithCursorOver.GuardingObject.UnitData.Immutable.ShortName).Add("]");
                    if (Game.Instance.objectWithCursorOver.ObjectToKill != null)
                        debugInfoForTooltipBuffer.Add("    [Attacking ").Add(Game.Instance.objectWithCursorOver.ObjectToKill.UnitData.Immutable.ShortName).Add("]");
                    if (Game.Instance.objectWithCursorOver.ObjectToAssist != null)
                        debugInfoForTooltipBuffer.Add("    [Assisting ").Add(Game.Instance.objectWithCursorOver.ObjectToAssist.UnitData.Immutable.ShortName).Add("]");
                    if (Game.Instance.objectWithCursorOver.CurrentCommands != null)
                        debugInfoForTooltipBuffer.Add("    [CMD ").Add(Game.Instance.objectWithCursorOver.CurrentCommands.Count).Add("]");
                    // Lists the wormhole hops first. From planet 3 with wormhole commands to 5 and
                    // then 7 the buffer gets " [Wm 3->5,7,]". A newline, a two-letter code for
                    // every command, and another newline follow.
                    if (Game.Instance.objectWithCursorOver.CurrentCommands != null && Game.Instance.objectWithCursorOver.CurrentCommands.Count > 0 && Game.Instance.objectWithCursorOver.CurrentPlanet != null)
                    {
                        bool printedWh = false;
                        foreach (UnitCommand cmd in Game.Instance.objectWithCursorOver.CurrentCommands)
                        {
                            if (cmd.Type != UnitCommandType.Wormhole) continue;
                            if (!printedWh)
                            {
                                debugInfoForTooltipBuffer.Add("    [Wm ").Add(Game.Instance.objectWithCursorOver.CurrentPlanet.PlanetNumber).Add("->");
                                printedWh = true;
                            }
                            debugInfoForTooltipBuffer.Add(cmd.TargetPlanet.PlanetNumber).Add(',');
                        }
                        if (printedWh) debugInfoForTooltipBuffer.Add(']');
                        // This newline is added even when no wormhole command was printed.
                        debugInfoForTooltipBuffer.Add('\n');
                        foreach (UnitCommand cmd in Game.Instance.objectWithCursorOver.CurrentCommands)
                        {
                            switch (cmd.Type)
                            {
                                case UnitCommandType.Assist:
                                    debugInfoForTooltipBuffer.Add("As"); break;
                                case UnitCommandType.Attack:
                                    debugInfoForTooltipBuffer.Add("At"); break;
                                case UnitCommandType.GetInTransport:
                                    debugInfoForTooltipBuffer.Add("GI"); break;
                                case UnitCommandType.Move:
                                    debugInfoForTooltipBuffer.Add("Mv"); break;
                                case UnitCommandType.Wormhole:
                                    debugInfoForTooltipBuffer.Add("WH"); break;
                                case UnitCommandType.None:
                                    debugInfoForTooltipBuffer.Add("Nn"); break;
                                default:
                                    debugInfoForTooltipBuffer.Add("??"); break;
                            }
                            debugInfoForTooltipBuffer.Add(' ');
                        }
                        debugInfoForTooltipBuffer.Add('\n');
                    }
                    // Concatenates every optional flag into one string; each part is empty when
                    // its condition fails.
                    debugInfoForTooltipBuffer.Add((Game.Instance.objectWithCursorOver.OtherObjectToMoveTowards != null ? "    [OOMT " + Game.Instance.objectWithCursorOver.OtherObjectToMoveTowards.TypeData.Type + "]" : "") +
                        (Game.Instance.objectWithCursorOver.IsDestinationAIBlocking ? "    [AIB]" : "") +
                        (!Game.Instance.objectWithCursorOver.DestinationPoint.IsPointEmpty() ? "    [Dest " + Game.Instance.objectWithCursorOver.DestinationPoint + "]" : "") +
                        (Game.Instance.objectWithCursorOver.HealthAfterNonSniperShots != Game.Instance.objectWithCursorOver.Health ? "    [HANSS " + Game.Instance.objectWithCursorOver.HealthAfterNonSniperShots.ToString("#,##0") + "]" : "") +
                        (Game.Instance.objectWithCursorOver.HealthAfterSniperShots != Game.Instance.objectWithCursorOver.Health ? "    [HASS " + Game.Instance.objectWithCursorOver.HealthAfterSniperShots.ToString("#,##0") + "]" : "") +
                        (Game.Instance.objectWithCursorOver.IsWaitingAtFocalPoint ? "    [Wait " + Game.Instance.objectWithCursorOver.FocalPoint + "]" : "") +
                        (Game.Instance.objectWithCursorOver.BestObjectsToKillWorking != null && Game.Instance.objectWithCursorOver.BestObjectsToKillWorking.Count > 0 ? "    [BOK " + Game.Instance.objectWithCursorOver.BestObjectsToKillWorking.Count + "]" : "") +
                        (Game.Instance.objectWithCursorOver.HeldByTractorBeam != null ? " (Trac " + Game.Instance.objectWithCursorOver.HeldByTractorBeam.UnitData.Immutable.Type + "," + (Game.Instance.objectWithCursorOver.HeldByTractorBeam.CurrentPlanet == Game.Instance.objectWithCursorOver.CurrentPlanet) + ")" : "")
                        );
                    // One tag for each protecting object that is set.
                    if (Game.Instance.objectWithCursorOver.ProtectingCounterAll != null) debugInfoForTooltipBuffer.Add(" [C-A]");
                    if (Game.Instance.objectWithCursorOver.ProtectingCounterDarkMatter != null) debugInfoForTooltipBuffer.Add(" [C-D]");
                    if (Game.Instance.objectWithCursorOver.ProtectingCounterMissile != null) debugInfoForTooltipBuffer.Add(" [C-M]");
                    if (Game.Instance.objectWithCursorOver.ProtectingCounterSniper != null) debugInfoForTooltipBuffer.Add(" [C-S]");
                    if (Game.Instance.objectWithCursorOver.ProtectingDecoyMissile != null) debugInfoForTooltipBuffer.Add(" [C-DM]");
                    if (Game.Instance.objectWithCursorOver.ProtectingDecoyLaser != null) debugInfoForTooltipBuffer.Add(" [C-DL]");
                    if (Game.Instance.objectWithCursorOver.ProtectingLaserReducer != null) debugInfoForTooltipBuffer.Add(" [C-LR]");
                    // Shows the subroutine type and experience, then one entry for each mission
                    // when a mission list exists.
                    if (Game.Instance.objectWithCursorOver.SubroutineType != AISubroutineType.None)
                    {
                        debugInfoForTooltipBuffer.Add(" [Subroutine ").Add(Game.Instance.objectWithCursorOver.SubroutineType.ToString()).Add(',').Add(Game.Instance.objectWithCursorOver.SubroutineMaturityExperiencePoints).Add(']');
                        if (Game.Instance.objectWithCursorOver.SubroutineMissions != null)
                        {
                            foreach (AISubroutineMissionDescription description in Game.Instance.objectWithCursorOver.SubroutineMissions)
                            {
                                debugInfoForTooltipBuffer.Add(" [SubM ").Add(description.MissionType.ToString()).Add(',').Add(description.MissionLocationPlanetNumber).Add(',').Add(description.ObjectTypeToConstruct.ToString()).Add(']');
                            }
                        }
                    }
                    // Sent as a small light-font line with normal priority.
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(debugInfoForTooltipBuffer.ToString(), FontType.LightSmall, TooltipLinePriorityType.Normal);
                }
                // A preferred target is shown only for objects on the local team, on its own line,
                // with the type name and its ship class name.
                if (Game.Instance.objectWithCursorOver.PreferredTargetUnitType != null && Player.AreSameTeam(Game.Instance.objectWithCursorOver.UnitData.PlayerNumber,
                        Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                    moreInfoString += "\n" + Language.PreferredTarget + " " + Game.Instance.objectWithCursorOver.PreferredTargetUnitType.Immutable.TypeName + ", " + ShipTypeData.Dictionary[(int)Game.Instance.objectWithCursorOver.PreferredTargetUnitType.Immutable.ShipType].Name;
                // Measured with a 750-pixel wrap width, the same size used to draw it below.
                moreTextSize = R.MeasureGUIText(moreInfoString, 750, FontType.MediumTooltip);
                if (moreTextSize.Width > requiredWidth) requiredWidth = moreTextSize.Width;
            }
            if (!Game.Instance.objectWithCursorOver.UnitData.Immutable.ShowMinimumHoverInfo && !onlyShowCloakingLine)
                requiredHeight += workingLines[0].TextSize.Height * (drawDamageLine ? 1 : 0) + moreTextSize.Height;
            int Y = 4;
            int firstLineBottomY = Y + workingLines[0].TextSize.Height;
            int moreLinesY = firstLineBottomY + workingLines[0].TextSize.Height;
            if (!drawDamageLine) moreLinesY = firstLineBottomY;
            bool firstMoreLine = true;
            if (!Game.Instance.objectWithCursorOver.UnitData.Immutable.ShowMinimumHoverInfo && !onlyShowCloakingLine)
            {
                if (drawDamageLine)
                {
                    // Finds the smallest and largest value GetAttackPowerAgainstThis returns
                    // across the selection. Positive values are scaled when the selected object
                    // has the attack-reducing force field. Values 40 and 60 give "40 - 60"; equal
                    // values show a single number.
                    int attackMin = 100000000;
                    int attackMax = 0;
                    int thisAttackPower = 0;
                    foreach (ForegroundObject obj in Game.Instance.selectedObjs)
                    {
                        thisAttackPower = Game.Instance.objectWithCursorOver.GetAttackPowerAgainstThis(obj);
                        if (thisAttackPower > 0 && obj.ProtectingHumanOnlyAttackReducingForceField != null)
                            thisAttackPower = (((FInt)thisAttackPower) * obj.UnitData.Immutable.AttackMultiplierWhenUnderAttackReducingForceField).IntValue;
                        if (attackMin > thisAttackPower) attackMin = thisAttackPower;
                        if (attackMax < thisAttackPower) attackMax = thisAttackPower;
                    }
                    // The damage range goes to the tooltip under the type name rather than into
                    // this window.
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(Game.Instance.objectWithCursorOver.UnitData.Immutable.TypeName + "\n" + Language.DamageToDo + ": " + (attackMin == attackMax ? attackMin.ToString("#,##0") :
                        attackMin.ToString("#,##0") + " - " + attackMax.ToString("#,##0")) + " " + Language.Damage, FontType.LightSmall, TooltipLinePriorityType.Normal);
                }
                // The summary is indented 31 pixels and drawn with the size measured earlier.
                Game.Instance.renderer.DrawGUIText(moreInfoString, WindowLeftX + 31, WindowTopY + moreLinesY, moreTextSize.Width, moreTextSize.Height, ColorMath.ExtraTextF, FontType.MediumTooltip);
            }
            // Draw pass. Rows that render a cost line advance Y by the height of the last non-cost
            // row, or 0 if none came before. After the first non-cost row, Y also skips the damage
            // slot and the summary: a 20-high row with an 18-high summary and a damage line moves
            // Y from 4 to 62.
            int lastHeight = 0;
            foreach (TextLine line in workingLines)
            {
                bool drawCostLine = line.UnitTypePurposeID == 1 && line.UnitType != null && line.UnitType.GetEffectiveHasCostLine();
                if (drawCostLine)
                    line.UnitType.RenderCostLine(Game.Instance.renderer, WindowLeftX + 5, WindowTopY + Y, Game.Instance.selectedObjs);
                string drawToUse = line.DrawnText + line.AddedText;
                // The width keeps 10 pixels of margin inside the window, and a height of 10000
                // leaves room for any amount of wrapped text.
                int maxWidth = (int)this.Bounds.width - 10;
                Game.Instance.renderer.DrawGUIText(drawToUse, WindowLeftX + X, WindowTopY + Y,
                    maxWidth, 10000, line.InnerColor, FontType.MediumTooltip);
                if (drawCostLine)
                    Y += lastHeight;
                else
                {
                    lastHeight = Game.Instance.renderer.MeasureGUIText(drawToUse, maxWidth, FontType.MediumTooltip).Height;
                    if (firstMoreLine)
                    {
                        firstMoreLine = false;
                        if (!Game.Instance.objectWithCursorOver.UnitData.Immutable.ShowMinimumHoverInfo)
                            Y += lastHeight * (drawDamageLine ? 2 : 1) + moreTextSize.Height;
                        else
                            Y += lastHeight;
                    }
                    else
                        Y += lastHeight;
                }
            }
            // The window height becomes wherever the last row ended.
            this.SetHeight(Y);
            // Takes out the energy line inserted at index 1, so the list from GetTextLines ends
            // the frame with the same entries it started with.
            if (insertedEnergyLine)
                workingLines.RemoveAt(1);
        }
    }
    /// <summary>
    /// Places the window 10 pixels from the left and bottom edges. Its top is the screen height
    /// minus 10 minus the height last set by SetHeight, and it always reports true.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        float y = Game.Instance.ActualHeight - 10;
        this.SetPosition(10, y - (int)this.Bounds.height);
        return true;
    }
}
