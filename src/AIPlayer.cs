/*
 * Holds the AI-side copy of one player: settings taken from a game Player, a per-player table of
 * unit types, and the special forces rally posts it shares with allies. PlayerToTeam and
 * AreSameTeam split player numbers into below 8 and 8 or above, and the other AI classes rely on
 * the same split. AddUnit and RemoveUnit keep each rally post listed both for its owner and for
 * every ally. AddUnit builds the Allies list on its first call, and RemoveUnit reads that list
 * without building it, so AddUnit must run first.
 */
using System;
using System.Collections.Generic;

public class AIPlayer
{
	public int PlayerNumber;

	public string Name;

	public int Number;

	public PlayerType Type = PlayerType.Closed;

	public AITypeData AITypeData = null;

	public FInt AIDifficulty = Mat.One;

	public int HandicapInteger;

	public int ResourceSkipCount = 0;

	public int Team = 1;

	/// <summary>
	/// Indexed by ForegroundObjectType. Slots without immutable database data stay null.
	/// </summary>
	public ForegroundUnitType[] UnitTypes = new ForegroundUnitType[(int)ForegroundObjectType.Length];

	public List<Pair<AIPlot, int>> EnabledPlots = new List<Pair<AIPlot, int>>();

	public int LastNumberOfReinforcements = 2;

	public int LastWaveTechLevel = 1;

	public readonly List<AIUnit> SpecialForcesRallyPosts = new List<AIUnit>();

	public List<AIPlayer> Allies = null;

	public AIPlayer(Player p)
	{
		PlayerNumber = p.Number;
		Name = p.Name;
		Number = p.Number;
		Type = p.Type;
		AITypeData = p.AITypeData;
		AIDifficulty = p.AIDifficulty;
		HandicapInteger = p.HandicapInteger;
		Team = p.Team;
		for (int i = 0; i < (int)ForegroundObjectType.Length; i++)
		{
			ForegroundUnitTypeImmutable foregroundUnitTypeImmutable = DatabaseContent.ImmutableUnitTypes[i];
			if (foregroundUnitTypeImmutable != null)
			{
				ForegroundUnitType foregroundUnitType = new ForegroundUnitType(foregroundUnitTypeImmutable, Number, false);
				// Each type is stored at the index of its own immutable Type, which UpgradeType
				// relies on when it scans by index.
				UnitTypes[(int)foregroundUnitType.Immutable.Type] = foregroundUnitType;
			}
		}
	}

	/// <summary>
	/// Positive handicaps add one percent each: 50 gives 1.5. Defender campaigns add 200 first when
	/// allowed, so 0 becomes 3.0. Negative handicaps scale by 1/325: -100 gives about 0.69. Any
	/// result whose raw value is below 4096, such as the 0 from -325, is replaced by
	/// FInt.FromParts(0, 1).
	/// </summary>
	public FInt GetHandicapMultiplier(bool AllowForDefenderModeInflation)
	{
		int handicap = HandicapInteger;
		if (AllowForDefenderModeInflation && Game.Instance.Options.Campaign.IsDefender)
		{
			handicap += 200;
		}
		FInt result;
		if (handicap == 0)
		{
			result = Mat.One;
			return result;
		}
		if (handicap > 0)
		{
			result = Mat.One + (FInt)handicap / 100;
			return result;
		}
		FInt multiplier = Mat.One + (FInt)handicap / 325;
		result = ((multiplier.RawValue >= 4096) ? multiplier : FInt.FromParts(0, 1));
		return result;
	}

	public static void ResetBuyCategories()
	{
	}

	/// <summary>
	/// Negative numbers map to team 0 as well.
	/// </summary>
	public static int PlayerToTeam(int PlayerNumber)
	{
		if (PlayerNumber >= 8)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// A negative number is never on anyone's team, not even its own. Otherwise two numbers match
	/// when both are below 8 or both are 8 or above.
	/// </summary>
	public static bool AreSameTeam(int PlayerNumber1, int PlayerNumber2)
	{
		if (PlayerNumber1 < 0 || PlayerNumber2 < 0)
		{
			return false;
		}
		if (PlayerNumber1 == PlayerNumber2)
		{
			return true;
		}
		bool firstIsHuman = PlayerNumber1 < 8;
		bool secondIsHuman = PlayerNumber2 < 8;
		if (firstIsHuman == secondIsHuman)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the type with the same ShipType and a ShipLevel one higher. It returns None when no
	/// such type exists, and OldType when this player has no entry for it.
	/// </summary>
	public ForegroundObjectType UpgradeType(ForegroundObjectType OldType)
	{
		ForegroundUnitType foregroundUnitType = UnitTypes[(int)OldType];
		if (foregroundUnitType == null)
		{
			return OldType;
		}
		int nextLevel = foregroundUnitType.Immutable.ShipLevel + 1;
		for (int i = 0; i < UnitTypes.Length; i++)
		{
			ForegroundUnitType candidate = UnitTypes[i];
			if (candidate != null && candidate.Immutable.ShipType == foregroundUnitType.Immutable.ShipType && candidate.Immutable.ShipLevel == nextLevel)
			{
				return candidate.Immutable.Type;
			}
		}
		return ForegroundObjectType.None;
	}

	/// <summary>
	/// The base falls by 10 per difficulty point. Above difficulty 9 it falls a further 200 per
	/// point and is floored at 0. At difficulty 7, tech 3 gives 800 - 70 = 730. At difficulty 10,
	/// tech 4 gives 1200 - 100 - 200 = 900. Other tech levels give 0.
	/// </summary>
	public int GetAIPThresholdForTechLevel(int TechLevel)
	{
		int threshold;
		switch (TechLevel)
		{
		case 2:
			threshold = (300 - AIDifficulty * 10).IntValue;
			break;
		case 3:
			threshold = (800 - AIDifficulty * 10).IntValue;
			break;
		case 4:
			threshold = (1200 - AIDifficulty * 10).IntValue;
			break;
		default:
			threshold = 0;
			break;
		}
		int reduction = 0;
		if (AIDifficulty > 9)
		{
			reduction = ((AIDifficulty - 9) * 200).IntValue;
			threshold -= reduction;
			if (threshold < 0)
			{
				threshold = 0;
			}
		}
		return threshold;
	}

	public void AddUnit(AIUnit unit)
	{
		// On first use, Allies collects every other non-null AI player on the same team.
		if (Allies == null)
		{
			Allies = new List<AIPlayer>();
			for (int i = 0; i < AILoop.Instance.players.Length; i++)
			{
				AIPlayer player = AILoop.Instance.players[i];
				if (player != null && player != this && AreSameTeam(PlayerNumber, player.PlayerNumber))
				{
					Allies.Add(player);
				}
			}
		}
		switch (unit.Type)
		{
		case ForegroundObjectType.SpecialForcesCommandPost:
		case ForegroundObjectType.AIGuardianSpecialForcesRally:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyII:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyIII:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyIV:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyV:
		case ForegroundObjectType.SpecialForcesCommandPostNoAIP:
			// Contains checks keep each post listed once per player, even when AddUnit is called
			// again for the same unit.
			if (!SpecialForcesRallyPosts.Contains(unit))
			{
				SpecialForcesRallyPosts.Add(unit);
			}
			break;
		}
		for (int j = 0; j < Allies.Count; j++)
		{
			AIPlayer ally = Allies[j];
			switch (unit.Type)
			{
			case ForegroundObjectType.SpecialForcesCommandPost:
			case ForegroundObjectType.AIGuardianSpecialForcesRally:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyII:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyIII:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyIV:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyV:
			case ForegroundObjectType.SpecialForcesCommandPostNoAIP:
				if (!ally.SpecialForcesRallyPosts.Contains(unit))
				{
					ally.SpecialForcesRallyPosts.Add(unit);
				}
				break;
			}
		}
	}

	public void RemoveUnit(AIUnit unit)
	{
		switch (unit.Type)
		{
		case ForegroundObjectType.SpecialForcesCommandPost:
		case ForegroundObjectType.AIGuardianSpecialForcesRally:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyII:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyIII:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyIV:
		case ForegroundObjectType.AIGuardianSpecialForcesRallyV:
		case ForegroundObjectType.SpecialForcesCommandPostNoAIP:
			if (SpecialForcesRallyPosts.Contains(unit))
			{
				SpecialForcesRallyPosts.Remove(unit);
			}
			break;
		}
		// Removing from allies' lists too undoes the sharing done in AddUnit.
		for (int i = 0; i < Allies.Count; i++)
		{
			AIPlayer ally = Allies[i];
			switch (unit.Type)
			{
			case ForegroundObjectType.SpecialForcesCommandPost:
			case ForegroundObjectType.AIGuardianSpecialForcesRally:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyII:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyIII:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyIV:
			case ForegroundObjectType.AIGuardianSpecialForcesRallyV:
			case ForegroundObjectType.SpecialForcesCommandPostNoAIP:
				if (ally.SpecialForcesRallyPosts.Contains(unit))
				{
					ally.SpecialForcesRallyPosts.Remove(unit);
				}
				break;
			}
		}
	}
}
