/*
 * Keeps an AI-side copy of each game object's state and uses it for combat judgements. On the game
 * host, SendStateToAI takes a snapshot of a ForegroundObject into an AIUnitUpdate struct and
 * queues it on AILoop. ParseDataIntoAILoop later finds or creates the matching AIUnit, copies the
 * fields in through ReadStateAtAI, and turns object and planet numbers into references through
 * CheckLinkedUnits and the AILoop lookups. RecalculateIsProtectedBy reads the team rollup of the
 * unit's current planet and sets the protection flags that GetAttackPowerAgainstThis and
 * GetHasAttackPenaltyAgainstThis use. AppendMission sends commands back to the game, and
 * GetMayAcceptMoreCommands holds off further commands until a later sync reports them executed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One record per game object, keyed by FGObjectNumber. Fields ending in Number arrive in updates.
/// The matching reference fields are rebuilt from those numbers on the AI side after each update,
/// so a reference can be null even when its number is set.
/// </summary>
public class AIUnit
{
  /// <summary>
  /// Assigned only in the constructor. It is also the key under which ParseDataIntoAILoop stores
  /// the unit in AILoop's unit table.
  /// </summary>
  public readonly int FGObjectNumber = -1;
  /// <summary>
  /// Set once, when ParseDataIntoAILoop first creates the record. ReadStateAtAI never refreshes it.
  /// </summary>
  public int ExistedSinceGameSecond = -1;
  /// <summary>
  /// ReadStateAtAI stores 8 here whenever the update carries a negative player number, so this
  /// field is never negative after the first update.
  /// </summary>
  public int PlayerNumber = -1;
  /// <summary>
  /// Derived from PlayerNumber through AIPlayer.PlayerToTeam. It indexes CurrentPlanet.TeamUnits,
  /// so it must be valid before PlanetNumber is changed.
  /// </summary>
  public int TeamNumber = -1;
  public ForegroundObjectType Type = ForegroundObjectType.None;
  public ZenmevelPoint LocationCenter = ZenmevelPoint.Create( 0, 0 );
  public ZenmevelPoint DestinationPoint = ZenmevelPoint.Create( 0, 0 );
  /// <summary>
  /// A value of (0,0) means the unit is not waiting at a focal point, because SendStateToAI sends
  /// (0,0) in that case.
  /// </summary>
  public ZenmevelPoint WaitPoint = ZenmevelPoint.Create(0, 0);
  /// <summary>
  /// Changing the planet also moves the unit between per-team rollups. It is removed from the old
  /// planet's rollup for its team and added to the new planet's rollup, so each rollup lists the
  /// units currently on that planet.
  /// </summary>
  public int PlanetNumber
  {
    get { return this.planetNumber; }
    set
    {
      // Assigning the same number again does nothing, so LastCurrentPlanetSetGameSecond only moves
      // when the planet really changes.
      if ( this.planetNumber == value )
        return;
      //we're changing planets
      if ( this.CurrentPlanet != null )
        this.CurrentPlanet.TeamUnits[this.TeamNumber].RemoveShip( this );
      // The backing number is stored before the lookup, so it keeps the new value even when no
      // AIPlanet is found for it.
      this.planetNumber = value;
      // A number with no known planet, such as -1 from an object that is on no planet, leaves
      // CurrentPlanet null. The unit then sits in no rollup.
      this.CurrentPlanet = AILoop.Instance.TryGetAIPlanet( this.planetNumber ); //this might end up null at certain points
      // Records the AI game second of the last real planet change.
      this.LastCurrentPlanetSetGameSecond = AILoop.Instance.GameSecond;
      if ( this.CurrentPlanet != null )
        this.CurrentPlanet.TeamUnits[this.TeamNumber].AddShip( this );
    }
  }
  /// <summary>
  /// Starts at -1, so the first assignment of any other value goes through the full planet-change
  /// path.
  /// </summary>
  private int planetNumber = -1;
  /// <summary>
  /// Kept in step with planetNumber by the PlanetNumber setter. RecalculateIsProtectedBy returns
  /// early when it is null.
  /// </summary>
  public AIPlanet CurrentPlanet = null;
  /// <summary>
  /// If not -1, this is an object that the human player has directed this object to kill
  /// </summary>
  public int ObjectToKillNumber = -1;
  /// <summary>
  /// If not -1, this is an object that the human player has queued this object to kill, but might not be the object it is currently targeting
  /// </summary>
  public int FirstTargetInKillQueueNumber = -1;
  /// <summary>
  /// If not -1, this is an object that this object is guarding
  /// </summary>
  public int GuardingUnitNumber = -1;
  /// <summary>
  /// If not -1, this is a force field controlled by this object
  /// </summary>
  public int ExoShieldUnitNumber = -1;
  /// <summary>
  /// Sent as true only when the game object's coordinating ship is the same object it is guarding.
  /// CheckLinkedUnits clears it whenever the guard link is dropped or cannot be resolved.
  /// </summary>
  public bool BeingCoordinatedByGuardedObject = false;
  public int NumberOfCoordinatedShips = 0;
  public int NumberOfTransportedShips = 0;
  public AIBehaviorType AIBehaviorType = AIBehaviorType.Normal;
  public bool IsDestinationAIBlocking = false;
  public bool IsForceFieldOn = false;
  public bool HasUnitsInTractorBeam = false;
  public bool IsFreeRoaming = false;
  public bool IsAttackMoving = false;
  public bool WasAIShipLastMarkedAsAttackOrThreatSim = false;
  public bool IsSelfBuilding = false;
  public bool IsBuyQueueEnabled = false;
  /// <summary>
  /// Written by the PlanetNumber setter from AILoop.Instance.GameSecond.
  /// </summary>
  public int LastCurrentPlanetSetGameSecond = 0;
  /// <summary>
  /// Copied from the game object's last sync cycle at the time the snapshot was taken.
  /// </summary>
  public int LastAISyncCycle = 0;
  /// <summary>
  /// The host's last executed AI command number at snapshot time. GetMayAcceptMoreCommands compares
  /// it with LastAICommand.
  /// </summary>
  public int LastAICommandExecutedBeforeSync = 0;

  #region values that belong to the short-term AI loop

  /// <summary>
  /// The raw health from the last update. GetHealth(true) adds the exo-shield's health on top of
  /// it.
  /// </summary>
  private int health = -1;
  /// <summary>
  /// Starts at -40 and is overwritten by the first update.
  /// </summary>
  public int LastAngeredGameSecond = -40;
  public int CurrentForceFieldRadius = 0;
  public int EngineDamage = -1;
  public int EffectiveMoveSpeed = 0;
  /// <summary>
  /// A fractional bonus on top of base power. Strength and attack power are scaled by (this + 1),
  /// so a value of 0.5 gives ×1.5.
  /// </summary>
  public FInt EffectiveMunitionsBoostedAmount = Mat.Zero;
  public int EffectiveArmorBoostedCount = 0;
  /// <summary>
  /// Starts at -1. GetCurrentStrength adds it only when it is above zero, so zero and -1 add
  /// nothing.
  /// </summary>
  public FInt ContainedUnitsStrength = (FInt)(-1);
  public CloakingLevel CloakingLevel = CloakingLevel.None;
  public ActionStatus ActionStatus = ActionStatus.Normal;
  /// <summary>
  /// Resolved from GuardingUnitNumber by CheckLinkedUnits.
  /// </summary>
  public AIUnit GuardingUnit = null;
  /// <summary>
  /// Resolved from ExoShieldUnitNumber by CheckLinkedUnits. The game side sends a number only while
  /// that shield's force field is on.
  /// </summary>
  public AIUnit ExoShieldUnit = null;
  /// <summary>
  /// Resolved from ObjectToKillNumber in ReadStateAtAI.
  /// </summary>
  public AIUnit ObjectToKill = null;
  public AIUnit FirstTargetInKillQueue = null;
  /// <summary>
  /// A back-list of units whose GuardingUnit is this one. It is created lazily and kept up to date
  /// by the guarders' own CheckLinkedUnits calls, so it stays null until something first guards
  /// this unit.
  /// </summary>
  public List<AIUnit> ObjectsGuardingThis = null;
  /// <summary>
  /// Resolved from NextWormholePathPlanetNumber in ReadStateAtAI.
  /// </summary>
  public AIPlanet NextWormholePathPlanet = null;
  public int NextWormholePathPlanetNumber = -1;
  /// <summary>
  /// Resolved from UltimateWormholePathDestinationPlanetNumber in ReadStateAtAI.
  /// </summary>
  public AIPlanet UltimateWormholePathDestinationPlanet = null;
  public int UltimateWormholePathDestinationPlanetNumber = -1;
  /// <summary>
  /// Resolved in ReadStateAtAI from a number that is passed only in the update and not kept on the
  /// unit.
  /// </summary>
  public AIUnit TargetOfGalaxyWideChase = null;
  /// <summary>
  /// Looked up from the owning AIPlayer's UnitTypes by Type. Most methods below read
  /// UnitData.Immutable without a null check, so they need this set first.
  /// </summary>
  public ForegroundUnitType UnitData = null;
  /// <summary>
  /// The five IsProtectedBy flags and the two force-field references are cleared and rebuilt
  /// together on each RecalculateIsProtectedBy call.
  /// </summary>
  public bool IsProtectedByCounterMissiles = false;
  public bool IsProtectedByCounterSnipers = false;
  public bool IsProtectedByCounterDarkMatter = false;
  public bool IsProtectedByLaserReducers = false;
  public bool IsProtectedByCounterAll = false;
  /// <summary>
  /// A force field that is on and covers this unit. GetAttackPowerAgainstThis prefers it over
  /// ExoShieldUnit.
  /// </summary>
  public AIUnit ProtectingForceField = null;
  /// <summary>
  /// Set only for units on non-AI teams. When set on an attacker, GetAttackPowerAgainstThis divides
  /// that attacker's power by 4.
  /// </summary>
  public AIUnit ProtectingHumanOnlyAttackReducingForceField = null;
  public bool IsSettledAtLocation = false;
  public bool IsAttackingCommandStation = false;
  /// <summary>
  /// Set by RecalculateIsProtectedBy when any enemy radar jammer is on the planet. For non-melee
  /// attackers it doubles the distance used in GetIsInAttackRangeAgainstThis.
  /// </summary>
  public bool IsRadarJammed = false;
  public AISubroutineType SubroutineType = AISubroutineType.None;
  /// <summary>
  /// AppendMission adds to this list directly, so it must not be null when that is called.
  /// ParseDataIntoAILoop fills it from the initial mission table and clears it when SubroutineType
  /// changes.
  /// </summary>
  public List<AISubroutineMissionDescription> SubroutineMissions = null;
  /// <summary>
  /// Replaced only when an update carries a non-empty array, so an update without modules leaves
  /// the previous array in place.
  /// </summary>
  public ForegroundObjectType[] ModuleTypes = null;
  /// <summary>
  /// ReadStateAtAI resets it to -1 once the unit is on any other planet.
  /// </summary>
  public int DoneWaitingOnPlanetNumber = -1;
  public int GameSecondWaitOrderWasGiven = -1;
  public int WorkingRangeTier = 0;
  /// <summary>
  /// The AICommand number of the last mission command this unit sent, set by AppendMission.
  /// </summary>
  public int LastAICommand = 0;
  public bool WorkingIsInAttackRange = false;
  public bool WorkingHasAttackPenaltyAgainstThis = false;
  public bool WorkingIsReallyAnnoyingGravTurretIWantToGoKillRightNow = false;
  public double WorkingDamagePercent = 0;
  public int WorkingAttackPowerAgainstThis = 0;
  public bool WorkingIsNormalThreatThatCanBeReassigned = false;
  /// <summary>
  /// Reset to 0 at the start of each RecalculateIsProtectedBy call.
  /// </summary>
  public int AttackedByCount = 0;
  public int CurrentCommandCount = 0;
  /// <summary>
  /// Summed by RecalculateIsProtectedBy, and only when that call is asked to compute it. Otherwise
  /// it stays at zero after the reset.
  /// </summary>
  public FInt NearbyMilitaryUnitStrength_UseOnlyInShipTacticsAndOnlyForIrreplaceables = Mat.Zero;

  /// <summary>
  /// With modifiers, it adds the exo-shield unit's own modified health to this unit's raw health,
  /// so shields are counted through the chain. For example, 500 own health plus a shield showing
  /// 2000 gives 2500.
  /// </summary>
  public int GetHealth( bool AllowForModifiers )
  {
    if ( AllowForModifiers )
    { 
      if ( this.ExoShieldUnit != null )
        return this.ExoShieldUnit.GetHealth( true ) + this.health;
    }
    return this.health;
  }

  /// <summary>
  /// Units still building count as zero strength. Otherwise the type's base strength is scaled by
  /// the munitions boost, and then stored contained-unit strength is added. For example, base 100
  /// with boost 0.25 gives 125, and adding 40 contained gives 165.
  /// </summary>
  public FInt GetCurrentStrength( bool IncludeMunitionsBoostingAndSimilar = true )
  {
    if ( this.IsSelfBuilding ) //buildings that arent done yet can't really do much
      return Mat.Zero;
    FInt result = this.UnitData.Strength;

    if ( IncludeMunitionsBoostingAndSimilar )
    {
      // A zero raw value skips the multiply, which would be ×1 anyway.
      if ( this.EffectiveMunitionsBoostedAmount.RawValue != 0L )
        result *= (this.EffectiveMunitionsBoostedAmount + Mat.One);
    }

    if ( this.ContainedUnitsStrength > 0 )
      result += this.ContainedUnitsStrength;

    return result;
  }

  #endregion

  /// <summary>
  /// Only the object number is set here. ReadStateAtAI fills the rest, and until then Type is None
  /// and UnitData is null.
  /// </summary>
  public AIUnit( int FGObjectNumber )
  {
    this.FGObjectNumber = FGObjectNumber;
  }

  /// <summary>
  /// Records the mission locally and asks the game to append the same mission to the real object,
  /// sending it in serialized form.
  /// </summary>
  public void AppendMission( AISubroutineMissionDescription Mission )
  {
    this.SubroutineMissions.Add( Mission );
    GameCommand Command = GameCommand.Create( GameCommandType.AppendAISubroutineMission, true );
    Command.Fill( new object[] { this.FGObjectNumber, Mission.SerializeToString() } );
    // Storing the command number makes GetMayAcceptMoreCommands return false until a sync reports
    // a LastAICommandExecutedBeforeSync at least this high.
    this.LastAICommand = Command.AICommand;
    if ( this.FGObjectNumber == AILoop.Debug_LogAILogicConcerningUnitID )
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add( "Sending AppendMission Command for unit, CommandNumber=" ).Add( this.LastAICommand ).Add( Environment.NewLine );
    AILoop.Instance.RequestCommand( Command );
  }

  /// <summary>
  /// Here "this" is the target and AttackingUnit is the shooter. A negative RangeBetweenShips asks
  /// the method to measure the distance itself. Checks run in order: an unconditional sniper case,
  /// radar dampening, snipers, radar jamming, plain attack range, and then contact range for melee
  /// or self-destructing attackers.
  /// </summary>
  public bool GetIsInAttackRangeAgainstThis( AIUnit AttackingUnit, int RangeBetweenShips )
  {
    // A sniper hits at any distance when the target has no dampening range or the sniper ignores
    // dampening, so no distance is computed.
    if (
         (
           this.UnitData.Immutable.RadarDampeningRange <= 0 ||
           AttackingUnit.UnitData.Immutable.ImmuneToRadarDampening
         ) &&
         AttackingUnit.UnitData.Immutable.ShotIsSniper
       )
      return true; //always true for these specific conditions

    if ( RangeBetweenShips < 0 )
      RangeBetweenShips = Mat.ApproxDistanceBetweenPointsFast( this.LocationCenter, AttackingUnit.LocationCenter, AttackingUnit.UnitData.Immutable.AttackRange );
    // A non-immune attacker beyond the target's positive dampening range is out of range, even if
    // its own attack range would reach.
    if ( !AttackingUnit.UnitData.Immutable.ImmuneToRadarDampening )
    {
      if ( this.UnitData.Immutable.RadarDampeningRange > 0 && RangeBetweenShips > this.UnitData.Immutable.RadarDampeningRange )
        return false;
    }
    // A sniper that passed the dampening check is in range at any distance.
    if ( AttackingUnit.UnitData.Immutable.ShotIsSniper )
      return true;
    // Jamming doubles the distance, which halves the reach. At 3000 apart it becomes 6000, so an
    // attack range of 5000 no longer reaches. Melee and self-destructing attackers are exempt.
    if ( AttackingUnit.IsRadarJammed && !AttackingUnit.UnitData.Immutable.ShotIsMelee && !AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath)
      RangeBetweenShips += RangeBetweenShips;
    
    // A strict comparison: an attack range equal to the distance does not count here.
    if ( AttackingUnit.UnitData.Immutable.AttackRange > RangeBetweenShips )
      return true;
    // Contact range, inclusive. Radii of 100 and 150 reach a target 240 away, because 250 ≥ 240.
    if ( AttackingUnit.UnitData.Immutable.ShotIsMelee || AttackingUnit.UnitData.Immutable.ExplosionsEqualsDeath )
    {
      if (AttackingUnit.UnitData.Immutable.LoneUnitRadius + this.UnitData.Immutable.LoneUnitRadius >= RangeBetweenShips )
        return true;
    }
    return false;
  }
  

  /// <summary>
  /// Refreshes links, then clears every derived flag before any early exit, so a unit with no
  /// planet, no rollup or no enemies ends with all protections false. Each counter list is scanned
  /// for the first defender that is finished, has its buy queue enabled and is within its
  /// CounterShooterRadius (inclusive). The first match sets the flag and ends that scan.
  /// </summary>
  public void RecalculateIsProtectedBy( bool CalculateNearbyUnitStrength )
  {
    // Runs first so ExoShieldUnit and GuardingUnit match the latest numbers before anything else
    // reads them.
    this.CheckLinkedUnits();

    #region reset all vars
    this.IsProtectedByCounterMissiles = false;
    this.IsProtectedByCounterSnipers = false;
    this.IsProtectedByCounterDarkMatter = false;
    this.IsProtectedByLaserReducers = false;
    this.IsProtectedByCounterAll = false;
    this.ProtectingForceField = null;
    this.ProtectingHumanOnlyAttackReducingForceField = null;
    this.NearbyMilitaryUnitStrength_UseOnlyInShipTacticsAndOnlyForIrreplaceables = Mat.Zero;
    this.AttackedByCount = 0;
    this.IsRadarJammed = false;
    #endregion

    if ( this.CurrentPlanet == null )
      return;
    // The rollup for this unit's own team on its current planet. Its Allied lists hold teammates
    // and its Enemy lists hold opponents.
    AIUnitRollup TeammateRollup = this.CurrentPlanet.TeamUnits[this.TeamNumber];
    if ( TeammateRollup == null )
      return; //sometimes this can be null if the host AI has not been initialized yet

    // Set before the enemy-count exit, so jamming is still recorded when no enemy units are
    // present.
    this.IsRadarJammed = TeammateRollup.EnemyRadarJammers.Count > 0;
    
    // With no enemies on the planet, counters and force fields are not evaluated and stay false or
    // null.
    if ( TeammateRollup.EnemyUnits.Count == 0 )
      return;

    #region check counters
    // This list and the next four use identical loops that differ only in the list read and the
    // flag set.
    List<AIUnit> TeammateList = TeammateRollup.AlliedCounterMissiles;
    for ( int i = 0; i < TeammateList.Count; i++ )
    {
      AIUnit Defender = TeammateList[i];
      if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
      {
        continue;
      }
      if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.UnitData.Immutable.CounterShooterRadius ) <= Defender.UnitData.Immutable.CounterShooterRadius )
      {
        this.IsProtectedByCounterMissiles = true;
        break;
      }
    }

    TeammateList = TeammateRollup.AlliedCounterSnipers;
    for ( int i = 0; i < TeammateList.Count; i++ )
    {
      AIUnit Defender = TeammateList[i];
      if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
      {
        continue;
      }
      if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.UnitData.Immutable.CounterShooterRadius ) <= Defender.UnitData.Immutable.CounterShooterRadius )
      {
        this.IsProtectedByCounterSnipers = true;
        break;
      }
    }

    TeammateList = TeammateRollup.AlliedCounterNegativeEnergy;
    for ( int i = 0; i < TeammateList.Count; i++ )
    {
      AIUnit Defender = TeammateList[i];
      if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
      {
        continue;
      }
      if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.UnitData.Immutable.CounterShooterRadius ) <= Defender.UnitData.Immutable.CounterShooterRadius )
      {
        this.IsProtectedByCounterDarkMatter = true;
        break;
      }
    }

    TeammateList = TeammateRollup.AlliedLaserReducers;
    for ( int i = 0; i < TeammateList.Count; i++ )
    {
      AIUnit Defender = TeammateList[i];
      if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
      {
        continue;
      }
      if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.UnitData.Immutable.CounterShooterRadius ) <= Defender.UnitData.Immutable.CounterShooterRadius )
      {
        this.IsProtectedByLaserReducers = true;
        break;
      }
    }

    TeammateList = TeammateRollup.AlliedCounterAll;
    for ( int i = 0; i < TeammateList.Count; i++ )
    {
      AIUnit Defender = TeammateList[i];
      if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
      {
        continue;
      }
      if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.UnitData.Immutable.CounterShooterRadius ) <= Defender.UnitData.Immutable.CounterShooterRadius )
      {
        this.IsProtectedByCounterAll = true;
        break;
      }
    }
    #endregion

    #region check forcefields
    // Units that generate force fields skip both force-field scans, so a generator is never
    // reported as protected by a field.
    if ( !this.UnitData.Immutable.CreatesForceField ) //if I create a forcefield, I can't be protected by them since I create a ripoff false positive -- with the CreatesForceField check, we altogether skip this for the things that do generation so we don't even need to do the IsForceFieldOn check in there
    {
      TeammateList = TeammateRollup.AlliedForceFields;
      // Only non-AI teams look for the attack-reducing field. A field qualifies if it is on or if
      // its type is a weak force field, and coverage uses the field's current radius.
      if ( !TeammateRollup.IsAITeam )
      {
        //look to see if there are any weak force fields nearby frist
        for ( int i = 0; i < TeammateList.Count; i++ )
        {
          AIUnit Defender = TeammateList[i];
          if ( !Defender.IsForceFieldOn && !Defender.UnitData.Immutable.IsWeakForceField )
            continue;
          if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
          {
            continue;
          }
          if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.CurrentForceFieldRadius ) <= Defender.CurrentForceFieldRadius )
          {
            this.ProtectingHumanOnlyAttackReducingForceField = Defender;
            break;
          }
        }
      }

      // The main protecting field must be switched on. The first finished, in-radius field found
      // in list order wins.
      for ( int i = 0; i < TeammateList.Count; i++ )
      {
        AIUnit Defender = TeammateList[i];
        if ( !Defender.IsForceFieldOn )
          continue;
        if ( Defender.IsSelfBuilding || !Defender.IsBuyQueueEnabled ) // don't count things still building
        {
          continue;
        }
        if ( Mat.ApproxDistanceBetweenPointsFast( Defender.LocationCenter, this.LocationCenter, Defender.CurrentForceFieldRadius ) <= Defender.CurrentForceFieldRadius )
        {
          this.ProtectingForceField = Defender;
          break;
        }
      }
    }
    #endregion

    // Sums the strength of teammate military ships inside a square 12000 out on each axis. The
    // check is box-shaped, not a true distance: a ship at dx 11000 and dy 11000 counts, while one
    // at dx 11000 and dy 13000 is skipped.
    if ( CalculateNearbyUnitStrength )
    {
      #region calc nearby unit strength
      List<AIUnit> TeammateMilitaryShips = TeammateRollup.AlliedMilitaryShips;
      // The list is not filtered for this unit itself, so if this unit is in it, its own strength
      // is included at distance zero.
      int TeammateMilitaryShipsCount = TeammateRollup.AlliedMilitaryShips.Count;
      int CheckX = this.LocationCenter.X;
      int CheckY = this.LocationCenter.Y;
      int CheckAnyTeammateShipXLocation;
      int CheckAnyTeammateShipYLocation;
      for ( int i = 0; i < TeammateMilitaryShipsCount; i++ )
      {
        AIUnit Teammate = TeammateMilitaryShips[i];
        CheckAnyTeammateShipXLocation = Teammate.LocationCenter.X - CheckX;
        if ( CheckAnyTeammateShipXLocation < 0 )
          CheckAnyTeammateShipXLocation = -CheckAnyTeammateShipXLocation;
        if ( CheckAnyTeammateShipXLocation > 12000 )
          continue;
        CheckAnyTeammateShipYLocation = Teammate.LocationCenter.Y - CheckY;
        if ( CheckAnyTeammateShipYLocation < 0 )
          CheckAnyTeammateShipYLocation = -CheckAnyTeammateShipYLocation;
        if ( CheckAnyTeammateShipYLocation > 12000 )
          continue;
        //NOTE: that's not distance, it's box-shaped

        if ( Teammate.CloakingLevel == CloakingLevel.Full ) continue;
        if ( Teammate.IsSelfBuilding ) continue;
        this.NearbyMilitaryUnitStrength_UseOnlyInShipTacticsAndOnlyForIrreplaceables += Teammate.GetCurrentStrength( true );
      }
      #endregion
    }
  }

  /// <summary>
  /// Starts from the type's base power, which takes into account armor boosts, raw health and the
  /// covering force field or exo-shield (in that preference). It then applies, in order, the armor
  /// multiplier, the low-health multiplier, the attacker's munitions boost, the AI-only priority
  /// bonuses and the laser or force-field quartering. The flags used here must come from a prior
  /// RecalculateIsProtectedBy.
  /// </summary>
  public int GetAttackPowerAgainstThis( AIUnit AttackingObject, bool IncludeTypeBonuses )
  {    
    int result = this.UnitData.GetAttackPowerAgainstThis( AttackingObject, this.EffectiveArmorBoostedCount, 0, this.GetHealth(false), this.ProtectingForceField ?? this.ExoShieldUnit );

    // The multiplier is the square root of 100 × armor, times the boost count when positive,
    // clamped to the attacker's minimum and maximum. For example, 20 × 2 boosts gives 40, which a
    // maximum of 30 clamps to 30, so the result is ×30.
    if ( AttackingObject.UnitData.Immutable.AttackMultipliedByTargetArmor )
    {
      int armorMod;
      if ( this.EffectiveArmorBoostedCount > 0 )
      {
        armorMod = this.UnitData.SquareRootOf100TimesArmorRating * this.EffectiveArmorBoostedCount;
      }
      else
        armorMod = this.UnitData.SquareRootOf100TimesArmorRating;
      if ( armorMod < AttackingObject.UnitData.Immutable.MinimumAttackMultiplier )
        armorMod = AttackingObject.UnitData.Immutable.MinimumAttackMultiplier;
      if (armorMod > AttackingObject.UnitData.Immutable.MaximumAttackMultiplier)
        armorMod = AttackingObject.UnitData.Immutable.MaximumAttackMultiplier;

      result *= armorMod;
    }

    if ( AttackingObject.UnitData.Immutable.AttackIncreasesAsTargetHealthPercentGoesDown )
    {
      // The percent of health missing. With 250 of 1000 health, 25% remains, so the multiplier is
      // 75 before clamping. The 100L keeps health × 100 in long arithmetic.
      int healthMod = 100 - (int)(this.GetHealth(false) * 100L / this.UnitData.MaxHealth);
      if ( healthMod < AttackingObject.UnitData.Immutable.MinimumAttackMultiplier )
        healthMod = AttackingObject.UnitData.Immutable.MinimumAttackMultiplier;
      if ( healthMod > AttackingObject.UnitData.Immutable.MaximumAttackMultiplier )
        healthMod = AttackingObject.UnitData.Immutable.MaximumAttackMultiplier;

      result *= healthMod;
    }

    // The boost is applied in fixed point and converted back to int. A boost of 0.5 turns 200 into
    // 300.
    if ( AttackingObject.EffectiveMunitionsBoostedAmount.RawValue != 0L )
      result = ( (FInt)result * (AttackingObject.EffectiveMunitionsBoostedAmount + Mat.One)).ToInt();

    // The priority bonuses raise the apparent value of hitting important targets: ×15 for an AI
    // home command station, ×5 for other command stations and advanced production, and ×3 for
    // docks, constructors and silos. The resource ×2 below is applied on top of any of these.
    if ( IncludeTypeBonuses )
    {
      //now this bit is unique to the AI AND provides bonuses to keeping important things alive
      if ( this.UnitData.Immutable.IsAIHomeCommandStation )
        result *= 15;
      else if ( this.UnitData.Immutable.ShipType == ShipType.Command_Station )
        result *= 5;
      else
        switch ( this.Type )
        {
          case ForegroundObjectType.AdvancedFactory:
          case ForegroundObjectType.AdvancedStarshipConstructor:
            result *= 5;
            break;
          case ForegroundObjectType.SpaceDock:
          case ForegroundObjectType.StarshipConstructor:
          case ForegroundObjectType.MissileSilo:
            result *= 3;
            break;
        }
      switch ( this.UnitData.Immutable.ShipType )
      {
        case ShipType.Resource:
          result *= 2;
          break;
      }
    }

    // Integer division. When both reductions apply, the result is divided by 16 overall, so small
    // values can drop to 0.
    if ( this.IsProtectedByLaserReducers && AttackingObject.UnitData.Immutable.ShotIsLazer )
      result /= 4;
    if ( AttackingObject.ProtectingHumanOnlyAttackReducingForceField != null )
      result /= 4;

    return result;
  }

  /// <summary>
  /// Returns true when the type's attack bonus against this unit is below 1, or when base power
  /// (before the multipliers in GetAttackPowerAgainstThis) is zero or less.
  /// </summary>
  public bool GetHasAttackPenaltyAgainstThis( AIUnit AttackingObject )
  {
    FInt bonus = this.UnitData.GetAttackBonusAgainstThis( AttackingObject.UnitData );
    if ( bonus < Mat.One )
      return true;

    int powerAgainstThis = this.UnitData.GetAttackPowerAgainstThis( AttackingObject, this.EffectiveArmorBoostedCount, 0, this.GetHealth(false), ( this.ProtectingForceField ?? this.ExoShieldUnit) );
    if ( powerAgainstThis <= 0 )
      return true;
    
    return false;
  }

  #region unit Sending

  /// <summary>
  /// Runs on the game host. Dead, removed and unowned objects are not sent. Everything is copied
  /// into a value-type snapshot, so the AI side works from a fixed picture, and the snapshot is
  /// queued for ParseDataIntoAILoop.
  /// </summary>
  public static void SendStateToAI( ForegroundObject obj )
  {
    if ( obj == null )
      return;
    // Cleared before the guards, so the refresh request is dropped even when nothing is sent.
    obj.IsAIRefreshNeededNonSim = false;

    if ( obj.UnitData.PlayerNumber < 0 )
      return;
    if ( !Game.Instance.IsGameHostNonSim )
      return;
    if ( obj.Health <= 0 || obj.ToBeRemoved )
      return;

    AIUnit.AIUnitUpdate unitUpdate;
    unitUpdate.PlayerNumber = obj.UnitData.PlayerNumber;
    unitUpdate.FgObjectNumber = obj.FGObjectNumber;
    unitUpdate.ExistedSinceGameSecond = obj.ExistedSinceGameSecond;
    unitUpdate.Type = obj.UnitData.Immutable.Type;
    unitUpdate.LocationCenter = obj.LocationCenter;
    unitUpdate.DestinationPoint = obj.DestinationPoint;
    // A cold-storage planet takes precedence over the current planet, and -1 means neither is set.
    unitUpdate.PlanetNumber = obj.ColdStoragePlanet != null ? obj.ColdStoragePlanet.PlanetNumber : ( obj.CurrentPlanet == null ? -1 : obj.CurrentPlanet.PlanetNumber );
    unitUpdate.CloakingLevel = obj.CloakingLevel;
    unitUpdate.ActionStatus = obj.ActionStatus;
    // Only player-set kill targets are sent. Targets the object picked for itself leave -1.
    unitUpdate.ObjectToKillNumber = (obj.ObjectToKill != null && obj.ObjectToKillSetByPlayer) ? obj.ObjectToKill.FGObjectNumber : -1;
    unitUpdate.FirstTargetInKillQueueNumber = unitUpdate.ObjectToKillNumber;
    // With no player-set target, the first queued Attack command that has a target is used
    // instead.
    if (unitUpdate.FirstTargetInKillQueueNumber == -1 && obj.CurrentCommands != null && obj.CurrentCommands.Count > 0 )
    {
      //doesn't have a "kill this" flag, but this check is relatively cheap to run so we'll do it
      UnitCommand Command;
      for( int i = 0; i < obj.CurrentCommands.Count; i++ )
      {
        Command = obj.CurrentCommands[i];
        if ( Command.Type != UnitCommandType.Attack )
          continue;
        if ( Command.TargetObject == null )
          continue;
        unitUpdate.FirstTargetInKillQueueNumber = Command.TargetObject.FGObjectNumber;
        break; //keep the soonest one
      }
    }
    unitUpdate.Health = obj.Health;
    unitUpdate.CurrentForceFieldRadius = obj.CurrentForceFieldRadius;
    unitUpdate.GuardingObjectNumber = obj.GuardingObject == null ? -1 : obj.GuardingObject.FGObjectNumber;
    unitUpdate.BeingCoordinatedByGuardedObject = obj.CoordinatingShip != null && obj.CoordinatingShip == obj.GuardingObject;
    unitUpdate.NumberOfCoordinatedShips = obj.CoordinatedShips == null ? 0 : obj.CoordinatedShips.Count;
    unitUpdate.NumberOfTransportedShips = obj.TransportObjects == null ? 0 : obj.TransportObjects.Count;
    unitUpdate.CurrentCommandCount = obj.CurrentCommands == null ? 0 : obj.CurrentCommands.Count;
    unitUpdate.AIBehaviorType = obj.AIBehaviorType;
    unitUpdate.IsDestinationAIBlocking = obj.IsDestinationAIBlocking;
    unitUpdate.EngineDamage = obj.EngineDamage;
    unitUpdate.EffectiveMoveSpeed = obj.EffectiveMoveSpeed;
    unitUpdate.EffectiveArmorBoostedCount = obj.EffectiveArmorBoostedCount;
    unitUpdate.EffectiveMunitionsBoostedAmount = obj.EffectiveMunitionsBoostedAmount;
    unitUpdate.ContainedUnitsStrength = obj.LastContainedUnitsStrength;
    unitUpdate.IsForceFieldOn = obj.IsForceFieldOn;
    unitUpdate.IsSettledAtLocation = obj.IsSettledAtLocation;
    unitUpdate.HasUnitsInTractorBeam = obj.TractorBeamObjects != null && obj.TractorBeamObjects.Count > 0;
    unitUpdate.LastAngeredGameSecond = obj.LastAngeredGameSecond;
    unitUpdate.NextWormholePathPlanetNumber = -1;
    unitUpdate.UltimateWormholePathDestinationPlanetNumber = -1;
    // The next hop comes only from the first command, and only when it is a wormhole move to a
    // different planet. The loop below has no break, so the last wormhole command with a target
    // becomes the final destination. For example, with [Wormhole A, Move, Wormhole B], the next
    // hop is A and the final destination is B.
    if ( obj.CurrentCommands != null && obj.CurrentCommands.Count > 0 )
    {
      UnitCommand command = obj.CurrentCommands[0];
      if ( command.Type == UnitCommandType.Wormhole &&
           command.TargetPlanet != null &&
           command.TargetPlanet != obj.CurrentPlanet
         )
        unitUpdate.NextWormholePathPlanetNumber = command.TargetPlanet.PlanetNumber;
      else
        unitUpdate.NextWormholePathPlanetNumber = -1;//needs moving

      for ( int i = 0; i < obj.CurrentCommands.Count; i++ )
      {
        command = obj.CurrentCommands[i];
        if ( command.Type != UnitCommandType.Wormhole )
          continue;
        if ( command.TargetPlanet == null )
          continue;
        unitUpdate.UltimateWormholePathDestinationPlanetNumber = command.TargetPlanet.PlanetNumber;
      }
    }
    if ( obj.IsWaitingAtFocalPoint )
      unitUpdate.WaitPoint = obj.FocalPoint;
    else
      unitUpdate.WaitPoint = ZenmevelPoint.Create(0,0);
    unitUpdate.IsFreeRoaming = obj.IsFreeRoaming;
    unitUpdate.IsAttackMoving = obj.IsAttackMoving;
    unitUpdate.IsSelfBuilding = obj.IsSelfBuilding;
    unitUpdate.WasAIShipLastMarkedAsAttackOrThreatSim = obj.WasAIShipLastMarkedAsAttackOrThreatSim;
    unitUpdate.IsBuyQueueEnabled = obj.IsBuyQueueEnabled;
    // An exo-shield is reported only while its force field is on. Otherwise -1 is sent and the AI
    // side drops the link.
    unitUpdate.ExoShieldObjectNumber = obj.CurrentExoShield != null && obj.CurrentExoShield.IsForceFieldOn ? obj.CurrentExoShield.FGObjectNumber : -1;
    unitUpdate.TargetOfGalaxyWideChaseNumber = obj.TargetOfGalaxyWideChase == null ? -1 : obj.TargetOfGalaxyWideChase.FGObjectNumber;
    unitUpdate.LastAISyncCycle = obj.LastAISyncCycleNonSim;
    unitUpdate.LastAICommandExecutedBeforeSync = Game.Instance.LastAICommandNonSim;
    unitUpdate.SubroutineType = obj.SubroutineType;
    // Module types are sent only for units with a subroutine. Empty slots become None so that
    // positions still match slot indexes.
    if ( unitUpdate.SubroutineType != AISubroutineType.None && obj.Modules != null && obj.Modules.Length > 0 )
    {
      unitUpdate.ModuleTypes = new ForegroundObjectType[obj.Modules.Length];
      ForegroundObject Module;
      for ( int i = 0; i < obj.Modules.Length; i++ )
      {
        Module = obj.Modules[i];
        if ( Module == null )
          unitUpdate.ModuleTypes[i] = ForegroundObjectType.None;
        else
          unitUpdate.ModuleTypes[i] = Module.UnitData.Immutable.Type;
      }
    }
    else
      unitUpdate.ModuleTypes = null;

    // Queued rather than applied here. The AI side applies it later through ParseDataIntoAILoop.
    AILoop.Instance.QueueAIUnitUpdate( unitUpdate );
  }

  /// <summary>
  /// This struct holds fields that mirror the fields on the AIUnit class.  You can read about each of them above there.
  /// </summary>
  public struct AIUnitUpdate
  {
    //look in AIUnit for comments about all of these
    public int PlayerNumber;
    /// <summary>
    /// Each field carries the value of the AIUnit member with the matching name.
    /// GuardingObjectNumber, ExoShieldObjectNumber and Health feed GuardingUnitNumber,
    /// ExoShieldUnitNumber and health.
    /// </summary>
    public int FgObjectNumber;
    public int ExistedSinceGameSecond;
    public ForegroundObjectType Type;
    public ZenmevelPoint LocationCenter;
    public ZenmevelPoint DestinationPoint;
    public int PlanetNumber;
    public CloakingLevel CloakingLevel;
    public ActionStatus ActionStatus;
    public int ObjectToKillNumber;
    public int FirstTargetInKillQueueNumber;
    public int Health;
    public int CurrentForceFieldRadius;
    public int GuardingObjectNumber;
    public int ExoShieldObjectNumber;
    public bool BeingCoordinatedByGuardedObject;
    public int NumberOfCoordinatedShips;
    public int NumberOfTransportedShips;
    public int CurrentCommandCount;
    public AIBehaviorType AIBehaviorType;
    public bool IsDestinationAIBlocking;
    public int EngineDamage;
    public int EffectiveMoveSpeed;
    public int EffectiveArmorBoostedCount;
    public FInt EffectiveMunitionsBoostedAmount;
    public FInt ContainedUnitsStrength;
    public bool IsForceFieldOn;
    public bool IsSettledAtLocation;
    public bool HasUnitsInTractorBeam;
    public bool IsFreeRoaming;
    public bool IsAttackMoving;
    public int LastAngeredGameSecond;
    public int NextWormholePathPlanetNumber;
    public int UltimateWormholePathDestinationPlanetNumber;
    public ZenmevelPoint WaitPoint;
    public bool IsSelfBuilding;
    public bool WasAIShipLastMarkedAsAttackOrThreatSim;
    public bool IsBuyQueueEnabled;
    /// <summary>
    /// Passed only here. ReadStateAtAI resolves it straight to a reference without storing the
    /// number.
    /// </summary>
    public int TargetOfGalaxyWideChaseNumber;
    public int LastAISyncCycle;
    public int LastAICommandExecutedBeforeSync;
    public AISubroutineType SubroutineType;
    public ForegroundObjectType[] ModuleTypes;

    /// <summary>
    /// Applies one queued snapshot on the AI side. It ignores destroyed units, unknown players and
    /// records owned by a different player. Otherwise it creates the record if needed, copies the
    /// state in, and on first creation registers the unit with its player, hands over any pending
    /// initial missions and counts special types.
    /// </summary>
    public void ParseDataIntoAILoop()
    {
      // Detailed logging is on only for the one unit whose number matches the debug setting.
      bool DetailedLog = AILoop.Debug_LogAILogicConcerningUnitID == this.FgObjectNumber;
      if (DetailedLog)
        AILoop.debugBuffer_LogAILogicConcerningUnitID.Add( Environment.NewLine ).Add("***AIUnitUpdate.ParseDataIntoAILoop called with FGObjectNumber ").Add( this.FgObjectNumber ).Add( Environment.NewLine );

      //remember when you add a field above, add it to the two client functions above, and to the update function below
      if ( AILoop.Instance.globalUnitsRemoved.ContainsKey( this.FgObjectNumber ) )
      {
        if (DetailedLog)
          AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Skipping update because the number was in globalUnitsRemoved.").Add(Environment.NewLine);
        return; // don't allow updates from destroyed units
      }

      AIPlayer Player = AILoop.Instance.players[this.PlayerNumber];
      if ( Player == null )
      {
        if (DetailedLog)
          AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Skipping update because the player was null.").Add(Environment.NewLine);
        return; // not much point in this without a player to attach it to
      }
      AIUnit unit = AILoop.Instance.TryGetAIUnit(this.FgObjectNumber, true);
      bool IsFirstTimeSettingUpThisUnit = false;
      if (unit == null)
      {
        if (DetailedLog)
          AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Using update to create unit record for the first time.").Add(Environment.NewLine);
        unit = new AIUnit( this.FgObjectNumber );
        unit.ExistedSinceGameSecond = this.ExistedSinceGameSecond;
        // Registered in both the keyed table and the flat list before ReadStateAtAI runs.
        AILoop.Instance.globalUnitsInternal[ this.FgObjectNumber ] = unit;
        AILoop.Instance.globalUnitsList.Add( unit );
        IsFirstTimeSettingUpThisUnit = true;
      }
      else
      {
        // An existing record whose owner differs from the update is left untouched, so ownership
        // changes are not applied through this path.
        if ( unit.UnitData.PlayerNumber != Player.PlayerNumber )
        {
          //if this object id is now the wrong player, just exit
          if (DetailedLog)
            AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Found existing record, skipping update because the player number is wrong (update says ").Add(Player.PlayerNumber).Add(" but our record says ").Add(unit.UnitData.PlayerNumber).Add(").").Add(Environment.NewLine);
          return;
        }
        if (DetailedLog)
          AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Found existing record, performing update.").Add(Environment.NewLine);
      }

      // Captured around ReadStateAtAI, because that call overwrites SubroutineType.
      AISubroutineType PreviousSub = unit.SubroutineType;
      unit.ReadStateAtAI(this);
      AISubroutineType NowSub = unit.SubroutineType;

      if ( IsFirstTimeSettingUpThisUnit )
      {
        // Added to the player only after ReadStateAtAI, so Type, team and UnitData are already
        // filled.
        Player.AddUnit( unit );
        // Pending initial missions are taken once and removed from the table, and the table itself
        // is set to null when it empties. A second creation with the same number therefore finds
        // nothing.
        if ( SpecialAISubroutineLogic.InitialMissionTable != null && SpecialAISubroutineLogic.InitialMissionTable.ContainsKey( unit.FGObjectNumber ) )
        {
          unit.SubroutineMissions = SpecialAISubroutineLogic.InitialMissionTable[unit.FGObjectNumber];
          SpecialAISubroutineLogic.InitialMissionTable.Remove( unit.FGObjectNumber );
          if (SpecialAISubroutineLogic.InitialMissionTable.Count <= 0)
            SpecialAISubroutineLogic.InitialMissionTable = null;
        }
        // Increments a galaxy-wide count per type. The first unit of a type adds the key with
        // count 1.
        if (unit.UnitData.Immutable.ShouldBeTrackedInGalaxyWideCountsByType)
        {
          if (!AILoop.Instance.unitTypeCountsForSpecialTypesOnly.GetHasKey(unit.Type))
            AILoop.Instance.unitTypeCountsForSpecialTypesOnly.AddPair(unit.Type, 1);
          else
            AILoop.Instance.unitTypeCountsForSpecialTypesOnly.SetItemForKey(unit.Type, AILoop.Instance.unitTypeCountsForSpecialTypesOnly.GetItemForKey(unit.Type) + 1);
        }
      }

      //if the missions changed meaning what we should be doing, then we might need to completely reinit it
      if (
           !IsFirstTimeSettingUpThisUnit &&
           unit.SubroutineMissions != null &&
           PreviousSub != NowSub
         )
      {
        // A changed subroutine on an existing unit clears its missions, so old missions are not
        // run under the new subroutine.
        unit.SubroutineMissions.Clear();
      }
    }
  }


  #endregion

  #region Mission Updating

  /// <summary>
  /// Has the same guards as SendStateToAI. When missions exist, it queues an AI command that
  /// carries the object number and an array copy of its mission list.
  /// </summary>
  public static void SendMissionDataToAI( ForegroundObject obj )
  {
    if ( obj == null )
      return;
    obj.IsAIRefreshNeededNonSim = false;

    if ( obj.UnitData.PlayerNumber < 0 )
      return;
    if ( !Game.Instance.IsGameHostNonSim )
      return;
    if ( obj.Health <= 0 || obj.ToBeRemoved )
      return;

    if ( obj.SubroutineMissions != null && obj.SubroutineMissions.Count > 0 )
    {
      AILoop.Instance.QueueAICommand( AICommand.Create( AICommandType.SetInitialMissionsForUnit, new object[] { obj.FGObjectNumber, obj.SubroutineMissions.ToArray() } ) );
    }
  }

  #endregion



  /// <summary>
  /// Copies one snapshot onto this unit, logging each changed field when detailed logging is on.
  /// Player, team, type and UnitData are recomputed only when the player changed or the type or
  /// data is still unset. After the numbers are in place, CheckLinkedUnits and the lookups below
  /// rebuild the references.
  /// </summary>
  public void ReadStateAtAI(AIUnit.AIUnitUpdate unitUpdate)
  {
    bool DetailedLog = AILoop.Debug_LogAILogicConcerningUnitID == this.FGObjectNumber;
    //remember when you add a field above, add it to the two client functions above, and to the update function below
    int playerNumber = unitUpdate.PlayerNumber;
    if ( playerNumber < 0 )
      playerNumber = 8;
    if ( this.PlayerNumber != playerNumber || this.Type == ForegroundObjectType.None || this.UnitData == null )
    {
      if (DetailedLog && this.PlayerNumber != playerNumber)
        AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("PlayerNumber: ").Add(this.PlayerNumber).Add(" => ").Add(playerNumber).Add(Environment.NewLine);
      this.PlayerNumber = playerNumber;
      int teamNumber = AIPlayer.PlayerToTeam( this.PlayerNumber );
      if (DetailedLog && this.TeamNumber != teamNumber)
        AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("TeamNumber: ").Add(this.TeamNumber).Add(" => ").Add(teamNumber).Add(Environment.NewLine);
      this.TeamNumber = teamNumber;
      if (DetailedLog && this.Type != unitUpdate.Type)
        AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Type: ").Add(this.Type.ToString()).Add(" => ").Add(unitUpdate.Type.ToString()).Add(Environment.NewLine);
      this.Type = unitUpdate.Type;
      // UnitData is taken from the owning player's table indexed by Type. If that player is
      // missing, UnitData stays as before, which on a new record means null.
      if ( this.PlayerNumber >= 0 && AILoop.Instance.players[this.PlayerNumber] != null )
        this.UnitData = AILoop.Instance.players[this.PlayerNumber].UnitTypes[(int)this.Type];//we assume that any given single AIPlayer object only has to carry around a single team, which should be a reasonable assumption
    }
    if (DetailedLog && this.LocationCenter != unitUpdate.LocationCenter)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("LocationCenter: ").Add(this.LocationCenter.ToString()).Add(" => ").Add(unitUpdate.LocationCenter.ToString()).Add(Environment.NewLine);
    this.LocationCenter = unitUpdate.LocationCenter;
    if (DetailedLog && this.DestinationPoint != unitUpdate.DestinationPoint)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("DestinationPoint: ").Add(this.DestinationPoint.ToString()).Add(" => ").Add(unitUpdate.DestinationPoint.ToString()).Add(Environment.NewLine);
    this.DestinationPoint = unitUpdate.DestinationPoint;
    if (DetailedLog && this.CloakingLevel != unitUpdate.CloakingLevel)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("CloakingLevel: ").Add(this.CloakingLevel.ToString()).Add(" => ").Add(unitUpdate.CloakingLevel.ToString()).Add(Environment.NewLine);
    this.CloakingLevel = unitUpdate.CloakingLevel;
    if (DetailedLog && this.ActionStatus != unitUpdate.ActionStatus)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("ActionStatus: ").Add(this.ActionStatus.ToString()).Add(" => ").Add(unitUpdate.ActionStatus.ToString()).Add(Environment.NewLine);
    this.ActionStatus = unitUpdate.ActionStatus;
    if (DetailedLog && this.ObjectToKillNumber != unitUpdate.ObjectToKillNumber)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("ObjectToKillNumber: ").Add(this.ObjectToKillNumber).Add(" => ").Add(unitUpdate.ObjectToKillNumber).Add(Environment.NewLine);
    this.ObjectToKillNumber = unitUpdate.ObjectToKillNumber;
    if (DetailedLog && this.FirstTargetInKillQueueNumber != unitUpdate.FirstTargetInKillQueueNumber)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("FirstTargetInKillQueueNumber: ").Add(this.FirstTargetInKillQueueNumber).Add(" => ").Add(unitUpdate.FirstTargetInKillQueueNumber).Add(Environment.NewLine);
    this.FirstTargetInKillQueueNumber = unitUpdate.FirstTargetInKillQueueNumber;
    if (DetailedLog && this.health != unitUpdate.Health)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("Health: ").Add(this.health).Add(" => ").Add(unitUpdate.Health).Add(Environment.NewLine);
    this.health = unitUpdate.Health;
    if (DetailedLog && this.CurrentForceFieldRadius != unitUpdate.CurrentForceFieldRadius)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("CurrentForceFieldRadius: ").Add(this.CurrentForceFieldRadius).Add(" => ").Add(unitUpdate.CurrentForceFieldRadius).Add(Environment.NewLine);
    this.CurrentForceFieldRadius = unitUpdate.CurrentForceFieldRadius;
    if (DetailedLog && this.GuardingUnitNumber != unitUpdate.GuardingObjectNumber)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("GuardingUnitNumber: ").Add(this.GuardingUnitNumber).Add(" => ").Add(unitUpdate.GuardingObjectNumber).Add(Environment.NewLine);
    this.GuardingUnitNumber = unitUpdate.GuardingObjectNumber;
    if (DetailedLog && this.ExoShieldUnitNumber != unitUpdate.ExoShieldObjectNumber)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("ExoShieldUnitNumber: ").Add(this.ExoShieldUnitNumber).Add(" => ").Add(unitUpdate.ExoShieldObjectNumber).Add(Environment.NewLine);
    this.ExoShieldUnitNumber = unitUpdate.ExoShieldObjectNumber;
    if (DetailedLog && this.BeingCoordinatedByGuardedObject != unitUpdate.BeingCoordinatedByGuardedObject)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("BeingCoordinatedByGuardedObject: ").Add(this.BeingCoordinatedByGuardedObject).Add(" => ").Add(unitUpdate.BeingCoordinatedByGuardedObject).Add(Environment.NewLine);
    this.BeingCoordinatedByGuardedObject = unitUpdate.BeingCoordinatedByGuardedObject;
    if (DetailedLog && this.NumberOfCoordinatedShips != unitUpdate.NumberOfCoordinatedShips)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("NumberOfCoordinatedShips: ").Add(this.NumberOfCoordinatedShips).Add(" => ").Add(unitUpdate.NumberOfCoordinatedShips).Add(Environment.NewLine);
    this.NumberOfCoordinatedShips = unitUpdate.NumberOfCoordinatedShips;
    if (DetailedLog && this.NumberOfTransportedShips != unitUpdate.NumberOfTransportedShips)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("NumberOfTransportedShips: ").Add(this.NumberOfTransportedShips).Add(" => ").Add(unitUpdate.NumberOfTransportedShips).Add(Environment.NewLine);
    this.NumberOfTransportedShips = unitUpdate.NumberOfTransportedShips;
    if (DetailedLog && this.CurrentCommandCount != unitUpdate.CurrentCommandCount)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("CurrentCommandCount: ").Add(this.CurrentCommandCount).Add(" => ").Add(unitUpdate.CurrentCommandCount).Add(Environment.NewLine);
    this.CurrentCommandCount = unitUpdate.CurrentCommandCount;
    if (DetailedLog && this.AIBehaviorType != unitUpdate.AIBehaviorType)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("AIBehaviorType: ").Add(this.AIBehaviorType.ToString()).Add(" => ").Add(unitUpdate.AIBehaviorType.ToString()).Add(Environment.NewLine);
    this.AIBehaviorType = unitUpdate.AIBehaviorType;
    if (DetailedLog && this.IsDestinationAIBlocking != unitUpdate.IsDestinationAIBlocking)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsDestinationAIBlocking: ").Add(this.IsDestinationAIBlocking).Add(" => ").Add(unitUpdate.IsDestinationAIBlocking).Add(Environment.NewLine);
    this.IsDestinationAIBlocking = unitUpdate.IsDestinationAIBlocking;
    if (DetailedLog && this.PlanetNumber != unitUpdate.PlanetNumber)
    {
      AIPlanet planetToBeSet = AILoop.Instance.TryGetAIPlanet(unitUpdate.PlanetNumber);
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("PlanetNumber: ").Add(this.PlanetNumber).Add(" (").Add(this.CurrentPlanet == null ? "null" : this.CurrentPlanet.Name).Add(") => ").Add(unitUpdate.PlanetNumber).Add(" (").Add(planetToBeSet == null ? "null" : planetToBeSet.Name).Add(")").Add(Environment.NewLine);
    }
    // Goes through the property setter, after TeamNumber is set, so the unit is moved into the new
    // planet's rollup for its current team.
    this.PlanetNumber = unitUpdate.PlanetNumber;
    if (DetailedLog && this.EngineDamage != unitUpdate.EngineDamage)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("EngineDamage: ").Add(this.EngineDamage).Add(" => ").Add(unitUpdate.EngineDamage).Add(Environment.NewLine);
    this.EngineDamage = unitUpdate.EngineDamage;
    if (DetailedLog && this.EffectiveMoveSpeed != unitUpdate.EffectiveMoveSpeed)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("EffectiveMoveSpeed: ").Add(this.EffectiveMoveSpeed).Add(" => ").Add(unitUpdate.EffectiveMoveSpeed).Add(Environment.NewLine);
    this.EffectiveMoveSpeed = unitUpdate.EffectiveMoveSpeed;
    if (DetailedLog && this.EffectiveArmorBoostedCount != unitUpdate.EffectiveArmorBoostedCount)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("EffectiveArmorBoostedCount: ").Add(this.EffectiveArmorBoostedCount).Add(" => ").Add(unitUpdate.EffectiveArmorBoostedCount).Add(Environment.NewLine);
    this.EffectiveArmorBoostedCount = unitUpdate.EffectiveArmorBoostedCount;
    if (DetailedLog && this.EffectiveMunitionsBoostedAmount != unitUpdate.EffectiveMunitionsBoostedAmount)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("EffectiveMunitionsBoostedAmount: ").Add(this.EffectiveMunitionsBoostedAmount.ReadableString).Add(" => ").Add(unitUpdate.EffectiveMunitionsBoostedAmount.ReadableString).Add(Environment.NewLine);
    this.EffectiveMunitionsBoostedAmount = unitUpdate.EffectiveMunitionsBoostedAmount;
    if (DetailedLog && this.ContainedUnitsStrength != unitUpdate.ContainedUnitsStrength)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("ContainedUnitsStrength: ").Add(this.ContainedUnitsStrength.ReadableString).Add(" => ").Add(unitUpdate.ContainedUnitsStrength.ReadableString).Add(Environment.NewLine);
    this.ContainedUnitsStrength = unitUpdate.ContainedUnitsStrength;
    if (DetailedLog && this.IsForceFieldOn != unitUpdate.IsForceFieldOn)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsForceFieldOn: ").Add(this.IsForceFieldOn).Add(" => ").Add(unitUpdate.IsForceFieldOn).Add(Environment.NewLine);
    this.IsForceFieldOn = unitUpdate.IsForceFieldOn;
    if (DetailedLog && this.IsSettledAtLocation != unitUpdate.IsSettledAtLocation)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsSettledAtLocation: ").Add(this.IsSettledAtLocation).Add(" => ").Add(unitUpdate.IsSettledAtLocation).Add(Environment.NewLine);
    this.IsSettledAtLocation = unitUpdate.IsSettledAtLocation;
    if (DetailedLog && this.HasUnitsInTractorBeam != unitUpdate.HasUnitsInTractorBeam)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("HasUnitsInTractorBeam: ").Add(this.HasUnitsInTractorBeam).Add(" => ").Add(unitUpdate.HasUnitsInTractorBeam).Add(Environment.NewLine);
    this.HasUnitsInTractorBeam = unitUpdate.HasUnitsInTractorBeam;
    if (DetailedLog && this.LastAngeredGameSecond != unitUpdate.LastAngeredGameSecond)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("LastAngeredGameSecond: ").Add(this.LastAngeredGameSecond).Add(" => ").Add(unitUpdate.LastAngeredGameSecond).Add(Environment.NewLine);
    this.LastAngeredGameSecond = unitUpdate.LastAngeredGameSecond;
    if (DetailedLog && this.IsFreeRoaming != unitUpdate.IsFreeRoaming)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsFreeRoaming: ").Add(this.IsFreeRoaming).Add(" => ").Add(unitUpdate.IsFreeRoaming).Add(Environment.NewLine);
    this.IsFreeRoaming = unitUpdate.IsFreeRoaming;
    if (DetailedLog && this.IsAttackMoving != unitUpdate.IsAttackMoving)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsAttackMoving: ").Add(this.IsAttackMoving).Add(" => ").Add(unitUpdate.IsAttackMoving).Add(Environment.NewLine);
    this.IsAttackMoving = unitUpdate.IsAttackMoving;
    if (DetailedLog && this.IsSelfBuilding != unitUpdate.IsSelfBuilding)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsSelfBuilding: ").Add(this.IsSelfBuilding).Add(" => ").Add(unitUpdate.IsSelfBuilding).Add(Environment.NewLine);
    this.IsSelfBuilding = unitUpdate.IsSelfBuilding;
    if (DetailedLog && this.WasAIShipLastMarkedAsAttackOrThreatSim != unitUpdate.WasAIShipLastMarkedAsAttackOrThreatSim)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("WasAIShipLastMarkedAsAttackOrThreatSim: ").Add(this.WasAIShipLastMarkedAsAttackOrThreatSim).Add(" => ").Add(unitUpdate.WasAIShipLastMarkedAsAttackOrThreatSim).Add(Environment.NewLine);
    this.WasAIShipLastMarkedAsAttackOrThreatSim = unitUpdate.WasAIShipLastMarkedAsAttackOrThreatSim;
    if (DetailedLog && this.IsBuyQueueEnabled != unitUpdate.IsBuyQueueEnabled)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsBuyQueueEnabled: ").Add(this.IsBuyQueueEnabled).Add(" => ").Add(unitUpdate.IsBuyQueueEnabled).Add(Environment.NewLine);
    this.IsBuyQueueEnabled = unitUpdate.IsBuyQueueEnabled;
    if (DetailedLog && this.ExoShieldUnitNumber != unitUpdate.ExoShieldObjectNumber)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("ExoShieldUnitNumber: ").Add(this.ExoShieldUnitNumber).Add(" => ").Add(unitUpdate.ExoShieldObjectNumber).Add(Environment.NewLine);
    this.ExoShieldUnitNumber = unitUpdate.ExoShieldObjectNumber;
    if (DetailedLog && this.LastAISyncCycle != unitUpdate.LastAISyncCycle)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("LastAISyncCycle: ").Add(this.LastAISyncCycle).Add(" => ").Add(unitUpdate.LastAISyncCycle).Add(Environment.NewLine);
    this.LastAISyncCycle = unitUpdate.LastAISyncCycle;
    if (DetailedLog && this.LastAICommandExecutedBeforeSync != unitUpdate.LastAICommandExecutedBeforeSync)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("LastAICommandExecutedBeforeSync: ").Add(this.LastAICommandExecutedBeforeSync).Add(" => ").Add(unitUpdate.LastAICommandExecutedBeforeSync).Add(Environment.NewLine);
    this.LastAICommandExecutedBeforeSync = unitUpdate.LastAICommandExecutedBeforeSync;
    if (DetailedLog && this.SubroutineType != unitUpdate.SubroutineType)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("SubroutineType: ").Add(this.SubroutineType.ToString()).Add(" => ").Add(unitUpdate.SubroutineType.ToString()).Add(Environment.NewLine);
    this.SubroutineType = unitUpdate.SubroutineType;
    // A null or empty module array in the update keeps the existing ModuleTypes.
    if ( unitUpdate.ModuleTypes != null && unitUpdate.ModuleTypes.Length > 0 )
    {
      this.ModuleTypes = unitUpdate.ModuleTypes;
    }

    // Runs after GuardingUnitNumber and ExoShieldUnitNumber are updated, so those links follow the
    // new numbers.
    this.CheckLinkedUnits();

    //this one is not passed in the unit update, because it is evaluated on the AI side
    AIUnit oldObjectToKill = this.ObjectToKill;
    this.ObjectToKill = AILoop.Instance.TryGetAIUnit( this.ObjectToKillNumber, false );
    if (DetailedLog && oldObjectToKill != this.ObjectToKill)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("ObjectToKill: ").Add(oldObjectToKill == null ? "null" : oldObjectToKill.FGObjectNumber + " " + oldObjectToKill.UnitData.Immutable.Type.ToString()).Add(" => ").Add(this.ObjectToKill == null ? "null" : this.ObjectToKill.FGObjectNumber + " " + this.ObjectToKill.UnitData.Immutable.Type.ToString()).Add(Environment.NewLine);
    AIUnit oldFirstTargetInKillQueue = this.FirstTargetInKillQueue;
    this.FirstTargetInKillQueue = AILoop.Instance.TryGetAIUnit( this.FirstTargetInKillQueueNumber, false );
    if (DetailedLog && oldFirstTargetInKillQueue != this.FirstTargetInKillQueue)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("FirstTargetInKillQueue: ").Add(oldFirstTargetInKillQueue == null ? "null" : oldFirstTargetInKillQueue.FGObjectNumber + " " + oldFirstTargetInKillQueue.UnitData.Immutable.Type.ToString()).Add(" => ").Add(this.FirstTargetInKillQueue == null ? "null" : this.FirstTargetInKillQueue.FGObjectNumber + " " + this.FirstTargetInKillQueue.UnitData.Immutable.Type.ToString()).Add(Environment.NewLine);
    // True when the kill target is any command station or an AISuperFortress. It becomes false
    // when there is no kill target.
    bool PreviousIsAttackingCommandStation = this.IsAttackingCommandStation;
    if ( this.ObjectToKill != null )
      this.IsAttackingCommandStation = this.ObjectToKill.UnitData.Immutable.ShipType == ShipType.Command_Station || this.ObjectToKill.UnitData.Immutable.Type == ForegroundObjectType.AISuperFortress;
    else
      this.IsAttackingCommandStation = false;
    if (DetailedLog && PreviousIsAttackingCommandStation != this.IsAttackingCommandStation)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("IsAttackingCommandStation: ").Add(PreviousIsAttackingCommandStation).Add(" => ").Add(this.IsAttackingCommandStation).Add(Environment.NewLine);

    AIUnit PreviousTargetOfGalaxyWideChase = this.TargetOfGalaxyWideChase;
    int TargetOfGalaxyWideChaseNumber = unitUpdate.TargetOfGalaxyWideChaseNumber;
    this.TargetOfGalaxyWideChase = AILoop.Instance.TryGetAIUnit( TargetOfGalaxyWideChaseNumber, false );
    if (DetailedLog && PreviousTargetOfGalaxyWideChase != this.TargetOfGalaxyWideChase)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("TargetOfGalaxyWideChase: ").Add(PreviousTargetOfGalaxyWideChase == null ? "null" : PreviousTargetOfGalaxyWideChase.FGObjectNumber + " " + PreviousTargetOfGalaxyWideChase.UnitData.Immutable.Type.ToString()).Add(" => ").Add(this.TargetOfGalaxyWideChase == null ? "null" : this.TargetOfGalaxyWideChase.FGObjectNumber + " " + this.TargetOfGalaxyWideChase.UnitData.Immutable.Type.ToString()).Add(Environment.NewLine);

    AIPlanet PreviousNextWormholePathPlanet = this.NextWormholePathPlanet;
    this.NextWormholePathPlanetNumber = unitUpdate.NextWormholePathPlanetNumber;
    this.NextWormholePathPlanet = AILoop.Instance.TryGetAIPlanet( this.NextWormholePathPlanetNumber );
    if (DetailedLog && PreviousNextWormholePathPlanet != this.NextWormholePathPlanet)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("NextWormholePathPlanet: ").Add(PreviousNextWormholePathPlanet == null ? "null" : PreviousNextWormholePathPlanet.Name).Add(" => ").Add(this.NextWormholePathPlanet == null ? "null" : this.NextWormholePathPlanet.Name).Add(Environment.NewLine);

    AIPlanet PreviousUltimateWormholePathDestinationPlanet = this.UltimateWormholePathDestinationPlanet;
    this.UltimateWormholePathDestinationPlanetNumber = unitUpdate.UltimateWormholePathDestinationPlanetNumber;
    this.UltimateWormholePathDestinationPlanet = AILoop.Instance.TryGetAIPlanet( this.UltimateWormholePathDestinationPlanetNumber );
    if (DetailedLog && PreviousUltimateWormholePathDestinationPlanet != this.UltimateWormholePathDestinationPlanet)
      AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("UltimateWormholePathDestinationPlanet: ").Add(PreviousUltimateWormholePathDestinationPlanet == null ? "null" : PreviousUltimateWormholePathDestinationPlanet.Name).Add(" => ").Add(this.UltimateWormholePathDestinationPlanet == null ? "null" : this.UltimateWormholePathDestinationPlanet.Name).Add(Environment.NewLine);

    if (DetailedLog && this.WaitPoint != unitUpdate.WaitPoint)
        AILoop.debugBuffer_LogAILogicConcerningUnitID.Add("WaitPoint: ").Add(this.WaitPoint.ToString()).Add(" => ").Add(unitUpdate.WaitPoint.ToString()).Add(Environment.NewLine);
    this.WaitPoint = unitUpdate.WaitPoint;
    // A remembered "done waiting" planet is forgotten once the unit is on any other planet.
    if (this.DoneWaitingOnPlanetNumber >= 0 && this.DoneWaitingOnPlanetNumber != this.PlanetNumber)
      this.DoneWaitingOnPlanetNumber = -1;

    // Logged rather than thrown. Later combat methods read UnitData without checking it.
    if ( this.UnitData == null ) Debug.Log( "UnitData null on ship " + this.FGObjectNumber + ", of type " + this.Type + ", belonging to player " + this.PlayerNumber );
  }

  /// <summary>
  /// Brings GuardingUnit and ExoShieldUnit in line with their numbers. A stale guard link is
  /// dropped and this unit is removed from the old target's back-list. Then a positive number with
  /// no link is looked up, and the unit is added to the new target's back-list without duplicates.
  /// Numbers of 0 or less are never looked up.
  /// </summary>
  public void CheckLinkedUnits()
  {
    //refresh our links to units
    if ( this.GuardingUnit != null && this.GuardingUnit.FGObjectNumber != this.GuardingUnitNumber )
    {
      if ( this.GuardingUnit.ObjectsGuardingThis != null && this.GuardingUnit.ObjectsGuardingThis.Contains( this ) )
        this.GuardingUnit.ObjectsGuardingThis.Remove( this );
      this.GuardingUnit = null;
      this.BeingCoordinatedByGuardedObject = false;
    }
    // If the guarded unit is not known yet, the link stays null and coordination is cleared. Later
    // calls try the lookup again.
    if ( this.GuardingUnitNumber > 0 && this.GuardingUnit == null )
    {
      this.GuardingUnit = AILoop.Instance.TryGetAIUnit( this.GuardingUnitNumber, false );
      if ( this.GuardingUnit != null )
      {
        if ( this.GuardingUnit.ObjectsGuardingThis == null )
          this.GuardingUnit.ObjectsGuardingThis = new List<AIUnit>();
        if ( !this.GuardingUnit.ObjectsGuardingThis.Contains( this ) )
          this.GuardingUnit.ObjectsGuardingThis.Add( this );
      }
      else
        this.BeingCoordinatedByGuardedObject = false;
    }
    // The exo-shield link keeps no back-list, so dropping and resolving it only touches this unit.
    if ( this.ExoShieldUnit != null && this.ExoShieldUnit.FGObjectNumber != this.ExoShieldUnitNumber )
      this.ExoShieldUnit = null;
    if ( this.ExoShieldUnitNumber > 0 && this.ExoShieldUnit == null )
      this.ExoShieldUnit = AILoop.Instance.TryGetAIUnit( this.ExoShieldUnitNumber, false );
  }

  /// <summary>
  /// A type that can use wormholes still reports false while set as a strategic reserve.
  /// </summary>
  public bool GetEffectiveCanGoThroughWormholes()
  {
    if ( !this.UnitData.Immutable.CanGoThroughWormholes )
      return false;
    if ( this.AIBehaviorType == AIBehaviorType.StrategicReserve )
      return false; //if we're set to be a reserve, then we don't count as being able to go through wormholes any time somone asks
    
    return true;
  }

  /// <summary>
  /// True once the host reports executing a command numbered at least as high as the last one this
  /// unit sent. For example, after AppendMission records 57, this returns false until a sync
  /// carries 57 or more.
  /// </summary>
  public bool GetMayAcceptMoreCommands()
  {
    return this.LastAICommandExecutedBeforeSync >= this.LastAICommand;
  }
}
