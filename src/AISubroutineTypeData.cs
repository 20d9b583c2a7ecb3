/*
 * Holds one fixed profile per AI subroutine type and answers weighted-choice questions from it:
 * which missions the type may take, what it matures into, which modules it fits into drone slots
 * and how strongly it wants to build a salvaged drone type. The constructor fills four private
 * tables for one type from a switch. Each table entry pairs a choice with a relative weight and a
 * minimum plot magnitude. The query methods filter these tables against the caller's enabled plots
 * and then roll against the summed weights of what is left. Initialize must run once before the
 * static ListOfAll and Dictionary are read, and UpdateForScale rescales MaximumCoordinatedDrones
 * only for instances Initialize has already built. Two static scratch buffers are shared by every
 * instance and reused on each call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A non-live data static class storing info about each AI Subroutine type and how they decide what tasks to give to their drone pool
/// </summary>
public class AISubroutineTypeData
{
    /// <summary>
    /// We can't set this in the database before EXP3.3, as it would mean changing the zenith subroutine probabilities.
    /// We're just going to hardcode it until everyone's used to the new balance.
    /// </summary>
    public const int MAX_MATURITY_LEVEL = 5;

	/// <summary>
	/// Whether this subroutine type can mature into another type.
	/// </summary>
    public bool CanMature
    {
        get
        {
            // The constructor never assigns the experience requirement for some types, and those
            // keep the -1 default. Admiral, Annihilator, Ninja, Champion, ChampionOnOffense,
            // MasterBuilder, Queen, the artifact-carrying investigator and every type outside the
            // constructor's switch therefore report false here.
            return (RequiredMaturityExperiencePointsForMaturingOutOfThisType != -1);
        }
    }

    /// <summary>
    /// An entry in a list used to determine what mission a given subroutine
    /// is allowed to take after the stage of subroutine maturity.
    /// </summary>
    private class MissionPossibilityTableEntry
    {
        /// <summary>
        /// Mission the entry allows. GetCanTakeMissionsOfType matches on this and skips any entry
        /// whose weight is zero or below. Mission weights are never summed or rolled, so any
        /// positive value acts the same as any other.
        /// </summary>
        public AISubroutineMissionType MissionType;
        public int ChanceOfPickingEntry;
        /// <summary>
        /// The entry counts only while the enabled plot list holds this plot at
        /// RequiredPlotMagnitude or higher, as tested by GetDoesPlotListContainPlot.
        /// </summary>
        public AIPlot RequiredPlot;
        public int RequiredPlotMagnitude;
        public MissionPossibilityTableEntry(AISubroutineMissionType MissionType, int ChanceOfPickingEntry, AIPlot RequiredPlot, int RequiredPlotMagnitude)
        {
            this.MissionType = MissionType;
            this.ChanceOfPickingEntry = ChanceOfPickingEntry;
            this.RequiredPlot = RequiredPlot;
            this.RequiredPlotMagnitude = RequiredPlotMagnitude;
        }
    }

    /// <summary>
    /// Class to define the table determining what subroutine a given subroutine can mature out of
    /// </summary>
    private class MaturationPossibilityTableEntry
    {
        /// <summary>
        /// Type the subroutine turns into. GetTypeToMatureToSim picks among the eligible entries by
        /// relative weight, so values such as 60 and 40 are shares of their own sum rather than
        /// percentages that must add up to 100.
        /// </summary>
        public AISubroutineType TypeToMatureInto;
        public int ChanceOfPickingEntry;
        /// <summary>
        /// Checked against the plot-magnitude array as EnabledPlots[(int)RequiredPlot] &gt;=
        /// RequiredPlotMagnitude, not against the pair list the mission and module queries use.
        /// </summary>
        public AIPlot RequiredPlot;
        public int RequiredPlotMagnitude;
        public MaturationPossibilityTableEntry(AISubroutineType TypeToMatureInto, int ChanceOfPickingEntry, AIPlot RequiredPlot, int RequiredPlotMagnitude)
        {
            this.TypeToMatureInto = TypeToMatureInto;
            this.ChanceOfPickingEntry = ChanceOfPickingEntry;
            this.RequiredPlot = RequiredPlot;
            this.RequiredPlotMagnitude = RequiredPlotMagnitude;
        }
    }

    /// <summary>
    /// Class to define the table determining what modules this Subroutine should build on its modularly-designed drones
    /// </summary>
    private class ModuleAutoBuildPossibilityTableEntry
    {
        /// <summary>
        /// Module type offered. GetCanBuildModuleOfType matches it exactly. GetModuleToBuild also
        /// requires it to appear among the slot's allowed types and its tech level to fit the
        /// relevant factory level.
        /// </summary>
        public ForegroundObjectType TypeToBuild;
        /// <summary>
        /// Relative weight used only among the eligible entries that share the highest tech level
        /// in GetModuleToBuild. GetCanBuildModuleOfType ignores it, so a weight of 1 still makes a
        /// module count as buildable there.
        /// </summary>
        public int ChanceOfPickingEntry;
        public AIPlot RequiredPlot;
        public int RequiredPlotMagnitude;
        public ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType TypeToBuild, int ChanceOfPickingEntry, AIPlot RequiredPlot, int RequiredPlotMagnitude)
        {
            this.TypeToBuild = TypeToBuild;
            this.ChanceOfPickingEntry = ChanceOfPickingEntry;
            this.RequiredPlot = RequiredPlot;
            this.RequiredPlotMagnitude = RequiredPlotMagnitude;
        }
    }

    /// <summary>
    /// An entry in a list to determine which drone types this subroutine is more likely to construct second hand
    /// </summary>
    private class DronePreferenceTableEntry
    {
        /// <summary>
        /// Ship type this entry boosts or restricts. GetPreferabilityOfDroneType reads only the
        /// first entry whose type matches.
        /// </summary>
        public ShipType DroneShipType;
        /// <summary>
        /// Returned unchanged as the preference when the plot requirement holds. Unlisted ship
        /// types fall back to 100 or 10, so a weight of 1000 makes a listed type about ten times as
        /// likely as an ordinary unlisted one.
        /// </summary>
        public int ChanceOfPickingEntry;
        public AIPlot RequiredPlot;
        public int RequiredPlotMagnitude;
        public DronePreferenceTableEntry(ShipType DroneShipType, int ChanceOfPickingEntry, AIPlot RequiredPlot, int RequiredPlotMagnitude)
        {
            this.DroneShipType = DroneShipType;
            this.ChanceOfPickingEntry = ChanceOfPickingEntry;
            this.RequiredPlot = RequiredPlot;
            this.RequiredPlotMagnitude = RequiredPlotMagnitude;
        }
    }

	/// <summary>
	/// Decides whether this subroutine type may take the given mission. The mission must first pass
	/// the galaxy-state check for the asking ship's team. After that, at least one table entry must
	/// name the mission with a positive weight and a satisfied plot requirement. Weights are not
	/// rolled here and only act as an on/off flag. A null EnabledPlots makes every entry fail, so
	/// the result is then false.
	/// </summary>
	public bool GetCanTakeMissionsOfType(AISubroutineMissionType MissionType, List<Pair<AIPlot, int>> EnabledPlots, int ShipLookingForMissionBasicTeamNumber)
	{
        // Lookup is indexed by the mission enum's integer value, so MissionType must be a value
        // with an entry in that array.
        AISubroutineMissionTypeData TestData = AISubroutineMissionTypeData.Lookup[(int)MissionType];
        // The galaxy-state veto runs first and returns early, so the table is never scanned for a
        // mission the galaxy currently forbids.
        if (!TestData.GetIsMissionAllowedByCurrentGalaxyState(ShipLookingForMissionBasicTeamNumber))
            return false;

		for (int i = 0; i < MissionPossibilityTable.Count; i++)
		{
			MissionPossibilityTableEntry TestEntry = MissionPossibilityTable[i];
            // Worked example: the artifact-carrying investigator lists BuildDysonConverter at
            // magnitude 2 * 2 = 4. An EXP2_AdvancedSubroutines pair with RightItem 4 or more
            // passes this test, while 3 fails it and the loop moves on.
            if (TestEntry.MissionType == MissionType &&
				TestEntry.ChanceOfPickingEntry > 0 &&
				GetDoesPlotListContainPlot (EnabledPlots, TestEntry.RequiredPlot, TestEntry.RequiredPlotMagnitude))
				return true;
		}
		// Reached when the mission is absent from the table, every matching entry has zero weight,
		// or none of them has its plot met.
		return false;
	}

    /// <summary>
    /// Linear search of plot/magnitude pairs that returns true as soon as any pair names the plot
    /// with RightItem at or above the required magnitude. A higher magnitude therefore also
    /// satisfies a lower requirement, and duplicate pairs for the same plot do no harm. A null list
    /// returns false, so every caller gets the same 'not allowed' result for it.
    /// </summary>
    private bool GetDoesPlotListContainPlot(List<Pair<AIPlot, int>> EnabledPlots, AIPlot Plot, int Magnitude)
    {
        if (EnabledPlots == null)
            return false;
        for (int i = 0; i < EnabledPlots.Count; i++)
            if (EnabledPlots[i].LeftItem == Plot && EnabledPlots[i].RightItem >= Magnitude)
                return true;
        return false;
    }

    /// <summary>
    /// Picks the type this subroutine matures into, using the simulation random stream, with
    /// EnabledPlots indexed by the integer plot value. The first pass sums the weights of entries
    /// whose plot magnitude is met and remembers the first such entry. The second pass walks the
    /// same entries, subtracting weights from a roll until the remainder reaches zero or below.
    /// Both passes must apply the same filter in the same table order; otherwise the roll would be
    /// measured against a different set than the one that was summed.
    /// </summary>
    public AISubroutineType GetTypeToMatureToSim(int[] EnabledPlots)
    {
        int TotalChances = 0;
		AISubroutineType Result = AISubroutineType.None;
        foreach (MaturationPossibilityTableEntry TestEntry in MaturationPossibilityTable)
        {
            // EnabledPlots must be long enough to index every RequiredPlot in this type's table,
            // because nothing here checks the bounds.
            if (EnabledPlots[(int)TestEntry.RequiredPlot] >= TestEntry.RequiredPlotMagnitude)
			{
				// Only the first eligible entry is kept. It is the answer used when the summed
				// weight is exactly 1.
				if (Result == AISubroutineType.None)
					Result = TestEntry.TypeToMatureInto;
				TotalChances += TestEntry.ChanceOfPickingEntry;
			}
        }

        // There are two possibilities where the next type we should mature to could be ambiguous,
        // and we're testing for them here as early as possible. Testing for zero-chance is necessary to avoid -1 passed to Game.GameRandom.Next()
        // which is invalid. 
        // If chance one type is always well, if we found any possible type, foundit, which is slightly faster than
        // dividing out a random number by 1.
        if (TotalChances <= 0)
            return AISubroutineType.None;
		// With a total of 1, such as Captain's single Admiral entry, the result is returned
		// without drawing from GameRandomSim, so that stream is not advanced by this call.
		if (TotalChances == 1)
			return Result;

        // Next(0, TotalChances) yields 0 to TotalChances - 1. Take Neophyte with both entries
        // eligible, for a total of 100. Rolls 0 to 60 reach zero or below after subtracting
        // Attacker's 60. Rolls 61 to 99 leave 1 to 39, which Defender's 40 takes below zero.
        int WhereWeAreInTotalProbability = Game.Instance.GameRandomSim.Next(0, TotalChances);
        foreach (MaturationPossibilityTableEntry TestEntry in MaturationPossibilityTable)
        {
            if (EnabledPlots[(int)TestEntry.RequiredPlot] >= TestEntry.RequiredPlotMagnitude)
            {
                WhereWeAreInTotalProbability -= TestEntry.ChanceOfPickingEntry;
                if (WhereWeAreInTotalProbability <= 0)
                    return TestEntry.TypeToMatureInto;
            }
        }
        // Reached only if the walk runs out of eligible entries before the remainder drops to zero
        // or below.
        return AISubroutineType.None;
    }

    /// <summary>
    /// Checks to see whether this subroutine ought to be building the specified module onto a
    /// drone it owns.
    /// </summary>
    /// <param name="ModuleType">The type of module an Admiral is considering building somewhere.
    /// </param>
    /// <param name="EnabledPlots">The subroutine's enabled plot list</param>
    /// <returns>True if the subroutine ought to install such a module on a drone somewhere.</returns>
    public bool GetCanBuildModuleOfType(ForegroundObjectType ModuleType, List<Pair<AIPlot, int>> EnabledPlots)
    {
        // Scans the whole table instead of stopping at the first type match, so a module listed
        // more than once still passes if any of its entries has its plot met. Weights and tech
        // levels play no part here. Ninja's ForcefieldModuleIV entry, for example, depends only on
        // EXP2_AdvancedSubroutines being at magnitude 1 or more.
        foreach (ModuleAutoBuildPossibilityTableEntry TestEntry in ModuleAutoBuildPossibilityTable)
        {
            if (TestEntry.TypeToBuild == ModuleType)
            {
                if (GetDoesPlotListContainPlot(EnabledPlots, TestEntry.RequiredPlot, TestEntry.RequiredPlotMagnitude))
                {
                    return true;
                }
            }
        }
        // Returned when no entry names this module, or none of those entries has its plot met,
        // which includes the null plot list case.
        return false;

    }

    /// <summary>
    /// Scratch list shared by every instance and every call of GetModuleToBuild. It is cleared on
    /// entry, so its contents stay valid only until the next call.
    /// </summary>
    static readonly List<ModuleAutoBuildPossibilityTableEntry> GetModuleToBuild_EligibleEntries = new List<ModuleAutoBuildPossibilityTableEntry>();

    /// <summary>
    /// Returns the module that this subroutine would prefer to build in the specified module slot, given
    /// which modules are acceptable for the slot and the current factory level the subroutine has to
    /// build things with.
    /// </summary>
    /// <param name="ModulesPossibleForSlot">An array of module types describing the modules that could be fitted into the
    /// slot the subroutine is currently trying to fill with a module.</param>
    /// <param name="EnabledPlots">The enabled plot list for the subroutine</param>
    /// <param name="LevelOfEquipmentFactoryAvailable">The TechLevel of the best Alien Equipment Factory module the subroutine has to build equipment with.</param>
    /// <returns>The module the subroutine would prefer to install into the module. This could be a type of
    /// module the subroutine can't actually build for some reason (e.g.. the subroutine doesn't have enough matter
    /// to build it). Returns ForegroundObjectType.None if the subroutine doesn't have any preference.</returns>
    public ForegroundObjectType GetModuleToBuild(ForegroundObjectType[] ModulesPossibleForSlot, List<Pair<AIPlot, int>> EnabledPlots, int LevelOfEquipmentFactoryAvailable, int LevelOfConstructionFactoryAvailable)
    {
        // Clearing first drops entries left over from the previous call, which would otherwise be
        // counted alongside this call's candidates.
        GetModuleToBuild_EligibleEntries.Clear();
        // BestTechLevelFound starts at 0, so the first eligible module at level 0 or above sets
        // the bar that later entries are compared with.
        int BestTechLevelFound = 0;
        int CurrentTechLevel;
        // Sum of the weights of the entries currently in the scratch list. It is reset together
        // with the list whenever a higher tech level appears, so it always matches the list's
        // contents.
        int TotalPossibilitiesAtBestTechLevelFound = 0;
        foreach (ModuleAutoBuildPossibilityTableEntry TestEntry in ModuleAutoBuildPossibilityTable)
        { 
            // The plot check comes first, so entries the subroutine has not unlocked are never
            // compared with the slot's allowed types.
            if (GetDoesPlotListContainPlot (EnabledPlots, TestEntry.RequiredPlot, TestEntry.RequiredPlotMagnitude))
            {
                // An entry is added once for each time its type appears in ModulesPossibleForSlot,
                // so a type repeated in that array has its weight counted again.
                foreach (ForegroundObjectType ModuleType in ModulesPossibleForSlot)
                {
                    if (ModuleType == TestEntry.TypeToBuild)
                    {
                        // Module types with no database record are skipped quietly rather than
                        // treated as errors.
                        if (DatabaseContent.UnitTypes[(int)TestEntry.TypeToBuild] != null)
						{
							ForegroundUnitType TestUnitType = DatabaseContent.UnitTypes[(int)TestEntry.TypeToBuild];
                            // Modules flagged RequiresConstructionModuleFactory are limited by
                            // LevelOfConstructionFactoryAvailable, and all other modules by
                            // LevelOfEquipmentFactoryAvailable.
                            CurrentTechLevel = TestUnitType.Immutable.RequiresConstructionModuleFactory ? LevelOfConstructionFactoryAvailable : LevelOfEquipmentFactoryAvailable;
                            // A module above the usable factory level is dropped, even when it is
                            // the only module that matches the slot.
                            if (TestUnitType.Immutable.ModuleTechLevel > CurrentTechLevel)
                            {
                                continue;
                            }
							// Tiers below the best one seen so far are dropped, so only the
							// highest buildable tier competes in the roll.
							if (TestUnitType.Immutable.ModuleTechLevel < BestTechLevelFound)
                            {
                                continue;
                            }
							// For example, take candidates at ModuleTechLevel 1 and 2 and a
							// factory level of 2. The level 1 entry is added first. The level 2
							// entry then clears the list and resets the total, so only level 2
							// entries remain.
							if (TestUnitType.Immutable.ModuleTechLevel > BestTechLevelFound)
							{
                                GetModuleToBuild_EligibleEntries.Clear ();
                                TotalPossibilitiesAtBestTechLevelFound = 0;
								BestTechLevelFound = TestUnitType.Immutable.ModuleTechLevel;
							}
                            GetModuleToBuild_EligibleEntries.Add(TestEntry);
                            TotalPossibilitiesAtBestTechLevelFound += TestEntry.ChanceOfPickingEntry;
                        }
                    }
                }
            }
        }
        // An empty list means no entry passed the plot, slot, database and tech-level checks. None
        // tells the caller there is no preference.
        if (GetModuleToBuild_EligibleEntries.Count <= 0)
            return ForegroundObjectType.None;
        // A single candidate is returned without drawing from AIRandom.
        if (GetModuleToBuild_EligibleEntries.Count == 1)
            return GetModuleToBuild_EligibleEntries[0].TypeToBuild;
        // Weights are drawn from AIRandom, not the simulation stream used for maturation. With
        // MachineGunModuleII and LaserCannonModuleII both eligible at 50 each, the total is 100.
        // Rolls 0 to 50 reach zero or below on whichever entry came first in table order, and
        // rolls 51 to 99 on the second.
        int WhereWeAreInTotalProbability = AILoop.Instance.AIRandom.Next(0, TotalPossibilitiesAtBestTechLevelFound);
        foreach (ModuleAutoBuildPossibilityTableEntry TestEntry in GetModuleToBuild_EligibleEntries)
        {
            WhereWeAreInTotalProbability -= TestEntry.ChanceOfPickingEntry;
            if (WhereWeAreInTotalProbability <= 0)
                return TestEntry.TypeToBuild;
        }
        // Reached only if the walk ends before the remainder drops to zero or below.
        return ForegroundObjectType.None;
    }

    /// <summary>
    /// Computes the relative preferability of this Subroutine to construct a drone of a particular type when
    /// it has already taken ownership of a drone/module blueprint. For example, Zenith and Neophyte
    /// are less likely to construct Spire Battleships when they Salvage them, but Spire Battleship
    /// subroutines are 100% likely to construct them when they come into ownership of a drone that can do so.
    /// </summary>
    /// <param name="UnitData">The foreground unit type of the drone or module a subroutine is considering constructing.
    /// </param>
    /// <returns>This function returns a preferability value, a number greater than zero where a higher number indicates a greater
    /// likelihood to build. 0 is returned if the subroutine should never build this drone type</returns>
    int GetPreferabilityOfDroneType(ForegroundUnitType UnitData, int[] EnabledPlots)
    {
        // The veto switch runs before the table is consulted, so every ship type listed in it
        // returns 0 whatever this subroutine's DronePreferenceTable says about it.
        switch (UnitData.Immutable.ShipType)
        {
            //                     The point of this block of code is to explicitly forbid Subroutines from constructing combat drones
            //                     if they don't have an explicitly stated reason for doing so in the DronePreferenceTable - I don't want to
            //                     make subroutines that build weird combat drones just because they capture a derelict and the drone is really
            //                     powerful. There's no particular logic for what combat drones should remain uncapturable - I'm just removing
            //                     the ones that are most likely to break your game (Too powerful combat drones given too early are the #1 cause 
            //                     of baby's first subroutine surprises).
            // Cutlass: Whenever a subroutine takes this ship, the game tends to end early because of the sheer
            // strength of this ship. 
            // Vampire: This is shortsighted, but I'm getting problems where the Vampire - the AIs's most common
            // capturable - is now the principal end game enemy of most subroutines because of the reeducation bonus.
            // ZenithAutoBomb - 'Rampant Nemesis's end game.
            // ZenithViralShredder - 'Rampant Nemesis's end game.
            // SpireBladeSpawner - 'Mad Zenith's end game, really - this thing should never roam into open space. Beamed it from a planet.
            // SpireMaw - The reason the Grey Pods are so dangerous in the first 100 turns - capturing this ship ruins your adventure in chapter two.
            // SpireMiniRam - This thing really doesn't do a whole lot, but it tends to cause problems it does stow away on things.
            // SpireStealthBattleship - Another 'Mad Zenith' ender
            // SpireTractorPlatform - This thing can smash shit and is primarily meant as an AI vs AI 'SuperHybrid' ship
            // TackleDroneLauncher - CMD: Behemoth - Can hurt everything due to its upgrades and capturable due to its weight. Don't give this thing.
            // NeinzulCombatCarrier - CMD: Behemoth
            // Powerslaver - CMD: NOTORIOUS. Can hurt everything, and it can drift between planets due to being fitted for powerslaver briefing missions.
            case ShipType.Cutlass:
            case ShipType.Vampire:
            case ShipType.ZenithAutoBomb:
            case ShipType.ZenithViralShredder:
            case ShipType.SpireBladeSpawner:
            case ShipType.SpireMaw:
            case ShipType.SpireMiniRam:
            case ShipType.SpireStealthBattleship:
            case ShipType.SpireTractorPlatform:
            case ShipType.TackleDroneLauncher:
            case ShipType.NeinzulCombatCarrier:
            case ShipType.Powerslaver:
                return 0;
        }
        // Any unit able to use the Neinzul regenerator is refused next, again before the table is
        // read.
        if (UnitData.Immutable.CanUseNeinzulRegenerator)
            return 0;
        // Only the first entry with a matching ship type decides. A repeated type, such as the
        // second ZenithBeamFrigate entry in the artifact-carrying investigator's table, is never
        // read.
        foreach (DronePreferenceTableEntry TestEntry in DronePreferenceTable)
        {
            if (TestEntry.DroneShipType == UnitData.Immutable.ShipType)
            {
                // A matching entry whose plot magnitude is unmet returns 0 instead of falling
                // through to the default weights, so listing a ship type can also forbid it.
                if (EnabledPlots[(int)TestEntry.RequiredPlot] < TestEntry.RequiredPlotMagnitude)
                    return 0;
                return TestEntry.ChanceOfPickingEntry;
            }
        }
        // Ship types with no table entry get a fixed weight: 10 for the types listed below and 100
        // for all others. For a Besieger offered a Bomber (1000) and an unlisted type (100),
        // PickUnitTypeForDrone sums 1100.
        switch (UnitData.Immutable.ShipType)
        {
            //                     We don't want Zenith subroutines to build Spire ships second hand, mostly because I don't want Zeniths to build Spire ships second hand
            //                     This could be solved by ensuring that Spire AIs always build 100%, but that's less amusing.
            case ShipType.ZenithElectricBomber:
            case ShipType.SentinelFrigate:
            case ShipType.ZenithBeamFrigate:
            case ShipType.SpireStealthBattleship:
            case ShipType.SpireTractorPlatform:
            case ShipType.ZenithMedicFrigate:
            case ShipType.SpireRailcluster:
            case ShipType.ZenithSiegeEngine:
            case ShipType.SpireCorvette:
            case ShipType.ZenithDevestator:
            case ShipType.ProtectorStarship:
                // When both are offered, the listed types end up about a tenth as likely as an
                // ordinary unlisted drone, which gets 100.
                return 10;
            default:
                return 100;
        }
    }

    /// <summary>
    /// Determines what drone type this AI would build second-hand if it chooses to take ownership of a blueprint that can construct it,
    /// assuming the AI decides to build second-hand at all.
    /// </summary>
    /// <param name="UnitTypesToChooseFrom">A list of specific viable drone types we want the Subroutine to choose between.</param>
    /// <returns>The drone type this subroutine should build second-hand.</returns>
    public ForegroundUnitType PickUnitTypeForDrone(List<ForegroundUnitType> UnitTypesToChooseFrom, int[] EnabledPlots, MersenneTwister Random)
    {
        // Chooses one unit type by weight. Each candidate's preferability is cached by list
        // position in the shared static array and summed. The weights are then walked against a
        // roll from the caller's MersenneTwister. A null result means the weights total zero or
        // less. The list must be no longer than the static array, which is sized by
        // ForegroundObjectType.Length.
        int TotalPreference = 0;
        // Holds the list's first element, whatever its weight. It is returned only when the total
        // weight is exactly 1, which skips the roll.
        ForegroundUnitType ResultIfOnlyPossibility = null;
        for (int i = 0; i < UnitTypesToChooseFrom.Count; i++)
        {
            // Index i here must line up with index i in the second loop, because the walk reads
            // the weights back by position.
            PickUnitTypeForDrone_ChanceByListIndex[i] = GetPreferabilityOfDroneType(UnitTypesToChooseFrom[i], EnabledPlots);
            TotalPreference += PickUnitTypeForDrone_ChanceByListIndex[i];
            if (ResultIfOnlyPossibility == null)
                ResultIfOnlyPossibility = UnitTypesToChooseFrom[i];
        }

        // Even though I'd like to always be able Game.GameRandom.Next() here and middle-end it,
        // obviously we need to handle the debug-zero case and the 'only one item' case to avoid problems.
        if (TotalPreference <= 0)
            return null;
        if (TotalPreference == 1)
            return ResultIfOnlyPossibility;
        // Random is supplied by the caller. The maturation and module picks in this class instead
        // read game-wide generators.
        int WhereWeAreInTotalPreference = Random.Next(0, TotalPreference);
        for (int i = 0; i < UnitTypesToChooseFrom.Count; i++)
        {
            // With weights 100, 10 and 0 the total is 110; a roll of 0 to 99 returns the first
            // type and 100 to 109 the second, and a zero weight is never returned by this walk.
            WhereWeAreInTotalPreference -= PickUnitTypeForDrone_ChanceByListIndex[i];
            if (WhereWeAreInTotalPreference < 0)
                return UnitTypesToChooseFrom[i];
        }
        // Reached only if the walk ends without the remainder going below zero.
        return null;
    }

    /// <summary>
    /// Scratch weights shared by every instance. Each PickUnitTypeForDrone call overwrites the
    /// first Count slots and reads nothing beyond them.
    /// </summary>
    readonly static int[] PickUnitTypeForDrone_ChanceByListIndex = new int[(int)ForegroundObjectType.Length];

    /// <summary>
    /// Filled in the constructor, either from the language table or from the enum name with an
    /// asterisk appended.
    /// </summary>
    public readonly string Name = "";
    /// <summary>
    /// The Length default is overwritten in the constructor with the type being built.
    /// </summary>
    public readonly AISubroutineType AISubroutineType = AISubroutineType.Length;
    public readonly Expansion AssociatedExpansion = Expansion.None;
    /// <summary>
    /// Set to the enum's integer value, which makes the ListOfAll sort follow enum order.
    /// </summary>
    public readonly int OrderIndex = 0;
    /// <summary>
    /// Stays 0 for types outside the constructor's switch. The shown cases set values from 1 to 5,
    /// and 5 matches MAX_MATURITY_LEVEL.
    /// </summary>
    public readonly int MaturityLevel = 0;
    /// <summary>
    /// -1 means this type cannot mature, as CanMature reads it. Cases that set it use 100 when the
    /// testing flag is on and otherwise a sum of three stages, for example 7000 + 7000 + 7000 =
    /// 21000 for Neophyte.
    /// </summary>
    public readonly int RequiredMaturityExperiencePointsForMaturingOutOfThisType = -1;
    /// <summary>
    /// Public and writable because UpdateForScale rewrites it from
    /// NonScaledMaximumCoordinatedDrones each time the unit cap scale is applied.
    /// </summary>
    public int MaximumCoordinatedDrones = 0;
    /// <summary>
    /// Copy of the constructor's value taken at its end. Rescaling always starts from this unscaled
    /// number, so repeated UpdateForScale calls do not compound.
    /// </summary>
    private readonly int NonScaledMaximumCoordinatedDrones = 0;
    /// <summary>
    /// Filled only in the constructor. The entry classes are private, so outside code reaches these
    /// tables only through the query methods.
    /// </summary>
    readonly List<MissionPossibilityTableEntry> MissionPossibilityTable = new List<MissionPossibilityTableEntry>();
    readonly List<MaturationPossibilityTableEntry> MaturationPossibilityTable = new List<MaturationPossibilityTableEntry>();
    readonly List<ModuleAutoBuildPossibilityTableEntry> ModuleAutoBuildPossibilityTable = new List<ModuleAutoBuildPossibilityTableEntry>();
    readonly List<DronePreferenceTableEntry> DronePreferenceTable = new List<DronePreferenceTableEntry>();
    /// <summary>
    /// Second maturation target, left at None for types whose case does not set it. Defender,
    /// Stalwart and Champion map to their OnOffense variants, while Neophyte, Attacker, Captain and
    /// Besieger map to a later type.
    /// </summary>
    public readonly AISubroutineType GlobalRallyCallMaturesThisIntoType = AISubroutineType.None;
    /// <summary>
    /// Builds the profile for one type in three steps: the name and order index, then a switch that
    /// fills the tables and numbers for that type, then a record of the unscaled drone cap. Types
    /// the switch does not name, None included, keep empty tables, a zero drone cap and a -1
    /// experience requirement. Queries on them return false or None, except drone preference, which
    /// uses the fallback weights.
    /// </summary>
    public AISubroutineTypeData(AISubroutineType Type)
    {
        this.AISubroutineType = Type;
		ExpansionsStatus UseStatus;
		AISubroutineType UseType = this.AISubroutineType;
        // AssociatedExpansion is set to ChildrenOfNeinzul for every type, so the form of the name
        // depends on Game.GetExpansionStatus for that expansion.
        AssociatedExpansion = Expansion.ChildrenOfNeinzul;
		UseStatus = (AssociatedExpansion == Expansion.None) ? ExpansionsStatus.EvenIfChildrenOnly /* Base Type */ : ExpansionsStatus.None;
		if (AssociatedExpansion != Expansion.None)
			UseStatus = Game.GetExpansionStatus (AssociatedExpansion);
		// When the expansion status is None, the localized lookup is skipped and the enum name
		// gets an asterisk, so Neophyte becomes "Neophyte*". Otherwise the language key is
		// "AISubroutineType_Name_" followed by the enum name.
		if (UseStatus != ExpansionsStatus.None)
		    Name = Language.Current.GetValue("AISubroutineType_Name_" + this.AISubroutineType.ToString());
        else
            Name = this.AISubroutineType.ToString() + "*";
        // OrderIndex must be set here because SortList compares it once Initialize has added the
        // instance to ListOfAll.
        OrderIndex = (int)this.AISubroutineType;
        switch (this.AISubroutineType)
        {
            // Neophyte is the entry level. It defends planets and, with EXP2_Subroutines at
            // magnitude 1 or more, matures into Attacker or Defender at weights 60 and 40.
            case AISubroutineType.Neophyte:
                MaturityLevel = 1;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.DefendPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 16;
                // A forcefield weight of 1 against 50 for each gun means that, when all three
                // compete at the same tech level, the forcefield wins only a small share of the
                // 101-wide roll.
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                // 100 points with the testing flag on; otherwise 21000.
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 7000 + 7000 + 7000;

                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Attacker, 60, AIPlot.EXP2_Subroutines, 1));
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Defender, 40, AIPlot.EXP2_Subroutines, 1));
                GlobalRallyCallMaturesThisIntoType = AISubroutineType.Attacker;
                break;
            // Attacker's ForcefieldModuleII needs EXP2_AdvancedSubroutines, while its Mark II guns
            // need only EXP2_Subroutines.
            case AISubroutineType.Attacker:
                MaturityLevel = 2;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 16;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                // 27000 points without the testing flag.
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 9000 + 9000 + 9000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Captain, 30, AIPlot.EXP2_Subroutines, 1));
                // Besieger outweighs Captain 70 to 30 in the maturation roll.
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Besieger, 70, AIPlot.EXP2_Subroutines, 1));
                GlobalRallyCallMaturesThisIntoType = AISubroutineType.Besieger;
                break;
            // Captain has one maturation entry of weight 1, so GetTypeToMatureToSim returns
            // Admiral without a roll whenever EXP2_Subroutines is at 1 or more.
            case AISubroutineType.Captain:
                MaturityLevel = 3;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 20;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
				ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 11000 + 11000 + 11000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Admiral, 1, AIPlot.EXP2_Subroutines, 1));
                GlobalRallyCallMaturesThisIntoType = AISubroutineType.Admiral;
                break;
            // Admiral sets no experience requirement and no maturation entry, so CanMature is
            // false and GetTypeToMatureToSim returns None. Its branch ends here.
            case AISubroutineType.Admiral:
                MaturityLevel = 4;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 28;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                break;
            // Both of Besieger's maturation targets need EXP2_AdvancedSubroutines, so without that
            // plot GetTypeToMatureToSim returns None.
            case AISubroutineType.Besieger:
                MaturityLevel = 3;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 20;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 11000 + 11000 + 11000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Annihilator, 50, AIPlot.EXP2_AdvancedSubroutines, 1));
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Ninja, 50, AIPlot.EXP2_AdvancedSubroutines, 1));
                GlobalRallyCallMaturesThisIntoType = AISubroutineType.Annihilator;
                // Bomber and ZenithBombardment at 1000 are ten times the default 100 that unlisted
                // drones get in PickUnitTypeForDrone.
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.Bomber, 1000, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithBombardment, 1000, AIPlot.EXP2_Subroutines, 1));
                break;
            // Annihilator and Ninja share Besieger's drone preferences but have no maturation
            // entry and no experience requirement.
            case AISubroutineType.Annihilator:
                MaturityLevel = 4;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 20;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.Bomber, 1000, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithBombardment, 1000, AIPlot.EXP2_Subroutines, 1));
                break;
            case AISubroutineType.Ninja:
                MaturityLevel = 4;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 20;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.Bomber, 1000, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithBombardment, 1000, AIPlot.EXP2_Subroutines, 1));
                break;
            // Defender and DefenderOnOffense share modules, drone cap and experience cost. The
            // inner check below splits their mission and maturation path.
            case AISubroutineType.Defender:
            case AISubroutineType.DefenderOnOffense:
                MaturityLevel = 2; // The base type is level 1
                MaximumCoordinatedDrones = 20;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 9000 + 9000 + 9000;
                // The plain type defends planets and matures into Stalwart. The OnOffense type
                // attacks and matures into StalwartOnOffense.
                if (this.AISubroutineType == AISubroutineType.Defender)
                {
                    MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.DefendPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                    MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Stalwart, 1, AIPlot.EXP2_Subroutines, 1));
                    // Only the defending variant names a rally target, its OnOffense twin. The
                    // OnOffense case leaves the field at None.
                    GlobalRallyCallMaturesThisIntoType = AISubroutineType.DefenderOnOffense;
                }
                else
                {
                    MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                    MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.StalwartOnOffense, 1, AIPlot.EXP2_Subroutines, 1));
                }
                break;
            case AISubroutineType.Stalwart:
            case AISubroutineType.StalwartOnOffense:
                MaturityLevel = 3;
                MaximumCoordinatedDrones = 28;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                // 12000 + 12000 + 9000 = 33000 points without the testing flag.
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 12000 + 12000 + 9000;
                if (this.AISubroutineType == AISubroutineType.Stalwart)
                {
                    MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.DefendPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                    // The defending Stalwart needs EXP2_AdvancedSubroutines to mature into
                    // Champion, while StalwartOnOffense reaches ChampionOnOffense with
                    // EXP2_Subroutines alone.
                    MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Champion, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                    GlobalRallyCallMaturesThisIntoType = AISubroutineType.StalwartOnOffense;
                }
                else
                {
                    MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                    MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.ChampionOnOffense, 1, AIPlot.EXP2_Subroutines, 1));
                }
                break;
            // Both Champion variants end their branch: they have no experience requirement and no
            // maturation table.
            case AISubroutineType.Champion:
            case AISubroutineType.ChampionOnOffense:
                MaturityLevel = 4;
                MaximumCoordinatedDrones = 32;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                if (this.AISubroutineType == AISubroutineType.Champion)
                {
                    MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.DefendPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                    GlobalRallyCallMaturesThisIntoType = AISubroutineType.ChampionOnOffense;
                }
                else
                {
                    MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.AttackPlanet, 1, AIPlot.EXP2_Subroutines, 1));
                }
                break;
            // Builder takes defensive-structure missions and adds DefenseConstructionModule to its
            // module table.
            case AISubroutineType.Builder:
                MaturityLevel = 2;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDefensiveStructure, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 20;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 9000 + 9000 + 9000;
                // Craftsman is three times as likely as Nurturer, 75 to 25.
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Craftsman, 75, AIPlot.EXP2_Subroutines, 1));
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Nurturer, 25, AIPlot.EXP2_Subroutines, 1));
                break;
            case AISubroutineType.Craftsman:
                MaturityLevel = 3;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDefensiveStructure, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 24;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 11000 + 11000 + 11000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Architect, 1, AIPlot.EXP2_Subroutines, 1));
                break;
            case AISubroutineType.Architect:
                MaturityLevel = 4;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDefensiveStructure, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 24;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 13000 + 13000 + 13000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.MasterBuilder, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                break;
            // MasterBuilder is maturity level 5 and has no maturation entry.
            case AISubroutineType.MasterBuilder:
                MaturityLevel = 5;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDefensiveStructure, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 28;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DefenseConstructionModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                break;
            // Nurturer starts the facility-building branch, whose tables add
            // FacilityConstructionModule tiers.
            case AISubroutineType.Nurturer:
                MaturityLevel = 3;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildSubroutineFacility, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 28;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 11000 + 11000 + 11000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Matron, 1, AIPlot.EXP2_Subroutines, 1));
                break;
            case AISubroutineType.Matron:
                MaturityLevel = 4;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildSubroutineFacility, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 32;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 13000 + 13000 + 13000;
                // Queen needs EXP2_AdvancedSubroutines.
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.Queen, 1, AIPlot.EXP2_AdvancedSubroutines, 1));
                break;
            case AISubroutineType.Queen:
                MaturityLevel = 5;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildSubroutineFacility, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = 36;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.FacilityConstructionModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                break;

            // The investigator recovers artifacts and coordinates 20 * 3 = 60 drones unscaled, or
            // 10 with the testing flag. It matures into the artifact-carrying variant after 15000
            // points.
            case AISubroutineType.SuperHybridInvestigator:
                MaturityLevel = 5;
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.RecoverArtifact, 1, AIPlot.EXP2_Subroutines, 1));
                MaximumCoordinatedDrones = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 10 : 20 * 3;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                RequiredMaturityExperiencePointsForMaturingOutOfThisType = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 100 : 5000 + 5000 + 5000;
                MaturationPossibilityTable.Add(new MaturationPossibilityTableEntry(AISubroutineType.SuperHybridInvestigatorWithArtifact, 1, AIPlot.EXP2_Subroutines, 1));
                // Shield gets 1000 and the listed Zenith and Spire ships 750. SpireTractorPlatform
                // and SpireStealthBattleship are vetoed earlier in GetPreferabilityOfDroneType, so
                // their entries here yield 0.
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.Shield, 1000, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithElectricBomber, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SentinelFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithBeamFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithMedicFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithSiegeEngine, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireTractorPlatform, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireStealthBattleship, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireCorvette, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireRailcluster, 750, AIPlot.EXP2_Subroutines, 1));
                break;
            case AISubroutineType.SuperHybridInvestigatorWithArtifact:
                MaturityLevel = 5;
                // The three Dyson missions unlock at EXP2_AdvancedSubroutines magnitudes 2, 4 and
                // 7.
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDysonAntagonizer, 1, AIPlot.EXP2_AdvancedSubroutines, 2));
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDysonConverter, 1, AIPlot.EXP2_AdvancedSubroutines, 2 * 2));
                MissionPossibilityTable.Add(new MissionPossibilityTableEntry(AISubroutineMissionType.BuildDysonAnnihilator, 1, AIPlot.EXP2_AdvancedSubroutines, 2 * 3 + 1));
                // 80 drones unscaled, or 10 with the testing flag.
                MaximumCoordinatedDrones = SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS ? 10 : 20 * 4;
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModule, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIII, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.ForcefieldModuleIV, 1, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModule, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIII, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.MachineGunModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.LaserCannonModuleIV, 50, AIPlot.EXP2_Subroutines, 1));
                // DysonAntagonizerConstructionModule is the only construction module in this
                // table.
                ModuleAutoBuildPossibilityTable.Add(new ModuleAutoBuildPossibilityTableEntry(ForegroundObjectType.DysonAntagonizerConstructionModule, 1, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.Shield, 1000, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithElectricBomber, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SentinelFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithBeamFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithBeamFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithMedicFrigate, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.ZenithSiegeEngine, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireTractorPlatform, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireStealthBattleship, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireCorvette, 750, AIPlot.EXP2_Subroutines, 1));
                DronePreferenceTable.Add(new DronePreferenceTableEntry(ShipType.SpireRailcluster, 750, AIPlot.EXP2_Subroutines, 1));
                break;
        }
        // Recorded after the switch, so each case's value, including 0 for types with no case,
        // becomes the base that UpdateForScale divides.
        NonScaledMaximumCoordinatedDrones = MaximumCoordinatedDrones;
    }

    /// <summary>
    /// The list of all subroutine datas that were loaded from the database in database order, usually only called while loading the database
    /// </summary>
    public readonly static List<AISubroutineTypeData> ListOfAll = new List<AISubroutineTypeData>();
    /// <summary>
    /// Guards Initialize so a second call does not add a second set of instances to ListOfAll.
    /// </summary>
    private static bool HasInitialized = false;

    /// <summary>
    /// An array of all subroutine datas allowing access to them by AISubroutineType.
    /// </summary>
    public readonly static AISubroutineTypeData[] Dictionary = new AISubroutineTypeData[(int)AISubroutineType.Length];

    /// <summary>
    /// Creates one instance for every enum value from None up to, but not including, Length. Each
    /// is stored in ListOfAll and in Dictionary at its integer index, and ListOfAll is sorted at
    /// the end.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        AISubroutineTypeData TestData;
        // None is included, so Dictionary[(int)AISubroutineType.None] holds an instance with empty
        // tables rather than null.
        for (AISubroutineType TestType = AISubroutineType.None; TestType < AISubroutineType.Length; TestType++)
        {
            TestData = new AISubroutineTypeData(TestType);
            ListOfAll.Add(TestData);
            Dictionary[(int)TestType] = TestData;
        }
        // Sorting reorders only ListOfAll; Dictionary still indexes by enum value.
        SortList(ListOfAll);
    }

    private static void SortList(List<AISubroutineTypeData> ListToSort)
    {
        // Orders by OrderIndex, then by Name as a tie-break. Initialize gives each instance a
        // distinct OrderIndex equal to its enum value, so the Name comparison does not decide
        // anything for that list.
        ListToSort.Sort((AISubroutineTypeData s1, AISubroutineTypeData s2) =>
        {
            int ByOrderIndex = s1.OrderIndex.CompareTo(s2.OrderIndex);
            if (ByOrderIndex != 0)
                return ByOrderIndex;
            return (s1.Name.CompareTo(s2.Name));
        });
    }

	/// <summary>
	/// Recalculates values affected by 'Unit Cap Scale'
	/// </summary>
	public static void UpdateForScale()
	{
        // Only instances already in ListOfAll are updated, so this does nothing before Initialize
        // has run. Each case divides the unscaled cap by a power of two with a right shift,
        // rounding down.
        foreach (AISubroutineTypeData TestData in ListOfAll)
		{
			// The option is read again for each instance, but every instance sees the same value
			// within one call.
			switch (Game.Instance.Options.UnitCapScale.Type)
			{
				case UnitCapScaleType.UltraLow:
				    // UltraLow divides by 8: 16 becomes 2, 20 becomes 2 and 36 becomes 4.
				    TestData.MaximumCoordinatedDrones = TestData.NonScaledMaximumCoordinatedDrones >> 3;
				    break;
				case UnitCapScaleType.Low:
                    // Low divides by 4: 16 becomes 4 and 28 becomes 7.
                    TestData.MaximumCoordinatedDrones = TestData.NonScaledMaximumCoordinatedDrones >> 2;
				    break;
				case UnitCapScaleType.Normal:
                    // Normal divides by 2: 20 becomes 10 and 60 becomes 30.
                    TestData.MaximumCoordinatedDrones = TestData.NonScaledMaximumCoordinatedDrones >> 1;
				    break;
				case UnitCapScaleType.High:
                    // High keeps the full value. A scale type missing from this switch leaves the
                    // current value as an earlier call or the constructor set it.
                    TestData.MaximumCoordinatedDrones = TestData.NonScaledMaximumCoordinatedDrones;
				    break;
			}
		}
	}
}
