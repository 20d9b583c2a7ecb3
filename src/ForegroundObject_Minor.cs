/*
 * Advances one unit by one simulation frame. Once per game second it ticks its timers, paralysis,
 * armor and engine recovery, attrition, the repair or digestion of the ships it carries, and its
 * regen. It then runs commands, applies gravity speed caps, handles fading out through a wormhole
 * and arriving on the next planet, rotation and beam sweeping, and, on full recalculation frames,
 * target chasing, transport, tractor, assist and swallow logic. Finally it steps the position
 * toward DestinationPoint with acceleration, teleporting and mine contact.
 * FullRecalculateSkipCount, LastMovedX/Y and lastPerSecondRecalculations carry state between
 * frames so most frames reuse the previous movement step. Paralysis, self-building, wormhole
 * transit, planet nuking and auto-scrapping end the frame early.
 */
using System;
using System.Collections.Generic;

public partial class ForegroundObject
{
  //This function serves to move normal player units
  public void MovePlayerUnit(bool RecalculateFull, bool RecalcualteMiddling)
  {
    // Advanced teleporters with pending commands force a full recalculation on every frame.
    // Setting the skip counter to 100 also makes the movement step below recompute its vector
    // instead of reusing LastMovedX/Y. Their paralysis is cleared too, so the paralysis returns
    // further down never stop them while they have orders.
    if (this.UnitData.Immutable.UsesAdvancedTeleportation &&
        this.CurrentCommands != null &&
        this.CurrentCommands.Count > 0)
    {
      RecalculateFull = true;
      FullRecalculateSkipCount = 100;
      if (this.UnitData.Immutable.UsesAdvancedTeleportation)
        this.ParalysisSeconds = 0;
    }

    //if we haven't recalculated in a good long while, then this really should recalculate
    if (this.FullRecalculateSkipCount >= 100)
      RecalculateFull = true;

    // Melee and suicide-explosion units that have a target are forced the same way, so their chase
    // course follows the target's current position on every frame rather than a cached step.
    if ((this.UnitData.Immutable.ShotIsMelee || this.UnitData.Immutable.ExplosionsEqualsDeath) &&
        this.ObjectToKill != null)
    {
      RecalculateFull = true;
      this.FullRecalculateSkipCount = 100;
    }

    //everything in the first if fires 1 time a second
    bool eachSecond = false;
    // The block runs on the first frame whose GameSecond is greater than the stored one. Storing
    // the new value at once means it runs a single time per game second, however many frames fall
    // in that second. eachSecond records that it ran, so regen below can tell a per-second frame
    // from an ordinary one.
    if (lastPerSecondRecalculations < Game.Instance.GameSecond)
    {
      lastPerSecondRecalculations = Game.Instance.GameSecond;
      #region per second recalculations
      if (this.HeldByTractorBeam != null &&
          this.HeldByTractorBeam.UnitData.Immutable.TractorBeamsDoParalysisDamage &&
          !this.UnitData.Immutable.IsImmuneToParalysisAttacks &&
          !this.IsSelfBuilding)
      {
        #region Caught In Tractor Beam
        // The net gain is +2 here and -1 in the paralysis block just below in the same second, so
        // a unit held by a paralysing beam gains one paralysis second per game second, up to the
        // cap of 180.
        this.ParalysisSeconds += 2;
        if (this.ParalysisSeconds > 180)
          this.ParalysisSeconds = 180;
        #endregion
      }

      // Returning here skips the rest of the per-second work (recharges, attrition, regen) and all
      // movement for this frame. On the other frames of the second, the paralysis check after
      // regen does the same. The force field is turned off while paralysed, and the fade-in keeps
      // advancing so a paralysed unit still becomes fully visible.
      if (this.ParalysisSeconds > 0)
      {//if we have paralysis
        #region Paralysis
        this.ParalysisSeconds--;
        this.SetIsForceFieldOn(false);
        if (this.FadeInAmount < 255)
        {
          this.FadeInAmount += Game.Instance.Options.Performance.FadeInSpeedPerFrame;
          if (this.FadeInAmount > 255)
            this.FadeInAmount = 255;
        }
        return;
        #endregion
      }

      // Attack recharge only counts down for units whose buy queue is enabled, for AI units and
      // for minor-faction units. Any other unit keeps its remaining recharge until one of those
      // conditions holds.
      if (this.AttackRechargeSeconds > 0 &&
          (this.IsBuyQueueEnabled || this.UnitData.Player.Type == PlayerType.AI || this.ActionStatus == ActionStatus.MinorFaction))
        #region AttackRechargeRecalc
        this.AttackRechargeSeconds--;
      #endregion AttackRechargeRecalc

      if (this.AbilityRechargeSeconds > 0)
        #region AbilityRechargeRecalc
        this.AbilityRechargeSeconds--;
      #endregion AbilityRechargeRecalc

      if (this.CloakingRechargeSeconds > 0)
        #region CloakingRechargeRecalc
        this.CloakingRechargeSeconds--;
      #endregion

      if (this.CloakingNoneSeconds > 0)
        #region CloakingNoneSecondsRecalc
        this.CloakingNoneSeconds--;
      #endregion

      // Armor damage heals by ArmorDamageHealedPerSecond and is floored at 0. For example, 25
      // damage healing at 10 a second goes 15, then 5, then 0 over three seconds.
      if (this.ArmorDamage > 0)
      { //if we have armor damage, recalc it
        #region ArmorDamageRecalc
        this.ArmorDamage -= this.UnitData.ArmorDamageHealedPerSecond;
        if (this.ArmorDamage < 0)
          this.ArmorDamage = 0;
        #endregion ArmorDamageRecalc
      }

      // Swallowers that do not draw power from their prey digest it. Each carried ship that is
      // still alive loses GetsEatenPerSecond each second through SetHealth with the swallow flag
      // set and this unit as the source.
      if (this.UnitData.Immutable.SwallowsEnemyShips &&
          !this.UnitData.Immutable.DrawsPowerFromSwallowedEnemyShips)
      {
        #region Attrition of swallowed ships
        if (this.TransportObjects != null)
        {
          ForegroundObject tOF;//targetObjectForeground;
          for (int i = 0; i < this.TransportObjects.Count; i++)
          {
            tOF = this.TransportObjects[i];
            if (tOF.Health > 0)
            {
              if (tOF.UnitData.Immutable.CanUseNeinzulRegenerator &&
                  tOF.UnitData.RegenPerSecond10X < 0)
                //if the ship(s) can use the regenerator, then it will heal up
                tOF.SetHealth(tOF.Health + tOF.UnitData.RegenPerSecond10X, false, false, false, null);
              //call to SetHealth with the IsSwallowAttrition will handle some special stuff
              tOF.SetHealth(tOF.Health - tOF.UnitData.GetsEatenPerSecond, true, false, false, this);
            }
            // A digested ship at zero health has its swallow-related type counts updated and is
            // detached from this unit. It is placed on this unit's planet before Die is called, so
            // it dies as a free object on that planet with this unit credited.
            if (tOF.Health <= 0)
            {
              tOF.CheckForSwallowingRelatedUnitTypeCountUpdates(null);
              tOF.TransportingObject = null;
              tOF.SetCurrentPlanet(this.CurrentPlanet, true, true);
              tOF.Die(DeathCause.SpireMawAttrition, this);
            }
          }
        }
        #endregion
      }

      #region Neinzul regenerator and supply ship repair
      switch (this.UnitData.Immutable.Type)
      {
        // The chamber only works while enabled and supplied. Eligible ships have a negative
        // RegenPerSecond10X, so subtracting it raises health: -50 gives +50 a second. A ship
        // already at max health is unloaded and set free roaming with its focal point at its
        // destination.
        case ForegroundObjectType.NeinzulRegenerationChamber:
          #region Neinzul regenerator
          if (this.TransportObjects != null &&
              this.IsBuyQueueEnabled &&
              this.HasSupply)
          {
            ForegroundObject tOF;//targetObjectForeground;
            for (int i = 0; i < this.TransportObjects.Count; i++)
            {
              tOF = this.TransportObjects[i];
              if (tOF.UnitData.Immutable.CanUseNeinzulRegenerator &&
                  tOF.UnitData.RegenPerSecond10X < 0)
              {
                //if the ship(s) can use the regenerator, then it will heal up
                if (tOF.Health < tOF.UnitData.MaxHealth)
                  tOF.SetHealth(tOF.Health - tOF.UnitData.RegenPerSecond10X, false, false, false, null);
                else
                {
                  if (this.UnloadObjectFromRegeneratingTransport(tOF, false))
                  {
                    tOF.SetIsFreeRoaming(true);
                    tOF.IsAttackMoving = false;
                    tOF.FocalPoint = tOF.DestinationPoint;
                    // Steps back one index after a successful unload, so the next entry is not
                    // skipped if the unload took this one out of TransportObjects.
                    i--;
                  }
                }
              }
            }
          }
          #endregion
          break;
        // The transport ship repairs any damaged passenger while enabled and supplied.
        // Regenerator-capable ships heal at their RegenPerSecond10X rate, and others heal by
        // MaxHealth >> 7, a 1/128 share: 12800 max health heals 100 a second. Unlike the chamber,
        // it never unloads anyone.
        case ForegroundObjectType.TransportShipII:
          #region Transport Ship repair
          if (this.TransportObjects != null &&
              this.IsBuyQueueEnabled &&
              this.HasSupply)
          {
            ForegroundObject tOF;//targetObjectForeground;
            for (int i = 0; i < this.TransportObjects.Count; i++)
            {
              tOF = this.TransportObjects[i];
              if (tOF.Health < tOF.UnitData.MaxHealth)
              {
                if (tOF.UnitData.Immutable.CanUseNeinzulRegenerator &&
                    tOF.UnitData.RegenPerSecond10X < 0)
                  //if the ship(s) can use the regenerator, then it will heal up
                  tOF.SetHealth(tOF.Health - tOF.UnitData.RegenPerSecond10X, false, false, false, null);
                else
                  tOF.SetHealth(tOF.Health + (tOF.UnitData.MaxHealth >> 7), false, false, false, null);
              }
            }
          }
          #endregion
          break;
        // Guardian carriers repair passengers with the same two rates but need neither power nor
        // supply. When the carrier is part of a coherent fleet, fully healed passengers are
        // released. Dangerous ships from a threat-fleet carrier are enlisted into the threat fleet
        // unless they already belong to it, and everything else goes free roaming.
        case ForegroundObjectType.AIGuardianCarrier:
        case ForegroundObjectType.AIGuardianCarrierII:
        case ForegroundObjectType.AIGuardianCarrierIII:
        case ForegroundObjectType.AIGuardianCarrierIV:
        case ForegroundObjectType.AIGuardianCarrierV:
          #region Carrier repair
          if (this.TransportObjects != null)
          {
            ForegroundObject tOF;//targetObjectForeground;
            for (int i = 0; i < this.TransportObjects.Count; i++)
            {
              tOF = this.TransportObjects[i];
              if (tOF.Health < tOF.UnitData.MaxHealth)
              {
                if (tOF.UnitData.Immutable.CanUseNeinzulRegenerator &&
                    tOF.UnitData.RegenPerSecond10X < 0)
                {
                  //if the ship(s) can use the regenerator, then it will heal up
                  tOF.SetHealth(tOF.Health - tOF.UnitData.RegenPerSecond10X, false, false, false, null);
                }
                else
                {
                  tOF.SetHealth(tOF.Health + (tOF.UnitData.MaxHealth >> 7), false, false, false, null);
                }
              }
              //If the Carrier part of a coherent fleet...
              // And the ship inside it is fully healed and ready for duty...
              if (this.AIBehaviorType.GetIsPartOfCoherentFleet() &&
                  tOF.Health >= tOF.UnitData.MaxHealth)
              {
                if (this.UnloadObjectFromRegeneratingTransport(tOF, false))
                {
                  if (this.AIBehaviorType == AIBehaviorType.ThreatFleet &&
                      tOF.UnitData.Immutable.IsDangerousShip)
                  {
                    if (tOF.AIBehaviorType != AIBehaviorType.ThreatFleet)
                      ThreatFleetLogic.Instance.EnlistUnit(tOF);
                  }
                  else
                  {
                    tOF.SetIsFreeRoaming(true);
                    tOF.IsAttackMoving = false;
                    tOF.FocalPoint = tOF.DestinationPoint;
                  }
                  // Steps back after a successful unload, so the entry that may now sit at this
                  // index is still visited.
                  i--;
                }
              }
            }
          }
          #endregion
          break;
        default:
          //no op
          break;
      }
      #endregion

      //first is the main health recalculations
      eachSecond = true;

      // Engine damage recovers by EngineHealth >> 8, a 1/256 share, with a minimum of 1 whenever
      // EngineHealth is positive: 1000 recovers 3 a second, and 100 recovers 1. Recovery waits
      // until more than 6 seconds (non-AI) or 30 seconds (AI) have passed since
      // LastDamagedGameSecond.
      if (this.EngineDamage > 0)
      {
        #region Engine Damage Reduction
        //Have the engine heal a little bit, so that ships will return to full speed eventually
        int toHeal = this.UnitData.EngineHealth >> 8;
        if (toHeal <= 0 && this.UnitData.EngineHealth > 0)
          //make sure any kind of ship always has at least a little bit of engine damage recovery
          toHeal = 1;
        if (toHeal > 0)
        {
          if (this.LastDamagedGameSecond + (this.UnitData.Player.Type != PlayerType.AI ? 6 : 30) < Game.Instance.GameSecond)
            this.EngineDamage -= toHeal;
        }
        #endregion
      }

      // Each enemy attrition emitter in the planet rollup whose buy queue is enabled deals its
      // AttritionDamagePerSecond once a second, with the emitter as the source. Skipped are units
      // immune to attrition, AI units that give AI progression on death, and minor-faction units
      // whose stance is ally to all.
      if (this.CurrentRollup.EnemyAttritionEmitters.Count > 0 &&
          !this.UnitData.Immutable.ImmuneToAttrition &&
          (this.UnitData.Player.Type != PlayerType.AI ||
           (this.UnitData.Immutable.PositiveAIProgressionOnDeath <= 0 &&
            this.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly <= 0)) &&
          (this.ActionStatus != ActionStatus.MinorFaction || this.UnitData.Immutable.MinorFactionStance != MinorFactionStance.AllyToAll))
      {
        #region Attrition Check
        ForegroundObject obj = null;
        //ATTRITION!
        for (int i = 0; i < this.CurrentRollup.EnemyAttritionEmitters.Count; i++)
        {
          obj = this.CurrentRollup.EnemyAttritionEmitters[i];
          if (obj.UnitData.Immutable.AttritionDamagePerSecond > 0 &&
              //don't inflict bonus damage when not powered
              obj.IsBuyQueueEnabled)
          {
            this.SetHealth(this.Health - obj.UnitData.Immutable.AttritionDamagePerSecond, true, true, false, obj);
          }
        }
        #endregion
      }

      // A SelfAttritionIfNotNearThisType of 0 turns this off. Otherwise the unit loses
      // SelfAttritionHealthAmount each second while the rollup counts no preventer of that type.
      // Player-allied minor-faction units are exempt on planets whose command station is not
      // AI-owned.
      if ((int)this.UnitData.Immutable.SelfAttritionIfNotNearThisType != 0)
      {
        bool allowAttrition = true;
        if (this.UnitData.Immutable.MinorFactionStance == MinorFactionStance.PlayerAlly &&
            //if the units is friendly ot minor factions
            this.CurrentPlanet != null &&
            this.CurrentPlanet.OrbitalCommandStation != null &&
            //and we are on player interior
            this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
        {
          //then don't let us die from attrition
          allowAttrition = false;
        }

        if (allowAttrition)
        {
          if (this.CurrentRollup.GetNumberOfSelfAttritionPreventersOfType(this.UnitData.Immutable.SelfAttritionIfNotNearThisType) == 0)
          {
            this.SetHealth(this.Health - this.UnitData.Immutable.SelfAttritionHealthAmount, false, false, false, null);
          }
        }
      }

      if (this.UnitData.Immutable.InvisibilityCloakTimer > 0)
      {
        // Units with a cloak timer reset their fail count on planets controlled by their own team,
        // and add one per second on any other planet.
        if (Player.AreSameTeam(this.CurrentPlanet.ControllingPlayer, this.UnitData.PlayerNumber))
          this.InvisibilityCloakFailCount = 0;
        else
          this.InvisibilityCloakFailCount++;
      }
    }//End per second recalculates

    // Regen runs once a second alongside the block above, or on every frame for types flagged to
    // regen per frame. In the per-frame case the negative amount is scaled below by the frame's
    // share of a second. Self-building units are excluded.
    if (eachSecond || this.UnitData.Immutable.RegenHappensPerFrameInsteadOfPerSecond)
    {
      if (this.UnitData.RegenPerSecond != 0 && !this.IsSelfBuilding)
      {
        bool doRegen = true;
        // Mark-restricted regen only applies to ships below level 5 on AI-held planets whose
        // original tech level is above the ship's level. A level 2 ship on a tech 3 world regens,
        // and a level 3 ship there does not.
        if (this.UnitData.Immutable.RegenOnlyHappensOnHigherMarkAIWorlds)
        {
          doRegen = false;
          if (this.UnitData.Immutable.ShipLevel < 5 &&
              this.CurrentPlanet != null &&
              this.CurrentPlanet.OrbitalCommandStation != null &&
              this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
            doRegen = this.CurrentPlanet.AIOriginalTechLevel > this.UnitData.Immutable.ShipLevel;
        }

        // This is evaluated after the mark test, so when both flags are set this one decides the
        // result: regen happens only where a command station stands that is not AI-owned.
        if (this.UnitData.Immutable.RegenOnlyHappensOnHumanWorlds)
        {
          doRegen = false;
          if (this.CurrentPlanet != null &&
              this.CurrentPlanet.OrbitalCommandStation != null &&
              this.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
            doRegen = true;
        }

        if (doRegen)
        {
          if (this.UnitData.RegenPerSecond > 0)
          {
            #region Positive regen - healing
            // Positive regen can be made to require a planet controlled by the unit's team with
            // supply. It also waits for the same 6 or 30 second no-damage window as engine
            // recovery, and it is skipped once health has reached MaxHealth.
            if (!this.UnitData.Immutable.RequiresFriendlyPlanetWithSupplyToRegen ||
                (this.CurrentPlanet != null &&
                 this.CurrentRollup != null &&
                 Player.AreSameTeam(this.UnitData.PlayerNumber, this.CurrentPlanet.ControllingPlayer) &&
                 this.CurrentRollup.PlanetHasSupply))
            {
              if (this.Health < this.UnitData.MaxHealth &&
                  this.LastDamagedGameSecond + (this.UnitData.Player.Type != PlayerType.AI ? 6 : 30) < Game.Instance.GameSecond)
                this.SetHealth(this.Health + this.UnitData.RegenPerSecond, false, false, false, null);
            }
            #endregion
          }
          else
            #region requires supply
            if (this.IsBuyQueueEnabled ||
                !this.UnitData.Immutable.SelfAttritionOnlyHappensWhenNotInLowPower)
          {//if we have supply, lose supply regening
            // A negative RegenPerSecond is a steady loss. It applies when the buy queue is
            // enabled, or when the type does not restrict the loss to powered units.
            // LastDamagedGameSecond is saved before SetHealth and written back afterward, so this
            // self-inflicted loss leaves the damage timer as it was.
            int SelfAttritionSecond = this.LastDamagedGameSecond;

            int loss = this.UnitData.RegenPerSecond;

            // The loss accelerates to eight times the base while any tractor beam holds objects
            // (-5 becomes -40). Otherwise it accelerates to sixteen times the base while a beam
            // weapon point is set (-80).
            if (this.UnitData.Immutable.SelfAttritionAcceleratesWhenTractorsOrBeamsAreActive)
            {
              if (this.TractorBeamObjects != null &&
                  this.TractorBeamObjects.Count > 0)
                loss = -(((-this.UnitData.RegenPerSecond) << 3));
              else if (this.BeamWeaponPoint.X != 0 && this.BeamWeaponPoint.Y != 0)
                loss = -(((-this.UnitData.RegenPerSecond) << 4));
            }

            // Per-frame loss is the per-second amount times PercentOfSecondPerFrame. Any result
            // above -1 is forced to -1, so a small loss never vanishes at high frame rates.
            if (this.UnitData.Immutable.RegenHappensPerFrameInsteadOfPerSecond)
            {
              loss = ((FInt)loss * Game.Instance.Options.Performance.PercentOfSecondPerFrame).IntValue;
              if (loss > -1)
                loss = -1;
            }
            this.SetHealth(this.Health + loss, false, false, false, null);
            this.LastDamagedGameSecond = SelfAttritionSecond;
            // At 1 health or less the golem is pinned at 1 instead of dying from its own drain,
            // and every other type dies with the negative-regen cause.
            if (this.Health <= 1)
            {
              //special case for the golem, because it's the boss and he has special rules
              if (this.UnitData.Immutable.ShipType == ShipType.Golem)
              {
                this.SetHealth(1, false, false, false, null);
              }
              else
              {
                this.Die(DeathCause.MovePlayerUnit_NegativeRegen, null);
              }
            }
          }
          #endregion
        }
      }
    }
    #endregion recalculations

    // This catches paralysis on every frame, including frames where the per-second block did not
    // run or where paralysis was gained inside it after its own early-return check.
    if (this.ParalysisSeconds > 0)
      //if we're paralysed, then we can't explode, move, use commands, or keep going
      //so just return
      return;

    // IsInAssistanceRange is cleared so a self-building unit never counts as standing at an assist
    // target while it skips all movement.
    if (this.IsSelfBuilding)
    {
      //if we are a building planet structure, then we are doing the planet defense logic instead of the movement logic
      //so we are going to skip all the rest of the movement stuff, and simply skip past
      this.IsInAssistanceRange = false;
      return;
    }

    //do all the movement related and targeting related commands
    this.CheckExecCommands();

    // justSpedUp is set only when gravity lowers EffectiveMoveSpeed this frame. It forces the
    // movement vector to be recomputed below, so a cached step taken at the old speed is not
    // reused.
    bool justSpedUp = false;
    if (this.CurrentPlanet != null &&
        this.CurrentRollup != null &&
        !this.UnitData.Immutable.ImmuneToGravity &&
        this.EffectiveMoveSpeed > 0 &&
        this.IsMoving)
    {//If we're on a planet and destination set, then handle gravity effects
      #region gravity slowdown effects
      // Gravity drills on the planet start the cap at 8 times the dilution factor. Otherwise the
      // cap starts at 0, which here means no cap has been found yet.
      if (this.CurrentPlanet.FgGravityDrills.Count > 0)
        this.LastSpeedCapFromGravity = 8 * ForegroundUnitTypeImmutable.RebalanceFactor_GravityDilutionFactor;
      else
        this.LastSpeedCapFromGravity = 0;

      // Redundancy is recalculated first, so IsFunctionRedundant is current before the loop reads
      // it.
      this.CurrentRollup.RecalculateEnemyGravityRedundancy();
      bool gravJammersPresent = this.CurrentPlanet != null && this.CurrentPlanet.FgAIGravityJammers.Count > 0;

      // Finds the lowest GravitationalBeamMaxSpeed among enemy gravity emitters that are
      // non-redundant, enabled, unparalysed, supplied, not self-building and within their beam
      // range of this unit. Once a cap exists, an emitter whose max speed is not below it leaves
      // the cap unchanged.
      for (int g = 0; g < this.CurrentRollup.EnemyGravitations.Count; g++)
      {
        ForegroundObject gravitation = this.CurrentRollup.EnemyGravitations[g];
        if (gravitation.IsFunctionRedundant)
          continue;
        #region continue conditions
        if (!gravitation.IsBuyQueueEnabled ||
            gravitation.ParalysisSeconds > 0 ||
            !gravitation.HasSupply)
          continue;

        if (gravJammersPresent && !gravitation.GetIsOnPlayersTeam(8))
          continue;

        if (gravitation.UnitData.Immutable.GravitationalBeamRange <
             Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, gravitation.LocationCenter, gravitation.UnitData.Immutable.GravitationalBeamRange))
          continue;

        if (!(!gravitation.IsSelfBuilding && gravitation.IsBuyQueueEnabled) ||
            !gravitation.HasSupply)
          continue;
        #endregion
        if (gravitation.UnitData.Immutable.GravitationalBeamMaxSpeed >= this.LastSpeedCapFromGravity &&
             this.LastSpeedCapFromGravity > 0) continue;
        this.LastSpeedCapFromGravity = gravitation.UnitData.Immutable.GravitationalBeamMaxSpeed;
      }

      // The cap only lowers speed, never raises it. Ships coordinated by another ship keep their
      // speed, because the coordinator sets their pace.
      if (this.LastSpeedCapFromGravity > 0 && this.LastSpeedCapFromGravity < this.EffectiveMoveSpeed)
      {
        if (this.CoordinatingShip == null)
        {
          this.EffectiveMoveSpeed = this.LastSpeedCapFromGravity;
          justSpedUp = true;
        }
      }
      #endregion
    }
    else
      justSpedUp = false;

    bool wasFadeOutCancel = false;
    // This branch always returns after saving the two group move speeds and writing them back at
    // the end, so wormhole handling cannot change the group's pace.
    if (this.IsFadingOut || this.FadingOutToWormhole != null)
    {
      int oldHSpeed = this.SlowestNonBoostableGroupMoveSpeed;
      int oldUnitSpeed = this.SlowestBoostableGroupMoveSpeed;

      this.FadeInAmount -= Game.Instance.Options.Performance.FadeInSpeedPerFrame;
      // Advanced teleporters finish the fade at once and stay fully visible. Other units finish
      // when FadeInAmount drops to 0 and arrive invisible, then fade back in on later frames.
      if (this.FadeInAmount <= 0 || this.UnitData.Immutable.UsesAdvancedTeleportation)
      {
        if (this.UnitData.Immutable.UsesAdvancedTeleportation)
          this.FadeInAmount = 255;
        else
          this.FadeInAmount = 0;
        this.IsFadingOut = false;
        IsAIRefreshNeededNonSim = true;
        if (this.FadingOutToWormhole != null)
        {
          // The departure planet is captured before SetCurrentPlanet changes it, because
          // trade-ship diversion, the exit wormhole lookup and the second EMP all need it
          // afterward.
          Planet oldPlanet = this.FadingOutToWormhole.CurrentPlanet;

          //then we're literally going through the wormhole now, and should jump to the destination
          this.ClearDestination(true);
          this.ParalysisSeconds = 0;
          this.LastPerPlanetTimerStarted = 0;


          // The departure sound plays only when the local view shows the planet being left, using
          // the team or enemy variant based on the local player.
          if (this.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim)
          {
            bool isOnPlayerTeam = Player.AreSameTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor),
                                                     this.UnitData.PlayerNumber);
            if (this.GetShouldPlayWormholeTransitionSound(isOnPlayerTeam))
            {
              if (isOnPlayerTeam)
                Game.Instance.PlaySound("WarpIn", SoundType.ShipSounds);
              else
                Game.Instance.PlaySound("WarpInEnemy", SoundType.ShipSounds);
            }
          }
          bool wasFreeRoam = this.IsFreeRoaming;
          bool wasAttackMoving = this.IsAttackMoving;
          // The endpoint is read through FadingOutToWormhole, so that field is cleared only after
          // the planet change.
          this.SetCurrentPlanet(this.FadingOutToWormhole.MobileData.WormholeData.WormholeEndpoint, true, true);
          this.FadingOutToWormhole = null;

          // An arrival on a planet without supply costs MaxHealth times the hop rate. For example,
          // 10000 max health at 0.1 loses 1000, which can kill the unit outright.
          if (this.UnitData.Immutable.AttritionRatePerWormholeHopToPlanetOutOfSupply != Mat.Zero &&
              this.CurrentRollup != null &&
              !this.CurrentRollup.PlanetHasSupply)
          {
            this.SetHealth(this.Health - ((FInt)this.UnitData.MaxHealth * this.UnitData.Immutable.AttritionRatePerWormholeHopToPlanetOutOfSupply).ToInt(),
                           false, false, false, null);
            if (this.Health <= 0)
              this.Die(DeathCause.WormholeHopAttrition, null);
          }

          IsAIRefreshNeededNonSim = true;

          //Handle Zenith Trade Ship diversion
          if (oldPlanet != this.CurrentPlanet)
          {
            switch (this.UnitData.Immutable.Type)
            {
              case ForegroundObjectType.ZenithTradeShip:
                #region Zenith Trade Ship
                // A trade ship leaving an AI world may send the AI a resource-dump buy. Next(0,
                // 1000) returns 0 to 999, so the roll of 20 or less succeeds 21 times in 1000. The
                // subtype is picked uniformly, and only the host issues the command, so the buy
                // enters the game-command stream once.
                if (oldPlanet.OrbitalCommandStation != null &&
                    oldPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
                {
                  ZenmevelPoint loc = oldPlanet.OrbitalCommandStation.LocationCenter;

                  Buy buyToGetBackInTheQueueWith = oldPlanet.OrbitalCommandStation.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.ZenithResourceDump];
                  //if the player owning the starbase has this buy category, and it has at least one entry in the buy
                  if (buyToGetBackInTheQueueWith.SubTypes.Count > 0 &&
                      //then roll 20 in a thousand
                      Game.Instance.GameRandomSim.Next(0, 1000) <= 20)
                  {
                    ForegroundObjectType ftToBuy = buyToGetBackInTheQueueWith.SubTypes[Game.Instance.GameRandomSim.Next(0, buyToGetBackInTheQueueWith.SubTypes.Count)];

                    if (Game.Instance.IsGameHostNonSim)
                    {
                      GameCommand com = GameCommand.Create(GameCommandType.AIBuyShip, false);
                      com.Fill(-1,
                               (int)ftToBuy,
                               oldPlanet.OrbitalCommandStation.UnitData.PlayerNumber,
                               oldPlanet.PlanetNumber,
                               loc.X, loc.Y,
                               -34);
                      Game.Instance.RequestGameCommand(com);
                    }
                  }
                }
                break;
                #endregion
              default:
                //no op
                break;
            }
          }

          // The arrival sound is checked after the planet change, so it plays for viewers of the
          // destination planet.
          if (this.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim)
          {
            bool isOnPlayerTeam = Player.AreSameTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor),
                                                     this.UnitData.PlayerNumber);
            if (this.GetShouldPlayWormholeTransitionSound(isOnPlayerTeam))
            {
              if (isOnPlayerTeam)
                Game.Instance.PlaySound("WarpOut", SoundType.ShipSounds);
              else
                Game.Instance.PlaySound("WarpOutEnemy", SoundType.ShipSounds);
            }
          }

          // The unit emerges at the new planet's wormhole that leads back to the planet it left,
          // or at the origin if there is no such wormhole.
          OtherObject destinationWarp = this.GetWormholeToPlanet(oldPlanet);
          if (destinationWarp != null)
            this.LocationCenter = destinationWarp.LocationCenter;
          else
            this.LocationCenter = ZenmevelPoint.Create(0, 0);

          // Objects held in this unit's tractor beams jump to the same point, so they stay with it
          // across the hop.
          if (this.TractorBeamObjects != null &&
              this.TractorBeamObjects.Count > 0)
          {
            ForegroundObject beamObjectForground;
            for (int m = 0; m < this.TractorBeamObjects.Count; m++)
            {
              beamObjectForground = this.TractorBeamObjects[m];
              beamObjectForground.LocationCenter = this.LocationCenter;
            }
          }

          //should the emergence of this ship create an EMP burst?
          if (this.UnitData.Immutable.EMPSecondsOnWormholeEmergeOrEntranceEnemyOnly > 0)
          {
            // The arrival planet is always pulsed, and the departure planet is pulsed too when it
            // is a different planet.
            this.CurrentPlanet.HitPlanetWithEMP(this, this.UnitData.Immutable.EMPSecondsOnWormholeEmergeOrEntranceEnemyOnly, true, false);
            if (oldPlanet != null &&
                oldPlanet != this.CurrentPlanet)
              //and the old planet too
              oldPlanet.HitPlanetWithEMP(this, this.UnitData.Immutable.EMPSecondsOnWormholeEmergeOrEntranceEnemyOnly, true, false);
          }

          // A nuke-carrying unit destroys an intact arrival planet whose command station is on
          // another team. Two clickable local messages move the view to that planet and to this
          // unit's arrival point, captured in locals for the delegates. The frame ends immediately
          // after the planet is destroyed.
          if (this.UnitData.Immutable.NukePlanetOnWormholeEmergeEnemyOnly &&
              !this.CurrentPlanet.IsDestroyed &&
              this.CurrentPlanet.OrbitalCommandStation != null &&
              //don't nuke protector AI worlds
              !this.GetIsOnPlayersTeam(this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber))
          {
            String str = this.UnitData.Player.Name + " " + this.UnitData.Immutable.TypeName + " " + Language.Current.GetValue("DetonatedOn") + " " + this.CurrentPlanet.Name;
            int planetNumberForDelegate = this.CurrentPlanet.PlanetNumber;
            ZenmevelPoint zoomPointForDelegate = this.LocationCenter;
            TextLine mesg = new TextLine("", str, FontType.ChatText, ColorMath.LightRed);
            mesg.ClickDelegate =
              delegate
              {
                Game.Instance.GoToPlanet(planetNumberForDelegate, zoomPointForDelegate.X, zoomPointForDelegate.Y);
              };
            ZenmevelGUIManager.Instance.AddLocalMessage(mesg);

            str = Language.Current.GetValue("NuclearTrainDynamicEntry");
            mesg = new TextLine("", str, FontType.ChatText, ColorMath.LightRed);
            mesg.ClickDelegate =
              delegate
              {
                Game.Instance.GoToPlanet(planetNumberForDelegate, zoomPointForDelegate.X, zoomPointForDelegate.Y);
              };
            ZenmevelGUIManager.Instance.AddLocalMessage(mesg);
            this.CurrentPlanet.DestroyPlanet(true, true, true, true, true);
            return;
          }

          // Commands are re-checked for completion after the hop. The index only advances when the
          // command at it stays, because removal shifts the next command into the same slot.
          if (this.CurrentCommands != null &&
              this.CurrentCommands.Count > 0)
          {
            for (int i = 0; i < this.CurrentCommands.Count; )
            {
              UnitCommand com = this.CurrentCommands[i];
              com.CheckCompletion(this, i == 0);
              if (com.ToBeRemoved)
                this.RemoveCommand(com);
              else
                i++;
            }
          }

          // Looks for any remaining wormhole command aimed at a different planet. If one exists,
          // the unit is still mid-route and most arrival behaviours below are skipped unless it
          // was free roaming or attack moving.
          bool hadWormholeForSurePresentOrCreated = false;
          if (this.CurrentCommands != null &&
              this.CurrentCommands.Count > 0)
          {
            UnitCommand com;
            for (int i = 0; i < this.CurrentCommands.Count; i++)
            {
              com = this.CurrentCommands[i];
              if (com.Type == UnitCommandType.Wormhole &&
                  com.TargetPlanet != this.CurrentPlanet)
              {
                hadWormholeForSurePresentOrCreated = true;
                break;
              }
            }
          }

          if (!hadWormholeForSurePresentOrCreated ||
              wasFreeRoam ||
              wasAttackMoving)
          {
            PlayerPlanetSettings settings = null;
            if (this.CurrentPlanet != null &&
                this.UnitData.Player.PerPlanetSettings.ContainsKey(this.CurrentPlanet.PlanetNumber))
            {
              settings = this.UnitData.Player.PerPlanetSettings[this.CurrentPlanet.PlanetNumber];
            }

            // The evade destination lies 80000 from the origin on the same bearing as the arrival
            // point. For example, arriving at (30000, 40000) heads to about (48000, 64000).
            // Auto-explorers do not evade, and neither do units on planets their team controls
            // when NoEvadeBehaviorOnFriendlyPlanets is set.
            if (this.GetEffectiveEvadesAtWormholeEnds() &&
                !this.IsAutoExploring &&
                !(this.CurrentPlanet != null && Player.AreSameTeam(this.UnitData.PlayerNumber,
                                                                   this.CurrentPlanet.ControllingPlayer) && this.UnitData.Player.GalaxySettings.NoEvadeBehaviorOnFriendlyPlanets)) //if this should evade at wormholes
            {
              //evade
              FInt angle = Mat.AngleBetweenPointsRadians(ZenmevelPoint.Create(0, 0), this.LocationCenter);
              ZenmevelPoint newDest = ZenmevelPoint.Create(0, 0);
              newDest.Y += (80000 * Mat.Sin(angle)).IntValue;
              newDest.X += (80000 * Mat.Cos(angle)).IntValue;
              this.SetDestination(newDest, false, false); //don't set the destination as player based, so that AI logic to take advantage of the journey later can kick in
            }
            else if (!(this.CurrentRollup == null ||
                       ((!this.UnitData.Immutable.IsUnofficialMobileMilitary &&
                         (this.UnitData.Player.GalaxySettings.NonMilitaryDoesNotRallyToRallyPost ||
                          (settings != null && settings.PlanetSpecificNonMilitaryDoesNotRallyToRallyPost))) ||
                        (this.UnitData.Player.GalaxySettings.NoRallyingToAlliedRallyPost ||
                        this.CurrentRollup.AlliedRallyPosts.Count <= 0))) ||
                      //And multiplayer-configured player settings not to treat allied rally posts as rally posts
                      (this.UnitData.Player.GalaxySettings.NoRallyingToAlliedRallyPost &&
                       this.CurrentMyRollup.MyRallyPosts.Count > 0))
            {
              // Rallying is chosen in two cases. In the first, a rollup exists, the non-military
              // rally restriction (galaxy-wide or per-planet) does not apply, and allied rally
              // posts are both allowed and present. In the second, allied rallying is off but the
              // player has rally posts of its own on the planet.
              this.CheckForRally(wasFreeRoam, wasAttackMoving, settings, false); //if wasFreeRoam or wasAttackMoving, they are already in a rallying state, so create a command for them to go back to that on top of the rallying
            }
            else if (wasFreeRoam || wasAttackMoving)
            {
              // Resumed free roaming or attack moving centres on the command station when it is on
              // the unit's team, and otherwise on the arrival point.
              if (this.CurrentPlanet != null &&
                  this.CurrentPlanet.OrbitalCommandStation != null &&
                  Player.AreSameTeam(this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, this.UnitData.PlayerNumber))
                this.FocalPoint = this.CurrentPlanet.OrbitalCommandStation.LocationCenter;
              else
                this.FocalPoint = this.LocationCenter;

              this.SetIsFreeRoaming(wasFreeRoam);
              this.IsAttackMoving = wasAttackMoving;
            }
            else if (destinationWarp != null)
            {
              #region Logic sending the guy through the wormhole to roam
              // Arrivals are spread around the exit wormhole using CircularShipPostionOffsets. The
              // slot index resets to 0 when it has not been used for more than 20 seconds,
              // otherwise advances by one per arrival and wraps at the array length, so units
              // arriving in a burst take different offsets.
              if (destinationWarp.MobileData.WormholeData.LastGameSecondReset_NextWormholeExitOffsetIndex + 20 < Game.Instance.GameSecond)
                destinationWarp.MobileData.WormholeData.NextWormholeExitOffsetIndex = 0;
              ZenmevelPoint newDest = Game.Instance.CircularShipPostionOffsets[destinationWarp.MobileData.WormholeData.NextWormholeExitOffsetIndex];
              newDest.X += destinationWarp.LocationCenter.X;
              newDest.Y += destinationWarp.LocationCenter.Y;
              this.SetDestination(newDest, false, false); //don't set the destination as player based, so that AI logic to take advantage of the journey later can kick in
              destinationWarp.MobileData.WormholeData.LastGameSecondReset_NextWormholeExitOffsetIndex = Game.Instance.GameSecond;
              destinationWarp.MobileData.WormholeData.NextWormholeExitOffsetIndex++;
              if (destinationWarp.MobileData.WormholeData.NextWormholeExitOffsetIndex >= Game.Instance.CircularShipPostionOffsets.Length)
                destinationWarp.MobileData.WormholeData.NextWormholeExitOffsetIndex = 0;
              #endregion
            }
          }
          // Without onward wormhole orders, astro trains head to the first astro train station on
          // the planet, zenith trade ships to the command station, and special-forces units to the
          // first command post. The destination is marked AI-set and AI-blocking.
          if (!hadWormholeForSurePresentOrCreated)
          {
            ForegroundObject destination = null;
            #region Determine Astro Train / Zenith Trade Ship / Special Forces Command Post target
            if (this.UnitData.Immutable.ShipType == ShipType.Astro_Train)
            {
              ForegroundObject fgObject;
              for (int i = 0; i < this.CurrentPlanet.FgPlayerUnits.Count; i++)
              {
                fgObject = this.CurrentPlanet.FgPlayerUnits[i];
                if (fgObject.UnitData.Immutable.Type == ForegroundObjectType.AstroTrainStation ||
                    fgObject.UnitData.Immutable.Type == ForegroundObjectType.AstroTrainStationNoAIP)
                {
                  destination = fgObject;
                  break;
                }
              }
            }
            else if (this.UnitData.Immutable.Type == ForegroundObjectType.ZenithTradeShip)
              destination = this.CurrentPlanet.OrbitalCommandStation;
            else if (this.AIBehaviorType == AIBehaviorType.SpecialForces)
            {
              if (this.CurrentPlanet != null)
              {
                ForegroundObject fgObject;
                for (int i = 0; i < this.CurrentPlanet.FgPlayerUnits.Count; i++)
                {
                  fgObject = this.CurrentPlanet.FgPlayerUnits[i];
                  if (fgObject.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPost ||
                      fgObject.UnitData.Immutable.Type == ForegroundObjectType.SpecialForcesCommandPostNoAIP)
                  {
                    destination = fgObject;
                    break;
                  }
                }
              }
            }
            #endregion determine destination for Astro Train, Zenith Trade Ship, Special Forces


            if (destination != null)
            {
              this.IsDestinationSetByPlayer = false;
              this.SetDestination(destination.LocationCenter, false, false);
              this.IsDestinationAIBlocking = true;
            }
          }
        }
      }

      this.SlowestNonBoostableGroupMoveSpeed = oldHSpeed;
      this.SlowestBoostableGroupMoveSpeed = oldUnitSpeed;
      return;
    }
    else
    { //if not IsFadingOut
      // Fading back in advances by FadeInSpeedPerFrame up to 255, and advanced teleporters jump
      // straight to 255. wasFadeOutCancel forces the movement vector to be recomputed while the
      // fade is in progress.
      if (this.FadeInAmount < 255)
      {
        this.FadeInAmount += Game.Instance.Options.Performance.FadeInSpeedPerFrame;
        if (this.FadeInAmount > 255 || this.UnitData.Immutable.UsesAdvancedTeleportation)
          this.FadeInAmount = 255;
        wasFadeOutCancel = true;
      }

      //If we rotate or not
      if (this.UnitData.Immutable.RotationSpeed.RawValue != 0
          && (!this.UnitData.Immutable.RotatesToTarget ||
              this.ObjectToKill == null) &&
          this.IsBuyQueueEnabled &&
          //If the device isn't camouflaged
          (!this.IsCamouflaged))
      {
        #region Rotation
        // Rotation advances by RotationSpeed scaled by ComparisonToFPS20, so the spin rate per
        // second stays the same at other frame rates. It is wrapped below 2π and nudged by one
        // smallest step off exactly π, π/2 or 3π/2.
        this.RotationRadiansSim += this.UnitData.Immutable.RotationSpeed * Game.Instance.Options.Performance.ComparisonToFPS20;
        if (this.RotationRadiansSim >= Mat.PI ||
            this.RotationRadiansSim >= Mat.HalfPIF)
        {
          //don't allow us to end up exactly on pi if we're up near running on the game's frame cap rate
          if (this.RotationRadiansSim == Mat.PI ||
              this.RotationRadiansSim == Mat.HalfPIF ||
              this.RotationRadiansSim == Mat.ThreeHalfPIF)
            this.RotationRadiansSim += FInt.Smallest;

          if (this.RotationRadiansSim >= Mat.TwoPIF)
            this.RotationRadiansSim -= Mat.TwoPIF;
        }
        // While a rotating beam is active, the main beam point is placed 10000 out along the
        // current rotation, and four arms are built at 90 degree steps from it. Arms 1 to 3 each
        // add their own end point. All four arms add the points returned on their perpendicular
        // line (segmentsToFitIntoWhole - 1, with 40 passed as the spacing argument).
        if (this.UnitData.Immutable.BeamWeaponAdjustsWithRotation &&
            this.BeamWeaponSecondsRemaining > Mat.Zero)
        {
          FInt bearing = Mat.AngleBetweenPointsDegrees(this.LocationCenter, this.BeamWeaponPoint);
          if (bearing < 0)
            bearing += 360;

          FInt bearingToMove = Mat.RadiansToDegrees(this.UnitData.Immutable.RotationSpeed);

          FInt toBearing = bearing + bearingToMove;
          if (toBearing >= 360)
            toBearing -= 360;

          toBearing = Mat.RadiansToDegrees(this.RotationRadiansSim);
          ZenmevelPoint oldPoint = this.BeamWeaponPoint;

          int radius = 10000;
          this.BeamWeaponPoint = Mat.GetPointFromCircleCenterRadians(this.LocationCenter, (FInt)radius, this.RotationRadiansSim);
          //then specially place all the remaining beam points

          if (this.ExtraBeamWeaponPoints == null)
            this.ExtraBeamWeaponPoints = new List<ZenmevelPoint>();

          int segmentsToFitIntoWhole = 9;
          // insertIndex overwrites existing entries before appending, so ExtraBeamWeaponPoints is
          // reused from frame to frame instead of rebuilt, and its count settles at the number of
          // points written.
          int insertIndex = 0;

          for (int i = 0; i < 4; i++)
          {
            FInt innerRotationSpeed = this.RotationRadiansSim;
            innerRotationSpeed += Mat.HalfPIF * i;
            if (innerRotationSpeed >= Mat.TwoPIF)
              innerRotationSpeed -= Mat.TwoPIF;

            ZenmevelPoint point = Mat.GetPointFromCircleCenterRadians(this.LocationCenter, (FInt)radius, innerRotationSpeed);

            //first set the main point
            if (i != 0)
            {
              if (this.ExtraBeamWeaponPoints.Count > insertIndex)
                this.ExtraBeamWeaponPoints[insertIndex] = point;
              else
                this.ExtraBeamWeaponPoints.Add(point);
              insertIndex++;
            }

            //then set the points on the line perpendicular to this one
            tempStatic_WrathLanceBeamPoints.Clear();
            Mat.GetPointsOnPerpendicularLine(this.LocationCenter, point, 40, segmentsToFitIntoWhole - 1, tempStatic_WrathLanceBeamPoints);
            for (int k = 0; k < tempStatic_WrathLanceBeamPoints.Count; k++)
            {
              if (this.ExtraBeamWeaponPoints.Count > insertIndex)
                this.ExtraBeamWeaponPoints[insertIndex] = tempStatic_WrathLanceBeamPoints[k];
              else
                this.ExtraBeamWeaponPoints.Add(tempStatic_WrathLanceBeamPoints[k]);
              insertIndex++;
            }
          }

          // Each extra point is then moved along its line from the unit so it sits at AttackRange,
          // turning the radius-10000 layout into the real reach of the beam.
          for (int i = 0; i < this.ExtraBeamWeaponPoints.Count; i++)
            this.ExtraBeamWeaponPoints[i] = Mat.GetPointOnLine(this.LocationCenter, this.ExtraBeamWeaponPoints[i], Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, this.ExtraBeamWeaponPoints[i], this.UnitData.Immutable.AttackRange), this.UnitData.Immutable.AttackRange);

          // The beam's remaining time is refilled while enemy non-mine military units are present,
          // so the sweep continues as long as there are targets.
          if (this.CurrentRollup != null &&
              this.CurrentRollup.EnemyMilitaryNonMines.Count > 0)
            this.BeamWeaponSecondsRemaining = this.UnitData.Immutable.BeamWeaponDurationInSeconds;
        }
        #endregion
      }
    }

    if (this.UnitData.Immutable.HasExoticMoveCase)
    {
      // The beam countdown drops by one frame's share of a second. Melee and suicide units that
      // are recharged and not following a player order steer straight at their target.
      if (this.BeamWeaponSecondsRemaining > 0)
        this.BeamWeaponSecondsRemaining -= Game.Instance.Options.Performance.PercentOfSecondPerFrame;
      if ((this.UnitData.Immutable.ShotIsMelee ||
           this.UnitData.Immutable.ExplosionsEqualsDeath) &&
           this.ObjectToKill != null &&
           this.AttackRechargeSeconds <= 0 &&
          //if we have something melee targeted, and are ready to fire at it, then don't allow us to pursue other things
          !this.IsDestinationSetByPlayer)
        this.SetDestinationInner(this.ObjectToKill.LocationCenter, false);

      if (this.UnitData.Immutable.ExplosionsEqualsDeath)
      {
        if (this.ObjectToKill != null)
        {
          // The contact distance is the target's radius, widened by this unit's radius plus 100
          // when the target radius is under 256. For example, a target of 200 and an own radius of
          // 150 give 450. In contact the unit records the target as the trigger for its area
          // damage and dies; otherwise it keeps closing in.
          int distance = this.ObjectToKill.UnitData.Immutable.LoneUnitRadius;

          //allow at least a modicum of leeway
          if (distance < 256)
            distance += this.UnitData.Immutable.LoneUnitRadius + 100;

          if (Mat.BasicRangeCheck(this.LocationCenter, this.ObjectToKill.LocationCenter, distance))
          {
            this.ObjectThatTriggeredAreaDamage = this.ObjectToKill;
            this.Die(DeathCause.ExplosionEqualsDeathViaMovement, null);
          }
          else
            this.SetDestinationInner(this.ObjectToKill.LocationCenter, false);
        }
      }
      // Units flagged this way self-destruct once the distance estimate from the planet origin
      // exceeds 80000.
      if (this.UnitData.Immutable.SelfDestructsAtGravLimit &&
          Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, ZenmevelPoint.ZeroZeroInstance, 80000) > 80000)
      {
        this.SetHealth(0, false, false, true, null);
      }

      if (this.UnitData.Immutable.AutoScrapsAfterThisManySeconds > 0)
      {
        // Auto-scrap counts from ExistedSinceGameSecond. For example, a unit created at second 100
        // with a 60 second limit dies at second 160, ending the frame.
        if (Game.Instance.GameSecond - this.ExistedSinceGameSecond >= this.UnitData.Immutable.AutoScrapsAfterThisManySeconds)
        {
          this.Die(DeathCause.AutoScrapsAfterXSeconds, null);
          return;
        }
      }
    }

    //Do not discard destinations unless a full recalculate is scheduled for this round
    if (RecalculateFull)
    {
      //Waypoints handled here
      if (this.CheckWaypoints())
      {//if we had waypoints, skip the rest
      }//else, we had none, so do the normal stuff
      else if (this.OtherObjectToMoveTowards != null &&
               this.OtherObjectToMoveTowards.CurrentPlanet == this.CurrentPlanet)
      {
        this.IsDestinationSetByPlayer = false;
        this.SetDestination(this.OtherObjectToMoveTowards.LocationCenter, false, false);
      }
      else
      {
        // A unit with a focal point and nothing else to do either drops the focal point or returns
        // to it. It drops the point when it is neither free roaming nor attack moving without a
        // coordinator and is not waiting there. Rebuilders only return when their ability is
        // ready. AI units waiting at a focal point refresh it to the planet's standard wait point
        // and request an AI refresh when it moves.
        if (!Mat.IsPointEmpty(this.FocalPoint) &&
            (this.ObjectToKill == null || !this.ShouldChaseObjectToKill) &&
            this.ObjectToAssist == null &&
            this.ObjectToTransport == null &&
              (this.FailedToFindAttackTarget || this.UnitData.AttackPower <= 0) &&
            this.ObjectToAssist == null &&
              (this.TractorBeamObjects == null || this.TractorBeamObjects.Count == 0))
        {//if we have a focal attack/roam point, and our unit is pretty dumb, and we can't currently do anything
          if (!((this.IsAttackMoving || this.IsFreeRoaming) && this.CoordinatingShip == null) && !this.IsWaitingAtFocalPoint)
            this.FocalPoint = ZenmevelPoint.Create(0, 0);
          else
          {
            if (!this.UnitData.Immutable.RebuildsShips ||
                this.AbilityRechargeSeconds <= 0)
            {//then set the destination to the focal point
              if (this.IsWaitingAtFocalPoint &&
                  this.UnitData.Player.Type == PlayerType.AI)
              {
                ZenmevelPoint recalcedPoint = this.CurrentPlanet.GetStandardWaitPoint(CalculateTargetWormhole());
                if (this.FocalPoint != recalcedPoint)
                {
                  //Move it to a central point if need be
                  this.FocalPoint = recalcedPoint;
                  IsAIRefreshNeededNonSim = true;
                }
              }
              //only if there's something
              if (Mat.ApproxDistanceBetweenPointsFast(Mat.IsPointEmpty(this.DestinationPoint) ? this.LocationCenter : this.DestinationPoint,
                                                      this.FocalPoint, 2000) > 2000)
                this.SetDestination(this.FocalPoint, false, false);
            }
          }
        }
      }
      // Commands are re-checked for completion after the focal and waypoint changes, advancing the
      // index only past commands that stay.
      if (this.CurrentCommands != null &&
          this.CurrentCommands.Count > 0)
      {
        for (int i = 0; i < this.CurrentCommands.Count; )
        {
          UnitCommand com = this.CurrentCommands[i];
          com.CheckCompletion(this, i == 0);
          if (com.ToBeRemoved)
            this.RemoveCommand(com);
          else
            i++;
        }
      }
      // A transport target that is removed, dead or on another planet is dropped. Otherwise the
      // contact distance is the sum of both radii with a minimum of 100, multiplied by
      // OLD_TARGET_LIST_THRESHOLD_IN_SECONDS for teleporting units. Out of range, the destination
      // is reset only if it is not already within that distance of the target. In range, the unit
      // becomes the transported object.
      if (this.ObjectToTransport != null)
      {
        if (this.ObjectToTransport.ToBeRemoved ||
            this.ObjectToTransport.Health <= 0 ||
            this.ObjectToTransport.CurrentPlanet != this.CurrentPlanet)
        {
          this.ObjectToTransport = null;
        }
        else
        {
          int distance = this.UnitData.Immutable.LoneUnitRadius + this.ObjectToTransport.UnitData.Immutable.LoneUnitRadius;
          if (distance < 100)
            distance = 100;

          if (this.GetEffectiveShouldTeleport())
          {
            distance *= OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;
          }

          if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, this.ObjectToTransport.LocationCenter, distance) > distance)
          {
            if (Mat.IsPointEmpty(this.DestinationPoint))
              this.SetDestination(this.ObjectToTransport.LocationCenter, false, true);
            else if (Mat.ApproxDistanceBetweenPointsFast(this.DestinationPoint, this.ObjectToTransport.LocationCenter, distance) > distance)
              this.SetDestination(this.ObjectToTransport.LocationCenter, false, true);
          }
          else
          {
            this.TransportingObject = this.ObjectToTransport;
            this.ObjectToTransport = null;//conform, for the next one
            // With no current planet after boarding, commands are cleared and the frame ends.
            if (this.CurrentPlanet == null)
            {
              //after getting into play, clear in case something else is here
              this.ClearCommands(true, false, false, true);
              return;
            }
          }
        }
      }
      // The pull threshold for a held object is TractorBeamRange plus both radii. An object beyond
      // that is brought back to the threshold distance. For example, a beam range of 1000 with
      // radii of 100 and 50 pulls back anything past 1150.
      if (this.TractorBeamObjects != null &&
          this.TractorBeamObjects.Count > 0)
      {
        int mainTractorBeamCircleLimit = this.UnitData.Immutable.TractorBeamRange + this.UnitData.Immutable.LoneUnitRadius;
        int diff;
        ForegroundObject obj;
        for (int i = 0; i < this.TractorBeamObjects.Count; i++)
        {
          obj = this.TractorBeamObjects[i];
          diff = mainTractorBeamCircleLimit + obj.UnitData.Immutable.LoneUnitRadius;//The limit for the course travel of the other circles
          diff -= Mat.ApproxDistanceBetweenPointsFast(obj.LocationCenter, this.LocationCenter, mainTractorBeamCircleLimit);
          if (diff < 0)
          {
            obj.LocationCenter = Mat.BringPointsTogether(obj.LocationCenter, this.LocationCenter, mainTractorBeamCircleLimit + obj.UnitData.Immutable.LoneUnitRadius, obj.UnitData.Immutable.LoneUnitRadius);
          }
        }
      }
      if (this.CurrentRollup != null)
      {
        if (this.UnitData.Immutable.CanUseNeinzulRegenerator)
        {
          #region Unique Trait - CanUseNeinzulRegenerator
          // Every eighth game second (GameSecond & 7 is 0), a regenerator-capable unit at 30%
          // health or less looks for a regenerator. It does not look while its first command is
          // getting into a transport, or a wormhole hop to a planet where its team has allied
          // regenerators.
          if (((Game.Instance.GameSecond & 7) == 0) && !(this.HealthPercentAsInteger > 30))
          {
            bool clear = true;
            if (this.CurrentCommands != null &&
                this.CurrentCommands.Count > 0)
            {
              switch (this.CurrentCommands[0].Type)
              {
                case UnitCommandType.GetInTransport:
                  clear = false;
                  break;
                case UnitCommandType.Wormhole:
                  if (this.CurrentCommands[0].TargetPlanet != null &&
                      this.CurrentCommands[0].TargetPlanet.TeamUnits[Player.PlayerToTeam(this.UnitData.PlayerNumber, false)].AlliedNeinzulRegenerators.Count > 0)
                    clear = false;
                  else
                    clear = true;
                  break;
              }
            }

            if (clear)
              FindNeinzulRegenerator();
          }
          #endregion CanUseNeinzulRegenerator
        }
        else if (this.CurrentRollup.AlliedAnyTypeRegenerators.Count > 0 &&
                 this.UnitData.Immutable.CanBeTransported)
        {
          #region Unique Trait - RegensWhenTransportedWithRegenerator
          // Other transportable units use the same eight-second, 30% test when the rollup lists an
          // allied regenerator of any type. Their commands are replaced with an order to board the
          // first listed regenerator, unless they are already boarding a transport.
          if (((Game.Instance.GameSecond & 7) == 0) && !(this.HealthPercentAsInteger > 30))
          {
            bool clear = true;
            if (this.CurrentCommands != null &&
                this.CurrentCommands.Count > 0)
            {
              switch (this.CurrentCommands[0].Type)
              {
                case UnitCommandType.GetInTransport:
                  clear = false;
                  break;
                default:
                  break;
              }
            }

            if (clear)
            {
              //clear all current commands
              this.ClearCommands(true, true, false, false);

              //and then set a command to get in transport at the allied regen I spotted
              UnitCommand com = UnitCommand.Create();
              com.Fill(UnitCommandType.GetInTransport, this.CurrentRollup.AlliedAnyTypeRegenerators[0].FGObjectNumber, 0, 0, 0);
              this.AddCommand(com, true, false);
            }
          }
          #endregion
        }
      }
      if (this.ObjectToAssist != null)
      {
        // The assist range is EngineeringRange, else TractorBeamRange, else
        // SecondaryEngineeringRange, else 500, and it is compared against the gap between the two
        // units' edges (centre distance minus both radii).
        if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, this.ObjectToAssist.LocationCenter, -1) -
           (this.UnitData.Immutable.LoneUnitRadius + this.ObjectToAssist.UnitData.Immutable.LoneUnitRadius) >
           (this.UnitData.Immutable.EngineeringRange <= 0 ? (this.UnitData.Immutable.TractorBeamRange <= 0 ? (this.UnitData.Immutable.SecondaryEngineeringRange <= 0 ? 500 : this.UnitData.Immutable.SecondaryEngineeringRange) : this.UnitData.Immutable.TractorBeamRange) : this.UnitData.Immutable.EngineeringRange))
        {//if we're not in it, move towards it
          // The assist target is dropped when the unit cannot move, when it is not free roaming,
          // attack moving or assigning by player order, or when multi-planet patrol is off and a
          // wormhole command is queued.
          if (this.UnitData.MoveSpeed <= 0 ||
              !(this.IsFreeRoaming || this.IsAttackMoving || this.ObjectToAssistSetByPlayer) ||
              (this.UnitData.Player.GalaxySettings != null && !this.UnitData.Player.GalaxySettings.MakeMultiPlanetFRDPatrol && GetHasCommandOfType(UnitCommandType.Wormhole)))
            this.SetObjectToAssist(null, "oto", false);
          else
          {//move towards it
            ZenmevelPoint newDest = ObjectToAssist.LocationCenter;
            // A point at (0, 0) counts as empty, so a target sitting exactly at the origin is
            // approached at (1, 1) instead.
            if (Mat.IsPointEmpty(newDest))
              newDest = ZenmevelPoint.Create(1, 1);
            this.SetDestination(newDest, false, false);
            this.IsInAssistanceRange = false;
          }
        }
        else
        {
          this.IsInAssistanceRange = true;
          // Reaching the target clears a destination that was aimed exactly at it, so the unit
          // stops there.
          if (this.DestinationPoint == this.ObjectToAssist.LocationCenter)
            this.ClearDestination(true);
          if (this.UnitData.Immutable.EngineeringRange > 0)
          {
            //if its an engineering ship, account for that
            //this is to remove invisibility as well, so when it starts
            //to build, the stupid spy will go invisible
            if (!this.UnitData.Immutable.IsAbsolutelyPositivelyAlwaysCloaked)
            {
              // Engineers that are not permanently cloaked push their cloaking recharge, and their
              // parent ship's, up to the unit's attack recharge time, keeping them decloaked while
              // they work.
              int decloakTime = this.UnitData.AttackRechargeSeconds;
              if (decloakTime > this.CloakingRechargeSeconds)
                this.CloakingRechargeSeconds = decloakTime;
              if (this.ParentShip != null &&
                  decloakTime > this.ParentShip.CloakingRechargeSeconds)
                this.ParentShip.CloakingRechargeSeconds = decloakTime;
            }
          }
          else if (this.UnitData.Immutable.RebuildsShips)
          {
            // Rebuilders act at most once per game second and only when their ability is ready.
            // They drop the target if it left the planet, if it needs a friendly command station
            // that is missing, or if its rebuilt type is in a command-station death stall. Only
            // the host sends the rebuild command.
            if (this.LastRebuildGameSecond < Game.Instance.GameSecond &&
                this.AbilityRechargeSeconds <= 0)
            {
              if (this.ObjectToAssist.CurrentPlanet == null ||
                  this.ObjectToAssist.CurrentPlanet != this.CurrentPlanet)
                //clear assist if we went to another planet
                this.SetObjectToAssist(null, "rs", false);
              else if (this.ObjectToAssist.UnitData.Immutable.CannotBeRebuiltWithoutCommandStation &&
                       (this.ObjectToAssist.CurrentPlanet.OrbitalCommandStation == null || !Player.AreSameTeam(this.ObjectToAssist.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, this.ObjectToAssist.UnitData.PlayerNumber)))
                //if we have no command station there, then forget it
                this.SetObjectToAssist(null, "rs", false);
              else if (this.ObjectToAssist.UnitData.Immutable.RebuildsInto != 0 &&
                       DatabaseContent.ImmutableUnitTypes[(int)this.ObjectToAssist.UnitData.Immutable.RebuildsInto].OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds > 0 &&
                       this.ObjectToAssist.CurrentPlanet != null &&
                       this.ObjectToAssist.CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil > Game.Instance.GameSecond)
                //if it is in cooldown then forget it too
                this.SetObjectToAssist(null, "rs", false);
              else if (this.ObjectToAssist.Health > 0 &&
                       !this.ObjectToAssist.ToBeRemoved)
              {//keep rebuilding it
                this.LastRebuildGameSecond = Game.Instance.GameSecond;
                if (Game.Instance.IsGameHostNonSim)
                {
                  GameCommand com = GameCommand.Create(GameCommandType.RebuildShip, false);
                  com.Fill(-1, ObjectToAssist.FGObjectNumber, FGObjectNumber);
                  Game.Instance.RequestGameCommand(com);
                }
              }
              else//we're done rebuilding it
                this.SetObjectToAssist(null, "rs", false);
            }
          }
          else if (this.UnitData.Immutable.CleansUpRemains)
          {
            // Remains cleaners kill non-team remains, or non-team mines on planets where a
            // finished friendly command station stands, then start their ability recharge. The
            // assist target is cleared whether or not anything was cleaned.
            if (this.AbilityRechargeSeconds <= 0)
            {
              if ((this.ObjectToAssist.UnitData.Immutable.ShipType == ShipType.Remains ||
                  (this.ObjectToAssist.UnitData.Immutable.ShipType == ShipType.Mine &&
                   this.CurrentPlanet != null && this.CurrentPlanet.OrbitalCommandStation != null &&
                   !this.CurrentPlanet.OrbitalCommandStation.IsSelfBuilding &&
                   Player.AreSameTeam(this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, this.UnitData.PlayerNumber))) &&
                  !Player.AreSameTeam(this.ObjectToAssist.UnitData.PlayerNumber, this.UnitData.PlayerNumber) &&
                  this.ObjectToAssist.CurrentPlanet == this.CurrentPlanet &&
                  this.ObjectToAssist.Health > 0 &&
                  !this.ObjectToAssist.ToBeRemoved)
              {
                this.ObjectToAssist.SetHealth(0, false, false, false, null);
                this.ObjectToAssist.Die(DeathCause.RemainsBeingCleanedUp, this);
                this.SetAbilityRecharge(true);
              }
              this.SetObjectToAssist(null, "cur", false);
            }
          }
        }
      }

      if (this.UnitData.Immutable.SwallowsEnemyShips)
      {
        // Swallowing is tried on the assist target first, then on the kill target, then on the
        // best-target list, stopping at the first success. A swallowed kill target is cleared, and
        // a swallowed list entry is removed before the loop breaks.
        if (this.AbilityRechargeSeconds <= 0 &&
            (this.ObjectToAssist != null ||
            this.ObjectToKill != null ||
            (this.BestObjectsToKillWorking != null &&
             this.BestObjectsToKillWorking.Count > 0)))
        {//if we can eat, have time on our ability cooldown, and have seen an enemy, then lets eat
          bool swallowed = false;
          if (this.ObjectToAssist != null)
          {
            swallowed = MovePlayerUnitHelper_TrySwallow(this.ObjectToAssist);
            this.SetObjectToAssist(null, "cur", false);
          }
          if (!swallowed && this.ObjectToKill != null)
          {
            swallowed = MovePlayerUnitHelper_TrySwallow(this.ObjectToKill);
            if (swallowed)
              SetObjectToKill(null, false, "swa", true);
          }
          if (!swallowed &&
              this.BestObjectsToKillWorking != null)
          {
            ForegroundObject fg;
            for (int i = 0; i < this.BestObjectsToKillWorking.Count; i++)
            {
              fg = this.BestObjectsToKillWorking[i];
              swallowed = MovePlayerUnitHelper_TrySwallow(fg);
              if (swallowed)
              {
                this.BestObjectsToKillWorking.RemoveAt(i);
                break;
              }
            }
          }
        }
      }
    }

    // Movement needs a non-empty destination and either positive speed or an unfinished fade-in,
    // and it is skipped while held by a tractor beam.
    bool actuallyMove = (this.DestinationPoint.X != 0 ||
                         this.DestinationPoint.Y != 0) &&
                        (this.EffectiveMoveSpeed > 0 ||
                                 this.FadeInAmount < 255) &&
                        //skip the movement calcs if being held in tractor beam
                        this.HeldByTractorBeam == null;
    // Settled AI attackers guarding an object under a stationary, non-module force field hold
    // position instead of chasing, unless they coordinate ships, are coordinated, or are on a
    // galaxy-wide chase.
    if (actuallyMove &&
        this.UnitData.Player.Type == PlayerType.AI &&
        this.ActionStatus == ActionStatus.Normal &&
      //Avoid spending too much time pursuing defense objectives, esp. if firing distance
      // is greater than movement distance
        this.ProtectingForceField != null && this.ProtectingForceField.UnitData.MoveSpeed == 0 &&
        this.ProtectingForceField.UnitData.Immutable.ShipType != ShipType.ShipModule &&
        this.GuardingObject != null &&
        !this.UnitData.Immutable.ShotIsMelee &&
        this.IsSettledAtLocation &&
        this.UnitData.AttackPower > 0 &&
        this.CoordinatingShip == null &&
        (this.CoordinatedShips == null || this.CoordinatedShips.Count == 0) &&
        this.TargetOfGalaxyWideChase == null)
    {
      actuallyMove = false;//don't chase the cursor around for this off
    }

    if (actuallyMove)
    {
      int x = this.locationCenter.X;
      int y = this.locationCenter.Y;
      ZenmevelPoint oldLocation = this.LocationCenter;
      // maxRouteDistance is a cheap range estimate to the destination. It drives deceleration, the
      // teleport paralysis, arrival and the choice to recompute the step.
      int maxRouteDistance = Mat.VeryBasicWrongRange(oldLocation, this.DestinationPoint);
      int effectiveMoveSpeed = this.EffectiveMoveSpeed;
      bool shouldTeleport = this.GetEffectiveShouldTeleport() &&
                            this.CurrentRollup != null &&
                            this.CurrentRollup.EnemyTeleportPreventers.Count == 0 &&
                            Game.Instance.Options.HasTeleporting;
      bool recalcAcceleration = false;
      // During a teleport fade-in the unit crawls at speed index 16 with acceleration pinned at
      // 16, and teleporting is off until the fade completes.
      if (this.FadeInAmount < 255 && !this.UnitData.Immutable.UsesAdvancedTeleportation)
      {//if we are fading in through teleport, then don't let us accelerate, just keep us at the bottom
        shouldTeleport = false;
        effectiveMoveSpeed = 16;
        this.CurrentAcceleration = 16;
        recalcAcceleration = true;
      }
      else if (!shouldTeleport &&
                this.EffectiveAcceleration > 0)
      {//if we are not teleporting, then handle slow acceleration calculations
        #region regular acceleration
        bool shouldDecelerate = false;
        if (this.UnitData.Immutable.AlwaysMovesAtMaxVelocity)
          this.CurrentAcceleration = this.EffectiveMoveSpeed;
        else
        {
          if (!this.UnitData.Immutable.SkipsDeceleration)
          {//if we are going to decelerate at all
           //require that we are moving to a point via move or wormhole, do not decelerate otherwise
            bool mightDecelerate = this.CurrentCommands == null || this.CurrentCommands.Count == 0;
            if (!mightDecelerate)
            {
              UnitCommand com = this.CurrentCommands[0];
              if (com.Type != UnitCommandType.Move &&
                  com.Type != UnitCommandType.Wormhole)
                mightDecelerate = true;
            }
            if (mightDecelerate)
            {
              switch (this.EffectiveAcceleration)
              {
                case 1:
                  shouldDecelerate = (maxRouteDistance <= DatabaseContent.DecelerationRangeTable1[this.CurrentAcceleration]);
                  break;
                case 2:
                  shouldDecelerate = (maxRouteDistance <= DatabaseContent.DecelerationRangeTable2[this.CurrentAcceleration]);
                  break;
                case 3:
                  shouldDecelerate = (maxRouteDistance <= DatabaseContent.DecelerationRangeTable3[this.CurrentAcceleration]);
                  break;
              }
            }
          }
          if (shouldDecelerate)
          {
            // Deceleration floors at 3 and acceleration caps at the unit's speed index. For
            // example, an acceleration step of 2 from 10 toward a cap of 13 goes 12, then 13, then
            // stays there.
            this.CurrentAcceleration -= this.EffectiveAcceleration;
            if (this.CurrentAcceleration < 3)
              this.CurrentAcceleration = 3;
          }
          else
          {
            this.CurrentAcceleration += this.EffectiveAcceleration;
            if (this.CurrentAcceleration > effectiveMoveSpeed)
              this.CurrentAcceleration = effectiveMoveSpeed;
          }
        }
        if (effectiveMoveSpeed != this.CurrentAcceleration)
        {
          recalcAcceleration = true;
          effectiveMoveSpeed = this.CurrentAcceleration;
        }
        #endregion regular acceleration
      }
      // effectiveMoveSpeed is an index into MoveSpeedTable, and the table value is the per-frame
      // distance used below.
      effectiveMoveSpeed = Game.Instance.Options.Performance.MoveSpeedTable[effectiveMoveSpeed];
      // Cold-storage planets double the per-frame distance.
      if (this.CurrentPlanet.IsFullColdStorage)
        //Double speed when in cold storage
        effectiveMoveSpeed += effectiveMoveSpeed;

      if (RecalculateFull)
      {
        //if a full recalc, reset the recalc counter, unless it has been too long, in which case we just do it again below
        if (this.FullRecalculateSkipCount < 6)//do them at most every 6 rounds
        {
          this.FullRecalculateSkipCount++;
          RecalculateFull = false;
        }
        else
          this.FullRecalculateSkipCount = 0;
      }

      OtherObject wormholeToHit = this.OtherObjectToMoveTowards;
      if (wormholeToHit != null && wormholeToHit.CurrentPlanet != this.CurrentPlanet)
      {
        wormholeToHit = null;//just in case someone set a bonkers wormhole
      }

      // A wormhole target on this planet with a real endpoint makes the step check for arrival and
      // interference on every frame, unless the unit is waiting at its focal point.
      bool needToRecalcDueToShotDestination = wormholeToHit != null && wormholeToHit.MobileData.WormholeData.WormholeEndpoint != null && !this.IsWaitingAtFocalPoint;

      // The step is recomputed on the first move, on a forced full frame, near the destination,
      // when teleporting, when speed changed or after a fade. Otherwise the cached LastMovedX/Y
      // step is repeated.
      if ((this.LastMovedX == 0 && this.LastMovedY == 0) ||
          //If a full recalc is needed
          RecalculateFull ||
          //If we have to recalc our movement towards our current destination
          maxRouteDistance < effectiveMoveSpeed + 50 ||
          shouldTeleport ||
          recalcAcceleration ||
          needToRecalcDueToShotDestination ||
          justSpedUp ||
          wasFadeOutCancel)
      {
        ZenmevelPoint oldDest = this.DestinationPoint;
        //NOTE: NEVER use "oldFocalPoint" - there is a concept the focal point can change during this function
        //however, the destination point never does - it wouldn't make sense

        int xAbsChange = System.Math.Abs(oldLocation.X - oldDest.X);
        int yAbsChange = System.Math.Abs(oldLocation.Y - oldDest.Y);
        int xChange = xAbsChange;
        int yChange = yAbsChange;

        if (shouldTeleport)
        {
          // Teleporting sets the step so large that no clamping applies, and the full difference
          // to the destination is applied in one frame.
          effectiveMoveSpeed = 2000000000;
          if (Game.Instance.LocalCurrentPlanetNonSim == this.CurrentPlanet &&
              !Game.IsUILess &&
              (this.GetIsOnPlayersTeam(Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor)) ||
               this.CloakingLevel != CloakingLevel.Full))
          {
            //if it's a ship the user will be able to see anyway, just play the teleport sound
            if (this.IsSelectedNonSim)
              Game.Instance.PlaySound("Teleport", SoundType.ShipSounds);
            else
            {
              ZenmevelRectangle bounds = this.CalculateDisplayBounds();
              //if the ship is even close to on the screen, play it
              if (bounds.Right >= Game.Instance.ViewportX &&
                  bounds.Bottom >= Game.Instance.ViewportY &&
                  bounds.X <= Game.Instance.ViewportX + Game.Instance.ViewportWidth &&
                  bounds.Y <= Game.Instance.ViewportY + Game.Instance.ViewportHeight)
                Game.Instance.PlaySound("Teleport", SoundType.ShipSounds);
            }
          }

          //Makes sure teleporting ships can't just cover huge distances without any repercussions
          if (this.UnitData.Immutable.IsUnofficialMobileMilitary && !this.UnitData.Immutable.UsesAdvancedTeleportation)
          {
            // Teleporting mobile military without advanced teleportation is paralysed for one
            // second per 24000 of distance, rounded and capped at 5. For example, 72000 gives 3
            // seconds and 200000 gives 5.
            int multiplier = UnityEngine.Mathf.RoundToInt(maxRouteDistance / 24000f);
            if (multiplier > 5)
              multiplier = 5;
            ParalysisSeconds += multiplier;
          }
        }

        if (!shouldTeleport)
        {
          int xMove;
          int yMove;
          if (xChange == 0)
          {
            xMove = 0;
            yMove = effectiveMoveSpeed;
          }
          else
          {
            // The per-frame distance is split across the axes in proportion to their share of the
            // route. For example, a speed of 100 with changes of 300 and 400 and a distance
            // estimate of 500 gives steps of 60 and 80. A purely vertical route puts the whole
            // speed on y.
            FInt speed = (FInt)effectiveMoveSpeed;
            FInt routeDistance = (FInt)Mat.ApproxDistanceBetweenPointsFast(oldLocation, oldDest, -1);
            xMove = (speed * xChange / routeDistance).ToInt();
            yMove = (speed * yChange / routeDistance).ToInt();
          }

          // Each axis moves the smaller of the remaining difference and its step. A step that
          // truncates to 0 becomes 1 while the speed is non-zero, so a shallow route still creeps
          // along its minor axis.
          if (xChange > xMove)
          {
            if (xMove == 0 && effectiveMoveSpeed != 0)
              xChange = 1;
            else
              xChange = xMove;
          }
          if (yChange > yMove)
          {
            if (yMove == 0 && effectiveMoveSpeed != 0)
              yChange = 1;
            else
              yChange = yMove;
          }
        }

        //Now that we've got our divisions all bridged, we can start figuring out which way to move

        bool greaterX = oldLocation.X < oldDest.X;
        bool greaterY = oldLocation.Y < oldDest.Y;


        #region Slow rotation when it is moving towards a point
        // Units without a constant spin face their direction of travel when the route is longer
        // than their radius. Units that rotate to their target only do so if they have not fired
        // for more than 6 seconds.
        if (maxRouteDistance > this.UnitData.Immutable.LoneUnitRadius &&
             this.UnitData.Immutable.RotationSpeed == 0 &&
             !this.UnitData.Immutable.NeverRotates &&
             (!this.UnitData.Immutable.RotatesToTarget ||
              this.LastShotFiredGameSecond + 6 < Game.Instance.GameSecond))
        {
          //if we have nothing in the x direction, then we are either going straight up, or straight down, and our angle is therefore straight either up, or straight down
          if (xAbsChange == 0)
          {
            if (yAbsChange == 0)
            {
              this.RotationRadiansSim = Mat.CommonRotationAngleRadians_0;
            }
            else if (greaterY)
            {//it's going up
              this.RotationRadiansSim = Mat.CommonRotationAngleRadians_90;
            }
            else
            {//it's going down
              this.RotationRadiansSim = Mat.CommonRotationAngleRadians_270;
            }
          }
          else if (yAbsChange == 0)
          {
            //if we have nothing in the y direction, then we are either going straight right or straight left, and our angle is either straight right or straight left
            if (greaterX)
            {//it's going right
              this.RotationRadiansSim = Mat.CommonRotationAngleRadians_0;
            }
            else
            {//it's going left
              this.RotationRadiansSim = Mat.CommonRotationAngleRadians_180;
            }
          }
          else
          {//if we have movement on both axis
            // For diagonal routes the octant is chosen from the signs and the shorter axis. The
            // slope table is indexed by the raw ratio of the shorter to the longer change, or by
            // one minus that ratio, added to the octant's base angle. For example, moving right
            // 400 and up 100 starts at 0 and looks up the raw value of 0.25.
            bool shortestIsLengthDelta = yAbsChange < xAbsChange;
            FInt newRotation;
            if (greaterY)
            {
              if (greaterX)
              {
                if (shortestIsLengthDelta)
                {
                  newRotation = Mat.CommonRotationAngleRadians_0;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)yAbsChange / (FInt)xAbsChange).RawValue];
                }
                else
                {
                  newRotation = Mat.CommonRotationAngleRadians_45;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - ((FInt)xAbsChange / (FInt)yAbsChange)).RawValue];
                }
              }
              else
              {
                if (!shortestIsLengthDelta)
                {
                  newRotation = Mat.CommonRotationAngleRadians_90;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)xAbsChange / (FInt)yAbsChange).RawValue];
                }
                else
                {
                  newRotation = Mat.CommonRotationAngleRadians_135;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - ((FInt)yAbsChange / (FInt)xAbsChange)).RawValue];
                }
              }
            }
            else
            {
              if (!greaterX)
              {
                if (shortestIsLengthDelta)
                {
                  newRotation = Mat.CommonRotationAngleRadians_180;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)yAbsChange / (FInt)xAbsChange).RawValue];
                }
                else
                {
                  newRotation = Mat.CommonRotationAngleRadians_225;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - ((FInt)xAbsChange / (FInt)yAbsChange)).RawValue];
                }
              }
              else
              {
                if (!shortestIsLengthDelta)
                {
                  newRotation = Mat.CommonRotationAngleRadians_270;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[((FInt)xAbsChange / (FInt)yAbsChange).RawValue];
                }
                else
                {
                  newRotation = Mat.CommonRotationAngleRadians_315;
                  newRotation.RawValue +=
                      Mat.SlopeToAngleConversionTable_InRawFIntUnits[(Mat.One - ((FInt)yAbsChange / (FInt)xAbsChange)).RawValue];
                }
              }
            }
            this.RotationRadiansSim = newRotation;
          }
        }
        #endregion

        if (greaterX)
          x += xChange;
        else
          x -= xChange;

        if (greaterY)
          y += yChange;
        else
          y -= yChange;

        // The movement ends this frame when the unit is at its destination, when it is within one
        // step of it, or when it teleports.
        bool cancelMovement = this.LocationCenter == this.DestinationPoint || maxRouteDistance < effectiveMoveSpeed || shouldTeleport;

        bool wormholeComingUp = false;
        if (needToRecalcDueToShotDestination)
        {
          // An enemy black hole machine cancels wormhole orders. AI units in normal mode with no
          // target attack the first one if it can damage them and they can move or already have it
          // in attack range.
          if (this.CurrentRollup != null &&
              this.CurrentRollup.EnemyBlackHoleMachines.Count > 0 &&
              !this.UnitData.Immutable.IsImmuneToBlackHoleMachines)
          {
            this.ClearCommandsOfType(UnitCommandType.Wormhole);
            needToRecalcDueToShotDestination = false;
            ForegroundObject bhm = this.CurrentRollup.EnemyBlackHoleMachines[0];
            if (this.UnitData.Player.Type == PlayerType.AI &&
                this.ActionStatus == ActionStatus.Normal &&
                this.ObjectToKill == null &&
                bhm.UnitData.GetAttackPowerAgainstThis(this, 0, 0, 0, bhm.ProtectingForceField) > 0 &&
                (this.EffectiveMoveSpeed > 0 ||
                 Mat.VeryBasicWrongRange(this.LocationCenter, this.CurrentRollup.EnemyBlackHoleMachines[0].LocationCenter) <= this.UnitData.Immutable.AttackRange))
            {
              this.SetObjectToKill(this.CurrentRollup.EnemyBlackHoleMachines[0], false, "kbh", true);
            }
          }
          else
          {
            // An active enemy force field covering the wormhole blocks entry unless the unit can
            // pass force fields. If the unit is itself inside that field, its movement is
            // cancelled as well.
            if (this.CurrentRollup != null && !this.UnitData.Immutable.CanMoveThroughForcefields)
            {
              List<ForegroundObject> ffs = this.CurrentRollup.EnemyStrongForceFields;
              ForegroundObject ff;
              for (int i = 0; i < ffs.Count; i++)
              {
                ff = ffs[i];
                if (!ff.IsForceFieldOn)
                  continue;

                //if the ff is in the way of the wormhole
                if (Mat.ApproxDistanceBetweenPointsFast(ff.LocationCenter,
                                                        wormholeToHit.LocationCenter,
                                                        ff.CurrentForceFieldRadius) <= ff.CurrentForceFieldRadius)
                {
                  needToRecalcDueToShotDestination = false;
                  if (Mat.ApproxDistanceBetweenPointsFast(ff.LocationCenter,
                                                          this.LocationCenter,
                                                          ff.CurrentForceFieldRadius) <= ff.CurrentForceFieldRadius)
                    //but we are already in the ff field so it's complicated
                    cancelMovement = true;
                  break;
                }
              }
            }

            if (needToRecalcDueToShotDestination)
            {
              // The wormhole is entered when the unit is within its own radius of it, or when the
              // wormhole is the destination and this step reaches it.
              int dist = Mat.VeryBasicWrongRange(this.LocationCenter, wormholeToHit.LocationCenter);
              if (dist < this.UnitData.Immutable.LoneUnitRadius)
                wormholeComingUp = true;
              else if (this.DestinationPoint == wormholeToHit.LocationCenter &&
                       cancelMovement)
                wormholeComingUp = true;
            }
          }
        }

        if (cancelMovement || wormholeComingUp)
        {
          this.IsDestinationSetByPlayer = false;
          if (wormholeComingUp)
          {
            // Entering starts the fade-out toward that wormhole and snaps the position onto it.
            // The hop itself happens in the fade-out branch on later frames.
            this.IsFadingOut = true;
            if (this.FadeInAmount > 0)
              this.FadeInAmount -= Game.Instance.Options.Performance.FadeInSpeedPerFrame;
            this.FadingOutToWormhole = wormholeToHit;
            this.ClearDestination(true);
            x = wormholeToHit.LocationCenter.X;
            y = wormholeToHit.LocationCenter.Y;
          }
          else
          {
            // On a normal arrival the next command or waypoint may set a new destination. If none
            // does, acceleration restarts from 1.
            this.ClearDestination(false);
            this.CheckExecCommands();
            this.CheckWaypoints();
            if (Mat.IsPointEmpty(this.DestinationPoint))
              this.CurrentAcceleration = 1;
          }
        }
        else
        {
          // Still en route to a wormhole, the destination is re-aimed at the wormhole's current
          // location whenever they differ and more than 30 remains.
          if (maxRouteDistance > 30)
          {
            if (wormholeToHit != null &&
                wormholeToHit.CurrentPlanet == this.CurrentPlanet &&
                wormholeToHit.LocationCenter != this.DestinationPoint)
              this.SetDestination(wormholeToHit.LocationCenter, false, true);
          }
        }

        // The step is stored as LastMovedX/Y for later frames. A zero step marks the unit as not
        // moving and forces a recompute next frame.
        bool isMoving = x != this.locationCenter.X || y != this.locationCenter.Y;
        this.IsMoving = isMoving;
        this.LastMovedX = x - this.locationCenter.X;
        this.LastMovedY = y - this.locationCenter.Y;
      }
      else
      {
        // Between recomputes, the cached step from the last recompute is applied unchanged.
        x += this.LastMovedX;
        y += this.LastMovedY;
      }
      // The position is only written when the last recompute decided the unit is moving, so a
      // cached step taken after arrival is not applied.
      if (this.IsMoving)
      {//if we decided we were really moving for sure (i.e we didn't stop with a check above), then actually set the position
        this.SetPosition(x, y);
        // Moving can reset the ability recharge to a fixed value or refill the reload time, for
        // types that forbid acting while in motion.
        if (UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo > 0)
          AbilityRechargeSeconds = UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo;
        if (UnitData.Immutable.MovementCausesReloadTimeToBeSetToMax)
          SetAttackRecharge(false, false, false);

        #region Mine Avoidance and attrition
        #region Mine Avoidance and attrition by non Mines
        //if the ship has some mine avoidance, then its considered to be a piloted ship, and can avoid the mines
        if (!this.UnitData.Immutable.HasMineAvoidance &&
             RecalcualteMiddling &&
            !ToBeRemoved &&
            Health > 0 &&
            //Don't bother with ships that just went through a mine-lined wormhole, unless they are cows (i.e can't avoid)
            (UnitData.Immutable.MovesLikeACow || this.LastDamagedByMineGameSecond < Game.Instance.GameSecond))
        {
          // Units without mine avoidance touch enemy mines only on middling recalculation frames
          // and at most once per game second, unless they move like a cow. Mines count when they
          // are finished, not removed, unparalysed, alive and auto-targetable by this unit.
          // Contact means the distance estimate is within both radii.
          List<ForegroundObject> mines = this.CurrentRollup.EnemyMines;
          int calculatedDistanceSquared = 0;
          for (int i = 0; i < mines.Count; i++)
          {
            ForegroundObject fG = mines[i];
            if (!fG.IsSelfBuilding && !fG.ToBeRemoved && fG.ParalysisSeconds <= 0 && fG.Health > 0)
              //living mines only

              if (this.UnitData.Immutable.GetIsAutoTargetable(fG, fG.UnitData.Player))
              {
                calculatedDistanceSquared = fG.UnitData.Immutable.LoneUnitRadius + this.UnitData.Immutable.LoneUnitRadius;
                if (Mat.ApproxDistanceBetweenPointsFast(fG.LocationCenter, this.LocationCenter, calculatedDistanceSquared) <= calculatedDistanceSquared)
                {

                  // Mine damage is capped at this unit's current health. For example, 200 mine
                  // damage against 50 health deals 50, and that same 50 is later taken off the
                  // mine and, for area mines, off each nearby enemy.
                  int effectiveDamage = fG.UnitData.Immutable.MineDamage;
                  if (effectiveDamage > this.Health)
                    effectiveDamage = this.Health;//don't cascade damage past 0 for remains purposes in this case
                  this.SetHealth(this.Health - effectiveDamage, true, true, false, fG);
                  LastDamagedByMineGameSecond = Game.Instance.GameSecond;

                  switch (fG.UnitData.Immutable.Type)
                  {
                    case ForegroundObjectType.EMPMine:
                    case ForegroundObjectType.AreaMine:
                      #region Area and EMP Mine
                      if (fG != null &&
                          fG.CurrentPlanet != null)
                      {
                        List<ForegroundObject> enemiesOnFace = fG.CurrentPlanet.TeamUnits[Player.PlayerToTeam(fG.UnitData.PlayerNumber, false)].EnemyUnits;
                        // For area and EMP mines, nearby enemies of the mine's team are checked
                        // within 300 plus their radius. targetsHit starts at 1 for this unit, and
                        // the loop stops once it reaches MaximumTargetsHit, so a limit of 3 allows
                        // two further hits. An area mine skips this unit, damages the others and
                        // applies its kill handling to them.
                        int targetsHit = 1;//Because the first element the mine hits is the ship himself.
                        int spaceBetween = 300;
                        for (int j = 0; j < enemiesOnFace.Count; j++)
                        {
                          ForegroundObject otherEnemy = enemiesOnFace[j];
                          if (otherEnemy.Health <= 0 ||
                              otherEnemy.ToBeRemoved ||
                              otherEnemy.UnitData.Immutable.IsInvincible)
                            continue;


                          if (fG.UnitData.Immutable.Type == ForegroundObjectType.AreaMine &&
                                otherEnemy == this)//Cancel out area mine for itself
                            continue;
                          if (!otherEnemy.UnitData.Immutable.GetIsAutoTargetable(fG, fG.UnitData.Player))
                            continue;
                          calculatedDistanceSquared = spaceBetween + otherEnemy.UnitData.Immutable.LoneUnitRadius;
                          if (Mat.ApproxDistanceBetweenPointsFast(fG.LocationCenter, otherEnemy.LocationCenter, calculatedDistanceSquared) <= calculatedDistanceSquared)
                          {
                            switch (fG.UnitData.Immutable.Type)
                            {
                              case ForegroundObjectType.EMPMine:
                                if (!this.IsSelfBuilding)
                                {
                                  if (!this.UnitData.Immutable.IsImmuneToParalysisAttacks)
                                  {
                                    this.ParalysisSeconds += fG.UnitData.Immutable.AttackParalysisSeconds;
                                    if (this.ParalysisSeconds > 180)
                                      this.ParalysisSeconds = 180;
                                    Anger();
                                  }
                                  if (fG.UnitData.Immutable.EngineDamageStrength > 0 && this.UnitData.EngineHealth < INFINITE_ENGINE_HEALTH)
                                    this.EngineDamage += fG.UnitData.Immutable.EngineDamageStrength;
                                }
                                break;
                              case ForegroundObjectType.AreaMine:
                                int health = otherEnemy.Health;
                                otherEnemy.SetHealth(otherEnemy.Health - effectiveDamage, true, true, false, fG);
                                if (otherEnemy != this)
                                  OtherObject.KillTargetFromShotHit(fG, health, otherEnemy, false);
                                break;
                            }
                            if (fG.UnitData.Immutable.MaximumTargetsHit > 0)
                            {
                              targetsHit++;
                              if (targetsHit >= fG.UnitData.Immutable.MaximumTargetsHit)
                              {
                                break;
                              }
                            }
                          }
                        }

                        // The explosion sound plays only for viewers of the mine's planet, and a
                        // grenade-sized central explosion shot of radius 300 is added at this
                        // unit's location.
                        if (fG.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim)
                          Game.Instance.PlaySound("ShipExplode", SoundType.Explosion);
                        OtherObject.AddSpecialCentralExplosionShotSim(this.locationCenter.X, this.locationCenter.Y, this.UnitData.PlayerNumber, this.CurrentPlanet, ForegroundObjectType.ExplosionGrenade, spaceBetween);
                      }

                      #endregion
                      break;
                  }

                  // A unit killed by the mine dies with the mine credited, and a survivor gets a
                  // visual explosion only.
                  if (this.Health <= 0)
                    this.Die(DeathCause.MovePlayerUnit_DamagedByMine, fG);
                  else
                    this.ExplodeNonSim(); //Explode only if i am alive

                  // The mine loses the same capped damage. A mine that dies this way logs a lost
                  // ship for its owner and a kill for this unit's owner, except for minor
                  // factions, and only for types that count toward score.
                  fG.SetHealth(fG.Health - effectiveDamage, true, true, false, this);
                  if (fG.Health <= 0)
                  {
                    if (fG.ActionStatus != ActionStatus.MinorFaction && fG.UnitData.Immutable.EffectsLostBuiltAndScore)
                      fG.UnitData.Player.Stats.LogLostShip(fG.UnitData.Immutable.Type);
                    if (this.ActionStatus != ActionStatus.MinorFaction && fG.UnitData.Immutable.EffectsLostBuiltAndScore)
                      this.UnitData.Player.Stats.LogKilledShip(fG.UnitData.Immutable.Type, this.UnitData.Immutable.Type);
                    fG.Die(DeathCause.MineDyingFromExplodingTooMuch, null);
                  }
                  #region bookkeeping if is local player
                  // Local-player units outside minor factions record on the planet when and by
                  // which type they were last insta-killed.
                  if (this.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) &&
                      this.ActionStatus != ActionStatus.MinorFaction)
                  {
                    this.CurrentPlanet.LocalPlayerLastInstaKilledNonSim = Game.Instance.GameSecond;
                    this.CurrentPlanet.LocalPlayerLastInstaKilledByTypeNonSim = fG.UnitData.Immutable.Type;
                  }
                  #endregion bookkeeping if is local player
                  // A surviving cow re-checks the same mine on the next pass because it is still
                  // inside it. Any other unit stops after its first mine hit this frame.
                  if (!this.ToBeRemoved && this.Health > 0 && this.UnitData.Immutable.MovesLikeACow)
                  {//if a cow(!), keep checking for adjacent mines, since we are still in that space
                    i--;//recalc below
                  }
                  else
                    break;//otherwise stop, since we are dead and they are now out of range, so don't hit us more this side of the grave
                }
              }
          }
        }
        #endregion Mine Avoidance by non Mines
        #endregion
      }
    }
    else
    {//we are not moving
      // A unit held by a tractor beam still counts as moving for ability and reload penalties, so
      // being carried cannot be used to skip them.
      if (this.HeldByTractorBeam != null)
      {//we are being held by a tractor beam
        this.IsMoving = this.HeldByTractorBeam.IsMoving;
        //Movement still re-charges the ability recharge time
        if (UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo > 0)
          AbilityRechargeSeconds = UnitData.Immutable.MovementCausesAbilityRechargeCounterToBeSetTo;
        if (this.UnitData.Immutable.MovementCausesReloadTimeToBeSetToMax)
          this.SetAttackRecharge(false, false, false);
      }

      this.IsMoving = false;
      this.IsDestinationAIBlocking = false;
    }
  }

}
