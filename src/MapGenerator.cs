/*
 * Builds a galaxy map: after clearing the game and seeding a MersenneTwister from MapSeed, the
 * render method for the chosen MapStyle adds and links planets. Shared passes then trim lanes,
 * reconnect stragglers, pick starting positions and seed bonus ship types, offroad scenarios and
 * nomads. The render methods share instance fields: planetNumber numbers each new planet, and
 * lastPoint and randPoint carry the walk position. All randomness comes from mapRandom in a fixed
 * order, so a seed reproduces a map only while every draw, even a discarded one, stays in place.
 * The static Find* methods write breadth-first link distances onto planets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenmevel.Universal;

public class MapGenerator
{
    /// <summary>
    /// Upper bounds of the base placement area. The random placers draw X and Y from 40 up to these
    /// values, and the clamps elsewhere keep the same 40 lower margin. GetGalacticCenter halves the
    /// span between 40 and these bounds, which gives (512, 383), the centre that several styles
    /// hard-code.
    /// </summary>
    public const int GALAXY_MAP_MAX_X_BASE_COORDINATE = 984;
    public const int GALAXY_MAP_MAX_Y_BASE_COORDINATE = 726;

    /// <summary>
    /// Number handed to the next Game.Instance.AddPlanet call and raised after each one, by
    /// PlacePlanet and by the walking placers alike. PreRenderObstacles and the original placer
    /// raise it for obstacles too, so the EXP1 styles read it after the obstacle pass to learn
    /// where their own planets start.
    /// </summary>
    private int planetNumber = 0;
    private int distanceBetween;
    private int minDistanceBetween;
    /// <summary>
    /// Set when the candidate point of the current attempt lands too close to a planet or its lane
    /// crosses one. The constructor and Helper_AddConnectionsWithinCluster declare their own local
    /// hadHit, which hides this field inside those bodies.
    /// </summary>
    private bool hadHit = false;
    /// <summary>
    /// Rejected attempts since the last successful placement. Each placer resets it to 0 only when
    /// it adds a planet, so the count carries over from one method to the next. Each placer
    /// compares it against its own limits, either to jump lastPoint to a new spot or to give up.
    /// </summary>
    private int hitCount = 0;
    /// <summary>
    /// Planet most recently created by the walking placers and the obstacle pass. Many foreach
    /// loops in this class also name their loop variable p, which hides this field inside those
    /// loops.
    /// </summary>
    private Planet p = null;
    /// <summary>
    /// Origin of the next 48-unit step in RenderMethodLine, RenderMethodTree, RenderMethodLattice
    /// and the branch mode of RenderMethodOriginal, moved to each new planet on success. The (-1,
    /// -1) start is never stepped from. The EXP1 loops and RenderMethodLattice draw a random point
    /// first, and RenderMethodOriginal only steps after a placement has set it.
    /// </summary>
    private ZenmevelPoint lastPoint = ZenmevelPoint.Create( -1, -1 );
    /// <summary>
    /// Image variant passed to AddPlanet: 1 for ordinary planets, a random variant for asteroid
    /// belts and interstellar gas. Placers set it back to 1 at the start of each attempt, so a
    /// variant chosen for an obstacle does not carry into the next planet.
    /// </summary>
    private int imageTypeAddendum = 1;
    /// <summary>
    /// Obstacles created by PreRenderObstacles and RenderMethodOriginal. The constructor hands this
    /// list to EnsureAllPlanetsConnectedTo.
    /// </summary>
    private List<Planet> obstacles = new List<Planet>();
    /// <summary>
    /// Output of FillWorkingAdjacentPlanetsGrid, cleared at the start of each call. Callers must
    /// use the result before anything fills it again. The maze backtracker's recursion overwrites
    /// it, which is why a cell asks for its neighbours again after each recursive step.
    /// </summary>
    private List<Planet> workingPlanets = new List<Planet>();
    /// <summary>
    /// Used only by RenderMethodOriginal's distance scan. Each time a closer linkable planet is
    /// found, the older holders shift down one slot. Slots two and three therefore hold earlier
    /// best matches, not necessarily the second and third nearest.
    /// </summary>
    private Planet shortestDistPlanet, shortestDistPlanet2, shortestDistPlanet3;
    /// <summary>
    /// Alias of Game.Instance.planets taken in the constructor. The render methods scan it to test
    /// new positions against everything already placed, obstacles included.
    /// </summary>
    private List<Planet> planets;
    ZenmevelPoint randPoint;
    PlanetType pType;
    /// <summary>
    /// Sole random source for the layout. It is also passed to offroad scenarios and nomad seeding,
    /// so their draws follow the layout draws in one sequence.
    /// </summary>
    private MersenneTwister mapRandom;
    /// <summary>
    /// Margin from the map edges for the obstacle currently being placed: 70 for a black hole, 190
    /// for an asteroid belt, 40 for interstellar gas, and 0 otherwise.
    /// </summary>
    private int extraOffset;
    /// <summary>
    /// Link cap used by RenderMethodOriginal. A planet that already has this many links is left out
    /// of the nearest-planet candidates.
    /// </summary>
    private int maxPlanetLinks;

    /// <summary>
    /// Target planet count. PreRenderObstacles and RenderMethodOriginal add one for each obstacle
    /// they create, so obstacles do not reduce the number of ordinary planets the placers aim for.
    /// </summary>
    int NumberOfPlanets;
    MapStyle Style;
    CampaignTypeData Campaign;

    /// <summary>
    /// Cells in a hexagonal honeycomb of n rings, counting the centre as the first ring, i.e.
    /// 3n(n-1)+1: 1, 7, 19, 37 and so on up to 127 for seven rings. RenderMethodHoneycomb searches
    /// it for the smallest layout that holds NumberOfPlanets.
    /// </summary>
    private static readonly int[] maxCellsByRingCount = new int[] { 0, 1, 7, 19, 37, 61, 91, 127 };

    /// <summary>
    /// Generation runs in a fixed order. First the layout for Style is rendered. Then come an
    /// optional lane-crossing trim, the first and last linked planets, straggler connection, short
    /// extra links, a trim of crowded planets and a forced reconnection. Starting positions and
    /// extras come last. The do* flags set in the style switch decide which shared passes run. The
    /// EXP2 and later styles switch all of them off because their render methods build the full
    /// link graph. If the chosen style placed nothing, the constructor returns early and leaves the
    /// game empty.
    /// </summary>
    public MapGenerator(
        int MapSeed,
        int NumberOfPlanets,
        MapStyle Style,
        CampaignTypeData Campaign,
        bool IsFirstOnClient)
    {
        this.NumberOfPlanets = NumberOfPlanets;
        this.Style = Style;
        this.Campaign = Campaign;

        // Everything below reads, sorts and renumbers this reference, so it must be the same list
        // that AddPlanet fills.
        planets = Game.Instance.planets;

        Game.Instance.ClearEntireGame( false, false );

        // Every later random call goes through this generator. Inserting, removing or reordering
        // any draw below changes the map produced for the same MapSeed.
        mapRandom = new MersenneTwister( MapSeed );

        // The link cap for RenderMethodOriginal is drawn first. It is then raised by one when a
        // draw from 0 to 100 comes out below 5.
        maxPlanetLinks = mapRandom.Next( 3, 4 );
        if ( mapRandom.Next( 0, 100 ) < 5 ) maxPlanetLinks++;


        // Flags for the shared passes after rendering, all on by default. doTrimLinks thins
        // crowded planets. doPostAddLinks adds short links to sparse planets and to starting
        // positions. The two doFirstToStart flags run the lane-crossing trim and
        // EnsureAllPlanetsConnectedTo. sanityCheck becomes the Recalculate argument of the first
        // connection pass.
        bool doTrimLinks = true;
        bool doPostAddLinks = true;
        bool doFirstToStartAddLinks = true;
        bool doFirstToStartTrim = true;
        bool sanityCheck = true;

        // Failed tree attempts in the EXP1 Tree and Spokes loops. After 100 failures those loops
        // stop trying.
        int count = 0;

        // A style not listed here places nothing, and the Count check after the switch then ends
        // the constructor.
        switch ( Style )
        {
            case MapStyle.Simple:
            case MapStyle.Realistic:
                //these two use the original planet placement algorithm
                //which includes all the older settings for trimming links and such
                sanityCheck = false;
                RenderMethodOriginal();
                break;
            case MapStyle.Simple_Hubs:
            case MapStyle.Realistic_Hubs:
                //these two use the original planet placement algorithm
                //which includes all the older settings for trimming links and such
                sanityCheck = false;
                // Same placer as the plain styles, but the over-four-links trim is skipped so hub
                // planets keep their many links.
                doTrimLinks = false;
                RenderMethodOriginal();
                break;
            case MapStyle.EXP1_Tree:
                //we have to handle things differently:
                //counting obstacles
                doTrimLinks = false;
                doPostAddLinks = false;
                // Obstacles go in first so the tree placement has to steer around them.
                // PreRenderObstacles raises NumberOfPlanets and planetNumber for each one.
                PreRenderObstacles();

                // localStart equals the number of obstacles already placed, so the loop bound
                // counts this style's own planets on top of them.
                int localStart = planetNumber;
                while ( planetNumber < NumberOfPlanets + localStart && count < 100 )
                {
                    // Each round jumps the walk to a fresh random point. The new tree still hangs
                    // off the newest planet, so its first lane can be long and must pass the lane
                    // test.
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                    Planet lastPlanet = null;
                    while ( lastPlanet == null )
                    {
                        // The newest non-obstacle planet becomes the parent. When the list is
                        // empty or ends with an obstacle, one parentless planet is placed first,
                        // and the check repeats with that planet as the newest.
                        if ( planets.Count > 0 )
                        {
                            lastPlanet = planets[planets.Count - 1];
                            if ( lastPlanet.IsObstacle )
                                lastPlanet = null;
                        }
                        else lastPlanet = null;

                        if ( lastPlanet == null ) if ( !RenderMethodTree( 1, 0, null ) ) count++;
                    }
                    // Tree shape for this style: a random number of branches at the parent, each
                    // able to grow sub-branches down to a random depth.
                    if ( !RenderMethodTree( mapRandom.Next( 2, 8 ), mapRandom.Next( 2, 18 ), lastPlanet ) )
                        count++;
                }
                break;
            case MapStyle.EXP1_Spokes:
                //we have to handle things differently:
                //counting obstacles
                doTrimLinks = false;
                doPostAddLinks = false;

                PreRenderObstacles();

                localStart = planetNumber;
                while ( planetNumber < NumberOfPlanets + localStart && count < 100 )
                {
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                    Planet lastPlanet = null;
                    while ( lastPlanet == null )
                    {
                        if ( planets.Count > 0 )
                        {
                            lastPlanet = planets[planets.Count - 1];
                            if ( lastPlanet.IsObstacle )
                                lastPlanet = null;
                        }
                        else lastPlanet = null;

                        if ( lastPlanet == null ) if ( !RenderMethodTree( 1, 0, null ) ) count++;
                    }
                    // Spokes use many branches from the parent and a shallow depth.
                    // RenderMethodTree also gives each Spokes node a child count drawn from 0 to
                    // 12.
                    if ( !RenderMethodTree( mapRandom.Next( 5, 20 ), mapRandom.Next( 0, 1 ), lastPlanet ) )
                        count++;
                }
                break;
            case MapStyle.EXP1_Snake:
                //we have to handle things differently:
                //counting obstacles
                doTrimLinks = false;
                doPostAddLinks = false;

                PreRenderObstacles();

                localStart = planetNumber;
                while ( planetNumber < NumberOfPlanets + localStart )
                {
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                    Planet lastPlanet = null;
                    while ( lastPlanet == null )
                    {
                        if ( planets.Count > 0 )
                        {
                            lastPlanet = planets[planets.Count - 1];
                            if ( lastPlanet.IsObstacle )
                                lastPlanet = null;
                        }
                        else lastPlanet = null;

                        // With no parent, RenderMethodLine starts an unlinked chain. It keeps
                        // walking until the count is reached or it gives up, and the next check
                        // then picks up the chain's last planet.
                        if ( lastPlanet == null ) RenderMethodLine( lastPlanet, 0 );
                    }
                    RenderMethodLine( lastPlanet, 0 );  
                }
                break;
            case MapStyle.EXP1_Vines:
                //we have to handle things differently:
                //counting obstacles
                doTrimLinks = false;
                doPostAddLinks = false;

                PreRenderObstacles();

                localStart = planetNumber;
                while ( planetNumber < NumberOfPlanets + localStart )
                {
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                    Planet lastPlanet = null;
                    while ( lastPlanet == null )
                    {
                        if ( planets.Count > 0 )
                        {
                            lastPlanet = planets[planets.Count - 1];
                            if ( lastPlanet.IsObstacle )
                                lastPlanet = null;
                        }
                        else lastPlanet = null;

                        // Vines is the snake chain with a side tree every few planets. The
                        // interval is drawn afresh, from 4 to 10, for each call.
                        if ( lastPlanet == null ) RenderMethodLine( lastPlanet, mapRandom.Next( 4, 10 ) );
                    }
                    RenderMethodLine( lastPlanet, mapRandom.Next( 4, 10 ) );
                }
                break;
            case MapStyle.EXP1_Lattice:
                //we have to handle things differently:
                //counting obstacles
                doTrimLinks = false;
                doPostAddLinks = false;

                PreRenderObstacles();
                
                // The lattice places its own planets on 48-unit steps after the obstacle pass and
                // links them by distance.
                RenderMethodLattice();
                break;
            case MapStyle.EXP2_ConcentricCircles:
                // The EXP2 and later layouts switch every shared pass off, so the generic trimming
                // and reconnection never touch the links their render methods build.
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;

                RenderMethodConcentricCircles();
                break;
            case MapStyle.EXP2_XShaped:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodXShaped();
                break;
            case MapStyle.EXP3_Grid:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodGrid( false );
                break;
            case MapStyle.EXP3_Crosshatch:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodGrid( true );
                break;
            case MapStyle.EXP3_MazeRecursiveBacktracker:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodMazeRecursiveBacktracker( false, false );
                break;
            case MapStyle.EXP3_MazeRecursiveBacktrackerEasy:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodMazeRecursiveBacktracker( true, false );
                break;
            case MapStyle.EXP3_MazeRecursiveBacktrackerAngled:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodMazeRecursiveBacktracker( false, true );
                break;
            case MapStyle.EXP3_MazeRecursiveBacktrackerAngledEasy:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodMazeRecursiveBacktracker( true, true );
                break;
            case MapStyle.EXP3_MazePrims:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodMazePrims( false );
                break;
            case MapStyle.EXP3_MazePrimsAngled:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;
                RenderMethodMazePrims( true );
                break;
            case MapStyle.EXP4_ClustersSimple:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;

                // RenderMethodClusters returns false only while picking points, before any planet
                // is placed, so a retry starts clean. Each retry continues the mapRandom sequence
                // and therefore tries a different layout.
                while ( !RenderMethodClusters( true ) )
                {
                    //rerun cluster
                }
                break;
            case MapStyle.EXP4_ClustersMicrocosm:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;

                while ( !RenderMethodClusters( false ) )
                {
                    //rerun cluster
                }
                break;
            case MapStyle.EXP5_Pie:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;

                RenderMethodPie();
                break;
            case MapStyle.EXP5_Honeycomb:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;

                RenderMethodHoneycomb();
                break;
            case MapStyle.EXP6_Cookie:
                doTrimLinks = false;
                doPostAddLinks = false;
                doFirstToStartAddLinks = false;
                doFirstToStartTrim = false;

                // Same retry rule as the clusters: RenderMethodCookie can fail only before its
                // first PlacePlanet call.
                while ( !RenderMethodCookie() )
                {
                    //rerun creation
                }
                break;
        }

        if ( planets.Count == 0 )
            return; //actually don't continue on and crash!
        
        //trim out invalid connections
        if ( doFirstToStartTrim )
        {
            // Lane trim: a link is removed when its straight lane crosses the blocking circle of
            // any third planet. Removals are collected in trimList and applied after the inner
            // loop, because LinkedPlanets cannot change while it is being enumerated.
            List<Planet> trimList = new List<Planet>();
            foreach ( Planet p in planets )
            {
                trimList.Clear();
                foreach ( Planet linkedPlanet in p.LinkedPlanets )
                {
                    // A link is tested only from the planet with the higher number, so a pair that
                    // appears on both planets' lists is checked once.
                    if ( linkedPlanet.PlanetNumber > p.PlanetNumber ) continue; //只做一次

                    foreach ( Planet otherPlanet in planets )
                    {
                        if ( ( otherPlanet == p ) || ( otherPlanet == linkedPlanet ) )
                            continue;

                        if ( Mat.LineIntersectsCircle( linkedPlanet.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, otherPlanet.GalaxyLocationOriginalCenter, otherPlanet.GalaxyBlockingRadius ) )
                        {
                            trimList.Add( linkedPlanet );
                            break;
                        }
                    }
                }
                foreach ( Planet tp in trimList ) p.RemoveLinkedPlanet( tp );
            }
        }

        // First non-obstacle planet in list order that has at least one link. It may stay null;
        // several styles then use only lastPlanetStarting.
        Planet firstToStart = null;
        for ( int i = 0; i < planets.Count; i++ )
        {
            if ( !planets[i].IsObstacle && ( planets[i].LinkedPlanets.Count > 0 ) )
            {
                firstToStart = planets[i];
                break;
            }
        }

        // The same search from the end of the list. This planet is the root of every connection
        // and distance pass below.
        Planet lastPlanetStarting = null;
        for ( int i = planets.Count - 1; i >= 0; i-- ) //倒序
        {
            if ( !planets[i].IsObstacle && ( planets[i].LinkedPlanets.Count > 0 ) )
            {
                lastPlanetStarting = planets[i];
                break;
            }
        }

        // Fallback when no planet has links: the last non-obstacle planet, linked or not. It stays
        // null only if every planet is an obstacle.
        if ( lastPlanetStarting == null )
        {
            for (int i = planets.Count - 1; i >= 0; i-- ) //倒序
            {
                if ( !planets[i].IsObstacle )
                {
                    lastPlanetStarting = planets[i];
                    break;
                }
            }
        }

        if ( doFirstToStartAddLinks )
        {
            // First connection pass, without forcing. An unreached planet is linked only where a
            // lane to a reached planet clears all other planets, so some planets may stay
            // unreached until the forced pass further down.
            EnsureAllPlanetsConnectedTo( obstacles, lastPlanetStarting, Style, false, sanityCheck );
        }

        // Local flag for the lane tests in this constructor; it hides the field of the same name.
        bool hadHit = false;
        //max local planets to link to
        int maxLocalLinks = 1;
        // Candidates for the extra links may already have this many links. One draw in 100 raises
        // the limit from 1 to 2.
        if ( mapRandom.Next( 0, 100 ) < 1 ) maxLocalLinks++;

        if ( doPostAddLinks )
        {
            // Extra links for sparse planets. Every non-obstacle planet with at most one link (at
            // most four for the hub styles) gets one lane. The lane goes to the nearest planet
            // that has few links and whose lane misses every other planet's blocking circle.
            foreach ( Planet p in planets )
            {
                if ( ( Style == MapStyle.Simple_Hubs ) || ( Style == MapStyle.Realistic_Hubs ) )
                {
                    if ( ( p.LinkedPlanets.Count > 4 ) || p.IsObstacle )
                        continue;
                }
                else if ( ( p.LinkedPlanets.Count > 1 ) || p.IsObstacle )
                {
                    continue;
                }

                Planet shortestConnectionPlanet = null;
                foreach ( Planet p2 in planets )
                {
                    // Skips obstacles, the planet itself and planets already above maxLocalLinks.
                    // WorkingInt caches this candidate's distance to p, so the comparison below
                    // can read the current best's distance without recomputing it.
                    if ( ( p2.IsObstacle ) || ( p2.LinkedPlanets.Count > maxLocalLinks ) || ( p2 == p ) ) //连接数限制
                    {
                             continue;
                    }
                        
                    p2.WorkingInt = Mat.ApproxDistanceBetweenPointsFast( p2.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, -1 );

                    // The costly lane test runs only for a candidate nearer than the best so far.
                    // A nearer candidate whose lane is blocked leaves the earlier best in place.
                    if ( ( shortestConnectionPlanet == null ) || ( shortestConnectionPlanet.WorkingInt > p2.WorkingInt ) )
                    {
                        hadHit = false;
                        foreach ( Planet p3 in planets )
                        {
                            if ( ( p3 == p ) || ( p3 == p2 ) )
                                continue;
                            if ( Mat.LineIntersectsCircle( p2.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, p3.GalaxyLocationOriginalCenter, p3.GalaxyBlockingRadius ) )
                            {
                                hadHit = true;
                                break;
                            }
                        }
                        if ( !hadHit ) shortestConnectionPlanet = p2;
                    }
                }
                // If every candidate was blocked or over its limit, p gets no extra link here.
                if ( shortestConnectionPlanet != null )
                    shortestConnectionPlanet.AddLinkedPlanet( p );
            }
        }

        if ( doTrimLinks )
        {
            bool needChange = true;
            while ( needChange )
            {
                needChange = false;
                foreach ( Planet p in planets )
                {
                    // Crowded-planet trim. For each non-obstacle planet with more than four links,
                    // the first neighbour that also has more than four is asked to remove its link
                    // to that planet. Links between two crowded planets are thinned, and links to
                    // sparser neighbours are kept. At most one link per planet is touched in each
                    // sweep.
                    if ( ( p.LinkedPlanets.Count <= 4 ) || ( p.IsObstacle ) )
                    {
                        continue;
                    }
                    else
                    {
                        Planet foundLink = null;
                        foreach ( Planet LP in p.LinkedPlanets )
                        {
                            if ( LP.LinkedPlanets.Count <= 4 ) continue;
                            else
                            {
                                foundLink = LP;
                                break;
                            }
                        }
                        if ( foundLink != null ) foundLink.RemoveLinkedPlanet( p );
                    }
                }
            }
        }

        //确保从起始开始的所有行星都能相互连接
        if ( doFirstToStartAddLinks )
        {
            // Second connection pass, with ForceLink. A planet still unreached is tied to the
            // reached planet with the fewest links, even when that lane crosses another planet.
            EnsureAllPlanetsConnectedTo( obstacles, lastPlanetStarting, Style, true, sanityCheck );
        }

        // Link distances from lastPlanetStarting. The starting-position fallback and the tutorial
        // ordering read them.
        FindDistancesFromFirstPlanet( lastPlanetStarting );

        //try to find /actual/ starting points
        int startingPositionCount = 1;

        Planet withPlayerTwo = null;
        switch ( Style )
        {
            case MapStyle.EXP2_ConcentricCircles: //concentric circles // 同心圆
            case MapStyle.EXP2_XShaped:    // x shaped
            case MapStyle.EXP3_MazeRecursiveBacktracker: //recursive backtracker maze
            case MapStyle.EXP5_Pie: //pie/star tree
            case MapStyle.EXP5_Honeycomb: //honeycomb grid
            case MapStyle.EXP6_Cookie:
                // For these styles the cluster of starting positions begins at firstToStart one
                // time in three (a draw below 33 of 100) and at lastPlanetStarting otherwise.
                if ( mapRandom.Next( 0, 100 ) < 33 )
                {
                    withPlayerTwo = firstToStart;
                }
                else
                {
                    withPlayerTwo = lastPlanetStarting;
                }
                break;

            case MapStyle.EXP4_ClustersSimple:  // clusters
            case MapStyle.EXP4_ClustersMicrocosm:   // clusters
                // Cluster maps always start at the first linked planet in list order.
                withPlayerTwo = firstToStart;
                break;
            default:
                withPlayerTwo = lastPlanetStarting;//其余，最后一个放置的点
                break;
        }

        // withPlayerTwo is the current origin of the outward expansion below and counts as the
        // first position in startingPositionCount. When it is null, the expansion loop does not
        // run.
        if ( withPlayerTwo != null ) withPlayerTwo.IsValidStartingPosition = true;

        Planet planetWhereTwoStarts = withPlayerTwo;


        //将起始位置延伸到neighbors
        DatabaseContent.RecalculateCurrentBonusShipTypes();
        // Requested starting positions: 16, lowered to the number of current bonus ship types,
        // then doubled for a defender campaign. Example: 10 bonus types in a defender campaign
        // give 20.
        int totalStartingPositionCountRequested = 16;
        if ( DatabaseContent.CurrentBonusShipTypes.Count < totalStartingPositionCountRequested ) totalStartingPositionCountRequested = DatabaseContent.CurrentBonusShipTypes.Count;
        if ( Campaign.IsDefender ) totalStartingPositionCountRequested *= 2;
        // Each round marks the unmarked non-obstacle neighbours of the current origin and moves
        // the origin to one of them. Example with 16 requested: an origin with three free
        // neighbours raises the count from 1 to 4, and the next origin adds its own free
        // neighbours. The loop ends when the count reaches the request or no origin is left.
        for ( ; startingPositionCount < totalStartingPositionCountRequested && withPlayerTwo != null; withPlayerTwo = planetWhereTwoStarts )
        {
            planetWhereTwoStarts = null;
            foreach ( Planet p in withPlayerTwo.LinkedPlanets )
            {
                // The neighbour phase stops at 8 positions. After that, each round marks nothing
                // here, so the fallback below adds exactly one planet per round until the request
                // is met or no candidate remains.
                if ( startingPositionCount >= 8 )
                {
                    break;
                }
                if ( !p.IsValidStartingPosition && !p.IsObstacle )
                {
                    p.IsValidStartingPosition = true;
                    startingPositionCount++;
                    // Among the neighbours marked this round, the one with the most links becomes
                    // the next origin; ties keep the earlier one.
                    if ( planetWhereTwoStarts == null || p.LinkedPlanets.Count > planetWhereTwoStarts.LinkedPlanets.Count )
                        planetWhereTwoStarts = p;
                }
            }

            if ( planetWhereTwoStarts == null )
            {
                //no valid remaining neighbors - add something random!
                foreach ( Planet p in Game.Instance.planets )
                {
                    if ( p.IsObstacle || p.IsValidStartingPosition )
                        continue;
                    // Fallback: the unmarked non-obstacle planet with the smallest
                    // DistanceFromFirstPlanet becomes a starting position and the next origin.
                    if ( planetWhereTwoStarts == null || p.DistanceFromFirstPlanet < planetWhereTwoStarts.DistanceFromFirstPlanet )
                        planetWhereTwoStarts = p;
                }
                if ( planetWhereTwoStarts != null ) //add another possible starting position, itehre are too few choices here
                {
                    planetWhereTwoStarts.IsValidStartingPosition = true;
                    startingPositionCount++;
                }
            }
        }


        //with the starting points known, rebalance links NEAR those starting points, so that there's a less unbalanced experience
        //with connected starting points and neighbors closer to them having fewer progression paths
        if ( doPostAddLinks )
        {
            // Second extra-link pass, for starting positions only. Each one with at most three
            // links (six for hubs) gets one lane to a non-starting, non-obstacle planet.
            foreach ( Planet p in planets )
            {
                if ( ( Style == MapStyle.Simple_Hubs ) || ( Style == MapStyle.Realistic_Hubs ) )
                {
                    if ( p.LinkedPlanets.Count > 6 || !p.IsValidStartingPosition )
                        continue;
                }
                else if ( ( p.LinkedPlanets.Count > 3 || !p.IsValidStartingPosition ) )
                {
                    continue;
                }

                Planet shortestConnectionPlanet = null;
                foreach ( Planet p2 in planets )
                {
                    if ( p2.IsObstacle || ( p2 == p ) || p2.IsValidStartingPosition )
                        continue;
                    p2.WorkingInt = Mat.ApproxDistanceBetweenPointsFast( p2.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, -1 );

                    // The lowest AIStrengthLevel wins outright, and distance only breaks ties. As
                    // before, the lane test runs only for a candidate that would beat the current
                    // best. hadHit here is the constructor's local.
                    if ( ( shortestConnectionPlanet == null ) || ( shortestConnectionPlanet.AIStrengthLevel > p2.AIStrengthLevel ) ||
                        ( ( shortestConnectionPlanet.AIStrengthLevel == p2.AIStrengthLevel ) && ( shortestConnectionPlanet.WorkingInt > p2.WorkingInt ) ) )
                    {
                        hadHit = false;
                        foreach ( Planet p3 in planets )
                        {
                            if ( ( p3 == p ) || ( p3 == p2 ) )
                                continue;
                            if ( Mat.LineIntersectsCircle( p2.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, p3.GalaxyLocationOriginalCenter, p3.GalaxyBlockingRadius ) )
                            {
                                hadHit = true;
                                break;
                            }
                        }
                        if ( !hadHit ) shortestConnectionPlanet = p2;
                    }
                }
                if ( shortestConnectionPlanet != null )
                    shortestConnectionPlanet.AddLinkedPlanet( p );
            }
        }

        // Names are drawn after the whole layout, one planet at a time in list order, so they
        // never shift a layout draw.
        foreach ( Planet p in planets ) p.SetRandomName( mapRandom, false );

        // A tutorial reads its planets by number (TutorialStep: 0 the home, 1 and 2 beside it, the
        // enemy 1 or 8), and the placement above puts the obstacles among the first numbers: in a
        // tutorial the planets are numbered by links from the first starting planet, obstacles last.
        if ( Game.Instance.CurrentTutorial != null )
        {
            FindDistancesFromFirstPlanet( lastPlanetStarting );
            planets.Sort( delegate ( Planet p1, Planet p2 )
            {
                if ( p1.IsObstacle != p2.IsObstacle ) return p1.IsObstacle.CompareTo( p2.IsObstacle );
                if ( p1.DistanceFromFirstPlanet != p2.DistanceFromFirstPlanet ) return p1.DistanceFromFirstPlanet.CompareTo( p2.DistanceFromFirstPlanet );
                return p1.PlanetNumber.CompareTo( p2.PlanetNumber );
            } );
            for ( int i = 0; i < planets.Count; i++ ) planets[i].PlanetNumber = i;
        }

        //seed bonus neutral types
        {
            // Gives each starting position a distinct bonus ship type where possible. A type is
            // redrawn while it is already used or disabled, at most 1000 times. After that the
            // last draw is kept, even if it repeats or is disabled.
            Dictionary<ShipType, bool> seenTypes = new Dictionary<ShipType, bool>();
            ShipType shipTypeToSeed = ShipType.None;
            DatabaseContent.RecalculateCurrentBonusShipTypes();
            int breakCount = 0;

            foreach ( Planet thisPlanet in planets )
            {
                if ( !thisPlanet.IsValidStartingPosition ) continue;

                shipTypeToSeed = DatabaseContent.CurrentBonusShipTypes[mapRandom.Next( 0, DatabaseContent.CurrentBonusShipTypes.Count )];
                breakCount = 0;
                while ( ( seenTypes.ContainsKey( shipTypeToSeed ) || DatabaseContent.IsTriangleOrBonusShipTypeDisabled( shipTypeToSeed, false, false ) ) && ( breakCount < 1000 ) )
                {
                    shipTypeToSeed = DatabaseContent.CurrentBonusShipTypes[mapRandom.Next( 0, DatabaseContent.CurrentBonusShipTypes.Count )];
                    breakCount++;
                }
                seenTypes[shipTypeToSeed] = true;
                thisPlanet.StartingBonusShipType = shipTypeToSeed;
            }
        }

        //handle spawning offroads
        bool doSpawnOffroads = false;
        // Offroad scenarios are seeded only when the expansion flag at index 4 is set and the
        // minor-faction setting at index 25 is 0.
        if ( ( Game.Instance.Options.EnabledExpansions[4] /* offroads expansion enabled */ ) &&
            ( !( ( Game.Instance.Options.AIMinorFactions[25] > 0 ) ) ) )
            doSpawnOffroads = true;

        if ( doSpawnOffroads )
        {
            // One scenario per eight planets, but never fewer than 9: 80 planets give 10 and 40
            // planets give 9. NumberOfPlanets here includes any obstacles counted in during
            // placement.
            int offroadCountToSeed = NumberOfPlanets / 8;
            if ( offroadCountToSeed < 9 ) offroadCountToSeed = 9;
            List<Planet> offroadScenarioCandidatePlanets = new List<Planet>();
            List<Planet> selectedOffroadScenarioPlanets = new List<Planet>();
            int distanceFromEnemiesToCreate = 4;
            // Picks scenario planets one at a time, keeping them apart. Distances are recomputed
            // from the planets picked so far. A candidate must be unreached, or exactly
            // distanceFromEnemiesToCreate links from the nearest pick. When nothing qualifies, the
            // required distance drops by one and stays lowered. At 0 with no candidate, the loop
            // stops with fewer picks than asked.
            while ( selectedOffroadScenarioPlanets.Count < offroadCountToSeed )
            {
                // With player -1 and every filter off, this is a plain link-count search. With no
                // picks yet every planet stays at -1, so the first pick may be any non-obstacle
                // planet.
                FindDistancesFromOtherPlanetsSimOrNonSim( -1, false, false, false, selectedOffroadScenarioPlanets.ToArray() );
                offroadScenarioCandidatePlanets.Clear();
                for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                {
                    Planet p = Game.Instance.planets[i];
                    if ( p.IsObstacle || p.IsOffroad )
                        continue; //avoid all the existing random-spawn ones and such

                    if ( ( p.DistanceFromOtherPlanet != -1 && p.DistanceFromOtherPlanet != distanceFromEnemiesToCreate ) || ( selectedOffroadScenarioPlanets.Contains( p ) ) )
                        continue;
                    offroadScenarioCandidatePlanets.Add( p );
                }
                if ( offroadScenarioCandidatePlanets.Count <= 0 ) //can't fit more in here now
                {
                    if ( distanceFromEnemiesToCreate <= 0 )
                    {
                        //!oh, shoot, we're out of options. just break here, what are we gonna do?
                        break;
                    }
                    else
                    {
                        distanceFromEnemiesToCreate--;
                        continue;
                    }
                }

                //we have candidates! so yay, pick one
                //decent entropy here
                Configuration.Randomize( offroadScenarioCandidatePlanets, mapRandom );
                Configuration.Randomize( offroadScenarioCandidatePlanets, mapRandom );
                Configuration.Randomize( offroadScenarioCandidatePlanets, mapRandom );
                selectedOffroadScenarioPlanets.Add( offroadScenarioCandidatePlanets[0] );
            }

            //create the offroad scenarios at the prospective planets!
            for ( int i = 0; i < selectedOffroadScenarioPlanets.Count; i++ )
            {
                Planet p = selectedOffroadScenarioPlanets[i];

                // A null scenario type skips this planet, so fewer scenarios than picks can be
                // created.
                OffroadScenarioTypeData typeData = OffroadScenarioLogic.Instance.PickRandomScenarioTypeData( mapRandom, true );
                if ( typeData == null )
                    continue;
                OffroadScenario os = OffroadScenarioLogic.Instance.MapGenOnly_CreateNewScenario( typeData.Type );
                os.MapGenOnly_DoPlanetSeeding( p, this, mapRandom );
            }
        }

        //handle spawning nomads
        bool doSpawnNomads = false;
        if ( ( Game.Instance.Options.EnabledExpansions[6] /* nomads expansion enabled */ ) &&
            ( Game.Instance.Options.AIMinorFactions[23] > 0 /* nomads weren't disabled */ ) )
            doSpawnNomads = true;

        if ( doSpawnNomads )
        {
            // The minor-faction setting at index 23 gives the number of nomads. Selection follows
            // the same distance rule as the offroad picks, but takes a random candidate with a
            // single draw instead of shuffling.
            int nomadCountToSeed = Game.Instance.Options.AIMinorFactions[23];

            List<Planet> nomadCandidatePlanets = new List<Planet>();
            List<Planet> selectedNomadSpawnPlanets = new List<Planet>();

            int distanceFromEnemiesToCreate = 4;
            while ( selectedNomadSpawnPlanets.Count < nomadCountToSeed )
            {
                FindDistancesFromOtherPlanetsSimOrNonSim( -1, false, false, false, selectedNomadSpawnPlanets.ToArray() );
                nomadCandidatePlanets.Clear();
                for ( int i = 0; i < Game.Instance.planets.Count; i++ )
                {
                    Planet p = Game.Instance.planets[i];
                    if ( p.IsObstacle || p.IsOffroad )
                        continue; //avoid all the existing random-spawn ones and such
                    //follow the distance cutoff!
                    if ( ( p.DistanceFromOtherPlanet != -1 && p.DistanceFromOtherPlanet != distanceFromEnemiesToCreate ) || ( selectedNomadSpawnPlanets.Contains( p ) ) )
                        continue;
                    nomadCandidatePlanets.Add( p );
                }
                if ( nomadCandidatePlanets.Count <= 0 )
                {
                    //can't fit more in here now
                    if ( distanceFromEnemiesToCreate <= 0 )
                    {
                        //!oh, shoot, we're out of options. just break here, what are we gonna do?
                        break;
                    }
                    else
                    {
                        distanceFromEnemiesToCreate--;
                        continue;
                    }
                }

                //we have candidates! so yay, pick one
                selectedNomadSpawnPlanets.Add( nomadCandidatePlanets[mapRandom.Next( 0, nomadCandidatePlanets.Count )] );
            }

            //actually spawn the nomad planet and starting ships
            for ( int i = 0; i < selectedNomadSpawnPlanets.Count; i++ )
            {
                Planet p = selectedNomadSpawnPlanets[i];
                // SeedNomadPlanet adds a new planet beside each pick. The index numbers the
                // nomads' names from 1.
                SeedNomadPlanet( p, mapRandom, i );
            }
        }
        //if we are a campaign with a setting for simple multiplanet player maps, do that here
        if ( Campaign.IsSimpleMultiplanet )
        {
            for ( int i = 0; i < planets.Count; i++ )
            {
                // Simple multiplanet campaigns open every ordinary planet as a start. Obstacles,
                // offroad planets and the nomads just added are left out.
                if ( !planets[i].IsObstacle && !planets[i].IsOffroad && !planets[i].IsNomad )
                    planets[i].IsValidStartingPosition = true;
            }
        }

        Game.Instance.MapRandomSeed = MapSeed;

        if ( IsFirstOnClient && !Game.Instance.IsGameHostNonSim ) Game.Instance.QueryAllPlanetControl();
    }

    /// <summary>
    /// Places planets on 48-unit steps to the right of the last placed point, then links each
    /// planet to its nearest neighbours. Obstacles already in the list block placements the same
    /// way planets do. A rejected step draws nothing random, so the next attempt starts from the
    /// same lastPoint unless a row wrap changed it. After more than 8 rejections in a row lastPoint
    /// jumps to a random point, and after 500 placement stops.
    /// </summary>
    private void RenderMethodLattice()
    {
        lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );

        while ( true )
        {
            if ( planetNumber >= NumberOfPlanets ) break;

            // Example: a last point of (950, 300) gives X 998, past the 984 limit. The candidate
            // becomes (40, 300), and lastPoint.Y moves to 348. Past the bottom, the candidate goes
            // to (40, 40).
            randPoint = ZenmevelPoint.Create( lastPoint.X + 48, lastPoint.Y );
            if ( randPoint.X > GALAXY_MAP_MAX_X_BASE_COORDINATE )
            {
                randPoint.X = 40;
                lastPoint.Y = lastPoint.Y + 48;
            }
            if ( randPoint.Y > GALAXY_MAP_MAX_Y_BASE_COORDINATE )
            {
                randPoint.Y = 40;
                randPoint.X = 40;
            }

            hadHit = false;

            imageTypeAddendum = 1;

            if ( !hadHit )
            {
                distanceBetween = 0;

                int checkDist;
                foreach ( Planet p in planets )
                {
                    // Keep-out distance: the other planet's placement radius plus 24. The same
                    // value is passed to the fast distance call as its limit.
                    checkDist = p.GalaxyPlacementRadius + 24;
                    distanceBetween = Mat.ApproxDistanceBetweenPointsFast( randPoint, p.GalaxyLocationOriginalCenter, checkDist );
                    if ( distanceBetween < checkDist )
                    {
                        hadHit = true;
                        hitCount++;
                        break;
                    }
                }
            }
            if ( hadHit )
            {
                if ( hitCount > 500 )
                {
                    break;
                }
                if ( hitCount > 8 ) //something bad is happening - we're stuck in some situation where we can't fit a system in
                {
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                }
            }
            else
            {
                pType = PlanetType.BlackHole;

                while ( pType == PlanetType.BlackHole || pType == PlanetType.AsteroidBelt || pType == PlanetType.InterstellarGas )
                    pType = (PlanetType)mapRandom.Next( 1, 17 );

                p = Game.Instance.AddPlanet( planetNumber, randPoint.X, randPoint.Y, pType, imageTypeAddendum );
                // The drawn angle is unused, but the draw advances mapRandom. Removing it would
                // change every later value for the seed.
                mapRandom.Next( 0, 360 );
                lastPoint = randPoint;

                planetNumber++;
                hitCount = 0;
            }
        }

        //link up
        List<Planet> clonedPlanets = new List<Planet>();
        // Copy, so it can be re-sorted for each planet without disturbing the list being iterated.
        foreach ( Planet p in planets ) clonedPlanets.Add( p );

        foreach ( Planet p in planets )
        {
            foreach ( Planet cp in clonedPlanets )
            {
                if ( cp == p )
                    continue;

                cp.WorkingInt = Mat.ApproxDistanceBetweenPointsFast( p.GalaxyLocationOriginalCenter, cp.GalaxyLocationOriginalCenter );
            }

            // Sorted by the distance just stored in WorkingInt, nearest first.
            clonedPlanets.Sort( delegate( Planet p1, Planet p2 )
            {
                return p1.WorkingInt.CompareTo( p2.WorkingInt );
            } );

            foreach ( Planet cp in clonedPlanets )
            {
                // Links run outward from the nearest planet. The walk stops at the first candidate
                // farther than 200, or farther than 40 once that candidate already has more than
                // five links. Example: with uncrowded neighbours at 48, 48 and 96, all three are
                // linked.
                if ( cp.WorkingInt > 40 && cp.LinkedPlanets.Count > 5 ) break;
                if ( cp.WorkingInt > 200 ) break; //never go off too far
                p.AddLinkedPlanet( cp );
            }

        }
    }

    /// <summary>
    /// Random walk that grows a chain. Each step points 48 units from lastPoint in a random
    /// direction and is clamped to the map. It is rejected if it falls inside any planet's keep-out
    /// distance or if the lane from LastPlanet crosses another planet's blocking circle. Each
    /// accepted planet links to the previous one and becomes LastPlanet. With BranchesEvery above
    /// 0, a side tree grows every that many planets. Returns when the count is reached or after
    /// more than 500 rejections in a row.
    /// </summary>
    private void RenderMethodLine( Planet LastPlanet, int BranchesEvery )
    {
        int sincePlanet = 0;

        while ( true )
        {
            if ( planetNumber >= NumberOfPlanets ) return;

            // Fixed-point step vector: angle a gives (48 cos a, 48 sin a), truncated by IntValue.
            // For example, 0 degrees gives (48, 0) and 90 degrees gives about (0, 48).
            FInt revertToLastPointBacktrack = mapRandom.Next( 0, 360 );
            int upAndToTheRightXOffsetBy48 = ( 48 * Mat.Cos( Mat.PI * revertToLastPointBacktrack / 180 ) ).IntValue;
            int yOffsetBy48 = ( 48 * Mat.Sin( Mat.PI * revertToLastPointBacktrack / 180 ) ).IntValue;
            randPoint = ZenmevelPoint.Create( lastPoint.X + upAndToTheRightXOffsetBy48, lastPoint.Y + yOffsetBy48 );

            hadHit = false;
            imageTypeAddendum = 1;

            // Near an edge, clamping can make the step much shorter than 48. The distance checks
            // still apply to the clamped point.
            if ( randPoint.X < 40 ) randPoint.X = 40; //设置边界
            if ( randPoint.X > GALAXY_MAP_MAX_X_BASE_COORDINATE ) randPoint.X = GALAXY_MAP_MAX_X_BASE_COORDINATE;
            if ( randPoint.Y < 40 ) randPoint.Y = 40;
            if ( randPoint.Y > GALAXY_MAP_MAX_Y_BASE_COORDINATE ) randPoint.Y = GALAXY_MAP_MAX_Y_BASE_COORDINATE;

            if ( !hadHit )//距离检查
            {
                distanceBetween = 0;
                foreach ( Planet p in planets )
                {
                    distanceBetween = Mat.ApproxDistanceBetweenPointsFast( randPoint, p.GalaxyLocationOriginalCenter );
                    if ( distanceBetween < p.GalaxyPlacementRadius + 24 )
                    {
                        hadHit = true;
                        hitCount++;
                        break;
                    }
                }
            }
            if ( !hadHit )//直线距离检查
            {
                if ( LastPlanet != null )
                {
                    foreach ( Planet p in planets )
                    {
                        if ( p == LastPlanet )
                            continue;
                        // Lane test from the chain's last planet to the candidate. LastPlanet
                        // itself is skipped, since the lane starts at its centre.
                        if ( Mat.LineIntersectsCircle( LastPlanet.GalaxyLocationOriginalCenter, randPoint, p.GalaxyLocationOriginalCenter, p.GalaxyBlockingRadius ) )
                        {
                            hadHit = true;
                            hitCount++;
                            break;
                        }
                    }
                }
            }
            if ( hadHit )
            {
                // More than 8 rejections jump lastPoint to a random point while LastPlanet stays
                // the parent. The next accepted planet may then sit far from its parent, joined by
                // a long lane that must still be clear.
                if ( hitCount > 500 )
                {
                    return;
                }
                if ( hitCount > 8 ) //restart so we don't have weird walls
                {
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                }
            }
            else
            {
                pType = PlanetType.BlackHole;

                while ( pType == PlanetType.BlackHole || pType == PlanetType.AsteroidBelt || pType == PlanetType.InterstellarGas )
                    pType = (PlanetType)mapRandom.Next( 1, 17 );

                p = Game.Instance.AddPlanet( planetNumber, randPoint.X, randPoint.Y, pType, imageTypeAddendum );
                // directionRand is never read. The draw still advances mapRandom and keeps later
                // draws aligned for the seed.
                int directionRand = mapRandom.Next( 0, 360 );
                lastPoint = randPoint;

                planetNumber++;
                hitCount = 0;

                if ( LastPlanet != null ) LastPlanet.AddLinkedPlanet( p );
                LastPlanet = p;
                sincePlanet++;

                //随机开分支
                if ( BranchesEvery > 0 && sincePlanet >= BranchesEvery && planetNumber < NumberOfPlanets )
                {
                    // The side tree gets a branch count drawn from 1 to BranchesEvery, each branch
                    // a single planet linked to p (depth 0). The tree also moves lastPoint, so the
                    // chain resumes next to the tree's last planet while still linking from p.
                    RenderMethodTree( mapRandom.Next( 1, BranchesEvery ), 0, p );
                    sincePlanet = 0;
                }
            }
        }
    }

    /// <summary>
    /// Places Branches planets, each linked to LastPlanet (or unlinked when it is null), with the
    /// same 48-unit step and checks as RenderMethodLine. When DepthRemaining is above 0, each new
    /// planet at once grows its own subtree one level shallower. Rejected steps do not use up a
    /// branch. After 4 rejections in a row lastPoint jumps to a random point, and after 1000 the
    /// method returns false. Results of the recursive calls are ignored, and the shared lastPoint
    /// makes each subtree start near where the previous one ended.
    /// </summary>
    private bool RenderMethodTree( int Branches, int DepthRemaining, Planet LastPlanet )
    {
        int count = 0;
        while ( count < Branches ) //处理多重分支
        {
            // Reaching the planet count counts as success, even with branches left.
            if ( planetNumber >= NumberOfPlanets ) return true;

            FInt revertToLastPointBacktrack = mapRandom.Next( 0, 360 );
            int upAndToTheRightXOffsetBy48 = ( 48 * Mat.Cos( Mat.PI * revertToLastPointBacktrack / 180 ) ).IntValue;
            int yOffsetBy48 = ( 48 * Mat.Sin( Mat.PI * revertToLastPointBacktrack / 180 ) ).IntValue;
            randPoint = ZenmevelPoint.Create( lastPoint.X + upAndToTheRightXOffsetBy48, lastPoint.Y + yOffsetBy48 );

            hadHit = false;
            imageTypeAddendum = 1;

            int checkDist;
            if ( randPoint.X < 40 ) randPoint.X = 40; //设置边界
            if ( randPoint.X > GALAXY_MAP_MAX_X_BASE_COORDINATE ) randPoint.X = GALAXY_MAP_MAX_X_BASE_COORDINATE;
            if ( randPoint.Y < 40 ) randPoint.Y = 40;
            if ( randPoint.Y > GALAXY_MAP_MAX_Y_BASE_COORDINATE ) randPoint.Y = GALAXY_MAP_MAX_Y_BASE_COORDINATE;


            if ( !hadHit )//距离检查
            {
                distanceBetween = 0;
                foreach ( Planet p in planets )
                {
                    checkDist = p.GalaxyPlacementRadius + 24;
                    distanceBetween = Mat.ApproxDistanceBetweenPointsFast( randPoint, p.GalaxyLocationOriginalCenter, checkDist );
                    if ( distanceBetween < checkDist )
                    {
                        hadHit = true;
                        hitCount++;
                        break;
                    }
                }
            }
            if ( !hadHit )//直线距离检查
            {
                if ( LastPlanet != null )
                {
                    foreach ( Planet p in planets )
                    {
                        if ( p == LastPlanet )
                            continue;
                        if ( Mat.LineIntersectsCircle( LastPlanet.GalaxyLocationOriginalCenter, randPoint, p.GalaxyLocationOriginalCenter, p.GalaxyBlockingRadius ) )
                        {
                            hadHit = true;
                            hitCount++;
                            break;
                        }
                    }
                }
            }
            if ( hadHit )
            {
                if ( hitCount > 1000 )
                {
                    return false;
                }
                if ( hitCount > 4 ) //restart so we don't have weird walls
                {
                    lastPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );
                }
            }
            else
            {
                pType = PlanetType.BlackHole;

                while ( pType == PlanetType.BlackHole || pType == PlanetType.AsteroidBelt || pType == PlanetType.InterstellarGas )
                    pType = (PlanetType)mapRandom.Next( 1, 17 );

                p = Game.Instance.AddPlanet( planetNumber, randPoint.X, randPoint.Y, pType, imageTypeAddendum );
                int directionRand = mapRandom.Next( 0, 360 );
                lastPoint = randPoint;

                planetNumber++;
                hitCount = 0;

                if ( LastPlanet != null ) LastPlanet.AddLinkedPlanet( p );
                // Only accepted planets count towards Branches.
                count++;

                //handle multiple branches
                if ( ( planetNumber < NumberOfPlanets ) && ( DepthRemaining > 0 ) )
                {
                    // Child count for the new node's subtree: drawn from 0 to 12 for Spokes and
                    // from 2 to 5 otherwise.
                    if ( Style == MapStyle.EXP1_Spokes )//轮辐式星系
                        RenderMethodTree( mapRandom.Next( 0, 12 ), DepthRemaining - 1, p );
                    else
                        RenderMethodTree( mapRandom.Next( 2, 5 ), DepthRemaining - 1, p );
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A centre planet at (512, 383) inside ringCount closed rings. Each ring's radius grows from
    /// the previous one by a random amount, and its planets sit at equal angles, linked into a
    /// loop. The centre links to one planet of the innermost ring. Each pair of neighbouring rings
    /// is joined by a few lanes between nearby planets.
    /// </summary>
    private void RenderMethodConcentricCircles()
    {
        int ringCount;
        // More planets mean more rings. From 41 planets up, the count is drawn within a band; for
        // example, 55 planets give 4 or 5 rings.
        if ( !( NumberOfPlanets > 10 ) ) ringCount = 1;
        else if ( !( NumberOfPlanets > 20 ) ) ringCount = 2;
        else if ( !( NumberOfPlanets > 30 ) ) ringCount = 3;
        else if ( !( NumberOfPlanets > 40 ) ) ringCount = 3;
        else if ( !( NumberOfPlanets > 50 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 3, 4 );
        else if ( !( NumberOfPlanets > 60 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 4, 5 );
        else if ( !( NumberOfPlanets > 70 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 5, 6 );
        else if ( !( NumberOfPlanets > 80 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 5, 7 );
        else if ( !( NumberOfPlanets > 90 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 5, 7 );
        else if ( !( NumberOfPlanets > 100 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 6, 8 );
        else if ( !( NumberOfPlanets > 110 ) ) ringCount = mapRandom.NextWithInclusiveUpperBound( 6, 8 );
        else ringCount = mapRandom.NextWithInclusiveUpperBound( 6, 8 );

        int minRingRadius;
        int maxRingRadius;
        //横向半径，纵向略小
        if ( !( ringCount < 7 ) )
        {
            // Per-ring radius step in map units. It shrinks as the ring count grows: 38 to 46 for
            // seven or more rings, up to 120 to 150 for one or two rings.
            minRingRadius = 38;
            maxRingRadius = 46;
        }
        else if ( ringCount == 6 )
        {
            minRingRadius = 46;
            maxRingRadius = 54;
        }
        else if ( ringCount == 5 )
        {
            minRingRadius = 54;
            maxRingRadius = 62;
        }
        else if ( ringCount == 4 )
        {
            minRingRadius = 70;
            maxRingRadius = 85;
        }
        else if ( ringCount == 3 )
        {
            minRingRadius = 95;
            maxRingRadius = 110;
        }
        else
        {
            minRingRadius = 120;
            maxRingRadius = 150;
        }
        // Shifted left by 12 to the raw fixed-point scale, because the random step is added
        // straight to currentRingRadius.RawValue below.
        minRingRadius = minRingRadius << 12;
        maxRingRadius = maxRingRadius << 12;

        //固定每环八个星球

        int crowsToSpare = NumberOfPlanets - 1;
        // Every ring starts with 8 planets, and then the spare count (planets, minus the centre,
        // minus 8 per ring) is handed out. The spare can be negative: 12 planets give 2 rings and
        // 11 - 16 = -5. Nothing is then handed out, and 17 planets are placed.
        int[] crows = new int[ringCount];
        for ( int i = 0; i < ringCount; i++ )
        {
            crows[i] = 8;//每环默认8
            crowsToSpare -= crows[i];
        }
        // Spare planets go out in passes, from the outermost ring inward. Ring i takes 0 to i+1
        // per pass (inclusive), capped by what is left, so the outer rings collect most of them.
        // Example with 3 spare and 3 rings: the outer ring takes 0 to 3, the middle ring 0 to 2 of
        // what remains, and so on until none is left.
        while ( crowsToSpare > 0 )
        {
            for ( int i = ringCount - 1; i >= 0; i-- )
            {
                if ( crowsToSpare <= 0 ) break;
                int maxAllocation = i + 1;//下标越靠后分配越大
                if ( maxAllocation > crowsToSpare ) maxAllocation = crowsToSpare;
                int allocated = mapRandom.NextWithInclusiveUpperBound( 0, maxAllocation );
                crows[i] += allocated;
                crowsToSpare -= allocated;
            }
        }
        //控制多余的星球大多数落在外侧（i+1）
        ZenmevelPoint center = ZenmevelPoint.Create( 512, 383 );
        // PlacePlanet checks neither spacing nor bounds; the positions come from the ring geometry
        // alone.
        Planet centerPlanet = PlacePlanet( center );//创建中心

        FInt currentRingRadius = Mat.Zero;
        List<Planet>[] ringsPlanets = new List<Planet>[ringCount];
        for ( int i = 0; i < ringCount; i++ )
        {
            // Radii are cumulative: ring i sits at the sum of i+1 random steps.
            currentRingRadius.RawValue += mapRandom.NextWithInclusiveUpperBound( minRingRadius, maxRingRadius );

            ringsPlanets[i] = new List<Planet>();
            Planet starting = null;
            Planet ending = null;
            for ( int j = 0; j < crows[i]; j++ )
            {
                // Equal spacing: with 10 planets on a ring the angles are 0, 36, 72 and so on.
                // Consecutive planets are linked as they are placed, and the last is tied back to
                // the first after the loop.
                FInt angle = ( (FInt)360 / (FInt)crows[i] ) * ( (FInt)j );
                ZenmevelPoint pointOnRing = Mat.GetPointFromCircleCenter( center, currentRingRadius, angle );
                Planet p1 = PlacePlanet( pointOnRing );
                ringsPlanets[i].Add( p1 );
                if ( ending != null ) ending.AddLinkedPlanet( p1 );
                if ( starting == null ) starting = p1;
                ending = p1;
            }
            if ( ending != null && starting != null ) ending.AddLinkedPlanet( starting );//收尾部分
        }


        // The centre connects to one random planet of the innermost ring. That planet is then
        // removed from the ring's candidate list, so it is not also picked for an inter-ring lane.
        // It stays on the map and in its ring loop.
        if ( ringsPlanets.Length > 0 && ringsPlanets[0] != null && ringsPlanets[0].Count > 0 )
        {
            int which;
            if ( ringsPlanets[0].Count == 1 ) which = 0;
            else which = mapRandom.Next( 0, ringsPlanets[0].Count );

            Planet p1 = ringsPlanets[0][which];

            if ( centerPlanet != null && p1 != null )
            {
                centerPlanet.AddLinkedPlanet( p1 );
                ringsPlanets[0].Remove( p1 );
            }
        }



        //link up rings
        for ( int i = 0; i < ringCount - 1; i++ ) //环互联
        {
            List<Planet> planetsInThisRing = ringsPlanets[i];
            List<Planet> planetsInNextRing = ringsPlanets[i + 1];

            //pick how many we want to link.
            int linksWanted = 2;
            // Up to 40% of the smaller candidate list, with at least 2. Rings of 8 and 12 give
            // min(3, 4) = 3, so 2 or 3 lanes are drawn.
            int linksMax = planetsInThisRing.Count * 4 / 10;
            if ( linksMax > planetsInNextRing.Count * 4 / 10 ) linksMax = planetsInNextRing.Count * 4 / 10;
            int linksToOmniblitz;
            if ( linksWanted >= linksMax ) linksToOmniblitz = linksWanted;
            else linksToOmniblitz = mapRandom.NextWithInclusiveUpperBound( linksWanted, linksMax );

            //pick a member of this ring, find a neighbor in the outer ring most closely aligned to it, and connect them
            for ( int i2 = 0; i2 < linksToOmniblitz; i2++ ) //环连接
            {
                if ( planetsInThisRing.Count == 0 ) break;

                Planet thisPlanet;
                // A random inner planet is joined to the nearest outer candidate, and both are
                // removed from the candidate lists, so each planet carries at most one inter-ring
                // lane. planetsInThisRing is the same list as ringsPlanets[i], so the second
                // Remove of each pair finds nothing.
                if ( planetsInThisRing.Count == 1 ) thisPlanet = planetsInThisRing[0];
                else thisPlanet = planetsInThisRing[mapRandom.Next( 0, planetsInThisRing.Count )];

                Planet closest = null;
                int distToClosest = 0;
                for ( int j2 = 0; j2 < planetsInNextRing.Count; j2++ )
                {
                    Planet otherPlanet = planetsInNextRing[j2];
                    int dist = Mat.ApproxDistanceBetweenPointsFast( thisPlanet.GalaxyLocationOriginalCenter, otherPlanet.GalaxyLocationOriginalCenter );
                    if ( closest == null || dist < distToClosest )
                    {
                        closest = otherPlanet;
                        distToClosest = dist;
                    }
                }

                if ( closest != null )
                {
                    thisPlanet.AddLinkedPlanet( closest );
                    ringsPlanets[i].Remove( thisPlanet );
                    planetsInThisRing.Remove( thisPlanet );
                    ringsPlanets[i + 1].Remove( closest );
                    planetsInNextRing.Remove( closest );
                }
            }
        }
    }

    /// <summary>
    /// Adds one ordinary planet at Location with no spacing or bounds check. The type is redrawn
    /// until Planet.IsTypeObstacle rejects it, an angle is drawn and discarded to keep the random
    /// sequence, and planetNumber advances. Every layout from the EXP2 styles on, and the nomad
    /// seeding, place planets through this method.
    /// </summary>
    public Planet PlacePlanet( ZenmevelPoint Location )
    {
        imageTypeAddendum = 1;

        pType = PlanetType.BlackHole;

        while ( Planet.IsTypeObstacle( pType ) ) pType = (PlanetType)mapRandom.Next( 1, 17 );

        Planet toReturn = Game.Instance.AddPlanet( planetNumber, Location.X, Location.Y, pType, imageTypeAddendum );
        int finalDir = mapRandom.Next( 0, 360 );
        planetNumber++;
        return toReturn;
    }

    /// <summary>
    /// Grows a branching tree outward from the centre in rounds. Each round's nodes expand in
    /// several directions at one arm length from crows, and every arm gets in-between planets from
    /// XShapedMap_PlaceNewNodeAndTryToPlaceConnectingNode. The centre starts with angle -45 and
    /// four directions 90 degrees apart, so the first arms point to 45, 135, 225 and 315 degrees,
    /// forming the X. Generation stops once NumberOfPlanets are placed.
    /// </summary>
    private void RenderMethodXShaped()
    {
        List<Pair<Planet, int>> unbloomedNodes = new List<Pair<Planet, int>>();//节点

        ZenmevelPoint center = ZenmevelPoint.Create( 512, 383 );
        Planet centerPlanet = PlacePlanet( center );//放置轴心点

        //add four nodes we'll be adding to
        unbloomedNodes.Add( Pair<Planet, int>.Create( centerPlanet, -45 ) );

        int NumberOfPlanetsToAllocate = NumberOfPlanets - 1;
        int iterationCount = 0;

        // Arm length for each round, in map units: 242 for the first round, then 121, 45, 22 and
        // 11.
        int[] crows = new int[] { 242, 121, 45, 22, 11 };

        while ( NumberOfPlanetsToAllocate > 0 )
        {
            ZenmevelPoint placementPoint;
            //works DOWN to achieve exponentially smaller rings
            int crowsToSpare = crows[iterationCount];

            iterationCount++;

            List<Pair<Planet, int>> nextRingOfUnbloomedNodes = new List<Pair<Planet, int>>();

            foreach ( Pair<Planet, int> pairing in unbloomedNodes )
            {
                if ( NumberOfPlanetsToAllocate <= 0 ) //够了
                    break;

                Planet unbloomedNode = pairing.LeftItem;
                int angle = pairing.RightItem;

                int directionsToExpand;
                int angleSpacing;
                // The centre is placed with no links and gets the four-way split. Nodes that
                // already have links take the branch below.
                if ( unbloomedNode.LinkedPlanets.Count == 0 )
                {   //the ones at the very start
                    directionsToExpand = 4;
                    angleSpacing = 360 / directionsToExpand;
                }
                else
                {   //the ones in the middle
                    // Inner nodes fan out 4, 5 or 6 ways while at least 5 planets remain (a draw
                    // above 80 gives 6, above 50 gives 5), then 2 ways, then 1.
                    if ( NumberOfPlanetsToAllocate >= 5 )
                    {
                        int chanceToGetMoreDirections = mapRandom.Next( 0, 100 );
                        if ( chanceToGetMoreDirections > 80 ) directionsToExpand = 6;
                        else if ( chanceToGetMoreDirections > 50 ) directionsToExpand = 5;
                        else directionsToExpand = 4;
                    }
                    else if ( NumberOfPlanetsToAllocate >= 3 )
                        directionsToExpand = 2;
                    else
                        directionsToExpand = 1;
                    // Dividing by directions+1 leaves one slot for the way back to the parent.
                    // With 4 directions the spacing is 72, so a node that came from angle a
                    // expands at a+72, a+144, a+216 and a+288, never at a.
                    angleSpacing = 360 / ( directionsToExpand + 1 );
                }

                int originalAngle = angle;
                int subNodesToPlace = directionsToExpand;
                bool DoneWithThisNode = false;
                for ( int i = 0; i < directionsToExpand; i++ )
                {
                    // First arm example: -45 + 90 = 45 degrees, 242 units from (512, 383). cos 45
                    // times 242 is about 171, so the tip lands near (683, 554).
                    int dirAngle = originalAngle + ( angleSpacing * ( i + 1 ) );
                    if ( dirAngle > 360 ) dirAngle -= 360;
                    FInt radians = Mat.DegreesToRadiansF( (FInt)dirAngle );
                    placementPoint = ZenmevelPoint.Create( unbloomedNode.GalaxyLocationOriginalCenter.X + ( Mat.Cos( radians ) * crowsToSpare ).IntValue, unbloomedNode.GalaxyLocationOriginalCenter.Y + ( Mat.Sin( radians ) * crowsToSpare ).IntValue );

                    Planet p1 = XShapedMap_PlaceNewNodeAndTryToPlaceConnectingNode( placementPoint, ref NumberOfPlanetsToAllocate, unbloomedNode, ref subNodesToPlace, ref DoneWithThisNode, iterationCount );
                    // The stored angle points from the new node back to its parent, which is the
                    // gap the next round's spacing leaves open.
                    int nextNodeAngle = dirAngle + 180;
                    if ( nextNodeAngle >= 360 )
                        nextNodeAngle -= 360;
                    nextRingOfUnbloomedNodes.Add( Pair<Planet, int>.Create( p1, nextNodeAngle ) );

                    if ( DoneWithThisNode )
                        break;
                }
            }
            // Nodes added this round are expanded in the next round, with the next, shorter arm
            // length.
            unbloomedNodes = nextRingOfUnbloomedNodes;
        }
    }

    /// <summary>
    /// Places the tip of one arm and any planets on the way to it, and returns the tip.
    /// NumberOfPlanetsToAllocate counts down for every planet placed. In round 1 with at least two
    /// planets to spare, two planets go at the thirds of the arm. In round 2, or with fewer spare,
    /// one planet goes at the midpoint. From round 3 on, the tip links straight to the node and
    /// SubNodesToPlace is not counted. DoneWithThisNode is set when planets run out or
    /// SubNodesToPlace reaches 0.
    /// </summary>
    private Planet XShapedMap_PlaceNewNodeAndTryToPlaceConnectingNode( ZenmevelPoint PointForNewNode, ref int NumberOfPlanetsToAllocate, Planet UnbloomedNode, ref int SubNodesToPlace, ref bool DoneWithThisNode, int DepthOfQuadTree )
    {
        Planet p1 = PlacePlanet( PointForNewNode );
        NumberOfPlanetsToAllocate = NumberOfPlanetsToAllocate - 1;

        // If planets run out on the tip itself, the tip links directly, without in-between
        // planets.
        if ( NumberOfPlanetsToAllocate <= 0 )
        {
            UnbloomedNode.AddLinkedPlanet( p1 ); //边界
            DoneWithThisNode = true; //分支后续结束
        }
        else if ( DepthOfQuadTree >= 3 ) //最外侧
        {
            UnbloomedNode.AddLinkedPlanet( p1 );
        }
        else
        {
            // Thirds example: node (512, 383) and tip (683, 554) give (341 + 227, 255 + 184) =
            // (568, 439) and (170 + 455, 127 + 369) = (625, 496), with integer division in each
            // term.
            if ( DepthOfQuadTree == 1 && NumberOfPlanetsToAllocate >= 2 )
            {
                //on the longest trips, put two planets in between so the lane is smoothed out
                ZenmevelPoint quadPoint1 = ZenmevelPoint.Create( ( UnbloomedNode.GalaxyLocationOriginalCenter.X * 2 / 3 ) + ( p1.GalaxyLocationOriginalCenter.X / 3 ), ( UnbloomedNode.GalaxyLocationOriginalCenter.Y * 2 / 3 ) + ( p1.GalaxyLocationOriginalCenter.Y / 3 ) );
                Planet p2 = PlacePlanet( quadPoint1 );
                UnbloomedNode.AddLinkedPlanet( p2 );

                ZenmevelPoint quadPoint2 = ZenmevelPoint.Create( ( UnbloomedNode.GalaxyLocationOriginalCenter.X / 3 ) + ( p1.GalaxyLocationOriginalCenter.X * 2 / 3 ), ( UnbloomedNode.GalaxyLocationOriginalCenter.Y / 3 ) + ( p1.GalaxyLocationOriginalCenter.Y * 2 / 3 ) );
                Planet p3 = PlacePlanet( quadPoint2 );

                p2.AddLinkedPlanet( p3 );
                p3.AddLinkedPlanet( p1 );
                NumberOfPlanetsToAllocate = NumberOfPlanetsToAllocate - 2;
            }
            else
            {
                //we also want to put one in the middle to smooth things out
                ZenmevelPoint middlePoint = ZenmevelPoint.Create( ( UnbloomedNode.GalaxyLocationOriginalCenter.X + p1.GalaxyLocationOriginalCenter.X ) / 2, ( UnbloomedNode.GalaxyLocationOriginalCenter.Y + p1.GalaxyLocationOriginalCenter.Y ) / 2 );
                Planet middlePlanet = PlacePlanet( middlePoint );

                UnbloomedNode.AddLinkedPlanet( middlePlanet );
                middlePlanet.AddLinkedPlanet( p1 );
                NumberOfPlanetsToAllocate = NumberOfPlanetsToAllocate - 1;
            }

            // In rounds 1 and 2 arms count against SubNodesToPlace, and the node stops expanding
            // once its planned directions are used or planets run out.
            if ( NumberOfPlanetsToAllocate <= 0 )
            {
                DoneWithThisNode = true;
            }
            else
            {
                SubNodesToPlace--;
                if ( SubNodesToPlace <= 0 ) DoneWithThisNode = true;
            }
        }

        return p1;
    }

    /// <summary>
    /// Square grid from PopulateUnconnectedGrid. Each cell is linked to its four orthogonal
    /// neighbours, plus the four diagonals for the crosshatch style. Each pair is visited from both
    /// of its cells, so AddLinkedPlanet is called twice for it.
    /// </summary>
    private void RenderMethodGrid( bool IncludeAngles )
    {
        int numberPerRowCol;
        // This local two-dimensional array hides the planets field inside the method.
        Planet[,] planets = PopulateUnconnectedGrid( out numberPerRowCol );

        for ( int x = 0; x < numberPerRowCol; x++ )
        {
            for ( int y = 0; y < numberPerRowCol; y++ )
            {
                if ( x > 0 ) planets[x, y].AddLinkedPlanet( planets[x - 1, y] );
                if ( y > 0 ) planets[x, y].AddLinkedPlanet( planets[x, y - 1] );
                if ( x + 1 < numberPerRowCol ) planets[x, y].AddLinkedPlanet( planets[x + 1, y] );
                if ( y + 1 < numberPerRowCol ) planets[x, y].AddLinkedPlanet( planets[x, y + 1] );

                if ( IncludeAngles )
                {
                    if ( y > 0 )
                    {
                        if ( x > 0 )
                            planets[x, y].AddLinkedPlanet( planets[x - 1, y - 1] );
                        if ( x + 1 < numberPerRowCol )
                            planets[x, y].AddLinkedPlanet( planets[x + 1, y - 1] );
                    }
                    if ( y + 1 < numberPerRowCol )
                    {
                        if ( x > 0 )
                            planets[x, y].AddLinkedPlanet( planets[x - 1, y + 1] );
                        if ( x + 1 < numberPerRowCol )
                            planets[x, y].AddLinkedPlanet( planets[x + 1, y + 1] );
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Puts the grid neighbours of planet into workingPlanets: four, or eight with IncludeAngles,
    /// and fewer at the edges. With CareAboutLinksInsteadOfVisited, a neighbour qualifies when it
    /// is not in planet's LinkedPlanets. Otherwise it qualifies when its visited flag equals
    /// WantAlreadyVisited: false asks for unvisited cells and true for visited ones. Grid positions
    /// come from WorkingGridX and WorkingGridY.
    /// </summary>
    private void FillWorkingAdjacentPlanetsGrid( Planet planet, Planet[,] planets, bool[,] visited, int numberPerRowCol, bool CareAboutLinksInsteadOfVisited, bool WantAlreadyVisited, bool IncludeAngles )
    {
        workingPlanets.Clear();

        if ( planet.WorkingGridX > 0 )
        {
            if ( CareAboutLinksInsteadOfVisited )
            {
                if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX - 1, planet.WorkingGridY] ) )
                    workingPlanets.Add( planets[planet.WorkingGridX - 1, planet.WorkingGridY] );
            }
            else
            {
                if ( visited[planet.WorkingGridX - 1, planet.WorkingGridY] == WantAlreadyVisited )
                    workingPlanets.Add( planets[planet.WorkingGridX - 1, planet.WorkingGridY] );
            }
        }
        if ( planet.WorkingGridY > 0 )
        {
            if ( CareAboutLinksInsteadOfVisited )
            {
                if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX, planet.WorkingGridY - 1] ) )
                    workingPlanets.Add( planets[planet.WorkingGridX, planet.WorkingGridY - 1] );
            }
            else
            {
                if ( visited[planet.WorkingGridX, planet.WorkingGridY - 1] == WantAlreadyVisited )
                    workingPlanets.Add( planets[planet.WorkingGridX, planet.WorkingGridY - 1] );
            }
        }
        if ( planet.WorkingGridX + 1 < numberPerRowCol )
        {
            if ( CareAboutLinksInsteadOfVisited )
            {
                if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX + 1, planet.WorkingGridY] ) )
                    workingPlanets.Add( planets[planet.WorkingGridX + 1, planet.WorkingGridY] );
            }
            else
            {
                if ( visited[planet.WorkingGridX + 1, planet.WorkingGridY] == WantAlreadyVisited )
                    workingPlanets.Add( planets[planet.WorkingGridX + 1, planet.WorkingGridY] );
            }
        }
        if ( planet.WorkingGridY + 1 < numberPerRowCol )
        {
            if ( CareAboutLinksInsteadOfVisited )
            {
                if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX, planet.WorkingGridY + 1] ) )
                    workingPlanets.Add( planets[planet.WorkingGridX, planet.WorkingGridY + 1] );
            }
            else
            {
                if ( visited[planet.WorkingGridX, planet.WorkingGridY + 1] == WantAlreadyVisited )
                    workingPlanets.Add( planets[planet.WorkingGridX, planet.WorkingGridY + 1] );
            }
        }

        if ( IncludeAngles )
        {
            if ( planet.WorkingGridX > 0 )
            {
                if ( planet.WorkingGridY > 0 )
                {
                    if ( CareAboutLinksInsteadOfVisited )
                    {
                        if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX - 1, planet.WorkingGridY - 1] ) )
                            workingPlanets.Add( planets[planet.WorkingGridX - 1, planet.WorkingGridY - 1] );
                    }
                    else
                    {
                        if ( visited[planet.WorkingGridX - 1, planet.WorkingGridY - 1] == WantAlreadyVisited )
                            workingPlanets.Add( planets[planet.WorkingGridX - 1, planet.WorkingGridY - 1] );
                    }
                }
                if ( planet.WorkingGridY + 1 < numberPerRowCol )
                {
                    if ( CareAboutLinksInsteadOfVisited )
                    {
                        if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX - 1, planet.WorkingGridY + 1] ) )
                            workingPlanets.Add( planets[planet.WorkingGridX - 1, planet.WorkingGridY + 1] );
                    }
                    else
                    {
                        if ( visited[planet.WorkingGridX - 1, planet.WorkingGridY + 1] == WantAlreadyVisited )
                            workingPlanets.Add( planets[planet.WorkingGridX - 1, planet.WorkingGridY + 1] );
                    }
                }
            }
            if ( planet.WorkingGridX + 1 < numberPerRowCol )
            {
                if ( planet.WorkingGridY > 0 )
                {
                    if ( CareAboutLinksInsteadOfVisited )
                    {
                        if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX + 1, planet.WorkingGridY - 1] ) )
                            workingPlanets.Add( planets[planet.WorkingGridX + 1, planet.WorkingGridY - 1] );
                    }
                    else
                    {
                        if ( visited[planet.WorkingGridX + 1, planet.WorkingGridY - 1] == WantAlreadyVisited )
                            workingPlanets.Add( planets[planet.WorkingGridX + 1, planet.WorkingGridY - 1] );
                    }
                }
                if ( planet.WorkingGridY + 1 < numberPerRowCol )
                {
                    if ( CareAboutLinksInsteadOfVisited )
                    {
                        if ( !planet.LinkedPlanets.Contains( planets[planet.WorkingGridX + 1, planet.WorkingGridY + 1] ) )
                            workingPlanets.Add( planets[planet.WorkingGridX + 1, planet.WorkingGridY + 1] );
                    }
                    else
                    {
                        if ( visited[planet.WorkingGridX + 1, planet.WorkingGridY + 1] == WantAlreadyVisited )
                            workingPlanets.Add( planets[planet.WorkingGridX + 1, planet.WorkingGridY + 1] );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Depth-first maze over the grid. The walk starts at a random cell and links each newly
    /// entered cell to the one it came from, so the links form a tree with one path between any two
    /// cells. The easy variants then add extra links that open alternative paths.
    /// </summary>
    private void RenderMethodMazeRecursiveBacktracker( bool IncludeRandomExtras, bool IncludeAngles )
    {
        int numberPerRowCol;
        Planet[,] planets = PopulateUnconnectedGrid( out numberPerRowCol );
        bool[,] visited = new bool[numberPerRowCol, numberPerRowCol];

        int firstIdx = mapRandom.Next( 0, numberPerRowCol );
        int secondIdx = mapRandom.Next( 0, numberPerRowCol );
        RenderMethodMazeRecursiveBacktracker_AddCell( firstIdx, secondIdx, planets, visited, numberPerRowCol, null, IncludeAngles );//开头

        if ( IncludeRandomExtras )
        {
            // Extra links: one per ten planets, at least 1, and the loop starting at 1 adds one
            // fewer. 64 planets give 6, and so 5 extra links.
            int extraCount = Game.Instance.planets.Count / 10;
            if ( extraCount < 1 )
                extraCount = 1;

            for ( int i = 1; i < extraCount; i++ )
            {
                Planet p = Game.Instance.planets[mapRandom.Next( 0, Game.Instance.planets.Count )];//随机点
                FillWorkingAdjacentPlanetsGrid( p, planets, visited, numberPerRowCol, true, false, IncludeAngles );//尚未连接的相邻planet给workingPlanets
                // A random planet gets a lane to a random grid neighbour it is not yet linked to.
                // When it already links to every neighbour, i-- repeats the round with a fresh
                // draw.
                if ( workingPlanets.Count > 0 )
                    p.AddLinkedPlanet( workingPlanets[mapRandom.Next( 0, workingPlanets.Count )] );
                else i--;
            }
        }
    }

    /// <summary>
    /// Visits one cell: links it to PriorPlanet, marks it visited and steps into a random unvisited
    /// neighbour. After that whole branch returns, it calls itself on the same cell with no prior
    /// planet to try another neighbour. The re-call is needed because the recursion overwrote
    /// workingPlanets. It ends when the cell has no unvisited neighbours left.
    /// </summary>
    private void RenderMethodMazeRecursiveBacktracker_AddCell( int CellX, int CellY, Planet[,] planets, bool[,] visited, int numberPerRowCol, Planet PriorPlanet, bool IncludeAngles )
    {
        // Null for the starting cell and for the re-visits after backtracking, so those calls add
        // no link.
        if ( PriorPlanet != null )
            planets[CellX, CellY].AddLinkedPlanet( PriorPlanet );
        visited[CellX, CellY] = true;

        FillWorkingAdjacentPlanetsGrid( planets[CellX, CellY], planets, visited, numberPerRowCol, false, false, IncludeAngles );//未访问的相邻planet给workingPlanets

        if ( workingPlanets.Count > 0 )
        {
            Planet next = workingPlanets[mapRandom.Next( 0, workingPlanets.Count )];//随机取相邻
            RenderMethodMazeRecursiveBacktracker_AddCell( next.WorkingGridX, next.WorkingGridY, planets, visited, numberPerRowCol, planets[CellX, CellY], IncludeAngles );
            RenderMethodMazeRecursiveBacktracker_AddCell( CellX, CellY, planets, visited, numberPerRowCol, null, IncludeAngles );
        }
    }

    /// <summary>
    /// Randomised Prim's maze. walls holds frontier cells next to the visited region. Each round, a
    /// random frontier cell joins the maze with a single lane to one of its visited neighbours and
    /// adds its own unvisited neighbours to the frontier. As with the backtracker, the links form a
    /// tree over the grid.
    /// </summary>
    private void RenderMethodMazePrims( bool IncludeAngles )
    {
        int numberPerRowCol;
        Planet[,] planets = PopulateUnconnectedGrid( out numberPerRowCol );
        bool[,] visited = new bool[numberPerRowCol, numberPerRowCol];

        List<Planet> walls = new List<Planet>();

        int firstIdx = mapRandom.Next( 0, numberPerRowCol );
        int secondIdx = mapRandom.Next( 0, numberPerRowCol );
        RenderMethodMazePrims_AddCell( firstIdx, secondIdx, planets, visited, numberPerRowCol, walls, IncludeAngles );

        while ( walls.Count > 0 )
        {
            Planet p = walls[mapRandom.Next( 0, walls.Count )];//随机墙
            RenderMethodMazePrims_AddCell( p.WorkingGridX, p.WorkingGridY, planets, visited, numberPerRowCol, walls, IncludeAngles );

            // Frontier cells that became visited are pruned. The list can hold duplicates, since a
            // cell is added once for each visited neighbour that reaches it.
            for ( int i = 0; i < walls.Count; i++ )
            {
                p = walls[i];
                if ( visited[p.WorkingGridX, p.WorkingGridY] )
                {
                    walls.RemoveAt( i );
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Takes a cell off the frontier. If it is not yet visited, the cell links to a random
    /// already-visited neighbour, is marked visited and pushes its unvisited neighbours onto walls.
    /// The very first cell has no visited neighbour, so it gets no link.
    /// </summary>
    private void RenderMethodMazePrims_AddCell( int CellX, int CellY, Planet[,] planets, bool[,] visited, int numberPerRowCol, List<Planet> walls, bool IncludeAngles )
    {
        Planet planetToMaybeAdd = planets[CellX, CellY];
        if ( walls.Contains( planetToMaybeAdd ) )
            walls.Remove( planetToMaybeAdd );
 
        if ( visited[CellX, CellY] )
            return;

        // Only neighbours already in the maze are candidates, so each new cell joins the existing
        // tree by exactly one lane.
        FillWorkingAdjacentPlanetsGrid( planetToMaybeAdd, planets, visited, numberPerRowCol, false, true, IncludeAngles );//已访问的相邻
        if ( workingPlanets.Count > 0 )
            planetToMaybeAdd.AddLinkedPlanet( workingPlanets[mapRandom.Next( 0, workingPlanets.Count )] );//之前被访问过的连一个

        visited[CellX, CellY] = true;
        FillWorkingAdjacentPlanetsGrid( planetToMaybeAdd, planets, visited, numberPerRowCol, false, false, IncludeAngles );//相邻非visited

        for ( int i = 0; i < workingPlanets.Count; i++ )
            walls.Add( workingPlanets[i] );
    }

    /// <summary>
    /// Places the smallest square grid that holds NumberOfPlanets, without links. The side is the
    /// integer square root, plus one if that square is too small. Example: 50 planets give side 8,
    /// so 64 planets spaced 113 by 80 from (80, 80); the grid can place more planets than
    /// requested. The planet list is then shuffled and renumbered, so the first and last planets
    /// the constructor picks fall on random cells.
    /// </summary>
    private Planet[,] PopulateUnconnectedGrid( out int NumberPerRowCol )
    {
        NumberPerRowCol = Mat.Sqrt( (FInt)NumberOfPlanets ).IntValue;

        int squareCapacity = NumberPerRowCol * NumberPerRowCol;
        if ( squareCapacity < NumberOfPlanets )
            NumberPerRowCol = NumberPerRowCol + 1; //加1行或列

        int gridSpacingX = 904 / NumberPerRowCol; //横纵间距
        int gridSpacingY = 646 / NumberPerRowCol;
        ZenmevelPoint storage = ZenmevelPoint.Create( 80, 80 );

        Planet[,] planets = new Planet[NumberPerRowCol, NumberPerRowCol];//铺格子

        // Cell (0, 0) is placed before the loop. The loop advances first and places afterwards,
        // and it ends when the row counter passes the last row.
        planets[0, 0] = PlacePlanet( storage );//第一个点

        int x = 0;
        int y = 0;
        while ( true )
        {
            storage.X += gridSpacingX; //下一个x
            x++;
            if ( x >= NumberPerRowCol ) //行结束
            {
                storage.X = 80;
                storage.Y += gridSpacingY;
                x = 0;
                y++;
                if ( y >= NumberPerRowCol ) //列结束
                    break;
            }
            planets[x, y] = PlacePlanet( storage );
            planets[x, y].WorkingGridX = x;
            planets[x, y].WorkingGridY = y;
        }

        // Three shuffles of the shared list, each consuming mapRandom draws. PlanetNumber is then
        // rewritten to the new list index.
        Configuration.Randomize( Game.Instance.planets, mapRandom );
        Configuration.Randomize( Game.Instance.planets, mapRandom );
        Configuration.Randomize( Game.Instance.planets, mapRandom );

        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            Game.Instance.planets[i].PlanetNumber = i;

        return planets;
    }

    /// <summary>
    /// Splits the planets into 2 to 6 clusters at shuffled candidate centres. Every cluster's
    /// points are picked before any planet is placed, so a false return (points did not fit) leaves
    /// the map untouched. Each cluster is linked internally according to its MapClusterStyle.
    /// Clusters are then joined by single lanes between their closest planets: each links to its
    /// nearest unjoined cluster and, while it has fewer than two joins, to one more.
    /// </summary>
    private bool RenderMethodClusters( bool UseSimpleForClusterInternalLayout )
    {
        int clusterCount; //聚类数量
        // More planets mean more clusters, drawn within a band from 21 planets up; for example, 45
        // planets give 3 or 4.
        if ( !( NumberOfPlanets > 10 ) ) clusterCount = 2;
        else if ( !( NumberOfPlanets > 20 ) ) clusterCount = 2;
        else if ( !( NumberOfPlanets > 30 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 2, 3 );
        else if ( !( NumberOfPlanets > 40 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 2, 3 );
        else if ( !( NumberOfPlanets > 50 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 3, 4 );
        else if ( !( NumberOfPlanets > 60 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 3, 4 );
        else if ( !( NumberOfPlanets > 70 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 4, 5 );
        else if ( !( NumberOfPlanets > 80 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 4, 6 );
        else if ( !( NumberOfPlanets > 90 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 5, 6 );
        else if ( !( NumberOfPlanets > 100 ) ) clusterCount = mapRandom.NextWithInclusiveUpperBound( 5, 6 );
        else if ( !( NumberOfPlanets > 110 ) ) clusterCount = 6;
        else clusterCount = 6;
        int baseRadius = 150; //聚类半径
        List<ZenmevelPoint> clusterCenterPoints = new List<ZenmevelPoint>();

        // Six candidate centres, each 150 units (the cluster radius) inside the placement area.
        // They are the corners (190, 190), (190, 576), (834, 190) and (834, 576), plus (512, 190)
        // and (512, 576).
        ZenmevelPoint center = ZenmevelPoint.Create( 40 + baseRadius, 40 + baseRadius );
        ZenmevelPoint maxXBuffer = ZenmevelPoint.Create( GALAXY_MAP_MAX_X_BASE_COORDINATE - baseRadius, GALAXY_MAP_MAX_Y_BASE_COORDINATE - baseRadius );
        List<ZenmevelPoint> possibleCenterPoints = new List<ZenmevelPoint>();
        possibleCenterPoints.Add( center );
        possibleCenterPoints.Add( ZenmevelPoint.Create( center.X, maxXBuffer.Y ) );
        possibleCenterPoints.Add( ZenmevelPoint.Create( maxXBuffer.X, center.Y ) );
        possibleCenterPoints.Add( maxXBuffer );
        ZenmevelPoint middle = ZenmevelPoint.Create( ( center.X + maxXBuffer.X ) / 2, ( center.Y + maxXBuffer.Y ) / 2 );
        possibleCenterPoints.Add( ZenmevelPoint.Create( middle.X, center.Y ) );
        possibleCenterPoints.Add( ZenmevelPoint.Create( middle.X, maxXBuffer.Y ) );

        //randomize the points
        Configuration.Randomize( possibleCenterPoints, mapRandom );
        Configuration.Randomize( possibleCenterPoints, mapRandom );
        Configuration.Randomize( possibleCenterPoints, mapRandom );

        for ( int i = 0; i < clusterCount; i++ )
        {
            ZenmevelPoint point = possibleCenterPoints[i];
            clusterCenterPoints.Add( point );
        }

        //在每个簇中布局星球
        List<MapClusterStyle> ClusterStyles = new List<MapClusterStyle>();
        List<List<ZenmevelPoint>> allClusterPoints = new List<List<ZenmevelPoint>>();
        // Each cluster gets N / count planets, and the remainder goes to the last. Example: 50
        // planets in 3 clusters give 16 each, with 2 left over for the last cluster.
        int planetsPerClusterLowerBound = NumberOfPlanets / clusterCenterPoints.Count;
        int extraPlanetsToAddToLastCluster = NumberOfPlanets - ( planetsPerClusterLowerBound * clusterCenterPoints.Count ); //剩余
        if ( extraPlanetsToAddToLastCluster < 0 ) extraPlanetsToAddToLastCluster = 0;
        // A cluster may borrow up to a third of the base size, with its total capped at 20. With a
        // base of 16, the bound is 21, lowered to 20, so up to 4 planets can be borrowed.
        int upBoundOfMaxBunchSize = ( planetsPerClusterLowerBound * 4 ) / 3;
        if ( upBoundOfMaxBunchSize > 20 ) upBoundOfMaxBunchSize = 20;
        int carryOverHowManyPlanetsICanPullFrom = upBoundOfMaxBunchSize - planetsPerClusterLowerBound; //前面多就安排后面少
        int excessPlanetsToReceive = 0;

        for ( int i = 0; i < clusterCenterPoints.Count; i++ )
        {
            ZenmevelPoint ClusterCenter = clusterCenterPoints[i];//获取点

            allClusterPoints.Add( new List<ZenmevelPoint>() ); //结果存储
            int planetsInThisCluster = planetsPerClusterLowerBound;

            // Borrowing alternates: a cluster that draws k extra makes the next cluster k smaller,
            // so the totals still add up. Example: 16, 16 and 16 + 2, with the first cluster
            // borrowing 3, become 19, 13 and 18. The last cluster never borrows.
            if ( excessPlanetsToReceive > 0 )
            {
                planetsInThisCluster -= excessPlanetsToReceive;
                excessPlanetsToReceive = 0;
            }
            else if ( i < clusterCenterPoints.Count - 1 && carryOverHowManyPlanetsICanPullFrom > 0 )
            {
                excessPlanetsToReceive = mapRandom.NextWithInclusiveUpperBound( 0, carryOverHowManyPlanetsICanPullFrom );
                planetsInThisCluster += excessPlanetsToReceive;
            }
            if ( i == clusterCenterPoints.Count - 1 )
                planetsInThisCluster += extraPlanetsToAddToLastCluster;

            MapClusterStyle cs;

            // The simple style uses one layout for every cluster. Otherwise each cluster draws its
            // own MapClusterStyle with Next(1, 6).
            if ( UseSimpleForClusterInternalLayout )
                cs = MapClusterStyle.Simple;
            else cs = (MapClusterStyle)mapRandom.Next( 1, 6 ); //随机布局

            ClusterStyles.Add( cs );
            // If any cluster's points fail to fit, the whole attempt fails; planets are placed
            // only after every cluster has its points.
            if ( !Helper_PickIntraClusterPlanetPoints( allClusterPoints[i], ClusterCenter, baseRadius, planetsInThisCluster, cs ) )
                return false;
        }

        //在所有选定的位置生成
        List<List<Planet>> planetsInEachCluster = new List<List<Planet>>();
        int count = 0;
        for ( int i = 0; i < allClusterPoints.Count; i++ )
        {
            List<ZenmevelPoint> boundPoints = allClusterPoints[i];
            planetsInEachCluster.Add( new List<Planet>() );

            for ( int j = 0; j < boundPoints.Count; j++ )
            {
                planetsInEachCluster[i].Add( PlacePlanet( boundPoints[j] ) );
                count++;
            }

            Helper_MakeIntraClusterConnections( planetsInEachCluster[i], ClusterStyles[i] );
        }


        //簇互相链接
        List<Pair<int, int>> clusterCenterConnections = new List<Pair<int, int>>();
        // Inter-cluster joins are recorded as index pairs, so a pair is never joined twice and
        // each cluster's join count can be capped.
        for ( int i = 0; i < clusterCenterPoints.Count; i++ ) //处理每个cluster
        {
            ZenmevelPoint thisClusterCenter = clusterCenterPoints[i];
            List<Planet> thesePlanets = planetsInEachCluster[i];
            int whichIsClosest = -1;
            int distToClosest = 0;
            int absClose = -1;
            int distToAbsClose = 0;
            for ( int i2 = 0; i2 < clusterCenterPoints.Count; i2++ )
            { //second for loop to find the closest in general
                if ( i == i2 )
                    continue;
                if ( Helper_GetDoesPairListContainPairInEitherDirection( clusterCenterConnections, i, i2 ) )
                    continue;
                ZenmevelPoint otherClusterCenter = clusterCenterPoints[i2];
                List<Planet> otherPlanets = planetsInEachCluster[i2];

                int distance = Mat.DistanceBetweenPoints( thisClusterCenter, otherClusterCenter );
                // absClose takes only candidates that did not beat the running closest when met,
                // so it is not always the second nearest. If the candidates come in order of
                // falling distance, it stays -1.
                if ( whichIsClosest == -1 || distance < distToClosest )
                {
                    whichIsClosest = i2;
                    distToClosest = distance;
                }
                else if ( absClose == -1 || distance < distToAbsClose )
                {
                    absClose = i2;
                    distToAbsClose = distance;
                }
            }

            // Joins the nearest cluster while this one has fewer than three joins, and either it
            // has fewer than two or the other has fewer than three.
            if ( Helper_GetNumberOfPairsInPairListInvolving( clusterCenterConnections, i ) < 3 && whichIsClosest != -1 &&
                ( Helper_GetNumberOfPairsInPairListInvolving( clusterCenterConnections, i ) < 2 ||
                Helper_GetNumberOfPairsInPairListInvolving( clusterCenterConnections, whichIsClosest ) < 3 ) )
            {
                Helper_ConnectPlanetLists( thesePlanets, planetsInEachCluster[whichIsClosest] );
                clusterCenterConnections.Add( Pair<int, int>.Create( i, whichIsClosest ) );
            }
            //add in the next closest
            if ( Helper_GetNumberOfPairsInPairListInvolving( clusterCenterConnections, i ) < 2 && absClose != -1 &&
                Helper_GetNumberOfPairsInPairListInvolving( clusterCenterConnections, absClose ) < 2 )
            {
                // A second join happens only while both clusters still have fewer than two joins.
                Helper_ConnectPlanetLists( thesePlanets, planetsInEachCluster[absClose] );
                clusterCenterConnections.Add( Pair<int, int>.Create( i, absClose ) );
            }
        }
        return true;
    }

    /// <summary>
    /// Links the planets inside one cluster according to its style. The simple-layout styles build
    /// a nearest-neighbour web and glue separate fragments together. Concentric links planets ring
    /// by ring. Crosshatch links every pair within 80.
    /// </summary>
    private void Helper_MakeIntraClusterConnections( List<Planet> ClusterPlanets, MapClusterStyle ClusterStyle )
    {//建立簇内网络
        switch ( ClusterStyle )
        {
            case MapClusterStyle.Simple:
            case MapClusterStyle.ConcentricWithSimpleLayout:
            case MapClusterStyle.CrosshatchWithSimpleLayout:
                {
                    // First pass: a planet links to another planet that has no links yet and for
                    // which it is the nearest planet not already linked to it.
                    Helper_AddConnectionsWithinCluster( ClusterPlanets, 1 );

                    // Fragment glue. The largest group that the helper reports as connected to a
                    // single planet is found. The rest is attached by one lane between the closest
                    // pair, and the search repeats until one planet reaches all the others.
                    while ( true )
                    { //把断开的部分粘合到最大的碎片上
                        List<Planet> mainFragment = null;
                        List<Planet> disconnectedRest = null;

                        for ( int i = 0; i < ClusterPlanets.Count; i++ )
                        {
                            Planet planet = ClusterPlanets[i];
                            List<Planet> fragmentableList = new List<Planet>();
                            fragmentableList.Add( planet );
                            List<Planet> potentialRestHalf = new List<Planet>();

                            for ( int j = 0; j < ClusterPlanets.Count; j++ )
                            {
                                if ( i == j ) continue;

                                Planet otherPlanet = ClusterPlanets[j];
                                if ( planet.MapGenOnly_GetIsConnectedByAnyLinksTo( otherPlanet ) )
                                    fragmentableList.Add( otherPlanet );
                                else potentialRestHalf.Add( otherPlanet );
                            }

                            if ( mainFragment == null || fragmentableList.Count > mainFragment.Count )
                            {
                                mainFragment = fragmentableList;
                                disconnectedRest = potentialRestHalf;
                            }
                            // Stops early once some planet already reaches every other planet in
                            // the cluster.
                            if ( disconnectedRest.Count <= 0 ) break;
                        }
                        if ( disconnectedRest.Count <= 0 ) break;

                        Helper_ConnectPlanetLists( mainFragment, disconnectedRest );
                    }

                    // Later passes accept targets with up to one and then up to two links, which
                    // thickens the web.
                    Helper_AddConnectionsWithinCluster( ClusterPlanets, 2 );
                    Helper_AddConnectionsWithinCluster( ClusterPlanets, 3 );
                    break;
                }
            case MapClusterStyle.Concentric:	//estimate which ring is which
                //we don't have to handle collisions here because everything was already picked pre-collision here
                {
                    // Relies on the order Helper_PickIntraClusterPlanetPoints produced: centre
                    // first, then ring by ring outward. A planet closer to the centre than
                    // currentDist joins the current ring and links to the previous ring member.
                    // The first planet beyond that distance starts a new ring and raises the limit
                    // by 60. Example: points at 60 and 120 from the centre fall under the limits
                    // 90 and 150.
                    List<Planet> lastInnerRing = new List<Planet>();
                    lastInnerRing.Add( ClusterPlanets[0] );//0开头
                    ZenmevelPoint centerPoint = ClusterPlanets[0].GalaxyLocationOriginalCenter;
                    int currentDist = 90;
                    List<Planet> thisRing = new List<Planet>();
                    for ( int i = 1; i < ClusterPlanets.Count; i++ )
                    {
                        Planet titter = ClusterPlanets[i];
                        int dist = Mat.DistanceBetweenPoints( titter.GalaxyLocationOriginalCenter, centerPoint );
                        if ( dist < currentDist )
                        {
                            thisRing.Add( titter );
                            if ( thisRing.Count > 1 )
                                thisRing[thisRing.Count - 2].AddLinkedPlanet( thisRing[thisRing.Count - 1] );
                        }
                        else
                        {
                            //we're on the next ring! clear all this out and do stuff
                            if ( thisRing.Count > 2 )
                            {
                                // A finished ring is closed into a loop only if its ends are
                                // within 70 of each other. A ring with two planets or fewer stays
                                // open.
                                if ( Mat.DistanceBetweenPoints( thisRing[thisRing.Count - 1].GalaxyLocationOriginalCenter, thisRing[0].GalaxyLocationOriginalCenter ) < 70 )
                                    //non-index 0 is always connected to its linear partner
                                    thisRing[thisRing.Count - 1].AddLinkedPlanet( thisRing[0] );
                            }
                            // The whole ring is joined to the ring inside it by one lane, between
                            // the closest pair.
                            Helper_ConnectPlanetLists( lastInnerRing, thisRing );

                            lastInnerRing.Clear();
                            lastInnerRing.AddRange( thisRing );
                            thisRing.Clear();
                            thisRing.Add( titter );
                            currentDist += 60;
                        }
                    }
                    if ( thisRing.Count > 0 )
                    {
                        if ( thisRing.Count > 2 )
                        {
                            if ( Mat.DistanceBetweenPoints( thisRing[thisRing.Count - 1].GalaxyLocationOriginalCenter, thisRing[0].GalaxyLocationOriginalCenter ) < 70 )
                                thisRing[thisRing.Count - 1].AddLinkedPlanet( thisRing[0] );
                        }
                        Helper_ConnectPlanetLists( lastInnerRing, thisRing );

                        //we need to patch things up... linkage should ensure all are reachable from the center anyway, so we'll reassure that everything's reachable
                        List<Planet> fixer = new List<Planet>();
                        // On the outermost ring, any planet with at most one link also gets its
                        // own lane to the inner ring.
                        for ( int i = 0; i < thisRing.Count; i++ )
                        {
                            Planet sisterWithChannelJuice = thisRing[i];
                            if ( sisterWithChannelJuice.LinkedPlanets.Count > 1 ) continue;

                            fixer.Clear();
                            fixer.Add( sisterWithChannelJuice );
                            Helper_ConnectPlanetLists( lastInnerRing, fixer );
                            fixer.Clear();
                            //no break, this has to go through everything in this list
                        }
                        lastInnerRing.Clear();
                        thisRing.Clear();
                    }

                    break;
                }
            case MapClusterStyle.Crosshatch:
                {
                    //we don't have to handle collisions here because everything was already picked pre-collision here
                    int aroundThisDist = 80;

                    for ( int i = 0; i < ClusterPlanets.Count; i++ )
                    {
                        Planet titter = ClusterPlanets[i];
                        for ( int j = 0; j < ClusterPlanets.Count; j++ )
                        {
                            if ( i == j ) continue;
                            Planet other = ClusterPlanets[j];
                            if ( titter.LinkedPlanets.Contains( other ) ) continue;

                            int dist = Mat.DistanceBetweenPoints( titter.GalaxyLocationOriginalCenter, other.GalaxyLocationOriginalCenter );
                            // Crosshatch points are 50 apart, so straight neighbours (50) and
                            // diagonal neighbours (about 71) both fall within 80. Each inner
                            // planet therefore links to up to eight others.
                            if ( dist <= aroundThisDist )
                            {
                                titter.AddLinkedPlanet( other );
                            }
                        }
                    }


                    break;
                }
        }
    }

    /// <summary>
    /// Fills PlanetPointListToFill with ClusterPlanetCount points around ClusterCenter and returns
    /// false when they do not fit; the caller then discards the attempt. Simple scatters random
    /// points with a minimum spacing, the concentric styles lay rings outward, and the crosshatch
    /// styles lay a tilted square grid. A style not handled here adds nothing and returns true.
    /// </summary>
    private bool Helper_PickIntraClusterPlanetPoints( List<ZenmevelPoint> PlanetPointListToFill, ZenmevelPoint ClusterCenter, int ClusterRadius, int ClusterPlanetCount, MapClusterStyle ClusterStyle )
    {
        switch ( ClusterStyle )
        {
            case MapClusterStyle.Simple://sparse circle
                {
                    // The minimum spacing shrinks with the radius: 50, or 40 below 120, or 25
                    // below 100. The cookie caller passes 100 or 50, so its stacks use 40 or 25.
                    int closestAllowed = 50;
                    if ( ClusterRadius < 120 ) closestAllowed = 40;
                    if ( ClusterRadius < 100 ) closestAllowed = 25;

                    // Rejections are counted for the whole cluster, not per point. The 1000th
                    // rejected point fails the cluster.
                    int spaceBetweenPointsHitsToAccept = 1000;
                    for ( int i = 0; i < ClusterPlanetCount; i++ )
                    {
                        ZenmevelPoint randomPoint = Mat.GetRandomPointFromCircleCenter( mapRandom, ClusterCenter, 0, ClusterRadius );
                        if ( !HelperDoesPointListContainPointWithinDistance( PlanetPointListToFill, randomPoint, closestAllowed ) )
                        {
                            PlanetPointListToFill.Add( randomPoint );
                        }
                        else
                        {
                            i--;
                            spaceBetweenPointsHitsToAccept--;
                            if ( spaceBetweenPointsHitsToAccept <= 0 )
                                return false;
                        }
                    }
                    break;
                }
            case MapClusterStyle.Concentric:
            case MapClusterStyle.ConcentricWithSimpleLayout:
                {
                    // Rings sit at 60, 120, 180 and so on from the centre, and going past
                    // ClusterRadius fails. With the cluster radius of 150 only two rings exist, so
                    // all points must fit on the centre plus those two rings.
                    int minRadius = 50;
                    PlanetPointListToFill.Add( ClusterCenter );
                    int distFromCenter = 0;
                    while ( PlanetPointListToFill.Count < ClusterPlanetCount )    //同心圆距离
                    {
                        distFromCenter += minRadius + 10;
                        if ( distFromCenter > ClusterRadius )
                        {
                            return false;
                        }

                        // Each ring is scanned one degree at a time, from a random start up to 359
                        // and then from 1 up to just before the start. Every point at least 50
                        // from all points taken so far is kept.
                        int randomAngle = mapRandom.Next( 1, 360 ); //随机起始角
                        int breakcount = randomAngle - 1;

                        for ( int angle = randomAngle; angle < 360; angle++ )
                        {
                            ZenmevelPoint point = Mat.GetPointFromCircleCenter( ClusterCenter, distFromCenter, angle );
                            if ( HelperDoesPointListContainPointWithinDistance( PlanetPointListToFill, point, minRadius ) ) continue;
                            PlanetPointListToFill.Add( point );
                            if ( PlanetPointListToFill.Count >= ClusterPlanetCount )
                            {
                                break;
                            }
                        }
                        if ( PlanetPointListToFill.Count >= ClusterPlanetCount )
                        {
                            break;
                        }

                        for ( int angle = 1; angle < breakcount; angle++ )
                        {
                            ZenmevelPoint point = Mat.GetPointFromCircleCenter( ClusterCenter, distFromCenter, angle );
                            if ( HelperDoesPointListContainPointWithinDistance( PlanetPointListToFill, point, minRadius ) ) continue;
                            PlanetPointListToFill.Add( point );
                            if ( PlanetPointListToFill.Count >= ClusterPlanetCount )
                            {
                                break;
                            }
                        }
                        if ( PlanetPointListToFill.Count >= ClusterPlanetCount )
                        {
                            break;
                        }
                    }

                    break;
                }
            case MapClusterStyle.Crosshatch:
            case MapClusterStyle.CrosshatchWithSimpleLayout:
                {
                    // At most 25 points, a 5 by 5 grid. The side is 2 to 5 depending on the count,
                    // and the grid fills column by column until enough points exist.
                    int spacing = 50;
                    if ( ClusterPlanetCount > 25 ) return false;

                    int maxDim; //不超过5
                    if ( ClusterPlanetCount >= 17 ) maxDim = 5;
                    else if ( ClusterPlanetCount >= 10 ) maxDim = 4;
                    else if ( ClusterPlanetCount >= 5 ) maxDim = 3;
                    else maxDim = 2;

                    // The corner sits half the full side from the centre. For side 3 that is 150 /
                    // 2 = 75, so the columns fall at -75, -25 and 25 from the centre X.
                    int totalSize = maxDim * spacing; //最大正方形
                    ZenmevelPoint upperLeftCorner = ClusterCenter;
                    upperLeftCorner.X -= totalSize >> 1;
                    upperLeftCorner.Y -= totalSize >> 1;

                    for ( int i = 0; i < maxDim; i++ )
                    {
                        for ( int j = 0; j < maxDim; j++ )
                        {
                            ZenmevelPoint nextPoint = upperLeftCorner;
                            nextPoint.X += i * spacing;
                            nextPoint.Y += j * spacing;

                            PlanetPointListToFill.Add( nextPoint );

                            if ( PlanetPointListToFill.Count >= ClusterPlanetCount )
                                break;
                        }

                        if ( PlanetPointListToFill.Count >= ClusterPlanetCount )
                            break; //嵌套
                    }
                    //随机角
                    int angleToShiftSlightly = mapRandom.Next( 10, 20 );
                    // The whole grid is then turned by an angle drawn from 10 to 20 degrees, in
                    // either direction, around the cluster centre. Distances are taken as
                    // integers, so rotated points can shift by a unit.
                    if ( mapRandom.NextBool() )
                        angleToShiftSlightly = 0 - angleToShiftSlightly;

                    //角度变化
                    for ( int i = 0; i < PlanetPointListToFill.Count; i++ )
                    {
                        ZenmevelPoint pt = PlanetPointListToFill[i];
                        int dist = Mat.DistanceBetweenPoints( pt, ClusterCenter );
                        FInt angle = Mat.AngleBetweenPointsDegrees( ClusterCenter, pt );

                        angle += angleToShiftSlightly;
                        if ( angle >= 360 ) angle -= 360;
                        if ( angle < Mat.Zero ) angle += 360;

                        ZenmevelPoint fixedPt = Mat.GetPointFromCircleCenter( ClusterCenter, dist, angle );

                        PlanetPointListToFill[i] = fixedPt;
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Links planet to otherPlanet when otherPlanet has fewer than HoldOffAtThisManyLinksPerPlanet
    /// links and no third planet it is not yet linked to lies closer to it. In effect, each planet
    /// reaches out to the planets that see it as their nearest free neighbour. Raising the hold-off
    /// in later passes lets busier planets take links too.
    /// </summary>
    private void Helper_AddConnectionsWithinCluster( List<Planet> PlanetsInCluster, int HoldOffAtThisManyLinksPerPlanet )
    {
        for ( int i = 0; i < PlanetsInCluster.Count; i++ )
        {
            Planet planet = PlanetsInCluster[i];
            for ( int j = 0; j < PlanetsInCluster.Count; j++ )
            {
                if ( i == j ) continue;
                Planet otherPlanet = PlanetsInCluster[j];

                if ( otherPlanet.LinkedPlanets.Contains( planet ) ) continue;
                if ( otherPlanet.LinkedPlanets.Count >= HoldOffAtThisManyLinksPerPlanet ) continue;

                int thisDist = Mat.DistanceBetweenPoints( planet.GalaxyLocationOriginalCenter, otherPlanet.GalaxyLocationOriginalCenter );
                bool hadHit = false;
                for ( int k = 0; k < PlanetsInCluster.Count; k++ )
                {
                    if ( k == i || k == j ) continue;
                    Planet otherPlanet2 = PlanetsInCluster[k];

                    if ( otherPlanet.LinkedPlanets.Contains( otherPlanet2 ) ) continue;

                    int otherDist = Mat.DistanceBetweenPoints( otherPlanet.GalaxyLocationOriginalCenter, otherPlanet2.GalaxyLocationOriginalCenter );
                    if ( otherDist < thisDist )
                    {
                        hadHit = true;
                        break;
                    }
                }

                if ( hadHit ) continue;

                planet.AddLinkedPlanet( otherPlanet );
            }
        }
    }

    /// <summary>
    /// Links the single closest pair across the two lists, one lane in total. Ties keep the first
    /// pair found, and nothing happens if either list is empty.
    /// </summary>
    private void Helper_ConnectPlanetLists( List<Planet> First, List<Planet> Second )
    { //缝合接缝
        Planet p1 = null;
        Planet p2 = null;

        int lastDist = 0;
        for ( int i = 0; i < First.Count; i++ )
        {
            Planet titter = First[i];
            for ( int j = 0; j < Second.Count; j++ )
            {
                Planet otherTitter = Second[j];
                int dist = Mat.DistanceBetweenPoints( titter.GalaxyLocationOriginalCenter, otherTitter.GalaxyLocationOriginalCenter );

                if ( p1 == null || dist < lastDist )
                {
                    p1 = titter;
                    p2 = otherTitter;
                    lastDist = dist;
                }
            }
        }
        if ( p1 != null && p2 != null ) p1.AddLinkedPlanet( p2 );
    }

    /// <summary>
    /// Counts the pairs that contain First on either side, i.e. how many joins a cluster or cookie
    /// already has.
    /// </summary>
    private int Helper_GetNumberOfPairsInPairListInvolving(List<Pair<int, int>> PairList, int First)
    {
        int count = 0;
        Pair<int, int> titter;
        for (int i = 0; i < PairList.Count; i++)
        {
            titter = PairList[i];
            if ((titter.LeftItem == First) || (titter.RightItem == First))
                count++;
        }
        return count;
    }

    /// <summary>
    /// True if First and Second are paired in either order.
    /// </summary>
    private bool Helper_GetDoesPairListContainPairInEitherDirection(List<Pair<int, int>> PairList, int First, int Second)
    {
        Pair<int, int> titter;
        for (int i = 0; i < PairList.Count; i++)
        {
            titter = PairList[i];
            if ((titter.LeftItem == First) && (titter.RightItem == Second))
                return true;
            if ((titter.RightItem == First) && (titter.LeftItem == Second))
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when some point lies within Distance, inclusive. The fast approximate distance, given
    /// Distance as its limit, screens out far points, and the exact distance decides the rest.
    /// </summary>
    private bool HelperDoesPointListContainPointWithinDistance(List<ZenmevelPoint> PointList, ZenmevelPoint Point, int Distance)
    {
        for (int i = 0; i < PointList.Count; i++)
        {//先用快速近似比较，再用精确距离
            if (Mat.ApproxDistanceBetweenPointsFast( PointList[i], Point, Distance) > Distance)
                continue;
            if (Mat.DistanceBetweenPoints(PointList[i], Point) > Distance)
                continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests whether a proposed lane crosses any existing link among PlanetList. The lane and each
    /// link are stretched 10 units past each end along X and Y, so near-misses close to an endpoint
    /// count as crossings. Example: a lane from (100, 100) to (200, 150) is tested as (90, 90) to
    /// (210, 160).
    /// </summary>
    private bool Helper_GetDoesLineCrossExistingLinkWithinPlanetList(ZenmevelPoint LineStart, ZenmevelPoint LineEnd, List<Planet> PlanetList)
    {   //在直线两端各扩展10px
        int buffer = 10;
        if (LineStart.X < LineEnd.X)
        {
            LineStart.X -= buffer; 
            LineEnd.X += buffer;
        }
        else if (LineStart.X > LineEnd.X)
        {
            LineStart.X += buffer;
            LineEnd.X -= buffer;
        }
        if (LineStart.Y < LineEnd.Y)
        {
            LineStart.Y -= buffer;
            LineEnd.Y += buffer;
        }
        else if (LineStart.Y > LineEnd.Y)
        {
            LineStart.Y += buffer;
            LineEnd.Y -= buffer;
        }

        Planet titter;
        Planet other;
        ZenmevelPoint expandedStart;
        ZenmevelPoint expandedEnd;
        for (int i = 0; i < PlanetList.Count; i++)
        {
            titter = PlanetList[i];
            for (int j = 0; j < titter.LinkedPlanets.Count; j++)
            {
                other = titter.LinkedPlanets[j];
                // Each link is taken once, from the planet with the higher number.
                if (other.PlanetNumber > titter.PlanetNumber)
                    continue; //去重

                expandedStart = titter.GalaxyLocationOriginalCenter;
                expandedEnd = other.GalaxyLocationOriginalCenter;

                if (expandedStart.X < expandedEnd.X)
                {
                    expandedStart.X -= buffer;
                    expandedEnd.X += buffer;
                }
                else if (expandedStart.X > expandedEnd.X)
                {
                    expandedStart.X += buffer;
                    expandedEnd.X -= buffer;
                }
                if (expandedStart.Y < expandedEnd.Y)
                {
                    expandedStart.Y -= buffer;
                    expandedEnd.Y += buffer;
                }
                else if (expandedStart.Y > expandedEnd.Y)
                {
                    expandedStart.Y += buffer;
                    expandedEnd.Y -= buffer;
                }

                if (Mat.LineIntersectsLine(LineStart, LineEnd, expandedStart, expandedEnd))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A centre planet with spokes radiating from it, and the remaining planets on an outer ring
    /// that the spoke tips connect to. Spoke planets zigzag 25 units to either side of the spoke
    /// line. Any planet still unlinked at the end is tied to the nearest spoke tip.
    /// </summary>
    private void RenderMethodPie()
    {
        ZenmevelPoint center = ZenmevelPoint.Create( 512, 383 );
        Planet centerPlanet = PlacePlanet( center );

        int maxRadius;
        if ( !( NumberOfPlanets > 10 ) ) maxRadius = 200;
        else if ( !( NumberOfPlanets > 20 ) ) maxRadius = 210;
        else if ( !( NumberOfPlanets > 30 ) ) maxRadius = 220;
        else if ( !( NumberOfPlanets > 40 ) ) maxRadius = 230;
        else if ( !( NumberOfPlanets > 50 ) ) maxRadius = 240;
        else if ( !( NumberOfPlanets > 60 ) ) maxRadius = 250;
        else if ( !( NumberOfPlanets > 70 ) ) maxRadius = 260;
        else if ( !( NumberOfPlanets > 80 ) ) maxRadius = 270;
        else if ( !( NumberOfPlanets > 90 ) ) maxRadius = 270;
        else if ( !( NumberOfPlanets > 100 ) ) maxRadius = 270;
        else if ( !( NumberOfPlanets > 110 ) ) maxRadius = 280;
        else  maxRadius = 280;

        // Example for 60 planets: maxRadius is 250 and the deduction is 250 * 6 / 40 = 37.5. That
        // leaves 59 - 37.5 = 21.5 planets for spokes, which is raised to half the planet count,
        // 30.
        FInt ringPlanetDeduction = ( (FInt)maxRadius * 6 ) / 40;
        FInt totalPlanetsToLayOut = NumberOfPlanets - 1 - ringPlanetDeduction;
        if ( totalPlanetsToLayOut < ( NumberOfPlanets / 2 ) ) totalPlanetsToLayOut = (FInt)NumberOfPlanets / 2;

        // Continuing the example: 30 / 9 = 3.33 for length and 30 / 5 = 6 for count. The lower
        // bound rounds 3.33 to 3 and is raised to 4, the upper bound is 6, so 4 to 6 spokes are
        // drawn. A length guess above 7 always means 8 spokes.
        FInt bestSpokeLengthGuess = totalPlanetsToLayOut / 9;
        FInt bestSpokeCountGuess = totalPlanetsToLayOut / 5;

        int spokeCount;
        if ( bestSpokeLengthGuess > 7 ) spokeCount = 8;
        else
        {
            int lowerBound = bestSpokeLengthGuess.GetNearestIntPreferringHigher();
            if ( lowerBound < 4 ) lowerBound = 4;

            int upperBound = bestSpokeCountGuess.GetNearestIntPreferringLower();
            if ( upperBound > 8 ) upperBound = 8;

            if ( lowerBound > upperBound ) spokeCount = lowerBound;
            else spokeCount = mapRandom.NextWithInclusiveUpperBound( lowerBound, upperBound );
        }

        //calculate geometry of each spoke
        FInt spokeLength = totalPlanetsToLayOut / spokeCount;
        // With 5 spokes, each spoke gets 6 planets spaced (250 - 60) / 6 = 31.7 apart, starting 80
        // from the centre. Their distances run 80, 111.7 and so on up to 238.3, all inside
        // maxRadius.
        FInt distanceBetweenVertices = ( maxRadius - 60 ) / spokeLength;

        // Random angle for the first spoke; the others follow at equal steps of 360 / spokeCount.
        int startingInsetDegrees = mapRandom.NextWithInclusiveUpperBound( 10, 350 );
        FInt degreesPerSpoke = ( 360 / (FInt)spokeCount );

        List<Planet> spokeStarters = new List<Planet>();
        List<Planet> spokeEnders = new List<Planet>();
        FInt currentSpokeAngle = (FInt)startingInsetDegrees;
        //do spokes
        for ( int i = 0; i < spokeCount; i++ ) //spoke生成
        {
            Planet spokeStartingPlanet = null;
            Planet spokeLastPlanet = null;
            bool rightShift = false;
            FInt distFromCenter = (FInt)80;
            for ( int j = 0; j < spokeLength; j++ ) //辐条内循环
            {
                ZenmevelPoint point;
                ZenmevelPoint drawPoint;
                Planet titter;

                point = Mat.GetPointFromCircleCenter( center, distFromCenter, currentSpokeAngle );
                //往右/左offset一点
                drawPoint = Mat.GetPointFromCircleCenter( point, rightShift ? -25 : 25, Mat.AngleBetweenPointsDegrees( center, point ) + 90 );

                // The spoke point is pushed 25 units sideways along the perpendicular to the
                // spoke, alternating sides each step.
                titter = PlacePlanet( drawPoint ); //创建planet

                // The first two planets of a spoke link to the centre. From the third on, each
                // links to the previous planet and to the one before it.
                if ( spokeLastPlanet != null ) spokeLastPlanet.AddLinkedPlanet( titter );
                if ( spokeStartingPlanet != null ) spokeStartingPlanet.AddLinkedPlanet( titter );
                else centerPlanet.AddLinkedPlanet( titter );

                spokeStartingPlanet = spokeLastPlanet;
                spokeLastPlanet = titter;
                rightShift = !rightShift;
                distFromCenter += distanceBetweenVertices;
                if ( distFromCenter >= maxRadius )
                    break;
            }

            // spokeEnders receives each spoke's second-to-last planet and spokeStarters the last
            // one, the tip.
            if ( spokeStartingPlanet != null ) spokeEnders.Add( spokeStartingPlanet );
            if ( spokeLastPlanet != null ) spokeStarters.Add( spokeLastPlanet );
            currentSpokeAngle = SafeAddAngle( currentSpokeAngle, degreesPerSpoke );
        }
        // Whatever the spokes did not use goes on the outer ring, spread evenly from a random
        // start angle. Example: 60 planets with a centre and 5 spokes of 6 leave 29.
        int extraPlanetCount = NumberOfPlanets - Game.Instance.planets.Count;
        FInt extraRotationFactor = (FInt)360 / (FInt)extraPlanetCount;
        FInt currentExtraRotation = (FInt)mapRandom.NextWithInclusiveUpperBound( 10, 350 );
        // Below 40 planets the outer ring is a single loop 60 beyond maxRadius. From 40 up it is a
        // double band alternating 60 and 30 beyond, each planet linked to the two before it, with
        // the band closed back onto its first two planets.
        bool doDirectCircle = NumberOfPlanets < 40;
        List<Planet> extraOuterLanes = new List<Planet>();

        List<Planet> workListPrev = new List<Planet>();
        bool outerShift = false;
        for ( int i = 0; i < extraPlanetCount; i++ ) //扫尾节点
        {
            ZenmevelPoint latest = Mat.GetPointFromCircleCenter( center, maxRadius + ( doDirectCircle || ( !doDirectCircle && !outerShift ) ? 60 : 30 ), currentExtraRotation );
            Planet newest = PlacePlanet( latest );
            if ( !doDirectCircle )
            {
                if ( workListPrev.Count > 0 ) workListPrev[workListPrev.Count - 1].AddLinkedPlanet( newest );
                if ( workListPrev.Count > 1 ) workListPrev[workListPrev.Count - 2].AddLinkedPlanet( newest );
                if ( i >= extraPlanetCount - 2 && workListPrev.Count > 0 ) workListPrev[0].AddLinkedPlanet( newest );
                if ( i >= extraPlanetCount - 1 && workListPrev.Count > 1 ) workListPrev[1].AddLinkedPlanet( newest );
                workListPrev.Add( newest );
                if ( outerShift ) extraOuterLanes.Add( newest );
            }
            else
            {
                if ( workListPrev.Count > 0 ) workListPrev[workListPrev.Count - 1].AddLinkedPlanet( newest );
                if ( i >= extraPlanetCount - 1 && workListPrev.Count > 0 ) workListPrev[0].AddLinkedPlanet( newest );
                workListPrev.Add( newest );
                extraOuterLanes.Add( newest );
            }

            outerShift = !outerShift;
            currentExtraRotation += extraRotationFactor;
            //angle mod
            if ( currentExtraRotation >= 360 ) currentExtraRotation -= 360;
        }

        // Above 10 planets the spokes are tied into the outer ring. In band mode each
        // second-to-last spoke planet links to its nearest inner-band planet, and each tip links
        // to the nearest one, or two in band mode. extraOuterLanes holds only the inner band (the
        // 30 offset) in band mode, but every ring planet in loop mode.
        if ( NumberOfPlanets > 10 )
        {
            if ( !doDirectCircle )
            {
                for ( int i = 0; i < spokeEnders.Count; i++ )
                {
                    Planet spokeEndPlanet = spokeEnders[i];
                    extraOuterLanes.Sort( delegate( Planet Left, Planet Right )
                    {
                        return Mat.DistanceBetweenPoints( Left.GalaxyLocationOriginalCenter, spokeEndPlanet.GalaxyLocationOriginalCenter )
                        .CompareTo( Mat.DistanceBetweenPoints( Right.GalaxyLocationOriginalCenter, spokeEndPlanet.GalaxyLocationOriginalCenter ) );
                    } );
                    if ( extraOuterLanes.Count > 0 ) spokeEndPlanet.AddLinkedPlanet( extraOuterLanes[0] );
                }
            }
            for ( int i = 0; i < spokeStarters.Count; i++ )
            {
                Planet spokeEndPlanet = spokeStarters[i];
                extraOuterLanes.Sort( delegate( Planet Left, Planet Right )
                {
                    return Mat.DistanceBetweenPoints( Left.GalaxyLocationOriginalCenter, spokeEndPlanet.GalaxyLocationOriginalCenter )
                    .CompareTo( Mat.DistanceBetweenPoints( Right.GalaxyLocationOriginalCenter, spokeEndPlanet.GalaxyLocationOriginalCenter ) );
                } );
                if ( extraOuterLanes.Count > 0 ) spokeEndPlanet.AddLinkedPlanet( extraOuterLanes[0] );
                if ( !doDirectCircle && extraOuterLanes.Count > 1 ) spokeEndPlanet.AddLinkedPlanet( extraOuterLanes[1] );
            }
        }
        //any planet without links yet gets linked to the closest spoke tip
        foreach (Planet titter in Game.Instance.planets)
        {
            // Safety net: any planet left with no links, such as a lone outer-ring planet, is tied
            // to the nearest spoke tip.
            if (titter.LinkedPlanets.Count > 0)
                continue;
            spokeStarters.Sort(delegate (Planet Left, Planet Right) { return Mat.DistanceBetweenPoints(Left.GalaxyLocationOriginalCenter, titter.GalaxyLocationOriginalCenter).CompareTo(Mat.DistanceBetweenPoints(Right.GalaxyLocationOriginalCenter, titter.GalaxyLocationOriginalCenter)); });
            if (spokeStarters.Count > 0)
                titter.AddLinkedPlanet(spokeStarters[0]);
        }
    }

    /// <summary>
    /// Adds and wraps into 0 to 360 with one correction in each direction, so the sum must stay
    /// within one turn of that range; the spoke steps here are below 360.
    /// </summary>
    private FInt SafeAddAngle( FInt Angle, FInt AmountToAdd )
    {
        Angle += AmountToAdd;
        if ( Angle >= 360 ) Angle -= 360;
        if ( Angle < Mat.Zero ) Angle += 360;
        return Angle;
    }

    /// <summary>
    /// A ring of planets around the galaxy centre, with stacks ("cookies") inside it: three-point
    /// stacks of up to 14 planets and four-point stacks of up to 6. Centres are placed first,
    /// larger stacks before smaller ones, keeping set distances apart. Each stack is laid out and
    /// linked with the cluster helpers, and stacks are joined to nearby stacks. A ring planet links
    /// to a stack only where the two are each other's closest. Returns false before placing
    /// anything when centres or points do not fit.
    /// </summary>
    private bool RenderMethodCookie()
    {
        int fourPointStar = 6;
        int threePointTriangle = 14;

        // Ends up as the number of planets on the outer ring. The stack sizes go into the two
        // lists.
        int maxFourPoints;

        List<int> fourPointCountByStackSize = new List<int>();
        List<int> threePointCountByStackSize = new List<int>();

        // Fixed splits for the standard sizes. 10 is a ring of 5 with one stack of 5. 15 is a ring
        // of 7 with two stacks of 4. 20 is two stacks of 6 with a ring of 8. 25 is either three
        // stacks of 6 with a ring of 7, or one stack of 14 with a ring of 11.
        switch ( NumberOfPlanets )
        {
            case 10:
                maxFourPoints = 5;
                fourPointCountByStackSize.Add( 5 );
                break;
            case 15:
                maxFourPoints = 7;
                fourPointCountByStackSize.Add( 4 );
                fourPointCountByStackSize.Add( 4 );
                break;
            case 20:
                fourPointCountByStackSize.Add( fourPointStar );
                fourPointCountByStackSize.Add( fourPointStar );
                maxFourPoints = NumberOfPlanets - ( fourPointStar * 2 );
                break;
            case 25:
                if ( mapRandom.NextBool() )
                {
                    fourPointCountByStackSize.Add( fourPointStar );
                    fourPointCountByStackSize.Add( fourPointStar );
                    fourPointCountByStackSize.Add( fourPointStar );
                    maxFourPoints = NumberOfPlanets - ( fourPointStar * 3 );
                }
                else
                {
                    threePointCountByStackSize.Add( threePointTriangle );
                    maxFourPoints = NumberOfPlanets - threePointTriangle;
                }

                break;
            default:
                // Other sizes: 40% of the planets start on the ring and the rest are cut into
                // stacks. Example for 50: the ring gets 20; a 14-stack and a 6-stack then leave
                // 10, and the loop stops at 10. One more 6-stack leaves 4, and those 4 join the
                // ring for 24, making 14 + 6 + 6 + 24 = 50.
                maxFourPoints = ( (FInt)NumberOfPlanets * FInt.FromParts( 0, 400 ) ).IntValue;
                int planetsTillNow = NumberOfPlanets - maxFourPoints;

                while (planetsTillNow > 10 )
                {
                    bool doThree = false;
                    //mix things up and prevent huge stacks of all-four-point or all-three point
                    if (threePointCountByStackSize.Count < 4)
                    {
                        // While fewer than four 14-stacks exist, a three-point stack is forced
                        // once five 6-stacks exist and is otherwise chosen on a coin flip. With
                        // four 14-stacks, only 6-stacks follow.
                        if (fourPointCountByStackSize.Count >= 5)
                        {
                            doThree = true;
                        }
                        else if (mapRandom.NextBool())
                        {
                            doThree = true;
                        }
                    }

                    if ( doThree )
                    {
                        int allocatedAmount = Math.Min(threePointTriangle, planetsTillNow);
                        threePointCountByStackSize.Add(allocatedAmount);
                        planetsTillNow -= allocatedAmount;
                    }
                    else
                    {
                        int allocatedAmount = Math.Min(fourPointStar, planetsTillNow);
                        fourPointCountByStackSize.Add(allocatedAmount);
                        planetsTillNow -= allocatedAmount;
                    }
                }
                if (planetsTillNow >= fourPointStar )
                {
                    int allocatedAmount = Math.Min(fourPointStar, planetsTillNow);
                    fourPointCountByStackSize.Add(allocatedAmount);
                    planetsTillNow -= allocatedAmount;
                }

                if (planetsTillNow > 0 )
                {
                    maxFourPoints += planetsTillNow;
                    planetsTillNow = 0;
                }
                break;
        }

        // safeRadius spaces the large stacks and tripWidth the small ones. A ringRadius of 340
        // around (512, 383) puts the ring between y 43 and y 723.
        int safeRadius = 100;
        int tripWidth = 50;
        ZenmevelPoint middleOfGalaxy = GetGalacticCenter();
        int ringRadius = 340;

        //the larger cookies get placed first, none of them overlapping
        List<ZenmevelPoint> threePointCenters = new List<ZenmevelPoint>();
        // Three-point centres lie within 340 - 100 * 1.5 = 190 of the centre and at least 200
        // apart. The attempt budget is 1000 for the first centre and 100 after each success.
        int threePointPlacementRadius = ringRadius - ( (FInt)safeRadius * FInt.FromParts( 1, 500 ) ).IntValue;
        int attemptCounter = 1000;
        for ( int idx = 0; idx < threePointCountByStackSize.Count; idx++ )
        {
            ZenmevelPoint candidatePoint = Mat.GetRandomPointFromCircleCenter( mapRandom, middleOfGalaxy, 0, threePointPlacementRadius );
            bool tooClose = false;
            for ( int other = 0; other < threePointCenters.Count; other++ )
            {
                int minDist = safeRadius + safeRadius;
                if ( Mat.ApproxDistanceBetweenPointsFast( candidatePoint, threePointCenters[other], minDist ) < minDist )
                {
                    tooClose = true;
                    break;
                }
            }
            if ( tooClose )
            {
                idx--;
                attemptCounter--;
                if ( attemptCounter <= 0 )
                    return false;
            }
            else
            {
                threePointCenters.Add( candidatePoint );
                attemptCounter = 100;
            }
        }

        //then the smaller ones, avoiding the larger ones and each other
        List<ZenmevelPoint> fourPointCenters = new List<ZenmevelPoint>();
        // Four-point centres lie within 340 - 50 * 1.5 = 265 of the centre, at least 150 from
        // every three-point centre and at least 100 from each other.
        int fourPointPlacementRadius = ringRadius - ( (FInt)tripWidth * FInt.FromParts( 1, 500 ) ).IntValue;
        attemptCounter = 1000;
        for ( int idx = 0; idx < fourPointCountByStackSize.Count; idx++ )
        {
            ZenmevelPoint candidatePoint = Mat.GetRandomPointFromCircleCenter( mapRandom, middleOfGalaxy, 0, fourPointPlacementRadius );
            bool tooClose = false;
            for ( int other = 0; other < threePointCenters.Count; other++ )
            {
                int minDist = safeRadius + tripWidth;
                if ( Mat.ApproxDistanceBetweenPointsFast( candidatePoint, threePointCenters[other], minDist ) < minDist )
                {
                    tooClose = true;
                    break;
                }
            }
            if ( !tooClose )
            {
                for ( int other = 0; other < fourPointCenters.Count; other++ )
                {
                    int minDist = tripWidth + tripWidth;
                    if ( Mat.ApproxDistanceBetweenPointsFast( candidatePoint, fourPointCenters[other], minDist ) < minDist )
                    {
                        tooClose = true;
                        break;
                    }
                }
            }
            if ( tooClose )
            {
                idx--;
                attemptCounter--;
                if ( attemptCounter <= 0 )
                    return false;
            }
            else
            {
                fourPointCenters.Add( candidatePoint );
                attemptCounter = 100;
            }
        }

        List<int> pairingPlanetCountPerSpoke = new List<int>();
        List<ZenmevelPoint> pairingStartingPoint = new List<ZenmevelPoint>();
        for ( int idx = 0; idx < threePointCountByStackSize.Count; idx++ )
        {
            pairingPlanetCountPerSpoke.Add( threePointCountByStackSize[idx] );
            pairingStartingPoint.Add( threePointCenters[idx] );
        }

        for ( int idx = 0; idx < fourPointCountByStackSize.Count; idx++ )
        {
            pairingPlanetCountPerSpoke.Add( fourPointCountByStackSize[idx] );
            pairingStartingPoint.Add( fourPointCenters[idx] );
        }

        List<MapClusterStyle> clusterStyles = new List<MapClusterStyle>();
        //NOTE: I'm reusing cluster infrastructurey code because it's insanely helpful, but careful changing it because it's used other places too
        List<List<ZenmevelPoint>> allCookiePoints = new List<List<ZenmevelPoint>>();
        for ( int idx = 0; idx < pairingStartingPoint.Count; idx++ )
        {
            ZenmevelPoint ClusterCenter = pairingStartingPoint[idx];
            allCookiePoints.Add( new List<ZenmevelPoint>() ); //结果存储
            int planetsInThisCluster = pairingPlanetCountPerSpoke[idx];

            MapClusterStyle cs;
            cs = MapClusterStyle.Simple;

            clusterStyles.Add( cs );
            // Stacks over 6 planets scatter within radius 100, spaced 40 apart; smaller stacks
            // scatter within 50, spaced 25 apart.
            int howClose = planetsInThisCluster > fourPointStar ? safeRadius : tripWidth;
            //place the allocations
            if ( !Helper_PickIntraClusterPlanetPoints( allCookiePoints[idx], ClusterCenter, howClose, planetsInThisCluster, cs ) )
            {
                return false;
            }
        }

        List<List<Planet>> planetsInEachCookie = new List<List<Planet>>();
        int placedCount = 0;
        for ( int idx = 0; idx < allCookiePoints.Count; idx++ )
        {
            List<ZenmevelPoint> LocalPoints = allCookiePoints[idx];
            planetsInEachCookie.Add( new List<Planet>() );

            for ( int idxPoints = 0; idxPoints < LocalPoints.Count; idxPoints++ )
            {
                planetsInEachCookie[idx].Add( PlacePlanet( LocalPoints[idxPoints] ) );
                placedCount++;
            }

            Helper_MakeIntraClusterConnections( planetsInEachCookie[idx], clusterStyles[idx] );
        }

        //link cookies to one another, but only to ones that are nearly as close as the nearest one
        List<Pair<int, int>> cookieCenterConnections = new List<Pair<int, int>>();
        // Stack-to-stack joins use the cluster rule, but only among stacks whose centres lie
        // within 1.05 times this stack's nearest-neighbour distance. For example, a nearest
        // neighbour 200 away gives a limit of 210.
        for ( int i = 0; i < pairingStartingPoint.Count; i++ )
        {
            ZenmevelPoint thisClusterCenter = pairingStartingPoint[i];
            List<Planet> thesePlanets = planetsInEachCookie[i];
            int whichIsClosest = -1;
            int distToClosest = 0;
            int absClose = -1;
            int distToAbsClose = 0;
            int nearestDistance = -1;
            for ( int i2 = 0; i2 < pairingStartingPoint.Count; i2++ )
            {
                if ( i == i2 )
                    continue;
                int distance = Mat.DistanceBetweenPoints( thisClusterCenter, pairingStartingPoint[i2] );
                if ( nearestDistance == -1 || distance < nearestDistance )
                    nearestDistance = distance;
            }
            int maxLinkDistance = ( (FInt)nearestDistance * FInt.FromParts( 1, 50 ) ).IntValue;

            for ( int i2 = 0; i2 < pairingStartingPoint.Count; i2++ )
            { //second for loop to find the closest in general
                if ( i == i2 )
                    continue;
                if ( Helper_GetDoesPairListContainPairInEitherDirection( cookieCenterConnections, i, i2 ) )
                    continue;
                ZenmevelPoint otherClusterCenter = pairingStartingPoint[i2];
                List<Planet> otherPlanets = planetsInEachCookie[i2];

                int distance = Mat.DistanceBetweenPoints( thisClusterCenter, otherClusterCenter );
                if ( distance > maxLinkDistance )
                    continue;
                if ( whichIsClosest == -1 || distance < distToClosest )
                {
                    whichIsClosest = i2;
                    distToClosest = distance;
                }
                else if ( absClose == -1 || distance < distToAbsClose )
                {
                    absClose = i2;
                    distToAbsClose = distance;
                }
            }

            if ( Helper_GetNumberOfPairsInPairListInvolving( cookieCenterConnections, i ) < 3 && whichIsClosest != -1 &&
                ( Helper_GetNumberOfPairsInPairListInvolving( cookieCenterConnections, i ) < 2 ||
                Helper_GetNumberOfPairsInPairListInvolving( cookieCenterConnections, whichIsClosest ) < 3 ) )
            {
                Helper_ConnectPlanetLists( thesePlanets, planetsInEachCookie[whichIsClosest] );
                cookieCenterConnections.Add( Pair<int, int>.Create( i, whichIsClosest ) );
            }
            //add in the next closest
            if ( Helper_GetNumberOfPairsInPairListInvolving( cookieCenterConnections, i ) < 2 && absClose != -1 &&
                Helper_GetNumberOfPairsInPairListInvolving( cookieCenterConnections, absClose ) < 2 )
            {
                Helper_ConnectPlanetLists( thesePlanets, planetsInEachCookie[absClose] );
                cookieCenterConnections.Add( Pair<int, int>.Create( i, absClose ) );
            }
        }


        //array of planets at the ring
        List<Planet> ringPlanets = new List<Planet>();
        // Ring planets are spaced evenly from a random float start angle at radius 340 and linked
        // into a closed loop. With no ring planets there is no ring and no ring-to-stack lane.
        if ( maxFourPoints > 0 )
        {
            //plot the planets and link in the ring
            float startAngle = mapRandom.NextFloat( 1f, 359f );
            Planet startingRingPlanet = null;
            Planet endingRingPlanet = null;
            for ( int i = 0; i < maxFourPoints; i++ )
            {
                float currentAngle = ( 360f / maxFourPoints ) * i;
                currentAngle += startAngle;
                if ( currentAngle >= 360f )
                    currentAngle -= 360f;
                ZenmevelPoint calcedPoint = middleOfGalaxy;
                // Uses float trigonometry and rounding rather than FInt, unlike the other layouts.
                calcedPoint.X += UnityEngine.Mathf.RoundToInt( ringRadius * (float)System.Math.Cos( currentAngle * ( System.Math.PI / 180 ) ) );
                calcedPoint.Y += UnityEngine.Mathf.RoundToInt( ringRadius * (float)System.Math.Sin( currentAngle * ( System.Math.PI / 180 ) ) );

                Planet growTangent = PlacePlanet( calcedPoint );
                ringPlanets.Add( growTangent );
                if ( endingRingPlanet != null ) endingRingPlanet.AddLinkedPlanet( growTangent );
                if ( startingRingPlanet == null ) startingRingPlanet = growTangent;
                endingRingPlanet = growTangent;
            }
            if ( endingRingPlanet != null && startingRingPlanet != null ) endingRingPlanet.AddLinkedPlanet( startingRingPlanet ); //closeLoop
        }

        //each ring planet finds the cookie closest to it
        List<int> closestCookieIndexPerRingPlanet = new List<int>();
        // For each ring planet, finds the stack with the nearest member, by approximate distance.
        for ( int ringIdx = 0; ringIdx < ringPlanets.Count; ringIdx++ )
        {
            Planet ringPlanet = ringPlanets[ringIdx];
            int bestCookieDist = -1;
            int bestCookieIndex = -1;
            for ( int cookieIdx = 0; cookieIdx < planetsInEachCookie.Count; cookieIdx++ )
            {
                List<Planet> cookie = planetsInEachCookie[cookieIdx];
                int cookieDist = -1;
                for ( int planetIdx = 0; planetIdx < cookie.Count; planetIdx++ )
                {
                    int dist = Mat.ApproxDistanceBetweenPointsFast( ringPlanet.GalaxyLocationOriginalCenter, cookie[planetIdx].GalaxyLocationOriginalCenter, -1 );
                    if ( cookieDist == -1 || cookieDist > dist )
                        cookieDist = dist;
                }
                if ( bestCookieIndex == -1 || bestCookieDist > cookieDist )
                {
                    bestCookieDist = cookieDist;
                    bestCookieIndex = cookieIdx;
                }
            }
            closestCookieIndexPerRingPlanet.Add( bestCookieIndex );
        }

        //each cookie finds the ring planet closest to it
        List<int> closestRingPlanetIndexPerCookie = new List<int>();
        // For each stack, finds the ring planet nearest to any of its members.
        for ( int cookieIdx = 0; cookieIdx < planetsInEachCookie.Count; cookieIdx++ )
        {
            List<Planet> cookie = planetsInEachCookie[cookieIdx];
            int bestRingDist = -1;
            int bestRingIndex = -1;
            for ( int ringIdx = 0; ringIdx < ringPlanets.Count; ringIdx++ )
            {
                Planet ringPlanet = ringPlanets[ringIdx];
                int ringDist = -1;
                for ( int planetIdx = 0; planetIdx < cookie.Count; planetIdx++ )
                {
                    int dist = Mat.ApproxDistanceBetweenPointsFast( ringPlanet.GalaxyLocationOriginalCenter, cookie[planetIdx].GalaxyLocationOriginalCenter, -1 );
                    if ( ringDist == -1 || ringDist > dist )
                        ringDist = dist;
                }
                if ( bestRingIndex == -1 || bestRingDist > ringDist )
                {
                    bestRingDist = ringDist;
                    bestRingIndex = ringIdx;
                }
            }
            closestRingPlanetIndexPerCookie.Add( bestRingIndex );
        }

        //only where a ring planet and a cookie pick each other do we link them, via the closest planet in the cookie
        for ( int ringIdx = 0; ringIdx < ringPlanets.Count; ringIdx++ )
        {
            Planet ringPlanet = ringPlanets[ringIdx];
            int cookieIdx = closestCookieIndexPerRingPlanet[ringIdx];
            // Only mutual choices are linked. Each stack gets at most one ring lane, and a stack
            // whose chosen ring planet picked another stack gets none.
            if ( closestRingPlanetIndexPerCookie[cookieIdx] != ringIdx )
                continue;

            List<Planet> cookie = planetsInEachCookie[cookieIdx];
            Planet closestConnectedPlanet = null;
            int closestDist = -1;
            for ( int planetIdx = 0; planetIdx < cookie.Count; planetIdx++ )
            {
                Planet otherPlanetInCookie = cookie[planetIdx];
                int dist = Mat.ApproxDistanceBetweenPointsFast( ringPlanet.GalaxyLocationOriginalCenter, otherPlanetInCookie.GalaxyLocationOriginalCenter, -1 );
                if ( closestConnectedPlanet == null || closestDist > dist )
                {
                    closestConnectedPlanet = otherPlanetInCookie;
                    closestDist = dist;
                }
            }
            // The lane goes to the stack member nearest this ring planet.
            ringPlanet.AddLinkedPlanet( closestConnectedPlanet );
        }

        return true;
    }

    /// <summary>
    /// A hexagonal grid centred at (512, 383). The ring count comes from maxCellsByRingCount. Rows
    /// are laid out so that each row away from the middle has one cell fewer and starts half a
    /// spacing further in. Random cells are removed until the planet count fits, and the remaining
    /// cells are linked to their hexagonal neighbours. A final pass joins any pieces the removals
    /// cut off.
    /// </summary>
    private void RenderMethodHoneycomb()
    {
        //honeycombs are described by 'rings'
        //center is one planet in center
        //ring 1 is six planets
        //ring 2 is 12 planets
        //ring 3 is 18 planets
        //etc

        int countOfRings = 0;
        int capacityOfRings = 0;
        // Finds the smallest ring count whose capacity holds the planets. If none does, the loop
        // runs to the end of the table with 8 rings and a capacity of 127.
        for ( ; countOfRings < maxCellsByRingCount.Length; countOfRings++ )
        {
            capacityOfRings = maxCellsByRingCount[countOfRings];
            if ( capacityOfRings >= NumberOfPlanets )
                break;
        }
        // Little spare room makes an extra ring more likely: under 10% spare it is added 1 time in
        // 2, under 20% 1 in 3, under 30% 1 in 4. Example: 30 planets fit in 4 rings (37 cells),
        // and 7 / 30 is 23% spare, so 5 rings come up one time in four.
        int capacityOverflow = capacityOfRings - NumberOfPlanets;
        FInt overflowPct = (FInt)capacityOverflow / (FInt)NumberOfPlanets;
        if ( overflowPct < FInt.FromParts( 0, 100 ) )
        {//randomly prefer more planets
            if ( mapRandom.Next( 0, 2 ) == 0 )
                countOfRings++;
        }
        else if ( overflowPct < FInt.FromParts( 0, 200 ) )
        {
            if ( mapRandom.Next( 0, 3 ) == 0 )
                countOfRings++;
        }
        else if ( overflowPct < FInt.FromParts( 0, 300 ) )
        {
            if ( mapRandom.Next( 0, 4 ) == 0 )
                countOfRings++;
        }

        if ( countOfRings > 8 ) countOfRings = 8;
        int squareIndex;
        // Rows = 2 * rings - 1. For 4 rings: 7 rows and spacing 686 / 7 = 98, with a middle row of
        // 7 cells from x 218 to 806 at y 383.
        int row1to0 = countOfRings * 2 - 1;
        int rowCount = row1to0;
        ZenmevelPoint[][] cellsToMake = new ZenmevelPoint[row1to0][];

        int spacing = 40;
        if ( rowCount > 0 )
            spacing = 686 / row1to0;
        if ( spacing < 40 ) spacing = 40;

        int verticalMidline = 383;
        int maxWidthOfTheMiddleRow = spacing * ( rowCount - 1 );
        int horizontalMidline = 512;
        int centeredYLeftmostX = horizontalMidline - maxWidthOfTheMiddleRow / 2;
        int middleRow = countOfRings - 1;
        cellsToMake[middleRow] = Helper_GetHexagonalCoordinatesForRow( rowCount, verticalMidline, spacing, centeredYLeftmostX );
        squareIndex = verticalMidline;
        rowCount = row1to0;
        FInt distanceFromCenter = Mat.Zero;
        //rows below the middle one
        for ( int i = middleRow + 1; i < cellsToMake.Length; i++ )
        {
            rowCount--;
            squareIndex += spacing;
            distanceFromCenter += FInt.FromParts( 0, 500 ); //半宽的跨度
            // Each row away from the middle has one cell fewer and starts half a spacing further
            // right. In the 4-ring case, the row just below the middle has 6 cells from x 267 at y
            // 481.
            cellsToMake[i] = Helper_GetHexagonalCoordinatesForRow( rowCount, squareIndex, spacing, centeredYLeftmostX + ( distanceFromCenter * spacing ).IntValue );
        }
        squareIndex = verticalMidline;
        rowCount = row1to0;
        distanceFromCenter = Mat.Zero;
        //rows above the middle one
        for ( int i = middleRow - 1; i >= 0; i-- )
        {
            rowCount--;

            squareIndex -= spacing;
            distanceFromCenter += FInt.FromParts( 0, 500 );
            cellsToMake[i] = Helper_GetHexagonalCoordinatesForRow( rowCount, squareIndex, spacing, centeredYLeftmostX + ( distanceFromCenter * spacing ).IntValue );
        }


        //randomly eliminate excess cells
        int currentlyUsed = 0;
        for ( int i = 0; i < cellsToMake.Length; i++ )
            currentlyUsed += cellsToMake[i].Length;

        // Cells are removed at random until the count matches, each marked as (0, 0). No laid-out
        // cell falls at (0, 0), so the marker is unambiguous, and a draw that hits a marked cell
        // just retries.
        while ( currentlyUsed > NumberOfPlanets )
        {
            int row = mapRandom.Next( 0, cellsToMake.Length );
            ZenmevelPoint[] currentRow = cellsToMake[row];
            int col = mapRandom.Next( 0, currentRow.Length );
            ZenmevelPoint cell = currentRow[col];
            if ( ( cell.X == 0 ) && ( cell.Y == 0 ) ) continue; //we already are 0'd out here
            //zero it out to mean 'don't make'
            currentRow[col] = ZenmevelPoint.ZeroZeroInstance;
            currentlyUsed--;
        }

        //then create the planets, ignoring all of the zeroed out cells
        Planet[][] planetsCreated = new Planet[row1to0][];
        // planetsCreated keeps null wherever a cell was removed, and the linking below checks for
        // it.
        for ( int i = 0; i < cellsToMake.Length; i++ )
        {
            ZenmevelPoint[] currentRow = cellsToMake[i];
            planetsCreated[i] = new Planet[currentRow.Length];
            for ( int j = 0; j < currentRow.Length; j++ )
            {
                ZenmevelPoint cell = currentRow[j];
                if ( ( cell.X == 0 ) && ( cell.Y == 0 ) ) continue; //don't create 0'd out cells

                planetsCreated[i][j] = PlacePlanet( cell );
            }
        }

        //then link them in a gridlike fashion, noting where they may be blank
        for ( int y = 0; y < planetsCreated.Length; y++ )
        {
            Planet[] row = planetsCreated[y];
            for ( int x = 0; x < row.Length; x++ )
            {
                Planet choose = row[x];
                if ( choose == null ) continue;

                //right link
                if ( x + 1 < row.Length )
                {
                    Planet toRightOne = row[x + 1];
                    if ( toRightOne != null ) choose.AddLinkedPlanet( toRightOne );
                }

                // Hex neighbours are the cell to the right, the cell straight down, and down-right
                // in the upper half or down-left from the middle row down, matching how the rows
                // shift. Example in the 4-ring case: the row above the middle starts at x 267, so
                // its cell x sits between middle cells x and x+1.
                if ( y + 1 < planetsCreated.Length )
                {
                    Planet[] nextRow = planetsCreated[y + 1];
                    //direct down always exists
                    if ( x < nextRow.Length )
                    {
                        Planet toDownOne = nextRow[x];
                        if ( toDownOne != null ) choose.AddLinkedPlanet( toDownOne );
                    }

                    if ( y < countOfRings - 1 ) //upper half
                    {
                        if ( x + 1 < nextRow.Length )
                        {
                            Planet toDownAndRightOne = nextRow[x + 1];
                            if ( toDownAndRightOne != null ) choose.AddLinkedPlanet( toDownAndRightOne );
                        }
                    }
                    else //lower half
                    {
                        if ( x > 0 && x - 1 < nextRow.Length )
                        {
                            Planet toDownAndLeftOne = nextRow[x - 1];
                            if ( toDownAndLeftOne != null ) choose.AddLinkedPlanet( toDownAndLeftOne );
                        }
                    }
                }

            }
        }

        //now if necessary, patch things up.
        Planet anchor = Game.Instance.planets[0];
        // Reconnection after the removals. A breadth-first sweep from the first planet in the list
        // collects everything reachable. If anything is left over, the closest pair between
        // reached and unreached planets is linked and the sweep reruns, until nothing is left.
        List<Planet> listA = new List<Planet>();
        List<Planet> listB = new List<Planet>();

        //keep going until we have everything in one huge list
        bool triggerAnotherLoop = true;
        while ( triggerAnotherLoop )
        {
            triggerAnotherLoop = false;
            listA.Clear();
            listB.Clear();
            listA.AddRange( Game.Instance.planets );
            listB.Add( anchor );
            listA.Remove( anchor );

            //find the flow thru
            for ( int i = 0; i < listB.Count; i++ )
            {
                Planet routingPlanet = listB[i];
                for ( int j = 0; j < routingPlanet.LinkedPlanets.Count; j++ )
                {
                    Planet nextRoutingPlanet = routingPlanet.LinkedPlanets[j];
                    if ( listB.Contains( nextRoutingPlanet ) ) continue;
                    listB.Add( nextRoutingPlanet );
                    listA.Remove( nextRoutingPlanet );
                }
            }
            //if theres anything in the A list, that means something was missed, so connect the two lists and then re-run the find the flow thru
            if ( listA.Count > 0 )
            {
                triggerAnotherLoop = true;
                Helper_ConnectPlanetLists( listB, listA );
            }
        }
    }

    /// <summary>
    /// Builds one row: CellCount points at height RowHeight, starting at StartingX and
    /// DistanceBetweenPoints apart.
    /// </summary>
    private ZenmevelPoint[] Helper_GetHexagonalCoordinatesForRow( int CellCount, int RowHeight, int DistanceBetweenPoints, int StartingX )
    {
        ZenmevelPoint[] points = new ZenmevelPoint[CellCount];
        int currentX = StartingX;
        for ( int i = 0; i < CellCount; i++ )
        {
            points[i] = ZenmevelPoint.Create( currentX, RowHeight );
            currentX += DistanceBetweenPoints;
        }
        return points;
    }

    /// <summary>
    /// Scatters obstacles before an EXP1 layout: up to two black holes, one asteroid belt and four
    /// interstellar gas clouds. Each round rolls which type to try, and a type is tried only while
    /// its limit allows. A round where no type is chosen counts as a miss, and 200 misses in a row
    /// end the pass, which is how it finishes once the limits are reached. More than 1000
    /// rejections in a row also end it. Each obstacle placed raises NumberOfPlanets.
    /// </summary>
    private void PreRenderObstacles()
    {
        bool checkCase1 = false;
        bool checkCase2 = false;
        bool checkCase3 = false;
        int checkCase1Count = 0;
        int checkCase2Count = 0;
        int checkCase3Count = 0;
        int oreBugs = 0;
        while ( true )
        {
            hadHit = false;

            imageTypeAddendum = 1;
            // A roll succeeds when a draw from 0 to NumberOfPlanets is at most 9, 18 or 56, so
            // each roll succeeds less often on bigger maps. With 100 planets the black-hole roll
            // succeeds about one time in ten.
            checkCase1 = checkCase1Count <= 1 && !( mapRandom.Next( 0, NumberOfPlanets ) > 9 );
            checkCase2 = !checkCase1 && checkCase2Count == 0 && !( mapRandom.Next( 0, NumberOfPlanets ) > 18 );
            checkCase3 = !checkCase1 && !checkCase2 && checkCase3Count <= 3 && !( mapRandom.Next( 0, NumberOfPlanets ) > 56 );
            extraOffset = checkCase1 ? 70 : checkCase2 ? 190 : checkCase3 ? 40 : 0;
            if ( checkCase1 )
            {
                pType = PlanetType.BlackHole;
                checkCase1Count++;
            }
            else if ( checkCase2 )
            {
                pType = PlanetType.AsteroidBelt;
                imageTypeAddendum = mapRandom.Next( 1, 9 );
                checkCase2Count++;
            }
            else if ( checkCase3 )
            {
                pType = PlanetType.InterstellarGas;
                imageTypeAddendum = mapRandom.Next( 1, 2 );
                checkCase3Count++;
            }
            else
            {
                oreBugs++;
                if ( oreBugs > 200 ) return;
                continue;
            }
            oreBugs = 0;
            randPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );

            // The candidate is drawn over the whole area and then clamped inward by the margin, so
            // with large margins many candidates land on the clamped border lines.
            if ( randPoint.X < 40 + extraOffset ) randPoint.X = 40 + extraOffset;
            if ( randPoint.X > GALAXY_MAP_MAX_X_BASE_COORDINATE - extraOffset ) randPoint.X = GALAXY_MAP_MAX_X_BASE_COORDINATE - extraOffset;
            if ( randPoint.Y < 40 + extraOffset ) randPoint.Y = 40 + extraOffset;
            if ( randPoint.Y > GALAXY_MAP_MAX_Y_BASE_COORDINATE - extraOffset ) randPoint.Y = GALAXY_MAP_MAX_Y_BASE_COORDINATE - extraOffset;

            if ( !hadHit )
            {
                distanceBetween = 0;
                minDistanceBetween = 1000000;

                int id;
                foreach ( Planet p in planets )
                {
                    id = p.GalaxyPlacementRadius + ( checkCase1 ? 120 : checkCase2 ? 80 : checkCase3 ? 30 : 24 );
                    distanceBetween = Mat.ApproxDistanceBetweenPointsFast( randPoint, p.GalaxyLocationOriginalCenter, id );
                    if ( distanceBetween < id )
                    {
                        hadHit = true;
                        hitCount++;
                        break;
                    }
                }
            }
            if ( hadHit )
            {
                if ( hitCount > 1000 )
                {
                    return;
                }
            }
            else
            {
                p = Game.Instance.AddPlanet( planetNumber, randPoint.X, randPoint.Y, pType, imageTypeAddendum );
                mapRandom.Next( 0, 360 );
                lastPoint = randPoint;

                planetNumber++;
                hitCount = 0;

                obstacles.Add( p );
                NumberOfPlanets++;
            }
        }
    }

    private void RenderMethodOriginal()
    {
        //original map gen style for the first several maps
        //don't change this - it's locked in place after a major release of the game has occured!

        int branchesToSpare = 0;
        bool doBranch = false;
        bool checkCase1 = false;
        bool checkCase2 = false;
        bool checkCase3 = false;
        int checkCase1Count = 0;
        int checkCase2Count = 0;
        int checkCase3Count = 0;

        while ( planetNumber < NumberOfPlanets )
        {
            int checkDist;
            if ( doBranch )
            {
                FInt directionIdx = mapRandom.Next( 0, 360 );
                int containAndShift = ( 48 * Mat.Cos( Mat.PI * directionIdx / 180 ) ).IntValue;
                int yOffset = ( 48 * Mat.Sin( Mat.PI * directionIdx / 180 ) ).IntValue;
                randPoint = ZenmevelPoint.Create( lastPoint.X + containAndShift, lastPoint.Y + yOffset );
            }
            else
                randPoint = ZenmevelPoint.Create( mapRandom.Next( 40, GALAXY_MAP_MAX_X_BASE_COORDINATE ), mapRandom.Next( 40, GALAXY_MAP_MAX_Y_BASE_COORDINATE ) );

            hadHit = false;

            imageTypeAddendum = 1;
            checkCase1 = checkCase1Count <= 1 && !( mapRandom.Next( 0, NumberOfPlanets ) > 9 );
            checkCase2 = !checkCase1 && checkCase2Count == 0 && !( mapRandom.Next( 0, NumberOfPlanets ) > 18 );
            checkCase3 = !checkCase1 && !checkCase2 && checkCase3Count <= 3 && !( mapRandom.Next( 0, NumberOfPlanets ) > 56 );
            extraOffset = checkCase1 ? 70 : checkCase2 ? 190 : checkCase3 ? 40 : 0; //70,190,40

            randPoint = ConstrainPlanetLocationToMapArea( randPoint, extraOffset );

            //for more cohesive link targeting, reset outselves each time
            shortestDistPlanet = null;
            shortestDistPlanet2 = null;
            shortestDistPlanet3 = null;

            if ( !hadHit )
            {
                distanceBetween = 0;
                minDistanceBetween = 1000000;
                foreach ( Planet p in planets )
                {
                    checkDist = p.GalaxyPlacementRadius + ( checkCase1 ? 120 : checkCase2 ? 80 : checkCase3 ? 30 : 24 );
                    distanceBetween = Mat.ApproxDistanceBetweenPointsFast( randPoint, p.GalaxyLocationOriginalCenter, checkDist );
                    if ( distanceBetween < checkDist )
                    {
                        hadHit = true;
                        hitCount++;
                        break;
                    }

                    if ( distanceBetween < minDistanceBetween && !p.IsObstacle && p.LinkedPlanets.Count < maxPlanetLinks )
                    {
                        minDistanceBetween = distanceBetween;
                        shortestDistPlanet3 = shortestDistPlanet2;
                        shortestDistPlanet2 = shortestDistPlanet;
                        shortestDistPlanet = p;
                    }
                }
            }
            if ( hadHit )
            {
                if ( doBranch )
                {
                    if ( hitCount > 1000 ) doBranch = false;
                }
                else
                {
                    if ( hitCount > 100000 )
                    {
                        break;
                    }
                }
            }
            else //create
            {
                if ( checkCase1 )
                {
                    pType = PlanetType.BlackHole;
                    checkCase1Count++;
                }
                else if ( checkCase2 )
                {
                    pType = PlanetType.AsteroidBelt;
                    imageTypeAddendum = mapRandom.Next( 1, 9 );
                    checkCase2Count++;
                }
                else if ( checkCase3 )
                {
                    pType = PlanetType.InterstellarGas;
                    imageTypeAddendum = mapRandom.Next( 1, 2 );
                    checkCase3Count++;
                }
                else
                {
                    pType = PlanetType.BlackHole;
                    while ( pType == PlanetType.BlackHole || pType == PlanetType.AsteroidBelt || pType == PlanetType.InterstellarGas ) pType = (PlanetType)mapRandom.Next( 1, 17 );
                }

                p = Game.Instance.AddPlanet( planetNumber, randPoint.X, randPoint.Y, pType, imageTypeAddendum );
                if ( !p.IsObstacle ) mapRandom.Next( 0, 360 );

                lastPoint = randPoint;

                planetNumber++;
                branchesToSpare--;
                hitCount = 0;

                if ( branchesToSpare <= 0 )
                {
                    doBranch = mapRandom.Next( 0, 100 ) <= 30;
                    branchesToSpare = mapRandom.Next( 1, 16 );
                }

                if ( p.IsObstacle )
                {
                    obstacles.Add( p );
                    NumberOfPlanets++;
                }
                else if ( Style == MapStyle.Realistic || Style == MapStyle.Realistic_Hubs )
                {
                    if ( shortestDistPlanet != null ) p.AddLinkedPlanet( shortestDistPlanet );
                    if ( shortestDistPlanet2 != null && mapRandom.Next( 0, 1 ) > 0 ) p.AddLinkedPlanet( shortestDistPlanet2 );
                    if ( shortestDistPlanet3 != null && mapRandom.Next( 0, 2 ) > 0 ) p.AddLinkedPlanet( shortestDistPlanet3 );
                }
            }
        }
        //link up some of the shortest things possible
        if (Style == MapStyle.Simple || Style == MapStyle.Simple_Hubs || Style == MapStyle.Realistic_Hubs )
        {
            List<Planet> clonedPlanets = new List<Planet>();
            foreach (Planet p in planets)
                clonedPlanets.Add(p);

            foreach (Planet p in planets)
            {
                if ( Style == MapStyle.Simple )
                {
                    if ( p.LinkedPlanets.Count >= 5 )
                        continue;
                }
                else
                {
                    if ( p.LinkedPlanets.Count >= 8 )
                        continue;
                }

                foreach ( Planet cp in clonedPlanets )
                {
                    if ( cp == p )
                        continue;

                    cp.WorkingInt = Mat.ApproxDistanceBetweenPointsFast( p.GalaxyLocationOriginalCenter, cp.GalaxyLocationOriginalCenter );
                }
                clonedPlanets.Sort( delegate ( Planet p1, Planet p2 )
                {
                    return p1.WorkingInt.CompareTo( p2.WorkingInt );
                } );
                int pIndex = 0;
                foreach ( Planet cp in clonedPlanets )
                {
                    pIndex++;
                    if (Style == MapStyle.Simple)
                    {
                        if (pIndex > 4 || p.LinkedPlanets.Count >= 5)
                            break;
                    }
                    else
                    {
                        if (pIndex > 8 ||  p.LinkedPlanets.Count >= 8)
                            break;
                    }
                    if ( cp.WorkingInt > 100 ) break; //never go off too far
                    p.AddLinkedPlanet(cp);
                }
            }
        }
    }

    public static ZenmevelPoint ConstrainPlanetLocationToMapArea( ZenmevelPoint PlanetLocation, int AdditionalSpaceNeeded )
    {
        if ( PlanetLocation.X < 40 + AdditionalSpaceNeeded ) PlanetLocation.X = 40 + AdditionalSpaceNeeded;
        if ( PlanetLocation.X > GALAXY_MAP_MAX_X_BASE_COORDINATE - AdditionalSpaceNeeded ) PlanetLocation.X = GALAXY_MAP_MAX_X_BASE_COORDINATE - AdditionalSpaceNeeded;
        if ( PlanetLocation.Y < 40 + AdditionalSpaceNeeded ) PlanetLocation.Y = 40 + AdditionalSpaceNeeded;
        if ( PlanetLocation.Y > GALAXY_MAP_MAX_Y_BASE_COORDINATE - AdditionalSpaceNeeded ) PlanetLocation.Y = GALAXY_MAP_MAX_Y_BASE_COORDINATE - AdditionalSpaceNeeded;
        return PlanetLocation;
    }

    public static ZenmevelPoint GetGalacticCenter()
    {
        ZenmevelPoint center = ZenmevelPoint.ZeroZeroInstance;
        center.X = 40;
        center.X += ( GALAXY_MAP_MAX_X_BASE_COORDINATE - 40 ) / 2;
        center.Y = 40;
        center.Y += ( GALAXY_MAP_MAX_Y_BASE_COORDINATE - 40 ) / 2;
        return center;
    }

    public static void FindDistancesFromOtherPlanetsNeutral( params Planet[] StartingPlanets )
    {
        List<Planet> planets = Game.Instance.planets;
        foreach (Planet p in planets) { p.DistanceFromOtherPlanet = -1; p.HasFriendlyPathToOtherPlanet = false; }
        foreach (Planet sp in StartingPlanets) { sp.DistanceFromOtherPlanet = 0; sp.HasFriendlyPathToOtherPlanet = true; }

        int newDegree = 0;
        int foundNew = 1;
        int targetDistance ;
        newDegree = 0;
        foundNew = 1;

        targetDistance = newDegree + 3;

        newDegree = 0;
        foundNew = 1;
        //find distance by link, distance starts at zero at this point
        while ( foundNew > 0 || newDegree < targetDistance )
        {
            newDegree++;
            foundNew = 0;

            foreach ( Planet p in planets )
            {
                if ( p.IsObstacle )
                    continue;
                if ( p.DistanceFromOtherPlanet != newDegree - 1 )
                    continue;
                foreach ( Planet linked in p.LinkedPlanets )
                {
                    if ( linked.DistanceFromOtherPlanet >= 0 )
                        continue;
                    linked.DistanceFromOtherPlanet = newDegree;
                    foundNew++;
                }
            }
        }
    }

    public static void FindDistancesFromNonAIPlanetsSim()
    {
        List<Planet> planets = Game.Instance.planets;

        foreach ( Planet p in planets )
        {
            if ( p.ControllingPlayer < 8 )
            {
                p.DistanceFromOtherPlanet = 0;
                p.HasFriendlyPathToOtherPlanet = true;
            }
            else
            {
                p.DistanceFromOtherPlanet = -1;
                p.HasFriendlyPathToOtherPlanet = false;
            }
        }

        int newDegree = 0;
        int foundNew = 1;
        int targetDistance;

        targetDistance = newDegree + 3;

        newDegree = 0;
        foundNew = 1;
        while (foundNew > 0 || newDegree < targetDistance)
        {
            newDegree++;
            foundNew = 0;

            foreach (Planet p in planets)
            {
                if (p.IsObstacle)
                    continue;
                if (p.DistanceFromOtherPlanet != newDegree - 1)
                    continue;

                foreach (Planet linked in p.LinkedPlanets)
                {
                    if (linked.DistanceFromOtherPlanet >= 0)
                        continue;
                    linked.DistanceFromOtherPlanet = newDegree;
                    foundNew++;
                }
            }
        }
    }

    public static void FindDistancesFromOtherPlanetsSimOrNonSim( int PlayerToCheckFriendlinessFor, bool PreferFriendliness, bool IgnoreAvoidControls, bool RequireVisibility, params Planet[] StartingPlanets )
    {
        if ( ( RequireVisibility ) && ( PlayerToCheckFriendlinessFor >= 8 ) ) RequireVisibility = false;
        Player PlayerToCheckFriendlinessForAsActualPlayer;
        if ( ( PlayerToCheckFriendlinessFor < 0 ) || ( PlayerToCheckFriendlinessFor >= Game.Instance.players.Length ) )
            PlayerToCheckFriendlinessForAsActualPlayer = null;
        else PlayerToCheckFriendlinessForAsActualPlayer = Game.Instance.players[PlayerToCheckFriendlinessFor];

        List<Planet> planets = Game.Instance.planets;
        foreach ( Planet p in planets )
        {
            p.DistanceFromOtherPlanet = -1;
            p.HasFriendlyPathToOtherPlanet = false;
        }
        foreach ( Planet sp in StartingPlanets )
        {
            sp.DistanceFromOtherPlanet = 0;
            sp.HasFriendlyPathToOtherPlanet = true;
        }

        int newDegree = 0;
        int foundNew = 1;
        //find distance by link, distance starts at zero at this point
        while (foundNew > 0 )
        {
            newDegree++;
            foundNew = 0;
            foreach (Planet p in planets)
            {
                if (p.IsObstacle)
                    continue;
                if (RequireVisibility)
                {
                    if (!p.KnownToHumans())
                        continue; //removeable but it's an optimization lol
                }
                if (PreferFriendliness && (p.ControllingPlayer > 0 && !Player.AreSameTeam(p.ControllingPlayer, PlayerToCheckFriendlinessFor)))
                    continue;
                if (!IgnoreAvoidControls)
                {
                    if (!Configuration.ArrayContains(StartingPlanets, p))
                    {
                        if (PlayerToCheckFriendlinessForAsActualPlayer != null && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings.ContainsKey(p.PlanetNumber) && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings[p.PlanetNumber].AvoidThisPlanetDuringAutoPathing)
                        {
                            continue;
                        }
                    }
                }

                if (p.DistanceFromOtherPlanet != newDegree - 1)
                    continue;

                foreach (Planet linked in p.LinkedPlanets)
                {
                    if (RequireVisibility)
                    {
                        if (!linked.KnownToHumans())
                            continue;
                    }
                    if (PreferFriendliness && (linked.ControllingPlayer > 0 && !Player.AreSameTeam(linked.ControllingPlayer, PlayerToCheckFriendlinessFor)))
                        continue;

                    if (!IgnoreAvoidControls)
                    {
                        if (!Configuration.ArrayContains( StartingPlanets, linked ) )
                        {
                            if ( PlayerToCheckFriendlinessForAsActualPlayer != null && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings.ContainsKey( linked.PlanetNumber ) && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings[linked.PlanetNumber].AvoidThisPlanetDuringAutoPathing )
                            {
                                continue;
                            }
                        }
                    }

                    if (linked.DistanceFromOtherPlanet < 0)
                    {
                        linked.DistanceFromOtherPlanet = newDegree;
                        linked.HasFriendlyPathToOtherPlanet = true;
                        foundNew++;
                    }
                }
            }
        }

        int targetDistance = newDegree + 3;
        newDegree = 0;
        foundNew = 1;
        while ( foundNew > 0 || newDegree < targetDistance )
        {
            newDegree++;
            foundNew = 0;

            foreach ( Planet p in planets )
            {
                if ( p.IsObstacle )
                    continue;
                if ( RequireVisibility )
                {
                    if ( !p.KnownToHumans() )
                        continue; //removeable but it's an optimization lol
                }
                if ( !IgnoreAvoidControls )
                {
                    if ( !Configuration.ArrayContains( StartingPlanets, p ) )
                    {
                        if ( PlayerToCheckFriendlinessForAsActualPlayer != null && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings.ContainsKey( p.PlanetNumber ) && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings[p.PlanetNumber].AvoidThisPlanetDuringAutoPathing )
                        {
                            continue;
                        }
                    }
                }

                if ( p.DistanceFromOtherPlanet != newDegree - 1 )
                    continue;

                foreach ( Planet linked in p.LinkedPlanets )
                {
                    if ( RequireVisibility )
                    {
                        if ( !linked.KnownToHumans() )
                            continue;
                    }
                    if ( !IgnoreAvoidControls )
                    {
                        if (!Configuration.ArrayContains( StartingPlanets, linked ))
                        {
                            if ( PlayerToCheckFriendlinessForAsActualPlayer != null && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings.ContainsKey( linked.PlanetNumber ) && PlayerToCheckFriendlinessForAsActualPlayer.PerPlanetSettings[linked.PlanetNumber].AvoidThisPlanetDuringAutoPathing )
                            {
                                continue;
                            }
                        }
                    }

                    if ( linked.DistanceFromOtherPlanet < 0 )
                    {
                        linked.DistanceFromOtherPlanet = newDegree;
                        foundNew++;
                    }
                }
            }
        }
    }

    public static void FindDistancesFromFirstPlanet( Planet StartingPlanet )
    {
        if ( StartingPlanet == null )
            return;

        List<Planet> planets = Game.Instance.planets;
        foreach ( Planet p in planets ) p.DistanceFromFirstPlanet = -1;
        StartingPlanet.DistanceFromFirstPlanet = 0;

        int newDegree = 0;
        int foundNew = 1;
        //find distance by link, distance starts at zero at this point
        while ( foundNew > 0 )
        {
            newDegree++;
            foundNew = 0;

            foreach ( Planet p in planets )
            {
                if ( p.IsObstacle )
                    continue;
                if ( p.DistanceFromFirstPlanet != newDegree - 1 )
                    continue;
                foreach ( Planet linked in p.LinkedPlanets )
                {
                    if ( linked.DistanceFromFirstPlanet >= 0 )
                        continue;
                    linked.DistanceFromFirstPlanet = newDegree;
                    foundNew++;
                }
            }
        }
    }

    public static void EnsureAllPlanetsConnectedTo( List<Planet> Obstacles, Planet ConnectedTo, MapStyle Style, bool ForceLink, bool Recalculate )
    {
        List<Planet> planets = Game.Instance.planets;

        FindDistancesFromFirstPlanet( ConnectedTo );

        bool hadHit = false;
        foreach ( Planet p in planets )
        {
            if ( ( p.DistanceFromFirstPlanet >= 0 ) || ( p.IsObstacle ) )
                continue;

            //get the closest already-connected planet
            Planet shortestLineMatch = null;
            if ( Style == MapStyle.Realistic || Style == MapStyle.Realistic_Hubs )
            {
                foreach ( Planet p2 in planets )
                {
                    if ( p2.IsObstacle || ( p2.DistanceFromFirstPlanet < 0 ) || ( p2 == p ) )
                        continue;

                    p2.WorkingInt = Mat.ApproxDistanceBetweenPointsFast( p.GalaxyLocationOriginalCenter, p2.GalaxyLocationOriginalCenter );

                    if ( ( shortestLineMatch == null ) || ( shortestLineMatch.WorkingInt > p2.WorkingInt ) )
                    {
                        hadHit = false;
                        foreach ( Planet p3 in planets )
                        {
                            if ( ( p3 == p ) || ( p3 == p2 ) )
                                continue;
                            if ( Mat.LineIntersectsCircle( p2.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, p3.GalaxyLocationOriginalCenter, p3.GalaxyBlockingRadius ) )
                            {
                                hadHit = true;
                                break;
                            }
                        }
                        if ( !hadHit ) shortestLineMatch = p2;
                    }
                }
            }
            else
            {
                if ( Style == MapStyle.Simple || Style == MapStyle.Simple_Hubs || Style == MapStyle.EXP1_Spokes || Style == MapStyle.EXP1_Tree )
                {
                    FindDistancesFromFirstPlanet( ConnectedTo );

                    if ( p.DistanceFromFirstPlanet >= 0 ) continue;

                    foreach ( Planet p2 in planets )
                    {
                        if ( p2.IsObstacle || ( p2.DistanceFromFirstPlanet < 0 ) || ( p2 == p ) )
                            continue;

                        if ( ( shortestLineMatch == null ) || ( shortestLineMatch.LinkedPlanets.Count > p2.LinkedPlanets.Count ) )
                        {
                            hadHit = false;
                            foreach ( Planet p3 in planets )
                            {
                                if ( ( p3 == p ) || ( p3 == p2 ) )
                                    continue;
                                if ( Mat.LineIntersectsCircle( p2.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter, p3.GalaxyLocationOriginalCenter, p3.GalaxyBlockingRadius ) )
                                {
                                    hadHit = true;
                                    break;
                                }
                            }
                            if ( !hadHit ) shortestLineMatch = p2;
                        }
                    }
                }
            }

            if ( ( shortestLineMatch == null ) && ForceLink )
            {
                foreach ( Planet p2 in planets )
                {
                    if ( p2.IsObstacle || ( p2.DistanceFromFirstPlanet < 0 ) || ( p2 == p ) )
                        continue;

                    if ( ( shortestLineMatch == null ) || ( shortestLineMatch.LinkedPlanets.Count > p2.LinkedPlanets.Count ) ) shortestLineMatch = p2;
                }
            }

            if ( shortestLineMatch != null )
            {
                shortestLineMatch.AddLinkedPlanet( p );
                if ( Recalculate )
                    FindDistancesFromFirstPlanet( ConnectedTo );
                else p.DistanceFromFirstPlanet = shortestLineMatch.DistanceFromFirstPlanet + 1;
            }
            else
                p.DistanceFromFirstPlanet = -1;
        }
    }

    public void SeedNomadPlanet( Planet NeighborToNomad, MersenneTwister Random, int NumberOfNomadsAlreadySeeded )
    {
        FInt angleToUse = Mat.Zero;
        ZenmevelPoint pointToUpperRightOf = ZenmevelPoint.ZeroZeroInstance;
        bool worthModeSanitationIssue = true;
        int modeSanitation = 0;
        bool modeSanitationAM = false;
        int modeSanitationAMListPay = 0;
        while ( worthModeSanitationIssue )
        {
            if (!modeSanitationAM)
                angleToUse = Random.Next(1, 359);//分配随机角度
            FInt objSenseSpartans = angleToUse + modeSanitationAMListPay;
            if ( objSenseSpartans > 360 )
                objSenseSpartans -= 360;
            int distSpecOL = 20 + modeSanitation;
            pointToUpperRightOf = NeighborToNomad.GalaxyLocationOriginalCenter;
            pointToUpperRightOf.X += ( Mat.Cos( Mat.DegreesToRadiansF( objSenseSpartans ) ) * distSpecOL ).IntValue;
            pointToUpperRightOf.Y += ( Mat.Sin( Mat.DegreesToRadiansF( objSenseSpartans ) ) * distSpecOL ).IntValue;

            pointToUpperRightOf = ConstrainPlanetLocationToMapArea( pointToUpperRightOf, 20 );

            worthModeSanitationIssue = GetDoesProposedPlanetLocationConflictWithExistingPlanet( pointToUpperRightOf, 40 );
            if ( worthModeSanitationIssue )
            {
                if ( modeSanitationAM && modeSanitationAMListPay >= 350 )
                {
                    modeSanitation += 4;
                    modeSanitationAM = false;
                    modeSanitationAMListPay = 0;
                }
                else
                {
                    modeSanitationAM = true;
                    modeSanitationAMListPay += 10;
                }
            }
            if ( modeSanitation > 1000 )
                break;
        }
        pointToUpperRightOf.X -= 16;
        pointToUpperRightOf.Y -= 16;
        Planet theNomad = PlacePlanet( pointToUpperRightOf );
        theNomad.IsNomad = true;
        theNomad.NomadMapSeedUsedForPlacingWormholes = Random.Next( 1, 1000000000 );
        theNomad.DoNomadRelinkingLogic( true );
        theNomad.Name = Language.Current.GetValue( "NomadNamePrefix" ) + " " + ( NumberOfNomadsAlreadySeeded + 1 ).ToString();
    }

    private static bool GetDoesProposedPlanetLocationConflictWithExistingPlanet( ZenmevelPoint ProposedLocation, int RoomNeeded )
    {
        Planet p;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            p = Game.Instance.planets[i];
            if ( p.IsObstacle )
                continue;

            if ( Mat.DistanceBetweenPoints( p.GalaxyLocationOriginalCenter, ProposedLocation ) < RoomNeeded )
                return true;
        }

        return false;
    }
}
