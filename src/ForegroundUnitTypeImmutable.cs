public partial class ForegroundUnitTypeImmutable
{
	public int BaseMoveSpeed;
	public int LoneUnitRadius;
	public int LoneUnitRadius2X;
	public int LoneUnitRadiusTimes100;
	public int CollisionShiftBy;
	public int BaseLoneUnitCircularAreaForPurposesOfBoostCapacityCalculation;
	public const int MAX_ARMOR_PIERCING = 999999;
	public const int OldStandardShipCap = 196;
	private const int SmallestScalingCapIncrement = 8;
	private const int TemporaryCapPaddingIncrement = 1;
	public const int NewStandardShipCap = 192;
	public string StoreDescription;
	public TargetListSortingType TargetListSortingType;
	public ForegroundObjectType MimeType;

	/// <summary>
	/// Returns the AI per-planet ship cap for this type. Only a starship whose own cap is zero or
	/// negative falls back to the planet's original tech level: a starship with cap 0 on a planet
	/// of tech level 3 gets 3. Any other type returns its cap unchanged, even when that is 0.
	/// </summary>
	public int GetEffectiveAIPerPlanetShipCap(int OriginalTechLevelOfPlanet)
	{
		int effectiveCap = AIPerPlanetShipCap;
		if (IsStarship && !(effectiveCap > 0))
		{
			effectiveCap = OriginalTechLevelOfPlanet;
		}
		return effectiveCap;
	}

	/// <summary>
	/// Builds the tooltip ability text from this type's stats, one localized entry per trait that
	/// applies, and caches the result in the abilities field. Each entry goes through AddAbility,
	/// which handles the spacing and line breaks, so the order of the checks below is the order
	/// players see. The cache is reused only while abilities is not the "N" marker and the unit cap
	/// scale option is unchanged; changing either forces a full rebuild.
	/// </summary>
	public string GetAbilitiesString()
	{
		// A cached string is returned only if it was built under the current cap scale type, so
		// switching that option rebuilds the text on the next call.
		if (abilities != "N" && capScaleTypeUsedForLastAbilitiesString == Game.Instance.Options.UnitCapScale.Type)
		{
			return abilities;
		}
		// The scale type is recorded before the text is rebuilt, and abilities is cleared so that
		// AddAbility sees an empty string and adds no indent before the first entry.
		capScaleTypeUsedForLastAbilitiesString = Game.Instance.Options.UnitCapScale.Type;
		abilities = "";
		// Advanced warp detection takes the place of plain warp detection, so at most one of the
		// two is listed.
		if (HasAdvancedWarpDetection)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AdvWarp"));
		}
		else if (HasWarpDetection)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Warp"));
		}
		if (HasCloaking)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Cloak"));
		}
		if (CloakingBoosterCount > 0)
		{
			// The label changes when the type has a super cloaking booster; the count and the
			// boost range follow it, for example "label3 (2000 range)".
			AddAbility(string.Concat(new object[7]
			{
				HasSuperCloakingBooster ? Language.CurrentShips.GetValue("Ability_CloakSuperBoostX") : Language.CurrentShips.GetValue("Ability_CloakBoostX"),
				CloakingBoosterCount,
				" (",
				CloakingBoostRange,
				" ",
				Language.CurrentShips.GetValue("Ability_CloakBoostRange"),
				")"
			}));
		}
		if (UsesTeleportation)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Tele"));
		}
		if (RetreatRange > 0)
		{
			// "#,##0" groups thousands with the current culture's separator, so 12000 shows as
			// "12,000" where the separator is a comma.
			AddAbility(Language.CurrentShips.GetValue("Ability_RetreatRange") + " " + RetreatRange.ToString("#,##0"));
		}
		if (RadarDampeningRange > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_RadarDampeningRange") + " " + RadarDampeningRange.ToString("#,##0"));
		}
		if (EngineDamageStrength > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_EngineDmg") + EngineDamageStrength);
		}
		if (IsConsumedAfterBuy)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ConsumedAfterBuy"));
		}
		if (IsReclamator)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Reclaim"));
		}
		if (IsReprocessor)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Reprocessor"));
		}
		if (IsOverloader)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Overloader"));
		}
		if (IsVampire)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Vamp"));
		}
		if (AIReinforceBonus > 0)
		{
			AddAbility(AIReinforceBonus + Language.CurrentShips.GetValue("Ability_ReinBonus"));
		}
		// Listed only for an area explosion that fires no secondary shots and has no cap on
		// targets hit.
		if (ExplosionRange > 0 && NumberSecondaryShots <= 0 && !(MaximumTargetsHit > 0))
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_StrikesAll"));
		}
		// The sign of InternalRegenSecondsToTake chooses the wording: positive means regeneration,
		// negative means self-attrition. The negative value is negated before formatting, so -120
		// is passed to ToMinutesString as 120.
		if (InternalRegenSecondsToTake > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Regen") + " " + Configuration.ToMinutesString(InternalRegenSecondsToTake));
		}
		else if (InternalRegenSecondsToTake < 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_SelfAttrition") + " " + Configuration.ToMinutesString(-InternalRegenSecondsToTake));
		}
		// These restrictions qualify the regen or self-attrition entry above. A value of 0 adds
		// nothing here even when the flag is set.
		if (RegenOnlyHappensOnHigherMarkAIWorlds)
		{
			if (InternalRegenSecondsToTake > 0)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_RegenOnlyOnHigherThan") + " " + ShipLevel);
			}
			else if (InternalRegenSecondsToTake < 0)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_SelfAttritionOnlyOnHigherThan") + " " + ShipLevel);
			}
		}
		if (RegenOnlyHappensOnHumanWorlds)
		{
			if (InternalRegenSecondsToTake > 0)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_RegenOnlyOnHuman"));
			}
			else if (InternalRegenSecondsToTake < 0)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_SelfAttritionOnlyOnHuman"));
			}
		}
		if (SelfAttritionOnlyHappensWhenNotInLowPower && InternalRegenSecondsToTake < 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_SelfAttritionOnlyNotInLowPower"));
		}
		if (AttritionDamagePerSecond > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_EnemyAttrition") + " " + AttritionDamagePerSecond + Language.PerSecond);
		}
		if (NumberTractorBeams > 0)
		{
			AddAbility(string.Concat(new object[7]
			{
				NumberTractorBeams,
				Language.CurrentShips.GetValue("Ability_TractorX"),
				" (",
				TractorBeamRange,
				" ",
				Language.CurrentShips.GetValue("Ability_TractorRange"),
				")"
			}));
		}
		if (ExplosionAfterDeathPower > 0L)
		{
			AddAbility(string.Concat(new object[7]
			{
				ExplosionAfterDeathPower.ToString("#,##0"),
				Language.CurrentShips.GetValue("Ability_ExplosionAfterDeathX"),
				" (",
				ExplosionAfterDeathRange,
				" ",
				Language.CurrentShips.GetValue("Ability_ExplosionAfterDeathRange"),
				")"
			}));
		}
		if (ExplosionAfterDeathPerUnitMaximum > 0)
		{
			AddAbility(ExplosionAfterDeathPerUnitMaximum.ToString("#,##0") + Language.CurrentShips.GetValue("Ability_ExplosionAfterDeathMaxPerUnit"));
		}
		if (GravitationalBeamMaxSpeed > 0 && GravitationalBeamRange > 0)
		{
			AddAbility(string.Concat(new object[9]
			{
				Language.CurrentShips.GetValue("Ability_Grav1"),
				" ",
				GravitationalBeamMaxSpeed,
				" ",
				Language.CurrentShips.GetValue("Ability_Grav2"),
				" ",
				GravitationalBeamRange.ToString("#,##0"),
				" ",
				Language.CurrentShips.GetValue("Ability_Grav3")
			}));
		}
		// The speed flags are checked one by one, so a type with several of them lists each of
		// them.
		if (ReducesEnemySpeedByEighteenPointSevenFivePercent)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ReducesEnemySpeedByEighteenPointSevenFivePercent"));
		}
		if (ReducesEnemySpeedByThirtySevenPointFivePercent)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ReducesEnemySpeedByThirtySevenPointFivePercent"));
		}
		if (ReducesEnemySpeedByFiftyPercent)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ReducesEnemySpeedByFiftyPercent"));
		}
		if (IncreasesAllySpeedByOneHundredPercent)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_IncreasesAllySpeedByOneHundredPercent"));
		}
		if (IncreasesAllySpeedByTwoHundredPercent)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_IncreasesAllySpeedByTwoHundredPercent"));
		}
		// Preventing all teleportation takes the place of the enemy-only form, so only the
		// stronger of the two is listed.
		if (PreventsAllTeleportation)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_PreventsAllTeleportation"));
		}
		else if (PreventsEnemyTeleportation)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_PreventsEnemyTeleportation"));
		}
		if (TachyonBeamRange > 0)
		{
			// A range of 100000 or more gets the "infinite" text instead of a number.
			if (TachyonBeamRange >= 100000)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_InfiniteTachy"));
			}
			else
			{
				AddAbility(string.Concat(new object[6]
				{
					Language.CurrentShips.GetValue("Ability_Tachy"),
					" (",
					TachyonBeamRange,
					" ",
					Language.CurrentShips.GetValue("Ability_TachyRange"),
					")"
				}));
			}
		}
		if (MunitionsBoostRange > 0)
		{
			// The same 100000 threshold applies. The boost amount is multiplied by 100 to give a
			// percentage, so 0.5 fills the placeholder with 50.
			if (MunitionsBoostRange >= 100000)
			{
				AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_InfiniteMunitions"), (MunitionsBoostAmount * 100).IntValue));
			}
			else
			{
				AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_Munitions"), MunitionsBoostRange, (MunitionsBoostAmount * 100).ToDoubleNonSim().ToString("0")));
			}
		}
		// Listed only for types with a positive base attack whose personal cap is below
		// FInt.FromParts(4, 0). The cap is shown times 100 with no decimals, so 1.5 shows as
		// "150".
		if (MaximumPersonalMunitionsBoost < FInt.FromParts(4, 0) && BaseAttackPower > 0)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_MaximumPersonalMunitionsBoost"), (MaximumPersonalMunitionsBoost * 100).ToDoubleNonSim().ToString("0")));
		}
		if (ShieldBoostRange > 0)
		{
			AddAbility(string.Concat(new object[6]
			{
				Language.CurrentShips.GetValue("Ability_ShieldBoost"),
				" (",
				ShieldBoostRange,
				" ",
				Language.CurrentShips.GetValue("Ability_ShieldBoostRange"),
				")"
			}));
		}
		if (AbsorbsEMPs)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AbsorbsEMPs"));
		}
		if (EMPSecondsOnDeath > 0)
		{
			AddAbility(EMPSecondsOnDeath + Language.CurrentShips.GetValue("Ability_EMPOnDeath"));
		}
		if (EMPSecondsOnWormholeEmergeOrEntranceEnemyOnly > 0)
		{
			AddAbility(EMPSecondsOnWormholeEmergeOrEntranceEnemyOnly + Language.CurrentShips.GetValue("Ability_EnemyOnlyEMPOnWormholeExit"));
		}
		if (NuclearExplosionLevelOnDeath > 0)
		{
			// Levels 1 and 2 have their own texts. Every level above 2 shares the third text.
			if (NuclearExplosionLevelOnDeath == 1)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_NukeOnDeath1"));
			}
			else if (NuclearExplosionLevelOnDeath == 2)
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_NukeOnDeath2"));
			}
			else
			{
				AddAbility(Language.CurrentShips.GetValue("Ability_NukeOnDeath3"));
			}
		}
		if (ReducesLazers)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ReducesLazers"));
		}
		if (AttractsAllIncomingShots)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AttractsAllIncomingShots"));
		}
		if (AttractsAllIncomingMissiles)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AttractsAllIncomingMissiles"));
		}
		if (AttractsAllIncomingLasers)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AttractsAllIncomingLasers"));
		}
		if (FiresCounterDarkMatterFlares)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_CountersNegEnergy"));
		}
		if (FiresCounterMissiles)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_FiresCounterMissiles"));
		}
		if (MaxFiniteCounterMissiles > 0)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_FiresFiniteCounterMissiles"), MaxFiniteCounterMissiles, NumberOfFiniteCounterReloadsPerSecond));
		}
		if (MaxFiniteCounterLasers > 0)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_FiresFiniteCounterLasers"), MaxFiniteCounterLasers, NumberOfFiniteCounterReloadsPerSecond));
		}
		if (MaxFiniteCounterShells > 0)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_FiresFiniteCounterShells"), MaxFiniteCounterShells, NumberOfFiniteCounterReloadsPerSecond));
		}
		if (MaxFiniteCounterEnergyShots > 0)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_FiresFiniteCounterEnergyShots"), MaxFiniteCounterEnergyShots, NumberOfFiniteCounterReloadsPerSecond));
		}
		if (InterferesWithSupply)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_InterferesWithSupply"));
		}
		if (TransportCapacity > 0)
		{
			AddAbility(string.Concat(new object[5]
			{
				Language.CurrentShips.GetValue("Ability_TransportP1"),
				" ",
				TransportCapacity,
				" ",
				Language.CurrentShips.GetValue("Ability_TransportP2")
			}));
		}
		if (TargetSeekRange > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_TargetSeek") + " " + TargetSeekRange.ToString("#,##0"));
		}
		// Wave and reinforce together give a single combined entry instead of two separate ones.
		if (IsWarpGateWave && IsWarpGateReinforce)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_WarpFull"));
		}
		else if (IsWarpGateWave)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_WarpWave"));
		}
		else if (IsWarpGateReinforce)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_WarpRein"));
		}
		if (IsWarpJammer)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_WarpJam"));
		}
		if (!CanGoThroughWormholes)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_CantUseWormholes"));
		}
		if (AttackMultipliedByTargetArmor)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AttackMultipliedByTargetArmor"));
		}
		if (BaseArmorPiercing > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ArmorPiercing") + BaseArmorPiercing.ToString("#,##0"));
		}
		if (ArmorDamageStrength > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ArmorDamageStrength") + ArmorDamageStrength.ToString("#,##0"));
		}
		if (IsCapturedOnPlanetOwnershipChange)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_CapturedOnPlanet"));
		}
		if (UnlocksShipTypeOnCapture)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_UnlocksShipOnCapture"));
		}
		if (InstaKillsLowerShips)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_InstaKillsLower") + " " + ShipLevel);
		}
		if (InstaKillsWarheads)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_InstaKillsWarheads"));
		}
		if (InstaKillsCloakedShips)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_InstaKillsCloaked"));
		}
		if (IsScout)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Scout"));
		}
		if (IsBlind)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_Blind"));
		}
		if (IsUnaffectedByNegativeEnergy)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_IsUnaffectedByNegativeEnergy"));
		}
		if (RepairBoostRate > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AssistanceBoostRate") + " " + System.Math.Round(RepairBoostRate.ToDoubleNonSim(), 2));
		}
		if (BuildAssistBoostRate > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_BuildAssistBoostRate") + " " + System.Math.Round(BuildAssistBoostRate.ToDoubleNonSim(), 2));
		}
		if (DamageMultiplierOnEnemyPlanets > 0)
		{
			AddAbility(DamageMultiplierOnEnemyPlanets + Language.CurrentShips.GetValue("Ability_DamageMultiplierOnEnemyPlanets"));
		}
		if (RequiresSupply)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_RequiresSupply"));
		}
		if (IsSelfDamaging)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_IsSelfDamaging"));
		}
		if (MustBeManuallyTargeted)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_MustBeManuallyTargeted"));
		}
		if (ReflectsIncomingAttacks)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ReflectsIncomingAttacks"));
		}
		// The rate is shown as a rounded percentage: 0.25 becomes "25%".
		if (AttritionRatePerWormholeHopToPlanetOutOfSupply > Mat.Zero)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_AttritionRatePerWormhole") + " " + System.Math.Round(AttritionRatePerWormholeHopToPlanetOutOfSupply.ToDoubleNonSim() * 100.0).ToString("0") + "%");
		}
		if (AttackParalysisSeconds > 0)
		{
			// The RiotTazer stagger type shows one second less than the stored value, so 5 seconds
			// is displayed as 4.
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_AttackParalysisTime"), AttackParalysisSeconds - ((AreaOfEffectPlanetChargeStaggerType == AreaOfEffectPlanetChargeStaggerType.RiotTazer) ? 1 : 0)));
		}
		if (ReplicatesAtBuildPointCount > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_ReplicatesAtPointCount1") + ReplicatesAtBuildPointCount.ToString("#,##0") + Language.CurrentShips.GetValue("Ability_ReplicatesAtPointCount2"));
		}
		if (GlobalAttackBonusAgainstThis > 0)
		{
			AddAbility(Language.CurrentShips.GetValue("Ability_GlobalAttackBonusAgainstThis") + GlobalAttackBonusAgainstThis.ToDoubleNonSim().ToString("##0.##"));
		}
		if (CanSpawnShipsAtIntragalacticWarpGate != ForegroundObjectType.None)
		{
			// The lookup key is the enum name followed by "_Full", so the localization table needs
			// a matching entry for every value that can be set here.
			AddAbility(Language.CurrentShips.GetValue("Ability_CanSpawnShipsAt") + Language.CurrentShips.GetValue(CanSpawnShipsAtIntragalacticWarpGate + "_Full"));
		}
		if (SalvageRate > Mat.Zero)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_SalvageRate"), System.Math.Round(SalvageRate.ToDoubleNonSim() * 100.0).ToString("0")));
		}
		if (MetalStorage > 0)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_MetalStorage"), MetalStorage));
		}
		// Only this hub type gets the salvage boost entry, with the fixed value FInt.FromParts(0,
		// 100) placed into the format string.
		if (Type == ForegroundObjectType.FallenSpire_SpireCityHub)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_BoostSalvageRate"), FInt.FromParts(0, 100)));
		}
		// Listed only when the multiplier differs from FInt.FromParts(0, 250). It is shown times
		// 100 as an integer.
		if (AttackMultiplierWhenUnderAttackReducingForceField != FInt.FromParts(0, 250))
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_AttackMultiplierWhenUnderAttackReducingForceField"), (AttackMultiplierWhenUnderAttackReducingForceField * 100).IntValue));
		}
		if (ImplosionResistance > Mat.Zero)
		{
			AddAbility(string.Format(Language.CurrentShips.GetValue("Ability_ImplosionResistance"), (ImplosionResistance * 100).IntValue));
		}
		// The rebuilt string stays in abilities and is served from the cache until the marker or
		// the scale type changes.
		return abilities;
	}

	/// <summary>
	/// Appends one entry to abilities and keeps the running length of the current line in
	/// abilityCharacterCount. An entry that would push that length past 100 starts a new line and
	/// is not indented. Every other entry after the first gets four leading spaces. For example, at
	/// a count of 90 an entry of 15 characters breaks the line and leaves the count at 15. At a
	/// count of 40 an entry of 10 characters becomes 14 characters and brings the count to 54.
	/// </summary>
	private void AddAbility(string AbilityString)
	{
		if (abilityCharacterCount + AbilityString.Length > 100)
		{
			// The break resets the count, so the line length is measured again from the start of
			// the new line.
			abilities += "\n";
			abilityCharacterCount = 0;
		}
		else if (abilities != "")
		{
			AbilityString = "    " + AbilityString;
		}
		abilities += AbilityString;
		abilityCharacterCount += AbilityString.Length;
	}

	/// <summary>
	/// Modules that create no force field hide most immunities, because hidesImmunities suppresses them.
	/// Immunities not checked against hidesImmunities, such as black holes, munitions, speed, gravity,
	/// EMPs and scrapping, are still listed. Unlike the ability list, this cache is rebuilt only
	/// while it still holds the "N" marker.
	/// </summary>
	public string GetImmunitiesString()
	{
		// Ship modules that create no force field keep back most immunity entries. This flag is
		// computed before the cache check even though a cached string makes no use of it.
		bool hidesImmunities = ShipType == global::ShipType.ShipModule && !CreatesForceField;
		// Any value other than the "N" marker counts as already built, so this text is built once
		// and then reused.
		if (immunities != "N")
		{
			return immunities;
		}
		// Clearing the string lets AddImmunity put the header in front of the first immunity.
		immunities = "";
		if (Bulletproof && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToShellAmmo"));
		}
		if (IsImmuneToMissiles && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToMissleAmmo"));
		}
		if (IsImmuneToDarkMatter && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToDarkMatter"));
		}
		if (IsImmuneToAntimatterBombs && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToAntimatterBombs"));
		}
		if (IsImmuneToMassDriver && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToMassDriver"));
		}
		if (IsImmuneToArtillery && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToArtillery"));
		}
		if (IsImmuneToSnipers && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToSniper"));
		}
		if (IsImmuneToBlades && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToBlade"));
		}
		if (IsImmuneToFusionCutter && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToFusionCutter"));
		}
		if (ImmuneToElectricShots && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToMinorElectricAmmo"));
		}
		if (IsImmuneToAreaOfEffectDamage && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToAOE"));
		}
		if (IsImmuneToWarheadDamage && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToWarheadDamage"));
		}
		if (IsImmuneToLineAttackDamage && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToLineAttacks"));
		}
		if (IsImmuneToBlackHoleMachines)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToBlackHoleMachines"));
		}
		if (ImmuneToMunitionsBoosting)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneMunitions"));
		}
		if (ImmuneToShieldBoosting && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneShieldBoost"));
		}
		if (ImmuneToSpeedBoosting)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneSpeedBoost"));
		}
		if (ImmuneToGravity)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneGravity"));
		}
		if (ImmuneToRadarDampening)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneRadarDampening"));
		}
		if (ImmuneToAttrition)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneAttrition"));
		}
		if (IsImmuneToTractorBeams && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneTractor"));
		}
		if (IsImmuneToTachyonBeams)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneTachy"));
		}
		if (IsImmuneToReclamation && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneReclaim"));
		}
		// Negated flags such as this one list something the unit cannot have done to it, and they
		// ignore the module rule.
		if (!CanScrap)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_BeingScrapped"));
		}
		if (IsImmuneToParalysisAttacks && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneParalysis"));
		}
		if (!CanBeTransported && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneTransport"));
		}
		if (!CanBeSwallowed && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneSwallow"));
		}
		// Being able both to move and to shoot through force fields gives one combined entry. Only
		// one of the two gives the matching single entry.
		if (CanMoveThroughForcefields && CanShootThroughForcefields)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneFF"));
		}
		else if (CanMoveThroughForcefields)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_CanMoveThroughFF"));
		}
		else if (CanShootThroughForcefields)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_CanShootThroughFF"));
		}
		if (IsImmuneToNuclearExplosions && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneNuke"));
		}
		if (ImmuneToBeingInstaKilled && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneInstaKill"));
		}
		if (ImmuneToEMPs)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneToEMPs"));
		}
		if (HasMineAvoidance && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_MineAvoid"));
		}
		if (MovesLikeACow && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_MovesLikeACow"));
		}
		if (!BaseCanBeRepaired)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_CantBeRepaired"));
		}
		if (ImmuneToCloaking)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_CantBeCloaked"));
		}
		if (IsImmuneToTranslocation && !hidesImmunities)
		{
			AddImmunity(Language.CurrentShips.GetValue("Ability_ImmuneTranslocation"));
		}
		return immunities;
	}

	/// <summary>
	/// Appends one immunity entry, using the same 100-character wrapping as AddAbility. The first
	/// call puts the localized header in front, so the first immunity is already indented by four
	/// spaces. The header's own length is not added to immunityCharacterCount.
	/// </summary>
	private void AddImmunity(string ImmunityString)
	{
		if (immunities == "")
		{
			immunities += Language.CurrentShips.GetValue("Ability_Immunities");
		}
		if (immunityCharacterCount + ImmunityString.Length > 100)
		{
			immunities += "\n";
			immunityCharacterCount = 0;
		}
		else if (immunities != "")
		{
			ImmunityString = "    " + ImmunityString;
		}
		immunities += ImmunityString;
		immunityCharacterCount += ImmunityString.Length;
	}

	/// <summary>
	/// Fills UnhittableTypes, indexed by each target type's enum value, with whether this type's
	/// attacks can hit that target. It walks every entry in DatabaseContent.ImmutableUnitTypes and
	/// tests the target against this type's shot kinds and targeting limits. The else-if chain
	/// stops at the first rule that makes the target unhittable, so the order of the rules does not
	/// change the result, only which rule sets it. Because every rule reads the target's fields,
	/// the targets' immutable data must already be loaded when this runs.
	/// </summary>
	public void CalculateUnhittableTypes()
	{
		int targetType = 0;
		for (int i = 0; i < DatabaseContent.ImmutableUnitTypes.Length; i++)
		{
			ForegroundUnitTypeImmutable foregroundUnitTypeImmutable = DatabaseContent.ImmutableUnitTypes[i];
			// A null slot is skipped, and any value already stored for it is left as it is.
			if (foregroundUnitTypeImmutable == null)
			{
				continue;
			}
			targetType = (int)foregroundUnitTypeImmutable.Type;
			// Each target starts as hittable, so a type that matches no rule below stays hittable.
			UnhittableTypes[targetType] = false;
			if (foregroundUnitTypeImmutable.IsInvincible)
			{
				// An invincible target can never be hit, whatever kind of shot is fired at it.
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.ImmuneToElectricShots && ShotIsElectric)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.Bulletproof && ShotIsShell)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToMissiles && ShotIsMissile)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToDarkMatter && ShotIsDarkMatter)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToAntimatterBombs && ShotIsAntimatterBomb)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToMassDriver && ShotIsMassDriver)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToArtillery && ShotIsArtillery)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToSnipers && ShotIsSniperBlockable)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToBlades && ShotIsBlades)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToFusionCutter && ShotIsFusionCutter)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToAreaOfEffectDamage && (ShotIsAreaOfEffect || ExplosionsEqualsDeath) && !CanShootAOEImmuneTargetsDirectly && !IsImmuneToImmunityToAreaOfEffectDamage)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (foregroundUnitTypeImmutable.IsImmuneToLineAttackDamage && (ShotIsBeamWeapon || BeamWeaponStrengthConsumedByDoingDamage))
			{
				UnhittableTypes[targetType] = true;
			}
			else if (InstaKillsLowerShips && foregroundUnitTypeImmutable.ImmuneToBeingInstaKilled)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (InstaKillsCloakedShips && (!foregroundUnitTypeImmutable.HasCloaking || foregroundUnitTypeImmutable.ImmuneToBeingInstaKilled))
			{
				UnhittableTypes[targetType] = true;
			}
			else if (InstaKillsWarheads && foregroundUnitTypeImmutable.ShipType != global::ShipType.Launched_Missile)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitNonReclaimableShips && foregroundUnitTypeImmutable.IsImmuneToReclamation)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsZombieReclamator && (foregroundUnitTypeImmutable.BaseMoveSpeed <= 0 || !(foregroundUnitTypeImmutable.BaseAttackPower > 0)))
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitNonMobileMilitary && !foregroundUnitTypeImmutable.IsUnofficialMobileMilitary)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitCoreShips && !(foregroundUnitTypeImmutable.ShipLevel < 5))
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitHeroShips && foregroundUnitTypeImmutable.IsHeroShip)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitTractorImmuneShips && foregroundUnitTypeImmutable.IsImmuneToTractorBeams)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitFleetShips && foregroundUnitTypeImmutable.BaseMoveSpeed > 0 && !foregroundUnitTypeImmutable.IsStarship && !foregroundUnitTypeImmutable.IsTurret && foregroundUnitTypeImmutable.IsUnhittableByShipsThatCannotHitFleetShips)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (IsUnableToHitNonStarships && !foregroundUnitTypeImmutable.IsStarship)
			{
				UnhittableTypes[targetType] = true;
			}
			else if (Type == ForegroundObjectType.OrbitalMassDriver && (foregroundUnitTypeImmutable.IsImmuneToMassDriver || (!foregroundUnitTypeImmutable.IsStarship && foregroundUnitTypeImmutable.ShipType != global::ShipType.Golem && foregroundUnitTypeImmutable.ShipType != global::ShipType.Guardian && foregroundUnitTypeImmutable.ShipType != global::ShipType.AISentinel && foregroundUnitTypeImmutable.ShipType != global::ShipType.Carrier)))
			{
				UnhittableTypes[targetType] = true;
			}
			else if (MustNeverBeAbleToFreeAIShips && foregroundUnitTypeImmutable.IsUnhittableByShipsThatShouldNotFreeAIShips)
			{
				UnhittableTypes[targetType] = true;
			}
		}
	}
}
