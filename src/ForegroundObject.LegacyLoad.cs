/*
 * Rebuilds a foreground object from a delimited legacy state string, and holds the object's
 * in-play helpers for heap trimming, teardown, input commands, effective-flag queries, salvage
 * rules and death. ReadStateStringOld splits the string by FgSerialIndex positions and applies
 * type upgrades or removals before initializing the object. It then copies values into fields, and
 * keeps references to other objects as plain numbers in OnlyForDuringLoadingData. Later fields
 * such as the legacy unit commands read flags set earlier in the same pass, so the order of reads
 * matters. Die runs its steps in a fixed order, each gated by a DeathCause query.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenmevel.Universal;

/// <summary>
/// WARNING: This should ONLY be used only in the Universe.Simulate trees!  
/// Any of the heap assigns should be carefully examined!  Search for tempStatic
/// in this document and you'll find a lot you should trace!
/// This has also been scrubbed for assignments whereever else they may be.
/// </summary>
public partial class ForegroundObject
{
    /// <summary>
    /// Returns true when the object was rebuilt, and false when an upgrade or removal check drops
    /// it or its type resolves to None. Fields that older strings may lack are guarded by a
    /// pieces.Length check. Fields without a guard are expected to be present, so a short or
    /// malformed string throws from Convert or from the array index.
    /// </summary>
    private bool ReadStateStringOld( string StateString )
    {
        // The scratch holder is replaced on every read, so numbers left by an earlier load of this
        // object are discarded before any field is parsed.
        OnlyForDuringLoadingData = new ForegroundObject.LoadedForegroundObjectData();

        string[] pieces = StateString.Split( FGObjectManager.FGObjectDelimiter );
        
        //get the version
        int fgVersion = 0;
        // Strings too short to carry a version are treated as version 0. That selects the oldest
        // formats below: a plain integer build value, a single control group, and commands rebuilt
        // from separate lists.
        if ( pieces.Length > (int) FgSerialIndex.Version )
            fgVersion = System.Convert.ToInt32( pieces[(int) FgSerialIndex.Version] );

        FGObjectNumber = System.Convert.ToInt32( pieces[(int)FgSerialIndex.FGObjectNumber] );
        int x = System.Convert.ToInt32( pieces[(int) FgSerialIndex.LocationX] );
        int y = System.Convert.ToInt32( pieces[(int) FgSerialIndex.LocationY] );
        ForegroundObjectType type = (ForegroundObjectType)System.Convert.ToInt32( pieces[(int)FgSerialIndex.UnitType] );
        int uNumber = System.Convert.ToInt32( pieces[(int) FgSerialIndex.UnitNumber] );

        int planetNumber = System.Convert.ToInt32( pieces[(int) FgSerialIndex.CurrentPlanet] );
        Planet aPlanet = null;
        if ( planetNumber >= 0 )
            aPlanet = Game.Instance.planets[planetNumber];

        // The upgrade checks may rewrite type through ref. The AI check runs first, and the non-AI
        // check only runs when the AI check did not handle the object.
        bool alreadyHandledUpgrade = CheckAIUpgradeOnLoad( aPlanet,
                                                           ref type,
                                                           uNumber );
        if ( !alreadyHandledUpgrade )
            alreadyHandledUpgrade = CheckNonAIUpgradeOnLoad( aPlanet,
                                                             ref type,
                                                             uNumber );
        // Removal checks only run for objects that were not upgraded. Either one returning true
        // discards the object before InitializeDependentVariables touches it.
        if ( !alreadyHandledUpgrade )
        {
            if ( CheckAIRemoveUnusedFGTypeOnLoad( aPlanet,
                                                  ref type,
                                                  uNumber,
                                                  0 ) )
                return false;
            if ( CheckNonAIRemoveUnusedFGTypeOnLoad( aPlanet,
                                                     ref type,
                                                     uNumber ) )
                return false;
        }

        // An upgrade or removal check can leave the type as None without reporting removal, so
        // this catches that case too.
        if ( type == ForegroundObjectType.None )
            return false;

        InitializeDependentVariables( x, y, uNumber, type );

        // Kept as a number in the loading data rather than as an object reference.
        OnlyForDuringLoadingData.LoadedGuardingObjectNumber = System.Convert.ToInt32( pieces[(int) FgSerialIndex.GuardingObjectNumber] );

        // The stored value is divided by 20 with integer truncation, so a stored 39 loads as 1 and
        // a stored 40 loads as 2.
        this.CloakingNoneSeconds = System.Convert.ToInt32( pieces[(int) FgSerialIndex.CloakingNoneSeconds] ) / 20;
        this.CloakingRechargeSeconds = System.Convert.ToInt32( pieces[(int) FgSerialIndex.CloakingRechargeSeconds] ) / 20;

        // The stored x and y are shifted by half the sprite size. A stored x of 100 with a sprite
        // half-width of 16 gives a center X of 116.
        this.locationCenter.X += this.UnitData.Immutable.Animator.Image.SpriteHalfWidth;
        this.locationCenter.Y += this.UnitData.Immutable.Animator.Image.SpriteHalfHeight;

        // Only objects that are on a planet get an empty center replaced with
        // Mat.DefaultNonEmptyPoint. Objects with no planet keep whatever point they have.
        if ( aPlanet != null && Mat.IsPointEmpty( this.LocationCenter ) )
            this.LocationCenter = Mat.DefaultNonEmptyPoint;

        long parsedP;
        // TryParse lets a missing or non-numeric rotation fall back to zero instead of throwing.
        // The parsed long goes to FInt.Create with false.
        if ( long.TryParse( pieces[(int)FgSerialIndex.RotationRadiansSim], out parsedP ) )
            RotationRadiansSim = FInt.Create( parsedP, false );
        else
            RotationRadiansSim = Mat.Zero;

        this.AttackRechargeSeconds = System.Convert.ToInt32( pieces[(int) FgSerialIndex.AttackRechargeSeconds] ) / 20;

        // Negative recharge values are clamped to zero. FullAttackRechargeSeconds is then taken
        // from the clamped value, so it is never negative either.
        if ( this.AttackRechargeSeconds < 0 )
            this.AttackRechargeSeconds = 0;
        this.FullAttackRechargeSeconds = this.AttackRechargeSeconds;

        // Ability recharge reuses the attack recharge just loaded, but only for unit types that
        // have an ability recharge at all.
        if ( this.UnitData.Immutable.AbilityRechargeSeconds > 0 )
            this.AbilityRechargeSeconds = this.AttackRechargeSeconds;

        // An upgraded object starts at the new type's full health, because the stored health
        // belongs to the old type.
        if ( alreadyHandledUpgrade )
            SetHealth( this.UnitData.MaxHealth, false, false, false, null );
        else
            SetHealth( System.Convert.ToInt32( pieces[(int) FgSerialIndex.Health] ), false, false, false, null );

        // Runs after health is set, so whatever SetCurrentPlanet does already sees the loaded
        // health.
        SetCurrentPlanet( aPlanet, true, true );

        this.IsSelfBuilding = Configuration.ReadBool( pieces[(int) FgSerialIndex.IsSelfBuilding] );
        // A value marked with "A", or any value from version 2 on, is read as a long with the
        // marker stripped. For example, "A1234" becomes 1234 and goes to FInt.Create with false.
        // Older values are read as an int and cast to FInt.
        if ( pieces[(int) FgSerialIndex.StoredBuildResources].IndexOf( "A" ) >= 0 || fgVersion >= 2 )
        {
            FInt asheltiumVal = FInt.Create( System.Convert.ToInt64( pieces[(int) FgSerialIndex.StoredBuildResources].Replace( "A", "" ) ), false );
            SetStoredBuildResources( asheltiumVal, false );

            this.InternalBuildPoints = 0;
        }
        else
        {
            this.InternalBuildPoints = 0;
            // If the old-format value does not parse, the exception is swallowed and stored build
            // resources are left as they were. InternalBuildPoints is still zeroed.
            try
            {
                FInt buildValue = (FInt) System.Convert.ToInt32( pieces[(int) FgSerialIndex.StoredBuildResources] );
                SetStoredBuildResources( buildValue,
                                         false );
            }
            catch
            {
                //eh
            }
        }
        
        if ( pieces.Length > (int) FgSerialIndex.NextBuildType )
            this.NextBuildType = (ForegroundObjectType) System.Convert.ToInt32( pieces[(int) FgSerialIndex.NextBuildType] );
        
        // The existing BuyQueue is replaced only when the field is present and non-empty. Entries
        // that BuyQueueItem.ReadCommaString returns as null are dropped.
        if ( pieces.Length > (int) FgSerialIndex.BuyQueue && pieces[(int) FgSerialIndex.BuyQueue] != "" )
        {
            string[] subPieces = pieces[(int) FgSerialIndex.BuyQueue].Split( FGObjectManager.FGObjectSubDelimiter );
            if ( subPieces.Length > 0 )
            {
                this.BuyQueue = new List<BuyQueueItem>();
                foreach ( string s in subPieces )
                {
                    BuyQueueItem bqi = BuyQueueItem.ReadCommaString( this, s );
                    if ( bqi != null )
                        BuyQueue.Add( bqi );
                }
            }
        }
        
        this.IsBuyQueueEnabled = Configuration.ReadBool( pieces[(int) FgSerialIndex.IsBuyQueueEnabled] );
        this.IsBuyQueueLooping = Configuration.ReadBool( pieces[(int) FgSerialIndex.IsBuyQueueLooping] );
        
        // Ship modules never take control groups, and an empty field leaves the groups untouched.
        if ( pieces[(int) FgSerialIndex.Group] != "" && this.UnitData.Immutable.ShipType != ShipType.ShipModule )
        {
            // Before version 3 the field holds a single group number, and any negative value means
            // no group. From version 3 on it is a sub-delimited list of group numbers with no
            // sentinel.
            if ( fgVersion < 3 )
            {
                int legacyGroup = System.Convert.ToInt32( pieces[(int) FgSerialIndex.Group] );
                if ( legacyGroup >= 0 )
                {
                    // The tracker is created lazily, so it exists only when at least one group is
                    // assigned.
                    if ( this.ControlGroup == null )
                        this.ControlGroup = new ControlGroupTracker( this );
                    this.ControlGroup.Set( legacyGroup, true, true );
                }
            }
            else
            {
                //group is now a colon-delimited list
                //it also no longer needs to use a -1 hard setting to mean none
                string[] groupSubPieces = pieces[(int) FgSerialIndex.Group].Split( FGObjectManager.FGObjectSubDelimiter );
                if ( groupSubPieces.Length > 0 )
                {
                    if ( ControlGroup == null )
                        ControlGroup = new ControlGroupTracker( this );
                    for ( int i = 0; i < groupSubPieces.Length; i++ )
                        ControlGroup.Set( System.Convert.ToInt32( groupSubPieces[i] ), true, true );
                }
            }
        }

        GatherPoint.X = System.Convert.ToInt32( pieces[(int) FgSerialIndex.GatherPointX] );
        GatherPoint.Y = System.Convert.ToInt32( pieces[(int) FgSerialIndex.GatherPointY] );

        // The kill and assist targets are kept as object numbers in the loading data, not as
        // references.
        if ( pieces.Length > (int) FgSerialIndex.OtherObjectToKill )
            OnlyForDuringLoadingData.LoadedObjectToKillNumber = System.Convert.ToInt32( pieces[(int) FgSerialIndex.OtherObjectToKill] );
        if ( pieces.Length > (int) FgSerialIndex.OtherObjectToAssist )
            OnlyForDuringLoadingData.LoadedObjectToAssistNumber = System.Convert.ToInt32( pieces[(int) FgSerialIndex.OtherObjectToAssist] );

        // Tractor beam targets are stored as an array of object numbers. Every entry must parse as
        // an integer.
        if ( pieces.Length > (int) FgSerialIndex.TractorBeamTargets && pieces[(int) FgSerialIndex.TractorBeamTargets] != "" )
        {
            string[] subPieces = pieces[(int) FgSerialIndex.TractorBeamTargets].Split( FGObjectManager.FGObjectSubDelimiter );
            if ( subPieces.Length > 0 )
            {
                OnlyForDuringLoadingData.LoadedTractorBeamObjects = new int[subPieces.Length];
                for ( int i = 0; i < subPieces.Length; i++ )
                    OnlyForDuringLoadingData.LoadedTractorBeamObjects[i] = System.Convert.ToInt32( subPieces[i] );
            }
        }

        // A missing, empty or unparseable value falls back to 0.
        try
        {
            if ( pieces.Length > (int)FgSerialIndex.LastShotFiredGameSeconds && pieces[(int)FgSerialIndex.LastShotFiredGameSeconds].Length > 0 )
                LastShotFiredGameSecond = System.Convert.ToInt32( pieces[(int)FgSerialIndex.LastShotFiredGameSeconds] );
            else
                LastShotFiredGameSecond = 0;
        }
        catch
        {
            //eh
            LastShotFiredGameSecond = 0;
        }
        // Unlike the other timestamps, a missing, empty or unparseable value here falls back to
        // -60.
        try
        {
            if ( pieces.Length > (int)FgSerialIndex.LastAngeredGameSeconds && pieces[(int)FgSerialIndex.LastAngeredGameSeconds].Length > 0 )
                LastAngeredGameSecond = System.Convert.ToInt32( pieces[(int)FgSerialIndex.LastAngeredGameSeconds] );
            else
                LastAngeredGameSecond = -60;
        }
        catch
        {
            //eh
            LastAngeredGameSecond = -60;
        }

        // Both coordinates are read when the Y index exists, since X sits before Y. Loading a
        // destination also marks it as already checked.
        if ( pieces.Length > (int) FgSerialIndex.DestinationPointY )
        {
            int destinationPointX = System.Convert.ToInt32( pieces[(int) FgSerialIndex.DestinationPointX] );
            int destinationPointY = System.Convert.ToInt32( pieces[(int) FgSerialIndex.DestinationPointY] );
            SetDestinationInner( ZenmevelPoint.Create( destinationPointX, destinationPointY ), false );
            HasCheckedDestination = true;
        }

        // A missing, empty or unparseable value falls back to 0.
        try
        {
            if ( pieces.Length > (int) FgSerialIndex.ExistanceSinceGameSeconds && pieces[(int) FgSerialIndex.ExistanceSinceGameSeconds].Length > 0 )
                ExistedSinceGameSecond = System.Convert.ToInt32( pieces[(int) FgSerialIndex.ExistanceSinceGameSeconds] );
            else
                ExistedSinceGameSecond = 0;
        }
        catch
        {
            //eh
            ExistedSinceGameSecond = 0;
        }

        // The stored field is a boolean: true maps to StandGround and false to Normal. Later lines
        // can still override this stance.
        if ( pieces.Length > (int) FgSerialIndex.UnitStance )
            AIBehaviorType = Configuration.ReadBool( pieces[(int) FgSerialIndex.UnitStance] ) ?
                                     AIBehaviorType.StandGround : AIBehaviorType.Normal;
        
        if ( pieces.Length > (int) FgSerialIndex.IsDestinationAIBlocking )
            this.IsDestinationAIBlocking = Configuration.ReadBool( pieces[(int) FgSerialIndex.IsDestinationAIBlocking] );

        if ( this.DestinationPoint.X < -60000 || this.GatherPoint.X < -60000 )
        { //hack to fix on-load stupidity.  Forget debugging it for now
            this.SetDestinationInner( ZenmevelPoint.Create( 0, 0 ), false );
        }

        if ( pieces.Length > (int) FgSerialIndex.EngineDamage )
            this.EngineDamage = System.Convert.ToInt32( pieces[(int)FgSerialIndex.EngineDamage] );
        
        // The field stores the inverse flag, so a stored true means the object is not settled.
        // AI-owned objects are forced unsettled at the end regardless.
        if ( pieces.Length > (int) FgSerialIndex.InverseIsAtLocation )
            IsSettledAtLocation = !Configuration.ReadBool( pieces[(int) FgSerialIndex.InverseIsAtLocation] );
        
        if ( pieces.Length > (int) FgSerialIndex.IsAttackMoving )
            this.IsAttackMoving = Configuration.ReadBool( pieces[(int) FgSerialIndex.IsAttackMoving] );

        if ( pieces.Length > (int) FgSerialIndex.IsDestinationSetByPlayer )
            this.IsDestinationSetByPlayer = Configuration.ReadBool( pieces[(int) FgSerialIndex.IsDestinationSetByPlayer] );

        if ( pieces.Length > (int) FgSerialIndex.FocalPointX )
        {
            int focalPointX = System.Convert.ToInt32( pieces[(int) FgSerialIndex.FocalPointX] );
            int focalPointY = System.Convert.ToInt32( pieces[(int) FgSerialIndex.FocalPointY] );
            FocalPoint = ZenmevelPoint.Create( focalPointX, focalPointY );
        }

        // The stored value is divided by 20 with integer truncation, like the cloaking and attack
        // timers.
        if ( pieces.Length > (int) FgSerialIndex.ParalysisSeconds )
            this.ParalysisSeconds = System.Convert.ToInt32( pieces[(int) FgSerialIndex.ParalysisSeconds] ) / 20;

        // Only the boostable speed is stored. The non-boostable speed is reset to 0 whenever this
        // field is present.
        if ( pieces.Length > (int) FgSerialIndex.SlowestBoostableGroupMoveSpeed )
        {
            this.SlowestBoostableGroupMoveSpeed = System.Convert.ToInt32( pieces[(int) FgSerialIndex.SlowestBoostableGroupMoveSpeed] );
            this.SlowestNonBoostableGroupMoveSpeed = 0;
        }

        if ( pieces.Length > (int) FgSerialIndex.FreeRoaming )
            this.SetIsFreeRoaming( Configuration.ReadBool( pieces[(int) FgSerialIndex.FreeRoaming] ) );

        // Transported objects are stored as an array of object numbers in the loading data.
        if ( pieces.Length > (int) FgSerialIndex.TransportObjects && pieces[(int) FgSerialIndex.TransportObjects] != "" )
        {
            string[] subPieces = pieces[(int) FgSerialIndex.TransportObjects].Split( FGObjectManager.FGObjectSubDelimiter );
            if ( subPieces.Length > 0 )
            {
                OnlyForDuringLoadingData.LoadedTransportObjects = new int[subPieces.Length];
                for ( int i = 0; i < subPieces.Length; i++ )
                    OnlyForDuringLoadingData.LoadedTransportObjects[i] = System.Convert.ToInt32( subPieces[i] );
            }
        }

        if ( pieces.Length > (int) FgSerialIndex.ObjectToTransport )
            OnlyForDuringLoadingData.LoadedObjectToTransportNumber = System.Convert.ToInt32( pieces[(int) FgSerialIndex.ObjectToTransport] );

        // A wait focal point overrides any FocalPoint read above, marks the object as waiting, and
        // forces free roaming on. The legacy command conversion below then sees free roaming as
        // true.
        if ( pieces.Length > (int) FgSerialIndex.WaitFocalX )
        {
            int focalPointX = System.Convert.ToInt32( pieces[(int) FgSerialIndex.WaitFocalX] );
            int focalPointY = System.Convert.ToInt32( pieces[(int) FgSerialIndex.WaitFocalY] );
            this.FocalPoint = ZenmevelPoint.Create( focalPointX, focalPointY );
            IsWaitingAtFocalPoint = true;
            this.SetIsFreeRoaming( true );
        }

        if ( pieces.Length > (int) FgSerialIndex.NextBuildFGObjectNumber )
            this.NextBuildFGObjectNumber = System.Convert.ToInt32( pieces[ (int)FgSerialIndex.NextBuildFGObjectNumber] );

        // The force field is switched on for types with a force field or an exo-shield, but only
        // after self-building finishes and only when cloaking does not suppress it.
        if ( ( this.UnitData.Immutable.CreatesForceField || this.UnitData.Immutable.ExoShieldShipType != 0 ) && !IsSelfBuilding && !GetEffectiveIsForcefieldSuppressedByCloak() )
            this.SetIsForceFieldOn( true );

        if ( pieces.Length > (int)FgSerialIndex.PreferredUnitType )
        {
            this.SetPreferredTargetType( (ForegroundObjectType)System.Convert.ToInt32( pieces[(int)FgSerialIndex.PreferredUnitType] ) );
        }

        if ( pieces.Length > (int)FgSerialIndex.ActionStatus )
        {
            this.ActionStatus = (ActionStatus)System.Convert.ToInt32( pieces[(int)FgSerialIndex.ActionStatus] );
        }

        // From version 2 on, commands are stored directly, and each one is parsed by
        // UnitCommand.CreateFromStateString.
        if ( fgVersion >= 2 )
        {
            if ( pieces.Length > (int) FgSerialIndex.UnitCommands &&
                 pieces[(int) FgSerialIndex.UnitCommands] != "" )
            {
                string[] subPieces = pieces[(int) FgSerialIndex.UnitCommands].Split( FGObjectManager.FGObjectSubDelimiter );
                if ( subPieces.Length > 0 )
                {
                    OnlyForDuringLoadingData.LoadedUnitCommands = new UnitCommand[subPieces.Length];
                    for ( int i = 0; i < subPieces.Length; i++ )
                        OnlyForDuringLoadingData.LoadedUnitCommands[i] = UnitCommand.CreateFromStateString( subPieces[i] );
                }
            }
        }
        else
        {
            // Older strings hold three separate lists: attack targets in the UnitCommands field,
            // wormhole targets in TargetList, and x,y pairs in DestinationQueue. They are merged
            // into one command array in that order.
            string[] otherObjectToKillSubpiece = null;
            if ( pieces.Length > (int)FgSerialIndex.UnitCommands && pieces[(int)FgSerialIndex.UnitCommands] != "" )
                otherObjectToKillSubpiece = pieces[(int)FgSerialIndex.UnitCommands].Split( FGObjectManager.FGObjectSubDelimiter );

            string[] destinationListPiece = null;
            if ( pieces.Length > (int)FgSerialIndex.TargetList && pieces[(int)FgSerialIndex.TargetList] != "" )
                destinationListPiece =
                    pieces[(int)FgSerialIndex.TargetList].Split(FGObjectManager.FGObjectSubDelimiter);

            string[] destinationPointPiece = null;
            if ( pieces.Length > (int)FgSerialIndex.DestinationQueue && pieces[(int)FgSerialIndex.DestinationQueue] != "" )
                destinationPointPiece =
                    pieces[(int)FgSerialIndex.DestinationQueue].Split(FGObjectManager.FGObjectSubDelimiter);

            // The array is sized to the total of all three lists. For example, 2 attack targets, 1
            // wormhole and 3 points give 6 commands, stored at indices 0-1, 2 and 3-5.
            int finalLength = 0;
            if ( otherObjectToKillSubpiece != null )
                finalLength += otherObjectToKillSubpiece.Length;
            if ( destinationListPiece != null )
                finalLength += destinationListPiece.Length;
            if ( destinationPointPiece != null )
                finalLength += destinationPointPiece.Length;
            OnlyForDuringLoadingData.LoadedUnitCommands = new UnitCommand[finalLength];
            int currentIndex = 0;

            if ( otherObjectToKillSubpiece != null && otherObjectToKillSubpiece.Length > 0 )
            {
                foreach ( string s in otherObjectToKillSubpiece )
                {
                    UnitCommand uc = UnitCommand.Create();
                    uc.Fill( UnitCommandType.Attack, System.Convert.ToInt32( s ) );
                    OnlyForDuringLoadingData.LoadedUnitCommands[currentIndex] = uc;
                    currentIndex++;
                }
            }
            if ( destinationListPiece != null && destinationListPiece.Length > 0 )
            {
                foreach ( string s in destinationListPiece )
                {
                    UnitCommand uc = UnitCommand.Create();
                    // The mode value is 1 when attack-moving, otherwise 2 when free roaming,
                    // otherwise 0, so attack-moving wins when both are set. These flags and speeds
                    // were loaded earlier in this method, which is why this conversion comes last.
                    uc.Fill( UnitCommandType.Wormhole, System.Convert.ToInt32( s ),
                        IsAttackMoving ? 1 : IsFreeRoaming ? 2 : 0,
                        SlowestBoostableGroupMoveSpeed > 0 ? SlowestBoostableGroupMoveSpeed : 0,
                        SlowestNonBoostableGroupMoveSpeed > 0 ? SlowestNonBoostableGroupMoveSpeed : 0
                            );
                    OnlyForDuringLoadingData.LoadedUnitCommands[currentIndex] = uc;
                    currentIndex++;
                }
            }
            if (destinationPointPiece != null && destinationPointPiece.Length > 0)
            {
                foreach ( string s in destinationPointPiece )
                {
                    // Each queued point is an "x,y" pair split on a comma. An entry without a
                    // comma throws at parsedPair[1].
                    string[] parsedPair = s.Split( ',' );

                    UnitCommand uc = UnitCommand.Create();
                    uc.Fill( UnitCommandType.Move, System.Convert.ToInt32( parsedPair[0] ),
                                                       System.Convert.ToInt32( parsedPair[1] ),
                             IsAttackMoving ? 1 : IsFreeRoaming ? 2 : 0,
                             SlowestBoostableGroupMoveSpeed > 0 ? SlowestBoostableGroupMoveSpeed : 0,
                             SlowestNonBoostableGroupMoveSpeed > 0 ? SlowestNonBoostableGroupMoveSpeed : 0
                        );
                    OnlyForDuringLoadingData.LoadedUnitCommands[currentIndex] = uc;
                    currentIndex++;
                }
            }
        }

        // Loading a home command station marks its planet as that owner's home and as originally a
        // home planet.
        if ( CurrentPlanet != null )
        {
            if ( UnitData.Immutable.IsAIHomeCommandStation ||
                 UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome )
            {
                CurrentPlanet.PlayerHomePlanet = UnitData.PlayerNumber;
                CurrentPlanet.WasOriginallyHomePlanet = true;
            }
        }

        // A planetary roamer type overrides the stance loaded from the string.
        if ( UnitData.Immutable.BeginsAsPlanetaryRoamer )
            this.AIBehaviorType = AIBehaviorType.PlantaryRoamer; //Stay on planet(s) to attack things

        // AI-owned objects always load unsettled, overriding the InverseIsAtLocation field.
        if ( UnitData.Player.Type == PlayerType.AI )
            this.IsSettledAtLocation = false;

        return true;
    }

    /// <summary>
    /// Trims the capacity of each per-object list. The aggressiveness flag is passed straight to
    /// Configuration.SafelyTrim. When the game settings suppress midgame trimming, nothing is
    /// trimmed.
    /// </summary>
    public void TrimHeapUsageDuringPlay( bool TrimAggressively )
    {
        if ( Game.Instance.GameSettings.SuppressMidgameMemoryTrimming )
            return;

        Configuration.SafelyTrim( ArmorBoostObjects, TrimAggressively );
        Configuration.SafelyTrim( AssistingObjects, TrimAggressively );
        Configuration.SafelyTrim( BestObjectsToKillAll, TrimAggressively );
        Configuration.SafelyTrim( BestObjectsToKillInRange, TrimAggressively );
        Configuration.SafelyTrim( BestObjectsToKillWorking, TrimAggressively );
        Configuration.SafelyTrim( BuyQueue, TrimAggressively );
        Configuration.SafelyTrim( CloakingBoostObjects, TrimAggressively );
        Configuration.SafelyTrim( CoordinatedShips, TrimAggressively );
        Configuration.SafelyTrim( CurrentCommands, TrimAggressively );
        Configuration.SafelyTrim( GuardingObjects, TrimAggressively );
        Configuration.SafelyTrim( MultiRepairObjects, TrimAggressively );
        Configuration.SafelyTrim( MunitionsBoostObjects, TrimAggressively );
        Configuration.SafelyTrim( SubroutineMissions, TrimAggressively );
        Configuration.SafelyTrim( TachyonBeamObjects, TrimAggressively );
        Configuration.SafelyTrim( TargetedByShots, TrimAggressively );
        Configuration.SafelyTrim( TractorBeamObjects, TrimAggressively );
        Configuration.SafelyTrim( TransportObjects, TrimAggressively );
        Configuration.SafelyTrim( TransportUnloadQueue, TrimAggressively );
    }
    /// <summary>
    /// Each list is emptied before its field is nulled, so other holders of the same list instance
    /// also see it empty. Arrays go through the local SafelyClear. UnitData is kept on a midgame
    /// clear and dropped otherwise.
    /// </summary>
    public void ClearAllReferencesToTheHeap( bool IsMidGameClear )
    {
        AggregateTargettingDataSource = null;
        Configuration.SafelyClear( ArmorBoostObjects );
        ArmorBoostObjects = null;
        Configuration.SafelyClear( AssistingObjects );
        AssistingObjects = null;
        Configuration.SafelyClear( BestObjectsToKillAll );
        BestObjectsToKillAll = null;
        Configuration.SafelyClear( BestObjectsToKillInRange );
        BestObjectsToKillInRange = null;
        Configuration.SafelyClear( BestObjectsToKillWorking );
        BestObjectsToKillWorking = null;
        BuildImage = null;
        Configuration.SafelyClear( BuyQueue );
        BuyQueue = null;
        Configuration.SafelyClear( CloakingBoostObjects );
        CloakingBoostObjects = null;
        ColdStoragePlanet = null;
        Configuration.SafelyClear( CoordinatedShips );
        CoordinatedShips = null;
        CoordinatingShip = null;
        Configuration.SafelyClear( CurrentCommands );
        CurrentCommands = null;
        CurrentPlanet = null;
        CurrentRollup = null;
        FadingOutToWormhole = null;
        GuardingObject = null;
        Configuration.SafelyClear( GuardingObjects );
        GuardingObjects = null;
        HeldByTractorBeam = null;
        IsPotentialLeaderInThisAggregateTargettingList = null;
        LastMunitionsBoostedBy = null;
        OtherObjectToMoveTowards = null;
        // Uses the array overload below, not Configuration.SafelyClear.
        SafelyClear( Modules );
        Modules = null;
        Configuration.SafelyClear( MultiRepairObjects );
        MultiRepairObjects = null;
        Configuration.SafelyClear( MunitionsBoostObjects );
        MunitionsBoostObjects = null;
        ObjectThatTriggeredAreaDamage = null;
        objectToAssist = null;
        ObjectToKill = null;
        ObjectToTransport = null;
        ParentShip = null;
        PreferredTargetUnitType = null;
        ProtectingCounterAll = null;
        ProtectingCounterDarkMatter = null;
        ProtectingCounterMissile = null;
        ProtectingCounterSniper = null;
        ProtectingDecoyMissile = null;
        ProtectingDecoyLaser = null;
        Configuration.SafelyClear( ProtectingFiniteCounters );
        ProtectingFiniteCounters = null;
        CurrentExoShield = null;
        ProtectingForceField = null;
        ProtectingLaserReducer = null;
        ProtectingHumanOnlyAttackReducingForceField = null;
        Configuration.SafelyClear( SubroutineMissions );
        SubroutineMissions = null;
        Configuration.SafelyClear( TachyonBeamObjects );
        TachyonBeamObjects = null;
        Configuration.SafelyClear( TargetedByShots );
        TargetedByShots = null;
        TargetOfGalaxyWideChase = null;
        Configuration.SafelyClear( TractorBeamObjects );
        TractorBeamObjects = null;
        transportingObject = null;
        Configuration.SafelyClear( TransportObjects );
        TransportObjects = null;
        Configuration.SafelyClear( TransportUnloadQueue );
        TransportUnloadQueue = null;
        WorkingIconGroup = null;
        WorkingTargetOfParentOrCoordinatorShip = null;
        if ( !IsMidGameClear )
            UnitData = null;
    }
    /// <summary>
    /// Nulls every slot of the array in place and keeps its length. A null array is ignored.
    /// </summary>
    private void SafelyClear( ForegroundObject[] Array )
    {
        if ( Array == null )
            return;
        for ( int i = 0; i < Array.Length; i++ )
            Array[i] = null;
    }


    /// <summary>
    /// Only units with a build queue or that can pause are eligible, and only when the owner allows
    /// local control. The toggle is sent as a game command rather than applied directly, with 1 to
    /// enable when currently disabled and 0 to disable.
    /// </summary>
    public void InputHelper_TogglePauseOnUnit()
    {
        if ( !UnitData.Immutable.HasBuildQueue && !GetEffectiveCanPause() )
            return;
        if ( !UnitData.Player.GetEffectiveAllowsLocalControl() ) //don't allow us to do the command if we're not allowed
            return;

        GameCommand gc = GameCommand.Create( GameCommandType.SetBuyQueueEnabled, false );
        gc.Fill( this.FGObjectNumber, IsBuyQueueEnabled ? 0 : 1 );
        Game.Instance.RequestGameCommand( gc );
    }
    /// <summary>
    /// Returns false and plays a buzz when the unit is dead, or when neither it nor its transporter
    /// is on a planet. Otherwise it clears every selection, then selects and centers the view on
    /// the transporter if the unit is being carried, or on the unit itself.
    /// </summary>
    public bool InputHelper_GotoUnit()
    {
        if ( ( CurrentPlanet == null &&
            ( TransportingObject == null || TransportingObject.CurrentPlanet == null ) ) ||
            Health <= 0 )
        {
            Game.Instance.PlaySound( "Buzz", SoundType.Interface );
            return false;
        }

        foreach ( KeyValuePair<int, ForegroundObject> kv in Game.Instance.globalFgObjectsInternal )
        {
            ForegroundObject aFgObject = kv.Value;
            if ( aFgObject != null )
                aFgObject.IsSelectedNonSim = false;
        }
        if ( TransportingObject != null )
        {
            Game.Instance.SetCurrentPlanet( TransportingObject.CurrentPlanet, false );
            TransportingObject.IsSelectedNonSim = true;
            Game.Instance.SetViewportCenter( TransportingObject.LocationCenter.X,
                                             TransportingObject.LocationCenter.Y );
        }
        else
        {
            Game.Instance.SetCurrentPlanet( CurrentPlanet, false );
            IsSelectedNonSim = true;

            Game.Instance.SetViewportCenter( LocationCenter.X,
                                             LocationCenter.Y );
        }

        return true;
    }

	/// <summary>
	/// The type's own military flag always wins. With IgnoreBraveNonMilitary set, nothing else
	/// counts. Otherwise any one of the four brave galaxy settings, matched with the type's flag,
	/// makes the unit count as military.
	/// </summary>
	public bool GetEffectiveIsMilitaryUnitForSelection( bool IgnoreBraveNonMilitary )
	{
        if ( this.UnitData.Immutable.IsMilitaryUnitForSelection )
            return true;
        if ( IgnoreBraveNonMilitary )
            return false;

        if ( this.UnitData.Immutable.RespondsToBraveScoutControl &&
             this.UnitData.Player.GalaxySettings.MakeScoutsBrave )
            return true;

        if ( this.UnitData.Immutable.RespondsToBraveCloakerStarshipsControl &&
             this.UnitData.Player.GalaxySettings.MakeCloakerStarshipsBrave )
            return true;

        if ( this.UnitData.Immutable.RespondsToBraveEnclaveStarshipsControl &&
             this.UnitData.Player.GalaxySettings.MakeEnclaveStarshipsBrave )
            return true;

        if ( this.UnitData.Immutable.RespondsToBraveMobileSpaceDockControl &&
             this.UnitData.Player.GalaxySettings.MakeMobileSpaceDocksBrave )
            return true;

        return false;
	}

    /// <summary>
    /// Evasion applies only to types that evade. A scout that responds to brave control stops
    /// evading once brave scouts are turned on. For example, EvadeAtWormholeEnds with
    /// RespondsToBraveScoutControl and MakeScoutsBrave returns false.
    /// </summary>
    public bool GetEffectiveEvadesAtWormholeEnds()
    {
        if ( !UnitData.Immutable.EvadeAtWormholeEnds )
            return false;

        if ( !UnitData.Immutable.RespondsToBraveScoutControl )
            return true;

        return !UnitData.Player.GalaxySettings.MakeScoutsBrave;
    }

    /// <summary>
    /// Barracks contents take precedence and pass a count of 0. Otherwise a transport passes its
    /// carried count. A unit with neither passes zero strength and zero count.
    /// </summary>
    public int GetEffectiveNumberOfSecondaryShots()
    {
        if ( BarracksContainedUnits != null )
            return UnitData.Immutable.GetEffectiveNumberOfSecondaryShots( LastContainedUnitsStrength, 0 );
        else if ( TransportObjects != null )
            return UnitData.Immutable.GetEffectiveNumberOfSecondaryShots( LastContainedUnitsStrength, TransportObjects.Count );
        else
            return UnitData.Immutable.GetEffectiveNumberOfSecondaryShots( Mat.Zero, 0 );
    }

    /// <summary>
    /// Being on the same team is not enough: a minor faction that is enemy to all is never counted
    /// as on any team.
    /// </summary>
    public bool GetIsOnPlayersTeam(int ForPlayer)
    {
        if ( !Player.AreSameTeam( this.UnitData.PlayerNumber, ForPlayer ) )
            return false;

        if ( this.ActionStatus == ActionStatus.MinorFaction &&
             this.UnitData.Immutable.MinorFactionStance == MinorFactionStance.EnemyToAll )
            return false;

        return true;
    }

    /// <summary>
    /// Units in strategic reserve are kept from wormholes even when their type can use them.
    /// </summary>
    public bool GetEffectiveCanGoThroughWormholes()
    {
        if ( !UnitData.Immutable.CanGoThroughWormholes )
            return false;

        if ( this.AIBehaviorType == AIBehaviorType.StrategicReserve )
            return false;

        return true;
    }


    /// <summary>
    /// Expects BarracksContainedUnits to be non-null. The loop runs backward so RemoveAt does not
    /// shift entries that are still to be checked. Only types that are invincible or immune to
    /// nuclear explosions are kept.
    /// </summary>
    public void PruneNonNukeImmuneTypesFromBarracksContainedUnits()
    {
        ForegroundObjectType aNow;
        ForegroundUnitType aType;
        for ( int i = this.BarracksContainedUnits.Count - 1; i >= 0; i-- )
        {
            aNow = this.BarracksContainedUnits[i];
            aType = this.UnitData.Player.UnitTypes[(int)aNow];
            if ( aType.Immutable.IsInvincible || aType.Immutable.IsImmuneToNuclearExplosions )
            {
                
            }
            else
                this.BarracksContainedUnits.RemoveAt( i );
        }
    }
    /// <summary>
    /// Sets the last-boosted second to the next game second, so whatever reads that timestamp
    /// treats the unit as recently boosted. Types with permanent cloaking are left untouched.
    /// </summary>
    public void InheritTemporaryCloakingFromParentObject()
    {
        if ( UnitData.Immutable.HasCloaking )
            return; //if we have permanent cloaking, don't bother

        //this gives us temporary cloaking
        LastCloakingBoostedGameSecond = Game.Instance.GameSecond + 1;
    }

    /// <summary>
    /// A self-building unit can pause unless its type forbids it even while self-building. A
    /// finished unit can pause only when its type allows pausing production.
    /// </summary>
    public bool GetEffectiveCanPause()
    {
        if (IsSelfBuilding && !UnitData.Immutable.CannotBePausedEvenWhileSelfBuilding)
            return true;
        if (UnitData.Immutable.CanPauseProduction)
            return true;
        return false;
    }

    /// <summary>
    /// Looks only at the first wormhole command in the queue. Returns null when there are no
    /// commands, no wormhole command, or that command has no target planet.
    /// </summary>
    public OtherObject CalculateTargetWormhole()
    {
        OtherObject targetWormhole = null;
        if ( this.CurrentCommands != null && this.CurrentCommands.Count > 0 )
        {
            UnitCommand destination = null;
            foreach ( UnitCommand uc in this.CurrentCommands )
            {
                if ( uc.Type == UnitCommandType.Wormhole )
                {
                    destination = uc;
                    break;
                }
            }
            if ( destination != null && destination.TargetPlanet != null )
            {
                targetWormhole = GetWormholeToPlanet( destination.TargetPlanet );
            }
        }

        return targetWormhole;
    }

    /// <summary>
    /// A unit with no planet never auto-creates. Transports create while below capacity: with
    /// capacity 4, 3 aboard returns true and 4 returns false. Other units create when their type
    /// ignores enemy presence, when there is no rollup, or when the rollup reports enemies that
    /// should provoke building.
    /// </summary>
    public bool GetEffectiveMayAutoCreateUnit()
    {
    	if (CurrentPlanet == null )
    	    return false;
        
        if ( UnitData.Immutable.TransportCapacity > 0 )
        {
            //we can be empty
            if ( this.TransportObjects == null ||
                 this.TransportObjects.Count < this.UnitData.Immutable.TransportCapacity )
                return true;
            return false;
        }

        if ( UnitData.Immutable.DoesAutoCreationEvenInAbsenceOfEnemyUnits )
            return true;

    	if (CurrentRollup == null )
            return true;
        if ( CurrentRollup.GetHasAnyEnemiesThatShouldProvokeAutoBuilding() )
            return true;
        return false;
    }

    /// <summary>
    /// Clears the shared scratch list, fills it with every candidate on the planet that is not
    /// being removed, and records each candidate's distance to this object in WorkingDistance.
    /// Sorting by distance, with the object number breaking ties, makes the pick independent of
    /// list order. The scratch list is emptied again after the pick. Returns null when there are no
    /// candidates.
    /// </summary>
    public ForegroundObject GetCurrentUnitSabotageTargetSimOrNonSim( Planet p )
    {
        // Determine closest sabotage target.
        tempStatic_eligibleSabotageTargets.Clear();
        List<ForegroundObject> canBeSabotagedUnitsSortedByMatchDistance = tempStatic_eligibleSabotageTargets;

        ForegroundObject closest = null;
        for ( int i = 0; i < p.FgCanBeSabotagedUnits.Count; i++ )
        {
            ForegroundObject aFgObject = p.FgCanBeSabotagedUnits[i];

            if ( aFgObject.ToBeRemoved )
                continue;

            canBeSabotagedUnitsSortedByMatchDistance.Add( aFgObject );
            aFgObject.WorkingDistance = Mat.DistanceBetweenPoints( this.LocationCenter, aFgObject.LocationCenter ); 
        }

        if ( canBeSabotagedUnitsSortedByMatchDistance.Count > 0 )
        {
            canBeSabotagedUnitsSortedByMatchDistance.Sort( (Left,Right)=>
                {
                    int aVal = Left.WorkingDistance.CompareTo( Right.WorkingDistance );
                    if ( aVal != 0 )
                        return aVal;
                    return Left.FGObjectNumber.CompareTo( Right.FGObjectNumber );
                } );
            closest = canBeSabotagedUnitsSortedByMatchDistance[0];
            tempStatic_eligibleSabotageTargets.Clear();
        }
        return closest;
    }

    /// <summary>
    /// Checks run in order, and the first match decides. A non-null killer that is an AI
    /// reprocessor outside a minor faction grants salvage before any ownership check.
    /// </summary>
    public bool GetEligibleForSalvage( ForegroundObject Killer )
    {
        if ( CurrentPlanet == null )
            return false;
        if ( this.IsSelfBuilding )
            return false; //not yet, it hasn't been placed yet
        if ( UnitData.Immutable.IsScoutForListings )
            return false;

        //Don't bother below this point
        if ( CurrentPlanet.IsOffroad )
            return false;

        if ( Killer != null && Killer.UnitData.Immutable.ExplosionAfterDeathDestroysSalvage )
            return false;
        if ( UnitData.Immutable.ExplosionAfterDeathDestroysSalvage ) 
            return false;

        if ( WasScrapped == ScrappedType.Replaced ||
             WasScrapped == ScrappedType.ZeroHealthOnLoad )
            return false;

        if ( Killer != null && Killer.UnitData.Immutable.IsReprocessor && Killer.UnitData.Player.Type == PlayerType.AI && Killer.ActionStatus != ActionStatus.MinorFaction )
            return true;

        // Objects with a non-default ActionStatus give salvage only on planets with a non-AI
        // command station.
        if ( this.ActionStatus != default( ActionStatus ) )
        {
            if ( CurrentPlanet.OrbitalCommandStation == null || CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI )
                return false;
        }
        // AI-owned objects give salvage only where a non-AI command station stands. Other objects
        // give salvage where the station is AI-held, or where there is no station but at least one
        // guard post. For example, a non-AI unit on a planet with no station and no guard posts
        // returns false.
        if ( UnitData.Player.Type == PlayerType.AI )
        {
            if ( CurrentPlanet.OrbitalCommandStation == null )
                return false;
            if ( CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI )
                return false;
        }
        else
        {
            if ( CurrentPlanet.OrbitalCommandStation == null )
            {
                if ( CurrentPlanet.FgNonWormholeNonSpecialForcesGuardPosts.Count <= 0 )
                    return false;
            }
            else if ( CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                return false;
        }
        return true;
    }

    /// <summary>
    /// The Killer may wind up being null, in cases where the coder just didn't bother passing it in, or there was no killer.
    /// This function, as the name implies, will check for dying actions and call RunAfterKilled() on those that have one,
    /// ultimately leading to destroying the unit entirely.
    /// </summary>
    public void Die( DeathCause Cause, ForegroundObject Killer = null )
    {
        // Every step below is gated by a query on Cause, and the steps run in this order. Salvage
        // is only added through GetEligibleForSalvage, which guarantees CurrentPlanet is non-null.
        if ( Cause.GetShouldCheckForRemoveFromColdStorage() )
        {
            if ( this.ColdStoragePlanet != null )
                this.RemoveFromColdStorage();
        }

        if ( Cause.GetExplodeParticles() )
        {
            ExplodeNonSim(); //wait, does this ever get called with error checking? scrap/cold storage won't normally, but... maybe should
        }

        bool destroysArtifact = false;
        if ( Cause.GetChecksReclaim() )
        {
            destroysArtifact = DoJustGotKilledCheckingForReclamationReprocessingEtc( Killer );
        }
        // When the reclamation check reports that an artifact is destroyed, salvage is skipped,
        // and the later SetToBeRemoved call denies regeneration.
        if ( !destroysArtifact && Cause.GetShouldCauseSalvage() )
        {
            if ( this.GetEligibleForSalvage( Killer ) )
                CurrentPlanet.CheckForAddingSalvageOnDeath( this.UnitData, Killer );
        }

        if ( Cause.GetShouldCheckForScore() )
        {
            // Score and kill stats go to the killer only when the killer is not a minor faction.
            // The loss is logged for the owner only when the dying object is not a minor faction.
            // Both require a non-null killer and a type that affects score.
            if ( Killer != null && this.UnitData.Immutable.EffectsLostBuiltAndScore )
            {
                if ( Killer.ActionStatus != ActionStatus.MinorFaction )
                {
                    if ( Killer.CurrentPlanet != null )
                        Killer.CurrentPlanet.GameSecondOfLastViolentUnitDeathByControllingPlayer[this.UnitData.PlayerNumber] = Game.Instance.GameSecond;

                    Killer.UnitData.Player.Score += this.UnitData.Immutable.KillScore;
                    Killer.UnitData.Player.Stats.LogKilledShip( this.UnitData.Immutable.Type, Killer.UnitData.Immutable.Type );
                }

                if ( this.ActionStatus != ActionStatus.MinorFaction )
                    this.UnitData.Player.Stats.LogLostShip( this.UnitData.Immutable.Type );
            }
        }

        ScrappedType rollScrappedTypeToBe = Cause.GetScrappedType();
        // A default ScrappedType from the cause leaves any earlier WasScrapped value in place.
        if ( rollScrappedTypeToBe != default( ScrappedType ) )
        {
            WasScrapped = rollScrappedTypeToBe;
        }

        if ( Cause.GetShouldCheckForStall() )
        {
            this.DyingAction_CheckForStallingHumanCommandStationRebuild();
        }

        if ( Cause.GetShouldZeroHealth() )
        {
            SetHealth( 0, false, false, false, null );
        }

        if ( Cause.GetSetsToBeRemoved() )
        {
            SetToBeRemoved( !destroysArtifact && Cause.GetPermitsRegeneration() );
        }
        if ( Cause.GetSetsToBeRemoved_Directly() )
        {
            this.ToBeRemoved = true;
        }

        if ( Cause.GetShouldCallDyingActions() )
        {
            // With no killer, the killer number passed on is -1.
            int killerNumber = Killer == null ? -1 : Killer.UnitData.PlayerNumber;

            bool scenarioCheckPasses = true;
            switch ( Cause )
            {
                // Scrap commands credit the owner as the killer and skip dying actions while the
                // unit is still self-building.
                case DeathCause.ScrapCommand_FromColdStorage:
                case DeathCause.ScrapCommand_NotFromColdStorage:
                    scenarioCheckPasses = !IsSelfBuilding;
                    killerNumber = this.UnitData.Player.Number;
                    break;
                default: break;
            }

            if ( scenarioCheckPasses )
                DyingActions( killerNumber, Cause.GetPermitsDropOnDeath(), Cause );
        }

        // Removing the object from the game runs last, after every other step has used its state.
        if ( Cause.GetShouldCallRemoveFGObject() )
        {
            Game.Instance.RemoveFgObject( this, true );
        }
    }
}
