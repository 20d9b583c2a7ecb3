using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenmevel.Universal;
using Zenmevel.HappyFunTimes;
using Zenmevel.Universal.ExtraExtensions;
using Zenmevel.Universal.Lightning;

/// <summary>
/// Singleton holding Exodian Blade faction state; only PerformClearEntireGameLogic replaces the
/// instance, which resets every field to its initializer.
/// </summary>
public class MinorFactionLogic_ExodianBlade
{
    private MinorFactionLogic_ExodianBlade() { }
    public static MinorFactionLogic_ExodianBlade Instance = new MinorFactionLogic_ExodianBlade();
    public void PerformClearEntireGameLogic()
    {
        Instance = new MinorFactionLogic_ExodianBlade();
    }
    /// <summary>
    /// One exo fires each time accumulation reaches this; at 10 per second while repairing that is
    /// 1800 seconds, at 60 it is 300, at 300 it is 60, and at 1800 on a target homeworld it is 10.
    /// </summary>
    const int ACCUMULATION_PER_EXO = 18000;
    const int AccumulationRate_RepairingBlade = 10;
    const int AccumulationRate_ActiveBlade = 60;
    const int AccumulationRate_ActiveBladeOnCoreWorld = 300;
    const int AccumulationRate_ActiveBladeOnHomeworld = 1800;
    /// <summary>
    /// Each exo multiplies the strike strength by this step again, so strength grows geometrically
    /// until a ceiling clamps it.
    /// </summary>
    static readonly FInt ExoMultiplierStep = FInt.FromParts( 1, 150 );
    static readonly FInt ExoMultiplierCeiling_RepairPhase = FInt.FromParts( 2, 0 );
    /// <summary>
    /// A ceiling at or below zero means no ceiling; the checks below only clamp when the ceiling is
    /// above zero.
    /// </summary>
    static readonly FInt ExoMultiplierCeiling_TravelPhase = FInt.FromParts( 6, 0 ); //Deliberately very high, since the effective max die fraction is still 95%, and we want to keep the pressure up here

    int AccumulationTowardsNextExo = 0;
    int LastAccumulationStep = 0;
    public bool ExileSignalHasBeenFound = false;
    int NumberOfExoMultiplierStepsToApply = 0;
    public bool ExodianBladeHasBeenRepaired = false;
    public bool ExodianBladeHasBeenDeployedToWinTheGame = false;
    public List<int> ViableBladeTargetPlanetIDs = new List<int>();

    #region SaveAndLoad
    /// <summary>
    /// Bump this whenever a field is appended, and gate its read on the new version so older saves
    /// still load.
    /// </summary>
    const int CurrentSerializationVersion = 5;
    readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Field order here must match ReadStateFromString exactly; the target list is written as a
    /// count followed by that many IDs.
    /// </summary>
    public void SerializeStateToStringBuilder( StringBuilder Builder )
    {
        Builder.Append( CurrentSerializationVersion );
        Builder.Append( ',' ).Append( AccumulationTowardsNextExo );
        Builder.Append( ',' ).Append( LastAccumulationStep );
        Builder.Append( ',' ).Append( Configuration.WriteBool( ExileSignalHasBeenFound ) );
        Builder.Append( ',' ).Append( NumberOfExoMultiplierStepsToApply );
        Builder.Append( ',' ).Append( Configuration.WriteBool( ExodianBladeHasBeenDeployedToWinTheGame ) );
        Builder.Append( ',' ).Append( Configuration.WriteBool( ExodianBladeHasBeenRepaired ) );
        Builder.Append( ',' ).Append( ViableBladeTargetPlanetIDs.Count );
        for ( int i = 0; i < ViableBladeTargetPlanetIDs.Count; i++ )
            Builder.Append( ',' ).Append( ViableBladeTargetPlanetIDs[i] );
    }
    /// <summary>
    /// Fields absent from older saves keep their current values, so this assumes a freshly cleared
    /// instance.
    /// </summary>
    public void ReadStateFromString( string SerializedString )
    {
        string[] split = SerializedString.Split( ',' );
        int fileFormatVersion = Convert.ToInt32( split[0] );
        int index = 1;

        AccumulationTowardsNextExo = Convert.ToInt32( split[index++] );
        LastAccumulationStep = Convert.ToInt32( split[index++] );
        ExileSignalHasBeenFound = Configuration.ReadBool( split[index++] );
        if ( fileFormatVersion >= 2 ) //2 was the first version with save/load
        {
            NumberOfExoMultiplierStepsToApply = Convert.ToInt32( split[index++] );
        }
        if ( fileFormatVersion >= 3 ) //3 was the first version with this
        {
            ExodianBladeHasBeenDeployedToWinTheGame = Configuration.ReadBool( split[index++] );
        }
        if ( fileFormatVersion >= 4 ) //4 was the first version with this
        {
            ExodianBladeHasBeenRepaired = Configuration.ReadBool( split[index++] );
        }
        if ( fileFormatVersion >= 5 ) //5 was the first version with this
        {
            int count = Convert.ToInt32( split[index++] );
            // IDs are appended without clearing, so reading twice into the same instance would
            // duplicate targets.
            for ( int i = 0; i < count; i++ )
                ViableBladeTargetPlanetIDs.Add( Convert.ToInt32( split[index++] ) );
        }
        else
        {
            // Saves older than version 5 carry no target list, so it is rebuilt from the current
            // map when the blade was already repaired.
            if ( ExodianBladeHasBeenRepaired ) //if it was repaired in a previous format, then have to populate it
                PopulateViableBladeTargets();
        }
    }
    #endregion SaveAndLoad

    /// <summary>
    /// Runs once per game second; does nothing unless expansion 6 and this minor faction are both
    /// enabled.
    /// </summary>
    public void PerformPerGameSecondMainThreadLogic()
    {
        if ( !Game.Instance.Options.EnabledExpansions[6] )
            return;
        if ( Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.ExodianBlade] <= 0 )
            return;


        if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ExodianBlade_Start ) )
            JournalEntry.GenerateNewJournalEntry( JournalEntryType.ExodianBlade_Start, -1 );

        //first, see if one of the exile cores has been found
        if ( ExileSignalHasBeenFound )
        {
            // Clears the found flag when no known zero-distance planet remains, but only while
            // some planet still has distance data.
            bool exodianSignalFound = false;
            bool anythingHasAnyDistance = false;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet p = Game.Instance.planets[i];
                if ( p.DistanceFromHiddenExodianBlade > 0 )
                    anythingHasAnyDistance = true; //the static highest ever starts at 1, and all other planets except exodian blade planets have 1 or more
                if ( p.DistanceFromHiddenExodianBladeIsKnownToHumans &&
                    p.DistanceFromHiddenExodianBlade == 0 )
                    exodianSignalFound = true;
            }
            // If every distance is zero or less the data has not been built, so the flag is left
            // alone rather than wrongly reset.
            if ( exodianSignalFound == false && anythingHasAnyDistance == true ) //the "anything has any distance" check is because we regen the world after new choices on the map, which can put us into the situation where we've not found any signals
            {
                ExileSignalHasBeenFound = false;
                JournalEntry.RemoveJournalEntriesOfType( JournalEntryType.ExodianBlade_SignalDestinationFound );
            }
        }

        //next, see if they're found the blade, and whether it is being repaired or is functional
        Planet BladeFoundOnABrokenState = null;
        Planet BladeFoundOnARepairedState = null; //it will still be broken, but actively being repaired right now
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            Planet p = Game.Instance.planets[i];
            if ( p.DistanceFromHiddenExodianBlade == 0 &&
                p.DistanceFromHiddenExodianBladeIsKnownToHumans )
            {
                ExileSignalHasBeenFound = true;
                if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ExodianBlade_SignalDestinationFound ) )
                    JournalEntry.GenerateNewJournalEntry( JournalEntryType.ExodianBlade_SignalDestinationFound, p.PlanetNumber );
            }
            // Journal entries fire only for blades on planets held by a non-AI command station,
            // and only the first blade's type is checked.
            if ( p.OrbitalCommandStation != null &&
                p.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI &&
                p.FgExodianBlades.Count > 0 )
            {
                switch ( p.FgExodianBlades[0].UnitData.Immutable.Type )
                {
                    case ForegroundObjectType.ExodianBladeBroken:
                        ExileSignalHasBeenFound = true;
                        if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ExodianBlade_BladeCaptured ) )
                            JournalEntry.GenerateNewJournalEntry( JournalEntryType.ExodianBlade_BladeCaptured, -1 );
                        break;
                    case ForegroundObjectType.ExodianBlade:
                        ExileSignalHasBeenFound = true;
                        if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ExodianBlade_BladeActivated ) )
                            JournalEntry.GenerateNewJournalEntry( JournalEntryType.ExodianBlade_BladeActivated, -1 );
                        break;
                }
            }

            for ( int j = 0; j < p.FgExodianBlades.Count; j++ )
            {
                ForegroundObject object_blade = p.FgExodianBlades[j];
                if ( object_blade.UnitData.Immutable.Type == ForegroundObjectType.ExodianBlade ) //fully repaired, by definition
                {
                    BladeFoundOnABrokenState = p;

                    // The win is checked only on a planet listed as a target, and only once, since
                    // the deployed flag then stays set.
                    if ( ViableBladeTargetPlanetIDs.Contains( p.PlanetNumber) && //first off, this is a viable target to attack
                        !ExodianBladeHasBeenDeployedToWinTheGame ) //this is checked from the original hiding location - I guess that's moderately reasonable
                    {
                        for ( int k = 0; k < p.FgAIWormholes.Count; k++ )
                        {
                            ForegroundObject object_hole = p.FgAIWormholes[k];
                            // Contact means centers closer than both radii plus 100; the same
                            // value is passed as the cap to the fast distance estimate.
                            int desiredDist = object_blade.UnitData.Immutable.LoneUnitRadius + object_hole.UnitData.Immutable.LoneUnitRadius + 100;
                            if ( Mat.ApproxDistanceBetweenPointsFast( object_blade.LocationCenter, object_hole.LocationCenter, desiredDist ) < desiredDist )
                            {
                                ExodianBladeHasBeenDeployedToWinTheGame = true;
                                
                                Planet firstAIHomeworld = Game.Instance.players[(int)PlayerIndex.Player8].AIPlayerOnly_GetHomeworld();
                                Planet secondAIHomeworld = Game.Instance.players[(int)PlayerIndex.Player9].AIPlayerOnly_GetHomeworld();

                                // Destroys whichever AI homeworlds exist; when both exist the
                                // second is passed to the first's destruction call.
                                if ( firstAIHomeworld != null && secondAIHomeworld != null )
                                    firstAIHomeworld.DoCompleteDestructionLogic( secondAIHomeworld );
                                else if ( firstAIHomeworld != null )
                                    firstAIHomeworld.DoCompleteDestructionLogic( null );
                                else if ( secondAIHomeworld != null )
                                    secondAIHomeworld.DoCompleteDestructionLogic( null );

                                Achievement.ImmediatelyMarkComplete( AchievementType.EXP6_WonViaExodianBlade_Gold );
                                if ( !JournalEntry.CheckForExistenceOfJournalEntry( JournalEntryType.ExodianBlade_BladeBoom ) )
                                    JournalEntry.GenerateNewJournalEntry( JournalEntryType.ExodianBlade_BladeBoom, -1 );
                            }
                        }
                    }
                }
                else if ( object_blade.UnitData.Immutable.Type == ForegroundObjectType.ExodianBladeBroken )
                {
                    // Health above base starting health is taken to mean repair has started on a
                    // broken blade.
                    if ( object_blade.Health > object_blade.UnitData.Immutable.BaseStartingHealth )
                        BladeFoundOnARepairedState = p;
                }
            }
        }
        // While the warp grid is shut down the step is zero, so the timer shows as inactive and
        // nothing accumulates.
        if ( MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() ) //this will cause the exo accumulation to be paused
        {
            LastAccumulationStep = 0;
        }
        else
        {
            ForegroundObject activeExodianBlade = null;
            if ( BladeFoundOnABrokenState != null && BladeFoundOnABrokenState.FgExodianBlades.Count > 0 )
            {
                activeExodianBlade = BladeFoundOnABrokenState.FgExodianBlades[0];
                if ( !ExodianBladeHasBeenRepaired )
                {
                    // Set once and never cleared, so a lost blade keeps the faction in its
                    // post-repair state.
                    ExodianBladeHasBeenRepaired = true; //no going back on this now that it's done
                    PopulateViableBladeTargets();
                }
            }
            else if ( BladeFoundOnARepairedState != null && BladeFoundOnARepairedState.FgExodianBlades.Count > 0 ) //check this second, as you can't be in both states at once, but you can have a broken one, then have a third somewhere else repairing
                activeExodianBlade = BladeFoundOnARepairedState.FgExodianBlades[0];
            else if ( ExodianBladeHasBeenRepaired ) //if it has been repaired and does not exist... go back to the division-by-zero
                activeExodianBlade = EventAttackLogic.Instance.GetHumanHomeCommandStation();

            if ( activeExodianBlade == null )
                LastAccumulationStep = 0;
            else
            {
                if ( activeExodianBlade.CurrentPlanet != null )
                {
                    int exoDestructionFraction = 5000;

                    int accumulationToUse;
                    FInt ceilingMinToUse, ceilingMaxToUse;
                    // Reaching here without a repaired blade means either one is being repaired or
                    // the fallback station is used.
                    if ( BladeFoundOnABrokenState == null ) //must be repairing one no matter what road we took to get here
                    {
                        accumulationToUse = AccumulationRate_RepairingBlade;
                        ceilingMinToUse = Mat.One; //this is the default
                        ceilingMaxToUse = ExoMultiplierCeiling_RepairPhase;
                    }
                    else //Is NOT repairing, so must be traveling or found the end game
                    {
                        if ( ViableBladeTargetPlanetIDs.Contains( activeExodianBlade.CurrentPlanet.PlanetNumber ) )
                        {
                            accumulationToUse = AccumulationRate_ActiveBladeOnHomeworld;
                            ceilingMinToUse = ExoMultiplierCeiling_TravelPhase;
                            // Zero disables the ceiling, so strength grows without limit while on
                            // a target homeworld.
                            ceilingMaxToUse = Mat.Zero; //no maximum, we're going for the win
                        }
                        else
                        {
                            if ( activeExodianBlade.CurrentPlanet.IsCoreAIPlanet ) //gets a slightly shorter time to shoot down the player
                            {
                                accumulationToUse = AccumulationRate_ActiveBladeOnCoreWorld;
                                ceilingMinToUse = ExoMultiplierCeiling_RepairPhase;
                                ceilingMaxToUse = ExoMultiplierCeiling_TravelPhase;
                            }
                            else
                            {
                                accumulationToUse = AccumulationRate_ActiveBlade;
                                ceilingMinToUse = ExoMultiplierCeiling_RepairPhase;
                                ceilingMaxToUse = ExoMultiplierCeiling_TravelPhase;
                            }
                        }
                    }
                    LastAccumulationStep = accumulationToUse;
                    AccumulationTowardsNextExo += LastAccumulationStep;
                    int secondsLeft = GetSecondsLeftUntilNextExo();
                    // Leftover accumulation after each exo keeps the remainder; the check is exact
                    // zero as the helper floors negatives.
                    if ( secondsLeft == 0 ) //have to be equal to zero, not just <= zero, as this means the timer perpetually fires after the deed is done
                    {
                        // Only AI homeworlds of players 8 and 9 are candidates; with none, the
                        // blade's own planet is targeted so the pick is never empty.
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
                        if ( viablePlanetTargets.Contains( activeExodianBlade.CurrentPlanet ) )
                            targetPlanet = activeExodianBlade.CurrentPlanet; //target yourself first
                        else
                        {
                            if (viablePlanetTargets.Count <= 0 )
                                viablePlanetTargets.Add( activeExodianBlade.CurrentPlanet ); //this should never happen but just in case, go after yourself if there's nobody else

                            targetPlanet = viablePlanetTargets[Game.Instance.GameRandomSim.Next( 0, viablePlanetTargets.Count )]; //have to go after someone
                        }

                        FInt doubleMultiplierAgainToUse = Mat.One;
                        // Worked example: after 3 earlier exos the raw multiplier is the step
                        // cubed before clamping.
                        for ( int i = 0; i < NumberOfExoMultiplierStepsToApply; i++ )
                            doubleMultiplierAgainToUse *= ExoMultiplierStep;

                        if ( ceilingMinToUse > Mat.Zero && doubleMultiplierAgainToUse < ceilingMinToUse )
                            doubleMultiplierAgainToUse = ceilingMinToUse;

                        // Steps stop growing while clamped at the ceiling, so strength does not
                        // jump when a higher ceiling later applies.
                        if ( ceilingMaxToUse > Mat.Zero && doubleMultiplierAgainToUse > ceilingMaxToUse )
                            doubleMultiplierAgainToUse = ceilingMaxToUse; //don't increase the steps if we're bumping up against the max
                        else
                            NumberOfExoMultiplierStepsToApply++;


                        // Base 5000 scaled by the multiplier; at a ceiling of 2 the fraction
                        // passed is 10000.
                        exoDestructionFraction = (exoDestructionFraction * doubleMultiplierAgainToUse).IntValue;

                        EventAttackLogic.Instance.TriggerQuickExo( exoDestructionFraction, false, targetPlanet, activeExodianBlade );

                        AccumulationTowardsNextExo -= ACCUMULATION_PER_EXO;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 while nothing accumulates, which hides the alert; otherwise whole seconds left at
    /// the current rate, floored at 0.
    /// </summary>
    private int GetSecondsLeftUntilNextExo()
    {
        if ( LastAccumulationStep <= 0 )
            return -1;
        else
        {
            int fullRemaining = ( ACCUMULATION_PER_EXO - AccumulationTowardsNextExo );
            // Integer division rounds down, so 17990 accumulated at rate 60 gives 0 seconds and
            // the exo fires that second.
            int secondsLeft = fullRemaining / LastAccumulationStep;
            if ( secondsLeft < 0 ) secondsLeft = 0;

            return secondsLeft;
        }
    }

    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
    {
        Helper_CheckForAlert( AlertList, GetSecondsLeftUntilNextExo(), "ExodianBlade_Exo", AlertsWindow.WARP_ME, true );
    }
    static void Helper_CheckForAlert( List<IncomingWaveInfo> AlertList, int SecondsLeft, string locaKey, UnityEngine.Color AlertColor, bool AlwaysShowIfPositive )
    {
        if ( SecondsLeft < 0 )
            return; //not currently working on this one

        // Always true for the blade caller, so the 300-second limit never applies here.
        if ( SecondsLeft > AccumulationRate_ActiveBladeOnCoreWorld && !AlwaysShowIfPositive )
            return; //don't show if we have a > 5 minute timer, expcept for the blade one, which we just show always (there's only one per game, so no worries about space)

        AlertList.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( locaKey ), Configuration.ToMinutesString( SecondsLeft ) ), AlertColor, Game.Instance.LocalCurrentPlanetNonSim ) );
    }

    /// <summary>
    /// Records every planet whose command station is an AI home station; runs only when the list is
    /// empty, so it keeps the first snapshot.
    /// </summary>
    public void PopulateViableBladeTargets()
    {
        if ( ViableBladeTargetPlanetIDs.Count > 0 )
            return; //this was already populated
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            Planet p = Game.Instance.planets[i];
            if ( p.OrbitalCommandStation == null ||
                !p.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation )
                continue;
            ViableBladeTargetPlanetIDs.Add( p.PlanetNumber );
        }
    }
}
