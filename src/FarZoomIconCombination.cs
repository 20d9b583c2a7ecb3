/*
 * Merges foreground objects that sit close together on screen at far zoom into icon groups, so
 * each group is drawn once with its leader's icon. ResetIconGroupDataForNextCycle decides whether
 * last cycle's groups survive: a change of planet, zoom, viewport center, grouping distance or
 * visibility, or a dead leader, throws them all back into the pool. UpdateIconGroups then places
 * each live object in a group, searching only the groups listed under that object's current far
 * zoom icon. GetSelectionCountsByAllegiance culls stale groups and computes centers, majority
 * border color, lowest-health member, selection counts and cursor hover, which RenderIconGroups
 * and RenderIconGroupHealthBars then read. All state is static and shared across these calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Zenmevel.Universal;

/// <summary>
/// ok: the way this works:
/// every frame we need to catalog groups to report to the rendering pipeline
/// this requires first checking to see if there is a preexisting group object for a given FG
/// then if there isn't, we create one
/// </summary>
public static class FarZoomIconCombination
{
    /// <summary>
    /// Active icon groups for this rendering cycle
    /// </summary>
    private static List<IconGroup> CurrentWorkingIconGroups = new List<IconGroup>();

    /// <summary>
    /// ok, this is important. normally one'd get performance characteristics of O(iconGroups * objects)
    /// by doing this type of itteration. but by pre-allocating the group lists beforehand in a dictionary
    /// by icon, we don't need to check any groups of the wrong type for a given item we're evaluating,
    /// so that becomes O(iconTypes[k] * objectsOfType[k]) for each k, which is just O(objects).
    /// super nice improvement, especially for multiple icons on multiple layers, as the recombination distance
    /// is much larger zoomed out, causing more and more grouping to happen with more types.
    /// </summary>
    private static Dictionary<FarZoomIcon, List<IconGroup>> WorkingIconGroupLists = new Dictionary<FarZoomIcon, List<IconGroup>>();

    #region Debugging
    /// <summary>
    /// Builds one string per icon list, joining with commas the distinct object types of each
    /// group; distinctness is checked per group only, so a type found in two groups of the same
    /// list appears twice in that list's string.
    /// </summary>
    private static List<string> DebugOnly_WorkingIconGroupListTypes
    {
        get
        {
            List<string> toReturn = new List<string>();
            foreach ( List<IconGroup> list in WorkingIconGroupLists.Values )
            {
                string toAdd = "";
                foreach ( IconGroup group in list )
                {
                    List<ForegroundObjectType> typesInGroup = new List<ForegroundObjectType>();
                    foreach ( ForegroundObject item in group.FGObjectCollection )
                    {
                        if ( !typesInGroup.Contains( item.UnitData.Immutable.Type ) )
                            typesInGroup.Add( item.UnitData.Immutable.Type );
                    }
                    foreach ( ForegroundObjectType type in typesInGroup )
                    {
                        if ( toAdd == "" )
                            toAdd += ( type.ToString() );
                        else
                            toAdd += "," + ( type.ToString() );
                    }
                }
                toReturn.Add( toAdd );
            }
            return toReturn;
        }
    }

    /// <summary>
    /// Only the pool is cleared; CurrentWorkingIconGroups and WorkingIconGroupLists are not touched
    /// here.
    /// </summary>
    public static void ClearAll()
    {
        iconGroupPool.ClearAll();
    }
    #endregion

    /// <summary>
    /// This is used in the pooling reset logic, so we can know which simulation we're actually on
    /// </summary>
    private static int idOfPlanetLastRendered = -1;

    #region Do I Just Recompute?
    /// <summary>
    /// These snapshot fields hold last cycle's view settings; ResetIconGroupDataForNextCycle
    /// compares them with the current values, and any difference forces a full regrouping.
    /// </summary>
    private static FInt zoomLevelAtLastCycle = Mat.Zero;
    private static int lastIconGroupingDistance = 0;
    private static int lastViewPortCenterX = 0;
    private static int lastViewPortCenterY = 0;
    private static FoWVisibilityType lastVisibility = FoWVisibilityType.WormholesOnly;
    /// <summary>
    /// While true, UpdateIconGroups drops each object's WorkingIconGroup before regrouping it,
    /// because those groups were released to the pool; it starts true so the first cycle never
    /// trusts a leftover reference.
    /// </summary>
    private static bool ignoreWorkingIconGroupsForThisCycle = true;
    #endregion

    /// <summary>
    /// This is just to handle the odd edge case where an icon group leader dies, which also resets the list when combined with ignoreWorkingIconGroupsForThisCycle
    /// </summary>
    private static bool iconGroupLeaderHasDiedRecently = false;

    #region State about whether or not we're applying all objects when combining
    /// <summary>
    /// When true, objects that did not render this frame are grouped too, not just rendered ones;
    /// it is set for one cycle at a time by the timer in ResetIconGroupDataForNextCycle.
    /// </summary>
    private static bool IncludeAllOnPlanetInGroupComputation = false;
    private static int gameSecondOfLastInclusionOfAllOnPlanet = 0;
    #endregion

    // call before iterating over renderers in Unity.cs
    public static void ResetIconGroupDataForNextCycle( int currentPlanetNumber )
    {
        // The debug text shows the previous cycle's counters, which are then zeroed and the
        // stopwatch restarted; RenderIconGroupHealthBars reads the elapsed time at the end of the
        // cycle.
        if ( UseIconCombinationDebugMode )
        {//debugging
            Game.Instance.DebugText =
            "\n\n\nIconGrouping_SkippedIcons: " + SkippedIcons.ToString() +
            "\nIconGrouping_IconsForWhichNoGroupRecalculationWasNecessary: " + IconsForWhichNoGroupRecalculationWasNecessary.ToString() +
            "\nIconGrouping_ZoomLevelAtLastCycle: " + zoomLevelAtLastCycle.ToDoubleNonSim() +
            "\nIconGrouping_Direct3DWrapper_Zoom: " + Game.Instance.Zoom.ToDoubleNonSim() +
            "\nIconGrouping_IconCombinationTotalRefreshes: " + IconCombinationTotalRefreshes +
            "\nIconGroups: " + CurrentWorkingIconGroups.Count +
            "\nIconGrouping_Last/RecentTotal Time: " + IconCombinationLastTimeConsumed + "/" + IconCombinationRecentTotalTimeConsumed +
            "\nIconGrouping_Total Time: " + IconCombinationTotalTimeConsumed;

            if ( IconCombinationStopwatch == null )
                IconCombinationStopwatch = new System.Diagnostics.Stopwatch();
            IconCombinationStopwatch.Reset();
            IconCombinationStopwatch.Start();
            SkippedIcons = 0;
            IconsForWhichNoGroupRecalculationWasNecessary = 0;
        }

        // Any change to what is on screen makes last cycle's groups and screen distances
        // meaningless, so everything is released and rebuilt from scratch.
        if ( idOfPlanetLastRendered != currentPlanetNumber ||
            zoomLevelAtLastCycle != Game.Instance.Zoom ||
            lastViewPortCenterX != Game.Instance.ViewportCenterX ||
            lastViewPortCenterY != Game.Instance.ViewportCenterY ||
            lastIconGroupingDistance != Game.Instance.GameSettings.IconGroupingDistance ||
            lastVisibility != Game.Instance.currentVisNonSim ||
            iconGroupLeaderHasDiedRecently
            )
        {//clean all data and start from scratch
            // The per-icon lists are only emptied, not removed, so their keys and list objects are
            // reused by later cycles.
            foreach ( List<IconGroup> list in WorkingIconGroupLists.Values )
                list.Clear();
            foreach ( IconGroup group in CurrentWorkingIconGroups )
                iconGroupPool.Release( group, group.FGObjectCollection.Count != 0 );

            CurrentWorkingIconGroups.Clear();
            // Objects still point at the groups just released, so the next UpdateIconGroups must
            // ignore and null those references.
            ignoreWorkingIconGroupsForThisCycle = true;

            idOfPlanetLastRendered = currentPlanetNumber;

            IconCombinationTotalRefreshes++;
        }

        // The snapshot is taken on every call, not just on a reset, so the next cycle compares
        // against this frame's values.
        zoomLevelAtLastCycle = Game.Instance.Zoom;
        lastIconGroupingDistance = Game.Instance.GameSettings.IconGroupingDistance;
        lastViewPortCenterX = Game.Instance.ViewportCenterX;
        lastViewPortCenterY = Game.Instance.ViewportCenterY;
        lastVisibility = Game.Instance.currentVisNonSim;
        // Clearing the flag here means one leader death causes exactly one full rebuild.
        iconGroupLeaderHasDiedRecently = false;

        IncludeAllOnPlanetInGroupComputation = false;
        // With the threshold of 3 and the last inclusion at game second 10, the test 13 <
        // GameSecond first passes at second 14; starting from 0, the first inclusion happens at
        // second 4.
        if ( gameSecondOfLastInclusionOfAllOnPlanet + SECONDS_THRESHOLD_FOR_INCLUSION_OF_ALL_ON_PLANET < Game.Instance.GameSecond )
        {
            gameSecondOfLastInclusionOfAllOnPlanet = Game.Instance.GameSecond;
            IncludeAllOnPlanetInGroupComputation = true;
        }
    }

    // call when retrieving fg objects in CheckRender in Unity.cs
    public static void UpdateIconGroups( List<ForegroundObject>[] fgObjects )
    {
        List<IconGroup> list = null;
        for ( int j = 0; j < fgObjects.Length; j++ )
        {
            List<ForegroundObject> currentFGObjectList = fgObjects[j];
            // Each inner list is walked in order, so objects earlier in the lists become leaders
            // first and later ones join them.
            for ( int i = 0; i < currentFGObjectList.Count; i++ )
            {
                ForegroundObject fgObject = currentFGObjectList[i];
                // Objects that are flagged for removal or sit at zero health are left out of every
                // group this cycle.
                if ( fgObject.ToBeRemoved || fgObject.Health == 0 )    // tbr: is just flagged, health 0 means is in sim tick deletion queue
                    continue;

                // check if this guy is still in the right place, or is on the relevent planet
                if ( fgObject.DidRender || IncludeAllOnPlanetInGroupComputation )
                {
                    // On a rebuild cycle the old reference is dropped and the object goes through
                    // the normal search below.
                    if ( ignoreWorkingIconGroupsForThisCycle )
                        fgObject.WorkingIconGroup = null;   // nullify this on the first cycle

                    else if ( fgObject.WorkingIconGroup != null )
                    {
                        #region Behavior Modifier: lower to increase stickiness: How close we are for leaving the group (should be a few pixels lower than the group distance)
                        IconGroup iconGroup = fgObject.WorkingIconGroup;   //I've seen code like this in the past have issues, so reassigning a temp variable to avoid it
                        // An object stays in its group while its Manhattan screen distance to the
                        // leader is below the leave threshold; with the leader at (100,100), the
                        // object at (104,103) gives 4+3=7, which stays if the threshold is 10. A
                        // group whose leader was cleared always falls through to the removal
                        // branch.
                        if ( iconGroup.FirstFGObject != null && ( Game.Instance.GameSettings.IconGroupingLeaveGroupThreshold > ( Math.Abs( fgObject.WorkingIconGroup.FirstFGObject.WorkingScreenCenter.X - fgObject.WorkingScreenCenter.X ) + Math.Abs( fgObject.WorkingIconGroup.FirstFGObject.WorkingScreenCenter.Y - fgObject.WorkingScreenCenter.Y ) ) ) )
                        {
                            if ( UseIconCombinationDebugMode )
                                IconsForWhichNoGroupRecalculationWasNecessary++;

                            // add count of objects represented
                            fgObject.WorkingIconGroup.NumberOfShipsRepresented++;
                            // Staying members skip the search and only bump the represented count,
                            // which GetSelectionCountsByAllegiance checks and resets.
                            continue;
                        }
                        else
                        {
                            // The object leaves its old group and then searches again below like a
                            // new object.
                            fgObject.WorkingIconGroup.FGObjectCollection.Remove( fgObject );
                            fgObject.WorkingIconGroup = null;
                        }
                        #endregion
                    }

                    // check for exitent icon group to merge into
                    IconGroup newGroup = null;

                    #region Fast-path to add ObjectTypes never added to groups to existing IconGroup or create new IconGroup
                    // Objects whose type cannot be placed in a group never search and always go on
                    // to open a new group of their own.
                    if ( !fgObject.UnitData.Immutable.CannotBePlacedInIconGroup )
                    {
                        // The key is the FarZoomIcon instance; FarZoomIcon.GetFarZoomIcon hands
                        // out one instance per color and image combination, so reference equality
                        // groups objects sharing the same look.
                        if ( WorkingIconGroupLists.ContainsKey( fgObject.UnitData.GetCurrentFarZoomIcon( fgObject.ActionStatus ) ) )
                        {
                            list = WorkingIconGroupLists[fgObject.UnitData.GetCurrentFarZoomIcon( fgObject.ActionStatus )];
                            for ( int j2 = 0; j2 < list.Count; j2++ )
                            {
                                IconGroup group = list[j2];
                                // Groups whose leader was cleared stay in the list until culled,
                                // so they are passed over here.
                                if ( group.FirstFGObject == null )
                                    continue;
                                // The first group in list order whose leader is closer than
                                // IconGroupingDistance wins, not the nearest one; with distance
                                // 20, a leader at (50,50) takes an object at (60,58), since
                                // 10+8=18.
                                if ( Game.Instance.GameSettings.IconGroupingDistance > ( Math.Abs( group.FirstFGObject.WorkingScreenCenter.X - fgObject.WorkingScreenCenter.X ) + Math.Abs( group.FirstFGObject.WorkingScreenCenter.Y - fgObject.WorkingScreenCenter.Y ) ) )
                                {
                                    newGroup = group;
                                    break;
                                }
                            }
                        }
                    }

                    if ( newGroup == null )
                    {
                        // The new group comes from the pool with this object as leader, and is
                        // listed both in the cycle's group list and under the leader's current
                        // icon.
                        newGroup = iconGroupPool.GetNextFreeItem();
                        newGroup.FirstFGObject = fgObject;
                        CurrentWorkingIconGroups.Add( newGroup );

                        if ( !WorkingIconGroupLists.ContainsKey( fgObject.UnitData.GetCurrentFarZoomIcon( fgObject.ActionStatus ) ) )
                            WorkingIconGroupLists[fgObject.UnitData.GetCurrentFarZoomIcon( fgObject.ActionStatus )] = new List<IconGroup>();
                        WorkingIconGroupLists[fgObject.UnitData.GetCurrentFarZoomIcon( fgObject.ActionStatus )].Add( newGroup );
                    }
                    else
                    {
                        // SkippedIcons counts objects that joined an existing group instead of
                        // making one.
                        if ( UseIconCombinationDebugMode )
                            SkippedIcons++;
                    }
                    #endregion

                    // Every path that reaches here, new group or joined group, adds the object and
                    // links it back so later cycles can test stickiness.
                    newGroup.FGObjectCollection.Add( fgObject );     // add self to group
                    fgObject.WorkingIconGroup = newGroup;            // make group known

                    // add count of objects represented
                    newGroup.NumberOfShipsRepresented++;
                }
            }
        }

        // Later cycles trust the references set in this pass until the next full reset.
        ignoreWorkingIconGroupsForThisCycle = false;
    }

    /// <summary>
    /// One shared counter is reset and reused for each group in turn.
    /// </summary>
    private static BorderColorCounter BorderColorCounter = new BorderColorCounter();

    /// <summary>
    /// Removing from CurrentWorkingIconGroups while walking it is why i steps back after each
    /// RemoveAt, so the item that slid into that index is not skipped.
    /// </summary>
    public static void GetSelectionCountsByAllegiance( bool selectionRectangleCheck )
    {
        for ( int i = 0; i < CurrentWorkingIconGroups.Count; i++ )
        {
            IconGroup group = CurrentWorkingIconGroups[i];
            // NumberOfShipsRepresented is zeroed below each cycle and only UpdateIconGroups raises
            // it again, so a group that no object joined or stayed in since the last call is
            // culled here.
            if ( group.NumberOfShipsRepresented == 0 || group.FirstFGObject == null || group.FirstFGObject.ToBeRemoved || group.FirstFGObject.Health == 0 || group.FGObjectCollection.Count == 0 )//necessary to catch planet swapping case and default iconsourcegroup check
            {
                CurrentWorkingIconGroups.RemoveAt( i );
                i--;

                // Both branches take the group out of every icon list, since its leader's icon may
                // differ from the list it was filed under.
                if ( group.FirstFGObject == null )
                {
                    foreach ( KeyValuePair<FarZoomIcon, List<IconGroup>> kvPair in WorkingIconGroupLists )
                    {
                        if ( kvPair.Value.Contains( group ) )
                            kvPair.Value.Remove( group );
                    }
                }
                else
                    foreach ( List<IconGroup> iconList in WorkingIconGroupLists.Values )
                        iconList.Remove( group );

                // Released after being taken out of every list, so the pool never hands back a
                // group that a list still holds.
                iconGroupPool.Release( group, group.FGObjectCollection.Count != 0 );//don't clean up references for newly cleared ones, as they aren't really getting full release
                continue;
            }
            group.NumberOfShipsRepresented = 0;

            // Running sums of screen and game coordinates of counted members, averaged into the
            // group's two centers below.
            int wou = 0, wov = 0, mou = 0, mov = 0;

            group.NumberOfShipsRendered = 0;
            group.FGObjectWithLowestHealthPercent = null;
            BorderColorCounter.ResetCount();
            // These defaults stand if the loop finds no counted member or bails out.
            group.MajorityBorderColor = BorderColor.AlmostWhite;
            group.IsDetectable = false;

            // The leader's team decides visibility for the whole group: for the local player's
            // team every rendered member counts even when fully cloaked.
            bool isOnPlayersTeam = group.FirstFGObject.GetIsOnPlayersTeam( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) );
            for ( int j = 0; j < group.FGObjectCollection.Count; j++ )
            {
                ForegroundObject fgObject = group.FGObjectCollection[j];

                // A member on neither the local current planet nor in cold storage there is
                // dropped, and the loop stops, so the members after it are not counted this cycle.
                if ( fgObject.CurrentPlanet != Game.Instance.LocalCurrentPlanetNonSim && fgObject.ColdStoragePlanet != Game.Instance.LocalCurrentPlanetNonSim )
                {
                    group.FGObjectCollection.RemoveAt( j );//have to clear out refs to things on non pertinent planets in this classification loop AFTER combination
                    if ( group.FirstFGObject == fgObject )
                        group.FirstFGObject = null;//will be collapsed (and its reference erased at that point) in the next render
                    if ( group.FGObjectWithLowestHealthPercent == fgObject )
                        group.FGObjectWithLowestHealthPercent = null;
                    fgObject.WorkingIconGroup = null;
                    j--;//removed object
                    break;//bail here because at least one of the objects is stale (reset it)
                }
                // Only members drawn this frame add to counts, centers and colors.
                if ( !fgObject.DidRender )
                    continue;
                // For a group not on the player's team, fully cloaked members are not counted and
                // cannot make the group detectable.
                if ( isOnPlayersTeam || fgObject.CloakingLevel != CloakingLevel.Full )
                    group.IsDetectable = true;
                else
                    continue;

                group.NumberOfShipsRendered += 1;
                wou += fgObject.WorkingScreenCenter.X;
                wov += fgObject.WorkingScreenCenter.Y;
                mou += fgObject.LocationCenter.X;
                mov += fgObject.LocationCenter.Y;
                BorderColorCounter.IncrementCountForColor( fgObject.CalculateBorderColor() );
                // The 5-point slop means a new member only takes over when clearly lower: with the
                // current lowest at 40, a member at 36 gives 41 < 40, false, while one at 34 gives
                // 39 < 40 and takes over.
                if ( ( fgObject.Health != 0 ) &&//don't owwww dying guys with healthbars
                    ( group.FGObjectWithLowestHealthPercent == null ||
                        ( fgObject.HealthPercentAsInteger + 5 ) < group.FGObjectWithLowestHealthPercent.HealthPercentAsInteger//add 5% slop in comparison so there isn't shimmering of the bar as hp changes
                    ) )
                {
                    group.FGObjectWithLowestHealthPercent = fgObject;
                }
            }
            // The leader was cleared in the loop above, so the rest of the work is left for the
            // next call to cull.
            if ( group.FirstFGObject == null )
                continue;//bail due to empty group / no Planet->Group associations remaining (we just cleared it above)
            group.MajorityBorderColor = BorderColorCounter.GetColorWithHighestCount();

            // Integer division truncates the averages; with no counted member both centers keep
            // last cycle's values.
            if ( group.NumberOfShipsRendered > 0 )
            {
                group.WorkingScreenCoordinatesCenter = ZenmevelPoint.Create( wou / group.NumberOfShipsRendered, wov / group.NumberOfShipsRendered );
                group.WorkingGameCoordinatesCenter = ZenmevelPoint.Create( mou / group.NumberOfShipsRendered, mov / group.NumberOfShipsRendered );
            }

            // The whole group is tested as one circle of the leader's LoneUnitRadius around its
            // game-coordinate center, and every rendered member is added to the leader's category.
            if ( selectionRectangleCheck )
            {
                if ( Mat.RectIntersectsCircle( Game.Instance.SelectionRectangle, group.WorkingGameCoordinatesCenter, group.FirstFGObject.UnitData.Immutable.LoneUnitRadius ) )
                {
                    if ( group.FirstFGObject.ActionStatus == ActionStatus.MinorFaction )
                    {
                        // Minor faction groups are split by stance only, not by owner; other
                        // stances add nothing.
                        switch ( group.FirstFGObject.UnitData.Immutable.MinorFactionStance )
                        {
                            case MinorFactionStance.EnemyToAll:
                            case MinorFactionStance.AIAlly: Game.Instance.SelectionRectangleAllEnemy += group.NumberOfShipsRendered;
                                if ( group.FirstFGObject.UnitData.AttackPower > 0 )
                                    Game.Instance.SelectionRectangleMilitaryEnemy += group.NumberOfShipsRendered;
                                break;
                            case MinorFactionStance.PlayerAlly:
                            case MinorFactionStance.AllyToAll: Game.Instance.SelectionRectangleAllAllied += group.NumberOfShipsRendered;
                                if ( group.FirstFGObject.UnitData.AttackPower > 0 )
                                    Game.Instance.SelectionRectangleMilitaryAllied += group.NumberOfShipsRendered;
                                break;
                        }
                    }
                    else
                    {
                        // Non-minor-faction groups count as mine, allied, or enemy by the leader's
                        // player number.
                        if ( group.FirstFGObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                        {
                            Game.Instance.SelectionRectangleAllMy += group.NumberOfShipsRendered;
                            if ( group.FirstFGObject.UnitData.AttackPower > 0 )
                                Game.Instance.SelectionRectangleMilitaryMy += group.NumberOfShipsRendered;
                        }
                        else if ( Player.AreSameTeam( group.FirstFGObject.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                        {
                            Game.Instance.SelectionRectangleAllAllied += group.NumberOfShipsRendered;
                            if ( group.FirstFGObject.UnitData.AttackPower > 0 )
                                Game.Instance.SelectionRectangleMilitaryAllied += group.NumberOfShipsRendered;
                        }
                        else
                        {
                            // Fully cloaked enemy groups add nothing to the selection counts.
                            if ( group.FirstFGObject.CloakingLevel != CloakingLevel.Full )//units hidden by stealth fields can't be selected
                            {
                                Game.Instance.SelectionRectangleAllEnemy += group.NumberOfShipsRendered;
                                if ( group.FirstFGObject.UnitData.AttackPower > 0 )
                                    Game.Instance.SelectionRectangleMilitaryEnemy += group.NumberOfShipsRendered;
                            }
                        }
                    }
                }
            }

            if ( group.IsDetectable )
            {
                // Hover uses the leader's animator far zoom image half width as radius, so the hit
                // area is a circle around the group's screen center; later groups overwrite
                // objectWithCursorOver when several match.
                int FarZoomIconHalfSize = group.FirstFGObject.UnitData.Immutable.Animator.FarZoomImage.SpriteHalfWidth;
                group.FirstFGObject.CursorIsOver = Mat.ApproxDistanceBetweenPointsFast( ZenmevelMouseInput.NonGUIInstance.ScreenPoint, group.WorkingScreenCoordinatesCenter, FarZoomIconHalfSize ) <= FarZoomIconHalfSize;
                if ( group.FirstFGObject.CursorIsOver )
                    Game.Instance.objectWithCursorOver = group.FirstFGObject;
            }
        }
    }

    /// <summary>
    /// Groups are recycled through this pool rather than allocated each cycle.
    /// </summary>
    private static IconGroupAllocationPool iconGroupPool = new IconGroupAllocationPool();

    public static void RenderIconGroups( UnityRenderer R )
    {
        // Icons are placed by screen coordinates, so the zoom transform is removed first.
        Game.Instance.ApplyNoZoomTransform();
        for ( int i = 0; i < CurrentWorkingIconGroups.Count; i++ )
        {
            IconGroup group = CurrentWorkingIconGroups[i];

            // The counts and flags read here are those set by GetSelectionCountsByAllegiance.
            if ( group.NumberOfShipsRendered <= 0 || !group.IsDetectable )
                continue;

            if ( group.FirstFGObject == null || !group.FirstFGObject.DidRender || ( group.FirstFGObject.CurrentPlanet != Game.Instance.LocalCurrentPlanetNonSim && group.FirstFGObject.ColdStoragePlanet != Game.Instance.LocalCurrentPlanetNonSim ) )
                continue;

            bool isOnPlayersTeam = Player.AreSameTeam( group.FirstFGObject.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) );

            // Render Stealth/Force/Selection Circles
            CloakingLevel cloakInfo = group.FirstFGObject.CloakingLevel;
            // Any cloaking level but None gets a stealth circle, so partly cloaked enemy groups
            // show the circle even though their icon is not drawn below.
            if ( cloakInfo != CloakingLevel.None && group.IsDetectable )
                group.FirstFGObject.UnitData.Immutable.FarZoomCircle.RenderStealth( R, group.WorkingScreenCoordinatesCenter, ColorMath.White, DrawFrom.CenterScreen, DrawLayer.FarZoomShipUnderlaysBySeriesSorted );
            if ( group.FirstFGObject.ProtectingForceField != null && group.IsDetectable )
                group.FirstFGObject.UnitData.Immutable.FarZoomCircle.RenderForce( R, group.WorkingScreenCoordinatesCenter, ColorMath.White, DrawFrom.CenterScreen, DrawLayer.FarZoomShipUnderlaysBySeriesSorted );

            // Only the selection circle checks FarZoomCircle for null.
            if ( group.FirstFGObject.IsSelectedNonSim && Game.Instance.IsHUDEnabled && group.FirstFGObject.UnitData.Immutable.FarZoomCircle != null )
                group.FirstFGObject.UnitData.Immutable.FarZoomCircle.Render( R, group.WorkingScreenCoordinatesCenter, ColorMath.White, true, DrawFrom.CenterScreen, DrawLayer.FarZoomShipUnderlaysBySeriesSorted );

            // Enemy groups with any cloaking are drawn as circles only; FarZoomIcon.Render also
            // draws nothing until its textures are ready and combined.
            if ( cloakInfo == CloakingLevel.None || isOnPlayersTeam )
                group.FirstFGObject.UnitData.GetCurrentFarZoomIcon( group.FirstFGObject.ActionStatus ).Render(
                    R,
                    group.WorkingScreenCoordinatesCenter.X,
                    group.WorkingScreenCoordinatesCenter.Y,
                    group.MajorityBorderColor,
                    group.FirstFGObject.FadeInAmount,
                    group.FirstFGObject.UnitData.Immutable.Animator.FarZoomImageRotates ? ( group.FirstFGObject.rotationDegreesNonSim - group.FirstFGObject.UnitData.Immutable.Animator.FarZoomImageRotationOffsetDegrees.ToFloatNonSim() ) : 0.0f,
                    group.FirstFGObject.IsBuyQueueEnabled ? ColorMath.White : ColorMath.A100Gray,
                    DrawLayer.FarZoomShipIconsBySeriesSorted
                    );
        }
    }

    public static void RenderIconGroupHealthBars( UnityRenderer R )
    {
        // Health bars appear only under the LocalPlayerObjects visibility mode.
        if ( Game.Instance.currentVisNonSim != FoWVisibilityType.LocalPlayerObjects )
            return;
        //cycle first, so that health backgrounds all render under health bars
        Game.Instance.ApplyNoZoomTransform();
        IconGroup group;
        for ( int i = 0; i < CurrentWorkingIconGroups.Count; i++ )
        {
            group = CurrentWorkingIconGroups[i];

            if ( group.NumberOfShipsRendered <= 0 || !group.IsDetectable )
                continue;

            // Each group shows only its lowest-health member's bar, and only while that member is
            // on the local planet or in cold storage there.
            if ( group.FGObjectWithLowestHealthPercent != null && ( group.FGObjectWithLowestHealthPercent.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim || group.FGObjectWithLowestHealthPercent.ColdStoragePlanet == Game.Instance.LocalCurrentPlanetNonSim ) )
                group.FGObjectWithLowestHealthPercent.RenderHealth( R, true );
        }

        // The second pass draws the bars themselves, so every background is already under every
        // bar.
        Game.Instance.ApplyNoZoomTransform();
        for ( int i = 0; i < CurrentWorkingIconGroups.Count; i++ )
        {
            group = CurrentWorkingIconGroups[i];

            if ( group.NumberOfShipsRendered <= 0 || !group.IsDetectable )
                continue;

            if ( group.FGObjectWithLowestHealthPercent != null && ( group.FGObjectWithLowestHealthPercent.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim || group.FGObjectWithLowestHealthPercent.ColdStoragePlanet == Game.Instance.LocalCurrentPlanetNonSim ) )
                group.FGObjectWithLowestHealthPercent.RenderHealth( R, false );
        }

        if ( UseIconCombinationDebugMode )
        {
            // The recent total is cleared on every 21st call; the first window after start sums 20
            // frames and later windows 21.
            if ( IconCombinationIterationsSinceRecentTotalLastCleared >= IconCombinationIterationsBetweenRecentTotalClears )
            {//clear recent
                IconCombinationRecentTotalTimeConsumed = 0;
                IconCombinationIterationsSinceRecentTotalLastCleared = 0;
            }
            else
                IconCombinationIterationsSinceRecentTotalLastCleared++;

            // Elapsed time runs from the stopwatch restart in ResetIconGroupDataForNextCycle to
            // this point.
            IconCombinationLastTimeConsumed = IconCombinationStopwatch.ElapsedMilliseconds;
            IconCombinationTotalTimeConsumed += IconCombinationLastTimeConsumed;
            IconCombinationRecentTotalTimeConsumed += IconCombinationLastTimeConsumed;

            IconCombinationStopwatch.Stop();
        }
    }

    // On destruction
    public static void HandleRemovalOfGroupLeader( ForegroundObject fgObject )
    {
        //need to clear out caches and ref holders
        if ( CurrentWorkingIconGroups.Contains( fgObject.WorkingIconGroup ) )
            CurrentWorkingIconGroups.Remove( fgObject.WorkingIconGroup );
        // The leader's icon may have changed since the group was listed, so every icon list is
        // searched.
        foreach ( List<IconGroup> iconList in WorkingIconGroupLists.Values )
            iconList.Remove( fgObject.WorkingIconGroup );

        // Members still point at the released group; the flag forces a full reset next cycle,
        // which drops those references.
        iconGroupPool.Release( fgObject.WorkingIconGroup, fgObject.WorkingIconGroup.FGObjectCollection.Count != 0 );
        iconGroupLeaderHasDiedRecently = true;
    }

    // On destruction
    public static void HandleRemovalOfGroupNonLeader( ForegroundObject fgObject )
    {
        // Only the collection is updated; counts, centers and the object's own WorkingIconGroup
        // are left for later cycles to refresh.
        if ( fgObject.WorkingIconGroup.FGObjectCollection.Contains( fgObject ) )
            fgObject.WorkingIconGroup.FGObjectCollection.Remove( fgObject );
    }

    #region Debug Logic
    /// <summary>
    /// All debug counters and timing below only change while this is true.
    /// </summary>
    private static bool UseIconCombinationDebugMode = false;
    private static int SkippedIcons = 0;
    private static int IconsForWhichNoGroupRecalculationWasNecessary = 0;
    private static System.Diagnostics.Stopwatch IconCombinationStopwatch = null;
    private static long IconCombinationLastTimeConsumed = 0;
    private static long IconCombinationTotalTimeConsumed = 0;
    private static long IconCombinationRecentTotalTimeConsumed = 0;
    private static int IconCombinationIterationsSinceRecentTotalLastCleared = 0;
    /// <summary>
    /// Number of calls the recent time total runs before it is cleared.
    /// </summary>
    private static int IconCombinationIterationsBetweenRecentTotalClears = 20;
    private static int IconCombinationTotalRefreshes = 0;
    #endregion


    #region Const Members: for inclusion of all units on the planet we're looking at regardless of static groups they're in
    /// <summary>
    /// Game seconds that must pass beyond the last all-objects pass before another one, used by
    /// ResetIconGroupDataForNextCycle.
    /// </summary>
    private const int SECONDS_THRESHOLD_FOR_INCLUSION_OF_ALL_ON_PLANET = 3;
    #endregion
}
