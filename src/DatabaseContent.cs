/*
 * Builds and holds the game's static unit, tech and buy tables. Update step 1 rebuilds the tech
 * and buy prototypes on every call. On its first run it also sorts every ForegroundObjectType into
 * player units and other objects, builds immutable unit data, then one prototype per player unit
 * and one OtherObject per other type. Step 4 fills three deceleration lookup tables, and most
 * other members read these arrays, so Update must run first. The two disable checks combine
 * per-type flags with Game.Instance.Options, ExportExcelSecondaries writes report files from the
 * prototypes, and a per-type queue pool recycles OtherObject instances.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
public class DatabaseContent
{
	public static string[] UnitRelativeLines;

	/// <summary>
	/// Indexed by (int)TechType. Every step 1 call replaces every slot with a fresh Tech, so no
	/// slot is null after the first step 1.
	/// </summary>
	public static Tech[] TechPrototypes = new Tech[(int)TechType.Length];

	/// <summary>
	/// Maps a prerequisite tech to the ship type of the first unit prototype found that needs it
	/// and isn't marked IsInvisibleToTechPrototypeSelection. It is filled only during the first
	/// step 1.
	/// </summary>
	public static ShipType[] TechShipTypes = new ShipType[(int)TechType.Length];

	/// <summary>
	/// Indexed by (int)ForegroundObjectType. Only types flagged in FgObjectIsPlayerUnit get an
	/// entry; all other slots stay null, and the null checks in the prototype loops rely on that.
	/// </summary>
	public static ForegroundUnitTypeImmutable[] ImmutableUnitTypes = new ForegroundUnitTypeImmutable[(int)ForegroundObjectType.Length];

	/// <summary>
	/// For each prerequisite tech, holds the unlocked unit type with the lowest ShipLevel; see the
	/// replacement rule where it is filled.
	/// </summary>
	public static ForegroundUnitType[] TechUnitTypes = new ForegroundUnitType[(int)TechType.Length];

	/// <summary>
	/// Rebuilt on every step 1 call from Buy constructors given default arguments.
	/// </summary>
	public static Buy[] BuyCategories = new Buy[(int)BuyCategory.Length];

	/// <summary>
	/// One prototype per player unit type, with null in every other slot, so every loop over it
	/// must skip nulls.
	/// </summary>
	public static ForegroundObject[] FgPrototypes = new ForegroundObject[(int)ForegroundObjectType.Length];

	/// <summary>
	/// Prototype for each type that is not a player unit. The ship exports read the ShotType text
	/// here through a unit's Immutable.ShotType.
	/// </summary>
	public static OtherObject[] OtherPrototypes = new OtherObject[(int)ForegroundObjectType.Length];

	/// <summary>
	/// Holds the UnitData of each FgPrototypes entry at the same index, so both arrays reach the
	/// same unit data.
	/// </summary>
	public static ForegroundUnitType[] UnitTypes = new ForegroundUnitType[(int)ForegroundObjectType.Length];

	/// <summary>
	/// Indexed by (int)ShipType although it holds ForegroundObjects. Each slot is the first
	/// prototype met for that triangle or bonus ship type, in ForegroundObjectType order.
	/// IsTriangleOrBonusShipTypeDisabled treats a null slot as not disabled.
	/// </summary>
	public static ForegroundObject[] FgTriangleAndBonusPrototypes = new ForegroundObject[(int)ShipType.Length];

	/// <summary>
	/// Per ship type, a five-slot row with one ForegroundObjectType per mark, at slot ShipLevel -
	/// 1. A row exists only for ship types that have at least one triangle or bonus prototype.
	/// </summary>
	private static readonly ForegroundObjectType[][] TriangleAndBonusTypesByShipTypeAndMark = new ForegroundObjectType[(int)ShipType.Length][];

	/// <summary>
	/// True for each bonus ship type plus Fighter, Bomber, Zenith_Bombardment and Cruiser. The
	/// AgainstBasic export keeps only these types.
	/// </summary>
	public static bool[] MobileMilitaryShipTypes = new bool[(int)ShipType.Length];

	/// <summary>
	/// Lookup form of AllBonusShipTypes, filled on the first step 1. Until then every entry is
	/// false, so no type counts as a bonus type.
	/// </summary>
	public static bool[] BonusShipTypeDictionary = new bool[(int)ShipType.Length];

	/// <summary>
	/// Filled only by RecalculateCurrentBonusShipTypes. It reflects the game options as they were
	/// at the last call, not later changes.
	/// </summary>
	public static List<ShipType> CurrentBonusShipTypes = new List<ShipType>();

	/// <summary>
	/// Types listed here are flagged in BonusShipTypeDictionary and MobileMilitaryShipTypes only
	/// during the first step 1, and their order here is the order of CurrentBonusShipTypes.
	/// </summary>
	public static ShipType[] AllBonusShipTypes = new ShipType[] 
		{
			ShipType.Anti_Armor,
			ShipType.Armored,
			ShipType.Cutlass,
			ShipType.Deflector,
			ShipType.Infiltrator,
			ShipType.MLRS,
			ShipType.Parasite,
			ShipType.Plane,
			ShipType.Raider,
			ShipType.Raptor,
			ShipType.Shield,
			ShipType.Sniper,
			ShipType.Spider,
			ShipType.Tank,
			ShipType.Lazer_Gatling,
			ShipType.Autocannon,

			ShipType.Teleport_Raider,
			ShipType.Teleport_Station,
			ShipType.Bulletproof,
			ShipType.Electric_Shuttle,
			ShipType.MicroFighter,
			ShipType.EtherJet,
			ShipType.Vampire,
			ShipType.Eye_Bot,

			ShipType.Munitions,
			ShipType.ZenithBombardment,
			ShipType.ZenithAutoBomb,
			ShipType.GrenadeLauncher,
			ShipType.ZenithElectricBomber,
			ShipType.SentinelFrigate,
			ShipType.ZenithMirror,
			ShipType.ZenithParalyzer,
			ShipType.ShieldBooster,
			ShipType.ZenithBeamFrigate,
			ShipType.ZenithChameleon,
			ShipType.ZenithPolarizer,
			ShipType.ZenithViralShredder,

			ShipType.ImpulseReactionEmitter,
			ShipType.AcidSprayer,
			ShipType.YounglingCommando,
			ShipType.YounglingTiger,
			ShipType.YounglingVulture,
			ShipType.YounglingWeasel,
			ShipType.YounglingNanoswarm,
			ShipType.SpireArmorRotter,
			ShipType.SpireBladeSpawner,
			ShipType.SpireGravityDrain,
			ShipType.SpireGravityRipper,
			ShipType.SpireMaw,
			ShipType.SpireMiniRam,
			ShipType.SpireStealthBattleship,
			ShipType.SpireTeleportingLeech,
			ShipType.SpireTractorPlatform,
			ShipType.ZenithMedicFrigate,
			ShipType.TackleDroneLauncher,
			ShipType.NeinzulScapegoat,
			ShipType.SpireRailcluster,
			ShipType.ZenithSiegeEngine,
			ShipType.ZenithReprocessor,
			ShipType.YounglingFirefly,
			ShipType.Saboteur,
			ShipType.SpireCorvette,
			ShipType.LightningTorpedoFrigate,
			ShipType.ZenithDevestator,
			ShipType.NeinzulRailpod,
			ShipType.ZenithHydra,
			ShipType.ProtectorStarship,
			ShipType.NeinzulCombatCarrier,
			ShipType.YounglingShrike,
			ShipType.Powerslaver,
			ShipType.TranslocatorStarship,
			ShipType.LightningStarship
		};

	/// <summary>
	/// Each of its twelve entries also appears in AllBonusShipTypes.
	/// </summary>
	public static ShipType[] NastyAsAIBonusShipTypes = new ShipType[] 
		{
			ShipType.Infiltrator,
			ShipType.Shield,
			ShipType.MicroFighter,
			ShipType.Eye_Bot,

			ShipType.Munitions,
			ShipType.ZenithBombardment,
			ShipType.SpireBladeSpawner,
			ShipType.SpireGravityDrain,
			ShipType.TackleDroneLauncher,
			ShipType.ZenithSiegeEngine,
			ShipType.LightningTorpedoFrigate,
			ShipType.ZenithDevestator
		};

	/// <summary>
	/// Set from the enum member's name during the first step 1 for any name containing Zenith.
	/// IsSpireType gets names that contain Spire but not Zenith.
	/// </summary>
	public static bool[] IsZenithType = new bool[(int)ForegroundObjectType.Length];

	public static bool[] IsSpireType = new bool[(int)ForegroundObjectType.Length];

	/// <summary>
	/// Lookup form of CoreBonusTypes, indexed by ForegroundObjectType and filled on the first step
	/// 1.
	/// </summary>
	public static bool[] CoreBonusTypeDictionary = new bool[(int)ForegroundObjectType.Length];

	public static ForegroundObjectType[] CoreBonusTypes = new ForegroundObjectType[] 
		{
			ForegroundObjectType.CoreArmorShip,
			ForegroundObjectType.CoreAstroPlane,
			ForegroundObjectType.CoreBattleCruiser,
			ForegroundObjectType.CoreBomber,
			ForegroundObjectType.CoreDemonHand,
			ForegroundObjectType.CoreDrone,
			ForegroundObjectType.CoreLeech,
			ForegroundObjectType.CorePredator,
			ForegroundObjectType.CoreRaider,

			ForegroundObjectType.CoreZenithBombardment,
			ForegroundObjectType.CoreGrenadeLauncher,
			ForegroundObjectType.CoreZenithElectricBomber,
			ForegroundObjectType.CoreSentinelFrigate,
			ForegroundObjectType.CoreZenithMirror,
			ForegroundObjectType.CoreZenithParalyzer,
			ForegroundObjectType.CoreZenithBeamFrigate,
			ForegroundObjectType.CoreZenithChameleon,
			ForegroundObjectType.CoreZenithPolarizer,

			ForegroundObjectType.CoreImpulseReactionEmitter,
			ForegroundObjectType.CoreAcidSprayer,
			ForegroundObjectType.CoreYounglingCommando,
			ForegroundObjectType.CoreYounglingTiger,
			ForegroundObjectType.CoreYounglingVulture,
			ForegroundObjectType.CoreYounglingWeasel,
			ForegroundObjectType.CoreYounglingNanoswarm,
			ForegroundObjectType.CoreFighter,
			ForegroundObjectType.CoreMicroFighter,
			ForegroundObjectType.CoreBulletproofFighter,
			ForegroundObjectType.CoreSpireArmorRotter,
			ForegroundObjectType.CoreSpireBladeSpawner,
			ForegroundObjectType.CoreSpireGravityDrain,
			ForegroundObjectType.CoreSpireGravityRipper,
			ForegroundObjectType.CoreSpireMaw,
			ForegroundObjectType.CoreSpireMiniRam,
			ForegroundObjectType.CoreSpireStealthBattleship,
			ForegroundObjectType.CoreSpireTeleportingLeech,
			ForegroundObjectType.CoreSpireTractorPlatform,
			ForegroundObjectType.CoreZenithMedicFrigate,
			ForegroundObjectType.CoreTackleDroneLauncher,
			ForegroundObjectType.CoreNeinzulScapegoat,
			ForegroundObjectType.CoreSpireRailcluster,
			ForegroundObjectType.CoreZenithSiegeEngine,
			ForegroundObjectType.CoreZenithReprocessor,
			ForegroundObjectType.CoreYounglingFirefly,
			ForegroundObjectType.CoreSaboteur,
			ForegroundObjectType.CoreSpireCorvette,

			ForegroundObjectType.CoreSpaceTank,
			ForegroundObjectType.CoreSniper,
			ForegroundObjectType.CoreElectricShuttle,
			ForegroundObjectType.CoreVorticularCutlass,
			ForegroundObjectType.CoreInfiltrator,
			ForegroundObjectType.CoreEyeBot,
			ForegroundObjectType.CoreAutocannonMinipod,
			ForegroundObjectType.CoreDeflectorDrone,
			ForegroundObjectType.CoreEtherJet,
			ForegroundObjectType.CoreShieldBearer,
			ForegroundObjectType.CoreAntiArmorShip,
			ForegroundObjectType.CoreMLRS,
			ForegroundObjectType.CoreMunitionsBooster,
			ForegroundObjectType.CoreTeleportRaider,
			ForegroundObjectType.CoreTeleportBattleStation,
			ForegroundObjectType.CoreZenithAutoBomb,
			ForegroundObjectType.CoreShieldBooster,
			ForegroundObjectType.CoreZenithViralShredder,
			ForegroundObjectType.CoreZenithDevestator,
			ForegroundObjectType.CoreNeinzulRailpod,
			ForegroundObjectType.CoreZenithHydra,
			ForegroundObjectType.CoreProtectorStarship,
			ForegroundObjectType.CoreYounglingShrike
		};

	/// <summary>
	/// True types get immutable data and a ForegroundObject prototype; false types get an
	/// OtherObject prototype instead.
	/// </summary>
	public static bool[] FgObjectIsPlayerUnit = new bool[(int)ForegroundObjectType.Length];

	/// <summary>
	/// A copy of SimpleShipTypes sorted by enum name, with SimpleShipTypeDictionary as its lookup
	/// form. Both are filled on the first step 1.
	/// </summary>
	public static List<ShipType> SimpleShipTypeList = new List<ShipType>();

	public static bool[] SimpleShipTypeDictionary = new bool[(int)ShipType.Length];

	/// <summary>
	/// Under ShipDifficulty.Simple, only bonus types listed here stay enabled. No entry here
	/// appears in ComplexShipTypes. A bonus type in neither list, such as Cutlass, is allowed under
	/// Normal but blocked under Simple.
	/// </summary>
	public static ShipType[] SimpleShipTypes = new ShipType[] 
		{
			ShipType.Anti_Armor,
			ShipType.Armored,
			ShipType.MLRS,
			ShipType.Parasite,
			ShipType.Plane,
			ShipType.Raider,
			ShipType.Raptor,
			ShipType.Tank,
			ShipType.Lazer_Gatling,
			ShipType.Autocannon,

			ShipType.Bulletproof,
			ShipType.Electric_Shuttle,
			ShipType.MicroFighter,
			ShipType.ZenithBombardment,
			ShipType.SpireRailcluster,
			ShipType.ZenithDevestator,
			ShipType.ZenithHydra
		};

	/// <summary>
	/// A copy of ComplexShipTypes sorted by enum name, with ComplexShipTypeDictionary as its lookup
	/// form. Both are filled on the first step 1.
	/// </summary>
	public static List<ShipType> ComplexShipTypeList = new List<ShipType>();

	public static bool[] ComplexShipTypeDictionary = new bool[(int)ShipType.Length];

	/// <summary>
	/// Bonus types listed here are disabled when AvailableShips is Normal.
	/// </summary>
	public static ShipType[] ComplexShipTypes = new ShipType[] 
		{
			ShipType.Spider,
			ShipType.Teleport_Raider,
			ShipType.Teleport_Station,
			ShipType.EtherJet,
			ShipType.Eye_Bot,

			ShipType.Munitions,
			ShipType.ZenithAutoBomb,
			ShipType.ShieldBooster,
			ShipType.YounglingVulture,
			ShipType.SpireArmorRotter,
			ShipType.SpireBladeSpawner,
			ShipType.SpireMaw,
			ShipType.SpireTractorPlatform,
			ShipType.ZenithMedicFrigate,
			ShipType.TackleDroneLauncher,
			ShipType.NeinzulScapegoat,
			ShipType.ZenithSiegeEngine,
			ShipType.YounglingFirefly,
			ShipType.SpireCorvette,
			ShipType.LightningTorpedoFrigate,
			ShipType.ProtectorStarship,
			ShipType.Powerslaver
		};


	/// <summary>
	/// Each table holds 5000 sums filled by Update step 4. Index 0 is never written and stays 0.
	/// </summary>
	public static int[] DecelerationRangeTable1 = new int[5000];
	public static int[] DecelerationRangeTable2 = new int[5000];
	public static int[] DecelerationRangeTable3 = new int[5000];

	/// <summary>
	/// Splits step 1 into a full one-time build and, on later calls, a lighter reinitialization of
	/// the prototypes that already exist.
	/// </summary>
	private static bool HasUpdatedFirstTime = false;

	/// <summary>
	/// UpdateDoAllSteps calls Update once for each step from 1 up to this value.
	/// </summary>
	public static int NUMBER_OF_STEPS_IN_UPDATE = 4;

	/// <summary>
	/// Rebuilds the list from scratch, keeping AllBonusShipTypes order. It passes false for both
	/// ignore flags, so the difficulty setting and game options both apply. It needs
	/// BonusShipTypeDictionary and the prototypes from the first step 1 and reads
	/// Game.Instance.Options.
	/// </summary>
	public static void RecalculateCurrentBonusShipTypes()
	{
		CurrentBonusShipTypes.Clear();
		foreach ( ShipType Type in AllBonusShipTypes )
		{
			if ( !IsTriangleOrBonusShipTypeDisabled( Type, false, false ) )
				CurrentBonusShipTypes.Add( Type );
		}
	}
	/// <summary>
	/// Checks run in order and the first hit returns true: no unit data, then option and expansion
	/// rules, then the difficulty filter, then the ShipTypeData DoNotSeedIntoNewGame flag.
	/// IgnoreGameOptions skips only the option toggles, not the expansion check.
	/// </summary>
	public static bool IsTriangleOrBonusShipTypeDisabled( ShipType Type, bool IgnoreAvailableShips, bool IgnoreGameOptions)
	{
		// A ship type with no triangle or bonus prototype is reported as enabled, not disabled.
		if ( FgTriangleAndBonusPrototypes[(int)Type] == null )
			return false;

		ForegroundObject prototypeForType = FgTriangleAndBonusPrototypes[(int)Type];
		// A prototype without unit data counts as disabled.
		if ( prototypeForType.UnitData == null )
			return true;

		// Passes the prototype's own ForegroundObjectType, so options and expansions are checked
		// against that unit's immutable data.
		if ( IsShipDisabledForNonTriangleOrBonusRelatedReason( IgnoreGameOptions, prototypeForType.UnitData.Immutable.Type ) )
			return true;

		// The difficulty filter applies only to bonus types, and IgnoreAvailableShips skips it.
		if ( BonusShipTypeDictionary[(int)Type] && !IgnoreAvailableShips )
		{
			// Normal blocks complex types and Simple allows only simple types. Any other setting
			// adds no restriction here.
			switch ( Game.Instance.Options.AvailableShips )
			{
				case ShipDifficulty.Normal:
					if (ComplexShipTypeDictionary[(int)Type])
						return true;
					break;
				case ShipDifficulty.Simple:
					if (!SimpleShipTypeDictionary[(int)Type])
						return true;
					break;
			}
		}

		// Even when every earlier check passes, ShipTypeData can still keep a ship type out of new
		// games.
		if ( ShipTypeData.Dictionary[(int)Type].DoNotSeedIntoNewGame )
			return true;

		return false;
	}

	/// <summary>
	/// Checks one unit type against the toggleable game options, which IgnoreGameOptions skips. In
	/// every case it also checks the type's expansion and its own DoNotSeedIntoNewGames flag.
	/// ImmutableUnitTypes must hold an entry for Type.
	/// </summary>
	public static bool IsShipDisabledForNonTriangleOrBonusRelatedReason( bool IgnoreGameOptions, ForegroundObjectType Type )
	{
		ForegroundUnitTypeImmutable immutable = ImmutableUnitTypes[(int)Type];

		if ( !IgnoreGameOptions )
		{
			// Each check disables the type when the option is off and the unit has the matching
			// capability. A unit with none of these capabilities passes them all, and tractor
			// beams count for any range above zero.
			if (!Game.Instance.Options.HasParasites && immutable.IsReclamator)
				return true;

			if (!Game.Instance.Options.HasCloaking && immutable.HasCloaking)
				return true;

			if (!Game.Instance.Options.HasTeleporting && immutable.UsesTeleportation)
				return true;

			if (!Game.Instance.Options.HasTractorBeams && immutable.TractorBeamRange > 0)
				return true;
			if (!Game.Instance.Options.HasSwallowers && ( immutable.SwallowsEnemyShips || immutable.SwallowsEnemyStarshipsOnly ) )
				return true;

			if (!Game.Instance.Options.HasStarships && immutable.IsStarship)
				return true;

			if (!Game.Instance.Options.HasFastDrones && immutable.IsFastDroneLauncher)
				return true;
		}

		// Expansion.Length counts as disabled. This runs before the EnabledExpansions lookup so
		// that value is never used as an index there. Expansion.None never needs an enabled
		// expansion.
		if ( immutable.AssociatedExpansion == Expansion.Length )
			return true;
		if ( immutable.AssociatedExpansion != Expansion.None )
		{
			if (Game.Instance.Options.EnabledExpansions[(int)immutable.AssociatedExpansion] == false)
				return true;
		}

		if ( immutable.DoNotSeedIntoNewGames )
			return true;

		return false;
	}

	/// <summary>
	/// Steps 2 and 3 match no branch in Update, so only steps 1 and 4 do any work.
	/// </summary>
	public static void UpdateDoAllSteps()
	{
		for ( int index = 1; index <= NUMBER_OF_STEPS_IN_UPDATE; index++ ) 
			Update( index );
	}

	/// <summary>
	/// Runs one numbered initialization stage; a Step value that matches neither branch does
	/// nothing. Step 1 must come before anything that reads the unit arrays.
	/// </summary>
	public static void Update(int Step)
	{
		if ( Step == 1 )
		{
			//NOTE that some of the values that were initialized as Tech class variables are ALSO still initialized in the config loading.
			//Just some structural weirdness I hadn't gotten around to trying to clean up.  Hasn't proven problematic yet, so no need! :)
			for ( int index = 0; index < (int)TechType.Length; index++ )
			{
				// Tech prototypes are rebuilt from scratch on every step 1, including later calls.
				Tech partial = new Tech( (TechType)index );

				TechPrototypes[(int)partial.Type] = partial;
			}

			for ( int index = 0; index < (int)BuyCategory.Length; index++ )
			{
				//We basically this like this to get any default values that aren't in a text file
				//NOTE: that we don't set nonexistant buyCategory values to their fallback versions.  The missing variable on the other end was the only issue there.
				Buy partial = new Buy( (BuyCategory)index, false, false, Mat.Zero, AITypeData.Dictionary[0], -1, null, null, null, null );

				BuyCategories[(int)partial.Type] = partial;
			}

			// Later step 1 calls only refresh the prototypes built on the first call. The
			// classification tables below are never rebuilt, so edits to the static lists take
			// effect only on the first call.
			if (HasUpdatedFirstTime)
			{
				foreach (ForegroundObject prototype in FgPrototypes)
				{
					if ( prototype == null )
						continue;
					// For each prototype, this reinitializes its unit data, recomputes dependent
					// variables at position 0,0 for its own player number and type, and resets its
					// text lines. AISubroutineTypeData.UpdateForScale runs once after the loop.
					prototype.UnitData.PerformAnyNecessaryReinitialization();
					prototype.InitializeDependentVariables(0, 0, prototype.UnitData.PlayerNumber, prototype.UnitData.Immutable.Type);
					prototype.UnitData.ResetTextLines();
				}
				AISubroutineTypeData.UpdateForScale();
			}
			else
			{
				// The flag is set before the build below, so a later step 1 takes the refresh
				// branch even if this build throws part way through.
				HasUpdatedFirstTime = true;

				foreach (ShipType type in AllBonusShipTypes)
				{
					BonusShipTypeDictionary[(int)type] = true;
					MobileMilitaryShipTypes[(int)type] = true;
				}

				MobileMilitaryShipTypes[(int)ShipType.Fighter] = true;  //this is REALLY to flip on the Fighters and Bombers, nothing else, but that's not the right work for this, since it's in a spot that doesn't get highlighted properly.  Thus we flip those on alongside the other bonuses mentioned here.  We could just do it outright at the strong weak list, but no sense making that more fragile
				MobileMilitaryShipTypes[(int)ShipType.Bomber] = true;
				MobileMilitaryShipTypes[(int)ShipType.Zenith_Bombardment] = true;
				MobileMilitaryShipTypes[(int)ShipType.Cruiser] = true;


				foreach (ForegroundObjectType coreType in CoreBonusTypes)
					CoreBonusTypeDictionary[(int)coreType] = true;

				// Walks every enum member from None up to, but not including, Length and
				// classifies it by name. CoreZenithMirror becomes a Zenith type, CoreSpireMaw a
				// Spire type, and a name with both words counts only as Zenith.
				ForegroundObjectType typeToCheck = ForegroundObjectType.None;
				while (typeToCheck < ForegroundObjectType.Length)
				{
					string name = typeToCheck.ToString();
					if (name.Contains("Zenith"))
						IsZenithType[(int)typeToCheck] = true;
					else if (name.Contains("Spire"))
						IsSpireType[(int)typeToCheck] = true;
					typeToCheck++;
				}

				foreach (ShipType type in SimpleShipTypes)
				{
					SimpleShipTypeList.Add(type);
					SimpleShipTypeDictionary[(int)type] = true;
				}
				foreach (ShipType type in ComplexShipTypes)
				{
					ComplexShipTypeList.Add(type);
					ComplexShipTypeDictionary[(int)type] = true;
				}
				// Compares the enum names with a culture-aware comparison, so these lists are
				// alphabetical while the source arrays keep their written order.
				SimpleShipTypeList.Sort((ShipType s1, ShipType s2) =>
				{
					return s1.ToString().CompareTo(s2.ToString());
				});
				ComplexShipTypeList.Sort((ShipType s1, ShipType s2) =>
				{
					return s1.ToString().CompareTo(s2.ToString());
				});

				///This is complicated strange logic for determining what is a player unit (or will become one), and if it is one, it allocates its complex classes (each ForegroundUnitType within the bundle ForegroundObjectPrototype), does some moderately light initialization, and then specifically initializes all the simple "other" classes while the complex ones wait later

				for ( ForegroundObjectType objectType = ForegroundObjectType.None; (int)objectType < (int)ForegroundObjectType.Length; objectType++ )
				{
					// Types listed in this switch are not player units. Any other member,
					// including one newly added to the enum, falls to default and becomes a player
					// unit with immutable data and a ForegroundObject prototype.
					switch ( objectType )
					{
						case ForegroundObjectType.None:
						case ForegroundObjectType.ShotBasic:
						case ForegroundObjectType.Shield:
						case ForegroundObjectType.ExplosionLarge:
						case ForegroundObjectType.ShotMissile:
						case ForegroundObjectType.ShotDouble:
						case ForegroundObjectType.ShotTiny:
						case ForegroundObjectType.ShotBasicLazer:
						case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactor:
						case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorII:
						case ForegroundObjectType.Junk1:
						case ForegroundObjectType.Junk2:
						case ForegroundObjectType.Junk3:
						case ForegroundObjectType.Junk4:
						case ForegroundObjectType.Junk5:
						case ForegroundObjectType.Junk6:
						case ForegroundObjectType.Junk7:
						case ForegroundObjectType.Junk8:
						case ForegroundObjectType.Junk9:
						case ForegroundObjectType.Junk10:
						case ForegroundObjectType.Junk11:
						case ForegroundObjectType.Junk12:
						case ForegroundObjectType.Junk13:
						case ForegroundObjectType.Junk14:
						case ForegroundObjectType.Junk15:
						case ForegroundObjectType.Junk16:
						case ForegroundObjectType.Junk17:
						case ForegroundObjectType.Junk18:
						case ForegroundObjectType.Junk19:
						case ForegroundObjectType.Junk20:
						case ForegroundObjectType.Junk21:
						case ForegroundObjectType.Junk22:
						case ForegroundObjectType.Junk23:
						case ForegroundObjectType.Junk24:
						case ForegroundObjectType.Junk25:
						case ForegroundObjectType.Junk26:
						case ForegroundObjectType.Junk27:
						case ForegroundObjectType.Junk28:
						case ForegroundObjectType.Junk29:
						case ForegroundObjectType.Junk30:
						case ForegroundObjectType.Junk31:
						case ForegroundObjectType.Junk32:
						case ForegroundObjectType.Junk33:
						case ForegroundObjectType.Junk34:
						case ForegroundObjectType.Junk35:
						case ForegroundObjectType.Junk36:
						case ForegroundObjectType.Junk37:
						case ForegroundObjectType.Junk38:
						case ForegroundObjectType.EnergyCapsule:
						case ForegroundObjectType.ShotEnergyBomb:
						case ForegroundObjectType.ShotFastLazer:
						case ForegroundObjectType.Wormhole:
						case ForegroundObjectType.ShotArmorPiercingMissle:
						case ForegroundObjectType.DeprecatedDoNotRemove_CrystalDeposit:
						case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvester:
						case ForegroundObjectType.Rock1:
						case ForegroundObjectType.Rock2:
						case ForegroundObjectType.Rock3:
						case ForegroundObjectType.Rock4:
						case ForegroundObjectType.Rock5:
						case ForegroundObjectType.Rock6:
						case ForegroundObjectType.Rock7:
						case ForegroundObjectType.Rock8:
						case ForegroundObjectType.Rock9:
						case ForegroundObjectType.Rock10:
						case ForegroundObjectType.Rock11:
						case ForegroundObjectType.Rock12:
						case ForegroundObjectType.DeprecatedDoNotRemove_CrystalManufactory:
						case ForegroundObjectType.DeprecatedDoNotRemove_MetalManufactory:
						case ForegroundObjectType.ShotMLRSMissile:
						case ForegroundObjectType.ShotTinyRapid:
						case ForegroundObjectType.ShotFlare:
						case ForegroundObjectType.UnusedCommandPostOld:
						case ForegroundObjectType.UnusedStealthCommandPostOld:
						case ForegroundObjectType.Unused1:
						case ForegroundObjectType.ShotElectric:
						case ForegroundObjectType.ShotBlades:
						case ForegroundObjectType.UnusedCoreCommandStationOld:
						case ForegroundObjectType.UnusedCoreCommandPostOld:
						case ForegroundObjectType.UnusedCoreCommandPostStealthOld:
						case ForegroundObjectType.ShotNegativeEnergy:
						case ForegroundObjectType.ShotNegativeEnergyFlare:
						case ForegroundObjectType.ShotDoubleLazer:
						case ForegroundObjectType.ShotStar:
						case ForegroundObjectType.ShotIon:
						case ForegroundObjectType.ShotLightning:
						case ForegroundObjectType.ShotArmorPiercingMissleFast:
						case ForegroundObjectType.ExplosionSmall:
						case ForegroundObjectType.WormholeActive:
						case ForegroundObjectType.ExplosionLightningBall:
						case ForegroundObjectType.ShotEnergyWave:
						case ForegroundObjectType.ShotFlameWave:
						case ForegroundObjectType.UnusedPermaMineOld:
						case ForegroundObjectType.Unused4:
						case ForegroundObjectType.Unused5:
						case ForegroundObjectType.Unused6:
						case ForegroundObjectType.Unused7:
						case ForegroundObjectType.Unused8:
						case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIII:
						case ForegroundObjectType.ShotParalyzer:
						case ForegroundObjectType.Unused13:
						case ForegroundObjectType.Unused14:
						case ForegroundObjectType.Unused15:
						case ForegroundObjectType.Unused16:
						case ForegroundObjectType.Unused2:
						case ForegroundObjectType.ExplosionLarge2:
						case ForegroundObjectType.ExplosionLargeGrenade:
						case ForegroundObjectType.ExplosionGrenade:
						case ForegroundObjectType.ShotGrenade:
						case ForegroundObjectType.ShotGrenadeII:
						case ForegroundObjectType.ShotGrenadeIII:
						case ForegroundObjectType.ShotGrenadeIV:
						case ForegroundObjectType.ShotGrenadeV:
						case ForegroundObjectType.ShotArtillery:
						case ForegroundObjectType.ShotBeamWeapon:
						case ForegroundObjectType.ShotAcid:
						case ForegroundObjectType.ShotImpulseReactive:
						case ForegroundObjectType.ShotEnergyBurst:
						case ForegroundObjectType.ShotTranslocationLightning:
						case ForegroundObjectType.ShotMassDriver:
						case ForegroundObjectType.ExplosionLargeGreen:
						case ForegroundObjectType.UnusedControlNodeAllowTeamControlOfShips:
						case ForegroundObjectType.UnusedControlNodeEngineersPreferNonMilitary:
						case ForegroundObjectType.UnusedControlNodeDisableAutoManufactoryManagement:
						case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerI:
						case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerII:
						case ForegroundObjectType.UnusedControlNodeAutoBuildEngineerIII:
						case ForegroundObjectType.UnusedControlNodeAutoFRDMilitary:
						case ForegroundObjectType.UnusedControlNodeAutoFRDEngineers:
						case ForegroundObjectType.UnusedControlNodeFRDLimitedTo80000:
						case ForegroundObjectType.UnusedControlNodeAutoBuildRebuilders:
						case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistAllies:
						case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistQueues:
						case ForegroundObjectType.Unused12:
						case ForegroundObjectType.UnusedControlNodeMakeFormationOffsetsSticky:
						case ForegroundObjectType.UnusedControlNodeNoEvadeBehaviorOnFriendlyPlanets:
						case ForegroundObjectType.UnusedControlNodeMRSRepairedShipsStayAtMRS:
						case ForegroundObjectType.ShotShotgun:
						case ForegroundObjectType.ExplosionTazerLightningBall:
						case ForegroundObjectType.UnusedControlNodeEngineersDoNotAutoAssistLowPowerShips:
						case ForegroundObjectType.UnusedControlNodeSniperFocusFire:
						case ForegroundObjectType.UnusedControlNodeNonSniperFocusFire:
						case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerI:
						case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerII:
						case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildEngineerIII:
						case ForegroundObjectType.UnusedControlNode_SinglePlanet_AutoBuildRebuilders:
						case ForegroundObjectType.UnusedControlNodeNoRallyingToAlliedRallyPost:
						case ForegroundObjectType.UnusedControlNodeReclaimedShipsRallyToRallyPost:
						case ForegroundObjectType.ShotFlakGrenade:
						case ForegroundObjectType.ShotFlakGrenadeII:
						case ForegroundObjectType.ShotFlakGrenadeIII:
						case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvesterII:
						case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvesterIII:
						case ForegroundObjectType.ShotFlakGrenadeIV:
						case ForegroundObjectType.ShotFlakGrenadeV:
						case ForegroundObjectType.ShotHaltingEnergyBurst:
						case ForegroundObjectType.ShotRailgun:
						case ForegroundObjectType.ShotAntimatterBomb:
						case ForegroundObjectType.ShotHitmanNLaserDoubleRed:
						case ForegroundObjectType.ShotHitmanNLaserDoubleOrange:
						case ForegroundObjectType.ShotHitmanNLaserDoubleGreen:
						case ForegroundObjectType.ShotHitmanNLaserDoubleBlue:
						case ForegroundObjectType.ShotHitmanNLaserDoublePurple:
						case ForegroundObjectType.ShotRam:
						case ForegroundObjectType.ExplosionLargeBlue:
						case ForegroundObjectType.ShotImplosionQuarterOfAPercent:
						case ForegroundObjectType.ShotImplosionHalfOfAPercent:
						case ForegroundObjectType.ShotImplosionOnePercent:
						case ForegroundObjectType.ShotImplosionTwoPercent:
						case ForegroundObjectType.ShotImplosionFourPercent:
						case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorRemains:
						case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIIRemains:
						case ForegroundObjectType.DeprecatedDoNotUse_EnergyReactorIIIRemains:
						case ForegroundObjectType.ShotFusionCutter:
						case ForegroundObjectType.ShotSiegePlasma:
						case ForegroundObjectType.WormholeOffroad:
						case ForegroundObjectType.ShotImplosionThreePercent:
						case ForegroundObjectType.ShotImplosionFivePercent:
						case ForegroundObjectType.Length:
							FgObjectIsPlayerUnit[(int)objectType] = false;
							break;
						default:
							FgObjectIsPlayerUnit[(int)objectType] = true;
							break;
					}
				}

				// Immutable data is built for every player unit before any of the checks or
				// prototypes below.
				for ( int index = 0; index < (int)ForegroundObjectType.Length; index++ )
				{
					if ( FgObjectIsPlayerUnit[index] )
					{
						ImmutableUnitTypes[index] = new ForegroundUnitTypeImmutable( (ForegroundObjectType)index );
					}
				}

				for ( int index = 0; index < UnitTypes.Length; index++ ) //need to do any immutable types FIRST, since the mutable ones will do lookups off them!
				{
					ForegroundUnitTypeImmutable immutable = ImmutableUnitTypes[index];
					if ( immutable == null )
						continue;

					ImmutableUnitTypes[index].DoPostAllImmutableCreationChecks();
				}
				// Builds one prototype per unit that has immutable data, using a fresh
				// ForegroundUnitType for player -1. Each is filed under its own Immutable.Type in
				// both FgPrototypes and UnitTypes.
				for ( int index = 0; index < 2291; index++ )
				{
					ForegroundUnitTypeImmutable immutable = ImmutableUnitTypes[index];
					if ( immutable == null )
						continue;

					ForegroundObject prototype = new ForegroundObject( -1, 0, 0, -1, (ForegroundObjectType)index, ActionStatus.Normal, false, new ForegroundUnitType( immutable, -1, false ) );
					prototype.InitializeDependentVariables( 0, 0, -1, (ForegroundObjectType)index );
					FgPrototypes[(int)prototype.UnitData.Immutable.Type] = prototype;
					UnitTypes[(int)prototype.UnitData.Immutable.Type] = prototype.UnitData;

					// Triangle and bonus ships need a ShipLevel from 1 to 5 to fit the five mark
					// slots; a Mark III lands in slot 2. A later prototype with the same ship type
					// and mark overwrites that slot.
					if ( prototype.UnitData.Immutable.IsTriangleOrBonusFleetShip )
					{
						//set up the ordering necessary for athe triangle and bonus stuff
						if ( TriangleAndBonusTypesByShipTypeAndMark[(int)prototype.UnitData.Immutable.ShipType] == null )
							TriangleAndBonusTypesByShipTypeAndMark[(int)prototype.UnitData.Immutable.ShipType] = new ForegroundObjectType[5];
						TriangleAndBonusTypesByShipTypeAndMark[(int)prototype.UnitData.Immutable.ShipType][prototype.UnitData.Immutable.ShipLevel - 1] = prototype.UnitData.Immutable.Type;

						//and set up the ForegroundObject entries for it
						if ( FgTriangleAndBonusPrototypes[(int)prototype.UnitData.Immutable.ShipType] == null )
							FgTriangleAndBonusPrototypes[(int)prototype.UnitData.Immutable.ShipType] = prototype;
					}

					// Units that need a tech and aren't hidden from tech prototype selection fill
					// two per-tech tables. TechShipTypes keeps the first ship type seen, and
					// TechUnitTypes keeps the lowest mark.
					if ( prototype.UnitData.Immutable.Prerequisite != TechType.None && !prototype.UnitData.Immutable.IsInvisibleToTechPrototypeSelection )
					{
						if ( TechShipTypes[(int)prototype.UnitData.Immutable.Prerequisite] == ShipType.None )
							TechShipTypes[(int)prototype.UnitData.Immutable.Prerequisite] = prototype.UnitData.Immutable.ShipType;

						if ( TechUnitTypes[(int)prototype.UnitData.Immutable.Prerequisite] == null )
							TechUnitTypes[(int)prototype.UnitData.Immutable.Prerequisite] = prototype.UnitData;
						else
						{
							ForegroundUnitType existing = TechUnitTypes[(int)prototype.UnitData.Immutable.Prerequisite];
							if ( existing.Immutable.ShipLevel > prototype.UnitData.Immutable.ShipLevel )
								TechUnitTypes[(int)prototype.UnitData.Immutable.Prerequisite] = prototype.UnitData;
						}
					}
				}

				// Every type that isn't a player unit gets an OtherObject prototype, filed under
				// the type its own TypeData reports.
				for ( int index = 0; index < (int)ForegroundObjectType.Length; index++ )
				{
					if ( FgObjectIsPlayerUnit[index] )
					{
						continue;
					}

					OtherObject fromFile = new OtherObject( 0, 0, null, (ForegroundObjectType)index );
					OtherPrototypes[(int)fromFile.TypeData.Type] = fromFile;
				}
			}
		}
		else if ( Step == 4 )
		{
			// Table1[n] is n + (n-1) + ... + 1. For example Table1[4] = 10, and the largest entry,
			// Table1[4999], is 12,497,500, which fits in an int.
			int currentSum = 0;
			int stepAmount = 0;
			for ( int index = 1; index < DecelerationRangeTable1.Length; index++ )
			{
				currentSum = index;
				stepAmount = 0;
				while ( currentSum > 0 )
				{
					stepAmount += currentSum;
					currentSum--;
				}
				DecelerationRangeTable1[index] = stepAmount;
			}
			// Table2 steps down by 2 while the term stays positive, so Table2[5] = 5 + 3 + 1 = 9
			// and Table2[4] = 4 + 2 = 6.
			for ( int index = 1; index < DecelerationRangeTable2.Length; index++ )
			{
				currentSum = index;
				stepAmount = 0;
				while ( currentSum > 0 )
				{
					stepAmount += currentSum;
					currentSum -= 2;
				}
				DecelerationRangeTable2[index] = stepAmount;
			}
			// Table3 steps down by 3, so Table3[7] = 7 + 4 + 1 = 12 and Table3[3] = 3.
			for ( int index = 1; index < DecelerationRangeTable3.Length; index++ )
			{
				currentSum = index;
				stepAmount = 0;
				while ( currentSum > 0 )
				{
					stepAmount += currentSum;
					currentSum -= 3;
				}
				DecelerationRangeTable3[index] = stepAmount;
			}
		}
	}

	/// <summary>
	/// Writes six .xls tables and one text file into a Data folder under the local application data
	/// folder, all built from the prototypes, so it needs a finished step 1. When EndProgram is
	/// true, the game is force-closed after the last file.
	/// </summary>
	public static void ExportExcelSecondaries(bool EndProgram)
	{
		if ( !Directory.Exists( Configuration.GetLocalApplicationDataFolder() + "Data/" ) )
			Directory.CreateDirectory( Configuration.GetLocalApplicationDataFolder() + "Data/" );
		bool shadeRowColor = false;
		string fileName;
		ExcelDataTable table;

		List<StrongWeakData> BuildList = new List<StrongWeakData>();
		string shadeString = "";
		bool skip = false;

		// StrongWeak rows come from prototypes that have strength and weakness data and a nonzero
		// mark. They must not be skipped for this export, must not be starships or turrets, and
		// must be a bonus ship type other than Heavy_Defense or Force_Field.
		foreach ( ForegroundObject obj in FgPrototypes )
		{
			if ( obj == null )
				continue;
			if ( obj.UnitData.Immutable.RelativeStrengths == null || obj.UnitData.Immutable.RelativeWeaknesses == null || (obj.UnitData.Immutable.ShipLevel == 0) )
				continue;
			if ( obj.UnitData.Immutable.IsSkippedInStrongWeakXML )
				continue;
			if ( obj.UnitData.Immutable.IsStarship || obj.UnitData.Immutable.IsTurret  )
				continue;

			// skip is assigned on every pass, so no earlier unit's value carries over.
			switch ( obj.UnitData.Immutable.ShipType )
			{
				case ShipType.Heavy_Defense:
				case ShipType.Force_Field:
					skip = true;
					break;
				default:
					skip = !BonusShipTypeDictionary[(int)obj.UnitData.Immutable.ShipType];
					break;
			}

			if ( skip )
				continue;

			BuildList.Add( new StrongWeakData( obj.UnitData ) );
		}
		// Sorts by ship type display name, then mark, so all marks of one type sit together in
		// ascending order.
		BuildList.Sort( ( StrongWeakData sw1, StrongWeakData sw2 ) =>
		{
			int result;
			result = sw1.ShipTypeDesc.CompareTo( sw2.ShipTypeDesc );
			if ( result == 0 )
				return sw1.ShipLevel.CompareTo( sw2.ShipLevel );
			return result;
		} );

		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/StrongWeak.xls";
		table = new ExcelDataTable();
		table.TableName = "Strong - Weak Ships " + Game.GameVersionString;

		ExcelDataRow row = table.AddRow();
		row.AddCell( "", "s22" );
		row.AddCell( "Mark I", "s22" );
		row.AddCell( "Mark II", "s22" );
		row.AddCell( "Mark III", "s22" );
		row.AddCell( "Mark IV", "s22" );
		row.AddCell( "Mark V", "s22" );

		shadeRowColor = false;
		ShipType lastType = ShipType.None;
		// columnCount starts equal to targetColumns, so the header row, already five marks wide,
		// gets no padding when the first ship type starts a row.
		int targetColumns = 5;
		int columnCount = 5;
		foreach ( StrongWeakData dataEntry in BuildList )
		{
			if ( dataEntry.ShipType != lastType )
			{
				while ( columnCount < targetColumns )
				{
					row.AddCell( "", shadeString );
					columnCount++;
				}

				//start new row process
				row = table.AddRow();
				row.AddCell( dataEntry.ShipTypeDesc, shadeRowColor ? "s27" : "s22" );
				// Rows alternate between label style s27 with data style s26 and label style s22
				// with data style s23. shadeRowColor flips after each new row.
				if ( shadeRowColor )
					shadeString = "s26";
				else
					shadeString = "s23";
				lastType = dataEntry.ShipType;

				shadeRowColor = !shadeRowColor;

				columnCount = 0;
			}

			// Each cell shows how many types this mark is strong against and weak against, for
			// example "3  /  2".
			row.AddCell( dataEntry.StrongAgainst + "  /  " + dataEntry.WeakAgainst, shadeString );
			columnCount++;
		}

		// Pads the last row, which no following ship type would otherwise close.
		while ( columnCount < targetColumns )
		{
			row.AddCell( "", shadeString );
			columnCount++;
		}

		ExcelExport.ExportExcel( fileName, table );

		// Against Basic
		ForegroundUnitType[][] AgainstLevelTowers = {
			new ForegroundUnitType[] { FgPrototypes[(int)ForegroundObjectType.Fighter].UnitData, FgPrototypes[(int)ForegroundObjectType.Bomber].UnitData, FgPrototypes[(int)ForegroundObjectType.MissileShip].UnitData },
			new ForegroundUnitType[] { FgPrototypes[(int)ForegroundObjectType.FighterII].UnitData, FgPrototypes[(int)ForegroundObjectType.BomberII].UnitData, FgPrototypes[(int)ForegroundObjectType.MissileShipII].UnitData },
			new ForegroundUnitType[] { FgPrototypes[(int)ForegroundObjectType.FighterIII].UnitData, FgPrototypes[(int)ForegroundObjectType.BomberIII].UnitData, FgPrototypes[(int)ForegroundObjectType.Cruiser].UnitData },
			new ForegroundUnitType[] { FgPrototypes[(int)ForegroundObjectType.FighterIV].UnitData, FgPrototypes[(int)ForegroundObjectType.BomberIV].UnitData, FgPrototypes[(int)ForegroundObjectType.MissileShipIV].UnitData },
		};
		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/AgainstBasic.xls";
		table = new ExcelDataTable();
		table.TableName = "Weak Against Basic " + Game.GameVersionString;

		row = table.AddRow();
		row.AddCell( "", "s22" );
		row.AddCell( "Mark I", "s22" );
		row.AddCell( "Mark II", "s22" );
		row.AddCell( "Mark III", "s22" );
		row.AddCell( "Mark IV", "s22" );

		//resort
		BuildList.Sort( ( StrongWeakData sw1, StrongWeakData sw2 ) =>
		{
			int result;
			result = sw1.ShipTypeDesc.CompareTo( sw2.ShipTypeDesc );
			// Adding ShipType as a tiebreak keeps two ship types with the same display name in
			// separate, contiguous groups before they are ordered by mark.
			if ( result == 0 )
				result = sw1.ShipType.CompareTo(sw2.ShipType);
			if ( result == 0 )
				return sw1.ShipLevel.CompareTo( sw2.ShipLevel );
			return result;
		} );

		shadeRowColor = false;
		ShipType lastShipType = ShipType.None;
		targetColumns = 4;
		columnCount = 4;

		// Mark V entries, units with a NicheImage and types not in MobileMilitaryShipTypes are
		// left out. Level 0 was filtered earlier and level 5 is skipped here, so ShipLevel - 1
		// stays within the four tower rows.
		foreach ( StrongWeakData dataEntry in BuildList )
		{
			if ( dataEntry.ShipLevel == 5 || dataEntry.UnitType.Immutable.NicheImage != null )
				continue;
			if ( !MobileMilitaryShipTypes[(int)dataEntry.UnitType.Immutable.ShipType] )
				continue;
			if ( dataEntry.ShipType != lastShipType )
			{
				while ( columnCount < targetColumns )
				{
					row.AddCell( "", shadeString );
					columnCount++;
				}

				//start new row process
				row = table.AddRow();
				row.AddCell( dataEntry.ShipTypeDesc, shadeRowColor ? "s27" : "s22" );
				if ( shadeRowColor )
					shadeString = "s26";
				else
					shadeString = "s23";
				lastShipType = dataEntry.ShipType;

				shadeRowColor = !shadeRowColor;

				columnCount = 0;
			}

			string shortHandResult = "";

			//and within each row, go by level!

			ForegroundUnitType[] against = AgainstLevelTowers[dataEntry.ShipLevel - 1];
			foreach ( ForegroundUnitType opponentType in against )
			{
				if ( !dataEntry.UnitType.Immutable.RelativeWeaknesses.AgainstTypes.ContainsKey( opponentType.Immutable.ShipType ) )
					continue;

				if ( shortHandResult != "" )
					shortHandResult += " ";
				// Each matching weakness adds a short code, separated by spaces. A unit weak to
				// Fighter and Bomber shows "Fi B", and an opponent of any other ship type adds
				// "?".
				switch ( opponentType.Immutable.ShipType )
				{
					case ShipType.Fighter:
						shortHandResult += "Fi";
						break;
					case ShipType.Bomber:
						shortHandResult += "B";
						break;
					case ShipType.Cruiser:
						shortHandResult += "Fr";
						break;
					default:
						shortHandResult += "?";
						break;
				}

			}

			// shadeRowColor was already flipped when this row started, so the negated test picks
			// the same style as the row's label cell.
			if ( shortHandResult == "" )
				row.AddCell( "NONE!", !shadeRowColor ? "s27" : "s22" );
			else
				row.AddCell( shortHandResult, shadeString );
			columnCount++;
		}

		while ( columnCount < targetColumns )
		{
			row.AddCell( "", shadeString );
			columnCount++;
		}

		ExcelExport.ExportExcel( fileName, table );

		// ShipData
		table = new ExcelDataTable();
		// Every non-null prototype goes into ShipDataFull, sorted by ShortName.
		List<ForegroundObject> ShipList = new List<ForegroundObject>() { };
		foreach ( ForegroundObject fg in FgPrototypes )
		{
			if ( fg != null )
				ShipList.Add( fg );
		}

		ShipList.Sort( ( ForegroundObject s1, ForegroundObject s2 ) =>
		{
			return s1.UnitData.Immutable.ShortName.CompareTo( s2.UnitData.Immutable.ShortName );
		} );

		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/ShipDataFull.xls";
		table = new ExcelDataTable();
		table.TableName = "Ship Data " + Game.GameVersionString;

		row = table.AddRow();
		row.AddCell( "ObjectType", "s22" );
		row.AddCell( "ShortName", "s22" );
		row.AddCell( "Attack Ammo", "s22" );
		row.AddCell( "Attack Power", "s22" );
		row.AddCell( "Attack Range", "s22" );
		row.AddCell( "Reload Speed", "s22" );
		row.AddCell( "Speed", "s22" );
		row.AddCell( "Health", "s22" );
		row.AddCell( "Armor Rating", "s22" );
		row.AddCell( "Armor Type", "s22" );
		row.AddCell( "Engine Health", "s22" );
		row.AddCell( "Metal Cost", "s22" );
		row.AddCell( "Energy Cost", "s22" );
		row.AddCell( "Ship Cap", "s22" );
		row.AddCell( "Time To Build", "s22" );
		row.AddCell( "Strengths ", "s22" );
		row.AddCell( "Weaknesses", "s22" );
		row.AddCell( "Abilities", "s22" );
		row.AddCell( "Immunities", "s22" );
		row.AddCell( "Resource Generation", "s22" );
		row.AddCell( "Description", "s22" );
		row.AddCell( "Bonuses", "s22" );

		foreach ( ForegroundObject fg in ShipList )
		{
			row = table.AddRow();

			row.AddCell( fg.UnitData.Immutable.Type.ToString(), "s27" );
			row.AddCell( fg.UnitData.Immutable.ShortName, "s27" );
			// Attack columns are filled only when AttackPower is above zero; otherwise four blanks
			// keep the columns aligned. A negative attack range is shown plus 1000, so -200
			// appears as 800.
			if ( fg.UnitData.AttackPower > 0 )
			{
				row.AddCell( OtherPrototypes[(int)fg.UnitData.Immutable.ShotType].TypeData.ShotType, "s27" );
				row.AddCell( fg.UnitData.AttackPower.ToString( "#,##0" ), "s27" );
				row.AddCell( (fg.UnitData.Immutable.AttackRange >= 0 ? fg.UnitData.Immutable.AttackRange : fg.UnitData.Immutable.AttackRange + 1000).ToString( "#,##0" ), "s27" );
				row.AddCell( fg.UnitData.AttackRechargeSeconds.ToString( "#,##0" ), "s27" );
			}
			else
			{
				row.AddCell( "", "s27" );
				row.AddCell( "", "s27" );
				row.AddCell( "", "s27" );
				row.AddCell( "", "s27" );
			}
			row.AddCell( fg.UnitData.MoveSpeed.ToString(), "s27" );
			row.AddCell( fg.UnitData.MaxHealth.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.ArmorRating.ToString( "#,##0" ), "s27" );
			row.AddCell( HullTypeData.Dictionary[(int)fg.UnitData.Immutable.HullType].Name, "s27" );
			// Engine health at or above INFINITE_ENGINE_HEALTH prints as "Inf" instead of a
			// number.
			row.AddCell( fg.UnitData.EngineHealth >= ForegroundObject.INFINITE_ENGINE_HEALTH ? "Inf" : fg.UnitData.EngineHealth.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.MetalCost.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.EnergyUse.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.Immutable.BaseShipCap.ToString( "#,##0" ), "s27" );
			// Build seconds become a TimeSpan, so 90 seconds is shown as 00:01:30.
			row.AddCell( new TimeSpan( 0, 0, fg.UnitData.GetBuildSecondsDisplayOnly( null, null, Mat.Zero) ).ToString(), "s27" );

			// The strength and weakness columns hold fixed placeholder text.
			row.AddCell( "????", "s27" );

			row.AddCell( "????", "s27" );

			//Abilities = Effects
			row.AddCell( fg.UnitData.Immutable.GetAbilitiesString(), "s27" );

			//Immunities
			row.AddCell( fg.UnitData.Immutable.GetImmunitiesString(), "s27" );

			//Resource Generation (Approx)
			row.AddCell( fg.UnitData.GetResourceGenerationString(), "s27" );

			//Description
			row.AddCell( fg.UnitData.Immutable.StoreDescription, "s27" );

			//Bonuses
			shadeString = "";
			// shadeString is reused here as a text buffer. Each hull multiplier other than one is
			// rounded to three decimals and followed by the hull name at the same index in
			// HullTypeData.Dictionary, with entries separated by commas; 1.5 prints as 1.5 and 2.0
			// as 2.
			int index = 0;
			foreach ( FInt int2 in fg.UnitData.Immutable.AttackAgainstHullTypeBonuses )
			{
				if ( int2 != Mat.One )
				{
					if ( shadeString != "" )
						shadeString += ", ";
					shadeString += Math.Round( int2.ToDoubleNonSim(), 3 ).ToString( "#,##0.###" ) + " " + HullTypeData.Dictionary[index].Name;
				}
				index++;
			}
			row.AddCell( shadeString, "s27" );
		}

		ExcelExport.ExportExcel( fileName, table );

		// ShipData
		table = new ExcelDataTable();
		// Same rows as ShipDataFull with only its first fifteen stat columns, dropping the text
		// columns.
		List<ForegroundObject> ShipList2 = new List<ForegroundObject>() { };
		foreach ( ForegroundObject fg in FgPrototypes )
		{
			if ( fg == null )
				continue;
			ShipList2.Add( fg );
		}

		ShipList2.Sort( ( ForegroundObject s1, ForegroundObject s2 ) =>
		{
			return s1.UnitData.Immutable.ShortName.CompareTo( s2.UnitData.Immutable.ShortName );
		} );

		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/ShipDataStatsOnly.xls";
		table = new ExcelDataTable();
		table.TableName = "Ship Data " + Game.GameVersionString;

		row = table.AddRow();
		row.AddCell( "ObjectType", "s22" );
		row.AddCell( "ShortName", "s22" );
		row.AddCell( "Attack Ammo", "s22" );
		row.AddCell( "Attack Power", "s22" );
		row.AddCell( "Attack Range", "s22" );
		row.AddCell( "Reload Speed", "s22" );
		row.AddCell( "Speed", "s22" );
		row.AddCell( "Health", "s22" );
		row.AddCell( "Armor Rating", "s22" );
		row.AddCell( "Armor Type", "s22" );
		row.AddCell( "Engine Health", "s22" );
		row.AddCell( "Metal Cost", "s22" );
		row.AddCell( "Energy Cost", "s22" );
		row.AddCell( "Ship Cap", "s22" );
		row.AddCell( "Time To Build", "s22" );

		foreach ( ForegroundObject fg in ShipList2 )
		{
			row = table.AddRow();

			row.AddCell( fg.UnitData.Immutable.Type.ToString(), "s27" );
			row.AddCell( fg.UnitData.Immutable.ShortName, "s27" );
			if ( fg.UnitData.AttackPower > 0 )
			{
				row.AddCell( OtherPrototypes[(int)fg.UnitData.Immutable.ShotType].TypeData.ShotType, "s27" );
				row.AddCell( fg.UnitData.AttackPower.ToString( "#,##0" ), "s27" );
				row.AddCell( (fg.UnitData.Immutable.AttackRange >= 0 ? fg.UnitData.Immutable.AttackRange : fg.UnitData.Immutable.AttackRange + 1000).ToString( "#,##0" ), "s27" );
				row.AddCell( fg.UnitData.AttackRechargeSeconds.ToString( "#,##0" ), "s27" );
			}
			else
			{
				row.AddCell( "", "s27" );
				row.AddCell( "", "s27" );
				row.AddCell( "", "s27" );
				row.AddCell( "", "s27" );
			}
			row.AddCell( fg.UnitData.MoveSpeed.ToString(), "s27" );
			row.AddCell( fg.UnitData.MaxHealth.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.ArmorRating.ToString( "#,##0" ), "s27" );
			row.AddCell( HullTypeData.Dictionary[(int)fg.UnitData.Immutable.HullType].Name, "s27" );
			row.AddCell( fg.UnitData.EngineHealth >= ForegroundObject.INFINITE_ENGINE_HEALTH ? "Inf" : fg.UnitData.EngineHealth.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.MetalCost.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.EnergyUse.ToString( "#,##0" ), "s27" );
			row.AddCell( fg.UnitData.Immutable.BaseShipCap.ToString( "#,##0" ), "s27" );
			row.AddCell( new TimeSpan( 0, 0, fg.UnitData.GetBuildSecondsDisplayOnly(null, null, Mat.Zero) ).ToString(), "s27" );
		}

		ExcelExport.ExportExcel( fileName, table );


		// Techs
		table = new ExcelDataTable();
		// Category techs and TechType.None are left out, so every remaining entry compares equal
		// on IsCategory and the list ends up ordered by NameFull.
		List<Tech> TechList = new List<Tech>() { };
		foreach ( Tech t in TechPrototypes )
		{
			if ( t.IsCategory || t.Type == TechType.None )
				continue;
			TechList.Add( t );
		}
		TechList.Sort( ( Tech s1, Tech s2 ) =>
		{
			int result = s1.IsCategory.CompareTo( s2.IsCategory );
			if ( result == 0 )
				result = s1.NameFull.CompareTo( s2.NameFull );
			return result;
		} );

		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/TechData.xls";
		table = new ExcelDataTable();
		table.TableName = "Tech Data " + Game.GameVersionString;

		row = table.AddRow();
		row.AddCell( "Tech", "s22" );
		row.AddCell( "Knowledge Cost", "s22" );
		row.AddCell( "Prerequisite", "s22" );

		foreach ( Tech t in TechList )
		{
			row = table.AddRow();
			row.AddCell( t.NameFull, "s22" );
			row.AddCell( t.PurchaseCost.ToString( "#,##0" ), "s22" );
			// The prerequisite column shows the prerequisite tech's full name, or a blank cell
			// when there is none.
			if ( t.Prerequisite != TechType.None )
				row.AddCell( TechPrototypes[(int)t.Prerequisite].NameFull, "s22" );
			else
				row.AddCell( "", "s22" );
		}

		ExcelExport.ExportExcel( fileName, table );

		// Knowledge
		table = new ExcelDataTable();
		// Writes one row per category tech: the number of its SubTypes, the sum of their
		// PurchaseCost, and that sum divided by 3000, so 12,000 gives 4.00. A final TOTAL row adds
		// up every category.
		List<Tech> CategoryList = new List<Tech>() { };
		foreach ( Tech t in TechPrototypes )
		{
			if ( t.IsCategory )
				CategoryList.Add( t );
		}
		CategoryList.Sort( ( Tech s1, Tech s2 ) =>
		{
			int result = s1.IsCategory.CompareTo( s2.IsCategory );
			if ( result == 0 )
				result = s1.NameFull.CompareTo( s2.NameFull );
			return result;
		} );

		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/KnowledgeBreakdown.xls";
		table = new ExcelDataTable();
		table.TableName = "Knowledge Breakdown " + Game.GameVersionString;

		row = table.AddRow();
		row.AddCell( "Category", "s22" );
		row.AddCell( "# Techs", "s22" );
		row.AddCell( "Total Knowledge", "s22" );
		row.AddCell( "# Planet Required", "s22" );
		int techCounts = 0, costs = 0;
		int curCount = 0;
		int curCost = 0;
		Tech subTech;
		foreach ( Tech c in CategoryList )
		{
			row = table.AddRow();
			row.AddCell( c.NameFull, "s22" );

			curCount = 0;
			curCost = 0;
			foreach ( TechType t in c.SubTypes )
			{
				subTech = TechPrototypes[(int)t];
				curCount++;
				curCost += subTech.PurchaseCost;
			}

			row.AddCell( curCount.ToString( "#,##0" ), "s22" );
			row.AddCell( curCost.ToString( "#,##0" ), "s22" );
			row.AddCell( (curCost / 3000d).ToString( "#,##0.00" ), "s22" );

			techCounts += curCount;
			costs += curCost;
		}

		row = table.AddRow();
		row.AddCell( "TOTAL", "s22" );
		row.AddCell( techCounts.ToString( "#,##0" ), "s22" );
		row.AddCell( costs.ToString( "#,##0" ), "s22" );
		row.AddCell( (costs / 3000d).ToString( "#,##0.00" ), "s22" );

		ExcelExport.ExportExcel( fileName, table );

		//AISupport
		StringBuilder builder = new StringBuilder();
		List<ForegroundObject> CategoryList2 = new List<ForegroundObject>() { };
		foreach ( ForegroundObject f in FgPrototypes )
		{
			if ( f == null )
				continue;
			// Keeps units with positive AI progress on death (general or AI-only), a positive
			// effective kill reduction or positive progress on metamorphosis, plus the
			// AISuperTerminal type.
			if ( f.UnitData.Immutable.PositiveAIProgressionOnDeath <= 0 && f.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly <= 0
				&& f.UnitData.GetEffectiveKillNegativeAIP() <= 0 && f.UnitData.PositiveAIProgressionOnMetamorphosis <= 0 && f.UnitData.Immutable.Type != ForegroundObjectType.AISuperTerminal )
				continue;
			CategoryList2.Add( f );
		}
		CategoryList2.Sort( ( ForegroundObject s1, ForegroundObject s2 ) =>
		{
			// Sorts by expansion, then by death progress from high to low, then by TypeName.
			// Progress uses the AI-only value when positive, else the general one, and s2 is
			// compared to s1 to reverse the order. A unit with AI-only 0 and general 10 comes
			// before one with AI-only 5.
			int result = s1.UnitData.Immutable.AssociatedExpansion.CompareTo( s2.UnitData.Immutable.AssociatedExpansion );
			if ( result != 0 )
				return result;
			int aipVal1 = s2.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly <= 0 ? s2.UnitData.Immutable.PositiveAIProgressionOnDeath : s2.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly;
			result = aipVal1.CompareTo( s1.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly <= 0 ? s1.UnitData.Immutable.PositiveAIProgressionOnDeath : s1.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly );
			if ( result != 0 )
				return result;
			return s1.UnitData.Immutable.TypeName.CompareTo( s2.UnitData.Immutable.TypeName );
		} );

		fileName = Configuration.GetLocalApplicationDataFolder() + "Data/AIProgressIncreases.txt";
		// curExpansion starts at Expansion.None, so base-game units get no heading, and each later
		// expansion gets one heading when its first unit appears.
		Expansion curExpansion = Expansion.None;
		foreach ( ForegroundObject f in CategoryList2 )
		{
			if ( curExpansion != f.UnitData.Immutable.AssociatedExpansion )
			{
				builder.Append( "\n\n'''Expansion " + (int)f.UnitData.Immutable.AssociatedExpansion + "'''\n" );
				curExpansion = f.UnitData.Immutable.AssociatedExpansion;
			}
			// One bullet line per unit, listing only the progress values above zero;
			// AISuperTerminal also gets its fixed rule text.
			builder.Append( "* '''" + f.UnitData.Immutable.TypeName + "'''" );
			if ( f.UnitData.Immutable.PositiveAIProgressionOnDeath > 0 )
				builder.Append( "    +" + f.UnitData.Immutable.PositiveAIProgressionOnDeath + " AI Progress If Killed" );
			if ( f.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly > 0 )
				builder.Append( "    +" + f.UnitData.Immutable.PositiveAIProgressionOnDeathAIOnly + " AI Progress If Killed (AI ONLY)" );
			if ( f.UnitData.GetEffectiveKillNegativeAIP() > 0 )
				builder.Append( "    -" + f.UnitData.GetEffectiveKillNegativeAIP() + " AI Progress Kill Bonus" );
			if ( f.UnitData.PositiveAIProgressionOnMetamorphosis > 0 )
				builder.Append( "    +" + f.UnitData.PositiveAIProgressionOnMetamorphosis + " AI Progress On Metamorphosis" );
			if ( f.UnitData.Immutable.Type == ForegroundObjectType.AISuperTerminal )
				builder.Append( "    Special Rules: -2/+1 AI Progress Every 15 Seconds" );
			builder.Append( "\n" );
		}
		// Any earlier file is deleted first so each export writes the text from scratch.
		if ( File.Exists( fileName ) )
			File.Delete( fileName );
		Configuration.AppendTextToFile( fileName, builder.ToString(), 0 );

		if ( EndProgram )
			Game.Instance.ForceClose();
	}

	/// <summary>
	/// Only calls ResetTextLines on every prototype; no unlock state is changed in this method.
	/// </summary>
	public static void ResetUnlockedShipTypes()
	{
		foreach ( ForegroundObject prototype in FgPrototypes )
		{
			if ( prototype == null )
				continue;
			prototype.UnitData.ResetTextLines();
		}
	}

	/// <summary>
	/// Counts pool hits and misses in GetNewReusableObject; nothing in this class resets them.
	/// </summary>
	public static int ReusedObjects = 0, NewReusableObjects = 0;

	/// <summary>
	/// One queue per ForegroundObjectType, created lazily by ReplaceReusableObject.
	/// </summary>
	public static Queue<OtherObject>[] ReusableObjects = new Queue<OtherObject>[(int)ForegroundObjectType.Length];
	/// <summary>
	/// Takes a pooled object of this type when one is queued and moves it to the given center and
	/// planet. Otherwise it asks Game.Instance.AddOtherObject for a new one. Pooled objects were
	/// already reset when they were returned.
	/// </summary>
	public static OtherObject GetNewReusableObject(int CenterX, int CenterY, Planet Planet, ForegroundObjectType Type)
	{
		OtherObject retVal = null;
		Queue<OtherObject> poolForThisType = ReusableObjects[(int)Type];
		if ( poolForThisType != null && poolForThisType.Count > 0 )
		{
			retVal = poolForThisType.Dequeue();
			ReusedObjects++;
			retVal.LocationCenter = ZenmevelPoint.Create( CenterX, CenterY );
			retVal.CurrentPlanet = Planet;
		}
		else
		{
			retVal = Game.Instance.AddOtherObject( CenterX, CenterY, Planet, Type );
			NewReusableObjects++;

			// During a unit relative export, only shot types may be created fresh; any other type
			// throws here. An object taken from the pool is not checked.
			if ( Game.Instance.IsExportingUnitRelativeChart && !retVal.TypeData.IsShot )
				throw new Exception( "Tried to get other object " + Type + " during unit relative export!" );
		}

		return retVal;
	}
	private const int MAXIMUM_REUSABLES_PER_POOL = 2000;
	/// <summary>
	/// Returns an object to its type's pool, resetting it so reuse looks like a fresh object.
	/// </summary>
	public static void ReplaceReusableObject( OtherObject obj )
	{
		Queue<OtherObject> poolForThisType = ReusableObjects[(int)obj.TypeData.Type];
		if ( poolForThisType == null )
		{ 
			poolForThisType = new Queue<OtherObject>();
			ReusableObjects[(int)obj.TypeData.Type] = poolForThisType;
		}

		// The test is Count > 2000, so a pool still accepts an object at 2000 entries and stops at
		// 2001. An object turned away is simply not kept.
		if ( poolForThisType.Count > MAXIMUM_REUSABLES_PER_POOL )
			return;

		//Reset Values
		obj.CurrentPlanet = null;
		// Clears the removal flags, resets mobile data when present and reinitializes base values
		// at 0,0. GetNewReusableObject later sets the real position and planet.
		obj.HasBeenRemoved = false;
		obj.ToBeRemoved = false;
		if ( obj.MobileData != null )
			obj.MobileData.Reset( obj );

		//Reinitialize Base Values
		obj.InitializeOtherObjeect( 0, 0 );

		//Reinitialize Animator
		if ( obj.Animator != null && !obj.Animator.IsTypeBasedAnimator)
		{
			// Only animators not marked IsTypeBasedAnimator are rewound: animation index set to 0,
			// counter reset and looping turned off.
			obj.Animator.LastAnimation = 0;
			obj.Animator.counter.Reset();
			obj.Animator.IsAnimationLooping = false;
		}

		poolForThisType.Enqueue( obj );
		

	}

	public static ForegroundUnitType GetHighestMarkDatabaseUnitDataForTriangleOrBonusShipTypeAndShipLevel( ShipType ShipType )
	{
		ForegroundObjectType[] typesByMark = TriangleAndBonusTypesByShipTypeAndMark[(int)ShipType];
		if ( typesByMark == null )
			return null;

		ForegroundObjectType highestType = ForegroundObjectType.None;
		for ( int mark = typesByMark.Length - 1; mark >= 0; mark-- )
		{
			highestType = typesByMark[mark];
			if ( highestType != ForegroundObjectType.None )
				break;
		}

		if ( highestType == ForegroundObjectType.None )
			return null;
		return UnitTypes[(int)highestType];
	}

	/// <summary>
	/// Snapshot of one unit for the strong/weak exports: its mark, ship type, display name from
	/// ShipTypeData, and counts of types it is strong and weak against. The constructor needs
	/// non-null RelativeStrengths and RelativeWeaknesses, which the export filters for.
	/// </summary>
	private class StrongWeakData
	{
		public ForegroundUnitType UnitType;
		public int ShipLevel = 0;
		public ShipType ShipType = ShipType.None;
		public string ShipTypeDesc = "";

		public int StrongAgainst = 0;
		public int WeakAgainst = 0;
		public StrongWeakData( ForegroundUnitType UnitType )
		{
			this.UnitType = UnitType;

			this.ShipLevel = UnitType.Immutable.ShipLevel;
			this.ShipType = UnitType.Immutable.ShipType;
			this.ShipTypeDesc = ShipTypeData.Dictionary[(int)this.ShipType].Name;
			this.StrongAgainst = UnitType.Immutable.RelativeStrengths.AgainstTypesList.Count;
			this.WeakAgainst = UnitType.Immutable.RelativeWeaknesses.AgainstTypesList.Count;
		}
	}
}
