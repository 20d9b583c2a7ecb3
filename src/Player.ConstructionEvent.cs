using System.Collections.Generic;
using System;
using ZenmevelDouble;
public partial class Player
{
    /// <summary>
    /// Runs one construction tick for this player: human factory queues first, then self-building
    /// structures (which may finish and capture a planet), then repairers. Every per-second rate is
    /// scaled by PercentOfSecondPerFrame, so each call spends only one frame's share.
    /// </summary>
    public void DoConstructionEvent()
    {
        //easy out if the player is an AI and hasn't had a resource update
        if (!HasHadResourceEvent && !(Type == PlayerType.AI))
            return;

        FInt MetalGatheredPerSecond = Mat.Zero;
        FInt MetalCostToChargeForThisBit = Mat.Zero;
        ForegroundObject objectToAssist = null;

        //special branch for human players
        if (!(Type == PlayerType.AI))
        {
            IsShortOnEnergy = false;
            for(int i= 0; i < HumanBuildQueues.Count; i++)
            {
                ForegroundObject fg = HumanBuildQueues[i];
                if (fg.ParalysisSeconds > 0)
                    continue;

                if (fg.AssistingObjects == null)
                    fg.AssistingObjects = new List<ForegroundObject>();

                if (!fg.IsSelfBuilding && fg.IsBuyQueueEnabled && fg.BuyQueue != null && !GalaxySettings.PauseAllConstructors && fg.HasSupply && fg.HasAssistableBuildQueue && !fg.GetEffectiveShouldSuspendSpendingDueToLowReserves()) //use this, not the immediate one
                {
                    if (fg.BuyQueue.Count == 0)
                    {
                        if (fg.NextBuildType != ForegroundObjectType.None)
                        {
                            //return the metal they put in
                            DatabaseContent.FgPrototypes[(int)fg.NextBuildType].UnitData.ReturnCostsToPlayer(this, fg.StoredBuildMetal);
                            fg.NextBuildType = ForegroundObjectType.None;
                            fg.SetStoredBuildResources(Mat.Zero, false);
                        }

                        //flag all assisting objects as failing if appropriate
                        if (fg.Health == fg.UnitData.MaxHealth)
                            foreach (ForegroundObject assister in fg.AssistingObjects)
                                assister.IsFailingToAssist = true;
                    }
                    else
                    {
                        //This branch is almost exactly the same as the non-player construction
                        BuyQueueItem queueItem = fg.BuyQueue[0];
                        ForegroundUnitType queueItemUnitData = UnitTypes[(int)queueItem.TypeToBuild];
                        int timesCheckedForSkipping = 0;
                        bool IsWarheadDelaySkip = false;
                        // Pops items that cannot be built for reasons other than cost (ship cap,
                        // no module slot, warhead delay). The counter caps the loop at the queue
                        // length, so a queue where every item keeps re-qualifying for a skip
                        // cannot spin forever.
                        while (Helper_GetNeedsToSkipBuildItem(queueItem, fg, queueItemUnitData, out IsWarheadDelaySkip) && timesCheckedForSkipping < fg.BuyQueue.Count)
                        {
                            // Stored metal belongs to the build type being skipped, so it is
                            // refunded only on the first skip. Later iterations have nothing
                            // stored because it was already zeroed here.
                            if (timesCheckedForSkipping == 0)
                            {//return the metal they put in
                                if (fg.NextBuildType != ForegroundObjectType.None)
                                {
                                    DatabaseContent.FgPrototypes[(int)fg.NextBuildType].UnitData.ReturnCostsToPlayer(this, fg.StoredBuildMetal);
                                    fg.SetStoredBuildResources(Mat.Zero, false);
                                }
                            }
                            fg.AfterBuyQueueBuild(true, IsWarheadDelaySkip);
                            if (fg.BuyQueue.Count > 0)
                            {
                                queueItem = fg.BuyQueue[0];
                                timesCheckedForSkipping++;
                                queueItemUnitData = UnitTypes[(int)queueItem.TypeToBuild];
                            }
                            else
                            {
                                queueItem = null;
                                break;
                            }
                        }
                        // The head item is checked again because the loop may have stopped on its
                        // counter limit while the current item still needs skipping.
                        if(!(queueItem == null || Helper_GetNeedsToSkipBuildItem(queueItem, fg, queueItemUnitData, out IsWarheadDelaySkip)))
                        {
                            //we made a new build item, and it's in the buy queue, and we know about it... let's take a look for logistics
                            //new object being built, update any storages we may have been doing
                            if (fg.NextBuildType != queueItem.TypeToBuild)
                            {
                                if (fg.NextBuildType != ForegroundObjectType.None)
                                {
                                    DatabaseContent.FgPrototypes[(int)fg.NextBuildType].UnitData.ReturnCostsToPlayer(this, fg.StoredBuildMetal);
                                }
                                fg.IsFailingToAssist = false;
                                fg.SetStoredBuildResources(Mat.Zero, false);
                                fg.NextBuildType = queueItem.TypeToBuild;
                            }

                            if (fg.NextBuildUnitData != null)
                            {
                                //Fill one
                                if (Game.Instance.IsGameHostNonSim
                                    && fg.NextBuildFGObjectNumber <= 0) //make sure this is called right after changing build types
                                    //don't bother allocating one until it's ready to go
                                {
                                    GameCommand command = GameCommand.Create(GameCommandType.AllocateFgObjectNumber);
                                    //this never ends up being distributed, so that's fine
                                    command.Fill(-1,
                                        queueItem.Parent.FGObjectNumber);
                                    Game.Instance.RequestGameCommand(command);
                                }

                                if (fg.StoredBuildMetal < fg.NextBuildUnitData.MetalCost)
                                {//try to help it build
                                    objectToAssist = null;
                                    if (fg.NextBuildUnitData.BuildMetalPerSecond > 0)
                                        MetalGatheredPerSecond = fg.NextBuildUnitData.BuildMetalPerSecond * Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                                    else
                                        MetalGatheredPerSecond = Mat.Zero;

                                    // Index -1 is the constructor itself and 0..n-1 are its
                                    // assisters. Each contributor adds one share per tick until
                                    // the stored metal reaches the cost.
                                    for (int j = -1; j < fg.AssistingObjects.Count; j++)//-1 counts for itself (not currently limited)
                                    {
                                        if (fg.StoredBuildMetal >= fg.NextBuildUnitData.MetalCost) //in case the first assister covers the whole cost
                                            break;

                                        //determine who we're using
                                        if (j >= 0)
                                            objectToAssist = fg.AssistingObjects[j];
                                        else
                                            objectToAssist = null;


                                        // Assisters are refused while the target was hit recently:
                                        // within 30 game seconds for an AI-owned target, 6 for
                                        // others, unless the unit type can receive help under
                                        // fire. The constructor's own share (j == -1) is not held
                                        // back by this check.
                                        if (objectToAssist != null && !fg.UnitData.Immutable.CanReceiveConstructionAssistanceUnderFire
                                            && fg.LastDamagedGameSecond + (fg.UnitData.Player.Type == PlayerType.AI ? 30 : 6) >= Game.Instance.GameSecond)
                                        {
                                            objectToAssist.IsFailingToAssist = true;
                                            continue; //don't take any damage until you stop taking damage
                                        }

                                        if (objectToAssist != null)
                                        {
                                            if (!objectToAssist.IsBuyQueueEnabled || objectToAssist.IsSelfBuilding)
                                            {
                                                continue;//don't do this if they're not currently done with construction
                                            }
                                            else if (objectToAssist.GetEffectiveShouldSuspendSpendingDueToLowReserves() && !objectToAssist.UnitData.Immutable.RepairsAndAssistsForFree) //use this, not the immediate one
                                            {
                                                objectToAssist.IsFailingToAssist = true;
                                                continue;
                                            }
                                            else if (fg.GetEffectiveShouldSuspendSpendingDueToLowReserves()) //use this, not the immediate one
                                            {
                                                objectToAssist.IsFailingToAssist = true;
                                                continue;
                                            }
                                            else if (!objectToAssist.IsInAssistanceRange)
                                            {
                                                objectToAssist.IsFailingToAssist = true;
                                                continue;
                                            }
                                            else if (objectToAssist.UnitData.Immutable.BuildAssistBoostRate <= Mat.Zero)
                                            {
                                                continue; //this shouldn't happen, because we pre-filter above, but just being paranoid
                                            }
                                            else
                                            {
                                                objectToAssist.IsFailingToAssist = false;
                                                //have it pass a reduced boost to the first person
                                                MetalCostToChargeForThisBit = MetalGatheredPerSecond * objectToAssist.UnitData.Immutable.BuildAssistBoostRate;
                                            }
                                        }
                                        else //semantically, just use the first thing
                                        {
                                            //we want the helpers to build it NOT the player
                                            if (fg.GetEffectiveShouldSuspendSpendingDueToLowReserves()) //use this, not the immediate one
                                            {
                                                fg.IsFailingToAssist = true;
                                                continue;
                                            }
                                            MetalCostToChargeForThisBit = MetalGatheredPerSecond * fg.UnitData.Immutable.BuildRateForNormalQueueProduction;
                                        }


                                        // Spending is recorded before the overshoot clamp below,
                                        // so CurrentActualMetalOutPerEvent reflects the full
                                        // requested share even when only part of it is paid.
                                        if (objectToAssist == null)
                                        {
                                            CurrentActualMetalOutPerEvent += MetalCostToChargeForThisBit;
                                        }
                                        else
                                            objectToAssist.UnitData.Player.CurrentActualMetalOutPerEvent += MetalCostToChargeForThisBit;

                                        // Clamps the payment so the stored metal lands exactly on
                                        // MetalCost. For example, stored 95, cost 100 and share 8
                                        // means only 5 is charged.
                                        if (fg.StoredBuildMetal + MetalCostToChargeForThisBit > fg.NextBuildUnitData.MetalCost) //if we're going to hit over, adjust what we pay to deduct
                                            MetalCostToChargeForThisBit = fg.NextBuildUnitData.MetalCost - fg.StoredBuildMetal;

                                        if (MetalCostToChargeForThisBit < Mat.Zero) //sanity check
                                            MetalCostToChargeForThisBit = Mat.Zero;

                                        //deduct where we can
                                        //Also deduct from us if repairing ALLY ships, by design (someone awesome, but trust us to both not have much money)

                                        if ((
                                            objectToAssist == null && GetCanAffordMetalCost(MetalCostToChargeForThisBit)
                                            )
                                            ||
                                            (objectToAssist != null && (objectToAssist.UnitData.Player.GetCanAffordMetalCost(MetalCostToChargeForThisBit) || objectToAssist.UnitData.Immutable.RepairsAndAssistsForFree)))
                                        {
                                            FInt assisterCostPerSecond;
                                            if (objectToAssist == null)
                                            {
                                                DeductMetalCosts(MetalCostToChargeForThisBit, out assisterCostPerSecond);
                                                // DeductMetalCosts reports 0 when the player could
                                                // not pay, so the shown per-second rate drops to 0
                                                // in that case. Dividing by the frame fraction turns
                                                // the per-frame amount back into a per-second
                                                // figure.
                                                fg.PerSecondMetalGathered = assisterCostPerSecond / Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                                                fg.IsFailingToAssist = false;
                                            }
                                            else
                                            {
                                                if (!objectToAssist.UnitData.Immutable.RepairsAndAssistsForFree) //prevents Miasmic Accelerators from being charged for assisting (note that this would also stop their PCBs, if any)
                                                {
                                                    objectToAssist.UnitData.Player.DeductMetalCosts(MetalCostToChargeForThisBit, out assisterCostPerSecond);
                                                    objectToAssist.PerSecondMetalGathered = assisterCostPerSecond / Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                                                }
                                                objectToAssist.IsFailingToAssist = false;
                                            }
                                            fg.SetStoredBuildResources(fg.StoredBuildMetal + MetalCostToChargeForThisBit, false);
                                        }
                                        else
                                        {
                                            //not enough resources to boost

                                            if (objectToAssist == null)
                                                fg.IsFailingToAssist = true;
                                            else
                                                objectToAssist.IsFailingToAssist = true;
                                        }
                                    }
                                }

                                // The purchase needs both full payment and an allocated object
                                // number. The number is cleared to -1 only after a successful buy,
                                // so a failed buy is retried on the next tick with the same
                                // number.
                                if (fg.StoredBuildMetal >= fg.NextBuildUnitData.MetalCost
                                    && fg.NextBuildFGObjectNumber > 0)//make sure this is called right after changing build types
                                //don't bother allocating one until it's ready to go
                                {
                                    // A unit is not produced if its energy use exceeds the net
                                    // energy after the buffer. The metal stays stored, and
                                    // continue skips the tachyon cloak-recharge step for this
                                    // constructor on this tick.
                                    if (fg.NextBuildUnitData.EnergyUse > 0 && fg.NextBuildUnitData.EnergyUse > GetNetEnergyMinusBuffer())
                                    {
                                        IsShortOnEnergy = true;

                                        fg.IsFailingToAssist = true;
                                        if (fg.Health == fg.UnitData.MaxHealth)
                                            foreach (ForegroundObject assister in fg.AssistingObjects)
                                                assister.IsFailingToAssist = true;
                                        continue; //don't produce if we need more energy than we have available, out of our fudge room
                                    }

                                    //get the new object and put it in the buy queue
                                    //WARNING: right now, the game has no provision for the merchant coming up with a unit while
                                    //we're shopping for ANOTHER unit.  For now, we're accepting that risk, as it doesn't seem
                                    //to be happening very much.  But be wary about queue shifting etc shenanigans!
                                    fg.PerSecondMetalGathered = Mat.Zero;
                                    fg.IsFailingToAssist = false;
                                    bool hasUniqueModuleIndex = false;
                                    int destinationModuleIndex = -1;
                                    // The first destination module index is used and removed only
                                    // after a successful purchase, so each queued module slot is
                                    // consumed once.
                                    if (queueItem.DestinationModuleIndices != null && queueItem.DestinationModuleIndices.Count > 0)
                                    {
                                        hasUniqueModuleIndex = true;
                                        destinationModuleIndex = queueItem.DestinationModuleIndices[0];
                                    }
                                    if (fg.BuyNextItemInQueue(fg.NextBuildFGObjectNumber, fg.NextBuildUnitData.Immutable.Type, queueItem.TemplateIndex, destinationModuleIndex) != null)
                                    {
                                        fg.NextBuildFGObjectNumber = -1;
                                        if (hasUniqueModuleIndex)
                                            queueItem.DestinationModuleIndices.RemoveAt(0);
                                    }
                                }

                                //for LRPS stun effect getting around Tachyon Beams
                                if (!fg.UnitData.Immutable.IsImmuneToTachyonBeams)
                                {
                                    // While building, the cloaking recharge is held at 2 seconds
                                    // or more on the constructor and its parent ship. Max is used
                                    // so that longer existing recharges are kept.
                                    int buildingSeconds = 2;
                                    if (buildingSeconds > fg.CloakingRechargeSeconds)
                                        fg.CloakingRechargeSeconds = buildingSeconds;
                                    if (fg.ParentShip != null && buildingSeconds > fg.ParentShip.CloakingRechargeSeconds)
                                        fg.ParentShip.CloakingRechargeSeconds = buildingSeconds;
                                }
                            }
                            else
                            {
                                fg.IsFailingToAssist = false;

                                //if we're done building, stop "losing points" on other shipsw
                                if (fg.Health == fg.UnitData.MaxHealth)
                                    foreach (ForegroundObject assister in fg.AssistingObjects)
                                        assister.IsFailingToAssist = true;
                            }
                        }
                        else
                        {
                            if (fg.Health == fg.UnitData.MaxHealth)
                                foreach (ForegroundObject assister in fg.AssistingObjects)
                                    assister.IsFailingToAssist = true;
                        }
                    }
                }
                else
                {
                    if (fg.Health == fg.UnitData.MaxHealth)
                        foreach (ForegroundObject assister in fg.AssistingObjects)
                            assister.IsFailingToAssist = true;
                }
            }
        }

        //CONSTRUCTIONDONE branch
        Planet affectedPlanet = null;
        for (int j = 0; j < SelfBuilders.Count; j++)
        {
            ForegroundObject fg = SelfBuilders[j];

            if (fg.AssistingObjects == null)
                fg.AssistingObjects = new List<ForegroundObject>();

            // An AI self-builder with no current order makes no progress for 30 game seconds after
            // taking damage. An AI self-builder that has an order keeps building.
            if (Type == PlayerType.AI && fg.ActionStatus == ActionStatus.Normal /*do not help capture or run from it's own orders*/
                && fg.LastDamagedGameSecond + (fg.UnitData.Player.Type == PlayerType.AI ? 30 : 6) >= Game.Instance.GameSecond)
                continue;

            // A self-builder that cannot progress marks itself and all its assisters as failing,
            // so the assisters do not report themselves as helping.
            if (fg.ParalysisSeconds > 0 || fg.UnitData.BuildMetalPerSecond <= Mat.Zero || !fg.IsBuyQueueEnabled || !fg.HasSupply
                || (fg.CurrentPlanet != null && fg.CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil > Game.Instance.GameSecond && fg.UnitData.Immutable.OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds > 0)
                )
            {
                fg.IsFailingToAssist = true;
                foreach (ForegroundObject assister in fg.AssistingObjects)
                    assister.IsFailingToAssist = true;
                continue;
            }

            objectToAssist = null;
            if (fg.UnitData.BuildMetalPerSecond > 0)
            {
                MetalGatheredPerSecond = fg.UnitData.BuildMetalPerSecond * Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                // A positive build rate always yields at least the smallest nonzero FInt per
                // frame, so a very slow builder cannot stall at zero forever.
                if (MetalGatheredPerSecond <= Mat.Zero)
                    MetalGatheredPerSecond = FInt.Create(1L, false);
            }
            else
                MetalGatheredPerSecond = Mat.Zero;

            for (int i = -1; i < fg.AssistingObjects.Count; i++)//-1 counts for itself (not currently limited)
            {
                if (fg.StoredBuildMetal >= fg.UnitData.MetalCost) //in case the first assister covers the whole cost
                    break;

                //determine who we're using
                if (i >= 0)
                    objectToAssist = fg.AssistingObjects[i];
                else
                    objectToAssist = null;

                if ((objectToAssist != null && !fg.UnitData.Immutable.CanReceiveConstructionAssistanceUnderFire
                    && (fg.LastDamagedGameSecond + (fg.UnitData.Player.Type == PlayerType.AI ? 30 : 6)) >= Game.Instance.GameSecond) )
                {
                    objectToAssist.IsFailingToAssist = true;
                    continue; //don't take any damage until you stop taking damage
                }

                if (objectToAssist != null)
                {
                    if (!objectToAssist.IsBuyQueueEnabled || objectToAssist.IsSelfBuilding)
                    {
                        continue;//don't do this if they're not currently done with construction
                    }
                    else if (objectToAssist.GetEffectiveShouldSuspendSpendingDueToLowReserves() && !objectToAssist.UnitData.Immutable.RepairsAndAssistsForFree) //use this, not the immediate one
                    {
                        objectToAssist.IsFailingToAssist = true;
                        continue;
                    }
                    else if (fg.GetEffectiveShouldSuspendSpendingDueToLowReserves()) //use this, not the immediate one
                    {
                        objectToAssist.IsFailingToAssist = true;
                        continue;
                    }
                    else if (!objectToAssist.IsInAssistanceRange)
                    {
                        objectToAssist.IsFailingToAssist = true;
                        continue;
                    }
                    else if(objectToAssist.UnitData.Immutable.BuildAssistBoostRate <= Mat.Zero)
                    {
                       continue; //this shouldn't happen, because we pre-filter above, but just being paranoid
                    }
                    else
                    {
                        objectToAssist.IsFailingToAssist = false;
                        //have it pass a reduced boost to the first person
                        MetalCostToChargeForThisBit = MetalGatheredPerSecond * objectToAssist.UnitData.Immutable.BuildAssistBoostRate;
                        // The same floor is applied to an assister's share, so a tiny boost rate
                        // still adds something.
                        if(MetalGatheredPerSecond > Mat.Zero && MetalCostToChargeForThisBit <= Mat.Zero)
                            MetalCostToChargeForThisBit = FInt.Create(1L, false);
                    }
                }
                else //semantically, just use the first thing
                {
                    //we want the helpers to build it NOT the player
                    if (fg.GetEffectiveShouldSuspendSpendingDueToLowReserves()) //use this, not the immediate one
                    {
                        fg.IsFailingToAssist = true;
                        continue;
                    }
                    // A self-builder's own share uses the unscaled per-frame rate, unlike queue
                    // production, which applies BuildRateForNormalQueueProduction.
                    MetalCostToChargeForThisBit = MetalGatheredPerSecond;
                }

                if (!fg.UnitData.Immutable.IsActuallyFreeToBuild)
                {
                    if (objectToAssist == null)
                        CurrentActualMetalOutPerEvent += MetalCostToChargeForThisBit;
                    else
                        objectToAssist.UnitData.Player.CurrentActualMetalOutPerEvent += MetalCostToChargeForThisBit;
                }

                if (fg.StoredBuildMetal + MetalCostToChargeForThisBit > fg.UnitData.MetalCost) //if we're going to hit over, adjust what we pay to deduct
                    MetalCostToChargeForThisBit = fg.UnitData.MetalCost - fg.StoredBuildMetal;

                if (MetalCostToChargeForThisBit < Mat.Zero) //sanity check
                    MetalCostToChargeForThisBit = Mat.Zero;

                //deduct where we can
                //Also deduct from us if repairing ALLY ships, by design (someone awesome, but trust us to both not have much money)
                if ((objectToAssist == null && GetCanAffordMetalCost(MetalCostToChargeForThisBit))
                    || (objectToAssist != null && (objectToAssist.UnitData.Player.GetCanAffordMetalCost(MetalCostToChargeForThisBit) || objectToAssist.UnitData.Immutable.RepairsAndAssistsForFree))
                    || Type == PlayerType.AI)  //if this is an AI, let it go below 0
                {
                    if (objectToAssist == null)
                    {
                        if (Type != PlayerType.AI)
                        {
                            FInt assisterCostPerSecond;
                            if (!fg.UnitData.Immutable.IsActuallyFreeToBuild)
                            {
                                DeductMetalCosts(MetalCostToChargeForThisBit, out assisterCostPerSecond);
                                // This uses the requested amount rather than the amount actually
                                // deducted, so the displayed rate is shown even when the deduction
                                // fell to zero.
                                fg.PerSecondMetalGathered = MetalCostToChargeForThisBit / Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                            }
                        }
                        fg.IsFailingToAssist = false;
                    }
                    else
                    {
                        if (objectToAssist.UnitData.Player.Type != PlayerType.AI)
                        {
                            FInt assisterCostPerSecond;
                            if (!fg.UnitData.Immutable.IsActuallyFreeToBuild && !objectToAssist.UnitData.Immutable.RepairsAndAssistsForFree) //prevents Miasmic Accelerators from being charged for assisting (note that this would also stop their PCBs, if any)
                            {
                                objectToAssist.UnitData.Player.DeductMetalCosts(MetalCostToChargeForThisBit, out assisterCostPerSecond);
                                objectToAssist.PerSecondMetalGathered = MetalCostToChargeForThisBit / Game.Instance.Options.Performance.PercentOfSecondPerFrame;
                            }
                        }
                        objectToAssist.IsFailingToAssist = false;
                    }
                    fg.SetStoredBuildResources(fg.StoredBuildMetal + MetalCostToChargeForThisBit, false);
                }
                else
                {
                    //not enough resources to boost
                    if (objectToAssist == null)
                        fg.IsFailingToAssist = true;
                    else
                        objectToAssist.IsFailingToAssist = true;
                }
            }

            // An instant-build unit completes on its first tick no matter how much metal is
            // stored.
            if (fg.UnitData.Immutable.IsActuallyInstantBuild || fg.StoredBuildMetal >= fg.UnitData.MetalCost)
            {//we made it to the finish line
                //reset things
                fg.PerSecondMetalGathered = Mat.Zero;
                fg.SetHealth(fg.UnitData.MaxHealth, false, false, false, null);
                fg.IsSelfBuilding = false;
                fg.SetStoredBuildResources(Mat.Zero, false);
                fg.IsFailingToAssist = false;
                fg.IsAIRefreshNeededNonSim = true;
                // Removing the entry shifts later builders down by one, so j-- keeps the next one
                // from being skipped.
                SelfBuilders.RemoveAt(j);
                affectedPlanet = fg.CurrentPlanet;
                // The unit is detached from its planet and then re-attached, so the planet's
                // bookkeeping sees it as a finished structure rather than a self-builder.
                fg.SetCurrentPlanet(null, false, true);
                fg.SetCurrentPlanet(affectedPlanet, false, true);
                j--;

                if (fg.CurrentPlanet != null)
                {
                    switch (fg.UnitData.Immutable.ShipType)
                    { 
                        case ShipType.Command_Station:
                            {
                                fg.CurrentPlanet.SetControllingPlayer(fg.UnitData.PlayerNumber);
                                //All new HCS's have a chance to reveal where they're from
                                if (fg.CurrentPlanet.DistanceFromHiddenExodianBlade >= 0
                                    && !fg.CurrentPlanet.DistanceFromHiddenExodianBladeIsKnownToHumans
                                    && !fg.CurrentPlanet.HasBeenCheckedForRevealingDistanceFromHiddenExodianBladeOnCapture)
                                {
                                    // The flag is set before the roll, so each planet gets exactly
                                    // one reveal chance on its first qualifying capture.
                                    // Recapturing it later does not roll again.
                                    fg.CurrentPlanet.HasBeenCheckedForRevealingDistanceFromHiddenExodianBladeOnCapture = true; //do not check for reveal in the future; that encourages munchkining
                                    // Reveal chance by hop distance: 100% at 0, 66% at 1, 50% at
                                    // 2, 33% at 3, and 25% at any greater distance.
                                    int percentThatWillReveal = 25;
                                    switch (fg.CurrentPlanet.DistanceFromHiddenExodianBlade)
                                    {
                                        case 0: percentThatWillReveal = 100; break;
                                        case 1: percentThatWillReveal = 66; break;
                                        case 2: percentThatWillReveal = 50; break;
                                        case 3: percentThatWillReveal = 33; break;
                                    }
                                    if (Game.Instance.GameRandomSim.Next(0, 100) < percentThatWillReveal)
                                    {
                                        fg.CurrentPlanet.DistanceFromHiddenExodianBladeIsKnownToHumans = true;
                                        ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("DiscoveredThatPlanetIsXHopsFromExile"),
                                            fg.CurrentPlanet.Name,
                                            fg.CurrentPlanet.DistanceFromHiddenExodianBlade));
                                    }
                                }

                                //only real players cause the exile to move around
                                if (fg.CurrentPlanet.DistanceFromHiddenExodianBlade == 0 && fg.UnitData.Player.Number < 8)
                                {
                                    for (int p = 0; p < Game.Instance.planets.Count; p++) //reset any human knowledge of the exile while we do this
                                    {
                                        Game.Instance.planets[p].DistanceFromHiddenExodianBlade = -1;
                                        Game.Instance.planets[p].DistanceFromHiddenExodianBladeIsKnownToHumans = false; //we DO want to reset this, so that the player has to re-acquire the data... extremely important
                                    }

                                    // The spawn point is picked from GameRandomSim on every
                                    // machine, so the shared random sequence stays in step even
                                    // though only the host issues the command.
                                    ZenmevelPoint pointForShip = Mat.GetRandomPointFromCircleCenter(
                                    Game.Instance.GameRandomSim,
                                    ZenmevelPoint.ZeroZeroInstance,
                                    30000,
                                    40000,
                                    false);
                                    //generate the other planet, distant from here, and emerging with their HCS
                                    if (Game.Instance.IsGameHostNonSim)
                                    {
                                        GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip);
                                        //never sent to the host, so that's fine
                                        command.Fill(-1,
                                                ForegroundObjectType.Hidden_Exodian_Blade,
                                                fg.UnitData.Player.Number,
                                                fg.CurrentPlanet.PlanetNumber,
                                                pointForShip.X,
                                                pointForShip.Y,
                                                //-33 is a magic number, just telling it to appear offscreen in a random place
                                                -33);
                                        Game.Instance.RequestGameCommand(command);
                                    }
                                }

                                //capture any associated objects
                                foreach (ForegroundObject fgLooping in fg.CurrentPlanet.FgPlayerUnits)
                                {
                                    if (!fgLooping.UnitData.Immutable.IsCapturedOnPlanetOwnershipChange)
                                        continue;

                                    if (AreSameTeam(fgLooping.UnitData.PlayerNumber, fg.UnitData.PlayerNumber))
                                        continue;

                                    // Captured units are capped at their starting health so that a
                                    // captured unit cannot keep health above that value.
                                    if (fgLooping.Health > fgLooping.UnitData.StartingHealth)
                                        fgLooping.SetHealth(fgLooping.UnitData.StartingHealth, false, false, false, null);

                                    //only on host, u know.
                                    if (Game.Instance.IsGameHostNonSim)
                                    {
                                        //give the command to every other player so that this is very fast in all cases
                                        GameCommand command = GameCommand.Create(GameCommandType.GiveUnits);
                                        command.Fill(-1,
                                            fgLooping.FGObjectNumber,
                                            fg.UnitData.PlayerNumber,
                                            1);
                                        Game.Instance.RequestGameCommand(command);
                                    }
                                }

                                //have some AI things stop guarding when we're captured, more or less at random
                                if (Game.Instance.GameRandomSim.Next(0, 100) < 50)
                                    foreach (ForegroundObject fgLooping in fg.CurrentPlanet.FgPlayerUnits)
                                    {
                                        if (!(fgLooping.UnitData.Player.Type == PlayerType.AI))
                                            continue;

                                        if (fgLooping.GuardingObject != null)
                                            fgLooping.SetGuardingObject(null, true);
                                    }
                            }
                            break;
                    }
                }
            }
        }

        //REPAIRING branch
        foreach (ForegroundObject fg in Repairers)
        {
            if (fg.IsSelfBuilding || !fg.IsBuyQueueEnabled)
                continue;

            if (fg.GetEffectiveShouldSuspendSpendingDueToLowReserves() && !fg.UnitData.Immutable.RepairsAndAssistsForFree) //use this, not the immediate one
            {
                fg.IsFailingToAssist = true;
                continue;
            }

            //repair the one, and then do the other one
            if (fg.MultiRepairObjects != null && fg.MultiRepairObjects.Count > 0)
            {
                for (int j = 0; j < fg.MultiRepairObjects.Count; j++)
                {
                    ForegroundObject assistedObj = fg.MultiRepairObjects[j];
                    if (assistedObj.IsSelfBuilding)
                        continue;

                    // Each entry is repaired only while it is damaged (health or engine) and not
                    // during its out-of-combat wait: 30 game seconds if AI-owned, otherwise 6.
                    if (assistedObj.Health < assistedObj.UnitData.MaxHealth || assistedObj.EngineDamage > 0)
                    {
                        //not enough time out of combat
                        if (assistedObj.LastDamagedGameSecond + (assistedObj.UnitData.Player.Type == PlayerType.AI ? 30 : 6) >= Game.Instance.GameSecond)
                            continue;

                        // AI repairers, and targets with no repair cost, are repaired for zero
                        // metal.
                        FInt metalCost = (Type == PlayerType.AI || assistedObj.UnitData.RepairMetalPerSecond <= 0)
                            ? Mat.Zero : assistedObj.UnitData.RepairMetalPerSecond * Game.Instance.Options.Performance.PercentOfSecondPerFrame * fg.UnitData.Immutable.RepairBoostRate;
                        if (fg.UnitData.Immutable.RepairsAndAssistsForFree)
                            metalCost = Mat.Zero;

                        if (assistedObj.GetEffectiveShouldSuspendSpendingDueToLowReserves() && metalCost > Mat.Zero) //use this, not the immediate one
                            continue;

                        // The health added is rounded down but never below 1. For example, 3 hp/s
                        // * 0.25 * boost 1 = 0.75, which becomes 1 hp per frame.
                        if (GetCanAffordMetalCost(metalCost)) //smash out the change every frame, too -- not exactly accurate, but fairer
                        {
                            int healthToAdd = (assistedObj.UnitData.RepairHealthPerSecond * Game.Instance.Options.Performance.PercentOfSecondPerFrame * fg.UnitData.Immutable.RepairBoostRate).IntValue;
                            if (healthToAdd < 1)
                                healthToAdd = 1;//so that a repairer always adds at least 1 to the helpee
                            //as long as this isn't happening every 1/4 second, this is pretty simple
                            assistedObj.SetHealth(assistedObj.Health + healthToAdd, false, false, false, null);

                            if (assistedObj.EngineDamage > 0)
                            {
                                int amountToRepair = (assistedObj.UnitData.SelfEngineRepairPerSecond * fg.UnitData.Immutable.RepairBoostRate * Game.Instance.Options.Performance.PercentOfSecondPerFrame).IntValue;
                                if (amountToRepair < 1)
                                    amountToRepair = 1;
                                assistedObj.EngineDamage -= amountToRepair;
                            }

                            if (Type != PlayerType.AI)
                            {
                                FInt assisterCost;
                                DeductMetalCosts(metalCost, out assisterCost);
                                if (assisterCost > 0)
                                {
                                    fg.PerSecondMetalGathered = assisterCost * Game.Instance.Options.Performance.CyclesPerSecond; //gathered
                                    CurrentActualMetalOutPerEvent += assisterCost; //COSTING
                                }
                            }
                        }
                    }

                    // A finished entry is removed and j is decremented so the next entry is not
                    // skipped. It is also sent back to the repairer when the galaxy setting asks
                    // for that, except force fields.
                    if (assistedObj.Health >= assistedObj.UnitData.MaxHealth
                        && !assistedObj.IsSelfBuilding && assistedObj.EngineDamage <= 0)
                    {
                        if (fg.UnitData.Player.GalaxySettings.MRSRepairedShipsStayAtMRS && assistedObj.UnitData.Immutable.ShipType != ShipType.Force_Field)
                            assistedObj.SetDestination(fg.LocationCenter, false, true);
                        fg.MultiRepairObjects.RemoveAt(j);
                        j--;
                    }
                }
            }

            if (fg.ObjectToAssist != null && !fg.UnitData.Immutable.RepairsAllNearby)
            {
                if (fg.ObjectToAssist.IsSelfBuilding)
                    continue;

                // Single-target repair requires an engineering range, a target that is not
                // remains, the repairer to be in assistance range, and a combat wait that has
                // passed. The wait length here depends on the repairer's owner, not the target's.
                if (fg.UnitData.Immutable.EngineeringRange > 0
                   && fg.ObjectToAssist.UnitData.Immutable.ShipType != ShipType.Remains
                    && fg.IsInAssistanceRange
                    && fg.ObjectToAssist.LastDamagedGameSecond +
                    (fg.UnitData.Player.Type == PlayerType.AI
                    ? 30
                    : 6)
                     < Game.Instance.GameSecond
                    && (fg.ObjectToAssist.Health < fg.ObjectToAssist.UnitData.MaxHealth || fg.ObjectToAssist.EngineDamage > 0))
                {
                    FInt metalCost = (Type == PlayerType.AI || fg.ObjectToAssist.UnitData.RepairMetalPerSecond <= 0)
                        ? Mat.Zero : fg.ObjectToAssist.UnitData.RepairMetalPerSecond * Game.Instance.Options.Performance.PercentOfSecondPerFrame * fg.UnitData.Immutable.RepairBoostRate;
                    metalCost /= 2; //by design, recalling ships are half as expensive to repair
                    if (fg.UnitData.Immutable.RepairsAndAssistsForFree)
                    {
                        metalCost = Mat.Zero;
                    }

                    if (fg.ObjectToAssist.GetEffectiveShouldSuspendSpendingDueToLowReserves() && metalCost > Mat.Zero) //use this, not the immediate one
                        continue;

                    if (GetCanAffordMetalCost(metalCost)) //smash out the change every frame, too -- not exactly accurate, but fairer
                    {
                        if (fg.ObjectToAssist.LastDamagedGameSecond +
                    (fg.UnitData.Player.Type == PlayerType.AI
                    ? 30
                    : 6)
                         < Game.Instance.GameSecond && !fg.ObjectToAssist.IsSelfBuilding && fg.ObjectToAssist.Health < fg.ObjectToAssist.UnitData.MaxHealth)
                        {
                            int healthToAdd = (fg.ObjectToAssist.UnitData.RepairHealthPerSecond * fg.UnitData.Immutable.RepairBoostRate * Game.Instance.Options.Performance.PercentOfSecondPerFrame).IntValue;//as float gets lost
                            if (healthToAdd < 1)
                                healthToAdd = 1;//so that a repairer always adds at least 1 to the helpee
                            //as long as this isn't happening every 1/4 second, this is pretty simple
                            fg.ObjectToAssist.SetHealth(fg.ObjectToAssist.Health + healthToAdd, false, false, false, null);

                            if (Type != PlayerType.AI)
                            {
                                FInt assisterCost;
                                DeductMetalCosts(metalCost, out assisterCost);
                                if (assisterCost > 0)
                                {
                                    fg.PerSecondMetalGathered = assisterCost * Game.Instance.Options.Performance.CyclesPerSecond;
                                    CurrentActualMetalOutPerEvent += assisterCost;
                                }
                            }
                        }
                        if (Type != PlayerType.AI)
                            fg.IsFailingToAssist = false;
                    }
                    // Engine repair here runs even when metal could not be afforded. It multiplies
                    // by PercentOfSecondPerFrame twice, so in practice it usually falls to the
                    // floor of 1.
                    if (fg.ObjectToAssist.EngineDamage > 0)
                    {
                        int amountToRepair = (fg.ObjectToAssist.UnitData.SelfEngineRepairPerSecond * Game.Instance.Options.Performance.PercentOfSecondPerFrame * fg.UnitData.Immutable.RepairBoostRate * Game.Instance.Options.Performance.PercentOfSecondPerFrame).IntValue;
                        if (amountToRepair < 1)
                            amountToRepair = 1;
                        fg.ObjectToAssist.EngineDamage -= amountToRepair;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns TRUE if we need to skip this build option. Does not return TRUE if the player cannot afford it... just if it doesn't fit for other reasons
    /// </summary>
    private bool Helper_GetNeedsToSkipBuildItem(BuyQueueItem queueItem, ForegroundObject constructor, ForegroundUnitType queueItemUnitData, out bool IsWarheadDelaySkip)
    {
        // Affordability is never checked here; this only covers the ship cap, missing module slots
        // and the warhead delay.
        IsWarheadDelaySkip = false;
        //very special case: skip them and keep popping 'em off until we get one that works
        if (Game.Instance.Options.UseShipCap)
            if (queueItemUnitData.GetShipCapRemaining(constructor.CurrentPlanet) <= 0)
            return true;

        if (queueItemUnitData.Immutable.ShipType == ShipType.ShipModule)
            if (!(ShipModuleFunctions.GetNumberOfAttachmentPointsAvailableForModuleType(constructor, queueItem.TypeToBuild, true) > 0))
                return true;

        if (queueItemUnitData.Immutable.OnBuildSecondsDelayUntilSomethingElseWithThisFlagCanProceed > 0)
            if (CannotBuildWarheadFlaggedThingsUntil > Game.Instance.GameSecond)
            {
                IsWarheadDelaySkip = true;
                return true;
            }

        return false;
    }
    /// <summary>
    /// Will you be able to deduct this metal? Does not actually deduct.
    /// </summary>
    private bool GetCanAffordMetalCost(FInt MetalCost)
    {
        FInt realMetalCost = MetalCost;

        // Zero or negative costs are always affordable.
        if (realMetalCost > Mat.Zero && realMetalCost > StoredMetal)
        {
            return false;
        }
        else
            return true;
    }
    /// <summary>
    /// Will deduct the metal cost, if the player has enough available.
    /// </summary>
    private void DeductMetalCosts(FInt MetalCost, out FInt RealMetalCost)
    {
        RealMetalCost = MetalCost;

        // If the player cannot afford the cost, nothing is deducted and RealMetalCost is reported
        // as 0. Callers use that 0 to show that no metal was paid.
        if (RealMetalCost > Mat.Zero && RealMetalCost > StoredMetal)
        {
            RealMetalCost = Mat.Zero;//whatever metal we have can be decremented at the state check level
        }
        else
            StoredMetal -= RealMetalCost;
    }

    /// <summary>
    /// A highly-optimized thing that lets the game quickly check to see how much the player knows about a given planet (without running the FoW code, which is, by comparison, VERY slow)
    /// Basically tells the game about the last time scanner data was received for a given planet (see PlanetDatum.LastTimeScannerDataReceivedByPlayer)
    /// </summary>
    public int GetKnowledgeFromPlanet(int PlanetNumber)
    {
        return KnowledgeFromPlanets[PlanetNumber];
    }

    public void SendPlotsToAI()
    {
        if (!(Type == PlayerType.AI))
            return;

        // Player numbers 8 and 9 are the first and second AI slots. Each gets the plots from its
        // own options array, where the index is the plot kind and values of 1 or more are queued
        // as the plot's value.
        if (Number == 8)
        {
            for (int i = 0; i < Game.Instance.Options.FirstAIPlayerPlots.Length; i++)
            {
                if(Game.Instance.Options.FirstAIPlayerPlots[i] >= 1)
                    AILoop.Instance.QueueAICommand(AICommand.Create(AICommandType.AddPlot, Number, (AIPlot)i, Game.Instance.Options.FirstAIPlayerPlots[i]));
            }
        }
        else if (Number == 9)
        {
            for (int i = 0; i < Game.Instance.Options.SecondAIPlayerPlots.Length; i++)
            {
                if(Game.Instance.Options.SecondAIPlayerPlots[i] >= 1)
                    AILoop.Instance.QueueAICommand(AICommand.Create(AICommandType.AddPlot, Number, (AIPlot)i, Game.Instance.Options.SecondAIPlayerPlots[i]));
            }
        }
    }

    public int GetAINumber()
    {
        // Returns this player's 1-based rank among AI players in player order, or 0 if it is not
        // an AI.
        int aiNumber = 0;
        foreach (Player p in Game.Instance.players)
        {
            if (p.Type == PlayerType.AI)
                aiNumber++;
            if (p == this)
                return aiNumber;
        }
        return 0;
    }

    public void InitializeAIType(bool SetFromRandoms)
    {
        int aiNumber = GetAINumber();
        // Only AI ranks 1 and 2 get a name prefix; any other rank gets an empty prefix before " -
        // ".
        Name = (aiNumber == 1 ? Language.AI1 : (aiNumber == 2 ? Language.AI2 : "")) + " - " + AITypeData.Name + " (" +
            Math.Round(AIDifficulty.ToDoubleNonSim(), 2).ToString("0.##") + " " + Language.Current.GetValue("DifficultyAbbr") + ")";

        if (SetFromRandoms)
        {
            bool FoundEnough = false;
            List<AIType> list = new List<AIType>();
            for (int i = 0; i < AITypeData.AITypes.Count; i++)
            {
                AITypeData aiTypeData = AITypeData.Dictionary[(int)AITypeData.AITypes[i]];
                bool CanDoSecondPass = true;
                if (aiTypeData.IsRandom_IncludesEasier || aiTypeData.IsRandom_IncludesModerate || aiTypeData.IsRandom_IncludesHard || aiTypeData.IsRandom_IncludesTechnologist)
                    AITypeData.FillWorkingList(aiTypeData.IsRandom_IncludesEasier, aiTypeData.IsRandom_IncludesModerate, aiTypeData.IsRandom_IncludesHard, aiTypeData.IsRandom_IncludesTechnologist,
                        false, false, true, aiNumber == 1);
                else
                    CanDoSecondPass = false;
                AIType item;
                if (CanDoSecondPass)
                {
                    FoundEnough = true;
                    List<AIType> newList = new List<AIType>();
                    newList.AddRange(list);
                    for (int k = 0; k < Game.Instance.players.Length; k++)
                    {
                        // Only the first other AI player's types are added to the exclusion list,
                        // because of the break.
                        if (k == Number || !(Game.Instance.players[k].Type == PlayerType.AI))
                            continue;
                        //allows this to exclude the first or second AI's setup in a second pass, so that it is definitely different
                        newList.AddRange(Game.Instance.players[k].AITypeData.AITypes);
                        break;
                    }

                    // Draws again until the pick differs from this slot's earlier picks and the
                    // other AI's types. If the working list holds only excluded types, the first
                    // draw is kept.
                    bool hasAllowedType = false;
                    for (int w = 0; w < AITypeData.WorkingList.Count && !hasAllowedType; w++)
                        hasAllowedType = !newList.Contains(AITypeData.WorkingList[w].AITypes[0]);
                    item = AITypeData.WorkingList[Configuration.NonSimRandom.Next(0, AITypeData.WorkingList.Count)].AITypes[0];
                    while (hasAllowedType && AITypeData.WorkingList.Count > 0 && newList.Contains(item))
                        item = AITypeData.WorkingList[Configuration.NonSimRandom.Next(0, AITypeData.WorkingList.Count)].AITypes[0];
                }
                else
                    item = aiTypeData.AITypes[0];

                list.Add(item);
            }
            if (FoundEnough)
                this.AITypeData = new AITypeData(list);
            // With the random starting tech tree mod on, the name is rebuilt once from the newly
            // chosen types. Passing false prevents a second round of randomisation.
            if (Game.Instance.Options.AIMods[(int)AIModifier.AIsUseRandomStartingTechTree])
                InitializeAIType(false);
        }
    }

    public int GetUnitTypeCount(ForegroundObjectType Type)
    {
        return UnitTypeCounts[(int)Type];
    }
}
