/*
 * Answers route questions over the AI planet graph using breadth-first searches. The FindDistances
 * methods write every planet's WorkingDistanceFromTargetPlanet as its hop count from a set of
 * start planets. Path finding runs such a fill outward from the destination, then walks downhill
 * from the start, so each call overwrites those shared per-planet fields. Other helpers pick the
 * nearest planet holding a unit type, turn a path into text, queue a scrap command, and spread
 * attack difficulty outward from a source planet.
 */
using System;
using System.Collections.Generic;

public static class AIRouting
{
	public static bool LOG_ROUTING = false;

	public static List<AIPlanet> FindShortestPathBetweenPlanets(AIPlanet StartPlanet, AIPlanet DestPlanet, bool AllowPlayerPlanets)
	{
		return FindShortestPathBetweenPlanets(StartPlanet, DestPlanet, AllowPlayerPlanets, false, false);
	}

	public static List<AIPlanet> FindShortestPathBetweenPlanets(AIPlanet StartPlanet, AIPlanet DestPlanet, bool AllowPlayerPlanets, bool IgnoreHostilityOfStartPlanet, bool IgnoreHostilityOfDestPlanet)
	{
		List<AIPlanet> list = new List<AIPlanet>();
		FillListWithShortestPathBetweenPlanets(StartPlanet, DestPlanet, AllowPlayerPlanets, Mat.Zero, IgnoreHostilityOfStartPlanet, IgnoreHostilityOfDestPlanet, list);
		return list;
	}

	public static void FillListWithShortestPathBetweenPlanets(AIPlanet StartPlanet, AIPlanet DestPlanet, bool AllowPlayerPlanets, List<AIPlanet> ListToFill)
	{
		FillListWithShortestPathBetweenPlanets(StartPlanet, DestPlanet, AllowPlayerPlanets, Mat.Zero, false, false, ListToFill);
	}

	/// <summary>
	/// The result excludes StartPlanet and ends at DestPlanet. A direct neighbor is returned at
	/// once, with no hostility check. Otherwise distances are filled from DestPlanet and the walk
	/// repeatedly moves to the first neighbor that is one step closer. An empty list means no route
	/// exists; it is also returned when Start equals Dest. The start planet needs a distance of its
	/// own: if it stayed at -1, no neighbor could be closer.
	/// </summary>
	public static List<AIPlanet> FillListWithShortestPathBetweenPlanets(AIPlanet StartPlanet, AIPlanet DestPlanet, bool AllowPlayerPlanets, FInt IgnoreHostilityOfPlanetsWithStrengthLessThan, bool IgnoreHostilityOfStartPlanet, bool IgnoreHostilityOfDestPlanet, List<AIPlanet> ListToFill)
	{
		ListToFill.Clear();
		if (StartPlanet.LinkedPlanets.Contains(DestPlanet))
		{
			ListToFill.Add(DestPlanet);
			return ListToFill;
		}
		FindDistancesFromPlanets(AllowPlayerPlanets, IgnoreHostilityOfPlanetsWithStrengthLessThan, IgnoreHostilityOfStartPlanet ? StartPlanet : null, IgnoreHostilityOfDestPlanet, DestPlanet);
		AIPlanet current = StartPlanet;
		AIPlanet previous = current;
		while (current != DestPlanet)
		{
			for (int i = 0; i < current.LinkedPlanets.Count; i++)
			{
				AIPlanet neighbor = current.LinkedPlanets[i];
				if (neighbor.WorkingDistanceFromTargetPlanet != -1 && neighbor.WorkingDistanceFromTargetPlanet < current.WorkingDistanceFromTargetPlanet)
				{
					current = neighbor;
					ListToFill.Add(current);
					break;
				}
			}
			// No closer neighbor was found, so the walk cannot continue. An empty list marks the
			// route as unreachable.
			if (current == previous)
			{
				ListToFill.Clear();
				return ListToFill;
			}
			previous = current;
		}
		return ListToFill;
	}

	/// <summary>
	/// Shared scratch copy of the global planet list. It can hold at most 500 planets.
	/// </summary>
	private static readonly AIPlanet[] workingPlanetArray_FindDistancesFromPlanets = new AIPlanet[500];

	/// <summary>
	/// Same fill as FindDistancesFromPlanets, but no planet is blocked for its owner.
	/// </summary>
	public static void FindDistancesFromPlanets_IgnoringOwnershipAndHostility(params AIPlanet[] StartingPlanets)
	{
		int planetCount = 0;
		for (int i = 0; i < AILoop.Instance.globalPlanetsList.Count; i++)
		{
			AIPlanet planet = AILoop.Instance.globalPlanetsList[i];
			if (planet == null)
			{
				// A null entry stops the fill with distances only partly reset to -1.
				AILoop.AIThreadOnly_DebugLogParanoiaAssertFailed("AIRouting.SendReinforcements:ParanoiaAssert21");
				return;
			}
			workingPlanetArray_FindDistancesFromPlanets[planetCount++] = planet;
			planet.WorkingDistanceFromTargetPlanet = -1;
		}
		if (StartingPlanets == null || StartingPlanets.Length == 0)
		{
			return;
		}
		bool anyStartingPlanet = false;
		for (int j = 0; j < StartingPlanets.Length; j++)
		{
			if (StartingPlanets[j] != null)
			{
				StartingPlanets[j].WorkingDistanceFromTargetPlanet = 0;
				anyStartingPlanet = true;
			}
		}
		if (!anyStartingPlanet)
		{
			return;
		}
		int distance = 0;
		int changedCount = 1;
		while (changedCount > 0)
		{
			distance++;
			int previousDistance = distance - 1;
			changedCount = 0;
			for (int k = 0; k < planetCount; k++)
			{
				AIPlanet frontierPlanet = workingPlanetArray_FindDistancesFromPlanets[k];
				// Obstacles receive a distance but never expand, so routes can end at them but not
				// pass through them.
				if (!frontierPlanet.IsObstacle && frontierPlanet.WorkingDistanceFromTargetPlanet == previousDistance)
				{
					for (int l = 0; l < frontierPlanet.LinkedPlanets.Count; l++)
					{
						AIPlanet neighbor = frontierPlanet.LinkedPlanets[l];
						if (neighbor.WorkingDistanceFromTargetPlanet < 0)
						{
							neighbor.WorkingDistanceFromTargetPlanet = distance;
							changedCount++;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Layered fill: each round scans every planet for those at the previous distance and gives
	/// their unreached neighbors the next one. It stops when a round changes nothing. Planets owned
	/// by players 0 to 7 stay at -1 unless AllowPlayerPlanets is set or an exemption applies.
	/// Exemptions cover a start planet when IgnoreHostilityOfStartingPlanets is set,
	/// IgnoreHostilityOfThisPlanet, and planets whose human strength is under a positive threshold.
	/// </summary>
	public static void FindDistancesFromPlanets(bool AllowPlayerPlanets, FInt IgnoreHostilityOfPlanetsWithStrengthLessThan, AIPlanet IgnoreHostilityOfThisPlanet, bool IgnoreHostilityOfStartingPlanets, params AIPlanet[] StartingPlanets)
	{
		int planetCount = 0;
		for (int i = 0; i < AILoop.Instance.globalPlanetsList.Count; i++)
		{
			AIPlanet planet = AILoop.Instance.globalPlanetsList[i];
			if (planet == null)
			{
				AILoop.AIThreadOnly_DebugLogParanoiaAssertFailed("AIRouting.SendReinforcements:ParanoiaAssert21");
				return;
			}
			workingPlanetArray_FindDistancesFromPlanets[planetCount++] = planet;
			planet.WorkingDistanceFromTargetPlanet = -1;
		}
		if (StartingPlanets == null || StartingPlanets.Length == 0)
		{
			return;
		}
		bool anyStartingPlanet = false;
		for (int j = 0; j < StartingPlanets.Length; j++)
		{
			if (StartingPlanets[j] != null)
			{
				StartingPlanets[j].WorkingDistanceFromTargetPlanet = 0;
				anyStartingPlanet = true;
			}
		}
		if (!anyStartingPlanet)
		{
			return;
		}
		int distance = 0;
		int changedCount = 1;
		while (changedCount > 0)
		{
			distance++;
			int previousDistance = distance - 1;
			changedCount = 0;
			for (int k = 0; k < planetCount; k++)
			{
				AIPlanet frontierPlanet = workingPlanetArray_FindDistancesFromPlanets[k];
				if (frontierPlanet.WorkingDistanceFromTargetPlanet != previousDistance || frontierPlanet.IsObstacle)
				{
					continue;
				}
				for (int l = 0; l < frontierPlanet.LinkedPlanets.Count; l++)
				{
					AIPlanet neighbor = frontierPlanet.LinkedPlanets[l];
					if (neighbor.WorkingDistanceFromTargetPlanet >= 0)
					{
						continue;
					}
					if (!AllowPlayerPlanets && neighbor.ControllingPlayer >= 0 && neighbor.ControllingPlayer < 8)
					{
						bool ignoreHostility = false;
						if (IgnoreHostilityOfStartingPlanets)
						{
							for (int m = 0; m < StartingPlanets.Length; m++)
							{
								if (StartingPlanets[m] == neighbor)
								{
									ignoreHostility = true;
									break;
								}
							}
						}
						if (!ignoreHostility && IgnoreHostilityOfThisPlanet == neighbor)
						{
							ignoreHostility = true;
						}
						if (!ignoreHostility && IgnoreHostilityOfPlanetsWithStrengthLessThan > 0 && neighbor.GetHumanLocalStrength() < IgnoreHostilityOfPlanetsWithStrengthLessThan)
						{
							ignoreHostility = true;
						}
						if (!ignoreHostility)
						{
							continue;
						}
					}
					neighbor.WorkingDistanceFromTargetPlanet = distance;
					changedCount++;
				}
			}
		}
	}

	public static void FillListOfPlanetsWithAtLeastOneOfThisObjectType(List<AIPlanet> ListToFill, ForegroundObjectType TypeToFind, int IgnorePlanetIfHasThisManyHostileShips)
	{
		for (int i = 0; i < AILoop.Instance.globalPlanetsList.Count; i++)
		{
			AIPlanet planet = AILoop.Instance.globalPlanetsList[i];
			// A positive threshold skips planets whose AI-side enemy count reaches it. Zero or
			// less disables the skip.
			if (IgnorePlanetIfHasThisManyHostileShips > 0 && planet.TeamUnits[1].EnemyUnits.Count >= IgnorePlanetIfHasThisManyHostileShips)
			{
				continue;
			}
			// Counts come from the AI-side rollup. ListToFill is appended to, not cleared.
			int[] alliedShipTypeCounts = planet.TeamUnits[1].AlliedShipTypeCounts;
			if (alliedShipTypeCounts[(int)TypeToFind] > 0)
			{
				ListToFill.Add(planet);
			}
		}
	}

	private static List<AIPlanet> FindShortestPathToPlanetWithAtLeastOneOfThisObjectType_temporaryPlanetList = new List<AIPlanet>();

	public static List<AIPlanet> FindShortestPathToPlanetWithAtLeastOneOfThisObjectType(AIPlanet StartPlanet, ForegroundObjectType TypeToFind, bool PreferFriendlyPlanets)
	{
		return FindShortestPathToPlanetWithAtLeastOneOfThisObjectType(StartPlanet, TypeToFind, PreferFriendlyPlanets, false, 0);
	}

	/// <summary>
	/// Returns null when no reachable candidate exists. The list is empty when the start planet
	/// itself qualifies. With PreferFriendlyPlanets, routes that avoid player planets are tried
	/// first. Once one is found, it replaces any open route regardless of length, and open routes
	/// are no longer tried.
	/// </summary>
	public static List<AIPlanet> FindShortestPathToPlanetWithAtLeastOneOfThisObjectType(AIPlanet StartPlanet, ForegroundObjectType TypeToFind, bool PreferFriendlyPlanets, bool IgnoreHostilityOfStartPlanet, int IgnorePlanetWithObjectIfMoreThanThisManyEnemies)
	{
		FindShortestPathToPlanetWithAtLeastOneOfThisObjectType_temporaryPlanetList.Clear();
		FillListOfPlanetsWithAtLeastOneOfThisObjectType(FindShortestPathToPlanetWithAtLeastOneOfThisObjectType_temporaryPlanetList, TypeToFind, IgnorePlanetWithObjectIfMoreThanThisManyEnemies);
		AIPlanet bestPlanet = null;
		List<AIPlanet> bestPath = null;
		bool bestIsFriendlyPath = false;
		foreach (AIPlanet current in FindShortestPathToPlanetWithAtLeastOneOfThisObjectType_temporaryPlanetList)
		{
			if (PreferFriendlyPlanets)
			{
				List<AIPlanet> path = FindShortestPathBetweenPlanets(StartPlanet, current, false, IgnoreHostilityOfStartPlanet, false);
				// A route counts when it has steps or the candidate is the start planet. Shorter
				// routes win among those of the same kind.
				if ((path.Count != 0 || StartPlanet == current) && (bestPlanet == null || bestIsFriendlyPath != true || path.Count < bestPath.Count))
				{
					bestPlanet = current;
					bestPath = path;
					bestIsFriendlyPath = true;
				}
			}
			if (!PreferFriendlyPlanets || !bestIsFriendlyPath)
			{
				List<AIPlanet> path = FindShortestPathBetweenPlanets(StartPlanet, current, true);
				if ((path.Count != 0 || StartPlanet == current) && (bestPlanet == null || path.Count < bestPath.Count))
				{
					bestPlanet = current;
					bestPath = path;
					bestIsFriendlyPath = false;
				}
			}
		}
		return bestPath;
	}

	/// <summary>
	/// Joins planet numbers with colons, for example 3:7:12. A null or empty path gives an empty
	/// string.
	/// </summary>
	public static string ConvertPathToString(List<AIPlanet> Path)
	{
		string text = "";
		if (Path != null)
		{
			foreach (AIPlanet item in Path)
			{
				if (text != "")
				{
					text += ":";
				}
				text = string.Concat(text, item.PlanetNumber);
			}
			return text;
		}
		return text;
	}

	/// <summary>
	/// Records the command number on the unit before queuing it, so the unit can be matched to that
	/// command later. The same number is returned.
	/// </summary>
	public static int AIScrapShip(AIUnit Unit)
	{
		GameCommand gameCommand = GameCommand.Create(GameCommandType.ScrapUnits, true);
		gameCommand.Fill(Unit.FGObjectNumber);
		Unit.LastAICommand = gameCommand.AICommand;
		// Extra logging happens only for the single unit selected by
		// Debug_LogAILogicConcerningUnitID.
		if (Unit.FGObjectNumber == AILoop.Debug_LogAILogicConcerningUnitID)
		{
			AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Sending Scrap Command for unit, CommandNumber=").Add(Unit.LastAICommand).Add(Environment.NewLine);
		}
		AILoop.Instance.RequestCommand(gameCommand);
		return gameCommand.AICommand;
	}

	private static readonly List<AIPlanet> temp_PlanetsList = new List<AIPlanet>();

	public static void AssignAttackDifficultyValuesToAllPlanetsFrom(AIPlanet SourcePlanet, FInt StrengthOfAvailableForces)
	{
		temp_PlanetsList.Clear();
		// Divisor is half the available strength, floored at 1. For example, strength 200 gives
		// 100.
		int divisor = (StrengthOfAvailableForces / 2).IntValue;
		if (divisor < 1)
		{
			divisor = 1;
		}
		for (int i = 0; i < AILoop.Instance.globalPlanetsList.Count; i++)
		{
			AIPlanet planet = AILoop.Instance.globalPlanetsList[i];
			if (planet == null)
			{
				// A null planet stops the pass early, leaving the remaining planets with their old
				// values.
				return;
			}
			planet.WorkingDifficultyOfAttackingThisPlanet = 0;
			FInt humanStrength = planet.GetHumanLocalAndNearbyMobileStrength();
			humanStrength /= AITactics.GetOverallAIEagernessToAttackMultiplier(null);
			// Balance is the human strength, scaled down by the attack eagerness multiplier, minus
			// the AI local strength, clamped at 0.
			planet.WorkingBalanceOfPowerOnThisPlanet = (humanStrength - planet.GetAILocalStrength()).IntValue;
			if (planet.WorkingBalanceOfPowerOnThisPlanet < 0)
			{
				planet.WorkingBalanceOfPowerOnThisPlanet = 0;
			}
		}
		List<AIPlanet> planets = temp_PlanetsList;
		planets.Add(SourcePlanet);
		int index = 0;
		while (index < planets.Count)
		{
			int count = planets.Count;
			for (; index < count; index++)
			{
				AIPlanet current = planets[index];
				// Each planet adds its own balance divided by the divisor to what it inherited.
				// With a divisor of 100, a source with balance 300 scores 3, and a neighbor with
				// balance 50 scores 3 + 2 + 0 = 5.
				current.WorkingDifficultyOfAttackingThisPlanet += current.WorkingBalanceOfPowerOnThisPlanet / divisor;
				for (int j = 0; j < current.LinkedPlanets.Count; j++)
				{
					AIPlanet neighbor = current.LinkedPlanets[j];
					if (!planets.Contains(neighbor))
					{
						planets.Add(neighbor);
						// A planet is scored only the first time it is reached. It inherits the
						// score of the planet that reached it plus 2 per hop, which is set before
						// its own balance is added.
						neighbor.WorkingDifficultyOfAttackingThisPlanet = current.WorkingDifficultyOfAttackingThisPlanet + 2;
					}
				}
			}
		}
		temp_PlanetsList.Clear();
	}
}
