/*
 * Simulates and draws the non-unit objects on a planet, such as shots, explosions, wormholes and
 * energy capsules, and settles what a shot does when it lands. Shared per-type settings come from
 * an OtherObjectTypeData entry, and per-instance movement, shot and wormhole state sit in
 * MobileData. MoveOther steers an object each simulation step and re-aims or drops a shot whose
 * target is gone. SetShotObjectToKill keeps the target's incoming-damage totals in step with that
 * shot. DoShotHit then applies beam, railgun, area or single-target damage, and the static helpers
 * settle the per-player reclamation, reprocessing and overload tallies when a unit dies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Universal;
using UnityEngine;

public class OtherObject
{
    /// <summary>
    /// Shots whose ShotAttackRange exceeds this value book their pending damage in a target's
    /// SniperIncomingShotDamage instead of NonSniperIncomingShotDamage. The same test picks the
    /// bucket both when the damage is added and when it is taken back off.
    /// </summary>
    public const int SNIPER_SHOT_RANGE_THRESHOLD = 10000000;

    /// <summary>
    /// Center of the object in game units; display bounds, movement, range checks and drawing all
    /// read it.
    /// </summary>
    public ZenmevelPoint LocationCenter = ZenmevelPoint.Create(0, 0);
    /// <summary>
    /// Set from TypeData.GetAnimatorForUse on every initialization. Its end-of-animation flag
    /// removes objects whose type dies with the animator, and Render may swap it for another
    /// animator on offroad wormholes.
    /// </summary>
    public ForegroundObjectAnimator Animator = null;
    /// <summary>
    /// Shared per-type settings looked up in the constructor; everything that branches on type
    /// reads this, including the CurrentPlanet setter's choice of planet list.
    /// </summary>
    public OtherObjectTypeData TypeData = null;
    /// <summary>
    /// Present only when the type needs it. Shot and wormhole data are stored on it, so a type that
    /// needs either of those also needs this.
    /// </summary>
    public OtherObjectMobileData MobileData = null;

    #region RotationRadians
    /// <summary>
    /// Written only through the property below so that the cached degree value stays matched to it.
    /// </summary>
    private FInt rotationRadians = Mat.Zero;
    public FInt RotationRadians
    {
        get
        {
            return rotationRadians;
        }
        set
        {
            // Comparing the raw fixed-point values skips the float conversion when the angle is
            // unchanged, which is common because MoveOther re-sets the heading on most steps.
            if (rotationRadians.RawValue == value.RawValue) return;
            rotationRadians = value;
            // Degrees are cached here for Render, which passes degrees to its draw calls, so
            // simulation code never does the conversion itself.
            rotationDegreesNonSim = value.ToFloatNonSimRadiansToDegrees();
        }
    }
    #endregion RotationRadians

    /// <summary>
    /// Render-only copy of RotationRadians in degrees, written solely by the RotationRadians
    /// setter.
    /// </summary>
    private float rotationDegreesNonSim = 0;

    /// <summary>
    /// Set whenever the object should go away: timed out, arrived, target lost, or shot blocked.
    /// The update methods return early once it is set, and Render draws nothing for it.
    /// </summary>
    public bool ToBeRemoved = false;

    /// <summary>
    /// Guard for RemovalEventCleanup, so its list removal and target release run once no matter how
    /// often it is called.
    /// </summary>
    public bool HasBeenRemoved = false;

    public bool DidRender = false;

    /// <summary>
    /// Builds a square around the center. With Radius 50 at (1000, 2000), the rectangle starts at
    /// (950, 1950) and uses Radius2X as both width and height.
    /// </summary>
    public ZenmevelRectangle CalculateDisplayBounds()
    {
        return ZenmevelRectangle.Create(LocationCenter.X - TypeData.Radius, LocationCenter.Y - TypeData.Radius, TypeData.Radius2X, TypeData.Radius2X);
    }

    #region Other

    #region OtherPlanet
    /// <summary>
    /// Backing field. Assigning it directly skips the planet-list bookkeeping that the property
    /// does.
    /// </summary>
    public Planet currentPlanet = null;
    /// <summary>
    /// Keeps the object in the right per-type list of whichever planet holds it, so planet code can
    /// walk shots, movers, resources and static objects separately.
    /// </summary>
    public Planet CurrentPlanet
    {
        get
        {
            return currentPlanet;
        }
        set
        {
            // Removal runs against the old planet before the field changes, so the getter still
            // returns the old value here. The list picked must match the one used when adding,
            // which holds as long as TypeData does not change while the object sits on a planet.
            if (currentPlanet != null)
            {//remove from old.
                switch (TypeData.Type)
                {
                    // Energy capsules and wormholes are kept both in their own list and in
                    // FgResources, so both lists are updated together.
                    case ForegroundObjectType.EnergyCapsule:
                        CurrentPlanet.FgEnergyCapsules.Remove(this);
                        CurrentPlanet.FgResources.Remove(this);
                        break;
                    case ForegroundObjectType.Wormhole:
                        CurrentPlanet.FgWormholes.Remove(this);
                        CurrentPlanet.FgResources.Remove(this);


                        break;
                    default:
                        // Shots and explosions go to one list, anything that moves in or outside
                        // the simulation to another, and the rest to FgOther. The adding branch
                        // below repeats the same test order.
                        if (TypeData.IsShot || TypeData.IsExplosion)
                            CurrentPlanet.FgOtherShotsExplosions.Remove(this);
                        else if (TypeData.MoveSpeed > 0 || TypeData.MovesNonSim)
                            CurrentPlanet.FgOtherMoving.Remove(this);
                        else
                            CurrentPlanet.FgOther.Remove(this);
                        break;
                }
            }
            // The field is assigned before adding, so CurrentPlanet below now names the new
            // planet. Assigning null only removes the object.
            currentPlanet = value;
            if (currentPlanet != null)
            {//add to new
                switch (TypeData.Type)
                {
                    case ForegroundObjectType.EnergyCapsule:
                        CurrentPlanet.FgEnergyCapsules.Add(this);
                        CurrentPlanet.FgResources.Add(this);
                        break;
                    case ForegroundObjectType.Wormhole:
                        CurrentPlanet.FgWormholes.Add(this);
                        CurrentPlanet.FgResources.Add(this);

                        break;
                    default:
                        if (TypeData.IsShot || TypeData.IsExplosion)
                            CurrentPlanet.FgOtherShotsExplosions.Add(this);
                        else if (TypeData.MoveSpeed > 0 || TypeData.MovesNonSim)
                            CurrentPlanet.FgOtherMoving.Add(this);
                        else
                            CurrentPlanet.FgOther.Add(this);
                        break;
                }
            }
        }
    }
    #endregion OtherPlanet

    #region OtherObjectConstructor
    public OtherObject(int CenterX, int CenterY, Planet CurrentPlanet, ForegroundObjectType Type)
    {
        // Type entries are cached in a static list indexed by the enum value. The first object of
        // a type builds the entry (marked slow), and later objects reuse it.
        TypeData = OtherObjectTypeData.List[(int)Type];
        if (TypeData == null)
        {
            OtherObjectTypeData.List[(int)Type] = new OtherObjectTypeData(Type); //SLOW
            TypeData = OtherObjectTypeData.List[(int)Type];
        }

        // Sub-objects are created in dependency order: shot and wormhole data are stored on
        // MobileData, so MobileData must exist first.
        if (TypeData.NeedsMobileData)
            MobileData = new OtherObjectMobileData();
        if (TypeData.NeedsShotData)
            MobileData.ShotData = new OtherObjectShotData();
        if (TypeData.NeedsWormholeData)
            MobileData.WormholeData = new OtherObjectWormholeData();

        // Position, timers and animator are set before the planet is assigned, so the object is
        // complete by the time it appears in the planet's lists.
        InitializeOtherObjeect(CenterX, CenterY);

        this.CurrentPlanet = CurrentPlanet;
    }
    #endregion OtherObjectConstructor

    #region OtherObjectReusingCode
    /// <summary>
    /// Sets the per-spawn state: center, start second, lifetime and animator. It does not touch
    /// planet membership or shot targets; the constructor assigns the planet afterwards.
    /// </summary>
    public void InitializeOtherObjeect(int CenterX, int CenterY)
    {
        LocationCenter = ZenmevelPoint.Create(CenterX, CenterY);
        if (MobileData != null)
        {
            // Clamped to at least 1, so an object spawned at game second 0 still records a nonzero
            // start.
            MobileData.ExistedSinceGameSecond = Game.Instance.GameSecond;
            if (MobileData.ExistedSinceGameSecond < 1)
                MobileData.ExistedSinceGameSecond = 1;
            // A negative starting value means MoveNonSim's countdown never fires, because that
            // method only counts down while the value is at least 0.
            MobileData.RemainingSecondsNonSim = TypeData.StartingRemainingSecondsNonSim;
        }
        Animator = TypeData.GetAnimatorForUse();
    }
    #endregion OtherObjectReusingCode

    #endregion Other

    #region Actions

    /// <summary>
    /// Advances an object by one simulation step. A shot first checks its target: it hits across
    /// planets, re-targets, or gives up, and then checks now and then for straying. Every object
    /// then honors its visibility delay, animator death and spin, and finally moves toward
    /// MobileData.DestinationPoint. RecalculateFull forces a fresh heading instead of reusing the
    /// last step's offset.
    /// </summary>
    public void MoveOther(bool RecalculateFull)
    {
        // Objects that move outside the simulation are handled by MoveNonSim and do nothing here.
        if (TypeData.MovesNonSim) return; //code removed for this type

        if (TypeData.IsShot)
        {
            // Shots chase moving targets, so their heading is recomputed on every step instead of
            // being dead-reckoned.
            RecalculateFull = true;
            // The target has left for another planet. The hit is applied there through
            // DoShotHit(true), then the shot releases its target, which takes the booked damage
            // back off, and the shot is flagged for removal.
            if (MobileData.ShotData.FGObjectToKill != null
                && MobileData.ShotData.FGObjectToKill.CurrentPlanet != CurrentPlanet)
            {
                DoShotHit(true); //retain this shot going to the other planet
                SetShotObjectToKill(null, null, false, 0, 0, null);
                ToBeRemoved = true;
                return;
            }
            else if ((MobileData.ShotData.FGObjectToKill == null
                || MobileData.ShotData.FGObjectToKill.ToBeRemoved
                || MobileData.ShotData.FGObjectToKill.CurrentPlanet != CurrentPlanet)
                && (MobileData.ShotData.OtherObjectToKill == null
                   || MobileData.ShotData.OtherObjectToKill.ToBeRemoved
                   || MobileData.ShotData.OtherObjectToKill.CurrentPlanet != CurrentPlanet))
            {
                // Reached only when neither kind of target is still valid on this planet. The shot
                // tries to pick a fresh target from its shooter's candidate list; if none is
                // found, it is removed below.
                bool NoOneToShoot = true;
                if (MobileData.ShotData.ShotBy != null)
                {
                    if (TypeData.CanAcquireNewTargetIfFirstGoesAway)
                    {
                        ForegroundObject fgShotBy = MobileData.ShotData.ShotBy;
                        if (fgShotBy != null)
                        {
                            // The shooter's own list of candidate targets. When the list is null,
                            // no re-targeting happens and the shot is dropped.
                            List<ForegroundObject> Working = fgShotBy.BestObjectsToKillWorking;
                            if (Working != null)
                            {
                                ForegroundObject BestTarget = null;
                                int BestTargetRange = 0;
                                ForegroundObject bestUnitToKill = null;
                                ForegroundObject bestUnitThatMightBlockShot = null;
                                ForegroundObject PotentialFGObjectToKill;
                                int DoubleCheckRange;
                                ForegroundObject bestTargetingShotBlocker = null;
                                ForegroundObject bestTargetingShotBlockerBodyguard = null; //cant use
                                ForegroundObject bestTargetingShotBlockerForceField = null; //this stops that shot, too!
                                int wouldBeBlocked;
                                // Picks the nearest valid candidate with hysteresis: a later
                                // candidate replaces the best only if it is at least 500 units
                                // closer. With a best of 3000, a candidate at 2600 is skipped
                                // (3100 is not below 3000), but one at 2400 is taken (2900 is).
                                for (int x = 0; x < Working.Count; x++)
                                {
                                    PotentialFGObjectToKill = Working[x];
                                    // Candidates that are dead, being removed, waiting to
                                    // regenerate elsewhere, or on another planet are never chosen.
                                    if (PotentialFGObjectToKill.ToBeRemoved
                                        || PotentialFGObjectToKill.CurrentPlanet != CurrentPlanet
                                        || PotentialFGObjectToKill.Health <= 0
                                        || PotentialFGObjectToKill.ToBeRegeneratedOnAnotherPlanet)
                                        continue; //can't use, so look for a new one
                                    DoubleCheckRange = Mat.VeryBasicWrongRange(LocationCenter, PotentialFGObjectToKill.LocationCenter);
                                    if (BestTarget == null || DoubleCheckRange + 500 < BestTargetRange) //just look for distance, unless it would be at least 500 units "better"
                                    {
                                        // Fills the blocker refs for this candidate. A candidate
                                        // guarded by a bodyguard is passed over, while one with a
                                        // shot blocker keeps that blocker as the unit that
                                        // actually takes the hit.
                                        fgShotBy.GetCounterShooterIfAny(PotentialFGObjectToKill, ref bestTargetingShotBlockerForceField, ref bestTargetingShotBlockerBodyguard, ref bestTargetingShotBlocker, out wouldBeBlocked);
                                        if (bestTargetingShotBlockerBodyguard != null) continue;
                                        BestTarget = PotentialFGObjectToKill; //this is the new alternate target
                                        BestTargetRange = DoubleCheckRange;

                                        bestUnitToKill = bestTargetingShotBlocker;
                                        // A second call on the blocker itself finds any force
                                        // field standing in front of the blocker. That field
                                        // becomes the object that may stop the shot.
                                        if (bestUnitToKill != null)
                                            fgShotBy.GetCounterShooterIfAny(bestUnitToKill, ref bestTargetingShotBlockerForceField, ref bestTargetingShotBlockerBodyguard, ref bestTargetingShotBlocker, out wouldBeBlocked);
                                        bestUnitThatMightBlockShot = bestTargetingShotBlockerForceField;

                                        // The search ends early at a range of 500 or less, or when
                                        // the target or the unit taking its shots draws all
                                        // incoming missiles, since nothing later in the list could
                                        // win.
                                        if (BestTargetRange <= 500 || BestTarget.UnitData.Immutable.AttractsAllIncomingMissiles
                                         || bestUnitToKill != null && bestUnitToKill.UnitData.Immutable.AttractsAllIncomingMissiles)
                                            break; //stop looking if we're close enough, or if the target or the unit taking its shots draws all incoming missiles
                                    }
                                }
                                if (BestTarget != null)
                                {
                                    NoOneToShoot = false;
                                    int NewShotDamage = 0;
                                    int NewShotEngineDamage = 0;
                                    bool thisUnitIsProtectedByAForceFieldToo = false;
                                    int percentOfArmorDamageDone = 0;
                                    // Damage is computed against the chosen target and blocker
                                    // before the target is swapped to the blocker, so
                                    // SetShotObjectToKill receives a target and damage numbers
                                    // that belong together.
                                    fgShotBy.ComputeShotDamage(ref BestTarget, bestUnitToKill, ref NewShotDamage, ref NewShotEngineDamage, ref thisUnitIsProtectedByAForceFieldToo, ref percentOfArmorDamageDone, false, false);
                                    BestTarget = bestUnitToKill == null ? BestTarget : bestUnitToKill;
                                    SetShotObjectToKill(BestTarget, null, false, NewShotDamage, NewShotEngineDamage, bestUnitThatMightBlockShot);
                                    // The block circle is the force field's current radius when
                                    // the blocker projects one, otherwise the target's own radius.
                                    // The movement code below explodes the shot when it enters
                                    // that circle.
                                    if (bestUnitThatMightBlockShot != null)
                                    {
                                        if (bestUnitThatMightBlockShot.UnitData.Immutable.CreatesForceField)
                                        {
                                            MobileData.ShotData.ShotBlockedRadius = bestUnitThatMightBlockShot.CurrentForceFieldRadius;
                                            MobileData.ShotData.ShotBlockedCenter = bestUnitThatMightBlockShot.LocationCenter;
                                        }
                                        else
                                        {
                                            MobileData.ShotData.ShotBlockedRadius = BestTarget.UnitData.Immutable.LoneUnitRadius;
                                            MobileData.ShotData.ShotBlockedCenter = BestTarget.LocationCenter;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This sits inside the ShotBy null check, so a shot that has no shooter never
                    // resets anyone's recharge.
                    if (NoOneToShoot
                        && MobileData.ShotData.ShotBy.AttackRechargeSeconds > 1
                        && MobileData.ShotData.ShotBy.GetEffectiveNumberOfSecondaryShots() == 0
                        && !MobileData.ShotData.IsShotBeingCountered
                        && !MobileData.ShotData.ShotBy.UnitData.Immutable.BeamWeaponUsesPerFrameLogic
                        ) //if we prepared a shot, then removed as if we were just canceling it, set it to be ready to shoot so long as it didn't have a secondary shot
                    {
                        MobileData.ShotData.ShotBy.AttackRechargeSeconds = 1;
                    }
                }

                // Clearing the target before removal takes this shot's pending damage back off the
                // old target.
                if (NoOneToShoot)
                {//if no one target, nor has a better one, then do nothing
                    SetShotObjectToKill(null, null, false, 0, 0, null);
                    ToBeRemoved = true;
                    return;
                }
            }

            // The stray check runs on every 25th step: the counter passes 24, is reset to 0, and
            // the check follows. Counter-shots and shots being countered never take part.
            MobileData.CheckSkipCount++;
            if (MobileData.CheckSkipCount > 24
                && !MobileData.ShotData.IsCounterShot
                && !MobileData.ShotData.IsShotBeingCountered)
            {//every so often, drop shots that have strayed too far from their target
                MobileData.CheckSkipCount = 0;
                // Allowed drift is the shot's attack range plus the target's radius plus 10000.
                // With a range of 5000 and a radius of 200, a shot farther than 15200 from its
                // target is dropped.
                int maxStrayRange = MobileData.ShotData.ShotAttackRange
                    + (MobileData.ShotData.FGObjectToKill != null ? MobileData.ShotData.FGObjectToKill.UnitData.Immutable.LoneUnitRadius : 0)
                    + 10000;
                if (MobileData.ShotData.FGObjectToKill != null)
                {
                    if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, MobileData.ShotData.FGObjectToKill.LocationCenter, maxStrayRange) > maxStrayRange)
                    {
                        SetShotObjectToKill(null, null, false, 0, 0, null);
                        ToBeRemoved = true;
                        return;
                    }
                }
                else if (MobileData.ShotData.OtherObjectToKill != null)
                {
                    if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, MobileData.ShotData.OtherObjectToKill.LocationCenter, maxStrayRange) > maxStrayRange)
                    {
                        SetShotObjectToKill(null, null, false, 0, 0, null);
                        ToBeRemoved = true;
                        return;
                    }
                }
            }
        }

        // While the delay lasts, the object neither moves nor spins, and Render skips it too. The
        // delay counts down by one per step.
        if (MobileData.VisibilityDelay > 0)
        {
            MobileData.VisibilityDelay--;
            return;
        }

        // Animator-bound objects die once their animation has played out. The early return below
        // also catches objects flagged earlier in this step.
        if (TypeData.DiesWithAnimatorNonSim)
        {
            if (Animator != null && Animator.counter.HasHitEnd)
                ToBeRemoved = true;
        }
        if (ToBeRemoved) return;

        // Spin wraps by resetting to one step past zero instead of subtracting a full turn, so any
        // overshoot past 2π is dropped.
        if (TypeData.OtherRotationSpeed > 0)
        {
            RotationRadians += TypeData.OtherRotationSpeed;
            if (RotationRadians > Mat.TwoPIF)
                RotationRadians = TypeData.OtherRotationSpeed;
        }

        // During the emission delay, the shot rides on the shooter's center and counts down by the
        // per-frame fraction of a second. Without a shooter, the delay ends at once and movement
        // starts on the next step.
        if (TypeData.IsShot && MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond > Mat.Zero)
        {//still waiting to leave the shooter, so stay with it
            if (MobileData.ShotData.ShotBy != null)
            {
                MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond -= Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                LocationCenter = MobileData.ShotData.ShotBy.LocationCenter;
            }
            else
                MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond = Mat.Zero;
        }
        else if (TypeData.MoveSpeed > 0 && !Mat.IsPointEmpty(MobileData.DestinationPoint))
        {
            // Movement happens only for types with a positive speed and a destination that is not
            // empty. The locals start from the current center, and the new position is applied
            // only at the end.
            int newX = LocationCenter.X;
            int newY = LocationCenter.Y;
            ZenmevelPoint currentLocation = LocationCenter;
            int effectiveMoveSpeed = TypeData.MoveSpeed;
            int rangeToDestination;

            // Unblocked, uncountered shots move at least as fast as their target, or any tractor
            // beam holding it, plus 40, after all are scaled by the combat style. A target with a
            // table speed of 60 gives 100. Under FastAndDangerous that doubles to 200, so a shot
            // of base speed 80 moves 200 instead of 160.
            if (TypeData.IsShot && !MobileData.ShotData.IsShotBlocked && !MobileData.ShotData.IsShotBeingCountered)
            {//shots must always be able to catch up with their targets
                int targetMoveSpeed = 0;
                int tractorMoveSpeed = 0;
                if (MobileData.ShotData.FGObjectToKill != null)
                {
                    targetMoveSpeed = MobileData.ShotData.FGObjectToKill.EffectiveMoveSpeed;
                    // A unit target's effective speed is turned into a per-step distance through
                    // the performance table before comparison. An OtherObject target's MoveSpeed
                    // is used as is.
                    targetMoveSpeed = Game.Instance.Options.Performance.MoveSpeedTable[targetMoveSpeed];
                    if (MobileData.ShotData.FGObjectToKill.HeldByTractorBeam != null)
                    {
                        tractorMoveSpeed = MobileData.ShotData.FGObjectToKill.HeldByTractorBeam.EffectiveMoveSpeed;
                        tractorMoveSpeed = Game.Instance.Options.Performance.MoveSpeedTable[tractorMoveSpeed];
                    }
                }
                else if (MobileData.ShotData.OtherObjectToKill != null)
                    targetMoveSpeed = MobileData.ShotData.OtherObjectToKill.TypeData.MoveSpeed;
                targetMoveSpeed += 40;
                tractorMoveSpeed += 40;
                switch (Game.Instance.Options.CurrentCombatStyle)
                {
                    case CombatStyle.FastAndDangerous:
                        effectiveMoveSpeed <<= 1;
                        targetMoveSpeed <<= 1;
                        tractorMoveSpeed <<= 1;
                        break;
                    case CombatStyle.Blitz:
                        effectiveMoveSpeed <<= 2;
                        targetMoveSpeed <<= 2;
                        tractorMoveSpeed <<= 2;
                        break;
                }
                if (targetMoveSpeed > effectiveMoveSpeed)
                    effectiveMoveSpeed = targetMoveSpeed;
                if (tractorMoveSpeed > effectiveMoveSpeed)
                    effectiveMoveSpeed = tractorMoveSpeed;
            }

            // Full recalculation happens on the first move, when forced, or when within one step
            // plus 10 of the destination, so the final step can land exactly. Otherwise the
            // previous step's offset is reused.
            rangeToDestination = Mat.VeryBasicWrongRange(currentLocation, MobileData.DestinationPoint);
            if ((MobileData.LastMovedX == 0 && MobileData.LastMovedY == 0)
                || RecalculateFull
                || rangeToDestination < effectiveMoveSpeed + 10)
            {
                ZenmevelPoint destination = MobileData.DestinationPoint;
                int distanceX = Math.Abs(currentLocation.X - destination.X);
                int distanceY = Math.Abs(currentLocation.Y - destination.Y);
                int moveX = distanceX;
                int moveY = distanceY;
                int maxMoveX, maxMoveY;
                // Speed is split across the axes in proportion to each axis distance. With speed
                // 100, dx 300, dy 400 and a reported distance of 500, the step is 60 by 80. A
                // purely vertical move puts all the speed on Y.
                if (moveX == 0)
                {
                    maxMoveX = 0;
                    maxMoveY = effectiveMoveSpeed;
                }
                else
                {
                    FInt speed = (FInt)effectiveMoveSpeed;
                    FInt totalDistance = (FInt)Mat.ApproxDistanceBetweenPointsFast(currentLocation, destination, -1);
                    maxMoveX = (speed * moveX / totalDistance).ToInt();
                    maxMoveY = (speed * moveY / totalDistance).ToInt();
                }
                // Each axis moves by the smaller of its remaining distance and its share, so it
                // never overshoots. A share that rounds to 0 still moves 1 unit while distance
                // remains, which keeps shallow angles from stalling on one axis.
                if (moveX > maxMoveX)
                {
                    if (maxMoveX == 0 && effectiveMoveSpeed != 0)
                        moveX = 1;
                    else
                        moveX = maxMoveX;
                }
                if (moveY > maxMoveY)
                {
                    if (maxMoveY == 0 && effectiveMoveSpeed != 0)
                        moveY = 1;
                    else
                        moveY = maxMoveY;
                }
                bool movingRight = currentLocation.X < destination.X;
                bool movingDown = currentLocation.Y < destination.Y;

                // The heading is updated only while the object is farther than its own radius from
                // the destination, so it does not swing around on arrival.
                if (rangeToDestination > TypeData.Radius)
                {//face the direction of travel
                    if (distanceX == 0)
                    {
                        if (distanceY == 0)
                            RotationRadians = Mat.CommonRotationAngleRadians_0;
                        else if (movingDown)
                            RotationRadians = Mat.CommonRotationAngleRadians_90;
                        else
                            RotationRadians = Mat.CommonRotationAngleRadians_270;
                    }
                    else if (distanceY == 0)
                    {
                        if (movingRight)
                            RotationRadians = Mat.CommonRotationAngleRadians_0;
                        else
                            RotationRadians = Mat.CommonRotationAngleRadians_180;
                    }
                    else
                    {
                        // Angles are built from a multiple of 45 degrees plus a table lookup. The
                        // ratio is always the smaller distance over the larger, or one minus that,
                        // so the index stays a raw fixed-point value between zero and one. Y grows
                        // downward here, so 90 faces down.
                        bool mostlyHorizontal = distanceY < distanceX;
                        FInt angle;
                        if (movingDown)
                        {
                            if (movingRight)
                            {
                                if (mostlyHorizontal)
                                {
                                    angle = Mat.CommonRotationAngleRadians_0;
                                    // Down-right and mostly horizontal: 0 plus the angle for
                                    // dy/dx. Equal distances take the other branch, which uses the
                                    // 45 base plus the entry for a ratio of 0.
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)distanceY / (FInt)distanceX).RawValue];
                                }
                                else
                                {
                                    angle = Mat.CommonRotationAngleRadians_45;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - (FInt)distanceX / (FInt)distanceY).RawValue];
                                }
                            }
                            else
                            {
                                if (!mostlyHorizontal)
                                {
                                    angle = Mat.CommonRotationAngleRadians_90;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)distanceX / (FInt)distanceY).RawValue];
                                }
                                else
                                {
                                    angle = Mat.CommonRotationAngleRadians_135;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - (FInt)distanceY / (FInt)distanceX).RawValue];
                                }
                            }
                        }
                        else
                        {
                            if (!movingRight)
                            {
                                if (mostlyHorizontal)
                                {
                                    angle = Mat.CommonRotationAngleRadians_180;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)distanceY / (FInt)distanceX).RawValue];
                                }
                                else
                                {
                                    angle = Mat.CommonRotationAngleRadians_225;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - (FInt)distanceX / (FInt)distanceY).RawValue];
                                }
                            }
                            else
                            {
                                if (!mostlyHorizontal)
                                {
                                    angle = Mat.CommonRotationAngleRadians_270;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)distanceX / (FInt)distanceY).RawValue];
                                }
                                else
                                {
                                    angle = Mat.CommonRotationAngleRadians_315;
                                    angle.RawValue += Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - (FInt)distanceY / (FInt)distanceX).RawValue];
                                }
                            }
                        }
                        // Assigning through the property also refreshes the cached degree value
                        // that Render draws with.
                        RotationRadians = angle;
                    }
                }

                if (movingRight)
                    newX += moveX;
                else
                    newX -= moveX;
                if (movingDown)
                    newY += moveY;
                else
                    newY -= moveY;

                // Arrival is tested against the position before this step's move. Shots with a
                // target also count as arrived when within one step, since the target keeps
                // moving.
                bool arrived = LocationCenter == MobileData.DestinationPoint;
                if (!arrived && TypeData.IsShot
                    && (MobileData.ShotData.FGObjectToKill != null || MobileData.ShotData.OtherObjectToKill != null))
                    arrived = rangeToDestination <= effectiveMoveSpeed;
                // Both branches clear the destination to (0,0); RemovedAtDestination only adds the
                // removal flag.
                if (arrived)
                {
                    if (TypeData.RemovedAtDestination)
                    {
                        ToBeRemoved = true;
                        MobileData.DestinationPoint = ZenmevelPoint.Create(0, 0);
                    }
                    else
                        MobileData.DestinationPoint = ZenmevelPoint.Create(0, 0);
                }
                else if (TypeData.IsShot)
                {//keep following the target
                    // A shot that has not arrived steers toward its target's current center for
                    // the next step, but only while the target shares this planet.
                    if (MobileData.ShotData.FGObjectToKill != null && MobileData.ShotData.FGObjectToKill.CurrentPlanet == CurrentPlanet)
                        MobileData.DestinationPoint = MobileData.ShotData.FGObjectToKill.LocationCenter;
                    else if (MobileData.ShotData.OtherObjectToKill != null && MobileData.ShotData.OtherObjectToKill.CurrentPlanet == CurrentPlanet)
                        MobileData.DestinationPoint = MobileData.ShotData.OtherObjectToKill.LocationCenter;
                }

                // Offsets are taken from the pre-move position and stored for the dead-reckoning
                // branch below. IsMoving decides whether the new position is applied.
                MobileData.IsMoving = newX != LocationCenter.X || newY != LocationCenter.Y;
                MobileData.LastMovedX = newX - LocationCenter.X;
                MobileData.LastMovedY = newY - LocationCenter.Y;
            }
            else
            {
                // Dead reckoning reuses the last full recalculation's offset. IsMoving keeps its
                // previous value, so a stopped object stays put.
                newX += MobileData.LastMovedX;
                newY += MobileData.LastMovedY;
            }

            if (MobileData.IsMoving)
            {
                // Before moving, a blocked shot checks whether its next spot falls inside the
                // block circle set at targeting. If it does, the shot explodes where it stands,
                // using the blocked explosion, instead of moving. Counter-shots skip this test.
                if (TypeData.IsShot
                    && MobileData.ShotData.ShotBlockedRadius > 0
                    && !MobileData.ShotData.IsCounterShot
                    && Mat.ApproxDistanceBetweenPointsFast(ZenmevelPoint.Create(newX + TypeData.Radius, newY + TypeData.Radius), MobileData.ShotData.ShotBlockedCenter, MobileData.ShotData.ShotBlockedRadius) <= MobileData.ShotData.ShotBlockedRadius)
                {//ran into whatever blocks this shot
                    ExplodeNonSim(true, true);
                    ToBeRemoved = true;
                }
                else
                    LocationCenter = ZenmevelPoint.Create(newX, newY);
            }
        }
        else
            MobileData.IsMoving = false;
    }

    /// <summary>
    /// Per-frame update for objects that live outside the simulation: a real-time lifetime,
    /// animator-bound death and spin. It reads MobileData without a null check, so it needs a type
    /// that has MobileData.
    /// </summary>
    public void MoveNonSim()
    {
        if (MobileData.RemainingSecondsNonSim >= 0f)
        {
            // Uses real elapsed time rather than game seconds, so these objects expire by
            // wall-clock time.
            MobileData.RemainingSecondsNonSim -= Game.Instance.RealFullDeltaTime;
            if (MobileData.RemainingSecondsNonSim <= 0f)
                ToBeRemoved = true;
        }
        if (TypeData.DiesWithAnimatorNonSim)
        {
            if (Animator != null && Animator.counter.HasHitEnd)
                ToBeRemoved = true;
        }
        if (ToBeRemoved) return;

        if (TypeData.OtherRotationSpeed > 0)
        {
            RotationRadians += TypeData.OtherRotationSpeed;
            if (RotationRadians > Mat.TwoPIF)
                RotationRadians = TypeData.OtherRotationSpeed;
        }
    }

    /// <summary>
    /// Teardown that runs once. Assigning null through the CurrentPlanet property removes the
    /// object from its planet lists, and releasing any shot target takes the pending damage back
    /// off that target.
    /// </summary>
    public void RemovalEventCleanup()
    {
        if (HasBeenRemoved) return;
        HasBeenRemoved = true;
        CurrentPlanet = null;
        if (MobileData != null && MobileData.ShotData != null)
        {
            if (MobileData.ShotData.FGObjectToKill != null || MobileData.ShotData.OtherObjectToKill != null)
                SetShotObjectToKill(null, null, false, 0, 0, null);
        }
    }

    /// <summary>
    /// Only shots explode. ExplodeOnCenter puts the explosion exactly on the center; otherwise each
    /// axis gets a small offset from NonSimRandom. WasBlocked picks the shield-block explosion
    /// type.
    /// </summary>
    public void ExplodeNonSim(bool WasBlocked, bool ExplodeOnCenter)
    {
        if (!TypeData.IsShot) return;
        MersenneTwister random = Configuration.NonSimRandom;
        AddExplosionNonSim(LocationCenter.X + (ExplodeOnCenter ? 0 : random.Next(-4, 4)),
            LocationCenter.Y + (ExplodeOnCenter ? 0 : random.Next(-4, 4)), WasBlocked);
    }

    /// <summary>
    /// The explosion comes from the reusable-object source on this shot's planet. It gets a random
    /// whole-degree rotation from the non-simulation generator.
    /// </summary>
    private void AddExplosionNonSim(int X, int Y, bool WasBlocked)
    {
        OtherObject explosion = DatabaseContent.GetNewReusableObject(X, Y, CurrentPlanet,
            WasBlocked ? ForegroundObjectType.ExplosionShieldBlock : ForegroundObjectType.ExplosionShotHit);
        explosion.RotationRadians = Mat.DegreesToRadiansF((FInt)Configuration.NonSimRandom.Next(0, 360));
    }

    #region ShotTargeting
    /// <summary>
    /// Moves a shot's pending damage from its old target to its new one; passing two nulls releases
    /// it. A unit target wins over an Other target. Non-shots and unchanged target pairs return at
    /// once, so new damage values for an unchanged pair are not stored.
    /// </summary>
    public void SetShotObjectToKill(ForegroundObject FGTarget, OtherObject OtherTarget, bool IsShotBlocked, int ShotDamage, int ShotEngineDamage, ForegroundObject ShotBlockedForceField)
    {
        if (FGTarget != null && OtherTarget != null)
            OtherTarget = null;
        if (!TypeData.IsShot) return;
        if (MobileData.ShotData.FGObjectToKill == FGTarget && MobileData.ShotData.OtherObjectToKill == OtherTarget)
            return;

        if (MobileData.ShotData.FGObjectToKill != null)
        {//take the incoming damage back off the old target
            // Pending damage was booked on the blocking force field when there was one. The stored
            // field is therefore read here, before the fields are overwritten below; reordering
            // these steps would subtract from the wrong object.
            ForegroundObject oldTarget = MobileData.ShotData.ShotBlockedForceField == null ? MobileData.ShotData.FGObjectToKill : MobileData.ShotData.ShotBlockedForceField;
            if (oldTarget != null)
            {
                if (oldTarget.TargetedByShots != null && oldTarget.TargetedByShots.Contains(this))
                    oldTarget.TargetedByShots.Remove(this);
                // The bucket is chosen by ShotAttackRange, as when adding, so each total gets back
                // exactly what it received.
                if (MobileData.ShotData.ShotAttackRange > SNIPER_SHOT_RANGE_THRESHOLD)
                    oldTarget.SniperIncomingShotDamage -= MobileData.ShotData.ShotDamage;
                else
                    oldTarget.NonSniperIncomingShotDamage -= MobileData.ShotData.ShotDamage;
                oldTarget.IncomingEngineDamage -= MobileData.ShotData.ShotEngineDamage;
                oldTarget.RecalculateHealthAfter();
            }
        }

        MobileData.ShotData.IsShotBlocked = IsShotBlocked;
        // Blocked or countered shots store zero damage, so the later subtraction takes nothing off
        // for them.
        bool doesDamage = !MobileData.ShotData.IsShotBlocked && !MobileData.ShotData.IsShotBeingCountered;
        MobileData.ShotData.ShotDamage = doesDamage ? ShotDamage : 0;
        MobileData.ShotData.ShotEngineDamage = doesDamage ? ShotEngineDamage : 0;
        MobileData.ShotData.ShotBlockedForceField = ShotBlockedForceField;
        // Records the game second at which this target pair was set.
        MobileData.ShotData.LastShotObjectToKillSetGameSecond = Game.Instance.GameSecond;
        MobileData.ShotData.FGObjectToKill = FGTarget;
        MobileData.ShotData.OtherObjectToKill = OtherTarget;

        // Damage is booked only for shots that will do damage. TargetedByShots is created on first
        // use and never holds the same shot twice.
        if (MobileData.ShotData.FGObjectToKill != null)
        {//put the incoming damage on the new target
            ForegroundObject newTarget = MobileData.ShotData.ShotBlockedForceField == null ? MobileData.ShotData.FGObjectToKill : MobileData.ShotData.ShotBlockedForceField;
            if (newTarget != null
                && !MobileData.ShotData.IsShotBlocked
                && !MobileData.ShotData.IsShotBeingCountered
                && MobileData.ShotData.ShotDamage > 0)
            {
                if (newTarget.TargetedByShots == null)
                    newTarget.TargetedByShots = new List<OtherObject>();
                if (!newTarget.TargetedByShots.Contains(this))
                    newTarget.TargetedByShots.Add(this);
                if (MobileData.ShotData.ShotAttackRange > SNIPER_SHOT_RANGE_THRESHOLD)
                    newTarget.SniperIncomingShotDamage += MobileData.ShotData.ShotDamage;
                else
                    newTarget.NonSniperIncomingShotDamage += MobileData.ShotData.ShotDamage;
                newTarget.IncomingEngineDamage += MobileData.ShotData.ShotEngineDamage;
                newTarget.RecalculateHealthAfter();
            }
        }
    }
    #endregion ShotTargeting

    #region ShotHit
    /// <summary>
    /// Resolves a landed shot. A shot aimed at an OtherObject simply destroys it. Against a unit,
    /// it may first turn an idle target on its attacker, then takes one of four paths: beams and
    /// area shots finish inside their own branch, while railguns and ordinary shots fall through to
    /// the main-target damage at the end.
    /// </summary>
    public void DoShotHit(bool AllowHitIfOnAnotherPlanet = false)
    {
        bool isOnAnotherPlanet = false;
        if (MobileData.ShotData.OtherObjectToKill != null)
        {
            OtherObject otherTarget = MobileData.ShotData.OtherObjectToKill;
            if (otherTarget.ToBeRemoved)
                return;
            if (otherTarget.CurrentPlanet != CurrentPlanet && !AllowHitIfOnAnotherPlanet)
                return;
            // The destroyed object first releases its own target, so damage it had booked on a
            // unit is taken back off.
            otherTarget.SetShotObjectToKill(null, null, false, 0, 0, null);
            otherTarget.ExplodeNonSim(false, true);
            otherTarget.ToBeRemoved = true;
            return;
        }

        // With AllowHitIfOnAnotherPlanet, a target that changed planets still takes main-target
        // damage, but beam, railgun, area and reflection effects are skipped via
        // isOnAnotherPlanet.
        ForegroundObject hitTarget = MobileData.ShotData.FGObjectToKill;
        if (hitTarget == null || hitTarget.ToBeRemoved)
            return;
        if (hitTarget.CurrentPlanet != CurrentPlanet)
        {
            if (AllowHitIfOnAnotherPlanet)
                isOnAnotherPlanet = true;
            else
                return;
        }

        //an idle armed unit that gets shot may turn on its attacker
        if (hitTarget.ObjectToKill == null
            && hitTarget.UnitData.AttackPower > 0
            && (hitTarget.CurrentCommands == null || hitTarget.CurrentCommands.Count == 0 || hitTarget.CurrentCommands[0].Type != UnitCommandType.Attack)
            && ((hitTarget.IsAttackMoving && MobileData.ShotData.ShotBy != null && MobileData.ShotData.ShotBy.UnitData.Immutable.GetIsAutoTargetable(hitTarget, hitTarget.UnitData.Player))
                || hitTarget.UnitData.Player.Type == PlayerType.AI)
            && hitTarget.EffectiveMoveSpeed > 0
            && MobileData.ShotData.ShotBy != null
            && !hitTarget.UnitData.Immutable.ShotIsMelee
            && !hitTarget.IsDestinationSetByPlayer
            && MobileData.ShotData.ShotBy.UnitData.Immutable.ShipType != ShipType.Astro_Train
            && !MobileData.ShotData.ShotBy.UnitData.Immutable.ShotIsSniper
            && MobileData.ShotData.ShotBlockedForceField == null
            && MobileData.ShotData.ShotBlockedRadius <= 0)
        {
            // Player units turn on their attacker only when they have no destination of their own;
            // AI units do so even while heading somewhere.
            if (Mat.IsPointEmpty(hitTarget.DestinationPoint) || hitTarget.UnitData.Player.Type == PlayerType.AI)
                hitTarget.SetObjectToKill(MobileData.ShotData.ShotBy, true, "rtbs", true);
        }

        if (!isOnAnotherPlanet)
        {
            // This whole block assumes the shooter and the target are on the same planet.
            ForegroundObjectType shotType = TypeData.Type;
            if (shotType == ForegroundObjectType.ShotBeamWeapon)
            {//this unit is a beam weapon
                ForegroundObject shotBy = MobileData.ShotData.ShotBy;
                ForegroundObject shotTarget = MobileData.ShotData.FGObjectToKill;
                // A beam needs a shooter with a planet rollup and either a target or re-aimable
                // photon-lance logic; otherwise nothing is drawn or damaged and the method
                // returns.
                if (shotBy != null
                    && (shotTarget != null || shotBy.UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic)
                    && shotBy.CurrentRollup != null)
                {
                    int BeamRange = shotBy.UnitData.Immutable.AttackRangeOuterAndRadius;
                    int Distance;
                    ZenmevelPoint PointForBeam;
                    // Without a target, the beam runs at full range toward the shooter's stored
                    // beam point. A target beyond range caps the beam at that target's center.
                    if (shotTarget == null)
                    {
                        Distance = BeamRange;
                        PointForBeam = shotBy.BeamWeaponPoint;
                    }
                    else
                    {
                        Distance = Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotTarget.LocationCenter, BeamRange);
                        if (Distance > BeamRange)
                            PointForBeam = shotTarget.LocationCenter; //cap the beam, even if it didn't get aimed right
                        else
                            PointForBeam = Mat.GetPointOnLine(shotBy.LocationCenter, shotTarget.LocationCenter, Distance, BeamRange); //return the farthest point reasonable, so we can collide with objects in the line of fire
                    }


                    // Candidates are the shooter's enemies from its rollup; both damage modes
                    // below filter them further.
                    List<ForegroundObject> UnitsToCheck = shotBy.CurrentRollup.GetEnemyUnitsForObject(shotBy, false);


                    #region Apply Damage To Line Targets
                    // Strength-consumed beams lose power as they deal damage, so each line is cut
                    // short where its power runs out. The other mode hits everything on the line
                    // up to a target cap, then the target.
                    if (shotBy.UnitData.Immutable.BeamWeaponStrengthConsumedByDoingDamage)
                    {
                        //confine the beam to the range indicated by its damage, if we're in sustained damage mode
                        bool useSustainedLogic = shotBy.UnitData.Immutable.BeamWeaponUsesPerFrameLogic && shotBy.BeamWeaponSecondsRemaining > Mat.Zero && !Mat.IsPointEmpty(shotBy.BeamWeaponPoint);
                        // Sustained beams keep their existing end point, projected back out to
                        // full range; one-shot beams aim at the point found above.
                        if (useSustainedLogic)
                        {
                            int SustainedDistance;
                            if (shotBy.UnitData.Immutable.BeamWeaponAdjustsWithRotation)
                                SustainedDistance = Mat.DistanceBetweenPoints(shotBy.LocationCenter, shotBy.BeamWeaponPoint);
                            else
                                SustainedDistance = Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotBy.BeamWeaponPoint, BeamRange);
                            shotBy.BeamWeaponPoint = Mat.GetPointOnLine(shotBy.LocationCenter, shotBy.BeamWeaponPoint, SustainedDistance, BeamRange);
                        }
                        else
                        {
                            shotBy.BeamWeaponPoint = PointForBeam;
                        }
                        // Extra points persist on beams that turn with rotation; on other beams
                        // they are rebuilt on every call.
                        if (shotBy.ExtraBeamWeaponPoints == null)
                            shotBy.ExtraBeamWeaponPoints = new List<ZenmevelPoint>();
                        else if (!shotBy.UnitData.Immutable.BeamWeaponAdjustsWithRotation)
                            shotBy.ExtraBeamWeaponPoints.Clear(); //reset and readd
                        // Wider beams add parallel lines: width minus one points spaced 40 apart
                        // across the main line, each then pushed out to full range.
                        if (shotBy.UnitData.Immutable.BeamWeaponWidthInBeams > 1)
                        {
                            Mat.GetPointsOnPerpendicularLine(shotBy.LocationCenter, shotBy.BeamWeaponPoint, 40, shotBy.UnitData.Immutable.BeamWeaponWidthInBeams - 1, shotBy.ExtraBeamWeaponPoints);
                            for (int ii = 0; ii < shotBy.ExtraBeamWeaponPoints.Count; ii++)
                            {
                                shotBy.ExtraBeamWeaponPoints[ii] = Mat.GetPointOnLine(shotBy.LocationCenter, shotBy.ExtraBeamWeaponPoints[ii], Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotBy.ExtraBeamWeaponPoints[ii], BeamRange), BeamRange);
                            }
                        }

                        // Index -1 is the main beam, followed by each extra line. Every line is
                        // gathered, sorted and damaged on its own, so a unit crossed by two lines
                        // can be hit twice.
                        for (int i = -1; i < shotBy.ExtraBeamWeaponPoints.Count; i++)
                        {
                            ZenmevelPoint targetingPoint;
                            if (i == -1)
                                targetingPoint = shotBy.BeamWeaponPoint;
                            else
                                targetingPoint = shotBy.ExtraBeamWeaponPoints[i];

                            //first, in order to correctly display the beam, we have all objects that are in the 
                            //line of fire, ordered by range
                            if (objectsInTheLineOfFire == null || objectsInTheLineOfFire.Length < UnitsToCheck.Count)
                                objectsInTheLineOfFire = new ForegroundObject[UnitsToCheck.Count * 2];
                            // The static scratch arrays are shared by all instances. Each grows to
                            // twice the needed size when too small and is nulled after use so it
                            // does not keep units alive.
                            int loofCount = 0;
                            // Tracks force fields already placed on this line, so a field that
                            // protects several units is hit only once.
                            forcefieldsInvolvedInBeam.Clear();
                            for (int x = 0; x < UnitsToCheck.Count; x++)
                            {
                                ForegroundObject possibleTarget = UnitsToCheck[x];
                                if (possibleTarget.Health <= 0 || possibleTarget.ToBeRemoved)
                                    continue;
                                if (!possibleTarget.UnitData.Immutable.GetIsAutoTargetable(shotBy, shotBy.UnitData.Player)
                                    && possibleTarget != shotTarget)
                                    continue;
                                if (possibleTarget.GetHasTemporaryInvincibility())
                                    continue;
                                // WorkingRange is measured to the edge of an active force field,
                                // so a field counts as closer than the unit inside it. The same
                                // value orders the hits and later shortens the beam.
                                possibleTarget.WorkingRange = Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, possibleTarget.LocationCenter, -1);
                                if (possibleTarget.CurrentForceFieldRadius > 0 && possibleTarget.IsForceFieldOn)
                                    possibleTarget.WorkingRange -= possibleTarget.CurrentForceFieldRadius;
                                if (possibleTarget.WorkingRange > BeamRange)
                                    continue;
                                if (Mat.PotentiallySlowLineIntersectsCircle(shotBy.LocationCenter, targetingPoint, possibleTarget.LocationCenter, possibleTarget.UnitData.Immutable.LoneUnitRadius + (possibleTarget.IsForceFieldOn ? possibleTarget.CurrentForceFieldRadius : 0)))
                                {
                                    // A unit under someone else's active force field adds that
                                    // field once. The unit itself is added only when it also
                                    // carries its own active field.
                                    if (possibleTarget.ProtectingForceField != null && possibleTarget.ProtectingForceField.IsForceFieldOn)
                                    {
                                        if (!forcefieldsInvolvedInBeam.Contains(possibleTarget.ProtectingForceField))
                                        {
                                            forcefieldsInvolvedInBeam.Add(possibleTarget.ProtectingForceField);
                                            objectsInTheLineOfFire[loofCount] = possibleTarget.ProtectingForceField;
                                            loofCount++;
                                        }
                                        if (!(possibleTarget.ProtectingForceField != possibleTarget
                                            && possibleTarget.CurrentForceFieldRadius > 0
                                            && possibleTarget.IsForceFieldOn))
                                        {//the protecting forcefield takes the hit, unless this unit also has a forcefield of its own
                                            continue;
                                        }
                                    }
                                    // A unit with its own active field is added once per line and
                                    // marked in the same set.
                                    if (possibleTarget.CurrentForceFieldRadius > 0 && possibleTarget.IsForceFieldOn)
                                    {//also if this unit itself has a forcefield, it can't be hit again
                                        if (forcefieldsInvolvedInBeam.Contains(possibleTarget)) 
                                        {
                                            continue;
                                        }
                                        forcefieldsInvolvedInBeam.Add(possibleTarget);
                                    }
                                    objectsInTheLineOfFire[loofCount] = possibleTarget;
                                    loofCount++;
                                }
                            }
                            forcefieldsInvolvedInBeam.Clear();


                            if (objectsInTheLineOfFireSortedByRange == null || objectsInTheLineOfFireSortedByRange.Length < loofCount)
                                objectsInTheLineOfFireSortedByRange = new ForegroundObject[loofCount * 2];
                            // Sorts by counting: each object's slot is the number of objects
                            // strictly closer, plus equal-range objects listed before it. Ranges
                            // 300, 100, 300 give slots 1, 0 and 2, so ties keep their input order
                            // and no two objects share a slot.
                            for (int x = 0; x < loofCount; x++)
                            {
                                ForegroundObject thing = objectsInTheLineOfFire[x];
                                int thingRange = thing.WorkingRange;
                                bool isFirstHitThatHit = false;
                                int spotForThisThing = 0;
                                for (int y = 0; y < loofCount; y++)
                                {
                                    ForegroundObject compare = objectsInTheLineOfFire[y];
                                    if (compare.WorkingRange < thingRange)
                                        spotForThisThing++;
                                    else if (compare.WorkingRange == thingRange)
                                    {
                                        if (y == x)
                                            isFirstHitThatHit = true; //this allows us to not lock out forcefields coming first if the line intersects things at the exact same distance
                                        else if (!isFirstHitThatHit)
                                            spotForThisThing++;
                                    }
                                }
                                objectsInTheLineOfFireSortedByRange[spotForThisThing] = thing;
                            }
                            for (int x = 0; x < objectsInTheLineOfFire.Length; x++)
                                objectsInTheLineOfFire[x] = null; //clean up for GC when done with reference

                            int currentDamage;
                            // Per-frame beams spread the attack power evenly over the frames of
                            // their duration. For example, 1200 power over 2 seconds at 10 cycles
                            // per second gives 60 per frame.
                            if (shotBy.UnitData.Immutable.BeamWeaponUsesPerFrameLogic)
                            {//if it does per frame logic, only do damage portion or full damage
                                currentDamage = ((FInt)shotBy.UnitData.AttackPower / (shotBy.UnitData.Immutable.BeamWeaponDurationInSeconds * (FInt)Game.Instance.Options.Performance.CyclesPerSecond)).IntValue;
                            }
                            else
                            {
                                currentDamage = shotBy.UnitData.AttackPower; //otherwise do the full damage
                            }
                            ForegroundObject finalTargetInTheRow = null;
                            for (int x = 0; x < loofCount; x++)
                            {
                                ForegroundObject aoeDamagePotentialTarget = objectsInTheLineOfFireSortedByRange[x];
                                // Power is spent front to back; once it reaches zero, farther
                                // objects are untouched.
                                if (!(currentDamage > 0))
                                    break; //no more damage, stop the damage spread
                                // Damage is scaled by the target's bonus against this shooter, and
                                // the leftover ratio turns damage dealt back into beam power. With
                                // 1000 power and a 1.5 bonus, 1500 is applied. If 600 lands,
                                // roughly 600 × 0.67 plus the small fixed margin in the ratio is
                                // spent.
                                int adjustedCurrentDamage = (aoeDamagePotentialTarget.UnitData.GetAttackBonusAgainstThis(shotBy.UnitData) * (FInt)currentDamage).ToInt();
                                FInt leftoverDamageRatio = (FInt)currentDamage / (FInt)adjustedCurrentDamage + FInt.FromParts(0, 010);

                                int TotalDamage;
                                TryHitTargetWithAreaDamage(aoeDamagePotentialTarget, BeamRange, true, true, adjustedCurrentDamage, aoeDamagePotentialTarget.UnitData.Immutable.CreatesForceField, out TotalDamage);
                                currentDamage -= ((FInt)TotalDamage * leftoverDamageRatio).ToInt();
                                finalTargetInTheRow = aoeDamagePotentialTarget;
                            }
                            for (int x = 0; x < objectsInTheLineOfFireSortedByRange.Length; x++)
                                objectsInTheLineOfFireSortedByRange[x] = null; //clean up for GC when done with reference
                            // When the power ran out, this line is cut to the range of the last
                            // object hit, but never shorter than 10.
                            if (currentDamage <= 0 && finalTargetInTheRow != null)
                            {//if the damage ran out, shorten the beam so that it ends at the last thing it hit
                                int effectiveRange = finalTargetInTheRow.WorkingRange;
                                if (effectiveRange < 10)
                                    effectiveRange = 10;
                                if (i == -1)
                                {
                                    if (useSustainedLogic)
                                        shotBy.BeamWeaponPoint = Mat.GetPointOnLine(shotBy.LocationCenter, shotBy.BeamWeaponPoint, Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotBy.BeamWeaponPoint, BeamRange), effectiveRange);
                                    else if (shotTarget != null)
                                        shotBy.BeamWeaponPoint = Mat.GetPointOnLine(shotBy.LocationCenter, shotTarget.LocationCenter, Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotTarget.LocationCenter, -1), effectiveRange);
                                }
                                else
                                {
                                    if (useSustainedLogic)
                                        shotBy.ExtraBeamWeaponPoints[i] = Mat.GetPointOnLine(shotBy.LocationCenter, shotBy.ExtraBeamWeaponPoints[i], Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotBy.ExtraBeamWeaponPoints[i], -1), effectiveRange);
                                    else
                                        shotBy.ExtraBeamWeaponPoints[i] = Mat.GetPointOnLine(shotBy.LocationCenter, shotBy.ExtraBeamWeaponPoints[i], Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, shotBy.ExtraBeamWeaponPoints[i], -1), effectiveRange);
                                }
                            }
                        } //Go through all targeting points
                    }
                    else
                    {//hit everything along the beam, up to the maximum number of targets, and then the target itself
                        // The cap counts the main target, so a MaximumTargetsHit of 3 allows two
                        // units on the line plus the target. A cap of 0 means every candidate may
                        // be hit.
                        int targetsLeftToHit;
                        if (shotBy.UnitData.Immutable.MaximumTargetsHit > 0)
                            targetsLeftToHit = shotBy.UnitData.Immutable.MaximumTargetsHit - 1;
                        else
                            targetsLeftToHit = UnitsToCheck.Count;
                        int TotalDamage;
                        for (int x = 0; x < UnitsToCheck.Count; x++)
                        {
                            if (targetsLeftToHit <= 0)
                                break;
                            ForegroundObject possibleTarget = UnitsToCheck[x];
                            if (possibleTarget == shotTarget
                                || !possibleTarget.UnitData.Immutable.GetIsAutoTargetable(shotBy, shotBy.UnitData.Player))
                                continue;
                            if (Mat.ApproxDistanceBetweenPointsFast(shotBy.LocationCenter, possibleTarget.LocationCenter, BeamRange) > BeamRange)
                                continue;
                            if (!Mat.LineIntersectsCircle(shotBy.LocationCenter, PointForBeam, possibleTarget.LocationCenter, possibleTarget.UnitData.Immutable.LoneUnitRadius))
                                continue;
                            if (TryHitTargetWithAreaDamage(possibleTarget, BeamRange, true, true, MobileData.ShotData.ShotDamage, false, out TotalDamage))
                                targetsLeftToHit--;
                        }
                        // The shot's own target is always tried last with full shot damage,
                        // outside the cap.
                        TryHitTargetWithAreaDamage(shotTarget, BeamRange, true, true, MobileData.ShotData.ShotDamage,
                            MobileData.ShotData.ShotBy != null && MobileData.ShotData.ShotBy.UnitData.Immutable.CanShootAOEImmuneTargetsDirectly, out TotalDamage);
                        shotBy.BeamWeaponPoint = PointForBeam;
                    }
                    #endregion Apply Damage To Line Targets

                    // Duration beams restart their timer unless a per-frame beam is still counting
                    // down. Other beams are shown for a short fixed time.
                    if (shotBy.UnitData.Immutable.BeamWeaponDurationInSeconds > Mat.Zero)
                    {
                        if (!shotBy.UnitData.Immutable.BeamWeaponUsesPerFrameLogic || shotBy.BeamWeaponSecondsRemaining <= Mat.Zero)
                            shotBy.BeamWeaponSecondsRemaining = shotBy.UnitData.Immutable.BeamWeaponDurationInSeconds;
                    }
                    else
                    {
                        shotBy.BeamWeaponSecondsRemaining = FInt.FromParts(0,250);
                    }
                }
                return;
            }

            //a railgun re-aims the shooter's beam point at the target, then still hits the target directly below
            if (shotType == ForegroundObjectType.ShotRailgun)
            {
                // Railgun visuals: with no beam showing, the beam point moves to the target and
                // extras are cleared. While a beam is showing, the target is added as an extra
                // point, so rapid hits draw several lines. The damage itself comes from the
                // main-target path below.
                if (MobileData.ShotData.ShotBy != null
                    && MobileData.ShotData.FGObjectToKill != null)
                {
                    if (MobileData.ShotData.ShotBy.BeamWeaponSecondsRemaining <= Mat.Zero)
                    {
                        MobileData.ShotData.ShotBy.BeamWeaponPoint = MobileData.ShotData.FGObjectToKill.LocationCenter;
                        if (MobileData.ShotData.ShotBy.ExtraBeamWeaponPoints != null)
                            MobileData.ShotData.ShotBy.ExtraBeamWeaponPoints.Clear();
                    }
                    else
                    {
                        if (MobileData.ShotData.ShotBy.ExtraBeamWeaponPoints == null)
                            MobileData.ShotData.ShotBy.ExtraBeamWeaponPoints = new List<ZenmevelPoint>();
                        MobileData.ShotData.ShotBy.ExtraBeamWeaponPoints.Add(MobileData.ShotData.FGObjectToKill.LocationCenter);
                    }
                    MobileData.ShotData.ShotBy.BeamWeaponSecondsRemaining = FInt.FromParts(0, 100);

                }
            }
            else
            {
                int attackRange, radius;
                ForegroundObjectType explosionTypeToMake;
                int secondaryDamageBitShift;
                // Area data for the shot type. A positive attackRange makes this an area shot.
                // radius is how many random secondary targets to hit, with -1 meaning every enemy.
                // secondaryDamageBitShift divides secondary damage by a power of two.
                ForegroundUnitTypeImmutable.GetShotTypeData(TypeData.Type, out attackRange, out radius, out explosionTypeToMake, out secondaryDamageBitShift);

                if (attackRange > 0)
                {
                    if (CurrentPlanet == null) return;
                    //Normal Central Explosion Like Weapons

                    #region Apply Damage To AOE Targets
                    List<ForegroundObject> UnitsToCheck = CurrentPlanet.TeamUnits[Player.PlayerToTeam(MobileData.ShotData.ShotBy.UnitData.PlayerNumber, false)].GetEnemyAutoUnitsForObject(MobileData.ShotData.ShotBy, false);

                    bool beenDamaged = false;
                    int TotalDamage;
                    // Random mode: candidates within attackRange are shuffled, then hit until
                    // radius of them actually took damage. Secondary damage is ShotDamage shifted
                    // right, so 800 with a shift of 2 gives 200. The main target is left out here
                    // and hit last with full damage.
                    if (radius != -1)//randomly select the number of secondary targets
                    {
                        possibleTargetsForRandomSecondaryDamage.Clear();
                        int possibleRange = attackRange * 10;
                        for (int x = 0; x < UnitsToCheck.Count; x++)
                        {
                            ForegroundObject UnitToCheck = UnitsToCheck[x];
                            if (UnitToCheck == MobileData.ShotData.FGObjectToKill)
                                continue; //we're going to AOE hit this one to its full damage later
                            if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, UnitToCheck.LocationCenter, possibleRange) > attackRange)
                                continue;//out of range, never add
                            if (!UnitToCheck.UnitData.Immutable.GetIsAutoTargetable(MobileData.ShotData.ShotBy, MobileData.ShotData.ShotBy.UnitData.Player))
                                continue;
                            possibleTargetsForRandomSecondaryDamage.Add(UnitToCheck); //add the unit if you're in range
                        }
                        if (possibleTargetsForRandomSecondaryDamage.Count > 0)
                        {
                            // The shuffle draws from the simulation generator, unlike the visual
                            // randomness elsewhere, which uses NonSimRandom.
                            Configuration.Randomize(possibleTargetsForRandomSecondaryDamage, Game.Instance.GameRandomSim);
                            for (int x = 0; x < possibleTargetsForRandomSecondaryDamage.Count; x++)
                            {
                                ForegroundObject UnitToCheck = possibleTargetsForRandomSecondaryDamage[x];
                                if (TryHitTargetWithAreaDamage(UnitToCheck, attackRange, false, false, MobileData.ShotData.ShotDamage >> secondaryDamageBitShift, false, out TotalDamage))
                                {
                                    beenDamaged = true;
                                    radius--;
                                    if (radius <= 0)
                                        break;
                                }
                            }
                        }
                        // The static list is emptied again, because the overload code uses the
                        // same list.
                        possibleTargetsForRandomSecondaryDamage.Clear();
                    }
                    else
                    {
                        //no radius, so hit ALL objects
                        for (int x = 0; x < UnitsToCheck.Count; x++)
                        {
                            ForegroundObject UnitToCheck = UnitsToCheck[x];
                            if (UnitToCheck == MobileData.ShotData.FGObjectToKill)
                                continue; //we're going to AOE hit this one to its full damage later
                            if (!UnitToCheck.UnitData.Immutable.GetIsAutoTargetable(MobileData.ShotData.ShotBy, MobileData.ShotData.ShotBy.UnitData.Player))
                                continue;
                            if (TryHitTargetWithAreaDamage(UnitToCheck, attackRange, false, false, MobileData.ShotData.ShotDamage >> secondaryDamageBitShift, false, out TotalDamage))
                            {
                                beenDamaged = true;
                            }
                        }
                    }
                    if (TryHitTargetWithAreaDamage(MobileData.ShotData.FGObjectToKill, attackRange, false, false, MobileData.ShotData.ShotDamage, 
                      MobileData.ShotData.ShotBy != null && MobileData.ShotData.ShotBy.UnitData.Immutable.CanShootAOEImmuneTargetsDirectly, out TotalDamage))
                    {
                        beenDamaged = true;
                    }


                    // The shooter's rollup gets its area charge delay added only if something
                    // actually took damage.
                    if (beenDamaged)
                    {
                        //only if you actually damaged something should you get on this queue
                        if (MobileData.ShotData.ShotBy != null
                            && MobileData.ShotData.ShotBy.CurrentRollup != null
                            && MobileData.ShotData.ShotBy.UnitData.Immutable.AreaOfEffectPlanetChargeStaggerType != AreaOfEffectPlanetChargeStaggerType.None)
                        {
                            MobileData.ShotData.ShotBy.CurrentRollup.CurrentAreaOfEffectPlanetDelay[(int)MobileData.ShotData.ShotBy.UnitData.Immutable.AreaOfEffectPlanetChargeStaggerType] += MobileData.ShotData.ShotBy.UnitData.Immutable.AreaOfEffectPlanetChargeTime;
                        }
                    }

                    // The explosion object is scaled to attackRange by
                    // AddSpecialCentralExplosionShotSim, and the sound plays only when this planet
                    // is the one shown locally.
                    if (CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim)
                        Game.Instance.PlaySound("ShipExplode", SoundType.Explosion);
                    AddSpecialCentralExplosionShotSim(LocationCenter.X, LocationCenter.Y, MobileData.ShotData.ShotBy == null ? -1 : MobileData.ShotData.ShotBy.UnitData.PlayerNumber, CurrentPlanet, explosionTypeToMake, attackRange);
                    #endregion Apply Damage To AOE Targets
                    return;
                }
            }
        }

        #region Apply Damage To Main Target
        bool hadBlocks = false;

        // Blocked shots, and hits on fully cloaked targets that this shooter cannot instakill,
        // show a shield block and set hadBlocks. That flag skips only the direct health damage
        // further down; the on-hit effects in the ShotBy block still run.
        if (MobileData.ShotData.IsShotBlocked || (MobileData.ShotData.FGObjectToKill.CloakingLevel == CloakingLevel.Full && 
           (!MobileData.ShotData.ShotBy.UnitData.Immutable.InstaKillsCloakedShips || !MobileData.ShotData.FGObjectToKill.UnitData.Immutable.CanBeCloakingInstaKilled)))
        {//blocked shot, or a fully cloaked target that this shot can't instakill
            MobileData.ShotData.FGObjectToKill.ShieldBlockNonSim(LocationCenter);
            hadBlocks = true;
        }

        // Damage is redirected outward: first to an active exo shield, then to a protecting force
        // field unless the shooter can shoot through fields. When a field takes the hit,
        // OriginalTargetIsValidForDamage turns off, which later suppresses the impact effect on a
        // hit that does not kill.
        ForegroundObject FGObjectToRedirectExtraResistance = MobileData.ShotData.FGObjectToKill;
        if (FGObjectToRedirectExtraResistance.CurrentExoShield != null
         && FGObjectToRedirectExtraResistance.CurrentExoShield.IsForceFieldOn)
            FGObjectToRedirectExtraResistance = FGObjectToRedirectExtraResistance.CurrentExoShield;
        ForegroundObject ForceFieldTargetInstead = MobileData.ShotData.ShotBy == null || !MobileData.ShotData.ShotBy.UnitData.Immutable.CanShootThroughForcefields ?
            FGObjectToRedirectExtraResistance.ProtectingForceField : null;
        bool OriginalTargetIsValidForDamage = true;
        if (ForceFieldTargetInstead != null)
        {
            FGObjectToRedirectExtraResistance = ForceFieldTargetInstead;
            OriginalTargetIsValidForDamage = false;
        }

        // An instakill applies only when the hit was not redirected. Health then drops to 0, so
        // HealthBefore below is 0, and KillTargetFromShotHit does not call Die a second time.
        if (MobileData.ShotData.IsInstaKilling
            && MobileData.ShotData.FGObjectToKill == FGObjectToRedirectExtraResistance)
        {
            FGObjectToRedirectExtraResistance.SetHealth(0, true, true, false, MobileData.ShotData.ShotBy);
            FGObjectToRedirectExtraResistance.Die(DeathCause.Instakilled, MobileData.ShotData.ShotBy);
            // Records when, and by which unit type, the local player's unit was instakilled, but
            // not for minor-faction units.
            if (FGObjectToRedirectExtraResistance.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)
                && MobileData.ShotData.ShotBy != null
                && FGObjectToRedirectExtraResistance.ActionStatus != ActionStatus.MinorFaction
                )
            {
                CurrentPlanet.LocalPlayerLastInstaKilledNonSim = Game.Instance.GameSecond;
                CurrentPlanet.LocalPlayerLastInstaKilledByTypeNonSim = MobileData.ShotData.ShotBy.UnitData.Immutable.Type;
            }
        }

        // Recomputes ShotDamage against whichever object actually takes the hit, replacing the
        // value booked at targeting.
        if (MobileData.ShotData.ShotBy != null && FGObjectToRedirectExtraResistance != null)
        {
            MobileData.ShotData.ShotDamage = FGObjectToRedirectExtraResistance.GetAttackPowerAgainstThis(MobileData.ShotData.ShotBy);
            // Reclamation, reprocessing and overload tallies are booked with this damage and
            // settled on death by the CheckFor...OnDeath methods.
            if (MobileData.ShotData.ShotBy.UnitData.Immutable.IsReclamator)
                CheckForReclamationDamage(MobileData.ShotData.ShotBy, FGObjectToRedirectExtraResistance, MobileData.ShotData.ShotDamage);
            if (MobileData.ShotData.ShotBy.UnitData.Immutable.IsReprocessor)
                CheckForReprocessingDamage(MobileData.ShotData.ShotBy, FGObjectToRedirectExtraResistance, MobileData.ShotData.ShotDamage);
            if (MobileData.ShotData.ShotBy.UnitData.Immutable.IsOverloader)
                CheckForOverloadDamage(MobileData.ShotData.ShotBy, FGObjectToRedirectExtraResistance, MobileData.ShotData.ShotDamage);
            // AttackPowerDone caps the damage at the recipient's health. It drives vampirism, self
            // damage, replication and detonation storage.
            int AttackPowerDone = MobileData.ShotData.ShotDamage;
            if (AttackPowerDone > FGObjectToRedirectExtraResistance.Health) AttackPowerDone = FGObjectToRedirectExtraResistance.Health;

            if (MobileData.ShotData.ShotBy.UnitData.Immutable.AttackParalysisSeconds > 0 && !FGObjectToRedirectExtraResistance.UnitData.Immutable.IsImmuneToParalysisAttacks && !FGObjectToRedirectExtraResistance.IsSelfBuilding)
            {
                // Paralysis stacks with each hit but is capped at 180 seconds.
                FGObjectToRedirectExtraResistance.ParalysisSeconds += MobileData.ShotData.ShotBy.UnitData.Immutable.AttackParalysisSeconds;
                if (FGObjectToRedirectExtraResistance.ParalysisSeconds > 180) FGObjectToRedirectExtraResistance.ParalysisSeconds = 180;
                FGObjectToRedirectExtraResistance.Anger();
            }

            if (MobileData.ShotData.ShotBy.UnitData.Immutable.IsVampire
                && AttackPowerDone > 0)
            {
                MobileData.ShotData.ShotBy.SetHealth(MobileData.ShotData.ShotBy.Health + AttackPowerDone, false, false, false, null);
            }

            if (MobileData.ShotData.ShotBy.UnitData.Immutable.IsSelfDamaging
                && MobileData.ShotData.ShotBy.Health > 0
                && AttackPowerDone > 0) //self damaging
            {
                // Self damage starts at the damage done, may be raised to the shooter's full
                // health, and is finally overridden by the 50 percent rule. With MaxHealth 1001,
                // that rule gives 500 + 1 = 501.
                int selfDamage = AttackPowerDone;
                if (selfDamage > FGObjectToRedirectExtraResistance.Health)
                    selfDamage = FGObjectToRedirectExtraResistance.Health; //only damage yourself to the maximum damage you did on this shot
                if (MobileData.ShotData.ShotBy.UnitData.Immutable.SelfDamageShouldDestroyUnit && selfDamage < MobileData.ShotData.ShotBy.Health)
                    selfDamage = MobileData.ShotData.ShotBy.Health;
                if (MobileData.ShotData.ShotBy.UnitData.Immutable.SelfDamageShouldDoExactly50PercentPlusOneOfMaxHealthToUnit)
                    selfDamage = (MobileData.ShotData.ShotBy.UnitData.MaxHealth >> 1) + 1; //exactly 50% of its max health, plus one
                MobileData.ShotData.ShotBy.SetHealth(MobileData.ShotData.ShotBy.Health - selfDamage, false, false, false, null);
                if (MobileData.ShotData.ShotBy.Health <= 0)
                    MobileData.ShotData.ShotBy.Die(DeathCause.SelfDamagingShot, FGObjectToRedirectExtraResistance);
            }

            // Damage dealt is banked as InternalBuildPoints. When both points and health suffice,
            // the cost is deducted and the host requests a ReplicateUnit command. For AI owners, a
            // roll below 10 skips the request, though the points are already spent.
            if (MobileData.ShotData.ShotBy.UnitData.Immutable.ReplicatesAtBuildPointCount > 0)
            {//replication work
                MobileData.ShotData.ShotBy.InternalBuildPoints += AttackPowerDone;
                if (MobileData.ShotData.ShotBy.HasEnoughBuildPointsToReplicate() 
                 && MobileData.ShotData.ShotBy.HasEnoughHealthToReplicate())
                {
                    MobileData.ShotData.ShotBy.InternalBuildPoints -= MobileData.ShotData.ShotBy.GetEffectiveBuildPointsToReplicate();
                    if (Game.Instance.IsGameHostNonSim)
                    {
                        if (MobileData.ShotData.ShotBy.UnitData.Player.Type != PlayerType.AI
                            || Configuration.NonSimRandom.Next(0, 100) >= 10)
                        {
                            GameCommand C = GameCommand.Create(GameCommandType.ReplicateUnit, false);
                            C.Fill(-1, MobileData.ShotData.ShotBy.FGObjectNumber);
                            Game.Instance.RequestGameCommand(C);
                        }
                    }
                }
            }

            if (MobileData.ShotData.ShotBy.UnitData.Immutable.StoresDetonationPowerByAttacking)
            {//detonation work
                MobileData.ShotData.ShotBy.InternalBuildPoints += AttackPowerDone;
            }
            
            #region Shot Reflection
            // Reflection needs a same-planet, living, ranged shooter that is not a missile or
            // railgun user and has no reflection immunity. It also needs the shooter to be inside
            // the reflector's attack range.
            if (FGObjectToRedirectExtraResistance.UnitData.Immutable.ReflectsIncomingAttacks
                && !isOnAnotherPlanet
                && MobileData.ShotData.ShotBy.Health > 0
                && !MobileData.ShotData.ShotBy.ToBeRemoved
                && MobileData.ShotData.ShotBy.CurrentPlanet == FGObjectToRedirectExtraResistance.CurrentPlanet
                && !MobileData.ShotData.ShotBy.UnitData.Immutable.ShotIsMelee
                && !MobileData.ShotData.ShotBy.UnitData.Immutable.ShotIsMissile
                && !MobileData.ShotData.ShotBy.UnitData.Immutable.ShotIsRailgun
                && !MobileData.ShotData.ShotBy.UnitData.Immutable.IsImmuneToShotReflection)
            {
                //if normal shot, and within weapon range, then they can shoot back
                if (Mat.ApproxDistanceBetweenPointsFast(MobileData.ShotData.ShotBy.LocationCenter, FGObjectToRedirectExtraResistance.LocationCenter, FGObjectToRedirectExtraResistance.UnitData.Immutable.AttackRange)
                  < FGObjectToRedirectExtraResistance.UnitData.Immutable.AttackRange)
                {
                    // Reflected damage is the shot damage, or the reflector's own attack against
                    // the shooter when that is zero, times four, so 50 becomes 200. Under a
                    // human-only attack-reducing field it is then scaled by the type's multiplier.
                    int attackReflectionDamage = MobileData.ShotData.ShotDamage;
                    if (!(attackReflectionDamage > 0)) attackReflectionDamage = FGObjectToRedirectExtraResistance.UnitData.GetAttackPowerAgainstThis(MobileData.ShotData.ShotBy, MobileData.ShotData.ShotBy.EffectiveArmorBoostedCount, MobileData.ShotData.ShotBy.ArmorDamage, MobileData.ShotData.ShotBy.Health, MobileData.ShotData.ShotBy.ProtectingForceField ?? MobileData.ShotData.ShotBy.CurrentExoShield);
                    attackReflectionDamage <<= 2;
                    if (attackReflectionDamage > 0 && FGObjectToRedirectExtraResistance.ProtectingHumanOnlyAttackReducingForceField != null)
                        attackReflectionDamage = ((FInt)attackReflectionDamage * FGObjectToRedirectExtraResistance.UnitData.Immutable.AttackMultiplierWhenUnderAttackReducingForceField).IntValue;
                    if (Game.Instance.IsExportingUnitRelativeChart)
                    {//instant hit if we're exporting the unit chart
                        MobileData.ShotData.ShotBy.SetHealth(MobileData.ShotData.ShotBy.Health - attackReflectionDamage, false, false, false, MobileData.ShotData.ShotBy);
                        if (MobileData.ShotData.ShotBy.Health <= 0)
                            MobileData.ShotData.ShotBy.Die(DeathCause.ExportChartInstantShotReflection, FGObjectToRedirectExtraResistance);
                    }
                    else
                    {
                        // Outside chart export, the reflection is a new shot of the same type
                        // flying from the reflector toward the shooter. Its shooter and range are
                        // rewritten after the target is set.
                        OtherObject newShotReflection = DatabaseContent.GetNewReusableObject(FGObjectToRedirectExtraResistance.LocationCenter.X, FGObjectToRedirectExtraResistance.LocationCenter.Y, FGObjectToRedirectExtraResistance.CurrentPlanet, TypeData.Type);
                        newShotReflection.MobileData.DestinationPoint = MobileData.ShotData.ShotBy.LocationCenter;
                        newShotReflection.SetShotObjectToKill(MobileData.ShotData.ShotBy, null, false, attackReflectionDamage, 0, null);

                        newShotReflection.MobileData.ShotData.ShotFrom = newShotReflection.LocationCenter;
                        newShotReflection.MobileData.ShotData.ShotBy = FGObjectToRedirectExtraResistance;
                        newShotReflection.MobileData.ShotData.ShotAttackRange = FGObjectToRedirectExtraResistance.UnitData.Immutable.AttackRange
                                                                  + FGObjectToRedirectExtraResistance.UnitData.Immutable.LoneUnitRadius;
                        if (FGObjectToRedirectExtraResistance.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim
                          && !Game.Instance.IsExportingUnitRelativeChart)
                        {
                            string soundName = newShotReflection.GetShotSoundNonSim();
                            if (!Player.AreSameTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor), FGObjectToRedirectExtraResistance.UnitData.PlayerNumber))
                                Game.Instance.PlaySound(soundName + "Enemy", SoundType.Weapon);
                            else
                                Game.Instance.PlaySound(soundName, SoundType.Weapon);
                        }
                    }
                    // Records when the reflector fired, whether the reflection was instant or a
                    // new shot.
                    FGObjectToRedirectExtraResistance.LastShotFiredGameSecond = Game.Instance.GameSecond;
                }
            }
            #endregion Shot Reflection
        }

        if (!hadBlocks)
        {//else apply the damage directly

            #region Shot Target Damage Logic
            // HealthBefore lets KillTargetFromShotHit tell whether this hit caused the death.
            int HealthBefore = FGObjectToRedirectExtraResistance.Health;
            FGObjectToRedirectExtraResistance.SetHealth(FGObjectToRedirectExtraResistance.Health - MobileData.ShotData.ShotDamage, true, true, false, MobileData.ShotData.ShotBy);
            if (MobileData.ShotData.ShotDamage > 0)
            {
                if (MobileData.ShotData.ShotBy.UnitData.Immutable.EngineDamageStrength > 0)
                    if (MobileData.ShotData.ShotBy.UnitData.Immutable.EngineDamagePercentFloor == Mat.Zero)
                        FGObjectToRedirectExtraResistance.EngineDamage += MobileData.ShotData.ShotEngineDamage; //zero floor case
                    else
                    {
                        // Engine damage stops at a floor percentage of engine health. With 60%
                        // remaining, a 25% floor and EngineHealth 1000, at most 350 is applied, so
                        // a hit of strength 500 does 350. At or below the floor, nothing is added.
                        // A positive remainder that rounds to 0 still allows 1.
                        FInt totalPercentFloorRemaining = FGObjectToRedirectExtraResistance.EngineHealthRemaining - MobileData.ShotData.ShotBy.UnitData.Immutable.EngineDamagePercentFloor;
                        int totalEngineDamageBeforeFloor = ((FInt)FGObjectToRedirectExtraResistance.UnitData.EngineHealth * totalPercentFloorRemaining).ToInt();
                        if (totalEngineDamageBeforeFloor == 0 && totalPercentFloorRemaining != Mat.Zero)
                        {
                            totalEngineDamageBeforeFloor = 1;
                        }
                        int actualEngineDamage = MobileData.ShotData.ShotBy.UnitData.Immutable.EngineDamageStrength < totalEngineDamageBeforeFloor 
                                               ? MobileData.ShotData.ShotBy.UnitData.Immutable.EngineDamageStrength : totalEngineDamageBeforeFloor;
                        if (totalPercentFloorRemaining > Mat.Zero)
                            FGObjectToRedirectExtraResistance.EngineDamage += actualEngineDamage; //above zero floor case
                    }
                if (MobileData.ShotData.ShotBy.UnitData.Immutable.ArmorDamageStrength > 0)
                {
                    // Armor damage accumulates up to, but never past, the unit's full ArmorRating.
                    FGObjectToRedirectExtraResistance.ArmorDamage += MobileData.ShotData.ShotBy.UnitData.Immutable.ArmorDamageStrength;
                    if (FGObjectToRedirectExtraResistance.ArmorDamage > FGObjectToRedirectExtraResistance.UnitData.ArmorRating)
                        FGObjectToRedirectExtraResistance.ArmorDamage = FGObjectToRedirectExtraResistance.UnitData.ArmorRating;
                }
                // Local-player alerts: the listed home types use a 2-second sound throttle and the
                // rest 1 second. The hit timestamps are updated on every hit, even when the sound
                // is throttled.
                if (FGObjectToRedirectExtraResistance.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)
                    && FGObjectToRedirectExtraResistance.CurrentPlanet != null)
                {
                    if (FGObjectToRedirectExtraResistance.UnitData.Immutable.ShipType == ShipType.Command_Station)
                    {
                        switch (TypeData.Type)
                        {
                            case ForegroundObjectType.OrbitalCommandStationHome:
                            case ForegroundObjectType.OrbitalCommandStationHomeCore:
                            case ForegroundObjectType.OrbitalCommandStationHomeCoreII:
                            case ForegroundObjectType.OrbitalCommandStationHomeCoreIII:
                                if (FGObjectToRedirectExtraResistance.LastHomeHitSoundGameSecond < Game.Instance.GameSecond - 2)
                                {
                                    FGObjectToRedirectExtraResistance.LastHomeHitSoundGameSecond = Game.Instance.GameSecond;
                                    Game.Instance.PlaySound("HomeHit", SoundType.Alerts);
                                }
                                Game.Instance.LastLocalPlayerHomeHitNonSim = Game.Instance.GameSecond;
                                FGObjectToRedirectExtraResistance.CurrentPlanet.LastLocalPlayerCommandHitNonSim = Game.Instance.GameSecond;
                                break;
                            default:
                                if (FGObjectToRedirectExtraResistance.LastHomeHitSoundGameSecond < Game.Instance.GameSecond - 1)
                                {
                                    FGObjectToRedirectExtraResistance.LastHomeHitSoundGameSecond = Game.Instance.GameSecond;
                                    Game.Instance.PlaySound("CommandHit", SoundType.Alerts);
                                }
                                FGObjectToRedirectExtraResistance.CurrentPlanet.LastLocalPlayerCommandHitNonSim = Game.Instance.GameSecond;
                                break;
                        }
                    }
                }
            }
            #endregion Shot Target Damage Logic

            #region Kill Targets
            // Die runs only if this hit took the recipient from alive to dead; otherwise an impact
            // may be shown.
            KillTargetFromShotHit(MobileData.ShotData.ShotBy, HealthBefore, FGObjectToRedirectExtraResistance, OriginalTargetIsValidForDamage);
            #endregion Kill Targets

            #region Translocation Shot Knockback
            // Knockback applies only to recipients that took damage, are still alive, can move,
            // are not held by a tractor beam and are not immune to translocation.
            bool IsTranslocator = MobileData.ShotData.ShotBy != null && MobileData.ShotData.ShotBy.UnitData.Immutable.ShotUsesKnockbackLogic;
            if ((TypeData.Type == ForegroundObjectType.ShotTranslocationLightning || IsTranslocator)
                && MobileData.ShotData.ShotDamage > 0
                && FGObjectToRedirectExtraResistance.Health > 0
                && FGObjectToRedirectExtraResistance.UnitData.MoveSpeed > 0
                && FGObjectToRedirectExtraResistance.HeldByTractorBeam == null
                && !FGObjectToRedirectExtraResistance.UnitData.Immutable.IsImmuneToTranslocation)
            {
                ZenmevelPoint StartPoint;
                FInt randomAngleInRadians;
                int randomDistance;
                ZenmevelPoint newLocation;
                bool useCorrectDistance = false;
                // A translocator pushes the target to AttackRange plus 2000 from the shooter,
                // along the shooter-to-target angle. A target already that far away is left where
                // it is.
                if (IsTranslocator)
                {
                    StartPoint = MobileData.ShotData.ShotBy.LocationCenter;
                    randomAngleInRadians = Mat.AngleBetweenPointsRadians(MobileData.ShotData.ShotBy.LocationCenter, FGObjectToRedirectExtraResistance.LocationCenter);
                    randomDistance = MobileData.ShotData.ShotBy.UnitData.Immutable.AttackRange + 2000;
                    if (Mat.ApproxDistanceBetweenPointsFast(MobileData.ShotData.ShotBy.LocationCenter, FGObjectToRedirectExtraResistance.LocationCenter, randomDistance) >= randomDistance)
                    {//already out of range, so leave it where it is
                        useCorrectDistance = true;
                        newLocation = StartPoint;
                    }
                    else 
                    {//knock them back away from the translocator
                        newLocation = StartPoint;
                        newLocation.Y += (randomDistance * Mat.Sin(randomAngleInRadians)).IntValue;
                        newLocation.X += (randomDistance * Mat.Cos(randomAngleInRadians)).IntValue;
                    }
                }
                else
                {
                    // Lightning translocation moves the target to a random angle and a random
                    // distance between 1000 and 80000 measured from (0,0). Both are drawn from the
                    // simulation generator.
                    StartPoint = ZenmevelPoint.ZeroZeroInstance;
                    randomAngleInRadians = Mat.DegreesToRadiansF((FInt)Game.Instance.GameRandomSim.Next(0, 360));
                    randomDistance = Game.Instance.GameRandomSim.Next(1000, 80000);
                    newLocation = StartPoint;
                    newLocation.Y += (randomDistance * Mat.Sin(randomAngleInRadians)).IntValue;
                    newLocation.X += (randomDistance * Mat.Cos(randomAngleInRadians)).IntValue;
                }

                if (!useCorrectDistance)
                    FGObjectToRedirectExtraResistance.LocationCenter = newLocation;
            }
            #endregion Translocation Shot Knockback

            #region Self Halting Weapons
            if (MobileData.ShotData.ShotBy.UnitData.Immutable.HaltsShipsThatItDamages && !FGObjectToRedirectExtraResistance.UnitData.Immutable.ImmuneToGravity)
            {
                if (FGObjectToRedirectExtraResistance.CurrentAcceleration > 1) //slight acceleration is required so that it doesn't invert without fully halting.
                    FGObjectToRedirectExtraResistance.CurrentAcceleration = 1; //stop in your tracks!
            }
            #endregion Self Halting Weapons

            #region Special Attack Recharge Return Damage
            // Restarts the recipient's attack recharge, except for units still building
            // themselves.
            if (MobileData.ShotData.ShotBy.UnitData.Immutable.ShotsResetAttackRecharge && !FGObjectToRedirectExtraResistance.IsSelfBuilding)
            {
                FGObjectToRedirectExtraResistance.SetAttackRecharge(false, true, false);
            }
            #endregion Special Attack Recharge Return Damage
        }
        #endregion Apply Damage To Main Target
    }
    #endregion ShotHit

    /// <summary>
    /// Scratch buffers for beam line gathering and sorting, kept between calls to avoid
    /// reallocating them on every hit.
    /// </summary>
    private static ForegroundObject[] objectsInTheLineOfFire = null; //re-used instance
    private static ForegroundObject[] objectsInTheLineOfFireSortedByRange = null; //re-used instance
    /// <summary>
    /// Per-line set of force fields already counted; it is cleared before and after each line.
    /// </summary>
    private static readonly List<ForegroundObject> forcefieldsInvolvedInBeam = new List<ForegroundObject>();
    #region Reclamation
    /// <summary>
    /// Books reclamation for the reclamator's player, scaled by the level gap. A level 1 target hit
    /// by a level 3 reclamator has a gap of -2, so power is multiplied by 32 and 100 books 3200.
    /// Gaps outside -4 to 3 are booked unscaled. Zombie reclamators skip the scaling.
    /// </summary>
    public static void CheckForReclamationDamage(ForegroundObject Reclamator, ForegroundObject Reclamatee, int ShotPower)
    {
        if (Reclamatee.UnitData.Immutable.IsImmuneToReclamation
            || Reclamatee.ActionStatus == ActionStatus.Zombie)
            return;
        // The tally array has 10 slots indexed by player number and is created on the first hit.
        if (Reclamatee.PlayerReclamationAmounts == null)
            Reclamatee.PlayerReclamationAmounts = new int[10];


        int shotPowerAfterModifiers = ShotPower;
        //reclamation counts for a lot more against units of a lower level than the reclamator
        if (!Reclamator.UnitData.Immutable.IsZombieReclamator)
        {
            switch (Reclamatee.UnitData.Immutable.ShipLevel - Reclamator.UnitData.Immutable.ShipLevel)
            {
                case -4:
                    shotPowerAfterModifiers = shotPowerAfterModifiers << 6; //64 times power
                    break;
                case -3:
                    shotPowerAfterModifiers = (shotPowerAfterModifiers << 5) + (shotPowerAfterModifiers << 4); //48 times power
                    break;
                case -2:
                    shotPowerAfterModifiers = shotPowerAfterModifiers << 5; //32 times power
                    break;
                case -1:
                    shotPowerAfterModifiers = shotPowerAfterModifiers << 4; //16 times power against one level below you
                    break;
                case 0:
                    shotPowerAfterModifiers = shotPowerAfterModifiers << 3; //8 times power, for units of the same level
                    break;
                case 1:
                    shotPowerAfterModifiers = shotPowerAfterModifiers << 2; //4 times power, for units 1 level above you
                    break;
                case 2:
                    shotPowerAfterModifiers = shotPowerAfterModifiers << 1; //2 times power, for units 2 levels above you
                    break;
                case 3:
                    break; //1 times power, for units 3 levels above you
            }
        }
        Reclamatee.PlayerReclamationAmounts[Reclamator.UnitData.PlayerNumber] += shotPowerAfterModifiers;
    }
    #endregion Reclamation

    #region Reprocessing
    /// <summary>
    /// Same booking as reclamation, with the same immunity and zombie checks but no level scaling.
    /// </summary>
    public static void CheckForReprocessingDamage(ForegroundObject Reprocessor, ForegroundObject Reprocessee, int ShotPower)
    {
        if (Reprocessee.UnitData.Immutable.IsImmuneToReclamation
            || Reprocessee.ActionStatus == ActionStatus.Zombie)
            return;
        if (Reprocessee.PlayerReprocessingAmounts == null)
            Reprocessee.PlayerReprocessingAmounts = new int[10];


        int shotPowerAfterModifiers = ShotPower;
        Reprocessee.PlayerReprocessingAmounts[Reprocessor.UnitData.PlayerNumber] += shotPowerAfterModifiers;
    }
    #endregion Reprocessing

    #region Overloading
    /// <summary>
    /// Overload has no immunity or zombie check; every hit is booked for the overloader's player.
    /// </summary>
    public static void CheckForOverloadDamage(ForegroundObject Overloader, ForegroundObject Overloadee, int ShotPower)
    {
        if (Overloadee.PlayerOverloadingAmounts == null)
            Overloadee.PlayerOverloadingAmounts = new int[10];


        int shotPowerAfterModifiers = ShotPower;
        Overloadee.PlayerOverloadingAmounts[Overloader.UnitData.PlayerNumber] += shotPowerAfterModifiers;
    }
    #endregion Overloading

    #region TryHitAOE
    /// <summary>
    /// This is used for area of effect attacks as well
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="maxRange"></param>
    private bool TryHitTargetWithAreaDamage(ForegroundObject obj, int maxRange, bool UseBeam, bool HaveAlreadyPerformedBeamHitCheck, 
            int DamageToDo, bool IgnoreAreaOfEffectDamageImmunity, out int TotalDamageDone)
    {
        // Returns true when a hit was applied. TotalDamageDone stays 0 on every early exit. Dead,
        // removed, invincible, fading-in, remains and temporarily invincible objects are never
        // hit.
        TotalDamageDone = 0;
        if (obj == null)
            return false;
        ForegroundObject ShipDoingTheAttack = MobileData.ShotData.ShotBy;

        if (ShipDoingTheAttack == null)
            return false;

        if (obj.Health <= 0 || obj.ToBeRemoved || obj.UnitData.Immutable.IsInvincible
            || obj.FadeInAmount < 255)
        {
            return false;
        }

        if (obj.UnitData.Immutable.ShipType == ShipType.Remains)
        {
            return false;
        }
        
        if (obj.GetHasTemporaryInvincibility())
        {
            return false;
        }

        // Callers may bypass immunity for direct shots. Otherwise line attacks check line
        // immunity, and area attacks check area immunity unless the shooter ignores it.
        if (!IgnoreAreaOfEffectDamageImmunity)
        {
            if (UseBeam)
            {
                if (obj.UnitData.Immutable.IsImmuneToLineAttackDamage)
                {
                    return false;
                }
            }
            else
            {
                if (obj.UnitData.Immutable.IsImmuneToAreaOfEffectDamage
                  && (ShipDoingTheAttack == null || !ShipDoingTheAttack.UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage))
                {
                    return false;
                }
            }
        }

        // As in the main hit path, a protecting force field takes the damage unless the shooter
        // can shoot through fields.
        ForegroundObject ShipTargeted;
        if (obj.ProtectingForceField != null
            && (ShipDoingTheAttack == null || !ShipDoingTheAttack.UnitData.Immutable.CanShootThroughForcefields))
            ShipTargeted = obj.ProtectingForceField;
        else
            ShipTargeted = obj;

        // Beam callers here have already tested the line and pass true. Area hits check range from
        // the shot's center, widened by the field radius when the field counts as on.
        if (UseBeam)
        {
            if (!HaveAlreadyPerformedBeamHitCheck)
            {
                int includeRangeRadius = maxRange;
                if (ShipTargeted.CurrentForceFieldRadius > 0 && ShipTargeted.IsBuyQueueEnabled) //only if its turned on
                    includeRangeRadius += ShipTargeted.CurrentForceFieldRadius;
                if (Mat.ApproxDistanceBetweenPointsFast(ShipDoingTheAttack.LocationCenter, ShipTargeted.LocationCenter, includeRangeRadius) > includeRangeRadius)
                    return false;
                if (!Mat.LineIntersectsCircle(ShipDoingTheAttack.LocationCenter, ShipTargeted.LocationCenter, ShipTargeted.LocationCenter, ShipTargeted.UnitData.Immutable.LoneUnitRadius))
                    return false;
            }
        }
        else
        {
            int includeRangeRadius = maxRange;
            if (ShipTargeted.CurrentForceFieldRadius > 0 && ShipTargeted.IsBuyQueueEnabled) //only if its turned on
            {
                includeRangeRadius += ShipTargeted.CurrentForceFieldRadius;
            }
            if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, ShipTargeted.LocationCenter, includeRangeRadius) > includeRangeRadius)
                return false;
        }

        #region ShotDamageCalc
        // A damage of -1 asks for damage recomputed against the recipient.
        if (DamageToDo == -1)
            DamageToDo = ShipTargeted.GetAttackPowerAgainstThis(ShipDoingTheAttack);
        if (ShipDoingTheAttack.UnitData.Immutable.AttackParalysisSeconds > 0 
            && !ShipTargeted.UnitData.Immutable.IsImmuneToParalysisAttacks 
            && !ShipTargeted.IsSelfBuilding)
        {
            ShipTargeted.ParalysisSeconds += ShipDoingTheAttack.UnitData.Immutable.AttackParalysisSeconds;
            if (ShipTargeted.ParalysisSeconds > 180) ShipTargeted.ParalysisSeconds = 180;
            ShipTargeted.Anger();
        }
        if (ShipDoingTheAttack.UnitData.Immutable.EngineDamageStrength > 0 && ShipTargeted.UnitData.EngineHealth < 200000000)
            ShipTargeted.EngineDamage += ShipDoingTheAttack.UnitData.Immutable.EngineDamageStrength;
        if (ShipDoingTheAttack.UnitData.Immutable.ArmorDamageStrength > 0)
        {
            ShipTargeted.ArmorDamage += ShipDoingTheAttack.UnitData.Immutable.ArmorDamageStrength;
            if (ShipTargeted.ArmorDamage > ShipTargeted.UnitData.ArmorRating)
                ShipTargeted.ArmorDamage = ShipTargeted.UnitData.ArmorRating;
        }

        //Repeated self halting attacks
        if (MobileData.ShotData.ShotBy.UnitData.Immutable.HaltsShipsThatItDamages && !ShipTargeted.UnitData.Immutable.ImmuneToGravity)
        {
            if (ShipTargeted.CurrentAcceleration > 1) //slight acceleration is required so that it doesn't invert without fully halting.
                ShipTargeted.CurrentAcceleration = 1;//stop in your tracks
        }

        int HealthBefore = ShipTargeted.Health;
        int unitArmorDoneToUnit;
        // SetHealth also reports armor-related damage. The total adds the positive health drop and
        // the returned damage, and beam loops use it to spend beam power.
        int shotDamageDone = ShipTargeted.SetHealth(ShipTargeted.Health - DamageToDo, true, true, false, ShipDoingTheAttack, out unitArmorDoneToUnit);

        int healthDamageDone = HealthBefore - ShipTargeted.Health + unitArmorDoneToUnit;
        if (healthDamageDone > 0)
            TotalDamageDone += healthDamageDone;
        if (shotDamageDone > 0)
            TotalDamageDone += shotDamageDone; //add the armored part of the damage


        #endregion ShotDamageCalc

        // Passes false, so non-lethal area hits show no impact effect.
        KillTargetFromShotHit(ShipDoingTheAttack, HealthBefore, ShipTargeted, false);
        return true;
    }
    #endregion TryHitAOE


    /// <summary>
    /// Calls Die only when the hit crossed from positive health to zero or below and the object is
    /// neither being removed nor waiting to regenerate elsewhere.
    /// </summary>
    public static void KillTargetFromShotHit(ForegroundObject Killer, int PriorHealth, ForegroundObject objectToDamage, bool showShotImpact )
    {
        if (PriorHealth > 0 && //not already dead
            objectToDamage.Health <= 0 && //but still just dying from THIS shot
            !objectToDamage.ToBeRemoved &&
            !objectToDamage.ToBeRegeneratedOnAnotherPlanet) //not to be regenerated later
            objectToDamage.Die(DeathCause.KilledFromShotHit, Killer);
        else if (showShotImpact)
            objectToDamage.DisplayShotImpact();
    }


    /// <summary>
    /// Decides whether a dying unit is reclaimed. When the tallies are critical, the host sends a
    /// ReclaimUnits command for the leading player, and the part of the total beyond MaxHealth
    /// spills onto nearby allies of the dying unit. Returns whether conversion happens.
    /// </summary>
    public static bool CheckForReclamationOnDeath(ForegroundObject ShipDoingTheKilling, ForegroundObject ShipDoingTheDying)
    {
        bool convert = false;
        if (ShipDoingTheDying.PlayerReclamationAmounts != null //had some reclamation done to it
            && ShipDoingTheKilling.ActionStatus != ActionStatus.MinorFaction
            && !ShipDoingTheDying.UnitData.Immutable.IsImmuneToReclamation
            && !ShipDoingTheDying.IsSelfBuilding
            && ShipDoingTheDying.ActionStatus != ActionStatus.Zombie
            && ShipDoingTheDying.CurrentPlanet != null
            )
        {
            int TotalReclamationAmount;
            int WinningPlayerNumber;

            bool hasCriticalDamage = GetHasTargetTakenCriticalReclamationDamage(ShipDoingTheDying, out TotalReclamationAmount, out WinningPlayerNumber);

            convert = hasCriticalDamage;
            int ReclamationNumberLeftToAssignOthers = TotalReclamationAmount;
            if (hasCriticalDamage)
            {
                if (Game.Instance.IsGameHostNonSim)
                {
                    GameCommand c = GameCommand.Create(GameCommandType.ReclaimUnits, false);
                    c.Fill(-1, WinningPlayerNumber, ShipDoingTheDying.CurrentPlanet.PlanetNumber, TotalReclamationAmount,
                        ShipDoingTheDying.LocationCenter.X, ShipDoingTheDying.LocationCenter.Y, (int)ShipDoingTheDying.UnitData.Immutable.Type,
                        ShipDoingTheKilling.UnitData.Immutable.IsZombieReclamator ? 1 : 0);
                    Game.Instance.RequestGameCommand(c);
                }

                ReclamationNumberLeftToAssignOthers -= ShipDoingTheDying.UnitData.MaxHealth;
            }

            // Spillover example: a total of 1500 against MaxHealth 1000 leaves 500. A neighbor
            // with MaxHealth 400 and 100 already booked has room for 300, takes 300 for the
            // leading player, and 200 goes on. Without conversion, the whole total is offered.
            // Zombie reclamators never spill.
            if (ReclamationNumberLeftToAssignOthers > 0
                && ShipDoingTheDying.CurrentRollup != null
                && !ShipDoingTheKilling.UnitData.Immutable.IsZombieReclamator)
            {
                if (ShipDoingTheDying.CurrentRollup != null)
                {
                    for (int x = 0; x < ShipDoingTheDying.CurrentRollup.AlliedUnits.Count; x++)
                    {
                        ForegroundObject CurrentUnitToAddSomeReclamationTowards = ShipDoingTheDying.CurrentRollup.AlliedUnits[x];
                        if (CurrentUnitToAddSomeReclamationTowards.UnitData.Immutable.IsImmuneToReclamation)
                            continue;
                        if (CurrentUnitToAddSomeReclamationTowards.ActionStatus != ActionStatus.Normal)
                            continue; //only reclamate on normal targets within range
                        if (!CurrentUnitToAddSomeReclamationTowards.UnitData.Immutable.GetIsAutoTargetable(ShipDoingTheKilling,ShipDoingTheKilling.UnitData.Player))
                            continue;
                        if (Mat.VeryBasicWrongRange(ShipDoingTheDying.LocationCenter, CurrentUnitToAddSomeReclamationTowards.LocationCenter) > 2000)
                            continue;
                        if (CurrentUnitToAddSomeReclamationTowards.ToBeRemoved || CurrentUnitToAddSomeReclamationTowards.ToBeRegeneratedOnAnotherPlanet)
                            continue;
                        if (CurrentUnitToAddSomeReclamationTowards.Health <= 0)
                            continue;

                        int MaximumPossibleRoomForAdditionalReclamation = 0;
                        if (CurrentUnitToAddSomeReclamationTowards.PlayerReclamationAmounts != null)
                        {
                            for (int z = 0; z < CurrentUnitToAddSomeReclamationTowards.PlayerReclamationAmounts.Length; z++)
                            {
                                int CurrentArrayValue = CurrentUnitToAddSomeReclamationTowards.PlayerReclamationAmounts[z];
                                if (CurrentArrayValue > 0)
                                    MaximumPossibleRoomForAdditionalReclamation += CurrentArrayValue;
                            }
                        }
                        int NewZombiesAvailable = CurrentUnitToAddSomeReclamationTowards.UnitData.MaxHealth - MaximumPossibleRoomForAdditionalReclamation;
                        if (NewZombiesAvailable > 0)
                        {
                            if (NewZombiesAvailable > ReclamationNumberLeftToAssignOthers)
                                NewZombiesAvailable = ReclamationNumberLeftToAssignOthers;
                            if (CurrentUnitToAddSomeReclamationTowards.PlayerReclamationAmounts == null)
                                CurrentUnitToAddSomeReclamationTowards.PlayerReclamationAmounts = new int[10];

                            CurrentUnitToAddSomeReclamationTowards.PlayerReclamationAmounts[WinningPlayerNumber] += NewZombiesAvailable;
                            ReclamationNumberLeftToAssignOthers -= NewZombiesAvailable;
                            if (ReclamationNumberLeftToAssignOthers <= 0)
                                break;
                        }
                    }
                }
            }


        }
        return convert;
    }


    /// <summary>
    /// Sums the positive entries; the largest entry wins, and ties go to the lower player number.
    /// The damage is critical at half of MaxHealth: 500 against 1000 qualifies, since 1000 is at
    /// most 500 doubled.
    /// </summary>
    public static bool GetHasTargetTakenCriticalReclamationDamage(ForegroundObject ShipDoingTheDying, out int totalReclamationAmount, out int playerNumberWithHighestReclamationAmount)
    {
        totalReclamationAmount = 0;
        playerNumberWithHighestReclamationAmount = -1;

        if (ShipDoingTheDying.PlayerReclamationAmounts == null)
            return false;

        int highestReclamationAmount = -1;

        int CurrentReclamationAmount;
        for (int x = 0; x < ShipDoingTheDying.PlayerReclamationAmounts.Length; x++)
        {
            CurrentReclamationAmount = ShipDoingTheDying.PlayerReclamationAmounts[x];
            if (CurrentReclamationAmount > 0)
            {
                totalReclamationAmount += CurrentReclamationAmount;
                if (CurrentReclamationAmount > highestReclamationAmount)
                {
                    highestReclamationAmount = CurrentReclamationAmount;
                    playerNumberWithHighestReclamationAmount = x;
                }
            }
        }


        return totalReclamationAmount > 0 && ShipDoingTheDying.UnitData.MaxHealth <= (totalReclamationAmount << 1); //i.e., at least 50% reclaimed.
    }

    /// <summary>
    /// Grants metal to the leading reprocessor as a share of the unit's MetalCost. Returns false on
    /// every path, so the grant is its only effect.
    /// </summary>
    public static bool CheckForReprocessingOnDeath(ForegroundObject ShipDoingTheDying)
    {
        if (ShipDoingTheDying.PlayerReprocessingAmounts != null //had some reprocessing done to it
            && !ShipDoingTheDying.UnitData.Immutable.IsImmuneToReclamation
            && !ShipDoingTheDying.IsSelfBuilding
            && ShipDoingTheDying.ActionStatus != ActionStatus.Zombie
            && ShipDoingTheDying.CurrentPlanet != null)
        {//give metal to the player that did the most reprocessing

            int playerNumberWithHighestReprocessingAmount;
            FInt percentOfShipReprocessed = GetPercentOfTargetReprocessed(ShipDoingTheDying, out playerNumberWithHighestReprocessingAmount);
            if (percentOfShipReprocessed > Mat.Zero)
            {
                FInt metalToGain = percentOfShipReprocessed * (FInt)ShipDoingTheDying.UnitData.MetalCost;
                // Metal goes only to player numbers 0 through 7; for example, 50% reprocessed on a
                // 400-cost unit grants 200.
                if (playerNumberWithHighestReprocessingAmount >= 0 && playerNumberWithHighestReprocessingAmount < 8)
                {
                    Player pl = Game.Instance.players[playerNumberWithHighestReprocessingAmount];
                    pl.StoredMetal += metalToGain;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Turns overload tallies into an explosion: enemies of the leading overloader's team near the
    /// dying unit take damage. Returns true when the explosion happened.
    /// </summary>
    public static bool CheckForOverloadingOnDeath(ForegroundObject ShipDoingTheDying, Planet FormerPlanet)
    {
        if (ShipDoingTheDying.PlayerOverloadingAmounts != null //had some overloading done to it
            && FormerPlanet != null)
        {//damage the enemies around it on behalf of the player that did the most overloading

            int playerNumberWithHighestOverLoadingAmount;
            FInt percentOfShipOverLoaded = GetPercentOfTargetOverloaded(ShipDoingTheDying, out playerNumberWithHighestOverLoadingAmount);
            if (percentOfShipOverLoaded <= Mat.Zero || playerNumberWithHighestOverLoadingAmount < 0)
                return false;

            Player p = Game.Instance.players[playerNumberWithHighestOverLoadingAmount];

            // Full overload deals a tenth of the dying unit's MaxHealth. At 50% and MaxHealth
            // 2000, each target takes 100; damage is never more than MaxHealth.
            int damageToAOEUnits = (percentOfShipOverLoaded * (FInt)ShipDoingTheDying.UnitData.MaxHealth / (FInt)10).IntValue; //100% overload causes 1 tenth of a full health of damage
            if (damageToAOEUnits > ShipDoingTheDying.UnitData.MaxHealth)
                damageToAOEUnits = ShipDoingTheDying.UnitData.MaxHealth; //never exceed the maximum health of that ship
            PlanetUnitRollup Rollup = FormerPlanet.TeamUnits[p.Team];
            List<ForegroundObject> AOEUnits = Rollup.AllAutoUnits;
            possibleTargetsForRandomSecondaryDamage.Clear();
            int range = 3000;
            for (int x = 0; x < AOEUnits.Count; x++)
            {
                ForegroundObject AOEUnit = AOEUnits[x];
                if (AOEUnit.Health <= 0 || AOEUnit.ToBeRemoved || AOEUnit.UnitData.Immutable.IsInvincible)
                    continue;
                if (AOEUnit.GetIsOnPlayersTeam(p.Number))
                    continue;
                int RangeToIncludeTarget = range;
                if (AOEUnit.UnitData.Immutable.CreatesForceField && AOEUnit.IsBuyQueueEnabled) //only if its turned on
                    RangeToIncludeTarget += AOEUnit.CurrentForceFieldRadius;
                if (Mat.ApproxDistanceBetweenPointsFast(ShipDoingTheDying.LocationCenter, AOEUnit.LocationCenter, RangeToIncludeTarget) > RangeToIncludeTarget)
                    continue;
                if (AOEUnit.UnitData.Immutable.IsImmuneToAreaOfEffectDamage)
                    continue;
                if (!AOEUnit.UnitData.Immutable.GetIsAutoTargetable(null, p))
                    continue;
                possibleTargetsForRandomSecondaryDamage.Add(AOEUnit);
            }


            if (possibleTargetsForRandomSecondaryDamage.Count > 0)
            {
                // At most 40 targets are hit. The list is shuffled only when there are more than
                // 40, so smaller groups are hit in rollup order.
                int affectsThisManyRandomTargets = 40; //this avoids completely overwhelming the computer
                if (affectsThisManyRandomTargets < possibleTargetsForRandomSecondaryDamage.Count)
                    Configuration.Randomize(possibleTargetsForRandomSecondaryDamage, Game.Instance.GameRandomSim);
                for (int x = 0; x < possibleTargetsForRandomSecondaryDamage.Count; x++)
                {
                    ForegroundObject TheChosenOne = possibleTargetsForRandomSecondaryDamage[x];
                    TheChosenOne.SetHealth(TheChosenOne.Health - damageToAOEUnits, true, true, false, null);
                    if (TheChosenOne.Health <= 0)
                        TheChosenOne.Die(DeathCause.SaboteurOverloardDamage, null);
                    affectsThisManyRandomTargets--;
                    if (affectsThisManyRandomTargets <= 0)
                        break;
                }
            }
            possibleTargetsForRandomSecondaryDamage.Clear();



            ShipDoingTheDying.AddSpecialCentralExplosionSim(FormerPlanet, ForegroundObjectType.ExplosionLightningBall, range);

            return true;
        } //END had overloading damage
        return false;
    }


    /// <summary>
    /// Shared scratch list for area secondaries and overload targets; both users clear it before
    /// and after use.
    /// </summary>
    private static readonly List<ForegroundObject> possibleTargetsForRandomSecondaryDamage = new List<ForegroundObject>();
    /// <summary>
    /// The percentage covers all players' tallies, but only a player who may be given resources or
    /// ships can lead. For example, 300 plus 200 over MaxHealth 1000 gives 0.5, and the leading
    /// number stays -1 if no positive entry passes that check.
    /// </summary>
    public static FInt GetPercentOfTargetReprocessed(ForegroundObject ShipDoingTheDying, out int playerNumberWithHighestReprocessingAmount)
    {
        int totalReprocessingAmount = 0;
        playerNumberWithHighestReprocessingAmount = -1;

        if (ShipDoingTheDying.PlayerReprocessingAmounts == null)
            return Mat.Zero;

        int highestReprocessingAmount = -1;

        int CurrentReclamationAmount;
        Player p;
        for (int x = 0; x < ShipDoingTheDying.PlayerReprocessingAmounts.Length; x++)
        {
            CurrentReclamationAmount = ShipDoingTheDying.PlayerReprocessingAmounts[x];
            if (CurrentReclamationAmount > 0)
            {
                totalReprocessingAmount += CurrentReclamationAmount;
                if (CurrentReclamationAmount > highestReprocessingAmount)
                {
                    p = Game.Instance.players[x];
                    if (p.GetMayBeGivenResourcesOrShips())
                    {
                        highestReprocessingAmount = CurrentReclamationAmount;
                        playerNumberWithHighestReprocessingAmount = x;
                    }
                }
            }
        }
        return (FInt)totalReprocessingAmount / ShipDoingTheDying.UnitData.MaxHealth;
    }

    /// <summary>
    /// Same calculation as reprocessing, over the overload tallies.
    /// </summary>
    public static FInt GetPercentOfTargetOverloaded(ForegroundObject ShipDoingTheDying, out int playerNumberWithHighestOverloadingAmount)
    {
        int totalOverloadingAmount = 0;
        playerNumberWithHighestOverloadingAmount = -1;

        if (ShipDoingTheDying.PlayerOverloadingAmounts == null)
            return Mat.Zero;

        int highestOverloadingAmount = -1;

        int CurrentOverloadAmount;
        Player p;
        for (int x = 0; x < ShipDoingTheDying.PlayerOverloadingAmounts.Length; x++)
        {
            CurrentOverloadAmount = ShipDoingTheDying.PlayerOverloadingAmounts[x];
            if (CurrentOverloadAmount > 0)
            {
                totalOverloadingAmount += CurrentOverloadAmount;
                if (CurrentOverloadAmount > highestOverloadingAmount)
                {
                    p = Game.Instance.players[x];
                    if (p.GetMayBeGivenResourcesOrShips())
                    {
                        highestOverloadingAmount = CurrentOverloadAmount;
                        playerNumberWithHighestOverloadingAmount = x;
                    }
                }
            }
        }
        return (FInt)totalOverloadingAmount / ShipDoingTheDying.UnitData.MaxHealth;
    }

    /// <summary>
    /// Returns an empty string when the type has no sounds; with several sounds, one is picked at
    /// random from the non-simulation generator.
    /// </summary>
    public string GetShotSoundNonSim()
    {
        if (TypeData.ShotSounds == null || TypeData.ShotSounds.Length == 0)
            return "";
        else if (TypeData.ShotSounds.Length == 1)
            return TypeData.ShotSounds[0];
        else
            return TypeData.ShotSounds[Configuration.NonSimRandom.Next(0, TypeData.ShotSounds.Length)];
    }

    #region AddCentralExplosion
    /// <summary>
    /// Skipped during chart export. The explosion is scaled so that its radius matches the range: a
    /// range of 3000 on a type radius of 500 draws at scale 6. Rotation comes from the simulation
    /// generator.
    /// </summary>
    public static void AddSpecialCentralExplosionShotSim(int CenterX, int CenterY, int PlayerNumber, Planet PlanetToAdd, ForegroundObjectType ExplosionType, int ExplosionRange)
    {
        if (Game.Instance.IsExportingUnitRelativeChart) return;

        OtherObject ShotSpecialExplosion = DatabaseContent.GetNewReusableObject(CenterX, CenterY, PlanetToAdd, ExplosionType); //use default for central explosion shot type
        ShotSpecialExplosion.MobileData.DrawScale = (float)ExplosionRange / (float)ShotSpecialExplosion.TypeData.Radius;
        ShotSpecialExplosion.RotationRadians = Mat.DegreesToRadiansF((FInt)Game.Instance.GameRandomSim.Next(0, 360));

        if (PlanetToAdd == Game.Instance.LocalCurrentPlanetNonSim)
        {
            string soundName = ShotSpecialExplosion.GetShotSoundNonSim();
            if (!Player.AreSameTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor), PlayerNumber))
                Game.Instance.PlaySound(soundName + "Enemy", SoundType.Weapon);
            else
                Game.Instance.PlaySound(soundName, SoundType.Weapon);
        }
    }
    #endregion AddCentralExplosion


    #region Rendering
    /// <summary>
    /// Draws nothing for removed objects, objects whose visibility delay or emission delay is still
    /// running, and offroad wormholes when no champion players exist.
    /// </summary>
    public void Render(UnityRenderer R, DrawLayer Layer)
    {
        if (ToBeRemoved) return; //maybe it was just killed, maybe it was pulled out as a button thing

        if (MobileData != null)
        {
            if (MobileData.VisibilityDelay > 0)
                return;

            if (TypeData.IsShot
              && MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond > Mat.Zero)
                return;

            if (MobileData.WormholeData != null
              && MobileData.WormholeData.WormholeEndpoint != null
              && MobileData.WormholeData.WormholeEndpoint.IsOffroad)
            {
                if (!OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers())
                    return;
                Animator = ForegroundObject.TypeAnimators[1448];
            }
        }
        // Far zoom uses a dedicated screen-space image when one exists and returns; otherwise it
        // falls through to the normal sprite.
        if (R.IsFarZoom)
        {
            if (Animator.FarZoomImage != null)
            {
                ZenmevelPoint FarSpot = Game.Instance.PointToCursor(LocationCenter);
                R.DrawImage(Animator.FarZoomImage,
                    FarSpot.X, FarSpot.Y,
                    ColorMath.White, ShaderType.Normal,
                    Animator.FarZoomImageRotates ? (RotationRadians - Animator.FarZoomImageRotationOffsetRadians).ToFloatNonSim()
                                                 : 0.0f,
                    DrawFrom.CenterScreen, Layer);
                return;
            }
        }
        if (Animator.Image != null)
        {
            // Sprites that would draw narrower than SkipIfSmallerThan are skipped, and half that
            // limit is passed on to the renderer for the next draw.
            if (Animator.SkipIfSmallerThan > 0)
            {
                float spriteWidth = Animator.Image.SpriteWidth * Game.Instance.renderer.RenderScale;
                if (spriteWidth < Animator.SkipIfSmallerThan)
                    return;
                R.NextSkipIfSmallerThan = Animator.SkipIfSmallerThan / 2f;
            }

            if (MobileData != null)
            {
                float DrawScale = MobileData.DrawScale;

                #region Sniper Scaling Hack
                //Scale small shots and explosions up so that they stay visible when zoomed out
                if ((TypeData.IsShot || TypeData.IsExplosion)
                    && Animator.Image != null
                    && Animator.Image.SpriteWidth > 0)
                {
                    // Small shots and explosions are held at a minimum width of a sixteenth of the
                    // sprite, capped at 16. A 128-wide sprite drawing only 4 wide has its scale
                    // doubled to reach 8.
                    float Width = R.RenderScale * DrawScale * Animator.Image.SpriteWidth;
                    float MinWidth = Animator.Image.SpriteWidth >> 4;
                    if (MinWidth > 16) MinWidth = 16;
                    if (Width < MinWidth && Width > 0)
                        DrawScale *= MinWidth / Width;
                }
                #endregion Sniper Scaling Hack


                // A scale of exactly 1 uses the cheaper unscaled draw. Objects without MobileData
                // always draw unscaled.
                bool drawActuallyScaled = DrawScale != 1;
                if (drawActuallyScaled)
                    R.DrawImageScaled(Animator.Image, LocationCenter.X, LocationCenter.Y, ColorMath.White, TypeData.Shader, rotationDegreesNonSim, DrawScale, DrawFrom.CenterGameUnits, Layer);
                else
                    R.DrawImage(Animator.Image, LocationCenter.X, LocationCenter.Y, ColorMath.White, TypeData.Shader, rotationDegreesNonSim, DrawFrom.CenterGameUnits, Layer);
            }
            else
                R.DrawImage(Animator.Image, LocationCenter.X, LocationCenter.Y, ColorMath.White, TypeData.Shader, rotationDegreesNonSim, DrawFrom.CenterGameUnits, Layer);
        }
    }

    /// <summary>
    /// Draws hover labels: wormhole names with ownership colors and planet priority, and a metal
    /// label over energy capsules. The cursor flag is refreshed first.
    /// </summary>
    public void RenderTextOverlay(UnityRenderer R)
    {
        if (MobileData != null)
            MobileData.SetCursorIsOver(this, R.IsFarZoom, false);
        switch (TypeData.Type)
        {
            case ForegroundObjectType.Wormhole:
                if (MobileData.WormholeData.WormholeEndpoint != null
                    && CurrentPlanet != null)
                {
                    
                    if (CurrentPlanet.HumansCanSeeLinkTo(MobileData.WormholeData.WormholeEndpoint))
                    {
                        UnityEngine.Color nameColor = ColorMath.White;
                        // Color rules apply only when the local player knows who controls the far
                        // planet. Allies show green; otherwise an enemy wave at the far gate shows
                        // red, and any other owner shows salmon. The gate wave is checked only
                        // when this planet has no warp jammers.
                        if (MobileData.WormholeData.WormholeEndpoint.LastKnownControllingPlayers[Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)] >= 0)
                        {
                            if (Player.AreSameTeam(MobileData.WormholeData.WormholeEndpoint.ControllingPlayer, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                                nameColor = ColorMath.LightGreen;
                            else
                            {
                                bool enemyArmyAtWarpOut = false;
                                if (CurrentPlanet.FgWarpJammers.Count == 0) //note that this is unsynced logic, and only for hover tip coloring
                                {
                                        foreach (ForegroundObject fg in MobileData.WormholeData.WormholeEndpoint.FgWarpGatesWave)
                                        {
                                            if (!Player.AreSameTeam(fg.UnitData.PlayerNumber, Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)))
                                            {
                                                enemyArmyAtWarpOut = true;
                                                break;
                                            }
                                        }
                                }
                                if (enemyArmyAtWarpOut)
                                    nameColor = ColorMath.LightRed;
                                else if (MobileData.WormholeData.WormholeEndpoint.ControllingPlayer >= 0)
                                    nameColor = ColorMath.LightSalmon;
                            }
                        }
                        // A priority of zero or more is added to the name; a negative value adds
                        // nothing.
                        int planetPriority = MobileData.WormholeData.WormholeEndpoint.PlanetPriorities[Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)];

                        ZenmevelPoint p = Game.Instance.PointToCursor(LocationCenter.X, LocationCenter.Y - TypeData.Radius);
                        R.DrawDelayedGUITextAutosized(MobileData.WormholeData.WormholeEndpoint.Name + (planetPriority >= 0 ? (Language.HoverPlanetPriority1 + planetPriority + Language.HoverPlanetPriority2) : ""),
                          p.X, p.Y, 10000, AnchorLocation.Up,
                          nameColor, FontType.IngameOverlay, DrawIn.ScreenUnits, 6);

                    }
                    if (!MobileData.WormholeData.WormholeEndpoint.IsOffroad || OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers())
                    {
                        if (MobileData.CursorIsOver)
                        {
                            ZenmevelPoint p = Game.Instance.PointToCursor(LocationCenter.X, LocationCenter.Y);
                            R.DrawDelayedGUITextAutosized(Language.HoverWormhole,
                              p.X, p.Y, 10000, AnchorLocation.Down,
                              ColorMath.A120White, FontType.IngameOverlay, DrawIn.ScreenUnits, 6);
                        }
                    }
                }
                break;
            case ForegroundObjectType.EnergyCapsule:
                if (MobileData.CursorIsOver)
                {
                    // The metal label is skipped when a metal harvester stands on the same center.
                    bool matchingHarvesterFound = false;
                    //draw the label if there isn't a matching metal harvester (this is not sim- it's just for rendering)
                    foreach (ForegroundObject fg in CurrentPlanet.FgMetalHarvesters)
                    {
                        if (fg.LocationCenter == LocationCenter)
                        {
                            matchingHarvesterFound = true;
                            break;
                        }
                    }
                    if (!matchingHarvesterFound)
                    {
                        ZenmevelPoint p = Game.Instance.PointToCursor(LocationCenter.X, LocationCenter.Y - TypeData.Radius);
                        R.DrawDelayedGUITextAutosized(Language.HoverMetal, p.X, p.Y, 10000, AnchorLocation.Up, ColorMath.A120White, FontType.IngameOverlay, DrawIn.ScreenUnits, 6);
                    }
                }
                break;
        }
    }
    #endregion Rendering

    #endregion Actions
}
