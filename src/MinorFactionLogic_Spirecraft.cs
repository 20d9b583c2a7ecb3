/*
 * Builds up a counter each minute by the enemy's effective AI progression, and sends a spirecraft
 * event attack when the counter passes a threshold or when CPA synchronisation applies. Each
 * attack grows the threshold by a quarter, up to a cap. The counter and threshold are saved and
 * restored, and CheckForAlertsToAdd turns them into a progress or sync alert. The logic stops once
 * the showdown devices activate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenmevel.Universal;
using UnityEngine;

public class MinorFactionLogic_Spirecraft
{
  public static MinorFactionLogic_Spirecraft Instance = new MinorFactionLogic_Spirecraft();

  /// <summary>
  /// The first threshold is 26000, and MaximumAllowableRawEventWaveSize caps the threshold at
  /// 110000.
  /// </summary>
  private const int StartingRawEventWaveSize = 4 * 6500;
  private const int MaximumAllowableRawEventWaveSize = 5 * 22000;


  private int AccumulatedEventWaveCounter = 0;

  private int NextRawEventWaveSize = StartingRawEventWaveSize;

  private const int CurrentSerializationVersion = 1;

  private MinorFactionLogic_Spirecraft()
  {
  }

  public void PerformClearEntireGameLogic()
  {
    AccumulatedEventWaveCounter = 0;
    NextRawEventWaveSize = StartingRawEventWaveSize;
  }

  public void SerializeStateToStringBuilder(StringBuilder Builder)
  {
    Builder.Append( CurrentSerializationVersion );
    Builder.Append( ',' ).Append( AccumulatedEventWaveCounter );
    Builder.Append( ',' ).Append( NextRawEventWaveSize );
  }

  /// <summary>
  /// Reads segments 0 to 2 in the order they are written. It then clamps the threshold to the cap
  /// and keeps the counter below the threshold, so a loaded state cannot fire at once from an
  /// oversized counter.
  /// </summary>
  public void ReadStateFromString( string SerializedString )
  {
    string[] Segments = SerializedString.Split( Constants.CommaChar );

    int SerializationVersion = System.Convert.ToInt32( Segments[0] );

    AccumulatedEventWaveCounter = System.Convert.ToInt32( Segments[1] );
    NextRawEventWaveSize = System.Convert.ToInt32( Segments[2] );

    if ( NextRawEventWaveSize > MaximumAllowableRawEventWaveSize )
      NextRawEventWaveSize = MaximumAllowableRawEventWaveSize;

    if ( AccumulatedEventWaveCounter >= NextRawEventWaveSize )
      AccumulatedEventWaveCounter = NextRawEventWaveSize - 1;
  }

  public void PerformPerGameSecondMainThreadLogic()
  {
    if ( !Game.Instance.Options.EnabledExpansions[3] )
      return;

    if ( Game.Instance.Options.AIMinorFactions[17] <= 0 )
      return;

    // Nothing accumulates or fires during the first 120 game seconds.
    if ( Game.Instance.GameSecond < ( 2 * 60 ) )
      return;

    if ( MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() )
      return;

    // The counter grows once per game minute, on the second where GameSecond mod 60 is 22. It
    // grows by the effective AI progression of the player at index 8, raised to the minimum for
    // that player's difficulty. For example, a value of 100 at the 26000 threshold needs 261 such
    // minutes to pass it.
    if ( Game.Instance.GameSecond % 60 == 22 )
    {
      Player AIPlayer = Game.Instance.players[8];

      int EffectiveAIP = AIPlayer.AIProgressionLevelEffective;

      int MinimumEffectiveAIP = MinorFactionLogic_BrokenGolems.GetMinimumEffectiveAIPForGolemOrSpirecraftExo(AIPlayer.AIDifficulty);

      if ( EffectiveAIP < MinimumEffectiveAIP )
        EffectiveAIP = MinimumEffectiveAIP;

      int IntervalExo = ((FInt)EffectiveAIP * FInt.FromParts( 1, 0 )).IntValue;


      AccumulatedEventWaveCounter += IntervalExo;
    }

    bool IsSynchronizingWithCPA = MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA( true, AccumulatedEventWaveCounter, NextRawEventWaveSize );

    // Fires when the counter strictly exceeds the threshold, or whenever
    // CalculateIsSynchronizingWithCPA returns true, even with a small counter.
    if ( AccumulatedEventWaveCounter > NextRawEventWaveSize || IsSynchronizingWithCPA )
    {
      List<ForegroundObject> AddedObjects = new List<ForegroundObject>();
      EventAttackCompositionType TypeToUse;
      // A draw of 0 or 1 out of 0..9 (a 20% chance) picks a LeadShipHeavy attack. Any other draw
      // picks a Normal attack, and the two types use different arguments to
      // GetSomeHumanIrreplaceables.
      switch ( Game.Instance.GameRandomSim.Next( 0, 10 ) )
      {
        case 0:
        case 1:
          TypeToUse = EventAttackCompositionType.LeadShipHeavy;
          if ( AddedObjects.Count <= 0 || Game.Instance.GameRandomSim.NextBool() )
            EventAttackLogic.Instance.GetSomeHumanIrreplaceables( 50, 1, true, AddedObjects, Game.Instance.GameRandomSim );
          break;
        default:
          TypeToUse = EventAttackCompositionType.Normal;
          if ( AddedObjects.Count <= 0 || Game.Instance.GameRandomSim.NextBool() )
            EventAttackLogic.Instance.GetSomeHumanIrreplaceables( 40, 2, true, AddedObjects, Game.Instance.GameRandomSim );
          break;
      }

      // Normal attacks always add the home command station and further command stations.
      // LeadShipHeavy attacks add them only when no target was found.
      if ( AddedObjects.Count <= 0 || TypeToUse == EventAttackCompositionType.Normal )
      {
        ForegroundObject HumanHomeCommandStation = EventAttackLogic.Instance.GetHumanHomeCommandStation();

        if ( HumanHomeCommandStation != null )
        {
          AddedObjects.Add( HumanHomeCommandStation );
        }
      }

      if ( AddedObjects.Count <= 0 || TypeToUse == EventAttackCompositionType.Normal )
        EventAttackLogic.Instance.GetSomeNormalHumanCommandStations( 10, 2, AddedObjects, Game.Instance.GameRandomSim );

      if ( AddedObjects.Count > 0 )
      {
        // The counter drops by the larger of the threshold and the counter, so it can go negative.
        // For example, a sync fire at 10000 against 26000 leaves -16000.
        int sizeLevel = Math.Max( NextRawEventWaveSize, AccumulatedEventWaveCounter );
        AccumulatedEventWaveCounter -= sizeLevel;
        // Setting 4 and any value outside 1..10 keep the size unchanged. For example, 26000
        // becomes 6500 at setting 1 and 156000 at setting 10.
        switch ( Game.Instance.Options.AIMinorFactions[17] )
        {
          case 1:
            sizeLevel = sizeLevel / 4;
            break;
          case 2:
            sizeLevel = sizeLevel / 2;
            break;
          case 3:
            sizeLevel = sizeLevel * 3 / 4;
            break;
          case 4:
            break;
          case 5:
            sizeLevel = sizeLevel * 3 / 2;
            break;
          case 6:
            sizeLevel = sizeLevel * 2;
            break;
          case 7:
            sizeLevel = sizeLevel * 3;
            break;
          case 8:
            sizeLevel = sizeLevel * 4;
            break;
          case 9:
            sizeLevel = sizeLevel * 5;
            break;
          case 10:
            sizeLevel = sizeLevel * 6;
            break;
        }
        EventAttackLogic.Instance.SendEventAttack( AddedObjects, sizeLevel, false, null, ArmadaCoordinationType.CoordinateAgainstAllTargets, TypeToUse, Game.Instance.GameRandomSim, null );
      }

      // The threshold grows by 1.25 after every fire, even when no targets were found, for example
      // from 26000 to 32500. It is capped at 110000.
      NextRawEventWaveSize = ( (FInt)NextRawEventWaveSize * FInt.FromParts( 1, 250 ) ).IntValue;
      if ( NextRawEventWaveSize > MaximumAllowableRawEventWaveSize )
        NextRawEventWaveSize = MaximumAllowableRawEventWaveSize;
    }
  }

  public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
  {
    bool IsSynchronizingWithCPA = MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA( false, AccumulatedEventWaveCounter, NextRawEventWaveSize );

    if ( IsSynchronizingWithCPA )
    {
      int SecondsLeft = MinorFactionLogic_BrokenGolems.Instance.SynchronizingWithCPATargetGameSecond - Game.Instance.GameSecond;
      AlertList.Add( new IncomingWaveInfo( Language.Current.GetValue( "IncomingEventAttackSyncCPA" ) + " " + Configuration.ToMinutesString( SecondsLeft > 0 ? SecondsLeft : 0 ) + Language.Current.GetValue( "IncomingEventAttack_SpirecraftRelated" ), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim ) );
    }
    else
    {
      // Without sync, the alert appears once the counter reaches half the threshold. The percent
      // uses integer division, so 19500 of 26000 shows 75%.
      int ThresholdToShow = ( NextRawEventWaveSize >> 1 );
      bool CanShow = AccumulatedEventWaveCounter >= ThresholdToShow;

      if ( CanShow )
      {
        int PercentThreshold = AccumulatedEventWaveCounter * 100 / NextRawEventWaveSize;

        AlertList.Add( new IncomingWaveInfo( Language.Current.GetValue( "IncomingEventAttack" ) + " (" + PercentThreshold + "%)" + Language.Current.GetValue("IncomingEventAttack_SpirecraftRelated"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim ) );
      }
    }
  }
}
