/*
 * Builds the row records shown in the statistics window's data grids, and the comparers and
 * sort-order list used to order them. Each row type has a static Create that copies counts from a
 * Player's Stats, a planet or a unit type. The combat-matchup row is the exception: it works out
 * damage, shots and kill times for two unit types. Ascending and descending comparers come in
 * pairs. UpdateComparerList moves the chosen pair to the front of a sorter list and clears two
 * grid-refresh fields. StatsTypesByPlayerLineItem is a class that starts at zero and sums counts
 * over several unit types and players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A GUI window for the in-game statistics
/// </summary>
public partial class InGameStatsWindow : AbstractZenmevelWindow
{
	#region Instance
	/// <summary>
	/// Created once when the class is first used, so every caller shares this single window object
	/// and its sorter lists.
	/// </summary>
	public static InGameStatsWindow Instance = new InGameStatsWindow();
	#endregion

	/// <summary>
	/// Makes the given column the primary sort for the ships-by-player grid. Choosing the column
	/// that is already primary and ascending switches it to descending. Any other choice, including
	/// a column that is primary and descending, makes it ascending.
	/// </summary>
	private void UpdateComparerList( StatsShipsByPlayerLineItemComparer matchingAscendingComparer, StatsShipsByPlayerLineItemComparer matchingDescendingComparer ) {
		bool wasAlreadyAscending = true;
		//check whether it was already ascending/descending
		if ( this.statsShipsByPlayerSorters.Count > 0 ) {
			// The result is false only when the ascending comparer is already first. For example,
			// with the list [asc, other], the descending comparer is inserted next; with [desc,
			// other] or [other, asc], the ascending one is.
			wasAlreadyAscending = this.statsShipsByPlayerSorters[0] != matchingAscendingComparer;
			for ( int i=0; i<this.statsShipsByPlayerSorters.Count; i++ ) {
				StatsShipsByPlayerLineItemComparer comparer = this.statsShipsByPlayerSorters[i];
				// Only the first entry matching either direction is removed, so the pair is not
				// listed twice once it is re-inserted. The break also stops the loop before the
				// shifted indexes after RemoveAt can matter.
				if ( comparer == matchingAscendingComparer || comparer == matchingDescendingComparer ) {
					this.statsShipsByPlayerSorters.RemoveAt( i );
					break;
				}
			}
		}

		// Inserting at index 0 leaves the sorters chosen earlier behind the new one, in their old
		// order. An empty list always ends up holding just the ascending comparer.
		if ( wasAlreadyAscending ) this.statsShipsByPlayerSorters.Insert( 0, matchingAscendingComparer );
		else this.statsShipsByPlayerSorters.Insert( 0, matchingDescendingComparer );

		// Both fields are shared with the grid-refresh code in the rest of this class and are
		// reset whenever the sort order changes.
		this.gameSecondOfLastLiveDataGridUpdate = -1;
		this.forceUpdateOfDataGrid = false;
	}

	/// <summary>
	/// Same toggle-and-move-to-front logic as the overload above, applied to the types-by-player
	/// sorter list.
	/// </summary>
	private void UpdateComparerList( StatsTypesByPlayerLineItemComparer matchingAscendingComparer, StatsTypesByPlayerLineItemComparer matchingDescendingComparer ) {
		bool wasAlreadyAscending = true;
		//check whether it was already ascending/descending
		if ( this.statsTypesByPlayerSorters.Count > 0 ) {
			// False only when the ascending comparer for this column is already first, which makes
			// the descending one go in.
			wasAlreadyAscending = this.statsTypesByPlayerSorters[0] != matchingAscendingComparer;
			for ( int i=0; i<this.statsTypesByPlayerSorters.Count; i++ ) {
				StatsTypesByPlayerLineItemComparer comparer = this.statsTypesByPlayerSorters[i];
				// At most one entry of the pair is removed before the re-insert below.
				if ( comparer == matchingAscendingComparer || comparer == matchingDescendingComparer ) {
					this.statsTypesByPlayerSorters.RemoveAt( i );
					break;
				}
			}
		}

		if ( wasAlreadyAscending ) this.statsTypesByPlayerSorters.Insert( 0, matchingAscendingComparer );
		else this.statsTypesByPlayerSorters.Insert( 0, matchingDescendingComparer );

		this.gameSecondOfLastLiveDataGridUpdate = -1;
		this.forceUpdateOfDataGrid = false;
	}
	
	#region GridLineItems

	#region ResourceFlowBreakout

	private static readonly Color defaultWorkingObjectiveColor = ColorMath.White;
	/// <summary>
	/// One grid row for a single metal and energy flow, tied to a unit on a planet for a given
	/// reason. Create copies the values in, and the paired static methods sort by one column each.
	/// </summary>
	private struct ResourceFlowBreakoutLineItem
	{
		public int PlanetNumber;
		public string PlanetName;
		public ForegroundObjectType FGObjectType;
		public int FGObjectNumber;
		public string FGObjectShortName;
		public ResourceFlowReason Reason;
		public FInt MetalRate;
		public int EnergyRate;


		public static ResourceFlowBreakoutLineItem Create( Planet Planet, ForegroundUnitType UnitData, int FGObjectNumber, ResourceFlowReason Reason, FInt MetalRate, int EnergyRate ) {

			ResourceFlowBreakoutLineItem ToReturn;

			// A missing planet gets number -1 and the name "(None)", so the planet-name comparers
			// always have a string to compare.
			if ( Planet == null ) {
				ToReturn.PlanetNumber = -1;
				ToReturn.PlanetName = "(None)";
			} else {
				ToReturn.PlanetNumber = Planet.PlanetNumber;
				ToReturn.PlanetName = Planet.Name;
			}

			// UnitData and its Immutable data must be non-null; unlike Planet, it has no fallback.
			ToReturn.FGObjectType = UnitData.Immutable.Type;
			ToReturn.FGObjectShortName = UnitData.Immutable.TypeName;
			ToReturn.FGObjectNumber = FGObjectNumber;
			ToReturn.Reason = Reason;
			ToReturn.MetalRate = MetalRate;
			ToReturn.EnergyRate = EnergyRate;


			return ToReturn;
		}

		/// <summary>
		/// Uses the string's own CompareTo, so the planet names must be non-null for the left item.
		/// </summary>
		public static int CompareBy_PlanetName_Ascending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Left.PlanetName.CompareTo( Right.PlanetName );
		}
		public static int CompareBy_PlanetName_Descending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Right.PlanetName.CompareTo( Left.PlanetName );
		}

		public static int CompareBy_ForegroundObjectShortName_Ascending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Left.FGObjectShortName.CompareTo( Right.FGObjectShortName );
		}
		public static int CompareBy_ForegroundObjectShortName_Descending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Right.FGObjectShortName.CompareTo( Left.FGObjectShortName );
		}

		
		public static int CompareBy_Reason_Ascending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Left.Reason.CompareTo( Right.Reason );
		}
		public static int CompareBy_Reason_Descending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Right.Reason.CompareTo( Left.Reason );
		}

		/// <summary>
		/// Compares the fixed-point raw values directly, not through a CompareTo on FInt.
		/// </summary>
		public static int CompareBy_MetalRate_Ascending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Left.MetalRate.RawValue.CompareTo( Right.MetalRate.RawValue );
		}
		public static int CompareBy_MetalRate_Descending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Right.MetalRate.RawValue.CompareTo( Left.MetalRate.RawValue );
		}

		public static int CompareBy_EnergyRate_Ascending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right )
		{
			return Left.EnergyRate.CompareTo( Right.EnergyRate );
		}
		public static int CompareBy_EnergyRate_Descending( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right ) {
			return Right.EnergyRate.CompareTo( Left.EnergyRate );
		}
	}

	#endregion
	
	#region ReferenceCombatMatchup
	/// <summary>
	/// One row of the reference combat table, pairing "my" unit type against an opponent type. It
	/// holds attack figures in both directions plus an overall result. Create fills every field,
	/// and the comparers sort by a single column.
	/// </summary>
	public struct ReferenceCombatMatchupLineItem
	{
		//fields for my own report
		public ForegroundObjectType MyType;
		public string MyTypeShortName;
		public int MyShipCount;
		
		//fields for my opponent
		public ForegroundObjectType OpponentType;
		public string OpponentTypeShortName;
		public int OpponentShipCount;

		//fields for my attack vs. their defense
		public bool MyCanHitOpponent;
		public int MyShotsPerSalvo;
		public FInt MyShotsPerSecond;
		public FInt MyToOpponent_Multiplier;
		public int MyToOpponent_ActualDamage;
		public int MyToOpponent_ShotsToKill;
		public FInt MyToOpponent_SecondsToKill;

		//fields for their attack vs. my defense
		public bool OpponentCanHitMy;
		public int OpponentShotsPerSalvo;
		public FInt OpponentShotsPerSecond;
		public FInt OpponentToMy_Multiplier;
		public int OpponentToMy_ActualDamage;
		public int OpponentToMy_ShotsToKill;
		public FInt OpponentToMy_SecondsToKill;

		//summary fields
		public ReferenceComparisonResultType ResultType;
		public FInt ResultMagnitude;

		public static ReferenceCombatMatchupLineItem Create( ForegroundUnitType MyUnitData, ForegroundUnitType OpponentUnitData, ReferenceComparisonType ComparisonType ) {
			ReferenceCombatMatchupLineItem ToReturn = new ReferenceCombatMatchupLineItem();

			ToReturn.MyType = MyUnitData.Immutable.Type;
			// My side counts as one ship if the type doesn't use a ship cap, if the comparison is
			// OneVsOne, or if it is OneVsCap. Otherwise the full effective cap is used, such as in
			// CapVsOne.
			if ( !( MyUnitData.Immutable.UsesShipCap && ComparisonType != ReferenceComparisonType.OneVsOne ) || ComparisonType == ReferenceComparisonType.OneVsCap ) {
				ToReturn.MyTypeShortName = MyUnitData.Immutable.TypeName;
				ToReturn.MyShipCount = 1;
			} else {
				// With an effective cap of 30, the name becomes the type name followed by " (30)"
				// and MyShipCount becomes 30.
				ToReturn.MyTypeShortName = MyUnitData.Immutable.TypeName + " (" + MyUnitData.GetEffectiveShipCap( null, true ) + ")";
				ToReturn.MyShipCount = MyUnitData.GetEffectiveShipCap( null, true );
			}

			ToReturn.OpponentType = OpponentUnitData.Immutable.Type;
			// This mirrors my side, except that CapVsOne is the case that forces the opponent down
			// to a single ship.
			if ( !( OpponentUnitData.Immutable.UsesShipCap && ComparisonType != ReferenceComparisonType.OneVsOne ) || ComparisonType == ReferenceComparisonType.CapVsOne ) {
				ToReturn.OpponentTypeShortName = OpponentUnitData.Immutable.TypeName;
				ToReturn.OpponentShipCount = 1;
			} else {
				ToReturn.OpponentTypeShortName = OpponentUnitData.Immutable.TypeName + " (" + OpponentUnitData.GetEffectiveShipCap( null, true ) + ")";
				ToReturn.OpponentShipCount = OpponentUnitData.GetEffectiveShipCap( null, true );
			}

			// The prototypes are indexed by the integer value of the unit type, so every type used
			// here needs an entry.
			ForegroundObject myFGO = DatabaseContent.FgPrototypes[(int)MyUnitData.Immutable.Type];
			ForegroundObject oppFGO = DatabaseContent.FgPrototypes[(int)OpponentUnitData.Immutable.Type];

			// UnhittableTypes is indexed by the target type. A true entry means this side cannot
			// attack the opponent at all, and the else branch fills in sentinel values.
			ToReturn.MyCanHitOpponent = !MyUnitData.Immutable.UnhittableTypes[(int)OpponentUnitData.Immutable.Type];
			//now work out myToOpponent per-ship
			if ( ToReturn.MyCanHitOpponent ) {
				// The target's data works out both the multiplier and the damage: the opponent's
				// objects are asked about my unit as the attacker.
				ToReturn.MyToOpponent_Multiplier = OpponentUnitData.GetAttackBonusAgainstThis( MyUnitData );
				ToReturn.MyToOpponent_ActualDamage = oppFGO.GetAttackPowerAgainstThis( myFGO );
				// Damage of zero is raised to 1, so the shots-to-kill division below stays finite.
				if ( ToReturn.MyToOpponent_ActualDamage == 0 )
					ToReturn.MyToOpponent_ActualDamage = 1;
				// This rounds health divided by damage up to whole shots. For example, 1000 max
				// health and 300 damage gives 3.33, which becomes 4 shots.
				ToReturn.MyToOpponent_ShotsToKill = (int)Math.Ceiling( ( (FInt)OpponentUnitData.MaxHealth / (FInt)ToReturn.MyToOpponent_ActualDamage ).ToDoubleNonSim() );

				// Each salvo fires every beam, and each beam fires its primary shot plus any
				// secondary shots. For example, 2 beams with 1 secondary shot gives 4 shots per
				// salvo.
				ToReturn.MyShotsPerSalvo = MyUnitData.Immutable.BeamWeaponWidthInBeams * ( 1 + MyUnitData.Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero,0) );
				//we are assuming we're staying in one spot! note that NOT multiplied for effective HP and survival here!
				if ( MyUnitData.AttackRechargeSeconds != 0 ) {
					// For example, 4 shots per salvo times 10 ships, divided by a 2-second
					// recharge, gives 20 shots per second.
					ToReturn.MyShotsPerSecond = (FInt)( ToReturn.MyShotsPerSalvo * ToReturn.MyShipCount  ) / (FInt)MyUnitData.AttackRechargeSeconds;
					// Zero is replaced with 1 before it becomes the divisor on the next line.
					if ( ToReturn.MyShotsPerSecond == Mat.Zero ) ToReturn.MyShotsPerSecond = Mat.One;
					// This is the time to kill the whole opposing group. For example, 4 shots per
					// ship times 1 opponent ship, at 20 shots per second, gives 0.2 seconds.
					ToReturn.MyToOpponent_SecondsToKill = (FInt)( ToReturn.MyToOpponent_ShotsToKill * ToReturn.OpponentShipCount ) / ToReturn.MyShotsPerSecond;
				} else {
					// A recharge time of zero leaves no rate to divide by, so -1 marks both values
					// as not applicable.
					ToReturn.MyShotsPerSecond = Mat.NegativeOne;
					ToReturn.MyToOpponent_SecondsToKill = Mat.NegativeOne; //cannot die if you cannot attack recharge!
				}
			} else {
				// These are the sentinels for "cannot hit": -1 for shots and seconds and 0 for
				// damage and multiplier. The ShotsToKill and SecondsToKill comparers sort the -1
				// values last.
				ToReturn.MyShotsPerSalvo = 0;
				ToReturn.MyShotsPerSecond = Mat.NegativeOne;
				ToReturn.MyToOpponent_Multiplier = Mat.Zero;
				ToReturn.MyToOpponent_ActualDamage = 0;
				ToReturn.MyToOpponent_ShotsToKill = -1;
				ToReturn.MyToOpponent_SecondsToKill = Mat.NegativeOne;
			}
			
			// Mirror of the block above with the roles swapped: the opponent attacking my type.
			ToReturn.OpponentCanHitMy = !OpponentUnitData.Immutable.UnhittableTypes[(int)MyUnitData.Immutable.Type];
			//now work out opponentToMy per-ship
			if ( ToReturn.OpponentCanHitMy ) {
				// Mirrors the attack branch above: my unit data supplies the multiplier, and my
				// prototype supplies the damage the opponent deals to it.
				ToReturn.OpponentToMy_Multiplier = MyUnitData.GetAttackBonusAgainstThis( OpponentUnitData );
				ToReturn.OpponentToMy_ActualDamage = myFGO.GetAttackPowerAgainstThis( oppFGO );
				if ( ToReturn.OpponentToMy_ActualDamage == 0 ) ToReturn.OpponentToMy_ActualDamage = 1;
				ToReturn.OpponentToMy_ShotsToKill = (int)Math.Ceiling( ( (FInt)MyUnitData.MaxHealth / (FInt)ToReturn.OpponentToMy_ActualDamage ).ToDoubleNonSim() );

				ToReturn.OpponentShotsPerSalvo = OpponentUnitData.Immutable.BeamWeaponWidthInBeams * ( 1 + OpponentUnitData.Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero,0) );
				//we are assuming we're staying in one spot! note that NOT multiplied for effective HP and survival here!
				if ( OpponentUnitData.AttackRechargeSeconds != 0 ) {
					// Uses the opponent's ship count for its rate; the kill time below uses my
					// ship count as the target group.
					ToReturn.OpponentShotsPerSecond = (FInt)( ToReturn.OpponentShotsPerSalvo * ToReturn.OpponentShipCount  ) / (FInt)OpponentUnitData.AttackRechargeSeconds;
					if ( ToReturn.OpponentShotsPerSecond == Mat.Zero ) ToReturn.OpponentShotsPerSecond = Mat.One;
					// This is the time for the opponent group to destroy my whole group.
					ToReturn.OpponentToMy_SecondsToKill = (FInt)( ToReturn.OpponentToMy_ShotsToKill * ToReturn.MyShipCount ) / ToReturn.OpponentShotsPerSecond;
				} else {
					ToReturn.OpponentShotsPerSecond = Mat.NegativeOne;
					ToReturn.OpponentToMy_SecondsToKill = Mat.NegativeOne; //cannot die if you cannot attack recharge!
				}
			} else {
				// These are the same "cannot hit" sentinels as my side, so the result logic below
				// sees a kill time of -1.
				ToReturn.OpponentShotsPerSalvo = 0;
				ToReturn.OpponentShotsPerSecond = Mat.NegativeOne;
				ToReturn.OpponentToMy_Multiplier = Mat.Zero;
				ToReturn.OpponentToMy_ActualDamage = 0;
				ToReturn.OpponentToMy_ShotsToKill = -1;
				ToReturn.OpponentToMy_SecondsToKill = Mat.NegativeOne;
			}

			
			// A kill time of zero or less means that side never kills the other. If neither side
			// can kill, the result is a Draw with magnitude -1. If only the opponent's time is
			// positive, the result is Win at 100.
			if ( ToReturn.MyToOpponent_SecondsToKill <= Mat.Zero ) {
				if ( ToReturn.OpponentToMy_SecondsToKill <= Mat.Zero ) {
					ToReturn.ResultType = ReferenceComparisonResultType.Draw;
					ToReturn.ResultMagnitude = Mat.NegativeOne;
				} else {
					ToReturn.ResultType = ReferenceComparisonResultType.Win;
					ToReturn.ResultMagnitude = (FInt)100;
				}
			} else if ( ToReturn.OpponentToMy_SecondsToKill <= Mat.Zero ) {
				ToReturn.ResultType = ReferenceComparisonResultType.Loss;
				ToReturn.ResultMagnitude = (FInt)100;
			} else {
				// When both times are positive, the shorter time decides the type. Exactly equal
				// times give a Draw with magnitude -1.
				if ( ToReturn.MyToOpponent_SecondsToKill == ToReturn.OpponentToMy_SecondsToKill ) {
					ToReturn.ResultType = ReferenceComparisonResultType.Draw;
					ToReturn.ResultMagnitude = Mat.NegativeOne; //absolute draw
				} else if ( ToReturn.MyToOpponent_SecondsToKill < ToReturn.OpponentToMy_SecondsToKill ) {
					//I killed you faster than you could kill me?
					ToReturn.ResultType = ReferenceComparisonResultType.Loss;
					// Magnitude is the share of time saved by the faster side. For example, 10
					// seconds against 40 seconds gives (1 - 0.25) × 100 = 75.
					ToReturn.ResultMagnitude = ( Mat.One - ( ToReturn.MyToOpponent_SecondsToKill / ToReturn.OpponentToMy_SecondsToKill ) ) * (FInt)100;
				} else {
					//you killed me faster than I could kill you...
					ToReturn.ResultType = ReferenceComparisonResultType.Win;
					// Same formula with the ratio inverted. For example, an opponent time of 10
					// seconds against my 40 seconds gives 75.
					ToReturn.ResultMagnitude = ( Mat.One - ( ToReturn.OpponentToMy_SecondsToKill / ToReturn.MyToOpponent_SecondsToKill ) ) * (FInt)100;
				}
			}

			return ToReturn;
		}

		/// <summary>
		/// Sorts by the opponent's display name, which may include the cap suffix added in Create.
		/// </summary>
		public static int CompareBy_Opponent_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Left.OpponentTypeShortName.CompareTo( Right.OpponentTypeShortName );
		}
		public static int CompareBy_Opponent_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Right.OpponentTypeShortName.CompareTo( Left.OpponentTypeShortName );
		}

		/// <summary>
		/// Rows where my side cannot hit have a multiplier of zero, so they sort as the lowest
		/// values.
		/// </summary>
		public static int CompareBy_MyToOpponent_Multiplier_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Left.MyToOpponent_Multiplier.CompareTo( Right.MyToOpponent_Multiplier );
		}
		public static int CompareBy_MyToOpponent_Multiplier_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Right.MyToOpponent_Multiplier.CompareTo( Left.MyToOpponent_Multiplier );
		}

		public static int CompareBy_MyToOpponent_ActualDamage_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Left.MyToOpponent_ActualDamage.CompareTo( Right.MyToOpponent_ActualDamage );
		}
		public static int CompareBy_MyToOpponent_ActualDamage_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Right.MyToOpponent_ActualDamage.CompareTo( Left.MyToOpponent_ActualDamage );
		}

		/// <summary>
		/// The -1 "cannot hit" sentinel always sorts after real counts, in both directions. For
		/// example, ascending order of 3, -1 and 1 gives 1, 3, -1.
		/// </summary>
		public static int CompareBy_MyToOpponent_ShotsToKill_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.MyToOpponent_ShotsToKill == -1 && Right.MyToOpponent_ShotsToKill != -1 ) return 1;
			else if ( Right.MyToOpponent_ShotsToKill == -1 && Left.MyToOpponent_ShotsToKill != -1 ) return -1;
			else return Left.MyToOpponent_ShotsToKill.CompareTo( Right.MyToOpponent_ShotsToKill );
		}
		/// <summary>
		/// Only real counts are reversed here; the -1 rows still come last.
		/// </summary>
		public static int CompareBy_MyToOpponent_ShotsToKill_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.MyToOpponent_ShotsToKill == -1 && Right.MyToOpponent_ShotsToKill != -1 ) return 1;
			else if ( Right.MyToOpponent_ShotsToKill == -1 && Left.MyToOpponent_ShotsToKill != -1 ) return -1;
			else return Right.MyToOpponent_ShotsToKill.CompareTo( Left.MyToOpponent_ShotsToKill );
		}

		/// <summary>
		/// Only exact -1 values count as sentinels and go last. Any other value of zero or below
		/// would compare normally.
		/// </summary>
		public static int CompareBy_MyToOpponent_SecondsToKill_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.MyToOpponent_SecondsToKill == Mat.NegativeOne && Right.MyToOpponent_SecondsToKill != Mat.NegativeOne ) return 1;
			else if ( Right.MyToOpponent_SecondsToKill == Mat.NegativeOne && Left.MyToOpponent_SecondsToKill != Mat.NegativeOne ) return -1;
			else return Left.MyToOpponent_SecondsToKill.CompareTo( Right.MyToOpponent_SecondsToKill );
		}
		/// <summary>
		/// Reverses the real kill times but still puts the -1 rows at the end.
		/// </summary>
		public static int CompareBy_MyToOpponent_SecondsToKill_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.MyToOpponent_SecondsToKill == Mat.NegativeOne && Right.MyToOpponent_SecondsToKill != Mat.NegativeOne ) return 1;
			else if ( Right.MyToOpponent_SecondsToKill == Mat.NegativeOne && Left.MyToOpponent_SecondsToKill != Mat.NegativeOne ) return -1;
			else return Right.MyToOpponent_SecondsToKill.CompareTo( Left.MyToOpponent_SecondsToKill );
		}

		/// <summary>
		/// Rows are grouped by the enum order of ResultType. Inside Loss rows, magnitudes are
		/// compared in reverse; inside other types, the larger magnitude comes later.
		/// </summary>
		public static int CompareBy_ResultType_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.ResultType != Right.ResultType ) return Left.ResultType.CompareTo( Right.ResultType );
			else if ( Left.ResultType == ReferenceComparisonResultType.Loss  ) return Right.ResultMagnitude.CompareTo( Left.ResultMagnitude );
			else return Left.ResultMagnitude.CompareTo( Right.ResultMagnitude );
		}
		/// <summary>
		/// This fully mirrors the ascending comparer: the type order is reversed, and so is the
		/// magnitude order inside each type, including Loss.
		/// </summary>
		public static int CompareBy_ResultType_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Right.ResultType != Left.ResultType ) return Right.ResultType.CompareTo( Left.ResultType );
			else if ( Left.ResultType == ReferenceComparisonResultType.Loss ) return Left.ResultMagnitude.CompareTo( Right.ResultMagnitude );
			else return Right.ResultMagnitude.CompareTo( Left.ResultMagnitude );
		}

		public static int CompareBy_OpponentToMy_Multiplier_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Left.OpponentToMy_Multiplier.CompareTo( Right.OpponentToMy_Multiplier );
		}
		public static int CompareBy_OpponentToMy_Multiplier_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Right.OpponentToMy_Multiplier.CompareTo( Left.OpponentToMy_Multiplier );
		}

		public static int CompareBy_OpponentToMy_ActualDamage_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Left.OpponentToMy_ActualDamage.CompareTo( Right.OpponentToMy_ActualDamage );
		}
		public static int CompareBy_OpponentToMy_ActualDamage_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			return Right.OpponentToMy_ActualDamage.CompareTo( Left.OpponentToMy_ActualDamage );
		}

		/// <summary>
		/// Same sentinel handling as my side's ShotsToKill: -1 stays last.
		/// </summary>
		public static int CompareBy_OpponentToMy_ShotsToKill_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.OpponentToMy_ShotsToKill == -1 && Right.OpponentToMy_ShotsToKill != -1 ) return 1;
			else if ( Right.OpponentToMy_ShotsToKill == -1 && Left.OpponentToMy_ShotsToKill != -1 ) return -1;
			else return Left.OpponentToMy_ShotsToKill.CompareTo( Right.OpponentToMy_ShotsToKill );
		}
		public static int CompareBy_OpponentToMy_ShotsToKill_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.OpponentToMy_ShotsToKill == -1 && Right.OpponentToMy_ShotsToKill != -1 ) return 1;
			else if ( Right.OpponentToMy_ShotsToKill == -1 && Left.OpponentToMy_ShotsToKill != -1 ) return -1;
			else return Right.OpponentToMy_ShotsToKill.CompareTo( Left.OpponentToMy_ShotsToKill );
		}

		/// <summary>
		/// Exact -1 kill times stay last whichever direction is chosen.
		/// </summary>
		public static int CompareBy_OpponentToMy_SecondsToKill_Ascending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.OpponentToMy_SecondsToKill == Mat.NegativeOne && Right.OpponentToMy_SecondsToKill != Mat.NegativeOne ) return 1;
			else if ( Right.OpponentToMy_SecondsToKill == Mat.NegativeOne && Left.OpponentToMy_SecondsToKill != Mat.NegativeOne ) return -1;
			else return Left.OpponentToMy_SecondsToKill.CompareTo( Right.OpponentToMy_SecondsToKill );
		}
		public static int CompareBy_OpponentToMy_SecondsToKill_Descending( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right ) {
			if ( Left.OpponentToMy_SecondsToKill == Mat.NegativeOne && Right.OpponentToMy_SecondsToKill != Mat.NegativeOne ) return 1;
			else if ( Right.OpponentToMy_SecondsToKill == Mat.NegativeOne && Left.OpponentToMy_SecondsToKill != Mat.NegativeOne ) return -1;
			else return Right.OpponentToMy_SecondsToKill.CompareTo( Left.OpponentToMy_SecondsToKill );
		}
	}
	#endregion

	#region StatsMilitary
	/// <summary>
	/// One row per player on the military tab. Every value is copied straight from the player's
	/// Stats when Create runs, so the row does not change if the stats change later.
	/// </summary>
	private struct StatsMilitaryLineItem
	{
		public PlayerType PlayerType;
		public string PlayerName;
		public int KillToLossRatio;
		public int TotalShipsKilled;
		public int TotalShipsLost;
		public int TotalShipsBuilt;
		public int PercentSurvivingShips;
		public int TotalShipsSold;
		public int TotalShipsGiven;
		public int TotalShipsReceived;
		public int TotalShipsReclaimed;

		public int MilitaryShipsBuilt;
		public int MilitaryShipsKilled;
		public int MilitaryShipsLost;

		public int DefensiveShipsBuilt;
		public int DefensiveShipsKilled;
		public int DefensiveShipsLost;

		public int EconomicShipsBuilt;
		public int EconomicShipsKilled;
		public int EconomicShipsLost;

		/// <summary>
		/// Player and Player.Stats must be non-null; every field is assigned, so the struct needs
		/// no other initialization.
		/// </summary>
		public static StatsMilitaryLineItem Create( Player Player ) {
			StatsMilitaryLineItem ToReturn;

			ToReturn.PlayerType = Player.Type;
			ToReturn.PlayerName = Player.Name;
			ToReturn.KillToLossRatio = Player.Stats.KillToLossRatio;
			ToReturn.TotalShipsKilled = Player.Stats.TotalShipsKilled;
			ToReturn.TotalShipsLost = Player.Stats.TotalShipsLost;
			ToReturn.TotalShipsBuilt = Player.Stats.TotalShipsBuilt;
			ToReturn.PercentSurvivingShips = Player.Stats.PercentSurvivingShips;
			ToReturn.TotalShipsSold = Player.Stats.TotalShipsSold;
			ToReturn.TotalShipsGiven = Player.Stats.TotalShipsGiven;
			ToReturn.TotalShipsReceived = Player.Stats.TotalShipsReceived;
			ToReturn.TotalShipsReclaimed = Player.Stats.TotalShipsReclaimed;

			ToReturn.MilitaryShipsBuilt = Player.Stats.MilitaryShipsBuilt;
			ToReturn.MilitaryShipsKilled = Player.Stats.MilitaryShipsKilled;
			ToReturn.MilitaryShipsLost = Player.Stats.MilitaryShipsLost;

			ToReturn.DefensiveShipsBuilt = Player.Stats.DefensiveShipsBuilt;
			ToReturn.DefensiveShipsKilled = Player.Stats.DefensiveShipsKilled;
			ToReturn.DefensiveShipsLost = Player.Stats.DefensiveShipsLost;

			ToReturn.EconomicShipsBuilt = Player.Stats.EconomicShipsBuilt;
			ToReturn.EconomicShipsKilled = Player.Stats.EconomicShipsKilled;
			ToReturn.EconomicShipsLost = Player.Stats.EconomicShipsLost;
			
			return ToReturn;
		}
	}
	#endregion

	#region StatsEconomy
	/// <summary>
	/// One row per player on the economy tab. Totals are held in long, and the net values are
	/// worked out here rather than read from Stats.
	/// </summary>
	private struct StatsEconomyLineItem
	{
		public PlayerType PlayerType;
		public string PlayerName;
		public long MetalGatheredTotal;
		public long MetalSpentTotal;
		public long MetalNet;
		public int BestMetalRate;
		public int LastMetalHarvesterCount;
		public long KnowledgeGathered;
		public long KnowledgeSpent;
		public long KnowledgeNet;
		public int BestKnowledgeRate;

		public static StatsEconomyLineItem Create( Player Player ) {
			StatsEconomyLineItem ToReturn;

			ToReturn.PlayerType = Player.Type;
			ToReturn.PlayerName = Player.Name;
			ToReturn.MetalGatheredTotal = Player.Stats.MetalGatheredTotal;
			ToReturn.MetalSpentTotal = Player.Stats.MetalSpentTotal;
			// Net is gathered minus spent, so it goes negative when spending is higher. For
			// example, 5000 gathered and 3200 spent gives 1800.
			ToReturn.MetalNet = Player.Stats.MetalGatheredTotal - Player.Stats.MetalSpentTotal;
			ToReturn.BestMetalRate = Player.Stats.BestMetalRate;
			// This count is read from the Player itself, not from its Stats.
			ToReturn.LastMetalHarvesterCount = Player.LastMetalHarvesterCount;
			ToReturn.KnowledgeGathered = Player.Stats.KnowledgeGathered;
			ToReturn.KnowledgeSpent = Player.Stats.KnowledgeSpent;
			// Worked out the same way as MetalNet, using knowledge gathered minus knowledge spent.
			ToReturn.KnowledgeNet = Player.Stats.KnowledgeGathered - Player.Stats.KnowledgeSpent;
			ToReturn.BestKnowledgeRate = Player.Stats.BestKnowledgeRate;

			return ToReturn;
		}
	}
	#endregion

	#region StatsTechnology
	/// <summary>
	/// One row per tech, with one unlock time for each player in the given array.
	/// </summary>
	private struct StatsTechnologyLineItem
	{
		public string TechName;
		public int[] TechUnlockTimes;

		public static StatsTechnologyLineItem Create( Tech Tech, Player[] PlayerArray ) {
			StatsTechnologyLineItem ToReturn;
			ToReturn.TechName = Tech.NameFull;
			// The array length matches the player array, but each slot is filled by the player's
			// Number, not by loop position. Each Number must therefore lie between 0 and the array
			// length minus 1. If two players share a Number, the later one overwrites the earlier.
			ToReturn.TechUnlockTimes = new int[PlayerArray.Length];
			for ( int i = 0; i < ToReturn.TechUnlockTimes.Length; i++ ) {
				Player p = PlayerArray[i];
				// A player with no recorded time for this tech gets -1 in their slot.
				if ( p.Stats.TechTimes.ContainsKey( Tech.Type ) )
					ToReturn.TechUnlockTimes[p.Number] = p.Stats.TechTimes[Tech.Type];
				else
					ToReturn.TechUnlockTimes[p.Number] = -1;
			}
			return ToReturn;
		}
	}
	#endregion

	#region StatsShipsByPlayer
	/// <summary>
	/// One row per unit type for a single player, holding that player's built, killed, lost and
	/// killed-by counts.
	/// </summary>
	private struct StatsShipsByPlayerLineItem
	{
		public string ObjectTypeName;
		public int Built;
		public int Killed;
		public int Lost;
		public int KilledBy;

		public static StatsShipsByPlayerLineItem Create( ForegroundUnitType UnitType, Player Player ) {
			StatsShipsByPlayerLineItem ToReturn;
			ToReturn.ObjectTypeName = UnitType.Immutable.TypeName;
			// Any unit type missing from a stats dictionary counts as 0, not as an error.
			if ( Player.Stats.ShipsBuilt.ContainsKey( UnitType.Immutable.Type ) ) ToReturn.Built = Player.Stats.ShipsBuilt[UnitType.Immutable.Type];
			else ToReturn.Built = 0;
			if ( Player.Stats.ShipsKilled.ContainsKey( UnitType.Immutable.Type ) ) ToReturn.Killed = Player.Stats.ShipsKilled[UnitType.Immutable.Type];
			else ToReturn.Killed = 0;
			if ( Player.Stats.ShipsLost.ContainsKey( UnitType.Immutable.Type ) ) ToReturn.Lost = Player.Stats.ShipsLost[UnitType.Immutable.Type];
			else ToReturn.Lost = 0;

			if ( Player.Stats.ShipsKilledBy.ContainsKey( UnitType.Immutable.Type ) ) ToReturn.KilledBy = Player.Stats.ShipsKilledBy[UnitType.Immutable.Type];
			else ToReturn.KilledBy = 0;

			return ToReturn;
		}
	}
	#endregion

	#region StatsTypesByPlayer
	/// <summary>
	/// This is a class rather than a struct, so a row held in a list can be updated in place by
	/// AddDataFrom and keep the new totals. Create sets every counter to zero, and the totals build
	/// up over later calls.
	/// </summary>
	private class StatsTypesByPlayerLineItem
	{
		public string ShipTypeName;
		public ShipType ShipType;
		public int Built;
		public int Killed;
		public int Lost;
		public int KilledBy;
		/// <summary>
		/// The display name comes from ShipTypeData, looked up by the integer value of the unit's
		/// ship type, not from the unit's own type name.
		/// </summary>
		public static StatsTypesByPlayerLineItem Create( ForegroundUnitType UnitType ) {
			StatsTypesByPlayerLineItem ToReturn = new StatsTypesByPlayerLineItem();
			ToReturn.ShipTypeName = ShipTypeData.Dictionary[(int)UnitType.Immutable.ShipType].Name;
			ToReturn.ShipType = UnitType.Immutable.ShipType;
			ToReturn.Built = 0;
			ToReturn.Killed = 0;
			ToReturn.Lost = 0;
			ToReturn.KilledBy = 0;

			return ToReturn;
		}

		/// <summary>
		/// Adds one player's counts for one unit type to the running totals. Calling it for several
		/// unit types of the same ship type, or for several players, sums them all. Types missing
		/// from a dictionary add nothing.
		/// </summary>
		public void AddDataFrom( ForegroundUnitType UnitType, Player Player ) {
			if ( Player.Stats.ShipsBuilt.ContainsKey( UnitType.Immutable.Type ) ) Built += Player.Stats.ShipsBuilt[UnitType.Immutable.Type];
			if ( Player.Stats.ShipsKilled.ContainsKey( UnitType.Immutable.Type ) ) Killed += Player.Stats.ShipsKilled[UnitType.Immutable.Type];
			if ( Player.Stats.ShipsLost.ContainsKey( UnitType.Immutable.Type ) ) Lost += Player.Stats.ShipsLost[UnitType.Immutable.Type];
			if ( Player.Stats.ShipsKilledBy.ContainsKey( UnitType.Immutable.Type ) ) KilledBy += Player.Stats.ShipsKilledBy[UnitType.Immutable.Type];
		}
	}
	#endregion
	#endregion
}
