/*
 * Runs the nomad-planet minor faction once per game second: it finds an active beacon on a
 * non-nomad planet, drifts every nomad planet either toward that beacon or sideways around the
 * galactic center, and destroys the beacon planet when a nomad comes within range. Separately, it
 * re-links nomad planets on a long timer and, while a beacon is active, fills an accumulator that
 * triggers an exo attack whenever it reaches its threshold. The move and relink timestamps and the
 * accumulator live on the singleton and are saved and loaded, so save data must follow the field
 * order written by SerializeStateToStringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmevel.Universal;
using Zenmevel.HappyFunTimes;
using Zenmevel.Universal.ExtraExtensions;

public class MinorFactionLogic_NomadPlanets
{
    /// <summary>
    /// Move interval in game seconds; with an active beacon it is divided by 4, giving 10.
    /// </summary>
    const int NUMBER_OF_SECONDS_PER_MOVE = 40;
    const int NUMBER_OF_SECONDS_PER_RELINK = 1200;
    /// <summary>
    /// An exo fires once the accumulator reaches this; at 500 per second that takes 60 seconds, at
    /// 3000 per second 10 seconds.
    /// </summary>
    const int ACCUMULATION_PER_EXO = 30000;
    const int DESTRUCTION_RANGE = 10;

    /// <summary>
    /// Starting at -1 makes the first move fire at GameSecond 40, because -1 &lt; 40 - 40 is the
    /// first true comparison.
    /// </summary>
    int GameSecondLastCheckedForMove = -1;
    int GameSecondLastCheckedForRelink = -1;

    int AccumulationTowardsNextExo = 0;
    /// <summary>
    /// Zero means accumulation is paused, which GetSecondsLeftUntilNextExo turns into 99999 so no
    /// alert is shown.
    /// </summary>
    int LastAccumulationStep = 0;

    private MinorFactionLogic_NomadPlanets() { }
    public static MinorFactionLogic_NomadPlanets Instance = new MinorFactionLogic_NomadPlanets();
    /// <summary>
    /// Resets fields in place instead of replacing Instance, so existing references to the
    /// singleton stay valid.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        GameSecondLastCheckedForMove = -1;
        GameSecondLastCheckedForRelink = -1;
        NeedToUpdateAIThreadOnWormholeGrid = false;
        AccumulationTowardsNextExo = 0;
        LastAccumulationStep = 0;
    }
    #region SaveAndLoad
    const int CurrentSerializationVersion = 2;
    readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();
    public void SerializeStateToStringBuilder( StringBuilder Builder )
    {
        Builder.Append( CurrentSerializationVersion );
        Builder.Append( ',' ).Append( GameSecondLastCheckedForMove );
        Builder.Append( ',' ).Append( GameSecondLastCheckedForRelink );
        Builder.Append( ',' ).Append( AccumulationTowardsNextExo );
        Builder.Append( ',' ).Append( LastAccumulationStep );
    }
    /// <summary>
    /// Reads fields in the same order they are written; a string with fewer fields than its version
    /// implies will throw on the array index.
    /// </summary>
    public void ReadStateFromString( string SerializedString )
    {
        string[] split = SerializedString.Split( ',' );
        int fileFormatVersion = Convert.ToInt32( split[0] );
        int index = 1;

        GameSecondLastCheckedForMove = Convert.ToInt32( split[index++] );
        GameSecondLastCheckedForRelink = Convert.ToInt32( split[index++] );

        // Version 1 strings leave the accumulation fields at whatever values they already held.
        if ( fileFormatVersion >= 2 ) //2 is the first version with these items
        {
            AccumulationTowardsNextExo = Convert.ToInt32( split[index++] );
            LastAccumulationStep = Convert.ToInt32( split[index++] );
        }
    }
    #endregion SaveAndLoad

    public bool NeedToUpdateAIThreadOnWormholeGrid = false;

    public void PerformPerGameSecondMainThreadLogic()
    {
        if ( !Game.Instance.Options.EnabledExpansions[6] )
            return;
        if ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NomadPlanets] <= 0 )
            return;

        // Adds the start journal entry only once, on the first tick where the faction is enabled.
        if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.NomadPlanets_Start ) )
            JournalEntry.GenerateNewJournalEntry( JournalEntryType.NomadPlanets_Start, -1 );

        Planet planetWithBeacon = null;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            Planet p = Game.Instance.planets[i];
            // Only beacons on planets held by a non-AI command station produce the captured or
            // activated journal entries, based on the type of the first beacon.
            if ( p.OrbitalCommandStation != null &&
                p.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI &&
                p.FgNomadBeacons.Count > 0 )
            {
                switch ( p.FgNomadBeacons[0].UnitData.Immutable.Type )
                {
                    case ForegroundObjectType.NomadBeaconBroken:
                        if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.NomadPlanets_BeaconCaptured ) )
                            JournalEntry.GenerateNewJournalEntry( JournalEntryType.NomadPlanets_BeaconCaptured, -1 );
                        break;
                    case ForegroundObjectType.NomadBeacon:
                        if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.NomadPlanets_BeaconActivated ) )
                            JournalEntry.GenerateNewJournalEntry( JournalEntryType.NomadPlanets_BeaconActivated, -1 );
                        break;
                }
            }

            // Nomad planets are skipped from here on, so a beacon sitting on a nomad planet never
            // becomes the homing target.
            if ( p.IsNomad ) continue;

            for ( int j = 0; j < p.FgNomadBeacons.Count; j++ )
            {
                ForegroundObject object_beacon = p.FgNomadBeacons[j];
                // Broken beacons are ignored; only a fully active beacon pulls nomads and drives
                // exos.
                if ( object_beacon.UnitData.Immutable.Type != ForegroundObjectType.NomadBeacon ) continue;

                planetWithBeacon = p;
                break;
            }
            // Stops at the first matching planet, so with several active beacons only the
            // lowest-indexed planet counts.
            if ( planetWithBeacon != null )
            {
                //don't do more searching, since we found it
                break;
            }
        }

        int timeCheckMoveDelay = NUMBER_OF_SECONDS_PER_MOVE;
        if ( planetWithBeacon != null ) //4x speed increase
            timeCheckMoveDelay = ( timeCheckMoveDelay / 4 );
        // The strict comparison means that after a move at second 100 with a delay of 10, the next
        // move happens at second 111.
        if ( GameSecondLastCheckedForMove < Game.Instance.GameSecond - timeCheckMoveDelay )
        {
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet p = Game.Instance.planets[i];
                if ( !p.IsNomad ) continue;
                if ( p.IsDestroyed ) continue; //no moving dead ones

                ZenmevelPoint cur = p.GalaxyLocationOriginalCenter;
                FInt direction;
                ZenmevelPoint target;
                if ( planetWithBeacon != null )
                {
                    direction = Mat.AngleBetweenPointsDegrees( cur, planetWithBeacon.GalaxyLocationOriginalCenter );
                }
                else
                {
                    // Without a beacon, each nomad heads 90 degrees off the line to the galactic
                    // center, so it circles it; even and odd list indexes turn opposite ways.
                    ZenmevelPoint galacticCenter = MapGenerator.GetGalacticCenter();
                    FInt angle = Mat.AngleBetweenPointsDegrees( cur, galacticCenter );
                    direction = angle;
                    if ( i % 2 == 0 ) direction = Mat.SafeAngleAddDegrees( direction, 90 );
                    else direction = Mat.SafeAngleAddDegrees( direction, -90 );
                }


                // Each move shifts the planet 4 units, then clamps it inside the map with a margin
                // of 20.
                target = Mat.GetPointFromCircleCenter( cur, (FInt)( 4 ), direction );

                //cap it to the map area allowed
                target = MapGenerator.ConstrainPlanetLocationToMapArea( target, 20 );

                //this is used as it makes a big difference, and doesn't shut off the pathable graph
                p.GalaxyLocationOriginalCenter = target;

                if ( planetWithBeacon != null )
                {
                    int dist = Mat.ApproxDistanceBetweenPointsFast( p.GalaxyLocationOriginalCenter, planetWithBeacon.GalaxyLocationOriginalCenter, -1 );
                    // The position compared is the one just moved to, so a planet can be destroyed
                    // on the same tick it arrives.
                    if ( dist <= DESTRUCTION_RANGE )
                    {
                        if ( planetWithBeacon.OrbitalCommandStation == null ||
                            !planetWithBeacon.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation ) //only the non-homeworld one gets this journal entry
                        {
                            if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.NomadPlanets_BeaconBoomNonHomeworld ) )
                                JournalEntry.GenerateNewJournalEntry( JournalEntryType.NomadPlanets_BeaconBoomNonHomeworld, -1 );
                        }
                        else
                        {
                            // Looks for any other planet still holding an AI home command station;
                            // finding one means this is the first AI homeworld destroyed,
                            // otherwise the second.
                            bool aiHomeworldFoundOne = false;
                            int planetCount = Game.Instance.planets.Count;
                            for ( int planetIndex = 0; planetIndex < planetCount; planetIndex++ )
                            {
                                Planet planetToCheck = Game.Instance.planets[planetIndex];
                                if ( planetToCheck == planetWithBeacon ) continue;
                                if (planetToCheck.OrbitalCommandStation == null ) continue;
                                if ( !planetToCheck.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation ) continue; 

                                aiHomeworldFoundOne = true;
                            }
                            if ( aiHomeworldFoundOne )
                            {
                                if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.NomadPlanets_BeaconBoomFirstAIHomeworld ) )
                                    JournalEntry.GenerateNewJournalEntry( JournalEntryType.NomadPlanets_BeaconBoomFirstAIHomeworld, -1 );
                            }
                            else
                            {
                                if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.NomadPlanets_BeaconBoomSecondAIHomeworld ) )
                                    JournalEntry.GenerateNewJournalEntry( JournalEntryType.NomadPlanets_BeaconBoomSecondAIHomeworld, -1 );
                            }
                        }
                        planetWithBeacon.DoCompleteDestructionLogic( p );
                        // Clearing the local stops later nomads in this loop from destroying it
                        // again and pauses the exo accumulation below for this tick.
                        planetWithBeacon = null;
                    }
                }
            }

            GameSecondLastCheckedForMove = Game.Instance.GameSecond;
        }

        if ( GameSecondLastCheckedForRelink < Game.Instance.GameSecond - NUMBER_OF_SECONDS_PER_RELINK )
        {
            bool anyLinked = false;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet p = Game.Instance.planets[i];
                if ( !p.IsNomad ) continue;
                // Each nomad's relink result is combined so that a single message is shown however
                // many planets relinked.
                if ( p.DoNomadRelinkingLogic( false ) )
                    anyLinked = true;
            }
            GameSecondLastCheckedForRelink = Game.Instance.GameSecond;

            if ( anyLinked ) ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "NomadsHaveRelinked" ) );
        }

        if ( planetWithBeacon == null || MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() ) //this will cause the exo accumulation to be paused
        {
            LastAccumulationStep = 0;
        }
        else
        {
            int accumulationToUse;
            int secondMultiplierToUse;
            // Planets without an AI home station accumulate 500 per second, or 1000 on core AI
            // planets; AI homeworlds accumulate 3000 per second, and each case uses a larger exo
            // strength.
            if ( planetWithBeacon.OrbitalCommandStation == null ||
                !planetWithBeacon.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation )
            {
                if ( planetWithBeacon.IsCoreAIPlanet ) //gets a slightly shorter time to shoot down the player
                {
                    accumulationToUse = 1000;
                    secondMultiplierToUse = 10000;
                }
                else
                {
                    accumulationToUse = 500;
                    secondMultiplierToUse = 5000;
                }
            }
            else //is an ai homeworld, gets a slightly shortened time to shoot down the player
            {
                accumulationToUse = 3000;
                secondMultiplierToUse = 20000;
            }

            LastAccumulationStep = accumulationToUse;
            AccumulationTowardsNextExo += LastAccumulationStep;
            // Example: with an accumulator of 29500 and a step of 500, the addition reaches 30000,
            // the remaining amount is 0, and an exo fires.
            int secondsLeft = GetSecondsLeftUntilNextExo();
            // Integer division also reports zero when less than one step remains, so an exo can
            // fire slightly before the full 30000.
            if ( secondsLeft <= 0 )
            {
                // Candidate targets are the homeworlds of the two AI players; those without a
                // homeworld are left out.
                List<Planet> viablePlanetTargets = new List<Planet>();
                //you want me dead? perhaps i should shoot myself then. Have to check this, otherwise we get division by zero crashes
                for ( int i = (int)PlayerIndex.Player8; i <= (int)PlayerIndex.Player9; i++ )
                {
                    Player player = Game.Instance.players[i];
                    Planet candidate = player.AIPlayerOnly_GetHomeworld();
                    if ( candidate == null )
                        continue;
                    viablePlanetTargets.Add( candidate );
                }

                Planet targetPlanet;
                // If the beacon is itself on an AI homeworld, that planet is hit. Otherwise a
                // random homeworld is picked, or the beacon planet if none exists, so the list is
                // never empty when indexed.
                if ( viablePlanetTargets.Contains( planetWithBeacon ) )
                    targetPlanet = planetWithBeacon;
                else
                {
                    if ( viablePlanetTargets.Count <= 0 )
                        viablePlanetTargets.Add( planetWithBeacon );

                    targetPlanet = viablePlanetTargets[Game.Instance.GameRandomSim.Next( 0, viablePlanetTargets.Count )];
                }

                EventAttackLogic.Instance.TriggerQuickExo( secondMultiplierToUse, false, targetPlanet, planetWithBeacon.FgNomadBeacons[0] );
                // Subtracting instead of zeroing keeps any overshoot toward the next exo.
                AccumulationTowardsNextExo -= ACCUMULATION_PER_EXO;
            }
        }
    }

    private int GetSecondsLeftUntilNextExo()
    {
        if ( LastAccumulationStep <= 0 )
            return 99999;
        else
        {
            int fullRemaining = ( ACCUMULATION_PER_EXO - AccumulationTowardsNextExo );
            // This is not clamped, so it can go negative after an overshoot; the alert helper
            // hides negative values.
            return fullRemaining / LastAccumulationStep;
        }
    }

    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
    {
        Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextExo(), "NomadBeacon_Exo", AlertsWindow.WARP_ME, false );
    }

    static void Helper_CheckForAlert( List<IncomingWaveInfo> AlertList, int SecondsLeft, string locaKey, UnityEngine.Color AlertColor, bool AlwaysShowIfPositive )
    {
        if ( SecondsLeft < 0 )
            return; //not currently working on this one

        // Nomad alerts pass false, so they appear only when 300 seconds or fewer remain, which
        // also hides the 99999 returned while paused.
        if ( SecondsLeft > 300 && !AlwaysShowIfPositive )
            return; //don't show if we have a > 5 minute timer, expcept for the blade one, which we just show always (there's only one per game, so no worries about space)

        AlertList.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( locaKey ), Configuration.ToMinutesString( SecondsLeft ) ), AlertColor, Game.Instance.LocalCurrentPlanetNonSim ) );
    }
}
