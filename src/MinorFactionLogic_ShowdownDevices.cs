/*
 * Runs a timed sequence of enemy attacks that starts once every planet holding showdown devices is
 * held and has a finished orbital command station, and ends when the devices activate.
 * PerformPerGameSecondMainThreadLogic is called once per game second. It counts held device
 * planets, records journal milestones, and starts or resets the charging clock. After that, each
 * GetSecondsLeftUntil method measures its countdown from that clock, and any countdown that
 * reaches zero triggers its attack. CheckForAlertsToAdd reads the same countdowns to build alerts.
 * The state is three fields, saved and restored in a fixed order, and GetIsWarpGridShutDown
 * exposes the activated flag to other logic.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenmevel.Universal;
using UnityEngine;

public class MinorFactionLogic_ShowdownDevices
{
  /// <summary>
  /// Charging lasts 1800 seconds. The final CPA, the launch and activation all happen at that
  /// elapsed count.
  /// </summary>
  private const int NUMBER_OF_SECONDS_TO_FULLY_CHARGE = 30 * 60;
  /// <summary>
  /// Regular waves repeat on this 60-second interval.
  /// </summary>
  private const int NUMBER_OF_SECONDS_BETWWEEN_SHOWDOWN_SPAWNS = 60;

  /// <summary>
  /// Game second when the current uninterrupted charging run began. It is -1 while no run is
  /// active, and every countdown is measured from it.
  /// </summary>
  private int GameSecondDevicesStartedCharging = -1;

  /// <summary>
  /// Last game second on which spawn checks ran. It stops a second from running its checks twice,
  /// and it also skips the second on which charging begins.
  /// </summary>
  private int GameSecondLastCheckedForSpawn = -1;

  /// <summary>
  /// Set once charging completes. From then on the per-second logic exits early, so attacks stop
  /// and the state stays fixed until PerformClearEntireGameLogic resets it.
  /// </summary>
  private bool HaveActivatedDevices = false;

  private const int CurrentSerializationVersion = 1;
  private readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();

  /// <summary>
  /// Private constructor, so the static Instance is the only object of this class.
  /// </summary>
  private MinorFactionLogic_ShowdownDevices()
  {
  }

  /// <summary>
  /// Returns all three fields to their values for a new game, with no charge started and no
  /// activation.
  /// </summary>
  public void PerformClearEntireGameLogic()
  {
    GameSecondDevicesStartedCharging = -1;

    GameSecondLastCheckedForSpawn = -1;

    HaveActivatedDevices = false;
  }

  /// <summary>
  /// Writes the fields as comma-separated text in the order version, charge start, last check,
  /// activated flag. ReadStateFromString relies on this same order.
  /// </summary>
  public void SerializeStateToStringBuilder(StringBuilder Builder)
  {
    Builder.Append(CurrentSerializationVersion);
    Builder.Append(',').Append( GameSecondDevicesStartedCharging );

    Builder.Append(',').Append( GameSecondLastCheckedForSpawn );

    Builder.Append(',').Append( Configuration.WriteBool( HaveActivatedDevices ) );
  }

  public void ReadStateFromString(string SerializedString)
  {
    // Segment 0 holds the version and is skipped. The remaining segments are read in the order
    // SerializeStateToStringBuilder wrote them.
    string[] Segments = SerializedString.Split(Constants.CommaChar);
    int offset = 1; //first one is just the serialization version

    GameSecondDevicesStartedCharging = System.Convert.ToInt32( Segments[offset++] );

    GameSecondLastCheckedForSpawn = System.Convert.ToInt32( Segments[offset++] );

    HaveActivatedDevices = Configuration.ReadBool( Segments[offset++] );
  }

  /// <summary>
  /// Gets its result by first counting held and contested device planets, then starting or
  /// resetting the charging clock, then firing any attack whose countdown is zero on this second.
  /// </summary>
  public void PerformPerGameSecondMainThreadLogic()
  {
    // Nothing happens unless this expansion flag and this faction setting are both enabled.
    if ( !Game.Instance.Options.EnabledExpansions[5] )
      return;

    if ( Game.Instance.Options.AIMinorFactions[22] <= 0 )
      return;

    // Once the devices have activated, this method does nothing for the rest of the game.
    if ( HaveActivatedDevices )
      return;

    bool IsContested = false;

    int NumberOfDevicesFullyControlled = 0;


    for ( int PlanetIndex = 0; PlanetIndex < Game.Instance.planets.Count; PlanetIndex++ )
    {
      Planet CurrentPlanet = Game.Instance.planets[PlanetIndex];

      // Planets without showdown devices do not affect control or contest.
      if ( CurrentPlanet.FgShowdownDevices.Count <= 0 ) //no showdown devices on this planet
        continue;

      // A device planet counts as held only when its controlling player index is in 0..7 and its
      // orbital command station exists and has finished building. Any other device planet marks
      // the whole set as contested.
      if ( CurrentPlanet.ControllingPlayer >= 0 && CurrentPlanet.ControllingPlayer < 8
           && CurrentPlanet.OrbitalCommandStation != null
           && !CurrentPlanet.OrbitalCommandStation.IsSelfBuilding
           ) //orbital command station must exist and not be building
        NumberOfDevicesFullyControlled++;
      else
        IsContested = true;
    }

    // Each journal milestone is created at most once, because its existence is checked first. The
    // milestones depend only on the held count, so they still appear while other device planets
    // are contested.
    if ( NumberOfDevicesFullyControlled >= 1 &&
         !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ShowdownDevices_OneControlled ) )
    {
      JournalEntry.GenerateNewJournalEntry( JournalEntryType.ShowdownDevices_OneControlled );
    }

    if ( NumberOfDevicesFullyControlled >= 2 &&
         !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ShowdownDevices_TwoControlled ) )
    {
      JournalEntry.GenerateNewJournalEntry( JournalEntryType.ShowdownDevices_TwoControlled );
    }

    if ( NumberOfDevicesFullyControlled >= 3 &&
         !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ShowdownDevices_ThreeControlled ) )
    {
      JournalEntry.GenerateNewJournalEntry( JournalEntryType.ShowdownDevices_ThreeControlled );
    }

    // If no device planet is held, or any one is contested, the clock is cleared, so charging
    // restarts from zero once full control is regained.
    if ( NumberOfDevicesFullyControlled <= 0 || IsContested )
    {
      GameSecondDevicesStartedCharging = -1;

      GameSecondLastCheckedForSpawn = -1;
    }
    else
    {
      // On the first fully held second, the clock and the last-check second are both set to now.
      // The check below then returns on that same second, so spawn checks begin at elapsed second
      // 1.
      if ( GameSecondDevicesStartedCharging == -1 )
      {
        GameSecondDevicesStartedCharging = Game.Instance.GameSecond;

        GameSecondLastCheckedForSpawn = Game.Instance.GameSecond;
      }

      // Ensures the spawn logic runs at most once per game second.
      if ( GameSecondLastCheckedForSpawn >= Game.Instance.GameSecond )
        return;
      {
        bool JustActivated = false;


        // Counts seconds since charging began. Activation fires when this count reaches 1800.
        int SecondsSinceStartedCharging = Game.Instance.GameSecond - GameSecondDevicesStartedCharging;

        if ( !HaveActivatedDevices )
        {
          if ( SecondsSinceStartedCharging >= NUMBER_OF_SECONDS_TO_FULLY_CHARGE )
          {
            HaveActivatedDevices = true;

            // JustActivated forces every attack except the periodic CPA to fire on the activation
            // second, whatever its own countdown shows.
            JustActivated = true;
          }
        }


        //now, get data about everything we might do
        int SecondsLeftUntilWave = GetSecondsLeftUntilNextShowdownWave();
        int SecondsLeftUntilSmallExo = GetSecondsLeftUntilNextShowdownSmallExo();
        int SecondsLeftUntilCounterWave = GetSecondsLeftUntilNextShowdownCounterWave();
        int SecondsLeftUntilCPA = GetSecondsLeftUntilNextShowdownCPA();
        int SecondsLeftUntilLargeExo = GetSecondsLeftUntilNextShowdownLargeExo();
        int SecondsLeftUntilFinalCPA = GetSecondsLeftUntilNextShowdownFinalCPA();
        int SecondsLeftUntilSupermothershipLaunch = GetSecondsLeftUntilNextShowdownSupermothershipLaunch();

        // An attack fires only when its countdown is exactly 0. A negative value, such as the CPA
        // countdown after 20 minutes, never fires.
        bool LoadingUpWave = JustActivated || SecondsLeftUntilWave == 0;
        bool LoadingUpSmallExo = JustActivated || SecondsLeftUntilSmallExo == 0;
        bool LoadingUpCounterWave = JustActivated || SecondsLeftUntilCounterWave == 0;
        bool LoadingUpCPA = SecondsLeftUntilCPA == 0;
        bool LoadingUpLargeExo = JustActivated || SecondsLeftUntilLargeExo == 0;
        bool LoadingUpFinalCPA = JustActivated || SecondsLeftUntilFinalCPA == 0;
        bool LoadingSupermothershipLaunch = JustActivated || SecondsLeftUntilSupermothershipLaunch == 0;


        if ( LoadingUpWave
             || LoadingUpSmallExo
             || LoadingUpCounterWave
             || LoadingUpCPA
             || LoadingUpLargeExo
             || LoadingUpFinalCPA
             || LoadingSupermothershipLaunch
             )
        {
          // All spawn sizes below scale with this multiplier, which starts at 1 and grows with the
          // counted units and champions.
          FInt ScaledGolemMultiplier = GetSuperweaponBasedMultiplier();

          //we need a player to cause spawns
          Player SpawningPlayer = Game.Instance.players[8];

          // Uses the player at index 9 only when the player at index 8 does not send waves and the
          // player at index 9 does.
          if ( SpawningPlayer.AITypeData.DoesNotSendWaves && !Game.Instance.players[9].AITypeData.DoesNotSendWaves )
            SpawningPlayer = Game.Instance.players[9];

          int BountyToAdd = 400;

          if ( LoadingUpWave )
          {
            // Normal wave with no set target planet, arriving 30 seconds from now, at twice the
            // base wave strength times the multiplier. For example, with a multiplier of 1.5 it is
            // 3 times the base strength.
            WaveLogic.TriggerNormalWave( SpawningPlayer, ForegroundObjectType.None, -1, Game.Instance.GameSecond + 30, false, FInt.FromParts( 2, 0 ) * ScaledGolemMultiplier * SpawningPlayer.GetBaseWaveStrength( null ), false, BountyToAdd, Language.Current.GetValue( "ShowdownWave" ), WaveOverrideType.None );
          }

          if ( LoadingUpSmallExo )
          {
            // Small exo of 2500 times the multiplier, so 3750 with a multiplier of 1.5.
            EventAttackLogic.Instance.TriggerQuickExo( (2500 * ScaledGolemMultiplier).IntValue, false, null );
          }

          if ( LoadingUpCounterWave )
          {
            // The counter wave is skipped if no target planet is found. Otherwise it arrives in 3
            // minutes at one times the base strength times the multiplier.
            Planet TargetPlanet = WaveLogic.GetTargetPlanetForCounterWave( SpawningPlayer, 4 );

            if ( TargetPlanet != null )
            {
              int PlanetNumber = TargetPlanet.PlanetNumber;

              WaveLogic.TriggerNormalWave( SpawningPlayer, ForegroundObjectType.None, PlanetNumber, Game.Instance.GameSecond + (60*3), false, FInt.FromParts( 1, 0 ) * ScaledGolemMultiplier * SpawningPlayer.GetBaseWaveStrength( null ), true, BountyToAdd, Language.Current.GetValue( "ShowdownCounterWave" ), WaveOverrideType.None );
            }
          }

          if ( LoadingUpCPA )
          {
            // The periodic CPA and the final CPA use the same call and differ only in the last
            // flag.
            WaveLogic.TriggerCPA( SpawningPlayer, -1, Game.Instance.GameSecond + 1, string.Empty, true, false );
          }

          if ( LoadingUpLargeExo )
          {
            // Large exo of 12500 times the multiplier, five times the small exo.
            EventAttackLogic.Instance.TriggerQuickExo( (12500 * ScaledGolemMultiplier).IntValue, false, null );
          }

          if ( LoadingUpFinalCPA )
          {
            WaveLogic.TriggerCPA( SpawningPlayer, -1, Game.Instance.GameSecond + 1, string.Empty, true, true );
          }

          if ( LoadingSupermothershipLaunch )
          {
            // The voice line is sent only where IsGameHostNonSim is true. The attacks below are
            // sent regardless.
            if ( Game.Instance.IsGameHostNonSim )
              Game.Instance.SendAIVoiceCommand( AIVoiceCommand.ShowdownLaunch );

            // Subtracts 0.9 from the multiplier. With the base multiplier of 1 this gives 0.1, so
            // each launch attack is 25000 × 0.1 = 2500.
            FInt ScaledCasterMultiplier = ScaledGolemMultiplier - FInt.FromParts( 0, 900 ); //they don't use their superweapons at all... 

            // Both player indexes 8 and 9 launch, one attack from each of their home command
            // stations that is not being removed, is flagged as an AI home station, and sits on a
            // planet.
            for ( int i = 8; i <= 9; i++ )
            {
              Player ASpawningPlayer = Game.Instance.players[i];
              for ( int j = 0; j < ASpawningPlayer.CommandStationsHome.Count; j++ )
              {
                ForegroundObject HomeCommandStation = ASpawningPlayer.CommandStationsHome[j];
                if ( HomeCommandStation.ToBeRemoved 
                     || !HomeCommandStation.UnitData.Immutable.IsAIHomeCommandStation 
                     || HomeCommandStation.CurrentPlanet == null )
                  continue;
                
                // The target list is rebuilt for each station. If GetHumanHomeCommandStation
                // returns null, that station sends nothing.
                List<ForegroundObject> AddedObjects = new List<ForegroundObject>();
                ForegroundObject HumanHomeCommandStation = EventAttackLogic.Instance.GetHumanHomeCommandStation();
                if ( HumanHomeCommandStation != null )
                  AddedObjects.Add( HumanHomeCommandStation );

                // Each attack starts from the planet of its station and targets only the home
                // station found above.
                if ( AddedObjects.Count > 0 )
                  EventAttackLogic.Instance.SendEventAttack( AddedObjects, ( 25000 * ScaledCasterMultiplier ).IntValue, false, null, ArmadaCoordinationType.CoordinateAgainstAllTargets, EventAttackCompositionType.Normal, Game.Instance.GameRandomSim, HomeCommandStation.CurrentPlanet );
              }
            }
          }
        }


        // Records this second so the check at the top of this block does not run again on the same
        // second.
        GameSecondLastCheckedForSpawn = Game.Instance.GameSecond;
      }
    }
  }

  /// <summary>
  /// Builds the spawn multiplier additively: it starts at 1, then adds a term for each enabled
  /// faction group and a term for champions. Each unit group's term is capped.
  /// </summary>
  private FInt GetSuperweaponBasedMultiplier()
  {
    FInt ScaledGolemMultiplier = Mat.One;

    // Adds the Fallen Spire multiplier only when that faction setting is enabled.
    if ( Game.Instance.Options.AIMinorFactions[10] > 0 )
      ScaledGolemMultiplier += SpecialLogic_FallenSpire.Instance.GetSuperweaponMultiplierBasedOnCurrentState();

    if ( Game.Instance.Options.AIMinorFactions[12] > 0
         || Game.Instance.Options.AIMinorFactions[13] > 0
         || Game.Instance.Options.AIMinorFactions[14] > 0
         )
    {
      // Each listed golem owned by players 0 through 7 adds 0.125, capped at 0.5. For example, 3
      // golems add 0.375 and 5 golems add 0.5.
      FInt GolemCureCounts = Mat.Zero;
      for ( int i = 0; i < 8; i++ )
      {
        Player APlayer = Game.Instance.players[i];

        //golems
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.ArmoredGolem ) * (FInt.FromParts(0,125));
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.ArtilleryGolem ) * (FInt.FromParts(0, 125));
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.BlackWidowGolem ) * (FInt.FromParts(0, 125));
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.RegeneratorGolem ) * (FInt.FromParts(0, 125));
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.HiveGolem ) * (FInt.FromParts(0, 125));
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.CursedGolem ) * (FInt.FromParts(0, 125));
      }
      if ( GolemCureCounts > FInt.FromParts( 0, 500 ) )
        GolemCureCounts = FInt.FromParts( 0, 500 );
      ScaledGolemMultiplier += GolemCureCounts;
    }

    if ( Game.Instance.Options.AIMinorFactions[18] > 0
         || Game.Instance.Options.AIMinorFactions[19] > 0
         || Game.Instance.Options.AIMinorFactions[20] > 0
         )
    {
      // Each botnet golem owned by players 0 through 7 adds 0.25, and the total is capped at 0.25,
      // so one such unit already reaches the cap.
      FInt GolemCureCounts = Mat.Zero;
      for ( int i = 0; i < 8; i++ )
      {
        Player APlayer = Game.Instance.players[i];

        //botnet
        GolemCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.BotnetGolem ) * ( FInt.FromParts( 0, 250 ) );
      }
      if ( GolemCureCounts > FInt.FromParts( 0, 250 ) )
        GolemCureCounts = FInt.FromParts( 0, 250 );
      ScaledGolemMultiplier += GolemCureCounts;
    }

    if ( Game.Instance.Options.AIMinorFactions[15] > 0
         || Game.Instance.Options.AIMinorFactions[16] > 0
         || Game.Instance.Options.AIMinorFactions[17] > 0
         )
    {
      // Each listed spirecraft unit owned by players 0 through 7 adds 0.075, capped at 1.75. The
      // cap is reached at 24 units, since 23 give 1.725.
      FInt SpirecraftCureCounts = Mat.Zero;
      for ( int i = 0; i < 8; i++ )
      {
        Player APlayer = Game.Instance.players[i];

        //spirecraft
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftAttritioner ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftattritioner
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftAttritionerII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftattritionerii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftAttritionerIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftattritioneriii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftAttritionerIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftattritioneriv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftAttritionerV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftattritionerv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftImplosion ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftimplosion
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftImplosionII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftimplosionii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftImplosionIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftimplosioniii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftImplosionIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftimplosioniv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftImplosionV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftimplosionv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftIon ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftion
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftIonII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftionii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftIonIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftioniii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftIonIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftioniv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftIonV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftionv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftJumpship ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftjumpship
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftJumpshipII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftjumpshipii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftJumpshipIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftjumpshipiii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftJumpshipIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftjumpshipiv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftJumpshipV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftjumpshipv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftMartyr ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftmartyr
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftMartyrII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftmartyrii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftMartyrIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftmartyriii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftMartyrIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftmartyriv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftMartyrV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftmartyrv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftPenetrator ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftpenetrator
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftPenetratorII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftpenetratorii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftPenetratorIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftpenetratoriii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftPenetratorIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftpenetratoriv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftPenetratorV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftpenetratorv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftRam ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftram
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftRamII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftramii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftRamIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftramiii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftRamIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftramiv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftRamV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftramv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftScout ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftscout
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftScoutII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftscoutii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftScoutIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftscoutiii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftScoutIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftscoutiv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftScoutV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftscoutv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftShieldBearer ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftshieldbearer
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftShieldBearerII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftshieldbearerii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftShieldBearerIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftshieldbeareriii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftShieldBearerIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftshieldbeareriv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftShieldBearerV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftshieldbearerv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftSiegeTower ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftsiegetower
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftSiegeTowerII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftsiegetowerii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftSiegeTowerIII ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftsiegetoweriii
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftSiegeTowerIV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftsiegetoweriv
        SpirecraftCureCounts += APlayer.GetUnitTypeCount( ForegroundObjectType.SpirecraftSiegeTowerV ) * ( FInt.FromParts( 0, 75 ) );//world.unitdata unitname spirecraftsiegetowerv
      }
      if ( SpirecraftCureCounts > FInt.FromParts( 1, 750 ) )
        SpirecraftCureCounts = FInt.FromParts( 1, 750 );
      ScaledGolemMultiplier += SpirecraftCureCounts;
    }

    // Adds the champion count times the highest unlocked mark times 0.032. For example, 2
    // champions with a highest mark of 5 add 0.32.
    int NumChampionBounties = OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame();

    if ( NumChampionBounties > 0 )
      ScaledGolemMultiplier += ( NumChampionBounties ) * (OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked()) * (FInt.FromParts( 0, 32 )); //3.2% per challenger mark, in effect

    return ScaledGolemMultiplier;
  }

  /// <summary>
  /// Counts down from 1800 to 0 at activation and goes negative afterwards. The final CPA countdown
  /// below uses the same calculation.
  /// </summary>
  private int GetSecondsLeftUntilNextShowdownSupermothershipLaunch()
  {
    int SecondsSinceStartedCharging = Game.Instance.GameSecond - GameSecondDevicesStartedCharging;
    int SecondsNeeded = NUMBER_OF_SECONDS_TO_FULLY_CHARGE;

    return SecondsNeeded - SecondsSinceStartedCharging;
  }

  private int GetSecondsLeftUntilNextShowdownFinalCPA()
  {
    int SecondsSinceStartedCharging = Game.Instance.GameSecond - GameSecondDevicesStartedCharging;
    int SecondsNeeded = NUMBER_OF_SECONDS_TO_FULLY_CHARGE;

    return SecondsNeeded - SecondsSinceStartedCharging;
  }

  /// <summary>
  /// Repeats every 15 minutes, giving 0 at elapsed 900 and 1800.
  /// </summary>
  private int GetSecondsLeftUntilNextShowdownLargeExo()
  {
    return Helper_GetSecondsUntil(15*60, false);
  }

  /// <summary>
  /// Returns the seconds until the next multiple of interval after the charge start, or 0 on a
  /// multiple. For example, with interval 60, elapsed 45 gives 15 and elapsed 120 gives 0. Elapsed
  /// 0 gives the full interval unless shouldTriggerOnFirstChargingSecond is set, in which case it
  /// gives 0.
  /// </summary>
  private int Helper_GetSecondsUntil(int interval, bool shouldTriggerOnFirstChargingSecond)
  {
    int SecondsSinceStartedCharging = Game.Instance.GameSecond - GameSecondDevicesStartedCharging;

    if ( shouldTriggerOnFirstChargingSecond && SecondsSinceStartedCharging == 0 )
      return 0;

    int RemainderSeconds = SecondsSinceStartedCharging % interval;

    // The check on elapsed being above 0 keeps elapsed 0 from counting as a multiple. That case is
    // left to the flag above.
    if ( SecondsSinceStartedCharging > 0 && RemainderSeconds == 0 )
      return 0;

    return interval - RemainderSeconds;
  }

  private int GetSecondsLeftUntilNextShowdownCPA()
  {
    // After 1200 seconds this returns -1, so CPAs fire only at elapsed 600 and 1200. At exactly
    // 1200 the check is still false, and the helper returns 0.
    int SecondsSinceStartedCharging = Game.Instance.GameSecond - GameSecondDevicesStartedCharging;

    if ( SecondsSinceStartedCharging > 20 * 60 )
      return -1;

    return Helper_GetSecondsUntil(10 * 60, false);
  }

  private int GetSecondsLeftUntilNextShowdownCounterWave()
  {
    return Helper_GetSecondsUntil(5 * 60, false);
  }

  private int GetSecondsLeftUntilNextShowdownSmallExo()
  {
    // Every 150 seconds. This is the only countdown that also reads 0 on the first charging
    // second, which the alerts can show.
    return Helper_GetSecondsUntil(150, true);
  }

  private int GetSecondsLeftUntilNextShowdownWave()
  {
    return Helper_GetSecondsUntil(NUMBER_OF_SECONDS_BETWWEEN_SHOWDOWN_SPAWNS, false);
  }

  /// <summary>
  /// Adds nothing while the clock is cleared. After activation, and while the game is not over, it
  /// adds one activation alert. Otherwise it passes each countdown to Helper_CheckForAlert.
  /// </summary>
  public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
  {
    if ( GameSecondDevicesStartedCharging == -1 )
      return;

    if (HaveActivatedDevices)
    {
      if ( !Game.Instance.IsGameOver )
      {
        AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("HaveActivatedShowdownDevices"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
      }
    }
    else
    {
      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownWave(), "ShowdownDevice_WaveIn", AlertsWindow.WARP_ME, false );

      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownSmallExo(), "ShowdownDevice_SmallExoIn", AlertsWindow.WARP_ME, false );

      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownCounterWave(), "ShowdownDevice_CounterWaveIn", AlertsWindow.WARP_ME, false );

      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownCPA(), "ShowdownDevice_CPAIn", AlertsWindow.WARP_ME, false );

      // The large exo, final CPA and launch use the presence alert colour, and the other
      // countdowns use the warp colour. Only the launch is shown for any positive countdown.
      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownLargeExo(), "ShowdownDevice_LargeExoIn", AlertsWindow.PRESENCE_ALERTS, false );

      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownFinalCPA(), "ShowdownDevice_FinalCPAIn", AlertsWindow.PRESENCE_ALERTS, false );

      Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextShowdownSupermothershipLaunch(), "ShowdownDevice_SupermothershipLaunchIn", AlertsWindow.PRESENCE_ALERTS, true );
    }
  }

  /// <summary>
  /// Skips negative countdowns, such as the CPA after 20 minutes. It also skips countdowns above
  /// 300 seconds unless AlwaysShowIfPositive is set. A countdown of 0 is still shown.
  /// </summary>
  private static void Helper_CheckForAlert( List<IncomingWaveInfo> AlertList, int secondsLeftUntilNextShowdownWave, string locaKey, Color AlertColor, bool AlwaysShowIfPositive )
  {
    if ( secondsLeftUntilNextShowdownWave < 0 )
      return;

    if ( secondsLeftUntilNextShowdownWave > 5 * 60 && !AlwaysShowIfPositive )
      return; //don't show alert until within 5 minutes

    AlertList.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( locaKey ), Configuration.ToMinutesString( secondsLeftUntilNextShowdownWave ) ), AlertColor, Game.Instance.LocalCurrentPlanetNonSim ) );
  }


  /// <summary>
  /// Returns true once the devices have activated. Spirecraft attacks stop checking from that
  /// point.
  /// </summary>
  public bool GetIsWarpGridShutDown()
  {
    return HaveActivatedDevices;
  }


  /// <summary>
  /// The single shared instance that the other logic calls.
  /// </summary>
  public static MinorFactionLogic_ShowdownDevices Instance = new MinorFactionLogic_ShowdownDevices();
}
