/*
 * Handles the network side of turns and the transfer of a whole game. Local commands queue through
 * RequestGameCommand and go out, gzip-compressed, with the next turn-start report that
 * SendTurnStarting sends to the host; on the host the report goes straight into its own receiver.
 * ClientReceivingData dispatches host messages by type, updating lobby slots, planets, pause state
 * and network delay, and hands each line of a full sync to ReadWorldStateMessage.
 * CreateWorldStateMessages writes the game as ordered "kind|state" lines, used by both DoFullSync
 * and DoSaveGame. Reading needs Start first, which clears the game, and End last, which links
 * planets and unit references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public partial class Game {
    /// <summary>
    /// Commands this process asked for since its last turn start. They go to the host with the
    /// next turn start, and the host packs them into the turn after.
    /// </summary>
    private readonly List<GameCommand> requestedGameCommands = new List<GameCommand>();
    /// <summary>
    /// Starts at -1, so the first report of any other turn number is always sent.
    /// </summary>
    private int lastTurnStartingSent = -1;
    /// <summary>
    /// Set when the Game is made, so the first ping can go out only three seconds after that.
    /// </summary>
    private DateTime lastPingSent = DateTime.Now;
    /// <summary>
    /// Set from each Start message and passed to every unit read after it, so units are parsed in
    /// the format they were written in, not the one this process writes.
    /// </summary>
    private int loadingFgVersion = ForegroundObject.FgVersionToWrite;

    #region commands and turns
    /// <summary>
    /// Only queues the command; nothing is sent until SendTurnStarting runs. Commands with a
    /// positive AICommand are also counted in their own tally.
    /// </summary>
    public void RequestGameCommand( GameCommand Command ) {
        this.requestedGameCommands.Add( Command );
        CommandSentCount++;
        if ( Command.AICommand > 0 )
            AICommandSentCount++;
    }

    /// <summary>
    /// Tells the host that this process began the turn, with its state hash for the desync check,
    /// the commands it requested meanwhile, and whether it plays a trial. A turn is reported once
    /// unless SendEvenIfAlreadySent is set.
    /// </summary>
    public void SendTurnStarting( int TurnNumber, bool SendEvenIfAlreadySent ) {
        // A repeat call for the same turn returns before touching the queue, so commands queued in
        // the meantime wait for the next report that goes out.
        if ( TurnNumber == this.lastTurnStartingSent && !SendEvenIfAlreadySent )
            return;
        this.lastTurnStartingSent = TurnNumber;
        // Stays empty when nothing is queued, which leaves an empty field between two pipes in the
        // message.
        string commands = "";
        if ( this.requestedGameCommands.Count > 0 ) {
            ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
            // Each command's state string ends with a newline, so the commands can be told apart
            // once the buffer is decompressed.
            for ( int i = 0; i < this.requestedGameCommands.Count; i++ ) {
                this.requestedGameCommands[i].WriteStateString( buffer );
                buffer.Add( '\n' );
            }
            // The queue is cleared as soon as it is written, so no command is sent twice. A
            // command queued after this point rides with the next report.
            this.requestedGameCommands.Clear();
            commands = Compressor.CompressStringGZip( buffer.ToString(), true );
        }
        // Layout is "hash:count|turn|commands|trial". For example, hash 1234, 50 ships, turn 7, no
        // commands and no trial give "1234:50|7||False".
        string message = this.AggregateShipHash + ":" + this.GlobalShipCount + "|" + TurnNumber + "|" + commands + "|" + this.IsTrialModeLocal;
        // The host handles its own turn start directly, so its turns never wait on the network.
        if ( this.IsGameHostNonSim )
            this.ServerReceivingData( -1, this.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ), NetworkMessageType.S_TurnStarting, message );
        else
            NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_TurnStarting, message );
    }

    /// <summary>
    /// Asks the host for an answer at most every three seconds while a turn is overdue.
    /// </summary>
    public void PingServer() {
        // Example: with the last ping at 10.0 s, a call at 12.5 s returns because 2.5 < 3. A call
        // at 13.1 s sends the ping and restarts the wait.
        if ( ( DateTime.Now - this.lastPingSent ).TotalSeconds < 3.0 )
            return;
        this.lastPingSent = DateTime.Now;
        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_PingServer, "" );
    }

    /// <summary>
    /// The host picks the voice line, so every player hears the same one.
    /// </summary>
    public void SendAIVoiceCommand( AIVoiceCommand Command ) {
        // The voice line travels as an ordinary queued command holding the enum's integer value,
        // so it reaches the host with the next turn start.
        GameCommand command = GameCommand.Create( GameCommandType.PlayAIVoiceCommandServer, false );
        command.Fill( (int)Command );
        this.RequestGameCommand( command );
    }
    #endregion

    #region messages from the host
    /// <summary>
    /// The whole dispatch sits in one try block. A bad index or an unparsable field is logged with
    /// the raw message and then dropped, so one malformed message does not stop later ones.
    /// </summary>
    public void ClientReceivingData( NetworkMessageType Type, string Message ) {
        try {
            string[] parts;
            switch ( Type ) {
                case NetworkMessageType.C_LobbyPlayerConnecting:
                    parts = Message.Split( '|' );
                    // The host's first field must match GameVersion exactly. A missing second
                    // field means no expansions are required. On a mismatch the client shuts down
                    // and reports "host / local" versions.
                    if ( Convert.ToInt32( parts[0] ) != GameVersion || !this.HasAllExpansions( parts.Length > 1 ? parts[1] : "" ) ) {
                        NetworkClientWrapper.Instance.ShutDown( false );
                        this.ClientDisconnectedFromServer( parts[0] + " / " + GameVersion );
                    }
                    break;
                case NetworkMessageType.C_LobbyPlayerNumberAssigned:
                    // Limited to three parts so that the options text in parts[2] may itself
                    // contain '|'. parts[1] is not read here.
                    parts = Message.Split( new char[] { '|' }, 3 );
                    // Being assigned a slot number marks this process as a client.
                    this.IsGameHostNonSim = false;
                    this.SetLoggedInLocalPlayerNumberAs( Convert.ToInt32( parts[0] ) );
                    // The lobby's controls are made when it first shows, and it then asks the host
                    // for everything again.
                    this.Options.ReadStateString( parts[2], LobbyOptions.Instance.HasInitialized );
                    this.InLobby = true;
                    // The reply carries the preferred color as an int, the player name, the trial
                    // flag and the expansions this process can play, in that order.
                    NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_LobbyPlayerInit,
                        ColorMath.SerializeToInt( this.GameSettings.CurrentProfile.PreferredColor ) + "|" + this.GameSettings.CurrentPlayerName + "|" +
                        this.IsTrialModeLocal + "|" + this.GetAvailableExpansionsString() );
                    break;
                case NetworkMessageType.C_ReconnectPlayer:
                    parts = Message.Split( '|' );
                    this.IsGameHostNonSim = false;
                    this.SetLoggedInLocalPlayerNumberAs( Convert.ToInt32( parts[0] ) );
                    // A reconnecting player skips lobby setup and asks for the whole game instead.
                    // The answer arrives as C_FullSync below.
                    NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_RequestFullSync, "" );
                    break;
                case NetworkMessageType.C_LobbyGameIsFull:
                    NetworkClientWrapper.Instance.ShutDown( false );
                    this.ClientDisconnectedFromServer( Message );
                    break;
                case NetworkMessageType.C_KickPlayer:
                    NetworkClientWrapper.Instance.ShutDown( false );
                    this.ClientDisconnectedFromServer( "" );
                    break;
                case NetworkMessageType.C_LobbyPlayerUpdate:
                    this.ReadLobbyPlayerUpdate( Message.Split( '|' ) );
                    break;
                case NetworkMessageType.C_LobbyReadinessUpdate:
                    parts = Message.Split( '|' );
                    // parts[0] is the player index and parts[1] the readiness flag. The lobby row
                    // is refreshed only once the lobby exists.
                    this.players[Convert.ToInt32( parts[0] )].IsReadyToStart = Convert.ToBoolean( parts[1] );
                    if ( LobbyPlayer.Instance.HasInitialized )
                        LobbyPlayer.Instance.UpdatePlayerReadinessFromData( Convert.ToInt32( parts[0] ) );
                    break;
                case NetworkMessageType.C_LobbyMapUpdate:
                    // The host ignores its own map update. The fields reach GenerateMap in the
                    // order 1, 0, 3, 4, 2, not in the order they were sent.
                    if ( this.IsGameHostNonSim ) break;
                    parts = Message.Split( '|' );
                    LobbyOptions.Instance.GenerateMap( Convert.ToInt32( parts[1] ), Convert.ToInt32( parts[0] ), (MapStyle)Convert.ToInt32( parts[3] ),
                        (CampaignType)Convert.ToInt32( parts[4] ), Convert.ToBoolean( parts[2] ) );
                    break;
                case NetworkMessageType.C_LobbyGameOptionsUpdate:
                    // As with the map, only clients apply the host's options.
                    if ( !this.IsGameHostNonSim )
                        this.Options.ReadStateString( Message, true );
                    break;
                case NetworkMessageType.C_LobbyChatMessage:
                    LobbyPlayer.Instance.ChatMessages.Add( Message );
                    break;
                case NetworkMessageType.C_ChatMessage:
                    this.AddIngameChatMessageRaw( Message, false );
                    break;
                case NetworkMessageType.C_PlanetControlChangeNotice:
                    parts = Message.Split( '|' );
                    // A pick that comes before the host's map is built here (two frames after its
                    // update, LobbyOptions.GenerateMap) waits a frame at a time for its planet.
                    if ( this.InLobby && Convert.ToInt32( parts[0] ) >= this.planets.Count ) {
                        // Outside the lobby no such wait happens. An out-of-range planet index
                        // there throws and is logged by the catch below.
                        NetworkClientWrapper.Instance.DeliverLocally( Type, Message );
                        break;
                    }
                    this.planets[Convert.ToInt32( parts[0] )].SetControllingPlayer( Convert.ToInt32( parts[1] ) );
                    break;
                case NetworkMessageType.C_PlanetBonusShipChangeNotice:
                    parts = Message.Split( '|' );
                    this.planets[Convert.ToInt32( parts[0] )].StartingBonusShipType = (ShipType)Convert.ToInt32( parts[1] );
                    break;
                // Nothing to do here, but the case keeps a ping reply from being logged as an
                // unknown type.
                case NetworkMessageType.C_PingClient:
                    break;
                case NetworkMessageType.C_WatchPause:
                    // "1" asks for a pause only while the game is running. Any other text clears a
                    // pending pause and resumes the game only if it is paused.
                    if ( Message == "1" ) {
                        if ( this.RunStatus == RunStatus.Running )
                            this.IsPausing = true;
                    } else {
                        this.IsPausing = false;
                        if ( this.RunStatus == RunStatus.Paused )
                            this.SetRunStatus( RunStatus.Running, false );
                    }
                    break;
                case NetworkMessageType.C_ChangeNetwork:
                    // The message is a signed change, and the total never drops below zero.
                    // Example: 2 plus -5 gives -3, which is clamped to 0.
                    this.AddedNetworkCycles += Convert.ToInt32( Message );
                    if ( this.AddedNetworkCycles < 0 )
                        this.AddedNetworkCycles = 0;
                    break;
                case NetworkMessageType.C_LoadProgress:
                    // Limited to two parts so that the load status text may contain '|'.
                    parts = Message.Split( new char[] { '|' }, 2 );
                    this.players[Convert.ToInt32( parts[0] )].LoadStatus = parts[1];
                    break;
                case NetworkMessageType.RecalculatingTurn_ResetTurnData:
                    this.NextTurns.Add( new NextTurnData( Message ) );
                    break;
                case NetworkMessageType.GetWorldState:
                    // The host ignores this request, since it already holds the world state it
                    // would be asked for.
                    if ( !this.IsGameHostNonSim )
                        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_RequestFullSync, "" );
                    break;
                case NetworkMessageType.C_FullSync:
                    // Lines are applied in the order DoFullSync joined them, so Start clears the
                    // game before any part is read and End finishes it last.
                    foreach ( string part in Message.Split( '\n' ) )
                        this.ReadWorldStateMessage( part );
                    break;
                default:
                    Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Unknown client message type", Type + "|" + Message );
                    break;
            }
        } catch ( Exception x ) {
            Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Client Receiving Data Error", Type + "|" + Message + "\n" + x.ToString() );
        }
    }

    /// <summary>
    /// The lobby slot as SendPlayerUpdate writes it.
    /// </summary>
    private void ReadLobbyPlayerUpdate( string[] Parts ) {
        // Fields follow the slot's layout: index, type, color, name, difficulty, AI types,
        // handicap, trial flag, three hide flags, role and reservation.
        Player player = this.players[Convert.ToInt32( Parts[0] )];
        player.Type = (PlayerType)Convert.ToInt32( Parts[1] );
        player.Color = ColorMath.DeserializeFromInt( Convert.ToInt32( Parts[2] ) );
        player.Name = Parts[3];
        player.AIDifficulty = FInt.Create( Convert.ToInt64( Parts[4] ), false );
        string[] aiTypes = Parts[5].Split( ',' );
        // A single number, such as "3", picks the shared entry for that type. A list such as "3,5"
        // builds a new combined AITypeData.
        if ( aiTypes.Length == 1 )
            player.AITypeData = AITypeData.Dictionary[Convert.ToInt32( aiTypes[0] )];
        else {
            List<AIType> types = new List<AIType>();
            for ( int i = 0; i < aiTypes.Length; i++ )
                types.Add( (AIType)Convert.ToInt32( aiTypes[i] ) );
            player.AITypeData = new AITypeData( types );
        }
        player.HandicapInteger = Convert.ToInt32( Parts[6] );
        player.IsTrialPlayer = Convert.ToBoolean( Parts[7] );
        player.HideAITypeOnGalaxyStats = Convert.ToBoolean( Parts[8] );
        player.HideAIDifficultyOnGalaxyStats = Convert.ToBoolean( Parts[9] );
        player.HideHandicapOnGalaxyStats = Convert.ToBoolean( Parts[10] );
        player.HumanPlayerRole = (HumanPlayerRole)Convert.ToInt32( Parts[11] );
        player.SlotIsReservedInLobby = Convert.ToBoolean( Parts[12] );
        // Before the lobby first shows it has no slots to show this in; it asks again then.
        if ( LobbyPlayer.Instance.HasInitialized )
            LobbyPlayer.Instance.UpdatePlayerDisplayFromData( player.Number );
    }

    /// <summary>
    /// The expansions this process can play, installed or as a trial, joined by '-'.
    /// </summary>
    private string GetAvailableExpansionsString() {
        string result = "";
        // Starts at 1, so index 0 is never offered. Example: if only expansions 1 and 3 are
        // installed or on trial, the result is "1-3". With none it is "".
        for ( int i = 1; i < ExpansionStatusesInternal.Length; i++ ) {
            ExpansionsStatus status = GetExpansionStatus( (Expansion)i );
            if ( status != ExpansionsStatus.Available && status != ExpansionsStatus.TrialOnly ) continue;
            if ( result != "" ) result += "-";
            result += i;
        }
        return result;
    }
    /// <summary>
    /// An empty list needs nothing. Otherwise every listed number must be available or on trial. A
    /// non-numeric entry throws, and that is caught and logged by ClientReceivingData.
    /// </summary>
    private bool HasAllExpansions( string EnabledExpansions ) {
        if ( EnabledExpansions == "" ) return true;
        foreach ( string s in EnabledExpansions.Split( '-' ) ) {
            ExpansionsStatus status = GetExpansionStatus( (Expansion)Convert.ToInt32( s ) );
            if ( status != ExpansionsStatus.Available && status != ExpansionsStatus.TrialOnly )
                return false;
        }
        return true;
    }
    #endregion

    #region world state: full sync and saves
    /// <summary>
    /// Sends the whole game to one player, or to all with a negative number. Every desync mark is
    /// cleared, since the players now hold the host's state.
    /// </summary>
    public void DoFullSync( bool SendToSelf, bool AlsoDoFullAISync, int ToPlayerNumber, bool BeginGameAfterSync ) {
        // Only the host sends syncs, so on a client this returns at once.
        if ( !this.IsGameHostNonSim ) return;
        foreach ( Player player in this.players )
            player.HasDesync = false;
        this.HasHadDesync = false;
        // The players reseed from the state they are sent, so the host takes the same seed.
        if ( this.GameRandomSim != null )
            this.GameRandomSim.ReinitializeWithSeed( this.MapRandomSeed + this.GameSecond );
        // One message, a part a line, so a player reads the whole game in one frame.
        string message = string.Join( "\n", this.CreateWorldStateMessages( BeginGameAfterSync ) );
        // A player number of zero or more sends to that player alone. Any negative number
        // broadcasts, and SendToSelf then decides whether the host gets it too.
        if ( ToPlayerNumber >= 0 )
            NetworkServerWrapper.Instance.SendPerPlayerMessage( false, NetworkMessageType.C_FullSync, message, ToPlayerNumber );
        else
            NetworkServerWrapper.Instance.SendGlobalMessage( SendToSelf, NetworkMessageType.C_FullSync, message );
        if ( AlsoDoFullAISync )
            this.DoFullAISync();
    }

    /// <summary>
    /// Sends every planet, unit and AI plot to the AI thread again.
    /// </summary>
    public void DoFullAISync() {
        if ( !this.IsGameHostNonSim ) return;
        // Records when the AI was last fully refreshed, then resends planets first, then units,
        // then each player's plots.
        this.LastFullAISyncGameSecond = this.GameSecond;
        foreach ( Planet planet in this.planets )
            AIPlanet.SendStateToAI( planet );
        foreach ( ForegroundObject fg in this.globalFgObjectsInternal.Values )
            AIUnit.SendStateToAI( fg );
        foreach ( Player player in this.players )
            player.SendPlotsToAI();
    }

    /// <summary>
    /// Writes the game as the same messages a full sync sends, behind a line with the game and unit
    /// versions, all compressed into the second line of the file after a "COMP" line. This is the
    /// form that the LoadSavegame process reads back.
    /// </summary>
    public void DoSaveGame( string Filename, bool ShowSavedMessage ) {
        StringBuilder builder = new StringBuilder();
        // A header line, "GameVersion|unit version", comes before the messages.
        builder.Append( GameVersion ).Append( '|' ).Append( ForegroundObject.FgVersionToWrite ).Append( '\n' );
        foreach ( string message in this.CreateWorldStateMessages( false ) )
            builder.Append( (int)NetworkMessageType.C_FullSync ).Append( '|' ).Append( message ).Append( '\n' );
        string directory = Path.GetDirectoryName( Filename );
        // A bare file name yields an empty directory, so nothing is created for it.
        if ( directory != "" && !Directory.Exists( directory ) )
            Directory.CreateDirectory( directory );
        // The file holds a plain "COMP|version" line, then the compressed body.
        File.WriteAllText( Filename, "COMP|" + GameVersion + "\n" + Compressor.CompressStringGZip( builder.ToString(), false ) );
        if ( ShowSavedMessage )
            ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "SaveGame" ) + ": " + Path.GetFileNameWithoutExtension( Filename ) );
    }

    /// <summary>
    /// One message per part, each "kind|state", with the states written by the parts' own
    /// writers: the options, the game clock, the players, the planets, the units in number order,
    /// and the AI logic states, between a start and an end message.
    /// </summary>
    private List<string> CreateWorldStateMessages( bool BeginGameAfterSync ) {
        List<string> messages = new List<string>();
        // One builder is reused for every part, and its Length is reset before each write. It is
        // still empty when the options are written.
        StringBuilder builder = new StringBuilder();
        messages.Add( "Start|" + GameVersion + "|" + ForegroundObject.FgVersionToWrite );
        this.Options.CreateStateString( builder );
        messages.Add( "Options|" + builder );
        // The fields here must stay in the order the "Game" case of ReadWorldStateMessage indexes
        // them, 0 to 12.
        messages.Add( "Game|" + this.MapRandomSeed + "|" + this.GameSecond + "|" + this.Turn + "|" + this.ProcessingTurn + "|" + this.ProcessCycle + "|" +
            this.CurrentCyclesPerTurn + "|" + this.DoFullRunOnCurrentTurn + "|" + this.GameSpeed + "|" + this.AddedNetworkCycles + "|" +
            this.GlobalLastFGObjectNumber + "|" + this.IsGameOver + "|" + this.NonSimRealSecondsElapsedDuringGame + "|" + this.AggregateShipHash );
        foreach ( Player player in this.players ) {
            builder.Length = 0;
            player.CreateStateString( builder );
            messages.Add( "Player|" + builder );
        }
        foreach ( Planet planet in this.planets ) {
            builder.Length = 0;
            planet.CreateStateString( builder );
            messages.Add( "Planet|" + builder );
        }
        // The units are copied and sorted by number, so the output order never depends on the
        // dictionary. The same game therefore always writes the same text.
        List<ForegroundObject> objects = new List<ForegroundObject>( this.globalFgObjectsInternal.Values );
        objects.Sort( delegate( ForegroundObject Left, ForegroundObject Right ) { return Left.FGObjectNumber.CompareTo( Right.FGObjectNumber ); } );
        foreach ( ForegroundObject fg in objects ) {
            builder.Length = 0;
            fg.CreateStateString( builder, this.HasHadDesync );
            // A unit that writes nothing is left out. Trailing newlines are trimmed so that
            // joining on '\n' makes no empty lines for the reader.
            if ( builder.Length > 0 )
                messages.Add( "Fg|" + builder.ToString().TrimEnd( '\n' ) );
        }
        builder.Length = 0; ThreatFleetLogic.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "ThreatFleet|" + builder );
        builder.Length = 0; HackingLogic.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "Hacking|" + builder );
        builder.Length = 0; StrategicReservesLogic.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "StrategicReserves|" + builder );
        builder.Length = 0; CounterChampionDirtyTricksLogic.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "CounterChampion|" + builder );
        builder.Length = 0; SpecialLogic_CoreGameShenanigans.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "CoreGame|" + builder );
        builder.Length = 0; AIPlotLogic_AstroTrains.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "AstroTrains|" + builder );
        builder.Length = 0; AIPlotLogic_Shark.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "Shark|" + builder );
        builder.Length = 0; AIPlotLogic_Shark_B.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "SharkB|" + builder );
        builder.Length = 0; AIPlotLogic_StandardHybrids.Instance.SerializeStateToStringBuilder( builder ); messages.Add( "StandardHybrids|" + builder );
        foreach ( AIMinorFactionData data in AIMinorFactionData.List ) {
            builder.Length = 0;
            // A minor faction is included only when its writer returns true.
            if ( data.SerializeStateToStringBuilder( builder, false ) )
                messages.Add( "MinorFaction|" + builder );
        }
        messages.Add( "End|" + BeginGameAfterSync );
        return messages;
    }

    /// <summary>
    /// Applies one message written by CreateWorldStateMessages. The start message clears the game,
    /// and the end message links what was read into a running game.
    /// </summary>
    private void ReadWorldStateMessage( string Message ) {
        // The kind is the text before the first '|'. A message with no pipe is all kind with an
        // empty state.
        int split = Message.IndexOf( '|' );
        string kind = split < 0 ? Message : Message.Substring( 0, split );
        string state = split < 0 ? "" : Message.Substring( split + 1 );
        switch ( kind ) {
            case "Start":
                // Start's state is "GameVersion|unit version". For example, "Start|5|3" gives
                // state "5|3", and index 1 takes 3 as the unit format.
                this.loadingFgVersion = Convert.ToInt32( state.Split( '|' )[1] );
                // The game loop is frozen before the world is cleared. Nothing here unfreezes it.
                this.FreezeGameLoop = true;
                this.ClearEntireGame( true, false );
                break;
            case "Options":
                this.Options.ReadStateString( state, false );
                break;
            case "Game":
                string[] parts = state.Split( '|' );
                this.MapRandomSeed = Convert.ToInt32( parts[0] );
                this.GameSecond = Convert.ToInt32( parts[1] );
                this.Turn = Convert.ToInt32( parts[2] );
                this.ProcessingTurn = Convert.ToInt32( parts[3] );
                this.ProcessCycle = Convert.ToInt32( parts[4] );
                this.CurrentCyclesPerTurn = Convert.ToInt32( parts[5] );
                this.DoFullRunOnCurrentTurn = Convert.ToBoolean( parts[6] );
                this.GameSpeed = Convert.ToInt32( parts[7] );
                this.AddedNetworkCycles = Convert.ToInt32( parts[8] );
                this.GlobalLastFGObjectNumber = Convert.ToInt32( parts[9] );
                this.IsGameOver = Convert.ToBoolean( parts[10] );
                this.NonSimRealSecondsElapsedDuringGame = Convert.ToInt32( parts[11] );
                this.AggregateShipHash = Convert.ToInt32( parts[12] );
                // The host's clock second is taken to be the saved second, so the client does not
                // run ahead of or behind it.
                this.NextServerGameSecond = this.GameSecond;
                break;
            case "Player":
                Player.ReadStateString( state );
                break;
            case "Planet":
                // Planets are added in the order they are read, so a planet's index matches its
                // place in the message. FinishReadingWorldState resolves link numbers against that
                // index.
                Planet planet = new Planet( 0, 0, 0, default( PlanetType ), 0, false );
                planet.ReadStateString( state );
                this.planets.Add( planet );
                break;
            case "Fg":
                ForegroundObject fg = new ForegroundObject();
                // A unit whose read returns false is dropped without being added.
                if ( fg.ReadStateString( state, this.loadingFgVersion ) ) {
                    // Without the resets of a move, which would drop the orders just read. A scout
                    // put on its planet stamps it scouted now; the second saved is kept instead.
                    Planet loadedPlanet = fg.OnlyForDuringLoadingData.LoadedPlanet;
                    int lastScouted = loadedPlanet == null ? -1 : loadedPlanet.LastScoutedGameSecond;
                    fg.SetCurrentPlanet( loadedPlanet, false, true );
                    if ( loadedPlanet != null ) loadedPlanet.LastScoutedGameSecond = lastScouted;
                    this.AddFgObject( fg );
                }
                break;
            case "ThreatFleet": ThreatFleetLogic.Instance.ReadStateFromString( state ); break;
            case "Hacking": HackingLogic.Instance.ReadStateFromString( state ); break;
            case "StrategicReserves": StrategicReservesLogic.Instance.ReadStateFromString( state ); break;
            case "CounterChampion": CounterChampionDirtyTricksLogic.Instance.ReadStateFromString( state ); break;
            case "CoreGame": SpecialLogic_CoreGameShenanigans.Instance.ReadStateFromString( state ); break;
            case "AstroTrains": AIPlotLogic_AstroTrains.Instance.ReadStateFromString( state ); break;
            case "Shark": AIPlotLogic_Shark.Instance.ReadStateFromString( state ); break;
            case "SharkB": AIPlotLogic_Shark_B.Instance.ReadStateFromString( state ); break;
            case "StandardHybrids": AIPlotLogic_StandardHybrids.Instance.ReadStateFromString( state ); break;
            case "MinorFaction":
                // The record is "MinorFactionState|<faction number>|<state>".
                string[] record = state.Split( new char[] { '|' }, 3 );
                // Example: "MinorFactionState|4|..." splits into three, so record[1] is "4" and
                // record[2] holds the rest, '|' included.
                AIMinorFactionData.Dictionary[Convert.ToInt32( record[1] )].ReadStateFromString( record[2] );
                break;
            // Kinds that no case handles fall through without effect.
            case "End":
                this.FinishReadingWorldState( Convert.ToBoolean( state ) );
                break;
        }
    }

    /// <summary>
    /// Planets are linked from the numbers they were read with, their deposits, rocks and
    /// wormholes are placed again at the saved points, and each unit gets back the units and
    /// commands it referred to by number. Each planet keeps its links in the saved order, since
    /// its saved wormhole points go by the place of their planet among them.
    /// </summary>
    private void FinishReadingWorldState( bool BeginGame ) {
        // Links can only be resolved once every Planet line has been read, which is why this runs
        // at End.
        foreach ( Planet planet in this.planets ) {
            foreach ( int planetNumber in planet.LinkedPlanetIds )
                planet.LinkedPlanets.Add( this.planets[planetNumber] );
            // The ids are cleared once used, so a second finish cannot add each link twice.
            planet.LinkedPlanetIds.Clear();
        }
        this.PopulateJunk( true, 1 );
        // Only units still holding loading data need their references restored.
        List<ForegroundObject> loaded = new List<ForegroundObject>();
        foreach ( ForegroundObject fg in this.globalFgObjectsInternal.Values )
            if ( fg.OnlyForDuringLoadingData != null )
                loaded.Add( fg );
        // Sorted by number so that references are restored in the same order on every machine.
        loaded.Sort( delegate( ForegroundObject Left, ForegroundObject Right ) { return Left.FGObjectNumber.CompareTo( Right.FGObjectNumber ); } );
        foreach ( ForegroundObject fg in loaded )
            this.ResolveLoadedReferences( fg );
        // Loading data is dropped only after every unit has been resolved.
        foreach ( ForegroundObject fg in loaded ) {
            fg.OnlyForDuringLoadingData.ClearHeapReferences();
            fg.OnlyForDuringLoadingData = null;
        }
        this.ClientReceivingData_tempParentToModuleFGNumberMappings.Clear();
        ReinitializeRawIndicesPostFullSync();
        // Each turn reseeds this from the host; until the next turn the seed DoFullSync gives the
        // host is used.
        if ( this.GameRandomSim == null )
            this.GameRandomSim = new MersenneTwister( this.MapRandomSeed + this.GameSecond );
        else
            this.GameRandomSim.ReinitializeWithSeed( this.MapRandomSeed + this.GameSecond );
        // The lobby starts the game only when the host asked for it in the End message.
        if ( BeginGame )
            LobbyPlayer.Instance.BeginGameAfterFullSync();
    }

    /// <summary>
    /// A saved number below zero means the unit had no such reference. A number whose unit no
    /// longer exists gives null from TryGetFgObject, which either skips the link or passes null on.
    /// </summary>
    private void ResolveLoadedReferences( ForegroundObject Fg ) {
        ForegroundObject.LoadedForegroundObjectData data = Fg.OnlyForDuringLoadingData;
        ForegroundObject other;
        if ( data.LoadedGuardingObjectNumber >= 0 ) {
            other = this.TryGetFgObject( data.LoadedGuardingObjectNumber );
            if ( other != null ) {
                // The guard is only set when the guarded unit exists, and only then can it also
                // become the coordinating ship.
                Fg.SetGuardingObject( other, false );
                if ( data.LoadedGuardingIsObjectCoordinator )
                    Fg.CoordinatingShip = other;
            }
        }
        if ( data.LoadedObjectToKillNumber >= 0 )
            Fg.SetObjectToKill( this.TryGetFgObject( data.LoadedObjectToKillNumber ), true, "load", false );
        if ( data.LoadedObjectToAssistNumber >= 0 )
            Fg.SetObjectToAssist( this.TryGetFgObject( data.LoadedObjectToAssistNumber ), "load", true );
        if ( data.LoadedTractorBeamObjects != null ) {
            for ( int i = 0; i < data.LoadedTractorBeamObjects.Length; i++ ) {
                other = this.TryGetFgObject( data.LoadedTractorBeamObjects[i] );
                if ( other != null )
                    Fg.AddTractorBeamObject( other );
            }
        }
        if ( data.LoadedTransportObjects != null ) {
            for ( int i = 0; i < data.LoadedTransportObjects.Length; i++ ) {
                other = this.TryGetFgObject( data.LoadedTransportObjects[i] );
                // The direction is reversed here: each listed unit is marked as carried by this
                // one.
                if ( other != null )
                    other.TransportingObject = Fg;
            }
        }
        if ( data.LoadedObjectToTransportNumber >= 0 )
            Fg.ObjectToTransport = this.TryGetFgObject( data.LoadedObjectToTransportNumber );
        if ( data.LoadedTargetOfGalaxyWideChaseFGObjectNumber >= 0 )
            Fg.TargetOfGalaxyWideChase = this.TryGetFgObject( data.LoadedTargetOfGalaxyWideChaseFGObjectNumber );
        if ( data.LoadingState_ShipAttachmentPointToFGObjectMappings != null ) {
            for ( int i = 0; i < data.LoadingState_ShipAttachmentPointToFGObjectMappings.Length; i++ ) {
                // Slot i of Modules is filled from attachment point i. Slots saved as negative
                // stay empty, and each attached unit gets this one as its parent.
                if ( data.LoadingState_ShipAttachmentPointToFGObjectMappings[i] < 0 ) continue;
                other = this.TryGetFgObject( data.LoadingState_ShipAttachmentPointToFGObjectMappings[i] );
                if ( other == null ) continue;
                Fg.Modules[i] = other;
                other.ParentShip = Fg;
            }
        }
        if ( data.LoadedUnitCommands != null ) {
            // Saved commands are added back in their saved order, with null entries skipped.
            for ( int i = 0; i < data.LoadedUnitCommands.Length; i++ )
                if ( data.LoadedUnitCommands[i] != null )
                    Fg.AddCommand( data.LoadedUnitCommands[i], false, false );
        }
    }
    #endregion
}
