using Zenmevel.Universal;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Event attacks ("exos"): armadas that appear at an AI planet and go after chosen human targets,
/// paid for from a budget. Each unit type with an EventAttackTier costs the reference cost of its
/// tier (100 at tier 1, doubling per tier, a quarter more per sub-tier). The armada is worked out
/// on every machine from the sim random numbers, and the host sends it as a SpawnEventAttack
/// command. Also holds the target and planet searches the story and faction logic share.
/// </summary>
public class EventAttackLogic
{
    public static readonly EventAttackLogic Instance = new EventAttackLogic();

    private EventAttackLogic()
    {
    }

    #region Composition
    public static int GetReferenceCostForTier( int Tier, int SubTier )
    {
        int tierCost = 100 << Math.Max( 0, Tier - 1 );
        return tierCost + ( tierCost >> 2 ) * SubTier;
    }

    /// <summary>
    /// Entries are "type,count" joined by '$'; Counter adds up the units, which the command needs
    /// (as a negative number) to hand out object numbers.
    /// </summary>
    public static void AddEntryToCompositionStringBuilder( StringBuilder Builder, ForegroundObjectType Type, int Count, ref int Counter )
    {
        if ( Count <= 0 )
            return;
        if ( Builder.Length > 0 )
            Builder.Append( '$' );
        Builder.Append( (int)Type ).Append( ',' ).Append( Count );
        Counter += Count;
    }

    private static int GetExoCost( ForegroundUnitType UnitType )
    {
        return GetReferenceCostForTier( UnitType.Immutable.EventAttackTier, UnitType.Immutable.EventAttackSubTier );
    }

    /// <summary>
    /// The unit types exos may use, cheapest first.
    /// </summary>
    private static List<ForegroundUnitType> GetExoEligibleTypes()
    {
        List<ForegroundUnitType> result = new List<ForegroundUnitType>();
        foreach ( ForegroundUnitType unitType in DatabaseContent.UnitTypes )
        {
            if ( unitType != null && unitType.Immutable.EventAttackTier > 0 && !unitType.Immutable.IsNotEligibleForExosDespiteHavingAnEventAttackTier )
                result.Add( unitType );
        }
        result.Sort( ( a, b ) => GetExoCost( a ).CompareTo( GetExoCost( b ) ) );
        return result;
    }

    /// <summary>
    /// Buys random affordable types from Types until the budget or the population left runs out;
    /// gives back the budget left.
    /// </summary>
    private static int SpendOnRandomTypes( ZenmevelSparseLookup<ForegroundObjectType, int> Result, List<ForegroundUnitType> Types, int Budget, ref int PopulationLeft,
        Func<ForegroundUnitType, int> CostOf, MersenneTwister Random )
    {
        List<ForegroundUnitType> affordable = new List<ForegroundUnitType>( Types );
        while ( PopulationLeft > 0 )
        {
            affordable.RemoveAll( t => CostOf( t ) > Budget || CostOf( t ) <= 0 );
            if ( affordable.Count == 0 )
                break;
            ForegroundUnitType pick = affordable[Random.Next( 0, affordable.Count )];
            Result[pick.Immutable.Type]++;
            Budget -= CostOf( pick );
            PopulationLeft--;
        }
        return Budget;
    }

    /// <summary>
    /// Picket forces are the cheapest types: a quarter of the budget for a normal armada, an
    /// eighth or a sixteenth for the small and tiny kinds. A lead-ship-heavy armada spends half on
    /// its dearest type first. No more than MaxPopulation units are bought. Costs are exo costs
    /// unless CostOf says otherwise.
    /// </summary>
    private static ZenmevelSparseLookup<ForegroundObjectType, int> ComposeArmada( int Budget, EventAttackCompositionType CompositionType, MersenneTwister Random,
        int MaxPopulation = int.MaxValue, Func<ForegroundUnitType, int> CostOf = null )
    {
        if ( CostOf == null )
            CostOf = GetExoCost;
        ZenmevelSparseLookup<ForegroundObjectType, int> result = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
        List<ForegroundUnitType> types = GetExoEligibleTypes();
        types.Sort( ( a, b ) => CostOf( a ).CompareTo( CostOf( b ) ) );
        if ( types.Count == 0 || MaxPopulation <= 0 )
            return result;
        int populationLeft = MaxPopulation;

        if ( CompositionType == EventAttackCompositionType.LeadShipHeavy && CostOf( types[types.Count - 1] ) > 0 )
        {
            ForegroundUnitType lead = types[types.Count - 1];
            int leadCount = Math.Min( populationLeft, Math.Max( 1, ( Budget / 2 ) / CostOf( lead ) ) );
            result[lead.Immutable.Type] += leadCount;
            Budget -= leadCount * CostOf( lead );
            populationLeft -= leadCount;
        }

        int picketShare = 0;
        switch ( CompositionType )
        {
            case EventAttackCompositionType.Normal:
            case EventAttackCompositionType.LeadShipHeavy:
                picketShare = Budget / 4;
                break;
            case EventAttackCompositionType.SmallPicketForce:
                picketShare = Budget / 8;
                break;
            case EventAttackCompositionType.TinyPicketForce:
                picketShare = Budget / 16;
                break;
        }
        if ( picketShare > 0 )
        {
            List<ForegroundUnitType> pickets = types.FindAll( t => CostOf( t ) == CostOf( types[0] ) );
            Budget -= picketShare - SpendOnRandomTypes( result, pickets, picketShare, ref populationLeft, CostOf, Random );
        }
        SpendOnRandomTypes( result, types, Budget, ref populationLeft, CostOf, Random );
        return result;
    }

    /// <summary>
    /// An exo-like set of units of the given composition, of up to MaxPopulation units and about
    /// StrengthBudget strength, for a carrier whose contents must be thinned.
    /// </summary>
    public ZenmevelSparseLookup<ForegroundObjectType, int> GetQuasiExoArmadaContents( int MaxPopulation, int StrengthBudget, EventAttackCompositionType CompositionType, MersenneTwister Random )
    {
        return ComposeArmada( StrengthBudget, CompositionType, Random, MaxPopulation, t => t.Strength.IntValue );
    }
    #endregion

    #region Sending
    private static Planet GetDefaultLaunchPlanet( MersenneTwister Random )
    {
        List<Planet> homeworlds = new List<Planet>();
        for ( int i = 8; i <= 9; i++ )
        {
            Planet homeworld = Game.Instance.players[i].AIPlayerOnly_GetHomeworld();
            if ( homeworld != null )
                homeworlds.Add( homeworld );
        }
        return homeworlds.Count == 0 ? null : homeworlds[Random.Next( 0, homeworlds.Count )];
    }

    /// <summary>
    /// Asks (on the host) for the armada to appear at the planet: at its command station, owned by
    /// the planet's AI, chasing the target (-1: none, they stay).
    /// </summary>
    private static void RequestSpawn( Planet From, int TargetFGObjectNumber, ZenmevelSparseLookup<ForegroundObjectType, int> Contents )
    {
        StringBuilder composition = new StringBuilder();
        int counter = 0;
        for ( int i = 0; i < Contents.GetPairCount(); i++ )
        {
            ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = Contents.GetPairByIndex( i );
            AddEntryToCompositionStringBuilder( composition, pair.Key, pair.Value, ref counter );
        }
        if ( counter == 0 || !Game.Instance.IsGameHostNonSim )
            return;
        int owner = From.ControllingPlayer >= 8 ? From.ControllingPlayer : 8;
        ZenmevelPoint at = From.OrbitalCommandStation != null ? From.OrbitalCommandStation.LocationCenter : ZenmevelPoint.Create( 0, 0 );
        GameCommand command = GameCommand.Create( GameCommandType.SpawnEventAttack, false );
        command.Fill( -counter, owner, From.PlanetNumber, at.X, at.Y, TargetFGObjectNumber, composition.ToString() );
        Game.Instance.RequestGameCommand( command );
    }

    private static void AnnounceToLocalPlayer( string Message )
    {
        if ( Game.Instance.renderer == null )
            return;
        ZenmevelGUIManager.Instance.AddLocalMessage( new TextLine( "", Message ?? Language.Current.GetValue( "EventAttackIncoming" ), FontType.ChatText, ColorMath.LightRed ) );
        Game.Instance.PlaySoundIfNotPlaying( "IncomingWaveAdded", SoundType.Interface );
    }

    /// <summary>
    /// Splits the budget over the targets: evenly against all of them, or with half against the
    /// first and the rest shared by the others, or (no coordination) all against one at random.
    /// </summary>
    public void SendEventAttack( List<ForegroundObject> Targets, int Budget, bool SuppressAnnouncement, string Announcement, ArmadaCoordinationType Coordination,
        EventAttackCompositionType CompositionType, MersenneTwister Random, Planet LaunchPlanet = null )
    {
        if ( Targets.Count == 0 || Budget <= 0 )
            return;
        Planet from = LaunchPlanet ?? GetDefaultLaunchPlanet( Random );
        if ( from == null )
            return;

        List<ForegroundObject> targets = new List<ForegroundObject>( Targets );
        List<int> budgets = new List<int>();
        switch ( Coordination )
        {
            case ArmadaCoordinationType.NoCoordination:
                targets = new List<ForegroundObject> { targets[Random.Next( 0, targets.Count )] };
                budgets.Add( Budget );
                break;
            case ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget:
                if ( targets.Count > 1 )
                {
                    budgets.Add( Budget / 2 );
                    for ( int i = 1; i < targets.Count; i++ )
                        budgets.Add( ( Budget - Budget / 2 ) / ( targets.Count - 1 ) );
                }
                else
                    budgets.Add( Budget );
                break;
            default:
                for ( int i = 0; i < targets.Count; i++ )
                    budgets.Add( Budget / targets.Count );
                break;
        }

        for ( int i = 0; i < targets.Count; i++ )
        {
            if ( targets[i] == null )
                continue;
            RequestSpawn( from, targets[i].FGObjectNumber, ComposeArmada( budgets[i], CompositionType, Random ) );
        }
        if ( !SuppressAnnouncement )
            AnnounceToLocalPlayer( Announcement );
    }

    /// <summary>
    /// An armada that stays to guard the planet.
    /// </summary>
    public void SendEventDefense( Planet Planet, int Budget, MersenneTwister Random )
    {
        RequestSpawn( Planet, -1, ComposeArmada( Budget, EventAttackCompositionType.Normal, Random ) );
    }

    /// <summary>
    /// An exo at a given target, else at the planet's command station and irreplaceables, else at
    /// the human home command station.
    /// </summary>
    public void TriggerQuickExo( int Budget, bool SuppressAnnouncement, Planet TargetPlanet = null, ForegroundObject PrimaryTarget = null )
    {
        List<ForegroundObject> targets = new List<ForegroundObject>();
        if ( PrimaryTarget != null )
            targets.Add( PrimaryTarget );
        else if ( TargetPlanet != null )
        {
            if ( TargetPlanet.OrbitalCommandStation != null )
                targets.Add( TargetPlanet.OrbitalCommandStation );
            foreach ( ForegroundObject unit in TargetPlanet.FgPlayerUnits )
            {
                if ( unit.UnitData.Immutable.IrreplaceableRelativeValue > 0 && unit.UnitData.Player.Type == PlayerType.Player && !unit.ToBeRemoved )
                    targets.Add( unit );
            }
        }
        if ( targets.Count == 0 )
        {
            ForegroundObject home = GetHumanHomeCommandStation();
            if ( home == null )
                return;
            targets.Add( home );
        }
        SendEventAttack( targets, Budget, SuppressAnnouncement, null, ArmadaCoordinationType.CoordinateAgainstAllTargets, EventAttackCompositionType.Normal, Game.Instance.GameRandomSim );
    }

    /// <summary>
    /// For AI types that send exos instead of waves: the wave's strength, from its own homeworld.
    /// </summary>
    public void TriggerWaveSubstitueExo( Player Player, FInt Strength )
    {
        ForegroundObject home = GetHumanHomeCommandStation();
        Planet from = Player.AIPlayerOnly_GetHomeworld();
        if ( home == null || from == null )
            return;
        SendEventAttack( new List<ForegroundObject> { home }, Strength.IntValue, false, null, ArmadaCoordinationType.CoordinateAgainstAllTargets,
            EventAttackCompositionType.Normal, Game.Instance.GameRandomSim, from );
    }

    public void TriggerPreComposedExo( Planet From, ForegroundObject Target, ZenmevelSparseLookup<ForegroundObjectType, int> Contents )
    {
        if ( Target == null )
            return;
        RequestSpawn( From, Target.FGObjectNumber, Contents );
        AnnounceToLocalPlayer( null );
    }
    #endregion

    #region Targets
    private static bool GetIsHumanPlayer( Player Player )
    {
        return Player != null && Player.Type == PlayerType.Player;
    }

    public ForegroundObject GetHumanHomeCommandStation()
    {
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[i];
            if ( !GetIsHumanPlayer( player ) )
                continue;
            foreach ( ForegroundObject station in player.CommandStationsHome )
            {
                if ( !station.ToBeRemoved && station.CurrentPlanet != null )
                    return station;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds each candidate with PercentChance percent, up to MaxCount added (-1: no limit).
    /// </summary>
    private static void AddSomeOf( List<ForegroundObject> Candidates, int PercentChance, int MaxCount, List<ForegroundObject> Targets, MersenneTwister Random )
    {
        int added = 0;
        foreach ( ForegroundObject candidate in Candidates )
        {
            if ( MaxCount >= 0 && added >= MaxCount )
                return;
            if ( Targets.Contains( candidate ) || Random.Next( 0, 100 ) >= PercentChance )
                continue;
            Targets.Add( candidate );
            added++;
        }
    }

    /// <summary>
    /// Human units of irreplaceable value; with RequireImmobile only those that cannot move.
    /// </summary>
    public void GetSomeHumanIrreplaceables( int PercentChance, int MaxCount, bool RequireImmobile, List<ForegroundObject> Targets, MersenneTwister Random )
    {
        List<ForegroundObject> candidates = new List<ForegroundObject>();
        foreach ( Planet planet in Game.Instance.planets )
        {
            foreach ( ForegroundObject unit in planet.FgPlayerUnits )
            {
                if ( unit.ToBeRemoved || unit.UnitData.Immutable.IrreplaceableRelativeValue <= 0 || !GetIsHumanPlayer( unit.UnitData.Player ) )
                    continue;
                if ( RequireImmobile && unit.UnitData.MoveSpeed > 0 )
                    continue;
                candidates.Add( unit );
            }
        }
        AddSomeOf( candidates, PercentChance, MaxCount, Targets, Random );
    }

    /// <summary>
    /// Human command stations other than home ones.
    /// </summary>
    public void GetSomeNormalHumanCommandStations( int PercentChance, int MaxCount, List<ForegroundObject> Targets, MersenneTwister Random )
    {
        List<ForegroundObject> candidates = new List<ForegroundObject>();
        for ( int i = 0; i < Game.Instance.players.Length; i++ )
        {
            Player player = Game.Instance.players[i];
            if ( !GetIsHumanPlayer( player ) )
                continue;
            foreach ( ForegroundObject station in player.CommandStations )
            {
                if ( !station.ToBeRemoved && !player.CommandStationsHome.Contains( station ) )
                    candidates.Add( station );
            }
        }
        AddSomeOf( candidates, PercentChance, MaxCount, Targets, Random );
    }
    #endregion

    #region Planets
    /// <summary>
    /// Sets every planet's WorkingInt to its hop count from the nearest origin; unreachable
    /// planets get int.MaxValue.
    /// </summary>
    public void SetWorkingDistanceForAllPlanetsFromOriginList( List<Planet> Origins )
    {
        foreach ( Planet planet in Game.Instance.planets )
            planet.WorkingInt = int.MaxValue;
        List<Planet> frontier = new List<Planet>();
        foreach ( Planet origin in Origins )
        {
            origin.WorkingInt = 0;
            frontier.Add( origin );
        }
        for ( int i = 0; i < frontier.Count; i++ )
        {
            foreach ( Planet linked in frontier[i].LinkedPlanets )
            {
                if ( linked.WorkingInt != int.MaxValue )
                    continue;
                linked.WorkingInt = frontier[i].WorkingInt + 1;
                frontier.Add( linked );
            }
        }
    }

    /// <summary>
    /// The planets reachable from Origin, nearest first (Origin itself first).
    /// </summary>
    public List<Planet> GetListOfPlanetsSortedByDistanceFromPlanet( Planet Origin )
    {
        SetWorkingDistanceForAllPlanetsFromOriginList( new List<Planet> { Origin } );
        List<Planet> result = Game.Instance.planets.FindAll( p => p.WorkingInt != int.MaxValue );
        result.Sort( ( a, b ) => a.WorkingInt != b.WorkingInt ? a.WorkingInt.CompareTo( b.WorkingInt ) : a.PlanetNumber.CompareTo( b.PlanetNumber ) );
        return result;
    }

    public int GetNumberOfRandomAICorePlanet( MersenneTwister Random )
    {
        List<Planet> cores = Game.Instance.planets.FindAll( p => p.IsCoreAIPlanet && !p.IsObstacle );
        return cores.Count == 0 ? -1 : cores[Random.Next( 0, cores.Count )].PlanetNumber;
    }

    public int GetPlanetForFallenSpireSignalSpawn( int Hops, MersenneTwister Random, bool AllowHumanPlanets )
    {
        return GetNumberOfRandomPlanetPreferringAIPlanetXHopsFromHumanHomeworlds( Hops, Random, AllowHumanPlanets, false, -1, false, false, false, null );
    }

    /// <summary>
    /// A random planet as close as possible to Hops hops from the human homeworlds, among those
    /// the flags allow; AI-held planets are preferred. -1 when no planet qualifies.
    /// </summary>
    public int GetNumberOfRandomPlanetPreferringAIPlanetXHopsFromHumanHomeworlds( int Hops, MersenneTwister Random, bool AllowHumanPlanets, bool AllowAIHomePlanets,
        int PlanetNumberToAvoid, bool AllowCorePlanets, bool RequireAICommandStation, bool AvoidPlanetsWithHumanUnits, ZenmevelCharacterBuffer LogTarget )
    {
        List<Planet> humanHomeworlds = Game.Instance.planets.FindAll( p => p.PlayerHomePlanet >= 0 && p.ControllingPlayer >= 0 && GetIsHumanPlayer( Game.Instance.players[p.ControllingPlayer] ) );
        SetWorkingDistanceForAllPlanetsFromOriginList( humanHomeworlds );

        List<Planet> candidates = new List<Planet>();
        foreach ( Planet planet in Game.Instance.planets )
        {
            bool isAI = planet.ControllingPlayer >= 0 && Game.Instance.players[planet.ControllingPlayer].Type == PlayerType.AI;
            bool isHuman = planet.ControllingPlayer >= 0 && GetIsHumanPlayer( Game.Instance.players[planet.ControllingPlayer] );
            if ( planet.IsObstacle || planet.IsOffroad || planet.WorkingInt == int.MaxValue || planet.PlanetNumber == PlanetNumberToAvoid )
                continue;
            if ( ( isHuman && !AllowHumanPlanets ) || ( isAI && planet.PlayerHomePlanet >= 0 && !AllowAIHomePlanets ) || ( planet.IsCoreAIPlanet && !AllowCorePlanets ) )
                continue;
            if ( RequireAICommandStation && !( isAI && planet.OrbitalCommandStation != null ) )
                continue;
            if ( AvoidPlanetsWithHumanUnits && planet.TeamUnits[0].AlliedUnits.Count > 0 )
                continue;
            candidates.Add( planet );
        }
        if ( candidates.Count == 0 )
        {
            if ( LogTarget != null )
                LogTarget.Add( "No planet qualified for a planet " ).Add( Hops ).Add( " hops from the human homeworlds" ).Add( Environment.NewLine );
            return -1;
        }

        List<Planet> aiCandidates = candidates.FindAll( p => p.ControllingPlayer >= 0 && Game.Instance.players[p.ControllingPlayer].Type == PlayerType.AI );
        if ( aiCandidates.Count > 0 )
            candidates = aiCandidates;
        int bestGap = int.MaxValue;
        foreach ( Planet planet in candidates )
            bestGap = Math.Min( bestGap, Math.Abs( planet.WorkingInt - Hops ) );
        candidates = candidates.FindAll( p => Math.Abs( p.WorkingInt - Hops ) == bestGap );
        Planet chosen = candidates[Random.Next( 0, candidates.Count )];
        if ( LogTarget != null )
            LogTarget.Add( "Chose " ).Add( chosen.Name ).Add( " at " ).Add( chosen.WorkingInt ).Add( " hops from the human homeworlds" ).Add( Environment.NewLine );
        return chosen.PlanetNumber;
    }
    #endregion
}
