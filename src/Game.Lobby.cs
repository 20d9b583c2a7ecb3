/*
 * Runs the lobby and session messaging for a networked game. The host places joining connections
 * into player slots, and host and clients exchange pipe-delimited player, readiness, map, options,
 * chat and planet-control messages. Each sender uses the server wrapper when IsGameHostNonSim is
 * set and the client wrapper otherwise. Long operations run as a multi-stage process, one numbered
 * step per ContinueMultiStageProcess call, and each step waits until SetLastGUIMultiStageProcess
 * has recorded the current step. Loading a savegame is one such process: it resets slots, reads
 * and optionally decompresses the file, replays its lines in batches, then restarts the server as
 * host.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public partial class Game {
    /// <summary>
    /// Chooses a slot for a connection based on the phase. When RunStatus is anything but
    /// GameStart, a game is running and only reconnections are accepted; otherwise the lobby hands
    /// out the first Open slot. Each branch replies to ConnectionIndex and then returns.
    /// </summary>
    public void AssignNumberToPlayer(int ConnectionIndex, string PlayerName, bool IsTrialPlayer, string AvailableExpansions) {
        if (RunStatus != RunStatus.GameStart) {
            foreach (Player p in players) {
                // A matching name reconnects only when it belongs to a human slot other than the
                // one this process is logged in as; otherwise the search continues to the
                // free-slot pass below.
                if (p.Name == PlayerName) {
                    //just reconnect it
                    if (p.Type == PlayerType.Player && p.Number != Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs)) {
                        p.IsTrialPlayer = IsTrialPlayer;
                        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_ReconnectPlayer, p.Number + "|" + PlayerName, ConnectionIndex);
                        return;
                    }
                }
            }
            // The second pass takes the first human slot that is not this process's own and whose
            // name is either empty or the localized awaiting-reconnection text.
            foreach (Player p in players) {
                if ((p.Name == "" || p.Name == Language.Current.GetValue("AwaitingReconnection")) && p.Type == PlayerType.Player && p.Number != Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs)) {
                    p.Name = PlayerName;
                    p.IsTrialPlayer = IsTrialPlayer;
                    // Expansion flags are cleared first, so a slot reused by a new name keeps none
                    // of the previous holder's flags.
                    for (int i = 0; i < p.AvailableExpansions.Length; i++) p.AvailableExpansions[i] = false;
                    if (AvailableExpansions.Length > 0) {
                        // The list is hyphen-separated indices: "0-3" sets flags 0 and 3, while
                        // non-numeric or out-of-range entries are skipped without error.
                        string[] expansions = AvailableExpansions.Split('-');
                        foreach (string s in expansions) {
                            int expansionIndex;
                            if (int.TryParse(s, out expansionIndex) && expansionIndex >= 0 && expansionIndex < p.AvailableExpansions.Length)
                                p.AvailableExpansions[expansionIndex] = true;
                        }
                    }
                    NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_ReconnectPlayer, p.Number + "|" + PlayerName, ConnectionIndex);
                    // Broadcasts the refilled slot so peers learn its name and trial state;
                    // DefinitelySend bypasses the ownership check in SendPlayerUpdate.
                    SendPlayerUpdate(p.Number, -1, true);
                    return;
                }
            }
            // No reconnectable slot exists, so the running game is reported as in progress using
            // the game-is-full message type.
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_LobbyGameIsFull, Language.Current.GetValue("InProgress"), ConnectionIndex);
            return;
        } else {
            // Lobby phase: names must be unique across all slots, and a refusal is also announced
            // in the lobby chat along with the connection index.
            foreach (Player p in players) {
                if (p.Name == PlayerName) {
                    NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_LobbyGameIsFull, Language.Current.GetValue("DuplicateNameA"), ConnectionIndex);
                    AddLobbyMessage(Language.Current.GetValue("DuplicateNameB1") + ConnectionIndex + Language.Current.GetValue("DuplicateNameB2"), true);
                    return;
                }
            }
            foreach (Player p in players) {
                // The first Open slot becomes a Normal human. The reply carries number, name and
                // the current options state string, so the client receives the host's settings
                // together with its slot.
                if (p.Type == PlayerType.Open) {
                    p.Type = PlayerType.Player;
                    p.HumanPlayerRole = HumanPlayerRole.Normal;

                    StringBuilder sb = new StringBuilder();
                    Options.CreateStateString(sb);

                    NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_LobbyPlayerNumberAssigned, p.Number + "|" + PlayerName + "|" + sb, ConnectionIndex);
                    return;
                }
            }
            // Every slot is taken or closed, so the connection is rejected and the lobby is told.
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_LobbyGameIsFull, Language.Current.GetValue("NoSlotsA"), ConnectionIndex);
            AddLobbyMessage(Language.Current.GetValue("NoSlotsB1") + ConnectionIndex + Language.Current.GetValue("NoSlotsB2"), true);
        }
    }

    /// <summary>
    /// Serializes one slot's lobby settings and sends them. By C# precedence, the guard sends when
    /// this process is host and the slot is not human, when the slot is this process's own, or when
    /// DefinitelySend is set. A host sends to ToPlayer when it is zero or more and broadcasts when
    /// it is negative; a client always sends to the server and ignores ToPlayer.
    /// </summary>
    public void SendPlayerUpdate(int PlayerNumber, int ToPlayer, bool DefinitelySend) {
        Player p = players[PlayerNumber];
        if ((Instance.IsGameHostNonSim && (p.Type != PlayerType.Player) || Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs) == p.Number) || DefinitelySend) {
            // Fields are pipe-separated in a fixed order. The AI types form one field joined by
            // commas, so types 2 and 5 give "2,5", and an empty list leaves that field empty.
            string x = PlayerNumber + "|" + ((int)p.Type) + "|" + ColorMath.SerializeToInt(p.Color) + "|" + p.Name + "|" + p.AIDifficulty.RawValue + "|";
            bool isfirst = true;
            foreach (AIType ai in p.AITypeData.AITypes) {
                if (isfirst) isfirst = false;
                else x += ",";
                x += (int)ai;
            }
            //we did the AI stuff above, but needed to stay in the last piece
            x += "|" + p.HandicapInteger + "|" + p.IsTrialPlayer + "|" + p.HideAITypeOnGalaxyStats + "|" + p.HideAIDifficultyOnGalaxyStats + "|" + p.HideHandicapOnGalaxyStats + "|" + (int)p.HumanPlayerRole + "|" + p.SlotIsReservedInLobby;

            // Routing matches the other lobby senders. Broadcasts here pass true as the first
            // argument, while map and options updates pass false.
            if (Instance.IsGameHostNonSim) {
                if (ToPlayer >= 0)
                    NetworkServerWrapper.Instance.SendPerPlayerMessage(false, NetworkMessageType.C_LobbyPlayerUpdate, x, ToPlayer);
                else
                    NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_LobbyPlayerUpdate, x);
            } else
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_LobbyPlayerUpdate, x);
        }
    }
    /// <summary>
    /// Uses the same gating and routing as SendPlayerUpdate, with a two-field payload of slot
    /// number and ready flag, e.g. "2|True", since concatenating a bool yields True or False.
    /// </summary>
    public void SendReadinessUpdate(int PlayerNumber, int ToPlayer, bool DefinitelySend) {
        Player p = players[PlayerNumber];
        if ((Instance.IsGameHostNonSim && (p.Type != PlayerType.Player) || Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs) == p.Number) || DefinitelySend) {
            string x = PlayerNumber + "|" + p.IsReadyToStart;

            if (Instance.IsGameHostNonSim) {
                if (ToPlayer >= 0)
                    NetworkServerWrapper.Instance.SendPerPlayerMessage(false, NetworkMessageType.C_LobbyReadinessUpdate, x, ToPlayer);
                else
                    NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_LobbyReadinessUpdate, x);
            } else
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_LobbyReadinessUpdate, x);
        }
    }

    /// <summary>
    /// Always goes through the server wrapper, with no host check here. IsFirst travels as the
    /// third field, ahead of style and campaign type, which are sent as their integer enum values;
    /// a negative ToPlayer broadcasts.
    /// </summary>
    public void SendLobbyMapUpdate(int NumberPlanets, int MapSeed, MapStyle MapStyle, CampaignType CampaignType, int ToPlayer, bool IsFirst) {
        if (ToPlayer >= 0)
            NetworkServerWrapper.Instance.SendPerPlayerMessage(false, NetworkMessageType.C_LobbyMapUpdate, NumberPlanets + "|" + MapSeed + "|" + IsFirst + "|" + (int)MapStyle + "|" + ((int)CampaignType), ToPlayer);
        else
            NetworkServerWrapper.Instance.SendGlobalMessage(false, NetworkMessageType.C_LobbyMapUpdate, NumberPlanets + "|" + MapSeed + "|" + IsFirst + "|" + (int)MapStyle + "|" + ((int)CampaignType));
    }
    /// <summary>
    /// Sends the text built by Options.CreateStateString to one player, or to all when ToPlayer is
    /// negative; sb + "" turns the builder into a string.
    /// </summary>
    public void SendLobbyGameOptionsUpdate(int ToPlayer) {
        StringBuilder sb = new StringBuilder();
        Options.CreateStateString(sb);

        if (ToPlayer >= 0)
            NetworkServerWrapper.Instance.SendPerPlayerMessage(false, NetworkMessageType.C_LobbyGameOptionsUpdate, sb + "", ToPlayer);
        else
            NetworkServerWrapper.Instance.SendGlobalMessage(false, NetworkMessageType.C_LobbyGameOptionsUpdate, sb + "");
    }

    /// <summary>
    /// Empty messages are dropped, and so is any message while the lobby view is not due to draw
    /// next frame. With SendToAllPlayers, the text goes out through SendLobbyChat with SendToSelf
    /// true instead of being appended to the local chat list here.
    /// </summary>
    public void AddLobbyMessage(string Message, bool SendToAllPlayers) {
        if (Message.Length == 0)
            return;
        if (LobbyPlayer.Instance.ShouldBeDrawnNextGUIFrame) {
            if (SendToAllPlayers)
                Instance.SendLobbyChat(Message, true);
            else
                LobbyPlayer.Instance.ChatMessages.Add(Message);
        }
    }
    /// <summary>
    /// Expects "sourcePlayer|text", the form ComposeAndSendIngameChat produces. The message is
    /// ignored during a tutorial or when it has no pipe, and a non-numeric prefix makes
    /// Convert.ToInt32 throw. Only messages from the local player's team are shown, prefixed with
    /// the local short time, so "3|Red:    hi" shows as e.g. "10:42 - Red:    hi" when player 3 is
    /// a teammate.
    /// </summary>
    public void AddIngameChatMessageRaw(String Message, bool SendToAllPlayers) {
        if (Message != "" && Message.IndexOf("|") >= 0 && CurrentTutorial == null) {
            int SourcePlayer = Convert.ToInt32(Message.Substring(0, Message.IndexOf("|")));
            string Line = DateTime.Now.ToShortTimeString() + " - " + Message.Substring(Message.IndexOf("|") + 1);
            if (Player.AreSameTeam(Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs), SourcePlayer)) {
                // The line is added to the GUI only while renderer is set; otherwise it is
                // discarded.
                if (renderer != null) {
                    TextLine tl = new TextLine("", Line, FontType.ChatText, ColorMath.White);
                    ZenmevelGUIManager.Instance.AddLocalMessage(tl);
                }
            }
        }
    }
    /// <summary>
    /// Only the host kicks. It messages the player by number, resets the slot with Reset(true), and
    /// then broadcasts the reset slot so every lobby shows it as freed.
    /// </summary>
    public void KickPlayer(int PlayerNumber) {
        if (IsGameHostNonSim) {
            NetworkServerWrapper.Instance.SendPerPlayerMessage(false, NetworkMessageType.C_KickPlayer, "", PlayerNumber);
            Player p = players[PlayerNumber];
            p.Reset(true);
            SendPlayerUpdate(p.Number, -1, true);
        }
    }

    /// <summary>
    /// A host broadcasts with the caller's SendToSelf; a client passes the text to the server under
    /// the S_ type, and SendToSelf has no effect there.
    /// </summary>
    public void SendLobbyChat(String Message, bool SendToSelf) {
        if (IsGameHostNonSim)
            NetworkServerWrapper.Instance.SendGlobalMessage(SendToSelf, NetworkMessageType.C_LobbyChatMessage, Message);
        else
            NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_LobbyChatMessage, Message);
    }
    /// <summary>
    /// Same routing as SendLobbyChat, using the in-game chat message types.
    /// </summary>
    public void SendIngameChat(String Message, bool SendToSelf) {
        if (IsGameHostNonSim)
            NetworkServerWrapper.Instance.SendGlobalMessage(SendToSelf, NetworkMessageType.C_ChatMessage, Message);
        else
            NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ChatMessage, Message);
    }
    /// <summary>
    /// This function is the one that you should fire off from the chat input.  It handles and
    /// decomposes special text, such as cheats.
    /// </summary>
    public void ComposeAndSendIngameChat(String InputText) {
        // Null or empty input sends nothing.
        if (InputText != null && InputText != "") {
            string loadScript = "load_script:";
            // "load_script:name" reads ChatScripts/name.txt under the local application data
            // folder and passes each line back through this method. A script line can therefore be
            // chat, a cheat or another load_script. A prefix with no name, a missing file or any
            // read error does nothing.
            if (InputText.StartsWith(loadScript)) {
                if (InputText.Length > loadScript.Length) {
                    string scriptFilename = InputText.Substring(loadScript.Length, InputText.Length - loadScript.Length);
                    string path = Configuration.GetLocalApplicationDataFolder() + "ChatScripts/" + scriptFilename + ".txt";
                    if (System.IO.File.Exists(path)) {
                        try {
                            string[] lines = System.IO.File.ReadAllLines(path);
                            for (int i = 0; i < lines.Length; i++) {
                                ComposeAndSendIngameChat(lines[i]);
                            }
                        } catch (Exception) {
                        }
                    }
                }
            } else {
                // Any other text goes out as "localNumber|localName:    text";
                // AddIngameChatMessageRaw splits on that pipe prefix. A localized cheat or command
                // marker is appended when Cheats.CheckCheat classifies the input that way.
                CheatType ct = Cheats.CheckCheat(InputText);
                SendIngameChat(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs) + "|" + Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs).Name + ":    " + InputText + (ct == CheatType.Cheat ? Language.Current.GetValue("Cheat") : ct == CheatType.Command ? Language.Current.GetValue("Command") : ""), true);
            }
        }
    }
    /// <summary>
    /// Clients ask the host to change a planet's controller. On the host this returns at once,
    /// because RequestPlanetControl sends hosts to the notice instead.
    /// </summary>
    public void SendPlanetControlRequest(int PlanetNumber, int ControllingPlayer) {
        if (IsGameHostNonSim) return;
        NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_PlanetControlChangeRequest, PlanetNumber + "|" + ControllingPlayer);
    }
    /// <summary>
    /// This should always be sent from the host
    /// </summary>
    public void SendPlanetControlChangeNotice(int PlanetNumber, int ControllingPlayer) {
        // Returns silently on clients; the host broadcasts "planet|player" with true as the first
        // argument.
        if (!IsGameHostNonSim) return;
        NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_PlanetControlChangeNotice, PlanetNumber + "|" + ControllingPlayer);
    }

    #region bonus ship type
    /// <summary>
    /// Client-side counterpart of the bonus-ship notice; the ship type is sent as its integer
    /// value.
    /// </summary>
    public void SendPlanetBonusShipChangeRequest(int PlanetNumber, ShipType NewShipType) {
        if (IsGameHostNonSim) return;
        NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_PlanetBonusShipChangeRequest, PlanetNumber + "|" + (int)NewShipType);
    }
    /// <summary>
    /// This should always be sent from the host
    /// </summary>
    public void SendPlanetBonusShipChangeNotice(int PlanetNumber, ShipType NewShipType) {
        // Broadcasts only when PlanetNumber indexes an existing, non-null entry in planets.
        if (!IsGameHostNonSim) return;
        if (PlanetNumber < 0 || PlanetNumber >= Instance.planets.Count) return;
        Planet p = Instance.planets[PlanetNumber];
        if (p == null) return;
        NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_PlanetBonusShipChangeNotice, PlanetNumber + "|" + (int)NewShipType);
    }
    #endregion

    /// <summary>
    /// Basically just a "sync control assignments" command
    /// </summary>
    public void QueryAllPlanetControl() {
        // Every planet's controller is set to -1 right after the query is sent, so the local map
        // holds no assignments of its own while the query is outstanding.
        if (IsGameHostNonSim) return;
        NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_LobbyQueryAllPlanetControl, "");
        foreach (Planet p in planets)
            p.SetControllingPlayer(-1);
    }
    /// <summary>
    /// Clients only: sends an empty-payload request for the host's lobby data.
    /// </summary>
    public void QueryAllLobbyData() {
        if (IsGameHostNonSim) return;
        NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_LobbyQueryAllData, "");
    }

    /// <summary>
    /// Single entry point for control changes: a client sends a request, while the host broadcasts
    /// the notice directly.
    /// </summary>
    public void RequestPlanetControl(int PlanetNumber, int Player) {
        if (!Instance.IsGameHostNonSim) {
            Instance.SendPlanetControlRequest(PlanetNumber, Player);
        } else {
            Instance.SendPlanetControlChangeNotice(PlanetNumber, Player);
        }
    }

    /// <summary>
    /// Same client-request or host-notice routing, applied to the bonus ship type.
    /// </summary>
    public void RequestBonusShipChange(int PlanetNumber, ShipType NewBonusType) {
        if (!Instance.IsGameHostNonSim) {
            Instance.SendPlanetBonusShipChangeRequest(PlanetNumber, NewBonusType);
        } else {
            Instance.SendPlanetBonusShipChangeNotice(PlanetNumber, NewBonusType);
        }
    }

    /// <summary>
    /// Only one process may run at a time; a second start plays a buzz and is ignored. The step
    /// starts at 0, and the marks are set to None and -1, so ContinueMultiStageProcess waits until
    /// SetLastGUIMultiStageProcess records step 0.
    /// </summary>
    public void StartMultiStageProcess(MultiStageProcessType Process) {
        if (CurrentMultiStageProcess != MultiStageProcessType.None) {
            Instance.PlaySound("Buzz", SoundType.Interface);
            return;
        }

        CurrentMultiStageProcess = Process;
        CurrentMultiStageProcessStep = 0;
        LastGUIMultiStageProcess = MultiStageProcessType.None;
        LastGUIMultiStageProcessStep = -1;
    }

    /// <summary>
    /// None with step -1 marks the idle state. ContinueMultiStageProcess checks the process after
    /// running a step, so stopping inside a step also skips that step's increment.
    /// </summary>
    public void StopMultiStageProcess() {
        CurrentMultiStageProcess = MultiStageProcessType.None;
        CurrentMultiStageProcessStep = -1;
    }
    /// <summary>
    /// Runs one step per call, and only when the recorded marks equal the current process and step.
    /// Because the step then increments, the next call waits for another
    /// SetLastGUIMultiStageProcess. A step method returning false ends the process, which is how
    /// both failures and the final step finish, and an unknown process type throws.
    /// </summary>
    public void ContinueMultiStageProcess() {
        if (LastGUIMultiStageProcess != CurrentMultiStageProcess || LastGUIMultiStageProcessStep != CurrentMultiStageProcessStep) return;
        switch (CurrentMultiStageProcess) {
            case MultiStageProcessType.GameInit:
                if (!ContinueInitializeGame())
                    StopMultiStageProcess();
                break;
            case MultiStageProcessType.LoadSavegame:
                if (!ContinueLoadingGame()) {
                    StopMultiStageProcess();
                }
                break;
            case MultiStageProcessType.StartGameFromLobby:
                if (!ContinueStartingGameFromLobby()) {
                    StopMultiStageProcess();
                }
                break;
            default:
                throw new Exception(CurrentMultiStageProcess + " not defined!");
        }
        if (CurrentMultiStageProcess != MultiStageProcessType.None)
            CurrentMultiStageProcessStep++;

        System.GC.Collect(0);//only collect generation 0 for speed
    }
    /// <summary>
    /// Copies the current process and step into the marks ContinueMultiStageProcess compares
    /// against, which permits one more step.
    /// </summary>
    public void SetLastGUIMultiStageProcess() {
        LastGUIMultiStageProcess = CurrentMultiStageProcess;
        LastGUIMultiStageProcessStep = CurrentMultiStageProcessStep;
    }
    /// <summary>
    /// Prepares the LoadSavegame process by resetting the fields that ContinueLoadingGame reads
    /// across calls: file name, parsed lines, version, parse index and the full-sync flag.
    /// </summary>
    public void DoLoadGame(string Filename) {
        HideAllWindows();
        System.GC.Collect();
        StartMultiStageProcess(MultiStageProcessType.LoadSavegame);
        LoadingGameFilename = Filename;
        CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame1");
        MustFullSyncAfterLoad = false;
        LoadingGameMessages = null;
        LoadingVersionInternal = 0;
        MessageParsingIndex = 0;
    }
    /// <summary>
    /// Performs one savegame-loading step per call, selected by CurrentMultiStageProcessStep. It
    /// returns true to continue and false to end, and any exception is shown in a popup and treated
    /// as failure.
    /// </summary>
    private bool ContinueLoadingGame() {
        if (CurrentMultiStageProcess != MultiStageProcessType.LoadSavegame) return false;
        try {
            switch (CurrentMultiStageProcessStep) {
                // Step 0 pauses the game loop and makes this process a non-host logged in as
                // player 0 while the saved data is replayed.
                case 0: {
                        FreezeGameLoop = true;
                        Instance.IsGameHostNonSim = false;
                        Instance.SetLoggedInLocalPlayerNumberAs(0);
                        CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame2a");
                    }
                    break;
                // Steps 1 to 10 reset one slot each, with step n resetting players[n - 1], so ten
                // slots are cleared over ten calls.
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    players[CurrentMultiStageProcessStep - 1].Reset(true);
                    break;


                case 11://read the file
                    GC.Collect();
                    // The raw lines are kept in LoadingGameMessages for the steps that follow.
                    LoadingGameMessages = System.IO.File.ReadAllLines(LoadingGameFilename);
                    CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame2b");
                    break;
                case 12://check and decompress the file contents
                    // A file whose first line begins with "COMP" holds the compressed save on its
                    // second line. That line is GZip-decompressed and split on '\n' into the lines
                    // used from here on; if decompression throws, the raw lines are kept and
                    // parsed as plain text.
                    if (LoadingGameMessages.Length > 1 && LoadingGameMessages[0].StartsWith("COMP")) {
                        string zipped = LoadingGameMessages[1];
                        try {
                            string decompressed = Compressor.DecompressStringGZip(zipped, false);
                            zipped = null;
                            LoadingGameMessages = null;
                            GC.Collect();
                            LoadingGameMessages = decompressed.Split('\n');
                        } catch {
                            Debug.Log("Decompression of savegame failed.  Will now try to read as decompressed.");
                            GC.Collect();
                        }
                    }
                    CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame3");
                    break;
                case 13:
                    //always check the first line's version, if applicable
                    string[] firstLine = LoadingGameMessages[0].Split('|');
                    int version = 0;
                    try {
                        version = Convert.ToInt32(firstLine[0]);
                    } catch { }
                    if (version > Game.GameVersion) {
                        FreezeGameLoop = false;
                        Instance.IsGameHostNonSim = false;
                        ShowModelessPopup(Language.Current.GetValue("LoadFailedT"), Language.Current.GetValue("LoadFailed1") + "\n" + Language.Current.GetValue("LoadFailed2") + version + Language.Current.GetValue("LoadFailed3") + Game.GameVersion + Language.Current.GetValue("LoadFailed4") + version + Language.Current.GetValue("LoadFailed5"));

                        return false;
                    }
                    if (version > 0)
                        LoadingVersionInternal = version;
                    else if (firstLine.Length > 1)
                        LoadingVersionInternal = Convert.ToInt32(firstLine[1]);
                    break;

                case 14://go through the file lines to load the game
                    // Replays at most 4500 lines per call through ClientReceivingEncodedData. At
                    // the cap, the step is decremented so the increment in
                    // ContinueMultiStageProcess lands back on 14, and the message shows progress.
                    // For example, 10000 lines take three calls of 4500, 4500 and 1000, with
                    // MessageParsingIndex carrying the position between calls.
                    int timesThisFrame = 0;
                    while (MessageParsingIndex < LoadingGameMessages.Length) {
                        ClientReceivingEncodedData(LoadingGameMessages[MessageParsingIndex]);
                        MessageParsingIndex++;
                        timesThisFrame++;
                        if (timesThisFrame >= 4500) {
                            CurrentMultiStageProcessStep--;
                            CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame3a") + " " + MessageParsingIndex + " / " + LoadingGameMessages.Length;
                            timesThisFrame = 0;
                            break;
                        }
                    }
                    break;

                case 15:
                    //init expansions
                    LoadingGameMessages = null;
                    string expansionMessageCombined = "";
                    if (Options.EnabledExpansions != null) {
                        // Adds a line for each expansion enabled in the options whose status is
                        // neither Available nor TrialOnly.
                        for (Expansion i = Expansion.None; i < Expansion.Final; i++) {
                            if (Options.EnabledExpansions[(int)i] == false) continue;
                            switch (GetExpansionStatus(i)) {
                                case ExpansionsStatus.Available:
                                case ExpansionsStatus.TrialOnly:
                                    //do nothing
                                    break;
                                default:
                                    if (expansionMessageCombined != "") expansionMessageCombined += "\n";
                                    expansionMessageCombined += Language.Current.GetValue("Expansion" + (int)i + "NameFull") + Language.Current.GetValue("ExpansionStartNotInstalled");
                                    break;
                            }
                        }
                    }

                    // A missing expansion or a save with no planets tears the session down. Both
                    // network wrappers shut down, the AI stops, the game is cleared and the run
                    // status returns to GameStart; only the expansion case shows a popup.
                    if (expansionMessageCombined != "" || planets.Count == 0) {
                        NetworkServerWrapper.Instance.ShutDown(false);
                        NetworkClientWrapper.Instance.ShutDown(false);
                        AILoop.Instance.IsAIRunning = false;
                        ClearEntireGame(true, true);
                        SetRunStatus(RunStatus.GameStart, false);
                        HideAllWindows();
                        if (expansionMessageCombined != "") {
                            Instance.ShowModelessPopup(Language.Current.GetValue("ExpansionStartTitle"), expansionMessageCombined);
                        }
                        return false;
                    }

                    CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame4");
                    GC.Collect();
                    break;
                case 16:
                    // From this step on, the process acts as host again.
                    Instance.IsGameHostNonSim = true;

                    // The generator is seeded from MapRandomSeed and advanced 100 draws before the
                    // population checks use it, so the values they receive are fixed by the seed.
                    MersenneTwister mapRandom = new MersenneTwister(MapRandomSeed);
                    for (int i = 0; i < 100; i++) mapRandom.Next();
                    // The human count and globalFgObjectsInternal.Count are taken before the
                    // checks, so any change the checks make can be detected afterwards.
                    int originalCount = 0;
                    int originalFgCount = Instance.globalFgObjectsInternal.Count;
                    AIStartup.CleanupErroneousShipPopulationsFromPreviousVersions();
                    // Non-AI slots get a population check, and AI slots get capturable pass 1
                    // here. Pass 2 runs in the next loop, so every AI slot finishes pass 1 before
                    // any starts pass 2.
                    foreach (Player p in Instance.players) {
                        if (p.Type == PlayerType.Player) originalCount++;

                        if (p.Type != PlayerType.AI) {
                            AIStartup.CheckPlayerPopulation(p, LoadingVersionInternal);
                        } else {
                            AIStartup.CheckCapturablePopulation(p, mapRandom, 1, LoadingVersionInternal);
                        }
                    }
                    foreach (Player p in Instance.players) {
                        if (p.Type != PlayerType.AI) {
                            //check previously on this pass
                        } else {
                            AIStartup.CheckCapturablePopulation(p, mapRandom, 2, LoadingVersionInternal);
                        }
                    }
                    // With more than one human, a changed object count means the checks added or
                    // removed objects, so a full sync is flagged for step 17.
                    if (originalCount > 1 && originalFgCount != Instance.globalFgObjectsInternal.Count)
                        MustFullSyncAfterLoad = true;

                    CurrentMultiStageProcessMessage = Language.Current.GetValue("LoadingGame10");
                    break;
                case 17: //start server so that people can rejoin
                    // No server is started during a tutorial. Each remote human slot is registered
                    // by number and name with connection index -1, and this process's own slot is
                    // skipped.
                    if (CurrentTutorial == null) NetworkServerWrapper.Instance.StartServer();
                    foreach (Player p in players) {
                        if (p.Type != PlayerType.Player || p.Number == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs)) continue;
                        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.S_RememberPlayerConnection, p.Number + "|" + p.Name, -1);
                    }
                    LobbyPlayer.Instance.BeginGameAfterFullSync();
                    // The full sync runs at most once and its flag is cleared. Returning false
                    // makes this the final step.
                    if (MustFullSyncAfterLoad) DoFullSync(false, false, -1, true);
                    MustFullSyncAfterLoad = false;
                    return false;

            }
        } catch (System.Exception e) {
            // Any failure unfreezes the loop, drops host status, logs the message and stack trace,
            // and shows the exception in a popup; returning false stops the process.
            FreezeGameLoop = false;
            Instance.IsGameHostNonSim = false;
            Debug.Log(e.Message + "\n-----------------\n" + e.StackTrace);
            ShowModelessPopup(Language.Current.GetValue("LoadFailedT"), Language.Current.GetValue("LoadFailed1") + "\n" + e);

            return false;
        }
        return true;
    }


    /// <summary>
    /// Validates the lobby and starts the StartGameFromLobby process only if every check passes.
    /// Each refusal is announced to all players through AddLobbyMessage, but role resets already
    /// made in the player loop remain.
    /// </summary>
    public void StartGameFromLobby() {
        if (Instance.planets.Count == 0) {
            AddLobbyMessage(Language.Current.GetValue("NoMap1"), true);
            return;
        }

        int validPlanets = 0;
        Planet p = null;
        // Counts planets that are not obstacles, not offroad and not yet controlled, and refuses
        // the start below two. For example, five planets with three obstacles and one controlled
        // give 1.
        for (int i = 0; i < Instance.planets.Count; i++) {
            p = Instance.planets[i];
            if (p.IsObstacle || p.IsOffroad || p.ControllingPlayer >= 0)
                continue;
            validPlanets++;
        }
        if (validPlanets < 2) {
            AddLobbyMessage(Language.Current.GetValue("NoPlanetsForAI"), true);
            return;
        }

        //first do a loop to see if anybody has a conflict.
        Dictionary<Color, bool> colorCheck = new Dictionary<Color, bool>();
        int humanPlayers = 0;
        bool readinessConflict = false;
        bool humanPresent = false;
        // Occupied and reserved slots must have distinct colors, and the first repeat refuses the
        // start. Each human needs a role other than None, and at least one must pass
        // GetMaySelectHomeworlds; non-human unreserved slots have their role cleared to None as
        // the loop goes.
        foreach (Player gamePlayer in Instance.players) {
            if (gamePlayer.Type == PlayerType.Player || gamePlayer.Type == PlayerType.AI || gamePlayer.SlotIsReservedInLobby) {
                if (colorCheck.ContainsKey(gamePlayer.Color)) {
                    AddLobbyMessage(Language.Current.GetValue("ColorConflictM"), true);
                    return;
                } else
                    colorCheck[gamePlayer.Color] = true;
            }
            if (gamePlayer.Type == PlayerType.Player) {
                humanPlayers++;
                if (!gamePlayer.IsReadyToStart) readinessConflict = true;
                if (gamePlayer.GetMaySelectHomeworlds()) humanPresent = true;
                if (gamePlayer.HumanPlayerRole == HumanPlayerRole.None) {
                    AddLobbyMessage(Language.Current.GetValue("AllHumanPlayersMustHaveARole"), true);
                    return;
                }
            } else {
                if (!gamePlayer.SlotIsReservedInLobby)
                    gamePlayer.HumanPlayerRole = HumanPlayerRole.None;
            }
        }
        if (!humanPresent) {
            AddLobbyMessage(Language.Current.GetValue("OneHumanPlayersMustHaveNormalRole"), true);
            return;
        }
        // Readiness is enforced only with two or more humans, so a lone human may start while
        // unready.
        if (humanPlayers > 1 && readinessConflict) {
            AddLobbyMessage(Language.Current.GetValue("NotReadyM"), true);
            return;
        }

        // Once validation passes, windows are hidden, map untangling is stopped, and the generator
        // is stored in StartGameFromLobby_mapRandom before the process begins. Its steps then run
        // through ContinueMultiStageProcess.
        HideAllWindows();
        MapUntangling.StopUntanglingMap();
        StartGameFromLobby_mapRandom = new MersenneTwister(Instance.MapRandomSeed);
        StartMultiStageProcess(MultiStageProcessType.StartGameFromLobby);
        CurrentMultiStageProcessMessage = Language.Current.GetValue("MultiStage_StartGameFromLobby_1");
    }
}
