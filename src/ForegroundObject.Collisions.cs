/*
 * Moves a unit off any spot that overlaps another unit or a wormhole, spawns its visual and sound
 * effects for explosions, shot impacts and shield hits, and runs its periodic searches for support
 * targets. RunCollisionDetection first rejects units that must not be moved, then walks the unit's
 * centre outward along one random direction until no nearby unit or wormhole overlaps it. It
 * reuses the shared objectsToRecheck and objectsToMakeMove lists and writes working fields onto
 * the other units it checks. The effect methods pull pooled objects from DatabaseContent, and
 * TryFindOtherTargets spends PerformanceThrottling permits on each search it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;

public partial class ForegroundObject
{
    /// <summary>
    /// Returns true when the unit needs no further handling this step: it set or kept a waypoint
    /// destination, or it finished the search for a free spot. Returns false when the unit is
    /// exempt from collision handling. When IsForRedirection stays true, a free spot becomes a move
    /// order. Otherwise the unit is placed on that spot directly.
    /// </summary>
    public bool RunCollisionDetection(bool IsForRedirection, bool CollidesWithWormholes = false, bool UseCollisionPriorities = false, List<ForegroundObject> DoNotCollideWithThese = null)
    { //true if we did anything, so exit out
        // Starts the cost count from zero for this call; list sizes and recheck counts are added
        // to it below as an estimate of the work done.
        PerformanceThrottling.ApproximateCostOfLastCollisionCheck = 0;
        // An empty centre is replaced with a default point so that the distance math below has a
        // real position to start from.
        if (Mat.IsPointEmpty(LocationCenter)) { 
            LocationCenter = Mat.DefaultNonEmptyPoint; 
        }

        // Units flagged this way are marked settled every time and never shifted.
        if (this.UnitData.Immutable.ShouldNeverBeConsideredForCollisionChecks)
        { //it exists for something like a helper graphic that can't shift
            this.IsSettledAtLocation = true;
            return false;
        }

        // A self-building unit skips all the waypoint and state exits below, so it is always
        // placed rather than redirected.
        if (IsSelfBuilding)
        {
            IsForRedirection = false;    //if it is building itself, it should not try to fix itself
        }
        else
        {
            if (IsSettledAtLocation)
                return false; //don't bother with collision detection or redirection for stationary objects

            // A unit moving toward a destination only checks its waypoints here; it reaches the
            // spot search only if CheckWaypoints clears the destination.
            if (EffectiveMoveSpeed > 0 && !Mat.IsPointEmpty(DestinationPoint))
            {
                //it is going somewhere; we want to check for a stop off point along the way!
                PerformanceThrottling.ApproximateCostOfLastCollisionCheck += OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;
                // The destination is read again after this call, because CheckWaypoints can clear
                // it.
                this.CheckWaypoints();
                if (!Mat.IsPointEmpty(DestinationPoint))
                    return true; //only return true if we've got a destination point
            }
            else if ((ObjectToKill == null || (!IsAttackMoving && !ShouldChaseObjectToKill && !IsFreeRoaming)) && ObjectToAssist == null)
            { //don't check destinations if we are trying to attack or repair
                // This adds the same fixed cost amount as the moving-unit branch does.
                PerformanceThrottling.ApproximateCostOfLastCollisionCheck += OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;
                if (CheckWaypoints()) return true;
            }

            if (ObjectToTransport != null || (CurrentPlanet == null && ColdStoragePlanet == null))
                return false; //don't let things transported by tractor beam or things not on a galaxy map get collision detectioned, as they will run into themselves!

            if (this.FadeInAmount < 255 && this.IsFadingOut)
                return false; //if it is fading out for deletion, don't have it go after points, it breaks things!

            if (this.FadingOutToWormhole != null)
                return false; //if it is fading out and going to a wormhole, don't check anything, just go to the wormhole!
        }

        // Wormhole command posts are excluded, so they are not kept away from wormholes by this
        // rule.
        if (this.UnitData.MoveSpeed == 0 && this.UnitData.Immutable.Type != ForegroundObjectType.WormholeCommandPost)
            CollidesWithWormholes = true; //immobile units should not be allowed to be shifted by wormholes

        if (HeldByTractorBeam != null || ((EffectiveMoveSpeed <= 0 || UnitData.Immutable.CreatesForceField) && this.FadeInAmount == 255) || this.ColdStoragePlanet != null)
            IsForRedirection = false;    //we are being held by something, or we are not able to move ourselves; in either case we should not bother trying to move ourselves, as it won't matter; and sometimes holding code will get confused on wormhole boundaries

        ForegroundObject collidedWithForeground = null;
        OtherObject collidedWithOther = null;
        int loops = 0;
        int ringsCheckedForPoints = 0;
        int collisionShiftBy = UnitData.Immutable.CollisionShiftBy;
        int maxDistanceToCareAbout = UnitData.Immutable.LoneUnitRadiusTimes100;

        // A unit in cold storage collides against that planet's unit lists instead of its current
        // planet's.
        Planet planetCollidingOn = (ColdStoragePlanet != null) ? ColdStoragePlanet : CurrentPlanet;

        // For AI players at difficulty 7 or above, the step size doubles, and it doubles again
        // while the unit waits at a focal point. For example, a step of 10 becomes 40.
        if (this.UnitData.Player.Type == PlayerType.AI && this.UnitData.Player.AIDifficulty >= 7)
        {
            collisionShiftBy += collisionShiftBy;

            if (IsWaitingAtFocalPoint)
                collisionShiftBy += collisionShiftBy;
        }

        List<ForegroundObject>[] allUnitSources = planetCollidingOn.AllUnitLists;
        List<OtherObject> wormholes = planetCollidingOn.FgWormholes;

        // The wormhole clearance is 120 plus the unit's radius and is only set when wormholes are
        // checked; langX is also the radius used to step away from a wormhole.
        int distanceToCareAbout = 0;
        int langX = 120;
        if (CollidesWithWormholes)
            distanceToCareAbout = langX + UnitData.Immutable.LoneUnitRadius;

        int sameTeamLoneUnitRadiusValue = 0;

        // These two lists are shared fields, so they are emptied before use and again before a
        // successful return.
        objectsToRecheck.Clear();
        objectsToMakeMove.Clear();
        
        // For a non-AI unit with a rollup that lists no non-blind human allies, only same-team
        // units are treated as obstacles (see the filter further down).
        bool isHumanFocused = UnitData.Player.Type != PlayerType.AI && CurrentRollup != null && !(CurrentRollup.HumanAlliedNonBlind.Count > 0);
        bool isUnitSameTeam = false;
        int checks = 0;
        ForegroundObject ff;
        OtherObject hh;
        int myPlayer = UnitData.PlayerNumber;
        // Player numbers below 8 form one side and the rest the other; two units are on the same
        // team when both fall on the same side of 8.
        bool iAmEnemyTeam = myPlayer < 8;
        // Directly placed units never use other units' destinations as their collision points.
        bool collidesWithDestination = UnitData.Immutable.CollidesWithDestination && !UnitData.Immutable.BuiltViaDirectPlacement;
        // startX and startY are the candidate spot; they move outward each time a collision is
        // found and become the final position.
        int startX = LocationCenter.X;
        int startY = LocationCenter.Y;
        int LoneUnitRadius = UnitData.Immutable.LoneUnitRadius;

        int x1;
        int y1;
        int x2;
        long dnt;

        bool addedRandomX = false;

        FInt rotation;
        FInt rotateSin = Mat.Zero;
        FInt rotateCos = Mat.Zero;

        // Each pass tests the current candidate spot. On the first pass, and whenever no nearby
        // units were kept, it scans every unit list on the planet. Later passes only retest the
        // nearby units kept from that scan.
        while (true) {
            collidedWithForeground = null;
            collidedWithOther = null;
            if (objectsToRecheck.Count == 0)
            {
                List<ForegroundObject> list;
                for (int i = 0; i < allUnitSources.Length; i++)
                {
                    list = allUnitSources[i];
                    x2 = list.Count;
                    PerformanceThrottling.ApproximateCostOfLastCollisionCheck += x2;
                    for (int j = 0; j < x2; j++)
                    {
                        ff = list[j];
                        if (DoNotCollideWithThese != null && DoNotCollideWithThese.Contains(ff))
                            continue;
                        // myPlayer is reused here to hold the other unit's player number, not this
                        // unit's.
                        myPlayer = ff.UnitData.PlayerNumber;
                        isUnitSameTeam = iAmEnemyTeam == (myPlayer < 8);
                        // A same-team unit that is also heading somewhere, with a lower
                        // FGObjectNumber, is tested at its destination instead of its current
                        // spot. Between two such units, only the higher-numbered one makes this
                        // substitution.
                        if (isUnitSameTeam && collidesWithDestination && ff.UnitData.Immutable.CollidesWithDestination && ff.EffectiveMoveSpeed > 0 && (ff.DestinationPoint.X != 0 || ff.DestinationPoint.Y != 0) && ff.FGObjectNumber < this.FGObjectNumber)
                        { //let us use the target destination instead, if they are friendly and we are in the same step
                            ff.WorkingCollisionPointX = ff.DestinationPoint.X;
                            ff.WorkingCollisionPointY = ff.DestinationPoint.Y;
                        }
                        else
                        {
                            ff.WorkingCollisionPointX = ff.locationCenter.X;
                            ff.WorkingCollisionPointY = ff.locationCenter.Y;
                        }
                        // Cheap per-axis rejection: units farther than the care radius on either
                        // axis are skipped before any distance estimate.
                        x1 = startX - ff.WorkingCollisionPointX; if (x1 < 0) x1 = -x1;
                        if (x1 > maxDistanceToCareAbout) continue;
                        y1 = startY - ff.WorkingCollisionPointY; if (startY < ff.WorkingCollisionPointY) y1 = -y1;
                        if (y1 > maxDistanceToCareAbout) continue;

                        // Estimates the distance as (1007*max + 441*min, minus 40*max when max <
                        // 16*min) / 1024, rounded. For example, x1=300 and y1=400 give
                        // 400*1007+300*441-16000 = 519100, and (519100+512)>>10 = 507, close to
                        // the true 500.
                        if (x1 < y1) {
                            dnt = y1 * 1007 + x1 * 441;
                            if (y1 < x1 << 4)
                                dnt -= y1 * 40;
                        } else {
                            dnt = x1 * 1007 + y1 * 441;
                            if (x1 < y1 << 4)
                                dnt -= x1 * 40;
                        }
                        ff.WorkingDistance = (int)(dnt + 512 >> 10);
                        if (ff.WorkingDistance < 0) ff.WorkingDistance = -ff.WorkingDistance;

                        if (ff.WorkingDistance >= maxDistanceToCareAbout) continue;
                        // Skips this unit itself, units pending removal, and dead units unless
                        // they are self-building.
                        if (!(ff != this && !ff.ToBeRemoved) || (ff.health <= 0 && !ff.IsSelfBuilding)) continue;
                        if (isHumanFocused && !isUnitSameTeam) continue;
                        if (ff.UnitData.Immutable.ShouldNeverBeConsideredForCollisionChecks) continue;
                        // Two units overlap when the estimated distance is below the sum of their
                        // radii.
                        ff.WorkingDistanceComparator = ff.UnitData.Immutable.LoneUnitRadius + LoneUnitRadius;
                        checks++;
                        if (ff.WorkingDistance < ff.WorkingDistanceComparator)
                        {
                            // With priorities on, a same-team unit of lower priority that can move
                            // is queued to be released and does not block this spot. Units that
                            // are building, paralysed, stationary or have the buy queue off still
                            // block.
                            if (UseCollisionPriorities && isUnitSameTeam && ff.UnitData.Immutable.CollisionPriority < UnitData.Immutable.CollisionPriority)
                            { //move anything that is a lower priority than we are, then keep going
                                if (ff.IsBuyQueueEnabled && !ff.IsSelfBuilding && ff.ParalysisSeconds <= 0 && ff.EffectiveMoveSpeed > 0)
                                {
                                    objectsToMakeMove.Add(ff);
                                    continue;
                                }
                            }
                            // The full scan does not stop at a hit, so the last overlapping unit
                            // found sets the step radius. Every unit in range, overlapping or not,
                            // is kept for rechecking.
                            collidedWithForeground = ff;
                            sameTeamLoneUnitRadiusValue = collidedWithForeground.UnitData.Immutable.LoneUnitRadius;
                            ff.WorkingToBeSkipped = false;
                        }
                        else
                            ff.WorkingToBeSkipped = false;
                        objectsToRecheck.Add(ff);
                    }
                }

                // The step grows with crowding. The check count adds up across passes, and these
                // thresholds are tested only after full scans. Over 500 checks doubles the step,
                // over 1000 triples it, and over 2000 quadruples it; for example, 10 becomes 30 at
                // 1200 checks.
                if (checks > 2000)
                    collisionShiftBy += collisionShiftBy + collisionShiftBy + collisionShiftBy;
                else if (checks > 1000)
                    collisionShiftBy += collisionShiftBy + collisionShiftBy;
                else if (checks > 500)
                {
                    collisionShiftBy += collisionShiftBy;
                }
            }
            else
            {
                int dist = 0;
                PerformanceThrottling.ApproximateCostOfLastCollisionCheck += objectsToRecheck.Count;
                for (int i = 0; i < objectsToRecheck.Count; i++)
                {
                    ff = objectsToRecheck[i];
                    if (DoNotCollideWithThese != null && DoNotCollideWithThese.Contains(ff))
                        continue;
                    if (ff.WorkingToBeSkipped || ff == this)
                        continue;

                    // Later passes stop at the first kept unit that still overlaps.
                    dist = Mat.ApproxDistanceBetweenPointsFast(ff.WorkingCollisionPointX, ff.WorkingCollisionPointY, startX, startY, maxDistanceToCareAbout);
                    checks++;

                    if (dist < ff.WorkingDistanceComparator)
                    {
                        ff.WorkingDistance = dist;
                        collidedWithForeground = ff;
                        sameTeamLoneUnitRadiusValue = collidedWithForeground.UnitData.Immutable.LoneUnitRadius;
                        break;
                    }
                    else
                    {
                        // A unit is dropped from later passes once its distance grows, or once it
                        // is beyond the care radius.
                        if (dist > ff.WorkingDistance || dist >= maxDistanceToCareAbout)
                            ff.WorkingToBeSkipped = true;
                        ff.WorkingDistance = dist;
                    }
                }
            }

            // Wormholes are only tested when no unit collision was found on this pass.
            if (CollidesWithWormholes && collidedWithForeground == null)
            {
                for (int i = 0; i < wormholes.Count; i++)
                {
                    hh = wormholes[i];
                    checks++;
                    if (Mat.ApproxDistanceBetweenPointsFast(hh.LocationCenter.X, hh.LocationCenter.Y, startX, startY, distanceToCareAbout) < distanceToCareAbout)
                    {
                        collidedWithOther = hh;
                        sameTeamLoneUnitRadiusValue = langX;
                        break;
                    }
                }
            }

            // The spot is free. Lower-priority units queued above lose their settled flag, so the
            // early settled exit no longer skips them.
            if (collidedWithForeground == null && collidedWithOther == null)
            {
                //made it!
                for (int i = 0; i < objectsToMakeMove.Count; i++)
                {
                    ff = objectsToMakeMove[i];
                    if (ff != this)
                        ff.IsSettledAtLocation = false;
                }

                // Existing comment explains the 0,0 nudge; note that the nudge counts as a change
                // of position in the comparison that follows.
                if (startX == 0 && startY == 0)
                {  //if something lands at exactly 0,0, then it will never move in the various shifting math!  So shift it just a tiny bit.  That is below the level of a pixel, so you'll never see this.  It is generally due to objects being added without a location center
                    startX = 1;
                    startY = 1;
                }

                if (startX != LocationCenter.X || startY != LocationCenter.Y)
                {
                    // Mobile units being redirected get a destination, with both SetDestination
                    // flags false, instead of being moved instantly.
                    if (IsForRedirection && UnitData.MoveSpeed > 0)
                    {
                        //then we can't actually shift it; we have to make it give up its move order
                        SetDestination(ZenmevelPoint.Create(startX, startY), false, false);
                    }
                    else
                    {
                        LocationCenter = ZenmevelPoint.Create(startX, startY);
                        IsSettledAtLocation = true;
                    }
                }
                else
                {
                    IsSettledAtLocation = true;
                }
                break;
            }
            // Only the full scan adds to this list, so after this clear it stays empty while
            // passes use the recheck list.
            objectsToMakeMove.Clear();

            // One direction is drawn per call from the simulation's random source; every later
            // step moves along that same ray.
            if (!addedRandomX)
            {
                rotation = Mat.DegreesToRadiansF((FInt)Game.Instance.GameRandomSim.Next(0, 360));
                rotateSin = Mat.Sin(rotation);
                rotateCos = Mat.Cos(rotation);
                addedRandomX = true;
            }
            
            // Each step moves the spot by the blocker's radius plus 20 plus the current step size.
            // For example, a 50-radius blocker and a step of 10 move the spot 80 along the ray.
            startX += ((sameTeamLoneUnitRadiusValue + 20 + collisionShiftBy) * rotateCos).IntValue;
            startY += ((sameTeamLoneUnitRadiusValue + 20 + collisionShiftBy) * rotateSin).IntValue;

            loops++;
            ringsCheckedForPoints++;
            // Every fourth step adds this unit's radius to the step size, so the search speeds up
            // the longer it goes.
            if (loops > 3)
            {
                loops = 0;
                collisionShiftBy += UnitData.Immutable.LoneUnitRadius;
            }
        }
        objectsToRecheck.Clear();
        objectsToMakeMove.Clear();
        return true;
    }

    /// <summary>
    /// Plays a death sound based on owner and location, then scatters explosion effects around the
    /// unit if it is on screen.
    /// </summary>
    public void ExplodeNonSim()
    {
        if (Game.Instance.IsExportingUnitRelativeChart)
            return;
        if (UnitData.Immutable.MakesExplosionSoundOnDeath)
        { //big sound if it is visible!
            // The local player's own units in normal status use one sound on the viewed planet and
            // another elsewhere. Enemy units only make a sound on the viewed planet. Other units
            // make none.
            if (UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && this.ActionStatus == ActionStatus.Normal)
            {
                if (CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim)
                    Game.Instance.PlaySound("ShipExplode", SoundType.Explosion);
                else
                    Game.Instance.PlaySound("ShipExplodeAnotherSystem", SoundType.Explosion);
            }
            else if (CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim && !Player.AreSameTeam(UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                Game.Instance.PlaySound("ShipExplodeEnemy", SoundType.Explosion);
        }
        // The effects are visual only, so they are skipped for other planets, for the galaxy view,
        // and for units that did not render.
        if ((CurrentPlanet != Game.Instance.LocalCurrentPlanetNonSim || Game.Instance.ShowGalaxyView) || !DidRender)
            return; //don't bother if off screen

        int centerX = LocationCenter.X;
        int centerY = LocationCenter.Y;
        int maxDistance = UnitData.Immutable.LoneUnitRadius;
        int maxExplosions = 20;
        float drawScale = 1.0f;
        // Larger units get more and bigger explosions. A radius of 500 or more gives 150 and scale
        // 2.0, and 60 or more gives 80 and scale 1.8. Smaller units keep 20 at scale 1.0.
        if (maxDistance >= 500)
        {
            maxExplosions = 150;
            drawScale = 2.0f;
        }
        else if (maxDistance >= 60)
        {
            maxExplosions = 80;
            drawScale = 1.8f;
        }
        else if (maxDistance >= 60)
        {
            drawScale = 1.5f;
            maxExplosions = 50;
        }

        // The count is divided by 8 with a floor of 2, and the spread doubles. For example, a
        // 500-radius unit gets 18 explosions within 1000, and a 30-radius unit gets 2.
        maxDistance *= 2;
        maxExplosions /= 8;
        if (maxExplosions < 2)
            maxExplosions = 2;

        FInt rotation;
        int x;
        int Y = 0;
        for (int i = 0; i < maxExplosions; i++)
        {
            // Each offset takes a random angle, with separate random lengths for its x and y
            // parts.
            rotation = Mat.DegreesToRadiansF((FInt)Configuration.NonSimRandom.Next(0, 360));
            x = (Configuration.NonSimRandom.Next(0, maxDistance) * Mat.Cos(rotation)).IntValue;
            Y = (Configuration.NonSimRandom.Next(0, maxDistance) * Mat.Sin(rotation)).IntValue;
            AddExplosionNonSim(centerX + x, centerY + Y, drawScale);
        }
    }

    /// <summary>
    /// Uses a draw scale of 1.0.
    /// </summary>
    private void AddExplosionNonSim(int X, int Y)
    {
        AddExplosionNonSim(X, Y, 1.0f);
    }
    private void AddExplosionNonSim(int X, int Y, float DrawScale)
    {
        if (Game.Instance.IsExportingUnitRelativeChart)
            return;
        // Draws an explosion type at random from the unit's SelfExplosionTypes (the upper bound of
        // Next is excluded) and gives it a random rotation.
        OtherObject e = DatabaseContent.GetNewReusableObject(X, Y, this.CurrentPlanet, UnitData.Immutable.SelfExplosionTypes[Configuration.NonSimRandom.Next(0, UnitData.Immutable.SelfExplosionTypes.Length)]);
        e.MobileData.DrawScale = DrawScale;
        e.RotationRadians = Mat.DegreesToRadiansF((FInt)Configuration.NonSimRandom.Next(0, 360));
    }

    /// <summary>
    /// Places one explosion on the given planet at this unit's centre, sized to the requested
    /// radius, and plays its sound only when that planet is being viewed.
    /// </summary>
    public void AddSpecialCentralExplosionSim(Planet PlanetToAdd, ForegroundObjectType ExplosionType, int ExplosionRadius)
    {
        if (Game.Instance.IsExportingUnitRelativeChart)
            return;
        OtherObject e = DatabaseContent.GetNewReusableObject(LocationCenter.X, LocationCenter.Y, PlanetToAdd, ExplosionType);
        // Scales the effect from its type's radius to the requested one; for example, a radius of
        // 300 with a type radius of 150 gives scale 2.0.
        e.MobileData.DrawScale = ExplosionRadius / (float)e.TypeData.Radius;
        
        // The rotation comes from the simulation's random source, unlike the non-simulation
        // effects in this file.
        e.RotationRadians = Mat.DegreesToRadiansF((FInt)Game.Instance.GameRandomSim.Next(0, 360));

        if (PlanetToAdd == Game.Instance.LocalCurrentPlanetNonSim)
        {
            if (this.UnitData.Immutable.MakesExplosionSoundOnDeath)
            {
                string sound = e.GetShotSoundNonSim();
                // Players not on the unit's team hear the sound name with "Enemy" appended.
                if (!Player.AreSameTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor), this.UnitData.PlayerNumber))
                    Game.Instance.PlaySound(sound + "Enemy", SoundType.Weapon);
                else
                    Game.Instance.PlaySound(sound, SoundType.Weapon);
            }
        }
    }

    /// <summary>
    /// Spawns a small explosion within a quarter of the unit's radius of its centre, and stamps the
    /// planet's last-fired-on time for the local player's units.
    /// </summary>
    public void DisplayShotImpact()
    {
        if (Game.Instance.IsExportingUnitRelativeChart)
            return;


        int maxDistance = UnitData.Immutable.LoneUnitRadius / 4;

        FInt rotation = Mat.DegreesToRadiansF((FInt)Configuration.NonSimRandom.Next(0, 360));
        int x = (Configuration.NonSimRandom.Next(0, maxDistance) * Mat.Cos(rotation)).IntValue;
        int Y = (Configuration.NonSimRandom.Next(0, maxDistance) * Mat.Sin(rotation)).IntValue;

        OtherObject e = DatabaseContent.GetNewReusableObject(LocationCenter.X + x, LocationCenter.Y + Y, this.CurrentPlanet, ForegroundObjectType.ExplosionSmall);
        e.RotationRadians = Mat.DegreesToRadiansF((FInt)Configuration.NonSimRandom.Next(0, 360));

        // Minor-faction units and units belonging to other players do not update the planet's
        // last-fired-on time.
        if (CurrentPlanet != null && UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && this.ActionStatus != ActionStatus.MinorFaction)
            CurrentPlanet.LocalPlayerLastFiredOnNonSim = Game.Instance.GameSecond;
    }

    /// <summary>
    /// Spawns the unit's shield effect at the impact point on the viewed planet, and stamps the
    /// last-fired-on time as in DisplayShotImpact.
    /// </summary>
    public void ShieldBlockNonSim(ZenmevelPoint CenterPoint)
    {
        if (CurrentPlanet != Game.Instance.LocalCurrentPlanetNonSim || Game.IsUILess)
            return; //don't bother if off screen

        OtherObject e = DatabaseContent.GetNewReusableObject(CenterPoint.X, CenterPoint.Y, this.CurrentPlanet, UnitData.Immutable.ShieldType);

        if (CurrentPlanet != null && UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && ActionStatus != ActionStatus.MinorFaction)
            CurrentPlanet.LocalPlayerLastFiredOnNonSim = Game.Instance.GameSecond;
    }

    /// <summary>
    /// Runs the unit's periodic searches. Each search runs only when the player's throttle category
    /// grants permits, and the value the search returns is then deducted from that category.
    /// </summary>
    public void TryFindOtherTargets()
    {
        // Profiling applies only to the orbital command station of the planet named for profiling,
        // and only around the munitions boost search.
        bool shouldProfile = Game.DoProfilingLevel >= ProfilingReportNesting.LocalPlanetAndUnitTypes && this.CurrentPlanet != null && this.CurrentPlanet.Name == Game.ProfilingPlanetName && this == this.CurrentPlanet.OrbitalCommandStation;

        // An AI engineer at a system controlled by another team may retreat; this costs one
        // permit, and a successful retreat ends this method.
        if (this.UnitData.Player.Type == PlayerType.AI && this.UnitData.Immutable.ShipType == ShipType.Engineer)
        { //we have AI engineers sometimes just sit around a yards instead of trying to help people, so we need to run special rules for those engineers
            if (CurrentPlanet != null && !Player.AreSameTeam(this.UnitData.PlayerNumber, CurrentPlanet.ControllingPlayer)) //if we are at a hostile system
            {
                if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryAIEngineerRetreat))
                {
                    PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryAIEngineerRetreat, 1);
                    if (CheckForAIEngineerRetreat())
                        return;
                }
            }
        }

        bool isNomadicAI = this.IsFreeRoaming && this.ActionStatus == ActionStatus.Normal && this.UnitData.Player.GalaxySettings.FRDLimitedTo80000;

        // Only the first matching branch of this chain runs: assist, multi-repair, rebuild,
        // cleanup or swallow. The assist, rebuild and cleanup searches also require no player-set
        // destination and no queued commands.
        if (this.UnitData.Immutable.EngineeringRange > 0 && !IsDestinationSetByPlayer && (this.CurrentCommands == null || this.CurrentCommands.Count == 0 || this.UnitData.Immutable.IsChampionOrNebulaUnitThatShouldCheckTryAssistEvenWithOrders) && !this.UnitData.Immutable.RepairsAllNearby)
        { //check repairs sometimes
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindAssistTarget))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindAssistTarget, TryFindAssistTarget(isNomadicAI));
        }
        else if (this.UnitData.Immutable.RepairsAllNearby)
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindMultiRepairTargets(isNomadicAI));
        }
        else if (this.UnitData.Immutable.RebuildsShips && !IsDestinationSetByPlayer && (this.CurrentCommands == null || this.CurrentCommands.Count == 0))
        { //check rebuilds sometimes
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindRebuildTarget(isNomadicAI));
        }
        else if (this.UnitData.Immutable.CleansUpRemains && !IsDestinationSetByPlayer && (this.CurrentCommands == null || this.CurrentCommands.Count == 0))
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindCleanupTarget(isNomadicAI));
        }
        else if (this.UnitData.Immutable.SwallowsEnemyShips)
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindTargetToSwallow());
        }

        if (this.UnitData.Immutable.AIHidesAtNearestCommandPost && this.UnitData.Player.Type == PlayerType.AI && this.CurrentPlanet != null)
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindPlaceToHideAICivilianShip());
        }

        if (this.UnitData.Immutable.TachyonBeamRange > 0)
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindTachyonTargets))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindTachyonTargets, TryFindTachyonTargets());
        }

        if (this.UnitData.Immutable.CloakingBoostRange > 0)
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindCloakingBoostTargets(null));
            // The boosted list is walked even when no permit was granted, so targets from an
            // earlier search are refreshed again.
            if (CloakingBoostObjects != null)
            {
                ForegroundObject f;
                for (int i = 0; i < CloakingBoostObjects.Count; i++)
                {
                    f = CloakingBoostObjects[i];
                    // Cloaked targets have their CloakingNoneSeconds reset to zero along with the
                    // boost timestamp.
                    f.LastCloakingBoostedGameSecond = Game.Instance.GameSecond;
                    if (f.UnitData.Immutable.HasCloaking)
                        f.CloakingNoneSeconds = 0;
                }
            }
        }

        // Exo-shield units search around the object they guard; this search is not throttled and
        // its cost is not deducted.
        if (UnitData.Immutable.ExoShieldShipType != ShipType.None && GuardingObject != null)
        {
            TryFindCloakingBoostTargets(GuardingObject);
            if (CloakingBoostObjects != null)
            {
                ForegroundObject f;
                for (int i = 0; i < CloakingBoostObjects.Count; i++)
                {
                    f = CloakingBoostObjects[i];
                    f.LastCloakingBoostedGameSecond = Game.Instance.GameSecond;
                    if (f.UnitData.Immutable.HasCloaking)
                        f.CloakingNoneSeconds = 0;
                }
            }
        }


        if (this.UnitData.Immutable.MunitionsBoostRange > 0)
        {
            if (shouldProfile)
                Game.ProfilingStopwatchSet.StartRecordingAgainstSample("MunitionsBoostRange");

            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindMunitionsBoostTargets());

            if (shouldProfile)
                Game.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("MunitionsBoostRange");
        }

        if (this.UnitData.Immutable.ShieldBoostRange > 0)
        {
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.TryFindOther, TryFindArmorBoostTargets());
        }

        // Player-owned command stations run their construction logic at most once a second, and
        // only after existing for more than two seconds on a supplied planet.
        if ((UnitData.Immutable.ShipType == ShipType.Command_Station || UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationMobileBuilderFoldout)
            && !IsSelfBuilding && ExistedSinceGameSecond < (Game.Instance.GameSecond - 2)
            && CurrentRollup != null && UnitData.Player.Type != PlayerType.AI && CurrentPlanet != null && LastCommandStationLogicSecond < Game.Instance.GameSecond - 1 && CurrentRollup.PlanetHasSupply)
        { //command stations check for self-construct
            if (PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, ActionThrottlingCategory.DoCommandStationLogic))
                PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, ActionThrottlingCategory.DoCommandStationLogic, DoCommandStationLogic(UnitData.Immutable.ShipType == ShipType.Command_Station || UnitData.Player.GalaxySettings.PreventGalaxyAutoBuildOnAllyPlanets == false, true));
        }
    }
}
