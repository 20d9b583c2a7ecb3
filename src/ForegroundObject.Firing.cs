using System;
using System.Linq;
using Zenmevel.Universal;
using Zenmevel.Universal.Old;
using UnityEngine;

public partial class ForegroundObject {

    /// <summary>
    /// Decides each game second whether to back away from, close in on, or stop near ObjectToKill.
    /// HitPercentToUse below zero, or above zero with tractor beams, forces a fresh hit percent to
    /// be computed; otherwise it is used as is.
    /// </summary>
    public void ChaseObjectToKill(int HitPercentToUse = -1) {
        //only chase once per game second, for performance reasons
        if ( LastChaseObjectToKillGameSecond >= Game.Instance.GameSecond ) return;

        // Recorded before the early exits below, so even a chase that gives up counts as this
        // second's attempt.
        LastChaseObjectToKillGameSecond = Game.Instance.GameSecond;

        if ( ObjectToKill == null || ObjectToKill.Health <= 0 || ObjectToKill.ToBeRemoved ) {
            return;
        }

        if ( this.OtherObjectToMoveTowards != null ) {
            //we'll chase later
            return;
        }

        // For human-owned units with this flag, only a player-set target that is not free roaming
        // is pursued; AI-owned units ignore the flag.
        if ( this.UnitData.Immutable.DoesNotMoveToPursueUnlessOrderGivenByPlayer ) {
            if ( this.UnitData.Player != null && this.UnitData.Player.Type != PlayerType.AI ) {
                if ( !this.ObjectToKillSetByPlayer || this.IsFreeRoaming )
                    return;
            }
        }

        bool Local_ThisWantsToKeepDistance = GetEffectiveShouldAutoKite();
        // AI units do not keep their distance from targets flagged as only worth shooting
        // opportunistically while in normal status; they pursue like non-kiting units.
        if ( Local_ThisWantsToKeepDistance && this.UnitData.Player.Type == PlayerType.AI &&
             ObjectToKill.UnitData.Immutable.AIIgnoresExceptAsTargetOfOpportunity &&
             ActionStatus == ActionStatus.Normal )
            Local_ThisWantsToKeepDistance = false;

        bool AllowedToPursue = this.ShouldChaseObjectToKill;

        if ( !AllowedToPursue && !Local_ThisWantsToKeepDistance ) {
            return;
        }

        if ( !Local_ThisWantsToKeepDistance ) {
            // A target whose pending shots already leave it below minus twice our attack power is
            // treated as dead, so chasing it is skipped. Kiting units skip this test and still
            // keep their distance.
            if ( (UnitData.Immutable.ShotIsSniper ? ObjectToKill.HealthAfterSniperShots : ObjectToKill.HealthAfterNonSniperShots) < -UnitData.AttackPower2x ) {
                return;
            }
        }

        /// Before going for any general attack behaviors, we first see if we
        /// have a specific awareness like kiting, and we trigger that. Things
        /// otherwise stop mattering if we're retreating
        if ( UnitData.Immutable.RetreatRange > 0 || Local_ThisWantsToKeepDistance == true ) {
            //use retreat, if defined
            int engageDist = UnitData.Immutable.RetreatRange;
            bool changedFromAttackRange = false;

            //if we aren't running away, use attack range for the keep distance logic, which we're in if we aren't backing off
            if ( engageDist <= 0 ) {
                engageDist = UnitData.Immutable.AttackRange;
                changedFromAttackRange = true; //don't reduce if using retreat range
            }

            // If the target's radar dampening is shorter than our engage distance, we plan to stay
            // just outside it, since entering it would let the target reach us too.
            if ( ObjectToKill.UnitData.Immutable.RadarDampeningRange > 0 && !UnitData.Immutable.ImmuneToRadarDampening ) {
                //if it dampens radar, we'll estimate they can get in range of us if we allow ourselves to get in range of them
                if ( engageDist > ObjectToKill.UnitData.Immutable.RadarDampeningRange ) {
                    engageDist = ObjectToKill.UnitData.Immutable.RadarDampeningRange;
                    changedFromAttackRange = true;
                }
            }

            // The halving and the 500 cut apply only when the distance came from attack range or
            // radar dampening, never to a configured RetreatRange. Example: attack range 6000
            // under jammers gives 6000 / 2 - 500 = 2500.
            if ( changedFromAttackRange == true ) {
                if ( ( this.CurrentRollup != null && this.CurrentRollup.EnemyRadarJammers.Count > 0 ) || ( this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad ) ) {
                    //also use 50% again for radar distance
                    engageDist /= 2;
                }
                //but only subtract 500 if we're going for this
                engageDist -= 500;
            }

            // DistToZero is this unit's rough distance from the map origin; retreat movement is
            // only attempted beyond 59000 of it and when the engagement distance is above 500.
            int DistToZero = Mat.VeryBasicWrongRange( this.LocationCenter, Mat.ZeroPoint );
            //don't run at the local commander!
            if (engageDist > 500 && DistToZero < 59000) {
                //okay, see how far we are away from the target
                int EnemyDist = Mat.VeryBasicWrongRange( this.LocationCenter, this.ObjectToKill.LocationCenter );

                // Both units' radii are added so the kept distance is measured edge to edge, not
                // center to center.
                if ( EnemyDist < engageDist + UnitData.Immutable.LoneUnitRadius + ObjectToKill.UnitData.Immutable.LoneUnitRadius ) {
                    //yeah... too close. LET'S GET OUTTA HERE.

                    ZenmevelPoint perfectEngagementDistance;
                    // The guard compares a distance against OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;
                    // below it the escape point is built from an explicit angle and sin/cos offset
                    // instead of GetPointOnLine.
                    if ( EnemyDist < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS /*Units in the same spot will get angle = NaN*/ ) {
                        FInt EDAngle = Mat.AngleBetweenPointsRadians( ObjectToKill.LocationCenter, this.LocationCenter );
                        perfectEngagementDistance = this.LocationCenter;
                        // Angle runs from the target to this unit, so adding the offset moves the
                        // point further away from the target along that line.
                        perfectEngagementDistance.Y += ( ( engageDist + UnitData.Immutable.LoneUnitRadius + ObjectToKill.UnitData.Immutable.LoneUnitRadius ) * Mat.Sin( EDAngle ) ).IntValue;
                        perfectEngagementDistance.X += ( ( engageDist + UnitData.Immutable.LoneUnitRadius + ObjectToKill.UnitData.Immutable.LoneUnitRadius ) * Mat.Cos( EDAngle ) ).IntValue;
                    }
                    else {
                        //go to the point that is just at the minimum engagement range
                        perfectEngagementDistance = Mat.GetPointOnLine( ObjectToKill.LocationCenter,
                            this.LocationCenter, engageDist + UnitData.Immutable.LoneUnitRadius + ObjectToKill.UnitData.Immutable.LoneUnitRadius );
                    }

                    if ( UnitData.Immutable.LocksInFirstChaseDestinationForAttackRun && IsDestinationLockedInForAttackRun == false )
                        LockInChaseDestinationForAttackRun( perfectEngagementDistance );


                    //we REALLY don't care about the closest path or anything else on this one
                    SetDestination( perfectEngagementDistance, false, false );
                    return;
                } else {
                    /// If you're not going to be run at by the enemy anyway,
                    /// you reset yourself back to normal
                    if ( UnitData.Immutable.ShotIsSniper && ObjectToKill.UnitData.Immutable.RadarDampeningRange <= 0 ) {
                        ClearDestination( true );
                    }
                }

            }
            //otherwise, get to movin'
        }

        if ( AllowedToPursue ) {
            if ( UnitData.Immutable.ShotIsSniper && ObjectToKill.UnitData.Immutable.RadarDampeningRange <= 0 ) {
                 //snipers without radar dampening in the way don't chase at all
                 return;
            }
            else {
                /// We can still clear ourselves, though, if we're able to kill a
                /// given target already
                if ( UnitData.Immutable.ExplosionRange <= 0 ) {
                    // Operator precedence makes this "negative, or (positive and has tractor
                    // beams)"; a zero value with no tractor beams is used directly.
                    if ( HitPercentToUse < 0 || HitPercentToUse > 0 && UnitData.Immutable.NumberTractorBeams > 0 ) {
                        /// we could call ObjectToKill.GetHitPercent instead, but
                        /// the below is faster because it just directly passes
                        /// along the forcefield stuff
                        ForegroundObject ProtectingObject
                            = UnitData.Immutable.CanShootThroughForcefields ? null : ObjectToKill.ProtectingForceField;
                        if ( ProtectingObject != null )
                            LastChaseObjectToKillHitPercent = ProtectingObject.GetForceFieldHitPercent( this );
                        else
                            LastChaseObjectToKillHitPercent = ObjectToKill.GetHitPercent( this, -1, false, true );
                    }
                    else
                        LastChaseObjectToKillHitPercent = HitPercentToUse;
                    // A negative hit percent means there is no shot at all, so no chasing follows.
                    if ( LastChaseObjectToKillHitPercent < 0 ) {
                        return;
                    }
                }
            }

            // AI closers move in until the edge-to-edge gap is within a quarter of attack range,
            // overriding kiting or other movement.
            if ( UnitData.Immutable.AIClosesOnTargets && UnitData.Player.Type == PlayerType.AI ) {
                //get closer. This will override whatever else was going on with fancy movement
                if ( Mat.VeryBasicWrongRange( this.LocationCenter, this.ObjectToKill.LocationCenter ) - (this.UnitData.Immutable.LoneUnitRadius + ObjectToKill.UnitData.Immutable.LoneUnitRadius) > UnitData.Immutable.AttackRangeQuarter ) {
                    //go directly for it
                    SetDestination( ObjectToKill.LocationCenter, false, false );
                    if ( UnitData.Immutable.LocksInFirstChaseDestinationForAttackRun && IsDestinationLockedInForAttackRun == false )
                        LockInChaseDestinationForAttackRun( ObjectToKill.LocationCenter );
                    return;
                }
            }

            //bomber drones need to be within a certain distance of the target
            if ( ( this.UnitData.Immutable.ClosesAttackDistanceTo > 0 ) ) {
                if ( Mat.VeryBasicWrongRange( this.LocationCenter, this.ObjectToKill.LocationCenter ) > this.UnitData.Immutable.ClosesAttackDistanceTo ) {
                    //go directly for it
                    SetDestination( ObjectToKill.LocationCenter, false, false );
                    if ( UnitData.Immutable.LocksInFirstChaseDestinationForAttackRun && IsDestinationLockedInForAttackRun == false )
                        LockInChaseDestinationForAttackRun( ObjectToKill.LocationCenter );
                    return;
                }
            } else if ( UnitData.Immutable.ExplosionRange > 0 && UnitData.Immutable.ExplosionsEqualsDeath ) {
                //nope, get close to explode
                SetDestination( ObjectToKill.LocationCenter, false, false );
                if ( UnitData.Immutable.LocksInFirstChaseDestinationForAttackRun && IsDestinationLockedInForAttackRun == false )
                    LockInChaseDestinationForAttackRun( ObjectToKill.LocationCenter );
                return;
            } else if ( LastChaseObjectToKillHitPercent < 90 ||
                            ( this.TractorBeamObjects != null && !ObjectToKill.UnitData.Immutable.IsImmuneToTractorBeams && ObjectToKill.HeldByTractorBeam == null &&
                            this.UnitData.Immutable.NumberTractorBeams > TractorBeamObjects.Count ) ) {
                //if we're unable to kill the target from where we are, we
                //should move closer in most cases

                //if short range, or teleporting and destination is outside teleport range
                bool IsShortRange = UnitData.Immutable.AttackRange < 1000;
                int EffectiveDistance = Mat.ApproxDistanceBetweenPointsFast( LocationCenter, ObjectToKill.LocationCenter, UnitData.Immutable.AttackRange );
                // Chasing a teleporting target that is out of range is usually futile, so the
                // first non-teleporting entry in the working target list replaces it, if any.
                if ( ObjectToKill.UnitData.Immutable.UsesTeleportation && EffectiveDistance > UnitData.Immutable.AttackRange &&
                        ( this.IsFreeRoaming == false || UnitData.Player.Type == PlayerType.AI || this.ActionStatus != ActionStatus.Normal ) ) {
                    //then look for something that doesn't teleport as a new target - or continue to pursue if nothing else
                    ForegroundObject someoneelse = null;
                    if ( this.BestObjectsToKillWorking != null ) {
                        for ( int i = 0; i < this.BestObjectsToKillWorking.Count; i++ ) {
                            if ( !this.BestObjectsToKillWorking[i].UnitData.Immutable.UsesTeleportation ) {
                                someoneelse = this.BestObjectsToKillWorking[i];
                                break;
                            }
                        }
                    }
                    if ( someoneelse != null )
                        SetObjectToKill( someoneelse, false, "tpt", true );
                }

                // SetObjectToKill above may have cleared the target, so nothing further is done
                // this second.
                if ( ObjectToKill == null )
                    ; //possibly just changed above - just skip over this, continue to the end
                else if ( IsShortRange ||
                                EffectiveDistance - (this.UnitData.Immutable.LoneUnitRadius + ObjectToKill.UnitData.Immutable.LoneUnitRadius) > 400 ) {
                    //if the attack range is less than 1000, just put them right on top of the target.
                    //that is to say... melee units! Also put if there's no free tractor beam.
                    //lastly, as a hard cut off at the low end, don't get within 400 units, or
                    //we'll be pushing the pixel limits in terms of collision detection
                    //margins that visual overlaps would be really obvious.
                    bool ShouldMoveToGuard = false;
                    // A guarding unit near a calm orbital command station holds its post when the
                    // target is more than 13000 plus its effective range away from the guarded
                    // object.
                    if ( GuardingObject != null && CoordinatingShip == null && CurrentPlanet.OrbitalCommandStation != null && !CurrentPlanet.OrbitalCommandStation.GetIsAngry() && !this.UnitData.Player.AITypeData.GetsTagTeamerLogic) {
                        int AttackRange = CalculateEffectiveRangeICanFireOn(this.ObjectToKill);
                        int FoodAttackRange = 13000 + AttackRange;
                        if ( Mat.ApproxDistanceBetweenPointsFast( this.ObjectToKill.LocationCenter, this.GuardingObject.LocationCenter, FoodAttackRange ) > FoodAttackRange )
                            ShouldMoveToGuard = true;
                    }

                    if ( !ShouldMoveToGuard ) {
                        SetDestination( ObjectToKill.LocationCenter, false, false );
                        if ( UnitData.Immutable.LocksInFirstChaseDestinationForAttackRun && IsDestinationLockedInForAttackRun == false )
                            LockInChaseDestinationForAttackRun( ObjectToKill.LocationCenter );
                    }
                }

            } else {
                //clear ourselves otherwise, so that we can use our 90%+ kill logic to stop moving
                if ( !Mat.IsPointEmpty( DestinationPoint ) ) {
                    // Dropping the destination lets the unit stop once it can score 90% or more
                    // from where it stands.
                    ClearDestination( true );
                    //little hack
                    IsAIRefreshNeededNonSim = true;
                }
            }
        }

        return;
    }

    /// <summary>
    /// Range this unit can count on against Target: attack range floored at 0, halved under radar
    /// jamming or off road, then capped by the target's radar dampening.
    /// </summary>
    int CalculateEffectiveRangeICanFireOn( ForegroundObject Target ) {
      int attackRange = UnitData.Immutable.AttackRange;
      if ( attackRange < 0 ) attackRange = 0;

      if ( ( this.CurrentRollup != null && this.CurrentRollup.EnemyRadarJammers.Count > 0 ) || ( this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad ) ) {
      //also use 50% again for radar distance
      attackRange >>= 1;
      }

      if ( Target.UnitData.Immutable.RadarDampeningRange > 0 && !UnitData.Immutable.ImmuneToRadarDampening ) {
            //if it dampens radar, we'll estimate they can get in range of us if we allow ourselves to get in range of them
            if ( attackRange > Target.UnitData.Immutable.RadarDampeningRange ) {
                // The cap reads ObjectToKill rather than Target, so callers pass ObjectToKill.
                attackRange = this.ObjectToKill.UnitData.Immutable.RadarDampeningRange;
            }
      }

      return attackRange;
    }

    /// <summary>
    /// Heads 100000 units along the bearing toward the given point, past the target, then marks the
    /// destination as locked so later chase passes skip this call.
    /// </summary>
    private void LockInChaseDestinationForAttackRun( ZenmevelPoint ChaseTargetCurrentPoint ) {
        //This function locks us in on a destination that is a bit further from the
        //target ship than we want, so that we can burn down their shields and drift
        //closer to what we want over time, thus providing a better range time
        //for attacks when a fleet cannot kill whatever they are going towards quickly

        //This function shouldn't be called if there's a destination point, enemy units
        //need to be able to override once they get into range

        ZenmevelPoint NewDestinationPoint = ChaseTargetCurrentPoint;
        FInt HowMuchFurtherToGo = (FInt)100000;

        //now figure out the current distance beyond the attack range that we'll
        FInt AngleToCurrentTarget = Mat.AngleBetweenPointsDegrees( LocationCenter, ChaseTargetCurrentPoint );
        NewDestinationPoint = Mat.GetPointFromCircleCenter( LocationCenter, HowMuchFurtherToGo, AngleToCurrentTarget );

        SetDestination( NewDestinationPoint, false, false );
        IsDestinationLockedInForAttackRun = true;

    }

    /// <summary>
    /// Returns the hit percent it was able to get, in case you want that
    /// feedback. Returns -1 if it had no shot, and 0 if it missed.
    /// </summary>
    private int FireAtObject( ForegroundObject ObjectToFireAt, int OffsetAmount, FInt OffsetAngle,
        FInt EmissionDelayInPartOfASecond, bool IsPlayerChosenTarget, out bool ShotFiredButFiniteCounter ) {
          ShotFiredButFiniteCounter = false;

          if ( ObjectToFireAt == null ) {
              return -1;
          }

          if ( ObjectToFireAt.CloakingLevel == CloakingLevel.Full &&
               ( !this.UnitData.Immutable.InstaKillsCloakedShips || !ObjectToFireAt.UnitData.Immutable.CanBeCloakingInstaKilled ) ) {
              return -1;
          }

          // Already dead or already doomed by shots in flight returns 100 so callers treat the
          // target as handled without spending a shot.
          if ( ObjectToFireAt.Health <= 0 || ObjectToFireAt.ToBeRemoved ||
               ( !IntentionallyOverkilling && ( UnitData.Immutable.ShotIsSniper ? ObjectToFireAt.HealthAfterSniperShots : ObjectToFireAt.HealthAfterNonSniperShots ) < -UnitData.AttackPower2x ) ) {
              return 100;
          }
          else {
            // A self-damaging unit whose own attack power exceeds its health would kill itself, so
            // it drops its target and does not fire.
            if ( UnitData.Immutable.IsSelfDamaging &&
                 ( UnitData.Immutable.MustBeManuallyTargeted || UnitData.Immutable.PositiveAIProgressionOnDeath > 0 ) ) {
                /// Self-damaging needs to be able to suicide against things
                /// within a certain power margin, otherwise it won't fire at
                /// all.
                if ( UnitData.AttackPower > this.Health ) {
                    this.SetObjectToKill( null, false, "sd", false );
                    return -1;
                }
            }

            // Human players' automatic fire skips targets flagged to be left alone while low on
            // power or not yet angered; the return of 0 reports a miss, not a missing shot.
            if( !IsPlayerChosenTarget && UnitData.Player.Type != PlayerType.AI && this.ActionStatus != ActionStatus.MinorFaction ) {
              if ( ObjectToFireAt.UnitData.Immutable.PlayersSkipAttackingIfLowPower && !ObjectToFireAt.IsBuyQueueEnabled )
                  return 0;
              if ( ObjectToFireAt.UnitData.Immutable.PlayersSkipAttackingIfHasNotBeenAngered && ObjectToFireAt.LastAngeredGameSecond <= 0 )
                  return 0;
              if ( ObjectToFireAt.UnitData.Immutable.PlayersSkipAttackingIfHasNotBeenAngeredAndIsGuarding &&
                   ObjectToFireAt.LastAngeredGameSecond <= 0 && ObjectToFireAt.GuardingObject != null && !ObjectToFireAt.GuardingObject.GetIsAngry() )
                  return 0;
            }

            //as a default, if there's no delay, add a bit of variance. If there
            //is a delay, a bit of variance is still good, just smaller
            EmissionDelayInPartOfASecond += FInt.FromParts( 0, Game.Instance.GameRandomSim.Next( 100, 800 ) ); //offset slightly
            int to_return = 0;
            bool IsCounterShip = false;

            if ( ObjectToFireAt.CurrentPlanet != this.CurrentPlanet ) {
              //when firing at a planet, we must be on that planet!
              return -1;
            }

            ForegroundObject ForceField = null;
            ForegroundObject CounterShooter = null; int CounterShooterIsFinite_ShotsNeeded = -1; ForegroundObject AltShooter = null; //this is a potential target for the shot to end up at, in the case of all incoming shots being masked to an alt shooty
            GetCounterShooterIfAny( ObjectToFireAt, ref ForceField, ref CounterShooter, ref AltShooter, out CounterShooterIsFinite_ShotsNeeded );
            if ( CounterShooter != null ) {
              // A positive shot count means a finite counter that spends build points; -1 means an
              // unlimited counter.
              IsCounterShip = CounterShooterIsFinite_ShotsNeeded > 0;
              // Railgun shots cannot be redirected through a counter shooter, so they report no
              // shot.
              if ( UnitData.Immutable.ShotType == ForegroundObjectType.ShotRailgun ) {
                  return -1;
              }

              bool IllFate;
              to_return = ObjectToFireAt.GetHitPercent( this, -1, true, false, out IllFate );
              // A finite counter with no hit chance returns 0 unless IllFate is set, which lets
              // the shot go on to be countered.
              if ( IsCounterShip && to_return <= 0 && !IllFate )
                      return 0;
              else if ( to_return < 0 ) {
                  return -1;
              }

              // The real outcome is decided by the counter shot, so this returns 0 for a finite
              // counter and -1 for an unlimited one.
              to_return = IsCounterShip ? 0 : -1; //use counter ship stuff if we're countered...otherwise, fail

              //hit was 100... and counter shot was above 0?
              //shoot at the defender instead

              int CounterRange;
              if ( IsCounterShip ) {
                  CounterRange = CounterShooter.UnitData.Immutable.CounterShooterRadius + UnitData.Immutable.AttackRange;
              } else {
                  CounterRange = CounterShooter.UnitData.Immutable.AttackRange;
              }

              OtherObject NewShot = DatabaseContent.GetNewReusableObject( LocationCenter.X, LocationCenter.Y, CurrentPlanet, UnitData.Immutable.ShotType );
              NewShot.MobileData.DestinationPoint = ObjectToFireAt.LocationCenter;
              NewShot.MobileData.ShotData.IsShotBeingCountered = IsCounterShip;
              NewShot.SetShotObjectToKill( ObjectToFireAt, null, !IsCounterShip, 0, 0, null );
              NewShot.MobileData.ShotData.ShotFrom = NewShot.LocationCenter;
              NewShot.MobileData.ShotData.ShotBy = this;
              NewShot.MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond = EmissionDelayInPartOfASecond;
              // Range covers the path to the target plus the counter's reach, so the shot is not
              // culled before it can be intercepted.
              NewShot.MobileData.ShotData.ShotAttackRange = UnitData.Immutable.AttackRange + CounterRange + UnitData.Immutable.LoneUnitRadius;
              if ( !IsCounterShip ) {
                  NewShot.MobileData.ShotData.ShotBlockedCenter = CounterShooter.LocationCenter;
                  NewShot.MobileData.ShotData.ShotBlockedRadius = IsCounterShip ? 0 : CounterShooter.UnitData.Immutable.CounterShooterRadius;
              }


              // The counter shot chases the new shot itself rather than a unit.
              OtherObject CounterShot = DatabaseContent.GetNewReusableObject( CounterShooter.LocationCenter.X, CounterShooter.LocationCenter.Y, CounterShooter.CurrentPlanet, CounterShooter.UnitData.Immutable.ShotType );
              CounterShot.MobileData.DestinationPoint = NewShot.LocationCenter;
              CounterShot.SetShotObjectToKill( null, NewShot, false, 0, 0, null );
              CounterShot.MobileData.ShotData.ShotFrom = CounterShooter.LocationCenter;
              CounterShot.MobileData.ShotData.ShotBy = CounterShooter;
              CounterShot.MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond = EmissionDelayInPartOfASecond;
              CounterShot.MobileData.ShotData.ShotAttackRange = CounterRange + CounterShooter.UnitData.Immutable.LoneUnitRadius;
              CounterShot.MobileData.ShotData.IsCounterShot = IsCounterShip;

              if ( IsCounterShip ) {
                  //this unit counter-shot at it. It thus has to reduce its internal build points
                  CounterShooter.InternalBuildPoints -= CounterShooterIsFinite_ShotsNeeded;
              }

              if ( CounterShooter.UnitData.Immutable.RotatesToTarget ) {
                  //face in that direction!
                  CounterShooter.RotationRadiansSim = Mat.AngleBetweenPointsRadians( CounterShooter.LocationCenter, NewShot.LocationCenter );
              }

              if ( OffsetAmount > 0 ) {
                  ZenmevelPoint newLocationCenter = NewShot.LocationCenter;

                  int offX = ( OffsetAmount * Mat.Cos( Mat.PI * OffsetAngle / 180 ) ).IntValue;
                  int offY = ( OffsetAmount * Mat.Sin( Mat.PI * OffsetAngle / 180 ) ).IntValue;

                  newLocationCenter.X += offX;
                  newLocationCenter.Y += offY;

                  NewShot.LocationCenter = newLocationCenter;
              }

              if ( CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim && !Game.Instance.IsExportingUnitRelativeChart ) {
                  //make the noise

                  string soundToPlay = NewShot.GetShotSoundNonSim();
                  if ( !Player.AreSameTeam( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ), this.UnitData.PlayerNumber ) )
                      Game.Instance.PlaySound( soundToPlay + "Enemy", SoundType.Weapon );
                  else
                      Game.Instance.PlaySound( soundToPlay, SoundType.Weapon );

                  soundToPlay = CounterShot.GetShotSoundNonSim();
                  if ( !Player.AreSameTeam( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ), CounterShooter.UnitData.PlayerNumber ) )
                      Game.Instance.PlaySound( soundToPlay + "Enemy", SoundType.Weapon );
                  else
                      Game.Instance.PlaySound( soundToPlay, SoundType.Weapon );
              }

              // Against an unlimited counter every shot will be stopped, so the target is dropped
              // in favor of something else.
              if ( ObjectToKill == ObjectToFireAt && !IsCounterShip ) {
                  //counter immune
                  //then don't bother to stay on you afterwards; since it would be
                  //countered either way, might as well try to do something else
                  SetObjectToKill( null, false, "canh", true );
              }
              SetAttackRecharge( true, true, false );

              ShotFiredButFiniteCounter = true;
            }
            else if ( ForceField != null ) {
                to_return = ForceField.GetForceFieldHitPercent( this );
                bool WouldHitIfNoForceField = to_return > 0;
                if ( to_return > 0 ) {
                    int attackPower = ForceField.GetAttackPowerAgainstThis( this );

                    OtherObject NewShot = DatabaseContent.GetNewReusableObject( LocationCenter.X, LocationCenter.Y, CurrentPlanet, UnitData.Immutable.ShotType );
                    NewShot.MobileData.DestinationPoint = ForceField.LocationCenter;
                    // Damage goes to the force field; the target is kept only as a reference on
                    // the shot.
                    NewShot.SetShotObjectToKill( ObjectToFireAt, null, false, attackPower, 0, ForceField );
                    NewShot.MobileData.ShotData.ShotFrom = NewShot.LocationCenter;
                    NewShot.MobileData.ShotData.ShotBy = this;
                    NewShot.MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond = EmissionDelayInPartOfASecond;
                    NewShot.MobileData.ShotData.ShotAttackRange = UnitData.Immutable.AttackRange + UnitData.Immutable.LoneUnitRadius;
                    if ( ForceField.UnitData.Immutable.CreatesForceField ) {
                        NewShot.MobileData.ShotData.ShotBlockedRadius = ForceField.CurrentForceFieldRadius;
                        NewShot.MobileData.ShotData.ShotBlockedCenter = ForceField.LocationCenter;
                    }
                    else {
                        NewShot.MobileData.ShotData.ShotBlockedRadius = ObjectToFireAt.UnitData.Immutable.LoneUnitRadius;
                        NewShot.MobileData.ShotData.ShotBlockedCenter = ObjectToFireAt.LocationCenter;
                    }

                    bool Local_KeepProcessingRemainder = true;

                    if ( OffsetAmount > 0 ) {
                        ZenmevelPoint newLocationCenter = NewShot.LocationCenter;

                        int offX = ( OffsetAmount * Mat.Cos( Mat.PI * OffsetAngle / 180 ) ).IntValue;
                        int offY = ( OffsetAmount * Mat.Sin( Mat.PI * OffsetAngle / 180 ) ).IntValue;

                        newLocationCenter.X += offX;
                        newLocationCenter.Y += offY;

                        NewShot.LocationCenter = newLocationCenter;
                    }


                    // Melee, beam and railgun shots hit at once and the shot object is removed
                    // right away; chart export forces the same path.
                    if ( UnitData.Immutable.ShotIsMelee || UnitData.Immutable.ShotIsBeamWeapon || UnitData.Immutable.ShotIsRailgun || Game.Instance.IsExportingUnitRelativeChart ) {
                        //instantaneous hit; hit them now and pop it out of the list
                        NewShot.DoShotHit( false ); Game.Instance.RemoveOtherObject( NewShot );
                        // Per-frame beams with time left keep firing, so the recharge is not
                        // restarted yet.
                        if ( UnitData.Immutable.BeamWeaponUsesPerFrameLogic && BeamWeaponSecondsRemaining >= Game.Instance.Options.Performance.PercentOfSecondPerFrame )
                            Local_KeepProcessingRemainder = false;
                    }

                    if ( CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim && !Game.Instance.IsExportingUnitRelativeChart ) {
                        //make the noise

                        string soundToPlay = NewShot.GetShotSoundNonSim();
                        if ( !Player.AreSameTeam( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ), this.UnitData.PlayerNumber ) )
                            Game.Instance.PlaySound( soundToPlay + "Enemy", SoundType.Weapon );
                        else
                            Game.Instance.PlaySound( soundToPlay, SoundType.Weapon );
                    }

                    if ( Local_KeepProcessingRemainder ) SetAttackRecharge( true, true, false );
                }
            }
            else {
                to_return = ObjectToFireAt.GetHitPercent( this, -1, true, false );
                bool WouldHitIfNoForceField = to_return > 0;

              int shotDamage = 0;
              int shotEngineDamage = 0;
              bool IsInstaKilling = false;

              // Damage is only computed when the shot can hit, and AltShooter may replace
              // ObjectToFireAt through the ref argument.
              if ( WouldHitIfNoForceField )
                  ComputeShotDamage( ref ObjectToFireAt, AltShooter, ref shotDamage, ref shotEngineDamage, ref IsInstaKilling, ref CounterShooterIsFinite_ShotsNeeded, true, false );

              if ( to_return > 0 || WouldHitIfNoForceField ) {
                OtherObject NewShot = DatabaseContent.GetNewReusableObject( LocationCenter.X, LocationCenter.Y, CurrentPlanet, UnitData.Immutable.ShotType );
                NewShot.MobileData.DestinationPoint = ObjectToFireAt.LocationCenter;
                NewShot.MobileData.ShotData.ShotBy = this;
                NewShot.MobileData.ShotData.RemainingEmissionDelayInPartsOfASecond = EmissionDelayInPartOfASecond;
                NewShot.SetShotObjectToKill( ObjectToFireAt, null, !WouldHitIfNoForceField, shotDamage, shotEngineDamage, null );
                NewShot.MobileData.ShotData.ShotFrom = NewShot.LocationCenter;
                NewShot.MobileData.ShotData.ShotAttackRange = UnitData.Immutable.AttackRange + UnitData.Immutable.LoneUnitRadius;
                NewShot.MobileData.ShotData.IsInstaKilling = IsInstaKilling;

                bool Local_KeepProcessingRemainder = true;

                if ( OffsetAmount > 0 ) {
                    ZenmevelPoint newLocationCenter = NewShot.LocationCenter;

                    int offX = ( OffsetAmount * Mat.Cos( Mat.PI * OffsetAngle / 180 ) ).IntValue;
                    int offY = ( OffsetAmount * Mat.Sin( Mat.PI * OffsetAngle / 180 ) ).IntValue;

                    newLocationCenter.X += offX;
                    newLocationCenter.Y += offY;

                    NewShot.LocationCenter = newLocationCenter;
                }


                if ( UnitData.Immutable.ShotIsMelee || UnitData.Immutable.ShotIsBeamWeapon || UnitData.Immutable.ShotIsRailgun || Game.Instance.IsExportingUnitRelativeChart ) {
                    //instantaneous hit; hit them now and pop it out of the list
                    NewShot.DoShotHit( false ); Game.Instance.RemoveOtherObject( NewShot );
                    if ( UnitData.Immutable.BeamWeaponUsesPerFrameLogic && BeamWeaponSecondsRemaining >= Game.Instance.Options.Performance.PercentOfSecondPerFrame )
                        Local_KeepProcessingRemainder = false;
                }

                if ( CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim && !Game.Instance.IsExportingUnitRelativeChart ) {
                    //make the noise

                    string soundToPlay = NewShot.GetShotSoundNonSim();
                    if ( !Player.AreSameTeam( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ), this.UnitData.PlayerNumber ) )
                        Game.Instance.PlaySound( soundToPlay + "Enemy", SoundType.Weapon );
                    else
                        Game.Instance.PlaySound( soundToPlay, SoundType.Weapon );
                }

                if ( Local_KeepProcessingRemainder ) SetAttackRecharge( true, true, false );
              }
            }

            return to_return;
        }
    }

    public bool GetIsAngry() {
        // Angry means angered within the last 30 game seconds.
        return LastAngeredGameSecond >= Game.Instance.GameSecond - 30;
    }

    public void ComputeShotDamage( ref ForegroundObject ObjectToFireAt, ForegroundObject AltShooter,
        ref int ShotDamage, ref int ShotEngineDamage, ref bool IsInstaKilling, ref int numberOfCounterShotsNeededToStop,
        bool IsPrimaryFiring, bool CareAboutCounterShots ) {
        // The target is chosen before the decoy swap, so a decoy takes damage computed against the
        // original target.
        ShotDamage = ObjectToFireAt.GetAttackPowerAgainstThis( this );
        ShotEngineDamage = UnitData.Immutable.EngineDamageStrength;
        if ( AltShooter != null && AltShooter.Health > 0 && !AltShooter.ToBeRemoved )
            ObjectToFireAt = AltShooter;

        // Engine damage is capped so the target's engine health after shots in flight never drops
        // below the floor percent. Example: engine health 1000, 0.40 after shots, floor 0.25 gives
        // at most 150.
        if ( ShotEngineDamage > 0 && UnitData.Immutable.EngineDamagePercentFloor != Mat.Zero ) {
            //cap the engine damage at whatever percent we're configured for
            FInt diff = ObjectToFireAt.EngineHealthPercentageAfterShots - UnitData.Immutable.EngineDamagePercentFloor;
            if ( diff < 0 )
                ShotEngineDamage = 0;
            else {
                int maxEngineDamage = ( (FInt)ObjectToFireAt.UnitData.EngineHealth * diff ).ToInt();

                //if there any damage would be done... do 1
                if ( maxEngineDamage == 0 && diff != Mat.Zero ) {
                    maxEngineDamage = 1;
                }

                if ( ShotEngineDamage > maxEngineDamage )
                    ShotEngineDamage = maxEngineDamage;
            }
        }

        if ( ShotDamage > 0 && ( ( this.UnitData.Immutable.InstaKillsLowerShips
                && ObjectToFireAt.UnitData.Immutable.InstaKillShipLevel <= this.UnitData.Immutable.ShipLevel ) ||
            ( this.UnitData.Immutable.InstaKillsWarheads && ObjectToFireAt.UnitData.Immutable.ShipType == ShipType.Launched_Missile ) ||
            ( this.UnitData.Immutable.InstaKillsCloakedShips && ObjectToFireAt.UnitData.Immutable.CanBeCloakingInstaKilled ) ) ) {
            // Twice current health makes the kill certain even if something reduces the damage.
            ShotDamage = ObjectToFireAt.Health + ObjectToFireAt.Health; //just to be sure

            IsInstaKilling = true;
            // Death effects are skipped on insta-killed targets, except missiles hit by a unit
            // that is not a warhead killer.
            if ( UnitData.Immutable.InstaKillsWarheads || ObjectToFireAt.UnitData.Immutable.ShipType != ShipType.Launched_Missile )
                ObjectToFireAt.WasScrapped = ScrappedType.DeathEffectsDisabled;

            // The target will die, so the primary shooter lets go of it at once.
            if ( IsPrimaryFiring )
                SetObjectToKill( null, false, "ghp", true );
        }

        if ( CareAboutCounterShots ) {
            // Counter cost: 1 shot for insta-kills or damage under 1000, else one per 500 damage.
            // Example: 2600 damage needs 5.
            if ( IsInstaKilling || ShotDamage < 1000 )
                numberOfCounterShotsNeededToStop = 1;
            else
                numberOfCounterShotsNeededToStop = ShotDamage / 500;
        }
    }

    /// <summary>
    /// Picks what intercepts a shot at ObjectToFireAt: type-specific counters first, then a force
    /// field, then decoys or a catch-all counter. Redirecting decoys come back as AltShooter, not
    /// CounterShooter.
    /// </summary>
    public void GetCounterShooterIfAny( ForegroundObject ObjectToFireAt, ref ForegroundObject ForceField,
        ref ForegroundObject CounterShooter, ref ForegroundObject AltShooter, out int CounterShooterIsFinite_ShotsNeeded ) {
              CounterShooterIsFinite_ShotsNeeded = -1;
            if ( UnitData.Immutable.ShotCanBeCountered ) {
                if ( UnitData.Immutable.ShotIsMissile ) {
                    CounterShooter = ObjectToFireAt.GetEffectiveCounterMissileShooterToActuallyDeflectShot( out CounterShooterIsFinite_ShotsNeeded, this );
                } else if ( UnitData.Immutable.ShotIsDarkMatter )
                    CounterShooter = ObjectToFireAt.ProtectingCounterDarkMatter;
                else if ( UnitData.Immutable.ShotIsSniperBlockable )
                    CounterShooter = ObjectToFireAt.ProtectingCounterSniper;


                if ( CounterShooter == null ) {
                    if ( UnitData.Immutable.ShotIsLazer )
                        CounterShooter = ObjectToFireAt.GetEffectiveCounterLaserShooterToActuallyDeflectShot( out CounterShooterIsFinite_ShotsNeeded, this );
                    else if ( UnitData.Immutable.ShotIsShell )
                        CounterShooter = ObjectToFireAt.GetEffectiveCounterShellShooterToActuallyDeflectShot( out CounterShooterIsFinite_ShotsNeeded, this );
                    else if ( UnitData.Immutable.ShotIsInEnergyShotCategory )
                        CounterShooter = ObjectToFireAt.GetEffectiveCounterEnergyShotShooterToActuallyDeflectShot( out CounterShooterIsFinite_ShotsNeeded, this );
                }
            }
            if ( CounterShooter == null && !UnitData.Immutable.CanShootThroughForcefields )
                ForceField = ObjectToFireAt.ProtectingForceField;

            // Decoys and catch-all counters are only checked when neither a counter nor a force
            // field was found.
            if ( CounterShooter == null && ForceField == null && UnitData.Immutable.ShotCanBeCountered ) {
                if ( CounterShooter == null && UnitData.Immutable.ShotIsMissile )
                    CounterShooter = ObjectToFireAt.ProtectingDecoyMissile;
                if ( CounterShooter == null && UnitData.Immutable.ShotIsLazer )
                    CounterShooter = ObjectToFireAt.ProtectingDecoyLaser;
                if ( CounterShooter == null )
                    CounterShooter = ObjectToFireAt.ProtectingCounterAll;
            }

            // Units that attract every shot become the real target instead of intercepting. If we
            // shoot through force fields, an all-shot attractor is simply ignored.
            if ( CounterShooter != null && ( CounterShooter.UnitData.Immutable.AttractsAllIncomingMissiles
                || CounterShooter.UnitData.Immutable.AttractsAllIncomingLasers ) ) {
                AltShooter = CounterShooter;
                CounterShooter = null;
            } else if ( CounterShooter != null && CounterShooter.UnitData.Immutable.AttractsAllIncomingShots ) {
                if ( !UnitData.Immutable.CanShootThroughForcefields ) {
                    AltShooter = CounterShooter;
                    CounterShooter = null;
                } else {
                    //leave the fella alone, let them shoot through?
                    CounterShooter = null;
                }
            }
    }

    /// <summary>
    /// An unlimited counter-missile protector wins; otherwise the first finite module with enough
    /// build points for this shot is used.
    /// </summary>
    private ForegroundObject GetEffectiveCounterMissileShooterToActuallyDeflectShot( out int CounterShooterIsFinite_ShotsNeeded, ForegroundObject ObjectFiring ) {
            if (ProtectingCounterMissile != null) {
                CounterShooterIsFinite_ShotsNeeded = -1;
                return ProtectingCounterMissile;
            }

            if ( ProtectingFiniteCounters != null ) {
                ForegroundObject Module;
                int LastNeededFromComputeShotDamage = -1;
                for ( int i = 0; i < this.ProtectingFiniteCounters.Count; i++ ) {
                    Module = this.ProtectingFiniteCounters[i];
                    if ( Module.Modules == null )
                        continue;

                    ForegroundObject EffectiveModule;
                    for ( int m = 0; m < Module.Modules.Length; m++ ) {
                        EffectiveModule = Module.Modules[m];
                        if ( EffectiveModule == null )
                            continue;
                        if ( EffectiveModule.UnitData.Immutable.MaxFiniteCounterMissiles <= 0 )
                            continue;
                        if ( EffectiveModule.InternalBuildPoints <= 0 )
                            continue;

                        // Shot cost is computed once, on the first usable module, and reused for
                        // the rest.
                        if ( LastNeededFromComputeShotDamage == -1 ) {
                              ForegroundObject Dummy = this;
                              int Dummy2 = 0; int Dummy3 = 0; bool Dummy4 = false;
                              ObjectFiring.ComputeShotDamage( ref Dummy, null, ref Dummy2, ref Dummy3, ref Dummy4, ref LastNeededFromComputeShotDamage, true, true );
                        }

                        if ( EffectiveModule.InternalBuildPoints < LastNeededFromComputeShotDamage )
                            continue;

                        CounterShooterIsFinite_ShotsNeeded = LastNeededFromComputeShotDamage;
                        return EffectiveModule;
                    }

                }
            }

            CounterShooterIsFinite_ShotsNeeded = -1;
            return null;
        }

    /// <summary>
    /// Same search as the missile version, but with no unlimited protector and no check that build
    /// points are above zero.
    /// </summary>
    private ForegroundObject GetEffectiveCounterShellShooterToActuallyDeflectShot( out int CounterShooterIsFinite_ShotsNeeded, ForegroundObject ObjectFiring ) {
            if ( ProtectingFiniteCounters != null ) {
                ForegroundObject Module;
                int LastNeededFromComputeShotDamage = -1;
                for ( int i = 0; i < this.ProtectingFiniteCounters.Count; i++ ) {
                    Module = this.ProtectingFiniteCounters[i];
                    if ( Module.Modules == null )
                        continue;

                    ForegroundObject EffectiveModule;
                    for ( int m = 0; m < Module.Modules.Length; m++ ) {
                        EffectiveModule = Module.Modules[m];
                        if ( EffectiveModule == null )
                            continue;
                        if ( EffectiveModule.UnitData.Immutable.MaxFiniteCounterShells <= 0 )
                            continue;

                        if ( LastNeededFromComputeShotDamage == -1 ) {
                              ForegroundObject Dummy = this;
                              int Dummy2 = 0; int Dummy3 = 0; bool Dummy4 = false;
                              ObjectFiring.ComputeShotDamage( ref Dummy, null, ref Dummy2, ref Dummy3, ref Dummy4, ref LastNeededFromComputeShotDamage, true, true );
                        }

                        if ( EffectiveModule.InternalBuildPoints < LastNeededFromComputeShotDamage )
                            continue;

                        CounterShooterIsFinite_ShotsNeeded = LastNeededFromComputeShotDamage;
                        return EffectiveModule;
                    }

                }
            }

            CounterShooterIsFinite_ShotsNeeded = -1;
            return null;
        }

}
