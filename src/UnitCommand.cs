/*
 * Represents one queued order for a unit: its kind, its raw arguments, and the targets and flags
 * resolved from them. Instances come from a pool through Create or CreateFromStateString. Fill or
 * loading sets Type and the positional Data array. Parse turns Data into TargetObject,
 * TargetPlanet, TargetPoint and the Bool/Int fields, checking them against the order queued before
 * it. Execute applies the order once to the unit, and CheckCompletion later flags it finished. A
 * command is rejected or finished by setting ToBeRemoved rather than by throwing, and
 * DiscardAndReuse returns it to the pool.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class UnitCommand
{
    /// <summary>
    /// Selects which branch Parse, Execute and CheckCompletion take; None matches no case, so Parse
    /// flags such a command for removal.
    /// </summary>
    public UnitCommandType Type = UnitCommandType.None;
    /// <summary>
    /// Positional arguments, holding ints from Fill or strings after loading; their meaning per
    /// index depends on Type and is read through GetInt.
    /// </summary>
    public Object[] Data = null;
    /// <summary>
    /// Set when the order is rejected or done; Execute skips flagged commands, and CheckCompletion
    /// does nothing further once it is set.
    /// </summary>
    public bool ToBeRemoved = false;
    /// <summary>
    /// Guards Parse so that it runs only once; Execute also requires it before acting.
    /// </summary>
    public bool HasBeenParsed = false;
    public bool HasBeenExecuted = false;

    /// <summary>
    /// Only meaningful for Move; Clear resets it to (0, 0).
    /// </summary>
    public ZenmevelPoint TargetPoint;
    public ForegroundObject TargetObject = null;
    public Planet TargetPlanet = null;

    /// <summary>
    /// Set when the mode argument equals 1, and applied by Execute as the unit's attack-moving
    /// flag.
    /// </summary>
    public bool Bool1 = false;
    /// <summary>
    /// Set when the mode argument equals 2, and applied as free roaming; any other mode value
    /// leaves both flags false.
    /// </summary>
    public bool Bool2 = false;
    /// <summary>
    /// Only used by Attack: when true, Execute leaves the unit's preferred target type and the
    /// target's incoming-damage tallies untouched.
    /// </summary>
    public bool Bool3 = false;
    /// <summary>
    /// Applied by Execute as the slowest boostable group move speed.
    /// </summary>
    public int Int1 = 0;
    /// <summary>
    /// Applied as the slowest non-boostable group move speed; for most types it is read only when
    /// Data has the extra trailing argument, and otherwise stays 0.
    /// </summary>
    public int Int2 = 0;

    #region Factory/Factory Reusage
    /// <summary>
    /// A LIFO stack of cleared commands, capped at 1000 entries by DiscardAndReuse.
    /// </summary>
    public static List<UnitCommand> ReusableUnitCommands = new List<UnitCommand>();
    /// <summary>
    /// Private, so instances come only from Create, which draws on the pool.
    /// </summary>
    private UnitCommand()
    {

    }
    /// <summary>
    /// Pops the most recently discarded command, or allocates a new one when the pool is empty. It
    /// does not clear the command itself and relies on DiscardAndReuse having done so.
    /// </summary>
    public static UnitCommand Create()
    {
        UnitCommand toReturn = null;
        if (ReusableUnitCommands.Count > 0)
        {
            toReturn = ReusableUnitCommands[ReusableUnitCommands.Count - 1];
            ReusableUnitCommands.RemoveAt(ReusableUnitCommands.Count - 1);
        }
        else
        {
            toReturn = new UnitCommand();
        }
        return toReturn;
    }
    /// <summary>
    /// Clears the command before pooling it so that Create can hand it out as blank. Once 1000
    /// commands are pooled, further ones are cleared but not kept. The caller must stop using the
    /// instance afterwards.
    /// </summary>
    public static void DiscardAndReuse( UnitCommand uc )
    {
        uc.Clear();
        if ( ReusableUnitCommands.Count < 1000 )
            ReusableUnitCommands.Add( uc );
    }


    #endregion
    #region Clear
    /// <summary>
    /// Resets every field to its initial value, including the three progress flags, so that a
    /// reused command parses and executes from scratch.
    /// </summary>
    public void Clear()
    {
        this.Type = UnitCommandType.None;
        this.Data = null;
        this.ToBeRemoved = false;
        this.HasBeenParsed = false;
        this.HasBeenExecuted = false;
        this.TargetPoint = ZenmevelPoint.Create(0, 0);
        this.TargetObject = null;
        this.TargetPlanet = null;

        this.Bool1 = false;
        this.Bool2 = false;
        this.Bool3 = false;
        this.Int1 = 0;
        this.Int2 = 0;
    }
    #endregion

    #region Parse
    /// <summary>
    /// Resolves Data into typed targets and settings, at most once per command. Rejection happens
    /// only through ToBeRemoved, so the caller must check that flag afterwards. PriorCommand is the
    /// order queued before this one, or null when this is first in line. Data indexes differ by
    /// type. Assist reads 0 for the target, 1 for the mode and 2 for Int1. Move reads 0 and 1 for
    /// the point, 2 for the mode and 3 for Int1. A required index beyond Data throws from GetInt.
    /// </summary>
    public void Parse(UnitCommand PriorCommand, ForegroundObject Object)
    {
        bool debugCommands = AILoop.Debug_LogAILogicConcerningUnitID == Object.FGObjectNumber;

        if (debugCommands)
        {
            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                .Add("***UnitCommand.Parse (")
                .Add(this.Type.ToString())
                .Add(") on FGObjectNumber ")
                .Add(Object.FGObjectNumber)
                .Add(Environment.NewLine);
        }
        // Checked before the flag is set, so a second call returns without touching any fields.
        if (HasBeenParsed)
        {
            if (debugCommands)
            {
                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                .Add("parse terminating because HasBeenParsed already set ")
                .Add(Environment.NewLine);
            }
            return;
        }
        HasBeenParsed = true;

        if (PriorCommand != null)
        {
            switch (PriorCommand.Type)
            {
                // Nothing may be queued after boarding a transport, so any command that follows
                // one is dropped.
                case UnitCommandType.GetInTransport:
                    if (debugCommands)
                    {
                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                            .Add("parse rejecting because prior command is GetInTransport, which does not permit queued orders after it")
                            .Add(Environment.NewLine);
                    }
                    ToBeRemoved = true;
                    return;
                case UnitCommandType.Wormhole:
                    // After a Wormhole order only another Wormhole may follow; other prior types
                    // fall through to parsing normally.
                    if (this.Type != UnitCommandType.Wormhole) //for now, only wormholes can be stacked
                    {
                        if (debugCommands)
                        {
                            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                .Add("parse rejecting because prior command is Wormhole and this command is not Wormhole, and non-Wormhole orders can't be stacked here")
                                .Add(Environment.NewLine);
                        }
                        ToBeRemoved = true;
                        return;
                    }
                    break;
            }
        }

        switch (this.Type)
        {
            case UnitCommandType.Assist:
            {
                // Index 0 is a unit object number; a number with no live object gives null, and
                // the command is removed.
                int TargetUnitObjectNumber = GetInt(0);
                ForegroundObject target = Game.Instance.TryGetFgObject( TargetUnitObjectNumber );
                if (target != null)
                {
                    TargetObject = target;
                    if (TargetObject == null || TargetObject.Health <= 0 || TargetObject.ToBeRemoved)
                        ToBeRemoved = true;
                    else
                    {
                        // The mode value maps onto two flags: for example, 1 gives Bool1 true and
                        // Bool2 false, 2 gives the reverse, and 0 gives neither.
                        int aam = GetInt(1);
                        Bool1 = aam == 1;
                        Bool2 = aam == 2;
                        Int1 = GetInt(2);
                        // The fourth argument is optional; without it Int2 stays 0 from Clear.
                        if (Data.Length > 3)
                            Int2 = GetInt(3);
                    }
                }
                else ToBeRemoved = true;
                return;
            }
            case UnitCommandType.Attack:
            {
                int TargetUnitObjectNumber = GetInt(0);
                ForegroundObject target = Game.Instance.TryGetFgObject( TargetUnitObjectNumber );
                if (target != null)
                {
                    TargetObject = target;
                    if (TargetObject == null || TargetObject.Health <= 0 || TargetObject.ToBeRemoved)
                        ToBeRemoved = true;
                    else
                    {
                        // Only the target index is required for Attack; each later argument is
                        // read only if Data is long enough, and otherwise keeps its cleared
                        // default.
                        if (Data.Length > 1)
                        {
                            int aam = GetInt(1);
                            Bool1 = aam == 1;
                            Bool2 = aam == 2;
                        }
                        if (Data.Length > 2)
                            Int1 = GetInt(2);
                        // A value of exactly 1 sets Bool3, which Execute uses to skip retargeting
                        // the unit's preferred type.
                        if (Data.Length > 3)
                            Bool3 = GetInt(3) == 1;
                        if (Data.Length > 4)
                            Int2 = GetInt(4);
                    }
                }
                else ToBeRemoved = true;
                return;
            }
            case UnitCommandType.GetInTransport:
            {
                int TargetUnitObjectNumber = GetInt(0);
                ForegroundObject target = Game.Instance.TryGetFgObject( TargetUnitObjectNumber );
                if (target != null)
                {
                    TargetObject = target;
                    // Unlike Assist and Attack, the optional arguments below are still read after
                    // a dead target is flagged, and the return happens afterwards.
                    if (TargetObject == null || TargetObject.Health <= 0 || TargetObject.ToBeRemoved)
                        ToBeRemoved = true;

                    if (Data.Length > 1)
                    {
                        int aam = GetInt(1);
                        Bool1 = aam == 1;
                        Bool2 = aam == 2;
                    }
                    if (Data.Length > 2)
                        Int1 = GetInt(2);
                    if (Data.Length > 3)
                        Int2 = GetInt(3);
                }
                else ToBeRemoved = true;
                return;
            }
            case UnitCommandType.Move:
            {
                // Indexes 0 and 1 are the x and y of the destination, while indexes 2 and 3 are
                // required.
                TargetPoint = ZenmevelPoint.Create(GetInt(0), GetInt(1));

                int aiu = GetInt(2);
                Bool1 = aiu == 1;
                Bool2 = aiu == 2;
                Int1 = GetInt(3);
                if (Data.Length > 4)
                    Int2 = GetInt(4);
                return;
            }
            case UnitCommandType.Wormhole:
            {
                // A coherent-fleet unit with a player number of 8 or above that already holds an
                // Attack order refuses to leave through a wormhole. SpecialForces units are the
                // exception: they refuse only when the current planet's orbital command station
                // belongs to an AI player.
                if (Object.AIBehaviorType.GetIsPartOfCoherentFleet() &&
                    Object.UnitData.PlayerNumber >= 8 &&
                    Object.GetHasCommandOfType(UnitCommandType.Attack))
                {
                    if (Object.AIBehaviorType != AIBehaviorType.SpecialForces ||
                        (Object.CurrentPlanet != null && Object.CurrentPlanet.OrbitalCommandStation != null &&
                         Object.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI))
                    {
                        if (debugCommands)
                        {
                            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                .Add("parse rejecting because this unit is part of a coherent fleet (")
                                .Add(Object.AIBehaviorType.ToString())
                                .Add("), and has an attack order, and thus won't accept a wormhole order to go somewhere else.")
                                .Add(Environment.NewLine);
                        }
                        ToBeRemoved = true;
                        return;
                    }
                }

                // Index 0 is an index into Game.Instance.planets; any value outside the list,
                // including a negative one, drops the command.
                int TargetPlanetNumber = GetInt(0);

                if (TargetPlanetNumber >= 0 && TargetPlanetNumber < Game.Instance.planets.Count)
                {
                    TargetPlanet = Game.Instance.planets[TargetPlanetNumber];
                    if (TargetPlanet == null || TargetPlanet.IsObstacle)
                    {
                        if (debugCommands)
                        {
                            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                .Add("parse rejecting because target planet could not be found or is an obstacle.")
                                .Add(Environment.NewLine);
                        }
                        ToBeRemoved = true;
                        return;
                    }
                    // Offroad planets accept only hero ships.
                    if (TargetPlanet.IsOffroad && !Object.UnitData.Immutable.IsHeroShip)
                    {
                        if (debugCommands)
                        {
                            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                .Add("parse rejecting because target planet is offroad and this is not a champion.")
                                .Add(Environment.NewLine);
                        }
                        ToBeRemoved = true;
                        return;
                    }

                    // For a queued wormhole hop the link is checked from where the prior order
                    // ends, its target planet, rather than from where the unit stands now. For
                    // example, a chain A to B to C validates C against B's links.
                    if (PriorCommand != null && PriorCommand.Type == UnitCommandType.Wormhole &&
                        PriorCommand.TargetPlanet != null)
                    {
                        bool foundLink2 = false;
                        foreach( Planet planet2 in PriorCommand.TargetPlanet.LinkedPlanets )
                        {
                            if ( planet2 == TargetPlanet )
                            {
                                foundLink2 = true;
                                break;
                            }
                        }

                        if ( !foundLink2 )
                        {
                            if (debugCommands)
                            {
                                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                    .Add("parse rejecting because this is a queued order and the last order does not put the unit on a planet that links to the target.")
                                    .Add(Environment.NewLine);
                            }
                            ToBeRemoved = true;
                            return;
                        }
                    }
                    else
                    {
                        // A unit not on any planet cannot have a link to check, so the order is
                        // dropped.
                        if (Object.CurrentPlanet == null)
                        {
                            if (debugCommands)
                            {
                                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                    .Add("parse rejecting because current planet is null")
                                    .Add(Environment.NewLine);
                            }
                            ToBeRemoved = true;
                            return;
                        }

                        bool FoundLink = false;
                        foreach( Planet planet in Object.CurrentPlanet.LinkedPlanets )
                        {
                            if ( planet == TargetPlanet )
                            {
                                FoundLink = true;
                                break;
                            }
                        }
                        if ( !FoundLink )
                        {
                            if (debugCommands)
                            {
                                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                    .Add("parse rejecting because current planet does not link to target planet (and this is not a queued order)")
                                    .Add(Environment.NewLine);
                            }
                            ToBeRemoved = true;
                            return;
                        }
                    }

                    // Arguments 1 and 2 are required, as for Move; argument 3 is optional.
                    int aiu = GetInt(1);
                    Bool1 = aiu == 1;
                    Bool2 = aiu == 2;
                    Int1 = GetInt(2);
                    if (Data.Length > 3)
                        Int2 = GetInt(3);
                }
                else ToBeRemoved = true;
                return;
            }
        }
        // Reached only by types without a case above, since every case returns.
        ToBeRemoved = true;
    }
    #endregion
    #region Execute
    /// <summary>
    /// Applies a parsed command to the unit at most once, then marks it executed. Each branch sets
    /// the unit's destination or target, copies Bool1/Bool2 into attack-moving and free-roaming,
    /// and copies Int1/Int2 into the group move speeds. Targets are checked again because they may
    /// have died, been removed or changed planet since Parse.
    /// </summary>
    public void Execute(ForegroundObject Object)
    {
        bool debugCommands = AILoop.Debug_LogAILogicConcerningUnitID == Object.FGObjectNumber;
        if (debugCommands)
        {
            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                .Add("***UnitCommand.Execute (")
                .Add(this.Type.ToString())
                .Add(") on FGObjectNumber ")
                .Add(Object.FGObjectNumber)
                .Add(Environment.NewLine);
        }
        // Unparsed, rejected or already executed commands are ignored, so calling Execute
        // repeatedly on the same command is harmless.
        if (!this.HasBeenParsed || this.ToBeRemoved || this.HasBeenExecuted)
        {
            if (debugCommands)
            {
                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                    .Add("skipping because !HasBeenParsed, or ToBeRemoved, or HasBeenExecuted")
                    .Add(Environment.NewLine);
            }
            return;
        }
        HasBeenExecuted = true;
        switch (this.Type)
        {
            case UnitCommandType.Assist:
                // An assist target must still be alive and on the unit's own planet; otherwise the
                // command is dropped without touching the unit.
                if (TargetObject == null || TargetObject.Health <= 0 || TargetObject.ToBeRemoved ||
                    TargetObject.CurrentPlanet != Object.CurrentPlanet)
                    ToBeRemoved = true;
                else
                {
                    Object.ClearCommands(false, false, false, true);
                    // If the target is at full health, has no engine damage, is not self-building
                    // and has a non-zero engineering range, the unit only moves to it. This also
                    // requires either no buy categories or no build queue, and the command is then
                    // dropped. In every other case the unit is set to assist the target.
                    if (TargetObject.Health >= TargetObject.UnitData.MaxHealth && TargetObject.EngineDamage <= 0 && !TargetObject.IsSelfBuilding &&
                        TargetObject.UnitData.Immutable.EngineeringRange != 0 &&
                        ( TargetObject.UnitData.Immutable.BuyCategories.Length == 0 ||
                          !TargetObject.UnitData.Immutable.HasBuildQueue )
                       )
                    {
                        Object.SetDestination(TargetObject.LocationCenter, false, true);
                        ToBeRemoved = true;
                    }
                    else
                    {
                        Object.SetDestination(TargetObject.LocationCenter, false, true);
                        Object.SetObjectToAssist(TargetObject, "uc", true);
                        Object.IsDestinationSetByPlayer = false;
                    }
                    // A change in attack-move or free-roam mode makes the cached kill candidates
                    // stale, so the working list is reset to the in-range list and the full list
                    // is cleared. This comparison must run before the new flags are written below.
                    if (Object.IsAttackMoving != Bool1 || Object.IsFreeRoaming != Bool2)
                    {
                        Object.BestObjectsToKillWorking = Object.BestObjectsToKillInRange;
                        if (Object.BestObjectsToKillAll != null)
                            Object.BestObjectsToKillAll.Clear();
                    }
                    Object.IsAttackMoving = Bool1;
                    Object.SetIsFreeRoaming(Bool2);
                    if (Object.IsAttackMoving || Object.IsFreeRoaming)
                    {
                        // While waiting at a focal point the existing focal point is kept;
                        // otherwise it follows the new destination.
                        if (!Object.IsWaitingAtFocalPoint)
                            Object.FocalPoint = Object.DestinationPoint;
                        Object.IsDestinationSetByPlayer = false;
                    }
                    Object.SlowestBoostableGroupMoveSpeed = Int1;
                    Object.SlowestNonBoostableGroupMoveSpeed = Int2;
                }
                break;
            case UnitCommandType.Attack:
                if (TargetObject == null || TargetObject.Health <= 0 || TargetObject.ToBeRemoved ||
                    TargetObject.CurrentPlanet != Object.CurrentPlanet)
                    ToBeRemoved = true;
                else
                {
                    Object.ClearCommands(false, false, false, true);
                    Object.SetObjectToKill(TargetObject, true, "atk", true);
                    // The unit moves toward the target only when it is out of attack range;
                    // otherwise it stays put and fires.
                    if (!TargetObject.GetEffectiveIsInAttackRange(Object))
                        Object.SetDestination(TargetObject.LocationCenter, false, false);
                    // Makes the target's type the unit's preference, zeroes the target's sniper
                    // and non-sniper incoming-damage tallies, clears the shots aimed at it, and
                    // recalculates its projected health.
                    if (Object.ObjectToKill != null && !Bool3)
                    {
                        Object.SetPreferredTargetType(Object.ObjectToKill.UnitData.Immutable.Type);
                        Object.ObjectToKill.SniperIncomingShotDamage = 0;
                        Object.ObjectToKill.NonSniperIncomingShotDamage = 0;
                        if (Object.ObjectToKill.TargetedByShots != null)
                            Object.ObjectToKill.TargetedByShots.Clear();
                        Object.ObjectToKill.RecalculateHealthAfter();
                    }
                    // An AI unit attacking anything other than a minor-faction unit or a listing
                    // scout drops its queued wormhole orders. If its behavior type permits it, the
                    // unit also reverts to Normal behavior.
                    if (Object.UnitData.Player.Type == PlayerType.AI &&
                        TargetObject.ActionStatus != ActionStatus.MinorFaction &&
                        !TargetObject.UnitData.Immutable.IsScoutForListings)
                    {
                        if (Object.AIBehaviorType.GetMayRevertToNormalWhenAttacking())
                            Object.AIBehaviorType = AIBehaviorType.Normal;
                        Object.ClearCommandsOfType(UnitCommandType.Wormhole);
                    }
                    if (Object.IsAttackMoving != Bool1 || Object.IsFreeRoaming != Bool2)
                    {
                        Object.BestObjectsToKillWorking = Object.BestObjectsToKillInRange;
                        if (Object.BestObjectsToKillAll != null)
                            Object.BestObjectsToKillAll.Clear();
                    }
                    Object.IsAttackMoving = Bool1;
                    Object.SetIsFreeRoaming(Bool2);
                    Object.IsDestinationSetByPlayer = false;
                    if (Object.ObjectToKill != null && (Object.IsAttackMoving || Object.IsFreeRoaming
                        ))
                    {
                        if (!Object.IsWaitingAtFocalPoint)
                            Object.FocalPoint = Object.ObjectToKill.LocationCenter;
                    }
                    Object.SlowestBoostableGroupMoveSpeed = Int1;
                    Object.SlowestNonBoostableGroupMoveSpeed = Int2;
                }
                break;
            case UnitCommandType.GetInTransport:
                if (TargetObject == null || TargetObject.Health <= 0 || TargetObject.ToBeRemoved ||
                    TargetObject.CurrentPlanet != Object.CurrentPlanet)
                    ToBeRemoved = true;
                else
                {
                    Object.ClearCommands(false, false, false, true);
                    // Boarding discards every other queued command, which matches Parse rejecting
                    // anything queued after GetInTransport.
                    Object.ClearCommandsExcept(this);
                    Object.SetDestination(TargetObject.LocationCenter, false, true);
                    Object.ObjectToTransport = TargetObject;
                    if (Object.IsAttackMoving != Bool1 || Object.IsFreeRoaming != Bool2)
                    {
                        Object.BestObjectsToKillWorking = Object.BestObjectsToKillInRange;
                        if (Object.BestObjectsToKillAll != null)
                            Object.BestObjectsToKillAll.Clear();
                    }
                    Object.IsAttackMoving = Bool1;
                    Object.SetIsFreeRoaming(Bool2);
                    Object.IsDestinationSetByPlayer = false;
                    if (Object.ObjectToKill != null && (Object.IsAttackMoving || Object.IsFreeRoaming
                        ))
                    {
                        if (!Object.IsWaitingAtFocalPoint)
                            Object.FocalPoint = Object.ObjectToKill.LocationCenter;
                    }
                    Object.SlowestBoostableGroupMoveSpeed = Int1;
                    Object.SlowestNonBoostableGroupMoveSpeed = Int2;
                }
                break;
            case UnitCommandType.Move:
                // Unlike the target-based types, Move passes false as the last ClearCommands
                // argument.
                Object.ClearCommands(false, false, false, false);
                Object.SetDestination(TargetPoint, false, true);
                if (Object.IsAttackMoving != Bool1 || Object.IsFreeRoaming != Bool2)
                {
                    Object.BestObjectsToKillWorking = Object.BestObjectsToKillInRange;
                    if (Object.BestObjectsToKillAll != null)
                        Object.BestObjectsToKillAll.Clear();
                }
                Object.IsAttackMoving = Bool1;
                Object.SetIsFreeRoaming(Bool2);
                if (Object.IsAttackMoving || Object.IsFreeRoaming)
                {
                    if (!Object.IsWaitingAtFocalPoint)
                        Object.FocalPoint = Object.DestinationPoint;
                    Object.IsDestinationSetByPlayer = false;
                    // An attack-move or free-roam Move by a unit with a positive target-seek range
                    // is removed right after it runs, so the unit keeps the focal point but not
                    // the order.
                    if (Object.UnitData.Immutable.TargetSeekRange > 0)
                        ToBeRemoved = true;
                }
                Object.SlowestBoostableGroupMoveSpeed = Int1;
                Object.SlowestNonBoostableGroupMoveSpeed = Int2;
                break;
            case UnitCommandType.Wormhole:
            {
                // Repeats the coherent-fleet check from Parse against the unit's state at
                // execution time.
                if (Object.AIBehaviorType.GetIsPartOfCoherentFleet() &&
                    Object.UnitData.PlayerNumber >= 8 &&
                    Object.GetHasCommandOfType(UnitCommandType.Attack))
                {
                    if (Object.AIBehaviorType != AIBehaviorType.SpecialForces ||
                        (Object.CurrentPlanet != null && Object.CurrentPlanet.OrbitalCommandStation != null &&
                         Object.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI))
                    {
                        if (debugCommands)
                        {
                            Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                .Add("execute rejecting because this unit is part of a coherent fleet (")
                                .Add(Object.AIBehaviorType.ToString())
                                .Add("), and has an attack order, and thus won't accept a wormhole order to go somewhere else.")
                                .Add(Environment.NewLine);
                        }
                        ToBeRemoved = true;
                        return;
                    }
                }

                // A missing planet or missing wormhole clears the unit's commands with the first
                // flag set, instead of only flagging this command.
                if (this.TargetPlanet == null)
                {
                    if (debugCommands)
                    {
                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                            .Add("execute rejecting because the target planet is null")
                            .Add(Environment.NewLine);
                    }
                    Object.ClearCommands(true, false, false, false);
                    return;
                }

                OtherObject planetObject = Object.GetWormholeToPlanet(this.TargetPlanet);

                if (planetObject == null)
                {
                    if (debugCommands)
                    {
                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                            .Add("execute rejecting because cannot find a wormhole to the target planet")
                            .Add(Environment.NewLine);
                    }
                    Object.ClearCommands(true, false, false, false);
                    return;
                }

                Object.ClearCommands(false, false, false, false);
                Object.SetDestination(planetObject.LocationCenter, false, true);

                if (Object.IsAttackMoving != Bool1 || Object.IsFreeRoaming != Bool2)
                {
                    Object.BestObjectsToKillWorking = Object.BestObjectsToKillInRange;
                    if (Object.BestObjectsToKillAll != null)
                        Object.BestObjectsToKillAll.Clear();
                }
                Object.IsAttackMoving = Bool1;
                Object.SetIsFreeRoaming(Bool2);
                if (Object.IsAttackMoving || Object.IsFreeRoaming)
                {
                    // Unlike the other types, the focal point is overwritten here even when the
                    // unit is waiting at one; the scared-wait block below may replace it again.
                    Object.FocalPoint = Object.DestinationPoint;
                    Object.IsDestinationSetByPlayer = false;
                }
                Object.SlowestBoostableGroupMoveSpeed = Int1;
                Object.SlowestNonBoostableGroupMoveSpeed = Int2;

                // The shift halves the human strength: with human 1000 the threshold is 500, so AI
                // strength 499 waits and 500 does not. Only idle AI units that wait for other
                // ships, with no coordinating ship, subroutine or galaxy-wide chase, and not
                // SpecialForces, qualify.
                if (Object.UnitData.Player.Type == PlayerType.AI &&
                    Object.ActionStatus == ActionStatus.NoTaskBuilt &&
                    this.TargetPlanet.LastAIMilitaryStrengthSim <
                    (this.TargetPlanet.LastHumanMilitaryStrengthSim >> 1) && //if it has twice human military as AI military
                    Object.UnitData.Immutable.AIWaitsForOtherShips &&
                    Object.CoordinatingShip == null &&
                    Object.SubroutineType == AISubroutineType.None &&
                    Object.TargetOfGalaxyWideChase == null &&
                    Object.AIBehaviorType != AIBehaviorType.SpecialForces) //wait if scaredyCat
                {
                    if (debugCommands)
                    {
                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                            .Add("execute including a wait point because we're a scaredeycat")
                            .Add(Environment.NewLine);
                    }

                    // The unit holds at the destination planet's standard wait point for that
                    // wormhole and requests an AI refresh.
                    Object.IsWaitingAtFocalPoint = true;
                    Object.FocalPoint = planetObject.CurrentPlanet.GetStandardWaitPoint( planetObject );
                    Object.SetIsFreeRoaming(true); //free roam until we reach the focal point
                    Object.IsAIRefreshNeededNonSim = true;
                }
            }
                return;
        }
    }
    #endregion

    #region CheckCompletion
    /// <summary>
    /// Flags a command as finished when its goal is met or its target has become invalid.
    /// Already-flagged commands are left alone. IsFirstInLine tells whether this is the head of the
    /// queue, which matters only for Wormhole.
    /// </summary>
    public void CheckCompletion( ForegroundObject Object, bool IsFirstInLine )
    {
        if ( this.ToBeRemoved )
            return;

        switch ( this.Type )
        {
            case UnitCommandType.Assist:
                // Assist ends once the target is back at full health with no engine damage, even
                // if the unit never reached it.
                if ( this.TargetObject == null ||
                     this.TargetObject.Health <= 0 ||
                     this.TargetObject.ToBeRemoved ||
                     ( this.TargetObject.Health >= this.TargetObject.UnitData.MaxHealth &&
                       this.TargetObject.EngineDamage <= 0 ) ||
                     this.TargetObject.CurrentPlanet != Object.CurrentPlanet )
                {
                    this.ToBeRemoved = true;
                }
                break;
            case UnitCommandType.Attack:
                // After execution, the order also ends if the unit has switched its kill target to
                // something else. Before execution that test is skipped.
                if ( this.TargetObject == null ||
                     this.TargetObject.Health <= 0 ||
                     this.TargetObject.ToBeRemoved ||
                     ( this.HasBeenExecuted &&
                       Object.ObjectToKill != this.TargetObject ) ||
                     this.TargetObject.CurrentPlanet != Object.CurrentPlanet )
                {
                    this.ToBeRemoved = true;
                }
                break;
            case UnitCommandType.GetInTransport:
                if ( this.TargetObject == null ||
                     this.TargetObject.Health <= 0 ||
                     this.TargetObject.ToBeRemoved ||
                     this.TargetObject.CurrentPlanet != Object.CurrentPlanet )
                {
                    this.ToBeRemoved = true;
                }
                break;
            case UnitCommandType.Move:
                // Requires exact equality between the unit's center and the target point; being
                // near the point is not enough.
                if ( Object.LocationCenter == this.TargetPoint )
                {
                    this.ToBeRemoved = true;
                }
                break;
            case UnitCommandType.Wormhole:
                // A queued hop to the current planet is not finished while it waits behind other
                // orders; only the head of the queue completes on arrival.
                if ( this.TargetPlanet == null ||
                     ( IsFirstInLine &&
                       this.TargetPlanet == Object.CurrentPlanet ) )
                {
                    this.ToBeRemoved = true;
                }
                break;
        }
    }
    #endregion
    #region Fill
    /// <summary>
    /// Sets only Type and Data, leaving the parse and execute flags as they were. Call it on a
    /// fresh or cleared command, then Parse.
    /// </summary>
    public void Fill(UnitCommandType Type, params Object[] FillData)
    {
        this.Type = Type;
        this.Data = FillData;
    }
    #endregion

    #region GetXXX
    public bool GetBool( int index )
    {
        return Convert.ToBoolean(Data[index]);
    }
    /// <summary>
    /// Data must not be null here. The bounds check names the type and the Data length in its
    /// exception. Convert.ToInt32 accepts both boxed ints and the strings produced by loading.
    /// </summary>
    public int GetInt( int index )
    {
        if (Data.Length <= index)
            throw new Exception("Index " + index + " too large for " + this.Type + "(" + Data.Length + ")");
        return Convert.ToInt32(Data[index]);
    }
    public String GetString( int index )
    {
        return Data[index].ToString();
    }
    #endregion
    #region Save/Load
    #region CreateStateString
    /// <summary>
    /// Writes nothing at all when Data is null, not even the prefix. Otherwise it emits the numeric
    /// type, '*', then the arguments joined by '@'. For example, type 3 with Data {100, 200, 1, 50}
    /// becomes "3*100@200@1@50".
    /// </summary>
    public void CreateStateString(StringBuilder Builder, string ToAppendAtFirst)
    {
        if (this.Data == null)
            return;
        if (ToAppendAtFirst.Length > 0)
            Builder.Append(ToAppendAtFirst);
        Builder.Append(((int)this.Type).ToString());
        Builder.Append("*");
        bool isFirst = true;
        foreach (Object o in this.Data)
        {
            if (isFirst)
                isFirst = false;
            else
                Builder.Append("@");
            Builder.Append(o.ToString());
        }
    }
    #endregion
    #region CreateFromStateString
    /// <summary>
    /// Reverses CreateStateString: the text before '*' is the type number and the rest splits on
    /// '@' into string arguments. The result is unparsed, so Parse must run before Execute; an
    /// empty string yields null.
    /// </summary>
    public static UnitCommand CreateFromStateString(String StateString)
    {
        if (StateString == "")
            return null;
        
        String[] parts = StateString.Split('*');
        UnitCommand toReturn = UnitCommand.Create();
        toReturn.Type = (UnitCommandType)Convert.ToInt32(parts[0]);
        toReturn.Data = parts[1].Split('@');
        return toReturn;
    }
    #endregion
    #endregion

    /// <summary>
    /// Copies only Type and the Data elements into a new array, with the element objects themselves
    /// shared. Resolved targets and flags are not copied, so the copy starts unparsed.
    /// </summary>
    public UnitCommand CreateCopy()
    {
        UnitCommand toReturn = UnitCommand.Create();
        toReturn.Type = this.Type;
        toReturn.Data = new Object[this.Data.Length];
        for (int i = 0; i < this.Data.Length; i++)
            toReturn.Data[i] = this.Data[i];
        return toReturn;
    }
}
