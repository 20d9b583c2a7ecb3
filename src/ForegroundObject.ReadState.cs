/*
 * Restores a foreground object from a saved state string made of '|'-separated segments, each a
 * two-digit numeric code followed by a payload whose parts are split on ':'. Segments are applied
 * in string order. The 00 segment identifies the object, upgrades or drops retired types and
 * initialises it, and later segments set individual fields, converting values written under older
 * FgVersion numbers. References to other objects are mostly kept only as numbers in
 * OnlyForDuringLoadingData. Settling, forcefield and home-planet state are derived afterwards, and
 * any parse failure is rethrown with the offending segment.
 */
using System;
using System.Collections.Generic;

using Zenmevel.Universal;
using Steamworks;
using System.Linq;
using Zenmevel.HotM.External;

    //Storing and retrieving from save files...
    public partial class ForegroundObject
    {
        public bool ReadStateString(string StateString, int FgVersion)
        {
            // An empty string yields false without touching the object; versions below 1 use the
            // older reader.
            if (StateString == "")
                return false;
            if ( FgVersion < 1 )
                return ReadStateStringOld( StateString );

            // A fresh holding area for the loaded planet and for numbers that name other objects,
            // replaced on every call.
            OnlyForDuringLoadingData= new LoadedForegroundObjectData();

            // Set by the 00 segment when the saved type is upgraded; the health segment reads it,
            // so it only has an effect when 04 comes after 00.
            bool DidUpgrade = false;
            string[] stringParts = StateString.Split('|');
            string variable;
            string theRest = "";
            int number;
            string[] splat = null;

            ForegroundObjectType loadedObjectType = ForegroundObjectType.None;
            int fgObjectType = 0;
            for (int stringNumber = 0;
                stringNumber < stringParts.Length;
                stringNumber++)
            {
                string thisString = stringParts[stringNumber];
                try
                {
                    // Segments shorter than two characters are skipped. For '0412' the code is 04
                    // and the payload is '12'. A non-numeric code throws and is wrapped by the
                    // catch below.
                    if (thisString.Length < 2)
                        continue;
                    variable = thisString.Substring(0, 2);
                    theRest = thisString.Substring(2);
                    splat = null;
                    if (!int.TryParse(variable, out number))
                        throw new Exception("Non-numeric prefix '" + variable + "'");
                    switch (number)
                    {
                        //type
                        case 0:
                            // Payload fields, in order: object number, X, Y, planet index
                            // (negative means no planet), saved object type, a second type number,
                            // and the creation game second. So '7:100:200:-1:...' loads object 7
                            // at (100, 200) with no planet.
                            splat = theRest.Split(':');
                            FGObjectNumber = Convert.ToInt32(splat[0]);
                            int loc_X = Convert.ToInt32(splat[1]);
                            int loc_Y = Convert.ToInt32(splat[2]);
                            int planetSSNum = Convert.ToInt32(splat[3]);
                            OnlyForDuringLoadingData.LoadedPlanet = (planetSSNum < 0 ? null : Game.Instance.planets[planetSSNum]);
                            loadedObjectType = (ForegroundObjectType)Convert.ToInt32(splat[4]);
                            fgObjectType = Convert.ToInt32(splat[5]);
                            ExistedSinceGameSecond = Convert.ToInt32(splat[6]);

                            //now upgrade for old values
                            DidUpgrade = CheckAIUpgradeOnLoad(OnlyForDuringLoadingData.LoadedPlanet, ref loadedObjectType, fgObjectType);
                            // Upgrade checks run in the order AI, non-AI, module, and stop at the
                            // first one that reports an upgrade; each may rewrite
                            // loadedObjectType.
                            if (!DidUpgrade)
                                DidUpgrade = CheckNonAIUpgradeOnLoad(OnlyForDuringLoadingData.LoadedPlanet, ref loadedObjectType, fgObjectType);
                            if (!DidUpgrade)
                                DidUpgrade = CheckModuleUpgradeOnLoad(ref loadedObjectType, fgObjectType);
                            // Removal checks run only when no upgrade happened, and either one
                            // discards the object by returning false.
                            if (!DidUpgrade) //do the remove as secondary, in case the thing we're removing is one of 'em
                            {
                                if (CheckAIRemoveUnusedFGTypeOnLoad(OnlyForDuringLoadingData.LoadedPlanet, ref loadedObjectType, fgObjectType, FgVersion))
                                    return false;
                                if (CheckNonAIRemoveUnusedFGTypeOnLoad(OnlyForDuringLoadingData.LoadedPlanet, ref loadedObjectType, fgObjectType))
                                    return false;
                            }

                            // A type left at None after the checks also discards the object.
                            if ( loadedObjectType == ForegroundObjectType.None )
                                return false; //we are wiped out by a new change!

                            // Initialisation receives the raw saved coordinates; the version
                            // corrections below adjust them afterwards.
                            InitializeDependentVariables(loc_X, loc_Y, fgObjectType, loadedObjectType);

                            // For versions below 2 the position is moved by half the sprite size:
                            // half width 32 and half height 16 move (100, 200) to (132, 216).
                            if (FgVersion < 2)
                            {
                                locationCenter.X += UnitData.Immutable.Animator.Image.SpriteHalfWidth;
                                locationCenter.Y += UnitData.Immutable.Animator.Image.SpriteHalfHeight;
                            }
                            // Versions below 5 gain the planetary-roamer behaviour when the type
                            // begins as one.
                            if (FgVersion < 5)
                            {
                                if (UnitData.Immutable.BeginsAsPlanetaryRoamer)
                                    AIBehaviorType = AIBehaviorType.PlantaryRoamer;
                            }

                            // An object on a planet must not sit on the empty point, so it is
                            // moved to Mat.DefaultNonEmptyPoint through the setter, which runs
                            // SetPosition's side effects.
                            if (OnlyForDuringLoadingData.LoadedPlanet != null)
                            {
                                if (Mat.IsPointEmpty(LocationCenter))
                                    LocationCenter = Mat.DefaultNonEmptyPoint;
                            }
                            break;


                        //Guarding self-destruct target
                        case 1:
                            OnlyForDuringLoadingData.LoadedGuardingObjectNumber = Convert.ToInt32(theRest);
                            break;

                        //Cloaking
                        case 2:
                            splat = theRest.Split(':');
                            // Version 4 and later store whole seconds. Older values are divided by
                            // 20 with truncation, so 100 becomes 5 and 39 becomes 1; codes 05 and
                            // 28 follow the same rule.
                            if ( FgVersion >= 4 )
                            {
                                CloakingNoneSeconds = Convert.ToInt32(splat[0]);
                                CloakingRechargeSeconds = Convert.ToInt32(splat[1]);
                            } else
                            {
                                CloakingNoneSeconds = Convert.ToInt32(splat[0]) / 20;
                                CloakingRechargeSeconds = Convert.ToInt32(splat[1]) / 20;
                            }
                            break;

                        //RotationSim
                        case 3:
                            // The payload is the raw fixed-point value, applied through
                            // RotationRadiansSim so the degree cache is refreshed.
                            RotationRadiansSim = FInt.Create(Convert.ToInt64(theRest), false);
                            break;

                        //Health
                        case 4:
                            // After a type upgrade the stored health is ignored and the object
                            // starts at its maximum.
                            if (DidUpgrade)
                            {
                                SetHealth(UnitData.MaxHealth, false, false, false, null);//when we successfully upgrade, we are very full!
                            }
                            else
                            {
                                int health = Convert.ToInt32(theRest);

                                // For saves older than the current write version, types with a
                                // BecomesAtFullHealth target have their health divided by 100 with
                                // a floor of 1: 250 becomes 2 and 40 becomes 1.
                                if ( FgVersion < FgVersionToWrite )
                                {
                                    if ( UnitData.Immutable.BecomesAtFullHealth != ForegroundObjectType.None )
                                    {
                                        health /= 100;
                                        if (health < 1)
                                            health = 1;
                                    }
                                }

                                SetHealth( health, false, false, false, null );
                            }
                            // An object with no health after loading is marked as scrapped rather
                            // than rejected.
                            if (Health <= 0)
                                WasScrapped = ScrappedType.ZeroHealthOnLoad;
                            break;

                        //Attack recharge
                        case 5:
                            if ( FgVersion >= 4 )
                            {
                                AttackRechargeSeconds = Convert.ToInt32(theRest);
                            } else {
                                AttackRechargeSeconds = Convert.ToInt32(theRest) / 20;
                            }
                            // FullAttackRechargeSeconds takes the same loaded value.
                            FullAttackRechargeSeconds = AttackRechargeSeconds;

                            // For versions below 7, an object still recharging its attack gets its
                            // type's full ability recharge, provided that type has one.
                            if ( FgVersion < 7 && 
                                AttackRechargeSeconds > 0 &&
                                UnitData.Immutable.AbilityRechargeSeconds > 0 )
                                AbilityRechargeSeconds = UnitData.Immutable.AbilityRechargeSeconds;
                            break;

                        //Is Self-Building
                        case 6:
                            // Presence-only codes (06, 09, 12, 21, 23 to 25, 37, 44, 46, 57 and
                            // 58) ignore their payload; 09 turns the buy queue off rather than on.
                            IsSelfBuilding = true;
                            break;

                        //Stored Build Resources
                        case 7:
                            // Versions below 6 store one raw resource value and no build points.
                            // Later versions store build points, then raw metal and raw energy,
                            // whose sum becomes the stored build resources.
                            if ( FgVersion < 6 )
                            {
                                FInt storedResources = FInt.Create(Convert.ToInt64(theRest), false);
                                SetStoredBuildResources(storedResources, false);
                                //and need to set the left-over points to 0 as well
                                InternalBuildPoints = 0;
                            } else
                            {
                                splat = theRest.Split(':');
                                InternalBuildPoints = Convert.ToInt32(splat[0]);

                                FInt metal = FInt.Create(Convert.ToInt64(splat[1]), false);
                                FInt energy = FInt.Create(Convert.ToInt64(splat[2]), false);
                                SetStoredBuildResources(metal + energy, false);
                            }
                            break;

                        //Next Build Type
                        case 8:
                            NextBuildType = (ForegroundObjectType)Convert.ToInt32(theRest);
                            break;

                        // Buy queue stuff
                        case 9:
                            IsBuyQueueEnabled = false;
                            break;

                        case 10:
                            splat = theRest.Split(':');
                            // The queue is replaced, not appended to; entries the reader returns
                            // as null are dropped.
                            BuyQueue = new List<BuyQueueItem>();
                            for (int i = 0; i < splat.Length; i++)
                            {
                                string split = splat[i];
                                BuyQueueItem item = BuyQueueItem.ReadCommaString(this, split);
                                if (item == null)
                                    continue;
                                BuyQueue.Add(item);
                            }
                            break;

                        //control group
                        case 11:
                            splat = theRest.Split(':');
                            // continue here moves on to the next segment, just as break would.
                            // Ship modules skip control groups entirely.
                            if (splat.Length == 0)
                                continue;
                            if (this.UnitData.Immutable.ShipType == ShipType.ShipModule)
                                continue;
                            // The tracker is created on demand, and each listed group number is
                            // set on it.
                            if (this.ControlGroup == null)
                                this.ControlGroup = new ControlGroupTracker(this);
                            
                            for (int i = 0; i < splat.Length; i++)
                                this.ControlGroup.Set(Convert.ToInt32(splat[i]), true, true);
                            break;

                        //Is Looping Buy Queue Enabled
                        case 12:
                            IsBuyQueueLooping = true;
                            break;

                        case 13:
                            splat = theRest.Split(':');
                            GatherPoint = ZenmevelPoint.Create( Convert.ToInt32( splat[0] ), Convert.ToInt32( splat[1] ) );
                            break;

                        //Self Destruct Target
                        case 14:
                            // Codes 01, 14, 15, 16, 31, 32 and 53 keep other objects' numbers in
                            // the loading data instead of linking the objects here.
                            OnlyForDuringLoadingData.LoadedObjectToKillNumber = Convert.ToInt32(theRest);
                            break;

                        //Guarding Target
                        case 15:
                            OnlyForDuringLoadingData.LoadedObjectToAssistNumber = Convert.ToInt32(theRest);
                            break;

                        //Tractor Beam Targets
                        case 16:
                            splat = theRest.Split(':');
                            // Each ':' part must be numeric; otherwise Convert throws and the load
                            // fails through the wrapper below.
                            OnlyForDuringLoadingData.LoadedTractorBeamObjects = new int[splat.Length];
                            for (int i = 0; i < splat.Length; i++ )
                                OnlyForDuringLoadingData.LoadedTractorBeamObjects[i] = Convert.ToInt32(splat[i]);
                            break;

                        case 17:
                            LastShotFiredGameSecond = Convert.ToInt32(theRest);
                            break;

                        case 18:
                            LastAngeredGameSecond = Convert.ToInt32(theRest);
                            break;


                        //Ship Destination
                        case 19:
                            {
                                splat = theRest.Split(':');
                                var pt = ZenmevelPoint.Create(Convert.ToInt32(splat[0]), Convert.ToInt32(splat[1]));
                                // The destination is restored and marked as checked, so
                                // CalculateForAggregateHash will not add this object's number for
                                // it.
                                SetDestinationInner(pt, false);
                                HasCheckedDestination = true;
                                break;
                            }

                        case 20:
                            // An empty payload defaults to SpecialForces.
                            if (theRest.Length > 0)
                                AIBehaviorType = (AIBehaviorType)Convert.ToInt32(theRest);
                            else
                                AIBehaviorType = AIBehaviorType.SpecialForces;
                            break;

                        case 21:
                            IsDestinationAIBlocking = true;
                            break;

                        case 22:
                            EngineDamage = Convert.ToInt32(theRest);
                            break;

                        case 23:
                            IsSettledAtLocation = true;
                            break;

                        case 24:
                            IsAttackMoving = true;
                            break;

                        case 25:
                            IsDestinationSetByPlayer = true;
                            break;

                        case 26:
                            splat = theRest.Split(':');
                            FocalPoint = ZenmevelPoint.Create(Convert.ToInt32(splat[0]), Convert.ToInt32(splat[1]));
                            break;

                        case 27:
                            {
                                splat = theRest.Split(':');
                                if (splat.Length == 0)
                                    continue;
                                // Each ':' part becomes one command through
                                // UnitCommand.CreateFromStateString; the commands are held in the
                                // loading data, not applied here.
                                OnlyForDuringLoadingData.LoadedUnitCommands = new UnitCommand[splat.Length];
                                for (int i = 0; i < splat.Length; i++)
                                {
                                    OnlyForDuringLoadingData.LoadedUnitCommands[i] = UnitCommand.CreateFromStateString(splat[i]);
                                }
                                break;
                            }

                        case 28:
                            if ( FgVersion >= 4 )
                            {
                                ParalysisSeconds = Convert.ToInt32(theRest);
                            } else
                            {
                                ParalysisSeconds = Convert.ToInt32(theRest) / 20;
                            }
                            break;

                        case 29:
                            {
                                // A payload without ':' holds only the boostable speed. With one,
                                // a non-boostable speed below 6 is forced to 0, so '40:5' gives 40
                                // and 0, while '40:8' keeps 8.
                                if (theRest.IndexOf(":") < 0)
                                {
                                    SlowestBoostableGroupMoveSpeed = Convert.ToInt32(theRest);
                                    SlowestNonBoostableGroupMoveSpeed = 0;
                                }
                                else
                                {
                                    splat = theRest.Split(':');
                                    if (splat.Length == 0)
                                        continue;
                                    SlowestBoostableGroupMoveSpeed = Convert.ToInt32(splat[0]);
                                    SlowestNonBoostableGroupMoveSpeed = Convert.ToInt32(splat[1]);
                                    if (SlowestNonBoostableGroupMoveSpeed < 6)
                                        SlowestNonBoostableGroupMoveSpeed = 0;
                                }
                                break;
                            }

                        //IsFreeRoaming
                        case 30:
                            // Goes through SetIsFreeRoaming, whose missile rule reads
                            // ActionStatus. Segment 36 sets that status, so the outcome depends on
                            // which of the two segments comes first.
                            SetIsFreeRoaming(true);
                            break;

                        //Transported objects
                        case 31:
                            splat = theRest.Split(':');
                            OnlyForDuringLoadingData.LoadedTransportObjects = new int[splat.Length];
                            for (int i = 0; i < splat.Length; i++)
                                OnlyForDuringLoadingData.LoadedTransportObjects[i] = Convert.ToInt32(splat[i]);
                            break;

                        //Superweapon missile destination
                        case 32:
                            OnlyForDuringLoadingData.LoadedObjectToTransportNumber = Convert.ToInt32(theRest);
                            break;

                        //Waiting at focal point
                        case 33:
                            // Restores the focal point and the waiting state together, and also
                            // requests free roaming under the same rule as code 30.
                            splat = theRest.Split(':');
                            FocalPoint = ZenmevelPoint.Create(Convert.ToInt32(splat[0]), Convert.ToInt32(splat[1]));
                            IsWaitingAtFocalPoint = true;
                            SetIsFreeRoaming(true);
                            break;

                        case 34:
                            NextBuildFGObjectNumber = Convert.ToInt32(theRest);
                            break;

                        case 35:
                            SetPreferredTargetType((ForegroundObjectType)Convert.ToInt32(theRest));
                            break;

                        case 36:
                            ActionStatus = (ActionStatus)Convert.ToInt32(theRest);
                            break;

                        case 37:
                            ToBeRegeneratedOnAnotherPlanet = true;
                            break;

                        case 38:
                            LastPerPlanetTimerStarted = Convert.ToInt32(theRest);
                            break;

                        case 39:
                            InvisibilityCloakFailCount = Convert.ToInt32(theRest);
                            break;

                        case 40:
                            splat = theRest.Split(':');
                            FormationOffsetX = Convert.ToInt32(splat[0]);
                            FormationOffsetY = Convert.ToInt32(splat[1]);
                            break;

                        case 41:
                            //No longer using this one
                            break;

                        case 42:
                            // Module mappings apply only to types with attachment points. The
                            // mapping and Modules arrays are created on the first such segment,
                            // sized to the attachment point count.
                            if (UnitData.Immutable.ShipAttachmentPoints != null &&
                                UnitData.Immutable.ShipAttachmentPoints.Length > 0)
                            {
                                splat = theRest.Split(':');
                                if (OnlyForDuringLoadingData.LoadingState_ShipAttachmentPointToFGObjectMappings == null)
                                {
                                    OnlyForDuringLoadingData.LoadingState_ShipAttachmentPointToFGObjectMappings = new int[UnitData.Immutable.ShipAttachmentPoints.Length];
                                    Modules = new ForegroundObject[UnitData.Immutable.ShipAttachmentPoints.Length];
                                }
                                // All slots start at -1, and entries are matched to slots by
                                // position, with SERIALIZED_NULL entries left at -1. Each module
                                // number is registered in the game's temporary table as belonging
                                // to this object's number, which segment 00 must already have set.
                                // An entry beyond the slot count throws and is wrapped below.
                                for (int i = 0; i < UnitData.Immutable.ShipAttachmentPoints.Length; i++)
                                    OnlyForDuringLoadingData.LoadingState_ShipAttachmentPointToFGObjectMappings[i] = -1;

                                for (int i = 0; i < splat.Length; i++)
                                {
                                    if (splat[i] == SERIALIZED_NULL)
                                        continue;
                                    OnlyForDuringLoadingData.LoadingState_ShipAttachmentPointToFGObjectMappings[i] = Convert.ToInt32(splat[i]);
                                    Game.Instance.ClientReceivingData_tempParentToModuleFGNumberMappings[OnlyForDuringLoadingData.LoadingState_ShipAttachmentPointToFGObjectMappings[i]] = FGObjectNumber;
                                }
                            }
                            break;

                        case 43:
                            if (UnitData.Immutable.ShipAttachmentPoints != null &&
                                UnitData.Immutable.ShipAttachmentPoints.Length > 0)
                            {
                                splat = theRest.Split(':');
                                // The array is allocated once and filled by position with type
                                // numbers.
                                if (LastModuleTypeToAttachmentPointMappings == null)
                                    LastModuleTypeToAttachmentPointMappings = new ForegroundObjectType[UnitData.Immutable.ShipAttachmentPoints.Length];
                                for (int i = 0; i < splat.Length; i++)
                                    LastModuleTypeToAttachmentPointMappings[i] = (ForegroundObjectType)Convert.ToInt32(splat[i]);
                            }
                            break;

                        case 44:
                            Unloading = true;
                            break;

                        case 45:
                            LastTransportUnloadGameSecond = Convert.ToInt32(theRest);
                            break;

                        case 46:
                            OnlyForDuringLoadingData.LoadedGuardingIsObjectCoordinator = true;
                            break;

                        case 47:
                            SubroutineType = (AISubroutineType)Convert.ToInt32(theRest);
                            break;

                        case 48:
                            // Missions are rebuilt from scratch, one per ':' part.
                            SubroutineMissions = new List<AISubroutineMissionDescription>();
                            splat = theRest.Split(':');
                            foreach (string perPoint in splat)
                            {
                                SubroutineMissions.Add(new AISubroutineMissionDescription(perPoint));
                            }
                            break;

                        case 49:
                            SubroutineMaturityExperiencePoints = Convert.ToInt32(theRest);
                            break;

                        case 50:
                            splat = theRest.Split(':');
                            // Empty parts, such as those left by a trailing ':', are skipped.
                            BarracksContainedUnits = new List<ForegroundObjectType>();
                            foreach (string perBit in splat)
                            {
                                if (perBit == "")
                                    continue;
                                var type = (ForegroundObjectType)Convert.ToInt32(perBit);
                                BarracksContainedUnits.Add(type);
                            }
                            break;

                        case 51:
                            LastDamagedByMineGameSecond = Convert.ToInt32(theRest);
                            break;

                        case 52:
                            {
                                splat = theRest.Split(':');
                                TransportUnloadQueue = new List<TransportUnloadQueueItem>();
                                foreach ( string perBit in splat )
                                {
                                    if (perBit == "")
                                        continue;
                                    // Each part is 'type,count', so '12,3' queues three units of
                                    // type 12.
                                    string[] splat2 = perBit.Split(',');
                                    var type = (ForegroundObjectType)Convert.ToInt32(splat2[0]);
                                    var count = Convert.ToInt32(splat2[1]);
                                    TransportUnloadQueue.Add(new TransportUnloadQueueItem(type, count));
                                }
                                break;
                            }

                        case 53:
                            OnlyForDuringLoadingData.LoadedTargetOfGalaxyWideChaseFGObjectNumber = Convert.ToInt32(theRest);
                            break;

                        case 54:
                            AbilityRechargeSeconds = Convert.ToInt32(theRest);
                            break;

                        case 55:
                            LastDamagedGameSecond = Convert.ToInt32(theRest);
                            break;

                        case 56:
                            ArmorDamage = Convert.ToInt32(theRest);
                            break;

                        case 57:
                            IsAutoExploring = true;
                            break;

                        case 58:
                            IsDestinationLockedInForAttackRun = true;
                            break;

                        case 59:
                            // Codes 59 to 61 size their arrays to the current player count. Extra
                            // saved values are ignored and missing ones stay 0, so '10:20' with
                            // four players gives [10, 20, 0, 0].
                            PlayerReclamationAmounts = new int[Game.Instance.players.Length];
                            splat = theRest.Split(':');
                            for (int i = 0; i < splat.Length && i < PlayerReclamationAmounts.Length; i++)
                                PlayerReclamationAmounts[i] = Convert.ToInt32(splat[i]);
                            break;
                        case 60:
                            PlayerReprocessingAmounts = new int[Game.Instance.players.Length];
                            splat = theRest.Split(':');
                            for (int i = 0; i < splat.Length && i < PlayerReprocessingAmounts.Length; i++)
                                PlayerReprocessingAmounts[i] = Convert.ToInt32(splat[i]);
                            break;
                        case 61:
                            PlayerOverloadingAmounts = new int[Game.Instance.players.Length];
                            splat = theRest.Split(':');
                            for (int i = 0; i < splat.Length && i < PlayerOverloadingAmounts.Length; i++)
                                PlayerOverloadingAmounts[i] = Convert.ToInt32(splat[i]);
                            break;

                        case 62:
                            BeenFreeThreatSinceGameSecond = Convert.ToInt32(theRest);
                            break;

                        case 63:
                            CarrierOnly_PartialDamageDone = Convert.ToInt32(theRest);
                            break;

                        case 64:
                            // The whole flag set is cast from one integer.
                            Flags = (ForegroundObjectFlags)Convert.ToInt32(theRest);
                            break;

                        // Any code not listed fails the load.
                        default:
                            throw new Exception("Unknown prefix '" + variable + "'");
                    }
                }
                catch (Exception e)
                {
                    // The rethrown message carries the segment, its payload and the inner
                    // exception, and loading stops at the first bad segment.
                    throw new Exception(thisString + "\n" + theRest + "\n" + e.ToString());
                }
            }//end of for loop

            // Objects with no move speed are marked settled, though AI-owned ones may be unsettled
            // again below.
            if (UnitData.MoveSpeed <= 0)
                IsSettledAtLocation = true;

            // Forcefield and exo-shield types start with the field on, unless they are still
            // self-building or suppressed by their cloak.
            if ((UnitData.Immutable.CreatesForceField || UnitData.Immutable.ExoShieldShipType != ShipType.None) &&
                !IsSelfBuilding && !GetEffectiveIsForcefieldSuppressedByCloak())
                SetIsForceFieldOn(true);

            //LOAD-TIME PLANETARY UPGRADES
            if (OnlyForDuringLoadingData.LoadedPlanet != null)
            {
                // An AI home command station or a home orbital command station marks its planet as
                // this player's home and as originally a home planet.
                if (UnitData.Immutable.IsAIHomeCommandStation || (UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome))
                {
                    OnlyForDuringLoadingData.LoadedPlanet.PlayerHomePlanet = UnitData.PlayerNumber;
                    OnlyForDuringLoadingData.LoadedPlanet.WasOriginallyHomePlanet = true;
                }
            }

            // AI-owned objects are unsettled after loading unless their type forbids moving on
            // load, which overrides both the saved 23 flag and the immobile rule above.
            if ( UnitData.Player.Type == PlayerType.AI && 
                !UnitData.Immutable.AbsolutelyShouldNotMoveOnLoad )
                IsSettledAtLocation = false;


            return true;
        }
    }
