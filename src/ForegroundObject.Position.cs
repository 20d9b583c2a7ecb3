/*
 * Keeps a foreground object's position, rotation and strength consistent with the rest of the
 * simulation. SetPosition carries out moves, and the LocationCenter setter routes through it. It
 * clamps the target and pushes the object out of enemy strong forcefields. It also pushes enemy
 * mobiles out of this object's own field, drags tractor-beamed objects and the beam-weapon point
 * by the same offset, and flags the AI for a refresh. Where a correction must not trigger these
 * side effects again, the code writes the locationCenter field directly. GetCurrentStrength caches
 * the strength of carried units between calls, keyed by their count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Universal;
using System.Diagnostics.CodeAnalysis;
using Zenmevel.HotM.External;
using Zenmevel.HotM.ExternalVis;

    //Methods...
    public partial class ForegroundObject
    {
        public int GetEffectiveMetalProduction()
        {
            return UnitData.FinalMetalProduction;
        }

        #region Various misc
        /// <summary>
        /// This is a way to produce data that is used to generate a hash. The data generated
        /// must be deterministic in production though: always in the same order for identical game states.
        /// The data created by this will be of a type of data known as "NonSim" because it is derived
        /// from fixed-point variables rather than from floating point ones.
        /// </summary>
        public void CalculateForAggregateHash()
        {
            //information for the actual position and rotation of the object
            Game.Instance.AddToAggregateShipHash(locationCenter.X + locationCenter.Y);
            //rotations are held out of the AI tracking because they change so often, and "settled at destination" is no longer reliable because of the flocking 

            if (ObjectToKill != null)
                Game.Instance.AddToAggregateShipHash(ObjectToKill.FGObjectNumber);
            // The destination is hashed only when it is not the origin point. X and Y are summed,
            // so destinations such as (100, 300) and (300, 100) add the same value, just as the
            // position sum above does.
            if ( DestinationPoint.X != 0 || DestinationPoint.Y != 0 )
            {
                Game.Instance.AddToAggregateShipHash(DestinationPoint.X + DestinationPoint.Y );
                // An object whose destination has not yet been checked also adds its own number,
                // so the hash changes when that flag flips; the loader sets the flag after
                // restoring a saved destination.
                if (!HasCheckedDestination)
                    Game.Instance.AddToAggregateShipHash(FGObjectNumber);
            }
        }
        
        public ZenmevelRectangle CalculateDisplayBounds()
        {
            // A forcefield generator reports the square covering its current field instead of its
            // sprite: radius 500 at (1000, 2000) gives a 1000 by 1000 box starting at (500, 1500).
            if ( UnitData.Immutable.CreatesForceField )
            {
                int FullSize = CurrentForceFieldRadius + CurrentForceFieldRadius;
                return ZenmevelRectangle.Create(LocationCenter.X - CurrentForceFieldRadius,
                    LocationCenter.Y - CurrentForceFieldRadius,
                    FullSize, FullSize);
            }

            // Otherwise the sprite's box is centred on the location using the image's half sizes.
            IGameImage image = UnitData.Immutable.Animator.Image;
            return ZenmevelRectangle.Create(LocationCenter.X - image.SpriteHalfWidth,
                LocationCenter.Y - image.SpriteHalfHeight,
                image.SpriteWidth, image.SpriteHeight);
        }

        #endregion Various misc

        #region Position
        public void SetPosition( int X, int Y )
        {
            // Coordinates are clamped to plus or minus 2,000,000,000 before anything else, so X =
            // int.MaxValue is stored as 2000000000, leaving about 147 million of headroom for
            // later offsets before int overflow.
            if (X < -2000000000)
                X = -2000000000;
            if (X > 2000000000)
                X = 2000000000;
            if (Y < -2000000000)
                Y = -2000000000;
            if (Y > 2000000000)
                Y = 2000000000;

            // The pre-move position is kept for the crossing test, the multi-field fallback, and
            // the offsets applied to tractor-beamed objects and the beam point.
            int oldX = locationCenter.X;
            int oldY = locationCenter.Y;

            // Only an actual change clears the settled flag; setting the same point leaves it as
            // it was.
            if ( locationCenter.X != X ||
                locationCenter.Y != Y )
                IsSettledAtLocation = false;

            locationCenter.X = X;
            locationCenter.Y = Y;

            #region ForceFields - keep this outside the if/else blocks
            // Pushback applies only on a planet with a rollup, and only to objects that cannot
            // pass forcefields and are not ship modules. At this point locationCenter already
            // holds the requested point, and this block corrects it.
            if ( CurrentPlanet != null &&
                !UnitData.Immutable.CanMoveThroughForcefields && 
                UnitData.Immutable.ShipType != ShipType.ShipModule &&
                CurrentRollup != null )
            {
                List<ForegroundObject> fgObjects = CurrentRollup.EnemyStrongForceFields;
                if (fgObjects.Count > 0)
                {
                    int thisObjectMinimumDistance;
                    ZenmevelPoint newLocation = locationCenter;
                    int numberOfForceFieldsInRange = 0;

                    int maximumPushback = 0;
                    ForegroundObject forceFieldToCheck = null;
                    ForegroundObject firstForceField = null;
                    ZenmevelPoint averageForceFieldLocation = ZenmevelPoint.Create(0, 0);
                    // crossesDirectly is true when Mat.VeryBasicWrongRange between the new and old
                    // points is under 1000; it selects the per-field nudge and the fallback
                    // re-check below.
                    bool crossesDirectly = Mat.VeryBasicWrongRange(locationCenter.X, locationCenter.Y, oldX, oldY) < 1000;
                    foreach (ForegroundObject obj in fgObjects)
                    {
                        if (!obj.IsForceFieldOn)
                            continue;

                        // A field touches this object when the centres are within the object's
                        // LoneUnitRadius plus the field radius. The fast approximate test rejects
                        // most fields before the exact distance is computed.
                        thisObjectMinimumDistance = UnitData.Immutable.LoneUnitRadius + obj.CurrentForceFieldRadius;
                        if (Mat.ApproxDistanceBetweenPointsFast(obj.locationCenter, newLocation, thisObjectMinimumDistance) >
                            thisObjectMinimumDistance)
                            continue;
                        int distance = Mat.DistanceBetweenPoints(obj.LocationCenter, newLocation);
                        if (distance > thisObjectMinimumDistance)
                            continue;

                        forceFieldToCheck = obj;

                        // Fields are counted and their centres summed for averaging. A field
                        // sharing the first counted field's centre is not counted again, so
                        // projectors stacked on that spot count once.
                        if (firstForceField == null)
                        {
                            firstForceField = obj;
                            numberOfForceFieldsInRange++;
                            averageForceFieldLocation.X += forceFieldToCheck.locationCenter.X;
                            averageForceFieldLocation.Y += forceFieldToCheck.locationCenter.Y;
                        }
                        else if (forceFieldToCheck.locationCenter != firstForceField.locationCenter)
                        {
                            numberOfForceFieldsInRange++;
                            averageForceFieldLocation.X += forceFieldToCheck.locationCenter.X;
                            averageForceFieldLocation.Y += forceFieldToCheck.locationCenter.Y;
                        }

                        // =============================================== Pushback
                        int thisPushback = obj.CurrentForceFieldRadius - distance + UnitData.Immutable.LoneUnitRadius;
                        // Pushback is how far the object sits inside the field: field radius 1000,
                        // own radius 50 and distance 900 give 150. The largest value across fields
                        // is kept.
                        if (maximumPushback < thisPushback)
                            maximumPushback = thisPushback;

                        // With one distinct field so far, or on a direct crossing, the object is
                        // moved out along the line from that field's centre. When crossesDirectly
                        // holds, the loop stops at the second distinct field. Without it, later
                        // fields only add to the average and the maximum pushback.
                        if ( numberOfForceFieldsInRange == 1 || crossesDirectly ) //crossesDirectly is used to do old version if forcefields were refreshed
                        {
                            if ( numberOfForceFieldsInRange > 1 )
                                break;

                            //So it is colliding with one, pushback is set - let's nudge it in the direction...
                            ZenmevelPoint endPoint = locationCenter;
                            // The nudge starts from the requested location and uses the angle from
                            // the field centre to the current candidate. A field at (0, 0), an
                            // object at (900, 0) and pushback 150 give theta 0 and an end point of
                            // (1050, 0), exactly at the 1050 contact distance.
                            FInt theta = Mat.AngleBetweenPointsRadians(forceFieldToCheck.locationCenter, newLocation);

                            endPoint.Y += (maximumPushback * Mat.Sin(theta)).IntValue;
                            endPoint.X += (maximumPushback * Mat.Cos(theta)).IntValue;
                            newLocation = endPoint;
                        }
                    }//end of forcefield checks
                    if (numberOfForceFieldsInRange > 0)
                    {
                        // With several distinct fields, the object is pushed by the largest
                        // pushback away from the average of their centres; fields at (0, 0) and
                        // (2000, 0) average to (1000, 0).
                        if (numberOfForceFieldsInRange > 1)
                        {
                            averageForceFieldLocation.X /= numberOfForceFieldsInRange;
                            averageForceFieldLocation.Y /= numberOfForceFieldsInRange;

                            // Cos is added to X and Sin to Y here, as in the single-field case.
                            FInt theta = Mat.AngleBetweenPointsRadians(averageForceFieldLocation, locationCenter);
                            //Now yank it back along the same path
                            newLocation = ZenmevelPoint.Create(locationCenter.X + (maximumPushback * Mat.Cos(theta)).IntValue,
                                                                locationCenter.Y + (maximumPushback * Mat.Sin(theta)).IntValue);

                            // On a direct crossing, the pushed point is tested against every
                            // active field again. If it still lies inside any of them, the object
                            // returns to its old position. Clearing forceFieldToCheck here means
                            // the contact explosion below does not fire on this path.
                            if ( crossesDirectly )
                            {
                                forceFieldToCheck = null;
                                foreach (ForegroundObject obj in fgObjects)
                                {
                                    if (!obj.IsForceFieldOn)
                                        continue;

                                    thisObjectMinimumDistance = UnitData.Immutable.LoneUnitRadius + obj.CurrentForceFieldRadius;
                                    if (Mat.ApproxDistanceBetweenPointsFast(obj.locationCenter, newLocation, thisObjectMinimumDistance) >
                                        thisObjectMinimumDistance)
                                        continue;
                                    if (Mat.DistanceBetweenPoints(obj.LocationCenter, newLocation) > thisObjectMinimumDistance)
                                        continue;

                                    newLocation.X = oldX;
                                    newLocation.Y = oldY;
                                    break;
                                }
                            }
                        }

                        // Assigned to the field directly so the correction does not re-enter
                        // SetPosition.
                        locationCenter = newLocation;
                    }
                    // forceFieldToCheck holds the last field found in contact before the loop
                    // ended. Objects whose type sets ExplosionsEqualsDeath record that field and
                    // die on touching it.
                    if (forceFieldToCheck != null && UnitData.Immutable.ExplosionsEqualsDeath)
                    {
                        ObjectThatTriggeredAreaDamage = forceFieldToCheck;
                        Die(DeathCause.ExplodedOnContactWithForcefield, forceFieldToCheck);
                    }
                }
            }
            #endregion ForceFields

            #region other-direction ForceFields
            //only projector ships may create forcefields :)
            if (UnitData.Immutable.CreatesForceField && IsForceFieldOn && !UnitData.Immutable.IsWeakForceField &&
                CurrentRollup != null)
            {
                // As an active strong field, this object also pushes enemy mobiles out. Units that
                // cannot move, can pass fields, or make strong fields themselves are skipped.
                var enemyMobiles = CurrentRollup.EnemyMobile;
                
                foreach (ForegroundObject fg in enemyMobiles)
                {
                    int requiredDistance;
                    if (fg.UnitData.MoveSpeed <= 0 ||
                        fg.UnitData.Immutable.CanMoveThroughForcefields)
                        continue;
                    if (fg.UnitData.Immutable.CreatesForceField && !fg.UnitData.Immutable.IsWeakForceField )
                        continue;

                    requiredDistance = fg.UnitData.Immutable.LoneUnitRadius + CurrentForceFieldRadius;
                    // Only the approximate distance is checked here, unlike the exact second test
                    // used for this object's own pushback.
                    if (Mat.ApproxDistanceBetweenPointsFast(fg.LocationCenter, LocationCenter, requiredDistance) > requiredDistance)
                        continue;

                    //Now we need to move it off
                    ZenmevelPoint startPoint = LocationCenter;
                    // The enemy is placed exactly requiredDistance from this centre along the line
                    // between them: field radius 800 and enemy radius 40 put an enemy lying due
                    // east at 840 units east. Its locationCenter field is written directly, so its
                    // own SetPosition side effects (settling, tractor beams, AI flag) do not run.
                    FInt theta = Mat.AngleBetweenPointsRadians(startPoint, fg.LocationCenter);

                    startPoint.Y += (requiredDistance * Mat.Sin(theta)).IntValue;
                    startPoint.X += (requiredDistance * Mat.Cos(theta)).IntValue;
                    fg.locationCenter = startPoint;

                    // Same contact rule as for this object: types whose explosion equals death are
                    // destroyed, with this field recorded as the cause.
                    if (fg.UnitData.Immutable.ExplosionsEqualsDeath)
                    {
                        fg.ObjectThatTriggeredAreaDamage = this;
                        fg.Die(DeathCause.ExplodedOnContactWithForcefield, this);
                    }
                }                    
            }
            #endregion other-direction ForceFields

            #region Tractor Beam movement or other target movement
            if ( TractorBeamObjects != null && TractorBeamObjects.Count > 0 )
            {
                // The offset is measured after the forcefield corrections, so tractor-beamed
                // objects follow the final move, including any pushback. Objects on other planets
                // are left alone. Each one goes through SetPosition and so gets its own forcefield
                // checks.
                int xDiff = locationCenter.X - oldX;
                int yDiff = locationCenter.Y - oldY;

                for (int i = 0; i < TractorBeamObjects.Count; i++)
                {
                    ForegroundObject fgObject = TractorBeamObjects[i];
                    if (fgObject.CurrentPlanet != CurrentPlanet)
                        continue;

                    fgObject.SetPosition(fgObject.locationCenter.X + xDiff, fgObject.locationCenter.Y + yDiff);
                }
            }
            #endregion Tractor Beam movement or other target movement

            #region Beam gun movement
            // When a per-frame beam's aim point is set and the beam is not the re-aimable kind,
            // the point shifts by the same final offset as the object.
            if ( UnitData.Immutable.BeamWeaponUsesPerFrameLogic &&
                !UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic &&
                 !Mat.IsPointEmpty(BeamWeaponPoint) )
            {
                //note: this is an innacurate way to do it
                ZenmevelPoint p = BeamWeaponPoint;
                p.X += locationCenter.X - oldX;
                p.Y += locationCenter.Y - oldY;
                BeamWeaponPoint = p;
            }
            #endregion Beam gun movement

            // Set on every call, even when the position did not change.
            IsAIRefreshNeededNonSim = true;
        }

        /// <summary>
        /// Reads return the stored point; writes go through SetPosition with all its clamping and
        /// side effects.
        /// </summary>
        public ZenmevelPoint LocationCenter
        {
            get
            {
                return locationCenter;
            }
            set
            {
                SetPosition(value.X, value.Y);
            }
        }

        public ZenmevelPoint GetCollisionLocationCenter(ForegroundObject OtherObject)
        {
            // Collision code may treat a moving object as already at its destination. Both types
            // must collide with destination, the other must not be directly placed, this object
            // must be moving with a destination, and both must be on the same team. Only the
            // lower-numbered object of a pair does this: object 5 uses its destination against
            // object 9, while 9 uses its current location against 5.
            if ( UnitData.Immutable.CollidesWithDestination &&
                OtherObject.UnitData.Immutable.CollidesWithDestination &&
                !OtherObject.UnitData.Immutable.BuiltViaDirectPlacement )
            {
                if (EffectiveMoveSpeed > 0 && !Mat.IsPointEmpty(DestinationPoint) && FGObjectNumber < OtherObject.FGObjectNumber)
                {
                    if ( Player.AreSameTeam ( OtherObject.UnitData.PlayerNumber, this.UnitData.PlayerNumber ) )
                        return DestinationPoint;
                }
            }
            return LocationCenter;
        }
        #endregion Position

        #region Rotation
        public FInt RotationRadiansSim
        {
            get
            {
                return rotationRadiansSim;
            }
            set
            {
                // Unchanged raw values return early; otherwise the cached degree value is
                // refreshed together with the radians.
                if (rotationRadiansSim.RawValue == value.RawValue)
                    return;
                rotationRadiansSim = value;
                rotationDegreesNonSim = value.ToFloatNonSimRadiansToDegrees();
            }
        }
        #endregion Rotation
        #region AttackStrength
        
        /// <summary>
        /// Defaults to counting carried units as well.
        /// </summary>
        public FInt GetCurrentStrength( bool IncludeMunitionsBoostingAndSimilar = true )
        {
            return GetCurrentStrength(IncludeMunitionsBoostingAndSimilar, true);
        }

        public FInt GetCurrentStrength(bool IncludeMunitionsBoostingAndSimilar, bool IncludeContents)
        {
            // Self-building objects contribute no strength.
            if (IsSelfBuilding)
                return Mat.Zero;
            FInt toReturn = UnitData.Strength;
            if (IncludeMunitionsBoostingAndSimilar)
            {
                // A boost multiplies strength by one plus the boost, so 0.5 gives 1.5 times base
                // strength; a zero boost skips the multiply.
                if (EffectiveMunitionsBoostedAmount.RawValue != 0)
                    toReturn *= (EffectiveMunitionsBoostedAmount + Mat.One);
            }
            if (IncludeContents)
            {
                // Transport contents are counted unless the ship swallows enemies, and a non-empty
                // transport list is used in place of barracks contents.
                if (TransportObjects != null && TransportObjects.Count > 0 &&
                    !UnitData.Immutable.SwallowsEnemyShips)
                {
                    // The summed strength is cached and recomputed only when the item count
                    // differs from the last count or the cached value is negative, so a swap that
                    // keeps the count returns the old sum. Both lists share this one cache.
                    if (lastContainedUnitsCount != TransportObjects.Count || LastContainedUnitsStrength < 0)
                    {
                        lastContainedUnitsCount = TransportObjects.Count;
                        LastContainedUnitsStrength = Mat.Zero;
                        for (int i = 0; i < TransportObjects.Count; i++)
                            LastContainedUnitsStrength += TransportObjects[i].UnitData.Strength;
                        IsAIRefreshNeededNonSim = true;
                    }
                    return toReturn + LastContainedUnitsStrength;
                }
                if (BarracksContainedUnits != null && BarracksContainedUnits.Count > 0)
                {
                    if (lastContainedUnitsCount != BarracksContainedUnits.Count || LastContainedUnitsStrength < 0)
                    {
                        lastContainedUnitsCount = BarracksContainedUnits.Count;
                        LastContainedUnitsStrength = Mat.Zero;
                        for (int i = 0; i < BarracksContainedUnits.Count; i++)
                        {
                            // Barracks hold types, not objects, so strengths come from the owner's
                            // unit type table; missing entries add nothing.
                            ForegroundObjectType type = BarracksContainedUnits[i];
                            ForegroundUnitType sub = UnitData.Player.UnitTypes[(int)type];
                            if ( sub != null )
                                LastContainedUnitsStrength += sub.Strength;
                        }
                        IsAIRefreshNeededNonSim = true;
                    }
                    return toReturn + LastContainedUnitsStrength;
                }
            }
            
            return toReturn;
        }
        #endregion
        #region Misc
        public void SetIsFreeRoaming( bool NewValue )
        {
            // Setting the current value does nothing.
            if (NewValue == IsFreeRoaming)
                return;

            // Launched missiles in normal action status are refused free roaming when the galaxy
            // setting PreventWarheadFRD is on; both nested conditions must hold for the refusal.
            if (NewValue && UnitData.Immutable.ShipType == ShipType.Launched_Missile && 
                ActionStatus == ActionStatus.Normal )//the AI can do it just fine, and won't be fooled by the fact that the missile is in motion around the planet
            if (UnitData.Player.GalaxySettings.PreventWarheadFRD)
                return;

            IsFreeRoaming = NewValue;
        }
        public void Anger()
        {
            // Both timestamps take the current game second; AI-owned objects also have their buy
            // queue enabled.
            LastAngeredGameSecond = Game.Instance.GameSecond;
            LastAlertedGameSecond = Game.Instance.GameSecond;
            if (UnitData.Player.Type == PlayerType.AI)
                IsBuyQueueEnabled = true;
        }

        public GameImage GetCamouflageImage()
        {
            // The camouflage image is chosen by FGObjectNumber modulo the array length, raised to
            // at least 1, so slot 0 is never used: with 8 slots, objects 17 and 16 both use slot
            // 1. Images are loaded on first use and cached in the array.
            int imageIndex = FGObjectNumber % CamouflageImages.Length;
            if (imageIndex < 1) imageIndex = 1;
            if (CamouflageImages[imageIndex] == null)
            {
                CamouflageImages[imageIndex] = Game.Instance.GetGameImage("Junk/" + imageIndex, UnityEngine.TextureWrapMode.Clamp);
            }
            return CamouflageImages[imageIndex];
        }
        #endregion Misc

    }
