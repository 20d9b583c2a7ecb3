/*
 * Ranks two candidate targets for the calling unit using three comparers. Each one runs a fixed
 * cascade of tests: the first test that separates s1 from s2 decides the result, and a tie falls
 * through to the next test. All three share the same opening tests (low-priority flag, overkill or
 * preference flag, melee focus, protection by counters, decoys and forcefields, preferred types,
 * reflection) and the same closing ones (free-roaming or fixed tie-breakers, remaining armor,
 * spread of fire, buy queue). The engine comparer inserts engine-health tests after reflection,
 * and the paralysis comparer inserts supply and paralysis tests at that point. Shooter settings
 * come from this object, and each candidate's Working values are only read here, so they must be
 * set before a sort uses these comparers.
 */
using System;
using UnityEngine;

public partial class ForegroundObject
{
    // This function returns -1 if s1 is better to attack, or 1 if s2 is better to attack, and 0 if they are dead even

    public int CompareTargetsForBestToKill_Normal(ForegroundObject s1, ForegroundObject s2)
    {
        // A general low-priority target loses to any candidate that is not one. When both or
        // neither carry the flag, the test is a tie and falls through.
        if (s1.UnitData.Immutable.IsGeneralLowPriorityTarget)
        {
            if (!s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
            {
                return 1;
            }
        }
        else
        {
            if (s2.UnitData.Immutable.IsGeneralLowPriorityTarget) return -1;
        }
        
        // This has the opposite polarity to the low-priority test: the flagged candidate wins
        // here. Two flagged or two unflagged candidates go on to the next test.
        if (s1.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
        {
            if (!s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) return -1;
        }
        else if (s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
        {
            return 1;
        }

        // Melee shooters favor the candidate already targeted by more units, with no margin. Later
        // tests for non-aggressive shooters do the reverse and need a margin of more than five.
        if (UnitData.Immutable.ShotIsMelee)
        {
            if (s1.TargetedBy > s2.TargetedBy) return -1;
            if (s2.TargetedBy > s1.TargetedBy) return 1;
        }

        // A candidate with no ProtectingCounterAll beats one that has it, whatever the shooter's
        // weapon. The decoy tests below apply only to the matching shot kind.
        if (s1.ProtectingCounterAll == null && s2.ProtectingCounterAll != null) return -1;
        else if (s2.ProtectingCounterAll == null && s1.ProtectingCounterAll != null) return 1;

        if (UnitData.Immutable.ShotIsMissile)
        {
            if (s1.ProtectingDecoyMissile == null && s2.ProtectingDecoyMissile != null) return -1;
            if (s2.ProtectingDecoyMissile == null && s1.ProtectingDecoyMissile != null) return 1;
        }
        if (UnitData.Immutable.ShotIsLazer)
        {
            if (s1.ProtectingDecoyLaser == null && s2.ProtectingDecoyLaser != null) return -1;
            if (s2.ProtectingDecoyLaser == null && s1.ProtectingDecoyLaser != null) return 1;
        }
        // An unshielded candidate beats a shielded one when both share a Type, or when the shield
        // is neither the shielded candidate itself nor owned by it through ParentShip. So against
        // a candidate of another Type, an s2 whose ProtectingForceField is s2 itself is not pushed
        // down and the pair falls through.
        if (!UnitData.Immutable.CanShootThroughForcefields)
        {
            if (s1.ProtectingForceField == null && s2.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || (s2.ProtectingForceField != s2 && s2.ProtectingForceField.ParentShip != s2))) return -1;
            if (s2.ProtectingForceField == null && s1.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || (s1.ProtectingForceField != s1 && s1.ProtectingForceField.ParentShip != s1))) return 1;
        }

        // INVALID switches this test off. Any other value makes a candidate of exactly that Type
        // beat one that is not.
        if (PreferredTargetType != ForegroundObjectType.INVALID)
        {
            if (s1.UnitData.Immutable.Type == PreferredTargetType && s2.UnitData.Immutable.Type != PreferredTargetType) return -1;
            if (s2.UnitData.Immutable.Type == PreferredTargetType && s1.UnitData.Immutable.Type != PreferredTargetType) return 1;
        }
        // The match is on ShipType read from PreferredTargetUnitType.Immutable, so two candidates
        // of the same ship type tie here.
        if (PreferredTargetUnitType != null)
        {
            if (s1.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s2.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType) return -1;
            if (s2.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s1.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType) return 1;
        }

        // Only shooters not immune to reflection weigh this, and as the code stands the reflecting
        // candidate wins. If neither candidate reflects, the block is skipped.
        if ((s1.UnitData.Immutable.ReflectsIncomingAttacks || s2.UnitData.Immutable.ReflectsIncomingAttacks) && !UnitData.Immutable.IsImmuneToShotReflection )
        {
            if (s1.UnitData.Immutable.ReflectsIncomingAttacks && !s2.UnitData.Immutable.ReflectsIncomingAttacks) return -1;
            if (s2.UnitData.Immutable.ReflectsIncomingAttacks && !s1.UnitData.Immutable.ReflectsIncomingAttacks) return 1;
        }

        // Shot counts are compared in raw fixed-point units, and s1 wins only when it needs more
        // than one whole shot fewer. With One as R raw units, 2R against 3R ties because 2R + R is
        // not below 3R, while 2R against 3R + 1 picks s1. The RawValue > 0 guard keeps a count of
        // zero or less from winning.
        if (useAggressiveFocusFiringAlgorithm)
        {
            if (s1.WorkingShotsToKill.RawValue > 0 && s1.WorkingShotsToKill.RawValue + Mat.One.RawValue < s2.WorkingShotsToKill.RawValue) return -1;
            if (s2.WorkingShotsToKill.RawValue > 0 && s2.WorkingShotsToKill.RawValue + Mat.One.RawValue < s1.WorkingShotsToKill.RawValue) return 1;
        }

        // A candidate carrying the grav turret flag beats one without it.
        if (s1.WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow && !s2.WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow) return -1;
        else if (s2.WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow && !s1.WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow) return 1;

        // Compares armor left (ArmorRating minus ArmorDamage) and favors the lower remainder, but
        // only for shooters with positive ArmorDamageStrength. The same test repeats after the
        // branch below, where it decides pairs this one did not.
        if (UnitData.Immutable.ArmorDamageStrength > 0)
        {
            if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage) return -1;
            if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage) return 1;
        }

        // Free-roaming shooters use range-driven tie-breakers. Fixed ones use the damage,
        // beam-range and hit-chance set in the else branch.
        if (IsFreeRoaming)
        {
            // For a shooter that does not teleport, a teleporting candidate beyond range 40000
            // loses to any candidate that either does not teleport or is within 40000. For
            // example, a teleporter at 50000 loses to a non-teleporter at 60000, while two
            // teleporters at 50000 and 60000 tie here.
            if (!UnitData.Immutable.UsesTeleportation)
            {
                if ((!s1.UnitData.Immutable.UsesTeleportation || s1.WorkingRange <= 40000) &&
                    (s2.UnitData.Immutable.UsesTeleportation && s2.WorkingRange > 40000)) return -1;
                if ((!s2.UnitData.Immutable.UsesTeleportation || s2.WorkingRange <= 40000) &&
                    (s1.UnitData.Immutable.UsesTeleportation && s1.WorkingRange > 40000)) return 1;
            }

            // The two range fields are mixed here: s1 wins when its WorkingQuadRange is below s2's
            // WorkingRange, and s2 is then checked the same way.
            if (s1.WorkingQuadRange < s2.WorkingRange) return -1;
            if (s2.WorkingQuadRange < s1.WorkingRange) return 1;

            // s1 wins only when its WorkingDamage exceeds s2's WorkingDamage10X, so a merely
            // larger WorkingDamage does not decide the pair.
            if (s1.WorkingDamage > s2.WorkingDamage10X) return -1;
            if (s2.WorkingDamage > s1.WorkingDamage10X) return 1;
            
            // The candidate equal to WorkingTargetOfParentOrCoordinatorShip wins, which joins this
            // unit to that ship's fire. When s1 and s2 are the same object, the test is skipped.
            if (s1 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2) return -1;
            if (s2 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2) return 1;
            
            // Without aggressive focus fire, the less-targeted candidate wins only by a margin of
            // more than five. TargetedBy 3 against 9 picks s1 (3 + 5 < 9), while 3 against 8 ties.
            if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy) return -1;
            if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy) return 1;

            // A candidate with positive MoveSpeed beats one whose MoveSpeed is zero or below.
            if (s1.UnitData.MoveSpeed > 0 && s2.UnitData.MoveSpeed <= 0) return -1;
            if (s2.UnitData.MoveSpeed > 0 && s1.UnitData.MoveSpeed <= 0) return 1;

            // The last free-roaming tie-breaker favors the nearer candidate by more than 500.
            // WorkingRange 1000 against 1600 picks s1, while 1000 against 1500 ties.
            if (s1.WorkingRange + 500 < s2.WorkingRange) return -1;
            if (s2.WorkingRange + 500 < s1.WorkingRange) return 1;
        }
        else
        {
            if (s1.WorkingDamage > s2.WorkingDamage10X) return -1;
            if (s2.WorkingDamage > s1.WorkingDamage10X) return 1;

            // Unlike the free-roaming branch, beam shooters favor the farther candidate, by more
            // than 500.
            if (UnitData.Immutable.ShotIsBeamWeapon)
            {
                if (s1.WorkingRange > s2.WorkingRange + 500) return -1;
                if (s2.WorkingRange > s1.WorkingRange + 500) return 1;
            }

            // Hit chance must lead by more than 50 to decide. 120 against 60 picks s1, while 100
            // against 60 ties.
            if (s1.WorkingHitPercent > s2.WorkingHitPercent + 50) return -1;
            if (s2.WorkingHitPercent > s1.WorkingHitPercent + 50) return 1;
            
            // The null check stops an unset coordinator target from being matched. The
            // free-roaming branch relies on s1 != s2 alone.
            if (WorkingTargetOfParentOrCoordinatorShip != null && s1 != s2)
            {
                if (s1 == WorkingTargetOfParentOrCoordinatorShip) return -1;
                if (s2 == WorkingTargetOfParentOrCoordinatorShip) return 1;
            }
        }

        if (UnitData.Immutable.ArmorDamageStrength > 0)
        {
            if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage) return -1;
            if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage) return 1;
        }

        if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy) return -1;
        else if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy) return 1;

        // Shooters that care about low power favor a candidate with the buy queue enabled. When
        // neither candidate has it, the method returns 0 at once, and two enabled candidates also
        // end in 0.
        if (!UnitData.Immutable.DoesNotCareWhetherAPotentialTargetIsLowPower)
        {
            if (s1.IsBuyQueueEnabled)
            {
                if (!s2.isBuyQueueEnabled) return -1;
            }
            else if (s2.isBuyQueueEnabled)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        // Reached when every test tied, or when this shooter has the low-power test switched off.
        return 0;

    }
    
    /// <summary>
    /// Follows the normal cascade up to the reflection test, then ranks by engine health before the
    /// focus-fire, armor and range tests. So here the engine state outranks shots-to-kill.
    /// </summary>
    public int CompareTargetsForBestToKill_PrioritizesEngineDamage(ForegroundObject s1, ForegroundObject s2)
    {
        if (s1.UnitData.Immutable.IsGeneralLowPriorityTarget)
        {
            if (!s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
            {
                return 1;
            }
        }
        else
        {
            if (s2.UnitData.Immutable.IsGeneralLowPriorityTarget) return -1;
        }
        
        if (s1.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
        {
            if (!s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) return -1;
        }
        else if (s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
        {
            return 1;
        }
        
        // From here through the reflection test, the order matches the normal comparer, so a
        // change to one cascade usually needs the same change in the other two.
        if (UnitData.Immutable.ShotIsMelee)
        {
            if (s1.TargetedBy > s2.TargetedBy) return -1;
            if (s2.TargetedBy > s1.TargetedBy) return 1;
        }

        if (s1.ProtectingCounterAll == null && s2.ProtectingCounterAll != null) return -1;
        else if (s2.ProtectingCounterAll == null && s1.ProtectingCounterAll != null) return 1;

        if (UnitData.Immutable.ShotIsMissile)
        {
            if (s1.ProtectingDecoyMissile == null && s2.ProtectingDecoyMissile != null) return -1;
            if (s2.ProtectingDecoyMissile == null && s1.ProtectingDecoyMissile != null) return 1;
        }
        if (UnitData.Immutable.ShotIsLazer)
        {
            if (s1.ProtectingDecoyLaser == null && s2.ProtectingDecoyLaser != null) return -1;
            if (s2.ProtectingDecoyLaser == null && s1.ProtectingDecoyLaser != null) return 1;
        }
        if (!UnitData.Immutable.CanShootThroughForcefields)
        {
            if (s1.ProtectingForceField == null && s2.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || (s2.ProtectingForceField != s2 && s2.ProtectingForceField.ParentShip != s2))) return -1;
            if (s2.ProtectingForceField == null && s1.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || (s1.ProtectingForceField != s1 && s1.ProtectingForceField.ParentShip != s1))) return 1;
        }

        if (PreferredTargetType != ForegroundObjectType.INVALID)
        {
            if (s1.UnitData.Immutable.Type == PreferredTargetType && s2.UnitData.Immutable.Type != PreferredTargetType) return -1;
            if (s2.UnitData.Immutable.Type == PreferredTargetType && s1.UnitData.Immutable.Type != PreferredTargetType) return 1;
        }
        if (PreferredTargetUnitType != null)
        {
            if (s1.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s2.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType) return -1;
            if (s2.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s1.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType) return 1;
        }

        if ((s1.UnitData.Immutable.ReflectsIncomingAttacks || s2.UnitData.Immutable.ReflectsIncomingAttacks) && !UnitData.Immutable.IsImmuneToShotReflection )
        {
            if (s1.UnitData.Immutable.ReflectsIncomingAttacks && !s2.UnitData.Immutable.ReflectsIncomingAttacks) return -1;
            if (s2.UnitData.Immutable.ReflectsIncomingAttacks && !s1.UnitData.Immutable.ReflectsIncomingAttacks) return 1;
        }

        // Candidates below INFINITE_ENGINE_HEALTH beat those at or above it. Two candidates at or
        // above it tie here and move on.
        if (s1.UnitData.EngineHealth < INFINITE_ENGINE_HEALTH && s2.UnitData.EngineHealth >= INFINITE_ENGINE_HEALTH) return -1;
        else if (s2.UnitData.EngineHealth < INFINITE_ENGINE_HEALTH && s1.UnitData.EngineHealth >= INFINITE_ENGINE_HEALTH) return 1;
        
        // As long as the shots will take it down below the threshold, we will no longer care if it's engine is super ultra damaged, because we've already hit that threshold, so there is no special need to shoot the same undamaged units right away and spare other units that haven't been damaged yet
        // If we haven't hit the threshold for one and have for the other, prioritize the one we haven't hit yet
        if (s1.EngineHealthPercentageAfterShots.RawValue > UnitData.Immutable.EngineDamagePercentFloor.RawValue && s2.EngineHealthPercentageAfterShots.RawValue <= UnitData.Immutable.EngineDamagePercentFloor.RawValue) return -1;
        else if (s2.EngineHealthPercentageAfterShots.RawValue > UnitData.Immutable.EngineDamagePercentFloor.RawValue && s1.EngineHealthPercentageAfterShots.RawValue <= UnitData.Immutable.EngineDamagePercentFloor.RawValue) return 1;

        // When both candidates sit on the same side of the floor, the lower after-shot engine
        // percentage wins.
        if (s1.EngineHealthPercentageAfterShots.RawValue < s2.EngineHealthPercentageAfterShots.RawValue) return -1;
        else if (s2.EngineHealthPercentageAfterShots.RawValue < s1.EngineHealthPercentageAfterShots.RawValue) return 1;
        
        // This favors the farther candidate by more than 500, the reverse of the free-roaming
        // tie-breaker later on. 2000 against 1400 picks s1, while 2000 against 1500 ties.
        if (s1.WorkingRange - 500 > s2.WorkingRange) return -1;
        else if (s2.WorkingRange - 500 > s1.WorkingRange) return 1;

        // Focus fire is checked only after all engine tests, so shots-to-kill cannot override the
        // engine ranking.
        if (useAggressiveFocusFiringAlgorithm)
        {
            if (s1.WorkingShotsToKill.RawValue > 0 && s1.WorkingShotsToKill.RawValue + Mat.One.RawValue < s2.WorkingShotsToKill.RawValue) return -1;
            if (s2.WorkingShotsToKill.RawValue > 0 && s2.WorkingShotsToKill.RawValue + Mat.One.RawValue < s1.WorkingShotsToKill.RawValue) return 1;
        }

        if (UnitData.Immutable.ArmorDamageStrength > 0)
        {
            if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage) return -1;
            if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage) return 1;
        }

        // From here to the end, the tests match the normal comparer's tail.
        if (IsFreeRoaming)
        {
            if (!UnitData.Immutable.UsesTeleportation)
            {
                if ((!s1.UnitData.Immutable.UsesTeleportation || s1.WorkingRange <= 40000) && (s2.UnitData.Immutable.UsesTeleportation && s2.WorkingRange > 40000)) return -1;
                if ((!s2.UnitData.Immutable.UsesTeleportation || s2.WorkingRange <= 40000) && (s1.UnitData.Immutable.UsesTeleportation && s1.WorkingRange > 40000)) return 1;
            }
            
            if (s1.WorkingQuadRange < s2.WorkingRange) return -1;
            if (s2.WorkingQuadRange < s1.WorkingRange) return 1;

            if (s1.WorkingDamage > s2.WorkingDamage10X) return -1;
            if (s2.WorkingDamage > s1.WorkingDamage10X) return 1;
            
            if (s1 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2) return -1;
            if (s2 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2) return 1;
            
            // This reverses the melee test above: when not focusing, spreading fire wins, but only
            // beyond the five-unit margin.
            if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy) return -1;
            if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy) return 1;

            if (s1.UnitData.MoveSpeed > 0 && s2.UnitData.MoveSpeed <= 0) return -1;
            if (s2.UnitData.MoveSpeed > 0 && s1.UnitData.MoveSpeed <= 0) return 1;

            if (s1.WorkingRange + 500 < s2.WorkingRange) return -1;
            if (s2.WorkingRange + 500 < s1.WorkingRange) return 1;
        }
        else
        {
            // s1 wins only when its WorkingDamage exceeds s2's WorkingDamage10X.
            if (s1.WorkingDamage > s2.WorkingDamage10X) return -1;
            if (s2.WorkingDamage > s1.WorkingDamage10X) return 1;

            if (UnitData.Immutable.ShotIsBeamWeapon)
            {
                if (s1.WorkingRange > s2.WorkingRange + 500) return -1;
                if (s2.WorkingRange > s1.WorkingRange + 500) return 1;
            }

            if (s1.WorkingHitPercent > s2.WorkingHitPercent + 50) return -1;
            if (s2.WorkingHitPercent > s1.WorkingHitPercent + 50) return 1;
            
            if (WorkingTargetOfParentOrCoordinatorShip != null && s1 != s2)
            {
                if (s1 == WorkingTargetOfParentOrCoordinatorShip) return -1;
                if (s2 == WorkingTargetOfParentOrCoordinatorShip) return 1;
            }
        }

        if (UnitData.Immutable.ArmorDamageStrength > 0)
        {
            if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage) return -1;
            if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage) return 1;
        }

        // This is the second spread-of-fire check, reached for fixed shooters and for free-roaming
        // pairs that tied through the branch.
        if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy) return -1;
        else if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy) return 1;

        if (!UnitData.Immutable.DoesNotCareWhetherAPotentialTargetIsLowPower)
        {
            // Two enabled candidates fall past this block to the final 0.
            if (s1.IsBuyQueueEnabled)
            {
                if (!s2.isBuyQueueEnabled) return -1;
            }
            else if (s2.isBuyQueueEnabled)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        return 0;
    }

    /// <summary>
    /// Keeps the shared opening tests, then ranks by paralysis state and paralyzer count before
    /// focus fire, armor and the range tests. It has no grav turret test, which only the normal
    /// comparer contains.
    /// </summary>
    public int CompareTargetsForBestToKill_PrioritizesParalysisDamage(ForegroundObject s1, ForegroundObject s2)
    {
        if (s1.UnitData.Immutable.IsGeneralLowPriorityTarget)
        {
            if (!s2.UnitData.Immutable.IsGeneralLowPriorityTarget)
            {
                return 1;
            }
        }
        else
        {
            if (s2.UnitData.Immutable.IsGeneralLowPriorityTarget) return -1;
        }
        
        if (s1.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
        {
            if (!s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList) return -1;
        }
        else if (s2.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList)
        {
            return 1;
        }
        
        if (UnitData.Immutable.ShotIsMelee)
        {
            if (s1.TargetedBy > s2.TargetedBy) return -1;
            if (s2.TargetedBy > s1.TargetedBy) return 1;
        }

        if (s1.ProtectingCounterAll == null && s2.ProtectingCounterAll != null) return -1;
        else if (s2.ProtectingCounterAll == null && s1.ProtectingCounterAll != null) return 1;

        if (UnitData.Immutable.ShotIsMissile)
        {
            if (s1.ProtectingDecoyMissile == null && s2.ProtectingDecoyMissile != null) return -1;
            if (s2.ProtectingDecoyMissile == null && s1.ProtectingDecoyMissile != null) return 1;
        }
        if (UnitData.Immutable.ShotIsLazer)
        {
            if (s1.ProtectingDecoyLaser == null && s2.ProtectingDecoyLaser != null) return -1;
            if (s2.ProtectingDecoyLaser == null && s1.ProtectingDecoyLaser != null) return 1;
        }
        // The same forcefield rule as the other two comparers: a self-owned shield only counts
        // against a candidate of the same Type.
        if (!UnitData.Immutable.CanShootThroughForcefields)
        {
            if (s1.ProtectingForceField == null && s2.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || (s2.ProtectingForceField != s2 && s2.ProtectingForceField.ParentShip != s2))) return -1;
            if (s2.ProtectingForceField == null && s1.ProtectingForceField != null && (s1.UnitData.Immutable.Type == s2.UnitData.Immutable.Type || (s1.ProtectingForceField != s1 && s1.ProtectingForceField.ParentShip != s1))) return 1;
        }

        if (PreferredTargetType != ForegroundObjectType.INVALID)
        {
            if (s1.UnitData.Immutable.Type == PreferredTargetType && s2.UnitData.Immutable.Type != PreferredTargetType) return -1;
            if (s2.UnitData.Immutable.Type == PreferredTargetType && s1.UnitData.Immutable.Type != PreferredTargetType) return 1;
        }
        if (PreferredTargetUnitType != null)
        {
            if (s1.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s2.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType) return -1;
            if (s2.UnitData.Immutable.ShipType == PreferredTargetUnitType.Immutable.ShipType && s1.UnitData.Immutable.ShipType != PreferredTargetUnitType.Immutable.ShipType) return 1;
        }

        if ((s1.UnitData.Immutable.ReflectsIncomingAttacks || s2.UnitData.Immutable.ReflectsIncomingAttacks) && !UnitData.Immutable.IsImmuneToShotReflection )
        {
            if (s1.UnitData.Immutable.ReflectsIncomingAttacks && !s2.UnitData.Immutable.ReflectsIncomingAttacks) return -1;
            if (s2.UnitData.Immutable.ReflectsIncomingAttacks && !s1.UnitData.Immutable.ReflectsIncomingAttacks) return 1;
        }

        // A candidate wins when it has supply, is not immune to paralysis and has ParalysisSeconds
        // below OLD_TARGET_LIST_THRESHOLD_IN_SECONDS, while the other candidate fails at least one
        // of these. Two candidates that both pass or both fail tie here.
        if (s1.HasSupply && !s1.UnitData.Immutable.IsImmuneToParalysisAttacks && s1.ParalysisSeconds < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS && (!s2.HasSupply || s2.UnitData.Immutable.IsImmuneToParalysisAttacks || s2.ParalysisSeconds >= OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)) return -1;
        else if (s2.HasSupply && !s2.UnitData.Immutable.IsImmuneToParalysisAttacks && s2.ParalysisSeconds < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS && (!s1.HasSupply || s1.UnitData.Immutable.IsImmuneToParalysisAttacks || s1.ParalysisSeconds >= OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)) return 1;

        // The candidate already targeted by more paralyzers wins, with no margin, which gathers
        // paralyzers on one target.
        if (s1.TargetedByParalyzers > s2.TargetedByParalyzers) return -1;
        else if (s2.TargetedByParalyzers > s1.TargetedByParalyzers) return 1;
        
        // This runs after the paralysis tests, so two candidates can reach it only when they tie
        // on paralysis state and paralyzer count.
        if (useAggressiveFocusFiringAlgorithm)
        {
            if (s1.WorkingShotsToKill.RawValue > 0 && s1.WorkingShotsToKill.RawValue + Mat.One.RawValue < s2.WorkingShotsToKill.RawValue) return -1;
            if (s2.WorkingShotsToKill.RawValue > 0 && s2.WorkingShotsToKill.RawValue + Mat.One.RawValue < s1.WorkingShotsToKill.RawValue) return 1;
        }
        
        if (UnitData.Immutable.ArmorDamageStrength > 0)
        {
            if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage) return -1;
            if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage) return 1;
        }

        // The free-roaming and fixed branches below are the same as in the normal comparer.
        if (IsFreeRoaming)
        {
            if (!UnitData.Immutable.UsesTeleportation)
            {
                if ((!s1.UnitData.Immutable.UsesTeleportation || s1.WorkingRange <= 40000) && (s2.UnitData.Immutable.UsesTeleportation && s2.WorkingRange > 40000)) return -1;
                if ((!s2.UnitData.Immutable.UsesTeleportation || s2.WorkingRange <= 40000) && (s1.UnitData.Immutable.UsesTeleportation && s1.WorkingRange > 40000)) return 1;
            }

            // A nearer candidate by this mixed-range test decides before damage or movement are
            // looked at.
            if (s1.WorkingQuadRange < s2.WorkingRange) return -1;
            if (s2.WorkingQuadRange < s1.WorkingRange) return 1;

            if (s1.WorkingDamage > s2.WorkingDamage10X) return -1;
            if (s2.WorkingDamage > s1.WorkingDamage10X) return 1;
            
            if (s1 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2) return -1;
            if (s2 == WorkingTargetOfParentOrCoordinatorShip && s1 != s2) return 1;
            
            if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy) return -1;
            if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy) return 1;

            if (s1.UnitData.MoveSpeed > 0 && s2.UnitData.MoveSpeed <= 0) return -1;
            if (s2.UnitData.MoveSpeed > 0 && s1.UnitData.MoveSpeed <= 0) return 1;

            if (s1.WorkingRange + 500 < s2.WorkingRange) return -1;
            if (s2.WorkingRange + 500 < s1.WorkingRange) return 1;
        }
        else
        {
            if (s1.WorkingDamage > s2.WorkingDamage10X) return -1;
            if (s2.WorkingDamage > s1.WorkingDamage10X) return 1;

            if (UnitData.Immutable.ShotIsBeamWeapon)
            {
                if (s1.WorkingRange > s2.WorkingRange + 500) return -1;
                if (s2.WorkingRange > s1.WorkingRange + 500) return 1;
            }

            // Hit chance must lead by more than 50 to decide.
            if (s1.WorkingHitPercent > s2.WorkingHitPercent + 50) return -1;
            if (s2.WorkingHitPercent > s1.WorkingHitPercent + 50) return 1;
            
            if (WorkingTargetOfParentOrCoordinatorShip != null && s1 != s2)
            {
                if (s1 == WorkingTargetOfParentOrCoordinatorShip) return -1;
                if (s2 == WorkingTargetOfParentOrCoordinatorShip) return 1;
            }
        }

        // Pairs the branch left tied are ranked again by remaining armor for armor-damaging
        // shooters.
        if (UnitData.Immutable.ArmorDamageStrength > 0)
        {
            if (s1.UnitData.ArmorRating - s1.ArmorDamage < s2.UnitData.ArmorRating - s2.ArmorDamage) return -1;
            if (s2.UnitData.ArmorRating - s2.ArmorDamage < s1.UnitData.ArmorRating - s1.ArmorDamage) return 1;
        }

        if (!useAggressiveFocusFiringAlgorithm && s1.TargetedBy + 5 < s2.TargetedBy) return -1;
        else if (!useAggressiveFocusFiringAlgorithm && s2.TargetedBy + 5 < s1.TargetedBy) return 1;

        // The buy-queue test ends the cascade. With it switched off, every pair still tied returns
        // 0.
        if (!UnitData.Immutable.DoesNotCareWhetherAPotentialTargetIsLowPower)
        {
            if (s1.IsBuyQueueEnabled)
            {
                if (!s2.isBuyQueueEnabled) return -1;
            }
            else if (s2.isBuyQueueEnabled)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        // Reached when all tests tie or when the low-power test is off.
        return 0;
    }
}
