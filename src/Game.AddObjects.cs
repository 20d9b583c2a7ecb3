/*
 * Creates, checks, registers and removes the game's foreground units, and creates and releases
 * other objects. The long AddFgObject overload runs a chain of placement checks. Each rejection
 * returns null with an out FailureReason and may play a buzz for the local player. If every check
 * passes, it builds the object, links modules to a parent ship and sets its starting state. It
 * then hands the object to the short overload, which registers it globally, with its player and in
 * per-type counts. RemoveFgObject undoes those registrations and cleans the object up.
 * AddModulesForDefaultConfiguation asks for default modules through game commands.
 */
using System;
using System.Collections.Generic;

using System.IO;



public partial class Game
{
    #region eventhandling
    /// <summary>
    /// The checks run in a fixed order: removed planet, number reuse, expansion, command station
    /// and gate rules, harvester snapping, module attachment, buying rules, then caps and disabled
    /// types. Several of them rewrite X, Y or SkipCollisionDetection, and later steps read those
    /// values. Only a path that passes every check builds the object.
    /// </summary>
    public ForegroundObject AddFgObject(int FGObjectNumber,

  int X,
  int Y,
  Planet Planet,
  ForegroundObjectType Type,
  int PlayerNumber,
  bool OffsetFromPlanetAreaCenter,
  bool IsPlayerBuying,

  bool PlaySound,
  bool ScheduleCollisionDetection,
  bool SkipCollisionDetection,
  bool IgnoreCaps,
  bool IgnoreDisabled,
  ActionStatus AStatus,
  ForegroundObject OverrideParentShipForModule,
  int OverrideSlotIndexForModule,
  bool CancelIfCollides,
  bool IsPartOfGiftingOperation,
  bool IsParasiteReclaim,
  bool SuppressOnDeathBuildStalling,
  List<ForegroundObject> IgnoreCollisionsWith,
  out AddFGObjectFailureReason FailureReason)
    {
        // Holds the result of the latest collision query in the exo-shield or built-on checks. It
        // is read after construction, as the object to guard or the object to consume.
        ForegroundObject firstObjectToCollideWith = null;

        // A value of -1 means no parent ship. The module link is made only when both this and
        // parentShip have been set, by either the override path or the nearest-ship search.
        int parentShipSlotIndex = -1;
		  ForegroundObject parentShip = null;

        // A removed planet is rejected before any other check or side effect.
        if (Planet.IsRemovedFromGame)
        {
            FailureReason = AddFGObjectFailureReason.PlanetRemovedFromGame;
            return null;
        }

        {
            // A negative number skips this uniqueness test. The registration overload also skips
            // it, so such an object is built but never entered in globalFgObjectsInternal.
            if (FGObjectNumber >= 0)
            {
                if (globalFgObjectsInternal.ContainsKey(FGObjectNumber))
                {
                    FailureReason = AddFGObjectFailureReason.FGObjectNumberAlreadyInUse;
                    return null;
                }
            }
        }
        
        // The expansion gate is skipped while exporting the unit relative chart, and also for
        // types with no database entry.
        if (!IsExportingUnitRelativeChart && DatabaseContent.UnitTypes[(int)Type] != null)
        {
            switch (DatabaseContent.UnitTypes[(int)Type].Immutable.AssociatedExpansion)
            {
                case Expansion.None:
                    break;
                // This enum value is rejected with no check against the enabled list.
                case Expansion.Length:
                    // The buzz plays only when the request belongs to the player this process
                    // shows the UI for and PlaySound is set. The same test comes before every buzz
                    // below.
                    if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound) this.PlaySound("Buzz", SoundType.Interface);
                    FailureReason = AddFGObjectFailureReason.RequiresDisabledExpansion;
                    return null;
                default:
                    // EnabledExpansions is indexed by the expansion's enum value, so a type whose
                    // expansion is switched off is refused.
                    if (!this.Options.EnabledExpansions[(int)DatabaseContent.UnitTypes[(int)Type].Immutable.AssociatedExpansion])
                    {
                        if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound) this.PlaySound("Buzz", SoundType.Interface);
                        FailureReason = AddFGObjectFailureReason.RequiresDisabledExpansion;
                        return null;
                    }
                    break;
            }
        }

		  // A negative PlayerNumber gives a null player.
		  Player player = (PlayerNumber >= 0) ? players[PlayerNumber] : null;
        // The buying checks apply only to a non-AI player who is buying. AI purchases and spawns
        // with IsPlayerBuying false skip the whole block below.
        bool useBuyingRules = IsPlayerBuying && player != null && player.Type != PlayerType.AI;
        
        // The command station and gate rules here run whether or not the unit is being bought.
        if (player.UnitTypes[(int)Type] != null)
        {
            ForegroundUnitType unitDataType = player.UnitTypes[(int)Type];
            if (unitDataType.Immutable.ShipType == ShipType.Command_Station)
            {
                Player p;

                //clean up remains of command stations if they can prevent rebuilding
                for (int i = 0; i < Instance.players.Length; i++)
                {
                    // AI players are skipped, so only remains owned by non-AI players on this
                    // planet are cleared.
                    p = Instance.players[i];
                    if (p.Type == PlayerType.AI) continue;
                    List<ForegroundObject> unitList = Planet.PlayerUnits[p.Number].MyRemains;

                    for (int u = 0; u < unitList.Count; u++)
                    {
                        ForegroundObject remains = unitList[u];
                        // Remains are cleared only if they rebuild into a type that stalls
                        // construction on human command stations for a positive number of seconds.
                        // All other remains are left alone.
                        if (remains.UnitData.Immutable.RebuildsInto == ForegroundObjectType.None) continue;
                        ForegroundUnitType unitType = p.UnitTypes[(int)remains.UnitData.Immutable.RebuildsInto];
                        if (unitType.Immutable.OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds <= 0) continue;
                        
                        // Health is set to zero before Die is called, so the remains are killed
                        // outright.
                        remains.SetHealth(0, false, false, false, null);
                        remains.Die(DeathCause.CommandStationRemainsBeingRebuilt, null);
                    }
                }

                if (Planet.OrbitalCommandStation != null)
                {
                    // An existing station is replaced only when the requester owns it or this is a
                    // gift, and never when it is the home station. In any other case placement
                    // fails.
                    if ((Planet.OrbitalCommandStation.UnitData.PlayerNumber == PlayerNumber || IsPartOfGiftingOperation) && Planet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome)
                    {
                        // The death cause depends on the flags in this order: gifting first, then
                        // suppressed build stalling, then a replacement with a stall.
                        if (IsPartOfGiftingOperation)
                            Planet.OrbitalCommandStation.Die(DeathCause.CommandStationBeingGifted, null);
                        else if (SuppressOnDeathBuildStalling)
                            Planet.OrbitalCommandStation.Die(DeathCause.CommandStationBeingReplaced_WithoutStall, null);
                        else
                            Planet.OrbitalCommandStation.Die(DeathCause.CommandStationBeingReplaced_WithStall, null);
                        // Clearing the reference lets the buying-rule check on
                        // OrbitalCommandStation further down pass for this replacement.
                        Planet.OrbitalCommandStation = null;
                    }
                    else
                    {
                        FailureReason = AddFGObjectFailureReason.TriedToPlaceCommandStationWhenOneAlreadyPresent;
                        return null;
                    }
                }
            }
            else if (unitDataType.Immutable.ShipType == ShipType.Gate && unitDataType.Immutable.Type != ForegroundObjectType.WarpRelay && !unitDataType.Immutable.IsHumanWarpGate)
            {
                // During setup, at game second 0, a planet may take any number of these gates.
                // After that, a gate already in FgWarpGatesWave blocks another. Warp relays and
                // human warp gates are exempt through the condition above.
                if (Instance.GameSecond > 0 && Planet.FgWarpGatesWave.Count > 0)
                {
                    FailureReason = AddFGObjectFailureReason.NotAllowedToPlaceAdditionalWarpGateAfterGameStart;
                    return null;
                }
            }
        }

        switch (Type)
        {
            // Only the three harvester tiers have a case here, and for them the snapping applies
            // only under buying rules.
            case ForegroundObjectType.MetalHarvester:
            case ForegroundObjectType.MetalHarvesterII:
            case ForegroundObjectType.MetalHarvesterIII:
                
                if (!IsExportingUnitRelativeChart && useBuyingRules)
                {
                    if (Planet.ControllingPlayer != PlayerNumber)
                    {
                        FailureReason = AddFGObjectFailureReason.CannotPlaceWhenNotControllingPlayer;
                        return null;
                    }

                    // This point is built from X and Y before the snap below overwrites them.
                    ZenmevelPoint cursorPoint = ZenmevelPoint.Create(X, Y);

                    OtherObject nearestCapsule = null;
                    // The loop finds the nearest capsule whose center has no harvester on it. Each
                    // capsule's distance is stored in its WorkingDistance. Example: A free at 100,
                    // B taken at 50, C free at 80. A is chosen, B is skipped because it is taken,
                    // then C replaces A. With equal distances the later free capsule wins, because
                    // the comparison is strict.
                    foreach (OtherObject capsule in Planet.FgEnergyCapsules)
                    {
                        capsule.MobileData.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast(capsule.LocationCenter, cursorPoint, -1);
                        if (nearestCapsule != null && nearestCapsule.MobileData.WorkingDistance < capsule.MobileData.WorkingDistance) continue;
                        if (!Configuration.ObjectInListHasCenterAtLocation(capsule.LocationCenter, Planet.FgMetalHarvesters))
                            nearestCapsule = capsule;
                    }
                    // Every capsule is taken, or the planet has none.
                    if (nearestCapsule == null)
                    {
                        FailureReason = AddFGObjectFailureReason.NoNearbyEnergyCapsule;
                        return null;
                    }
                
                    SkipCollisionDetection = true; // if we did the above check, then they are supposed to be able to place it over a capsule.
                    // The harvester moves onto the capsule's exact center, so the capsule-distance
                    // checks further down measure from that point.
                    X = nearestCapsule.LocationCenter.X;
                    Y = nearestCapsule.LocationCenter.Y;
                }

          break;
        }

        // Modules must attach to a ship slot. If no slot can be found, placement fails.
        if (player != null && player.UnitTypes[(int)Type] != null && player.UnitTypes[(int)Type].Immutable.ShipType == ShipType.ShipModule)
        {
            // An override is used only when its slot index lies within the parent's attachment
            // points; otherwise placement falls back to searching for the nearest ship.
            if (OverrideParentShipForModule != null && OverrideSlotIndexForModule >= 0 && OverrideSlotIndexForModule < OverrideParentShipForModule.UnitData.Immutable.ShipAttachmentPoints.Length)
            {
                SkipCollisionDetection = true;
                // The slot offset is added to the incoming X and Y, and the unit skips collision
                // so it stays on the slot.
                X += OverrideParentShipForModule.UnitData.Immutable.ShipAttachmentPoints[OverrideSlotIndexForModule].XOffset;
                Y += OverrideParentShipForModule.UnitData.Immutable.ShipAttachmentPoints[OverrideSlotIndexForModule].YOffset;
                // The slot records the module type most recently assigned to it.
                OverrideParentShipForModule.LastModuleTypeToAttachmentPointMappings[OverrideSlotIndexForModule] = Type;
                parentShip = OverrideParentShipForModule;
                parentShipSlotIndex = OverrideSlotIndexForModule;
            }
            else
            {
                // In this branch X and Y are read as the cursor position.
                ZenmevelPoint cursorPoint = ZenmevelPoint.Create(X, Y);

                int distance;
                int lowestDistance = -1;
                ForegroundObject nearestShip = null;
                int slotIndex = -1;

                // Units with no attachment points, or with no slot able to mount Type, are
                // ignored.
                foreach (ForegroundObject ship in Planet.FgPlayerUnits)
                {
                    if (ship.UnitData.Immutable.ShipAttachmentPoints == null) continue;
                    // Returns -1 when no attachment point can mount Type. Otherwise it gives the
                    // slot index that is kept if this ship turns out to be the nearest.
                    int currentSlotPriority = ship.GetIndexOfLowestPriorityAttachmentPointCapableOfMounting(Type);
                    if (currentSlotPriority == -1) continue;

                    // Get distance to cursor
                    distance = Mat.ApproxDistanceBetweenPointsFast(cursorPoint, ship.LocationCenter, -1);

                    // The comparison is strict, so when two ships are equally near, the first one
                    // found keeps the module.
                    if (lowestDistance == -1 || distance < lowestDistance)
                    {
                            // We have a new nearest ship!
                            nearestShip = ship;
                            lowestDistance = distance;
                            slotIndex = currentSlotPriority;
                    }
                }

                // Can't attach if we didn't find a ship or if we're too far away
                if (lowestDistance != -1 && lowestDistance < 50)
                {
                    SkipCollisionDetection = true;
                    // The offset is added to the cursor coordinates, as in the override path.
                    X += nearestShip.UnitData.Immutable.ShipAttachmentPoints[slotIndex].XOffset;
                    Y += nearestShip.UnitData.Immutable.ShipAttachmentPoints[slotIndex].YOffset;
                    nearestShip.LastModuleTypeToAttachmentPointMappings[slotIndex] = Type;
                    parentShip = nearestShip;
                    parentShipSlotIndex = slotIndex;
                }
                else
                {

                    if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound) 
                        this.PlaySound("Buzz", SoundType.Interface);
                    FailureReason = AddFGObjectFailureReason.NoParentShipForModule;
                    return null;
                }
            }
        }

        if (useBuyingRules)
        {
            // A missing unit type fails only here. Outside buying rules the later checks simply
            // skip a null entry.
            if (player.UnitTypes[(int)Type] == null)
            {
                FailureReason = AddFGObjectFailureReason.UnitDataWasNull;
                return null;
            }
            ForegroundUnitType unitDataType = player.UnitTypes[(int)Type];


            if (unitDataType.Immutable.ShipType == ShipType.Command_Station)
            {
                if (Planet == null)
                {
                    FailureReason = AddFGObjectFailureReason.TriedToPlaceCommandStationOnNonPlanet;
                    return null;
                }
                else
                {
                    // After a replacement the station was cleared above, so this fires only when
                    // the earlier rule kept the existing station.
                    if (Planet.OrbitalCommandStation != null)
                    {
                        if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound) this.PlaySound("Buzz", SoundType.Interface);
                        FailureReason = AddFGObjectFailureReason.TriedToPlaceCommandStationWhenOneAlreadyPresent;
                        return null;
                    }
                }
            }

            // Energy and ship cap are checked only for ActionStatus.Normal.
            if (AStatus == ActionStatus.Normal)
            {
                // The request fails when EnergyUse is positive and above the net energy less the
                // buffer. It also fails when the ship cap is on and none is left. Example:
                // EnergyUse 500 against 400 available fails, while EnergyUse 0 always passes the
                // energy part.
                if (!(unitDataType.EnergyUse <= player.GetNetEnergyMinusBuffer() || unitDataType.EnergyUse <= 0) || (unitDataType.GetShipCapRemaining(Planet) <= 0 && Instance.Options.UseShipCap))
                {
                    if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                    {
                        this.PlaySound("Buzz", SoundType.Interface);
                    }
                    FailureReason = AddFGObjectFailureReason.InsufficientEnergyOrShipCap;
                    return null;
                }
            }

            // Direct-placement rules. The whole collision group below is skipped when an earlier
            // step set SkipCollisionDetection, such as harvester snapping or module attachment.
            if (unitDataType.Immutable.BuiltViaDirectPlacement)
            {
                ZenmevelPoint cursorPoint = ZenmevelPoint.Create(X, Y);

                if (!SkipCollisionDetection)
                {
                    if (CancelIfCollides)
                    {
                        // IgnoreCollisionsWith lets the caller exclude given units from this
                        // overlap test.
                        firstObjectToCollideWith = Configuration.ObjectCollidesWithList(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.FgPlayerUnits, true, PlayerNumber, unitDataType.Immutable.Type, unitDataType.Immutable.CollisionPriority, false, IgnoreCollisionsWith);
                        if (firstObjectToCollideWith != null)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.CollisionWithExistingUnit;
                            return null;
                        }
                    }

                    if (unitDataType.Immutable.Type == ForegroundObjectType.MetalHarvester
                         || unitDataType.Immutable.Type == ForegroundObjectType.MetalHarvesterII
                         || unitDataType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII)
                    {
                        // Harvesters need the planet's controller to be on their team. This is
                        // looser than the controller-only rule in the snap step above.
                        if (!Player.AreSameTeam(Planet.ControllingPlayer, PlayerNumber))
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.CannotPlaceWhenNotOnSameTeamAsController;
                            return null;
                        }

                        // There can be no more harvesters than energy capsules. Example: 3
                        // capsules and 3 harvesters rejects a fourth.
                        if (Planet.FgMetalHarvesters.Count >= Planet.FgEnergyCapsules.Count)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.TriedToPlaceMoreHarvestersThanResourceSpots;
                            return null;
                        }
                    }

                    if (!unitDataType.Immutable.ShouldNeverBeConsideredForCollisionChecks)
                    {
                        // The allowed radius shrinks by twice the unit's radius. Example:
                        // LoneUnitRadius2X of 400 gives 58600.
                        int maxPlacementDistanceFromCenter = 59000 - unitDataType.Immutable.LoneUnitRadius2X;
                        if (Mat.ApproxDistanceBetweenPointsFast(cursorPoint, ZenmevelPoint.Create(0, 0), maxPlacementDistanceFromCenter) > maxPlacementDistanceFromCenter)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.TooFarFromPlanetCenter;
                            return null;
                        }
                    }

                    if (unitDataType.Immutable.ExoShieldShipType != ShipType.None)
                    {
                        // An exo shield must overlap one of its owner's units of the shielded ship
                        // type. The match is kept and guarded after construction.
                        firstObjectToCollideWith = Configuration.ObjectCollidesWithSpecificShipTypeOfMineFromList(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.FgPlayerUnits, unitDataType.Immutable.ExoShieldShipType, PlayerNumber, true);
                        if (firstObjectToCollideWith == null)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.AnExoShieldWithNothingToProtect;
                            return null;
                        }
                        // A unit that already has guarding objects cannot take a second shield.
                        if (firstObjectToCollideWith.GuardingObjects != null && firstObjectToCollideWith.GuardingObjects.Count > 0)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound) this.PlaySound("Buzz", SoundType.Interface);
                            FailureReason = AddFGObjectFailureReason.AnExoShieldTryingToProtectSomethingThatAlreadyHasAnExoShield;
                            return null;
                        }
                    }

                    if (unitDataType.Immutable.MustBeBuiltOnAndConsumes != ForegroundObjectType.None)
                    {
                        // The first overlapping unit must be exactly the required type. It is
                        // marked for removal after construction, and the new object takes its
                        // place.
                        firstObjectToCollideWith = Configuration.ObjectCollidesWithList(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.FgPlayerUnits, true, PlayerNumber, unitDataType.Immutable.Type, unitDataType.Immutable.CollisionPriority, false, null);
                        if (firstObjectToCollideWith == null || firstObjectToCollideWith.UnitData.Immutable.Type != unitDataType.Immutable.MustBeBuiltOnAndConsumes)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound) this.PlaySound("Buzz", SoundType.Interface);
                            FailureReason = AddFGObjectFailureReason.CouldNotFindThingMustBeBuiltOn;
                            return null;
                        }
                    }


                    if (Configuration.DoesObjectCollidesWithList(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.FgWormholes, 120, false))
                    {
                        if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                        {
                            this.PlaySound("Buzz", SoundType.Interface);
                        }
                        FailureReason = AddFGObjectFailureReason.CollidedWithWormhole;
                        return null;
                    }
                }

                // HarvesterExoShield is exempt from both capsule proximity rules below.
                if (unitDataType.Immutable.Type != ForegroundObjectType.HarvesterExoShield)
                {
                    OtherObject nearestCapsule = null;

                    if (unitDataType.Immutable.Type == ForegroundObjectType.MetalHarvester
                         || unitDataType.Immutable.Type == ForegroundObjectType.MetalHarvesterII
                         || unitDataType.Immutable.Type == ForegroundObjectType.MetalHarvesterIII)
                    {
                        // A harvester must overlap a capsule. It must also be clear of command
                        // posts, and the matched capsule must not already hold a harvester at its
                        // center.
                        nearestCapsule = Configuration.ObjectCollidesWithListClosest(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.FgEnergyCapsules, 600);
                        if (nearestCapsule == null)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.TriedToPlaceHarvesterTooFarFromResourceSpot;
                            return null;
                        }
                        if (Configuration.ObjectCollidesWithList(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.CommandPosts, 600, false) != null)
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.TriedToPlaceHarvesterTooCloseToGuardPost;
                            return null;
                        }

                        if (Configuration.ObjectInListHasCenterAtLocation(nearestCapsule.LocationCenter, Planet.FgMetalHarvesters))
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.TriedToPlaceHarvesterOnAlreadyHarvestedSpot;
                            return null;
                        }
                    }
                    else
                    {
                        // Any other unit type must keep off energy capsules.
                        if (Configuration.DoesObjectCollidesWithList(cursorPoint, unitDataType.Immutable.LoneUnitRadius, Planet.FgEnergyCapsules, 60, false))
                        {
                            if (PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                            {
                                this.PlaySound("Buzz", SoundType.Interface);
                            }
                            FailureReason = AddFGObjectFailureReason.TriedToPlaceNonHarvesterTooCloseToResourceSpot;
                            return null;
                        }
                    }
                }
            }

            // Only types flagged EffectsLostBuiltAndScore add build score and log a built-ship
            // stat.
            if (unitDataType.Immutable.EffectsLostBuiltAndScore)
            {
                player.Score += unitDataType.Immutable.BuildScore;
                player.Stats.LogBuiltShip(Type);
            }
        }
        else if (player != null && player.UnitTypes[(int)Type] != null)
        {
            ForegroundUnitType unitDataType = player.UnitTypes[(int)Type];
            if (unitDataType.Immutable.EffectsLostBuiltAndScore)
                player.Score += unitDataType.Immutable.BuildScore;
        }

        // The cap and disabled-type checks apply to non-AI players whether or not they are buying.
        // IgnoreCaps and IgnoreDisabled turn them off one by one.
        if (player != null && player.Type != PlayerType.AI && !IsExportingUnitRelativeChart)
        {
            if (player.UnitTypes[(int)Type] != null)
            {
                ForegroundUnitType unitDataType = players[PlayerNumber].UnitTypes[(int)Type];
                // IsParasiteReclaim is passed negated as the second argument of
                // GetShipCapRemaining.
                if (!IgnoreCaps && unitDataType.GetShipCapRemaining(Planet, !IsParasiteReclaim) <= 0 && Options.UseShipCap)
                {
                    FailureReason = AddFGObjectFailureReason.InsufficientShipCap;
                    return null;
                }
                if (!IgnoreDisabled)
                {
                    // Types at Boss level or above skip both disabled and locked checks.
                    if (unitDataType.Immutable.ShipLevel < ShipLevel.Boss)
                    {
                        if (DatabaseContent.IsTriangleOrBonusShipTypeDisabled(unitDataType.Immutable.ShipType, unitDataType.Immutable.IsMercenaryShip, false))
                        {
                            FailureReason = AddFGObjectFailureReason.DisabledShipType;
                            return null;
                        }

                        // A bonus ship type is refused unless the player can use it. Mercenary
                        // ships are exempt.
                        if (DatabaseContent.BonusShipTypeDictionary[(int)unitDataType.Immutable.ShipType] && !player.GetCanUseBonusType(unitDataType.Immutable.ShipType) && !unitDataType.Immutable.IsMercenaryShip)
                        {
                            FailureReason = AddFGObjectFailureReason.LockedShipType;
                            return null;
                        }
                    }
                }
            }
        }

        if (OffsetFromPlanetAreaCenter)
        {
            X = X;
            Y = Y;
        }

        ForegroundObject obj = new ForegroundObject(FGObjectNumber, X, Y, PlayerNumber, Type, AStatus, true, null);

        // A type that can never be a non-minor faction is moved from Normal to MinorFaction
        // status.
        if (obj.UnitData.Immutable.MinorFactionStance != MinorFactionStance.NeverAMinorFaction && obj.ActionStatus == ActionStatus.Normal && obj.UnitData.Immutable.CannotBeNonMinorFaction)
            obj.ActionStatus = ActionStatus.MinorFaction;

        if (parentShip != null && parentShipSlotIndex != -1)
        {
            {
                // The link goes both ways, with the slot on the parent and ParentShip on the
                // module.
                parentShip.Modules[parentShipSlotIndex] = obj;
                obj.ParentShip = parentShip;
            }
        }

        if (IsPlayerBuying)
        {
            // A directly placed purchase builds itself from zero stored resources. Other purchases
            // fade in from zero unless all their processing is skipped.
            if (obj.UnitData.Immutable.BuiltViaDirectPlacement)
            {
                obj.IsSelfBuilding = true;
                obj.SetStoredBuildResources(Mat.Zero, false);
                if (obj.UnitData.PlayerNumber == Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) && PlaySound)
                    this.PlaySound("ShipPlacement", SoundType.Interface);
            }
            else if (!obj.UnitData.Immutable.IsAllProcessingSkipped)
                obj.FadeInAmount = FInt.ZERO;
        }

        // The planet is set first, and the location is then rewritten from the possibly adjusted X
        // and Y.
        obj.SetCurrentPlanet(Planet, true, true);
        obj.LocationCenter = ZenmevelPoint.Create(X, Y);
        // If the adjusted point is the one Mat treats as empty, Mat.DefaultNonEmptyPoint is used
        // instead.
        if (Mat.IsPointEmpty(obj.LocationCenter)) obj.LocationCenter = Mat.DefaultNonEmptyPoint;
        // Remains settle in place. Objects whose processing is all skipped clear
        // ScheduleCollisionDetection, which makes them run collision detection immediately below
        // unless they are skipped.
        if (obj.UnitData.Immutable.ShipType == ShipType.Remains)
            SkipCollisionDetection = true;
        else if (obj.UnitData.Immutable.IsAllProcessingSkipped)
            ScheduleCollisionDetection = false;

        if (obj.UnitData.Immutable.ExoShieldShipType != ShipType.None)
        {
            // firstObjectToCollideWith is the shielded unit found in the exo-shield check. The
            // collision skip is then reversed.
            obj.SetGuardingObject(firstObjectToCollideWith, true);
            SkipCollisionDetection = false; //we have to calculate collision detection to center ourselves with the mining ship we're exo shielding
        }
        // This step comes after the exo-shield step, so a type with both properties ends with
        // collision skipped.
        if (obj.UnitData.Immutable.MustBeBuiltOnAndConsumes != ForegroundObjectType.None)
        {
            if (firstObjectToCollideWith != null)
            {
                // The consumed unit is only marked ToBeRemoved here, and the new object moves to
                // its center.
                firstObjectToCollideWith.ToBeRemoved = true;
                obj.LocationCenter = firstObjectToCollideWith.LocationCenter;
            }
            SkipCollisionDetection = true;
        }

        if (SkipCollisionDetection)
        {
            obj.IsSettledAtLocation = true;
        }
        else
        {
            // When ScheduleCollisionDetection is true, no collision pass runs in this method.
            if (!ScheduleCollisionDetection)
                obj.RunCollisionDetection(useBuyingRules, true, obj.UnitData.Player.Type != PlayerType.AI, IgnoreCollisionsWith);
        }

        obj.IsAIRefreshNeededNonSim = true;

        // Only AI-owned units of this type start as planetary roamers.
        if (obj.UnitData.Immutable.BeginsAsPlanetaryRoamer && player.Type == PlayerType.AI)
            obj.AIBehaviorType = AIBehaviorType.PlantaryRoamer;

        // Default module layouts are requested for AI-owned units, or for units not in Normal
        // status, whose type defines difficulty mappings.
        if (obj.CurrentPlanet != null && (obj.UnitData.Player.Type == PlayerType.AI || obj.ActionStatus != ActionStatus.Normal) && obj.UnitData.Immutable.DifficultyLevelToDefaultConfigurationListMappings != null)
        {
            AddModulesForDefaultConfiguation(obj);
        }

        // A new force-field unit takes the latest LastDamagedGameSecond of any allied force field
        // whose current radius reaches its center. Example: a field of radius 300 at distance 250,
        // last damaged at second 40, raises 0 to 40.
        if (obj.UnitData.Immutable.MaxForceFieldRadius > 0 && obj.CurrentRollup != null)
        {
            ZenmevelPoint center = obj.LocationCenter;
            ForegroundObject offShip;
            for (int i = 0; i < obj.CurrentRollup.AlliedForceFields.Count; i++)
            {
                offShip = obj.CurrentRollup.AlliedForceFields[i];
                if (Mat.ApproxDistanceBetweenPointsFast(center, offShip.LocationCenter, offShip.CurrentForceFieldRadius) > offShip.CurrentForceFieldRadius) continue;
                if (obj.LastDamagedGameSecond < offShip.LastDamagedGameSecond)
                    obj.LastDamagedGameSecond = offShip.LastDamagedGameSecond;
            }
        }

        if (obj.UnitData.Immutable.StartsInFRD)
        {
            // Free-roaming units start with their focal point at their own location.
            obj.SetIsFreeRoaming(true);
            obj.FocalPoint = obj.LocationCenter;
        }
        if (obj.UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo > 0 && obj.UnitData.Immutable.ShouldSetOnCreation_MovementCausesAbilityRechargeCounterToBeSetTo)
            obj.AbilityRechargeSeconds = obj.UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo;

      
        FailureReason = AddFGObjectFailureReason.None;
        
        // The out reason is set to None before registration, which returns the same object.
        return AddFgObject(obj);
    }

    /// <summary>
    /// Registers an already built object. Objects with a negative number are returned unregistered.
    /// Otherwise the dictionary entry is written with no duplicate check, so uniqueness relies on
    /// the other overload's test.
    /// </summary>
    public ForegroundObject AddFgObject(ForegroundObject obj)
    {
        if (obj.FGObjectNumber >= 0)
        {
            this.globalFgObjectsInternal[obj.FGObjectNumber] = obj;
            GlobalShipCount++;
            players[obj.UnitData.PlayerNumber].AddShip(obj);
            if (obj.UnitData.Immutable.IsRelatedToFallenSpireSpecialLogic)
                SpecialLogic_FallenSpire.Instance.PerformPostCreateLogicForObject(obj);
            // Counts are kept only for flagged types. A type's first object adds an entry of 1,
            // and later objects increment it.
            if (obj.UnitData.Immutable.ShouldBeTrackedInGalaxyWideCountsByType)
            {
                if (galaxyWideUnitTypeCountsForSpecialTypesOnly.GetHasKey(obj.UnitData.Immutable.Type))
                {
                    galaxyWideUnitTypeCountsForSpecialTypesOnly.SetItemForKey(obj.UnitData.Immutable.Type, galaxyWideUnitTypeCountsForSpecialTypesOnly.GetItemForKey(obj.UnitData.Immutable.Type) + 1);
                }
                else
                {
                    galaxyWideUnitTypeCountsForSpecialTypesOnly.AddPair(obj.UnitData.Immutable.Type, 1);
                }
            }
        }
        return obj;
    }//AddFgObject

    /// <summary>
    /// Picks the highest mapping key that is above zero and no higher than the owner's AI
    /// difficulty. Example: keys 2, 5 and 8 with difficulty 6 give 5. If no key qualifies, the
    /// value stays zero and is used only if zero is itself a key.
    /// </summary>
    public void AddModulesForDefaultConfiguation(ForegroundObject obj)
	{
		FInt highestApplicableDifficulty = Mat.Zero;
		foreach (FInt difficulty in obj.UnitData.Immutable.DifficultyLevelToDefaultConfigurationListMappings.Keys)
			if (difficulty > highestApplicableDifficulty && difficulty <= obj.UnitData.Player.AIDifficulty)
				highestApplicableDifficulty = difficulty;

		if (obj.UnitData.Immutable.DifficultyLevelToDefaultConfigurationListMappings.ContainsKey(highestApplicableDifficulty))
		{
         int[] validSlots = obj.UnitData.Immutable.DifficultyLevelToDefaultConfigurationListMappings[highestApplicableDifficulty];
			// The template is drawn at random from GameRandomSim. The draw happens on every
			// process, because it comes before the host test below.
			int slot = validSlots[Instance.GameRandomSim.Next(0, validSlots.Length)];

			ModularShipTemplate template = ModularShipTemplate.GetModuleTemplateObjectFromTemplateIndex(obj.UnitData, slot);
			// A null template adds no modules.
			if (template != null)
			{
            for(int i = 0; i < template.ModuleTypes.Length; i++)
            {
               ForegroundObjectType item = template.ModuleTypes[i];
                    if (item != ForegroundObjectType.None)
						{
							// Only the host issues the commands. Each non-empty template slot
							// becomes one AIReplaceModule command for slot index i, and nothing is
							// attached directly here.
							if (Instance.IsGameHostNonSim)
							{
								GameCommand newCommand = GameCommand.Create(GameCommandType.AIReplaceModule, true);
								newCommand.Fill(-1, obj.FGObjectNumber, i, 0, (int)item);
								Instance.RequestGameCommand(newCommand);
							}
						}
               }
			}
		}
	}//AddModulesForDefaultConfiguation

    /// <summary>
    /// Undoes the registration made by AddFgObject and then tears the object down. A null or
    /// already removed object is ignored.
    /// </summary>
    public void RemoveFgObject(ForegroundObject obj
            , bool TriggerEvents
        )
    {
        if (obj == null || obj.HasBeenRemoved) return;
        if (obj.FGObjectNumber >= 0)
        {
            // An unregistered number returns before any counter, AI queue or cleanup step runs.
            if (!globalFgObjectsInternal.ContainsKey(obj.FGObjectNumber))
                return; //if we aren't there, cancel out to prevent crash
            globalFgObjectsInternal.Remove(obj.FGObjectNumber);
            // The AI loop is told by queued command, so it learns of the removal after this call
            // rather than during it.
            AILoop.Instance.QueueAICommand(AICommand.Create(AICommandType.RemoveUnit, obj.FGObjectNumber));
            GlobalShipCount--;
            players[obj.UnitData.PlayerNumber].RemoveShip(obj);
            if (obj.UnitData.Immutable.IsRelatedToFallenSpireSpecialLogic)
                SpecialLogic_FallenSpire.Instance.PerformPreRemovalLogicForObject(obj);
            if (obj.UnitData.Immutable.ShouldBeTrackedInGalaxyWideCountsByType)
            {
                // The count is decremented only when the type already has an entry. No entry is
                // ever created here.
                if (galaxyWideUnitTypeCountsForSpecialTypesOnly.GetHasKey(obj.UnitData.Immutable.Type))
                {
                    galaxyWideUnitTypeCountsForSpecialTypesOnly.SetItemForKey(obj.UnitData.Immutable.Type, galaxyWideUnitTypeCountsForSpecialTypesOnly.GetItemForKey(obj.UnitData.Immutable.Type) - 1);
                }
            }
        }

        // Health goes to zero and removal cleanup runs, with events only if TriggerEvents is set.
        // References to the heap are cleared last. Objects with a negative number still pass
        // through all three steps.
        obj.SetHealth(0, false, false, false, null);
        obj.RemovalEventCleanup(TriggerEvents);
        obj.ClearAllReferencesToTheHeap(true);
    }//RemoveFgObject

    /// <summary>
    /// Only constructs the object. Nothing is registered in this method.
    /// </summary>
    public OtherObject AddOtherObject(int CenterX, int CenterY, Planet Planet, ForegroundObjectType Type)
    {
        return new OtherObject(CenterX, CenterY, Planet, Type);
    }

    /// <summary>
    /// Null or already removed objects are ignored. Otherwise cleanup runs and the object is handed
    /// to DatabaseContent.ReplaceReusableObject.
    /// </summary>
    public void RemoveOtherObject(OtherObject obj)
    {
        if (obj == null || obj.HasBeenRemoved) return;
        obj.RemovalEventCleanup();
        DatabaseContent.ReplaceReusableObject(obj);
    }
    #endregion
}
