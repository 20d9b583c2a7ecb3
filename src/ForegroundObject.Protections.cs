#pragma warning disable 0162
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ForegroundObject
{
    /// <summary>
    /// Returns the total steps during the funciton,
    /// used to calculate performance per tick
    /// </summary>
    /// <param name="IsInitialLoad">
    /// If this is the initial load, we skip on performance
    /// checks since there are none to be made.
    /// </param>
    public int TryProtections( bool IsInitialLoad )
    {
      // Returns a work count for throttling: 1 for the call, plus one per entry walked in each
      // list below. Nothing is dropped on the initial load, so links restored with a save are
      // kept.
      int steps = 1; 
      if ((IsBuyQueueEnabled == false || HasSupply == false) && IsInitialLoad == false)
            {
        // Losing supply, or having the buy queue off, drops every outgoing support link so none
        // keeps going while the unit can't act.
        steps++; 
        if (ObjectToAssist != null)
          SetObjectToAssist(null, "ns", false);
        if (MultiRepairObjects != null && MultiRepairObjects.Count > 0)
          MultiRepairObjects.Clear();
        if (TractorBeamObjects != null)
        {
          steps += TractorBeamObjects.Count;
          for ( int i = 0; i < TractorBeamObjects.Count; i++ )
          {
            ForegroundObject target = TractorBeamObjects[i];
            // RemoveTractorBeamObject takes the entry out of TractorBeamObjects, so i is stepped
            // back to read the new occupant of the same slot. If that call ever stops removing the
            // entry, this loop never ends.
            RemoveTractorBeamObject(target); 
            i--;
          }
        }
        if (TachyonBeamObjects != null)
          TachyonBeamObjects.Clear();
        if (CloakingBoostObjects != null)
          CloakingBoostObjects.Clear();
        if (MunitionsBoostObjects != null)
        {
          steps += MunitionsBoostObjects.Count;
          for (int i = 0; i < MunitionsBoostObjects.Count; i++)
          {
            ForegroundObject obj = MunitionsBoostObjects[i];
            // Munitions boosts are reset outright on each target, not taken back by an amount,
            // before the list is cleared.
            obj.InternalMunitionsBoostedAmount = Mat.Zero;
          }
          MunitionsBoostObjects.Clear();
        }
        if (ArmorBoostObjects != null)
        {
          steps += ArmorBoostObjects.Count;
          for (int i = 0; i < ArmorBoostObjects.Count; i++)
          {
            ForegroundObject obj = ArmorBoostObjects[i];
            // Armor boosts are counted per source, so each source takes back only its own one. The
            // target's AI then refreshes so it sees the lower count.
            obj.InternalArmorBoostedCount--;
            obj.IsAIRefreshNeededNonSim = true;
          }
          ArmorBoostObjects.Clear();
        }
      }
      // The destination is spread only once per order, and only for a plain move in a group. Units
      // that chase a kill target or follow another object keep their exact point.
      if (!HasCheckedDestination && !Mat.IsPointEmpty(DestinationPoint) && CurrentRollup != null
        && (!ShouldChaseObjectToKill || ObjectToKill == null) && OtherObjectToMoveTowards == null
          && IsInitialLoad == false
         )
      {
        steps++;
        // Set before any work so this unit doesn't run the spread again for the same order.
        HasCheckedDestination = true;
        bool seekAPath;
        // A unit with a CoordinatingShip, or whose first command is Assist, GetInTransport or
        // Wormhole, keeps its exact point, as that point belongs to someone else.
        if ( CoordinatingShip != null )
          seekAPath = false;
        else
        {
          seekAPath = true;
          if (CurrentCommands != null && CurrentCommands.Count > 0)
          {
            switch (CurrentCommands[0].Type)
            {
              case UnitCommandType.Assist:
              case UnitCommandType.GetInTransport:
              case UnitCommandType.Wormhole:
                  seekAPath = false;
                  break;
            }
          }
        }

        if (seekAPath)
        {
          // These buffers are shared, so they are cleared before use. A zero in
          // sameDestinationLastX and sameDestinationLastY marks an angle that has no stored result
          // yet.
          sameDestinationObjects.Clear();
          sameDestinationSet.Clear();
          for (int i = 0; i < sameDestinationLastX.Length; i++)
            sameDestinationLastX[i] = 0;
          for (int i = 0; i < sameDestinationLastY.Length; i++)
            sameDestinationLastY[i] = 0;
          
          ZenmevelPoint theirDest = DestinationPoint;

          // Gathers every other mobile unit in the rollup with the same exact destination. Each
          // gets its spread destination from this call, and none runs the spread itself.
          steps += CurrentRollup.MobileNonTeleportingUnits.Count;
          for ( int i = 0; i < CurrentRollup.MobileNonTeleportingUnits.Count; i++ )
          {
            ForegroundObject obj = CurrentRollup.MobileNonTeleportingUnits[i];
            if (obj == this)
              continue;
            // Direct compare, since these should be PRECISELY aligned if they are from the same origin
            if (obj.DestinationPoint.X != theirDest.X || obj.DestinationPoint.Y != theirDest.Y)
              continue;
            if (obj.ShouldChaseObjectToKill && obj.ObjectToKill != null || obj.OtherObjectToMoveTowards != null )
              continue;
            // Units that share this unit's CoordinatingShip are left out. When CoordinatingShip is
            // null, a unit with no CoordinatingShip is still taken in, because the test needs the
            // partner to be non-null.
            if ( obj.CoordinatingShip != null && obj.CoordinatingShip == CoordinatingShip )
              continue;

            obj.HasCheckedDestination = true; //at this point we know we're going to give him his orders from us
            sameDestinationObjects.Add(obj);
            // WorkingToBeSkipped is scratch data for the spacing loop, so it is reset here.
            obj.WorkingToBeSkipped = false;
          }

          // The spread happens only when more units than the named threshold share the point.
          // Fewer than that stack on the point without being spread.
          if (sameDestinationObjects.Count > OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)
          {
            // This unit is added last, so it is placed after every matched unit.
            sameDestinationObjects.Add(this);
            int index = 0;
            FInt radians = Mat.Zero;
            ForegroundObject tooClose = null;
            int distToMove;
            int dist;
            int minDist;
            // This is a rough cost of the placement passes: n + set size × n. It is added to steps
            // and capped at short.MaxValue so a large group can't overflow the count.
            long distSteps = sameDestinationObjects.Count + ((long)sameDestinationSet.Count * (long)sameDestinationObjects.Count);

            if (distSteps < short.MaxValue)
              steps += (int)distSteps;
            else
              steps += short.MaxValue;
            
            for (int i = 0; i < sameDestinationObjects.Count; i++)
            {
              ForegroundObject obj = sameDestinationObjects[i];

              // Each unit takes a random angle from 0 to 359, in whole degrees, from the sim
              // random stream. That index also picks the slot in the LastX and LastY arrays, so
              // both arrays need at least 360 entries.
              index = Game.Instance.GameRandomSim.Next(0, 360);

              // If an earlier unit on this same angle already found a free spot, this unit starts
              // from that spot instead of pushing out from the centre again. A stored X or Y of
              // exactly 0 counts as unused.
              if (sameDestinationLastX[index] != 0 && sameDestinationLastY[index] != 0)
              { //angle we've used before, so use that destination
                obj.WorkingDestination.X = sameDestinationLastX[index];
                obj.WorkingDestination.Y = sameDestinationLastY[index];
              }
              else
                obj.WorkingDestination = theirDest;//this is a new angle, start at the base destination

              // The step is twice LoneUnitRadius. For example, a radius of 30 gives a step of 60.
              distToMove = obj.UnitData.Immutable.LoneUnitRadius; 
              distToMove += distToMove;

              int tooCloseCount = 0;
              // Skip marks and last distances are reset for each new unit, since they only apply
              // to one moving working point.
              for (int j = 0; j < sameDestinationSet.Count; j++)
              {
                ForegroundObject other = sameDestinationSet[j];
                other.WorkingToBeSkipped = false;
                other.WorkingDistance = -1;
              }
              while (true)
              {
                tooClose = null;
                steps += sameDestinationSet.Count;
                for (int j = 0; j < sameDestinationSet.Count; j++)
                {
                  ForegroundObject other = sameDestinationSet[j];
                  if (other == obj)
                    continue;
                  // An exact match on the same point counts as a hit at once, even for others that
                  // are marked to skip.
                  if (other.DestinationPoint == obj.WorkingDestination) //super close comparison!
                  { //the exact same spot is being used, so back us away immediately
                    tooClose = other;
                    break;
                  }
                  if (other.WorkingToBeSkipped)
                    continue;

                  // The clearance is the sum of both lone radii. The second term is this unit's
                  // radius, not obj's, even when obj is another unit.
                  minDist = (other.UnitData.Immutable.LoneUnitRadius + UnitData.Immutable.LoneUnitRadius); 

                  // The cap passed here is minDist, so dist is only exact enough to compare
                  // against minDist.
                  dist = Mat.ApproxDistanceBetweenPointsFast(other.DestinationPoint, obj.WorkingDestination, minDist);

                  if (dist < minDist)
                  { //so close
                    other.WorkingDistance = dist;
                    tooClose = other;
                    break;
                  }
                  else 
                  { //OK, far enough away, but also use this as an opportunity to see
                    // If a placed unit is now farther away than on the last pass, it is marked so
                    // later passes skip the distance test, since the point keeps moving away from
                    // it along the same ray. The first test only records the distance, because
                    // WorkingDistance starts at -1.
                    if ( dist > other.WorkingDistance && other.WorkingDistance >= 0 )
                    //if we're further away than the distance we were *last* tested against,
                    //skip this bugger in later passes, the triangle inequality means he's never going to be too close then
                      other.WorkingToBeSkipped = true;

                    other.WorkingDistance = dist;
                  }
                }
                if (tooClose != null)
                {
                  radians = Mat.DegreesToRadiansF(index);

                  int shiftX, shiftY;
                  // The point is pushed along the chosen angle by the blocker's CollisionShiftBy
                  // plus 20 plus the step. For example, with a shift of 10, a step of 60 and an
                  // angle of 0°, X moves by +90.
                  shiftX = ((tooClose.UnitData.Immutable.CollisionShiftBy + 20 + distToMove) * Mat.Cos(radians)).IntValue;
                  shiftY = ((tooClose.UnitData.Immutable.CollisionShiftBy + 20 + distToMove) * Mat.Sin(radians)).IntValue;
                  obj.WorkingDestination.X += shiftX;
                  obj.WorkingDestination.Y += shiftY;
                  
                  tooCloseCount ++;
                  // After every third hit the step grows by the unit's CollisionShiftBy, so a
                  // crowded ray spreads out faster. This loop ends only once no placed unit is too
                  // close.
                  if (tooCloseCount > 2) {
                      tooCloseCount = 0;
                      distToMove += obj.UnitData.Immutable.CollisionShiftBy;
                  }
                }
                else
                {
                  // The free spot is stored for this angle so the next unit on the same angle
                  // starts here.
                  sameDestinationLastX[index] = obj.WorkingDestination.X;
                  sameDestinationLastY[index] = obj.WorkingDestination.Y;
                  break;
                }
              }
              if (obj.CurrentCommands != null && obj.CurrentCommands.Count > 0)
              { //update the command target to be the new, re-routed, destination 
                UnitCommand cmd = obj.CurrentCommands[0];
                // A Move command whose target is still the old shared point is repointed, so a
                // later refresh of the command doesn't send the unit back to the stack.
                if (cmd.Type == UnitCommandType.Move && cmd.TargetPoint == obj.DestinationPoint)
                  cmd.TargetPoint = obj.WorkingDestination;
              }
              //Receive the new destination
              obj.SetDestinationInner(obj.WorkingDestination, false);
              obj.IsAIRefreshNeededNonSim = true;
              // The unit is added to the placed set only after it is placed, so each unit is
              // tested only against units placed before it.
              sameDestinationSet.Add(obj);
            }
          }

          // The buffers are left empty so the next caller starts clean. Only the LastX and LastY
          // arrays are reset at the start.
          sameDestinationObjects.Clear();
          sameDestinationSet.Clear();
        }
      }
      if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.EnemyToAll)
      { //minor faction enemies don't care about protections
      }
      else
      {
        // This cover applies only to non-AI players in Normal status. For any other unit the field
        // keeps whatever value it had.
        if (CurrentRollup != null && UnitData.Player.Type != PlayerType.AI && this.ActionStatus == ActionStatus.Normal)
        {
          ProtectingHumanOnlyAttackReducingForceField = null;
          if (UnitData.Immutable.CreatesForceField && IsForceFieldOn && UnitData.Immutable.IsHumanOnlyAttackReducingForceField)
            ProtectingHumanOnlyAttackReducingForceField = this; //we're answer

          List<ForegroundObject> list = CurrentRollup.AlliedForceFields;
          ForegroundObject best = null;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject field = list[i];
            if (!field.UnitData.Immutable.IsHumanOnlyAttackReducingForceField || !field.IsForceFieldOn)
              continue;

            if (Mat.ApproxDistanceBetweenPointsFast(field.LocationCenter, LocationCenter, field.CurrentForceFieldRadius) > field.CurrentForceFieldRadius)
              continue; // not in range
            
            if (best == null)
              best = field;
            else
            {
              // A field replaces the current best only if it fully contains the best's circle: the
              // distance between centres plus the best's radius is less than its own radius.
              // Otherwise the first field found in range stays the best.
              if (Mat.ApproxDistanceBetweenPointsFast(field.LocationCenter, best.LocationCenter, -1) + best.CurrentForceFieldRadius < field.CurrentForceFieldRadius)
                //in this case the current best is entirely contained in the new field -- the new field is the best field!
                best = field;
            }
          }
          if (best != null)
            ProtectingHumanOnlyAttackReducingForceField = best;
        }

        if (CurrentRollup != null)
        {  //generic FFs protect against anything that isn't going to be our friend HOAR FFs
          ProtectingForceField = null;
          // A human-only field that was found takes priority. Otherwise the unit's own live field
          // counts, and then any live allied field may override it.
          if (ProtectingHumanOnlyAttackReducingForceField != null)
            ProtectingForceField = ProtectingHumanOnlyAttackReducingForceField;
          else if (UnitData.Immutable.CreatesForceField && IsForceFieldOn)
            ProtectingForceField = this;

          if (ProtectingForceField == null || !ProtectingForceField.UnitData.Immutable.IsHumanOnlyAttackReducingForceField)
          {
            //In addition to the above, also check to see if there might be a friendly force field, which is closer to this thing
            List<ForegroundObject> list = CurrentRollup.AlliedForceFields;
            ForegroundObject best = null;
            steps += list.Count;
            for (int i = 0; i < list.Count; i++)
            {
              ForegroundObject field = list[i];
              if (!field.IsForceFieldOn)
                continue;

              if (Mat.ApproxDistanceBetweenPointsFast(field.LocationCenter, LocationCenter, field.CurrentForceFieldRadius) > field.CurrentForceFieldRadius)
                continue; // not in range

              if (best == null)
                best = field;
              else
              {
                if (Mat.ApproxDistanceBetweenPointsFast(field.LocationCenter, best.LocationCenter, -1) + best.CurrentForceFieldRadius < field.CurrentForceFieldRadius)
                  //in this case the current best is entirely contained in the new field -- the new field is the best field!
                  best = field;
              }
            }
            if (best != null)
              ProtectingForceField = best;
          }
        }

        // A unit that fires counter missiles covers itself only while it is built, its buy queue
        // is on and it has supply. Otherwise the first allied provider in range is used, in list
        // order.
        if (UnitData.Immutable.FiresCounterMissiles && IsSelfBuilding == false && IsBuyQueueEnabled && HasSupply)
          ProtectingCounterMissile = this; //must be this one!
        else if (CurrentRollup != null)
        { //otherwise, see if some other ship in the group fits the bill
          ProtectingCounterMissile = null;
          List<ForegroundObject> list = CurrentRollup.AlliedCounterMissiles;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved 
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false)
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingCounterMissile = markerObject;
            break; //we found one!
          }
        }

        // Every finite-counter unit in range is collected, not just the first. The list is created
        // on first use and kept for reuse.
        if (CurrentRollup != null)
        {
          if (ProtectingFiniteCounters != null)
            ProtectingFiniteCounters.Clear();
          //See if some other ship in the group fits the bill
          List<ForegroundObject> list = CurrentRollup.AlliedFiniteCounters;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false)
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            if (ProtectingFiniteCounters == null)
              ProtectingFiniteCounters = new List<ForegroundObject>();
            ProtectingFiniteCounters.Add(markerObject);
          }
        }

        if (UnitData.Immutable.FiresCounterDarkMatterFlares && IsSelfBuilding == false && IsBuyQueueEnabled && HasSupply)
          ProtectingCounterDarkMatter = this; //must be this one!
        else if (CurrentRollup != null)
        { //otherwise, see if some other ship in the group fits the bill
          ProtectingCounterDarkMatter = null;
          List<ForegroundObject> list = CurrentRollup.AlliedCounterNegativeEnergy;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false
              )
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingCounterDarkMatter = markerObject;
            break; //we found one!
          }
        }

        // This is cleared first, with no self check, so it stays null when there is no rollup. The
        // others above keep their old value in that case.
        ProtectingCounterSniper = null;
        if (CurrentRollup != null)
        {
          //See if some other ship in the group fits the bill
          List<ForegroundObject> list = CurrentRollup.AlliedCounterSniper;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false
              )
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingCounterSniper = markerObject;
            break; //we found one!
          }
        }

        if (UnitData.Immutable.ReducesLazers && IsSelfBuilding == false && IsBuyQueueEnabled && HasSupply)
          ProtectingLaserReducer = this; //must be this one!
        else if (CurrentRollup != null)
        { //otherwise, see if some other ship in the group fits the bill
          ProtectingLaserReducer = null;
          List<ForegroundObject> list = CurrentRollup.AlliedLaserReducers;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false
              )
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingLaserReducer = markerObject;
            break; //we found one!
          }
        }

        if (UnitData.Immutable.AttractsAllIncomingShots && IsSelfBuilding == false && IsBuyQueueEnabled && HasSupply)
          ProtectingCounterAll = this; //must be this one!
        else if (CurrentRollup != null)
        { //otherwise, see if some other ship in the group fits the bill
          ProtectingCounterAll = null;
          List<ForegroundObject> list = CurrentRollup.AlliedCounterAll;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false)
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingCounterAll = markerObject;
            break; //we found one!
          }
        }

        // A unit that attracts all shots counts as both a missile decoy and a laser decoy.
        if ((UnitData.Immutable.AttractsAllIncomingShots || 
          UnitData.Immutable.AttractsAllIncomingMissiles) && 
          IsSelfBuilding == false && 
          IsBuyQueueEnabled && HasSupply)
          ProtectingDecoyMissile = this; //must be this one!
        else if (CurrentRollup != null)
        { //otherwise, see if some other ship in the group fits the bill
          ProtectingDecoyMissile = null;
          List<ForegroundObject> list = CurrentRollup.AlliedDecoyMissiles;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false)
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingDecoyMissile = markerObject;
            break; //we found one!
          }
        }

        if ((UnitData.Immutable.AttractsAllIncomingShots ||
          UnitData.Immutable.AttractsAllIncomingLasers)
          && IsSelfBuilding == false && IsBuyQueueEnabled && HasSupply)
          ProtectingDecoyLaser = this; //must be this one!
        else if (CurrentRollup != null)
        { //otherwise, see if some other ship in the group fits the bill
          ProtectingDecoyLaser = null;
          List<ForegroundObject> list = CurrentRollup.AlliedDecoyLasers;
          steps += list.Count;
          for (int i = 0; i < list.Count; i++)
          {
            ForegroundObject markerObject = list[i];
            if (markerObject.IsSelfBuilding || markerObject.Health <= 0 || markerObject.ToBeRemoved
              || markerObject.IsBuyQueueEnabled == false
              || markerObject.HasSupply == false)
              continue;
            if (Mat.ApproxDistanceBetweenPointsFast(markerObject.LocationCenter, LocationCenter, markerObject.UnitData.Immutable.CounterShooterRadius) > markerObject.UnitData.Immutable.CounterShooterRadius)
              continue;

            ProtectingDecoyLaser = markerObject;
            break; //we found one!
          }
        }
      }
      return steps;
    }
    public void CheckForTargetListUpdate()
    {
      //Wow, there are a lot of caveats here
      //If we updated within the last second, this is an instant "no" -- don't need another set of data yet
      int numSecondsOld = Game.Instance.GameSecond - GameSecondWhenTargetListWasReceived;
      // A list from this second or the one before counts as fresh. Only a gap of two seconds or
      // more sets off a normal check.
      bool shouldCheckToUpdateTargetList = numSecondsOld > 1;

      bool hasListCurrently;
      if (shouldCheckToUpdateTargetList == false)
      { //OK, we did update in the last second.  but what if we didn't get any list then?  In that case, we want to check again
        if (AggregateTargettingDataSubscriberCount > 0)
        { //a subscriber was the one checking for a list, and a subscriber shouldn't preempt his own target list
          hasListCurrently = (BestObjectsToKillAll != null && BestObjectsToKillAll.Count > 0) || (BestObjectsToKillInRange != null && BestObjectsToKillInRange.Count > 0);
          if (!hasListCurrently)
          {
            shouldCheckToUpdateTargetList = true;
          }
        }
        else if (AggregateTargettingDataSource != null)
        { //I'm getting data from an aggregate leader, so I don't need to do the check itself again can use his data as mine. 
          hasListCurrently = (BestObjectsToKillAll != null && BestObjectsToKillAll.Count > 0) || (BestObjectsToKillInRange != null && BestObjectsToKillInRange.Count > 0);
          if (!hasListCurrently)
          { //we don't have a list ourselves, so we only re-check IF the leader has a list THIS moment
            hasListCurrently = (AggregateTargettingDataSource.BestObjectsToKillAll != null && AggregateTargettingDataSource.BestObjectsToKillAll.Count > 0) || (AggregateTargettingDataSource.BestObjectsToKillInRange != null && AggregateTargettingDataSource.BestObjectsToKillInRange.Count > 0);
            if (hasListCurrently)
              shouldCheckToUpdateTargetList = true;
          }
        }
      }

      if (shouldCheckToUpdateTargetList)
      {
        if (UnitData.Immutable.HasExoticCheckForTargetListUpdateCase &&
            (  (UnitData.Immutable.ExplosionRange > 0 && !IsAttackMoving && !IsFreeRoaming && !UnitData.Immutable.AutoTargetsClosest && this.ActionStatus == ActionStatus.Normal && UnitData.Player.Type != PlayerType.AI) ||
                (UnitData.Immutable.ExplosionsEqualsDeath && !UnitData.Immutable.AutoTargetsClosest && !IsFreeRoaming && !IsAttackMoving && this.ActionStatus == ActionStatus.Normal && UnitData.Player.Type != PlayerType.AI) || 
                (UnitData.Immutable.HasCloaking && this.CloakingLevel == CloakingLevel.Full && UnitData.Player.Type == PlayerType.AI && this.ActionStatus == ActionStatus.Normal) ||
                (UnitData.Immutable.ShotIsMelee && !IsAttackMoving && !IsFreeRoaming && IsDestinationSetByPlayer && Mat.IsPointEmpty(DestinationPoint) == false) ||
                (UnitData.Immutable.ShotIsMelee && CurrentCommands != null && CurrentCommands.Count > 0 && CurrentCommands[0].Type == UnitCommandType.Wormhole) 
              ||
              (UnitData.Immutable.MustBeManuallyTargeted) 
           ))
        { //ok, nothing to do because this exotic case doesn't need a target list
          // These unit types keep their target list as it is, even if it is empty or out of date.
          return; //leave this list alone, even if not set!
        }
      }
      else
      {
        //just an extra check so that we don't get odd behavior when an old finding is in the future
        if (GameSecondWhenTargetListWasReceived > Game.Instance.GameSecond)
          GameSecondWhenTargetListWasReceived = Game.Instance.GameSecond;
        return;
      }
        
      //Ok, let's update the list!

      //First, make sure that we're cleaning up our aggregate data system
      //properly, if we have one.  We will either set/clear it again, or go
      //down a different route.
      if (AggregateTargettingDataSubscriberCount > 0 && AggregateTargettingDataSource != null)
      {
        // Before rebuilding, this unit lets go of its source and lowers the source's subscriber
        // count, so that count stays equal to the number of real subscribers.
        AggregateTargettingDataSource.AggregateTargettingDataSubscriberCount--;
        AggregateTargettingDataSource = null;
      }
      bool hasTargetList = (BestObjectsToKillAll != null && BestObjectsToKillAll.Count > 0) || (BestObjectsToKillInRange != null && BestObjectsToKillInRange.Count > 0);
      bool hasInRangeTargetList = BestObjectsToKillInRange != null && BestObjectsToKillInRange.Count > 0;
      bool hasNoOverkill = (IntentionallyOverkilling == false && IntentionallyOverkillingEngines == false);
      // Here OLD_TARGET_LIST_THRESHOLD_IN_SECONDS is the age limit. The same constant is used
      // above as a unit-count threshold.
      bool hasPotentiallyUpToDateTargetList = numSecondsOld < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;

      ActionThrottlingCategory updateCategory, preferredCategory;
      if (this.ActionStatus == ActionStatus.Normal)
      {
        preferredCategory = ActionThrottlingCategory.FindAggregateDataSource;
        if (AggregateTargettingDataSubscriberCount > 0)
        {
          // Each category is a separate throttle budget. Leaders with no list, or with weaker
          // lists, take their turns from more urgent budgets.
          if (!hasTargetList)
            updateCategory = ActionThrottlingCategory.GetTargets_AGGREGATE_LEADER_WITH_NO_TARGET_LIST;
          else if (!hasInRangeTargetList) //presumably "hasTarget" is also true
            updateCategory = ActionThrottlingCategory.GetTargets_AGGREGATE_LEADER_WITH_NO_IN_RANGE_TARGET_LIST;
          else if (!hasNoOverkill) //presumably "hasInRangeTargetList" is also true
            updateCategory = ActionThrottlingCategory.GetTargets_AGGREGATE_LEADER_WITH_ONLY_OVERKILL_TARGETS;
          else if (!hasPotentiallyUpToDateTargetList)
            updateCategory = ActionThrottlingCategory.GetTargets_AGGREGATE_LEADER_WITH_OLD_TARGET_LIST;
          else
            updateCategory = ActionThrottlingCategory.GetTargets_EVERYONE_ELSE;
        }
        else if (AggregateTargettingDataSource != null)
        { //we were trying to see if we could subscribe to an aggregate data source
          if (!hasTargetList)
            updateCategory = ActionThrottlingCategory.UpdateFromAggregate_AGGREGATE_SUBSCRIBER_WITH_NO_TARGET_LIST;
          else if (!hasInRangeTargetList)
            updateCategory = ActionThrottlingCategory.UpdateFromAggregate_AGGREGATE_SUBSCRIBER_WITH_NO_IN_RANGE_TARGET_LIST;
          else if (!hasPotentiallyUpToDateTargetList)
            updateCategory = ActionThrottlingCategory.UpdateFromAggregate_AGGREGATE_SUBSCRIBER_WITH_OLD_TARGET_LIST;
          else //"hasTarget" is also true
            updateCategory = ActionThrottlingCategory.UpdateFromAggregate_AGGREGATE_SUBSCRIBER_WITH_CURRENT_TARGET_LIST;
        }
        else
        {
          if (!hasTargetList)
            updateCategory = ActionThrottlingCategory.GetTargets_NON_AGGREGATED_WITH_NO_TARGET_LIST;
          else if (!hasPotentiallyUpToDateTargetList)
            updateCategory = ActionThrottlingCategory.GetTargets_NON_AGGREGATED_WITH_OLD_TARGET_LIST;
          else //presumably "hasTarget" is true
            updateCategory = ActionThrottlingCategory.GetTargets_EVERYONE_ELSE;
        }
      }
      else
      {
        preferredCategory = ActionThrottlingCategory.FindAggregateDataSource_MINOR_FACTION;
        if (this.ActionStatus == ActionStatus.Zombie)
        {
          updateCategory = ActionThrottlingCategory.GetTargets_MINOR_FACTION;
        }
        else if (AggregateTargettingDataSubscriberCount > 0)
        {
          updateCategory = ActionThrottlingCategory.GetTargets_MINOR_FACTION;
        }
        else if (AggregateTargettingDataSource != null)
        { //we were trying to see if we could subscribe to an aggregate data source
          updateCategory = ActionThrottlingCategory.UpdateFromAggregate_MINOR_FACTION;
        }
        else
        {
          updateCategory = ActionThrottlingCategory.GetTargets_MINOR_FACTION;
        }
      }

      //OK, now we need to determine if this unit is a one-off that is updating its own target list,
      //or if it is making a potentially aggregate update.
      bool wasAggregateUpdate = AggregateTargettingDataSubscriberCount <= 0;
      // A self update happens only when no source is set and the budget permits it. That permit is
      // checked now, before the spending below can use up the budget.
      bool didSelfUpdate = AggregateTargettingDataSource == null && PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, updateCategory);
      // Zombie and minor faction units run their own extra update whenever the budget permits it,
      // with nothing deducted here.
      if (this.ActionStatus != ActionStatus.Normal && PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, updateCategory))
        UpdateZombieOrMinorFactionTargetList();
  

      // wasAggregateUpdate is true only when this unit has no subscribers. The first try uses the
      // update budget; if that is empty, the unit spends from the preferred budget to find a
      // source.
      if (wasAggregateUpdate && PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, updateCategory))
      {
        PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, updateCategory, 1);
        if (AggregateTargetting.SetAggregateTargeting(this, true))
        {
          GameSecondWhenTargetListWasReceived = Game.Instance.GameSecond;
        }
      }
      else if (wasAggregateUpdate && PerformanceThrottling.GetThrottlePermits(UnitData.PlayerNumber, preferredCategory))
      { //if we can't do any sort of update, see if we can find an aggregate data source to copy from
        PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, preferredCategory, 1);
        if (AggregateTargetting.SetAggregateTargeting(this, true))
        {
          GameSecondWhenTargetListWasReceived = Game.Instance.GameSecond;
        }
      }

      if (didSelfUpdate)
      { //if we're a new list, of course mark that we did these things at a given time!
        GameSecondWhenTargetListWasReceived = Game.Instance.GameSecond;
        // The self update is charged at the real cost that UpdateTargetList returns, on top of any
        // single unit already deducted above.
        PerformanceThrottling.DeductFromThrottle(UnitData.PlayerNumber, updateCategory, UpdateTargetList());
      }
    }
}
