/*
 * Decides where an idle or auto-piloted ship should go next. Non-hero scouts get a wormhole path
 * to the nearest unexplored planet, or else to a planet in the least-scouted time bracket; if
 * neither exists, auto-exploring is switched off. Mobile ships that produce knowledge instead
 * position themselves inside a friendly force field at their current planet, or leave for another
 * friendly planet once that planet's knowledge cap is reached. Two pairs of static counters,
 * shared by all ships, cap how many path searches each behaviour starts per game second, and
 * ReinitializeForNewGame clears them between games.
 */
using System.Collections.Generic;

public static class AutoExploration {
    /// <summary>
    /// Limit applied separately to the scout counter and to the knowledge-gather counter, so each
    /// behaviour gets up to 10 checks per game second.
    /// </summary>
    private const int MAX_AUTO_EXPLORE_CHECKS_PER_GAME_SECOND = 10;

    /// <summary>
    /// Static, so every ship shares this second/count pair; the count restarts whenever the game
    /// second differs from the stored one.
    /// </summary>
    private static int GameSecondOfLastAutoExploreCheck = 0;
    private static int AutoExploreChecksThisGameSecond = 0;

    /// <summary>
    /// Same throttle scheme as the scout fields, kept separate so scouts cannot use up the
    /// knowledge gatherers' budget.
    /// </summary>
    private static int GameSecondOfLastAutoKnowledgeGatherCheck = 0;
    private static int AutoKnowledgeGatherChecksThisGameSecond = 0;

    public static void CheckForNewAutoExplorationCommandsSimOnly(ForegroundObject ship) {
        // A queued wormhole jump means a path is already being followed, so searching again would
        // only replace it.
        if ( ship.CurrentCommands != null && ship.CurrentCommands.Count > 0 && ship.CurrentCommands[0].Type == UnitCommandType.Wormhole ) return; //do not check for more when we have a wormhole remaining in our queue

		if ( ship.UnitData.Immutable.IsScout && ship.UnitData.Immutable.IsHeroShip == false ) {
            // Example: at game second 5, after 10 checks have already run, an 11th caller returns
            // here. At second 6 the next block resets the count, and the check proceeds.
            if ( Game.Instance.GameSecond <= GameSecondOfLastAutoExploreCheck && AutoExploreChecksThisGameSecond >= MAX_AUTO_EXPLORE_CHECKS_PER_GAME_SECOND ) return;
            if ( Game.Instance.GameSecond != GameSecondOfLastAutoExploreCheck ) {
                GameSecondOfLastAutoExploreCheck = Game.Instance.GameSecond;
                AutoExploreChecksThisGameSecond = 0;
            }
            // Counted before the search, so a failed search still uses up the budget.
            AutoExploreChecksThisGameSecond++;

            List<Planet> fullPathToNearestUnexplored = Game.Instance.GetPathToNearestUnexploredPlanetSimOnly( ship );
            if ( fullPathToNearestUnexplored.Count != 0 ) {
                Game.Instance.SetWormholePathForShip( ship, fullPathToNearestUnexplored );
            } else {
                List<Planet> leastScoutedPlanets = Game.Instance.GetTemporaryListOfPlanetsInLeastScoutedTimeBracket();
                if ( leastScoutedPlanets.Count > 0 ) {
                    List<Planet> revisitPath = Game.Instance.GetPathToNearestPlanetInListSim( ship, leastScoutedPlanets, false );
                    if ( revisitPath.Count != 0 ) {
                        Game.Instance.SetWormholePathForShip( ship, revisitPath );
                        return;
                    }
                }

                //but if we don't find ANYTHING, just turn off auto-explore I guess.
                ship.IsAutoExploring = false;
            }
            // Scouts stop here and never fall through to the knowledge-gathering logic below.
            return;
		}

        // Only ships that both produce knowledge and can move take part; stationary producers are
        // skipped.
        bool autoKnowledgeGather = ship.UnitData.Immutable.BaseKnowledgeProduction > 0 && ship.UnitData.MoveSpeed > 0;
        if ( autoKnowledgeGather ) {
            if ( Game.Instance.GameSecond <= GameSecondOfLastAutoKnowledgeGatherCheck && AutoKnowledgeGatherChecksThisGameSecond >= MAX_AUTO_EXPLORE_CHECKS_PER_GAME_SECOND ) return;
            if ( Game.Instance.GameSecond != GameSecondOfLastAutoKnowledgeGatherCheck ) {
                GameSecondOfLastAutoKnowledgeGatherCheck = Game.Instance.GameSecond;
                AutoKnowledgeGatherChecksThisGameSecond = 0;
            }

            // Knowledge is only gathered while orbiting a planet whose command station belongs to
            // the ship's team; elsewhere nothing is done.
            if ( ship.CurrentPlanet != null && ship.CurrentPlanet.OrbitalCommandStation != null &&
                 Player.AreSameTeam( ship.UnitData.PlayerNumber, ship.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber ) ) { //only go to planets where we can gain knowledge

                //if we are below the knowledge cap, then get into orbit nearby
                if ( ship.UnitData.Player.KnowledgeFromPlanets[ship.CurrentPlanet.PlanetNumber] < ship.GetEffectiveMaxKnowledgeCanGather() ) {
                    if ( ship.ProtectingForceField == null ) { //already in one's range; no point otherwise, and it may cause us to get into a loop above

                        if ( ship.CurrentCommands == null || ship.CurrentCommands.Count == 0 ) { //only do this if we have nothing else to do
                            // Stays at this initial value unless a force field or the command
                            // station is chosen below; the IsPointEmpty tests decide whether any
                            // target was set.
                            ZenmevelPoint newPoint = ZenmevelPoint.Create( 0, 0 );
                            if ( ship.CurrentPlanet.OrbitalCommandStation.ProtectingForceField != null ) {
                                // Prefers the command station's own force field and targets its
                                // centre when the ship lies outside that field's maximum radius.
                                if ( ship.ProtectingForceField == null || Mat.VeryBasicWrongRange( ship.LocationCenter, ship.CurrentPlanet.OrbitalCommandStation.ProtectingForceField.LocationCenter ) > ship.CurrentPlanet.OrbitalCommandStation.ProtectingForceField.UnitData.Immutable.MaxForceFieldRadius ) {
                                    newPoint = ship.CurrentPlanet.OrbitalCommandStation.ProtectingForceField.LocationCenter;
                                }
                            } else if ( ship.CurrentRollup != null && ship.CurrentRollup.AlliedForceFields.Count > 0 ) {
                                // This budget is only consumed when the allied force-field list is
                                // scanned, not on the cheaper station-field branch above.
                                AutoKnowledgeGatherChecksThisGameSecond++;

                                ForegroundObject bestForceField = null;
                                int bestDistance = 0;
                                foreach ( ForegroundObject force in ship.CurrentRollup.AlliedForceFields ) {
                                    // Weak fields and fields carried by ships are skipped as
                                    // gathering spots.
                                    if ( force.UnitData.Immutable.IsWeakForceField || force.UnitData.Immutable.IsShipBasedForceField )
                                        continue; //skip these

                                    int distance = Mat.VeryBasicWrongRange( force.LocationCenter, ship.CurrentPlanet.OrbitalCommandStation.LocationCenter );
                                    // Keeps the force field nearest to the command station,
                                    // since bestDistance is replaced whenever a smaller distance is
                                    // found.
                                    if ( bestForceField == null || bestDistance > distance ) {
                                        bestDistance = distance;
                                        bestForceField = force;
                                    }
                                }

                                if ( bestForceField != null ) {
                                    // As with the station field, the ship only moves when it is
                                    // farther than the chosen field's maximum radius from its
                                    // centre.
                                    if ( ship.ProtectingForceField == null || Mat.VeryBasicWrongRange( ship.LocationCenter, bestForceField.LocationCenter ) > bestForceField.UnitData.Immutable.MaxForceFieldRadius ) {
                                        newPoint = bestForceField.LocationCenter;
                                    }
                                }
                            }
                            // Fallback order: the station's force field if it has one, otherwise
                            // the station itself.
                            if ( Mat.IsPointEmpty( newPoint ) ) { //no nearby useful force fields, so just go to the planet
                                if ( ship.CurrentPlanet != null && ship.CurrentPlanet.OrbitalCommandStation != null ) {
                                    if ( ship.CurrentPlanet.OrbitalCommandStation.ProtectingForceField != null )
                                        newPoint = ship.CurrentPlanet.OrbitalCommandStation.ProtectingForceField.LocationCenter;
                                    else
                                        newPoint = ship.CurrentPlanet.OrbitalCommandStation.LocationCenter;
                                }
                            }

                            if ( Mat.IsPointEmpty( newPoint ) == false ) {
                                // Measures from where the ship is already headed, or from where it
                                // stands if it has no destination.
                                ZenmevelPoint testPoint = Mat.IsPointEmpty( ship.DestinationPoint ) ? ship.LocationCenter : ship.DestinationPoint;
                                // Only re-routes when the target is more than 2500 away. Example:
                                // if the current destination is 1000 from newPoint, nothing
                                // changes, so a ship already en route does not get fresh orders on
                                // every check.
                                if ( Mat.VeryBasicWrongRange( newPoint, testPoint ) > 2500 ) {
                                    ship.ClearCommands( true, false, false, false );
                                    ship.SetDestination( newPoint, false, false );
                                }
                            }
                        }
                    }
                } else {
                    // Reached when knowledge from this planet is at or above the cap, so the ship
                    // leaves for another planet.
                    AutoKnowledgeGatherChecksThisGameSecond++;

                    //otherwise, move to the nearest planet with knowledge below the cap
                    List<Planet> acceptableList = Game.Instance.GetFriendlyPlanetsConnectedToThisByFriendlyPlanets( ship, true, true, true );
                    // When no planet in the list is reachable, the path is empty and the ship
                    // keeps its current orders.
                    List<Planet> fullPathToNearest = Game.Instance.GetPathToNearestPlanetInListSim( ship, acceptableList, true );
                    if ( fullPathToNearest.Count != 0 ) {
                        Game.Instance.SetWormholePathForShip( ship, fullPathToNearest );
                    }
                }
            }
        }
    }

    /// <summary>
    /// The counters are static and would otherwise carry over. A stored second higher than the new
    /// game's clock, together with a full count, would make the early-return checks block every
    /// call.
    /// </summary>
    public static void ReinitializeForNewGame() {
        GameSecondOfLastAutoExploreCheck = 0;
        AutoExploreChecksThisGameSecond = 0;
        GameSecondOfLastAutoKnowledgeGatherCheck = 0;
        AutoKnowledgeGatherChecksThisGameSecond = 0;
    }
}
