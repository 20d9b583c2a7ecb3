/*
 * Finds routes across the planet link graph and answers "nearest planet" questions for ships, then
 * handles view switching, placement mode, disconnects and incoming network messages.
 * FindShortestPathBetweenPlanetsSimOrNonSim first has MapGenerator fill per-planet distances from
 * the start planet, then walks back from the destination along ever-closer links. The
 * nearest-target searches call it once per candidate and keep every path tied for shortest. When
 * several tie, they pick one with a static rotating index that ReinitializeRawIndicesPostFullSync
 * resets. Several methods fill reusable working-set lists held by the class, so a returned list
 * that is one of those sets is overwritten by the next call. On the host, ServerReceivingData
 * parses pipe-separated messages, hands out object numbers for turn commands and relays lobby
 * traffic; on the client, ClientReceivingEncodedData splits off a numeric type prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;

public partial class Game
{
    /// <summary>
    /// Based on the user's fog-of-war rules, does not necessarily let the pathing system see/consider planets that do not have links between them!
    /// </summary>
    public List<Planet> FindShortestPathBetweenPlanetsSimOrNonSim(Planet StartPlanet, Planet DestPlanet, int PlayerToCheckFriendlinessFor, bool PreferFriendliness, bool IgnoreAvoidControls, bool RequireVisibility, bool RequireFriendliness, bool IsForScoutGroup)
    {
        // The path is built backwards, from the destination towards the start, and is reversed
        // once the walk ends.
        List<Planet> FoundPath = new List<Planet>();

        // A direct neighbour needs no distance pass, so the result is just [DestPlanet]. Scout
        // groups skip the link-visibility test here, and only here.
        if (DestPlanet.LinkedPlanets.Contains(StartPlanet) && 
            (!RequireVisibility || IsForScoutGroup || StartPlanet.HumansCanSeeLinkTo(DestPlanet)))
        {
            FoundPath.Add(DestPlanet);
            return FoundPath;
        }

        // An out-of-range player index gives a null player, which turns off the per-player avoid
        // settings further down.
        Player player = (PlayerToCheckFriendlinessFor < 0 || PlayerToCheckFriendlinessFor >= Game.Instance.players.Length) ? null : Game.Instance.players[PlayerToCheckFriendlinessFor];

        // The walk below reads DistanceFromOtherPlanet and HasFriendlyPathToOtherPlanet on
        // neighbours, so this call must run first with StartPlanet as the only origin.
        MapGenerator.FindDistancesFromOtherPlanetsSimOrNonSim(PlayerToCheckFriendlinessFor, PreferFriendliness, IgnoreAvoidControls, RequireVisibility, new Planet[] { StartPlanet });

        Planet CurrentPlanet = DestPlanet;
        FoundPath.Add(DestPlanet);

        // sc_i is the team reference for RequireFriendliness. It is the given player, or else the
        // owner of StartPlanet's command station, or else -1.
        int sc_i = -1;
        if (player != null)
        {
            sc_i = player.Number;
        }
        else if (StartPlanet.OrbitalCommandStation != null)
        {
            sc_i = StartPlanet.OrbitalCommandStation.UnitData.Player.Number;
        }
        // SpecialCase_N holds the best predecessor found for the current step and is reset at the
        // start of each step.
        Planet SpecialCase_N = null;
        // Example: with chain A-B-C-D and distances B=1, C=2, the walk from D picks C, then B,
        // then meets A and stops. FoundPath [D,C,B,A] later becomes [B,C,D].
        while (CurrentPlanet != StartPlanet) //while not yet at our destination
        {
            SpecialCase_N = null;
            foreach (Planet Link in CurrentPlanet.LinkedPlanets)
            {
                // The test is on CurrentPlanet rather than Link, so it passes for all of that
                // planet's links or for none of them. An sc_i of -1 always fails it.
                if (RequireFriendliness &&
                    (!(CurrentPlanet.OrbitalCommandStation != null && sc_i != -1 && Player.AreSameTeam(CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, sc_i))))
                {
                    continue;
                }
                if (RequireVisibility && !CurrentPlanet.HumansCanSeeLinkTo(Link))
                {
                    continue;
                }

                // Reaching StartPlanet ends the step at once. This check runs before the avoid
                // setting, so the start is never rejected as an avoided planet.
                if (Link == StartPlanet)
                {
                    SpecialCase_N = Link;
                    break;
                }

                // Links the player has flagged to be avoided in auto-pathing are skipped unless
                // IgnoreAvoidControls is set.
                if (!IgnoreAvoidControls && player != null && player.PerPlanetSettings.ContainsKey(Link.PlanetNumber) && player.PerPlanetSettings[Link.PlanetNumber].AvoidThisPlanetDuringAutoPathing)
                {
                    continue;
                }

                // The first link that passes the filters becomes the candidate and is compared
                // against every later link.
                if (SpecialCase_N == null)
                {
                    SpecialCase_N = Link;
                    continue;
                }
                else if (SpecialCase_N.DistanceFromOtherPlanet < Link.DistanceFromOtherPlanet) //if we've found a node further away than what we currently want, ignore it
                {
                    continue;
                }
                else if (SpecialCase_N.DistanceFromOtherPlanet == Link.DistanceFromOtherPlanet) //if it's a node of equal distance, we only want it if it stars a better path
                {
                    if (SpecialCase_N.HasFriendlyPathToOtherPlanet)
                    {
                        if (!Link.HasFriendlyPathToOtherPlanet) //if it doesn't, we already have a better path!
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (Link.HasFriendlyPathToOtherPlanet) //this link does get us a better path
                        {
                            SpecialCase_N = Link;
                            continue;
                        }
                    }

                    // This is reached only when both links have the same friendly-path status.
                    if (!SpecialCase_N.IsNomad)
                    {
                        if (Link.IsNomad)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!Link.IsNomad)
                        {
                            SpecialCase_N = Link;
                        }
                    }
                }
                else
                {
                    // A strictly closer link always replaces the candidate.
                    SpecialCase_N = Link;
                }
            }

            // A step that finds no link, or that would revisit a planet already on the path, ends
            // the walk. Without this, a cycle could loop forever.
            if (SpecialCase_N != null && !FoundPath.Contains(SpecialCase_N))
            {
                CurrentPlanet = SpecialCase_N;
                FoundPath.Add(SpecialCase_N);
            }
            else
            {
                // On failure, the whole search runs again once with avoid settings ignored and
                // IsForScoutGroup false. The retry has IgnoreAvoidControls true, so it cannot
                // recurse again.
                if (!IgnoreAvoidControls)
                {
                    return FindShortestPathBetweenPlanetsSimOrNonSim(StartPlanet, DestPlanet, PlayerToCheckFriendlinessFor, PreferFriendliness, true, RequireVisibility, RequireFriendliness, false);
                }
                else
                {
                    break;
                }
            }
        }

        // After reversing, a finished walk starts with StartPlanet and ends with DestPlanet.
        FoundPath.Reverse();

        if (FoundPath.Count > 0)
        {
            // The start planet is dropped, so callers get only the hops to take, ending at
            // DestPlanet.
            if (FoundPath[0] == StartPlanet)
            {
                FoundPath.RemoveAt(0);
            }
            else if (RequireVisibility)
            {
                // A walk that never reached the start is thrown away when visibility is required.
                FoundPath.Clear();
                return FoundPath;
            }

            if (FoundPath.Count > 0)
            {
                // Every hop, starting from StartPlanet, must be a real link; otherwise an empty
                // list is returned. A partial walk whose first planet is not a neighbour of the
                // start fails this check.
                Planet NextPlanetInTempPath = StartPlanet;
                foreach (Planet TempPlanet in FoundPath)
                {
                    if (!NextPlanetInTempPath.LinkedPlanets.Contains(TempPlanet))
                    {
                        FoundPath.Clear();
                        return FoundPath;
                    }
                    NextPlanetInTempPath = TempPlanet;
                }
            }
        }
        return FoundPath;
    }

    public Planet GetNearestFriendlyPlanetSimOnly(ForegroundObject Ship, bool RequireVisibility)
    {
        // The last entry of the path is the destination, so an empty path maps to null.
        List<Planet> path = GetPathToNearestFriendlyPlanetSimOnly(Ship, RequireVisibility);
        if (path.Count == 0) return null;
        return path[path.Count - 1];
    }

    public List<Planet> GetPathToNearestFriendlyPlanetSimOnly(ForegroundObject Ship, bool RequireVisibility)
    {
        // A ship at no planet, or one already on a planet its team controls, gets an empty path.
        if (Ship.CurrentPlanet == null) return new List<Planet>();

        if (Player.AreSameTeam(Ship.UnitData.PlayerNumber, Ship.CurrentPlanet.ControllingPlayer))
            return new List<Planet>();

        // The working set collects every path tied for shortest so far; a strictly shorter path
        // clears it.
        WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Clear();

        List<Planet> path = null;
        foreach (Planet NewDestinationPlanet in planets)
        {
            if (Player.AreSameTeam(Ship.UnitData.PlayerNumber, NewDestinationPlanet.ControllingPlayer))
            {
                // The search prefers friendliness and respects avoid settings, with visibility as
                // the caller asks.
                List<Planet> newpath = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(Ship.CurrentPlanet, NewDestinationPlanet, Ship.UnitData.PlayerNumber, true, false, RequireVisibility, false, false);

                // Unreachable planets, which give empty paths, are ignored.
                if (newpath.Count == 0) continue;

                if (path == null)
                {
                    path = newpath;
                    WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Add(newpath);
                }
                else if (path.Count > newpath.Count)
                {
                    path = newpath;
                    WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Clear();
                    WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Add(newpath);
                }
                else if (path.Count == newpath.Count)
                {
                    WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Add(newpath);
                }
            }
        }
        // Empty when no team-controlled planet can be reached.
        if (WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Count <= 0) return new List<Planet>();

        // The static index advances on every call, even with one candidate, and wraps from 1001 to
        // 0. Example: with three tied paths and index 5, path 5 % 3 = 2 is returned.
        nextRawIndex_GetPathToNearestFriendlyPlanetSimOnly++;
        if (nextRawIndex_GetPathToNearestFriendlyPlanetSimOnly > 1000) nextRawIndex_GetPathToNearestFriendlyPlanetSimOnly = 0;
        return WorkingSet_GetPathToNearestFriendlyPlanetSimOnly[nextRawIndex_GetPathToNearestFriendlyPlanetSimOnly % WorkingSet_GetPathToNearestFriendlyPlanetSimOnly.Count];
    }

    public List<Planet> GetPathToNearestUnexploredPlanetSimOnly(ForegroundObject Ship)
    {
        if (Ship.CurrentPlanet == null) return new List<Planet>();

        List<Planet> path = null;
        WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Clear();

        foreach (Planet NewDestinationPlanet in planets)
        {
            // Offroad planets are never targets; only planets not yet known to humans are.
            if (NewDestinationPlanet.IsOffroad) continue;

            if (!NewDestinationPlanet.KnownToHumans())
            {
                // Friendliness, visibility and the scout-group waiver are all off, and avoid
                // settings stay on.
                List<Planet> newpath = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(Ship.CurrentPlanet, NewDestinationPlanet, Ship.UnitData.PlayerNumber, false, false, false, false, false);

                if (newpath.Count == 0) continue;

                if (path == null)
                {
                    path = newpath;
                    WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Add(newpath);
                }
                else if (path.Count > newpath.Count)
                {
                    path = newpath;
                    WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Clear();
                    WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Add(newpath);
                }
                else if (path.Count == newpath.Count)
                {
                    path = newpath;
                    WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Add(newpath);
                }
            }
        }

        // Unlike the friendly search, the index advances only when there is a real tie.
        if (WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Count == 0) return new List<Planet>();
        else if (WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Count == 1) return WorkingSet_GetPathToNearestUnexploredPlanetSimOnly[0];

        // The index wraps from 1001 to 0, and the modulo keeps it inside the tie list.
        nextRawIndex_GetPathToNearestUnexploredPlanetSimOnly++;
        if (nextRawIndex_GetPathToNearestUnexploredPlanetSimOnly > 1000) nextRawIndex_GetPathToNearestUnexploredPlanetSimOnly = 0;
        return WorkingSet_GetPathToNearestUnexploredPlanetSimOnly[nextRawIndex_GetPathToNearestUnexploredPlanetSimOnly % WorkingSet_GetPathToNearestUnexploredPlanetSimOnly.Count];
    }

    public List<Planet> GetPathToNearestPlanetInListSim(ForegroundObject Ship, List<Planet> PlanetList, bool RequireFriendliness)
    {
        if (Ship.CurrentPlanet == null) return new List<Planet>();

        List<Planet> path = null; //shortest path between this planet and the nearest destination
        WorkingSet_GetPathToNearestPlanetInList.Clear();

        foreach (Planet NewDestinationPlanet in PlanetList)
        {
            // RequireFriendliness is passed as both the visibility flag and the friendliness flag
            // of the search.
            List<Planet> newpath = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(Ship.CurrentPlanet, NewDestinationPlanet, Ship.UnitData.PlayerNumber, false, false, RequireFriendliness, RequireFriendliness, false);

            if (newpath.Count == 0) continue;

            // Every planet on the returned path, the destination included, must carry a command
            // station owned by the ship's team. The ship's current planet is not on the path, so
            // it is not checked.
            if (RequireFriendliness) //don't let it pass through an enemy planet
            {
                bool canCheck = true;
                foreach (Planet plan in newpath)
                    if (plan.OrbitalCommandStation == null || !Player.AreSameTeam(Ship.UnitData.PlayerNumber, plan.OrbitalCommandStation.UnitData.PlayerNumber))
                        canCheck = false;
                if (!canCheck)
                {
                    continue;
                }
            }

            if (path == null)
            {
                path = newpath;
                WorkingSet_GetPathToNearestPlanetInList.Add(newpath);
            }
            else if (path.Count > newpath.Count)
            {
                path = newpath;
                WorkingSet_GetPathToNearestPlanetInList.Clear();
                WorkingSet_GetPathToNearestPlanetInList.Add(newpath);
            }
            else if (path.Count == newpath.Count)
            {
                path = newpath;
                WorkingSet_GetPathToNearestPlanetInList.Add(newpath);
            }
        }

        // A single candidate is returned without advancing the rotation.
        if (WorkingSet_GetPathToNearestPlanetInList.Count == 0) return new List<Planet>();
        else if (WorkingSet_GetPathToNearestPlanetInList.Count == 1) return WorkingSet_GetPathToNearestPlanetInList[0];

        // Same rotation scheme, with its own static index, so each search rotates independently.
        nextRawIndex_GetPathToNearestPlanetInListSim++;
        if (nextRawIndex_GetPathToNearestPlanetInListSim > 1000) nextRawIndex_GetPathToNearestPlanetInListSim = 0;
        return WorkingSet_GetPathToNearestPlanetInList[nextRawIndex_GetPathToNearestPlanetInListSim % WorkingSet_GetPathToNearestPlanetInList.Count];
    }

    public List<Planet> GetTemporaryListOfPlanetsInLeastScoutedTimeBracket()
    {
        // The result is a reused field that is cleared on every call, so callers must copy it if
        // they keep it across calls.
        Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();
        WorkingSet_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();

        // The brackets, most stale first, are: never scouted, then at least 18000, 3600, 1800 and
        // 300 seconds since the last scout. Only the most stale bracket found is kept.
        bool foundNeverScouted = false;
        bool foundMoreThan5HourAgo = false;
        bool foundMoreThan1HourAgo = false;
        bool foundMoreThanHalfHourAgo = false;
        bool foundMoreThan5MinAgo = false;

        foreach (Planet p in planets)
        {
            if (p.IsOffroad) continue;

            // elapsed is measured in game seconds. A negative LastScoutedGameSecond means never
            // scouted and is tested separately.
            int elapsed = Game.Instance.GameSecond - p.LastScoutedGameSecond;

            // Once a never-scouted planet is seen, only other never-scouted planets are added.
            if (foundNeverScouted)
            {
                if (p.LastScoutedGameSecond < 0)
                    Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (p.LastScoutedGameSecond < 0)
            {
                foundNeverScouted = true;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (foundMoreThan5HourAgo)
            {
                // Once a planet is in the top timed bracket, lower planets are skipped. A planet
                // in a higher bracket still wins through its own branch earlier in the chain.
                if (elapsed < 18000)
                    continue;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (elapsed >= 18000)
            {
                foundMoreThan5HourAgo = true;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (foundMoreThan1HourAgo)
            {
                if (elapsed < 3600)
                    continue;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (elapsed >= 3600)
            {
                foundMoreThan1HourAgo = true;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (foundMoreThanHalfHourAgo)
            {
                if (elapsed < 1800)
                    continue;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (elapsed >= 1800)
            {
                foundMoreThanHalfHourAgo = true;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (foundMoreThan5MinAgo)
            {
                if (elapsed < 300)
                    continue;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
            else if (elapsed >= 300)
            {
                foundMoreThan5MinAgo = true;
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Clear();
                Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket.Add(p);
            }
        }

        // Planets scouted under 300 seconds ago never enter, so an empty list means everything was
        // scouted recently.
        return Result_GetTemporaryListOfPlanetsInLeastScoutedTimeBracket;
    }

    public List<Planet> GetFriendlyPlanetsConnectedToThisByFriendlyPlanets(ForegroundObject Ship, bool OnlyReturnPlanetsWithKnowledgeLeft, bool OnlyReturnNearestSetOfEquallyNearPlanets, bool OnlyReturnAtMostOnePlanet)
    {
        if (Ship.CurrentPlanet == null) return new List<Planet>();

        // The team index selects the ship's team entry in TeamUnits for the supply test.
        int team = Player.PlayerToTeam(Ship.UnitData.PlayerNumber, false);

        // Both lists are reused fields, and Result itself is returned, so the next call overwrites
        // what the caller holds.
        List<Planet> Result = WorkingSet_GetFriendlyPlanetsConnectedToThisByFriendlyPlanets;
        Result.Clear();
        List<Planet> discardedSet = WorkingDiscardedSet_GetFriendlyPlanetsConnectedToThisByFriendlyPlanets;
        discardedSet.Clear();
        // Seeded with the ship's planet, Result grows while it is iterated and acts as a
        // breadth-first queue.
        Result.Add(Ship.CurrentPlanet);
        Planet p;

        for (int i = 0; i < Result.Count; i++)
        {
            p = Result[i];

            // An offroad planet is kept but not expanded. Only the seed can be offroad here, since
            // offroad neighbours are never added.
            if (p.IsOffroad) continue;

            // Planets without a same-team command station are removed, and the seed can be removed
            // too. They go into the discarded set so no later neighbour adds them again. The i--
            // keeps the loop on the entry that shifts into slot i.
            if (p.OrbitalCommandStation == null || !Player.AreSameTeam(Ship.UnitData.PlayerNumber, p.OrbitalCommandStation.UnitData.PlayerNumber))
            {
                Result.RemoveAt(i);
                i--;
                discardedSet.Add(p);
                continue;
            }

            // Duplicates are stopped by checking both lists before each neighbour is added.
            foreach (Planet p2 in p.LinkedPlanets)
            {
                if (p2.IsOffroad) continue;
                if (Result.Contains(p2)) continue;
                if (discardedSet.Contains(p2)) continue;
                Result.Add(p2);
            }
        }

        if (OnlyReturnPlanetsWithKnowledgeLeft)
        {
            for (int i = 0; i < Result.Count; i++)
            {
                p = Result[i];
                // A planet is dropped when the player's knowledge from it has already reached what
                // this ship can gather, when the team has no supply there, or when it is
                // destroyed.
                if (Ship.UnitData.Player.KnowledgeFromPlanets[p.PlanetNumber] >= Ship.GetEffectiveMaxKnowledgeCanGather() || !p.TeamUnits[team].PlanetHasSupply || p.IsDestroyed)
                {
                    Result.RemoveAt(i);
                    i--;
                }
            }
        }

        // Only the planets tied for the shortest friendly, visible path are kept. The ship's own
        // planet, at distance zero, wins outright.
        if (OnlyReturnNearestSetOfEquallyNearPlanets)
        {
            List<Planet> path = null;
            List<Planet> newpath = null;
            List<Planet> results2 = WorkingFilteredSet_GetFriendlyPlanetsConnectedToThisByFriendlyPlanets;
            results2.Clear();
            foreach (Planet p2 in Result)
            {
                if (p2 == Ship.CurrentPlanet)
                {
                    results2.Clear();
                    results2.Add(p2);
                    break;
                }
                // Visibility and friendliness are required, and friendliness is preferred, so this
                // matches the flood fill's same-team rule.
                newpath = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(Ship.CurrentPlanet, p2, Ship.UnitData.PlayerNumber, true, false, true, true, false);

                // Planets with no valid path are dropped from the result.
                if (newpath.Count == 0) continue;

                if (path == null)
                {
                    path = newpath;
                    results2.Add(p2);
                }
                else if (path.Count > newpath.Count)
                {
                    path = newpath;
                    results2.Clear();
                    results2.Add(p2);
                }
                else if (path.Count == newpath.Count)
                {
                    path = newpath;
                    results2.Add(p2);
                }
            }

            // The filtered set is copied back into the shared Result and then cleared, so only
            // Result holds the planets.
            Result.Clear();
            Result.AddRange(results2);
            results2.Clear();
        }

        if (OnlyReturnAtMostOnePlanet)
        {
            // The first remaining planet is kept, which follows flood-fill order or nearest-set
            // order.
            if (Result.Count > 1)
            {
                Planet p2 = Result[0];
                Result.Clear();
                Result.Add(p2);
            }
        }

        return Result;
    }

    /// <summary>
    /// Sets all three rotation indices back to zero so that tie choices restart from a known point
    /// after a full sync.
    /// </summary>
    public static void ReinitializeRawIndicesPostFullSync()
    {
        nextRawIndex_GetPathToNearestFriendlyPlanetSimOnly = 0;
        nextRawIndex_GetPathToNearestUnexploredPlanetSimOnly = 0;
        nextRawIndex_GetPathToNearestPlanetInListSim = 0;
    }

    public void SetWormholePathForShip(ForegroundObject Ship, List<Planet> Path)
    {
        // One Wormhole command per planet is added in path order, so the path must already exclude
        // the ship's current planet, as the pathfinder's output does.
        foreach (Planet p in Path)
        {
            UnitCommand com = UnitCommand.Create();
            com.Fill(UnitCommandType.Wormhole, new object[] { p.PlanetNumber, 2, 0, 0, 0 });
            Ship.AddCommand(com, false, false);
        }
    }

    public void SetPlanet(Planet NewPlanet, bool IsFromWormhole, bool RestoreOldSettings)
    {
        // The old planet is captured before SetCurrentPlanet so that wormhole centring can use it.
        Planet oldPlanet = LocalCurrentPlanetNonSim;
        // SkipNextMouseUp is set only on a real change of planet.
        if (oldPlanet != NewPlanet) SkipNextMouseUp = true;
        // The context menu is hidden on a planet change or when leaving galaxy view.
        if (oldPlanet != NewPlanet || ShowGalaxyView) ContextMenuWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
        SetCurrentPlanet(NewPlanet, RestoreOldSettings);
        ShowGalaxyView = false;
        // Arriving by wormhole centres on the wormhole linked to the planet just left. Otherwise
        // friendly units are centred only when the planet has no saved view positions.
        if (IsFromWormhole) SetViewportCenteredOnWormhole(oldPlanet);
        else if (!NewPlanet.HasLastLocalPlayerPositionsNonSim) SetViewportCenteredOnFriendlyUnits();
    }

    public void BeginPlacementOfSelfBuildingUnit(ForegroundUnitType UnitType)
    {
        // This overwrites the first placement of the shared default template, so every single-unit
        // placement uses the type set last.
        DefaultSinglePlacementConstructionTemplate.UnitPlacements[0].RightItem = UnitType.Immutable.Type;
        ShipPlacementConstructionTemplate = DefaultSinglePlacementConstructionTemplate;
        this.InputMode = InputMode.ShipPlacement;
    }

    public void ServerHasDisconnectedClient(int PlayerNumber, int ConnectionIndex)
    {
        // Lobby disconnects reset the player, in-game ones are left to other handling, and any
        // other state only marks the player disconnected.
        switch (RunStatus)
        {
            case RunStatus.GameStart: //in-game messages are handled by the central "check for all players connected and give everyone their init data and start" loop
                // A negative player number means no player slot was assigned, so there is nothing
                // to reset.
                if (PlayerNumber < 0)
                    return;
                Player player = players[PlayerNumber]; //in the off chance that they disconnect "mid-turn" (should never happen I think)
                player.Reset(true);
                // The reset is broadcast with target -1 so every client sees the freed slot.
                SendPlayerUpdate(PlayerNumber, -1, true);
                break;
            case RunStatus.Running:
            case RunStatus.Paused:
                break;
            default:
                if (PlayerNumber >= 0)
                    players[PlayerNumber].IsConnected = false;
                break;
        }
    }

    public string GetPlayerName(int PlayerNumber)
    {
        // PlayerNumber must be a valid index into players; there is no range check.
        return players[PlayerNumber].Name;
    }

    public void ClientDisconnectedFromServer(string Message)
    {
        // The flag is set whether or not the game is torn down.
        DisconnectedFromServer = true;
        bool resetGame = false;

        switch (RunStatus)
        {
            case RunStatus.GameStart:
                resetGame = true;
                break;
            case RunStatus.Running:
            case RunStatus.Paused:
                // A running game is dropped only if the loop is frozen or no turns have run yet;
                // otherwise it keeps going.
                if (FreezeGameLoop || ConsecutiveTurnCount <= 0) resetGame = true;
                break;
        }

        if (resetGame)
        {
            // Teardown order: stop the client, unfreeze the loop, clear the game, hide windows,
            // then show the main menu with the localised error and the given message.
            NetworkClientWrapper.Instance.ShutDown(false);
            FreezeGameLoop = false;
            ClearEntireGame(true, true);
            HideAllWindows();
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            Game.Instance.ShowModelessPopup(Language.Current.GetValue("ConnectionFailedT"), Language.Current.GetValue("ConnectionFailed1") + "\n" + Message);
        }
    }

    public void ServerReceivingData(int ConnectionIndex, int FromPlayerNumber, NetworkMessageType Type, string Message)
    {
        try
        {
            // Any message from a valid player slot marks that player connected.
            if (FromPlayerNumber >= 0 && FromPlayerNumber < players.Length) players[FromPlayerNumber].IsConnected = true;
            switch (Type)
            {
                case NetworkMessageType.S_PlanetControlChangeRequest:
                    // The format is "planet|player". The change is relayed only if the sender
                    // already controls the planet or it is unclaimed (below 0).
                    string[] tempPlanetControlChangeRequestData = Message.Split('|');
                    Planet tempPlanetControlChangeRequestPlanet = planets[Convert.ToInt32(tempPlanetControlChangeRequestData[0])];

                    if (tempPlanetControlChangeRequestPlanet.ControllingPlayer == FromPlayerNumber || tempPlanetControlChangeRequestPlanet.ControllingPlayer < 0)
                        SendPlanetControlChangeNotice(Convert.ToInt32(tempPlanetControlChangeRequestData[0]), Convert.ToInt32(tempPlanetControlChangeRequestData[1]));
                    break;
                case NetworkMessageType.S_PlanetBonusShipChangeRequest:
                    // The format is "planet|shiptype", with the same ownership rule as the control
                    // request.
                    string[] tempPlanetBonusChangeRequestData = Message.Split('|');
                    Planet tempPlanetBonusChangeRequestPlanet = planets[Convert.ToInt32(tempPlanetBonusChangeRequestData[0])];

                    if (tempPlanetBonusChangeRequestPlanet.ControllingPlayer == FromPlayerNumber || tempPlanetBonusChangeRequestPlanet.ControllingPlayer < 0)
                        SendPlanetBonusShipChangeNotice(Convert.ToInt32(tempPlanetBonusChangeRequestData[0]), (ShipType)Convert.ToInt32(tempPlanetBonusChangeRequestData[1]));
                    break;
                case NetworkMessageType.S_TurnStarting:
                    // Parts are [0] score string, [1] turn number, [2] GZip-compressed
                    // newline-separated commands, which may be empty, and [3] trial flag.
                    string[] turnStartingParts = Message.Split('|');
                    if (turnStartingParts[2] != "")
                    {
                        string[] commandLines = Compressor.DecompressStringGZip(turnStartingParts[2], true).Split(new char[] { '\n' });
                        foreach (string Command in commandLines)
                        {
                            GameCommand com = GameCommand.CreateFromStateString(Command);
                            // Commands that fail to parse, which have null Data, are dropped.
                            if (com.Data == null) continue;
                            switch (com.Type)
                            {
                                // For these object-creating commands the host overwrites Data[0]
                                // with a fresh object number, so numbers come from a single
                                // source.
                                case GameCommandType.PlaceNewShip:
                                case GameCommandType.AIBuyShip:
                                case GameCommandType.RebuildShip:
                                case GameCommandType.ReclaimUnits:
                                case GameCommandType.AllocateFgObjectNumber:
                                case GameCommandType.MetamorphoseUnit:
                                case GameCommandType.ReplicateUnit:
                                case GameCommandType.AutoCreateUnitInside:
                                case GameCommandType.AutoCreateDroneForHybridHive:
                                case GameCommandType.AIReplaceModule:
                                case GameCommandType.AICreateBarracks:
                                    com.Data[0] = GetNextFGObjectNumber().ToString();
                                    break;
                                case GameCommandType.AutoCreateUnitOutside:
                                case GameCommandType.GiveUnits:
                                case GameCommandType.SpawnEventAttack:
                                case GameCommandType.PlaceConstructionTemplate:
                                    // A count below -1 asks for that many numbers. Example: -3
                                    // runs i = 0, -1, -2 and writes three comma-separated numbers.
                                    // Any other value gets one number.
                                    int count = com.GetInt(0);
                                    if (count < -1)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        bool first = true;
                                        for (int i = 0; i > count; i--)
                                        {
                                            if (first) first = false;
                                            else sb.Append(",");
                                            sb.Append(GetNextFGObjectNumber());
                                        }
                                        com.Data[0] = sb.ToString();
                                    }
                                    else com.Data[0] = GetNextFGObjectNumber().ToString();
                                    break;
                            }
                            // Every parsed command, renumbered or not, is queued for the server.
                            ServerCommands.Add(com);
                        }
                    }
                    Player forp = players[FromPlayerNumber];
                    forp.LastScoreString = turnStartingParts[0];
                    int turn = Convert.ToInt32(turnStartingParts[1]);
                    // LastStartedTurn only moves forward, so a late or repeated message cannot
                    // lower it.
                    if (turn > forp.LastStartedTurn) forp.LastStartedTurn = turn;
                    forp.IsLastStartedTurnSet = true;
                    forp.IsTrialPlayer = Convert.ToBoolean(turnStartingParts[3]);
                    break;
                case NetworkMessageType.S_PingServer:
                    // The ping reply goes only to the sender.
                    NetworkServerWrapper.Instance.SendPerPlayerMessage(false, NetworkMessageType.C_PingClient, "", FromPlayerNumber);
                    break;
                case NetworkMessageType.S_ReportPause:
                    NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_WatchPause, Message);
                    break;
                case NetworkMessageType.S_RequestSpeedChange:
                    // Speed requests add up as an offset rather than replacing each other.
                    ServerNextGameSpeedOffset += Convert.ToInt32(Message);
                    break;
                case NetworkMessageType.S_RequestNetworkChange:
                    NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_ChangeNetwork, Message);
                    break;
                // With turns already under way the sync goes to everyone (-1); before that it goes
                // only to the requester.
                case NetworkMessageType.S_RequestFullSync:
                    // The host loads what it sends as well, so every peer goes on from the same state.
                    if (ConsecutiveTurnCount > 0) DoFullSync(true, false, -1, true);
                    else DoFullSync(false, false, FromPlayerNumber, true);
                    ResetLatency();
                    break;
                case NetworkMessageType.S_LobbyPlayerConnecting:
                    // The reply carries the game version and, unless the lobby options window is
                    // showing, the enabled-expansion string. The message is "name|bool", with an
                    // optional third part.
                    NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_LobbyPlayerConnecting, GameVersion + "|" + (LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame ? "" : CurrentOptions.GetStringFromEnabledExpansions(Options.EnabledExpansions)), ConnectionIndex);
                    string[] connectParts = Message.Split('|');
                    AssignNumberToPlayer(ConnectionIndex, connectParts[0], Convert.ToBoolean(connectParts[1]), connectParts.Length > 2 ? connectParts[2] : "");
                    break;
                case NetworkMessageType.S_LobbyPlayerInit:
                    // The format is "color|name|trial|expansions", where expansions are
                    // dash-separated indices into AvailableExpansions.
                    string[] initParts = Message.Split('|');
                    players[FromPlayerNumber].Color = ColorMath.DeserializeFromInt(Convert.ToInt32(initParts[0]));
                    players[FromPlayerNumber].Name = initParts[1];
                    players[FromPlayerNumber].IsTrialPlayer = Convert.ToBoolean(initParts[2]);
                    string expansionList = initParts[3];

                    Player joiningPlayer = players[FromPlayerNumber];
                    // All flags are cleared before the listed ones are set, so an empty list means
                    // no expansions.
                    for (int i = 0; i < joiningPlayer.AvailableExpansions.Length; i++) joiningPlayer.AvailableExpansions[i] = false;
                    if (expansionList.Length > 0)
                    {
                        string[] expansionNumbers = expansionList.Split(new char[] { '-' });
                        foreach (string s in expansionNumbers) joiningPlayer.AvailableExpansions[Convert.ToInt32(s)] = true;
                    }

                    // The new player's data goes to everyone, every other player's data goes to
                    // the new player, and then the current map settings follow.
                    SendPlayerUpdate(FromPlayerNumber, -1, true);
                    for (int i = 0; i < players.Length; i++)
                    {
                        if (i == FromPlayerNumber) continue;
                        SendPlayerUpdate(i, FromPlayerNumber, true);
                    }
                    SendLobbyMapUpdate(LobbyOptions.Instance.NumberOfPlanetsSelect.GetSelectedItem(), Convert.ToInt32(LobbyOptions.Instance.MapSeedTextbox.GetText()), LobbyOptions.Instance.MapStyleSelect.GetSelectedItem().Style, LobbyOptions.Instance.CampaignTypeSelect.GetSelectedItem().Type, FromPlayerNumber, true);
                    break;
                case NetworkMessageType.S_LobbyPlayerUpdate:
                    NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_LobbyPlayerUpdate, Message);
                    break;
                case NetworkMessageType.S_LobbyReadinessUpdate:
                    NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_LobbyReadinessUpdate, Message);
                    break;
                case NetworkMessageType.S_LobbyChatMessage:
                    SendLobbyChat(Message, true);
                    break;
                case NetworkMessageType.S_ChatMessage:
                    SendIngameChat(Message, true);
                    break;
                case NetworkMessageType.S_LoadProgress:
                    // Progress is forwarded only to connected players who are not being waited on.
                    foreach (Player player in players)
                    {
                        if (player.IsBeingWaitedOn || (!player.IsConnected)) continue;
                        NetworkServerWrapper.Instance.SendPerPlayerMessage(true, NetworkMessageType.C_LoadProgress, Message, player.Number);
                    }
                    break;
                case NetworkMessageType.S_LobbyQueryAllPlanetControl:
                    // Control notices are sent only for claimed planets, and bonus-ship notices
                    // for every planet.
                    foreach (Planet planet in planets)
                    {
                        if (planet.ControllingPlayer >= 0)
                            SendPlanetControlChangeNotice(planet.PlanetNumber, planet.ControllingPlayer);
                        SendPlanetBonusShipChangeNotice(planet.PlanetNumber, planet.StartingBonusShipType);
                    }
                    break;
                case NetworkMessageType.S_LobbyQueryAllData:
                    // Gives the requester the full lobby state: every player, the map settings and
                    // the game options.
                    for (int i = 0; i < players.Length; i++) SendPlayerUpdate(i, FromPlayerNumber, true);
                    SendLobbyMapUpdate(LobbyOptions.Instance.NumberOfPlanetsSelect.GetSelectedItem(), Convert.ToInt32(LobbyOptions.Instance.MapSeedTextbox.GetText()), LobbyOptions.Instance.MapStyleSelect.GetSelectedItem().Style, LobbyOptions.Instance.CampaignTypeSelect.GetSelectedItem().Type, FromPlayerNumber, true);
                    SendLobbyGameOptionsUpdate(FromPlayerNumber);
                    break;
                default:
                    // Unknown types are logged and otherwise ignored.
                    Configuration.WriteToErrorFile("ServerReceivingData.txt", "Unknown server message type", Type + "|" + Message);
                    break;
            }
        }
        catch (Exception x)
        {
            // Any parse or index error abandons the rest of this message and is logged, so one bad
            // message does not stop the server.
            Configuration.WriteToErrorFile("ServerReceivingData.txt", "Server Receiving Data Error", x.ToString());
        }
    }

    public string GetDiscoveryStatus(string RemotePlayerName)
    {
        // While the lobby options window is showing, the status is always the lobby text.
        if (LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame) return Language.Current.GetValue("Lobby");
        foreach (Player player in players)
        {
            if (player.Name != RemotePlayerName) continue;
            // A matching player who is disconnected or being waited on gives the waiting text; any
            // other case falls through to in progress.
            if (player.IsBeingWaitedOn || (!player.IsConnected))
            {
                return Language.Current.GetValue("WaitingForYou");
            }
        }
        return Language.Current.GetValue("InProgress");
    }

    public void ClientReceivingEncodedData(string EncodedMessage)
    {
        // The format is "type|message". The split is at the first pipe, so the message may itself
        // contain pipes.
        if (EncodedMessage == "" || EncodedMessage.IndexOf("|") < 0) return;
        NetworkMessageType type = NetworkMessageType.None;
        string EncodedType = EncodedMessage.Substring(0, EncodedMessage.IndexOf("|"));
        string Message = EncodedMessage.Substring(EncodedMessage.IndexOf("|") + 1);

        // The type must be all digits and at most 255 so it fits the byte cast. Anything else is
        // dropped silently.
        for (int i = 0; i < EncodedType.Length; i++) if (!char.IsDigit(EncodedType[i])) return;
        
        int TypeInt = Convert.ToInt32(EncodedType);
        if (TypeInt > 255) return;
        type = ((NetworkMessageType)(byte)TypeInt);
        ClientReceivingData(type, Message);
    }
}
