/*
 * Turns the local player's selection and held keys into view changes and simulation commands. The
 * order and scrap methods filter units, either from selectedObjs or from the current planet's
 * units flagged IsSelectedNonSim, and pack their FGObjectNumbers into comma-separated strings.
 * Those strings go out through RequestGameCommand, so units are not changed here directly.
 * ActiveKeyBinds, filled by LogKeyDown, is read elsewhere in the file to pick give amounts,
 * docking flags and pan speed. ScrollHandling runs the camera steps in a fixed order, ending with
 * edge panning in MouseScroll.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Lidgren.Network;
using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Sets the galaxy display mode and saves it as LastGalaxyDisplay, writing the settings to disk
    /// on every call that gets past the guard, even when the mode does not change. While a Custom
    /// or CustomShipType mode is active and a dropdown is expanded, the call returns early so the
    /// current mode is kept.
    /// </summary>
    private void CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode modeToTry)
    {
        if (this.GalaxyDisplay == GalaxyDisplayMode.Custom || this.GalaxyDisplay == GalaxyDisplayMode.CustomShipType)
        {
            if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
                return; //we aren't actually leaving custom
        }
        // The mode is stored in the settings right away so that it is remembered the next time the
        // settings are loaded.
        this.GalaxyDisplay = modeToTry;
        Instance.GameSettings.LastGalaxyDisplay = this.GalaxyDisplay;
        Instance.GameSettings.SaveToDisk();
    }
    /// <summary>
    /// Opens the ship design window for the filtered selection. A null result (mixed selection) and
    /// an empty list (no designable, controllable ships) both do nothing.
    /// </summary>
    public void TryToOpenShipDesignForSelection()
    {
        List<ForegroundObject> List = this.GetListOfSelectedShipsToDesignIfValid();
        if (List != null && List.Count > 0)
        {
            //if it's a specific enemy ship, set the user's controlled local player number to that enemy, so they can be designed and refit as they wish
            if (this.selectedObjs.Count == 1 && List.Count == 1 && List[0].UnitData.Immutable.IsHeroShip && 
                List[0].UnitData.Player.Number != GetLocalPlayerNumber (GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
            {
                // Because selectedObjs.Count must also be 1, a hero ship selected together with
                // ships the filter dropped does not switch the UI player.
                Game.Instance.SetUserInterfaceLocalPlayerNumber (List[0].UnitData.Player.Number, true);
            }
            // The window receives the filtered list, not the raw selection, so ships without
            // attachment points or without local control never reach it.
            PerPlayerControlsWindow.Instance.ShowShipDesignFor(List);
        }
    }
    /// <summary>
    /// Returns null when nothing is selected or when the designable ships differ in type or owner.
    /// Otherwise it returns the ships that have attachment points and whose owner allows local
    /// control, and this list can be empty. Example: two ships of the same type owned by player 2
    /// plus a third ship with no attachment points gives a list of the first two.
    /// </summary>
    public List<ForegroundObject> GetListOfSelectedShipsToDesignIfValid()
    {
        List<ForegroundObject> ToReturn = null;
        if (this.selectedObjs.Count > 0)
        {
            ToReturn = new List<ForegroundObject>();
            for (int i = 0; i < this.selectedObjs.Count; i++)
            {
                ForegroundObject fgObject = this.selectedObjs[i];
                // Ships with no attachment points have nothing to design, so they are skipped
                // before the mixing check and cannot make the result null.
                if (fgObject.UnitData.Immutable.ShipAttachmentPoints == null || fgObject.UnitData.Immutable.ShipAttachmentPoints.Length == 0)
                {
                    continue;
                }
                // Each ship is compared only against ToReturn[0], the first ship already accepted,
                // so the checks start once one ship has been added.
                if (ToReturn.Count > 0)
                {
                    if (ToReturn[0].UnitData.Immutable.Type != fgObject.UnitData.Immutable.Type)
                    {
                        // A mixed selection gives null rather than a partial list, which is why
                        // callers test for null before Count.
                        ToReturn = null;
                        break;
                    }
                    if (ToReturn[0].UnitData.PlayerNumber != fgObject.UnitData.PlayerNumber)
                    {
                        ToReturn = null;
                        break;
                    }
                }
                
                // Ships whose owner does not allow local control pass through the mixing check but
                // are not added.
                if (fgObject.UnitData.Player.GetEffectiveAllowsLocalControl())
                {
                    ToReturn.Add(fgObject);
                }
            }
        }
        return ToReturn;
    }

    /// <summary>
    /// Flips the indicated flag for one player ordinal in the give-resources menu, and only when
    /// that player may receive resources or ships; otherwise nothing happens. PlayerIndex indexes
    /// both the players array and IsIndicated_ByPlayerOrdinal, so it must be in range for both.
    /// </summary>
    private static void ToggleGivingToPlayerHelper(int PlayerIndex)
    {
        if (Instance.players[PlayerIndex].GetMayBeGivenResourcesOrShips())
            GiveResourcesContextMenuItemSet.Instance.IsIndicated_ByPlayerOrdinal[PlayerIndex] = !GiveResourcesContextMenuItemSet.Instance.IsIndicated_ByPlayerOrdinal[PlayerIndex];
    }
    
    /// <summary>
    /// Each object's IsSelectedNonSim flag is cleared before the list is emptied, so no object
    /// stays flagged once it is no longer in selectedObjs.
    /// </summary>
    public void ClearLocalShipSelection()
    {
        //WARNING: YOU CANNOT LET LOCAL STUFF INFLUENCE THE SIM LIKE THIS! This is ok because we don't issue commands on it immediately,
        //though this does mean that invisible enemy ships STILL wind up in here, and you MUST check visibility before isSelected in most cases
        for (int j = 0; j < this.selectedObjs.Count; j++)
        {
            ForegroundObject fgObject = this.selectedObjs[j];
            fgObject.IsSelectedNonSim = false;
        }
        this.selectedObjs.Clear();
    }

    /// <summary>
    /// Walks the units of the local current planet, not selectedObjs, using the shared scrap
    /// filter: selected, CanScrap, selectable, ActionStatus Normal, and not a
    /// CannotScrapOnEnemyPlanet unit on a planet held by a player of another team. Returns true at
    /// the first passing unit flagged ShouldCauseDoubleConfirmationOfScrapping.
    /// </summary>
    private bool GetDoesCurrentSelectionIncludeShipsThatShouldCauseDoubleConfirmationOfScrapping()
    {
        List<ForegroundObject> FgPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
        foreach (ForegroundObject fg in FgPlayerUnits)
        {
            if (!fg.IsSelectedNonSim) continue;
            if (!fg.UnitData.Immutable.CanScrap) continue;
            if (!fg.CanBeSelectedNonSim) continue;
            if (fg.ActionStatus != ActionStatus.Normal) continue;
            if (fg.UnitData.Immutable.CannotScrapOnEnemyPlanet && fg.CurrentPlanet != null)
            {
                // A ControllingPlayer value of 0 or below skips the team check, so such a planet
                // does not block the unit.
                if (fg.CurrentPlanet.ControllingPlayer > 0)
                {
                    //an enemy ship might be guarding it!!!!
                    if (!Player.AreSameTeam(fg.UnitData.PlayerNumber, fg.CurrentPlanet.ControllingPlayer))
                        continue;
                }
            } 

            // The continue checks above already guarantee these conditions, so in practice only
            // the flag below decides the result.
            if (fg.IsSelectedNonSim && fg.UnitData.Immutable.CanScrap && fg.CanBeSelectedNonSim && fg.ActionStatus == ActionStatus.Normal)
            {
                if (fg.UnitData.Immutable.ShouldCauseDoubleConfirmationOfScrapping)
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same scrap filter as the other scrap helpers. Returns true when a passing
    /// Command_Station is selected and either AI player's plot list has AllowDecolonize or
    /// OfferDecolonize above zero.
    /// </summary>
    private bool GetDoesCurrentSelectionIncludeShipsThatShouldOfferDecolonizeOption()
    {
        List<ForegroundObject> FgPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
        foreach (ForegroundObject fg in FgPlayerUnits)
        {
            if (!fg.IsSelectedNonSim) continue;
            if (!fg.UnitData.Immutable.CanScrap) continue;
            if (!fg.CanBeSelectedNonSim) continue;
            if (fg.ActionStatus != ActionStatus.Normal) continue;

            if (fg.UnitData.Immutable.CannotScrapOnEnemyPlanet && fg.CurrentPlanet != null)
            {
                if (fg.CurrentPlanet.ControllingPlayer > 0)
                {
                    //an enemy ship might be guarding it!!!!
                    if (!Player.AreSameTeam(fg.UnitData.PlayerNumber, fg.CurrentPlanet.ControllingPlayer))
                        continue;
                }
            }

            if (fg.IsSelectedNonSim && fg.UnitData.Immutable.CanScrap && fg.CanBeSelectedNonSim && fg.ActionStatus == ActionStatus.Normal)
            {
                if (fg.UnitData.Immutable.ShipType == ShipType.Command_Station)
                {
                    // The plot values do not depend on the unit, so the first passing command
                    // station settles the answer either way.
                    if (Instance.Options.FirstAIPlayerPlots[(int)AIPlot.AllowDecolonize] > 0 ||
                        Instance.Options.FirstAIPlayerPlots[(int)AIPlot.OfferDecolonize] > 0 ||
                        Instance.Options.SecondAIPlayerPlots[(int)AIPlot.AllowDecolonize] > 0 ||
                        Instance.Options.SecondAIPlayerPlots[(int)AIPlot.OfferDecolonize] > 0)
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Gathers the FGObjectNumbers of every unit that passes the scrap filter into one
    /// comma-separated list, for example "12,15,40", and sends a single ScrapUnits command. If no
    /// unit passes, no command is sent.
    /// </summary>
    private void ActuallyPerformScrapOperationHelper()
    {
        List<ForegroundObject> FgPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
        StringBuilder sb = new StringBuilder();
        foreach (ForegroundObject fg in FgPlayerUnits)
        {
            if (!fg.IsSelectedNonSim) continue;
            if (!fg.UnitData.Immutable.CanScrap) continue;
            if (!fg.CanBeSelectedNonSim) continue;
            if (fg.ActionStatus != ActionStatus.Normal) continue;
            if (fg.UnitData.Immutable.CannotScrapOnEnemyPlanet && fg.CurrentPlanet != null)
            {
                if (fg.CurrentPlanet.ControllingPlayer > 0)
                {
                    //an enemy ship might be guarding it!!!!
                    if (!Player.AreSameTeam(fg.UnitData.PlayerNumber, fg.CurrentPlanet.ControllingPlayer))
                        continue;
                }
            }

            if (fg.IsSelectedNonSim && fg.UnitData.Immutable.CanScrap && fg.CanBeSelectedNonSim && fg.ActionStatus == ActionStatus.Normal)
            {
                // A comma is written before every entry except the first, so the list has no
                // leading or trailing separator.
                if (sb.Length > 0) sb.Append(",");
                sb.Append(fg.FGObjectNumber);
            }
        }
        if (sb.Length > 0)
        {
            GameCommand command = GameCommand.Create(GameCommandType.ScrapUnits, false);
            command.Fill(sb.ToString());
            Game.Instance.RequestGameCommand(command);
        }
    }
    /// <summary>
    /// Needs only one passing Command_Station to act, so the loop stops at the first one found. The
    /// command carries the current planet's number rather than any unit numbers.
    /// </summary>
    private void ActuallyPerformDecolonizeOperationHelper()
    {
        List<ForegroundObject> FgPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
        bool HasAnyValidShips = false;
        foreach (ForegroundObject fg in FgPlayerUnits)
        {
            if (!fg.IsSelectedNonSim) continue;
            if (!fg.UnitData.Immutable.CanScrap) continue;
            if (!fg.CanBeSelectedNonSim) continue;
            if (fg.ActionStatus != ActionStatus.Normal) continue;
            if (fg.UnitData.Immutable.CannotScrapOnEnemyPlanet && fg.CurrentPlanet != null)
            {
                if (fg.CurrentPlanet.ControllingPlayer > 0)
                {
                    //an enemy ship might be guarding it!!!!
                    if (!Player.AreSameTeam(fg.UnitData.PlayerNumber, fg.CurrentPlanet.ControllingPlayer))
                        continue;
                }
            }

            if (fg.IsSelectedNonSim && fg.UnitData.Immutable.CanScrap && fg.CanBeSelectedNonSim &&
                fg.ActionStatus == ActionStatus.Normal)
            {
                if (fg.UnitData.Immutable.ShipType == ShipType.Command_Station)
                {
                    HasAnyValidShips = true;
                    break;
                }
            }
        }
        if (HasAnyValidShips)
        {
            // The same planet number from LocalCurrentPlanetNonSim that the loop scanned is sent
            // with the command.
            GameCommand command = GameCommand.Create(GameCommandType.IntializePlanetDecolonization, false);
            command.Fill(LocalCurrentPlanetNonSim.PlanetNumber);
            Game.Instance.RequestGameCommand(command );
        }
    }

    #region Keybindings

    /// <summary>
    /// GiveResourcesMuchMore is checked first, so holding both modifiers gives 100000.
    /// GiveResourcesMore alone gives 10000, and no modifier gives 1000.
    /// </summary>
    private int GetGiveResourcesAmountForThisKeyPress()
    {
        int Amount;  
        if (this.ActiveKeyBinds[(int)KeyBind.GiveResourcesMuchMore])
            Amount = 100000;
        else if (this.ActiveKeyBinds[(int)KeyBind.GiveResourcesMore])
            Amount = 10000;
        else
            Amount = 1000;
        return Amount;
    }

    /// <summary>
    /// Hides the context menu on the next GUI frame unless the context menu modifier bind is held.
    /// </summary>
    public void CheckForContextMenuAutoClose()
    {
        if (!this.ActiveKeyBinds[(int)KeyBind.ContextMenuModifier])
            ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
    }
    /// <summary>
    /// Each selected unit is followed by its modules, and an empty module slot is written as -1 so
    /// slot positions are kept. Example: unit 7 with modules [9, null] followed by unit 12 gives
    /// "7,9,-1,12".
    /// </summary>
    public void IssueOrderToSelection_Stop()
    {
        StringBuilder sb = new StringBuilder();
        foreach (ForegroundObject unit in this.selectedObjs)
        {
            if (sb.Length > 0) sb.Append(",");
            sb.Append(unit.FGObjectNumber);
            if (unit.Modules != null)
            {
                foreach (ForegroundObject module in unit.Modules)
                    sb.Append(",").Append(module == null ? -1 : module.FGObjectNumber);
            }
        }
        if (sb.Length > 0)
        {
            GameCommand command = GameCommand.Create(GameCommandType.StopUnit, false);
            command.Fill(sb.ToString());
            this.RequestGameCommand(command);
        }
    }
    /// <summary>
    /// If the selection contains a transport that has capacity and allows boarding, only selected
    /// transports are used as targets. Otherwise any human-allied transport in the unit's planet
    /// rollup can be chosen.
    /// </summary>
    public void IssueOrderToSelection_AutoLoad()
    {
        bool MustOnlyLoadAnyValidTransports = false;
        for (int i = 0; i < this.selectedObjs.Count; i++)
        {
            ForegroundObject toTarget = this.selectedObjs[i];
            if (toTarget.UnitData.Immutable.TransportCapacity > 0 && !toTarget.UnitData.Immutable.BlocksShipsFromEnteringTransport)
            {
                MustOnlyLoadAnyValidTransports = true;
                break;
            }
        }

        // Maps a transport's FGObjectNumber to the unit numbers planned to board it in this pass,
        // so each transport later gets its own commands.
        Dictionary<int, List<int>> DestinationRollups = new Dictionary<int, List<int>>();
        // Set when any assigned unit does not use teleportation, and passed to
        // GetEffectiveShouldDefaultToGroupMoveNonSim for every unit below.
        bool HasAtLeastOneHyperspaceMover = false;
        for (int i = 0; i < selectedObjs.Count; i++)
        {
            ForegroundObject fromMove = selectedObjs[i];
            // Units that cannot be transported, or that are not in orbit with a rollup, are
            // skipped and get no order.
            if (!fromMove.UnitData.Immutable.CanBeTransported) continue;
            if (fromMove.CurrentPlanet == null) continue; //not in orbit at the moment
            if (fromMove.CurrentRollup == null) continue; //not in orbit at the moment
            PlanetUnitRollup currentRollup = fromMove.CurrentRollup;
            List<ForegroundObject> units = currentRollup.HumanAlliedTransports;
            if (units == null || units.Count <= 0) continue;
            ForegroundObject closestTransport = null;
            int closestDistance = 0;
            int closestMaxSearching = 0;
            for (int t = 0; t < units.Count; t++) //try to find a transport
            {
                ForegroundObject transportCandidate = units[t];
                if (transportCandidate.UnitData.Immutable.BlocksShipsFromEnteringTransport) continue;
                if (MustOnlyLoadAnyValidTransports && !selectedObjs.Contains(transportCandidate))
                    continue;
                // The load counts units already aboard plus units planned in this pass. Example:
                // capacity 4, 2 aboard and 2 planned gives 4, so the transport is treated as full
                // and skipped.
                int currentlyLoadedCount = transportCandidate.TransportObjects == null ? 0 : transportCandidate.TransportObjects.Count;
                if (DestinationRollups.ContainsKey(transportCandidate.FGObjectNumber))
                    currentlyLoadedCount += DestinationRollups[transportCandidate.FGObjectNumber].Count;
                if (currentlyLoadedCount >= transportCandidate.UnitData.Immutable.TransportCapacity)
                    continue;
                // The first usable candidate is always accepted. After that, a candidate more than
                // 5000 nearer replaces the best, and one more than 5000 farther is skipped.
                int transportDistance = Mat.VeryBasicWrongRange(fromMove.LocationCenter, transportCandidate.LocationCenter);
                bool Accept = false;
                if (closestTransport == null)
                    Accept = true;
                else
                { 
                    if (transportDistance + 5000 < closestDistance)
                        Accept = true;
                    else if (closestDistance + 5000 < transportDistance)
                        continue; //not close enough to consider
                    else
                    { //close enough to consider being tied
                        // Inside the 5000 window, the distance check below still runs after a load
                        // win. A candidate therefore replaces the best only when it is no less
                        // loaded and no farther. Example: best at 10000 with load 1; a candidate
                        // at 12000 with load 3 is skipped, and one at 9000 with load 1 is taken.
                        if (currentlyLoadedCount > closestMaxSearching)
                            Accept = true;
                        else if (closestMaxSearching > currentlyLoadedCount)
                            continue;
                    }
                    //tied for prefering
                    if (transportDistance < closestDistance)
                        Accept = true;
                    else if (closestDistance < transportDistance)
                        continue;
                }
                // The load of the chosen candidate is kept in closestMaxSearching for the load
                // comparison against later candidates.
                if (Accept)
                {
                    closestTransport = transportCandidate;
                    closestDistance = transportDistance;
                    closestMaxSearching = currentlyLoadedCount;
                }
            }

            if (closestTransport != null)
            {
                if (!DestinationRollups.ContainsKey(closestTransport.FGObjectNumber))
                    DestinationRollups[closestTransport.FGObjectNumber] = new List<int>();
                // The Contains check keeps a unit from being listed twice under the same
                // transport.
                if (!DestinationRollups[closestTransport.FGObjectNumber].Contains(fromMove.FGObjectNumber))
                    DestinationRollups[closestTransport.FGObjectNumber].Add(fromMove.FGObjectNumber);
                if (!fromMove.UnitData.Immutable.UsesTeleportation)
                    HasAtLeastOneHyperspaceMover = true;
            }
        }
        // TryDock is 2 when the try-dock bind is held, else 1 for the passive-dock bind, else 0.
        // ExcludeGateways is 1 or 0.
        int TryDock = this.ActiveKeyBinds[(int)KeyBind.TryDockOnSetTransportToTarget] ? 2 : this.ActiveKeyBinds[(int)KeyBind.PassiveDockOnSetTransportToTarget] ? 1 : 0;
        int ExcludeGateways = Game.Instance.ActiveKeyBinds[(int)KeyBind.ExcludeGatewaysOnSetTransportToTarget] ? 1 : 0;
        // Both minimum speeds are never reset between transports, so a later transport's command
        // uses the lowest speed seen so far. Example: transport A with units at 800 and 600 sends
        // 600; transport B with one unit at 700 still sends 600.
        int speedToSet_nonImmune = 0;
        int speedToSet_ImmuneToSpeedBoost = 0;
        foreach (int destinationRollup in DestinationRollups.Keys)
        {
            List<int> sources = DestinationRollups[destinationRollup];
            if (sources.Count <= 0) continue;

            StringBuilder SB_ShouldRespectMaxSpeed = new StringBuilder();
            StringBuilder SB_ShouldOverrideMaxSpeed = new StringBuilder();
            for (int i = 0; i < sources.Count; i++)
            {
                int fromMove = sources[i];
                ForegroundObject fgObject = this.TryGetFgObject(fromMove);
                if (fgObject == null) continue;
                StringBuilder toUse;
                // Units that default to group movement go into the list sent with the tracked
                // speeds. All other units go into a second command sent with speeds 0 and 0.
                if (fgObject.GetEffectiveShouldDefaultToGroupMoveNonSim (HasAtLeastOneHyperspaceMover))
                {
                    // A MoveSpeed below 1 adds nothing to the minimum, but the unit still joins
                    // the speed-respecting list.
                    if (fgObject.UnitData.MoveSpeed >= 1)
                    {
                        //In an effort just to make this simpler, I'm just going to loop over all selected units and set the respective speeds
                        //to be based on the very first one found. We theoretically can allow different transports to move different speeds in
                        //the future, but doing this every time is just too complicated, so we'll just do one set per type, or all the normal
                        //immune ones at once. This results in multiple commands being used for each pair of vital ships, but it does ultimately
                        //keep things working and make sense, so it is used for the sake of a simpler implementation and UI.
                        if (fgObject.UnitData.Immutable.ImmuneToSpeedBoosting)
                        {
                            if (speedToSet_ImmuneToSpeedBoost <= 0)
                                speedToSet_ImmuneToSpeedBoost = fgObject.UnitData.MoveSpeed;
                            else if (fgObject.UnitData.MoveSpeed < speedToSet_ImmuneToSpeedBoost)
                                speedToSet_ImmuneToSpeedBoost = fgObject.UnitData.MoveSpeed;
                        }
                        else
                        {
                            if (speedToSet_nonImmune <= 0)
                                speedToSet_nonImmune = fgObject.UnitData.MoveSpeed;
                            else if (fgObject.UnitData.MoveSpeed < speedToSet_nonImmune)
                                speedToSet_nonImmune = fgObject.UnitData.MoveSpeed;
                        }
                    }
                    toUse = SB_ShouldRespectMaxSpeed;
                }
                else
                    toUse = SB_ShouldOverrideMaxSpeed;
                if (toUse.Length > 0) toUse.Append(',');
                toUse.Append(fromMove);
            }

            // Each transport can get up to two SetTransportTarget commands, one for each list that
            // ended up non-empty.
            if (SB_ShouldRespectMaxSpeed.Length > 0)
            {
                GameCommand command = GameCommand.Create(GameCommandType.SetTransportTarget, false);
                command.Fill(SB_ShouldRespectMaxSpeed.ToString(), destinationRollup, TryDock, ExcludeGateways, speedToSet_nonImmune, speedToSet_ImmuneToSpeedBoost);
                this.RequestGameCommand(command);
            }

            if (SB_ShouldOverrideMaxSpeed.Length > 0)
            {
                GameCommand command = GameCommand.Create(GameCommandType.SetTransportTarget, false);
                command.Fill(SB_ShouldOverrideMaxSpeed.ToString(), destinationRollup, TryDock, ExcludeGateways, 0, 0);
                this.RequestGameCommand(command);
            }
        }
    }
    /// <summary>
    /// Takes the selected scouts that cloak, are not hero ships, can move and are orbiting the same
    /// planet as the first qualifying scout. Each scout is sent to a different nearby planet in
    /// distance order, and the planets wrap around when there are more scouts than targets.
    /// Example: 3 scouts and 2 planets give planets[0], planets[1], planets[0].
    /// </summary>
    public void IssueOrderToSelection_AutoPicket()
    {
        List<ForegroundObject> units = new List<ForegroundObject>();
        Planet sharedPlanet = null;
        for (int i = 0; i < this.selectedObjs.Count; i++)
        {
            ForegroundObject fgObject = this.selectedObjs[i];
            if (!fgObject.UnitData.Immutable.IsScout) continue;
            if (fgObject.UnitData.Immutable.IsHeroShip) continue;
            if (!fgObject.UnitData.Immutable.HasCloaking) continue;
            if (fgObject.UnitData.MoveSpeed <= 0) continue;
            if (fgObject.EffectiveMoveSpeed <= 0) continue;
            if (fgObject.CurrentPlanet == null) continue;
            // The first qualifying scout fixes the shared planet, and qualifying scouts elsewhere
            // are left out.
            if (sharedPlanet == null) sharedPlanet = fgObject.CurrentPlanet;
            if (fgObject.CurrentPlanet != sharedPlanet) continue;
            units.Add(fgObject);
        }
        // If no scout qualified, sharedPlanet stays null and no orders are issued.
        if (sharedPlanet == null) return;
        List<Planet> planets = new List<Planet>();
        for (int i = 0; i < this.planets.Count; i++ )
        {
            Planet planet = this.planets[i];
            if (planet.IsObstacle) continue;
            if (planet.IsOffroad) continue;
            if (planet == sharedPlanet) continue;
            if (!planet.KnownToHumans()) continue;
            // Obstacles, offroad planets, the shared planet, planets unknown to humans and planets
            // scouted less than 5 game seconds ago are not targets.
            if (Instance.GameSecond - planet.LastScoutedGameSecond < 5) continue;
            planets.Add(planet);
        }
        if (planets.Count <= 0) return;
        // This has to run before the sort because the comparer reads the DistanceFromFirstPlanet
        // values it fills, measured from the shared planet.
        MapGenerator.FindDistancesFromFirstPlanet(sharedPlanet);
        planets.Sort(delegate(Planet Left, Planet Right)
            {
                return Left.DistanceFromFirstPlanet.CompareTo(Right.DistanceFromFirstPlanet);
            });
        int index = 0;
        for (int i = 0; i < units.Count; i++ )
        {
            ForegroundObject unit = units[i];
            Planet toGoTo = planets[index];
            index++;
            if (index >= planets.Count) index = 0;

            // Each scout gets its own SetWormholePath command with
            // TargetLogicType.Continuous_Picket.
            GameCommand command = GameCommand.Create(GameCommandType.SetWormholePath, false);
            command.Fill(unit.FGObjectNumber, "A" + toGoTo.PlanetNumber, 0, 0, 0, 0, ((int)TargetLogicType.Continuous_Picket));
            this.RequestGameCommand(command);
        }
    }
    /// <summary>
    /// Sends all selected non-hero scouts in one SetAutoExplore command. The StringBuilder itself
    /// is passed to Fill, not a string.
    /// </summary>
    public void IssueOrderToSelection_SetAutoExplore()
    {
        StringBuilder SB = new StringBuilder();
        bool First = true;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
            if (!fgObject.UnitData.Immutable.IsScout) continue;
            if (fgObject.UnitData.Immutable.IsHeroShip) continue;
            if (First) First = false; else SB.Append(",");
            SB.Append(fgObject.FGObjectNumber);
        }
        if (SB.Length > 0)
        {
            GameCommand command = GameCommand.Create(GameCommandType.SetAutoExplore, false);
            command.Fill(SB);
            Game.Instance.RequestGameCommand(command);
        }
    }
    /// <summary>
    /// Selects movable units with positive BaseKnowledgeProduction and sends them with the same
    /// SetAutoExplore command type used for scouts.
    /// </summary>
    public void IssueOrderToSelection_SetAutoGatherKnowledge()
    {
        StringBuilder SB = new StringBuilder();
        bool First = true;
        foreach (ForegroundObject fgObject in Game.Instance.selectedObjs)
        {
            if (fgObject.UnitData.Immutable.BaseKnowledgeProduction <= 0) continue;
            if (fgObject.UnitData.MoveSpeed <= 0) continue;
            if (First) First = false; else SB.Append(",");
            SB.Append(fgObject.FGObjectNumber);
        }
        if (SB.Length > 0)
        {
            GameCommand command = GameCommand.Create(GameCommandType.SetAutoExplore, false);
            command.Fill(SB);
            Game.Instance.RequestGameCommand(command);
        }
    }
    #endregion Keybindings
    
    /// <summary>
    /// Toggles between planet and galaxy view. Alerts are hidden only when entering galaxy view,
    /// while the context menu and the forced minimap are reset on every switch.
    /// </summary>
    public void SwitchBetweenPlanetAndGalaxyView()
    {
        this.ShowGalaxyView = !this.ShowGalaxyView;
        if (this.ShowGalaxyView) 
            AlertsWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
        ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
        MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen = false;
        // Going through the InputMode setter means leaving ship placement also resets the
        // placement template.
        this.InputMode = InputMode.Normal;
        IsThereAnyReasonToDrawAFrameRightNow = true;
    }

    #region KeyBinding stuff
    /// <summary>
    /// Ctrl, Alt and Shift are recorded even while a menu is showing, so modifier state stays
    /// current. Every other bind is ignored while a menu is up.
    /// </summary>
    public void LogKeyDown(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Ctrl:
            case KeyBind.Alt:
            case KeyBind.Shift:
                {
                    this.ActiveKeyBinds[(int)Bind] = true;
                    break;
                }
        }
        if (Game.Instance.IsMenuShowing)
            return;
        this.ActiveKeyBinds[(int)Bind] = true;
    }
    #endregion

    /// <summary>
    /// Setting the mode always requests a redraw, even when the new value is refused.
    /// </summary>
    public InputMode InputMode
    {
        get { return this.inputMode; }
        set
        {
            IsThereAnyReasonToDrawAFrameRightNow = true;
            // Leaving ShipPlacement clears the default template's first item and restores it as
            // the active template, so an old choice does not carry over.
            if (inputMode == InputMode.ShipPlacement && !(inputMode == value))
            {
                this.DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem = ForegroundObjectType.None;
                this.ShipPlacementConstructionTemplate = DefaultSinglePlacementConstructionTemplate;
            }
            // Entering ShipPlacement without a template whose first placement names an item is
            // silently refused. Example: if the first RightItem is None, the mode stays as it was
            // and PopupListbox is not cleared.
            if (value == InputMode.ShipPlacement && (this.ShipPlacementConstructionTemplate == null || this.ShipPlacementConstructionTemplate.UnitPlacements.Count <= 0 || this.ShipPlacementConstructionTemplate.UnitPlacements[0].RightItem == ForegroundObjectType.None))
                return;
            if (PopupListbox != null)
                PopupListbox.ClearItems();
            this.inputMode = value;
        }
    }

    /// <summary>
    /// Order per call: key scrolling for each held direction (opposite keys cancel each other),
    /// then zoom, then optional centering on the selection, then mouse edge panning.
    /// </summary>
    public void ScrollHandling()
    {
        if (this.ActiveKeyBinds[(int)KeyBind.Up])
            this.KeyScroll(0, -1);
        if (this.ActiveKeyBinds[(int)KeyBind.Down])
            this.KeyScroll(0, 1);
        if (this.ActiveKeyBinds[(int)KeyBind.Left])
            this.KeyScroll(-1, 0);
        if (this.ActiveKeyBinds[(int)KeyBind.Right])
            this.KeyScroll(1, 0);

        this.CheckZoom();
        if (this.ActiveKeyBinds[(int)KeyBind.CenterOnSelection])
            SetViewportCenteredOnSelectedUnits();
        this.MouseScroll();
    }

    /// <summary>
    /// Pans the viewport when the cursor is within 10 pixels of a screen edge. Returns early when
    /// the application acts unfocused, in galaxy view, when edge panning is off, or at game start.
    /// </summary>
    public void MouseScroll()
    {
        if (GetApplicationShouldActAsIfItDoesNotHaveFocus(false,false))
            return; 
        // thingToShow is created only when both debug settings are on, and every later use checks
        // the same two settings so it is never touched while null.
        StringBuilder thingToShow = null;
        if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
        {
            thingToShow = new StringBuilder();
            thingToShow.Append("Game.MouseScroll(), game second: ").AppendLine(Game.Instance.GameSecond.ToString());
            thingToShow.Append("ScreenPoint: ").AppendLine(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.ToString());
            thingToShow.Append("WorldPoint: ").AppendLine(ZenmevelMouseInput.NonGUIInstance.WorldPoint.ToString());
            thingToShow.Append("Input.mousePosition: ").AppendLine(Input.mousePosition.ToString());
        }
        if (this.ShowGalaxyView || !this.GameSettings.AllowEdgePanning)
        {
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                if (this.ShowGalaxyView)
                    thingToShow.AppendLine("Cancelled for ShowGalaxyView.");
                if (!this.GameSettings.AllowEdgePanning)
                    thingToShow.AppendLine("Cancelled for !this.GameSettings.AllowEdgePanning.");
                // Each debug exit writes the log so far to EdgeScrollingDebuggingInfo.txt before
                // returning.
                Configuration.WriteToInfoFile("EdgeScrollingDebuggingInfo.txt", thingToShow.ToString ());
            }
            return;
        }
        if (this.RunStatus == RunStatus.GameStart) //do not scroll when we are first starting
        {
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
                Game.Instance.DebugOutputOn)
            {
                thingToShow.AppendLine("Cancelled for this.RunStatus == RunStatus.GameStart.");
                Configuration.WriteToInfoFile("EdgeScrollingDebuggingInfo.txt", thingToShow.ToString());
            }
            return;
        }
        // The step is scaled by frame time and divided by zoom, so a larger zoom value pans fewer
        // units. Example: speed 2000, delta 0.016, zoom 0.5 gives ceil(64) = 64, and the step is
        // never below 1.
        int moveAmount = (int)Math.Ceiling(this.GameSettings.BasePanSpeed.ToDoubleNonSim() * Game.Instance.RealControlsDeltaTime / this.Zoom.ToFloatNonSim());
        if (moveAmount < 1)
            moveAmount = 1;
        // Shift normally doubles the step, and ReversePanSpeed flips this so the step is doubled
        // unless Shift is held.
        if (this.GameSettings.ReversePanSpeed)
        {
            if (!this.ActiveKeyBinds[(int)KeyBind.Shift])
                moveAmount *= 2;
        }
        else
        {
            if (this.ActiveKeyBinds[(int)KeyBind.Shift])
                moveAmount *= 2;
        }
        if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
        {
            thingToShow.Append("moveAmount: ").AppendLine(moveAmount.ToString());
        }
        
        int centerX = this.ViewportCenterX;
        int centerY = this.ViewportCenterY;
        if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
        {
            thingToShow.Append("Original centerX: ").AppendLine(centerX.ToString());
            thingToShow.Append("Original centerY: ").AppendLine(centerY.ToString());
        }
        // X and Y are handled separately, so a cursor in a corner pans diagonally. The left and
        // top checks come before right and bottom.
        if (ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X <= 10)
        {
            centerX -= moveAmount;
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.Append("X Case Left, centerX: ").AppendLine(centerX.ToString());
            }
        }
        else if (ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X >= this.ActualWidth - 10)
        {
            centerX += moveAmount;
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.Append("X Case Right, centerX: ").AppendLine(centerX.ToString());
            }
        }
        else
        {
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.AppendLine("X Case No Change");
            }
        }
        if (ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y <= 10)
        {
            centerY -= moveAmount;
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.Append("Y Case Up, centerY: ").AppendLine(centerY.ToString());
            }
        }
        else if (ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y >= this.ActualHeight - 10)
        {
            centerY += moveAmount;
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.Append("Y Case Down, centerY: ").AppendLine(centerY.ToString());
            }
        }
        else
        {
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.AppendLine("Y Case No Change");
            }
        }
        // The viewport is set only when a center coordinate actually changed.
        if (centerX != this.ViewportCenterX ||
            centerY != this.ViewportCenterY)
        {
            this.SetViewportCenter(centerX, centerY);
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
            {
                thingToShow.AppendLine("Called SetViewportCenter");
            }
        }
        else
        {
            if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
                Game.Instance.DebugOutputOn)
            {
                thingToShow.AppendLine("Did Not Call SetViewportCenter (no scroll)");
            }
        }
        // The log is written on every call that gets past the early exits, including calls where
        // no scroll happened.
        if (Game.Instance.GameSettings.EnableEdgeScrollingDebugging &&
            Game.Instance.DebugOutputOn)
        {
            Configuration.WriteToInfoFile("EdgeScrollingDebuggingInfo.txt", thingToShow.ToString());
        }
    }
}
