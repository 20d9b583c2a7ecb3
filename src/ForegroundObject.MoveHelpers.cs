/*
 * Movement and combat helpers for one unit: swallowing enemies, following rally posts, placing and
 * rebuilding attached modules, keeping coordinated ships with their leader, unloading transports,
 * advancing waypoints, and working out hit chances and damage. Orders flow through ClearCommands,
 * AddCommand, RemoveCommand and SetDestination, and CheckWaypoints consumes Move commands from the
 * head of CurrentCommands. Follower placement and transport unloading share one rotation through
 * Game.Instance.CircularShipPostionOffsets, tracked by NextCircularShipPlacementOffsetIndex, which
 * restarts at 0 after 20 game seconds without a placement. The hit percent methods return -1 when
 * the attacker can do no damage, 100 when it reaches, and 0 otherwise.
 */
using System;
using System.Collections.Generic;

public partial class ForegroundObject {
    /// <summary>
    /// Decides whether this unit can swallow targetToCheck and, if so, does it. Every guard returns
    /// false with no side effect, so the state changes at the end happen only after all checks
    /// pass. Returns true when the swallow took place.
    /// </summary>
    private bool MovePlayerUnitHelper_TrySwallow(ForegroundObject targetToCheck) {
        if (!targetToCheck.UnitData.Immutable.CanBeTransported) return false;
        if ( !targetToCheck.UnitData.Immutable.CanBeSwallowed ) return false;
        if ( Player.AreSameTeam(targetToCheck.UnitData.PlayerNumber, this.UnitData.PlayerNumber) ) return false;
        if (targetToCheck.CurrentPlanet != CurrentPlanet) return false;
        if ( targetToCheck.Health <= 0 || targetToCheck.ToBeRemoved ) return false;
        // The flag must match the target exactly: a swallower set for enemy starships only accepts
        // starships, and one without the flag accepts only non-starships.
        if (UnitData.Immutable.SwallowsEnemyStarshipsOnly != targetToCheck.UnitData.Immutable.IsStarship) return false;
        // A null TransportObjects counts as empty, so only a list already at TransportCapacity
        // blocks the swallow; with capacity 4 and 4 carried, this returns false.
        if ( TransportObjects != null && TransportObjects.Count >= UnitData.Immutable.TransportCapacity ) return false;
        // Distance is compared with SecondaryEngineeringRange, and the same value is passed as the
        // third argument to the distance helper.
        if (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, targetToCheck.LocationCenter, UnitData.Immutable.SecondaryEngineeringRange ) > UnitData.Immutable.SecondaryEngineeringRange) return false;
        // This runs while the target's TransportingObject still holds its old value, since the
        // assignment follows it.
        targetToCheck.CheckForSwallowingRelatedUnitTypeCountUpdates(this);
        targetToCheck.TransportingObject = this;
        this.SetAbilityRecharge(true); //that gets the reload time going for the swallowing unit to start again on swallowing
        return true;
    }
    /// <summary>
    /// Sends this unit to a rally post in its current rollup. The post is picked at random through
    /// GameRandomSim, not by distance: own posts when the galaxy setting forbids allied posts and
    /// at least one own post exists, otherwise any allied post. With neither, nothing changes.
    /// WasFreeRoaming and WasAttackMoving carry the unit's prior modes and are reapplied when the
    /// post hands out no commands.
    /// </summary>
    private void CheckForRally(bool WasFreeRoaming, bool WasAttackMoving, PlayerPlanetSettings PlanetSettings, bool CanOverrideAllOtherOrders) {
        ForegroundObject frNearest;
        if (this.UnitData.Player.GalaxySettings.NoRallyingToAlliedRallyPost && this.CurrentMyRollup.MyRallyPosts.Count > 0)
           frNearest = this.CurrentMyRollup.MyRallyPosts[Game.Instance.GameRandomSim.Next(0, this.CurrentMyRollup.MyRallyPosts.Count)];
        else if ( this.CurrentRollup.AlliedRallyPosts.Count > 0)
            frNearest = this.CurrentRollup.AlliedRallyPosts[Game.Instance.GameRandomSim.Next(0, this.CurrentRollup.AlliedRallyPosts.Count)];
        else
            return;

        // Overriding clears existing commands and forgets the prior modes, so the fallback path
        // below does not restore roaming or attack-move that the unit had before.
        if ( CanOverrideAllOtherOrders )
        {
            this.ClearCommands(true, false, false, true);
            WasFreeRoaming = false;
            WasAttackMoving = false;
        }
        
        // Attack-moving and free-roaming posts pass their mode on, with a focal point taken from
        // the post's FocalPoint, else its GatherPoint, else its own center.
        if ( frNearest.IsAttackMoving )
        {
            IsAttackMoving = true;
            if ( !Mat.IsPointEmpty(frNearest.FocalPoint) )
                FocalPoint = frNearest.FocalPoint;
            else if (!Mat.IsPointEmpty(frNearest.GatherPoint))
                FocalPoint = frNearest.GatherPoint;
            else
                FocalPoint = frNearest.LocationCenter;
        }
        if (frNearest.IsFreeRoaming)
        {
            SetIsFreeRoaming(true);
            if (!Mat.IsPointEmpty(frNearest.FocalPoint))
                FocalPoint = frNearest.FocalPoint;
            else if (!Mat.IsPointEmpty(frNearest.GatherPoint))
                FocalPoint = frNearest.GatherPoint;
            else
                FocalPoint = frNearest.LocationCenter;
        }

        bool HandledViaCommands = false;
        // Redirector posts forward their command list instead of one destination;
        // HandledViaCommands records whether that happened so the plain move below is skipped.
        if ( frNearest.UnitData.Immutable.Type == ForegroundObjectType.RedirectorRallyPost )
        {
            if ( frNearest.CurrentCommands != null && frNearest.CurrentCommands.Count > 0 )
            {
                bool cancelCommandwisherizer = false;
                if (PlanetSettings != null && this.CurrentRollup != null)
                {
                    // Redirection is suppressed for unofficial mobile military when the allied
                    // mobile military count is at most the setting: with a setting of 5, a count
                    // of 5 suppresses it and 6 lets it through. A setting of 0 never suppresses.
                    if (UnitData.Immutable.IsUnofficialMobileMilitary && PlanetSettings.SuppressRedirectIfLessThanThisManyAlliedMobileMilitary > 0 && this.CurrentRollup.AlliedMobileMilitary.Count < PlanetSettings.SuppressRedirectIfLessThanThisManyAlliedMobileMilitary + 1)
                        cancelCommandwisherizer = true;
                }
                if (cancelCommandwisherizer == false)
                {
                    UnitCommand uc;
                    // When the post's first order is a wormhole jump and this unit is close to
                    // that wormhole, a short move is queued before the copied orders.
                    if (frNearest.CurrentCommands[0].Type == UnitCommandType.Wormhole)
                    {
                        Planet wormholeToPlanet = frNearest.CurrentCommands[0].TargetPlanet;
                        if (  wormholeToPlanet != null )
                        {
                            OtherObject wh = this.CurrentPlanet.GetWormholeToPlanet(wormholeToPlanet);
                            const int GET_TO_WORMHOLE_AMOUNT = 1000;
                            // GET_TO_WORMHOLE_AMOUNT * 2 gives a cut-off of 2000 on the value from
                            // Mat.VeryBasicWrongRange.
                            if ( wh != null && Mat.VeryBasicWrongRange(LocationCenter, wh.LocationCenter) <= GET_TO_WORMHOLE_AMOUNT * 2 )
                            {
                                //just move us to the right spot and we'll take care of it
                                int xCoord;
                                //we want to make sure they hit the wormhole
                                if ( LocationCenter.X > 0 )
                                    xCoord = LocationCenter.X - GET_TO_WORMHOLE_AMOUNT;
                                else
                                    xCoord = LocationCenter.X + GET_TO_WORMHOLE_AMOUNT;
                                // Both axes are shifted 1000 toward zero from the unit's own
                                // position: X of 1500 gives 500 and X of -300 gives 700. An exact
                                // zero, as from X of 1000, is replaced by 100.
                                if ( xCoord == 0 )
                                    xCoord = 100;
                                int yCoord;
                                if ( LocationCenter.Y > 0 )
                                    yCoord = LocationCenter.Y - GET_TO_WORMHOLE_AMOUNT;
                                else
                                    yCoord = LocationCenter.Y + GET_TO_WORMHOLE_AMOUNT;
                                if ( yCoord == 0 )
                                    yCoord = 100;
                                uc = UnitCommand.Create();
                                // The group speed limits are passed on only when positive;
                                // otherwise 0 is sent.
                                int moveSpeed = 0;
                                int slowestMoveSpeed = 0;
                                if (this.SlowestBoostableGroupMoveSpeed > 0)
                                    moveSpeed = this.SlowestBoostableGroupMoveSpeed;
                                if (this.SlowestNonBoostableGroupMoveSpeed > 0)
                                    slowestMoveSpeed = this.SlowestNonBoostableGroupMoveSpeed;
                                // The attack mode follows the flags already set above: attack-move
                                // wins over roaming, which wins over a normal move.
                                uc.Fill(UnitCommandType.Move, xCoord, yCoord, IsAttackMoving ? (int)AttackMode.AttackMove : IsFreeRoaming ? (int)AttackMode.RoamMove : (int)AttackMode.NormalMove, moveSpeed, slowestMoveSpeed);
                                this.AddCommand(uc, true);
                            }
                        }
                    }
                    // Only Move and Wormhole commands are copied, each through CreateCopy; other
                    // command types are skipped.
                    for ( int i = 0; i < frNearest.CurrentCommands.Count; i++ )
                    {
                        uc = frNearest.CurrentCommands[i];
                        switch ( uc.Type )
                        {
                            case UnitCommandType.Move:
                            case UnitCommandType.Wormhole:
                                this.AddCommand(uc.CreateCopy(), true);
                                break;
                        }
                    }
                    // Set even when no command was copied, which still skips the fallback below.
                    HandledViaCommands = true;
                }
            }
        }
        // Fallback: head for the post's gather point, or its center when that point is empty.
        if ( HandledViaCommands == false )
        {
            ZenmevelPoint coord = frNearest.LocationCenter;
            if (!Mat.IsPointEmpty(frNearest.GatherPoint))
                coord = frNearest.GatherPoint;
            // The focal point moves only for units that were roaming, attack-moving or being
            // overridden; a plain unit keeps its focal point.
            if (WasFreeRoaming || WasAttackMoving || CanOverrideAllOtherOrders)
                FocalPoint = coord;
            this.SetDestination(coord, false, CanOverrideAllOtherOrders);
            // These restore the caller's prior modes and overwrite any mode copied from the post
            // earlier.
            this.SetIsFreeRoaming( WasFreeRoaming );
            this.IsAttackMoving = WasAttackMoving;

            // Checked again after the restore, so a unit whose modes are now on gets the new focal
            // point.
            if ( IsFreeRoaming || IsAttackMoving )
                FocalPoint = coord;
        }
    }
    /// <summary>
    /// Returns true unless the unit is a minor faction allied to players or to all, or a zombie on
    /// the local team; every other action status plays the sound.
    /// </summary>
    private bool GetShouldPlayWormholeTransitionSound(bool onLocalTeam) {
        bool result = true;
        switch (this.ActionStatus)
        {
            case ActionStatus.Normal:
                break;
            case ActionStatus.MinorFaction:
                switch ( this.UnitData.Immutable.MinorFactionStance )
                {
                    case MinorFactionStance.PlayerAlly:
                    case MinorFactionStance.AllyToAll:
                        result = false;
                        break;
                }
                break;
            case ActionStatus.Zombie:
                if ( onLocalTeam )
                    result = false;
                break;
        }

        return result;
    }
    /// <summary>
    /// Places each attached module relative to this ship. Modules is indexed in parallel with
    /// ShipAttachmentPoints, empty slots are skipped, and each module is moved to this ship's
    /// planet and fade level before being positioned.
    /// </summary>
    public void MovePlayerUnitModules() {
        if ( this.Modules != null && this.CurrentPlanet != null )
        {
            for( int i = 0; i < this.Modules.Length; i++ )
            {
                ForegroundObject module = this.Modules[i];
                if ( module == null )
                    continue;
                ShipAttachmentPoint point = UnitData.Immutable.ShipAttachmentPoints[i];

                if ( this.CurrentPlanet != module.CurrentPlanet )
                    module.SetCurrentPlanet(this.CurrentPlanet, true, true);
                
                if ( this.FadeInAmount != module.FadeInAmount )
                    module.FadeInAmount = this.FadeInAmount;

                int xResult = 0;
                int yResult = 0;

                // Modules that ignore the offset sit exactly on the ship's center.
                if ( !module.UnitData.Immutable.IgnoresAttachmentPointOffset )
                {
                    //first we need to find the distance from the center of our current place, to this place.  THEN we add this to our center

                    ZenmevelPoint GridCenter         = ZenmevelPoint.Create(0, 0);
                    ZenmevelPoint Determined2DOffset = ZenmevelPoint.Create(point.XOffset, point.YOffset);

                    // The fixed offset is turned into a radius and angle, rotated by the ship's
                    // current rotation, and turned back; an offset of (100, 0) at a rotation of
                    // half pi ends near (0, 100). The radius comes from an approximate distance,
                    // so positions are approximate.
                    int newRadius = Mat.ApproxDistanceBetweenPointsFast(GridCenter, Determined2DOffset);
                    FInt angle = Mat.AngleBetweenPointsRadians(GridCenter, Determined2DOffset);
                    angle += this.RotationRadiansSim;

                    xResult = (newRadius * Mat.Cos(angle)).IntValue;
                    yResult = (newRadius * Mat.Sin(angle)).IntValue;
                }
                module.SetPosition(LocationCenter.X+xResult, LocationCenter.Y+yResult);

            }
        }
    }
    /// <summary>
    /// Queues replacements for destroyed modules. It runs only for ships with attachment points,
    /// and then only when the type auto-rebuilds modules, or the owner is not the AI and the ship
    /// is not a minor faction.
    /// </summary>
    public void CheckForModuleRebuild() {
        if ( this.UnitData.Immutable.ShipAttachmentPoints != null && this.UnitData.Immutable.ShipAttachmentPoints.Length > 0 &&
            ( this.UnitData.Immutable.AIAutoRebuildModules || ( this.UnitData.Player.Type != PlayerType.AI && this.ActionStatus != ActionStatus.MinorFaction ) ) )
        {
            for ( int i = 0; i < this.UnitData.Immutable.ShipAttachmentPoints.Length; i++ )
            {
                // Modules must be at least as long as ShipAttachmentPoints, since both are indexed
                // with the same counter.
                if ( this.Modules[i] == null )
                {
                    ForegroundObjectType typeToBuild = this.LastModuleTypeToAttachmentPointMappings[i];
                    // Slots whose remembered type is None are left empty.
                    if ( typeToBuild != ForegroundObjectType.None )
                    {
                        // Nothing is queued when no attachment point is free for that module type.
                        if ( ShipModuleFunctions.GetNumberOfAttachmentPointsAvailableForModuleType(this, typeToBuild) == 0 )
                            continue;
                        // The one-element index list ties the purchase to this exact slot.
                        System.Collections.Generic.List<int> indices = new System.Collections.Generic.List<int>();
                        indices.Add(i);
                        this.AdjustBuyQueue(this.LastModuleTypeToAttachmentPointMappings[i], 1, -1, indices);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Keeps ships coordinated by this leader together with it. Followers whose CoordinatingShip is
    /// no longer this ship are dropped, followers on a linked planet are ordered back through a
    /// wormhole, followers on an unlinked planet are removed and destroyed, and followers on the
    /// same planet are steered back when they lag too far.
    /// </summary>
    public void CheckForCoordinatedShipsThatNeedMoveOrders() {
        if ( this.CoordinatedShips.Count == 0 )
            return;
        ForegroundObject coordinated;
        // Set only when the leader's first order is a wormhole jump and it is within 3000 of the
        // matching wormhole; followers already on that target planet are then treated as arrived.
        Planet wormholeToMoveToo = null;
        OtherObject wormhole;
        UnitCommand nextCommand;
        Planet planetToWormholeTo;
        bool shouldDeterminePointForSendingShipstoo;
        // A leader that can move but has no engine health left, under loose coordination rules,
        // releases every follower and stops here.
        if (UnitData.Immutable.UseTightCoordinationRules == false && UnitData.MoveSpeed > 0 && EngineHealthRemaining <= 0)
        {
            for (int i = 0; i < this.CoordinatedShips.Count; i++)
            {
                coordinated = this.CoordinatedShips[i];
                coordinated.RemoveFromCoordination();
            }
            return;
        }
        //figure out what planet the wormhole we're going towards is in, so we know how relevant wormholes we say yes to need to be
        if (this.CurrentPlanet != null && this.CurrentCommands != null && this.CurrentCommands.Count > 0)
        {
            if (this.CurrentCommands[0].Type == UnitCommandType.Wormhole)
            {
                for (int i = 0; i < this.CurrentPlanet.FgWormholes.Count; i++)
                {
                    wormhole = this.CurrentPlanet.FgWormholes[i];
                    if (wormhole.MobileData.WormholeData.WormholeEndpoint == this.CurrentCommands[0].TargetPlanet)
                    {
                        if (Mat.VeryBasicWrongRange(this.LocationCenter, wormhole.LocationCenter) <= 3000)
                            wormholeToMoveToo = this.CurrentCommands[0].TargetPlanet;
                        // The break stops at the first wormhole leading to the target planet,
                        // whether or not it was close enough.
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < this.CoordinatedShips.Count; i++)
        {
            coordinated = this.CoordinatedShips[i];
            // Entries whose follower now points at another leader are removed in place; i-- keeps
            // the loop from skipping the next entry.
            if (coordinated.CoordinatingShip != this)
            {
                this.CoordinatedShips.RemoveAt(i);
                i--;
                continue;
            }
            planetToWormholeTo = null;
            // True only when leader and follower share a non-null planet; it gates both the
            // jump-with-leader order and the catch-up placement.
            shouldDeterminePointForSendingShipstoo = this.CurrentPlanet == coordinated.CurrentPlanet && this.CurrentPlanet != null;
            if (this.CurrentPlanet != coordinated.CurrentPlanet && this.CurrentPlanet != null && coordinated.CurrentPlanet != null)
            {
                // A follower that has already reached the planet the leader is jumping to is left
                // alone.
                if (coordinated.CurrentPlanet != wormholeToMoveToo)
                {
                    if (this.CurrentPlanet.LinkedPlanets.Contains(coordinated.CurrentPlanet))
                    {
                        // The follower gets a wormhole order back to the leader's planet unless
                        // its first command is already exactly that.
                        if (coordinated.CurrentCommands == null || coordinated.CurrentCommands.Count == 0 || coordinated.CurrentCommands[0].Type != UnitCommandType.Wormhole
                        || (coordinated.CurrentCommands[0].TargetPlanet != this.CurrentPlanet))
                        {
                            planetToWormholeTo = this.CurrentPlanet;
                        }
                    }
                    else
                    {
                        // A follower on a planet not linked to the leader's is taken out of
                        // coordination and dies with the fell-too-far-behind cause.
                        coordinated.RemoveFromCoordination();
                        coordinated.Die(DeathCause.CoordinatedShipThatFellTooFarBehind);
                        i--;
                        continue;
                    }
                }
            }
            // On the same planet with the leader about to jump, the follower is ordered through
            // the same wormhole unless it already has that order first.
            if (shouldDeterminePointForSendingShipstoo && wormholeToMoveToo != null && wormholeToMoveToo != coordinated.CurrentPlanet)
            {
                if (coordinated.CurrentCommands == null || coordinated.CurrentCommands.Count == 0 || coordinated.CurrentCommands[0].Type != UnitCommandType.Wormhole
                || (coordinated.CurrentCommands[0].TargetPlanet != wormholeToMoveToo))
                {
                    planetToWormholeTo = wormholeToMoveToo;
                }
            }
            if (planetToWormholeTo != null)
            {
                // Existing commands are cleared so the wormhole order becomes the first one.
                coordinated.ClearCommands(true, false, false, true);
                nextCommand = UnitCommand.Create();
                nextCommand.Fill(UnitCommandType.Wormhole, planetToWormholeTo.PlanetNumber, 0, 0, 0);
                coordinated.AddCommand(nextCommand);
            }
            if (shouldDeterminePointForSendingShipstoo)
            {
                // alternatePoint stays empty unless the follower is more than 3500 from the
                // leader's destination, or from the leader's position when it has none, and its
                // own destination is empty or also more than 3500 from that point. A follower 4000
                // away whose destination lies 1000 from the target gets no new order.
                ZenmevelPoint alternatePoint = ZenmevelPoint.ZeroZeroInstance;
                if (Mat.IsPointEmpty(this.DestinationPoint))
                {
                    if (Mat.VeryBasicWrongRange(coordinated.LocationCenter, this.LocationCenter) > 3500)
                    {
                        if (Mat.IsPointEmpty(coordinated.DestinationPoint) || Mat.VeryBasicWrongRange(coordinated.DestinationPoint, this.LocationCenter) > 3500 )
                            alternatePoint = this.LocationCenter;
                    }
                }
                else
                {
                    if (Mat.VeryBasicWrongRange(coordinated.LocationCenter, this.DestinationPoint) > 3500 )
                    {
                        if (Mat.IsPointEmpty(coordinated.DestinationPoint) || Mat.VeryBasicWrongRange(coordinated.DestinationPoint, this.DestinationPoint) > 3500 )
                            alternatePoint = this.DestinationPoint;
                    }
                }
                if (!Mat.IsPointEmpty(alternatePoint))
                {
                    // The slot restarts at 0 when this leader placed no ship in the last 20 game
                    // seconds, so a new group fills the ring from its first slot.
                    if (this.LastGameSecondReset_NextCircularShipPlacementOffsetIndex + 20 < Game.Instance.GameSecond)
                        this.NextCircularShipPlacementOffsetIndex = 0;

                    // Consecutive followers take consecutive slots around the point, and the index
                    // wraps to 0 at the end of the table.
                    ZenmevelPoint desiredDestination = Game.Instance.CircularShipPostionOffsets[this.NextCircularShipPlacementOffsetIndex];
                    desiredDestination.X += alternatePoint.X;
                    desiredDestination.Y += alternatePoint.Y;
                    coordinated.SetDestination(desiredDestination, false, true);
                    this.LastGameSecondReset_NextCircularShipPlacementOffsetIndex = Game.Instance.GameSecond;
                    this.NextCircularShipPlacementOffsetIndex++;
                    if (this.NextCircularShipPlacementOffsetIndex >= Game.Instance.CircularShipPostionOffsets.Length)
                        this.NextCircularShipPlacementOffsetIndex = 0;
                }
            }
        }
    }
    /// <summary>
    /// Unloads at most numberOfShipsToUnload carried ships per call, so unloading can be spread
    /// over several calls. A non-empty TransportUnloadQueue picks ships by type; otherwise ships
    /// leave from the front of TransportObjects.
    /// </summary>
    public void ProgressGradualTransportUnloading(int numberOfShipsToUnload) {
        if ( this.CurrentPlanet == null || ToBeRemoved || Health <= 0 || this.TransportObjects == null || this.TransportObjects.Count <= 0 )
            return;

        // The 60000 limit is also passed to the distance helper as its third argument.
        if (Mat.ApproxDistanceBetweenPointsFast(this.LocationCenter, Mat.ZeroPoint, 60000) >= 60000)
            return; //don't unload things super far away in offroad

        if ( this.TransportUnloadQueue != null && this.TransportUnloadQueue.Count > 0 )
        {
            TransportUnloadQueueItem item;
            for ( int i = 0; i < TransportUnloadQueue.Count; i++ )
            {
                item = TransportUnloadQueue[i];
                // Cargo is scanned from the end so RemoveAt(j) does not shift entries still to be
                // visited. A queue item type of None matches any ship.
                for ( int j = TransportObjects.Count - 1; j >= 0 && numberOfShipsToUnload > 0 && item.AmountToUnload > 0; j-- )
                {
                    ForegroundObject obj = TransportObjects[j];
                    if ( item.Type == ForegroundObjectType.None || obj.UnitData.Immutable.Type == item.Type )
                    {
                        numberOfShipsToUnload--;
                        item.AmountToUnload--;
                        TransportObjects.RemoveAt(j);
                        UnloadSingleShip(obj);
                        if ( numberOfShipsToUnload <= 0 || item.AmountToUnload <= 0 )
                            break;
                    }
                }
                // An item is dropped when its count reaches zero, or when budget is still left,
                // meaning no matching cargo remained. With a budget of 3 and an item wanting 5 of
                // a type the carrier holds only 1 of, one ship leaves and the item is dropped with
                // 4 unmet. Items reached after the budget runs out are kept for a later call.
                if ( item.AmountToUnload <= 0 || numberOfShipsToUnload > 0 )
                {
                    TransportUnloadQueue.RemoveAt(i);
                    i--;
                }
            }
            // Unloading is cleared only on this branch, once the queue is empty.
            if ( TransportUnloadQueue.Count <= 0 )
                Unloading = false;
        }
        else
        {
            // Without a queue, ships leave from the front of the list, one per unit of budget,
            // until cargo or budget runs out.
            while ( TransportObjects.Count > 0 && numberOfShipsToUnload > 0 )
            {
                numberOfShipsToUnload--;
                ForegroundObject obj = TransportObjects[0];
                TransportObjects.RemoveAt(0);
                UnloadSingleShip(obj);
            }
        }
    }
    /// <summary>
    /// Detaches one ship from this carrier and releases it at the carrier's center on the carrier's
    /// planet, fading in from zero, then sends it to a slot from the circular offset table around
    /// that center so released ships spread out.
    /// </summary>
    private void UnloadSingleShip(ForegroundObject obj) {
        obj.LocationCenter = LocationCenter;
        obj.FadeInAmount = 0;
        obj.IsFadingOut = false;
        obj.ObjectToTransport = null;
        obj.TransportingObject = null;
        // Carrier types with the flag set give released ships half the reload time instead of the
        // full one.
        obj.SetAttackRecharge(false, false, this.UnitData.Immutable.TransportUnloadsShipsAtHalfReloadTimeInsteadOfFull);
        obj.SetCurrentPlanet(this.CurrentPlanet, true, true);
        // A cloaked carrier passes its cloak on to the released ship.
        if ( this.CloakingLevel != CloakingLevel.NotInvisible )
            obj.InheritTemporaryCloakingFromParentObject();
        // Same slot rotation as follower placement, sharing this carrier's index and 20-second
        // reset.
        if ( LastGameSecondReset_NextCircularShipPlacementOffsetIndex + 20 < Game.Instance.GameSecond )
            NextCircularShipPlacementOffsetIndex = 0;
        ZenmevelPoint desiredDestination = Game.Instance.CircularShipPostionOffsets[NextCircularShipPlacementOffsetIndex];
        desiredDestination.X += LocationCenter.X;
        desiredDestination.Y += LocationCenter.Y;
        LastGameSecondReset_NextCircularShipPlacementOffsetIndex = Game.Instance.GameSecond;
        NextCircularShipPlacementOffsetIndex++;
        if ( NextCircularShipPlacementOffsetIndex >= Game.Instance.CircularShipPostionOffsets.Length )
            NextCircularShipPlacementOffsetIndex = 0;
        // The third argument is true only when the carrier belongs to the AI and has Normal action
        // status.
        obj.ClearCommands(true, true, this.UnitData.Player.Type == PlayerType.AI && this.ActionStatus == ActionStatus.Normal, true);
        obj.SetDestination(desiredDestination, false, true );
    }
    /// <summary>
    /// Advances the Move waypoint at the head of CurrentCommands and reports whether the unit is
    /// now travelling to one. It returns false with nothing queued, while assisting, when the head
    /// command is not a Move, or when a kill target should hold the unit. Each recursive call first
    /// removes one command, so recursion depth is bounded by the queue length.
    /// </summary>
    public bool CheckWaypoints() {
        if ( CurrentCommands == null || CurrentCommands.Count <= 0 )
            return false;
        if (this.ObjectToAssist != null)
            return false;

        UnitCommand nextCommand = CurrentCommands[0];
        if ( nextCommand.Type != UnitCommandType.Move )
            return false;
        // A waypoint already reached is removed and the destination cleared before the next one is
        // tried.
        if ( nextCommand.TargetPoint == LocationCenter )
        {
            RemoveCommand(nextCommand);
            SetDestinationInner( ZenmevelPoint.Create(0,0), false );
            return CheckWaypoints();
        }
        if ( ObjectToKill != null )
        {
            // A unit with a kill target stays put when it is roaming, or when it neither chases
            // targets nor attack-moves.
            if ( ( !ShouldChaseObjectToKill && !IsAttackMoving ) || IsFreeRoaming ) //this covers a ship that can't chase after its target, but wants to stay somewhat close to where they presently are.
                return false;
        }
        // With a destination already set, the waypoint only replaces it and the focal point is
        // left as is.
        if ( !Mat.IsPointEmpty(DestinationPoint) )
        {
            SetDestinationInner(nextCommand.TargetPoint, true);
            return true;
        }
               
        SetDestinationInner( nextCommand.TargetPoint, true );
        // A fresh destination also becomes the focal point for attack-moving or roaming units,
        // unless they are waiting at the focal point.
        if ( IsAttackMoving || IsFreeRoaming )
        {
            if ( IsWaitingAtFocalPoint == false )
                FocalPoint = DestinationPoint;
        }

        // The new destination can equal the unit's position; that waypoint is then spent and the
        // next one tried.
        if ( DestinationPoint == LocationCenter )
        {
            RemoveCommand( nextCommand );
            return CheckWaypoints();
        }
        return true;
    }

    /// <summary>
    /// Shortcut for callers that do not need the in-range flag.
    /// </summary>
    public int GetHitPercent(ForegroundObject AttackingUnit, int RangeBetweenShips, bool IsForDirectAttack, bool CareAboutTractors ) {
        bool discard;
        return GetHitPercent(AttackingUnit, RangeBetweenShips, IsForDirectAttack, CareAboutTractors, out discard);
    }
    /// <summary>
    /// Returns -1 when the attacker can do no damage here or this unit is temporarily invincible,
    /// 100 when the attacker reaches from the given range, and 0 otherwise. A negative
    /// RangeBetweenShips makes the method measure the distance itself; both branches then apply the
    /// same checks. The out flag is true only with a result of 100.
    /// </summary>
    public int GetHitPercent(ForegroundObject AttackingUnit, int RangeBetweenShips, bool IsForDirectAttack, bool CareAboutTractors, out bool IsInRangeForFiringOnFiniteCounterShooter)
    {
        if (this.UnitData.GetAttackPowerAgainstThis(AttackingUnit, 0, 0, 0, ProtectingForceField != null ? ProtectingForceField : CurrentExoShield) <= 0)
        {
            IsInRangeForFiringOnFiniteCounterShooter = false; //this is not only irrelevant, it should explicitly be ignored entirely
            return -1;
        }

        if (this.GetHasTemporaryInvincibility())
        {
            IsInRangeForFiringOnFiniteCounterShooter = false; //this is not only irrelevant, it should explicitly be ignored entirely
            return -1;
        }
        // A sniper shot hits at any range when this unit has no radar dampening or the attacker is
        // immune to it.
        if ( ( UnitData.Immutable.RadarDampeningRange <= 0 || AttackingUnit.UnitData.Immutable.ImmuneToRadarDampening ) && AttackingUnit.UnitData.Immutable.ShotIsSniper )
        {
            IsInRangeForFiringOnFiniteCounterShooter = true;
            return 100;
        }
        if ( AttackingUnit.HeldByTractorBeam == this )
        {
            IsInRangeForFiringOnFiniteCounterShooter = true;
            return 100;
        }

        // Radar dampening is checked first: with a dampening range of 2000, an attacker 2500 away
        // gets 0 even as a sniper, while a sniper 1500 away gets 100.
        if ( RangeBetweenShips >= 0 )
        {
            if ( !AttackingUnit.UnitData.Immutable.ImmuneToRadarDampening )
            {
                if ( UnitData.Immutable.RadarDampeningRange > 0 && RangeBetweenShips > UnitData.Immutable.RadarDampeningRange )
                {
                    IsInRangeForFiringOnFiniteCounterShooter = false;
                    return 0;
                }
            }

            if ( AttackingUnit.UnitData.Immutable.ShotIsSniper )
            {
                IsInRangeForFiringOnFiniteCounterShooter = true;
                return 100;
            }
            // When tractors count, an attacker with tractor beams must also be within its tractor
            // range.
            if ( CareAboutTractors && AttackingUnit.UnitData.Immutable.NumberTractorBeams > 0 )
            {
                if ( AttackingUnit.UnitData.Immutable.TractorBeamRange < RangeBetweenShips )
                {
                    IsInRangeForFiringOnFiniteCounterShooter = false;
                    return 0;
                }
            }
            // Enemy radar jammers or an offroad planet double the range for ranged attacks: a
            // range of 2000 becomes 4000, so an attack range of 3000 no longer reaches.
            if ( AttackingUnit.CurrentRollup != null &&
                ( ( AttackingUnit.CurrentRollup != null && AttackingUnit.CurrentRollup.EnemyRadarJammers.Count > 0 ) || ( AttackingUnit.CurrentPlanet != null && AttackingUnit.CurrentPlanet.IsOffroad ) ) &&
                !AttackingUnit.UnitData.Immutable.ShotIsMelee && !AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath )
                RangeBetweenShips += RangeBetweenShips; //check range two times larger

            if ( AttackingUnit.UnitData.Immutable.AttackRange > RangeBetweenShips )
            {
                IsInRangeForFiringOnFiniteCounterShooter = true;
                return 100;
            }
        }
        else
        {
            // The attack range is passed as the third argument to the distance helper.
            RangeBetweenShips = (Mat.ApproxDistanceBetweenPointsFast(LocationCenter, AttackingUnit.LocationCenter, AttackingUnit.UnitData.Immutable.AttackRange));
            if ( !AttackingUnit.UnitData.Immutable.ImmuneToRadarDampening )
            {
                if ( UnitData.Immutable.RadarDampeningRange > 0 && RangeBetweenShips > UnitData.Immutable.RadarDampeningRange )
                {
                    IsInRangeForFiringOnFiniteCounterShooter = false;
                    return 0;
                }
            }

            if ( AttackingUnit.UnitData.Immutable.ShotIsSniper )
            {
                IsInRangeForFiringOnFiniteCounterShooter = true;
                return 100;
            }
            if ( CareAboutTractors && AttackingUnit.UnitData.Immutable.NumberTractorBeams > 0 )
            {
                if ( AttackingUnit.UnitData.Immutable.TractorBeamRange < RangeBetweenShips )
                {
                    IsInRangeForFiringOnFiniteCounterShooter = false;
                    return 0;
                }
            }
            if ( AttackingUnit.CurrentRollup != null && 
                ( ( AttackingUnit.CurrentRollup != null && AttackingUnit.CurrentRollup.EnemyRadarJammers.Count > 0 ) || ( AttackingUnit.CurrentPlanet != null && AttackingUnit.CurrentPlanet.IsOffroad ) ) &&
                !AttackingUnit.UnitData.Immutable.ShotIsMelee && !AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath )
                RangeBetweenShips += RangeBetweenShips; //check range two times larger

            if ( AttackingUnit.UnitData.Immutable.AttackRange > RangeBetweenShips )
            {
                IsInRangeForFiringOnFiniteCounterShooter = true;
                return 100;
            }
        }
        // Melee and self-destructing attackers reach when the two units' LoneUnitRadius values
        // together cover the range.
        if ( AttackingUnit.UnitData.Immutable.ShotIsMelee || AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath )
        {
            if ( AttackingUnit.UnitData.Immutable.LoneUnitRadius + UnitData.Immutable.LoneUnitRadius >= RangeBetweenShips )
            {
                IsInRangeForFiringOnFiniteCounterShooter = true;
                return 100;
            }
        }
        
        IsInRangeForFiringOnFiniteCounterShooter = false;
        return 0;
    }

    /// <summary>
    /// Like GetHitPercent but measured against this unit's force field: -1 when the attacker can do
    /// no damage, otherwise 100 or 0 from GetEffectiveIsInAttackRange.
    /// </summary>
    public int GetForceFieldHitPercent(ForegroundObject AttackingUnit) {
        if (this.UnitData.GetAttackPowerAgainstThis(AttackingUnit, 0, 0, 0, ProtectingForceField != null ? ProtectingForceField : CurrentExoShield) <= 0)
        {
            return -1;
        }
        return GetEffectiveIsInAttackRange(AttackingUnit) ? 100 : 0;
    }

    /// <summary>
    /// Range check used for force fields. Snipers always reach, as do attackers held by this unit's
    /// tractor or by a tractor this field protects. Reach is the attack range plus
    /// CurrentForceFieldRadius: with 3000 and 1000 the limit is 4000, so a distance of 3500 is in
    /// range unless jammers or offroad double it to 7000.
    /// </summary>
    public bool GetEffectiveIsInAttackRange(ForegroundObject AttackingUnit)
    {
        if ( AttackingUnit.UnitData.Immutable.ShotIsSniper )
            return true;
        if ( AttackingUnit.HeldByTractorBeam != null && ( AttackingUnit.HeldByTractorBeam == this || AttackingUnit.HeldByTractorBeam.ProtectingForceField == this ) )
            return true;
        int range;

        int maxRange = AttackingUnit.UnitData.Immutable.AttackRange + CurrentForceFieldRadius;
        range = Mat.ApproxDistanceBetweenPointsFast(LocationCenter, AttackingUnit.LocationCenter, maxRange);

        if ( !AttackingUnit.UnitData.Immutable.ImmuneToRadarDampening )
        {
            if ( UnitData.Immutable.RadarDampeningRange > 0 && range > UnitData.Immutable.RadarDampeningRange )
                return false;
        }
        if ( AttackingUnit.CurrentRollup != null &&
            ( ( AttackingUnit.CurrentRollup != null && AttackingUnit.CurrentRollup.EnemyRadarJammers.Count > 0 ) || ( AttackingUnit.CurrentPlanet != null && AttackingUnit.CurrentPlanet.IsOffroad ) ) &&
            !AttackingUnit.UnitData.Immutable.ShotIsMelee && !AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath )
            range += range;
        if (maxRange > range)
            return true;
        if ( AttackingUnit.UnitData.Immutable.ShotIsMelee || AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath )
        {
           if ( AttackingUnit.UnitData.Immutable.LoneUnitRadius + UnitData.Immutable.LoneUnitRadius >= range )
                return true;
        } 
        return false;
    }

    /// <summary>
    /// Starts from the unit data's damage for this attacker, given armor boosts, armor damage,
    /// health and the shield in effect, then applies multipliers in a fixed order. Integer steps
    /// truncate, so reordering them changes results.
    /// </summary>
    public int GetAttackPowerAgainstThis(ForegroundObject AttackingObject)
    {
        int attackAmount = UnitData.GetAttackPowerAgainstThis(AttackingObject, EffectiveArmorBoostedCount, ArmorDamage, Health, ProtectingForceField != null ? ProtectingForceField : CurrentExoShield); 
        if ( AttackingObject.UnitData.Immutable.AttackMultipliedByTargetArmor )
        {
            int armormult;
            // With a square root armor value of 10 and three armor boosts, armormult is 30 before
            // it is clamped to the attacker's minimum and maximum multipliers.
            if (EffectiveArmorBoostedCount > 0)
                armormult = UnitData.SquareRootOf100TimesArmorRating * EffectiveArmorBoostedCount;
            else
                armormult = UnitData.SquareRootOf100TimesArmorRating;
            if ( armormult  < AttackingObject.UnitData.Immutable.MinimumAttackMultiplier )
                armormult = AttackingObject.UnitData.Immutable.MinimumAttackMultiplier;
            if ( armormult > AttackingObject.UnitData.Immutable.MaximumAttackMultiplier )
                armormult = AttackingObject.UnitData.Immutable.MaximumAttackMultiplier;
            attackAmount *= armormult;
        }
        if ( AttackingObject.UnitData.Immutable.AttackIncreasesAsTargetHealthPercentGoesDown )
        {
            // At 75 percent health sizeDiffPercent is 25, clamped by the same minimum and maximum
            // as the armor multiplier.
            int sizeDiffPercent = 100 - this.HealthPercentAsInteger;
            if ( sizeDiffPercent < AttackingObject.UnitData.Immutable.MinimumAttackMultiplier )
                sizeDiffPercent = AttackingObject.UnitData.Immutable.MinimumAttackMultiplier;
            if ( sizeDiffPercent > AttackingObject.UnitData.Immutable.MaximumAttackMultiplier )
                sizeDiffPercent = AttackingObject.UnitData.Immutable.MaximumAttackMultiplier;
            attackAmount *= sizeDiffPercent;
        }

        // A zero munitions boost is skipped; otherwise damage scales by the boost plus Mat.One in
        // FInt arithmetic.
        if (AttackingObject.EffectiveMunitionsBoostedAmount.RawValue != 0)
        {
            attackAmount = ((FInt)attackAmount * (AttackingObject.EffectiveMunitionsBoostedAmount + Mat.One)).ToInt();
        }

        if (ProtectingLaserReducer != null && AttackingObject.UnitData.Immutable.ShotIsLazer)
        {
            // Integer division, so 10 becomes 2 and anything below 4 becomes 0.
            attackAmount = attackAmount / 4;
        }

        if (AttackingObject.ProtectingHumanOnlyAttackReducingForceField != null )
        {
            // The multiplier comes from the attacker's own type while it sits under such a field.
            attackAmount = ((FInt)attackAmount * AttackingObject.UnitData.Immutable.AttackMultiplierWhenUnderAttackReducingForceField).IntValue;
        }
        // For force field generators, enemy inhibitors double damage and allied boosters halve it;
        // with both, 7 becomes 14 then 7, and with a booster alone 7 becomes 3.
        if (UnitData.Immutable.CreatesForceField && CurrentRollup != null) {
            if (CurrentRollup.EnemyNewStylePlanetArmorInhibitors.Count > 0) {
                attackAmount *= 2;
            }
            if (CurrentRollup.AlliedPlanetArmorBoosters.Count > 0) {
                attackAmount /= 2;
            }
        }

        return attackAmount;
    }
}
