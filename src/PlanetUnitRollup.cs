/*
 * Keeps one team's view of the ships at a planet as many pre-sorted lists, so threat and targeting
 * code can read ready-made subsets instead of scanning every ship. Membership changes go through
 * AddShip and RemoveShip. Each records the unit's FGObjectNumber so a unit is held at most once,
 * decides whether the unit counts as ally or enemy for this team, and hands it to
 * AddAsAlly/AddAsEnemy or their removal twins, which test the same flags to pick lists. Getter
 * methods return the stored lists themselves or counts read from the per-type table. Recalculate,
 * RecalculateEnemyGravityRedundancy and the trim and clear methods work on lists already built.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// This class is used to provide extremely fast access to aggregated information about
/// a set of ships, mostly planetary roamers. The idea is to avoid iterating ships in performance
/// critical code wherever possible, so Planets keep one rollup per base team number, making it so that
/// Planet centric threat calculation code can reuse each others work.
/// </summary>
public class PlanetUnitRollup {

    /// <summary>
    /// Set by the constructor from the team number. It swaps how minor-faction stances are sided,
    /// makes every non-skipped enemy count as auto-targetable and targetable for this team, and
    /// stops the human-only allied lists from being filled.
    /// </summary>
    public bool IsAITeam = false;
    public bool PlanetHasSupply = false;
    /// <summary>
    /// ALL ENEMY DATA BELOW HERE MUST BE RECALCULATED DURING SYNCH!
    /// </summary>
    public FInt AIAlliedStrength = Mat.Zero;
    /// <summary>
    /// ALL ENEMY DATA BELOW HERE MUST BE RECALCULATED DURING SYNCH!
    /// </summary>
    public FInt AIAlliedStrength2X = Mat.Zero;
    /// <summary>
    /// ALL ENEMY DATA BELOW HERE MUST BE RECALCULATED DURING SYNCH!
    /// </summary>    
    public FInt AIEnemyHumanStrength = Mat.Zero;
    /// <summary>
    /// Contains every unit allied to this rollup's team, at this rollup's planet.
    /// MUST CONTAIN ALL SHIPS FROM THE OTHER SETS BELOW!
    /// This is determined during synchronization and NEVER before then.
    /// </summary>    
    public List<ForegroundObject> AlliedUnits = new List<ForegroundObject>();
    /// <summary>
    /// Allied units that were self-building when added. Membership here also tells RemoveAsAlly
    /// whether the unit entered the capability lists, because AddAsAlly fills those only for units
    /// that are not self-building.
    /// </summary>
    public List<ForegroundObject> AlliedSelfBuildingUnits = new List<ForegroundObject>();
    /// <summary>
    /// Contains all friendly units at this rollup's planet which have a non-zero
    /// attack strength. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedMilitary = new List<ForegroundObject>();
    /// <summary>
    /// Subset of AlliedMilitary whose MoveSpeed was above zero when the unit was added.
    /// </summary>
    public List<ForegroundObject> AlliedMobileMilitary = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with any Base Armor.
    /// </summary>
    public List<ForegroundObject> AlliedArmored = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied MobileRallyPost and RedirectorRallyPost ships which are not self-building.
    /// </summary>    
    public List<ForegroundObject> AlliedRallyPosts = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with IsRegenerator = true which are not self-building.
    /// </summary>  
    public List<ForegroundObject> AlliedRegenerators = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies flagged IsPlanetaryArmorBooster.
    /// </summary>
    public List<ForegroundObject> AlliedPlanetArmorBoosters = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies of type InterplanetaryMunitionsBooster.
    /// </summary>
    public List<ForegroundObject> AlliedInterPlanetMunitions = new List<ForegroundObject>();
    /// <summary>
    /// This only contains non self-building warp detectors
    /// </summary>
    public List<ForegroundObject> AlliedWarpDetectors = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies with advanced warp detection. Each of them is also added to
    /// AlliedWarpDetectors, which accepts either kind of detection.
    /// </summary>
    public List<ForegroundObject> AlliedAdvancedWarpDetectors = new List<ForegroundObject>();
    /// <summary>
    /// Filled only for non-AI teams: allies with transport capacity that do not swallow enemy
    /// ships.
    /// </summary>
    public List<ForegroundObject> HumanAlliedTransports = new List<ForegroundObject>();
    /// <summary>
    /// Filled only for non-AI teams, from two sources. One is allied transports that do not swallow
    /// enemies. The other is enemy units with transport capacity that do swallow enemy ships.
    /// </summary>
    public List<ForegroundObject> HumanPossiblyContainedInTransports = new List<ForegroundObject>();
    /// <summary>
    /// Holds allies and enemies alike: every unit not skipped from enemy checking that is ever
    /// auto-targetable or owned by a non-AI player. Both getters return it for death explosions
    /// that hurt friends and for minor-faction death explosions.
    /// </summary>
    public List<ForegroundObject> AllAutoUnits = new List<ForegroundObject>();
    /// <summary>
    /// Like AllAutoUnits, but minor-faction units whose stance is EnemyToAll or AllyToAll when
    /// added are left out. Both getters return it to EnemyToAll minor-faction units outside death
    /// explosions.
    /// </summary>
    private List<ForegroundObject> AllNonNeutralAutoUnits = new List<ForegroundObject>();
    /// <summary>
    /// Nothing in this class adds to this list, so AllyToAll minor-faction units get an empty
    /// target set from both getters.
    /// </summary>
    private List<ForegroundObject> EmptyList = new List<ForegroundObject>();
    /// <summary>
    /// Enemies that are ever auto-targetable. For the AI team, or while a unit relative chart is
    /// being exported, every non-skipped enemy is included.
    /// </summary>
    private List<ForegroundObject> EnemyAutoUnits = new List<ForegroundObject>();
    /// <summary>
    /// Same rule as EnemyAutoUnits, but it tests ever-targetable instead of ever-auto-targetable.
    /// GetEnemyAutoUnitsForObject returns it for death explosions that do not hurt friends.
    /// </summary>
    public List<ForegroundObject> EnemyTargetableUnits = new List<ForegroundObject>();
    /// <summary>
    /// Enemies flagged IsGuardedUnit.
    /// </summary>
    public List<ForegroundObject> EnemyGuardedUnits = new List<ForegroundObject>();
    /// <summary>
    /// Every enemy not skipped from enemy checking. This is the base set from which the other
    /// side-specific enemy lists are drawn.
    /// </summary>
    public List<ForegroundObject> EnemyUnits = new List<ForegroundObject>();
    /// <summary>
    /// Enemies owned by a non-AI player whose ActionStatus is Normal, so minor factions and units
    /// in other statuses are left out.
    /// </summary>
    public List<ForegroundObject> EnemyHumanUnits = new List<ForegroundObject>();
    /// <summary>
    /// Subset of EnemyHumanUnits with AttackPower above zero.
    /// </summary>
    public List<ForegroundObject> EnemyHumanMilitaryUnits = new List<ForegroundObject>();
    /// <summary>
    /// Subset of EnemyHumanUnits whose HackerType is not NoHacker.
    /// </summary>
    public List<ForegroundObject> EnemyHumanSaboteurs = new List<ForegroundObject>();
    /// <summary>
    /// Enemies flagged IsDangerousShip.
    /// </summary>
    public List<ForegroundObject> EnemyDangerousUnits = new List<ForegroundObject>();
    /// <summary>
    /// Enemy mines. This list is filled even for units skipped from enemy checking.
    /// </summary>
    public List<ForegroundObject> EnemyMines = new List<ForegroundObject>();
    /// <summary>
    /// Enemy mines and remains together. Like EnemyMines, it ignores the skip flag.
    /// </summary>
    public List<ForegroundObject> EnemyRemainsAndMines = new List<ForegroundObject>();
    /// <summary>
    /// Enemies with a gravitational beam range above zero, self-building or not.
    /// RecalculateEnemyGravityRedundancy works over this list.
    /// </summary>
    public List<ForegroundObject> EnemyGravitations = new List<ForegroundObject>();
    /// <summary>
    /// Enemies with cloaking, self-building or not.
    /// </summary>
    public List<ForegroundObject> EnemyCloaking = new List<ForegroundObject>();
    /// <summary>
    /// Enemies that use teleportation.
    /// </summary>
    public List<ForegroundObject> EnemyTeleporting = new List<ForegroundObject>();
    /// <summary>
    /// Starships that count as scouts for listings are left out of this list.
    /// </summary>
    public List<ForegroundObject> EnemyStarships = new List<ForegroundObject>();
    /// <summary>
    /// Enemies whose ShipType is Guardian.
    /// </summary>
    public List<ForegroundObject> EnemyGuardians = new List<ForegroundObject>();
    /// <summary>
    /// Enemies flagged IsMajorWeapon.
    /// </summary>
    public List<ForegroundObject> EnemyMajorWeapons = new List<ForegroundObject>();
    /// <summary>
    /// Enemies flagged InterferesWithSupply.
    /// </summary>
    public List<ForegroundObject> EnemySupplyInterferers = new List<ForegroundObject>();
    /// <summary>
    /// Allies with cloaking, whether self-building or not.
    /// </summary>
    public List<ForegroundObject> AlliedCloaking = new List<ForegroundObject>();
    /// <summary>
    /// Allies whose ActionStatus is not MinorFaction. It omits minor-faction units that count as
    /// allies because of their stance.
    /// </summary>
    public List<ForegroundObject> AlliedNonMinorFaction = new List<ForegroundObject>();
    /// <summary>
    /// Enemies with MoveSpeed above zero when added.
    /// </summary>
    public List<ForegroundObject> EnemyMobile = new List<ForegroundObject>();
    /// <summary>
    /// Enemies with AttackPower above zero when added, mines included.
    /// </summary>
    public List<ForegroundObject> EnemyMilitary = new List<ForegroundObject>();
    /// <summary>
    /// EnemyMilitary minus mines. GetHasAnyEnemiesThatShouldProvokeAutoBuilding scans this list.
    /// </summary>
    public List<ForegroundObject> EnemyMilitaryNonMines = new List<ForegroundObject>();
    /// <summary>
    /// EnemyMilitary units that are ever auto-targetable by their own flag. Unlike EnemyAutoUnits,
    /// there is no AI-team widening here.
    /// </summary>
    public List<ForegroundObject> EnemyAutoMilitary = new List<ForegroundObject>();
    /// <summary>
    /// Contains all enemy ships which create a strong forcefield at this rollup's planet
    /// </summary>
    public List<ForegroundObject> EnemyStrongForceFields = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with CreatesForceField = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedForceFields = new List<ForegroundObject>();

    /// <summary>
    /// Contains all allied ships with FiresCounterMissiles = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedCounterMissiles = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with FiresCounterDarkMatterFlares = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedCounterNegativeEnergy = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with FiresCounterSniperFlares = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedCounterSniper = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with ReducesLazers = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedLaserReducers = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with AttractsAllIncomingShots = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedCounterAll = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with AttractsAllIncomingMissiles = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedDecoyMissiles = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with AttractsAllIncomingLasers = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedDecoyLasers = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships of type PlanetaryCloaker. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedPlanetaryCloakers = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with UsesAISubroutineLogic = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedHybridHives = new List<ForegroundObject>();
    /// <summary>
    /// Contains all allied ships with IsFiniteCounterPlatform = true. This determined during synchronization and NEVER before then.
    /// </summary>
    public List<ForegroundObject> AlliedFiniteCounters = new List<ForegroundObject>();

    /// <summary>
    /// Enemies whose AIReinforceBonus is above zero.
    /// </summary>
    public List<ForegroundObject> EnemyReinforcementMultipliers = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies of type PlanetaryCloaker.
    /// </summary>
    public List<ForegroundObject> EnemyPlanetaryCloakers = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies whose attrition damage per second is above zero.
    /// </summary>
    public List<ForegroundObject> EnemyAttritionEmitters = new List<ForegroundObject>();
    public List<ForegroundObject> EnemyRadarJammers = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies flagged IsOldStylePlanetaryArmorInhibitor.
    /// </summary>
    public List<ForegroundObject> EnemyOldStylePlanetArmorInhibitors = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies flagged IsNewStylePlanetaryArmorInhibitor.
    /// </summary>
    public List<ForegroundObject> EnemyNewStylePlanetArmorInhibitors = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies of the black hole machine types, the AIBeachhead tiers or
    /// AICoreDualReactorGuardPost, all grouped under one list.
    /// </summary>
    public List<ForegroundObject> EnemyBlackHoleMachines = new List<ForegroundObject>();
    public List<ForegroundObject> EnemyTeleportPreventers = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies carrying this speed-reduction flag. The three reduction lists are
    /// filled independently, so one unit can appear in several of them.
    /// </summary>
    public List<ForegroundObject> ReducesEnemySpeedByEighteenPointSevenFivePercent = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies carrying this speed-reduction flag.
    /// </summary>
    public List<ForegroundObject> ReducesEnemySpeedByThirtySevenPointFivePercent = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies carrying this speed-reduction flag.
    /// </summary>
    public List<ForegroundObject> ReducesEnemySpeedByFiftyPercent = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies with this ally speed-increase flag.
    /// </summary>
    public List<ForegroundObject> IncreasesAllySpeedByOneHundredPercent = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies with this ally speed-increase flag.
    /// </summary>
    public List<ForegroundObject> IncreasesAllySpeedByTwoHundredPercent = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building enemies flagged AngersAICommandStations.
    /// </summary>
    public List<ForegroundObject> EnemyAICommandStationAngerers = new List<ForegroundObject>();
    /// <summary>
    /// Enemies whose ShipType is Marauder, whether or not they are self-building.
    /// </summary>
    public List<ForegroundObject> EnemyMarauders = new List<ForegroundObject>();
    /// <summary>
    /// Allies on AI and non-AI teams that have MoveSpeed above zero and do not use teleportation.
    /// Enemies are never added to it.
    /// </summary>
    public List<ForegroundObject> MobileNonTeleportingUnits = new List<ForegroundObject>();
    /// <summary>
    /// This type is not sticky. It should always count only by type only, never by speed.
    /// </summary>
    public List<ForegroundObject> HumanAlliedUnofficialMobileMilitary = new List<ForegroundObject>();
    /// <summary>
    /// This type is not sticky. It should always count only by type only, never by speed.
    /// </summary>
    public List<ForegroundObject> EnemyExtendedMobileMilitary = new List<ForegroundObject>();
    /// <summary>
    /// Non-AI teams only: allies that are not blind and not minor faction.
    /// </summary>
    public List<ForegroundObject> HumanAlliedNonBlind = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies of type MobileRepairStation, or of any of the fortress types listed
    /// in AddAsAlly.
    /// </summary>
    public List<ForegroundObject> AlliedRepairStations = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies of type NeinzulRegenerationChamber, or of any AIGuardianCarrier
    /// tier.
    /// </summary>
    public List<ForegroundObject> AlliedNeinzulRegenerators = new List<ForegroundObject>();
    /// <summary>
    /// Non-self-building allies of the AIGuardianCarrier tiers only. Each of them is also in
    /// AlliedNeinzulRegenerators.
    /// </summary>
    public List<ForegroundObject> AlliedAnyTypeRegenerators = new List<ForegroundObject>();
    /// <summary>
    /// Non-AI teams only: allies flagged IsScout.
    /// </summary>
    public List<ForegroundObject> HumanAlliedScouts = new List<ForegroundObject>();
    /// <summary>
    /// Subset of HumanAlliedScouts with MoveSpeed above zero when added.
    /// </summary>
    public List<ForegroundObject> HumanAlliedMobileScouts = new List<ForegroundObject>();
    /// <summary>
    /// Non-AI teams only: allies flagged IsStarship.
    /// </summary>
    public List<ForegroundObject> HumanAlliedStarships = new List<ForegroundObject>();
    /// <summary>
    /// Non-AI teams only: allies of type StarshipConstructor.
    /// </summary>
    public List<ForegroundObject> HumanAlliedStarshipConstructors = new List<ForegroundObject>();
    /// <summary>
    /// Non-AI teams only: allies that have at least one buy category and also a build queue.
    /// </summary>
    public List<ForegroundObject> HumanAlliedConstructors = new List<ForegroundObject>();
    /// <summary>
    /// This type contains all counter shooters (at the same time that it does not contain any shield refreshers).
    /// </summary>
    public List<ForegroundObject> HumanRenderAlliedCounterShooters = new List<ForegroundObject>();
    /// <summary>
    /// This type contains all shield refreshers at the same time that it does not contain any counter shooters.
    /// </summary>
    public List<ForegroundObject> HumanRenderAlliedAllForceFields = new List<ForegroundObject>();
    /// <summary>
    /// Sum of SpeedBoostCount over the qualifying entries of AlliedSpeedBoosters. Recalculate
    /// rebuilds it from zero on each call; see there for which boosters count.
    /// </summary>
    public int AlliedSpeedBoostCount = 0;
    /// <summary>
    /// Non-self-building allies with SpeedBoostCount above zero. Recalculate sums these into
    /// AlliedSpeedBoostCount.
    /// </summary>
    public List<ForegroundObject> AlliedSpeedBoosters = new List<ForegroundObject>();
    /// <summary>
    /// Every unit flagged IsSelfAttritionPreventer, ally or enemy. AddShip and RemoveShip add and
    /// remove these whatever the unit's side.
    /// </summary>
    public List<ForegroundObject> AllSelfAttritionPreventingShips = new List<ForegroundObject>();
    /// <summary>
    /// Team this rollup serves, -1 until the constructor sets it. Team 1 is the only value treated
    /// as the AI team. Team 0 gets the stricter test in
    /// GetHasAnyEnemiesThatShouldProvokeAutoBuilding.
    /// </summary>
    public int BasicTeamNumber=-1;
    /// <summary>
    /// Keys are the FGObjectNumber values of the units currently held, and only the keys matter.
    /// AddShip ignores a number already present and RemoveShip ignores one that is absent, so
    /// repeated calls neither double-add nor double-remove.
    /// </summary>
    public Dictionary<int,bool> ContainedFGObjectNumbers = new Dictionary<int,bool>();
    /// <summary>
    /// Indexed by (int)ForegroundObjectType, so every type value must be below ForegroundObjectType.Length. Slots stay
    /// null until the first ally of that type is added.
    /// </summary>
    public List<ForegroundObject>[] AlliedShipsByType = new List<ForegroundObject>[(int)ForegroundObjectType.Length];
    /// <summary>
    /// Sixteen countdowns. Recalculate lowers each positive entry by one per call, except slot 8,
    /// which only counts down on the first simulation cycle of each game second. For example, a
    /// slot at 3 reaches 0 after three qualifying calls and then stays at 0.
    /// </summary>
    public int[] CurrentAreaOfEffectPlanetDelay = new int[16];
    public long TotalAmountOfFeedbackAmplificationToReceive = 0;
    /// <summary>
    /// Recalculate resets this to zero once AlliedUnits is empty.
    /// </summary>
    public int LostAlliedUnits = 0;
    /// <summary>
    /// Game turn on which RecalculateEnemyGravityRedundancy last ran its scan. Further calls in the
    /// same or an earlier turn return at once.
    /// </summary>
    public int EnemyGravityRedundancyLastCheckTurn = 0;
    public bool WorkingWasReinforced = false;
    /// <summary>
    /// Planet this rollup belongs to. RecalculateEnemyGravityRedundancy reads the planet's AI
    /// gravity jammer list, and ClearAllReferencesToTheHeap sets this field to null.
    /// </summary>
    public Planet Planet;
    /// <summary>
    /// Stores the team and planet, then derives IsAITeam once. Changing BasicTeamNumber later
    /// leaves IsAITeam at its old value.
    /// </summary>
    public PlanetUnitRollup(int BasicTeamNumber, Planet Planet)
    {
        this.BasicTeamNumber = BasicTeamNumber;
        this.Planet = Planet;
        IsAITeam = this.BasicTeamNumber == 1;
    }
    /// <summary>
    /// Adds a unit once, routing it first to the ally or enemy lists and then to the lists that
    /// hold both sides. Null input is ignored, and so is any unit whose FGObjectNumber is already
    /// recorded. Lists are chosen from the unit's flags and stats at this moment, so RemoveShip
    /// must see the same values later to take the unit back out of the same lists.
    /// </summary>
    public void AddShip(ForegroundObject unit)
    {
        if (unit == null)
            return;
        if (ContainedFGObjectNumbers.ContainsKey(unit.FGObjectNumber))
            return;
        // The number is recorded before routing. A minor faction whose stance matches no case
        // below is therefore still marked as held, even though it lands in neither side's lists.
        ContainedFGObjectNumbers[unit.FGObjectNumber] = true;
        // Minor factions are sided by stance, not by owner. PlayerAlly counts as an ally for
        // non-AI teams and an enemy for the AI team, and AIAlly is the reverse. EnemyToAll is
        // always an enemy, and AllyToAll is always an ally.
        if (unit.ActionStatus == ActionStatus.MinorFaction)
        {
            switch(unit.UnitData.Immutable.MinorFactionStance)
            {
                case MinorFactionStance.PlayerAlly:
                    if(IsAITeam)
                        AddAsEnemy(unit);
                    else
                        AddAsAlly(unit);
                    break;
                case MinorFactionStance.EnemyToAll:
                        AddAsEnemy(unit);
                    break;
                case MinorFactionStance.AIAlly:
                    if(IsAITeam)
                        AddAsAlly(unit);
                    else
                        AddAsEnemy(unit);
                    break;
				case MinorFactionStance.AllyToAll:
                        AddAsAlly(unit);
                    break;
            }


        }
        else
        {
            // Other units are sided by team: the owner's player number is mapped to a team and
            // compared with this rollup's team. For example, a unit whose player maps to team 1 is
            // an ally in the team 1 rollup and an enemy in every other rollup.
            if (Player.PlayerToTeam(unit.UnitData.PlayerNumber, true) == BasicTeamNumber)
                AddAsAlly(unit);
            else
                AddAsEnemy(unit);
        }

        // The lists below hold both allies and enemies, so they are filled after the side-specific
        // routing. Units skipped from enemy checking stay out of them.
        if (!unit.UnitData.Immutable.IsSkippedFromEnemyUnitChecking)
        {
            // A unit qualifies if it is ever auto-targetable or belongs to any non-AI player. AI
            // units that are never auto-targetable are left out.
            if(unit.UnitData.Immutable.GetIsEverAutoTargetable() || unit.UnitData.Player.Type != PlayerType.AI)
                AllAutoUnits.Add(unit);
            // Minor factions with stance EnemyToAll or AllyToAll are kept out of the non-neutral
            // set. Every other unit goes through the same targetability test as above.
            if((unit.ActionStatus != ActionStatus.MinorFaction)
                || (unit.UnitData.Immutable.MinorFactionStance != MinorFactionStance.EnemyToAll && unit.UnitData.Immutable.MinorFactionStance != MinorFactionStance.AllyToAll))
            {
                if (unit.UnitData.Immutable.GetIsEverAutoTargetable() || unit.UnitData.Player.Type != PlayerType.AI)
                    AllNonNeutralAutoUnits.Add(unit);
            }
        }
        // Self-attrition preventers are tracked whatever their side, so
        // GetNumberOfSelfAttritionPreventersOfType can count both sides together.
        if (unit.UnitData.Immutable.IsSelfAttritionPreventer)
        {
            AllSelfAttritionPreventingShips.Add(unit);
        }
    }
    /// <summary>
    /// Places an allied unit in every allied list whose test it passes. The tests read live stats
    /// (AttackPower, MoveSpeed, ArmorRating) as well as immutable type data. The human-only lists
    /// are filled only when this is not the AI team, and the capability lists only when the unit is
    /// not self-building.
    /// </summary>
    private void AddAsAlly(ForegroundObject unit)
    {
        AlliedUnits.Add(unit);
        // The per-type slot is created on first use. The GetNumberOf methods therefore treat a
        // null slot as zero ships of that type.
        if (AlliedShipsByType[(int)unit.UnitData.Immutable.Type] == null)
            AlliedShipsByType[(int)unit.UnitData.Immutable.Type] = new List<ForegroundObject>();
        AlliedShipsByType[(int)unit.UnitData.Immutable.Type].Add(unit);
        // Minor-faction allies still join AlliedUnits and the per-type table, but not this list.
        if (unit.ActionStatus != ActionStatus.MinorFaction)
            AlliedNonMinorFaction.Add(unit);
        // Military means AttackPower above zero. For example, a unit with AttackPower 0 and
        // MoveSpeed 5 enters neither AlliedMilitary nor AlliedMobileMilitary. It still enters
        // MobileNonTeleportingUnits if it does not teleport.
        if (unit.UnitData.AttackPower > 0)
        {
            AlliedMilitary.Add(unit);
            if(unit.UnitData.MoveSpeed > 0)
                AlliedMobileMilitary.Add(unit);
        }
        if (unit.UnitData.ArmorRating > 0)
            AlliedArmored.Add(unit);
        if (unit.UnitData.Immutable.HasCloaking)
            AlliedCloaking.Add(unit);
        if (unit.UnitData.MoveSpeed > 0 && !unit.UnitData.Immutable.UsesTeleportation)
            MobileNonTeleportingUnits.Add(unit);
        if (!IsAITeam)
        {
            // Counter shooters and force fields are split for rendering. A force-field creator
            // goes only to the force-field list, even if it also has a counter-shooter radius, so
            // no unit appears in both.
            if (unit.UnitData.Immutable.CounterShooterRadius > 0 && !unit.UnitData.Immutable.CreatesForceField)
                HumanRenderAlliedCounterShooters.Add(unit);
            if (unit.UnitData.Immutable.CreatesForceField)
                HumanRenderAlliedAllForceFields.Add(unit);
            if (unit.UnitData.Immutable.IsUnofficialMobileMilitary)
                HumanAlliedUnofficialMobileMilitary.Add(unit);
            if (!unit.UnitData.Immutable.IsBlind && unit.ActionStatus != ActionStatus.MinorFaction)
                HumanAlliedNonBlind.Add(unit);
            if (unit.UnitData.Immutable.IsStarship)
                HumanAlliedStarships.Add(unit);
			// Transports that swallow enemy ships are excluded here. AddAsEnemy instead puts enemy
			// swallowers into HumanPossiblyContainedInTransports.
			if(unit.UnitData.Immutable.TransportCapacity > 0 && !unit.UnitData.Immutable.SwallowsEnemyShips)
			{
				HumanAlliedTransports.Add(unit);
				HumanPossiblyContainedInTransports.Add(unit);
			}
            if (unit.UnitData.Immutable.Type == ForegroundObjectType.StarshipConstructor)
                HumanAlliedStarshipConstructors.Add(unit);
            // A constructor needs both a non-empty BuyCategories array and a build queue.
            if (unit.UnitData.Immutable.BuyCategories.Length != 0 && unit.UnitData.Immutable.HasBuildQueue)
                HumanAlliedConstructors.Add(unit);
            if (unit.UnitData.Immutable.IsScout)
            {
                HumanAlliedScouts.Add(unit);
                if (unit.UnitData.MoveSpeed > 0)
                    HumanAlliedMobileScouts.Add(unit);
            }
        }
        // While self-building, a unit is recorded in AlliedSelfBuildingUnits and in none of the
        // capability lists below. The Contains checks keep that list free of duplicates. A unit
        // added while not self-building is taken out of it if it is still listed.
        if (unit.IsSelfBuilding)
        {
            if(!AlliedSelfBuildingUnits.Contains(unit))
                AlliedSelfBuildingUnits.Add(unit);
        }
        else
        {
            if (AlliedSelfBuildingUnits.Contains(unit))
                AlliedSelfBuildingUnits.Remove(unit);
            if (unit.UnitData.Immutable.CreatesForceField)
                AlliedForceFields.Add(unit);
            if (unit.UnitData.Immutable.FiresCounterMissiles)
                AlliedCounterMissiles.Add(unit);
            if (unit.UnitData.Immutable.FiresCounterDarkMatterFlares)
                AlliedCounterNegativeEnergy.Add(unit);
            if (unit.UnitData.Immutable.FiresCounterSniperFlares)
                AlliedCounterSniper.Add(unit);
            if (unit.UnitData.Immutable.IsFiniteCounterPlatform)
                AlliedFiniteCounters.Add(unit);
            if (unit.UnitData.Immutable.ReducesLazers)
                AlliedLaserReducers.Add(unit);
            if (unit.UnitData.Immutable.AttractsAllIncomingShots)
                AlliedCounterAll.Add(unit);
            if (unit.UnitData.Immutable.AttractsAllIncomingMissiles)
                AlliedDecoyMissiles.Add(unit);
            if (unit.UnitData.Immutable.AttractsAllIncomingLasers)
                AlliedDecoyLasers.Add(unit);
            if (unit.UnitData.Immutable.SpeedBoostCount > 0)
                AlliedSpeedBoosters.Add(unit);
            if(unit.UnitData.Immutable.IsRegenerator)
                AlliedRegenerators.Add(unit);
            // Either kind of warp detection qualifies here, so every unit added to
            // AlliedAdvancedWarpDetectors is also added to this list.
            if (unit.UnitData.Immutable.HasWarpDetection || unit.UnitData.Immutable.HasAdvancedWarpDetection)
                AlliedWarpDetectors.Add(unit);
            if (unit.UnitData.Immutable.HasAdvancedWarpDetection)
                AlliedAdvancedWarpDetectors.Add(unit);
            if (unit.UnitData.Immutable.UsesAISubroutineLogic)
                AlliedHybridHives.Add(unit);
            if (unit.UnitData.Immutable.IncreasesAllySpeedByOneHundredPercent)
                IncreasesAllySpeedByOneHundredPercent.Add(unit);
            if (unit.UnitData.Immutable.IncreasesAllySpeedByTwoHundredPercent)
                IncreasesAllySpeedByTwoHundredPercent.Add(unit);
            if (unit.UnitData.Immutable.PreventsAllTeleportation)
                EnemyTeleportPreventers.Add(unit);
            if (unit.UnitData.Immutable.RadarJammerLevel == 1)
                EnemyRadarJammers.Add(unit);
            if (unit.UnitData.Immutable.IsPlanetaryArmorBooster)
                AlliedPlanetArmorBoosters.Add(unit);
            // Lists chosen by type. Both rally post types share one list. The fortress types count
            // as repair stations alongside the mobile repair station. Each AIGuardianCarrier tier
            // goes into both regenerator lists.
            switch (unit.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.PlanetaryCloaker:
                    AlliedPlanetaryCloakers.Add(unit);
                    break;
                case ForegroundObjectType.MobileRallyPost:
                case ForegroundObjectType.RedirectorRallyPost:
                    AlliedRallyPosts.Add(unit);
                    break;
                case ForegroundObjectType.InterplanetaryMunitionsBooster:
                    AlliedInterPlanetMunitions.Add(unit);
                    break;
                case ForegroundObjectType.MobileRepairStation:
                    AlliedRepairStations.Add(unit);
                    break;
                case ForegroundObjectType.Fortress:
                case  ForegroundObjectType.FortressII:
                case ForegroundObjectType.SuperFortress:
                case ForegroundObjectType.FlyingFortress:
                case ForegroundObjectType.AIFortressI:
                case ForegroundObjectType.AIFortressII:
                case ForegroundObjectType.AIFortressIII:
                case ForegroundObjectType.AISuperFortress:
                case ForegroundObjectType.ModularHumanFortress:
                case ForegroundObjectType.MiniFortress:
                    AlliedRepairStations.Add(unit);
                    break;
                case ForegroundObjectType.NeinzulRegenerationChamber:
                    AlliedNeinzulRegenerators.Add(unit);
                    break;
                case ForegroundObjectType.AIGuardianCarrier:
                case ForegroundObjectType.AIGuardianCarrierII:
                case ForegroundObjectType.AIGuardianCarrierIII:
                case ForegroundObjectType.AIGuardianCarrierIV:
                case ForegroundObjectType.AIGuardianCarrierV:
                    AlliedAnyTypeRegenerators.Add(unit);
                    AlliedNeinzulRegenerators.Add(unit);
                    break;
                    
            }
        }
    }
    /// <summary>
    /// Places an enemy unit in every enemy list whose test it passes. Units flagged
    /// IsSkippedFromEnemyUnitChecking enter only the mine and remains lists at the end. All other
    /// lists, including EnemyUnits, ignore them.
    /// </summary>
    private void AddAsEnemy(ForegroundObject unit)
    {
        if(!unit.UnitData.Immutable.IsSkippedFromEnemyUnitChecking)
        {
            EnemyUnits.Add(unit);
            // Human enemies are units with a non-AI owner and ActionStatus Normal. The military
            // and saboteur sublists are filled from that subset only.
            if (unit.UnitData.Player.Type != PlayerType.AI && unit.ActionStatus == ActionStatus.Normal)
            {
                EnemyHumanUnits.Add(unit);
                if (unit.UnitData.AttackPower > 0)
                    EnemyHumanMilitaryUnits.Add(unit);
                if (unit.UnitData.Immutable.HackerType != HackerType.NoHacker)
                    EnemyHumanSaboteurs.Add(unit);
            }
            if (unit.UnitData.Immutable.IsDangerousShip)
                EnemyDangerousUnits.Add(unit);
            // For the AI team, and while the unit relative chart is being exported, every
            // non-skipped enemy counts as auto-targetable, whatever its own flag says.
            if (unit.UnitData.Immutable.GetIsEverAutoTargetable() || IsAITeam || Game.Instance.IsExportingUnitRelativeChart)
            {
                EnemyAutoUnits.Add(unit);
            }   
            if (unit.UnitData.Immutable.GetIsEverTargetable() || IsAITeam || Game.Instance.IsExportingUnitRelativeChart)
                EnemyTargetableUnits.Add(unit);
            if (unit.UnitData.Immutable.IsGuardedUnit)
                EnemyGuardedUnits.Add(unit);
            if (unit.UnitData.MoveSpeed > 0)
                EnemyMobile.Add(unit);
            // EnemyAutoMilitary checks only the unit's own auto-targetable flag, without the
            // AI-team widening used for EnemyAutoUnits just above.
            if (unit.UnitData.AttackPower > 0)
            {
                EnemyMilitary.Add(unit);
                if (unit.UnitData.Immutable.ShipType != ShipType.Mine)
                    EnemyMilitaryNonMines.Add(unit);
                if (unit.UnitData.Immutable.GetIsEverAutoTargetable())
                    EnemyAutoMilitary.Add(unit);
            }
            if (unit.UnitData.Immutable.HasCloaking)
                EnemyCloaking.Add(unit);
            if (unit.UnitData.Immutable.UsesTeleportation)
                EnemyTeleporting.Add(unit);
            // Only strong force fields are listed. A force field flagged IsWeakForceField is left
            // out.
            if (unit.UnitData.Immutable.CreatesForceField && !unit.UnitData.Immutable.IsWeakForceField)
                EnemyStrongForceFields.Add(unit);
            if (unit.UnitData.Immutable.AIReinforceBonus > 0)
                EnemyReinforcementMultipliers.Add(unit);
            if (unit.UnitData.Immutable.IsExtendedMobileMilitary)
                EnemyExtendedMobileMilitary.Add(unit);
            if (unit.UnitData.Immutable.IsStarship && !unit.UnitData.Immutable.IsScoutForListings)
                EnemyStarships.Add(unit);
            if (unit.UnitData.Immutable.ShipType == ShipType.Guardian)
                EnemyGuardians.Add(unit);
            if (unit.UnitData.Immutable.IsMajorWeapon)
                EnemyMajorWeapons.Add(unit);
            if (unit.UnitData.Immutable.InterferesWithSupply)
                EnemySupplyInterferers.Add(unit);
            // The lists in this block take only enemies that are not self-building. The lists
            // above also take self-building enemies.
            if (!unit.IsSelfBuilding)
            {                
                if (unit.UnitData.Immutable.AttritionDamagePerSecond > 0)
                    EnemyAttritionEmitters.Add(unit);
                if (unit.UnitData.Immutable.RadarJammerLevel > 0)
                    EnemyRadarJammers.Add(unit);
                if (unit.UnitData.Immutable.IsOldStylePlanetaryArmorInhibitor)
                    EnemyOldStylePlanetArmorInhibitors.Add(unit);
                if (unit.UnitData.Immutable.IsNewStylePlanetaryArmorInhibitor)
                    EnemyNewStylePlanetArmorInhibitors.Add(unit);
                switch (unit.UnitData.Immutable.Type)
                {
                    case ForegroundObjectType.PlanetaryCloaker:
                        EnemyPlanetaryCloakers.Add(unit);
                        break;
                    case ForegroundObjectType.BlackHoleMachine:
                    case ForegroundObjectType.BlackHoleMachineNoAIP:
                    case ForegroundObjectType.AIBeachhead:
                    case ForegroundObjectType.AIBeachheadII:
                    case ForegroundObjectType.AIBeachheadIII:
                    case ForegroundObjectType.AIBeachheadIV:
                    case ForegroundObjectType.AIBeachheadV:
                    case ForegroundObjectType.AICoreDualReactorGuardPost:
                        EnemyBlackHoleMachines.Add(unit);
                        break;


                }
                if (unit.UnitData.Immutable.PreventsEnemyTeleportation || unit.UnitData.Immutable.PreventsAllTeleportation)
                    EnemyTeleportPreventers.Add(unit);
                if (unit.UnitData.Immutable.ReducesEnemySpeedByEighteenPointSevenFivePercent)
                    ReducesEnemySpeedByEighteenPointSevenFivePercent.Add(unit);
                if (unit.UnitData.Immutable.ReducesEnemySpeedByThirtySevenPointFivePercent)
                    ReducesEnemySpeedByThirtySevenPointFivePercent.Add(unit);
                if (unit.UnitData.Immutable.ReducesEnemySpeedByFiftyPercent)
                    ReducesEnemySpeedByFiftyPercent.Add(unit);
                if (unit.UnitData.Immutable.AngersAICommandStations)
                    EnemyAICommandStationAngerers.Add(unit);
            }
            // Marauders and gravitation units are listed whether or not they are self-building.
            switch (unit.UnitData.Immutable.ShipType)
            {
                case ShipType.Marauder:
                    EnemyMarauders.Add(unit);
                    break;
            }
            if (unit.UnitData.Immutable.GravitationalBeamRange > 0)
				EnemyGravitations.Add(unit);
            // For non-AI teams, enemy transports that swallow enemy ships share
            // HumanPossiblyContainedInTransports with allied transports that do not.
            if (!IsAITeam)
            {
				if (unit.UnitData.Immutable.TransportCapacity > 0 && unit.UnitData.Immutable.SwallowsEnemyShips)
				{
					HumanPossiblyContainedInTransports.Add(unit);
				}
			}
		}
        // This switch sits outside the skip test, so mines and remains are listed even when the
        // unit is skipped from enemy checking. A mine goes into both lists.
        switch(unit.UnitData.Immutable.ShipType)
        {
            case ShipType.Mine:
                EnemyMines.Add(unit);
                EnemyRemainsAndMines.Add(unit);
                break;
            case ShipType.Remains:
                EnemyRemainsAndMines.Add(unit);
                break;
            
        }
    }
    /// <summary>
    /// Reverses AddShip for a unit it holds. The FGObjectNumber record is dropped, the side is
    /// decided again by stance or team, and the matching removal method re-runs the add tests
    /// against the unit's current data. Null input and units not recorded are ignored. List.Remove
    /// returns false for a unit that is not in the list, so a test that matches a list the unit
    /// never joined does nothing.
    /// </summary>
    public void RemoveShip(ForegroundObject unit)
    {
        if(unit == null)
            return;
        if (!ContainedFGObjectNumbers.ContainsKey(unit.FGObjectNumber))
            return;
        // The record is removed first, so a second RemoveShip for the same unit stops at the check
        // above.
        ContainedFGObjectNumbers.Remove(unit.FGObjectNumber);
        // Sides are chosen exactly as in AddShip, so the unit is looked for in the side's lists it
        // was put into.
        if (unit.ActionStatus == ActionStatus.MinorFaction)
        {
            switch (unit.UnitData.Immutable.MinorFactionStance)
            {
                case MinorFactionStance.PlayerAlly:
                    if (IsAITeam)
                        RemoveAsEnemy(unit);
                    else
                        RemoveAsAlly(unit);
                    break;
                case MinorFactionStance.EnemyToAll:
                    RemoveAsEnemy(unit);
                    break;
                case MinorFactionStance.AIAlly:
                    if (IsAITeam)
                        RemoveAsAlly(unit);
                    else
                        RemoveAsEnemy(unit);
                    break;
				case MinorFactionStance.AllyToAll:
                    RemoveAsAlly(unit);
                    break;
            }

        }
        else
        {
            if (Player.PlayerToTeam(unit.UnitData.PlayerNumber, true) == BasicTeamNumber)
                RemoveAsAlly(unit);
            else
                RemoveAsEnemy(unit);
        }
        // The lists holding both sides are handled after the side-specific removal, in the same
        // order as AddShip.
        if (!unit.UnitData.Immutable.IsSkippedFromEnemyUnitChecking)
        {
            if (unit.UnitData.Immutable.GetIsEverAutoTargetable() || unit.UnitData.Player.Type != PlayerType.AI)
                AllAutoUnits.Remove(unit);
            if ((unit.ActionStatus != ActionStatus.MinorFaction)
                || (unit.UnitData.Immutable.MinorFactionStance != MinorFactionStance.EnemyToAll))
            {
                if (unit.UnitData.Immutable.GetIsEverAutoTargetable() || unit.UnitData.Player.Type != PlayerType.AI)
                    AllNonNeutralAutoUnits.Remove(unit);
            }
        }
        if (unit.UnitData.Immutable.IsSelfAttritionPreventer)
        {
            AllSelfAttritionPreventingShips.Remove(unit);
        }
    }
    /// <summary>
    /// Undoes AddAsAlly by running the same tests and removing the unit from each list it would
    /// have joined.
    /// </summary>
    private void RemoveAsAlly(ForegroundObject unit)
    {
        AlliedUnits.Remove(unit);
        // The per-type slot is created only when an ally of that type is first added. If Remove
        // raises here, the catch writes the type and the unit's current planet name to the Unity
        // log, and removal continues with the other lists.
        try
        {
        AlliedShipsByType[(int)unit.UnitData.Immutable.Type].Remove(unit);
            }
        catch
        {
            UnityEngine.Debug.Log(unit.UnitData.Immutable.Type + "," + unit.CurrentPlanet.Name);
        }
            if (unit.ActionStatus != ActionStatus.MinorFaction)
            AlliedNonMinorFaction.Remove(unit);
        // AttackPower, MoveSpeed and ArmorRating are read again here. Removal finds the unit in
        // these lists only if those stats still pass the tests they passed when the unit was
        // added.
        if (unit.UnitData.AttackPower > 0)
        {
            AlliedMilitary.Remove(unit);
            if (unit.UnitData.MoveSpeed > 0)
                AlliedMobileMilitary.Remove(unit);
        }
        if (unit.UnitData.ArmorRating > 0)
            AlliedArmored.Remove(unit);
        if (unit.UnitData.Immutable.HasCloaking)
            AlliedCloaking.Remove(unit);
        if (unit.UnitData.MoveSpeed > 0 && !unit.UnitData.Immutable.UsesTeleportation)
            MobileNonTeleportingUnits.Remove(unit);
        if (!IsAITeam)
        {
            if (unit.UnitData.Immutable.CounterShooterRadius > 0 && !unit.UnitData.Immutable.CreatesForceField)
                HumanRenderAlliedCounterShooters.Remove(unit);
            if (unit.UnitData.Immutable.CreatesForceField)
                HumanRenderAlliedAllForceFields.Remove(unit);
            if (unit.UnitData.Immutable.IsUnofficialMobileMilitary)
                HumanAlliedUnofficialMobileMilitary.Remove(unit);
            if (!unit.UnitData.Immutable.IsBlind && unit.ActionStatus != ActionStatus.MinorFaction)
                HumanAlliedNonBlind.Remove(unit);
            if (unit.UnitData.Immutable.IsStarship)
                HumanAlliedStarships.Remove(unit);
			if(unit.UnitData.Immutable.TransportCapacity > 0 && !unit.UnitData.Immutable.SwallowsEnemyShips)
			{
				HumanAlliedTransports.Remove(unit);
				HumanPossiblyContainedInTransports.Remove(unit);
			}
            if (unit.UnitData.Immutable.Type == ForegroundObjectType.StarshipConstructor)
                HumanAlliedStarshipConstructors.Remove(unit);
            if (unit.UnitData.Immutable.BuyCategories.Length != 0 && unit.UnitData.Immutable.HasBuildQueue)
                HumanAlliedConstructors.Remove(unit);
            if (unit.UnitData.Immutable.IsScout)
            {
                HumanAlliedScouts.Remove(unit);
                if (unit.UnitData.MoveSpeed > 0)
                    HumanAlliedMobileScouts.Remove(unit);
            }
        }
        // Membership in AlliedSelfBuildingUnits decides the branch here, not the unit's present
        // IsSelfBuilding flag. A unit added while self-building never entered the capability
        // lists, so only its self-building entry is removed.
        if (AlliedSelfBuildingUnits.Contains(unit))
        {
            AlliedSelfBuildingUnits.Remove(unit);
        }
        else
        {
            if (unit.UnitData.Immutable.CreatesForceField)
                AlliedForceFields.Remove(unit);
            if (unit.UnitData.Immutable.FiresCounterMissiles)
                AlliedCounterMissiles.Remove(unit);
            if (unit.UnitData.Immutable.FiresCounterDarkMatterFlares)
                AlliedCounterNegativeEnergy.Remove(unit);
            if (unit.UnitData.Immutable.FiresCounterSniperFlares)
                AlliedCounterSniper.Remove(unit);
            if (unit.UnitData.Immutable.IsFiniteCounterPlatform)
                AlliedFiniteCounters.Remove(unit);
            if (unit.UnitData.Immutable.ReducesLazers)
                AlliedLaserReducers.Remove(unit);
            if (unit.UnitData.Immutable.AttractsAllIncomingShots)
                AlliedCounterAll.Remove(unit);
            if (unit.UnitData.Immutable.AttractsAllIncomingMissiles)
                AlliedDecoyMissiles.Remove(unit);
            if (unit.UnitData.Immutable.AttractsAllIncomingLasers)
                AlliedDecoyLasers.Remove(unit);
            if (unit.UnitData.Immutable.SpeedBoostCount > 0)
                AlliedSpeedBoosters.Remove(unit);
            if (unit.UnitData.Immutable.IsRegenerator)
                AlliedRegenerators.Remove(unit);
            if (unit.UnitData.Immutable.HasWarpDetection || unit.UnitData.Immutable.HasAdvancedWarpDetection)
                AlliedWarpDetectors.Remove(unit);
            if (unit.UnitData.Immutable.HasAdvancedWarpDetection)
                AlliedAdvancedWarpDetectors.Remove(unit);
            if (unit.UnitData.Immutable.UsesAISubroutineLogic)
                AlliedHybridHives.Remove(unit);
            if (unit.UnitData.Immutable.IncreasesAllySpeedByOneHundredPercent)
                IncreasesAllySpeedByOneHundredPercent.Remove(unit);
            if (unit.UnitData.Immutable.IncreasesAllySpeedByTwoHundredPercent)
                IncreasesAllySpeedByTwoHundredPercent.Remove(unit);
            if (unit.UnitData.Immutable.PreventsAllTeleportation)
                EnemyTeleportPreventers.Remove(unit);
            if (unit.UnitData.Immutable.RadarJammerLevel == 1)
                EnemyRadarJammers.Remove(unit);
            if (unit.UnitData.Immutable.IsPlanetaryArmorBooster)
                AlliedPlanetArmorBoosters.Remove(unit);
            // Uses the same type groups as AddAsAlly; here the mobile repair station has its own
            // case.
            switch (unit.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.PlanetaryCloaker:
                    AlliedPlanetaryCloakers.Remove(unit);
                    break;
                case ForegroundObjectType.MobileRepairStation:
                    AlliedRepairStations.Remove(unit);
                    break;
                case ForegroundObjectType.MobileRallyPost:
                case ForegroundObjectType.RedirectorRallyPost:
                    AlliedRallyPosts.Remove(unit);
                    break;
                case ForegroundObjectType.InterplanetaryMunitionsBooster:
                    AlliedInterPlanetMunitions.Remove(unit);
                    break;
                case ForegroundObjectType.Fortress:
                case ForegroundObjectType.FortressII:
                case ForegroundObjectType.SuperFortress:
                case ForegroundObjectType.FlyingFortress:
                case ForegroundObjectType.AIFortressI:
                case ForegroundObjectType.AIFortressII:
                case ForegroundObjectType.AIFortressIII:
                case ForegroundObjectType.AISuperFortress:
                case ForegroundObjectType.ModularHumanFortress:
                case ForegroundObjectType.MiniFortress:
                    AlliedRepairStations.Remove(unit);
                    break;
                case ForegroundObjectType.NeinzulRegenerationChamber:
                    AlliedNeinzulRegenerators.Remove(unit);
                    break;
                    case ForegroundObjectType.AIGuardianCarrier:
case ForegroundObjectType.AIGuardianCarrierII:
case ForegroundObjectType.AIGuardianCarrierIII:
case ForegroundObjectType.AIGuardianCarrierIV:
case ForegroundObjectType.AIGuardianCarrierV:
    AlliedAnyTypeRegenerators.Remove(unit);
                    AlliedNeinzulRegenerators.Remove(unit);
                    break;
            }
        }
    }
    /// <summary>
    /// Undoes AddAsEnemy with the same tests in the same structure. Skipped units again touch only
    /// the mine and remains lists.
    /// </summary>
    private void RemoveAsEnemy(ForegroundObject unit)
    {
        if (!unit.UnitData.Immutable.IsSkippedFromEnemyUnitChecking)
        {
            EnemyUnits.Remove(unit);
            if (unit.UnitData.Player.Type != PlayerType.AI && unit.ActionStatus == ActionStatus.Normal)
            {
                EnemyHumanUnits.Remove(unit);
                if (unit.UnitData.AttackPower > 0)
                    EnemyHumanMilitaryUnits.Remove(unit);
                if (unit.UnitData.Immutable.HackerType != HackerType.NoHacker)
                    EnemyHumanSaboteurs.Remove(unit);
            }
            if (unit.UnitData.Immutable.IsDangerousShip)
                EnemyDangerousUnits.Remove(unit);
            if (unit.UnitData.Immutable.GetIsEverAutoTargetable() || IsAITeam || Game.Instance.IsExportingUnitRelativeChart)
            {
                EnemyAutoUnits.Remove(unit);
            }
            if (unit.UnitData.Immutable.GetIsEverTargetable() || IsAITeam || Game.Instance.IsExportingUnitRelativeChart)
                EnemyTargetableUnits.Remove(unit);
            if (unit.UnitData.Immutable.IsGuardedUnit)
                EnemyGuardedUnits.Remove(unit);
            if (unit.UnitData.MoveSpeed > 0)
                EnemyMobile.Remove(unit);
            if (unit.UnitData.AttackPower > 0)
            {
                EnemyMilitary.Remove(unit);
                if (unit.UnitData.Immutable.ShipType != ShipType.Mine)
                    EnemyMilitaryNonMines.Remove(unit);
                if (unit.UnitData.Immutable.GetIsEverAutoTargetable())
                    EnemyAutoMilitary.Remove(unit);
            }
            if (unit.UnitData.Immutable.HasCloaking)
                EnemyCloaking.Remove(unit);
            if (unit.UnitData.Immutable.UsesTeleportation)
                EnemyTeleporting.Remove(unit);
            if (unit.UnitData.Immutable.CreatesForceField && !unit.UnitData.Immutable.IsWeakForceField)
                EnemyStrongForceFields.Remove(unit);
            if (unit.UnitData.Immutable.AIReinforceBonus > 0)
                EnemyReinforcementMultipliers.Remove(unit);
            if (unit.UnitData.Immutable.IsExtendedMobileMilitary)
                EnemyExtendedMobileMilitary.Remove(unit);
            if (unit.UnitData.Immutable.IsStarship && !unit.UnitData.Immutable.IsScoutForListings)
                EnemyStarships.Remove(unit);
            if (unit.UnitData.Immutable.ShipType == ShipType.Guardian)
                EnemyGuardians.Remove(unit);
            if (unit.UnitData.Immutable.IsMajorWeapon)
                EnemyMajorWeapons.Remove(unit);
            if (unit.UnitData.Immutable.InterferesWithSupply)
                EnemySupplyInterferers.Remove(unit);
            // Tested on the unit's current IsSelfBuilding flag, as in AddAsEnemy.
            if (!unit.IsSelfBuilding)
            {
                if (unit.UnitData.Immutable.AttritionDamagePerSecond > 0)
                    EnemyAttritionEmitters.Remove(unit);
                if (unit.UnitData.Immutable.RadarJammerLevel > 0)
                    EnemyRadarJammers.Remove(unit);
                if (unit.UnitData.Immutable.IsOldStylePlanetaryArmorInhibitor)
                    EnemyOldStylePlanetArmorInhibitors.Remove(unit);
                if (unit.UnitData.Immutable.IsNewStylePlanetaryArmorInhibitor)
                    EnemyNewStylePlanetArmorInhibitors.Remove(unit);
                switch (unit.UnitData.Immutable.Type)
                {
                    case ForegroundObjectType.PlanetaryCloaker:
                        EnemyPlanetaryCloakers.Remove(unit);
                        break;
                    case ForegroundObjectType.BlackHoleMachine:
                    case ForegroundObjectType.BlackHoleMachineNoAIP:
                    case ForegroundObjectType.AIBeachhead:
                    case ForegroundObjectType.AIBeachheadII:
                    case ForegroundObjectType.AIBeachheadIII:
                    case ForegroundObjectType.AIBeachheadIV:
                    case ForegroundObjectType.AIBeachheadV:
                    case ForegroundObjectType.AICoreDualReactorGuardPost:
                        EnemyBlackHoleMachines.Remove(unit);
                        break;


                }
                if (unit.UnitData.Immutable.PreventsEnemyTeleportation || unit.UnitData.Immutable.PreventsAllTeleportation)
                    EnemyTeleportPreventers.Remove(unit);
                if (unit.UnitData.Immutable.ReducesEnemySpeedByEighteenPointSevenFivePercent)
                    ReducesEnemySpeedByEighteenPointSevenFivePercent.Remove(unit);
                if (unit.UnitData.Immutable.ReducesEnemySpeedByThirtySevenPointFivePercent)
                    ReducesEnemySpeedByThirtySevenPointFivePercent.Remove(unit);
                if (unit.UnitData.Immutable.ReducesEnemySpeedByFiftyPercent)
                    ReducesEnemySpeedByFiftyPercent.Remove(unit);
                if (unit.UnitData.Immutable.AngersAICommandStations)
                    EnemyAICommandStationAngerers.Remove(unit);
            }
            switch (unit.UnitData.Immutable.ShipType)
            {
                case ShipType.Marauder:
                    EnemyMarauders.Remove(unit);
                    break;
            }
            if (unit.UnitData.Immutable.GravitationalBeamRange > 0)
                EnemyGravitations.Remove(unit);
            if (!IsAITeam)
            {
				if(unit.UnitData.Immutable.TransportCapacity > 0 && unit.UnitData.Immutable.SwallowsEnemyShips)
                    HumanPossiblyContainedInTransports.Remove(unit);
            }
        }
        // Outside the skip test, like the mine and remains switch in AddAsEnemy.
        switch (unit.UnitData.Immutable.ShipType)
        {
            case ShipType.Mine:
                EnemyMines.Remove(unit);
                EnemyRemainsAndMines.Remove(unit);
                break;
            case ShipType.Remains:
                EnemyRemainsAndMines.Remove(unit);
                break;

        }
    }
    /// <summary>
    /// Picks which auto-targetable set a unit acts against. For a death explosion, a unit whose
    /// explosion hurts friends, or any minor-faction unit, gets AllAutoUnits, and others get
    /// EnemyTargetableUnits. Otherwise minor factions are routed by stance; every other unit, or a
    /// stance not listed, gets EnemyAutoUnits. The rollup's own list is returned, not a copy, so a
    /// caller that changes it changes the rollup.
    /// </summary>
    public List<ForegroundObject> GetEnemyAutoUnitsForObject(ForegroundObject Object, bool IsForDeathExplosion)
    {
        if(IsForDeathExplosion)
        {
            if(Object.UnitData.Immutable.ExplosionsEqualsDeathHurtsFriendly || Object.ActionStatus == ActionStatus.MinorFaction)
                return AllAutoUnits;
            return EnemyTargetableUnits;
        }
        else
        {
            if (Object.ActionStatus == ActionStatus.MinorFaction)
            {
                // AIAlly and PlayerAlly both get this team's enemy set, because AddShip already
                // sided them for this team. For example, an EnemyToAll minor faction in the team 0
                // rollup gets AllNonNeutralAutoUnits, which holds both team 0's units and its
                // enemies.
                switch (Object.UnitData.Immutable.MinorFactionStance)
                {
                    case MinorFactionStance.AIAlly:
                        return EnemyAutoUnits;
                    case MinorFactionStance.PlayerAlly:
                        return EnemyAutoUnits;
                    case MinorFactionStance.EnemyToAll:
                        return AllNonNeutralAutoUnits;
                    case MinorFactionStance.AllyToAll:
                        return EmptyList;
                }
            }
        }
        return EnemyAutoUnits;
    }
    /// <summary>
    /// Same routing as GetEnemyAutoUnitsForObject, but built on EnemyUnits, which includes enemies
    /// that are never auto-targetable. A death explosion that does not hurt friends returns
    /// EnemyUnits rather than EnemyTargetableUnits. The friendly-damage and EnemyToAll cases still
    /// return the auto-targetable sets that hold both sides.
    /// </summary>
    public List<ForegroundObject> GetEnemyUnitsForObject(ForegroundObject Object, bool IsForDeathExplosion)
    {
        if (IsForDeathExplosion)
        {
            if (Object.UnitData.Immutable.ExplosionsEqualsDeathHurtsFriendly || Object.ActionStatus == ActionStatus.MinorFaction)
                return AllAutoUnits;
            else
                return EnemyUnits;
        }
        else
        {
            if (Object.ActionStatus == ActionStatus.MinorFaction)
            {
                switch (Object.UnitData.Immutable.MinorFactionStance)
                {
                    case MinorFactionStance.AIAlly:
                        return EnemyUnits;
                    case MinorFactionStance.PlayerAlly:
                        return EnemyUnits;
                    case MinorFactionStance.EnemyToAll:
                        return AllNonNeutralAutoUnits;
                    case MinorFactionStance.AllyToAll:
                        return EmptyList;
                }
            }
        }
        return EnemyUnits;
    }
    /// <summary>
    /// Counts allies of a type that are planetary roamers, or that guard an object without a
    /// coordinating ship. A null slot means no ally of that type was ever added and gives 0. For
    /// example, three allies of the type, one roamer, one guarding with no coordinator and one
    /// guarding under a coordinator, give 2.
    /// </summary>
    public int GetNumberOfAlliedGuardingOrRoamerShipsOfType(ForegroundObjectType Type)
    {
        List<ForegroundObject> TempList = AlliedShipsByType[(int)Type];
        if (TempList == null)
            return 0;
        int AmountFound = 0;
        ForegroundObject SpecificFGO;
        for (int x = 0; x < TempList.Count; x++)
        {
            SpecificFGO = TempList[x];
            if (SpecificFGO.AIBehaviorType == AIBehaviorType.PlantaryRoamer || (SpecificFGO.GuardingObject != null && SpecificFGO.CoordinatingShip == null))
            {
                AmountFound++;
            }
        }
        return AmountFound;
    }
    /// <summary>
    /// Counts allies of a type that belong to one player number, by scanning the per-type slot.
    /// Only allies are held there, so a player on another team always gives 0.
    /// </summary>
    public int GetNumberOfMyShipsOfType(int PlayerNumber, ForegroundObjectType Type)
    {
        List<ForegroundObject> TempList = AlliedShipsByType[(int)Type];
        if (TempList == null)
            return 0;
        int AmountFound = 0;
        ForegroundObject SpecificFGO;
        for (int x = 0; x < TempList.Count; x++)
        {
            SpecificFGO = TempList[x];
            if (SpecificFGO.UnitData.PlayerNumber == PlayerNumber)
                AmountFound++;
        }
        return AmountFound;
    }
    /// <summary>
    /// Count of allies of the type, read without a scan. A type never added gives 0.
    /// </summary>
    public int GetNumberOfAlliedShipsOfType(ForegroundObjectType Type)
    {
        List<ForegroundObject> TempList = AlliedShipsByType[(int)Type];
        if (TempList == null)
            return 0;
        return TempList.Count;
    }
    /// <summary>
    /// Scans the list of self-attrition preventers, so allies and enemies of the type are counted
    /// together.
    /// </summary>
    public int GetNumberOfSelfAttritionPreventersOfType(ForegroundObjectType objectType)
    {
        int numFound = 0;
        for (int x = 0; x < AllSelfAttritionPreventingShips.Count; x++)
        {
            if (AllSelfAttritionPreventingShips[x].UnitData.Immutable.Type == objectType)
                numFound++;
        }
        return numFound;

    }
    /// <summary>
    /// Upkeep over lists already built: it rebuilds AlliedSpeedBoostCount, steps the countdowns in
    /// CurrentAreaOfEffectPlanetDelay, and clears LostAlliedUnits when no allies remain. It does
    /// not change list membership.
    /// </summary>
    public void Recalculate()
    {
        AlliedSpeedBoostCount = 0;
        ForegroundObject AlliedFGO;
        for (int i = 0; i < AlliedSpeedBoosters.Count; i++)
        {
            AlliedFGO = AlliedSpeedBoosters[i];
            // A booster counts only if it is not self-building and either its buy queue is enabled
            // or its owner's player number is 8 or higher. For example, boosters with
            // SpeedBoostCount 2 and 3 give a total of 3 if the first has its buy queue disabled
            // and player number 2, and the second qualifies.
            if (AlliedFGO.IsSelfBuilding)
                continue;
            if(AlliedFGO.IsBuyQueueEnabled || AlliedFGO.UnitData.PlayerNumber >= 8)
                AlliedSpeedBoostCount += AlliedFGO.UnitData.Immutable.SpeedBoostCount;                
        }
        for (int i = 0; i < CurrentAreaOfEffectPlanetDelay.Length; i++)
        {
            // Only positive slots are lowered, so a countdown stops at zero and never goes
            // negative.
            if (CurrentAreaOfEffectPlanetDelay[i] > 0)
            {
                // Slot 8 only falls on calls made during the first simulation cycle of a game
                // second. Other slots fall on every call.
                if (i == 8 && !Game.Instance.IsSimulatingFirstCycleOfThisGameSecond)
                    continue;
                CurrentAreaOfEffectPlanetDelay[i]--;
            }                
        }
        // With no allies left, the loss counter starts over from zero.
        if (AlliedUnits.Count == 0)
            LostAlliedUnits = 0;
    }

    /// <summary>
    /// Passes each list, and then each per-type slot, to Configuration.SafelyTrim with the given
    /// flag. Nothing is done when the game settings suppress midgame memory trimming. List
    /// membership is unchanged.
    /// </summary>
    public void TrimHeapUsageDuringPlay(bool TrimAggressively)
    {
        if (Game.Instance.GameSettings.SuppressMidgameMemoryTrimming)
            return;
        Configuration.SafelyTrim(AllAutoUnits, TrimAggressively);
        Configuration.SafelyTrim(AlliedAdvancedWarpDetectors, TrimAggressively);
        Configuration.SafelyTrim(AlliedArmored, TrimAggressively);
        Configuration.SafelyTrim(AlliedCloaking, TrimAggressively);
        Configuration.SafelyTrim(MobileNonTeleportingUnits, TrimAggressively);
        Configuration.SafelyTrim(AlliedCounterAll, TrimAggressively);
        Configuration.SafelyTrim(AlliedCounterMissiles, TrimAggressively);
        Configuration.SafelyTrim(AlliedCounterNegativeEnergy, TrimAggressively);
        Configuration.SafelyTrim(AlliedCounterSniper, TrimAggressively);
        Configuration.SafelyTrim(AlliedFiniteCounters, TrimAggressively);
        Configuration.SafelyTrim(AlliedDecoyMissiles, TrimAggressively);
        Configuration.SafelyTrim(AlliedDecoyLasers, TrimAggressively);
        Configuration.SafelyTrim(AlliedForceFields, TrimAggressively);
        Configuration.SafelyTrim(AlliedHybridHives, TrimAggressively);
        Configuration.SafelyTrim(AlliedInterPlanetMunitions, TrimAggressively);
        Configuration.SafelyTrim(AlliedLaserReducers, TrimAggressively);
        Configuration.SafelyTrim(AlliedMilitary, TrimAggressively);
        Configuration.SafelyTrim(AlliedMobileMilitary, TrimAggressively);
        Configuration.SafelyTrim(AlliedNeinzulRegenerators, TrimAggressively);
        Configuration.SafelyTrim(AlliedAnyTypeRegenerators, TrimAggressively);
        Configuration.SafelyTrim(AlliedNonMinorFaction, TrimAggressively);
        Configuration.SafelyTrim(AlliedPlanetArmorBoosters, TrimAggressively);
        Configuration.SafelyTrim(AlliedPlanetaryCloakers, TrimAggressively);
        Configuration.SafelyTrim(AlliedRallyPosts, TrimAggressively);
        Configuration.SafelyTrim(AlliedRegenerators, TrimAggressively);
        Configuration.SafelyTrim(AlliedRepairStations, TrimAggressively);
        Configuration.SafelyTrim(AlliedSpeedBoosters, TrimAggressively);
        Configuration.SafelyTrim(AlliedUnits, TrimAggressively);
        Configuration.SafelyTrim(AlliedWarpDetectors, TrimAggressively);
        Configuration.SafelyTrim(AllNonNeutralAutoUnits, TrimAggressively);
        Configuration.SafelyTrim(AllSelfAttritionPreventingShips, TrimAggressively);
        Configuration.SafelyTrim(EnemyAICommandStationAngerers, TrimAggressively);
        Configuration.SafelyTrim(EnemyAttritionEmitters, TrimAggressively);
        Configuration.SafelyTrim(EnemyAutoMilitary, TrimAggressively);
        Configuration.SafelyTrim(EnemyAutoUnits, TrimAggressively);
        Configuration.SafelyTrim(EnemyBlackHoleMachines, TrimAggressively);
        Configuration.SafelyTrim(EnemyCloaking, TrimAggressively);
        Configuration.SafelyTrim(EnemyDangerousUnits, TrimAggressively);
        Configuration.SafelyTrim(EnemyExtendedMobileMilitary, TrimAggressively);
        Configuration.SafelyTrim(EnemyGuardedUnits, TrimAggressively);
        Configuration.SafelyTrim(EnemyHumanUnits, TrimAggressively);
        Configuration.SafelyTrim(EnemyHumanMilitaryUnits, TrimAggressively);
        Configuration.SafelyTrim(EnemyHumanSaboteurs, TrimAggressively);
        Configuration.SafelyTrim(EnemyMajorWeapons, TrimAggressively);
        Configuration.SafelyTrim(EnemyMarauders, TrimAggressively);
        Configuration.SafelyTrim(EnemyMilitary, TrimAggressively);
        Configuration.SafelyTrim(EnemyMilitaryNonMines, TrimAggressively);
        Configuration.SafelyTrim(EnemyMines, TrimAggressively);
        Configuration.SafelyTrim(EnemyGravitations, TrimAggressively);
        Configuration.SafelyTrim(EnemyMobile, TrimAggressively);
        Configuration.SafelyTrim(EnemyOldStylePlanetArmorInhibitors, TrimAggressively);
        Configuration.SafelyTrim(EnemyNewStylePlanetArmorInhibitors, TrimAggressively);
        Configuration.SafelyTrim(EnemyPlanetaryCloakers, TrimAggressively);
        Configuration.SafelyTrim(EnemyRadarJammers, TrimAggressively);
        Configuration.SafelyTrim(EnemyReinforcementMultipliers, TrimAggressively);
        Configuration.SafelyTrim(EnemyRemainsAndMines, TrimAggressively);
        Configuration.SafelyTrim(IncreasesAllySpeedByOneHundredPercent, TrimAggressively);
        Configuration.SafelyTrim(IncreasesAllySpeedByTwoHundredPercent, TrimAggressively);
        Configuration.SafelyTrim(ReducesEnemySpeedByEighteenPointSevenFivePercent, TrimAggressively);
        Configuration.SafelyTrim(ReducesEnemySpeedByThirtySevenPointFivePercent, TrimAggressively);
        Configuration.SafelyTrim(ReducesEnemySpeedByFiftyPercent, TrimAggressively);
        Configuration.SafelyTrim(EnemyStarships, TrimAggressively);
        Configuration.SafelyTrim(EnemyGuardians, TrimAggressively);
        Configuration.SafelyTrim(EnemyStrongForceFields, TrimAggressively);
        Configuration.SafelyTrim(EnemySupplyInterferers, TrimAggressively);
        Configuration.SafelyTrim(EnemyTargetableUnits, TrimAggressively);
        Configuration.SafelyTrim(EnemyTeleporting, TrimAggressively);
        Configuration.SafelyTrim(EnemyTeleportPreventers, TrimAggressively);
        Configuration.SafelyTrim(EnemyUnits, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedConstructors, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedMobileScouts, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedNonBlind, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedScouts, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedStarshipConstructors, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedStarships, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedTransports, TrimAggressively);
        Configuration.SafelyTrim(HumanPossiblyContainedInTransports, TrimAggressively);
        Configuration.SafelyTrim(HumanAlliedUnofficialMobileMilitary, TrimAggressively);
        Configuration.SafelyTrim(HumanRenderAlliedAllForceFields, TrimAggressively);
        Configuration.SafelyTrim(HumanRenderAlliedCounterShooters, TrimAggressively);
        // Every slot of the per-type table is passed, including slots that were never created and
        // are still null.
        for (int i = 0; i < AlliedShipsByType.Length; i++)
            Configuration.SafelyTrim(AlliedShipsByType[i], TrimAggressively);
    }

    /// <summary>
    /// Tear-down: each list is passed to Configuration.SafelyClear and its field set to null, and
    /// Planet and every per-type slot are nulled too. Afterward the add, remove and query methods
    /// would dereference null lists, so the rollup cannot be reused.
    /// </summary>
    public void ClearAllReferencesToTheHeap()
    {
        Configuration.SafelyClear(AllAutoUnits); AllAutoUnits = null;
        Configuration.SafelyClear(AlliedAdvancedWarpDetectors); AlliedAdvancedWarpDetectors = null;
        Configuration.SafelyClear(AlliedArmored);AlliedArmored = null;
        Configuration.SafelyClear(AlliedCloaking);AlliedCloaking = null;
        Configuration.SafelyClear(MobileNonTeleportingUnits);MobileNonTeleportingUnits = null;
        Configuration.SafelyClear(AlliedCounterAll);AlliedCounterAll = null;
        Configuration.SafelyClear(AlliedCounterMissiles);AlliedCounterMissiles = null;
        Configuration.SafelyClear(AlliedCounterNegativeEnergy);AlliedCounterNegativeEnergy = null;
        Configuration.SafelyClear(AlliedCounterSniper);AlliedCounterSniper = null;
        Configuration.SafelyClear(AlliedFiniteCounters);AlliedFiniteCounters = null;
        Configuration.SafelyClear(AlliedDecoyMissiles);AlliedDecoyMissiles = null;
        Configuration.SafelyClear(AlliedDecoyLasers);AlliedDecoyLasers = null;
        Configuration.SafelyClear(AlliedForceFields);AlliedForceFields = null;
        Configuration.SafelyClear(AlliedHybridHives);AlliedHybridHives = null;
        Configuration.SafelyClear(AlliedInterPlanetMunitions);AlliedInterPlanetMunitions = null;
        Configuration.SafelyClear(AlliedLaserReducers);AlliedLaserReducers = null;
        Configuration.SafelyClear(AlliedMilitary);AlliedMilitary = null;
        Configuration.SafelyClear(AlliedMobileMilitary);AlliedMobileMilitary = null;
        Configuration.SafelyClear(AlliedNeinzulRegenerators);AlliedNeinzulRegenerators = null;
        Configuration.SafelyClear(AlliedAnyTypeRegenerators); AlliedAnyTypeRegenerators = null;
        Configuration.SafelyClear(AlliedNonMinorFaction);AlliedNonMinorFaction = null;
        Configuration.SafelyClear(AlliedSelfBuildingUnits);AlliedSelfBuildingUnits = null;
        Configuration.SafelyClear(AlliedPlanetArmorBoosters);AlliedPlanetArmorBoosters = null;
        Configuration.SafelyClear(AlliedPlanetaryCloakers);AlliedPlanetaryCloakers = null;
        Configuration.SafelyClear(AlliedRallyPosts);AlliedRallyPosts = null;
        Configuration.SafelyClear(AlliedRegenerators);AlliedRegenerators = null;
        Configuration.SafelyClear(AlliedRepairStations);AlliedRepairStations = null;
        Configuration.SafelyClear(AlliedSpeedBoosters);AlliedSpeedBoosters = null;
        Configuration.SafelyClear(AlliedUnits);AlliedUnits = null;
        Configuration.SafelyClear(AlliedWarpDetectors);AlliedWarpDetectors = null;
        Configuration.SafelyClear(AllNonNeutralAutoUnits);AllNonNeutralAutoUnits = null;
        Configuration.SafelyClear(AllSelfAttritionPreventingShips);AllSelfAttritionPreventingShips = null;
        Configuration.SafelyClear(EmptyList);EmptyList = null;
        Configuration.SafelyClear(EnemyAICommandStationAngerers);EnemyAICommandStationAngerers = null;
        Configuration.SafelyClear(EnemyAttritionEmitters);EnemyAttritionEmitters = null;
        Configuration.SafelyClear(EnemyAutoMilitary);EnemyAutoMilitary = null;
        Configuration.SafelyClear(EnemyAutoUnits);EnemyAutoUnits = null;
        Configuration.SafelyClear(EnemyBlackHoleMachines);EnemyBlackHoleMachines = null;
        Configuration.SafelyClear(EnemyCloaking);EnemyCloaking = null;
        Configuration.SafelyClear(EnemyDangerousUnits);EnemyDangerousUnits = null;
        Configuration.SafelyClear(EnemyExtendedMobileMilitary);EnemyExtendedMobileMilitary = null;
        Configuration.SafelyClear(EnemyGuardedUnits);EnemyGuardedUnits = null;
        Configuration.SafelyClear(EnemyHumanUnits);EnemyHumanUnits = null;
        Configuration.SafelyClear(EnemyHumanMilitaryUnits);EnemyHumanMilitaryUnits = null;
        Configuration.SafelyClear(EnemyHumanSaboteurs);EnemyHumanSaboteurs = null;
        Configuration.SafelyClear(EnemyMajorWeapons);EnemyMajorWeapons = null;
        Configuration.SafelyClear(EnemyMarauders);EnemyMarauders = null;
        Configuration.SafelyClear(EnemyMilitary);EnemyMilitary = null;
        Configuration.SafelyClear(EnemyMilitaryNonMines);EnemyMilitaryNonMines = null;
        Configuration.SafelyClear(EnemyMines);EnemyMines = null;
        Configuration.SafelyClear(EnemyGravitations);EnemyGravitations = null;
        Configuration.SafelyClear(EnemyMobile);EnemyMobile = null;
        Configuration.SafelyClear(EnemyOldStylePlanetArmorInhibitors);EnemyOldStylePlanetArmorInhibitors = null;
        Configuration.SafelyClear(EnemyNewStylePlanetArmorInhibitors);EnemyNewStylePlanetArmorInhibitors = null;
        Configuration.SafelyClear(EnemyPlanetaryCloakers);EnemyPlanetaryCloakers = null;
        Configuration.SafelyClear(EnemyRadarJammers);EnemyRadarJammers = null;
        Configuration.SafelyClear(EnemyReinforcementMultipliers);EnemyReinforcementMultipliers = null;
        Configuration.SafelyClear(EnemyRemainsAndMines);EnemyRemainsAndMines = null;
        Configuration.SafelyClear(IncreasesAllySpeedByOneHundredPercent);IncreasesAllySpeedByOneHundredPercent = null;
        Configuration.SafelyClear(IncreasesAllySpeedByTwoHundredPercent);IncreasesAllySpeedByTwoHundredPercent = null;
        Configuration.SafelyClear(ReducesEnemySpeedByEighteenPointSevenFivePercent);ReducesEnemySpeedByEighteenPointSevenFivePercent = null;
        Configuration.SafelyClear(ReducesEnemySpeedByThirtySevenPointFivePercent);ReducesEnemySpeedByThirtySevenPointFivePercent = null;
        Configuration.SafelyClear(ReducesEnemySpeedByFiftyPercent);ReducesEnemySpeedByFiftyPercent = null;
        Configuration.SafelyClear(EnemyStarships);EnemyStarships = null;
        Configuration.SafelyClear(EnemyGuardians);EnemyGuardians = null;
        Configuration.SafelyClear(EnemyStrongForceFields);EnemyStrongForceFields = null;
        Configuration.SafelyClear(EnemySupplyInterferers);EnemySupplyInterferers = null;
        Configuration.SafelyClear(EnemyTargetableUnits);EnemyTargetableUnits = null;
        Configuration.SafelyClear(EnemyTeleporting);EnemyTeleporting = null;
        Configuration.SafelyClear(EnemyTeleportPreventers);EnemyTeleportPreventers = null;
        Configuration.SafelyClear(EnemyUnits);EnemyUnits = null;
        Configuration.SafelyClear(HumanAlliedConstructors);HumanAlliedConstructors = null;
        Configuration.SafelyClear(HumanAlliedMobileScouts);HumanAlliedMobileScouts = null;
        Configuration.SafelyClear(HumanAlliedNonBlind);HumanAlliedNonBlind = null;
        Configuration.SafelyClear(HumanAlliedScouts);HumanAlliedScouts = null;
        Configuration.SafelyClear(HumanAlliedStarshipConstructors);HumanAlliedStarshipConstructors = null;
        Configuration.SafelyClear(HumanAlliedStarships);HumanAlliedStarships = null;
        Configuration.SafelyClear(HumanAlliedTransports);HumanAlliedTransports = null;
        Configuration.SafelyClear(HumanPossiblyContainedInTransports);HumanPossiblyContainedInTransports = null;
        Configuration.SafelyClear(HumanAlliedUnofficialMobileMilitary);HumanAlliedUnofficialMobileMilitary = null;
        Configuration.SafelyClear(HumanRenderAlliedAllForceFields);HumanRenderAlliedAllForceFields = null;
        Configuration.SafelyClear(HumanRenderAlliedCounterShooters);HumanRenderAlliedCounterShooters = null;
        Planet = null;
        for (int x = 0; x < AlliedShipsByType.Length; x++)
        {
            Configuration.SafelyClear(AlliedShipsByType[x]);
            AlliedShipsByType[x] = null;
        }
    }
    /// <summary>
    /// Nulls every value before clearing. The keys are first copied into an array, because
    /// assigning through the indexer while enumerating Keys would invalidate that enumeration.
    /// </summary>
    private void SafelyClearDictionary(Dictionary<int, ForegroundObject> Dictionary)
    {
        if (Dictionary != null)
        {
            int[] TempArray = new int[Dictionary.Keys.Count];
            Dictionary.Keys.CopyTo(TempArray,0);
            for (int x = 0; x < TempArray.Length; x++)
            {
                Dictionary[TempArray[x]] = null;
            }
            Dictionary.Clear();
        }
    }

    /// <summary>
    /// Returns true as soon as one non-mine enemy military unit is not fully cloaked and, for team
    /// 0 only, is also a dangerous ship not marked as never a threat. Other teams accept any such
    /// unit. For example, a visible enemy fighter not flagged dangerous gives false in the team 0
    /// rollup and true in the team 1 rollup.
    /// </summary>
    public bool GetHasAnyEnemiesThatShouldProvokeAutoBuilding()
    {
        ForegroundObject fgo;
        for (int i = 0; i < EnemyMilitaryNonMines.Count; i++)
        {
            fgo = EnemyMilitaryNonMines[i];
            if (fgo.CloakingLevel == CloakingLevel.Full)
                continue;
            if (BasicTeamNumber == 0)
            {
                if (!fgo.UnitData.Immutable.IsDangerousShip)
                    continue;
                if (fgo.UnitData.Immutable.ShouldNeverBeConsideredAttackOrThreat)
                    continue;
            }
                return true;
        }
        return false;
    }
    /// <summary>
    /// Scratch list shared by every rollup because it is static. It is cleared at the start of each
    /// redundancy pass and holds data only during one pass.
    /// </summary>
    static List<RangeData> workingRanges = new List<RangeData>();
    /// <summary>
    /// Marks enemy gravity units whose effect is already covered by another unit of the same type
    /// nearby, by setting IsFunctionRedundant. It runs at most once per game turn, and only when at
    /// least five gravitation units are listed. Units are visited in list order, so the first
    /// qualifying unit at a spot is kept and later ones within range are marked.
    /// </summary>
    public void RecalculateEnemyGravityRedundancy()
    {
        // With fewer than five gravitation units the pass is skipped entirely, and existing flags
        // stay as they were.
        if (EnemyGravitations.Count < 5)
            return;
        // If turn 40 is recorded, later calls during turn 40 return here, and the first call on
        // turn 41 rescans.
        if (EnemyGravityRedundancyLastCheckTurn >= Game.Instance.Turn)
            return;
        EnemyGravityRedundancyLastCheckTurn = Game.Instance.Turn;
        workingRanges.Clear();
        // When the planet has any AI gravity jammers, only units on player 8's team are
        // considered.
        bool enemyIsJammed = Planet != null && Planet.FgAIGravityJammers.Count > 0;
        ForegroundObject Candidate;
        RangeData CandidateData;
        int ThisRadius;
        for (int i = 0; i < EnemyGravitations.Count; i++)
        {
            Candidate = EnemyGravitations[i];
            // Units that are paralyzed, unsupplied or have their buy queue disabled are skipped
            // without resetting IsFunctionRedundant, so they keep the value from an earlier pass.
            if (!Candidate.IsBuyQueueEnabled || Candidate.ParalysisSeconds > 0 || !Candidate.HasSupply)
                continue;
            if (enemyIsJammed && !Candidate.GetIsOnPlayersTeam(8))
                continue;
            // Each unit considered starts out as not redundant, which clears any mark from an
            // earlier turn.
            Candidate.IsFunctionRedundant = false;
            // The unit's type value is stored in the Radius field, so entries are matched by type,
            // not by range.
            ThisRadius = (int)Candidate.UnitData.Immutable.Type;
            for (int w = 0; w < workingRanges.Count; w++)
            {
                CandidateData = workingRanges[w];
                if (CandidateData.Radius != ThisRadius)
                    continue;
                // A candidate is redundant when an earlier kept unit of the same type lies within
                // the candidate's LoneUnitRadius. For example, take two units of one type with
                // LoneUnitRadius 500 whose centers are about 300 apart: the second one visited is
                // marked redundant.
                if (Mat.ApproxDistanceBetweenPointsFast(Candidate.LocationCenter, CandidateData.Center, Candidate.UnitData.Immutable.LoneUnitRadius) > Candidate.UnitData.Immutable.LoneUnitRadius)
                    continue;
                Candidate.IsFunctionRedundant = true;
                break;
            }
            // Only units that are not redundant are recorded as centers, so coverage is measured
            // from kept units only.
            if (Candidate.IsFunctionRedundant)
                continue;
            RangeData newData;
            newData.Center = Candidate.LocationCenter;
            newData.Radius = ThisRadius;
            workingRanges.Add(newData);
        }
    }
}
