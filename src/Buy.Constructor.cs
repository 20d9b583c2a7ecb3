using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class Buy
{
	public readonly BuyCategory Type;
	private readonly bool IsForAI;
	/// <summary>
	/// The AI keeps a base copy of each category (anything it may build) and a wave copy (only what
	/// can move).
	/// </summary>
	private readonly bool IsForBase;
	private readonly AITypeData AIData;
	private readonly List<ShipType> UnlockedBonusShipTypes;
	private readonly List<ShipType> CorruptedBonusShipTypes;
	private readonly List<ForegroundObjectType> UnlockedCoreBonusTypes;
	private readonly List<ForegroundObjectType> UnlockedSpecialTypes;

	public BuyCategory[] SubCategories = new BuyCategory[0];
	public Buy[] SubCategoryBuys = null;
	public BuyCategory OverflowCategory = BuyCategory.None;
	public int PageOffset = 0;
	public List<ForegroundObjectType> AlsoShowsIfAnyOfTheseFabsHacked = null;
	public ShipType OnlyShowsIfThisBonusTypeIsUnlocked = ShipType.None;
	public readonly bool OnlyShowsIfAnyCoreTurretControllerHeldByTeam;
	public readonly bool IsHeroAbilityCategory;
	public readonly string Group;

	private List<ForegroundObjectType> subTypes = null;

	public Buy( BuyCategory Type, bool IsForAI, bool IsForBase, FInt AIDifficulty, AITypeData AIData, int PlayerNumber,
		List<ShipType> UnlockedBonusShipTypes, List<ShipType> CorruptedBonusShipTypes, List<ForegroundObjectType> UnlockedCoreBonusTypes, List<ForegroundObjectType> UnlockedSpecialTypes )
	{
		this.Type = Type;
		this.IsForAI = IsForAI;
		this.IsForBase = IsForBase;
		this.AIData = AIData;
		this.UnlockedBonusShipTypes = UnlockedBonusShipTypes;
		this.CorruptedBonusShipTypes = CorruptedBonusShipTypes;
		this.UnlockedCoreBonusTypes = UnlockedCoreBonusTypes;
		this.UnlockedSpecialTypes = UnlockedSpecialTypes;

		string name = Type.ToString();
		this.IsHeroAbilityCategory = name.StartsWith( "Hero" ) && name.EndsWith( "Abilities" );
		this.OnlyShowsIfAnyCoreTurretControllerHeldByTeam = Type == BuyCategory.CoreTurret;
		if ( name.StartsWith( "Hero" ) )
			this.Group = "Hero";
		else if ( name.StartsWith( "Starship" ) )
			this.Group = "Starship";
		else if ( Type == BuyCategory.I || Type == BuyCategory.II || Type == BuyCategory.III || Type == BuyCategory.IV || Type == BuyCategory.Core )
			this.Group = "Fleet";
		// The command station's categories (ForegroundUnitTypeImmutable) share its menu, one shown
		// at a time.
		else if ( Type >= BuyCategory.Economy && Type <= BuyCategory.CommandBuildingCommand )
			this.Group = "CommandStation";
		else
			this.Group = SplitMark( name, out int mark );
	}

	public string Name { get { return Language.Current.GetValue( "BuyCategory_" + Type ); } }
	public string Description { get { return Language.Current.GetValue( "BuyCategory_" + Type + "_Description" ); } }
	public string ButtonText { get { return Language.Current.GetValue( "BuyCategory_" + Type + "_Button" ); } }

	/// <summary>
	/// The unit types bought through this category, worked out the first time they are asked for,
	/// once the unit types are loaded.
	/// </summary>
	public List<ForegroundObjectType> SubTypes
	{
		get
		{
			if ( subTypes == null )
			{
				subTypes = new List<ForegroundObjectType>();
				FillSubTypes();
			}
			return subTypes;
		}
	}

	/// <summary>
	/// Splits a trailing mark numeral (I to X) off a name: "AstroTrainsIII" gives "AstroTrains", 3.
	/// </summary>
	private static string SplitMark( string Name, out int Mark )
	{
		string[] numerals = { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };
		Match match = Regex.Match( Name, "^(.*[a-z_])(I|II|III|IV|V|VI|VII|VIII|IX|X)$" );
		Mark = match.Success ? Array.IndexOf( numerals, match.Groups[2].Value ) + 1 : 0;
		return match.Success ? match.Groups[1].Value.TrimEnd( '_' ) : Name;
	}

	/// <summary>
	/// Fleet ships and transports by mark (I to IV, Core for mark V), starships and Neinzul drones by
	/// mark through the constructor helpers, hero modules by hull class and hero abilities by faction,
	/// and the building categories by what the buildings do. Any other category holds the unit types
	/// whose names contain its name (without a final plural s) at its mark.
	/// </summary>
	private void FillSubTypes()
	{
		string name = Type.ToString();
		int mark;
		string keyword = SplitMark( name, out mark );
		bool human = name.Contains( "Human" ), zenith = name.Contains( "Zenith" ), neinzul = name.Contains( "Neinzul" ), spire = name.Contains( "Spire" );

		if ( Group == "Fleet" )
		{
			int fleetMark = Type == BuyCategory.Core ? 5 : Array.IndexOf( new[] { BuyCategory.I, BuyCategory.II, BuyCategory.III, BuyCategory.IV }, Type ) + 1;
			AddMatching( im => ( im.IsTriangleOrBonusFleetShip || im.ShipType == ShipType.Transport ) && im.ShipLevel == fleetMark );
		}
		else if ( keyword == "Starship" )
			CtorHelperAddStarshipConstructorTypesForMarks( Type == BuyCategory.StarshipCore ? 5 : mark, Type == BuyCategory.StarshipCore ? 5 : mark, ShipType.None );
		else if ( keyword == "Neinzul" )
			CtorHelperAddNeinzulDroneTypesForMarks( mark, mark );
		else if ( name.StartsWith( "Hero" ) && name.EndsWith( "Modules" ) )
		{
			int hullMark = name.Contains( "Frigate" ) ? 1 : name.Contains( "Destroyer" ) ? 2 : name.Contains( "Cruiser" ) ? 3 : 4;
			Helper_AddHeroModules( hullMark, human, zenith, neinzul, spire );
		}
		else if ( IsHeroAbilityCategory )
			Helper_AddHeroAbilities( 1, human, zenith, neinzul, spire );
		else
		{
			switch ( Type )
			{
				case BuyCategory.HeroShips:
					AddMatching( im => im.IsHeroShip );
					break;
				case BuyCategory.Economy:
					// What makes metal, energy or knowledge, the resource types, the engineers and the
					// mobile repair station.
					AddMatching( im => im.BaseMetalProduction > 0 || im.BaseEnergyProduction > 0 || im.BaseKnowledgeProduction > 0 || im.ShipType == ShipType.Resource || im.ShipType == ShipType.Engineer || im.RepairsAllNearby );
					break;
				case BuyCategory.Constructors:
					// Every builder but the command stations: the docks and constructors, the mobile
					// builder and the colony ship.
					AddMatching( im => im.BuyCategories.Length > 0 && im.ShipType != ShipType.Command_Station && im.ShipType != ShipType.Command_Station_Core );
					break;
				case BuyCategory.Turret:
					AddMatching( im => im.IsTurret && !im.Type.ToString().StartsWith( "Core" ) );
					break;
				case BuyCategory.CoreTurret:
					AddMatching( im => im.IsTurret && im.Type.ToString().StartsWith( "Core" ) );
					break;
				case BuyCategory.Defense:
					// The player's force fields and mines, not the AI's.
					AddMatching( im => !im.IsTurret && im.BaseMoveSpeed <= 0 && ( im.CreatesForceField || im.ShipType == ShipType.Mine ) && !im.Type.ToString().Contains( "AI" ) );
					break;
				case BuyCategory.AIGuardPostsI:
				case BuyCategory.AIGuardPostsII:
				case BuyCategory.AIGuardPostsIII:
				case BuyCategory.AIGuardPostsIV:
				case BuyCategory.AIGuardPostsV:
					// Every AI guard post family at the category's mark (AIShortRangeGuardPostII, AIGuardPost_SpiderII...).
					AddMatching( im => im.Type.ToString().StartsWith( "AI" ) && im.Type.ToString().Contains( "GuardPost" ) && im.ShipLevel == mark );
					break;
				case BuyCategory.CommandBuildingCommand:
					// The player's command stations (not the AI's), the plain one first.
					foreach ( ForegroundObjectType station in ForegroundUnitTypeImmutable.commandStationTypesForProximityBuildingPurposes )
						AddSubType( station );
					break;
				case BuyCategory.Omnipotent:
					AddMatching( im => true );
					break;
				case (BuyCategory)72:
					// The guard posts of the AI home planets, which the legacy core command posts
					// also become (ForegroundObject.LoadUpgrades): the AI guard posts at the core mark.
					AddMatching( im => im.Type.ToString().StartsWith( "AI" ) && im.Type.ToString().Contains( "GuardPost" ) && im.ShipLevel == 5 );
					break;
				case (BuyCategory)127:
				case (BuyCategory)134:
					// The special posts only home-style planets get, eyes among them, and the AI's eyes
					// (AIStartup): the AI core guard posts and the eyes.
					AddMatching( im => ( im.Type.ToString().StartsWith( "AICore" ) && im.Type.ToString().Contains( "GuardPost" ) && Type == (BuyCategory)127 ) ||
						( im.Type.ToString().EndsWith( "Eye" ) ) );
					break;
				default:
					// A category known only by its number names no unit.
					if ( char.IsDigit( name[0] ) )
						break;
					string singular = keyword.TrimEnd( 's' );
					AddMatching( im => im.Type.ToString().IndexOf( singular, StringComparison.OrdinalIgnoreCase ) >= 0 && ( mark == 0 || im.ShipLevel == mark ) );
					break;
			}
		}

		if ( IsForAI && !IsForBase )
			subTypes.RemoveAll( t => DatabaseContent.ImmutableUnitTypes[(int)t] != null && DatabaseContent.ImmutableUnitTypes[(int)t].BaseMoveSpeed <= 0 );
	}

	private void AddMatching( Predicate<ForegroundUnitTypeImmutable> Matches )
	{
		foreach ( ForegroundUnitTypeImmutable im in DatabaseContent.ImmutableUnitTypes )
		{
			if ( im != null && im.Type != ForegroundObjectType.None && DatabaseContent.FgPrototypes[(int)im.Type] != null && Matches( im ) )
				AddSubType( im.Type );
		}
	}
}
