using System.Collections.Generic;
using System;

/// <summary>
/// This class is used for targetted the way that Zenmevel Roguelike games want to: aggressive, smart, and efficient.
/// </summary>
public static class AggregateTargetting {
    /// <summary>
    /// Lookup of candidate leaders, indexed by player number, then planet number, then unit type.
    /// Each level is allocated lazily on first use, so player numbers must stay below
    /// MAX_PLAYER_COUNT and planet numbers below MAX_PLANET_COUNT.
    /// </summary>
    private static readonly FastForegroundObjectDump[][][] targettingLeaderListsByPlayerPlanetAndType = new FastForegroundObjectDump[MAX_PLAYER_COUNT][][];
    public static bool UseAbsolutelyNoAutoTargetting = false;
    public static bool UseAggregateTargetting = true;
    public const int GAME_SECONDS_BETWEEN_AGGREGATE_TARGET_CHECKS = 4;

    public static int Debug_TargetListRequests = 0;
    public static int Debug_TargetListRequestsAnsweredByAggregateDataSource = 0;
    public static int Debug_TargetListRequestsAnsweredByNormalCalculation = 0;
    public static long Debug_TotalOfAvgProcessTimes = 0;
    public static int Debug_CountOfAvgProcessTimes = 0;
    public static int Debug_FastDumpsAllocated = 0;
    public static int Debug_FastDumpResizes = 0;

    private const int MAX_PLAYER_COUNT = 10;
    private const int MAX_PLANET_COUNT = 200;
    private const int STARTING_LIST_SIZE = 25;
    private const int MAX_ITEMS_TO_COPY = 100;

    #region data
    /// <summary>
    /// Loop state is kept in static fields rather than locals, so this class must only be driven
    /// from one thread at a time.
    /// </summary>
    private static int TargettingLeaderListIndex;

    private static bool FoundTargettingLeader;
    private static bool HadTargettingLeader;
    private static int ListCopyingIndex;
    private static int NumberOfCopiesMadeForList;
    #endregion data

    /// <summary>
    /// Decides whether fgObject copies its target lists from a nearby leader of the same type.
    /// Returns true only when lists were copied from another unit this call. Returns false when
    /// fgObject already has subscribers, when it becomes or stays a leader, or when no leader fits.
    /// </summary>
    public static bool SetAggregateTargeting( ForegroundObject fgObject, bool eligibleForNormalTargetSearch ) {
        // A unit that others follow never follows anyone itself. This keeps leader chains one
        // level deep.
        bool hadAcceptableTargetList = fgObject.AggregateTargettingDataSubscriberCount > 0;
        if ( hadAcceptableTargetList ) {
            // Do nothing, as the aggregate targeting is already setup
            if ( fgObject.UnitData.Immutable.AggregateTargettingRollsCopiedLists ) {
                // Resetting the roll offsets makes the next follower start copying from the head
                // of this unit's lists again.
                fgObject.AggregateTargettingRollAmount_All = 0;
                fgObject.AggregateTargettingRollAmount_InRange = 0;
            }
            return false;
        }

        HadTargettingLeader = fgObject.AggregateTargettingDataSource != null;
        FoundTargettingLeader = false;
        ForegroundObject Leader = fgObject.AggregateTargettingDataSource;
        if ( HadTargettingLeader ) {
            // Drop the current leader if it is being removed, has changed planet, differs in
            // whether it is moving, or has drifted outside the inclusion radius. The subscriber
            // count is decremented here so it stays equal to the number of units pointing at that
            // leader.
            if ( fgObject.AggregateTargettingDataSource.ToBeRemoved == true ||
                 fgObject.AggregateTargettingDataSource.CurrentPlanet != fgObject.CurrentPlanet ||
                 !fgObject.IsBuyQueueEnabled ||
                 ( fgObject.IsFreeRoaming && fgObject.EffectiveMoveSpeed > 0 ) != ( fgObject.AggregateTargettingDataSource.IsFreeRoaming && fgObject.AggregateTargettingDataSource.EffectiveMoveSpeed > 0 ) ||
                 ( !fgObject.UnitData.Immutable.AggregateTargettingIncludesAllOnPlanet && Mat.VeryBasicWrongRange( fgObject.LocationCenter, fgObject.AggregateTargettingDataSource.LocationCenter ) > fgObject.UnitData.Immutable.AggregateTargettingInclusionRadius )
               ) { //if the target left, or for some reason we're no longer even close to the target, we weren't even close to the actual leader that we wanted, come up with our own list
                fgObject.AggregateTargettingDataSource.AggregateTargettingDataSubscriberCount--;
                fgObject.AggregateTargettingDataSource = null;
            } else {
                FoundTargettingLeader = true;
            }
        }

        if ( !FoundTargettingLeader ) {
            FastForegroundObjectDump[][] listsForPlayers = targettingLeaderListsByPlayerPlanetAndType[fgObject.UnitData.PlayerNumber];
            if ( listsForPlayers == null )
                listsForPlayers = targettingLeaderListsByPlayerPlanetAndType[fgObject.UnitData.PlayerNumber] = new FastForegroundObjectDump[MAX_PLANET_COUNT][];
            FastForegroundObjectDump[] listsForPlanets = listsForPlayers[fgObject.CurrentPlanet.PlanetNumber];
            if ( listsForPlanets == null )
                listsForPlanets = listsForPlayers[fgObject.CurrentPlanet.PlanetNumber] = new FastForegroundObjectDump[(int)ForegroundObjectType.Length];
            FastForegroundObjectDump listForTypes = listsForPlanets[(int)fgObject.UnitData.Immutable.Type];
            if ( listForTypes == null )
                listForTypes = listsForPlanets[(int)fgObject.UnitData.Immutable.Type] = new FastForegroundObjectDump( STARTING_LIST_SIZE );

            //loop through leaders already found
            for ( TargettingLeaderListIndex = 0; TargettingLeaderListIndex < listForTypes.NumberOfValidElements; TargettingLeaderListIndex++ ) { 
                Leader = listForTypes.InternalArray[TargettingLeaderListIndex];
                // This removal test reads the leader's state. A leader that is removed, has left
                // the planet, or has its buy queue disabled is dropped from the list for this type.
                if ( Leader.ToBeRemoved == true ||
                     fgObject.CurrentPlanet != Leader.CurrentPlanet ||
                     !Leader.IsBuyQueueEnabled
                   ) { //if the leader left, or for some reason we're no longer on the same planet, get rid of the leader
                    listForTypes.RemoveAt( TargettingLeaderListIndex );
                    TargettingLeaderListIndex--;
                    Leader.IsPotentialLeaderInThisAggregateTargettingList = null;
                    continue;
                }

                if ( Leader == fgObject )
                    continue; //we don't follow ourselves

                // A leader qualifies only if it matches fgObject's moving state and ActionStatus,
                // and is within the inclusion radius unless the type includes every unit on the
                // planet.
                if ( fgObject.IsBuyQueueEnabled &&
                     ( fgObject.IsFreeRoaming && fgObject.EffectiveMoveSpeed > 0 ) == ( Leader.IsFreeRoaming && Leader.EffectiveMoveSpeed > 0 ) &&
                     fgObject.ActionStatus == Leader.ActionStatus &&
                     ( fgObject.UnitData.Immutable.AggregateTargettingIncludesAllOnPlanet || Mat.VeryBasicWrongRange( fgObject.LocationCenter, Leader.LocationCenter ) < fgObject.UnitData.Immutable.AggregateTargettingInclusionRadius )
                   ) {
                    FoundTargettingLeader = true;
                    break;
                }
            }

            // Only units allowed to run the normal search offer themselves as leaders. The
            // membership field stops the same unit being added twice to this list.
            if ( !FoundTargettingLeader && eligibleForNormalTargetSearch ) {
                if ( fgObject.IsPotentialLeaderInThisAggregateTargettingList != listForTypes ) {
                    listForTypes.AddItem( fgObject );
                    fgObject.IsPotentialLeaderInThisAggregateTargettingList = listForTypes;
                }
            }
        }

        if ( FoundTargettingLeader && Leader != fgObject ) { //possible we didn't actually rework the targeting above, if this tank so happened to be the leader
            //the use of something other than the default (best guess) is only when something actually happens
            //today, it tends to be because it is either one of the units that is inherently efficient at spreading damage, 
            //or because the thing being followed has already demonstrated that it can handle multiple hits with their biuggest gun
            if ( fgObject.UnitData.Immutable.PrioritizesSpreadingAcrossTargets )
                fgObject.useAggressiveFocusFiringAlgorithm = false;
            else if ( fgObject.UnitData.Immutable.AlwaysUsesFocusFire )
                fgObject.useAggressiveFocusFiringAlgorithm = true;
            else
                fgObject.useAggressiveFocusFiringAlgorithm = Leader.useAggressiveFocusFiringAlgorithm;

            // Each new follower advances the leader's start offsets by one, so followers begin at
            // different targets and spread their fire. The offsets wrap to 0 when they reach the
            // list count. With Count 3, the offset cycles 1, 2, 0.
            if ( Leader.UnitData.Immutable.AggregateTargettingRollsCopiedLists ) {
                Leader.AggregateTargettingRollAmount_All++;
                if ( Leader.BestObjectsToKillAll == null || Leader.AggregateTargettingRollAmount_All >= Leader.BestObjectsToKillAll.Count )
                    Leader.AggregateTargettingRollAmount_All = 0;
                Leader.AggregateTargettingRollAmount_InRange++;
                if ( Leader.BestObjectsToKillInRange == null || Leader.AggregateTargettingRollAmount_InRange >= Leader.BestObjectsToKillInRange.Count )
                    Leader.AggregateTargettingRollAmount_InRange = 0;
            }
            //interestingly, doesn't seem terribly wise to worry about the fact that the lists are iffy this tick, as then all follow the exact same target
            //but it wouldn't be possible for one to hit a better target after the one got over it's aggregate targetting cache

            if ( fgObject.BestObjectsToKillAll == null )
                fgObject.BestObjectsToKillAll = new List<ForegroundObject>();
            else
                fgObject.BestObjectsToKillAll.Clear();

            if ( Leader.BestObjectsToKillAll != null ) {
                // The list is copied as a rotation starting at the roll offset and capped at
                // MAX_ITEMS_TO_COPY. With a list of 5 and an offset of 2, the order is 2, 3, 4, 0,
                // 1.
                NumberOfCopiesMadeForList = 0; //there's a nearly identical copy of this below for InRange
                //first add all from rolled to end of array
                ListCopyingIndex = Leader.AggregateTargettingRollAmount_All;
                NumberOfCopiesMadeForList = 0;
                for ( ; ListCopyingIndex < Leader.BestObjectsToKillAll.Count && NumberOfCopiesMadeForList < MAX_ITEMS_TO_COPY; ListCopyingIndex++, NumberOfCopiesMadeForList++ )
                    fgObject.BestObjectsToKillAll.Add( Leader.BestObjectsToKillAll[ListCopyingIndex] );
                //then add all from array start to rolled
                ListCopyingIndex = 0;
                for ( ; ListCopyingIndex < Leader.AggregateTargettingRollAmount_All && NumberOfCopiesMadeForList < MAX_ITEMS_TO_COPY; ListCopyingIndex++, NumberOfCopiesMadeForList++ )
                    fgObject.BestObjectsToKillAll.Add( Leader.BestObjectsToKillAll[ListCopyingIndex] );
            }

            // The InRange copy follows the same rotation and cap, using its own offset.
            if ( fgObject.BestObjectsToKillInRange == null ) //this must come after the prior random access, obviously, or it won't employ random access
                fgObject.BestObjectsToKillInRange = new List<ForegroundObject>();
            else
                fgObject.BestObjectsToKillInRange.Clear();
            if ( Leader.BestObjectsToKillInRange != null ) {
                NumberOfCopiesMadeForList = 0;//this is a nearly identical copy of the above, but for InRange
                ListCopyingIndex = Leader.AggregateTargettingRollAmount_InRange;
                NumberOfCopiesMadeForList = 0;
                for ( ; ListCopyingIndex < Leader.BestObjectsToKillInRange.Count && NumberOfCopiesMadeForList < MAX_ITEMS_TO_COPY; ListCopyingIndex++, NumberOfCopiesMadeForList++ )
                    fgObject.BestObjectsToKillInRange.Add( Leader.BestObjectsToKillInRange[ListCopyingIndex] );
                ListCopyingIndex = 0;
                for ( ; ListCopyingIndex < Leader.AggregateTargettingRollAmount_InRange && NumberOfCopiesMadeForList < MAX_ITEMS_TO_COPY; ListCopyingIndex++, NumberOfCopiesMadeForList++ )
                    fgObject.BestObjectsToKillInRange.Add( Leader.BestObjectsToKillInRange[ListCopyingIndex] );
            }

            //note: This code is similar to the code inside UnitAI.cs about coming up with list of targets
            // Note: We're splitting the list, but for turrets, we don't always want to prefer in-range at all times
            if ( fgObject.BestObjectsToKillInRange.Count < 50 && fgObject.BestObjectsToKillAll.Count > fgObject.BestObjectsToKillInRange.Count )
                fgObject.BestObjectsToKillWorking = fgObject.BestObjectsToKillAll;
            else
                fgObject.BestObjectsToKillWorking = fgObject.BestObjectsToKillInRange;

            //Note: They do not share the percent gear boni caches, as we want those to be dynamically pulled from the root cache
            //      for code simplification, and partly because if one of them gets a speed boost at a certain point, then the
            //      effects of that change should be able to dynamically rework the fire rate etc

            if ( fgObject.AggregateTargettingDataSource != null )
                fgObject.AggregateTargettingDataSource.AggregateTargettingDataSubscriberCount -= 1;
            // The old leader's count is dropped above and the new one is raised here, so each
            // follower is counted on exactly one leader.
            fgObject.AggregateTargettingDataSource = Leader;
            fgObject.AggregateTargettingDataSource.AggregateTargettingDataSubscriberCount++;
            return true;
        } else { //did NOT find a target, fire with the usual search, and set up for the bullshit about the target list
            // Releasing the old subscription keeps the old leader's count accurate even when no
            // new leader was found.
            if ( fgObject.AggregateTargettingDataSource != null )
                fgObject.AggregateTargettingDataSource.AggregateTargettingDataSubscriberCount -= 1;
            //Note that we DO NOT null out the lists - they are updated in place from below anyway, and if not, they may
            //still need to be allocated even if someone didn't follow them this wasn't, as they're needed if other
            //things are following us for a surrogate target list.
            fgObject.AggregateTargettingDataSource = null; //probably unnecessary, as dead or destroyed would be the cases

            return false;
        }
    }

    /// <summary>
    /// Clears and releases every lazily built list at every level, so the next game starts with
    /// empty lookups.
    /// </summary>
    public static void PerformCleanupForClearEntireGame() {
        FastForegroundObjectDump[][] listsForPlayers;
        FastForegroundObjectDump[] listsForPlanets;
        FastForegroundObjectDump dump;
        for ( int p = 0; p < targettingLeaderListsByPlayerPlanetAndType.Length; p++ ) {
            listsForPlayers = targettingLeaderListsByPlayerPlanetAndType[p];
            if ( listsForPlayers == null )
                continue;
            for ( int i = 0; i < listsForPlayers.Length; i++ ) {
                listsForPlanets = listsForPlayers[i];
                if ( listsForPlanets == null )
                    continue;
                for ( int o = 0; o < listsForPlanets.Length; o++ ) {
                    dump = listsForPlanets[o];
                    if ( dump == null )
                        continue;
                    // The dump is cleared before its slot is nulled, so the cleared contents no
                    // longer hold references to objects from the finished game.
                    dump.SlowClear();
                    listsForPlanets[o] = null;
                }
                listsForPlayers[i] = null;
            }
            targettingLeaderListsByPlayerPlanetAndType[p] = null;
        }
    }
}
