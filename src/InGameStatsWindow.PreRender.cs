/*
 * Refreshes the in-game stats window before it is drawn. It places the window, then updates only
 * the content for `CurrentTab`, except for the score rows and game-speed labels, which update on
 * every call. Tabs backed by live data grids share `gameSecondOfLastLiveDataGridUpdate` and
 * `forceUpdateOfDataGrid`, so at most one rebuild happens per game second unless a rebuild is
 * forced. Each rebuild runs the same steps: clear the backing list, fill it with line items, sort
 * it with that tab's chained sorter list, clear every row below the header, add rows if there are
 * too few, then write cell text. The objectives, chat and reference tabs instead rebuild only when
 * their dirty flags are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class InGameStatsWindow : AbstractZenmevelWindow
{
    #region preRender
    /// <summary>
    /// Called once per render pass and always returns true. Every branch reads shared game state
    /// through `Game.Instance`, and several branches also read the player chosen in
    /// `liveDataGridPlayerSelect`.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        //show us
        CenterWindow();
        // Runs after `CenterWindow`, so the horizontal centering stays but the vertical position
        // is overridden. The top edge becomes the resource window's bottom (`yMax`) plus the
        // `MAX_ROWS_PER_PAGE` constant.
        SetY((int)ResourceWindow.Instance.Bounds.yMax + MAX_ROWS_PER_PAGE);
        if (this.CurrentTab == InGameStatsWindow.StatsWindowTab.ResourceFlowBreakout)
        {
            // The toggle is read on every call, but it only affects output when the throttle below
            // allows a rebuild. Flipping it is picked up at the next rebuild.
            bool summaryMode = resourceFlowBreakoutSummaryModeToggle.GetIsOn();
            // The timestamp is shared with the other live grid tabs. For example, if it already
            // holds 120 and `GameSecond` is still 120, nothing is rebuilt until second 121, unless
            // `forceUpdateOfDataGrid` was set.
            if (this.gameSecondOfLastLiveDataGridUpdate < Game.Instance.GameSecond || forceUpdateOfDataGrid)
            {
                this.gameSecondOfLastLiveDataGridUpdate = Game.Instance.GameSecond;
                this.forceUpdateOfDataGrid = false;
                // The resource breakdown always describes the player currently chosen in the
                // shared player dropdown, not necessarily the local player.
                Player player = liveDataGridPlayerSelect.GetSelectedItem();
                #region RFBO update
                // The list is rebuilt from scratch on every pass. When `HasHadResourceEvent` is
                // false, it stays empty and the grid ends up showing only its header row.
                resourceFlowData.Clear();
                if ( player.HasHadResourceEvent )
                {
                    #region base objects & self-building
                    for ( int i = 0; i < player.HumanAllShips.Count; i++ ) 
                    {
                        ForegroundObject f = player.HumanAllShips[i];
                        // Objects with the buy queue disabled are dropped here, before any rate is
                        // computed.
                        if (!f.IsBuyQueueEnabled)
                            continue;
                        // An object that gathers no metal and produced none, with -1 and 0 treated
                        // alike, is skipped in detail mode. In summary mode it is still kept if it
                        // uses or produces energy, so its type can appear with a zero metal rate.
                        if ( (f.PerSecondMetalGathered == Mat.Zero) && (f.LastMetalProduced == -1 || f.LastMetalProduced == 0) )
                        {
                            if ( !summaryMode )
                                continue; //we shouldn't see anything in the list, but in summary mode we can see a bunch of zeroes
                            if ( f.UnitData.EnergyUse == 0 && f.LastEnergyProduced == 0 )
                                continue; //then skip
                        }
                        // Metal rate is the negated `PerSecondMetalGathered`, plus
                        // `LastMetalProduced` unless that field is -1. Example: gathered 5 and
                        // produced 3 gives -5 + 3 = -2. If produced is -1, the result is just -5.
                        FInt metalRate = Mat.Zero-f.PerSecondMetalGathered; if ( f.LastMetalProduced != -1 ) metalRate += f.LastMetalProduced;
                        int energyRate;
                        if ( f.IsBuyQueueEnabled )
                        {
                            // Net energy when the object produced some: for example, produced 100
                            // with `EnergyUse` 30 gives 70. With nothing produced, it becomes -30.
                            if ( f.LastEnergyProduced > 0 )
                                energyRate = f.LastEnergyProduced - f.UnitData.EnergyUse;
                            else
                                energyRate = -f.UnitData.EnergyUse;
                        }
                        else
                        {
                            energyRate = -f.UnitData.LowPowerEnergyUse;
                        }
                        // Only summary mode can set this flag. In detail mode every object gets
                        // its own row.
                        bool foundPriorInstance = false;
                        if ( summaryMode )
                        {
                            // Summary mode merges all objects of one unit type into a single row
                            // by adding this object's rates onto the first row with a matching
                            // type.
                            for ( int j = 0; j < resourceFlowData.Count; j++ )
                            {
                                InGameStatsWindow.ResourceFlowBreakoutLineItem lineItem = resourceFlowData[j];
                                if ( lineItem.FGObjectType != f.UnitData.Immutable.Type )
                                    continue; //can't apply!
                                lineItem.MetalRate += metalRate;
                                lineItem.EnergyRate += energyRate;
                                foundPriorInstance = true;
                                // The modified item is written back by index, so the change lands
                                // in the list even if the line item is a value type held as a
                                // copy.
                                resourceFlowData[j] = lineItem;
                                break;
                            }
                        }
                        ResourceFlowReason reason;
                        #region find reason for flow
                        // Summary rows mix many objects, so they all get `NormalOperation`. In
                        // detail mode the checks below run in priority order, and the first match
                        // decides.
                        if(summaryMode)
                        {
                            reason = ResourceFlowReason.NormalOperation;
                        }
                        else
                        {
                            if (f.IsSelfBuilding)
                                reason = ResourceFlowReason.SelfBuilding;
                            else if ( !f.IsBuyQueueEnabled )
                                reason = ResourceFlowReason.LowPowerOperation;
                            else if ( f.ObjectToAssist != null )
                            {
                                // Assisting a target that has no pending build is reported as
                                // repairing. If the target has a build queued, it is reported as
                                // assisting.
                                if ( f.ObjectToAssist.NextBuildType == ForegroundObjectType.None )
                                    reason = ResourceFlowReason.Repairing;
                                else
                                    reason = ResourceFlowReason.Assisting;
                            }
                            else if ( f.NextBuildType != ForegroundObjectType.None )
                                reason = ResourceFlowReason.BuyQueue;
                            else
                                reason = ResourceFlowReason.NormalOperation;
                        }
                        #endregion
                        if ( !foundPriorInstance )
                        {
                            // Summary rows carry no planet and use -1 as the object number,
                            // because they stand for a whole unit type rather than one object.
                            var lineItem = InGameStatsWindow.ResourceFlowBreakoutLineItem.Create( summaryMode ? null : f.CurrentPlanet, f.UnitData, summaryMode ? -1 : f.FGObjectNumber, reason, metalRate, energyRate );
                            resourceFlowData.Add( lineItem );
                        }
                    }
                    #endregion
                }
                // The comparison chains the user's sort columns: null sorter entries are skipped
                // and the first non-zero result wins. With no sorter list, every pair compares
                // equal. `List.Sort` is not stable, so rows that compare equal may swap order
                // between rebuilds.
                resourceFlowData.Sort( delegate( InGameStatsWindow.ResourceFlowBreakoutLineItem Left, InGameStatsWindow.ResourceFlowBreakoutLineItem Right )
                {
                    if ( this.resourceFlowDataSorters == null )
                        return 0; //nothing meaningful

                    int returnValue;
                    for ( int i = 0; i < this.resourceFlowDataSorters.Count; i++ )
                    {
                        if ( this.resourceFlowDataSorters[i] == null )
                            continue;
                        returnValue = resourceFlowDataSorters[i]( Left, Right );
                        if ( returnValue != 0 )
                            return returnValue;
                    }
                    return 0;
                } );

                // Clearing starts at row 1, so the header row 0 keeps its captions.
                this.resourceFlowBreakoutGrid.ClearRowCellContents( 1, false );
                
                // One extra row is needed for the header. Example: 4 items with 3 existing rows
                // gives 5 - 3 = 2 rows to add. When the result is zero or negative, nothing is
                // added. This code never removes surplus rows; they just stay cleared.
                int numberOfRowsNeeded = resourceFlowData.Count + 1;

                int rowsToAdd = numberOfRowsNeeded - this.resourceFlowBreakoutGrid.Rows.Count;
                for ( int i = 0; i < rowsToAdd; i++ )
                {
                        ZenmevelGridRow row = this.resourceFlowBreakoutGrid.AddRow();
                        // Five empty cells, one per column written below: name, planet, reason,
                        // metal and energy.
                        row.AddCell( "", false ); 
                        row.AddCell( "", false ); 
                        row.AddCell( "", false ); 
                        row.AddCell( "", false );
                        row.AddCell( "", false ); 
                }

                for ( int i = 0; i < resourceFlowData.Count; i++ )
                {
                    ZenmevelGridRow row = this.resourceFlowBreakoutGrid.Rows[i + 1];
                    ResourceFlowBreakoutLineItem item = this.resourceFlowData[i];
                    int j = 0;

                    // Cell 0 gets both its text and its button flag. `j` is advanced only on the
                    // second statement, so both writes target the same cell.
                    row.Cells[j].Text = item.FGObjectShortName;
                    // Names are clickable only in detail mode, where each row refers to one
                    // specific object.
                    row.Cells[j++].ShouldDrawAsButton = !summaryMode;

                    // A summary row has no single planet or reason, so both columns show the
                    // localized "Summary" text.
                    row.Cells[j++].Text = summaryMode ? Language.Current.GetValue( "Summary" ) : item.PlanetName;
                    // The reason text is looked up by the key prefix "ResourceFlowReason_" plus
                    // the enum name. Example: `Repairing` looks up "ResourceFlowReason_Repairing".
                    row.Cells[j++].Text = summaryMode ? Language.Current.GetValue( "Summary" ) : Language.Current.GetValue( "ResourceFlowReason_" + item.Reason.ToString() );
                    row.Cells[j++].Text = item.MetalRate.ReadableString;
                    row.Cells[j++].Text = item.EnergyRate.ToString();
                }
                #endregion
            }
        }

        // Unlike the grid tabs, galaxy stats are not throttled. They are recomputed on every call
        // while this tab is open.
        if ( this.CurrentTab == InGameStatsWindow.StatsWindowTab.GalaxyStats )
        {

            int totalPlanetsControlled = 0;
            int totalPlanetsControlledByTeam = 0;
            int totalPlanetsControlledAI = 0;
            int totalPlanetsControlledAIByTeam = 0;
            int totalHomePlanetsControlledAI = 0;
            int totalUnits = 0;
            long ticksThisFrame = 0;
            int ticks15Frames = 0;
            // Every count below is relative to the player whose view this process is showing, not
            // necessarily player 0.
            int localPlayerNumber = Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );

            Planet planet = null;
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                planet = Game.Instance.planets[i];
                // Team rollup index 0 feeds the allied-unit count, while the local player's own
                // rollup feeds `totalUnits`.
                PlanetUnitRollup planetUnits = planet.TeamUnits[0];
                PlanetUnitHumanRollup planetPlayerUnits = planet.PlayerUnits[localPlayerNumber];

                totalUnits += planetPlayerUnits.Units.Count;
                ticks15Frames += planetUnits.AlliedUnits.Count;

                // `ticksThisFrame` is also a plain counter. It totals the dangerous AI ships on
                // each planet, including those held in barracks or carriers.
                ticksThisFrame += planet.GetDangerousAIShipCount( false ) + planet.GetCountOfDangerousAIShipsInBarracksOrCarriers();

                // Unit counts above are taken before this check, so uncontrolled planets still add
                // to the unit totals even though they are skipped for ownership counts.
                if (planet.ControllingPlayer < 0)
                {
                    continue;
                }
                if ( planet.ControllingPlayer == localPlayerNumber )
                    totalPlanetsControlled++;

                if ( Player.AreSameTeam( planet.ControllingPlayer, localPlayerNumber ) )
                {
                    totalPlanetsControlledByTeam++;

                    // These home-planet counters are filled in only when a planet is the home of
                    // the player that controls it.
                    if ( planet.PlayerHomePlanet == planet.ControllingPlayer )
                        totalPlanetsControlledAIByTeam++;
                }
                else
                {
                    totalPlanetsControlledAI++;

                    if ( planet.PlayerHomePlanet == planet.ControllingPlayer )
                        totalHomePlanetsControlledAI++;
                }
            }

            // Example: 500 allied units with 200 owned locally leaves 300 shown for this figure.
            ticks15Frames -= totalUnits;
            // Planets counted on the team that the local player itself controls are taken back
            // out. Example: 10 team planets with 6 local ones gives 4.
            totalPlanetsControlledByTeam -= totalPlanetsControlled;

            // Keeps "???" for any `AvailableShips` value other than the three handled below.
            string shipModeString = "???";
            switch ( Game.Instance.Options.AvailableShips )
            {
                case ShipDifficulty.Normal:
                    shipModeString = Language.Current.GetValue( "TNormalShips" );
                    break;
                case ShipDifficulty.Simple:
                    shipModeString = Language.Current.GetValue( "TSimpleShips" );
                    break;
                case ShipDifficulty.Complex:
                    shipModeString = Language.Current.GetValue( "TComplexShips" );
                    break;
            }
            // Enabled modifiers are joined with ", " in index order. Example: flags false, true,
            // true produce the names of entries 1 and 2 joined by a comma. A preset can replace
            // the whole list with a localized "hidden" text.
            string modifiersSelectedString = "";
            if ( Game.Instance.Options.HideAIModifiersOnGalaxyStats )
                modifiersSelectedString = Language.Current.GetValue( "HiddenByPreset_Inline" );
            else
            {
                // The index `i` is used both into the option flags and into
                // `AIModifierData.Dictionary`, so the two must line up by position.
                for ( int i = 0; i < Game.Instance.Options.AIMods.Length; i++ )
                {
                    if ( !Game.Instance.Options.AIMods[i] )
                        continue;
                    if ( modifiersSelectedString != "" )
                        modifiersSelectedString += ", ";
                    modifiersSelectedString += AIModifierData.Dictionary[i].Name;
                }
            }
            string minorFactionsSelectedString = "";
            if ( Game.Instance.Options.HideMinorFactionsOnGalaxyStats )
                minorFactionsSelectedString = Language.Current.GetValue( "HiddenByPreset_Inline" );
            else
            {
                for ( int i = 0; i < Game.Instance.Options.AIMinorFactions.Length; i++ )
                {
                    // Each entry is an intensity, and 0 or less means the faction is off. The name
                    // comes from the enum name for index `i`, and the intensity number is appended
                    // only when that faction allows more than 1. Example: intensity 3 gives "Name
                    // 3".
                    if ( Game.Instance.Options.AIMinorFactions[i] <= 0 )
                        continue;
                    if ( minorFactionsSelectedString != "" )
                        minorFactionsSelectedString += ", ";
                    minorFactionsSelectedString += Language.CurrentMinorFactions.GetValue( ((AIMinorFaction)i).ToString() );
                    if ( AIMinorFactionData.Dictionary[i].MaximumIntensity > 1 )
                        minorFactionsSelectedString += " " + Game.Instance.Options.AIMinorFactions[i].ToString();
                }
            }
            string firstAIPlotsSelectedString = "";
            if ( Game.Instance.Options.HideFirstAIPlayerPlotsOnGalaxyStats )
                firstAIPlotsSelectedString = Language.Current.GetValue( "HiddenByPreset_Inline" );
            else
            {
                // Same joining rule as for minor factions, applied to the first AI player's plots.
                // The index doubles as the `AIPlot` enum value and the key into
                // `AIPlotData.Dictionary`.
                for ( int i = 0; i < Game.Instance.Options.FirstAIPlayerPlots.Length; i++ )
                {
                    if ( Game.Instance.Options.FirstAIPlayerPlots[i] <= 0 )
                        continue;
                    if ( firstAIPlotsSelectedString != "" )
                        firstAIPlotsSelectedString += ", ";
                    firstAIPlotsSelectedString += Language.CurrentAIPlots.GetValue( ((AIPlot)i).ToString() );
                    if ( AIPlotData.Dictionary[i].MaximumIntensity > 1 )
                        firstAIPlotsSelectedString += " " + Game.Instance.Options.FirstAIPlayerPlots[i].ToString();
                }
            }
            string secondAIPlotsSelectedString = "";
            if ( Game.Instance.Options.HideSecondAIPlayerPlotsOnGalaxyStats )
                secondAIPlotsSelectedString = Language.Current.GetValue( "HiddenByPreset_Inline" );
            else
            {
                // Same as above, for the second AI player's plots.
                for ( int i = 0; i < Game.Instance.Options.SecondAIPlayerPlots.Length; i++ )
                {
                    if ( Game.Instance.Options.SecondAIPlayerPlots[i] <= 0 )
                        continue;
                    if ( secondAIPlotsSelectedString != "" )
                        secondAIPlotsSelectedString += ", ";
                    secondAIPlotsSelectedString += Language.CurrentAIPlots.GetValue( ((AIPlot)i).ToString() );
                    if ( AIPlotData.Dictionary[i].MaximumIntensity > 1 )
                        secondAIPlotsSelectedString += " " + Game.Instance.Options.SecondAIPlayerPlots[i].ToString();
                }
            }
            // Shows the auto-AIP settings as "amount / minutes", e.g. "5 / 30". A preset can hide
            // this and show the localized hidden text instead.
            string autoaSetting = Game.Instance.Options.AutoAIProgressAmount + " / " + Game.Instance.Options.AutoAIProgressMinutes;
            if ( Game.Instance.Options.HideAutoAIPOnGalaxyStats )
                autoaSetting = Language.Current.GetValue( "HiddenByPreset_Inline" );
            // Looks up combat-style details by the current option value, which must be a valid key
            // in `CombatStyleData.Dictionary`.
            CombatStyleData cstyle = CombatStyleData.Dictionary[Game.Instance.Options.CurrentCombatStyle];
            UnitCapScaleData unitCapScale = Game.Instance.Options.UnitCapScale;
            // Builds the whole panel as one string, with fixed localized fragments between the
            // values. Reordering pieces here changes which caption each number sits beside. Counts
            // use "#,##0", so 12345 prints as "12,345".
            this.galaxyStatsLabel.SetText( Language.DTotals1 + totalPlanetsControlled + Language.DTotals2 + totalPlanetsControlledByTeam + Language.DTotals3 + totalPlanetsControlledAI + Language.DTotals4 + totalUnits.ToString( "#,##0" ) + Language.DTotals5 + ticks15Frames.ToString( "#,##0" ) + Language.DTotals6 + ticksThisFrame.ToString( "#,##0" ) + Language.DTotals7p + Game.GameVersionString + Language.DTotals7 + Game.Instance.MapRandomSeed + " / " + Language.CurrentMapStyles.GetValue( Game.Instance.Options.MapStyle.ToString() ) + " / " + Game.Instance.Options.Campaign.Text + " / " + shipModeString + Language.DTotals8 + Game.Instance.Options.EnableCheats.ToString() + Language.DTotals8aa + Game.Instance.Options.HasUsedCheats.ToString() + Language.DTotals8a + autoaSetting + Language.DTotals9 + modifiersSelectedString + Language.DTotalsMF + minorFactionsSelectedString + Language.DTotalsPlots1 + firstAIPlotsSelectedString + Language.DTotalsPlots2 + secondAIPlotsSelectedString + Language.DTotals10 + Game.Instance.Options.GetDisabledShipTypesString() + Language.DTotals10a + cstyle.Text + Language.Current.GetValue("GalaxyStats_UnitCapScale") + unitCapScale.Text + Language.DTotals11 + Game.Instance.Options.GetExpansionsString());
        }

        // If any player has desynced, each player's `LastFullScoreString` is appended below when
        // debug output is on, so the score strings can be compared.
        bool anyDesync = false;
        foreach ( Player player in Game.Instance.players )
        {
            if ( player.HasDesync )
                anyDesync = true;
        }
        // The "waiting" text below appears only when no queued turns remain, i.e. when `NextTurns`
        // is empty.
        bool scoreShouldUpdate = Game.Instance.NextTurns.Count == 0;
        // Walks a fixed 10 player slots, so both `Game.Instance.players` and every scores label
        // array need at least 10 entries. Slots whose player is not a human or AI in the game are
        // left untouched.
        for ( int i = 0; i < 10; i++ )
        {
            Player player = Game.Instance.players[i];
            if ( !player.GetIsHumanOrAIPlayerInTheGame() )
                continue;
            // Adjusted and raw scores are shown side by side, both with thousands separators.
            this.scoresPlayerScoreLabels[i].SetText( player.AdjustedScore.ToString( "#,##0" ) );
            this.scoresPlayerScoreRawLabels[i].SetText( player.Score.ToString( "#,##0" ) );
            // The status text is built from optional fragments in a fixed order. A waiting count,
            // or "not connected" for an unconnected human when this process is the non-sim host. A
            // load percent when `LoadStatus` is non-empty. The last started turn while the waiting
            // message shows. Desync, plus debug score strings. "Dead" when there are no home
            // command stations and homeworld selection is allowed. Handicap as a signed percent,
            // e.g. 10 becomes " (+10%)" and -5 becomes " (-5%)". Trial. Finally "Disabled" for
            // slots that are neither Player nor AI and may still select homeworlds.
            this.scoresPlayerStatusLabels[i].SetText( ( !Game.Instance.IsGameHostNonSim || player.IsConnected || player.Type != PlayerType.Player ? ( ( player.IsBeingWaitedOn && scoreShouldUpdate ) ? "(" + Language.Score_Wait + ": " + player.OutstandingMessages + ") " : "" ) : "(" + Language.Score_NotConn + ") " ) + ( player.LoadStatus != "" ? "(" + player.LoadStatus + "%) " : "" ) + ( WaitingForPlayersMessageIsShowing && Game.Instance.IsGameHostNonSim && player.Type == PlayerType.Player && player.IsLastStartedTurnSet ? "[" + Language.Score_LastTurn + ":" + player.LastStartedTurn + "] " : "" ) + ( player.HasDesync ? "(" + Language.Score_Desync + ")" : "" ) + (anyDesync && Game.Instance.DebugOutputOn ? player.LastFullScoreString : "") + ( player.CommandStationsHome.Count > 0 ? "" : player.GetMaySelectHomeworlds() ? "(" + Language.Score_Dead + ") " : "" ) + (player.HideHandicapOnGalaxyStats ? Language.Current.GetValue("HandicapHiddenByPreset") : player.HandicapInteger != 0 ? " (" + (player.HandicapInteger > 0 ? "+" : "") + player.HandicapInteger + "%)": "") + ((player.IsTrialPlayer || (Game.IsTrialMode && player.Number == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))) ? " (" + Language.Score_Trial + ")" : "") + (player.Type == PlayerType.Player || player.Type == PlayerType.AI || !player.GetMaySelectHomeworlds() ? "" : " (" + Language.Score_Disabled + ")") );
            this.scoresPlayerFPSLabels[i].SetText( player.SyncedLocalDataSim.AverageFramesPerSecond );
            string planetName;
            // A `PlanetNumber` of -10 is shown as the localized "Galaxy" text instead of a planet
            // name.
            if (player.SyncedLocalDataSim.PlanetNumber == -10)
            {
                planetName = Language.Current.GetValue("Galaxy");
            }
            else
            {
                int planetIndex = player.SyncedLocalDataSim.PlanetNumber;
                // Any other value outside the planet list yields an empty name instead of an index
                // error.
                if (0 <= planetIndex && planetIndex < Game.Instance.planets.Count)
                {
                    planetName = Game.Instance.planets[planetIndex].Name;
                }
                else
                {
                    planetName = "";
                }
            }
            this.scoresPlayerCurrentlyViewingButtons[i].SetText( planetName );
            // Only human or closed slots get a switch button. It is visible only on the Scores
            // tab, and it is enabled only when that player allows local control and is not already
            // the player this UI shows.
            if ( player.Type == PlayerType.Player || player.Type == PlayerType.Closed )
            {
                this.scoresPlayerSwitchUIToButtons[i].IsVisible = this.CurrentTab == StatsWindowTab.Scores;
                if ( player.GetEffectiveAllowsLocalControl() && !( player.Number == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                {
                    this.scoresPlayerSwitchUIToButtons[i].IsEnabled = ( this.CurrentTab == StatsWindowTab.Scores );
                }
                else
                {
                    this.scoresPlayerSwitchUIToButtons[i].IsEnabled = false;
                }
            }
            else
            {
                this.scoresPlayerSwitchUIToButtons[i].IsVisible = false;
                this.scoresPlayerSwitchUIToButtons[i].IsEnabled = false;
            }
        }

        this.performanceModeLabel.SetText( Language.Current.GetValue( "CurrentPerformanceMode" ) + Game.Instance.Options.Performance.Text );
        string gameSpeedText = "";
        Color color = ColorMath.LightGreen;
        // Sets the speed analysis by thresholds. Above 110 counts as fast, and it stays green only
        // when `GameSpeed` is positive. Below 60 is very slow (red), and 60 to under 90 is slow
        // (yellow), unless `GameSpeed` is negative, which gives a green "SlowNormal". Exactly 90
        // through 110 counts as normal and green. Example: 120 with `GameSpeed` 0 gives yellow
        // "Fast".
        if ( Game.Instance.Options.Performance.currentRunScale > 110f )
        {
            if ( Game.Instance.GameSpeed > 0 )
                gameSpeedText = Language.Current.GetValue( "GameSpeedLabelFastNormal" );
            else
            {
                gameSpeedText = Language.Current.GetValue( "GameSpeedLabelFast" );
                color = ColorMath.LightYellow;
            }
        }
        else if ( Game.Instance.Options.Performance.currentRunScale < 90f )
        {
            if ( Game.Instance.GameSpeed < 0 )
                gameSpeedText = Language.Current.GetValue( "GameSpeedLabelSlowNormal" );
            else
            {
                if ( Game.Instance.Options.Performance.currentRunScale < 60f )
                {
                    gameSpeedText = Language.Current.GetValue( "GameSpeedLabelVerySlow" );
                    color = ColorMath.LightRed;
                }
                else
                {
                    gameSpeedText = Language.Current.GetValue( "GameSpeedLabelSlow" );
                    color = ColorMath.LightYellow;
                }
            }
        }
        else
            gameSpeedText = Language.Current.GetValue( "GameSpeedLabelNormal" );
        // The scale is printed with format "0", so a fractional value is rounded to a whole
        // percent, e.g. 104.6 shows as "105%".
        this.gameSpeedLabel.SetText( Language.Current.GetValue( "GameSpeedLabel" ) + Game.Instance.Options.Performance.currentRunScale.ToString( "0" ) + "%" );
        this.gameSpeedLabel.InnerColor = color;
        this.gameSpeedAnalysisLabel.SetText( gameSpeedText );
        this.gameSpeedAnalysisLabel.InnerColor = color;

        // `objectivesNeedsRefresh` is set again whenever another tab is shown. As a result,
        // objectives rebuild once each time the tab is entered and then stay static while it
        // remains open.
        if ( this.CurrentTab == InGameStatsWindow.StatsWindowTab.Objectives )
        {
            //we've now "seen" the objectives screen, so any further notifications about more achievements don't need to pop us open
            this.HasViewedObjectives = true;

            if ( this.objectivesNeedsRefresh )
            {
                this.objectivesNeedsRefresh = false;

                this.RefreshObjectivesContent();
            }
        }
        else
        {
            this.objectivesNeedsRefresh = true;
        }

        if (this.CurrentTab == StatsWindowTab.Chat)
        {
            // Chat content rebuilds only after a new line arrives. The flag is cleared before the
            // rebuild so that the next incoming line sets it again.
            if ( this.ChatLineHasComeInSinceLastLogDisplay )
            {
                this.ChatLineHasComeInSinceLastLogDisplay = false;
                this.RefreshChatContent();
            }
        }
        #region reference statistics
        if ( CurrentTab == StatsWindowTab.Reference )
        {
            // A data refresh is always followed by a display refresh, so both flags are cleared
            // together. A display-only refresh reuses the current opponent data.
            if ( this.referencePossibleOpponentsDataNeedsRefresh )
            {
                this.RefreshPossibleOpponentsData();
                this.RefreshPossibleOpponentsDisplay();

                this.referencePossibleOpponentsDataNeedsRefresh = false;
                this.referencePossibleOpponentsDisplayNeedsRefresh = false;
            }
            else if ( this.referencePossibleOpponentsDisplayNeedsRefresh )
            {
                this.RefreshPossibleOpponentsDisplay();
                this.referencePossibleOpponentsDisplayNeedsRefresh = false;
            }

        }
        #endregion
        #region stats military
        if (CurrentTab == StatsWindowTab.StatsMilitary)
        {
            // Shares the same timestamp and force flag as the other live grids. Switching from
            // another grid tab within the same game second therefore shows the previous content
            // until the next second, unless a rebuild was forced.
            if (this.gameSecondOfLastLiveDataGridUpdate < Game.Instance.GameSecond || forceUpdateOfDataGrid)
            {
                this.gameSecondOfLastLiveDataGridUpdate = Game.Instance.GameSecond;
                this.forceUpdateOfDataGrid = false;
                #region military update
                statsMilitaryData.Clear();

                // One row per human or AI player actually in the game, scanning the full players
                // array.
                for (int i = 0; i < Game.Instance.players.Length; i++)
                {
                    Player player = Game.Instance.players[i];
                    if (!player.GetIsHumanOrAIPlayerInTheGame())
                        continue;
                    StatsMilitaryLineItem item = InGameStatsWindow.StatsMilitaryLineItem.Create(player);
                    this.statsMilitaryData.Add(item);
                }
                // Same chained-sorter comparison as the resource grid: null entries are skipped
                // and the first non-zero result decides.
                this.statsMilitaryData.Sort(delegate (InGameStatsWindow.StatsMilitaryLineItem Left, InGameStatsWindow.StatsMilitaryLineItem Right)
                {
                    if (this.statsMilitarySorters == null)
                        return 0; //nothing meaningful

                    int returnValue;
                    for (int i = 0; i < this.statsMilitarySorters.Count; i++)
                    {
                        if (this.statsMilitarySorters[i] == null)
                            continue;
                        returnValue = this.statsMilitarySorters[i](Left, Right);
                        if (returnValue != 0)
                            return returnValue;
                    }
                    return 0;
                });

                this.statsMilitaryGrid.ClearRowCellContents(1, false);

                // Existing data rows exclude the header. Example: 6 items and 4 rows (1 header + 3
                // data) gives 6 - 3 = 3 rows to add.
                int rowsToAdd = this.statsMilitaryData.Count - (this.statsMilitaryGrid.Rows.Count - 1);
                for (int i = 0; i < rowsToAdd; i++)
                {
                    ZenmevelGridRow row = this.statsMilitaryGrid.AddRow();
                    // 22 cells: 10 totals columns, then three groups (military, defensive,
                    // economic), each with a blank spacer cell followed by built, killed and lost.
                    for (int j = 0; j < 22; j++)
                        row.AddCell("", false);
                }

                for (int i = 0; i < this.statsMilitaryData.Count; i++)
                {
                    ZenmevelGridRow row = this.statsMilitaryGrid.Rows[i + 1];
                    StatsMilitaryLineItem item = this.statsMilitaryData[i];
                    int j = 0;

                    row.Cells[j++].Text = item.PlayerName;
                    // The kill-to-loss ratio is printed as a whole-number percent with thousands
                    // separators.
                    row.Cells[j++].Text = item.KillToLossRatio.ToString("#,##0") + "%";
                    row.Cells[j++].Text = item.TotalShipsKilled.ToString("#,##0");
                    row.Cells[j++].Text = item.TotalShipsLost.ToString("#,##0");
                    // AI players show N/A for build and transfer statistics. Killed and lost
                    // counts are still shown for every player type.
                    if (item.PlayerType == PlayerType.AI)
                    {
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                    }
                    else
                    {
                        row.Cells[j++].Text = item.TotalShipsBuilt.ToString("#,##0");
                        row.Cells[j++].Text = item.PercentSurvivingShips.ToString("#,##0");
                        row.Cells[j++].Text = item.TotalShipsSold.ToString("#,##0");
                        row.Cells[j++].Text = item.TotalShipsGiven.ToString("#,##0");
                        row.Cells[j++].Text = item.TotalShipsReceived.ToString("#,##0");
                    }
                    row.Cells[j++].Text = item.TotalShipsReclaimed.ToString("#,##0");
                    // A single space is written as the visual separator before the military group.
                    // The same is done before the defensive and economic groups.
                    row.Cells[j++].Text = " ";
                    if (item.PlayerType == PlayerType.AI)
                        row.Cells[j++].Text = Language.NA;
                    else
                        row.Cells[j++].Text = item.MilitaryShipsBuilt.ToString("#,##0");
                    row.Cells[j++].Text = item.MilitaryShipsKilled.ToString("#,##0");
                    row.Cells[j++].Text = item.MilitaryShipsLost.ToString("#,##0");
                    row.Cells[j++].Text = " ";
                    if (item.PlayerType == PlayerType.AI)
                        row.Cells[j++].Text = Language.NA;
                    else
                        row.Cells[j++].Text = item.DefensiveShipsBuilt.ToString("#,##0");
                    row.Cells[j++].Text = item.DefensiveShipsKilled.ToString("#,##0");
                    row.Cells[j++].Text = item.DefensiveShipsLost.ToString("#,##0");
                    row.Cells[j++].Text = " ";
                    if (item.PlayerType == PlayerType.AI)
                        row.Cells[j++].Text = Language.NA;
                    else
                        row.Cells[j++].Text = item.EconomicShipsBuilt.ToString("#,##0");
                    row.Cells[j++].Text = item.EconomicShipsKilled.ToString("#,##0");
                    row.Cells[j++].Text = item.EconomicShipsLost.ToString("#,##0");
                }
                #endregion
            }
        }
        #endregion
        #region stats economy

        if (CurrentTab == StatsWindowTab.StatsEconomy )
        {
            if ( this.gameSecondOfLastLiveDataGridUpdate < Game.Instance.GameSecond || forceUpdateOfDataGrid )
            {
                this.gameSecondOfLastLiveDataGridUpdate = Game.Instance.GameSecond;
                this.forceUpdateOfDataGrid = false;
                #region eco update
                // Economy rows, like military rows, cover every human or AI player in the game.
                // Only the selected player matters for the resource and ship tabs.
                this.statsEconomyData.Clear();

                for ( int i = 0; i < Game.Instance.players.Length; i++ )
                {
                    Player player = Game.Instance.players[i];
                    if ( !player.GetIsHumanOrAIPlayerInTheGame() )
                        continue;
                    StatsEconomyLineItem item = InGameStatsWindow.StatsEconomyLineItem.Create( player );
                    this.statsEconomyData.Add( item );
                }
                this.statsEconomyData.Sort( delegate( InGameStatsWindow.StatsEconomyLineItem Left, InGameStatsWindow.StatsEconomyLineItem Right )
                {
                    if ( this.statsEconomySorters == null )
                        return 0; //nothing meaningful

                    int returnValue;
                    for ( int i = 0; i < this.statsEconomySorters.Count; i++ )
                    {
                        if ( this.statsEconomySorters[i] == null )
                            continue;
                        returnValue = this.statsEconomySorters[i]( Left, Right );
                        if ( returnValue != 0 )
                            return returnValue;
                    }
                    return 0;
                } );

                this.statsEconomyGrid.ClearRowCellContents( 1, false );

                int rowsToAdd = this.statsEconomyData.Count - ( this.statsEconomyGrid.Rows.Count - 1 );
                for ( int i = 0; i < rowsToAdd; i++ )
                {
                    ZenmevelGridRow row = this.statsEconomyGrid.AddRow();
                    // Rows are created with 17 cells. The loop below writes the first 11: name,
                    // five metal columns, a spacer and four knowledge columns.
                    for ( int j = 0; j < 17; j++ )
                        row.AddCell( "", false );
                }

                for ( int i = 0; i < this.statsEconomyData.Count; i++ )
                {
                    ZenmevelGridRow row = this.statsEconomyGrid.Rows[i + 1];
                    StatsEconomyLineItem item = this.statsEconomyData[i];
                    int j = 0;

                    row.Cells[j++].Text = item.PlayerName;
                    // AI players show N/A for every economy value, but the spacer cell still gets
                    // a blank so the columns stay aligned.
                    if ( item.PlayerType == PlayerType.AI )
                    {
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = " ";
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                        row.Cells[j++].Text = Language.NA;
                    }
                    else
                    {
                        row.Cells[j++].Text = item.MetalGatheredTotal.ToString( "#,##0" );
                        row.Cells[j++].Text = item.MetalSpentTotal.ToString( "#,##0" );
                        row.Cells[j++].Text = item.MetalNet.ToString( "#,##0" );
                        row.Cells[j++].Text = item.BestMetalRate.ToString( "#,##0" );
                        row.Cells[j++].Text = item.LastMetalHarvesterCount.ToString( "#,##0" );
                        row.Cells[j++].Text = " ";
                        row.Cells[j++].Text = item.KnowledgeGathered.ToString( "#,##0" );
                        row.Cells[j++].Text = item.KnowledgeSpent.ToString( "#,##0" );
                        row.Cells[j++].Text = item.KnowledgeNet.ToString( "#,##0" );
                        row.Cells[j++].Text = item.BestKnowledgeRate.ToString( "#,##0" );
                    }
                }
                #endregion
            }
        }
        #endregion
        #region stats tech
        if (CurrentTab == StatsWindowTab.StatsTechnology)
        {
            if (this.gameSecondOfLastLiveDataGridUpdate < Game.Instance.GameSecond || forceUpdateOfDataGrid)
            {
                this.gameSecondOfLastLiveDataGridUpdate = Game.Instance.GameSecond;
                this.forceUpdateOfDataGrid = false;

                this.statsTechnologyData.Clear();

                Player player = null;
                // Header row 0 carries player names in cells 1 to 8, because column 0 holds the
                // tech name. `row` is reused later for the data rows.
                ZenmevelGridRow row = statsTechnologyGrid.Rows[0];
                // Technology stats cover only the first 8 player slots, matching the 8 time
                // columns per row.
                for (int i = 0; i < 8; i++)
                {
                    player = Game.Instance.players[i];
                    if (!player.GetIsHumanOrAIPlayerInTheGame())
                        continue;

                    row.Cells[1 + i].Text = player.Name;
                }
                // Walks every `TechType` value from `None` up to `Max`, skipping any with no
                // prototype. A tech gets a row only if at least one of the first 8 players has an
                // unlock time for it.
                for (TechType type = TechType.None; type < TechType.Max; type++)
                {
                    if (DatabaseContent.TechPrototypes[(int)type] == null)
                        continue;

                    for (int i = 0; i < 8; i++)
                    {
                        if (Game.Instance.players[i].Stats.TechTimes.ContainsKey(type))
                        {
                            this.statsTechnologyData.Add(InGameStatsWindow.StatsTechnologyLineItem.Create(DatabaseContent.TechPrototypes[(int)type], Game.Instance.players));
                            // The break ensures one line item per tech, however many players
                            // unlocked it. `Create` receives the whole players array to fill in
                            // every column.
                            break;
                        }
                    }
                }
                this.statsTechnologyData.Sort(delegate (InGameStatsWindow.StatsTechnologyLineItem Left, InGameStatsWindow.StatsTechnologyLineItem Right)
                {
                    if (this.statsTechnologySorters == null)
                        return 0; //nothing meaningful

                    int returnValue;
                    for (int i = 0; i < this.statsTechnologySorters.Count; i++)
                    {
                        if (this.statsTechnologySorters[i] == null)
                            continue;
                        returnValue = this.statsTechnologySorters[i](Left, Right);
                        if (returnValue != 0)
                            return returnValue;
                    }
                    return 0;
                });

                this.statsTechnologyGrid.ClearRowCellContents(1, false);

                // Nine cells per row: the tech name plus one time per player column.
                int rowsToAdd = this.statsTechnologyData.Count - (this.statsTechnologyGrid.Rows.Count - 1);
                for (int i = 0; i < rowsToAdd; i++)
                {
                    ZenmevelGridRow newRow = this.statsTechnologyGrid.AddRow();
                    for (int j = 0; j < 9; j++)
                        newRow.AddCell("", false);
                }

                for (int i = 0; i < this.statsTechnologyData.Count; i++)
                {
                    row = this.statsTechnologyGrid.Rows[i + 1];
                    StatsTechnologyLineItem item = this.statsTechnologyData[i];
                    int j = 0;

                    row.Cells[j++].Text = item.TechName;
                    for (int k = 0; k < 8; k++)
                    {
                        int techTime = item.TechUnlockTimes[k];
                        // An unlock time of -1 means that player has no time for this tech, and
                        // the cell is left as a blank space. Any other value is formatted as a
                        // timespan.
                        if (techTime == -1)
                            row.Cells[j++].Text = " ";
                        else
                            row.Cells[j++].Text = Configuration.ToTimespanString(techTime);
                    }

                }
            }
        }
        #endregion

        #region stats ships by player
        if (this.CurrentTab == InGameStatsWindow.StatsWindowTab.StatsShipsByPlayer)
        {
            if (this.gameSecondOfLastLiveDataGridUpdate < Game.Instance.GameSecond || forceUpdateOfDataGrid)
            {
                this.gameSecondOfLastLiveDataGridUpdate = Game.Instance.GameSecond;
                this.forceUpdateOfDataGrid = false;

                // Lists ship statistics for the player chosen in the shared dropdown.
                Player player = this.liveDataGridPlayerSelect.GetSelectedItem();

                this.statsShipsByPlayerData.Clear();

                // The loop variable is the enum itself, cast to `int` for indexing, so `UnitTypes`
                // is treated as indexed by `ForegroundObjectType`. Null slots are skipped.
                for (ForegroundObjectType i = 0; (int)i < player.UnitTypes.Length; i++)
                {
                    if (player.UnitTypes[(int)i] == null)
                        continue;
                    ForegroundUnitType type = player.UnitTypes[(int)i];
                    StatsShipsByPlayerLineItem item = InGameStatsWindow.StatsShipsByPlayerLineItem.Create(type, player);
                    // Types this player never built, killed, lost or lost to the enemy are left
                    // out, so the grid shows only types that took part.
                    if (item.Built == 0 && item.Killed == 0 && item.KilledBy == 0 && item.Lost == 0)
                        continue;
                    this.statsShipsByPlayerData.Add(item);
                }
                this.statsShipsByPlayerData.Sort( delegate( InGameStatsWindow.StatsShipsByPlayerLineItem Left, InGameStatsWindow.StatsShipsByPlayerLineItem Right )
                {
                    if ( this.statsShipsByPlayerSorters == null )
                        return 0; //nothing meaningful

                    int returnValue;
                    for ( int i = 0; i < this.statsShipsByPlayerSorters.Count; i++ )
                    {
                        if ( this.statsShipsByPlayerSorters[i] == null )
                            continue;
                        returnValue = this.statsShipsByPlayerSorters[i]( Left, Right );
                        if ( returnValue != 0 )
                            return returnValue;
                    }

                    // When every sorter ties or the list is empty, rows fall back to comparing
                    // `ObjectTypeName`, so ties get a name-based order here, unlike the other
                    // grids.
                    return Left.ObjectTypeName.CompareTo(Right.ObjectTypeName);
                } );

                this.statsShipsByPlayerGrid.ClearRowCellContents( 1, false );

                int rowsToAdd = this.statsShipsByPlayerData.Count - ( this.statsShipsByPlayerGrid.Rows.Count - 1 );
                for ( int i = 0; i < rowsToAdd; i++ )
                {
                    ZenmevelGridRow row = this.statsShipsByPlayerGrid.AddRow();
                    for ( int j = 0; j < 5 ; j++ )
                        row.AddCell( "", false );
                }

                for ( int i = 0; i < this.statsShipsByPlayerData.Count; i++ )
                {
                    ZenmevelGridRow row = this.statsShipsByPlayerGrid.Rows[i + 1];
                    StatsShipsByPlayerLineItem item = this.statsShipsByPlayerData[i];
                    int j = 0;
                    row.Cells[j++].Text = item.ObjectTypeName;
                    // The N/A decision uses the selected player's type, so every row shows N/A for
                    // built when an AI is selected.
                    if ( player.Type == PlayerType.AI )
                        row.Cells[j++].Text = Language.NA;
                    else
                        row.Cells[j++].Text = item.Built.ToString( "#,##0" );
                    row.Cells[j++].Text = item.Killed.ToString( "#,##0" );
                    // Cell order is name, built, killed, lost, killed-by. Lost comes before
                    // killed-by, unlike the order used in the filter above.
                    row.Cells[j++].Text = item.Lost.ToString( "#,##0" );
                    row.Cells[j++].Text = item.KilledBy.ToString( "#,##0" );
                }
            }
        }
        #endregion

        #region stats types by player
        if (this.CurrentTab == InGameStatsWindow.StatsWindowTab.StatsTypesByPlayer)
        {
            if (this.gameSecondOfLastLiveDataGridUpdate < Game.Instance.GameSecond || forceUpdateOfDataGrid)
            {
                this.gameSecondOfLastLiveDataGridUpdate = Game.Instance.GameSecond;
                this.forceUpdateOfDataGrid = false;

                Player player = this.liveDataGridPlayerSelect.GetSelectedItem();

                this.statsTypesByPlayerData.Clear();
                // Unit types are grouped by their `Immutable.ShipType`. `AddDataFrom` adds each
                // type's figures into the single row for its group.
                for (ForegroundObjectType i = 0; (int)i < player.UnitTypes.Length; i++)
                {
                    if (player.UnitTypes[(int)i] == null)
                        continue;
                    ForegroundUnitType type = player.UnitTypes[(int)i];

                    bool foundPriorListing = false;
                    for (int j = 0; j < this.statsTypesByPlayerData.Count; j++)
                    {
                        if (this.statsTypesByPlayerData[j].ShipType != type.Immutable.ShipType)
                            continue;
                        foundPriorListing = true;
                        this.statsTypesByPlayerData[j].AddDataFrom(type, player);
                        break;
                    }
                    if (!foundPriorListing)
                    {
                        // The first type seen in a group creates the row and then adds its own
                        // data immediately, so it is counted exactly once.
                        StatsTypesByPlayerLineItem lineItem = InGameStatsWindow.StatsTypesByPlayerLineItem.Create(type);
                        lineItem.AddDataFrom(type, player);
                        this.statsTypesByPlayerData.Add(lineItem);
                    }
                }
                // Groups whose four totals are all zero are removed. The loop runs backwards so
                // that `RemoveAt` does not shift items that have not been checked yet.
                for ( int i = statsTypesByPlayerData.Count-1; i >= 0; i-- )
                {
                    StatsTypesByPlayerLineItem item = statsTypesByPlayerData[i];
                    if (item.Built != 0 || item.Killed != 0 || item.KilledBy != 0 || item.Lost != 0)
                        continue;
                    statsTypesByPlayerData.RemoveAt(i);
                }
                this.statsTypesByPlayerData.Sort( delegate( InGameStatsWindow.StatsTypesByPlayerLineItem Left, InGameStatsWindow.StatsTypesByPlayerLineItem Right )
                {
                    // Null items or a missing sorter list compare as equal. Otherwise the first
                    // non-zero sorter decides.
                    if ( Left == null || Right == null || this.statsTypesByPlayerSorters == null )
                        return 0; //nothing meaningful

                    int returnValue;
                    for ( int i = 0; i < this.statsTypesByPlayerSorters.Count; i++ )
                    {
                        if ( this.statsTypesByPlayerSorters[i] == null )
                            continue;
                        returnValue = this.statsTypesByPlayerSorters[i]( Left, Right );
                        if ( returnValue != 0 )
                            return returnValue;
                    }
                    return 0;
                } );

                this.statsTypesByPlayerGrid.ClearRowCellContents( 1, false );

                // Same row arithmetic as the other grids: data rows needed minus existing
                // non-header rows, with nothing added when the result is zero or less.
                int rowsToAdd = this.statsTypesByPlayerData.Count - ( this.statsTypesByPlayerGrid.Rows.Count - 1 );
                for ( int i = 0; i < rowsToAdd; i++ )
                {
                    ZenmevelGridRow row = this.statsTypesByPlayerGrid.AddRow();
                    for ( int j = 0; j < 5 ; j++ )
                        row.AddCell( "", false );
                }

                for ( int i = 0; i < this.statsTypesByPlayerData.Count; i++ )
                {
                    ZenmevelGridRow row = this.statsTypesByPlayerGrid.Rows[i + 1];
                    StatsTypesByPlayerLineItem item = this.statsTypesByPlayerData[i];
                    int j = 0;
                    row.Cells[j++].Text = item.ShipTypeName;
                    // As on the ships tab, selecting an AI player shows N/A in the built column of
                    // every row.
                    if ( player.Type == PlayerType.AI )
                        row.Cells[j++].Text = Language.NA;
                    else
                        row.Cells[j++].Text = item.Built.ToString( "#,##0" );
                    row.Cells[j++].Text = item.Killed.ToString( "#,##0" );
                    row.Cells[j++].Text = item.Lost.ToString( "#,##0" );
                    row.Cells[j++].Text = item.KilledBy.ToString( "#,##0" );
                }
            }
        }
        #endregion

        // Always returns true.
        return true;
    }
    #endregion
}
