/*
 * Turns mouse presses and releases into actions for the local player, on either the galaxy map or
 * the current planet view. MouseDown handles several things: closing the context menu, clicks on
 * planets on the galaxy map, hit tests on wormholes and units, right-click orders and double-click
 * group selection, and it starts the drag rectangle. MouseUp turns that rectangle into a
 * selection, places ships, and handles homeworld picking in the lobby. The two share state:
 * SkipNextMouseUp lets a press consume its matching release, IsMouseDownGalaxyView makes a release
 * count for nothing if the view changed in between, and SelectionOrigin marks that a drag began.
 * Orders such as moves, paths, flares and placements are built as GameCommand objects for
 * RequestGameCommand, while selection flags and input modes are changed directly, with
 * FilterNewSelection narrowing a fresh selection by held hotkeys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ionic.Zlib;

using Ionic.Zip;
using Steamworks;
using System.Xml.Serialization;

public partial class Game
{
    /// <summary>
    /// Handles a button press in a fixed order. It records the view and clears SkipNextMouseUp,
    /// then gives the minimap-view context menu and any open context menu first claim on the click.
    /// After that it dispatches on galaxy view versus planet view and on InputMode. Any path that
    /// sets SkipNextMouseUp makes the matching MouseUp return early, so a press used up here causes
    /// no second action on release.
    /// </summary>
    private void MouseDown( ClickType ClickType, bool IsDoubleClick )
    {
        // Without a UI there is nothing to click, so no state is touched, not even the view record
        // that MouseUp compares against.
        if (Game.IsUILess)
            return;

        // Kept so MouseUp can ignore a release that comes after the view was switched between
        // press and release.
        IsMouseDownGalaxyView = this.ShowGalaxyView;

        // Assumed empty until shown otherwise; the galaxy branch and a minimap hit clear it again,
        // and a left release always clears it.
        if (ClickType == ClickType.Left)
            IsMouseDownLeftOnEmpty = true;

        // Returns after the view and empty-click flags are recorded but before SkipNextMouseUp is
        // cleared.
        if (this.RunStatus == RunStatus.GameStart)
            return;

        //Clear it every time, as we know an actual mouse down event happened!
        this.SkipNextMouseUp = false;
        
        // A right click while the minimap view key is held opens the default context menu at the
        // cursor's screen point, and nothing else happens for this press.
        if (this.ActiveKeyBinds[(int) KeyBind.k_MinimapView] && ClickType == ClickType.Right)
        {
            ContextMenuWindow.Instance.ShowDefaultIfAny(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.X, ZenmevelMouseInput.NonGUIInstance.ScreenPoint.Y, false);
            return;
        }

        // An open context menu gets first say over presses outside its bounds; presses inside it
        // fall through to the normal handling below.
        if (ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            if (!ContextMenuWindow.Instance.Bounds.Contains(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.ToVector2()))
            {
                // The three results differ in whether the menu may auto-close and whether the
                // click is consumed. Only the no-result case goes on to the map handling; the
                // other two set SkipNextMouseUp so the release is dropped as well.
                switch (ContextMenuWindow.Instance.CheckOutsideMouseDownEvent(ClickType))
                {
                    case ContextMenuCheckOutsideMouseDownEventResultType.EventHadNoResult:
                        this.CheckForContextMenuAutoClose();
                        break;
                    case ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldTryToCloseContextMenu:
                        this.CheckForContextMenuAutoClose();
                        this.SkipNextMouseUp = true;
                        return;
                    case ContextMenuCheckOutsideMouseDownEventResultType.EventHadResultShouldNotTryToCloseContextMenu:
                        this.SkipNextMouseUp = true;
                        return;
                }
            }
        }

        // Galaxy map branch: finds at most one planet under the cursor and acts on it according to
        // InputMode.
        if (this.ShowGalaxyView)
        {
            // A press on the galaxy map never counts as a press on empty space, even when it
            // misses every planet.
            this.IsMouseDownLeftOnEmpty = false;
            if (this.PopupListbox.IsVisible)
                this.PopupListbox.ClearItems();

            Planet clickedPlanet;
            bool didReactToClick = false;
            int planetCount = this.planets.Count;
            // Scans from the highest index down and leaves at the first planet that takes the
            // click, so where planet circles overlap, the later one in the list wins. It passes
            // over planets unknown to humans, planets farther than GalaxyRadius from the cursor,
            // and obstacles.
            for (int i = planetCount - 1; i >= 0; i--)
            {
                clickedPlanet = this.planets[i];
                if (!clickedPlanet.KnownToHumans())
                    continue;
                if (Mat.ApproxDistanceBetweenPointsFast(ZenmevelMouseInput.NonGUIInstance.ScreenPoint, clickedPlanet.DisplayOnly_EffectiveGalaxyLocationCenter, Planet.GalaxyRadius) > Planet.GalaxyRadius)
                    continue;
                if (clickedPlanet.IsObstacle)
                    continue;


                // Set before the drag check, so starting a drag also counts as a reaction and
                // keeps InputMode from being reset after the loop.
                didReactToClick = true;

                //click and drag is to do planet layout! Wee!
                if (Game.Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) &&
                    (this.ActiveKeyBinds[(int)KeyBind.k_RemoveSelection] || this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                    && ClickType == ClickType.Left)
                {
                    // Reached only on a left click while the local player uses their alternate
                    // layout view with RemoveSelection or SelectAll held. Only SelectAll starts
                    // dragging the planet; RemoveSelection alone still swallows the click, and
                    // neither runs the InputMode logic. MouseUp clears the dragged planet on left
                    // release.
                    if (this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                        Game.Instance.PlanetCurrentlyBeingDragged = clickedPlanet;

                    //don't do the other logic
                    break;
                }

                // Every InputMode case ends at the outer break after this switch, so only one
                // planet is handled per press.
                switch (this.InputMode)
                {
                    case InputMode.Normal:
                        // A left click switches the view to this planet; a right click sends
                        // selected units toward it through SendWormholeCommand.
                        if (ClickType ==  ClickType.Left)
                            this.SetPlanet(clickedPlanet, false, true);
                        else if (ClickType == ClickType.Right)
                            this.SendWormholeCommand(clickedPlanet, true);
                        break;
                    case InputMode.PlanetPriority:
                        // A right click sends -1 and a left click sends the chosen
                        // PlanetPriorityLevel; the command carries player number, level and planet
                        // number in that order.
                        int level = -1;
                        if (ClickType == ClickType.Left)
                            level = this.PlanetPriorityLevel;

                        GameCommand command = GameCommand.Create(GameCommandType.SetPlanetPriority, false);
                        command.Fill(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor), level, clickedPlanet.PlanetNumber);
                        this.RequestGameCommand(command);

                        //lots of control over it
                        if (!this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                        {
                            // Holding SelectAll keeps priority mode armed so several planets can
                            // be set in a row; without it one click returns to normal input.
                            this.InputMode = InputMode.Normal;
                        }
                        break;
                    case InputMode.PlanetNotes:
                        if (ClickType == ClickType.Left)
                        {
                            // A left click opens the notes window for this planet; any other
                            // button leaves notes mode without showing it.
                            PlanetNotesWindow.Instance.Show(clickedPlanet);
                        }
                        else
                        {
                            this.InputMode = InputMode.Normal;
                        }
                        break;
                    case InputMode.Flare:
                        if (ClickType == ClickType.Left)
                        {
                            // The flare is tied to the clicked planet by its number and uses fixed
                            // coordinates rather than the cursor position.
                            GameCommand gc = GameCommand.Create(GameCommandType.CreateFlare, false);
                            int xLong = 600000;
                            int yLong = 600000;
                            gc.Fill(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor), xLong, yLong, clickedPlanet.PlanetNumber);
                            this.RequestGameCommand(gc);

                            //lots of control over it
                            if (!this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                            {
                                // As in priority mode, holding SelectAll keeps flare mode armed
                                // for further clicks.
                                this.InputMode = InputMode.Normal;
                            }
                        }
                        else
                        {
                            // A non-left click cancels flare mode without placing anything.
                            this.InputMode = InputMode.Normal;
                        }
                        break;
                    case InputMode.FindShips:
                        // Find mode has two variants: matching by ShipType when
                        // IsFindByShipShipType is set, or by exact unit type when FindShipType is
                        // set; if neither holds, the click does nothing. In both, a left click
                        // toggles whether a planet takes part, and a right click sends every
                        // matching unit on the chosen planets to the clicked planet.
                        if (this.IsFindByShipShipType)
                        {
                            if (ClickType == ClickType.Left)
                            {
                                // Toggling lets the player pick several source planets before the
                                // right click that issues orders.
                                clickedPlanet.IsFindSelected = !clickedPlanet.IsFindSelected;

                            }
                            else if (ClickType == ClickType.Right)
                            {
                                List<ForegroundObject> units;
                                string lastIntendedPath = "";
                                GameCommand command2;
                                // Chosen from held keys, with the first taking priority:
                                // RequireExactWormholeJumps gives 2, otherwise
                                // DontUseSameShipAsMoveBase gives 1, otherwise 0. With both held
                                // the value is 2.
                                int wormholeRouteSpecificity = this.ActiveKeyBinds[(int)KeyBind.k_RequireExactWormholeJumps] ? 2 :
                                    this.ActiveKeyBinds[(int)KeyBind.k_DontUseSameShipAsMoveBase] ? 1 : 0;
                                // Only planets with a positive FindCount that the player toggled
                                // on serve as sources.
                                foreach (Planet planet in this.planets)
                                {
                                    if (planet.FindCount <= 0 || !planet.IsFindSelected)
                                        continue;

                                    // Reset for each source planet, because each needs its own
                                    // route to the target; within one planet the route is found
                                    // once and reused for every matching unit.
                                    lastIntendedPath = "";
                                    // Only the local player's units on the source planet are
                                    // considered.
                                    units = planet.PlayerUnits[Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)].Units;
                                    foreach (ForegroundObject unit in units)
                                    {
                                        // Matches by ShipType, which can take in several unit
                                        // types at once.
                                        if (unit.UnitData.Immutable.ShipType != this.FindShipShipType)
                                            continue;

                                        // An empty string means the route for this planet is not
                                        // built yet. A unit already on the clicked planet gets
                                        // just that planet's number.
                                        if (lastIntendedPath == "")
                                        {
                                            if (planet == clickedPlanet)
                                                lastIntendedPath = clickedPlanet.PlanetNumber.ToString();
                                            else
                                            {
                                                //calculate once for the whole group
                                                List<Planet> path = FindShortestPathBetweenPlanetsSimOrNonSim(planet, clickedPlanet, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor),
                                                    true, false, true, false, false);
                                                // The route is written as planet numbers joined by
                                                // colons in path order; for example, planets 4, 9
                                                // and 12 give "4:9:12". If the search returns no
                                                // planets, the string stays empty and the search
                                                // runs again for the next unit.
                                                foreach (Planet entry in path)
                                                {
                                                    if (lastIntendedPath != "")
                                                        lastIntendedPath += ":";
                                                    lastIntendedPath += entry.PlanetNumber;
                                                }
                                            }
                                        }

                                        // One SetWormholePath command per unit; the three trailing
                                        // zeros are sent unchanged.
                                        command2 = GameCommand.Create(GameCommandType.SetWormholePath, false);
                                        command2.Fill(new object[] { unit.FGObjectNumber, lastIntendedPath, wormholeRouteSpecificity, 0, 0, 0 });
                                        this.RequestGameCommand(command2);

                                    }
                                }


                                // Once the orders go out, find mode is cleared completely, both
                                // variants' filters included, so the next click is in normal
                                // input.
                                this.InputMode = InputMode.Normal;
                                this.FindShipType = null;
                                this.IsFindByShipShipType = false;
                                this.FindShipShipType = ShipType.None;
                            }

                        }
                        else if (this.FindShipType != null)
                        {
                            // Same planet toggle as in the ShipType variant.
                            if (ClickType == ClickType.Left)
                            {
                                clickedPlanet.IsFindSelected = !clickedPlanet.IsFindSelected;
                            }
                            else if (ClickType == ClickType.Right)
                            {
                                List<ForegroundObject> units;
                                string lastIntendedPath = "";
                                GameCommand command2;
                                int wormholeRouteSpecificity = this.ActiveKeyBinds[(int)KeyBind.k_RequireExactWormholeJumps] ? 2 :
                                    this.ActiveKeyBinds[(int)KeyBind.k_DontUseSameShipAsMoveBase] ? 1 : 0;
                                foreach (Planet planet in this.planets)
                                {
                                    if (planet.FindCount <= 0 || !planet.IsFindSelected)
                                        continue;

                                    lastIntendedPath = "";
                                    // Once a hop fails, this stays false for the rest of this
                                    // planet, so no unit from it gets an order, even though the
                                    // route string is left partly built.
                                    bool isGoodPath = true;
                                    units = planet.PlayerUnits[Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)].Units;
                                    foreach (ForegroundObject unit in units)
                                    {
                                        // Here the route is also checked hop by hop. If the player
                                        // cannot see a link, no order is sent for units from that planet.
                                        if (unit.UnitData.Immutable.Type != this.FindShipType.Immutable.Type)
                                            continue;

                                        if (lastIntendedPath == "")
                                        {
                                            if (planet == clickedPlanet)
                                                lastIntendedPath = clickedPlanet.PlanetNumber.ToString();
                                            else
                                            {

                                                List<Planet> path = FindShortestPathBetweenPlanetsSimOrNonSim(planet, clickedPlanet, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor),
                                                    true, false, true, false, false);
                                                // The first route entry is always accepted; each
                                                // later entry is checked against the one before it
                                                // with HumansCanSeeLinkTo. Example: for route 4, 9,
                                                // 12 where the link from 9 to 12 is not visible, the
                                                // string becomes "4:9" and isGoodPath turns false.
                                                Planet lastPlanet = null;
                                                foreach (Planet entry in path)
                                                {
                                                    if (lastPlanet != null && !lastPlanet.HumansCanSeeLinkTo(entry))
                                                    {
                                                        isGoodPath = false;
                                                        break;
                                                    }
                                                    
                                                    if (lastIntendedPath != "")
                                                        lastIntendedPath += ":";
                                                    lastIntendedPath += entry.PlanetNumber;

                                                    lastPlanet = entry;
                                                }
                                            }
                                        }

                                        // Units of a planet whose route was rejected are skipped
                                        // without notice; other planets still get their orders.
                                        if (isGoodPath)
                                        {
                                            command2 = GameCommand.Create(GameCommandType.SetWormholePath, false);
                                            command2.Fill(new object[] { unit.FGObjectNumber, lastIntendedPath, wormholeRouteSpecificity, 0, 0, 0 });
                                            this.RequestGameCommand(command2);
                                        }
                                    }
                                }


                                this.InputMode = InputMode.Normal;
                                this.FindShipType = null;
                                this.IsFindByShipShipType = false;
                                this.FindShipShipType = ShipType.None;
                            }
                        }
                        break;
                }
                break;
            }
            // A left click on the galaxy map that hit no planet and started no drag leaves any
            // special mode and returns to normal input.
            if (ClickType == ClickType.Left && !didReactToClick)
            {
                this.InputMode = InputMode.Normal;
            }
        }
        else
        {
            //are we low on memory?bail
            if (this.LocalCurrentPlanetNonSim == null)
                return;


            // Far zoom changes how the cursor hit tests for wormholes and units work, so it is
            // read once and passed to each test below.
            bool isFarZoom = this.GetIsFarZoom();

            // When the minimap takes the press, its release is skipped too, and no selection or
            // order logic runs.
            if ( Game.miniMap != null && Game.miniMap.CheckForMouseEvent() )
            {
                this.SkipNextMouseUp = true;
                
                this.IsMouseDownLeftOnEmpty = false;
                return;
            }
            else
            {
                // A press anywhere else empties an open popup list.
                if (this.PopupListbox.IsVisible)
                    this.PopupListbox.ClearItems();

                // Only Normal and Flare modes react to presses here; in other modes the press does
                // nothing but SetSelectedCenter still runs.
                switch (this.InputMode)
                {
                    case InputMode.Normal:
                        Planet endpoint = null;
                        // Wormholes are checked unless this key is held. With it, a click over a
                        // wormhole is handled as a plain map click.
                        if (!this.ActiveKeyBinds[(int)KeyBind.k_RightClickOnWormholeStillSelectsUnits])
                        {
                            //Handle wormholes
                            foreach (OtherObject wormhole in this.LocalCurrentPlanetNonSim.FgWormholes)
                            {
                                // Wormholes without an endpoint cannot be travelled or ordered
                                // through and are ignored.
                                if (wormhole.MobileData.WormholeData.WormholeEndpoint == null)
                                {
                                    continue;
                                }
                                // SetCursorIsOver refreshes CursorIsOver from the current cursor
                                // before it is read.
                                wormhole.MobileData.SetCursorIsOver(wormhole, isFarZoom, true);
                                if (wormhole.MobileData.CursorIsOver)
                                {
                                    // A left click on a wormhole moves the view through it only
                                    // when its link is visible. Either way it ends the press, so
                                    // no selection rectangle starts.
                                    if (ClickType == ClickType.Left)
                                    {
                                        //ignore this planet if we're on the galaxy map and it is too far away to jump to
                                        if (this.LocalCurrentPlanetNonSim.HumansCanSeeLinkTo(wormhole.MobileData.WormholeData.WormholeEndpoint))
                                            this.SetPlanet(wormhole.MobileData.WormholeData.WormholeEndpoint, true, false);
                                        // Returning here also skips SetSelectedCenter at the end.
                                        return;
                                    }
                                    else if (ClickType == ClickType.Right)
                                        endpoint = wormhole.MobileData.WormholeData.WormholeEndpoint;

                                    // Only the first hovered wormhole counts; its endpoint is kept
                                    // for the right-click order below.
                                    break;
                                }
                            }
                        }

                        // The current planet's unit list is shared by the right-click and
                        // double-click logic below.
                        List<ForegroundObject> playerUnits = this.LocalCurrentPlanetNonSim.FgPlayerUnits;

                        // A right click decides between travel, attack and move. It needs at least
                        // one selected unit; with none selected, nothing is sent.
                        if (ClickType == ClickType.Right)
                        {
                            ForegroundObject unit;
                            bool hasEnemy = false;
                            bool selectedSomething = false;
                            ForegroundObject directlyClickedOnFriendlyOrNeutral = null;
                            for (int i = playerUnits.Count - 1; i >= 0; i--)
                            {
                                unit = playerUnits[i];
                                // Dead, removed and invincible units are neither tested for hover
                                // nor counted as selected.
                                if (unit.Health <= 0 || unit.ToBeRemoved || unit.UnitData.Immutable.IsInvincible)
                                    continue;

                                if (unit.IsSelectedNonSim)
                                    selectedSomething = true;

                                // Hover is tested only for live, non-invincible units.
                                unit.SetCursorIsOver(isFarZoom, true);
                                if (unit.CursorIsOver)
                                {
                                    // Minor faction units are judged by stance rather than owner.
                                    // Player-ally and ally-to-all stances make the unit a friendly
                                    // target; enemy-to-all and AI-ally stances make it an enemy
                                    // unless it is fully cloaked. Any other stance counts as
                                    // neither.
                                    if (unit.ActionStatus == ActionStatus.MinorFaction)
                                    {
                                        switch (unit.UnitData.Immutable.MinorFactionStance)
                                        {
                                            case MinorFactionStance.PlayerAlly:
                                            case MinorFactionStance.AllyToAll:
                                                directlyClickedOnFriendlyOrNeutral = unit;
                                                break;
                                            case MinorFactionStance.EnemyToAll:
                                            case MinorFactionStance.AIAlly:
                                                //but not if it's cloaked
                                                if (unit.CloakingLevel != CloakingLevel.Full)
                                                    hasEnemy = true;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // A unit on the same team is a friendly target passed to
                                        // the move order. Otherwise it counts as an enemy only if
                                        // it is not fully cloaked and the local player may target
                                        // it manually.
                                        if ( Player.AreSameTeam( unit.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                                            directlyClickedOnFriendlyOrNeutral = unit;
                                        else
                                        {
                                            //but not if it's cloaked
                                            if (unit.CloakingLevel != CloakingLevel.Full && unit.UnitData.Immutable.GetIsManuallyTargetable( Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) ) )
                                                    hasEnemy = true;

                                        }
                                    }
                                }

                                // The scan ends early only once a selected unit is known and there
                                // is already a reason to do something other than move. Until then
                                // it keeps looking, so a hovered enemy or a selected unit later in
                                // the list is not missed.
                                if (selectedSomething)
                                {
                                    if (endpoint == null && !hasEnemy)
                                    {
                                        //do not break, we still need some reassurance about selectedSomething!
                                        continue;
                                    }
                                    else
                                        break;
                                }
                            }

                            // Priority is the wormhole endpoint first, then an attack at the
                            // cursor, then a move. The move is skipped when
                            // DontRightClickToMoveUnits is held, and it carries the hovered
                            // friendly or neutral unit, which may be null.
                            if (selectedSomething)
                            {
                                if (endpoint != null)
                                    this.SendWormholeCommand(endpoint, false);
                                else if (hasEnemy)
                                    SendAttackCommand(ZenmevelMouseInput.NonGUIInstance.WorldPoint);
                                else if (!this.ActiveKeyBinds[(int)KeyBind.k_DontRightClickToMoveUnits])
                                    SendMoveCommand(ZenmevelMouseInput.NonGUIInstance.WorldPoint, directlyClickedOnFriendlyOrNeutral);
                            }
                        }

                        if (ClickType == ClickType.Left)
                        {
                            // A left press within 0.3 seconds of the last timer reset counts as a
                            // double click even when the input layer reported none. In that
                            // effective case the match widens below from exact type to ship
                            // family.
                            bool IsEffectiveDoubleClick = this.DeltaTimeSinceLastDoubleClickSelect < 0.3f;
                            if (IsDoubleClick || IsEffectiveDoubleClick)
                            {
                                // Right and bottom edges of the viewport, in the same space as
                                // unit display bounds; for example, ViewportX 100 and width 800
                                // give viewX2 900.
                                int viewX2 = this.ViewportX + this.ViewportWidth;
                                int viewY2 = this.ViewportY + this.ViewportHeight;

                                
                                ForegroundObject unit;
                                ZenmevelRectangle bounds;
                                for (int i = playerUnits.Count - 1; i >= 0; i--)
                                {
                                    unit = playerUnits[i];
                                    if (unit.IsSelectedNonSim)
                                        unit.IsSelectedNonSim = true;
                                }


                                // Double-click selection works only when a unit is under the
                                // cursor; the hovered unit is the pattern to match.
                                if (this.objectWithCursorOver!= null)
                                {
                                    bool newValue = false;
                                    foreach (ForegroundObject unitType in playerUnits)
                                    {
                                        bool skip = false;
                                        // An exact unit type always matches; only in the effective
                                        // double-click case do units of the same family match as
                                        // well.
                                        if (unitType.UnitData.Immutable.Type == this.objectWithCursorOver.UnitData.Immutable.Type)
                                            skip = true;
                                        else if (IsEffectiveDoubleClick)
                                        {
                                            switch (unitType.UnitData.Immutable.ShipType)
                                            {
                                                // For these ship types the family comes from the end
                                                // of the unit type's name. Normal combat ships match
                                                // normal combat ships, advanced match advanced, and
                                                // command ships match command ships, each compared
                                                // with the hovered unit's name.
                                                case ShipType.HumanMinerCombatShip:
                                                case ShipType.ZenithRefugeeCombatShip:
                                                case ShipType.NeinzulMournerCombatShip:
                                                case ShipType.GraySpireCombatShip:
                                                case ShipType.HumanResistanceCombatShip:
                                                    if (unitType.UnitData.Immutable.Type.ToString().EndsWith("NormalCombatShip") &&
                                                        this.objectWithCursorOver.UnitData.Immutable.Type.ToString().EndsWith("NormalCombatShip"))
                                                        skip = true;
                                                    else if (unitType.UnitData.Immutable.Type.ToString().EndsWith("AdvancedCombatShip") &&
                                                        this.objectWithCursorOver.UnitData.Immutable.Type.ToString().EndsWith("AdvancedCombatShip"))
                                                        skip = true;
                                                    else if (unitType.UnitData.Immutable.Type.ToString().EndsWith("CommandShip") &&
                                                        this.objectWithCursorOver.UnitData.Immutable.Type.ToString().EndsWith("CommandShip"))
                                                        skip = true;
                                                    break;
                                                default:
                                                    // Any other ship type matches when its ShipType
                                                    // equals the hovered unit's ShipType.
                                                    if (unitType.UnitData.Immutable.ShipType == this.objectWithCursorOver.UnitData.Immutable.ShipType)
                                                        skip = true;
                                                    break;
                                            }
                                        }

                                        if (!skip)
                                            continue;
                                        
                                        // Only units whose display bounds overlap the visible
                                        // viewport are changed, so off-screen units of the same
                                        // type are left as they were. Example: with the viewport
                                        // spanning 100 to 900, a unit spanning 890 to 920 overlaps
                                        // and is changed.
                                        bounds = unitType.CalculateDisplayBounds();
                                        if (bounds.Right >= this.ViewportX && bounds.Bottom >= this.ViewportY
                                            && bounds.X <= viewX2 && bounds.Y <= viewY2)
                                        {

                                            // The old value is kept so the select sound plays only
                                            // when the flag really changes. Holding
                                            // RemoveSelection deselects the matching units instead
                                            // of selecting them.
                                            newValue = unitType.IsSelectedNonSim;
                                            unitType.IsSelectedNonSim = !this.ActiveKeyBinds[ (int)KeyBind.k_RemoveSelection ];
                                            if ( newValue != unitType.IsSelectedNonSim )
                                                PlaySoundIfNotPlaying( "SelectUnits", SoundType.Interface );
                                        }
                                    }
                                    // A reported double click resets the timer, so a third press
                                    // within 0.3 seconds becomes the effective case and selects
                                    // the wider family; the effective case itself leaves the timer
                                    // alone.
                                    if (!IsEffectiveDoubleClick)
                                        this.DeltaTimeSinceLastDoubleClickSelect = 0;
                                    // The release of this press must not run rectangle selection,
                                    // which would replace the group just chosen.
                                    this.SkipNextMouseUp = true;
                                }
                                else
                                {
                                    // The timer is reset even when nothing is hovered, so the
                                    // three-press sequence still works.
                                    if ( !IsEffectiveDoubleClick )
                                        this.DeltaTimeSinceLastDoubleClickSelect = 0;
                                }
                            }
                            else
                            {
                                // Starts a 1 by 1 drag rectangle at the world point. MouseUp takes
                                // a non-zero SelectionOrigin as the sign that a drag began, so an
                                // origin of exactly (0, 0) is treated as no drag.
                                this.SelectionRectangle = ZenmevelRectangle.Create(ZenmevelMouseInput.NonGUIInstance.WorldPoint.X,
                                    ZenmevelMouseInput.NonGUIInstance.WorldPoint.Y, 1, 1);
                                this.SelectionOrigin = ZenmevelMouseInput.NonGUIInstance.WorldPoint;
                                // Forces a redraw so the rectangle shows at once.
                                IsThereAnyReasonToDrawAFrameRightNow = true;

                            }
                        }
                        break;
                    case InputMode.Flare:
                        if (ClickType == ClickType.Left)
                        {
                            // Places a flare at the cursor's world point on the current planet. As
                            // on the galaxy map, holding SelectAll keeps the mode for more flares,
                            // and any other button leaves it.
                            if (this.LocalCurrentPlanetNonSim != null)
                            {
                                GameCommand command = GameCommand.Create(GameCommandType.CreateFlare, false);
                                command.Fill(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor), ZenmevelMouseInput.NonGUIInstance.WorldPoint.X,
                                    ZenmevelMouseInput.NonGUIInstance.WorldPoint.Y, this.LocalCurrentPlanetNonSim.PlanetNumber);
                                this.RequestGameCommand(command);

                                //lots of control over it
                                if (!this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                                {
                                    this.InputMode = InputMode.Normal;
                                }
                            }
                        }
                        else
                            this.InputMode = InputMode.Normal;
                        break;
                }

                // Runs after every planet-view press that gets this far, whatever the mode.
                this.SetSelectedCenter();
            }
        }
    }

    /// <summary>
    /// Handles a button release. In the lobby options screen it picks or frees starting homeworlds;
    /// otherwise it finishes what MouseDown began. Outside the lobby, a release is dropped while
    /// the game is starting or UI-less, when MouseDown set SkipNextMouseUp, or when the view
    /// changed since the press. Only the planet view has release logic: rectangle or single-click
    /// selection in normal mode, and ship placement in placement mode.
    /// </summary>
    private void MouseUp( ClickType ClickType, bool IsDoubleClick, bool IsInsideGUIWindow )
    {
        // Lobby homeworld picking replaces every normal release rule, the SkipNextMouseUp check
        // included.
        if (LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame )
        {
            Planet targetPlanet = null;
            int localPlayerNumber = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
            Planet planet;
            List<Planet> planets = Game.Instance.planets;
            // Unlike the galaxy press loop, this loop never breaks, so when several planet circles
            // contain the cursor the lowest index wins. Example: planets 3 and 7 are both hit; 7
            // is seen first, then 3 replaces it.
            for (int i = planets.Count - 1; i >= 0; i--)
            {
                planet = planets[i];
                if (Mat.ApproxDistanceBetweenPointsFast(ZenmevelMouseInput.NonGUIInstance.ScreenPoint, planet.DisplayOnly_EffectiveGalaxyLocationCenter, Planet.GalaxyRadius) > Planet.GalaxyRadius)
                    continue;

                targetPlanet = planet;
            }
            if (targetPlanet == null) return;
            // Only valid starting positions can be claimed; any other planet ends the release.
            if (!targetPlanet.IsValidStartingPosition) return;

            Player owner = null;
            if (targetPlanet.ControllingPlayer >= 0)
                owner = Game.Instance.players[targetPlanet.ControllingPlayer];

            // Players who may not select homeworlds get no effect at all.
            if (Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor).GetMaySelectHomeworlds())
            {

                // With ApplyToAllStartingPositions held, every unowned valid start in the list is
                // set at once; the clicked planet only serves to get here.
                if (this.ActiveKeyBinds[(int)KeyBind.k_ApplyToAllStartingPositions])
                {
                    //[0, 1, 2] and -1 are valid locations; default to -999 so that we don't accidentally command planet 0
                    int controller = -999;
                    // Left claims for the local player and right sets -1; for any other button the
                    // -999 start value stays, and nothing is requested.
                    if (ClickType == ClickType.Left)
                        //set to me
                        controller = localPlayerNumber;
                    else if (ClickType == ClickType.Right)
                        //set to null
                        controller = -1;

                    // Planets already controlled (ControllingPlayer 0 or more) are skipped, so a
                    // right click here does not free planets the player already holds.
                    if (controller > -999)
                        foreach (Planet p in planets)
                            if (p.ControllingPlayer < 0 && p.IsValidStartingPosition) Game.Instance.RequestPlanetControl(p.PlanetNumber, controller);
                }
                else
                {
                    // A left click toggles: a planet the local player holds is freed with -1, and
                    // any other is claimed. A right click opens the bonus ship window for that
                    // planet instead.
                    if (ClickType == ClickType.Left)
                    {
                        Game.Instance.RequestPlanetControl(targetPlanet.PlanetNumber,
                            targetPlanet.ControllingPlayer == localPlayerNumber ? -1 : localPlayerNumber);
                    }
                    else if (ClickType == ClickType.Right)
                    {
                        BonusShipSelectionWindow.Instance.Show(targetPlanet.PlanetNumber);
                    }
                }
            }
        }
        else
        {
            // Done before the early returns, so a left release always ends an empty-space press
            // and a planet drag, even when everything else is skipped.
            if (ClickType == ClickType.Left)
            {
                this.IsMouseDownLeftOnEmpty = false;
                this.PlanetCurrentlyBeingDragged = null;
            }

            if (this.RunStatus == RunStatus.GameStart || IsUILess)
                return;

            //don't get stuck in the state where you click on a planet's GUI, go there, then click on the planet's GUI again and
            //then escape! much simpler really
            if (this.SkipNextMouseUp)
            {
                // Consumed once: clearing the flag means only the release paired with the
                // consuming press is dropped.
                this.SkipNextMouseUp = false;
                return;
            }

            // A press in one view followed by a release in the other is ignored.
            if (this.IsMouseDownGalaxyView != this.ShowGalaxyView)
                return;

            if (!this.ShowGalaxyView)
            {
                //bail on low memory situations
                if (this.LocalCurrentPlanetNonSim == null)
                    return;

                // Double-click releases are dropped because the press already did the group
                // selection.
                if (IsDoubleClick)
                    return;

                List<ForegroundObject> units = this.LocalCurrentPlanetNonSim.FgPlayerUnits;
                switch (this.InputMode)
                {
                    case InputMode.Normal:
                        if (ClickType == ClickType.Left)
                        {
                            // Only a release after a drag start counts as a selection; otherwise
                            // the rectangle is just reset below.
                            if (this.SelectionOrigin.X != 0 || this.SelectionOrigin.Y != 0)
                            {
                                this.SetSelectionRectangleFromPoint(ZenmevelMouseInput.NonGUIInstance.ScreenPoint);
                                //we're going to want to redo this logic when it is just a single click
                                bool singleClick = (this.SelectionRectangle.Width == 0 && this.SelectionRectangle.Height == 0);

                                // A zero-size rectangle means press and release at the same point.
                                // It is widened to 1 by 1 only after singleClick is computed, so
                                // the flag still reflects the original zero size.
                                if (this.SelectionRectangle.Width == 0)
                                    this.SelectionRectangle.Width = 1;

                                if (this.SelectionRectangle.Height == 0)
                                    this.SelectionRectangle.Height = 1;

                                ForegroundObject unit;
                                List<ForegroundObject> unitsNewlySelected = new List<ForegroundObject>();
                                List<ForegroundObject> allUnitsSelected = new List<ForegroundObject>();
                                bool isFarZoom = this.GetIsFarZoom();
                                bool isSelected;
                                bool oneSelected = false;
                                // RemoveSelection acts as subtract and SelectAll as add; with
                                // neither held, the selection is replaced by the units hit.
                                bool ctrl = this.ActiveKeyBinds[(int)KeyBind.k_RemoveSelection];
                                for (int i = units.Count - 1; i >= 0; i--)
                                {
                                    unit = units[i];
                                    // A single click uses each unit's own hover test; a drag tests
                                    // the rectangle against a circle of the unit's LoneUnitRadius.
                                    if (singleClick)
                                    {
                                        unit.SetCursorIsOver(isFarZoom, true);
                                        isSelected = unit.CursorIsOver;
                                    }
                                    else
                                    {
                                        isSelected = Mat.RectIntersectsCircle(this.SelectionRectangle, unit.LocationCenter, unit.UnitData.Immutable.LoneUnitRadius);
                                    }

                                    if (ctrl)
                                    {
                                        // Subtract mode deselects hit units that were selected; on
                                        // a single click it stops after the first, so only one
                                        // unit is removed.
                                        if (unit.IsSelectedNonSim && !(singleClick && oneSelected))
                                        {
                                            if (isSelected)
                                            {
                                                unit.IsSelectedNonSim = false;
                                                oneSelected = true;

                                            }

                                        }
                                    }
                                    else
                                    {
                                        if (this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                                        {
                                            if (isSelected)
                                            {
                                                // Add mode only sets flags and never clears them. On
                                                // a single click it adds nothing once a selected hit
                                                // unit has been recorded, so at most one unit is
                                                // added.
                                                if (!unit.IsSelectedNonSim && !(singleClick && unitsNewlySelected.Count > 0))
                                                {
                                                    unit.IsSelectedNonSim = true;

                                                }
                                            }
                                        }
                                        else
                                            unit.IsSelectedNonSim = isSelected;
                                    }
                                    // unitsNewlySelected holds the selected units hit this time,
                                    // including ones already selected before; allUnitsSelected
                                    // holds every selected unit, hit or not.
                                    if (unit.IsSelectedNonSim)
                                    {
                                        if (isSelected)
                                            unitsNewlySelected.Add(unit);
                                        allUnitsSelected.Add(unit);
                                    }

                                }

                                // Hotkey filters run on the hit units unless subtracting and may
                                // clear flags again; units outside the hit set are not touched.
                                if (!ctrl)
                                    this.FilterNewSelection(unitsNewlySelected, true);

                                if (singleClick)
                                {
                                    // A plain single click may hit several overlapping units; only
                                    // the one nearest the cursor's world point stays selected.
                                    if (allUnitsSelected.Count > 0 && !this.ActiveKeyBinds[(int)KeyBind.k_SelectAll] && !ctrl)
                                    {
                                        ForegroundObject closestUnit = null;
                                        int distance = -1;
                                        int thisDistance;
                                        // Each unit is cleared, then reselected only if it is
                                        // strictly nearer than the best so far, which is then
                                        // cleared. Example with distances 40, 25 and 60: the first
                                        // is kept, the second replaces it, and the third is
                                        // cleared, leaving only the unit at 25. On a tie, the
                                        // earlier unit in the list stays.
                                        for (int i = 0; i < allUnitsSelected.Count; i++)
                                        {
                                            unit = allUnitsSelected[i];
                                            unit.IsSelectedNonSim = false;

                                            //note that we don't snap to the snapped cursor position here!
                                            thisDistance = Mat.ApproxDistanceBetweenPointsFast(ZenmevelMouseInput.NonGUIInstance.WorldPoint, unit.LocationCenter, distance);
                                            if (thisDistance < distance || distance == -1)
                                            {
                                                if (closestUnit != null)
                                                    closestUnit.IsSelectedNonSim = false;

                                                distance = thisDistance;
                                                unit.IsSelectedNonSim = true;
                                                closestUnit = unit;
                                            }
                                            else
                                                unit.IsSelectedNonSim = false;
                                        }
                                        //just for feedback
                                        this.PlaySound("SelectUnits", SoundType.Interface);
                                    }
                                }
                                else if (unitsNewlySelected.Count > 0)
                                {
                                    // A drag plays the sound only if at least one selected unit
                                    // was hit.
                                    this.PlaySound("SelectUnits", SoundType.Interface);
                                }
                            }
                            this.ClearSelectionRectangle();
                        }
                        // The rectangle is set to -1 values after every normal-mode release,
                        // whichever button it was.
                        this.SelectionRectangle = ZenmevelRectangle.Create(-1, -1, -1, -1);
                        break;
                    case InputMode.ShipPlacement:
                        // A left release outside any GUI window places ships only if more than 300
                        // ms have passed since LastShipPlacementModeTime.
                        if (ClickType == ClickType.Left && !IsInsideGUIWindow && (DateTime.Now - this.LastShipPlacementModeTime).TotalMilliseconds > 300d)
                        {
                            // A red placement state is refused with a buzz, and the mode and
                            // template are kept.
                            if (this.LastShipPlacementModeRed)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                                return;
                            }
                            this.LastShipPlacementModeTime = System.DateTime.Now;

                            // A custom construction template places all its units in one command;
                            // the default single template takes the per-ship path below.
                            if (Game.Instance.ShipPlacementConstructionTemplate != Game.Instance.DefaultSinglePlacementConstructionTemplate)
                            {
                                if (Game.Instance.ShipPlacementConstructionTemplate != null && Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count > 0)
                                {
                                    int addCount = 0;
                                    ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                                    foreach (RefPair<ZenmevelPoint, ForegroundObjectType> entry in Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements)
                                    {
                                        addCount++;
                                        if (!buffer.GetIsEmpty())
                                            buffer.Add('@');
                                        // Each placement offset is added to the snapped cursor and
                                        // written as x,y, with @ between entries. Example: the
                                        // cursor at (1000, 2000) with offsets (0, 0) and (50, -20)
                                        // gives "1000,2000@1050,1980".
                                        buffer.Add(this.SnappedCursorPosition.X + entry.LeftItem.X).Add(',').Add(this.SnappedCursorPosition.Y + entry.LeftItem.Y);
                                    }

                                    GameCommand command = GameCommand.Create(GameCommandType.PlaceConstructionTemplate, false);
                                    // The count is sent negated, the building is -1 when none is
                                    // set, and the first placement's type is passed; a flag of 1
                                    // marks templates with more than one unit.
                                    command.Fill(-addCount,
                                        buildingObject == null ? -1 : buildingObject.FGObjectNumber, (int)Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements[0].RightItem,
                                        this.relatedPlayer,
                                        this.LocalCurrentPlanetNonSim.PlanetNumber,
                                        buffer.ToString(), 0, 0, 
                                        Game.Instance.ShipPlacementConstructionTemplate.UnitPlacements.Count > 1 ? 1 : 0,
                                        0, 1);
                                    Game.Instance.RequestGameCommand(command);
                                }
                            }
                            else
                            {
                                // Held modifiers set how many ships to place: 5, else 10, else 1.
                                // A type marked DisallowMultiPlace always gets 1.
                                int addCount = this.ActiveKeyBinds[ (int)KeyBind.MetaIncreasedEffectBy5 ] ? 5 :
                                    this.ActiveKeyBinds[ (int)KeyBind.MetaIncreasedEffectBy10 ] ? 10 : 1;
                                ForegroundObjectType toAdd = Game.Instance.DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem;

                                ForegroundUnitType typeToAdd = null;
                                // The database lookup is indexed by the type's numeric value; with
                                // no entry, the multi-place limit is not applied.
                                if (DatabaseContent.UnitTypes[ (int)toAdd] != null)
                                    typeToAdd = DatabaseContent.UnitTypes[(int)toAdd];

                                if (typeToAdd != null && typeToAdd.Immutable.DisallowMultiPlace)
                                {
                                    addCount = 1;
                                }
                                // Sends one PlaceNewShip command per ship at the cursor's world
                                // point, with a final flag of 1 when this click places several.
                                for (int i = 0; i < addCount; i++)
                                {
                                    GameCommand command = GameCommand.Create(GameCommandType.PlaceNewShip, false);
                                    command.Fill(-1,
                                        buildingObject == null ? -1 : buildingObject.FGObjectNumber, (int)toAdd, this.relatedPlayer, this.LocalCurrentPlanetNonSim.PlanetNumber,
                                        ZenmevelMouseInput.NonGUIInstance.WorldPoint.X,
                                        ZenmevelMouseInput.NonGUIInstance.WorldPoint.Y, 0,
                                        addCount > 1 ? 1 : 0);
                                    Game.Instance.RequestGameCommand(command);
                                }
                            }

                            //so if they re-click, it'll treat it like a double click and continue placing stuff. nice!
                            this.LastShipPlacementModeTime = DateTime.Now.AddMinutes(-5);

                            //lots of control over it
                            if (!this.ActiveKeyBinds[(int)KeyBind.k_SelectAll])
                            {
                                // Leaving placement mode also resets the default template's unit
                                // type to None and makes it the current template, so the next
                                // placement starts empty.
                                this.InputMode = InputMode.Normal;
                                Game.Instance.DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem = ForegroundObjectType.None;
                                Game.Instance.ShipPlacementConstructionTemplate = Game.Instance.DefaultSinglePlacementConstructionTemplate;
                            }
                        }
                        else if (ClickType == ClickType.Right)
                        {
                            //only close it if the cursor is not over the context menu! annoying otherwise
                            if (!ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame || !ContextMenuWindow.Instance.Bounds.Contains(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.ToVector2()))
                            {
                                // A right release cancels placement the same way, unless the
                                // cursor is over a visible context menu.
                                this.InputMode = InputMode.Normal;
                                Game.Instance.DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem = ForegroundObjectType.None;
                                Game.Instance.ShipPlacementConstructionTemplate = Game.Instance.DefaultSinglePlacementConstructionTemplate;
                            }

                        }
                        break;
                }
                // Runs after every planet-view release that gets past the early returns.
                this.SetSelectedCenter();
            }
        }
    }
    /// <summary>
    /// Narrows the units just selected with four hotkey filters, applied in order: ship level,
    /// engine damage, health ratio and military only. Each filter only clears IsSelectedNonSim, and
    /// only on units in NewlySelected, so units selected earlier and not in the list are untouched.
    /// Every filter needs RestrictSelectionByLayer held except the military one, which runs while
    /// TryFilterToMilitary stays true. An empty list leaves everything as it was.
    /// </summary>
    public void FilterNewSelection(List<ForegroundObject> NewlySelected, bool TryFilterToMilitary)
    {
        // One flag per ship level, 0 to 5; a true flag removes units of that level, so ShipLevel
        // must lie in that range when this filter is used.
        bool[] filterLevels = new bool[6];
        bool useLevelFilter = false;

        //galaxy class filter via hotkey
        if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayer])
        {
            if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerA]
                || this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerC]
                || this.ActiveKeyBinds[(int)Game.LAYER_SECONDARY]
                || this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerE]
                || this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerF]
                || this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerD])
            {
                // All levels start out marked for removal and each held level key spares its
                // level, so only units on held levels survive. Example: with the A and C keys
                // held, levels 0 and 1 stay and a level 3 unit is deselected.
                useLevelFilter = true;

                //initalize all to true
                for (int i = 0; i < filterLevels.Length; i++)
                    filterLevels[i] = true;

                //now set the filters flogged by the hotkey
                if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerA])
                    filterLevels[0] = false;
                if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerC])
                    filterLevels[1] = false;
                if (this.ActiveKeyBinds[(int)Game.LAYER_SECONDARY])
                    filterLevels[2] = false;
                if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerE])
                    filterLevels[3] = false;
                if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerF])
                    filterLevels[4] = false;
                if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayerD])
                    filterLevels[5] = false;
            }
        }

        // With no level key held, this filter is skipped rather than removing every unit.
        if (useLevelFilter)
        {
            foreach (ForegroundObject unit in NewlySelected)
            {
                //clear selections that aren't in the correct category, based on what hotkeys were pressed
                if (filterLevels[unit.UnitData.Immutable.ShipLevel])
                    unit.IsSelectedNonSim = false;
            }
        }


        //engine damage filter
        if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayer]
            && this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByEngine])
        {
            foreach (ForegroundObject unit in NewlySelected)
            {
                // With the LAYER_HIDDEN bind held, only units with undamaged engines stay; without
                // it, only units with engine damage stay.
                if (this.ActiveKeyBinds[(int)Game.LAYER_HIDDEN])
                {
                    if (unit.EngineDamage > 0)
                        unit.IsSelectedNonSim = false;
                }
                else
                {
                    if (unit.EngineDamage <= 0)
                        unit.IsSelectedNonSim = false;
                }
            }
        }

        //health filter
        FInt healthRatioThreshold = Mat.Zero;
        if (this.ActiveKeyBinds[(int)KeyBind.k_RestrictSelectionByLayer])
        {
            // Of the two threshold binds, the first checked wins; with neither held the threshold
            // stays zero and the health filter is off.
            if (this.ActiveKeyBinds[MAX_ONSCREEN_ALERTS])
                healthRatioThreshold = FInt.FromParts(0, 333);
            else if (this.ActiveKeyBinds[ (int)KeyBind.k_RequireDamageAbove66 ])
                healthRatioThreshold = FInt.FromParts(0, 666);
        }
        // Units whose Health to MaxHealth ratio is above the threshold are deselected, so damaged
        // ones remain. Example: a unit at 500 of 1000 has a ratio of 0.5 and is kept only when the
        // threshold is 0.5 or higher.
        if (healthRatioThreshold > 0)
        {
                foreach (ForegroundObject unit in NewlySelected)
                {
                    if (((FInt)unit.Health / (FInt)unit.UnitData.MaxHealth) > healthRatioThreshold)
                        unit.IsSelectedNonSim = false;
                }
        }

        // The military narrowing is turned off when RightClickOnAttackStillSelectsUnits is held or
        // when a health filter ran.
        if (this.ActiveKeyBinds[(int)KeyBind.k_RightClickOnAttackStillSelectsUnits])
            TryFilterToMilitary = false;

        if (healthRatioThreshold > 0)
            TryFilterToMilitary = false;


        //now we handle the case where the simple "just drag" happened EXCEPT if it can find military units alone...? not 
        //sure how this works. but I don't really have time to wrap my head around it
        bool haveMilitaryUnit = false;
        // The strict check, called with true, decides whether any military unit is present; only
        // then are units failing the looser check, called with false, deselected. A selection with
        // no military unit is left mixed.
        if (TryFilterToMilitary)
            foreach (ForegroundObject unit in NewlySelected)
                if (unit.GetEffectiveIsMilitaryUnitForSelection(true))
                {
                    haveMilitaryUnit = true;
                    break;
                }

        if (haveMilitaryUnit)
            foreach (ForegroundObject obj in NewlySelected)
                if (!obj.GetEffectiveIsMilitaryUnitForSelection(false))
                    obj.IsSelectedNonSim = false;

    }
}
