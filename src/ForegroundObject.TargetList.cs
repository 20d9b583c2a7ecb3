using System;

using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using ZenmevelTypes = Zenmevel.Universal.ZenmevelTypes;
using Zenmevel.Universal;


#if WINDOWS_STOREAPP
using Windows.Storage;
using Windows.ApplicationModel;
#endif
public partial class ForegroundObject
{
    public int UpdateTargetList()
    {
        const Boolean wantSortedData = false;
        int ShipsInRange = 1;
        if ( BestObjectsToKillAll == null )
            BestObjectsToKillAll = new List<ForegroundObject>();
        if ( BestObjectsToKillInRange == null )
            BestObjectsToKillInRange = new List<ForegroundObject>();

        //AI targets.
        if ( UnitData.Immutable.PrioritizesSpreadingAcrossTargets )
            useAggressiveFocusFiringAlgorithm = false;
        else if ( UnitData.Immutable.AlwaysUsesFocusFire )
            useAggressiveFocusFiringAlgorithm = true;
        else
            useAggressiveFocusFiringAlgorithm = ActionStatus == ActionStatus.Normal
                && ( ( UnitData.Player.GalaxySettings.NonSniperFocusFire ) || ( UnitData.Immutable.ShotIsSniper && UnitData.Player.GalaxySettings.SniperFocusFire ) );


        List<ForegroundObject> TargetableUnits = CurrentRollup.GetEnemyAutoUnitsForObject( this, false );
        ShipsInRange = ( TargetableUnits.Count / 50 );

        if ( ShipsInRange < 1 )
            ShipsInRange = 1;
        if ( ShipsInRange > 50 )
            ShipsInRange = 50;

        BestObjectsToKillWorking = null;
        BestObjectsToKillInRange.Clear();
        BestObjectsToKillAll.Clear();

        Boolean bounding80kFRD = Game.Instance.IsExportingUnitRelativeChart;
        Boolean targetingGuardsFirst = false;


        Boolean SetIsFreeRoamingTo80kFRGR = Game.Instance.IsExportingUnitRelativeChart;





        if ( IsFreeRoaming )
        {
            //if the ship is set for RFD, but we don't want that, then reset the state
            if ( SetIsFreeRoamingTo80kFRGR || UnitData.Player.Type == PlayerType.AI )
            {
                if ( EffectiveMoveSpeed <= 0 || UnitData.Immutable.SkipsMinorFactionFRD )
                {
                    if ( !IsWaitingAtFocalPoint )
                        SetIsFreeRoaming( false );
                }
            }
        }
        else
        {
            if ( ( SetIsFreeRoamingTo80kFRGR || UnitData.Player.Type == PlayerType.AI ) )
            {
                if ( EffectiveMoveSpeed > 0 && !UnitData.Immutable.SkipsMinorFactionFRD
                   && ( Game.Instance.CurrentTutorial == null || Game.Instance.CurrentTutorial.InternalTutorialNumber != TutorialType.Basic3 )
                    )
                {
                    SetIsFreeRoaming( true );
                    if ( !IsWaitingAtFocalPoint )
                        FocalPoint = LocationCenter;
                }
            }
        }

        if ( IsFreeRoaming && UnitData.Player.Type == PlayerType.AI && CurrentCommands != null && CurrentCommands.Count > 0 && !IsWaitingAtFocalPoint )
            SetIsFreeRoaming( false );



        ForegroundObject p;
        int AttackRange = UnitData.Immutable.AttackRangeOuterAndRadius;
        if ( UnitData.Immutable.ShotIsSniper )
            AttackRange = 0;
        bool IsGuarding = false;
        if ( CurrentPlanet != null && CurrentPlanet.OrbitalCommandStation != null )
        {
            ForegroundObject OrbitalCommandStation = CurrentPlanet.OrbitalCommandStation;
            if ( OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI )
            {
                if ( OrbitalCommandStation.CurrentRollup != null && OrbitalCommandStation.CurrentRollup.EnemyAICommandStationAngerers.Count > 0 )
                    IsGuarding = true;
                else
                    IsGuarding = OrbitalCommandStation.GetIsAngry(); //we're using HP %, so that's enough, even if not engaged
            }
        }






        List<ForegroundObject> GuardingObjects;
        int GuardRangeAvailable;
        if ( !UnitData.Immutable.ShotIsSniper && UnitData.Player.Type != PlayerType.AI
            && CurrentPlanet != null && CurrentPlanet.OrbitalCommandStation != null && this.ActionStatus != ActionStatus.MinorFaction )
        {
            //check for guard reallocation
            if ( !IsGuarding && !UnitData.Player.AITypeData.GetsTagTeamerLogic )  //human ( not AI at least ) ships only
            {
                targetingGuardsFirst = true;
                GuardingObjects = CurrentRollup.EnemyGuardedUnits;
                GuardRangeAvailable = UnitData.Immutable.AttackRangeGuardOuter;
                p = null;
                for ( int i = 0; i < GuardingObjects.Count; i++ )
                {
                    p = GuardingObjects[i];
                    p.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( p.LocationCenter, this.LocationCenter, GuardRangeAvailable );
                    if ( p.WorkingRange > GuardRangeAvailable )
                        p.WorkingRange = -1;
                }
            }
        }

        if ( !this.ShouldChaseObjectToKill && this.ObjectToKill != null )
        {
            //reset targets
            if ( HasBeenFiringAtSameTargetSinceSecond > 0 && //if we haven't been unable to find a target, and
                HasBeenFiringAtSameTargetSinceSecond < Game.Instance.GameSecond - 15 ) //if our AIs don't need to chase the target AND we've been targeting the same thing for 15 seconds
                this.SetObjectToKill( null, false, "tol", true ); //time out limit
        }
        if ( !this.ObjectToKillSetByPlayer && this.ObjectToKill != null )
        {
            if ( UnitData.Immutable.PrioritizesEngineDamage && this.ObjectToKill.EngineHealthPercentageAfterShots.RawValue <= UnitData.Immutable.EngineDamagePercentFloor.RawValue )
                this.SetObjectToKill( null, false, "eds2", true );
            else if ( this.ObjectToKill.ParalysisSeconds > OLD_TARGET_LIST_THRESHOLD_IN_SECONDS )
                this.SetObjectToKill( null, false, "par", true );
            else if ( this.ObjectToKill.ArmorDamage >= this.ObjectToKill.UnitData.ArmorRating )
                this.SetObjectToKill( null, false, "ads", true );
        }



        #region Refactored out into helper variables, to clean up code
        Boolean SkipRangeCheck = IsFreeRoaming && this.ActionStatus == ActionStatus.Normal && UnitData.Player.GalaxySettings.FRDLimitedTo80000 && !UnitData.Immutable.ShotIsSniper;
        Boolean SurroundingDoesNotMatter = !IsFreeRoaming || ( UnitData.Player.Type == PlayerType.AI && GuardingObject != null ); //AI in the defense gametype switches to targeting things defended
        if ( UnitData.Immutable.ShotIsSniper )
            SurroundingDoesNotMatter = false;
        else
        {
            if ( UnitData.Player.Type == PlayerType.AI && ( this.CurrentCommands == null || this.CurrentCommands.Count == 0 )
                && ( ( UnitData.Player.AITypeData.GetsTagTeamerLogic || IsGuarding ) ) )
                //turning SurroundingDoesNotMatter off for guards that need to stay with their guarders makes the guards 
                //far more useful, by making them follow enemies outside attack range that pop on the edge of the guard range
                SurroundingDoesNotMatter = false;
            if ( this.EffectiveMoveSpeed == 0 )
                SurroundingDoesNotMatter = true;
        }

        Boolean PlayerSurroundingDoesNotMatter = UnitData.Immutable.ShotIsSniper || IsFreeRoaming;

        int DesiredOuterRange = AttackRange;
        if ( DesiredOuterRange <= 11000 && UnitData.Player.Type == PlayerType.AI && GuardingObject != null && this.EffectiveMoveSpeed != 0 )
        {
            //mobile AI guards seek targets out to at least this range
            DesiredOuterRange = 11000;
        }

        Boolean DontTargetRange = !( UnitData.Player.Type != PlayerType.AI && !IsAttackMoving && !IsFreeRoaming ) || this.ActionStatus != ActionStatus.Normal;

        Boolean IsFreeRoamingAndSurroundingDoesMatter = !SurroundingDoesNotMatter && IsFreeRoaming;

        int CollisionRangeX = ( !UnitData.Immutable.AIIsActiveGuard && UnitData.Player.Type != PlayerType.AI && this.ActionStatus != ActionStatus.MinorFaction ) ? MAX_COLLISION_RANGE : 0;
        if ( SurroundingDoesNotMatter && CollisionRangeX <= DesiredOuterRange )
            CollisionRangeX = 0;
        #endregion

        #region Special logic for Things in Building scenario on minor factions
        OffroadScenario CurrentScenario = null;
        if ( this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad ) //only run when this *is* on the offensive world
        {
            CurrentScenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet( this.CurrentPlanet );
            if ( CurrentScenario != null )
            {
                if ( !CurrentScenario.GetShouldThisUnitAskForSpecialTargetFilteringFromThisScenario( this ) )
                    CurrentScenario = null; //this unit chooses not to ask for special filtering
            }
        }
        #endregion

        Comparison<ForegroundObject> myComparison;
        switch ( this.UnitData.Immutable.TargetListSortingType )
        {
            case TargetListSortingType.Normal: myComparison = CompareTargetsForBestToKill_Normal; break;
            case TargetListSortingType.PrioritizesEngineDamage: myComparison = CompareTargetsForBestToKill_PrioritizesEngineDamage; break;
            case TargetListSortingType.PrioritizesParalysisDamage: myComparison = CompareTargetsForBestToKill_PrioritizesParalysisDamage; break;
            case TargetListSortingType.InstaKiller: myComparison = CompareTargetsForBestToKill_InstaKills; break;
            case TargetListSortingType.Reclamator: myComparison = CompareTargetsForBestToKill_Reclamator; break;
            case TargetListSortingType.AOE: myComparison = CompareTargetsForBestToKill_AOE; break;
            default: myComparison = null; break;
        }
        int PreceedeMoreTargetsForRangeWith = ( 1 + this.GetEffectiveNumberOfSecondaryShots() ) * 2;
        if ( PreceedeMoreTargetsForRangeWith > 50 )
            PreceedeMoreTargetsForRangeWith = 50;

        PreceedeMoreTargetsForRangeWith = 50;

        if ( UnitData.Player.Type == PlayerType.AI )
        {
            if ( this.ParentShip != null )
                this.WorkingTargetOfParentOrCoordinatorShip = this.ParentShip.ObjectToKill;
            else if ( this.CoordinatingShip != null )
                this.WorkingTargetOfParentOrCoordinatorShip = this.CoordinatingShip.ObjectToKill;
            else
                WorkingTargetOfParentOrCoordinatorShip = null;
        }
        else
            WorkingTargetOfParentOrCoordinatorShip = null;

        int SourceX = this.LocationCenter.X;
        int SourceY = this.LocationCenter.Y;
        p = null;
        Boolean GoodTargetsExist = false; //set once a target of an absolutely preferred type has been found
        for ( int i = 0; i < TargetableUnits.Count; i++ )
        {
            p = TargetableUnits[i];
            //cheapest, quickest checks first
            if (
                ( SurroundingDoesNotMatter && !Mat.BasicRangeCheck( SourceX, SourceY, p.locationCenter.X, p.locationCenter.Y, DesiredOuterRange ) )
                   ||
                ( !( p.isBuyQueueEnabled ) && CollisionRangeX > 0 && !Mat.BasicRangeCheck( SourceX, SourceY, p.locationCenter.X, p.locationCenter.Y, CollisionRangeX ) )
            )
            {
                //fails due to distance
                continue;
            }
            if ( p.Health <= 0 || p.ToBeRemoved || p.FadeInAmount < 255 )
                continue;
            if ( this.UnitData.Immutable.UnhittableTypes[(int)p.UnitData.Immutable.Type] )
                continue;
            if ( p.UnitData.Immutable.ExoShieldShipType != ShipType.None )
                continue;
            if ( this.UnitData.Immutable.ShotIsSniper && p.ProtectingCounterSniper != null )
                continue;
            if ( this.UnitData.Immutable.ShotIsMissile && p.ProtectingCounterMissile != null )
                continue;
            if ( this.UnitData.Immutable.ShotIsDarkMatter && p.ProtectingCounterDarkMatter != null )
                continue;
            if ( p.CloakingLevel == CloakingLevel.Full && ( !this.UnitData.Immutable.InstaKillsCloakedShips || p.UnitData.Immutable.ImmuneToBeingInstaKilled ) )
                continue;
            if ( p.UnitData.Immutable.VeryLowPriorityTarget )
                continue;
            if ( p.UnitData.Immutable.VeryLowPriorityTargetToChivalricAI

                && this.ActionStatus != ActionStatus.MinorFaction && this.UnitData.Player.AITypeData.DoesNotTargetNonGameWinningIrreplaceables )
                continue;
            if ( p.UnitData.Immutable.IsInvincible )
                continue;
            if ( p.GetHasTemporaryInvincibility() )
                continue;
            if ( this.UnitData.Immutable.ShotIsSniper )
            {
                p.WorkingRange = 100; //doesn't matter what it is, so long as at least 2 (2 means barely hit)
            }
            else
            {
                if ( SkipRangeCheck && !Mat.BasicRangeCheck( this.LocationCenter, p.LocationCenter, 80000 ) )
                    continue;
                if ( targetingGuardsFirst && !IsFreeRoaming && p.GuardingObject != null && !bounding80kFRD )
                {
                    p.WorkingRange = p.GuardingObject.WorkingRange;
                    if ( p.WorkingRange < 0 ) //means either that the guarding ship was too far away to be guarded,*or* that it's me who's to be guarded
                        continue;
                }
                else
                {
                    if ( PlayerSurroundingDoesNotMatter )
                        p.WorkingRange = Mat.VeryBasicWrongRange( p.LocationCenter, this.LocationCenter );
                    else
                        p.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( p.LocationCenter, this.LocationCenter, this.UnitData.Immutable.AttackRangeOuterAndRadius5X );
                }
            }
            if ( IsFreeRoaming )
            {
                p.WorkingQuadRange = p.WorkingRange + p.WorkingRange;
                p.WorkingQuadRange += p.WorkingQuadRange;
            }
            else if ( IsAttackMoving && AttackRange > 0 && p.WorkingRange > AttackRange )
            {
                //special check for attack moving, in which case they don't target any way
                continue;
            }
            //Yay, passed our initial checks. Find the hit # and such
            if ( this.UnitData.Immutable.AutoTargetsClosest )
            {
                p.WorkingHitPercent = -p.WorkingRange; //treat this as negative range for these

                if ( !bounding80kFRD )
                {
                    if ( UnitData.Player.Type != PlayerType.AI //players do not bound their auto-targeting
                        && !IsFreeRoaming //some AI units do roam
                        && this.UnitData.Immutable.TargetSeekRange > 0 //and half the units in this block stand still
                        && this.UnitData.Immutable.TargetSeekRange < -p.WorkingHitPercent )
                        continue;
                }
            }
            else
            {
                if ( DontTargetRange )
                    p.WorkingHitPercent = 100; //if nobody's going to use it, don't waste time computing it
                else
                {
                    p.WorkingHitPercent = p.GetHitPercent( this, p.WorkingRange, false, false );
                    if ( p.WorkingHitPercent <= 0 )
                        continue;
                }
            }

            p.WorkingDamage = p.GetAttackPowerAgainstThis( this );
            if ( p.WorkingDamage == 0 )
                continue; //this only occurs when armor damage is 0 or less

            if ( !p.UnitData.Immutable.GetIsAutoTargetable( this, this.UnitData.Player ) )
                continue;

            //if the planet we're on has a special purpose for the buy queue, then we need to check if it's allowed to target this
            if ( CurrentScenario != null && !CurrentScenario.GetMayThisUnitTargetThisOtherUnit( this, p ) )
            {
                continue; //don't target it
            }

            if ( p.WorkingDamage > MaximumWorkingDamageValueToMultiply )
                p.WorkingDamage10X = p.WorkingDamage;
            else
                p.WorkingDamage10X = p.WorkingDamage * OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;

            if ( useAggressiveFocusFiringAlgorithm )
            {
                if ( p.WorkingDamage == 0 || p.WorkingHitPercent == 0 )
                    p.WorkingShotsToKill = ( FInt ) p.HealthAfterSniperShots;
                else
                {
                    FInt DamagePerShot = ( FInt ) p.WorkingDamage * ( ( FInt ) p.WorkingHitPercent / ( FInt ) 100 );
                    if ( DamagePerShot < Mat.One )
                        DamagePerShot = Mat.One;
                    p.WorkingShotsToKill = ( FInt ) p.HealthAfterSniperShots / DamagePerShot;
                }
            }

            p.WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow = false;
            if ( UnitData.Player.Type == PlayerType.AI )
            {
                if ( p.UnitData.Immutable.GravitationalBeamRange > 0
                    && !p.IsSelfBuilding
                    && !p.UnitData.Immutable.ImmuneToGravity
                    && p.ExistedSinceGameSecond < Game.Instance.GameSecond - 30
                    && ( p.ProtectingForceField == null || UnitData.Immutable.CanShootThroughForcefields )
                        && Mat.BasicRangeCheck( p.LocationCenter, this.LocationCenter, AttackRange ) )
                {
                    p.WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow = Mat.ApproxDistanceBetweenPointsFast(
                        this.LocationCenter, p.LocationCenter, p.UnitData.Immutable.GravitationalBeamRange ) < p.UnitData.Immutable.GravitationalBeamRange;
                }
            }

            p.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList =
                ( ( this.UnitData.Immutable.ShotIsSniper ? p.HealthAfterSniperShots : p.HealthAfterNonSniperShots ) > 0 )
                ;

            if ( this.UnitData.Immutable.AbsolutelyPrefersTheseTargetShipTypesIfAvailable != null )
            {
                if ( !GoodTargetsExist )
                {
                    //no preferred target has been found yet
                    if ( this.UnitData.Immutable.AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Contains( p.UnitData.Immutable.ShipType ) )
                    {
                        //found one! Any that don't fit that we found so far can go second tier
                        GoodTargetsExist = true;
                        for ( int j = 0; j < BestObjectsToKillAll.Count; j++ )
                            BestObjectsToKillAll[j].WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList = false;
                        for ( int j = 0; j < BestObjectsToKillInRange.Count; j++ )
                            BestObjectsToKillInRange[j].WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList = false;
                    }
                }
                else
                {
                    //a preferred target was already found, so this one only counts if it is preferred too
                    if ( !this.UnitData.Immutable.AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Contains( p.UnitData.Immutable.ShipType ) )
                        p.WorkingIsNotToComeLastDueToOverkillOrAbsolutePreferenceList = false;
                }
            }

            //add to a temporary list which we'll use to do the selection
            if ( !IsFreeRoamingAndSurroundingDoesMatter || Mat.BasicRangeCheck( p.LocationCenter, this.LocationCenter, AttackRange ) )
                this.BestObjectsToKillInRange.Add( p );
            if ( BestObjectsToKillInRange.Count < PreceedeMoreTargetsForRangeWith )
            {
                this.BestObjectsToKillAll.Add( p );
            }
        }
        if ( BestObjectsToKillInRange.Count >= PreceedeMoreTargetsForRangeWith || BestObjectsToKillAll.Count <= BestObjectsToKillInRange.Count )
        {
            this.BestObjectsToKillWorking = BestObjectsToKillInRange;
            this.BestObjectsToKillAll.Clear();
        }
        else
        {
            this.BestObjectsToKillWorking = BestObjectsToKillAll;
        }




        if ( wantSortedData )
        {
            //sort it down to the right size
            tempSortingTargetList.Clear();
            this.SortSourceIntoDestOfMaxSize( this.BestObjectsToKillWorking, tempSortingTargetList, PreceedeMoreTargetsForRangeWith, myComparison );
            this.BestObjectsToKillWorking.Clear();
            this.BestObjectsToKillWorking.AddRange( tempSortingTargetList );
            tempSortingTargetList.Clear();
        }
        else
        {
            if ( this.BestObjectsToKillWorking != null && this.BestObjectsToKillWorking.Count > 0 )
            {
                if ( this.BestObjectsToKillWorking.Count > 1 )
                    this.BestObjectsToKillWorking.Sort( myComparison );
            }
            else
            {
                //do nothing, no best objects to kill
            }
        }

        return ShipsInRange;
    }
    void SortSourceIntoDestOfMaxSize( List<ForegroundObject> SourceList, List<ForegroundObject> DestList, int MaxDestSize, Comparison<ForegroundObject> Comparison )
    {
        tempComparer.SetComparison( Comparison );
        for ( int i = 0; i < SourceList.Count; i++ )
        {
            ForegroundObject Item = SourceList[i];
            int Index = Helper_FindTargetIndexIn( DestList, Item, tempComparer );
            if ( Index < MaxDestSize ) //if larger than item, then skip
            {
                if ( DestList.Count == MaxDestSize ) //if list is already max size, we need to clip the end off to avoid growing the list
                {
                    for ( int j = MaxDestSize - 2; j >= Index; j-- )
                        DestList[j + 1] = DestList[j];
                    DestList[Index] = Item;
                }
                else
                    DestList.Insert( Index, Item ); //this extends the list by one
            }
        }
    }
    int Helper_FindTargetIndexIn( List<ForegroundObject> DestList, ForegroundObject Item, IComparer<ForegroundObject> Comparison )
    {
        if ( DestList.Count <= 0 )
            return 0; //first item gets a free pass
        if ( Comparison.Compare( Item, DestList[DestList.Count - 1] ) >= 0 )
            return DestList.Count; //last item don't need compare others.

        int j = DestList.BinarySearch( Item, Comparison );
        if ( j < 0 )
            j = ~j;
        return j;
    }







    void UpdateZombieOrMinorFactionTargetList()
    {
        if ( //preservation wardens, enclaves and coordinated ships are not handled here
            !( !UnitData.Immutable.IsPreservationWarden && !UnitData.Immutable.IsRoamingEnclave && this.CoordinatingShip == null )
            ||
            ( this.CoordinatedShips != null && this.CoordinatedShips.Count > 0 ) //nor are ships coordinating others
            )
            return; //not interested
        switch ( this.ActionStatus )
        {
            case ActionStatus.Zombie:
            case ActionStatus.MinorFaction:
                if ( !UnitData.Immutable.SkipsMinorFactionFRD )
                {
                    //Special logic for things in Building scenario on minor factions
                    OffroadScenario CurrentScenario = null;
                    if ( this.CurrentPlanet != null && this.CurrentPlanet.IsOffroad ) //only run when this *is* on the offensive world
                    {
                        CurrentScenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet( this.CurrentPlanet );
                        if ( CurrentScenario != null )
                        {
                            if ( !CurrentScenario.GetShouldThisUnitAskForSpecialTargetFilteringFromThisScenario( this ) )
                                CurrentScenario = null; //this unit chooses not to ask for special filtering
                        }
                    }

                    bool HasValidTargetInRange = false;
                    List<ForegroundObject> TargetableUnits = CurrentRollup.GetEnemyAutoUnitsForObject( this, false );
                    ForegroundObject Item;
                    for ( int i = 0; i < TargetableUnits.Count; i++ )
                    {
                        Item = TargetableUnits[i];
                        if ( Item.CloakingLevel == CloakingLevel.Full )
                            continue;
                        if ( this.UnitData.Immutable.UnhittableTypes[(int)Item.UnitData.Immutable.Type] )
                            continue;
                        if ( Item.UnitData.Immutable.VeryLowPriorityTarget )
                            continue;
                        if ( Item.UnitData.Immutable.VeryLowPriorityTargetToChivalricAI
                            && this.ActionStatus != ActionStatus.MinorFaction && this.UnitData.Player.AITypeData.DoesNotTargetNonGameWinningIrreplaceables )
                            continue;
                        if ( !Item.UnitData.Immutable.GetIsAutoTargetable( this, this.UnitData.Player ) )
                            continue;

                        //if the planet we're on has a special purpose for the buy queue, then we need to check if it's allowed to target this
                        if ( CurrentScenario != null && !CurrentScenario.GetMayThisUnitTargetThisOtherUnit( this, Item ) )
                        {
                            continue; //don't target it
                        }

                        HasValidTargetInRange = true;
                        break;
                    }
                    if ( this.UnitData.Immutable.MinorFactionGetsDistractedInFRD ||
                        this.CurrentCommands == null || this.CurrentCommands.Count == 0 )
                    {
                        //but not if they're simply caught on the way to somehwere
                        if ( !this.FailedToFindAttackTarget )
                        {
                            if ( !IsWaitingAtFocalPoint )
                            {
                                if ( FocalPoint.X != 1 || FocalPoint.Y != 1 )
                                    FocalPoint = ZenmevelPoint.Create( 1, 1 );
                            }
                        }
                        SetIsFreeRoaming( true );
                        if ( HasValidTargetInRange && UnitData.Immutable.MinorFactionGetsDistractedInFRD )
                        {
                            IsBuyQueueEnabled = true;
                            if ( this.CurrentCommands != null && this.CurrentCommands.Count > 0 )
                                this.ClearCommands( true, false, false, true );
                            break; //skip down to the weapon stuff
                        }
                    }
                    //if still here, set the timer for moving on to another planet
                    IsBuyQueueEnabled = true;
                    if ( GetEffectiveCanGoThroughWormholes() && LastPerPlanetTimerStarted == 0 && UnitData.Immutable.MinorFactionCanGoThroughWormholes )
                        LastPerPlanetTimerStarted = Game.Instance.GameSecond;
                    int SecondsLeft = LastPerPlanetTimerStarted + 600 - Game.Instance.GameSecond;
                    if ( LastPerPlanetTimerStarted <= 0 )
                        SecondsLeft = 10000; //first run
                    if ( SecondsLeft <= 0 || ( this.CurrentCommands != null && this.CurrentCommands.Count > 0 ) )
                    {
                        SetIsFreeRoaming( false );
                        this.IsAttackMoving = false;
                    }
                    Boolean Condition = SecondsLeft <= 0;
                    if ( !Condition )
                    {
                        if ( !HasValidTargetInRange )
                            Condition = true;
                    }
                    if ( Condition && ( this.CurrentCommands == null || this.CurrentCommands.Count == 0 ) )
                    {
                        if ( !GetEffectiveCanGoThroughWormholes() || !UnitData.Immutable.MinorFactionCanGoThroughWormholes )
                        {
                            if ( this.ActionStatus == ActionStatus.Zombie )
                            {
                                Die( DeathCause.MinorFactionShipAllDressedUpNowhereToGo, null );
                            }
                        }
                        else
                        {
                            Planet DestinationPlanet = null;
                            switch ( UnitData.Immutable.Type )
                            {
                                case ForegroundObjectType.DevourerGolem:
                                {
                                    int StartingIndex = Game.Instance.GameRandomSim.Next( 0, Game.Instance.planets.Count );
                                    int DestructiveIndex = StartingIndex;
                                    DestinationPlanet = Game.Instance.planets[StartingIndex];
                                    while ( DestinationPlanet.IsObstacle
                                        || DestinationPlanet.IsOffroad
                                        || DestinationPlanet.ControllingPlayer < 0
                                        || DestinationPlanet == CurrentPlanet )
                                    {
                                        DestructiveIndex++;
                                        if ( DestructiveIndex >= Game.Instance.planets.Count )
                                            DestructiveIndex = 0;
                                        if ( StartingIndex == DestructiveIndex )
                                        {
                                            Die( DeathCause.MinorFactionShipAllDressedUpNowhereToGo, null );
                                            DestinationPlanet = null;
                                            break; //from while
                                        }
                                        DestinationPlanet = Game.Instance.planets[DestructiveIndex];
                                    }
                                    break;
                                }
                                default:
                                    if ( this.CurrentPlanet != null )
                                    {
                                        Boolean ShouldPreferHumanControlledTargets = Player.PlayerToTeam( this.UnitData.PlayerNumber, true ) == 0;
                                        if ( ShouldPreferHumanControlledTargets && this.ActionStatus == ActionStatus.MinorFaction )
                                        {
                                            switch ( this.UnitData.Immutable.MinorFactionStance )
                                            {
                                                case MinorFactionStance.EnemyToAll:
                                                case MinorFactionStance.AIAlly:
                                                    //these two break the rule about prefering human ships, since they
                                                    //  can interact with AI as well
                                                    ShouldPreferHumanControlledTargets = false;
                                                    break;
                                            }
                                        }

                                        Boolean WeHandledItWithGalaxyWideChase = false;
                                        if ( !ShouldPreferHumanControlledTargets && this.UnitData.Immutable.AIHuntsHumanHomeCommandStations )
                                        {
                                            ForegroundObject TargetShip = EventAttackLogic.Instance.GetHumanHomeCommandStation();
                                            if ( TargetShip != null )
                                            {
                                                this.TargetOfGalaxyWideChase = TargetShip;
                                                WeHandledItWithGalaxyWideChase = true;
                                            }
                                        }
                                        if ( !WeHandledItWithGalaxyWideChase )
                                        {
                                            int StartingIndex = Game.Instance.GameRandomSim.Next( 0, CurrentPlanet.LinkedPlanets.Count );
                                            int DestructiveIndex = StartingIndex;
                                            DestinationPlanet = CurrentPlanet.LinkedPlanets[StartingIndex];
                                            while ( DestinationPlanet == CurrentPlanet || DestinationPlanet.IsOffroad ||
                                                ( ShouldPreferHumanControlledTargets && DestinationPlanet.ControllingPlayer >= 0 &&
                                                Player.PlayerToTeam( DestinationPlanet.ControllingPlayer, true ) != 0 &&
                                                    ( DestinationPlanet.ThreatShipsCountSim < 100 ||
                                                    DestinationPlanet.TeamUnits[1].EnemyHumanMilitaryUnits.Count > OLD_TARGET_LIST_THRESHOLD_IN_SECONDS ) ) )
                                            {
                                                DestructiveIndex++;
                                                if ( DestructiveIndex >= CurrentPlanet.LinkedPlanets.Count )
                                                    DestructiveIndex = 0;
                                                if ( StartingIndex == DestructiveIndex )
                                                {
                                                    //came full circle without finding one, accept whatever we have
                                                    break; //from while
                                                }
                                                DestinationPlanet = CurrentPlanet.LinkedPlanets[DestructiveIndex];
                                            }
                                        }
                                    }
                                    break;
                            }
                            if ( DestinationPlanet != null )
                            {
                                List<Planet> PathToTarget = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim( CurrentPlanet, DestinationPlanet, UnitData.PlayerNumber, false, true, false, false, false );
                                if ( PathToTarget.Count <= 0 )
                                {
                                    Die( DeathCause.MinorFactionShipAllDressedUpNowhereToGo, null );
                                }
                                else
                                {
                                    Planet NextPlanet;
                                    for ( int i = 0; i < PathToTarget.Count; i++ )
                                    {
                                        NextPlanet = PathToTarget[i];
                                        UnitCommand NewUnitCommand = UnitCommand.Create();
                                        NewUnitCommand.Fill( UnitCommandType.Wormhole, new object[] { NextPlanet.PlanetNumber, WormholeDirection.NotSpecified, false, null } );
                                        this.AddCommand( NewUnitCommand, false, false );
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
    /// This is ONLY for things that want to definitely get their TargetableUnits sorted in the *SAME CODE* as normal units would.
    /// </summary>
    public static void SortPredeterminedTargetListForAttackingType( ForegroundObject Attacker, List<ForegroundObject> TargetList )
    {
        if ( Attacker.UnitData.Immutable.PrioritizesSpreadingAcrossTargets )
            Attacker.useAggressiveFocusFiringAlgorithm = false;
        else if ( Attacker.UnitData.Immutable.AlwaysUsesFocusFire )
            Attacker.useAggressiveFocusFiringAlgorithm = true;
        else
            Attacker.useAggressiveFocusFiringAlgorithm = Attacker.ActionStatus == ActionStatus.Normal
                && ( ( Attacker.UnitData.Player.GalaxySettings.NonSniperFocusFire ) || ( Attacker.UnitData.Immutable.ShotIsSniper && Attacker.UnitData.Player.GalaxySettings.SniperFocusFire ) );

        FInt DamagePerShot;
        ForegroundObject Item;
        for ( int i = 0; i < TargetList.Count; i++ )
        {
            Item = TargetList[i];
            if ( Item.Health <= 0 || Item.ToBeRemoved || Item.FadeInAmount < 255 )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Attacker.UnitData.Immutable.UnhittableTypes[(int)Item.UnitData.Immutable.Type] )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Item.UnitData.Immutable.ExoShieldShipType != ShipType.None )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Attacker.UnitData.Immutable.ShotIsSniper && Item.ProtectingCounterSniper != null )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Attacker.UnitData.Immutable.ShotIsMissile && Item.ProtectingCounterMissile != null )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Attacker.UnitData.Immutable.ShotIsDarkMatter && Item.ProtectingCounterDarkMatter != null )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Item.CloakingLevel == CloakingLevel.Full && ( !Attacker.UnitData.Immutable.InstaKillsCloakedShips || Item.UnitData.Immutable.ImmuneToBeingInstaKilled ) )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Item.UnitData.Immutable.IsInvincible )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }
            if ( Item.GetHasTemporaryInvincibility() )
            {
                TargetList.RemoveAt( i );
                i--;
                continue;
            }


            if ( Attacker.UnitData.Immutable.ShotIsSniper )
            {
                Item.WorkingRange = 100; //doesn't matter what it is, so long as at least 2 (2 means barely hit)
            }
            else
            {
                Item.WorkingRange = Mat.ApproxDistanceBetweenPointsFast( Item.LocationCenter, Attacker.LocationCenter, Attacker.UnitData.Immutable.AttackRangeOuterAndRadius5X );
            }

            if ( Attacker.IsFreeRoaming )
            {
                Item.WorkingQuadRange = Item.WorkingRange + Item.WorkingRange;
                Item.WorkingQuadRange += Item.WorkingQuadRange;
            }

            //Yay, passed our initial checks. Find the hit # and such
            if ( Attacker.UnitData.Immutable.AutoTargetsClosest )
            {
                Item.WorkingHitPercent = -Item.WorkingRange; //treat this as negative range for these
            }
            else
            {
                Item.WorkingHitPercent = Item.GetHitPercent( Attacker, Item.WorkingRange, false, false );
                if ( Item.WorkingHitPercent <= 0 )
                {
                    TargetList.RemoveAt( i );
                    i--;
                    continue;
                }
            }

            Item.WorkingDamage = Item.GetAttackPowerAgainstThis( Attacker );
            if ( Item.WorkingDamage == 0 )
            {
                TargetList.RemoveAt( i );
                i--;
                continue; //this only occurs when armor damage is 0 or less
            }

            if ( Item.WorkingDamage > MaximumWorkingDamageValueToMultiply )
                Item.WorkingDamage10X = Item.WorkingDamage;
            else
                Item.WorkingDamage10X = Item.WorkingDamage * OLD_TARGET_LIST_THRESHOLD_IN_SECONDS;

            if ( Attacker.useAggressiveFocusFiringAlgorithm )
            {
                if ( Item.WorkingDamage == 0 || Item.WorkingHitPercent == 0 )
                    Item.WorkingShotsToKill = ( FInt ) Item.HealthAfterSniperShots;
                else
                {
                    DamagePerShot = ( FInt ) Item.WorkingDamage * ( ( FInt ) Item.WorkingHitPercent / ( FInt ) 100 );
                    if ( DamagePerShot < Mat.One )
                        DamagePerShot = Mat.One;
                    Item.WorkingShotsToKill = ( FInt ) Item.HealthAfterSniperShots / DamagePerShot;
                }
            }
        }

        if ( TargetList.Count > 1 )
        {
            TargetList.Sort( Attacker.CompareTargetsForBestToKill_Normal );
        }
    }
}
