/*
 * Keeps a fixed table of per-planet records, indexed by planet number, that sort units with attack
 * missions by where they stand relative to the target and hold two once-per-iteration order flags.
 * Clear only marks every record stale and keeps its lists. GetDataFor then resets a stale record
 * on first access, emptying its lists and flags, so the same lists are reused across iterations.
 * GetHasDataFor tells whether a planet's record has been fetched since the last Clear.
 */
using System.Collections.Generic;





public class HybridOngoingMissionDataTable
{
    /// <summary>
    /// Planet numbers index the array directly, so valid numbers run from 0 to 499; any other
    /// number throws IndexOutOfRangeException.
    /// </summary>
    private const int MAX_PLANET_NUMBER = 500;

    private HybridOngoingMissionDataTableEntry[] entries = new HybridOngoingMissionDataTableEntry[MAX_PLANET_NUMBER];

    public HybridOngoingMissionDataTable()
    {
        // Every slot gets an entry up front, so lookups never meet a null element.
        for( int i = 0; i < entries.Length; i ++ )
            entries[i] = new HybridOngoingMissionDataTableEntry();
    }

    public void Clear()
    {
        foreach( HybridOngoingMissionDataTableEntry Entry in entries )
        {
            // Only the flag is reset here; list contents stay until the next GetDataFor on that
            // planet empties them.
            Entry.IsInitialized = false;
        }
    }

    public bool GetHasDataFor( int PlanetNumber )
    {
        return entries[PlanetNumber].IsInitialized;
    }

    public HybridOngoingMissionDataTableEntry GetDataFor( int PlanetNumber )
    {
        // Fetching marks the entry initialized, so GetHasDataFor then returns true even if no unit
        // is ever added.
        entries[PlanetNumber].EnsureInitializedForNewData();
        return entries[PlanetNumber];
    }
}

public class HybridOngoingMissionDataTableEntry
{
    public bool IsInitialized = false;
    public List<AIUnit> UnitsWithAttackMission = null;
    public List<AIUnit> UnitsWithAttackMissionOnDistantPlanet = null;
    public List<AIUnit> UnitsWithAttackMissionOnAdjacentPlanet = null;
    public List<AIUnit> UnitsWithAttackMissionNotAtWormholeOnAdjacentPlanet = null;
    public List<AIUnit> UnitsWithAttackMissionAtWormholeOnAdjacentPlanet = null;
    public List<AIUnit> UnitsWithAttackMissionOnTargetPlanet = null;

    public bool AlreadyGaveWormholeTraversalOrderThisIteration = false;
    public bool AlreadyGaveTargetingOrderThisIteration = false;

    public HybridOngoingMissionDataTableEntry()
    {
    }

    public void EnsureInitializedForNewData()
    {
        // A second fetch in the same iteration keeps the units already collected instead of wiping
        // them.
        if( IsInitialized )
            return;

        // Each list is created on first use and afterwards cleared and reused.
        if( UnitsWithAttackMission == null ) UnitsWithAttackMission = new List<AIUnit>(); else UnitsWithAttackMission.Clear();
        if( UnitsWithAttackMissionOnDistantPlanet == null ) UnitsWithAttackMissionOnDistantPlanet = new List<AIUnit>(); else UnitsWithAttackMissionOnDistantPlanet.Clear();
        if( UnitsWithAttackMissionOnAdjacentPlanet == null ) UnitsWithAttackMissionOnAdjacentPlanet = new List<AIUnit>(); else UnitsWithAttackMissionOnAdjacentPlanet.Clear();
        if( UnitsWithAttackMissionNotAtWormholeOnAdjacentPlanet == null ) UnitsWithAttackMissionNotAtWormholeOnAdjacentPlanet = new List<AIUnit>(); else UnitsWithAttackMissionNotAtWormholeOnAdjacentPlanet.Clear();
        if( UnitsWithAttackMissionAtWormholeOnAdjacentPlanet == null ) UnitsWithAttackMissionAtWormholeOnAdjacentPlanet = new List<AIUnit>(); else UnitsWithAttackMissionAtWormholeOnAdjacentPlanet.Clear();
        if( UnitsWithAttackMissionOnTargetPlanet == null ) UnitsWithAttackMissionOnTargetPlanet = new List<AIUnit>(); else UnitsWithAttackMissionOnTargetPlanet.Clear();

        AlreadyGaveWormholeTraversalOrderThisIteration = false;
        AlreadyGaveTargetingOrderThisIteration = false;

        IsInitialized = true;
    }
}
