/*
 * Holds the live statistics for one unit type as seen by one owner, or by no owner, derived from
 * an immutable definition: costs, health, armor, speed, ship caps, build and repair rates, plus
 * cached tooltip text, damage values and far-zoom icons. The constructor copies base values from
 * Immutable and then runs UpdateForCurrentUnitScale, SetGameOptionBasedValuesAfterUnitScale,
 * ResetInternalValues and ComputeEffectiveShipCap. PerformAnyNecessaryReinitialization replays
 * those steps when options change. Combat code calls GetAttackPowerAgainstThis, which folds
 * forcefields, hull bonuses, instakills, impulse multipliers and armor into one damage number.
 * That number is memoised per attacking type in AttackPowers until ClearAllRememberedAttackPowers
 * resets it.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

//unity
using UnityEngine;
using System.Linq;

public class ForegroundUnitType
{
    /// <summary>
    /// Number of slots in every per-type array here, one per ForegroundObjectType value;
    /// AttackPowers and the far-zoom icon arrays are sized by it and indexed by (int)Type.
    /// </summary>
    private const int UnitTypeSlotCount = (int)ForegroundObjectType.Length;
    private const int ImpulseReactiveShotMaximumMultiplier = 2500;

    public Player Player;

    /// <summary>
    /// Source of every Base* value and scaled alternative; almost every method dereferences it, so
    /// the constructor assigns it before anything else.
    /// </summary>
    public ForegroundUnitTypeImmutable Immutable = null;

    /// <summary>
    /// Index into Game.Instance.players or AILoop.Instance.players; -1 means no owner, which leaves
    /// Player null and the handicap multiplier at one.
    /// </summary>
    public int PlayerNumber = -1;
    /// <summary>
    /// When true, the instance belongs to the AI loop: Player stays null, the handicap comes from
    /// AILoop players, and GetEffectiveShipCap returns the stored cap without any building checks.
    /// </summary>
    public bool IsForAILoop = false;

    public int FinalMetalProduction = 0;
    public int EffectiveKnowledgeProduction = 0;
    public int EnergyProduction = 0;
    public int MetalCost = 0;
    public int SalvageValue = 0;
    public int EnergyUse = 0;
    public int LowPowerEnergyUse = 100;
    public int MoveSpeed = 0;
    public int StartingHealth = 0;
    public int MaxHealth = 0;
    public int AttackPower = 0;
    /// <summary>
    /// Always twice AttackPower after SetGameOptionBasedValuesAfterUnitScale; used for the vampire
    /// overkill estimate.
    /// </summary>
    public int AttackPower2x = 200;

    /// <summary>
    /// Pre-formatted cost text and its pixel width, computed in UpdateForCurrentUnitScale so
    /// RenderCostLine can place the per-second text right after it without measuring every frame.
    /// </summary>
    public string MetalCostString = "";
    public int MetalCostStringWidth = 0;
    public string MetalCostPerSecondString = "";

    public int ArmorRating = 0;
    public int ArmorDamageHealedPerSecond = 0;
    /// <summary>
    /// Armor used when the attacker does not use scaled ship caps; for scaled units it is
    /// ArmorRating times a fixed fraction, otherwise equal to ArmorRating.
    /// </summary>
    public int ArmorRatingAgainstNonScaledAttackers = 0;
    public int SquareRootOf100TimesArmorRating = 0;
    public int ArmorPiercing = 0;
    public int AttackRechargeSeconds = 2;

    public int RegenPerSecond = 0;
    public int RegenPerSecond10X = 0;
    public int GetsEatenPerSecond = 0;

    public int MunitionsBoostCircularArea = 0;
    public int ShieldBoostCircularArea = 0;
    public int LoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;

    public int AutoCreateAtBuildPointCount = 0;
    public int AbstractedAutoFactoryBuildPointsPerShip = 0;
    public int AbstractedAutoFactoryMaxShipsQuasiStored = 0;
    public int AbstractedAutoFactoryMinimumShipsForSpawn = 0;
    public int AbstractedAutoFactoryMaxBuildPointsStored = 0;
    
    public int EnemiesWillOverkillBy = 0;

    /// <summary>
    /// Multiplier on BaseShipCap, taken from the current scale set; ComputeEffectiveShipCap skips
    /// the multiply when it equals one.
    /// </summary>
    public FInt ShipCapScale = Mat.One;

    public FInt BuildSeconds = Mat.Zero;
    public FInt BuildMetalPerSecond = Mat.Zero;
    public FInt BuildMetalLostPerHitPoint = Mat.Zero;
    public FInt RepairMetalPerSecond = Mat.Zero;
    public FInt RepairHealthPerSecond = Mat.Zero;
    public Boolean CanBeRepaired = true;
    public Boolean CanBeRegenerated = true;
    public int EngineHealth = 100;
    public FInt SelfEngineRepairPerSecond = (FInt)20;
    public int PositiveAIProgressionOnMetamorphosis = 0;

    public string AddedStoreDescription = "";

    /// <summary>
    /// Starts at -1 and is overwritten from Immutable in the constructor and from the scale set
    /// when the unit uses scaled ship caps.
    /// </summary>
    public FInt Strength = (FInt)(-1);
    public FInt StrengthIgnoringMark = (FInt)(-1);
    public FInt NumberThatFitInOneStrengthIgnoringMark = (FInt)(-1);

    public FarZoomIcon PlayerFarZoomIcon = null;
    public FarZoomIcon MinorFactionFarZoomIcon = null;

    /// <summary>
    /// Cap cached by ComputeEffectiveShipCap; it must be recomputed after ShipCapScale or the
    /// owner's home command station count changes.
    /// </summary>
    private int effectiveShipCap = 0;
    /// <summary>
    /// Lazily allocated memo of final damage per attacking unit type; -1 in a slot means not yet
    /// computed.
    /// </summary>
    private int[] AttackPowers = null;
    /// <summary>
    /// Scale type the scaled stats were last built for; UpdateForCurrentUnitScale compares it with
    /// the game option to skip the full rebuild when nothing changed.
    /// </summary>
    private UnitCapScaleType unitCapScaleUsedForCurrentState = UnitCapScaleData.Default;

    /// <summary>
    /// Units in minor-faction status use the minor faction icon; every other status uses the
    /// owner's colored icon.
    /// </summary>
    public FarZoomIcon GetCurrentFarZoomIcon(ActionStatus Status)
    {
        if (Status == ActionStatus.MinorFaction) return MinorFactionFarZoomIcon;
        return PlayerFarZoomIcon;
    }

    /// <summary>
    /// Minor factions and ownerless types take their color from the static minor-faction palette
    /// indexed by SplinterFactionType; owned types use the owner's color. The three variants below
    /// follow the same rule for their transparency levels.
    /// </summary>
    public Color GetPlayerColor(bool IsForMinorFaction)
    {
        if (IsForMinorFaction || this.Player == null)
            return Player.MinorFactionColors[(int)Immutable.SplinterFactionType];
        return this.Player.Color;
    }

    public Color GetPlayerColorFullTrans(bool IsForMinorFaction)
    {
        if (IsForMinorFaction || this.Player == null)
            return Player.MinorFactionColorsFullTrans[(int)Immutable.SplinterFactionType];
        return this.Player.ColorFullTrans;
    }

    public Color GetPlayerColorMidTrans(bool IsForMinorFaction)
    {
        if (IsForMinorFaction || this.Player == null)
            return Player.MinorFactionColorsMidTrans[(int)Immutable.SplinterFactionType];
        return this.Player.ColorMidTrans;
    }

    public Color GetPlayerColorPartTrans(bool IsForMinorFaction)
    {
        if (IsForMinorFaction || this.Player == null)
            return Player.MinorFactionColorsPartTrans[(int)Immutable.SplinterFactionType];
        return this.Player.ColorPartTrans;
    }

    /// <summary>
    /// Copies base stats, attaches the owning player only outside the AI loop and only for a
    /// non-negative number, then derives the scaled, option-based and handicapped values.
    /// ComputeEffectiveShipCap must follow UpdateForCurrentUnitScale because it reads the
    /// ShipCapScale set there.
    /// </summary>
    public ForegroundUnitType(ForegroundUnitTypeImmutable Immutable, int PlayerNumber, bool IsForAILoop)
    {
        this.Immutable = Immutable;

        AttackPower = this.Immutable.BaseAttackPower;
        MoveSpeed = this.Immutable.BaseMoveSpeed;
        ArmorRating = this.Immutable.BaseArmorRating;
        MaxHealth = this.Immutable.BaseMaxHealth;
        StartingHealth = this.Immutable.BaseStartingHealth;
        ArmorPiercing = this.Immutable.BaseArmorPiercing;
        AttackRechargeSeconds = this.Immutable.BaseAttackRechargeSeconds;
        EnergyUse = this.Immutable.BaseEnergyUse;

        ShipCapScale = Mat.One;

        MetalCost = this.Immutable.BaseMetalCost + this.Immutable.BaseOtherMetalCost;
        // Salvage is derived from MetalCost, so it is recomputed wherever MetalCost changes later
        // on.
        SalvageValue = ComputeSalvageValue();

        EnergyProduction = this.Immutable.BaseEnergyProduction;

        CanBeRepaired = this.Immutable.BaseCanBeRepaired;
        CanBeRegenerated = this.Immutable.BaseCanBeRegenerated;
        EngineHealth = this.Immutable.BaseEngineHealth;
        
        RegenPerSecond = this.Immutable.BaseRegenPerSecond;
        RegenPerSecond10X = this.Immutable.BaseRegenPerSecond10X;
        GetsEatenPerSecond = this.Immutable.BaseGetsEatenPerSecond;

        LoneUnitCircularAreaForPurposesOfBoostCapacityCalculation = this.Immutable.BaseLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
        MunitionsBoostCircularArea = this.Immutable.BaseMunitionsBoostCircularArea;
        ShieldBoostCircularArea = this.Immutable.BaseShieldBoostCircularArea;

        AutoCreateAtBuildPointCount = this.Immutable.BaseAutoCreateAtBuildPointCount;
        AbstractedAutoFactoryBuildPointsPerShip = this.Immutable.BaseAbstractedAutoFactoryBuildPointsPerShip;
        AbstractedAutoFactoryMaxShipsQuasiStored = this.Immutable.BaseAbstractedAutoFactoryMaxShipsQuasiStored;
        AbstractedAutoFactoryMinimumShipsForSpawn = this.Immutable.BaseAbstractedAutoFactoryMinimumShipsForSpawn;

        PositiveAIProgressionOnMetamorphosis = this.Immutable.BasePositiveAIProgressionOnMetamorphosis;

        Strength = this.Immutable.BaseStrength;
        StrengthIgnoringMark = this.Immutable.BaseStrengthIgnoringMark;
        NumberThatFitInOneStrengthIgnoringMark = this.Immutable.BaseNumberThatFitInOneStrengthIgnoringMark;

        this.PlayerNumber = PlayerNumber;
        // AI-loop instances and ownerless prototypes keep Player null; many methods below test for
        // null before reading it.
        if ( !IsForAILoop
             && this.PlayerNumber >= 0 )
            this.Player = Game.Instance.players[this.PlayerNumber];
        this.IsForAILoop = IsForAILoop;

        UpdateForCurrentUnitScale(true);
        SetGameOptionBasedValuesAfterUnitScale();
        ResetInternalValues();

        ComputeEffectiveShipCap();

        SetFarZoomIcon();
        // AI-owned units that are captured when the planet changes hands, and can never be
        // targeted, get an extra store note telling the player they can be captured.
        if (this.Immutable.IsCapturedOnPlanetOwnershipChange
              && !this.Immutable.GetIsEverTargetable()
              && this.Player != null
              && this.Player.Type == PlayerType.AI)
        {
            AddedStoreDescription = Language.CapturableShip;
        }
    }

    /// <summary>
    /// Stores the base cap for later queries. Galaxy-count types store 0 because
    /// GetEffectiveShipCap adds their increments. Other types take BaseShipCap times ShipCapScale,
    /// raised to at least 1. That is multiplied by the human owner's home command station count
    /// unless the champion rule applies, then clamped to AbsoluteShipCap. Example: base 20, scale
    /// one, two stations, absolute 30 gives 40, clamped to 30.
    /// </summary>
    private void ComputeEffectiveShipCap()
    {
        // Only non-AI owners outside the AI loop with at least one home command station get a
        // multiplier above one.
        int StationMultiplier = 1;
        if (this.Player != null
            && !this.IsForAILoop
            && this.Player.Type != PlayerType.AI
            && this.Player.CommandStationsHome.Count > 0)
            StationMultiplier = this.Player.CommandStationsHome.Count;

        if (Immutable.ShipCapIncrementsByEachShipOfTheseTypesInTheGalaxy != null)
        {
            effectiveShipCap = 0;
        }
        else
        {
            effectiveShipCap = Immutable.BaseShipCap;
            if (ShipCapScale != Mat.One)
                effectiveShipCap = (int)(effectiveShipCap * ShipCapScale);
            if (effectiveShipCap < 1)
                effectiveShipCap = 1;
            // Types using the champion rule skip this multiply; GetEffectiveShipCap multiplies
            // them later by the larger of stations and champions, so the station count is never
            // applied twice.
            if (StationMultiplier > 1 && !Immutable.ShipCapMultipliesByNumberOfChampsIfGreaterThanNumberOfHomeworlds)
                effectiveShipCap = effectiveShipCap * StationMultiplier;
            if (effectiveShipCap > Immutable.AbsoluteShipCap)
                effectiveShipCap = Immutable.AbsoluteShipCap;
        }
    }

    /// <summary>
    /// Returns the cap a player may build up to. Building queries
    /// (IsForComparisonRatherThanBuildingPurposes false) first return 0 when a required advanced
    /// factory, starship constructor or fabricator is missing and not hacked. A per-planet cap is
    /// returned shifted by the scale. Types with a combined-count restriction and no galaxy
    /// increments return the stored cap. All other types may add galaxy increments and the station
    /// or champion multiplier.
    /// </summary>
    public int GetEffectiveShipCap(Planet Planet, bool IsForComparisonRatherThanBuildingPurposes)
    {
        // AI-loop instances skip every player-based check and return the stored cap.
        if (this.IsForAILoop) return effectiveShipCap;

        // Prerequisite checks apply only to building queries; comparison queries, such as the cost
        // line, show the cap as if every prerequisite were met.
        if (!IsForComparisonRatherThanBuildingPurposes)
        {
            if (Immutable.RequiresAdvancedFactoryForNormalProduction)
            {
                if (this.Player != null
                    && this.Player.Type != PlayerType.AI
                    && this.Player.AdvancedFactories.Count <= 0
                    && !HackingLogic.Instance.HackedConstructorTypes.Contains(ForegroundObjectType.AdvancedFactory))
                    return 0;
            }
            if (Immutable.RequiresAdvancedStarshipConstructorForNormalProduction)
            {
                if (this.Player != null
                    && this.Player.Type != PlayerType.AI
                    && this.Player.AdvancedStarshipConstructors.Count <= 0
                    && !HackingLogic.Instance.HackedConstructorTypes.Contains(ForegroundObjectType.AdvancedStarshipConstructor))
                    return 0;
            }
        }

        if (!IsForComparisonRatherThanBuildingPurposes
            && Immutable.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld != ForegroundObjectType.None)
        {
            if (this.Player != null)
            {
                if (!GetDoesPlayerTeamHaveAnyOfThisFabricator(this.PlayerNumber, this.Immutable.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld))
                    return 0;
            }
        }

        // A non-negative HumanPerPlanetShipCap switches to a per-planet cap; negative values mean
        // the type has none.
        if (Immutable.HumanPerPlanetShipCap >= 0)
        {
            int Result = Immutable.HumanPerPlanetShipCap;
            // Scaled types shift the per-planet cap by the current scale: High keeps it, Normal
            // halves, Low quarters and UltraLow eighths it. Example: 16 becomes 16, 8, 4 or 2.
            if (Immutable.UsesScaledShipCaps)
            {
                switch (Game.Instance.Options.UnitCapScale.Type)
                {
                    case UnitCapScaleType.High:
                        break;
                    case UnitCapScaleType.Normal:
                        Result = Result >> 1;
                        break;
                    case UnitCapScaleType.Low:
                        Result = Result >> 2;
                        break;
                    case UnitCapScaleType.UltraLow:
                        Result = Result >> 3;
                        break;
                }
            }
            return Result;
        }
        else if ((Immutable.ShipCapIncrementsByEachShipOfTheseTypesInTheGalaxy == null ||
                 Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement <= 0)
            && Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist != null)
        {
            return effectiveShipCap;
        }
        else
        {
            // For galaxy-count types the stored cap is 0, so Result starts at 0 and grows only
            // through the increments computed below.
            int Result = effectiveShipCap;

            if (((Immutable.ShipCapIncrementsByEachShipOfTheseTypesInTheGalaxy != null &&
                    Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement > 0) ||
                    Immutable.ShipCapMultipliesByNumberOfChampsIfGreaterThanNumberOfHomeworlds)
                && this.Player != null)
            {
                //The special logic added for the human orbital fortresses
                if (Immutable.ShipCapIncrementsByEachShipOfTheseTypesInTheGalaxy != null &&
                    Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement > 0)
                {
                    // Counts supporting ships of each listed type: story-related counts excluding
                    // self-building units, foldouts the owner controls and, when the
                    // ChampionNemesis option is on, a third of that option's value for each listed
                    // offroad reward structure type.
                    FInt SupportingNumberOfShips = Mat.Zero;
                    foreach (ForegroundObjectType TypeToLookAt in Immutable.ShipCapIncrementsByEachShipOfTheseTypesInTheGalaxy)
                    {
                        if (TypeToLookAt == ForegroundObjectType.None) continue;
                        SupportingNumberOfShips += SpecialLogic_FallenSpire.Instance.GetStoryRelatedUnitTypeCountExcludingSelfBuildingUnits(TypeToLookAt);

                        SupportingNumberOfShips += OffroadScenarioLogic.Instance.GetFoldoutCountControlledByPlayer(TypeToLookAt, this.Player);

                        if (Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.ChampionNemesis] > 0)
                        {
                            switch (TypeToLookAt)
                            {
                                case ForegroundObjectType.HumanMinerOffroadRewardStructure:
                                case ForegroundObjectType.ZenithRefugeeOffroadRewardStructure:
                                case ForegroundObjectType.NeinzulMournerOffroadRewardStructure:
                                case ForegroundObjectType.GraySpireOffroadRewardStructure:
                                case ForegroundObjectType.HumanResistanceOffroadRewardStructure:
                                    SupportingNumberOfShips += ((FInt)Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.ChampionNemesis] / (FInt)3);
                                    break;
                            }
                        }
                    }

                    if (SupportingNumberOfShips > 0)
                    {
                        // Increment is (supporting ÷ required) × increment size, truncated after
                        // the multiply. Example: 5 supporting, 2 required, size 3 gives 2.5 × 3 =
                        // 7.5, so 7 is added.
                        Result += (int)((SupportingNumberOfShips / (FInt)Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement) * (FInt)Immutable.SizeOfShipCapIncrement);
                    }
                }

                // Only non-AI owners get the multiplier, and types flagged to skip command-station
                // multiplication keep Result unchanged.
                if (!(Player.Type == PlayerType.AI))
                {
                    if (!Immutable.ShipCapIncrementsByEachShipOfTheseTypesInTheGalaxyShouldNotMultiplyByNumberOfHumanHomeCommandStations)
                    {
                        int NumberOfCommandStations = this.Player.CommandStationsHome.Count;
                        // With the champion rule, the multiplier is the larger of home command
                        // stations and champions in the game. Example: 1 station and 3 champions
                        // multiplies by 3.
                        if (Immutable.ShipCapMultipliesByNumberOfChampsIfGreaterThanNumberOfHomeworlds)
                        {
                            int ChampCount = OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame();  // This means we're in an offroad that has Offroad Combat Effectiveness
                            if (NumberOfCommandStations < ChampCount)
                                NumberOfCommandStations = ChampCount;
                        }

                        if (NumberOfCommandStations > 0)
                        {
                            Result = Result * NumberOfCommandStations;
                        }
                    }
                }
            }

            return Result;
        }
    }

    /// <summary>
    /// Recomputes metal and knowledge production from base values and the owner's handicap
    /// multiplier. Above one, positive production is scaled up. Below one, production of at least 1
    /// is scaled down but never below 1. Example: a multiplier of 0.5 turns 5 into 2 and 1 into 0,
    /// which is then raised back to 1. Ownerless types keep a multiplier of one.
    /// </summary>
    private void ResetInternalValues()
    {
        FInt HandicapMultiplier = Mat.One;
        if ( this.PlayerNumber >= 0 )
        {
            if (IsForAILoop)
            {
                AIPlayer AILoopPlayer = AILoop.Instance.players[this.PlayerNumber];

                HandicapMultiplier = AILoopPlayer.GetHandicapMultiplier(true);
            }
            else
            {
                // For non-AI-loop instances with a non-negative player number, the constructor has
                // already set Player from Game.Instance.players before this runs.
                HandicapMultiplier = this.Player.GetHandicapMultiplier(true);
            }
        }

        FinalMetalProduction = Immutable.BaseMetalProduction + Immutable.BaseOtherMetalProduction;
        EffectiveKnowledgeProduction = Immutable.BaseKnowledgeProduction;

        if ( HandicapMultiplier > Mat.One )
        {
            if (FinalMetalProduction > 0)
                FinalMetalProduction = (int)(FinalMetalProduction * HandicapMultiplier);
            if (EffectiveKnowledgeProduction > 0)
                EffectiveKnowledgeProduction = (int)(EffectiveKnowledgeProduction * HandicapMultiplier);
        }
        else
        if ( HandicapMultiplier < Mat.One )
        {
            if (FinalMetalProduction >= 1)
            {
                FinalMetalProduction = (int)(FinalMetalProduction * HandicapMultiplier);
                if (FinalMetalProduction < 1)
                    FinalMetalProduction = 1;
            }
            if (EffectiveKnowledgeProduction >= 1)
            {
                EffectiveKnowledgeProduction = (int)(EffectiveKnowledgeProduction * HandicapMultiplier);
                if (EffectiveKnowledgeProduction < 1)
                    EffectiveKnowledgeProduction = 1;
            }
        }

        // Production numbers changed, so the cached resource string is reset to its "N" sentinel
        // and rebuilt on the next request.
        resourceGeneration = "N";
    }

    /// <summary>
    /// "N" means not built yet; GetCostLineAsString fills it once, and no method here resets it.
    /// </summary>
    private string costLineAsString = "N";
    /// <summary>
    /// Draws the cost row left to right with fixed pixel offsets: metal icon and cost,
    /// metal-per-second text, energy icon and use, build time unless the build is instant, then
    /// ship cap or the infinite label. The build time uses the first selected object and its
    /// assistants as the builder, with no metal spent so far.
    /// </summary>
    public void RenderCostLine(UnityRenderer R, int BaseX, int BaseY, List<ForegroundObject> Selected)
    {
        int CostX = BaseX - 9;
        R.DrawGUIImage(Game.metalImageSmall, CostX, BaseY - 8);
        CostX += 29;
        R.DrawGUIText(MetalCostString, CostX, BaseY, 10000, 10000, ColorMath.MetalOuter, FontType.MediumInfo);
        // Starts five pixels after the measured width of the cost text, which
        // UpdateForCurrentUnitScale stores with that text.
        R.DrawGUIText(MetalCostPerSecondString, CostX + MetalCostStringWidth + 5, BaseY + 1, 10000, 10000, ColorMath.MetalOuter, FontType.MediumSmallerInfo);

        CostX += 140;
        R.DrawGUIImage(Game.energyImage, CostX, BaseY - 8);
        CostX += 26;
        R.DrawGUIText(EnergyUse.ToString("#,##0"), CostX, BaseY, 10000, 10000, ColorMath.EnergyOuter, FontType.MediumInfo);

        CostX += 80;
        if (!Immutable.IsActuallyInstantBuild)
        {
            R.DrawGUIText(Language.BuildTime
                + Configuration.ToMinutesString(GetBuildSecondsDisplayOnly((Selected != null && Selected.Count > 0) ? Selected[0] : null,
                    (Selected != null && Selected.Count > 0) ? Selected[0].AssistingObjects : null,
                    Mat.Zero)), CostX, BaseY, 10000, 10000,
                ColorMath.SlateGray, FontType.MediumInfo);
            CostX += 120;
        }
        // Ship cap here is the comparison value, so missing factories or fabricators do not show
        // it as zero.
        R.DrawGUIText(Language.Current.GetValue("UnitStatsM6")
                + (Immutable.UsesShipCap ? GetEffectiveShipCap(null, true).ToString("#,##0") : Language.Current.GetValue("UnitStatsAInf")),
            CostX,
            BaseY,
            10000,
            10000,
            ColorMath.LightGreen,
            FontType.MediumInfo);
    }
    /// <summary>
    /// Plain-text form of the same row, built with no builder, no assistants and no metal spent,
    /// cached on the first call.
    /// </summary>
    public string GetCostLineAsString()
    {
        if (costLineAsString != "N") return costLineAsString;

        costLineAsString = "";

        costLineAsString += Language.Metal + ": " + MetalCost.ToString("#,##0") + "    ";
        costLineAsString += Language.Energy + ": " + EnergyUse.ToString("#,##0") + "    ";
        if (!Immutable.IsActuallyInstantBuild)
        {
            costLineAsString += Language.BuildTime + " " + Configuration.ToMinutesString(GetBuildSecondsDisplayOnly(null, null, Mat.Zero)) + "    ";
        }
        costLineAsString += Language.Current.GetValue("UnitStatsM6")
                + (Immutable.UsesShipCap ? GetEffectiveShipCap(null, true).ToString("#,##0") : Language.Current.GetValue("UnitStatsAInf"));

        return costLineAsString;
    }

    /// <summary>
    /// Estimates whole seconds left: base metal-per-second times the builder's queue rate, plus for
    /// each assistant that is in range, queue-enabled and not self-building, the base rate times
    /// its boost. The remaining metal divided by that rate is rounded up. Example: cost 1200, 300
    /// spent, base 100, builder factor 1 and one assistant with boost 0.5 gives rate 150 and
    /// 900/150 = 6 seconds.
    /// </summary>
    public int GetBuildSecondsDisplayOnly(ForegroundObject Builder, List<ForegroundObject> Assistants, FInt MetalSoFar)
    {
        int BuildSeconds = 0;

        if (BuildMetalPerSecond <= Mat.Zero)
        {
            BuildSeconds = 0;
        }
        else
        {
            FInt BuildRate = BuildMetalPerSecond;
            if (Builder != null)
                BuildRate *= Builder.UnitData.Immutable.BuildRateForNormalQueueProduction;
            if (Assistants != null)
            {
                foreach (ForegroundObject obj in Assistants)
                {
                    if (obj.IsInAssistanceRange
                        && obj.IsBuyQueueEnabled
                        && !obj.IsSelfBuilding)
                        BuildRate += (BuildMetalPerSecond * obj.UnitData.Immutable.BuildAssistBoostRate);
                }
            }

            FInt MetalRemainingToBuild = MetalCost - MetalSoFar;
            // Spending past the cost is treated as nothing left, so the result is 0 rather than
            // negative.
            if (MetalRemainingToBuild < Mat.Zero) MetalRemainingToBuild = Mat.Zero;

            if (BuildRate <= Mat.Zero)
                BuildSeconds = 0;
            else
                BuildSeconds = (int)Math.Ceiling((MetalRemainingToBuild / BuildRate).ToDoubleNonSim());
        }

        return BuildSeconds;
    }

    /// <summary>
    /// A zero or negative cost counts as already complete, which also avoids dividing by zero.
    /// </summary>
    public FInt GetBuildPercent(FInt MetalSoFar)
    {
        if (MetalCost <= 0) return Mat.One;

        return MetalSoFar / MetalCost;
    }

    /// <summary>
    /// Refunds metal spent on an unfinished build to P, never more than the full cost; a null
    /// player or nothing spent refunds nothing.
    /// </summary>
    public void ReturnCostsToPlayer(Player P, FInt BuildMetalSoFar)
    {
        if (P == null
            || BuildMetalSoFar <= Mat.Zero) return;

        FInt AmountToReturn = BuildMetalSoFar;

        if (AmountToReturn > MetalCost)
            AmountToReturn = MetalCost;

        P.StoredMetal += AmountToReturn;
    }

    /// <summary>
    /// Same "N" sentinel scheme as the cost line; an empty string means the type has nothing to
    /// show. ResetInternalValues resets it.
    /// </summary>
    private string resourceGeneration = "N";
    /// <summary>
    /// Builds the AI-progress effects (kill bonus, death penalties, floor increase, metamorphosis)
    /// and the production list separately, each item joined by four spaces, then joins the two
    /// parts. Example: a kill bonus of 5 and 10 metal gives "-5 &lt;bonus label&gt;
    /// &lt;Produces&gt;    10&lt;metal label&gt;".
    /// </summary>
    public string GetResourceGenerationString()
    {
        if (resourceGeneration != "N") return resourceGeneration;

        string RgenEffects = "";
        if (GetEffectiveKillNegativeAIP() > 0)
            RgenEffects += ((RgenEffects == "") ? "" : "    ") + "-" + GetEffectiveKillNegativeAIP() + " "
                + (Language.CurrentShips.GetValue("Ability_AIProgressKillBonus"));
        if (Immutable.PositiveAIProgressionOnDeath > 0)
            RgenEffects += ((RgenEffects == "") ? "" : "    ") + "+" + Immutable.PositiveAIProgressionOnDeath + " "
                + (Language.CurrentShips.GetValue("Ability_AIProgressKillPenalty"));
        if (Immutable.PositiveAIProgressionOnDeathAIOnly > 0)
            RgenEffects += ((RgenEffects == "") ? "" : "    ") + "+" + Immutable.PositiveAIProgressionOnDeathAIOnly + " "
                + (Language.CurrentShips.GetValue("Ability_AIProgressKillPenaltyAIOnly"));
        if (Immutable.AIPFloorIncreaseOnDeathIfNonLazyAI > 0)
            RgenEffects += ((RgenEffects == "") ? "" : "    ") + "+" + Immutable.AIPFloorIncreaseOnDeathIfNonLazyAI + " "
                + (Language.CurrentShips.GetValue("Ability_AIProgressFloorKillPenalty"));
        if (PositiveAIProgressionOnMetamorphosis > 0)
            RgenEffects += ((RgenEffects == "") ? "" : "    ") + "+" + PositiveAIProgressionOnMetamorphosis + " "
                + (Language.CurrentShips.GetValue("Ability_AIProgressOnMetamorphosis"));


        string RgenProduction = "";
        if (EnergyProduction != 0
            || FinalMetalProduction != 0
            || EffectiveKnowledgeProduction != 0)
        {
            RgenProduction += Language.Current.GetValue("Produces");
            if (FinalMetalProduction != 0)
                RgenProduction += "    " + FinalMetalProduction.ToString("#,##0") + Language.Current.GetValue("PMetal");
            if (EnergyProduction != 0)
                RgenProduction += "    " + EnergyProduction.ToString("#,##0") + Language.Current.GetValue("PEnergy");
            if (EffectiveKnowledgeProduction != 0)
                RgenProduction += "    " + EffectiveKnowledgeProduction.ToString("#,##0") + Language.Current.GetValue("PKnowledge");
        }
        if (RgenProduction.Length <= 0 && RgenEffects.Length <= 0)
        {
            resourceGeneration = "";
            return resourceGeneration;
        }

        resourceGeneration = RgenEffects;
        if (resourceGeneration.Length > 0 && RgenProduction.Length > 0)
            resourceGeneration += "    ";
        resourceGeneration += RgenProduction;

        return resourceGeneration;
    }

    /// <summary>
    /// Three lazily built tooltip caches, one per text-lines type; each list is built once and then
    /// returned as the same object.
    /// </summary>
    private List<TextLine> textLines;
    private List<TextLine> ignoredPlayerTextLines = null;
    private List<TextLine> buyTextLines = null;
    public List<TextLine> GetTextLines(UnityRenderer R, UnitTypeTextLinesType TextLinesType, Player P)
    {
        List<TextLine> result = null;

        // Only types that auto-build a limited type have a distinct buy view; for everything else
        // Buy shares the Normal cache.
        if (!Immutable.AutoBuildsLimitedToTypeWhenComplete && TextLinesType == UnitTypeTextLinesType.Buy)
            TextLinesType = UnitTypeTextLinesType.Normal;

        bool IsHealthless = GetEffectiveIsHealthless();

        switch (TextLinesType)
        {
            case UnitTypeTextLinesType.Normal:
                // A non-null cache is returned at once, so the lines below run only on the first
                // request for each type.
                if (this.textLines == null) this.textLines = new List<TextLine>();
                else return this.textLines;
                result = this.textLines;
                break;
            case UnitTypeTextLinesType.IgnorePlayer:
                if (this.ignoredPlayerTextLines == null) this.ignoredPlayerTextLines = new List<TextLine>();
                else return this.ignoredPlayerTextLines;
                result = this.ignoredPlayerTextLines;
                break;
            case UnitTypeTextLinesType.Buy:
                if (this.buyTextLines == null) this.buyTextLines = new List<TextLine>();
                else return this.buyTextLines;
                result = this.buyTextLines;
                break;
        }

        // Owned types show the name in a brightened owner color unless the owner is ignored;
        // otherwise the name is slate gray.
        if (this.Player != null
            && TextLinesType != UnitTypeTextLinesType.IgnorePlayer)
        {
            Color PlayerColor = this.Player.Color;
            result.Add(new TextLine("Nm", Immutable.TypeName, FontType.MediumTooltip, ColorMath.ConditionallyAdjustBrightness(PlayerColor, 130)));
        }
        else
            result.Add(new TextLine("Nm", Immutable.TypeName, FontType.MediumTooltip, ColorMath.SlateGray));
        if (GetEffectiveHasCostLine())
            result.Add(new TextLine(this, 1, ColorMath.White));
        if (!Immutable.ShowMinimumHoverInfo)
        {
            // The attack line is left out for units that explode after death, except the youngling
            // firefly.
            if (AttackPower > 0
                && (Immutable.ExplosionAfterDeathPower <= 0
                    || Immutable.ShipType == ShipType.YounglingFirefly))
                result.Add(new TextLine("At", Language.Current.GetValue("UnitStatsM1")
                        + DatabaseContent.OtherPrototypes[(int)Immutable.ShotType].TypeData.ShotType
                        + Language.Current.GetValue("UnitStatsM2")
                        + AttackPower.ToString("#,##0")
                        + ((Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0) > 0) ? (" x" + (Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0) + 1))
                                :
                            (Immutable.BeamWeaponWidthInBeams > 1 ? (" x" + Immutable.BeamWeaponWidthInBeams)
                                :
                            (((Immutable.GainsOneSecondaryShotPerThisManyCarrierListEntries > 0)
                                 || (Immutable.GainsOneSecondaryShotPerThisManyTransportedUnits > 0))
                                ? Language.Current.GetValue("VariableSalvo") : ""))
                          )

                    + Language.Current.GetValue("UnitStatsM3")
                    + (Immutable.AttackRange >= 0 ? Immutable.AttackRange : (Immutable.AttackRange + 1000)).ToString("#,##0")
                    + Language.Current.GetValue("UnitStatsM4")
                    + AttackRechargeSeconds.ToString("#,##")
                    + Language.Current.GetValue("UnitStatsM5")
                    , FontType.MediumTooltip, ColorMath.White));
            if (Immutable.MineDamage > 0)
                result.Add(new TextLine("At", Language.Current.GetValue("UnitStatsMine")
                    + Immutable.MineDamage.ToString("#,##0"), FontType.MediumTooltip, ColorMath.White));
            // Healthless types (see GetEffectiveIsHealthless) get no speed, health, engine or
            // armor line.
            if (!IsHealthless)
                result.Add(new TextLine("Hl",
                    Language.Current.GetValue("UnitStatsA1")
                    + MoveSpeed
                    + Language.Current.GetValue("UnitStatsA2")
                    + MaxHealth.ToString("#,##0")
                    + Language.Current.GetValue("UnitStatsA5")
                    + ((EngineHealth >= ForegroundObject.INFINITE_ENGINE_HEALTH) ? (Language.Current.GetValue("UnitStatsAInf"))
                        : (EngineHealth.ToString("#,##0")))
                    + Language.Current.GetValue("UnitStatsA3")
                    + ArmorRating.ToString("#,##0")
                    + Language.Current.GetValue("UnitStatsA4")

                    + HullTypeData.Dictionary[(int)Immutable.HullType].Name,
                    FontType.MediumTooltip, ColorMath.White));
            if (Immutable.BaseAttackPower > 0)
            {
                // Hull bonuses come from the database prototype of this type, not from this
                // instance.
                string HullBonusString = DatabaseContent.FgPrototypes[(int)Immutable.Type].UnitData.Immutable.GetAttackHullBonusesString(R);
                if (HullBonusString != "") result.Add(new TextLine("Hb", HullBonusString, FontType.MediumTooltip, ColorMath.HullBonusesF));
            }
            string AbilityString = Immutable.GetAbilitiesString();
            if (AbilityString != "") result.Add(new TextLine("Ab", AbilityString, FontType.MediumTooltip, ColorMath.AbilitiesF));
            string ImmunityString = Immutable.GetImmunitiesString();
            if (ImmunityString != "") result.Add(new TextLine("Ab", ImmunityString, FontType.MediumTooltip, ColorMath.ImmunitiesF));
            string RgenString = GetResourceGenerationString();
            if (RgenString != "") result.Add(new TextLine("Rs", RgenString, FontType.MediumTooltip, ColorMath.ResourcesF));
        }
        result.Add(new TextLine("Dsc", (AddedStoreDescription.Length > 0) ? (Immutable.StoreDescription + AddedStoreDescription) : Immutable.StoreDescription, FontType.MediumTooltip, ColorMath.DescriptionF));
        // In the buy view, a blank line then the full text lines of the type this one auto-builds
        // are appended. They come from P's own unit types when P is given, otherwise from the
        // database prototype.
        if (Immutable.AutoBuildsLimitedToTypeWhenComplete
            && Immutable.BuildLimitedToType != ForegroundObjectType.None
            && TextLinesType == UnitTypeTextLinesType.Buy)
        {
            result.Add(new TextLine("", " ", FontType.MediumTooltip, ColorMath.DescriptionF));
            List<TextLine> buyLines = null;
            if (P == null)
                buyLines = DatabaseContent.FgPrototypes[(int)Immutable.BuildLimitedToType].UnitData.GetTextLines(R, TextLinesType, P);
            else
                buyLines = P.UnitTypes[(int)Immutable.BuildLimitedToType].GetTextLines(R, TextLinesType, P);
            if (buyLines != null)
            {
                for (int i = 0; i < buyLines.Count; i++)
                    result.Add(buyLines[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Ship modules count as healthless unless they create a force field.
    /// </summary>
    public bool GetEffectiveIsHealthless()
    {
        if (Immutable.ShipType == ShipType.ShipModule
            && !Immutable.CreatesForceField)
            return true;

        return false;
    }

    /// <summary>
    /// Dropping the Normal and IgnorePlayer caches makes the next GetTextLines call rebuild them
    /// from current values.
    /// </summary>
    public void ResetTextLines()
    {
        textLines = null;
        ignoredPlayerTextLines = null;
    }

    /// <summary>
    /// Marks every memoised damage value as uncomputed for every player's unit types and for the
    /// database types, keeping the arrays allocated. Needed whenever stats that feed
    /// GetAttackPowerAgainstThisInner change.
    /// </summary>
    public static void ClearAllRememberedAttackPowers()
    {
        foreach (Player p in Game.Instance.players)
        {
            if (p == null) continue;
            ForegroundUnitType[] types = p.UnitTypes;
            if (types == null) continue;

            for (ForegroundObjectType i = 0; (int)i < UnitTypeSlotCount; i++)
            {
                if (types[(int)i] == null) continue;
                var ut = types[(int)i];
                if (ut.AttackPowers == null) continue;

                for (int j = 0; j < ut.AttackPowers.Length; j++)
                {
                    ut.AttackPowers[j] = -1;
                }
            }
        }

        {
            ForegroundUnitType[] types = DatabaseContent.UnitTypes;
            if (types != null)
            {

                for (ForegroundObjectType i = 0; (int)i < UnitTypeSlotCount; i++)
                {
                    if (types[(int)i] == null) continue;
                    var ut = types[(int)i];
                    if (ut.AttackPowers == null) continue;

                    for (int j = 0; j < ut.AttackPowers.Length; j++)
                    {
                        ut.AttackPowers[j] = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A positive global bonus on this type overrides the attacker's hull table; otherwise the
    /// attacker's bonus for this type's hull type applies.
    /// </summary>
    public FInt GetAttackBonusAgainstThis(ForegroundUnitType AttackingUnitType)
    {
        if (Immutable.GlobalAttackBonusAgainstThis > 0)
            return Immutable.GlobalAttackBonusAgainstThis;
        return AttackingUnitType.Immutable.AttackAgainstHullTypeBonuses[(int)Immutable.HullType];
    }

    /// <summary>
    /// A forcefield of a different type absorbs the shot unless the attacker can shoot through
    /// forcefields. Damage is then computed against the forcefield's own armor boost, armor damage
    /// and health, with null passed as its forcefield so the call does not recurse again.
    /// </summary>
    public int GetAttackPowerAgainstThis(ForegroundObject AttackingUnit, int ArmorBoost, int ArmorDamage, int Health, ForegroundObject ProtectingForcefield)
    {
        if (ProtectingForcefield != null
            && ProtectingForcefield.UnitData.Immutable.Type != this.Immutable.Type
            && !AttackingUnit.UnitData.Immutable.CanShootThroughForcefields)
        {
            return ProtectingForcefield.UnitData.GetAttackPowerAgainstThis(AttackingUnit, ProtectingForcefield.EffectiveArmorBoostedCount, ProtectingForcefield.ArmorDamage, ProtectingForcefield.Health, null);
        }
        else
        {
            int AttackPowerAgainstThis = GetAttackPowerAgainstThisInner(AttackingUnit.UnitData, ArmorBoost, ArmorDamage, Health);

            // Units with a damage multiplier take multiplied damage when the attacker sits on a
            // planet controlled by a player who is not on this type's team; unowned planets
            // (negative controller) never trigger it.
            if (Immutable.DamageMultiplierOnEnemyPlanets > 0
                && AttackingUnit.CurrentPlanet != null
                && AttackingUnit.CurrentPlanet.ControllingPlayer >= 0
                && !Player.AreSameTeam(AttackingUnit.CurrentPlanet.ControllingPlayer, this.PlayerNumber))
                AttackPowerAgainstThis *= Immutable.DamageMultiplierOnEnemyPlanets;

            return AttackPowerAgainstThis;
        }
    }

    /// <summary>
    /// AI-loop counterpart of the method above; the forcefield branch passes 0 as armor damage and
    /// reads the forcefield's health through GetHealth(false).
    /// </summary>
    public int GetAttackPowerAgainstThis(AIUnit AttackingUnit, int ArmorBoost, int ArmorDamage, int Health, AIUnit ProtectingForcefield)
    {
        if (ProtectingForcefield != null
            && ProtectingForcefield.UnitData.Immutable.Type != this.Immutable.Type
            && !AttackingUnit.UnitData.Immutable.CanShootThroughForcefields)
        {
            return ProtectingForcefield.UnitData.GetAttackPowerAgainstThis(AttackingUnit, ProtectingForcefield.EffectiveArmorBoostedCount, 0, ProtectingForcefield.GetHealth(false), null);
        }
        else
        {
            int AttackPowerAgainstThis = GetAttackPowerAgainstThisInner(AttackingUnit.UnitData, ArmorBoost, ArmorDamage, Health);

            if (Immutable.DamageMultiplierOnEnemyPlanets > 0
                && AttackingUnit.CurrentPlanet != null
                && AttackingUnit.CurrentPlanet.ControllingPlayer >= 0
                && !AIPlayer.AreSameTeam(AttackingUnit.CurrentPlanet.ControllingPlayer, this.PlayerNumber))
                AttackPowerAgainstThis *= Immutable.DamageMultiplierOnEnemyPlanets;

            return AttackPowerAgainstThis;
        }
    }

    /// <summary>
    /// Computes one hit in this order: zero for no attack or an unhittable target; implosion as a
    /// share of current health; the memo; instakill; hull-scaled power; impulse multiplier; armor.
    /// Example: 500 damage against armor 300 with 100 piercing leaves 300. Against armor 600 the
    /// result would be −100, so the floor of one fifth (100) applies.
    /// </summary>
    public int GetAttackPowerAgainstThisInner(ForegroundUnitType AttackingUnitType, int ArmorBoost, int ArmorDamage, int Health)
    {
        if (AttackingUnitType.AttackPower == 0)
        {
            return 0;
        }

        if (AttackingUnitType.Immutable.UnhittableTypes[(int)Immutable.Type])
        {
            return 0;
        }

        // Implosion ignores armor, hull bonuses and the memo: health divided by 100, times the
        // percent, reduced by resistance, at least 1. Example: health 5000 and 10 percent gives
        // 500; a resistance of 0.25 gives 375.
        if (AttackingUnitType.Immutable.ShotImplosionPercent > Mat.Zero)
        {
            int ImplosionResult = (int)(Health / 100 * AttackingUnitType.Immutable.ShotImplosionPercent);
            if (Immutable.ImplosionResistance > Mat.Zero)
                ImplosionResult = (int)(ImplosionResult * (Mat.One - Immutable.ImplosionResistance));
            if (ImplosionResult <= 0)
                ImplosionResult = 1;
            return ImplosionResult;
        }

        if (AttackPowers == null)
        {
            AttackPowers = new int[UnitTypeSlotCount];
            for (int i = 0; i < AttackPowers.Length; i++) AttackPowers[i] = -1;
        }

        int ArmorPenetration;
        // Attackers with scaled ship caps face full ArmorRating; unscaled attackers face the
        // reduced ArmorRatingAgainstNonScaledAttackers.
        if (AttackingUnitType.Immutable.UsesScaledShipCaps)
            ArmorPenetration = this.ArmorRating;
        else
            ArmorPenetration = ArmorRatingAgainstNonScaledAttackers;
        // The memo is read only when the shot's result cannot depend on per-unit armor state: no
        // boost and no armor damage, or no armor to penetrate.
        if ( (ArmorBoost == 0 && ArmorDamage <= 0)
             || ArmorPenetration == 0 )
        {
            int GlobalAttackPower = AttackPowers[(int)AttackingUnitType.Immutable.Type];
            if (GlobalAttackPower >= 0)
            {
                return GlobalAttackPower;
            }
        }

        int FinalAttackPowerResult = 0;

        if (AttackingUnitType.Immutable.InstaKillsCloakedShips
            && Immutable.HasCloaking)
        {
            // Instakills use a fixed value of 1000000 in place of the normal damage.
            FinalAttackPowerResult = 1000000;
        }

        if (AttackingUnitType.Immutable.InstaKillsLowerShips
            && Immutable.ShipLevel <= AttackingUnitType.Immutable.ShipLevel
            && !Immutable.ImmuneToBeingInstaKilled)
        {
            FinalAttackPowerResult = 1000000;
        }

        if (AttackingUnitType.Immutable.InstaKillsWarheads
            && Immutable.ShipType == ShipType.Launched_Missile)
        {
            FinalAttackPowerResult = 1000000;
        }

        if (FinalAttackPowerResult == 0)
        {
            FInt HullBonus = GetAttackBonusAgainstThis(AttackingUnitType);

            FinalAttackPowerResult = (int)(AttackingUnitType.AttackPower * HullBonus);
            // The truncated hull-scaled value can reach 0; flagged attackers still do 1.
            if (FinalAttackPowerResult == 0
                && AttackingUnitType.Immutable.AlwaysDoesAtLeastOneDamage)
                FinalAttackPowerResult = 1;
        }

        if (AttackingUnitType.Immutable.ShotIsImpulseReactive)
        {
            // The multiplier grows with this type's EnergyUse, shifted into the fixed-point raw
            // value, then is clamped to the attacker's minimum and maximum.
            FInt Multiplier = FInt.Create(Mat.One.RawValue + (EnergyUse << 4), false);
            if (Multiplier > AttackingUnitType.Immutable.MaximumAttackMultiplier)
                Multiplier = (FInt)AttackingUnitType.Immutable.MaximumAttackMultiplier;
            if (Multiplier < AttackingUnitType.Immutable.MinimumAttackMultiplier)
                Multiplier = (FInt)AttackingUnitType.Immutable.MinimumAttackMultiplier;

            FinalAttackPowerResult = (int)(FinalAttackPowerResult * Multiplier);
        }

        if (ArmorPenetration > 0
            && ArmorDamage >= 0)
        {
            // Armor damage on the target wears down its armor first, but never below zero.
            ArmorPenetration -= ArmorDamage;
            if (ArmorPenetration <= 0)
                ArmorPenetration = 0;
        }

        if (ArmorPenetration > 0
            && ArmorBoost >= 0)
        {
            int EffectiveArmor = ArmorPenetration;

            // Any armor boost first raises armor to at least 1000, then piercing is subtracted and
            // the result is multiplied by the boost. Example: armor 300, boost 2, piercing 100
            // gives (1000 − 100) × 2 = 1800.
            if (ArmorBoost > 0
                && EffectiveArmor < 1000)
                EffectiveArmor = 1000;

            EffectiveArmor = EffectiveArmor - AttackingUnitType.ArmorPiercing;

            if (ArmorBoost > 0
                && EffectiveArmor > 0)
            {
                EffectiveArmor *= ArmorBoost;
            }

            if (EffectiveArmor > 0)
            {
                // The floor of one fifth is taken before armor is subtracted, so armor can never
                // reduce a hit below a fifth of its raw value, or below 1.
                int MinimumDamage = FinalAttackPowerResult / 5;
                if (MinimumDamage <= 0) MinimumDamage = 1;

                FinalAttackPowerResult -= EffectiveArmor;

                if (FinalAttackPowerResult < MinimumDamage)
                    FinalAttackPowerResult = MinimumDamage;
            }
        }

        if (FinalAttackPowerResult < 0) FinalAttackPowerResult = 0;

        // The memo is written only for shots with no boost and no armor damage, or when this type
        // has no armor, so unit-specific armor states never overwrite the shared value.
        if (!(ArmorBoost != 0 || ArmorDamage > 0) || this.ArmorRating == 0)
            AttackPowers[(int)AttackingUnitType.Immutable.Type] = FinalAttackPowerResult;

        return FinalAttackPowerResult;
    }

    /// <summary>
    /// Rebuilds the values that depend on the unit-cap scale. MoveSpeed and AttackPower are reset
    /// to base or scaled values on every call, so the doubling in
    /// SetGameOptionBasedValuesAfterUnitScale does not compound. Everything else runs only on first
    /// initialization or when the scale option differs from the one last used.
    /// </summary>
    private void UpdateForCurrentUnitScale(bool IsForFirstInitialization)
    {
        MoveSpeed = Immutable.BaseMoveSpeed;

        // Instakillers take the scaled attack power even when they do not use scaled ship caps.
        if (Immutable.UsesScaledShipCaps
            || Immutable.InstaKillsLowerShips)
        {
            //This logic mirrors what we do in the generic routines. It should ALWAYS mirror it.
            UnitDataScaledStatisticsSet ThisScale =
                            Immutable.scaleAlternatives[(int)Game.Instance.Options.UnitCapScale.Type];

            AttackPower = ThisScale.ScaledAttackPower;
        }
        else
        {
            AttackPower = Immutable.BaseAttackPower;
        }

        if (IsForFirstInitialization
            || unitCapScaleUsedForCurrentState != Game.Instance.Options.UnitCapScale.Type)
        {
            unitCapScaleUsedForCurrentState = Game.Instance.Options.UnitCapScale.Type;

            if (Immutable.UsesScaledShipCaps)
            {
                //This logic mirrors what we do in the generic routines. It should ALWAYS mirror it.
                UnitDataScaledStatisticsSet ThisScale =
                    Immutable.scaleAlternatives[(int)Game.Instance.Options.UnitCapScale.Type];

                MetalCost = ThisScale.ScaledMetalCost;
                // MetalCost just changed, so salvage is recomputed from it.
                SalvageValue = ComputeSalvageValue();

                EnergyUse = ThisScale.ScaledEnergyUse;
                MaxHealth = ThisScale.ScaledMaxHealth;
                RegenPerSecond = ThisScale.ScaledRegenPerSecond;
                GetsEatenPerSecond = ThisScale.ScaledGetsEatenPerSecond;

                ArmorRating = ThisScale.ScaledArmorRating;
                ArmorPiercing = ThisScale.ScaledArmorPiercing;

                ShipCapScale.RawValue = ThisScale.ShipCapScaleRawValue;

                LoneUnitCircularAreaForPurposesOfBoostCapacityCalculation = ThisScale.ScaledLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
                MunitionsBoostCircularArea = ThisScale.ScaledMunitionsBoostCircularArea;
                ShieldBoostCircularArea = ThisScale.ScaledShieldBoostCircularArea;

                Strength = ThisScale.ScaledStrength;
                StrengthIgnoringMark = ThisScale.ScaledStrengthIgnoringMark;
                NumberThatFitInOneStrengthIgnoringMark = ThisScale.ScaledNumberThatFitIntoOneStrengthIgnoringMark;

                //Even if these aren't set in the spreadsheet, update them here
                RegenPerSecond10X = RegenPerSecond * 10;
            }
            // Auto-creation numbers switch to scaled values only for types that create hybrid-hive
            // ships or can create at least one type with scaled ship caps.
            if (AutoCreateAtBuildPointCount > 0
                || AbstractedAutoFactoryBuildPointsPerShip > 0)
            {
                bool IsScalable = false;
                if (Immutable.AutoCreatesShipsOfThisTechLevelForHybridHives > 0)
                    IsScalable = true;
                else if (Immutable.AutoCreatesOutsidePossibilities != null)
                {
                    foreach (ForegroundObjectType OutsidePossibility in Immutable.AutoCreatesOutsidePossibilities)
                    {
                        //Only used for hives; the only unit types that have real auto creation stats are hives
                        if (DatabaseContent.UnitTypes[(int)OutsidePossibility] == null) continue;
                        if (DatabaseContent.UnitTypes[(int)OutsidePossibility].Immutable.UsesScaledShipCaps)
                        {
                            IsScalable = true;
                            break;
                        }
                    }
                }
                if (IsScalable)
                {
                    UnitDataScaledStatisticsSet ThisScale =
                                            Immutable.scaleAlternatives[(int)Game.Instance.Options.UnitCapScale.Type];
                    AutoCreateAtBuildPointCount = ThisScale.ScaledAutoCreateAtBuildPointCount;
                    AbstractedAutoFactoryBuildPointsPerShip = ThisScale.ScaledAbstractedAutoFactoryBuildPointsPerShip;
                    AbstractedAutoFactoryMaxShipsQuasiStored = ThisScale.ScaledAbstractedAutoFactoryMaxShipsQuasiStored;
                    AbstractedAutoFactoryMinimumShipsForSpawn = ThisScale.ScaledAbstractedAutoFactoryMinimumShipsForSpawn;
                }
            }

            //These aren't scaled values, they're just values from the other scaled ones
            if (AbstractedAutoFactoryBuildPointsPerShip != 0
                && AbstractedAutoFactoryMaxShipsQuasiStored != 0)
                AbstractedAutoFactoryMaxBuildPointsStored = AbstractedAutoFactoryBuildPointsPerShip * AbstractedAutoFactoryMaxShipsQuasiStored;

            {
                //Irrespectively of the above, these unit types use these values
                if (Immutable.InstaKillsLowerShips)
                {
                    UnitDataScaledStatisticsSet ThisScale =
                        Immutable.scaleAlternatives[(int)Game.Instance.Options.UnitCapScale.Type];
                    AttackRechargeSeconds = ThisScale.ScaledAttackRechargeSeconds;
                }
            }

            // A non-zero InternalRegenSecondsToTake sets regen so that full health is reached in
            // that many seconds; a negative value uses its magnitude and then flips regen
            // negative, so health drains instead.
            if (Immutable.InternalRegenSecondsToTake != 0)
            {
                int SecondsToMaximumRegeneration = Immutable.InternalRegenSecondsToTake;
                if (SecondsToMaximumRegeneration < 0)
                    SecondsToMaximumRegeneration = -SecondsToMaximumRegeneration;
                SetRegenRate(SecondsToMaximumRegeneration);

                if (Immutable.InternalRegenSecondsToTake < 0)
                {
                    RegenPerSecond = -RegenPerSecond;
                    RegenPerSecond10X = -RegenPerSecond10X;
                }
            }

            // Overrides any scaled value: the eaten amount per second is MaxHealth divided by four
            // minutes' worth of seconds, truncated.
            if (MaxHealth > 0)
            {
                //Just have all units get eaten away to nothing in 4 minutes.
                int SecondsToZeroGasAndMaterials = 4 * Configuration.SecondsPerMinute;
                GetsEatenPerSecond = MaxHealth / SecondsToZeroGasAndMaterials;
            }

            FInt TimeToBuild = Mat.Zero;
            // A cost of 0 or less is treated as 1 for build-rate math, and MetalCost is raised to
            // match below.
            int OldMetalCost = MetalCost;
            if (OldMetalCost <= 0)
                OldMetalCost = 1; //Any construction will get jacked up to at least 1 anyway
            // Directly placed types build for their configured self-build time; a missing or
            // non-positive time is logged.
            if (Immutable.BuiltViaDirectPlacement)
            {
                TimeToBuild = (FInt)Immutable.SelfBuildTime;
                if ( Immutable.SelfBuildTime <= 0 )
                    Debug.Log("Missing SelfBuildTime for " + this.Immutable.Type);
            }
            else
            {
                // Other types take metal cost ÷ (2 × SecondsPerMinute) seconds, or ÷ (8 ×
                // SecondsPerMinute) for the listed mercenaries, and at least one second.
                // BuildMetalPerSecond below therefore equals that divisor unless the one-second
                // floor applied.
                FInt TypicalMinutes = (FInt)(Configuration.SecondsPerMinute * 2);
                switch (Immutable.Type)
                {
                    case ForegroundObjectType.MercenaryFighter:
                    case ForegroundObjectType.MercenaryBomber:
                    case ForegroundObjectType.MercenaryCruiser:
                    case ForegroundObjectType.MercenaryNeinzulEnclaveStarship:
                    case ForegroundObjectType.MercenaryZenithBeamFrigate:
                    case ForegroundObjectType.MercenaryParasite:
                    case ForegroundObjectType.MercenaryEtherJet:
                        TypicalMinutes = (FInt)(Configuration.SecondsPerMinute * 8);
                        break;
                }
                TimeToBuild = OldMetalCost / TypicalMinutes;
                if (TimeToBuild < Mat.One) TimeToBuild = Mat.One;
            }

            BuildSeconds = TimeToBuild;

            if (BuildSeconds == 0)
                Debug.Log("Missing BuildSeconds for " + this.Immutable.Type);

            if (BuildSeconds > 0)
            {
                BuildMetalPerSecond = ((FInt)OldMetalCost) / BuildSeconds;
                // Only true when the original cost was 0 or less, in which case the cost becomes 1
                // and salvage follows it.
                if (OldMetalCost > MetalCost)
                {
                    MetalCost = OldMetalCost;
                    SalvageValue = ComputeSalvageValue();
                }

                if (MetalCost == 0)
                    Debug.Log("Missing BuildPointsMax for " + this.Immutable.Type);
                else
                {
                    if (MetalCost >= 1)
                    {
                        if (MaxHealth == 0)
                            ZenmevelDebugging.ZenmevelDebugLog("ForegroundObjectType." + Immutable.Type + " has no max health defined!", Verbosity.Silent);

                        // Metal lost per point of damage is cost over max health, at least the
                        // smallest FInt step. Example: 3000 metal and 1500 health gives 2.
                        BuildMetalLostPerHitPoint = ((FInt)MetalCost) / ((FInt)MaxHealth);
                        if (BuildMetalLostPerHitPoint < FInt.Smallest)
                            BuildMetalLostPerHitPoint = FInt.Smallest;
                    }
                    else
                        BuildMetalLostPerHitPoint = FInt.Zero;
                    if (CanBeRepaired
                        && TimeToBuild > 0)
                    {
                        // Repair spends metal at the build rate, times the repair cost multiplier.
                        RepairMetalPerSecond = BuildMetalPerSecond;
                        if (Immutable.RepairCostMultiplier != Mat.One)
                        {
                            RepairMetalPerSecond *= Immutable.RepairCostMultiplier;
                        }

                        // Repair restores full health in a quarter of the build time once the
                        // build takes at least 4 seconds. Example: 20 seconds and 1000 health
                        // gives 200 health per second.
                        if (TimeToBuild >= 4)
                            TimeToBuild = TimeToBuild / 4;

                        RepairHealthPerSecond = (FInt)MaxHealth / TimeToBuild;
                        if (RepairMetalPerSecond == FInt.Zero
                            && Immutable.RepairCostMultiplier != FInt.Zero)
                            Debug.Log("Missing repair costs for " + Immutable.Type + ": " + RepairMetalPerSecond.ToDoubleNonSim());
                    }
                }
            }

            // Repair speed is capped at 100000 health per second.
            if (RepairHealthPerSecond > 100000)
                RepairHealthPerSecond = (FInt)100000;

            // Units that cannot be repaired get infinite engine health.
            if (!CanBeRepaired)
                EngineHealth = ForegroundObject.INFINITE_ENGINE_HEALTH;

            if (EngineHealth > 0
                && EngineHealth < ForegroundObject.INFINITE_ENGINE_HEALTH)
            {
                // Finite engines repair half their engine health per second, at least 60. Example:
                // 100 gives 50, raised to 60; 400 gives 200.
                SelfEngineRepairPerSecond = ((FInt)EngineHealth / (FInt)10) * 5;
                if (SelfEngineRepairPerSecond < 60) SelfEngineRepairPerSecond = (FInt)60;
            }

            // Low-power mode uses a tenth of normal energy for types that support it, but at least
            // 1 if any energy is used. Example: 25 becomes 2.
            LowPowerEnergyUse = Immutable.UsesLessEnergyInLowPowerMode ? ((FInt)EnergyUse / (FInt)10).IntValue : EnergyUse;
            if (LowPowerEnergyUse <= 0 && EnergyUse > 0)
                LowPowerEnergyUse = 1;

            // Scaled types, and types without a positive starting health, start at full health.
            if (StartingHealth <= 0
                || Immutable.UsesScaledShipCaps)
                StartingHealth = MaxHealth;

            // A renderer is created if none exists because measuring the cost text needs one, even
            // when this runs before the UI is set up.
            if ( Game.Instance.renderer == null )
                Game.Instance.renderer = new UnityRenderer();
            MetalCostString = MetalCost.ToString("#,##0");
            MetalCostStringWidth = Game.Instance.renderer.MeasureGUIText(MetalCostString, FontType.MediumInfo).Width;
            MetalCostPerSecondString = "(" + (Mathf.RoundToInt(BuildMetalPerSecond.ToFloatNonSim())).ToString("#,##0") + Language.PerSecond + ")";

            // Armored types store sqrt(100 × armor) and an armor-healing rate of armor ÷ 600, each
            // at least 1. Example: armor 1200 gives 346 and 2.
            if (ArmorRating > 0)
            {
                SquareRootOf100TimesArmorRating = Mat.Sqrt((FInt)ArmorRating * (FInt)100).IntValue;
                if (ArmorRating >= 1
                    && SquareRootOf100TimesArmorRating < 1)
                    SquareRootOf100TimesArmorRating = 1;
                ArmorDamageHealedPerSecond = ArmorRating / 600;
                if (ArmorDamageHealedPerSecond < 1)
                    ArmorDamageHealedPerSecond = 1;
            }

            if (Immutable.UsesScaledShipCaps)
                ArmorRatingAgainstNonScaledAttackers = (int)(ArmorRating * FInt.FromParts(0, 500));
            else
                ArmorRatingAgainstNonScaledAttackers = ArmorRating;
        }
    }

    /// <summary>
    /// Convenience overload for normal building queries.
    /// </summary>
    public int GetShipCapRemaining(Planet Planet)
    {
        return GetShipCapRemaining(Planet, true);
    }
    /// <summary>
    /// Returns how many more of this type the owner may build. Per-planet types count their own
    /// units on the given planet. Capped types subtract owned units, plus units of the auto-built
    /// type, from GetEffectiveShipCap; on a planet they are further limited by the combined-count
    /// rule. Types with neither rule, or with caps turned off in the options, get 10000.
    /// </summary>
    public int GetShipCapRemaining(Planet Planet, bool IsForNormalBuildingPurposes)
    {
        if (Immutable.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld != ForegroundObjectType.None)
        {
            if (this.Player != null)
            {
                if (!GetDoesPlayerTeamHaveAnyOfThisFabricator(this.PlayerNumber, this.Immutable.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld))
                    return 0;
            }
        }

        if (Immutable.HumanPerPlanetShipCap >= 0)
        {
            // Per-planet cap: the same scale shifts as in GetEffectiveShipCap, then multiplied by
            // home command stations (except for energy collectors) and reduced by each unit of
            // this type owned by this player on the planet. Example: 8 at Normal is 4, two
            // stations make 8, three present leave 5.
            int PerPlanetShipCap = Immutable.HumanPerPlanetShipCap;
            if (Immutable.UsesScaledShipCaps)
            {
                switch (Game.Instance.Options.UnitCapScale.Type)
                {
                    case UnitCapScaleType.High:
                        break;
                    case UnitCapScaleType.Normal:
                        PerPlanetShipCap = PerPlanetShipCap >> 1;
                        break;
                    case UnitCapScaleType.Low:
                        PerPlanetShipCap = PerPlanetShipCap >> 2;
                        break;
                    case UnitCapScaleType.UltraLow:
                        PerPlanetShipCap = PerPlanetShipCap >> 3;
                        break;
                }
            }

            // With no planet the unreduced allowance is returned; with a planet, Player must be
            // set because its station count and number are read.
            if (Planet != null)
            {
                if (this.Immutable.Type != ForegroundObjectType.EnergyCollector && this.Player.CommandStationsHome.Count > 0)
                    PerPlanetShipCap = PerPlanetShipCap * this.Player.CommandStationsHome.Count;
                for (int i = 0; i < Planet.FgPerPlanetShipCapUnits.Count; i++)
                {
                    ForegroundObject Unit = Planet.FgPerPlanetShipCapUnits[i];
                    if (Unit.UnitData.Immutable.Type != this.Immutable.Type) continue;
                    if (Unit.UnitData.Player.Number != this.Player.Number) continue;
                    //This unit uses a per-planet ship cap, and one is present?
                    PerPlanetShipCap--;
                }
                if (PerPlanetShipCap < 0)
                    PerPlanetShipCap = 0;
            }

            return PerPlanetShipCap;
        }
        else if (Immutable.UsesShipCap
            && Game.Instance.Options.UseShipCap)
        {
            // The flag is inverted into GetEffectiveShipCap's comparison flag. The difference is
            // not clamped, so it is negative when more exist than the cap allows.
            int ShipsRemaining = GetEffectiveShipCap(Planet, !IsForNormalBuildingPurposes) - this.Player.GetUnitTypeCount(Immutable.Type);

            if (Immutable.AutoBuildsLimitedToTypeWhenComplete)
                ShipsRemaining -= this.Player.GetUnitTypeCount(Immutable.BuildLimitedToType);

            if (this.Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist != null
                && Planet != null)
            {
                int ThesePresent = 0;
                for (int i = 0; i < Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist.Length; i++)
                {
                    ThesePresent += Planet.GetCountOfType(Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist[i]);
                }

                // Allowance comes from the per-tier table indexed by the planet's development
                // level; a missing table or an out-of-range level allows none. Example: allowance
                // 3 with 1 present permits 2, so a remaining cap of 5 becomes 2.
                int MaxNumberAllowed = 0;
                if (Immutable.AllowedCombinedNumberOfRestrictedTypesByDevelopmentTier != null)
                {
                    int PlanetDevelopmentTier = Planet.DevelopmentLevel;
                    if (PlanetDevelopmentTier >= 0
                     && PlanetDevelopmentTier < Immutable.AllowedCombinedNumberOfRestrictedTypesByDevelopmentTier.Length)
                        MaxNumberAllowed = Immutable.AllowedCombinedNumberOfRestrictedTypesByDevelopmentTier[PlanetDevelopmentTier];
                }

                int AllowableAdditionalNumberPresent = MaxNumberAllowed - ThesePresent;
                if (AllowableAdditionalNumberPresent < 0)
                    AllowableAdditionalNumberPresent = 0;

                if (ShipsRemaining > AllowableAdditionalNumberPresent)
                    ShipsRemaining = AllowableAdditionalNumberPresent;
            }

            return ShipsRemaining;
        }
        else
            return 10000;
    }

    /// <summary>
    /// True when the fabricator type is hacked, or when any player on the given player's team owns
    /// a fabricator of that type.
    /// </summary>
    public static bool GetDoesPlayerTeamHaveAnyOfThisFabricator(int PlayerNumber, ForegroundObjectType FabricatorType)
    {
        if (HackingLogic.Instance.HackedConstructorTypes.Contains(FabricatorType)) return true;

        bool Result = false;
        foreach (Player p in Game.Instance.players)
        {
            if (!Player.AreSameTeam(p.Number, PlayerNumber))
                continue;
            for (int i = 0; i < p.Fabricators.Count; i++)
            {
                ForegroundObject Unit = p.Fabricators[i];
                if (Unit.UnitData.Immutable.Type != FabricatorType)
                    continue;
                Result = true;
                break;
            }
        }
        return Result;
    }

    /// <summary>
    /// Count of this type plus the auto-built type, which together use the same cap; needs Player
    /// set.
    /// </summary>
    public int ShipCapUsed
    {
        get
        {
            int UsedAlready = this.Player.GetUnitTypeCount(Immutable.Type);
            if (Immutable.AutoBuildsLimitedToTypeWhenComplete)
                UsedAlready += this.Player.GetUnitTypeCount(Immutable.BuildLimitedToType);
            return UsedAlready;
        }
    }

    /// <summary>
    /// Same count for the player this process shows the UI for, or 0 when there is none; for
    /// display only.
    /// </summary>
    public int ShipCapUsedByLocalPlayer_NonSimOnly
    {
        get
        {
            Player LocalPlayer = Game.Instance.GetLocalPlayer(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
            if (LocalPlayer == null) return 0;
            int UsedAlready = LocalPlayer.GetUnitTypeCount(Immutable.Type);
            if (Immutable.AutoBuildsLimitedToTypeWhenComplete)
                UsedAlready += LocalPlayer.GetUnitTypeCount(Immutable.BuildLimitedToType);
            return UsedAlready;
        }
    }

    /// <summary>
    /// Applies option-dependent adjustments. Fast and Dangerous doubles speed and attack, Blitz
    /// quadruples speed and doubles attack. Golem energy, broken-golem metamorphosis progress and
    /// spirecraft repairability follow the minor-faction options. Must run after
    /// UpdateForCurrentUnitScale, which resets the speed and attack this doubles. Energy and
    /// AI-progress values are reassigned from base values rather than multiplied in place.
    /// </summary>
    public void SetGameOptionBasedValuesAfterUnitScale()
    {
        switch (Game.Instance.Options.CurrentCombatStyle)
        {
            case CombatStyle.Normal:
                break;
            case CombatStyle.FastAndDangerous:
                if ( !Immutable.SpeedDoesNotScaleUpWithCombatStyle )
                    MoveSpeed = MoveSpeed << 1;
                AttackPower += AttackPower;
                break;
            case CombatStyle.Blitz:
                if (!Immutable.SpeedDoesNotScaleUpWithCombatStyle)
                    MoveSpeed = MoveSpeed << 2;
                AttackPower += AttackPower;
                break;
        }
        AttackPower2x = AttackPower + AttackPower;

        // Overkill estimate: vampires add AttackPower2x ÷ (10 ÷ recharge seconds), and positive
        // internal regen adds RegenPerSecond10X. Example: attack 100 and recharge 2 give 200 ÷ 5 =
        // 40.
        EnemiesWillOverkillBy = 0;
        if ( Immutable.IsVampire )
            EnemiesWillOverkillBy += (AttackPower2x / ((FInt)10 / (FInt)AttackRechargeSeconds)).IntValue;
        if ( Immutable.InternalRegenSecondsToTake > 0 )
            EnemiesWillOverkillBy += RegenPerSecond10X;

        bool OasisCyberNode = Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.BrokenGolemsHard] >= 1;
        bool BotnetCyberNode = Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.BotnetGolemHard] >= 1;
        bool Universal = Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.BrokenGolemsModerate] >= 1;

        // Golems outside that expansion use ten times base energy when their cyber-node option is
        // on: the botnet golem follows the botnet option, every other golem the broken-golems hard
        // option.
        if ( Immutable.ShipType == ShipType.Golem
            && Immutable.AssociatedExpansion != Expansion.DestroyerOfWorlds )
        {
            if (Immutable.Type == ForegroundObjectType.BotnetGolem)
            {
                if (BotnetCyberNode)
                    EnergyUse = Immutable.BaseEnergyUse * 10;
                else
                    EnergyUse = Immutable.BaseEnergyUse;
            }
            else
            if (OasisCyberNode )
                EnergyUse = Immutable.BaseEnergyUse * 10;
            else
                EnergyUse = Immutable.BaseEnergyUse;
        }
        // Broken golems cause AI progress on metamorphosis only when their matching option is on,
        // and never in that expansion.
        if ( Immutable.ShipType == ShipType.BrokenGolem )
        {
            if ( Immutable.AssociatedExpansion == Expansion.DestroyerOfWorlds )
                PositiveAIProgressionOnMetamorphosis = 0;
            else if (Immutable.Type == ForegroundObjectType.BotnetGolemBroken)
            {
                if (BotnetCyberNode)
                    PositiveAIProgressionOnMetamorphosis = Immutable.BasePositiveAIProgressionOnMetamorphosis;
                else
                    PositiveAIProgressionOnMetamorphosis = 0;
            }
            else
            if (OasisCyberNode)
                PositiveAIProgressionOnMetamorphosis = Immutable.BasePositiveAIProgressionOnMetamorphosis;
            else
                PositiveAIProgressionOnMetamorphosis = 0;
        }

        // With the broken-golems moderate option on, spirecraft cannot be repaired or regenerated
        // and use five times base energy; otherwise they take base values again.
        if (Immutable.IsSpirecraft)
        {
            EnergyUse = Immutable.BaseEnergyUse;
            if (Universal)
            {
                CanBeRepaired = false;
                CanBeRegenerated = false;
                EnergyUse *= 5;
            }
            else
            {
                CanBeRepaired = Immutable.BaseCanBeRepaired;
                CanBeRegenerated = Immutable.BaseCanBeRegenerated;
            }
        }
    }

    /// <summary>
    /// Sets regen so that MaxHealth is restored in SecondsToTake seconds, at least 1 per second.
    /// Example: 1000 health over 300 seconds gives 3, and 30 for the ten-times value.
    /// </summary>
    public void SetRegenRate(int SecondsToTake)
    {
        RegenPerSecond = ((FInt)MaxHealth / (FInt)SecondsToTake).IntValue;
        if (RegenPerSecond < 1)
            RegenPerSecond = 1;
        RegenPerSecond10X = RegenPerSecond * 10;
    }

    /// <summary>
    /// Replays setup after options or ownership change. The scale update must come before the
    /// option adjustments, which double the speed and attack it resets, and before the ship cap,
    /// which reads ShipCapScale. The cached text lines are dropped and the icons are refreshed for
    /// a possibly new color.
    /// </summary>
    public void PerformAnyNecessaryReinitialization()
    {
        ResetInternalValues();
        UpdateForCurrentUnitScale(false);
        SetGameOptionBasedValuesAfterUnitScale();
        ComputeEffectiveShipCap();
        ResetTextLines();
        SetFarZoomIcon();
    }

    /// <summary>
    /// The owner icon is rebuilt only when missing or when its color no longer matches; the
    /// minor-faction icon is made once. Types that skip colorization use white.
    /// </summary>
    public void SetFarZoomIcon()
    {
        Color c = (Immutable.SkipFarZoomColorization ? ColorMath.White : GetPlayerColor(false));
        if ( PlayerFarZoomIcon == null
            || PlayerFarZoomIcon.IconColor != c )
        {
            PlayerFarZoomIcon = SetFarZoomIconInner(c);
        }

        if ( MinorFactionFarZoomIcon == null )
            MinorFactionFarZoomIcon = SetFarZoomIconInner(GetPlayerColor(true));
    }
    /// <summary>
    /// Returns the shared icon for this type and color from a static table keyed by color, creating
    /// and registering it on first use. Returns null when the static tables are not ready or the
    /// type has no animator.
    /// </summary>
    private FarZoomIcon SetFarZoomIconInner(Color playerColor)
    {
        if ( ForegroundObject.ColorTypeFarZoomIcons == null
            || ForegroundObject.ShipLevelImages == null )
            return null;
        if (!ForegroundObject.ColorTypeFarZoomIcons.ContainsKey(playerColor))
            ForegroundObject.ColorTypeFarZoomIcons[playerColor] = new FarZoomIcon[UnitTypeSlotCount];
        FarZoomIcon[] playerIcons = ForegroundObject.ColorTypeFarZoomIcons[playerColor];
        if (playerIcons == null) return null;

        if (Immutable == null || Immutable.Animator == null) return null;

        if (playerIcons[(int)Immutable.Type] == null) {
            GameImage extraFarZoomBikeOverlay = null;
            int extraFarZoomYOffset = 0;
            if (Immutable.NicheImage != null)
            {
                extraFarZoomBikeOverlay = Immutable.NicheImage;
                extraFarZoomYOffset = Immutable.NicheImageYOffsetOnFullsize;
            } else if (Immutable.ShipLevel > 0 && !Immutable.OmitMarkNumerals)
            {
                if ( Immutable.ShipLevel > 1
                    || ! Game.Instance.GameSettings.OmitMarkINumerals )
                    extraFarZoomBikeOverlay = ForegroundObject.ShipLevelImages[Immutable.ShipLevel];
            }
            FarZoomIcon newIcon = FarZoomIcon.GetFarZoomIcon(playerColor, Immutable.Animator.FarZoomBorderImage, Immutable.Animator.FarZoomImage,
                extraFarZoomBikeOverlay, extraFarZoomYOffset);
            playerIcons[(int)Immutable.Type] = newIcon;
            ForegroundObject.AllFarZoomIcons.Add(newIcon);
        }
        return playerIcons[(int)Immutable.Type];
    }

    /// <summary>
    /// Kill bonus scaled by the hardest AI difficulty: 9 or more halves it, 8 or more takes three
    /// quarters (times three, shifted right twice). Example: 20 becomes 10 or 15.
    /// </summary>
    public int GetEffectiveKillNegativeAIP()
    {
        if (Immutable.KillNegativeAIProgression == 0) return 0;
        
        int Result = Immutable.KillNegativeAIProgression;
        FInt HighestAIPDifficulty = Player.GetHighestAIPlayerDifficulty();
        if (HighestAIPDifficulty >= (FInt)9)
        {
            Result = Result >> 1;
        }
        else if (HighestAIPDifficulty >= (FInt)8)
        {
            Result = Result + Result + Result;
            Result = Result >> 2;
        }
        return Result;
    }

    public bool GetEffectiveHasCostLine()
    {
        if (!Immutable.GetEffectiveHasCostLine()) return false;

        return true;
    }

    /// <summary>
    /// Follows the chain of superseding techs for a hero ship's module, returning the furthest
    /// module the owner can use. Each step needs the owner to meet the module's prerequisite and to
    /// have unlocked the superseding tech. The replacement is the first database type that has that
    /// tech as prerequisite, the same special module type and a mountable slot. Non-hero ships and
    /// unmountable modules return the input.
    /// </summary>
    public ForegroundObjectType GetAutoUpgradeModuleTypeForBaseModuleType(ForegroundObjectType ModuleType)
    {
        if (!Immutable.IsHeroShip) return ModuleType;
        if (!GetCanMountModuleAtAll(ModuleType)) return ModuleType;

        ForegroundUnitTypeImmutable ProspectiveUpgrade = DatabaseContent.ImmutableUnitTypes[(int)ModuleType];
        Player p = this.Player;
        if (!ProspectiveUpgrade.GetDoesPlayerHavePrerequisite(p)) return ModuleType;

        Tech SupersedingTech = ProspectiveUpgrade.HeroModulesOnly_GetSupersedingTech();
        if (SupersedingTech == null) return ModuleType;
        if (!p.UnlockedTechTypes.Contains(SupersedingTech.Type)) return ModuleType;

        ForegroundObjectType NewAttemptedType = ForegroundObjectType.None;
        foreach (var t in DatabaseContent.ImmutableUnitTypes)
        {
            if (t == null) continue;

            if (t.Prerequisite != SupersedingTech.Type) continue;

            if (t.SpecialModuleType != ProspectiveUpgrade.SpecialModuleType) continue;

            if (!GetCanMountModuleAtAll(t.Type)) continue;

            NewAttemptedType = t.Type;
            break;
        }

        if (NewAttemptedType == ForegroundObjectType.None) return ModuleType;

        // Recursion continues from the upgrade and stops at the first module without a usable
        // superseding tech.
        return GetAutoUpgradeModuleTypeForBaseModuleType(NewAttemptedType);
    }

    public bool GetCanMountModuleAtAll(ForegroundObjectType ModuleType)
    {
        // A type without attachment points can mount nothing; otherwise any point that accepts the
        // module suffices.
        if (Immutable.ShipAttachmentPoints == null) return false;

        for (int i = 0; i < Immutable.ShipAttachmentPoints.Length; i++)
        {
            ShipAttachmentPoint Point = Immutable.ShipAttachmentPoints[i];
            if (!Point.CanMountModule(ModuleType)) continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A positive special cost overrides everything; otherwise Strength divided by the usefulness
    /// multiplier when it is positive, and at least 1. Example: strength 10 and usefulness 2 give
    /// 5.
    /// </summary>
    public FInt GetCostForAIWave()
    {
        if (Immutable.SpecialStrengthCostForWave > Mat.Zero)
            return Immutable.SpecialStrengthCostForWave;

        FInt ReturnValue = this.Strength;
        if (Immutable.UsefulnessInAIWaveMultiplier > Mat.Zero)
            ReturnValue /= Immutable.UsefulnessInAIWaveMultiplier;

        //Don't want a 0 cost.
        if (ReturnValue <= Mat.Zero)
            ReturnValue = Mat.One;

        return ReturnValue;
    }

    /// <summary>
    /// Salvage is MetalCost times the efficiency, or times a fixed small fraction for types that
    /// scrap inefficiently, truncated to an integer.
    /// </summary>
    private int ComputeSalvageValue()
    {
        FInt ReturnValue = MetalCost;

        if (this.Immutable.ScrapsInefficiently)
            ReturnValue *= FInt.FromParts(0, 1);
        else
            ReturnValue *= this.Immutable.SalvageEfficiency;

        return ReturnValue.IntValue;
    }
}
