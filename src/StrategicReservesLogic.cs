/*
 * Keeps a banked pool of military strength for each of the two AI players in slots 8 and 9. It
 * refills the pools over game time and spends them in two ways: by ordering ships to defend
 * important AI planets, or by handing a list of ship types to a CPA fill. When a defense is no
 * longer needed, it takes those ships back into the pool. PerformPerGameSecondMainThreadLogic
 * drives the timed work: every 70 game seconds it recalls finished or battered deployments and
 * tops up each pool, and every 11 seconds it scans planets and calls DoStrategicReserveDeployment,
 * which the planet path and the CPA path share. Each pool's ceiling comes from
 * GetMaxStrategicReserve, which is recomputed on each use rather than stored. The two stored
 * strengths and the list of planets with deployments are the only persistent state; they
 * round-trip through SerializeStateToStringBuilder and ReadStateFromString, while the static
 * scratch lists and log buffer are cleared around each pass.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class StrategicReservesLogic
{
    /// <summary>
    /// Single shared instance; the private constructor forces every caller through it, so the
    /// stored strengths below are game-wide.
    /// </summary>
    public static StrategicReservesLogic Instance = new StrategicReservesLogic();
    /// <summary>
    /// Written as the first comma field of the save string; ReadStateFromString skips that field
    /// without reading it.
    /// </summary>
    private const int CurrentSerializationVersion = 1;

    /// <summary>
    /// Scratch text log shared by every method here; the public entry points clear it on entry and
    /// on exit, and it reaches the info file only when advanced logging is on and something
    /// happened.
    /// </summary>
    private static readonly ZenmevelCharacterBuffer tempLogging_StrategicReservesBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Counts of each ship type picked during one deployment, read back only to print the "actually
    /// bought" summary; it is incremented for every pick whether or not logging is on.
    /// </summary>
    private static readonly ZenmevelSparseLookup<ForegroundObjectType, int> tempLogging_StrategicReservesTypesSpawned = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

    /// <summary>
    /// Banked strength for the AI in player slot 8; adds from refill, recall and donation are
    /// clamped to GetMaxStrategicReserve, and spends are floored at zero.
    /// </summary>
    private FInt StoredFirstPlayerStrength = Mat.Zero;
    /// <summary>
    /// Same as the field above, for the AI in player slot 9.
    /// </summary>
    private FInt StoredSecondPlayerStrength = Mat.Zero;

    /// <summary>
    /// Planet numbers that have had reserve ships ordered to them, used directly as indexes into
    /// Game.Instance.planets; the Contains check before each add keeps it free of duplicates.
    /// </summary>
    private System.Collections.Generic.List<int> PlanetsWithActiveDeployments = new List<int>();

    private StrategicReservesLogic() { }

    #region Clearing State
    /// <summary>
    /// Resets the persisted pools, the deployment list and the scratch logs, so a new game starts
    /// with empty reserves.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        StoredFirstPlayerStrength = Mat.Zero;
        StoredSecondPlayerStrength = Mat.Zero;
        PlanetsWithActiveDeployments.Clear();

        tempLogging_StrategicReservesBuffer.Clear();
        tempLogging_StrategicReservesTypesSpawned.Clear();
    }
    #endregion

    #region Save/Load
    /// <summary>
    /// Layout is "version,raw1,raw2,count,planet,...", e.g. "1,5000,0,2,3,17" for a raw first pool
    /// of 5000, an empty second pool and deployments at planets 3 and 17. Raw integers are written
    /// so loading restores each value exactly.
    /// </summary>
    public void SerializeStateToStringBuilder(StringBuilder Builder)
    {
        Builder.Append(CurrentSerializationVersion);
        Builder.Append(',').Append(StoredFirstPlayerStrength.RawValue);
        Builder.Append(',').Append(StoredSecondPlayerStrength.RawValue);

        Builder.Append(',').Append(PlanetsWithActiveDeployments.Count);
        for (int I = 0; I < PlanetsWithActiveDeployments.Count; I++)
            Builder.Append(',').Append(PlanetsWithActiveDeployments[I]);
    }

    /// <summary>
    /// Parses the layout above by position and ignores field 0. Planet numbers are appended to the
    /// current list, so loading into a freshly cleared instance yields exactly the saved set.
    /// </summary>
    public void ReadStateFromString(string SerializedString)
    {
        string[] SplitString = SerializedString.Split(',');

        // Assigning RawValue restores the saved number bit for bit, with no parsing of a readable
        // decimal.
        StoredFirstPlayerStrength.RawValue = Convert.ToInt64(SplitString[1]);
        StoredSecondPlayerStrength.RawValue = Convert.ToInt64(SplitString[2]);

        int planetsWithActiveDeploymentCount = Convert.ToInt32(SplitString[3]);
        // Planet entries start at field 4, immediately after the count in field 3.
        for (int I = 0; I < planetsWithActiveDeploymentCount; I++)
            PlanetsWithActiveDeployments.Add(Convert.ToInt32(SplitString[4 + I]));
    }
    #endregion

    #region Main Logic
    /// <summary>
    /// Called once per game second. Most seconds return early; multiples of 70 recall and refill,
    /// multiples of 11 try new deployments, and multiples of both (every 770 seconds) do both, with
    /// recall first.
    /// </summary>
    public void PerformPerGameSecondMainThreadLogic()
    {
        // Starts from empty logs so this second's entries are not mixed with an earlier pass.
        tempLogging_StrategicReservesBuffer.Clear();
        tempLogging_StrategicReservesTypesSpawned.Clear();

        if (Game.Instance.CurrentTutorial != null)
            return;    //don't use this in Tutorial

        // The recall and refill interval. It also appears in the refill formula below, so changing
        // it changes the amount added per check but not the refill rate per second.
        int secondsPerAddToReserveCheck = 35 * 2;
        //How often we re-check the deployer to see if its stuff is gone, and stop it
        int secondsPerExistingDeploymentCheck = 11;

        // Second 0 is excluded because 0 is a multiple of every interval. The 70-second work also
        // waits while GetIsWarpGridShutDown() returns true, which pauses both recall and refill.
        bool shouldDoAddToReserveByTime = Game.Instance.GameSecond > 0 && (Game.Instance.GameSecond % secondsPerAddToReserveCheck == 0) && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown();
        bool shouldDoExistingDeploymentCheckByTime = Game.Instance.GameSecond > 0 && (Game.Instance.GameSecond % secondsPerExistingDeploymentCheck == 0);

        if (!shouldDoAddToReserveByTime && !shouldDoExistingDeploymentCheckByTime)
            return;

        // Slots 8 and 9 are the two pool-owning AIs; the rest of the file matches ships and
        // stations against these player numbers.
        Player firstAIPlayer = Game.Instance.players[8];
        Player secondAIPlayer = Game.Instance.players[9];

        // Computed once and reused by the recall, refill and deployment steps of this second; the
        // log buffer is passed only when advanced logging is on, so nothing is written otherwise.
        FInt firstPlayerMaxStrategicReserve = GetMaxStrategicReserve(firstAIPlayer, Game.Instance.GameSettings.EnableAdvancedLogging ? tempLogging_StrategicReservesBuffer : null);
        FInt secondPlayerMaxStrategicReserve = GetMaxStrategicReserve(secondAIPlayer, Game.Instance.GameSettings.EnableAdvancedLogging ? tempLogging_StrategicReservesBuffer : null);

        bool hadActivity = false;
        if (shouldDoAddToReserveByTime)
        {
            // Any 70-second pass counts as activity, so its refill log is always written when
            // logging is on.
            hadActivity = true;
            // 0.3, by the same whole/thousandths split as the 19.8 factor in
            // GetMaxStrategicReserve; small ships whose engine health is at or below this go back
            // to the pool even when the planet still needs defending.
            FInt powerLevelThresholdToRollback = FInt.FromParts(0, 300);

            //First, let the existing deployments see if they should be returned
            for (int I = 0; I < PlanetsWithActiveDeployments.Count; I++)
            {
                // Looks the planet up by its stored number and applies the same three tests as the
                // deployment scan, so a planet that stops qualifying releases all its reserve
                // ships.
                Planet planet = Game.Instance.planets[PlanetsWithActiveDeployments[I]];
                bool deploymentStillNeeded;
                if (planet.OrbitalCommandStation == null ||
                    planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)  //capitulated perhaps? Gone anyway
                    deploymentStillNeeded = false;
                else if (!planet.GetIsAtVeryImportantToTheAI() &&
                    (!planet.OrbitalCommandStation.UnitData.Player.AITypeData.UsesStrategicReserveToDefendImportantPlanets ||
                     !planet.GetIsAtLeastMildlyImportantToTheAI()))  //don't need it to defend this, no more deployment necessary
                    deploymentStillNeeded = false;
                else if (planet.LastHumanMilitaryStrengthSim < 50)  //Alien presence is no more, use the reserve elsewhere!
                    deploymentStillNeeded = false;
                else
                    deploymentStillNeeded = true;

                // Set when at least one qualifying reserve ship stays on the planet; this decides
                // whether the planet remains in the list.
                bool anyShipStillHere = false;
                for (int J = 0; J < planet.FgPlayerUnits.Count; J++)
                {
                    ForegroundObject fg = planet.FgPlayerUnits[J];
                    // Only ships of players numbered 8 or above count here, and only those with
                    // the StrategicReserve behavior that are alive and not pending removal or
                    // regeneration elsewhere.
                    if (fg.UnitData.PlayerNumber < 8)
                        continue;
                    if (fg.AIBehaviorType != AIBehaviorType.StrategicReserve)
                        continue;
                    if (!(!fg.ToBeRemoved && !fg.ToBeRegeneratedOnAnotherPlanet &&
                        fg.Health > 0))
                        continue;
                    // These command and hero types are neither recalled nor counted as still
                    // present, so a planet holding only them drops out of the list.
                    switch (fg.UnitData.Immutable.Type)
                    {
                        //filter out some things that shouldn't be returned
                        case ForegroundObjectType.AIFreeAgentBasicCommandShip:
                        case ForegroundObjectType.AIHeroZenithFrigate:
                        case ForegroundObjectType.AIHeroNeinzulFrigate:
                        case ForegroundObjectType.AIHeroSpireFrigate:
                            continue;
                    }

                    // When the planet no longer needs defense, every qualifying ship returns.
                    // Otherwise only a ship with base engine health below 200000000 and engine
                    // health at or below 0.3 returns, while larger or healthier ships stay.
                    if (!deploymentStillNeeded ||
                        (fg.UnitData.Immutable.BaseEngineHealth < 200000000 &&  //Or if the ship isn't large enough to justify a power level check
                         fg.EngineHealthRemaining <= powerLevelThresholdToRollback)) //and is damaged to a certain point.
                    {
                        //Return it to the reserve!
                        fg.Die(DeathCause.AbosrbedIntoBarracksCarrierOrStrategicReserveOrCPA);

                        // The ship's strength is credited to its owner's pool and clamped to that
                        // owner's cap, so recall never pushes a pool above its max.
                        if (fg.UnitData.PlayerNumber == firstAIPlayer.Number)
                        {
                            StoredFirstPlayerStrength += fg.UnitData.Strength;
                            if (StoredFirstPlayerStrength > firstPlayerMaxStrategicReserve)
                                StoredFirstPlayerStrength = firstPlayerMaxStrategicReserve;
                        }
                        else if (fg.UnitData.PlayerNumber == secondAIPlayer.Number)
                        {
                            StoredSecondPlayerStrength += fg.UnitData.Strength;
                            if (StoredSecondPlayerStrength > secondPlayerMaxStrategicReserve)
                                StoredSecondPlayerStrength = secondPlayerMaxStrategicReserve;
                        }
                    }
                    else //If we didn't rebuy it, then still show us leaving it out there
                        anyShipStillHere = true;
                }

                if (!anyShipStillHere)  //if there's nothing still here, remove from the list
                {
                    PlanetsWithActiveDeployments.RemoveAt(I);
                    I--;
                }
            }

            //Now, check to see if the reserves need to be filled more
            //Do this twice, once for each player
            for (int I = 0; I < 2; I++)
            {
                // Works on copies of the slot's values; the refilled amount is written back to the
                // matching field explicitly further down.
                Player player;
                FInt playerMaxStrategicReserve;
                FInt playerCurrentStoredReserve;
                if (I == 0)
                {
                    player = firstAIPlayer;
                    playerMaxStrategicReserve = firstPlayerMaxStrategicReserve;
                    playerCurrentStoredReserve = StoredFirstPlayerStrength;
                }
                else
                {
                    player = secondAIPlayer;
                    playerMaxStrategicReserve = secondPlayerMaxStrategicReserve;
                    playerCurrentStoredReserve = StoredSecondPlayerStrength;
                }

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    tempLogging_StrategicReservesBuffer.Add("*Doing add-to-reserve check for player ").Add(player.Number).Add(Environment.NewLine)
                        .Add("playerMaxStrategicReserve = ").Add(playerMaxStrategicReserve.ReadableString).Add(Environment.NewLine)
                        .Add("playerCurrentStoredReserve = ").Add(playerCurrentStoredReserve.ReadableString).Add(Environment.NewLine);

                // Room left below the cap, e.g. a max of 3960 with 3900 stored gives 60.
                FInt strengthMissing = playerMaxStrategicReserve - playerCurrentStoredReserve;

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    tempLogging_StrategicReservesBuffer.Add("strengthMissing = playerMaxStrategicReserve - playerCurrentStoredReserve = ").Add(strengthMissing.ReadableString).Add(Environment.NewLine);

                // A pool less than one strength point short counts as full and is left unchanged.
                if (strengthMissing < 1)    //don't bother if it's basically full
                    continue;

                // Equals 1764000 / max, so a max of 3960 gives about 445.45.
                FInt numberOfSecondsToSpawn196Strength = ((FInt)196 * 100 / playerMaxStrategicReserve) * (FInt)90;

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    tempLogging_StrategicReservesBuffer.Add("numberOfSecondsToSpawn196Strength = ( ( 196 * 100 ) / playerMaxStrategicReserve ) * 90 = ").Add(numberOfSecondsToSpawn196Strength.ReadableString).Add(Environment.NewLine);

                // Works out to 70 * max / 9000, so each check adds about 0.78% of the cap and an
                // empty pool refills in roughly 9000 game seconds whatever the cap; a max of 3960
                // adds about 30.8 per check.
                FInt strengthToSpawn = (FInt)(secondsPerAddToReserveCheck * 196) / numberOfSecondsToSpawn196Strength;

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    tempLogging_StrategicReservesBuffer.Add("strengthToSpawn = (FInt)( secondsPerAddToReserveCheck * 196 ) / numberOfSecondsToSpawn196Strength = ").Add(strengthToSpawn.ReadableString).Add(Environment.NewLine);

                // Clamps so the refill lands exactly on the cap: with 60 missing, 30.8 is added in
                // full; with 20 missing, only 20 is added.
                if (strengthToSpawn > strengthMissing)
                    strengthToSpawn = strengthMissing;

                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    tempLogging_StrategicReservesBuffer.Add("strengthToSpawn = Min(strengthToSpawn,strengthMissing) = ").Add(strengthToSpawn.ReadableString).Add(Environment.NewLine);

                // The chained assignment updates both the local used by the log line and the
                // matching stored field.
                if (I == 0)
                    StoredFirstPlayerStrength = playerCurrentStoredReserve += strengthToSpawn;
                else
                    StoredSecondPlayerStrength = playerCurrentStoredReserve += strengthToSpawn;
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    tempLogging_StrategicReservesBuffer.Add("new reserve strength for player = ").Add(playerCurrentStoredReserve.ReadableString).Add(Environment.NewLine);
            }
        }

        // Offers a deployment to every AI planet that passes the filters; a call that finds less
        // than one strength to spend returns false and orders nothing.
        if (shouldDoExistingDeploymentCheckByTime)
        {
            for (int I = 0; I < Game.Instance.planets.Count; I++)
            {
                Planet planet = Game.Instance.planets[I];
                // Obstacle and offroad planets are never defended; the remaining filters repeat
                // the recall tests on station ownership, importance and human strength.
                if (planet.IsObstacle || planet.IsOffroad)
                    continue;
                if (planet.OrbitalCommandStation == null ||
                    planet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)  //capitulated perhaps? No more!
                    continue;
                if (!planet.GetIsAtVeryImportantToTheAI() &&
                    (!planet.OrbitalCommandStation.UnitData.Player.AITypeData.UsesStrategicReserveToDefendImportantPlanets ||
                     !planet.GetIsAtLeastMildlyImportantToTheAI()))  //don't need it to defend this, no more deployment necessary
                    continue;
                if (planet.LastHumanMilitaryStrengthSim < 50) //Alien presence is no more, use the reserve elsewhere!
                    continue;

                PlanetUnitRollup r = planet.OrbitalCommandStation.CurrentRollup;
                if (r == null)
                    continue;

                // Planets already holding 3500 or more allied units are skipped;
                // DoStrategicReserveDeployment repeats this check and caps buying at 4000.
                int population = r.AlliedUnits.Count;
                if (population >= 3500)
                    continue;

                // Only a call that returns true marks activity, so an 11-second scan that spends
                // nothing writes no log.
                if (DoStrategicReserveDeployment(firstAIPlayer, secondAIPlayer, firstPlayerMaxStrategicReserve, secondPlayerMaxStrategicReserve, planet, null, 0, false, 0, false))
                    hadActivity = true;
            }
        }

        //Write off all the logs from this second
        if (hadActivity)
        {
            // An entry reaches the file only when something happened this second and advanced
            // logging is on.
            if (Game.Instance.GameSettings.EnableAdvancedLogging) //Write to log file
                Configuration.WriteToInfoFile("LogicLog_AIMechanic_StrategicReserve.txt", $"Strategic Reserve Logic check; Game Time: {Configuration.ToTimespanString(Game.Instance.GameSecond)}{Environment.NewLine}{tempLogging_StrategicReservesBuffer}");
        }
        // Cleared again so the next caller starts from empty buffers.
        tempLogging_StrategicReservesBuffer.Clear();
        tempLogging_StrategicReservesTypesSpawned.Clear();
    }

    /// <summary>
    /// Returns the ship types a CPA should spawn, drawn from the combined pools of both AIs rather
    /// than ordered at a planet. With IsSharkDeployment, MaxRequestedShips is used as the strength
    /// to spend and neither pool is charged.
    /// </summary>
    public List<ForegroundObjectType> DoCPAFillFromStrategicReserve(int MaxRequestedShips, bool IsFirstStageOfCPAFill, int CPATechLevel, bool IsSharkDeployment)
    {
        //Reset logs
        tempLogging_StrategicReservesBuffer.Clear();
        tempLogging_StrategicReservesTypesSpawned.Clear();

        Player firstAIPlayer = Game.Instance.players[8];
        Player secondAIPlayer = Game.Instance.players[9];

        FInt firstPlayerMaxStrategicReserve;
        FInt secondPlayerMaxStrategicReserve;
        // A shark fill does not read the caps, so they are set to zero instead of being computed.
        if (IsSharkDeployment) //unbounded!
        {
            firstPlayerMaxStrategicReserve = Mat.Zero;
            secondPlayerMaxStrategicReserve = Mat.Zero;
        }
        else
        {
            firstPlayerMaxStrategicReserve = GetMaxStrategicReserve(firstAIPlayer, Game.Instance.GameSettings.EnableAdvancedLogging ? tempLogging_StrategicReservesBuffer : null);
            secondPlayerMaxStrategicReserve = GetMaxStrategicReserve(secondAIPlayer, Game.Instance.GameSettings.EnableAdvancedLogging ? tempLogging_StrategicReservesBuffer : null);
        }

        // Filled by DoStrategicReserveDeployment and left empty when that call returns false.
        List<ForegroundObjectType> typesFilled = new List<ForegroundObjectType>();

        // planet is passed as null, so every planet access in DoStrategicReserveDeployment sits
        // behind a test of the type list.
        if (DoStrategicReserveDeployment(firstAIPlayer, secondAIPlayer, firstPlayerMaxStrategicReserve, secondPlayerMaxStrategicReserve, null, typesFilled, MaxRequestedShips, IsFirstStageOfCPAFill, CPATechLevel, IsSharkDeployment))
        {
            if (Game.Instance.GameSettings.EnableAdvancedLogging) //Write to log file
                Configuration.WriteToInfoFile("LogicLog_AIMechanic_StrategicReserve.txt", $"{(IsSharkDeployment ? "Shark Plot" : "Strategic Reserve")} contributing to CPA; Game Time: {Configuration.ToTimespanString(Game.Instance.GameSecond)}{Environment.NewLine}{tempLogging_StrategicReservesBuffer}");
        }

        //Reset logs
        tempLogging_StrategicReservesBuffer.Clear();
        tempLogging_StrategicReservesTypesSpawned.Clear();

        return typesFilled;
    }

    /// <summary>
    /// Scratch tables indexed by (int)SpecialForcesShipRole, with nine slots: the buyable types per
    /// role, and each role's share of the strength to spend. They are reused across calls and
    /// cleared at the start of each deployment.
    /// </summary>
    private static readonly List<ForegroundUnitType>[] temp_BuyableTypesByRole = new List<ForegroundUnitType>[9];
    private static readonly FInt[] temp_TargetStrengthPercentageByRole = new FInt[9];
    private static readonly List<ForegroundObjectType> temp_TypesToBuy = new List<ForegroundObjectType>();
    /// <summary>
    /// A null FillThisTypeListForCPAInsteadOfActualDeployment selects planet mode, which charges
    /// the station owner's pool and orders ships; a list selects CPA mode, which pools both AIs and
    /// fills the list instead. In either mode it sizes the spend, splits it across roles by fixed
    /// weights, and picks random types per role until each share is used or the population cap is
    /// hit. It deducts the cost and returns true whenever the spend is at least one.
    /// </summary>
    private bool DoStrategicReserveDeployment(Player firstAIPlayer, Player secondAIPlayer, FInt firstPlayerMaxStrategicReserve, FInt secondPlayerMaxStrategicReserve, Planet planet, List<ForegroundObjectType> FillThisTypeListForCPAInsteadOfActualDeployment, int MaxRequestedShips, bool IsFirstStageOfCPAFill, int CPATechLevel, bool IsSharkDeployment)
    {
        int population;
        int maxTargetPopulation;
        // Planet mode counts the allied units already present against a hard cap of 4000; CPA mode
        // starts from zero and treats the requested ship count as the cap.
        if (FillThisTypeListForCPAInsteadOfActualDeployment == null)
        {
            PlanetUnitRollup r = planet.OrbitalCommandStation.CurrentRollup;
            if (r == null)
                return false;

            population = r.AlliedUnits.Count;
            if (population >= 3500)
                return false;

            maxTargetPopulation = 4000;    //hard cap
        }
        else
        {
            population = 0;
            maxTargetPopulation = MaxRequestedShips;
        }

        //Clear these out
        for (int I = 0; I < temp_BuyableTypesByRole.Length; I++)
        {
            if (temp_BuyableTypesByRole[I] == null)
                temp_BuyableTypesByRole[I] = new List<ForegroundUnitType>();
            temp_BuyableTypesByRole[I].Clear();
            temp_TargetStrengthPercentageByRole[I] = Mat.Zero;
        }
        temp_TypesToBuy.Clear();


        FInt playerMaxStrategicReserve;
        FInt playerCurrentStoredReserve;
        // CPA mode pools both AIs, summing their caps and their stored strengths; planet mode uses
        // only the pool of the AI that owns the command station.
        if (FillThisTypeListForCPAInsteadOfActualDeployment != null)
        {
            playerMaxStrategicReserve = firstPlayerMaxStrategicReserve + secondPlayerMaxStrategicReserve;
            playerCurrentStoredReserve = StoredFirstPlayerStrength + StoredSecondPlayerStrength;
        }
        else if (planet.OrbitalCommandStation.UnitData.PlayerNumber == firstAIPlayer.Number)
        {
            playerMaxStrategicReserve = firstPlayerMaxStrategicReserve;
            playerCurrentStoredReserve = StoredFirstPlayerStrength;
        }
        else
        {
            playerMaxStrategicReserve = secondPlayerMaxStrategicReserve;
            playerCurrentStoredReserve = StoredSecondPlayerStrength;
        }

        FInt strengthToSpawn;
        if (IsSharkDeployment)
        {
            // A shark fill spends strength equal to the requested count and skips every pool
            // limit.
            strengthToSpawn = (FInt)MaxRequestedShips;
            tempLogging_StrategicReservesBuffer.Add("**Doing Shark Plot Contribution to CPA.").Add(Environment.NewLine)
                .Add("strengthToSpawn = ").Add(strengthToSpawn.ReadableString).Add(Environment.NewLine);
        }
        else
        {
            // Strength of reserve ships from slots 8 and above already on the planet, whatever
            // their health; it counts against this planet's share.
            FInt existingStrategicReservesStrengthOnPlanet = Mat.Zero;
            if (FillThisTypeListForCPAInsteadOfActualDeployment == null)    //CPA does not care about existing deployments, as the shark plot still needs them for defense!
            {
                for (int I = 0; I < planet.FgPlayerUnits.Count; I++)
                {
                    ForegroundObject fg = planet.FgPlayerUnits[I];
                    if (fg.UnitData.PlayerNumber < 8)
                        continue;
                    if (fg.AIBehaviorType != AIBehaviorType.StrategicReserve)
                        continue;
                    existingStrategicReservesStrengthOnPlanet += fg.UnitData.Strength;
                }
            }

            // Share of the cap a single target may hold: all of it for an original homeworld, 0.3
            // for a core AI planet and 0.1 elsewhere. A CPA takes 0.5 in its first stage and all
            // of the cap afterwards.
            FInt maxAllowedReserveDeploymentPercent;
            if (FillThisTypeListForCPAInsteadOfActualDeployment == null)
            {
                if (planet.WasOriginallyHomePlanet)
                    maxAllowedReserveDeploymentPercent = Mat.One;
                else if (planet.IsCoreAIPlanet)
                    maxAllowedReserveDeploymentPercent = FInt.FromParts(0, 300);
                else
                    maxAllowedReserveDeploymentPercent = FInt.FromParts(0, 100);
            }
            else
            {
                //During CPA prefill it only uses stuff from the bank, because if it keeps more later then it cannot fill the stuff back in after it sees what it has left
                if (IsFirstStageOfCPAFill)
                    maxAllowedReserveDeploymentPercent = FInt.FromParts(0, 500);
                else
                    maxAllowedReserveDeploymentPercent = Mat.One;
            }
            // A homeworld may draw the whole pool, so it is defended only while the pool is at
            // least a quarter full; a max of 3960 needs 990 stored.
            if (FillThisTypeListForCPAInsteadOfActualDeployment == null)
            {
                if (planet.WasOriginallyHomePlanet)
                {
                    if (playerCurrentStoredReserve < playerMaxStrategicReserve / 4)
                        return false;
                }
            }

            // Together these give strengthToSpawn = min(max*share - existing, stored -
            // max*(1-share), stored). For example, a max of 1000, share 0.1, 950 stored and 20
            // existing give min(80, 50, 950) = 50, so a normal planet can only draw the pool down
            // to 900. With share 1 the middle term equals the stored amount.
            FInt maxStrengthForThisPlanetBasedOnPercentDefense = playerMaxStrategicReserve * maxAllowedReserveDeploymentPercent;
            FInt maxStrengthForThisPlanetBasedOnPercentGivenCurrentDeploymentHere = playerMaxStrategicReserve - maxStrengthForThisPlanetBasedOnPercentDefense;
            FInt reserveBalanceWithoutTheDeploymentsHere = playerCurrentStoredReserve - maxStrengthForThisPlanetBasedOnPercentGivenCurrentDeploymentHere;

            // A negative result, as when existing ships already exceed the planet's share, is
            // caught by the check below.
            strengthToSpawn = playerMaxStrategicReserve * maxAllowedReserveDeploymentPercent - existingStrategicReservesStrengthOnPlanet;
            if (strengthToSpawn > reserveBalanceWithoutTheDeploymentsHere)
                strengthToSpawn = reserveBalanceWithoutTheDeploymentsHere;
            if (strengthToSpawn > playerCurrentStoredReserve)
                strengthToSpawn = playerCurrentStoredReserve;

            // Logs only when there is something to spend, matching the early return below.
            if (strengthToSpawn >= Mat.One && Game.Instance.GameSettings.EnableAdvancedLogging)
            {
                tempLogging_StrategicReservesBuffer.Add("**Doing Strategic Reserve Deployment to ").Add(FillThisTypeListForCPAInsteadOfActualDeployment == null ? planet.Name : (IsFirstStageOfCPAFill ? "(Pre-filling CPA)" : "(Post-filling CPA)")).Add(Environment.NewLine)
                .Add("maxAllowedReserveDeploymentPercent = ").Add(maxAllowedReserveDeploymentPercent.ReadableString).Add(Environment.NewLine)
                .Add("playerMaxStrategicReserve = ").Add(playerMaxStrategicReserve.ReadableString).Add(Environment.NewLine)
                .Add("playerCurrentStoredReserve = ").Add(playerCurrentStoredReserve.ReadableString)
                .Add(" (").Add((playerCurrentStoredReserve * 100 / playerMaxStrategicReserve).ReadableString).Add("%)").Add(Environment.NewLine)
                .Add("existingStrategicReservesStrengthOnPlanet = ").Add(existingStrategicReservesStrengthOnPlanet.ReadableString).Add(Environment.NewLine)
                .Add("strengthToSpawn = Min(playerCurrentStoredReserve,( playerMaxStrategicReserve * maxAllowedReserveDeploymentPercent ) - existingStrategicReservesStrengthOnPlanet) = ").Add(strengthToSpawn.ReadableString).Add(Environment.NewLine)
                .Add("maxTargetPopulation = ").Add(maxTargetPopulation).Add(Environment.NewLine)
                .Add("currentPopulation = ").Add(population).Add(Environment.NewLine);
            }
        }

        // Below one strength nothing is ordered and the planet is not added to the deployment
        // list.
        if (strengthToSpawn < Mat.One) //don't bother if it's basically full
            return false;
        else  //all else being good, start refilling this planet
        {
            // The planet is listed for recall before any ship arrives; if none ever arrives, the
            // next recall pass finds none there and removes it again.
            if (FillThisTypeListForCPAInsteadOfActualDeployment == null)
                if (!PlanetsWithActiveDeployments.Contains(planet.PlanetNumber))
                    PlanetsWithActiveDeployments.Add(planet.PlanetNumber);

            //First, find what eligible types we have
            int highestPlayerTechLevel = firstAIPlayer.AITechLevel;
            if (highestPlayerTechLevel < secondAIPlayer.AITechLevel)
                highestPlayerTechLevel = secondAIPlayer.AITechLevel;

            // Both branches replace the higher tech level computed above: a CPA uses the caller's
            // CPATechLevel, and a planet deployment uses 5.
            if (FillThisTypeListForCPAInsteadOfActualDeployment != null)
                highestPlayerTechLevel = CPATechLevel;
            else
                highestPlayerTechLevel = 5; //total strategic reserve deployment gets access to ALL types

            // Both AIs' buy lists are fetched; the mode decides which of them feed the role
            // tables.
            Buy firstPlayerBuy = firstAIPlayer.GetBuyForRoll(Hacking_WildRollResultType.SwitchBackToNormalSpawn, highestPlayerTechLevel);
            Buy secondPlayerBuy = secondAIPlayer.GetBuyForRoll(Hacking_WildRollResultType.SwitchBackToNormalSpawn, highestPlayerTechLevel);

            // Planet mode uses only the owning AI's ship types, while CPA mode merges both. The
            // Contains check keeps a type offered by both AIs from being listed twice and so
            // doubling its pick chance.
            if (FillThisTypeListForCPAInsteadOfActualDeployment != null || planet.OrbitalCommandStation.UnitData.PlayerNumber == firstAIPlayer.Number)
            {
                for (int I = 0; I < firstPlayerBuy.SubTypes.Count; I++)
                {
                    ForegroundObjectType t = firstPlayerBuy.SubTypes[I];
                    ForegroundUnitType type = DatabaseContent.UnitTypes[(int)t];
                    SpecialForcesShipRole role = type.Immutable.GetSpecialForcesRole();
                    if (!temp_BuyableTypesByRole[(int)role].Contains(type))
                        temp_BuyableTypesByRole[(int)role].Add(type);
                }
            }

            if (FillThisTypeListForCPAInsteadOfActualDeployment != null || planet.OrbitalCommandStation.UnitData.PlayerNumber == secondAIPlayer.Number)
            {
                for (int I = 0; I < secondPlayerBuy.SubTypes.Count; I++)
                {
                    ForegroundObjectType t = secondPlayerBuy.SubTypes[I];
                    ForegroundUnitType type = DatabaseContent.UnitTypes[(int)t];
                    SpecialForcesShipRole role = type.Immutable.GetSpecialForcesRole();
                    if (!temp_BuyableTypesByRole[(int)role].Contains(type))
                        temp_BuyableTypesByRole[(int)role].Add(type);
                }
            }

            // The CPA weights sum to 1.0 with 0.8 on HangarBreaker; the planet weights sum to
            // 1.01, led by Anti_Flagship at 0.333.
            if (FillThisTypeListForCPAInsteadOfActualDeployment != null)
            {
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.HangarBreaker] = FInt.FromParts(0, 800);    //on purpose far higher than the others, so that we will group those off to the side

                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Anti_Flagship] = FInt.FromParts(0, 30);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.EngineStalker] = FInt.FromParts(0, 30);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Killer] = FInt.FromParts(0, 30);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Tank] = FInt.FromParts(0, 30);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.FleetCommander] = FInt.FromParts(0, 30);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Harasser] = FInt.FromParts(0, 30);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.None] = FInt.FromParts(0, 20);
            }
            else
            {
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Anti_Flagship] = FInt.FromParts(0, 333);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.EngineStalker] = FInt.FromParts(0, 110);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Killer] = FInt.FromParts(0, 70);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Tank] = FInt.FromParts(0, 90);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.FleetCommander] = FInt.FromParts(0, 70);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.Harasser] = FInt.FromParts(0, 110);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.HangarBreaker] = FInt.FromParts(0, 70);
                temp_TargetStrengthPercentageByRole[(int)SpecialForcesShipRole.None] = FInt.FromParts(0, 157);
            }

            //Remove any types not present from our totals
            for (SpecialForcesShipRole role = SpecialForcesShipRole.None; (int)role < temp_TargetStrengthPercentageByRole.Length; role++)
            {
                if (temp_BuyableTypesByRole[(int)role].Count <= 0)
                    temp_TargetStrengthPercentageByRole[(int)role] = Mat.Zero;
            }

            //Total up our new target strengths
            FInt totalTargetStrengthPercentage = Mat.Zero;
            // Sum of the surviving weights, used to rescale when some roles are missing.
            for (SpecialForcesShipRole role = SpecialForcesShipRole.None; (int)role < temp_TargetStrengthPercentageByRole.Length; role++)
                totalTargetStrengthPercentage += temp_TargetStrengthPercentageByRole[(int)role];

            //Now scale our classes to fit
            if (totalTargetStrengthPercentage > Mat.Zero)  //should not fail
            {
                //If we don't have all the special ship classes
                FInt notAllRolesAvailableScaler = Mat.One - totalTargetStrengthPercentage;
                // When missing roles leave the total below 1, the gap is shared out in proportion
                // to each weight so the total returns to 1. For example, a CPA fill without
                // HangarBreaker totals 0.2, leaving a gap of 0.8: each 0.03 role gains 0.12 to
                // reach 0.15, and None rises from 0.02 to 0.1. A total of 1 or more is left
                // unscaled.
                if (notAllRolesAvailableScaler > Mat.Zero)
                {
                    for (SpecialForcesShipRole role = SpecialForcesShipRole.None; (int)role < temp_TargetStrengthPercentageByRole.Length; role++)
                    {
                        FInt q = temp_TargetStrengthPercentageByRole[(int)role] / totalTargetStrengthPercentage * notAllRolesAvailableScaler;
                        if (q <= Mat.Zero)
                            continue;   //don't need to adjust

                        temp_TargetStrengthPercentageByRole[(int)role] += q;
                    }
                }

                for (SpecialForcesShipRole role = SpecialForcesShipRole.None; (int)role < temp_TargetStrengthPercentageByRole.Length; role++)
                {
                    // The role's strength budget, e.g. a share of 0.15 of 50 strength is 7.5.
                    FInt strengthForThisRole = temp_TargetStrengthPercentageByRole[(int)role] * strengthToSpawn;

                    if (Game.Instance.GameSettings.EnableAdvancedLogging)
                    {
                        tempLogging_StrategicReservesBuffer.Add("allocating ").Add(temp_TargetStrengthPercentageByRole[(int)role].ReadableString).Add(" out of 1 (").Add(strengthForThisRole.ReadableString).Add(" strength) for role: ").Add(role.ToString()).Add(" , eligible types:");
                        for (int I = 0; I < temp_BuyableTypesByRole[(int)role].Count; I++)
                        {
                            if (I > 0)
                                tempLogging_StrategicReservesBuffer.Add(", ");
                            tempLogging_StrategicReservesBuffer.Add(temp_BuyableTypesByRole[(int)role][I].Immutable.Type.ToString());
                        }
                        tempLogging_StrategicReservesBuffer.Add(Environment.NewLine);
                    }

                    // Keeps picking while budget remains, so the last ship can overshoot by up to
                    // one ship's strength: a 7.5 budget with 5-strength ships buys two ships worth
                    // 10.
                    while (strengthForThisRole > Mat.Zero)
                    {
                        // Once the cap is reached, this role stops, and the check after the loop
                        // stops all later roles as well.
                        if (population >= maxTargetPopulation)
                        {
                            if (Game.Instance.GameSettings.EnableAdvancedLogging)
                                tempLogging_StrategicReservesBuffer.Add("Stopping here because expected AI population of planet is now >= 4000").Add(Environment.NewLine);
                            break;
                        }

                        // Picks a random type from the role's list using the shared GameRandomSim
                        // source.
                        ForegroundUnitType subBuy = temp_BuyableTypesByRole[(int)role][Game.Instance.GameRandomSim.Next(0, temp_BuyableTypesByRole[(int)role].Count)];
                        temp_TypesToBuy.Add(subBuy.Immutable.Type);
                        tempLogging_StrategicReservesTypesSpawned[subBuy.Immutable.Type]++;
                        FInt strengthThisShip = subBuy.Strength;
                        strengthForThisRole -= strengthThisShip;
                        // A shark fill leaves both pools untouched.
                        if (!IsSharkDeployment)
                        {
                            //Only remove leftovers from the total if we're not just feeing it into CPA directly
                            if (FillThisTypeListForCPAInsteadOfActualDeployment != null)
                            {
                                FInt splitStrength;
                                // Halving the raw value splits each ship's cost evenly, so a
                                // 5-strength ship takes 2.5 from each AI; each pool is floored at
                                // zero, so an AI short of strength pays less.
                                splitStrength.RawValue = strengthThisShip.RawValue >> 1;    //we don't really care about precise strength, so this is a shortcut that splits it down the middle
                                StoredFirstPlayerStrength -= splitStrength;
                                if (StoredFirstPlayerStrength < Mat.Zero)
                                    StoredFirstPlayerStrength = Mat.Zero;
                                StoredSecondPlayerStrength -= splitStrength;
                                if (StoredSecondPlayerStrength < Mat.Zero)
                                    StoredSecondPlayerStrength = Mat.Zero;
                                playerCurrentStoredReserve = StoredFirstPlayerStrength + StoredSecondPlayerStrength;
                            }
                            else if (planet.OrbitalCommandStation.UnitData.PlayerNumber == firstAIPlayer.Number)
                            {
                                // Planet mode charges the owning AI the ship's full strength,
                                // floored at zero.
                                StoredFirstPlayerStrength -= strengthThisShip;
                                if (StoredFirstPlayerStrength < Mat.Zero)
                                    StoredFirstPlayerStrength = Mat.Zero;
                                playerCurrentStoredReserve = StoredFirstPlayerStrength;
                            }
                            else
                            {
                                StoredSecondPlayerStrength -= strengthThisShip;
                                if (StoredSecondPlayerStrength < Mat.Zero)
                                    StoredSecondPlayerStrength = Mat.Zero;
                                playerCurrentStoredReserve = StoredSecondPlayerStrength;
                            }
                        }
                        // Each pick counts one toward the population cap.
                        population++;
                    }

                    // Leaves the role loop entirely, so roles later in order get nothing once the
                    // cap is reached.
                    if (population >= maxTargetPopulation)
                    {
                        break;
                    }
                }

                if (FillThisTypeListForCPAInsteadOfActualDeployment == null)
                {
                    //Buy ships in-game
                    //If we are the host, do a buy. Otherwise this will happen when and if we see the GameCommands from the host
                    for (int I = 0; I < temp_TypesToBuy.Count; I++)
                    {
                        // Only the host sends AIBuyShip commands. Each command carries the owner,
                        // the planet, the station's position and the StrategicReserve behavior,
                        // and that behavior is what the recall pass later matches on. The picks
                        // and pool deductions above run whether or not this machine is the host.
                        if (Game.Instance.IsGameHostNonSim)
                        {
                            GameCommand gcr = GameCommand.Create(GameCommandType.AIBuyShip);
                            gcr.Fill(-1, (int)temp_TypesToBuy[I],
                                       planet.OrbitalCommandStation.UnitData.PlayerNumber,
                                       planet.OrbitalCommandStation.CurrentPlanet.PlanetNumber,
                                       planet.OrbitalCommandStation.LocationCenter.X,
                                       planet.OrbitalCommandStation.LocationCenter.Y,
                                       (int)AIBehaviorType.StrategicReserve);
                            Game.Instance.RequestGameCommand(gcr);
                        }
                    }
                }
                else
                    FillThisTypeListForCPAInsteadOfActualDeployment.AddRange(temp_TypesToBuy);

                // Summarizes the picks from the per-type counts; for example, 3 ships of strength
                // 5 print a line total of 15.
                if (Game.Instance.GameSettings.EnableAdvancedLogging)
                {
                    tempLogging_StrategicReservesBuffer.Add("actually bought: ").Add(Environment.NewLine);
                    int totalShipsBought = 0;
                    FInt totalStrengthBought = Mat.Zero;
                    FInt totalStrengthBoughtOfLine = Mat.Zero;
                    for (int I = 0; I < tempLogging_StrategicReservesTypesSpawned.GetPairCount(); I++)
                    {
                        ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = tempLogging_StrategicReservesTypesSpawned.GetPairByIndex(I);
                        totalShipsBought += pair.Value;
                        FInt strengthThisShip = DatabaseContent.UnitTypes[(int)pair.Key].Strength;
                        // The line total is assigned rather than accumulated, and then added to
                        // the grand total.
                        totalStrengthBoughtOfLine = (FInt)pair.Value * strengthThisShip;
                        totalStrengthBought += totalStrengthBoughtOfLine;
                        tempLogging_StrategicReservesBuffer.Add(pair.Value).Add(" ").Add(pair.Key.ToString()).Add(" @ ").Add(strengthThisShip.ReadableString).Add(" each, so total for line = ").Add(totalStrengthBoughtOfLine.ReadableString).Add(Environment.NewLine);
                    }
                    tempLogging_StrategicReservesBuffer.Add("Grand total: ").Add(totalShipsBought).Add(" ships, ").Add(totalStrengthBought.ReadableString).Add(" strength ").Add(Environment.NewLine);
                    if (!IsSharkDeployment)
                        tempLogging_StrategicReservesBuffer.Add("Remaining reserve: ").Add(playerCurrentStoredReserve.ReadableString)
                            .Add(" out of ").Add(playerMaxStrategicReserve.ReadableString)
                            .Add(" (").Add((playerCurrentStoredReserve * 100 / playerMaxStrategicReserve).ReadableString).Add("%)").Add(Environment.NewLine);
                }

                //Clear for next call
                for (int I = 0; I < temp_BuyableTypesByRole.Length; I++)
                {
                    // Also cleared here after a full run; the early-return paths rely on the
                    // clearing at the start of the next call.
                    temp_BuyableTypesByRole[I].Clear();
                    temp_TargetStrengthPercentageByRole[I] = Mat.Zero;
                }
                temp_TypesToBuy.Clear();
            }

            // True means at least one strength was available to spend, even if the role weights
            // left nothing to pick.
            return true;
        }
    }
    #endregion

    #region Main Helpers
    /// <summary>
    /// The cap is 19.8 * TotalSpecialDifficultyModifier * StrategicReserveMultiplier * effective
    /// AIP; with both factors at 1 and an AIP of 200 it is 3960. A null LogTarget skips all
    /// logging.
    /// </summary>
    private FInt GetMaxStrategicReserve(Player ForPlayer, ZenmevelCharacterBuffer LogTarget)
    {
        FInt baseStrengthFactor = FInt.FromParts(19, 800);   //19.8

        if (LogTarget != null)
            LogTarget.Add("*Computing MaxStrategicReserve for player ").Add(ForPlayer.Number).Add(Environment.NewLine)
                .Add("baseStrengthFactor = ").Add(baseStrengthFactor.ReadableString).Add(Environment.NewLine);

        //gets higher with AI progression, and other stuff; but keep in mind that this is a post-AI castle dweller bonus, so don't go hog wild with it
        FInt specialDifficultyFactor = Game.Instance.Options.TotalSpecialDifficultyModifier;

        if (LogTarget != null)
            LogTarget.Add("specialDifficultyFactor = Game.Instance.Options.TotalSpecialDifficultyModifier (based on difficulty, homeworld count, handicap) = ").Add(specialDifficultyFactor.ReadableString).Add(Environment.NewLine);

        //AI with the Dev-set strategic reserve multiplier will get this bonus
        FInt aiTypeFactor = ForPlayer.AITypeData.StrategicReserveMultiplier;

        if (LogTarget != null)
            LogTarget.Add("aiTypeFactor = ").Add(aiTypeFactor.ReadableString).Add(Environment.NewLine);

        FInt effectiveAIP;  //Lazy AI affects this of course
        // With AIMods[9] set, the player's effective AIP is used, capped at 200; otherwise a fixed
        // 200 is used, so the cap does not follow AIP. An AIP of 150 with the mod gives 2970 at
        // unit factors.
        if (Game.Instance.Options.AIMods[9])
        {
            effectiveAIP = (FInt)ForPlayer.AIProgressionLevelEffective;
            if (effectiveAIP > 200)
                effectiveAIP = (FInt)200; //hard cap, there is no infinite bonus defense
            if (LogTarget != null)
                LogTarget.Add("effectiveAIP = min(AIP,200) = ").Add(effectiveAIP.ReadableString).Add(Environment.NewLine);
        }
        else
        {
            effectiveAIP = (FInt)200;
            if (LogTarget != null)
                LogTarget.Add("effectiveAIP = (since Lazy-AI is not on, this is always 200; if you don't like that take it up with example_user) = ").Add(effectiveAIP.ReadableString).Add(Environment.NewLine);
        }

        // A zero in any factor makes the cap zero.
        FInt maxStrategicReserve = baseStrengthFactor * specialDifficultyFactor * aiTypeFactor * effectiveAIP;

        if (LogTarget != null)
            LogTarget.Add("maxStrategicReserve = baseStrengthFactor * difficultyFactor * aiTypeFactor * effectiveAIP = ").Add(maxStrategicReserve.ReadableString).Add(Environment.NewLine);

        return maxStrategicReserve;
    }
    #endregion

    #region HUD
    /// <summary>
    /// Adds at most one alert per AI. The loop only notes whether slot 8 or slot 9 owns at least
    /// one listed planet, and the alert shows that AI's stored strength as a whole percent of its
    /// current cap, so 990 of 3960 shows "25".
    /// </summary>
    public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
    {
        if (PlanetsWithActiveDeployments.Count > 0)
        {
            bool firstIsDeploying = false;
            bool secondIsDeploying = false;

            for (int I = 0; I < PlanetsWithActiveDeployments.Count; I++)
            {
                Planet planet = Game.Instance.planets[PlanetsWithActiveDeployments[I]];
                if (planet.OrbitalCommandStation == null)
                    continue;
                // Planets whose station now belongs to a player below 8 raise no alert.
                if (planet.OrbitalCommandStation.UnitData.PlayerNumber < 8)
                    continue;

                if (planet.OrbitalCommandStation.UnitData.PlayerNumber == 8)
                    firstIsDeploying = true;
                else if (planet.OrbitalCommandStation.UnitData.PlayerNumber == 9)
                    secondIsDeploying = true;
            }

            if (firstIsDeploying)
            {
                FInt p1Max = GetMaxStrategicReserve(Game.Instance.players[8], null);
                AlertList.Add(new IncomingWaveInfo(string.Format(Language.Current.GetValue("FirstAIStrategicReserveDeployment"), ((StoredFirstPlayerStrength * 100 / p1Max).ToDoubleNonSim()).ToString("0")), AlertsWindow.WARP_ME, null));
            }
            if (secondIsDeploying)
            {
                FInt p2Max = GetMaxStrategicReserve(Game.Instance.players[9], null);
                AlertList.Add(new IncomingWaveInfo(string.Format(Language.Current.GetValue("SecondAIStrategicReserveDeployment"), ((StoredSecondPlayerStrength * 100 / p2Max).ToDoubleNonSim()).ToString("0")), AlertsWindow.WARP_ME, null));
            }
        }
    }
    #endregion

    #region Donate From Reinforcements
    //Returns the amount actually used (if it's smaller than AmountOffered then it's because the reserve is full)
    public FInt ProcessDonationFromReinforcements(Player player, FInt AmountOffered, ZenmevelCharacterBuffer LogTarget)
    {
        // Accepts at most the room left under the cap: with a max of 3960, 3900 stored and an
        // offer of 100, it stores 60 and returns 60.
        FInt max = GetMaxStrategicReserve(player, null);
        FInt current = Mat.Zero;
        if (player.Number == 8)
            current = StoredFirstPlayerStrength;
        else if (player.Number == 9)
            current = StoredSecondPlayerStrength;

        FInt missing = max - current;
        // The cap is recomputed on every call, so it can fall below the stored amount; the room
        // then counts as zero and nothing is taken.
        if (missing < 0)
            missing = Mat.Zero;

        FInt donation = AmountOffered;
        if (donation > missing)
            donation = missing;

        // Only slots 8 and 9 hold pools, and the log reports the new balance of whichever one was
        // credited.
        if (donation > 0)
        {
            FInt newBalance = Mat.Zero;
            if (player.Number == 8)
            {
                StoredFirstPlayerStrength += donation;
                newBalance = StoredFirstPlayerStrength;
            }
            else if (player.Number == 9)
            {
                StoredSecondPlayerStrength += donation;
                newBalance = StoredSecondPlayerStrength;
            }

            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine).Add("donated ").Add(donation.ReadableString).Add(" to this player's strategic reserve, SR balance is now ")
                    .Add(newBalance.ReadableString).Add(" (max is ").Add(max.ReadableString).Add(")");
            }
        }
        else
        {
            if (LogTarget != null)
            {
                LogTarget.Add(Environment.NewLine).Add("donated nothing to this player's strategic reserve, because balance (")
                    .Add(current.ReadableString).Add(") is >= max (").Add(max.ReadableString).Add(")");
            }
        }

        // The returned amount is the part of the offer actually taken, which is zero when the pool
        // was already at or above its cap.
        return donation;
    }
    #endregion
}
