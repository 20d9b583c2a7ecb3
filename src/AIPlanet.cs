/*
 * Mirrors one planet for the AI and derives strength and distance figures from it. SendStateToAI
 * packs a game Planet into an AIPlanetData and queues it as an AI command. ReadStateAtAI copies
 * that data onto an AIPlanet, but keeps linked planets only as ids in WorkingLinkedPlanetIds.
 * AddLinkedPlanet builds the object links that every graph walk here follows. Strength fields are
 * summed by the getter methods and pushed to neighbors by ConsiderForNearbyStrengthPropogation.
 * Two walks share static scratch lists, which they clear at start and end, so one call must finish
 * before another starts on the same list.
 */
using System.Collections.Generic;

public class AIPlanet
{
	/// <summary>
	/// Wormhole entry as sent to the AI. SendStateToAI sets LinkedPlanetID to -1 when the endpoint
	/// is null and for every AI wormhole, and this class never sets LinkedPlanet.
	/// </summary>
	public class AIPlanetWormhole
	{
		public ZenmevelPoint LocationCenter;

		public int LinkedPlanetID;

		public AIPlanet LinkedPlanet;
	}

	/// <summary>
	/// Snapshot carried from SendStateToAI to ReadStateAtAI inside a queued AI command.
	/// LinkedPlanets holds planet numbers rather than objects.
	/// </summary>
	public struct AIPlanetData
	{
		public ZenmevelPoint GalaxyLocationOriginalCenter;

		public string Name;

		public int ControllingPlayer;

		public bool IsObstacle;

		public bool IsOffroad;

		public int[] LinkedPlanets;

		public bool IsCoreAIPlanet;

		public bool IsHomePlanet;

		public bool WasOriginallyHomePlanet;

		public AIPlanetWormhole[] Wormholes;
	}

	/// <summary>
	/// Scratch list used as the breadth-first queue and visited set in
	/// ConsiderForNearbyStrengthPropogation.
	/// </summary>
	private static readonly List<AIPlanet> tempStatic_ComputeNearbyStrength = new List<AIPlanet>();

	public int PlanetNumber;

	public string Name;

	public bool IsCoreAIPlanet;

	public bool IsObstacle;

	public bool IsOffroad;

	public int ControllingPlayer;

	public AIPlanetWormhole[] Wormholes;

	public int GameSecondOfLastCheckForDogpilingIrreplaceables;

	/// <summary>
	/// Hop count written by the AIRouting distance fills, with -1 meaning not reached. Each new
	/// fill overwrites it.
	/// </summary>
	public int WorkingDistanceFromTargetPlanet;

	public int WorkingDifficultyOfAttackingThisPlanet;

	public int WorkingBalanceOfPowerOnThisPlanet;

	public FInt AIMobileStrength;

	public FInt AIStaticStrength;

	public FInt AIThreatStrengthWaitingAgainstThis;

	public FInt AIGalaxyWideChaseStrengthHeadingHere;

	public FInt AINormalThreatWithoutWormholePathStrength;

	public FInt HumanMobileStrength;

	public FInt HumanStaticStrength;

	public FInt HumanNearbyMobileStrength;

	public List<AIPlanet> LinkedPlanets = new List<AIPlanet>();

	public List<int> WorkingLinkedPlanetIds = new List<int>();

	public int DesirabilityOfAttackingThisPlanet;

	public bool IsHomePlanet = false;

	public bool WasOriginallyHomePlanet = false;

	/// <summary>
	/// Filled by the constructor. Index 1 is read everywhere as the AI side, the same value
	/// PlayerToTeam returns for player numbers 8 and up.
	/// </summary>
	public AIUnitRollup[] TeamUnits = new AIUnitRollup[2];

	public bool IsLikelyToReinforce
	{
		get
		{
			// Without an allied AI warp gate that reinforces here, the answer is false no matter
			// what else is present.
			AIUnitRollup rollup = TeamUnits[1];
			if (!(rollup.AlliedAIWarpGatesReinforce.Count > 0))
			{
				return false;
			}
			if (rollup.EnemyToAIMajorWeapons.Count > 0)
			{
				return true;
			}
			// Weighted enemy count: each starship counts 25 and each other enemy unit counts 1.
			// Two starships alone, or one starship and 25 units, reach 50.
			if (rollup.EnemyToAIStarships.Count * 25 + rollup.EnemyUnits.Count < 50)
			{
				for (int i = 0; i < LinkedPlanets.Count; i++)
				{
					AIPlanet linkedPlanet = LinkedPlanets[i];
					// Reuses rollup for the neighbor's AI-side view. Neighbors that are jammed or
					// offroad are skipped.
					rollup = linkedPlanet.TeamUnits[1];
					if (rollup.EnemyToAIWarpJammers.Count > 0 || linkedPlanet.IsOffroad)
					{
						continue;
					}
					// Player 8 is on the AI side, so this is true for neighbors held by players
					// below 8 or by a negative owner.
					if (!AIPlayer.AreSameTeam(linkedPlanet.ControllingPlayer, 8))
					{
						return true;
					}
					if (rollup.EnemyToAIMajorWeapons.Count > 0)
					{
						return true;
					}
					if (rollup.EnemyToAIStarships.Count * 25 + rollup.EnemyUnits.Count >= 50)
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
	}

	public AIPlanet(int PlanetNumber)
	{
		this.PlanetNumber = PlanetNumber;
		for (int i = 0; i < TeamUnits.Length; i++)
		{
			TeamUnits[i] = new AIUnitRollup(i, this);
		}
	}

	public static void SendStateToAI(Planet p)
	{
		// Obstacle planets are never queued, so the AI side keeps whatever state it already had
		// for them.
		if (!p.IsObstacle)
		{
			int[] linkedPlanetNumbers = new int[p.LinkedPlanets.Count];
			for (int i = 0; i < linkedPlanetNumbers.Length; i++)
			{
				linkedPlanetNumbers[i] = p.LinkedPlanets[i].PlanetNumber;
			}
			// Regular wormholes fill the first slots and AI wormholes follow from index
			// FgWormholes.Count.
			AIPlanetWormhole[] wormholes = new AIPlanetWormhole[p.FgWormholes.Count + p.FgAIWormholes.Count];
			for (int j = 0; j < p.FgWormholes.Count; j++)
			{
				OtherObject wormholeObject = p.FgWormholes[j];
				AIPlanetWormhole wormhole = new AIPlanetWormhole();
				wormhole.LocationCenter = wormholeObject.LocationCenter;
				wormhole.LinkedPlanetID = ((wormholeObject.MobileData.WormholeData.WormholeEndpoint == null) ? (-1) : wormholeObject.MobileData.WormholeData.WormholeEndpoint.PlanetNumber);
				wormholes[j] = wormhole;
			}
			for (int k = 0; k < p.FgAIWormholes.Count; k++)
			{
				ForegroundObject aiWormholeObject = p.FgAIWormholes[k];
				AIPlanetWormhole aiWormhole = new AIPlanetWormhole();
				aiWormhole.LocationCenter = aiWormholeObject.LocationCenter;
				aiWormhole.LinkedPlanetID = -1;
				wormholes[p.FgWormholes.Count + k] = aiWormhole;
			}
			AIPlanetData planetData = default(AIPlanetData);
			planetData.GalaxyLocationOriginalCenter = p.GalaxyLocationOriginalCenter;
			planetData.Name = p.Name;
			planetData.ControllingPlayer = p.ControllingPlayer;
			planetData.IsObstacle = p.IsObstacle;
			planetData.IsOffroad = p.IsOffroad;
			planetData.LinkedPlanets = linkedPlanetNumbers;
			planetData.IsCoreAIPlanet = p.IsCoreAIPlanet;
			// A planet counts as a home planet when PlayerHomePlanet is 0 or more.
			planetData.IsHomePlanet = (p.PlayerHomePlanet >= 0);
			planetData.WasOriginallyHomePlanet = p.WasOriginallyHomePlanet;
			planetData.Wormholes = wormholes;
			AILoop.Instance.QueueAICommand(AICommand.Create(AICommandType.Planet, p.PlanetNumber, planetData));
		}
	}

	public void ReadStateAtAI(AIPlanetData planetData)
	{
		Name = planetData.Name;
		ControllingPlayer = planetData.ControllingPlayer;
		IsObstacle = planetData.IsObstacle;
		IsOffroad = planetData.IsOffroad;
		// Ids are appended without clearing the list, so reading the same planet twice lists its
		// links twice.
		if (planetData.LinkedPlanets != null)
		{
			for (int i = 0; i < planetData.LinkedPlanets.Length; i++)
			{
				WorkingLinkedPlanetIds.Add(planetData.LinkedPlanets[i]);
			}
		}
		IsCoreAIPlanet = planetData.IsCoreAIPlanet;
		IsHomePlanet = planetData.IsHomePlanet;
		WasOriginallyHomePlanet = planetData.WasOriginallyHomePlanet;
		Wormholes = planetData.Wormholes;
	}

	public void ConsiderForNearbyStrengthPropogation()
	{
		tempStatic_ComputeNearbyStrength.Clear();
		// Excess is human mobile strength minus double the AI local strength and minus both
		// incoming AI forces. For example, 100 human against 30 AI and nothing incoming gives 100
		// - 60 = 40.
		FInt excessStrength = HumanMobileStrength;
		excessStrength -= GetAILocalStrength() * 2;
		excessStrength -= AIThreatStrengthWaitingAgainstThis;
		excessStrength -= AIGalaxyWideChaseStrengthHeadingHere;
		if (!(excessStrength <= Mat.Zero))
		{
			tempStatic_ComputeNearbyStrength.Add(this);
			int i = 0;
			// Three rounds of a layered breadth-first walk, so planets up to three hops away each
			// gain the excess once. The origin itself gains nothing because it is already in the
			// list.
			for (int j = 0; j < 3; j++)
			{
				int count;
				for (count = tempStatic_ComputeNearbyStrength.Count; i < count; i++)
				{
					AIPlanet planet = tempStatic_ComputeNearbyStrength[i];
					for (int k = 0; k < planet.LinkedPlanets.Count; k++)
					{
						AIPlanet neighbor = planet.LinkedPlanets[k];
						if (!tempStatic_ComputeNearbyStrength.Contains(neighbor))
						{
							neighbor.HumanNearbyMobileStrength += excessStrength;
							tempStatic_ComputeNearbyStrength.Add(neighbor);
						}
					}
				}
			}
			tempStatic_ComputeNearbyStrength.Clear();
		}
	}

	public void AddLinkedPlanet(AIPlanet p)
	{
		// Links both planets in one call. The duplicate test checks only p's list, so links must
		// always be made through this method to stay symmetric.
		if (!p.LinkedPlanets.Contains(this))
		{
			p.LinkedPlanets.Add(this);
			LinkedPlanets.Add(p);
		}
	}

	private static readonly List<AIPlanet> tempPlanetList_GetDistanceToBorderOfFriendlyTerritory = new List<AIPlanet>();

	/// <summary>
	/// Breadth-first search for the hop count to the nearest planet on a different team from this
	/// planet's owner. Offroad planets are counted as visited but are neither tested nor expanded.
	/// A limit of 0 or less becomes 999. If no border is found, distance keeps rising through empty
	/// layers and the limit itself is returned.
	/// </summary>
	public int GetDistanceToBorderOfFriendlyTerritory(int EarlyOutIfDistanceEqualToOrGreaterThanThis)
	{
		tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Clear();
		try
		{
			tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Add(this);
			int limit = EarlyOutIfDistanceEqualToOrGreaterThanThis;
			if (limit <= 0)
			{
				limit = 999;
			}
			int distance = 0;
			int index = 0;
			while (distance < limit)
			{
				int count = tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Count;
				while (index < count)
				{
					// Planets from index up to count form the current layer. Planets added while
					// it runs form the next one.
					AIPlanet planet = tempPlanetList_GetDistanceToBorderOfFriendlyTerritory[index];
					if (!planet.IsOffroad)
					{
						if (!AIPlayer.AreSameTeam(ControllingPlayer, planet.ControllingPlayer))
						{
							return distance;
						}
						for (int i = 0; i < planet.LinkedPlanets.Count; i++)
						{
							AIPlanet item = planet.LinkedPlanets[i];
							if (!tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Contains(item))
							{
								tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Add(item);
							}
						}
					}
					index++;
				}
				distance++;
			}
			tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Clear();
			return distance;
		}
		finally
		{
			tempPlanetList_GetDistanceToBorderOfFriendlyTerritory.Clear();
		}
	}

	public FInt GetHumanLocalStrength()
	{
		return HumanStaticStrength + HumanMobileStrength;
	}

	public FInt GetHumanLocalAndNearbyMobileStrength()
	{
		FInt strength = HumanStaticStrength + HumanMobileStrength;
		// Nearby strength is capped at 100 times the local total. With local strength 5 and nearby
		// 1000, the result is 500; with local strength 0, the nearby strength is ignored entirely.
		FInt maximum = strength * 100;
		strength += HumanNearbyMobileStrength;
		if (strength > maximum)
		{
			strength = maximum;
		}
		return strength;
	}

	public FInt GetAILocalStrength()
	{
		return AIStaticStrength + AIMobileStrength;
	}

	public void TrimHeapUsageDuringPlay(bool TrimAggressively)
	{
		// When the game settings suppress midgame trimming, the per-team rollups are left
		// untouched.
		if (Game.Instance.GameSettings.SuppressMidgameMemoryTrimming)
		{
			return;
		}
		if (TeamUnits != null)
		{
			for (int i = 0; i < TeamUnits.Length; i++)
			{
				if (TeamUnits[i] != null)
				{
					TeamUnits[i].TrimHeapUsageDuringPlay(TrimAggressively);
				}
			}
		}
	}
}
