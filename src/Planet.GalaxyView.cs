/*
 * Draws one planet's marker on the galaxy map through the given UnityRenderer, either for the
 * pre-game lobby or for the in-game galaxy view. The code first resolves and caches the
 * starting-bonus ship icon. It then decides whether the planet is visible and draws flares, the
 * planet image, and an ownership ring or small image tinted by reinforcement and inbound-wave
 * state. In game it adds priority text, an AI level badge and a hostile-ship count. It then adds
 * one label chosen by Game.Instance.GalaxyDisplay and narrowed by Game.Instance.GalaxyFilter. Most
 * of these labels are anchored three units left of and sixteen units above the planet center.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Planet {
    /// <summary>
    /// IsForLobby switches on lobby rules: bonus-ship icons, no obstacles, and none of the in-game
    /// text. Nothing is returned, but the call writes StartingBonusShipTypeImage,
    /// StartingBonusShipTypeBorderImage and ShowGalaxyTextAbove as side effects, and every draw
    /// goes through R.
    /// </summary>
    public void RenderGalaxyView(UnityRenderer R, bool IsForLobby) {
        // Offroad planets are skipped entirely while the offroad scenario reports no champion
        // players. The early return also skips the bonus-image caching below.
        if (IsOffroad && !OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers())
            return;
        // The image lookup runs only while the cached icon is null. After one successful call the
        // icon is stored and later calls skip this block, so the per-frame cost is paid once per
        // planet.
        if (StartingBonusShipType != ShipType.None && StartingBonusShipTypeImage == null) {
            // The key prefix is the far-zoom image name of the prototype, indexed by the integer
            // value of the bonus ship type. A prefix "P" is looked up as "P/Icon32" first, then as
            // "P/Icon".
            string Prefix = DatabaseContent.FgTriangleAndBonusPrototypes[(int)StartingBonusShipType].UnitData.Immutable.Animator.FarZoomImageName;
            GameImage mayBeNull1 = Game.Instance.GetGameImage(Prefix + "/Icon32");
            // When the 32-suffixed icon exists, the border is taken from the same 32-suffixed
            // family. Otherwise both the icon and the border fall back to the unsuffixed names.
            if (mayBeNull1 != null) {
                StartingBonusShipTypeImage = mayBeNull1;
                StartingBonusShipTypeBorderImage = Game.Instance.GetGameImage(Prefix + "/Border32");
            }
            else {
                StartingBonusShipTypeImage = Game.Instance.GetGameImage(Prefix + "/Icon");
                StartingBonusShipTypeBorderImage = Game.Instance.GetGameImage(Prefix + "/Border");
            }

            // If neither icon variant resolved, an Exception naming the ship type is thrown, which
            // ends this call before anything is drawn.
            if (StartingBonusShipTypeImage == null)
                throw new Exception("Lobby image for " + StartingBonusShipType + " is null!");
        }
        // Visibility gate. The planet is drawn if it is known to humans, or removed from the game
        // and not nomad, or a bonus planet in the lobby. On top of that, obstacles are never drawn
        // in the lobby. For example, a known obstacle passes in game but fails the second clause
        // in the lobby.
        if ((KnownToHumans() || (IsRemovedFromGame && !IsNomad) || (StartingBonusShipType != ShipType.None && IsForLobby)) && (!IsForLobby || !IsObstacle)) {
            // Every image and label below is positioned relative to this center point.
            ZenmevelPoint ScreenPoint = DisplayOnly_EffectiveGalaxyLocationCenter;
            // A shared flare image is drawn beneath the planet whenever any event flare creator is
            // registered here, whichever team created it.
            if (FgEventFlareCreators != null && FgEventFlareCreators.Count > 0)
                R.DrawImage(Flare.flareImages[3], (float)ScreenPoint.X, (float)ScreenPoint.Y, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetCirclesBySeries);
            // Only the first flare sent by a player on the viewing player's team is rendered. The
            // break stops the loop, so several allied flares show as one.
            if (Flares != null) {
                foreach (Flare flare in Flares) {
                    if (!Player.AreSameTeam(flare.FromPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                        continue;
                    flare.RenderGalaxy(R);
                    break;
                }
            }
            // Obstacles rotate with GalaxyRotationDegreesNonSim, while the main image of a normal
            // planet is always drawn at 0 degrees.
            if (Image != null)
                R.DrawImage(Image, (float)ScreenPoint.X, (float)ScreenPoint.Y, ColorMath.White, Image.PreferredShader, !IsObstacle ? 0.0f : GalaxyRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsMainBySeries);
            // Count totals the ships of non-cross-planet inbound waves, and lastTimeSecond keeps
            // the earliest emerge second, with -1 meaning none. Both are gathered only when the
            // human team has a warp detector here. Count drives the red or black tint below and
            // the DetectedWave label.
            int Count = 0;
            // This is computed once and reused by the DetectedWave case further down.
            bool hasWarpDetector = DoesHumanTeamHaveWarpDetectorHere();
            int lastTimeSecond = -1;
            // While AIMods[7] is set, no waves are gathered. Count then stays 0, which suppresses
            // both the wave tint and the DetectedWave label.
            if (!Game.Instance.Options.AIMods[7]) {
                foreach (InboundWave wave in InboundWaves) {
                    if (!wave.IsCrossPlanetAttack && hasWarpDetector) {
                        Count += wave.TotalShipsInWave;
                        // The -1 sentinel accepts the first wave. After that the smaller emerge
                        // second wins: waves at 500 and 320 leave 320.
                        if (lastTimeSecond == -1 || lastTimeSecond > wave.GameSecondToEmerge)
                            lastTimeSecond = wave.GameSecondToEmerge;
                    }
                }
            }
            // The reinforcement tint never applies in the lobby.
            bool isLikelyToReinforce = !IsForLobby && IsLikelyToReinforce;
            // Tint precedence: white by default, red when reinforcement is likely, then detected
            // incoming ships override with black in the alternate building-color mode or red
            // otherwise. The result colors the ring and the small image, but not the mask or the
            // bonus icon.
            Color color = ColorMath.White;
            if (isLikelyToReinforce && KnownToHumans())
                color = ColorMath.Red;
            if (Count > 0 && KnownToHumans()) {
                if (Circle.UseAltColorForBuilding)
                    color = ColorMath.Black;
                else
                    color = ColorMath.Red;
            }
            // Obstacles get only their main image. All overlays and text below are skipped for
            // them.
            if (!IsObstacle) {
                // ShowGalaxyTextAbove becomes true when the non-GUI mouse point lies within
                // GalaxyRadius of the center, using the fast approximate distance with
                // GalaxyRadius as its extra argument. This is the same test in the lobby and in
                // game.
                if (IsForLobby)
                    ShowGalaxyTextAbove = Mat.ApproxDistanceBetweenPointsFast(ZenmevelMouseInput.NonGUIInstance.ScreenPoint, ScreenPoint, GalaxyRadius) <= GalaxyRadius;
                else
                    ShowGalaxyTextAbove = Mat.ApproxDistanceBetweenPointsFast(ZenmevelMouseInput.NonGUIInstance.ScreenPoint, ScreenPoint, GalaxyRadius) <= GalaxyRadius;

                // IsFiredOnDrawSkip suppresses only the marker overlays: bonus icon, ring or small
                // image. The notes icon and all text below still draw.
                if (!IsFiredOnDrawSkip) {
                    // Exactly one overlay style is chosen: the lobby bonus icon if cached, else
                    // the ownership ring when a command station exists and the controller color
                    // isn't white, else the small image.
                    if (StartingBonusShipTypeImage != null && IsForLobby) {
                        // The bonus icon takes the controller's color on the first overlay layer,
                        // and its border is always yellow on the second overlay layer.
                        Color upOrDown = ControllingPlayerColor;
                        R.DrawImage(StartingBonusShipTypeImage, (float)ScreenPoint.X, (float)ScreenPoint.Y, upOrDown, ShaderType.Normal, 0, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsOverlay1BySeries);
                        R.DrawImage(StartingBonusShipTypeBorderImage, (float)ScreenPoint.X, (float)ScreenPoint.Y, ColorMath.Yellow, ShaderType.Normal, 0, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsOverlay2BySeries);
                    }
                    else if (OrbitalCommandStation != null && ControllingPlayerColor != ColorMath.White) {
                        // A station counts as home if either its immutable AI-home flag is set or
                        // its type is the home command station type.
                        bool isHome = OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation || OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome;

                        // In the lobby the home ring is never chosen, so home planets look like
                        // other planets of their kind. In game the order is home, offroad, nomad,
                        // then plain.
                        GameImage galaxyImage;
                        if (IsForLobby) {
                            if (IsOffroad)
                                galaxyImage = GalaxyOffroadImage;
                            else if (IsNomad)
                                galaxyImage = GalaxyNomadImage;
                            else
                                galaxyImage = GalaxyImage;
                        }
                        else if (isHome)
                            galaxyImage = GalaxyHomeImage;
                        else if (IsOffroad)
                            galaxyImage = GalaxyOffroadImage;
                        else if (IsNomad)
                            galaxyImage = GalaxyNomadImage;
                        else
                            galaxyImage = GalaxyImage;

                        // The ring carries the threat tint computed above and rotates with the
                        // galaxy.
                        R.DrawImage(galaxyImage, (float)ScreenPoint.X, (float)ScreenPoint.Y, color, galaxyImage.PreferredShader, GalaxyRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsOverlay1BySeries);

                        // The mask choice mirrors the ring choice, except that offroad planets get
                        // no mask at all in either context.
                        GameImage maskImage;
                        if (IsForLobby) {
                            if (IsOffroad)
                                maskImage = null;
                            else if (IsNomad)
                                maskImage = GalaxyNomadMaskImage;
                            else
                                maskImage = GalaxyMaskImage;
                        }
                        else if (isHome)
                            maskImage = GalaxyHomeMaskImage;
                        else if (IsOffroad)
                            maskImage = null;
                        else if (IsNomad)
                            maskImage = GalaxyNomadMaskImage;
                        else
                            maskImage = GalaxyMaskImage;

                        // The mask carries the controller's color on the second overlay layer, so
                        // owner color and threat tint can show together. It is skipped for offroad
                        // planets.
                        if (maskImage != null)
                            R.DrawImage(maskImage, (float)ScreenPoint.X, (float)ScreenPoint.Y, ControllingPlayerColor, maskImage.PreferredShader, GalaxyRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsOverlay2BySeries);
                    }
                    else {
                        // In the lobby, controllers 0 through 7 replace the tint with their own
                        // color. Any other controller value keeps the tint computed above.
                        if (IsForLobby && ControllingPlayer >= 0 && ControllingPlayer < 8)
                            color = ControllingPlayerColor;
                        GameImage smallImage;
                        // A removed planet shows the destroyed image even if it is also offroad or
                        // nomad.
                        if (IsRemovedFromGame)
                            smallImage = GalaxyDestroyedImage;
                        else if (IsOffroad)
                            smallImage = GalaxyOffroadSmallImage;
                        else if (IsNomad)
                            smallImage = GalaxyNomadSmallImage;
                        else
                            smallImage = GalaxySmallImage;
                        // In the lobby, a planet that is not a valid starting position is drawn
                        // white, overriding any tint or player color.
                        R.DrawImage(smallImage, (float)ScreenPoint.X, (float)ScreenPoint.Y, (IsForLobby && !IsValidStartingPosition) ? ColorMath.White : color, smallImage.PreferredShader, GalaxyRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsOverlay1BySeries);
                    }
                }

                // In game, planets with notes get WarpIconImage, shifted right and up by
                // DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS. It uses the additive-double shader,
                // yellow in alternate color mode and orange otherwise.
                if ((Notes != "") && !IsForLobby)
                    R.DrawImage(WarpIconImage, (float)ScreenPoint.X + DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS, (float)ScreenPoint.Y - DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS, Circle.UseAltColorForBuilding ? ColorMath.Yellow : ColorMath.Orange, ShaderType.AdditiveDouble, GalaxyRotationDegreesNonSim, DrawFrom.CenterScreen, DrawLayer.GalaxyViewPlanetsOverlay3BySeries);

                // PlanetPriorities is indexed by the viewing player's number. A negative value
                // means no priority. Non-negative values also index PlanetPriorityColorsInner,
                // which must therefore cover every priority that can be set.
                int priorityForLocalPlayer = PlanetPriorities[Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)];
                // Everything from here on is drawn only in game, never in the lobby.
                if (!IsForLobby) {
                    if (priorityForLocalPlayer >= 0)
                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CursorPriority") + priorityForLocalPlayer, ScreenPoint.X - PLANET_DATA_VERSION, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, PlanetPriorityColorsInner[priorityForLocalPlayer], FontType.TinyBold, DrawIn.ScreenUnits);

                    // The level badge needs three things: a controller of 8 or more (or a running
                    // tutorial with a controller above 0), then scouting or a fog type that
                    // reveals ownership, then tech level above 2, an upgrade, or a player home
                    // planet. Controller 9, scouted once, tech level 3 shows badge 3.
                    if ((ControllingPlayer >= 8 || (Game.Instance.CurrentTutorial != null && ControllingPlayer > 0)) && (LastScoutedGameSecond > 0 || Game.Instance.Options.FowType == FogOfWarType.None || Game.Instance.Options.FowType == FogOfWarType.PlanetOwnershipAlwaysVisible) && (AIOriginalTechLevel > 2 || AIUpgradeTechLevelAmount > 0 || PlayerHomePlanet >= 0)) {
                        int AiTechLevel = AIOriginalTechLevel;
                        // Player home planets always show badge 5, whatever the AI tech level.
                        if (PlayerHomePlanet >= 0)
                            AiTechLevel = 5;
                        // The original tech level is used directly as the index, so an upgrade
                        // alone shows the unupgraded level's badge. ShipLevelImages must cover
                        // every level that can reach this line.
                        GameImage LevelImage = ForegroundObject.ShipLevelImages[AiTechLevel];
                        R.DrawImage(LevelImage, (float)ScreenPoint.X - 16, (float)ScreenPoint.Y - 4, DrawFrom.UpperLeftScreen, DrawLayer.GalaxyViewPlanetsOverlay3BySeries);
                    }

                    // Slot 0 of TeamUnits supplies the team-wide Human* lists used below.
                    // PlayerUnits indexed by the viewing player supplies that player's own lists.
                    PlanetUnitRollup HumanRollup = TeamUnits[0];
                    PlanetUnitHumanRollup HumansWhoControlHere = PlayerUnits[Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)];
                    // This is true when the controller is on the viewing player's team, not only
                    // when the controller is that player.
                    bool isLocalPlayerControlled = Player.AreSameTeam(ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
                    // The hostile-ship count appears only on team-held planets or where allied
                    // scouts are present.
                    if (isLocalPlayerControlled || HumanRollup.HumanAlliedScouts.Count > 0) {
                        string prefix = "";
                        bool isCombat = false;
                        // Only MobileMilitaryFirepower switches this label to strength mode. The
                        // other firepower filters still show plain counts here.
                        switch (Game.Instance.GalaxyFilter) {
                            case GalaxyDisplayFilter.MobileMilitaryFirepower:
                                isCombat = true;
                                prefix = Language.StrengthPrefix;
                                break;
                        }
                        // In count mode, a positive barracks or carrier count is appended in
                        // parentheses: 12 dangerous ships with 3 housed shows "12 (3)". Strength
                        // mode shows the prefix and the strength with no parentheses.
                        long dangerousShips = GetDangerousAIShipCount(isCombat);
                        string displayText = null;
                        if (!isCombat) {
                            long barracksOrCarrier = GetCountOfDangerousAIShipsInBarracksOrCarriers();
                            if (barracksOrCarrier > 0)
                                displayText = prefix + dangerousShips + " (" + barracksOrCarrier + ")";
                        }
                        if (displayText == null)
                            displayText = prefix + dangerousShips;
                        // The label is drawn only when the main value is positive, so ships that
                        // exist only in barracks or carriers show nothing. It sits below the
                        // center, anchored down, in light red.
                        if (dangerousShips > 0)
                            R.DrawDelayedGUITextAutosized(displayText, ScreenPoint.X, ScreenPoint.Y + DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS, 1000, AnchorLocation.Down, ColorMath.LightRed, FontType.SmallInfo, DrawIn.ScreenUnits);
                    }
                    // In FindShips input mode, the find counts replace every galaxy-display label.
                    // FindCount 4 with TransportFindCount 2 shows "4 (2)". The color depends on
                    // whether this planet is the selected find and on the alternate color mode.
                    if (Game.Instance.InputMode == InputMode.FindShips) {
                        if (FindCount > 0 || TransportFindCount > 0) {
                            string valueToDisplay = FindCount + (TransportFindCount > 0 ? (" (" + TransportFindCount + ")") : "");
                            R.DrawDelayedGUITextAutosized(valueToDisplay, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, IsFindSelected ? (Circle.UseAltColorForBuilding ? ColorMath.LightGreen : ColorMath.White) : (Circle.UseAltColorForBuilding ? ColorMath.White : ColorMath.LightOrange), FontType.SmallInfo, DrawIn.ScreenUnits);
                        }
                    }
                    else {
                        int PlayerNumber = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                        GalaxyDisplayFilter galaxyFilter = Game.Instance.GalaxyFilter;

                        // IsEnemyCheckOwner starts true and is narrowed by the ownership filters
                        // below to whether this planet's controller matches the filter. Several
                        // display modes use it as a gate.
                        bool IsEnemyCheckOwner = true;
                        // BeatOnCombat limits transport scans to unofficial mobile military.
                        // IsCombat makes every sum use GetCurrentStrength instead of 1. Prefix is
                        // prepended only in strength mode.
                        bool BeatOnCombat = false;
                        string Prefix = "";
                        bool IsCombat = false;

                        // All five firepower filters switch on strength mode and the strength
                        // prefix.
                        switch (galaxyFilter) {
                            case GalaxyDisplayFilter.AllFirepower:
                            case GalaxyDisplayFilter.MyFirepower:
                            case GalaxyDisplayFilter.AlliedFirepower:
                            case GalaxyDisplayFilter.MyAndAlliedFirepower:
                            case GalaxyDisplayFilter.MobileMilitaryFirepower:
                                BeatOnCombat = true;
                                IsCombat = true;
                                Prefix = Language.StrengthPrefix;
                                break;
                        }

                        // By default "mine" is the viewing player's units here and the other list
                        // is the team's non-blind units. The mobile-military filters swap in
                        // narrower lists.
                        List<ForegroundObject> ForegroundObjects = HumansWhoControlHere.Units;
                        List<ForegroundObject> ForegroundObjectsEnemy = HumanRollup.HumanAlliedNonBlind;

                        switch (galaxyFilter) {
                            case GalaxyDisplayFilter.MyUnits:
                            case GalaxyDisplayFilter.MyFirepower:
                                // The My filters pass only when the viewing player personally
                                // controls the planet.
                                IsEnemyCheckOwner = ControllingPlayer == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                                break;
                            case GalaxyDisplayFilter.AlliedUnits:
                            case GalaxyDisplayFilter.AlliedFirepower:
                                // The Allied filters pass only for a teammate's planet that the
                                // viewing player does not control.
                                IsEnemyCheckOwner = ControllingPlayer != Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && Player.AreSameTeam(ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
                                break;
                            case GalaxyDisplayFilter.MyAndAlliedUnits:
                            case GalaxyDisplayFilter.MyAndAlliedFirepower:
                                IsEnemyCheckOwner = Player.AreSameTeam(ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor));
                                break;
                            // The mobile-military filters rewrite the local galaxyFilter to
                            // AllUnits or AllFirepower, so later checks against the All filters
                            // treat them as unrestricted. Game.Instance.GalaxyFilter itself is
                            // left unchanged, and the Custom and DetectedShips case reads that
                            // original value.
                            case GalaxyDisplayFilter.MobileMilitaryUnits:
                                BeatOnCombat = true;
                                ForegroundObjects = HumansWhoControlHere.HumanMyUnofficialMobileMilitary;
                                ForegroundObjectsEnemy = HumanRollup.HumanAlliedUnofficialMobileMilitary;
                                galaxyFilter = GalaxyDisplayFilter.AllUnits;
                                break;
                            case GalaxyDisplayFilter.MobileMilitaryFirepower:
                                BeatOnCombat = true;
                                ForegroundObjects = HumansWhoControlHere.HumanMyUnofficialMobileMilitary;
                                ForegroundObjectsEnemy = HumanRollup.HumanAlliedUnofficialMobileMilitary;
                                galaxyFilter = GalaxyDisplayFilter.AllFirepower;
                                break;
                        }

                        // Sums are kept as FInt and converted with IntValue once the loops finish.
                        FInt myFirepowerOrCount = Mat.Zero;
                        FInt enemyFirepowerOrCount = Mat.Zero;

                        // Own units count only while their ActionStatus is Normal. The team list
                        // below has no such check.
                        for (int i = 0; i < ForegroundObjects.Count; i++) {
                            if (ForegroundObjects[i].ActionStatus != ActionStatus.Normal)
                                continue;
                            if (IsCombat)
                                myFirepowerOrCount += ForegroundObjects[i].GetCurrentStrength();
                            else
                                myFirepowerOrCount += 1;
                        }

                        for (int i = 0; i < ForegroundObjectsEnemy.Count; i++) {
                            if (IsCombat)
                                enemyFirepowerOrCount += ForegroundObjectsEnemy[i].GetCurrentStrength();
                            else
                                enemyFirepowerOrCount += 1;
                        }

                        // After this subtraction the value is the team list's total beyond the
                        // viewing player's own list. A team total of 30 against own 18 leaves 12.
                        enemyFirepowerOrCount -= myFirepowerOrCount;

                        int myFOC = myFirepowerOrCount.IntValue;
                        int enFOC = enemyFirepowerOrCount.IntValue;

                        // The remaining cases each pick one label from the display mode. Most draw
                        // only when their value is positive.
                        switch (Game.Instance.GalaxyDisplay) {
                            // Shows the viewing player's units here, with passengers of theirs
                            // found in the team's possible transports in parentheses. myFOC 5 with
                            // 2 passengers shows "5 (2)", with the prefix before each number in
                            // strength mode.
                            case GalaxyDisplayMode.PlayersTransportShips:
                                FInt myFirepowerOrCountT = Mat.Zero;

                                foreach (ForegroundObject FO in HumanRollup.HumanPossiblyContainedInTransports) {
                                    // Units with no transport list are skipped, so only actual
                                    // carriers are scanned.
                                    if (FO.TransportObjects == null)
                                        continue;
                                    foreach (ForegroundObject FOT in FO.TransportObjects) {
                                        // Under the mobile-military filters, passengers that
                                        // aren't unofficial mobile military are ignored.
                                        if (BeatOnCombat && !FOT.UnitData.Immutable.IsUnofficialMobileMilitary) continue;
                                        if (FOT.UnitData.PlayerNumber != PlayerNumber)
                                            continue;
                                        if (IsCombat)
                                            myFirepowerOrCountT += FOT.GetCurrentStrength();
                                        else
                                            myFirepowerOrCountT += 1;
                                    }
                                }
                                int myFOCT = myFirepowerOrCountT.IntValue;
                                if (myFOC > 0 || myFOCT > 0)
                                    R.DrawDelayedGUITextAutosized(Prefix + myFOC + (myFOCT > 0 ? (" (" + Prefix + myFOCT + ")") : ""), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.YouBlue, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            // This mirrors the players case, but counts passengers owned by anyone
                            // other than the viewing player and shows enFOC in allied yellow.
                            case GalaxyDisplayMode.AlliesTransportShips:
                                FInt enemyFirepowerOrCountT = Mat.Zero;

                                foreach (ForegroundObject FO in HumanRollup.HumanPossiblyContainedInTransports) {
                                    if (FO.TransportObjects == null)
                                        continue;
                                    foreach (ForegroundObject FOT in FO.TransportObjects) {
                                        if (BeatOnCombat && !FOT.UnitData.Immutable.IsUnofficialMobileMilitary) continue;
                                        if (FOT.UnitData.PlayerNumber == PlayerNumber)
                                            continue;
                                        if (IsCombat)
                                            enemyFirepowerOrCountT += FOT.GetCurrentStrength();
                                        else
                                            enemyFirepowerOrCountT += 1;
                                    }
                                }
                                int enFOCT = enemyFirepowerOrCountT.IntValue;
                                if (enFOC > 0 || enFOCT > 0)
                                    R.DrawDelayedGUITextAutosized(Prefix + enFOC + (enFOCT > 0 ? (" (" + Prefix + enFOCT + ")") : ""), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.AlliesYellow, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            // Counts passengers of every owner. The main number, enFOC plus myFOC,
                            // equals the team list total. The label is blue when the viewing
                            // player has anything here and yellow otherwise.
                            case GalaxyDisplayMode.AllTransportShips:
                                FInt firepowerOrCountTTotal = Mat.Zero;

                                foreach (ForegroundObject FO in HumanRollup.HumanPossiblyContainedInTransports) {
                                    if (FO.TransportObjects == null)
                                        continue;
                                    foreach (ForegroundObject FOT in FO.TransportObjects) {
                                        if (BeatOnCombat && !FOT.UnitData.Immutable.IsUnofficialMobileMilitary) continue;
                                        if (IsCombat)
                                            firepowerOrCountTTotal += FOT.GetCurrentStrength();
                                        else
                                            firepowerOrCountTTotal += 1;
                                    }
                                }
                                int enFOCTT = firepowerOrCountTTotal.IntValue;
                                if (myFOC > 0 || enFOC > 0 || enFOCTT > 0)
                                    R.DrawDelayedGUITextAutosized(Prefix + (enFOC + myFOC) + (enFOCTT > 0 ? (" (" + Prefix + enFOCTT + ")") : ""), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, myFOC != 0 ? ColorMath.YouBlue : ColorMath.AlliesYellow, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            // On team-held planets that pass the owner check, shows harvester and
                            // capsule counts as "a/b", for example 3 and 2 as "3/2". Other planets
                            // that were scouted show the capsule count alone, and only under the
                            // All filters.
                            case GalaxyDisplayMode.DetectedMines:
                                if (isLocalPlayerControlled) {
                                    if (IsEnemyCheckOwner) {
                                        int counta = FgMetalHarvesters.Count;
                                        int countb = FgEnergyCapsules.Count;
                                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountMetal") + counta + "/" + countb, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightGreen, FontType.SmallInfo, DrawIn.ScreenUnits);
                                    }
                                }
                                else if (LastScoutedGameSecond > 0 && (galaxyFilter == GalaxyDisplayFilter.AllUnits || galaxyFilter == GalaxyDisplayFilter.AllFirepower)) {
                                    int countb = FgEnergyCapsules.Count;
                                    R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountMetal") + countb, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightOrange, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            // Offroad planets are skipped. The knowledge value comes from the
                            // viewing player for this planet. It is drawn when positive, when the
                            // team holds the planet, or when either unit total is positive, so a 0
                            // can appear.
                            case GalaxyDisplayMode.DetectedTradeStations:
                                if (!IsOffroad) {
                                    int haveKnowledgeWarpGates = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor).GetKnowledgeFromPlanet(PlanetNumber);
                                    if (haveKnowledgeWarpGates > 0 || isLocalPlayerControlled || myFOC > 0 || enFOC > 0)
                                        R.DrawDelayedGUITextAutosized(haveKnowledgeWarpGates.ToString(), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightSkyBlue, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            // The main number is the viewing player's own labs here. Labs of
                            // theirs riding in team transports are added in parentheses.
                            case GalaxyDisplayMode.PlayersScienceLabs:
                                int numSciLabs = 0;

                                foreach (ForegroundObject FO in HumanRollup.HumanPossiblyContainedInTransports) {
                                    if (FO.TransportObjects == null)
                                        continue;
                                    foreach (ForegroundObject FOT in FO.TransportObjects) {
                                        if (FOT.UnitData.Immutable.ShipType != ShipType.Science)
                                            continue;
                                        if (FOT.UnitData.PlayerNumber == PlayerNumber)
                                            numSciLabs += 1;
                                    }
                                }
                                if (HumansWhoControlHere.HumanMyScienceLabs.Count > 0 || numSciLabs > 0)
                                    R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountScienceLabs") + HumansWhoControlHere.HumanMyScienceLabs.Count + (numSciLabs > 0 ? (" (" + numSciLabs + ")") : ""), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            // Starts from the team's listing scouts. The My filters recount from
                            // own scouts only, and the Allied filters subtract own scouts. With 5
                            // team scouts and 2 own, the Allied filters show 3.
                            case GalaxyDisplayMode.PlayersScoutShips:
                                int numScouts = 0;
                                for (int i = 0; i < HumanRollup.HumanAlliedMobileScouts.Count; i++) {
                                    if (HumanRollup.HumanAlliedMobileScouts[i].UnitData.Immutable.IsScoutForListings)
                                        numScouts += 1;
                                }
                                switch (galaxyFilter) {
                                    case GalaxyDisplayFilter.MyUnits:
                                    case GalaxyDisplayFilter.MyFirepower:
                                        numScouts = 0;
                                        for (int i = 0; i < HumansWhoControlHere.HumanMyMobileScouts.Count; i++) {
                                            if (HumansWhoControlHere.HumanMyMobileScouts[i].UnitData.Immutable.IsScoutForListings)
                                                numScouts += 1;
                                        }
                                        break;
                                    case GalaxyDisplayFilter.AlliedFirepower:
                                    case GalaxyDisplayFilter.AlliedUnits:
                                        for (int i = 0; i < HumansWhoControlHere.HumanMyMobileScouts.Count; i++) {
                                            if (HumansWhoControlHere.HumanMyMobileScouts[i].UnitData.Immutable.IsScoutForListings)
                                                numScouts -= 1;
                                        }
                                        break;
                                }
                                if (numScouts > 0)
                                    R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountScouts") + numScouts, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            // Shown only for planets outside the viewing team that were scouted at
                            // least once, formatted by TimeSpan. 95 seconds shows "00:01:35" in
                            // orange. Under 30 seconds is green, and 300 or more is red.
                            case GalaxyDisplayMode.TimeSinceLastScouted:
                                if (LastScoutedGameSecond > 0 && !Player.AreSameTeam(ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))) {
                                    int Passed = Game.Instance.GameSecond - LastScoutedGameSecond;
                                    R.DrawDelayedGUITextAutosized(new TimeSpan(0, 0, Passed).ToString(), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, Passed < 30 ? ColorMath.LightGreen : (Passed < 300 ? ColorMath.LightOrange : ColorMath.Red), FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            // firepowers sums the viewing player's starships carried in team
                            // transports. It is shown in parentheses after the main starship
                            // figure.
                            case GalaxyDisplayMode.PlayersForegroundObjects:
                                FInt firepowers = Mat.Zero;
                                foreach (ForegroundObject FO in HumanRollup.HumanPossiblyContainedInTransports) {
                                    if (FO.TransportObjects == null)
                                        continue;
                                    foreach (ForegroundObject FOT in FO.TransportObjects) {
                                        if (!FOT.UnitData.Immutable.IsStarship) continue;
                                        if (FOT.UnitData.PlayerNumber == PlayerNumber) {
                                            if (IsCombat)
                                                firepowers += FOT.GetCurrentStrength();
                                            else
                                                firepowers += 1;
                                        }
                                    }
                                }
                                int firepower = firepowers.IntValue;

                                // Main figure source: team starships by default, own starships
                                // under the My filters. A starshipPlayerChecker of -1 disables the
                                // owner check. Otherwise only starships owned by that player
                                // number are summed.
                                List<ForegroundObject> starships = HumanRollup.HumanAlliedStarships;
                                int starshipPlayerChecker = -1;
                                switch (galaxyFilter) {
                                    case GalaxyDisplayFilter.MyUnits:
                                    case GalaxyDisplayFilter.MyFirepower:
                                        starships = HumansWhoControlHere.HumanMyStarships;
                                        break;
                                    case GalaxyDisplayFilter.AlliedUnits:
                                    case GalaxyDisplayFilter.AlliedFirepower:
                                        starshipPlayerChecker = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                                        break;
                                }
                                FInt firstFirepower = Mat.Zero;

                                if (starships != null) {
                                    foreach (ForegroundObject FO in starships) {
                                        if (starshipPlayerChecker >= 0 && FO.UnitData.PlayerNumber != starshipPlayerChecker) continue;
                                        if (IsCombat)
                                            firstFirepower += FO.GetCurrentStrength();
                                        else
                                            firstFirepower += 1;
                                    }
                                }
                                int firstFirepowerInt = firstFirepower.IntValue;
                                // The label is the localized starship key, then the main figure,
                                // then the transported figure in parentheses when positive.
                                if (firepower > 0 || firstFirepowerInt > 0)
                                    R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountStarship") + Prefix + firstFirepowerInt + (firepower > 0 ? (" (" + Prefix + firepower + ")") : ""), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            // This uses the same arithmetic as scouts. It is the team count,
                            // replaced by own under the My filters and reduced by own under the
                            // Allied filters.
                            case GalaxyDisplayMode.UnbuiltConstructors:
                                int countUnbuiltConstructors = HumanRollup.HumanAlliedConstructors.Count;
                                switch (galaxyFilter) {
                                    case GalaxyDisplayFilter.MyUnits:
                                    case GalaxyDisplayFilter.MyFirepower:
                                        countUnbuiltConstructors = HumansWhoControlHere.HumanMyConstructors.Count;
                                        break;
                                    case GalaxyDisplayFilter.AlliedFirepower:
                                    case GalaxyDisplayFilter.AlliedUnits:
                                        countUnbuiltConstructors -= HumansWhoControlHere.HumanMyConstructors.Count;
                                        break;
                                }
                                if (countUnbuiltConstructors > 0)
                                    R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountConstructors") + countUnbuiltConstructors, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            case GalaxyDisplayMode.DetectedWave:
                                // This reuses Count and lastTimeSecond from the top of the method.
                                // Emerge second 620 at game second 500 leaves 120. Negative values
                                // are clamped to 0 before formatting as minutes.
                                if (Count > 0 && !Game.Instance.Options.AIMods[7]) {
                                    if (Player.AreSameTeam(ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) || hasWarpDetector) {
                                        int seconds = lastTimeSecond - Game.Instance.GameSecond;
                                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountWaves") + Count + "\n " + Configuration.ToMinutesString(seconds <= 0 ? 0 : seconds), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightOrange, FontType.SmallInfo, DrawIn.ScreenUnits);
                                    }
                                }
                                break;
                            // Gate: the planet was scouted and an All filter is active, or the
                            // team holds it and the owner check passes. Any warp jammer here
                            // forces the count to 0, so nothing draws.
                            case GalaxyDisplayMode.ManuallyDetectedWormholes: {
                                int myPlayerNum = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
                                bool isMine = Player.AreSameTeam(ControllingPlayer, myPlayerNum);

                                if ((LastScoutedGameSecond > 0 && (galaxyFilter == GalaxyDisplayFilter.AllUnits || galaxyFilter == GalaxyDisplayFilter.AllFirepower)) || (isMine && IsEnemyCheckOwner)) {
                                    int countWormholes = 0;

                                    if (FgWarpJammers.Count == 0) {
                                        // Counts linked planets with a human-visible link that
                                        // hold wave warp gates. Only when none qualify are AI
                                        // wormholes among this planet's own wave gates counted
                                        // instead.
                                        foreach (Planet LP in LinkedPlanets) {
                                            if (HumansCanSeeLinkTo(LP) && LP.FgWarpGatesWave.Count > 0)
                                                countWormholes += 1;
                                        }
                                        if (FgWarpGatesWave.Count > 0 && countWormholes == 0) {
                                            foreach (ForegroundObject FO in FgWarpGatesWave) {
                                                if (FO.UnitData.Immutable.Type == ForegroundObjectType.WormholeAI)
                                                    countWormholes += 1;
                                            }
                                        }
                                    }

                                    // Red on team-held planets and light green elsewhere.
                                    if (countWormholes > 0)
                                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountWormholes") + countWormholes, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, isMine ? ColorMath.Red : ColorMath.LightGreen, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            }
                            // Counts links humans cannot yet see that lead to non-offroad planets.
                            // Nothing is drawn unless the planet itself is known to humans.
                            case GalaxyDisplayMode.AllDetectedForegroundObjects: {
                                if (IsEnemyCheckOwner || galaxyFilter == GalaxyDisplayFilter.AllUnits || galaxyFilter == GalaxyDisplayFilter.AllFirepower) {
                                    int countWormholes = 0;
                                    if (KnownToHumans()) {
                                        foreach (Planet LP in LinkedPlanets) {
                                            if (!HumansCanSeeLinkTo(LP) && !LP.IsOffroad)
                                                countWormholes += 1;
                                        }
                                        if (countWormholes > 0)
                                            R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountWormholes") + countWormholes, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightGreen, FontType.SmallInfo, DrawIn.ScreenUnits);
                                    }
                                }
                                break;
                            }
                            // Counts every link to an offroad planet, visible or not. It uses the
                            // same gate as the case above.
                            case GalaxyDisplayMode.DetectedOffroadWormholes: {
                                if (IsEnemyCheckOwner || galaxyFilter == GalaxyDisplayFilter.AllUnits || galaxyFilter == GalaxyDisplayFilter.AllFirepower) {
                                    int countWormholes = 0;
                                    if (KnownToHumans()) {
                                        foreach (Planet LP in LinkedPlanets) {
                                            if (LP.IsOffroad)
                                                countWormholes += 1;
                                        }
                                        if (countWormholes > 0)
                                            R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountWormholes") + countWormholes, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightGreen, FontType.SmallInfo, DrawIn.ScreenUnits);
                                    }
                                }
                                break;
                            }
                            // Under Extra fog, hybrids stay hidden when the viewer's current
                            // planet isn't team-held and no allied scouts are here. Under any
                            // active fog, non-blind team units must be present. With fog off, they
                            // always show.
                            case GalaxyDisplayMode.PlayersHybrids:
                                bool meetsMinFilterLevelHybrids = !(Game.Instance.Options.FowType == FogOfWarType.Extra
                                    && !Player.AreSameTeam(Game.Instance.LocalCurrentPlanetNonSim.ControllingPlayer, PlayerNumber))
                                    || HumanRollup.HumanAlliedScouts.Count > 0;

                                if (meetsMinFilterLevelHybrids && Game.Instance.Options.FowType != FogOfWarType.None)
                                    meetsMinFilterLevelHybrids = HumanRollup.HumanAlliedNonBlind.Count > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelHybrids = true;
                                if (meetsMinFilterLevelHybrids) {
                                    int hybridCount = GetCountOfShipTypes(ShipType.SubroutineAvatar, ShipType.SuperHybrid);
                                    if (hybridCount > 0)
                                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountHybrids") + hybridCount, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            // Roots use the same gate as hybrids, except that a past scouting also
                            // satisfies the active-fog check.
                            case GalaxyDisplayMode.PlayersHybridRoots:
                                bool meetsMinFilterLevelRoots = !(Game.Instance.Options.FowType == FogOfWarType.Extra
                                    && !Player.AreSameTeam(Game.Instance.LocalCurrentPlanetNonSim.ControllingPlayer, PlayerNumber))
                                    || HumanRollup.HumanAlliedScouts.Count > 0;

                                if (meetsMinFilterLevelRoots && Game.Instance.Options.FowType != FogOfWarType.None)
                                    meetsMinFilterLevelRoots = HumanRollup.HumanAlliedNonBlind.Count > 0 || LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelRoots = true;
                                if (meetsMinFilterLevelRoots) {
                                    int hybridCountRoot = GetCountOfShipTypes(ShipType.SubroutineFacility);
                                    if (hybridCountRoot > 0)
                                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountHybridFacilities") + hybridCountRoot, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            // The three advanced-structure modes share one gate: scouted or fog
                            // off. The inner switch picks the object type and the localization key
                            // from the same display mode.
                            case GalaxyDisplayMode.DetectedAdvancedResearchStations:
                            case GalaxyDisplayMode.DetectedAdvancedFactories:
                            case GalaxyDisplayMode.DetectedAdvancedStarshipConstructors: {
                                bool meetsMinFilterLevelAll = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelAll = true;
                                if (meetsMinFilterLevelAll) {
                                    ForegroundObjectType type = ForegroundObjectType.None;
                                    string translatedKey = "";
                                    switch (Game.Instance.GalaxyDisplay) {
                                        case GalaxyDisplayMode.DetectedAdvancedResearchStations:
                                            type = ForegroundObjectType.AdvancedResearchStation;
                                            translatedKey = "CountAdvancedResearchStation";
                                            break;
                                        case GalaxyDisplayMode.DetectedAdvancedFactories:
                                            type = ForegroundObjectType.AdvancedFactory;
                                            translatedKey = "CountAdvancedFactory";
                                            break;
                                        case GalaxyDisplayMode.DetectedAdvancedStarshipConstructors:
                                            type = ForegroundObjectType.AdvancedStarshipConstructor;
                                            translatedKey = "CountAdvancedStarshipConstructor";
                                            break;
                                    }
                                    int count = GetCountOfType(type);
                                    if (count > 0)
                                        R.DrawDelayedGUITextAutosized(Language.Current.GetValue(translatedKey) + count, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            }
                            // Emits one localized token per object, separated by spaces, in A, B,
                            // C, D order. Two of A and one of C produce three tokens.
                            case GalaxyDisplayMode.DetectedAIPReducers: {
                                bool meetsMinFilterLevelAIPReducers = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelAIPReducers = true;
                                if (meetsMinFilterLevelAIPReducers) {
                                    ZenmevelCharacterBuffer result = new ZenmevelCharacterBuffer();

                                    bool isFirst = true;
                                    foreach (ForegroundObjectType type in new ForegroundObjectType[] { ForegroundObjectType.AIPReducerA, ForegroundObjectType.AIPReducerB, ForegroundObjectType.AIPReducerC, ForegroundObjectType.AIPReducerD }) {
                                        int count = GetCountOfTypes(type);

                                        for (int i = 0; i < count; i++) {
                                            if (!isFirst) {
                                                result.Add(' ');
                                            }
                                            else
                                                isFirst = false;
                                            // The key is "CountAIPReducers_" followed by the enum
                                            // member's name, so every reducer type needs a
                                            // matching localization entry.
                                            result.Add(Language.Current.GetValue("CountAIPReducers_" + type));
                                        }
                                    }

                                    if (result.GetLength() > 0)
                                        R.DrawDelayedGUITextAutosized(result.ToString(), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            }
                            // Scans every unit list for the listed ship types. Each hit's
                            // name-addendum type is handed to
                            // Helper_GalaxyFilterCheckForAddString, which fills resulting and
                            // result. Helper_GalaxyFilterRenderStrings then draws them.
                            case GalaxyDisplayMode.DetectedDataObjects: {
                                bool meetsMinFilterLevelMD = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelMD = true;
                                if (meetsMinFilterLevelMD) {
                                    List<string> resulting = new List<string>();
                                    ZenmevelCharacterBuffer result = new ZenmevelCharacterBuffer();

                                    for (int i = 0; i < AllUnitLists.Length; i++) {
                                        List<ForegroundObject> list = AllUnitLists[i];
                                        for (int ii = 0; ii < list.Count; ii++) {
                                            ForegroundObject FO = list[ii];
                                            switch (FO.UnitData.Immutable.ShipType) {
                                                case ShipType.AlphaCard:
                                                case ShipType.StealthMineLayer:
                                                case ShipType.AlienCruiser:
                                                case ShipType.Card:
                                                case ShipType.FloatingStar:
                                                case ShipType.CoreTurretController:
                                                    ForegroundObjectType addend1 = FO.UnitData.Immutable.NameAddendumTextType;
                                                    Helper_GalaxyFilterCheckForAddString(resulting, result, addend1);
                                                    break;
                                            }
                                        }
                                    }

                                    Helper_GalaxyFilterRenderStrings(R, ScreenPoint, resulting, result);
                                }
                                break;
                            }
                            case GalaxyDisplayMode.DetectedBrokenGolems: {
                                bool meetsMinFilterLevelMDSpec = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelMDSpec = true;
                                if (meetsMinFilterLevelMDSpec) {
                                    List<string> resulting = new List<string>();
                                    ZenmevelCharacterBuffer result = new ZenmevelCharacterBuffer();

                                    for (int i = 0; i < AllUnitLists.Length; i++) {
                                        List<ForegroundObject> list = AllUnitLists[i];
                                        for (int ii = 0; ii < list.Count; ii++) {
                                            ForegroundObject FO = list[ii];
                                            // The switch acts as a filter: every non-golem unit
                                            // continues to the next entry. A golem contributes the
                                            // type it becomes at full health.
                                            switch (FO.UnitData.Immutable.ShipType) {
                                                case ShipType.BrokenGolem:
                                                    break;
                                                default:
                                                    continue;
                                            }
                                            ForegroundObjectType addend2 = FO.UnitData.Immutable.BecomesAtFullHealth;
                                            Helper_GalaxyFilterCheckForAddString(resulting, result, addend2);
                                        }
                                    }

                                    Helper_GalaxyFilterRenderStrings(R, ScreenPoint, resulting, result);
                                }
                                break;
                            }
                            // Counts six resource types and builds "letter:count" parts only for
                            // nonzero counts. count records how many parts were joined with single
                            // spaces, for example "R:2 X:1".
                            case GalaxyDisplayMode.PlanetResources: {
                                bool isScanned7 = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    isScanned7 = true;

                                if (isScanned7) {
                                    int rhino = GetCountOfType(ForegroundObjectType.Reptite);
                                    int pig = GetCountOfType(ForegroundObjectType.Pysite);
                                    int emu = GetCountOfType(ForegroundObjectType.Xampite);
                                    int elk = GetCountOfType(ForegroundObjectType.Ebonite);
                                    int axolotl = GetCountOfType(ForegroundObjectType.Adamantite);
                                    int turkey = GetCountOfType(ForegroundObjectType.Titanite);

                                    string rhinoDisplay = rhino > 0 ? ("R:" + rhino) : "";
                                    string pigDisplay = pig > 0 ? ("P:" + pig) : "";
                                    string emuDisplay = emu > 0 ? ("X:" + emu) : "";
                                    string elkDisplay = elk > 0 ? ("E:" + elk) : "";
                                    string axolotlDisplay = axolotl > 0 ? ("A:" + axolotl) : "";
                                    string turkeyDisplay = turkey > 0 ? ("T:" + turkey) : "";

                                    int count = 0;
                                    ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();

                                    if (rhinoDisplay.Length > 0) {
                                        count += 1;
                                        if (buffer.GetLength() > 0)
                                            buffer.Add(" ");
                                        buffer.Add(rhinoDisplay);
                                    }
                                    if (pigDisplay.Length > 0) {
                                        count += 1;
                                        if (buffer.GetLength() > 0)
                                            buffer.Add(" ");
                                        buffer.Add(pigDisplay);
                                    }
                                    if (emuDisplay.Length > 0) {
                                        count += 1;
                                        if (buffer.GetLength() > 0)
                                            buffer.Add(" ");
                                        buffer.Add(emuDisplay);
                                    }
                                    if (elkDisplay.Length > 0) {
                                        count += 1;
                                        if (buffer.GetLength() > 0)
                                            buffer.Add(" ");
                                        buffer.Add(elkDisplay);
                                    }
                                    if (axolotlDisplay.Length > 0) {
                                        count += 1;
                                        if (buffer.GetLength() > 0)
                                            buffer.Add(" ");
                                        buffer.Add(axolotlDisplay);
                                    }
                                    if (turkeyDisplay.Length > 0) {
                                        count += 1;
                                        if (buffer.GetLength() > 0)
                                            buffer.Add(" ");
                                        buffer.Add(turkeyDisplay);
                                    }

                                    // Two passes draw this label. The whole string is drawn first
                                    // in black, its width widened by one "_" width per gap. With
                                    // three parts that is two extra widths. Each part is then
                                    // drawn in its own color.
                                    if (buffer.GetLength() > 0) {
                                        string totalDisplay = buffer.ToString();
                                        FontType theFont8 = FontType.SmallInfo;
                                        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer("_", theFont8);
                                        ZenmevelSize theSize8 = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(totalDisplay, theFont8);
                                        theSize8.Width += ((count - 1) * size.Width);
                                        int placeholderW = size.Width;

                                        int x = ScreenPoint.X - 3;
                                        int y = ScreenPoint.Y - 16;
                                        R.DrawDelayedGUIText(totalDisplay, x, y, theSize8.Width, theSize8.Height, ColorMath.Black, theFont8, DrawIn.ScreenUnits);
                                        if (rhinoDisplay.Length > 0) {
                                            R.DrawDelayedGUITextAutosized(rhinoDisplay, x, y, 1000, AnchorLocation.DownLeft, ColorMath.Reptite, theFont8, DrawIn.ScreenUnits, -1, true);
                                            // Each colored part advances x by its measured width
                                            // plus one "_" width, matching the widening of the
                                            // black copy.
                                            x += (ZenmevelGUIManager.Instance.MeasureTextViaRenderer(rhinoDisplay, theFont8).Width + placeholderW);
                                        }
                                        if (pigDisplay.Length > 0) {
                                            R.DrawDelayedGUITextAutosized(pigDisplay, x, y, 1000, AnchorLocation.DownLeft, ColorMath.Pysite, theFont8, DrawIn.ScreenUnits, -1, true);
                                            x += (ZenmevelGUIManager.Instance.MeasureTextViaRenderer(pigDisplay, theFont8).Width + placeholderW);
                                        }
                                        if (emuDisplay.Length > 0) {
                                            R.DrawDelayedGUITextAutosized(emuDisplay, x, y, 1000, AnchorLocation.DownLeft, ColorMath.Xampite, theFont8, DrawIn.ScreenUnits, -1, true);
                                            x += (ZenmevelGUIManager.Instance.MeasureTextViaRenderer(emuDisplay, theFont8).Width + placeholderW);
                                        }
                                        if (elkDisplay.Length > 0) {
                                            R.DrawDelayedGUITextAutosized(elkDisplay, x, y, 1000, AnchorLocation.DownLeft, ColorMath.Ebonite, theFont8, DrawIn.ScreenUnits, -1, true);
                                            x += (ZenmevelGUIManager.Instance.MeasureTextViaRenderer(elkDisplay, theFont8).Width + placeholderW);
                                        }
                                        if (axolotlDisplay.Length > 0) {
                                            R.DrawDelayedGUITextAutosized(axolotlDisplay, x, y, 1000, AnchorLocation.DownLeft, ColorMath.Adamantite, theFont8, DrawIn.ScreenUnits, -1, true);
                                            x += (ZenmevelGUIManager.Instance.MeasureTextViaRenderer(axolotlDisplay, theFont8).Width + placeholderW);
                                        }
                                        if (turkeyDisplay.Length > 0) {
                                            R.DrawDelayedGUITextAutosized(turkeyDisplay, x, y, 1000, AnchorLocation.DownLeft, ColorMath.Titanite, theFont8, DrawIn.ScreenUnits, -1, true);
                                            x += (ZenmevelGUIManager.Instance.MeasureTextViaRenderer(turkeyDisplay, theFont8).Width + placeholderW);
                                        }
                                    }
                                }
                                break;
                            }
                            // Under fog, the threat count shows only if the planet is known and
                            // was scouted within the last 5 game seconds. With fog off it always
                            // shows.
                            case GalaxyDisplayMode.ThreatShips:
                                bool showThreat = true;
                                if (Game.Instance.Options.FowType != FogOfWarType.None) {
                                    if (!KnownToHumans() || Game.Instance.GameSecond - LastScoutedGameSecond > 5)
                                        showThreat = false;
                                }
                                if (showThreat) {
                                    long threatValue = ThreatShipsCountSim;
                                    if (IsCombat) {
                                        // In strength mode a positive strength whose integer value
                                        // is 0 or less is shown as 1, so small threats don't
                                        // vanish.
                                        threatValue = LastThreatShipsStrengthSim.IntValue;
                                        if (threatValue <= 0 && LastThreatShipsStrengthSim > 0)
                                            threatValue = 1;
                                    }
                                    if (threatValue > 0)
                                        R.DrawDelayedGUITextAutosized(Prefix + Language.Current.GetValue("CountThreat") + threatValue, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            // The first group found wins, in the order A prime, B, C, D, E, and
                            // each group has a fixed color. A planet with B and D generators shows
                            // the B label in orange.
                            case GalaxyDisplayMode.CoreShieldGenerators:
                                bool meetsMinFilterLevelShields = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelShields = true;
                                if (meetsMinFilterLevelShields) {
                                    string shieldKey = "";
                                    Color shieldColor = ColorMath.Gold;
                                    if (GetCountOfType(ForegroundObjectType.CoreShieldGeneratorGroupAPrime) > 0) {
                                        shieldKey = "CountCoreShieldGeneratorsAPrimary";
                                        shieldColor = ColorMath.Red;
                                    }
                                    else if (GetCountOfType(ForegroundObjectType.CoreShieldGeneratorGroupBSecondary) > 0) {
                                        shieldKey = "CountCoreShieldGeneratorsBSecondary";
                                        shieldColor = ColorMath.Orange;
                                    }
                                    else if (GetCountOfType(ForegroundObjectType.CoreShieldGeneratorGroupCSecondary) > 0) {
                                        shieldKey = "CountCoreShieldGeneratorsCSecondary";
                                        shieldColor = ColorMath.Yellow;
                                    }
                                    else if (GetCountOfType(ForegroundObjectType.CoreShieldGeneratorGroupDSecondary) > 0) {
                                        shieldKey = "CountCoreShieldGeneratorsDSecondary";
                                        shieldColor = ColorMath.Blue;
                                    }
                                    else if (GetCountOfType(ForegroundObjectType.CoreShieldGeneratorGroupESecondary) > 0) {
                                        shieldKey = "CountCoreShieldGeneratorsESecondary";
                                        shieldColor = ColorMath.Green;
                                    }
                                    if (shieldKey.Length > 0) {
                                        shieldKey = Language.Current.GetValue(shieldKey);
                                        // The localized group key is followed by the literal "1",
                                        // not by the number of generators found.
                                        R.DrawDelayedGUITextAutosized(shieldKey + "1", ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, shieldColor, FontType.SmallInfo, DrawIn.ScreenUnits);
                                    }
                                }
                                break;
                            // This works like the AIP reducer case, with nine minor-faction types
                            // and the "CountDetectedMinorFactionObjects_" key prefix.
                            case GalaxyDisplayMode.DetectedMinorFactionObjects: {
                                bool meetsMinFilterLevelMinor = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevelMinor = true;
                                if (meetsMinFilterLevelMinor) {
                                    ZenmevelCharacterBuffer result = new ZenmevelCharacterBuffer();

                                    bool isFirst = true;
                                    foreach (ForegroundObjectType type in new ForegroundObjectType[] { ForegroundObjectType.MinorFactionObjectA, ForegroundObjectType.MinorFactionObjectB, ForegroundObjectType.MinorFactionObjectC, ForegroundObjectType.MinorFactionObjectD, ForegroundObjectType.MinorFactionObjectE, ForegroundObjectType.MinorFactionObjectF, ForegroundObjectType.MinorFactionObjectG, ForegroundObjectType.MinorFactionObjectH, ForegroundObjectType.MinorFactionObjectI }) {
                                        int count = GetCountOfTypes(type);

                                        for (int i = 0; i < count; i++) {
                                            if (!isFirst) {
                                                result.Add(' ');
                                            }
                                            else
                                                isFirst = false;
                                            result.Add(Language.Current.GetValue("CountDetectedMinorFactionObjects_" + type));
                                        }
                                    }

                                    if (result.GetLength() > 0)
                                        R.DrawDelayedGUITextAutosized(result.ToString(), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            }
                            case GalaxyDisplayMode.PlayersChampions:
                                // The champion count is this planet's experience-gaining units. It
                                // is drawn only on known planets that pass the owner or All filter
                                // check.
                                if (IsEnemyCheckOwner || galaxyFilter == GalaxyDisplayFilter.AllUnits || galaxyFilter == GalaxyDisplayFilter.AllFirepower) {
                                    int champions = FgExperienceGainingUnits.Count;
                                    if (KnownToHumans()) {
                                        if (champions > 0)
                                            R.DrawDelayedGUITextAutosized(Language.Current.GetValue("CountChampions") + champions, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightGreen, FontType.SmallInfo, DrawIn.ScreenUnits);
                                    }
                                }
                                break;
                            case GalaxyDisplayMode.Custom:
                            case GalaxyDisplayMode.DetectedShips: {
                                // Unknown planets show nothing for Custom or DetectedShips.
                                if (!KnownToHumans())
                                    break;
                                bool includeOthers = false;
                                bool includeMine = false;
                                bool includeAllied = false;
                                // The include flags come from the unrewritten
                                // Game.Instance.GalaxyFilter, so the mobile-military filters
                                // include every owner here.
                                switch (Game.Instance.GalaxyFilter) {
                                    case GalaxyDisplayFilter.AllUnits:
                                    case GalaxyDisplayFilter.AllFirepower:
                                    case GalaxyDisplayFilter.MobileMilitaryUnits:
                                    case GalaxyDisplayFilter.MobileMilitaryFirepower:
                                        includeOthers = true;
                                        includeMine = true;
                                        includeAllied = true;
                                        break;
                                    case GalaxyDisplayFilter.MyUnits:
                                    case GalaxyDisplayFilter.MyFirepower:
                                        includeMine = true;
                                        break;
                                    case GalaxyDisplayFilter.AlliedUnits:
                                    case GalaxyDisplayFilter.AlliedFirepower:
                                        includeAllied = true;
                                        break;
                                    case GalaxyDisplayFilter.MyAndAlliedUnits:
                                    case GalaxyDisplayFilter.MyAndAlliedFirepower:
                                        includeAllied = true;
                                        includeMine = true;
                                        break;
                                }
                                int asOfGameSecond = -1;
                                // Under fog, other owners are dropped if the planet was never
                                // scouted. If the scouting is older than 5 seconds, counts are
                                // taken as of the scouted second plus 6: scouted at 100, now 200,
                                // gives 106. -1 means current.
                                if (includeOthers && Game.Instance.Options.FowType != FogOfWarType.None) {
                                    if (LastScoutedGameSecond <= 0)
                                        includeOthers = false;
                                    else if (Game.Instance.GameSecond - LastScoutedGameSecond > 5)
                                        asOfGameSecond = LastScoutedGameSecond + 6;
                                }
                                int count;
                                // Custom counts objects of the chosen object type. DetectedShips
                                // counts the chosen ship type, with an extra true flag.
                                if (Game.Instance.GalaxyDisplay == GalaxyDisplayMode.Custom)
                                    count = GetCountOfType(includeOthers, includeMine, includeAllied, asOfGameSecond, Game.Instance.GalaxyDisplay_CustomObjectType);
                                else
                                    count = GetCountOfShipTypes(includeOthers, includeMine, includeAllied, true, asOfGameSecond, Game.Instance.GalaxyDisplay_CustomShipType);
                                if (count > 0)
                                    R.DrawDelayedGUITextAutosized(count.ToString(), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                break;
                            }
                            case GalaxyDisplayMode.DetectedAIBonusDesigns:
                                bool meetsMinFilterLevel = LastScoutedGameSecond > 0;
                                if (Game.Instance.Options.FowType == FogOfWarType.None)
                                    meetsMinFilterLevel = true;
                                // Needs scouting or fog off, plus at least one design backup
                                // server here. An empty design string draws nothing.
                                if (meetsMinFilterLevel && FgDesignBackupServers.Count > 0) {
                                    string all = GetStringOfAllAIBonusShipDesignsTiedToHere();
                                    if (all.Length > 0)
                                        R.DrawDelayedGUITextAutosized(all, ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.Gold, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                            case GalaxyDisplayMode.DistanceFromHiddenExodian:
                                bool isKnownDistanceSpecPref = DistanceFromHiddenExodianBladeIsKnownToHumans;
                                // Non-negative distances show as-is. Values below -1 show as a
                                // lower bound: -4 becomes ">4". Exactly -1 shows "???". The value
                                // fills the localized hops format.
                                if (isKnownDistanceSpecPref) {
                                    string value;
                                    if (DistanceFromHiddenExodianBlade >= 0)
                                        value = DistanceFromHiddenExodianBlade.ToString();
                                    else if (DistanceFromHiddenExodianBlade < -1)
                                        value = ">" + (-DistanceFromHiddenExodianBlade);
                                    else
                                        value = "???";
                                    R.DrawDelayedGUITextAutosized(String.Format(Language.Current.GetValue("CountHops"), value), ScreenPoint.X - 3, ScreenPoint.Y - 16, 1000, AnchorLocation.DownLeft, ColorMath.LightGreen, FontType.SmallInfo, DrawIn.ScreenUnits);
                                }
                                break;
                        }
                    }
                }
            }
        }
    }
}
