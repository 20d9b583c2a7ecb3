/*
 * Works out which unit types a player may build, checks whether a given type may be placed on a
 * planet, checks tech for ship designs, unlocks bonus ship types across a team, and files a newly
 * added object into the player's per-role lists and counters.
 * FillListWithTypesBuildableByThisPlayer collects buy categories from fixed prototypes and from
 * the player's own docks, then passes each one to
 * Helper_FillListWithBuildableTypesFromBuyCategory. That helper filters each category's types
 * against the tech and bonus-type unlocks of the players being checked. The unlock methods share
 * the same team-gathering step, and the random path falls back to per-player unlocks when no
 * single type can be chosen. AddShip maintains the lists that the build query reads, such as
 * SpaceDocks and Fabricators, so objects must be added before those lists give correct results.
 */
using System;
using System.Collections.Generic;

public partial class Player
{
	/// <summary>
	/// Appends types to the caller's List without clearing it, skipping any type already present,
	/// so it can be called on a list that is already partly filled. The players whose unlocks count
	/// are this player plus, when IncludeTypesBuildableByAlliedPlayers is set, every player on the
	/// same team. IncludeUnlockables lets types whose tech prerequisite is still locked through.
	/// </summary>
	public void FillListWithTypesBuildableByThisPlayer(List<ForegroundObjectType> List, bool IncludeUnlockables, bool IncludeTypesBuildableByAlliedPlayers)
	{
		// Built once here and passed to every helper call, so the tech and bonus checks below see
		// the same set of players.
		List<Player> playersToCheck = new List<Player>();

		for (int playerNumber = 0; playerNumber < Game.Instance.players.Length; playerNumber++)
		{
			// This player always qualifies, whether or not AreSameTeam would treat it as its own
			// ally.
			if (playerNumber == this.Number || (IncludeTypesBuildableByAlliedPlayers && Player.AreSameTeam(playerNumber, this.Number)))
			{
				playersToCheck.Add(Game.Instance.players[playerNumber]);
			}
		}

		if (this.HumanPlayerRole == HumanPlayerRole.FreeAgent || this.HumanPlayerRole == HumanPlayerRole.NormalAndFreeAgent)
		{
			Helper_FillListWithBuildableTypesFromBuyCategory(List, IncludeUnlockables, playersToCheck, BuyCategory.HeroShips);
			if (this.HumanPlayerRole != HumanPlayerRole.NormalAndFreeAgent) //they have no normal player abilities. return out now to avoid adding anything else.
			{
				return;
			}
		}

		// Holds the objects whose BuyCategories are expanded below. A fixed prototype is always
		// included, so its categories are offered even when the player owns no docks.
		List<ForegroundObject> ToCheckForBuyCategory = new List<ForegroundObject>();
		ToCheckForBuyCategory.Add(DatabaseContent.FgPrototypes[99]);

		// Adds at most one plain SpaceDock and at most one advanced starship constructor of either
		// form. Their BuyCategories come from the type's immutable data, so one owned instance of
		// each kind is enough.
		if (this.SpaceDocks.Count > 0)
		{
			bool anySpaceDock = false;
			bool anyAdvancedStarshipConstructor = false;

			foreach (ForegroundObject spaceDock in this.SpaceDocks)
			{
				if (!anySpaceDock && spaceDock.UnitData.Immutable.Type == ForegroundObjectType.SpaceDock)
				{
					anySpaceDock = true;
					ToCheckForBuyCategory.Add(spaceDock);
				}

				if (!anyAdvancedStarshipConstructor && (spaceDock.UnitData.Immutable.Type == ForegroundObjectType.AdvancedStarshipConstructor || spaceDock.UnitData.Immutable.Type == ForegroundObjectType.AdvancedStarshipConstructorFoldout))
				{
					anyAdvancedStarshipConstructor = true;
					ToCheckForBuyCategory.Add(spaceDock);
				}

				// Once both kinds have been found, the rest of the docks cannot add anything new.
				if (anySpaceDock && anyAdvancedStarshipConstructor)
				{
					break;
				}
			}
		}

		// These fixed prototypes are always expanded, whatever the player owns.
		ToCheckForBuyCategory.Add(DatabaseContent.FgPrototypes[17]);
		ToCheckForBuyCategory.Add(DatabaseContent.FgPrototypes[318]);
		ToCheckForBuyCategory.Add(DatabaseContent.FgPrototypes[282]);

		if (this.Fabricators.Count > 0)
		{
			foreach (ForegroundObject fabricator in this.Fabricators)
			{
				if (List.Contains(fabricator.UnitData.Immutable.NameAddendumTextType))
				{
					continue;
				}

				List.Add(fabricator.UnitData.Immutable.NameAddendumTextType);
			}
		}

		ForegroundObject objectInUse = null;

		// Each object can list several buy categories, and each one is expanded in turn. The
		// helper skips duplicates, so overlapping categories add nothing twice.
		for (int i = 0; i < ToCheckForBuyCategory.Count; i++)
		{
			objectInUse = ToCheckForBuyCategory[i];

			BuyCategory[] buyCategories = objectInUse.UnitData.Immutable.BuyCategories;

			for (int j = 0; j < buyCategories.Length; j++)
			{
				Helper_FillListWithBuildableTypesFromBuyCategory(List, IncludeUnlockables, playersToCheck, buyCategories[j]);
			}
		}

		// Spire ship types depend on a story-wide count of spire shipyards, not on this player's
		// own count.
		int spireManufacturableCountInStoryWorld = SpecialLogic_FallenSpire.Instance.GetStoryRelatedUnitTypeCountExcludingSelfBuildingUnits(ForegroundObjectType.FallenSpire_SpireShipyard);

		if (spireManufacturableCountInStoryWorld > 0)
		{
			// Each spire ship is added only if its unit-type entry exists and its required number
			// of supporting ship types is no more than the shipyard count. For example, a
			// requirement of 2 with 3 shipyards adds the type, while a requirement of 4 does not.
			if (UnitTypes[953] != null)
			{
				if (!List.Contains(ForegroundObjectType.SpireDestroyer))
				{
					if (UnitTypes[953].Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement <= spireManufacturableCountInStoryWorld)
					{
						List.Add(ForegroundObjectType.SpireDestroyer);
					}
				}
			}

			if (UnitTypes[996] != null)
			{
				if (!List.Contains(ForegroundObjectType.SpireCruiser))
				{
					if (UnitTypes[996].Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement <= spireManufacturableCountInStoryWorld)
					{
						List.Add(ForegroundObjectType.SpireCruiser);
					}
				}
			}

			if (UnitTypes[1077] != null)
			{
				if (!List.Contains(ForegroundObjectType.SpireBattleship))
				{
					if (UnitTypes[1077].Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement <= spireManufacturableCountInStoryWorld)
					{
						List.Add(ForegroundObjectType.SpireBattleship);
					}
				}
			}

			if (UnitTypes[1078] != null)
			{
				if (!List.Contains(ForegroundObjectType.SpireDreadnought))
				{
					if (UnitTypes[1078].Immutable.NumberOfSupportingShipTypesRequiredForShipCapIncrement <= spireManufacturableCountInStoryWorld)
					{
						List.Add(ForegroundObjectType.SpireDreadnought);
					}
				}
			}
		}

		// With allies included, the count covers the whole story world; otherwise it counts only
		// this player's spire city hubs. Any count above zero unlocks both of the city buildings
		// below.
		int spireCityCountInStoryWorld = IncludeTypesBuildableByAlliedPlayers ? SpecialLogic_FallenSpire.Instance.GetStoryRelatedUnitTypeCountExcludingSelfBuildingUnits(ForegroundObjectType.FallenSpire_SpireCityHub) : this.GetUnitTypeCount(ForegroundObjectType.FallenSpire_SpireCityHub);

		if (spireCityCountInStoryWorld > 0)
		{
			if (!List.Contains(ForegroundObjectType.FallenSpire_SpireShardReactor))
			{
				List.Add(ForegroundObjectType.FallenSpire_SpireShardReactor);
			}

			if (!List.Contains(ForegroundObjectType.FallenSpire_SpireHabitationCenter))
			{
				List.Add(ForegroundObjectType.FallenSpire_SpireHabitationCenter);
			}
		}
	}

	/// <summary>
	/// Adds the buildable types of one buy category and of its subcategories to List. It skips ship
	/// level 5 and above, bonus ship types that no checked player has unlocked and may use,
	/// tech-gated types when IncludeUnlockables is false and no checked player has the tech, and
	/// types already in List.
	/// </summary>
	private static void Helper_FillListWithBuildableTypesFromBuyCategory(List<ForegroundObjectType> List, bool IncludeUnlockables, List<Player> playersToCheck, BuyCategory buyCat)
	{
		if (buyCat == BuyCategory.Omnipotent) //nothing is buildable from the omnipotent category
		{
			return;
		}

		// The category is looked up by its enum value used as an index into the database table.
		Buy buy = DatabaseContent.BuyCategories[(int)buyCat];

		// A category with no direct types and no subcategories yields nothing.
		if (buy.SubTypes.Count == 0 && buy.SubCategories.Length == 0)
		{
			return;
		}

		List<ForegroundObjectType> subTypes;
		ForegroundObjectType subType;
		ForegroundObject Temp_ForegroundObject;

		int subCategoryCount = 0;

		if (buy.SubCategories != null)
		{
			subCategoryCount = buy.SubCategories.Length;

			if (subCategoryCount > 0)
			{
				// The resolved subcategory Buy objects are cached on the shared Buy entry the
				// first time they are needed, and later calls reuse them.
				if (buy.SubCategoryBuys == null)
				{
					buy.SubCategoryBuys = new Buy[buy.SubCategories.Length];

					for (int i = 0; i < buy.SubCategoryBuys.Length; i++)
					{
						buy.SubCategoryBuys[i] = DatabaseContent.BuyCategories[(int)buy.SubCategories[i]];
					}
				}
			}
		}

		// Index -1 stands for the category's own SubTypes and runs first. Indices 0 and up walk
		// the cached subcategories. For example, a category with 2 subcategories takes three
		// passes: -1, 0 and 1.
		for (int subCatIndex = -1; subCatIndex < subCategoryCount; subCatIndex++)
		{
			subTypes = null;

			if (subCatIndex == -1)
			{
				subTypes = buy.SubTypes;
			}
			else
			{
				// Any null along the way leaves subTypes null, so that pass adds nothing.
				if (buy.SubCategoryBuys != null)
				{
					if (buy.SubCategoryBuys[subCatIndex] != null)
					{
						if (buy.SubCategoryBuys[subCatIndex].SubTypes != null)
						{
							subTypes = buy.SubCategoryBuys[subCatIndex].SubTypes;
						}
					}
				}
			}

			if (subTypes != null)
			{
				for (int j = 0; j < subTypes.Count; j++)
				{
					subType = subTypes[j];

					// The prototype for each type is looked up by its enum value used as an index,
					// and its immutable data drives every filter below.
					Temp_ForegroundObject = DatabaseContent.FgPrototypes[(int)subType];

					if (Temp_ForegroundObject.UnitData.Immutable.ShipLevel >= 5)
					{
						continue;
					}

					// Only types marked as bonus types need an unlock. Passing true makes players
					// whose GetCanUseBonusType refuses the type not count toward that unlock.
					if (DatabaseContent.BonusShipTypeDictionary[(int)Temp_ForegroundObject.UnitData.Immutable.ShipType] == true && !Player.GetDoesPlayerInListHaveUnlockedBonusShipType(playersToCheck, Temp_ForegroundObject.UnitData.Immutable.ShipType, true))
					{
						continue;
					}

					if (!IncludeUnlockables && Temp_ForegroundObject.UnitData.Immutable.Prerequisite != TechType.None && !Player.GetDoesPlayerInListHaveUnlockedTechType(playersToCheck, Temp_ForegroundObject.UnitData.Immutable.Prerequisite))
					{
						continue;
					}

					// The check compares the prototype's Type, and that same Type is what gets
					// added.
					if (List.Contains(Temp_ForegroundObject.UnitData.Immutable.Type))
					{
						continue;
					}

					List.Add(Temp_ForegroundObject.UnitData.Immutable.Type);
				}
			}
		}
	}

	/// <summary>
	/// True as soon as any listed player has ShipType in UnlockedBonusShipTypes. When
	/// ConsiderCorruption is set, players for whom GetCanUseBonusType is false are skipped even if
	/// they have the unlock. An empty list gives false.
	/// </summary>
	private static bool GetDoesPlayerInListHaveUnlockedBonusShipType(List<Player> List, ShipType ShipType, bool ConsiderCorruption)
	{
		Player player;

		for (int i = 0; i < List.Count; i++)
		{
			player = List[i];

			if (ConsiderCorruption && !player.GetCanUseBonusType(ShipType))
			{
				continue;
			}

			if (player.UnlockedBonusShipTypes.Contains(ShipType))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True if any listed player has TechType in UnlockedTechTypes. An empty list gives false.
	/// </summary>
	private static bool GetDoesPlayerInListHaveUnlockedTechType(List<Player> List, TechType TechType)
	{
		Player player;

		for (int i = 0; i < List.Count; i++)
		{
			player = List[i];

			if (player.UnlockedTechTypes.Contains(TechType))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Runs each placement restriction on the unit type in turn and stops at the first one that
	/// fails, putting a localized reason in FailureReasonText. Success sets the text to an empty
	/// string, so every path assigns the out parameter.
	/// </summary>
	public bool CanBuildTypeOnPlanet(ForegroundUnitType UnitType, Planet Planet, out string FailureReasonText)
	{
		if (UnitType == null || Planet == null)
		{
			FailureReasonText = "Programmer Error: one of the parameters was null";
			return false;
		}

		// Fails if the planet holds any one of the listed types.
		if (UnitType.Immutable.CannotBeBuiltInPresenceOfAnyOfTheseTypes != null)
		{
			for (int i = 0; i < UnitType.Immutable.CannotBeBuiltInPresenceOfAnyOfTheseTypes.Length; i++)
			{
				if (Planet.HasAnyOfType(UnitType.Immutable.CannotBeBuiltInPresenceOfAnyOfTheseTypes[i]))
				{
					FailureReasonText = Language.Current.GetValue("CannotBuildWithTypeOnPlanet");
					return false;
				}
			}
		}

		// Fails unless the planet holds every one of the listed types, since each missing entry
		// fails on its own.
		if (UnitType.Immutable.CannotBeBuiltInAbsenceOfAnyOfTheseTypes != null)
		{
			for (int i = 0; i < UnitType.Immutable.CannotBeBuiltInAbsenceOfAnyOfTheseTypes.Length; i++)
			{
				if (!Planet.HasAnyOfType(UnitType.Immutable.CannotBeBuiltInAbsenceOfAnyOfTheseTypes[i]))
				{
					FailureReasonText = Language.Current.GetValue("MissingRequiredTypeOnPlanet");
					return false;
				}
			}
		}

		// Passes if the planet holds at least one of the listed types and fails only when none is
		// present. The local flag turns true when a match is found.
		if (UnitType.Immutable.CannotBeBuiltInAbsenceOfAllOfTheseTypes != null)
		{
			bool cannotBeBuilt = false;

			for (int i = 0; i < UnitType.Immutable.CannotBeBuiltInAbsenceOfAllOfTheseTypes.Length; i++)
			{
				if (Planet.HasAnyOfType(UnitType.Immutable.CannotBeBuiltInAbsenceOfAllOfTheseTypes[i]))
				{
					cannotBeBuilt = true;
					break;
				}
			}

			if (!cannotBeBuilt)
			{
				FailureReasonText = Language.Current.GetValue("MissingRequiredTypeOnPlanet");
				return false;
			}
		}

		// This limit applies only when the restricted list includes the unit's own type. The
		// combined planet count of all listed types is compared with the allowance for the
		// planet's development level.
		if (UnitType.Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist != null && Configuration.ArrayContains<ForegroundObjectType>(UnitType.Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist, UnitType.Immutable.Type))
		{
			int countOfExistingRestrictedTypes = 0;
			int countOfExistingRestrictedTypesAllowedAmount = 0;

			for (int i = 0; i < UnitType.Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist.Length; i++)
			{
				countOfExistingRestrictedTypes += Planet.GetCountOfType(UnitType.Immutable.CannotBeBuiltIfCertainCombinedNumberOfTheseTypesExist[i]);
			}

			countOfExistingRestrictedTypesAllowedAmount = 0;

			// A missing table or an out-of-range development level leaves the allowance at 0, and
			// the count can never be below 0, so the build is refused. For example, with the table
			// {1, 3} and DevelopmentLevel 1, the allowance is 3, so 2 existing units pass and 3
			// fail.
			if (UnitType.Immutable.AllowedCombinedNumberOfRestrictedTypesByDevelopmentTier != null)
			{
				int developmentLevel = Planet.DevelopmentLevel;

				if (developmentLevel >= 0 && developmentLevel < UnitType.Immutable.AllowedCombinedNumberOfRestrictedTypesByDevelopmentTier.Length)
				{
					countOfExistingRestrictedTypesAllowedAmount = UnitType.Immutable.AllowedCombinedNumberOfRestrictedTypesByDevelopmentTier[developmentLevel];
				}
			}

			if (countOfExistingRestrictedTypes >= countOfExistingRestrictedTypesAllowedAmount)
			{
				FailureReasonText = Language.Current.GetValue("CannotBuildReason_TooManyOfRestrictedTypes");
				return false;
			}
		}

		if (UnitType.Immutable.CannotBeBuiltWithinCertainNumberOfHopsOfAnyOfTheseTypes != null)
		{
			// Uses a static scratch list shared by all calls. It is cleared here and again on both
			// exits of this block so the next call starts empty.
			Player.CanBuildTypeOnPlanet_TempList.Clear();
			Player.CanBuildTypeOnPlanet_TempList.Add(Planet);

			Planet p1 = null;

			int objectSinceLastTimeIndex = 0;
			int currentLength;

			// Each pass adds the neighbors of every planet already in the list, so after N passes
			// the list holds all planets within N hops. For example, with 2 hops it holds the
			// planet, its neighbors and their neighbors. With 0 hops only the planet itself is
			// tested.
			for (int k = objectSinceLastTimeIndex; k < UnitType.Immutable.NumberOfHopsForBuildRestriction; k++)
			{
				// The end of the list is captured before the pass, so planets added during this
				// pass are expanded only in the next one.
				currentLength = Player.CanBuildTypeOnPlanet_TempList.Count - 1;

				for (int l = 0; l <= currentLength; l++)
				{
					p1 = Player.CanBuildTypeOnPlanet_TempList[l];

					for (int m = 0; m < p1.LinkedPlanets.Count; m++)
					{
						Planet p2 = p1.LinkedPlanets[m];

						// The Contains check keeps each planet in the list once, even when links
						// form loops.
						if (!Player.CanBuildTypeOnPlanet_TempList.Contains(p2))
						{
							Player.CanBuildTypeOnPlanet_TempList.Add(p2);
						}
					}
				}

				objectSinceLastTimeIndex = currentLength + 1;
			}

			ForegroundObjectType testType;

			//Check for all found planets vs the restricted types array
			for (int n = 0; n < Player.CanBuildTypeOnPlanet_TempList.Count; n++)
			{
				p1 = Player.CanBuildTypeOnPlanet_TempList[n];

				for (int o = 0; o < UnitType.Immutable.CannotBeBuiltWithinCertainNumberOfHopsOfAnyOfTheseTypes.Length; o++)
				{
					testType = UnitType.Immutable.CannotBeBuiltWithinCertainNumberOfHopsOfAnyOfTheseTypes[o];

					// Any forbidden type on any planet in range refuses the build. The list is
					// cleared before returning so it does not carry over into the next call.
					if (p1.HasAnyOfType(testType))
					{
						FailureReasonText = Language.Current.GetValue("CannotBuildReason_ForbiddenTypeOnNearbyPlanet");
						Player.CanBuildTypeOnPlanet_TempList.Clear();
						return false;
					}
				}
			}

			Player.CanBuildTypeOnPlanet_TempList.Clear();
		}

		if (UnitType.Immutable.CannotBeBuiltIfPlanetHasLessThanThisManyWormholes > 0)
		{
			// Only wormholes counted by GetNonOffroadWormholeCount meet this minimum.
			if (Planet.GetNonOffroadWormholeCount() < UnitType.Immutable.CannotBeBuiltIfPlanetHasLessThanThisManyWormholes)
			{
				FailureReasonText = Language.Current.GetValue("CannotBuildReason_RequiresMoreWormholes");
				return false;
			}
		}

		if (UnitType.Immutable.MustBeBuiltOnAIPlanet)
		{
			// Requires a command station on the planet whose owner's player number is 8 or above.
			// A planet with no command station fails.
			if (Planet.OrbitalCommandStation == null || Planet.OrbitalCommandStation.UnitData.PlayerNumber < 8)
			{
				FailureReasonText = Language.Current.GetValue("CannotBuildReason_RequiresAIPlanet");
				return false;
			}
		}

		FailureReasonText = "";
		return true;
	}

	/// <summary>
	/// Resolves a template index into a design and checks it. An index of -1, a missing template
	/// array or an index past its end all give a null design, and then only the base type's
	/// prerequisite is checked.
	/// </summary>
	public bool GetHasTechForShipDesign(ForegroundUnitType BaseUnitType, int TemplateIndex)
	{
		ModularShipTemplate moduleTemplateObject = null;

		if (TemplateIndex != -1)
		{
			if (BaseUnitType.Immutable.ModularShipTemplates != null)
			{
				if (BaseUnitType.Immutable.ModularShipTemplates.Length > TemplateIndex)
				{
					moduleTemplateObject = ModularShipTemplate.GetModuleTemplateObjectFromTemplateIndex(BaseUnitType, TemplateIndex);
				}
			}
		}

		return this.GetHasTechForShipDesign(BaseUnitType, moduleTemplateObject);
	}

	/// <summary>
	/// The hull's own prerequisite must be met, and so must the prerequisite of every non-null
	/// module mounted on the ship. A ship with a null Modules array passes on the hull check alone.
	/// </summary>
	public bool GetHasTechForShip(ForegroundObject Ship)
	{
		if (!Ship.UnitData.Immutable.GetDoesPlayerHavePrerequisite(this))
		{
			return false;
		}

		if (Ship.Modules == null)
		{
			return true;
		}

		ForegroundObject moduleObject;

		for (int i = 0; i < Ship.Modules.Length; i++)
		{
			moduleObject = Ship.Modules[i];

			if (moduleObject == null)
			{
				continue;
			}

			if (!moduleObject.UnitData.Immutable.GetDoesPlayerHavePrerequisite(this))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Checks the base type and then each module type in the design. Empty slots and types with no
	/// entry in UnitTypes are skipped rather than failing the check.
	/// </summary>
	public bool GetHasTechForShipDesign(ForegroundUnitType BaseUnitType, ModularShipTemplate Design)
	{
		if (!BaseUnitType.Immutable.GetDoesPlayerHavePrerequisite(this))
		{
			return false;
		}

		if (Design == null)
		{
			return true;
		}

		ForegroundObjectType currentType;
		ForegroundUnitType unitType;

		for (int i = 0; i < Design.ModuleTypes.Length; i++)
		{
			currentType = Design.ModuleTypes[i];

			if (currentType == ForegroundObjectType.None)
			{
				continue;
			}

			if (UnitTypes[(int)currentType] == null)
			{
				continue;
			}

			unitType = UnitTypes[(int)currentType];

			if (!unitType.Immutable.GetDoesPlayerHavePrerequisite(this))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Picks one bonus ship type that no one on the team has yet and unlocks it for every team
	/// member. It returns that type, or None when it falls back to a separate random unlock for
	/// each member.
	/// </summary>
	public ShipType UnlockBonusUnitTypeForPlayerTeam(Planet RelatedPlanetOrNull, bool UnlockTechIIForFree, bool DeductFromRemainingPicksOnPlanet)
	{
		List<Player> playersToConsiderAffecting = new List<Player>();
		playersToConsiderAffecting.Add(this);

		foreach (Player allyPlayer in Game.Instance.players)
		{
			if (allyPlayer.Number == this.Number || !Player.AreSameTeam(allyPlayer.Number, this.Number))
			{
				continue;
			}

			playersToConsiderAffecting.Add(allyPlayer);
		}

		// Marks every bonus type already unlocked by anyone on the team, indexed by the type's
		// enum value. The candidates below are tested against it.
		bool[] playerTeamAlreadyHasBonusShipTypes = new bool[257];

		foreach (Player playerInTeam in playersToConsiderAffecting)
		{
			foreach (ShipType unlockedType in playerInTeam.UnlockedBonusShipTypes)
			{
				playerTeamAlreadyHasBonusShipTypes[(int)unlockedType] = true;
			}
		}

		// Seeded from the map seed, so every call on the same map starts from the same random
		// sequence.
		MersenneTwister prng = new MersenneTwister(Game.Instance.MapRandomSeed);

		ShipType typeToUnlock = ShipType.None;


		// For non-AI players, the planet's own list of available bonus types is tried first, in
		// order, and the first one the team lacks is taken.
		if (this.Type != PlayerType.AI && RelatedPlanetOrNull != null)
		{
			ShipType candidateType;

			for (int candidateIndex = 0; candidateIndex < RelatedPlanetOrNull.AvailableBonusTypes.Count; candidateIndex++)
			{
				candidateType = RelatedPlanetOrNull.AvailableBonusTypes[candidateIndex];

				if (playerTeamAlreadyHasBonusShipTypes[(int)candidateType])
				{
					continue;
				}

				typeToUnlock = candidateType;
				break;
			}
		}

		if (typeToUnlock == ShipType.None)
		{
			if (this.Type == PlayerType.AI) //Prevent AI from simply always getting types in same order within map planets
			{
				for (int i = 0; i < 40; i++)
				{
					prng.Next();
				}
			}

			int maxRange = DatabaseContent.AllBonusShipTypes.Length;
			// Random draws from the full bonus list are repeated while the type is disabled or the
			// team already has it. After 1000 redraws it gives up and sets None, which sends
			// control to the per-player fallback below.
			typeToUnlock = DatabaseContent.AllBonusShipTypes[prng.Next(0, maxRange)];

			int safetyCounter = 0;

			while (DatabaseContent.IsTriangleOrBonusShipTypeDisabled(typeToUnlock, false, false) || playerTeamAlreadyHasBonusShipTypes[(int)typeToUnlock])
			{
				typeToUnlock = DatabaseContent.AllBonusShipTypes[prng.Next(0, maxRange)];

				safetyCounter++;

				if (safetyCounter >= 1000)
				{
					typeToUnlock = ShipType.None;
					break;
				}
			}
		}

		// On fallback each team member gets its own random unlock from the shared generator, and
		// the planet's remaining picks are reduced once per member when deduction is requested.
		if (typeToUnlock == ShipType.None)
		{
			foreach (Player playerInTeam in playersToConsiderAffecting)
			{
				playerInTeam.UnlockRandomBonusShipType(prng, UnlockTechIIForFree, false);

				if (DeductFromRemainingPicksOnPlanet == true && RelatedPlanetOrNull != null)
				{
					RelatedPlanetOrNull.RemainingBonusShipTypeUnlocksByPlayer[playerInTeam.Number]--;
				}
			}
		}
		else
		{
			this.UnlockSpecificBonusUnitTypeForPlayerTeam(RelatedPlanetOrNull, typeToUnlock, UnlockTechIIForFree, DeductFromRemainingPicksOnPlanet);
		}

		return typeToUnlock;
	}

	/// <summary>
	/// Unlocks NewType for this player and each teammate. When deduction is requested and a planet
	/// is given, each member's remaining pick count on that planet drops by one, with no lower
	/// bound checked here.
	/// </summary>
	public void UnlockSpecificBonusUnitTypeForPlayerTeam(Planet RelatedPlanetOrNull, ShipType NewType, bool UnlockTechIIForFree, bool DeductFromRemainingPicksOnPlanet)
	{
		List<Player> playersToConsiderAffecting = new List<Player>();
		playersToConsiderAffecting.Add(this);

		foreach (Player allyPlayer in Game.Instance.players)
		{
			if (allyPlayer.Number == this.Number || !Player.AreSameTeam(allyPlayer.Number, this.Number))
			{
				continue;
			}

			playersToConsiderAffecting.Add(allyPlayer);
		}

		foreach (Player playerInTeam in playersToConsiderAffecting)
		{
			playerInTeam.UnlockBonusShipType(NewType, UnlockTechIIForFree);

			if (DeductFromRemainingPicksOnPlanet == true && RelatedPlanetOrNull != null)
			{
				RelatedPlanetOrNull.RemainingBonusShipTypeUnlocksByPlayer[playerInTeam.Number]--;
			}
		}
	}

	/// <summary>
	/// Files a newly added object into the player's lists and counters according to its flags and
	/// types, and many objects land in several lists. Zombies are ignored entirely. Objects that
	/// are neither zombie nor active are recorded only as repairers.
	/// </summary>
	public void AddShip(ForegroundObject FGObject)
	{
		if (FGObject.ActionStatus == ActionStatus.Zombie)
		{
			return;
		}

		// This comes before the active check, so an inactive repairer still enters Repairers,
		// while Engineers below only receives active ones.
		if (FGObject.UnitData.Immutable.EngineeringRange > 0 || FGObject.UnitData.Immutable.RepairsAllNearby)
		{
			this.Repairers.Add(FGObject);
		}

		if (FGObject.ActionStatus != ActionStatus.Active)
		{
			return;
		}

		if (FGObject.UnitData.Immutable.IsStarship)
		{
			this.StarshipsAttacked.Add(FGObject);
			this.StarshipsIdle.Add(FGObject);
		}

		switch (FGObject.UnitData.Immutable.ShipType)
		{
			case ShipType.Colony_Ship:
			case ShipType.Transport:
			case ShipType.SpirecraftJumpship:
				this.ColonyShips.Add(FGObject);
				break;

			case ShipType.Command_Station:
			case ShipType.Command_Station_Core:
				this.CommandStations.Add(FGObject);
				break;

			case ShipType.BrokenGolem:
				this.BrokenGolems.Add(FGObject);
				break;

			case ShipType.Astro_Train:
				this.AstroTrains.Add(FGObject);
				break;

			case ShipType.FreeAgentMainShip:
				this.Champions.Add(FGObject);
				break;
		}

		// The fabricator group is chosen by LoadedNameType, so these objects enter both SpaceDocks
		// and Fabricators. FillListWithTypesBuildableByThisPlayer reads both of those lists.
		switch (FGObject.UnitData.Immutable.LoadedNameType)
		{
			case ForegroundObjectType.CoreArmorShipFabricator:
			case ForegroundObjectType.BeamStarshipFabricator:
			case ForegroundObjectType.DecoyDroneFabricator:
			case ForegroundObjectType.CoreArmorShipFabricatorFoldout:
			case ForegroundObjectType.BeamStarshipFabricatorFoldout:
			case ForegroundObjectType.DecoyDroneFabricatorFoldout:
				this.SpaceDocks.Add(FGObject);
				this.Fabricators.Add(FGObject);
				break;

			case ForegroundObjectType.CoreNeedlerTurretController:
				this.Fabricators.Add(FGObject);
				break;
		}

		// Once a resource event has happened, a non-AI player's energy totals are updated as soon
		// as the object is added. For example, an EnergyUse of 500 takes NetEnergy from 2000 to
		// 1500 and adds 500 to NegativeEnergy.
		if (this.HasHadResourceEvent && this.Type != PlayerType.AI && FGObject.ActionStatus == ActionStatus.Active && FGObject.UnitData.EnergyUse > 0)
		{
			this.NetEnergy -= FGObject.UnitData.EnergyUse;
			this.NegativeEnergy += FGObject.UnitData.EnergyUse;
		}

		if (FGObject.UnitData.Immutable.IsAIHomeCommandStation || FGObject.UnitData.Immutable.IsMobileAIHomeCommand || FGObject.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
		{
			this.CommandStationsHome.Add(FGObject);
		}

		// The outer switch picks out the types that have a role list. The inner switch then files
		// each one, and some types, such as advanced factories and research stations, go into two
		// lists.
		switch (FGObject.UnitData.Immutable.Type)
		{
			case ForegroundObjectType.ScienceLab:
			case ForegroundObjectType.SpaceDock:
			case ForegroundObjectType.StarshipConstructor:
			case ForegroundObjectType.AdvancedResearchStation:
			case ForegroundObjectType.AdvancedFactory:
			case ForegroundObjectType.DataCenter:
			case ForegroundObjectType.MobileBuilder:
			case ForegroundObjectType.AstroTrainStation:
			case ForegroundObjectType.CaptiveHumanSettlement:
			case ForegroundObjectType.MineLayer:
			case ForegroundObjectType.MissileSilo:
			case ForegroundObjectType.ScienceLabII:
			case ForegroundObjectType.MercenarySpaceDock:
			case ForegroundObjectType.OrbitalCommandStationHomeCore:
			case ForegroundObjectType.OrbitalCommandStationHomeCoreII:
			case ForegroundObjectType.OrbitalCommandStationHomeCoreIII:
			case ForegroundObjectType.ZenithReserveShipsI:
			case ForegroundObjectType.ZenithReserveShipsII:
			case ForegroundObjectType.ZenithReserveShipsIII:
			case ForegroundObjectType.ZenithReserveShipsIV:
			case ForegroundObjectType.ZenithReserveShipsV:
			case ForegroundObjectType.DistributionNode:
			case ForegroundObjectType.AISuperTerminal:
			case ForegroundObjectType.AICoProcessor:
			case ForegroundObjectType.EMPMine:
			case ForegroundObjectType.EMPMineRemains:

			case ForegroundObjectType.AreaMine:
			case ForegroundObjectType.AreaMineRemains:

			case ForegroundObjectType.CleanupDrone:
			case ForegroundObjectType.AdvancedFactoryCore:
			case ForegroundObjectType.RemainsRebuilderNonCloaked:
			case ForegroundObjectType.CleanupDroneNonCloaked:
			case ForegroundObjectType.FallenSpire_RefugeeOutpost:
			case ForegroundObjectType.FallenSpire_SpireShipyard:
			case ForegroundObjectType.FallenSpire_RefugeeOutpostFoldout:
			case ForegroundObjectType.FallenSpire_SpireShipyardFoldout:
			case ForegroundObjectType.SpireMiningShip:
			case ForegroundObjectType.SpireArchive:
			case ForegroundObjectType.OrbitalCommandStationMobileBuilderFoldout:
			case ForegroundObjectType.HarvesterExoShieldRemains:
			case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorRemains:
			case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIIRemains:
			case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIIIRemains:
			case ForegroundObjectType.AISuperFortress:
			case ForegroundObjectType.IntragalacticWarpGateSpaceDock:
			case ForegroundObjectType.IntragalacticWarpGateMercenarySpaceDock:
			case ForegroundObjectType.IntragalacticWarpGateFabricator:
			case ForegroundObjectType.IntragalacticWarpGateStarshipConstructor:
			case ForegroundObjectType.IntragalacticWarpGateAdvancedFactory:
			case ForegroundObjectType.IntragalacticWarpGateMissileSilo:
			case ForegroundObjectType.AstroTrainStationNoAIP:
			case ForegroundObjectType.AdvancedStarshipConstructor:
			case ForegroundObjectType.AdvancedStarshipConstructorFoldout:

				switch (FGObject.UnitData.Immutable.Type)
				{
					case ForegroundObjectType.OrbitalCommandStationHomeCore:
					case ForegroundObjectType.OrbitalCommandStationHomeCoreII:
					case ForegroundObjectType.OrbitalCommandStationHomeCoreIII:
						this.CommandStationCores.Add(FGObject);
						break;

					case ForegroundObjectType.DataCenter:
						this.DataCenters.Add(FGObject);
						break;

					case ForegroundObjectType.CaptiveHumanSettlement:
						this.CaptiveSettlements.Add(FGObject);
						break;

					case ForegroundObjectType.AstroTrainStationNoAIP:
					case ForegroundObjectType.AstroTrainStation:
						this.AstroTrainStations.Add(FGObject);
						break;

					case ForegroundObjectType.AdvancedResearchStation:
						this.AdvancedResearchStations.Add(FGObject);
						this.ScienceLabs.Add(FGObject);
						break;

					case ForegroundObjectType.AdvancedFactory:
					case ForegroundObjectType.AdvancedFactoryCore:
						this.AdvancedFactories.Add(FGObject);
						this.SpaceDocks.Add(FGObject);
						break;

					case ForegroundObjectType.CleanupDrone:
					case ForegroundObjectType.MobileBuilder:
					case ForegroundObjectType.MineLayer:
					case ForegroundObjectType.RemainsRebuilderNonCloaked:
					case ForegroundObjectType.CleanupDroneNonCloaked:
					case ForegroundObjectType.SpireMiningShip:
					case ForegroundObjectType.OrbitalCommandStationMobileBuilderFoldout:
						this.MobileBuilders.Add(FGObject);
						break;

					case ForegroundObjectType.ScienceLab:
					case ForegroundObjectType.ScienceLabII:
					case ForegroundObjectType.SpireArchive:
						this.ScienceLabs.Add(FGObject);
						break;

					case ForegroundObjectType.SpaceDock:
					case ForegroundObjectType.StarshipConstructor:
					case ForegroundObjectType.MissileSilo:
					case ForegroundObjectType.MercenarySpaceDock:
					case ForegroundObjectType.FallenSpire_RefugeeOutpost:
					case ForegroundObjectType.FallenSpire_SpireShipyard:
					case ForegroundObjectType.FallenSpire_RefugeeOutpostFoldout:
					case ForegroundObjectType.FallenSpire_SpireShipyardFoldout:
						this.SpaceDocks.Add(FGObject);
						break;

					case ForegroundObjectType.ZenithReserveShipsI:
					case ForegroundObjectType.ZenithReserveShipsII:
					case ForegroundObjectType.ZenithReserveShipsIII:
					case ForegroundObjectType.ZenithReserveShipsIV:
					case ForegroundObjectType.ZenithReserveShipsV:
						this.ReserveCaches.Add(FGObject);
						break;

					case ForegroundObjectType.DistributionNode:
						this.DistributionNodes.Add(FGObject);
						break;

					case ForegroundObjectType.AISuperTerminal:
						this.AISuperTerminals.Add(FGObject);
						break;

					case ForegroundObjectType.AICoProcessor:
						this.AICoProcessors.Add(FGObject);
						break;

					case ForegroundObjectType.IntragalacticWarpGateSpaceDock:
					case ForegroundObjectType.IntragalacticWarpGateMercenarySpaceDock:
					case ForegroundObjectType.IntragalacticWarpGateFabricator:
					case ForegroundObjectType.IntragalacticWarpGateStarshipConstructor:
					case ForegroundObjectType.IntragalacticWarpGateAdvancedFactory:
					case ForegroundObjectType.IntragalacticWarpGateMissileSilo:
						this.IntragalacticWarpGates.Add(FGObject);
						this.ColonyShips.Add(FGObject);
						break;

					case ForegroundObjectType.AdvancedStarshipConstructor:
					case ForegroundObjectType.AdvancedStarshipConstructorFoldout:
						{
							this.AdvancedStarshipConstructors.Add(FGObject);
							this.SpaceDocks.Add(FGObject);
						}
						break;
				}

				break;
		}

		if (FGObject.UnitData.Immutable.IsScoutForListings)
		{
			this.Scouts.Add(FGObject);
		}

		if (FGObject.UnitData.Immutable.IsScoutForListings || FGObject.UnitData.Immutable.ShipType == ShipType.Launched_Missile)
		{
			this.ScoutsAndMissiles.Add(FGObject);
		}

		// These human-side lists are kept only for non-AI players.
		if (this.Type != PlayerType.AI && FGObject.ActionStatus != ActionStatus.MinorFaction)
		{
			if (FGObject.UnitData.FinalMetalProduction != 0)
			{
				this.HumanMetalProducers.Add(FGObject);
			}

			if (FGObject.UnitData.EffectiveKnowledgeProduction != 0)
			{
				this.HumanKnowledgeProducers.Add(FGObject);
			}

			if (FGObject.UnitData.EnergyProduction != 0)
			{
				this.HumanEnergyProducers.Add(FGObject);
			}

			if (FGObject.UnitData.Immutable.HackerType != HackerType.None)
			{
				this.HumanHackers.Add(FGObject);
			}

			if (FGObject.UnitData.Immutable.IsHeroShip)
			{
				this.HumanHeroShips.Add(FGObject);
			}

			switch (FGObject.UnitData.Immutable.Type)
			{
				case ForegroundObjectType.ZenithPowerGenerator:
				case ForegroundObjectType.EnergyCollector:
				case ForegroundObjectType.MatterConverter:
					this.HumanReactors.Add(FGObject);
					break;
			}

			if (FGObject.UnitData.Immutable.HasBuildQueue && FGObject.UnitData.Immutable.BuyCategories.Length > 0)
			{
				this.HumanBuildQueues.Add(FGObject);
			}

			// Checks 10 control groups. The object is added to each group whose flag is set on it,
			// and the Contains check stops it from being added twice.
			for (int controlGroupIndex = 0; controlGroupIndex < 10; controlGroupIndex++)
			{
				if (FGObject.ControlGroup != null && FGObject.ControlGroup[controlGroupIndex] == true)
				{
					List<ForegroundObject> controlGroup = this.HumanControlGroups[controlGroupIndex];

					if (!controlGroup.Contains(FGObject))
					{
						controlGroup.Add(FGObject);
					}
				}
			}

			this.HumanAllShips.Add(FGObject);
		}

		if (FGObject.IsSelfBuilding)
		{
			this.SelfBuilders.Add(FGObject);
		}

		if (FGObject.UnitData.Immutable.EngineeringRange > 0 || FGObject.UnitData.Immutable.RepairsAllNearby)
		{
			this.Engineers.Add(FGObject);
		}

		// Swallowed objects are kept out of the per-type and per-ship-type counts, but
		// AllMyShipCount below still counts them.
		if (!FGObject.HasFlag(ForegroundObjectFlags.IsCurrentlyNotCountingForUnitCountsDueToSwallowed))
		{
			this.UnitTypeCounts[(int)FGObject.UnitData.Immutable.Type]++;
			this.ShipTypeCounts[(int)FGObject.UnitData.Immutable.ShipType]++;
		}

		this.AllMyShipCount++;

		// Only ship levels 1 to 5 have a counter, and any other level leaves all five unchanged.
		switch (FGObject.UnitData.Immutable.ShipLevel)
		{
			case 1: //MarkI
				this.MarkIShipCount++;
				break;

			case 2: //MarkII
				this.MarkIIShipCount++;
				break;

			case 3: //MarkIII
				this.MarkIIIShipCount++;
				break;

			case 4: //MarkIV
				this.MarkIVShipCount++;
				break;

			case 5: //MarkV
				this.MarkVShipCount++;
				break;
		}
	}
}
