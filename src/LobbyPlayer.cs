/*
 * Runs the multiplayer lobby window: eight human slots for player numbers 0–7, two AI slots for 8
 * and 9, a scrolling chat log with an input box, and Start and Exit buttons. SubclassInit lays out
 * the controls once, and SubclassPreShow resets them each time the lobby opens, seating the host
 * in slot 0 and restoring the two AI setups saved in GameSettings. While the lobby is open,
 * PerformPreGUILogic ties its visibility to LobbyOptions, and SubclassPreRender keeps ready
 * checkboxes, AI control positions and chat text in step with game data. Incoming data changes
 * reach the controls through UpdatePlayerDisplayFromData and UpdatePlayerReadinessFromData, which
 * map a player number onto its slot. On the host, Start runs expansion and home-planet checks
 * before StartGame, and the game begins through BeginGameFromLobby or, on clients,
 * BeginGameAfterFullSync, which pick a starting planet and set turn, zoom and AI state before
 * unfreezing the game loop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Singleton lobby window built on AbstractZenmevelWindow; it is constructed once through the
/// static Instance field and configured as a non-draggable palette window in the bottom tier.
/// </summary>
public class LobbyPlayer : AbstractZenmevelWindow
{
    #region Lobby Control Players
    /// <summary>
    /// Entry i drives Game.Instance.players[i] for i from 0 to 7. The "PlayerNumber &lt; 8" tests
    /// below depend on this list holding exactly the first eight player numbers.
    /// </summary>
    public readonly List<LobbyHumanPlayerControlSet> HumanPlayerControlSets = new List<LobbyHumanPlayerControlSet>();
    /// <summary>
    /// Entry k belongs to player number 8 + k, so player 9 maps to AIPlayerControlSets[1] through
    /// the PlayerNumber - 8 offset in UpdatePlayerDisplayFromData.
    /// </summary>
    public readonly List<LobbyAIPlayerControlSet> AIPlayerControlSets = new List<LobbyAIPlayerControlSet>();
    #endregion

    //Lobby Chat
    #region Chat
    private ZenmevelLabel chatLogDisplay = null;
    /// <summary>
    /// SendLobbyChatMessage reads this box and empties it after each send, and SubclassPreShow
    /// empties it when the lobby opens.
    /// </summary>
    public ZenmevelTextbox chatTextBox = null;
    /// <summary>
    /// Kept as a field so SubclassPreShow can enable it only when this process is the non-sim game
    /// host.
    /// </summary>
    public ZenmevelButton btnStartGame = null;
    /// <summary>
    /// Lines shown in the chat log, oldest first. SubclassPreRender compares only the count, so
    /// appending a line triggers a redraw but replacing an existing line in place does not.
    /// </summary>
    public readonly List<string> ChatMessages = new List<string>();
    /// <summary>
    /// A count can never be -1, so setting this back to -1 forces the next render to rebuild the
    /// log text even when the list length is unchanged.
    /// </summary>
    private int numberOfChatMessagesAtLastRender = -1;
    /// <summary>
    /// Stays null when the screen is shorter than 768 pixels, which is why SubclassPreRender
    /// null-checks it before setting the logo.
    /// </summary>
    private ZenmevelLabel headerLabel = null;
    #endregion

    /// <summary>
    /// Created eagerly; the constructor is private, so this is the only instance and other code
    /// reaches the lobby through LobbyPlayer.Instance.
    /// </summary>
    public static LobbyPlayer Instance = new LobbyPlayer();

    private LobbyPlayer() : base(WindowOrderTier.Bottom)
    {
        // The window is fixed in place and, while the mouse is over it, takes events strictly by
        // z-order.
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldEnforceStrictEventHandlingByZOrderIfMouseIsInsideThisWindow = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Controls are added in the order they appear on screen: optional header, eight human rows,
    /// two AI rows, chat log, chat input row, then button row. Each slot's control set is
    /// constructed between BeginRow and EndRow so its controls share one row.
    /// </summary>
    protected override void SubclassInit()
    {
        if (Game.Instance.ActualHeight >= 768) //only show this if we have at least 768 height; otherwise it'll cover up the slots!
        {
            this.headerLabel = this.AddLabel(380, 150, "");
            this.headerLabel.TextureOffsetX = -8;
        }
        
        // Human slots take player numbers 0–7 and the next loop continues at 8, so the two AI
        // slots get 8 and 9. These ranges must stay matched with the < 8 tests and the - 8 offset
        // used later.
        for (int i = 0; i < 8; i++)
        {
            BeginRow();
            LobbyHumanPlayerControlSet control = new LobbyHumanPlayerControlSet(this, i);

            HumanPlayerControlSets.Add(control);
            EndRow();
        }
        for (int i = 8; i < 10; i++)
        {
            BeginRow();
            LobbyAIPlayerControlSet control = new LobbyAIPlayerControlSet(this, i);

            AIPlayerControlSets.Add(control);
            EndRow();
        }

        this.AddLabel(4, 4, "");

        // Scrolling is enabled here, and SubclassPreRender asks it to scroll to the bottom
        // whenever the text is rebuilt.
        chatLogDisplay = this.AddLabel(380, 200, "");
        chatLogDisplay.UseScrolling = true;

        BeginRow();
            chatTextBox = this.AddTextbox(300, 26, "");
            // The Send button and the Return key both go through SendLobbyChatMessage, so they
            // behave the same way.
            AddButton(78, 26, Language.Current.GetValue("Send"), delegate { SendLobbyChatMessage(); });
        EndRow();

        BeginRow();
            btnStartGame = AddButton(100, 40, Language.Current.GetValue("StartGame"), delegate { HandleClick_StartGame(); });
            // Leaves the lobby by clearing host and tutorial state, marking the lobby closed,
            // restoring LobbyOptions accessibility, clearing the game, then shutting down both the
            // server and client wrappers. The Escape key in HandleKeyDown runs the same sequence.
            AddButton(100, 40, Language.Current.GetValue("Exit"), delegate
            {
                Game.Instance.IsGameHostNonSim = false;
                Game.Instance.CurrentTutorial = null;

                Game.Instance.InLobby = false;
                LobbyOptions.Instance.SetAllAccessibilityToNormal();
                Game.Instance.ClearEntireGame(true, true);
                NetworkServerWrapper.Instance.ShutDown(false);
                NetworkClientWrapper.Instance.ShutDown(false);
            });
        EndRow();

        // Runs after every control has been added, so it sees the complete layout.
        this.SetFromControls();
    }

    /// <summary>
    /// Resets every slot each time the lobby is shown. It fills the host's own slot from profile
    /// data, clears the other human slots, restores the AI slots from saved settings and resets the
    /// chat, then queries lobby data.
    /// </summary>
    protected override void SubclassPreShow()
    {
        AIPlayerControlSets[0].Initialize(true);
        AIPlayerControlSets[1].Initialize(false);

        GameSettings settings = Game.Instance.GameSettings;

        // On the host, the local player is fixed as number 0 and reset to a ready human using the
        // current profile's name and preferred colour, so the host always sits in the first slot.
        if (Game.Instance.IsGameHostNonSim)
        {
            Game.Instance.SetLoggedInLocalPlayerNumberAs(0);
            Player p = Game.Instance.players[0];
            p.Reset(true);
            p.Type = PlayerType.Player;
            p.Name = settings.CurrentPlayerName;
            p.Color = settings.CurrentProfile.PreferredColor;
            p.IsReadyToStart = true;
        }
        

        // The slot-state choices depend on whether the FactionFour expansion is enabled.
        // DoEnabledExpansionsPossiblyChangedLogic repeats this choice when the enabled expansions
        // change.
        List<LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState> listToUse = LobbyHumanPlayerControlSet.SlotStateListWithout4thExpansion;
        if (Game.Instance.Options.EnabledExpansions[(int)Expansion.FactionFour])
            listToUse = LobbyHumanPlayerControlSet.SlotStateListWith4thExpansion;


        // Slot 0 is set to Open with its ready box on whether or not this process is the host.
        HumanPlayerControlSets[0].SlotStateSelect.SetItems(listToUse);
        HumanPlayerControlSets[0].SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Open);
        HumanPlayerControlSets[0].PlayerIsReadyToggle.SetIsOn(true);
        HumanPlayerControlSets[0].RoleSelect.SetItems(HumanPlayerRoleData.ListForEnabledExpansionsWithoutNoneOption);
        HumanPlayerControlSets[0].RoleSelect.SetSelectedItem(HumanPlayerRoleData.Lookup[(int)HumanPlayerRole.Normal]);

        // On the host, this second block runs after slot 0's item lists have been set.
        // UpdatePlayerDisplayFromData(0) then copies the host's data into controls that already
        // hold their final lists.
        if (Game.Instance.IsGameHostNonSim)
        {            
            Game.Instance.SetLoggedInLocalPlayerNumberAs(0);
            Game.Instance.players[0].HumanPlayerRole = HumanPlayerRole.Normal;
            this.UpdatePlayerDisplayFromData(0);
        }

        // Slots 1–7 start as empty Open rows: ready off, role Normal in both the control and the
        // player data, handicap reset, and every per-player control hidden and disabled. Only the
        // slot-state picker stays usable, and only on the host.
        for (int i = 1; i < HumanPlayerControlSets.Count; i++)
        {
            HumanPlayerControlSets[i].SlotStateSelect.SetItems(listToUse);
            HumanPlayerControlSets[i].SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Open);
            HumanPlayerControlSets[i].PlayerIsReadyToggle.SetIsOn(false);
            Game.Instance.players[i].HumanPlayerRole = HumanPlayerRole.Normal;

            HumanPlayerControlSets[i].RoleSelect.SetItems(HumanPlayerRoleData.ListForEnabledExpansionsWithoutNoneOption);
            HumanPlayerControlSets[i].RoleSelect.SetSelectedItem(HumanPlayerRoleData.Lookup[(int)HumanPlayerRole.Normal]);

            HumanPlayerControlSets[i].PlayerColorSelect.SetSelectionToFirstItemIfCurrentlyNull();
            HumanPlayerControlSets[i].PlayerHandicapSelect.SetSelectedItem(0);
            HumanPlayerControlSets[i].PlayerHandicapSelect.SetSelectionToFirstItemIfCurrentlyNull();

            HumanPlayerControlSets[i].SlotStateSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
            HumanPlayerControlSets[i].PlayerIsReadyToggle.IsEnabled = false;
            HumanPlayerControlSets[i].PlayerIsReadyToggle.IsVisible = false;
            HumanPlayerControlSets[i].RoleSelect.IsEnabled = false;
            HumanPlayerControlSets[i].RoleSelect.IsVisible = false;
            HumanPlayerControlSets[i].PlayerColorSelect.IsEnabled = false;
            HumanPlayerControlSets[i].PlayerColorSelect.IsVisible = false;
            HumanPlayerControlSets[i].PlayerHandicapSelect.IsEnabled = false;
            HumanPlayerControlSets[i].PlayerHandicapSelect.IsVisible = false;
        }

        // Restores AI slot 8 from the LastAI1 settings. The primary type is applied if one was
        // saved. The secondary type is applied only when AIPersonalities is enabled and a second
        // type was saved; otherwise it is set to null. Each picker then falls back through
        // SetSelectionToFirstItemIfCurrentlyNull.
        if (Game.Instance.GameSettings.LastAI1Type.Count > 0 && AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI1Type[0]] != null)
            AIPlayerControlSets[0].PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI1Type[0]]);
        AIPlayerControlSets[0].PlayerAITypeSelect.SetSelectionToFirstItemIfCurrentlyNull();

        if (Game.Instance.Options.EnabledExpansions[(int)Expansion.AIPersonalities] && Game.Instance.GameSettings.LastAI1Type.Count > 1 && AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI1Type[1]] != null)
            AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI1Type[1]]);
        else
            AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.SetSelectedItem(null);
        AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.SetSelectionToFirstItemIfCurrentlyNull();

        // Difficulty is restored by list index, while colour and handicap are restored by item.
        AIPlayerControlSets[0].PlayerAIDifficultySelect.SetSelectedItemByIndex(Game.Instance.GameSettings.LastAI1Difficulty);
        AIPlayerControlSets[0].PlayerColorSelect.SetSelectedItem(Game.Instance.GameSettings.LastAI1Color);
        AIPlayerControlSets[0].PlayerColorSelect.SetSelectionToFirstItemIfCurrentlyNull();
        AIPlayerControlSets[0].PlayerHandicapSelect.SetSelectedItem(Game.Instance.GameSettings.LastAI1Handicap);
        AIPlayerControlSets[0].PlayerHandicapSelect.SetSelectionToFirstItemIfCurrentlyNull();

        // Clients see the AI choices but cannot edit them. The secondary type picker is hidden
        // entirely when AIPersonalities is off, and its enabled state follows that visibility.
        AIPlayerControlSets[0].PlayerAITypeSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.IsVisible = Game.Instance.Options.EnabledExpansions[(int)Expansion.AIPersonalities];
        AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.IsEnabled = AIPlayerControlSets[0].PlayerSecondaryAITypeSelect.IsVisible && Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[0].PlayerAIDifficultySelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[0].PlayerColorSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[0].PlayerHandicapSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[0].HandleChangeToAIPlayer();

        // Same restore and lock-down for AI slot 9, using the LastAI2 settings.
        if (Game.Instance.GameSettings.LastAI2Type.Count > 0 && AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI2Type[0]] != null)
            AIPlayerControlSets[1].PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI2Type[0]]);
        AIPlayerControlSets[1].PlayerAITypeSelect.SetSelectionToFirstItemIfCurrentlyNull();             

        if (Game.Instance.Options.EnabledExpansions[(int)Expansion.AIPersonalities] && Game.Instance.GameSettings.LastAI2Type.Count > 1 && AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI2Type[1]] != null)
            AIPlayerControlSets[1].PlayerSecondaryAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)Game.Instance.GameSettings.LastAI2Type[1]]);
        else
            AIPlayerControlSets[1].PlayerSecondaryAITypeSelect.SetSelectedItem(null);
        AIPlayerControlSets[1].PlayerSecondaryAITypeSelect.SetSelectionToFirstItemIfCurrentlyNull();

        AIPlayerControlSets[1].PlayerAIDifficultySelect.SetSelectedItemByIndex(Game.Instance.GameSettings.LastAI2Difficulty);
        AIPlayerControlSets[1].PlayerColorSelect.SetSelectedItem(Game.Instance.GameSettings.LastAI2Color);
        AIPlayerControlSets[1].PlayerColorSelect.SetSelectionToFirstItemIfCurrentlyNull();
        AIPlayerControlSets[1].PlayerHandicapSelect.SetSelectedItem(Game.Instance.GameSettings.LastAI2Handicap);
        AIPlayerControlSets[1].PlayerHandicapSelect.SetSelectionToFirstItemIfCurrentlyNull();

        AIPlayerControlSets[1].PlayerAITypeSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[1].PlayerSecondaryAITypeSelect.IsVisible = Game.Instance.Options.EnabledExpansions[(int)Expansion.AIPersonalities];
        AIPlayerControlSets[1].PlayerSecondaryAITypeSelect.IsEnabled = AIPlayerControlSets[1].PlayerSecondaryAITypeSelect.IsVisible && Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[1].PlayerAIDifficultySelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[1].PlayerColorSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[1].PlayerHandicapSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        AIPlayerControlSets[1].HandleChangeToAIPlayer();

        // Clearing the list and resetting the render counter means the next render shows only the
        // welcome line.
        this.ChatMessages.Clear();
        this.numberOfChatMessagesAtLastRender = -1;
        this.ChatMessages.Add(Language.Current.GetValue("WelcomeLobby"));

        chatTextBox.SetText("");

        btnStartGame.IsEnabled = Game.Instance.IsGameHostNonSim;

        // Runs after every control has been reset, so any lobby data that arrives lands on cleared
        // controls.
        Game.Instance.QueryAllLobbyData();

        if (Game.Instance.IsGameHostNonSim)
        {
            // The seen flag is saved to disk before the popup is shown, so each profile sees the
            // first-time message once.
            if (Game.Instance.GameSettings.CurrentProfile.GetShouldShowLobbyWelcomeMessage())
            {
                Game.Instance.GameSettings.CurrentProfile.HasSeenLobbyWelcomeMessage = true;
                Game.Instance.GameSettings.SaveToDisk();
                Popup.Instance.Show(Language.Current.GetValue("FirstTimeLobbyMessage"));
            }
        }                
    }

    /// <summary>
    /// The lobby draws only while the game is in the lobby and the LobbyOptions window is drawing
    /// and has initialized since it was last hidden. If any of these conditions is false, the lobby
    /// is hidden too. The flag is written only when its value changes.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if (Game.Instance == null || !Game.Instance.InLobby || Instance == null || !LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame
                || !LobbyOptions.Instance.HasInitialized || !LobbyOptions.Instance.HasInitializedSinceLastNonDraw)
        {
            if (this.ShouldBeDrawnNextGUIFrame)
                this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        if (!this.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Runs each frame before drawing. It syncs controls from data, repositions the window and
    /// refreshes the chat log when needed. It returns true on every path.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        //Set logo texture (first time only)
        if (this.headerLabel != null && this.headerLabel.GetTexture() == null && Game.gameLogo != null && Game.gameLogo.Texture != null)
            this.headerLabel.SetTexture(Game.gameLogo.Texture);

        LobbyHumanPlayerControlSet control;
        Player player;
        // Player data is the source of truth for readiness: each frame, any checkbox that
        // disagrees with IsReadyToStart is overwritten.
        for (int i = 0; i < HumanPlayerControlSets.Count; i++)
        {
            control = HumanPlayerControlSets[i];
            player = Game.Instance.players[i];

            //Make sure the UI checkboxes are accurate
            if (control.PlayerIsReadyToggle.GetIsOn() != player.IsReadyToStart)
                control.PlayerIsReadyToggle.SetIsOn(player.IsReadyToStart);
        }
        for (int i = 0; i < AIPlayerControlSets.Count; i++)
            AIPlayerControlSets[i].UpdatePositionForPreRender();

        // Anchors the window 10 pixels from the right and top edges. For example, a width of 1920
        // and bounds width of 400 give x = 1510.
        this.SetPosition(Game.Instance.ActualWidth - (int)Bounds.width - 10, 10f);

        //Check if the lines of the chat log have changed.  If so, re-draw them.
        if (numberOfChatMessagesAtLastRender != ChatMessages.Count)
        {
            StringBuilder chatBuilder = new StringBuilder();
            for (int i = 0; i < ChatMessages.Count; i++)
            {
                // AppendLine puts each message on its own line, in list order.
                chatBuilder.AppendLine(ChatMessages[i]);
            }
            chatLogDisplay.SetText(chatBuilder.ToString());
            chatLogDisplay.ScrollToBottomOnNextDraw = true;
            numberOfChatMessagesAtLastRender = ChatMessages.Count;
        }

        return true;
    }

    /// <summary>
    /// Return sends the chat text. Escape leaves the lobby with the same teardown as the Exit
    /// button; the order of the steps matches that handler.
    /// </summary>
    public override void HandleKeyDown(KeyCode KeyCode, EventModifiers EventModifiers)
    {
        switch (KeyCode)
        {
            case KeyCode.Return:
                SendLobbyChatMessage();
                break;
            case KeyCode.Escape:
                Game.Instance.IsGameHostNonSim = false;
                Game.Instance.CurrentTutorial = null;

                Game.Instance.InLobby = false;
                LobbyOptions.Instance.SetAllAccessibilityToNormal();
                Game.Instance.ClearEntireGame(true, true);
                NetworkServerWrapper.Instance.ShutDown(false);
                NetworkClientWrapper.Instance.ShutDown(false);
                break;
        }
    }

    /// <summary>
    /// Sends "Name: text" using the current profile's name and then empties the box. Only an
    /// exactly empty string is skipped, so text made only of spaces is still sent.
    /// </summary>
    private void SendLobbyChatMessage()
    {
        string chatMessage = chatTextBox.GetText();

        //Don't send blank messages.
        if (chatMessage == "")
            return;

        //Send the message and clear the textbox.
        Game.Instance.SendLobbyChat(Game.Instance.GameSettings.CurrentProfile.PlayerName + ": " + chatMessage, true);
        chatTextBox.SetText("");
    }

    /// <summary>
    /// Host-only step that clears every player's ready flag and sends a readiness update for each
    /// one it changes. It does nothing while the lobby is hidden or when at most one slot holds a
    /// human. For example, a host alone keeps its ready flag, but a host plus one joined player
    /// both become not ready.
    /// </summary>
    public void ClearPlayerReadiness()
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;
        if (!Game.Instance.IsGameHostNonSim)
            return;
        int humanCount = 0;
        foreach ( Player player in Game.Instance.players )
        {
            if ( player.Type == PlayerType.Player )
                humanCount++;
        }
        // A count of 0 or 1 humans returns early, leaving readiness untouched.
        if ( humanCount <= 1 )
            return;
        foreach ( Player player in Game.Instance.players )
        {
            // Players that are already not ready are skipped, so updates go out only for flags
            // that actually change.
            if ( !player.IsReadyToStart )
                continue;
            player.IsReadyToStart = false;
            Game.Instance.SendReadinessUpdate(player.Number, -1, true);
        }
    }
    
    /// <summary>
    /// Validates the lobby before starting. Any expansion problem shows a modeless popup and stops
    /// there. Otherwise, outside defender campaigns, a player owning more than one planet triggers
    /// a confirmation that starts the game only if the user accepts. With no problems, the game
    /// starts immediately.
    /// </summary>
    private void HandleClick_StartGame()
    {
        Game.Instance.PlaySound("TabChange", SoundType.Interface);
		
		//Look for expansion mismatches
		string logText = "";		
		// Steps through every Expansion value from None up to, but not including, MAX, and only
		// checks those enabled in the game options.
		for ( Expansion expansion = Expansion.None; expansion < Expansion.MAX; expansion++ )
		{
			if ( !Game.Instance.Options.EnabledExpansions[(int)expansion] )
				continue;
			// TrialOnly and Available pass. Any other status adds a "not installed" line for this
			// machine.
			switch ( Game.GetExpansionStatus(expansion) )
			{
				case ExpansionsStatus.TrialOnly:
				case ExpansionsStatus.Available:
					break;
				default:
					if ( logText != "" )
						logText += "\n";
					logText += Language.Current.GetValue("Expansion" + (int)expansion + "NameFull") + Language.Current.GetValue("ExpansionStartNotInstalled");
					break;
			}
            
			// Every other human player must also have each enabled expansion. Missing ones are
			// listed by expansion and player name, one line each.
			foreach ( Player player in Game.Instance.players )
			{
				// The local player's own installation was already checked above through
				// GetExpansionStatus.
				if ( player.Number == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) )
					continue;
				if ( player.Type != PlayerType.Player )
					continue;
				if ( !player.AvailableExpansions[(int)expansion] )
				{
					if ( logText != "" )
						logText += "\n";
					logText += Language.Current.GetValue("Expansion" + (int)expansion + "NameFull")  + Language.Current.GetValue("ExpansionStartOtherMissing") + player.Name;
				}				
			}
		}
		if (logText != "")
		{
			Game.Instance.ShowModelessPopup(Language.Current.GetValue("ExpansionStartTitle"), logText);
		}
        else
        {
            // Defender campaigns skip the duplicate-home check.
            if (!Game.Instance.Options.Campaign.IsDefender)
            {
                //Check for duplicate planet homes.
                bool[] controllers = new bool[HumanPlayerControlSets.Count + AIPlayerControlSets.Count];
                Planet p = null;
                for (int i = 0; i < Game.Instance.planets.Count; i++)
                {
                    p = Game.Instance.planets[i];
                    if (p.ControllingPlayer < 0)
                        continue;

                    // The first planet seen for a player sets its flag, and a second one triggers
                    // the prompt. For example, controllers 0, 3, 0 trigger on the third planet.
                    if (controllers[p.ControllingPlayer])
                    {
                        // Confirming calls StartGame. Cancelling passes null, so nothing more
                        // happens and the lobby stays open.
                        ConfirmPopup.Instance.Show(
                            Language.Current.GetValue("MultipleHomesT")
                            + "\n"
                            + Language.Current.GetValue("MultipleHomes1")
                            + "\n\n"
                            + Language.Current.GetValue("MultipleHomes2")
                            + Language.Current.GetValue("MultipleHomes3")
                            + Language.Current.GetValue("MultipleHomes4")
                            + Language.Current.GetValue("MultipleHomes5"),
                            delegate { StartGame(); },
                            null);
                        // Returning here keeps StartGame from also running directly below.
                        return;
                    }

                    controllers[p.ControllingPlayer] = true;
                }
            }

            StartGame();
        }
    }

    public void StartGame()
    {        
        // All start logic lives in the Game call; this method exists so both the direct path and
        // the confirmation popup use the same entry point.
        Game.Instance.StartGameFromLobby();
    }

    /// <summary>
    /// Moves the local view from the lobby into turn 1. It focuses the local player's first
    /// controlled planet, hides windows, sets turn counters and zoom, starts the game running and
    /// the AI loop, sends the turn start, and unfreezes the game loop last.
    /// </summary>
    public void BeginGameFromLobby()
    {
        int localPN = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
        List<Planet> planets = Game.Instance.planets;
        // Takes the first planet in list order controlled by the local player. If there is none,
        // the current planet is left unchanged.
        foreach ( Planet p in planets )
        {
            if ( p.ControllingPlayer == localPN )
            {
                Game.Instance.SetCurrentPlanet(p, false);
                break;
            }
        }
        Game.Instance.HideAllWindows();
        Game.Instance.SetViewportCenteredOnFriendlyUnits();
        Game.Instance.ShowGalaxyView = false;

        // The turn is forced to 1, so ProcessingTurn is 1, and 1 % 2 = 1 makes this not a
        // full-statistics turn.
        Game.Instance.Turn = 1;
        Game.Instance.ProcessingTurn = Game.Instance.Turn;
        Game.Instance.IsFullStatisticsAndColdStorageTurn = (Game.Instance.ProcessingTurn % 2) == 0;
        Game.Instance.ProcessCycle = 0;
        // The base cycles per turn come from the game's performance options.
        Game.Instance.CurrentCyclesPerTurn = Game.Instance.Options.Performance.BaseCyclesPerTurn;
        // The first zoom call targets StartingScenicZoom with Mat.Zero, and the second targets
        // Mat.One at the profile's ScenicZoomSpeed. Keep them in this order, because the second
        // call is the one issued last.
        Game.Instance.SetZoomWithSpeed(Game.Instance.StartingScenicZoom, true, true, Mat.Zero);
        Game.Instance.SetZoomWithSpeed(Mat.One, false, true, Game.Instance.GameSettings.ScenicZoomSpeed);
        Game.Instance.SetIsGameOver(false);
        Game.Instance.ShowScore = Game.Instance.GameSettings.ShowScoreByDefault;

        // The run status is set to Running before the AI loop is restarted and the turn-start
        // message is sent.
        Game.Instance.SetRunStatus(RunStatus.Running, false);

        // Unlike the client path, which passes true, the first argument here is false.
        AILoop.Instance.ClearAILoop(false, true, true);
        AILoop.Instance.EnsureAIRunning();        
        AILoop.Instance.SendAllQueuedAICommands(true);
        Game.Instance.SendTurnStarting(Game.Instance.Turn, true);
        Game.Instance.ResetLatency();

        DatabaseContent.Update(1);
        DatabaseContent.Update(2);
        DatabaseContent.Update(3);
        DatabaseContent.Update(4);

        //our turn will get sent out to the client as soon as we leave here
        Game.Instance.FreezeGameLoop = false;
    }

    //This is only called for clients.  It is invoked after server starts processing turn 1.
    public void BeginGameAfterFullSync()
    {
        int localPN = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
        List<Planet> planets = Game.Instance.planets;
        foreach ( Planet p in planets )
        {
            if ( p.PlayerHomePlanet == localPN )
            {
                Game.Instance.SetCurrentPlanet(p, false);
                break;
            }
        }

        // Each fallback runs only while LocalCurrentPlanetNonSim is still null, so the first rule
        // that succeeds wins.
        if ( Game.Instance.LocalCurrentPlanetNonSim == null )
        {
            foreach ( Planet p in planets )
            {
                if ( p.ControllingPlayer == localPN )
                {
                    Game.Instance.SetCurrentPlanet(p, false);
                    break;
                }
            }
        }
        
        if ( Game.Instance.LocalCurrentPlanetNonSim == null )
        {
            foreach ( Planet p in planets )
            {
                // Checks the units list at the local player's index on each planet and takes the
                // first planet where the list is non-empty.
                if ( p.PlayerUnits[localPN].Units.Count > 0 )
                {
                    Game.Instance.SetCurrentPlanet(p, false);
                    break;
                }
            }
        }

        if ( Game.Instance.LocalCurrentPlanetNonSim == null )
        {
            foreach ( Planet p in planets )
            {
                // The last fallback takes the first planet whose controller is on the local
                // player's team, as decided by Player.AreSameTeam.
                if ( Player.AreSameTeam(localPN, p.ControllingPlayer) )
                {
                    Game.Instance.SetCurrentPlanet(p, false);
                    break;
                }
            }
        }

        // Clients mark the lobby closed here. Turn is not reset; the value already in
        // Game.Instance.Turn is sent below.
        Game.Instance.InLobby = false;
        Game.Instance.SetViewportCenteredOnFriendlyUnits();
        Game.Instance.ShowGalaxyView = false;
        
        Game.Instance.SetZoomWithSpeed(Game.Instance.StartingScenicZoom, true, true, Mat.Zero);
        Game.Instance.SetZoomWithSpeed(Mat.One, false, true, Game.Instance.GameSettings.ScenicZoomSpeed);
        Game.Instance.SetIsGameOver(false);
        Game.Instance.ShowScore = Game.Instance.GameSettings.ShowScoreByDefault;
        // Resets the consecutive-turn counter, which the host path does not touch.
        Game.Instance.ConsecutiveTurnCount = 0;

        Game.Instance.SetRunStatus(RunStatus.Running, false);
        // The first argument is true here, unlike the false passed in BeginGameFromLobby.
        AILoop.Instance.ClearAILoop(true, true, true);
        AILoop.Instance.EnsureAIRunning();
        AILoop.Instance.SendAllQueuedAICommands(true);
        Game.Instance.SendTurnStarting(Game.Instance.Turn, true);
        Game.Instance.ResetLatency();
        
        DatabaseContent.Update(1);
        DatabaseContent.Update(2);
        DatabaseContent.Update(3);
        DatabaseContent.Update(4);

        //our turn will get sent out to the client as soon as we leave here
        Game.Instance.FreezeGameLoop = false;
    }

    /// <summary>
    /// Updates only the ready checkbox of a human slot. AI player numbers (8 and above) fall
    /// outside the &lt; 8 test and change nothing.
    /// </summary>
    public void UpdatePlayerReadinessFromData(int PlayerNumber)
    {
        Player player = Game.Instance.players[PlayerNumber];

        if (PlayerNumber < 8)
        {
            LobbyHumanPlayerControlSet control = HumanPlayerControlSets[PlayerNumber];
            control.PlayerIsReadyToggle.SetIsOn(player.IsReadyToStart);
        }
    }

    /// <summary>
    /// Copies one player's data into its slot's controls and sets which controls are visible and
    /// editable. Human numbers 0–7 use the human rows and 8–9 use AI rows at index PlayerNumber -
    /// 8. If the lobby is visible, readiness is cleared afterwards.
    /// </summary>
    public void UpdatePlayerDisplayFromData( int PlayerNumber )
    {
        Player player = Game.Instance.players[PlayerNumber];

        if (PlayerNumber < 8)
        {
            LobbyHumanPlayerControlSet control = HumanPlayerControlSets[PlayerNumber];

            // Raised before any control is set and lowered at the end of the method, so it covers
            // every selection change below.
            player.IsUpdatingFromData = true;

            control.RoleSelect.SetSelectedItem(HumanPlayerRoleData.Lookup[(int)player.HumanPlayerRole]);
            control.RoleSelect.SetSelectionToFirstItemIfCurrentlyNull();

            control.PlayerColorSelect.SetSelectedItem(player.Color);
            control.PlayerColorSelect.SetSelectionToFirstItemIfCurrentlyNull();
            // Unlike colour, the handicap has no first-item fallback.
            control.PlayerHandicapSelect.SetSelectedItem(player.HandicapInteger);

            // Player type chooses the layout. A human shows all controls but only the local player
            // can edit them. An open slot hides them all. A closed slot shows colour and handicap
            // only if it is reserved.
            switch ( player.Type )
            {
                case PlayerType.Player:
                    control.SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Open);
                    control.PlayerIsReadyToggle.IsVisible = true;
                    control.PlayerHandicapSelect.IsVisible = true;
                    control.RoleSelect.IsVisible = true;
                    control.PlayerColorSelect.IsVisible = true;

                    // Each of these four compares PlayerNumber with the local player number, so a
                    // row is editable only by the process it belongs to.
                    control.PlayerIsReadyToggle.IsEnabled = PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                    control.PlayerHandicapSelect.IsEnabled = PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);                    
                    control.RoleSelect.IsEnabled = PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                    control.PlayerColorSelect.IsEnabled = PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                    // The host can change any slot but its own: slot 0 is never editable, because
                    // the host always occupies it.
                    control.SlotStateSelect.IsEnabled = Game.Instance.IsGameHostNonSim && PlayerNumber > 0;
                    break;
                case PlayerType.Open:
                    control.SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Open);
                    control.PlayerIsReadyToggle.IsVisible = false;
                    control.PlayerHandicapSelect.IsVisible = false;
                    control.RoleSelect.IsVisible = false;
                    control.PlayerColorSelect.IsVisible = false;

                    control.PlayerIsReadyToggle.IsEnabled = false;
                    control.PlayerHandicapSelect.IsEnabled = false;
                    control.RoleSelect.IsEnabled = false;
                    control.PlayerColorSelect.IsEnabled = false;
                    control.SlotStateSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
                    break;
                case PlayerType.Closed:
                    // A reserved closed slot shows as Reserved and lets the host set its colour
                    // and handicap. Otherwise the slot shows as Closed with every per-player
                    // control hidden.
                    if (player.SlotIsReservedInLobby)
                    {
                        control.SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Reserved);
                        control.PlayerIsReadyToggle.IsVisible = false;
                        control.PlayerHandicapSelect.IsVisible = true;
                        control.RoleSelect.IsVisible = false;
                        control.PlayerColorSelect.IsVisible = true;

                        control.PlayerIsReadyToggle.IsEnabled = false;
                        control.PlayerHandicapSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
                        control.RoleSelect.IsEnabled = false;
                        control.PlayerColorSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
                        control.SlotStateSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
                    }
                    else
                    {
                        control.SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Closed);
                        control.PlayerIsReadyToggle.IsVisible = false;
                        control.PlayerHandicapSelect.IsVisible = false;
                        control.RoleSelect.IsVisible = false;
                        control.PlayerColorSelect.IsVisible = false;

                        control.PlayerIsReadyToggle.IsEnabled = false;
                        control.PlayerHandicapSelect.IsEnabled = false;
                        control.RoleSelect.IsEnabled = false;
                        control.PlayerColorSelect.IsEnabled = false;
                        control.SlotStateSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
                    }
                    break;
            }

            // Runs after the type switch and overrides it: for HelperOnly and FreeAgent roles,
            // handicap is hidden and disabled whatever the slot type set.
            switch (player.HumanPlayerRole)
            {
                case HumanPlayerRole.HelperOnly:
                case HumanPlayerRole.FreeAgent:
                    control.PlayerHandicapSelect.IsVisible = control.PlayerHandicapSelect.IsEnabled = false;
                    break;
            }
        }
        else
        {
            // For example, player 8 maps to AIPlayerControlSets[0].
            LobbyAIPlayerControlSet control = AIPlayerControlSets[PlayerNumber-8];
            player.IsUpdatingFromData = true;

            control.PlayerColorSelect.SetSelectedItem(player.Color);
            control.PlayerColorSelect.SetSelectionToFirstItemIfCurrentlyNull();
            control.PlayerHandicapSelect.SetSelectedItem(player.HandicapInteger);
            control.PlayerAIDifficultySelect.SetSelectedItem(player.AIDifficulty);

            // AITypes[0] is the primary type. A second entry fills the secondary picker, and
            // otherwise that picker is set to null.
            control.PlayerAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)player.AITypeData.AITypes[0]]);
            if (player.AITypeData.AITypes.Count > 1)
                control.PlayerSecondaryAITypeSelect.SetSelectedItem(AITypeData.Dictionary[(int)player.AITypeData.AITypes[1]]);
            else
                control.PlayerSecondaryAITypeSelect.SetSelectedItem(null);
            // Each hide flag from the player data switches its AI setting to
            // ShowNotAccessibleToggleOff; when the flag is false the setting is Normal.
            control.Accessibility_AIType = player.HideAITypeOnGalaxyStats ? LobbySettingAccessibility.ShowNotAccessibleToggleOff : LobbySettingAccessibility.Normal;
            control.Accessibility_AIDifficulty = player.HideAIDifficultyOnGalaxyStats ? LobbySettingAccessibility.ShowNotAccessibleToggleOff : LobbySettingAccessibility.Normal;
            control.Accessibility_AIHandicap = player.HideHandicapOnGalaxyStats ? LobbySettingAccessibility.ShowNotAccessibleToggleOff : LobbySettingAccessibility.Normal;

            control.PlayerAITypeSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
            control.PlayerSecondaryAITypeSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
            control.PlayerAIDifficultySelect.IsEnabled = Game.Instance.IsGameHostNonSim;
            control.PlayerColorSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
            control.PlayerHandicapSelect.IsEnabled = Game.Instance.IsGameHostNonSim;
        }

        // Any display update while the lobby is visible resets all readiness, on the host only
        // (see ClearPlayerReadiness).
        if (this.ShouldBeDrawnNextGUIFrame)
            this.ClearPlayerReadiness();

        player.IsUpdatingFromData = false;
    }

    /// <summary>
    /// Brings each human slot in line with the currently enabled expansions. A role that is no
    /// longer offered is replaced by Normal, and if the slot was not Open it is reopened in the
    /// data. Both pickers' item lists are then rebuilt with their selections kept, and each slot is
    /// pushed to the network and redrawn.
    /// </summary>
    public void DoEnabledExpansionsPossiblyChangedLogic()
    {
        foreach ( LobbyHumanPlayerControlSet control in HumanPlayerControlSets )
        {
            // A role not in the current list for enabled expansions is reset to Normal.
            if ( !HumanPlayerRoleData.ListForEnabledExpansionsWithoutNoneOption.Contains(control.RoleSelect.GetSelectedItem()) )
            {
                control.RoleSelect.SetSelectedItem(HumanPlayerRoleData.Lookup[(int)HumanPlayerRole.Normal]);
                // A non-Open slot with a removed role also has its player data cleared to an
                // unreserved Open slot with a Normal role, and its picker set to Open.
                if ( control.SlotStateSelect.GetSelectedItem() != LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Open )
                {
                    Player player = Game.Instance.players[control.PlayerNumber];
                    player.SlotIsReservedInLobby = false;
                    player.Type = PlayerType.Open;
                    player.HumanPlayerRole = HumanPlayerRole.Normal;
                    control.SlotStateSelect.SetSelectedItem(LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState.Open);
                }
            }

            // The selection is captured before SetItems and reapplied afterwards. If it is not
            // among the new items, the first item is used.
            HumanPlayerRoleData item = control.RoleSelect.GetSelectedItem();
            control.RoleSelect.SetItems(HumanPlayerRoleData.ListForEnabledExpansionsWithoutNoneOption);
            control.RoleSelect.SetSelectedItem(item);
            control.RoleSelect.SetSelectionToFirstItemIfCurrentlyNull();

            // The slot state is saved before the list is swapped for the one matching the
            // FactionFour setting, then restored the same way.
            LobbyHumanPlayerControlSet.LobbyHumanPlayerSlotState state = 
                control.SlotStateSelect.GetSelectedItem();

            if (!Game.Instance.Options.EnabledExpansions[(int)Expansion.FactionFour])
                control.SlotStateSelect.SetItems(LobbyHumanPlayerControlSet.SlotStateListWithout4thExpansion);
            else
                control.SlotStateSelect.SetItems(LobbyHumanPlayerControlSet.SlotStateListWith4thExpansion);                

            control.SlotStateSelect.SetSelectedItem(state);
            control.SlotStateSelect.SetSelectionToFirstItemIfCurrentlyNull();

            // Pushes the final control state into the player data and over the network before
            // refreshing this slot's display from that data.
            control.UseControlStateToUpdatePlayerStructureAndSendOverNetwork();
            this.UpdatePlayerDisplayFromData(control.PlayerNumber);
        }

        
    }
}
