/*
 * Keeps, per planet and team, unit lists sorted by role plus per-type counters, updated as units
 * arrive and leave. AddShip files a unit into its own team's lists and also into the opposing
 * rollup, which it reaches through EnemyRollup. The two rollups of a planet therefore share data:
 * for example, the non-AI team's units become the AI rollup's EnemyToAI threat lists. RemoveShip
 * undoes the same entries, and only for units that AddShip accepted. The query methods at the end
 * scan these lists to count units per player or to derive a mine cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AIUnitRollup
{
	public AIPlanet Planet;
	/// <summary>
	/// Team this rollup tracks; AddShip and RemoveShip ignore any unit whose TeamNumber differs.
	/// </summary>
	public int BasicTeamNumber = -1;

	/// <summary>
	/// A list of all the opponent command stations.
	/// </summary>
	public readonly List<AIUnit> AllCommandStations = new List<AIUnit>();

    /// <summary>
    /// Holds this team's own command stations only. AllCommandStations also receives the opposing
    /// team's stations when that team's rollup adds them through EnemyRollup.
    /// </summary>
    public readonly List<AIUnit> AlliedCommandStations = new List<AIUnit>();

    /// <summary>
    /// Filled only for the AI team: command posts and wormhole guard posts, plus the five special
    /// forces rally types, which go here but not into AlliedGuardPostsAll.
    /// </summary>
    public readonly List<AIUnit> AlliedGuardPostsForRegularReinforcement = new List<AIUnit>();

    public readonly List<AIUnit> AlliedGuardPostsAll = new List<AIUnit>();

    /// <summary>
    /// A list of all the AI command posts besides the wormhole command post, so we can properly place mines around warpgates.
    /// </summary>
    public readonly List<AIUnit> AlliedGuardPostsNonWormhole = new List<AIUnit>();

	public readonly List<AIUnit> AlliedAIStarships = new List<AIUnit>();

	public readonly List<AIUnit> AlliedAIWarpGatesReinforce = new List<AIUnit>();

	/// <summary>
	/// Units with AttackPower above zero that are not scouts. The test runs once, when AddShip
	/// accepts the unit, so later changes to the unit are not reflected here until it is removed
	/// and added again.
	/// </summary>
	public readonly List<AIUnit> AlliedMilitaryShips = new List<AIUnit>();

	public readonly List<AIUnit> AlliedExtendedMobileMilitary = new List<AIUnit>();

	public readonly List<AIUnit> AlliedForceFields = new List<AIUnit>();
	public readonly List<AIUnit> AlliedCounterMissiles = new List<AIUnit>();
    public readonly List<AIUnit> AlliedCounterSnipers = new List<AIUnit>();
    public readonly List<AIUnit> AlliedCounterNegativeEnergy = new List<AIUnit>();
    public readonly List<AIUnit> AlliedLaserReducers = new List<AIUnit>();
    public readonly List<AIUnit> AlliedCounterAll = new List<AIUnit>();


	public readonly List<AIUnit> AlliedUnits = new List<AIUnit>();
	/// <summary>
	/// AI team only: units that can move, use non-combat tactics and are not excluded from AI
	/// orders.
	/// </summary>
	public readonly List<AIUnit> AlliedAINonCombatUnits = new List<AIUnit>();

	/// <summary>
	/// These lists, up to EnemyRadarJammers, hold units of the opposing team. That team's rollup
	/// fills them through its EnemyRollup reference, not this rollup's own AddShip. The EnemyToAI
	/// lists are written only when the opposing rollup is not the AI team.
	/// </summary>
	public readonly List<AIUnit> EnemyUnits = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIMilitary = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIStarships = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIForceFields = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIIrreplaceables = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIWarpJammers = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAISnipers = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIMissileShips = new List<AIUnit>();
	public readonly List<AIUnit> EnemyToAIMajorWeapons = new List<AIUnit>();
	/// <summary>
	/// Mixed contents: this rollup's own AddShip puts its own RadarJammer units here, and the
	/// opposing rollup adds both its RadarJammer and RadarJammerII units.
	/// </summary>
	public readonly List<AIUnit> EnemyRadarJammers = new List<AIUnit>();
	public readonly List<AIUnit> AlliedAIExperimental = new List<AIUnit>();
	public readonly List<AIUnit> AlliedAIRemainsRebuilders = new List<AIUnit>();
	public readonly List<AIUnit> AlliedAIMines = new List<AIUnit>();
	/// <summary>
	/// Besides this rollup's own AI-team additions, any rollup whose EnemyRollup is this one adds
	/// its units with an AIReinforceBonus above zero here.
	/// </summary>
	public readonly List<AIUnit> AlliedAIReinforceAccelerate = new List<AIUnit>();
	public readonly List<AIUnit> AlliedAIAttacksForceFields = new List<AIUnit>();
	public readonly List<AIUnit> AlliedAIUnitsWithUniqueBehavior = new List<AIUnit>();
    public readonly List<AIUnit> AlliedAIExternalInvincibilityProvidingUnits = new List<AIUnit>();

	public static bool LOG_AIDEFENSIVE = false;

    /// <summary>
    /// Count of this team's units per ForegroundObjectType, indexed by the enum's integer value.
    /// AddShip increments the slot and RemoveShip decrements it; adding two mines and removing one
    /// leaves the Mine slot at 1.
    /// </summary>
    public int[] AlliedShipTypeCounts = new int[(int)ForegroundObjectType.Length];
    /// <summary>
    /// Same counting, but indexed by the integer value of the unit's ShipType.
    /// </summary>
    public int[] AlliedShipShipTypeCounts = new int[257];

	/// <summary>
	/// Set on the first accepted AddShip: the planet's TeamUnits[0] for the AI team, TeamUnits[1]
	/// otherwise. RemoveShip dereferences it without a null check. That holds because RemoveShip
	/// only goes on for units already in AlliedUnits, and AddShip assigns this before adding any
	/// unit.
	/// </summary>
	public AIUnitRollup EnemyRollup = null;

	public AIUnitRollup(int BasicTeamNumber, AIPlanet Planet)
	{
		this.BasicTeamNumber = BasicTeamNumber;
		this.Planet = Planet;
		// Only team number 1 counts as the AI team. The IsAITeam field initializer below runs
		// before this body, so this assignment is the value that stays.
		IsAITeam = this.BasicTeamNumber == 1;
	}

	public bool IsAITeam = false;

	/// <summary>
	/// Files the unit into every list whose criteria it meets, bumps both counters, then registers
	/// the unit in EnemyRollup. The AlliedUnits check makes a repeat call a no-op. That check also
	/// keeps lists that are added to without their own Contains test, such as AlliedCommandStations
	/// or AlliedAIStarships, free of duplicates.
	/// </summary>
	public void AddShip(AIUnit unit)
	{
		if (unit == null || unit.TeamNumber != BasicTeamNumber)
			return;

		if (AlliedUnits.Contains(unit))
			return;

		// The lookup is lazy, so the planet's TeamUnits entries must be set up before the first
		// unit reaches either team.
		if (EnemyRollup == null)
		{
            if (IsAITeam)
                EnemyRollup = Planet.TeamUnits[0];
            else
                EnemyRollup = Planet.TeamUnits[1];
		}

        // Command stations go into both station lists here; the opposing rollup's
        // AllCommandStations receives them further down.
        if (unit.UnitData.Immutable.ShipType == ShipType.Command_Station)
        {
            AllCommandStations.Add(unit);
            AlliedCommandStations.Add(unit);
        }

        if (unit.UnitData.Immutable.CreatesForceField &&
            !AlliedForceFields.Contains(unit))
            AlliedForceFields.Add(unit);

        if (unit.UnitData.Immutable.FiresCounterMissiles && !AlliedCounterMissiles.Contains(unit))
            AlliedCounterMissiles.Add(unit);

        if (unit.UnitData.Immutable.FiresCounterSniperFlares && !AlliedCounterSnipers.Contains(unit))
            AlliedCounterSnipers.Add(unit);

        if (unit.UnitData.Immutable.FiresCounterDarkMatterFlares && !AlliedCounterNegativeEnergy.Contains(unit))
            AlliedCounterNegativeEnergy.Add(unit);

        if (unit.UnitData.Immutable.ReducesLazers && !AlliedLaserReducers.Contains(unit))
            AlliedLaserReducers.Add(unit);

        if (unit.UnitData.Immutable.AttractsAllIncomingShots && !AlliedCounterAll.Contains(unit))
            AlliedCounterAll.Add(unit);

        // The categories in this block are filled only for the AI team. For any other team these
        // lists stay empty, apart from AlliedAIReinforceAccelerate, which another rollup can also
        // fill through its EnemyRollup.
        if (IsAITeam)
        {
            if (unit.UnitData.Immutable.AIProvidesExternalInvincibilityForAICommandStations)
                AlliedAIExternalInvincibilityProvidingUnits.Add(unit);
            //AI non combat variables.
            if (unit.UnitData.MoveSpeed > 0 &&
                unit.UnitData.Immutable.AIUsesNonCombatTactics &&
                !unit.UnitData.Immutable.AIThreadNeverIssuesOrdersToThis)
                AlliedAINonCombatUnits.Add(unit);

            //AI VARIABLE INITALIZER
            //Now that the ship has been added to the unit list,
            //Do any preCalcs that need to be done, such as building lists of AIStarships,
            //Lists of mines, lists of commandstations, etc...
            if (unit.UnitData.Immutable.IsStarship)
                AlliedAIStarships.Add(unit);

            if (unit.UnitData.Immutable.IsWarpGateReinforce && !AlliedAIWarpGatesReinforce.Contains(unit))
                AlliedAIWarpGatesReinforce.Add(unit);

            if (unit.UnitData.Immutable.AIReinforceBonus > 0 && !AlliedAIReinforceAccelerate.Contains(unit))
                AlliedAIReinforceAccelerate.Add(unit);

            if (unit.UnitData.Immutable.AIAttacksForceFields && !AlliedAIAttacksForceFields.Contains(unit))
                AlliedAIAttacksForceFields.Add(unit);

            if (unit.UnitData.Immutable.AIUniqueBehavior && !AlliedAIUnitsWithUniqueBehavior.Contains(unit))
                AlliedAIUnitsWithUniqueBehavior.Add(unit);

            // Command posts and wormhole guard posts count as guard posts. The non-wormhole list
            // excludes only units whose Type is WormholeCommandPost, and GetMineCap uses that
            // list's count.
            if (unit.UnitData.Immutable.ShipType == ShipType.Command_Post ||
                unit.UnitData.Immutable.ShipType == ShipType.WormholeGuardPost)
            {
                AlliedGuardPostsAll.Add(unit);
                AlliedGuardPostsForRegularReinforcement.Add(unit);

                if (unit.Type != ForegroundObjectType.WormholeCommandPost)
                    AlliedGuardPostsNonWormhole.Add(unit);
            }

            //Dynamically add or remove AIRemainsRebuilders.
            switch (unit.Type)
            {
                case ForegroundObjectType.Mine:
                case ForegroundObjectType.MineRemains:
                case ForegroundObjectType.EMPMine:
                case ForegroundObjectType.EMPMineRemains:
                case ForegroundObjectType.AreaMine:
                case ForegroundObjectType.AreaMineRemains:
                    if (!AlliedAIMines.Contains(unit))
                        AlliedAIMines.Add(unit);
                    break;
                case ForegroundObjectType.MineLayer:
                case ForegroundObjectType.RemainsRebuilderNonCloaked:
                    if (!AlliedAIRemainsRebuilders.Contains(unit))
                        AlliedAIRemainsRebuilders.Add(unit);
                    break;

                // Rally units join only the reinforcement list, not AlliedGuardPostsAll or
                // AlliedGuardPostsNonWormhole, so they do not raise the mine cap.
                case ForegroundObjectType.AIGuardianSpecialForcesRally:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyII:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyIII:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyIV:
                case ForegroundObjectType.AIGuardianSpecialForcesRallyV:
                    AlliedGuardPostsForRegularReinforcement.Add(unit);
                    break;
            }

            if (unit.UnitData.Immutable.ShipType == ShipType.Experimental)
                if (!AlliedAIExperimental.Contains(unit))
                    AlliedAIExperimental.Add(unit);
        }

        //Dynamically add or remove AIRadarJammers.
        switch (unit.Type)
        {
            // Only RadarJammer, not RadarJammerII, goes into this rollup's own EnemyRadarJammers;
            // the opposing rollup's list, filled below, takes both types.
            case ForegroundObjectType.RadarJammer:
                if (!EnemyRadarJammers.Contains(unit))
                    EnemyRadarJammers.Add(unit);
                break;
        }

        //Dynamically build unit rollups.
        AlliedUnits.Add(unit);
        if (unit.UnitData.AttackPower > 0 &&
            unit.UnitData.Immutable.ShipType != ShipType.Scout && !AlliedMilitaryShips.Contains(unit))
            AlliedMilitaryShips.Add(unit);

        // This is a separate flag from the AttackPower test above, so a unit can sit in both this
        // list and AlliedMilitaryShips.
        if (unit.UnitData.Immutable.IsExtendedMobileMilitary && !AlliedExtendedMobileMilitary.Contains(unit))
            AlliedExtendedMobileMilitary.Add(unit);

        //Add to type counter.
        AlliedShipTypeCounts[(int)unit.Type]++;

        //Add to ShipType counter.
        AlliedShipShipTypeCounts[(int)unit.UnitData.Immutable.ShipType]++;

        //EnemyRollup, Update the Enemy Relative variables.
        if (!IsAITeam)
        {
            // Only non-AI units feed the opposing rollup's EnemyToAI threat lists, each list
            // chosen by one flag or value on the unit's data. For example, a unit with
            // IrreplaceableRelativeValue 3 lands in EnemyToAIIrreplaceables.
            if (unit.UnitData.AttackPower > 0 && !EnemyRollup.EnemyToAIMilitary.Contains(unit))
                EnemyRollup.EnemyToAIMilitary.Add(unit);
            if (unit.UnitData.Immutable.IsStarship && !EnemyRollup.EnemyToAIStarships.Contains(unit))
                EnemyRollup.EnemyToAIStarships.Add(unit);
            if (unit.UnitData.Immutable.IsMajorWeapon && !EnemyRollup.EnemyToAIMajorWeapons.Contains(unit))
                EnemyRollup.EnemyToAIMajorWeapons.Add(unit);
            if (unit.UnitData.Immutable.IsWarpJammer && !EnemyRollup.EnemyToAIWarpJammers.Contains(unit))
                EnemyRollup.EnemyToAIWarpJammers.Add(unit);
            if (unit.UnitData.Immutable.ShotIsSniper && !EnemyRollup.EnemyToAISnipers.Contains(unit))
                EnemyRollup.EnemyToAISnipers.Add(unit);
            if (unit.UnitData.Immutable.ShotIsMissile && !EnemyRollup.EnemyToAIMissileShips.Contains(unit))
                EnemyRollup.EnemyToAIMissileShips.Add(unit);
            if (unit.UnitData.Immutable.CreatesForceField && !EnemyRollup.EnemyToAIForceFields.Contains(unit))
                EnemyRollup.EnemyToAIForceFields.Add(unit);
            if (unit.UnitData.Immutable.IrreplaceableRelativeValue > 0 && !EnemyRollup.EnemyToAIIrreplaceables.Contains(unit))
                EnemyRollup.EnemyToAIIrreplaceables.Add(unit);
        }

        // From here on both teams register the unit with the opposing rollup. It goes into that
        // rollup's EnemyUnits, into its AllCommandStations if it is a command station, and into
        // its AlliedAIReinforceAccelerate if it has a reinforce bonus.
        if (!EnemyRollup.EnemyUnits.Contains(unit))
            EnemyRollup.EnemyUnits.Add(unit);

        //New, added for computer no longer cheating because they do NOT know where the CommandStation is.
        if (unit.UnitData.Immutable.ShipType == ShipType.Command_Station && 
            !EnemyRollup.AllCommandStations.Contains(unit))
            EnemyRollup.AllCommandStations.Add(unit);

        //add new ship to the enemy's dynamically generated lists.
        if (unit.UnitData.Immutable.AIReinforceBonus > 0 && 
            !EnemyRollup.AlliedAIReinforceAccelerate.Contains(unit))
            EnemyRollup.AlliedAIReinforceAccelerate.Add(unit);

        // Both radar jammer types go into the opposing rollup's EnemyRadarJammers.
        switch (unit.Type)
        {
            case ForegroundObjectType.RadarJammer:
            case ForegroundObjectType.RadarJammerII:
                if (!EnemyRollup.EnemyRadarJammers.Contains(unit))
                    EnemyRollup.EnemyRadarJammers.Add(unit);
                break;
        }
	}

	/// <summary>
	/// Reverses AddShip. Most lists are cleared by a membership test alone. The mine, rebuilder,
	/// experimental and radar jammer entries and both counters are found through the unit's Type
	/// and ShipType, so those must still match their values from when the unit was added.
	/// </summary>
	public void RemoveShip(AIUnit unit)
	{
		if (unit == null || unit.TeamNumber != BasicTeamNumber) return;

		// Units that AddShip never accepted are ignored, so no counter is decremented for them,
		// and EnemyRollup is known to be set past this point.
		if (!AlliedUnits.Contains(unit))
			return;

        if (AlliedCommandStations.Contains(unit))
            AlliedCommandStations.Remove(unit);

		if (AllCommandStations.Contains(unit))
			AllCommandStations.Remove(unit);

		if (AlliedForceFields.Contains(unit))
			AlliedForceFields.Remove(unit);

		if (AlliedCounterMissiles.Contains(unit))
			AlliedCounterMissiles.Remove(unit);

		if (AlliedCounterSnipers.Contains(unit))
			AlliedCounterSnipers.Remove(unit);

		if (AlliedCounterNegativeEnergy.Contains(unit))
			AlliedCounterNegativeEnergy.Remove(unit);

		if (AlliedLaserReducers.Contains(unit))
			AlliedLaserReducers.Remove(unit);
        
        if (AlliedCounterAll.Contains(unit))
			AlliedCounterAll.Remove(unit);

		if (AlliedMilitaryShips.Contains(unit))
			AlliedMilitaryShips.Remove(unit);

		if (AlliedExtendedMobileMilitary.Contains(unit))
			AlliedExtendedMobileMilitary.Remove(unit);
        
        // Mirrors the AI-only block of AddShip; for other teams this rollup added nothing to these
        // lists.
        if (IsAITeam)
        {
            if (AlliedAIExternalInvincibilityProvidingUnits.Contains(unit))
                AlliedAIExternalInvincibilityProvidingUnits.Remove(unit);
            if (AlliedAINonCombatUnits.Contains(unit))
                AlliedAINonCombatUnits.Remove(unit);
            if (AlliedAIStarships.Contains(unit))
                AlliedAIStarships.Remove(unit);
            if (AlliedAIWarpGatesReinforce.Contains(unit))
                AlliedAIWarpGatesReinforce.Remove(unit);
            if (AlliedAIReinforceAccelerate.Contains(unit))
                AlliedAIReinforceAccelerate.Remove(unit);
            if (AlliedAIAttacksForceFields.Contains(unit))
                AlliedAIAttacksForceFields.Remove(unit);
            if (AlliedAIUnitsWithUniqueBehavior.Contains(unit))
                AlliedAIUnitsWithUniqueBehavior.Remove(unit);

            if (AlliedGuardPostsAll.Contains(unit))
                AlliedGuardPostsAll.Remove(unit);
            if (AlliedGuardPostsNonWormhole.Contains(unit))
                AlliedGuardPostsNonWormhole.Remove(unit);
            if (AlliedGuardPostsForRegularReinforcement.Contains(unit))
                AlliedGuardPostsForRegularReinforcement.Remove(unit);

            switch (unit.Type)
            {
                case ForegroundObjectType.Mine:
                case ForegroundObjectType.MineRemains:
                case ForegroundObjectType.EMPMine:
                case ForegroundObjectType.EMPMineRemains:
                case ForegroundObjectType.AreaMine:
                case ForegroundObjectType.AreaMineRemains:
                    if (AlliedAIMines.Contains(unit))
                        AlliedAIMines.Remove(unit);
                    break;
                case ForegroundObjectType.MineLayer:
                case ForegroundObjectType.RemainsRebuilderNonCloaked:
                    if (AlliedAIRemainsRebuilders.Contains(unit))
                        AlliedAIRemainsRebuilders.Remove(unit);
                    break;
            }

            if (unit.UnitData.Immutable.ShipType == ShipType.Experimental)
                if (AlliedAIExperimental.Contains(unit))
                    AlliedAIExperimental.Remove(unit);
        }

        //Dynamically add or remove AIRadarJammers.
        switch (unit.Type)
        {
            case ForegroundObjectType.RadarJammer:
                if (EnemyRadarJammers.Contains(unit))
                    EnemyRadarJammers.Remove(unit);
                break;
        }

        //Dynamically build unit rollups.
        AlliedUnits.Remove(unit);
        //Subtract from type counter.
        AlliedShipTypeCounts[(int)unit.Type]--;
        //Subtract from ShipType counter.
        AlliedShipShipTypeCounts[(int)unit.UnitData.Immutable.ShipType]--;

        //EnemyRollup, Update the Enemy Relative variables.
        if (!IsAITeam)
        {
            // These entries were added only when this rollup is not the AI team, matching the
            // condition in AddShip.
            if (EnemyRollup.EnemyToAIMilitary.Contains(unit))
                EnemyRollup.EnemyToAIMilitary.Remove(unit);
            if (EnemyRollup.EnemyToAIStarships.Contains(unit))
                EnemyRollup.EnemyToAIStarships.Remove(unit);
            if (EnemyRollup.EnemyToAIMajorWeapons.Contains(unit))
                EnemyRollup.EnemyToAIMajorWeapons.Remove(unit);
            if (EnemyRollup.EnemyToAIWarpJammers.Contains(unit))
                EnemyRollup.EnemyToAIWarpJammers.Remove(unit);
            if (EnemyRollup.EnemyToAISnipers.Contains(unit))
                EnemyRollup.EnemyToAISnipers.Remove(unit);
            if (EnemyRollup.EnemyToAIMissileShips.Contains(unit))
                EnemyRollup.EnemyToAIMissileShips.Remove(unit);
            if (EnemyRollup.EnemyToAIForceFields.Contains(unit))
                EnemyRollup.EnemyToAIForceFields.Remove(unit);
            if (EnemyRollup.EnemyToAIIrreplaceables.Contains(unit))
                EnemyRollup.EnemyToAIIrreplaceables.Remove(unit);
        }

        // Cleared for both teams, matching the registration in AddShip, which has no team
        // condition.
        if (EnemyRollup.EnemyUnits.Contains(unit))
            EnemyRollup.EnemyUnits.Remove(unit);

        if (EnemyRollup.AllCommandStations.Contains(unit))
            EnemyRollup.AllCommandStations.Remove(unit);

        if (EnemyRollup.AlliedAIReinforceAccelerate.Contains(unit))
            EnemyRollup.AlliedAIReinforceAccelerate.Remove(unit);

        switch (unit.Type)
        {
            case ForegroundObjectType.RadarJammer:
            case ForegroundObjectType.RadarJammerII:
                if (EnemyRollup.EnemyRadarJammers.Contains(unit))
                    EnemyRollup.EnemyRadarJammers.Remove(unit);
                break;
        }
	}

    /// <summary>
    /// Returns at once when the game settings suppress midgame trimming. Otherwise it hands each of
    /// this rollup's unit lists, but not the two counter arrays, to Configuration.SafelyTrim with
    /// the given flag.
    /// </summary>
    public void TrimHeapUsageDuringPlay(bool TrimAggressively)
    {
        if (Game.Instance.GameSettings.SuppressMidgameMemoryTrimming) return;

        Configuration.SafelyTrim<AIUnit>(AllCommandStations, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedCommandStations, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedGuardPostsAll, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedGuardPostsForRegularReinforcement, TrimAggressively); 

        Configuration.SafelyTrim<AIUnit>(AlliedGuardPostsNonWormhole, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedAIStarships, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedAIWarpGatesReinforce, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedMilitaryShips, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedExtendedMobileMilitary, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(AlliedForceFields, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedCounterMissiles, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedCounterSnipers, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedCounterNegativeEnergy, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedLaserReducers, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedCounterAll, TrimAggressively);



        Configuration.SafelyTrim<AIUnit>(AlliedUnits, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAINonCombatUnits, TrimAggressively);

        Configuration.SafelyTrim<AIUnit>(EnemyUnits, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIMilitary, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIStarships, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIForceFields, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIIrreplaceables, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIWarpJammers, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAISnipers, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIMissileShips, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyToAIMajorWeapons, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(EnemyRadarJammers, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIExperimental, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIRemainsRebuilders, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIMines, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIReinforceAccelerate, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIAttacksForceFields, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIUnitsWithUniqueBehavior, TrimAggressively);
        Configuration.SafelyTrim<AIUnit>(AlliedAIExternalInvincibilityProvidingUnits, TrimAggressively);
    }
    /// <summary>
    /// The cap is ten per non-wormhole guard post and command station, or a fixed 100 posts when
    /// CalculateMax is set. It is raised to the AI ship cap minimum, then clamped to 100 on an
    /// original home or core planet and to 50 elsewhere. For example, 3 posts and 1 station give
    /// 40; CalculateMax gives 1000, which is clamped to 100 or 50. Mine enthusiast AI types
    /// override all of this with 300 or 150. A null Planet counts as not a home planet; Player must
    /// not be null.
    /// </summary>
    public int GetMineCap(AIPlayer Player, bool CalculateMax)
    {
        bool IsStillOriginalHomePlanet = Planet != null && (Planet.WasOriginallyHomePlanet || Planet.IsCoreAIPlanet);

        int Posts = CalculateMax ? 100 : AlliedGuardPostsNonWormhole.Count + AlliedCommandStations.Count;
        int Cap = Posts * 10;

        // The minimum is applied before the clamp, so a minimum above 50 is still cut back to 50
        // on an ordinary planet.
        if (Cap < AILoop.Instance.UnitCapScale.AIShipCapMinimum)
            Cap = AILoop.Instance.UnitCapScale.AIShipCapMinimum;

        if (IsStillOriginalHomePlanet)
        {
            if (Cap > 100)
                Cap = 100;
        }
        else
        {
            if (Cap > 50)
                Cap = 50;
        }

        if (Player.AITypeData.GetsMineEnthusiastLogic)
            if (IsStillOriginalHomePlanet)
                Cap = 300;
            else
                Cap = 150;

        return Cap;
    }

    /// <summary>
    /// Counts by scanning the list and matching PlayerNumber, giving 0 for an empty list or a
    /// player with none. The next two methods work the same way on the mine and experimental lists.
    /// </summary>
    public int GetAIPlayerStarshipCount(int PlayerNumber)
    {
        int Count = 0;
        for (int i = 0; i < AlliedAIStarships.Count; i++)
        {
            AIUnit unit = AlliedAIStarships[i];
            if (unit.PlayerNumber == PlayerNumber)
                Count++;
        }
        return Count;
    }
    public int GetAIPlayerMineCount(int PlayerNumber)
    {
        int Count = 0;
        for (int i = 0; i < AlliedAIMines.Count; i++)
        {
            AIUnit unit = AlliedAIMines[i];
            if (unit.PlayerNumber == PlayerNumber)
                Count++;
        }
        return Count;
    }
    public int GetAIPlayerExperimentalCount(int PlayerNumber)
    {
        int Count = 0;
        for (int i = 0; i < AlliedAIExperimental.Count; i++)
        {
            AIUnit unit = AlliedAIExperimental[i];
            if (unit.PlayerNumber == PlayerNumber)
                Count++;
        }
        return Count;
    }

    /// <summary>
    /// Returns true as soon as one unit of the player lacks the
    /// ShouldNeverBeConsideredAttackOrThreat flag. It returns false for an empty list or when every
    /// unit of that player has the flag, so the whole list may be scanned.
    /// </summary>
    public bool GetAreThereAnyUnitsBelongingToThisPlayerThatShouldEverRunShipCombatTactics(int PlayerNumber)
    {
        for (int i = 0; i < AlliedUnits.Count; i++)
        {
            AIUnit unit = AlliedUnits[i];
            if (unit.PlayerNumber != PlayerNumber)
                continue;

            if (unit.UnitData.Immutable.ShouldNeverBeConsideredAttackOrThreat)
                continue;

			return true;
        }
        return false;
    }

}
