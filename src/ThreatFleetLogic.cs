/*
 * Runs the AI threat fleet's targeting as a single shared instance: every 21st game second it
 * gathers all ThreatFleet units, sums their strength and finds their slowest speed, and picks one
 * target planet. The choice runs in priority order: an AI home or core planet under human
 * pressure, then keeping the current target, then a spread outward from AI homeworlds that finds
 * an accessible human homeworld, the current target or a random accepted planet, and finally a
 * rally planet. The chosen target, the time it was set, a speed limit and the set of reachable
 * planet IDs persist between checks and are saved to a comma-separated string. The static scratch
 * lists and log buffer are shared by every call and only hold meaningful contents during a single
 * check; EnlistUnit relies on the reachable-planet list from the most recent check or load.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class ThreatFleetLogic
{
    /// <summary>
    /// Filled during the unit scan of each check and read again later in the same check when the
    /// target changes, so it must not be cleared between those two points.
    /// </summary>
    private static readonly List<ForegroundObject> temp_ThreatFleetUnits = new List<ForegroundObject>();
    /// <summary>
    /// Collects this check's log text; it is only written out when advanced logging is enabled, but
    /// it is cleared at the start of every per-second call either way.
    /// </summary>
    private static readonly ZenmevelCharacterBuffer tempLogging_ThreatFleetBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Acts as a growing work queue for the spread from AI homeworlds: planets are appended while
    /// the list is being iterated.
    /// </summary>
    private static readonly List<Planet> temp_ThreatFleetTempPotentialTargets = new List<Planet>();
    /// <summary>
    /// Planets judged attackable in the current check; one may be picked at random if no
    /// higher-priority target exists.
    /// </summary>
    private static readonly List<Planet> temp_ThreatFleetAcceptedTargets = new List<Planet>();

    private ThreatFleetLogic() { }
    /// <summary>
    /// The private constructor means this field is the only instance the class itself creates.
    /// </summary>
    public static ThreatFleetLogic Instance = new ThreatFleetLogic();

    public const int SECONDS_BEFORE_THREAT_BECOMES_THREATFLEET = 60 * 30; //thirty minutes

    //increase this to add more things
    private const int CurrentSerializationVersion = 3;

    /// <summary>
    /// -1 means no target; otherwise it is used directly as an index into Game.Instance.planets, so
    /// it must match a planet's position in that list.
    /// </summary>
    public int CurrentTargetPlanetID = -1;
    /// <summary>
    /// Game second at which the target last changed, or -1 when there is none; a target older than
    /// 900 seconds is no longer kept by the keep-current rules.
    /// </summary>
    public int GameSecondCurrentTargetPlanetIDWasSet = -1;

    /// <summary>
    /// -1 when there is no target; otherwise the slowest relevant ThreatFleet move speed, and 0
    /// when no such unit was found or an urgent target forced it to zero.
    /// </summary>
    public int CurrentThreatFleetSpeedLimit = -1;

    /// <summary>
    /// Rebuilt on every check from the spread outward from AI homeworlds; EnlistUnit uses it to
    /// decide whether a unit is worth pulling into the fleet.
    /// </summary>
    public readonly List<int> PlanetIDsThatCanBeReachedFromAnAIHW = new List<int>();

    /// <summary>
    /// Resets the persistent state to its no-target values and empties all shared scratch lists and
    /// the log buffer.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        CurrentTargetPlanetID = -1;
        GameSecondCurrentTargetPlanetIDWasSet = -1;
        CurrentThreatFleetSpeedLimit = -1;
        PlanetIDsThatCanBeReachedFromAnAIHW.Clear();

        tempLogging_ThreatFleetBuffer.Clear();
        temp_ThreatFleetUnits.Clear();
        temp_ThreatFleetTempPotentialTargets.Clear();
        temp_ThreatFleetAcceptedTargets.Clear();
    }


    /// <summary>
    /// Writes version, target ID, speed limit, target-set second, list count and then each ID, all
    /// comma-separated; for example target 5, speed 120, set at second 840, IDs 0 and 7 gives
    /// "3,5,120,840,2,0,7".
    /// </summary>
    public void SerializeStateToStringBuilder( StringBuilder Builder )
    {
        Builder.Append( CurrentSerializationVersion );
        Builder.Append( ',' ).Append( CurrentTargetPlanetID );
        Builder.Append( ',' ).Append( CurrentThreatFleetSpeedLimit );
        Builder.Append( ',' ).Append( GameSecondCurrentTargetPlanetIDWasSet );

        Builder.Append( ',' ).Append( PlanetIDsThatCanBeReachedFromAnAIHW.Count );
        for ( int i = 0; i < PlanetIDsThatCanBeReachedFromAnAIHW.Count; i++ )
            Builder.Append( ',' ).Append( PlanetIDsThatCanBeReachedFromAnAIHW[i] );
    }
    /// <summary>
    /// Fields must be read in exactly the order SerializeStateToStringBuilder writes them; fields
    /// newer than the saved version are not read and keep their current values.
    /// </summary>
    public void ReadStateFromString( string SerializedString )
    {
        string[] strings = SerializedString.Split( ',' );
        int position = 0;
        // position advances past every value read, so each later field depends on all earlier ones
        // having been consumed.
        int version = Convert.ToInt32( strings[position++] );
        CurrentTargetPlanetID = Convert.ToInt32( strings[position++] );
        CurrentThreatFleetSpeedLimit = Convert.ToInt32( strings[position++] );
        // Version 1 strings stop after the speed limit.
        if ( version >= 2 )
            GameSecondCurrentTargetPlanetIDWasSet = Convert.ToInt32( strings[position++] );

        // The count comes first so the loop knows how many IDs follow; Add appends to whatever the
        // list already holds.
        if (version >= 3)
        {
            int countPlanetIDs = Convert.ToInt32(strings[position++]);
            for (int i=0;i<countPlanetIDs;i++)
                PlanetIDsThatCanBeReachedFromAnAIHW.Add(Convert.ToInt32(strings[position++]));
        }
    }

    public void PerformPerGameSecondMainThreadLogic()
    {
        // Cleared before the early returns so no unit list or log text from an earlier check
        // survives a skipped second.
        temp_ThreatFleetUnits.Clear();
        tempLogging_ThreatFleetBuffer.Clear();
        // No threat fleet targeting happens while a tutorial is active; the stored target stays as
        // it was.
        if (Game.Instance.CurrentTutorial != null)
            return;
        // Runs only on positive game seconds that are multiples of 21; every other second is skipped
        // entirely and the fleet keeps its previous target and speed limit that second.
        if (Game.Instance.GameSecond <= 0 || Game.Instance.GameSecond % 21 != 0 )
            return;

        // Picks an AI-held home or core planet where human strength is at least 50 as an emergency
        // target.
        Planet DefensivePlanetTarget = null;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            Planet planet = Game.Instance.planets[i];
            if ( planet.IsObstacle || planet.IsOffroad )
                continue;
            if ( planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI )
                continue;
            if ( !planet.WasOriginallyHomePlanet && !planet.IsCoreAIPlanet )
                continue;
            if ( planet.LastHumanMilitaryStrengthSim < 50 )
                continue;
            // Ranking: an originally-home planet beats a core-only one, then a core planet beats a
            // non-core one, then higher human strength wins. For example, a home planet at 80 is
            // kept over a core-only planet at 500.
            if ( DefensivePlanetTarget != null )
            {
                if ( DefensivePlanetTarget.WasOriginallyHomePlanet && !planet.WasOriginallyHomePlanet )
                    continue;
                if ( DefensivePlanetTarget.WasOriginallyHomePlanet == planet.WasOriginallyHomePlanet )
                {
                    if ( DefensivePlanetTarget.IsCoreAIPlanet && !planet.IsCoreAIPlanet )
                        continue;
                    if ( DefensivePlanetTarget.IsCoreAIPlanet == planet.IsCoreAIPlanet )
                    {
                        // Only strictly greater existing strength keeps the old pick, so on a tie
                        // the later planet in the list replaces it.
                        if ( DefensivePlanetTarget.LastHumanMilitaryStrengthSim > planet.LastHumanMilitaryStrengthSim )
                            continue;
                    }
                }
            }
            DefensivePlanetTarget = planet;
        }
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        {
            if ( DefensivePlanetTarget != null )
                tempLogging_ThreatFleetBuffer
                .Add( "Doing emergency defensive deployment to home/core planet " )
                .Add( DefensivePlanetTarget.Name )
                .Add( Environment.NewLine );
        }

        // Speeds of 0 mean no unit has been seen yet; the ForegroundObjectType values record which
        // unit type set each minimum for the log.
        FInt totalExistingThreatFleetStrengthNotOnTarget = Mat.Zero;
        FInt humanStrengthMustBeThisHighToCountAsBlockingPlanet = Mat.Zero;
        FInt humanStrengthMustBeThisLowToBeAttackable = Mat.Zero;
        int lowestSpeedAnywhere = 0;
        int lowestSpeedOffTarget = 0;
        ForegroundObjectType typeCausingLowestSpeedAnywhere = ForegroundObjectType.None;
        ForegroundObjectType typeCausingLowestSpeedOffTarget = ForegroundObjectType.None;
        FInt totalExistingThreatFleetStrengthOnTarget = Mat.Zero;
        for ( int p = 0; p < Game.Instance.planets.Count; p++ )
        {
            Planet planet = Game.Instance.planets[p];
            if ( planet.IsOffroad || planet.IsObstacle )
                continue;
            // Only units whose player number is 8 or above and whose behavior is ThreatFleet are
            // counted and collected.
            for ( int fg = 0; fg < planet.FgPlayerUnits.Count; fg++ )
            {
                ForegroundObject fgObj = planet.FgPlayerUnits[fg];
                if ( fgObj.UnitData.PlayerNumber < 8 )
                    continue;
                if ( fgObj.AIBehaviorType != AIBehaviorType.ThreatFleet )
                    continue;
                temp_ThreatFleetUnits.Add( fgObj );

                FInt unitStrengthNow = fgObj.GetCurrentStrength( false );
                // A stored minimum of 0 or less counts as unset, so the first unit always sets it.
                if ( lowestSpeedAnywhere <= 0 || lowestSpeedAnywhere > fgObj.UnitData.MoveSpeed )
                {
                    lowestSpeedAnywhere = fgObj.UnitData.MoveSpeed;
                    typeCausingLowestSpeedAnywhere = fgObj.UnitData.Immutable.Type;
                }

                // Strength is split by whether the unit already sits on the current target.
                // Off-target units also feed a separate minimum speed, used when the target does
                // not change.
                if ( planet.PlanetNumber == CurrentTargetPlanetID )
                    totalExistingThreatFleetStrengthOnTarget += unitStrengthNow;
                else
                {
                    totalExistingThreatFleetStrengthNotOnTarget += unitStrengthNow;
                    if ( lowestSpeedOffTarget <= 0 || lowestSpeedOffTarget > fgObj.UnitData.MoveSpeed )
                    {
                        lowestSpeedOffTarget = fgObj.UnitData.MoveSpeed;
                        typeCausingLowestSpeedOffTarget = fgObj.UnitData.Immutable.Type;
                    }
                }

                // Runs against the target from the previous check; units are checked again further
                // down if the target changes.
                CheckForClearingWormholeAndWaitCommands( fgObj );
            }
        }
        // Thresholds scale with total fleet strength. For example, 300 on target plus 700 off
        // target gives 1000, so a planet blocks passage at 100 human strength and can be attacked
        // at up to 500.
        humanStrengthMustBeThisHighToCountAsBlockingPlanet = ( totalExistingThreatFleetStrengthOnTarget + totalExistingThreatFleetStrengthNotOnTarget ) / 10;
        humanStrengthMustBeThisLowToBeAttackable = ( totalExistingThreatFleetStrengthOnTarget + totalExistingThreatFleetStrengthNotOnTarget ) / 2;
        
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        {
            tempLogging_ThreatFleetBuffer
                .Add( "Fleet power check:" ).Add( Environment.NewLine )
                .Add( "totalExistingThreatFleetStrengthNotOnTarget:" ).Add( totalExistingThreatFleetStrengthNotOnTarget.ReadableString ).Add( Environment.NewLine )
                .Add( "totalExistingThreatFleetStrengthOnTarget:" ).Add( totalExistingThreatFleetStrengthOnTarget.ReadableString ).Add( Environment.NewLine )
                .Add( "humanStrengthMustBeThisHighToCountAsBlockingPlanet:" ).Add( humanStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString ).Add( Environment.NewLine )
                .Add( "humanStrengthMustBeThisLowToBeAttackable:" ).Add( humanStrengthMustBeThisLowToBeAttackable.ReadableString ).Add( Environment.NewLine )
                .Add( "lowestSpeedAnywhere:" ).Add( lowestSpeedAnywhere ).Add( Environment.NewLine )
                .Add( "typeCausingLowestSpeedAnywhere:" ).Add( typeCausingLowestSpeedAnywhere.ToString() ).Add( Environment.NewLine )
                .Add( "lowestSpeedOffTarget:" ).Add( lowestSpeedOffTarget ).Add( Environment.NewLine )
                .Add( "typeCausingLowestSpeedOffTarget:" ).Add( typeCausingLowestSpeedOffTarget.ToString() ).Add( Environment.NewLine );
        }

        // The floors of 50 are applied after logging, so the log shows the unfloored values.
        // Raising the off-target sum here does not affect the thresholds, which were already
        // computed; it only matters in the keep-current test below.
        if ( totalExistingThreatFleetStrengthNotOnTarget < 50 )
            totalExistingThreatFleetStrengthNotOnTarget = new FInt( 50 );
        if ( humanStrengthMustBeThisHighToCountAsBlockingPlanet < 50 )
            humanStrengthMustBeThisHighToCountAsBlockingPlanet = new FInt( 50 );
        if ( humanStrengthMustBeThisLowToBeAttackable < 50 )
            humanStrengthMustBeThisLowToBeAttackable = new FInt( 50 );

        // A defensive target skips the keep-current rules entirely, but the spread below still
        // runs to rebuild the reachable list.
        Planet newTarget = DefensivePlanetTarget;
        if ( newTarget == null && CurrentTargetPlanetID != -1 )
        {
            // Indexed by ID before the null check further down, so an out-of-range stored ID fails
            // here.
            Planet currentTargetPlanet = Game.Instance.planets[CurrentTargetPlanetID];
            // A target set more than 900 seconds ago is not kept by these rules, but it can still
            // be chosen again through the normal selection below.
            if ( this.GameSecondCurrentTargetPlanetIDWasSet < Game.Instance.GameSecond - 60 * 15 )
            {
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempLogging_ThreatFleetBuffer
                    .Add("Checking for new target since current target planet (")
                    .Add(currentTargetPlanet.Name)
                    .Add(") was set over 15 minutes ago.")
                    .Add(Environment.NewLine);
                }
                //do nothing
            }
            else if ( currentTargetPlanet != null )
            {
                // Shifting right by 2 divides by 4; with a blocking threshold of 100, human
                // strength must exceed 25 for the current target to be kept.
                if (currentTargetPlanet.LastHumanMilitaryStrengthSim > humanStrengthMustBeThisHighToCountAsBlockingPlanet >> 2)
                {
                    // Human strength lower than the attacking plus threat strength already present
                    // means the planet is under siege.
                    if ( currentTargetPlanet.LastHumanMilitaryStrengthSim < currentTargetPlanet.AttackingShipsStrengthSim + currentTargetPlanet.LastThreatShipsStrengthSim)
                    {
                        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                        {
                            tempLogging_ThreatFleetBuffer
                                .Add( "Keeping current target planet (" )
                                .Add( currentTargetPlanet.Name )
                                .Add(
                                    ") because allied strength on that planet already exceeds human strength there, but human strength has not dropped below 1/4 the bottom threshold.  Dropping speed limit to get there asap, math breakdown:" )
                                .Add( Environment.NewLine )
                                .Add( "\t" ).Add( "planet.HumanMilitaryStrengthSim:" ).Add( currentTargetPlanet.LastHumanMilitaryStrengthSim.ReadableString ).Add( Environment.NewLine )
                                .Add( "\t" ).Add( "humanStrengthMustBeThisHighToCountAsBlockingPlanet/4:" ).Add( (humanStrengthMustBeThisHighToCountAsBlockingPlanet >> 2).ReadableString ).Add(
                                    Environment.NewLine );
                        }

                        //if a human planet is under siege, the human is about to lose ground, and we should head there at maximum speed
                        newTarget = currentTargetPlanet;
                        // Zeroing both minimums makes the unchanged-target branch at the end set
                        // the speed limit to 0.
                        lowestSpeedOffTarget = 0;
                        lowestSpeedAnywhere = 0;
                    }
                    else if (currentTargetPlanet.LastHumanMilitaryStrengthSim < currentTargetPlanet.LastAIMilitaryStrengthSim + totalExistingThreatFleetStrengthNotOnTarget)
                    {
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                        {
                            tempLogging_ThreatFleetBuffer
                                .Add("Keeping current target planet (")
                                .Add(currentTargetPlanet.Name)
                                .Add(
                                    ") because allied strength plus still-enroute threat-fleet strength exceeds human strength there but human strength has not dropped below 1/4 the bottom threshold, math breakdown:")
                                .Add(Environment.NewLine)
                                .Add("\t").Add("planet.HumanMilitaryStrengthSim:").Add(currentTargetPlanet.LastHumanMilitaryStrengthSim.ReadableString).Add(Environment.NewLine)
                                .Add("\t").Add("humanStrengthMustBeThisHighToCountAsBlockingPlanet/4:").Add((humanStrengthMustBeThisHighToCountAsBlockingPlanet >> 2).ReadableString).Add(
                                    Environment.NewLine);
                        }
                        newTarget = currentTargetPlanet;
                        //do not clear speed limits in this case
                    }
                }
            }
        }

        // Both lists are reused as a fresh work queue and result list for the spread from AI
        // homeworlds.
        temp_ThreatFleetTempPotentialTargets.Clear();
        temp_ThreatFleetAcceptedTargets.Clear();

        // Cleared before rebuilding, so until this loop finishes the list holds only planets
        // visited so far.
        PlanetIDsThatCanBeReachedFromAnAIHW.Clear();
        Planet humanHWThatIsTargetable = null;
        Planet currentTargetPlanetAndIsTargetable = null;
        // Seeds the queue with every originally-home planet whose command station belongs to an AI
        // player.
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            Planet planet = Game.Instance.planets[i];
            if (planet.IsOffroad || planet.IsObstacle)
                continue;
            if (!planet.WasOriginallyHomePlanet)
                continue;
            if (planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
                continue;
            temp_ThreatFleetTempPotentialTargets.Add(planet);
        }
        // Count is re-read on every pass, so planets appended inside the loop are also processed;
        // the Contains check before appending keeps each planet queued once, so the loop ends.
        for (int i = 0; i < temp_ThreatFleetTempPotentialTargets.Count; i++)
        {
            Planet planet = temp_ThreatFleetTempPotentialTargets[i];
            // Every planet taken from the queue is marked reachable, including strong human
            // planets that stop further spreading.
            if (!PlanetIDsThatCanBeReachedFromAnAIHW.Contains(planet.PlanetNumber))
            {
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempLogging_ThreatFleetBuffer
                    .Add("Adding ").Add(planet.Name)
                    .Add(" to list of can-be-reached-from-AI-homeworlds planets").Add(Environment.NewLine);
                }

                PlanetIDsThatCanBeReachedFromAnAIHW.Add(planet.PlanetNumber);
            }

            // Weak human presence on a planet without a home command station lets the spread
            // continue through it. Strong planets and planets with a home command station end the
            // spread there and are judged as attack targets instead.
            if (planet.LastHumanMilitaryStrengthSim < humanStrengthMustBeThisHighToCountAsBlockingPlanet
                && (planet.OrbitalCommandStation == null ||
                     planet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome))
            {
                // A planet reached through the spread whose command station is not AI-owned is
                // accepted regardless of its low human strength.
                if (planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
                {
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    {
                        tempLogging_ThreatFleetBuffer
                            .Add("Accepting low-strength-with-human-command-station planet ")
                            .Add(planet.Name)
                            .Add(", math breakdown:")
                            .Add(Environment.NewLine)
                            .Add("\t").Add("planet.HumanMilitaryStrengthSim:").Add(planet.LastHumanMilitaryStrengthSim.ReadableString)
                            .Add(Environment.NewLine)
                            .Add("\t").Add("humanStrengthMustBeThisHighToCountAsBlockingPlanet:").Add(humanStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString)
                            .Add(Environment.NewLine);
                    }
                    //we're kind of giving a free pass (which I think is correct?) to places with a human command station, since
                    //if a bunch of humans jammed up on it with units, without the equivalent of our behavior happening for them,
                    //then it would fill its command station and the battle would be entirely over
                    temp_ThreatFleetAcceptedTargets.Add(planet);
                }
                else if (planet.PlanetNumber == CurrentTargetPlanetID
                    && planet.LastHumanMilitaryStrengthSim >= humanStrengthMustBeThisHighToCountAsBlockingPlanet >> 2)
                {
                    if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    {
                        tempLogging_ThreatFleetBuffer
                            .Add( "Accepting low-strength-without-human-command-station planet " )
                            .Add( planet.Name )
                            .Add( " because it is the current target and not TOO low, math breakdown:" )
                            .Add( Environment.NewLine )
                            .Add( "\t" ).Add( "planet.HumanMilitaryStrengthSim:" ).Add( planet.LastHumanMilitaryStrengthSim.ReadableString )
                            .Add( Environment.NewLine )
                            .Add( "\t" ).Add( "humanStrengthMustBeThisHighToCountAsBlockingPlanet/4:" )
                            .Add( (humanStrengthMustBeThisHighToCountAsBlockingPlanet >> 2).ReadableString )
                            .Add( Environment.NewLine );
                    }
                    temp_ThreatFleetAcceptedTargets.Add( planet );
                }
                else if (planet.LastHumanMilitaryStrengthSim > 0)
                {
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    {
                        tempLogging_ThreatFleetBuffer
                                .Add("Rejecting low-strength-without-human-command-station planet ")
                                .Add(planet.Name)
                                .Add(", math breakdown:")
                                .Add(Environment.NewLine)
                                .Add("\t").Add("planet.HumanMilitaryStrengthSim:").Add(planet.LastHumanMilitaryStrengthSim.ReadableString)
                                .Add(Environment.NewLine)
                                .Add("\t").Add("humanStrengthMustBeThisHighToCountAsBlockingPlanet:").Add(humanStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString)
                                .Add(Environment.NewLine);
                    }
                }
                //if we can access things beyond this planet, start considering them
                for (int i2 = 0; i2 < planet.LinkedPlanets.Count; i2++)
                {
                    // Obstacle and offroad neighbors are never queued, so the spread cannot pass
                    // through them.
                    Planet linkedPlanet = planet.LinkedPlanets[i2];
                    if (linkedPlanet.IsObstacle || linkedPlanet.IsOffroad)
                        continue;
                    if (temp_ThreatFleetTempPotentialTargets.Contains(linkedPlanet))
                        continue;
                    temp_ThreatFleetTempPotentialTargets.Add(linkedPlanet);
                }
            }
            else
            {
                // Half of the AI attacking and threat strength on the planet is credited against the
                // humans: with human 700, AI 400 and an attackable limit of 500, 700 - 200 = 500 is accepted.
                if (planet.LastHumanMilitaryStrengthSim - ( planet.AttackingShipsStrengthSim + planet.LastThreatShipsStrengthSim ) / 2 
                     <= humanStrengthMustBeThisLowToBeAttackable)
                {
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    {
                        // This text and the rejection text are both prefixes; the shared logging
                        // block after the branch appends the planet name and the numbers.
                        tempLogging_ThreatFleetBuffer
                            .Add("Accepting significant-but-not-excessive human-strength planet ");
                    }
                    // Accepted planets in this branch do not queue their neighbors, so the spread
                    // stops at them.
                    temp_ThreatFleetAcceptedTargets.Add(planet);

                    // If several accessible human homeworlds pass, the last one reached in queue
                    // order is kept.
                    if (planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
                        humanHWThatIsTargetable = planet;

                    // Only the strong-planet branch sets this. A weak current target accepted
                    // earlier is only in the random pool.
                    if (planet.PlanetNumber == CurrentTargetPlanetID)
                        currentTargetPlanetAndIsTargetable = planet;
                }
                else
                {
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    {
                        tempLogging_ThreatFleetBuffer
                            .Add("Rejecting excessive human-strength planet ");
                    }
                }

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempLogging_ThreatFleetBuffer
                            .Add(planet.Name)
                            .Add(", math breakdown:")
                            .Add(Environment.NewLine)
                            .Add("\t").Add("planet.HumanMilitaryStrengthSim:").Add(planet.LastHumanMilitaryStrengthSim.ReadableString)
                            .Add(Environment.NewLine)
                            .Add("\t").Add("humanStrengthMustBeThisHighToCountAsBlockingPlanet:").Add(humanStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString)
                            .Add(Environment.NewLine)
                            .Add("\t").Add("( ( planet.AttackingShipsStrengthSim + planet.ThreatShipsStrengthSim ) / 2 ):")
                                .Add(( ( planet.AttackingShipsStrengthSim + planet.LastThreatShipsStrengthSim ) / 2 ).ReadableString)
                            .Add(Environment.NewLine)
                            .Add("\t").Add("humanStrengthMustBeThisLowToBeAttackable:").Add(humanStrengthMustBeThisLowToBeAttackable.ReadableString)
                            .Add(Environment.NewLine);
                }
            }
        }


        // Priority after any defensive or kept target: an accessible human homeworld, then the
        // current target if it passed the strong-planet test, then a random accepted planet.
        if (newTarget == null && humanHWThatIsTargetable != null)
        {
            newTarget = humanHWThatIsTargetable;
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                tempLogging_ThreatFleetBuffer
                    .Add("Priority override: targeting accessible human homeworld ").Add(newTarget.Name)
                    .Add(Environment.NewLine);
            }
        }
        else if (newTarget == null && currentTargetPlanetAndIsTargetable != null)
        {
            newTarget = currentTargetPlanetAndIsTargetable;
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                tempLogging_ThreatFleetBuffer
                    .Add("Current target planet is in accessible target list, so continuing to target ").Add(newTarget.Name)
                    .Add(Environment.NewLine);
            }
        }
        else if (newTarget == null && temp_ThreatFleetAcceptedTargets.Count > 0)
        {
            // Next's upper bound is exclusive, so every accepted index can be drawn.
            newTarget = temp_ThreatFleetAcceptedTargets[Game.Instance.GameRandomSim.Next(0, temp_ThreatFleetAcceptedTargets.Count)];
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                tempLogging_ThreatFleetBuffer
                    .Add("Selecting random accessible target ").Add(newTarget.Name)
                    .Add(Environment.NewLine);
            }
        }
        // Emptied so no planet references stay in the shared lists between checks.
        temp_ThreatFleetTempPotentialTargets.Clear();
        temp_ThreatFleetAcceptedTargets.Clear();

        if (newTarget == null)
        {
            // Asks EventAttackLogic for a rally planet, passing 3, the shared random source, the
            // current target ID and this check's log buffer so its log text joins this one; a
            // negative result means no planet was found.
            int rallyPointNumber = EventAttackLogic.Instance.GetNumberOfRandomPlanetPreferringAIPlanetXHopsFromHumanHomeworlds(
                3,
                Game.Instance.GameRandomSim,
                false,
                false,
                CurrentTargetPlanetID,
                false,
                true,
                true,
                tempLogging_ThreatFleetBuffer
            );  
            if (rallyPointNumber >= 0)
            {
                newTarget = Game.Instance.planets[rallyPointNumber];
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempLogging_ThreatFleetBuffer
                        .Add("No accessible eligible targets, so rallying in AI space on planet ").Add(newTarget.Name)
                        .Add(Environment.NewLine);
                }
            }
            else
            {
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempLogging_ThreatFleetBuffer
                        .Add("No accessible eligible targets, and no AI planet to rally on.  What did you DO?!")
                        .Add(Environment.NewLine);
                }
            }
        }

        // With no target at all, all three persistent fields return to -1.
        int newTargetNumber = newTarget == null ? -1 : newTarget.PlanetNumber;
        if (newTargetNumber == -1)
        {
            CurrentTargetPlanetID = -1;
            GameSecondCurrentTargetPlanetIDWasSet = -1;
            CurrentThreatFleetSpeedLimit = -1;
        }
        else if (newTargetNumber != CurrentTargetPlanetID)
        {
            CurrentTargetPlanetID = newTargetNumber;
            GameSecondCurrentTargetPlanetIDWasSet = Game.Instance.GameSecond;
            // A new target takes the speed of the slowest fleet unit anywhere. For example, units
            // at speeds 100 and 300 give a limit of 100.
            CurrentThreatFleetSpeedLimit = lowestSpeedAnywhere;

            // Re-checks every collected unit's commands against the new target, since the earlier
            // check used the old one.
            for (int i = 0; i < temp_ThreatFleetUnits.Count; i++)
            {
                ForegroundObject fgObj = temp_ThreatFleetUnits[i];
                CheckForClearingWormholeAndWaitCommands(fgObj);
            }
        }
        else
        {
            // When the target is unchanged, units already on it no longer slow the fleet. In the
            // example above, with the speed-100 unit on the target, the limit becomes 300, unless
            // a siege zeroed it to 0.
            CurrentThreatFleetSpeedLimit = lowestSpeedOffTarget;
        }

        if (Game.Instance.GameSettings.EnableAdvancedLogging)
        {
            // Only the final text of each check is written, with the game time converted by
            // ToTimespanString in the header.
            Configuration.WriteToInfoFile("LogicLog_AIMechanic_ThreatFleet.txt",
                        "Doing Threat Fleet Logic regular check; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine +
                        tempLogging_ThreatFleetBuffer.ToString()); // <- only captured if debug flag is on, that's why you don't see any logic review on this condition
        }
    }

    /// <summary>
    /// Uses CurrentTargetPlanetID as it stands when called, so results differ between the unit scan
    /// and the re-check after a target change.
    /// </summary>
    private void CheckForClearingWormholeAndWaitCommands( ForegroundObject fgObj )
    {
        //this is to deal with giving people who had their command to go through hte wormhole before that mander cleared again
        bool debugThis = AILoop.Debug_LogAILogicConcerningUnitID == fgObj.FGObjectNumber;

        // Each later wormhole command with a target overwrites firstCommandTargetPlanetID, so
        // after the loop it holds the target of the last such command.
        bool doesLINEARLY_have_a_wormhole_command = false;
        bool has_a_wormhole_command_right_here = false;
        int firstCommandTargetPlanetID = -1;
        if ( fgObj.CurrentCommands != null )
        {
            for ( int i = 0; i < fgObj.CurrentCommands.Count; i++ )
            {
                UnitCommand command = fgObj.CurrentCommands[i];
                if ( command.Type != UnitCommandType.Wormhole )
                    continue;
                //this is a bit hintier, but if you are mid-wormhole, then we don't care what your target
                //is at all; we're just letting you finish, something else everywhere else has to clean stuff up
                if ( command.TargetPlanet != null )
                {
                    doesLINEARLY_have_a_wormhole_command = true;
                    firstCommandTargetPlanetID = command.TargetPlanet.PlanetNumber;
                    if ( i == 0 )
                        has_a_wormhole_command_right_here = true;
                }
            }
        }
        // A unit with no targeted wormhole command is left untouched, even if it is not on the
        // target planet.
        if ( !doesLINEARLY_have_a_wormhole_command )
            return;

        //if we are one or more hops away from our actual destination...
        bool doesLINEARLY_have_a_wormhole_command_that_is_going_to_our_destination =
            firstCommandTargetPlanetID != -1
            && firstCommandTargetPlanetID == CurrentTargetPlanetID;

        //and we're not on the linearly next step... we have to get off that wormhole step
        if ( !has_a_wormhole_command_right_here || !doesLINEARLY_have_a_wormhole_command_that_is_going_to_our_destination)
        {
            // Focal-point waiting is dropped when the first command is not a targeted wormhole or
            // the wormhole route does not end at the target. The refresh flag is set only when
            // something actually changed.
            if ( fgObj.IsWaitingAtFocalPoint || fgObj.FocalPoint != ZenmevelPoint.ZeroZeroInstance )
            {
                fgObj.IsWaitingAtFocalPoint = false;
                fgObj.FocalPoint = ZenmevelPoint.ZeroZeroInstance;
                fgObj.IsAIRefreshNeededNonSim = true;
            }
        }

        //make sure we are off our current planet first
        if ( fgObj.CurrentPlanet != null )
        {
            bool needsClearing = false;
            // Two cases clear commands: the unit is off target and its wormhole route ends
            // elsewhere, or the unit is on target but its first command would take it away through
            // a wormhole.
            if ( fgObj.CurrentPlanet.PlanetNumber != CurrentTargetPlanetID &&
                 !doesLINEARLY_have_a_wormhole_command_that_is_going_to_our_destination )
            {
                if ( debugThis )
                {
                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                        .Add( "***ThreatFleetLogic.CheckForClearingWormholeAndWaitCommands() calling ClearCommands on FGObjectNumber because not on target planet and does not have wormhole path to target planet." ).Add( fgObj.FGObjectNumber ).Add(Environment.NewLine);
                }
                needsClearing = true;
            }
            else if ( fgObj.CurrentPlanet.PlanetNumber == CurrentTargetPlanetID &&
                      has_a_wormhole_command_right_here )
            {
                if ( debugThis )
                {
                    Game.Instance.debugBuffer_LogAILogicConcerningUnitID
                        .Add( "***ThreatFleetLogic.CheckForClearingWormholeAndWaitCommands() calling ClearCommands on FGObjectNumber because on target planet and has wormhole path to somewhere else." ).Add( fgObj.FGObjectNumber ).Add(Environment.NewLine);
                }                
                needsClearing = true;
            }

            if ( needsClearing )
            {
                fgObj.ClearCommands( true, false, false, true );
                // Clearing the player-destination flag along with the commands keeps the unit
                // under AI control.
                fgObj.IsDestinationSetByPlayer = false;
            }
        }
    }

    /// <summary>
    /// Adds nothing; the alert list passed in is left unchanged.
    /// </summary>
    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
    {
        
    }

    public void EnlistUnit( ForegroundObject Unit )
    {
        /* Put a helper unit into the threat fleet.
            */
        if ( Unit.CoordinatingShip != null ) return; //don't touch the subordinates
        if ( Unit.CoordinatedShips != null && Unit.CoordinatedShips.Count > 0 ) return; //don't touch the leaders
        if ( Unit.TargetOfGalaxyWideChase != null ) return; //being chased, leave it alone

        // A unit on a planet missing from the latest reachable list is only stamped with the
        // current second and not enlisted. A unit with no current planet skips this test.
        if (Unit.CurrentPlanet != null && !PlanetIDsThatCanBeReachedFromAnAIHW.Contains(Unit.CurrentPlanet.PlanetNumber))
        {
            //can't be reached from an AI HW, so keeping it where it is doesn't make sense
            Unit.BeenFreeThreatSinceGameSecond = Game.Instance.GameSecond;
            return;
        }

        // Drops all orders and focal-point waiting first so the new behavior starts clean. The
        // refresh flag asks for a new AI decision.
        Unit.ClearCommands(true, false, false, true);
        Unit.IsDestinationSetByPlayer = false;
        Unit.IsWaitingAtFocalPoint = false;
        Unit.FocalPoint = ZenmevelPoint.ZeroZeroInstance;
        Unit.IsAIRefreshNeededNonSim = true;

        // Setting ThreatFleet is what makes the next per-second check collect this unit into the
        // fleet.
        Unit.AIBehaviorType = AIBehaviorType.ThreatFleet;
    }
}
