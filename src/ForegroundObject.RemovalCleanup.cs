/*
 * Takes a foreground object out of play and applies the consequences of its removal. A one-shot
 * flag blocks re-entry. The object is then detached from its planet, targets, passengers, guards
 * and boosts. When TriggerEvents is true, death consequences follow: journal entries, AI
 * progression changes, counter waves, experience awards, linked guard post deaths, planet
 * destruction, EMP and tachyon pulses, and area explosions. The planet and rollup are cached
 * before SetCurrentPlanet(null) so later steps still know where the object died. Two static
 * scratch buffers are reset before each use. Tractor beam, guard, boost and loss bookkeeping at
 * the end runs whether or not events fire.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO.Compression;
using UnityEngine;

public partial class ForegroundObject
{
    /// <summary>
    /// Runs the whole teardown in one call. Several steps kill other objects through Die (linked
    /// guard posts, explosion victims, sibling home stations), so this method can be reached again
    /// for those objects while it is still running.
    /// </summary>
    public void RemovalEventCleanup(bool TriggerEvents)
    {
        // A second call for the same object returns here without doing anything, which stops
        // cascades of Die calls from processing one object twice.
        if (HasBeenRemoved)
        { return; }
        // The flag is set before any other work so that a re-entrant call triggered by the steps
        // below returns at the guard above.
        HasBeenRemoved = true;
        //makes sure nothing else does anything with this - set health to 0 first
        health = 0;

        SetToBeRemoved( false );
        // An object held in cold storage is taken out of it before the rest of the teardown.
        if ( ColdStoragePlanet != null )
            RemoveFromColdStorage();

        // Internal squadrons are spawned while the object still has its current planet, because
        // SetCurrentPlanet(null) runs a few lines further down.
        if ( UnitData.AbstractedAutoFactoryBuildPointsPerShip > 0 )
        {
            TriggerSpawnOfInternalSquadrons();
        }

        // When the guarded object is also the coordinating ship, leaving coordination handles the
        // detachment. Otherwise only the guard link is cleared.
        if ( GuardingObject != null )
        {
            if ( CoordinatingShip == GuardingObject )
                RemoveFromCoordination();
            else
                SetGuardingObject( null, true );
        }
        // The current kill target is captured before SetObjectToKill(null) clears it. The
        // explosion filters below let this former target through even when it is not
        // auto-targetable.
        ForegroundObject tempObjectToKill = ObjectToKill;

        // Planet and rollup are cached before detaching. Every later step works on cachedPlanet
        // and cachedRollup, which are null when the object was not on a planet, and several
        // branches test for that.
        Planet cachedPlanet = CurrentPlanet;
        PlanetUnitRollup cachedRollup = CurrentRollup;
        SetCurrentPlanet( null, true, true );

        SetObjectToAssist( null, "rem", false );
        SetObjectToKill( null, false, "rem", true );
        TargetOfGalaxyWideChase = null;
        // The owner is read once here and used for the low-power list, the AI/human branches and
        // carrier deployment further down.
        Player ownerPlayer = UnitData.Player;

        // A selected object disappearing changes the selection, so the selection refresh is
        // flagged and a frame redraw is forced.
        if ( IsSelectedNonSim )
        {
            Game.Instance.SelectedChangedNonSim = true;
            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        }
        ObjectToTransport = null;
        TransportingObject = null;
        //this one is not circular, it actually removes the objects from this list
        //so we don't really need the bothering to check TransportingObject != null before
        //calling RemoveObjectToTransport
        if ( TransportObjects != null )
        {
            // Passengers are released from the end of the list, one per iteration, until it is
            // empty. Each one is placed on the cached planet at this object's location. If this
            // object was cloaked, each passenger inherits temporary cloaking from it.
            while ( TransportObjects.Count > 0 )
            {
                ForegroundObject transported = TransportObjects[TransportObjects.Count-1];
                // The unit type count check runs while the passenger is still in the list, just
                // before it is removed.
                transported.CheckForSwallowingRelatedUnitTypeCountUpdates( null );
                TransportObjects.RemoveAt( TransportObjects.Count - 1 );
                transported.SetCurrentPlanet( cachedPlanet, true, true );
                transported.LocationCenter = LocationCenter;
                if ( CloakingLevel != CloakingLevel.None )
                    transported.InheritTemporaryCloakingFromParentObject();
            }
        }

        // Only non-AI owners keep a HumanLowPower list. Removing this object keeps a dead entry
        // out of it.
        if ( ownerPlayer != null && ownerPlayer.Type != PlayerType.AI &&
                ownerPlayer.HumanLowPower.Contains( this ) )
        {
            ownerPlayer.HumanLowPower.Remove( this );
        }

        // The local player's selection change also resets ship placement mode to normal input.
        if ( IsSelectedNonSim && UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber() )
        {
            Game.Instance.SelectedChangedNonSim = true;
            if ( Game.Instance.InputMode == InputMode.ShipPlacement )
                Game.Instance.InputMode = InputMode.Normal; //in case something is actually selected!
        }



        // Everything up to the matching closing brace runs only when TriggerEvents is true.
        // Passing false performs just the detachment and bookkeeping.
        if ( TriggerEvents )
        {
            // The death of an AI home command station counts the AI players that still list any
            // home command station. The win journal and epilogue are written only when that count
            // is zero. Example: two AI players, one with a home station left and one with none,
            // gives 1, and no entries are made.
            if ( UnitData.Immutable.IsAIHomeCommandStation ||
                 UnitData.Immutable.IsMobileAIHomeCommand )
            {
                int totalHomesRemaining = 0;
                foreach ( Player otherPlayer in Game.Instance.players )
                {
                    if ( otherPlayer.Type != PlayerType.AI )
                        continue;

                    if ( otherPlayer.CommandStationsHome.Count > 0 )
                        totalHomesRemaining++;
                }

                if ( totalHomesRemaining > 0 )
                {
                    //skip
                }
                else
                {
                    // The Fallen Spire logic gets the first chance to write a win entry. The
                    // generic VanillaGuerilla entry is written only if it wrote none. The Offroad
                    // scenario then gets its own chance, and the epilogue text is stored as a
                    // legacy entry stamped with the current game second.
                    if ( !SpecialLogic_FallenSpire.Instance.GenerateAppropriateWinJournalEntryIfAny() )
                        JournalEntry.GenerateNewJournalEntry( JournalEntryType.VanillaGuerilla );

                    OffroadScenarioLogic.Instance.GenerateAppropriateWinJournalEntryIfAny();

                    string tellMe = ProceduralJournalGeneration.GenerateEpilogueEntry();
                    LegacyJournalEntry LJE = new LegacyJournalEntry(
                        LegacyJournalEntryType.EPILOGUE, "Epilogue", tellMe, Game.Instance.GameSecond );
                    Game.Instance.LegacyJournalEntries.Add( LJE );
                }

                // This runs only for player number 8 when FirstAIPlayerPlots[0] is at least 1, or
                // for player number 9 when SecondAIPlayerPlots[0] is at least 1, and only while
                // the warp grid is up. It requests an AIBuyShip command at the dead station's
                // coordinates on the cached planet, then asks for a global defender mobilization.
                if ( ( UnitData.PlayerNumber == 8 && Game.Instance.Options.FirstAIPlayerPlots[0] >= 1 ) ||
                     ( ( UnitData.PlayerNumber == 9 && Game.Instance.Options.SecondAIPlayerPlots[0] >= 1 ) ) )
                {
                    if ( !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() )
                    {
                        GameCommand gc = GameCommand.Create( GameCommandType.AIBuyShip );
                        gc.Fill(
                            -1,
                            608, UnitData.PlayerNumber,
                            cachedPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, -1 );
                        Game.Instance.RequestGameCommand( gc );
                        AIPlotLogic_AdvancedHybrids.Instance.CallForGlobalMobilizationOfDefendersIfEnabled();
                    }
                }
            }




            // All kill rewards and penalties in this block are skipped while a unit relative chart
            // is being exported.
            if ( !Game.Instance.IsExportingUnitRelativeChart )
            {
                // The death effects in this inner block are skipped when the scrap type is
                // DeathEffectsDisabled or when the object was still self-building. The kill point
                // handling after the block still runs in those cases.
                if ( !(WasScrapped == ScrappedType.DeathEffectsDisabled ||
                       IsSelfBuilding )  )
                {
                    // The AI-only progression gain applies only when the owner is an AI player.
                    // The general gain applies for any owner, so a unit with both values set
                    // raises AI progression twice.
                    if ( ownerPlayer.Type == PlayerType.AI && UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly > 0 )
                        Player.IncrementAIProgression( UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly, Language.Current.GetValue("AIPChangeDescription_DeathAIOnly") + " " + UnitData.Immutable.ShortName );

                    if ( UnitData.Immutable.PositiveAIProgressionOnDeath > 0 )
                        Player.IncrementAIProgression( UnitData.Immutable.PositiveAIProgressionOnDeath, Language.Current.GetValue("AIPChangeDescription_Death") + " " + UnitData.Immutable.ShortName );

                    //from all mods
                    if ( !Game.Instance.Options.AIMods[9] )
                    {
                        // These two effects are skipped when AIMods[9] is set. The floor increase
                        // and the core post handling each also need their own positive value on
                        // the unit.
                        if ( UnitData.Immutable.AIPFloorIncreaseOnDeathIfNonLazyAI > 0 )
                            Player.IncrementAIPFloor( UnitData.Immutable.AIPFloorIncreaseOnDeathIfNonLazyAI, Language.Current.GetValue("AIPChangeDescription_Death") + " " +UnitData.Immutable.ShortName );

                        if ( UnitData.Immutable.TriggersExoOfThisBudgetOnDeathIfNonLazyAI > 0  && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() )
                            SpecialLogic_CoreGameShenanigans.Instance.HandleDeathOfCorePost( cachedPlanet );
                    }




                    // For a vengeful AI, the exo budget is the unit's base value times the
                    // effective AIP times 0.25, truncated by IntValue. Example: base 40, AIP 300
                    // gives 40 * 300 * 0.25 = 3000. Nothing happens while the warp grid is shut
                    // down.
                    if ( UnitData.Immutable.TriggersExoOfThisBudgetTimesAIPOnDeathIfVengefulAI > 0 && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() )
                    {
                        if ( UnitData.Player.AITypeData.IsVengeful )
                        {
                            FInt balancingFactor = FInt.FromParts(0, 250); //0.25
                            int tantrumBudget = ( UnitData.Immutable.TriggersExoOfThisBudgetTimesAIPOnDeathIfVengefulAI * UnitData.Player.AIProgressionLevelEffective * balancingFactor ).IntValue;

                            // With advanced logging on, the whole budget calculation is written
                            // out line by line. The planet name falls back to the text "null" when
                            // no planet was cached.
                            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                            {
                                string planetString = "null";
                                if ( cachedPlanet != null )
                                    planetString = cachedPlanet.Name;

                                ZenmevelCharacterBuffer zenmevelCharacterBuffer = new ZenmevelCharacterBuffer();
                                zenmevelCharacterBuffer.Add( "Triggering Vengeful Spawn due to death of " ).Add( UnitData.Immutable.Type.ToString() ).Add( " (#" ).Add( FGObjectNumber ).Add( ")" )
                                    .Add( " on " ).Add( planetString ).Add( "; Game Time: " ).Add( Configuration.ToTimespanString( Game.Instance.GameSecond ) ).Add( Environment.NewLine )
                                    .Add( "base vengeful value of unit = " ).Add( UnitData.Immutable.TriggersExoOfThisBudgetTimesAIPOnDeathIfVengefulAI ).Add( Environment.NewLine )
                                    .Add( "AIP = " ).Add( UnitData.Player.AIProgressionLevelEffective ).Add( Environment.NewLine )
                                    .Add( "balancing factor = " ).Add( balancingFactor.ReadableString ).Add( Environment.NewLine )
                                    .Add( "tantrum exo budget = base * AIP * balancing factor = " ).Add( tantrumBudget ).Add( Environment.NewLine );
                                Configuration.WriteToInfoFile( "LogicLog_EventAttackPopulation.txt", zenmevelCharacterBuffer.ToString() );
                            }

                            EventAttackLogic.Instance.TriggerQuickExo( tantrumBudget, false );
                        }
                    }

                    // Shark plot processing needs at least one of the three shark values on the
                    // unit and is skipped for decolonization. Plot slots 8 and 9 are checked on
                    // either AI player independently, so both handlers can run for a single death.
                    if ( UnitData.Immutable.OnDeathAIPIncreaseIfSharkPlotIsOn > 0 ||
                         UnitData.Immutable.OnDeathTriggersExoOfThisBudgetTimesAIPIfSharkPlotIsOn > 0 ||
                         UnitData.Immutable.OnDeathSharkPointIncreaseIfSharkPlotIsOn > 0 )
                    {
                        if ( WasScrapped != ScrappedType.Decolonization )
                        {
                            if ( Game.Instance.Options.FirstAIPlayerPlots[8] > 0 ||
                                 Game.Instance.Options.SecondAIPlayerPlots[8] > 0 )
                            {
                                AIPlotLogic_Shark.Instance.ProcessDeathOf( this );
                            }
                            if ( Game.Instance.Options.FirstAIPlayerPlots[9] > 0 ||
                                 Game.Instance.Options.SecondAIPlayerPlots[9] > 0 )
                            {
                                AIPlotLogic_Shark_B.Instance.ProcessDeathOf( this );
                            }
                        }
                    }

                    // The auto-creation cycle runs once per configured count on the cached planet.
                    // A value of 3 gives three calls. Nothing runs without a planet.
                    if ( UnitData.Immutable.OnDeath_DoesThisManyAutoCreationCyclesImmediately > 0 &&
                         cachedPlanet != null )
                    {
                        for ( int i = 0; i < UnitData.Immutable.OnDeath_DoesThisManyAutoCreationCyclesImmediately; i++ )
                            DoOneExecutionOfAutoCreatesInsideLogic( true, cachedPlanet );
                    }
                }

                // The kill point reduction starts from the unit's effective negative AIP. The
                // co-processor case below may overwrite it, and it is applied after the switch
                // even when death effects were disabled above.
                int kPointSubtraction = UnitData.GetEffectiveKillNegativeAIP();

                switch ( UnitData.Immutable.Type )
                {
                    case ForegroundObjectType.AISuperTerminal:
                    {
                        if ( cachedPlanet != null )
                        {
                            // A dead superterminal runs one last hack response tick if ticks were
                            // still pending, with a fresh counter starting at 0. The pending count
                            // is then zeroed either way, so no ticks remain queued for that
                            // planet.
                            if ( cachedPlanet.SuperterminalTicksToDoAfterSuperterminalDies > 0 )
                            {
                                int ticksDone = 0;
                                cachedPlanet.DoSuperterminalHackResponseTick( LocationCenter, ref ticksDone, true );
                            }
                            cachedPlanet.SuperterminalTicksToDoAfterSuperterminalDies = 0;
                        }
                        break;
                    }
                    case ForegroundObjectType.AICarrier:
                    case ForegroundObjectType.AICarrierII:
                    case ForegroundObjectType.AICarrierIII:
                    case ForegroundObjectType.AICarrierIV:
                    case ForegroundObjectType.AICarrierV:
                    case ForegroundObjectType.AIBarracks:
                    {
                        // Carriers and barracks that still hold units release them onto the planet
                        // where they died, through the cached rollup and owner.
                        if ( BarracksContainedUnits != null && BarracksContainedUnits.Count > 0 &&
                             cachedPlanet != null )
                        {
                            CarrierOrBarracksDeploy( cachedPlanet, cachedRollup, ownerPlayer, 0, false );
                        }
                        break;
                    }
                    case ForegroundObjectType.AICoProcessor:
                    {
                        // The tallies of UnitTypeCounts[503] are summed over AI players only. A
                        // positive total raises AI progression by 20.
                        int totalCount = 0;
                        foreach ( Player player in Game.Instance.players )
                        {
                            if ( player.Type != PlayerType.AI )
                                continue;
                            totalCount += player.UnitTypeCounts[503];
                        }
                        if ( totalCount > 0 )
                            Player.IncrementAIProgression( 20,
                                Language.Current.GetValue( "AIPChangeDescription_CoProcessor" ) );
                        else
                        {
                            // With a zero total, the kill reduction is replaced by a value picked
                            // from the highest AI difficulty: 90 at 9 or above, 105 at 8 or above,
                            // 120 below that. Example: a highest difficulty of 8.5 gives 105.
                            FInt highestDifficulty = Player.GetHighestAIPlayerDifficulty();
                            if ( highestDifficulty >= 9 )
                                kPointSubtraction = 90;
                            else if ( highestDifficulty >= 8 )
                                kPointSubtraction = 105;
                            else
                                kPointSubtraction = 120;
                        }
                        break;
                    }
                    case ForegroundObjectType.AIWarpCounterattackGuardPost:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostII:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostIII:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostIV:
                    case ForegroundObjectType.AIWarpCounterattackGuardPostV:
                    {
                        if ( WasScrapped != ScrappedType.DeathEffectsDisabled && // this gets around things such as this being destroyed in a ring-A
                              !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() && //don't do it if we are the ring-A core
                              !(SpecialLogic_FallenSpire.Instance.Stage == FallenSpireStoryStage.FinalShowdown ) ) //and don't do it during the final showdown of a fallen spire
                        {
                            // The wave's tech level is the largest of the AI's tech level, the
                            // planet's original AI tech level and the post's ship level. Example:
                            // 2, 3 and 4 give 4. The cached planet is dereferenced here without a
                            // null check.
                            int myTechLevel = UnitData.Player.AITechLevel;
                            if ( cachedPlanet.AIOriginalTechLevel > myTechLevel )
                                myTechLevel = cachedPlanet.AIOriginalTechLevel;
                            if ( UnitData.Immutable.ShipLevel > myTechLevel )
                                myTechLevel = UnitData.Immutable.ShipLevel;

                            // No wave is created when no target planet is found for the counter
                            // wave.
                            Planet otherPlanet = WaveLogic.GetTargetPlanetForCounterWave( ownerPlayer, UnitData.Immutable.ShipLevel );

                            if ( otherPlanet != null )
                            {
                                FInt waveScale = FInt.FromParts( 2, 0 ); // x2

                                bool isVerboseLogging = false;
                                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                                {
                                    Configuration.WriteToInfoFile( "LogicLog_AIMechanic_Waves_MainThread.txt",
                                        "Triggering " + UnitData.Immutable.Type +
                                        " Against Planet " + otherPlanet.Name +
                                        " At Distance " + otherPlanet.DistanceFromOtherPlanet +
                                        "; wave size factor: " + waveScale.ReadableString +
                                        "; Game Time: " + Configuration.ToTimespanString( Game.Instance.GameSecond ) );
                                    isVerboseLogging = true;
                                }
                                // The size factor grows by one for each human player or extra
                                // homeworld beyond the first. A count of 3 gives 3, so the wave
                                // strength is 2 * base * 3 = 6 times the base wave strength.
                                FInt waveSizeFactor = Mat.One;
                                if ( Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount > 1 )
                                    waveSizeFactor += ( Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount - 1 );
                                // Only the game host creates the wave, timed for 600 game seconds
                                // from now. A log buffer is passed only when advanced logging was
                                // enabled above.
                                if ( Game.Instance.IsGameHostNonSim )
                                {
                                    System.Text.StringBuilder verboseLogTo = null;
                                    if ( isVerboseLogging )
                                        verboseLogTo = new StringBuilder();

                                    WaveLogic.CreateWaveToPlanet( UnitData.Player, otherPlanet, otherPlanet, Game.Instance.GameSecond + 600,
                                        ownerPlayer.AIProgressionLevelEffective, myTechLevel, waveScale * UnitData.Player.GetBaseWaveStrength() * waveSizeFactor,
                                        ForegroundObjectType.None,
                                        false, UnitData.Immutable.ShortName, WaveOverrideType.None, true, verboseLogTo );
                                }
                            }
                        }
                        break;
                    }
                }

                // A positive reduction on an AI-owned unit, outside UI-less runs, is shown as a
                // negative progression alert. The same amount is then added to
                // NegativeAIProgressionOffset on every player in the list.
                if ( kPointSubtraction > 0 && UnitData.Player.Type == PlayerType.AI &&
                    !Game.IsUILess )
                {
                    Player.AddAIProgressionAlert( -kPointSubtraction, Game.Instance.GameSecond,
                        Language.Current.GetValue( "AIPChangeDescription_DeathAIOnly" ) + " " + UnitData.Immutable.ShortName );
                    foreach ( Player player in Game.Instance.players )
                        player.NegativeAIProgressionOffset += kPointSubtraction;
                }
                
                // Each of these two minor faction handlers receives the death only for the scrap
                // types listed in its switch. Other scrap types, such as Replaced or
                // Decolonization, are not reported to either.
                if ( Game.Instance.Options.AIMinorFactions[ 21 ] > 0 )
                {
                    switch ( WasScrapped )
                    {
                        case ScrappedType.NotScrapped:
                        case ScrappedType.Scrapped:
                        case ScrappedType.DeathEffectsDisabled:
                            MinorFactionLogic_DarkSpire.Instance.ProcessDeathOfUnitOn( this, cachedPlanet );
                            break;
                    }
                }
                if ( Game.Instance.Options.AIMinorFactions[ 9 ] > 0 )
                {
                    switch ( WasScrapped )
                    {
                        case ScrappedType.NotScrapped:
                        case ScrappedType.Scrapped:
                        case ScrappedType.DeathEffectsDisabled:
                        case ScrappedType.KilledByDevourerOrEnemyToAllEnclave:
                            MinorFactionLogic_RoamingEnclaves.Instance.ProcessDeathOfUnitOn( this, cachedPlanet );
                            break;
                    }
                }

                // Experience is awarded only when the cached planet has experience-gaining units
                // and the kill is worth a positive amount. The per-player flags are reset first,
                // so each player gains experience at most once per death, however many of its
                // units are present.
                if (cachedPlanet != null && cachedPlanet.FgExperienceGainingUnits.Count > 0)
                {
                    int baseExperiencePoints = GetExperienceThatShouldBeGrantedForKill( cachedPlanet );
                    if (baseExperiencePoints > 0)
                    {
                        for ( int i = 0; i < staticTemp_HasPlayerReceivedExperienceForThis.Length; i++ )
                            staticTemp_HasPlayerReceivedExperienceForThis[i] = false;

                        for (int i = 0; i < cachedPlanet.FgExperienceGainingUnits.Count; i++)
                        {
                            ForegroundObject fgObject = cachedPlanet.FgExperienceGainingUnits[i];
                            // For non-minor-faction units and for player or AI allies, units on
                            // the dead unit's team get nothing. Killing an ally-to-all unit grants
                            // nothing to anyone. Enemy-to-all and other stances grant to every
                            // player present.
                            switch ( UnitData.Immutable.MinorFactionStance )
                            {
                                case MinorFactionStance.NeverAMinorFaction:
                                case MinorFactionStance.PlayerAlly:
                                case MinorFactionStance.AIAlly:
                                    if ( Player.AreSameTeam( UnitData.Player.Number, fgObject.UnitData.Player.Number ) )
                                        continue; //don't grant any experience for the loss of a unit on the same team
                                    break;
                                case MinorFactionStance.AllyToAll: //don't grant experience for killing an ally to all
                                    continue;
                                case MinorFactionStance.EnemyToAll:
                                default:
                                    break;
                            }

                            // Flags are indexed by player number, so the static array must cover
                            // every player number that can appear here. When AIMinorFactions[25]
                            // is positive, no experience is gained, but the player is still marked
                            // as handled.
                            if (!staticTemp_HasPlayerReceivedExperienceForThis[ fgObject.UnitData.Player.Number ])
                            {
                                if (Game.Instance.Options.AIMinorFactions[25] <= 0 )
                                    fgObject.UnitData.Player.GainExperience( baseExperiencePoints );
                                staticTemp_HasPlayerReceivedExperienceForThis[fgObject.UnitData.Player.Number] = true;
                            }
                        }
                    }
                }
            }


            if ( UnitData.Immutable.ProtectsCoreAIGuardPosts )
            {
                if ( UnitData.Immutable.AllAreDestroyedWhenAnyAreDestroyed )
                {
                    // Every other live core guard post of the same type is killed. After each kill
                    // the index steps back, so the same slot is read again after Die. Posts
                    // already marked for removal, and this object itself, are skipped.
                    for ( int i = 0; i < Game.Instance.LastAIProtectingCoreAIGuardPostsSim.Count; i++ )
                    {
                        ForegroundObject otherCorePost = Game.Instance.LastAIProtectingCoreAIGuardPostsSim[i];

                        if ( otherCorePost.ToBeRemoved || otherCorePost == this ) continue;
                        if ( otherCorePost.UnitData.Immutable.Type != UnitData.Immutable.Type )
                            continue;

                        otherCorePost.SetHealth( 0, false, false, false );
                        otherCorePost.Die( DeathCause.OtherCSGNonADying );
                        i--;
                    }
                }
                else if ( UnitData.Immutable.LastIsDestroyedWhenOnlyOneRemains )
                {
                    // This scan looks for exactly one other live post of the same type. A second
                    // match resets survivor to null and stops the scan, so a lone survivor is
                    // killed and two or more are left alone. Example: posts A (this one), B and C
                    // give no kill, while A and B alone kill B.
                    ForegroundObject survivor = null;
                    ForegroundObject otherCorePost = null;
                    for ( int i = 0; i < Game.Instance.LastAIProtectingCoreAIGuardPostsSim.Count; i++ )
                    {
                        otherCorePost = Game.Instance.LastAIProtectingCoreAIGuardPostsSim[i];

                        if ( otherCorePost.ToBeRemoved || otherCorePost == this ) continue;
                        if ( otherCorePost.UnitData.Immutable.Type != UnitData.Immutable.Type )
                            continue;

                        if ( survivor == null )
                            survivor = otherCorePost;
                        else
                        {
                            survivor = null;
                            break;
                        }
                    }
                    if ( survivor != null )
                    {
                        survivor.SetHealth( 0, false, false, false );
                        survivor.Die( DeathCause.LastCSGADying );
                    }
                }
            }

            if ( cachedPlanet != null )
            {
                if ( UnitData.Immutable.NuclearExplosionLevelOnDeath > 0 )
                {
                    if ( !(WasScrapped == ScrappedType.DeathEffectsDisabled) )
                    {
                        // Level 1 destroys the planet where the object died. Level 2 also destroys
                        // each linked planet. Any higher level destroys every planet that is
                        // neither an obstacle nor offroad.
                        switch ( UnitData.Immutable.NuclearExplosionLevelOnDeath )
                        {
                            case 1:
                            {
                                cachedPlanet.DestroyPlanet( true, true, true, true, true );
                                break;
                            }
                            case 2:
                            {
                                if ( cachedPlanet.LinkedPlanets != null )
                                {
                                    foreach ( Planet otherPlanet in cachedPlanet.LinkedPlanets )
                                        otherPlanet.DestroyPlanet( true, true, true, true, true );
                                }
                                cachedPlanet.DestroyPlanet( true, true, true, true, true );
                                break;
                            }
                            default:
                            {
                                foreach (Planet planet in Game.Instance.planets)
                                {
                                    if ( planet.IsObstacle || planet.IsOffroad )
                                        continue;
                                    planet.DestroyPlanet(true, true, true, true, true);
                                }
                                break;
                            }
                        }
                    }
                }
                else if ( UnitData.Immutable.ShipType == ShipType.Command_Station )
                {
                    // For an AI command station, scorched earth takes precedence, then AIMods[4],
                    // then the home-station nuclear explosion. Only the first matching branch
                    // runs, and each passes a different set of flags to DestroyPlanet.
                    if ( ownerPlayer.Type == PlayerType.AI )
                    {
                        if ( ownerPlayer.AITypeData.GetsScorchedEarthLogic )
                            cachedPlanet.DestroyPlanet( true, true, false, false, true );
                        else if (Game.Instance.Options.AIMods[4])
                            cachedPlanet.DestroyPlanet( false, true, true, false, false );
                        else if ( UnitData.Immutable.IsAIHomeCommandStation )
                        {
                            cachedPlanet.DoNuclearExplosion();
                        }
                    }
                    else
                    {
                        // Unless the human station was replaced, units in team slot 0 on the
                        // planet that lose cloaking when a friendly station dies are forced
                        // uncloaked for 15 seconds.
                        if ( WasScrapped != ScrappedType.Replaced )
                        {
                            PlanetUnitRollup defenders = cachedPlanet.TeamUnits[ 0 ];
                            for ( int i = 0; i < defenders.AlliedUnits.Count; i++ )
                            {
                                ForegroundObject otherFG = defenders.AlliedUnits[ i ];
                                if ( otherFG.UnitData.Immutable.LosesCloakingWhenFriendlyCommandStationDies )
                                    otherFG.CloakingNoneSeconds = 15;
                            }
                        }
                    }
                }
                else
                {
                    // Only the listed home station types reach this switch, and only when their
                    // ship type is not Command_Station. Each of them causes a nuclear explosion on
                    // the planet.
                    switch ( UnitData.Immutable.Type )
                    {
                        case ForegroundObjectType.OrbitalCommandStationHome:
                        case ForegroundObjectType.OrbitalCommandStationHomeCore:
                        case ForegroundObjectType.OrbitalCommandStationHomeCoreII:
                        case ForegroundObjectType.OrbitalCommandStationHomeCoreIII:
                        {
                            cachedPlanet.DoNuclearExplosion();
                            break;
                        }
                    }
                }

                if (UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome )
                {
                    // The planet stops being a player home. Then every OrbitalCommandStationHome
                    // belonging to the same player number, on any planet, is killed with the cause
                    // NonHomeCommandStationsDieWithHomeCommand.
                    cachedPlanet.PlayerHomePlanet = -1;

                    Planet otherPlanet = null;
                    for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                    {
                        otherPlanet = Game.Instance.planets[ i ];
                        if ( otherPlanet.OrbitalCommandStation != null &&
                             otherPlanet.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome &&
                             otherPlanet.OrbitalCommandStation.UnitData.PlayerNumber == UnitData.PlayerNumber )
                        {
                            otherPlanet.OrbitalCommandStation.SetHealth( 0, false, false, false );
                            otherPlanet.OrbitalCommandStation.Die( DeathCause.NonHomeCommandStationsDieWithHomeCommand );
                        }
                    }
                }

                if ( UnitData.Immutable.EMPSecondsOnDeath > 0 && !(WasScrapped == ScrappedType.DeathEffectsDisabled) )
                {
                    // EMP and tachyon pulses both use the cached planet and are both skipped for
                    // DeathEffectsDisabled.
                    cachedPlanet.HitPlanetWithEMP( this, UnitData.Immutable.EMPSecondsOnDeath, false, false );
                }

                if ( UnitData.Immutable.TachyonSecondsOnDeath > 0 && !(WasScrapped == ScrappedType.DeathEffectsDisabled) )
                {
                    cachedPlanet.HitPlanetWithTachyon( this, UnitData.Immutable.TachyonSecondsOnDeath );
                }

                if ( UnitData.Immutable.ExplosionsEqualsDeath && !(WasScrapped == ScrappedType.DeathEffectsDisabled) )
                {
                    // Two modes follow. If the unit has secondary shots or a target cap, it makes
                    // a limited number of hits in random order. Otherwise every enemy that
                    // qualifies is hit once.
                    List<ForegroundObject> enemyUnits = cachedRollup.GetEnemyAutoUnitsForObject( this, true );

                    if (GetEffectiveNumberOfSecondaryShots() > 0 || UnitData.Immutable.MaximumTargetsHit > 0)
                    {
                        // A target cap overrides the secondary shot count and allows up to 5
                        // passes over the candidates, so survivors of one pass can be hit again in
                        // the next.
                        int shotsLeft = GetEffectiveNumberOfSecondaryShots();
                        int outerLoopTries = 1;
                        if ( UnitData.Immutable.MaximumTargetsHit > 0 )
                        {
                            shotsLeft = UnitData.Immutable.MaximumTargetsHit;
                            outerLoopTries = 5; //so that we can try to hit things we utterly cannot hit the first time around
                        }
                        //now we use the inner flak code
                        staticTempUseList_PossibleAOETargets.Clear();
                        ForegroundObject guaranteedTargetIfPossible = null;

                        for ( int i = 0; i < enemyUnits.Count; i++ )
                        {
                            // Dead, removed and invincible enemies are never hit. The object that
                            // triggered the area damage skips the range and AOE immunity checks.
                            // The former kill target skips the auto-targetable check.
                            ForegroundObject otherObject = enemyUnits[ i ];
                            if ( otherObject.Health <= 0 || otherObject.ToBeRemoved ||
                                 otherObject.UnitData.Immutable.IsInvincible )
                                continue;

                            if ( otherObject != ObjectThatTriggeredAreaDamage )
                            {
                                // The reach is the explosion range plus the target's current force
                                // field radius, when the target creates a force field and its buy
                                // queue is enabled.
                                int myRange = UnitData.Immutable.ExplosionRange;
                                if ( otherObject.UnitData.Immutable.CreatesForceField && otherObject.IsBuyQueueEnabled )
                                    myRange += otherObject.CurrentForceFieldRadius;
                                if ( Mat.ApproxDistanceBetweenPointsFast( LocationCenter, otherObject.LocationCenter, myRange ) > myRange ) //includes the range of the target if it has a forcefield
                                    continue;

                                if ( otherObject.UnitData.Immutable.IsImmuneToAreaOfEffectDamage &&
                                     !UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage )
                                    continue;
                            }

                            if ( otherObject != tempObjectToKill &&
                                 !otherObject.UnitData.Immutable.GetIsAutoTargetable( this, UnitData.Player ) )
                                continue;

                            // The triggering object is kept out of the shuffled list and handled
                            // on its own as the guaranteed victim.
                            if ( otherObject == ObjectThatTriggeredAreaDamage ) //if this unit triggered the death event, make sure that it is guaranteed to be hit
                                guaranteedTargetIfPossible = otherObject;
                            else //else add this to the list of units that can be hit as a more generic random AOE
                                staticTempUseList_PossibleAOETargets.Add( otherObject );

                            //otherwise, we can hit this unit with an aoe death effect!
                        }
                        if ( guaranteedTargetIfPossible != null || staticTempUseList_PossibleAOETargets.Count > 0 )
                        {
                            // The candidates are shuffled with the simulation's random source, so
                            // the capped hits fall on a random subset.
                            Configuration.Randomize( staticTempUseList_PossibleAOETargets, Game.Instance.GameRandomSim ); //presort the list!
                            for ( int astT = 0; astT < outerLoopTries; astT++ )
                            {
                                ForegroundObject theVictim = null;
                                int primaryUnitAttack;
                                // Index -1 stands for the guaranteed victim and is handled first
                                // in each pass. Its hit does not use up shotsLeft. Example: a cap
                                // of 3 with a guaranteed victim and 5 candidates hits the
                                // guaranteed one plus the first 3 shuffled.
                                for ( int i = -1; i < staticTempUseList_PossibleAOETargets.Count; i++ )
                                {
                                    if ( i == -1 ) //this covers the guaranteed target
                                    {
                                        if ( guaranteedTargetIfPossible == null ||
                                             guaranteedTargetIfPossible.Health <= 0 )
                                            continue;
                                        theVictim = guaranteedTargetIfPossible;
                                    }
                                    else
                                    {
                                        theVictim = staticTempUseList_PossibleAOETargets[ i ];
                                    }

                                    // The reclamation, reprocessing and overload checks receive
                                    // the full attack value. The health cap on the next line
                                    // applies only to the damage dealt afterwards.
                                    primaryUnitAttack = theVictim.GetAttackPowerAgainstThis( this );

                                    if ( UnitData.Immutable.IsReclamator )
                                        OtherObject.CheckForReclamationDamage( this, theVictim, primaryUnitAttack );

                                    if ( UnitData.Immutable.IsReprocessor )
                                        OtherObject.CheckForReprocessingDamage( this, theVictim, primaryUnitAttack );

                                    if ( UnitData.Immutable.IsOverloader )
                                        OtherObject.CheckForOverloadDamage( this, theVictim, primaryUnitAttack );

                                    if ( primaryUnitAttack > theVictim.Health )
                                        primaryUnitAttack = theVictim.Health;
                                    //NOTE: the code below is taken from the Attack functions and simplified for the needs of death-AOEs

                                    if ( UnitData.Immutable.AttackParalysisSeconds > 0 && !theVictim.UnitData.Immutable.IsImmuneToParalysisAttacks && !theVictim.IsSelfBuilding )
                                    {
                                        // Paralysis stacks with each hit but is capped at 180
                                        // seconds. The target is angered whenever paralysis is
                                        // applied.
                                        theVictim.ParalysisSeconds += UnitData.Immutable.AttackParalysisSeconds;
                                        if ( theVictim.ParalysisSeconds > 180 )
                                            theVictim.ParalysisSeconds = 180; //so things don't get screwed up.  Just to be safe!
                                        theVictim.Anger();
                                    }

                                    // Engine damage is added only to targets whose engine health
                                    // is below INFINITE_ENGINE_HEALTH. Armor damage accumulates
                                    // but never exceeds the target's armor rating.
                                    if ( UnitData.Immutable.EngineDamageStrength > 0 && theVictim.UnitData.EngineHealth < INFINITE_ENGINE_HEALTH )
                                        theVictim.EngineDamage += UnitData.Immutable.EngineDamageStrength;

                                    if ( UnitData.Immutable.ArmorDamageStrength > 0 )
                                    {
                                        theVictim.ArmorDamage += UnitData.Immutable.ArmorDamageStrength;
                                        if ( theVictim.ArmorDamage > theVictim.UnitData.ArmorRating )
                                            theVictim.ArmorDamage = theVictim.UnitData.ArmorRating;
                                    }

                                    theVictim.SetHealth( theVictim.Health - primaryUnitAttack, true, true, false, this );

                                    // currentIndex keeps the index from before any removal, so the
                                    // guaranteed-victim test below still sees -1. A victim killed
                                    // from the list is removed and the index steps back, so the
                                    // next candidate is not skipped.
                                    int currentIndex = i;
                                    if ( theVictim.Health <= 0 )
                                    {
                                        if ( i >= 0 )
                                        {
                                            staticTempUseList_PossibleAOETargets.RemoveAt( i );
                                            i--;
                                        }

                                        theVictim.Die( DeathCause.RemovalEventCleanup_ExplosionOnDeath, this );
                                    }

                                    if ( currentIndex == -1 )
                                        continue; //this doesn't count against shotsLeft
                                    
                                    shotsLeft--;
                                    if ( shotsLeft <= 0 )
                                        break;
                                }
                                // The outer passes stop once all shots are spent. Otherwise the
                                // next pass goes over the remaining candidates again.
                                if ( shotsLeft <= 0 )
                                    break;
                            }
                        }
                        staticTempUseList_PossibleAOETargets.Clear(); //just to make sure nothing goes wrong if a non-AOE thing goes down this way
                    }
                    else
                    {
                        // In the uncapped mode, every enemy that passes the same filters as above
                        // takes one hit of its own attack power against this object, and dies if
                        // that empties its health.
                        for ( int i = 0; i < enemyUnits.Count; i++ )
                        {
                            ForegroundObject otherObject = enemyUnits[ i ];
                            if ( otherObject.Health <= 0 || otherObject.ToBeRemoved || otherObject.UnitData.Immutable.IsInvincible )
                                continue;

                            if ( otherObject != ObjectThatTriggeredAreaDamage )
                            {
                                int myRange = UnitData.Immutable.ExplosionRange;
                                if ( otherObject.UnitData.Immutable.CreatesForceField && otherObject.IsBuyQueueEnabled )
                                    myRange += otherObject.CurrentForceFieldRadius;
                                if ( Mat.ApproxDistanceBetweenPointsFast( LocationCenter, otherObject.LocationCenter, myRange ) > myRange ) //includes the range of the target if it has a forcefield
                                    continue;

                                if ( otherObject.UnitData.Immutable.IsImmuneToAreaOfEffectDamage &&
                                     !UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage  )
                                    continue;
                            }

                            if ( otherObject != tempObjectToKill &&
                                 !otherObject.UnitData.Immutable.GetIsAutoTargetable( this, UnitData.Player ) )
                                continue;
                            
                            //otherwise, we can hit this unit with an aoe death effect!
                            otherObject.SetHealth( otherObject.Health - otherObject.GetAttackPowerAgainstThis( this ), true, true, false, this );
                            if ( otherObject.Health <= 0 )
                                otherObject.Die( DeathCause.RemovalEventCleanup_ExplosionOnDeath, this );
                        }
                    }

                    ObjectThatTriggeredAreaDamage = null; //clear it so that it doesn't get hit again!
                    if ( UnitData.Immutable.ShipType == ShipType.Launched_Missile )
                        Game.Instance.PlaySound( "NuclearExplosion", SoundType.Explosion );
                    // The area explosion visual is drawn with the unit's explosion type and range.
                    // A launched missile also plays the nuclear explosion sound.
                    AddSpecialCentralExplosionSim( cachedPlanet, UnitData.Immutable.ExplosionType, UnitData.Immutable.ExplosionRange );
                }

                // This after-death blast uses either a fixed power or, for units that store
                // detonation power, a power derived from attack power and accumulated build
                // points. DeathEffectsDisabled skips it.
                if ( (UnitData.Immutable.ExplosionAfterDeathPower > 0 || UnitData.Immutable.StoresDetonationPowerByAttacking) && !(WasScrapped == ScrappedType.DeathEffectsDisabled) )
                {
                    long power = UnitData.Immutable.ExplosionAfterDeathPower;
                    int maximumTargetsHit = -1;
                    int targetsStruck = 0;
                    if ( UnitData.Immutable.StoresDetonationPowerByAttacking )
                    {
                        // Stored power starts at a quarter of attack power. It then grows by the
                        // build point to attack power ratio, capped by the unit's maximum
                        // multiplier. Example: attack 1000 gives 250; 3000 build points give a
                        // ratio of 3, capped at 2; power is 250 + 250 * 2 = 750.
                        power = UnitData.AttackPower >> 2; //divide by 4
                        FInt partsTimesForCalcWeapon = (FInt)InternalBuildPoints / (FInt)UnitData.AttackPower;
                        if ( partsTimesForCalcWeapon > UnitData.Immutable.StoresDetonationPower_MaxAdditionalPartMultiplier )
                            partsTimesForCalcWeapon = UnitData.Immutable.StoresDetonationPower_MaxAdditionalPartMultiplier;
                        power += ( (FInt)power * partsTimesForCalcWeapon ).IntValue;
                        maximumTargetsHit = UnitData.Immutable.StoresDetonationPower_MaxTargets;
                    }

                    List<ForegroundObject> enemyUnits = cachedRollup.GetEnemyAutoUnitsForObject( this, true );

                    staticTempUseList_PossibleAOETargets.Clear();

                    for ( int i = 0; i < enemyUnits.Count; i++ )
                    {
                        ForegroundObject otherObject = enemyUnits[ i ];
                        if ( otherObject.Health <= 0 || otherObject.ToBeRemoved || otherObject.UnitData.Immutable.IsInvincible )
                            continue;

                        int myRange = UnitData.Immutable.ExplosionAfterDeathRange;
                        if ( otherObject.UnitData.Immutable.CreatesForceField && otherObject.IsBuyQueueEnabled )
                            myRange += otherObject.CurrentForceFieldRadius;
                        if ( Mat.ApproxDistanceBetweenPointsFast( LocationCenter, otherObject.LocationCenter, myRange ) > myRange ) //includes the range of the target if it has a forcefield
                            continue;

                        if ( otherObject.UnitData.Immutable.IsImmuneToAreaOfEffectDamage &&
                             !UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage )
                            continue;

                        // A maximumTargetsHit of -1 marks the uncapped mode. Only that mode skips
                        // warhead-immune targets.
                        if ( maximumTargetsHit == -1 && otherObject.UnitData.Immutable.IsImmuneToWarheadDamage )
                            continue; //if this is limited to a number of targets, we don't care about warhead immunity

                        if ( otherObject != tempObjectToKill &&
                             !otherObject.UnitData.Immutable.GetIsAutoTargetable( otherObject, UnitData.Player ) ) //you can't actually exclude yourself with this, so it just makes it so you don't get aimed at
                            continue;
                        
                        // The Contains check keeps a target from being listed twice.
                        if ( !staticTempUseList_PossibleAOETargets.Contains( otherObject ) )
                            staticTempUseList_PossibleAOETargets.Add( otherObject );
                    }

                    if ( staticTempUseList_PossibleAOETargets.Count > 0 )
                    {
                        // A capped blast shuffles its targets. An uncapped blast sorts
                        // non-carriers ahead of carriers, each group by rising health. The swap
                        // under ExplosionAfterDeathPrefersToughestTargets reverses that whole
                        // order.
                        if ( maximumTargetsHit >= 0 )
                            Configuration.Randomize( staticTempUseList_PossibleAOETargets, Game.Instance.GameRandomSim );
                        else
                        {
                            staticTempUseList_PossibleAOETargets.Sort( delegate( ForegroundObject Ship1, ForegroundObject Ship2 )
                            {
                                if ( UnitData.Immutable.ExplosionAfterDeathPrefersToughestTargets ) //swap the order!
                                {
                                    ForegroundObject temp = Ship1;
                                    Ship1 = Ship2;
                                    Ship2 = temp;
                                }
                                //we want to actually attack the carriers first, so that they have a chance to launch their units...that'll get killed
                                if ( Ship1.UnitData.Immutable.ShipType != ShipType.Carrier &&
                                     Ship2.UnitData.Immutable.ShipType == ShipType.Carrier )
                                    return -1;
                                else if ( Ship2.UnitData.Immutable.ShipType != ShipType.Carrier &&
                                     Ship1.UnitData.Immutable.ShipType == ShipType.Carrier )
                                    return 1;
                                else
                                    return Ship1.Health.CompareTo( Ship2.Health );
                            } );
                        }

                        int maxPerTargetDamage = 1073741823; //this is used especially for things that get around the warhead immunity, and also make things like the tsunami not instakill-collapse-star BSs
                        // A positive per-unit maximum lowers the damage cap when it is smaller
                        // than the default.
                        if ( UnitData.Immutable.ExplosionAfterDeathPerUnitMaximum > 0 && maxPerTargetDamage > UnitData.Immutable.ExplosionAfterDeathPerUnitMaximum )
                            maxPerTargetDamage = UnitData.Immutable.ExplosionAfterDeathPerUnitMaximum;

                        for ( int i = 0; i < staticTempUseList_PossibleAOETargets.Count; i++ )
                        {
                            ForegroundObject otherObject = staticTempUseList_PossibleAOETargets[ i ];
                            //NOTE: the code below is taken from the Attack functions and simplified for the needs of death-AOEs
                            
                            int damageToApply;
                            //so at this point, this is the moment when any damage caps, are applied;
                            //if this only hits exactly one target anyway, it basically has the max allowable effect (seems sensible)
                            //but cormoars and shadow vipers would otherwise get one hit
                            if ( power >= maxPerTargetDamage )
                                damageToApply = maxPerTargetDamage;
                            else
                                damageToApply = (int)power;
                            //we do "damageToApply" here, because the target might resist some of the damage, and thus
                            //pass some of the damage back to us.  The formula is overkill damage = pre - post + resisted
                            int inigoNoResist = otherObject.Health;
                            int resisted;
                            otherObject.SetHealth( otherObject.Health - damageToApply, true, true, false, this, out resisted );
                            int inigoAfterResist = otherObject.Health;
                            // Power used on a target is the health it actually lost plus what it
                            // resisted. Example: 500 health before, 200 after and 100 resisted
                            // gives 300 + 100 = 400 taken from the power pool in the uncapped
                            // mode.
                            int overkillDamageAtPreEffectiveHealth = ( inigoNoResist - inigoAfterResist ) + resisted;

                            if ( maximumTargetsHit == -1 )
                                power -= overkillDamageAtPreEffectiveHealth; //since the goal is that X damage will suffice

                            if ( otherObject.Health <= 0 )
                            {
                                // A dead target is removed, and the index steps back first, so the
                                // next target moves into this slot and is not skipped.
                                staticTempUseList_PossibleAOETargets.RemoveAt( i-- );
                                otherObject.Die( DeathCause.RemovalEventCleanup_ExplosionOnDeath, this );
                            }
                            
                            targetsStruck++;
                            if ( maximumTargetsHit < 0 )
                            {
                                if ( power <= 0 )
                                {
                                    break; //done
                                }
                                else //we have power left to satisfy
                                {
                                    // With power still left, a carrier that survived is hit again,
                                    // because stepping the index back makes the loop revisit the
                                    // same slot.
                                    if ( otherObject.Health > 0 &&
                                         otherObject.UnitData.Immutable.ShipType == ShipType.Carrier ) //keep hitting surviving carriers to drive off their units
                                        i--; //basically we don't decrement the targets left by virtue of undoing a rotation back to the same target
                                }
                            }
                            else //we only hit so many targets per object
                            {
                                // In the capped mode each hit uses one slot of the target budget,
                                // regardless of power.
                                maximumTargetsHit--;
                                if ( maximumTargetsHit <= 0 )
                                {
                                    break;
                                }
                            }
                        }
                    }
                    staticTempUseList_PossibleAOETargets.Clear();
                    ObjectThatTriggeredAreaDamage = null; //clear it so that it doesn't get hit again!
                    if ( UnitData.Immutable.ShipType == ShipType.Launched_Missile )
                        Game.Instance.PlaySound( "NuclearExplosion", SoundType.Explosion );
                    // The trigger reference is cleared, and the after-death explosion is drawn
                    // with its own type and range. Launched missiles also play the sound.
                    AddSpecialCentralExplosionSim( cachedPlanet, UnitData.Immutable.ExplosionAfterDeathType, UnitData.Immutable.ExplosionAfterDeathRange );
                }

                // A unit that was scrapped, rather than killed, adds its full max health to the
                // first ship of the configured type on the same planet, if there is one.
                if ( UnitData.Immutable.OnScrap_ContributesHealthTo != ForegroundObjectType.None && WasScrapped == ScrappedType.Scrapped )
                {
                    ForegroundObject otherUnit = cachedPlanet.GetFirstShipOfType( UnitData.Immutable.OnScrap_ContributesHealthTo );

                    if ( otherUnit != null )
                    {
                        otherUnit.SetHealth( otherUnit.Health + UnitData.MaxHealth, false, false, true );
                    }
                }

                if ( PlayerOverloadingAmounts != null )
                    OtherObject.CheckForOverloadingOnDeath( this, cachedPlanet );

                // An AI command station loss raises alarms on its planet and every linked planet.
                // A non-home AI station, or any human station other than the orbital home, also
                // triggers the planet-lost voice, but only when it was killed or taken by a
                // devourer or enclave, not when scrapped in other ways.
                if ( UnitData.Immutable.ShipType == ShipType.Command_Station &&
                     cachedPlanet != null )
                {
                    if ( ownerPlayer.Type == PlayerType.AI )
                    {
                        cachedPlanet.TriggerAlarms();
                        foreach ( Planet otherPlanet in cachedPlanet.LinkedPlanets )
                            otherPlanet.TriggerAlarms();
                        if ( !UnitData.Immutable.IsAIHomeCommandStation )
                        {
                            switch ( WasScrapped )
                            {
                                case ScrappedType.NotScrapped:
                                case ScrappedType.KilledByDevourerOrEnemyToAllEnclave:
                                    Game.Instance.SendAIVoiceCommand( AIVoiceCommand.AIPlanetLost );
                                    break;
                            }
                        }
                    }

                    if ( ownerPlayer.Type != PlayerType.AI &&
                         UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome )
                    {
                        switch ( WasScrapped )
                        {
                            case ScrappedType.NotScrapped:
                            case ScrappedType.KilledByDevourerOrEnemyToAllEnclave:
                                Game.Instance.SendAIVoiceCommand( AIVoiceCommand.HumanPlanetLost );
                                break;
                        }
                    }
                }
            }
        } //end if events needed

        // From here on, steps run whether or not events were triggered. Each pass releases the
        // first held object, so the loop ends only when RemoveTractorBeamObject takes that entry
        // out of the list.
        if ( TractorBeamObjects != null )
        {
            while ( TractorBeamObjects.Count > 0 )
                RemoveTractorBeamObject( TractorBeamObjects[ 0 ] );
        }

        // An object that was itself held is released from its holder's tractor beam.
        if ( HeldByTractorBeam != null )
            HeldByTractorBeam.RemoveTractorBeamObject( this );

        if ( CurrentExoShield != null )
        {
            // The exo shield stops guarding this object, and the reference is dropped.
            CurrentExoShield.SetGuardingObject( null, false );
            CurrentExoShield = null;
        }

        if ( GuardingObjects != null )
        {
            // Each guard leaves coordination or stops guarding. The loop relies on that call to
            // remove the guard from GuardingObjects, because it always reads slot 0.
            while ( GuardingObjects.Count > 0 )
            {
                if ( GuardingObjects[ 0 ].CoordinatingShip != null )
                    GuardingObjects[ 0 ].RemoveFromCoordination();
                else
                    GuardingObjects[ 0 ].SetGuardingObject( null, true );
            }
        }
        
        if (MunitionsBoostObjects != null)
        {
            ForegroundObject otherObject; 
            for (int i = 0; i < MunitionsBoostObjects.Count; i++)
            {
                otherObject = MunitionsBoostObjects[i];
                // Munitions boosts given by this object are reset to zero on each recipient before
                // the list is cleared.
                otherObject.InternalMunitionsBoostedAmount = Mat.Zero;
            }
            MunitionsBoostObjects.Clear();
        }
        
        if (ArmorBoostObjects != null)
        {
            ForegroundObject otherObject;
            for (int i = 0; i < ArmorBoostObjects.Count; i++)
            {
                otherObject = ArmorBoostObjects[i];
                // Each armor-boosted recipient loses one boost count and is flagged for an AI
                // refresh.
                otherObject.InternalArmorBoostedCount--;
                otherObject.IsAIRefreshNeededNonSim = true;
            }
            ArmorBoostObjects.Clear();
        }
        
        if ( CloakingBoostObjects != null )
        {
            ForegroundObject otherObject; 
            for ( int i = 0; i < CloakingBoostObjects.Count; i++ )
            {
                otherObject = CloakingBoostObjects[ i ];
                //here we don't actually have to do anything
            }
            // Cloaking boost recipients need no change here; the list is simply cleared.
            CloakingBoostObjects.Clear();
        }



        if ( cachedRollup != null )
        {
            // A death counts as an allied loss only for an object in normal action status whose
            // scrap type is not scrapped, death-effects-disabled or killed by a devourer or
            // enclave. The count goes to the owner team's rollup on the cached planet.
            if ( ActionStatus == ActionStatus.Normal )
            {
                switch ( WasScrapped )
                {
                    case ScrappedType.NotScrapped:
                    case ScrappedType.DeathEffectsDisabled:
                    case ScrappedType.KilledByDevourerOrEnemyToAllEnclave:
                    {
                        PlanetUnitRollup alliedRollup = cachedPlanet.TeamUnits[ Player.PlayerToTeam( UnitData.PlayerNumber, false ) ];
                        alliedRollup.LostAlliedUnits++;
                        break;
                    }

                }
            }

            // If the rollup on the planet where the object died has no allied units left, and at
            // least 200 losses were recorded there, a non-AI team triggers the failed attack
            // voice. Example: 250 losses and no units left gives the voice line.
            if ( cachedRollup.AlliedUnits.Count == 0 )
            {
                if ( cachedRollup.LostAlliedUnits >= 200 )
                {
                    if ( !cachedRollup.IsAITeam )
                        Game.Instance.SendAIVoiceCommand( AIVoiceCommand.HumanFailedAttack );
                }
            }
        }
    }
}
