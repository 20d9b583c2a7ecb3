public partial class ForegroundObject
{
	/// <summary>
	/// Comparison for ordering candidate targets: a negative result ranks s1 first, a positive
	/// result ranks s2 first, and 0 leaves them tied. Each criterion returns only when it separates
	/// the two, so the order of the checks is the order of priority, and moving a block changes
	/// which rule wins.
	/// </summary>
	public int CompareTargetsForBestToKill_InstaKills(ForegroundObject s1, ForegroundObject s2)
	{
		// prefer targets that are not general low-priority targets
		if (s1.UnitData.Immutable.IsGeneralLowPriorityTarget) {
			if (!s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
				return 1;
		} else {
			if (s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
				return -1;
		}

		// prefer targets flagged as not to come last due to overkill or an absolute preference list
		if (s1.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) {
			if (!s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
				return -1;
		} else if (s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) {
			return 1; // s1 is not set while s2 is set
		}

		// melee units prefer targets that are already targeted by more units
		if (UnitData.Immutable.ShotIsMelee) {
			// Melee units rank by TargetedBy with no margin, so a difference of just one already
			// decides. The later +5 rule ranks the other way, preferring less-targeted targets.
			if (s1.TargetedBy > s2.TargetedBy)
				return -1;
			if (s2.TargetedBy > s1.TargetedBy)
				return 1;
		}

		// prefer targets not protected by a counter
		if (s1.ProtectingCounterAll == null && s2.ProtectingCounterAll != null)
			return -1;
		else if (s2.ProtectingCounterAll == null && s1.ProtectingCounterAll != null)
			return 1;
		else {
			// missiles prefer targets not protected by a missile decoy
			if (UnitData.Immutable.ShotIsMissile) {
				if (s1.ProtectingDecoyMissile == null && s2.ProtectingDecoyMissile != null)
					return -1;
				if (s2.ProtectingDecoyMissile == null && s1.ProtectingDecoyMissile != null)
					return 1;
			}

			// lasers prefer targets not protected by a laser decoy
			if (UnitData.Immutable.ShotIsLazer) {
				if (s1.ProtectingDecoyLaser == null && s2.ProtectingDecoyLaser != null)
					return -1;
				if (s2.ProtectingDecoyLaser == null && s1.ProtectingDecoyLaser != null)
					return 1;
			}

			// unless we can shoot through forcefields, prefer targets not protected by a forcefield
			if (!UnitData.Immutable.CanShootThroughForcefields) {
				// A target without a forcefield beats a shielded one only when both are the same
				// type, or when the shield is neither the target itself nor a field owned by the
				// target. A unit that carries its own field therefore keeps its rank against
				// targets of other types.
				if (s1.ProtectingForceField == null && s2.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || s2.ProtectingForceField != s2 && s2.ProtectingForceField.ParentShip != s2))
					return -1;
				if (s2.ProtectingForceField == null && s1.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || s1.ProtectingForceField != s1 && s1.ProtectingForceField.ParentShip != s1))
					return 1;
			}

			// if we have a preferred target type to attack, prefer that target be of that preferred target type
			if (PreferredTargetType != ForegroundObjectType.Any) {
				if (s1.UnitData.Immutable.Type == PreferredTargetType && s2.UnitData.Immutable.Type != PreferredTargetType)
					return -1;
				if (s2.UnitData.Immutable.Type == PreferredTargetType && s1.UnitData.Immutable.Type != PreferredTargetType)
					return 1;
			}

			// after these, put in an exact-match check for unit types, for those preference lists which require exact matches
			if (PreferredTargetUnitType != null) {
				if (s1.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s2.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType)
					return -1;
				if (s2.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s1.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType)
					return 1;
			}

			// unless we are immune to shot reflection, prefer targets that reflect incoming attacks
			if ((s1.UnitData.Immutable.ReflectsIncomingAttacks || s2.UnitData.Immutable.ReflectsIncomingAttacks) && !UnitData.Immutable.IsImmuneToShotReflection) {
				if (s1.UnitData.Immutable.ReflectsIncomingAttacks && !s2.UnitData.Immutable.ReflectsIncomingAttacks)
					return -1;
				if (s2.UnitData.Immutable.ReflectsIncomingAttacks && !s1.UnitData.Immutable.ReflectsIncomingAttacks)
					return 1;
			}

			// insta-killers of cloaked ships prefer targets they can insta-kill
			if (UnitData.Immutable.InstaKillsCloakedShips) {
				if (s1.UnitData.Immutable.CanBeCloakingInstaKilled && !s2.UnitData.Immutable.CanBeCloakingInstaKilled)
					return -1;
				if (s2.UnitData.Immutable.CanBeCloakingInstaKilled && !s1.UnitData.Immutable.CanBeCloakingInstaKilled)
					return 1;
			}

			// insta-killers of lower ships prefer targets they can insta-kill, then the higher insta-kill level
			if (UnitData.Immutable.InstaKillsLowerShips) {
				// A target can be insta-killed when its InstaKillShipLevel is at or below our
				// ShipLevel. Among killable targets, the higher level is preferred first, then the
				// higher MetalCost.
				if (s1.UnitData.Immutable.InstaKillShipLevel <= UnitData.Immutable.ShipLevel && s2.UnitData.Immutable.InstaKillShipLevel > UnitData.Immutable.ShipLevel)
					return -1;
				if (s2.UnitData.Immutable.InstaKillShipLevel <= UnitData.Immutable.ShipLevel && s1.UnitData.Immutable.InstaKillShipLevel > UnitData.Immutable.ShipLevel)
					return 1;
				if (s1.UnitData.Immutable.InstaKillShipLevel <= UnitData.Immutable.ShipLevel && s2.UnitData.Immutable.InstaKillShipLevel <= UnitData.Immutable.ShipLevel) {
					if (s1.UnitData.Immutable.InstaKillShipLevel > s2.UnitData.Immutable.InstaKillShipLevel)
						return -1;
					if (s2.UnitData.Immutable.InstaKillShipLevel > s1.UnitData.Immutable.InstaKillShipLevel)
						return 1;

					// then prefer the more expensive target
					if (s1.UnitData.MetalCost > s2.UnitData.MetalCost)
						return -1;
					if (s2.UnitData.MetalCost > s1.UnitData.MetalCost)
						return 1;
				}
			}

			// when focus-firing aggressively, prefer targets that need clearly fewer shots to kill
			if (useAggressiveFocusFiringAlgorithm) {
				// WorkingShotsToKill is compared on raw fixed-point values, so adding
				// Mat.One.RawValue means s1 must need more than one whole shot fewer than s2. A
				// value of zero or below never counts as the better side. For example, 2 shots
				// against 3.5 prefers s1, but 2 against 3 is a tie here.
				if (s1.WorkingShotsToKill.RawValue > 0L && s1.WorkingShotsToKill.RawValue + Mat.One.RawValue < s2.WorkingShotsToKill.RawValue)
					return -1;
				if (s2.WorkingShotsToKill.RawValue > 0L && s2.WorkingShotsToKill.RawValue + Mat.One.RawValue < s1.WorkingShotsToKill.RawValue)
					return 1;
			}

			// prefer targets with the least armor left
			if (UnitData.Immutable.ArmorDamageStrength > 0) {
				if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage)
					return -1;
				if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage)
					return 1;
			}

			if (IsFreeRoaming) {
				// unless we teleport ourselves, avoid distant teleporting targets
				if (!UnitData.Immutable.UsesTeleportation) {
					// A target counts as a distant teleporter only when it teleports and its
					// WorkingRange is above 40000. The nested branches return only when exactly
					// one of the two targets is such a teleporter, and the other one is preferred.
					if (!s1.UnitData.Immutable.UsesTeleportation || s1.WorkingRange <= 40000) {
						if (s2.UnitData.Immutable.UsesTeleportation && s2.WorkingRange > 40000)
							return -1;
					} else {
						if (!s2.UnitData.Immutable.UsesTeleportation || s2.WorkingRange <= 40000) {
							if (s1.UnitData.Immutable.UsesTeleportation && s1.WorkingRange > 40000)
								return 1;
						}
					}
				}
				// compare each target's quad range against the other's range
				if (s1.WorkingQuadRange < s2.WorkingRange)
					return -1;
				if (s2.WorkingQuadRange < s1.WorkingRange)
					return 1;

				// compare each target's damage against the other's tenfold damage
				if (s1.WorkingDamage > s2.WorkingDamage10X)
					return -1;
				if (s2.WorkingDamage > s1.WorkingDamage10X)
					return 1;

				// prefer the target of the parent or coordinator ship; otherwise, unless focus-firing aggressively,
				//   prefer clearly less-targeted targets
				if (s1 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2)
					return -1;
				if (s2 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2)
					return 1;
				// The +5 margin means a target wins only when more than five more units are
				// already on the other target. For example, 2 against 8 prefers s1, while 2
				// against 7 is a tie.
				if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy)
					return -1;
				if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy)
					return 1;

				// prefer mobile targets
				if (s1.UnitData.MoveSpeed > 0 && s2.UnitData.MoveSpeed <= 0)
					return -1;
				if (s2.UnitData.MoveSpeed > 0 && s1.UnitData.MoveSpeed <= 0)
					return 1;

				// prefer clearly closer targets
				if (s1.WorkingRange + 500 < s2.WorkingRange)
					return -1;
				if (s2.WorkingRange + 500 < s1.WorkingRange)
					return 1;
			}

			//   for non-free-roamers
			else {
				// compare each target's damage against the other's tenfold damage
				if (s1.WorkingDamage > s2.WorkingDamage10X)
					return -1;
				if (s2.WorkingDamage > s1.WorkingDamage10X)
					return 1;

				// beam weapons prefer clearly farther targets
				if (UnitData.Immutable.ShotIsBeamWeapon) {
					if (s1.WorkingRange > s2.WorkingRange + 500)
						return -1;
					if (s2.WorkingRange > s1.WorkingRange + 500)
						return 1;
				}

				// prefer a clearly higher chance to hit
				if (s1.WorkingHitPercent > s2.WorkingHitPercent + 50)
					return -1;
				if (s2.WorkingHitPercent > s1.WorkingHitPercent + 50)
					return 1;

				// For non-free-roamers the coordinator's target counts only after damage, beam
				// range and hit chance. For free-roamers it is checked before the mobility and
				// range checks.
				if (WorkingTargetOfParentOrCoordinatorShip != null && s1 != s2) {
					if (s1 == WorkingTargetOfParentOrCoordinatorShip)
						return -1;
					if (s2 == WorkingTargetOfParentOrCoordinatorShip)
						return 1;
				}
			}

			// prefer targets with the least armor left
			if (UnitData.Immutable.ArmorDamageStrength > 0) {
				if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage)
					return -1;
				if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage)
					return 1;
			}

			// unless focus-firing aggressively, prefer clearly less-targeted targets
			if (!useAggressiveFocusFiringAlgorithm) {
				if (s1.TargetedBy + 5 < s2.TargetedBy)
					return -1;
				if (s2.TargetedBy + 5 < s1.TargetedBy)
					return 1;
			}

			// unless this unit does not care about low power, prefer targets with the buy queue enabled
			if (!UnitData.Immutable.DoesNotCareWhetherAPotentialTargetIsLowPower) {
				// The property IsBuyQueueEnabled is read for s1, but the field isBuyQueueEnabled
				// is read for s2.
				if (s1.IsBuyQueueEnabled) {
					if (!s2.isBuyQueueEnabled)
						return -1;
				} else {
					if (s2.isBuyQueueEnabled)
						return 1;
				}
			}
		}
		// A result of 0 means none of the criteria separated the two targets, or both are
		// protected by a counter, or neither is.
		return 0;
	}

	/// <summary>
	/// This is the same ranking as the insta-kill comparison, with a reclaimability check in place
	/// of the insta-kill checks.
	/// </summary>
	public int CompareTargetsForBestToKill_Reclamator(ForegroundObject s1, ForegroundObject s2)
	{
		// prefer targets that are not general low-priority targets
		if (s1.UnitData.Immutable.IsGeneralLowPriorityTarget) {
			if (!s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
				return 1;
		} else {
			if (s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
				return -1;
		}

		// prefer targets flagged as not to come last due to overkill or an absolute preference list
		if (s1.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) {
			if (!s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
				return -1;
		} else if (s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) {
			return 1; // s1 is not set while s2 is set
		}

		// melee units prefer targets that are already targeted by more units
		if (UnitData.Immutable.ShotIsMelee) {
			if (s1.TargetedBy > s2.TargetedBy)
				return -1;
			if (s2.TargetedBy > s1.TargetedBy)
				return 1;
		}

		// prefer targets not protected by a counter
		if (s1.ProtectingCounterAll == null && s2.ProtectingCounterAll != null)
			return -1;
		else if (s2.ProtectingCounterAll == null && s1.ProtectingCounterAll != null)
			return 1;
		else {
			// missiles prefer targets not protected by a missile decoy
			if (UnitData.Immutable.ShotIsMissile) {
				if (s1.ProtectingDecoyMissile == null && s2.ProtectingDecoyMissile != null)
					return -1;
				if (s2.ProtectingDecoyMissile == null && s1.ProtectingDecoyMissile != null)
					return 1;
			}

			// lasers prefer targets not protected by a laser decoy
			if (UnitData.Immutable.ShotIsLazer) {
				if (s1.ProtectingDecoyLaser == null && s2.ProtectingDecoyLaser != null)
					return -1;
				if (s2.ProtectingDecoyLaser == null && s1.ProtectingDecoyLaser != null)
					return 1;
			}

			// unless we can shoot through forcefields, prefer targets not protected by a forcefield
			if (!UnitData.Immutable.CanShootThroughForcefields) {
				if (s1.ProtectingForceField == null && s2.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || s2.ProtectingForceField != s2 && s2.ProtectingForceField.ParentShip != s2))
					return -1;
				if (s2.ProtectingForceField == null && s1.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || s1.ProtectingForceField != s1 && s1.ProtectingForceField.ParentShip != s1))
					return 1;
			}

			// if we have a preferred target type to attack, prefer that target be of that preferred target type
			if (PreferredTargetType != ForegroundObjectType.Any) {
				if (s1.UnitData.Immutable.Type == PreferredTargetType && s2.UnitData.Immutable.Type != PreferredTargetType)
					return -1;
				if (s2.UnitData.Immutable.Type == PreferredTargetType && s1.UnitData.Immutable.Type != PreferredTargetType)
					return 1;
			}

			// after these, put in an exact-match check for unit types, for those preference lists which require exact matches
			if (PreferredTargetUnitType != null) {
				if (s1.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s2.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType)
					return -1;
				if (s2.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s1.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType)
					return 1;
			}

			// unless we are immune to shot reflection, prefer targets that reflect incoming attacks
			if ((s1.UnitData.Immutable.ReflectsIncomingAttacks || s2.UnitData.Immutable.ReflectsIncomingAttacks) && !UnitData.Immutable.IsImmuneToShotReflection) {
				if (s1.UnitData.Immutable.ReflectsIncomingAttacks && !s2.UnitData.Immutable.ReflectsIncomingAttacks)
					return -1;
				if (s2.UnitData.Immutable.ReflectsIncomingAttacks && !s1.UnitData.Immutable.ReflectsIncomingAttacks)
					return 1;
			}

			// prefer targets this unit can reclaim: not immune, at most one level above ours, and not a zombie
			if (!s1.UnitData.Immutable.IsImmuneToReclamation && s1.UnitData.Immutable.ShipLevel <= UnitData.Immutable.ShipLevel + 1 && s1.ActionStatus != ActionStatus.Zombie) {
				if (!s2.UnitData.Immutable.IsImmuneToReclamation && s2.UnitData.Immutable.ShipLevel <= UnitData.Immutable.ShipLevel + 1 && s2.ActionStatus != ActionStatus.Zombie) {
					// both can be reclaimed; leave it to the criteria below
				} else
					return -1;
			} else if (!s2.UnitData.Immutable.IsImmuneToReclamation && s2.UnitData.Immutable.ShipLevel <= UnitData.Immutable.ShipLevel + 1 && s2.ActionStatus != ActionStatus.Zombie) {
				if (!s1.UnitData.Immutable.IsImmuneToReclamation && s1.UnitData.Immutable.ShipLevel <= UnitData.Immutable.ShipLevel + 1 && s1.ActionStatus != ActionStatus.Zombie) {
					// both can be reclaimed; leave it to the criteria below
				} else
					return 1;
			}

			// when focus-firing aggressively, prefer targets that need clearly fewer shots to kill
			if (useAggressiveFocusFiringAlgorithm) {
				if (s1.WorkingShotsToKill.RawValue > 0L && s1.WorkingShotsToKill.RawValue + Mat.One.RawValue < s2.WorkingShotsToKill.RawValue)
					return -1;
				if (s2.WorkingShotsToKill.RawValue > 0L && s2.WorkingShotsToKill.RawValue + Mat.One.RawValue < s1.WorkingShotsToKill.RawValue)
					return 1;
			}

			// prefer targets with the least armor left
			if (UnitData.Immutable.ArmorDamageStrength > 0) {
				if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage)
					return -1;
				if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage)
					return 1;
			}

			if (IsFreeRoaming) {
				// unless we teleport ourselves, avoid distant teleporting targets
				if (!UnitData.Immutable.UsesTeleportation) {
					if (!s1.UnitData.Immutable.UsesTeleportation || s1.WorkingRange <= 40000) {
						if (s2.UnitData.Immutable.UsesTeleportation && s2.WorkingRange > 40000)
							return -1;
					} else {
						if (!s2.UnitData.Immutable.UsesTeleportation || s2.WorkingRange <= 40000) {
							if (s1.UnitData.Immutable.UsesTeleportation && s1.WorkingRange > 40000)
								return 1;
						}
					}
				}
				// compare each target's quad range against the other's range
				if (s1.WorkingQuadRange < s2.WorkingRange)
					return -1;
				if (s2.WorkingQuadRange < s1.WorkingRange)
					return 1;

				// compare each target's damage against the other's tenfold damage
				if (s1.WorkingDamage > s2.WorkingDamage10X)
					return -1;
				if (s2.WorkingDamage > s1.WorkingDamage10X)
					return 1;

				// prefer the target of the parent or coordinator ship; otherwise, unless focus-firing aggressively,
				//   prefer clearly less-targeted targets
				if (s1 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2)
					return -1;
				if (s2 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2)
					return 1;
				if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy)
					return -1;
				if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy)
					return 1;

				// prefer mobile targets
				if (s1.UnitData.MoveSpeed > 0 && s2.UnitData.MoveSpeed <= 0)
					return -1;
				if (s2.UnitData.MoveSpeed > 0 && s1.UnitData.MoveSpeed <= 0)
					return 1;

				// prefer clearly closer targets
				if (s1.WorkingRange + 500 < s2.WorkingRange)
					return -1;
				if (s2.WorkingRange + 500 < s1.WorkingRange)
					return 1;
			} else {
				// for non-free-roamers

				// compare each target's damage against the other's tenfold damage
				if (s1.WorkingDamage > s2.WorkingDamage10X)
					return -1;
				if (s2.WorkingDamage > s1.WorkingDamage10X)
					return 1;

				// beam weapons prefer clearly farther targets
				if (UnitData.Immutable.ShotIsBeamWeapon) {
					if (s1.WorkingRange > s2.WorkingRange + 500)
						return -1;
					if (s2.WorkingRange > s1.WorkingRange + 500)
						return 1;
				}

				// prefer a clearly higher chance to hit
				if (s1.WorkingHitPercent > s2.WorkingHitPercent + 50)
					return -1;
				if (s2.WorkingHitPercent > s1.WorkingHitPercent + 50)
					return 1;

				if (WorkingTargetOfParentOrCoordinatorShip != null && s1 != s2) {
					if (s1 == WorkingTargetOfParentOrCoordinatorShip)
						return -1;
					if (s2 == WorkingTargetOfParentOrCoordinatorShip)
						return 1;
				}
			}

			// prefer targets with the least armor left
			if (UnitData.Immutable.ArmorDamageStrength > 0) {
				if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage)
					return -1;
				if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage)
					return 1;
			}

			// unless focus-firing aggressively, prefer clearly less-targeted targets
			if (!useAggressiveFocusFiringAlgorithm) {
				if (s1.TargetedBy + 5 < s2.TargetedBy)
					return -1;
				if (s2.TargetedBy + 5 < s1.TargetedBy)
					return 1;
			}

			// unless this unit does not care about low power, prefer targets with the buy queue enabled
			if (!UnitData.Immutable.DoesNotCareWhetherAPotentialTargetIsLowPower) {
				if (s1.IsBuyQueueEnabled) {
					if (!s2.isBuyQueueEnabled)
						return -1;
				} else {
					if (s2.isBuyQueueEnabled)
						return 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// This is the ranking for area-damage units. It has no melee focus-fire rule and no insta-kill
	/// or reclamation rules, but it adds an area-damage immunity check and a flag that turns off
	/// the mobile-target preference.
	/// </summary>
	public int CompareTargetsForBestToKill_AOE(ForegroundObject s1, ForegroundObject s2)
	{
		// prefer targets that are not general low-priority targets
		if (s1.UnitData.Immutable.IsGeneralLowPriorityTarget) {
			if (!s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
				return 1;
		} else {
			if (s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
				return -1;
		}

		// prefer targets flagged as not to come last due to overkill or an absolute preference list
		if (s1.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) {
			if (!s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
				return -1;
		} else if (s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) {
			return 1; // s1 is not set while s2 is set
		}

		// prefer targets not protected by a counter
		if (s1.ProtectingCounterAll == null && s2.ProtectingCounterAll != null)
			return -1;
		else if (s2.ProtectingCounterAll == null && s1.ProtectingCounterAll != null)
			return 1;
		else {
			// missiles prefer targets not protected by a missile decoy
			if (UnitData.Immutable.ShotIsMissile) {
				if (s1.ProtectingDecoyMissile == null && s2.ProtectingDecoyMissile != null)
					return -1;
				if (s2.ProtectingDecoyMissile == null && s1.ProtectingDecoyMissile != null)
					return 1;
			}

			// lasers prefer targets not protected by a laser decoy
			if (UnitData.Immutable.ShotIsLazer) {
				if (s1.ProtectingDecoyLaser == null && s2.ProtectingDecoyLaser != null)
					return -1;
				if (s2.ProtectingDecoyLaser == null && s1.ProtectingDecoyLaser != null)
					return 1;
			}

			// unless we can shoot through forcefields, prefer targets not protected by a forcefield
			if (!UnitData.Immutable.CanShootThroughForcefields) {
				if (s1.ProtectingForceField == null && s2.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || s2.ProtectingForceField != s2 && s2.ProtectingForceField.ParentShip != s2))
					return -1;
				if (s2.ProtectingForceField == null && s1.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || s1.ProtectingForceField != s1 && s1.ProtectingForceField.ParentShip != s1))
					return 1;
			}

			// if we have a preferred target type to attack, prefer that target be of that preferred target type
			if (PreferredTargetType != ForegroundObjectType.Any) {
				if (s1.UnitData.Immutable.Type == PreferredTargetType && s2.UnitData.Immutable.Type != PreferredTargetType)
					return -1;
				if (s2.UnitData.Immutable.Type == PreferredTargetType && s1.UnitData.Immutable.Type != PreferredTargetType)
					return 1;
			}

			// after these, put in an exact-match check for unit types, for those preference lists which require exact matches
			if (PreferredTargetUnitType != null) {
				if (s1.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s2.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType)
					return -1;
				if (s2.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s1.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType)
					return 1;
			}

			// avoid targets immune to area-of-effect damage, unless that immunity does not apply to us
			if (!UnitData.Immutable.IsImmuneToImmunityToAreaOfEffectDamage) {
				if (!s1.UnitData.Immutable.IsImmuneToAreaOfEffectDamage && s2.UnitData.Immutable.IsImmuneToAreaOfEffectDamage)
					return -1;
				if (!s2.UnitData.Immutable.IsImmuneToAreaOfEffectDamage && s1.UnitData.Immutable.IsImmuneToAreaOfEffectDamage)
					return 1;
			}

			// unless we are immune to shot reflection, prefer targets that reflect incoming attacks
			if ((s1.UnitData.Immutable.ReflectsIncomingAttacks || s2.UnitData.Immutable.ReflectsIncomingAttacks) && !UnitData.Immutable.IsImmuneToShotReflection) {
				if (s1.UnitData.Immutable.ReflectsIncomingAttacks && !s2.UnitData.Immutable.ReflectsIncomingAttacks)
					return -1;
				if (s2.UnitData.Immutable.ReflectsIncomingAttacks && !s1.UnitData.Immutable.ReflectsIncomingAttacks)
					return 1;
			}

			// when focus-firing aggressively, prefer targets that need clearly fewer shots to kill
			if (useAggressiveFocusFiringAlgorithm) {
				if (s1.WorkingShotsToKill.RawValue > 0L && s1.WorkingShotsToKill.RawValue + Mat.One.RawValue < s2.WorkingShotsToKill.RawValue)
					return -1;
				if (s2.WorkingShotsToKill.RawValue > 0L && s2.WorkingShotsToKill.RawValue + Mat.One.RawValue < s1.WorkingShotsToKill.RawValue)
					return 1;
			}

			// prefer targets with the least armor left
			if (UnitData.Immutable.ArmorDamageStrength > 0) {
				if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage)
					return -1;
				if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage)
					return 1;
			}

			if (IsFreeRoaming) {
				// unless we teleport ourselves, avoid distant teleporting targets
				if (!UnitData.Immutable.UsesTeleportation) {
					if (!s1.UnitData.Immutable.UsesTeleportation || s1.WorkingRange <= 40000) {
						if (s2.UnitData.Immutable.UsesTeleportation && s2.WorkingRange > 40000)
							return -1;
					} else {
						if (!s2.UnitData.Immutable.UsesTeleportation || s2.WorkingRange <= 40000) {
							if (s1.UnitData.Immutable.UsesTeleportation && s1.WorkingRange > 40000)
								return 1;
						}
					}
				}
				// compare each target's quad range against the other's range
				if (s1.WorkingQuadRange < s2.WorkingRange)
					return -1;
				if (s2.WorkingQuadRange < s1.WorkingRange)
					return 1;

				// compare each target's damage against the other's tenfold damage
				if (s1.WorkingDamage > s2.WorkingDamage10X)
					return -1;
				if (s2.WorkingDamage > s1.WorkingDamage10X)
					return 1;

				// prefer the target of the parent or coordinator ship; otherwise, unless focus-firing aggressively,
				//   prefer clearly less-targeted targets
				if (s1 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2)
					return -1;
				if (s2 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2)
					return 1;
				if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy)
					return -1;
				if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy)
					return 1;

				// prefer mobile targets, unless this unit does not
				if (!UnitData.Immutable.DoesNotPreferMobileTargetsInFRD && s1.UnitData.MoveSpeed > 0 && s2.UnitData.MoveSpeed <= 0)
					return -1;
				if (!UnitData.Immutable.DoesNotPreferMobileTargetsInFRD && s2.UnitData.MoveSpeed > 0 && s1.UnitData.MoveSpeed <= 0)
					return 1;

				// prefer clearly closer targets
				if (s1.WorkingRange + 500 < s2.WorkingRange)
					return -1;
				if (s2.WorkingRange + 500 < s1.WorkingRange)
					return 1;
			}

			//   for non-free-roamers
			else {
				// compare each target's damage against the other's tenfold damage
				if (s1.WorkingDamage > s2.WorkingDamage10X)
					return -1;
				if (s2.WorkingDamage > s1.WorkingDamage10X)
					return 1;

				// beam weapons prefer clearly farther targets
				if (UnitData.Immutable.ShotIsBeamWeapon) {
					if (s1.WorkingRange > s2.WorkingRange + 500)
						return -1;
					if (s2.WorkingRange > s1.WorkingRange + 500)
						return 1;
				}

				// prefer a clearly higher chance to hit
				if (s1.WorkingHitPercent > s2.WorkingHitPercent + 50)
					return -1;
				if (s2.WorkingHitPercent > s1.WorkingHitPercent + 50)
					return 1;

				if (WorkingTargetOfParentOrCoordinatorShip != null && s1 != s2) {
					if (s1 == WorkingTargetOfParentOrCoordinatorShip)
						return -1;
					if (s2 == WorkingTargetOfParentOrCoordinatorShip)
						return 1;
				}
			}

			// prefer targets with the least armor left
			if (UnitData.Immutable.ArmorDamageStrength > 0) {
				if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage)
					return -1;
				if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage)
					return 1;
			}

			// unless focus-firing aggressively, prefer clearly less-targeted targets
			if (!useAggressiveFocusFiringAlgorithm) {
				if (s1.TargetedBy + 5 < s2.TargetedBy)
					return -1;
				if (s2.TargetedBy + 5 < s1.TargetedBy)
					return 1;
			}

			// unless this unit does not care about low power, prefer targets with the buy queue enabled
			if (!UnitData.Immutable.DoesNotCareWhetherAPotentialTargetIsLowPower) {
				if (s1.IsBuyQueueEnabled) {
					if (!s2.isBuyQueueEnabled)
						return -1;
				} else {
					if (s2.isBuyQueueEnabled)
						return 1;
				}
			}
		}
		return 0;
	}
}
