/*
 * Collects one player's economy, ship and tech statistics during a game, and keeps timed snapshots
 * of that player for graphs. Log methods update per-type dictionaries and running totals as events
 * happen. CalculateMilitaryDefensiveEconomicTotals and PrepareSnapshotsForGraph derive extra
 * figures from the stored data only when they are called. GetCommaString and ReadCommaString
 * convert the stats to and from one comma-separated line whose nested lists use '@' and '^'.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

public class PlayerStats
{
	public long MetalGatheredTotal = 0L;
	/// <summary>
	/// Neither running fractional value is serialized: GetCommaString writes 0 in their slots and
	/// ReadCommaString skips those slots.
	/// </summary>
	public long MetalGatheredRunningFractionalRawValue = 0L;
	public long MetalSpentTotal = 0L;
	public long MetalSpentRunningFractionalRawValue = 0L;
	public long KnowledgeGathered = 0L;
	public long KnowledgeSpent = 0L;
	public int BestMetalRate = 0;
	public int BestKnowledgeRate = 0;
	
	public int TotalShipsBuilt = 0;
	public int TotalShipsKilled = 0;
	public int TotalShipsLost = 0;
	public int TotalShipsSold = 0;
	public int TotalShipsGiven = 0;
	public int TotalShipsReceived = 0;
	public int TotalShipsReclaimed = 0;

	public int MilitaryShipsBuilt = 0;
	public int DefensiveShipsBuilt = 0;
	public int EconomicShipsBuilt = 0;
	public int MilitaryShipsKilled = 0;
	public int DefensiveShipsKilled = 0;
	public int EconomicShipsKilled = 0;
	public int MilitaryShipsLost = 0;
	public int DefensiveShipsLost = 0;
	public int EconomicShipsLost = 0;

	/// <summary>
	/// Kills over losses, as a percentage. For example, 30 kills and 20 losses give 150. With no
	/// losses it returns 100, whatever the kill count.
	/// </summary>
	public int KillToLossRatio
	{
		get
		{
			if (TotalShipsLost == 0)
				return 100;
			return ((FInt) TotalShipsKilled / (FInt) TotalShipsLost * 100).IntValue;
		}
	}
	
	/// <summary>
	/// Share of built ships not lost. For example, 40 built and 10 lost give 75. With nothing built
	/// it returns 100.
	/// </summary>
	public int PercentSurvivingShips
	{
		get
		{
			if (TotalShipsBuilt == 0)
				return 100;
			return ((FInt) (TotalShipsBuilt-TotalShipsLost)/ (FInt) TotalShipsBuilt * 100).IntValue;
		}
	}

	/// <summary>
	/// Counts per ship type. A key is created at its first event, so types that never occurred are
	/// absent rather than zero.
	/// </summary>
	public Dictionary<ForegroundObjectType,int> ShipsBuilt = new Dictionary<ForegroundObjectType,int>();
	public Dictionary<ForegroundObjectType,int> ShipsKilled = new Dictionary<ForegroundObjectType,int>();
	public Dictionary<ForegroundObjectType,int> ShipsKilledBy = new Dictionary<ForegroundObjectType,int>();
	public Dictionary<ForegroundObjectType,int> ShipsLost = new Dictionary<ForegroundObjectType, int> ();

	public Dictionary<TechType,int> TechTimes = new Dictionary<TechType, int> ();

	/// <summary>
	/// Appended to in call order by LogPlayerSnapshot, and serialized last in GetCommaString.
	/// </summary>
	public List<PlayerSnapshot> snapShots = new List<PlayerSnapshot> ();

	public PlayerStats ()
	{
	}

	public void LogBuiltShip(ForegroundObjectType ShipType)
	{
		// Built, killed and lost ships are not counted while a unit relative chart is being
		// exported. The sold, given, received and reclaimed counters below have no such check.
		if (Game.Instance.IsExportingUnitRelativeChart)
			return;

		if (!(ShipsBuilt.ContainsKey (ShipType)))
			ShipsBuilt [ShipType] = 0;
		ShipsBuilt [ShipType]++;
		TotalShipsBuilt++;
	}

	public void LogBuiltShip(ForegroundObjectType ShipType, int Quantity)
	{
		if (Game.Instance.IsExportingUnitRelativeChart)
			return;

		if (!(ShipsBuilt.ContainsKey (ShipType)))
			ShipsBuilt [ShipType] = 0;
		// Adds Quantity both to the per-type count and to TotalShipsBuilt, so the total stays
		// equal to the sum over ShipsBuilt.
		ShipsBuilt [ShipType] += Quantity;
		TotalShipsBuilt += Quantity;
	}

	/// <param name="KilledType">The ForegroundObjectType of the unit that was just destroyed.</param>
	/// <param name="KillerType">The ForegroundObjectType of the unit that destroyed the KilledType value. Use ForgroundObjectType.None if no ship is responsible for the kill.</param>
	public void LogKilledShip(ForegroundObjectType KilledType, ForegroundObjectType KillerType)
	{
		if (Game.Instance.IsExportingUnitRelativeChart)
			return;

		if (!(ShipsKilled.ContainsKey(KilledType)))
			ShipsKilled [KilledType] = 0;

		ShipsKilled [KilledType]++;
		TotalShipsKilled++;

		// A kill always counts toward ShipsKilled and TotalShipsKilled. ShipsKilledBy is updated
		// only when a killer type other than None is given.
		if (KillerType != ForegroundObjectType.None)
		{
			if (!(ShipsKilledBy.ContainsKey(KillerType)))
				ShipsKilledBy[KillerType] = 0;

			ShipsKilledBy[KillerType]++;
		}
	}

	public void LogLostShip(ForegroundObjectType ShipType)
	{
		if (Game.Instance.IsExportingUnitRelativeChart)
			return;

		if (!(ShipsLost.ContainsKey(ShipType)))
			ShipsLost [ShipType] = 0;

		ShipsLost [ShipType] = 1 + ShipsLost [ShipType];
		TotalShipsLost++;
	}

	public void LogSoldShip()
	{
		TotalShipsSold++;
	}
	public void LogGivenShip()
	{
		TotalShipsGiven++;
	}
	public void LogReceivedShip()
	{
		TotalShipsReceived++;
	}
	
	public void LogReclaimedShip()
	{
		TotalShipsReclaimed++;
	}

	public void LogTechTime(TechType Tech)
	{
		if (TechTimes.ContainsKey (Tech))
			return; // we only track the first time the player unlocked each tech

		// Records the game second of the first unlock. Later calls for the same tech return early
		// above and leave it unchanged.
		TechTimes [Tech] = Game.Instance.GameSecond;
	}

	/// <summary>
	/// Rebuilds the nine category totals from scratch using the given player's unit types. Log
	/// methods do not update these totals, so call this before reading them. Types without a unit
	/// entry, and mines or remains, are left out.
	/// </summary>
	public void CalculateMilitaryDefensiveEconomicTotals(Player p)
	{
		MilitaryShipsBuilt = 0;
		DefensiveShipsBuilt = 0;
		EconomicShipsBuilt = 0;
		
		ForegroundUnitType spin_unit;
		foreach (KeyValuePair<ForegroundObjectType,int> pair in ShipsBuilt)
		{
			if (p.UnitTypes[(int) pair.Key] == null)
				continue;

			spin_unit = p.UnitTypes[(int) pair.Key];
			if (spin_unit.Immutable.ShipType == ShipType.Mine || spin_unit.Immutable.ShipType == ShipType.Remains)
				continue;
			
			// Zero attack power counts as economic, and positive attack power with zero move speed
			// counts as defensive. Anything else is military, including a negative AttackPower.
			if (spin_unit.AttackPower == 0)
				EconomicShipsBuilt += pair.Value;
			else if (spin_unit.AttackPower > 0 && spin_unit.MoveSpeed == 0)
				DefensiveShipsBuilt += pair.Value;
			else
				MilitaryShipsBuilt += pair.Value;
		}
		
		MilitaryShipsKilled = 0;
		DefensiveShipsKilled = 0;
		EconomicShipsKilled = 0;
		
		foreach (KeyValuePair<ForegroundObjectType,int> pair in ShipsKilled)
		{
			if (p.UnitTypes[(int) pair.Key] == null)
				continue;
			
			spin_unit = p.UnitTypes[(int) pair.Key];
			if (spin_unit.Immutable.ShipType == ShipType.Mine || spin_unit.Immutable.ShipType == ShipType.Remains)
				continue;
			
			if (spin_unit.AttackPower == 0)
				EconomicShipsKilled += pair.Value;
			else if (spin_unit.AttackPower > 0 && spin_unit.MoveSpeed == 0)
				DefensiveShipsKilled += pair.Value;
			else
				MilitaryShipsKilled += pair.Value;
		}
		
		MilitaryShipsLost = 0;
		DefensiveShipsLost = 0;
		EconomicShipsLost = 0;
		
		foreach (KeyValuePair<ForegroundObjectType,int> pair in ShipsLost)
		{
			if (p.UnitTypes[(int) pair.Key] == null)
				continue;
			
			spin_unit = p.UnitTypes[(int) pair.Key];
			if (spin_unit.Immutable.ShipType == ShipType.Mine || spin_unit.Immutable.ShipType == ShipType.Remains)
				continue;
			
			if (spin_unit.AttackPower == 0)
				EconomicShipsLost += pair.Value;
			else if (spin_unit.AttackPower > 0 && spin_unit.MoveSpeed == 0)
				DefensiveShipsLost += pair.Value;
			else
				MilitaryShipsLost += pair.Value;
		}
	}

	/// <summary>
	/// Records the player's current economy, ship counts, tech count, score and AI progress, along
	/// with this object's running ship totals, at Game.Instance.GameSecond.
	/// </summary>
	public void LogPlayerSnapshot (Player p)
	{
		var snapShot = new PlayerSnapshot();
		snapShot.GameSecond = Game.Instance.GameSecond;
		snapShot.MetalPerSecond = p.MetalInPerEvent.IntValue;
		snapShot.KnowledgePerSecond = p.LastKnowledgePerEvent;
		snapShot.StoredMetal = p.StoredMetal.IntValue;
		snapShot.StoredKnowledge = p.StoredKnowledge;
		snapShot.NetEnergy = p.NetEnergy;
		snapShot.TotalShips = p.AllMyShipCount;
		snapShot.MarkIShips = p.MarkIShipCount;
		snapShot.MarkIIShips = p.MarkIIShipCount;
		snapShot.MarkIIIShips = p.MarkIIIShipCount; 
		snapShot.MarkIVShips = p.MarkIVShipCount;
		snapShot.MarkVShips = p.MarkVShipCount; 
		snapShot.TotalShipsBuilt = TotalShipsBuilt;
		snapShot.TotalShipsKilled = TotalShipsKilled;
		snapShot.TotalShipsLost = TotalShipsLost;
		snapShot.NumberTechnologies = p.GetUnlockedTechTypesCount();
		snapShot.Score = p.Score;
		snapShot.AIProgress = p.AIProgressionLevelEffective;
		
		snapShot.PlanetsHeld = 0;
		snapShot.TotalExploredPlanets = 0;
		foreach (Planet pl in Game.Instance.planets) 
		{
			if (pl.ControllingPlayer == p.Number)
				snapShot.PlanetsHeld++;

			// A planet counts as explored once it has a scouting time of zero or more, or when
			// Player.PlayerToTeam maps its controller to team 0.
			if (pl.LastScoutedGameSecond >= 0 || Player.PlayerToTeam(pl.ControllingPlayer, true) == 0)
				snapShot.TotalExploredPlanets++;
		}
		
		snapShots.Add(snapShot);
	}

	/// <summary>
	/// This routine prepares the snapshots for the graph by calculating the difference in created, destroyed and lost ships, adding up to end game totals TotalShipsBuilt, TotalShipsKilled and TotalShipsLost
	/// </summary>
	public void PrepareSnapshotsForGraph ()
	{
		// Each snapshot's New* fields are its totals minus the previous snapshot's. For example,
		// TotalShipsBuilt of 10 then 25 gives 15 for the second snapshot. The first snapshot is
		// compared with a freshly constructed PlayerSnapshot.
		PlayerSnapshot LastSnapshot = new PlayerSnapshot();
		foreach (PlayerSnapshot snapShot in snapShots)
		{
			snapShot.NewShipsBuilt = snapShot.TotalShipsBuilt - LastSnapshot.TotalShipsBuilt;
			snapShot.NewShipsKilled = snapShot.TotalShipsKilled - LastSnapshot.TotalShipsKilled;
			snapShot.NewShipsLost = snapShot.TotalShipsLost - LastSnapshot.TotalShipsLost;
			LastSnapshot = snapShot;
		}
	}

	/// <summary>
	/// Creates a csv string from a PlayerStats object
	/// </summary>
	/// <returns>
	/// The comma string.
	/// </returns>
	public StringBuilder GetCommaString ()
	{
		// Field order: 0 metal gathered, 2 knowledge gathered, 3 best metal rate, 5 best knowledge
		// rate, 6 metal spent, 8 knowledge spent, 9–14 ship totals, 15–17 built, killed and lost
		// maps, 18 reclaimed, 19 tech times, 20 killed-by map, 21 snapshots. Slots 1, 4 and 7
		// always hold 0.
		var retval = new StringBuilder ();
		
		retval.Append (MetalGatheredTotal).Append(',');
		retval.Append (0).Append(','); //MetalGatheredRunningFractional
		retval.Append (KnowledgeGathered).Append(',');
		retval.Append (BestMetalRate).Append(',');
		retval.Append (0).Append(','); //RunningMetalFractional
		retval.Append (BestKnowledgeRate).Append(',');
		
		retval.Append (MetalSpentTotal).Append(',');
		retval.Append (0).Append(','); //MetalSpentRunningFractional
		retval.Append (KnowledgeSpent).Append(',');
		
		retval.Append(TotalShipsBuilt).Append(',');
		retval.Append(TotalShipsKilled).Append(',');
		retval.Append(TotalShipsLost).Append(',');
		retval.Append(TotalShipsSold).Append(',');
		retval.Append(TotalShipsGiven).Append(',');
		retval.Append(TotalShipsReceived).Append(',');

		// Dictionary entries are written as "key^value" and joined by '@'. An empty dictionary
		// still takes a field, left empty, so later positions do not shift.
		bool notFirstTime = false;

		foreach(KeyValuePair<ForegroundObjectType,int> row in ShipsBuilt)
		{
			if (notFirstTime)
				retval.Append('@');
			else
				notFirstTime = true;
			
			retval.Append((int) row.Key).Append('^').Append(row.Value);
		}
		retval.Append(',');

		notFirstTime = false;
		foreach(KeyValuePair<ForegroundObjectType,int> row in ShipsKilled)
		{
			if (notFirstTime)
				retval.Append('@');
			else
				notFirstTime = true;
			
			retval.Append((int) row.Key).Append('^').Append(row.Value);
		}
		retval.Append(',');
		
		notFirstTime = false;
		foreach(KeyValuePair<ForegroundObjectType,int> row in ShipsLost)
		{
			if (notFirstTime)
				retval.Append('@');
			else
				notFirstTime = true;
			
			retval.Append ((int) row.Key).Append('^').Append(row.Value);
		}
		retval.Append(',');
		retval.Append(TotalShipsReclaimed).Append(',');
		
		notFirstTime = false;
		foreach(KeyValuePair<TechType,int> row in TechTimes)
		{
			if (notFirstTime)
				retval.Append('@');
			else
				notFirstTime = true;
			
			retval.Append((int) row.Key).Append('^').Append(row.Value);
		}
		retval.Append(',');
		
		notFirstTime = false;
		foreach(KeyValuePair<ForegroundObjectType,int> row in ShipsKilledBy)
		{
			if (notFirstTime)
				retval.Append('@');
			else
				notFirstTime = true;			
			retval.Append ((int) row.Key).Append('^').Append(row.Value);
		}
		retval.Append(',');

		notFirstTime = false;
		// Snapshots form the last field and have no trailing comma. Each one is written by
		// PlayerSnapshot.WritePercentStringToStringBuilder and separated by '@'.
		foreach (PlayerSnapshot snapShot in snapShots)
		{
			if (notFirstTime)
				retval.Append ('@');
			else notFirstTime = true;
			
			snapShot.WritePercentStringToStringBuilder (retval);
		}
		return retval;
	}

	/// <summary>
	/// Reads a csv string into a PlayerStats object
	/// </summary>
	/// <returns>
	/// The PlayerStats object, or null for an empty string.
	/// </returns>
	/// <param name='CommaString'>
	/// Comma string.
	/// </param>
	public static PlayerStats ReadCommaString(string CommaString)
	{
		// An empty string returns null instead of an empty PlayerStats, so callers must handle
		// null.
		if (CommaString == "")
			return null;
		else
		{
			var lines = CommaString.Split(',');
			var retval = new PlayerStats();
			// Slots 1, 4 and 7 are skipped, so the running fractional fields stay at zero after
			// loading.
			retval.MetalGatheredTotal = Convert.ToInt64 (lines[0]);
			retval.KnowledgeGathered = Convert.ToInt64 (lines[2]);
			retval.BestMetalRate = Convert.ToInt32 (lines[3]);
			retval.BestKnowledgeRate = Convert.ToInt32 (lines[5]);
			
			retval.MetalSpentTotal = Convert.ToInt64(lines[6]);
			retval.KnowledgeSpent = Convert.ToInt64(lines[8]);
			
			retval.TotalShipsBuilt = Convert.ToInt32(lines[9]);
			retval.TotalShipsKilled = Convert.ToInt32(lines[10]);
			retval.TotalShipsLost = Convert.ToInt32(lines[11]);
			retval.TotalShipsSold = Convert.ToInt32(lines[12]);
			retval.TotalShipsGiven = Convert.ToInt32(lines[13]);
			retval.TotalShipsReceived = Convert.ToInt32(lines[14]);

			// An empty map field is skipped and leaves its dictionary empty.
			if (lines[15] != "")
			{
				string[] tokens = lines[15].Split('@');
				if (tokens.Length > 0)
				{
					string [] tokens2;
					foreach(string token in tokens)
					{
						tokens2 = token.Split('^');
						// Entries are set through the indexer, so a key that appears twice keeps
						// its last value.
						retval.ShipsBuilt[(ForegroundObjectType) Convert.ToInt32(tokens2[0])] = Convert.ToInt32(tokens2[1]);
					}
				}
			}
			
			if (lines[16] != "")
			{
				string[] tokens = lines[16].Split('@');
				if (tokens.Length > 0)
				{
					string [] tokens2;
					foreach(string token in tokens)
					{
						tokens2 = token.Split('^');
						retval.ShipsKilled[(ForegroundObjectType) Convert.ToInt32(tokens2[0])] = Convert.ToInt32(tokens2[1]);
					}
				}
			}
			
			if (lines[17] != "")
			{
				string[] tokens = lines[17].Split('@');
				if (tokens.Length > 0)
				{
					string [] tokens2;
					foreach(string token in tokens)
					{
						tokens2 = token.Split('^');
						retval.ShipsLost[(ForegroundObjectType) Convert.ToInt32(tokens2[0])] = Convert.ToInt32(tokens2[1]);
					}
				}
			}

			retval.TotalShipsReclaimed = Convert.ToInt32(lines[18]);
			
			// Fields 19 to 21 are read only when present, so a line that ends after field 18 still
			// loads, with empty tech times, killed-by counts and snapshots.
			if (lines.Length > 19 && lines[19] != "")
			{
				string[] tokens = lines[19].Split('@');
				if (tokens.Length > 0)
				{
					string [] tokens2;
					foreach(string token in tokens)
					{
						tokens2 = token.Split('^');
						retval.TechTimes[(TechType) Convert.ToInt32(tokens2[0])] = Convert.ToInt32(tokens2[1]);
					}
				}
			}
			
			if (lines.Length > 20 && lines[20] != "")
			{
				string [] tokens = lines [20].Split ('@');
				if (tokens.Length > 0)
				{
					string [] tokens2;
					foreach(string token in tokens)
					{
						tokens2 = token.Split ('^');
						retval.ShipsKilledBy[(ForegroundObjectType) Convert.ToInt32(tokens2[0])] = Convert.ToInt32(tokens2[1]);
					}
				}
			}

			if (lines.Length > 21 && lines [21] != "")
			{
				string [] tokens = lines [21].Split ('@');
				if (tokens.Length > 0)
				{
					foreach (string token in tokens)
					{
						// Each '@'-separated token is handed to PlayerSnapshot.ReadPercentString
						// and added in order, keeping the sequence that PrepareSnapshotsForGraph
						// depends on.
						retval.snapShots.Add (PlayerSnapshot.ReadPercentString (token));
					}
				}

			}


			
			return retval;
		}
	}
}
