/*
 * Maintains the links a foreground object keeps with other objects: transports, tractor beams,
 * assist targets, guard and coordinator assignments, module slots. It also covers its build queue,
 * stored build metal, engine damage, destination and its final removal. The mutators keep links
 * two-sided: when an object points at another, it also adds itself to that object's list
 * (AssistingObjects, GuardingObjects, CoordinatedShips, TractorBeamObjects), after first removing
 * itself from the previous target's list. Most state changes raise IsAIRefreshNeededNonSim, and
 * changes shown in the UI also raise the selection and redraw flags when the object is selected.
 * SetToBeRemoved either diverts a dying unit into regeneration by an allied regenerator, or tears
 * down its remaining links before flagging it for removal.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;
using Lidgren.Network;
using UnityEngine;

public partial class ForegroundObject
{
    #region Transports
    /// <summary>
    /// Returns false when this object holds no transport list, is not on a planet, or does not
    /// carry ObjectToUnload. Otherwise the unit is released at this object's center, its transport
    /// links and fade state are reset, and it is sent to a random point on a circle around this
    /// object. The circle's radius is this object's LoneUnitRadius plus 20, so the spot lies
    /// outside the carrier's own radius.
    /// </summary>
    public bool UnloadObjectFromRegeneratingTransport(ForegroundObject ObjectToUnload, bool IsFromAIThread)
    {
        if (this.TransportObjects == null || this.CurrentPlanet == null)
            return false;
        if (!this.TransportObjects.Contains(ObjectToUnload))
            return false;

        // The unit is taken out of the list before it is placed on the planet, so it is never both
        // carried and on the planet.
        this.TransportObjects.Remove(ObjectToUnload);
        ObjectToUnload.LocationCenter = this.LocationCenter;
        ObjectToUnload.FadeInAmount = 0;
        ObjectToUnload.IsFadingOut = false;
        ObjectToUnload.ObjectToTransport = null;
        ObjectToUnload.TransportingObject = null;
        ObjectToUnload.SetCurrentPlanet(this.CurrentPlanet, true, true);
        // Cloaking is passed on only when this carrier is itself cloaked in some way.
        if (this.CloakingLevel != CloakingLevel.None)
            ObjectToUnload.InheritTemporaryCloakingFromParentObject();

        // The degree value is converted to radians before the trig calls below.
        FInt RandomAngle = Game.Instance.GameRandomSim.Next(0, 360);
        RandomAngle = Mat.DegreesToRadiansF(RandomAngle);
        // Example: LoneUnitRadius 30 gives a distance of 50; at 90 degrees cos is 0 and sin is 1,
        // so XMove is 0 and YMove is 50. IntValue truncates, so diagonal offsets come out slightly
        // short.
        int XMove = ((UnitData.Immutable.LoneUnitRadius + 20) * Mat.Cos(RandomAngle)).IntValue;
        int YMove = ((UnitData.Immutable.LoneUnitRadius + 20) * Mat.Sin(RandomAngle)).IntValue;
        // Old commands are cleared first. The destination is then marked as player-set (third
        // argument true), so later non-player destinations cannot replace it while both of its
        // coordinates are nonzero.
        ObjectToUnload.ClearCommands(true, true, IsFromAIThread, false);
        ObjectToUnload.SetDestination(ZenmevelPoint.Create(this.LocationCenter.X + XMove, this.LocationCenter.Y + YMove), false, true);

        return true;
    }
    #endregion
    #region Tractor Beam Objects
    /// <summary>
    /// Objects already held by any beam are ignored, including ones held by this same object, as
    /// are immobile objects (MoveSpeed zero or less). The back-link HeldByTractorBeam is set
    /// together with the list entry, and RemoveTractorBeamObject clears both.
    /// </summary>
    public void AddTractorBeamObject(ForegroundObject obj)
    {
        if (obj.HeldByTractorBeam != null)
            return;
        if (obj.UnitData.MoveSpeed <= 0)
            return;
        if (this.TractorBeamObjects == null)
            this.TractorBeamObjects = new List<ForegroundObject>();
        obj.HeldByTractorBeam = this;
        obj.Anger();
        this.TractorBeamObjects.Add(obj);
        this.IsAIRefreshNeededNonSim = true;
    }
    /// <summary>
    /// When this object has never had a tractor list, it returns before touching obj, so obj's
    /// back-link stays as it was. The back-link is cleared only if it points at this object, so a
    /// unit held by another beam keeps that hold.
    /// </summary>
    public void RemoveTractorBeamObject(ForegroundObject obj)
    {
        if (this.TractorBeamObjects == null)
            return;
        if (this.TractorBeamObjects.Contains(obj))
            this.TractorBeamObjects.Remove(obj);
        if (obj.HeldByTractorBeam == this)
            obj.HeldByTractorBeam = null;
        this.IsAIRefreshNeededNonSim = true;
        obj.IsAIRefreshNeededNonSim = true;
    }
    #endregion
    #region Object To Assist
    /// <summary>
    /// Read-only. Assignment goes through SetObjectToAssist, which also updates the target's
    /// AssistingObjects list.
    /// </summary>
    public ForegroundObject ObjectToAssist
    {
        get
        {
            return this.objectToAssist;
        }
    }
    /// <summary>
    /// Checks run in this order: no change, forced clear, target eligibility, RepairsAllNearby. The
    /// method then unlinks from the old target and links to the new one. A null Target clears the
    /// assignment. Whenever the assignment changes, IsFailingToAssist is set true and
    /// IsInAssistanceRange false, so the new target starts from the "not yet assisting" state.
    /// </summary>
    public void SetObjectToAssist(ForegroundObject Target, string Source, bool SetByPlayer)
    {
        if (this.objectToAssist == Target)
            return;
        //If already assisting multiple, target must be nothing
        if (this.AssistingObjects != null && this.AssistingObjects.Count > 0)
            Target = null;
        //if the target is itself busy assisting something that still needs it, or cannot be repaired or assisted at all
        if (Target != null && (!(Target.ObjectToAssist == null || Target.ObjectToAssist.Health >= Target.ObjectToAssist.UnitData.MaxHealth || Target.IsSelfBuilding) || (!Target.UnitData.CanBeRepaired && !Target.IsSelfBuilding && !Target.HasAssistableBuildQueue)))
            return;
        // This return comes before any change, so a unit that repairs everything nearby can
        // neither set nor clear a single assist target through this method.
        if (this.UnitData.Immutable.RepairsAllNearby)
            return;
        //if currently assisting
        if (this.objectToAssist != null && this.objectToAssist.AssistingObjects != null && this.objectToAssist.AssistingObjects.Contains(this))
            this.objectToAssist.AssistingObjects.Remove(this); //remove self from currently assisting list
        // The target's list is created lazily here, so the Add below always has a list to use.
        if (Target != null && Target.AssistingObjects == null)
            Target.AssistingObjects = new List<ForegroundObject>();
        this.objectToAssist = Target;
        if (this.objectToAssist != null && !this.objectToAssist.AssistingObjects.Contains(this))
            this.objectToAssist.AssistingObjects.Add(this); //add self to this turns targets
        this.IsFailingToAssist = true;
        this.IsInAssistanceRange = false;
        this.ObjectToAssistSetByPlayer = SetByPlayer;
    }
    /// <summary>
    /// Looks for an eligible regenerator for this unit. It starts at i = -1, which stands for the
    /// current rollup, and then checks each linked planet's team list in order, stopping at the
    /// first place that has one. Expects CurrentPlanet and CurrentRollup to be non-null, since both
    /// are dereferenced without checks.
    /// </summary>
    public void FindNeinzulRegenerator()
    {
        ForegroundObject target = null;
        List<ForegroundObject> list;
        int i = -1;
        for (; i < this.CurrentPlanet.LinkedPlanets.Count; i++)
        {
            if (i == -1)
                list = this.CurrentRollup.AlliedNeinzulRegenerators;
            else
                list = this.CurrentPlanet.LinkedPlanets[i].TeamUnits[Player.PlayerToTeam(this.UnitData.PlayerNumber)].AlliedNeinzulRegenerators;
            // The single-entry branch also rejects a null entry or one without supply. A
            // regenerator counts as full once its TransportObjects count reaches
            // TransportCapacity.
            if (list.Count == 1)
            {
                target = list[0];
                if (target == null || target.Health <= 0 || target.ToBeRemoved || target.IsSelfBuilding || !target.IsBuyQueueEnabled || !target.HasSupply
                    || (target.TransportObjects != null && target.TransportObjects.Count >= target.UnitData.Immutable.TransportCapacity))
                    target = null;
            }
            else if (list.Count > 0)
            {
                // In the multi-entry branch the target is the first eligible ally in list order.
                // WorkingDistance is written on each eligible ally as it is visited.
                foreach (ForegroundObject ally in list)
                {
                    if (ally.Health <= 0 || ally.ToBeRemoved || ally.IsSelfBuilding || !ally.IsBuyQueueEnabled || (ally.TransportObjects != null && ally.TransportObjects.Count >= ally.UnitData.Immutable.TransportCapacity))
                        continue;

                    ally.WorkingDistance = Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, ally.LocationCenter);
                    if (target == null)
                        target = ally;
                }
            }
            // Breaking here leaves i at the list where the target was found. Without a target the
            // loop ends with i equal to the linked planet count, and nothing is ordered.
            if (target != null)
                break;
        }
        // A regenerator in the current rollup gets a direct GetInTransport command. One found on
        // linked planet i gets a Wormhole command to that planet instead. Example: empty local
        // list and a match at LinkedPlanets[2] leads to a Wormhole command to
        // LinkedPlanets[2].PlanetNumber.
        if (target != null)
        {
            if (i == -1)
            {
                // Existing commands are cleared so the new command becomes the only queued order.
                this.ClearCommands(true, true, false, false);
                UnitCommand command = UnitCommand.Create();
                command.Fill(UnitCommandType.GetInTransport, new object[] { target.FGObjectNumber, 0, 0, 0 });
                this.AddCommand(command);
            }
            else if (i < this.CurrentPlanet.LinkedPlanets.Count)
            {
                this.ClearCommands(true, true, false, false);
                UnitCommand command = UnitCommand.Create();
                command.Fill(UnitCommandType.Wormhole, new object[] { this.CurrentPlanet.LinkedPlanets[i].PlanetNumber, 0, 0, 0 });
                this.AddCommand(command);
            }
        }
    }
    /// <summary>
    /// Returns the wormhole this unit should travel to, or null. A wormhole is returned only when
    /// the first command is an already executed Wormhole command and the unit is not waiting at its
    /// focal point. If the unit is already on the target planet, the target is null, or no wormhole
    /// on this planet leads there, that command is removed. A blocking force field or a patrol hold
    /// returns null but keeps the command.
    /// </summary>
    private OtherObject CalcOtherObjectToMoveTowards()
    {
        if (this.CurrentPlanet == null)
            return null;
        if (this.CurrentCommands == null || this.CurrentCommands.Count <= 0)
            return null;

        UnitCommand firstCommand = this.CurrentCommands[0];
        if (firstCommand == null)
            return null;

        if (firstCommand.Type != UnitCommandType.Wormhole)
            return null;

        if (this.IsWaitingAtFocalPoint)
            return null;

        if (!firstCommand.HasBeenExecuted)
            return null;

        // Reaching the target planet ends the Wormhole command, so the next command can run.
        if (this.CurrentPlanet == firstCommand.TargetPlanet || firstCommand.TargetPlanet == null)
        {
            this.RemoveCommand(firstCommand);
            return null;
        }

        OtherObject WormholeToUse = this.GetWormholeToPlanet(firstCommand.TargetPlanet);
        if (WormholeToUse == null || WormholeToUse.CurrentPlanet != this.CurrentPlanet)
        {
            this.RemoveCommand(firstCommand);
            return null;
        }

        // Units that cannot pass force fields treat the wormhole as unusable while any active
        // enemy strong force field has it within CurrentForceFieldRadius.
        if (this.CurrentRollup != null && !this.UnitData.Immutable.CanMoveThroughForcefields)
        {
            List<ForegroundObject> forceFields = this.CurrentRollup.EnemyStrongForceFields;
            foreach (ForegroundObject forceFieldObject in forceFields)
            {
                if (!forceFieldObject.IsForceFieldOn)
                {
                    continue;
                }
                if (Mat.ApproxDistanceBetweenPointsFast(forceFieldObject.LocationCenter, WormholeToUse.LocationCenter, forceFieldObject.CurrentForceFieldRadius) <= forceFieldObject.CurrentForceFieldRadius)
                {
                    return null;
                }
            }
        }

        // Free-roaming non-AI units in Normal status that still have something to kill or assist
        // hold position when the MakeMultiPlanetFRDPatrol setting is on.
        if (this.IsFreeRoaming && (this.ObjectToKill != null || this.ObjectToAssist != null) //if there is anything to do...
            && WormholeToUse != null) //and the wormhole is known...
        {
            if (this.UnitData.Player.Type != PlayerType.AI && this.ActionStatus == ActionStatus.Normal && this.UnitData.Player.GalaxySettings.MakeMultiPlanetFRDPatrol)
                return null; //don't jump yet, since we just left the one spot we were supposed to be; and are generally sticking around
        }
        return WormholeToUse;
    }
    /// <summary>
    /// Delegates to the current planet. A unit that is not on a planet gets null.
    /// </summary>
    public OtherObject GetWormholeToPlanet(Planet TargetPlanet)
    {
        if (this.CurrentPlanet == null)
            return null;
        return this.CurrentPlanet.GetWormholeToPlanet(TargetPlanet);
    }
    #endregion

    #region Guarding
    /// <summary>
    /// Changes the guard target, in this order of checks: no change; squad lock; Guardian and
    /// AISentinel protection; command-post types; CanGuard. It then unlinks this unit from the old
    /// target's GuardingObjects and exo-shield slot, and links it to the new target. Passing null
    /// clears the guard.
    /// </summary>
    public void SetGuardingObject(ForegroundObject ObjectToGuard, bool CanCauseGuardiansToStopGuarding)
    {
        if (this.GuardingObject == ObjectToGuard)
            return;

        if (this.CoordinatingShip != null)
        {
            //deal with cuore squad builds - they are never allowed to stop guarding, not even just to briefly
            //do anything else
            if (this.CoordinatingShip == this.GuardingObject)
                return;
        }

        // When the caller has not allowed it, a clear request leaves Guardian and AISentinel units
        // guarding what they already guard.
        if (!CanCauseGuardiansToStopGuarding && ObjectToGuard == null)
        {
            if (this.UnitData.Immutable.ShipType == ShipType.Guardian || this.UnitData.Immutable.ShipType == ShipType.AISentinel)
                return;
        }

        if (ObjectToGuard != null)
        {
            // For these types the method always returns without guarding. A mobile unit switches
            // to the SpecialForces AI behavior; an immobile one is left unchanged.
            switch (ObjectToGuard.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.SpecialForcesCommandPost:
                case ForegroundObjectType.AIGuardianSpecialForcesRally:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyII:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyIII:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyIV:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyV:
                case ForegroundObjectType.SpecialForcesCommandPostNoAIP:
                    //rare hack - if you click on a commandpost, don't guard it, just use this AI type
                    if (this.UnitData.MoveSpeed > 0)
                    {
                        this.AIBehaviorType = AIBehaviorType.SpecialForces;
                        this.IsAIRefreshNeededNonSim = true;
                    }
                    return;
            }
        }

        if (!this.UnitData.Immutable.CanGuard)
            return;

        if (this.GuardingObject != null)
        {
            if (this.GuardingObject.GuardingObjects != null && this.GuardingObject.GuardingObjects.Contains(this))
                this.GuardingObject.GuardingObjects.Remove(this);
            // The exo-shield slot is cleared only if this unit is the one filling it, so another
            // unit's shield is not dropped.
            if (this.GuardingObject.CurrentExoShield == this)
            {
                this.GuardingObject.CurrentExoShield = null;
            }
        }
        this.GuardingObject = ObjectToGuard;
        if (this.GuardingObject != null)
        {
            if (this.GuardingObject.GuardingObjects == null)
                this.GuardingObject.GuardingObjects = new List<ForegroundObject>();
            if (!this.GuardingObject.GuardingObjects.Contains(this))
                this.GuardingObject.GuardingObjects.Add(this);

            // This unit becomes the guarded object's exo shield when its ExoShieldShipType matches
            // that object's ShipType, replacing any earlier holder.
            if (this.UnitData.Immutable.ExoShieldShipType == this.GuardingObject.UnitData.Immutable.ShipType)
            {
                this.GuardingObject.CurrentExoShield = this;
            }
        }
        this.IsAIRefreshNeededNonSim = true;
    }
    /// <summary>
    /// Makes Coordinator both the guard target and the coordinating ship, and adds this unit to its
    /// CoordinatedShips. A unit whose coordinator is also its guard target is locked in and returns
    /// unchanged. Use RemoveFromCoordination to release it.
    /// </summary>
    public void AssignToCoordinator(ForegroundObject Coordinator)
    {
        if (this.GuardingObject == Coordinator && this.CoordinatingShip == Coordinator)
            return;

        if (this.CoordinatingShip != null)
        {
            //deal with cuore squad builds - they are never allowed to stop guarding
            if (this.CoordinatingShip == this.GuardingObject)
                return;
        }
        // CoordinatingShip is assigned after this call whether or not SetGuardingObject accepted
        // the guard target, for example when CanGuard is false.
        this.SetGuardingObject(Coordinator, true);
        this.CoordinatingShip = Coordinator;
        if (this.CoordinatingShip != null)
        {
            if (this.CoordinatingShip.CoordinatedShips == null)
                this.CoordinatingShip.CoordinatedShips = new List<ForegroundObject>();
            if (!this.CoordinatingShip.CoordinatedShips.Contains(this))
                this.CoordinatingShip.CoordinatedShips.Add(this);
            this.CoordinatingShip.IsAIRefreshNeededNonSim = true;
        }
        this.IsAIRefreshNeededNonSim = true;
    }
    /// <summary>
    /// Expects CoordinatedShips to exist whenever CoordinatingShip is set; AssignToCoordinator
    /// creates it.
    /// </summary>
    public void RemoveFromCoordination()
    {
        if (this.CoordinatingShip == null)
            return;
        if (this.CoordinatingShip.CoordinatedShips.Contains(this))
            this.CoordinatingShip.CoordinatedShips.Remove(this);
        this.CoordinatingShip.IsAIRefreshNeededNonSim = true;
        // CoordinatingShip is cleared before the guard is cleared. If the order were reversed, the
        // squad lock in SetGuardingObject would see coordinator equal to guard and refuse the
        // clear.
        this.CoordinatingShip = null;
        this.IsAIRefreshNeededNonSim = true;
        this.SetGuardingObject(null, true);
    }
    #endregion

    #region Queueing
    /// <summary>
    /// Setting a new type clears BuildImage and NextBuildUnitData. For anything other than None it
    /// reloads both: the image from the "Ships/&lt;type name&gt;/1" path and the unit data from the
    /// player's UnitTypes, indexed by the enum's numeric value.
    /// </summary>
    public ForegroundObjectType NextBuildType
    {
        get
        {
            return nextBuildType;
        }
        set
        {
            if (this.nextBuildType == value)
                return;
            this.nextBuildType = value;
            this.BuildImage = null;
            this.NextBuildUnitData = null;
            this.IsAIRefreshNeededNonSim = true;
            if (value != ForegroundObjectType.None)
            {
                this.BuildImage = Game.Instance.GetGameImage("Ships/" + value + "/1");
                NextBuildUnitData = this.UnitData.Player.UnitTypes[(int)value];
            }
            if (this.IsSelectedNonSim)
            {
                Game.Instance.SelectedChangedNonSim = true;
                Game.IsThereAnyReasonToDrawAFrameRightNow = true;
            }
        }
    }
    #endregion
    #region Misc
    /// <summary>
    /// Stores the new state. Only when switching on while on a planet does it also flag nearby
    /// allied units with NeedsToRetryProtectionsRegardlessOfPerformanceImpact. Switching off
    /// changes nothing else here.
    /// </summary>
    public void SetIsForceFieldOn(bool NewValue)
    {
        if (this.IsForceFieldOn == NewValue)
            return;
        this.IsForceFieldOn = NewValue;
        if (this.IsForceFieldOn)
        {
            if (this.CurrentPlanet != null)
            {
                // A unit qualifies when the measured range is at most the field radius plus the
                // unit's LoneUnitRadius. Example: radius 1000 and unit radius 40 reach units up to
                // 1040 away.
                int ForceFieldRadius = this.CurrentForceFieldRadius;
                for (int i = 0; i < this.CurrentPlanet.FgPlayerUnits.Count; i++)
                {
                    ForegroundObject transport = this.CurrentPlanet.FgPlayerUnits[i];
                    if (!Player.AreSameTeam(transport.UnitData.PlayerNumber, this.UnitData.PlayerNumber))
                        continue;
                    // Units already behind a protecting field, EnemyToAll minor-faction units and
                    // units already flagged are skipped.
                    if (transport.ProtectingForceField != null || transport.ProtectingHumanOnlyAttackReducingForceField != null)
                        continue;
                    if (transport.UnitData.Immutable.MinorFactionStance == MinorFactionStance.EnemyToAll)
                        continue;
                    if (transport.NeedsToRetryProtectionsRegardlessOfPerformanceImpact)
                        continue;
                    if (Mat.VeryBasicWrongRange(this.LocationCenter, transport.LocationCenter) > ForceFieldRadius + transport.UnitData.Immutable.LoneUnitRadius)
                        continue;
                    transport.NeedsToRetryProtectionsRegardlessOfPerformanceImpact = true;
                }
            }
        }
    }
    #endregion

    #region Queue

    /// <summary>
    /// The getter makes a ship module report disabled whenever its parent ship reports disabled.
    /// Because this recurses through parents, the module's own field can be true while the result
    /// is false. For non-AI players the setter keeps the player's HumanLowPower list in step:
    /// disabled objects are in it, enabled ones are not.
    /// </summary>
    public bool IsBuyQueueEnabled
    {
        get
        {
            if (this.UnitData.Immutable.ShipType == ShipType.ShipModule)
            {
                if (this.ParentShip != null && !this.ParentShip.IsBuyQueueEnabled)
                    return false;
            }
            return this.isBuyQueueEnabled;
        }
        set
        {
            if (value == this.isBuyQueueEnabled)
                return;
            this.isBuyQueueEnabled = value;
            this.IsAIRefreshNeededNonSim = true;
            if (this.UnitData.Player.Type != PlayerType.AI)
            {
                if (this.isBuyQueueEnabled)
                {
                    if (this.UnitData.Player.HumanLowPower.Contains(this))
                        this.UnitData.Player.HumanLowPower.Remove(this);
                }
                else
                {
                    if (!this.UnitData.Player.HumanLowPower.Contains(this))
                        this.UnitData.Player.HumanLowPower.Add(this);
                }
            }
        }
    }
    /// <summary>
    /// Finds the queue entry with both the same type and the same template index and changes its
    /// scheduled count by AdjustmentAmount. A missing entry is created only for a non-negative
    /// amount and only while the queue has fewer than 16 entries. Otherwise the local UI player
    /// hears a buzz and nothing changes.
    /// </summary>
    public void AdjustBuyQueue(ForegroundObjectType TargetType, int AdjustmentAmount, int TemplateIndex, List<int> DestinationModuleIndices)
    {
        if (this.IsSelectedNonSim)
        {
            Game.Instance.SelectedChangedNonSim = true;
            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        }
        if (this.BuyQueue == null)
            this.BuyQueue = new List<BuyQueueItem>();
        BuyQueueItem QueueItem = null;
        foreach (BuyQueueItem queueItem in this.BuyQueue)
        {
            if (queueItem.TypeToBuild == TargetType && queueItem.TemplateIndex == TemplateIndex)
            {
                QueueItem = queueItem;
                break;
            }
        }
        if (QueueItem == null)
        {
            //player has clicked only negative on this queue item, but it doesn't exist.  so here we end
            //by just stop eforts here cleanly
            //Also prevent beyond 16 in queue
            if (AdjustmentAmount < 0 || this.BuyQueue.Count >= 16)
            {
                if (this.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
                    Game.Instance.PlaySound("Buzz", SoundType.Interface);
                return;
            }
            QueueItem = new BuyQueueItem(this, AdjustmentAmount, 0, TargetType, TemplateIndex, DestinationModuleIndices);
            this.BuyQueue.Add(QueueItem);
        }
        else
        {
            // Example: 3 scheduled plus -5 gives -2, so the entry is removed. 3 plus 2 gives 5,
            // and the entry stays.
            QueueItem.NumberScheduled += AdjustmentAmount;
            if (QueueItem.NumberScheduled <= 0)
            {
                //if there is nothing left in the queue for this, then have it removed from the queue entirely
                this.BuyQueue.Remove(QueueItem);
            }
            else
            {
                if (DestinationModuleIndices != null)
                {
                    if (QueueItem.DestinationModuleIndices == null)
                    {
                        // The entry keeps the caller's list instance, so later merges add into
                        // that same list object.
                        QueueItem.DestinationModuleIndices = DestinationModuleIndices;
                    }
                    else
                    {
                        // Merging skips indices already present, so each module index appears
                        // once.
                        for (int i = 0; i < DestinationModuleIndices.Count; i++)
                            if (!QueueItem.DestinationModuleIndices.Contains(DestinationModuleIndices[i]))
                                QueueItem.DestinationModuleIndices.Add(DestinationModuleIndices[i]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Call after a build completes. NextBuildType is always reset to None, even when the queue is
    /// empty. The front entry's built count goes up only when that entry matches the type just
    /// built or ForceNextType is set. The entry leaves the front once its count reaches the
    /// scheduled number or it is forced out. Example: 2 scheduled, 1 built; one more build makes 2,
    /// and the entry leaves the front.
    /// </summary>
    public void AfterBuyQueueBuild(bool ForceNextType, bool IsWarheadDelaySkip)
    {
        ForegroundObjectType justBuilt = this.NextBuildType;
        this.NextBuildType = ForegroundObjectType.None;
        if (this.BuyQueue == null || this.BuyQueue.Count == 0)
            return;
        BuyQueueItem item = this.BuyQueue[0];
        if (item.TypeToBuild != justBuilt && !ForceNextType)
            return;
        // A warhead delay skip does not count as a build.
        if (!IsWarheadDelaySkip)
            item.NumberBuilt++;
        // The non-short-circuit | gives the same result here as ||.
        if (item.NumberBuilt >= item.NumberScheduled | ForceNextType)
        {
            this.BuyQueue.RemoveAt(0);
            // A looping queue sends the finished entry to the back with its count reset to zero. A
            // warhead skip also sends it to the back but keeps its built count.
            if (this.IsBuyQueueLooping)
            {
                item.NumberBuilt = 0;
                this.BuyQueue.Add(item);
            }
            else if (IsWarheadDelaySkip) //must be on, man
            {
                this.BuyQueue.Add(item);
            }
        }
        if (this.IsSelectedNonSim)
        {
            Game.Instance.SelectedChangedNonSim = true;
            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        }
    }
    /// <summary>
    /// Uses template index -1, so it matches only entries whose TemplateIndex is -1.
    /// </summary>
    public void AdjustBuyQueuePosition(ForegroundObjectType TargetType, bool SendToFront)
    {
        this.AdjustBuyQueuePosition(TargetType, SendToFront, -1);
    }
    /// <summary>
    /// Moves the matching entry to the front or the back, then points NextBuildType at the new
    /// front entry. When the current front entry loses first place, the stored build metal is
    /// refunded through that front entry's prototype costs and then zeroed. Example: [A,B,C] with C
    /// sent to front refunds A and gives [C,A,B]; B sent to back gives [A,C,B] with no refund.
    /// </summary>
    public void AdjustBuyQueuePosition(ForegroundObjectType TargetType, bool SendToFront, int TemplateIndex)
    {
        // The selection and redraw flags are raised even when the queue turns out to be empty or
        // nothing moves.
        if (this.IsSelectedNonSim)
        {
            Game.Instance.SelectedChangedNonSim = true;
            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        }
        if (this.BuyQueue == null)
            return;
        if (this.BuyQueue.Count < 1)
            return;
        BuyQueueItem QueueItem = null;
        int Index = 0;
        foreach (BuyQueueItem queueItem in this.BuyQueue)
        {
            if (queueItem.TypeToBuild == TargetType && queueItem.TemplateIndex == TemplateIndex)
            {
                QueueItem = queueItem;
                break;
            }
            Index++;
        }
        if (QueueItem == null)
            return;
        if (SendToFront && Index == 0)
            return;
        BuyQueueItem buyItemReceivingBackResources = null;
        if (SendToFront)
            buyItemReceivingBackResources = this.BuyQueue[0];
        else if (Index == 0)
            buyItemReceivingBackResources = QueueItem;
        if (buyItemReceivingBackResources != null)
        {
            DatabaseContent.FgPrototypes[(int)buyItemReceivingBackResources.TypeToBuild].UnitData.ReturnCostsToPlayer(this.UnitData.Player, this.StoredBuildMetal);
            this.SetStoredBuildResources(Mat.Zero, false);
        }
        this.BuyQueue.RemoveAt(Index);
        if (SendToFront)
            this.BuyQueue.Insert(0, QueueItem);
        else
            this.BuyQueue.Add(QueueItem);
        this.NextBuildType = this.BuyQueue[0].TypeToBuild;
    }
    #endregion

    #region Self Building Logic
    /// <summary>
    /// Read-only. Writes go through SetStoredBuildResources, which also keeps health in step for
    /// self-building objects.
    /// </summary>
    public FInt StoredBuildMetal
    {
        get
        {
            return this.storedBuildMetal;
        }
    }

    /// <summary>
    /// For self-building objects, health is set from the share of MetalCost already stored, and
    /// full health counts when the cost is zero or less. Example: MaxHealth 1000, cost 400 and
    /// stored 100 give 0.25, so health 250. Stored 0 gives 0, raised to 1 unless the update comes
    /// from damage, so only damage can bring a self-build to 0.
    /// </summary>
    public void SetStoredBuildResources(FInt Metal, bool IsSetDownFromDamage)
    {
        this.storedBuildMetal = Metal;
        if (this.IsSelfBuilding)
        {
            FInt resourcesPercentComplete = this.UnitData.MetalCost <= 0 ? Mat.One : (this.storedBuildMetal >= this.UnitData.MetalCost ? Mat.One : this.storedBuildMetal / this.UnitData.MetalCost);
            FInt percentComplete = resourcesPercentComplete;
            if (percentComplete >= Mat.One)
                this.health = this.UnitData.MaxHealth;
            else
                this.health = (percentComplete * this.UnitData.MaxHealth).IntValue;
            if (!IsSetDownFromDamage)
            {
                if (this.health <= 0)
                    this.health = 1;
            }
            this.HealthCalculations();
        }
    }
    #endregion
    #region Engine Damage
    /// <summary>
    /// Ignored for immobile units and for units whose EngineHealth is at least
    /// INFINITE_ENGINE_HEALTH. The stored damage is clamped to the range 0 to EngineHealth.
    /// Example: EngineHealth 200, damage 50, MoveSpeed 120 gives EngineHealthRemaining 0.75 and
    /// damagedMoveSpeed 90. Zero or negative damage restores EngineHealthRemaining to one and
    /// resets damagedMoveSpeed to 0.
    /// </summary>
    public int EngineDamage
    {
        get
        {
            return this.engineDamage;
        }
        set
        {
            // This equality test runs before clamping, so an out-of-range value is compared as
            // given.
            if (this.engineDamage == value)
                return;
            if(this.UnitData.MoveSpeed <= 0)
                return;
            if (this.UnitData.EngineHealth >= INFINITE_ENGINE_HEALTH)
                return;

            this.engineDamage = value;
            if (this.engineDamage > 0)
            {
                if (this.engineDamage > this.UnitData.EngineHealth)
                    this.engineDamage = this.UnitData.EngineHealth;
                this.EngineHealthRemaining = Mat.One - ((FInt)this.engineDamage / (FInt)this.UnitData.EngineHealth);
                this.damagedMoveSpeed = (this.EngineHealthRemaining * this.UnitData.MoveSpeed).IntValue;
            }
            else
            {
                if (this.engineDamage < 0)
                    this.engineDamage = 0;
                this.EngineHealthRemaining = Mat.One;
                this.damagedMoveSpeed = 0;
            }
            this.IsAIRefreshNeededNonSim = true;
        }
    }
    /// <summary>
    /// Returns true when the group's slowest relevant speed is positive and below this unit's base
    /// MoveSpeed. A unit already moving faster than its base speed considers only the boostable
    /// group speed. Otherwise the boostable speed counts unless the unit is immune to boosting, and
    /// the non-boostable speed always counts. Example: MoveSpeed 100 with a non-boostable slowest
    /// of 60 gives true.
    /// </summary>
    public bool GetIsGroupMovingForOnlyDisplay()
    {
        if (this.EffectiveMoveSpeed > this.UnitData.MoveSpeed)
        {
            if (this.SlowestBoostableGroupMoveSpeed > 0 && this.SlowestBoostableGroupMoveSpeed < this.UnitData.MoveSpeed)
                return true;
        }
        else
        {
            if (!this.UnitData.Immutable.ImmuneToSpeedBoosting)
            {
                if (this.SlowestBoostableGroupMoveSpeed > 0 && this.SlowestBoostableGroupMoveSpeed < this.UnitData.MoveSpeed)
                    return true;
            }
            if (this.SlowestNonBoostableGroupMoveSpeed > 0 && this.SlowestNonBoostableGroupMoveSpeed < this.UnitData.MoveSpeed)
                return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Repeated calls do nothing once the unit is flagged. When regeneration applies and an
    /// eligible ally exists, the unit is healed and relocated and the method returns without
    /// flagging it. Otherwise its targeting, icon, foldout and module links are torn down and
    /// ToBeRemoved is set last.
    /// </summary>
    public void SetToBeRemoved(bool CanBeRegenerated)
    {
        if(this.ToBeRemoved)
            return;
        if (CanBeRegenerated 
            && this.CurrentRollup != null 
            && this.CurrentRollup.AlliedRegenerators.Count > 0 
            && this.CurrentPlanet != null 
            && this.UnitData.MoveSpeed > 0 
            && this.UnitData.Immutable.ShipType != ShipType.ShipModule 
            && this.UnitData.CanBeRegenerated 
            && this.ActionStatus == ActionStatus.Normal 
            && this.AIBehaviorType.GetAllowsRegeneration())
        {
            //Assign to the regenerator!
            int priorityEngineDamage, priorityArmorDamage;
            // Units carrying transported or tractor-beamed objects, or with critical reclamation
            // damage, are not regenerated.
            if (!(this.TransportObjects != null && this.TransportObjects.Count > 0)
                && !(this.TractorBeamObjects != null && this.TractorBeamObjects.Count > 0)
                && !OtherObject.GetHasTargetTakenCriticalReclamationDamage(this, out priorityEngineDamage, out priorityArmorDamage))
            {
                ForegroundObject bestAlly = null;
                foreach (ForegroundObject currentAlly in this.CurrentRollup.AlliedRegenerators)
                {
                    if (!currentAlly.IsBuyQueueEnabled || !currentAlly.HasSupply)
                        continue;
                    if (currentAlly.Health <= 0)
                        continue;
                    // Allies that always die when regenerating serve only triangle or bonus fleet
                    // ships. Other allies need health above this unit's MaxHealth by at least
                    // MinRegenerationHealth. Example: MaxHealth 300 and minimum 100 require an
                    // ally health of at least 400.
                    if (currentAlly.UnitData.Immutable.AlwaysDiesWhenProvidingRegeneration)
                    {
                        if (!this.UnitData.Immutable.IsTriangleOrBonusFleetShip)
                            continue;
                    }
                    else
                    {
                        if (currentAlly.Health <= this.UnitData.MaxHealth)
                            continue;
                        if (currentAlly.Health - this.UnitData.MaxHealth < currentAlly.UnitData.Immutable.MinRegenerationHealth)
                            continue;
                    }
                    // Higher health wins. An always-dies ally also replaces a non-dying best even
                    // when its health is lower.
                    if (bestAlly == null)
                        bestAlly = currentAlly;
                    else if (currentAlly.Health > bestAlly.Health)
                        bestAlly = currentAlly;
                    else if (currentAlly.UnitData.Immutable.AlwaysDiesWhenProvidingRegeneration && !bestAlly.UnitData.Immutable.AlwaysDiesWhenProvidingRegeneration)
                        bestAlly = currentAlly;
                }
                if (bestAlly != null)
                {
                    bool IsMinorFactionAndRegeneratingMercy = false;
                    // For an AI unit whose ActionStatus is not MinorFaction, with no enemy
                    // military non-mines in the rollup, this flag is set. The ally then pays no
                    // health, and the unit keeps its guard and is not sent to the homeworld.
                    if (this.UnitData.Player.Type == PlayerType.AI && this.ActionStatus != ActionStatus.MinorFaction && this.CurrentRollup.EnemyMilitaryNonMines.Count == 0)
                        IsMinorFactionAndRegeneratingMercy = true;

                    // Restoring full health, armor and engine state happens before the ally pays,
                    // so the unit comes back whole whatever the ally's state.
                    this.ArmorDamage = 0;
                    this.EngineDamage = 0;
                    this.SetHealth(this.UnitData.MaxHealth, false, false, false);
                    if (bestAlly.UnitData.Immutable.AlwaysDiesWhenProvidingRegeneration)
                        bestAlly.SetHealth(0, false, false, false);
                    else
                    {
                        if (!IsMinorFactionAndRegeneratingMercy)
                            bestAlly.SetHealth(bestAlly.Health - this.UnitData.MaxHealth, false, false, false);
                    }

                    if (this.HeldByTractorBeam != null)
                        this.HeldByTractorBeam.RemoveTractorBeamObject(this);
                    if (this.TractorBeamObjects != null)
                    {
                        // Each call removes index 0 from this same list, so the loop drains it
                        // until it is empty.
                        while (this.TractorBeamObjects.Count > 0)
                            this.RemoveTractorBeamObject(this.TractorBeamObjects[0]);
                    }
                    //AI you dodn't want them just to teleport out of existence; it messes up their knowledge quite badly.  So they get to die
                    //at the homeworld instead
                    bool SendRegeneratedUnitToHomeworld = this.UnitData.Player.Type == PlayerType.AI && this.UnitData.Player.CommandStations.Count > 0 && !IsMinorFactionAndRegeneratingMercy;
                    // AI units with a command station are flagged to regenerate on another planet
                    // instead of moving to the ally.
                    if (SendRegeneratedUnitToHomeworld)
                        this.ToBeRegeneratedOnAnotherPlanet = true;
                    else
                        this.LocationCenter = bestAlly.LocationCenter;
                    this.IsSettledAtLocation = false;
                    // The guard link is cleared through RemoveFromCoordination when the guard
                    // target is also the coordinator, because SetGuardingObject alone would refuse
                    // that case.
                    if (!IsMinorFactionAndRegeneratingMercy)
                        if (this.GuardingObject != null)
                        {
                            if (this.CoordinatingShip == this.GuardingObject)
                                this.RemoveFromCoordination();
                            else
                                this.SetGuardingObject(null, true);
                        }
                    return;
                }
            }
            else
                this.ToBeRegeneratedOnAnotherPlanet = false;
        }
        if (this.IsPotentialLeaderInThisAggregateTargettingList != null)
        {
            this.IsPotentialLeaderInThisAggregateTargettingList.EnsureRemoved(this);
            this.IsPotentialLeaderInThisAggregateTargettingList = null;
        }
        if (this.AggregateTargettingDataSource != null)
        {
            // The source's subscriber count is lowered before the reference is dropped, since the
            // source would not be reachable from here afterwards.
            this.AggregateTargettingDataSource.AggregateTargettingDataSubscriberCount--;
            this.AggregateTargettingDataSource = null;
        }
        if (this.WorkingIconGroup != null)
        {
            if (this.WorkingIconGroup.FirstFGObject == this)
                FarZoomIconCombination.HandleRemovalOfGroupLeader(this);
            else
                FarZoomIconCombination.HandleRemovalOfGroupNonLeader(this);
        }
        if (this.UnitData.Immutable.FoldsOutIntoOneOfThesePerExtraPlayerOnceCaptured.Count > 0 && this.CurrentPlanet != null)
        {
            // Every foldout on the planet of each listed type is killed, not only foldouts tied to
            // this object.
            foreach (Pair<TechType, ForegroundObjectType> pair in this.UnitData.Immutable.FoldsOutIntoOneOfThesePerExtraPlayerOnceCaptured)
            {
                foreach (ForegroundObject fg in this.CurrentPlanet.FgFoldouts)
                    if (fg.UnitData.Immutable.Type == pair.RightItem)
                        fg.Die(DeathCause.ExcessOrOrphanFoldoutBeingRemoved);
            }
        }
        if (this.UnitData.Immutable.FoldsOutIntoOneOfThesePerPlayerInWonOffroadSpace != ForegroundObjectType.None && this.CurrentPlanet != null)
        {
            foreach (ForegroundObject fg in this.CurrentPlanet.FgFoldouts)
                if (fg.UnitData.Immutable.Type == this.UnitData.Immutable.FoldsOutIntoOneOfThesePerPlayerInWonOffroadSpace)
                    fg.Die(DeathCause.ExcessOrOrphanFoldoutBeingRemoved);
        }
        if (this.UnitData.Immutable.ShipAttachmentPoints != null && this.Modules != null)
        {
            // Modules still attached die together with their parent ship.
            foreach (ForegroundObject module in this.Modules)
            {
                if (module != null && !module.ToBeRemoved)
                    module.Die(DeathCause.ModuleDyingWithParent);
            }
        }
        if (this.UnitData.Immutable.ShipType == ShipType.ShipModule && this.ParentShip != null)
        {
            this.ParentShip.IsAIRefreshNeededNonSim = true;
            if (this.ParentShip.Modules != null)
            {
                // A removed module frees its slot on the parent. Only when it was scrapped or
                // replaced is the remembered module type for that slot also cleared.
                for (int i = 0; i < this.ParentShip.Modules.Length; i++)
                    if (this.ParentShip.Modules[i] == this)
                    {
                        this.ParentShip.Modules[i] = null;
                        switch (this.WasScrapped)
                        {
                            case ScrappedType.Scrapped:
                            case ScrappedType.Replaced:
                                if (this.ParentShip.LastModuleTypeToAttachmentPointMappings != null)
                                    this.ParentShip.LastModuleTypeToAttachmentPointMappings[i] = ForegroundObjectType.None;
                                break;
                        }
                    }
            }
        }
        this.ToBeRemoved = true;
    }

    #region Destination Handling
    /// <summary>
    /// Returns false without change when the destination is the same, when a non-player destination
    /// would replace a player-set one, when the unit is fading in while fading out, or when it is
    /// locked for an attack run. Otherwise it sets the destination, resets the check state and may
    /// play the move sound for the local UI player.
    /// </summary>
    public bool SetDestination(ZenmevelPoint Destination, bool PlaySound, bool DestinationSetByPlayer)
    {
        if (this.DestinationPoint == Destination)
            return false; //same destination as before? don't need to do anything

        // The player lock applies only when both coordinates are nonzero. Example: a player-set
        // (0,500) can still be replaced by a non-player destination.
        if (this.IsDestinationSetByPlayer && !DestinationSetByPlayer && this.DestinationPoint.X != 0 && this.DestinationPoint.Y != 0) //don't let a non-player destination overrride one from the player
            return false;

        if (this.FadeInAmount < 255 && this.IsFadingOut) //no, dang it
            return false;

        if (this.IsDestinationLockedInForAttackRun) //SP attack-run bomber can not change
            return false;

        this.SetDestinationInner(Destination, true);
        this.IsDestinationAIBlocking = false;
        this.IsAIRefreshNeededNonSim = true;
        this.IsDestinationSetByPlayer = DestinationSetByPlayer;
        // The sound plays unless the unit will actually teleport: teleport-capable, game not
        // paused and teleporting enabled in options.
        if (PlaySound && (!this.GetEffectiveShouldTeleport() || Game.Instance.RunStatus == RunStatus.Paused || !Game.Instance.Options.HasTeleporting)
            && this.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor))
            Game.Instance.PlaySound("MoveCommand", SoundType.Interface);
        if (!this.IsAttackMoving && !this.IsFreeRoaming && !this.IsWaitingAtFocalPoint) //attack-moving needs to track this as its local center point, so this helps it not get confused
            this.FocalPoint = ZenmevelPoint.Create(0, 0);

        return true;
    }

    /// <summary>
    /// Decides whether a destination change counts as a teleport when choosing whether the move
    /// sound plays.
    /// </summary>
    private bool GetEffectiveShouldTeleport()
    {
        //force no teleporting if in armada/combat mode (combat mode always goes A to B; and doesn't seek wormholes)
        if (!this.UnitData.Immutable.UsesTeleportation)
            return false;

        // A group speed above zero means the unit is moving with a group.
        if (this.SlowestBoostableGroupMoveSpeed > 0 || this.SlowestNonBoostableGroupMoveSpeed > 0)
        {
            if (this.ActionStatus == ActionStatus.Normal && this.UnitData.Player.Type != PlayerType.AI)
                return false; //humans wanted "speed" in the armada (but not combat) to slow their fleets as a whole
        }

        return true;
    }

    /// <summary>
    /// Every destination write goes through here so that the attack-run lock is checked once. The
    /// check state is reset only when requested and only after the first turn has run.
    /// </summary>
    private void SetDestinationInner(ZenmevelPoint P, bool ResetHasChecked)
    {
        if (this.IsDestinationLockedInForAttackRun) //protect this from changing
            return;
        this.DestinationPoint = P;
        if (ResetHasChecked && Game.Instance.ConsecutiveTurnCount > 0)
        {
            this.HasCheckedDestination = false;
            this.FullRecalculateSkipCount = 100;
        }
    }
    /// <summary>
    /// Writes the empty point only when a destination is set, and without resetting the check
    /// state. ClearAcceleration also sets CurrentAcceleration to 1.
    /// </summary>
    public void ClearDestination(bool ClearAcceleration)
    {
        if (this.IsDestinationLockedInForAttackRun) //protect this from changing
            return;
        if (!Mat.IsPointEmpty(this.DestinationPoint))
            this.SetDestinationInner(ZenmevelPoint.Create(0, 0), false);
        this.IsDestinationAIBlocking = false;
        this.IsAIRefreshNeededNonSim = true;
        if (ClearAcceleration)
            this.CurrentAcceleration = 1;
    }
    #endregion

    /// <summary>
    /// Returns the index of the free attachment point that can mount Type and has the smallest
    /// FillPriority, or -1 when there is none. Modules is indexed in step with
    /// ShipAttachmentPoints. The strict &lt; keeps the earliest index on ties. Example: free points
    /// with priorities [3,1,1] give index 1.
    /// </summary>
    public int GetIndexOfLowestPriorityAttachmentPointCapableOfMounting(ForegroundObjectType Type)
    {
        if (this.UnitData.Immutable.ShipAttachmentPoints == null)
            return -1;
        ShipAttachmentPoint currentAttachmentPoint;
        ShipAttachmentPoint lowestPriorityAttachmentPointCapableOfMounting = null;
        int lowestPriorityIndexCapableOfMounting = -1;
        for (int i = 0; i < this.UnitData.Immutable.ShipAttachmentPoints.Length; i++)
        {
            if (this.Modules[i] != null)
                continue;
            currentAttachmentPoint = this.UnitData.Immutable.ShipAttachmentPoints[i];
            if (!currentAttachmentPoint.CanMountModule(Type))
                continue;
            if (lowestPriorityAttachmentPointCapableOfMounting == null || currentAttachmentPoint.FillPriority < lowestPriorityAttachmentPointCapableOfMounting.FillPriority)
            {
                lowestPriorityAttachmentPointCapableOfMounting = currentAttachmentPoint;
                lowestPriorityIndexCapableOfMounting = i;
            }
        }
        return lowestPriorityIndexCapableOfMounting;
    }
    #region Replication
    public bool HasEnoughHealthToReplicate()
    {
        // Example: MaxHealth 1000 and a minimum of 0.5 require at least 500 health. The product is
        // truncated before the comparison.
        return this.Health >= (this.UnitData.MaxHealth * this.UnitData.Immutable.ReplicationHealthPercentMinimum).IntValue;
    }
    /// <summary>
    /// The base threshold is ReplicatesAtBuildPointCount. Once the player owns more units of this
    /// type than the effective cap, the threshold is shifted left by twice the count-to-cap ratio,
    /// up to OLD_TARGET_LIST_THRESHOLD_IN_SECONDS. Example: base 100, cap 10, count 25 gives a
    /// ratio of 2 and a shift of 4, so 1600. Count 11 gives a shift of 2, so 400.
    /// </summary>
    public int GetEffectiveBuildPointsToReplicate()
    {
        if (this.UnitData.Player != null)
        {
            int originalResult = this.UnitData.Immutable.ReplicatesAtBuildPointCount;
            int shipCap = this.UnitData.GetEffectiveShipCap(null, true);
            int shipCount = this.UnitData.Player.GetUnitTypeCount(this.UnitData.Immutable.Type);
            if (shipCount > shipCap && shipCap > 0)
            {
                int excess = (shipCount / shipCap); //make power of 2 based on the excess
                excess <<= 1; //fewer single step offs
                if (excess > OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)
                    excess = OLD_TARGET_LIST_THRESHOLD_IN_SECONDS; //cap
                originalResult <<= excess;
            }
            return originalResult;
        }
        else
        {
            // Without a player the threshold is always 1000 above the current points, so
            // HasEnoughBuildPointsToReplicate returns false.
            return (this.InternalBuildPoints + 1000);
        }
    }
    public bool HasEnoughBuildPointsToReplicate()
    {
        // The cheap base check runs first, so the cap lookup in GetEffectiveBuildPointsToReplicate
        // runs only once the base count is reached.
        if (this.InternalBuildPoints >= this.UnitData.Immutable.ReplicatesAtBuildPointCount)
        {
            return this.InternalBuildPoints >= this.GetEffectiveBuildPointsToReplicate();
        }
        return false;
    }
    /// <summary>
    /// Sets UnitData only once. Later calls leave existing data in place, and a negative player
    /// number leaves it null.
    /// </summary>
    public void SetUnitDataFromPlayer(int PlayerNumber, ForegroundObjectType Type)
    {
        if (this.UnitData != null)
            return;
        //not sure how this can happen, but sometimes it is -1 with no error
        if (PlayerNumber >= 0)
            this.UnitData = Game.Instance.players[PlayerNumber].UnitTypes[(int)Type];
    }
    #endregion
}
