/*
 * StartUntanglingMap copies the current positions of the non-obstacle planets into an array, and
 * their wormhole links into index pairs, so the background thread never reads planet positions
 * while it searches. Untangle tries every pair of planets, keeps a swap only if it strictly lowers
 * the crossing count, and posts each kept swap to Game.Instance.InvokeGeneral for the main thread
 * to apply. The two static fields are the only shared state: thread tracks the current worker, and
 * the volatile stopRequested ends its loops. Starting always stops and joins any earlier run
 * first, so at most one worker runs at a time.
 */
using Zenmevel.Universal;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Moves planets on the galaxy map so that fewer wormhole lines cross: in the lobby the map
/// itself (PlayerNumber -1), in a game that player's own alternate layout. A background thread
/// swaps the places of planets at the ends of crossing lines while that lowers the count of
/// crossings, and hands each swap to the main thread to apply; it stops when no swap helps or
/// when told to.
/// </summary>
public static class MapUntangling
{
    /// <summary>
    /// The current worker, or null. It is replaced on every start.
    /// </summary>
    private static Thread thread = null;
    /// <summary>
    /// Volatile, so the worker sees a stop request set from the main thread.
    /// </summary>
    private static volatile bool stopRequested = false;

    public static bool IsUntanglingRunningNow
    {
        // False once the worker has returned, even before StopUntanglingMap clears the field.
        get { return thread != null && thread.IsAlive; }
    }

    public static void StartUntanglingMap( int PlayerNumber )
    {
        // Ends any earlier run first, so two workers never post swaps together.
        StopUntanglingMap();
        // Obstacle planets take no part, and their positions are never moved.
        List<Planet> planets = Game.Instance.planets.FindAll( p => !p.IsObstacle );
        ZenmevelPoint[] positions = new ZenmevelPoint[planets.Count];
        for ( int i = 0; i < planets.Count; i++ )
            positions[i] = PlayerNumber < 0 ? planets[i].GalaxyLocationOriginalCenter : planets[i].DisplayOnly_AlternateGalaxyLayoutLocationCenters[PlayerNumber];
        // Each link is stored once, lower index first, because only j > i is added. A link to a
        // planet outside the list gives IndexOf -1 and is dropped.
        List<int[]> links = new List<int[]>();
        for ( int i = 0; i < planets.Count; i++ )
        {
            foreach ( Planet linked in planets[i].LinkedPlanets )
            {
                int j = planets.IndexOf( linked );
                if ( j > i )
                    links.Add( new int[] { i, j } );
            }
        }
        // Cleared after the join above and before the new thread starts, so the old request cannot
        // stop the new worker.
        stopRequested = false;
        thread = new Thread( () => Untangle( planets, positions, links, PlayerNumber ) );
        thread.IsBackground = true;
        thread.Start();
    }

    public static void StopUntanglingMap()
    {
        stopRequested = true;
        // Join waits for the worker to notice stopRequested. The check keeps a thread from joining
        // itself.
        if ( thread != null && thread != Thread.CurrentThread )
            thread.Join();
        thread = null;
    }

    private static void Untangle( List<Planet> Planets, ZenmevelPoint[] Positions, List<int[]> Links, int PlayerNumber )
    {
        bool improved = true;
        // Each pass recounts from scratch, and the loop stops when a whole pass keeps no swap.
        while ( improved && !stopRequested )
        {
            improved = false;
            int crossings = CountCrossings( Positions, Links );
            // A layout with zero crossings ends the pass at once.
            for ( int a = 0; a < Positions.Length && !stopRequested && crossings > 0; a++ )
            {
                for ( int b = a + 1; b < Positions.Length && !stopRequested; b++ )
                {
                    Swap( Positions, a, b );
                    int after = CountCrossings( Positions, Links );
                    // Only strict improvements are kept, so equal counts never swap back and
                    // forth.
                    if ( after >= crossings )
                    {
                        Swap( Positions, a, b );
                        continue;
                    }
                    crossings = after;
                    improved = true;
                    // Copies for the closure, because a, b and the array change after this queue
                    // item is made.
                    Planet first = Planets[a], second = Planets[b];
                    ZenmevelPoint firstPosition = Positions[a], secondPosition = Positions[b];
                    Game.Instance.InvokeGeneral( GeneralParameterlessQueueItem.Create( () =>
                    {
                        // The two planets trade places, each taking the other's old position.
                        MovePlanet( first, firstPosition, PlayerNumber );
                        MovePlanet( second, secondPosition, PlayerNumber );
                    } ) );
                }
            }
        }
    }

    private static void MovePlanet( Planet Planet, ZenmevelPoint Position, int PlayerNumber )
    {
        if ( PlayerNumber < 0 )
            Planet.GalaxyLocationOriginalCenter = Position;
        else
            Planet.DisplayOnly_MoveAlternateLayoutPositionTo( PlayerNumber, Position, true, true );
    }

    private static void Swap( ZenmevelPoint[] Positions, int A, int B )
    {
        ZenmevelPoint swap = Positions[A];
        Positions[A] = Positions[B];
        Positions[B] = swap;
    }

    private static int CountCrossings( ZenmevelPoint[] Positions, List<int[]> Links )
    {
        int count = 0;
        for ( int i = 0; i < Links.Count; i++ )
        {
            for ( int j = i + 1; j < Links.Count; j++ )
            {
                int[] l1 = Links[i], l2 = Links[j];
                // Links that share a planet meet at that planet and are not counted as a crossing.
                if ( l1[0] == l2[0] || l1[0] == l2[1] || l1[1] == l2[0] || l1[1] == l2[1] )
                    continue;
                // Each link must strictly split the other's two ends. Touching or collinear cases
                // give a zero product and are not counted.
                if ( Side( Positions[l1[0]], Positions[l1[1]], Positions[l2[0]] ) * Side( Positions[l1[0]], Positions[l1[1]], Positions[l2[1]] ) < 0 &&
                     Side( Positions[l2[0]], Positions[l2[1]], Positions[l1[0]] ) * Side( Positions[l2[0]], Positions[l2[1]], Positions[l1[1]] ) < 0 )
                    count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Which side of the line A-B the point P is on: -1, 0 or 1.
    /// </summary>
    private static int Side( ZenmevelPoint A, ZenmevelPoint B, ZenmevelPoint P )
    {
        // Casting to long keeps the products of large coordinates from overflowing. For example,
        // A(0,0), B(10,0) and P(5,3) give 10 × 3 − 0 × 5 = 30, so the result is 1.
        long cross = (long)( B.X - A.X ) * ( P.Y - A.Y ) - (long)( B.Y - A.Y ) * ( P.X - A.X );
        return cross > 0 ? 1 : cross < 0 ? -1 : 0;
    }
}
