/// <summary>
/// What ForegroundObject.Die does for each cause. A unit killed in play explodes, can be reclaimed,
/// leaves salvage, scores, runs its dying actions and is removed the normal way. A scrapped unit
/// runs its dying actions but gives no score, salvage or reclaim. A unit that is replaced, used up,
/// absorbed or cleaned up leaves quietly: no death effects, marked for removal at once.
/// </summary>
public static class DeathCauseExtensionMethods
{
    /// <summary>
    /// True only for the three scrap causes. GetIsKilled rules these out, so a scrapped unit is
    /// never counted as killed, even though it still runs its dying actions.
    /// </summary>
    private static bool GetIsScrap(DeathCause Cause)
    {
        switch (Cause)
        {
            case DeathCause.ScrapCommand_FromColdStorage:
            case DeathCause.ScrapCommand_NotFromColdStorage:
            case DeathCause.AutoScrapsAfterXSeconds:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Any cause in neither this list nor GetIsScrap counts as killed. A new DeathCause value
    /// therefore gets the full death treatment unless it is added here or to the scrap list.
    /// </summary>
    private static bool GetIsQuiet(DeathCause Cause)
    {
        switch (Cause)
        {
            case DeathCause.CommandStationBeingReplaced_WithoutStall:
            case DeathCause.CommandStationBeingReplaced_WithStall:
            case DeathCause.AIModuleBeingReplaced:
            case DeathCause.AutoupgradedUnit:
            case DeathCause.BrokenGolemMetamorphingIntoNormalVersion:
            case DeathCause.HeroUnitBeingSwitchedOut:
            case DeathCause.ColonyShipBeingConsumedByPlacingSomething:
            case DeathCause.ConstructionModuleDeployed:
            case DeathCause.AutoCreateOutsideConsumesSelf:
            case DeathCause.FullyDeployedCarrierOrBarracks:
            case DeathCause.AbosrbedIntoBarracksCarrierOrStrategicReserveOrCPA:
            case DeathCause.OneShotRaidEnginePostUse:
            case DeathCause.CommandStationBeingGifted:
            case DeathCause.CommandStationRemainsBeingRebuilt:
            case DeathCause.RemainsBeingCleanedUp:
            case DeathCause.ExcessOrOrphanFoldoutBeingRemoved:
            case DeathCause.ResetMetalHarvester:
            case DeathCause.RemoveExcessEnergyReactorsOnLoad:
            case DeathCause.MinorFactionShipAllDressedUpNowhereToGo:
            case DeathCause.CoordinatedShipThatFellTooFarBehind:
            case DeathCause.RemovalEventCleanup_ExplosionOnDeath:
            case DeathCause.RescuedEnclaveInNebulaMission:
            case DeathCause.FallenSpireObjectNoLongerNeeded:
            case DeathCause.ExhaustedSpireArchive:
            case DeathCause.OffroadScenario_RemoveAllOfType_NoExplosionAndDyingActions:
            case DeathCause.PlanetDecolonization:
            case DeathCause.ExportChartInstantShotReflection:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// A cause is killed when it is in neither list. For example, ScrapCommand_FromColdStorage
    /// gives false, and a cause in no list gives true.
    /// </summary>
    private static bool GetIsKilled(DeathCause Cause)
    {
        return !GetIsScrap(Cause) && !GetIsQuiet(Cause);
    }

    /// <summary>
    /// Returns the same answer for every cause; the parameter only lets the call read as an
    /// extension on DeathCause.
    /// </summary>
    public static bool GetShouldCheckForRemoveFromColdStorage(this DeathCause Cause)
    {
        return true;
    }

    public static bool GetExplodeParticles(this DeathCause Cause)
    {
        // RemovalEventCleanup_ExplosionOnDeath is in the quiet list, yet this extra test still
        // gives it the explosion particles.
        return GetIsKilled(Cause) || Cause == DeathCause.RemovalEventCleanup_ExplosionOnDeath;
    }

    public static bool GetChecksReclaim(this DeathCause Cause)
    {
        return GetIsKilled(Cause);
    }

    public static bool GetShouldCauseSalvage(this DeathCause Cause)
    {
        return GetIsKilled(Cause);
    }

    public static bool GetShouldCheckForScore(this DeathCause Cause)
    {
        return GetIsKilled(Cause);
    }

    /// <summary>NotScrapped, the default, leaves the unit's earlier value in place.</summary>
    public static ScrappedType GetScrappedType(this DeathCause Cause)
    {
        // The explicit cases are checked before the general lists. Replaced units and
        // decolonization are both quiet, so without this order they would report
        // DeathEffectsDisabled instead of Replaced or Decolonization.
        switch (Cause)
        {
            case DeathCause.CommandStationBeingReplaced_WithoutStall:
            case DeathCause.CommandStationBeingReplaced_WithStall:
            case DeathCause.AIModuleBeingReplaced:
            case DeathCause.AutoupgradedUnit:
            case DeathCause.BrokenGolemMetamorphingIntoNormalVersion:
            case DeathCause.HeroUnitBeingSwitchedOut:
                return ScrappedType.Replaced;
            case DeathCause.PlanetDecolonization:
                return ScrappedType.Decolonization;
        }
        if (GetIsScrap(Cause))
            return ScrappedType.Scrapped;
        if (GetIsQuiet(Cause))
            return ScrappedType.DeathEffectsDisabled;
        return ScrappedType.NotScrapped;
    }

    public static bool GetShouldCheckForStall(this DeathCause Cause)
    {
        // Every kill checks for a stall, and so does one quiet cause, a command station replaced
        // with stall; its without-stall twin gives false.
        return GetIsKilled(Cause) || Cause == DeathCause.CommandStationBeingReplaced_WithStall;
    }

    public static bool GetShouldZeroHealth(this DeathCause Cause)
    {
        return true;
    }

    public static bool GetSetsToBeRemoved(this DeathCause Cause)
    {
        // Always the opposite of GetSetsToBeRemoved_Directly, so each cause takes exactly one
        // removal path. Quiet causes are marked directly, while scrap and killed causes are marked
        // the normal way.
        return !GetIsQuiet(Cause);
    }

    public static bool GetPermitsRegeneration(this DeathCause Cause)
    {
        return GetIsKilled(Cause);
    }

    public static bool GetSetsToBeRemoved_Directly(this DeathCause Cause)
    {
        return GetIsQuiet(Cause);
    }

    /// <summary>
    /// Only quiet causes return false here, so scrapped units still run their dying actions.
    /// </summary>
    public static bool GetShouldCallDyingActions(this DeathCause Cause)
    {
        return !GetIsQuiet(Cause);
    }

    public static bool GetPermitsDropOnDeath(this DeathCause Cause)
    {
        return GetIsKilled(Cause);
    }

    /// <summary>Only the load-time clean-up removes the unit itself; every other death leaves that to the simulation loop.</summary>
    public static bool GetShouldCallRemoveFGObject(this DeathCause Cause)
    {
        return Cause == DeathCause.RemoveExcessEnergyReactorsOnLoad;
    }
}
