/// <summary>
/// Turns typed chat text into game actions: text starting with "cmd:" is a command, and any other
/// text is a cheat that works only when the EnableCheats option is on. CheckCheat runs on the local
/// process and checks the lowered text against localized strings. For a match it usually queues an
/// ExecuteCheat game command carrying the local player number, current planet number and the text,
/// and it reports what kind of input it saw. RunCheat does the actual work for the same text,
/// player number and planet, mostly by changing shared game options or player state or by queuing
/// ship creation through BuyShip or BuyShipMinorFaction. Those two helpers queue AIBuyShip commands
/// only on the host, so on any other process every spawn cheat does nothing.
/// </summary>
public class Cheats {
  
  /// <summary>
  /// Returns CheatType.Command or CheatType.Cheat when the text was accepted and acted on, and None
  /// in every other case. The caller can use None to treat the text as ordinary chat. Nothing is
  /// checked or sent when the local process is not viewing a planet.
  /// </summary>
  public static CheatType CheckCheat(string Text) {
    if (Game.Instance.LocalCurrentPlanetNonSim == null) return CheatType.None;
    
    // Lowering here means a "CMD:" prefix is caught by the check below. The lowered text is also
    // what gets packed into the command, so RunCheat sees the lowered form.
    Text = Text.ToLower();
    bool IsCommand = Text.StartsWith("cmd:");
    int planetNumber = Game.Instance.LocalCurrentPlanetNonSim.PlanetNumber;
    // The player number is read as whoever this process is logged in as. Every command queued
    // below is therefore attributed to the local player, not to any player named inside the text.
    int localPlayerNumber = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs );
    if (IsCommand) {
      // This list has to match the command branches in RunCheat. A command handled only there is
      // never sent from here, and a command listed only here falls through to the "Unrecognized
      // command" message over there. LogAILogicConcerningThisUnit is matched with StartsWith
      // because it carries a ",unitId" suffix.
      if (Text == Language.Current.GetValue("Cmd_ActivateExpansion1")
        || Text == Language.Current.GetValue("Cmd_ActivateExpansion2")
        || Text == Language.Current.GetValue("Cmd_ActivateExpansion3")
        || Text == Language.Current.GetValue("Cmd_ActivateExpansion4")
        || Text == Language.Current.GetValue("Cmd_ActivateExpansion5")
        || Text == Language.Current.GetValue("Cmd_ActivateExpansion6")
        || Text == Language.Current.GetValue("Cmd_AddPlotAvenger1")
        || Text == Language.Current.GetValue("Cmd_AddPlotAvenger2")
        || Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems1")
        || Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems2")
        || Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems3")
        || Text == Language.Current.GetValue("Cmd_ActivateSpirecraft1")
        || Text == Language.Current.GetValue("Cmd_ActivateSpirecraft2")
        || Text == Language.Current.GetValue("Cmd_ActivateSpirecraft3")
        || Text == Language.Current.GetValue("Cmd_ActivateCoreShieldGenerators")
        || Text == Language.Current.GetValue("Cmd_EnableCheats")
        || Text == Language.Current.GetValue("Cmd_CopyGameSetupToLobby")
        || Text == Language.Current.GetValue("Cmd_AllowDuplicateScenarios")
        || Text == Language.Current.GetValue("Cmd_AllowEnclavesDefendHomeworld")
        || Text == Language.Current.GetValue("Cmd_AllowEnclavesDefendNonHomeworld")
        || Text == Language.Current.GetValue("Cmd_AllowEnclavesAssistAttacks")
        || Text == Language.Current.GetValue("Cmd_AllowEnclavesAttackIndependently")
        || Text == Language.Current.GetValue("Cmd_DisallowEnclavesDefendHomeworld")
        || Text == Language.Current.GetValue("Cmd_DisallowEnclavesDefendNonHomeworld")
        || Text == Language.Current.GetValue("Cmd_DisallowEnclavesAssistAttacks")
        || Text == Language.Current.GetValue("Cmd_DisallowEnclavesAttackIndependently")
        || Text == Language.Current.GetValue("Cmd_LogStaticVariables")
        || Text == Language.Current.GetValue("Cmd_LogAILogicConcerningThisPlanet")
        || Text.StartsWith(Language.Current.GetValue("Cmd_LogAILogicConcerningThisUnit"))
        || Text == Language.Current.GetValue("Cmd_LogAILogicConcerningThreatTargetChoice")
        || Text == Language.Current.GetValue("Cmd_LogAICPUTime")
        || Text == Language.Current.GetValue("Cmd_LogAICommands")
        || Text == Language.Current.GetValue("Cmd_UntangleMap")
        || Text == Language.Current.GetValue("Cmd_StopUntangleMap")
        ) {
        // The command carries the full text, including any comma-separated arguments, so RunCheat
        // can parse them again on the side that runs it.
        GameCommand command = GameCommand.Create( GameCommandType.ExecuteCheat, false );
        command.Fill( localPlayerNumber, planetNumber, Text );
        Game.Instance.RequestGameCommand( command );
        return CheatType.Command;
      }

      // The HUD toggle never reaches RunCheat or the command queue. It flips a flag on this
      // process alone, so other processes in the game are not affected.
      if (Text == Language.Current.GetValue("Cmd_ToggleHud")) {
        Game.Instance.IsHUDEnabled = !Game.Instance.IsHUDEnabled;
        return CheatType.Command;
      }
    } else {
      
      
      // Cheat text typed while cheats are disabled comes back as None, so the caller cannot tell
      // it apart from ordinary chat.
      if (!Game.Instance.Options.EnableCheats) return CheatType.None;
      // The StartsWith entries (knowledge, AI progress, wave, specific type spawn) accept trailing
      // ",argument" parts that RunCheat parses. The rest must match exactly. The empty bodies
      // below only mark the text as accepted, and control then drops to the shared send after the
      // chain.
      if (Text.StartsWith(Language.Current.GetValue("Cheat_P10000Knowledge"))
        || Text == Language.Current.GetValue("Cheat_P100000Metal")
        || Text == Language.Current.GetValue("Cheat_IVBomberStarship")
        || Text == Language.Current.GetValue("Cheat_M100AIProgress")
        || Text.StartsWith(Language.Current.GetValue("Cheat_P100AIProgress"))
        || Text == Language.Current.GetValue("Cheat_NuclearMissiles")
        || Text == Language.Current.GetValue("Cheat_ArmoredMissiles")
        || Text == Language.Current.GetValue("Cheat_CoreLeeches")
        || Text == Language.Current.GetValue("Cheat_IVFighters")
        || Text == Language.Current.GetValue("Cheat_IVBombers")
        || Text == Language.Current.GetValue("Cheat_IVCruisers")
        || Text == Language.Current.GetValue("Cheat_CoreCruisers")
        || Text == Language.Current.GetValue("Cheat_ScoutAllPlanets")
        || Text == Language.Current.GetValue("Cheat_IIEngineers")
        || Text == Language.Current.GetValue("Cheat_IIReactors")
        || Text == Language.Current.GetValue("Cheat_NoShipCaps")
        || Text == Language.Current.GetValue("Cheat_NoParasitingCaps")
        || Text == Language.Current.GetValue("Cheat_AdvancedFat")
        || Text == Language.Current.GetValue("Cheat_CoreOfTheStar")
        || Text == Language.Current.GetValue("Cheat_ActivateTheOmega")
        || Text == Language.Current.GetValue("Cheat_Arena")
        || Text == Language.Current.GetValue("Cheat_SpawnAngryColonists")
        || Text == Language.Current.GetValue("Cheat_SpawnVagabonds")
        || Text == Language.Current.GetValue("Cheat_SpawnTheConners")
        || Text == Language.Current.GetValue("Cheat_ImmediatelySpawnCPA")
        || Text.StartsWith(Language.Current.GetValue("Cheat_ImmediatelySpawnWave"))
        || Text == Language.Current.GetValue("Cheat_ImmediatelySpawnMassiveCPA")
        || Text == Language.Current.GetValue("Cheat_ImmediatelySpawnMassiveWave")
        || Text == Language.Current.GetValue("Cheat_ForceNormalMarauderSpawn")
        || Text == Language.Current.GetValue("Cheat_ForceNormalResistanceSpawn")
        || Text == Language.Current.GetValue("Cheat_SpawnARS")
        || Text == Language.Current.GetValue("Cheat_SpawnMilitaryCommandStation")
        || Text == Language.Current.GetValue("Cheat_FogOfWarToCompleteVisibility")
        || Text == Language.Current.GetValue("Cheat_RevealHiddenAITypes")
        || Text == Language.Current.GetValue("Cheat_SpawnAll")
        || Text == Language.Current.GetValue("Cheat_GenocideEyes")
        || Text == Language.Current.GetValue("Cheat_GenocideCounterAttackPosts")
        || Text == Language.Current.GetValue("Cheat_TachyonPlanet")
        || Text == Language.Current.GetValue("Cheat_EMPPlanet")
        || Text == Language.Current.GetValue("Cheat_DestroyAllUnitsOnPlanet")
        || Text.StartsWith(Language.Current.GetValue("Cheat_SpawnSpecificFGType"))
        ) {
        //basic cheats
      }else if (Game.Instance.Options.EnabledExpansions[1]
          && (Text == Language.Current.GetValue("Cheat_BustedTeensy")
          || Text == Language.Current.GetValue("Cheat_Teensy")
          || Text == Language.Current.GetValue("Cheat_BustedOhm")
          || Text == Language.Current.GetValue("Cheat_Ohm")
          || Text == Language.Current.GetValue("Cheat_BustedShinra")
          || Text == Language.Current.GetValue("Cheat_Shinra")
          || Text == Language.Current.GetValue("Cheat_BustedCurse")
          || Text == Language.Current.GetValue("Cheat_Curse")
          || Text == Language.Current.GetValue("Cheat_BustedTroll")
          || Text == Language.Current.GetValue("Cheat_Troll")
          || Text == Language.Current.GetValue("Cheat_BustedAndTheHegemon")
          || Text == Language.Current.GetValue("Cheat_AndTheHegemon")
          || Text == Language.Current.GetValue("Cheat_BustedZombieBots")
          || Text == Language.Current.GetValue("Cheat_ZombieBots")
          || Text == Language.Current.GetValue("Cheat_GoGoTradePact")
          || Text == Language.Current.GetValue("Cheat_SpawnMiners")
          || Text == Language.Current.GetValue("Cheat_CallingMrMiles")
          || Text == Language.Current.GetValue("Cheat_InvokeUnicron")
          )
          ) {
        //expansion cheats
      }else if (Game.Instance.Options.EnabledExpansions[2]
          && (Text == Language.Current.GetValue("Cheat_ForceFriendlyEnclaveSpawn")
          )) {
        //expansion cheats
      }else if (Game.Instance.Options.EnabledExpansions[3]
          && (Text == Language.Current.GetValue("Cheat_SetTestingTimesFlagForFallenSpire")
          || Text == Language.Current.GetValue("Cheat_SpawnAsteroids")
          || Text == Language.Current.GetValue("Cheat_SpawnAllSpirecraft")
          || Text == Language.Current.GetValue("Cheat_SpawnImperialSpireVengeanceFleet")
          || Text == Language.Current.GetValue("Cheat_SpawnAllFallenSpireMilitaryVessels")
          )
          ) {
        //expansion cheats
      }else if (Game.Instance.Options.EnabledExpansions[4]
        && (Text == Language.Current.GetValue("Cheat_GainXP")
        || Text == Language.Current.GetValue("Cheat_GiveAllChampionUnlocks")
        || Text == Language.Current.GetValue("Cheat_GiveChampionManyLevels")
        || Text == Language.Current.GetValue("Cheat_AddDarkSpire")
        )) {
        //expansion cheats
      }else {
        // Reached for any cheat text not in the base list, and for expansion cheats whose
        // expansion flag is off. Filtering the expansion cheats here matters, because RunCheat
        // throws for a cheat that none of its enabled sections recognizes.
        return CheatType.None;
      }

      // This is the single send point for every accepted cheat from the branches above.
      GameCommand command = GameCommand.Create( GameCommandType.ExecuteCheat, false );
      command.Fill( localPlayerNumber, planetNumber, Text );
      Game.Instance.RequestGameCommand( command );
      return CheatType.Cheat;
    }
    // Reached only by "cmd:" text that matches neither the queued command list nor the HUD toggle.
    return CheatType.None;
  }

  //---------------------------------------------------------------------------
  public static void RunCheat( string Text, int PlayerNumber, Planet Planet ) {
    // Every branch below compares the text case-sensitively against the localized strings. The
    // player number indexes Game.Instance.players directly, and the planet is used without a null
    // check by most branches.
    Player player = Game.Instance.players[PlayerNumber];
    // Spawn spot defaults to (500, 500). It moves to the centre of the planet's orbital command
    // station when one exists and its owner is on the same team as the requesting player. Example:
    // on an enemy-held planet the default point is kept.
    ZenmevelPoint LocationToSpawnOnPerhaps = ZenmevelPoint.Create( 500, 500 );
    if ( Planet.OrbitalCommandStation != null &&
      Player.AreSameTeam( Planet.OrbitalCommandStation.UnitData.PlayerNumber, PlayerNumber) )
      LocationToSpawnOnPerhaps = Planet.OrbitalCommandStation.LocationCenter;

    // Unlike CheckCheat, nothing is lowered here, so the prefix check and the comparisons all work
    // on the text exactly as received.
    bool IsCommand = Text.StartsWith("cmd:");
    if (IsCommand) {
      #region Commands
      // Each expansion activation sets its flag and then runs the options' change logic. On the
      // host it also saves to Autosave_Conversion.sav under the local application data folder and
      // loads that same file straight back. The save must come before the load, so the reloaded
      // game includes the new flag.
      if (Text == Language.Current.GetValue("Cmd_ActivateExpansion1")) {
        Game.Instance.Options.EnabledExpansions[1] = true;
        Game.Instance.Options.DoOnEnabledExpansionsPossiblyChangedLogic();
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateExpansion2")) {
        Game.Instance.Options.EnabledExpansions[2] = true;
        Game.Instance.Options.DoOnEnabledExpansionsPossiblyChangedLogic();
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateExpansion3")) {
        Game.Instance.Options.EnabledExpansions[3] = true;
        Game.Instance.Options.DoOnEnabledExpansionsPossiblyChangedLogic();
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateExpansion4")) {
        Game.Instance.Options.EnabledExpansions[4] = true;
        Game.Instance.Options.DoOnEnabledExpansionsPossiblyChangedLogic();
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateExpansion5")) {
        Game.Instance.Options.EnabledExpansions[5] = true;
        Game.Instance.Options.DoOnEnabledExpansionsPossiblyChangedLogic();
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateExpansion6")) {
        Game.Instance.Options.EnabledExpansions[6] = true;
        Game.Instance.Options.DoOnEnabledExpansionsPossiblyChangedLogic();
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_AddPlotAvenger1")) {
        // The plot activations write 1 into slot 0 of the first or second AI player's plot array.
        // They then do the same host save-and-reload as the expansion commands, but without
        // calling the expansion change logic.
        Game.Instance.Options.FirstAIPlayerPlots[0] = 1;
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_AddPlotAvenger2")) {
        Game.Instance.Options.SecondAIPlayerPlots[0] = 1;
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems1")
          || Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems2")
          || Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems3")) {
        // These three variants need expansion 1 to be enabled. Without it a local message is shown
        // and nothing changes.
        if ( !Game.Instance.Options.EnabledExpansions[1] ) {
          ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("Cmd_ActivateMinorFactionExpansionNotEnabled"));
          return;
        }
        // The three variants exclude one another: if any of slots 12 to 14 is already 1 or more,
        // none is set. Example: after the first variant, the third is refused with the conflict
        // message.
        if (Game.Instance.Options.AIMinorFactions[12] >= 1
            || Game.Instance.Options.AIMinorFactions[13] >= 1
            || Game.Instance.Options.AIMinorFactions[14] >= 1
            ) {
          ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("Cmd_ActivateMinorFactionConflict"));
          return;
        }
        
        // Exactly one slot is set, chosen by which of the three strings matched, before the host
        // save and reload.
        if (Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems1"))
          Game.Instance.Options.AIMinorFactions[12] = 1;
        else if (Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems2"))
          Game.Instance.Options.AIMinorFactions[13] = 1;
        else if (Text == Language.Current.GetValue("Cmd_ActivateBrokenGolems3"))
          Game.Instance.Options.AIMinorFactions[14] = 1;

        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateSpirecraft1")
          || Text == Language.Current.GetValue("Cmd_ActivateSpirecraft2")
          || Text == Language.Current.GetValue("Cmd_ActivateSpirecraft3")) {
        // Same pattern as the variants above, but these need expansion 3 and use slots 15 to 17,
        // which exclude one another in the same way.
        if ( !Game.Instance.Options.EnabledExpansions[3] ) {
          ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("Cmd_ActivateMinorFactionExpansionNotEnabled"));
          return;
        }
        if (Game.Instance.Options.AIMinorFactions[15] >= 1
            || Game.Instance.Options.AIMinorFactions[16] >= 1
            || Game.Instance.Options.AIMinorFactions[17] >= 1
            ) {
          ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("Cmd_ActivateMinorFactionConflict"));
          return;
        }
        if (Text == Language.Current.GetValue("Cmd_ActivateSpirecraft1"))
          Game.Instance.Options.AIMinorFactions[15] = 1;
        else if (Text == Language.Current.GetValue("Cmd_ActivateSpirecraft2"))
          Game.Instance.Options.AIMinorFactions[16] = 1;
        else if (Text == Language.Current.GetValue("Cmd_ActivateSpirecraft3"))
          Game.Instance.Options.AIMinorFactions[17] = 1;

        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_ActivateCoreShieldGenerators")) {
        // Sets the option and then does the host save and reload, like the other setup-changing
        // commands.
        Game.Instance.Options.HasCoreShieldGenerators = true;
        if (Game.Instance.IsGameHostNonSim) {
          string autosaveFilePath = Configuration.GetLocalApplicationDataFolder() + "/Save/Autosave_Conversion.sav";
          Game.Instance.DoSaveGame(autosaveFilePath, true);
          Game.Instance.DoLoadGame(autosaveFilePath);
        }
      }else if (Text == Language.Current.GetValue("Cmd_EnableCheats")) {
        // Counts every entry in the players array whose type is Player. Cheats can be turned on
        // only when that count is 0 or 1; with 2 or more the conflict message is shown and the
        // option stays as it was.
        int humanPlayers = 0;
        for (int i = 0; i < Game.Instance.players.Length; i++) {
          if (Game.Instance.players[i].Type == PlayerType.Player) humanPlayers++;
        }
        if (humanPlayers > 1) {
          ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("Cmd_EnableCheatsConflict"));
          return;
        }
        Game.Instance.Options.EnableCheats = true;
      }else if (Text == Language.Current.GetValue("Cmd_AllowDuplicateScenarios")) {
        // The enclave commands below simply set or clear one permission on the shared enclave
        // logic instance. Unlike the setup commands above, they do no save and reload.
        OffroadScenarioLogic.Instance.AllowDuplicateScenarios = true;
      }else if (Text == Language.Current.GetValue("Cmd_AllowEnclavesDefendHomeworld")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToDefendHomeworld = true;
      }else if (Text == Language.Current.GetValue("Cmd_DisallowEnclavesDefendHomeworld")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToDefendHomeworld = false;
      }else if (Text == Language.Current.GetValue("Cmd_AllowEnclavesDefendNonHomeworld")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToDefendOtherPlanets = true;
      }else if (Text == Language.Current.GetValue("Cmd_DisallowEnclavesDefendNonHomeworld")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToDefendOtherPlanets = false;
      }else if (Text == Language.Current.GetValue("Cmd_AllowEnclavesAssistAttacks")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToAssistAttacks = true;
      }else if (Text == Language.Current.GetValue("Cmd_DisallowEnclavesAssistAttacks")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToAssistAttacks = false;
      }else if (Text == Language.Current.GetValue("Cmd_AllowEnclavesAttackIndependently")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToAttackIndependently = true;
      }else if (Text == Language.Current.GetValue("Cmd_DisallowEnclavesAttackIndependently")) {
        MinorFactionLogic_RoamingEnclaves.Instance.AllowedToAttackIndependently = false;
      }else if (Text == Language.Current.GetValue("Cmd_CopyGameSetupToLobby")) {
        // Copies the current game options into the values the lobby last used.
        Game.Instance.CopyGameSetupFromCurrentOptionsToGameSettingsLastLobbyValues();
      }else if (Text == Language.Current.GetValue("Cmd_LogStaticVariables")) {
        // Gathers static variable values into a builder and writes them to
        // StaticVariableValues.txt through Configuration's info file helper.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        ReflectionLogger.LogStaticVariableValuesToStringBuilder(stringBuilder);
        Configuration.WriteToInfoFile("StaticVariableValues.txt", stringBuilder.ToString());
      }else if (Text == Language.Current.GetValue("Cmd_LogAILogicConcerningThisPlanet")) {
        // This checks the viewing state of the process running the command, not the Planet
        // parameter. In galaxy view, or with no current planet, the value is -1.
        if ( Game.Instance.ShowGalaxyView || Game.Instance.LocalCurrentPlanetNonSim == null)
          AILoop.Debug_LogAILogicWaitsAgainstPlanetID = -1;
        else
          AILoop.Debug_LogAILogicWaitsAgainstPlanetID = Game.Instance.LocalCurrentPlanetNonSim.PlanetNumber;
      }else if (Text.StartsWith(Language.Current.GetValue("Cmd_LogAILogicConcerningThisUnit"))) {
        // Expects text of the form prefix,unitId. Example: prefix + ",1234" splits into two parts,
        // and " 1234" trimmed gives 1234. With no comma, or a part that is not a number, the value
        // becomes -1.
        string[] splits = Text.Split(',');
        if (splits.Length < 2) {
          AILoop.Debug_LogAILogicConcerningUnitID = -1;
          return;
        }
        try {
          AILoop.Debug_LogAILogicConcerningUnitID = System.Convert.ToInt32(splits[1].Trim());
        }catch(System.Exception) {
          AILoop.Debug_LogAILogicConcerningUnitID = -1;
        }
      }else if (Text == Language.Current.GetValue("Cmd_LogAILogicConcerningThreatTargetChoice")) {
        // Each of these three debug switches flips on every call, so sending the same command
        // twice restores the earlier state.
        AILoop.Debug_LogAIThreatTargetChoice = !AILoop.Debug_LogAIThreatTargetChoice;
      }else if (Text == Language.Current.GetValue("Cmd_LogAICPUTime")) {
        AILoop.Debug_LogAICPUTime = !AILoop.Debug_LogAICPUTime;
      }else if (Text == Language.Current.GetValue("Cmd_LogAICommands")) {
        AILoop.Debug_LogAICommands = !AILoop.Debug_LogAICommands;
      }else if (Text == Language.Current.GetValue("Cmd_UntangleMap")) {
        // The requesting player's number is passed on to the map untangling start. The stop
        // command takes no player.
        MapUntangling.StartUntanglingMap(PlayerNumber);
      }else if (Text == Language.Current.GetValue("Cmd_StopUntangleMap")) {
        MapUntangling.StopUntanglingMap();
      }else {
        // Reached by any "cmd:" text that no branch above matched.
        ZenmevelGUIManager.Instance.AddLocalMessage("Unrecognized command: " + Text);
      }
      #endregion
      //don't set HasUsedCheats true - all these were before that change
    } else {
      // Cheat text is ignored silently here when cheats are off, even if CheckCheat had queued it
      // earlier.
      if (!Game.Instance.Options.EnableCheats) return;
      // The used-cheats mark is set before the text is matched, so it stays set even when the text
      // turns out to be unrecognized and the method throws at the end.
      Game.Instance.Options.HasUsedCheats = true;
      // This flag is carried through the four expansion sections below. Each section runs only
      // while nothing has matched yet and its expansion is enabled. It sets the flag to true on
      // entry and back to false in its final else.
      bool matchedBaseCheat = true;

      #region Base Cheats
      // The exact match must be tested before the StartsWith branch. Otherwise the bare cheat
      // would enter the argument branch, split into one part, and change nothing.
      if (Text == Language.Current.GetValue("Cheat_P10000Knowledge")) {
        player.StoredKnowledge += 10000;
      }else if (Text.StartsWith(Language.Current.GetValue("Cheat_P10000Knowledge"))) {
        // Takes the form prefix,amount with exactly one comma. Example: ",75000" is clamped to
        // 50000 and ",-90000" to -50000. A part that is not a number throws, and the catch makes
        // the cheat do nothing.
        string[] splits = Text.Split(',');
        if (splits.Length == 2) {
          try {
            int knowledgeDelta = System.Convert.ToInt32(splits[1]);
            if (knowledgeDelta < -50000) knowledgeDelta = -50000;//there is no added safety here because this is a cheat
            else if (knowledgeDelta > 50000) knowledgeDelta = 50000;
            player.StoredKnowledge += knowledgeDelta;
          }catch(System.Exception) {
          }
        }
      }else if (Text == Language.Current.GetValue("Cheat_P100000Metal")) {
        player.StoredMetal += 100000;
      }else if (Text == Language.Current.GetValue("Cheat_IVBomberStarship")) {
        // BuyShip queues the spawn only on the host; on other processes this branch has no effect.
        BuyShip( ForegroundObjectType.BomberStarshipIV, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_M100AIProgress")) {
        // IncrementAIProgression is called on the Player type itself, not on the requesting
        // player, with the localized cheat description attached to the change.
        Player.IncrementAIProgression( -100, Language.Current.GetValue("AIPChangeDescription_Cheat") );
      }else if (Text == Language.Current.GetValue("Cheat_P100AIProgress")) {
        Player.IncrementAIProgression( 100, Language.Current.GetValue("AIPChangeDescription_Cheat") );
      }else if (Text.StartsWith(Language.Current.GetValue("Cheat_P100AIProgress"))) {
        // Same parsing as the knowledge cheat, but the delta is clamped to the range -2000 to
        // 2000. Example: ",5000" adds 2000.
        string[] splits = Text.Split(',');
        if (splits.Length == 2) {
          try {
            int progressDelta = System.Convert.ToInt32(splits[1]);
            if (progressDelta < -2000) progressDelta = -2000;//there is no added safety here because this is a cheat
            else if (progressDelta > 2000) progressDelta = 2000;
            Player.IncrementAIProgression( progressDelta, Language.Current.GetValue("AIPChangeDescription_Cheat") );
          }catch(System.Exception) {
          }
        }
      }else if (Text == Language.Current.GetValue("Cheat_NuclearMissiles")) {
        BuyShip( ForegroundObjectType.NuclearMissile, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        BuyShip( ForegroundObjectType.NuclearMissileII, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        BuyShip( ForegroundObjectType.NuclearMissileIII, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_ArmoredMissiles")) {
        // The counted spawns queue one AIBuyShip command per loop pass, all at the same spawn
        // spot: 5 armored missiles here, 50 of each unit below.
        for (int i = 0; i < 5; i++) BuyShip( ForegroundObjectType.ArmoredMissile, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_CoreLeeches")) {
        for (int i = 0; i < 50; i++) BuyShip( ForegroundObjectType.CoreLeech, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_IVFighters")) {
        for (int i = 0; i < 50; i++) BuyShip( ForegroundObjectType.FighterIV, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_IVBombers")) {
        for (int i = 0; i < 50; i++) BuyShip( ForegroundObjectType.BomberIV, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_IVCruisers")) {
        for (int i = 0; i < 50; i++) BuyShip( ForegroundObjectType.CruiserIV, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_CoreCruisers")) {
        for (int i = 0; i < 50; i++) BuyShip( ForegroundObjectType.CoreBattleCruiser, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_ScoutAllPlanets")) {
        // Every planet gets the current game second as its last scouted time, no matter who owns
        // it.
        Planet p;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ ) {
          p = Game.Instance.planets[i];
          p.LastScoutedGameSecond = Game.Instance.GameSecond;
        }
      }else if (Text == Language.Current.GetValue("Cheat_IIEngineers")) {
        for (int i = 0; i < 10; i++) BuyShip( ForegroundObjectType.EngineerDroneII, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_IIReactors")) {
        for (int i = 0; i < 10; i++) {
          // Which reactor type is spawned depends on the expansion 1 flag, checked again on every
          // pass of the loop.
          if (Game.Instance.Options.EnabledExpansions[1]) BuyShip( ForegroundObjectType.ZenithPowerGenerator, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          else BuyShip( ForegroundObjectType.EnergyCollector, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }
      }else if (Text == Language.Current.GetValue("Cheat_NoShipCaps")) {
        // This turns off the ship cap for the whole game, not only for the requesting player.
        Game.Instance.Options.UseShipCap = false;
      }else if (Text == Language.Current.GetValue("Cheat_NoParasitingCaps")) {
        Game.Instance.Options.ParasitesSkipShipCap = true;
      }else if (Text == Language.Current.GetValue("Cheat_AdvancedFat")) {
        BuyShip( ForegroundObjectType.AdvancedFactory, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        BuyShip( ForegroundObjectType.AdvancedStarshipConstructor, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_CoreOfTheStar")) {
        BuyShip( ForegroundObjectType.CoreStarship, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_ActivateTheOmega")) {
        BuyShip( ForegroundObjectType.OmegaDrive, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_Arena")) {
        player.IsOmnipotent = true;
        Game.Instance.Options.UseShipCap = false;
        // Researches every tech value from UnlockSensor up to, but not including, index 407, then
        // unlocks every bonus ship type for the requesting player. Every AI player is then made
        // omnipotent as well.
        for (TechType tech = TechType.UnlockSensor; (int)tech < 407; tech++) {
          player.ResearchTech(tech, true, false, false);
        }
        foreach (ShipType type in DatabaseContent.AllBonusShipTypes) {
          player.UnlockBonusShipType(type, false);
        }
        foreach (Player ply in Game.Instance.players) {
          if (ply.Type == PlayerType.AI) ply.IsOmnipotent = true;
        }
      }else if (Text == Language.Current.GetValue("Cheat_SpawnAngryColonists")) {
        // The minor faction slot is raised to 1 only when it is below 1, so a higher setting
        // already in place is kept. The player at index 8 then does the spawning.
        if (Game.Instance.Options.AIMinorFactions[2] < 1)
          Game.Instance.Options.AIMinorFactions[2] = 1;
        Game.Instance.players[8].SpawnRebelColony(Planet);
      }else if (Text == Language.Current.GetValue("Cheat_SpawnVagabonds")) {
        // count is passed both by ref and by value, so the callee gets a starting value of 100 and
        // may change the local copy.
        int count = 100;
        if (Game.Instance.Options.AIMinorFactions[0] < 1)
          Game.Instance.Options.AIMinorFactions[0] = 1;
        Game.Instance.players[8]
            .SpawnMarauders( Planet, ref count, count, 80000 );
      }else if (Text == Language.Current.GetValue("Cheat_SpawnTheConners")) {
        int count = 100;
        if (Game.Instance.Options.AIMinorFactions[1] < 1)
          Game.Instance.Options.AIMinorFactions[1] = 1;
        Game.Instance.players[8]
            .SpawnResistanceFighters( Planet, ref count, count, 80000 );
      }else if (Text == Language.Current.GetValue("Cheat_ImmediatelySpawnCPA")) {
        // Only sets a flag on the player at index 8. The spawn itself happens the next time that
        // player's check runs.
        Game.Instance.players[8].ForceCPAOnNextCheck = true;
      }else if (Text.StartsWith(Language.Current.GetValue("Cheat_ImmediatelySpawnWave"))) {
        // The force flag is set even when the arguments are missing or bad. Without exactly two
        // commas the earlier type, planet and amount fields are left as they were.
        Game.Instance.players[8].ForceWaveOnNextCheck = true;
        string[] splits = Text.Split(',');
        if (splits.Length == 3) {
          ForegroundObjectType type = ForegroundObjectType.None;
          int amount = -1;
          string typeString = splits[1].Trim();
          string amtString = splits[2].Trim();
          bool typeIsValid = false;
          bool amountIsValid = false;
          // "any" counts as a valid type and leaves it as None. Otherwise the name is parsed
          // ignoring case, and it must have a non-null entry in the unit types of the player at
          // index 8. A bad name, or an index outside the array, lands in the catch.
          if (typeString.Equals("any", System.StringComparison.InvariantCultureIgnoreCase)) {
            typeIsValid = true;
          } else {
            try {
              type = (ForegroundObjectType)System.Enum.Parse(typeof(ForegroundObjectType), typeString, true);
              ForegroundUnitType unitType = Game.Instance.players[8].UnitTypes[(int)type];
              if (unitType != null)
                typeIsValid = true;
            } catch(System.Exception) {
              typeIsValid = false;
            }
          }
          // The amount is parsed only after the type has been accepted. A bad amount makes the
          // whole request invalid.
          if (typeIsValid) {
            try { 
              amount = System.Convert.ToInt32(amtString);
              amountIsValid = true;
            }catch(System.Exception){
              amountIsValid = false;
            }
          }
          if (typeIsValid &
            amountIsValid
            ) {
            //have to set both sim and non-sim ones, due to gamecommands putting their non-sim bits onto the sim bits when processing so that non-sim player AI will know what's been ordered. And are checked for not being null.
            Game.Instance.players[8].ForceWaveFGObjectType = type;
            Game.Instance.players[8].ForceWavePlanetNumber = Game.Instance.players[PlayerNumber].SyncedLocalDataSim.PlanetNumber;
            Game.Instance.players[8].ForGameCommandProcessing_ForceWaveFGObjectType = type;
            Game.Instance.players[8].ForceWaveAmount = amount;
          }else{
            // A rejected type or amount clears all four fields to None or -1, so no stale target
            // from an earlier call stays in place.
            Game.Instance.players[8].ForceWaveFGObjectType = ForegroundObjectType.None;
            Game.Instance.players[8].ForceWavePlanetNumber = -1;
            Game.Instance.players[8].ForGameCommandProcessing_ForceWaveFGObjectType = ForegroundObjectType.None;
            Game.Instance.players[8].ForceWaveAmount = -1;
          }
        }
      }else if (Text == Language.Current.GetValue("Cheat_ImmediatelySpawnMassiveCPA")) {
        Game.Instance.players[8].ForceCPAOnNextCheck = true;
        Game.Instance.players[8].ForceMassiveCPA = true;
      }else if (Text == Language.Current.GetValue("Cheat_ImmediatelySpawnMassiveWave")) {
        Game.Instance.players[8].ForceWaveOnNextCheck = true;
        // Sets only the flag and an amount of 100. Any earlier type and planet fields are left
        // untouched.
        Game.Instance.players[8].ForceWaveAmount = 100;
      }else if (Text == Language.Current.GetValue("Cheat_ForceNormalMarauderSpawn")) {
        Game.Instance.players[8].ForceMarauderSpawnOnNextCheck = true;
      }else if (Text == Language.Current.GetValue("Cheat_ForceNormalResistanceSpawn")) {
        Game.Instance.players[8].ForceResistanceSpawnOnNextCheck = true;
      }else if (Text == Language.Current.GetValue("Cheat_SpawnARS")) {
        // Spawned for the player at index 8 instead of the requester.
        BuyShip( ForegroundObjectType.AdvancedResearchStation, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_SpawnMilitaryCommandStation")) {
        // Any planet with PlayerHomePlanet of 0 or more is refused with a buzz sound and nothing
        // changes.
        if (Planet.PlayerHomePlanet >= 0) {
          Game.Instance.PlaySound("Buzz", SoundType.Interface);
          return;
        }
        // An existing station is killed before the new one is queued, for any owner. The spawn
        // spot worked out at the top of the method still uses the old station's centre.
        if (Planet.OrbitalCommandStation != null) Planet.OrbitalCommandStation.Die( DeathCause.Cheat, null );
        BuyShip( ForegroundObjectType.MilitaryOrbitalCommandStationIII, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
      }else if (Text == Language.Current.GetValue("Cheat_FogOfWarToCompleteVisibility")) {
        Game.Instance.Options.FowType = FogOfWarType.None;
      }else if (Text == Language.Current.GetValue("Cheat_TachyonPlanet")) {
        Planet.HitPlanetWithTachyon( null, 60, true );//be nice
      }else if (Text == Language.Current.GetValue("Cheat_EMPPlanet")) {
        Planet.HitPlanetWithEMP( null, 60, false, true );//be nice
      }else if (Text == Language.Current.GetValue("Cheat_DestroyAllUnitsOnPlanet")) {
        // Kills every player unit and every cold storage unit on this planet, whatever their
        // owner.
        foreach (ForegroundObject fg in Planet.FgPlayerUnits) { 
          fg.Die( DeathCause.Cheat, null );
        }
        foreach (ForegroundObject fg in Planet.FgColdStorageUnits) { 
          fg.Die( DeathCause.Cheat, null );
        }
      }else if (Text == Language.Current.GetValue("Cheat_RevealHiddenAITypes")) {
        // Only players whose type is AI are initialized again; everyone else is skipped.
        for (int i = 0; i < Game.Instance.players.Length; i++) {
          if (Game.Instance.players[i].Type != PlayerType.AI) continue;
          Game.Instance.players[i].InitializeAIType(false);
        }
      }else if (Text == Language.Current.GetValue("Cheat_SpawnAll")) {
        ForegroundObject fgo;
        // Walks every object type index below ForegroundObjectType.Length. It skips types that are not player units,
        // types with no prototype, and types tied to an expansion that is not enabled. Expansion 0
        // is treated as always available.
        for (ForegroundObjectType fgObject = ForegroundObjectType.None; fgObject < ForegroundObjectType.Length; fgObject++) {
          if (!DatabaseContent.FgObjectIsPlayerUnit[(int)fgObject]) continue;
          fgo = DatabaseContent.FgPrototypes[(int)fgObject];
          if (fgo == null) continue;
          if (fgo.UnitData.Immutable.AssociatedExpansion != 0 && !Game.Instance.Options.EnabledExpansions[(int)fgo.UnitData.Immutable.AssociatedExpansion]) continue;
          // Each type that passes the filters is queued once, at the same spawn spot, for the
          // requesting player.
          BuyShip( fgObject, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }
      }else if (Text == Language.Current.GetValue("Cheat_GenocideEyes")) {
        int count = 0;
        // Objects already marked for removal or with no health are skipped, so the count reports
        // only units this call killed. The message is shown only when that count is above zero.
        foreach ( ForegroundObject fg in Game.Instance.globalFgObjectsInternal.Values ) {
          if (fg.UnitData.Immutable.AIEyeBehaviorType == AIEyeBehaviorType.None) continue;
          if (fg.ToBeRemoved || fg.Health <= 0) continue;
          fg.Die( DeathCause.Cheat, null );
          count++;
        }
        if (count > 0) ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue("CheatResponse_GenocideEyes"),count));
      }else if (Text == Language.Current.GetValue("Cheat_GenocideCounterAttackPosts")) {
        int count = 0;
        foreach ( ForegroundObject fgo in Game.Instance.globalFgObjectsInternal.Values ) {
          // The continue inside the switch moves on to the next object in the foreach. Types
          // outside the five guard post cases fall through the switch untouched.
          switch (fgo.UnitData.Immutable.Type) {
            case ForegroundObjectType.AIWarpCounterattackGuardPost:
            case ForegroundObjectType.AIWarpCounterattackGuardPostII:
            case ForegroundObjectType.AIWarpCounterattackGuardPostIII:
            case ForegroundObjectType.AIWarpCounterattackGuardPostIV:
            case ForegroundObjectType.AIWarpCounterattackGuardPostV:
              if (fgo.ToBeRemoved || fgo.Health <= 0) continue;
              fgo.Die( DeathCause.Cheat_KillAllCounterPost, null );
              count++;
              break;
          }
        }
        if (count > 0) ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue("CheatResponse_GenocideCounterAttackPosts"),count));
      }
      #endregion
      #region General sub functions
      else if (Text.StartsWith(Language.Current.GetValue("Cheat_SpawnSpecificFGType"))) {
        // Takes the form prefix,type,x,y[,amount[,player]]. Example: ",fighteriv,100,200,3" queues
        // three of that type at (100, 200) for the requester. An amount of zero or less queues
        // nothing, and any parse error drops the whole cheat in the catch.
        string[] splits = Text.Split(',');
        if (splits.Length >= 4) {
          try {
            ForegroundObjectType type = (ForegroundObjectType)System.Enum.Parse(typeof(ForegroundObjectType), splits[1], true);
            int x = int.Parse(splits[2]);
            int y = int.Parse(splits[3]);
            int amount = 1;
            if (splits.Length > 4)
              amount = int.Parse(splits[4]);
            int playerNumber = PlayerNumber;
            // A sixth part overrides the owner, so the units can be spawned for any player index.
            if (splits.Length > 5)
              playerNumber = int.Parse(splits[5]);

            for ( int i = 0; i < amount; i++)
              BuyShip( type, playerNumber, Planet.PlanetNumber, ZenmevelPoint.Create( x, y ) );
          }catch(System.Exception) {
            //probably you did something wrong
          }
        }
      }
      #endregion
      else {
        // Only text that reached this final else lets the expansion sections below try to match
        // it.
        matchedBaseCheat = false;
      }
      #region Expansion Cheats
      // Golem cheats need expansion 1. Each one queues a single unit of the matching golem or
      // broken golem type for the requester at the spawn spot.
      if (!matchedBaseCheat && Game.Instance.Options.EnabledExpansions[1]) {
        matchedBaseCheat = true;
        if (Text == Language.Current.GetValue("Cheat_BustedTeensy")) {
          BuyShip( ForegroundObjectType.BlackWidowGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_Teensy")) {
          BuyShip( ForegroundObjectType.BlackWidowGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_BustedOhm")) {
          BuyShip( ForegroundObjectType.ArmoredGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_Ohm")) {
          BuyShip( ForegroundObjectType.ArmoredGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_BustedShinra")) {
          BuyShip( ForegroundObjectType.ArtilleryGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_Shinra")) {
          BuyShip( ForegroundObjectType.ArtilleryGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_BustedCurse")) {
          BuyShip( ForegroundObjectType.CursedGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_Curse")) {
          BuyShip( ForegroundObjectType.CursedGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_BustedTroll")) {
          BuyShip( ForegroundObjectType.RegeneratorGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_Troll")) {
          BuyShip( ForegroundObjectType.RegeneratorGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_BustedAndTheHegemon")) {
          BuyShip( ForegroundObjectType.HiveGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_AndTheHegemon")) {
          BuyShip( ForegroundObjectType.HiveGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_BustedZombieBots")) {
          BuyShip( ForegroundObjectType.BotnetGolemBroken, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_ZombieBots")) {
          BuyShip( ForegroundObjectType.BotnetGolem, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_GoGoTradePact")) {
          // Each minor faction cheat first raises its faction slot to 1 when it is below 1, then
          // spawns. Owners differ between branches: the player at index 8 here, index 0 for the
          // next two.
          if (Game.Instance.Options.AIMinorFactions[3] < 1)
            Game.Instance.Options.AIMinorFactions[3] = 1;
          BuyShipMinorFaction( ForegroundObjectType.ZenithTradeShip, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_SpawnMiners")) {
          if (Game.Instance.Options.AIMinorFactions[4] < 1)
            Game.Instance.Options.AIMinorFactions[4] = 1;
          Game.Instance.players[8].SpawnMiningGolem(Planet);
        }else if (Text == Language.Current.GetValue("Cheat_CallingMrMiles")) {
          if (Game.Instance.Options.AIMinorFactions[5] < 1)
            Game.Instance.Options.AIMinorFactions[5] = 1;
          BuyShipMinorFaction( ForegroundObjectType.DysonSphereGolem, 0, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_InvokeUnicron")) {
          if (Game.Instance.Options.AIMinorFactions[6] < 1)
            Game.Instance.Options.AIMinorFactions[6] = 1;
          BuyShipMinorFaction( ForegroundObjectType.DevourerGolem, 0, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else {
          matchedBaseCheat = false;
        }
      }
      #endregion
      #region Expansion Cheats
      if (!matchedBaseCheat && Game.Instance.Options.EnabledExpansions[2]) {
        matchedBaseCheat = true;
        // Only sets the next-check flag on the player at index 8.
        if (Text == Language.Current.GetValue("Cheat_ForceFriendlyEnclaveSpawn")) {
          Game.Instance.players[8].ForceRoamingEnclaveSpawnOnNextCheck = true;
        }else {
          matchedBaseCheat = false;
        }
      }
      #endregion
      #region Expansion Cheats
      if (!matchedBaseCheat && Game.Instance.Options.EnabledExpansions[3]) {
        matchedBaseCheat = true;
        if (Text == Language.Current.GetValue("Cheat_SetTestingTimesFlagForFallenSpire")) {
          // Each call flips this timing flag, so a second use restores the earlier setting.
          SpecialLogic_FallenSpire.Instance.UseTestTimingValues = !SpecialLogic_FallenSpire.Instance.UseTestTimingValues;
        }else if (Text == Language.Current.GetValue("Cheat_SpawnAsteroids")) {
          // All six asteroid types are queued for the player at index 8, at the same spawn spot.
          BuyShip( ForegroundObjectType.Adamantite, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.Titanite, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.Ebonite, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.Xampite, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.Pysite, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.Reptite, 8, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_SpawnAllSpirecraft")) {
          ForegroundObject fgo;
          // Same walk as the spawn-all cheat, but it keeps only prototypes marked as spirecraft
          // and does not check expansion flags.
          for (ForegroundObjectType fgObject = ForegroundObjectType.None; fgObject < ForegroundObjectType.Length; fgObject++) {
            if (!DatabaseContent.FgObjectIsPlayerUnit[(int)fgObject]) continue;
            fgo = DatabaseContent.FgPrototypes[(int)fgObject];
            if (fgo == null) continue;
            if (!fgo.UnitData.Immutable.IsSpirecraft) continue;
            BuyShip( fgObject, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          }
        }else if (Text == Language.Current.GetValue("Cheat_SpawnAllFallenSpireMilitaryVessels")) {
          BuyShip( ForegroundObjectType.SpireCruiser, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.SpireHeavyBeamFrigate, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.SpireDestroyer, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.SpireBattleship, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.SpireDreadnought, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
          BuyShip( ForegroundObjectType.SpireSuperDreadnought, PlayerNumber, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else if (Text == Language.Current.GetValue("Cheat_SpawnImperialSpireVengeanceFleet")) {
          // The target comes from the human home command station lookup, not from the Planet
          // parameter or the requesting player.
          SpecialLogic_FallenSpire.Instance.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireSuperDreadnought, EventAttackLogic.Instance.GetHumanHomeCommandStation(), -1);
        }
        else {
          matchedBaseCheat = false;
        }
      }
      #endregion
      #region Expansion Cheats
      if (!matchedBaseCheat && Game.Instance.Options.EnabledExpansions[4]) {
        matchedBaseCheat = true;
        if (Text == Language.Current.GetValue("Cheat_GainXP")) {
          Player p;
          // Gives 1000 experience to every player for which GetShouldReceiveExperiencePoints is
          // true, not only to the requester.
          for ( int i = 0; i < Game.Instance.players.Length; i++ ) {
            p = Game.Instance.players[i];
            if (!p.GetShouldReceiveExperiencePoints()) continue;
            p.GainExperience(1000);
          }
        }else if (Text == Language.Current.GetValue("Cheat_GiveAllChampionUnlocks")) {
          // The static debug flag is saved, forced on for the reward call, and then set back to
          // the saved value after the call returns.
          bool oldValue = OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING;
          OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING = true;
          OffroadScenarioLogic.GiveSuccessRewards(OffroadScenarioType.HumanMinersVsHumanMarauders, 1, 1, 1, Mat.One, true, true, true, true );
          OffroadScenarioLogic.DEBUG_GIVE_EVERYTHING = oldValue;
        }else if (Text == Language.Current.GetValue("Cheat_GiveChampionManyLevels")) {
          Player p;
          for (int i = 0; i < Game.Instance.players.Length; i++) {
            p = Game.Instance.players[i];
            if (!p.GetShouldReceiveExperiencePoints()) continue;
            // Same filter as the cheat above, but with 10,000,000 experience per player.
            p.GainExperience(10000000);
          }
        } else if (Text == Language.Current.GetValue("Cheat_AddDarkSpire")) {
          // The slot is written only when it is below 1, so an existing value of 1 or more is
          // kept.
          if (Game.Instance.Options.AIMinorFactions[21] < 1)
            Game.Instance.Options.AIMinorFactions[21] = 4;//start at 'spires'
          BuyShipMinorFaction( ForegroundObjectType.DarkSpireVengeanceSpawner, 0, Planet.PlanetNumber, LocationToSpawnOnPerhaps );
        }else {
          matchedBaseCheat = false;
        }
      }
      #endregion

      // Reached when the base list and every enabled expansion section left the flag false. This
      // includes expansion cheats whose expansion is off, which CheckCheat normally filters out.
      if ( !matchedBaseCheat ) throw new System.Exception("Unrecognized cheat: " + Text );
    }
  }

  //---------------------------------------------------------------------------

  public static void BuyShip( ForegroundObjectType BuyType, int PlayerNumber, int PlanetNumber, ZenmevelPoint PlacementLocation ) {
    // Returns without doing anything on non-host processes, so only the host queues the AIBuyShip
    // command. Callers on other processes get no error.
    if (!Game.Instance.IsGameHostNonSim) return;
    GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
    command.Fill( -1, (int)BuyType, PlayerNumber, PlanetNumber, PlacementLocation.X, PlacementLocation.Y, -33 );//cheat mode, and default is to just create it at that spot
    Game.Instance.RequestGameCommand( command );
  }
  /// <summary>
  /// Same as the overload above, except the caller chooses the last fill value instead of the fixed
  /// -33.
  /// </summary>
  public static void BuyShip( ForegroundObjectType BuyType, int PlayerNumber, int PlanetNumber, ZenmevelPoint PlacementLocation, int ExtraCommand ) {
    if (!Game.Instance.IsGameHostNonSim) return;
    GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
    command.Fill( -1, (int)BuyType, PlayerNumber, PlanetNumber, PlacementLocation.X, PlacementLocation.Y, ExtraCommand );//cheat mode, extra command
    Game.Instance.RequestGameCommand( command );
  }
  public static void BuyShipMinorFaction( ForegroundObjectType BuyType, int PlayerNumber, int PlanetNumber, ZenmevelPoint PlacementLocation ) {
    // Same host-only rule as BuyShip, but the last fill value is -97.
    if (!Game.Instance.IsGameHostNonSim) return;
    GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
    //cheat mode, and MinorFaction is "just create it at that spot". Also true to owner, use this because minor factions are too complex to just grab it from a town or a standard AI; op cost will match.
    command.Fill( -1, (int)BuyType, PlayerNumber, PlanetNumber, PlacementLocation.X, PlacementLocation.Y, -97 );
    Game.Instance.RequestGameCommand( command );
  }
}
