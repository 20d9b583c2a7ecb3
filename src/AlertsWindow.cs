using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AlertsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private so no other instance can be made.
    /// </summary>
    public static AlertsWindow Instance = new AlertsWindow();
    public static Color GENERAL_LOW_PRIORITY_MESSAGE = ColorMath.LightestGray;
    public static Color HARMLESS_TEXT_MESSAGE = ColorMath.LightGreen;
    public static Color THREATENING_ENEMY_SHIPS_GLOBAL = ColorMath.LightViolet;
    public static Color ALLIED_ENEMY_SHIPS_GLOBAL = ColorMath.LightSkyBlue;
    public static Color HOME_COMMAND_STATION_ATTACKED = ColorMath.Red;
    public static Color OTHER_COMMAND_STATION_ATTACKED = ColorMath.LightRed;
    public static Color PRESENCE_ALERTS = ColorMath.IndianRed;
    public static Color WARP_ME = ColorMath.Orange;
    public static Color WARP_ALLY_OR_NEUTRAL = ColorMath.Yellow;
    public static Color INSTA_KILLS = ColorMath.OrangeRed;

    private ZenmevelButtonSet<IncomingWaveInfo> buttonSet = null;
    /// <summary>
    /// Width history for the last 12 game seconds, newest at index 0. SubclassPreRender uses it to
    /// keep the panel from shrinking too quickly.
    /// </summary>
    private int[] lastMaxWidths = new int[12];
    private int lastMaxWidthGameSecond = 0;

    private AlertsWindow(): base( WindowOrderTier.Bottom )
    {
        IsPaletteStyleWindow = true; 
        AllowsDragging = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }
    protected override void SubclassInit()
    {
        this.buttonSet = this.AddButtonSet<IncomingWaveInfo>( 300, 200, 16, null, delegate(IncomingWaveInfo ClickedItem, bool IsDoubleClick)
        {
            // A click that arrives with no game or no list does nothing.
            if ( Game.Instance == null || Game.Instance.incomingWaveInfo == null )
                return;

            if ( ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Left )
            {
                // A custom click action takes priority over jumping to the planet. Left and right
                // clicks differ only in the last argument passed to SetPlanet.
                if ( ClickedItem.ClickDelegate != null )
                    ClickedItem.ClickDelegate();
                else if (ClickedItem.Planet != null)
                    Game.Instance.SetPlanet( ClickedItem.Planet, false, true );
            }
            else if ( ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() == ClickType.Right )
            {
                if ( ClickedItem.ClickDelegate != null )
                    ClickedItem.ClickDelegate();
                else if (ClickedItem.Planet != null)
                    Game.Instance.SetPlanet(ClickedItem.Planet, false, false);
            }

        }, delegate(IncomingWaveInfo ItemToDisplay)
        {
            ZenmevelGUIContent returnValue = ZenmevelGUIContent.GetNextFree();
            returnValue.Text = ItemToDisplay.Message;
            returnValue.TextFont = ItemToDisplay.MessageFont;
            returnValue.TextMainColor = ItemToDisplay.MessageColor;
            return returnValue;
        });

        this.buttonSet.SetItemMouseoverDelegate(delegate(IncomingWaveInfo Item)
        {
            if (Item.MouseoverDelegate != null)
                Item.MouseoverDelegate();
            // Mouseover shows unit details only for alerts tied to a single ship type.
            if (Item.WaveSingleFleetShipType == ForegroundObjectType.None)
                return;

            BuyTypeDetailWindow.Instance.Show(DatabaseContent.FgPrototypes[(int)Item.WaveSingleFleetShipType].UnitData, true);
        });
        this.buttonSet.AlwaysShowScrollbar = false;
        this.buttonSet.CenterTextHorizontally = false;
        this.buttonSet.SetGetGUIStyleForItemDelegate(delegate(IncomingWaveInfo a)
        {
            return MainCameraLogic.Instance.CurrentSkin.customStyles[1];
        });
        this.SetFromControls();
    }
    public override void PerformPreGUILogic()
    {
        if ( Game.Instance == null || 
            Game.Instance.InLobby || 
            Game.Instance.IsExportingUnitRelativeChart || 
            Game.Instance.RunStatus == RunStatus.GameStart || 
            ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() )
        {
            // Hide the panel whenever there is no running game, or another window suppresses the
            // game HUD.
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        // In galaxy view, a panel that is already hidden stays hidden. A visible panel keeps
        // rebuilding, so it can still hide itself once the list empties.
        if ( Game.Instance.ShowGalaxyView && ! this.ShouldBeDrawnNextGUIFrame)
            return;

        // The list is created on demand because both the rebuild and SubclassPreRender read it
        // without null checks.
        if ( Game.Instance.incomingWaveInfo == null )
            Game.Instance.incomingWaveInfo = new List<IncomingWaveInfo>();
        // Rebuild the whole list at most once per game second. GUI frames in between reuse the
        // list built earlier, so per-second counters and text stay stable between rebuilds.
        if ( Game.Instance.LastWaveInfoGameSecond < Game.Instance.GameSecond )
        {
            Game.Instance.LastWaveInfoGameSecond = Game.Instance.GameSecond;
            // Everything below refills the list from scratch, so each alert source must add its
            // entries on every rebuild or they disappear.
            Game.Instance.incomingWaveInfo.Clear();
            if ( Game.Instance.IsTrialModeEffective )
            {
                int remainingSeconds = Game.Instance.Options.Campaign.MaxTrialTime - Game.Instance.GameSecond;
                // Clamp at zero so the timer never shows a negative time once the limit has
                // passed.
                if ( remainingSeconds < 0 )
                    remainingSeconds = 0;

                Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Current.GetValue("TrialRemaining") + " " + Configuration.ToMinutesString( remainingSeconds ),
                    GENERAL_LOW_PRIORITY_MESSAGE, Game.Instance.LocalCurrentPlanetNonSim ) );
            }
            if ( Game.Instance.Options.Campaign.IsDefender )
            {
                int remainingSeconds = Game.Instance.Options.Campaign.MaxGameSecond - Game.Instance.GameSecond;
                if ( remainingSeconds < 0 )
                    remainingSeconds = 0;

                Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Current.GetValue("DefendRemaining") + " " + Configuration.ToMinutesString( remainingSeconds ),
                    GENERAL_LOW_PRIORITY_MESSAGE, Game.Instance.LocalCurrentPlanetNonSim ) );
            }
            // The loop covers player slots 0 to 7 only. Human players other than the one this
            // process shows the UI for are skipped; every other slot is still checked for hero
            // ships.
            for ( int i = 0; i < 8; i++ )
            {
                Player humanPlayer = Game.Instance.players[i];
                if ( humanPlayer.Type == PlayerType.Player && humanPlayer != Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) )
                    continue;
                if ( humanPlayer.HumanHeroShips.Count > 0 )
                {
                    int unlockPointsAvailable = humanPlayer.GetAvailableModuleUnlockPoints();
                    if ( unlockPointsAvailable > 0 )
                    {
                        // Capture the player in a local so the click delegate acts on this player,
                        // not on a later loop value.
                        Player localPlayerForDelegate = humanPlayer;
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue("HeroHasAdvancedToLevelAndHasUnlockPointsToSpend"), humanPlayer.Name, humanPlayer.ExperienceLevel, unlockPointsAvailable ),
                            HARMLESS_TEXT_MESSAGE,
                            delegate()
                        {
                            // Check again at click time, because the hero may be gone by the time
                            // the stale alert is clicked.
                            if ( localPlayerForDelegate.HumanHeroShips.Count <= 0 )
                                return;

                            Game.Instance.SetUserInterfaceLocalPlayerNumber( localPlayerForDelegate.Number, false );
                            PerPlayerControlsWindow.Instance.ShowChampionUnlocks( localPlayerForDelegate.HumanHeroShips );
                        } ) );
                    }
                }
                bool hasActiveBuildQueue = false;
                Planet activeBuildQueuePlanet = null;
                for ( int heroIndex = 0; heroIndex < humanPlayer.HumanHeroShips.Count; heroIndex++ )
                {
                    ForegroundObject hero = humanPlayer.HumanHeroShips[heroIndex];
                    if ( hero.BuyQueue == null )
                        continue;
                    bool iAmBuildAssisting = false;
                    if ( hero.AssistingObjects != null )
                    {
                        for ( int ao = 0; ao < hero.AssistingObjects.Count; ao++ )
                        {
                            ForegroundObject assistee = hero.AssistingObjects[ao];
                            // A hero counts as build-assisting only if one of the objects it
                            // assists has a positive boost rate. Such heroes are skipped, so their
                            // own queue does not raise the alert.
                            if ( assistee.UnitData.Immutable.BuildAssistBoostRate <= Mat.Zero )
                                continue;
                            iAmBuildAssisting = true;
                            break;
                        }
                    }
                    if ( iAmBuildAssisting )
                        continue;

                    for ( int bqi = 0; bqi < hero.BuyQueue.Count; bqi++ )
                    {
                        BuyQueueItem bqItem = hero.BuyQueue[bqi];
                        // A queued item only counts if the hero has an attachment point that can
                        // mount it; -1 means none can.
                        if ( hero.GetIndexOfLowestPriorityAttachmentPointCapableOfMounting( bqItem.TypeToBuild ) == -1 )
                            continue;
                        hasActiveBuildQueue = true;
                        activeBuildQueuePlanet = hero.CurrentPlanet;
                        break;
                    }
                    // One active queue is enough for the player's alert; the first one found sets
                    // the planet to jump to.
                    if ( hasActiveBuildQueue )
                        break;
                }
                if ( hasActiveBuildQueue )
                {
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue("ChampionBuildQueueActive"), humanPlayer.Name ),
                            HARMLESS_TEXT_MESSAGE, activeBuildQueuePlanet ) );
                }
            }
            Player localPlayer = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
            if ( Game.Instance.LocalCurrentPlanetNonSim != null )
            {
                if ( Game.Instance.LocalCurrentPlanetNonSim.HumanCommandStationDeathRebuildStalledUntil > Game.Instance.GameSecond )
                {
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( 
                        string.Format( Language.Current.GetValue("HumanCommandStationsOnThisPlanetMayNotSelfBuildForXSeconds"), 
                            Game.Instance.LocalCurrentPlanetNonSim.HumanCommandStationDeathRebuildStalledUntil - Game.Instance.GameSecond ),
                            THREATENING_ENEMY_SHIPS_GLOBAL,
                            Game.Instance.LocalCurrentPlanetNonSim ) );
                }
                // Walks every hacker type from KnowledgeHacker up to, but not including,
                // LastHackerType. Each one builds its own localization key.
                for ( HackerType ht = HackerType.KnowledgeHacker; ht < HackerType.LastHackerType; ht++ )
                {
                    if ( !Game.Instance.LocalCurrentPlanetNonSim.GetIsHackingDebuffActive( ht ) )
                        continue;

                    int secondsLeft = Game.Instance.LocalCurrentPlanetNonSim.GetSecondsLeftOnHackingDebuff( ht );
                    // A negative remaining time is not shown even if the debuff reports itself
                    // active.
                    if ( secondsLeft < 0 )
                        continue;

                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( 
                        string.Format( Language.Current.GetValue("HackingType_" + ht + "_PlanetDebuffTimeRemaining"), Configuration.ToMinutesString( secondsLeft ) ),
                        HARMLESS_TEXT_MESSAGE,
                        Game.Instance.LocalCurrentPlanetNonSim ) );
                    
                }
            }

            for ( int i = 0; i < InGameStatsWindow.Instance.JournalEntriesNotViewedYet.Count; i++ )
            {
                // Copy into a local so each delegate opens its own journal entry.
                JournalEntry entryForDelegate = InGameStatsWindow.Instance.JournalEntriesNotViewedYet[i];
                Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo(
                    Language.Current.GetValue("NewJournal") + ": " + entryForDelegate.GetJournalShortTitle() + " (" + Language.Current.GetValue("ClickToRead") + ")",
                    HARMLESS_TEXT_MESSAGE,
                    delegate()
                    {
                        InGameStatsWindow.Instance.ShowJournal( entryForDelegate );
                    } ) );
            }

            for ( int i = 0; i < AIMinorFactionData.List.Count; i++ )
            {
                AIMinorFactionData thisMinorFaction = AIMinorFactionData.List[i];
                // Minor factions with a setting of zero or below add no alerts.
                if ( Game.Instance.Options.AIMinorFactions[ (int)thisMinorFaction.Type ] <= 0 )
                    continue;
                thisMinorFaction.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            }
            for ( int i = 0; i < AIPlotData.List.Count; i++ )
            {
                AIPlotData thisPlot = AIPlotData.List[i];
                // A plot is checked if either AI player has it enabled.
                if ( Game.Instance.Options.FirstAIPlayerPlots[ (int)thisPlot.Type ] <= 0 && 
                    Game.Instance.Options.SecondAIPlayerPlots[(int)thisPlot.Type] <= 0 )
                    continue;
                thisPlot.CheckForAlertsToAdd(Game.Instance.incomingWaveInfo);
            }
            HackingLogic.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            SpecialForcesLogic.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            ThreatFleetLogic.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            StrategicReservesLogic.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            OffroadScenarioLogic.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            CounterChampionDirtyTricksLogic.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            SpecialLogic_CoreGameShenanigans.Instance.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );

            if ( Game.Instance.EnemyMassiveThreateningCountSim > 0 )
                Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Game.Instance.EnemyMassiveThreateningCountSim + Language.Warn_Massive1 + Game.Instance.EnemyMassiveThreateningStrengthSim.IntValue.ToString( "#,##0" ) + Language.Warn_Massive2,
                    THREATENING_ENEMY_SHIPS_GLOBAL, Game.Instance.LocalCurrentPlanetNonSim ) );

            if ( Game.Instance.EnemySwallowedCountSim > 0 )
            {
                double totalPercentHealth = 0.0;
                // Guard against dividing by zero; with no max health the percentage stays 0.
                // Example: 300 of 1200 health shows "25".
                if ( Game.Instance.EnemySwallowedMaxHealthSim > 0 )
                    totalPercentHealth = (double)Game.Instance.EnemySwallowedHealthSim / (double)Game.Instance.EnemySwallowedMaxHealthSim * 100.0;
                Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Game.Instance.EnemySwallowedCountSim + Language.Warn_Swallow1 + totalPercentHealth.ToString( "0" ) + Language.Warn_Swallow2,
                    INSTA_KILLS, Game.Instance.LocalCurrentPlanetNonSim ) );
            }

            for ( int pi = 0; pi < Game.Instance.planets.Count; pi++ )
            {
                Planet planet = Game.Instance.planets[pi];

                if ( planet.DecolonizingAtGameSecond > 0 )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue("DecolonizationAlert"), Configuration.ToMinutesString( planet.DecolonizingAtGameSecond - Game.Instance.GameSecond ) ),
                        OTHER_COMMAND_STATION_ATTACKED,
                        planet ) );

                // Shows an alert for 12 game seconds after the last hit on a command station; a
                // negative value means no hit has been recorded.
                if ( planet.LastLocalPlayerCommandHitNonSim >= 0 && 
                    planet.LastLocalPlayerCommandHitNonSim >= Game.Instance.GameSecond - 12 )
                {
                    // Home planets get the stronger color. Otherwise a missing station is reported
                    // as lost rather than attacked.
                    if ( planet.PlayerHomePlanet == planet.ControllingPlayer && planet.ControllingPlayer >= 0)
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_Home + " (" + planet.Name + ")",
                            HOME_COMMAND_STATION_ATTACKED, planet ) );
                    else if(planet.OrbitalCommandStation == null )
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( planet.Name + " " + Language.Warn_CmdLost,
                            OTHER_COMMAND_STATION_ATTACKED, planet ) );
                    else
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( planet.Name + " " + Language.Warn_CmdAttack,
                            OTHER_COMMAND_STATION_ATTACKED, planet ) );
                }
                GameImage middlePlayerAgentImage, middlePlayerAgentBorder;

                if (planet.ControllingPlayer == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                {
                    middlePlayerAgentImage = ScoreDisplay.playerMeImage;
                    middlePlayerAgentBorder = ScoreDisplay.playerMeBorderImage;
                }
                else if (Player.AreSameTeam(planet.ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                {
                    middlePlayerAgentImage = ScoreDisplay.playerAllyImage;
                    middlePlayerAgentBorder = ScoreDisplay.playerAllyBorderImage;
                }
                else
                {
                    middlePlayerAgentImage = ScoreDisplay.playerEnemyImage;
                    middlePlayerAgentBorder = ScoreDisplay.playerEnemyBorderImage;
                }
                if (Player.AreSameTeam(planet.ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                {
                    // TeamUnits[0] is the rollup whose marauder count is reported for planets on
                    // the local player's team.
                    PlanetUnitRollup teamUnits = planet.TeamUnits[0];
                    if (teamUnits.EnemyMarauders.Count > 0)
                    {
                        Game.Instance.incomingWaveInfo.Add(new IncomingWaveInfo(teamUnits.EnemyMarauders.Count + " " + Language.Warn_Marauders + " " + planet.Name,
                            middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White,
                            planet,
                            THREATENING_ENEMY_SHIPS_GLOBAL));
                    }
                }
                if ( planet.FgMiningGolems.Count > 0 )
                {
                    foreach ( ForegroundObject fg in planet.FgMiningGolems )
                    {
                        // Time left equals the unit's explosion delay minus how long it has
                        // existed. Example: 600 - (1000 - 700) leaves 300 seconds.
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_MiningGolem1 + planet.Name + Language.Warn_MiningGolem2 + Configuration.ToMinutesString( fg.UnitData.Immutable.PlanetOnlyNuclearExplosionAfterSeconds - ( Game.Instance.GameSecond - fg.ExistedSinceGameSecond ) ),
                            middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White,
                            planet,
                            THREATENING_ENEMY_SHIPS_GLOBAL ) );
                    }
                }

                if ( planet.FgRebellingColonies.Count > 0 )
                {
                    int BestRemaining = 0;
                    foreach ( ForegroundObject fg in planet.FgRebellingColonies )
                    {
                        // Colonies whose cloak has not failed yet are skipped. Otherwise the
                        // remaining count is the timer minus the failures; once it reaches zero or
                        // below, the health percentage is shown instead.
                        if ( fg.InvisibilityCloakFailCount == 0 )
                            continue;

                        BestRemaining = fg.UnitData.Immutable.InvisibilityCloakTimer - fg.InvisibilityCloakFailCount;
                        if ( BestRemaining > 0 )
                            Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_RebelColony1 + planet.Name + Language.Warn_RebelColony2 + Configuration.ToMinutesString( BestRemaining ),
                                middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White,
                                planet,
                                ALLIED_ENEMY_SHIPS_GLOBAL ) );
                        else
                            Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_RebelColony1 + planet.Name + Language.Warn_RebelColonyHealth2 + ( (FInt)fg.Health / (FInt)fg.UnitData.MaxHealth * 100 ).IntValue + "%",
                                middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White,
                                planet,
                                ALLIED_ENEMY_SHIPS_GLOBAL ) );

                    }
                }
                if ( planet.FgTraders.Count > 0 && planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_Traders + planet.Name,
                        middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White, 
                        planet,
                        ALLIED_ENEMY_SHIPS_GLOBAL ) );
                if (planet.FgDevourers.Count > 0)
                {
                    // Devourers are reported if a non-AI command station is on this planet or on
                    // any planet linked to it.
                    bool show = planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI;
                    if (!show)
                    {
                        foreach (Planet adj in planet.LinkedPlanets)
                        {
                            if (adj.OrbitalCommandStation != null && adj.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
                            {
                                show = true;
                                break;
                            }
                        }
                    }
                    if (show)
                        Game.Instance.incomingWaveInfo.Add(new IncomingWaveInfo(Language.Warn_Devourer + planet.Name,
                            middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White,
                            planet,
                            THREATENING_ENEMY_SHIPS_GLOBAL));
                }
                for ( int i = 0; i < planet.ClickablePresenceAlertLocaValues.Count; i++ )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( planet.ClickablePresenceAlertLocaValues[i] + planet.Name,
                        middlePlayerAgentImage, middlePlayerAgentBorder, planet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[planet.ControllingPlayer].Color, null, null, ColorMath.White, 
                        planet,
                        PRESENCE_ALERTS ) );
                for ( int i = 0; i < planet.NonClickablePresenceAlertLocaValues.Count; i++ )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( planet.NonClickablePresenceAlertLocaValues[i],
                        middlePlayerAgentImage, middlePlayerAgentBorder, ColorMath.White, null, null, ColorMath.White,
                        null,
                        PRESENCE_ALERTS ) );

                // Per-planet settings are optional, so both a missing key and a null value are
                // skipped.
                if ( localPlayer.PerPlanetSettings.ContainsKey( planet.PlanetNumber ) && localPlayer.PerPlanetSettings[ planet.PlanetNumber ] != null )
                {
                    localPlayer.PerPlanetSettings[ planet.PlanetNumber ].RenderToAlertsWindowList( Game.Instance.incomingWaveInfo, planet );
                }
            }
            for ( int i = 0; i < Game.Instance.players.Length; i++ )
            {
                Player thisPlayer = Game.Instance.players[i];
                thisPlayer.CheckForAlertsToAdd( Game.Instance.incomingWaveInfo );
            }

            if ( ! Game.Instance.Options.AIMods[(int)AIMod.HideAndDepthStrikes] )
            {

                if ( Game.Instance.InboundWavesSorted == null )
                    Game.Instance.InboundWavesSorted = new List<InboundWave>();
                Game.Instance.InboundWavesSorted.Clear();
                // Copy the waves before sorting so the order of the live InboundWaves list is left
                // untouched.
                foreach ( InboundWave wave in Game.Instance.InboundWaves )
                    Game.Instance.InboundWavesSorted.Add( wave );
                Game.Instance.InboundWavesSorted.Sort( delegate(InboundWave s1, InboundWave s2)
                {
                    // Earliest emergence first; ties break by destination planet name, so the
                    // order stays fixed from one rebuild to the next.
                    int CompareResult = s1.GameSecondToEmerge.CompareTo( s2.GameSecondToEmerge );
                    if ( CompareResult == 0 )
                        CompareResult = s1.ToPlanet.Name.CompareTo( s2.ToPlanet.Name );
                    return CompareResult;
                } );
                foreach ( InboundWave wave in Game.Instance.InboundWavesSorted )
                {

                    // Waves marked IsFinalCPA are left out of this list.
                    if ( wave.IsFinalCPA )
                        continue;

                    GameImage playerAgentImage, playerAgentBorder;

                    if (wave.ToPlanet.ControllingPlayer == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                    {
                        playerAgentImage = ScoreDisplay.playerMeImage;
                        playerAgentBorder = ScoreDisplay.playerMeBorderImage;
                    }
                    else if (Player.AreSameTeam(wave.ToPlanet.ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                    {
                        playerAgentImage = ScoreDisplay.playerAllyImage;
                        playerAgentBorder = ScoreDisplay.playerAllyBorderImage;
                    }
                    else
                    {
                        playerAgentImage = ScoreDisplay.playerEnemyImage;
                        playerAgentBorder = ScoreDisplay.playerEnemyBorderImage;
                    }

                    foreach ( OtherObject ow in wave.ToPlanet.FgWormholes )
                    {
                        if ( ow.MobileData.WormholeData.WormholeEndpoint == wave.FromPlanet )
                        {
                            // Wormhole activity from the source planet follows whether the human
                            // team has an advanced warp detector at the target. This is set as a
                            // side effect of building the alert.
                            ow.MobileData.WormholeData.SetIsWormholeActive( ow, wave.ToPlanet.DoesHumanTeamHaveAdvancedWarpDetectorHere() );
                            break;
                        }
                    }
                    string message;
                    message = wave.GetWaveAlertString();
                    IncomingWaveInfo item;

                    // Full detail (target owner, clickable planet, ship-type tooltip) appears only
                    // with a warp detector, in test mode, or for cross-planet attacks.
                    // Cross-planet attacks still get no jump target. Otherwise the alert shows
                    // enemy-only icons and cannot be clicked.
                    if ( wave.ToPlanet.DoesHumanTeamHaveWarpDetectorHere() || Game.Instance.TestMode || wave.IsCrossPlanetAttack )
                        item = new IncomingWaveInfo( message,
                            playerAgentImage, playerAgentBorder, wave.ToPlanet.ControllingPlayer < 0 ? ColorMath.White : Game.Instance.players[wave.ToPlanet.ControllingPlayer].Color, ScoreDisplay.playerEnemyImage, ScoreDisplay.playerEnemyBorderImage, Game.Instance.players[wave.PlayerNumber].Color,
                            wave.IsCrossPlanetAttack ? null : wave.ToPlanet,
                            wave.ToPlanet.ControllingPlayer == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) ? WARP_ME : WARP_ALLY_OR_NEUTRAL,
                            wave.WaveSingleFleetShipType );
                    else
                        item = new IncomingWaveInfo( message,
                            ScoreDisplay.playerEnemyImage, ScoreDisplay.playerEnemyBorderImage, ColorMath.White, ScoreDisplay.playerEnemyImage, ScoreDisplay.playerEnemyBorderImage, Game.Instance.players[wave.PlayerNumber].Color,
                            null,
                            WARP_ALLY_OR_NEUTRAL );

                    Game.Instance.incomingWaveInfo.Add( item );
                }
            }
            // Insta-kill alerts stay for a 4-second window, autospawn alerts for a 2-second one.
            // Both are clamped at 0 early in the game.
            int startGameSecond = Game.Instance.GameSecond - 4;
            if ( startGameSecond < 0 )
                startGameSecond = 0;
            int startOfMarauderGameSecond = Game.Instance.GameSecond - 2;
            if ( startOfMarauderGameSecond < 0 )
                startOfMarauderGameSecond = 0;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet planet = Game.Instance.planets[i];
                if ( planet.IsAIAwareOfPlayerDeepStrike )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_Deepstrike + " " + planet.Name, THREATENING_ENEMY_SHIPS_GLOBAL, planet ) );
                if ( planet.ActivePlayerHackingTypes.Count > 0 )
                { 
                    for ( int hi = 0; hi < planet.ActivePlayerHackingTypes.Count; hi++ )
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Current.GetValue( "HackingType_" + planet.ActivePlayerHackingTypes[hi] + "_AlertText" ) + " " + planet.Name, THREATENING_ENEMY_SHIPS_GLOBAL, planet ) );
                }
                // Residual responses under one second are not listed. The strength estimate needs
                // a command station to read the owner's pulse strength.
                if ( planet.HackingResponseSecondsToDoAfterProvocationEnds >= Mat.One )
                {
                    if ( planet.ActivePlayerHackingTypes.Count > 0  && planet.OrbitalCommandStation != null )
                    {
                        FInt postResponseStrength = planet.OrbitalCommandStation.UnitData.Player.GetHackingResponsePulseBaseStrength_NonSuperterminal(false,true);
                        // Expected strength is the per-second pulse strength times the remaining
                        // seconds.
                        postResponseStrength *= planet.HackingResponseSecondsToDoAfterProvocationEnds;
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( "ExpectResidualHackingResponse"), planet.Name,
                            Configuration.ToMinutesString( planet.HackingResponseSecondsToDoAfterProvocationEnds.IntValue ), postResponseStrength.IntValue.ToString( "#,##0" ) ),
                            THREATENING_ENEMY_SHIPS_GLOBAL, planet,
                            delegate()
                            {
                                // Unit type 1 is the reference unit for the tooltip. The tooltip
                                // divides by its strength, so that strength must not be zero.
                                FInt oneSupergrind = DatabaseContent.UnitTypes[1].Strength;
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( string.Format(Language.Current.GetValue("StrengthExplanationTooltip"), 
                                    oneSupergrind.IntValue, postResponseStrength.IntValue.ToString("#,##0"), (postResponseStrength.IntValue/oneSupergrind.IntValue).ToString("#,##0")), TooltipLinePriorityType.Normal );
                            } ) );
                    }
                    else
                    {
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( string.Format( Language.Current.GetValue( "ResidualHackingResponse"), planet.Name,
                            Configuration.ToMinutesString( planet.HackingResponseSecondsToDoAfterProvocationEnds.IntValue ) ),
                            THREATENING_ENEMY_SHIPS_GLOBAL, planet ) );
                    }
                }
                if ( planet.LocalPlayerLastInstaKilledNonSim >= startGameSecond )
                {
                    ForegroundUnitType instaKillUnit = DatabaseContent.UnitTypes[(int)planet.LocalPlayerLastInstaKilledByTypeNonSim];
                    if ( instaKillUnit != null )
                    {
                        if ( instaKillUnit.Immutable.ShipType == ShipType.Mine )
                            Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_Mines + " " + planet.Name, INSTA_KILLS, planet ) );
                        else
                            Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( Language.Warn_Insta + " " + instaKillUnit.Immutable.WaveName + " " + Language.son + " " + planet.Name, INSTA_KILLS, planet ) );
                    }
                }

                if(planet.SuperterminalTicksToDoAfterSuperterminalDies > 0)
                {
                    FInt superterminalPostResponseStrength = HackingLogic.Instance.GetSuperterminalHackSpawnStrength( false,true);
                    // Strength is scaled by the remaining ticks and divided by 12. Example: 1200
                    // strength with 6 ticks gives 600.
                    superterminalPostResponseStrength *= planet.SuperterminalTicksToDoAfterSuperterminalDies;
                    superterminalPostResponseStrength /= 12;
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo(string.Format(Language.Current.GetValue("SuperterminalTicksToDoAfterSuperterminalDies"),
                        superterminalPostResponseStrength.IntValue.ToString("#,##0"), planet.Name),
                        INSTA_KILLS, planet,
                        delegate ()
                        {
                            FInt oneSupergrind = DatabaseContent.UnitTypes[1].Strength;
                            ZenmevelGUIManager.Instance.AddLineToNextTooltip( string.Format(Language.Current.GetValue("StrengthExplanationTooltip"),
                                oneSupergrind.IntValue, superterminalPostResponseStrength.IntValue.ToString("#,##0"), (superterminalPostResponseStrength.IntValue/oneSupergrind.IntValue).ToString("#,##0")), TooltipLinePriorityType.Normal );
                        } ) );
                }
                
                if ( planet.LocalPlayerLastAutoSpawnedNonSim >= startOfMarauderGameSecond )
                {
                    ForegroundUnitType autospawnUnit = DatabaseContent.UnitTypes[(int)planet.LocalPlayerLastAutoSpawnTypeNonSim];
                    if ( autospawnUnit != null )
                    {
                        if ( autospawnUnit.Immutable.AIEyeBehaviorType.Contains( AIEyeBehaviorType.StandsDownWhenNotTriggered ) )
                        {
                            string alertMessage = string.Format( Language.Current.GetValue( "GridPoweredEyeOnPlanetIsBeingTriggered" ),
                                autospawnUnit.Immutable.TypeName, planet.Name );
                            // The over-threshold note is added only when the amount over is at
                            // least 1.
                            if ( planet.LocalPlayerLastAutoSpawnHowFarOverThreshold >= 1 )
                                alertMessage += " (" + planet.LocalPlayerLastAutoSpawnHowFarOverThreshold + " " + Language.Current.GetValue( "OverThreshold" ) + ")";
                            Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( alertMessage, THREATENING_ENEMY_SHIPS_GLOBAL, planet ) );
                        }
                        else
                        {
                            string alertMessage = Language.Warn_AutospawnAlert + " " + autospawnUnit.Immutable.TypeName + " " + Language.son + " " + planet.Name;
                            if ( planet.LocalPlayerLastAutoSpawnHowFarOverThreshold >= 1 )
                                alertMessage += " (" + planet.LocalPlayerLastAutoSpawnHowFarOverThreshold + " " + Language.Current.GetValue( "OverThreshold" ) + ")";
                            Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( alertMessage, THREATENING_ENEMY_SHIPS_GLOBAL, planet ) );
                        }
                    }

                }
            }

            //then if there are specific things for the local planet, list them
            if ( Game.Instance.LocalCurrentPlanetNonSim != null )
            {
                // Enemy ship counts are shown only if the local team controls this planet or has
                // allied scouts on it.
                PlanetUnitRollup humanUnits = Game.Instance.LocalCurrentPlanetNonSim.TeamUnits[0];
                string strengthMessage = "";
                bool iAmControlling = Player.AreSameTeam(Game.Instance.LocalCurrentPlanetNonSim.ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
                if ( iAmControlling )
                {
                    long strengthCount = Game.Instance.LocalCurrentPlanetNonSim.GetDangerousAIShipCount( false ) + Game.Instance.LocalCurrentPlanetNonSim.GetCountOfDangerousAIShipsInBarracksOrCarriers();
                    if ( strengthCount > 0 )
                        strengthMessage = strengthCount.ToString( "#,##0" );
                }
                else if ( humanUnits.HumanAlliedScouts.Count > 0 )
                {
                    long strengthCount = Game.Instance.LocalCurrentPlanetNonSim.GetDangerousAIShipCount( false ) + Game.Instance.LocalCurrentPlanetNonSim.GetCountOfDangerousAIShipsInBarracksOrCarriers();
                    if ( strengthCount > 0 )
                        strengthMessage = strengthCount.ToString( "#,##0" );
                }
                if ( strengthMessage != "" )
                    strengthMessage += Language.Warn_EnemyShips;
                // The reinforcement bonus uses TeamUnits[1], so both team indices are read here.
                humanUnits = Game.Instance.LocalCurrentPlanetNonSim.TeamUnits[1];
                int reinforceMultiplier = 1;
                bool whenIAmIgnoreSetting = false;
                foreach ( ForegroundObject fg in humanUnits.EnemyReinforcementMultipliers )
                {
                    if ( fg.UnitData.Player.Type == PlayerType.AI )
                        continue;
                    // Types flagged to count once apply their bonus a single time, shared across
                    // all such types. Example: two such objects with bonus 2 give 2, not 4.
                    if ( fg.UnitData.Immutable.OnlyAppliesAIReinforceBonusOnceForThisType )
                    {
                        if ( whenIAmIgnoreSetting )
                            continue;
                        whenIAmIgnoreSetting = true;
                    }
                    reinforceMultiplier *= fg.UnitData.Immutable.AIReinforceBonus;
                }
                if ( reinforceMultiplier > 1 )
                {
                    if ( strengthMessage != "" )
                        strengthMessage += ", ";
                    strengthMessage += reinforceMultiplier + Language.Warn_ReinforceBonus;
                }

                if ( strengthMessage != "" )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( strengthMessage, HARMLESS_TEXT_MESSAGE, Game.Instance.LocalCurrentPlanetNonSim ) );
                // Warp gate counts appear only on planets that have been scouted.
                if ( ( Game.Instance.LocalCurrentPlanetNonSim.FgWarpGatesWave.Count > 0 || Game.Instance.LocalCurrentPlanetNonSim.FgWarpGatesReinforce.Count > 0 ) &&
                    Game.Instance.LocalCurrentPlanetNonSim.LastScoutedGameSecond > 0 )
                {
                    strengthMessage = "";
                    if ( Game.Instance.LocalCurrentPlanetNonSim.FgWarpGatesWave.Count > 0 )
                        strengthMessage = Game.Instance.LocalCurrentPlanetNonSim.FgWarpGatesWave.Count + Language.Warn_EnemyWarpGatesWave;
                    if ( Game.Instance.LocalCurrentPlanetNonSim.FgWarpGatesReinforce.Count > 0 )
                    {
                        if ( strengthMessage != "" )
                            strengthMessage += " ";
                        strengthMessage += Game.Instance.LocalCurrentPlanetNonSim.FgWarpGatesReinforce.Count + Language.Warn_EnemyWarpGatesReinforcement;
                    }
                    if ( strengthMessage != "" )
                        strengthMessage += Language.Warn_EnemyWarpGatesEnd;
                    if ( strengthMessage != "" )
                        Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo( strengthMessage, HARMLESS_TEXT_MESSAGE, Game.Instance.LocalCurrentPlanetNonSim ) );
                }

                if ( Game.Instance.LocalCurrentPlanetNonSim.TeamUnits[0].EnemyBlackHoleMachines.Count > 0 )
                    Game.Instance.incomingWaveInfo.Add( new IncomingWaveInfo(Language.Warn_Blackhole, INSTA_KILLS, Game.Instance.LocalCurrentPlanetNonSim ) );

            }
        }

        // An empty list hides the panel until a later rebuild adds something.
        if ( Game.Instance.incomingWaveInfo.Count == 0 )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    protected override bool SubclassPreRender()
    {
        // Start at 100 so a list of short messages, or an empty one, still gets a usable width;
        // the 20 added below leaves room beside the text.
        int widthToDisplay = 100;
        foreach ( IncomingWaveInfo wave in Game.Instance.incomingWaveInfo )
        {
            if ( wave.MessageWidth > widthToDisplay )
                widthToDisplay = wave.MessageWidth;
        }
        widthToDisplay += 20;
        if ( this.lastMaxWidthGameSecond < Game.Instance.GameSecond )
        {
            this.lastMaxWidthGameSecond = Game.Instance.GameSecond;
            // Shift the width history one slot per game second, dropping the oldest; slot 0 takes
            // this second's width. The panel then shrinks only after a wide message has been gone
            // for the full length of the history (12 seconds), so it does not jitter as alerts
            // come and go.
            for ( int i = this.lastMaxWidths.Length - 1; i > 0; i-- )
                this.lastMaxWidths[i] = this.lastMaxWidths[i-1];
            this.lastMaxWidths[0] = widthToDisplay;
        }
        // Use the widest of the current width and every width from recent seconds. Example: widths
        // of 300 two seconds ago and 180 now still give 300.
        for ( int i = 0; i < this.lastMaxWidths.Length; i++ )
        {
            if ( this.lastMaxWidths[i] > widthToDisplay )
                widthToDisplay = this.lastMaxWidths[i];
        }

        this.buttonSet.SetWidth( widthToDisplay );

        // Show at most 16 rows, matching the row count given when the button set was built; longer
        // lists scroll.
        int heightToDisplay = Game.Instance.incomingWaveInfo.Count;
        if ( heightToDisplay > 16 )
            heightToDisplay = 16;
        this.buttonSet.SetHeight( this.buttonSet.GetHeightPerItem() * heightToDisplay );
        this.buttonSet.SetItems( Game.Instance.incomingWaveInfo );

        // Sit 15 pixels below the resource window, so this panel follows it wherever it moves.
        this.SetPosition( ResourceWindow.Instance.Bounds.x, ResourceWindow.Instance.Bounds.yMax + 15 );
        
        this.SetFromControls();
        return true;
    }
}
