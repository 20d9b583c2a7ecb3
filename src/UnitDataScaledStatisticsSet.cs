using Zenmevel.Universal;

/// <summary>
/// A unit type's statistics worked out for one unit cap scale; ForegroundUnitType copies the set
/// for the game's scale into its own fields.
/// </summary>
public class UnitDataScaledStatisticsSet
{
    public int ScaledMetalCost;
    public int ScaledEnergyUse;
    public int ScaledMaxHealth;
    public int ScaledRegenPerSecond;
    public int ScaledGetsEatenPerSecond;
    public int ScaledAttackPower;
    public int ScaledArmorRating;
    public int ScaledArmorPiercing;
    public int ScaledLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
    public int ScaledMunitionsBoostCircularArea;
    public int ScaledShieldBoostCircularArea;
    public long ShipCapScaleRawValue;
    public int ScaledAutoCreateAtBuildPointCount;
    public int ScaledAbstractedAutoFactoryBuildPointsPerShip;
    public int ScaledAbstractedAutoFactoryMaxShipsQuasiStored;
    public int ScaledAbstractedAutoFactoryMinimumShipsForSpawn;
    public int ScaledAttackRechargeSeconds;
    public FInt ScaledStrength;
    public FInt ScaledStrengthIgnoringMark;
    public FInt ScaledNumberThatFitIntoOneStrengthIgnoringMark;
}
