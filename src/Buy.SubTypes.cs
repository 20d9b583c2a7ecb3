/*
 * Builds the purchase menu's SubTypes list by feeding each family of unit types to
 * CtorHelperAddTypesByMarks, which keeps only the entries whose mark falls inside the requested
 * range. The starship helper decides which families go in from the game options, the enabled
 * expansions and the modular ship type asked for. Every surviving entry then goes through
 * AddSubType, which may silently drop it before it reaches SubTypes. The checks there use the AI
 * restriction flags in AIData, the buy category in this.Type, and the sets of unlocked bonus, core
 * and special types. When no check drops it, the entry is appended to SubTypes.
 */
using System;
using System.Linq;

/// <summary>
/// Used for the purchase menu so that you can buy individual subtypes
/// </summary>
public partial class Buy
{
	/// <summary>
	/// A ShipType of None adds the ordinary starship families. Any other value skips them, so only
	/// the family that matches it (riot, spire corvette or protector) can be added. For example,
	/// marks 2 to 3 with None add the second and third entry of each family whose gates are on.
	/// </summary>
	private void CtorHelperAddStarshipConstructorTypesForMarks( int StartingMark, int EndingMark, ShipType IsForModularShipType )
	{
		bool JustNeedStarship = IsForModularShipType == ShipType.None;
		// Only the range 5 to 5 sets this. The riot, spire corvette and protector families are
		// then added whatever IsForModularShipType is, but only their fifth entries can match.
		bool AlwaysTakeStarships = StartingMark == 5 && EndingMark == 5; //for bare Mark V bombers or combat carriers or neinzul-style "main buildings" which will prefer the nice.png for their display
		if ( Game.Instance.Options.HasStarships ) //do not spawn starship constructors if not on
		{
			if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.LightStarship, ForegroundObjectType.Flagship, ForegroundObjectType.FlagshipIII, ForegroundObjectType.FlagshipIV, ForegroundObjectType.FlagshipV );
			if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.ZenithStarshipI, ForegroundObjectType.ZenithStarshipII, ForegroundObjectType.ZenithStarship, ForegroundObjectType.ZenithStarshipIV, ForegroundObjectType.ZenithStarshipV );
			if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.SpireStarshipI, ForegroundObjectType.SpireStarshipII, ForegroundObjectType.SpireStarship, ForegroundObjectType.SpireStarshipIV, ForegroundObjectType.SpireStarshipV );
			if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.RaidStarship, ForegroundObjectType.RaidStarshipII, Game.Instance.Options.HasCloaking ? ForegroundObjectType.Flagship_Is_CloakCostSubstitute : ForegroundObjectType.None, Game.Instance.Options.HasCloaking ? ForegroundObjectType.Flagship_Is_CloakCostSubstitutedIII : ForegroundObjectType.None, Game.Instance.Options.HasCloaking ? ForegroundObjectType.Flagship_Is_CloakCostSubstitutedIV : ForegroundObjectType.None );
			// The two nested ifs act as one combined condition: the parasites option must be on
			// and a plain starship must be wanted.
			if ( Game.Instance.Options.HasParasites ) if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.LeechStarship, ForegroundObjectType.LeechStarshipII, ForegroundObjectType.LeechStarshipIII, ForegroundObjectType.LeechStarshipIV, ForegroundObjectType.LeechStarshipV );
			if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.Dreadnought, ForegroundObjectType.DreadnoughtII, ForegroundObjectType.DreadnoughtIII, ForegroundObjectType.DreadnoughtIV, ForegroundObjectType.DreadnoughtV );
			if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.BomberStarship, ForegroundObjectType.BomberStarshipII, ForegroundObjectType.BomberStarshipIII, ForegroundObjectType.BomberStarshipIV, ForegroundObjectType.BomberStarshipV );
			if ( IsForModularShipType == ShipType.RiotStarship || AlwaysTakeStarships ) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.RiotControlStarshipI, ForegroundObjectType.RiotControlStarshipII, ForegroundObjectType.RiotControlStarshipIII ); //this gets its own bonus and stuff, and no Mark IV or V so small asks will use the nice.png asset for display
			if ( Game.Instance.Options.EnabledExpansions[(int)Expansion.Cloaking] && Game.Instance.Options.HasCloaking )
			{
				if( JustNeedStarship ) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.CloakerStarship, ForegroundObjectType.CloakerStarshipII, ForegroundObjectType.CloakerStarshipIII );
				// The leading Nones place the beam starship in the fifth position, so it is added
				// only when the range reaches mark 5.
				if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.None, ForegroundObjectType.None, ForegroundObjectType.None, ForegroundObjectType.None, ForegroundObjectType.BeamStarship );
				if ( Game.Instance.Options.HasCloaking ) if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.None, ForegroundObjectType.None, ForegroundObjectType.None, ForegroundObjectType.None, ForegroundObjectType.WarbirdStarship );
			}
			if ( Game.Instance.Options.EnabledExpansions[(int)Expansion.AlienMachine] )
			{
				// Only four entries are given, so a range of 5 to 5 adds nothing from this family.
				if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.NeinzulEnclaveStarship, ForegroundObjectType.NeinzulEnclaveStarshipII, ForegroundObjectType.NeinzulEnclaveStarshipIII, ForegroundObjectType.NeinzulEnclaveStarshipIV );
			}
			if ( Game.Instance.Options.EnabledExpansions[(int)Expansion.AdvancedPlanetDestruction] )
			{
				// The core variant sits in the fifth position and is therefore treated as mark 5.
				if ( IsForModularShipType == ShipType.SpireCorvette || AlwaysTakeStarships ) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.SpireCorvette, ForegroundObjectType.SpireCorvetteII, ForegroundObjectType.SpireCorvetteIII, ForegroundObjectType.SpireCorvetteIV, ForegroundObjectType.CoreSpireCorvette );
			}
			if ( Game.Instance.Options.EnabledExpansions[(int)Expansion.AncientProtector] )
			{
				if (JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.ZenithDevestator, ForegroundObjectType.ZenithDevestatorII, ForegroundObjectType.ZenithDevestatorIII, ForegroundObjectType.ZenithDevestatorIV, ForegroundObjectType.CoreZenithDevestator );
				if ( IsForModularShipType == ShipType.ProtectorStarship || AlwaysTakeStarships ) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.ProtectorStarship, ForegroundObjectType.ProtectorStarshipII, ForegroundObjectType.ProtectorStarshipIII, ForegroundObjectType.ProtectorStarshipIV, ForegroundObjectType.CoreProtectorStarship );
			}
			if ( Game.Instance.Options.EnabledExpansions[(int)Expansion.TallNeinzulCarriersAndNinjaStuffAndMore] )
			{
				if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.NeinzulCombatCarrier, ForegroundObjectType.NeinzulCombatCarrierII, ForegroundObjectType.NeinzulCombatCarrierIII, ForegroundObjectType.NeinzulCombatCarrierIV, ForegroundObjectType.CoreNeinzulCombatCarrier );
				if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.LightningStarship, ForegroundObjectType.LightningStarshipII, ForegroundObjectType.LightningStarshipIII, ForegroundObjectType.LightningStarshipIV, ForegroundObjectType.LightningStarshipV );
				if(JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.TranslocatorStarship, ForegroundObjectType.TranslocatorStarshipII, ForegroundObjectType.TranslocatorStarshipIII, ForegroundObjectType.TranslocatorStarshipIV, ForegroundObjectType.TranslocatorStarshipV );
			}
			// The scout family is not behind any expansion check, but it is still inside the
			// starships option check.
			if (JustNeedStarship) CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.ScoutStarship, ForegroundObjectType.ScoutStarshipII, ForegroundObjectType.ScoutStarshipIII, ForegroundObjectType.ScoutStarshipIV );
        }
	}
	/// <summary>
	/// Unlike the starship helper, this one checks no option or expansion and adds every drone
	/// family. Each family has four marks, so a mark 5 request adds nothing.
	/// </summary>
	private void CtorHelperAddNeinzulDroneTypesForMarks( int StartingMark, int EndingMark )
	{
		CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.NeinzulLaserDrone, ForegroundObjectType.NeinzulLaserDroneII, ForegroundObjectType.NeinzulLaserDroneIII, ForegroundObjectType.NeinzulLaserDroneIV );
		CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.NeinzulNeedlerDrone, ForegroundObjectType.NeinzulNeedlerDroneII, ForegroundObjectType.NeinzulNeedlerDroneIII, ForegroundObjectType.NeinzulNeedlerDroneIV );
		CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.NeinzulMLRSDrone, ForegroundObjectType.NeinzulMLRSDroneII, ForegroundObjectType.NeinzulMLRSDroneIII, ForegroundObjectType.NeinzulMLRSDroneIV );
		CtorHelperAddTypesByMarks( StartingMark, EndingMark, ForegroundObjectType.NeinzulMissileDrone, ForegroundObjectType.NeinzulMissileDroneII, ForegroundObjectType.NeinzulMissileDroneIII, ForegroundObjectType.NeinzulMissileDroneIV );
	}

	/// <summary>
	/// Position k of TypesByMark (counting from 1) is the mark k type. Each position is added when
	/// StartingMark &lt;= k &lt;= EndingMark and its entry is not None. Entries past the fifth are
	/// ignored, an empty array adds nothing, and a start above the end matches no mark. Example:
	/// StartingMark 3 and EndingMark 5 with four types adds the third and fourth entries, because
	/// the missing fifth entry reads as None.
	/// </summary>
	private void CtorHelperAddTypesByMarks( int StartingMark, int EndingMark, params ForegroundObjectType[] TypesByMark )
	{
		ForegroundObjectType DefaultObj = (TypesByMark.Length > 0 ? TypesByMark[0] : ForegroundObjectType.None);
		ForegroundObjectType SecondObj = (TypesByMark.Length > 1 ? TypesByMark[1] : ForegroundObjectType.None);
		ForegroundObjectType ThirdObj = (TypesByMark.Length > 2 ? TypesByMark[2] : ForegroundObjectType.None);
		ForegroundObjectType FourthObj = (TypesByMark.Length > 3 ? TypesByMark[3] : ForegroundObjectType.None);
		ForegroundObjectType FifthObj = (TypesByMark.Length > 4 ? TypesByMark[4] : ForegroundObjectType.None);
		
		// The condition !(StartingMark > 1 || EndingMark < 1) is the same as StartingMark <= 1 &&
		// EndingMark >= 1; the next four lines apply it to marks 2 to 5.
		if ( DefaultObj != ForegroundObjectType.None && !(StartingMark > 1 || EndingMark < 1) ) AddSubType( DefaultObj );
		if ( SecondObj != ForegroundObjectType.None && !(StartingMark > 2 || EndingMark < 2) ) AddSubType( SecondObj );
		if ( ThirdObj != ForegroundObjectType.None && !(StartingMark > 3 || EndingMark < 3) ) AddSubType( ThirdObj );
		if ( FourthObj != ForegroundObjectType.None && !(StartingMark > 4 || EndingMark < 4) ) AddSubType( FourthObj );
		if ( FifthObj != ForegroundObjectType.None && !(StartingMark > 5 || EndingMark < 5) ) AddSubType( FifthObj );
	}

	/// <summary>
	/// The parameter Type is a unit type and hides the class member this.Type, which is the buy
	/// category. Each filter below leaves by returning early, so a rejected type is not added and
	/// nothing is reported.
	/// </summary>
	private void AddSubType( ForegroundObjectType Type )
	{
		if ( IsForAI )
		{
			// Both restriction flags can be set at once; a type must then pass both checks.
			if ( AIData != null && AIData.MostlyRestrictedToZenithTypes )
			{
				switch ( this.Type )
				{
					case BuyCategory.I:
					case BuyCategory.II:
					case BuyCategory.III:
					case BuyCategory.IV:
						// The test is on the enum member's name. Any type whose name contains
						// "Zenith" passes, including the Zenith devastator family.
						if ( !Type.ToString().Contains( "Zenith" ) )
							return;
						break; //do this one, nothing more
				}
			}
			if ( AIData != null && AIData.MostlyRestrictedtoSpireTypes )
			{
				switch ( this.Type )
				{
					case BuyCategory.I:
					case BuyCategory.II:
					case BuyCategory.III:
					case BuyCategory.IV:
						// The empty case labels fall through to the break, so the ten spire
						// families listed here pass and every other type is dropped.
						switch ( Type )
						{
							case ForegroundObjectType.SpireStealthBattleship:
							case ForegroundObjectType.SpireStealthBattleshipII:
							case ForegroundObjectType.SpireStealthBattleshipIII:
							case ForegroundObjectType.SpireStealthBattleshipIV:
							case ForegroundObjectType.CoreSpireStealthBattleship:
								
							case ForegroundObjectType.SpireArmorRotter:
							case ForegroundObjectType.SpireArmorRotterII:
							case ForegroundObjectType.SpireArmorRotterIII:
							case ForegroundObjectType.SpireArmorRotterIV:
							case ForegroundObjectType.CoreSpireArmorRotter:
								
							case ForegroundObjectType.SpireBladeSpawner:
							case ForegroundObjectType.SpireBladeSpawnerII:
							case ForegroundObjectType.SpireBladeSpawnerIII:
							case ForegroundObjectType.SpireBladeSpawnerIV:
							case ForegroundObjectType.CoreSpireBladeSpawner:
								
							case ForegroundObjectType.SpireGravityDrain:
							case ForegroundObjectType.SpireGravityDrainII:
							case ForegroundObjectType.SpireGravityDrainIII:
							case ForegroundObjectType.SpireGravityDrainIV:
							case ForegroundObjectType.CoreSpireGravityDrain:
								
							case ForegroundObjectType.SpireGravityRipper:
							case ForegroundObjectType.SpireGravityRipperII:
							case ForegroundObjectType.SpireGravityRipperIII:
							case ForegroundObjectType.SpireGravityRipperIV:
							case ForegroundObjectType.CoreSpireGravityRipper:
								
							case ForegroundObjectType.SpireMaw:
							case ForegroundObjectType.SpireMawII:
							case ForegroundObjectType.SpireMawIII:
							case ForegroundObjectType.SpireMawIV:
							case ForegroundObjectType.CoreSpireMaw:
								
							case ForegroundObjectType.SpireMiniRam:
							case ForegroundObjectType.SpireMiniRamII:
							case ForegroundObjectType.SpireMiniRamIII:
							case ForegroundObjectType.SpireMiniRamIV:
							case ForegroundObjectType.CoreSpireMiniRam:
								
							case ForegroundObjectType.SpireTeleportingLeech:
							case ForegroundObjectType.SpireTeleportingLeechII:
							case ForegroundObjectType.SpireTeleportingLeechIII:
							case ForegroundObjectType.SpireTeleportingLeechIV:
							case ForegroundObjectType.CoreSpireTeleportingLeech:
								
							case ForegroundObjectType.SpireTractorPlatform:
							case ForegroundObjectType.SpireTractorPlatformII:
							case ForegroundObjectType.SpireTractorPlatformIII:
							case ForegroundObjectType.SpireTractorPlatformIV:
							case ForegroundObjectType.CoreSpireTractorPlatform:
								
							case ForegroundObjectType.SpireRailcluster:
							case ForegroundObjectType.SpireRailclusterII:
							case ForegroundObjectType.SpireRailclusterIII:
							case ForegroundObjectType.SpireRailclusterIV:
							case ForegroundObjectType.CoreSpireRailcluster:
								break; //do this one, nothing more
							default:
								return;
						}
						break;
				}
			}
		}
		// Outside the Core category, an AI with a list of unlocked bonus ship types drops a bonus
		// ship type in two cases: it is not unlocked, or it is marked as corrupted. Units that
		// have a NicheImage and mercenary ships are exempt from this check.
		if ( this.Type != BuyCategory.Core )
		{
			if ( UnlockedBonusShipTypes != null && IsForAI )
			{
				ForegroundUnitType unitData = DatabaseContent.FgPrototypes[(int) Type].UnitData;
				if ( unitData.Immutable.NicheImage == null && !unitData.Immutable.IsMercenaryShip )
				{
					if ( DatabaseContent.BonusShipTypeDictionary[(int) unitData.Immutable.ShipType] &&
					     (!UnlockedBonusShipTypes.Contains( unitData.Immutable.ShipType ) || CorruptedBonusShipTypes.Contains( unitData.Immutable.ShipType )) )
						return;
				}
			}
		}
		else
		{
			// In the Core category, a type flagged in CoreBonusTypeDictionary is dropped unless it
			// appears in UnlockedCoreBonusTypes.
			if ( UnlockedCoreBonusTypes != null && IsForAI )
			{
				if ( DatabaseContent.CoreBonusTypeDictionary[(int) Type] && !UnlockedCoreBonusTypes.Contains( Type ) )
					return;
			}
		}
		// This check has no IsForAI test, so it also applies when UnlockedSpecialTypes is set for
		// a player menu. A missing immutable entry counts as having no prerequisite.
		if ( UnlockedSpecialTypes!=null )
		{
			ForegroundUnitTypeImmutable result = DatabaseContent.ImmutableUnitTypes[(int)Type];
			if ( result!=null && result.AIOnly_SpecialTypePrerequisite!=ForegroundObjectType.None )
			{
				if ( !UnlockedSpecialTypes.Contains( result.AIOnly_SpecialTypePrerequisite ) )
					return;
			}
		}
		SubTypes.Add( Type );
	}
	/// <summary>
	/// Each pass goes through the full filter chain again. A count of zero or less adds nothing.
	/// </summary>
	private void AddSubType( ForegroundObjectType Type, int NumberOfTimesToAdd )
	{
		for ( int i = 0; i < NumberOfTimesToAdd; i++ )
			AddSubType(Type);
	}
}
