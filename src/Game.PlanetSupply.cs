/*
 * Runs per-turn upkeep on the game's planets and turns player input into game state. RunOther
 * moves each planet's other objects and queues those flagged for removal. CalculatePlanetsSupply
 * first refreshes hop distances through FindDistancesFromHumanPlanetsSim, then uses them to set
 * each team's supply, AI strength totals, deep-strike awareness and active hacking types.
 * CheckInput rebuilds the active input contexts before the bindings are checked, and
 * CheckMouseInputFromGUI feeds the current GUI event into the mouse handlers. The clear methods
 * reset the key-state arrays that both input paths share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Game
{
	public void RunOther(Planet planet, bool isFullMoveTurnOther)
	{
		List<OtherObject> list = planet.FgOtherMoving;
		int i = 0;
		// Runs two passes: i = 0 handles the moving objects and i = 1 handles shots and
		// explosions, as picked by the switch.
		while (true)
		{
			if (i >= 2)
			{
				return;
			}
			switch (i)
			{
			case 0:
				list = planet.FgOtherMoving;
				break;
			case 1:
				list = planet.FgOtherShotsExplosions;
				break;
			default:
				return;
			}
			// Only the two switched lists are counted, so resources never add to
			// NumberOtherMovingObjects.
			if (IsFullStatisticsAndColdStorageTurn)
			{
				NumberOtherMovingObjects += list.Count;
			}
			if (DoFullRunOnCurrentTurn)
			{
				for (int j = 0; j < list.Count; j++)
				{
					OtherObject otherObject = list[j];
					otherObject.MoveOther(false);
					// Flagged objects go into removingOther rather than being taken out here, so
					// the list being indexed does not change during the loop.
					if (otherObject.ToBeRemoved)
					{
						removingOther.Add(otherObject);
					}
				}
			}
			// Resources are reassigned inside the loop, but they are only moved on the first
			// pass, so each is moved and counted for removal once.
			list = planet.FgResources;
			if (DoFullRunOnCurrentTurn && i == 0)
			{
				for (int k = 0; k < list.Count; k++)
				{
					OtherObject otherObject2 = list[k];
					otherObject2.MoveOther(false);
					if (otherObject2.ToBeRemoved)
					{
						removingOther.Add(otherObject2);
					}
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Supply rules are tried in order, and the first one that matches wins. Exporting the chart
	/// forces supply on. Destruction or enemy interferers force it off. AI jammers turn it off for
	/// teams that are not AI. Otherwise a team has supply if it controls this planet or any linked
	/// planet that is not destroyed.
	/// </summary>
	public void CalculatePlanetsSupply()
	{
		// Distances must be fresh before the deep-strike check below reads
		// DistanceFromOtherPlanet.
		FindDistancesFromHumanPlanetsSim(true, 8, false, false);
		for (int i = 0; i < planets.Count; i++)
		{
			Planet planet = planets[i];
			if (Options.FowType == FogOfWarType.None)
			{
				planet.LastScoutedGameSecond = Instance.GameSecond;
			}
			planet.IsAIAwareOfPlayerDeepStrike = false;
			planet.ActivePlayerHackingTypes.Clear();
			int j;
			for (j = 0; j < planet.TeamUnits.Length; j++)
			{
				PlanetUnitRollup planetUnitRollup = planet.TeamUnits[j];
				if (planetUnitRollup == null)
				{
					continue;
				}
				if (IsExportingUnitRelativeChart)
				{
					planetUnitRollup.PlanetHasSupply = true;
				}
				else if (planet.IsDestroyed || planetUnitRollup.EnemySupplyInterferers.Count > 0)
				{
					planetUnitRollup.PlanetHasSupply = false;
				}
				else if (planet.FgAISupplyJammers.Count > 0 && !planetUnitRollup.IsAITeam)
				{
					planetUnitRollup.PlanetHasSupply = false;
				}
				else
				{
					planetUnitRollup.PlanetHasSupply = planetUnitRollup.BasicTeamNumber == Player.PlayerToTeam(planet.ControllingPlayer, true);
					if (!planetUnitRollup.PlanetHasSupply)
					{
						for (int k = 0; k < planet.LinkedPlanets.Count; k++)
						{
							Planet linkedPlanet = planet.LinkedPlanets[k];
							if (!linkedPlanet.IsDestroyed && planetUnitRollup.BasicTeamNumber == Player.PlayerToTeam(linkedPlanet.ControllingPlayer, true))
							{
								planetUnitRollup.PlanetHasSupply = true;
								break;
							}
						}
					}
				}
				// Strength totals, deep-strike awareness and hacking types are worked out only for
				// AI teams.
				if (!planetUnitRollup.IsAITeam)
				{
					continue;
				}
				planetUnitRollup.AIAlliedStrength = Mat.Zero;
				planetUnitRollup.AIEnemyHumanStrength = Mat.Zero;
				// Totals stay at zero unless enemy human military units are present, so the loops
				// are skipped on quiet planets.
				if (planetUnitRollup.EnemyHumanMilitaryUnits.Count > 0)
				{
					for (int l = 0; l < planetUnitRollup.AlliedUnits.Count; l++)
					{
						planetUnitRollup.AIAlliedStrength += planetUnitRollup.AlliedUnits[l].GetCurrentStrength(true);
					}
					for (int m = 0; m < planetUnitRollup.EnemyHumanMilitaryUnits.Count; m++)
					{
						planetUnitRollup.AIEnemyHumanStrength += planetUnitRollup.EnemyHumanMilitaryUnits[m].GetCurrentStrength(true);
					}
				}
				// Holds twice the allied strength; for example, an allied total of 30 gives 60.
				planetUnitRollup.AIAlliedStrength2X = planetUnitRollup.AIAlliedStrength + planetUnitRollup.AIAlliedStrength;
				// A planet reached at more than 4 hops, with enemy military present, sets the
				// flag. Unreached planets keep a distance of -1, so they never pass this test.
				if (planet.DistanceFromOtherPlanet > 4 && planetUnitRollup.EnemyHumanMilitaryUnits.Count > 0 && !Instance.Options.AIMods[9] && !planet.IsNomad)
				{
					planet.IsAIAwareOfPlayerDeepStrike = true;
				}
				// Hacking types are collected only when the planet's controller is on the same
				// team as player 8 and enemy saboteurs are present.
				if (planetUnitRollup.EnemyHumanSaboteurs.Count <= 0 || !Player.AreSameTeam(planet.ControllingPlayer, 8))
				{
					continue;
				}
				for (int n = 0; n < planetUnitRollup.EnemyHumanSaboteurs.Count; n++)
				{
					ForegroundObject foregroundObject = planetUnitRollup.EnemyHumanSaboteurs[n];
					// The Contains check keeps each hacker type once in the list, even when
					// several saboteurs share it.
					if (!planet.ActivePlayerHackingTypes.Contains(foregroundObject.UnitData.Immutable.HackerType) && HackerTypeExtentionMethods.GetIsHackerActive(foregroundObject.UnitData.Immutable.HackerType, planet, foregroundObject))
					{
						planet.ActivePlayerHackingTypes.Add(foregroundObject.UnitData.Immutable.HackerType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Works out a breadth-first hop count from seed planets over LinkedPlanets, in rounds. Each
	/// round expands only planets whose distance equals the previous round's hop count.
	/// </summary>
	public void FindDistancesFromHumanPlanetsSim(bool IncludeNeutral, int PlayerToCheckFriendlinessFor, bool PreferFriendliness, bool RequireVisibility)
	{
		// A player index of 8 or more turns the visibility requirement off.
		if (RequireVisibility && PlayerToCheckFriendlinessFor >= 8)
		{
			RequireVisibility = false;
		}
		List<Planet> list = Instance.planets;
		for (int i = 0; i < list.Count; i++)
		{
			Planet planet = list[i];
			if (planet.IsOffroad)
			{
				planet.HasFriendlyPathToOtherPlanet = false;
				planet.DistanceFromOtherPlanet = -1;
			}
			// Seeds are neutral planets (when IncludeNeutral is set) and planets whose orbital
			// command station belongs to a player who is not AI; they start at distance 0. Every
			// other planet starts at -1, meaning not yet reached.
			if ((IncludeNeutral && planet.ControllingPlayer < 0) || (planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI))
			{
				planet.DistanceFromOtherPlanet = 0;
				planet.HasFriendlyPathToOtherPlanet = true;
			}
			else
			{
				planet.DistanceFromOtherPlanet = -1;
			}
			planet.HasFriendlyPathToOtherPlanet = false;
		}
		int hops = 0;
		// Starting at 1 makes the loop run at least once. The loop stops after a round that
		// reaches no new planet.
		int reachedThisRound = 1;
		while (reachedThisRound > 0)
		{
			hops++;
			reachedThisRound = 0;
			foreach (Planet item in list)
			{
				// Only planets on the current frontier expand, that is those whose distance equals
				// hops - 1. Obstacles and offroad planets never expand, but they can still be given
				// a distance.
				if (item.IsObstacle || item.IsOffroad || (RequireVisibility && !item.KnownToHumans()) || (PreferFriendliness && item.ControllingPlayer > 0 && !Player.AreSameTeam(item.ControllingPlayer, PlayerToCheckFriendlinessFor)) || item.DistanceFromOtherPlanet != hops - 1)
				{
					continue;
				}
				foreach (Planet linkedPlanet in item.LinkedPlanets)
				{
					if ((RequireVisibility && !linkedPlanet.KnownToHumans()) || (PreferFriendliness && linkedPlanet.ControllingPlayer > 0 && !Player.AreSameTeam(linkedPlanet.ControllingPlayer, PlayerToCheckFriendlinessFor)) || linkedPlanet.DistanceFromOtherPlanet >= 0)
					{
						continue;
					}
					// A linked planet is given a distance only while it is still -1, so the first
					// round that reaches it fixes its distance.
					linkedPlanet.DistanceFromOtherPlanet = hops;
					linkedPlanet.HasFriendlyPathToOtherPlanet = true;
					reachedThisRound++;
				}
			}
		}
		// The second pass spreads without the friendliness rule, so planets the first pass missed
		// get a distance but no friendly-path flag. It runs at least 3 rounds past where the first
		// pass stopped. Example: if the first pass ended with hops = 5, this one keeps going until
		// hops reaches 8, even when a round reaches nothing new.
		int stopAtHops = hops + 3;
		hops = 0;
		reachedThisRound = 1;
		while (reachedThisRound > 0 || hops < stopAtHops)
		{
			hops++;
			reachedThisRound = 0;
			foreach (Planet planet in list)
			{
				if (planet.IsObstacle || planet.IsOffroad || (RequireVisibility && !planet.KnownToHumans()) || planet.DistanceFromOtherPlanet != hops - 1)
				{
					continue;
				}
				foreach (Planet linkedPlanet2 in planet.LinkedPlanets)
				{
					if ((!RequireVisibility || linkedPlanet2.KnownToHumans()) && linkedPlanet2.DistanceFromOtherPlanet < 0)
					{
						linkedPlanet2.DistanceFromOtherPlanet = hops;
						reachedThisRound++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends the pause report at most once per focus loss, because the flag blocks repeats. It also
	/// sends it no more than once per second, and only while the game is running and not already
	/// pausing.
	/// </summary>
	public void PeriodicallyPauseIfNotPausedAlready()
	{
		if (Instance.RunStatus != RunStatus.Running || HasIssuedPauseCommandSinceFocusWasLost || IsPausing || !((DateTime.Now - lastPauseAttempted).TotalSeconds >= 1.0))
		{
			return;
		}
		lastPauseAttempted = DateTime.Now;
		HasIssuedPauseCommandSinceFocusWasLost = true;
		NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
	}

	/// <summary>
	/// Counts planets that are not obstacles and were originally home planets, then subtracts 2 and
	/// clamps the result at zero; for example, 5 gives 3 and 1 gives 0.
	/// </summary>
	public int GetOriginalNumberOfHumanHomeworlds()
	{
		int homeworldCount = 0;
		for (int i = 0; i < planets.Count; i++)
		{
			Planet planet = planets[i];
			if (!planet.IsObstacle && planet.WasOriginallyHomePlanet)
			{
				homeworldCount++;
			}
		}
		homeworldCount -= 2;
		if (homeworldCount < 0)
		{
			homeworldCount = 0;
		}
		return homeworldCount;
	}

	public void CheckInput()
	{
		// While the overlay or the loading window is showing, all input state is cleared and key
		// checking is skipped for this frame.
		if (SteamworksController.IsOverlayActive || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
		{
			ClearAllInputDueToHavingRecentlyRegainedFocus();
			return;
		}
		if (Instance.GameSettings != null && Instance.GameSettings.Bindings != null)
		{
			// The 14 contexts are rebuilt from scratch each call. Context 0 is always on, and the
			// rest are on only when RunStatus is not its default value.
			for (int i = 0; i < 14; i++)
			{
				InputBindings.ActiveInputContexts[i] = false;
			}
			InputBindings.ActiveInputContexts[0] = true;
			if (Instance.RunStatus != default(RunStatus))
			{
				InputBindings.ActiveInputContexts[1] = true;
				InputBindings.ActiveInputContexts[2] = ShowGalaxyView;
				InputBindings.ActiveInputContexts[3] = !ShowGalaxyView && LocalCurrentPlanetNonSim != null;
				InputBindings.ActiveInputContexts[4] = !ShowGalaxyView && selectedObjs.Count > 0;
				// Context 5 depends on context 4, so it is on only when something is selected
				// outside galaxy view and the selection is a single champion type.
				InputBindings.ActiveInputContexts[5] = InputBindings.ActiveInputContexts[4] && GetTypeOfChampionSelectedIfThatIsOnlyUnitSelected() != null;
				if (ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame && ContextMenuWindow.Instance.Menu != null)
				{
					// An open context menu also switches on its own input context.
					InputBindings.ActiveInputContexts[(int)ContextMenuWindow.Instance.Menu.InputContext] = true;
				}
			}
			Instance.GameSettings.Bindings.CheckKeys();
		}
		// These display toggles are read even when there are no bindings, and then they keep the
		// key-bind values from earlier frames.
		ShowAllSelectionCircles = ActiveKeyBinds[(int)KeyBind.ShowAllSelectionCircles];
		ShowEnergyDisplay = ActiveKeyBinds[(int)KeyBind.ShowEnergyDisplay];
		ShowShipTargetingInfoDisplay = ActiveKeyBinds[(int)KeyBind.ShowShipTargetingInfoDisplay];
	}

	/// <summary>
	/// Returns the first selected unit's data when that unit is a hero ship and every other
	/// selected unit is either the same type or a ship module. For example, a hero plus two modules
	/// returns the hero's data, while two different hero types return null.
	/// </summary>
	private ForegroundUnitType GetTypeOfChampionSelectedIfThatIsOnlyUnitSelected()
	{
		if (selectedObjs.Count <= 0)
		{
			return null;
		}
		ForegroundUnitType unitData = selectedObjs[0].UnitData;
		if (!unitData.Immutable.IsHeroShip)
		{
			return null;
		}
		for (int i = 1; i < selectedObjs.Count; i++)
		{
			if (selectedObjs[i].UnitData.Immutable.Type != unitData.Immutable.Type && selectedObjs[i].UnitData.Immutable.ShipType != ShipType.ShipModule)
			{
				return null;
			}
		}
		return unitData;
	}

	/// <summary>
	/// Resets every piece of input state: contexts, key binds, GUI-alias key binds, Unity's input
	/// axes and raw key codes.
	/// </summary>
	public void ClearAllInputDueToHavingRecentlyRegainedFocus()
	{
		for (int i = 0; i < 14; i++)
		{
			InputBindings.ActiveInputContexts[i] = false;
		}
		for (int j = 0; j < ActiveKeyBinds.Length; j++)
		{
			ActiveKeyBinds[j] = false;
		}
		KeyBindsActivatedByGUIAliasLastFrame.Clear();
		UnityEngine.Input.ResetInputAxes();
		for (int k = 0; k < ActiveKeyboardKeyCodes.Length; k++)
		{
			ActiveKeyboardKeyCodes[k] = false;
		}
	}

	public void CheckMouseInputFromGUI()
	{
		int x = Mathf.RoundToInt(Event.current.mousePosition.x);
		int y = Mathf.RoundToInt(Event.current.mousePosition.y);
		// The mouse tracker and MouseMove are updated on every GUI event, including events that
		// are not mouse events.
		ZenmevelMouseInput.NonGUIInstance.Update(x, y);
		MouseMove();
		if (Event.current.type == EventType.ScrollWheel)
		{
			// The wheel delta is negated, so scrolling up gives a positive value. A delta of zero
			// is ignored.
			float wheelDelta = 0f - Event.current.delta.y;
			if (wheelDelta != 0f)
			{
				Instance.MouseWheel(wheelDelta);
			}
		}
		if (!Event.current.isMouse)
		{
			return;
		}
		// A press counts only when the pointer is outside any GUI window now and also on the
		// previous update. This keeps clicks on windows from reaching the game.
		if (Event.current.type == EventType.MouseDown && !ZenmevelMouseInput.NonGUIInstance.InsideGUIWindow && !ZenmevelMouseInput.NonGUIInstance.PreviousUpdateWasInsideGUIWindow && ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() != ClickType.Unrecognized)
		{
			switch (ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType())
			{
			case ClickType.Left:
				ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown = true;
				break;
			case ClickType.Right:
				ZenmevelMouseInput.NonGUIInstance.RightBeingHeldDown = true;
				break;
			case ClickType.Middle:
				ZenmevelMouseInput.NonGUIInstance.MiddleBeingHeldDown = true;
				break;
			}
			MouseDown(ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType(), Event.current.clickCount > 1);
		}
		if (Event.current.type == EventType.MouseUp && ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() != ClickType.Unrecognized)
		{
			// Releasing the button outside an expanded dropdown closes the dropdown and ends
			// handling, so MouseUp is not called and the held-button flag is left unchanged.
			if (ZenmevelGUIManager.Instance.ExpandedDropdown != null && !ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.ToVector2()))
			{
				ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
				return;
			}
			switch (ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType())
			{
			case ClickType.Left:
				ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown = false;
				break;
			case ClickType.Right:
				ZenmevelMouseInput.NonGUIInstance.RightBeingHeldDown = false;
				break;
			case ClickType.Middle:
				ZenmevelMouseInput.NonGUIInstance.MiddleBeingHeldDown = false;
				break;
			}
			// The last argument tells MouseUp whether the pointer was in a GUI window now or on
			// the previous update.
			MouseUp(ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType(), Event.current.clickCount > 1, ZenmevelMouseInput.NonGUIInstance.InsideGUIWindow || ZenmevelMouseInput.NonGUIInstance.PreviousUpdateWasInsideGUIWindow);
		}
	}

	/// <summary>
	/// Clears only the key-bind and key-code arrays. The input contexts, the GUI-alias set and
	/// Unity's input axes are left as they are.
	/// </summary>
	public void ClearKeyDowns()
	{
		for (int i = 0; i < ActiveKeyBinds.Length; i++)
		{
			ActiveKeyBinds[i] = false;
		}
		for (int j = 0; j < ActiveKeyboardKeyCodes.Length; j++)
		{
			ActiveKeyboardKeyCodes[j] = false;
		}
	}

	public void OnAnyKeyDown()
	{
	}
}
