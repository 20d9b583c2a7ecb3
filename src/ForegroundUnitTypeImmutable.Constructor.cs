using System;

public partial class ForegroundUnitTypeImmutable
{
	/// <summary>
	/// Sets the type and runs the set-up helpers that apply to it: hero and fortress modules take
	/// their mark, costs, images and prerequisites from their name; every other type takes its mark
	/// and description type from its name, the minor faction ships their faction fields, and the
	/// rest the ship type of the same name. Names and description come from the ship language
	/// ("_Full", "_Short", "_Desc"); strength and the cap-scale alternatives are computed last.
	/// </summary>
	public ForegroundUnitTypeImmutable( ForegroundObjectType Type )
	{
		this.Type = Type;
		LoneUnitRadius = 20;
		BaseMaxHealth = 1000;
		// No balance table ships: every type fires the basic shot, a tenth of that health, at the
		// least range the AI places its posts from what they cover (AISubcommanderTypeData).
		ShotType = ForegroundObjectType.ShotBasic;
		BaseAttackPower = 100;
		AttackRange = 1000;
		SelfExplosionTypes = new ForegroundObjectType[] { ForegroundObjectType.ExplosionSmall };
		IsEligibleForHomogenousWave = true;
		LoadedNameType = Type;
		LoadedDescriptionType = Type;
		LoadedCloseZoomImageType = Type;
		AttackAgainstHullTypeBonuses = new FInt[Enum.GetValues( typeof( HullType ) ).Length];
		for ( int i = 0; i < AttackAgainstHullTypeBonuses.Length; i++ )
			AttackAgainstHullTypeBonuses[i] = Mat.One;

		string typeString = Type.ToString();
		if ( ( typeString.StartsWith( "Hero" ) || typeString.StartsWith( "Fortress" ) ) && typeString.Contains( "Module" ) )
			SetUpHeroOrFortressModuleFromTypeString( typeString );
		else
		{
			SetShipLevelAndLoadedDescriptionTypeFromTypeString();
			// The types named ...Starship, in every mark, and the flagships and dreadnoughts the
			// starship constructor offers (Buy) are the starships.
			IsStarship = typeString.TrimEnd( 'I', 'V' ).EndsWith( "Starship" ) || typeString.StartsWith( "Flagship" ) || typeString.StartsWith( "Dreadnought" );
			if ( ( typeString.Contains( "Starbase" ) || typeString.Contains( "CombatShip" ) || typeString.Contains( "CommandShip" ) ) && !typeString.Contains( "FreeAgent" ) )
				SetShipTypeAndRelatedFields();
			else if ( Enum.IsDefined( typeof( ShipType ), LoadedDescriptionType.ToString() ) )
				ShipType = (ShipType)Enum.Parse( typeof( ShipType ), LoadedDescriptionType.ToString() );
			// The armored scout is a scout, the scout starships are the scout starship type.
			else if ( LoadedDescriptionType == ForegroundObjectType.ArmoredScout )
				ShipType = ShipType.Scout;
			else if ( LoadedDescriptionType == ForegroundObjectType.ScoutStarship )
				ShipType = ShipType.Scout_Starship;
			// The engineer drones and the mine layer, the rebuilder the command stations build
			// (ForegroundObject.CommandStation), are engineers and the science labs science ships.
			else if ( LoadedDescriptionType == ForegroundObjectType.EngineerDrone || Type == ForegroundObjectType.MineLayer )
				ShipType = ShipType.Engineer;
			else if ( LoadedDescriptionType == ForegroundObjectType.ScienceLab )
				ShipType = ShipType.Science;
			// The missile ships are the triangle's third, the cruiser ship type (DatabaseContent's
			// towers: Fighter, Bomber, MissileShip at marks I, II, IV, Cruiser at III); the mobile
			// builder is a constructor (Game.UnitCommands) and the colony ship a colony ship (Player's ColonyShips).
			else if ( LoadedDescriptionType == ForegroundObjectType.MissileShip )
				ShipType = ShipType.Cruiser;
			else if ( Type == ForegroundObjectType.MobileBuilder )
				ShipType = ShipType.Constructor;
			else if ( Type == ForegroundObjectType.ColonyShip )
				ShipType = ShipType.Colony_Ship;
			// The transports are the transport type, which Player lists with the colony ships.
			else if ( LoadedDescriptionType == ForegroundObjectType.TransportShip )
				ShipType = ShipType.Transport;
			// The harvesters and their exo-shield are the resource type, which the tech menu needs
			// of a tech's unit and the command station's Economy offers.
			else if ( typeString.Contains( "Harvester" ) && !typeString.Contains( "Remains" ) )
				ShipType = ShipType.Resource;
			// A fleet ship's core version (CoreFighter) is its mark V.
			else if ( typeString.StartsWith( "Core" ) && Enum.IsDefined( typeof( ShipType ), typeString.Substring( 4 ) ) )
			{
				ShipType = (ShipType)Enum.Parse( typeof( ShipType ), typeString.Substring( 4 ) );
				ShipLevel = 5;
			}
			// The orbital and AI command stations hold their planets (not their remains, the
			// guard posts named after them, or the mobile builder's foldout).
			else if ( typeString.Contains( "CommandStation" ) && !typeString.Contains( "Remains" ) && !typeString.Contains( "GuardPost" ) && !typeString.Contains( "Foldout" ) )
				ShipType = ShipType.Command_Station;
			// What a type leaves when destroyed (its name and Remains) is remains.
			else if ( typeString.EndsWith( "Remains" ) )
				ShipType = ShipType.Remains;
			// The starships of no ship type of their own are the fleet starships (GameButton).
			else if ( IsStarship )
				ShipType = ShipType.Fleet_Starship;
			LoadStaticImagesIfNotLoadedAndInitialize( "Ships/" + LoadedCloseZoomImageType + "/", "GalaxyView/" + LoadedCloseZoomImageType, 64, false, 32, false, Mat.Zero, true, true );
		}
		ModuleTechLevel = ShipLevel;
		IsScoutForListings = ShipType == ShipType.Scout || ShipType == ShipType.Scout_Starship || ShipType == ShipType.SpirecraftScout;
		// The scouts listed as scouts scout: a planet they stand on is marked scouted (ForegroundObject).
		IsScout = IsScoutForListings;
		// The triangle (fighters, bombers, cruisers) and the bonus ship types make up the fleet.
		IsTriangleOrBonusFleetShip = ShipType == ShipType.Fighter || ShipType == ShipType.Bomber || ShipType == ShipType.Cruiser ||
			Array.IndexOf( DatabaseContent.AllBonusShipTypes, ShipType ) >= 0;
		// The types named ...Turret are the turrets the command station's Turret and CoreTurret
		// categories offer, their later marks stacked under the first (one column a turret).
		IsTurret = LoadedDescriptionType.ToString().EndsWith( "Turret" );
		IsStackedOnPriorBuyEntry = IsTurret && ShipLevel > 1;
		// The tractor beam turrets, the spire tractor platforms and the AI's tractor guard posts hold
		// one enemy ship a mark within the weapon range.
		if ( LoadedDescriptionType == ForegroundObjectType.TractorBeamTurret || LoadedDescriptionType == ForegroundObjectType.SpireTractorPlatform || LoadedDescriptionType == ForegroundObjectType.AIGuardPost_Tractor )
		{
			DoesTryTractorBeams = true;
			NumberTractorBeams = ShipLevel;
			TractorBeamRange = AttackRange;
		}
		// The force field generator, the forcefield modules and the AI's force fields shield what
		// lies within the weapon range of them.
		CreatesForceField = LoadedDescriptionType == ForegroundObjectType.ForceFieldGenerator || LoadedDescriptionType == ForegroundObjectType.ForcefieldModule ||
			LoadedDescriptionType == ForegroundObjectType.AIForceField || LoadedDescriptionType == ForegroundObjectType.CoreAIForceField;
		if ( CreatesForceField )
			MaxForceFieldRadius = AttackRange;
		// Every type takes the protections around it, the force fields' among them (TryProtections).
		CanBeProtected = true;
		// The gravitational turrets and the AI's gravity guard posts slow the enemy ships within the
		// weapon range to the speed a gravity drill allows (ForegroundObject_Minor).
		if ( LoadedDescriptionType == ForegroundObjectType.GravitationalTurret || LoadedDescriptionType == ForegroundObjectType.AIGuardPost_Gravity )
		{
			GravitationalBeamRange = AttackRange;
			GravitationalBeamMaxSpeed = 8 * RebalanceFactor_GravityDilutionFactor;
		}
		// The radar jammers are hit only from within half the weapon range, as radar jamming halves it.
		if ( LoadedDescriptionType == ForegroundObjectType.RadarJammer )
			RadarDampeningRange = AttackRange / 2;
		// The AI's warp gate (AIStartup puts them on its planets) lets both waves and reinforcements in.
		IsWarpGateWave = IsWarpGateReinforce = Type == ForegroundObjectType.WarpGate;
		// The warp jammer command station keeps the AI's waves from its planet (WaveLogic).
		IsWarpJammer = Type == ForegroundObjectType.OrbitalCommandStationWarpJammer;
		// Every AI type's home command station (AITypeData.HomeCommandStationType), in each mark.
		IsAIHomeCommandStation = LoadedDescriptionType == ForegroundObjectType.OrbitalCommandStationHomeCore;
		// The AI's command station shield guard posts, in each mark, shield the AI command station of
		// their planet (ForegroundObject.Health); the core shield generators shield the AI home command
		// stations, which stand until the core shield network is down (InGameStatsWindow).
		AIProvidesExternalInvincibilityForAICommandStations = LoadedDescriptionType == ForegroundObjectType.AICommandStationShieldGuardPost;
		ProtectsCoreAIGuardPosts = typeString.StartsWith( "CoreShieldGenerator" );
		AIGetsExternalInvincibilityWhenCoreAIGuardPostProtectorsExist = IsAIHomeCommandStation;
		// The capturables the planets' importance checks name pass to whoever takes their planet; the
		// advanced research station (the basic tutorial's) also unlocks a bonus ship type and gives the
		// knowledge an offroad reward gives (OffroadScenarioLogic).
		IsCapturedOnPlanetOwnershipChange = IsCapturableGood = Type == ForegroundObjectType.AdvancedResearchStation || Type == ForegroundObjectType.AdvancedFactory ||
			Type == ForegroundObjectType.AISuperTerminal || Type == ForegroundObjectType.AdvancedStarshipConstructor ||
			ShipType.ToString().StartsWith( "Fabricator" ) || ShipType == ShipType.CoreTurretController;
		UnlocksShipTypeOnCapture = Type == ForegroundObjectType.AdvancedResearchStation;
		KnowledgeGainOnCapture = UnlocksShipTypeOnCapture ? 500 : 0;
		// Every type takes its owner's orders; the command stations build what the code names as
		// theirs, placing what stays where it is and queueing what moves.
		CanBeIssuedPlayerCommands = true;
		if ( ShipType == ShipType.Command_Station )
		{
			HasBuildQueue = true;
			BuyCategories = defaultCommandStationBuyCategories;
		}
		// The space dock builds the fleet ships, marks I to IV (the marks waves pick from,
		// WaveLogic), from its queue.
		else if ( Type == ForegroundObjectType.SpaceDock )
		{
			HasBuildQueue = true;
			BuyCategories = new BuyCategory[] { BuyCategory.I, BuyCategory.II, BuyCategory.III, BuyCategory.IV };
		}
		// The starship constructor builds the starships, marks I to IV, from its queue.
		else if ( Type == ForegroundObjectType.StarshipConstructor )
		{
			HasBuildQueue = true;
			BuyCategories = new BuyCategory[] { BuyCategory.StarshipI, BuyCategory.StarshipII, BuyCategory.StarshipIII, BuyCategory.StarshipIV };
		}
		// The mobile builder places what a command station places, wherever it goes; the colony
		// ship places a command station, which uses it up (GameCommand's PlaceNewShip).
		else if ( ShipType == ShipType.Constructor )
			BuyCategories = defaultCommandStationBuyCategories;
		else if ( ShipType == ShipType.Colony_Ship )
		{
			BuyCategories = new BuyCategory[] { BuyCategory.CommandBuildingCommand };
			IsConsumedAfterBuy = true;
		}
		// The champions (a free agent's ship, its AI copy and the AI's hero hulls) are the hero
		// ships. No file places their module slots: they have none.
		IsHeroShip = typeString.Contains( "FreeAgent" ) || typeString.StartsWith( "AIHero" );
		if ( IsHeroShip )
			ShipAttachmentPoints = new ShipAttachmentPoint[0];
		// The ship types DatabaseContent counts as mobile military, the minor factions' combat ships,
		// the scouts, the engineers and science ships (they assist, or gather knowledge on other
		// planets: AutoExploration), the mobile builder, the colony ship, the transports, the hero ships,
		// the starships (the AI's raid starships among them) and the mobile repair station move at the
		// least speed the AI's ships get at normal combat pace (ForegroundObject.Initialization), and through
		// wormholes; everything else stays where it is.
		if ( DatabaseContent.MobileMilitaryShipTypes[(int)ShipType] || ShipType.ToString().EndsWith( "CombatShip" ) || IsScoutForListings ||
			ShipType == ShipType.Engineer || ShipType == ShipType.Science || ShipType == ShipType.Constructor || ShipType == ShipType.Colony_Ship || ShipType == ShipType.Transport || IsHeroShip || IsStarship ||
			Type == ForegroundObjectType.MobileRepairStation )
		{
			BaseMoveSpeed = 100;
			CanGoThroughWormholes = true;
		}
		// The scouts, the cloaker starships and the enclave starships answer their owner's brave
		// switches (MakeScoutsBrave, MakeCloakerStarshipsBrave, MakeEnclaveStarshipsBrave).
		RespondsToBraveScoutControl = IsScoutForListings;
		RespondsToBraveCloakerStarshipsControl = typeString.StartsWith( "CloakerStarship" );
		RespondsToBraveEnclaveStarshipsControl = typeString.Contains( "NeinzulEnclaveStarship" );
		// The mobile military, the hero ships and the other starships are what the box and the
		// select-military keys take (Game.MouseClicks, Game.KeyDown); those above only where their switch is on.
		IsMilitaryUnitForSelection = DatabaseContent.MobileMilitaryShipTypes[(int)ShipType] || IsHeroShip ||
			IsStarship && !RespondsToBraveScoutControl && !RespondsToBraveCloakerStarshipsControl && !RespondsToBraveEnclaveStarshipsControl;
		// What moves and is military, and the engineers (the drones and the mine layer), may roam free
		// in defence (the auto free-roaming toggles).
		EligibleForAutoFRDBehavior = IsMilitaryUnitForSelection || ShipType == ShipType.Engineer;
		// The military fights: the AI's counts as attack on human planets, as threat elsewhere (Game.SimulationCycle).
		IsDangerousShip = IsMilitaryUnitForSelection;
		// What is built (not the remains) counts for the built and lost statistics and for score, what
		// the code scores for the minor factions' ships (SetShipTypeAndRelatedFields); it can be scrapped
		// and given, but the home command station, which nothing replaces (Game.AddObjects).
		EffectsLostBuiltAndScore = !typeString.Contains( "Remains" );
		BuildScore = 203;
		KillScore = 701;
		CanScrap = CanGive = EffectsLostBuiltAndScore && Type != ForegroundObjectType.OrbitalCommandStationHome;
		// The transports carry the small mobile military (not the hero ships), 50, the most the special
		// unload takes short of all (SpecialUnloadContextMenuItem), and unload 10 a second off their
		// side's planets in the sim's pass for exotic cases (Game.SimulationCycle).
		CanBeTransported = DatabaseContent.MobileMilitaryShipTypes[(int)ShipType];
		if ( ShipType == ShipType.Transport )
		{
			TransportCapacity = 50;
			TransportUnloadsPerGameSecond = 10;
			HasExoticRunNextCycleCase = true;
		}
		// The harvesters' exo-shield protects the harvesters' ship type.
		if ( Type == ForegroundObjectType.HarvesterExoShield )
			ExoShieldShipType = ShipType.Resource;
		// What moves can guard (SetGuardingObject): the garrisons that the AI's start and the
		// tutorials set to guard a post or station stay by it rather than roam as free ships; an
		// exo-shield guards what it is placed on (Game.AddObjects).
		CanGuard = BaseMoveSpeed > 0 || ExoShieldShipType != ShipType.None;
		// What stays where it is is placed where the player clicks and builds itself there, in the
		// least time a queue gives a unit (ForegroundUnitType).
		if ( BaseMoveSpeed <= 0 )
		{
			BuiltViaDirectPlacement = true;
			SelfBuildTime = 1;
		}
		// The harvesters and their exo-shield are placed on every metal spot or harvester of the
		// planet with one Ctrl-click (GameButton's BuyType).
		CanAutoPlaceAtPlanet = LoadedDescriptionType == ForegroundObjectType.MetalHarvester || Type == ForegroundObjectType.HarvesterExoShield;
		// A tech named Unlock and a type's name unlocks that type (UnlockHarvesterExoShield); the
		// science labs (Player's ScienceLabs) research the techs that unlock types.
		TechType unlockTech;
		if ( Prerequisite == TechType.None && Enum.TryParse( "Unlock" + typeString, out unlockTech ) )
			Prerequisite = unlockTech;
		if ( Type == ForegroundObjectType.ScienceLab || Type == ForegroundObjectType.ScienceLabII || Type == ForegroundObjectType.AdvancedResearchStation || Type == ForegroundObjectType.SpireArchive )
			AvailableTechTypes = new TechType[] { TechType.CategoryUnlockUnits };
		// The metal harvesters make metal where they stand, the reactors (Player's HumanReactors)
		// energy, and the science labs knowledge.
		if ( LoadedDescriptionType == ForegroundObjectType.MetalHarvester )
			BaseMetalProduction = 10;
		else if ( Type == ForegroundObjectType.EnergyCollector || Type == ForegroundObjectType.MatterConverter )
			BaseEnergyProduction = 10;
		else if ( ShipType == ShipType.Science )
			BaseKnowledgeProduction = 10;
		// The engineer drones assist within a range (as the minor factions' starbases do), the
		// mobile repair station repairs all within the same range, the types named ...Rebuilder...
		// and the mine layer rebuild remains; these and the command stations run their own searches
		// (Game.SimulationCycle).
		RepairsAllNearby = Type == ForegroundObjectType.MobileRepairStation;
		if ( LoadedDescriptionType == ForegroundObjectType.EngineerDrone || RepairsAllNearby )
			EngineeringRange = 4000;
		RebuildsShips = typeString.Contains( "Rebuilder" ) || Type == ForegroundObjectType.MineLayer;
		DoesTryOtherFind = ShipType == ShipType.Command_Station || Type == ForegroundObjectType.OrbitalCommandStationMobileBuilderFoldout || EngineeringRange > 0 || RepairsAllNearby || RebuildsShips;
		// A type whose name with Remains names a type leaves those remains, which rebuild into it.
		Enum.TryParse( typeString + "Remains", out DropsOnDeath );
		if ( typeString.EndsWith( "Remains" ) )
			Enum.TryParse( typeString.Substring( 0, typeString.Length - "Remains".Length ), out RebuildsInto );

		TypeName = Language.CurrentShips.GetValue( LoadedNameType + "_Full" );
		ShortName = Language.CurrentShips.GetValue( LoadedNameType + "_Short" );
		StoreDescription = Language.CurrentShips.GetValue( LoadedDescriptionType + "_Desc" ) + DescriptionSuffix;
		WaveName = TypeName;
		ShipTypeName = ShipType.ToString();

		LoneUnitRadius2X = LoneUnitRadius * 2;
		LoneUnitRadiusTimes100 = LoneUnitRadius * 100;
		LoneUnitRadiusCircle = Circle.Sizes[LoneUnitRadius];
		AttackRangeQuarter = AttackRange / 4;
		AttackRangeOuterAndRadius = AttackRange + LoneUnitRadius;
		AttackRangeOuterAndRadius5X = AttackRangeOuterAndRadius * 5;
		SetFarZoomCircle();

		BaseStrength = ComputeStrength( true, out StrengthComputationType );
		RelativeStrengthComputationType ignoringMarkComputation;
		BaseStrengthIgnoringMark = ComputeStrength( false, out ignoringMarkComputation );
		BaseNumberThatFitInOneStrengthIgnoringMark = GetNumberThatFitInOneStrengthIgnoringMark();
		ComputeUnitScaleAlternates();
		IsInitialized = true;
	}

	/// <summary>
	/// A module's family is its name without the "Hero" or "Fortress" prefix and the mark suffix;
	/// its Mk I hero and fortress versions and unlock techs are the members named after that family
	/// (None where there is none), and level-1 hardpoint families are the small ones.
	/// </summary>
	private void SetUpHeroOrFortressModuleFromTypeString( string typeString )
	{
		int mark = GetMarkFromHeroOrModFortModuleTypeString( typeString );
		string[] markSuffixes = { "", "II", "III", "IV", "V" };
		int prefixLength = typeString.StartsWith( "Hero" ) ? "Hero".Length : "Fortress".Length;
		string family = typeString.Substring( prefixLength, typeString.Length - prefixLength - markSuffixes[mark - 1].Length );

		ForegroundObjectType heroVersion = ForegroundObjectType.None;
		ForegroundObjectType fortressVersion = ForegroundObjectType.None;
		Enum.TryParse( "Hero" + family, out heroVersion );
		Enum.TryParse( "Fortress" + family, out fortressVersion );
		TechType[] unlockTechs = new TechType[5];
		for ( int i = 0; i < 5; i++ )
			if ( !Enum.TryParse( "UnlockHero" + family + markSuffixes[i], out unlockTechs[i] ) )
				unlockTechs[i] = TechType.None;
		SpecialModuleType size = GetListOfLevel1HardpointModulesForHero( 5, true, true, true, true ).Contains( heroVersion ) ? SpecialModuleType.HeroSmall : SpecialModuleType.HeroLarge;

		HeroAndFortressModuleHelper_SetMarkLevelAndOtherThingsFromType( heroVersion, fortressVersion, unlockTechs[0], unlockTechs[1], unlockTechs[2], unlockTechs[3], unlockTechs[4], size, 5 );
	}
}
