/*
 * Shared helpers for an offroad scenario: strength multipliers, randomized production picks, a
 * points-based spawn loop, per-object bookkeeping, completion checks and target filtering. A
 * per-object entry (from GetEntryForObject) is loaded with pending types by
 * DoStandardLargeStarbaseProductionSelection or Helper_PickSingleRandomShipType.
 * Helper_DoQuasiBuildingIncrement then adds points to that entry and, once they pass the goal,
 * spawns every pending type through Helper_SpawnMinorFactionOrFirstNormalPlayerUnit and clears the
 * list so a new pick can be made. HandleDeathOf adds bonus points to such an entry when a small
 * starbase dies. GetMayThisUnitTargetThisOtherUnit caches its starbase scan per attacker and per
 * game second in shared temp fields.
 */
using Zenmevel.Universal;
using System;
using System.Collections.Generic;

public partial class OffroadScenario {
    /// <summary>
    /// Builds both side multipliers from a base of one plus the scenario's extra boost, the
    /// missing-starbase term and a difficulty term, and stores them in the logging fields that
    /// Helper_DoQuasiBuildingIncrement prints.
    /// </summary>
    private void ComputeAllyAndEnemyStrengthMultiplier( Planet Planet, FInt ExtraAllyBoost, FInt ExtraEnemyBoost, int MaxAllyBases, int MaxEnemyBases, out FInt AllyMultiplier, out FInt EnemyMultiplier ) {
        // Only the difficulty above one scales the boost, so a multiplier of exactly one adds
        // nothing, and a multiplier below one makes this negative and lowers both sides.
        FInt DifficultyAboveOne = GetDifficultyMultiplier() - Mat.One;

        AllyMultiplier = Mat.One; //start off at standard
        AllyMultiplier += ExtraAllyBoost; //add any extra from the scenario
        AllyMultiplier += GetBoostFromMissingStarbases( true, Planet, MaxAllyBases, MaxEnemyBases ); //missing starbase boost
        AllyMultiplier += DifficultyAboveOne * FInt.FromParts( 0, 700 ); //difficulty boost

        logging_lastAllyMultiplier = AllyMultiplier;

        EnemyMultiplier = Mat.One; //start off at standard
        EnemyMultiplier += ExtraEnemyBoost; //add any extra from the scenario
        EnemyMultiplier += GetBoostFromMissingStarbases( false, Planet, MaxAllyBases, MaxEnemyBases ); //missing starbase boost

        // The enemy factor FromParts(2, 500) is larger than the ally factor FromParts(0, 700), so
        // each step of difficulty raises enemy strength faster than ally strength.
        EnemyMultiplier += DifficultyAboveOne * FInt.FromParts( 2, 500 ); //difficulty boost

        logging_lastEnemyMultiplier = EnemyMultiplier;
    }
    private FInt GetBoostFromMissingStarbases( bool ForAllySide, Planet Planet, int MaxAllyBases, int MaxEnemyBases ) {
        return Mat.Zero;
    }
    /// <summary>
    /// Rolls once and appends a fixed mix of command, advanced and basic types to the entry, then
    /// sets the build point goal for the chosen tier.
    /// </summary>
    private void DoStandardLargeStarbaseProductionSelection( OffroadScenarioObjectEntry StarbaseEntry,
        ForegroundObjectType BasicType, ForegroundObjectType AdvancedType, ForegroundObjectType CommandType,
        int LowRandomThreshold, int LowCommandCount, int LowAdvancedCount, int LowBasicCount, int LowTotalCost,
        int MediumRandomThreshold, int MediumCommandCount, int MediumAdvancedCount, int MediumBasicCount, int MediumTotalCost,
        int HighRandomThreshold, int HighCommandCount, int HighAdvancedCount, int HighBasicCount, int HighTotalCost
    ) {
        //decide a "level" with semirandomness
        int Level = Game.Instance.GameRandomSim.Next( 0, 100 );
        // The thresholds are checked in ascending order against the same roll, so each must be
        // higher than the one before or its tier can never be chosen. For example, with thresholds
        // 40, 80 and 100, a roll of 55 picks medium. A roll at or above HighRandomThreshold adds
        // nothing and leaves the goal unchanged.
        if ( Level < LowRandomThreshold ) { //low
            // Types are appended and the list is never cleared here, so calling this on an entry
            // that still has pending types adds to them. The order here (command, advanced, basic)
            // is the order Helper_DoQuasiBuildingIncrement spawns them in.
            for ( int i = 0; i < LowCommandCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( CommandType );
            for ( int i = 0; i < LowAdvancedCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( AdvancedType );
            for ( int i = 0; i < LowBasicCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( BasicType );
            StarbaseEntry.AccumulatedQuasiBuildPointGoal = LowTotalCost;
        } else if ( Level < MediumRandomThreshold ) { //medium
            for ( int i = 0; i < MediumCommandCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( CommandType );
            for ( int i = 0; i < MediumAdvancedCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( AdvancedType );
            for ( int i = 0; i < MediumBasicCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( BasicType );
            StarbaseEntry.AccumulatedQuasiBuildPointGoal = MediumTotalCost;
        } else if ( Level < HighRandomThreshold ) { //high
            for ( int i = 0; i < HighCommandCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( CommandType );
            for ( int i = 0; i < HighAdvancedCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( AdvancedType );
            for ( int i = 0; i < HighBasicCount; i++ )
                StarbaseEntry.AddQuasiBuildingType( BasicType );
            StarbaseEntry.AccumulatedQuasiBuildPointGoal = HighTotalCost;
        }
    }
    /// <summary>
    /// Kills every unit of the given type on the planet. The flag only chooses which death cause is
    /// passed to Die.
    /// </summary>
    private void RemoveAllOfType( Planet FromPlanet, ForegroundObjectType TypeToRemove, bool DoExplosionsAndDyingActions ) {
        for ( int i = 0; i < FromPlanet.FgPlayerUnits.Count; i++ ) {
            ForegroundObject FGO = FromPlanet.FgPlayerUnits[i];
            // Units already marked for removal are skipped, so they are not killed a second time.
            if ( FGO.ToBeRemoved ) continue;
            if ( FGO.UnitData.Immutable.Type != TypeToRemove ) continue;

            if ( DoExplosionsAndDyingActions )
                FGO.Die( DeathCause.OffroadScenario_RemoveAllOfType_ExplosionAndDyingActions );
            else
                FGO.Die( DeathCause.OffroadScenario_RemoveAllOfType_NoExplosionAndDyingActions );
        }
    }
    /// <summary>
    /// Points the chaser at the nearest unit of any listed type, unless its current chase target is
    /// one of those types and is still close enough.
    /// </summary>
    private void MakeSureIsChasingNearestOfTypes( Planet OnPlanet, ForegroundObject Chaser, params ForegroundObjectType[] ChaseeTypes ) {
        ForegroundObject Nearest = null;
        int NearestDist = 0;
        for ( int i = 0; i < OnPlanet.FgPlayerUnits.Count; i++ ) {
            ForegroundObject Candidate = OnPlanet.FgPlayerUnits[i];

            if ( !Configuration.ArrayContains( ChaseeTypes, Candidate.UnitData.Immutable.Type ) ) continue;

            int Dist = Mat.ApproxDistanceBetweenPointsFast( Chaser.LocationCenter, Candidate.LocationCenter );
            // The comparison is strict, so when two units are equally near, the one found first in
            // FgPlayerUnits wins.
            if ( Nearest == null || Dist < NearestDist ) {
                Nearest = Candidate;
                NearestDist = Dist;
            }
        }
        // With no candidate of a listed type on the planet, the chaser's existing target is left
        // unchanged.
        if ( Nearest != null ) {
            //if they're already chasing a target that's close enough, then we'll not switch targets quite yet
            if ( Chaser.TargetOfGalaxyWideChase != null &&
                Configuration.ArrayContains( ChaseeTypes, Chaser.TargetOfGalaxyWideChase.UnitData.Immutable.Type ) &&
                Mat.ApproxDistanceBetweenPointsFast( Chaser.LocationCenter, Chaser.TargetOfGalaxyWideChase.LocationCenter, NearestDist + 2000 ) <= NearestDist + 2000 &&
                true
             )
                return;//don't switch this encounter; just stick with the existing one

            Chaser.TargetOfGalaxyWideChase = Nearest;
        }
    }
    /// <summary>
    /// Picks at most one ship type and its cost from a single roll, unless the entry is still
    /// waiting on an earlier pick.
    /// </summary>
    private void Helper_PickSingleRandomShipType( OffroadScenarioObjectEntry ObjEntry, ForegroundObjectType LowType,
        int lowRandomThreshold, int LowCost, ForegroundObjectType MediumType, int MediumRandomThreshold, int MediumCost,
        ForegroundObjectType HighType, int HighRandomThreshold, int HighCost ) {
        // A pending type means the previous pick has not yet spawned, so nothing new is chosen
        // until Helper_DoQuasiBuildingIncrement clears the list.
        if ( ObjEntry.GetHasAnyQuasiBuildingType() ) return;

        int Level = Game.Instance.GameRandomSim.Next( 0, 100 );
        // A tier set to None is skipped, and the same roll falls through to the next tier's
        // threshold. For example, with LowType None, a roll of 10 and a medium threshold of 50,
        // medium is chosen. A roll past every active threshold picks nothing.
        if ( LowType != ForegroundObjectType.None && Level < lowRandomThreshold ) { //low
            ObjEntry.AddQuasiBuildingType( LowType );
            ObjEntry.AccumulatedQuasiBuildPointGoal = LowCost;
        } else if ( MediumType != ForegroundObjectType.None && Level < MediumRandomThreshold ) { //medium
            ObjEntry.AddQuasiBuildingType( MediumType );
            ObjEntry.AccumulatedQuasiBuildPointGoal = MediumCost;
        } else if ( HighType != ForegroundObjectType.None && Level < HighRandomThreshold ) { //high
            ObjEntry.AddQuasiBuildingType( HighType );
            ObjEntry.AccumulatedQuasiBuildPointGoal = HighCost;
        }
    }
    /// <summary>
    /// One buffer is shared by every scenario instance, and it is cleared both before and after
    /// each use.
    /// </summary>
    private static readonly ZenmevelCharacterBuffer logging_DoQuasiBuildingIncrement = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Adds points to the builder's entry and, once they pass the goal, spawns every pending type
    /// at the builder's position and resets the entry for the next pick.
    /// </summary>
    private void Helper_DoQuasiBuildingIncrement( Planet Planet, ForegroundObject Builder, OffroadScenarioObjectEntry BuilderEntry, int PointsToGain ) {
        // Without pending types no points build up, so the entry holds its total until a pick adds
        // a type.
        if ( !BuilderEntry.GetHasAnyQuasiBuildingType() ) return;

        BuilderEntry.AccumulatedQuasiBuildPoints += PointsToGain;
        // The check is strictly greater than the goal, so reaching the goal exactly does not spawn
        // yet.
        if ( BuilderEntry.AccumulatedQuasiBuildPoints > BuilderEntry.AccumulatedQuasiBuildPointGoal ) {
            // The detailed log is written only when advanced logging is on and more than one type
            // is pending.
            bool DoLogging = Game.Instance.GameSettings.EnableAdvancedLogging && BuilderEntry.QuasiBuildingTypes.Count > 1;
            if ( DoLogging ) {
                logging_DoQuasiBuildingIncrement.Clear();
                logging_DoQuasiBuildingIncrement.Add( "Scenario type: " );
                logging_DoQuasiBuildingIncrement.Add( this.TypeData.Type.ToString() );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                logging_DoQuasiBuildingIncrement.Add( Builder.UnitData.Immutable.Type.ToString() );
                logging_DoQuasiBuildingIncrement.Add( " #" ).Add( Builder.FGObjectNumber );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                logging_DoQuasiBuildingIncrement.Add( "Hit goal of " ).Add( BuilderEntry.AccumulatedQuasiBuildPointGoal );
                logging_DoQuasiBuildingIncrement.Add( " with increment of " ).Add( PointsToGain );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                logging_DoQuasiBuildingIncrement.Add( "And spawned:" );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
            }

            //spawn!
            for ( int i = 0; i < BuilderEntry.QuasiBuildingTypes.Count; i++ ) {
                ForegroundObjectType Type = BuilderEntry.QuasiBuildingTypes[i];
                // Each pending type spawns one unit, in list order, at the builder's current
                // center.
                Helper_SpawnMinorFactionOrFirstNormalPlayerUnit( Planet, Builder.LocationCenter, Type, 1 );
                if ( DoLogging ) {
                    logging_DoQuasiBuildingIncrement.Add( Type.ToString() );
                    logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                }
            }

            if ( DoLogging ) {
                // This estimate divides the goal by the increment and treats each call as one
                // second. For example, a goal of 3000 with an increment of 25 reports 120 seconds.
                logging_DoQuasiBuildingIncrement.Add( "At this rate, would hit same goal in approximately " ).Add( ( ( FInt )BuilderEntry.AccumulatedQuasiBuildPointGoal / ( FInt )PointsToGain ).IntValue ).Add( " seconds" );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                logging_DoQuasiBuildingIncrement.Add( "logging_lastAllyMultiplier:" ).Add( logging_lastAllyMultiplier.ReadableString );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                logging_DoQuasiBuildingIncrement.Add( "logging_lastEnemyMultiplier:" ).Add( logging_lastEnemyMultiplier.ReadableString );
                logging_DoQuasiBuildingIncrement.Add( Environment.NewLine );
                Configuration.WriteToInfoFile( "LogicLog_OffroadScenarios.txt", "Doing Large Starbase Spawn; Game Time: " + Configuration.ToTimespanString( Game.Instance.GameSecond ) + Environment.NewLine + logging_DoQuasiBuildingIncrement.ToString() );
                logging_DoQuasiBuildingIncrement.Clear();
            }

            // The goal is subtracted rather than the points being zeroed, so any overflow carries
            // forward. For example, 950 points plus 80 gives 1030 against a goal of 1000, leaving
            // 30 after the spawn.
            BuilderEntry.AccumulatedQuasiBuildPoints -= BuilderEntry.AccumulatedQuasiBuildPointGoal;
            BuilderEntry.AccumulatedQuasiBuildPointGoal = 0;
            BuilderEntry.QuasiBuildingTypes.Clear();
        }
    }
    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList ) {
        OffroadScenarioType Type = TypeData.Type;
        switch ( Type ) {
            default:
                return;
        }
    }
    /// <summary>
    /// Chooses the owning player slot and cash value from the unit type's minor-faction stance,
    /// then asks for one AIBuyShip command per unit.
    /// </summary>
    private void Helper_SpawnMinorFactionOrFirstNormalPlayerUnit( Planet Planet, ZenmevelPoint Location, ForegroundObjectType UnitType, int Quantity ) {
        int SpawnWith = 0;
        ForegroundUnitType Type = DatabaseContent.UnitTypes[( int )UnitType];
        int CashToAdd = -97;
        // AIAlly types use slot 8. Stances other than these two keep slot 0 and the default cash
        // value.
        if ( Type.Immutable.MinorFactionStance == MinorFactionStance.AIAlly ) {
            SpawnWith = 8;
        } else if (Type.Immutable.MinorFactionStance == MinorFactionStance.NeverAMinorFaction) {
            CashToAdd = -33;
            // Non-minor-faction units go to the first player that starts with a human home command
            // station. If none does, the slot stays 0.
            for ( int i = 0; i < Game.Instance.players.Length; i++ ) {
                if ( Game.Instance.players[i].GetStartsWithHumanHomeCommandStation() ) {
                    SpawnWith = i;
                    break;
                }
            }
        }

        // Only the non-sim host issues the commands. On any other machine this method spawns
        // nothing.
        if ( Game.Instance.IsGameHostNonSim ) {
            for ( int i = 0; i < Quantity; i++ ) {
                GameCommand Command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                // The payload order (-1, unit type, player slot, planet, X, Y, cash) is positional
                // and must match what the AIBuyShip command reads.
                Command.Fill( new object[] { -1, ( int )UnitType, SpawnWith, Planet.PlanetNumber, Location.X, Location.Y, CashToAdd } );
                Game.Instance.RequestGameCommand( Command );
            }
        }
    }
    /// <summary>
    /// Returns the first linked planet that is not offroad, in LinkedPlanets order, or null when
    /// every neighbor is offroad.
    /// </summary>
    private Planet GetNormalSpaceNeighborToPlanet( Planet Planet ) {
        for ( int i = 0; i < Planet.LinkedPlanets.Count; i++ ) {
            Planet Candidate = Planet.LinkedPlanets[i];
            if ( Candidate.IsOffroad ) continue;
            return Candidate;
        }
        return null;
    }
    /// <summary>
    /// Get-or-create lookup keyed by FGObjectNumber. It never returns null, and a new entry is
    /// appended to ObjectEntries on a miss.
    /// </summary>
    private OffroadScenarioObjectEntry GetEntryForObject( ForegroundObject Object ) {
        for ( int i = 0; i < ObjectEntries.Count; i++ ) {
            OffroadScenarioObjectEntry Candidate = ObjectEntries[i];
            if ( Candidate.FGObjectNumber != Object.FGObjectNumber ) continue;
            return Candidate;
        }
        OffroadScenarioObjectEntry NewOne = OffroadScenarioObjectEntry.Create( Object.FGObjectNumber );
        ObjectEntries.Add( NewOne );
        return NewOne;
    }
    /// <summary>
    /// Unlike GetEntryForObject, this never creates an entry. It skips entries whose object no
    /// longer exists and returns the first match in list order, or null.
    /// </summary>
    private OffroadScenarioObjectEntry GetEntryForFirstObjectOfType( ForegroundObjectType TargetType ) {
        for ( int i = 0; i < ObjectEntries.Count; i++ ) {
            OffroadScenarioObjectEntry Candidate = ObjectEntries[i];
            ForegroundObject Object = Game.Instance.TryGetFgObject( Candidate.FGObjectNumber );
            if ( Object == null ) continue;
            if ( Object.UnitData.Immutable.Type != TargetType ) continue;
            return Candidate;
        }
        return null;
    }
    /// <summary>
    /// Drops entries whose object can no longer be found.
    /// </summary>
    private void CleanOutUnusedObjectEntries() {
        for ( int i = 0; i < ObjectEntries.Count; i++ ) {
            OffroadScenarioObjectEntry Candidate = ObjectEntries[i];
            if ( Game.Instance.TryGetFgObject( Candidate.FGObjectNumber ) != null ) continue;
            ObjectEntries.RemoveAt( i );
            // Stepping back keeps the element that shifted into this index from being skipped.
            i--;
        }
    }


    /// <summary>
    /// Each scenario type has exactly one winning stage, so this stays false while the scenario is
    /// in progress or lost. An unlisted type raises an assertion and reports false.
    /// </summary>
    public bool GetHasBeenCompletedSuccessfully() {
        OffroadScenarioType Type = TypeData.Type;
        switch ( Type ) {
            case OffroadScenarioType.ScenarioNotYetSelected: return false;
            case OffroadScenarioType.HumanMinersVsHumanMarauders: return Stage == OffroadScenarioStage.HumanMinersVsHumanMarauders_2_MaraudersDestroyed;
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire: return Stage == OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_3_EnemiesDestroyed;
            case OffroadScenarioType.MournersArcade: return Stage == OffroadScenarioStage.MournersArcade_2_PrisonsAndPrisonersCleared;
            case OffroadScenarioType.GraySpireArcade: return Stage == OffroadScenarioStage.GraySpireArcade_2_MalfunctionsStopped;
            case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips: return Stage == OffroadScenarioStage.ZenithRefugeesVZenithArchitectsAndColonyShips_2_ArchitectsDestroyed;
            case OffroadScenarioType.HumanRebelsRoamingEnclaveRescue: return Stage == OffroadScenarioStage.HumanRebelsRoamingEnclaveRescue_2_BossDestroyed;
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire: return Stage == OffroadScenarioStage.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_2_EnemiesDestroyed;
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids: return Stage == OffroadScenarioStage.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_2_EnemiesDestroyed;
            case OffroadScenarioType.BrawlRoyale: return Stage == OffroadScenarioStage.BrawlRoyale_2_EnemiesDestroyed;
            default:
                ZenmevelDebugging.ProcessAssertionFailure( "OffroadScenario.GetHasBeenCompletedSuccessfully() has no case defined for " + TypeData.Type );
                return false;
        }
    }
    /// <summary>
    /// This mirrors the success check: each type's single losing stage. An unlisted type likewise
    /// asserts and returns false.
    /// </summary>
    public bool GetHasBeenCompletedUnsuccessfully() {
        OffroadScenarioType Type = TypeData.Type;
        switch ( Type ) {
            case OffroadScenarioType.ScenarioNotYetSelected: return false;
            case OffroadScenarioType.HumanMinersVsHumanMarauders: return Stage == OffroadScenarioStage.HumanMinersVsHumanMarauders_Lost_MinersDestroyed;
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire: return Stage == OffroadScenarioStage.ZenithRefugeesVsNeinzulAstridsVsDarkSpire_Lost_RefugeesDestroyed;
            case OffroadScenarioType.MournersArcade: return Stage == OffroadScenarioStage.MournersArcade_Lost_MournersDestroyed;
            case OffroadScenarioType.GraySpireArcade: return Stage == OffroadScenarioStage.GraySpireArcade_Lost_GraySpireDestroyed;
            case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips: return Stage == OffroadScenarioStage.ZenithRefugeesVZenithArchitectsAndColonyShips_Lost_RefugeesDestroyed;
            case OffroadScenarioType.HumanRebelsRoamingEnclaveRescue: return Stage == OffroadScenarioStage.HumanRebelsRoamingEnclaveRescue_Lost_AlliesDestroyed;
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire: return Stage == OffroadScenarioStage.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire_Lost_AlliesDestroyed;
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids: return Stage == OffroadScenarioStage.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids_Lost_AlliesDestroyed;
            case OffroadScenarioType.BrawlRoyale: return Stage == OffroadScenarioStage.BrawlRoyale_Lost_AlliesDestroyed;
            default:
                ZenmevelDebugging.ProcessAssertionFailure( "OffroadScenario.GetHasBeenCompletedUnsuccessfully() has no case defined for " + TypeData.Type );
                return false;
        }
    }
    /// <summary>
    /// Counts foldouts of the given type owned by this player across all involved planets. Each
    /// planet ID is used directly as an index into the game's planet array.
    /// </summary>
    public int GetFoldoutCountControlledByPlayer( ForegroundObjectType Type, Player Player ) {
        int ToReturn = 0;
        for ( int i = 0; i < InvolvedPlanetIDs.Count; i++ ) {
            int PlanetID = InvolvedPlanetIDs[i];
            Planet Planet = Game.Instance.planets[PlanetID];
            for ( int j = 0; j < Planet.FgFoldouts.Count; j++ ) {
                ForegroundObject Candidate = Planet.FgFoldouts[j];
                if ( Candidate.UnitData.Player != Player ) continue;
                if ( Candidate.UnitData.Immutable.Type != Type ) continue;
                ToReturn++;
            }
        }
        return ToReturn;
    }
    /// <summary>
    /// Every scenario reads the same global multiplier from the shared scenario logic.
    /// </summary>
    public FInt GetDifficultyMultiplier() {
        return OffroadScenarioLogic.Instance.GetGeneralOffroadScenarioDifficultyMultiplier();
    }
    /// <summary>
    /// Only players in the FreeAgent or NormalAndFreeAgent role are counted. Heroes with no current
    /// planet are skipped.
    /// </summary>
    private int Helper_GetNumberOfHeroUnitsOnAnyInvolvedPlanet() {
        int ToReturn = 0;
        for ( int i = 0; i < Game.Instance.players.Length; i++ ) {
            Player Player = Game.Instance.players[i];
            if ( Player.HumanPlayerRole != HumanPlayerRole.FreeAgent &&
                Player.HumanPlayerRole != HumanPlayerRole.NormalAndFreeAgent ) continue;
            for ( int j = 0; j < Player.HumanHeroShips.Count; j++ ) {
                ForegroundObject FGO = Player.HumanHeroShips[j];
                if ( FGO.CurrentPlanet == null ) continue;
                if ( !InvolvedPlanetIDs.Contains( FGO.CurrentPlanet.PlanetNumber ) ) continue;
                ToReturn++;
            }
        }
        return ToReturn;
    }
    /// <summary>
    /// Returns true only in the six scenario types handled by GetMayThisUnitTargetThisOtherUnit,
    /// and only for mobile, non-default-splinter minor-faction units. Returning false spares other
    /// units that filter.
    /// </summary>
    public bool GetShouldThisUnitAskForSpecialTargetFilteringFromThisScenario( ForegroundObject AttackingShip ) {
        switch ( TypeData.Type ) {
            case OffroadScenarioType.HumanMinersVsHumanMarauders:
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
            case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips:
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
            case OffroadScenarioType.BrawlRoyale:
                break;
            default:
                return false; // we'll say no, just to not bother the consider code
        }

        //start with some basic exceptions
        if ( AttackingShip.UnitData.Immutable.BaseMoveSpeed <= 0 ) return false; //skip research barges, white dwarf, etc
        if ( AttackingShip.UnitData.Immutable.SplinterFactionType == SplinterFactionType.Default ) return false; //the lazy flagships, and any other unit that is back home can just not worry about it
        if ( AttackingShip.UnitData.Immutable.MinorFactionStance == MinorFactionStance.NeverAMinorFaction ) return false; //no players, don't do it

        return true;
    }
    /// <summary>
    /// In the six listed scenario types, a unit may not attack anything much farther away than the
    /// nearest enemy starbase on its planet. While that starbase stands, targets beyond it are
    /// refused.
    /// </summary>
    public bool GetMayThisUnitTargetThisOtherUnit( ForegroundObject AttackingShip, ForegroundObject PotentialTarget ) {
        switch ( TypeData.Type ) {
            case OffroadScenarioType.HumanMinersVsHumanMarauders:
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
            case OffroadScenarioType.ZenithRefugeesVZenithArchitectsAndColonyShips:
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
            case OffroadScenarioType.BrawlRoyale:
                //can't go anywhere else until your home is killed off
                //this is a per-player starbase, so only block if they are currently blocking that specific thing
                ForegroundObject Starbase = null;
                // The three temp fields cache one result per attacker and game second. The first
                // call for a new attacker or a new second clears the cache and rescans, and later
                // calls in the same second reuse the remembered starbase.
                bool NeedsToUpdate = false;
                if ( temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_AttackingFGObjectNumber != AttackingShip.FGObjectNumber ||
                    temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_GameSecond != Game.Instance.GameSecond ) {
                    //reset everything so we're looking for just starbases
                    temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_AttackingFGObjectNumber = AttackingShip.FGObjectNumber;
                    temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_GameSecond = Game.Instance.GameSecond;
                    temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_NearestStarbaseFGObjectNumber = -1;
                    NeedsToUpdate = true;
                } else {
                    Starbase = Game.Instance.TryGetFgObject( temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_NearestStarbaseFGObjectNumber );
                }
                // A rescan happens only on the first call of the pair. If the remembered starbase
                // dies or cannot be found later in that second, Starbase stays null and the target
                // is allowed.
                if ( Starbase == null && NeedsToUpdate ) {
                    if ( AttackingShip.CurrentPlanet != null ) {
                        int nearestDist = -1;
                        for ( int i = 0; i < AttackingShip.CurrentPlanet.FgPlayerUnits.Count; i++ ) {
                            ForegroundObject FGO = AttackingShip.CurrentPlanet.FgPlayerUnits[i];
                            //only consider valid starbases
                            switch ( AttackingShip.UnitData.Immutable.MinorFactionStance ) {
                                // Player allies look only at the four hostile starbase ship types.
                                case MinorFactionStance.PlayerAlly:
                                    switch ( FGO.UnitData.Immutable.ShipType ) {
                                        case ShipType.HumanMarauderStarbase:
                                        case ShipType.NeinzulAstridStarbase:
                                        case ShipType.DarkSpireStarbase:
                                        case ShipType.ZenithArchitectStarbase:
                                            break;
                                        default:
                                            continue;
                                    }
                                    break;
                                // Enemy-to-all units look at player-side starbases, plus Astrid
                                // starbases whose own stance is AIAlly.
                                case MinorFactionStance.EnemyToAll:
                                    switch ( FGO.UnitData.Immutable.ShipType ) {
                                        case ShipType.HumanMinerStarbase:
                                        case ShipType.ZenithRefugeeStarbase:
                                        case ShipType.NeinzulMournerStarbase:
                                        case ShipType.GraySpireStarbase:
                                        case ShipType.HumanResistanceStarbase:
                                            break;
                                        case ShipType.NeinzulAstridStarbase:
                                            if ( FGO.UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly ) {
                                                //this one is still a valid target!
                                                break;
                                            }
                                            continue;
                                        default:
                                            continue;
                                    }
                                    break;
                                // AI allies look at any starbase ship type whose own stance is not
                                // AIAlly. An attacker stance not listed in this switch leaves
                                // every unit on the planet as a candidate.
                                case MinorFactionStance.AIAlly:
                                    switch ( FGO.UnitData.Immutable.ShipType ) {
                                        case ShipType.HumanMinerStarbase:
                                        case ShipType.HumanMarauderStarbase:
                                        case ShipType.ZenithRefugeeStarbase:
                                        case ShipType.NeinzulAstridStarbase:
                                        case ShipType.DarkSpireStarbase:
                                        case ShipType.NeinzulMournerStarbase:
                                        case ShipType.GraySpireStarbase:
                                        case ShipType.ZenithArchitectStarbase:
                                        case ShipType.HumanResistanceStarbase:
                                            if ( FGO.UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly ) //don't consider allied stations
                                                continue;
                                            break;
                                        default:
                                            continue;
                                    }
                                    break;
                            }

                            // nearestDist starts at -1 and the first candidate is accepted through
                            // the null check. After that, only a strictly nearer one replaces it.
                            int dist = Mat.ApproxDistanceBetweenPointsFast( AttackingShip.LocationCenter, FGO.LocationCenter, nearestDist );
                            if ( Starbase == null || dist < nearestDist ) {
                                Starbase = FGO;
                                nearestDist = dist;
                            }
                        }
                    }
                }
                if ( Starbase == null ) {
                    //there isn't one -- that means this is not a consideration for us, and we must have already killed it off
                    return true;
                }
                // The result is stored here so the next calls for this attacker in the same second
                // can skip the scan.
                temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_NearestStarbaseFGObjectNumber = Starbase.FGObjectNumber;
                //we have one, and the question is whether this potential target is close enough to be considered valid
                //we'll say up to 200 more units than the distance to the starbase
                int DistToPotentialTarget = Mat.ApproxDistanceBetweenPointsFast( AttackingShip.LocationCenter, PotentialTarget.LocationCenter );
                int DistToStarbase = Mat.ApproxDistanceBetweenPointsFast( AttackingShip.LocationCenter, Starbase.LocationCenter );
                // The target must be within the starbase distance plus 200. For example, with the
                // starbase at 3000, a target at 3150 is allowed and one at 3300 is not. The
                // starbase itself always passes.
                if ( DistToPotentialTarget > ( DistToStarbase + 200 ) ) {
                    //too far; nope!
                    return false;
                }
                return true;
            default:
                return true;
        }
    }

    /// <summary>
    /// When a small starbase dies in one of the five large-variant scenario types, bonus build
    /// points go to the first tracked entry of the matching large starbase type.
    /// </summary>
    public void HandleDeathOf( ForegroundObject Unit ) {
        bool Large = false;
        switch ( TypeData.Type ) {
            case OffroadScenarioType.HumanMinersVsHumanMarauders:
            case OffroadScenarioType.ZenithRefugeesVsNeinzulAstridsVsDarkSpire:
            case OffroadScenarioType.HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire:
            case OffroadScenarioType.HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids:
            case OffroadScenarioType.BrawlRoyale:
                Large = true;
                break;
        }
        if ( Large ) {
            //this only applies if we're set to use the large version of this unit... have to swap some stuff in to if it is true
            ForegroundObjectType ReplaceType = ForegroundObjectType.None;
            switch ( Unit.UnitData.Immutable.Type ) {
                case ForegroundObjectType.HumanMinerStarbaseSmall:
                    ReplaceType = ForegroundObjectType.HumanMinerStarbaseLarge;
                    break;
                case ForegroundObjectType.HumanMarauderStarbaseSmall:
                    ReplaceType = ForegroundObjectType.HumanMarauderStarbaseLarge;
                    break;
                case ForegroundObjectType.ZenithRefugeeStarbaseSmall:
                    ReplaceType = ForegroundObjectType.ZenithRefugeeStarbaseLarge;
                    break;
                case ForegroundObjectType.ZenithArchitectStarbaseSmall:
                    ReplaceType = ForegroundObjectType.ZenithArchitectStarbaseLarge;
                    break;
                case ForegroundObjectType.NeinzulAstridStarbaseSmall:
                    ReplaceType = ForegroundObjectType.NeinzulAstridStarbaseLarge;
                    break;
                case ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseSmall:
                    ReplaceType = ForegroundObjectType.NeinzulAstridEnemyToAllStarbaseLarge;
                    break;
                case ForegroundObjectType.NeinzulMournerStarbaseSmall:
                    ReplaceType = ForegroundObjectType.NeinzulMournerStarbaseLarge;
                    break;
                case ForegroundObjectType.DarkSpireStarbaseSmall:
                    ReplaceType = ForegroundObjectType.DarkSpireStarbaseLarge;
                    break;
                case ForegroundObjectType.GraySpireStarbaseSmall:
                    ReplaceType = ForegroundObjectType.GraySpireStarbaseLarge;
                    break;
                case ForegroundObjectType.HumanResistanceStarbaseSmall:
                    ReplaceType = ForegroundObjectType.HumanResistanceStarbaseLarge;
                    break;
            }
            if ( ReplaceType != ForegroundObjectType.None ) {
                // Only an existing entry whose object is still alive receives the bonus, because
                // this lookup never creates an entry.
                OffroadScenarioObjectEntry Entry = GetEntryForFirstObjectOfType( ReplaceType );
                // The bonus is 1000 times one more than the highest champion mark. For example,
                // mark 2 gives 3000. It is spent only when Helper_DoQuasiBuildingIncrement next
                // runs for an entry that has pending types.
                if ( Entry != null )
                    Entry.AccumulatedQuasiBuildPoints += 1000 * ( 1 + OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked() );
            }
        }

    }
}
