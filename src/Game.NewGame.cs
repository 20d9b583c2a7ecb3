using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Game {
    #region clearing the game
    /// <summary>
    /// Empties the galaxy, the turn state and every AI logic. ResetPlayers also clears the players
    /// down to empty slots and the windows for a new game; the lobby keeps its players while it
    /// builds a new map. ResetOptions puts back the default options.
    /// </summary>
    public void ClearEntireGame( bool ResetPlayers, bool ResetOptions ) {
        this.planets.Clear();
        this.globalFgObjectsInternal.Clear();
        this.galaxyWideUnitTypeCountsForSpecialTypesOnly = new ZenmevelSparseLookup<ForegroundObjectType, int>();
        this.GlobalShipCount = 0;
        this.GlobalLastFGObjectNumber = 0;
        this.AggregateShipHash = 0;
        this.LocalCurrentPlanetNonSim = null;
        this.HoverPlanet = null;
        this.HoverPlanetPathNonSim.Clear();
        this.hoverPlanetPathDestination = null;
        this.lastPlanetPaths = null;
        this.PlanetCurrentlyBeingDragged = null;
        this.selectedObjs.Clear();
        this.objectWithCursorOver = null;
        this.buildingObject = null;
        this.InboundWaves.Clear();
        this.InboundWavesSorted.Clear();
        this.incomingWaveInfo.Clear();
        this.JournalEntries.Clear();
        this.LegacyJournalEntries.Clear();
        this.NextTurns.Clear();
        this.ServerCommands.Clear();
        this.requestedGameCommands.Clear();
        this.lastTurnStartingSent = -1;
        this.removingFG.Clear();
        this.removingOther.Clear();
        this.NextAIProtectingCoreAIGuardPostsSim.Clear();
        this.LastAIProtectingCoreAIGuardPostsSim.Clear();
        this.ClientReceivingData_tempParentToModuleFGNumberMappings.Clear();

        this.GameSecond = 0;
        this.Turn = 0;
        this.ProcessingTurn = 0;
        this.ProcessCycle = 0;
        this.ConsecutiveTurnCount = 0;
        this.GameSpeed = 0;
        this.AddedNetworkCycles = 0;
        this.NextServerGameSecond = 0;
        this.ServerNextGameSpeedOffset = 0;
        this.GameSecondCycleCountNonSim = 0;
        this.NonSimRealSecondsElapsedDuringGame = 0;
        this.IsGameOver = false;
        // A unit relative chart still fighting ends with its game.
        this.IsExportingUnitRelativeChart = false;
        this.HasGameOverMusicFinished = false;
        this.HasHadDesync = false;
        this.DisconnectedFromServer = false;
        this.WaitingOnNextTurn = false;
        this.IsPausing = false;
        this.GameRandomSim = null;
        this.LastGameSecondCheckedPerGameSecondEvents = -1;
        this.LastResourceGameSecondSim = -1;
        this.LastBarracksGameSecondSim = 0;
        this.LastBarracksPlanetIndexSim = -1;
        this.LastWaveInfoGameSecond = 0;
        this.LastPlanetPathsGameSecond = 0;
        this.LastCurrentPlanetShipTypesGameSecond = -1;
        this.CurrentAISyncCycleNonSim = 0;
        this.PutIntoColdStorageCycle = 0;
        // The budgets carry over from turn to turn, so every peer's game starts them afresh.
        PerformanceThrottling.Initialize();

        ThreatFleetLogic.Instance.PerformClearEntireGameLogic();
        HackingLogic.Instance.PerformClearEntireGameLogic();
        StrategicReservesLogic.Instance.PerformClearEntireGameLogic();
        CounterChampionDirtyTricksLogic.Instance.PerformClearEntireGameLogic();
        SpecialLogic_CoreGameShenanigans.Instance.PerformClearEntireGameLogic();
        OffroadScenarioLogic.Instance.PerformClearEntireGameLogic();
        AIPlotLogic_AstroTrains.Instance.PerformClearEntireGameLogic();
        AIPlotLogic_Shark.Instance.PerformClearEntireGameLogic();
        AIPlotLogic_Shark_B.Instance.PerformClearEntireGameLogic();
        AIPlotLogic_StandardHybrids.Instance.PerformClearEntireGameLogic();
        foreach ( AIMinorFactionData data in AIMinorFactionData.List )
            data.PerformClearEntireGameLogic();
        VoiceCommands.ResetAIVoiceHistory();

        if ( ResetPlayers ) {
            foreach ( Player player in this.players ) {
                player.Reset( true );
                // The last two slots are the AI players (the lobby's AI controls are for 8 and 9).
                if ( player.Number >= 8 )
                    player.Type = PlayerType.AI;
            }
            ZenmevelGUIManager.Instance.ReinitializeForNewGame();
        }
        if ( ResetOptions )
            this.Options = new CurrentOptions();
    }
    #endregion

    #region starting a game from the lobby
    /// <summary>
    /// Runs after StartGameFromLobby, one step per frame: the players, the AI homeworlds and the
    /// planets the AI holds, the starting units of every owned planet, the deposits and
    /// populations, and last the start itself. Returns false when done or failed.
    /// </summary>
    private bool ContinueStartingGameFromLobby() {
        if ( CurrentMultiStageProcess != MultiStageProcessType.StartGameFromLobby ) return false;
        try {
            switch ( CurrentMultiStageProcessStep ) {
                case 0:
                    FreezeGameLoop = true;
                    // The starting units already draw from the sim random; each turn reseeds it.
                    this.GameRandomSim = new MersenneTwister( this.MapRandomSeed );
                    this.CopyGameSetupFromCurrentOptionsToGameSettingsLastLobbyValues();
                    DatabaseContent.RecalculateCurrentBonusShipTypes();
                    this.Options.OriginalStartingHumanPlayers = 0;
                    foreach ( Player player in this.players ) {
                        if ( player.Type == PlayerType.AI )
                            player.InitializeAIType( true );
                        player.Reset( false );
                        if ( player.Type == PlayerType.Player )
                            this.Options.OriginalStartingHumanPlayers++;
                    }
                    // The planets the humans chose in the lobby are their homeworlds; a tutorial is
                    // played from planet 0 (TutorialStep.PrimaryPlanet).
                    if ( this.CurrentTutorial != null )
                        this.planets[0].SetControllingPlayer( this.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) );
                    // A human who may choose a homeworld and chose none takes the first free starting position.
                    foreach ( Player player in this.players ) {
                        if ( player.Type != PlayerType.Player || !player.GetMaySelectHomeworlds() || this.planets.Exists( p => p.ControllingPlayer == player.Number ) ) continue;
                        Planet home = this.planets.Find( p => p.IsValidStartingPosition && p.ControllingPlayer < 0 );
                        if ( home != null )
                            home.SetControllingPlayer( player.Number );
                    }
                    foreach ( Planet planet in this.planets ) {
                        if ( planet.ControllingPlayer < 0 || this.players[planet.ControllingPlayer].Type != PlayerType.Player ) continue;
                        planet.PlayerHomePlanet = planet.ControllingPlayer;
                        planet.WasOriginallyHomePlanet = true;
                    }
                    break;
                case 1:
                    this.SeedAIPlanets();
                    break;
                case 2:
                    foreach ( Planet planet in this.planets ) {
                        if ( planet.ControllingPlayer < 0 || this.players[planet.ControllingPlayer].Type != PlayerType.AI ) continue;
                        AIStartup.SetAITechLevel( planet.ControllingPlayer, planet, StartGameFromLobby_mapRandom );
                    }
                    foreach ( Planet planet in this.planets ) {
                        if ( planet.ControllingPlayer < 0 ) continue;
                        AIStartup.CreateStartingUnits( planet.ControllingPlayer, planet, StartGameFromLobby_mapRandom, this.CurrentTutorial != null,
                            this.CurrentTutorial != null && this.CurrentTutorial.InternalTutorialNumber == TutorialType.Intermediate );
                    }
                    break;
                case 3:
                    this.PopulateJunk( true, 1 );
                    AIStartup.PopulateCommandPosts( StartGameFromLobby_mapRandom );
                    for ( int stage = 1; stage <= 2; stage++ ) {
                        foreach ( Player player in this.players )
                            if ( player.Type == PlayerType.AI )
                                AIStartup.CheckCapturablePopulation( player, StartGameFromLobby_mapRandom, stage, GameVersion );
                    }
                    foreach ( Player player in this.players )
                        if ( player.Type == PlayerType.Player )
                            AIStartup.CheckPlayerPopulation( player, GameVersion );
                    break;
                default:
                    // Players on other processes get the whole galaxy.
                    bool hasRemotePlayers = false;
                    foreach ( Player player in this.players )
                        if ( player.Type == PlayerType.Player && player.Number != this.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ) )
                            hasRemotePlayers = true;
                    this.InLobby = false;
                    LobbyPlayer.Instance.BeginGameFromLobby();
                    // Sent after the host has begun turn 1, so the players begin the same turn. The
                    // host loads it too, so every peer begins from the same loaded state.
                    if ( hasRemotePlayers )
                        this.DoFullSync( true, false, -1, true );
                    return false;
            }
        } catch ( Exception e ) {
            FreezeGameLoop = false;
            Debug.Log( e.Message + "\n-----------------\n" + e.StackTrace );
            ShowModelessPopup( Language.Current.GetValue( "LoadFailedT" ), Language.Current.GetValue( "LoadFailed1" ) + "\n" + e );
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each AI player takes as home the free planet farthest from the homeworlds placed so far.
    /// Every other free planet goes to the AI whose home is nearest by links, and the planets next
    /// to an AI home are its core planets. In a tutorial the AI holds only its homes: the tutorial's
    /// first step puts the AI on the free planets it needs (TutorialStep).
    /// </summary>
    private void SeedAIPlanets() {
        List<Planet> homes = new List<Planet>();
        List<Player> aiPlayers = new List<Player>();
        foreach ( Planet planet in this.planets )
            if ( planet.WasOriginallyHomePlanet )
                homes.Add( planet );
        foreach ( Player player in this.players ) {
            if ( player.Type != PlayerType.AI ) continue;
            MapGenerator.FindDistancesFromOtherPlanetsNeutral( homes.ToArray() );
            Planet best = null;
            foreach ( Planet planet in this.planets ) {
                if ( planet.IsObstacle || planet.IsOffroad || planet.IsNomad || planet.ControllingPlayer >= 0 ) continue;
                if ( best == null || planet.DistanceFromOtherPlanet > best.DistanceFromOtherPlanet )
                    best = planet;
            }
            if ( best == null ) break;
            best.SetControllingPlayer( player.Number );
            best.PlayerHomePlanet = player.Number;
            best.WasOriginallyHomePlanet = true;
            best.AIStrengthLevel = 100;
            homes.Add( best );
            aiPlayers.Add( player );
        }
        if ( aiPlayers.Count == 0 || this.CurrentTutorial != null ) return;
        Dictionary<Planet, int> nearestDistance = new Dictionary<Planet, int>();
        Dictionary<Planet, Player> nearestAI = new Dictionary<Planet, Player>();
        foreach ( Player player in aiPlayers ) {
            foreach ( Planet home in homes )
                if ( home.PlayerHomePlanet == player.Number )
                    MapGenerator.FindDistancesFromOtherPlanetsNeutral( home );
            foreach ( Planet planet in this.planets ) {
                if ( planet.IsObstacle || planet.IsOffroad || planet.IsNomad || planet.WasOriginallyHomePlanet || planet.DistanceFromOtherPlanet < 0 ) continue;
                if ( nearestDistance.ContainsKey( planet ) && nearestDistance[planet] <= planet.DistanceFromOtherPlanet ) continue;
                nearestDistance[planet] = planet.DistanceFromOtherPlanet;
                nearestAI[planet] = player;
            }
        }
        foreach ( Planet planet in this.planets ) {
            if ( !nearestAI.ContainsKey( planet ) ) continue;
            planet.SetControllingPlayer( nearestAI[planet].Number );
            planet.IsCoreAIPlanet = nearestDistance[planet] == 1;
            planet.AIStrengthLevel = 100;
        }
    }

    /// <summary>
    /// The lobby opens next time with the setup of this game.
    /// </summary>
    public void CopyGameSetupFromCurrentOptionsToGameSettingsLastLobbyValues() {
        GameSettings settings = this.GameSettings;
        int planetCount = 0;
        // The lobby's count: the offroad and nomad planets are added to it by the map generator.
        foreach ( Planet planet in this.planets )
            if ( !planet.IsObstacle && !planet.IsOffroad && !planet.IsNomad )
                planetCount++;
        settings.LastNumberOfPlanets = planetCount;
        settings.LastMapSeed = this.MapRandomSeed;
        settings.LastMapStyle = this.Options.MapStyle;
        settings.LastCampaignType = this.Options.Campaign.Type;
        settings.LastShipDifficulty = this.Options.AvailableShips;
        settings.LastCombatStyle = this.Options.CurrentCombatStyle;
        settings.LastUnitCapScaleType = this.Options.UnitCapScale.Type;
        settings.LastPerformanceMode = this.Options.Performance.Mode;
        settings.LastFowType = this.Options.FowType;
        settings.LastHasCloaking = this.Options.HasCloaking;
        settings.LastHasHeavyDefense = this.Options.HasHeavyDefense;
        settings.LastHasMines = this.Options.HasMines;
        settings.LastHasParasites = this.Options.HasParasites;
        settings.LastHasStarships = this.Options.HasStarships;
        settings.LastHasTeleporting = this.Options.HasTeleporting;
        settings.LastHasTractorBeams = this.Options.HasTractorBeams;
        settings.LastHasTurrets = this.Options.HasTurrets;
        settings.LastHasCoreShieldGenerators = this.Options.HasCoreShieldGenerators;
        settings.LastHasSwallowers = this.Options.HasSwallowers;
        settings.LastHasFastDrones = this.Options.HasFastDrones;
        settings.LastHasDireGuardianLairs = this.Options.HasDireGuardianLairs;
        settings.LastEnableCheats = this.Options.EnableCheats;
        settings.LastShowsNonScoutedWormholeLinks = this.Options.ShowsNonScoutedWormholeLinks;
        settings.LastAutoAIProgressAmount = this.Options.AutoAIProgressAmount;
        settings.LastAutoAIProgressMinutes = this.Options.AutoAIProgressMinutes;
        settings.LastAIMods = (bool[])this.Options.AIMods.Clone();
        settings.LastAIMinorFactions = (int[])this.Options.AIMinorFactions.Clone();
        settings.LastFirstAIPlayerPlots = (int[])this.Options.FirstAIPlayerPlots.Clone();
        settings.LastSecondAIPlayerPlots = (int[])this.Options.SecondAIPlayerPlots.Clone();
        settings.LastAI1Type = new List<AIType>( this.players[8].AITypeData.AITypes );
        settings.LastAI1Difficulty = Configuration.ValidPlayerAIDifficulties.IndexOf( this.players[8].AIDifficulty );
        settings.LastAI1Color = this.players[8].Color;
        settings.LastAI1Handicap = this.players[8].HandicapInteger;
        settings.LastAI2Type = new List<AIType>( this.players[9].AITypeData.AITypes );
        settings.LastAI2Difficulty = Configuration.ValidPlayerAIDifficulties.IndexOf( this.players[9].AIDifficulty );
        settings.LastAI2Color = this.players[9].Color;
        settings.LastAI2Handicap = this.players[9].HandicapInteger;
        settings.SaveToDisk();
    }
    #endregion
}
