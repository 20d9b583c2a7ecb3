/*
 * Builds the end-of-game epilogue text for the journal, and counts how many legacy journal entries
 * of a given type exist. GenerateEpilogueEntry walks every player in Game.Instance. For each one
 * it writes a sentence of ship totals, then up to three lines for unit types ranked by their share
 * of kills, with all wording taken from Language.CurrentJournalStrings. It finishes with the
 * closing text. If an exception occurs, generation stops and whatever text was built so far is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class ProceduralJournalGeneration
{
	/// <summary>
	/// Per-unit-type statistics for one player. The ratios are fractions, where 0.25 means 25%, and
	/// each stays 0 when its divisor is zero.
	/// </summary>
	private class JournalUnitEffectivenessLineItem
	{
		public ForegroundObjectType ObjectType = ForegroundObjectType.None;
		public ForegroundUnitType UnitData = null;
		public int AmountBuilt = 0;
		public int AmountLost = 0;
		public int AmountKilledBy = 0;
		public double SurvivalRate = 0;
		public double KillToLossRatio = 0;
		public double PercentOfTotalKills = 0;
		public double PercentOfRawMaterialExpenditure = 0;
	}
	
	public static string GenerateEpilogueEntry()
	{
		StringBuilder JournalEpilogueText = new StringBuilder();
		
		try
		{
			JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_EpilogueBeginning"));
			
			// First paragraph: Gather data pertaining to units built, lost, and killed
			foreach (Player player in Game.Instance.players)
			{
				// Players with no ships built, lost or killed get no paragraph at all.
				if (player.Stats.TotalShipsBuilt > 0 || player.Stats.TotalShipsLost > 0 || player.Stats.TotalShipsKilled > 0)
				{
					JournalEpilogueText.Append("\n");
					JournalEpilogueText.Append(player.Name).Append(" ");
					JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_BuiltATotalOf")).Append(" ");
					JournalEpilogueText.Append(player.Stats.TotalShipsBuilt).Append(" ").Append(Language.CurrentJournalStrings.GetValue("Journal_Ships")).Append(", ");
					JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_LostATotalOf")).Append(" ");
					JournalEpilogueText.Append(player.Stats.TotalShipsLost).Append(" ").Append(Language.CurrentJournalStrings.GetValue("Journal_Ships")).Append(", ");
					JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_AndKilledATotalOf")).Append(" ");
					JournalEpilogueText.Append(player.Stats.TotalShipsKilled).Append(" ").Append(Language.CurrentJournalStrings.GetValue("Journal_Ships")).Append(".");
					JournalEpilogueText.Append("\n");
					
					List<JournalUnitEffectivenessLineItem> UnitEffectivenessData = new List<JournalUnitEffectivenessLineItem>();
					
					// Only types that have a built count are considered. A type is also skipped
					// when the player's UnitTypes slot for it is null, because its name and cost
					// are read below.
					foreach (ForegroundObjectType ObjType in player.Stats.ShipsBuilt.Keys)
					{
						if (player.UnitTypes[(int)ObjType] != null)
						{
							JournalUnitEffectivenessLineItem LineItem = new JournalUnitEffectivenessLineItem();
							LineItem.ObjectType = ObjType;
							LineItem.UnitData = player.UnitTypes[(int)ObjType];
							
							UnitEffectivenessData.Add(LineItem);
							
							LineItem.AmountBuilt = player.Stats.ShipsBuilt[ObjType];
							if (player.Stats.ShipsLost.ContainsKey(ObjType))
								LineItem.AmountLost = player.Stats.ShipsLost[ObjType];
							if (player.Stats.ShipsKilledBy.ContainsKey(ObjType))
								LineItem.AmountKilledBy = player.Stats.ShipsKilledBy[ObjType];
							// Example: 10 built and 4 lost gives a survival rate of (10 - 4) / 10
							// = 0.6, shown as "60.00%". Against those 4 losses, 8 kills give a
							// KillToLossRatio of 2, shown as "2.00:1.". With no losses the ratio
							// stays 0.
							if (LineItem.AmountBuilt != 0)
								LineItem.SurvivalRate = (double)(LineItem.AmountBuilt - LineItem.AmountLost) / (double)LineItem.AmountBuilt;
							if (LineItem.AmountLost != 0)
								LineItem.KillToLossRatio = (double)LineItem.AmountKilledBy / (double)LineItem.AmountLost;
							// This type's share of the player's total kills; the types are ranked
							// by this value.
							if (player.Stats.TotalShipsKilled != 0)
								LineItem.PercentOfTotalKills = (double)LineItem.AmountKilledBy / (double)player.Stats.TotalShipsKilled;
							if (player.Stats.MetalSpentTotal > 0)
								LineItem.PercentOfRawMaterialExpenditure = (double)LineItem.UnitData.MetalCost / (double)player.Stats.MetalSpentTotal;
						}
					}
					
					// Compares right to left, which sorts the types by kill share in descending
					// order so the top killers come first.
					UnitEffectivenessData.Sort(delegate (JournalUnitEffectivenessLineItem left, JournalUnitEffectivenessLineItem right)
					{
						return right.PercentOfTotalKills.CompareTo(left.PercentOfTotalKills);
					});
					
					// At most three lines per player, and fewer if fewer types qualified.
					for (int i = 0; i < 3 && i < UnitEffectivenessData.Count; ++i)
					{
						JournalUnitEffectivenessLineItem LineItem = UnitEffectivenessData[i];
						JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_The")).Append(" ").Append(LineItem.UnitData.Immutable.ShortName).Append(" ");
						JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_AccountedFor")).Append(" ").Append(LineItem.PercentOfTotalKills.ToString("0.00%")).Append(" ");
						JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_OfTotalKills")).Append(", ");
						// AI players get no survival-rate clause, so their line goes straight from
						// kill share to the kill-to-loss ratio.
						if (player.Type != PlayerType.AI)
							JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_AndHadASurvivalRateOf")).Append(" ").Append(LineItem.SurvivalRate.ToString("0.00%")).Append(", ");
						
						JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_AndHadAKillToLossRatioOf")).Append(" ").Append(LineItem.KillToLossRatio.ToString("0.00")).Append(":1.");
						JournalEpilogueText.Append("\n");
					}
				}
			}

            // Count up planets

            int nonObstaclePlanets = 0;
            int destroyedPlanets = 0;
            int fullyCapturedPlanets = 0;
            int hankControlledPlanets = 0;
            int localDevourersRemaining = 0;
            int localMiningGolemsRemaining = 0;
            
            foreach (Planet Planet in Game.Instance.planets)
            {
                if (Planet.IsObstacle || Planet.IsOffroad)
                {
                    continue;
                }
                
                nonObstaclePlanets++;
                if (Planet.IsDestroyed)
                    destroyedPlanets++;
                if (Planet.ControllingPlayer < 8)
                    fullyCapturedPlanets++;
                
                localDevourersRemaining += Planet.FgDevourers.Count;
                localMiningGolemsRemaining += Planet.FgMiningGolems.Count;
                
                foreach (System.Collections.Generic.List<ForegroundObject> FgList in Planet.AllUnitLists)
                {
                    foreach (ForegroundObject FgObj in FgList)
                    {
                        switch (FgObj.UnitData.Immutable.Type)
                        {
                        case ForegroundObjectType.DevourerGolem:
                            localDevourersRemaining += 1;
                            break;
                        case ForegroundObjectType.MiningGolem:
                            localMiningGolemsRemaining += 1;
                            break;
						case ForegroundObjectType.DysonSphereGolem:
							break;
						case ForegroundObjectType.RebellingHumanColony:
							hankControlledPlanets += 1;
							break;
                        }
                    }
                }
            }

			// The two newlines leave a blank line before the closing text.
			JournalEpilogueText.Append("\n");
			JournalEpilogueText.Append("\n");
			JournalEpilogueText.Append(Language.CurrentJournalStrings.GetValue("Journal_EpilogueEnd")).Append("\n");
		}
		catch (Exception)
		{
		}
		
		// Returns the text built up to this point, even when the try block ended early.
		return JournalEpilogueText.ToString();
	}
	
	/// <summary>
	/// Counts entries in Game.Instance.LegacyJournalEntries whose type matches exactly, checking
	/// each one in turn; returns 0 when none match.
	/// </summary>
	public static int GetNumberOfExistingJournalEntriesOfType(LegacyJournalEntryType type)
	{
		int entriesFound = 0;
		foreach (LegacyJournalEntry existingJournalEntry in Game.Instance.LegacyJournalEntries)
		{
			if (existingJournalEntry.Type == type)
				entriesFound++;
		}
		return entriesFound;
	}
}
