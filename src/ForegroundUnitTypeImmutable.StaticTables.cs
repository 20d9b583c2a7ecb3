public partial class ForegroundUnitTypeImmutable
{
    public static int RebalanceFactor_GravityDilutionFactor = 4;

    private static FInt StandardStarshipMaximumPersonalMunitionsBoost = (FInt)4;

    private static int FINITE_COUNTER_SHOOTER_RADIUS = 10000;

    /// <summary>
    /// Each entry here also appears in defaultCommandStationBuyCategories, which has two more.
    /// </summary>
    private static readonly BuyCategory[] buyCategoriesEligibleForConstructionTemplates = new BuyCategory[]
    {
        BuyCategory.Economy,
        BuyCategory.Constructors,
        BuyCategory.Defense,
        BuyCategory.Turret
    };

    /// <summary>
    /// The first four entries match buyCategoriesEligibleForConstructionTemplates, in the same
    /// order; CoreTurret and CommandBuildingCommand are added after them.
    /// </summary>
    private static readonly BuyCategory[] defaultCommandStationBuyCategories = new BuyCategory[]
    {
        BuyCategory.Economy,
        BuyCategory.Constructors,
        BuyCategory.Defense,
        BuyCategory.Turret,
        BuyCategory.CoreTurret,
        BuyCategory.CommandBuildingCommand
    };

    /// <summary>
    /// The ten entries are the standard, logistical and military command stations at three levels
    /// each, plus the warp-jammer variant.
    /// </summary>
    public static readonly ForegroundObjectType[] commandStationTypesForProximityBuildingPurposes = new ForegroundObjectType[]
    {
        ForegroundObjectType.OrbitalCommandStation,

        ForegroundObjectType.OrbitalCommandStationII,

        ForegroundObjectType.OrbitalCommandStationIII,

        ForegroundObjectType.OrbitalCommandStationWarpJammer,

        ForegroundObjectType.LogisticalOrbitalCommandStation,

        ForegroundObjectType.LogisticalOrbitalCommandStationII,

        ForegroundObjectType.LogisticalOrbitalCommandStationIII,

        ForegroundObjectType.MilitaryOrbitalCommandStation,

        ForegroundObjectType.MilitaryOrbitalCommandStationII,

        ForegroundObjectType.MilitaryOrbitalCommandStationIII
    };

    /// <summary>
    /// Values run from largest to smallest, alternating a power of ten and half of it, from 100000
    /// down to 5.
    /// </summary>
    private static int[] RoundingNumbersToTry = new int[]
    {
        100000, 50000, 10000, 5000, 1000, 500, 100, 50, 10, 5
    };

    /// <summary>
    /// Undefined comes first, so an uninitialised field of this enum type holds Undefined rather
    /// than Default.
    /// </summary>
    public enum RelativeStrengthComputationType
    {
        Undefined,
        OverrideRelativeStrengthInCaps,
        UsesShipCap,
        IsAlwaysTreatedAsStrengthOneForReinforcementPurposes,
        BaseShipCapScaled,
        BaseShipCapUnscaled,
        Default
    }
}
