/*
 * Decides whether a hacker unit may run each HackerType hack on a planet, then carries out the
 * hack and reports it. GetCanBePerformedMultipleTimesOnOnePlanet feeds GetIsHackerActive, and
 * TryDoHack calls GetIsHackerActive first and does nothing if it fails. Completed hacks go into
 * the planet's PreviouslyPerformedHackingTypes, which blocks one-shot types from running there
 * again. The hack cases walk player slots 8 and 9, record counts through HackingLogic.Instance,
 * and some remove ship designs from every planet through RemoveAIDesignFromGame. Each completed
 * hack except KnowledgeHacker posts a localized success message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class HackerTypeExtentionMethods
{
    /// <summary>
    /// Returns true for types that may repeat on a planet already hacked with them; any value not
    /// listed falls to default and counts as one-shot.
    /// </summary>
    public static bool GetCanBePerformedMultipleTimesOnOnePlanet( this HackerType HackerType )
    {
        switch ( HackerType )
        {
            case HackerType.KnowledgeHacker:
                return true;
            case HackerType.ShipDesignHacker:
                return false;
            case HackerType.FabricatorHacker:
                return false;
            case HackerType.AdvancedConstructorHacker:
                return false;
            case HackerType.ShipDesignCorruptor:
                return true;
            case HackerType.ShipDesignDownloader:
                return true;
            case HackerType.UnitSabotageHacker:
                return true;
            case HackerType.SensorHacker:
                return true;
            case HackerType.NomadBeaconHacker:
                return false;
            case HackerType.ExileSurveyHacker:
                return false;
            default:
                return false;
        }
    }
    /// <summary>
    /// Checks run in order: a one-shot type already performed here fails first, then a planet whose
    /// command station is missing or owned by a player number below 8 fails. Only after that does
    /// the per-type condition decide; a type whose condition fails reaches the final false.
    /// </summary>
    public static bool GetIsHackerActive( this HackerType HackerType, Planet p, ForegroundObject hacker )
    {
        if ( !HackerType.GetCanBePerformedMultipleTimesOnOnePlanet() && p.PreviouslyPerformedHackingTypes.Contains( HackerType ) )
            return false;

        if ( p.OrbitalCommandStation == null || p.OrbitalCommandStation.UnitData.PlayerNumber < 8 )
            return false;

        switch ( HackerType )
        {
            case HackerType.KnowledgeHacker:
                // Stays active only while the hacker's player holds less knowledge from this
                // planet than the hacker can gather, so it stops once the cap is reached.
                if ( hacker.UnitData.Player.KnowledgeFromPlanets[p.PlanetNumber] < hacker.GetEffectiveMaxKnowledgeCanGather() )
                    return true;
                break;
            case HackerType.ShipDesignHacker:
                if ( p.AvailableBonusTypes.Count > 0 )
                    return true;
                break;
            case HackerType.FabricatorHacker:
                if ( p.GetHasAIControlledFabricator() )
                    return true;
                break;
            case HackerType.AdvancedConstructorHacker:
                if ( p.GetHasAIControlledAdvancedConstructor() )
                    return true;
                break;
            case HackerType.ShipDesignCorruptor:
                // The corruptor and downloader share this test, so both need tied bonus types and
                // at least one backup server on the planet.
                if ( p.AIBonusTypesTiedToThisPlanet.Count > 0 && p.FgDesignBackupServers.Count > 0)
                    return true;
                break;
            case HackerType.ShipDesignDownloader:
                if ( p.AIBonusTypesTiedToThisPlanet.Count > 0 && p.FgDesignBackupServers.Count > 0 )
                    return true;
                break;
            case HackerType.UnitSabotageHacker:
                if ( p.FgCanBeSabotagedUnits.Count > 0 )
                    return true;
                break;
            case HackerType.SensorHacker:
                // Always active once the ownership and repeat checks above have passed.
                return true;
            case HackerType.NomadBeaconHacker:
                // A beacon hack already in effect on this planet keeps it from running again.
                if ( p.FgNomadBeacons.Count > 0 && !p.GetIsHackingDebuffActive(HackerType))
                    return true;
                break;
            case HackerType.ExileSurveyHacker:
                // Once the exile signal is found, no planet can be surveyed any more.
                if ( MinorFactionLogic_ExodianBlade.Instance.ExileSignalHasBeenFound )
                    return false;

                if ( !p.DistanceFromHiddenExodianBladeIsKnownToHumans && !p.IsOffroad && !p.IsNomad )
                    return true;
                break;
        }

        return false;
    }
    /// <summary>
    /// Does nothing unless GetIsHackerActive allows it. text and surveyDistanceText begin empty and
    /// are filled by the matching case for the message at the end.
    /// </summary>
    public static void TryDoHack( this HackerType HackerType, Planet p, ForegroundObject Hacker, Player player )
    {
        if ( !HackerType.GetIsHackerActive( p, Hacker ) )
            return;

        string text = "";
        string surveyDistanceText = "";

        switch ( HackerType )
        {
            case HackerType.KnowledgeHacker:
                // Leaves at once, so this type never reaches the PreviouslyPerformedHackingTypes
                // record or the message below.
                return;
            case HackerType.ShipDesignHacker:
                HackingLogic.Instance.RecordShipDesignHack();
                break;
            case HackerType.FabricatorHacker:
                // Only fabricators on the hacker's current planet count, and the
                // HackedConstructorTypes check records each unit type once even if several such
                // fabricators are found.
                for ( int i = 8; i <= 9; i++ )
                {
                    Player aiPlayer = Game.Instance.players[i];
                    for ( int j = 0; j < aiPlayer.Fabricators.Count; j++ )
                    {
                        ForegroundObject fg = aiPlayer.Fabricators[j];

                        if ( fg.CurrentPlanet != Hacker.CurrentPlanet )
                            continue;

                        if ( !HackingLogic.Instance.HackedConstructorTypes.Contains( fg.UnitData.Immutable.Type ) )
                            HackingLogic.Instance.RecordFabricatorHack( fg.UnitData.Immutable.Type );
                    }
                }
                break;
            case HackerType.AdvancedConstructorHacker:
                // Advanced factories and advanced starship constructors both go to
                // RecordAdvancedConstructorHack, with the same planet filter and once-per-type
                // check as the fabricator case.
                for ( int i = 8; i <= 9; i++ )
                {
                    Player aiPlayer = Game.Instance.players[i];
                    for ( int j = 0; j < aiPlayer.AdvancedFactories.Count; j++ )
                    {
                        ForegroundObject fg = aiPlayer.AdvancedFactories[j];
                        if ( fg.CurrentPlanet != Hacker.CurrentPlanet )
                            continue;

                        if ( !HackingLogic.Instance.HackedConstructorTypes.Contains( fg.UnitData.Immutable.Type ) )
                            HackingLogic.Instance.RecordAdvancedConstructorHack( fg.UnitData.Immutable.Type );
                    }

                    for ( int j = 0; j < aiPlayer.AdvancedStarshipConstructors.Count; j++ )
                    {
                        ForegroundObject fg = aiPlayer.AdvancedStarshipConstructors[j];
                        if ( fg.CurrentPlanet != Hacker.CurrentPlanet )
                            continue;

                        if ( !HackingLogic.Instance.HackedConstructorTypes.Contains( fg.UnitData.Immutable.Type ) )
                            HackingLogic.Instance.RecordAdvancedConstructorHack( fg.UnitData.Immutable.Type );
                    }
                }
                break;
            case HackerType.ShipDesignCorruptor:
                // Holds each type that was newly corrupted for at least one of the two players,
                // with no repeats. Example: tied types [A, B], player 8 already has A corrupted,
                // player 9 has neither: player 8 adds B, giving [B]; player 9 adds A and B, giving
                // [B, A].
                List<ShipType> corruptedTypes = new List<ShipType>();
                for ( int i = 8; i <= 9; i++ )
                {
                    Player aiPlayer = Game.Instance.players[i];
                    for ( int j = 0; j < Hacker.CurrentPlanet.AIBonusTypesTiedToThisPlanet.Count; j++ )
                    {
                        ShipType add = Hacker.CurrentPlanet.AIBonusTypesTiedToThisPlanet[j];
                        if ( !aiPlayer.CorruptedBonusShipTypes.Contains( add ) )
                        {
                            aiPlayer.CorruptedBonusShipTypes.Add( add );
                            if ( !corruptedTypes.Contains( add ) )
                                corruptedTypes.Add( add );
                        }
                    }
                    // Called after each player's corrupted list is updated.
                    aiPlayer.ResetUnitTypes();
                }
                // Only the newly corrupted types are recorded, removed from every planet and named
                // in the message; a type both players already had corrupted is skipped here.
                for ( int j = 0; j < corruptedTypes.Count; j++ )
                {
                    ShipType t = corruptedTypes[j];
                    HackingLogic.Instance.RecordDesignCorruption();
                    RemoveAIDesignFromGame( Hacker, t );
                    if ( j > 0 )
                        text += ", ";
                    text += ShipTypeData.Dictionary[(int)t].Name;
                }
                break;
            case HackerType.ShipDesignDownloader:
                // RemoveAIDesignFromGame below removes t from the planet's list, so a copy taken
                // before the loop is walked instead.
                List<ShipType> downloadedTypes = new List<ShipType>( Hacker.CurrentPlanet.AIBonusTypesTiedToThisPlanet );
                for ( int j = 0; j < downloadedTypes.Count; j++ )
                {
                    ShipType t = downloadedTypes[j];
                    player.UnlockSpecificBonusUnitTypeForPlayerTeam( Hacker.CurrentPlanet, t, false, false );
                    HackingLogic.Instance.RecordDesignDownload( t );
                    RemoveAIDesignFromGame( Hacker, t );
                    if ( j > 0 )
                        text += ", ";
                    text += ShipTypeData.Dictionary[(int)t].Name;
                }
                break;
            case HackerType.UnitSabotageHacker:
                // Whether or not a target is found and destroyed, the recharge below is still set.
                ForegroundObject targetSim = Hacker.GetCurrentUnitSabotageTargetSimOrNonSim( p );

                if ( targetSim != null )
                {
                    text = targetSim.UnitData.Immutable.ShortName;
                    targetSim.Die( DeathCause.SabotageHackered, Hacker );

                    HackingLogic.Instance.RecordUnitSabotage();
                }

                // Sets the recharge to the value the unit data gives for movement.
                Hacker.AbilityRechargeSeconds = Hacker.UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo;
                break;
            case HackerType.SensorHacker:
                // The sensor case passes 35 and the beacon case passes -1 as the debuff's second
                // argument; the planet's name goes into the message.
                p.ApplyHackingDebuff( HackerType, 35 );
                text = p.Name;
                Hacker.AbilityRechargeSeconds = Hacker.UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo;
                HackingLogic.Instance.RecordSensorHack();
                break;
            case HackerType.NomadBeaconHacker:
                p.ApplyHackingDebuff( HackerType, -1 );
                text = p.Name;
                HackingLogic.Instance.RecordBeaconHack();
                break;
            case HackerType.ExileSurveyHacker:
                // Marking the distance as known turns ExileSurveyHacker off for this planet in
                // GetIsHackerActive.
                p.DistanceFromHiddenExodianBladeIsKnownToHumans = true;
                text = p.Name;

                // Distance formatting: 4 shows as "4", -5 shows as ">5", and exactly -1 shows the
                // localized very-distant text.
                if ( p.DistanceFromHiddenExodianBlade >= 0 )
                    surveyDistanceText = p.DistanceFromHiddenExodianBlade.ToString();
                else if ( p.DistanceFromHiddenExodianBlade < -1 )
                    surveyDistanceText = ">" + ( -p.DistanceFromHiddenExodianBlade );
                else
                    surveyDistanceText = Language.Current.GetValue( "ExileSurvey_VeryDistant" );
                HackingLogic.Instance.RecordExileSurvey();
                break;
        }

        // Recorded without duplicates; for one-shot types this entry is what keeps
        // GetIsHackerActive from allowing the hack again here.
        if ( !Hacker.CurrentPlanet.PreviouslyPerformedHackingTypes.Contains( HackerType ) )
            Hacker.CurrentPlanet.PreviouslyPerformedHackingTypes.Add( HackerType );

        // The localized key is built from the enum name, so each HackerType needs a
        // "HackingType_<name>_SuccessText" entry; {0} takes text and {1} takes surveyDistanceText, both empty
        // for cases that set neither.
        ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "HackingType_"+HackerType+"_SuccessText" ), text, surveyDistanceText ), ColorMath.LightBlue );
    }
    /// <summary>
    /// Removes corruptedType from the tied-type list of every planet that has it. A planet left
    /// with no tied types has each of its design backup servers killed, credited to the hacker;
    /// servers already marked ToBeRemoved are skipped so they are not killed twice.
    /// </summary>
    private static void RemoveAIDesignFromGame( ForegroundObject Hacker, ShipType corruptedType )
    {
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            Planet otherPlanet = Game.Instance.planets[i];
            if ( otherPlanet.AIBonusTypesTiedToThisPlanet.Contains( corruptedType ) )
            {
                // List.Remove takes out only the first matching entry.
                otherPlanet.AIBonusTypesTiedToThisPlanet.Remove( corruptedType );
                if ( otherPlanet.AIBonusTypesTiedToThisPlanet.Count <= 0 )
                {
                    for ( int j = 0; j < otherPlanet.FgDesignBackupServers.Count; j++ )
                    {
                        ForegroundObject fgDesignBackupServer = otherPlanet.FgDesignBackupServers[j];
                        if ( fgDesignBackupServer.ToBeRemoved )
                            continue;
                        fgDesignBackupServer.Die( DeathCause.SabotageHackered, Hacker );
                    }
                }
            }
        }
    }
}
