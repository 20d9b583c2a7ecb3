/*
 * Advances a lockstep simulation by one process cycle per call and, on the host, decides when the
 * next turn may be issued. When every cycle of the current turn has run, it takes the oldest
 * queued turn packet, reseeds the shared random generator, runs that turn's commands and adopts
 * the turn's speed and cycle count. While the processing turn lags the received turn, each call
 * runs one cycle: per-second and per-minute flags, first-cycle logic (waves, supply, resources,
 * win/loss), then a pass over every planet and its units, then deferred removals. Turn,
 * ProcessingTurn, ProcessCycle and the NextTurns queue are the shared state tying these steps
 * together. The host issues the next turn only once every human player has started the current
 * one; export mode builds its own turns instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using ZenmevelTypes;

public partial class Game {
    #region Core Loop
    /// <summary>
    /// Returns true only as an early exit, when running a turn's commands leaves the planet list
    /// empty; every other path falls through to the end and returns false. The AI command flush and
    /// main-thread task queues at the end run on every call, whether or not a simulation cycle ran.
    /// </summary>
    private bool RunOneCycleOfSimulation() {
      #region Client Reconnect and Ping
      // Reconnect offers and pings apply only to a process that is not the game host.
      if ( !Instance.IsGameHostNonSim ) {
        // Offers a reconnect at most once per 60 seconds of wall-clock time, and only while
        // neither the in-game menu nor the settings menu is set to draw next frame.
        bool shouldOfferReconnect = DisconnectedFromServer && ( DateTime.Now - LastTriedReconnect ).TotalSeconds > 60.0
          && !InGameMenu.Instance.ShouldBeDrawnNextGUIFrame && !SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame;
        if ( shouldOfferReconnect ) {
          // The timestamp is updated before the popup appears, so the 60-second gap restarts
          // whether the user accepts or dismisses it.
          LastTriedReconnect = DateTime.Now;
          ConfirmPopup.Instance.Show( Language.Current.GetValue( "Reconnect" ), new ZenmevelButtonClickDelegate( NetworkClientWrapper.Instance.TryReconnect ), null );
        } else if ( WaitingOnNextTurn && DateTime.Now.Subtract( LastTurnEnd ).TotalSeconds >= 3.0 ) {
          // LastTurnEnd is stamped when this process starts waiting for a turn, so after 3 seconds
          // of waiting each call pings the server until a turn arrives.
          PingServer();
        }
      }
      #endregion

      // Paused still runs: queued turn packets are consumed and their cycles processed, so pausing
      // takes effect through the turns the host issues, not here.
      if ( ( this.RunStatus == RunStatus.Running || this.RunStatus == RunStatus.Paused ) && this.planets.Count > 0 ) {
        #region Get Next Turn Data, or stall for it, or trigger an autosave
        if ( (int)DoProfilingLevel >= 1 ) {
          // The "Sim" sample opened here is closed at the end of this block and before each early
          // return; any new early return must close it too.
          ProfilingStopwatchSet.StartRecordingAgainstSample( "Sim" );
        }
        if ( this.IsExportingUnitRelativeChart ) {
          this.CheckExportUnitRelative();
        }
        // A new turn is adopted only once ProcessingTurn has caught up to Turn. Example: Turn 5,
        // ProcessingTurn 5 and a packet for turn 6 queued: the packet is dequeued, Turn becomes 6,
        // ProcessCycle 0, and the cycle branch below starts running turn 6.
        if ( this.ProcessingTurn >= this.Turn && this.NextTurns.Count > 0 ) {
          // NextTurns is consumed first-in, first-out, so packets are applied in the order
          // received.
          NextTurnData nextTurn = this.NextTurns[ 0 ];
          this.NextTurns.RemoveAt( 0 );
          // Every peer reseeds from the same NextRandom in the packet, so all of them draw the
          // same sequence during this turn; the generator is only constructed on the first turn.
          if ( this.GameRandomSim == null ) {
            this.GameRandomSim = new MersenneTwister( nextTurn.NextRandom );
          } else {
            this.GameRandomSim.ReinitializeWithSeed( nextTurn.NextRandom );
          }

          this.Turn = nextTurn.Turn;
          this.GameSecond = nextTurn.GameSecond;
          // Resetting ProcessCycle to 0 is what makes the cycle counter below start the new turn;
          // the first cycle actually simulated sees ProcessCycle 1.
          this.ProcessCycle = 0;
          this.CurrentCyclesPerTurn = nextTurn.CyclesPerTurn;
          this.DoFullRunOnCurrentTurn = nextTurn.DoFullRun;
          this.GameSpeed = nextTurn.GameSpeed;
          this.AddedNetworkCycles = nextTurn.AddedNetwork;
          // Commands run in packet order before any cycle of the turn, so their effects are
          // visible to every cycle of it.
          foreach ( GameCommand command in nextTurn.TurnCommands ) {
            if ( DESYNC_LOG ) {
              // Desync log line: command text, then Turn, ProcessingTurn, GameSecond and
              // ProcessCycle separated by colons.
              Configuration.WriteToErrorFile( "desync.txt", "Desync", "C:" + command.GetStringForDisplay() + ":"
                + this.Turn + ":" +
                this.ProcessingTurn + ":" +
                this.GameSecond + ":" + this.ProcessCycle );
            }
            if ( COMMAND_LOG ) {
              // Writes a per-command line to CommandLog.txt when command logging is on.
              Configuration.WriteToErrorFile( "CommandLog.txt", "Command Log", "C:" + command.GetStringForDisplay() + ":"
                + this.Turn + ":" +
                command.GetStringForDisplay() + ":"
                + this.Turn + ":" +
                this.ProcessingTurn + ":" +
                this.GameSecond + ":" + this.ProcessCycle );
            }
            try {
              command.Execute();
              // Checked after each command: once the planet list is empty the rest of the turn
              // setup is skipped and the method exits with true.
              if ( this.planets.Count == 0 ) {
                //can happen from there being a desync...this also prevents annoying crashes when running purposefully-imbalanced tests, since they will invariably get this error if they run long enough
                if ( (int)DoProfilingLevel >= 1 ) {
                  ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Sim" );
                }
                return true;
              }
            } catch ( Exception e ) {
              // Rewraps any failure with the failing command's display text; the original
              // exception is kept only as text in the message, not as an inner exception.
              throw new Exception( "Game Command Text:" + command.GetStringForDisplay() + "\n" + e.ToString() );
            }
          }

          if ( this.planets.Count == 0 ) {
            //can happen from there being a desync...this also prevents annoying crashes when running purposefully-imbalanced tests, since they will invariably get this error if they run long enough
            if ( (int)DoProfilingLevel >= 1 ) {
              ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Sim" );
            }
            return true;
          }

          // Announces that this process has begun the newly adopted turn.
          this.SendTurnStarting( this.Turn, false );

          // missingTurnCount counts calls that were caught up but had no packet; its peak is kept
          // and the run is reset whenever a packet arrives. Example: 4 stalled calls then a packet
          // raises the peak to 4 if it was lower.
          if ( this.missingTurnCount > this.maxMissingTurnCount ) {
            this.maxMissingTurnCount = this.missingTurnCount;
          }
          this.missingTurnCount = 0;

          // ConsecutiveTurnCount is only zero on the first turn this method adopts. Setting the
          // achievement second to -57 makes the 60-second check below fire once GameSecond reaches
          // 3, since 3 - (-57) = 60.
          if ( this.ConsecutiveTurnCount == 0 ) {
            // Starts the autosave clock at the first turn's game second, so the first autosave
            // comes one full interval later.
            this.LastAutoSaveGameSecond = this.GameSecond;
            this.LastAchievementsGameSecond = -57; //trigger a check
            PlaySound( "StartGame", SoundType.Interface );
          }
          this.ConsecutiveTurnCount++;

          #region Autosave on Host Client
          // Autosave only on the host, outside chart export, and only when the interval (in
          // minutes) is positive.
          if ( this.GameSettings.AutosaveInterval > 0 && !this.IsExportingUnitRelativeChart && this.IsGameHostNonSim ) {
            // Example: AutosaveInterval 10 fires once GameSecond is at least 600 past the last
            // autosave second.
            if ( this.GameSecond - this.LastAutoSaveGameSecond >= this.GameSettings.AutosaveInterval * 60 ) {
              this.LastAutoSaveGameSecond = this.GameSecond;
              // The save is issued as a DoAutosave game command rather than performed directly
              // here.
              GameCommand command = GameCommand.Create( GameCommandType.DoAutosave );
              command.Fill( 0 );
              Instance.RequestGameCommand( command );
              // The chat text is the local player number, a pipe, then the game time formatted as
              // a TimeSpan; GameSecond 3725 shows as 01:02:05.
              this.SendIngameChat( Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) + "|" + Language.Current.GetValue( "Autosaving1" ) + new TimeSpan( 0, 0, this.GameSecond ) + Language.Current.GetValue( "Autosaving2" ), true );
            }
          }
          #endregion
          #region Checks of the GameSecond granularity, for achievements
          // Runs the achievement completion check at most once per 60 game seconds.
          if ( this.GameSecond - this.LastAchievementsGameSecond >= 60 ) {
            this.LastAchievementsGameSecond = this.GameSecond;
            Achievement.CheckAllIngameCompletion();
          }
          #endregion
        } else if ( this.ProcessingTurn >= this.Turn ) {
          // Caught up but no packet queued yet: counted as a stall.
          this.missingTurnCount++;
        }
        #endregion

        // ProcessingTurn below Turn means the adopted turn still has cycles to run; otherwise this
        // call only records that it is waiting.
        if ( this.ProcessingTurn < this.Turn ) {
          #region Part 1 of the Core Loop
          if ( !this.IsExportingUnitRelativeChart ) {
            // swProcessing times this one cycle and is stopped in the wrap-up at the end of this
            // branch.
            swProcessing.Reset();
            swProcessing.Start();
          }

          // Any open connection status window is hidden once cycles are running again.
          if ( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame ) {
            ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
          }
          #region Update cycle counter for CyclesPerSecond, and do tutorial check
          // Host-only game-second clock: one count per full-run cycle, and after CyclesPerSecond
          // counts NextServerGameSecond becomes GameSecond + 1, which the host puts into the next
          // turn packet.
          if ( this.IsGameHostNonSim && this.DoFullRunOnCurrentTurn ) {
            this.GameSecondCycleCountNonSim++;
            int cyclesPerSec = Instance.Options.Performance.CyclesPerSecond;
            if ( this.GameSecondCycleCountNonSim >= cyclesPerSec ) {
              // Subtracting instead of zeroing keeps any overshoot. Example: count 5 with
              // CyclesPerSecond lowered to 4 leaves 1.
              this.GameSecondCycleCountNonSim -= cyclesPerSec;
              this.NextServerGameSecond = this.GameSecond + 1;
            }

            if ( this.CurrentTutorial != null ) {
              this.CurrentTutorial.Process();
            }
          }
          #endregion
          // Cycle counting for N = CurrentCyclesPerTurn, e.g. 4: ProcessCycle goes 0→1, 1→2, 2→3
          // here; on the fourth call 3 < 3 fails, the else branch makes it 4 and advances
          // ProcessingTurn to Turn, so the next call adopts a new packet.
          if ( this.ProcessCycle < this.CurrentCyclesPerTurn - 1 ) {
            #region Per Cycle vs Per Turn Logic
            // Runs when the turn has just been adopted: the turn stopwatches are read into last
            // and maximum values, then restarted for the new turn.
            if ( this.ProcessCycle == 0 && !this.IsExportingUnitRelativeChart ) {
              turnSWPart.Stop();
              turnSWFull.Stop();
              this.LastTurnPartMS = (int)turnSWPart.ElapsedMilliseconds;
              this.LastTurnFullMS = (int)turnSWFull.ElapsedMilliseconds;
              if ( this.LastTurnPartMS > this.MaxTurnPartMS ){
                this.MaxTurnPartMS = this.LastTurnPartMS;
              }
              if ( this.LastTurnFullMS > this.MaxTurnFullMS ){
                this.MaxTurnFullMS = this.LastTurnFullMS;
              }
              turnSWPart.Reset();
              turnSWFull.Reset();

              // Averages use the per-cycle totals gathered during the previous turn, divided by
              // the new turn's cycle count with integer division. Example: 120 ms total over 4
              // cycles gives 30.
              this.AvgTurnProcessCycleMS = this.TotalTurnProcessCycleMS / this.CurrentCyclesPerTurn;
              AggregateTargetting.Debug_TotalOfAvgProcessTimes += this.AvgTurnProcessCycleMS;
              AggregateTargetting.Debug_CountOfAvgProcessTimes++;
              this.TotalTurnProcessCycleMS = 0;

              this.AvgTurnRenderMS = this.TotalTurnRenderMS / this.CurrentCyclesPerTurn;
              this.TotalTurnRenderMS = 0;

              turnSWPart.Start();
              turnSWFull.Start();
            }
            this.ProcessCycle++;
            #endregion
          } else {
            this.ProcessCycle++;
            this.ProcessingTurn++;
            // ProcessingTurn is never allowed past Turn.
            if ( this.ProcessingTurn > this.Turn ){
              this.ProcessingTurn = this.Turn;
            }
            // Recomputed only on a turn's final cycle, after the increment, so the flag keeps one
            // value from that cycle through the next turn's final cycle. Example: ProcessingTurn
            // 5→6 makes it true.
            this.IsFullStatisticsAndColdStorageTurn = this.ProcessingTurn % 2 == 0;
          }
          #endregion
          Instance.Options.Performance.UpdateTimesPerFrame();

          #region Game Second Flags
          // GameSecond only changes when a packet is adopted, so the first cycle that sees a
          // larger second raises the per-second flag and later cycles of that second clear it. The
          // minute flag needs the new second to be a multiple of 60; a jump from 59 to 61 never
          // raises it.
          if ( this.LastGameSecondCheckedPerGameSecondEvents < this.GameSecond ) {
            this.LastGameSecondCheckedPerGameSecondEvents = this.GameSecond;
            this.IsSimulatingFirstCycleOfThisGameSecond = true;
            this.IsSimulatingFirstCycleOfGameMinute = this.GameSecond % 60 == 0;
          } else {
            this.IsSimulatingFirstCycleOfThisGameSecond = false;
            this.IsSimulatingFirstCycleOfGameMinute = false;
          }
          #endregion

          if ( this.IsSimulatingFirstCycleOfThisGameSecond ) {
            // Defender campaign bonus, applied once on the first cycle of game second 1.
            if ( this.GameSecond == 1) {
              bool firstPlayerIsDefender = Instance.Options.Campaign.IsDefender;
              int startingProgression = Instance.Options.Campaign.AIPStartingDivisor;
              if ( firstPlayerIsDefender && startingProgression > 0 ) {
                // Example: difficulties 7 and 7 at indices 8 and 9 give 14, times 10 is 140,
                // squared is 19600, and a divisor of 100 gives a bonus of 196 (integer division).
                int bonusProgress = players[ 8 ].AIDifficulty.IntValue + players[ 9 ].AIDifficulty.IntValue;
                bonusProgress *= 10;
                bonusProgress *= bonusProgress;
                bonusProgress /= Instance.Options.Campaign.AIPStartingDivisor;
                Player.IncrementAIProgression( bonusProgress, Language.Current.GetValue("AIPChangeDescription_DefenderCampaignStart") ); //The campaign "bonus", to make it not feel boring for the defender
              }
            }

            // Every game second each process reports its own view. The planet number is -10 in
            // galaxy view and -1 with no current planet, and viewport and zoom are fixed values in
            // galaxy view. Sending it as a game command lets every peer hold the same
            // SyncedLocalDataSim used by the planet loop.
            PlayerSyncedLocalData localData = new PlayerSyncedLocalData();
            localData.AverageFramesPerSecond = AverageFramesPerSecond.ToString( "00.0" );
            localData.PlanetNumber = this.ShowGalaxyView ? -10 : this.LocalCurrentPlanetNonSim != null ? this.LocalCurrentPlanetNonSim.PlanetNumber : -1;
            localData.ViewportCenterX = this.ShowGalaxyView ? 0 : this.ViewportCenterX;
            localData.ViewportCenterY = this.ShowGalaxyView ? 0 : this.ViewportCenterY;
            localData.ZoomLevel = this.ShowGalaxyView ? Mat.One : this.Zoom;
            GameCommand command = GameCommand.Create( GameCommandType.SyncPlayerLocalData );
            command.Fill( Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ), localData.SerializeToString() );
            Instance.RequestGameCommand( command );

            // Heap trimming on minute boundaries covers every player, AI included; the
            // planet-settings update that follows applies only to human players in the game that
            // have per-planet settings.
            for ( int i = 0; i < Instance.players.Length; i++ ) {
              Player player = Instance.players[i];

              // Clean up some GC memory
              if (this.IsSimulatingFirstCycleOfGameMinute)
                player.TrimHeapUsageDuringPlay(false);

              if ( player.Type == PlayerType.AI ) continue;
              if ( !player.GetIsHumanPlayerInTheGame() ) continue;
              if ( player.PerPlanetSettings == null ) continue;

              // Update planet settings every second, per player
              foreach ( KeyValuePair<int, PlayerPlanetSettings> pair in player.PerPlanetSettings ) {
                if ( pair.Value == null ) continue;
                int planetIndex = pair.Key;
                // Keys are indexes into the planet list; a key outside it or pointing at a null
                // slot is skipped.
                if ( planetIndex < 0 || planetIndex >= Instance.planets.Count || Instance.planets[planetIndex] == null ) {
                  continue;
                }
                pair.Value.PerformPerGameSecondLogic( player, Instance.planets[planetIndex] );
              }
            }

            // there are only like, 9, so just do a sadsack linear pass
            for ( int i = 0; i < AIMinorFactionData.List.Count; i++ ) {
              AIMinorFactionData data = AIMinorFactionData.List[i];
              // A minor faction's per-second logic runs only when the option indexed by its type
              // is positive.
              if ( this.Options.AIMinorFactions[(int)(data.Type)] <= 0 ) continue;
              data.PerformPerGameSecondLogic();
            }
            for ( int i = 0; i < AIPlotData.List.Count; i++ ) {
              AIPlotData data = AIPlotData.List[i];
              // A plot runs when either of the two AI players has it enabled.
              if ( this.Options.FirstAIPlayerPlots[(int)(data.Type)] <= 0 &&
                   this.Options.SecondAIPlayerPlots[(int)(data.Type)] <= 0 ) continue;
              data.PerformPerGameSecondLogic();
            }

            #region Special Logics that Only Run Once Per Second
            // These singletons run once per game second on the main thread, in this fixed order.
            HackingLogic.Instance.PerformPerGameSecondMainThreadLogic();
            SpecialForcesLogic.Instance.PerformPerGameSecondMainThreadLogic();
            ThreatFleetLogic.Instance.PerformPerGameSecondMainThreadLogic();
            StrategicReservesLogic.Instance.PerformPerGameSecondMainThreadLogic();
            OffroadScenarioLogic.Instance.PerformPerGameSecondLogic();
            CounterChampionDirtyTricksLogic.Instance.PerformPerGameSecondMainThreadLogic();
            SpecialLogic_CoreGameShenanigans.Instance.PerformPerGameSecondMainThreadLogic();
            #endregion
          }
          
          // On full-statistics turns, Turn divisible by 3 selects the additive refresh and any
          // other Turn the plain one; on other turns both are false. Example: Turn 6 gives Add
          // only, Turn 4 gives plain only.
          bool doFullAIRefresh_Add = this.IsFullStatisticsAndColdStorageTurn && this.Turn % 3 == 0;
          bool doFullAIRefresh = this.IsFullStatisticsAndColdStorageTurn && !doFullAIRefresh_Add;

          // ProcessCycle 1 is the first simulated cycle of a turn, so this block runs once per
          // turn.
          if ( this.ProcessCycle == 1 ) {
            #region Pre-Cycle1 Logic
            #region Inbound Waves
            // The index only advances when CheckWave returns false; the loop ends only if a true
            // result shortens the list.
            for ( int i = 0; i < this.InboundWaves.Count; ) {
              if ( !this.InboundWaves[i].CheckWave() ) i++;
            }
            #endregion
            #region Planets Supply
            this.CalculatePlanetsSupply();
            #endregion
            #region Resource Events (Energy Changes)
            // The resource event runs once per game second, on the first cycle of a turn that
            // brings a later second, and never during chart export.
            if ( this.LastResourceGameSecondSim < this.GameSecond && !this.IsExportingUnitRelativeChart) {
              // Player 0's flag marks whether any resource event has run yet; the first one also
              // primes net energy, the guard post protector lists and a full recalculation of
              // every unit.
              if ( !this.players[ 0 ].HasHadResourceEvent ) {
                foreach ( Player player in this.players ) {
                  player.NetEnergy = player.CalculateNetEnergy( true );
                }
                // The core AI guard post protectors shield from the start, before the first
                // full-statistics turns have gathered them.
                foreach ( Planet planet in this.planets )
                  this.NextAIProtectingCoreAIGuardPostsSim.AddRange( planet.FgPlayerUnits.FindAll( fg => fg.UnitData.Immutable.ProtectsCoreAIGuardPosts ) );
                // Copying into the Last list makes both lists hold the starting protectors; the
                // full-statistics reset below later moves Next into Last each time.
                this.LastAIProtectingCoreAIGuardPostsSim.AddRange( this.NextAIProtectingCoreAIGuardPostsSim );
                foreach ( Planet planet in this.planets ) {
                  for ( int i = 0; i < planet.FgPlayerUnits.Count; i++ ) {
                    planet.FgPlayerUnits[ i ].DoRecalculations( true );
                  }
                }
              }
              this.LastResourceGameSecondSim = this.GameSecond;
              // The previous second's extractor count is kept before the counter is zeroed and
              // every player's resource event runs.
              this.LastNumberOfHumanControlledExtractors = this.NumberOfHumanControlledExtractors;
              this.NumberOfHumanControlledExtractors = 0;
              foreach ( Player player in this.players ) {
                player.DoResourceEvent();
              }

              this.LastShipPlacementModePoint = ZenmevelPoint.Create( -1, -1 );
              // Automatic AI progression is only checked on whole game minutes. A player whose
              // last increment lies in the future is clamped to now; if any player has gone
              // AutoAIProgressMinutes × 60 seconds (30 minutes means 1800) since it, one increment
              // of AutoAIProgressAmount is applied through the static call, however many players
              // qualify.
              if ( this.Options.AutoAIProgressAmount > 0 && this.Options.AutoAIProgressMinutes > 0 && Instance.GameSecond % 60 == 0 ) {
                bool at_least_one_player_was_past_it = false;
                foreach ( Player player in this.players ) {
                  if ( player.LastAutoAIProgressIncrementGameSecond > Instance.GameSecond ) player.LastAutoAIProgressIncrementGameSecond = Instance.GameSecond;
                  if ( ( Instance.GameSecond - player.LastAutoAIProgressIncrementGameSecond ) >= ( 60 * Options.AutoAIProgressMinutes ) ) {
                    at_least_one_player_was_past_it = true;
                  }
                }
                if ( at_least_one_player_was_past_it ) {
                  Player.ProcessAutoAIProgressionIncrement( Options.AutoAIProgressAmount );
                }
              }
            }
            #endregion
            #region Refresh Player.NetEnergy, and LoadStatus
            foreach ( Player player in Instance.players ) {
              // Inside this block ProcessCycle is always 1, so the argument is always true.
              player.NetEnergy = player.CalculateNetEnergy( this.ProcessCycle == 1 );
              player.LoadStatus = "";
            }
            #endregion
            #region Performance Throttling Setup
            // Throttle budgets are set up once per turn here and topped up each cycle by
            // UpdateThrottlesForNewCycle below.
            PerformanceThrottling.InitializeThrottlesForThisTurn();
            #endregion
            #region Win/Loss Checks
            // Slot 0 counts AI sides still holding stations and slot 1 human sides. In simple
            // multiplanet mode the AI slot starts at 1 and any command station counts; otherwise
            // only home command stations count.
            if ( !this.IsGameOver ) {
              int[] countOfTeamsStillInGame = new int[ 2 ]; //0 is ai, 1 is human
              if ( this.Options.Campaign.IsSimpleMultiplanet ){
                countOfTeamsStillInGame[ 0 ]++;
                foreach ( Player player in Instance.players ) {
                  if ( player.CommandStations.Count > 0 ) {
                    countOfTeamsStillInGame[ player.Type == PlayerType.AI ? 0 : 1 ]++;
                  }
                }
              } else {
                foreach ( Player player in Instance.players ) {
                  if ( player.CommandStationsHome.Count > 0 ) {
                    countOfTeamsStillInGame[ player.Type == PlayerType.AI ? 0 : 1 ]++;
                  }
                }
              }
              int numberOfTeamsStillInGame = 0;
              for ( int i = 0; i < countOfTeamsStillInGame.Length; i++ ) {
                if ( countOfTeamsStillInGame[ i ] > 0 ) numberOfTeamsStillInGame++;
              }

              // With at most one side left, players on the surviving side win. Example: humans
              // hold no home stations, AI does: counts are [k, 0], one side remains, AI players
              // win and humans lose. If both slots are zero, every player is marked as not
              // winning.
              if ( numberOfTeamsStillInGame <= 1 ) {
                foreach ( Player player in Instance.players ) {
                  if ( !player.GetIsHumanOrAIPlayerInTheGame() ) continue;
                  if ( countOfTeamsStillInGame[ player.Type == PlayerType.AI ? 0 : 1 ] > 0 ) player.HasWon = true;
                  else player.HasWon = false;
                }
                Instance.SetIsGameOver(true);
              } else {
                // A positive MaxGameSecond acts as a time limit: once reached, a defender campaign
                // marks every non-AI player as winner and any other campaign marks the AI players.
                if ( this.Options.Campaign.MaxGameSecond <= this.GameSecond && this.Options.Campaign.MaxGameSecond > 0 ) {
                  if ( this.Options.Campaign.IsDefender ) {
                    //defender wins, because they survived the length of time they were supposed to survive
                    foreach ( Player player in Instance.players ) {
                      if ( !player.GetIsHumanOrAIPlayerInTheGame() ) continue;
                      player.HasWon = player.Type != PlayerType.AI;
                    }
                    Instance.SetIsGameOver(true);
                  } else {
                    //attacker wins, because they weren't able to destroy the defender before the timer ran out
                    foreach ( Player player in Instance.players ) {
                      if ( !player.GetIsHumanOrAIPlayerInTheGame() ) continue;
                      player.HasWon = player.Type == PlayerType.AI;
                    }
                    Instance.SetIsGameOver(true);
                  }
                }
              }
              // Runs only on the cycle the game ends, since the whole block is skipped once
              // IsGameOver is set; the host plays the AI victory voice if the player this UI shows
              // did not win.
              if ( this.IsGameOver && !this.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ).HasWon ) {
                if ( Instance.IsGameHostNonSim ) Instance.SendAIVoiceCommand( AIVoiceCommand.AIVictory );
              }
            }
            #endregion
            #endregion
          }

          //MAIN CYCLE LOOP START

          if ( (int)DoProfilingLevel >= 1 ){
            ProfilingStopwatchSet.StartRecordingAgainstSample( "Processing for all cycles" );
          }
          PerformanceThrottling.UpdateThrottlesForNewCycle();

          #region Place Ships on current Cycle of a shipspam run
          switch ( this.InputMode ) {
            case InputMode.ShipPlacement:
              // Shift-held repeat placement: needs the default single-unit template, the setting
              // not disabled, left mouse held on empty space, Shift held, the last placement
              // preview not red, and over 300 ms since the last repeat.
              if ( Instance.ShipPlacementConstructionTemplate == Instance.DefaultSinglePlacementConstructionTemplate && !Instance.GameSettings.DisableHoldShiftToMultiPlace && this.IsMouseDownLeftOnEmpty && this.ActiveKeyBinds[ (int)KeyBind.Shift ] && !this.LastShipPlacementModeRed && DateTime.Now.Subtract( this.LastShipPlacementModeTime ).TotalMilliseconds > 300) {
                // Batch size is 5 with the by-5 key, else 10 with the by-10 key, else 1; the by-5
                // key wins if both are held.
                int number = this.ActiveKeyBinds[ (int)KeyBind.MetaIncreasedEffectBy5 ] ? 5 : this.ActiveKeyBinds[ (int)KeyBind.MetaIncreasedEffectBy10 ] ? 10 : 1;
                ForegroundObjectType type = Instance.DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem;
                ForegroundUnitType unitData = null;
                // A type with no database entry leaves unitData null and nothing is placed.
                if ( DatabaseContent.UnitTypes[(int)(type)] != null ) unitData = DatabaseContent.UnitTypes[(int)(type)];
                if ( unitData != null && !unitData.Immutable.DisallowMultiPlace ) {
                  for( int i = 0; i < number; i++ ) {
                    GameCommand command = GameCommand.Create( GameCommandType.PlaceNewShip );
                    // Every command in a batch targets the same mouse world point on the local
                    // current planet; the last field is 1 only when the batch holds more than one
                    // unit.
                    command.Fill( -1, this.buildingObject == null ? -1 : this.buildingObject.FGObjectNumber, (int)type, relatedPlayer, this.LocalCurrentPlanetNonSim.PlanetNumber, ZenmevelMouseInput.NonGUIInstance.WorldPoint.X, ZenmevelMouseInput.NonGUIInstance.WorldPoint.Y, 0, number > 1 ? 1 : 0 );
                    Instance.RequestGameCommand( command );
                  }
                  this.LastShipPlacementModeTime = DateTime.Now;
                  if ( !this.ActiveKeyBinds[ (int)KeyBind.Shift ] ) {
                    this.InputMode = InputMode.Normal;
                    Instance.DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem = ForegroundObjectType.None;
                    Instance.ShipPlacementConstructionTemplate = Instance.DefaultSinglePlacementConstructionTemplate;
                  }
                }                  
              }
              break;
          }
          #endregion

          // Construction events run as three passes over all players: every player precompiles
          // before any runs its event, and every event runs before any postcompile.
          if ( this.DoFullRunOnCurrentTurn ) {
            #region Pre-compile Construction Event Data
            for ( int i = 0; i < this.players.Length; i++ ) {
              this.players[ i ].PreCompileConstructionEventData();
            }
            for ( int i = 0; i < this.players.Length; i++ ) {
              this.players[ i ].DoConstructionEvent();
            }
            for ( int i = 0; i < this.players.Length; i++ ) {
              this.players[ i ].PostCompileConstructionEventData();
            }
            #endregion
          }

          // AI sync budget for this cycle: one per 300 ships with a floor of 50, or zero while
          // more than 15000 unit updates are queued. Example: 30000 ships give 100, 9000 give 30,
          // raised to 50. Unit sync checks and the cold-storage sync below both draw it down.
          int numberOfSyncsRemainingToDoThisCycle = GlobalShipCount / 300;
          if ( numberOfSyncsRemainingToDoThisCycle < 50 ) numberOfSyncsRemainingToDoThisCycle = 50;
          if ( AILoop.Instance.QueuedUnitUpdates.Count > 15000 ) numberOfSyncsRemainingToDoThisCycle = 0;

          // Removals found during the planet loop are collected here and applied only after every
          // planet has been processed.
          this.removingFG.Clear();
          this.removingOther.Clear();

          #region Full Statistics Reset on Even Turns
          // Runs on every cycle of a full-statistics turn, so each such cycle rebuilds the totals
          // from zero and the unit loop accumulates them again.
          if ( this.IsFullStatisticsAndColdStorageTurn ) {
            this.NumberOtherMovingObjects = 0;
            this.NumberAIGuardingShips = 0;
            this.NumberAISpecialForcesShips = 0;
            this.NumberAIColdStorageShips = 0;
            this.NumberOutstandingCollisions = 0;
            this.NumberAIFreeShips = 0;
            this.NumberAIAstroTrains = 0;
            this.NumberAIAstroTrainsMoving = 0;
            
            this.PlayerTotalPlanetCountSim = 0;
            this.EnemyAttackingPlanetCountSim = 0;
            this.EnemyAttackingPlanetIDsNonSim.Clear();
            this.EnemyAttackingCountSim = 0;
            this.EnemyAttackingStrengthSim = Mat.Zero;
            this.EnemyThreateningCountSim = 0;
            this.EnemyThreateningStrengthSim = Mat.Zero;
            this.EnemyMassiveThreateningCountSim = 0;
            this.EnemyMassiveThreateningStrengthSim = Mat.Zero;
            this.EnemySwallowedCountSim = 0;
            this.EnemySwallowedHealthSim = 0L;
            this.EnemySwallowedMaxHealthSim = 0L;
            this.LastAIProtectingCoreAIGuardPostsSim.Clear();
            // Protectors gathered during the previous full-statistics pass become the current
            // list, and each one's planet is marked as having had a core shield generator; the
            // Next list is then refilled by the unit loop.
            for ( int i = 0; i < this.NextAIProtectingCoreAIGuardPostsSim.Count; i++ ) {
              ForegroundObject obj = this.NextAIProtectingCoreAIGuardPostsSim[ i ];
              this.LastAIProtectingCoreAIGuardPostsSim.Add( obj );
              if ( obj.CurrentPlanet != null && !obj.CurrentPlanet.HasEverHadCoreShieldGeneratorDuringThisSession ) obj.CurrentPlanet.HasEverHadCoreShieldGeneratorDuringThisSession = true;
            }
            this.NextAIProtectingCoreAIGuardPostsSim.Clear();
            this.PlayerMilitaryStrengthSim = Mat.Zero;

            // Counts ships in every wave that is not a final cross-planet attack; a cross-planet
            // attack counts its override ship number cast to int instead of its wave total.
            this.EnemyWaveCountSim = 0;
            for ( int i = 0; i < this.InboundWaves.Count; i++ ) {
              InboundWave wave = this.InboundWaves[ i ];
              if ( !wave.IsFinalCPA ) {
                if ( wave.IsCrossPlanetAttack )
                  this.EnemyWaveCountSim += (int)wave.OverrideNumberOfShipsForCPA;
                else this.EnemyWaveCountSim += wave.TotalShipsInWave;
              }
            }
            
            // Obstacle planets are skipped; for the rest the alert lists are emptied for refilling
            // and each Next strength total moves into its Last counterpart before being zeroed.
            for ( int i = 0; i < Instance.planets.Count; i++ ) {
              Planet planet = Instance.planets[ i ];
              if ( planet.IsObstacle ) continue;

              planet.ClickablePresenceAlertLocaValues.Clear();
              planet.NonClickablePresenceAlertLocaValues.Clear();

              planet.AttackingShipsCountSim = 0;
              planet.AttackingShipsStrengthSim = Mat.Zero;
              planet.ThreatShipsCountSim = 0;
              planet.LastThreatShipsStrengthSim = planet.NextThreatShipsStrengthSim;
              planet.LastAIMilitaryStrengthSim = planet.NextAIMilitaryStrengthSim;
              planet.LastAINonTransportedMilitaryStrengthSim = planet.NextAINonTransportedMilitaryStrengthSim;
              planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim = planet.NextAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim;
              planet.LastHumanMilitaryStrengthSim = planet.NextHumanMilitaryStrengthSim;
              planet.LastWaitingAIThreatSim = planet.NextWaitingAIThreatSim;
              planet.NextThreatShipsStrengthSim = Mat.Zero;
              planet.NextAIMilitaryStrengthSim = Mat.Zero;
              planet.NextAINonTransportedMilitaryStrengthSim = Mat.Zero;
              planet.NextAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim = Mat.Zero;
              planet.NextHumanMilitaryStrengthSim = Mat.Zero;
              planet.NextWaitingAIThreatSim = Mat.Zero;
            }
          }
          #endregion

          // Marks the game second 30 seconds back, e.g. 470 at GameSecond 500. It is the minimum
          // age for cold storage and the window for recent anger or alerts in the guard logic.
          int putIntoColdStorageOldBars = this.GameSecond - 30;
          bool on_my_ownplanet; //me = human player
          bool on_an_enemy_planet; // not me and not neutral
          bool on_a_home_planet;
          bool is_alert;
          // At most 200 units per cycle are considered for cold storage; the value left over also
          // decides whether the cold storage pass advances at the end.
          int ColdStorageForThisTurn = 200;

          if ( (int)DoProfilingLevel >= 1 ){
            ProfilingStopwatchSet.StartRecordingAgainstSample( "Planet Loop" );
          }

          #region Info Gathering Logic
          // Highest AI difficulty (floor 1) and highest effective AI progression over all players;
          // the progression is scaled when the abnormal ship cap scale is not 1, and half of it is
          // the smaller reduction.
          FInt maxAIDifficulty = FInt.OneF;
          int maxAICycleOffset = 0;
          foreach ( Player player in this.players ) {
            if ( player.AIDifficulty > maxAIDifficulty ) maxAIDifficulty = player.AIDifficulty;
            if ( player.AIProgressionLevelEffective > maxAICycleOffset ) maxAICycleOffset = player.AIProgressionLevelEffective;
          }
          if ( Options.UnitCapScale.AIShipCapAbnormalScale != Mat.One ) {
            FInt bb = Options.UnitCapScale.AIShipCapAbnormalScale * maxAICycleOffset;
            maxAICycleOffset = bb.IntValue;
          }
          
          int aiAIPCapWaitInSeconds = maxAICycleOffset / 2;
          
          // Cold storage caps per planet kind. Difficulty 8 and above subtracts the full
          // progression, 5 to 7 and below 5 subtract half. Example: progression 300 at difficulty
          // 9 gives Normal9 - 300, at difficulty 6 gives Normal6 - 150.
          int maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormalBase - aiAIPCapWaitInSeconds; 
          int maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCoreBase - aiAIPCapWaitInSeconds;

          if ( maxAIDifficulty >= 10 ) {
            maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormal10 - maxAICycleOffset;
            maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCore10 - maxAICycleOffset;
          } else if ( maxAIDifficulty >= 9 ) {
            maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormal9 - maxAICycleOffset;
            maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCore9 - maxAICycleOffset;
          } else if ( maxAIDifficulty >= 8 ) {
            maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormal8 - maxAICycleOffset;
            maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCore8 - maxAICycleOffset;
          } else if ( maxAIDifficulty >= 7 ) {
            maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormal7 - aiAIPCapWaitInSeconds;
            maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCore7 - aiAIPCapWaitInSeconds;
          } else if ( maxAIDifficulty >= 6 ) {
            maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormal6 - aiAIPCapWaitInSeconds;
            maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCore6 - aiAIPCapWaitInSeconds;
          } else if ( maxAIDifficulty >= 5 ) {
            maxColdStorageCount_Field = Options.UnitCapScale.MaxColdStorageCountNormal5 - aiAIPCapWaitInSeconds;
            maxColdStorageCount_Core = Options.UnitCapScale.MaxColdStorageCountHomeCore5 - aiAIPCapWaitInSeconds;
          }
          //otherwise, stay default

          if ( this.LastBarracksGameSecondSim < this.GameSecond - 5 ) {
            //expire the last barracks logic
            if ( this.LastBarracksPlanetIndexSim >= 0 ) {
              // After more than 5 game seconds without a barracks, any planet may form the next
              // one; within that window only a planet with a higher number than the last barracks
              // planet may.
              this.LastBarracksPlanetIndexSim = -1;
            }
          }
          // Shared across all planets this cycle, and used up only by cold-storage collision
          // checks that report a collision.
          int coldStorageCollisionChecksRemaining = 2;
          int aiSyncOffsetBecauseAIThreadIsRunningInIndependentCadence = CurrentAISyncCycleNonSim - LAYER_NORMAL;
          // True on the last two cycles of a turn. Example: with 4 cycles per turn, ProcessCycle 3
          // and 4 both qualify.
          bool isLastCycleOfTurn = this.ProcessCycle >= ( this.CurrentCyclesPerTurn - 1 );
          #endregion

          #region Planet Loop
          for ( int planetIndex = 0; planetIndex < this.planets.Count; planetIndex++ ) {
            Planet planet = this.planets[ planetIndex ];
            if ((int)DoProfilingLevel >= 1 && planet.Name == ProfilingPlanetName)
              ProfilingStopwatchSet.StartRecordingAgainstSample(planet.PlanetNumber + ":" + planet.Name);

            if ( !planet.IsObstacle) {
              // Per-second and per-minute upkeep runs for every non-obstacle planet before the
              // full cold storage skip, so skipped planets still get it.
              if (this.IsSimulatingFirstCycleOfThisGameSecond)
                planet.EnsurePlanetHasAvailableBonusTypesIfHasAIControlledARS();
              
              // Clean up some GC memory
              if (this.IsSimulatingFirstCycleOfGameMinute) {
                if (planet.PrimaryReinforcementType == ShipType.None)
                  planet.PickNewReinforcementTypes();

                planet.TrimHeapUsageDuringPlay(false);
              }
            }

            // Published so throttling knows the planet being processed; reset to -1 after the
            // loop.
            PerformanceThrottling.CurrentPlanetIndex = planetIndex;
            if (this.debugMeasureTimePerPlanet) {
              if (!this.debugTimer.IsRunning) this.debugTimer.Start();
              // Holds the start time for now; after the planet is done it is replaced by the
              // elapsed difference.
              this.lastProcessingTimeByPlanet[planet.PlanetNumber] = this.debugTimer.ElapsedMilliseconds;
            }

            // A planet without an orbital command station becomes uncontrolled (-1).
            if (planet.OrbitalCommandStation == null ) planet.SetControllingPlayer( -1 );
            // Controlled by a non-AI player is own, controlled by anyone else is enemy, and -1 is
            // neither; an enemy planet that was originally a home planet or is a core AI planet
            // also counts as home.
            on_my_ownplanet = planet.ControllingPlayer >= 0 && this.players[ planet.ControllingPlayer ].Type != PlayerType.AI;
            on_an_enemy_planet = !on_my_ownplanet && planet.ControllingPlayer >= 0;
            on_a_home_planet = on_an_enemy_planet && ( planet.WasOriginallyHomePlanet || planet.IsCoreAIPlanet );
            is_alert = false;

            if ( on_my_ownplanet && this.IsFullStatisticsAndColdStorageTurn ) {
              this.PlayerTotalPlanetCountSim++;
            }

            // Every team rollup is rebuilt each cycle before its enemy lists are read below.
            for ( int pi = 0; pi < planet.TeamUnits.Length; pi++ ) {
              planet.TeamUnits[ pi ].Recalculate();
            }

            List<ForegroundObject> units = planet.FgPlayerUnits;

            #region General Planet Preparation
            // While a whiteout lasts it counts down one per cycle and plays the explosion sound
            // each time.
            if ( planet.WhiteoutAmount > 0 ) {
              planet.WhiteoutAmount--;
              this.PlaySound( "NuclearExplosion3", SoundType.Explosion );
            }
            
            // Find counts are zeroed every cycle and rebuilt by the find-mode tally in the unit
            // loop.
            planet.FindCount = 0;
            planet.TransportFindCount = 0;
            PlanetUnitRollup playerNumberIndexRollup = planet.TeamUnits[1];
            bool humanPlanetView = false;
            // A planet counts as viewed when any human player's synced local data names it, so all
            // peers agree on it.
            for ( int pd = 0; pd < Instance.players.Length; pd++ ) {
              Player p = Instance.players[pd];
              if ( p.Type != PlayerType.Player ) continue;
              if ( p.SyncedLocalDataSim.PlanetNumber == planet.PlanetNumber ) {
                humanPlanetView = true;
                break;
              }
            }
            // A planet is fully in cold storage when it has stored units, the rollup at index 1
            // lists no enemies, its controller is -1 or above 8, and no human is viewing it.
            // Outside full-statistics turns such a planet only runs RunOther and skips the rest of
            // the loop, including every unit.
            planet.IsFullColdStorage = planet.FgColdStorageUnits.Count > 0 && playerNumberIndexRollup.EnemyUnits.Count == 0
              && ( planet.ControllingPlayer < 0 || planet.ControllingPlayer > 8 ) && !humanPlanetView;
            if ( !this.IsFullStatisticsAndColdStorageTurn && planet.IsFullColdStorage ) {
              this.RunOther( planet, false );
              if ((int)DoProfilingLevel >= 1 && planet.Name == ProfilingPlanetName)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(planet.PlanetNumber + ":" + planet.Name);
              continue;
            }

            bool planet_is_safe;
            // Never safe during chart export or while a human views it. Otherwise safe with no
            // enemies, or with fewer than 30 enemies that are all fully cloaked. Example: 3
            // enemies, one only partly cloaked, is unsafe; 30 or more enemies are unsafe without
            // checking cloaks.
            if ( this.IsExportingUnitRelativeChart || humanPlanetView ) planet_is_safe = false;
            else {
              planet_is_safe = playerNumberIndexRollup.EnemyUnits.Count == 0;
              if ( !planet_is_safe && playerNumberIndexRollup.EnemyUnits.Count < 30 ) {
                planet_is_safe = true;
                for ( int i = 0; i < playerNumberIndexRollup.EnemyUnits.Count; i++ ) {
                  ForegroundObject fgTestingForIfCloaked =
                    playerNumberIndexRollup.EnemyUnits[ i ];
                  if ( fgTestingForIfCloaked.CloakingLevel != CloakingLevel.Full ) {
                    planet_is_safe = false;
                    break;
                  }
                }
              }
            }
            #endregion

            #region Process Cold Storage
            if ( planet.FgColdStorageUnits.Count > 0 ) {
              if ( planet_is_safe ) {
                for ( int i = 0; i < planet.FgColdStorageUnits.Count; i++ ) {
                  ForegroundObject fg = planet.FgColdStorageUnits[ i ];
                  // Unsettled stored units get collision checks while the shared budget lasts;
                  // only a detected collision uses budget and flags the unit for an AI refresh.
                  // The collision counter wraps to 0 past two billion to stay within int.
                  if ( !fg.IsSettledAtLocation && coldStorageCollisionChecksRemaining > 0 ) {
                    if ( fg.RunCollisionDetection( false ) ) {
                      fg.IsAIRefreshNeededNonSim = true;
                      coldStorageCollisionChecksRemaining--;
                      if ( DebugOutputOn ) {
                        this.CollisionsSoFar++;
                        if ( this.CollisionsSoFar > 2000000000 ) this.CollisionsSoFar = 0;
                      }
                    }
                  }
                  if ( DebugOutputOn && !fg.IsSettledAtLocation && this.IsFullStatisticsAndColdStorageTurn ) this.NumberOutstandingCollisions++;
                }

                // While the planet has planetary cloakers, every stored unit other than a cloaker
                // is held at full cloak.
                if ( planet.FgPlanetaryCloakers.Count > 0 ) {
                  for ( int i = 0; i < planet.FgColdStorageUnits.Count; i++ ) {
                    ForegroundObject fg = planet.FgColdStorageUnits[ i ];
                    if ( fg.UnitData.Immutable.Type != ForegroundObjectType.PlanetaryCloaker ) {
                      fg.CloakingLevel = CloakingLevel.Full; //won't be able to see it when it comes out
                    }
                  }
                }
                
                bool createNewAISRBarracks = true;
                // Barracks trigger: stored count at least 100 above the doubled ship cap or 100
                // above the cold storage cap. Example: a field cap of 400 triggers at 500 units.
                if ( planet.FgColdStorageUnits.Count >= 100
                      + ( on_a_home_planet ? Instance.Options.UnitCapScale.AIShipCapMaxCoreOrHome2x : Instance.Options.UnitCapScale.AIShipCapMaxNormal2x )
                    || planet.FgColdStorageUnits.Count >= 100 + ( on_a_home_planet ? maxColdStorageCount_Core : maxColdStorageCount_Field ) ) {
                  // At most one barracks per game second across the galaxy, and only on a planet
                  // numbered above the last barracks planet.
                  if ( this.LastBarracksGameSecondSim < this.GameSecond && this.LastBarracksPlanetIndexSim < planet.PlanetNumber ) {
                    #region Create New AI Barracks
                    this.LastBarracksGameSecondSim = this.GameSecond;
                    this.LastBarracksPlanetIndexSim = planet.PlanetNumber;
                    this.workingForegoundObjects.Clear();

                    // Units kept back: the normal ship cap when storage reaches the barracks floor
                    // plus the doubled cap, otherwise the cold storage cap. Example: 600 stored,
                    // 400 kept gives 200 to grab, clamped into BarracksMin..BarracksMax, so 150
                    // with a maximum of 150.
                    int portionOfFullColdStorageWeWillKeepFor = 0;
                    if ( planet.FgColdStorageUnits.Count >= Instance.Options.UnitCapScale.BarracksColdStorageFloor
                      + ( on_a_home_planet ? Instance.Options.UnitCapScale.AIShipCapMaxCoreOrHome2x : Instance.Options.UnitCapScale.AIShipCapMaxNormal2x ) ) {
                      portionOfFullColdStorageWeWillKeepFor = on_a_home_planet ? 
                        Instance.Options.UnitCapScale.AIShipCapMaxCoreOrHome : Instance.Options.UnitCapScale.AIShipCapMaxNormal;
                    } else portionOfFullColdStorageWeWillKeepFor = on_a_home_planet ? maxColdStorageCount_Core : maxColdStorageCount_Field;

                    int countOfBarracksToGrab = planet.FgColdStorageUnits.Count - portionOfFullColdStorageWeWillKeepFor;
                    if ( countOfBarracksToGrab < Options.UnitCapScale.BarracksMin ) countOfBarracksToGrab = Options.UnitCapScale.BarracksMin;
                    if ( countOfBarracksToGrab > Options.UnitCapScale.BarracksMax ) countOfBarracksToGrab = Options.UnitCapScale.BarracksMax;

                    // Picks the first stored units in list order that can move, can attack and are
                    // not marked for removal, stopping at the grab count.
                    for ( int i = 0; i < planet.FgColdStorageUnits.Count; i++ ) {
                      ForegroundObject fg = planet.FgColdStorageUnits[ i ];
                      if ( fg.UnitData.MoveSpeed > 0 && fg.UnitData.AttackPower > 0 && !fg.ToBeRemoved ) {
                        this.workingForegoundObjects.Add( fg );
                        if ( this.workingForegoundObjects.Count >= countOfBarracksToGrab ) {
                          break;
                        }
                      }
                    }
                    // Fewer than BarracksCheckFloor picks means nothing is removed and the
                    // single-unit release below may still run.
                    if ( this.workingForegoundObjects.Count >= Instance.Options.UnitCapScale.BarracksCheckFloor ) {
                      ZenmevelPoint centerOfRemovingUnits = ZenmevelPoint.Create( 0, 0 );
                      // The owner starts at 8 and the center at the origin; both come from the
                      // first picked unit, and the center is that unit's position, not an average.
                      int playerNumberOfFirstUnitsOwnerWhich_ShouldMatchAllOtherUnits = 8;
                      bool allFirstRun = true;
                      for ( int i = 0; i < this.workingForegoundObjects.Count; i++ ) {
                        ForegroundObject fg = this.workingForegoundObjects[ i ];
                        // Each picked unit leaves cold storage and dies with the absorbed cause on
                        // every peer; the barracks that will hold them only comes from the host's
                        // command below.
                        fg.RemoveFromColdStorage();
                        fg.Die( DeathCause.AbosrbedIntoBarracksCarrierOrStrategicReserveOrCPA );
                        if ( allFirstRun ) {
                          allFirstRun = false;
                          centerOfRemovingUnits = fg.LocationCenter;
                          playerNumberOfFirstUnitsOwnerWhich_ShouldMatchAllOtherUnits = fg.UnitData.PlayerNumber;
                        }
                      }
                      createNewAISRBarracks = false;

                      #region Compile the unit list into a nice Barracks thing
                      // Builds a comma-separated list of the picked unit type numbers, with
                      // capacity for about 7 characters per unit.
                      StringBuilder sb = new StringBuilder( ( this.workingForegoundObjects.Count ) * ( 3 + 4 ) );
                      bool first = true;
                      bool containsPrimaryReinforcementType = false;
                      int numberOfThreatFleetUnits = 0;
                      foreach ( ForegroundObject fg in this.workingForegoundObjects ) {
                        if ( first ) first = false; else sb.Append( "," );
                        sb.Append( (int)fg.UnitData.Immutable.Type );
                        if ( fg.AIBehaviorType == AIBehaviorType.ThreatFleet ) {
                          numberOfThreatFleetUnits++;
                        }
                      }
                      // Shifting right by 2 is integer division by 4. Example: 40 picks need at
                      // least 11 threat fleet units to set the flag.
                      if ( numberOfThreatFleetUnits > ( ( this.workingForegoundObjects.Count ) >> 2 ) ){//25%
                        containsPrimaryReinforcementType = true;
                      }
                      #endregion

                      ForegroundObjectType barType = ForegroundObjectType.AIBarracks;
                      // A carrier replaces a plain barracks when the planet already has one or the
                      // threat fleet share is high; its tier follows the controlling player's AI
                      // tech level (floor 1), so an uncontrolled planet or tech level 1 or above 5
                      // gets the base carrier.
                      if ( planet.FgAIBarracks.Count >= 1 || containsPrimaryReinforcementType ) {
                        int highestTechLevel = 1;
                        if ( planet.ControllingPlayer >= 0 ) {
                          Player player = this.players[ planet.ControllingPlayer ];
                          if ( player.AITechLevel > highestTechLevel ) highestTechLevel = player.AITechLevel;
                        }
                        switch ( highestTechLevel ) {
                          case 2:
                            barType = ForegroundObjectType.AICarrierII;
                            break;
                          case 3:
                            barType = ForegroundObjectType.AICarrierIII;
                            break;
                          case 4:
                            barType = ForegroundObjectType.AICarrierIV;
                            break;
                          case 5:
                            barType = ForegroundObjectType.AICarrierV;
                            break;
                          default:
                            barType = ForegroundObjectType.AICarrier;
                            break;
                        }
                      }
                      if ( barType == ForegroundObjectType.AIBarracks ) {
                        Player.AddGeneralTextAlert( Language.Current.GetValue( "AIBarracksCreated" ) + this.workingForegoundObjects.Count.ToString( "#,##0" ) + " - " + planet.Name );
                      } else {
                        Player.AddGeneralTextAlert( DatabaseContent.FgPrototypes[ (int)barType ].UnitData.Immutable.TypeName + " " + Language.Current.GetValue( "AICarrierCreated" ) + this.workingForegoundObjects.Count.ToString( "#,##0" ) + " - " + planet.Name );
                      }

                      // Only the host sends the create command; the payload carries type, owner,
                      // planet, center, unit list, and -570 or 0 depending on the flag.
                      if ( this.IsGameHostNonSim && sb.Length > 0 ) {
                        GameCommand command = GameCommand.Create( GameCommandType.AICreateBarracks );
                        command.Fill( -1, (int)barType, playerNumberOfFirstUnitsOwnerWhich_ShouldMatchAllOtherUnits, planet.PlanetNumber, centerOfRemovingUnits.X, centerOfRemovingUnits.Y, sb.ToString(), containsPrimaryReinforcementType ? -570 : 0 );
                        Instance.RequestGameCommand( command );
                      }
                    }
                    this.workingForegoundObjects.Clear();
                    #endregion
                  }
                }

                // Releases at most one stored unit per planet per cycle when global attacking plus
                // threatening strength is below the threshold and storage exceeds its cap.
                if ( createNewAISRBarracks ) {
                  FInt primaryB2PCost = DatabaseContent.UnitTypes[(int)ShipType.CortexEmitter].Strength;
                  FInt expectedSR1Strength = primaryB2PCost * LAYER_NORMAL;
                  // Whole hours elapsed times CortexEmitter strength times LAYER_NORMAL. Example:
                  // GameSecond 7300 counts as 2 hours; in the first hour the threshold is 0.
                  int alertStrengthThreshold = expectedSR1Strength.IntValue * ( Instance.GameSecond / 60 / 60 );
                  if ( EnemyAttackingStrengthSim + EnemyThreateningStrengthSim < alertStrengthThreshold
                    && planet.FgColdStorageUnits.Count > (on_a_home_planet ? maxColdStorageCount_Core : maxColdStorageCount_Field) ) {
                    for ( int i = 0; i < planet.FgColdStorageUnits.Count; i++ ) {
                      ForegroundObject fg = planet.FgColdStorageUnits[ i ];
                      // The first mobile, armed unit that is not a starship, Guardian or
                      // AISentinel leaves storage, reverts to normal behavior and stops guarding.
                      if ( fg.UnitData.MoveSpeed > 0 && fg.UnitData.AttackPower > 0 && !fg.UnitData.Immutable.IsStarship &&
                        fg.UnitData.Immutable.ShipType != ShipType.Guardian && fg.UnitData.Immutable.ShipType != ShipType.AISentinel ) {
                        fg.RemoveFromColdStorage();
                        fg.AIBehaviorType = AIBehaviorType.Normal;
                        fg.SetGuardingObject( null, false );
                        break;
                      }
                    }
                  }
                }
              } else {
                // An unsafe planet wakes all stored units. RemoveFromColdStorage takes the unit
                // out of this list, so this loop counts down to reach every unit.
                for ( int i = planet.FgColdStorageUnits.Count - 1; i >= 0; i-- ) {
                  ForegroundObject fg = planet.FgColdStorageUnits[ i ];
                  fg.RemoveFromColdStorage();
                }
              }
            }
            // Counted after this planet's processing, so it reflects units still stored at that
            // point.
            if (this.IsFullStatisticsAndColdStorageTurn)
              NumberAIColdStorageShips += planet.FgColdStorageUnits.Count;
            #endregion

            #region FgUnits Loop
            if ((int)DoProfilingLevel >= 1 && planet.Name == ProfilingPlanetName)
              ProfilingStopwatchSet.StartRecordingAgainstSample("FgObject Loop");

            // units is the planet's live list; cold storage and rollup loss can shorten it during
            // the loop, which is why some branches step i back.
            for ( int i = 0; i < units.Count; i++ ) {
              ForegroundObject fg = units[i];
              bool prof = (int)DoProfilingLevel >= 1 && planet.Name == ProfilingPlanetName && fg == planet.OrbitalCommandStation;
              if (prof) ProfilingStopwatchSet.StartRecordingAgainstSample(fg.FGObjectNumber + ":" + fg.UnitData.Immutable.Type);

              PerformanceThrottling.CurrentFGObjectIndex = i;

              // Units already marked are only queued for the removal pass after the planet loop.
              if ( fg.ToBeRemoved || fg.ToBeRegeneratedOnAnotherPlanet ) {
                this.removingFG.Add( fg );
                if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(fg.FGObjectNumber + ":" + fg.UnitData.Immutable.Type);
                continue;
              }
              
              // A unit at zero health dies here and is queued for removal without further
              // processing.
              if ( fg.Health <= 0 ) {
                fg.Die( DeathCause.HadZeroHealthInFGLoop );
                this.removingFG.Add( fg );
                if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(fg.FGObjectNumber + ":" + fg.UnitData.Immutable.Type);
                continue;
              }

              if ( !this.IsExportingUnitRelativeChart ){
                #region AI Syncing
                // Syncing spends the shared AI sync budget through the ref argument.
                fg.AISyncChecking( aiSyncOffsetBecauseAIThreadIsRunningInIndependentCadence, ref numberOfSyncsRemainingToDoThisCycle );
                #endregion

                #region Put Into Cold Storage
                // Each unit is stamped once per cold storage pass, with at most 200 stamps per
                // cycle. Only AI units on a safe planet, during a turn's first cycle, that have
                // existed over 30 seconds are actually stored. Units stamped on other cycles wait
                // for the next pass.
                if ( ColdStorageForThisTurn > 0
                    && fg.PutIntoColdStorageCycle < PutIntoColdStorageCycle ) {
                  ColdStorageForThisTurn--;
                  fg.PutIntoColdStorageCycle = PutIntoColdStorageCycle;
                  if ( planet_is_safe
                      && this.ProcessCycle == 1
                      && fg.UnitData.Player.Type == PlayerType.AI
                      && fg.ExistedSinceGameSecond < putIntoColdStorageOldBars ) {
                    // A stored unit has left units, so i is stepped back to visit the unit that
                    // moved into its slot.
                    if ( fg.PutInColdStorage() ) {
                      i--;
                      if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(fg.FGObjectNumber + ":" + fg.UnitData.Immutable.Type);
                      continue;
                    }
                  }
                }
                #endregion
                
                // Inert units skip statistics, collisions, recalculation and every action: skip
                // flag set, no paralysis or engine damage, full health or no regeneration, no
                // enemies in their rollup, and either no cloaking or fully cloaked.
                if ( fg.UnitData.Immutable.IsAllProcessingSkipped
                      && fg.ParalysisSeconds <= 0
                      && fg.EngineDamage <= 0
                      && ( fg.Health >= fg.UnitData.MaxHealth || fg.UnitData.RegenPerSecond <= 0 )
                      && ( fg.CurrentRollup == null || fg.CurrentRollup.EnemyUnits.Count == 0 )
                      && ( !fg.UnitData.Immutable.HasCloaking || fg.CloakingLevel == CloakingLevel.Full ) ) {
                  if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(fg.FGObjectNumber + ":" + fg.UnitData.Immutable.Type);
                  continue;
                }

                #region AI Sim Only Full Attack and Threat Gathering, then any Alerting
                if ( this.IsFullStatisticsAndColdStorageTurn ) {
                  if ( fg.UnitData.Immutable.ProtectsCoreAIGuardPosts ){
                    this.NextAIProtectingCoreAIGuardPostsSim.Add( fg );
                  }
                  // Counts as AI side when AI-owned or a minor faction that is an AI ally or
                  // hostile to all.
                  if ( ( fg.UnitData.Player.Type == PlayerType.AI || ( fg.ActionStatus == ActionStatus.MinorFaction 
                  && ( fg.UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly || fg.UnitData.Immutable.MinorFactionStance ==  MinorFactionStance.EnemyToAll ) ) ) ) {
                    if ( fg.UnitData.Immutable.IsDangerousShip ) {
                      // The single-argument strength feeds both the AI total and the minor-faction
                      // view; the two-argument call feeds the non-transported total.
                      FInt strength = fg.GetCurrentStrength( false );
                      planet.NextAIMilitaryStrengthSim += strength;
                      planet.NextAINonTransportedMilitaryStrengthSim += fg.GetCurrentStrength( false, false );
                            
                      if ( fg.UnitData.Immutable.CountsForHumanFriendlyMinorFactionEvaluationOfAIStrength && fg.CloakingLevel == CloakingLevel.None ) {
                        planet.NextAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim += strength;
                      }
                            
                      // Dangerous AI-side units on a human-controlled planet count as attackers.
                      if ( on_my_ownplanet ) {
                        if ( !fg.UnitData.Immutable.ShouldNeverBeConsideredAttackOrThreat ) {
                          if ( !fg.WasAIShipLastMarkedAsAttackOrThreatSim ) {
                            fg.WasAIShipLastMarkedAsAttackOrThreatSim = true;
                            fg.IsAIRefreshNeededNonSim = true;
                          }
                          // A unit counts as 1 plus transported ships plus barracks contents.
                          // Example: 3 transported and 10 in barracks gives 14. Swallowers add
                          // nothing for transports; their Normal-status cargo goes into the
                          // swallowed totals instead.
                          long attackCount = 1;
                          if ( fg.TransportObjects != null && fg.TransportObjects.Count > 0 ) {
                            if ( fg.UnitData.Immutable.SwallowsEnemyShips) {
                              for ( int z = 0; z < fg.TransportObjects.Count; z++ ) {
                                ForegroundObject fgTransport = fg.TransportObjects[z];
                                if (fgTransport.ActionStatus != ActionStatus.Normal )
                                  continue;
                                this.EnemySwallowedCountSim++;
                                this.EnemySwallowedHealthSim += fgTransport.Health;
                                this.EnemySwallowedMaxHealthSim += fgTransport.UnitData.MaxHealth;
                              }
                            } else attackCount += fg.TransportObjects.Count;
                          }
                          if ( fg.BarracksContainedUnits != null && fg.BarracksContainedUnits.Count > 0 ) attackCount += fg.BarracksContainedUnits.Count;
                          this.EnemyAttackingCountSim += (int)attackCount;
                          planet.AttackingShipsCountSim += (int)attackCount;
                          FInt attackStrength = fg.GetCurrentStrength( false );
                          this.EnemyAttackingStrengthSim += attackStrength;
                          planet.AttackingShipsStrengthSim += attackStrength;
                          // is_alert makes each planet count once toward attacked planets however
                          // many attackers it has.
                          if ( !is_alert ) {
                            is_alert = true;
                            this.EnemyAttackingPlanetCountSim++;
                            this.EnemyAttackingPlanetIDsNonSim.Add( planet.PlanetNumber );
                          }
                        }
                      } else {
                        #region Threat Gathering
                        // Elsewhere a dangerous unit is a threat only if it can move and use
                        // wormholes, is unguarded or coordinated to a ship without tight rules, is
                        // not special forces, and is not a planetary roamer on an enemy planet.
                        if ( fg.UnitData.MoveSpeed > 0
                             && ( fg.GuardingObject == null || //IF we are NOT guarding something
                                  ( fg.CoordinatingShip != null && !fg.CoordinatingShip.UnitData.Immutable.UseTightCoordinationRules ) //OR, we are coordinating, BUT to a non-tight-rules ship
                                )
                             && fg.AIBehaviorType != AIBehaviorType.SpecialForces
                             && ( !on_an_enemy_planet || fg.AIBehaviorType != AIBehaviorType.PlantaryRoamer )
                             && fg.GetEffectiveCanGoThroughWormholes() ) {
                          if ( !fg.WasAIShipLastMarkedAsAttackOrThreatSim ) {
                            fg.WasAIShipLastMarkedAsAttackOrThreatSim = true;
                            fg.IsAIRefreshNeededNonSim = true;
                          }
                          long attackCount = 1;
                          if ( fg.TransportObjects != null && fg.TransportObjects.Count > 0 ) {
                            if ( fg.UnitData.Immutable.SwallowsEnemyShips) {
                              for ( int z = 0; z < fg.TransportObjects.Count; z++ ) {
                                ForegroundObject fgTransport = fg.TransportObjects[z];
                                if (fgTransport.ActionStatus != ActionStatus.Normal )
                                  continue;
                                this.EnemySwallowedCountSim++;
                                this.EnemySwallowedHealthSim += fgTransport.Health;
                                this.EnemySwallowedMaxHealthSim += fgTransport.UnitData.MaxHealth;
                              }
                            } else attackCount += fg.TransportObjects.Count;
                          }
                          if ( fg.BarracksContainedUnits != null && fg.BarracksContainedUnits.Count > 0 ) attackCount += fg.BarracksContainedUnits.Count;
                          this.EnemyThreateningCountSim += (int)attackCount;
                          if ( fg.UnitData.Immutable.IsMassiveShip && fg.ActionStatus != ActionStatus.MinorFaction )
                            this.EnemyMassiveThreateningCountSim += (int)attackCount;
                          planet.ThreatShipsCountSim += (int)attackCount;
                          // Free-threat timer: a Normal-status unit at difficulty 6 or more, not
                          // yet in the threat fleet, uncoordinated and not chasing records when it
                          // was first seen free. After 1800 seconds, or 450 for a cowardly AI
                          // type, it is enlisted each time it is seen. Nothing here clears the
                          // timer when a unit stops qualifying.
                          if ( fg.AIBehaviorType != AIBehaviorType.ThreatFleet && fg.ActionStatus == ActionStatus.Normal && fg.UnitData.Player.AIDifficulty >= 6
                            && fg.CoordinatingShip == null && ( fg.CoordinatedShips == null || fg.CoordinatedShips.Count <= 0 ) && fg.TargetOfGalaxyWideChase == null ) {
                            if ( fg.BeenFreeThreatSinceGameSecond <= 0 ) fg.BeenFreeThreatSinceGameSecond = this.GameSecond;
                            else {
                              int secondsToWait = 1800;
                              if ( fg.UnitData.Player.AITypeData.IsCowardly )
                                secondsToWait /= 4;
                              if ( this.GameSecond - fg.BeenFreeThreatSinceGameSecond >= secondsToWait )
                                ThreatFleetLogic.Instance.EnlistUnit( fg );
                            }
                          }
                          FInt attackStrength = fg.GetCurrentStrength( false );
                          this.EnemyThreateningStrengthSim += attackStrength;
                          if ( fg.UnitData.Immutable.IsMassiveShip && fg.ActionStatus != ActionStatus.MinorFaction )
                            this.EnemyMassiveThreateningStrengthSim += attackStrength;
                          planet.NextThreatShipsStrengthSim += attackStrength;
                          
                          // Only uncloaked, uncamouflaged threats waiting at a focal point add to
                          // the waiting threat.
                          if ( fg.IsWaitingAtFocalPoint && fg.CloakingLevel == CloakingLevel.None && !fg.IsCamouflaged ) {
                            planet.NextWaitingAIThreatSim += attackStrength;
                          }
                          
                          // During the first 60 game seconds, free Normal-status threats with no
                          // subroutine are turned into special forces.
                          if ( this.GameSecond < 60 && fg.ActionStatus == ActionStatus.Normal && fg.GuardingObject == null
                            && fg.TargetOfGalaxyWideChase == null && fg.SubroutineType == AISubroutineType.None )
                            fg.AIBehaviorType = AIBehaviorType.SpecialForces;
                        } else {
                          // A non-threat swallower still adds its Normal-status cargo to the
                          // swallowed totals.
                          if ( fg.UnitData.Immutable.SwallowsEnemyShips && fg.TransportObjects != null && fg.TransportObjects.Count > 0 ) {
                            for ( int z = 0; z < fg.TransportObjects.Count; z++ ) {
                              ForegroundObject fgTransport = fg.TransportObjects[z];
                              if (fgTransport.ActionStatus != ActionStatus.Normal )
                                continue;
                              this.EnemySwallowedCountSim++;
                              this.EnemySwallowedHealthSim += fgTransport.Health;
                              this.EnemySwallowedMaxHealthSim += fgTransport.UnitData.MaxHealth;
                            }
                          }
                        }
                        #endregion
                      }
                    }

                    #region Alert behavior
                    // Alerts appear once internal build points pass the type's threshold and it
                    // has an alert text; the points left until auto-creation are passed to the
                    // minutes formatter as seconds.
                    if ( fg.InternalBuildPoints > fg.UnitData.Immutable.OnlyDisplayAlertsIfInternalBuildPointsGreaterThan
                        && ( fg.UnitData.Immutable.AlertLocaValueForWhenOnHumanPlanet != null || fg.UnitData.Immutable.AlertLocaKeyForExistingAtAll != null ) ) {
                      int secondsLeftUntilMaxBuildPoints = fg.UnitData.AutoCreateAtBuildPointCount - fg.InternalBuildPoints;
                      // Clickable when on an own planet, or when the type shows on scouted planets
                      // and either is stationary and was there at the last scout, or the planet
                      // was scouted within the last 2 game seconds. Otherwise only the
                      // non-clickable existing-at-all alert is added.
                      if ( on_my_ownplanet || ( fg.UnitData.Immutable.DisplayLocaValueForWhenOnHumanPlanetOnAnyPlanetWithScouting
                          && ( !( fg.UnitData.Immutable.BaseMoveSpeed > 0 || planet.LastScoutedGameSecond < fg.ExistedSinceGameSecond ) || planet.LastScoutedGameSecond >= this.GameSecond - 2 ) ) ) {
                        if ( fg.UnitData.Immutable.AlertLocaValueForWhenOnHumanPlanet != null ) {
                          if ( !planet.ClickablePresenceAlertLocaValues.Contains( fg.UnitData.Immutable.AlertLocaValueForWhenOnHumanPlanet ) ) 
                            planet.ClickablePresenceAlertLocaValues.Add( fg.UnitData.Immutable.AlertLocaValueForWhenOnHumanPlanet );
                        } else if ( fg.UnitData.Immutable.AlertLocaKeyForExistingAtAll != null ) {
                          // The existing-at-all value is used as a composite format string filled
                          // with the minutes text; Contains keeps each resulting string once per
                          // planet.
                          string displayString = string.Format( fg.UnitData.Immutable.AlertLocaValueForExistingAtAll, 
                            Configuration.ToMinutesString( secondsLeftUntilMaxBuildPoints ) );
                          if ( !planet.ClickablePresenceAlertLocaValues.Contains( displayString ) ) 
                            planet.ClickablePresenceAlertLocaValues.Add( displayString );
                        }
                      } else {
                        if ( fg.UnitData.Immutable.AlertLocaKeyForExistingAtAll != null ) {
                          string displayString = string.Format( fg.UnitData.Immutable.AlertLocaValueForExistingAtAll, 
                            Configuration.ToMinutesString( secondsLeftUntilMaxBuildPoints ) );
                          if ( !planet.NonClickablePresenceAlertLocaValues.Contains( displayString ) ) 
                            planet.NonClickablePresenceAlertLocaValues.Add( displayString );
                        }
                      }
                    }
                    #endregion
                  } else if ( fg.UnitData.Player.Type == PlayerType.Player && fg.ActionStatus == ActionStatus.Normal ) {
                    // Every Normal-status human unit adds to the global human strength, but only
                    // units marked military for selection add to the planet's.
                    FInt strength = fg.GetCurrentStrength( false );
                    this.PlayerMilitaryStrengthSim += strength;
                    if ( fg.UnitData.Immutable.IsMilitaryUnitForSelection )
                      planet.NextHumanMilitaryStrengthSim += strength;
                  }
                }
                #endregion

                // Debug tallies: AI units count as special forces, else guarding, else free, with
                // Astro Trains also counted and those with a destination counted as moving.
                if ( DebugOutputOn && fg.UnitData.Player.Type == PlayerType.AI && this.IsFullStatisticsAndColdStorageTurn ) {
                  if ( fg.AIBehaviorType == AIBehaviorType.SpecialForces ) {
                    this.NumberAISpecialForcesShips++;
                  } else if ( fg.GuardingObject != null ) {
                    this.NumberAIGuardingShips++;
                  } else {
                    this.NumberAIFreeShips++;
                  }
                  if ( fg.UnitData.Immutable.ShipType == ShipType.Astro_Train ) {
                    this.NumberAIAstroTrains++;
                    if ( !Mat.IsPointEmpty( fg.DestinationPoint ) ) {
                      this.NumberAIAstroTrainsMoving++;
                    }
                  }
                }
              }

              int currPlayerNumber = fg.UnitData.PlayerNumber;
              // Throttle arrays hold 25 categories per player, indexed player × 25 + category;
              // LAYER_NORMAL is the collision category here and 22 the protections category below.
              int throttlesIndex = currPlayerNumber * 25;
              int categoryIndex;

              #region Collisions
              // Only unsettled units with no destination (0,0) get throttled collision checks.
              if ( !fg.IsSettledAtLocation && fg.DestinationPoint.X == 0 && fg.DestinationPoint.Y == 0){
                categoryIndex = throttlesIndex + LAYER_NORMAL;
                // Resume rule: checks run on planets past the resume planet, and on the resume
                // planet only for unit indexes past the resume index. Example: resume at planet 3,
                // unit 40 skips planet 2 and units up to 40 on planet 3. Each check costs one
                // point, collision or not.
                int fittingsRemainingForThisPlanetPerCategory = planetIndex - PerformanceThrottling.PlanetIDAtWhichToResumeByPlayerAndCategory[categoryIndex];
                if ( PerformanceThrottling.RemainingThrottlingPointsByPlayerAndCategory[categoryIndex] > 0
                    && (
                      fittingsRemainingForThisPlanetPerCategory > 0
                      || (
                        fittingsRemainingForThisPlanetPerCategory == 0
                        && i > PerformanceThrottling.FGObjectNumberAtWhichToResumeByPlayerAndCategory[categoryIndex]))) {
                  if ( fg.RunCollisionDetection( true ) ) {
                    fg.IsAIRefreshNeededNonSim = true;
                    if ( DebugOutputOn ) {
                      this.CollisionsSoFar++;
                      if ( this.CollisionsSoFar > 2000000000 ) this.CollisionsSoFar = 0;
                    }
                  }
                  PerformanceThrottling.DeductFromThrottle( currPlayerNumber, ActionThrottlingCategory.CollisionChecks, 1 );
                }
              }
              if ( DebugOutputOn && !fg.IsSettledAtLocation && this.IsFullStatisticsAndColdStorageTurn ) this.NumberOutstandingCollisions++;
              #endregion
              
              #region Recalculations
              if ( isLastCycleOfTurn ) {
                if (prof) ProfilingStopwatchSet.StartRecordingAgainstSample("DoRecalculations");
                // Recalculation runs only on the last cycles of a turn, additive on turns that
                // chose the additive refresh.
                fg.DoRecalculations( doFullAIRefresh_Add );
                if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoRecalculations");
              }
              #endregion

              if ( this.DoFullRunOnCurrentTurn ) {
                #region Player Unit Actions
                if (prof) ProfilingStopwatchSet.StartRecordingAgainstSample("DoFullRunOnCurrentTurn");

                #region Precheck That Is Done First Because It Has The Highest Chance To Be Validly Calculating
                // Units chasing or last seen chasing, enabled, supplied, built, unparalysed and
                // fully faded in check whether to stop chasing, if they can attack.
                if ( ( fg.ObjectToKill != null || fg.IWasChasingSomethingLastTimeIChecked )
                    && fg.IsBuyQueueEnabled
                    && fg.HasSupply && !fg.IsSelfBuilding && fg.ParalysisSeconds <= 0 && fg.FadeInAmount >= 255) {
                  if ( fg.UnitData.AttackPower > 0 ) {
                    fg.CheckIfIShouldStopChasing();
                  }
                }
                #endregion

                if ( fg.CurrentPlanet != null ) {
                  // The first flag uses a non-short-circuit AND of first-cycle and the additive
                  // refresh choice; the second is first-cycle alone.
                  fg.MovePlayerUnit( this.ProcessCycle == 1 & doFullAIRefresh_Add, this.ProcessCycle == 1);

                  // A unit left without a rollup after moving skips its actions; see the index
                  // adjustment below.
                  if ( fg.CurrentRollup != null ) {
                    #region RunOnNextCycleIfAlso0
                    // These exotic per-unit cases only run for types flagged as having them.
                    if (fg.UnitData.Immutable.HasExoticRunNextCycleCase ) {
                      #region Auto Exploring
                      if ( fg.IsAutoExploring ) AutoExploration.CheckForNewAutoExplorationCommandsSimOnly( fg );
                      #endregion
                      #region Attachment
                      if ( fg.UnitData.Immutable.ShipAttachmentPoints != null ) {
                        fg.MovePlayerUnitModules();
                        fg.CheckForModuleRebuild();
                      }
                      #endregion
                      #region Stranded Modules Die Logic
                      // A module whose parent ship is gone, or which is itself marked for removal,
                      // dies as stranded.
                      if ( fg.UnitData.Immutable.ShipType == ShipType.ShipModule && ( fg.ParentShip == null || fg.ToBeRemoved ) ) {
                        fg.Die( DeathCause.StrandedModule );
                      }
                      #endregion
                      #region Gradual Transport Unloading
                      // Unloading steps once per game second, or every cycle if the type's rate is
                      // 0. Everything unloads at once with no planet or rollup, a rate of 0, an
                      // uncontrolled planet with supply, or a planet held by the unit's team;
                      // otherwise the per-second rate applies. Unloading stops when the cargo list
                      // is empty.
                      if ( fg.Unloading && ( fg.LastTransportUnloadGameSecond < this.GameSecond || fg.UnitData.Immutable.TransportUnloadsPerGameSecond == 0 ) ) {
                        bool unload_sim_amount = false;
                        if ( fg.CurrentPlanet == null || fg.CurrentRollup == null || fg.UnitData.Immutable.TransportUnloadsPerGameSecond == 0 ) unload_sim_amount = true;
                        else {
                          if ( fg.CurrentPlanet.ControllingPlayer < 0 ) unload_sim_amount = fg.CurrentRollup.PlanetHasSupply;
                          else unload_sim_amount = Player.AreSameTeam( currPlayerNumber, fg.CurrentPlanet.ControllingPlayer );
                        }
                        if ( unload_sim_amount ) {
                          fg.ProgressGradualTransportUnloading( fg.TransportObjects.Count );
                        } else {
                          fg.ProgressGradualTransportUnloading( fg.UnitData.Immutable.TransportUnloadsPerGameSecond );
                        }
                        fg.LastTransportUnloadGameSecond = this.GameSecond;
                        if ( fg.TransportObjects.Count == 0 ) fg.Unloading = false; //we are done unloading
                      }
                      #endregion
                      #region Per Second Stuff (spawning, abstracted auto factories, autoballs)
                      if ( this.IsSimulatingFirstCycleOfThisGameSecond ) {
                        if ( fg.UnitData.Immutable.AutoCreatesOutsidePossibilities != null || fg.UnitData.Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives != 0 ) {
                          SpecialAISubroutineLogic.ProcessSpawnerMainThreadLogic( fg );
                        }
                        if ( fg.SubroutineType != AISubroutineType.None ) {
                          SpecialAISubroutineLogic.ProcessSubroutineAvatarMainThreadLogic( fg );
                        }
                        if ( fg.UnitData.AbstractedAutoFactoryBuildPointsPerShip > 0 ) {
                          fg.ProcessAbstractedAutoFactoryLogic();
                        }
                        // A type that launches cargo at a target empties it all once it has a
                        // target.
                        if ( fg.UnitData.Immutable.LaunchesTransportContentsWhenHasObjectToKill && fg.TransportObjects != null && fg.TransportObjects.Count > 0 && fg.ObjectToKill != null ) fg.ProgressGradualTransportUnloading( fg.TransportObjects.Count );
                        if ( fg.UnitData.Immutable.IsPreservationWarden || fg.UnitData.Immutable.IsRoamingEnclave ) {
                          fg.ProcessMinorFactionNeinzulEnclaveMainThreadLogic();
                        }
                        if ( fg.UnitData.Immutable.ChasesAllHumanCommandStations && fg.TargetOfGalaxyWideChase == null ) {
                          fg.TryToFindHumanCommandStationToChase();
                        }
                      }
                      #endregion
                    }
                    #endregion

                    #region Actual Protections Logic
                    // Protections share the resume rule and deduct what TryProtections returns. A
                    // unit needing a retry bypasses the throttle, has its flag cleared, and
                    // deducts nothing.
                    if ( fg.UnitData.Immutable.CanBeProtected ) {
                      //for performance, throttle it
                      categoryIndex = throttlesIndex + 22;
                      int protectionsRemainingForThisPlanetPerCategory = planetIndex - PerformanceThrottling.PlanetIDAtWhichToResumeByPlayerAndCategory[categoryIndex];

                      if ( ( PerformanceThrottling.RemainingThrottlingPointsByPlayerAndCategory[categoryIndex] > 0
                        && (
                          protectionsRemainingForThisPlanetPerCategory > 0
                          || (
                            protectionsRemainingForThisPlanetPerCategory == 0
                            && i > PerformanceThrottling.FGObjectNumberAtWhichToResumeByPlayerAndCategory[categoryIndex])))
                          || fg.NeedsToRetryProtectionsRegardlessOfPerformanceImpact ) {
                        if ( fg.NeedsToRetryProtectionsRegardlessOfPerformanceImpact ) {
                          fg.NeedsToRetryProtectionsRegardlessOfPerformanceImpact = false;
                          fg.TryProtections( false );
                        } else {
                          PerformanceThrottling.DeductFromThrottle( currPlayerNumber, ActionThrottlingCategory.TryProtections, fg.TryProtections( false ) );
                        }
                      }
                    }
                    #endregion

                    // Only supplied, fully built, unparalysed, fully faded-in units take the
                    // per-second checks and actions below.
                    if ( fg.HasSupply && !fg.IsSelfBuilding && fg.ParalysisSeconds <= 0 && fg.FadeInAmount >= 255 ) {
                      #region Once Per Second Checks
                      if ( this.IsSimulatingFirstCycleOfThisGameSecond ) {

                        // Clean up some GC memory
                        if (this.IsSimulatingFirstCycleOfGameMinute) {
                          fg.TrimHeapUsageDuringPlay(false);
                        }

                        #region Galaxy Wide Chase Processing
                        if ( fg.TargetOfGalaxyWideChase != null ) {
                          // A chase target marked for removal is dropped and the unit is flagged
                          // for an AI refresh; otherwise chase logic runs each second.
                          if ( fg.TargetOfGalaxyWideChase.ToBeRemoved ) {
                            fg.TargetOfGalaxyWideChase = null;
                            fg.IsAIRefreshNeededNonSim = true;
                          } else {
                            fg.ProcessGalaxyWideChaseLogicForNonAIUnits();
                          }
                        }
                        #endregion
                        #region Coordinated Ships
                        if ( fg.CoordinatedShips != null && fg.CoordinatedShips.Count > 0 ) {
                          fg.CheckForCoordinatedShipsThatNeedMoveOrders();
                        }
                        #endregion

                        if ( fg.UnitData.Player.Type == PlayerType.AI && fg.ActionStatus == ActionStatus.Normal ) {
                          // AI eyes that stand down when not triggered lose ability recharge while
                          // their buy queue is off.
                          if ( fg.UnitData.Immutable.AIEyeBehaviorType != AIEyeBehaviorType.None && fg.UnitData.Immutable.AIEyeBehaviorType.Contains( AIEyeBehaviorType.StandsDownWhenNotTriggered ) ) {
                            if ( !fg.IsBuyQueueEnabled )
                              fg.SetAbilityRecharge( false );
                          } else {
                            // Guard release applies when there is no protecting force field, or
                            // the field can move or is a module; under a stationary field only a
                            // recently angered guard target re-enables the unit.
                            if ( fg.ProtectingForceField == null || fg.ProtectingForceField.UnitData.MoveSpeed > 0 || fg.ProtectingForceField.UnitData.Immutable.ShipType == ShipType.ShipModule ) {
                              // Guards with no coordinator and no queued commands that are not
                              // modules are evaluated; any other unit here is simply enabled.
                              if ( fg.GuardingObject != null && fg.CoordinatingShip == null && fg.UnitData.Immutable.ShipType != ShipType.ShipModule
                                && ( fg.CurrentCommands == null || fg.CurrentCommands.Count == 0 ) ) {
                                // Released when the guarded object is dead, marked for removal or
                                // on another planet, or when the unit was angered in the last 30
                                // seconds.
                                if ( !( fg.GuardingObject.Health > 0 && !fg.GuardingObject.ToBeRemoved ) || fg.GuardingObject.CurrentPlanet != fg.CurrentPlanet ) {
                                  fg.SetGuardingObject( null, true );
                                  fg.IsBuyQueueEnabled = true;
                                } else if ( fg.LastAngeredGameSecond >= putIntoColdStorageOldBars ) {
                                  fg.SetGuardingObject( null, true );
                                  fg.IsBuyQueueEnabled = true;
                                } else if ( fg.ObjectToKill != null
                                      && fg.ObjectToKill.ActionStatus == ActionStatus.Normal
                                      && fg.ObjectToKill.UnitData.Immutable.ShipType != ShipType.Scout
                                      && fg.ObjectToKill.UnitData.Immutable.ShipType != ShipType.Scout_Starship
                                      && fg.ObjectToKill.UnitData.Immutable.ShipType != ShipType.SpirecraftScout ) {
                                  // Release range is the smallest of 11000, the unit's attack
                                  // range and the target's radar dampening range when the unit is
                                  // not immune. Example: range 8000 against dampening 5000 gives
                                  // 5000, and a target closer than that releases the guard.
                                  int distRange = 11000;
                                  if ( fg.UnitData.Immutable.AttackRange < distRange ) distRange = fg.UnitData.Immutable.AttackRange;
                                  if ( fg.ObjectToKill.UnitData.Immutable.RadarDampeningRange > 0 && !fg.UnitData.Immutable.ImmuneToRadarDampening
                                      && fg.ObjectToKill.UnitData.Immutable.RadarDampeningRange < distRange ) distRange = fg.ObjectToKill.UnitData.Immutable.RadarDampeningRange;
                                  int dist = Mat.ApproxDistanceBetweenPointsFast( fg.LocationCenter, fg.ObjectToKill.LocationCenter, distRange );
                                  if ( dist < distRange ) {
                                    fg.SetGuardingObject( null, true );
                                    fg.IsBuyQueueEnabled = true;
                                  }
                                } //otherwise, we drop through to final catchall below

                                if ( fg.GuardingObject != null ) {
                                  // A protecting force field angered in the last 30 seconds
                                  // releases its guards.
                                  if ( fg.ProtectingForceField != null && fg.ProtectingForceField.LastAngeredGameSecond >= putIntoColdStorageOldBars ) {
                                    fg.SetGuardingObject( null, true );
                                    fg.IsBuyQueueEnabled = true;
                                  } else if ( fg.UnitData.Immutable.AIIsActiveGuard ) {
                                    // Active guards stay enabled and are released only when they
                                    // or their guarded object were angered recently.
                                    if ( fg.GuardingObject.LastAngeredGameSecond >= putIntoColdStorageOldBars || fg.LastAngeredGameSecond >= putIntoColdStorageOldBars ) {
                                      fg.SetGuardingObject( null, true );
                                    }
                                    fg.IsBuyQueueEnabled = true;
                                  } else if ( fg.UnitData.Player.AIDifficulty >= 7 && fg.CurrentRollup != null && fg.CurrentRollup.AIEnemyHumanStrength > 0
                                    && fg.CurrentRollup.AIEnemyHumanStrength > fg.CurrentRollup.AIAlliedStrength2X ) {
                                    // At difficulty 7 and above, guards are released when human
                                    // strength in their rollup exceeds the allied strength value.
                                    fg.SetGuardingObject( null, true );
                                    fg.IsBuyQueueEnabled = true;
                                  } else {
                                    // Passive guards: released if recently angered, enabled if
                                    // they or their guarded object were alerted recently or they
                                    // have a target, enabled and stamped alerted when either is
                                    // being shot, otherwise disabled unless they create a force
                                    // field.
                                    if ( fg.GuardingObject.LastAngeredGameSecond >= putIntoColdStorageOldBars || fg.LastAngeredGameSecond >= putIntoColdStorageOldBars ) {
                                      fg.SetGuardingObject( null, true );
                                      fg.IsBuyQueueEnabled = true;
                                    } else if ( !( fg.GuardingObject.LastAlertedGameSecond < putIntoColdStorageOldBars
                                          && fg.GuardingObject.ObjectToKill == null && fg.LastAlertedGameSecond < putIntoColdStorageOldBars )
                                          || fg.ObjectToKill != null ) {
                                      fg.IsBuyQueueEnabled = true;
                                    } else if ( ( fg.GuardingObject.TargetedByShots != null && fg.GuardingObject.TargetedByShots.Count > 0 )
                                          || ( fg.TargetedByShots != null && fg.TargetedByShots.Count > 0 ) ) {
                                      fg.IsBuyQueueEnabled = true;
                                      fg.LastAlertedGameSecond = Instance.GameSecond;
                                    } else {
                                      if ( fg.UnitData.Immutable.CreatesForceField ) fg.IsBuyQueueEnabled = true;
                                      else fg.IsBuyQueueEnabled = false;
                                    }
                                  }
                                  // Last check: a disabled guard is re-enabled if it has a target
                                  // or was alerted within 30 seconds.
                                  if ( !fg.IsBuyQueueEnabled ) { //final catchall
                                    if ( fg.ObjectToKill != null || fg.LastAlertedGameSecond >= putIntoColdStorageOldBars ) {
                                      //chasing, or alerted
                                      fg.IsBuyQueueEnabled = true;
                                    }
                                  }
                                }
                              } else {
                                fg.IsBuyQueueEnabled = true;
                              }
                            } else {
                              if ( fg.GuardingObject != null && fg.GuardingObject.LastAngeredGameSecond >= putIntoColdStorageOldBars ) {
                                fg.IsBuyQueueEnabled = true;
                              }
                            }
                          }
                        }
                        // With no enemies in the rollup the unit's targeting data is cleared; the
                        // rollup is non-null because this block is inside the rollup check.
                        if ( fg.CurrentRollup.EnemyUnits.Count <= 0 ) {
                          //short circuit targeting data so it can release heap space..
                          fg.ClearTargetingDataAndReleaseHeapSpace();
                        }
                      }
                      #endregion

                      #region Finding Other Actions
                      if ( fg.UnitData.Immutable.DoesTryOtherFind ) {
                        // Other targets are searched by enabled units, or by disabled ones whose
                        // type searches even while standing down.
                        if ( fg.IsBuyQueueEnabled || fg.UnitData.Immutable.DoesTryOtherFindEvenWhenInStandDown ) {
                          if (prof) ProfilingStopwatchSet.StartRecordingAgainstSample("TryFindOther");
                          fg.TryFindOtherTargets();
                          if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("TryFindOther");
                        }
                      }
                      #endregion
                      if ( fg.IsBuyQueueEnabled ) {
                        #region Tractor Actions
                        if ( fg.UnitData.Immutable.DoesTryTractorBeams && fg.CurrentRollup.EnemyMobile.Count > 0 ) {
                          // Tractor searches need mobile enemies and a throttle permit, then
                          // deduct what TryTractorBeams returns.
                          if ( PerformanceThrottling.GetThrottlePermits( currPlayerNumber, ActionThrottlingCategory.TryFindTractorTargets ) ) PerformanceThrottling.DeductFromThrottle( currPlayerNumber, ActionThrottlingCategory.TryFindTractorTargets, fg.TryTractorBeams() );
                        }
                        #endregion

                        #region Firing Weapons Actions
                        if ( fg.UnitData.AttackPower > 0 ) {
                          // Armed units with enemies, a target or non-Normal status refresh
                          // targets (reaimable lances rebuild the list, others check for an
                          // update), then attack, check retreat and chase; otherwise they are
                          // marked as having found no target and only check retreat.
                          if ( ( fg.CurrentRollup.EnemyUnits.Count > 0 || fg.ObjectToKill != null || fg.ActionStatus != ActionStatus.Normal ) && fg.HasSupply ) {
                            if ( fg.UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic )
                              fg.UpdateTargetList();
                            else
                              fg.CheckForTargetListUpdate();
                            fg.TryAttack();
                            fg.CheckRetreatToGuardPost();
                            fg.ChaseObjectToKill();
                          } else {
                            fg.FailedToFindAttackTarget = true;
                            fg.CheckRetreatToGuardPost();
                          }
                        }
                        #endregion
                      }
                    }

                    // Runs for every full-run unit that has a rollup.
                    fg.CalculateForAggregateHash();
                  } else {
                    // If the unit has left units, stepping i back processes the unit that moved
                    // into its slot.
                    if ( !units.Contains( fg ) ) {
                      i--;
                    }
                  }
                }
                if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("DoFullRunOnCurrentTurn");
                #endregion
              }

              // Units marked during this cycle's processing are queued for removal as well.
              if ( fg.ToBeRemoved || fg.ToBeRegeneratedOnAnotherPlanet ) this.removingFG.Add( fg );

              #region Find
              // In find mode, units and their cargo owned by the player this UI shows are counted
              // when they match the chosen ship type or exact unit type.
              if ( this.inputMode == InputMode.FindShips ) {
                if ( this.IsFindByShipShipType ) {
                  if ( this.FindShipShipType != ShipType.None && fg.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && fg.UnitData.Immutable.ShipType == this.FindShipShipType ) {
                    planet.FindCount++;
                  }
                } else if ( this.FindShipType != null && fg.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && fg.UnitData.Immutable.Type == this.FindShipType.Immutable.Type ) {
                  planet.FindCount++;
                }

                if ( fg.TransportObjects != null && fg.TransportObjects.Count > 0 ) {
                  foreach ( ForegroundObject transport in fg.TransportObjects ) {
                    if ( this.IsFindByShipShipType ) {
                      if ( this.FindShipShipType != ShipType.None && transport.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && transport.UnitData.Immutable.ShipType == this.FindShipShipType ) {
                        planet.TransportFindCount++;
                      }
                    } else if ( this.FindShipType != null && transport.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && transport.UnitData.Immutable.Type == this.FindShipType.Immutable.Type ) {
                      planet.TransportFindCount++;
                    }
                  }
                }
              }
              #endregion
              if (prof) ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(fg.FGObjectNumber + ":" + fg.UnitData.Immutable.Type);
            }
            // Leftover sync budget after a planet's units resets the unit index where AI syncing
            // resumes.
            if ( numberOfSyncsRemainingToDoThisCycle > 0 ) Instance.HighestFGObjectIndexAISyncReachedLastTime = -1; //so we can restart the processing
            PerformanceThrottling.CurrentFGObjectIndex = -1;
            if ((int)DoProfilingLevel >= 1 && planet.Name == ProfilingPlanetName)
              ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("FgObject Loop");
            #endregion

            // Flares age once per turn; one at 0 drops to -1 and is removed, with i stepped back
            // to visit the flare that shifted into its slot.
            if (this.ProcessCycle == 1) {
              // To fade or dispose of lingering explosions or flareups
              // This only runs once per Turn (first cycle)
              for ( int i = 0; i < planet.Flares.Count; i++ ) {
                Flare flare = planet.Flares[i];
                flare.TurnsRemaining--;
                if ( flare.TurnsRemaining < 0 ) {
                  planet.Flares.RemoveAt( i );
                  i--;
                  continue;
                }
              }
            }

            this.RunOther( planet, doFullAIRefresh );

            // Each rollup's feedback amplification is split evenly over allied units on the
            // rollup's planet, skipping those immune to attrition, AI units with positive
            // progression on death, and ally-to-all minor factions.
            for ( int i = 0; i < planet.TeamUnits.Length; i++ ) {
              PlanetUnitRollup rollup = planet.TeamUnits[i];

              if (rollup.TotalAmountOfFeedbackAmplificationToReceive > 0L) {
                int reallyToReceive = 0;

                for ( int z = 0; z < rollup.AlliedUnits.Count; z++ ) {
                  ForegroundObject fg = rollup.AlliedUnits[z];
                  ForegroundUnitTypeImmutable fgType = fg.UnitData.Immutable;
                  if ( fgType.ImmuneToAttrition )
                    continue;

                  // Has side effects from bonuses?  Don't split up the feedback
                  if ( (fg.UnitData.Player.Type == PlayerType.AI && fgType.PositiveAIProgressionOnDeath > 0) || (fgType.PositiveAIProgressionOnDeathAIOnly > 0 && fg.UnitData.Player.Type == PlayerType.AI) )
                    continue;

                  // Has side effects for minor factions? Don't split up the feedback
                  if ( fg.ActionStatus == ActionStatus.MinorFaction && fgType.MinorFactionStance == MinorFactionStance.AllyToAll )
                    continue;

                  if ( fg.CurrentPlanet != rollup.Planet )
                    continue;

                  reallyToReceive++;
                }


                if ( reallyToReceive > 0 ) {
                  // Integer division drops the remainder: 1000 over 3 receivers deals 333 each,
                  // and 2 over 3 deals 0, so nothing is applied. The total is zeroed afterwards in
                  // every case.
                  int amountForEachReceiver = (int)(rollup.TotalAmountOfFeedbackAmplificationToReceive / reallyToReceive);

                  if ( amountForEachReceiver > 0 ) {
                    // Finally run the distribution code
                    for ( int z = 0; z < rollup.AlliedUnits.Count; z++ ) {
                      ForegroundObject fg = rollup.AlliedUnits[z];
                      ForegroundUnitTypeImmutable fgType = fg.UnitData.Immutable;
                      if ( fgType.ImmuneToAttrition )
                        continue;

                      if ( (fg.UnitData.Player.Type == PlayerType.AI && fgType.PositiveAIProgressionOnDeath > 0) || (fgType.PositiveAIProgressionOnDeathAIOnly > 0 && fg.UnitData.Player.Type == PlayerType.AI) )
                        continue;

                      if ( fg.ActionStatus == ActionStatus.MinorFaction && fgType.MinorFactionStance == MinorFactionStance.AllyToAll )
                        continue;

                      if ( fg.CurrentPlanet != rollup.Planet )
                        continue;

                      // A unit brought to zero or below dies from feedback damage.
                      fg.SetHealth( fg.Health - amountForEachReceiver, false, false, true, null );
                      if ( fg.Health <= 0 ) {
                        fg.Die( DeathCause.FeedbackDamage );
                      }
                    }
                  }
                }
              }
              rollup.TotalAmountOfFeedbackAmplificationToReceive = 0L;
            }
            
            // When the decolonization second arrives, a command station owned by a player numbered
            // below 8 and not already removed dies; the timer is cleared either way.
            if ( planet.DecolonizingAtGameSecond > 0 && planet.DecolonizingAtGameSecond <= Instance.GameSecond ) {
              if ( planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.PlayerNumber < 8 && !planet.OrbitalCommandStation.ToBeRemoved ) {
                planet.OrbitalCommandStation.Die( DeathCause.PlanetDecolonization );
              }
              planet.DecolonizingAtGameSecond = 0;
            }
            
            //at the very end when we have done any game logic
            if ( this.debugMeasureTimePerPlanet ) {
              this.lastProcessingTimeByPlanet[planet.PlanetNumber] = this.debugTimer.ElapsedMilliseconds - this.lastProcessingTimeByPlanet[planet.PlanetNumber];
            }
            if ((int)DoProfilingLevel >= 1 && planet.Name == ProfilingPlanetName)
              ProfilingStopwatchSet.StopRecordingAgainstCurrentSample(planet.PlanetNumber + ":" + planet.Name);
          }
          PerformanceThrottling.CurrentPlanetIndex = -1;
          if ( numberOfSyncsRemainingToDoThisCycle > 0 ) Instance.HighestPlanetIndexAISyncReachedLastTime = -1; //so we can restart the processing

          #region Sync Cold Storage to AI
          // On the host, cold stored units flagged for an AI refresh send their state while sync
          // budget lasts; once it runs out the inner loop stops and later planets fail the budget
          // check.
          for ( int i = 0; i < planets.Count; i++ ) {
            Planet planet = planets[ i ];
            if ( planet.FgColdStorageUnits.Count > 0 && IsGameHostNonSim && numberOfSyncsRemainingToDoThisCycle > 0 ) {
              for ( int z = 0; z < planet.FgColdStorageUnits.Count; z++ ) {
                ForegroundObject fg = planet.FgColdStorageUnits[z];
                if ( fg.IsAIRefreshNeededNonSim ) {
                  AIUnit.SendStateToAI( fg );
                  numberOfSyncsRemainingToDoThisCycle--;
                  fg.LastAISyncCycleNonSim = this.CurrentAISyncCycleNonSim;
                }
                if ( numberOfSyncsRemainingToDoThisCycle <= 0 )
                  break; //stop out early, we'll pick back up here
              }
            }
          }
          #endregion

          #region Mid-Session Change of Wormholes
          // When nomad planets change links, the whole wormhole grid is sent to the AI thread:
          // planet count, then per planet its number, link count and linked numbers. The buffer is
          // always released, and the flag is cleared even if nothing was queued.
          if ( MinorFactionLogic_NomadPlanets.Instance.NeedToUpdateAIThreadOnWormholeGrid ) {
            string str = "";
            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
            try {
              buffer.Add( this.planets.Count );
              for ( int i = 0; i < this.planets.Count; i++ ) {
                Planet planet = this.planets[i];
                buffer.AddDelimiterAnd( planet.PlanetNumber );
                buffer.AddDelimiterAnd( planet.LinkedPlanets.Count );
                for ( int z = 0; z < planet.LinkedPlanets.Count; z++ ) {
                  Planet linkedPlanet = planet.LinkedPlanets[z];
                  buffer.AddDelimiterAnd( linkedPlanet.PlanetNumber );
                }
              }
              str = buffer.ToString();
            } finally {
              ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
            }
            if ( str.Length > 0 ) {
              AILoop.Instance.QueueAICommand( AICommand.Create( AICommandType.WormholeGridUpdate, str ) );
            }
            MinorFactionLogic_NomadPlanets.Instance.NeedToUpdateAIThreadOnWormholeGrid = false;
          }
          #endregion

          if ( (int)DoProfilingLevel >= 1 ){
            ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Planet Loop" );
          }
          #endregion

          #region Post Loop Wrapup
          // A cycle that ends with cold storage budget left means every unit was stamped, so the
          // next pass starts.
          if ( ColdStorageForThisTurn > 0 ) {
            PutIntoColdStorageCycle++;
          }

          // Leftover sync budget on the host advances the AI sync cycle.
          if ( numberOfSyncsRemainingToDoThisCycle > 0 && IsGameHostNonSim ){
            this.CurrentAISyncCycleNonSim++;
          }
          #region Complete Removing
          {
            ForegroundObject fg = null;
            for ( int i = 0; i < removingFG.Count; i++ ) {
              fg = removingFG[i];
              // A unit to be regenerated moves to the planet of a random command station of its
              // player, drawn from the shared simulation random so every peer picks the same one,
              // and is placed at that planet's orbital command station. With a null planet it is
              // only marked for removal; with no command stations at all it is removed now.
              if ( fg.ToBeRegeneratedOnAnotherPlanet && fg.UnitData.Player.CommandStations.Count > 0 ) {
                fg.ToBeRegeneratedOnAnotherPlanet = false;
                Planet newHome = fg.UnitData.Player.CommandStations[Instance.GameRandomSim.Next( 0, fg.UnitData.Player.CommandStations.Count )].CurrentPlanet;
                if ( newHome != null ) {
                  fg.SetCurrentPlanet( newHome, true, true );
                  if ( newHome.OrbitalCommandStation != null )
                    fg.LocationCenter = newHome.OrbitalCommandStation.LocationCenter;
                } else
                  fg.ToBeRemoved = true;
              } else
                this.RemoveFgObject( fg );
            }
            this.removingFG.Clear();

            OtherObject oth = null;
            for ( int i = 0; i < removingOther.Count; i++ ) {
              oth = removingOther[i];
              // Shots apply their hit before being removed.
              if ( oth.TypeData.IsShot ) {
                oth.DoShotHit();
              }
              this.RemoveOtherObject( oth );
            }
            this.removingOther.Clear();
          }
          #endregion
          
          if ( !this.IsExportingUnitRelativeChart ) {
            swProcessing.Stop();
            this.LastProcessCycleMS = (int)swProcessing.ElapsedMilliseconds;
            // Each cycle's time adds to the turn total averaged when the next turn is adopted; the
            // peak resets 10 seconds after it was set, along with the peak command time.
            this.TotalTurnProcessCycleMS += this.LastProcessCycleMS;
            if ( this.LastProcessCycleMS > this.MaxProcessCycleMS ) {
              this.MaxProcessCycleMS = this.LastProcessCycleMS;
              this.MaxProcessCycleCycle = this.ProcessCycle;
              this.MaxProcessCycleTime = DateTime.Now;
            } else if ( (DateTime.Now - this.MaxProcessCycleTime).TotalSeconds > 10.0 ) {
              this.MaxProcessCycleMS = 0;
              this.MaxCommandMS = 0;
            }

            // Outside chart export, a processed cycle clears the waiting flag; export clears it
            // when it queues its own turn.
            this.WaitingOnNextTurn = false;
          }

          if ( (int)DoProfilingLevel >= 1 ){
            ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Processing for all cycles" );
          }
          #endregion
        } else {
          if ( !this.WaitingOnNextTurn ) {
            // Only the first waiting call stamps LastTurnEnd, which the client ping timer measures
            // from.
            this.WaitingOnNextTurn = true;
            this.LastTurnEnd = DateTime.Now;
          }
        } //end of "processingTurn < turn"

        if ( this.IsExportingUnitRelativeChart ) { //graph running - make next turn start
          // Chart export builds its own next turn with the same pipe-separated fields the host
          // sends, an empty command field and a seed taken from the export timer.
          if ( this.NextTurns.Count == 0 ) {
            int nextRandom = this.unitTypesForExportTimer;
            int upcomingTurn = this.Turn + 1;
            
            if ( this.NextServerGameSecond < this.GameSecond ) this.NextServerGameSecond = this.GameSecond;

            this.NextTurns.Add( new NextTurnData( upcomingTurn + "|" +
              this.NextServerGameSecond + "|" +
              nextRandom + "||" +
              ( this.RunStatus == RunStatus.Running || !this.GameSettings.UseTBSFriendlyPause ).ToString() + "|" +
              (Instance.Options.Performance.BaseCyclesPerTurn + this.AddedNetworkCycles) + "|" +
              this.GameSpeed + "|" + this.AddedNetworkCycles ) );
            this.WaitingOnNextTurn = false;
          }
        } else {
          Player player = Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs );

          #region CheckIfGameHostPasses/StartNewTurn
          // The host issues a turn only when it has started the turn it is processing, nothing is
          // queued, it is not pausing, the game runs or uses friendly pause, and trial time has
          // not run out outside a tutorial.
          if ( this.IsGameHostNonSim && player.LastStartedTurn == this.ProcessingTurn && this.NextTurns.Count == 0
              && !this.IsPausing && ( this.GameSettings.UseTBSFriendlyPause || this.RunStatus == RunStatus.Running )
                      && !(IsTrialModeEffective && this.GameSecond >= Options.Campaign.MaxTrialTime && this.CurrentTutorial == null) ) {

            bool isOkayToGo = true;
            player.IsConnected = true;
            if ( this.IsExportingUnitRelativeChart ) {
              if ( player.LastStartedTurn != this.ProcessingTurn || !player.IsLastStartedTurnSet )
                isOkayToGo = false;
            } else {
              // Every human player must have started the host's turn and the current Turn; those
              // who have not are marked as being waited on.
              for ( int i = 0; i < this.players.Length; i++ ) {
                Player otherPlayer = this.players[i];
                if ( (otherPlayer.LastStartedTurn != player.LastStartedTurn
                    || !otherPlayer.IsLastStartedTurnSet
                    || otherPlayer.LastStartedTurn != this.Turn) && otherPlayer.Type == PlayerType.Player ) {
                  isOkayToGo = false;
                  otherPlayer.IsBeingWaitedOn = true;
                } else
                  otherPlayer.IsBeingWaitedOn = false;
              }
            }

            if ( isOkayToGo ){
              //this host is okay to move on, which means that all the clients have acknowledged the last turn
              if ( !this.IsExportingUnitRelativeChart ) {
                // Score strings from the last acknowledgement are compared with the host's; a
                // human with the same started turn and a different string is marked desynced once
                // and stays so. The first new desync triggers a world state broadcast.
                foreach ( Player otherPlayer in this.players ) {
                  otherPlayer.LastFullScoreString = otherPlayer.LastScoreString;
                }
                string myFullScoreString = Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ).LastFullScoreString;
                bool iresync = this.HasHadDesync;
                for ( int i = 0; i < this.players.Length; i++ ) {
                  Player otherPlayer = this.players[i];
                  if ( otherPlayer.Type != PlayerType.Player ) {
                    otherPlayer.IsConnected = true;
                    continue;
                  }
                  if ( !otherPlayer.HasDesync ) { //if already considered desynced, don't keep doing this
                    otherPlayer.HasDesync = otherPlayer.LastFullScoreString != myFullScoreString
                      && otherPlayer.LastStartedTurn == player.LastStartedTurn;
                    if ( otherPlayer.HasDesync ) {
                      Configuration.WriteToErrorFile( "DesyncErrors.txt", otherPlayer.Name + " Desync Error", otherPlayer.Name + " Sent: " + otherPlayer.LastFullScoreString + "\r\n"
                        + otherPlayer.Name + " Should Have Been: " + myFullScoreString );
                      this.SendIngameChat( otherPlayer.Name + " " + Language.Current.GetValue( "DesyncDetected" ), true );
                      this.HasHadDesync = true;
                    }
                  }
                }
                if ( !iresync && this.HasHadDesync ) {
                  NetworkServerWrapper.Instance.SendGlobalMessage( false, NetworkMessageType.GetWorldState, "" );
                }
              }

              // Only the host draws the seed, from the non-simulation random; clients get it
              // inside the packet.
              int nextRandom = Configuration.NonSimRandom.Next();
              int upcomingTurn = this.Turn + 1;

              bool hasDesync = false;
              foreach ( Player otherPlayer in this.players ) {
                if (otherPlayer.HasDesync) hasDesync = true;
              }

              // The AI thread is kept running only when the game second will advance and no player
              // is desynced.
              if ( this.NextServerGameSecond > this.GameSecond && !hasDesync ) {
                if ( IsExportingUnitRelativeChart ) {
                  if ( AILoop.Instance.IsAIRunning ) AILoop.Instance.IsAIRunning = false;
                } else AILoop.Instance.EnsureAIRunning();
              }

              // While any player is desynced no next turn is sent.
              if ( !hasDesync ) {
                #region Package Next Turn Data
                string whatWeSendToOtherPlayersThisRoundActually;
                this.tempGameCommandBuffer.Clear();
                // Queued server commands are drained in order, each written as a state string
                // ending in a newline, and the whole block is GZip compressed; with none the field
                // stays empty.
                if ( ServerCommands.Count > 0 ) {
                  GameCommand command;
                  do {
                    command = ServerCommands[0];
                    command.WriteStateString( tempGameCommandBuffer );
                    tempGameCommandBuffer.Add( '\n' );
                    ServerCommands.RemoveAt( 0 );
                  } while ( ServerCommands.Count > 0 );
                  string uncompressedAsString = this.tempGameCommandBuffer.ToString();
                  whatWeSendToOtherPlayersThisRoundActually = Compressor.CompressStringGZip( uncompressedAsString, true );
                } else {
                  whatWeSendToOtherPlayersThisRoundActually = "";
                }

                if ( this.NextServerGameSecond < this.GameSecond ) this.NextServerGameSecond = this.GameSecond;
                int nextGameSpeed = this.GameSpeed;
                // A pending speed change is applied once and clamped to -10..10. Example: speed 8
                // with offset +5 sends 10.
                if ( this.ServerNextGameSpeedOffset != 0 ) {
                  nextGameSpeed += this.ServerNextGameSpeedOffset;
                  if ( nextGameSpeed < -10 ) nextGameSpeed = -10;
                  if ( nextGameSpeed > 10 ) nextGameSpeed = 10;
                  this.ServerNextGameSpeedOffset = 0;
                }
                this.tempNextTurnDataBuffer.Clear();
                // Packet fields in order: turn, game second, seed, commands, running flag, cycles
                // per turn, game speed, added network cycles, matching what a client unpacks into
                // NextTurnData.
                this.tempNextTurnDataBuffer.Add( upcomingTurn );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( this.NextServerGameSecond );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( nextRandom );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( whatWeSendToOtherPlayersThisRoundActually );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( ( this.RunStatus == RunStatus.Running || !this.GameSettings.UseTBSFriendlyPause ).ToString() );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( (Instance.Options.Performance.BaseCyclesPerTurn + this.AddedNetworkCycles) );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( nextGameSpeed );
                this.tempNextTurnDataBuffer.Add( '|' );
                this.tempNextTurnDataBuffer.Add( this.AddedNetworkCycles );
                
                string stringToSend = this.tempNextTurnDataBuffer.ToString();
                NetworkServerWrapper.Instance.SendGlobalMessage( true, NetworkMessageType.RecalculatingTurn_ResetTurnData, stringToSend );
                #endregion

                // Highest and lowest scores among humans with a home command station; the highest
                // starts at 0, so only a positive score is recorded as highest, and both keep
                // their old values if no one qualifies.
                int maxGSRemaining= 0;
                int minGSRemaining = 1000000000;
                int countHumanWithHC = 0;
                int countHumanWithXP = 0;
                for ( int i = 0; i < this.players.Length; i++ ) {
                  Player relatedPlayerToRefresh = this.players[i];
                  if ( relatedPlayerToRefresh.Type == PlayerType.AI ) continue;

                  if ( relatedPlayerToRefresh.GetShouldReceiveExperiencePoints() ) countHumanWithXP++;
                  if ( relatedPlayerToRefresh.GetStartsWithHumanHomeCommandStation() ) {
                    countHumanWithHC++;
                    if ( relatedPlayerToRefresh.Score > maxGSRemaining ) {
                      maxGSRemaining = relatedPlayerToRefresh.Score;
                      Instance.HostOnly_PlayerNumberWithHighestScore = relatedPlayerToRefresh.Number;
                    }
                    if ( relatedPlayerToRefresh.Score < minGSRemaining ) {
                      minGSRemaining = relatedPlayerToRefresh.Score;
                      Instance.HostOnly_PlayerNumberWithLowestScore = relatedPlayerToRefresh.Number;
                    }
                  }
                }
                // The AI turn is queued unless paused, with counts of human players holding home
                // stations and receiving experience, the score extremes and the current target
                // planets.
                if ( Instance.RunStatus != RunStatus.Paused ) AILoop.Instance.QueueAICommand( AICommand.Create( AICommandType.AITurn,
                  this.GameSecond, this.LastAICommandNonSim, countHumanWithHC, countHumanWithXP, Instance.HostOnly_PlayerNumberWithLowestScore, Instance.HostOnly_PlayerNumberWithHighestScore,
                  upcomingTurn, this.CurrentAISyncCycleNonSim, SpecialForcesLogic.Instance.CurrentTargetPlanetID, ThreatFleetLogic.Instance.CurrentTargetPlanetID ) );
              }
            }
          }
          #endregion
        }

        if ( (int)DoProfilingLevel >= 1 ){
          ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Sim" );
        }
      }

      #region Clear out the debug buffer
      // The per-unit AI logic log buffer is written out and emptied on every call.
      if ( Instance.debugBuffer_LogAILogicConcerningUnitID.GetLength() > 0 ) {
        Configuration.WriteToInfoFile( "LogicLog_AILogicForIndividualShip_MainThread.txt", Instance.debugBuffer_LogAILogicConcerningUnitID.ToString() );
        Instance.debugBuffer_LogAILogicConcerningUnitID.Clear();
      }
      #endregion

      #region Send AI Commands/Units
      // Each call sends either queued unit updates or queued AI commands and flips the choice, so
      // each kind goes out on every second call.
      if (AILoop.Instance.LastSentCommandsInsteadOfUnits)
        AILoop.Instance.SendAllQueuedAIUnitUpdates(false);
      else
        AILoop.Instance.SendAllQueuedAICommands(false);
      AILoop.Instance.LastSentCommandsInsteadOfUnits = !AILoop.Instance.LastSentCommandsInsteadOfUnits;
      #endregion

      #region Send Main Thread Tasks
      // Main-thread command tasks run before general tasks on every call.
      QueueToMainThread.DoCommandTasks();
      QueueToMainThread.DoGeneralTasks();
      #endregion
      return false;
    }
    #endregion
}
