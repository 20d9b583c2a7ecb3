/*
 * Drives the human-allied roaming enclave faction through one shared instance. Every 19 game
 * seconds it totals the strength of the units under this logic and picks one target planet: an
 * endangered homeworld first, then a reachable AI-held planet near the human homeworlds, then a
 * rally chokepoint. It stores that planet's number in CurrentTargetPlanetID. Per-ship methods read
 * that target each second: ships on the target are steered toward a force-field hiding spot or the
 * friendly command station, and ships elsewhere get wormhole commands along the cheapest planet
 * path. Relations, rules-of-engagement flags and fleet totals persist through a versioned
 * comma-separated string, and the static scratch lists are shared by every call.
 */
using System;
using System.Text;
using Zenmevel.Universal;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Serves as the controller for how RoamingEnclaves will play.
/// </summary>
public class MinorFactionLogic_RoamingEnclaves
{
    /// <summary>
    /// Single shared instance; the constructor is private, so every caller, including
    /// GetShouldEnclaveLaunchSquadrons, reads and writes this one object's target and relations
    /// state.
    /// </summary>
    public static MinorFactionLogic_RoamingEnclaves Instance = new MinorFactionLogic_RoamingEnclaves();

    #region Headers and Core Logic
    #region static temp lists
    /// <summary>
    /// Scratch lists are static and reused on every call rather than allocated per tick; each
    /// method that uses one clears it before and after, so a list's contents never carry meaning
    /// from one call to the next.
    /// </summary>
    private static readonly List<ForegroundObject> temp_Units = new List<ForegroundObject>();
    private static readonly List<Planet> temp_PotentialTargets = new List<Planet>();
    private static readonly List<Planet> temp_AcceptedTargets = new List<Planet>();
    private static readonly List<Planet> temp_Path = new List<Planet>();

    private static readonly List<Planet> temp_HumanHomeworlds = new List<Planet>();

    /// <summary>
    /// Owned by GetIDOfFarthestOutHumanChokepointPlanet: homeworlds, AI-owned planets, all non-AI
    /// planets with a command station, and the flood-fill frontier for one homeworld at a time.
    /// </summary>
    private static readonly List<Planet> temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds = new List<Planet>();
    private static readonly List<Planet> temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets = new List<Planet>();
    private static readonly List<Planet> temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets = new List<Planet>();
    private static readonly List<Planet> temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck = new List<Planet>();

    /// <summary>
    /// Open set, closed set and parent map for FillPlanetListWithCheapestPath; the running path
    /// cost of each planet is kept on the planet itself in WorkingInt64, not here.
    /// </summary>
    private static readonly List<Planet> temp_FillPlanetListWithCheapestPath_OpenSet = new List<Planet>();
    private static readonly List<Planet> temp_FillPlanetListWithCheapestPath_ClosedSet = new List<Planet>();
    private static readonly ZenmevelSparseLookup<Planet, Planet> temp_FillPlanetListWithCheapestPath_CameFromMap = ZenmevelSparseLookup<Planet, Planet>.Create();
    #endregion
    /// <summary>
    /// Written as the first field of the saved string; ReadStateFromString uses the stored value to
    /// decide which later fields exist, so appending a field needs this raised and a matching
    /// version check there.
    /// </summary>
    private const int CurrentSerializationVersion = 5;
    private MinorFactionLogic_RoamingEnclaves()
    {
    }

    /// <summary>
    /// Planet number the whole fleet gathers on or attacks, or -1 for none; it is used directly as
    /// an index into Game.Instance.planets.
    /// </summary>
    public int CurrentTargetPlanetID = -1;
    /// <summary>
    /// True when the target was chosen only as a rally chokepoint rather than as a defence or
    /// attack target; GetShouldEnclaveLaunchSquadrons reads it to hold squadrons back.
    /// </summary>
    public bool CurrentTargetPlanetIsOnlyARallyPoint = false;
    /// <summary>
    /// Kept within 0 to 100 by AddToRelationsWithHumans; each death of a friendly enclave lowers it
    /// by one.
    /// </summary>
    public int RelationsBetweenFriendlyEnclavesAndHumans = 0;
    /// <summary>
    /// Sum of the strength of the auto-building friendly enclaves from the last regular check;
    /// between checks it still sets the path cost granularity used by
    /// DoPerSecondLogicForFriendlyEnclave.
    /// </summary>
    private FInt LastTotalFleetStrength = Mat.Zero;
    /// <summary>
    /// Recounted at each regular check and compared against the population cap, so it can lag by up
    /// to 19 seconds.
    /// </summary>
    public int LastFriendlyEnclaveCount = 0;

    /// <summary>
    /// Rules of engagement read by GetIsPlanetEligibleTargetUnderCurrentRulesOfEngagement; the
    /// defaults defend homeworlds and other human planets but take no part in attacks.
    /// </summary>
    public bool AllowedToDefendHomeworld = true;
    public bool AllowedToDefendOtherPlanets = true;
    public bool AllowedToAssistAttacks = false;
    public bool AllowedToAttackIndependently = false;

    /// <summary>
    /// Centre of the allied force field on the target planet that overlaps the most others,
    /// recomputed every second; the zero point means there is none, and ships then fall back to a
    /// friendly command station.
    /// </summary>
    private ZenmevelPoint temp_BestPlaceToHideOnTargetPlanet = ZenmevelPoint.ZeroZeroInstance;

    //only used for logging
    private readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();

    /// <summary>
    /// Restores every field to its declared default and empties all scratch lists and the log
    /// buffer, so a new game starts from the same state as a freshly built instance.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        this.CurrentTargetPlanetID = -1;
        this.CurrentTargetPlanetIsOnlyARallyPoint = false;
        this.RelationsBetweenFriendlyEnclavesAndHumans = 0;
        this.LastTotalFleetStrength = Mat.Zero;
        this.LastFriendlyEnclaveCount = 0;

        this.AllowedToDefendHomeworld = true;
        this.AllowedToDefendOtherPlanets = true;
        this.AllowedToAssistAttacks = false;
        this.AllowedToAttackIndependently = false;

        temp_Units.Clear();
        temp_PotentialTargets.Clear();
        temp_AcceptedTargets.Clear();
        temp_Path.Clear();
        temp_HumanHomeworlds.Clear();

        this.temp_BestPlaceToHideOnTargetPlanet = ZenmevelPoint.ZeroZeroInstance;
        //only used for logging
        this.loggingBuffer.Clear();

        temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Clear();

        temp_FillPlanetListWithCheapestPath_OpenSet.Clear();
        temp_FillPlanetListWithCheapestPath_ClosedSet.Clear();
        temp_FillPlanetListWithCheapestPath_CameFromMap.Clear();
    }

    #endregion

    #region Serialization
    /// <summary>
    /// Writes the version, then nine comma-separated fields in a fixed order that
    /// ReadStateFromString must consume in exactly the same order. Fleet strength is stored as its
    /// raw fixed-point integer so it reloads without rounding.
    /// </summary>
    public void SerializeStateToStringBuilder(StringBuilder Builder)
    {
        Builder.Append(CurrentSerializationVersion);

        Builder.Append(',').Append(this.CurrentTargetPlanetID);
        Builder.Append(',').Append(Configuration.WriteBool(this.CurrentTargetPlanetIsOnlyARallyPoint));
        Builder.Append(',').Append(this.RelationsBetweenFriendlyEnclavesAndHumans);
        Builder.Append(',').Append(this.LastTotalFleetStrength.RawValue);

        Builder.Append(',').Append(Configuration.WriteBool(this.AllowedToDefendHomeworld));
        Builder.Append(',').Append(Configuration.WriteBool(this.AllowedToDefendOtherPlanets));
        Builder.Append(',').Append(Configuration.WriteBool(this.AllowedToAssistAttacks));
        Builder.Append(',').Append(Configuration.WriteBool(this.AllowedToAttackIndependently));

        Builder.Append(',').Append(this.LastFriendlyEnclaveCount);
    }

    /// <summary>
    /// Reads fields in write order and uses the stored version to skip fields that older saves
    /// lack; fields absent from the save keep whatever value they currently hold. For example a
    /// version 2 string holds version, target, relations and one obsolete slot. A missing or
    /// non-numeric field makes Convert or the index throw.
    /// </summary>
    public void ReadStateFromString(string SerializedString)
    {
        string[] splitString = SerializedString.Split(new char[] { ',' });
        // lay out the variables in the same order that we made the string above
        int version = Convert.ToInt32(splitString[0]);
        int index = 1; // start at 1 because we already did the [0] above
        this.CurrentTargetPlanetID = Convert.ToInt32(splitString[index++]);
        if (version >= 3)
            this.CurrentTargetPlanetIsOnlyARallyPoint = Configuration.ReadBool(splitString[index++]);
        this.RelationsBetweenFriendlyEnclavesAndHumans = Convert.ToInt32(splitString[index++]);
        if (version >= 2)
        {
            // Versions 2 to 4 stored a value in this slot that is no longer read, so only the
            // index advances; from version 5 the slot holds the raw fleet strength.
            if (version < 5)
                index++; // skip 1 index
            else
                this.LastTotalFleetStrength = FInt.Create(Convert.ToInt64(splitString[index++]), false);
        }

        if (version >= 3)
        {
            this.AllowedToDefendHomeworld = Configuration.ReadBool(splitString[index++]);
            this.AllowedToDefendOtherPlanets = Configuration.ReadBool(splitString[index++]);
            this.AllowedToAssistAttacks = Configuration.ReadBool(splitString[index++]);
            this.AllowedToAttackIndependently = Configuration.ReadBool(splitString[index++]);
        }

        if(version >= 4)
            this.LastFriendlyEnclaveCount = Convert.ToInt32(splitString[index++]);
    }
    #endregion

    #region Per-game-second logic
    /// <summary>
    /// Runs once per game second on the main thread. A regular check every 19 seconds chooses the
    /// target, and every call then refreshes the hiding spot on the current target. Nothing happens
    /// unless expansion index 2 is enabled and the faction intensity is above zero.
    /// </summary>
    public void PerformPerGameSecondMainThreadLogic()
    {
        if (!Game.Instance.Options.EnabledExpansions[2])
            return;

        if (Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulRoamingEnclaves] <= 0)
            return;

        temp_Units.Clear();
        this.loggingBuffer.Clear();

        //every 19 seconds do the "regular" logic, for calculating which planet they will launch from for attacks
        bool regularCheckTick = Game.Instance.GameSecond > 0 && Game.Instance.GameSecond % 19 == 0;
        // With the modulo test this fires at seconds 19, 38, 57 and so on; second 0 is excluded
        // even though 0 % 19 is 0.
        if (regularCheckTick)
        {
            // Holds the chosen target through every stage; once it is set, each later stage is
            // skipped, so homeworld defence wins over keeping the current target, which wins over
            // a fresh target, which wins over a rally point.
            Planet emergencyTargetPlanet = null;
            temp_HumanHomeworlds.Clear();
            // Collects every human homeworld, which later serve as distance origins, and picks the
            // one with the highest AI strength of at least 50 as an emergency target; on equal
            // strength the later planet in the list wins, because only a strictly stronger current
            // choice is kept.
            if (this.AllowedToDefendHomeworld)
            {
                for (int i = 0; i < Game.Instance.planets.Count; i++)
                {
                    Planet planet = Game.Instance.planets[i];
                    if (planet.IsObstacle || planet.IsOffroad)
                        continue;
                    
                    if (planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome)
                        continue;

                    //we have to deal with the case where the player is MIA during early game - if the player doesn't have any units, don't go on auto-suicide mission
                    temp_HumanHomeworlds.Add(planet);
                    if (planet.LastAIMilitaryStrengthSim < 50)
                        continue;

                    if (emergencyTargetPlanet != null && emergencyTargetPlanet.LastAIMilitaryStrengthSim > planet.LastAIMilitaryStrengthSim)
                        continue;

                    emergencyTargetPlanet = planet;
                }

                if (emergencyTargetPlanet != null)
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                        this.loggingBuffer.Add("Doing emergency defensive deployment to home planet ").Add(emergencyTargetPlanet.Name).Add(Environment.NewLine);
            }

            // Strength of auto-building friendly enclaves, split by whether they sit on the
            // current target; every other unit under this logic is added to its planet's
            // WorkingFInt instead.
            FInt totalExistingFleetStrengthNotOnTarget = Mat.Zero;
            FInt totalExistingFleetStrengthOnTarget = Mat.Zero;
            FInt aiStrengthMustBeThisHighToCountAsBlockingPlanet = Mat.Zero;
            FInt aiStrengthMustBeThisLowToBeAttackable = Mat.Zero;

            // Mean strength of four unit types, used as the value of each extra ship an enclave
            // could build from its stored build points.
            FInt onePercentOfCorvetteStrength = DatabaseContent.UnitTypes[786].Strength + DatabaseContent.UnitTypes[787].Strength + DatabaseContent.UnitTypes[789].Strength + DatabaseContent.UnitTypes[788].Strength;
            onePercentOfCorvetteStrength /= 4;

            // Reset before recounting so the count reflects only the units found in this pass.
            this.LastFriendlyEnclaveCount = 0;

            // WorkingFInt is set on every planet, obstacle and offroad ones included, before they
            // are skipped, so no planet keeps a stale value from an earlier tick.
            for (int i = 0; i < Game.Instance.planets.Count; i++)
            {
                Planet planet = Game.Instance.planets[i];
                planet.WorkingFInt = planet.LastHumanMilitaryStrengthSim; //we need our own version, which includes external incoming, so we can know when to escape…but that does not include our own, so we then add ours on top

                if (planet.IsOffroad || planet.IsObstacle)
                    continue;

                for (int k = 0; k < planet.FgPlayerUnits.Count; k++)
                {
                    ForegroundObject fgObj = planet.FgPlayerUnits[k];
                    // Only units whose type is flagged for this logic are gathered, counted toward
                    // strength and reconciled with the target.
                    if (!fgObj.UnitData.Immutable.IsControlledByHumanFriendlyRoamingEnclaveLogic)
                        continue;

                    temp_Units.Add(fgObj);

                    FInt strength = fgObj.GetCurrentStrength(false);
                    if (fgObj.UnitData.Immutable.Type == ForegroundObjectType.NeinzulRoamingEnclaveHumanAlly)
                        this.LastFriendlyEnclaveCount++;

                    // Example: 250 internal build points at 100 points per ship gives 2 extra
                    // ships by integer division, so two mean strengths are added. Only these
                    // enclaves count toward the fleet totals; an enclave with no per-ship cost,
                    // like every other unit, adds to the planet's WorkingFInt.
                    if (fgObj.UnitData.Immutable.Type == ForegroundObjectType.NeinzulRoamingEnclaveHumanAlly && fgObj.UnitData.AbstractedAutoFactoryBuildPointsPerShip > 0)
                    {
                        int numberOfExtraAutoBuiltShips = fgObj.InternalBuildPoints / fgObj.UnitData.AbstractedAutoFactoryBuildPointsPerShip;
                        strength += numberOfExtraAutoBuiltShips * onePercentOfCorvetteStrength;
                        if (planet.PlanetNumber == this.CurrentTargetPlanetID)
                            totalExistingFleetStrengthOnTarget += strength;
                        else
                            totalExistingFleetStrengthNotOnTarget += strength;
                    }
                    else
                    {
                        planet.WorkingFInt += strength;
                    }

                    // This compares against the target from before this check; if the target
                    // changes below, every gathered unit is checked again against the new one.
                    CheckForClearingWormholeAndWaitCommands(fgObj);
                }
            }

            this.LastTotalFleetStrength = totalExistingFleetStrengthOnTarget + totalExistingFleetStrengthNotOnTarget;

            // Example: a fleet total of 800 makes a planet with AI strength of 100 or more a
            // blocking planet, and lets the fleet take on up to 800 of AI strength after half the
            // allied strength there is subtracted.
            aiStrengthMustBeThisHighToCountAsBlockingPlanet = this.LastTotalFleetStrength /8;
            aiStrengthMustBeThisLowToBeAttackable = this.LastTotalFleetStrength;

            if (Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                this.loggingBuffer.Add("Fleet power check:").Add(Environment.NewLine);
                this.loggingBuffer.Add("totalExistingFleetStrengthNotOnTarget:").Add(totalExistingFleetStrengthNotOnTarget.ReadableString).Add(Environment.NewLine);
                this.loggingBuffer.Add("totalExistingFleetStrengthOnTarget:").Add(totalExistingFleetStrengthOnTarget.ReadableString).Add(Environment.NewLine);
                this.loggingBuffer.Add("aiStrengthMustBeThisHighToCountAsBlockingPlanet:").Add(aiStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString).Add(Environment.NewLine);
                this.loggingBuffer.Add("aiStrengthMustBeThisLowToBeAttackable:").Add(aiStrengthMustBeThisLowToBeAttackable.ReadableString).Add(Environment.NewLine);
            }


            // Target selection runs only when no homeworld needs emergency defence.
            if (emergencyTargetPlanet == null)
            {
                #region Select targets
                //if we're already targeting a planet, and we have more strength there than enemies, and that planet has plenty of enemies left there still, just stay there
                if (this.CurrentTargetPlanetID != -1)
                {
                    // The stored number indexes the planet list directly, so it has to be a valid
                    // index into Game.Instance.planets.
                    Planet currentTargetPlanet = Game.Instance.planets[this.CurrentTargetPlanetID];
                    if (currentTargetPlanet != null && this.GetIsPlanetEligibleTargetUnderCurrentRulesOfEngagement(currentTargetPlanet))
                    {
                        // Shifting right by one halves the threshold, so with a blocking threshold
                        // of 100 the current target is kept only while its AI strength exceeds 50.
                        // It is then kept if allied strength on the planet beats the AI, or would
                        // once the fleet strength not yet on the target is added.
                        if (currentTargetPlanet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim > (aiStrengthMustBeThisHighToCountAsBlockingPlanet >> 1))
                        {
                            //if the AI is bigger, and we have not dropped below 1/2 of the bottom threshold, then just stay put and fight
                            if (currentTargetPlanet.WorkingFInt > currentTargetPlanet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim)
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    this.loggingBuffer.Add("Keeping current target planet (").Add(currentTargetPlanet.Name).Add(") because allied strength on that planet already exceeds enemy strength there, but human strength has not dropped below 1/2 the bottom threshold.  Math breakdown:").Add(Environment.NewLine)
                                    .Add("\t").Add("planet.AIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim:").Add(currentTargetPlanet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim.ReadableString).Add(Environment.NewLine)
                                    .Add("\t").Add("aiStrengthMustBeThisHighToCountAsBlockingPlanet/2:").Add((aiStrengthMustBeThisHighToCountAsBlockingPlanet / 2).ReadableString).Add(Environment.NewLine);
                                emergencyTargetPlanet = currentTargetPlanet;
                            }
                            else if (totalExistingFleetStrengthNotOnTarget + currentTargetPlanet.WorkingFInt > currentTargetPlanet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim)
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    this.loggingBuffer.Add("Keeping current target planet (").Add(currentTargetPlanet.Name).Add(") because allied strength plus still-enroute fleet strength exceeds enemy strength there but enemy strength has not dropped below 1/2 the bottom threshold, math breakdown:").Add(Environment.NewLine)
                                        .Add("\t").Add("planet.AIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim:").Add(currentTargetPlanet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim.ReadableString).Add(Environment.NewLine)
                                        .Add("\t").Add("aiStrengthMustBeThisHighToCountAsBlockingPlanet/2:").Add((aiStrengthMustBeThisHighToCountAsBlockingPlanet / 2).ReadableString).Add(Environment.NewLine);
                                    emergencyTargetPlanet = currentTargetPlanet;
                            }
                        }
                    }
                }

                //…otherwise, find planets that still have some AI stuffs to kill
                if (emergencyTargetPlanet == null && aiStrengthMustBeThisLowToBeAttackable > 0 )
                {
                    // Reached only when no target is set and the fleet total is above zero; with a
                    // zero total no planet could pass the attackable test.
                    temp_PotentialTargets.Clear();
                    temp_AcceptedTargets.Clear();
                    // Set only when the current target passes the attackable test, so it can be
                    // kept without any distance comparison.
                    Planet currentTargetInAccessibleTargets = null;

                    //start with the home command station planets
                    for (int i = 0; i < Game.Instance.planets.Count; i++)
                    {
                        Planet planet = Game.Instance.planets[i];
                        if (planet.IsOffroad || planet.IsObstacle)
                            continue;

                        if (planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome)
                            continue;

                        temp_PotentialTargets.Add(planet);
                    }
                    // The loop bound is re-read each pass, so neighbours appended below are
                    // visited too. This makes a breadth-first spread from the homeworlds that
                    // passes through planets whose AI strength is under the blocking threshold and
                    // stops at planets at or above it, which are judged as targets. A neighbour
                    // already in the list is not added again.
                    for (int tp = 0; tp < temp_PotentialTargets.Count; tp++)
                    {
                        Planet planet = temp_PotentialTargets[tp];
                        // Planets under the blocking threshold count as passable and spread the
                        // search to their neighbours; planets at or above it fall through to the
                        // attackable test.
                        if (planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim < aiStrengthMustBeThisHighToCountAsBlockingPlanet)
                        {
                            // A weak planet is accepted only when it is the current target and its
                            // AI strength is at least half the blocking threshold. Unlike stronger
                            // accepted planets it does not set currentTargetInAccessibleTargets,
                            // so it competes on distance with the rest.
                            if (planet.PlanetNumber == this.CurrentTargetPlanetID && 
                                planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim >= (aiStrengthMustBeThisHighToCountAsBlockingPlanet >> 1))
                            {
                                if (!this.GetIsPlanetEligibleTargetUnderCurrentRulesOfEngagement(planet))
                                {
                                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                        this.loggingBuffer.Add("Rejecting low-enemy-strength current-target planet ").Add(planet.Name).Add(" because targeting it is not allowed by current rules of engagement").Add(Environment.NewLine);
                                }
                                else
                                {
                                    //if it is our current target, and it is not TOO low, we only really switch off of it if we're coming in under a lot
                                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                        this.loggingBuffer.Add("Accepting low-enemy-strength planet ").Add(planet.Name)
                                            .Add(" because it is the current target and not TOO low, math breakdown:").Add(Environment.NewLine)
                                            .Add("\t").Add("planet.AIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim:").Add(planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim.ReadableString).Add(Environment.NewLine)
                                            .Add("\t").Add("aiStrengthMustBeThisHighToCountAsBlockingPlanet/2:").Add((aiStrengthMustBeThisHighToCountAsBlockingPlanet/2).ReadableString).Add(Environment.NewLine);
                                    temp_AcceptedTargets.Add(planet);
                                }
                            }
                            else if (planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim > 0)
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    this.loggingBuffer.Add("Rejecting too-low-enemy-strength planet ").Add(planet.Name)
                                        .Add(", math breakdown:").Add(Environment.NewLine)
                                        .Add("\t").Add("planet.AIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim:").Add(planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim.ReadableString).Add(Environment.NewLine)
                                        .Add("\t").Add("aiStrengthMustBeThisHighToCountAsBlockingPlanet:").Add(aiStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString).Add(Environment.NewLine);
                            }

                            //we even add the planets this is linked to to the list so we can count all of their strengths, because this may be a high-traffic choke
                            for (int n = 0; n < planet.LinkedPlanets.Count; n++)
                            {
                                Planet adjacentPlanet = planet.LinkedPlanets[n];
                                if (adjacentPlanet.IsObstacle || adjacentPlanet.IsOffroad)
                                    continue;

                                if (temp_PotentialTargets.Contains(adjacentPlanet))
                                    continue;
                                temp_PotentialTargets.Add(adjacentPlanet);
                            }

                            // Weak planets never reach the attackable test or the shared log block
                            // below.
                            continue;
                        }
                        
                        //we can only attack a planet if the enemy strength there, less half of ours, is within what our fleet can take on
                        if (planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim - (planet.WorkingFInt / 2) <= aiStrengthMustBeThisLowToBeAttackable )
                        {
                            //because this is an independent AI, we do not care about alliances – we just attack AI stuff that is "low enough"

                            if (!this.GetIsPlanetEligibleTargetUnderCurrentRulesOfEngagement(planet))
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    this.loggingBuffer.Add("Rejecting significant-but-not-excessive enemy-strength planet ").Add(planet.Name).Add(" because targeting it is not allowed by current rules of engagement").Add(Environment.NewLine);
                            }
                            else
                            {
                                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                    this.loggingBuffer.Add("Accepting significant-but-not-excessive enemy-strength planet ");
                                // Example: AI strength 900 with 400 allied strength there and a
                                // fleet total of 800 gives 900 - 200 = 700, which is within 800,
                                // so the planet is accepted.
                                temp_AcceptedTargets.Add(planet);
                                if (planet.PlanetNumber == this.CurrentTargetPlanetID)
                                    currentTargetInAccessibleTargets = planet;
                            }
                        }
                        else
                        {
                            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                this.loggingBuffer.Add("Rejecting excessive enemy-strength planet ");
                        }
                        // Completes the log line begun by the accept or reject message above, so
                        // the planet name follows that text.
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            this.loggingBuffer.Add(planet.Name).Add(", math breakdown:").Add(Environment.NewLine)
                                .Add("\t").Add("planet.AIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim:").Add(planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim.ReadableString).Add(Environment.NewLine)
                                .Add("\t").Add("aiStrengthMustBeThisHighToCountAsBlockingPlanet:").Add(aiStrengthMustBeThisHighToCountAsBlockingPlanet.ReadableString).Add(Environment.NewLine)
                                .Add("\t").Add("( planet.HumanMilitaryStrengthSim / 2 ):").Add((planet.WorkingFInt / 2).ReadableString).Add(Environment.NewLine)
                                .Add("\t").Add("aiStrengthMustBeThisLowToBeAttackable:").Add(aiStrengthMustBeThisLowToBeAttackable.ReadableString).Add(Environment.NewLine);
                        
                    }
                        
                    // Keeping an acceptable current target avoids switching targets at every
                    // check.
                    if (currentTargetInAccessibleTargets != null)
                    {
                        //if we're already targeting a planet that is acceptible, then don't switch
                        emergencyTargetPlanet = currentTargetInAccessibleTargets;
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            this.loggingBuffer.Add("Current target planet is in accessible target list, so continuing to target ").Add(emergencyTargetPlanet.Name).Add(Environment.NewLine);
                    }
                    else if (temp_AcceptedTargets.Count > 0)
                    {
                        //if we're not targeting a planet that is acceptible, pick a random one that is an acceptable choice
                        EventAttackLogic.Instance.SetWorkingDistanceForAllPlanetsFromOriginList(temp_HumanHomeworlds);

                        // The call above fills WorkingInt from the homeworld list; sorting
                        // ascending puts the smallest value at index 0.
                        temp_AcceptedTargets.Sort((Planet Left, Planet Right) =>
                        {
                            return Left.WorkingInt.CompareTo(Right.WorkingInt);
                        });
                        int nearestDistance = temp_AcceptedTargets[0].WorkingInt;
                        // Every target more than one step beyond the smallest value is removed,
                        // and one of the rest is picked at random. Example: values 2, 3, 3 and 5
                        // keep the first three.
                        int maxDistanceWeWillSelectFrom = nearestDistance + 1;
                        for (int i = temp_AcceptedTargets.Count - 1; i >= 0; i--)
                        {
                            if (i == 0)
                                continue;//keep at least one, just in case the INT overflowed

                            if (temp_AcceptedTargets[i].WorkingInt > maxDistanceWeWillSelectFrom)
                                temp_AcceptedTargets.RemoveAt(i);
                        }

                        // Picks one of the remaining targets through the game's simulation random
                        // generator.
                        emergencyTargetPlanet = temp_AcceptedTargets[Game.Instance.GameRandomSim.Next(0, temp_AcceptedTargets.Count)];
                        if (Game.Instance.GameSettings.EnableAdvancedLogging)
                            this.loggingBuffer.Add("Selecting random accessible target ").Add(emergencyTargetPlanet.Name).Add(Environment.NewLine);
                    }
                    temp_PotentialTargets.Clear();
                    temp_AcceptedTargets.Clear();
                }
                #endregion
            }
            // Marks a rally-point target; it stays false for every target chosen above.
            bool lowMargin = false;
            if (emergencyTargetPlanet == null)
            {
                //if we really have no target, find a main human chokepoint planet to assemble at, so we are ready to launch
                int id = GetIDOfFarthestOutHumanChokepointPlanet(!this.AllowedToDefendOtherPlanets);
                if (id >= 0)
                {
                    lowMargin = true;
                    emergencyTargetPlanet = Game.Instance.planets[id];
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                        this.loggingBuffer.Add("No accessible eligible targets, so rallying on the planet we guess is the main human chokepoint, or on a human homeworld if no solid chokepoint detected: ").Add(emergencyTargetPlanet.Name).Add(Environment.NewLine);
                }
                else
                {
                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                        this.loggingBuffer.Add("No accessible eligible targets, and no human planet to rally on.  What did you DO?!").Add(Environment.NewLine);
                }
            }


            // Stored at every regular check, so finding a real target later clears the rally flag.
            this.CurrentTargetPlanetIsOnlyARallyPoint = lowMargin;
            // -1 clears the target and the hiding spot. A new target resets the hiding spot and
            // re-checks each unit, so waits and wormhole orders aimed at the old target are
            // dropped. An unchanged target keeps both.
            int idToUse = emergencyTargetPlanet == null ? -1 : emergencyTargetPlanet.PlanetNumber;
            if (idToUse == -1)
            {
                this.CurrentTargetPlanetID = -1;
                this.temp_BestPlaceToHideOnTargetPlanet = ZenmevelPoint.ZeroZeroInstance;
            }
            else if (idToUse != this.CurrentTargetPlanetID)
            {
                this.CurrentTargetPlanetID = idToUse;
                this.temp_BestPlaceToHideOnTargetPlanet = ZenmevelPoint.ZeroZeroInstance;
                //we check to see if all the ships that were on a wormhole path there are still there, and if so, we cancel their wormhole command so they come back to target
                for (int i = 0; i < temp_Units.Count; i++)
                {
                    ForegroundObject fgObj = temp_Units[i];
                    CheckForClearingWormholeAndWaitCommands(fgObj);
                }
            }

            // Written only with advanced logging on; the buffer holds every message from this
            // check and is cleared at the end of the call.
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                Configuration.WriteToInfoFile("LogicLog_MinorFaction_RoamingEnclaves.txt", "Doing Fleet Logic regular check; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine + this.loggingBuffer.ToString());

            temp_HumanHomeworlds.Clear();
        }

        // Runs every second, not only on regular checks, so the hiding spot follows force fields
        // as they move or drop.
        if (this.CurrentTargetPlanetID != -1)
        {
            Planet currentTargetPlanet = Game.Instance.planets[this.CurrentTargetPlanetID];
            if (currentTargetPlanet != null)
            {
                PlanetUnitRollup unitRollup = currentTargetPlanet.TeamUnits[0];
                //deal with force fields by moving to the position with the most force field overlap.  
                //Yes we're using WorkingToBeSkipped as a generic flag.  It is a very handy concept.
                int highestCount = 0;
                ZenmevelPoint bestPlace = ZenmevelPoint.ZeroZeroInstance;
                // For each field not yet absorbed into another's group, counts the other active
                // fields within the larger of the two radii and marks them so they are not used as
                // group centres later in this pass. Example: with B and C each in range of A, A
                // scores 3 and B and C are skipped.
                for (int i = 0; i < unitRollup.AlliedForceFields.Count; i++)
                {
                    ForegroundObject field = unitRollup.AlliedForceFields[i];
                    if (field.WorkingToBeSkipped)
                        continue;
                    if (field.CurrentForceFieldRadius <= 0)
                        continue;
                    int fieldCountForThisOne = 1;
                    for (int q = 0; q < unitRollup.AlliedForceFields.Count; q++)
                    {
                        if (i == q)
                            continue;
                        ForegroundObject otherField = unitRollup.AlliedForceFields[q];
                        if (otherField.CurrentForceFieldRadius <= 0)
                            continue;
                        int distance = Mat.VeryBasicWrongRange(field.LocationCenter, otherField.LocationCenter);
                        if (distance > Math.Max(field.CurrentForceFieldRadius, otherField.CurrentForceFieldRadius))
                            continue;
                        otherField.WorkingToBeSkipped = true;
                        fieldCountForThisOne++;
                        if ((unitRollup.AlliedForceFields.Count - q) < (highestCount - fieldCountForThisOne))
                        {
                            //we're done - there are too few forcefields remaining to check to matter
                            break;
                        }
                    }
                    if (fieldCountForThisOne > highestCount)
                    {
                        highestCount = fieldCountForThisOne;
                        bestPlace = field.LocationCenter;
                    }
                }
                // When no field has a positive radius the best place stays the zero point, which
                // ships treat as no hiding spot.
                if (!Mat.IsPointEmpty(bestPlace))
                    this.temp_BestPlaceToHideOnTargetPlanet = bestPlace;
                else
                    this.temp_BestPlaceToHideOnTargetPlanet = ZenmevelPoint.ZeroZeroInstance;
            }
        }

        temp_Units.Clear();
        this.loggingBuffer.Clear();
    }

    /// <summary>
    /// Checks run in order and the first failing one returns false. With neither attack flag set,
    /// only planets held by a non-AI command station qualify; with assisting allowed, the human
    /// strength there must be at least half the AI strength; attacking independently lifts both
    /// limits, while the homeworld and other-planet rules still apply.
    /// </summary>
    private bool GetIsPlanetEligibleTargetUnderCurrentRulesOfEngagement(Planet Planet)
    {
        if (!this.AllowedToDefendHomeworld)
        {
            if (Planet.OrbitalCommandStation != null && Planet.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
            {
                //we cannot target human homeworlds
                return false;
            }
        }

        if (!this.AllowedToDefendOtherPlanets)
        {
            if (Planet.OrbitalCommandStation != null && Planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI && Planet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome)
            {
                //we cannot target non-AI planets other than homeworlds if we are set to homeworld-only defense
                return false;
            }
        }

        if (!this.AllowedToAttackIndependently)
        {
            if (!this.AllowedToAssistAttacks)
            {
                if (Planet.OrbitalCommandStation == null || Planet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
                    return false;
            }
            else
            {
                // Example: AI strength 600 needs at least 300 human strength on the planet for an
                // assisted attack.
                if (Planet.LastHumanMilitaryStrengthSim < (Planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim >> 1))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Finds the human planet with the largest WorkingInt from the homeworlds that cuts every other
    /// homeworld off from all AI planets. For each candidate it floods out from each other
    /// homeworld across links, treating the candidate as a wall, and reaching an AI planet rejects
    /// it. Returns -1 without both a human homeworld and an AI planet, and otherwise the first
    /// homeworld when no candidate passes.
    /// </summary>
    public static int GetIDOfFarthestOutHumanChokepointPlanet(bool OnlyAllowHomeworlds)
    {
        int result = -1;
        temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets.Clear();

        temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Clear();
        //first gather the list of planets that we own, and are owned by an AI
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            Planet planet = Game.Instance.planets[i];
            if (planet.IsObstacle || planet.IsOffroad)
                continue;

            if (planet.OrbitalCommandStation == null)
                continue;

            // Planets with a command station split into AI-owned and the rest; every non-AI
            // station planet is a candidate, and home stations are also listed as homeworlds.
            if (planet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
                temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets.Add(planet);
            else
            {
                if (planet.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
                    temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Add(planet);
                temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets.Add(planet);
            }
        }

        if (temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Count > 0 && temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets.Count > 0)
        {
            EventAttackLogic.Instance.SetWorkingDistanceForAllPlanetsFromOriginList(temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds);
            // Descending order, so candidates with the largest WorkingInt are tested first and the
            // first to pass is returned.
            temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets.Sort((Planet Left, Planet Right) =>
            {
                return Right.WorkingInt.CompareTo(Left.WorkingInt);
            });

            //then, slowly expand out from every home planet / human planet.
            //if we reach 1) the full list without an AI planet
            for (int i = 0; i < temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets.Count; i++)
            {
                Planet ourPlanet = temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets[i];
                if (OnlyAllowHomeworlds && !temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Contains(ourPlanet))
                    continue;

                bool foundAI = false;
                for (int j = 0; j < temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Count; j++)
                {
                    Planet currentHomePlanet = temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds[j];
                    // A homeworld is never flooded from when it is itself the candidate, so with a
                    // single homeworld, that homeworld passes whenever its turn as a candidate
                    // comes.
                    if (currentHomePlanet == ourPlanet)
                        continue;

                    temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Clear();
                    temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Add(currentHomePlanet);

                    for (int loop = 0; loop < temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Count; loop++)
                    {
                        Planet currentPlanetToCheck = temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck[loop];
                        for (int i2 = 0; i2 < currentPlanetToCheck.LinkedPlanets.Count; i2++)
                        {
                            Planet linkedPlanet = currentPlanetToCheck.LinkedPlanets[i2];
                            if (linkedPlanet.IsOffroad)//remember that wormholes are perfectly safe to use if they are unexpended
                                continue;

                            // The frontier list doubles as the visited set; only offroad links are
                            // skipped, so obstacle planets are crossed.
                            if (temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Contains(linkedPlanet))
                                continue;

                            if (linkedPlanet == ourPlanet)
                                continue;

                            if (temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets.Contains(linkedPlanet))
                            {
                                foundAI = true;
                                break;//no need to keep checking
                            }

                            temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Add(linkedPlanet);
                        }
                        if (foundAI)
                            break;//no need to keep checking
                    }

                    // The frontier is reused for the next homeworld, so it is emptied here.
                    temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Clear();

                    if (foundAI)
                        break;//no need to keep checking
                }
                if (foundAI)
                    continue;//keep checking planets further out, because we don't have all of our planets covered yet

                //we got through the whole list without finding a planet with enemies near it, so this planet is as far out as we go
                result = ourPlanet.PlanetNumber;
                break;
            }

            // Falls back to the first homeworld in planet order.
            if (result == -1)
                result = temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds[0].PlanetNumber;
        }

        temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanHomeworlds.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_AIPlanets.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_HumanPlanets.Clear();
        temp_GetIDOfFarthestOutHumanChokepointPlanet_PlanetsToCheck.Clear();
        return result;
    }

    /// <summary>
    /// Reconciles one unit's orders with CurrentTargetPlanetID. planetNum ends as the target of the
    /// last wormhole command in the list, and onlyWormholeCommand is set only when the command at
    /// index 0 is a wormhole with a target planet.
    /// </summary>
    private void CheckForClearingWormholeAndWaitCommands(ForegroundObject fgObj)
    {
        //check wormholes to be sure we're still going the right way
        bool onlyWormholeCommand = false;
        int planetNum = -1;
        if (fgObj.CurrentCommands != null)
        {
            for (int q = 0; q < fgObj.CurrentCommands.Count; q++)
            {
                UnitCommand command = fgObj.CurrentCommands[q];
                if (command.Type != UnitCommandType.Wormhole)
                    continue;
                if (command.TargetPlanet == null)
                    continue;
                planetNum = command.TargetPlanet.PlanetNumber;
                if (q == 0)
                    onlyWormholeCommand = true;
            }
        }

        bool destinationBasedOnCurrentLogicDecision = (planetNum != -1 && planetNum == this.CurrentTargetPlanetID);
        // Unless the unit's first command is a wormhole and its wormhole chain ends at the current
        // target, any wait at a focal point is cancelled and an AI refresh is flagged.
        if ( !(onlyWormholeCommand && destinationBasedOnCurrentLogicDecision))
        {
            //we're not actually on our way to our destination, so we cannot keep doing this waiting stuff, or we'll be murdered by a fog debt enemy surprise
            if (fgObj.IsWaitingAtFocalPoint ||
                fgObj.FocalPoint != ZenmevelPoint.ZeroZeroInstance)
            {
                fgObj.IsWaitingAtFocalPoint = false;
                fgObj.FocalPoint = ZenmevelPoint.ZeroZeroInstance;
                fgObj.IsAIRefreshNeededNonSim = true;
            }
        }

        // Commands are cleared when the unit is neither on the target nor bound for it, or is
        // already on the target but still leads with a wormhole command. Example: on planet 4 with
        // target 7, wormholes ending at 7 keep the orders and wormholes ending at 9 lose them.
        if (fgObj.CurrentPlanet != null)
        {
            //either we're neither at nor heading to our target, or we're at the target but still holding a wormhole command, so clear our commands
            if (!(fgObj.CurrentPlanet.PlanetNumber == this.CurrentTargetPlanetID || destinationBasedOnCurrentLogicDecision) ||
                (fgObj.CurrentPlanet.PlanetNumber == this.CurrentTargetPlanetID && onlyWormholeCommand))
            {
                fgObj.ClearCommands(true, false, false, true);
                fgObj.IsDestinationSetByPlayer = false;
            }
        }

    }

    public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
    {
    }
    /// <summary>
    /// Deaths with no planet are ignored. Only the death of a friendly enclave changes state,
    /// lowering relations by one but never below zero. The log file is written only when a message
    /// was buffered.
    /// </summary>
    public void ProcessDeathOfUnitOn(ForegroundObject Unit, Planet Planet)
    {
        if (Planet == null)
            return;

        this.loggingBuffer.Clear();

        int saveValue = this.RelationsBetweenFriendlyEnclavesAndHumans;
        if (Unit.UnitData.Immutable.Type == ForegroundObjectType.NeinzulRoamingEnclaveHumanAlly)
        {
            this.AddToRelationsWithHumans(-1);
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                this.loggingBuffer.Add("Handling death of NeinzulRoamingEnclaveHumanAlly, relations-with-humans from ")
                    .Add(saveValue).Add(" => ").Add(this.RelationsBetweenFriendlyEnclavesAndHumans)
                    .Add(Environment.NewLine);
        }

        if (this.loggingBuffer.GetLength() > 0 && Game.Instance.GameSettings.EnableAdvancedLogging)
            Configuration.WriteToInfoFile("LogicLog_MinorFaction_RoamingEnclaves.txt", "During on-death logic check, faction intensity set at " +
                Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulRoamingEnclaves] + "; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine + this.loggingBuffer.ToString());
    }

    /// <summary>
    /// Clamps after adding, so an overshoot in either direction lands on the bound; 99 plus 5 gives
    /// 100.
    /// </summary>
    private void AddToRelationsWithHumans(int Amount)
    {
        this.RelationsBetweenFriendlyEnclavesAndHumans += Amount;
        if (this.RelationsBetweenFriendlyEnclavesAndHumans < 0)
            this.RelationsBetweenFriendlyEnclavesAndHumans = 0;
        if (this.RelationsBetweenFriendlyEnclavesAndHumans > 100)
            this.RelationsBetweenFriendlyEnclavesAndHumans = 100;
    }

    /// <summary>
    /// Per-second orders for one friendly enclave. On the target planet it keeps the ship near a
    /// hiding spot; elsewhere it strips orders other than wormholes and, when no wormhole order is
    /// left, queues one wormhole command per hop of the cheapest path to the target.
    /// </summary>
    public void DoPerSecondLogicForFriendlyEnclave(ForegroundObject Ship)
    {
        if (Ship.CurrentPlanet == null)
            return;

        bool onOurCurrentTarget = Ship.CurrentPlanet.PlanetNumber == this.CurrentTargetPlanetID;
        ForegroundObject commandStation = Ship.CurrentPlanet.OrbitalCommandStation;
        if (onOurCurrentTarget)
        {
            // A non-empty DestinationPoint is taken to mean the ship is already moving to a spot.
            bool isOnRetreatPath = !Mat.IsPointEmpty(Ship.DestinationPoint);

            // Each branch that picks a hiding spot also sets this range: 6000 when the ship is
            // already heading somewhere or is under a force field, 200 when it is exposed, and
            // 6000 at a friendly command station.
            int maxRangeForConsideringDestinationSet = 1000;
            ZenmevelPoint placeToHide = ZenmevelPoint.ZeroZeroInstance;
            if (!Mat.IsPointEmpty(this.temp_BestPlaceToHideOnTargetPlanet))
            {
                placeToHide = this.temp_BestPlaceToHideOnTargetPlanet;
                if (isOnRetreatPath)
                    maxRangeForConsideringDestinationSet = 6000;//keep hiding if we're already going there
                else
                {
                    if (Ship.ProtectingForceField != null)
                        maxRangeForConsideringDestinationSet = 6000; //if already under FF, then healing up is just fine
                    else
                        maxRangeForConsideringDestinationSet = 200; //...but if there is an enemy fleet there versus us, then we pull out super quick
                }
            }
            else if (commandStation != null && commandStation.GetIsOnPlayersTeam(0))
            {
                //if on the player's command station, and no huddle, this could be because the wormhole moved us but there is no other huddle place - approach that station then, as the safe zone
                placeToHide = commandStation.LocationCenter;
                maxRangeForConsideringDestinationSet = 6000;
            }

            if (!Mat.IsPointEmpty(placeToHide))
            {
                bool closeToDestination = Mat.VeryBasicWrongRange(Ship.LocationCenter, placeToHide) <= maxRangeForConsideringDestinationSet;
                bool alreadyInHidingPlace = isOnRetreatPath && Mat.VeryBasicWrongRange(Ship.DestinationPoint, placeToHide) <= maxRangeForConsideringDestinationSet;
                // The ship is sent to the spot when it has no kill target and its destination lies
                // beyond the range from the spot, or when it is not moving and is itself beyond
                // the range. Example: a still, exposed ship 300 from the force field spot exceeds
                // 200 and is sent back.
                if ((Ship.ObjectToKill == null && isOnRetreatPath && !alreadyInHidingPlace) ||
                    (!isOnRetreatPath && !closeToDestination)//if it is not on the retreat path, then resolve leaving it to go jump to the target
                    )
                {
                    //they're far away from huddle place
                    Ship.ClearCommands(true, false, false, true);
                    Ship.SetDestination(placeToHide, false, true);
                }
            }
        }
        else
        {
            if (this.CurrentTargetPlanetID != -1)
            {
                Planet targetPlanet = Game.Instance.planets[this.CurrentTargetPlanetID];
                if (targetPlanet != null)
                {
                    // Wormhole orders survive so a route already under way is not recomputed each
                    // second; the kill target is dropped so the ship travels instead of fighting.
                    Ship.ClearCommandsExceptType(UnitCommandType.Wormhole);
                    if (Ship.ObjectToKill != null)
                        Ship.SetObjectToKill(null, false, "", true);

                    if (!Ship.GetHasCommandOfType(UnitCommandType.Wormhole))
                    {
                        // Example: a fleet total of 3000 gives a granularity of 300; any total
                        // below 1000 is floored to 100.
                        FInt granularityForDelegate = this.LastTotalFleetStrength / 10;
                        if (granularityForDelegate < 100)
                            granularityForDelegate = (FInt)100;
                        // Cost of entering a planet: offroad planets cost 0x3FFFFFFF, so routes
                        // through them win only when every other route costs more. Otherwise 1
                        // plus five per granularity step of AI strength over human strength, times
                        // 1000 with gravity drills, never below 1. Example: AI 1200, human 300,
                        // granularity 300 gives 1 + 3 × 5 = 16.
                        FillPlanetListWithCheapestPath(temp_Path, Ship.CurrentPlanet, targetPlanet, (Planet Planet) =>
                        {
                            if (Planet.IsOffroad)
                                return 0x3FFFFFFF;
                            FInt strength = 1 + ((Planet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim - Planet.LastHumanMilitaryStrengthSim) /  granularityForDelegate * 5 );

                            if (Planet.FgGravityDrills.Count > 0)
                                strength *= 1000;
                                
                            if (strength < Mat.One)
                                strength = Mat.One;

                            return strength.IntValue;
                        });
                        if (temp_Path.Count > 0)
                        {
                            Ship.ClearCommands(true, false, false, true);
                            // Index 0 of the path is the ship's current planet, so commands start
                            // at the first hop.
                            for (int i = 1; i < temp_Path.Count; i++)
                            {
                                Planet planet = temp_Path[i];
                                UnitCommand command = UnitCommand.Create();
                                command.Fill(UnitCommandType.Wormhole, planet.PlanetNumber, 0, 0, 0);
                                Ship.AddCommand(command, false, false);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fills TargetList with the cheapest path from Origin to Destination inclusive, costing each
    /// planet with PlanetValuator and keeping each planet's running total in WorkingInt64. Each
    /// round expands the open planet with the lowest total, as in Dijkstra's algorithm. TargetList
    /// stays empty for null arguments, equal endpoints or an unreachable destination.
    /// </summary>
    public static void FillPlanetListWithCheapestPath(List<Planet> TargetList, Planet Origin, Planet Destination, PlanetPathPlanetValuator PlanetValuator)
    {
        TargetList.Clear();
        if (Origin == null || Destination == null || PlanetValuator == null || Origin == Destination)
            return;

        List<Planet> openSet = temp_FillPlanetListWithCheapestPath_OpenSet;
        List<Planet> closedSet = temp_FillPlanetListWithCheapestPath_ClosedSet;
        ZenmevelSparseLookup<Planet, Planet> cameFromMap = temp_FillPlanetListWithCheapestPath_CameFromMap;
        openSet.Clear();
        closedSet.Clear();
        cameFromMap.Clear();

        //start with filling out the f score so we can calculate a node's own cost:  f(X) == g(X) + h(X) and f(Neighbor) = f(X) + h(Neighbor)
        Helper_FillPlanetListWithCheapestPath_CheckForAddingToOpenSet(Origin, PlanetValuator, null, openSet, closedSet, cameFromMap);

        //and now actually calculate the path - we do NOT use the calculated "estimated cost" because it might not be right, so g(x) is all that matters, and h is for efficiency only
        while (openSet.Count > 0)
        {
            //order the list into the highest f() score we can have and still get the right answer, so that we remove the best possible approach
            openSet.Sort((Planet Left, Planet Right) =>
            {
                // Descending sort leaves the lowest total at the end, where it is read and removed
                // without shifting the list.
                return Right.WorkingInt64.CompareTo(Left.WorkingInt64);
            });

            //find the node with the lowest cost
            Planet planet = openSet[openSet.Count - 1];
            if (planet == Destination)
            {
                //we are done - reconstruct our path to fill out the full list
                Planet scan = planet;
                // Walks parent links back to the origin, whose parent is null, inserting at the
                // front so the list runs from origin to destination.
                while (scan != null)
                {
                    TargetList.Insert(0, scan);
                    scan = cameFromMap.GetItemForKey(scan);
                }
                break;
            }

            openSet.RemoveAt(openSet.Count - 1);
            closedSet.Add(planet);
            for (int i = 0; i < planet.LinkedPlanets.Count; i++)
            {
                Planet connectedPlanet = planet.LinkedPlanets[i];
                if (closedSet.Contains(connectedPlanet))
                    continue;

                // Candidate total through this planet; a planet already open is re-parented only
                // when this is strictly cheaper.
                long cameFromCost = planet.WorkingInt64 + PlanetValuator(connectedPlanet);
                if (!openSet.Contains(connectedPlanet) || cameFromCost < connectedPlanet.WorkingInt64)
                {
                    Helper_FillPlanetListWithCheapestPath_CheckForAddingToOpenSet(connectedPlanet, PlanetValuator, planet, openSet, closedSet, cameFromMap);
                }
            }
        }

        //that's it
        openSet.Clear();
        closedSet.Clear();
        cameFromMap.Clear();
    }
    /// <summary>
    /// Sets the planet's total to its own cost plus its parent's total, records the parent, and
    /// adds it to the open set if absent; closed planets are left untouched.
    /// </summary>
    private static void Helper_FillPlanetListWithCheapestPath_CheckForAddingToOpenSet(Planet Planet, PlanetPathPlanetValuator PlanetValuator, Planet CameFrom, List<Planet> OpenSet, List<Planet> ClosedSet, ZenmevelSparseLookup<Planet, Planet> CameFromMap)
    {
        if (ClosedSet.Contains(Planet))
            return;

        Planet.WorkingInt64 = PlanetValuator(Planet);
        if (CameFrom != null)
            Planet.WorkingInt64 += CameFrom.WorkingInt64;

        CameFromMap.SetItemForKey(Planet, CameFrom);

        if (!OpenSet.Contains(Planet))
            OpenSet.Add(Planet);
    }

    /// <summary>
    /// A ship whose health after sniper shots is under half its max always launches, wherever it
    /// is. Otherwise it launches only on the current target, and not at a rally point whose AI
    /// strength is at most a quarter of human strength: with human 800, AI strength of 200 or less
    /// holds squadrons back.
    /// </summary>
    public bool GetShouldEnclaveLaunchSquadrons(ForegroundObject Ship)
    {
        if (Ship.CurrentPlanet == null)
            return false;

        if (Ship.HealthAfterSniperShots < (Ship.UnitData.MaxHealth >>1))
        {
            //we're already damaged, return
            return true;
        }

        //if not on our target planet, then do not expend our assets lightly
        if (Ship.CurrentPlanet.PlanetNumber != MinorFactionLogic_RoamingEnclaves.Instance.CurrentTargetPlanetID)
        {
            return false;
        }

        //if we're not actively attacking anything, don't try to spawn fighters
        if (MinorFactionLogic_RoamingEnclaves.Instance.CurrentTargetPlanetIsOnlyARallyPoint &&
            Ship.CurrentPlanet.LastAIMilitaryStrengthForPurposesOfHumanFriendlyMinorFactionSim <= (Ship.CurrentPlanet.LastHumanMilitaryStrengthSim >> 2))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True while the cap exceeds the count from the last regular check; the cap itself is
    /// recomputed on every call.
    /// </summary>
    public bool GetPopulationCapAllowsMoreFriendlyEnclaves()
    {
        FInt cap = this.GetFriendlyEnclavePopulationCap();

        return cap > this.LastFriendlyEnclaveCount;
    }

    /// <summary>
    /// Counts planets that are neither obstacle nor offroad and not on the MajorAliens team, then
    /// scales the count by the faction intensity.
    /// </summary>
    public FInt GetFriendlyEnclavePopulationCap()
    {
        int systemCount = 0;

        foreach(Planet p in Game.Instance.planets)
        {
            if (p.IsObstacle || p.IsOffroad)
                continue;
            if (!Player.AreSameTeam((int)PlayerType.MajorAliens, p.ControllingPlayer))
                systemCount++;
        }

        FInt retVal = (FInt) systemCount;

        // Intensity 1 multiplies by FInt.FromParts(0, 500) and each level up to 10 adds 500 to the
        // second part, carrying into the first, ending at FromParts(5, 0); any other intensity
        // returns the plain count. Example: 12 counted planets at intensity 4 give 12 ×
        // FromParts(2, 0).
        switch(Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.NeinzulRoamingEnclaves])
        {
            case 1:
                retVal *= FInt.FromParts(0, 500);
                break;
            case 2:
                retVal *= FInt.FromParts(1, 0);
                break;
            case 3:
                retVal *= FInt.FromParts(1, 500);
                break;
            case 4:
                retVal *= FInt.FromParts(2, 0);
                break;
            case 5:
                retVal *= FInt.FromParts(2, 500);
                break;
            case 6:
                retVal *= FInt.FromParts(3, 0);
                break;
            case 7:
                retVal *= FInt.FromParts(3, 500);
                break;
            case 8:
                retVal *= FInt.FromParts(4, 0);
                break;
            case 9:
                retVal *= FInt.FromParts(4, 500);
                break;
            case 10:
                retVal *= FInt.FromParts(5, 0);
                break;
        }

        return retVal;
    }
    #endregion
}
