/*
 * Handles a unit's alarm triggering, its build queue output, its ordered command list, its attack
 * target choice, and which object carries it, plus its flag bits. BuyNextItemInQueue spawns the
 * next queued object and passes the builder's state on to it: gather point, target, attack-move,
 * free-roam, copied commands and module template. The list CurrentCommands is handled as a queue:
 * AddCommand parses each new command against the last one, and CheckExecCommands runs only the
 * first. Removed commands go to UnitCommand.DiscardAndReuse. SetObjectToKill keeps TargetedBy and
 * TargetedByParalyzers on targets in step with each switch, and SetBestObjectToKill reads those
 * counts to spread fire.
 */
using System;
using System.Collections.Generic;

public partial class ForegroundObject {

    /// <summary>
    /// Falls back to FormerPlanet when this object is no longer on a planet, so the alarm can still
    /// fire after it has left. With neither planet known nothing happens. Types other than the two
    /// alarm posts do nothing.
    /// </summary>
    public void TriggerAlarm(Planet FormerPlanet) {
        Planet relevantPlanet;
        if (CurrentPlanet == null) relevantPlanet = FormerPlanet; else relevantPlanet = CurrentPlanet;
        if (relevantPlanet == null) return;

        switch (UnitData.Immutable.Type) {
            // A plain alarm post releases every AI unit on the planet from guard duty and pulls
            // every AI unit out of cold storage. Non-AI units are left alone.
            case ForegroundObjectType.AlarmPost:
                foreach (ForegroundObject UnitToKill in relevantPlanet.FgPlayerUnits) {
                    if (UnitToKill.UnitData.Player.Type != PlayerType.AI) continue;
                    if (UnitToKill.GuardingObject != null) UnitToKill.SetGuardingObject(null, false);
                }
                // workingUnits is a shared scratch list. It is cleared before use and again
                // afterward so no entries carry over into another call.
                workingUnits.Clear();
                //technically we can't iterate and remove from a collection, so instead we'll store off that list so we can remove AFTER
                foreach (ForegroundObject UnitToKill in relevantPlanet.FgColdStorageUnits) {
                    if (UnitToKill.UnitData.Player.Type != PlayerType.AI) continue;
                    if (UnitToKill.GuardingObject != null) UnitToKill.SetGuardingObject(null, false);
                    workingUnits.Add(UnitToKill);
                }
                foreach (ForegroundObject UnitToKill in workingUnits) UnitToKill.RemoveFromColdStorage();
                workingUnits.Clear();
                // The alert text is the post's type name, then the localized message, then the
                // planet name.
                Player.AddGeneralTextAlert(UnitData.Immutable.TypeName + Language.Current.GetValue("AIAlarmPostTriggered") + relevantPlanet.Name, ColorMath.LightRed);
                Game.Instance.PlaySound("AlarmPost", SoundType.Alerts);
                break;
            // The special-forces variant works on every object in the game, not just this planet.
            // It switches each SpecialForces AI unit to Normal behavior, then the post destroys
            // itself. The ToBeRemoved check keeps Die from running on an object already being
            // removed.
            case ForegroundObjectType.AlarmPostSpecialForces:
                foreach (ForegroundObject UnitToKill in Game.Instance.globalFgObjectsInternal.Values) {
                    if (UnitToKill.AIBehaviorType == AIBehaviorType.SpecialForces) {
                        UnitToKill.AIBehaviorType = AIBehaviorType.Normal;
                    }
                }
                Player.AddGeneralTextAlert(UnitData.Immutable.TypeName + Language.Current.GetValue("AIAlarmPostTriggered") + relevantPlanet.Name, ColorMath.LightRed);
                Game.Instance.PlaySound("AlarmPost", SoundType.Alerts);
                if (!ToBeRemoved) Die(DeathCause.SpecialForcesAlarmPostDyingWhenTriggered, null);
                break;
        }
    }

    /// <summary>
    /// Returns null without building when no object number is reserved (value 0 or less), when the
    /// builder is off-planet or being removed, or when the owner has not had a resource event yet.
    /// NextNumber becomes the new object's number. NextBuildFGObjectNumber is only used for the
    /// guard checks.
    /// </summary>
    public ForegroundObject BuyNextItemInQueue(int NextNumber, ForegroundObjectType TypeToBuild, int TemplateIndex, int DestinationModuleIndex) {
        if (NextBuildFGObjectNumber <= 0) return null;
        // If an object already holds the reserved number, the build counts as done. The
        // reservation is set to -1 so later calls stop at the first guard.
        ForegroundObject ExistingObject = Game.Instance.TryGetFgObject(NextBuildFGObjectNumber);
        if (ExistingObject != null) {
            NextBuildFGObjectNumber = -1;
            return null;
        } else if (CurrentPlanet == null || ToBeRemoved) return null;
        if (!UnitData.Player.HasHadResourceEvent) return null; //if we don't check resources, we might over spend if the pay rate ticked first
        //use the location our structure is at
        ForegroundObject BuildingLocation = null;
        // Looks for a warp gate of the configured type on another planet that has a rollup and an
        // enabled buy queue, and that is neither self-building nor being removed. The first match
        // is taken. Each later match replaces it when Next(0,100) returns 51 to 99, a 49-in-100
        // chance, so the last matches are more likely than the early ones when there are three or
        // more.
        if (UnitData.Immutable.CanSpawnShipsAtIntragalacticWarpGate != ForegroundObjectType.None) {
            //first check for candidates
            ForegroundObject Candidate = null;
            for (int i = 0; i < UnitData.Player.IntragalacticWarpGates.Count; i++) {
                Candidate = UnitData.Player.IntragalacticWarpGates[i];
                if (Candidate.UnitData.Immutable.Type != UnitData.Immutable.CanSpawnShipsAtIntragalacticWarpGate) continue;
                //must be another planet
                if (Candidate.CurrentPlanet != null && Candidate.CurrentRollup != null && Candidate.CurrentPlanet != CurrentPlanet) {
                    if (!Candidate.IsBuyQueueEnabled) continue;
                    if (Candidate.IsSelfBuilding) continue;
                    if (Candidate.ToBeRemoved) continue;
                    //if more than one qualifies, give them a 50/50 shot
                    if (BuildingLocation == null || Game.Instance.GameRandomSim.Next(0, 100) > 50) BuildingLocation = Candidate;
                }
            }
        }
        // Without a qualifying gate, units spawn at this object.
        if (BuildingLocation == null) BuildingLocation = this;

        // Tries the placement offsets in order and uses the first one with no collidable within
        // 256 of the shifted point. For example, center (1000,2000) plus offset (300,0) gives
        // (1300,2000). If every offset is blocked, the unit spawns at the center.
        ZenmevelPoint buildPoint = BuildingLocation.LocationCenter;
        if (BuildingLocation.UnitData.Immutable.BuiltUnitPlacementOffsets != null) {
            ZenmevelPoint offset;
            ZenmevelPoint withOffset;
            for (int i = 0; i < BuildingLocation.UnitData.Immutable.BuiltUnitPlacementOffsets.Length; i++) {
                offset = BuildingLocation.UnitData.Immutable.BuiltUnitPlacementOffsets[i];
                withOffset.X = buildPoint.X + offset.X;
                withOffset.Y = buildPoint.Y + offset.Y;
                if (!BuildingLocation.CurrentPlanet.HasAnyOfCollidableWithinDistanceOfPoint(256, withOffset)) {
                    buildPoint = withOffset;
                    break;
                }
            }
        }
        // The database type entry is used below to decide module parenting and to look up the
        // module template.
        ForegroundUnitType ReuseTypeStorage = null;
        if (DatabaseContent.UnitTypes[(int)TypeToBuild] != null) ReuseTypeStorage = DatabaseContent.UnitTypes[(int)TypeToBuild];
        // When the built type is a ship module, this object is passed as its parent together with
        // DestinationModuleIndex. Any other type is passed null there.
        ForegroundObject newFo = Game.Instance.AddFgObject(NextNumber, buildPoint.X, buildPoint.Y, BuildingLocation.CurrentPlanet, TypeToBuild, UnitData.PlayerNumber,
            false, true, false, false, false, false, false, ActionStatus.Normal,
            ReuseTypeStorage.Immutable.ShipType == ShipType.ShipModule ? this : null, DestinationModuleIndex, false);
        if (newFo != null) {
            //important that this happens before we clear BuyQueue data
            SetStoredBuildResources(Mat.Zero, false);
            // Sets a player-wide cooldown. For example, GameSecond 600 with a delay of 30 blocks
            // warhead-flagged builds until second 630.
            if (newFo.UnitData.Immutable.OnBuildSecondsDelayUntilSomethingElseWithThisFlagCanProceed > 0) newFo.UnitData.Player.CannotBuildWarheadFlaggedThingsUntil = Game.Instance.GameSecond + newFo.UnitData.Immutable.OnBuildSecondsDelayUntilSomethingElseWithThisFlagCanProceed;
            newFo.ActionStatus = ActionStatus.Normal;
            // A builder flagged IsConsumedAfterBuy dies once it has produced a unit.
            if (UnitData.Immutable.IsConsumedAfterBuy) Die(DeathCause.ColonyShipBeingConsumedByPlacingSomething, null);

            // Non-module units inherit each control-group bit that the building location has set,
            // for indices from 0 up to the constant bound. On the first pass a tracker is created
            // for the new unit even if no bit ends up set.
            if (BuildingLocation.ControlGroup != null && newFo.UnitData.Immutable.ShipType != ShipType.ShipModule) {
                for (int i = 0; i < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS; i++) {
                    //force matching loop to the newly built thing as it is created
                    if (newFo.ControlGroup == null) newFo.ControlGroup = new ControlGroupTracker(newFo);
                    if (BuildingLocation.ControlGroup[i]) newFo.ControlGroup.Set(i, true, true);
                }
            }

            //behaviors of them built after OR IMMEDIATELY after initial construction
            if (!BuildingLocation.UnitData.Immutable.CanNotSetGatherPointDespiteBuyMenu) {
                if (!Mat.IsPointEmpty(BuildingLocation.GatherPoint)) {
                    newFo.ClearCommands(true, false, false, false);
                    newFo.SetDestination(BuildingLocation.GatherPoint, false, false);
                } else if (!Mat.IsPointEmpty(BuildingLocation.DestinationPoint)) {
                    newFo.ClearCommands(true, false, false, false);
                    newFo.SetDestination(BuildingLocation.DestinationPoint, false, false);
                }
            }
            // Units from this kind of builder start out attacking whatever the builder is
            // currently targeting.
            if (BuildingLocation.UnitData.Immutable.CopiesObjectToKillToProducedUnits) {
                if (BuildingLocation.ObjectToKill != null) {
                    newFo.SetObjectToKill(BuildingLocation.ObjectToKill, false, "cTar", true);
                }
            }
            // The queue only advances when the built type is the queue's next type.
            if (NextBuildType == newFo.UnitData.Immutable.Type) AfterBuyQueueBuild(false, false);
            if (!BuildingLocation.UnitData.Immutable.CanNotSetGatherPointDespiteBuyMenu) {
                // The focal point is taken, in order, from the builder's FocalPoint, its
                // GatherPoint, then its own center. The first one that is not empty wins.
                if (BuildingLocation.IsAttackMoving) {
                    newFo.IsAttackMoving = true;
                    if (!Mat.IsPointEmpty(BuildingLocation.FocalPoint)) newFo.FocalPoint = BuildingLocation.FocalPoint;
                    else if (!Mat.IsPointEmpty(BuildingLocation.GatherPoint)) newFo.FocalPoint = BuildingLocation.GatherPoint;
                    else newFo.FocalPoint = BuildingLocation.LocationCenter;
                }
                // Free-roam inheritance uses the same focal point order as attack-move.
                if (BuildingLocation.IsFreeRoaming) {
                    newFo.SetIsFreeRoaming(true);
                    if (!Mat.IsPointEmpty(BuildingLocation.FocalPoint)) newFo.FocalPoint = BuildingLocation.FocalPoint;
                    else if (!Mat.IsPointEmpty(BuildingLocation.GatherPoint)) newFo.FocalPoint = BuildingLocation.GatherPoint;
                    else newFo.FocalPoint = BuildingLocation.LocationCenter;
                }
                // Only Wormhole commands (if the new unit can use wormholes) and Move commands are
                // copied. Other types are skipped. Each copy is a separate object, so the
                // builder's queue entries are not shared. Because the copies are added as user
                // commands, they are dropped if the new unit cannot take player commands.
                if (BuildingLocation.CurrentCommands != null && BuildingLocation.CurrentCommands.Count > 0) {
                    //only apply these if the thing in question could support it
                    UnitCommand UC;
                    for (int i = 0; i < BuildingLocation.CurrentCommands.Count; i++) {
                        UC = BuildingLocation.CurrentCommands[i];
                        switch (UC.Type) {
                            case UnitCommandType.Wormhole:
                                if (newFo.GetEffectiveCanGoThroughWormholes()) newFo.AddCommand(UC.CreateCopy(), true, false);
                                break;
                            case UnitCommandType.Move:
                                newFo.AddCommand(UC.CreateCopy(), true, false);
                                break;
                        }
                    }
                }
            }
            // The paralysis time doubles when the planet has no orbital command station or it
            // belongs to another team. For example, 10 seconds becomes 20.
            if (BuildingLocation.UnitData.Immutable.ParalyzesCreatedShipsFromQueueForSeconds > 0) {
                newFo.ParalysisSeconds = BuildingLocation.UnitData.Immutable.ParalyzesCreatedShipsFromQueueForSeconds;
                if (BuildingLocation.CurrentPlanet.OrbitalCommandStation == null || !Player.AreSameTeam(BuildingLocation.UnitData.PlayerNumber, BuildingLocation.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber)) newFo.ParalysisSeconds *= 2;
            }

            // For each module slot i in the template that is not None, queues one module of that
            // type for slot i. The single-entry AutoIndexList ties the queued module to that slot.
            if (ReuseTypeStorage != null && TemplateIndex != -1) {
                ModularShipTemplate Template = ModularShipTemplate.GetModuleTemplateObjectFromTemplateIndex(ReuseTypeStorage, TemplateIndex);
                if (Template != null) {
                    //for each type this template needed, automatically add it to their buy queue
                    ForegroundObjectType ModuleType;
                    List<int> AutoIndexList;
                    for (int i = 0; i < Template.ModuleTypes.Length; i++) {
                        ModuleType = Template.ModuleTypes[i];
                        if (ModuleType == ForegroundObjectType.None) continue;
                        AutoIndexList = new List<int>();
                        AutoIndexList.Add(i);
                        newFo.AdjustBuyQueue(ModuleType, 1, -1, AutoIndexList);
                    }
                }
            }

            // When a listing scout is built by a builder that batches scouts for exploring or
            // picketing, the code checks whether more scouts are still expected. If none are, the
            // local batch is released.
            if (newFo.UnitData.Immutable.IsScoutForListings) {
                bool ShouldBatchExplore = GetEffectiveShouldBatchAutoExplore();
                bool ShouldBatchPicket = GetEffectiveShouldBatchAutoScoutPicket();
                if (ShouldBatchExplore || ShouldBatchPicket) {
                    // The existing-space case also covers any queued scout type that still has cap
                    // remaining, found in the loop below.
                    bool DoesExistingScoutHaveSpace = newFo.UnitData.GetShipCapRemaining((Planet)null) > 0;

                    //see if we're already building for any listings that we aren't at the ship cap for
                    bool DoesPlannedScoutHaveSpace = false;
                    if (!DoesExistingScoutHaveSpace) {
                        BuyQueueItem BQI;
                        for (int i = 0; i < BuyQueue.Count; i++) {
                            BQI = BuyQueue[i];
                            ForegroundUnitType ScoutType = UnitData.Player.UnitTypes[(int)BQI.TypeToBuild];
                            if (!ScoutType.Immutable.IsScoutForListings) continue;

                            if (ScoutType.GetShipCapRemaining((Planet)null) > 0) {
                                DoesExistingScoutHaveSpace = true;
                                break;
                            }
                            // The scouts still needed are the smaller of the cap and the number
                            // scheduled, minus local batching scouts of that type. For example,
                            // cap 4 and 3 scheduled gives 3; two local batching scouts leave 1, so
                            // the batch keeps waiting.
                            int NumberOfThisOneWeNeed = ScoutType.GetEffectiveShipCap(null, false);
                            if (BQI.NumberScheduled < NumberOfThisOneWeNeed) NumberOfThisOneWeNeed = BQI.NumberScheduled;
                            for (int j = 0; j < UnitData.Player.Scouts.Count; j++) {
                                ForegroundObject existingScout = UnitData.Player.Scouts[j];
                                if (existingScout.UnitData.Immutable.Type != ScoutType.Immutable.Type) continue;
                                //need to look at counts of those near us to know if we need more
                                if (existingScout.CurrentPlanet != CurrentPlanet) continue;
                                if (existingScout.UnitData.PlayerNumber != UnitData.PlayerNumber) continue;
                                // A scout counts toward at most one batch. Exploring is checked
                                // first.
                                if (ShouldBatchExplore && existingScout.GetEffectiveShouldBatchAutoExplore()) NumberOfThisOneWeNeed--;
                                else if (ShouldBatchPicket && existingScout.GetEffectiveShouldBatchAutoScoutPicket()) NumberOfThisOneWeNeed--;
                            }
                            if (NumberOfThisOneWeNeed > 0) {
                                DoesPlannedScoutHaveSpace = true;
                                break;
                            }
                        }
                    }

                    // Releases the batch. Exploring scouts are set to auto-explore at once.
                    // Picketing scouts are collected so they can be sent to other planets.
                    if (!DoesExistingScoutHaveSpace && !DoesPlannedScoutHaveSpace) {
                        //existing scouts are added
                        List<ForegroundObject> ShipsToPutOn = new List<ForegroundObject>();
                        for (int i = 0; i < UnitData.Player.Scouts.Count; i++) {
                            ForegroundObject existingScout = UnitData.Player.Scouts[i];
                            if (existingScout.CurrentPlanet != CurrentPlanet) continue;
                            if (existingScout.UnitData.PlayerNumber != UnitData.PlayerNumber) continue;
                            // A scout that qualifies for both batches is sent exploring, not
                            // picketing.
                            if (ShouldBatchExplore && existingScout.GetEffectiveShouldBatchAutoExplore()) existingScout.IsAutoExploring = true;
                            else if (ShouldBatchPicket && existingScout.GetEffectiveShouldBatchAutoScoutPicket()) ShipsToPutOn.Add(existingScout);
                        }
                        if (ShipsToPutOn.Count > 0) {
                            //find candidate planets
                            List<Planet> Candidates = new List<Planet>();
                            Planet CheckPlanet;
                            for (int i = 0; i < Game.Instance.planets.Count; i++) {
                                CheckPlanet = Game.Instance.planets[i];
                                // Skips obstacle and offroad planets, this planet, planets unknown
                                // to humans, and planets scouted within the last 5 game seconds.
                                if (CheckPlanet.IsObstacle || CheckPlanet.IsOffroad) continue;
                                if (CheckPlanet == CurrentPlanet) continue;
                                if (!CheckPlanet.KnownToHumans()) continue;
                                if (Game.Instance.GameSecond - CheckPlanet.LastScoutedGameSecond < 5) continue;
                                Candidates.Add(CheckPlanet);
                            }

                            //and sort them, nearest first
                            if (Candidates.Count > 0) {
                                // Fills DistanceFromFirstPlanet measured from this planet, so it
                                // must run before the sort that reads it.
                                MapGenerator.FindDistancesFromFirstPlanet(CurrentPlanet);
                                Candidates.Sort((Planet Left, Planet Right) => Left.DistanceFromFirstPlanet.CompareTo(Right.DistanceFromFirstPlanet));
                                //then divy them up
                                int which = 0;
                                ForegroundObject Ship;
                                Planet Candidate;
                                for (int i = 0; i < ShipsToPutOn.Count; i++) {
                                    Ship = ShipsToPutOn[i];
                                    Candidate = Candidates[which];
                                    which++;
                                    if (which >= Candidates.Count) which = 0;
                                    //right now this thing is off thread, so create a game command
                                    if (Game.Instance.IsGameHostNonSim) {
                                        GameCommand Command = GameCommand.Create(GameCommandType.SetWormholePath, false);
                                        Command.Fill(Ship.FGObjectNumber, "A" + Candidate.PlanetNumber.ToString(), 0, 0, 0, 0, 1);
                                        Game.Instance.RequestGameCommand(Command);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return newFo;
    }

    /// <summary>
    /// Appends a command to the end of the queue. A user-issued command is dropped when the type
    /// cannot take player commands, or when the unit is a minor faction and the call did not come
    /// from the AI thread. The &amp;&amp; binds tighter than ||.
    /// </summary>
    public void AddCommand(UnitCommand UC, bool IsFromUser = false, bool IsFromAIThread = false) {
        // Logging only runs for the single unit whose number matches the AI debug id.
        bool DEBUG = AILoop.Debug_LogAILogicConcerningUnitID == FGObjectNumber;
        if (DEBUG) {
            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                .Add("***UnitCommand.AddCommand (").Add(UC.Type.ToString()).Add(") with FGObjectNumber ").Add(FGObjectNumber).Add(Environment.NewLine);
        }
        if (IsFromUser) {
            if (!UnitData.Immutable.CanBeIssuedPlayerCommands || ActionStatus == ActionStatus.MinorFaction && !IsFromAIThread) {
                if (DEBUG) {
                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID.Add("rejecting AddCommand call because from user and cannot be issued player commands").Add(Environment.NewLine);
                }
                return;
            }
        }
        if (CurrentCommands == null) CurrentCommands = new List<UnitCommand>();

        // Units owned by an AI player have their buy queue forced on whenever they get a command.
        if (!isBuyQueueEnabled && UnitData.Player.Type == PlayerType.AI) isBuyQueueEnabled = true;

        // The command is parsed against the current last command so it can follow on from it. With
        // an empty queue it is parsed against null. A command that fails to parse, or that parsing
        // marks ToBeRemoved, is never added.
        if (CurrentCommands.Count > 0) UC.Parse(CurrentCommands[CurrentCommands.Count - 1], this);
        else UC.Parse(null, this);
        if (!UC.HasBeenParsed) {
            if (DEBUG) {
                Game.Instance.debugBuffer_LogAILogicConcerningUnitID.Add("rejecting AddCommand call because Parse call did not set HasBeenParsed").Add(Environment.NewLine);
            }
            return;
        } else if (UC.ToBeRemoved) {
            if (DEBUG) {
                Game.Instance.debugBuffer_LogAILogicConcerningUnitID.Add("rejecting AddCommand call because Parse call set ToBeRemoved").Add(Environment.NewLine);
            }
            return;
        }
        FullRecalculateSkipCount = 100; //do a recalc after a command
        CurrentCommands.Add(UC);
        // Flags the AI to re-evaluate this unit after any change to its queue.
        IsAIRefreshNeededNonSim = true;
    }

    /// <summary>
    /// Does nothing if the command is not in the queue. Otherwise it is handed to
    /// UnitCommand.DiscardAndReuse, and callers in this class do not touch it again.
    /// </summary>
    public void RemoveCommand(UnitCommand UC) {
        if (CurrentCommands == null) return;
        if (CurrentCommands.Contains(UC)) {
            CurrentCommands.Remove(UC);
            UnitCommand.DiscardAndReuse(UC);
            IsAIRefreshNeededNonSim = true;
        }
    }

    /// <summary>
    /// Resets movement and targeting state even when ClearCommandsThemselves is false. That flag
    /// only decides whether the queued commands are removed too. User calls are gated the same way
    /// as in AddCommand.
    /// </summary>
    public void ClearCommands(bool ClearCommandsThemselves, bool IsFromUser, bool IsFromAIThread, bool ClearAutoExplore = true) {
        // Debug output only appears when the debug unit actually has commands and they are being
        // cleared.
        bool DEBUG = (AILoop.Debug_LogAILogicConcerningUnitID == FGObjectNumber && CurrentCommands != null && CurrentCommands.Count > 0) && ClearCommandsThemselves;
        if (DEBUG) {
            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                .Add("***ClearCommands on FGObjectNumber ").Add(FGObjectNumber).Add(Environment.NewLine);
        }
        if (IsFromUser) {
            if (!UnitData.Immutable.CanBeIssuedPlayerCommands || ActionStatus == ActionStatus.MinorFaction && !IsFromAIThread) {
                if (DEBUG) {
                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID.Add("rejecting clear because came from player and this unit don't listen to no player").Add(Environment.NewLine);
                }
                return;
            }
        }
        if (DEBUG) {
            Game.Instance.debugBuffer_LogAILogicConcerningUnitID.Add("doing clear, stack trace:").Add(Environment.NewLine).Add(Environment.StackTrace).Add(Environment.NewLine);
        }
        // Removes the head command repeatedly, so RemoveCommand's discard runs for each entry
        // until the list is empty.
        if (ClearCommandsThemselves) {
            if (CurrentCommands != null) {
                while (CurrentCommands.Count > 0) RemoveCommand(CurrentCommands[0]);
            }
        }
        if (ClearAutoExplore) IsAutoExploring = false;
        ClearDestination(false);
        OtherObjectToMoveTowards = null;
        IsAIRefreshNeededNonSim = true;
        SetObjectToKill(null, false, "clr", true);
        // The gather point is reset to (0,0) only when it is not already empty.
        if (!Mat.IsPointEmpty(GatherPoint)) GatherPoint = ZenmevelPoint.Create(0, 0);
        SlowestBoostableGroupMoveSpeed = 0;
        SlowestNonBoostableGroupMoveSpeed = 0;
        IsAttackMoving = false;
        SetIsFreeRoaming(false);
        SetObjectToAssist(null, "cc", false);
        ObjectToTransport = null;
        // A focal point the unit is waiting at is kept. Any other focal point is reset to (0,0).
        if (!IsWaitingAtFocalPoint && !Mat.IsPointEmpty(FocalPoint)) FocalPoint = ZenmevelPoint.Create(0, 0);
        ClearTargetingDataAndReleaseHeapSpace();
    }


    /// <summary>
    /// Empties the three target candidate lists and passes each to Configuration.SafelyTrim. The
    /// lists stay allocated. A list that is null is skipped.
    /// </summary>
    public void ClearTargetingDataAndReleaseHeapSpace() {
        if (BestObjectsToKillAll != null) {
            BestObjectsToKillAll.Clear();
            Configuration.SafelyTrim<ForegroundObject>(BestObjectsToKillAll, false);
        }
        if (BestObjectsToKillInRange != null) {
            BestObjectsToKillInRange.Clear();
            Configuration.SafelyTrim<ForegroundObject>(BestObjectsToKillInRange, false);
        }
        if (BestObjectsToKillWorking != null) {
            BestObjectsToKillWorking.Clear();
            Configuration.SafelyTrim<ForegroundObject>(BestObjectsToKillWorking, false);
        }
    }

    /// <summary>
    /// The index only moves past the kept command. After a removal the next entry slides into the
    /// same index. For example, [A,K,B] keeping K removes A, moves past K, then removes B, leaving
    /// [K].
    /// </summary>
    public void ClearCommandsExcept(UnitCommand Command) {
        if (CurrentCommands != null) {
            UnitCommand UC;
            int i = 0;
            while (CurrentCommands.Count > i) {
                UC = CurrentCommands[i];
                if (UC == Command) {
                    i++;
                    continue;
                }
                RemoveCommand(UC);
            }
        }
    }

    /// <summary>
    /// Same index walk as ClearCommandsExcept, but every command of the given type is kept.
    /// </summary>
    public void ClearCommandsExceptType(UnitCommandType UCType) {
        if (CurrentCommands != null) {
            UnitCommand UC;
            int i = 0;
            while (CurrentCommands.Count > i) {
                UC = CurrentCommands[i];
                if (UC.Type == UCType) {
                    i++;
                    continue;
                }
                RemoveCommand(UC);
            }
        }
    }

    /// <summary>
    /// Same index walk, but only commands of the given type are removed.
    /// </summary>
    public void ClearCommandsOfType(UnitCommandType UCType) {
        if (CurrentCommands != null) {
            UnitCommand UC;
            int i = 0;
            while (CurrentCommands.Count > i) {
                UC = CurrentCommands[i];
                if (UC.Type != UCType) {
                    i++;
                    continue;
                }
                RemoveCommand(UC);
            }
        }
    }

    public bool GetHasCommandOfType(UnitCommandType UnitCommandType) {
        if (CurrentCommands == null) return false;
        for (int i = 0; i < CurrentCommands.Count; i++) if (CurrentCommands[i].Type == UnitCommandType) return true;
        return false;
    }


    /// <summary>
    /// Only the head command runs. It is executed once, then checked for completion on each later
    /// call. It is removed as soon as it reports ToBeRemoved, which can happen in the same call it
    /// was executed.
    /// </summary>
    public void CheckExecCommands() {
        if (CurrentCommands != null && CurrentCommands.Count > 0) {
            UnitCommand UC = CurrentCommands[0];
            if (!UC.HasBeenExecuted) UC.Execute(this);
            else UC.CheckCompletion(this, true);
            if (UC.ToBeRemoved) RemoveCommand(UC);
        }
    }


    /// <summary>
    /// A unit with a disabled buy queue or without supply always ends up with no target. A rejected
    /// target (fully cloaked unless this unit insta-kills cloaked ships, dead, being removed, or of
    /// an unhittable type) returns early and keeps the old target.
    /// </summary>
    public void SetObjectToKill(ForegroundObject Target, bool SetByPlayer, string Source, bool ClearDestination = true) {
        if (!IsBuyQueueEnabled || !HasSupply) Target = null;

        if (ObjectToKill == Target) return;

        if (Target != null) {
            if ((Target.CloakingLevel == CloakingLevel.Full && !UnitData.Immutable.InstaKillsCloakedShips) || Target.Health <= 0 ||
                Target.ToBeRemoved) return;
        }

        if (Target != null && UnitData.Immutable.UnhittableTypes[(int)Target.UnitData.Immutable.Type]) return;

        // The old target loses this shooter from its TargetedBy count, and from
        // TargetedByParalyzers if this unit paralyzes. It is also dropped from the working
        // candidate list. The new target gains the same counts below, so the counters match the
        // number of current shooters.
        if (ObjectToKill != null) {
            ObjectToKill.TargetedBy--;
            if (UnitData.Immutable.AttackParalysisSeconds > 0) ObjectToKill.TargetedByParalyzers--;
            if (BestObjectsToKillWorking != null && BestObjectsToKillWorking.Contains(ObjectToKill)) BestObjectsToKillWorking.Remove(ObjectToKill);
        }
        ObjectToKill = Target;
        HasBeenFiringAtSameTargetSinceSecond = 0;
        if (ObjectToKill != null) {
            ObjectToKill.TargetedBy++;
            if (UnitData.Immutable.AttackParalysisSeconds > 0) ObjectToKill.TargetedByParalyzers++;
        }
        bool OldObjectToKillSetByPlayer = ObjectToKillSetByPlayer;
        ObjectToKillSetByPlayer = SetByPlayer;
        IsAIRefreshNeededNonSim = true;

        if (ObjectToKill != null) {
            FailedToFindAttackTarget = false;
            // An AI unit in normal status records an alert on every new target. Anger is also
            // recorded unless the target is a scout type or out of range. The range is the
            // smallest of 11000, this unit's attack range, and the target's radar dampening range
            // when dampening applies. For example, range 8000 with dampening 5000 gives 5000, and
            // a distance of 4000 angers.
            if (UnitData.Player.Type == PlayerType.AI && ActionStatus == ActionStatus.Normal) {
                LastAlertedGameSecond = Game.Instance.GameSecond;
                bool IsAngering = false;
                if (ObjectToKill.ActionStatus == ActionStatus.Normal)
                    switch (ObjectToKill.UnitData.Immutable.ShipType) {
                        case ShipType.Scout:
                        case ShipType.Scout_Starship:
                        case ShipType.SpirecraftScout:
                            //we don't count these as anger
                            break;
                        default:
                            //if our range is longer than 11k we just cap it here
                            int MaxDistance = 11000;
                            if (UnitData.Immutable.AttackRange < MaxDistance) MaxDistance = UnitData.Immutable.AttackRange;
                            if (ObjectToKill.UnitData.Immutable.RadarDampeningRange > 0 &&
                                !UnitData.Immutable.ImmuneToRadarDampening &&
                                ObjectToKill.UnitData.Immutable.RadarDampeningRange < MaxDistance) MaxDistance = ObjectToKill.UnitData.Immutable.RadarDampeningRange;
                            int Distance = Mat.ApproxDistanceBetweenPointsFast(LocationCenter, ObjectToKill.LocationCenter, MaxDistance);
                            if (Distance < MaxDistance) IsAngering = true;
                            break;
                    }
                if (IsAngering) LastAngeredGameSecond = Game.Instance.GameSecond;
                // The object being guarded is alerted and angered along with this unit.
                if (GuardingObject != null) {
                    GuardingObject.LastAlertedGameSecond = Game.Instance.GameSecond;
                    if (IsAngering) GuardingObject.LastAngeredGameSecond = Game.Instance.GameSecond;
                }
            }
        }
        // Attack-moving and free-roaming units treat any target as player-set, which makes them
        // chase it below.
        if (IsAttackMoving || IsFreeRoaming) ObjectToKillSetByPlayer = true;

        //the clear destination bit should only activate via user command
        if (ClearDestination && OldObjectToKillSetByPlayer) {
            // Uses the flag from before this call, so the destination is only cleared when the
            // previous target was player-set, the owner is not AI, and there is a new target.
            if (UnitData.Player.Type != PlayerType.AI) {
                if (ObjectToKill != null) this.ClearDestination(true);
            }
        }

        // Player-set targets are always chased. Auto-targeting units chase unless the head command
        // is a wormhole move. With no target there is no chase.
        if (ObjectToKill != null) {
            ShouldChaseObjectToKill = ObjectToKillSetByPlayer;
            if (!ShouldChaseObjectToKill) {
                if (UnitData.Immutable.AutoTargetsClosest) {
                    //we don't want it to chase after the target if there is a wormhole coming up
                    if (CurrentCommands != null && CurrentCommands.Count > 0) ShouldChaseObjectToKill = CurrentCommands[0].Type != UnitCommandType.Wormhole;
                    else ShouldChaseObjectToKill = true;
                }
            }
        } else ShouldChaseObjectToKill = false;
        // Resets the chase timestamp to -1 on every target change.
        LastChaseObjectToKillGameSecond = -1;
    }
    /// <summary>
    /// Scans BestObjectsToKillWorking and passes the chosen entry to SetObjectToKill. If nothing
    /// qualifies, it passes null and the target is cleared.
    /// </summary>
    public void SetBestObjectToKill() {
        //WARNING: THIS WILL SOMETIMES BE NULL
        if (BestObjectsToKillWorking == null) return;
        ForegroundObject BestObjectToKillSoFar = null;
        int Difference;
        bool BestObjectAlreadyHasOtherShootersOnIt = false;
        ForegroundObject FO;
        for (int i = 0; i < BestObjectsToKillWorking.Count; i++) {
            FO = BestObjectsToKillWorking[i];

            // Invalid entries are pruned in place. Decrementing i after RemoveAt keeps the next
            // entry from being skipped.
            if (FO.ToBeRemoved || FO.Health <= 0 || FO.CurrentPlanet != CurrentPlanet || FO.CloakingLevel == CloakingLevel.Full && !UnitData.Immutable.InstaKillsCloakedShips) {
                BestObjectsToKillWorking.RemoveAt(i);
                i--;
                continue;
            }

            // Entries with a disabled buy queue are passed over, unless this unit belongs to an AI
            // player or is a minor faction.
            if (!FO.IsBuyQueueEnabled && UnitData.Player.Type != PlayerType.AI && ActionStatus != ActionStatus.MinorFaction) continue;
            // An entry counts as an ideal match when sniper shots already leave it at or below
            // zero health, or, for engine-focused units, when its engine health after shots is at
            // or below the floor.
            bool IsIdealMatch = FO.HealthAfterSniperShots <= 0 ||
                                    (UnitData.Immutable.PrioritizesEngineDamage && FO.EngineHealthPercentageAfterShots.RawValue <= UnitData.Immutable.EngineDamagePercentFloor.RawValue);
            // Target-spreading units also count an entry as ideal when it has at least as many
            // shooters as the current best. With no best yet, an entry that already has any
            // shooter counts. Otherwise the best is marked as crowded.
            if (UnitData.Immutable.PrioritizesSpreadingAcrossTargets && !IsIdealMatch) {
                if (BestObjectToKillSoFar != null) {
                    if (FO.TargetedBy >= BestObjectToKillSoFar.TargetedBy) IsIdealMatch = true;
                    else BestObjectAlreadyHasOtherShootersOnIt = true;
                } else {
                    if (FO.TargetedBy > 0) IsIdealMatch = true; //kinda bias towards continuing to attack the one you're focusing on anyway
                }
            }
            // Paralyzing units apply the same rule using TargetedByParalyzers.
            if (UnitData.Immutable.AttackParalysisSeconds > 0 && !IsIdealMatch) {
                if (BestObjectToKillSoFar != null) {
                    if (FO.TargetedByParalyzers >= BestObjectToKillSoFar.TargetedByParalyzers) IsIdealMatch = true;
                    else BestObjectAlreadyHasOtherShootersOnIt = true;
                } else {
                    if (FO.TargetedByParalyzers > 0) IsIdealMatch = true; //kinda bias towards continuing to attack the one you're focusing on anyway
                }
            }
            // The first entry that survives becomes the best, and its flag takes the entry's
            // ideal-match value.
            if (BestObjectToKillSoFar == null) {
                //then this is the best thing so far
                BestObjectToKillSoFar = FO;
                BestObjectAlreadyHasOtherShootersOnIt = IsIdealMatch;
            } else {
                // A best whose flag is set is replaced by the next entry that is not ideal. In
                // other cases the shooter counts are compared: equal counts move on, and a
                // non-melee unit whose best is not flagged stops scanning.
                if (BestObjectAlreadyHasOtherShootersOnIt || !IsIdealMatch) {
                    if (BestObjectAlreadyHasOtherShootersOnIt && !IsIdealMatch) {
                        BestObjectToKillSoFar = FO;
                        BestObjectAlreadyHasOtherShootersOnIt = IsIdealMatch;
                    } else {
                        if (UnitData.Immutable.AttackParalysisSeconds > 0)
                            Difference = BestObjectToKillSoFar.TargetedByParalyzers - FO.TargetedByParalyzers;
                        else Difference = BestObjectToKillSoFar.TargetedBy - FO.TargetedBy;
                        if (Difference == 0) continue;
                        if (!UnitData.Immutable.ShotIsMelee && !BestObjectAlreadyHasOtherShootersOnIt) {
                            //we already have one, and it is better than this
                            break;
                        }
                    }
                }
            }
            // Unless aggressive focus firing is on, the scan stops early once a best is held
            // without its flag set. For non-paralyzers this happens when the best has 5 or fewer
            // shooters. A longer scan only happens for more crowded targets.
            if (!useAggressiveFocusFiringAlgorithm && BestObjectToKillSoFar != null && !BestObjectAlreadyHasOtherShootersOnIt) {
                if (UnitData.Immutable.AttackParalysisSeconds > 0) {
                    //if paralysis, need to look at that
                    if (TargetedByParalyzers < 1) {
                        //if we're not getting a paralyzing shot off at this object yet, then don't distribute, just stick with
                        //what we've got so long as there is at least one
                        break;
                    }
                } else if (BestObjectToKillSoFar.TargetedBy <= 5) {
                    //only stop the loop if we have 5 or fewer
                    //basically, if we have more than 5 already, we'll go through the whole list
                    //to attempt to distribute the attacks. Otherwise we will just break immediately
                    break;
                }
            }
        }

        // Overkilling means the expected health after sniper shots is at or below minus
        // AttackPower2x. For example, AttackPower2x 200 and an expected -250 sets the flag.
        IntentionallyOverkilling = false;
        if (BestObjectToKillSoFar != null && BestObjectToKillSoFar.HealthAfterSniperShots <= -UnitData.AttackPower2x) {
            IntentionallyOverkilling = true;
        }
        // The engine overkill flag is only updated for units that prioritize engine damage. Other
        // units keep their previous value.
        if (UnitData.Immutable.PrioritizesEngineDamage) {
            IntentionallyOverkillingEngines = BestObjectToKillSoFar != null && BestObjectToKillSoFar.EngineHealthAfterShots <= 0;
        }
        SetObjectToKill(BestObjectToKillSoFar, false, "sbo", true);
    }


    /// <summary>
    /// Ignored when the player has no entry for the type or the type cannot be auto-targeted by
    /// this unit.
    /// </summary>
    public void SetPreferredTargetType(ForegroundObjectType PType) {
        if (UnitData.Player.UnitTypes[(int)PType] == null) return;
        ForegroundUnitType Type = UnitData.Player.UnitTypes[(int)PType];
        if (!Type.Immutable.GetIsAutoTargetable(this, UnitData.Player)) return;
        PreferredTargetType = PType;
        PreferredTargetUnitType = Type;
    }




    /// <summary>
    /// True when the boost was applied this game second or the one before. For example, at
    /// GameSecond 100 a last boost at 99 counts, but 98 does not.
    /// </summary>
    public bool IsCloakingBoosted { get {
            return LastCloakingBoostedGameSecond >= Game.Instance.GameSecond - 1;
        } }
    /// <summary>
    /// True only when the last boost second is at or after the current second.
    /// </summary>
    public bool WillStillBeCloakingBoostedNextSecond { get {
            return LastCloakingBoostedGameSecond >= Game.Instance.GameSecond;
        }
    }
    /// <summary>
    /// Ship modules are never carried. The old carrier's list loses this object before the capacity
    /// check, so if the new carrier is full the object ends up carried by nothing. For example,
    /// capacity 3 with 3 aboard leaves transportingObject null. A successful pickup takes this
    /// object and its modules off their planet and releases every tractor beam it holds.
    /// </summary>
    public ForegroundObject TransportingObject {
        get { return transportingObject; }
        set {
            if (transportingObject == value) return;
            if (UnitData.Immutable.ShipType == ShipType.ShipModule) return;

            //clear previous object, if it was one
            if (transportingObject != null && transportingObject.TransportObjects != null) {
                if (transportingObject.TransportObjects.Contains(this)) transportingObject.TransportObjects.Remove(this);
            }

            //set new
            transportingObject = value;

            //add new object, if we can
            if (transportingObject != null) {
                if (transportingObject.TransportObjects == null) transportingObject.TransportObjects = new List<ForegroundObject>();
                if (transportingObject.TransportObjects.Count < transportingObject.UnitData.Immutable.TransportCapacity) {
                    transportingObject.TransportObjects.Add(this);

                    //when we pick up something, always remove it from whatever planet it was on, because it is no longer anywhere
                    SetCurrentPlanet(null, true, true);
                    if (Modules != null) {
                        foreach (ForegroundObject FO in Modules) if (FO != null) FO.SetCurrentPlanet(null, true, true);
                    }
                } else transportingObject = null;
                //if it didn't work, just forget we tried

                if (transportingObject != null) {
                    //check for any tractor beams that we (the transported object) is carrying, and release them
                    if (TractorBeamObjects != null) {
                        while (TractorBeamObjects.Count > 0) RemoveTractorBeamObject(TractorBeamObjects[0]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads transportingObject as the current carrier and NewTransport as the next one, so it has
    /// to run before the field changes. Entering a swallowing carrier sets the flag and removes
    /// this object from the player's unit and ship type counts. Leaving one for no carrier either
    /// kills a living object when no ship cap remains, or clears the flag and restores both counts.
    /// </summary>
    private void CheckForSwallowingRelatedUnitTypeCountUpdates(ForegroundObject NewTransport) {
        if (transportingObject == null && NewTransport != null && NewTransport.UnitData.Immutable.SwallowsEnemyShips && !HasFlag(ForegroundObjectFlags.IsCurrentlyNotCountingForUnitCountsDueToSwallowed)) {
            SetFlag(ForegroundObjectFlags.IsCurrentlyNotCountingForUnitCountsDueToSwallowed);
            UnitData.Player.UnitTypeCounts[(int)UnitData.Immutable.Type]--;
            UnitData.Player.ShipTypeCounts[(int)UnitData.Immutable.ShipType]--;
        }
        if (transportingObject != null && transportingObject.UnitData.Immutable.SwallowsEnemyShips && NewTransport == null && HasFlag(ForegroundObjectFlags.IsCurrentlyNotCountingForUnitCountsDueToSwallowed)) {
            if (UnitData.GetShipCapRemaining((Planet)null) <= 0 && Health > 0) {
                //no room to put it back, and we're over the cap, so time to explode it
                SetHealth(0, true, false, false, transportingObject);
                Die(DeathCause.SpireMawAttrition, transportingObject);
            } else { //normal freeing up of the "ship"
                ClearFlag(ForegroundObjectFlags.IsCurrentlyNotCountingForUnitCountsDueToSwallowed);
                UnitData.Player.UnitTypeCounts[(int)UnitData.Immutable.Type]++;
                UnitData.Player.ShipTypeCounts[(int)UnitData.Immutable.ShipType]++;
            }
        }
    }
    /// <summary>
    /// Returns true only when every bit in the given mask is set. SetFlag ORs the bits in, and
    /// ClearFlag ANDs with the complement so the other bits stay unchanged.
    /// </summary>
    public bool HasFlag(ForegroundObjectFlags flag) {
        return (Flags & flag) == flag;
    }
    public void SetFlag(ForegroundObjectFlags flag) {
        Flags |= flag;
    }
    public void ClearFlag(ForegroundObjectFlags flag) {
        Flags = Flags & ~flag;
    }
}
