/*
 * Picks support targets for a unit on its current planet: where a civilian ship should hide, what
 * to clean up, swallow, rebuild, repair or assist, where an AI engineer should retreat, and which
 * enemies to hold with tractor beams. Each search walks a list from the unit's rollup or the
 * planet, filters candidates, and writes scratch values (WorkingRange, WorkingDistance,
 * WorkingHealthPercent, WorkingDamage) onto each candidate while comparing them. Results land in
 * shared state: ObjectToAssist and the target's AssistingObjects, MultiRepairObjects or
 * TractorBeamObjects. Each method returns an iteration count: 0 when it skipped the search, 1 or
 * more when it ran, which a caller-side circuit breaker uses to abort heavy ticks.
 */
using System;
using System.Collections.Generic;

public partial class ForegroundObject {
  #region AI System: Transports and Tractors
  /// <summary>
  /// Sends an unarmed, unoccupied ship with no destination toward the nearest allied force field,
  /// or failing that the nearest same-team command post, but only when that shelter is more than
  /// 1000 units away. Returns 1 only when the rollup exists and a shelter search ran.
  /// </summary>
  private int TryFindPlaceToHideAICivilianShip() {
    if ( this.IsWaitingAtFocalPoint ) return 0; //won't move away from a rally point to hide
    int newIterations = 0;

    if ( this.ObjectToAssist == null
        && (this.MultiRepairObjects == null 
          || this.MultiRepairObjects.Count == 0)
        && Mat.IsPointEmpty( this.DestinationPoint ) //like a FRD
        && this.UnitData.AttackPower == 0 //if a ground unit ever does auto-hide
      ) {
      //Alright, we found a civilian ship! Now, where can we hide for safeness?
      if ( this.CurrentRollup != null ) { 
        // Holds the closest shelter found so far; WorkingRange on each candidate is scratch space
        // overwritten in every search.
        ForegroundObject closestFF = null;
        newIterations = 1;
        for (int i = 0; i < this.CurrentRollup.AlliedForceFields.Count; i++) {
          ForegroundObject fo = this.CurrentRollup.AlliedForceFields[ i ];
          fo.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, fo.LocationCenter, -1 );
          if ( closestFF == null )
            closestFF = fo;
          else if ( closestFF.WorkingRange > fo.WorkingRange )
            closestFF = fo;
        }

        // Command posts are only considered when the rollup lists no allied force field at all.
        if ( closestFF == null ) {
          //no FF found, look for CP
          for ( int i = 0; i < this.CurrentPlanet.CommandPosts.Count; i++ ) {
            ForegroundObject fo = this.CurrentPlanet.CommandPosts[ i ];
            if ( !Player.AreSameTeam( fo.UnitData.PlayerNumber, this.UnitData.PlayerNumber ) )
              continue;
            fo.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, fo.LocationCenter, -1 );
            if ( closestFF == null )
              closestFF = fo;
            else if ( closestFF.WorkingRange > fo.WorkingRange )
              closestFF = fo;
          }
        }

        // A shelter within 1000 units counts as already close enough, so the ship stays put; for
        // example at range 800 nothing happens, while at 1500 the destination is set.
        if ( closestFF != null && closestFF.WorkingRange > 1000 ) {
          //something is not around here, but there is a safe place nearby, let's scoot on over there!
          this.SetDestination( closestFF.LocationCenter, false, false );
          // A rally point is only moved to the shelter when one is already set; an empty focal
          // point stays empty.
          if ( !Mat.IsPointEmpty( this.FocalPoint ) )
            this.FocalPoint = closestFF.LocationCenter;
        }
      }
    }
    return newIterations;
  }

  /// <summary>
  /// Chooses the nearest enemy remains or mine on this planet as the cleanup target. The current
  /// target is kept unless it left the planet or is being removed; a new search runs only when no
  /// target is held.
  /// </summary>
  private int TryFindCleanupTarget( bool isFRDRangeLimited ) {
    int newIterations = 0;
    // With negative energy the unit drops any target and does no search, so the result is 0.
    if ( this.PlayerHasNegativeEnergy ) {
      SetObjectToAssist( null, "cune", false );
      return newIterations;
    }
    if (this.ObjectToAssist != null 
      && (this.ObjectToAssist.CurrentPlanet != this.CurrentPlanet
          || this.ObjectToAssist.ToBeRemoved )) {
      SetObjectToAssist( null, "cu1", false );
    }
    if ( this.ObjectToAssist == null ) {
      List<ForegroundObject> toSearch = this.CurrentRollup.EnemyRemainsAndMines;
      bool isAI = this.UnitData.Player.Type == PlayerType.AI;
      // Zero means no distance limit; a limit is only applied for non-AI units that are not free
      // roaming, whose type has a positive secondary range, and not while the relative chart is
      // being exported.
      int secondaryEngineeringRange = 0;
      if ( !isAI && !IsFreeRoaming && this.UnitData.Immutable.SecondaryEngineeringRange > 0
        && !Game.Instance.IsExportingUnitRelativeChart ) {
        secondaryEngineeringRange = this.UnitData.Immutable.SecondaryEngineeringRange;
      }
      newIterations = 1;

      // Mines are only cleaned up in space held by this unit's team, judged by who owns the
      // orbital command station; with no station the planet never counts as ours.
      bool isMyPlanet = this.CurrentPlanet != null
        && this.CurrentPlanet.OrbitalCommandStation != null
        && Player.AreSameTeam( this.UnitData.PlayerNumber,
          this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber );

      ForegroundObject closestMaybe = null;
      for ( int i = 0; i < toSearch.Count; i++ ) {
        ForegroundObject thing = toSearch[i];
        if ( thing.CurrentPlanet != this.CurrentPlanet
          || thing.ToBeRemoved )
          continue;
        if ( thing.CloakingLevel == CloakingLevel.Full )
          continue;
        //if the thing is a mine and we're not in our space, don't bother
        if ( !isMyPlanet && thing.UnitData.Immutable.ShipType == ShipType.Mine )
          continue;
        //too far away from here, not going to do it!
        if ( isFRDRangeLimited && !Mat.BasicRangeCheck( this.LocationCenter, thing.LocationCenter, 80000 ) )
          continue;
        // The distance is cached on the candidate so the closest-so-far comparison below can read
        // it without recomputing.
        thing.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, thing.LocationCenter, secondaryEngineeringRange );
        if ( secondaryEngineeringRange > 0 && secondaryEngineeringRange < thing.WorkingDistance )
          continue;
        if ( closestMaybe == null || thing.WorkingDistance < closestMaybe.WorkingDistance ) {
          closestMaybe = thing;
        }
      }
      // If nothing qualifies, the field ends up null.
      objectToAssist = closestMaybe; //use directly to skip the clearing out half
    }
    return newIterations;
  }

  /// <summary>
  /// Chooses an enemy mobile unit to swallow, favouring the highest metal cost rather than the
  /// nearest, and registers this unit in the chosen target's AssistingObjects so allies skip it on
  /// later searches.
  /// </summary>
  private int TryFindTargetToSwallow() {
    int newIterations = 0;
    if ( PlayerHasNegativeEnergy ) {
      SetObjectToAssist( null, "cune", false );
      return newIterations;
    }
    if (this.ObjectToAssist != null 
      && (this.ObjectToAssist.CurrentPlanet != this.CurrentPlanet
          || this.ObjectToAssist.ToBeRemoved )) {
      SetObjectToAssist( null, "cu1", false );
    }
    if ( this.ObjectToAssist == null ) {
      List<ForegroundObject> toSearch = this.CurrentRollup.EnemyMobile;
      // Unlike the cleanup search, this range is taken from the type directly with no player or
      // free-roaming conditions; zero still means unlimited.
      int secondaryEngineeringRange = this.UnitData.Immutable.SecondaryEngineeringRange;
      newIterations = 1;

      ForegroundObject maybe = null;
      for ( int i = 0; i < toSearch.Count; i++ ) {
        ForegroundObject thing = toSearch[i];
        if ( thing.CurrentPlanet != this.CurrentPlanet
          || thing.ToBeRemoved )
          continue;
        if ( thing.CloakingLevel == CloakingLevel.Full ||
          !thing.UnitData.Immutable.CanBeTransported ||
          !thing.UnitData.Immutable.CanBeSwallowed )
          continue;
        // A swallower flagged for starships only accepts starships, and one not flagged accepts
        // only non-starships, because the two flags must match.
        if ( this.UnitData.Immutable.SwallowsEnemyStarshipsOnly != thing.UnitData.Immutable.IsStarship )
          continue;
        // A target already held by any same-team swallower is skipped; one held only by other
        // teams is still allowed.
        if ( thing.AssistingObjects != null && thing.AssistingObjects.Count > 0 ) {
          //skip if we're already being swallowed by someone
          bool sameTeam = false;
          for ( int j = 0; j < thing.AssistingObjects.Count; j++ ) {
            if ( Player.AreSameTeam( thing.AssistingObjects[ j ].UnitData.Player.Number,
              this.UnitData.Player.Number ) ) {
              sameTeam = true; break;
            }
          }
          if ( sameTeam )
            continue;
        }
        thing.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, thing.LocationCenter, secondaryEngineeringRange );
        if ( secondaryEngineeringRange > 0 && secondaryEngineeringRange < thing.WorkingDistance )
          continue;
        // WorkingDamage is reused as a priority score; ties keep the earlier candidate because the
        // comparison is strict.
        thing.WorkingDamage = thing.UnitData.MetalCost; //we'll call this the priority, though not free to cost
        if ( maybe == null || thing.WorkingDamage > maybe.WorkingDamage ) {
          maybe = thing;
        }
      }
      objectToAssist = maybe; //using the raw field to avoid entangling the assigning with the reading
      // The new target gets this unit added to its assister list, creating the list on first use.
      if ( this.objectToAssist != null ) {
        if ( this.objectToAssist.AssistingObjects == null )
          this.objectToAssist.AssistingObjects = new List<ForegroundObject>();
        this.objectToAssist.AssistingObjects.Add( this );
      }
    }
    return newIterations;
  }

  /// <summary>
  /// Chooses which remains this rebuilder should restore, scanning the remains lists of every
  /// permitted player on this planet. Own remains are always eligible; allied ones only for human
  /// players whose settings let them assist allies and whose ally allows it.
  /// </summary>
  private int TryFindRebuildTarget( bool isFRDRangeLimited ) {
    int newIterations = 0;
    // With negative energy the current target is dropped, yet the search still runs and later
    // keeps only remains marked to be rebuilt even in a brownout.
    bool negativeEnergy = false;
    if ( PlayerHasNegativeEnergy ) {
      negativeEnergy = true;
      SetObjectToAssist( null, "rbne", false );
    }
    if ( ObjectToAssist != null 
      && (ObjectToAssist.CurrentPlanet != CurrentPlanet
          || this.ObjectToAssist.ToBeRemoved )) {
      SetObjectToAssist( null, "rbm", false );
    }
    if ( ObjectToAssist == null && CurrentPlanet != null ) {
      bool isAI = this.UnitData.Player.Type == PlayerType.AI;
      bool isPlayer = !isAI;
      bool canAssistAllies = isPlayer && !this.UnitData.Player.GalaxySettings.EngineersDoNotAutoAssistAllies;
      ForegroundObject closestMaybe = null;
      int closestAssisters = 0;
      // The outer loop runs over every player slot; the inner loop scans that player's remains on
      // this planet.
      for ( int playerIter = 0; playerIter < Game.Instance.players.Length; playerIter++ ) {
        Player player = Game.Instance.players[playerIter];
        //this first check prevents playable AIs and human players from rebuilding each others remains without permission (so, partial support of co-op)
        if ( player.Type == PlayerType.AI != isAI )
          continue;
        //and...
        if ( player.Number != this.UnitData.PlayerNumber
            && ( !canAssistAllies 
              || !player.GalaxySettings.AllowAllyRebuildersToRebuildMyRemains ) )
          continue;

        List<ForegroundObject> toSearch = this.CurrentPlanet.PlayerUnits[player.Number].MyRemains;
        int secondaryEngineeringRange = 0;
        if ( !isAI && !IsFreeRoaming && this.UnitData.Immutable.SecondaryEngineeringRange > 0
          && !Game.Instance.IsExportingUnitRelativeChart ) {
          secondaryEngineeringRange = this.UnitData.Immutable.SecondaryEngineeringRange;
        }
        newIterations = 1;
        // Remains must be a few seconds old before anyone rebuilds them, and AI remains much
        // older. For example at game second 500 a human's window is 497, so remains created at
        // second 497 or later are skipped; for the AI the window is 380.
        int aiWindow = Game.Instance.GameSecond - 3;
        if (isAI)
          aiWindow -= 117; //since the player does better with rebuilds
        for ( int i = 0; i < toSearch.Count; i++ ) {
          ForegroundObject thing = toSearch[ i ];
          if ( thing.CurrentPlanet != CurrentPlanet
              || thing.ToBeRemoved )
            continue;
          if ( thing.ExistedSinceGameSecond >= aiWindow )
            continue;
          // Remains flagged as needing a command station are only rebuilt when the planet's
          // orbital command station belongs to the remains' own team.
          if ( thing.UnitData.Immutable.CannotBeRebuiltWithoutCommandStation 
              && ( thing.CurrentPlanet == null 
                  || thing.CurrentPlanet.OrbitalCommandStation == null
                  || !Player.AreSameTeam( 
                      thing.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber,
                      thing.UnitData.PlayerNumber ) ) )
            continue;

          if ( negativeEnergy && !thing.UnitData.Immutable.ShouldBeRebuiltEvenInABrownout )
            continue;

          //too far away from here, not going to do it!
          if ( isFRDRangeLimited && !Mat.BasicRangeCheck( this.LocationCenter, thing.LocationCenter, 80000 ) )
            continue;

          // While the planet's human command station death stall is active, remains that would
          // become a type causing that stall are skipped.
          if ( thing.UnitData.Immutable.RebuildsInto != ForegroundObjectType.None
              && DatabaseContent.ImmutableUnitTypes[(int)thing.UnitData.Immutable.RebuildsInto]
                .OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds > 0
              && thing.CurrentPlanet != null
              && thing.CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil > Game.Instance.GameSecond ) {
            continue;
          }

          thing.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, thing.LocationCenter, secondaryEngineeringRange );
          if ( secondaryEngineeringRange > 0 && secondaryEngineeringRange < thing.WorkingDistance )
            continue;

          // Remains that rebuild into a command station take priority: the scan of this player's
          // list stops there with that remains as the choice.
          if ( thing.UnitData.Immutable.RebuildsInto != ForegroundObjectType.None
              && DatabaseContent.ImmutableUnitTypes[(int)thing.UnitData.Immutable.RebuildsInto]
                .ShipType == ShipType.Command_Station ) {
            closestMaybe = thing;
            break;
          }

          // Counts other rebuilders already on the candidate, leaving this unit out so staying on
          // a target is not penalised.
          int assistingObjects = 0;
          if ( thing.AssistingObjects != null ) {
            for ( int j = 0; j < thing.AssistingObjects.Count; j++ ) {
              ForegroundObject obj = thing.AssistingObjects[ j ];
              if ( obj.FGObjectNumber == this.FGObjectNumber )
                continue; //skip
              if ( obj.UnitData.Immutable.RebuildsShips )
                assistingObjects++;
            }
          }
          // Tie-breaks in order: a candidate must have strictly fewer other rebuilders than the
          // current pick, must not lose an energy collector pick to a non-collector, must not
          // trade an in-range pick for an out-of-range one, and must be strictly closer. Once a
          // pick with zero other rebuilders is held, no later candidate passes the first test.
          if ( closestMaybe != null ) {
            if ( assistingObjects >= closestAssisters )
              continue;
            if ( closestMaybe.UnitData.Immutable.RebuildsInto == ForegroundObjectType.EnergyCollector 
                && thing.UnitData.Immutable.RebuildsInto != ForegroundObjectType.EnergyCollector )
              continue;
            if ( secondaryEngineeringRange > 0 
                && closestMaybe.WorkingDistance <= secondaryEngineeringRange
                && thing.WorkingDistance > secondaryEngineeringRange )
              continue;
            if ( closestMaybe.WorkingDistance <= thing.WorkingDistance ) //if the current is closer, and it is at least as good...
              continue;
          }

          closestMaybe = thing;
          closestAssisters = assistingObjects;
        }
      }
      // Assigned through the setter here, with an empty reason, unlike the cleanup search which
      // writes the field directly.
      SetObjectToAssist( closestMaybe, "", false );
    }
    return newIterations;
  }

  /// <summary>
  /// Fills MultiRepairObjects with damaged allies inside engineering range for units that repair
  /// several targets at once, then trims the list to the type's simultaneous cap by preference. The
  /// list is rebuilt from scratch on every call that searches.
  /// </summary>
  private int TryFindMultiRepairTargets( bool isFRDRangeLimited ) {
    int newIterations = 0;
    // A brownout or a recharging ability empties the list and skips the search.
    if ( PlayerHasNegativeEnergy || AbilityRechargeSeconds > 0 ) {
      if ( this.MultiRepairObjects != null )
        this.MultiRepairObjects.Clear();
      return newIterations;
    }
    if ( this.MultiRepairObjects == null )
      MultiRepairObjects = new List<ForegroundObject>();
    List<ForegroundObject> toSearch = this.CurrentRollup.AlliedUnits;
    // An empty allied list clears the targets through the else branch below.
    if ( toSearch.Count > 0 ) {
      this.MultiRepairObjects.Clear();
      int engineeringRange = this.UnitData.Immutable.EngineeringRange;
      newIterations = 1;

      bool onlyPlayer = this.ActionStatus == ActionStatus.Normal && UnitData.Player.GalaxySettings.EngineersDoNotAutoAssistAllies;
      bool isAI = this.UnitData.Player.Type == PlayerType.AI;
      for ( int i = 0; i < toSearch.Count; i++ ) {
        ForegroundObject other = toSearch[i];
        if ( other.Health <= 0 || other.ToBeRemoved
            || other.UnitData.CanBeRepaired == false )
          continue;
        if ( other.IsSelfBuilding )
          continue;
        // Units at full health with no engine damage have nothing to repair.
        if ( other.Health >= other.UnitData.MaxHealth && other.EngineDamage == 0 )
          continue;
        {
          // Recently damaged allies are left alone: 6 seconds for a non-AI owner, 30 for an AI
          // owner. For example a human unit damaged at second 100 is skipped through second 106
          // and eligible from 107.
          if ( other.LastDamagedGameSecond 
              + ( other.UnitData.Player.Type != PlayerType.AI ? 6 : 30 )
              >= Game.Instance.GameSecond )
            continue;
        }
        if ( other.UnitData.Immutable.ShipType == ShipType.Remains )
          continue;
        if ( onlyPlayer && other.UnitData.PlayerNumber != this.UnitData.PlayerNumber )
          continue;
        if ( isAI && !other.UnitData.Immutable.AIAutomaticallyAssistsConstruction )
          continue;
        if ( Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, other.LocationCenter, engineeringRange ) > engineeringRange )
          continue;
        //too far away from here, not going to do it!
        if ( isFRDRangeLimited && !Mat.BasicRangeCheck( this.LocationCenter, other.LocationCenter, 80000 ) )
          continue;
        // Free repairers do not auto-help golems of either kind.
        if ( this.UnitData.Immutable.RepairsAndAssistsForFree ) {
          switch ( other.UnitData.Immutable.ShipType ) {
            case ShipType.Golem:
            case ShipType.BrokenGolem:
              continue; //can't autohelp with Golems
          }
        }
        // Units that turn into another type at full health are not auto-repaired.
        if ( other.UnitData.Immutable.BecomesAtFullHealth != ForegroundObjectType.None )
          continue;
        this.MultiRepairObjects.Add( other );
        if ( UnitData.Immutable.SimultaneousRepairCap != 0 ) {
          other.WorkingDistance = 0;
          // WorkingHealthPercent must be set before the sort, because the comparator reads it.
          // WorkingDistance is zeroed so a stale value from another search cannot carry over.
          other.WorkingHealthPercent = (FInt)other.Health / (FInt)other.UnitData.MaxHealth;
        }
      }
      // Trimming only happens with a nonzero cap that is exceeded; a cap of 0 means no limit.
      if ( this.UnitData.Immutable.SimultaneousRepairCap != 0 
          && this.MultiRepairObjects.Count > this.UnitData.Immutable.SimultaneousRepairCap ) {
        FInt engineDamageThreshold = FInt.FromParts( 0, 750 );
        // The comparator returns 0 for the same object and for a tie either way, so List.Sort
        // gets a consistent order. For example, with a cap of 3 and 5 candidates, the sort
        // orders all 5 and the last 2 are dropped.
        this.MultiRepairObjects.Sort( (Left, Right) => {
          //prevent potential "object does not implement IComparable" exceptions by returning 0 for identical objects
          //http://msdn.microsoft.com/en-us/library/zw4w595w.aspx
          if ( Left.FGObjectNumber == Right.FGObjectNumber ) return 0;
          // GetIsObjPreferableToOtherObj returns true when its second object beats its first, so
          // this returns -1 when Left beats Right and 1 when Right beats Left, putting the
          // preferred units first. In this sort the damaged-and-irreplaceable slot is filled with
          // plain damaged status, and all distances are zero, so distance never decides.
          if ( GetIsObjPreferableToOtherObj( false, false, //just being in multi-repair overrides these
            Right, Right.UnitData.MetalCost,
            Right.EngineHealthRemaining < engineDamageThreshold,
            Right.WorkingHealthPercent < Mat.One, Left,
            Left.UnitData.MetalCost,
            Left.EngineHealthRemaining < engineDamageThreshold,
            Left.WorkingHealthPercent < Mat.One) )
            return -1;
          return GetIsObjPreferableToOtherObj( false, false,
            Left, Left.UnitData.MetalCost,
            Left.EngineHealthRemaining < engineDamageThreshold,
            Left.WorkingHealthPercent < Mat.One, Right,
            Right.UnitData.MetalCost,
            Right.EngineHealthRemaining < engineDamageThreshold,
            Right.WorkingHealthPercent < Mat.One)
            ? 1 : 0;
        } );
        // Removes everything past the cap, keeping the most preferred entries.
        MultiRepairObjects.RemoveRange( UnitData.Immutable.SimultaneousRepairCap,
          MultiRepairObjects.Count - UnitData.Immutable.SimultaneousRepairCap );
      }
    } else
      MultiRepairObjects.Clear();
    return newIterations;
  }

  /// <summary>
  /// Keeps or replaces this engineer's assist target among allied units, weighing repairs,
  /// self-building projects and build queues under the player's galaxy and per-planet engineer
  /// settings. First it drops targets that died, left the planet, are busy elsewhere, stopped
  /// self-building with the queue off, or were recently damaged when the player did not pick them.
  /// </summary>
  private int TryFindAssistTarget( bool isFRDRangeLimited ) {
    int newIterations = 0;
    bool willOnlyAssistQueues = this.UnitData.Player.GalaxySettings.EngineersDoNotAutoAssistQueues;
    bool preferAssistNonMil = this.UnitData.Player.GalaxySettings.EngineersPreferNonMilitary;
    bool onlyHealthy = this.UnitData.Player.GalaxySettings.EngineersDoNotAutoAssistLowPowerShips;
    if ( ObjectToAssist != null 
        && ( ObjectToAssist.Health <= 0
            || ObjectToAssist.CurrentPlanet != CurrentPlanet
            || ( ObjectToAssist.ObjectToAssist != null
                && ObjectToAssist.ObjectToAssist.Health
                    < ObjectToAssist.ObjectToAssist.UnitData.MaxHealth
                && !ObjectToAssist.HasAssistableBuildQueue
                && !ObjectToAssist.IsSelfBuilding )
            || ( ObjectToAssist.IsSelfBuilding
                && !ObjectToAssist.IsBuyQueueEnabled ) 
            || ( !ObjectToAssistSetByPlayer
                && ObjectToAssist.LastDamagedGameSecond 
                    + (ObjectToAssist.UnitData.Player.Type
                        != PlayerType.AI ? 6
                                          : 30 )
                    >= Game.Instance.GameSecond ) ) ) {
      SetObjectToAssist( null, "fsta", false );
      // AI engineers also clear their destination when the target is dropped, so they do not keep
      // travelling to it.
      if ( this.UnitData.Player.Type == PlayerType.AI ) {
        //if the AI has engineers without anything to do, have them clear their destination.
        //otherwise they may have gone somewhere and no longer need to
        this.ClearDestination( true );
      }
    }
    // Set when the current target is at full health but has an assistable queue the engineer may
    // keep helping; the search below then runs anyway and only switches to a candidate that needs
    // repair.
    bool compatConstructionRule = false; //see below!
    // A full-health target is only kept if it has buy categories and a build queue, and, when not
    // chosen by the player, an assistable queue that is not suspended for low reserves.
    if ( this.ObjectToAssist != null
        && this.ObjectToAssist.Health >= this.ObjectToAssist.UnitData.MaxHealth
        && this.ObjectToAssist.EngineDamage <= 0 ) {
      //this is so the AI doesn't just continue to assist full health stuff
      if ( ObjectToAssist.UnitData.Immutable.ShipType != ShipType.Remains
          || Player.AreSameTeam( ObjectToAssist.UnitData.PlayerNumber, UnitData.PlayerNumber ) ) {//remains cannot be auto-queued, and most other stuff does not have a queue
        if ( ObjectToAssist.UnitData.Immutable.BuyCategories.Length > 0
            && ObjectToAssist.UnitData.Immutable.HasBuildQueue ) {
          if ( !ObjectToAssistSetByPlayer ) {
            if ( !ObjectToAssist.HasAssistableBuildQueue
                || ObjectToAssist.GetEffectiveShouldSuspendSpendingDueToLowReserves() ) {
              SetObjectToAssist( null, "pus1", false );
              if ( this.UnitData.Player.Type == PlayerType.AI ) {
                this.ClearDestination( true );
              }
            } else
              compatConstructionRule = true;
          }
        } else {
          //no queue, so not buildable
          SetObjectToAssist( null, "pus2", false );
          if ( this.UnitData.Player.Type == PlayerType.AI ) {
            this.ClearDestination( true );
          }
        }
      }
    }
    // The search only runs when this unit has no target or is under the construction rule, and
    // nothing is assisting this unit itself.
    if ( ( ObjectToAssist == null
        || compatConstructionRule )
        && ( AssistingObjects == null 
        || AssistingObjects.Count == 0 ) ) {
      List<ForegroundObject> toSearch = this.CurrentRollup.AlliedUnits;
      bool isAI = this.UnitData.Player.Type == PlayerType.AI;
      int engineeringRange = 0;
      // Immobile units always use their engineering range; mobile ones only as non-AI,
      // non-free-roaming units with a positive range, outside chart export. Zero means no limit.
      if ( UnitData.MoveSpeed <= 0 
          || ( !isAI && !IsFreeRoaming //AI-controlled has FRDs, that we don't want to never stop assisting, so ignore FRD stuff.
                && this.UnitData.Immutable.EngineeringRange > 0
                && !Game.Instance.IsExportingUnitRelativeChart ) ) {
        engineeringRange = this.UnitData.Immutable.EngineeringRange;
      }

      newIterations = 1;
      // Range-limited searches cap the range at 80000, also replacing an unlimited range of zero.
      if ( isFRDRangeLimited && (engineeringRange == 0 || engineeringRange > 80000) )
        engineeringRange = 80000;
      bool onlyPlayer = this.ActionStatus == ActionStatus.Normal && UnitData.Player.GalaxySettings.EngineersDoNotAutoAssistAllies;

      // When teleporting is possible, distance is ignored in the preference comparison.
      bool canTele = this.UnitData.Immutable.UsesTeleportation 
        && Game.Instance.Options.HasTeleporting
        && this.CurrentRollup.EnemyTeleportPreventers.Count == 0;

      // A nonzero per-planet value replaces the galaxy-wide one; reading it creates an empty
      // per-planet settings entry when none exists yet.
      int prioritizeConstructing = this.UnitData.Player.GalaxySettings.EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge;
      {
        int planetNumber = this.CurrentRollup.Planet.PlanetNumber;
        if ( !this.UnitData.Player.PerPlanetSettings.ContainsKey( planetNumber ) )
          this.UnitData.Player.PerPlanetSettings[planetNumber] = new PlayerPlanetSettings();
        PlayerPlanetSettings perPlanetSettings = this.UnitData.Player.PerPlanetSettings[planetNumber];
        if ( perPlanetSettings.EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge != 0 )
          prioritizeConstructing = perPlanetSettings.EngineersDoNotAutoAssistSelfBuildingProjectsThisLarge;
      }
      // Engine health under 0.75 counts as substantial engine damage for the comparison.
      FInt veryDamaged = FInt.FromParts( 0, 750 ); //75% engine health

      newIterations += toSearch.Count; //super light, so nothing fancy
      ForegroundObject closestMaybe = null;
      int closestMaybeMetal = 0;
      bool closestMaybeHasTakenSubstantialEngineDamage = false;
      bool closestMaybeIsDamagedAndIrreplaceable = false;
      for ( int i = 0; i < toSearch.Count; i++ ) {
        ForegroundObject other = toSearch[ i ];
        // Skips dead units, this unit, units being removed, and units busy helping a damaged
        // target unless they are self-building.
        if ( other.Health <= 0 
            || ( other.ObjectToAssist != null
                && other.ObjectToAssist.Health < other.ObjectToAssist.UnitData.MaxHealth
                && !other.IsSelfBuilding )
            || other.ToBeRemoved 
            || other == this )
          continue; //a dead unit, ourselves, or one already busy helping something else
        //we only check for building if it is actually building -- otherwise we are setting ourselves to assist it in all kinds of other cases
        if ( other.IsSelfBuilding ) {
          if ( !other.IsBuyQueueEnabled )
            continue;
          if ( other.UnitData.Immutable.ShouldNotBeAutoAssistedDuringSelfBuilding )
            continue;
          if ( other.UnitData.Immutable.OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds > 0
              && other.CurrentPlanet != null
              && other.CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil > Game.Instance.GameSecond ) {
            continue;
          }
          // With the threshold set, self-building projects whose build rate reaches it are left
          // for manual assisting.
          if ( prioritizeConstructing > 0 && other.UnitData.BuildMetalPerSecond >= prioritizeConstructing )
            continue;
        }
        bool nothingToRepair = true;
        // A damaged repairable unit still counts as having nothing to repair when its repair rate
        // reaches the same threshold.
        if ( ( other.Health < other.UnitData.MaxHealth || other.EngineDamage != 0 )
            && other.UnitData.CanBeRepaired )
          nothingToRepair = prioritizeConstructing > 0 && other.UnitData.RepairMetalPerSecond >= prioritizeConstructing;
        if ( nothingToRepair && !other.IsSelfBuilding
            && ( !other.HasAssistableBuildQueue || willOnlyAssistQueues ) )
          continue; //nothing to repair and no queue we are allowed to help with
        if ( onlyHealthy && !other.IsBuyQueueEnabled )
          continue;
        if ( other.LastDamagedGameSecond + 
          (other.UnitData.Player.Type != PlayerType.AI ? 6
                                          : 30 )
            >= Game.Instance.GameSecond ) {
          continue; //only assist if the friendly ship HASN'T BEEN DAMAGED RECENTLY
        }
        if ( other.UnitData.Immutable.ShipType == ShipType.Remains )
          continue; //skip remains -- need to skip rebuildable remains...but if the remains are of someone else, definitely don't assist them, and if our own team, let the MyRemains list deal with it
        if ( onlyPlayer && other.UnitData.PlayerNumber != this.UnitData.PlayerNumber )
          continue;
        if ( isAI && !other.UnitData.Immutable.AIAutomaticallyAssistsConstruction )
          continue;
        if ( other.GetEffectiveShouldSuspendSpendingDueToLowReserves() )
          continue;
        if ( engineeringRange > 0 
              && !Mat.BasicRangeCheck( LocationCenter, other.LocationCenter, engineeringRange ) )
          continue;
        // Once the best pick has its buy queue enabled, candidates without one are never
        // considered.
        if ( closestMaybe != null ) {
          if ( closestMaybe.IsBuyQueueEnabled && !other.IsBuyQueueEnabled )
            continue; //if the currently candidate is buyables, but they are not having things built, DO NOT BE HERE
        }
        if ( closestMaybe != null 
            && preferAssistNonMil && !closestMaybe.UnitData.Immutable.IsUnofficialMobileMilitary
            && other.UnitData.Immutable.IsUnofficialMobileMilitary ) {
          //it is mil, and we don't like mil, so skip
          continue;
        }
        // Distances within the unit's own engineering range collapse to zero so they tie; farther
        // ones are shifted right by 12, dividing by 4096, so 20000 becomes 4.
        other.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, other.LocationCenter, engineeringRange );
        if ( engineeringRange > 0 && engineeringRange < other.WorkingDistance )
          continue; //for FRDs / attack moves / etc this tells us we're too far away for a safe work query
        
        //squeeze it down for better math
        if ( other.WorkingDistance < UnitData.Immutable.EngineeringRange )
          other.WorkingDistance = 0; //just make it zero, everything is in range, not any ONE thing can be such an outlier as to go above the etc thing
        else
          other.WorkingDistance >>= 12; //bump all the things away from the leftmost bit

        // The health fraction is cached on the candidate for GetIsObjPreferableToOtherObj, which
        // reads it from both objects.
        other.WorkingHealthPercent = (FInt)other.Health / (FInt)other.UnitData.MaxHealth;
        bool currentIsDamagedAndIrreplaceable = other.WorkingHealthPercent < Mat.One 
          && other.UnitData.Immutable.IrreplaceableRelativeValue > 0;
        int currentMetal = other.UnitData.MetalCost;
        bool currentHasTakenSubstantialEngineDamage = other.EngineHealthRemaining < veryDamaged;
        bool shouldReplaceCurrentClosest = false;
        if ( closestMaybe == null )
          shouldReplaceCurrentClosest = true;
        else {
          shouldReplaceCurrentClosest = GetIsObjPreferableToOtherObj( preferAssistNonMil, canTele,
            closestMaybe, closestMaybeMetal,
            closestMaybeHasTakenSubstantialEngineDamage,
            closestMaybeIsDamagedAndIrreplaceable, other,
            currentMetal,
            currentHasTakenSubstantialEngineDamage,
            currentIsDamagedAndIrreplaceable);
        }
        if ( shouldReplaceCurrentClosest ) { //never closest before and in range, or the closest distance
          closestMaybe = other;
          closestMaybeHasTakenSubstantialEngineDamage = currentHasTakenSubstantialEngineDamage;
          closestMaybeIsDamagedAndIrreplaceable = currentIsDamagedAndIrreplaceable;
          closestMaybeMetal = currentMetal;
        }
      }
      // Both assister lists are created before their counts are compared below.
      if ( closestMaybe != null && closestMaybe.AssistingObjects == null )
        closestMaybe.AssistingObjects = new List<ForegroundObject>();
      if ( this.ObjectToAssist != null && this.ObjectToAssist.AssistingObjects == null )
        this.ObjectToAssist.AssistingObjects = new List<ForegroundObject>();
      // A switch needs a candidate different from the current target, a target not chosen by the
      // player, and either no current target, a current target with more than six assisters above
      // the candidate's, or the construction rule with a damaged candidate. For example 10
      // assisters against a candidate with 3 switches, since 10 > 9, but against 4 it does not.
      if ( closestMaybe != null
          && ( this.ObjectToAssist == null
            || !this.ObjectToAssistSetByPlayer )
          && closestMaybe != this.ObjectToAssist
          && ( this.ObjectToAssist == null 
            || this.ObjectToAssist.AssistingObjects.Count > closestMaybe.AssistingObjects.Count + 6
            || ( compatConstructionRule 
                && (closestMaybe.Health < closestMaybe.UnitData.MaxHealth
                    || closestMaybe.EngineDamage > 0 ) ) ) ) 
        SetObjectToAssist( closestMaybe, "ft", false );
    }
    return newIterations;
  }

  /// <summary>
  /// Returns true when Obj should replace OtherObj. Criteria in order: non-military preference when
  /// enabled, fewer assisters, smaller WorkingDistance unless teleporting, damaged and
  /// irreplaceable, buy queue enabled, health below half the other's, substantial engine damage,
  /// and more than double the metal cost. A full tie returns false, so the current pick stays.
  /// </summary>
  private static bool GetIsObjPreferableToOtherObj( bool PreferAssistNonMilitary,
    bool RepairerIsTeleporting,
    ForegroundObject OtherObj,
    int OtherObjMetal,
    bool OtherObjHasTakenSubstantialEngineDamage,
    bool OtherObjIsDamagedAndIrreplaceable,
    ForegroundObject Obj,
    int ObjMetal,
    bool ObjHasTakenSubstantialEngineDamage,
    bool ObjIsDamagedAndIrreplaceable ) {
    if ( PreferAssistNonMilitary ) {
      if ( OtherObj.UnitData.Immutable.IsUnofficialMobileMilitary
          != Obj.UnitData.Immutable.IsUnofficialMobileMilitary ) {
        // Obj wins exactly when OtherObj is the military one.
        return OtherObj.UnitData.Immutable.IsUnofficialMobileMilitary;
      }
    }
    int objAssists = Obj.AssistingObjects == null ? 0 : Obj.AssistingObjects.Count;
    int otherObjAssists = OtherObj.AssistingObjects == null ? 0 : OtherObj.AssistingObjects.Count;
    if ( objAssists != otherObjAssists ) {
      return objAssists < otherObjAssists;
    } else {
      if ( !RepairerIsTeleporting ) {
        if ( Obj.WorkingDistance != OtherObj.WorkingDistance ) {
          return Obj.WorkingDistance < OtherObj.WorkingDistance;
        }
      }
      if ( ObjIsDamagedAndIrreplaceable != OtherObjIsDamagedAndIrreplaceable ) {
        return ObjIsDamagedAndIrreplaceable;
      } else if ( Obj.IsBuyQueueEnabled != OtherObj.IsBuyQueueEnabled ) {
        return Obj.IsBuyQueueEnabled;
      } else if ( Obj.WorkingHealthPercent.RawValue < ( OtherObj.WorkingHealthPercent.RawValue >> 1 ) ) {
        return true;
      } else if ( OtherObj.WorkingHealthPercent.RawValue < ( Obj.WorkingHealthPercent.RawValue >> 1 ) ) {
        return false;
      } else if ( ObjHasTakenSubstantialEngineDamage != OtherObjHasTakenSubstantialEngineDamage ) {
        return ObjHasTakenSubstantialEngineDamage;
      } else if ( ObjMetal > ( OtherObjMetal << 1 ) ) {
        return true;
      } else if ( OtherObjMetal > ( ObjMetal << 1 ) ) {
        return false;
      } else return false;
    }
  }

  /// <summary>
  /// Sends an engineer along the shortest wormhole path to the nearest friendly planet, returning
  /// true when a path was found and assigned. A unit whose first command is already a wormhole move
  /// is left alone and returns false.
  /// </summary>
  private bool CheckForAIEngineerRetreat() {
    if ( this.CurrentCommands != null && this.CurrentCommands.Count > 0
      && this.CurrentCommands[ 0 ].Type == UnitCommandType.Wormhole ) {
      return false; //so the AI doesn't autowormhole.  this may or may not still be necessary
    }
    List<Planet> path = Game.Instance.GetPathToNearestFriendlyPlanetSimOnly( this, false );
    if ( path.Count > 0 ) { //if we've found a safe place to hide, let's dash over there!
      Game.Instance.SetWormholePathForShip( this, path );
      return true;
    }
    return false;
  }

  /// <summary>
  /// Maintains this unit's tractor beams: releases held objects that no longer qualify, pulls the
  /// rest to this planet, and grabs new enemy mobile units in range until the beam count is filled.
  /// Returns 1 plus the held and scanned counts.
  /// </summary>
  public int TryTractorBeams() {
    int newIterations = 1;
    // In a brownout, or when tractor jammers are on the planet and the team check fails, every
    // held object is released.
    if ( PlayerHasNegativeEnergy
      || ( CurrentPlanet != null && CurrentPlanet.FgAITractorJammers.Count > 0
          && !GetIsOnPlayersTeam( 8 ) ) ) {
      //check for dropping them if we aren't wanting to do it anymore
      if ( TractorBeamObjects != null ) {
        // Stepping i back after each call keeps the index at zero, so the loop ends only when the
        // list count drops to zero.
        for ( int i = 0; i < TractorBeamObjects.Count; i++ ) {
          RemoveTractorBeamObject( TractorBeamObjects[ i ] );
          i--;
        }
      }
    } else if ( this.CloakingLevel != CloakingLevel.Full ) {
      if ( TractorBeamObjects == null )
        TractorBeamObjects = new List<ForegroundObject>();


      //drop the dead, hidden, unmovable or shielded ones, and bring the rest along to our planet
      newIterations += TractorBeamObjects.Count; //add the ones that we're tractoring, regardless of if its a warped ship, a dead ship or whatnot -- otherwise this thing can overload and totally wreck the game, especially in the missile situation!
      for ( int i = 0; i < TractorBeamObjects.Count; i++ ) {
        ForegroundObject fo = TractorBeamObjects[ i ];
        // Held objects are released once they die, fully cloak, are removed, are not fully faded
        // in, cannot move, or sit under a force field.
        if ( fo.Health <= 0
          || fo.CloakingLevel == CloakingLevel.Full
          || fo.ToBeRemoved
          || fo.FadeInAmount < 0xFF
          || fo.EffectiveMoveSpeed <= 0
          || fo.ProtectingForceField != null ) {
          RemoveTractorBeamObject( fo );
          // Releasing a held object flags this unit for an AI refresh.
          this.IsAIRefreshNeededNonSim = true;
          i--;
          continue;
        }

        // Held objects follow the tractoring unit to its planet.
        if ( fo.CurrentPlanet != this.CurrentPlanet )
          fo.SetCurrentPlanet( this.CurrentPlanet, true, true );
      }


      List<ForegroundObject> toSearch = this.CurrentRollup.EnemyMobile;

      //grab another?
      if ( TractorBeamObjects.Count < UnitData.Immutable.NumberTractorBeams
          && toSearch.Count > 0 ) {
        int tractorBeamRange = UnitData.Immutable.TractorBeamRange;
        int i;
        Planet planet = this.CurrentPlanet;
        for ( i = 0; i < toSearch.Count; i++ ) {
          ForegroundObject other = toSearch[ i ];
          if ( other.Health <= 0 || other.ToBeRemoved
              || other.CloakingLevel == CloakingLevel.Full
              || other.UnitData.Immutable.IsImmuneToTractorBeams
              || other.FadeInAmount < 0xFF
              || other.ProtectingForceField != null
              || other.ToBeRegeneratedOnAnotherPlanet )
            continue;
          if ( other.CurrentPlanet != planet )
            continue;
          // Skips units already held, units whose type cannot move, and units that currently
          // cannot move when this unit cannot move either.
          if ( other.HeldByTractorBeam != null
              || other.UnitData.MoveSpeed <= 0
              || ( other.EffectiveMoveSpeed <= 0
                  && this.UnitData.MoveSpeed <= 0 ) )
            continue;
          if ( tractorBeamRange < Mat.ApproxDistanceBetweenPointsFast( LocationCenter, other.LocationCenter, tractorBeamRange ) )
            continue;
          AddTractorBeamObject( other );
          if ( TractorBeamObjects.Count >= UnitData.Immutable.NumberTractorBeams )
            break;
        }
        // i is the index where the scan stopped, so the count of candidates looked at is added.
        newIterations += i; //so big loops gets caught by the new circuit breaker
        // When every beam is full, a non-AI player with mobile tractor rallying enabled triggers a
        // rally check, creating this planet's settings entry when missing.
        if ( TractorBeamObjects.Count >= UnitData.Immutable.NumberTractorBeams ) {
          if ( UnitData.Player != null
              && UnitData.Player.Type != PlayerType.AI
              && CurrentPlanet != null
              && CurrentRollup != null
              && CurrentMyRollup != null
              && UnitData.Player.GalaxySettings != null
              && UnitData.Player.GalaxySettings.MobileTractorsRally ) {
            if ( !UnitData.Player.PerPlanetSettings.ContainsKey( CurrentPlanet.PlanetNumber ) )
              UnitData.Player.PerPlanetSettings.Add( CurrentPlanet.PlanetNumber, new PlayerPlanetSettings() );
            PlayerPlanetSettings perPlanetSettings = UnitData.Player.PerPlanetSettings[CurrentPlanet.PlanetNumber];
            CheckForRally( IsFreeRoaming, IsAttackMoving, perPlanetSettings, true );
          }
        }
      }
    }
    //the return here is for the circuit breaker to abort
    return newIterations;
  }
  #endregion
}
