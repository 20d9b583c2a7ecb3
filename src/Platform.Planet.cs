/*
 * Keeps a planet's per-planet unit lists and cached values in check, answers questions about its
 * wormholes, links and standing with the AI, routes salvage from dying units, and rebuilds a nomad
 * planet's links. Trimming shrinks the lists during play. Full teardown empties and nulls them.
 * After teardown, the query methods here can no longer run, because they index FgWormholes,
 * LinkedPlanets, FgCapturablesGood and similar lists without null checks. The wait-point code
 * shares a cache keyed by target planet number, and the nomad relinking code writes a scratch
 * distance onto every candidate planet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using Lidgren.Network;

public partial class Planet
{
    /// <summary>
    /// Walks every list this planet owns and hands each one to Configuration.SafelyTrim with the
    /// caller's aggressiveness flag. It then recurses into the per-team and per-player rollups so
    /// their own lists get the same treatment.
    /// </summary>
    public void TrimHeapUsageDuringPlay(bool TrimAggressively)
    {
        // A game setting can switch off all mid-game trimming, and in that case nothing below
        // runs.
        if (Game.Instance.GameSettings.SuppressMidgameMemoryTrimming)
            return;
        // AllUnitLists is an array of lists, and it may already have been nulled by
        // ClearAllReferencesToTheHeap, so it is checked before being walked.
        if (this.AllUnitLists != null)
        {
            for (int i = 0; i < this.AllUnitLists.Length; i++)
            {
                Configuration.SafelyTrim<ForegroundObject>(this.AllUnitLists[i], TrimAggressively);
            }
        }
        Configuration.SafelyTrim<ForegroundObject>(this.CommandPosts, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAIBarracks, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAICommandShieldingGuardPosts, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAIWormholes, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAlarms, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgNonWormholeNonSpecialForcesGuardPosts, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgCapturablesBad, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgCapturablesGood, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgColdStorageDangerousUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgColdStorageExtendedMobileMilitary, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgColdStorageUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgOtherResources, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgDevourers, TrimAggressively);
        // A few of these lists hold OtherObject rather than ForegroundObject, so each call names
        // its element type explicitly.
        Configuration.SafelyTrim<OtherObject>(this.FgEnergyCapsules, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgEnergyProducers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgEnergyCollectors, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgMatterConverters, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgEventFlareCreators, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgFoldouts, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgGravityDrills, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgHarvesters, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgMetalHarvesters, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgMetalProducers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgMiningGolems, TrimAggressively);
        Configuration.SafelyTrim<OtherObject>(this.FgOther, TrimAggressively);
        Configuration.SafelyTrim<OtherObject>(this.FgOtherMoving, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgPlanetaryCloakers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgPlayerUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgRebellingColonies, TrimAggressively);
        Configuration.SafelyTrim<OtherObject>(this.FgResources, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgTraders, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgWarpGates, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgWarpGatesReinforce, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgWarpGatesWave, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgWarpJammers, TrimAggressively);
        Configuration.SafelyTrim<OtherObject>(this.FgWormholes, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgExperienceGainingUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgPerPlanetShipCapUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgBugsForBugsprayPurposesUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAITachyonJammers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAITractorJammers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAIGravityJammers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAIForcefieldJammers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgAISupplyJammers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgShowdownDevices, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgDesignBackupServers, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgCanBeSabotagedUnits, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgNomadBeacons, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgWarpRelays, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgExodianBlades, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObject>(this.FgSpireHubs, TrimAggressively);
        Configuration.SafelyTrim<Flare>(this.Flares, TrimAggressively);
        Configuration.SafelyTrim<InboundWave>(this.InboundWaves, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObjectAnimatorDisplay>(this.IntelSummaryBottomList, TrimAggressively);
        Configuration.SafelyTrim<ForegroundObjectAnimatorDisplay>(this.IntelSummaryTopList, TrimAggressively);
        // Besides unit lists, the link ids, linked planets, summary text lines and alert text
        // lists are trimmed too.
        Configuration.SafelyTrim<int>(this.LinkedPlanetIds, TrimAggressively);
        Configuration.SafelyTrim<Planet>(this.LinkedPlanets, TrimAggressively);
        Configuration.SafelyTrim<TextLine>(this.planetSummary, TrimAggressively);
        Configuration.SafelyTrim<string>(this.ClickablePresenceAlertLocaValues, TrimAggressively);
        Configuration.SafelyTrim<string>(this.NonClickablePresenceAlertLocaValues, TrimAggressively);
        // Rollup slots can be null individually, so each one is checked before recursing.
        if (this.TeamUnits != null)
        {
            for (int j = 0; j < this.TeamUnits.Length; j++)
            {
                if (this.TeamUnits[j] != null)
                    this.TeamUnits[j].TrimHeapUsageDuringPlay(TrimAggressively);
            }
        }
        if (this.PlayerUnits != null)
        {
            for (int k = 0; k < this.PlayerUnits.Length; k++)
            {
                if (this.PlayerUnits[k] != null)
                    this.PlayerUnits[k].TrimHeapUsageDuringPlay(TrimAggressively);
            }
        }
    }
    
    /// <summary>
    /// Teardown: for each list, the contents go through Configuration.SafelyClear before the field
    /// is nulled, and nested rollups are cleared before their slots are dropped. Apart from the
    /// fields noted below that keep their objects, this planet cannot be used for the queries in
    /// this class afterwards.
    /// </summary>
    public void ClearAllReferencesToTheHeap()
    {
        if (this.AllUnitLists != null)
        {
            for (int i = 0; i < this.AllUnitLists.Length; i++)
            {
                Configuration.SafelyClear<ForegroundObject>(this.AllUnitLists[i]);
                // Each inner list slot is nulled as well as the outer array, so nothing held
                // elsewhere through the array still reaches the lists.
                this.AllUnitLists[i] = null;
            }
        }
        this.AllUnitLists = null;
        Configuration.SafelyClear<ForegroundObject>(this.CommandPosts);
        this.CommandPosts = null;
        this.DisplayOnly_AlternateGalaxyLayoutLocationCenters = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAIBarracks);
        this.FgAIBarracks = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAICommandShieldingGuardPosts);
        this.FgAICommandShieldingGuardPosts = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAIWormholes);
        this.FgAIWormholes = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAlarms);
        this.FgAlarms = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgNonWormholeNonSpecialForcesGuardPosts);
        this.FgNonWormholeNonSpecialForcesGuardPosts = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgCapturablesBad);
        this.FgCapturablesBad = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgCapturablesGood);
        this.FgCapturablesGood = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgColdStorageDangerousUnits);
        this.FgColdStorageDangerousUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgColdStorageExtendedMobileMilitary);
        this.FgColdStorageExtendedMobileMilitary = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgColdStorageUnits);
        this.FgColdStorageUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgOtherResources);
        this.FgOtherResources = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgDevourers);
        this.FgDevourers = null;
        Configuration.SafelyClear<OtherObject>(this.FgEnergyCapsules);
        this.FgEnergyCapsules = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgEnergyProducers);
        this.FgEnergyProducers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgEnergyCollectors);
        this.FgEnergyCollectors = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgMatterConverters);
        this.FgMatterConverters = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgEventFlareCreators);
        this.FgEventFlareCreators = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgFoldouts);
        this.FgFoldouts = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgGravityDrills);
        this.FgGravityDrills = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgHarvesters);
        this.FgHarvesters = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgMetalHarvesters);
        this.FgMetalHarvesters = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgMetalProducers);
        this.FgMetalProducers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgMiningGolems);
        this.FgMiningGolems = null;
        Configuration.SafelyClear<OtherObject>(this.FgOther);
        this.FgOther = null;
        Configuration.SafelyClear<OtherObject>(this.FgOtherMoving);
        this.FgOtherMoving = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgPlanetaryCloakers);
        this.FgPlanetaryCloakers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgPlayerUnits);
        this.FgPlayerUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgRebellingColonies);
        this.FgRebellingColonies = null;
        Configuration.SafelyClear<OtherObject>(this.FgResources);
        this.FgResources = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgTraders);
        this.FgTraders = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgWarpGates);
        this.FgWarpGates = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgWarpGatesReinforce);
        this.FgWarpGatesReinforce = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgWarpGatesWave);
        this.FgWarpGatesWave = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgWarpJammers);
        this.FgWarpJammers = null;
        Configuration.SafelyClear<OtherObject>(this.FgWormholes);
        this.FgWormholes = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgExperienceGainingUnits);
        this.FgExperienceGainingUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgPerPlanetShipCapUnits);
        this.FgPerPlanetShipCapUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgBugsForBugsprayPurposesUnits);
        this.FgBugsForBugsprayPurposesUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAITachyonJammers);
        this.FgAITachyonJammers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAITractorJammers);
        this.FgAITractorJammers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAIGravityJammers);
        this.FgAIGravityJammers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAIForcefieldJammers);
        this.FgAIForcefieldJammers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgAISupplyJammers);
        this.FgAISupplyJammers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgShowdownDevices);
        this.FgShowdownDevices = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgDesignBackupServers);
        this.FgDesignBackupServers = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgCanBeSabotagedUnits);
        this.FgCanBeSabotagedUnits = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgNomadBeacons);
        this.FgNomadBeacons = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgWarpRelays);
        this.FgWarpRelays = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgExodianBlades);
        this.FgExodianBlades = null;
        Configuration.SafelyClear<ForegroundObject>(this.FgSpireHubs);
        this.FgSpireHubs = null;
        this.firedOnCounter = null;
        Configuration.SafelyClear<Flare>(this.Flares);
        this.Flares = null;
        // This array is cleared in place through the matching SafelyClearArray overload, and the
        // field keeps the array object.
        this.SafelyClearArray(this.GameSecondOfLastViolentUnitDeathByControllingPlayer);
        this.Image = null;
        Configuration.SafelyClear<InboundWave>(this.InboundWaves);
        this.InboundWaves = null;
        // The two intel-summary dictionaries are emptied before their paired display lists, and
        // both are then nulled.
        this.SafelyClearDictionary(this.IntelSummaryBottomIndex);
        this.IntelSummaryBottomIndex = null;
        Configuration.SafelyClear<ForegroundObjectAnimatorDisplay>(this.IntelSummaryBottomList);
        this.IntelSummaryBottomList = null;
        this.SafelyClearDictionary(this.IntelSummaryTopIndex);
        this.IntelSummaryTopIndex = null;
        Configuration.SafelyClear<ForegroundObjectAnimatorDisplay>(this.IntelSummaryTopList);
        this.IntelSummaryTopList = null;
        this.SafelyClearArray(this.LastKnownControllingPlayers);
        this.LastKnownControllingPlayers = null;
        Configuration.SafelyClear<int>(this.LinkedPlanetIds);
        this.LinkedPlanetIds = null;
        // LinkedPlanets is emptied but the field still holds the list object, unlike
        // LinkedPlanetIds just above.
        Configuration.SafelyClear<Planet>(this.LinkedPlanets);
        this.name = null;
        this.Notes = null;
        this.OrbitalCommandStation = null;
        this.SafelyClearArray(this.PlanetPriorities);
        this.PlanetPriorities = null;
        this.SafelyClearArray(this.PlanetPriorityLastSetBy);
        this.PlanetPriorityLastSetBy = null;
        Configuration.SafelyClear<TextLine>(this.planetSummary);
        this.planetSummary = null;
        this.SafelyClearArray(this.playerIncomingWaveCount);
        this.playerIncomingWaveCount = null;
        Configuration.SafelyClear<string>(this.ClickablePresenceAlertLocaValues);
        this.ClickablePresenceAlertLocaValues = null;
        Configuration.SafelyClear<string>(this.NonClickablePresenceAlertLocaValues);
        this.NonClickablePresenceAlertLocaValues = null;
        this.StartingBonusShipTypeBorderImage = null;
        this.StartingBonusShipTypeImage = null;
        // Rollup arrays have each element torn down and nulled by SafelyClearArray before the
        // array field itself is dropped.
        this.SafelyClearArray(this.TeamUnits);
        this.TeamUnits = null;
        this.SafelyClearArray(this.PlayerUnits);
        this.PlayerUnits = null;
        // This cache is cleared without a null check, so the field must still be set when teardown
        // runs. It is also left in place rather than nulled.
        this.tempComputed_GetNonCommandStationWaitPoint.Clear();
    }

    /// <summary>
    /// For each non-null rollup, ClearAllReferencesToTheHeap is called and the slot is set to null.
    /// The array keeps its length, and a null array is ignored.
    /// </summary>
    private void SafelyClearArray(PlanetUnitRollup[] Array)
    {
        if (Array != null)
        {
            for (int i = 0; i < Array.Length; i++)
            {
                PlanetUnitRollup unitRollup = Array[i];
                if (unitRollup != null)
                {
                    unitRollup.ClearAllReferencesToTheHeap();
                    Array[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// This overload does the same thing as the one above, but for human rollups.
    /// </summary>
    private void SafelyClearArray(PlanetUnitHumanRollup[] Array)
    {
        if (Array != null)
        {
            for (int i = 0; i < Array.Length; i++)
            {
                PlanetUnitHumanRollup unitRollup = Array[i];
                if (unitRollup != null)
                {
                    unitRollup.ClearAllReferencesToTheHeap();
                    Array[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Nulls every value before clearing the dictionary, so no entry still points at a display
    /// object while Clear runs.
    /// </summary>
    private void SafelyClearDictionary(Dictionary<ForegroundObjectAnimator, ForegroundObjectAnimatorDisplay> Dictionary)
    {
        if (Dictionary != null)
        {
            // The keys are copied into an array first, because assigning through the indexer while
            // enumerating Keys directly would invalidate that enumeration.
            ForegroundObjectAnimator[] array = new ForegroundObjectAnimator[Dictionary.Keys.Count];
            Dictionary.Keys.CopyTo(array, 0);
            for (int i = 0; i < array.Length; i++)
            {
                ForegroundObjectAnimator key = array[i];
                Dictionary[key] = null;
            }
            Dictionary.Clear();
        }
    }

    /// <summary>
    /// Zeroes an int array in place. Its length is unchanged, and a null array is skipped.
    /// </summary>
    private void SafelyClearArray(int[] Array)
    {
        if (Array != null)
        {
            for (int i = 0; i < Array.Length; i++)
            {
                Array[i] = 0;
            }
        }
    }

    /// <summary>
    /// Linear search of this planet's wormholes for the first one whose endpoint is TargetPlanet.
    /// Returns null when no wormhole leads there.
    /// </summary>
    public OtherObject GetWormholeToPlanet(Planet TargetPlanet)
    {
        for (int i = 0; i < this.FgWormholes.Count; i++)
        {
            OtherObject otherObject = this.FgWormholes[i];
            if (otherObject.MobileData.WormholeData.WormholeEndpoint == TargetPlanet)
                return otherObject;
        }
        return null;
    }

    /// <summary>
    /// Counts wormholes whose endpoint planet is not offroad. For example, with three wormholes of
    /// which one leads offroad, the result is 2.
    /// </summary>
    public int GetNonOffroadWormholeCount()
    {
        int nonOffroadCount = 0;
        for (int i = 0; i < this.FgWormholes.Count; i++)
        {
            OtherObject otherObject = this.FgWormholes[i];
            if (otherObject.MobileData.WormholeData.WormholeEndpoint.IsOffroad)
                continue;
            nonOffroadCount++;
        }
        return nonOffroadCount;
    }

    /// <summary>
    /// True as soon as one linked planet, skipping obstacles and offroad planets, was originally a
    /// home planet and is controlled by a player slot below 8.
    /// </summary>
    public bool GetHasAdjacentHumanHomeworld()
    {
        for (int i = 0; i < this.LinkedPlanets.Count; i++)
        {
            Planet planet = this.LinkedPlanets[i];
            if (planet.IsObstacle || planet.IsOffroad)
                continue;
            if (planet.WasOriginallyHomePlanet && planet.ControllingPlayer < 8)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Breadth-first search over LinkedPlanets, starting from this planet's direct links. A planet
    /// counts as connected to itself.
    /// </summary>
    public bool MapGenOnly_GetIsConnectedByAnyLinksTo(Planet Other)
    {
        if (this == Other)
            return true;
        List<Planet> toProcess = new List<Planet>();
        toProcess.AddRange(this.LinkedPlanets);
        List<Planet> processed = new List<Planet>();
        // Seeding processed with this planet keeps the search from re-queuing the start when a
        // neighbour links back to it.
        processed.Add(this);
        for (int i = 0; i < toProcess.Count; i++)
        {
            Planet planet = toProcess[i];
            if (planet == Other)
                return true;
            processed.Add(planet);
            for (int j = 0; j < planet.LinkedPlanets.Count; j++)
            {
                Planet item = planet.LinkedPlanets[j];
                // Both lists are searched linearly for every neighbour, so the cost grows roughly
                // with the square of the number of reachable planets.
                if (toProcess.Contains(item) || processed.Contains(item))
                    continue;
                toProcess.Add(item);
            }
        }
        return false;
    }

    /// <summary>
    /// Widens GetIsAtLeastMildlyImportantToTheAI. It also returns true when a good capturable on
    /// the planet has one of the listed fabricator or core turret controller ship types.
    /// </summary>
    public bool GetIsAtLeastSlightlyImportantToTheAI()
    {
        if (this.GetIsAtLeastMildlyImportantToTheAI())
            return true;
        for (int i = 0; i < this.FgCapturablesGood.Count; i++)
        {
            ForegroundObject foregroundObject = this.FgCapturablesGood[i];
            // Here the test is on ShipType, whereas the mildly-important check tests the unit's
            // Type.
            switch (foregroundObject.UnitData.Immutable.ShipType)
            {
                case ShipType.FabricatorCore:
                case ShipType.FabricatorExperimental:
                case ShipType.FabricatorExperimentalStarship:
                case ShipType.CoreTurretController:
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks in order: the session core shield flag, original homeworld status, core AI planet
    /// status, good capturables of four listed types, and finally any broken golem owned by slot 8
    /// or 9 whose current planet is this one.
    /// </summary>
    public bool GetIsAtLeastMildlyImportantToTheAI()
    {
        if (this.HasEverHadCoreShieldGeneratorDuringThisSession)
            return true;
        if (this.WasOriginallyHomePlanet)
            return true;
        if (this.IsCoreAIPlanet)
            return true;
        for (int i = 0; i < this.FgCapturablesGood.Count; i++)
        {
            ForegroundObject foregroundObject = this.FgCapturablesGood[i];
            switch (foregroundObject.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.AdvancedResearchStation:
                case ForegroundObjectType.AdvancedFactory:
                case ForegroundObjectType.AISuperTerminal:
                case ForegroundObjectType.AdvancedStarshipConstructor:
                    return true;
            }
        }
        // Only player slots 8 and 9 are searched, and the loop bound is inclusive.
        for (int i = 8; i <= 9; i++)
        {
            Player player = Game.Instance.players[i];
            for (int j = 0; j < player.BrokenGolems.Count; j++)
            {
                ForegroundObject foregroundObject = player.BrokenGolems[j];
                if (foregroundObject.CurrentPlanet != this)
                    continue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Narrowest of the three importance checks. Only homeworld origin, core AI status or a super
    /// terminal among the good capturables qualify.
    /// </summary>
    public bool GetIsAtVeryImportantToTheAI()
    {
        if (this.WasOriginallyHomePlanet)
            return true;
        if (this.IsCoreAIPlanet)
            return true;
        for (int i = 0; i < this.FgCapturablesGood.Count; i++)
        {
            ForegroundObject foregroundObject = this.FgCapturablesGood[i];
            if (foregroundObject.UnitData.Immutable.Type == ForegroundObjectType.AISuperTerminal)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only a non-simulating game host queues the update. The command carries this planet's number,
    /// its controlling player, and whether PlayerHomePlanet is set (0 or more).
    /// </summary>
    private void UpdateAIThreadOnThisPlanet()
    {
        if (!Game.Instance.IsGameHostNonSim)
            return;
        AILoop.Instance.QueueAICommand(AICommand.Create(AICommandType.PlanetUpdate,
                     this.PlanetNumber, ControllingPlayer, PlayerHomePlanet >= 0));
    }

    /// <summary>
    /// Returns where units headed for TargetWormhole should wait. The result is computed once per
    /// target planet and then served from tempComputed_GetNonCommandStationWaitPoint.
    /// </summary>
    public ZenmevelPoint GetStandardWaitPoint(OtherObject TargetWormhole)
    {
        if (TargetWormhole == null)
            return ZenmevelPoint.Create(1000, 1000); //this is actually invalid, but that's fine in this case
        else if (Game.Instance.Options.AIMods[9])
            return TargetWormhole.LocationCenter;
        else {
            Planet targetPlanet = TargetWormhole.MobileData.WormholeData.WormholeEndpoint;
            ZenmevelPoint pointToUse = this.tempComputed_GetNonCommandStationWaitPoint.GetItemForKey(targetPlanet.PlanetNumber);
            // An unset cache entry reads as 0,0, so that value doubles as the not-yet-computed
            // marker.
            if (pointToUse.X == 0 && pointToUse.Y == 0) { //ignores 0,0 entirely on purpose, as it will never return that, and it makes the init trivial
                // The generator is seeded from the map's seed and advanced once per unit of this
                // planet's number before being handed on. Planet 3, for example, discards three
                // values first.
                MersenneTwister rand = new MersenneTwister(Game.Instance.MapRandomSeed);
                for (int i = 0; i < this.PlanetNumber; i++)
                    rand.Next();
                pointToUse = GetPointNearTargetAwayFromWormholes(TargetWormhole.LocationCenter, 20000, rand);
                if (pointToUse.X == 0 && pointToUse.Y == 0)
                    pointToUse = TargetWormhole.LocationCenter; //this could happen in e.g. a galaxy with one planet
                // Stored under the destination planet's number, so later calls for any wormhole to
                // that same planet reuse this point.
                tempComputed_GetNonCommandStationWaitPoint.SetItemForKey(targetPlanet.PlanetNumber, pointToUse);
            }
            return pointToUse;
        }
    }

    /// <summary>
    /// Samples points on a circle of radius Distance around the wormhole, stepping the angle by
    /// DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS degrees from 0 up to but not including 360. It
    /// keeps the sample whose nearest wormhole on this planet is farthest away.
    /// </summary>
    private ZenmevelPoint GetPointNearTargetAwayFromWormholes(ZenmevelPoint TargetWormholePoint, int Distance, MersenneTwister randomToUse)
    {
        List<OtherObject> wormholes = this.FgWormholes;

        ZenmevelPoint highestDistance = ZenmevelPoint.ZeroZeroInstance;
        int distanceToWormhole = -1;
        for (int rot = 0; rot < 360; rot += DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS)
        {
            ZenmevelPoint newPoint = Mat.GetPointFromCircleCenter(TargetWormholePoint, (FInt)Distance, (FInt)rot);
            // The large starting value means that on a planet with no wormholes, every sample
            // scores the same. The strict comparison below then keeps the sample at angle 0.
            int lowestDist = 9000000;
            foreach (OtherObject wormhole in wormholes)
                lowestDist = Math.Min(lowestDist, Mat.ApproxDistanceBetweenPointsFast(newPoint, wormhole.LocationCenter, -1));
            // Ties keep the earlier angle, because only a strictly larger nearest-wormhole
            // distance replaces the current best.
            if (distanceToWormhole == -1 || lowestDist > distanceToWormhole)
            {
                highestDistance = newPoint;
                distanceToWormhole = lowestDist;
            }
        }
        if (distanceToWormhole == -1)
            return TargetWormholePoint; //this is the fallback
        else
            return highestDistance;
    }

    /// <summary>
    /// Counts this planet's per-planet-capped units that match both the given Type and the given
    /// player number. No check is made on whether that player is human.
    /// </summary>
    public int GetNumberOfHumanPerPlanetCapUnitsOfThisTypeAndPlayer(ForegroundObjectType Type, int Player)
    {
        int value = 0;
        for (int i = 0; i < this.FgPerPlanetShipCapUnits.Count; i++)
        {
            ForegroundObject otherObject = this.FgPerPlanetShipCapUnits[i];
            if (otherObject.UnitData.Immutable.Type != Type)
                continue;
            if (otherObject.UnitData.PlayerNumber != Player)
                continue;
            value++;
        }
        return value;
    }

    /// <summary>
    /// True when slot 8 or 9 owns a fabricator on this planet whose type is not listed in
    /// HackingLogic.Instance.HackedConstructorTypes.
    /// </summary>
    public bool GetHasAIControlledFabricator()
    {
        for (int i = 8; i <= 9; i++)
        {
            Player player = Game.Instance.players[i];
            for (int j = 0; j < player.Fabricators.Count; j++)
            {
                ForegroundObject foregroundObject = player.Fabricators[j];
                if (foregroundObject.CurrentPlanet != this)
                    continue;
                if (HackingLogic.Instance.HackedConstructorTypes.Contains(foregroundObject.UnitData.Immutable.Type))
                    continue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the same slot 8 and 9 test to advanced factories and then to advanced starship
    /// constructors. The first unhacked match on this planet returns true.
    /// </summary>
    public bool GetHasAIControlledAdvancedConstructor()
    {
        for (int i = 8; i <= 9; i++)
        {
            Player player = Game.Instance.players[i];
            for (int j = 0; j < player.AdvancedFactories.Count; j++)
            {
                ForegroundObject foregroundObject = player.AdvancedFactories[j];
                if (foregroundObject.CurrentPlanet != this)
                    continue;
                if (HackingLogic.Instance.HackedConstructorTypes.Contains(foregroundObject.UnitData.Immutable.Type))
                    continue;
                return true;
            }
            for (int j = 0; j < player.AdvancedStarshipConstructors.Count; j++)
            {
                ForegroundObject foregroundObject = player.AdvancedStarshipConstructors[j];
                if (foregroundObject.CurrentPlanet != this)
                    continue;
                if (HackingLogic.Instance.HackedConstructorTypes.Contains(foregroundObject.UnitData.Immutable.Type))
                    continue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A dying unit with positive salvage value either feeds an AI player's AISalvage pool or adds
    /// to this planet's AvailableSalvage. Units with zero or negative salvage value do nothing.
    /// </summary>
    public void CheckForAddingSalvageOnDeath(ForegroundUnitType DataOnUnitDoingTheDying, ForegroundObject Killer)
    {
        FInt SalvageBasedOnUnit = DataOnUnitDoingTheDying.SalvageValue;
        if (SalvageBasedOnUnit > 0)
        {
            // A kill counts as a reprocessor kill only when the killer is a reprocessor, owned by
            // an AI-type player, and not acting as a minor faction.
            bool IgnoreStationAndUseReprocessor = Killer != null && Killer.UnitData.Immutable.IsReprocessor && Killer.UnitData.Player.Type == PlayerType.AI && Killer.ActionStatus != ActionStatus.MinorFaction;
            // The AI branch is taken on a reprocessor kill, when there is no orbital command
            // station, or when the station's owner is an AI-type player. Otherwise the whole
            // salvage value goes to the planet. In the second clause the station is known to be
            // non-null, because otherwise the first clause would already be true.
            if (!(!IgnoreStationAndUseReprocessor && this.OrbitalCommandStation != null)
                || this.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
            {
                Player humanForSalvageIncome = Game.Instance.players[8];
                Player aiForSalvageIncome = Game.Instance.players[9];
                Player playerToConsult;
                // The order matters: a tutorial always consults slot 8, a stationless planet picks
                // between slots 8 and 9, a reprocessor kill uses the killer's owner, and otherwise
                // the station's owner is used.
                if (Game.Instance.CurrentTutorial != null)
                    playerToConsult = humanForSalvageIncome;
                else if (this.OrbitalCommandStation == null)
                {
                    // Whichever of the two slots most recently had its salvage rise from zero is
                    // passed over. If slot 8 last rose at second 500 and slot 9 at second 300,
                    // slot 9 is consulted.
                    if (humanForSalvageIncome.GameSecondOfLastTimeAISalvageIncreasedFromZero > aiForSalvageIncome.GameSecondOfLastTimeAISalvageIncreasedFromZero)
                        playerToConsult = aiForSalvageIncome;
                    else
                        playerToConsult = humanForSalvageIncome;
                }
                else if (IgnoreStationAndUseReprocessor)
                    playerToConsult = Killer.UnitData.Player;
                else
                    playerToConsult = this.OrbitalCommandStation.UnitData.Player;
                FInt diffBonus;
                // The difficulty scale is piecewise. Each band starts from a base value and adds a
                // per-step slope times how far the difficulty is above the band's floor. At or
                // above DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS the multiplier is the full
                // Mat.One.
                if (playerToConsult.AIDifficulty >= DisplayOnly_MAX_ALTERNATE_GALAXY_LAYOUTS)
                    diffBonus = Mat.One;
                else if (playerToConsult.AIDifficulty >= 9)
                    diffBonus = FInt.FromParts(0, 700) + FInt.FromParts(0, 300) * (playerToConsult.AIDifficulty - 9);
                else if (playerToConsult.AIDifficulty >= 8)
                    diffBonus = FInt.FromParts(0, 500) + FInt.FromParts(0, 200) * (playerToConsult.AIDifficulty - 8);
                else if (playerToConsult.AIDifficulty >= 7)
                    diffBonus = FInt.FromParts(0, 350) + FInt.FromParts(0, 150) * (playerToConsult.AIDifficulty - 7);
                else
                    diffBonus = FInt.FromParts(0, 50) * playerToConsult.AIDifficulty;

                FInt gameSecBonus;
                // Salvage ramps up linearly over the first 7200 game seconds. At second 3600 the
                // factor is 3600/7200, which is one half, and from 7200 on it is 1.
                if (Game.Instance.GameSecond >= 7200)
                    gameSecBonus = Mat.One;
                else if (Game.Instance.GameSecond <= 0)
                    gameSecBonus = Mat.Zero;
                else
                    gameSecBonus = (FInt) Game.Instance.GameSecond / (FInt) 7200;

                // Example: a salvage value of 10, a difficulty factor of 1, a time factor of 0.5
                // and a type multiplier of 1 give 10 × 1 × 0.5 × 1 × 4 = 20, truncated to an int.
                int distrib = (SalvageBasedOnUnit
                    * diffBonus
                    * gameSecBonus
                    * playerToConsult.AITypeData.SalvageMultiplier
                    * 4).IntValue;

                // During a tutorial no salvage is credited to anyone, and a truncated result of
                // zero adds nothing.
                if (distrib > 0 && Game.Instance.CurrentTutorial == null)
                {
                    // The rise-from-zero timestamp is recorded before the increase, and only when
                    // the pool was empty or negative. That timestamp is what drives the slot
                    // choice above.
                    if (playerToConsult.AISalvage <= 0)
                        playerToConsult.GameSecondOfLastTimeAISalvageIncreasedFromZero = Game.Instance.GameSecond;
                    playerToConsult.AISalvage += distrib;

                    // For AI types that send mimic reprisals, each salvaged unit type that can
                    // both attack and move is tallied per type.
                    if (playerToConsult.AITypeData.SendsMimicReprisals)
                    {
                        if (DataOnUnitDoingTheDying.AttackPower > 0
                            && DataOnUnitDoingTheDying.MoveSpeed > 0)
                        {
                            playerToConsult.MimeSalvagedTypes[DataOnUnitDoingTheDying.Immutable.Type]++;
                        }
                    }
                }
            }
            else {
                // Without an AI recipient, salvage builds up on the planet as a truncated int.
                this.AvailableSalvage += SalvageBasedOnUnit.IntValue;
            }
        }
    }

    /// <summary>
    /// Changing the bonus type nulls both cached images so that neither still refers to the
    /// previous type.
    /// </summary>
    public void SetStartingBonusShipType(ShipType NewBonusType)
    {
        this.StartingBonusShipType = NewBonusType;
        this.StartingBonusShipTypeImage = null;
        this.StartingBonusShipTypeBorderImage = null;
    }

    /// <summary>
    /// The original AI tech level is raised to at least 1. Core AI planets, and original homeworlds
    /// held by slot 8 or above, are forced to 4. AI types with high tech levels get one more, up to 4.
    /// </summary>
    public int GetReinforcementTechLevel(Player player)
    {
        // Example: an original tech level of 0 is lifted to 1. If the AI type gets high tech
        // levels, it becomes 2.
        int aiTechLevel = this.AIOriginalTechLevel;
        if (aiTechLevel < 1)
            aiTechLevel = 1;

        // The forced value of 4 is already the ceiling, so the bump step below leaves it
        // unchanged.
        if (this.IsCoreAIPlanet
            || (this.WasOriginallyHomePlanet && this.ControllingPlayer >= 8))
        {
            //core or human homeworld that is AI controlled; instant max tech for this target
            aiTechLevel = 4;
            // Logging only appends to the shared main-thread buffer, and only when reinforcement
            // logging is enabled. The returned value does not depend on it.
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since FromPlanet is core or homeworld, AITechLevel = ")
                    .Add(aiTechLevel.ToString())
                    .Add(Environment.NewLine);
            }
        }
        // The bump adds at most one level and never goes past 4. For example, 3 becomes 4, while 4
        // stays 4.
        if (player.AITypeData.GetsHighTechLevels && aiTechLevel < 4)
        {
            //bump it even higher
            aiTechLevel++;
            if (Game.Instance.GameSettings.EnableReinforcementLogging)
            {
                Player.tempBuffer_ReinforcementsLoggingMainThread.Add("since player's AITypeData has the GetsHighTechLevels flag, AITechLevel = ")
                    .Add(aiTechLevel.ToString())
                    .Add(Environment.NewLine);
            }
        }
        return aiTechLevel;
    }

    /// <summary>
    /// Relinks this planet to its nearest ordinary planets, which are those that are not obstacles,
    /// offroad, nomads or removed from the game. Returns false only when, outside map generation,
    /// the chosen set already matches the current links.
    /// </summary>
    public bool DoNomadRelinkingLogic(bool IsDuringMapGen)
    {
        List<Planet> nearbyNomadCandidates = new List<Planet>();
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            Planet p = Game.Instance.planets[i];
            if (p == this)
                continue;
            if (!(!p.IsObstacle && !p.IsOffroad && !p.IsNomad) || p.IsRemovedFromGame)
                continue;
            nearbyNomadCandidates.Add(p);
            // The distance is written onto each candidate planet's shared
            // WorkingDistanceFromTargetPlanet field, which the sort below reads.
            p.WorkingDistanceFromTargetPlanet = Mat.ApproxDistanceBetweenPointsFast(this.GalaxyLocationOriginalCenter, p.GalaxyLocationOriginalCenter);
        }
        //sort the candidates

        nearbyNomadCandidates.Sort(delegate (Planet Left, Planet Right)
        {
            // Sorts in ascending order, so the nearest candidate ends up at index 0.
            return Left.WorkingDistanceFromTargetPlanet.CompareTo(Right.WorkingDistanceFromTargetPlanet);
        });

        List<Planet> tempBuffer = new List<Planet>();
        // At most three planets are taken, and the nearest is always taken whatever its distance.
        // Example: distances 150, 180 and 260 give two links, while 300 and 310 give one link to
        // the planet at 300.
        while (tempBuffer.Count < 3 && nearbyNomadCandidates.Count > 0)
        {
            if (tempBuffer.Count > 0 && nearbyNomadCandidates[0].WorkingDistanceFromTargetPlanet > 200)
            {
                break;
            }
            tempBuffer.Add(nearbyNomadCandidates[0]);
            nearbyNomadCandidates.RemoveAt(0);
        }

        //check if it's even the same thing to save on logic to not unnecessarily call this.UnlinkFromWormholeGrid();
        if (!IsDuringMapGen)
        {
            bool isDifferent = false;
            // The comparison goes position by position, so the same planets in a different order
            // count as a change and cause a relink.
            if (LinkedPlanets.Count != tempBuffer.Count)
                isDifferent = true;
            else
            {
                for (int p = 0; p < LinkedPlanets.Count; p++)
                {
                    if (LinkedPlanets[p] == null)
                    {
                        isDifferent = true;
                        break;
                    }
                    if (tempBuffer[p] == null)
                    {
                        isDifferent = true;
                        break;
                    }
                    if (LinkedPlanets[p].PlanetNumber != tempBuffer[p].PlanetNumber)
                    {
                        isDifferent = true;
                        break;
                    }
                }
            }
            if (!isDifferent) //don't do any relinking if this is the same as what's already there
                return false;

            // Existing links are removed only outside map generation. During map generation, the
            // new links are added onto whatever is already there.
            this.UnlinkFromWormholeGrid();
        }
        for (int i = 0; i < tempBuffer.Count; i++)
        {
            Planet tempPlanet = tempBuffer[i];
            // Links are added nearest first, in the sorted order.
            this.AddLinkedPlanet(tempPlanet);
        }

        //we restore it all
        if (!IsDuringMapGen)
        {
            // After a live relink, wormholes are respawned, any orders involving the related
            // wormholes are cancelled, and the nomad-planet logic is flagged so it updates the AI
            // thread on the new wormhole grid.
            this.SpawnNecessaryWormholes(true);
            this.CancelAllRelatedWormholeOrders();
            MinorFactionLogic_NomadPlanets.Instance.NeedToUpdateAIThreadOnWormholeGrid = true;
        }
        return true;
    }
}
