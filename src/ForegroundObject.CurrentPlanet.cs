/*
 * Keeps a unit's planet membership in step with the planet's bookkeeping: per-team and per-player
 * rollups, many per-category unit lists, the command station and command post slots, and scouting
 * and intel records. SetCurrentPlanet first unregisters the unit from the old planet and then
 * registers it on the new one, and it marks the unit for an AI refresh. AISyncChecking decides,
 * once per unit per pass, whether to push that unit's state to the AI. It works within a shared
 * budget and resumes after the position reached on the last pass. PutInColdStorage and
 * RemoveFromColdStorage take eligible idle AI units off their planet and put them back through
 * SetCurrentPlanet without resetting their orders, and they restore the refresh flag afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ForegroundObject
{
    /// <summary>
    /// Only the non-sim host does anything here. A unit not synced in the given cycle window is
    /// forced to need a refresh. A unit needing one is sent only while the shared aiSyncsRemaining
    /// budget is positive and only if it hasn't already been sent this cycle. The
    /// IsAIRefreshNeededNonSim flag is never cleared in this method.
    /// </summary>
    public void AISyncChecking(int thisCurrentAISyncCycleMinus20, ref int aiSyncsRemaining)
    {
        if (!Game.Instance.IsGameHostNonSim)
            return;

        if (LastAISyncCycleNonSim < thisCurrentAISyncCycleMinus20)
            IsAIRefreshNeededNonSim = true;

        if (IsAIRefreshNeededNonSim
            && aiSyncsRemaining > 0
            && LastAISyncCycleNonSim < Game.Instance.CurrentAISyncCycleNonSim)
        {
            // Both throttling indexes must be set (not -1) before the unit's position in the
            // iteration can be compared with where the last pass stopped.
            bool perfStatsAreConnected = PerformanceThrottling.CurrentPlanetIndex != -1
                && PerformanceThrottling.CurrentFGObjectIndex != -1;

            // When the position is known, only units past the last recorded planet/unit pair are
            // sent, so a budget-limited pass picks up where the previous one ran out. For example,
            // if the last send was planet 3 unit 10, then planet 2 is skipped, planet 3 unit 7 is
            // skipped, and planet 3 unit 11 or planet 4 unit 0 is sent. With no position known,
            // the unit is sent unconditionally.
            if (!perfStatsAreConnected
                ||
                Game.Instance.HighestPlanetIndexAISyncReachedLastTime < PerformanceThrottling.CurrentPlanetIndex
                //handle the simple version of this too, where the planet is right, but the unit is different
                || (Game.Instance.HighestPlanetIndexAISyncReachedLastTime == PerformanceThrottling.CurrentPlanetIndex
                    && Game.Instance.HighestFGObjectIndexAISyncReachedLastTime < PerformanceThrottling.CurrentFGObjectIndex)
                )
            {
                AIUnit.SendStateToAI(this);
                aiSyncsRemaining--;
                // Recording the cycle stops a second send in the same cycle through the check
                // above.
                LastAISyncCycleNonSim = Game.Instance.CurrentAISyncCycleNonSim;

                // The resume point only moves forward on a send whose position is known.
                // Unconnected sends leave it where it was.
                if (perfStatsAreConnected)
                {
                    Game.Instance.HighestPlanetIndexAISyncReachedLastTime = PerformanceThrottling.CurrentPlanetIndex;
                    Game.Instance.HighestFGObjectIndexAISyncReachedLastTime = PerformanceThrottling.CurrentFGObjectIndex;
                }
            }
        }
    }

    /// <summary>
    /// Seconds left before cloaking recharges. The setter flags an AI refresh only when the value
    /// crosses zero in either direction on a unit that can cloak or is cloak-boosted. For example,
    /// 5 to 3 flags nothing, but 0 to 5 or 1 to 0 flags a refresh.
    /// </summary>
    public int CloakingRechargeSeconds
    {
        get
        {
            return cloakingRechargeSeconds;
        }
        set
        {
            if ( ( cloakingRechargeSeconds > 0 ) != ( value > 0 ) && ( this.UnitData.Immutable.HasCloaking || this.IsCloakingBoosted ) )
                IsAIRefreshNeededNonSim = true;
            cloakingRechargeSeconds = value;
        }
    }

    /// <summary>
    /// Same zero-crossing rule as CloakingRechargeSeconds: countdown changes that keep the same
    /// sign don't trigger an AI refresh.
    /// </summary>
    public int CloakingNoneSeconds
    {
        get
        {
            return cloakingNoneSeconds;
        }
        set
        {
            if ( ( cloakingNoneSeconds > 0 ) != ( value > 0 ) && ( this.UnitData.Immutable.HasCloaking || this.IsCloakingBoosted ) )
                IsAIRefreshNeededNonSim = true;
            cloakingNoneSeconds = value;
        }
    }

    /// <summary>
    /// Moves the unit to value, or off any planet when value is null. Setting the same planet does
    /// nothing. DoAllResets clears selection, settling, movement and orders.
    /// IsAnotherOtherThanColdStorageChange set to false limits the team rollup changes to AI teams.
    /// The leave half and the arrive half must test the same conditions for each list; otherwise a
    /// unit stays registered on a planet it has left, or is removed from a list it was never in.
    /// </summary>
    public void SetCurrentPlanet(Planet value, bool DoAllResets, bool IsAnotherOtherThanColdStorageChange)
    {
        if ( this.CurrentPlanet == value )
            return;
        // Cached per-planet data is dropped before the move so nothing computed for the old planet
        // is carried over.
        PlayerReclamationAmounts = null; 
        WorkingIconGroup = null;
        ClearTargetingDataAndReleaseHeapSpace();
        if (CurrentPlanet != null)
        {
            // Unregisters from the old planet. This must happen while CurrentPlanet still points
            // at the old planet, before it is reassigned further down.
            CurrentPlanet.FgPlayerUnits.Remove(this);
                PlanetUnitRollup p = null;
                for (int i = 0; i < CurrentPlanet.TeamUnits.Length; i++)
                {
                    p = CurrentPlanet.TeamUnits[i];
                    // On a cold storage move only AI team rollups are changed, so the other teams'
                    // rollups keep counting a stored unit.
                    if ( IsAnotherOtherThanColdStorageChange || p.IsAITeam )
                        p.RemoveShip(this);
                }

                // Units with an interplanetary effect are also counted in the team rollups of
                // every planet linked to their planet, so they are removed from those too.
                if (UnitData.Immutable.HasInterplanetaryEffect)
                {
                    Planet planet;
                    for ( int i = 0; i < CurrentPlanet.LinkedPlanets.Count; i++ )
                    {
                        planet = CurrentPlanet.LinkedPlanets[ i ];
                        for ( int j = 0; j < planet.TeamUnits.Length; j++ )
                        {
                            p = planet.TeamUnits[ j ];
                            if ( IsAnotherOtherThanColdStorageChange || p.IsAITeam )
                                p.RemoveShip( this );
                        }
                    }
                }

                PlanetUnitHumanRollup ph = null;
                for (int i = 0; i < CurrentPlanet.PlayerUnits.Length; i++)
                {
                    ph = CurrentPlanet.PlayerUnits[i];
                    // Player rollup slots marked as empty players are skipped here and in the
                    // matching add loop.
                    if ( !ph.IsEmptyPlayer )
                        ph.RemoveShip(this);
                }

            if ( this.UnitData.Immutable.IsWarpGateWave
                || this.UnitData.Immutable.IsWarpGateReinforce
                )
                CurrentPlanet.FgWarpGates.Remove( this );
            if ( this.UnitData.Immutable.IsWarpGateWave )
                CurrentPlanet.FgWarpGatesWave.Remove( this );
            if ( this.UnitData.Immutable.IsWarpGateReinforce )
                CurrentPlanet.FgWarpGatesReinforce.Remove( this );
            if ( this.UnitData.Immutable.IsWarpJammer )
                CurrentPlanet.FgWarpJammers.Remove( this );
            if ( this.UnitData.Immutable.IsCapturableBad )
                CurrentPlanet.FgCapturablesBad.Remove( this );
            if ( this.UnitData.Immutable.IsCapturableGood )
                CurrentPlanet.FgCapturablesGood.Remove( this );
            if ( this.UnitData.Immutable.IsFoldout )
                CurrentPlanet.FgFoldouts.Remove( this );
            if ( this.UnitData.Immutable.CreatesEventFlareAlways
                || ( this.UnitData.Immutable.CreatesEventFlareIfMinorFaction
                        && this.ActionStatus == ActionStatus.MinorFaction ) )
                CurrentPlanet.FgEventFlareCreators.Remove( this );
            if ( this.UnitData.Immutable.HumanPerPlanetShipCap > 0 )
                CurrentPlanet.FgPerPlanetShipCapUnits.Remove( this );
            if ( this.UnitData.Immutable.IsBugForBugsprayPurposes )
                CurrentPlanet.FgBugsForBugsprayPurposesUnits.Remove( this );
            if ( this.UnitData.Immutable.IsAITachyonJammer )
                CurrentPlanet.FgAITachyonJammers.Remove( this );
            if ( this.UnitData.Immutable.IsAITractorJammer )
                CurrentPlanet.FgAITractorJammers.Remove( this );
            if ( this.UnitData.Immutable.IsAIGravityJammer )
                CurrentPlanet.FgAIGravityJammers.Remove( this );
            if ( this.UnitData.Immutable.IsAIForcefieldJammer )
                CurrentPlanet.FgAIForcefieldJammers.Remove( this );
            if ( this.UnitData.Immutable.IsAISupplyJammer )
                CurrentPlanet.FgAISupplyJammers.Remove( this );
            if ( this.UnitData.Immutable.Type == ForegroundObjectType.ShowdownDevice )
                CurrentPlanet.FgShowdownDevices.Remove( this );
            if ( this.UnitData.Immutable.Type == ForegroundObjectType.AIDesignBackupServer )
                CurrentPlanet.FgDesignBackupServers.Remove( this );
            if ( this.UnitData.Immutable.CanBeDestroyedBySabotage && this.UnitData.PlayerNumber >= 8 )
                CurrentPlanet.FgCanBeSabotagedUnits.Remove( this );

            switch (this.UnitData.Immutable.ShipType)
            {
                // When the departing station is the planet's registered command station, the
                // planet loses its controller (-1). The owner's unit types are reset for any
                // command station that leaves.
                case ShipType.Command_Station:
                    if (CurrentPlanet.OrbitalCommandStation == this)
                    {
                        CurrentPlanet.OrbitalCommandStation = null;
                        CurrentPlanet.SetControllingPlayer(-1);
                    }
                    UnitData.Player.ResetUnitTypes();
                    break;
                case ShipType.Command_Post:
                case ShipType.WormholeGuardPost:
                    CurrentPlanet.CommandPosts.Remove(this);
                    break;
            }

            // Per-type lists. The NomadBeaconHacker and NewPlanetaryArmorInhibitor cases
            // deliberately fall to no list, here and in the matching add switch.
            switch (this.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.MetalHarvester:
                case ForegroundObjectType.MetalHarvesterII:
                case ForegroundObjectType.MetalHarvesterIII:
                    CurrentPlanet.FgMetalHarvesters.Remove(this);
                    CurrentPlanet.FgHarvesters.Remove( this );
                    break;
                case ForegroundObjectType.AlarmPost:
                case ForegroundObjectType.AlarmPostSpecialForces:
                    CurrentPlanet.FgAlarms.Remove(this);
                    break;
                case ForegroundObjectType.MiningGolem:
                    CurrentPlanet.FgMiningGolems.Remove(this);
                    break;
                case ForegroundObjectType.RebellingHumanColony:
                    CurrentPlanet.FgRebellingColonies.Remove(this);
                    break;
                case ForegroundObjectType.ZenithTradeShip:
                    CurrentPlanet.FgTraders.Remove(this);
                    break;
                case ForegroundObjectType.DevourerGolem:
                    CurrentPlanet.FgDevourers.Remove( this );
                    break;
                case ForegroundObjectType.EnergyCollector:
                    CurrentPlanet.FgEnergyCollectors.Remove( this );
                    break;
                case ForegroundObjectType.PlanetaryCloaker:
                    CurrentPlanet.FgPlanetaryCloakers.Remove( this );
                    break;
                case ForegroundObjectType.GravityDrillStation:
                    CurrentPlanet.FgGravityDrills.Remove( this );
                    break;
                case ForegroundObjectType.MatterConverter:
                    CurrentPlanet.FgMatterConverters.Remove( this );
                    break;
                case ForegroundObjectType.WormholeAI:
                    CurrentPlanet.FgAIWormholes.Remove( this );
                    break;
                case ForegroundObjectType.AIBarracks:
                case ForegroundObjectType.AICarrier:
                case ForegroundObjectType.AICarrierII:
                case ForegroundObjectType.AICarrierIII:
                case ForegroundObjectType.AICarrierIV:
                case ForegroundObjectType.AICarrierV:
                    CurrentPlanet.FgAIBarracks.Remove( this );
                    break;
                case ForegroundObjectType.NomadBeacon:
                case ForegroundObjectType.NomadBeaconBroken:
                    CurrentPlanet.FgNomadBeacons.Remove( this );
                    break;
                case ForegroundObjectType.WarpRelay:
                    CurrentPlanet.FgWarpRelays.Remove( this );
                    break;
                case ForegroundObjectType.ExodianBlade:
                case ForegroundObjectType.ExodianBladeBroken:
                    CurrentPlanet.FgExodianBlades.Remove( this );
                    break;
                case ForegroundObjectType.NomadBeaconHacker:
                    break;
                case ForegroundObjectType.NewPlanetaryArmorInhibitor:
                    break;

                case ForegroundObjectType.Reptite:
                case ForegroundObjectType.Pysite:
                case ForegroundObjectType.Xampite:
                case ForegroundObjectType.Ebonite:
                case ForegroundObjectType.Adamantite:
                case ForegroundObjectType.Titanite:
                    CurrentPlanet.FgOtherResources.Remove( this );
                    break;

                case ForegroundObjectType.FallenSpire_SpireCityHub:
                    CurrentPlanet.FgSpireHubs.Remove( this );
                    break;
            }

            if ( this.UnitData.Immutable.ShipType == ShipType.Command_Post
                && this.UnitData.Immutable.Type != ForegroundObjectType.SpecialForcesCommandPost
                && this.UnitData.Immutable.Type != ForegroundObjectType.SpecialForcesCommandPostNoAIP )
                    CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts.Remove( this );
            
            if ( this.UnitData.Immutable.AIProvidesExternalInvincibilityForAICommandStations )
                CurrentPlanet.FgAICommandShieldingGuardPosts.Remove( this );
            // These tests read current production values rather than the ones seen on arrival, so
            // the unit is only removed from these lists if the value is still nonzero.
            if ( this.UnitData.FinalMetalProduction != 0 )
                CurrentPlanet.FgMetalProducers.Remove( this );
            if ( this.UnitData.EnergyProduction != 0 )
                CurrentPlanet.FgEnergyProducers.Remove( this );
            if ( this.UnitData.Immutable.ShouldGrantExperienceToPlayerForNearbyKills )
                CurrentPlanet.FgExperienceGainingUnits.Remove( this );


            // Selection is only dropped on a full reset, so cold storage moves leave it unchanged.
            if ( this.IsSelectedNonSim && this.CurrentPlanet != value )
                if (DoAllResets)
                    this.IsSelectedNonSim = false;
        }
        // The rollup cache is cleared and the planet reassigned only after the unit is
        // unregistered from the old planet. From here on, CurrentPlanet refers to the new planet,
        // or is null.
        CurrentRollup = null;
        CurrentPlanet = value;
        if ( DoAllResets )
            IsSettledAtLocation = false;
        this.IsAIRefreshNeededNonSim = true;

        // A full reset wipes movement targets, assist and transport links, destination and queued
        // commands. Cold storage moves pass false and keep all of these for when the unit returns.
        if ( DoAllResets )
        {
            IsAttackMoving = false;
            this.FocalPoint = ZenmevelPoint.Create( 0, 0 );
            this.IsWaitingAtFocalPoint = false;
            this.SetIsFreeRoaming( false );
            OtherObjectToMoveTowards = null;
            this.SetObjectToAssist( null, "plc", false );
            ObjectToTransport = null;
            FadingOutToWormhole = null;
            this.ClearDestination( false );
            this.ClearCommands( false, false, false, false );
            this.ClearCommandsExceptType( UnitCommandType.Wormhole );
        }

        // Boosts this unit was giving out are withdrawn on any move: munitions boosts are zeroed
        // outright, and each armor boost is undone by decrementing the target's count, which also
        // flags the target for an AI refresh.
        if ( this.MunitionsBoostObjects != null )
        {
            ForegroundObject unit;
            for ( int i = 0; i < MunitionsBoostObjects.Count; i++ )
            {
                unit = MunitionsBoostObjects[ i ];
                unit.InternalMunitionsBoostedAmount = Mat.Zero;
            }
            this.MunitionsBoostObjects.Clear();
        }
        if ( this.ArmorBoostObjects != null )
        {
            ForegroundObject unit;
            for ( int i = 0; i < ArmorBoostObjects.Count; i++ )
            {
                unit = ArmorBoostObjects[ i ];
                unit.InternalArmorBoostedCount--;
                unit.IsAIRefreshNeededNonSim = true;
            }
            this.ArmorBoostObjects.Clear();
        }

        // Tachyon beam and cloaking boost links are cleared without touching the other side.
        if ( this.TachyonBeamObjects != null )
            this.TachyonBeamObjects.Clear();
        if ( this.CloakingBoostObjects != null )
            this.CloakingBoostObjects.Clear();

        // The unit is released from a tractor beam only when the holder is on another planet and
        // cannot move. A holder that can move keeps the unit.
        if ( this.HeldByTractorBeam != null 
            && this.HeldByTractorBeam.CurrentPlanet != value
            && this.HeldByTractorBeam.UnitData.MoveSpeed == 0 )
            HeldByTractorBeam.RemoveTractorBeamObject( this );

        // Everything below runs only when the unit lands on a planet; a null value (leaving for
        // cold storage, for example) stops after the cleanup above.
        if (CurrentPlanet != null)
        {
            // The team rollup is found by mapping the player number to a team index, while the
            // player's own rollup is indexed directly by player number.
            this.CurrentRollup = value.TeamUnits[Player.PlayerToTeam(UnitData.PlayerNumber, false)];
            this.CurrentMyRollup = value.PlayerUnits[this.UnitData.PlayerNumber];

                // Mirror of the removal loops: same AI-only rule for cold storage, same
                // linked-planet spread, same skipping of empty players.
                PlanetUnitRollup p = null;
                for (int i = 0; i < CurrentPlanet.TeamUnits.Length; i++)
                {
                    p = CurrentPlanet.TeamUnits[i];
                    if ( IsAnotherOtherThanColdStorageChange || p.IsAITeam )
                        p.AddShip(this);
                }
                if (UnitData.Immutable.HasInterplanetaryEffect)
                {
                    Planet planet;
                    for ( int i = 0; i < CurrentPlanet.LinkedPlanets.Count; i++ )
                    {
                        planet = CurrentPlanet.LinkedPlanets[ i ];
                        for ( int j = 0; j < planet.TeamUnits.Length; j++ )
                        {
                            p = planet.TeamUnits[ j ];
                            if ( IsAnotherOtherThanColdStorageChange || p.IsAITeam )
                                p.AddShip( this );
                        }
                    }
                }

                PlanetUnitHumanRollup ph = null;
                for (int i = 0; i < CurrentPlanet.PlayerUnits.Length; i++)
                {
                    ph = CurrentPlanet.PlayerUnits[i];
                    if (!ph.IsEmptyPlayer)
                        ph.AddShip(this);
                }

            // Units flagged IsAtBottom go to the front of the planet's unit list and the rest go
            // to the end, so list order follows this flag.
            if ( UnitData.Immutable.IsAtBottom )
                CurrentPlanet.FgPlayerUnits.Insert(0, this);
            else
                CurrentPlanet.FgPlayerUnits.Add(this);

            ForegroundObject bO;
            // Units held in this unit's tractor beam come along with a full reset when they can go
            // through wormholes; the rest are released. The i-- keeps the loop on the element that
            // moved into slot i when the released unit left the list.
            if ( this.TractorBeamObjects != null
                && this.TractorBeamObjects.Count > 0 )
                for ( int i = 0; i < this.TractorBeamObjects.Count; i++ )
                {
                    bO = TractorBeamObjects[ i ];
                    if ( bO.UnitData.Immutable.CanGoThroughWormholes )
                        bO.SetCurrentPlanet( value, true, true );
                    else
                    {
                        this.RemoveTractorBeamObject( bO );
                        i--;
                    }
                }

            if ( this.UnitData.Immutable.IsWarpGateWave
                 || this.UnitData.Immutable.IsWarpGateReinforce )
                CurrentPlanet.FgWarpGates.Add( this );
            if ( this.UnitData.Immutable.IsWarpGateWave )
                CurrentPlanet.FgWarpGatesWave.Add( this );
            if ( this.UnitData.Immutable.IsWarpGateReinforce )
                CurrentPlanet.FgWarpGatesReinforce.Add( this );
            if ( this.UnitData.Immutable.IsWarpJammer )
                CurrentPlanet.FgWarpJammers.Add( this );
            if ( this.UnitData.Immutable.IsCapturableBad )
                CurrentPlanet.FgCapturablesBad.Add( this );
            if ( this.UnitData.Immutable.IsCapturableGood )
                CurrentPlanet.FgCapturablesGood.Add( this );
            if ( this.UnitData.Immutable.IsFoldout )
                CurrentPlanet.FgFoldouts.Add( this );
            if (this.UnitData.Immutable.CreatesEventFlareAlways
                || (this.UnitData.Immutable.CreatesEventFlareIfMinorFaction
                        && this.ActionStatus == ActionStatus.MinorFaction))
                CurrentPlanet.FgEventFlareCreators.Add( this );
            if ( this.UnitData.Immutable.HumanPerPlanetShipCap > 0 )
                CurrentPlanet.FgPerPlanetShipCapUnits.Add( this );
            if ( this.UnitData.Immutable.IsBugForBugsprayPurposes )
                CurrentPlanet.FgBugsForBugsprayPurposesUnits.Add( this );
            if ( this.UnitData.Immutable.IsAITachyonJammer )
                CurrentPlanet.FgAITachyonJammers.Add( this );
            if ( this.UnitData.Immutable.IsAITractorJammer )
                CurrentPlanet.FgAITractorJammers.Add( this );
            if ( this.UnitData.Immutable.IsAIGravityJammer )
                CurrentPlanet.FgAIGravityJammers.Add( this );
            if ( this.UnitData.Immutable.IsAIForcefieldJammer )
                CurrentPlanet.FgAIForcefieldJammers.Add( this );
            if ( this.UnitData.Immutable.IsAISupplyJammer )
                CurrentPlanet.FgAISupplyJammers.Add( this );
            if ( this.UnitData.Immutable.Type == ForegroundObjectType.ShowdownDevice )
                CurrentPlanet.FgShowdownDevices.Add( this );
            if ( this.UnitData.Immutable.Type == ForegroundObjectType.AIDesignBackupServer )
                CurrentPlanet.FgDesignBackupServers.Add( this );
            if ( this.UnitData.Immutable.CanBeDestroyedBySabotage && this.UnitData.PlayerNumber >= 8 )
                CurrentPlanet.FgCanBeSabotagedUnits.Add( this );

            // When a normal-status unit arrives and its owner's record of who controls the planet
            // is out of date, the record is refreshed for the owner and for every player on the
            // same team, not only for the owner.
            if ( CurrentPlanet.LastKnownControllingPlayers[ UnitData.PlayerNumber ] != CurrentPlanet.ControllingPlayer
                 && this.ActionStatus == ActionStatus.Normal )
            {
                //here we identify all the players on the same team, and reset their intel as well
                    for ( int i = 0; i < CurrentPlanet.LastKnownControllingPlayers.Length; i++ )
                    {
                        if ( Player.AreSameTeam( UnitData.PlayerNumber, i ) )
                            CurrentPlanet.LastKnownControllingPlayers[ i ] = CurrentPlanet.ControllingPlayer;
                    }
            }

            // A non-AI scout plays the new-intel sound only when the planet has never been scouted
            // (a negative last-scouted second), then stamps the current game second.
            if ( this.UnitData.Immutable.IsScout
                && this.UnitData.Player.Type != PlayerType.AI )
            {
                if ( this.CurrentPlanet.LastScoutedGameSecond < 0 )
                    Game.Instance.PlaySound( "NewPlanetIntel", SoundType.Interface );
                this.CurrentPlanet.LastScoutedGameSecond = Game.Instance.GameSecond;
            }

            switch (this.UnitData.Immutable.ShipType)
            {
                case ShipType.Command_Post:
                case ShipType.WormholeGuardPost:
                    CurrentPlanet.CommandPosts.Add(this);
                    break;
                // An arriving command station replaces any station already registered there: the
                // old one dies first. Control passes to the new owner only once the station is no
                // longer self-building. The new station is registered whether or not it is still
                // building.
                case ShipType.Command_Station:
                    if ( CurrentPlanet.OrbitalCommandStation != null )
                        CurrentPlanet.OrbitalCommandStation.Die( DeathCause.CommandStationBeingReplaced_WithoutStall, null );
                    if ( !this.IsSelfBuilding )
                        CurrentPlanet.SetControllingPlayer( UnitData.PlayerNumber );
                    CurrentPlanet.OrbitalCommandStation = this;
                    break;
            }
            switch ( this.UnitData.Immutable.Type )
            {
                case ForegroundObjectType.MetalHarvester:
                case ForegroundObjectType.MetalHarvesterII:
                case ForegroundObjectType.MetalHarvesterIII:
                    CurrentPlanet.FgMetalHarvesters.Add( this );
                    CurrentPlanet.FgHarvesters.Add( this );
                    break;
                case ForegroundObjectType.AlarmPost:
                case ForegroundObjectType.AlarmPostSpecialForces:
                    CurrentPlanet.FgAlarms.Add( this );
                    break;
                case ForegroundObjectType.MiningGolem:
                    CurrentPlanet.FgMiningGolems.Add( this );
                    break;
                case ForegroundObjectType.RebellingHumanColony:
                    CurrentPlanet.FgRebellingColonies.Add( this );
                    break;
                case ForegroundObjectType.ZenithTradeShip:
                    CurrentPlanet.FgTraders.Add( this );
                    break;
                case ForegroundObjectType.DevourerGolem:
                    CurrentPlanet.FgDevourers.Add( this );
                    break;
                case ForegroundObjectType.EnergyCollector:
                    CurrentPlanet.FgEnergyCollectors.Add( this );
                    break;
                case ForegroundObjectType.PlanetaryCloaker:
                    CurrentPlanet.FgPlanetaryCloakers.Add( this );
                    break;
                case ForegroundObjectType.GravityDrillStation:
                    CurrentPlanet.FgGravityDrills.Add( this );
                    break;
                case ForegroundObjectType.MatterConverter:
                    CurrentPlanet.FgMatterConverters.Add( this );
                    break;
                case ForegroundObjectType.WormholeAI:
                    CurrentPlanet.FgAIWormholes.Add( this );
                    break;
                case ForegroundObjectType.AIBarracks:
                case ForegroundObjectType.AICarrier:
                case ForegroundObjectType.AICarrierII:
                case ForegroundObjectType.AICarrierIII:
                case ForegroundObjectType.AICarrierIV:
                case ForegroundObjectType.AICarrierV:
                    CurrentPlanet.FgAIBarracks.Add( this );
                    break;
                case ForegroundObjectType.NomadBeacon:
                case ForegroundObjectType.NomadBeaconBroken:
                    CurrentPlanet.FgNomadBeacons.Add( this );
                    break;
                case ForegroundObjectType.WarpRelay:
                    CurrentPlanet.FgWarpRelays.Add( this );
                    break;
                case ForegroundObjectType.ExodianBlade:
                case ForegroundObjectType.ExodianBladeBroken:
                    CurrentPlanet.FgExodianBlades.Add( this );
                    break;
                case ForegroundObjectType.NomadBeaconHacker:
                    break;
                case ForegroundObjectType.NewPlanetaryArmorInhibitor:
                    break;

                case ForegroundObjectType.Reptite:
                case ForegroundObjectType.Pysite:
                case ForegroundObjectType.Xampite:
                case ForegroundObjectType.Ebonite:
                case ForegroundObjectType.Adamantite:
                case ForegroundObjectType.Titanite:
                    CurrentPlanet.FgOtherResources.Add( this );
                    break;

                case ForegroundObjectType.FallenSpire_SpireCityHub:
                    CurrentPlanet.FgSpireHubs.Add( this );
                    break;
            }

            // Command posts other than the two special forces variants also go in the guard post
            // list, matching the leave test above.
            if ( this.UnitData.Immutable.ShipType == ShipType.Command_Post
                && this.UnitData.Immutable.Type != ForegroundObjectType.SpecialForcesCommandPost
                && this.UnitData.Immutable.Type != ForegroundObjectType.SpecialForcesCommandPostNoAIP )
                    CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts.Add( this );

            if ( this.UnitData.Immutable.AIProvidesExternalInvincibilityForAICommandStations )
                CurrentPlanet.FgAICommandShieldingGuardPosts.Add( this );
            if ( this.UnitData.FinalMetalProduction != 0 )
                CurrentPlanet.FgMetalProducers.Add( this );
            if ( this.UnitData.EnergyProduction != 0 )
                CurrentPlanet.FgEnergyProducers.Add( this );
            if ( this.UnitData.Immutable.ShouldGrantExperienceToPlayerForNearbyKills )
                CurrentPlanet.FgExperienceGainingUnits.Add( this );

            if ( this.UnitData.Immutable.IsScout
                && this.UnitData.Player.Type != PlayerType.AI
                && Game.Instance.GameSecond > 0 )
                this.CurrentPlanet.LastScoutedGameSecond = Game.Instance.GameSecond;
        }
    }

    /// <summary>
    /// Decides whether an AI unit may be put into cold storage. Guard-only types qualify only while
    /// guarding something. The unit also needs a type and AI behaviour that allow storage and must
    /// be completely idle. Armed, mobile, unguarding units are refused unless they are planetary
    /// roamers, and so are units waiting at a focal point or tied to a coordinating ship.
    /// </summary>
    private bool IsForColdStorage
    {
        get
        {
            if ( this.UnitData.Immutable.IsColdStorageOnlyWhenGuard
                && this.GuardingObject == null )
                return false;

            if ( this.UnitData.Immutable.CanBePutInColdStorage
                && this.AIBehaviorType.ShouldBeConsideredForColdStorage())
            {
                // Idle means full health, no engine damage, AI owned, not being removed or
                // self-building, normal status, no attack, ability or paralysis timers left and no
                // destination point. For example, a full-health AI guard with no commands passes
                // on to the checks below, but one with a single queued command is refused.
                if ( this.Health >= this.UnitData.MaxHealth 
                    && this.EngineDamage <= 0
                    && this.UnitData.Player.Type == PlayerType.AI
                    && !this.ToBeRemoved
                    && !this.IsSelfBuilding
                    && this.ActionStatus == ActionStatus.Normal
                    && this.AttackRechargeSeconds <= 0
                    && this.AbilityRechargeSeconds <= 0
                    && this.ParalysisSeconds <= 0
                    && Mat.IsPointEmpty( this.DestinationPoint ) )
                    {
                        if ( this.CurrentCommands != null && this.CurrentCommands.Count > 0 )
                            return false;
                    }
                    else
                        return false;

                // An armed unit that can move and guards nothing is kept active unless its
                // behaviour is PlantaryRoamer.
                if ( this.UnitData.AttackPower > 0 
                    && this.UnitData.MoveSpeed > 0 
                    && this.GuardingObject == null
                    && this.AIBehaviorType != AIBehaviorType.PlantaryRoamer
                     )
                    return false;

                if ( this.IsWaitingAtFocalPoint )
                    return false;

                if ( this.CoordinatingShip != null )
                    return false;
                return true;
            }
            else
                return false;
                
        }
    }
    /// <summary>
    /// Does nothing unless the unit is off-planet and has a cold storage planet. It returns the
    /// unit to that planet without a full reset and with the AI-only rollup rule, so its orders
    /// survive.
    /// </summary>
    public void RemoveFromColdStorage()
    {
        if ( this.CurrentPlanet != null || this.ColdStoragePlanet == null )
            return;
        // SetCurrentPlanet always raises the refresh flag; saving and restoring it keeps the round
        // trip through cold storage from forcing an AI sync.
        bool originalSetting = this.IsAIRefreshNeededNonSim;
        this.SetCurrentPlanet( this.ColdStoragePlanet, false, false );
        // The stored-unit list entry and the ColdStoragePlanet link are cleared only after the
        // unit is back on the planet.
        this.ColdStoragePlanet.FgColdStorageUnits.Remove( this );
        this.ColdStoragePlanet = null;
        this.IsAIRefreshNeededNonSim = originalSetting;
    }

    /// <summary>
    /// Returns true only when the unit was on a planet, wasn't already stored and passed
    /// IsForColdStorage. The unit keeps its orders and selection while stored, and only AI team
    /// rollups stop counting it.
    /// </summary>
    public bool PutInColdStorage()
    {
        if ( this.CurrentPlanet == null
            || this.ColdStoragePlanet != null )
            return false;
        if ( this.IsForColdStorage )
        {
            bool originalSetting = this.IsAIRefreshNeededNonSim;
            // The planet is recorded before the unit is taken off it, because SetCurrentPlanet
            // with null clears CurrentPlanet.
            this.ColdStoragePlanet = this.CurrentPlanet;
            this.SetCurrentPlanet( null, false, false );
            this.ColdStoragePlanet.FgColdStorageUnits.Add( this );
            // Restores the refresh flag that SetCurrentPlanet raised, so putting a unit into
            // storage does not by itself trigger an AI sync.
            this.IsAIRefreshNeededNonSim = originalSetting;
            return true;
        }
        return false;
    }
}
