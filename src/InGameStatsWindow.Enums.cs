public partial class InGameStatsWindow
{
    /// <summary>
    /// The window's tabs, in button order. Tabs from StatsMilitary on get the second row of tab
    /// buttons; _Max counts them.
    /// </summary>
    public enum StatsWindowTab
    {
        ResourceFlowBreakout,
        GalaxyStats,
        Scores,
        Objectives,
        Chat,
        Reference,
        Journal,
        StatsMilitary,
        StatsEconomy,
        StatsTechnology,
        StatsShipsByPlayer,
        StatsTypesByPlayer,
        _Max
    }

    /// <summary>
    /// How a reference matchup ends for the player's unit type.
    /// </summary>
    public enum ReferenceComparisonResultType
    {
        Win,
        Draw,
        Loss
    }

    /// <summary>
    /// How the reference tab pits a unit type against its opponents; the dropdown lists the values
    /// below _Max in this order.
    /// </summary>
    public enum ReferenceComparisonType
    {
        OneVsOne,
        OneVsCap,
        CapVsOne,
        CapVsCap,
        CostWithFullModifiers,
        DurabilityMultipliedByOffenseWithFullModifiers,
        _Max
    }

    public enum ReferenceMarkFilter
    {
        NoFilter,
        MarkIShips,
        MarkIIShips,
        MarkIIIShips,
        MarkIVShips,
        MarkVShips,
        NoMarkShips,
        _Max
    }

    public enum ReferenceCategoryFilter
    {
        NoFilter,
        NonCombatants,
        NonWarheadCombatants,
        FleetShips,
        Starships,
        Turrets,
        Warheads,
        _Max
    }

    public enum ReferenceScopeFilter
    {
        NoFilter,
        ShipsInMySelection,
        MyShipsOnThisPlanet,
        FriendlyShipsOnThisPlanet,
        HostileShipsOnThisPlanet,
        MyShipsInTheGalaxy,
        FriendlyShipsInTheGalaxy,
        HostileShipsInTheGalaxy,
        ShipsICanBuild,
        ShipsICanBuildOrUnlock,
        _Max
    }

    /// <summary>
    /// The unit statistics the balance export scores.
    /// </summary>
    public enum BalanceCategory
    {
        None,
        CapHealth,
        ArmorRating,
        MoveSpeed,
        CapMetalCost,
        CapEnergyCost,
        AttackRange,
        ArmorPiercing,
        BaseDamage,
        HighestBonus,
        CapDPSVs_Scout,
        CapDPSVs_Light,
        CapDPSVs_Medium,
        CapDPSVs_Heavy,
        CapDPSVs_Artillery,
        CapDPSVs_Neutron,
        CapDPSVs_Swarmer,
        CapDPSVs_UltraLight,
        CapDPSVs_CloseCombat,
        CapDPSVs_CommandGrade,
        CapDPSVs_Refractive,
        CapDPSVs_Composite,
        CapDPSVs_Turret,
        CapDPSVs_UltraHeavy,
        CapDPSVs_Structural,
        CapDPSVs_Polycrystal
    }

    /// <summary>
    /// Sort orders for the line items of the grids; each returns less than, equal to or more than
    /// zero, like Comparison.
    /// </summary>
    private delegate int ResourceFlowBreakoutLineItemComparer( ResourceFlowBreakoutLineItem Left, ResourceFlowBreakoutLineItem Right );
    public delegate int ReferenceCombatMatchupLineItemComparer( ReferenceCombatMatchupLineItem Left, ReferenceCombatMatchupLineItem Right );
    private delegate int StatsMilitaryLineItemComparer( StatsMilitaryLineItem Left, StatsMilitaryLineItem Right );
    private delegate int StatsEconomyLineItemComparer( StatsEconomyLineItem Left, StatsEconomyLineItem Right );
    private delegate int StatsTechnologyLineItemComparer( StatsTechnologyLineItem Left, StatsTechnologyLineItem Right );
    private delegate int StatsShipsByPlayerLineItemComparer( StatsShipsByPlayerLineItem Left, StatsShipsByPlayerLineItem Right );
    private delegate int StatsTypesByPlayerLineItemComparer( StatsTypesByPlayerLineItem Left, StatsTypesByPlayerLineItem Right );
}
