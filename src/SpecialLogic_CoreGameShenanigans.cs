/*
 * Drives three per-second AI mechanics outside any one faction. Planets with enough waiting AI
 * threat fill a per-planet bank until it pays for a warp relay, and the bank drains when the
 * threat is low. For each of two AI players, a countdown starts when a homeworld post drops under
 * 75% health or its core post dies. When the countdown ends it fires an exo with a budget that
 * doubles each time. CheckForAlertsToAdd turns the same state into alert lines, and all timers,
 * budgets and banks are saved and loaded as comma-separated text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class SpecialLogic_CoreGameShenanigans
{
	public static SpecialLogic_CoreGameShenanigans Instance = new SpecialLogic_CoreGameShenanigans();
	/// <summary>
	/// Keyed by planet number; values are point totals compared against WARP_RELAY_COST.
	/// </summary>
	public readonly ZenmevelSparseLookup<int, FInt> CurrentAccumulatedPointsByPlanet = ZenmevelSparseLookup<int, FInt>.Create();
	private static readonly FInt HOMEWORLD_DEFENSE_EXO_CORE_POST_HEALTH_THRESHOLD = FInt.FromParts( 0, 750 );
	/// <summary>
	/// -1 means no exo is pending; otherwise the seconds left until the next homeworld defense exo.
	/// </summary>
	private int TimeUntilNextHomeworldDefenseExo_FirstPlayer = -1;
	private int TimeUntilNextHomeworldDefenseExo_SecondPlayer = -1;

	private const int StartingRawEventWaveSize = 20000;
	private const int MaximumAllowableRawEventWaveSize = 990000;

	/// <summary>
	/// Exo budget for each AI player; doubled after each exo and capped at
	/// MaximumAllowableRawEventWaveSize.
	/// </summary>
	private int NextRawEventWaveSize_FirstPlayer = StartingRawEventWaveSize;
	private int NextRawEventWaveSize_SecondPlayer = StartingRawEventWaveSize;

	/// <summary>
	/// Caps a planet's gain per second and is also its drain per second when the threat is too low.
	/// </summary>
	private const int BASE_MAX_GROWTH_PER_SECOND = 1000;

	private const int MINIMUM_STRENGTH_FOR_ANY_PROGRESS_AT_ALL = 500;

	/// <summary>
	/// At full growth of 1000 per second a relay takes 2400 seconds, or 40 minutes.
	/// </summary>
	private const int WARP_RELAY_COST = 2400000;

	private const int HOMEWORLD_DEFENSE_EXO_FIRST_TIMER = 600;
	private const int HOMEWORLD_DEFENSE_EXO_LATER_TIMER = 1800;

	private static readonly ZenmevelCharacterBuffer tempLogging_Buffer = new ZenmevelCharacterBuffer();

	private SpecialLogic_CoreGameShenanigans()
	{
	}

	public void PerformClearEntireGameLogic()
	{
		// The reset works by swapping the static Instance for a new object, so later calls must go
		// through Instance to see the fresh state.
		Instance = new SpecialLogic_CoreGameShenanigans();
		tempLogging_Buffer.Clear();
	}

	private const int CurrentSerializationVersion = 2;

	/// <summary>
	/// Writes the version, both timers, both budgets, the pair count, then key,rawValue for each
	/// planet; ReadStateFromString reads the same order.
	/// </summary>
	public void SerializeStateToStringBuilder(StringBuilder Builder)
	{
		Builder.Append(CurrentSerializationVersion);
		Builder.Append(',').Append(TimeUntilNextHomeworldDefenseExo_FirstPlayer);
		Builder.Append(',').Append(TimeUntilNextHomeworldDefenseExo_SecondPlayer);
		Builder.Append(',').Append(NextRawEventWaveSize_FirstPlayer);
		Builder.Append(',').Append(NextRawEventWaveSize_SecondPlayer);
		Builder.Append(',').Append(CurrentAccumulatedPointsByPlanet.GetPairCount());
		for (int i = 0; i < CurrentAccumulatedPointsByPlanet.GetPairCount(); i++)
		{
			ZenmevelSparseLookupPair<int, FInt> pair = CurrentAccumulatedPointsByPlanet.GetPairByIndex(i);
			Builder.Append(',').Append(pair.Key);
			Builder.Append(',').Append(pair.Value.RawValue);
		}
	}
	public void ReadStateFromString(string SerializedString)
	{
		string[] split = SerializedString.Split(',');
		int serializationVersion = System.Convert.ToInt32( split[ 0 ] );
		// Version 1 text goes straight from the version to the pair count, so the timers and
		// budgets keep their current values.
		int index = 1;
		if ( serializationVersion >= 2 )
		{
			TimeUntilNextHomeworldDefenseExo_FirstPlayer = System.Convert.ToInt32( split[ index++ ] );
			TimeUntilNextHomeworldDefenseExo_SecondPlayer = System.Convert.ToInt32( split[ index++ ] );
			NextRawEventWaveSize_FirstPlayer = System.Convert.ToInt32( split[ index++ ] );
			NextRawEventWaveSize_SecondPlayer = System.Convert.ToInt32( split[ index++ ] );
		}
		
		int count = System.Convert.ToInt32(split[index++]);
		for (int i = 0; i < count; i++)
		{
			int key = System.Convert.ToInt32(split[index++]);
			FInt value = FInt.Create(System.Convert.ToInt64(split[index++]), false);
			CurrentAccumulatedPointsByPlanet[key] = value;
		}
		
		if (NextRawEventWaveSize_FirstPlayer > MaximumAllowableRawEventWaveSize)
			NextRawEventWaveSize_FirstPlayer = MaximumAllowableRawEventWaveSize;
		if (NextRawEventWaveSize_SecondPlayer > MaximumAllowableRawEventWaveSize)
			NextRawEventWaveSize_SecondPlayer = MaximumAllowableRawEventWaveSize;
	}


	public void PerformPerGameSecondMainThreadLogic()
	{
		tempLogging_Buffer.Clear();

		if (Game.Instance.CurrentTutorial != null)
			return;

		CheckForWarpRelayConstruction();

		CheckForHomeworldDefenseExos( 8, ref TimeUntilNextHomeworldDefenseExo_FirstPlayer, ref NextRawEventWaveSize_FirstPlayer );
		CheckForHomeworldDefenseExos( 9, ref TimeUntilNextHomeworldDefenseExo_SecondPlayer, ref NextRawEventWaveSize_SecondPlayer );

		tempLogging_Buffer.Clear();
	}

	private void CheckForHomeworldDefenseExos( int PlayerNumber, ref int Timer, ref int NextExoBudget )
	{
		// These returns leave the timer unchanged; the cases below cancel it by setting -1.
		if ( Game.Instance.Options.AIMods[ 9 ] )
			return;

		if ( MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() )
		{
			Timer = -1;
			return;
		}

		Planet homeworld = Game.Instance.players[ PlayerNumber ].AIPlayerOnly_GetHomeworld();
		if ( homeworld == null || homeworld.OrbitalCommandStation == null || !homeworld.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation )
		{
			Timer = -1;
			return;
		}

		// A pending countdown of 600 ticks down to 0 over 600 seconds and then fires. Budgets then
		// grow 20000, 40000, 80000 and so on until the cap of 990000.
		if ( Timer >= 0 )
		{
			Timer--;
			if ( Timer <= 0 )
			{
				EventAttackLogic.Instance.TriggerQuickExo( NextExoBudget, false, homeworld );
				NextExoBudget *= 2;
				if ( NextExoBudget > MaximumAllowableRawEventWaveSize )
					NextExoBudget = MaximumAllowableRawEventWaveSize;

				Timer = HOMEWORLD_DEFENSE_EXO_LATER_TIMER;
			}
		}
		else
		{
			// With no countdown running, any qualifying post under 75% health starts one; for
			// example 700 of 1000 health gives 0.7.
			for ( int i = 0; i < homeworld.CommandPosts.Count; i++ )
			{
				ForegroundObject fg = homeworld.CommandPosts[ i ];
				if ( fg.UnitData.Immutable.TriggersExoOfThisBudgetOnDeathIfNonLazyAI <= 0 )
					continue;
				if ( fg.UnitData.MaxHealth <= 0 )
					continue;
				FInt healthFactor = (FInt)fg.Health / (FInt)fg.UnitData.MaxHealth;
				if (healthFactor >= HOMEWORLD_DEFENSE_EXO_CORE_POST_HEALTH_THRESHOLD)
					continue;
				Timer = HOMEWORLD_DEFENSE_EXO_FIRST_TIMER;
			}
		}
	}

	private void CheckForWarpRelayConstruction()
	{
		if (Game.Instance.GameSecond < 3600) 
			return; //wait an hour, not sure how much this is for balance but it seems reasonable to me
		if ( Game.Instance.Options.FirstAIPlayerPlots[ 11 ] <= 0 && Game.Instance.Options.SecondAIPlayerPlots[ 11 ] <= 0 )
			return;

		for ( int i = 0; i < Game.Instance.planets.Count; i++ )
		{
			Planet planet = Game.Instance.planets[ i ];
			if ( planet.IsObstacle || planet.IsOffroad )
				continue;
			// Low threat drains 1000 per second, floored at zero, and skips growth and purchase.
			if ( planet.LastWaitingAIThreatSim <= MINIMUM_STRENGTH_FOR_ANY_PROGRESS_AT_ALL )
			{
				CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] -= BASE_MAX_GROWTH_PER_SECOND;
				if ( CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] < Mat.Zero )
					CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] = Mat.Zero;
				continue;
			}
			// A planet that already has a relay keeps its bank at zero.
			if ( planet.FgWarpRelays.Count > 0 )
			{
				CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] = Mat.Zero;
				continue;
			}

			{
				FInt growth = planet.LastWaitingAIThreatSim;
				if ( growth > BASE_MAX_GROWTH_PER_SECOND )
					growth = (FInt)BASE_MAX_GROWTH_PER_SECOND;

				CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] += growth;
			}

			// Any points above the cost carry over toward the next relay.
			if ( CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] >= WARP_RELAY_COST )
			{
				CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] -= WARP_RELAY_COST;
				if ( Game.Instance.IsGameHostNonSim )
				{
					GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
					command.Fill( -1, 2206, 8, planet.PlanetNumber, Configuration.NonSimRandom.Next( 4000, 10000 ), Configuration.NonSimRandom.Next( 4000, 10000 ), -33 );
					Game.Instance.RequestGameCommand( command );
				}
			}
		}
	}

	public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
	{
		if ( Game.Instance.Options.FirstAIPlayerPlots[ 11 ] > 0 || Game.Instance.Options.SecondAIPlayerPlots[ 11 ] > 0 )
		{
			for ( int i = 0; i < Game.Instance.planets.Count; i++ )
			{
				Planet planet = Game.Instance.planets[ i ];
				if ( CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] <= 0 )
					continue;
				if(planet.LastWaitingAIThreatSim <= MINIMUM_STRENGTH_FOR_ANY_PROGRESS_AT_ALL)
					continue;
				if ( planet.FgWarpRelays.Count > 0 )
					continue;
				

				// 75 * 8000 * 2 = 1,200,000, exactly half of WARP_RELAY_COST.
				int minimumAccumulatedPointsForWarningSound = 75 * 8000 * 2;
				if ( CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] >= minimumAccumulatedPointsForWarningSound )
				{
					// Example: 1,800,000 * 100 / 2,400,000 = 75 percent.
					int percentToDone = ( CurrentAccumulatedPointsByPlanet[ planet.PlanetNumber ] * 100 / WARP_RELAY_COST ).IntValue;
					AlertList.Add( new IncomingWaveInfo(
						string.Format( Language.Current.GetValue( "WaitingAIThreatConstructingWarpRelay" ), percentToDone, planet.Name ),
						AlertsWindow.WARP_ME, planet ) );
				}
			}
		}

		CheckForHomeworldDefenseExoAlert( AlertList, 8, ref TimeUntilNextHomeworldDefenseExo_FirstPlayer );
		CheckForHomeworldDefenseExoAlert( AlertList, 9, ref TimeUntilNextHomeworldDefenseExo_SecondPlayer );
	}

	private void CheckForHomeworldDefenseExoAlert( List<IncomingWaveInfo> AlertList, int PlayerNumber, ref int Timer )
	{
		// Shows only while a countdown is running, with the seconds left shown as minutes.
		if ( Timer < 0 )
			return;
		if ( Game.Instance.CurrentTutorial != null )
			return;
		Planet homeworld = Game.Instance.players[ PlayerNumber ].AIPlayerOnly_GetHomeworld();
		if ( homeworld == null )
			return;
		AlertList.Add( new IncomingWaveInfo(
			string.Format( Language.Current.GetValue( "HomeworldDefenseExo" ), Configuration.ToMinutesString( Timer ), homeworld.Name ),
			AlertsWindow.WARP_ME, homeworld ) );
	}

	/// <summary>
	/// A core post death starts the 600-second countdown for the owning AI player only if none is
	/// running, so a pending exo is never pushed back.
	/// </summary>
	public void HandleDeathOfCorePost( Planet OnPlanet )
	{
		if ( OnPlanet == null )
			return;
		if ( OnPlanet.OrbitalCommandStation == null )
			return;
		if ( !OnPlanet.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation )
			return;
		if ( OnPlanet.OrbitalCommandStation.UnitData.Player.Number == 8 )
		{
			if (TimeUntilNextHomeworldDefenseExo_FirstPlayer < 0)
			{
				TimeUntilNextHomeworldDefenseExo_FirstPlayer = HOMEWORLD_DEFENSE_EXO_FIRST_TIMER;
			}
		}
		else if ( OnPlanet.OrbitalCommandStation.UnitData.Player.Number == 9 )
		{
			if (TimeUntilNextHomeworldDefenseExo_SecondPlayer < 0)
			{
				TimeUntilNextHomeworldDefenseExo_SecondPlayer = HOMEWORLD_DEFENSE_EXO_FIRST_TIMER;
			}
		}
	}
}
