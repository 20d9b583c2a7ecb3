/*
 * Runs the AI on a background thread that trades data with the main game thread through two
 * lock-guarded handoff lists. The main thread stages AI commands and unit updates in local queues,
 * and the send methods move them into those lists in time-limited batches. Every half second the
 * AI thread empties both lists and parses each entry. It then sends the game commands it has
 * gathered back through Game.Instance in capped batches and, when nothing is pending, runs one
 * step of an eight-step rotation of tactics, cleanup and debug-log flushing. EnsureAIRunning
 * starts the thread, and setting IsAIRunning to false stops it and resets all shared state.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Single shared instance reached through Instance; the queues, send methods and sending timer are
/// used from the main thread, and the two handoff lists are shared with the AI thread under their
/// locks.
/// </summary>
public sealed class AILoop
{
    public static bool LOG_AI_COMMANDS = false;
    /// <summary>
    /// Upper bound on how many requested game commands go to the game in one batch; RunAILoop
    /// splits a larger backlog across several passes.
    /// </summary>
    public static int MAX_AI_COMMANDS = 200;

    public static readonly AILoop Instance = new AILoop();

    public const bool IsRunningOnMainThreadForProfilingPurposes = false;

    /// <summary>
    /// A planet ID of -1 turns this logging off; ClearAILoop resets each of these debug switches to
    /// off or -1.
    /// </summary>
    public static int Debug_LogAILogicWaitsAgainstPlanetID = -1;
    public static readonly ZenmevelCharacterBuffer debugBuffer_LogAILogicWaitsAgainstPlanetID = new ZenmevelCharacterBuffer();
    public static int Debug_LogAILogicConcerningUnitID = -1;
    public static int Debug_LogAILogicTargetSortingOfID = -1;
    public static readonly ZenmevelCharacterBuffer debugBuffer_LogAILogicConcerningUnitID = new ZenmevelCharacterBuffer();
    public static bool Debug_LogAIThreatTargetChoice = false;
    public static readonly ZenmevelCharacterBuffer debugBuffer_LogAIThreatTargetChoice = new ZenmevelCharacterBuffer();
    public static bool Debug_LogAICPUTime = false;
    public static bool Debug_LogAICommands = false;
    /// <summary>
    /// Samples are recorded around each stage of RunAILoop and are written out or discarded at the
    /// final rotation step.
    /// </summary>
    public static readonly ZenmevelProfilingStopwatchSet_AIThread ProfilingStopwatchSet = ZenmevelProfilingStopwatchSet_AIThread.Create();

	/// <summary>
	/// Gathers descriptions of requested commands while Debug_LogAICommands is on, and is flushed
	/// and emptied at the final rotation step.
	/// </summary>
	private static readonly ZenmevelCharacterBuffer recentlyRequestedCommands = new ZenmevelCharacterBuffer();

    /// <summary>
    /// Thread running RunAILoop. After each sleep the loop compares itself with this field and
    /// returns once they no longer match, so nulling the field is how the thread is told to stop.
    /// </summary>
    private Thread aiThread = null;
    private bool isAIRunning = false;

    /// <summary>
    /// RunAILoop neither sends commands nor runs tactics while this is false, and ClearAILoop sets
    /// it back to false.
    /// </summary>
    public bool CanDoTurnCommands = false;
    public int GameSecond = 0;
    /// <summary>
    /// Current step of the rotation in RunAILoop, running from 1 to 8 in normal play.
    /// </summary>
    public int AIActionIndex = 0;

    public int CurrentAISyncCycle = 0;

    public int LastAICommand = 1;
    public int NextAICommand = 2;

    /// <summary>
    /// RunAILoop only sends commands and runs tactics once GameSecond is greater than this value;
    /// EnsureAIRunning sets it to 10 for defender campaigns and to 60 otherwise.
    /// </summary>
    public int MinGameSecond = 60;

    public int CurrentSpecialForcesTargetPlanetID = -1;
    public int CurrentThreatFleetTargetPlanetID = -1;

    public UnitCapScaleData UnitCapScale = null;

    /// <summary>
    /// Planets keyed by number. RunAILoop's gate needs at least one entry before the AI acts.
    /// </summary>
    public readonly Dictionary<int, AIPlanet> globalPlanetsInternal = new Dictionary<int, AIPlanet>();
    public readonly List<AIPlanet> globalPlanetsList = new List<AIPlanet>();

    /// <summary>
    /// Holds unit IDs removed with LogAsRemoved. TryGetAIUnit hides these IDs unless asked to allow
    /// removed units, even if a unit with that ID is present again.
    /// </summary>
    public readonly Dictionary<int, bool> globalUnitsRemoved = new Dictionary<int, bool>();
    /// <summary>
    /// Holds the same units as globalUnitsList, keyed by ID; RemoveUnit takes a unit out of both.
    /// </summary>
    public readonly Dictionary<int, AIUnit> globalUnitsInternal = new Dictionary<int, AIUnit>();
    public readonly List<AIUnit> globalUnitsList = new List<AIUnit>();

    /// <summary>
    /// Galaxy-wide counts for unit types flagged for tracking; RemoveUnit lowers them.
    /// </summary>
    public readonly ZenmevelSparseLookup<ForegroundObjectType, int> unitTypeCountsForSpecialTypesOnly = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

    /// <summary>
    /// Ten slots, filled by EnsureAIRunning from the game's players and emptied by ClearAILoop when
    /// ClearPlayers is true.
    /// </summary>
    public readonly AIPlayer[] players = new AIPlayer[10];

    private MersenneTwister air = null;

    /// <summary>
    /// Guards aic, which the main thread fills and the AI thread drains; reach the list only
    /// through AcquireAICommands and ReleaseAICommands. The lock object itself is replaced when the
    /// loop stops.
    /// </summary>
    private ReaderWriterLock aicLock = new ReaderWriterLock();
    private List<AICommand> aic = new List<AICommand>();

    /// <summary>
    /// Guards aiu in the same way as aicLock guards aic, through AcquireAIUnitUpdates and
    /// ReleaseAIUnitUpdates.
    /// </summary>
    private ReaderWriterLock aiuLock = new ReaderWriterLock();
    private List<AIUnit.AIUnitUpdate> aiu = new List<AIUnit.AIUnitUpdate>();

    /// <summary>
    /// Stored by ClearAILoop. RunAILoop requests a full sync on start whether or not it is set,
    /// because its constant SyncFromOtherThread is true.
    /// </summary>
    private bool veryFirstRunAILoop = true;

    /// <summary>
    /// Game commands gathered through RequestCommand and sent to the game by RunAILoop in batches
    /// of at most MAX_AI_COMMANDS.
    /// </summary>
    public List<GameCommand> RequestedCommands = new List<GameCommand>();
    /// <summary>
    /// Main-thread staging queue: QueueAICommand fills it and SendAllQueuedAICommands moves its
    /// items into aic.
    /// </summary>
    public Queue<AICommand> QueuedCommands = new Queue<AICommand>();
    public Queue<AIUnit.AIUnitUpdate> QueuedUnitUpdates = new Queue<AIUnit.AIUnitUpdate>();
    /// <summary>
    /// Size of aic as last seen by SendAllQueuedAICommands before its transfer, that is, how many
    /// commands were still waiting for the AI thread.
    /// </summary>
    public int AIThreadQueuedCommandCount = 0;
    public int AIThreadQueuedUnitUpdateCount = 0;

    // All private on mainthread, only touch on sync not on async tick
    private Stopwatch aiCommandOrUnitUpdateSendingTimer = new Stopwatch();
    public bool LastSentCommandsInsteadOfUnits = false;

    /// <summary>
    /// Negative numbers and unknown planets both yield null.
    /// </summary>
    public AIPlanet TryGetAIPlanet( int PlanetNumber )
    {
        if ( PlanetNumber < 0 ) return null;

        AIPlanet ret;
        if ( globalPlanetsInternal.TryGetValue( PlanetNumber, out ret ) ) return ret;
        return null;
    }
    /// <summary>
    /// Returns null for negative IDs and for IDs not in the table. It also returns null for IDs
    /// recorded in globalUnitsRemoved, unless AllowGettingRemoved is true.
    /// </summary>
    public AIUnit TryGetAIUnit( int FgObjectNumber, bool AllowGettingRemoved )
    {
        if ( FgObjectNumber < 0 ) return null;

        if ( !AllowGettingRemoved && Instance.globalUnitsRemoved.ContainsKey( FgObjectNumber ) ) return null;

        AIUnit ret;
        if ( globalUnitsInternal.TryGetValue( FgObjectNumber, out ret ) ) return ret;
        return null;
    }

    /// <summary>
    /// Created on first read from Configuration.NonSimRandomSeedBase and reused afterwards.
    /// </summary>
    public MersenneTwister AIRandom
    {
        get
        {
            if ( air == null ) air = new MersenneTwister( Configuration.NonSimRandomSeedBase );

            return air;
        }
    }

    /// <summary>
    /// On success the list comes back with the lock held, and the caller must call
    /// ReleaseAICommands with the same IsForWrite. ReaderWriterLock throws when the timeout runs
    /// out; that is caught here and turned into null, and then there is nothing to release. With
    /// the 1 ms used by the send methods, a busy lock makes them give up almost at once.
    /// </summary>
    public List<AICommand> AcquireAICommands( bool IsForWrite, int MillisecondsTimeout )
    {
        try
        {
            if ( IsForWrite )
                aicLock.AcquireWriterLock( MillisecondsTimeout );
            else
                aicLock.AcquireReaderLock( MillisecondsTimeout );

            return aic;
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// Must follow a successful acquire with the same IsForWrite; ReaderWriterLock throws when
    /// asked to release a lock the thread does not hold.
    /// </summary>
    public void ReleaseAICommands( bool IsForWrite )
    {
        if ( IsForWrite )
            aicLock.ReleaseWriterLock();
        else
            aicLock.ReleaseReaderLock();
    }

    /// <summary>
    /// Works like AcquireAICommands, for the unit-update list and its own lock.
    /// </summary>
    public List<AIUnit.AIUnitUpdate> AcquireAIUnitUpdates( bool IsForWrite, int MillisecondsTimeout )
    {
        try
        {
            if ( IsForWrite )
                aiuLock.AcquireWriterLock( MillisecondsTimeout );
            else
                aiuLock.AcquireReaderLock( MillisecondsTimeout );

            return aiu;
        }
        catch
        {
            return null;
        }
    }
    public void ReleaseAIUnitUpdates( bool IsForWrite )
    {
        if ( IsForWrite )
            aiuLock.ReleaseWriterLock();
        else
            aiuLock.ReleaseReaderLock();
    }

    public bool IsAIRunning
    {
        get
        {
            bool ret;
            ret = isAIRunning;

            return ret;
        }
        set
        {
            isAIRunning = value;

            // Turning the loop off has side effects here: the thread is let go and waited for
            // (unless it is the caller), both handoff lists and both main-thread queues are
            // emptied, and all loop state is reset. Setting it to true only stores the flag and
            // starts nothing; EnsureAIRunning starts the thread.
            if ( !isAIRunning && aiThread != null )
            {
                // The field is cleared before joining, so the thread sees after its next sleep
                // that it is no longer aiThread and returns. Joining from the AI thread itself
                // would never finish, hence the check.
                Thread oldThread = aiThread;
                aiThread = null;
                if ( oldThread != Thread.CurrentThread )
                    oldThread.Join();

                // Clear thread locks to prevent settings from being stuck for 10sec to "catch up"
                // Plus, it stops potential deadlocks from happening as the old thread doesn't lock anymore
                aicLock = new ReaderWriterLock();
                // A fresh lock is held by no one, so this clears whatever commands the old thread
                // left unparsed.
                List<AICommand> command = AcquireAICommands( true, 10000 );
                if ( command != null )
                {
                    command.Clear();
                    ReleaseAICommands( true );
                }
                // The main-thread queue is emptied too, so staged commands are not handed to the
                // next thread.
                QueuedCommands.Clear();

                aiuLock = new ReaderWriterLock();
                List<AIUnit.AIUnitUpdate> update = AcquireAIUnitUpdates( true, 10000 );
                if ( update != null )
                {
                    update.Clear();
                    ReleaseAIUnitUpdates( true );
                }
                QueuedUnitUpdates.Clear();

                // Resets tables, counters, players and debug switches. Passing false for
                // StopAIFromRunning keeps ClearAILoop from re-entering this setter.
                ClearAILoop( true, true, false );  //I don't love this, but it fixes things so whatever
            }
        }
    }

    /// <summary>
    /// Asks the runtime to abort the AI thread if one exists; RunAILoop treats ThreadAbortException
    /// as a signal to return.
    /// </summary>
    public void PerformEditorOnApplicationQuitDuties()
    {
        if ( aiThread != null )
            aiThread.Abort();
    }

    /// <summary>
    /// Keeps the thread in step with the game. The flag is first refreshed from the thread's
    /// liveness; then a live thread is stopped when the game no longer qualifies, and a missing one
    /// is started when it does.
    /// </summary>
    public void EnsureAIRunning()
    {
        if ( aiThread != null )
            IsAIRunning = aiThread.IsAlive;
        else
            IsAIRunning = false;

        if ( IsAIRunning )
        {
            // Stops when this instance is not the non-sim host, when the run status is GameStart,
            // or when a level-0 tutorial is active.
            if ( !( Game.Instance.IsGameHostNonSim &&
                    Game.Instance.RunStatus != RunStatus.GameStart )
                    || ( Game.Instance.CurrentTutorial != null && Game.Instance.CurrentTutorial.TutorialLevel == 0 ) )
            {
                IsAIRunning = false;
                return;
            }
        }
        else
        {
            // Starting needs the non-sim host role, no level-0 tutorial, a run status other than
            // GameStart, and an unfrozen game loop.
            if ( !( Game.Instance.IsGameHostNonSim &&
                ( Game.Instance.CurrentTutorial == null || Game.Instance.CurrentTutorial.TutorialLevel != 0 ) &&
                Game.Instance.RunStatus != RunStatus.GameStart )
                || Game.Instance.FreezeGameLoop )
                return;

            // Reading AIRandom builds the generator here on the main thread, before the AI thread
            // exists.
            AIRandom.Next( 0, 1 );

            // Passing true for StopAIFromRunning goes through the IsAIRunning setter. Any leftover
            // thread is waited for and its locks replaced before the new thread is started.
            ClearAILoop( true, true, true );

            // Game.Instance.players must have at least ten entries; each one is wrapped in a new
            // AIPlayer.
            for ( int i = 0; i < 10; i++ )
            {
                Instance.players[i] = new AIPlayer( Game.Instance.players[i] );
            }

            // Example: in a defender campaign the AI starts acting after game second 10, otherwise
            // after 60, through the GameSecond check in RunAILoop.
            MinGameSecond = Game.Instance.Options.Campaign.IsDefender ? 10 : 60;

            Debug.Log( "AI Loop Started" );

            aiThread = new Thread( RunAILoop );
            // A background thread does not keep the process alive when it exits.
            aiThread.IsBackground = true;
            aiThread.Start();
            // Uses IsAlive so the flag is false if the thread has already ended.
            IsAIRunning = aiThread.IsAlive;
        }
    }

    /// <summary>
    /// Resets all AI state to empty. With StopAIFromRunning true it first goes through the
    /// IsAIRunning setter. If a thread existed, that setter stops it and runs this method once more
    /// with the stop flag off, so the clearing can happen twice.
    /// </summary>
    public void ClearAILoop( bool WillBeVeryFirstRun, bool ClearPlayers, bool StopAIFromRunning )
    {
        if ( StopAIFromRunning )
            IsAIRunning = false;

        globalPlanetsInternal.Clear();
        globalPlanetsList.Clear();

        globalUnitsInternal.Clear();
        globalUnitsList.Clear();
        globalUnitsRemoved.Clear();
		unitTypeCountsForSpecialTypesOnly.Clear();

        RequestedCommands.Clear();
        QueuedCommands.Clear();
        QueuedUnitUpdates.Clear();

        aic.Clear();
        aiu.Clear();

        UnitCapScale = null;

        // RunAILoop reads this when deciding on its first full sync.
        veryFirstRunAILoop = WillBeVeryFirstRun;

        GameSecond = 0;
        CanDoTurnCommands = false;

        CurrentAISyncCycle = 0;

        CurrentSpecialForcesTargetPlanetID = -1;
        CurrentThreatFleetTargetPlanetID = -1;

        LastAICommand = 1;
        NextAICommand = 2;

        SpecialAISubroutineLogic.InitialMissionTable = null;

        Debug_LogAILogicWaitsAgainstPlanetID = -1;        
        Debug_LogAILogicConcerningUnitID = -1;
        Debug_LogAILogicTargetSortingOfID = -1;
        Debug_LogAIThreatTargetChoice = false;
        Debug_LogAICPUTime = false;
        Debug_LogAICommands = false;

        if ( ClearPlayers )
        {
            for ( int i = 0; i < players.Length; i++ ) players[i] = null;
        }

        // Forces a full garbage collection once the tables and players have been dropped.
        GC.Collect();

        Debug.Log( "AI Loop Cleared " + WillBeVeryFirstRun +", " + ClearPlayers );
    }

    /// <summary>
    /// Body of the AI thread. Each pass sleeps half a second, exits if it is no longer the current
    /// aiThread, then drains and parses both handoff lists. Only when planets are known,
    /// CanDoTurnCommands is set and GameSecond exceeds MinGameSecond does it send requested
    /// commands and run one rotation step. A failure in one command or update is logged to
    /// AIErrors.txt and the rest continue; ObjectDisposedException or ThreadAbortException ends the
    /// thread.
    /// </summary>
    public void RunAILoop()
    {
        const bool SyncFromOtherThread = true;

        bool hasAIRequestedASync = false;

        // Because SyncFromOtherThread is a constant true, each start of the loop discards pending
        // handoff commands and asks the game for a full sync.
        if ( veryFirstRunAILoop || SyncFromOtherThread )
        {
            RequestFullAISync();
        }

        while ( true )
        {
            try
            {
                ProfilingStopwatchSet.StartRecordingAgainstSample( "Wait Half A Second; index= " + AIActionIndex );

                Thread.Sleep( 500 );
                // This runtime cannot abort a thread, so a thread the loop no longer holds ends here.
                if ( aiThread != Thread.CurrentThread ) return;

                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Wait Half A Second; index= " + AIActionIndex );

                if ( IsRunningOnMainThreadForProfilingPurposes ) return;
                hasAIRequestedASync = true;

                ProfilingStopwatchSet.StartRecordingAgainstSample( "AICommand Parsing; index= " + AIActionIndex );

                //must use a temp variable, as it appears that operations directly on aic are lost during the lock
                AICommand[] commands = null;
                // The lock is held only for the copy and clear; parsing runs after release, so the
                // main thread can keep adding meanwhile.
                List<AICommand> aicTemp = AcquireAICommands( true, 10000 );
                if ( aicTemp != null )
                {
                    commands = aicTemp.ToArray();
                    aicTemp.Clear();

                    ReleaseAICommands( true );
                }

                if ( commands != null )
                {
                    for ( int i = 0; i < commands.Length; i++ )
                    {
                        AICommand com = commands[i];

                        // Entries whose CommandType is None are skipped.
                        if ( com.CommandType != AICommandType.None )
                        {
                            try
                            {
                                com.ParseDataIntoAILoop();
                            }
                            catch ( Exception ex )
                            {
                                // A disposal or abort ends the thread at once and leaves the rest
                                // of the copied batch unparsed; any other failure is logged and
                                // parsing moves on to the next command.
                                if ( ex is ObjectDisposedException || ex is ThreadAbortException )
                                    return;
                                else
                                    Configuration.WriteToErrorFile( "AIErrors.txt", "Command Error", ex.ToString() );
                            }
                        }
                    }
                }

                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "AICommand Parsing; index= " + AIActionIndex );
                ProfilingStopwatchSet.StartRecordingAgainstSample( "AIUnitUpdate Parsing; index= " + AIActionIndex );

                AIUnit.AIUnitUpdate[] aius = null;
                // Same drain as for commands: copy and clear under the lock, then parse after
                // releasing it.
                List<AIUnit.AIUnitUpdate> aiuTemp = AcquireAIUnitUpdates( true, 10000 );
                if ( aiuTemp != null )
                {
                    aius = aiuTemp.ToArray();
                    aiuTemp.Clear();

                    ReleaseAIUnitUpdates( true );
                }

                if ( aius != null )
                {
                    for ( int i = 0; i < aius.Length; i++ )
                    {
                        AIUnit.AIUnitUpdate aiu = aius[i];
                        try
                        {
                            aiu.ParseDataIntoAILoop();
                        }
                        catch ( Exception ex )
                        {
                            if ( ex is ObjectDisposedException || ex is ThreadAbortException )
                                return;
                            else
                                Configuration.WriteToErrorFile( "AIErrors.txt", "Command Error", ex.ToString() );
                        }
                    }
                }

                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "AIUnitUpdate Parsing; index= " + AIActionIndex );
                // Example: with MinGameSecond at 60, a pass at GameSecond 60 falls to the else
                // branch and only resets AIActionIndex to 1; at 61 commands are sent and a step
                // runs.
                if ( globalPlanetsInternal.Count > 0 &&
                    CanDoTurnCommands &&
                    GameSecond > MinGameSecond )
                {
                    ProfilingStopwatchSet.StartRecordingAgainstSample( "Send The AI Commands; index= " + AIActionIndex );

                    //we have new stuff. Let's send it!
                    if ( RequestedCommands.Count <= MAX_AI_COMMANDS )
                    {
                        //transfer the requests to game
                        GameCommand[] requests = RequestedCommands.ToArray();
                        RequestedCommands.Clear();
                        Game.Instance.InvokeCommand( RequestAICommandsQueueItem.Create( requests ) );
                    }
                    else
                    {
                        // Example: 450 pending with a cap of 200 sends 200 now and 200 on the next
                        // pass, each followed by a 200 ms pause; the third pass sends the last 50
                        // and then runs a step. Taking from index 0 each time sends the oldest
                        // requests first, in order.
                        GameCommand[] requests = new GameCommand[MAX_AI_COMMANDS];
                        for ( int i = 0; i < requests.Length; i++ )
                        {
                            requests[i] = RequestedCommands[0];
                            RequestedCommands.RemoveAt( 0 );
                        }
                        Game.Instance.InvokeCommand( RequestAICommandsQueueItem.Create( requests ) );

                        ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Send The AI Commands; index= " + AIActionIndex );
                        ProfilingStopwatchSet.StartRecordingAgainstSample( "Too Many AI Commands Waiting For Processing, starting 200ms sleep; index= " + AIActionIndex );

                        Thread.Sleep( 200 );

                        ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Too Many AI Commands Waiting For Processing, starting 200ms sleep; index= " + AIActionIndex );

                        // Skips the rotation step and leaves AIActionIndex unchanged, so the same
                        // step waits until the backlog fits in one batch.
                        continue;
                    }

                    ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Send The AI Commands; index= " + AIActionIndex );

                    // If requests are present at this point, AIActionIndex is left unchanged and
                    // the step is retried on a later pass.
                    if ( RequestedCommands.Count == 0 ) //some actions can cause waiting, which can lead to requests being present
                    {
                        // Steps 1, 3 and 5 run combat tactics; steps 2, 4 and 6 run waiting; step
                        // 7 runs the wider checks and heap trimming; step 8 flushes debug logs.
                        // Step 8 and any other value, such as 0, reset the index to 0, and the
                        // increment below makes it 1. A full cycle therefore takes eight passes,
                        // about four seconds of sleep plus work time.
                        switch ( AIActionIndex )
                        {
                            case 1:
                            case 3:
                            case 5:
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "ShipCombatTactics; index=" + AIActionIndex );
                                AITactics.ShipCombatTactics();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "ShipCombatTactics; index=" + AIActionIndex );
                                break;
                            case 2:
                            case 4:
                            case 6:
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "ShipWaiting; index=" + AIActionIndex );
                                AITactics.ShipWaiting();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "ShipWaiting; index=" + AIActionIndex );
                                break;
                            case 7:
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "CheckForCancellingNormalThreatWormholePaths; index=" + AIActionIndex );
                                AITactics.CheckForCancellingNormalThreatWormholePaths();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "CheckForCancellingNormalThreatWormholePaths; index=" + AIActionIndex );
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "CarrierCreationChecks; index=" + AIActionIndex );
                                AITactics.CarrierCreationChecks();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "CarrierCreationChecks; index=" + AIActionIndex );
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "ShipNonCombatTactics; index=" + AIActionIndex );
                                AITactics.ShipNonCombatTactics();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "ShipNonCombatTactics; index=" + AIActionIndex );
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "CleanupShips; index=" + AIActionIndex );
                                AITactics.CleanupShips();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "CleanupShips; index=" + AIActionIndex );
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "CheckForLatentRemovals; index=" + AIActionIndex );
                                AITactics.CheckForLatentRemovals();
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "CheckForLatentRemovals; index=" + AIActionIndex );
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "TrimHeapUsageDuringPlay; index=" + AIActionIndex );
                                TrimHeapUsageDuringPlay( false );
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "TrimHeapUsageDuringPlay; index=" + AIActionIndex );
                                break;
                            case 8:
                            {
                                ProfilingStopwatchSet.StartRecordingAgainstSample( "DebugLogging; index=" + AIActionIndex );
                                // The command buffer is cleared whether or not it was written, so
                                // it does not grow while command logging is off.
                                if ( recentlyRequestedCommands.GetLength() > 0 )
                                {
                                    if ( Debug_LogAICommands )
                                        Configuration.WriteToInfoFile( "LogicLog_AIIssuedCommands_AIThread.txt", recentlyRequestedCommands.ToString() );
                                    recentlyRequestedCommands.Clear();
                                }
                                // The per-unit logic buffer is written whenever it holds text,
                                // without checking any debug switch.
                                if ( debugBuffer_LogAILogicConcerningUnitID.GetLength() > 0 )
                                {
                                    Configuration.WriteToInfoFile( "LogicLog_AILogicForIndividualShip_AIThread.txt", debugBuffer_LogAILogicConcerningUnitID.ToString() );
                                    debugBuffer_LogAILogicConcerningUnitID.Clear();
                                }
                                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "DebugLogging; index=" + AIActionIndex );

                                // Samples are written out when CPU logging is on and discarded
                                // otherwise, so they do not pile up across cycles.
                                if ( Debug_LogAICPUTime )
                                {
                                    Configuration.WriteToInfoFile( "LogicLog_AIProfiling_AIThread.txt", ProfilingStopwatchSet.GetSamplesAsString( false, 0, false ) );
                                    Configuration.WriteToInfoFile( "LogicLog_AIProfiling_AIThread.txt", ProfilingStopwatchSet.GetSamplesAsString( true, 1, true ) );
                                }
                                else
                                    ProfilingStopwatchSet.DiscardSamples();

                                AIActionIndex = 0;
                            }
                            break;
                            default:
                                AIActionIndex = 0;
                                break;
                        }

                        AIActionIndex++;
                    }
                    else
                    {
                        string str = RequestedCommands.Count + " AI commands still pending, delaying action index " + AIActionIndex;
                        ProfilingStopwatchSet.StartRecordingAgainstSample( str );
                        ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( str );
                        continue;
                    }
                }
                else
                {
                    // While the gate is closed the rotation is held at its first step, so combat
                    // tactics run first once the gate opens.
                    AIActionIndex = 1;
                }

            }
            catch ( Exception ex )
            {
                // Any other exception is logged, and the loop carries on with its next pass.
                if ( ex is ObjectDisposedException || ex is ThreadAbortException ) return;

                Configuration.WriteToErrorFile( "AIErrors.txt", "AILoop Error", ex.ToString() );
            }
        }
    }

    /// <summary>
    /// Asks each planet that is neither null nor an obstacle to trim its heap usage. The whole pass
    /// is skipped when the game settings suppress midgame trimming.
    /// </summary>
    private void TrimHeapUsageDuringPlay( bool TrimAggressively )
    {
        if ( Game.Instance.GameSettings.SuppressMidgameMemoryTrimming ) return;

        for ( int i = 0; i < globalPlanetsList.Count; i++ )
        {
            AIPlanet aip = globalPlanetsList[i];
            if ( aip == null || aip.IsObstacle ) continue;

            aip.TrimHeapUsageDuringPlay( TrimAggressively );
        }
    }
    /// <summary>
    /// When Debug_LogAICommands is on, the command's description also goes into the buffer flushed
    /// at step 8.
    /// </summary>
    public void RequestCommand( GameCommand Command )
    {
        if ( Debug_LogAICommands )
            Command.DebugWriteDescriptionToBuffer( recentlyRequestedCommands );
        RequestedCommands.Add( Command );
    }

    /// <summary>
    /// Throws away commands waiting in the handoff list, then queues DoFullAISync as a general item
    /// for Game.Instance to run. If the lock can't be had within ten seconds, the list is left as
    /// it is.
    /// </summary>
    public void RequestFullAISync()
    {
        //make sure to clear the old stuff
        List<AICommand> aicTemp = AcquireAICommands( true, 10000 );
        if ( aicTemp != null )
        {
            aicTemp.Clear();

            ReleaseAICommands( true );
        }

        Game.Instance.InvokeGeneral( GeneralParameterlessQueueItem.Create( Game.Instance.DoFullAISync ) );
    }

    /// <summary>
    /// Enqueues only when this instance is the non-sim host, no unit chart is being exported and no
    /// level-0 tutorial is active; otherwise the command is dropped.
    /// </summary>
    public void QueueAICommand( AICommand Command )
    {
        if ( !( Game.Instance.IsGameHostNonSim && !Game.Instance.IsExportingUnitRelativeChart )
            || ( Game.Instance.CurrentTutorial != null && Game.Instance.CurrentTutorial.TutorialLevel == 0 ) ) return;
        QueuedCommands.Enqueue( Command );
    }
    /// <summary>
    /// Uses the same gate as QueueAICommand, here for unit updates.
    /// </summary>
    public void QueueAIUnitUpdate( AIUnit.AIUnitUpdate UnitUpdate )
    {
        if ( !( Game.Instance.IsGameHostNonSim && !Game.Instance.IsExportingUnitRelativeChart )
            || ( Game.Instance.CurrentTutorial != null && Game.Instance.CurrentTutorial.TutorialLevel == 0 ) ) return;
        QueuedUnitUpdates.Enqueue( UnitUpdate );
    }

    /// <summary>
    /// Moves staged commands from QueuedCommands into the handoff list within a small time budget.
    /// When the gate used by QueueAICommand is closed, the staged commands are discarded instead.
    /// </summary>
    public void SendAllQueuedAICommands( bool ForceSendAll )
    {
        if ( !( Game.Instance.IsGameHostNonSim && !Game.Instance.IsExportingUnitRelativeChart )
            || ( Game.Instance.CurrentTutorial != null && Game.Instance.CurrentTutorial.TutorialLevel == 0 ) )
        {
            if ( QueuedCommands.Count > 0 )
                QueuedCommands.Clear();
            return;
        }

        aiCommandOrUnitUpdateSendingTimer.Reset();
        aiCommandOrUnitUpdateSendingTimer.Start();

        // With a 1 ms timeout, if the AI thread holds the lock nothing moves and QueuedCommands
        // keeps its items for a later call.
        List<AICommand> aicTemp = AcquireAICommands( true, 1 );
        if ( aicTemp != null )
        {
            AIThreadQueuedCommandCount = aicTemp.Count;
            // With 30,000 or more commands still unparsed, the transfer is skipped unless
            // ForceSendAll is set, giving the AI thread time to catch up.
            if ( 
                AIThreadQueuedCommandCount < 30000 
                | ForceSendAll)
            {
                int dequeuedAlready = 0;
                while ( QueuedCommands.Count > 0 )
                {
                    aicTemp.Add( QueuedCommands.Dequeue() );

                    dequeuedAlready++;

                    // Without ForceSendAll at least one item moves per call. After more than 2 ms
                    // the loop stops once over 2,000 have moved or fewer than 500 remain, and
                    // after more than 5 ms it stops in any case. Example: with 10,000 staged and
                    // the timer at 3 ms, the loop stops at 2,001 moved and leaves 7,999.
                    if ( !ForceSendAll )
                    {
                        if ( aiCommandOrUnitUpdateSendingTimer.ElapsedMilliseconds > 2
                            && ( dequeuedAlready > 2000 || QueuedCommands.Count < 500 )
                            )
                            break;
                        if ( aiCommandOrUnitUpdateSendingTimer.ElapsedMilliseconds > 5 )
                            break;
                    }
                }
            }

            ReleaseAICommands( true );

            aiCommandOrUnitUpdateSendingTimer.Stop();
        }
    }
    /// <summary>
    /// Same transfer as SendAllQueuedAICommands, for unit updates, with a looser budget. It stops
    /// after more than 5 ms once over 2,000 have moved or fewer than 500 remain, and after more
    /// than 8 ms in any case.
    /// </summary>
    public void SendAllQueuedAIUnitUpdates( bool ForceSendAll )
    {
        if ( !( Game.Instance.IsGameHostNonSim && !Game.Instance.IsExportingUnitRelativeChart )
            || ( Game.Instance.CurrentTutorial != null && Game.Instance.CurrentTutorial.TutorialLevel == 0 ) )
        {
            if ( QueuedUnitUpdates.Count > 0 )
                QueuedUnitUpdates.Clear();
            return;
        }

        aiCommandOrUnitUpdateSendingTimer.Reset();
        aiCommandOrUnitUpdateSendingTimer.Start();

        // Same 1 ms try-lock as for commands; on failure the updates stay queued.
        List<AIUnit.AIUnitUpdate> aiuTemp = AcquireAIUnitUpdates( true, 1 );
        if ( aiuTemp != null )
        {
            AIThreadQueuedUnitUpdateCount = aiuTemp.Count;
            if ( AIThreadQueuedUnitUpdateCount < 30000
                || ForceSendAll )
            {
                int dequeuedAlready = 0;
                while ( QueuedUnitUpdates.Count > 0 )
                {
                    aiuTemp.Add( QueuedUnitUpdates.Dequeue() );

                    dequeuedAlready++;

                    if ( !ForceSendAll )
                    {
                        if ( aiCommandOrUnitUpdateSendingTimer.ElapsedMilliseconds > 5
                            && ( dequeuedAlready > 2000 || QueuedUnitUpdates.Count < 500 ) )
                            break;
                        if ( aiCommandOrUnitUpdateSendingTimer.ElapsedMilliseconds > 8 )
                            break;
                    }
                }
            }

            ReleaseAIUnitUpdates( true );

            aiCommandOrUnitUpdateSendingTimer.Stop();
        }
    }


    /// <summary>
    /// Detaches a unit from every AI table that refers to it. Its planet number becomes -1, and it
    /// leaves the ID table and list, its guard's ObjectsGuardingThis, its player's records and the
    /// galaxy-wide count for tracked types. LogAsRemoved records the ID even when no unit is found,
    /// and the lookup allows removed units so a unit marked earlier can still be detached.
    /// </summary>
    public void RemoveUnit( int UnitID, bool LogAsRemoved )
    {
        if ( LogAsRemoved ) Instance.globalUnitsRemoved[UnitID] = true;
        AIUnit aiu = Instance.TryGetAIUnit( UnitID, true );
        if ( aiu != null )
        {
            aiu.PlanetNumber = -1;
            Instance.globalUnitsInternal.Remove( UnitID );
            // List.Remove scans the list, so each removal costs time in proportion to the number
            // of units.
            Instance.globalUnitsList.Remove( aiu );
            if ( aiu.GuardingUnit != null && aiu.GuardingUnit.ObjectsGuardingThis != null )
            {
                if ( aiu.GuardingUnit.ObjectsGuardingThis.Contains( aiu ) )
                    aiu.GuardingUnit.ObjectsGuardingThis.Remove( aiu );
            }
            if ( aiu.PlayerNumber >= 0 )
            {
                AIPlayer play = Instance.players[aiu.PlayerNumber];
                if ( play != null )
                    play.RemoveUnit( aiu );
            }

            // Example: a tracked type with a count of 3 drops to 2, while a type with no entry
            // stays absent instead of becoming -1.
            if ( aiu.UnitData.Immutable.ShouldBeTrackedInGalaxyWideCountsByType )
            {
                if ( unitTypeCountsForSpecialTypesOnly.GetHasKey( aiu.Type ) )
                {
                    //remove the tracked count
                    unitTypeCountsForSpecialTypesOnly.SetItemForKey( aiu.Type, unitTypeCountsForSpecialTypesOnly.GetItemForKey( aiu.Type ) - 1 );
                }
            }
        }
    }
    
    /// <summary>
    /// Returns 0 for types that were never counted.
    /// </summary>
    public int GetGalaxyWideCountOfSpecialType( ForegroundObjectType Type )
    {
		if ( !unitTypeCountsForSpecialTypesOnly.GetHasKey( Type ) ) return 0;
		return unitTypeCountsForSpecialTypesOnly.GetItemForKey( Type );
	}

    /// <summary>
    /// Writes the message together with the current stack trace both to the Unity log and to
    /// AIFailedAssertions.txt.
    /// </summary>
    public static void AIThreadOnly_DebugLogParanoiaAssertFailed( string Message )
    {
        string messageToLog = Message + "\n-----------------------------------Stack Trace: " + Environment.StackTrace + "\n";

		Debug.Log( messageToLog );

		Configuration.WriteToErrorFile( "AIFailedAssertions.txt", "FailedAssertions - AILoop", messageToLog );
    }
}
