/*
 * Turns one game order, held as a type tag, an AI sequence number and a positional argument array,
 * into changes to units, players and planets. Create stamps the AI number and Fill stores the
 * arguments. Execute then switches on Type, and each case reads its own argument layout by index
 * through GetInt, GetString, GetBool and GetInt64, looking objects up by number. Plain, formation
 * and arc moves all go through one shared helper. WriteStateString and CreateFromStateString
 * round-trip a command through a 'type;AI;arg#arg' text form, and IsRedundantCommand decides when
 * two pending commands duplicate each other.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Create and CreateFromStateString both declare this struct without new. C# definite assignment
/// therefore requires each field to be set on every path before the value is returned, and a field
/// added here but left unset in those methods is a compile error. Because this is a value type,
/// copying a command copies Type and AICommand but shares the same Data array reference.
/// </summary>
public struct GameCommand
{
    //Make sure that if you add any new fields to this structure, to update the static Create() function to initialize them.
    public GameCommandType Type;
    /// <summary>
    /// Positional arguments whose meaning depends on Type. Entries are read through Convert or
    /// ToString, so they may be boxed numbers, booleans or the string forms of these; commands
    /// rebuilt by CreateFromStateString hold strings only. Null is tested by IsRedundantCommand,
    /// GetStringForDisplay, WriteStateString and DebugWriteDescriptionToBuffer, while every Execute
    /// case reads Data by index and expects it filled.
    /// </summary>
    public object[] Data;
    /// <summary>
    /// 0 if this is not an AI-driven command.  If it is an AI-driven command, then this number will be non-zero.
    /// </summary>
    public int AICommand;

    /// <summary>
    /// A static factory method for constructing GameCommand instances.
    /// </summary>
    public static GameCommand Create( GameCommandType Type, bool IsForAI = false )
    {
        // No constructor runs here. Data starts null and is only set later by Fill, so a command
        // built by Create alone carries no arguments, and any Execute case on it would index a
        // null array.
        GameCommand retVal;
        retVal.Type = Type;
        retVal.Data = null;
        if ( IsForAI )
        {
            AILoop aiLoop = AILoop.Instance;
            // The pre-increment bumps the shared NextAICommand before reading it. The first AI
            // command therefore gets 1, and 0 stays reserved for non-AI commands. For example, a
            // counter at 41 yields 42 and leaves 42 stored for the next call.
            retVal.AICommand = ++aiLoop.NextAICommand;
        }
        else
        {
            retVal.AICommand = 0;
        }
        return retVal;
    }

    /// <summary>
    /// Runs the case for Type. Each case reads its arguments by fixed position and resolves object,
    /// player and planet numbers, skipping or ending when one is gone or out of range. Several
    /// cases end with return instead of break; both leave Execute, since nothing follows the
    /// switch. Many sounds and messages are raised only when the affected unit belongs to the
    /// player this process shows the UI for, called the UI player below.
    /// </summary>
    public void Execute()
    {
        // On the host, this keeps the highest AI sequence number executed so far. Non-AI commands
        // carry 0 and never raise it, and an older AI command executed late leaves the maximum
        // unchanged. The update happens before the switch, so it applies even if the case body
        // later returns early.
        if ( Game.Instance.IsGameHostNonSim )
        {
            if ( this.AICommand > Game.Instance.LastAICommandNonSim )
                Game.Instance.LastAICommandNonSim = this.AICommand;
        }
        switch ( Type )
        {
            // These three types share the leading argument layout of units, destination,
            // attack-move, waypoint and two slowest speeds, and differ only in trailing formation
            // and arc arguments. The three Handle methods unpack those arguments into the shared
            // helper.
            case GameCommandType.SetMoveDestination:
                HandleSetMoveDestinationCommand();
                break;
            case GameCommandType.SetFormation:
                HandleFormationMoveCommand();
                break;
            case GameCommandType.ArcMove:
                HandleArcMoveCommand();
                break;
            case GameCommandType.SetAutoExplore:
                {
                    // Argument 0 is a comma-separated list of unit numbers. Convert.ToInt32 throws
                    // on any entry that is not a number, including the empty string that splitting
                    // an empty list produces, so callers must send at least one valid number.
                    string[] stringObjs = GetString( 0 ).Split( new char[] { ',' } );

                    // Set once any listed unit belongs to the UI player, so the confirmation sound
                    // plays at most once per command rather than once per unit.
                    bool hasLocal = false;
                    foreach ( string stringObj in stringObjs )
                    {
                        int id = Convert.ToInt32( stringObj );

                        ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject == null )
                            continue;
                        // Hero ships are skipped before the local-player check, so a selection
                        // made only of hero ships changes nothing and plays no sound.
                        if ( fgObject.UnitData.Immutable.IsHeroShip )
                            continue;
                        if ( !hasLocal && fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                            hasLocal = true;

                        // Only scouts, or units that both produce knowledge and can move, are
                        // switched to auto-explore. Other units are left as they were, yet they
                        // still count toward the sound above, so the sound can play even when no
                        // unit actually changed.
                        if ( fgObject.UnitData.Immutable.IsScout || ( fgObject.UnitData.Immutable.BaseKnowledgeProduction > 0 && fgObject.UnitData.MoveSpeed > 0 ) )
                            fgObject.IsAutoExploring = true;
                    }

                    if ( hasLocal )
                        Game.Instance.PlaySound( "MoveCommand", SoundType.Interface );
                }
                break;
            case GameCommandType.SetGatherPoint:
                {
                    // Arguments are: 0 the object number, 1 and 2 the gather point, and 3 a mode
                    // in which 1 means attack-move and 2 means free roaming. Any other mode value
                    // sets neither flag, which gives a plain gather point.
                    int FgObjectNumber = GetInt( 0 );
                    ForegroundObject fgObject = Game.Instance.TryGetFgObject( FgObjectNumber );
                    if ( fgObject != null )
                    {
                        ZenmevelPoint gatherPoint = ZenmevelPoint.Create( GetInt( 1 ), GetInt( 2 ) );
                        int gatherType = GetInt( 3 );
                        // Objects that are not on a planet are left untouched, and no sound plays
                        // for them.
                        if ( fgObject.CurrentPlanet != null )
                        {
                            bool isAttackMoving = gatherType == 1;
                            bool isFreeRoaming = gatherType == 2;

                            // Existing commands are cleared before the new gather settings are
                            // written, so the gather point replaces queued orders. The third flag
                            // passes whether this is an AI command.
                            fgObject.ClearCommands( true, true, this.AICommand > 0, false );
                            fgObject.GatherPoint = gatherPoint;
                            fgObject.IsAttackMoving = isAttackMoving;
                            fgObject.SetIsFreeRoaming( isFreeRoaming );
                            // Only the attack-move and free-roam modes also move the focal point
                            // to the gather point. Any other mode leaves the previous focal point
                            // in place.
                            if ( isAttackMoving || isFreeRoaming )
                                fgObject.FocalPoint = gatherPoint;
                            if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                Game.Instance.PlaySound( "GatherPoint", SoundType.Interface );
                        }
                    }
                }
                break;
            case GameCommandType.UpdateAlternateGalaxyLayout:
                {
                    // Argument 0 is the player whose layout changed, 1 the planet index, and 2 and
                    // 3 the scaled coordinates.
                    int playerNumber = GetInt( 0 );
                    //ignore packets sent out by ourselves; we have new data appended after the send and we're smart enough not to move before we send
                    if ( playerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                        return;
                    int planetIndex = GetInt( 1 );
                    // Incoming coordinates are divided by the galaxy width and height scale
                    // factors and converted back with IntValue. For example, 300 with a width
                    // scale of 1.5 gives 200.
                    int newX = ( GetInt( 2 ) / Game.Instance.WidthScaleFGalaxy ).IntValue;
                    int newY = ( GetInt( 3 ) / Game.Instance.HeightScaleFGalaxy ).IntValue;
                    // An out-of-range planet index is ignored silently, with no error or sound.
                    if ( planetIndex >= 0 && planetIndex < Game.Instance.planets.Count )
                    {
                        Planet planet = Game.Instance.planets[planetIndex];
                        planet.DisplayOnly_MoveAlternateLayoutPositionTo( playerNumber, ZenmevelPoint.Create( newX, newY ), false, true );
                    }
                }
                break;
            case GameCommandType.GiveResources:
                {
                    // Arguments are: 0 the giving player, 1 the receiving player, and 2 the
                    // requested metal amount.
                    int fromPlayerNumber = GetInt( 0 );
                    int toPlayerNumber = GetInt( 1 );
                    int amount = GetInt( 2 );
                    // Both player numbers must index the players array. After that, both slots
                    // must hold a player and both players must allow gifts; otherwise the command
                    // does nothing.
                    if ( fromPlayerNumber < 0 || fromPlayerNumber >= Game.Instance.players.Length
                         || toPlayerNumber < 0 || toPlayerNumber >= Game.Instance.players.Length )
                        return;
                    Player fromPlayer = Game.Instance.players[fromPlayerNumber];
                    Player toPlayer = Game.Instance.players[toPlayerNumber];
                    if ( fromPlayer == null || toPlayer == null )
                        return;
                    if ( !fromPlayer.GetMayBeGivenResourcesOrShips() || !toPlayer.GetMayBeGivenResourcesOrShips() )
                        return; //can not give!

                    // Clamps the request to what the giver actually stores. For example, a request
                    // of 5000 with 1200 stored moves 1200. A zero or negative amount left after
                    // this transfers nothing and posts no message.
                    if ( amount > fromPlayer.StoredMetal )
                    {
                        //the client always sends just a moderately high amount, and we always cap it on the server side then
                        amount = fromPlayer.StoredMetal.IntValue;
                    }
                    if ( amount > 0 )
                    {
                        // Metal leaves one store and enters the other in the same step, so the
                        // combined total of the two players is unchanged.
                        fromPlayer.StoredMetal -= amount;
                        toPlayer.StoredMetal += amount;
                    }

                    if ( amount > 0 )
                    {
                        // Builds a localized line naming the giver, the amount with the metal
                        // label, and the receiver. AddLocalMessage is called on every process that
                        // executes the command, not only on those of the two players involved.
                        string fullMsg = fromPlayer.Name + " " + Language.Current.GetValue("Gave") + " ";
                        if ( amount > 0 )
                        {
                            fullMsg += amount + " " + Language.Metal + " ";
                        }

                        fullMsg += Language.Current.GetValue("To") + " " + toPlayer.Name;

                        ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine( "",
                            fullMsg, FontType.ChatText, ColorMath.Gold ) );
                    }
                }
                break;
            case GameCommandType.SetBuyQueueEnabled:
                {
                    // Arguments are 0, the object number, and 1, a flag where 1 enables the buy
                    // queue and any other value disables it.
                    int FgObjectNumber = GetInt( 0 );
                    ForegroundObject fgObject = Game.Instance.TryGetFgObject( FgObjectNumber );
                    if ( fgObject != null )
                    {
                        bool isEnabled = GetInt( 1 ) == 1;

                        // Energy bookkeeping applies only to objects in Normal status. For any
                        // other status, only the flag and the refresh state below change.
                        if ( fgObject.ActionStatus == ActionStatus.Normal )
                        {
                            if ( isEnabled )
                            {
                                // Turning the queue on swaps the low-power draw for the full draw,
                                // so the spare energy above the buffer must cover the difference.
                                // For example, EnergyUse 50 and LowPowerEnergyUse 10 need at least
                                // 40 spare; with less, the command ends with nothing changed. A
                                // difference of zero or less is always allowed.
                                if ( fgObject.UnitData.Player.GetNetEnergyMinusBuffer() < fgObject.UnitData.EnergyUse - fgObject.UnitData.LowPowerEnergyUse && ( fgObject.UnitData.EnergyUse - fgObject.UnitData.LowPowerEnergyUse ) > 0 )
                                    return; //can't afford to re-activate self-sustainment, ABORT

                                // NetEnergy falls by the difference and NegativeEnergy rises by
                                // it, which keeps the two totals consistent. With 50 and 10, net
                                // drops by 40 and negative rises by 40.
                                fgObject.UnitData.Player.NetEnergy += fgObject.UnitData.LowPowerEnergyUse; //recover the low-power cost
                                fgObject.UnitData.Player.NetEnergy -= fgObject.UnitData.EnergyUse; //pay the full cost

                                fgObject.UnitData.Player.NegativeEnergy -= fgObject.UnitData.LowPowerEnergyUse;
                                fgObject.UnitData.Player.NegativeEnergy += fgObject.UnitData.EnergyUse;
                            }
                            else
                            {
                                // Turning the queue off is refused for a finished energy producer
                                // whose last output exceeds the spare energy, because the output
                                // is withdrawn below. The break leaves the whole case, so the
                                // flag, the pause marker and the selection state are not updated
                                // either.
                                if ( fgObject.LastEnergyProduced > 0 && fgObject.LastEnergyProduced > fgObject.UnitData.Player.GetNetEnergyMinusBuffer() && !fgObject.IsSelfBuilding )
                                {
                                    if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                        Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                    break; //not enough energy reserves, do not let this turn off, ABORT!
                                }

                                // This mirrors the enable path: the object is charged only the
                                // low-power cost instead of the full cost. Any energy it last
                                // produced is also taken out of PositiveEnergy and NetEnergy.
                                fgObject.UnitData.Player.NetEnergy -= fgObject.UnitData.LowPowerEnergyUse; //pay the low-power cost
                                fgObject.UnitData.Player.NetEnergy += fgObject.UnitData.EnergyUse; //recoup the full energy use

                                fgObject.UnitData.Player.NegativeEnergy += fgObject.UnitData.LowPowerEnergyUse;
                                fgObject.UnitData.Player.NegativeEnergy -= fgObject.UnitData.EnergyUse;
                                if ( fgObject.LastEnergyProduced > 0 )
                                {
                                    fgObject.UnitData.Player.PositiveEnergy -= fgObject.LastEnergyProduced;
                                    fgObject.UnitData.Player.NetEnergy -= fgObject.LastEnergyProduced;
                                }
                            }
                        }

                        // Only a real change marks ship pause state as changed. Repeating the
                        // current setting still sets the AI refresh and selection flags below.
                        if ( fgObject.IsBuyQueueEnabled != isEnabled )
                            Game.Instance.ShipPauseChangedNonSim = true;

                        fgObject.IsBuyQueueEnabled = isEnabled;
                        fgObject.IsAIRefreshNeededNonSim = true;

                        // A selected object also flags the selection as changed and asks for a
                        // frame, so the UI reflects the new queue state.
                        if ( fgObject.IsSelectedNonSim )
                        {
                            Game.Instance.SelectedChangedNonSim = true;
                            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
                        }
                    }
                }
                break;
            case GameCommandType.ClearBuyQueue:
                {
                    int FgObjectNumber = GetInt( 0 );
                    ForegroundObject fgObject = Game.Instance.TryGetFgObject( FgObjectNumber );
                    if ( fgObject != null )
                    {
                        // The queue is created on demand, so Clear never meets a null list.
                        if ( fgObject.BuyQueue == null )
                            fgObject.BuyQueue = new List<BuyQueueItem>();
                        fgObject.BuyQueue.Clear();
                        // Objects still building themselves keep their stored build resources. For
                        // others, the prototype of the queued next build first refunds the stored
                        // metal to the owner, and only then is the store zeroed; reversing the two
                        // steps would refund nothing.
                        if ( !fgObject.IsSelfBuilding )
                            if ( fgObject.NextBuildType != ForegroundObjectType.None )
                                DatabaseContent.FgPrototypes[(int)fgObject.NextBuildType].UnitData.ReturnCostsToPlayer( fgObject.UnitData.Player, fgObject.StoredBuildMetal );
                        fgObject.NextBuildType = ForegroundObjectType.None;
                        if (!fgObject.IsSelfBuilding)
                            fgObject.SetStoredBuildResources( Mat.Zero, false);
                        if ( fgObject.IsSelectedNonSim )
                        {
                            Game.Instance.SelectedChangedNonSim = true;
                            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
                        }
                    }
                }
                break;
            case GameCommandType.SetBuyQueueLooping:
                {
                    int FgObjectNumber = GetInt( 0 );
                    ForegroundObject fgObject = Game.Instance.TryGetFgObject( FgObjectNumber );
                    if ( fgObject != null )
                    {
                        // A value of 1 in argument 1 turns looping on, and any other value turns
                        // it off. Selected objects also trigger a UI refresh.
                        fgObject.IsBuyQueueLooping = GetInt( 1 ) == 1;

                        if ( fgObject.IsSelectedNonSim )
                        {
                            Game.Instance.SelectedChangedNonSim = true;
                            Game.IsThereAnyReasonToDrawAFrameRightNow = true;
                        }
                    }
                }
                break;
            case GameCommandType.SetControlGroup:
                {
                    // Arguments are: 0 the group index, 1 the comma list of units, and 2 whether
                    // those units leave all their other groups first.
                    string[] stringIDs = GetString( 1 ).Split( new char[] { ',' } );
                    int controlGroupIndex = GetInt( 0 );
                    // There are ten groups, with indices 0 to 9. Any other index ends the command
                    // before any unit is touched.
                    if ( controlGroupIndex < 0 || controlGroupIndex >= 10 )
                        return;
                    bool shouldUnsetOtherGroupsForSelected = GetBool( 2 );
                    // Marks which groups need recalculating. The target group always does, and
                    // each group a unit is pulled out of is added during the loop.
                    bool[] controlGroupsToBeAffected = new bool[10];
                    controlGroupsToBeAffected[controlGroupIndex] = true;
                    Player whichPlayer = null;
                    foreach ( string stringID in stringIDs )
                    {
                        int id = Convert.ToInt32( stringID );

                        ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject == null )
                            continue;
                        // Ship modules are never put into control groups.
                        if ( fgObject.UnitData.Immutable.ShipType == ShipType.ShipModule )
                            continue; //cannot be in control groups!
                        // Trackers are created lazily the first time a unit joins a group.
                        if ( fgObject.ControlGroup == null )
                            fgObject.ControlGroup = new ForegroundObject.ControlGroupTracker( fgObject );
                        if ( shouldUnsetOtherGroupsForSelected )
                        {
                            for ( int i = 0; i < 10; i++ )
                            {
                                if ( fgObject.ControlGroup[i] )
                                {
                                    controlGroupsToBeAffected[i] = true;
                                    fgObject.ControlGroup.Set( i, false, false ); //Hard-removing these, we'll recalculate them below
                                }
                            }
                        }
                        // The first valid unit fixes the owning player. A unit of another player
                        // is still added to the group, but an error line is written to the control
                        // group error file.
                        if ( whichPlayer == null )
                            whichPlayer = fgObject.UnitData.Player;
                        else if ( whichPlayer != fgObject.UnitData.Player )
                            Configuration.WriteToErrorFile( "ControlGroupErrors.txt", "Control Group Belongs To Another Player!", "SetControlGroup" );

                        fgObject.ControlGroup.Set( controlGroupIndex, true, false );
                    }
                    if ( whichPlayer != null )
                    {
                        // Recalculation runs once per touched group, after all units are updated.
                        // For example, moving units from groups 2 and 5 into group 3 recalculates
                        // groups 2, 3 and 5. If no listed unit was valid, whichPlayer stays null
                        // and nothing is recalculated.
                        for ( int i = 0; i < 10; i++ )
                        {
                            if ( controlGroupsToBeAffected[i] )
                                whichPlayer.RecalculateControlGroup( i );
                        }
                    }
                }
                break;
            case GameCommandType.UnsetControlGroup:
                {
                    // Uses the same layout as setting a group, without the third flag. Each listed
                    // unit is removed from the one group, and that group is then recalculated once
                    // for the owning player.
                    string[] stringIDs = GetString( 1 ).Split( new char[] { ',' } );
                    int controlGroupIndex = GetInt( 0 );
                    if ( controlGroupIndex < 0 || controlGroupIndex >= 10 )
                        return;
                    Player whichPlayer = null;
                    foreach ( string stringID in stringIDs )
                    {
                        int id = Convert.ToInt32( stringID );

                        ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject == null )
                            continue;
                        if ( fgObject.UnitData.Immutable.ShipType == ShipType.ShipModule )
                            continue; //cannot be modules!
                        // A unit without a tracker was never in a group. It only helps fix the
                        // owning player for the recalculation.
                        if ( fgObject.ControlGroup != null )
                            fgObject.ControlGroup.Set( controlGroupIndex, false, false ); //Hard-removing, we'll recalculate them below
                        if ( whichPlayer == null )
                            whichPlayer = fgObject.UnitData.Player;
                        else if ( whichPlayer != fgObject.UnitData.Player )
                            Configuration.WriteToErrorFile( "ControlGroupErrors.txt", "Control Group Belongs To Another Player!", "SetControlGroup" );
                    }
                    if ( whichPlayer != null )
                        whichPlayer.RecalculateControlGroup( controlGroupIndex );
                }
                break;
            case GameCommandType.ScrapUnits:
                {
                    // Argument 0 lists the units to scrap. Units that no longer exist are skipped
                    // silently.
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    foreach ( string stringID in stringIDs )
                    {
                        int id = Convert.ToInt32( stringID );
                        ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject != null )
                        {
                            // Only scrappable units in Normal or Zombie status are scrapped. Any
                            // other listed unit of the UI player buzzes instead.
                            if ( fgObject.UnitData.Immutable.CanScrap && ( fgObject.ActionStatus == ActionStatus.Normal || fgObject.ActionStatus == ActionStatus.Zombie ) )
                            {
                                //AIs shouldn't get money back for their wrecking
                                if ( fgObject.UnitData.Player.Type != PlayerType.AI )
                                {
                                    // AI owners get no refund, but their stats still log the sale
                                    // and the unit still dies.
                                    FInt scrapRefundMultiplier;
                                    if ( fgObject.UnitData.Immutable.ScrapsInefficiently )
                                        scrapRefundMultiplier = FInt.FromParts(0, 1 );
                                    else
                                        scrapRefundMultiplier = FInt.FromParts(0, 100 );
                                    // The refund scales by the remaining health fraction, the
                                    // metal cost and a multiplier chosen by ScrapsInefficiently.
                                    // For example, a 1000-metal unit at half health refunds 500
                                    // times that multiplier. Negative results are clamped to zero.
                                    int metalAmt = ( (FInt)fgObject.Health / fgObject.UnitData.MaxHealth * fgObject.UnitData.MetalCost * scrapRefundMultiplier ).IntValue;
                                    if ( metalAmt < 0 )
                                        metalAmt = 0;
                                    Player player = Game.Instance.players[fgObject.UnitData.PlayerNumber];
                                    player.StoredMetal += metalAmt;
                                }
                                Game.Instance.players[fgObject.UnitData.PlayerNumber].Stats.LogSoldShip();
                                // The death cause records whether the unit was scrapped out of
                                // cold storage.
                                if ( fgObject.ColdStoragePlanet != null )
                                    fgObject.Die( DeathCause.ScrapCommand_FromColdStorage, null );
                                else
                                    fgObject.Die( DeathCause.ScrapCommand_NotFromColdStorage, null );
                            }
                            else if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                        }
                    }
                }
                break;
            case GameCommandType.IntializePlanetDecolonization:
                {
                    // Argument 0 is the planet index, which is checked against the planet list.
                    int planetNumber = GetInt( 0 );
                    if ( planetNumber < 0 || planetNumber >= Game.Instance.planets.Count )
                        return;
                    Planet planet = Game.Instance.planets[planetNumber];
                    if ( planet == null )
                        return;
                    // Only planets whose command station belongs to a player number below 8 can be
                    // decolonized.
                    if ( planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.PlayerNumber >= 8 )
                        return; //nothing to decolonize
                    // A scheduled second that is at or after the current second means a
                    // decolonization is already pending, so a repeated request cannot push the
                    // timer back.
                    if ( planet.DecolonizingAtGameSecond >= Game.Instance.GameSecond )
                        return; //something is already going on with this planet, ABORT!

                    // Schedules the decolonization 120 game seconds after the current second. For
                    // example, a request executed at second 500 sets 620.
                    planet.DecolonizingAtGameSecond =  Game.Instance.GameSecond + 120;//technically, this will be 2 mins from the time it was received
                }
                break;
            case GameCommandType.DoAIReinforcementsDonation:
                {
                    // Argument 0 is the player and 1 a 64-bit amount, read with GetInt64 so that
                    // large values are not truncated.
                    int playerNumber = GetInt( 0 );
                    long amt = GetInt64( 1 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    FInt amtF = FInt.Create(amt, false );
                    // The donation is offered to strategic reserves first. Whatever they do not
                    // absorb comes back as leftover, and subtracting it leaves only the absorbed
                    // part in amtF for the surplus below.
                    FInt leftover = StrategicReservesLogic.Instance.ProcessDonationFromReinforcements( player, amtF, null );
                    amtF -= leftover;
                    if ( amtF > 0 )
                    {
                        // The absorbed amount is scaled by the player's AI tech level and split
                        // between wave surplus and CPA surplus by two fixed multipliers. Nothing
                        // is added when nothing was absorbed.
                        player.SurplusWaveStrengthDonatedFromReinforcements += amtF * player.AITechLevel * FInt.FromParts(0, 900 );
                        player.SurplusCPAStrengthDonatedFromReinforcements += amtF * player.AITechLevel * FInt.FromParts(0, 100 );
                    }
                }
                break;
            case GameCommandType.ChangeAllySettings:
                {
                    // Four booleans, in fixed order, set the enclave behaviour flags on the shared
                    // roaming-enclave logic instance. The settings are global, not per player.
                    MinorFactionLogic_RoamingEnclaves.Instance.AllowedToDefendHomeworld = GetBool( 0 );
                    MinorFactionLogic_RoamingEnclaves.Instance.AllowedToDefendOtherPlanets = GetBool( 1 );
                    MinorFactionLogic_RoamingEnclaves.Instance.AllowedToAssistAttacks = GetBool( 2 );
                    MinorFactionLogic_RoamingEnclaves.Instance.AllowedToAttackIndependently = GetBool( 3 );
                }
                break;
            case GameCommandType.AIReplaceModule:
                {
                    // Arguments are: 0 the number for the new module, 1 the parent, 2 the slot, 3
                    // the type the old module is expected to have, and 4 the new module type.
                    int parentFgObjectNumber = GetInt( 1 );
                    if ( parentFgObjectNumber < 0 )
                        return;
                    ForegroundObject fgObj = Game.Instance.TryGetFgObject( parentFgObjectNumber );
                    if ( fgObj == null )
                        return;
                    if ( fgObj.Modules == null || fgObj.CurrentPlanet == null )
                        return;
                    int moduleSlot = GetInt( 2 );
                    if ( moduleSlot < 0 )
                        return;
                    // The slot must index the parent's module array. A parent not on a planet, or
                    // one without modules, is rejected above.
                    if ( fgObj.Modules.Length <= moduleSlot )
                        return;
                    ForegroundObject oldModule = fgObj.Modules[moduleSlot];
                    if ( oldModule != null )
                    {
                        // The old module is removed only if it still has the expected type. A
                        // request that no longer matches the slot cannot destroy a different
                        // module.
                        ForegroundObjectType expectedOldModuleType = (ForegroundObjectType)GetInt( 3 );
                        if ( oldModule.UnitData.Immutable.Type == expectedOldModuleType )
                        {
                            // The removal is logged as a sale and the module dies. Its parent link
                            // and slot are then cleared, so the slot reads as empty for the check
                            // below.
                            Game.Instance.players[oldModule.UnitData.PlayerNumber].Stats.LogSoldShip();
                            oldModule.Die( DeathCause.AIModuleBeingReplaced, null );
                            oldModule.ParentShip = null;
                            fgObj.Modules[moduleSlot] = null;
                            oldModule.IsAIRefreshNeededNonSim = true;
                            fgObj.IsAIRefreshNeededNonSim = true;
                        }
                    }

                    // A new module is created only in an empty slot. If the old module had an
                    // unexpected type, the slot stays occupied and nothing is built.
                    if ( fgObj.Modules[moduleSlot] == null )
                    {
                        int fgObjectNumber = GetInt( 0 );
                        ForegroundObjectType newModuleType = (ForegroundObjectType)GetInt( 4 );

                        // The new module is created at the parent's centre and planet, under the
                        // parent's owner and status, with the parent and slot passed along.
                        ForegroundObject newModule = Game.Instance.AddFgObject( fgObjectNumber, fgObj.LocationCenter.X, fgObj.LocationCenter.Y, fgObj.CurrentPlanet, newModuleType, fgObj.UnitData.PlayerNumber,
                                                                         false, false, false, true, false, true, true, fgObj.ActionStatus, fgObj, moduleSlot, false );
                        if ( newModule != null )
                        {
                            // Score rises only for types flagged as affecting build score. Fade-in
                            // restarts at zero unless all processing is skipped for the type.
                            if ( newModule.UnitData.Immutable.EffectsLostBuiltAndScore )
                                fgObj.UnitData.Player.Score += newModule.UnitData.Immutable.BuildScore;
                            if ( !newModule.UnitData.Immutable.IsAllProcessingSkipped )
                                newModule.FadeInAmount = 0;
                            fgObj.IsAIRefreshNeededNonSim = true;
                        }
                    }
                }
                break;
            case GameCommandType.AICreateBarracks:
                {
                    // Arguments are: 0 the new number, 1 the type, 2 the player, 3 the planet, 4
                    // and 5 the position, 6 a comma list of contained unit types, and optionally 7
                    // a priority signal.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int planetNumber = GetInt( 3 );
                    int playerNumber = GetInt( 2 );
                    ForegroundObjectType fgObjectType = (ForegroundObjectType)GetInt( 1 );
                    string[] subObjectsAsString = GetString( 6 ).Split( new char[] { ',' } );
                    int planetPriority = 0;
                    // The priority argument is optional. Shorter commands leave it at 0, which
                    // matches neither special value below.
                    if ( Data.Length > 7 )
                        planetPriority = GetInt( 7 );
                    // Here the planet index is only checked for being negative; the upper bound is
                    // checked just below.
                    if ( planetNumber < 0 || playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;


                    if ( Game.Instance.planets.Count > planetNumber )
                    {
                        Planet planet = Game.Instance.planets[planetNumber];
                        Player player = Game.Instance.players[playerNumber];
                        ForegroundObject newFgObj = Game.Instance.AddFgObject( fgObjectNumber, GetInt( 4 ), GetInt( 5 ), planet, fgObjectType, playerNumber, false, 
                            false, false, true, 
                            false, true, true, ActionStatus.Normal, null, -1, false );
                        if ( newFgObj != null )
                        {

                            // Two negative values act as signals: -570 enlists the new unit in the
                            // threat fleet, and -45 marks it as special forces. Any other value
                            // has no effect.
                            switch ( planetPriority )
                            {
                                case -570:
                                    ThreatFleetLogic.Instance.EnlistUnit( newFgObj );
                                    break;
                                case -45:
                                    newFgObj.AIBehaviorType = AIBehaviorType.SpecialForces;
                                    break;
                            }

                            if ( newFgObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                                player.Score += newFgObj.UnitData.Immutable.BuildScore;
                            // Any contained list is replaced with the parsed types. Entries are
                            // converted only here, after the barracks exists, so a non-numeric
                            // entry throws with the barracks already created.
                            newFgObj.BarracksContainedUnits = new List<ForegroundObjectType>();
                            foreach ( string indexStr in subObjectsAsString )
                                newFgObj.BarracksContainedUnits.Add( (ForegroundObjectType)Convert.ToInt32( indexStr ) );
                        }
                    }
                }
                break;
            case GameCommandType.StopUnit:
                {
                    // Each listed unit has its commands cleared and its destination pinned to
                    // where it stands. Its preferred targets and formation offsets are dropped,
                    // and any unloading is cancelled.
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    foreach ( string stringID in stringIDs )
                    {
                        int id = Convert.ToInt32( stringID );
                        ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject != null )
                        {
                            fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                            fgObject.SetDestination( fgObject.LocationCenter, false, true );
                            fgObject.PreferredTargetType = ForegroundObjectType.None;
                            fgObject.PreferredTargetUnitType = null;
                            // Zeroing the offsets means the next formation move recomputes them
                            // from the unit's position, because the move helper only sets offsets
                            // that are both zero.
                            fgObject.FormationOffsetX = 0;
                            fgObject.FormationOffsetY = 0;
                            fgObject.Unloading = false;
                            if ( fgObject.TransportUnloadQueue != null )
                                fgObject.TransportUnloadQueue.Clear();
                        }
                    }
                }
                break;
            case GameCommandType.CancelUnload:
                {
                    // This only stops unloading and empties the unload queue; movement and other
                    // commands are left alone.
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    foreach ( string stringID in stringIDs )
                    {
                        int id = Convert.ToInt32( stringID );
                        ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject != null )
                        {
                            fgObject.Unloading = false;
                            if ( fgObject.TransportUnloadQueue != null )
                                fgObject.TransportUnloadQueue.Clear();
                        }
                    }
                }
                break;
            case GameCommandType.SetWormholePath:
                {
                    // Argument 1 is either 'A' followed by one destination planet number, for
                    // auto-pathing, or a colon list of planet numbers forming an explicit path.
                    // Argument 0 is the comma list of units. An empty string in either ends the
                    // command.
                    string planetNumbers = GetString( 1 );
                    if ( planetNumbers == "" )
                        return;
                    string stringIDs = GetString( 0 );
                    if ( stringIDs == "" )
                        return;
                    string[] stringIDArray = stringIDs.Split( new char[] { ',' } );
                    int id;
                    // Arguments are: 2 the waypoint, 3 whether to append after existing commands,
                    // and 4 attack-move. Optional 5 is the planet priority and optional 6 the
                    // friendly-planets limit, which default to 0 and true.
                    int attackMove = GetInt( 4 );
                    int waypoint = GetInt( 2 );
                    bool writeParsedPath = GetInt( 3 ) == 1;
                    int planetPriority = 0;
                    if ( Data.Length > 5 )
                        planetPriority = GetInt( 5 );
                    bool limitToFriendlyPlanets = true;
                    if ( Data.Length > 6 )
                        limitToFriendlyPlanets = GetInt( 6 ) == 1;
                    // Cleared by any AI or minor-faction unit in the selection. That turns off the
                    // friendly-planet restriction and the other human-only path option for every
                    // group in the command.
                    bool allSelectedUnitsAreHumanNonMinorFaction = true;
                    // Limits the failure message and buzz to one per command across all units.
                    bool playedNoticeSound = false;

                    // Auto-path branch: units are grouped by the planet their path starts from,
                    // and one shortest path is computed per group.
                    if ( planetNumbers.StartsWith( "A" ) ) //( autopath and disregard previous commands)
                    {
                        Planet destPlanet = null;
                        try
                        {
                            // Strips the marker and parses the rest. A bad number, or an index
                            // outside the planet list, throws, and the empty catch ends the
                            // command.
                            int planetNumber = Convert.ToInt32( planetNumbers.Replace( "A", "" ) );
                            destPlanet = Game.Instance.planets[planetNumber];
                        }
                        catch { return; } //ABORT; invalid planet
                        if ( destPlanet == null || destPlanet.IsObstacle )
                            return; //auto-path move doesn't really  work to an obstacle

                        bool anySelectedUnitIsNotScout = false;
                        UnitCommand previousCommandForShiftQueuedUnits = null;

                        // Units that start on the same planet share one path search instead of
                        // each running their own.
                        Dictionary<Planet, List<ForegroundObject>> pathStartToFGObjectsList = new Dictionary<Planet, List<ForegroundObject>>();

                        Planet pathStart = null;
                        List<ForegroundObject> workingFGObjectList = null;

                        foreach ( string stringID in stringIDArray )
                        {
                            id = Convert.ToInt32( stringID );
                            ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                            if ( fgObject == null )
                                continue;

                            // Debug logging is written only for the one unit number that the AI
                            // debug setting names.
                            bool isDebugTarget = AILoop.Debug_LogAILogicConcerningUnitID == fgObject.FGObjectNumber;
                            if ( isDebugTarget )
                            {
                                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                    .Add( "***GameCommand.Execute:SetWormholePath (auto-path branch) with FGObjectNumber " ).Add( fgObject.FGObjectNumber ).Add( System.Environment.NewLine )
                                    .Add( "Target Planet: " ).Add( destPlanet.Name ).Add( " " ).Add( destPlanet.PlanetNumber ).Add( System.Environment.NewLine );
                            }
                            // Any non-scout in the selection switches off the scout-only path
                            // option for every start group.
                            if ( !fgObject.UnitData.Immutable.IsScout )
                                anySelectedUnitIsNotScout = true;
                            if ( fgObject.UnitData.Player.Type == PlayerType.AI || fgObject.ActionStatus == ActionStatus.MinorFaction )
                                allSelectedUnitsAreHumanNonMinorFaction = false;

                            // Units on a planet with enemy black hole machines are dropped from
                            // the order unless they are immune.
                            if ( fgObject.CurrentRollup != null && fgObject.CurrentRollup.EnemyBlackHoleMachines.Count > 0
                                 && !fgObject.UnitData.Immutable.IsImmuneToBlackHoleMachines )
                            {
                                // The message and buzz go to the UI player only for their own
                                // human, non-minor-faction units, and only once per command.
                                if ( !playedNoticeSound
                                    && fgObject.UnitData.Player.Type != PlayerType.AI
                                    && fgObject.UnitData.Immutable.MinorFactionStance == MinorFactionStance.NONE
                                    && fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                {
                                    ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WormholeOrderFailed_BlackHoleMachine" ) );
                                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                    playedNoticeSound = true;
                                }
                                if ( isDebugTarget )

                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "excluding unit from wormhole order due to black hole machine" ).Add( System.Environment.NewLine );
                                }
                                continue; //skip this unit in autopath
                            }

                            // A destination marked offroad accepts only hero ships; other units
                            // are dropped.
                            if ( destPlanet.IsOffroad && !fgObject.UnitData.Immutable.IsHeroShip )
                            {
                                if ( !playedNoticeSound
                                    && fgObject.UnitData.Player.Type != PlayerType.AI
                                    && fgObject.UnitData.Immutable.MinorFactionStance == MinorFactionStance.NONE
                                    && fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                {
                                    ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WormholeOrderFailed_ChampionOnlyWormhole" ) );
                                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                    playedNoticeSound = true;
                                }
                                if ( isDebugTarget )

                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "excluding unit from wormhole order due to champion-only wormhole" ).Add( System.Environment.NewLine );
                                }
                                continue; //skip this unit in autopath
                            }

                            // Waypoint -67 means only units without commands accept the order.
                            // Units that already have commands are skipped.
                            if ( waypoint == -67 && fgObject.CurrentCommands != null && fgObject.CurrentCommands.Count > 0 )
                            {
                                //this is a special signal saying, don't give the command if there are already commands
                                if ( isDebugTarget )
                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "excluding unit from wormhole order due to already having commands and no override signal included in command" ).Add( System.Environment.NewLine );
                                }
                                continue;
                            }
                            if ( !fgObject.GetEffectiveCanGoThroughWormholes() )
                            {
                                if ( isDebugTarget )
                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "excluding unit from wormhole order due to GetEffectiveCanGoThroughWormholes() returning false" ).Add( System.Environment.NewLine );
                                }
                                continue;
                            }
                            // A unit is skipped only when it cannot move and cannot set a gather
                            // point, and it also has no buy categories, has no build queue, or is
                            // barred from gather points despite its buy menu.
                            if ( fgObject.UnitData.MoveSpeed <= 0
                                 && !fgObject.UnitData.Immutable.CanSetGatherPoint
                                 && ( fgObject.UnitData.Immutable.BuyCategories.Length == 0 || !fgObject.UnitData.Immutable.HasBuildQueue || fgObject.UnitData.Immutable.CanNotSetGatherPointDespiteBuyMenu )
                                 )
                            {
                                //auto-wormholing not allowed for this object because it is entirely immobile and cannot produce other units
                                if ( isDebugTarget )
                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "excluding unit from wormhole order due to being immobile and not being able to set a gather-point for constructed units" ).Add( System.Environment.NewLine );
                                }
                                continue;
                            }

                            // By default the path starts at the planet the unit is on now.
                            pathStart = fgObject.CurrentPlanet;//might change below by the extend-path logic... otherwise is where the current guy is at
                            previousCommandForShiftQueuedUnits = null;
                            // When appending, a final queued wormhole command moves the start to
                            // that command's target planet, so the new path continues from where
                            // the queue already ends. For example, a unit on planet 3 with a
                            // queued jump to 7 gets a path from 7.
                            if ( writeParsedPath && fgObject.CurrentCommands != null && fgObject.CurrentCommands.Count > 0 )
                            {
                                //we're supposed to make this path extend from where the unit ends up after the initial command
                                //so we need to set the pathStart to where the unit currently ends up with everything
                                previousCommandForShiftQueuedUnits = fgObject.CurrentCommands[fgObject.CurrentCommands.Count - 1];
                                if ( previousCommandForShiftQueuedUnits.Type == UnitCommandType.Wormhole )
                                    pathStart = previousCommandForShiftQueuedUnits.TargetPlanet;
                            }

                            // A unit with no current planet, and no queued wormhole to replace it,
                            // has no start planet and is skipped.
                            if ( pathStart == null )
                            {
                                if ( isDebugTarget )
                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "excluding unit from wormhole order due to wormhole-planet == null" ).Add( System.Environment.NewLine );
                                }
                                continue;
                            }

                            // Adds the unit to the list for its start planet, creating that list
                            // on first use.
                            if ( !pathStartToFGObjectsList.ContainsKey( pathStart ) )
                                pathStartToFGObjectsList[pathStart] = new List<ForegroundObject>();
                            workingFGObjectList = pathStartToFGObjectsList[pathStart];
                            workingFGObjectList.Add( fgObject );

                            if ( isDebugTarget )
                            {
                                Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                    .Add( "no exclusion rule found, so adding unit to this planet group for auto-pathing" ).Add( System.Environment.NewLine );
                            }
                        }

                        foreach ( KeyValuePair<Planet, List<ForegroundObject>> kvp in pathStartToFGObjectsList )
                        {
                            if ( kvp.Value == null || kvp.Value.Count == 0 )
                                continue;
                            // A group already at the destination gets no order, and its existing
                            // commands are left untouched.
                            if ( kvp.Key == destPlanet )
                                continue; //no moving needed, he's already there
                            // The first unit's owner stands for the whole group in the path
                            // search. The flags come from the selection-wide booleans worked out
                            // above.
                            List<Planet> path = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim( kvp.Key, destPlanet, kvp.Value[0].UnitData.PlayerNumber,
                                           allSelectedUnitsAreHumanNonMinorFaction && limitToFriendlyPlanets, false, allSelectedUnitsAreHumanNonMinorFaction, false, !anySelectedUnitIsNotScout );
                            foreach ( ForegroundObject workingObj in kvp.Value )
                            {
                                bool isDebugTarget = AILoop.Debug_LogAILogicConcerningUnitID == workingObj.FGObjectNumber;
                                if ( isDebugTarget )
                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                        .Add( "now giving auto-path order to the planet-group including FGObjectNumber " ).Add( workingObj.FGObjectNumber ).Add( System.Environment.NewLine )
                                        .Add( "Path Length " ).Add( path.Count ).Add( ":" );
                                    for ( int i = 0; i < path.Count; i++ )
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                            .Add( "Target Planet: " ).Add( path[i].Name ).Add( " " ).Add( path[i].PlanetNumber ).Add( System.Environment.NewLine );
                                }
                                int commandCountBefore;
                                // Without the append flag, the unit's old orders are cleared so
                                // the path replaces them.
                                if ( !writeParsedPath )
                                {
                                    workingObj.ClearCommands( true, true, this.AICommand > 0, true );
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                                .Add( "clearing existing commands before adding wormhole commands" ).Add( System.Environment.NewLine );
                                    }
                                }
                                // Comparing the command count before and after tells whether
                                // AddCommand accepted any command. Only then does the wormhole
                                // sound play for a UI-player unit.
                                commandCountBefore = workingObj.CurrentCommands == null ? 0 : workingObj.CurrentCommands.Count;
                                foreach ( Planet planetToGoTo in path )
                                {
                                    UnitCommand newCommand = UnitCommand.Create();
                                    // Each planet on the path becomes one wormhole command
                                    // carrying the same waypoint, attack-move and priority values.
                                    newCommand.Fill( UnitCommandType.Wormhole, planetToGoTo.PlanetNumber, waypoint, attackMove, planetPriority );
                                    workingObj.AddCommand( newCommand, true, this.AICommand > 0 );
                                }

                                if ( ( workingObj.CurrentCommands == null ? 0 : workingObj.CurrentCommands.Count ) > commandCountBefore )
                                {
                                    if ( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) == workingObj.UnitData.PlayerNumber )
                                        Game.Instance.PlaySound( "Wormhole", SoundType.Interface );
                                }
                            }
                        }
                    }
                    else
                    {

                        // Explicit-path branch: every unit gets the same planet list. For example,
                        // '4:9:12' becomes three hops.
                        string[] planetIndices = planetNumbers.Split( new char[] { ':' } );
                        Planet planetToGoTo;
                        int planetIndex;
                        int commandCountBefore = 0;
                        foreach ( string stringID in stringIDArray )
                        {
                            id = Convert.ToInt32( stringID );
                            ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                            if ( fgObject != null )
                            {
                                bool isDebugTarget = AILoop.Debug_LogAILogicConcerningUnitID == fgObject.FGObjectNumber;
                                if ( isDebugTarget )
                                {
                                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID.Add( "***GameCommand.Execute:SetWormholePath (specified-path branch) with FGObjectNumber " ).Add( fgObject.FGObjectNumber ).Add( System.Environment.NewLine );
                                }
                                if ( fgObject.CurrentRollup != null && fgObject.CurrentRollup.EnemyBlackHoleMachines.Count > 0
                                     && !fgObject.UnitData.Immutable.IsImmuneToBlackHoleMachines )
                                {
                                    if ( !playedNoticeSound
                                        && fgObject.UnitData.Player.Type != PlayerType.AI
                                        && fgObject.UnitData.Immutable.MinorFactionStance == MinorFactionStance.NONE
                                        && fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                    {
                                        ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WormholeOrderFailed_BlackHoleMachine" ) );
                                        Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                        playedNoticeSound = true;
                                    }
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                            .Add( "excluding unit from wormhole order due to black hole machine on current planet" ).Add( System.Environment.NewLine );
                                    }
                                    continue; //skip this unit
                                }

                                if ( waypoint == -67 && fgObject.CurrentCommands != null && fgObject.CurrentCommands.Count > 0 )
                                {
                                    //this is a special signal saying, don't give the command if there are already commands
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                            .Add( "excluding unit from wormhole order due to already having commands and no override signal included in command" ).Add( System.Environment.NewLine );
                                    }
                                    continue;
                                }
                                // Unlike the auto-path branch, these refusals buzz for each
                                // affected UI-player unit rather than once per command.
                                if ( !fgObject.GetEffectiveCanGoThroughWormholes() )
                                {
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                            .Add( "excluding unit from wormhole order due to GetEffectiveCanGoThroughWormholes() returning false" ).Add( System.Environment.NewLine );
                                    }
                                    if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                        Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                    continue;
                                }
                                if ( fgObject.UnitData.MoveSpeed <= 0
                                     && !fgObject.UnitData.Immutable.CanSetGatherPoint
                                     && ( fgObject.UnitData.Immutable.BuyCategories.Length == 0 || !fgObject.UnitData.Immutable.HasBuildQueue || fgObject.UnitData.Immutable.CanNotSetGatherPointDespiteBuyMenu ) )
                                {
                                    //auto-wormholing not allowed for this object because it is entirely immobile and cannot produce other units
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                            .Add( "excluding unit from wormhole order due to being immobile and not being able to set a gather-point for constructed units" ).Add( System.Environment.NewLine );
                                    }
                                    if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                        Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                    continue;
                                }

                                bool championOnly = false;

                                int planetIndex2;
                                // The whole path is scanned first: any offroad planet on it rules
                                // the path out for a non-hero unit. Entries that fail to parse or
                                // to index a planet are passed over by the empty catch.
                                foreach ( string stringPlanetIndex in planetIndices ) //see if we can use this path
                                {
                                    try
                                    {
                                        planetIndex2 = Convert.ToInt32( stringPlanetIndex );
                                        planetToGoTo = Game.Instance.planets[planetIndex2];
                                        if ( planetToGoTo.IsOffroad && !fgObject.UnitData.Immutable.IsHeroShip )
                                        {
                                            championOnly = true;
                                            break;
                                        }
                                    }
                                    catch { }
                                }
                                if ( championOnly )
                                {
                                    if ( !playedNoticeSound
                                        && fgObject.UnitData.Player.Type != PlayerType.AI
                                        && fgObject.UnitData.Immutable.MinorFactionStance == MinorFactionStance.NONE
                                        && fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                    {
                                        ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WormholeOrderFailed_ChampionOnlyWormhole" ) );
                                        Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                        playedNoticeSound = true;
                                    }
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                            .Add( "excluding unit from wormhole order due to champion-only wormhole on path" ).Add( System.Environment.NewLine );
                                    }
                                    continue; //skip this unit, because he's not allowed to use this path
                                }

                                // Without the append flag, old orders are cleared before the path
                                // is added, as in the auto-path branch.
                                if ( !writeParsedPath )
                                {
                                    fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                                    if ( isDebugTarget )
                                    {
                                        Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                                                .Add( "clearing existing commands before adding wormhole commands" ).Add( System.Environment.NewLine );
                                    }
                                }
                                commandCountBefore = fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count;
                                // Each entry that parses becomes a wormhole command by planet
                                // number, and entries that fail to parse are skipped by the catch.
                                // The sound below plays only if at least one command was accepted.
                                foreach ( string stringPlanetIndex in planetIndices )
                                {
                                    try
                                    {
                                        planetIndex = Convert.ToInt32( stringPlanetIndex );
                                        UnitCommand newCommand = UnitCommand.Create();
                                        newCommand.Fill( UnitCommandType.Wormhole, planetIndex, waypoint, attackMove, planetPriority );
                                        fgObject.AddCommand( newCommand, true, this.AICommand > 0 );
                                    }
                                    catch { }
                                }
                                if ( ( fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count ) > commandCountBefore )
                                {
                                    if ( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) == fgObject.UnitData.PlayerNumber )
                                        Game.Instance.PlaySound( "Wormhole", SoundType.Interface );
                                }
                            }
                        }
                    }
                }
                break;
            case GameCommandType.AdjustBuyQueue:
                {
                    // Arguments are: 0 the factory, 1 the build type, 2 the quantity change, and 3
                    // the position change. Optional 4 is the planet priority, defaulting to -1,
                    // and optional 5 is a count followed by that many integers.
                    int FgObjectNumber = GetInt( 0 );
                    ForegroundObject fgObject = Game.Instance.TryGetFgObject( FgObjectNumber );
                    if ( fgObject != null )
                    {
                        // Skips factories that are not on a planet or are already marked for
                        // removal.
                        if ( fgObject.CurrentPlanet != null && !fgObject.ToBeRemoved )
                        {
                            ForegroundObjectType buildType = (ForegroundObjectType)GetInt( 1 );
                            int quantity = GetInt( 2 );
                            int position = GetInt( 3 );

                            int planetPriority = -1;
                            if ( Data.Length > 4 )
                                planetPriority = GetInt( 4 );

                            List<int> whichFactoriesToAppendTo = null;
                            if ( Data.Length > 5 )
                            {
                                // Reads listLength values starting at index 6. For example,
                                // argument 5 = 2 with arguments 6 = 0 and 7 = 3 yields the list
                                // [0, 3].
                                int listLength = GetInt( 5 );
                                whichFactoriesToAppendTo = new List<int>();
                                for ( int i = 0; i < listLength; i++ )
                                    whichFactoriesToAppendTo.Add( GetInt( 6 + i ) );
                            }

                            // A non-zero quantity takes priority. With zero quantity, a non-zero
                            // position moves the entry, and its sign chooses the direction. If
                            // both are zero, nothing happens.
                            if ( quantity != 0 )
                                fgObject.AdjustBuyQueue( buildType, quantity, planetPriority, whichFactoriesToAppendTo );
                            else if ( position != 0 )
                                fgObject.AdjustBuyQueuePosition( buildType, position > 0, planetPriority );
                        }
                    }
                }
                break;
            case GameCommandType.AIBuyShip:
                {
                    // Arguments are: 0 the new number, 1 the type, 2 the player, 3 the planet, 4
                    // and 5 the position, 6 a target object number or a negative signal, and
                    // optionally 7 a value for the astro-train logic.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int planetNumber = GetInt( 3 );
                    int playerNumber = GetInt( 2 );
                    ForegroundObjectType fgObjectType = (ForegroundObjectType)GetInt( 1 );
                    int inheritFormationsFrom = -1;
                    if ( Data.Length > 7 )
                        inheritFormationsFrom = GetInt( 7 );
                    if ( planetNumber < 0 || playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;

                    //negative values in the target slot are special behavior signals rather than object numbers
                    int targetFGObjectID = GetInt( 6 );
                    // Signals -34, -35, -38 and -33 all make the unit non-solo on creation. Of
                    // these, -35 and -38 also force Normal or Zombie status afterwards. Signal -97
                    // creates it as minor faction, and -45, -570, -460, -165 and -48 set behaviour
                    // below.
                    bool overrideIfConstructedAtMinorFactionPlanet = targetFGObjectID == -34;
                    bool forceNormal = targetFGObjectID == -35;
                    bool forceZombie = targetFGObjectID == -38;
                    bool forceNonSoloOnCreation = overrideIfConstructedAtMinorFactionPlanet | forceNormal | forceZombie
                        | targetFGObjectID == -33;

                    if ( Game.Instance.planets.Count > planetNumber )
                    {
                        Planet planet = Game.Instance.planets[planetNumber];
                        // The lookup runs even for negative signals. Only a non-negative target
                        // that no longer exists ends the command, so a purchase meant to guard a
                        // lost target is dropped.
                        ForegroundObject targetFG = Game.Instance.TryGetFgObject( targetFGObjectID );
                        if ( targetFGObjectID >= 0 && targetFG == null )
                            return;

                        bool overrideLimit = false;
                        Player player = Game.Instance.players[playerNumber];
                        if ( player != null )
                        {
                            // The player must have this unit type. A type flagged to override the
                            // per-planet AI cap lifts the 5000-unit limit below.
                            if ( player.UnitTypes[(int)fgObjectType] == null )
                                return;
                            ForegroundUnitType ut = player.UnitTypes[(int)fgObjectType];
                            if ( ut.Immutable.OverridesAbsoluteAIPerPlanetShipCap )
                                overrideLimit = true;

                            // A guard target that cannot take another guard of this type also
                            // cancels the purchase.
                            if ( targetFG != null && !targetFG.GetCanHaveAdditionalGuardOfType( fgObjectType ) )
                                return;
                        }

                        // The purchase is refused when the planet's TeamUnits[1] allied list holds
                        // more than 5000 units, unless the type overrides the cap.
                        if ( !overrideLimit && planet.TeamUnits[1].AlliedUnits.Count > 5000 )
                            return;

                        // Both non-solo creation flags take the combined signal, and only -97
                        // selects MinorFaction status.
                        ForegroundObject newFgObj = Game.Instance.AddFgObject( fgObjectNumber, GetInt( 4 ), GetInt( 5 ), planet, fgObjectType, playerNumber, false,
                            false, false, true,
                            false, forceNonSoloOnCreation, forceNonSoloOnCreation,
                            targetFGObjectID == -97 ? ActionStatus.MinorFaction : ActionStatus.Normal,
                            null, -1, false );
                        if ( newFgObj == null )
                            return;

                        if ( newFgObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                            player.Score += newFgObj.UnitData.Immutable.BuildScore;
                        if ( !newFgObj.UnitData.Immutable.IsAllProcessingSkipped )
                            newFgObj.FadeInAmount = 0;

                        // An existing target makes the new unit guard it.
                        if ( targetFG != null )
                        {
                            newFgObj.SetGuardingObject( targetFG, true );
                        }
                        if ( targetFGObjectID == -45 )
                            newFgObj.AIBehaviorType = AIBehaviorType.SpecialForces;
                        else if ( targetFGObjectID == -570 )
                            ThreatFleetLogic.Instance.EnlistUnit( newFgObj );
                        else if ( targetFGObjectID == -460 )
                            newFgObj.AIBehaviorType = AIBehaviorType.StrategicReserve;
                        else if ( targetFGObjectID == -165 )
                            newFgObj.AIBehaviorType = AIBehaviorType.Normal;
                        else if ( targetFGObjectID == -48 )
                        {
                            newFgObj.AIBehaviorType = AIBehaviorType.Normal;
                            newFgObj.SetIsFreeRoaming( true );
                        }

                        // The status override runs after creation and behaviour setup, so a -38
                        // unit ends as Zombie and a -35 unit as Normal.
                        if ( forceNormal )
                            newFgObj.ActionStatus = ActionStatus.Normal;
                        else if ( forceZombie )
                            newFgObj.ActionStatus = ActionStatus.Zombie;

                        // A new command station takes control of its planet for its owner.
                        if ( newFgObj.UnitData.Immutable.ShipType == ShipType.Command_Station && newFgObj.CurrentPlanet != null )
                            newFgObj.CurrentPlanet.SetControllingPlayer( newFgObj.UnitData.PlayerNumber );

                        // A non-negative argument 7 hands the new unit and that value to the
                        // astro-train logic.
                        if ( inheritFormationsFrom >= 0 )
                            AIPlotLogic_AstroTrains.Instance.HandleCreationOfTrainForGroup( newFgObj, inheritFormationsFrom );

                        // Build stats are logged only for non-AI owners of Normal units.
                        if ( player.Type != PlayerType.AI && newFgObj.ActionStatus == ActionStatus.Normal )
                            player.Stats.LogBuiltShip( newFgObj.UnitData.Immutable.Type );

                        //if there are non-AI planets linked to this one, announce the new unit
                        if ( newFgObj.UnitData.Immutable.SendsChatMessageOnCreation && newFgObj.UnitData.Player.Type == PlayerType.AI && planet != null && Game.Instance.GameSecond > 0 )
                        {
                            // Announces the unit only if some neighbouring planet has no command
                            // station or has one not owned by an AI; the loop stops at the first
                            // such planet. It also requires the creation-message flag, AI
                            // ownership, a planet and a game clock past zero, so units placed at
                            // second 0 stay silent.
                            bool hasAlienLink = false;
                            foreach ( Planet checkPlanet in planet.LinkedPlanets )
                            {
                                if ( checkPlanet.OrbitalCommandStation == null || checkPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                                {
                                    hasAlienLink = true;
                                    break;
                                }
                            }

                            if ( hasAlienLink )
                                ZenmevelGUIManager.Instance.AddLocalMessage( newFgObj.UnitData.Immutable.TypeName + Language.Current.GetValue( "ShipAddedOn" ) + planet.Name );
                        }

                        // A new hero ship queues one module for each non-empty slot of its owner's
                        // last chosen loadout, mapped through
                        // GetAutoUpgradeModuleTypeForBaseModuleType and aimed at that slot index.
                        // For example, a loadout of [None, X] queues only slot 1.
                        if ( newFgObj.UnitData.Immutable.IsHeroShip )
                        {
                            ForegroundObjectType ft;
                            for ( int i = 0; i < newFgObj.UnitData.Player.LastChosenHeroUnitModuleLoadout.Count; i++ )
                            {
                                ft = newFgObj.UnitData.Player.LastChosenHeroUnitModuleLoadout[i];
                                if ( ft == ForegroundObjectType.None )
                                    continue;
                                ft = newFgObj.UnitData.GetAutoUpgradeModuleTypeForBaseModuleType( ft );
                                List<int> positions = new List<int>();
                                positions.Add( i );
                                newFgObj.AdjustBuyQueue( ft, 1, -1, positions );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.RebuildShip:
                {
                    // Arguments are: 0 the number for the rebuilt object, 1 the dying object, and
                    // 2 the builder.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int dyingObjectNumber = GetInt( 1 );
                    int builderNumber = GetInt( 2 );
                    // If either object is building itself, or is fading out while not fully faded
                    // in, the command ends; StopIfSelfBuilding also buzzes for the UI player.
                    // Otherwise each existing object is flagged for an AI refresh.
                    if ( StopIfSelfBuilding( dyingObjectNumber ) || StopIfSelfBuilding( builderNumber ) )
                        return;
                    ForegroundObject dyingObject = Game.Instance.TryGetFgObject( dyingObjectNumber );
                    ForegroundObject builder = Game.Instance.TryGetFgObject( builderNumber );
                    if ( dyingObject != null && builder != null )
                    {
                        // The dying object must be on a planet, not yet removed, and have a
                        // rebuild type. The builder must be alive and not removed.
                        if ( dyingObject.CurrentPlanet != null && !dyingObject.ToBeRemoved && builder.Health > 0 && !builder.ToBeRemoved && dyingObject.UnitData.Immutable.RebuildsInto != ForegroundObjectType.None )
                        {
                            // Some types can be rebuilt only when a command station of the owner's
                            // team is on the planet.
                            if ( dyingObject.UnitData.Immutable.CannotBeRebuiltWithoutCommandStation &&
                                 ( dyingObject.CurrentPlanet.OrbitalCommandStation == null || !Player.AreSameTeam( dyingObject.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, dyingObject.UnitData.PlayerNumber ) ) )
                                return;


                            // If the rebuild type stalls human command-station construction on
                            // death, the rebuild is refused while the planet's stall time lies in
                            // the future.
                            if ( dyingObject.UnitData.Immutable.RebuildsInto != ForegroundObjectType.None )
                            {
                                if ( DatabaseContent.ImmutableUnitTypes[(int)dyingObject.UnitData.Immutable.RebuildsInto]
                                        .OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds > 0 )
                                {
                                    if ( dyingObject.CurrentPlanet != null && dyingObject.CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil > Game.Instance.GameSecond )
                                        return;
                                }
                            }

                            bool humanPlayer = !( dyingObject.UnitData.Player.Type == PlayerType.AI );

                            // The replacement is created at the dying object's position for the
                            // dying object's owner. Only after it exists is the dying object
                            // removed.
                            ForegroundObject newObj = Game.Instance.AddFgObject( fgObjectNumber, dyingObject.LocationCenter.X, dyingObject.LocationCenter.Y, dyingObject.CurrentPlanet, dyingObject.UnitData.Immutable.RebuildsInto,
                                                                                 dyingObject.UnitData.PlayerNumber, false, true, false, false, true, false, false, ActionStatus.Normal, null, -1, false );
                            if ( newObj != null )
                            {
                                Game.Instance.RemoveFgObject( dyingObject, true );

                                // Score goes to the builder's player, and only when the dying
                                // object is human-owned.
                                if ( humanPlayer )
                                {
                                    if ( newObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                                        builder.UnitData.Player.Score += newObj.UnitData.Immutable.BuildScore;
                                }
                                if ( newObj.UnitData.Player.Type != PlayerType.AI && newObj.ActionStatus == ActionStatus.Normal )
                                    newObj.UnitData.Player.Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );
                                // Once a rebuild succeeds, the builder's ability recharge starts
                                // and its assist target is cleared.
                                builder.SetAbilityRecharge( true );
                                builder.SetObjectToAssist( null, "rebd", false );

                                // The rebuild starts with part of its metal cost already stored: a
                                // hundredth for types whose base costs add up to 500000 or more,
                                // and half otherwise. For example, a 2000-cost unit starts with
                                // 1000.
                                if ( newObj.UnitData.Immutable.BaseMetalCost + newObj.UnitData.Immutable.BaseOtherMetalCost >= 500000 )
                                    newObj.SetStoredBuildResources( (FInt)newObj.UnitData.MetalCost / 100, false );
                                else
                                    newObj.SetStoredBuildResources( (FInt)newObj.UnitData.MetalCost / 2, false );
                            }
                            else if ( dyingObject.UnitData.Player.Type == PlayerType.AI
                                || dyingObject.UnitData.Player.UnitTypes[(int)dyingObject.UnitData.Immutable.RebuildsInto].GetShipCapRemaining( dyingObject.CurrentPlanet ) <= 0 )
                            {
                                // If creation failed and the owner is an AI or has no cap room for
                                // the rebuild type, the UI player gets a failure note for their
                                // own unit and the remains are removed. In other failure cases,
                                // the dying object stays.
                                if ( dyingObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                    ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine( "", dyingObject.UnitData.Player.UnitTypes[(int)dyingObject.UnitData.Immutable.RebuildsInto].Immutable.ShortName + " " + Language.Current.GetValue("ShipRebuildFailed1") + dyingObject.CurrentPlanet.Name + Language.Current.GetValue("ShipRebuildFailed2"),
                                        FontType.ChatText, ColorMath.Gold ) );
                                Game.Instance.RemoveFgObject( dyingObject, true );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.PlaceNewShip:
            case GameCommandType.PlaceConstructionTemplate:
                {
                    // Argument 0 is a comma list of new object numbers. Entries that do not parse
                    // are dropped by TryParse instead of throwing, unlike most other lists in
                    // Execute.
                    string[] intArray = GetString( 0 ).Split( new char[] { ',' } );
                    List<int> arrayList = new List<int>();
                    //just in case one has a null entry accidentally -- it shouldn't, but just in case
                    int i;
                    string s;
                    for ( i = 0; i < intArray.Length; i++ )
                    {
                        s = intArray[i];
                        int num;
                        if ( int.TryParse( s, out num ) )
                            arrayList.Add( num );
                    }
                    if ( arrayList.Count < 0 )
                        return;

                    // Arguments are: 1 the placing object, 2 the type to place, 3 the owner, 4 the
                    // planet index, 5 and 6 the point, or 5 alone an '@' list of 'x,y' points, and
                    // 7 a normal-creation flag. Optional 9 ignores the absolute limit and optional
                    // 10 enables fast startup.
                    int ofObject = GetInt( 1 );

                    if ( StopIfSelfBuilding( ofObject ) )
                        return;
                    

                    int planetPlayerNumber = GetInt( 3 );
                    ForegroundObject ofFGObj = Game.Instance.TryGetFgObject( ofObject );
                    // Type of the placing object, or None if it no longer exists. Whether it is a
                    // colony ship sets a creation flag below.
                    ForegroundObjectType ofObjectType = ofFGObj == null ? ForegroundObjectType.None : ofFGObj.UnitData.Immutable.Type;
                    bool ignoreAbsoluteLimit = false;
                    if ( Data.Length > 9 )
                        ignoreAbsoluteLimit = GetInt( 9 ) == 1;
                    bool FastStartup = false;
                    if ( Data.Length > 10 )
                        FastStartup = GetInt( 10 ) == 1;
                    ForegroundObjectType ofType = (ForegroundObjectType)GetInt( 2 );
                    int planetIndex = GetInt( 4 );
                    bool forceNormal = GetInt( 7 ) == 1;

                    List<ZenmevelPoint> allPlacePoints = new List<ZenmevelPoint>();

                    // A new ship has exactly one point. A template splits on '@' into 'x,y' pairs
                    // and skips malformed pairs, so '10,20@bad@30,40' yields two points.
                    switch ( Type )
                    {
                        case GameCommandType.PlaceNewShip:
                            allPlacePoints.Add( ZenmevelPoint.Create( GetInt( 5 ), GetInt( 6 ) ) );
                            break;
                        case GameCommandType.PlaceConstructionTemplate:
                            string[] allPlacePointsStrings = GetString( 5 ).Split( new char[] { '@' } );
                            for ( int i2 = 0; i2 < allPlacePointsStrings.Length; i2++ )
                            {
                                string[] splitString = allPlacePointsStrings[i2].Split( new char[] { ',' } );
                                if ( splitString.Length != 2 )
                                    continue;
                                int x;
                                int y;
                                if ( !int.TryParse( splitString[0], out x ) )
                                    continue;
                                if ( !int.TryParse( splitString[1], out y ) )
                                    continue;

                                allPlacePoints.Add( ZenmevelPoint.Create( x, y ) );
                            }
                            break;
                    }

                    List<ForegroundObject> colonyShipsAffected = new List<ForegroundObject>();
                    // Object numbers and points pair up by index. Placing stops at the first
                    // number without a point, and a negative number is skipped while its point
                    // goes unused.
                    for ( int i2 = 0; i2 < arrayList.Count; i2++ )
                    {
                        int fgObjectNumber = arrayList[i2];
                        if ( fgObjectNumber < 0 )
                            continue;

                        if ( i2 >= allPlacePoints.Count )
                            break; //don't place more than the number of PlacePoints (avoids overflowing the array)

                        ZenmevelPoint locationPoint = allPlacePoints[i2];

                        AddFGObjectFailureReason failureReason;
                        ForegroundObject newFgObj;
                        if ( DatabaseContent.UnitTypes[(int)ofType] != null )
                        {
                            ForegroundUnitType ut = DatabaseContent.UnitTypes[(int)ofType];
                            if ( ut != null )
                            {
                                // Types with a shadow capacitor cost need enough stored before
                                // anything is placed; a placement the owner cannot afford is
                                // skipped. With an invalid owner number, the check is skipped.
                                if ( ut.Immutable.ShadowCapacitorCost > 0 )
                                {//if this ship has construction costs of the shadow capacitors variety, then we need to do a check to see if we can afford it BEFORE we do the creation checks
                                    //if we can't, we should abort-out now
                                    if ( planetPlayerNumber >= 0 && planetPlayerNumber < Game.Instance.players.Length )
                                    {
                                        Player player = Game.Instance.players[planetPlayerNumber];
                                        if ( player.StoredShadowCapacitor < ut.Immutable.ShadowCapacitorCost )
                                            continue;
                                    }
                                }

                                // With either flag set, a blocked point is handled here. A point
                                // is blocked when it is closer to any player unit than the sum of
                                // both radii, or within the new unit's radius plus 210 of any
                                // resource.
                                if ( ignoreAbsoluteLimit || FastStartup )
                                {
                                    bool mustSkip = false;
                                    while ( true )
                                    {
                                        bool tooClose = false;

                                        foreach ( ForegroundObject fgObj in Game.Instance.planets[planetIndex].FgPlayerUnits )
                                        {
                                            // A cheap range test filters first, and an exact
                                            // distance confirms. Objects already placed by this
                                            // command are ignored, so a template does not block
                                            // itself.
                                            if ( Mat.VeryBasicWrongRange(locationPoint, fgObj.LocationCenter) < ut.Immutable.LoneUnitRadius + fgObj.UnitData.Immutable.LoneUnitRadius )
                                            {
                                                if ( colonyShipsAffected.Contains( fgObj ) ) //so we cannot bump ourselves
                                                    continue;

                                                if ( Mat.DistanceBetweenPoints(locationPoint, fgObj.LocationCenter) < ut.Immutable.LoneUnitRadius + fgObj.UnitData.Immutable.LoneUnitRadius )
                                                {
                                                    tooClose = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if ( !tooClose )
                                        {
                                            //check for fg resources too
                                            List<OtherObject> checkObjs = Game.Instance.planets[planetIndex].FgResources;
                                            foreach ( OtherObject obj in checkObjs )
                                            {
                                                if ( Mat.VeryBasicWrongRange(locationPoint, obj.LocationCenter) < ut.Immutable.LoneUnitRadius + 210 )
                                                {
                                                    if ( Mat.DistanceBetweenPoints(locationPoint, obj.LocationCenter) < ut.Immutable.LoneUnitRadius + 210 )
                                                    {
                                                        tooClose = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if ( !tooClose )
                                        {
                                            break;
                                        }

                                        // Fast startup skips a blocked point instead of moving it.
                                        if ( FastStartup )
                                        {
                                            mustSkip = true;
                                            break;
                                        }

                                        // Otherwise the point steps right by twice the new unit's
                                        // radius and is tested again. For example, radius 100
                                        // starting at x 500 tries 700, then 900, until the point
                                        // is clear.
                                        locationPoint.X += ( ut.Immutable.LoneUnitRadius + ut.Immutable.LoneUnitRadius );
                                    }
                                    if ( mustSkip )
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        // Creates the object through the longer AddFgObject overload, passing
                        // whether the placer is a colony ship and the list of objects already
                        // placed.
                        newFgObj = Game.Instance.AddFgObject( fgObjectNumber, locationPoint.X, locationPoint.Y, Game.Instance.planets[planetIndex],
                            ofType, planetPlayerNumber, false, true, !forceNormal, false, false, false, false, ActionStatus.Normal, null, -1, FastStartup, false, false, !(ofObjectType == ForegroundObjectType.ColonyShip), colonyShipsAffected, out failureReason );

                        if ( newFgObj == null )
                        {
                            continue;
                        }

                        // Recorded here so that later overlap checks in this command skip it.
                        colonyShipsAffected.Add( newFgObj );

                        //we also need to destroy the ship, potentially
                        ForegroundObject maybeDyingShipObj = Game.Instance.TryGetFgObject( ofObject );
                        // The placer is looked up again after each successful placement, and one
                        // whose type is consumed on buy is told to die.
                        if ( maybeDyingShipObj != null )
                        {
                            if ( maybeDyingShipObj.UnitData.Immutable.IsConsumedAfterBuy )
                                maybeDyingShipObj.Die( DeathCause.ColonyShipBeingConsumedByPlacingSomething, null );
                        }

                        // The shadow capacitor cost is deducted from the new object's owner only
                        // after a successful placement.
                        if ( newFgObj.UnitData.Immutable.ShadowCapacitorCost > 0 )
                            newFgObj.UnitData.Player.DeductShadowCapacitor( newFgObj.UnitData.Immutable.ShadowCapacitorCost );
                    }
                }
                break;
            case GameCommandType.ReclaimUnits:
                {
                    // Arguments are: 0 the new number, 1 the owner, 2 the planet, 3 the health, 4
                    // and 5 the point, 6 the type, and 7 the zombie flag.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    ZenmevelPoint placePoint = ZenmevelPoint.Create( GetInt( 4 ), GetInt( 5 ) );
                    int planetPlayerNumber = GetInt( 1 );
                    if ( planetPlayerNumber < 0 || planetPlayerNumber >= Game.Instance.players.Length )
                        return;
                    int reclaimPlanetIndex = GetInt( 2 );
                    if ( reclaimPlanetIndex < 0 || reclaimPlanetIndex >= Game.Instance.planets.Count )
                        return;
                    Player player = Game.Instance.players[planetPlayerNumber];
                    ForegroundObjectType type = (ForegroundObjectType)GetInt( 6 );
                    if ( player.UnitTypes[(int)type] == null )
                        return;
                    ForegroundUnitType ut = player.UnitTypes[(int)type];
                    // Non-AI owners need enough spare energy for a type that uses energy;
                    // otherwise the reclaim is refused.
                    if ( player.Type != PlayerType.AI && ut.EnergyUse > player.GetNetEnergyMinusBuffer() && ut.EnergyUse > 0 )
                        return; //fail because we don't have enough energy to justify this reclamation!
                    int curHP = GetInt( 3 );
                    bool asZombie = GetInt( 7 ) == 1;
                    AddFGObjectFailureReason failureReason;
                    // The parasite option and the zombie flag combine into one creation flag, and
                    // the zombie flag alone picks Zombie status.
                    ForegroundObject newObj = Game.Instance.AddFgObject( fgObjectNumber, placePoint.X, placePoint.Y, Game.Instance.planets[GetInt( 2 )], type, planetPlayerNumber, false, false,
                     false, false, false, Game.Instance.Options.ParasitesSkipShipCap || asZombie, true, asZombie ? ActionStatus.Zombie : ActionStatus.Normal, null, -1, false, false, true, false, null, out failureReason );
                    if ( newObj != null )
                    {
                        // Health and exact location are copied onto the new object after creation.
                        newObj.SetHealth( curHP, false, false, false,  null);
                        newObj.LocationCenter = placePoint;

                        // Picks where a reclaimed unit heads. It takes a random rally post when
                        // the owner's settings ask for one and one exists, using only the owner's
                        // own posts if allied posts are disallowed. Otherwise it goes to the
                        // nearest allied repair station, if there is one.
                        if ( newObj.CurrentRollup != null )
                        {
                            //establish where they go to repair back up, if there is such a place available, preferring rally posts
                            if ( newObj.UnitData.Player.GalaxySettings.ReclaimedShipsRallyToRallyPost
                                &&
                                ( ( !newObj.UnitData.Player.GalaxySettings.NoRallyingToAlliedRallyPost && newObj.CurrentRollup.AlliedRallyPosts.Count > 0 )
                                    || ( newObj.UnitData.Player.GalaxySettings.NoRallyingToAlliedRallyPost && newObj.CurrentMyRollup.MyRallyPosts.Count > 0 )
                                ) )
                            {
                                ZenmevelPoint newDest;
                                if ( newObj.UnitData.Player.GalaxySettings.NoRallyingToAlliedRallyPost )
                                    newDest = newObj.CurrentMyRollup.MyRallyPosts[Game.Instance.GameRandomSim.Next( 0, newObj.CurrentMyRollup.MyRallyPosts.Count )].LocationCenter;
                                else
                                    newDest = newObj.CurrentRollup.AlliedRallyPosts[Game.Instance.GameRandomSim.Next( 0, newObj.CurrentRollup.AlliedRallyPosts.Count )].LocationCenter;
                                newObj.SetDestination( newDest, false, false );
                            }
                            else
                            {
                                ForegroundObject closestRepairStation = null;
                                int closestDistance = -1;
                                int workingDistance;
                                foreach ( ForegroundObject obj in newObj.CurrentRollup.AlliedRepairStations )
                                {
                                    // The current best distance is passed to the fast
                                    // approximation. The first station is taken unconditionally,
                                    // and a smaller distance replaces it.
                                    workingDistance = Mat.ApproxDistanceBetweenPointsFast( obj.LocationCenter, newObj.LocationCenter, closestDistance );
                                    if ( closestRepairStation == null || workingDistance < closestDistance )
                                    {
                                        closestRepairStation = obj;
                                        closestDistance = workingDistance;
                                    }
                                }
                                if ( closestRepairStation != null )
                                    newObj.SetDestination( closestRepairStation.LocationCenter, false, false );
                            }
                        }
                    }

                    // The build and reclaim are logged even when creation failed.
                    Game.Instance.players[planetPlayerNumber].Stats.LogBuiltShip( type );
                    Game.Instance.players[planetPlayerNumber].Stats.LogReclaimedShip();
                }
                break;
            case GameCommandType.MetamorphoseUnit:
                {
                    // Arguments are 0, the new number, and 1, the object that transforms.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int dyingObjectNumber = GetInt( 1 );
                    ForegroundObject dyingObject = Game.Instance.TryGetFgObject( dyingObjectNumber );
                    if ( dyingObject == null )
                        return;
                    // Proceeds only for an object at full health that is not being removed and has
                    // a type to become.
                    if ( dyingObject.ToBeRemoved || dyingObject.Health < dyingObject.UnitData.MaxHealth || dyingObject.UnitData.Immutable.BecomesAtFullHealth == ForegroundObjectType.None )
                        return; //make sure that some mod hasn't changed circumstances since this was requested

                    // Only owners of PlayerType.Player need spare energy for the new type.
                    if (dyingObject.UnitData.Player.Type == PlayerType.Player)
                    {
                        ForegroundUnitType becomesType = dyingObject.UnitData.Player.UnitTypes[(int)dyingObject.UnitData.Immutable.BecomesAtFullHealth];
                        if ( becomesType.EnergyUse > 0 && becomesType.EnergyUse > dyingObject.UnitData.Player.GetNetEnergyMinusBuffer() )
                            return; //this will fail unless we have the energy to pay while it's in production!
                    }

                    // The new object takes the old object's position, rotation and planet. The old
                    // object is zeroed and killed only after the new one exists.
                    ForegroundObject newObj = Game.Instance.AddFgObject( fgObjectNumber, dyingObject.LocationCenter.X, dyingObject.LocationCenter.Y, dyingObject.CurrentPlanet, dyingObject.UnitData.Immutable.BecomesAtFullHealth, dyingObject.UnitData.PlayerNumber,
                                                                         false, false, false, false, false, true, true, ActionStatus.Normal, null, -1, false );
                    if ( newObj != null )
                    {
                        newObj.RotationRadiansSim = dyingObject.RotationRadiansSim;
                        newObj.LocationCenter = dyingObject.LocationCenter;
                        if ( newObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                            Game.Instance.players[newObj.UnitData.PlayerNumber].Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );

                        //kill dyingObject
                        dyingObject.SetHealth(0, false, false, false, null);
                        dyingObject.Die( DeathCause.BrokenGolemMetamorphingIntoNormalVersion, null );

                        // The sound and the chat line play on every process that executes the
                        // command, not only for the owner.
                        Game.Instance.PlaySound( "GolemComplete", SoundType.Alerts );
                        ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine( "",
                            dyingObject.UnitData.Player.Name + " " + Language.Current.GetValue("CoopCompletedRebuilding") + " " + newObj.UnitData.Immutable.TypeName, FontType.ChatText, ColorMath.Gold ) );

                        // After stats, AI progression is applied from the old object's value if
                        // that is positive, otherwise from the new object's value; never from
                        // both.
                        if ( newObj.UnitData.Player.Type != PlayerType.AI && newObj.ActionStatus == ActionStatus.Normal )
                            newObj.UnitData.Player.Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );

                        //apply AI progression, if any
                        if ( dyingObject.UnitData.PositiveAIProgressionOnMetamorphosis > 0 )
                            Player.IncrementAIProgression( dyingObject.UnitData.PositiveAIProgressionOnMetamorphosis, dyingObject.UnitData.Immutable.TypeName );
                        else if ( newObj.UnitData.PositiveAIProgressionOnMetamorphosis > 0 )
                            Player.IncrementAIProgression( newObj.UnitData.PositiveAIProgressionOnMetamorphosis, newObj.UnitData.Immutable.TypeName );
                    }
                }
                break;
            case GameCommandType.ReplicateUnit:
                {
                    // Arguments are 0, the new number, and 1, the object that doubles.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int doublingObjectNumber = GetInt( 1 );
                    ForegroundObject doublingObject = Game.Instance.TryGetFgObject( doublingObjectNumber );
                    if ( doublingObject == null )
                        return;

                    if ( doublingObject.CurrentPlanet == null )
                        return;
                    // Non-AI owners stop at the type's absolute cap. For example, with a cap of 10
                    // and 10 already existing, nothing is made.
                    if ( doublingObject.UnitData.Player.Type != PlayerType.AI && doublingObject.UnitData.Player.GetUnitTypeCount( doublingObject.UnitData.Immutable.Type ) >= doublingObject.UnitData.Immutable.AbsoluteShipCap )
                        return;
                    ForegroundObject newObj = Game.Instance.AddFgObject( fgObjectNumber, doublingObject.LocationCenter.X, doublingObject.LocationCenter.Y, doublingObject.CurrentPlanet, doublingObject.UnitData.Immutable.Type, doublingObject.UnitData.PlayerNumber,
                                                                         false, false, false, true, false, true, true, ActionStatus.Normal, null, -1, false );
                    if ( newObj != null )
                    {
                        // Both the copy and the original have their health scaled by the type's
                        // replication multiplier.
                        newObj.SetHealth( (int)( (FInt)newObj.Health * newObj.UnitData.Immutable.ReplicationHealthMultiplier ), false, false, false, null );
                        doublingObject.SetHealth( (int)( (FInt)doublingObject.Health * doublingObject.UnitData.Immutable.ReplicationHealthMultiplier ), false, false, false, null );
                        newObj.RotationRadiansSim = doublingObject.RotationRadiansSim;
                        newObj.LocationCenter = doublingObject.LocationCenter;
                        // Membership is copied for all ten groups. The copy's tracker is created
                        // on the first pass whether or not any group is set.
                        if ( doublingObject.ControlGroup != null )
                        {
                            for ( int i = 0; i < 10; i++ )
                            {
                                if ( newObj.ControlGroup == null )
                                    newObj.ControlGroup = new ForegroundObject.ControlGroupTracker( newObj );
                                if ( doublingObject.ControlGroup[i] )
                                    newObj.ControlGroup.Set( i, true, true );
                            }
                        }

                        if ( doublingObject.IsSelectedNonSim )
                            newObj.IsSelectedNonSim = true;

                        // Orders are inherited only for non-AI Normal units: attack-move, free
                        // roaming, the focal point, the destination, and copies of queued Move and
                        // Wormhole commands. Other command types are not copied.
                        if ( newObj.UnitData.Player.Type != PlayerType.AI && newObj.ActionStatus == ActionStatus.Normal )
                        {
                            newObj.UnitData.Player.Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );

                            if ( doublingObject.IsAttackMoving )
                                newObj.IsAttackMoving = true;
                            if ( doublingObject.IsFreeRoaming )
                                newObj.SetIsFreeRoaming( true );
                            // A point equal to ZeroZeroInstance counts as unset and is not copied.
                            if ( doublingObject.FocalPoint != ZenmevelPoint.ZeroZeroInstance )
                                newObj.FocalPoint = doublingObject.FocalPoint;
                            if ( doublingObject.DestinationPoint != ZenmevelPoint.ZeroZeroInstance )
                                newObj.SetDestination( doublingObject.DestinationPoint, false, doublingObject.IsDestinationSetByPlayer );
                            if ( doublingObject.CurrentCommands != null && doublingObject.CurrentCommands.Count > 0 )
                            {
                                UnitCommand command;
                                for ( int i = 0; i < doublingObject.CurrentCommands.Count; i++ )
                                {
                                    command = doublingObject.CurrentCommands[i];
                                    switch ( command.Type )
                                    {
                                        case UnitCommandType.Move:
                                        case UnitCommandType.Wormhole:
                                            newObj.AddCommand( command.CreateCopy(), true, false );
                                            break;
                                    }
                                }
                            }
                        }

                        if ( newObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                            Game.Instance.players[newObj.UnitData.PlayerNumber].Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );
                    }
                }
                break;
            case GameCommandType.RefreshForAIIfExists:
                // Host only. The braces that follow form a plain scope, reached only past this
                // check.
                if ( !Game.Instance.IsGameHostNonSim )
                    return; //this only runs on the host
                {
                    int FGObjectNumber = GetInt( 0 );
                    ForegroundObject obj = Game.Instance.TryGetFgObject( FGObjectNumber );
                    if ( obj == null )
                        return; //no action to take for dead objects

                    obj.IsAIRefreshNeededNonSim = true;

                    // The checksum starts at 1 and is passed by reference to AISyncChecking.
                    int refreshAIChecksum = 1;
                    obj.AISyncChecking( 0, ref refreshAIChecksum );
                }
                break;
            case GameCommandType.AutoCreateUnitInside:
                {
                    // Arguments are: 0 the new number, 1 the host object, and 2 the chosen type.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int toTransport = GetInt( 1 );
                    ForegroundObject transportObj = Game.Instance.TryGetFgObject( toTransport );
                    if ( transportObj == null )
                        return;
                    // A host with transport capacity carries the new unit. Any other host leaves
                    // it outside and passes on temporary cloaking when the host is cloaked.
                    bool isTransport = transportObj.UnitData.Immutable.TransportCapacity > 0;
                    ForegroundObjectType chosenType = (ForegroundObjectType)GetInt( 2 );
                    if ( chosenType == ForegroundObjectType.None )
                        return; //could happen if you didn't have the tech for anything in the whole list, just treat this as a no-op
                    // Refused when the host has nowhere to put its output.
                    bool mayAutoCreateUnit = transportObj.GetEffectiveMayAutoCreateUnit();
                    if ( !mayAutoCreateUnit )
                        return; //oh well, if we don't have ANY places to stash their output, then just lose this one
                    if ( isTransport && transportObj.TransportObjects == null )
                        transportObj.TransportObjects = new List<ForegroundObject>();

                    ForegroundObject newObj = Game.Instance.AddFgObject( fgObjectNumber, transportObj.LocationCenter.X, transportObj.LocationCenter.Y, transportObj.CurrentPlanet, chosenType,
                         transportObj.UnitData.PlayerNumber, false, false, false, true, false, true, true, ActionStatus.Normal,
                        null, -1, false );
                    if ( newObj != null )
                    {
                        // Build points reset only when creation succeeds.
                        transportObj.InternalBuildPoints = 0;
                        if ( isTransport )
                            newObj.TransportingObject = transportObj;
                        else
                        {
                            if ( transportObj.CloakingLevel != 0 )
                                newObj.InheritTemporaryCloakingFromParentObject();
                        }
                        if ( newObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                            Game.Instance.players[newObj.UnitData.PlayerNumber].Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );

                        // For flagged hosts, the new unit inherits the host's current kill target
                        // and a copy of its working target list.
                        if ( transportObj.UnitData.Immutable.PassesTargetListToAutoCreatedUnits )
                        {
                            if ( transportObj.ObjectToKill != null )
                                newObj.SetObjectToKill( transportObj.ObjectToKill, true, "ac", true );
                            if ( transportObj.BestObjectsToKillWorking != null && transportObj.BestObjectsToKillWorking.Count > 0 )
                            {
                                if ( newObj.BestObjectsToKillWorking == null )
                                    newObj.BestObjectsToKillWorking = new List<ForegroundObject>();
                                newObj.BestObjectsToKillWorking.AddRange( transportObj.BestObjectsToKillWorking );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.AutoCreateUnitOutside:
                {
                    // Arguments are: 0 a comma list of new numbers, 1 the planet, 2 the player, 3
                    // the source type, 4 the status, and 5 and 6 the centre point.
                    string[] fgObjectNumbers = GetString( 0 ).Split( new char[] { ',' } );
                    int atPlanet = GetInt( 1 );
                    if ( atPlanet < 0 || atPlanet >= Game.Instance.planets.Count )
                        return;
                    Planet planet = Game.Instance.planets[atPlanet];
                    if ( planet == null )
                        return;
                    int playerNumber = GetInt( 2 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    if ( player == null )
                        return;
                    ForegroundObjectType ofType = (ForegroundObjectType)GetInt( 3 );
                    ForegroundUnitType unitType = player.UnitTypes[(int)ofType];
                    if ( unitType == null )
                        return;
                    ActionStatus actionStatus = (ActionStatus)GetInt( 4 );
                    int atX = GetInt( 5 );
                    int atY = GetInt( 6 );


                    if ( unitType.Immutable.AutoCreatesOutsidePossibilities == null )
                        return;

                    // AIPlot.Length means there is no plot requirement. Otherwise at least one of
                    // the two AI players must have the plot at the required magnitude.
                    if ( unitType.Immutable.AutoCreatesOutsideRequiresAIPlot != AIPlot.Length )
                    {
                        if ( Game.Instance.Options.FirstAIPlayerPlots[(int)unitType.Immutable.AutoCreatesOutsideRequiresAIPlot] < unitType.Immutable.AutoCreatesOutsideRequiresAIPlotMagnitude
                             && Game.Instance.Options.SecondAIPlayerPlots[(int)unitType.Immutable.AutoCreatesOutsideRequiresAIPlot] < unitType.Immutable.AutoCreatesOutsideRequiresAIPlotMagnitude )
                            return; //we don't have the plot, so don't burn CPU
                    }

                    ForegroundObjectType chosenType;
                    ForegroundObjectType[] possibilities = unitType.Immutable.AutoCreatesOutsidePossibilities;
                    if ( possibilities == null || possibilities.Length == 0 )
                        return;
                    // Heterogeneous factories cycle through all possibilities in order. Otherwise
                    // one type is chosen with the simulation random generator, unless there is
                    // only one. In cycling mode, chosenType is the first entry and only serves the
                    // None check and the stats log.
                    if ( possibilities.Length == 1 || unitType.Immutable.AbstractedAutoFactoryUsesHeterogenousProduction )
                        chosenType = possibilities[0];
                    else
                    {
                        int idx = Game.Instance.GameRandomSim.Next( 0, possibilities.Length );
                        chosenType = possibilities[idx];
                    }
                    if ( chosenType == ForegroundObjectType.None )
                        return;//there are no available units, so skip this batch of creation

                    int i2;
                    ForegroundObject newObj;
                    ZenmevelPoint offset;
                    int totalSucceeded = 0;
                    int heterogenousProductionIndex = 0;
                    ForegroundObjectType heterogenousProductionType;
                    for ( i2 = 0; i2 < fgObjectNumbers.Length; i2++ )
                    {
                        int fgObjectNumber = Convert.ToInt32( fgObjectNumbers[i2] );
                        if ( fgObjectNumber < 0 )
                            continue;

                        // For example, three possibilities A, B and C with five numbers produce A,
                        // B, C, A, B.
                        if ( unitType.Immutable.AbstractedAutoFactoryUsesHeterogenousProduction )
                        {
                            heterogenousProductionType = possibilities[heterogenousProductionIndex];
                            heterogenousProductionIndex++;
                            if ( heterogenousProductionIndex >= possibilities.Length )
                                heterogenousProductionIndex = 0;
                        }
                        else
                        {
                            heterogenousProductionType = chosenType;
                        }

                        // Each unit is offset by its list index in the circular offset table.
                        // Beyond the end of the table, every extra unit shares the first offset.
                        if ( i2 < Game.Instance.CircularShipPostionOffsets.Length )
                            offset = Game.Instance.CircularShipPostionOffsets[i2];
                        else
                            offset = Game.Instance.CircularShipPostionOffsets[0];

                        newObj = Game.Instance.AddFgObject( fgObjectNumber, atX + offset.X, atY + offset.Y, planet, heterogenousProductionType,
                             playerNumber, false, false, false, true, false, true, true, actionStatus,
                            null, -1, false );
                        if (newObj != null )
                        {
                            totalSucceeded++;
                        }
                        // With advanced logging on, one line per created unit goes to the hybrid
                        // hive info file.
                        if ( newObj != null && Game.Instance.GameSettings.EnableAdvancedLogging )
                        {
                            Configuration.WriteToInfoFile( "LogicLog_AIPlot_HybridHives_MainThread.txt", true, true,
                                Configuration.ToTimespanString( Game.Instance.GameSecond )
                                + "\t" + "AutoCreateUnitOutside from "
                                + unitType.Immutable.Type
                                + " Spawned:" + heterogenousProductionType + " (" + newObj.FGObjectNumber + ") "
                                + " on " + (planet == null ? "null-planet" : planet.Name));
                        }
                    }
                    if ( totalSucceeded > 0 )
                    {
                        // All successes are logged under chosenType, even in heterogeneous mode.
                        player.Stats.LogBuiltShip( chosenType, totalSucceeded );
                    }
                }
                break;
            case GameCommandType.AutoCreateDroneForHybridHive:
                {
                    // Arguments are: 0 the new number, 1 the source, 2 the type, and 3 the
                    // coordinator.
                    int fgObjectNumber = GetInt( 0 );
                    if ( fgObjectNumber < 0 )
                        return;
                    int transportFGObjectNumber = GetInt( 1 );
                    ForegroundObject transportObj = Game.Instance.TryGetFgObject( transportFGObjectNumber );
                    if ( transportObj == null )
                        return;
                    if ( transportObj.CurrentPlanet == null )
                        return;
                    ForegroundObjectType chosenType = (ForegroundObjectType)GetInt( 2 );
                    if ( chosenType == ForegroundObjectType.None )
                        return; //could happen if you didn't have the tech for anything in the whole list, just treat this as a no-op


                    int coordinatorFGObjectNumber = GetInt( 3 );
                    ForegroundObject coordinator = Game.Instance.TryGetFgObject( coordinatorFGObjectNumber );
                    if ( coordinator == null )
                        return;
                    // The coordinator must be on the source's planet.
                    if ( transportObj.CurrentPlanet == null || transportObj.CurrentPlanet != coordinator.CurrentPlanet )
                        return; //if the coordinator died, we'll catch it on the next attempt, this isn't a failure


                    ForegroundObject newObj = Game.Instance.AddFgObject( fgObjectNumber, transportObj.LocationCenter.X, transportObj.LocationCenter.Y, transportObj.CurrentPlanet, chosenType,
                         transportObj.UnitData.PlayerNumber, false, false, false, true, false, true, true, ActionStatus.Normal,
                        null, -1, false );
                    if ( newObj != null )
                    {
                        if ( newObj.UnitData.Immutable.EffectsLostBuiltAndScore )
                            Game.Instance.players[newObj.UnitData.PlayerNumber].Stats.LogBuiltShip( newObj.UnitData.Immutable.Type );

                        newObj.AssignToCoordinator( coordinator ); //and ignore the transport we were created from entirely, the coordinator overrides it
                    }
                }
                break;
            case GameCommandType.SpawnEventAttack:
                {
                    // Argument 0 supplies object numbers in spawn order. Argument 6 describes the
                    // units as '$'-separated 'type,count' pairs; for example, '12,3$40,1' asks for
                    // three of type 12 and then one of type 40.
                    string[] fgObjectNumbers = GetString( 0 ).Split( new char[] { ',' } );
                    int playerNumber = GetInt( 1 );
                    if ( !( playerNumber >= 0 && playerNumber < Game.Instance.players.Length ) || Game.Instance.players[playerNumber] == null )
                        return;
                    int planetIndex = GetInt( 2 );
                    if ( !( planetIndex >= 0 && planetIndex < Game.Instance.planets.Count ) || Game.Instance.planets[planetIndex] == null )
                        return;
                    Planet planet = Game.Instance.planets[planetIndex];
                    int atX = GetInt( 3 );
                    int atY = GetInt( 4 );
                    int targetFGObjectNumber = GetInt( 5 );
                    ForegroundObject targetFGObject = null;
                    bool doNotSendWormholeOrders = false;
                    bool wormholeToEnemyPlanet = false;
                    // Target -1 means spawn without path orders. Any other target must exist, and
                    // whether it is on an enemy team chooses between chasing it and path orders.
                    if ( targetFGObjectNumber == -1 )
                        doNotSendWormholeOrders = true;
                    else
                    {
                        targetFGObject = Game.Instance.TryGetFgObject( targetFGObjectNumber );
                        if ( targetFGObject == null )
                            return;
                        wormholeToEnemyPlanet = !Player.AreSameTeam( playerNumber, targetFGObject.UnitData.PlayerNumber );
                    }
                    string spawnDescription = GetString( 6 );
                    ForegroundObjectType preferredGalaxyWideChaseType = ForegroundObjectType.None;
                    if ( Data.Length > 7 )
                        preferredGalaxyWideChaseType = (ForegroundObjectType)GetInt( 7 );


                    string[] eachShipType = spawnDescription.Split(new char[]{'$'} );

                    string[] unitTypeAndCount;
                    ForegroundObjectType unitType;
                    ForegroundUnitType ut;
                    int count;
                    int totalSucceeded = 0;
                    ZenmevelPoint offset;
                    ForegroundObject preferredGalaxyWideChaseObject = null;
                    ForegroundObject newObj;
                    ActionStatus newStatus;
                    int j;
                    int fgObjectNumberToUse;
                    // The shared static list collects the numbers of units spawned by this
                    // command. It is cleared before and after use.
                    WorkingFGObjectNumberList.Clear();

                    for ( int i = 0; i < eachShipType.Length; i++ )
                    {
                        unitTypeAndCount = eachShipType[i].Split( new char[] { ',' } );
                        unitType = (ForegroundObjectType)Convert.ToInt32( unitTypeAndCount[0] );
                        count = Convert.ToInt32( unitTypeAndCount[1] );
                        if ( count == 0 || unitType == ForegroundObjectType.None )
                            continue;
                        ut = DatabaseContent.UnitTypes[(int)unitType];
                        if ( ut == null )
                            continue;
                        // Types with a minor-faction stance spawn as MinorFaction; all others
                        // spawn as Normal.
                        newStatus = ut.Immutable.MinorFactionStance == MinorFactionStance.NONE ? ActionStatus.Normal : ActionStatus.MinorFaction;
                        for ( j = 0; j < count; j++ )
                        {
                            // Indexed by the success count, so a failed creation leaves the same
                            // number for the next attempt. A negative number makes the rest of
                            // that type's count skip.
                            fgObjectNumberToUse = Convert.ToInt32( fgObjectNumbers[totalSucceeded] );
                            if ( fgObjectNumberToUse < 0 )
                                continue;

                            if ( totalSucceeded < Game.Instance.CircularShipPostionOffsets.Length )
                                offset = Game.Instance.CircularShipPostionOffsets[totalSucceeded];
                            else
                                offset = Game.Instance.CircularShipPostionOffsets[0];

                            newObj = Game.Instance.AddFgObject( fgObjectNumberToUse, atX + offset.X, atY + offset.Y, planet, unitType,
                                playerNumber, false, false, false, true, false, true, true, newStatus, null, -1, false );


                            if ( newObj != null )
                            {
                                // Against an enemy target, each spawned unit chases it across the
                                // galaxy.
                                if ( !doNotSendWormholeOrders && wormholeToEnemyPlanet )
                                    newObj.TargetOfGalaxyWideChase = targetFGObject;
                                totalSucceeded++;
                                if ( preferredGalaxyWideChaseObject == null && preferredGalaxyWideChaseType != ForegroundObjectType.None && newObj.UnitData.Immutable.Type == preferredGalaxyWideChaseType )
                                {
                                    preferredGalaxyWideChaseObject = newObj;
                                }
                                WorkingFGObjectNumberList.Add( newObj.FGObjectNumber );

                                // A spawned galactic control ship on a planet held by the AI home
                                // station kills that station at once.
                                if ( newObj.UnitData.Immutable.Type == ForegroundObjectType.AIGalacticControlShip && newObj.CurrentPlanet != null
                                    && newObj.CurrentPlanet.OrbitalCommandStation != null && newObj.CurrentPlanet.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.AIHomeCommandStation )
                                {
                                    //do this immediately, even though it may mean that we accidentally have 2 homeworlds running around the AI
                                    newObj.CurrentPlanet.OrbitalCommandStation.Die( DeathCause.AIHomeCommandStationDyingWhenGCSSpawns, null );
                                }
                            }
                        }
                        if ( count > 0 )
                        {
                            // Stats log the requested count per type, not the number actually
                            // created.
                            Game.Instance.players[playerNumber].Stats.LogBuiltShip( unitType, count );
                        }
                    }

                    //if we have a chasing ship, then we let that one coordinate the rest of the fleet
                    if ( preferredGalaxyWideChaseObject != null )
                    {
                        // All other spawned units are assigned to the first unit of the preferred
                        // type as their coordinator.
                        ForegroundObject workingFGObj;
                        int tryFGObjectNumber;
                        for ( int i = 0; i < WorkingFGObjectNumberList.Count; i++ )
                        {
                            tryFGObjectNumber = WorkingFGObjectNumberList[i];
                            if ( tryFGObjectNumber == preferredGalaxyWideChaseObject.FGObjectNumber )
                                continue;
                            workingFGObj = Game.Instance.TryGetFgObject( tryFGObjectNumber );
                            if ( workingFGObj == null )
                                continue;

                            workingFGObj.AssignToCoordinator( preferredGalaxyWideChaseObject );
                        }
                    }

                    // Against a same-team target, a path to the target's planet is computed. Only
                    // the coordinator gets wormhole orders if there is one; otherwise each spawned
                    // unit does.
                    if ( !doNotSendWormholeOrders && !wormholeToEnemyPlanet )
                    {
                        List<Planet> path = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim( planet, targetFGObject.CurrentPlanet, playerNumber,
                                               false, false, false, false, false );
                        if ( preferredGalaxyWideChaseObject != null )
                        {
                            // Old commands are cleared first, and the path commands are then added
                            // with both flags false.
                            preferredGalaxyWideChaseObject.ClearCommands( true, false, false, true );
                            Planet workingPath;
                            for ( int i = 0; i < path.Count; i++ )
                            {
                                workingPath = path[i];
                                UnitCommand newCommand = UnitCommand.Create();
                                newCommand.Fill( UnitCommandType.Wormhole, workingPath.PlanetNumber, 0, 0, 0 );
                                preferredGalaxyWideChaseObject.AddCommand( newCommand, false, false );
                            }
                        }
                        else
                        {
                            ForegroundObject workingFGObject;
                            for ( int i = 0; i < WorkingFGObjectNumberList.Count; i++ )
                            {
                                workingFGObject = Game.Instance.TryGetFgObject( WorkingFGObjectNumberList[i] );
                                if ( workingFGObject == null )
                                    continue;

                                workingFGObject.ClearCommands( true, false, false, true );
                                Planet workingPath;
                                for ( int j2 = 0; j2 < path.Count; j2++ )
                                {
                                    workingPath = path[j2];
                                    UnitCommand newCommand = UnitCommand.Create();
                                    newCommand.Fill( UnitCommandType.Wormhole, workingPath.PlanetNumber, 0, 0, 0 );
                                    workingFGObject.AddCommand( newCommand, false, false );
                                }
                            }
                        }
                    }
                    WorkingFGObjectNumberList.Clear();
                }
                break;
            case GameCommandType.AppendAISubroutineMission:
                {
                    int objID = GetInt( 0 );
                    ForegroundObject obj = Game.Instance.TryGetFgObject( objID );
                    if ( obj == null )
                        return;
                    // An empty mission text clears the list instead of adding to it.
                    string missionText = GetString( 1 );
                    if ( missionText == "" )
                    {
                        //this is how we clear
                        if ( obj.SubroutineMissions != null )
                            obj.SubroutineMissions.Clear();
                    }
                    else
                    {
                        // Append clears existing missions by default. Only an explicit false in
                        // argument 2 keeps them, so by default the list ends up holding just the
                        // new mission.
                        bool clearFirst = true;
                        if ( Data.Length > 2 )
                            clearFirst = GetBool( 2 );
                        if ( obj.SubroutineMissions == null )
                            obj.SubroutineMissions = new List<AISubroutineMissionDescription>();
                        else if ( clearFirst )
                            obj.SubroutineMissions.Clear();

                        obj.SubroutineMissions.Add( new AISubroutineMissionDescription( missionText ) );
                    }
                }
                break;
            case GameCommandType.PrependAISubroutineMission:
                {
                    int objID = GetInt( 0 );
                    ForegroundObject obj = Game.Instance.TryGetFgObject( objID );
                    if ( obj == null )
                        return;
                    string missionText = GetString( 1 );
                    if ( missionText == "" )
                    {
                        //this is how we clear
                        if ( obj.SubroutineMissions != null )
                            obj.SubroutineMissions.Clear();
                    }
                    else
                    {
                        if ( obj.SubroutineMissions == null )
                            obj.SubroutineMissions = new List<AISubroutineMissionDescription>();

                        // Prepend never clears; the new mission goes to the front.
                        obj.SubroutineMissions.Insert( 0, new AISubroutineMissionDescription( missionText ) );
                    }
                }
                break;
            case GameCommandType.RemoveFirstAISubroutineMission:
                {
                    int objID = GetInt( 0 );
                    ForegroundObject obj = Game.Instance.TryGetFgObject( objID );
                    if ( obj == null )
                        return;
                    // Removing from an empty or missing list does nothing.
                    if ( obj.SubroutineMissions != null && obj.SubroutineMissions.Count > 0 )
                        obj.SubroutineMissions.RemoveAt( 0 );
                }
                break;
            case GameCommandType.ClearAISubroutineMissions:
                {
                    int objID = GetInt( 0 );
                    ForegroundObject obj = Game.Instance.TryGetFgObject( objID );
                    if ( obj == null )
                        return;
                    if ( obj.SubroutineMissions != null )
                        obj.SubroutineMissions.Clear();
                }
                break;
            case GameCommandType.SendLocalMessageFromAI:
                {
                    string message = GetString( 0 );
                    Player.AddGeneralTextAlert( message );
                }
                break;
            case GameCommandType.AllocateFgObjectNumber:
                {
                    int fromObjID = GetInt( 1 );
                    ForegroundObject fromObj = Game.Instance.TryGetFgObject( fromObjID );
                    // Argument 0 is the number that the object in argument 1 will use for its next
                    // build.
                    if ( fromObj != null )
                        fromObj.NextBuildFGObjectNumber = GetInt( 0 );
                }
                break;
            case GameCommandType.SetPlanetPriority:
                {
                    int playerNumber = GetInt( 0 );
                    int planetIndex = GetInt( 2 );
                    int value = GetInt( 1 );
                    // Arguments are: 0 the player, 1 the value, and 2 the planet. The value is set
                    // for every teammate of the player, and the player is recorded as its setter.
                    if ( Game.Instance.planets.Count > planetIndex )
                    {
                        Planet planet = Game.Instance.planets[planetIndex];
                        for ( int i = 0; i < Game.Instance.players.Length; i++ )
                        {
                            if ( Player.AreSameTeam( playerNumber, i ) )
                            {
                                planet.PlanetPriorities[i] = value;
                                planet.PlanetPriorityLastSetBy[i] = playerNumber;
                            }
                        }
                    }
                }
                break;
            case GameCommandType.SetPlanetNotes:
                {
                    int planetIndex = GetInt( 0 );
                    if ( Game.Instance.planets.Count > planetIndex )
                    {
                        Planet planet = Game.Instance.planets[planetIndex];
                        // Notes arrive GZip-compressed in argument 1 and are decompressed before
                        // being stored.
                        planet.Notes = Compressor.DecompressStringGZip( GetString( 1 ), false );
                    }
                }
                break;
            case GameCommandType.SetPlanetName:
                {
                    int planetIndex = GetInt( 0 );
                    if ( Game.Instance.planets.Count > planetIndex )
                    {
                        Planet planet = Game.Instance.planets[planetIndex];
                        planet.Name = Compressor.DecompressStringGZip( GetString( 1 ), false );
                    }
                }
                break;
            case GameCommandType.PlayAIVoiceCommandServer:
                {
                    // Voice commands are triggered on the host only.
                    if ( Game.Instance.IsGameHostNonSim )
                    {
                        AIVoiceCommand voiceCommand = (AIVoiceCommand)GetInt( 0 );
                        VoiceCommands.ExecuteAIVoiceCommand( voiceCommand );
                    }
                }
                break;
            case GameCommandType.PlayAIVoiceCommandClient:
                {
                    string voiceLine = GetString( 0 );
                    // Unknown voice file names are ignored. Known ones play and post their
                    // localized text.
                    if ( VoiceCommands.VoiceItemsByFilename.ContainsKey( voiceLine ) )
                    {
                        VoiceLineItem toPlay = VoiceCommands.VoiceItemsByFilename[voiceLine];
                        Game.Instance.PlaySound( voiceLine, SoundType.Voice );
                        ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine( "",
                            toPlay.LocaText, FontType.ChatText, ColorMath.Gold ) );
                    }
                }
                break;
            case GameCommandType.ExecuteCheat:
                {
                    int planetIndex = GetInt( 1 );
                    if ( Game.Instance.planets.Count > planetIndex )
                    {
                        Planet planet = Game.Instance.planets[planetIndex];
                        // The cheat text is argument 2, the player argument 0, and the planet
                        // comes from argument 1.
                        Cheats.RunCheat( GetString( 2 ), GetInt( 0 ), planet );
                    }
                }
                break;
            case GameCommandType.SetWaitPoint:
                {
                    int objID = GetInt( 0 );
                    ForegroundObject obj = Game.Instance.TryGetFgObject( objID );
                    if ( obj != null )
                    {
                        // Resets the wait state first. If CalculateTargetWormhole returns a
                        // wormhole, the object waits at that planet's standard wait point in
                        // free-roam mode; otherwise its focal point stays at 0,0.
                        obj.IsWaitingAtFocalPoint = false;
                        obj.FocalPoint = ZenmevelPoint.Create( 0, 0 );
                        OtherObject arrivalWormhole = obj.CalculateTargetWormhole(); //will do any wormhole targeting and such

                        if ( arrivalWormhole != null )
                        {//if we have one, then we should do a wait point query
                            obj.IsWaitingAtFocalPoint = true;
                            obj.FocalPoint = arrivalWormhole.CurrentPlanet.GetStandardWaitPoint( arrivalWormhole );
                            obj.SetIsFreeRoaming( true );
                        }

                        // An object in cold storage is taken out of it.
                        if ( obj.ColdStoragePlanet != null )
                            obj.RemoveFromColdStorage();

                        obj.IsAIRefreshNeededNonSim = true;
                    }
                }
                break;
            case GameCommandType.ClearWaitPoint:
                {
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    // An optional argument 1 equal to 1 skips computing group speeds.
                    bool doBoost = Data.Length > 1 && GetInt( 1 ) == 1;

                    int id;
                    bool checkedOne = false;
                    bool includesMultiple = false;
                    int minNonBoostSpeed = 0;
                    int minBoostSpeed = 0;
                    ForegroundObject fgObj;
                    foreach ( string stringID in stringIDs )
                    {
                        id = Convert.ToInt32( stringID );
                        fgObj = Game.Instance.TryGetFgObject( id );
                        if ( fgObj != null )
                        {
                            // Together, the two flags detect whether at least two listed objects
                            // exist.
                            if ( !checkedOne )
                                checkedOne = true;
                            else if ( !includesMultiple )
                                includesMultiple = true;

                            fgObj.IsWaitingAtFocalPoint = false;
                            if ( fgObj.ColdStoragePlanet != null )
                                fgObj.RemoveFromColdStorage();

                            fgObj.IsAIRefreshNeededNonSim = true;

                            // Tracks the slowest speed separately for boost-immune and boostable
                            // units, with zero meaning none seen yet. For example, boostable
                            // speeds of 400 and 250 give 250.
                            if ( !doBoost )
                            {
                                if ( fgObj.UnitData.Immutable.ImmuneToSpeedBoosting )
                                {
                                    if ( minNonBoostSpeed <= 0 )
                                        minNonBoostSpeed = fgObj.UnitData.MoveSpeed;
                                    else if ( fgObj.UnitData.MoveSpeed < minNonBoostSpeed )
                                        minNonBoostSpeed = fgObj.UnitData.MoveSpeed;
                                }
                                else
                                {
                                    if ( minBoostSpeed <= 0 )
                                        minBoostSpeed = fgObj.UnitData.MoveSpeed;
                                    else if ( fgObj.UnitData.MoveSpeed < minBoostSpeed )
                                        minBoostSpeed = fgObj.UnitData.MoveSpeed;
                                }


                            }
                        }
                    }

                    // Only a release of several units stores the shared speeds on every unit; a
                    // lone unit keeps its own speed.
                    if ( includesMultiple
                         && ( minNonBoostSpeed > 0 || minBoostSpeed > 0 ) )
                    {
                        //if there were multiple units selected, then we want to set them all to the slowest group speed
                        foreach ( string stringID in stringIDs )
                        {
                            id = Convert.ToInt32( stringID );
                            fgObj = Game.Instance.TryGetFgObject( id );
                            if ( fgObj != null )
                            {

                                fgObj.SlowestBoostableGroupMoveSpeed = minBoostSpeed;
                                fgObj.SlowestNonBoostableGroupMoveSpeed = minNonBoostSpeed;
                            }
                        }
                    }
                }
                break;
            case GameCommandType.CreateFlare:
                {
                    int playerNumber = GetInt( 0 );
                    int planetIndex = GetInt( 3 );
                    if ( Game.Instance.planets.Count > planetIndex )
                    {
                        Planet planet = Game.Instance.planets[planetIndex];
                        // Arguments are: 0 the player, 1 and 2 the point, and 3 the planet. The
                        // flare gets a fixed value of 50, and the sound plays for the UI player's
                        // teammates.
                        planet.Flares.Add( new Flare( playerNumber, 50, ZenmevelPoint.Create( GetInt( 1 ), GetInt( 2 ) ), planet ) );
                        if ( Player.AreSameTeam( playerNumber, Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) ) )
                            Game.Instance.PlaySound( "Flare", SoundType.Interface );
                    }
                }
                break;
            case GameCommandType.SyncPlayerLocalData:
                {
                    int playerNumber = GetInt( 0 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    // Replaces the player's synced data with a freshly deserialized object from
                    // argument 1.
                    player.SyncedLocalDataSim = PlayerSyncedLocalData.DeserializeFromString( GetString( 1 ) );
                }
                break;
            case GameCommandType.SyncPlayerGlobalSettings:
                {
                    int playerNumber = GetInt( 0 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    player.GalaxySettings = PlayerGalaxySettings.DeserializeFromString( GetString( 1 ) );
                    // When the settings belong to the UI player, the controls window is notified.
                    if ( player.Number == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                    {
                        //actually do something since this is for us
                        PerPlayerControlsWindow.Instance.NotifyOfSyncPlayerGlobalSettingsOnCurrentLocalPlayer();
                    }
                }
                break;
            case GameCommandType.SyncPlayerPlanetSettings:
                {
                    int playerNumber = GetInt( 0 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    int planetIndex = GetInt( 1 );
                    // Argument 1 indexes the per-planet settings array directly.
                    player.PerPlanetSettings[planetIndex] = PlayerPlanetSettings.DeserializeFromString( GetString( 2 ) );
                }
                break;
            case GameCommandType.SyncPlayerControlGroupSettings:
                {
                    int playerNumber = GetInt( 0 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    int controlGroup = GetInt( 1 );
                    // Argument 1 indexes the per-group settings array directly.
                    player.PerControlGroupSettings[controlGroup] = PlayerControlGroupSettings.DeserializeFromString( GetString( 2 ) );
                }
                break;
            case GameCommandType.SwitchHeroShip:
                {
                    int playerNumber = GetInt( 0 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    ForegroundObjectType which = (ForegroundObjectType)GetInt( 1 );

                    string stringOfLoadout = GetString( 2 );
                    string[] splitModules = stringOfLoadout.Split( new char[] { ',' } );
                    // The stored loadout is replaced from the comma list in argument 2 on every
                    // call, even when the hero type stays the same.
                    player.LastChosenHeroUnitModuleLoadout.Clear();
                    for ( int j = 0; j < splitModules.Length; j++ )
                        player.LastChosenHeroUnitModuleLoadout.Add( (ForegroundObjectType)Convert.ToInt32( splitModules[j] ) );

                    // Acts only on a real change of type. Entries of HumanHeroShips that belong to
                    // another player number are skipped.
                    if ( player.CurrentlySelectedHeroUnitType != which )
                    {
                        player.CurrentlySelectedHeroUnitType = which;
                        //kill off any existing hero ships the player has so that the next one is of the new type
                        ForegroundObject checkFGObj;
                        for ( int j = 0; j < player.HumanHeroShips.Count; j++ )
                        {
                            checkFGObj = player.HumanHeroShips[j];
                            if ( checkFGObj.UnitData.PlayerNumber != player.Number )
                                continue; //no side switching for you!

                            checkFGObj.Die( DeathCause.HeroUnitBeingSwitchedOut, null );
                        }
                    }
                }
                break;
            case GameCommandType.ChangePerformanceProfile:
                {
                    PerformanceMode mode = (PerformanceMode)Convert.ToInt32( GetInt( 0 ) );
                    // Unknown modes are ignored, and a mode equal to the current one changes
                    // nothing.
                    if ( PerformanceModeData.Dictionary[(int)mode] == null )
                        return;
                    if ( Game.Instance.Options.Performance.Mode != mode )
                    {
                        Game.Instance.Options.Performance = PerformanceModeData.Dictionary[(int)mode];

                        //push the new settings immediately into effect
                        foreach ( ForegroundObject fgObj in Game.Instance.globalFgObjectsInternal.Values )
                        {
                            // Applied to every object in the global object table.
                            fgObj.FullRecalculateSkipCount = 100;
                        }
                    }
                }
                break;
            case GameCommandType.DoAutosave:
                {
                    // The name is built from localized parts, with a game-over suffix after the
                    // game has ended and a date-time stamp when autosaves are kept. Without the
                    // stamp, the same file name is reused each time.
                    string saveName = Language.Current.GetValue("Autosave");
                    if ( Game.Instance.IsGameOver )
                        saveName += "_" + Language.Current.GetValue("Autosave_AfterGameOver");
                    if ( Game.Instance.GameSettings.KeepAutosaves )
                        saveName += "_" + Configuration.GetFormattedDateTimeStamp( DateTime.Now );
                    // Saved under the Save directory of the local application data folder, after
                    // which in-game achievements are checked.
                    Game.Instance.DoSaveGame( Configuration.GetLocalApplicationDataFolder() + "/Save/" + saveName + ".sav", false );
                    Achievement.CheckAllIngameCompletion();
                }
                break;
            case GameCommandType.ResearchTech:
                {
                    int playerNumber = GetInt( 1 );
                    if ( playerNumber < 0 || playerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[playerNumber];
                    // Argument 0 indexes the tech prototypes directly; argument 1 is the player.
                    Tech tech = DatabaseContent.TechPrototypes[GetInt( 0 )];

                    player.ResearchTech( tech.Type, false, true, false );
                }
                break;
            case GameCommandType.SetAttackTarget:
                {
                    // Arguments are: 0 the attackers, 1 the targets, 2 attack-move, 3 the
                    // waypoint, and 4 the same-type flag. Optional 5 respects the target menu, and
                    // optional 6 enables per-type sorting.
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    int id;
                    string[] stringIDsToAttack = GetString( 1 ).Split( new char[] { ',' } );
                    int attackMove = GetInt( 2 );
                    int waypoint = GetInt( 3 );
                    int allSameType = GetInt( 4 );
                    int respectsPlayerTargetMenu = 0;
                    if ( Data.Length > 5 )
                        respectsPlayerTargetMenu = GetInt( 5 );

                    int previousCommandCount = 0;
                    bool processPerTypeTargets = false;
                    Dictionary<ForegroundObjectType, List<ForegroundObject>> perTypeTargets = null;
                    // Per-type sorting is honoured only for non-AI commands.
                    if ( Data.Length > 6 && this.AICommand <= 0 ) //only the player gets the per-type allocation
                    {
                        processPerTypeTargets = stringIDsToAttack.Length > 0 && GetInt( 6 ) == 1;
                        if ( processPerTypeTargets )
                            perTypeTargets = new Dictionary<ForegroundObjectType, List<ForegroundObject>>();
                    }

                    List<ForegroundObject> listOfTargets = null;
                    // For non-AI commands, targets are gathered into a list and cached per
                    // attacker type, so attackers of the same type reuse one filtered and possibly
                    // sorted order. AI commands add orders directly as targets are found.
                    if ( stringIDsToAttack.Length > 0 && this.AICommand <= 0 )
                    {
                        listOfTargets = new List<ForegroundObject>(); //save to sort for our per-type logic
                        if ( perTypeTargets == null )
                            perTypeTargets = new Dictionary<ForegroundObjectType, List<ForegroundObject>>();
                    }

                    ForegroundObject fgObject;
                    ForegroundObject fgObject2;

                    bool firstCommandOnSelection;
                    List<ForegroundObject> targetsToUse = null;
                    bool firstCommandAdded = false;
                    foreach ( string stringID in stringIDs )
                    {
                        id = Convert.ToInt32( stringID );
                        fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject == null )
                            continue;
                        // Dead or removed attackers are skipped.
                        if ( fgObject.Health <= 0 || fgObject.ToBeRemoved ) //may have been dead and removed since we started the request
                            continue;
                        if ( waypoint == -67 && fgObject.CurrentCommands != null && fgObject.CurrentCommands.Count > 0 )
                        {
                            continue; //skip this unit, he's already got a command!
                        }
                        firstCommandOnSelection = true;

                        // A cached list is reused only for attacker types already handled earlier
                        // in this command.
                        if ( perTypeTargets != null && perTypeTargets.ContainsKey( fgObject.UnitData.Immutable.Type ) )
                        {
                            //reuse the list if we've already sorted for this unit type
                            targetsToUse = perTypeTargets[fgObject.UnitData.Immutable.Type];
                        }
                        else
                        {
                            if ( listOfTargets != null )
                            {
                                listOfTargets.Clear();
                                targetsToUse = listOfTargets;
                            }
                            foreach ( string stringID2 in stringIDsToAttack )
                            {
                                id = Convert.ToInt32( stringID2 );
                                fgObject2 = Game.Instance.TryGetFgObject( id );
                                if ( fgObject2 == null )
                                    continue;
                                if ( fgObject2.Health <= 0 || fgObject2.ToBeRemoved ) //may have been dead and removed since we started the request
                                    continue;
                                // Targets must share the attacker's planet and be hittable by it.
                                if ( fgObject2.CurrentPlanet != fgObject.CurrentPlanet )
                                    continue;
                                if ( fgObject.UnitData.Immutable.UnhittableTypes[(int)fgObject2.UnitData.Immutable.Type] )
                                    continue;
                                if ( this.AICommand > 0 && fgObject.HeldByTractorBeam != null )
                                    continue; //generally, we don't let the AI give orders to a ship held by a tractor beam

                                // Direct mode: the first valid target clears old orders unless the
                                // waypoint is 1, and each target then becomes one attack command.
                                if ( listOfTargets == null )
                                {
                                    //add the command directly
                                    if ( waypoint != 1 && firstCommandOnSelection )
                                        fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                                    previousCommandCount = fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count;
                                    UnitCommand newCommand = UnitCommand.Create();
                                    newCommand.Fill( UnitCommandType.Attack, fgObject2.FGObjectNumber, attackMove,
                                        allSameType, processPerTypeTargets ? 1 : 0, respectsPlayerTargetMenu );
                                    fgObject.AddCommand( newCommand, true, this.AICommand > 0 );
                                    if ( !firstCommandAdded )
                                    {
                                        if ( ( fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count ) > previousCommandCount )
                                        {
                                            if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                            {
                                                Game.Instance.PlaySound( "AttackCommand", SoundType.Interface );
                                                firstCommandAdded = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //save to a list for later use
                                    listOfTargets.Add( fgObject2 );
                                }

                                if ( firstCommandOnSelection )
                                    firstCommandOnSelection = false;
                            }
                            // Sorting applies only when per-type processing was requested. The
                            // cache stores a copy because listOfTargets is cleared and reused for
                            // the next type.
                            if ( listOfTargets != null )
                            {
                                if ( processPerTypeTargets )
                                    ForegroundObject.SortPredeterminedTargetListForAttackingType( fgObject, listOfTargets );

                                if ( perTypeTargets != null )
                                    perTypeTargets[fgObject.UnitData.Immutable.Type] = new List<ForegroundObject>( listOfTargets );
                            }
                        }
                        // In list mode, each attacker clears its orders unless the waypoint is 1,
                        // then gets one attack command per target in list order. The attack sound
                        // plays once per command, on the first accepted order for a UI-player
                        // unit.
                        if ( targetsToUse != null )
                        {
                            if ( waypoint != 1 )
                                fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                            previousCommandCount = fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count;
                            foreach ( ForegroundObject obj in targetsToUse )
                            {
                                UnitCommand newCommand = UnitCommand.Create();
                                newCommand.Fill( UnitCommandType.Attack, obj.FGObjectNumber, attackMove,
                                        allSameType, processPerTypeTargets ? 1 : 0, respectsPlayerTargetMenu );
                                fgObject.AddCommand( newCommand, true, this.AICommand > 0 );
                                if ( !firstCommandAdded )
                                {
                                    if ( ( fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count ) > previousCommandCount )
                                    {
                                        if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                        {
                                            Game.Instance.PlaySound( "AttackCommand", SoundType.Interface );
                                            firstCommandAdded = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case GameCommandType.OrderCoordinatedUnitsToAttackTarget:
                {
                    // Argument 0 lists the coordinators, 1 the target, and 2 the attack-move mode.
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    int id;
                    int toAttackID = GetInt( 1 );
                    bool isAttackMove = GetInt( 2 ) == 1;
                    ForegroundObject toAttack = Game.Instance.TryGetFgObject( toAttackID );
                    if ( toAttack == null )
                        return;
                    if ( toAttack.Health <= 0 || toAttack.ToBeRemoved ) //may have been dead and removed since we started the request
                        return;

                    ForegroundObject fgObject2;
                    foreach ( string stringID in stringIDs )
                    {
                        id = Convert.ToInt32( stringID );
                        fgObject2 = Game.Instance.TryGetFgObject( id ); //this is the coordinator
                        if ( fgObject2 == null )
                            continue;
                        // Each coordinated ship gets the target unless it already has it, is dead,
                        // is elsewhere, cannot hit it, or is held by a tractor beam under an AI
                        // command. Attack-move mode redirects only bombers.
                        if ( fgObject2.CoordinatedShips != null )
                        {
                            foreach ( ForegroundObject obj in fgObject2.CoordinatedShips )
                            {
                                if ( obj.ObjectToKill == toAttack )
                                    continue;
                                if ( isAttackMove && obj.UnitData.Immutable.ShipType != ShipType.Bomber )
                                    continue; //attack-moving only redirects the bombers
                                if ( obj.Health <= 0 || obj.ToBeRemoved ) //may have been dead and removed since we started the request
                                    continue;
                                if ( toAttack.CurrentPlanet != obj.CurrentPlanet )
                                    continue;
                                if ( obj.UnitData.Immutable.UnhittableTypes[(int)toAttack.UnitData.Immutable.Type] )
                                    continue;
                                if ( this.AICommand > 0 && obj.HeldByTractorBeam != null )
                                    continue; //generally, we don't let the AI give orders to a ship held by a tractor beam

                                obj.ClearCommands( true, true, this.AICommand > 0, true );
                                UnitCommand newCommand = UnitCommand.Create();
                                newCommand.Fill( UnitCommandType.Attack, toAttack.FGObjectNumber, 0, 0, 0, 0 );//the waypoint/overridden fields here are irrelevant
                                obj.AddCommand( newCommand, true, this.AICommand > 0 );
                            }
                        }
                        // Modules follow the same checks but are redirected regardless of the
                        // attack-move flag.
                        if ( fgObject2.Modules != null )
                        {
                            foreach ( ForegroundObject obj in fgObject2.Modules )
                            {
                                if ( obj == null )
                                    continue;
                                if ( obj.ObjectToKill == toAttack )
                                    continue;
                                if ( obj.Health <= 0 || obj.ToBeRemoved ) //may have been dead and removed since we started the request
                                    continue;
                                if ( toAttack.CurrentPlanet != obj.CurrentPlanet )
                                    continue;
                                if ( obj.UnitData.Immutable.UnhittableTypes[(int)toAttack.UnitData.Immutable.Type] )
                                    continue;
                                if ( this.AICommand > 0 && obj.HeldByTractorBeam != null )
                                    continue; //generally, we don't let the AI give orders to a ship held by a tractor beam

                                obj.ClearCommands( true, true, this.AICommand > 0, true );
                                UnitCommand newCommand = UnitCommand.Create();
                                newCommand.Fill( UnitCommandType.Attack, toAttack.FGObjectNumber, 0, 0, 0, 0 );//the waypoint/overridden fields here are irrelevant
                                obj.AddCommand( newCommand, true, this.AICommand > 0 );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.SetAssistTarget:
                {
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    int id;
                    // Arguments are: 0 the units, 1 the assisted object, 2 the waypoint, 3 the
                    // same-type flag, 4 wipes existing, and 5 constructed units only.
                    int assistedID = GetInt( 1 );
                    int waypoint = GetInt( 2 );
                    int allSameType = GetInt( 3 );
                    int wipesExisting = GetInt( 4 );
                    int affectsConstructedUnitsOnly = GetInt( 5 );

                    ForegroundObject assisted = Game.Instance.TryGetFgObject( assistedID );
                    if ( assisted == null )
                        return;

                    int previousCommandCount = 0;

                    ForegroundObject fgObject;
                    foreach ( string stringID in stringIDs )
                    {
                        id = Convert.ToInt32( stringID );
                        fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject != null )
                        {
                            // Old commands are kept only when the same-type flag is 1. The other
                            // values are simply carried in the command.
                            if ( allSameType != 1 )
                                fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                            previousCommandCount = fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count;
                            UnitCommand newCommand = UnitCommand.Create();
                            newCommand.Fill( UnitCommandType.Assist, assisted.FGObjectNumber, waypoint, wipesExisting, affectsConstructedUnitsOnly );
                            fgObject.AddCommand( newCommand, true, this.AICommand > 0 );
                            if ( ( fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count ) > previousCommandCount )
                            {
                                if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                    Game.Instance.PlaySound( "SetAssistTarget", SoundType.Interface );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.SetTransportTarget:
                {
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    int id;
                    int assistedID = GetInt( 1 );
                    int waypoint = GetInt( 2 );
                    int allSameType = GetInt( 3 );
                    int wipesExisting = GetInt( 4 );
                    int ignoresLimits = GetInt( 5 );

                    ForegroundObject transport = Game.Instance.TryGetFgObject( assistedID );
                    if ( transport == null )
                        return;

                    int previousCommandCount = 0;

                    ForegroundObject fgObject;
                    foreach ( string stringID in stringIDs )
                    {
                        id = Convert.ToInt32( stringID );
                        fgObject = Game.Instance.TryGetFgObject( id );
                        if ( fgObject != null )
                        {
                            // Any unit not on the transport's team ends the whole command, so
                            // units later in the list get no order either.
                            if ( !Player.AreSameTeam( fgObject.UnitData.PlayerNumber, transport.UnitData.PlayerNumber ) )
                                return; //only team-mates can board a transport

                            if ( allSameType != 1 )
                                fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                            previousCommandCount = fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count;
                            UnitCommand newCommand = UnitCommand.Create();
                            newCommand.Fill( UnitCommandType.GetInTransport, transport.FGObjectNumber, waypoint, wipesExisting, ignoresLimits );
                            fgObject.AddCommand( newCommand, true, this.AICommand > 0 );
                            if ( ( fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count ) > previousCommandCount )
                            {
                                if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                                    Game.Instance.PlaySound( "SetAssistTarget", SoundType.Interface );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.UnloadTransport:
                {
                    // Arguments are 0, the transport, then optional 1, a type limit, and optional
                    // 2, a count.
                    int id = GetInt( 0 );
                    ForegroundObjectType limitedToType = ForegroundObjectType.None;
                    if ( Data.Length > 1 )
                        limitedToType = (ForegroundObjectType)GetInt( 1 );
                    int count = 0;
                    if ( Data.Length > 2 )
                        count = GetInt( 2 );
                    ForegroundObject fgObject = Game.Instance.TryGetFgObject( id );
                    if ( fgObject != null )
                    {
                        // Unloading is switched on in every case; queue entries only narrow it.
                        fgObject.Unloading = true;
                        if ( limitedToType == ForegroundObjectType.None )
                        {
                            //A none-type item with positive count says "unload this many of any type, in its place in the queue"
                            if ( count == 0 )
                            {
                                //unloading everything is the default state, so nothing is queued
                                return;
                            }
                            else
                            {
                                if ( fgObject.TransportUnloadQueue == null )
                                    fgObject.TransportUnloadQueue = new List<TransportUnloadQueueItem>();
                                fgObject.TransportUnloadQueue.Add( new TransportUnloadQueueItem( ForegroundObjectType.None, count ) );
                            }
                        }
                        else
                        {
                            if ( count == 0 )
                            {
                                //a limited type without a count unloads all of that type; use a large number
                                if ( fgObject.TransportUnloadQueue == null )
                                    fgObject.TransportUnloadQueue = new List<TransportUnloadQueueItem>();
                                fgObject.TransportUnloadQueue.Add( new TransportUnloadQueueItem( limitedToType, 9999 ) );
                            }
                            else
                            {
                                if ( fgObject.TransportUnloadQueue == null )
                                    fgObject.TransportUnloadQueue = new List<TransportUnloadQueueItem>();
                                // For example, type T with count 3 queues one entry for three of
                                // T, and None with count 5 queues five of any type.
                                fgObject.TransportUnloadQueue.Add( new TransportUnloadQueueItem( limitedToType, count ) );
                            }
                        }
                    }
                }
                break;
            case GameCommandType.AddInboundWave:
                {
                    // Parses the wave from argument 0 and ignores a null result. A wave is added
                    // both to its target planet and to the global list.
                    InboundWave wave = InboundWave.ReadCommaString( GetString( 0 ) );
                    if ( wave != null )
                    {
                        wave.ToPlanet.InboundWaves.Add( wave );
                        Game.Instance.InboundWaves.Add( wave );
                        // An AIMods flag at index 7 suppresses the sound.
                        if ( !Game.Instance.Options.AIMods[7] )
                            Game.Instance.PlaySoundIfNotPlaying( "IncomingWaveAdded", SoundType.Interface );
                    }
                }
                break;
            case GameCommandType.GiveUnits:
                {
                    // Argument 0 lists new object numbers and argument 1 the existing objects,
                    // matched by position. Argument 2 is the receiver, and argument 3 marks a
                    // change of hands.
                    string[] stringIDs = GetString( 0 ).Split( new char[] { ',' } );
                    string[] otherStringIDs = GetString( 1 ).Split( new char[] { ',' } );
                    bool changeHands = GetInt( 3 ) == 1;
                    int receivingPlayerNumber = GetInt( 2 );
                    if ( receivingPlayerNumber < 0 || receivingPlayerNumber >= Game.Instance.players.Length )
                        return;
                    Player player = Game.Instance.players[receivingPlayerNumber];
                    if ( player == null || !player.GetMayBeGivenResourcesOrShips() )
                        return;
                    int id;
                    int otherID;
                    ForegroundObject fgObject;

                    bool givenNoTechNotification = false;
                    // Stops at the shorter list, and negative new numbers are skipped.
                    for ( int i = 0; i < stringIDs.Length; i++ )
                    {
                        id = Convert.ToInt32( stringIDs[i] );
                        if ( id < 0 )
                            continue;
                        if ( i >= otherStringIDs.Length )
                            break;
                        otherID = Convert.ToInt32( otherStringIDs[i] );
                        fgObject = Game.Instance.TryGetFgObject( otherID );
                        if ( fgObject != null )
                        {
                            // A Normal unit already owned by the receiver is left alone.
                            if ( fgObject.UnitData.PlayerNumber == player.Number && fgObject.ActionStatus == ActionStatus.Normal )
                                continue; //never give the player's ships to the player's ships, it's a waste of time!

                            if ( fgObject.CurrentPlanet != null )
                            {
                                // A voluntary gift needs the receiver to have tech for the ship,
                                // unless it is omnipotent, and the type must be giftable. Energy
                                // must also stay non-negative on both sides: the giver loses an
                                // active producer's output, and the receiver takes on the unit's
                                // use.
                                if ( !changeHands )
                                {
                                    if ( !player.IsOmnipotent )
                                    {
                                        if ( !player.GetHasTechForShip( fgObject ) )
                                        {
                                            if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && !givenNoTechNotification )
                                            {
                                                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                                givenNoTechNotification = true;
                                            }
                                            continue;
                                        }
                                    }
                                    if ( !fgObject.UnitData.Immutable.CanGive )
                                    {
                                        //the GUI prevents this at present, but it could be triggered by manipulation of the network traffic
                                        if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && !givenNoTechNotification )
                                        {
                                            Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                            givenNoTechNotification = true;
                                        }
                                        continue;
                                    }
                                    if ( fgObject.UnitData.EnergyProduction > 0 && !fgObject.IsSelfBuilding && fgObject.IsBuyQueueEnabled )
                                    {
                                        // For example, a giver with 30 spare giving away a
                                        // producer of 50 that uses 10 gets 30 - 50 + 10 = -10, so
                                        // the gift is refused.
                                        if ( fgObject.UnitData.Player.GetNetEnergyMinusBuffer() - fgObject.UnitData.EnergyProduction + fgObject.UnitData.EnergyUse < 0 )
                                        {
                                            if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && !givenNoTechNotification )
                                            {
                                                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                                givenNoTechNotification = true;
                                            }
                                            continue;
                                        }
                                    }
                                    if ( fgObject.UnitData.EnergyUse > 0 )
                                    {
                                        if ( player.GetNetEnergyMinusBuffer() - fgObject.UnitData.EnergyUse + fgObject.UnitData.EnergyProduction < 0 )
                                        {
                                            if ( fgObject.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) && !givenNoTechNotification )
                                            {
                                                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                                                givenNoTechNotification = true;
                                            }
                                            continue;
                                        }
                                    }
                                }
                                //figure out the health of the existing object now
                                int curHealth = fgObject.Health;
                                Planet planetWeAreAt = fgObject.CurrentPlanet;
                                AddFGObjectFailureReason failureReason;
                                // A new object is created for the receiver with the number from
                                // argument 0. Health, rotation, build progress, timers, cloaking
                                // and supply are then copied before the old object is removed.
                                ForegroundObject newObj = Game.Instance.AddFgObject( id, fgObject.LocationCenter.X, fgObject.LocationCenter.Y,
                                    planetWeAreAt, fgObject.UnitData.Immutable.Type, player.Number, false, false, false, false,
                                    true, changeHands, changeHands, ActionStatus.Normal, null, -1, false, true, false, true, null, out failureReason );
                                if ( newObj != null )
                                {
                                    //copy health because the unit isn't completed yet!
                                    newObj.SetHealth( curHealth, false, false, false, null );
                                    newObj.RotationRadiansSim = fgObject.RotationRadiansSim;
                                    newObj.IsSelfBuilding = fgObject.IsSelfBuilding;
                                    newObj.InternalBuildPoints = fgObject.InternalBuildPoints;
                                    // A self-building unit also carries over its stored build
                                    // metal and joins the receiver's self-builder list once.
                                    if ( fgObject.IsSelfBuilding )
                                    {
                                        newObj.SetStoredBuildResources( fgObject.StoredBuildMetal, false );
                                        if ( !newObj.UnitData.Player.SelfBuilders.Contains( newObj ) )
                                            newObj.UnitData.Player.SelfBuilders.Add( newObj );
                                    }
                                    newObj.LastAngeredGameSecond = fgObject.LastAngeredGameSecond;
                                    newObj.LastDamagedGameSecond = fgObject.LastDamagedGameSecond;
                                    newObj.AttackRechargeSeconds = fgObject.AttackRechargeSeconds;
                                    newObj.CloakingLevel = fgObject.CloakingLevel;
                                    newObj.CloakingNoneSeconds = fgObject.CloakingNoneSeconds;
                                    newObj.CloakingRechargeSeconds = fgObject.CloakingRechargeSeconds;
                                    newObj.HasSupply = fgObject.HasSupply;

                                    Game.Instance.players[fgObject.UnitData.PlayerNumber].Stats.LogGivenShip();
                                    Game.Instance.players[newObj.UnitData.PlayerNumber].Stats.LogReceivedShip();

                                    //Kill off the old one
                                    Game.Instance.RemoveFgObject( fgObject, false );
                                    // Receiving a command station resets the receiver's unit
                                    // types.
                                    if ( newObj.UnitData.Immutable.ShipType == ShipType.Command_Station )
                                        Game.Instance.players[newObj.UnitData.PlayerNumber].ResetUnitTypes();


                                    //forcibly remove and re-add to the planet so caps and such get recalculated
                                    newObj.SetCurrentPlanet( null, true, true );
                                    newObj.SetCurrentPlanet( planetWeAreAt, true, true );

                                    newObj.IsSettledAtLocation = true;

                                    newObj.LocationCenter = fgObject.LocationCenter;
                                    // A change of hands forces Normal status on the new object.
                                    if ( changeHands )
                                        newObj.ActionStatus = ActionStatus.Normal;
                                }

                                // Capture rewards use the old object's type flags: bonus knowledge
                                // for all non-champions, and an unlock unless the planet has
                                // already had a ship-design hack.
                                if ( changeHands )
                                {
                                    if ( fgObject.UnitData.Immutable.KnowledgeGainOnCapture > 0 )
                                        OffroadScenarioLogic.Instance.GrantBonusKnowledgeToAllNonChampions( fgObject.UnitData.Immutable.KnowledgeGainOnCapture );

                                    if ( fgObject.UnitData.Immutable.UnlocksShipTypeOnCapture )
                                    {
                                        if ( newObj.CurrentPlanet == null || !newObj.CurrentPlanet.PreviouslyPerformedHackingTypes.Contains( HackerType.ShipDesignHacker ) )
                                        {
                                            ShipType shipType = player.UnlockBonusUnitTypeForPlayerTeam( newObj.CurrentPlanet, false, true );
                                            if ( shipType == ShipType.None )
                                                ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine("", Language.Current.GetValue("ShipUnlockedRandom"), FontType.ChatText, ColorMath.Gold ) );
                                            else
                                                ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine("", Language.Current.GetValue("ShipUnlocked") + ShipTypeData.Dictionary[(int)shipType].Name, FontType.ChatText, ColorMath.Gold ) );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Shared move routine. It optionally spreads large plain moves, applies formation offsets
    /// around the group's average position, or hands out arc points, and then gives each unit one
    /// move command.
    /// </summary>
    private void HandleSetMoveDestinationFormationMoveAndArcMoveCommands( string[] objects, ZenmevelPoint destPoint, int attackMove, int waypoint, int slowestMoveBoost, int slowestMoveNon,
                                                                bool isFormationMove, int arcMoveRadius, int arcMoveCenterDegreeOfArc, int arcMoveDegreesOfArc, bool arcMoveFillArc )
    {
        int id;
        bool isArcMove = arcMoveRadius != 0;

        ForegroundObject fgObject;

        //for very large plain moves, spread the destinations out in a circle instead of piling everything on one point
        bool useSpreadDestinations = false;
        int destPointsCyclingIndex = 0;
        ZenmevelPoint dest_workingPoint;
        int pointsCyclingIndex = 0;
        int packedDistances = 0;
        int averagePackedRadius = 0;
        int packedCount = 0;
        // Plain moves of more than 300 units are spread over points in a circle around the
        // destination, spaced by twice the average radius of the units being packed.
        if ( !isFormationMove && !isArcMove && objects.Length > 300 )
        {
            useSpreadDestinations = true;
            foreach ( string stringID in objects )
            {
                id = Convert.ToInt32( stringID );
                fgObject = Game.Instance.TryGetFgObject( id );
                if ( fgObject == null )
                    continue;
                if ( fgObject.CurrentPlanet == null )
                    continue;
                // Units with sticky offsets neither count toward the spread nor take spread
                // points.
                if ( fgObject.GetEffectiveShouldStickyFormationOffsets() )
                    continue; //units that keep their formation offsets are not packed together
                packedDistances += fgObject.UnitData.Immutable.LoneUnitRadius;
                packedCount++;
            }
            // With no units to pack, the radius stays 0.
            if ( packedCount > 0 )
                averagePackedRadius = packedDistances / packedCount;

            WorkingDestinationPointsList.Clear();
            ShapeMoveFunctions.FillListWithPointsInCircleFromOrigin( WorkingDestinationPointsList, destPoint, Mat.Zero,
                                                360, averagePackedRadius * 2, packedCount, false, false );
        }
        ZenmevelPoint locationAverage = ZenmevelPoint.Create( 0, 0 );
        // Formation moves use the integer average of unit positions as the group centre. For
        // example, units at x 100 and 301 average to 200.
        if ( isFormationMove )
        {
            int locationSumX = 0;
            int locationSumY = 0;
            int locationCount = 0;
            foreach ( string stringID in objects )
            {
                id = Convert.ToInt32( stringID );
                fgObject = Game.Instance.TryGetFgObject( id );
                if ( fgObject == null )
                    continue;
                if ( fgObject.CurrentPlanet == null )
                    continue;
                locationSumX += fgObject.LocationCenter.X;
                locationSumY += fgObject.LocationCenter.Y;
                locationCount++;
            }
            if ( locationCount > 0 )
            {
                locationAverage.X = locationSumX / locationCount;
                locationAverage.Y = locationSumY / locationCount;
            }
        }
        int commandCountBefore;
        int radiusTotal = 0;
        int averageRadius = 0;
        int objectCount = 0;
        // Arc moves compute the average unit radius, then fill points either across the arc's area
        // or along its edge.
        if ( isArcMove )
        {
            foreach ( string stringID in objects )
            {
                id = Convert.ToInt32( stringID );
                fgObject = Game.Instance.TryGetFgObject( id );
                if ( fgObject == null )
                    continue;
                if ( fgObject.CurrentPlanet == null )
                    continue;
                radiusTotal += fgObject.UnitData.Immutable.LoneUnitRadius;
                objectCount++;
            }
            if ( objectCount > 0 )
                averageRadius = radiusTotal / objectCount;

            WorkingPointsOnCircleList.Clear();
            if ( arcMoveFillArc )
                ShapeMoveFunctions.FillListWithPointsInCircleFromOuterEdge( WorkingPointsOnCircleList, destPoint, arcMoveRadius, arcMoveCenterDegreeOfArc, arcMoveDegreesOfArc,
                                            averageRadius * 2, objectCount );
            else
                ShapeMoveFunctions.FillListWithPointsOnCircle( WorkingPointsOnCircleList, destPoint, arcMoveRadius, arcMoveCenterDegreeOfArc, arcMoveDegreesOfArc,
                                            averageRadius, objectCount, false );
        }

        bool firstCommandAdded = false;
        foreach ( string stringID in objects )
        {
            id = Convert.ToInt32( stringID );
            fgObject = Game.Instance.TryGetFgObject( id );
            if ( fgObject != null )
            {
                if ( fgObject.CurrentPlanet != null )
                {
                    // AI commands never redirect a unit held by a tractor beam.
                    if ( this.AICommand > 0 && fgObject.HeldByTractorBeam != null )
                    {
                        continue; //the AI never moves a unit held by a tractor beam
                    }
                    // Waypoint 1 appends; any other value replaces existing orders.
                    if ( waypoint != 1 )
                        fgObject.ClearCommands( true, true, this.AICommand > 0, true );
                    fgObject.IsAutoExploring = false; //if the player sends a ship somewhere, we should clear out any auto-explore logic
                    commandCountBefore = fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count;

                    dest_workingPoint = destPoint;
                    bool dest_ignoresFormationOffset = fgObject.GetEffectiveShouldStickyFormationOffsets();
                    if ( isFormationMove )
                    {
                        // Offsets are set only when both are zero, so a formation is remembered
                        // from the first formation move. For example, a unit at 450,300 with a
                        // centre at 400,300 keeps the offset 50,0 and goes to the destination plus
                        // 50,0.
                        if ( fgObject.FormationOffsetX == 0 && fgObject.FormationOffsetY == 0 )
                        {
                            //if the offsets haven't been set yet, then set them now to the position of the ship relative to the average of all the ships
                            fgObject.FormationOffsetX = fgObject.LocationCenter.X - locationAverage.X;
                            fgObject.FormationOffsetY = fgObject.LocationCenter.Y - locationAverage.Y;
                        }
                        dest_workingPoint.X += fgObject.FormationOffsetX;
                        dest_workingPoint.Y += fgObject.FormationOffsetY;
                    }
                    else
                    {
                        //units with sticky formation offsets keep them across plain moves
                        if ( dest_ignoresFormationOffset )
                        {
                            dest_workingPoint.X += fgObject.FormationOffsetX;
                            dest_workingPoint.Y += fgObject.FormationOffsetY;
                        }
                        else
                        {
                            // Plain moves drop the offsets of non-sticky units.
                            fgObject.FormationOffsetX = 0;
                            fgObject.FormationOffsetY = 0;
                        }
                    }

                    if ( isArcMove )
                    {
                        // Arc points are handed out in order, wrapping when units outnumber
                        // points. An arc point replaces any offset destination.
                        if ( WorkingPointsOnCircleList.Count > 0 )
                        {
                            dest_workingPoint = WorkingPointsOnCircleList[pointsCyclingIndex % WorkingPointsOnCircleList.Count];
                            pointsCyclingIndex++;
                        }
                    }
                    if ( useSpreadDestinations && !dest_ignoresFormationOffset )
                    {
                        // Spread points replace the destination for non-sticky units, also
                        // wrapping when needed.
                        if ( destPointsCyclingIndex < WorkingDestinationPointsList.Count )
                            dest_workingPoint = WorkingDestinationPointsList[destPointsCyclingIndex];
                        else //if there are more ships than points, cycle back through the points
                            dest_workingPoint = WorkingDestinationPointsList[destPointsCyclingIndex % WorkingDestinationPointsList.Count];
                        destPointsCyclingIndex++;
                    }

                    UnitCommand newCommand = UnitCommand.Create();
                    // The two slowest-speed arguments are passed through unchanged.
                    newCommand.Fill( UnitCommandType.Move, dest_workingPoint.X, dest_workingPoint.Y, attackMove,
                        slowestMoveBoost, slowestMoveNon );
                    fgObject.AddCommand( newCommand, true, this.AICommand > 0 );

                    if ( !firstCommandAdded )
                    {
                        if ( ( fgObject.CurrentCommands == null ? 0 : fgObject.CurrentCommands.Count ) > commandCountBefore )
                        {
                            if ( Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) == fgObject.UnitData.PlayerNumber )
                                firstCommandAdded = true;
                        }
                    }
                }
            }
        }

        // One move sound per command, played only if a UI-player unit accepted an order.
        if ( firstCommandAdded )
            Game.Instance.PlaySound( "MoveCommand", SoundType.Interface );
    }

    private void HandleSetMoveDestinationCommand()
    {
        // Plain move: only arguments 0 to 6 are read, with formation and arc turned off.
        string[] objects = GetString( 0 ).Split( new char[] { ',' } );
        ZenmevelPoint destPoint = ZenmevelPoint.Create( GetInt( 1 ), GetInt( 2 ) );
        int attackMove = GetInt( 3 );
        int waypoint = GetInt( 4 );
        int slowestMoveBoost = GetInt( 5 );
        int slowestMoveNon = GetInt( 6 );
        HandleSetMoveDestinationFormationMoveAndArcMoveCommands( objects, destPoint, attackMove, waypoint, slowestMoveBoost, slowestMoveNon,
            false, 0, 0, 0, false );
    }

    private void HandleFormationMoveCommand()
    {
        string[] objects = GetString( 0 ).Split( new char[] { ',' } );
        ZenmevelPoint destPoint = ZenmevelPoint.Create( GetInt( 1 ), GetInt( 2 ) );
        int attackMove = GetInt( 3 );
        int waypoint = GetInt( 4 );
        int slowestMoveBoost = GetInt( 5 );
        int slowestMoveNon = GetInt( 6 );
        // The formation flag is the optional argument 7.
        bool isFormationMove = Data.Length > 7 && GetInt( 7 ) == 1;
        HandleSetMoveDestinationFormationMoveAndArcMoveCommands( objects, destPoint, attackMove, waypoint, slowestMoveBoost, slowestMoveNon,
            isFormationMove, 0, 0, 0, false );
    }

    private void HandleArcMoveCommand()
    {
        string[] objects = GetString( 0 ).Split( new char[] { ',' } );
        ZenmevelPoint destPoint = ZenmevelPoint.Create( GetInt( 1 ), GetInt( 2 ) );
        int attackMove = GetInt( 3 );
        int waypoint = GetInt( 4 );
        int slowestMoveBoost = GetInt( 5 );
        int slowestMoveNon = GetInt( 6 );
        bool isFormationMove = Data.Length > 7 && GetInt( 7 ) == 1;
        int arcMoveRadius = 0;
        int arcMoveCenterDegreeOfArc = 0;
        int arcMoveDegreesOfArc = 0;
        bool arcMoveFillArc = false;
        // Arc parameters are read only when all four, up to index 11, are present. Otherwise the
        // radius stays 0, which makes this a formation or plain move.
        if ( Data.Length > 11 )
        {
            arcMoveRadius = GetInt( 8 );
            arcMoveCenterDegreeOfArc = GetInt( 9 );
            arcMoveDegreesOfArc = GetInt( 10 );
            arcMoveFillArc = GetInt( 11 ) == 1;
        }
        HandleSetMoveDestinationFormationMoveAndArcMoveCommands( objects, destPoint, attackMove, waypoint, slowestMoveBoost, slowestMoveNon,
            isFormationMove, arcMoveRadius, arcMoveCenterDegreeOfArc, arcMoveDegreesOfArc, arcMoveFillArc );
    }

    /// <summary>
    /// Returns true, with a buzz for the UI player, when the object is building itself or is fading
    /// out with FadeInAmount below 255. Otherwise it flags an existing object for an AI refresh and
    /// returns false. A missing object returns false.
    /// </summary>
    public static bool StopIfSelfBuilding( int FgObjectNumber )
    {
        ForegroundObject fgObj = Game.Instance.TryGetFgObject( FgObjectNumber );
        if ( fgObj != null )
        {
            if ( fgObj.IsSelfBuilding || ( fgObj.FadeInAmount < byte.MaxValue && fgObj.IsFadingOut ) )
            {
                if ( fgObj.UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                return true;
            }
            fgObj.IsAIRefreshNeededNonSim = true;
        }
        return false;
    }

    /// <summary>
    /// Decides by this command's type whether the other command duplicates it. When either command
    /// has null Data, the answer is false.
    /// </summary>
    public bool IsRedundantCommand( GameCommand OtherCommand )
    {
        if ( Data != null && OtherCommand.Data != null )
        {
            switch ( Type )
            {
                case GameCommandType.AddInboundWave:
                case GameCommandType.AdjustBuyQueue:
                case GameCommandType.PlaceNewShip:
                case GameCommandType.SetBuyQueueLooping:
                case GameCommandType.SetBuyQueueEnabled:
                case GameCommandType.AIBuyShip:
                case GameCommandType.SetPlanetPriority:
                case GameCommandType.RebuildShip:
                case GameCommandType.DoAutosave:
                case GameCommandType.ClearBuyQueue:
                case GameCommandType.SetPlanetNotes:
                case GameCommandType.ExecuteCheat:
                case GameCommandType.SetWaitPoint:
                case GameCommandType.SetPlanetName:
                case GameCommandType.PlayAIVoiceCommandServer:
                case GameCommandType.PlayAIVoiceCommandClient:
                case GameCommandType.ReclaimUnits:
                case GameCommandType.AllocateFgObjectNumber:
                case GameCommandType.MetamorphoseUnit:
                case GameCommandType.ReplicateUnit:
                case GameCommandType.AutoCreateUnitInside:
                case GameCommandType.GiveResources:
                case GameCommandType.ClearWaitPoint:
                case GameCommandType.AutoCreateUnitOutside:
                case GameCommandType.AutoCreateDroneForHybridHive:
                case GameCommandType.AppendAISubroutineMission:
                case GameCommandType.RemoveFirstAISubroutineMission:
                case GameCommandType.PrependAISubroutineMission:
                case GameCommandType.ClearAISubroutineMissions:
                case GameCommandType.AIReplaceModule:
                case GameCommandType.AICreateBarracks:
                case GameCommandType.SyncPlayerGlobalSettings:
                case GameCommandType.SyncPlayerPlanetSettings:
                case GameCommandType.ChangePerformanceProfile:
                case GameCommandType.SyncPlayerLocalData:
                case GameCommandType.SpawnEventAttack:
                case GameCommandType.RefreshForAIIfExists:
                case GameCommandType.SendLocalMessageFromAI:
                case GameCommandType.SwitchHeroShip:
                case GameCommandType.SyncPlayerControlGroupSettings:
                case GameCommandType.DoAIReinforcementsDonation:
                case GameCommandType.PlaceConstructionTemplate:
                case GameCommandType.ChangeAllySettings:
                    return false; //these commands can meaningfully all stack up and execute well
                // These types are redundant only when the type and the string form of every
                // argument match exactly.
                case GameCommandType.ResearchTech:
                case GameCommandType.GiveUnits:
                case GameCommandType.SetControlGroup:
                case GameCommandType.ScrapUnits:
                case GameCommandType.CreateFlare:
                case GameCommandType.StopUnit:
                case GameCommandType.UnsetControlGroup:
                case GameCommandType.CancelUnload:
                case GameCommandType.IntializePlanetDecolonization: //if a different planet has their own planetnumber, they won't be redundant
                    if ( OtherCommand.Type != Type )
                        return false;
                    if ( OtherCommand.Data.Length != Data.Length )
                        return false;
                    for ( int i = 0; i < Data.Length; i++ )
                    {
                        if ( Data[i].ToString() != OtherCommand.Data[i].ToString() )
                            return false; //args are different
                    }
                    //otherwise they're definitely the same command
                    return true;
                // Unload commands count as duplicates only with at most two arguments that all
                // match, so any command with a count is distinct.
                case GameCommandType.UnloadTransport:
                    if ( OtherCommand.Type != GameCommandType.UnloadTransport )
                        return false;
                    if ( OtherCommand.Data.Length != Data.Length )
                        return false; //if they don't have the same number of args, they're obviously not the same thing
                    if ( OtherCommand.Data.Length > 2 )
                        return false;
                    for ( int i = 0; i < Data.Length; i++ )
                    {
                        if ( Data[i].ToString() != OtherCommand.Data[i].ToString() )
                            return false; //args are different
                    }
                    //otherwise they're definitely the same command
                    return true;
                // Orders keyed by unit list: the same type with the same argument 0 is redundant
                // whatever the other arguments are.
                case GameCommandType.SetMoveDestination:
                case GameCommandType.SetWormholePath:
                case GameCommandType.SetGatherPoint:
                case GameCommandType.SetAssistTarget:
                case GameCommandType.SetTransportTarget:
                case GameCommandType.SetFormation:
                case GameCommandType.ArcMove:
                case GameCommandType.SetAutoExplore:
                    if ( OtherCommand.Type != Type )
                        return false;
                    if ( GetString( 0 ) == OtherCommand.GetString( 0 ) )
                        return true;
                    else
                        return false;
                // Redundant when both commands name the same player and the same planet index.
                case GameCommandType.UpdateAlternateGalaxyLayout:
                    if ( OtherCommand.Type != Type )
                        return false;
                    if ( GetString( 0 ) == OtherCommand.GetString( 0 ) && GetString( 1 ) == OtherCommand.GetString( 1 ) )
                        return true; //same player moving the same planet, so the older one is redundant
                    else
                        return false;
                case GameCommandType.SetAttackTarget:
                    if ( OtherCommand.Type != Type )
                        return false;
                    // Redundant when the attackers match and neither command carries waypoint 1 in
                    // argument 3; appended attacks never count as duplicates.
                    if ( GetString( 0 ) == OtherCommand.GetString( 0 ) ) //if the list of units issuing the command is the same
                    {
                        if ( ( Data.Length < 3 || GetInt( 3 ) != 1 ) && ( OtherCommand.Data.Length < 3 || OtherCommand.GetInt( 3 ) != 1 ) )
                            return true;
                        return false;
                    }
                    else
                        return false;
                case GameCommandType.OrderCoordinatedUnitsToAttackTarget:
                    if ( OtherCommand.Type != Type )
                        return false;
                    if ( GetString( 0 ) == OtherCommand.GetString( 0 )
                         && GetInt( 1 ) == OtherCommand.GetInt( 1 )
                         && GetInt( 2 ) == OtherCommand.GetInt( 2 ) )
                    {
                        return true; //same for everything that matters
                    }
                    return false;
                // An unlisted type throws, so every new command type must be added to one of these
                // groups.
                default:
                    throw new NotImplementedException( "You forgot to add IsRedundantCommand logic!" );
            }
        }
        return false;
    }

    /// <summary>
    /// Stores the caller's array itself as Data. With params, calls can list the arguments
    /// positionally.
    /// </summary>
    public void Fill( params object[] FillData )
    {
        Data = FillData;
    }

    //these are just convenience methods, not really that necessary except in read-out scenarios where a web of convoluted
    //Convert calls would otherwise clutter up the place.
    public bool GetBool( int index )
    {
        // From text, Convert.ToBoolean accepts 'True' or 'False', which matches what bool.ToString
        // writes.
        return Convert.ToBoolean( Data[index] );
    }
    public int GetInt( int index )
    {
        // Convert accepts both boxed numbers and numeric strings, so the same read works on
        // commands rebuilt from text; for example, '1' gives 1.
        return Convert.ToInt32( Data[index] );
    }
    public long GetInt64( int index )
    {
        return Convert.ToInt64( Data[index] );
    }
    public string GetString( int index )
    {
        // Returns the string form of whatever is stored; a null entry throws.
        return Data[index].ToString();
    }

    /// <summary>
    /// Builds 'type;AI;arg#arg' with the numeric type. For example, type 5, AI 0 and arguments 7
    /// and 'x' give '5;0;7#x'. Null data gives an empty string.
    /// </summary>
    public string GetStringForDisplay()
    {
        if ( Data == null )
            return "";
        string retVal = ((int)Type) + ";" + this.AICommand + ";";
        bool firstRun = true;
        foreach ( object o in Data )
        {
            if ( firstRun )
                firstRun = false;
            else
                retVal += "#";
            retVal += o;
        }
        return retVal;
    }

    /// <summary>
    /// Writes the same format into the buffer, and writes nothing for null data, matching the
    /// empty-string case below.
    /// </summary>
    public void WriteStateString( ZenmevelCharacterBuffer TargetBuffer )
    {
        if ( Data == null )
            return;
        
        TargetBuffer.Add( (int)Type );
        TargetBuffer.Add(';');
        TargetBuffer.Add( this.AICommand );
        TargetBuffer.Add( ";" );
        bool firstRun = true;
        foreach ( object o in Data )
        {
            if ( firstRun )
                firstRun = false;
            else
                TargetBuffer.Add( '#' );
            TargetBuffer.Add( o.ToString() );
        }
    }

    /// <summary>
    /// Reverses that format: it splits on ';' into the type, the AI number and the argument text,
    /// then splits the argument text on '#' into strings. An empty string gives type None with null
    /// data. Arguments must therefore not contain ';' or '#'.
    /// </summary>
    public static GameCommand CreateFromStateString( string StateString )
    {
        GameCommand retVal;
        if ( StateString == "" )
        {
            retVal.Type = GameCommandType.None;
            retVal.AICommand = 0;
            retVal.Data = null;
            return retVal;
        }
        string[] arr = StateString.Split( new char[] { ';' } );
        retVal.Type = (GameCommandType)Convert.ToInt32( arr[0] );
        retVal.AICommand = Convert.ToInt32( arr[1] );
        // For example, '12;0;3#a,b' gives arguments '3' and 'a,b'.
        retVal.Data = arr[2].Split( new char[] { '#' } );
        return retVal;
    }

    /// <summary>
    /// Writes the AI number, the type name and tab-separated arguments, or 'null', followed by a
    /// newline.
    /// </summary>
    public void DebugWriteDescriptionToBuffer( ZenmevelCharacterBuffer Buffer )
    {
        Buffer.Add( this.AICommand ).Add( '\t' ).Add( Type.ToString() );
        if ( Data == null )
            Buffer.Add( "\tnull" );
        else
            for ( int i = 0; i < Data.Length; i++ )
                Buffer.Add( '\t' ).Add( Data[i].ToString() );
        Buffer.Add( Environment.NewLine );
    }

    /// <summary>
    /// Scratch lists held in static storage are shared by every command and cleared before each
    /// use. Two executions running at once would share them.
    /// </summary>
    private static readonly List<ZenmevelPoint> WorkingPointsOnCircleList = new List<ZenmevelPoint>();
    private static readonly List<ZenmevelPoint> WorkingDestinationPointsList = new List<ZenmevelPoint>();
    private static readonly List<int> WorkingFGObjectNumberList = new List<int>();
}
