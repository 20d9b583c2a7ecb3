public partial class InGameStatsWindow : AbstractZenmevelWindow {
    public void ExportBalanceStatisticsForSelectedSet() {
        // Returns before any CSV text is built when there are no reference opponents, so an empty
        // or null list writes no file at all.
        if (referencePossibleOpponentsData == null || referencePossibleOpponentsData.Count <= 0) 
            return;

        // The header row is built first, and each name below must stay in the same position as the
        // value appended for it in the row loop. Adding or moving a column means changing both
        // places in step, or every later cell shifts under the wrong heading.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("OrderAdded");
        stringBuilder.Append(',').Append("ObjectType");
        stringBuilder.Append(',').Append("ShortName");
        stringBuilder.Append(',').Append("WaveName");
        stringBuilder.Append(',').Append("MarkLevel");
        stringBuilder.Append(',').Append("EventAttackSubTier");
        stringBuilder.Append(',').Append("EventAttackTier");
        stringBuilder.Append(',').Append("EventAttackCost");

        stringBuilder.Append(',').Append("MetalCost");
        stringBuilder.Append(',').Append("SalvageValue");
        stringBuilder.Append(',').Append("RelativeStrength");
        stringBuilder.Append(',').Append("RelativeStrengthComputationType");

        stringBuilder.Append(',').Append("HullType");
        stringBuilder.Append(',').Append("CapHealth");
        stringBuilder.Append(',').Append("Armor");
        stringBuilder.Append(',').Append("MovementSpeed");
        stringBuilder.Append(',').Append("CapMetalCost");
        stringBuilder.Append(',').Append("CapEnergyCost");
        stringBuilder.Append(',').Append("AttackRange");
        stringBuilder.Append(',').Append("ArmorPiercing");
        stringBuilder.Append(',').Append("BaseShotPower");
        stringBuilder.Append(',').Append("MinimumSpecialMultiplier");

        stringBuilder.Append(',').Append("TargetsHitPerShot");
        stringBuilder.Append(',').Append("ShotsPerSalvo");
        stringBuilder.Append(',').Append("SecondsPerSalvo");
        stringBuilder.Append(',').Append("ShipCap");
        stringBuilder.Append(',').Append("BaseDPS");

        stringBuilder.Append(',').Append("HighestBonus");
        stringBuilder.Append(',').Append("BonusesSame?");
        stringBuilder.Append(',').Append("BonusNames");

        stringBuilder.Append(',').Append("MaximumSpecialMultiplier");
        stringBuilder.Append(',').Append("MaxDPS");
        
        stringBuilder.Append(',').Append("ShipRadius");
        stringBuilder.Append(',').Append("CounterShooterRadius");
        stringBuilder.Append(',').Append("MountableModuleTypes");

        // A single list is reused for every row and cleared before each unit's hull-type scan, so
        // no bonus names leak from one row into the next.
        System.Collections.Generic.List<HullType> bonusHullTypes = new System.Collections.Generic.List<HullType>();
        for (int index = 0; index < this.referencePossibleOpponentsData.Count; ++index) {
            InGameStatsWindow.ReferenceCombatMatchupLineItem combatMatchupLineItem = this.referencePossibleOpponentsData[index];
            // Entries whose prototype slot is null are skipped before AppendLine, so they leave no
            // blank row. Each row starts with its own line break, so the text ends after the last
            // row without a trailing newline.
            if (DatabaseContent.FgPrototypes[(int) combatMatchupLineItem.OpponentType] == null)
                continue;

            stringBuilder.AppendLine();
            ForegroundUnitType unitData = DatabaseContent.FgPrototypes[(int) combatMatchupLineItem.OpponentType].UnitData;
            // The effective ship cap turns per-ship figures into whole-cap totals for health,
            // metal cost, energy cost and DPS. For example, 200000 health times a cap of 50 gives
            // a CapHealth of 10000000.
            int effectiveShipCap = unitData.GetEffectiveShipCap(null, true);
            int pickCost = 0;

            // The first column is the numeric value of the object type enum, and the second column
            // is the same value's name.
            stringBuilder.Append((int) unitData.Immutable.Type);
            stringBuilder.Append(',').Append(unitData.Immutable.Type.ToString());
            stringBuilder.Append(',').Append(unitData.Immutable.ShortName);
            stringBuilder.Append(',').Append(unitData.Immutable.WaveName);
            stringBuilder.Append(",").Append(unitData.Immutable.ShipLevel);

            // Units flagged this way get three empty cells in place of sub-tier, tier and cost, so
            // the columns after them stay aligned with the header.
            if (unitData.Immutable.IsNotEligibleForExosDespiteHavingAnEventAttackTier) {
                stringBuilder.Append(",").Append("");
                stringBuilder.Append(",").Append("");
                stringBuilder.Append(",").Append("");
            }
            else {
                stringBuilder.Append(",").Append(unitData.Immutable.EventAttackSubTier);
                stringBuilder.Append(",").Append(unitData.Immutable.EventAttackTier);
                stringBuilder.Append(",").Append(EventAttackLogic.GetReferenceCostForTier(
                    unitData.Immutable.EventAttackTier, unitData.Immutable.EventAttackSubTier));
            }

            stringBuilder.Append(",").Append(unitData.MetalCost);
            stringBuilder.Append(",").Append(unitData.SalvageValue);
            // The "0.####" format keeps at most four decimals and drops trailing zeros, so 1.23456
            // is written as 1.2346 and 2 is written as 2.
            stringBuilder.Append(",").Append(unitData.Strength.ToDoubleNonSim().ToString("0.####"));
            stringBuilder.Append(',').Append(unitData.Immutable.StrengthComputationType.ToString());

            stringBuilder.Append(",").Append(unitData.Immutable.HullType.ToString());

            // With MaxHealth 200000 and cap 50, capHealth is 10000000. That value meets the
            // 8750000 threshold but not 12500000, so its health pick cost is 0.
            int capHealth = unitData.MaxHealth * effectiveShipCap;
            stringBuilder.Append(',').Append(capHealth);
            int healthPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.CapHealth, capHealth);
            pickCost += healthPickCost;

            int armorRating = unitData.ArmorRating;
            stringBuilder.Append(',').Append(armorRating);
            int armorPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.ArmorRating, armorRating);
            pickCost += armorPickCost;

            int moveSpeed = unitData.MoveSpeed;
            stringBuilder.Append(',').Append(moveSpeed);
            int speedPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.MoveSpeed, moveSpeed);
            pickCost += speedPickCost;

            // Metal is scored on the whole-cap total, and in GetPickCostForStatValue higher totals
            // give lower, and then negative, pick costs.
            int capMetalCost = unitData.MetalCost * effectiveShipCap;
            stringBuilder.Append(',').Append(capMetalCost);
            int metalPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.CapMetalCost, capMetalCost);
            pickCost += metalPickCost;

            int energyUse = unitData.EnergyUse;
            int capEnergyCost = energyUse * effectiveShipCap;
            stringBuilder.Append(',').Append(capEnergyCost);
            // The doubling happens after the CSV cell is written, so the file shows the real cap
            // energy cost and only the pick-cost lookup sees the doubled value. A level-1 fighter
            // with a cap energy of 4000 would score 9, but it is looked up at 8000 and scores 3.
            if (unitData.Immutable.ShipLevel == 1 && (unitData.Immutable.ShipType == ShipType.Fighter || unitData.Immutable.ShipType == ShipType.Bomber || unitData.Immutable.ShipType == ShipType.Cruiser || DatabaseContent.BonusShipTypeDictionary[(int) unitData.Immutable.ShipType]))
                capEnergyCost <<= 1;
            int energyPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.CapEnergyCost, capEnergyCost);
            pickCost += energyPickCost;

            int attackRange = unitData.Immutable.AttackRange;
            stringBuilder.Append(',').Append(attackRange);
            int rangePickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.AttackRange, attackRange);
            pickCost += rangePickCost;

            int armorPiercing = unitData.ArmorPiercing;
            stringBuilder.Append(',').Append(armorPiercing);
            int piercingPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.ArmorPiercing, armorPiercing);
            pickCost += piercingPickCost;

            stringBuilder.Append(',').Append(unitData.Immutable.BaseAttackPower);
            stringBuilder.Append(',').Append(unitData.Immutable.MinimumAttackMultiplier);

            int shotTypeBaseValue;
            int effectiveShotBranches;
            ForegroundObjectType specialAttackForShotType;
            int shotTypeExtraValue;
            // Only effectiveShotBranches from this lookup feeds the figures below; the other out
            // values are not read again in this method.
            ForegroundUnitTypeImmutable.GetShotTypeData(unitData.Immutable.ShotType,
                out shotTypeBaseValue, out effectiveShotBranches, out specialAttackForShotType, out shotTypeExtraValue);
            // Targets hit per shot comes from the first case that applies. An explicit
            // MaximumTargetsHit wins, then 1 plus the shot branches (2 branches give 3), then, for
            // units where ExplosionsEqualsDeath is set, 1 plus the secondary shots, or 200 when
            // there are none. Otherwise it stays 1.
            int targetsHitPerShot = 1;
            if (unitData.Immutable.MaximumTargetsHit != 0)
                targetsHitPerShot = unitData.Immutable.MaximumTargetsHit;
            else if (effectiveShotBranches > 0)
                targetsHitPerShot = 1 + effectiveShotBranches;
            else if (unitData.Immutable.ExplosionsEqualsDeath)
                targetsHitPerShot = unitData.Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0) <= 0 ? 200 : 1 + unitData.Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0);
            // Secondary shots add to the salvo only when ExplosionsEqualsDeath is not set, because
            // for those units they were already counted as extra targets above. When no secondary
            // shots apply, a beam width other than 1 replaces the salvo count, so a 3-beam weapon
            // gives 3.
            int shotsPerSalvo = 1;
            if (!unitData.Immutable.ExplosionsEqualsDeath && unitData.Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0) != 0)
                shotsPerSalvo += unitData.Immutable.GetEffectiveNumberOfSecondaryShots(Mat.Zero, 0);
            else if (unitData.Immutable.BeamWeaponWidthInBeams != 1)
                shotsPerSalvo = unitData.Immutable.BeamWeaponWidthInBeams;
            stringBuilder.Append(',').Append(targetsHitPerShot);
            stringBuilder.Append(',').Append(shotsPerSalvo);
            stringBuilder.Append(',').Append(unitData.Immutable.BaseAttackRechargeSeconds);
            stringBuilder.Append(',').Append(effectiveShipCap);

            // Base DPS is attack power times cap times shots per salvo times targets, divided by
            // the recharge time. For example, 1000 power, cap 10, 2 shots, 3 targets and 2 seconds
            // give 30000. A recharge of zero skips the division and leaves the per-salvo total.
            FInt baseDps = (FInt) (unitData.AttackPower * effectiveShipCap);
            baseDps *= (FInt) shotsPerSalvo;
            baseDps *= (FInt) targetsHitPerShot;
            if (unitData.AttackRechargeSeconds != 0)
                baseDps /= (FInt) unitData.AttackRechargeSeconds;

            // highestBonus starts at 1, so bonuses below 1 never lower it. firstNonStandardBonus
            // uses -1 to mean that no bonus other than 1 has been seen yet. bonusesSame stays true
            // when every bonus other than 1 is equal, including when there are none.
            FInt highestBonus = Mat.One;
            bonusHullTypes.Clear();
            FInt firstNonStandardBonus = Mat.NegativeOne;
            bool bonusesSame = true;
            int statPickCost;
            // The loop steps through HullType values from Scout while the integer value is below
            // 17. Any value without a mapped category gets BalanceCategory.None, which adds 0 to
            // the pick cost.
            for (HullType hullType = HullType.Scout; (int) hullType < 17; ++hullType) {
                FInt attackAgainstHullTypeBonus = unitData.Immutable.AttackAgainstHullTypeBonuses[(int) hullType];
                if (highestBonus < attackAgainstHullTypeBonus)
                    highestBonus = attackAgainstHullTypeBonus;
                // Bonuses are scored as tenths and truncated, so 2.5 becomes 25 and 1.05 becomes
                // 10. Any value of 10 or below, meaning a bonus of 1.0 or less, costs nothing in
                // the CapDPSVs categories.
                int bonusTimesTen = (attackAgainstHullTypeBonus * 10).IntValue;
                statPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.GetBalanceCategoryForDPSVs(hullType), bonusTimesTen);
                pickCost += statPickCost;
                // Only bonuses strictly above 1 are named in the BonusNames column. A bonus below
                // 1 still counts toward bonusesSame, because it is not equal to 1.
                if (attackAgainstHullTypeBonus > Mat.One)
                    bonusHullTypes.Add(hullType);
                if (attackAgainstHullTypeBonus != Mat.One) {
                    // The first bonus other than 1 only sets the reference value; every later
                    // bonus other than 1 is compared against it.
                    if (firstNonStandardBonus == Mat.NegativeOne) {
                        firstNonStandardBonus = attackAgainstHullTypeBonus;
                        continue;
                    }
                    if (firstNonStandardBonus != attackAgainstHullTypeBonus)
                        bonusesSame = false;
                }
            }
            // The integer base DPS is divided by 3 for turrets, using integer division, before it
            // is scored and passed to GetAllowedBonusForBaseDPS. The CSV columns below still use
            // the undivided baseDps.
            int baseDamage = baseDps.IntValue;
            if (unitData.Immutable.IsTurret)
                baseDamage /= 3;

            // The BaseDPS column is baseDps scaled by MinimumAttackMultiplier and truncated. The
            // BaseDamage pick cost instead uses the unscaled baseDamage, at one point per full
            // 1000, so 30000 scores 30.
            stringBuilder.Append(',').Append((baseDps * (FInt) unitData.Immutable.MinimumAttackMultiplier).IntValue);
            statPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.BaseDamage, baseDamage);
            pickCost += statPickCost;
            stringBuilder.Append(',').Append(highestBonus.ReadableString);
            // The highest bonus is scored in tenths as well; for example, 2.0 becomes 20, which
            // meets 19 and scores 12.
            statPickCost = InGameStatsWindow.GetPickCostForStatValue(InGameStatsWindow.BalanceCategory.HighestBonus, (highestBonus * 10).IntValue);
            pickCost += statPickCost;
            stringBuilder.Append(',');
            if (bonusesSame) stringBuilder.Append("TRUE"); else stringBuilder.Append("FALSE");
            // Sorting by enum value gives a stable order. Joining the names with ';' keeps the
            // whole list inside one CSV cell, since commas separate the columns.
            bonusHullTypes.Sort();
            stringBuilder.Append(',');
            for (int index1 = 0; index1 < bonusHullTypes.Count; ++index1) {
                if (index1 > 0)
                    stringBuilder.Append(';');
                stringBuilder.Append(bonusHullTypes[index1].ToString());
            }
            FInt allowedBonusForBaseDps = this.GetAllowedBonusForBaseDPS(baseDamage);
            stringBuilder.Append(',').Append(unitData.Immutable.MaximumAttackMultiplier);
            // The MaxDPS column is baseDps times the highest hull bonus times
            // MaximumAttackMultiplier, truncated. For example, 30000 with a bonus of 2 and a
            // multiplier of 3 gives 180000.
            stringBuilder.Append(',').Append((baseDps * highestBonus * (FInt) unitData.Immutable.MaximumAttackMultiplier).IntValue);
            string BalanceTypeName;
            int balanceTypeBudget = InGameStatsWindow.GetBudgetAndNameForBalanceType(unitData, out BalanceTypeName);
            stringBuilder.Append(',').Append(unitData.Immutable.LoneUnitRadius);
            stringBuilder.Append(',').Append(unitData.Immutable.CounterShooterRadius);
            // This comma opens the last column, MountableModuleTypes. Both branches below fill it:
            // with "None", or with names joined by '|' so they stay in a single cell.
            stringBuilder.Append(',');
            if (unitData.Immutable.ShipAttachmentPoints == null || unitData.Immutable.ShipAttachmentPoints.Length == 0)
            {
                stringBuilder.Append("None");
            }
            else
            {
                // isFirstType puts '|' only between names. Each object type is listed once across all
                // attachment points, in the order first seen.
                bool isFirstType = true;
                System.Collections.Generic.List<ForegroundObjectType> objectTypeList = new System.Collections.Generic.List<ForegroundObjectType>();
                for (int index1 = 0; index1 < unitData.Immutable.ShipAttachmentPoints.Length; ++index1)
                {
                    ShipAttachmentPoint shipAttachmentPoint = unitData.Immutable.ShipAttachmentPoints[index1];
                    for (int index2 = 0; index2 < shipAttachmentPoint.AllowedObjectTypes.Length; ++index2)
                    {
                        ForegroundObjectType allowedObjectType = shipAttachmentPoint.AllowedObjectTypes[index2];
                        if (!objectTypeList.Contains(allowedObjectType))
                        {
                            objectTypeList.Add(allowedObjectType);
                            if (isFirstType)
                                isFirstType = false;
                            else
                                stringBuilder.Append('|');
                            stringBuilder.Append(allowedObjectType.ToString());
                        }
                    }
                }
            }
        }
        // The CSV is handed to the configuration layer in one call, after every row has been
        // built, under the fixed file name ReferenceWindowBalanceStatisticsExport.csv.
        Configuration.WriteToInfoFile("ReferenceWindowBalanceStatisticsExport.csv", stringBuilder.ToString());
    }

    /// <summary>
    /// Maps one stat to a point cost using descending, inclusive thresholds, where the first
    /// threshold the value meets decides the result. For the CapMetalCost and CapEnergyCost
    /// categories the scale is inverted, so larger values cost fewer points. Categories without a
    /// case, including None, score 0.
    /// </summary>
    private static int GetPickCostForStatValue(InGameStatsWindow.BalanceCategory BalanceCategory, int StatValue) {
        switch (BalanceCategory) {
            case InGameStatsWindow.BalanceCategory.CapHealth:
                if (StatValue >= 27500000)
                    return 20;
                if (StatValue >= 22500000)
                    return 15;
                if (StatValue >= 17500000)
                    return 10;
                if (StatValue >= 12500000)
                    return 5;
                if (StatValue >= 8750000)
                    return 0;
                // Cap health below 6250000 scores -10, and from 6250000 up to 8749999 it scores
                // -5.
                return StatValue >= 6250000 ? -5 : -10;
            case InGameStatsWindow.BalanceCategory.ArmorRating:
                if (StatValue >= 775)
                    return 15;
                if (StatValue >= 525)
                    return 12;
                if (StatValue >= 375)
                    return 9;
                if (StatValue >= 225)
                    return 6;
                // Zero armor scores 0, while any positive armor below 225 scores 3.
                return StatValue >= 1 ? 3 : 0;
            case InGameStatsWindow.BalanceCategory.MoveSpeed:
                if (StatValue >= 125)
                    return 15;
                if (StatValue >= 85)
                    return 12;
                if (StatValue >= 62)
                    return 9;
                if (StatValue >= 46)
                    return 6;
                if (StatValue >= 30)
                    return 3;
                // Speeds below 17 score -3, and speeds from 17 to 29 score 0.
                return StatValue >= 17 ? 0 : -3;
            // CapMetalCost is inverted: 350000 or more scores -18, 75000 scores 0, 40000 scores
            // 10, and anything below 6000 scores 25.
            case InGameStatsWindow.BalanceCategory.CapMetalCost:
                if (StatValue >= 350000)
                    return -18;
                if (StatValue >= 250000)
                    return -15;
                if (StatValue >= 180000)
                    return -12;
                if (StatValue >= 140000)
                    return -9;
                if (StatValue >= 110000)
                    return -6;
                if (StatValue >= 90000)
                    return -3;
                if (StatValue >= 70000)
                    return 0;
                if (StatValue >= 50000)
                    return 5;
                if (StatValue >= 30000)
                    return 10;
                if (StatValue >= 9000)
                    return 15;
                return StatValue >= 6000 ? 20 : 25;
            // CapEnergyCost is inverted the same way: 45000 or more scores -12, 10000 scores 0,
            // and anything below 3000 scores 12.
            case InGameStatsWindow.BalanceCategory.CapEnergyCost:
                if (StatValue >= 45000)
                    return -12;
                if (StatValue >= 35000)
                    return -10;
                if (StatValue >= 27500)
                    return -8;
                if (StatValue >= 22500)
                    return -6;
                if (StatValue >= 17500)
                    return -4;
                if (StatValue >= 12500)
                    return -2;
                if (StatValue >= 9000)
                    return 0;
                if (StatValue >= 7000)
                    return 3;
                if (StatValue >= 5000)
                    return 6;
                return StatValue >= 3000 ? 9 : 12;
            // Attack range 45000 or more scores 30, 5000 scores 0, and anything below 2500 scores
            // -5.
            case InGameStatsWindow.BalanceCategory.AttackRange:
                if (StatValue >= 45000)
                    return 30;
                if (StatValue >= 21500)
                    return 15;
                if (StatValue >= 11500)
                    return 8;
                if (StatValue >= 8500)
                    return 6;
                if (StatValue >= 6500)
                    return 4;
                if (StatValue >= 5500)
                    return 2;
                if (StatValue >= 4500)
                    return 0;
                if (StatValue >= 3750)
                    return -2;
                if (StatValue >= 3250)
                    return -3;
                return StatValue >= 2500 ? -4 : -5;
            // Armor piercing jumps from 15 points, at 2000 and above, to 25 points at 55000 and
            // above. Zero scores 0, and any positive value below 225 scores 2.
            case InGameStatsWindow.BalanceCategory.ArmorPiercing:
                if (StatValue >= 55000)
                    return 25;
                if (StatValue >= 2000)
                    return 15;
                if (StatValue >= 675)
                    return 10;
                if (StatValue >= 525)
                    return 8;
                if (StatValue >= 375)
                    return 6;
                if (StatValue >= 225)
                    return 4;
                return StatValue >= 1 ? 2 : 0;
            // All CapDPSVs categories score 0 when the tenths value is 10 or less. Above that,
            // each hull type has one flat cost, however large the bonus is. For example, 1.5
            // against Structural scores 8, and against Scout, CommandGrade or Turret it scores 0.
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Scout:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Light:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Medium:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Heavy:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Artillery:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Neutron:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Swarmer:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_UltraLight:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_CloseCombat:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_CommandGrade:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Refractive:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Composite:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Turret:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_UltraHeavy:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Structural:
            case InGameStatsWindow.BalanceCategory.CapDPSVs_Polycrystal:
                if (StatValue <= 10)
                    return 0;
                switch (BalanceCategory) {
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Scout:
                        return 0;
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Light:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Medium:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Heavy:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Artillery:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Neutron:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Swarmer:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_UltraLight:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_CloseCombat:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Refractive:
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Polycrystal:
                        return 4;
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_CommandGrade:
                        return 0;
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Composite:
                        return 3;
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Turret:
                        return 0;
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_UltraHeavy:
                        return 4;
                    case InGameStatsWindow.BalanceCategory.CapDPSVs_Structural:
                        return 8;
                    default:
                        return 0;
                }
            case InGameStatsWindow.BalanceCategory.BaseDamage:
                // Base damage scores one point per full 1000, using integer division, so 999
                // scores 0 and 30500 scores 30.
                return StatValue / 1000;
            // HighestBonus is scored in tenths of the bonus: 8.0 or more scores 35, 1.6 scores 10,
            // and 1.0 scores 0.
            case InGameStatsWindow.BalanceCategory.HighestBonus:
                if (StatValue >= 80)
                    return 35;
                if (StatValue >= 50)
                    return 30;
                if (StatValue >= 36)
                    return 25;
                if (StatValue >= 28)
                    return 20;
                if (StatValue >= 22)
                    return 15;
                if (StatValue >= 19)
                    return 12;
                if (StatValue >= 16)
                    return 10;
                return StatValue >= 11 ? 5 : 0;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns a smaller allowed bonus as base DPS rises, from FInt.FromParts(10, 0) below 35000
    /// down to FInt.FromParts(1, 0) at 95000 or more. For example, 60000 meets 55000 and returns
    /// FInt.FromParts(3, 200). The caller passes the turret-adjusted baseDamage.
    /// </summary>
    private FInt GetAllowedBonusForBaseDPS(int BaseDPS) {
        if (BaseDPS >= 95000)
            return FInt.FromParts(1, 0);
        if (BaseDPS >= 85000)
            return FInt.FromParts(1, 400);
        if (BaseDPS >= 77500)
            return FInt.FromParts(1, 800);
        if (BaseDPS >= 72500)
            return FInt.FromParts(2, 0);
        if (BaseDPS >= 65000)
            return FInt.FromParts(2, 400);
        if (BaseDPS >= 55000)
            return FInt.FromParts(3, 200);
        return BaseDPS >= 45000 ? FInt.FromParts(4, 0) : (BaseDPS >= 35000 ? FInt.FromParts(6, 0) : FInt.FromParts(10, 0));
    }

    /// <summary>
    /// Maps each named hull type to its own CapDPSVs category. Any other value maps to None, which
    /// GetPickCostForStatValue scores as 0.
    /// </summary>
    private static InGameStatsWindow.BalanceCategory GetBalanceCategoryForDPSVs(HullType HullType) {
        switch (HullType) {
            case global::HullType.Scout:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Scout;
            case global::HullType.Light:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Light;
            case global::HullType.Medium:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Medium;
            case global::HullType.Heavy:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Heavy;
            case global::HullType.Artillery:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Artillery;
            case global::HullType.Neutron:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Neutron;
            case global::HullType.Swarmer:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Swarmer;
            case global::HullType.UltraLight:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_UltraLight;
            case global::HullType.CloseCombat:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_CloseCombat;
            case global::HullType.CommandGrade:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_CommandGrade;
            case global::HullType.Refractive:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Refractive;
            case global::HullType.Composite:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Composite;
            case global::HullType.Turret:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Turret;
            case global::HullType.UltraHeavy:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_UltraHeavy;
            case global::HullType.Structural:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Structural;
            case global::HullType.Polycrystal:
                return InGameStatsWindow.BalanceCategory.CapDPSVs_Polycrystal;
            default:
                return InGameStatsWindow.BalanceCategory.None;
        }
    }

    /// <summary>
    /// Picks a balance group label and a budget number in a fixed order. Ship type is checked
    /// first, then cloaking, then the specific object type, and BonusDPS with budget 120 is the
    /// fallback.
    /// </summary>
    private static int GetBudgetAndNameForBalanceType(ForegroundUnitType UnitData, out string BalanceTypeName) {
        int budget;
        // The negated test is true for Fighter or Bomber, and the second test adds Cruiser. All
        // three ship types are classed as Triangle with budget 100, whatever else is true of them.
        if (!(UnitData.Immutable.ShipType != ShipType.Fighter && UnitData.Immutable.ShipType != ShipType.Bomber) || UnitData.Immutable.ShipType == ShipType.Cruiser) {
            BalanceTypeName = "Triangle";
            budget = 100;
        }
        else if (UnitData.Immutable.HasCloaking) {
            BalanceTypeName = "BonusCloakedDPS";
            budget = 105;
        }
        else {
            switch (UnitData.Immutable.Type) {
                case ForegroundObjectType.DeflectorDrone:
                case ForegroundObjectType.MunitionsBooster:
                case ForegroundObjectType.ShieldBooster:
                    BalanceTypeName = "BonusBuffer";
                    budget = 90;
                    break;

                case ForegroundObjectType.EtherJet:
                    BalanceTypeName = "BonusSpecialAttackerI";
                    budget = 110;
                    break;

                case ForegroundObjectType.Spider:
                case ForegroundObjectType.ZenithMirror:
                case ForegroundObjectType.SpireArmorRotter:
                case ForegroundObjectType.SpireGravityRipper:
                case ForegroundObjectType.SpireTractorPlatform:
                    BalanceTypeName = "BonusSpecialAttackerII";
                    budget = 100;
                    break;

                case ForegroundObjectType.Parasite:
                case ForegroundObjectType.ZenithParalyzer:
                    BalanceTypeName = "BonusSpecialAttackerIII";
                    budget = 90;
                    break;

                case ForegroundObjectType.ImpulseReactionEmitter:
                case ForegroundObjectType.ZenithPolarizer:
                    BalanceTypeName = "BonusAlternateDamager";
                    budget = 30;
                    break;

                // Three types share the name "Unique" but have their own budgets: 70 for
                // SpireGravityDrain and ShieldBearer, and 50 for SpireTeleportingLeech.
                case ForegroundObjectType.SpireGravityDrain:
                    BalanceTypeName = "Unique";
                    budget = 70;
                    break;

                case ForegroundObjectType.TeleportBattleStation:
                case ForegroundObjectType.TeleportRaider:
                    BalanceTypeName = "BonusTeleportingDPS";
                    budget = 70;
                    break;

                case ForegroundObjectType.ShieldBearer:
                    BalanceTypeName = "Unique";
                    budget = 70;
                    break;

                case ForegroundObjectType.SpireTeleportingLeech:
                    BalanceTypeName = "Unique";
                    budget = 50;
                    break;

                default:
                    BalanceTypeName = "BonusDPS";
                    budget = 120;
                    break;
            }
        }
        return budget;
    }

    /// <summary>
    /// Resets to the first page and rounds the page count up. For example, 45 rows at 20 per page
    /// give 45 / 20 = 2, plus 1 for the remaining 5 rows, for 3 pages. An empty list gives 0 pages.
    /// referencePossibleOpponentsData must be non-null here.
    /// </summary>
    private void UpdateReferencePagingInfo() {
        this.currentPageOfReferenceResults = 0;
        this.currentNumberOfReferencePages = this.referencePossibleOpponentsData.Count / MAX_ROWS_PER_PAGE;
        if (this.referencePossibleOpponentsData.Count % MAX_ROWS_PER_PAGE > 0)
            ++this.currentNumberOfReferencePages;
        this.UpdatePagingAfterPageChange();
    }

    private void UpdatePagingAfterPageChange() {
        // The page number is shown 1-based, so internal page 0 appears as "Page 1". The words
        // "Page" and "Of" come from the current language table.
        this.pagingDescriptionLabel.SetText(Language.Current.GetValue("Page") + " " + (this.currentPageOfReferenceResults + 1) + " " + Language.Current.GetValue("Of") + " " + this.currentNumberOfReferencePages);
        // Sets referencePossibleOpponentsDisplayNeedsRefresh to true after each page change; the
        // rows are not rebuilt in this method.
        this.referencePossibleOpponentsDisplayNeedsRefresh = true;
    }

    /// <summary>
    /// Stores the journal entry and the requested tab, and sets ShouldBeDrawnNextGUIFrame. No tab
    /// is switched or shown directly here.
    /// </summary>
    public void ShowJournal(JournalEntry Journal) {
        this.journalToShowOnNextShow = Journal;
        this.externallyRequestedTab = InGameStatsWindow.StatsWindowTab.Journal;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Makes the clicked column the primary sort. If its ascending comparer is already first, the
    /// column flips to descending; otherwise it is put first as ascending. Either comparer of the
    /// same column is removed first, so it appears only once. For example, [A-asc, B-desc] with A
    /// clicked becomes [A-desc, B-desc], and then with B clicked it becomes [B-asc, A-desc].
    /// </summary>
    private void UpdateComparerList(InGameStatsWindow.StatsMilitaryLineItemComparer matchingAscendingComparer, InGameStatsWindow.StatsMilitaryLineItemComparer matchingDescendingComparer) {
        bool insertAscending = true;
        if (this.statsMilitarySorters.Count > 0) {
            // Only the front entry decides the direction. A column that is present further down
            // the list, or is first as descending, is re-inserted as ascending.
            insertAscending = this.statsMilitarySorters[0] != matchingAscendingComparer;
            for (int index = 0; index < this.statsMilitarySorters.Count; ++index) {
                InGameStatsWindow.StatsMilitaryLineItemComparer statsMilitarySorter = this.statsMilitarySorters[index];
                if (statsMilitarySorter == matchingAscendingComparer || statsMilitarySorter == matchingDescendingComparer) {
                    this.statsMilitarySorters.RemoveAt(index);
                    break;
                }
            }
        }
        if (insertAscending) {
            this.statsMilitarySorters.Insert(0, matchingAscendingComparer);
        }
        else {
            this.statsMilitarySorters.Insert(0, matchingDescendingComparer);
        }
        // After the order changes, gameSecondOfLastLiveDataGridUpdate is set to -1 and
        // forceUpdateOfDataGrid is cleared. The economy and technology overloads below end with
        // the same two steps.
        this.gameSecondOfLastLiveDataGridUpdate = -1;
        this.forceUpdateOfDataGrid = false;
    }

    /// <summary>
    /// Same toggle-and-move-to-front steps as the military overload, applied to the economy sorter
    /// list.
    /// </summary>
    private void UpdateComparerList(InGameStatsWindow.StatsEconomyLineItemComparer matchingAscendingComparer, InGameStatsWindow.StatsEconomyLineItemComparer matchingDescendingComparer) {
        bool insertAscending = true;
        if (this.statsEconomySorters.Count > 0) {
            insertAscending = this.statsEconomySorters[0] != matchingAscendingComparer;
            for (int index = 0; index < this.statsEconomySorters.Count; ++index) {
                InGameStatsWindow.StatsEconomyLineItemComparer statsEconomySorter = this.statsEconomySorters[index];
                if (statsEconomySorter == matchingAscendingComparer || statsEconomySorter == matchingDescendingComparer) {
                    this.statsEconomySorters.RemoveAt(index);
                    break;
                }
            }
        }
        if (insertAscending) {
            this.statsEconomySorters.Insert(0, matchingAscendingComparer);
        }
        else {
            this.statsEconomySorters.Insert(0, matchingDescendingComparer);
        }
        this.gameSecondOfLastLiveDataGridUpdate = -1;
        this.forceUpdateOfDataGrid = false;
    }

    /// <summary>
    /// Same toggle-and-move-to-front steps as the military overload, applied to the technology
    /// sorter list.
    /// </summary>
    private void UpdateComparerList(InGameStatsWindow.StatsTechnologyLineItemComparer matchingAscendingComparer, InGameStatsWindow.StatsTechnologyLineItemComparer matchingDescendingComparer) {
        bool insertAscending = true;
        if (this.statsTechnologySorters.Count > 0) {
            insertAscending = this.statsTechnologySorters[0] != matchingAscendingComparer;
            for (int index = 0; index < this.statsTechnologySorters.Count; ++index) {
                InGameStatsWindow.StatsTechnologyLineItemComparer statsTechnologySorter = this.statsTechnologySorters[index];
                if (statsTechnologySorter == matchingAscendingComparer || statsTechnologySorter == matchingDescendingComparer) {
                    this.statsTechnologySorters.RemoveAt(index);
                    break;
                }
            }
        }
        if (insertAscending) {
            this.statsTechnologySorters.Insert(0, matchingAscendingComparer);
        }
        else {
            this.statsTechnologySorters.Insert(0, matchingDescendingComparer);
        }
        this.gameSecondOfLastLiveDataGridUpdate = -1;
        this.forceUpdateOfDataGrid = false;
    }
}
