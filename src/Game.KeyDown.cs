/*
 * Handles the first key-down of each bound key for the partial Game class, turning one KeyBind
 * into UI toggles, server requests, local selection changes or queued game commands. Each press
 * first passes a loading and input-context gate, then updates two per-bind timestamp dictionaries
 * to detect double and triple presses. A large switch then does the work for that bind. Many cases
 * read ActiveKeyBinds, indexed by KeyBind value or by a raw slot number, to see which modifier
 * binds are held. Simulation changes are sent through RequestGameCommand or NetworkClientWrapper,
 * while selection and camera changes happen locally through IsSelectedNonSim, SetPlanet and
 * SetViewportCenter. After the switch, a bind flagged TriesToAutoCloseContextMenu triggers
 * CheckForContextMenuAutoClose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zenmevel.Universal;
using Zenmevel.Universal.FileParsing.Excel;
using UnityEngine;

public partial class Game {
    /// <summary>
    /// Entry point for the first key-down of a bind. The order is fixed: the gate checks, then the
    /// press-timing bookkeeping, then the switch, then the context-menu auto-close check. Several
    /// control-group paths use return instead of break, so they skip that final auto-close check.
    /// </summary>
    public void OnKeyDownFirst(KeyBind Bind) {
        // While the loading window is due to be drawn, every bind is ignored, including AnyTime
        // ones, and no press timing is recorded.
        if (LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame) return;
        // A bind whose InputContext is not AnyTime is dropped in three cases: the full input check
        // is not allowed, a menu is showing, or the run is neither Running nor Paused. AnyTime
        // binds skip this test and go on to the switch.
        if (Instance.GameSettings.Bindings.Bindings[Bind].InputContext != InputContext.AnyTime &&
            (!(CanDoFullInputCheck && !Instance.IsMenuShowing) ||
             (Instance.RunStatus != RunStatus.Running && Instance.RunStatus != RunStatus.Paused))) {
            return;
        }

        // Press timing is tracked separately for each bind, so pressing two different keys in
        // quick succession never counts as a double press.
        bool doubleClick = false;
        bool tripleClick = false;
        // Record this press. A second press within 350 ms of the previous one is a double. For
        // example, with presses at 0, 200 and 400 ms, the 200 ms press gives doubleClick true and
        // stores 0 as the next-to-last time. The 400 ms press compares 400-200 and 200-0, both at
        // most 350, so it is a triple.
        if (!lastButtonDownFirst.ContainsKey(Bind)) lastButtonDownFirst[Bind] = DateTime.Now;
        else {
            DateTime lastTime = lastButtonDownFirst[Bind];
            lastButtonDownFirst[Bind] = DateTime.Now;
            doubleClick = (DateTime.Now - lastTime).TotalMilliseconds <= 350;
            // The next-to-last entry is only seeded on the second ever press of this bind, so the
            // earliest a triple can be reported is the third press.
            if (!nextToLastButtonDownFirst.ContainsKey(Bind)) nextToLastButtonDownFirst[Bind] = lastTime;
            else {
                DateTime lastTime2 = nextToLastButtonDownFirst[Bind];
                nextToLastButtonDownFirst[Bind] = lastTime;
                // A triple needs both gaps within 350 ms. It replaces the double, so at most one
                // of the two flags is true. A fourth quick press, such as one at 600 ms, is again
                // a triple because the window slides.
                tripleClick = doubleClick && (lastTime - lastTime2).TotalMilliseconds <= 350;
                if (tripleClick) doubleClick = false;
            }
        }
        switch (Bind) {
            case KeyBind.Debug:
                // When debug text is showing, the first press only clears it. Otherwise the press
                // toggles one output mode and always turns the other off, so debug and network
                // output are never both enabled by this key.
                if (DebugText != "") DebugText = "";
                else {
                    // Holding QueueAttackOrWormholeOrder while pressing Debug selects network
                    // output instead of debug output.
                    if (ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder]) {
                        DebugOutputOn = false;
                        NetworkOutputOn = !NetworkOutputOn;
                    } else {
                        NetworkOutputOn = false;
                        DebugOutputOn = !DebugOutputOn;
                    }
                }
                break;
            case KeyBind.ShowInGameMenu:
                // Flips the menu's draw flag, so the same key both opens and closes the in-game
                // menu.
                InGameMenu.Instance.ShouldBeDrawnNextGUIFrame = !InGameMenu.Instance.ShouldBeDrawnNextGUIFrame;
                break;
            case KeyBind.TakeScreenshot:
                // Screenshots go into a Screenshots subfolder of the local application data
                // folder, created on first use. Each file is named with a formatted timestamp and
                // a .png extension.
                string path = Configuration.GetLocalApplicationDataFolder() + "Screenshots/";
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                string filename = path + "Screenshot_" + Configuration.GetFormattedDateTimeStamp(DateTime.Now) +
                                  ".png";
                Application.CaptureScreenshot(filename);
                break;
            case KeyBind.OpenChatPopup:
                // The chat popup only opens if it is not already showing and no tutorial is
                // active. While a tutorial runs, the enter-style bind goes to AdvanceTutorial
                // instead.
                if (!ChatPopup.Instance.ShouldBeDrawnNextGUIFrame && CurrentTutorial == null) ChatPopup.Instance.Show();
                break;
            case KeyBind.AdvanceTutorial:
                if (CurrentTutorial != null) CurrentTutorial.OnEnterKeyPressed();
                break;
            case KeyBind.SimSpeedPlus:
            case KeyBind.AliasSimSpeedPlus:
                // With ChangeTurnBufferWithSimSpeed held, the same key asks the server to change
                // the network setting instead of the sim speed. The argument is the string "1" for
                // plus and "-1" for minus.
                if (ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_RequestNetworkChange,
                        "1");
                else NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_RequestSpeedChange, "1");
                break;
            case KeyBind.SimSpeedMinus:
            case KeyBind.AliasSimSpeedMinus:
                if (ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_RequestNetworkChange,
                        "-1");
                else NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_RequestSpeedChange, "-1");

                break;
            case KeyBind.SwitchBetweenPlanetAndGalaxyView:
                // Does nothing while MoveInQueueOrSetPriority is held. The SetPriorityTo cases
                // below act only while that bind is held.
                if (!ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority]) {
                    SwitchBetweenPlanetAndGalaxyView();
                    Instance.PlaySound("TabChange", SoundType.Interface);
                }

                break;
            case KeyBind.ZoomToPredefinedLevel1:
                // The four predefined zoom levels map to buttons zoom0..zoom3, each of which may
                // be null. A null button makes the key do nothing.
                if (zoom0 != null) zoom0.DoTypeClicked(true);
                break;
            case KeyBind.ZoomToPredefinedLevel2:
                if (zoom1 != null) zoom1.DoTypeClicked(true);
                break;
            case KeyBind.ZoomToPredefinedLevel3:
                if (zoom2 != null) zoom2.DoTypeClicked(true);
                break;
            case KeyBind.ZoomToPredefinedLevel4:
                if (zoom3 != null) zoom3.DoTypeClicked(true);
                break;
            case KeyBind.InitiateTogglePauseGame:
            case KeyBind.InitiateTogglePauseGameAlias:
                // No request is sent while IsPausing is set. Otherwise a Running game reports "1"
                // and a Paused game reports "0" to the server; any other run status sends nothing.
                if (!IsPausing) {
                    if (RunStatus == RunStatus.Running)
                        NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                    else if (RunStatus == RunStatus.Paused)
                        NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "0");
                }

                break;
            case KeyBind.GoToMostRecentFlare:
                Flare mostRecentFlare = null;
                // Scans every planet's flares but keeps only those from the UI player's team. It
                // picks the flare with the most TurnsRemaining; on ties the first one found is
                // kept.
                for (int i = 0; i < planets.Count; i++) {
                    Planet p = planets[i];
                    foreach (Flare f in p.Flares) {
                        if (!Player.AreSameTeam(f.FromPlayer,
                            Instance.GetLocalPlayerNumber(
                                GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))) continue;
                        if (mostRecentFlare == null || mostRecentFlare.TurnsRemaining < f.TurnsRemaining)
                            mostRecentFlare = f;
                    }
                }

                if (mostRecentFlare != null) {
                    SetPlanet(mostRecentFlare.CurrentPlanet, false);
                    // A flare whose X coordinate is above 60000 switches to galaxy view, hiding
                    // the alerts and context menu windows, instead of centering the planet
                    // viewport. If no team flare exists, the Buzz sound plays.
                    if (mostRecentFlare.LocationCenter.X > 60000) {
                        if (!ShowGalaxyView) {
                            ShowGalaxyView = true;
                            AlertsWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                            ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                        }
                    } else
                        SetViewportCenter(mostRecentFlare.LocationCenter.X, mostRecentFlare.LocationCenter.Y);
                } else
                    PlaySound("Buzz");
                break;
            case KeyBind.SelectFirstIdleShipInSelection:
                //Select the first ship that hasn't been given a command
                ForegroundObject idleShip = null;
                // Picks the first selected unit that is alive, not being removed, has no
                // destination, no player-set kill target and no queued commands. The scan follows
                // selectedObjs order.
                foreach (ForegroundObject selu in selectedObjs) {
                    if (selu.Health <= 0 || selu.ToBeRemoved) continue;
                    if (!Mat.IsPointEmpty(selu.DestinationPoint) ||
                        (selu.ObjectToKill != null && selu.ObjectToKillSetByPlayer)) continue;
                    if (selu.CurrentCommands != null && selu.CurrentCommands.Count > 0) continue;
                    idleShip = selu;
                    break;
                }

                if (idleShip != null) {
                    // The whole local selection is replaced by that one idle unit. The redraw
                    // flags make the change visible at once.
                    ClearLocalShipSelection();
                    selectedObjs.Add(idleShip);
                    idleShip.IsSelectedNonSim = true;
                    SelectedChangedNonSim = true;
                    IsThereAnyReasonToDrawAFrameRightNow = true;
                }

                break;
            case KeyBind.ControlGroup_0:
            case KeyBind.ControlGroup_1:
            case KeyBind.ControlGroup_2:
            case KeyBind.ControlGroup_3:
            case KeyBind.ControlGroup_4:
            case KeyBind.ControlGroup_5:
            case KeyBind.ControlGroup_6:
            case KeyBind.ControlGroup_7:
            case KeyBind.ControlGroup_8:
            case KeyBind.ControlGroup_9:
                // Control-group keys do nothing without a current planet or during Setup. They
                // also do nothing while slot 23 of ActiveKeyBinds is held.
                if (LocalCurrentPlanetNonSim == null || RunStatus == RunStatus.Setup) break;
                if (ActiveKeyBinds[23]) {
                    break;
                }


                // The group index comes from the enum name, so ControlGroup_7 yields 7. This
                // depends on the KeyBind names keeping the ControlGroup_ prefix followed by a
                // single number.
                int whichBinding = Convert.ToInt32(Bind.ToString().Replace("ControlGroup_", ""));
                // The group membership is read from the player whose UI is being shown, which can
                // differ from the logged-in player.
                List<ForegroundObject> groupBefore =
                    Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)
                        .HumanControlGroups[whichBinding];
                // Holding SetControlGroup, or slot 127, edits the group's membership. Without
                // either, the press recalls the group into the selection.
                if (ActiveKeyBinds[(int)KeyBind.SetControlGroup] || ActiveKeyBinds[127]
                ) //This is for changing what is in the group to the new selection
                {
                    // Collects the selected, living, not-removed units on this planet owned by the
                    // UI player, keyed by FGObjectNumber. A second unit with an already-used
                    // number makes Add throw; the catch drops it, keeping the first.
                    Dictionary<int, ForegroundObject> sels = new Dictionary<int, ForegroundObject>();
                    List<ForegroundObject> units = Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in units) {
                        if (!o.IsSelectedNonSim || o.Health <= 0 || o.ToBeRemoved ||
                            o.UnitData.PlayerNumber != Instance.GetLocalPlayerNumber(
                                GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                            continue;
                        try {
                            sels.Add(o.FGObjectNumber, o);
                        }
                        catch {
                            //duplicate number among objects; ignore it
                        }
                    }

                    //remove unselected things from the control group; if it's empty, this should have no effect
                    if (!ActiveKeyBinds[(int)KeyBind.RemoveFromControlGroup]) {
                        StringBuilder unset;
                        // Without AddToControlGroup held, this is a replace: every current member
                        // not in the new selection is unset first. With it held, existing members
                        // stay and the selection is only added.
                        bool is2 = ActiveKeyBinds[(int)KeyBind.AddToControlGroup];
                        if (!is2) {
                            // Object numbers are joined with commas, for example "12,15,30". No
                            // command is sent when nothing needs unsetting.
                            unset = new StringBuilder();
                            foreach (ForegroundObject o in groupBefore) {
                                if (sels.ContainsKey(o.FGObjectNumber)) continue;
                                if (unset.Length > 0) unset.Append(",");
                                unset.Append(o.FGObjectNumber);
                            }

                            if (unset.Length > 0) // can be empty
                            {
                                GameCommand unsetter = GameCommand.Create(GameCommandType.UnsetControlGroup, false);
                                unsetter.Fill(new object[] { whichBinding, unset.ToString() });
                                Instance.RequestGameCommand(unsetter);
                            }
                        }

                        //And now add the selection to the group
                        unset = new StringBuilder();
                        // With SetControlGroupExclusively held, every selected unit is sent even
                        // if already in this group, and the flag travels with the command.
                        // Otherwise units already flagged for this group are skipped.
                        bool isTight = ActiveKeyBinds[(int)KeyBind.SetControlGroupExclusively];
                        foreach (ForegroundObject o in sels.Values) {
                            if (o.ControlGroup != null && o.ControlGroup[whichBinding] && !isTight) continue;
                            if (unset.Length > 0) unset.Append(",");
                            unset.Append(o.FGObjectNumber);
                        }

                        if (unset.Length > 0) {
                            GameCommand setter = GameCommand.Create(GameCommandType.SetControlGroup, false);
                            // The SetControlGroup payload is the group index, the comma-joined
                            // object numbers and the exclusive flag. The group changes only when
                            // the command is processed, not here.
                            setter.Fill(new object[] { whichBinding, unset.ToString(), isTight });
                            Instance.RequestGameCommand(setter);
                        }
                    } else {
                        // With RemoveFromControlGroup held, only group members that are currently
                        // selected are unset. Unselected members and selected non-members are left
                        // alone.
                        StringBuilder remove = new StringBuilder();
                        foreach (ForegroundObject o in groupBefore) {
                            if (o.IsSelectedNonSim) {
                                if (remove.Length > 0) remove.Append(",");
                                remove.Append(o.FGObjectNumber);
                            }
                        }

                        if (remove.Length > 0) // can be empty
                        {
                            GameCommand unsetter = GameCommand.Create(GameCommandType.UnsetControlGroup, false);
                            unsetter.Fill(new object[] { whichBinding, remove.ToString() });
                            Instance.RequestGameCommand(unsetter);
                        }
                    }
                } else //this is for using the selection
                {
                    // Recalling an empty group does nothing at all, and the current selection is
                    // kept.
                    if (groupBefore.Count > 0) {
                        if (!ActiveKeyBinds[53]) {
                            // Slot 55 held inverts the filter. Normally only members with
                            // IsOmittedFromControlGroupSelection false are used; inverted, only
                            // members with it true are used. Slot 53 held takes the else branch at
                            // the end instead.
                            bool isInverse = ActiveKeyBinds[55];
                            bool selectBuildingsInstead = ActiveKeyBinds[(int)KeyBind.AddControlGroupToSelection];

                            // Unless AddControlGroupToSelection is held, every selected unit on
                            // this planet is deselected except group members that pass the
                            // omission filter. With it held, the existing selection stays and the
                            // group is added to it.
                            if (!selectBuildingsInstead) {
                                //clear the selection of everything not currently in the group
                                //go through each one in the local player, and if it is not part of our group, set it to false
                                List<ForegroundObject> units = Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
                                foreach (ForegroundObject o in units) {
                                    if (!o.IsSelectedNonSim ||
                                        (o.ControlGroup != null && o.ControlGroup[whichBinding] && o.UnitData
                                             .Immutable
                                             .IsOmittedFromControlGroupSelection ==
                                         isInverse)) continue;
                                    o.IsSelectedNonSim = false;
                                }
                            }

                            //On a double press, center on the group if any of it is on this planet
                            if (doubleClick) {
                                // On a double press, if any living, filtered member is on the
                                // current planet, the camera centers on the selection and stops.
                                // This relies on the previous press having already selected those
                                // members.
                                bool anyOnScreen = false;
                                foreach (ForegroundObject o in groupBefore) {
                                    if (o.CurrentPlanet != LocalCurrentPlanetNonSim || o.Health <= 0 ||
                                        o.ToBeRemoved)
                                        continue;
                                    if (o.UnitData.Immutable.IsOmittedFromControlGroupSelection != isInverse)
                                        continue;
                                    anyOnScreen = true;
                                    break;
                                }

                                if (anyOnScreen) {
                                    SetViewportCenteredOnSelectedUnits();
                                    return;
                                }
                            }

                            // Gathers the planets holding living, filtered members. Members
                            // already selected on the current planet only set anyOnCurrentPlanet
                            // and do not add a planet. Members selected elsewhere are deselected
                            // here.
                            List<Planet> planetsToGoThroughForGroup = new List<Planet>();
                            bool anyOnCurrentPlanet = false;
                            foreach (ForegroundObject o in groupBefore) {
                                if (o.CurrentPlanet == null || o.Health <= 0 || o.ToBeRemoved) continue;
                                if (o.UnitData.Immutable.IsOmittedFromControlGroupSelection != isInverse)
                                    continue;
                                if (o.IsSelectedNonSim) {
                                    if (o.CurrentPlanet == LocalCurrentPlanetNonSim) {
                                        anyOnCurrentPlanet = true;
                                        continue;
                                    }

                                    o.IsSelectedNonSim = false;
                                }

                                if (!planetsToGoThroughForGroup.Contains(o.CurrentPlanet))
                                    planetsToGoThroughForGroup.Add(o.CurrentPlanet);
                            }

                            // Planets are ordered by PlanetNumber, and the first one at or after
                            // the current planet's number is chosen, wrapping to the lowest. For
                            // example, with members on planets 3, 8 and 12, current planet 9 gives
                            // 12 and current planet 13 gives 3.
                            planetsToGoThroughForGroup.Sort((s1, s2) =>
                                s1.PlanetNumber.CompareTo(s2.PlanetNumber)); //put these in some reliable order
                            Planet newPlanet = null;
                            if (planetsToGoThroughForGroup.Count > 0) {
                                foreach (Planet p in
                                    planetsToGoThroughForGroup) //find the first planet at or after the current one that has one of our ships
                                    if (p.PlanetNumber >= LocalCurrentPlanetNonSim.PlanetNumber) {
                                        newPlanet = p;
                                        break;
                                    }

                                if (newPlanet == null)
                                    newPlanet = planetsToGoThroughForGroup[
                                        0]; //nothing after, so loop around to the first planet
                            }

                            // A null target means no living, filtered member exists on any planet,
                            // so the press stops here.
                            if (newPlanet == null) return;

                            bool switchingPlanetsInDoingThis = LocalCurrentPlanetNonSim != newPlanet;
                            // If selected members already sit on the current planet, a single or
                            // double press stays put rather than jumping. Only a triple press
                            // forces the jump to the next planet with members.
                            if (switchingPlanetsInDoingThis && anyOnCurrentPlanet && !tripleClick) {
                                return; //no reason to switch planets, it's staying on the current one
                            }

                            // When switching, the old planet's selection is cleared before the
                            // planet changes. GameSettings decides whether the zoom is restored on
                            // arrival.
                            if (switchingPlanetsInDoingThis) {
                                List<ForegroundObject> units = Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
                                foreach (ForegroundObject o in units)
                                    if (o.IsSelectedNonSim)
                                        o.IsSelectedNonSim = false;
                                SetCurrentPlanet(newPlanet, GameSettings.RestoreZoomWhenActivatingControlGroup);
                                // Holding QueueAttackOrWormholeOrder keeps whatever is already
                                // selected on the new planet. Otherwise that selection is cleared
                                // too, and the input mode is reset to Normal.
                                if (!ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder]) //Clear the selection when switching planets
                                {
                                    units = Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
                                    foreach (ForegroundObject o in units)
                                        if (o.IsSelectedNonSim)
                                            o.IsSelectedNonSim = false;
                                }

                                InputMode = InputMode.Normal; //Also cancel whatever they are trying to do, just in case
                            }

                            // Selects every filtered member now on the current planet. This loop
                            // checks only planet and filter, not health or removal.
                            foreach (ForegroundObject o in groupBefore) {
                                if (o.CurrentPlanet != LocalCurrentPlanetNonSim) continue;
                                if (o.UnitData.Immutable.IsOmittedFromControlGroupSelection != isInverse)
                                    continue;
                                o.IsSelectedNonSim = true;
                            }

                            // The camera recenters only after a planet switch. On the same planet
                            // the view stays where it is.
                            if (switchingPlanetsInDoingThis)
                                SetViewportCenteredOnSelectedUnits(); //Center those, but only if you changed values
                        } else {
                            // Deselects units on this planet whose ControlGroup flag for this index is
                            // set. This branch is only reached when slot 53 is held.
                            List<ForegroundObject> units = Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
                            foreach (ForegroundObject o in units) {
                                if (o.ControlGroup != null && o.ControlGroup[whichBinding])
                                    o.IsSelectedNonSim = false;
                            }
                        }
                    }
                }

                break;
            case KeyBind.SetPriorityTo_0:
                // Each SetPriorityTo key fires its priority button only while
                // MoveInQueueOrSetPriority is held and neither QueueAttackOrWormholeOrder nor
                // ChangeTurnBufferWithSimSpeed is held. The button field may be null.
                if (priority0 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority0.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_1:
                if (priority1 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority1.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_2:
                if (priority2 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority2.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_3:
                if (priority3 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority3.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_4:
                if (priority4 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority4.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_5:
                if (priority5 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority5.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_6:
                if (priority6 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority6.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_7:
                if (priority7 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority7.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_8:
                if (priority8 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority8.DoTypeClicked(true);
                break;
            case KeyBind.SetPriorityTo_9:
                if (priority9 != null && ActiveKeyBinds[(int)KeyBind.MoveInQueueOrSetPriority] &&
                    !ActiveKeyBinds[(int)KeyBind.QueueAttackOrWormholeOrder] && !ActiveKeyBinds[(int)KeyBind.ChangeTurnBufferWithSimSpeed])
                    priority9.DoTypeClicked(true);
                break;
            case KeyBind.OpenPlanetNotes:
                // The notes button and the two flare buttons may be null. StartFlare uses the
                // galaxy-view button or the planet-view button depending on the current view.
                if (notes != null) notes.DoTypeClicked(true);
                break;
            case KeyBind.StartFlare:
                if (ShowGalaxyView) {
                    if (flareGalaxy != null) flareGalaxy.DoTypeClicked(true);
                } else {
                    if (flare != null) flare.DoTypeClicked(true);
                }

                break;

            case KeyBind.SetGalaxyFilterTo_All:
                // Each filter key sets the galaxy filter, stores it as LastGalaxyFilter and writes
                // the settings to disk. Every press causes a save, even when the filter is
                // unchanged.
                GalaxyFilter = GalaxyDisplayFilter.AllUnits;
                Instance.GameSettings.LastGalaxyFilter = GalaxyFilter;
                Instance.GameSettings.SaveToDisk();
                break;
            case KeyBind.SetGalaxyFilterTo_Allied:
                GalaxyFilter = GalaxyDisplayFilter.AlliedUnits;
                Instance.GameSettings.LastGalaxyFilter = GalaxyFilter;
                Instance.GameSettings.SaveToDisk();
                break;
            case KeyBind.SetGalaxyFilterTo_MyAndAllied:
                GalaxyFilter = GalaxyDisplayFilter.MyAndAlliedUnits;
                Instance.GameSettings.LastGalaxyFilter = GalaxyFilter;
                Instance.GameSettings.SaveToDisk();
                break;
            case KeyBind.SetGalaxyFilterTo_MobileMilitary:
                GalaxyFilter = GalaxyDisplayFilter.MobileMilitaryUnits;
                Instance.GameSettings.LastGalaxyFilter = GalaxyFilter;
                Instance.GameSettings.SaveToDisk();
                break;
            case KeyBind.SetGalaxyFilterTo_MobileMilitaryFirepower:
                GalaxyFilter = GalaxyDisplayFilter.MobileMilitaryFirepower;
                Instance.GameSettings.LastGalaxyFilter = GalaxyFilter;
                Instance.GameSettings.SaveToDisk();
                break;
            case KeyBind.SetGalaxyFilterTo_My:
                GalaxyFilter = GalaxyDisplayFilter.MyUnits;
                Instance.GameSettings.LastGalaxyFilter = GalaxyFilter;
                Instance.GameSettings.SaveToDisk();
                break;

            case KeyBind.SetGalaxyDisplayModeTo_Normal:
                // All display-mode keys go through CheckForSwitchToGalaxyDisplay with the matching
                // GalaxyDisplayMode, so any extra rules for switching are applied there.
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Normal);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_AlliedShips:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Allied_Ships);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_KnowledgeFound:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Knowledge_Found);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_MyAndAlliedShips:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.My_And_Allied_Ships);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_MyShips:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.My_Ships);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_MetalUsed:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Metal_Used);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_MyScienceLabs:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.My_Science_Labs);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_ScoutsAndMissiles:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Scouts_And_Missiles);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_LastScouted:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Last_Scouted);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_Starships:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Starships);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_IncomingWaves:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Incoming_Waves);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_HostileWormholes:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Hostile_Wormholes);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_UnexploredWormholes:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Unexplored_Wormholes);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_NebulaWormholes:
                // The nebula-wormhole and champion modes are only reachable when the scenario
                // reports at least one champion player. Otherwise the key does nothing.
                if (!OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers()) break;
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Nebula_Wormholes);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_Champions:
                if (!OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers()) break;
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Champions);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_AllConstructors:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.All_Constructors);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_HybridHives:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Detected_Hybrids);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_HybridFacilities:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Detected_HybridFacilities);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedAdvancedResearchStations:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedAdvancedResearchStations);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedAdvancedFactories:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedAdvancedFactories);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedAdvancedStarshipConstructors:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedAdvancedStarshipConstructors);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedAIPReducers:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedAIPReducers);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedAIDesignBackupServers:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedAIDesignBackupServers);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedFabricators:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedFabricators);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedBrokenGolems:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedBrokenGolems);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedAsteroids:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedAsteroids);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedThreat:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedThreat);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedCoreShieldGenerators:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedCoreShieldGenerators);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_DetectedMinorFactionObjects:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.DetectedMinorFactionObjects);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_Custom:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.Custom);
                break;
            case KeyBind.SetGalaxyDisplayModeTo_CustomShipType:
                CheckForSwitchToGalaxyDisplay(GalaxyDisplayMode.CustomShipType);
                break;

            case KeyBind.CenterOnFriendlyUnits:
                // Centering on friendly units is left entirely to
                // SetViewportCenteredOnFriendlyUnits.
                SetViewportCenteredOnFriendlyUnits();
                break;
            case KeyBind.SelectCommandStationOrMobileBuilder:
                if (LocalCurrentPlanetNonSim != null) {
                    // Matches the UI player's mobile builders, command-station foldouts and
                    // command stations on this planet. Colony ships are collected separately and
                    // used only when no such match exists.
                    List<ForegroundObject> matches = new List<ForegroundObject>();
                    List<ForegroundObject> deployers = new List<ForegroundObject>();
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (o.UnitData.PlayerNumber != Instance.GetLocalPlayerNumber(
                            GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) continue;
                        if (o.UnitData.Immutable.Type == ForegroundObjectType.MobileBuilder ||
                            o.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationMobileBuilderFoldout ||
                            o.UnitData.Immutable.ShipType == ShipType.Command_Station ||
                            o.UnitData.Immutable.ShipType == ShipType.Command_Station_Core)
                            matches.Add(o);
                        if (o.UnitData.Immutable.Type == ForegroundObjectType.ColonyShip) deployers.Add(o);
                    }

                    if (matches.Count == 0) matches = deployers; //if no command stations etc., use deployers instead.

                    // Cycling through the matches is done by GotoNextSelectedFromGroup. The two
                    // held modifiers decide whether the next match is added to the selection or
                    // whether all matches are selected.
                    GotoNextSelectedFromGroup(matches, localUserPlayerUnits,
                        ActiveKeyBinds[(int)KeyBind.SelectNextAddsToSelection], ActiveKeyBinds[(int)KeyBind.SelectNextSelectsAll]);
                }

                break;
            case KeyBind.SelectScienceLab:
                if (LocalCurrentPlanetNonSim != null) {
                    List<ForegroundObject> matches = new List<ForegroundObject>();
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        // Only the three science-lab types count, and only when owned by the UI
                        // player. Other types fall through the switch without matching.
                        switch (o.UnitData.Immutable.Type) {
                            case ForegroundObjectType.ScienceLab:
                            case ForegroundObjectType.AdvancedResearchStation:
                            case ForegroundObjectType.ScienceLabII:
                                if (o.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber(
                                    GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                                    matches.Add(o);
                                break;
                        }
                    }

                    GotoNextSelectedFromGroup(matches, localUserPlayerUnits,
                        ActiveKeyBinds[(int)KeyBind.SelectNextAddsToSelection], ActiveKeyBinds[(int)KeyBind.SelectNextSelectsAll]);
                }

                break;
            case KeyBind.GalaxyWideSelectOwnScienceLab:
                ForegroundObject scienceLab = null;
                // In planet view the first science lab of the UI player on the current planet is
                // preferred. In galaxy view, or when none is there, the player's first science lab
                // anywhere is used.
                Planet planetForScienceLab = LocalCurrentPlanetNonSim;
                if (ShowGalaxyView) planetForScienceLab = null;
                if (planetForScienceLab != null) {
                    PlanetUnitHumanRollup humanForPlanet =
                        planetForScienceLab.PlayerUnits[
                            Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)];
                    if (humanForPlanet != null && humanForPlanet.HumanMyScienceLabs.Count > 0) {
                        scienceLab = humanForPlanet.HumanMyScienceLabs[0];
                    }
                }

                if (scienceLab == null) {
                    Player local =
                        Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                    if (local != null && local.ScienceLabs.Count > 0) {
                        scienceLab = local.ScienceLabs[0];
                    }
                }

                // A lab on another planet switches to that planet and centers on it. In galaxy
                // view planetForScienceLab is null, so this branch always runs when a lab is
                // found.
                if (scienceLab != null && scienceLab.CurrentPlanet != null) {
                    if (scienceLab.CurrentPlanet != planetForScienceLab) {
                        SetPlanet(scienceLab.CurrentPlanet, false);
                        SetViewportCenter(scienceLab.LocationCenter.X, scienceLab.LocationCenter.Y);
                    }

                    // Only in planet view is the lab made the single selection: every unit on the
                    // current planet is deselected first, then the lab is selected.
                    if (LocalCurrentPlanetNonSim != null && !ShowGalaxyView) {
                        for (int i = 0; i < LocalCurrentPlanetNonSim.FgPlayerUnits.Count; i++)
                            LocalCurrentPlanetNonSim.FgPlayerUnits[i].IsSelectedNonSim = false;

                        scienceLab.IsSelectedNonSim = true;
                    }
                }

                break;
            case KeyBind.GalaxyWideSelectChampion:
                ForegroundObject champObj = null;
                ForegroundObject selectedChamp = null;
                // A selected champion is recognised only when exactly one object is selected and
                // it is a hero ship. Its presence turns the key into a cycle through champions.
                if (selectedObjs.Count ==
                    1) //we can only get one selected champion, and so only if there is a single unit selected
                {
                    ForegroundObject selectedObject = selectedObjs[0];
                    if (selectedObject != null && selectedObject.UnitData.Immutable.IsHeroShip)
                        selectedChamp = selectedObject;
                }

                Planet planetForChamp = LocalCurrentPlanetNonSim;
                if (ShowGalaxyView || selectedChamp != null) planetForChamp = null;
                Player localPlayerForChamp =
                    Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);

                // Without a selected champion, in planet view, the local UI player's champion on
                // this planet is preferred. Failing that, any locally controllable player's
                // champion on this planet is used.
                if (planetForChamp != null) {
                    for (int i = 0; i < localPlayerForChamp.HumanHeroShips.Count; i++) {
                        ForegroundObject hero = localPlayerForChamp.HumanHeroShips[i];
                        if (hero.CurrentPlanet != planetForChamp) continue;

                        champObj = hero;
                        break;
                    }

                    if (champObj == null)
                        for (int playerIndex = 0; playerIndex < players.Length; playerIndex++) {
                            Player player = players[playerIndex];
                            if (!player.GetEffectiveAllowsLocalControl()) continue;
                            for (int i = 0; i < player.HumanHeroShips.Count; i++) {
                                ForegroundObject hero = player.HumanHeroShips[i];
                                if (hero.CurrentPlanet != planetForChamp) continue;

                                champObj = hero;
                                break;
                            }
                        }
                }

                if (champObj == null) {
                    if (selectedChamp ==
                        null) //no selection for us to check against, so just use the first champion we find
                    {
                        // With nothing to cycle from, the local player's first champion is used,
                        // else the first champion of any locally controllable player.
                        if (localPlayerForChamp.HumanHeroShips.Count > 0)
                            champObj = localPlayerForChamp.HumanHeroShips[0];
                        else
                            for (int playerIndex = 0; playerIndex < players.Length; playerIndex++) {
                                Player player = players[playerIndex];
                                if (!player.GetEffectiveAllowsLocalControl()) continue;
                                if (player.HumanHeroShips.Count <= 0) continue;
                                champObj = player.HumanHeroShips[0];
                                break;
                            }
                    } else {
                        //Cycle through the champions
                        ForegroundObject firstHeroFound = null;
                        // Cycling walks players in array order and their HumanHeroShips in list
                        // order, picking the hero right after the selected one. For example, with
                        // heroes A, B and C and B selected, C is chosen. If the selected hero is
                        // never found, nothing is chosen and the key does nothing.
                        bool foundTheOriginal = false;
                        for (int playerIndex = 0; playerIndex < players.Length; playerIndex++) {
                            Player player = players[playerIndex];
                            if (!player.GetEffectiveAllowsLocalControl()) continue;
                            if (player.HumanHeroShips.Count <= 0) continue;
                            for (int i = 0; i < player.HumanHeroShips.Count; i++) {
                                ForegroundObject hero = player.HumanHeroShips[i];
                                if (firstHeroFound == null) firstHeroFound = hero;
                                if (foundTheOriginal) {
                                    champObj = hero;
                                    break;
                                }

                                if (hero == selectedChamp) {
                                    foundTheOriginal = true;
                                    continue;
                                }
                            }

                            if (champObj != null) break;
                        }

                        if (champObj == null && foundTheOriginal && firstHeroFound !=
                            null) //This would happen if it went through all the ships and didn't find any after the selected champ.
                            champObj = firstHeroFound; //If so, of course, just give them the first one found.
                    }
                }

                // A champion on another planet switches the planet without centering here. In
                // planet view the camera then centers on the champion, which becomes the only
                // selection.
                if (champObj != null && champObj.CurrentPlanet != null) {
                    if (champObj.CurrentPlanet != planetForChamp) {
                        SetPlanet(champObj.CurrentPlanet, false);
                    }

                    if (LocalCurrentPlanetNonSim != null && !ShowGalaxyView) {
                        for (int i = 0; i < LocalCurrentPlanetNonSim.FgPlayerUnits.Count; i++)
                            LocalCurrentPlanetNonSim.FgPlayerUnits[i].IsSelectedNonSim = false;

                        SetViewportCenter(champObj.LocationCenter.X, champObj.LocationCenter.Y);
                        // When the champion belongs to a different player than the UI player, the
                        // UI switches to that player before selecting it.
                        if (localPlayerForChamp.Number != champObj.UnitData.PlayerNumber)
                            Instance.SetUserInterfaceLocalPlayerNumber(champObj.UnitData.PlayerNumber, false);

                        champObj.IsSelectedNonSim = true;
                    }
                }

                break;
            case KeyBind.SelectSpaceDockOrOtherQueueBuilder:
                if (LocalCurrentPlanetNonSim != null) {
                    List<ForegroundObject> matches = new List<ForegroundObject>();
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        // A unit matches if any of the three switches, on Type, ShipType and
                        // SimulationType, recognises it. The owner check afterwards removes units
                        // not owned by the UI player.
                        bool IsMatch = false;
                        switch (o.UnitData.Immutable.Type) {
                            case ForegroundObjectType.SpaceDock:
                            case ForegroundObjectType.StarshipConstructor:
                            case ForegroundObjectType.AdvancedFactory:
                            case ForegroundObjectType.MissileSilo:
                            case ForegroundObjectType.MobileRepairStation:
                            case ForegroundObjectType.MercenarySpaceDock:
                            case ForegroundObjectType.AdvancedFactoryCore:
                            case ForegroundObjectType.FallenSpire_RefugeeOutpost:
                            case ForegroundObjectType.FallenSpire_SpireShipyard:
                            case ForegroundObjectType.FallenSpire_RefugeeOutpostFoldout:
                            case ForegroundObjectType.FallenSpire_SpireShipyardFoldout:
                            case ForegroundObjectType.HumanMinerOffroadRewardStructure:
                            case ForegroundObjectType.ZenithRefugeeOffroadRewardStructure:
                            case ForegroundObjectType.NeinzulMournerOffroadRewardStructure:
                            case ForegroundObjectType.GraySpireOffroadRewardStructure:
                            case ForegroundObjectType.HumanResistanceOffroadRewardStructure:
                            case ForegroundObjectType.AdvancedStarshipConstructor:
                            case ForegroundObjectType.AdvancedStarshipConstructorFoldout:
                                IsMatch = true;
                                break;
                        }

                        switch (o.UnitData.Immutable.ShipType) {
                            case ShipType.FabricatorCore:
                            case ShipType.FabricatorExperimental:
                            case ShipType.FabricatorExperimentalStarship:
                                IsMatch = true;
                                break;
                        }

                        switch (o.UnitData.Immutable.SimulationType) {
                            case ForegroundObjectType.CoreArmorShipFabricatorFoldout:
                                IsMatch = true;
                                break;
                        }

                        IsMatch = IsMatch && o.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber(
                                      GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                        if (IsMatch) matches.Add(o);
                    }

                    GotoNextSelectedFromGroup(matches, localUserPlayerUnits,
                        ActiveKeyBinds[(int)KeyBind.SelectNextAddsToSelection], ActiveKeyBinds[(int)KeyBind.SelectNextSelectsAll]);
                }

                break;
            case KeyBind.SelectStarship:
                if (LocalCurrentPlanetNonSim != null) {
                    List<ForegroundObject> matches = new List<ForegroundObject>();
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        // Starships, scouts and engineers follow the same pattern: filter the UI
                        // player's units on this planet by one flag or ship type, then cycle with
                        // GotoNextSelectedFromGroup.
                        if (o.UnitData.Immutable.IsStarship && o.UnitData.PlayerNumber ==
                            Instance.GetLocalPlayerNumber(
                                GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                            matches.Add(o);
                    }

                    GotoNextSelectedFromGroup(matches, localUserPlayerUnits,
                        ActiveKeyBinds[(int)KeyBind.SelectNextAddsToSelection], ActiveKeyBinds[(int)KeyBind.SelectNextSelectsAll]);
                }

                break;
            case KeyBind.SelectScout:
                if (LocalCurrentPlanetNonSim != null) {
                    List<ForegroundObject> matches = new List<ForegroundObject>();
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (o.UnitData.Immutable.IsScoutForListings && o.UnitData.PlayerNumber ==
                            Instance.GetLocalPlayerNumber(
                                GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                            matches.Add(o);
                    }

                    GotoNextSelectedFromGroup(matches, localUserPlayerUnits,
                        ActiveKeyBinds[(int)KeyBind.SelectNextAddsToSelection], ActiveKeyBinds[(int)KeyBind.SelectNextSelectsAll]);
                }

                break;
            case KeyBind.SelectEngineer:
                if (LocalCurrentPlanetNonSim != null) {
                    List<ForegroundObject> matches = new List<ForegroundObject>();
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (o.UnitData.Immutable.ShipType == ShipType.Engineer && o.UnitData.PlayerNumber ==
                            Instance.GetLocalPlayerNumber(
                                GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                            matches.Add(o);
                    }

                    GotoNextSelectedFromGroup(matches, localUserPlayerUnits,
                        ActiveKeyBinds[(int)KeyBind.SelectNextAddsToSelection], ActiveKeyBinds[(int)KeyBind.SelectNextSelectsAll]);
                }

                break;
            case KeyBind.CenterOnWormhole:
                // Wormholes and metal deposits on the current planet are cycled on screen by
                // GotoNextOnScreenFromGroup, and the selection is not changed.
                if (LocalCurrentPlanetNonSim != null)
                    GotoNextOnScreenFromGroup(LocalCurrentPlanetNonSim.FgWormholes);
                break;
            case KeyBind.CenterOnMetalDeposit:
                if (LocalCurrentPlanetNonSim != null)
                    GotoNextOnScreenFromGroup(LocalCurrentPlanetNonSim.FgEnergyCapsules);
                break;
            case KeyBind.SelectHalfOfSelection:
            case KeyBind.SelectThirdOfSelection:
                if (LocalCurrentPlanetNonSim != null) {
                    // Both keys work per unit type, so a mixed selection keeps its proportions.
                    // Units are deselected in FgPlayerUnits order, so the earliest ones in that
                    // list are dropped.
                    if (Bind == KeyBind.SelectThirdOfSelection) {
                        List<ForegroundObject> selectedOnes = new List<ForegroundObject>();
                        List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                        //step 1: go through and get a summary of types of things selected, counts
                        Dictionary<ForegroundObjectType, int> originalList = new Dictionary<ForegroundObjectType, int>();
                        foreach (ForegroundObject o in localUserPlayerUnits) {
                            if (o.IsSelectedNonSim) {
                                selectedOnes.Add(o);
                                if (originalList.ContainsKey(o.UnitData.Immutable.Type))
                                    originalList[o.UnitData.Immutable.Type]++;
                                else originalList[o.UnitData.Immutable.Type] = 1;
                            }
                        }

                        //step 2: go through and determine how many to deselect of each type
                        Dictionary<ForegroundObjectType, int> selectCounts = new Dictionary<ForegroundObjectType, int>();
                        foreach (KeyValuePair<ForegroundObjectType, int> pair in originalList) {
                            // Deselects floor(2n/3) of each type, keeping about a third. For
                            // example, 7 of a type deselects 4 and leaves 3, 2 deselects 1 and
                            // leaves 1, and a single unit stays selected.
                            selectCounts[pair.Key] = (int)Math.Floor(pair.Value * 2d / 3d);
                        }

                        //step 3: go through and actually deselect that many
                        foreach (ForegroundObject o in selectedOnes) {
                            if (!selectCounts.ContainsKey(o.UnitData.Immutable.Type)) continue; //weird shouldn't happen
                            if (!(selectCounts[o.UnitData.Immutable.Type] >
                                  0)) //if we've hit 0 for this particular type, leave it selected this time
                                continue;
                            // The per-type budget counts down, so once it reaches 0 the remaining
                            // units of that type stay selected.
                            o.IsSelectedNonSim = false;
                            selectCounts[o.UnitData.Immutable.Type]--;
                        }
                    } else //assume half
                    {
                        List<ForegroundObject> selectedOnes = new List<ForegroundObject>();
                        List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                        //step 1: go through and get a summary of types of things selected, counts
                        Dictionary<ForegroundObjectType, int> originalList = new Dictionary<ForegroundObjectType, int>();
                        foreach (ForegroundObject o in localUserPlayerUnits) {
                            if (o.IsSelectedNonSim) {
                                selectedOnes.Add(o);
                                if (originalList.ContainsKey(o.UnitData.Immutable.Type))
                                    originalList[o.UnitData.Immutable.Type]++;
                                else originalList[o.UnitData.Immutable.Type] = 1;
                            }
                        }

                        //step 2: go through and determine how many to deselect of each type
                        Dictionary<ForegroundObjectType, int> selectCounts = new Dictionary<ForegroundObjectType, int>();
                        foreach (KeyValuePair<ForegroundObjectType, int> pair in originalList) {
                            selectCounts[pair.Key] = (int)Math.Floor(pair.Value / 2d);
                            //rounds down: for 5 of a type, it will deselect 2, leaving 3
                        }

                        //step 3: go through and actually deselect that many
                        foreach (ForegroundObject o in selectedOnes) {
                            if (!selectCounts.ContainsKey(o.UnitData.Immutable.Type)) continue; //weird shouldn't happen
                            if (!(selectCounts[o.UnitData.Immutable.Type] >
                                  0)) //if we've hit 0 for this particular type, leave it selected this time
                                continue;
                            o.IsSelectedNonSim = false;
                            selectCounts[o.UnitData.Immutable.Type]--;
                        }
                    }
                }

                break;
            case KeyBind.ToggleLowPowerMode:
                if (LocalCurrentPlanetNonSim != null) {
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    // Pass one picks a single target state for the whole selection. Eligible units
                    // are selected, selectable, and either can pause or have buy categories with a
                    // build queue. If any eligible unit has its queue enabled, the target is to
                    // disable all; otherwise to enable all.
                    bool queueEnable = true;
                    //First, determine the target state from the eligible selected items
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (!o.IsSelectedNonSim) continue;
                        if (!o.CanBeSelectedNonSim)
                            continue;
                        if (!o.GetEffectiveCanPause() &&
                            (o.UnitData.Immutable.BuyCategories.Length == 0 ||
                             !o.UnitData.Immutable.HasBuildQueue))
                            continue;
                        if (!o.IsBuyQueueEnabled) continue;
                        // One enabled eligible unit is enough to decide on disabling. For example,
                        // one enabled and one disabled unit both end up disabled, with a command
                        // sent only for the enabled one.
                        queueEnable = false;
                        break;
                    }

                    //Second, actually go and do the toggling now.
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (!o.IsSelectedNonSim) continue;
                        if (!o.CanBeSelectedNonSim)
                            continue;
                        if (!o.GetEffectiveCanPause() &&
                            (o.UnitData.Immutable.BuyCategories.Length == 0 ||
                             !o.UnitData.Immutable.HasBuildQueue))
                            continue;
                        // Commands are only sent for units whose state would change. Note that the
                        // value sent is 1 for enable and 0 for disable.
                        if (queueEnable == o.IsBuyQueueEnabled) continue; //no reason to be continually sending requests
                        // One SetBuyQueueEnabled command is sent per unit whose state differs from
                        // the target. The change takes effect when the commands are processed.
                        GameCommand gc = GameCommand.Create(GameCommandType.SetBuyQueueEnabled, false);
                        gc.Fill(new object[] { o.FGObjectNumber, queueEnable ? 1 : 0 });
                        Instance.RequestGameCommand(gc);
                    }

                    SelectedChangedNonSim = true;
                    IsThereAnyReasonToDrawAFrameRightNow = true;
                }

                break;
            case KeyBind.SelectNextIdleMilitaryUnit:
            case KeyBind.SelectAllMilitaryUnits:
            case KeyBind.SelectAllIdleMilitaryUnits:
                if (LocalCurrentPlanetNonSim != null) {
                    // checkIdle is false only for SelectAllMilitaryUnits. Despite its name,
                    // selectNextOne is true for the two select-all binds and false for
                    // SelectNextIdleMilitaryUnit, which picks just one unit and centers on it.
                    bool checkIdle = Bind != KeyBind.SelectAllMilitaryUnits;
                    bool selectNextOne = Bind != KeyBind.SelectNextIdleMilitaryUnit;
                    List<ForegroundObject> localUserPlayerUnits = LocalCurrentPlanetNonSim.FgPlayerUnits;
                    ForegroundObject firstIdleOne = null;
                    // In single-unit mode this remembers the last already-selected, idle, military
                    // unit owned by the UI player as the start point. The loop deselects every
                    // unit in the list, which is why it has no break.
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (o.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber(
                            GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)
                            && o.ActionStatus == ActionStatus.Idle
                            && o.GetEffectiveIsMilitaryUnitForSelection(false)
                            && !selectNextOne
                            && o.IsSelectedNonSim
                        ) //only add one that is already selected if this isn't true already, though
                            firstIdleOne = o; //No break, because we need to clear the entire list

                        o.IsSelectedNonSim = false; //deselect everything
                    }

                    //Now, in case we DID run across one above, we need to start the next one
                    //after that one in the list
                    ForegroundObject oneToSelect = null;
                    // Units up to and including the remembered one are skipped, and the first
                    // matching unit after it is selected. For example, with idle units U1, U2 and
                    // U3 and U2 selected, U3 is chosen. In select-all mode every matching unit is
                    // selected.
                    foreach (ForegroundObject o in localUserPlayerUnits) {
                        if (firstIdleOne != null) {
                            if (o == firstIdleOne) firstIdleOne = null;
                        } else if (o.GetEffectiveIsMilitaryUnitForSelection(false) && (!checkIdle ||
                                                                                       (Mat.IsPointEmpty(
                                                                                            o.DestinationPoint) &&
                                                                                        o.ObjectToKill == null))) {
                            oneToSelect = o;
                            o.IsSelectedNonSim = true;
                            if (!selectNextOne) {
                                SetViewportCenter(o.LocationCenter.X, o.LocationCenter.Y);
                                break; //this aborts whenever we find a match if it isn't supposed to go through all of the units
                            }
                        }
                    }

                    // Nothing found after the start point wraps to the beginning, so in the
                    // example above, with U3 selected, U1 is chosen next. In select-all mode this
                    // pass runs only when no unit matched at all.
                    if (oneToSelect ==
                        null) //so if we didn't find one, then this means we scanned through everything, and need to reset
                    {
                        foreach (ForegroundObject o in localUserPlayerUnits) {
                            if (o.GetEffectiveIsMilitaryUnitForSelection(false) && (!checkIdle ||
                                                                                    (Mat.IsPointEmpty(o.DestinationPoint) &&
                                                                                     o.ObjectToKill == null))) {
                                oneToSelect = o;
                                o.IsSelectedNonSim = true;
                                if (!selectNextOne) {
                                    SetViewportCenter(o.LocationCenter.X, o.LocationCenter.Y);
                                    break; //this aborts whenever we find a match if it isn't supposed to go through all of the units
                                }
                            }
                        }
                    }
                }

                break;
            case KeyBind.Stop:
            case KeyBind.SelectionContextMenuTop_Stop:
                // Stop, auto-load, auto-explore, auto-picket and auto-gather keys each forward to
                // their IssueOrderToSelection helper, which decides which selected units take the
                // order.
                IssueOrderToSelection_Stop();
                break;
            case KeyBind.AutoLoad:
            case KeyBind.SelectionContextMenuTop_AutoLoad:
                IssueOrderToSelection_AutoLoad();
                break;
            case KeyBind.SelectionContextMenuTop_OpenReferenceForShip:
                // The reference tab opens on the type of the first object in selectedObjs, and
                // only when something is selected.
                if (selectedObjs.Count > 0) {
                    InGameStatsWindow.Instance.Show(InGameStatsWindow.StatsWindowTab.Reference);
                    InGameStatsWindow.Instance.ReferenceTabShouldUseThisTypeOnNextOpen =
                        selectedObjs[0].UnitData.Immutable.Type;
                }

                break;
            case KeyBind.SelectionContextMenuTop_OpenReferenceForTarget:

                // Uses the type of the first kill target found among the selected objects, in
                // selection order. If none has a typed target, the window does not open.
                ForegroundObjectType condition = ForegroundObjectType.None;
                for (int i = 0; i < selectedObjs.Count; i++) {
                    ForegroundObject o = selectedObjs[i];
                    if (o.ObjectToKill != null && o.ObjectToKill.UnitData.Immutable.Type !=
                        ForegroundObjectType.None) {
                        condition = o.ObjectToKill.UnitData.Immutable.Type;
                        break;
                    }
                }

                if (condition != ForegroundObjectType.None) {
                    InGameStatsWindow.Instance.Show(InGameStatsWindow.StatsWindowTab.Reference);
                    InGameStatsWindow.Instance.ReferenceTabShouldUseThisTypeOnNextOpen = condition;
                }

                break;
            case KeyBind.SelectionContextMenuTop_OpenShipDesignForTarget:
            case KeyBind.OpenShipDesignForSelected:
                TryToOpenShipDesignForSelection();
                break;
            case KeyBind.UseFirstHeroAbility:
            case KeyBind.UseSecondHeroAbility:
            case KeyBind.UseThirdHeroAbility:
            case KeyBind.UseFourthHeroAbility:
                // Works only when a single champion is the sole selection and its type has an
                // ability buy category. The four keys map to ability indexes 0 to 3.
                ForegroundUnitType targetHero = GetTypeOfChampionSelectedIfThatIsOnlyUnitSelected();
                if (targetHero == null) break;
                Buy category = targetHero.Immutable.GetAbilityBuyCategoryObject();
                if (category == null) break;
                int keyNumber = 0;
                switch (Bind) {
                    case KeyBind.UseFirstHeroAbility:
                        keyNumber = 0;
                        break;
                    case KeyBind.UseSecondHeroAbility:
                        keyNumber = 1;
                        break;
                    case KeyBind.UseThirdHeroAbility:
                        keyNumber = 2;
                        break;
                    case KeyBind.UseFourthHeroAbility:
                        keyNumber = 3;
                        break;
                }

                // An index beyond the category's SubTypes, or a subtype outside None..MAX, is
                // ignored. For example, a champion with two abilities ignores the third and fourth
                // keys.
                if (keyNumber >= category.SubTypes.Count) break;
                ForegroundObjectType abilityType = category.SubTypes[keyNumber];
                if (abilityType <= ForegroundObjectType.None) break;
                if (abilityType >= ForegroundObjectType.MAX) break;
                // The subtype's integer value indexes the champion owner's UnitTypes. Placement
                // only begins if that player meets the ability's prerequisite.
                ForegroundUnitType abilityUnit =
                    targetHero.Player.UnitTypes[(int)abilityType]; //find the actual type
                if (!abilityUnit.Immutable.GetDoesPlayerHavePrerequisite(abilityUnit.Player)) break;

                Instance.BeginPlacementOfSelfBuildingUnit(abilityUnit);
                break;

            #region Really Rare Keys

            case KeyBind.SwitchBackToLocalPlayerUI:
                // Returns the UI to the logged-in player when it is currently showing another
                // player, for example after selecting an allied champion.
                int currentlyShowingUser = Instance.GetLocalPlayerNumber(GetLocalPlayerCallType
                    .WhichPlayerIsThisProcessShowingTheUIFor);
                int localPlayer = Instance.GetLocalPlayerNumber(GetLocalPlayerCallType
                    .WhichPlayerIsThisProcessLoggedInAs);
                if (localPlayer != currentlyShowingUser)
                    Instance.SetUserInterfaceLocalPlayerNumber(localPlayer, false);
                break;
            case KeyBind.ShowUnitGuidesInsteadOfPlanetarySummary:
                // With slot 120 held the guide mark resets to -1. Otherwise it steps through -1,
                // 0, and so on up to 5, then wraps back to -1. The planetary summary is reset
                // afterwards so it redraws.
                if (ActiveKeyBinds[120]) ShowGuideForMark = -1;
                else {
                    ShowGuideForMark++;
                    if (ShowGuideForMark > 5) ShowGuideForMark = -1;
                }

                if (planetarySummary != null) planetarySummary.Reset(true);
                break;
            case KeyBind.DebugOnlyExportUnitRelativeChart:
                // These three debug keys act only while DebugOutputOn is set. Otherwise they do
                // nothing.
                if (DebugOutputOn) StartExportUnitRelativeChart(false);
                break;
            case KeyBind.DebugOnlyFreezeGameLoop:
                if (DebugOutputOn) FreezeGameLoop = !FreezeGameLoop;
                break;
            case KeyBind.DebugOnlyExportExcelSecondaries:
                if (DebugOutputOn) {
                    Instance.DebugText = "Exporting excel secondaries...";
                    DatabaseContent.ExportExcelSecondaries(true);
                }

                break;

            #endregion

            #region Silly Keys

            case KeyBind.Scrap:
            case KeyBind.AliasScrap:
                // The prompt text is chosen in order: the default, the champion wording when that
                // input context is active, then the decolonize wording, which also adds a
                // Decolonize button. A decolonize match overrides the champion wording.
                string confirmText = Language.Input_ScrapUnits;
                if (InputBindings.ActiveInputContexts[(int)InputContext.ChampionExplodesAtPlanetLevel]) {
                    confirmText = Language.Current.GetValue("Input_ScrapUnits_Champion");
                }

                ZenmevelButtonClickDelegate secondaryClickDelegate = null;
                string secondaryClickLabel = null;
                if (GetDoesCurrentSelectionIncludeShipsThatShouldOfferDecolonizeOption()) {
                    confirmText = Language.Current.GetValue("Input_ScrapUnits_Decolonization");
                    secondaryClickDelegate = delegate { ActuallyPerformDecolonizeOperationHelper(); };
                    secondaryClickLabel = Language.Current.GetValue("Decolonize");
                }

                // The double-confirmation check runs when the player confirms, not when the key is
                // pressed. If needed, the popup stays open with new content, and its confirm
                // handler is replaced so the second click performs the scrap.
                ConfirmPopup.Instance.Show(confirmText, delegate {
                    if (GetDoesCurrentSelectionIncludeShipsThatShouldCauseDoubleConfirmationOfScrapping()) {
                        ConfirmPopup.Instance.ShouldStayShowingAfterProcessingConfirmClick = true;
                        ConfirmPopup.Instance.Content = Language.Current.GetValue("Input_NonReplaceableScrap");
                        ConfirmPopup.Instance.ConfirmClickedDelegate = ActuallyPerformScrapOperationHelper;
                        ConfirmPopup.Instance.PerformLayoutFromContent();
                    } else ActuallyPerformScrapOperationHelper();
                }, null, null, null, secondaryClickDelegate, secondaryClickLabel);
                break;

            #endregion


            // player stats overview
            case KeyBind.OpenInGameStatsWindow:
                // This only requests that the stats window be drawn; it does not toggle it closed.
                InGameStatsWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                break;

            #region Special Unload

            case KeyBind.UnloadAll:
                // Sends a separate UnloadTransport command for each selected object that currently
                // carries transported objects.
                foreach (ForegroundObject o in Instance.selectedObjs) {
                    if (o.TransportObjects == null || o.TransportObjects.Count <= 0) continue;
                    {
                        GameCommand gc = GameCommand.Create(GameCommandType.UnloadTransport, false);
                        gc.Fill(new object[] { o.FGObjectNumber });
                        Instance.RequestGameCommand(gc);
                    }
                }

                break;


            #endregion

            #region Special Unload

            case KeyBind.SpecialUnload_CancelUnload: //cancel unloading
                // Builds one list for a single CancelUnload command: each selected transport's
                // number followed by its modules' numbers, with a null module written as -1. For
                // example, "10,11,-1,20".
                StringBuilder builder = new StringBuilder(); //have to actually build a list of the ID's of all of these
                foreach (ForegroundObject o in selectedObjs) {
                    if (o.UnitData.Immutable.TransportCapacity <= 0) continue;
                    if (builder.Length > 0) builder.Append(",");
                    builder.Append(o.FGObjectNumber);
                    if (o.Modules != null) {
                        foreach (ForegroundObject m in o.Modules)
                            builder.Append(",").Append(m == null ? -1 : m.FGObjectNumber);
                    }
                }

                if (builder.Length > 0) {
                    GameCommand gc = GameCommand.Create(GameCommandType.CancelUnload, false);
                    gc.Fill(new object[] { builder.ToString() });
                    RequestGameCommand(gc);
                }

                break;
            case KeyBind.OpenSpecialUnload:
                // The special-unload menu opens at X 5, with its Y taken from the top of the
                // global game button window.
                ContextMenuWindow.Instance.Show(5, GameButtonWindow.GetTopYOfGlobalGameButtonWindow(),
                    SpecialUnloadContextMenuItemSet.Instance, true);
                break;

            #endregion

            #region Context Menu Behavior

            case KeyBind.CloseContextMenu:
                ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
                break;
            case KeyBind.ToggleMinimap:
                // This key only clears the forced-open minimap flag; it never opens the minimap.
                MapButtonContextMenuItemSet.Instance.ForcingMinimapOpen = false;
                break;
            case KeyBind.OpenDefaultContextMenu:
                ContextMenuWindow.Instance.ShowDefaultIfAny(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X,
                    ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y);
                break;
            case KeyBind.OpenMoveContextMenu:
            case KeyBind.SelectionContextMenuTop_OpenMoveContextMenu:
                // Plain and arc move menus share one item set, and the IsArcMoveEnabled flag set
                // just before switching chooses the variant.
                SpecialMoveContextMenuItemSet.Instance.IsArcMoveEnabled = false;
                ContextMenuWindow.Instance.SwitchTo(SpecialMoveContextMenuItemSet.Instance);
                break;
            case KeyBind.OpenArcMoveContextMenu:
            case KeyBind.SelectionContextMenuTop_OpenArcMoveContextMenu:
                SpecialMoveContextMenuItemSet.Instance.IsArcMoveEnabled = true;
                ContextMenuWindow.Instance.SwitchTo(SpecialMoveContextMenuItemSet.Instance);
                break;

            case KeyBind.ContextMenu_Move_SetDestination:
            case KeyBind.ContextMenu_Move_ToggleGroupMove:
            case KeyBind.ContextMenu_Move_ToggleFormationMove:
            case KeyBind.ContextMenu_Move_ToggleMoveStance:
            case KeyBind.ContextMenu_Move_ToggleQueuedMove:
            case KeyBind.ContextMenu_Move_Execute:
            case KeyBind.ContextMenu_Move_ToggleTreatRightClickAsShiftExecute:
            case KeyBind.ContextMenu_Move_ToggleRememberModes:
            case KeyBind.ContextMenu_Move_IncreaseDegreesOfArc:
            case KeyBind.ContextMenu_Move_DecreaseDegreesOfArc:
            case KeyBind.ContextMenu_Move_ToggleIsFilledArc:
            case KeyBind.ContextMenu_Move_ToggleIsSettingPointOnCircle:
                // Keys inside the move and arc-place menus are passed to the owning item set,
                // which interprets the bind itself.
                SpecialMoveContextMenuItemSet.Instance.HandleKeyBind(Bind);
                break;
            case KeyBind.ContextMenu_ArcPlace_IncreaseShipsToPlace:
            case KeyBind.ContextMenu_ArcPlace_DecreaseShipsToPlace:
            case KeyBind.ContextMenu_ArcPlace_TogglePackItIn:
            case KeyBind.ContextMenu_ArcPlace_IncreaseLinesToPlace:
            case KeyBind.ContextMenu_ArcPlace_DecreaseLinesToPlace:
                ArcPlaceContextMenuItemSet.Instance.HandleKeyBind(Bind);
                break;

            case KeyBind.SetAutoExplore:
            case KeyBind.SelectionContextMenuTop_SetAutoExplore:
                IssueOrderToSelection_SetAutoExplore();
                break;
            case KeyBind.AutoPicket:
                IssueOrderToSelection_AutoPicket();
                break;
            case KeyBind.SetAutoGatherKnowledge:
            case KeyBind.SelectionContextMenuTop_SetAutoGatherKnowledge:
                IssueOrderToSelection_SetAutoGatherKnowledge();
                break;


            case KeyBind.OpenArcPlaceContextMenu:
            case KeyBind.SelectionContextMenuTop_OpenArcPlaceContextMenu:
                ContextMenuWindow.Instance.SwitchTo(ArcPlaceContextMenuItemSet.Instance);
                // Opening the arc-place menu also puts the context menu into destination-setting
                // mode.
                ContextMenuWindow.Instance.IsSettingDestination = true;
                break;

            #region Give resource context menu

            case KeyBind.OpenGiveResourcesContextMenu:
            case KeyBind.ContextMenu_TopLevel_OpenGiveResourcesContextMenu:
                ContextMenuWindow.Instance.SwitchTo(GiveResourcesContextMenuItemSet.Instance);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer1:
                // The eight toggle keys pass player ordinals 0 to 7 to ToggleGivingToPlayerHelper.
                ToggleGivingToPlayerHelper(0);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer2:
                ToggleGivingToPlayerHelper(1);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer3:
                ToggleGivingToPlayerHelper(2);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer4:
                ToggleGivingToPlayerHelper(3);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer5:
                ToggleGivingToPlayerHelper(4);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer6:
                ToggleGivingToPlayerHelper(5);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer7:
                ToggleGivingToPlayerHelper(6);
                break;
            case KeyBind.ContextMenu_GiveResources_ToggleGivingToPlayer8:
                ToggleGivingToPlayerHelper(7);
                break;
            case KeyBind.ContextMenu_GiveResources_IncreaseMetal:
                // The metal amount changes by GetGiveResourcesAmountForThisKeyPress. Increases are
                // clamped at 1000000 and decreases at 0, so it stays within 0..1000000.
                GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive =
                    GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive +
                    GetGiveResourcesAmountForThisKeyPress();
                if (GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive > 1000000)
                    GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive = 1000000;
                break;
            case KeyBind.ContextMenu_GiveResources_DecreaseMetal:
                GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive =
                    GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive -
                    GetGiveResourcesAmountForThisKeyPress();
                if (GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive < 0)
                    GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive = 0;
                break;
            case KeyBind.ContextMenu_GiveResources_ExecuteGive:
                // Sends one GiveResources command for each indicated ordinal. The payload is the
                // UI player's number, the target ordinal and the current amount.
                for (int i = 0; i < GiveResourcesContextMenuItemSet.Instance.IsIndicated_ByPlayerOrdinal.Length; i++)
                    if (GiveResourcesContextMenuItemSet.Instance.IsIndicated_ByPlayerOrdinal[i]) {
                        GameCommand gc = GameCommand.Create(GameCommandType.GiveResources, false);
                        gc.Fill(new object[]
                            {
                                Instance.GetLocalPlayerNumber(GetLocalPlayerCallType
                                    .WhichPlayerIsThisProcessShowingTheUIFor),
                                i,
                                GiveResourcesContextMenuItemSet.Instance.AmountOfMetalToGive
                            }
                        );
                        Instance.RequestGameCommand(gc);
                    }

                break;

            #endregion

            #region Galaxy layout

            case KeyBind.OpenContextMenu_SwitchGalaxyLayout:
            case KeyBind.ContextMenu_TopLevel_OpenContextMenu_SwitchGalaxyLayout:
                // Galaxy layout keys act only in galaxy view. An index of -1 selects the official
                // layout, and a player number selects that player's alternate layout.
                if (Instance.ShowGalaxyView) ContextMenuWindow.Instance.SwitchTo(SwitchGalaxyLayoutMenuItemSet.Instance);
                break;
            case KeyBind.SwitchGalaxyLayoutToOfficial:
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToOfficial:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = -1;
                break;
            case KeyBind.SwitchGalaxyLayoutToMyAlternate:
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToMyAlternate:
                if (Instance.ShowGalaxyView)
                    Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer =
                        Instance.GetLocalPlayerNumber(GetLocalPlayerCallType
                            .WhichPlayerIsThisProcessShowingTheUIFor);
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer1Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 0;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer2Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 1;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer3Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 2;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer4Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 3;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer5Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 4;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer6Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 5;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer7Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 6;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_SwitchGalaxyLayoutToPlayer8Alternate:
                if (Instance.ShowGalaxyView) Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer = 7;
                break;
            case KeyBind.ContextMenu_SwitchGalaxyLayout_ResetMyAlternateLayoutToOfficial:
                if (Instance.ShowGalaxyView) {
                    // After confirmation, every planet's alternate layout position is moved back
                    // to its GalaxyLocationOriginalCenter. Cancelling leaves the layout unchanged.
                    ConfirmPopup.Instance.Show(Language.Current.GetValue("ResetMyAlternateLayoutOfficial_ConfirmExplanation"),
                        delegate {
                            for (int i = 0; i < Instance.planets.Count; i++) {
                                Planet p = Instance.planets[i];
                                p.DisplayOnly_MoveAlternateLayoutPositionTo(p.GalaxyLocationOriginalCenter,
                                    true);
                            }
                        }, null);
                }

                break;

            #endregion

            case KeyBind.AnswerConfirmPopupAffirmative:
                // Confirm and cancel keys only act while the confirm popup is due to be drawn.
                if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame) ConfirmPopup.Instance.HandleConfirmClick();
                break;
            case KeyBind.AnswerConfirmPopupNegative:
                if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame) ConfirmPopup.Instance.HandleCancelClick();
                break;

            #endregion

            #region In-Game Settings

            case KeyBind.ToggleGlobalIsShipMovementGrouped:
                // The toggled setting is not written to the player's settings here. It is sent in
                // serialized form as a SyncPlayerGlobalSettings command for the UI player, and
                // applied when that command is processed.
                PlayerGalaxySettings copyOfGalaxySettings = Instance.GetLocalPlayer(GetLocalPlayerCallType
                    .WhichPlayerIsThisProcessShowingTheUIFor).GalaxySettings.GetCopy();
                bool wasGroupedBefore = copyOfGalaxySettings.IsShipMovementGrouped;
                copyOfGalaxySettings.IsShipMovementGrouped = !copyOfGalaxySettings.IsShipMovementGrouped;
                GameCommand gc2 = GameCommand.Create(GameCommandType.SyncPlayerGlobalSettings, false);
                gc2.Fill(new object[]
                {
                    Instance.GetLocalPlayerNumber(
                        GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor),
                    copyOfGalaxySettings.SerializeToString()
                });
                Instance.RequestGameCommand(gc2);
                // The notice shows the old state and then the new one. For example, if movement
                // was grouped it reads On then Off.
                string message = string.Format(Language.Current.GetValue("IsShipMovementGrouped_ChangedNotice"),
                    wasGroupedBefore
                        ? Language.Current.GetValue("On")
                        : Language.Current.GetValue("Off"),
                    wasGroupedBefore
                        ? Language.Current.GetValue("Off")
                        : Language.Current.GetValue("On")
                );
                TextLine tl = new TextLine("", message, FontType.ChatText, ColorMath.LightYellow);
                ZenmevelGUIManager.Instance.AddLocalMessage(tl);
                break;

            #endregion
        }

        // Runs after every case that ends in break, but not after the control-group returns.
        if (Instance.GameSettings.Bindings.Bindings[Bind].TriesToAutoCloseContextMenu)
            Instance.CheckForContextMenuAutoClose();
    }
}
