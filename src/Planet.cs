/*
 * Holds a planet's per-category unit lists and the display-side logic for alternate galaxy map
 * layouts, along with link, visibility, control and threat queries. Layout edits go through the
 * four-argument DisplayOnly_MoveAlternateLayoutPositionTo, which range-checks the layout index,
 * rejects points outside the map unless forced, stores the point and can send an
 * UpdateAlternateGalaxyLayout command. DisplayOnly_AlternateLayoutOperation_PullInChains walks
 * outward from one planet and repositions lightly linked neighbours through that same method.
 * AddLinkedPlanet and RemoveLinkedPlanet keep links symmetric. SetControllingPlayer updates the
 * controller, the per-player last-known controllers read by ControllingPlayerColor, and AI guard
 * state, while the threat queries read the TeamUnits rollups plus the cold-storage list.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;
using UnityEngine;

/// <summary>
/// The largest game object of them all...
/// </summary>
public partial class Planet
{
    #region foreground objects
	public ZenmevelPoint GalaxyLocationOriginalCenter;
    /// <summary>
    /// Number of alternate layout slots; DisplayOnly_MoveAlternateLayoutPositionTo ignores any
    /// layout index outside 0 to 9.
    /// </summary>
    public const int DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS = 10;
    /// <summary>
    /// This gives the true position without accounting for other planets in the layout being in the way.
    /// </summary>
    public ZenmevelPoint DisplayOnly_EffectiveGalaxyLocationCenter;
    /// <summary>
    /// Divided by the galaxy width and height scale factors to get the smallest allowed X and Y for
    /// a layout point.
    /// </summary>
    private const int DisplayOnly_GALAXY_MAP_CLIPPING_OFFSET = 44;
	private List<TextLine> planetSummary;
    public List<ForegroundObject>[] AllUnitLists; //just for performance reasons; this is to avoid lots of array allocations
    public List<ForegroundObject> FgPlayerUnits;
    public List<ForegroundObject> FgColdStorageUnits;
    public List<ForegroundObject> FgColdStorageDangerousUnits;
	public List<ForegroundObject> FgColdStorageExtendedMobileMilitary;
    public List<ForegroundObject> FgMetalHarvesters;
    public List<ForegroundObject> FgMetalProducers;
    public List<ForegroundObject> FgOtherResources;
    public List<ForegroundObject> FgHarvesters;
    public List<ForegroundObject> FgEnergyProducers;
    public List<ForegroundObject> FgMatterConverters;
	public List<ForegroundObject> FgEnergyCollectors;
    public List<ForegroundObject> FgPlanetaryCloakers;
    public List<ForegroundObject> FgWarpGates;
    public List<ForegroundObject> FgWarpGatesWave;
	public List<ForegroundObject> FgWarpGatesReinforce;
    public List<ForegroundObject> FgAlarms;
    public List<ForegroundObject> FgNonWormholeNonSpecialForcesGuardPosts;
    public List<ForegroundObject> FgMiningGolems;
    public List<ForegroundObject> FgRebellingColonies;
    public List<ForegroundObject> FgTraders;
    public List<ForegroundObject> FgDevourers;
    public List<ForegroundObject> FgEventFlareCreators;
    public List<ForegroundObject> FgWarpJammers;
    public List<ForegroundObject> FgGravityDrills;
	public List<ForegroundObject> CommandPosts;
    public List<ForegroundObject> FgCapturablesBad;
    public List<ForegroundObject> FgCapturablesGood;
    public List<ForegroundObject> FgFoldouts;
    public List<ForegroundObject> FgAIWormholes;
    public List<ForegroundObject> FgAICommandShieldingGuardPosts;
    public List<ForegroundObject> FgAIBarracks;
    public List<ForegroundObject> FgExperienceGainingUnits;
	public List<ForegroundObject> FgPerPlanetShipCapUnits;
    public List<ForegroundObject> FgBugsForBugsprayPurposesUnits;
    public List<ForegroundObject> FgAITachyonJammers;
    public List<ForegroundObject> FgAITractorJammers;
    public List<ForegroundObject> FgAIGravityJammers;
    public List<ForegroundObject> FgAIForcefieldJammers;
    public List<ForegroundObject> FgAISupplyJammers;
    public List<ForegroundObject> FgShowdownDevices;
    public List<ForegroundObject> FgDesignBackupServers;
    public List<ForegroundObject> FgCanBeSabotagedUnits;
    public List<ForegroundObject> FgNomadBeacons;
	public List<ForegroundObject> FgWarpRelays;
    public List<ForegroundObject> FgExodianBlades;
    public List<ForegroundObject> FgSpireHubs;

    public List<OtherObject> FgOther;
    public List<OtherObject> FgOtherMoving;
    public List<OtherObject> FgOtherShotsExplosions;
    public List<OtherObject> FgEnergyCapsules;
    public List<OtherObject> FgWormholes;
    public List<OtherObject> FgResources;
    
    #endregion

    public const int PLANET_DATA_VERSION = 22;

    /// <summary>
    /// Moves the planet in the layout slot given by
    /// IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer with network sync requested. It returns
    /// early unless that index equals the local UI player number.
    /// </summary>
    public void DisplayOnly_MoveAlternateLayoutPositionTo(ZenmevelPoint NewPoint, bool ForceChange)
    {
        if (Game.Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer != Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
            return;
        this.DisplayOnly_MoveAlternateLayoutPositionTo(Game.Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer, NewPoint, true, ForceChange);
    }
    /// <summary>
    /// Order matters here: the index check guards the array access, an unchanged point exits before
    /// any command is sent, and the bounds check runs only when ForceChange is false, so a forced
    /// move can leave the map area.
    /// </summary>
    public void DisplayOnly_MoveAlternateLayoutPositionTo(int LayoutIndex, ZenmevelPoint NewPoint, bool NeedsSyncAcrossNetwork, bool ForceChange)
    {
        if (LayoutIndex < 0 || LayoutIndex >= Planet.DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS)
            return;
        if (this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[LayoutIndex].X == NewPoint.X && this.DisplayOnly_AlternateGalaxyLayoutLocationCenters[LayoutIndex].Y == NewPoint.Y)
            return; //nothing is changng

        // The lower bounds shrink as the scale grows. For example, 44 divided by a scale of 4
        // gives 11, and IntValue drops any fraction.
        int widthClippingOffset = (DisplayOnly_GALAXY_MAP_CLIPPING_OFFSET / Game.Instance.WidthScaleFGalaxy).IntValue;
        int heightClippingOffset = (DisplayOnly_GALAXY_MAP_CLIPPING_OFFSET / Game.Instance.HeightScaleFGalaxy).IntValue;
        if (ForceChange == false && !DisplayOnly_IsPointWithinGalaxyMapBounds(NewPoint, widthClippingOffset, heightClippingOffset))
            return; //the new point to display at is outside the bounds of the map
        DisplayOnly_AlternateGalaxyLayoutLocationCenters[LayoutIndex] = NewPoint;
        // Other processes learn of the move only through this command. The point is multiplied by
        // the same factors the offsets were divided by, so a point of (100, 50) at scale 2 is sent
        // as (200, 100).
        if (NeedsSyncAcrossNetwork)
        {
            GameCommand command = GameCommand.Create(GameCommandType.UpdateAlternateGalaxyLayout, false);
            command.Fill(LayoutIndex, PlanetNumber, (NewPoint.X * Game.Instance.WidthScaleFGalaxy).IntValue, (NewPoint.Y * Game.Instance.HeightScaleFGalaxy).IntValue);
            Game.Instance.RequestGameCommand(command);
        }
    }
   
    /// <summary>
    /// A point is out of bounds if it lies below the clipping offsets or beyond the right or bottom edge of the galaxy map.
    /// </summary>
    /// <param name="PointToCheck">The point to check.</param>
    /// <param name="widthClippingOffset">The smallest allowed X value.</param>
    /// <param name="heightClippingOffset">The smallest allowed Y value.</param>
    private static bool DisplayOnly_IsPointWithinGalaxyMapBounds(ZenmevelPoint PointToCheck, int widthClippingOffset, int heightClippingOffset)
    {
        // Both axes are checked against the lower offsets first. With offsets of 22, a point at
        // (10, 300) fails on X alone.
        if (PointToCheck.X < widthClippingOffset || PointToCheck.Y < heightClippingOffset)
            return false;
        // The upper limits are fixed MapGenerator constants and do not use the clipping offsets or
        // scale factors.
        if (PointToCheck.X > MapGenerator.GALAXY_MAP_MAX_X_BASE_COORDINATE)
            return false;
        if (PointToCheck.Y > MapGenerator.GALAXY_MAP_MAX_Y_BASE_COORDINATE)
            return false;
        return true;
    }

    public int GalaxyPlacementRadius
    {
        get
        {
            // Obstacles reserve a larger placement radius by kind: 40 for interstellar gas, 80 for
            // asteroid belts and 130 for any other obstacle. Ordinary planets use 34.
            if (this.IsObstacle)
            {
                if (this.Type == PlanetType.InterstellarGas)
                    return 40;
                else if (this.Type == PlanetType.AsteroidBelt)
                    return 80;
                return 130;
            }
            return 34;
        }
    }

    public int GalaxyBlockingRadius
    {
        get
        {
            // Each obstacle blocking radius is smaller than the matching placement radius: 25, 70
            // and 110.
            if (this.IsObstacle)
            {
                if (this.Type == PlanetType.InterstellarGas)
                    return 25;
                else if (this.Type == PlanetType.AsteroidBelt)
                    return 70;
                return 110;
            }
            return Planet.DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS;
        }
    }

    /// <summary>
    /// Returns true when this planet's display position is under 20 from any other non-obstacle
    /// planet's display position. Obstacles and the planet itself are skipped, so only
    /// planet-to-planet crowding counts.
    /// </summary>
    private bool DisplayOnly_IsWithinCollisionRadiusOfOthers()
    {
        foreach (Planet otherPlanet in Game.Instance.planets)
        {
            if (otherPlanet.IsObstacle || otherPlanet == this)
                continue;
            if (Mat.ApproxDistanceBetweenPointsFast(this.DisplayOnly_EffectiveGalaxyLocationCenter, otherPlanet.DisplayOnly_EffectiveGalaxyLocationCenter, 40) < 20)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Checks whether any of the given lines passes through a small circle around this planet's display position.
    /// </summary>
    private bool DisplayOnly_IsWithinCollisionRadiusOfAnyLineInSet(List<RefPair<ZenmevelPoint, ZenmevelPoint>> Lines)
    {
        foreach (RefPair<ZenmevelPoint, ZenmevelPoint> pair in Lines)
        {
            // Uses the same radius of 20 as the planet-to-planet check in
            // DisplayOnly_IsWithinCollisionRadiusOfOthers.
            if (Mat.LineIntersectsCircle(pair.LeftItem, pair.RightItem, this.DisplayOnly_EffectiveGalaxyLocationCenter, 20))
                return true;
        }
        return false;
    }

	/// <summary>
	/// Breadth-first walk over links, starting at this planet. Each linked planet with at most two
	/// links is re-placed on a random point around the planet it was reached from, retrying until
	/// the spot is inside the map, clear of other planets and clear of link lines. Planets with
	/// more links stay in place and are not queued, so the walk only follows chains. It returns at
	/// once unless the layout index in use equals the local UI player number.
	/// </summary>
	public void DisplayOnly_AlternateLayoutOperation_PullInChains()
	{
		if (Game.Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer != Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
            return;
        int widthClippingOffset = (DisplayOnly_GALAXY_MAP_CLIPPING_OFFSET / Game.Instance.WidthScaleFGalaxy).IntValue;
        int heightClippingOffset = (DisplayOnly_GALAXY_MAP_CLIPPING_OFFSET / Game.Instance.HeightScaleFGalaxy).IntValue;
        // linesToIterate is the work queue of center planets whose neighbours still need placing.
        // alreadyIterated holds finished centers, so a planet that has already served as a center
        // is never re-placed.
        List<Planet> linesToIterate = new List<Planet>();
        List<Planet> alreadyIterated = new List<Planet>();
        //This is the starter link
        linesToIterate.Add(this);

        List<RefPair<ZenmevelPoint, ZenmevelPoint>> collisionLines;
        Planet currentPlanet;
        int moveAtMinimum;
        int maxRandomMove = 4;
        Planet otherPlanet;
        int attempts;
        // Cap on retries per neighbour. Once it is passed, the last tried spot is kept even if it
        // still collides.
        int maxAttempts = 10000;
        while (linesToIterate.Count > 0)
        {
            currentPlanet = linesToIterate[0];
			// The radius restarts at 40 for each center planet but keeps growing across that
			// center's neighbours, so later neighbours start farther out, for example 40, then 42,
			// then 45.
			moveAtMinimum = 40;
            // Rebuilt for each center planet from the current display positions of every linked
            // pair.
            collisionLines = DisplayOnly_GetCurrentCollisionLines();
            for (int i = 0; i < currentPlanet.LinkedPlanets.Count; i++)
            {
                otherPlanet = currentPlanet.LinkedPlanets[i];
                if (alreadyIterated.Contains(otherPlanet))
                    continue;
                //We don't shift planets with more than two links.
				if (otherPlanet.LinkedPlanets.Count > 2)
					continue;
                //We will place it on a random point by base 40
                DisplayOnly_PlacePlanetOnRandomPointAtRadius(currentPlanet, otherPlanet, moveAtMinimum);
                // Each placement, including each retry below, pushes the radius out by
                // NonSimRandom.Next(1, 4), so a crowded neighbour keeps moving farther from its
                // center.
                moveAtMinimum += Configuration.NonSimRandom.Next(1, maxRandomMove);
                attempts = 0;
                // Loops while the spot is off the map, too close to another planet, or near any
                // line in the set.
                while(   !(  DisplayOnly_IsPointWithinGalaxyMapBounds(otherPlanet.DisplayOnly_EffectiveGalaxyLocationCenter, widthClippingOffset, heightClippingOffset) 
                          && !otherPlanet.DisplayOnly_IsWithinCollisionRadiusOfOthers()
                         ) 
                      || otherPlanet.DisplayOnly_IsWithinCollisionRadiusOfAnyLineInSet(collisionLines)  )                
                {
                    DisplayOnly_PlacePlanetOnRandomPointAtRadius(currentPlanet, otherPlanet, moveAtMinimum);
                    moveAtMinimum += Configuration.NonSimRandom.Next(1, maxRandomMove);
                    attempts++;
                    if (attempts > maxAttempts)
                        break; //we'll live with it...
                }   
				
                // Each placed neighbour becomes a later center, so the walk spreads along the
                // chain one link at a time.
                linesToIterate.Add(otherPlanet);
            }

            // Removing the center from the queue and marking it done ends the walk once no
            // unvisited neighbour with two or fewer links remains.
            linesToIterate.Remove(currentPlanet);
            alreadyIterated.Add(currentPlanet);
            //don't keep looking at us, you've already gotten a solution for us. 
        }
	}
    /// <summary>
    /// This moves a designated planet's alternate galaxy layout position to a random point at the given radius around a stationary planet's display position.
    /// </summary>
    /// <param name="StationaryPlanet">The planet whose DisplayOnly_EffectiveGalaxyLocationCenter will be the center point.</param>
    /// <param name="PlanetToPlace">The planet whose alternate display position on the map screen should be moved relative to the center.</param>
    private void DisplayOnly_PlacePlanetOnRandomPointAtRadius(Planet StationaryPlanet, Planet PlanetToPlace, int Radius)
    {
        // Calls the four-argument move with sync off and ForceChange on. The bounds check there is
        // skipped, and PullInChains' own retry loop does that check instead. The random circle
        // point is passed through ComputeInGameGalaxyMapPointFromScreenPoint first.
        PlanetToPlace.DisplayOnly_MoveAlternateLayoutPositionTo(Game.Instance.IndexOfAlternateGalaxyLayoutViewInUseByLocalPlayer, Game.Instance.ComputeInGameGalaxyMapPointFromScreenPoint(Mat.GetRandomPointFromCircleCenter(Configuration.NonSimRandom, 
                                                                                                                                                             StationaryPlanet.DisplayOnly_EffectiveGalaxyLocationCenter, 
                                                                                                                                                             Radius, 
                                                                                                                                                             Radius, 
                                                                                                                                                             false))
                                                              , false, true);
    }

    /// <summary>
    /// Builds the list of lines between every planet and each of its linked planets, using their display positions.
    /// </summary>
    private static List<RefPair<ZenmevelPoint, ZenmevelPoint>> DisplayOnly_GetCurrentCollisionLines() 
    {
        List<RefPair<ZenmevelPoint, ZenmevelPoint>> pairs = new List<RefPair<ZenmevelPoint, ZenmevelPoint>>();
        foreach (Planet planet in Game.Instance.planets)
        {
            foreach (Planet linkedPlanet in planet.LinkedPlanets)
            {
                // Each link is reached from both of its ends, so a link between A and B is built
                // once with A on the left and again with B on the left.
                RefPair<ZenmevelPoint, ZenmevelPoint> newPair = new RefPair<ZenmevelPoint, ZenmevelPoint>(planet.DisplayOnly_EffectiveGalaxyLocationCenter, linkedPlanet.DisplayOnly_EffectiveGalaxyLocationCenter);
                foreach (RefPair<ZenmevelPoint, ZenmevelPoint> existingPair in pairs)
                    if (newPair.LeftItem.X == existingPair.LeftItem.X && newPair.LeftItem.Y == existingPair.LeftItem.Y && newPair.RightItem.X == existingPair.RightItem.X && newPair.RightItem.Y == existingPair.RightItem.Y)
                        continue;
                pairs.Add(newPair);
            }
        }
        return pairs;
    }

    /// <summary>
    /// Offroad links are hidden whenever no champion player exists, and shown when fog of war is
    /// off. Otherwise, offroad or not, the ShowsNonScoutedWormholeLinks option reveals every link,
    /// and failing that both ends must have been seen at some point.
    /// </summary>
    public static bool HumansCanSeeLinkTo(Planet planet, Planet otherPlanet)
    {
        if (planet.IsOffroad || otherPlanet.IsOffroad)
        {
            if (!OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers())
                return false;
            if (Game.Instance.Options.FowType == FogOfWarType.None)
                return true;
        }
        if (Game.Instance.Options.ShowsNonScoutedWormholeLinks)
            return true;
        return planet.HasEverBeenSeen && otherPlanet.HasEverBeenSeen;
    }

    public bool HumansCanSeeLinkTo(Planet otherPlanet)
    {
        return Planet.HumansCanSeeLinkTo(this, otherPlanet);
    }

    /// <summary>
    /// Follows the same rules as HumansCanSeeLinkTo for a single planet, except that a removed
    /// planet is never known.
    /// </summary>
    public bool KnownToHumans()
    {
        if (this.IsRemovedFromGame)
            return false;
        if (this.IsOffroad)
        {
            if (!OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers())
                return false;
            if (Game.Instance.Options.FowType == FogOfWarType.None)
                return true;
        }
        if (Game.Instance.Options.ShowsNonScoutedWormholeLinks)
            return true;
        return this.HasEverBeenSeen;
    }
	
	/// <summary>
	/// Requires a reinforcement warp gate owned by team 8's side. Reinforcement is then likely if
	/// this planet or any usable neighbour has enemy major weapons or an estimated enemy strength
	/// of 50 or more, where each starship counts 25 and each other unit counts 1; for example, one
	/// starship and 30 units score 55. A neighbour not controlled by team 8's side also counts.
	/// </summary>
	public bool IsLikelyToReinforce
	{
		get
		{
			PlanetUnitRollup rollup = TeamUnits[(int)planetUnitRollupIndex.ForAI];
            bool hasWaveGate = false;
            foreach (ForegroundObject wave in FgWarpGatesReinforce)
            {
                if (Player.AreSameTeam(wave.UnitData.PlayerNumber, 8)) //the AI team
                {
                    hasWaveGate = true;
                    break;
                }
            }
            if (hasWaveGate == false)
                return false;
            if (rollup.EnemyMajorWeapons.Count > 0)
                return true;
            int extrapolatedStrength = rollup.EnemyStarships.Count * 25 + rollup.EnemyUnits.Count;
            if ( extrapolatedStrength >= 50 )
                return true;

            foreach (Planet linked in LinkedPlanets)
            {
                // A neighbour is skipped only once its station has finished building. A warp
                // jammer that is still self-building does not hide the neighbour.
                if (linked.OrbitalCommandStation != null && !linked.OrbitalCommandStation.IsSelfBuilding && linked.OrbitalCommandStation.UnitData.Immutable.IsWarpJammer)
                    continue;

				if (linked.IsOffroad)
				{
					continue;
				}
				
                if (!Player.AreSameTeam(linked.ControllingPlayer, 8))
                    return true; //a neighbouring system not controlled by the AI team

                rollup = linked.TeamUnits[(int)planetUnitRollupIndex.ForAI];
                if (rollup.EnemyMajorWeapons.Count > 0)
                    return true;
                extrapolatedStrength = rollup.EnemyStarships.Count * 25 + rollup.EnemyUnits.Count;
                if ( extrapolatedStrength >= 50 )
                    return true;
            }
			return false;
		}
	}
	
    /// <summary>
    /// Setting the name through this property also re-measures NameWidth in the MediumInfo font.
    /// Assign here rather than to the backing field so the width stays current.
    /// </summary>
    public string Name
    {
        get { return this.name; }
        set
        {
            this.name = value;
            this.NameWidth = Game.Instance.renderer.MeasureGUIText(this.name, FontType.MediumInfo).Width;
        }
    }

    public Color ControllingPlayerColor
    {
        get
        {
            // Reads the controller as last known to the local UI player, not the live one, so
            // under fog the map can show an older owner. A negative cached value gives white.
            int localPlayerIndex = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
            int cachedPlanetController = this.LastKnownControllingPlayers[localPlayerIndex];
            if (cachedPlanetController < 0)
                return ColorMath.White;
            return Game.Instance.players[cachedPlanetController].Color;
        }
    }

    #region command station
    /// <summary>
    /// Does nothing when the controller is unchanged, and always does nothing for obstacles and
    /// offroad planets. The steps run in order: set the controller, possibly release AI guards,
    /// refresh each player's last-known controller, then update the AI thread and, in the lobby,
    /// player readiness.
    /// </summary>
    public void SetControllingPlayer(int PlayerField)
    {
        if (PlayerField == this.ControllingPlayer)
            return;
        if (this.IsObstacle) return;
        if (this.IsOffroad) return;

        int lastController = this.ControllingPlayer;
        this.ControllingPlayer = PlayerField;
        // Player numbers 0 to 7 mark the planet as having been held by a human at some point.
        if (this.ControllingPlayer >= 0 && this.ControllingPlayer < 8 )
            this.HasEverBeenControlledByHumanPlayer = true;
        else if (LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame)
            this.HasEverBeenControlledByHumanPlayer = false;

        if (lastController >= 8)
        {
            // Applies only when the previous controller was 8 or above. On a 50 percent roll from
            // GameRandomSim, each AI-type ship here that has a guard target has it cleared.
            if (Game.Instance.GameRandomSim.Next(0, 100) < 50)
            {
                foreach (ForegroundObject ship in this.FgPlayerUnits)
                {
                    if (ship.UnitData.Player.Type != PlayerType.AI)
                        continue;
                    if (ship.GuardingObject != null)
                        ship.SetGuardingObject(null, true);
                }
            }
        }
        // A player's cached controller stays stale only when the change is hidden. A change is
        // hidden when fog is Full or Extra, no human non-blind ship is present, and either the
        // lobby is not being drawn or the new controller is outside 0 to 7. Players on the old
        // controller's team are always updated.
        for (int i = 0; i < this.LastKnownControllingPlayers.Length; i++)
        {
            //I don't THINK we need simulation context on this; LastKnownControllingPlayers here is a GUI piece of stuff
            if (!(
                 (   !LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame
                  || this.ControllingPlayer < 0
                  || this.ControllingPlayer >= 8
                 ) 
                 &&
                 ( Game.Instance.Options.FowType == FogOfWarType.Full || Game.Instance.Options.FowType == FogOfWarType.Extra )
                 &&
                 !DoesHumanTeamHaveNonBlindShipHere()
                )
                ||
                Player.AreSameTeam(lastController, i) )
            {
                this.LastKnownControllingPlayers[i] = this.ControllingPlayer;
            }
        }

        this.UpdateAIThreadOnThisPlanet();

        if (LobbyOptions.Instance.ShouldBeDrawnNextGUIFrame)
        {
            LobbyPlayer.Instance.ClearPlayerReadiness();
        }
    }
    #endregion
    #region derived data
    public bool DoesHumanTeamHaveNonBlindShipHere()
    {
        return this.TeamUnits[(int)planetUnitRollupIndex.ForHuman].HumanAlliedNonBlind.Count > 0;
    }

    public bool DoesPlayerHaveShipHere(int PlayerNumber)
    {
        // Negative numbers return false before PlayerUnits is indexed with them.
        if (PlayerNumber < 0)
            return false; //invalid to ask a question about a player index < 0

        return this.PlayerUnits[PlayerNumber].Units.Count > 0;
    }

    public bool DoesAITeamHaveDangerousShipHere()
    {
        // Active and cold-storage dangerous units both count.
        return this.TeamUnits[(int)planetUnitRollupIndex.ForHuman].EnemyDangerousUnits.Count + this.FgColdStorageDangerousUnits.Count > 0;
    }

	/// <summary>
	/// With UseStrengthRating, the Strength values of active and cold-storage dangerous units are
	/// summed as fixed-point and truncated by IntValue. Otherwise, each unit counts 1.
	/// </summary>
	public long GetDangerousAIShipCount(bool UseStrengthRating)
	{
		if (UseStrengthRating)
		{
			FInt Amount = Mat.Zero;
            PlanetUnitRollup Rollup = this.TeamUnits[(int)planetUnitRollupIndex.ForHuman];
            for (int i = 0; i < Rollup.EnemyDangerousUnits.Count; i++)
                Amount += Rollup.EnemyDangerousUnits[i].UnitData.Strength;

            for (int i = 0; i < this.FgColdStorageDangerousUnits.Count; i++)
                Amount += this.FgColdStorageDangerousUnits[i].UnitData.Strength;
            return Amount.IntValue;
		}
		else
		{
            // Active and cold-storage dangerous units are added together here, as in
            // DoesAITeamHaveDangerousShipHere.
            return this.TeamUnits[(int)planetUnitRollupIndex.ForHuman].EnemyDangerousUnits.Count + this.FgColdStorageDangerousUnits.Count;
		}
	}

    /// <summary>
    /// Sums the contained-unit counts of every AI barracks on this planet. A barracks whose list is
    /// null adds nothing.
    /// </summary>
    public long GetCountOfDangerousAIShipsInBarracksOrCarriers()
    {
        long total = 0;

        ForegroundObject barracks;
        for (int i = 0; i < this.FgAIBarracks.Count; i++)
        {
            barracks = this.FgAIBarracks[i];
            if (barracks.BarracksContainedUnits != null)
                total += barracks.BarracksContainedUnits.Count;
        }
        return total;
    }
    #endregion

    /// <summary>
    /// Both ends are updated so links stay symmetric, and the Contains checks make repeated calls
    /// harmless.
    /// </summary>
    public void AddLinkedPlanet( Planet p )
    {
        if ( this.IsObstacle || p.IsObstacle || this == p ) return; //planets can never link through an obstacle, nor to themselves
        if ( !p.LinkedPlanets.Contains(this) ) p.LinkedPlanets.Add( this );
        if ( !this.LinkedPlanets.Contains(p) ) this.LinkedPlanets.Add( p );
    }

    /// <summary>
    /// Undoes AddLinkedPlanet from both ends. Removing a link that does not exist does nothing.
    /// </summary>
    public void RemoveLinkedPlanet( Planet p )
    {
        if ( p.LinkedPlanets.Contains(this) ) p.LinkedPlanets.Remove( this );
        if ( this.LinkedPlanets.Contains(p) ) this.LinkedPlanets.Remove( p );
    }

    public bool DoesHumanTeamHaveWarpDetectorHere()
    {
        return this.TeamUnits[(int)planetUnitRollupIndex.ForHuman].AlliedWarpDetectors.Count > 0;
    }
	
	public bool DoesHumanTeamHaveAdvancedWarpDetectorHere()
	{
		return this.TeamUnits[(int)planetUnitRollupIndex.ForHuman].AlliedAdvancedWarpDetectors.Count > 0;
	}

    /// <summary>
    /// The count is clamped at 0, so a decrement at 0 still leaves 0.
    /// DoesPlayerHaveIncomingWaveHere reads this count.
    /// </summary>
    public void IncrementPlayerIncomingWaveCount(int PlayerNumber, Boolean IsPositive)
    {
        if(IsPositive)
            this.playerIncomingWaveCount[PlayerNumber]++;
        else
            this.playerIncomingWaveCount[PlayerNumber]--;

        if (this.playerIncomingWaveCount[PlayerNumber] < 0)
            this.playerIncomingWaveCount[PlayerNumber] = 0;

    }

    /// <summary>
    /// True while at least one increment has not been matched by a decrement.
    /// </summary>
    public Boolean DoesPlayerHaveIncomingWaveHere(int PlayerNumber)
    {
        return this.playerIncomingWaveCount[PlayerNumber] > 0;
    }
}
