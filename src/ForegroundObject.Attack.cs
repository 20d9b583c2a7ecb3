/*
 * Runs one combat tick for a ForegroundObject. TryAttack first drops a kill target that is dead,
 * removed, on another planet, fully cloaked or already overkilled by pending shots, then takes
 * targets from queued Attack commands, then picks a new target by beam tracing or
 * SetBestObjectToKill. It fires the primary shot and then spends secondary shots, either focused
 * on the kill target or spread over BestObjectsToKillInRange and then ObjectsShotSoFarInCycle. It
 * ends with area-of-effect explosions through TryHitTargetWithAreaDamage. ObjectsShotSoFarInCycle
 * and the static temp lists are emptied around their use. CheckRetreatToGuardPost and
 * CheckIfIShouldStopChasing are separate movement checks that read the same targeting state.
 */
using System.Collections.Generic;

public partial class ForegroundObject
{
	/// <summary>
	/// Expects CurrentRollup to be set, because its EnemyUnits count is read without a null check.
	/// The steps run in a fixed order: validate the target, refill it from commands, patrol,
	/// select, fire the primary, fire secondaries, explode.
	/// </summary>
	public void TryAttack()
	{	//realtime path
		// Emptied first so the list holds only targets hit during this call. Both secondary loops
		// later add to it, and the second loop fires at what it holds.
		ObjectsShotSoFarInCycle.Clear();

		// Kept so that a change of target anywhere below can set IsAIRefreshNeededNonSim.
		ForegroundObject Before = this.ObjectToKill;
		// Overkill test: a target whose pending health (the sniper or non-sniper tally, matching
		// this unit's shot type) is below -AttackPower2x is treated as already dead. Example:
		// AttackPower2x 400 and HealthAfterNonSniperShots -450 drops the target. A fully cloaked
		// target is kept only by a unit that insta-kills cloaked ships, and only if the target is
		// not immune to being insta-killed.
		if ( this.ObjectToKill != null
					&& ( this.ObjectToKill.Health <= 0
							|| this.ObjectToKill.ToBeRemoved
							|| this.ObjectToKill.CurrentPlanet != this.CurrentPlanet
							|| ( this.ObjectToKill.CloakingLevel == CloakingLevel.Full
									&& ( !this.UnitData.Immutable.InstaKillsCloakedShips
										|| this.ObjectToKill.UnitData.Immutable.ImmuneToBeingInstaKilled ) )
							|| ((this.UnitData.Immutable.ShotIsSniper)
									? (this.ObjectToKill.HealthAfterSniperShots < -this.UnitData.AttackPower2x)
									: (this.ObjectToKill.HealthAfterNonSniperShots < -this.UnitData.AttackPower2x) )
							|| (( this.UnitData.Immutable.PrioritizesEngineDamage
									&& !this.IntentionallyOverkillingEngines
									&& this.ObjectToKill.EngineHealthPercentageAfterShots.RawValue
										<= this.UnitData.Immutable.EngineDamagePercentFloor.RawValue ))) )
		{
			this.SetObjectToKill( null, false, "cinv" );
		}
		// The command queue is consulted only when no target survived the checks above.
		if ( this.ObjectToKill == null
				&& this.CurrentCommands != null
				&& this.CurrentCommands.Count > 0 )
		{
			UnitCommand Working = null;
			// Removes leading Attack commands whose targets are already invalid. It stops at the
			// first usable one or at the first command that is not Attack, so at most one target
			// is taken.
			while ( this.CurrentCommands.Count > 0 )
			{
				Working = this.CurrentCommands[0];
				if ( Working.Type == UnitCommandType.Attack )
				{
					// Same validity and overkill tests as above, but without the cloak and
					// engine-damage checks, so a cloaked command target can still be accepted
					// here.
					if ( Working.TargetObject == null
							|| Working.TargetObject.ToBeRemoved
							|| Working.TargetObject.Health <= 0
							|| Working.TargetObject.CurrentPlanet != this.CurrentPlanet
							|| ( this.UnitData.Immutable.ShotIsSniper
									? ( Working.TargetObject.HealthAfterSniperShots
											< -this.UnitData.AttackPower2x )
									: ( Working.TargetObject.HealthAfterNonSniperShots
											< -this.UnitData.AttackPower2x ) ) )
					{
						this.RemoveCommand( Working );
						continue;
					}
					else
					{
						// This is the only SetObjectToKill call in this file whose second argument
						// is true, and its target comes from a queued Attack command.
						this.SetObjectToKill( Working.TargetObject, true, "gtn" );
						break;
					}
				}
				else
				{
					//first command is not 'Attack', stop trying to find more now
					break;
				}
			}
		}
		if ( this.ObjectToKill != null )
		{
			if (this.UnitData.Immutable.ShotIsMelee
					&& this.CurrentCommands != null
					&& this.CurrentCommands.Count > 0
					&& this.CurrentCommands[0].Type == UnitCommandType.Wormhole )
			{
				this.SetObjectToKill(null, false, "bldw" );
			}
		}

		// Created on demand so the secondary-fire code can use BestObjectsToKillInRange without
		// null checks.
		if ( this.BestObjectsToKillAll == null )
			this.BestObjectsToKillAll = new List<ForegroundObject>();

		if ( this.BestObjectsToKillInRange == null )
			this.BestObjectsToKillInRange = new List<ForegroundObject>();

		// Random patrol runs only after an earlier call failed to find a target, only when the
		// unit has no destination, and only for AI units or for units whose status is not UpNext.
		if ( this.FailedToFindAttackTarget
				&& this.UnitData.Immutable.PatrolsAtRandomWhenNoTargets
				&& ( this.UnitData.Player.Type == PlayerType.AI
						|| this.ActionStatus != ActionStatus.UpNext )
				&& Mat.IsPointEmpty( this.DestinationPoint ) )
		{
			// With two or more command posts, a random post becomes the destination. Otherwise a
			// random point is used, each coordinate drawn from the -60000 to 60000 range.
			if ( this.CurrentPlanet.CommandPosts.Count > 1 )
			{
				ForegroundObject Target = this.CurrentPlanet.CommandPosts[Game.Instance.GameRandomSim.Next( 0,this.CurrentPlanet.CommandPosts.Count)];
				this.SetDestination( Target.LocationCenter, false, false );
			}
			else
				this.SetDestination( ZenmevelPoint.Create(	Game.Instance.GameRandomSim.Next(-60000, 60000),
														Game.Instance.GameRandomSim.Next(-60000, 60000)),
									 false,
									 false );
			// The focal point follows the new destination unless the unit is waiting at its focal
			// point.
			if ( !this.IsWaitingAtFocalPoint )
				this.FocalPoint = this.DestinationPoint;
		}

		// With no enemies in the rollup nothing below can fire. Targeting data is cleared and the
		// failure flag is set, which lets the patrol check run on the next call.
		if ( this.CurrentRollup.EnemyUnits.Count == 0 )
		{
			this.FailedToFindAttackTarget = true;
			this.ClearTargetingDataAndReleaseHeapSpace();
		}
		else
		{
			//do attack logic
			ForegroundObject ParalyzedTarget = this.ObjectToKill;
			bool WasParalysis = false;
			// A target already paralyzed for longer than this unit's own paralysis duration is
			// released so another can be chosen. ParalyzedTarget is restored further down if
			// selection finds nothing.
			if ( this.ObjectToKill != null
					&& this.UnitData.Immutable.AttackParalysisSeconds > 0
					&& this.ObjectToKill.ParalysisSeconds > this.UnitData.Immutable.AttackParalysisSeconds )
			{
				WasParalysis = true;
				this.SetObjectToKill( null, false, "popt" );
			}

			// Units flagged BeamWeaponUsesReaimablePhotonLanceLogic enter selection even while
			// they hold a target.
			if ( this.ObjectToKill == null
					|| this.UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic )
			{
				// A per-frame beam that is still firing is steered by tracing its current point.
				// Only when that trace hits nothing does the unit fall back to the best-target
				// list.
				if ( this.UnitData.Immutable.BeamWeaponUsesPerFrameLogic
						&& this.BeamWeaponSecondsRemaining > Mat.Zero )
				{
					bool HitAnything;
					this.BeamWeaponPoint = this.DoPerFrameBeamWeaponLogicForPoint( this.BeamWeaponPoint, true, out HitAnything );
					if ( !HitAnything )
					{
						// Non-reaimable beams stop as soon as they miss. Reaimable ones stop only
						// if no replacement target is found just below.
						if ( !this.UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic )
							this.BeamWeaponSecondsRemaining = Mat.Zero;
						if ( this.BestObjectsToKillWorking != null
								&& this.BestObjectsToKillWorking.Count > 0 )
						{
							// SetBestObjectToKill chooses the new target. The beam is then snapped
							// onto that target's center and traced again.
							this.SetBestObjectToKill();
							if ( this.ObjectToKill != null )
							{
								this.BeamWeaponPoint = this.ObjectToKill.LocationCenter;
								this.BeamWeaponPoint
									= this.DoPerFrameBeamWeaponLogicForPoint(	this.BeamWeaponPoint,
																				true,
																				out HitAnything );
							}
							else
							{
								// A reaimable beam that finds no replacement target stops firing
								// only here.
								if ( this.UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic )
									this.BeamWeaponSecondsRemaining = Mat.Zero;
							}
						}
					}
					else
					{
						// After a hit, each extra beam point is traced too, with
						// AllowSettingKillTarget false so those points cannot change the kill
						// target.
						if ( this.ExtraBeamWeaponPoints != null )
						{
							for ( int i = 0; i < this.ExtraBeamWeaponPoints.Count; i++ )
							{
								this.ExtraBeamWeaponPoints[i]
									= this.DoPerFrameBeamWeaponLogicForPoint(	this.ExtraBeamWeaponPoints[i],
																				false,
																				out HitAnything );
							}
						}
					}
				}
				else if ( this.BestObjectsToKillWorking != null && this.BestObjectsToKillWorking.Count > 0 )
				{
					this.SetBestObjectToKill();
					// While a unit relative chart is being exported, the chosen target is flagged
					// as player-set. That flag enables focus fire below and is passed to
					// FireAtObject.
					if ( Game.Instance.IsExportingUnitRelativeChart )
						this.ObjectToKillSetByPlayer = true;
				}
			}
			// Falls back to the paralyzed target released earlier when selection found nothing
			// else.
			if ( this.ObjectToKill == null
					&& WasParalysis
					&& ParalyzedTarget != null )
				this.SetObjectToKill( ParalyzedTarget, false, "popt" );
			// FailedToFindAttackTarget feeds the patrol check at the start of the next call.
			if ( this.ObjectToKill == null )
			{
				this.FailedToFindAttackTarget = true;
				this.ClearTargetingDataAndReleaseHeapSpace();
			}
			else
			{
				this.FailedToFindAttackTarget = false;
			}
			if ( this.ObjectToKill != Before )
				this.IsAIRefreshNeededNonSim = true;

			// Catches a newly selected target that is on another planet.
			if ( this.ObjectToKill != null
					&& this.ObjectToKill.CurrentPlanet != this.CurrentPlanet )
			{
				this.SetObjectToKill( null, false, "np" );
			}

			// TurretIndex and the turret angles below are passed to FireAtObject with each shot. A
			// direct primary shot advances TurretIndex by 30, so secondaries start on a fresh
			// index.
			int TurretIndex = 0;

			//Now, we know we have the best primary object to kill.  It's time to fire at it, potentially also at a bunch of others
			bool AvailableForPrimaryShot = this.AttackRechargeSeconds <= 0;
			// Set before the primary shot, so a primary that starts the recharge does not also
			// cancel the secondaries in this call.
			bool AvailableForSecondaryShot = AvailableForPrimaryShot;

			if ( this.ObjectToKill != null
					&& AvailableForPrimaryShot )
			{
				//Note: here is where we rotate all at once towards the very first target, even before primary fire
				if ( this.UnitData.Immutable.RotatesToTarget )
				{
					// The facing is updated only when the target is more than 100 units away.
					if ( Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, this.ObjectToKill.LocationCenter, 100 ) > 100 )
					{
						FInt Angle = Mat.AngleBetweenPointsRadians( this.LocationCenter, this.ObjectToKill.LocationCenter );
						Angle += Mat.DegreesToRadiansF((FInt)90);
						//offset for these icons
						this.RotationRadiansSim = Angle;
					}
				}

				int WorkingHitPercent = 0;
				// Units with no explosion range fire a real primary shot. AOE and explode-on-death
				// units only ask for the hit percent, because their damage comes from the
				// explosion handled at the end.
				if ( this.UnitData.Immutable.ExplosionRange == 0
						&& !this.UnitData.Immutable.ExplosionsEqualsDeath )
				{
					bool IsInvincible;
					WorkingHitPercent = this.FireAtObject( this.ObjectToKill, 0, Mat.Zero, Mat.Zero, this.ObjectToKillSetByPlayer, out IsInvincible );
					TurretIndex += 30;
				}
				else
				{
					WorkingHitPercent = this.ObjectToKill.GetHitPercent( this, -1, true, false );
				}

				if ( this.ObjectToKill != null )
				{
					// A negative hit percent, or any insta-kill ability (for lower ships, only
					// when the hit percent is at least 1), clears the target after the primary
					// shot.
					if ( ( WorkingHitPercent >= 1
								&& this.UnitData.Immutable.InstaKillsLowerShips )
						|| this.UnitData.Immutable.InstaKillsCloakedShips
						|| this.UnitData.Immutable.InstaKillsWarheads
						|| WorkingHitPercent < 0 )
						this.SetObjectToKill( null, false, "ic" );
				}

				// If the recharge became positive during this call and the hit percent is at least
				// 1, the primary counts as spent. That enables focus fire and withholds the extra
				// shot added to NumberOfShots.
				if ( WorkingHitPercent >= 1
						&& this.AttackRechargeSeconds > 0 )
					AvailableForPrimaryShot = false;

				if ( this.ObjectToKill != null )
				{
					// The overkill limit is the less negative of -AttackPower2x and -MaxHealth.
					// Example: AttackPower2x 500 against MaxHealth 300 gives -300, so a target
					// with pending health -350 counts as dead.
					int LimitForKill = -this.UnitData.AttackPower2x;
					if ( -this.ObjectToKill.UnitData.MaxHealth > LimitForKill )
						LimitForKill = -this.ObjectToKill.UnitData.MaxHealth;
					// A target with a hit percent of 0 or below is dropped by a unit that cannot
					// move, or by a non-AI unit that is not attack-moving, free-roaming or
					// chasing. This does not apply when DoesNotAutotargetUnlessHasNoTarget is set.
					if ( WorkingHitPercent <= 0
							&& ( this.EffectiveMoveSpeed == 0
									|| ( !this.IsAttackMoving
										&& !this.IsFreeRoaming
										&& !this.ShouldChaseObjectToKill
										&& this.UnitData.Player.Type != PlayerType.AI ) )
							&& !this.UnitData.Immutable.DoesNotAutotargetUnlessHasNoTarget )
					{
						this.SetObjectToKill( null, false, "as" );
					}
					else if ( ( WorkingHitPercent == 0
										&& !this.ShouldChaseObjectToKill
										&& !this.UnitData.Immutable.AutoTargetsClosest )
								|| WorkingHitPercent < 0
								|| this.ObjectToKill.Health <= 0 )
					{
						this.SetObjectToKill( null, false, "as2" );
					}
					else if ( ( this.UnitData.Immutable.ShotIsSniper
										? ( this.ObjectToKill.HealthAfterSniperShots < LimitForKill )
										: ( this.ObjectToKill.HealthAfterNonSniperShots <LimitForKill ) )
							|| ( this.UnitData.Immutable.PrioritizesEngineDamage
									&& !this.IntentionallyOverkillingEngines
									&& !( this.ObjectToKill.EngineHealthPercentageAfterShots.RawValue
											> this.UnitData.Immutable.EngineDamagePercentFloor.RawValue ) ) )
					{
						// Once the overkill limit or the engine-damage floor is reached, no more
						// shots are spent on this target.
						this.SetObjectToKill( null, false, "as2" );
					}
					else if ( WorkingHitPercent > 0 )
						ObjectsShotSoFarInCycle.Add(this.ObjectToKill );

					//If they are out of range or otherwise not shootable, pursue them
					this.ChaseObjectToKill( WorkingHitPercent );
				}
			}

			// Secondary shots come from GetEffectiveNumberOfSecondaryShots. One more is added when
			// AvailableForPrimaryShot is still true and no per-frame beam is still running.
			if ( AvailableForSecondaryShot )
			{
				//For AOE weapons, our "primary shot" is the blast.  Our secondary shots are only for what's around it, as a way
				//to spread the damage a little more.
				int NumberOfShots = this.GetEffectiveNumberOfSecondaryShots();
				if ( AvailableForPrimaryShot
						&& (!this.UnitData.Immutable.BeamWeaponUsesPerFrameLogic
								|| this.BeamWeaponSecondsRemaining <= Mat.Zero ) ) //only do one primary shot, not two
					NumberOfShots++;
				bool HasAdditionalPrimaryShotDelay = this.UnitData.Immutable.EmissionDelayBetweenSecondaryShots > 0;
				// This is the delay before the first emission. Example: 3 effective secondaries
				// with the extra shot gives NumberOfShots 4 and a factor of 0, so the first shot
				// leaves at once. Without the extra shot the factor is 1. Each later shot adds one
				// more step.
				FInt PrimaryShotDelayToUse = this.UnitData.Immutable.EmissionDelayBetweenSecondaryShots * ( this.GetEffectiveNumberOfSecondaryShots() - NumberOfShots + 1 );

				// Cloaked AI units, melee units, explode-on-death units and AOE units all end up
				// with zero standard secondaries.
				if ( this.CloakingLevel == CloakingLevel.Full
						&& this.UnitData.Player.Type == PlayerType.AI )
					NumberOfShots = 0; //cloaked AI ships do not get secondary shots
				if ( ( this.UnitData.Immutable.ShotIsMelee || this.UnitData.Immutable.ExplosionsEqualsDeath )
						|| this.UnitData.Immutable.ExplosionRange > 0 )//AOE should not do standard secondaries at all.  They only do the special AOE logic
					NumberOfShots = 0;

				// Focus fire applies only after the primary was spent. It also needs a player-set
				// target, a unit that concentrates secondaries, or aggressive focus firing with
				// Normal list sorting.
				if ( this.ObjectToKill != null
						&& !AvailableForPrimaryShot
						&& NumberOfShots > 0
						&& ( ( this.ObjectToKillSetByPlayer
										|| this.UnitData.Immutable.ConcentratesSecondaryShots )
								|| ( this.useAggressiveFocusFiringAlgorithm
										&& this.UnitData.Immutable.TargetListSortingType == TargetListSortingType.Normal ) ) )
				{	//Focus fire.
					// Each focused shot turns the turret angle by 30. Past 360 it wraps back to 30
					// and TurretIndex rises by 30, which gives twelve angles per index.
					int TurretBetweenAngle = 30;
					while ( this.ObjectToKill != null && NumberOfShots > 0 )
					{
						bool IsInvincible;
						int WorkingHitPercent = this.FireAtObject( 	this.ObjectToKill,
														TurretIndex,
														(FInt)TurretBetweenAngle,
														PrimaryShotDelayToUse,
														this.ObjectToKillSetByPlayer,
														out IsInvincible );
						if ( HasAdditionalPrimaryShotDelay )
							PrimaryShotDelayToUse += this.UnitData.Immutable.EmissionDelayBetweenSecondaryShots;
						NumberOfShots--;
						if ( this.ObjectToKill != null )
						{
							int LimitForKill = -this.UnitData.AttackPower2x;
							if ( -this.ObjectToKill.UnitData.MaxHealth > LimitForKill )
								LimitForKill = -this.ObjectToKill.UnitData.MaxHealth;

							//look to see if we shot them down enough to go to another one
							this.ObjectToKill.RecalculateHealthAfter();
							// The target is kept only while all of these hold: no insta-kill
							// ability, a non-negative hit percent, alive and not removed, pending
							// health at or above LimitForKill, and visible or cloak-killable. The
							// engine-damage floor can also release it. Releasing the target ends
							// focus fire, and any shots left over go to spread fire.
							if ( !( !this.UnitData.Immutable.InstaKillsLowerShips
										&& !this.UnitData.Immutable.InstaKillsCloakedShips
										&& !this.UnitData.Immutable.InstaKillsWarheads
										&& WorkingHitPercent >= 0
										&& this.ObjectToKill.Health > 0
										&& !this.ObjectToKill.ToBeRemoved
										&& ( this.UnitData.Immutable.ShotIsSniper
												? this.ObjectToKill.HealthAfterSniperShots >= LimitForKill
												: this.ObjectToKill.HealthAfterNonSniperShots >= LimitForKill )
										&& ( this.ObjectToKill.CloakingLevel != CloakingLevel.Full
												|| ( this.UnitData.Immutable.InstaKillsCloakedShips
														&& this.ObjectToKill.UnitData.Immutable.CanBeCloakingInstaKilled ) ) )
									|| ( this.UnitData.Immutable.PrioritizesEngineDamage
											&& !this.IntentionallyOverkillingEngines
											&& !( this.ObjectToKill.EngineHealthPercentageAfterShots.RawValue
													> this.UnitData.Immutable.EngineDamagePercentFloor.RawValue ) ) )
							{
								this.SetObjectToKill( null, false, "ss" );
							}
						}

						TurretBetweenAngle += 30;
						if ( TurretBetweenAngle > 360 )
						{
							TurretBetweenAngle = 30;
							TurretIndex += 30;
						}
					}
				}

				//Secondary fire.
				if ( NumberOfShots > 0 )
				{
					// The unit holding this one in a tractor beam is added as an extra candidate
					// for secondary shots.
					if ( this.HeldByTractorBeam != null
							&& !this.BestObjectsToKillInRange.Contains(this.HeldByTractorBeam ) )
					{
						this.BestObjectsToKillInRange.Add(this.HeldByTractorBeam );
					}

					if ( this.BestObjectsToKillInRange.Count > 0 )
					{
						// Starts on a nonzero turret index if neither the primary nor focus fire
						// used one.
						if ( TurretIndex == 0 )
							TurretIndex = 30;
						//loop through the ships in range, shooting them to death until as many shots as we have are gone
						int NumberOfActualShots = 0;
						int ListIndex = 0;
						ForegroundObject WorkingTarget = null;
						int TurretAngle = 30;
						bool ShotFiredSinceLastChecking = false;
						// Preferred-target filtering starts on only when both a preferred type and
						// a preferred unit type are set. After a full pass with no shot recorded
						// it is switched off, and the list is walked again without the filter.
						bool HaveAnyPreferredTargetsLeft =
							( this.PreferredTargetType != ForegroundObjectType.Unset
									&& this.PreferredTargetUnitType != null );
						while ( NumberOfActualShots < NumberOfShots
								&& this.BestObjectsToKillInRange.Count > 0 )
						{
							// Wrapping past the end stops the loop only after an unfiltered pass
							// in which no shot was recorded. This is what ends the loop when every
							// remaining candidate yields nothing.
							if ( ListIndex >= this.BestObjectsToKillInRange.Count )
							{
								if ( !ShotFiredSinceLastChecking )
								{
									if ( HaveAnyPreferredTargetsLeft )
									{
										HaveAnyPreferredTargetsLeft = false;
									}
									else
										break;
								}
								ShotFiredSinceLastChecking = false;
								ListIndex = 0;
							}
							WorkingTarget = this.BestObjectsToKillInRange[ListIndex];
							// A candidate passes the filter only if it, or its ParentShip, matches
							// the preferred type, and it or its ParentShip matches the preferred
							// ship type.
							if ( HaveAnyPreferredTargetsLeft )
							{
								if ( this.PreferredTargetType != ForegroundObjectType.Unset
										&& this.PreferredTargetType != WorkingTarget.UnitData.Immutable.Type
										&& ( WorkingTarget.ParentShip == null
												|| WorkingTarget.ParentShip.UnitData.Immutable.Type
													!= this.PreferredTargetType ) )
								{	//not one we want, ignore and move onto the next one
									ListIndex++;
									continue;
								}
								else if ( this.PreferredTargetUnitType != null
										&& this.PreferredTargetUnitType.Immutable.ShipType
											!= WorkingTarget.UnitData.Immutable.ShipType
										&& ( WorkingTarget.ParentShip == null
												|| WorkingTarget.ParentShip.UnitData.Immutable.ShipType
													!= this.PreferredTargetUnitType.Immutable.ShipType ) )
								{	//not one we want, ignore and move onto the next one
									ListIndex++;
									continue;
								}
							}
							//fire at that ship!
							bool IsInvincible;
							// Only a shot at the kill target itself carries the player-set flag.
							int WorkingHitPercent = this.FireAtObject(	WorkingTarget,
															TurretIndex,
															(FInt)TurretAngle,
															PrimaryShotDelayToUse,
															this.ObjectToKillSetByPlayer
																&& WorkingTarget == this.ObjectToKill,
															out IsInvincible );

							if ( HasAdditionalPrimaryShotDelay )
								PrimaryShotDelayToUse += this.UnitData.Immutable.EmissionDelayBetweenSecondaryShots;
							// An invincible target uses up a shot even without a positive hit
							// percent. Each target enters ObjectsShotSoFarInCycle only once.
							if ( WorkingHitPercent > 0
									|| IsInvincible )
							{
								if ( !ObjectsShotSoFarInCycle.Contains(WorkingTarget ) )
									ObjectsShotSoFarInCycle.Add(WorkingTarget );
								NumberOfActualShots++;
							}

							//See if it is dead.  Remove it from our list of stuff to maybe kill if it is/is too dead
							if ( this.BestObjectsToKillInRange.Count > 0 )
							{
								// Uses the same overkill limit as the primary.
								// RecalculateHealthAfter refreshes the pending-health tallies for
								// this shot before the checks run.
								int LimitForOverkill = -this.UnitData.AttackPower2x;
								if ( -WorkingTarget.UnitData.MaxHealth > LimitForOverkill )
									LimitForOverkill = -WorkingTarget.UnitData.MaxHealth;
								WorkingTarget.RecalculateHealthAfter();
								// RemoveAt leaves ListIndex pointing at the next candidate, so the
								// index is not advanced in this branch.
								if ( !( WorkingHitPercent > 0
												&& WorkingTarget.Health > 0
												&& !WorkingTarget.ToBeRemoved
												&& ( WorkingTarget.CloakingLevel != CloakingLevel.Full
														|| ( this.UnitData.Immutable.InstaKillsCloakedShips
																&& WorkingTarget.UnitData.Immutable.CanBeCloakingInstaKilled ) ) ) )
								{	//it's dead or cloaked, take it off the list
									this.BestObjectsToKillInRange.RemoveAt( ListIndex );
								}
								else if ((  this.UnitData.Immutable.ShotIsSniper
												? WorkingTarget.HealthAfterSniperShots < LimitForOverkill
												: WorkingTarget.HealthAfterNonSniperShots < LimitForOverkill )
											|| ( this.UnitData.Immutable.PrioritizesEngineDamage
													&& !( WorkingTarget.EngineHealthPercentageAfterShots.RawValue
															> this.UnitData.Immutable.EngineDamagePercentFloor.RawValue) )	)
								{	//it's dying, put it at the end of the list, just in case something ELSE that wants to kill it gets to it first...
									// Moving an overkilled target to the back also shifts the next
									// candidate into ListIndex.
									this.BestObjectsToKillInRange.RemoveAt( ListIndex );
									this.BestObjectsToKillInRange.Add( WorkingTarget );
								}
								else
								{
									// With aggressive focus firing and Normal sorting, a
									// successful hit keeps ListIndex in place, so the next shot
									// goes at the same target.
									if ( WorkingHitPercent > 0
											&& this.useAggressiveFocusFiringAlgorithm
											&& this.UnitData.Immutable.TargetListSortingType == TargetListSortingType.Normal )
									{	//Stay on this one with the next available turret!
									}
									else
										ListIndex++;
								}
							}
							else
								break;

							// ShotFiredSinceLastChecking and the turret angle move only when a hit
							// lands while the recharge is positive. A pass without such a hit
							// counts as unproductive at the wrap check.
							if ( WorkingHitPercent > 0
									&& this.AttackRechargeSeconds > 0 )
							{
								ShotFiredSinceLastChecking = true;
								TurretAngle += 30;
								if ( TurretAngle > 360 )
								{
									TurretAngle = 30;
									TurretIndex += 30;
								}
							}
						}

						//secondary fire to ships shot earlier
						ListIndex = 0;
						// Leftover shots go back to targets already hit this cycle, with the
						// preferred filter reset. ShotFiredSinceLastChecking carries over from the
						// first loop, so the first wrap here is judged on its value.
						HaveAnyPreferredTargetsLeft =
							( this.PreferredTargetType != ForegroundObjectType.Unset
									&& this.PreferredTargetUnitType != null );
						while ( NumberOfActualShots < NumberOfShots
								&& ObjectsShotSoFarInCycle.Count > 0 )
						{
							if ( ListIndex >= ObjectsShotSoFarInCycle.Count )
							{
								if ( !ShotFiredSinceLastChecking )
								{
									if ( HaveAnyPreferredTargetsLeft )
									{
										HaveAnyPreferredTargetsLeft = false;
									}
									else
										break;
								}
								ShotFiredSinceLastChecking = false;
								ListIndex = 0;
							}
							WorkingTarget = ObjectsShotSoFarInCycle[ListIndex];
							if ( HaveAnyPreferredTargetsLeft )
							{
								if ( this.PreferredTargetType != ForegroundObjectType.Unset
										&& this.PreferredTargetType!= WorkingTarget.UnitData.Immutable.Type
										&& ( WorkingTarget.ParentShip == null
												|| WorkingTarget.ParentShip.UnitData.Immutable.Type
													!= this.PreferredTargetType ) )
								{	//not one we want, ignore and move onto the next one
									ListIndex++;
									continue;
								}
								else if ( this.PreferredTargetUnitType != null
										&& this.PreferredTargetUnitType.Immutable.ShipType
											!= WorkingTarget.UnitData.Immutable.ShipType
										&& ( WorkingTarget.ParentShip == null
												|| WorkingTarget.ParentShip.UnitData.Immutable.ShipType
													!= this.PreferredTargetUnitType.Immutable.ShipType ) )
								{	//not one we want, ignore and move onto the next one
									ListIndex++;
									continue;
								}
							}

							//fire at that ship!
							bool IsInvincible;
							int WorkingHitPercent = this.FireAtObject(	WorkingTarget,
															TurretIndex,
															(FInt)TurretAngle,
															PrimaryShotDelayToUse,
															this.ObjectToKillSetByPlayer
																&& this.ObjectToKill == WorkingTarget,
															out IsInvincible );

							if ( HasAdditionalPrimaryShotDelay )
								PrimaryShotDelayToUse += this.UnitData.Immutable.EmissionDelayBetweenSecondaryShots;

							//See if it is dead. Remove it from our list of stuff to maybe kill if it is/is too dead
							if ( ObjectsShotSoFarInCycle.Count > 0 )
							{
								int LimitForOverkill = -this.UnitData.AttackPower2x;
								if ( -WorkingTarget.UnitData.MaxHealth > LimitForOverkill )
									LimitForOverkill = -WorkingTarget.UnitData.MaxHealth;
								// Same removal rules as the first loop: dead, removed or
								// cloaked-and-unkillable targets leave the list, and overkilled
								// ones go to the back.
								if ( !( WorkingHitPercent > 0
										&& WorkingTarget.Health > 0
										&& !WorkingTarget.ToBeRemoved
										&& ( WorkingTarget.CloakingLevel != CloakingLevel.Full
												|| ( this.UnitData.Immutable.InstaKillsCloakedShips
														&& WorkingTarget.UnitData.Immutable.CanBeCloakingInstaKilled ) ) ) )
								{	//it's dead or cloaked, take it off the list
									ObjectsShotSoFarInCycle.RemoveAt( ListIndex );
								} else if ((this.UnitData.Immutable.ShotIsSniper ? WorkingTarget.HealthAfterSniperShots < LimitForOverkill : WorkingTarget.HealthAfterNonSniperShots < LimitForOverkill)
								       || (this.UnitData.Immutable.PrioritizesEngineDamage && !this.IntentionallyOverkillingEngines && !(WorkingTarget.EngineHealthPercentageAfterShots.RawValue > this.UnitData.Immutable.EngineDamagePercentFloor.RawValue)))
								{	//it's dying, put it at the end of the list, just in case something ELSE that wants to kill it gets to it first...
									ObjectsShotSoFarInCycle.RemoveAt( ListIndex );
									ObjectsShotSoFarInCycle.Add( WorkingTarget );
								}
								else
								{
									if ( WorkingHitPercent > 0
											&& this.useAggressiveFocusFiringAlgorithm
											&& this.UnitData.Immutable.TargetListSortingType == TargetListSortingType.Normal )
									{	//Stay on this one with the next available turret!
									}
									else
										ListIndex++;
								}
							}

							// Unlike the first loop, any positive hit or invincible target counts
							// as progress whatever the recharge state.
							if ( WorkingHitPercent > 0
								   || IsInvincible ) //invincible things get shot at but don't get added if the ship isn't in our existing list, so we shouldn't increment shot count if they're invincible
							{
								ShotFiredSinceLastChecking = true;
								NumberOfActualShots++;
								TurretAngle += 30;
								if ( TurretAngle > 360 )
								{
									TurretAngle = 30;
									TurretIndex += 30;
								}
							}
						}
					}
				}
			}

			//AOE weapons should not use their primary firing element at all.  Only below!
			if ( !this.UnitData.Immutable.ExplosionsEqualsDeath
					&& this.UnitData.Immutable.ExplosionRange > 0
					&& AvailableForPrimaryShot //"primary shot" being the explosion in these cases
					&& ( this.UnitData.Immutable.AreaOfEffectPlanetChargeTime == 0
							|| this.CurrentRollup.CurrentAreaOfEffectPlanetDelay[(int)this.UnitData.Immutable.AreaOfEffectPlanetChargeStaggerType] == 0 )
					&& PerformanceThrottling.GetThrottlePermits(this.UnitData.PlayerNumber,
																ActionThrottlingCategory.FireExplosion ) ) //Hard cap the number per player so we don't go crazy
			{
				// Reached only by AOE units with an explosion range whose primary is unspent. The
				// planet charge slot for the stagger type must be zero, or no charge time is used,
				// and a per-player throttle permit must be available.
				List<ForegroundObject> WorkingList = this.CurrentRollup.GetEnemyAutoUnitsForObject( this, false );
				if ( WorkingList.Count > 0 )
				{
					bool HitAnything = false;
					int ActualRange = this.UnitData.Immutable.ExplosionRange;
					//Compute the total number hit.  Either explode across up to X things, or infinitely
					int RemainingToHit;
					bool IsInfiniteTargetCount;
					// With MaximumTargetsHit set, RemainingToHit is that cap and the loop below
					// may repeat passes. Otherwise it is the enemy count and only one pass runs.
					if ( this.UnitData.Immutable.MaximumTargetsHit > 0 )
					{
						RemainingToHit = this.UnitData.Immutable.MaximumTargetsHit;
						IsInfiniteTargetCount = true;
					}
					else
					{
						RemainingToHit = WorkingList.Count;
						IsInfiniteTargetCount = false;
					}
					staticTempUseList_PossibleAOETargets.Clear();
					// The kill target is left out of this list because it gets its own hit at the
					// start of each pass.
					if ( RemainingToHit > 0 )
					{
						for ( int i = 0; i < WorkingList.Count; i++ )
						{
							ForegroundObject WorkingObject = WorkingList[i];
							if ( WorkingObject == this.ObjectToKill )
								continue; //this one gets a normal primary shot
							if ( WorkingObject.Health > 0
									&& !WorkingObject.ToBeRemoved
									&& !WorkingObject.UnitData.Immutable.IsInvincible )	//invulnerable things in range get damaged, but don't actually count
							{
								if ( Mat.ApproxDistanceBetweenPointsFast( LocationCenter, WorkingObject.LocationCenter, ActualRange ) > ActualRange )
									continue; //out of range
								if ( WorkingObject.UnitData.Immutable.IsImmuneToAreaOfEffectDamage
										&& !this.UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage )
									continue; //immune to damage from AOE
								if ( WorkingObject.CloakingLevel == CloakingLevel.Full )
									continue; //can't auto-target anything cloaked
								if ( !WorkingObject.UnitData.Immutable.GetIsAutoTargetable(this,this.UnitData.Player ) )
									continue; //static defenses cannot hurt you

								staticTempUseList_PossibleAOETargets.Add(WorkingObject );
							}
						}
					}

					if ( staticTempUseList_PossibleAOETargets.Count > 0 )
					{
						// Shuffled with the simulation random source, so the hits from a capped
						// explosion fall on neighbors in random order rather than list order.
						Configuration.Randomize( staticTempUseList_PossibleAOETargets, Game.Instance.GameRandomSim );
						int Cycle = 0;
						// Cycle counts the passes after the first, and the loop breaks once it
						// exceeds MaxCycle, so at most six passes run. Example: cap 10, two
						// candidates and the kill target, every hit landing: 3 hits per pass, and
						// the fourth pass ends after its first hit.
						int MaxCycle = 5;
						while ( RemainingToHit > 0 )
						{
							// The force-field list is reset each pass, so a field and its
							// protected ships can be hit again on the next pass.
							staticTempUseList_WorkingHitForcefields.Clear();
							//exploding on the target itself takes precedence regardless
							if ( this.TryHitTargetWithAreaDamage(	this.ObjectToKill,
																	ActualRange,
																	staticTempUseList_WorkingHitForcefields ) )
							{
								RemainingToHit--;
								HitAnything = true;
							}

							//now cycle!
							for ( int i = 0; i < staticTempUseList_PossibleAOETargets.Count; i++ )
							{
								if ( RemainingToHit <= 0 )
									break;
								ForegroundObject WorkingObject = staticTempUseList_PossibleAOETargets[i];
								//force fields can only shoot protected ships once
								if ( WorkingObject.UnitData.Immutable.CreatesForceField
										&& staticTempUseList_WorkingHitForcefields.Contains(WorkingObject ) )
									continue;
								//force fields themselves can only shoot protected ships once...as a group
								if ( WorkingObject.ProtectingForceField != null
										&& staticTempUseList_WorkingHitForcefields.Contains(WorkingObject.ProtectingForceField ) )
									continue;
								//otherwise keep on going
								if ( this.TryHitTargetWithAreaDamage(	WorkingObject,
																		ActualRange,
																		staticTempUseList_WorkingHitForcefields ) )
								{
									HitAnything = true;
									RemainingToHit--;
								}
							}

							if ( !IsInfiniteTargetCount )
								break;

							Cycle++;
							if ( Cycle > MaxCycle )
								break; //don't go on forever, just not worth it
						}
						// Both static lists are emptied so they hold no references until the next
						// explosion.
						staticTempUseList_WorkingHitForcefields.Clear();
						staticTempUseList_PossibleAOETargets.Clear();
					}

					// Costs are charged only when something was hit: one throttle permit, the
					// planet charge delay for this stagger type, the attack recharge and the
					// explosion visual.
					if ( HitAnything )
					{
						PerformanceThrottling.DeductFromThrottle(this.UnitData.PlayerNumber,
																	ActionThrottlingCategory.FireExplosion );

						if ( this.CurrentRollup != null
								&& this.UnitData.Immutable.AreaOfEffectPlanetChargeStaggerType
									!= AreaOfEffectPlanetChargeStaggerType.Unset )
							this.CurrentRollup.CurrentAreaOfEffectPlanetDelay[(int)this.UnitData.Immutable.AreaOfEffectPlanetChargeStaggerType]
								+= this.UnitData.Immutable.AreaOfEffectPlanetChargeTime;

						this.SetAttackRecharge(true, true, false);
						//Here we visualize the explosion.
						this.AddSpecialCentralExplosionSim(this.CurrentPlanet,
														this.UnitData.Immutable.ExplosionType,
														this.UnitData.Immutable.ExplosionRange );
					}
				}
			}

			// Emptied again at the end of the attack branch, matching the clear at the start.
			ObjectsShotSoFarInCycle.Clear();
		}
	}

	/// <summary>
	/// Traces a beam from the unit through BeamPoint out to AttackRange and returns the updated
	/// point. The first live, autotargetable enemy whose circle, plus any force field, the segment
	/// crosses sets HitAnything and, if allowed, becomes the kill target. An empty BeamPoint is
	/// returned unchanged with HitAnything false.
	/// </summary>
	private ZenmevelPoint DoPerFrameBeamWeaponLogicForPoint( ZenmevelPoint BeamPoint, bool AllowSettingKillTarget, out bool HitAnything )
	{	//realtime path
		HitAnything = false;
		if ( !Mat.IsPointEmpty( BeamPoint ) )
		{
			List<ForegroundObject> TempList = this.CurrentRollup.GetEnemyUnitsForObject( this, false );
			int FakeRange = this.UnitData.Immutable.AttackRange;
			int Distance = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, BeamPoint, FakeRange );
			ZenmevelPoint BeamEndPoint = Mat.GetPointOnLine(	this.LocationCenter,
															BeamPoint,
															Distance,
															FakeRange );
			for ( int i = 0; i < TempList.Count; i++ )
			{
				ForegroundObject WorkingObject = TempList[i];
				if ( WorkingObject.Health > 0
						&& !WorkingObject.ToBeRemoved
						&& WorkingObject.UnitData.Immutable.GetIsAutoTargetable( this, this.UnitData.Player ) )
				{
					// WorkingRange is written onto each enemy examined, as a side effect.
					WorkingObject.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, WorkingObject.LocationCenter, FakeRange );
					if ( WorkingObject.CurrentForceFieldRadius > 0
							&& WorkingObject.IsForceFieldOn )
					{
						// For a shielded enemy the range is measured to the field edge. Example:
						// range 1000, center distance 1300 and field radius 400 give 900, which is
						// in range.
						WorkingObject.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter,
																						WorkingObject.LocationCenter,
																						FakeRange + WorkingObject.CurrentForceFieldRadius );
						WorkingObject.WorkingRange -= WorkingObject.CurrentForceFieldRadius;
					}
					if ( WorkingObject.WorkingRange <= FakeRange )
					{
						if ( Mat.PotentiallySlowLineIntersectsCircle(	this.LocationCenter,
																		BeamEndPoint,
																		WorkingObject.LocationCenter,
																		WorkingObject.UnitData.Immutable.LoneUnitRadius
																			+ ( WorkingObject.IsForceFieldOn
																					? WorkingObject.CurrentForceFieldRadius
																					: 0 ) ) )
						{	//Hits!  Eeek!
							HitAnything = true;
							if ( AllowSettingKillTarget )
								this.SetObjectToKill( WorkingObject, false, "conB", false );
							// Stops at the first hit in TempList order, not at the nearest one.
							break;
						}
					}
				}
			}
			//Without a kill target, the beam ends at its full range
			if ( this.ObjectToKill == null )
				BeamPoint = BeamEndPoint;
		}

		return BeamPoint;
	}

	/// <summary>
	/// Applies one area-damage hit to obj, or to the force field protecting it, and returns true
	/// only when damage was dealt. ObjectThatTriggeredAreaDamage is matched once and then cleared,
	/// and in that case the range check and the force-field redirection are skipped.
	/// </summary>
	private bool TryHitTargetWithAreaDamage( ForegroundObject obj, int maxRange, List<ForegroundObject> WorkingForcefieldsHitList )
	{	//realtime path
		if ( obj == null )
			return false;
		bool IsForceFieldHit = false;
		// RetaliationTarget is always this unit, and its weapon stats drive every effect below.
		ForegroundObject RetaliationTarget = this;
		ForegroundObject Target = null;
		if ( this.ObjectThatTriggeredAreaDamage != null
				&& obj == this.ObjectThatTriggeredAreaDamage )
		{
			Target = this.ObjectThatTriggeredAreaDamage;
			this.ObjectThatTriggeredAreaDamage = null; //clear this out
			if ( Target.Health <= 0
					|| Target.ToBeRemoved
					|| Target.UnitData.Immutable.IsInvincible
					|| Target.FadeInAmount < 255 )
			{
				return false;
			}
			if ( Target.UnitData.Immutable.IsImmuneToAreaOfEffectDamage
					&& !this.UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage )
				return false; //immune to damage from AOE
		}
		else
		{	//else, it's just something around them
			// Unless this unit can shoot through force fields, the damage goes to the protecting
			// field. obj's own health, immunity and range still decide whether any hit happens.
			if ( obj.ProtectingForceField != null
					&& ( RetaliationTarget == null
							|| !RetaliationTarget.UnitData.Immutable.CanShootThroughForcefields ) )
				Target = obj.ProtectingForceField;
			else
				Target = obj;

			if ( obj.Health <= 0
					|| obj.ToBeRemoved
					|| obj.UnitData.Immutable.IsInvincible
					|| obj.FadeInAmount < 255 )
			{
				return false;
			}
			if ( obj.UnitData.Immutable.IsImmuneToAreaOfEffectDamage
					&& !this.UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage )
				return false; //immune to damage from AOE
			if ( obj.UnitData.Immutable.ShipType == ShipType.Remains )
				return false;
			if ( Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, obj.LocationCenter, maxRange ) > maxRange )
				return false;//out of range, normally
			// A hit is recorded only when it lands on a force-field generator and a list was
			// supplied. TryAttack uses that list to stop repeat hits within a pass.
			IsForceFieldHit = WorkingForcefieldsHitList != null
								&& Target.UnitData.Immutable.CreatesForceField;
		}
		if ( Target.GetHasTemporaryInvincibility() )
			return false;

		int AttackPower = Target.GetAttackPowerAgainstThis(	RetaliationTarget );

		if ( RetaliationTarget.UnitData.Immutable.AttackParalysisSeconds > 0
				&& !Target.UnitData.Immutable.IsImmuneToParalysisAttacks
				&& !Target.IsSelfBuilding )
		{
			// Paralysis stacks with each hit and is capped at 180 seconds. Example: 150 plus 40
			// gives 180.
			Target.ParalysisSeconds += RetaliationTarget.UnitData.Immutable.AttackParalysisSeconds;
			if ( Target.ParalysisSeconds > 180 )
				Target.ParalysisSeconds = 180;
			Target.Anger();
		}
		if ( RetaliationTarget.UnitData.Immutable.EngineDamageStrength > 0 )
		{
			// Engine damage builds up only on targets whose EngineHealth is below
			// INFINITE_ENGINE_HEALTH.
			if ( Target.UnitData.EngineHealth < INFINITE_ENGINE_HEALTH )
				Target.EngineDamage += RetaliationTarget.UnitData.Immutable.EngineDamageStrength;
		}
		if ( RetaliationTarget.UnitData.Immutable.ArmorDamageStrength > 0 )
		{
			// Armor damage stacks but never goes above the target's ArmorRating.
			Target.ArmorDamage += RetaliationTarget.UnitData.Immutable.ArmorDamageStrength;
			if ( Target.ArmorDamage > Target.UnitData.ArmorRating )
				Target.ArmorDamage = Target.UnitData.ArmorRating;
		}
		if ( RetaliationTarget.UnitData.Immutable.HaltsShipsThatItDamages
				&& !Target.UnitData.Immutable.ImmuneToGravity )
		{
			Target.CurrentAcceleration = 0;
			Target.EffectiveMoveSpeed = 0;
		}
		// BeforeHealth is taken before SetHealth so that KillTargetFromShotHit receives the health
		// from before this hit.
		int BeforeHealth = Target.Health;
		Target.SetHealth(Target.Health - AttackPower, true, true, false, this );
		OtherObject.KillTargetFromShotHit( RetaliationTarget, BeforeHealth, Target, false );

		if ( IsForceFieldHit )
			WorkingForcefieldsHitList.Add(Target );

		return true;
	}

	/// <summary>
	/// Sends a guarding unit back to its guarded object once it strays more than 13000 units away,
	/// clearing its commands first. It holds off while it has a coordinating ship, while it has a
	/// target and the planet's orbital command station is angry, and while it has a target and its
	/// AI player uses tag-team logic.
	/// </summary>
	public void CheckRetreatToGuardPost()
	{
		if ( this.GuardingObject == null )
			return;

		if ( this.CurrentRollup == null )
			return;

		if ( this.CurrentPlanet == null )
			return;

		if ( this.CoordinatingShip != null )
			return;

		if ( this.CurrentPlanet.OrbitalCommandStation != null
				&& this.CurrentPlanet.OrbitalCommandStation.GetIsAngry()
				&& this.ObjectToKill != null )
			return;

		if ( this.UnitData.Player.AITypeData.GetsTagTeamerLogic
				&& this.ObjectToKill != null )
			return;

		if ( Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, this.GuardingObject.LocationCenter, 13000 ) > 13000 )
		{
			this.ClearCommands(true, false, false, true );
			this.SetDestination(this.GuardingObject.LocationCenter, false, false );
		}
	}

	/// <summary>
	/// Runs at most once per game second and only for non-AI units in UpNext status. It clears the
	/// destination of a unit that was chasing a target once that target is gone, no longer chased
	/// or already overkilled.
	/// </summary>
	public void CheckIfIShouldStopChasing()
	{
		//Not a perf-intensive operation, can happen every second
		if ( this.GameSecondOfLast_CheckIfIShouldStopChasing >= Game.Instance.GameSecond )
			return;
		GameSecondOfLast_CheckIfIShouldStopChasing = Game.Instance.GameSecond;

		if ( this.UnitData.Player.Type == PlayerType.AI  ) //AI units get special handling, period
			return;
		if ( this.ActionStatus != ActionStatus.UpNext ) //only do this if we are already idle
			return;

		// IDontNeedToChange gathers reasons to leave movement alone: no destination, a focal or
		// gather point, a unit to move towards or to transport, or a command other than Attack at
		// the head of the queue.
		bool IDontNeedToChange = false;
		if ( !IDontNeedToChange
				&& Mat.IsPointEmpty( this.DestinationPoint ) )
		{	//we have no destination, nothing to stop
			IDontNeedToChange = true;
		}
		if ( ( !IDontNeedToChange
				&& !Mat.IsPointEmpty( this.FocalPoint ) )
			|| !Mat.IsPointEmpty( this.GatherPoint ) )
		{	//we have a destination set, don't stop at all!
			IDontNeedToChange = true;
		}
		if ( !IDontNeedToChange
				&& this.OtherObjectToMoveTowards != null )
		{	//we can't stop chasing these things
			IDontNeedToChange = true;
		}
		if ( !IDontNeedToChange
				&& this.ObjectToTransport != null )
		{	//we can't stop chasing these things, without leaving people behind
			IDontNeedToChange = true;
		}
		if ( !IDontNeedToChange
				&& this.CurrentCommands != null
				&& this.CurrentCommands.Count > 0
				&& this.CurrentCommands[0].Type != UnitCommandType.Attack )
		{	//we have a command, not attack.  Leave it alone!
			IDontNeedToChange = true;
		}

		if ( IDontNeedToChange )
		{	//no need to flag this as we were chasing anything
			this.IWasChasingSomethingLastTimeIChecked = false;
			return;
		}

		// Overkill here uses <=. With AttackPower2x 400, pending health of exactly -400 already
		// ends the chase.
		if ( this.ObjectToKill == null
				|| !this.ShouldChaseObjectToKill
				|| this.ObjectToKill.Health <= 0
				|| this.ObjectToKill.ToBeRemoved
				|| ( this.UnitData.Immutable.ShotIsSniper
						? ( this.ObjectToKill.HealthAfterSniperShots
								<= -this.UnitData.AttackPower2x )
						: ( this.ObjectToKill.HealthAfterNonSniperShots
								<= -this.UnitData.AttackPower2x ) ) )
		{	//we don't have a target, or the target is stale/no longer valid/no longer something we want to stay chasing
			// Clearing happens only after an earlier check saw a chase, so a unit that never
			// chased is left alone.
			if ( this.IWasChasingSomethingLastTimeIChecked )
			{	//so we don't go into ActionStatus.UpNext everytime this check even happens
				this.ClearDestination( true );
				this.IWasChasingSomethingLastTimeIChecked = false;
			}
		}
		else
		{
			this.IWasChasingSomethingLastTimeIChecked = true;
		}
	}
}
