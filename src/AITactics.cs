using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The AI thread's handling of its free ships (not guarding, no subroutine, normal or special
/// forces behaviour), one step per pass of AILoop: work out each planet's strengths, fight
/// enemies where it stands, send gathered threat against the weakest human planet it can
/// beat, call off attacks that have become hopeless, route special forces, scrap what is useless
/// and forget units that died without being removed. Orders go to the game as AI commands.
/// </summary>
public static class AITactics
{
    private static readonly List<AIUnit> temp_Units = new List<AIUnit>();

    #region Orders
    private static string GetIDString( List<AIUnit> Units )
    {
        StringBuilder ids = new StringBuilder();
        foreach ( AIUnit unit in Units )
        {
            if ( ids.Length > 0 )
                ids.Append( ',' );
            ids.Append( unit.FGObjectNumber );
        }
        return ids.ToString();
    }

    private static void Send( GameCommand Command, List<AIUnit> Units )
    {
        foreach ( AIUnit unit in Units )
            unit.LastAICommand = Command.AICommand;
        AILoop.Instance.RequestCommand( Command );
    }

    public static void Move( AIUnit Unit, ZenmevelPoint Point )
    {
        List<AIUnit> units = new List<AIUnit> { Unit };
        GameCommand command = GameCommand.Create( GameCommandType.SetMoveDestination, true );
        command.Fill( GetIDString( units ), Point.X, Point.Y, 0, 0, 0, 0 );
        Send( command, units );
    }

    /// <summary>
    /// Path is the planet numbers joined by ':' (AIRouting.ConvertPathToString); false when there
    /// is no path or no unit to send.
    /// </summary>
    public static bool SetWormholePath( AIUnit Unit, string Path )
    {
        return SetWormholePath( new List<AIUnit> { Unit }, Path );
    }

    public static bool SetWormholePath( List<AIUnit> Units, string Path )
    {
        if ( Units.Count == 0 || Path == "" )
            return false;
        GameCommand command = GameCommand.Create( GameCommandType.SetWormholePath, true );
        command.Fill( GetIDString( Units ), Path, 0, 0, 0 );
        Send( command, Units );
        return true;
    }

    public static bool Attack( List<AIUnit> Units, int TargetFGObjectNumber )
    {
        if ( Units.Count == 0 || TargetFGObjectNumber < 0 )
            return false;
        GameCommand command = GameCommand.Create( GameCommandType.SetAttackTarget, true );
        command.Fill( GetIDString( Units ), TargetFGObjectNumber.ToString(), 0, 0, 0 );
        Send( command, Units );
        return true;
    }

    /// <summary>
    /// How readily the AI takes on human strength: its highest difficulty over 7, between a half
    /// and two. Human strength is divided by it when judging an attack.
    /// </summary>
    public static FInt GetOverallAIEagernessToAttackMultiplier( AIPlayer Player )
    {
        FInt difficulty = Mat.Zero;
        foreach ( AIPlayer aiPlayer in AILoop.Instance.players )
        {
            if ( aiPlayer != null && aiPlayer.Type == PlayerType.AI && ( Player == null || aiPlayer == Player ) && aiPlayer.AIDifficulty > difficulty )
                difficulty = aiPlayer.AIDifficulty;
        }
        FInt eagerness = difficulty / 7;
        if ( eagerness < FInt.FromParts( 0, 500 ) )
            eagerness = FInt.FromParts( 0, 500 );
        if ( eagerness > (FInt)2 )
            eagerness = (FInt)2;
        return eagerness;
    }
    #endregion

    #region Unit tests
    private static bool GetIsAIUnit( AIUnit Unit )
    {
        AIPlayer player = Unit.PlayerNumber >= 0 ? AILoop.Instance.players[Unit.PlayerNumber] : null;
        return player != null && player.Type == PlayerType.AI;
    }

    /// <summary>
    /// An AI warship that is nobody's guard, runs no subroutine and has no order still on its way.
    /// </summary>
    private static bool GetIsFreeShip( AIUnit Unit, AIBehaviorType Behavior )
    {
        return GetIsAIUnit( Unit ) && Unit.CurrentPlanet != null && !Unit.IsSelfBuilding && Unit.UnitData != null
            && Unit.AIBehaviorType == Behavior && Unit.GuardingUnit == null && Unit.SubroutineType == AISubroutineType.None
            && Unit.EffectiveMoveSpeed > 0 && Unit.UnitData.AttackPower > 0 && !Unit.UnitData.Immutable.ShouldNeverBeConsideredAttackOrThreat
            && Unit.LastAICommand <= AILoop.Instance.LastAICommand;
    }

    private static bool GetIsHumanPlanet( AIPlanet Planet )
    {
        if ( Planet.ControllingPlayer < 0 )
            return false;
        AIPlayer owner = AILoop.Instance.players[Planet.ControllingPlayer];
        return owner != null && owner.Type != PlayerType.AI;
    }

    private static FInt GetStrength( List<AIUnit> Units )
    {
        FInt total = Mat.Zero;
        foreach ( AIUnit unit in Units )
            total += unit.GetCurrentStrength( true );
        return total;
    }
    #endregion

    /// <summary>
    /// Sums every planet's AI and human strength (mobile and static), the AI threat heading to
    /// or waiting at it, spreads human mobile strength to nearby planets, and refreshes what
    /// protects each unit.
    /// </summary>
    private static void RecalculatePlanetStrengths()
    {
        AILoop loop = AILoop.Instance;
        foreach ( AIPlanet planet in loop.globalPlanetsList )
        {
            planet.AIMobileStrength = Mat.Zero;
            planet.AIStaticStrength = Mat.Zero;
            planet.HumanMobileStrength = Mat.Zero;
            planet.HumanStaticStrength = Mat.Zero;
            planet.HumanNearbyMobileStrength = Mat.Zero;
            planet.AIThreatStrengthWaitingAgainstThis = Mat.Zero;
            planet.AIGalaxyWideChaseStrengthHeadingHere = Mat.Zero;
            planet.AINormalThreatWithoutWormholePathStrength = Mat.Zero;
        }
        foreach ( AIUnit unit in loop.globalUnitsList )
        {
            if ( unit.CurrentPlanet == null || unit.UnitData == null || unit.IsSelfBuilding )
                continue;
            FInt strength = unit.GetCurrentStrength( true );
            bool mobile = unit.EffectiveMoveSpeed > 0;
            if ( !GetIsAIUnit( unit ) )
            {
                if ( mobile )
                    unit.CurrentPlanet.HumanMobileStrength += strength;
                else
                    unit.CurrentPlanet.HumanStaticStrength += strength;
                continue;
            }
            if ( mobile )
                unit.CurrentPlanet.AIMobileStrength += strength;
            else
                unit.CurrentPlanet.AIStaticStrength += strength;
            if ( unit.TargetOfGalaxyWideChase != null && unit.TargetOfGalaxyWideChase.CurrentPlanet != null )
                unit.TargetOfGalaxyWideChase.CurrentPlanet.AIGalaxyWideChaseStrengthHeadingHere += strength;
            else if ( GetIsFreeShipIgnoringOrders( unit ) )
            {
                if ( unit.UltimateWormholePathDestinationPlanet != null )
                    unit.UltimateWormholePathDestinationPlanet.AIThreatStrengthWaitingAgainstThis += strength;
                else
                    unit.CurrentPlanet.AINormalThreatWithoutWormholePathStrength += strength;
            }
        }
        foreach ( AIPlanet planet in loop.globalPlanetsList )
            planet.ConsiderForNearbyStrengthPropogation();
        foreach ( AIUnit unit in loop.globalUnitsList )
        {
            if ( unit.CurrentPlanet != null && unit.UnitData != null && GetIsAIUnit( unit ) )
                unit.RecalculateIsProtectedBy( false );
        }
    }

    private static bool GetIsFreeShipIgnoringOrders( AIUnit Unit )
    {
        return Unit.AIBehaviorType == AIBehaviorType.Normal && Unit.GuardingUnit == null && Unit.SubroutineType == AISubroutineType.None
            && Unit.EffectiveMoveSpeed > 0 && Unit.UnitData.AttackPower > 0;
    }

    /// <summary>
    /// The free ships on each planet with enemies go after, in order, the enemy military with the
    /// least health, an irreplaceable, or any enemy.
    /// </summary>
    public static void ShipCombatTactics()
    {
        RecalculatePlanetStrengths();
        foreach ( AIPlanet planet in AILoop.Instance.globalPlanetsList )
        {
            AIUnitRollup rollup = planet.TeamUnits[1];
            if ( rollup.EnemyUnits.Count == 0 )
                continue;
            temp_Units.Clear();
            foreach ( AIUnit unit in rollup.AlliedUnits )
            {
                if ( unit.ObjectToKill == null && ( GetIsFreeShip( unit, AIBehaviorType.Normal ) || GetIsFreeShip( unit, AIBehaviorType.SpecialForces ) ) )
                    temp_Units.Add( unit );
            }
            if ( temp_Units.Count == 0 )
                continue;
            AIUnit target = null;
            foreach ( AIUnit enemy in rollup.EnemyToAIMilitary )
            {
                if ( target == null || enemy.GetHealth( true ) < target.GetHealth( true ) )
                    target = enemy;
            }
            if ( target == null && rollup.EnemyToAIIrreplaceables.Count > 0 )
                target = rollup.EnemyToAIIrreplaceables[0];
            if ( target == null )
                target = rollup.EnemyUnits[0];
            Attack( temp_Units, target.FGObjectNumber );
        }
    }

    /// <summary>
    /// The free threat gathered on each AI planet waits until it outweighs a human planet it can
    /// reach (judged by AIRouting's attack difficulty and the AI's eagerness), then goes there.
    /// </summary>
    public static void ShipWaiting()
    {
        RecalculatePlanetStrengths();
        FInt eagerness = GetOverallAIEagernessToAttackMultiplier( null );
        foreach ( AIPlanet planet in AILoop.Instance.globalPlanetsList )
        {
            if ( GetIsHumanPlanet( planet ) || planet.TeamUnits[1].EnemyUnits.Count > 0 )
                continue;
            temp_Units.Clear();
            foreach ( AIUnit unit in planet.TeamUnits[1].AlliedUnits )
            {
                if ( unit.UltimateWormholePathDestinationPlanet == null && GetIsFreeShip( unit, AIBehaviorType.Normal ) )
                    temp_Units.Add( unit );
            }
            FInt groupStrength = GetStrength( temp_Units );
            if ( groupStrength <= Mat.Zero )
                continue;

            AIRouting.AssignAttackDifficultyValuesToAllPlanetsFrom( planet, groupStrength );
            AIPlanet best = null;
            foreach ( AIPlanet candidate in AILoop.Instance.globalPlanetsList )
            {
                if ( candidate == planet || candidate.IsObstacle || !GetIsHumanPlanet( candidate ) )
                    continue;
                if ( candidate.GetHumanLocalAndNearbyMobileStrength() / eagerness >= groupStrength )
                    continue;
                if ( best == null || candidate.WorkingDifficultyOfAttackingThisPlanet < best.WorkingDifficultyOfAttackingThisPlanet )
                    best = candidate;
            }
            if ( best == null )
                continue;
            List<AIPlanet> path = AIRouting.FindShortestPathBetweenPlanets( planet, best, true );
            if ( path.Count > 0 )
                SetWormholePath( new List<AIUnit>( temp_Units ), AIRouting.ConvertPathToString( path ) );
        }
    }

    /// <summary>
    /// Threat on its way to a planet whose human defence has grown past twice the strength heading
    /// there stops where it is.
    /// </summary>
    public static void CheckForCancellingNormalThreatWormholePaths()
    {
        foreach ( AIUnit unit in AILoop.Instance.globalUnitsList )
        {
            AIPlanet destination = unit.UltimateWormholePathDestinationPlanet;
            if ( destination == null || !GetIsFreeShip( unit, AIBehaviorType.Normal ) )
                continue;
            if ( destination.GetHumanLocalAndNearbyMobileStrength() > destination.AIThreatStrengthWaitingAgainstThis * 2 )
                Move( unit, unit.LocationCenter );
        }
    }

    /// <summary>
    /// The simulation itself folds crowds of idle AI ships into carriers (see the game's turn
    /// logic), so there is nothing for the AI thread to add.
    /// </summary>
    public static void CarrierCreationChecks()
    {
    }

    /// <summary>
    /// Special forces head for the planet the game picked for them, or back to one of their rally
    /// posts when it has picked none.
    /// </summary>
    public static void ShipNonCombatTactics()
    {
        AIPlanet target = AILoop.Instance.TryGetAIPlanet( AILoop.Instance.CurrentSpecialForcesTargetPlanetID );
        foreach ( AIUnit unit in AILoop.Instance.globalUnitsList )
        {
            if ( unit.UltimateWormholePathDestinationPlanet != null || unit.TeamNumber != 1 || !GetIsFreeShip( unit, AIBehaviorType.SpecialForces ) )
                continue;
            AIPlanet destination = target;
            AIPlayer player = AILoop.Instance.players[unit.PlayerNumber];
            if ( destination == null && player.SpecialForcesRallyPosts.Count > 0 )
                destination = player.SpecialForcesRallyPosts[unit.FGObjectNumber % player.SpecialForcesRallyPosts.Count].CurrentPlanet;
            if ( destination == null || destination == unit.CurrentPlanet )
                continue;
            SetWormholePath( unit, AIRouting.ConvertPathToString( AIRouting.FindShortestPathBetweenPlanets( unit.CurrentPlanet, destination, true ) ) );
        }
    }

    /// <summary>
    /// Scraps unarmed, mobile AI ships with no role (no guard post, no subroutine, normal
    /// behaviour) that sit on a human planet, where they can only be picked off.
    /// </summary>
    public static void CleanupShips()
    {
        foreach ( AIUnit unit in AILoop.Instance.globalUnitsList )
        {
            if ( !GetIsAIUnit( unit ) || unit.CurrentPlanet == null || unit.UnitData == null || !GetIsHumanPlanet( unit.CurrentPlanet ) )
                continue;
            if ( unit.UnitData.AttackPower > 0 || unit.EffectiveMoveSpeed <= 0 || unit.GuardingUnit != null || unit.SubroutineType != AISubroutineType.None
                || unit.AIBehaviorType != AIBehaviorType.Normal || unit.NumberOfTransportedShips > 0 || unit.LastAICommand > AILoop.Instance.LastAICommand )
                continue;
            AIRouting.AIScrapShip( unit );
        }
    }

    /// <summary>
    /// Forgets units whose last update says they have no health left, for when the removal
    /// itself never arrived.
    /// </summary>
    public static void CheckForLatentRemovals()
    {
        temp_Units.Clear();
        foreach ( AIUnit unit in AILoop.Instance.globalUnitsList )
        {
            if ( unit.GetHealth( false ) == 0 )
                temp_Units.Add( unit );
        }
        foreach ( AIUnit unit in temp_Units )
            AILoop.Instance.RemoveUnit( unit.FGObjectNumber, true );
        temp_Units.Clear();
    }
}
