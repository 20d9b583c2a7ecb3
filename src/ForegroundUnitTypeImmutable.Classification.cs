/*
 * Derives a unit type's faction, combat tuning and display name from the text of its enum name,
 * and holds the helpers other code uses to query it. SetShipTypeAndRelatedFields reads Type as a
 * string and matches substrings to choose a ShipType. That ShipType then drives the stance,
 * immunity, scoring, target-preference and strength-override settings, and a marker stripped from
 * the name can redirect the name and description to another type. The rest answers questions about
 * the finished data: immunity, targetability, secondary shots, prerequisites, relative strength
 * and a cached tooltip line. DoPostAllImmutableCreationChecks writes into another type's immutable
 * data, so it needs every immutable to exist first.
 */
using System.Collections.Generic;
using Ionic.Zlib;
using System;
using System.Xml.Serialization;
using UnityEngine;

public partial class ForegroundUnitTypeImmutable {

#region ship type and other ship-related properties
	private void SetShipTypeAndRelatedFields() {
		// Works on the enum name as text, so every classification below depends on the substrings
		// it contains; only this local copy changes, and the marker removal further down edits it
		// in place.
		string typeString = Type.ToString();
		// Branches are tested in order and the first faction marker found wins; "Starbase"
		// anywhere in the name picks the starbase variant. If no marker matches, ShipType keeps
		// its earlier value and falls to the assertion in the next switch but one.
		if ( typeString.Contains( "HumanMiner" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.HumanMinerStarbase;
			else ShipType = ShipType.HumanMinerCombatShip;
		}
		else if ( typeString.Contains( "HumanMarauder" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.HumanMarauderStarbase;
			else ShipType = ShipType.HumanMarauderCombatShip;
		}
		else if ( typeString.Contains( "ZenithRefugee" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.ZenithRefugeeStarbase;
			else ShipType = ShipType.ZenithRefugeeCombatShip;
		}
		else if ( typeString.Contains( "ZenithArchitect" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.ZenithArchitectStarbase;
			else ShipType = ShipType.ZenithArchitectCombatShip;
		}
		else if ( typeString.Contains( "NeinzulAstrid" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.NeinzulAstridStarbase;
			else ShipType = ShipType.NeinzulAstridCombatShip;
		}
		else if ( typeString.Contains( "NeinzulMourner" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.NeinzulMournerStarbase;
			else ShipType = ShipType.NeinzulMournerCombatShip;
		}
		else if ( typeString.Contains( "DarkSpire" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.DarkSpireStarbase;
			else ShipType = ShipType.DarkSpireCombatShip;
		}
		else if ( typeString.Contains( "GraySpire" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.GraySpireStarbase;
			else ShipType = ShipType.GraySpireCombatShip;
		}
		else if ( typeString.Contains( "HumanResistance" ) ) {
			if ( typeString.Contains( "Starbase" ) ) ShipType = ShipType.HumanResistanceStarbase;
			else ShipType = ShipType.HumanResistanceCombatShip;
		}

		// Sets the default stance and splinter faction for each faction pair; the PlayerControlled
		// or EnemyToAll markers below can still override the stance.
		switch ( ShipType ) {
			case ShipType.HumanMinerStarbase:
			case ShipType.HumanMinerCombatShip:
				MinorFactionStance = MinorFactionStance.PlayerAlly;
				SplinterFactionType = SplinterFactionType.HumanMiner;
				break;
			case ShipType.HumanResistanceStarbase:
			case ShipType.HumanResistanceCombatShip:
				MinorFactionStance = MinorFactionStance.PlayerAlly;
				SplinterFactionType = SplinterFactionType.HumanResistance;
				break;
			case ShipType.HumanMarauderStarbase:
			case ShipType.HumanMarauderCombatShip:
				MinorFactionStance = MinorFactionStance.EnemyToAll;
				SplinterFactionType = SplinterFactionType.HumanMarauder;
				break;
			case ShipType.ZenithRefugeeStarbase:
			case ShipType.ZenithRefugeeCombatShip:
				MinorFactionStance = MinorFactionStance.PlayerAlly;
				SplinterFactionType = SplinterFactionType.ZenithRefugee;
				break;
			case ShipType.ZenithArchitectStarbase:
			case ShipType.ZenithArchitectCombatShip:
				MinorFactionStance = MinorFactionStance.EnemyToAll;
				SplinterFactionType = SplinterFactionType.ZenithArchitect;
				break;
			case ShipType.NeinzulAstridStarbase:
			case ShipType.NeinzulAstridCombatShip:
				MinorFactionStance = MinorFactionStance.AIAlly;
				SplinterFactionType = SplinterFactionType.NeinzulAstrid;
				break;
			case ShipType.NeinzulMournerStarbase:
			case ShipType.NeinzulMournerCombatShip:
				MinorFactionStance = MinorFactionStance.PlayerAlly;
				SplinterFactionType = SplinterFactionType.NeinzulMourner;
				break;
			case ShipType.DarkSpireStarbase:
			case ShipType.DarkSpireCombatShip:
				MinorFactionStance = MinorFactionStance.EnemyToAll;
				SplinterFactionType = SplinterFactionType.DarkSpire;
				break;
			case ShipType.GraySpireStarbase:
			case ShipType.GraySpireCombatShip:
				MinorFactionStance = MinorFactionStance.PlayerAlly;
				SplinterFactionType = SplinterFactionType.GraySpire;
				break;
			default: break; //ignore when anything else happens
		}
        // Removes only the first occurrence of the marker, so later Contains checks and the enum
        // parse at the end see the base name. PlayerControlled and EnemyToAll also change the
        // stance, while Vengeance changes only the name. Names without any of the three leave
        // prerequisiteStr null and skip the name redirect.
        String prerequisiteStr = null;
        if (typeString.Contains("PlayerControlled"))
        {
            MinorFactionStance = MinorFactionStance.NeverAMinorFaction;
            prerequisiteStr = typeString = typeString.Remove(typeString.IndexOf("PlayerControlled"), "PlayerControlled".Length);
        }
        else if (typeString.Contains("EnemyToAll"))
        {
            MinorFactionStance = MinorFactionStance.EnemyToAll;
            prerequisiteStr = typeString = typeString.Remove(typeString.IndexOf("EnemyToAll"), "EnemyToAll".Length);
        }
        else if (typeString.Contains("Vengeance"))
        {
            prerequisiteStr = typeString = typeString.Remove(typeString.IndexOf("Vengeance"), "Vengeance".Length);
        }

		// Every recognised faction ship gets the same fixed tuning; any other ShipType reports an
		// assertion failure but still runs the rest of the method.
		switch(ShipType) {
			case ShipType.HumanMinerStarbase:
			case ShipType.HumanMinerCombatShip:
			case ShipType.HumanMarauderStarbase:
			case ShipType.HumanMarauderCombatShip:
			case ShipType.ZenithRefugeeStarbase:
			case ShipType.ZenithRefugeeCombatShip:
			case ShipType.NeinzulAstridStarbase:
			case ShipType.NeinzulAstridCombatShip:
			case ShipType.DarkSpireStarbase:
			case ShipType.DarkSpireCombatShip:
			case ShipType.NeinzulMournerStarbase:
			case ShipType.NeinzulMournerCombatShip:
			case ShipType.GraySpireStarbase:
			case ShipType.GraySpireCombatShip:
			case ShipType.ZenithArchitectStarbase:
			case ShipType.ZenithArchitectCombatShip:
			case ShipType.HumanResistanceStarbase:
			case ShipType.HumanResistanceCombatShip:
				AssociatedExpansion = Expansion.AncientShadows;
				BaseEngineHealth = ForegroundObject.INFINITE_ENGINE_HEALTH;
				SpeedDoesNotScaleUpWithCombatStyle = true;
				RepairCostMultiplier = Mat.Zero;
				IsImmuneToReclamation = true;
				IsImmuneToTractorBeams = true;
				IsImmuneToTranslocation = true;
				ImmuneToBeingInstaKilled = true;
				ImmuneToCamouflaging = true;
				IsImmuneToParalysisAttacks = true;
				DoNotScaleShipCapByShipLevel = true;
				UsesScaledShipCaps = false;
				IsUnhittableByShipsThatCannotHitFleetShips = false;
				// Player-controlled variants, whose stance is NeverAMinorFaction here, keep normal
				// target selection and skip forced focus fire.
				if ( MinorFactionStance != MinorFactionStance.NeverAMinorFaction ) {
					DoesNotPreferMobileTargetsInFRD = true;
					AlwaysUsesFocusFire = true;
				}
				IsExtendedMobileMilitary = true;
				OmitMarkNumerals = true;
				BuildScore = 203;
				KillScore = 701;
				break;
			default:
				ZenmevelDebugging.ProcessAssertionFailure( "SetShipTypeAndRelatedFields did not know what to do with ShipType." + ShipType + " from ForegroundObjectType." + Type );
				break;
		}

		// Starbase ship types have no case here, so only combat ships get these settings.
		switch( ShipType ) {
			case ShipType.HumanMinerCombatShip:
			case ShipType.HumanMarauderCombatShip:
			case ShipType.ZenithRefugeeCombatShip:
			case ShipType.NeinzulAstridCombatShip:
			case ShipType.DarkSpireCombatShip:
			case ShipType.NeinzulMournerCombatShip:
			case ShipType.GraySpireCombatShip:
			case ShipType.ZenithArchitectCombatShip:
			case ShipType.HumanResistanceCombatShip:
				// Only minor-faction "NormalCombat" ships get the list, which names the starbase
				// of each of the nine factions; the check runs on the stripped name, so a marker
				// does not hide the word.
				if ( MinorFactionStance != MinorFactionStance.NeverAMinorFaction && typeString.Contains( "NormalCombat" ) ) {
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable = new List<ShipType>();
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.HumanMinerStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.HumanResistanceStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.HumanMarauderStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.ZenithRefugeeStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.ZenithArchitectStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.NeinzulAstridStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.NeinzulMournerStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.DarkSpireStarbase );
					AbsolutelyPrefersTheseTargetShipTypesIfAvailable.Add( ShipType.GraySpireStarbase );
				}
				// Applies only to the player-controlled variants, because every other faction
				// stance differs from NeverAMinorFaction.
				if ( MinorFactionStance == MinorFactionStance.NeverAMinorFaction )
					ShipCapMultipliesByNumberOfChampsIfGreaterThanNumberOfHomeworlds = true;
				break;
		}

		// The size keyword sets the strength override; these branches are exclusive, so a name
		// matching several takes the first. Names with none of these keywords keep their earlier
		// override.
		if ( typeString.Contains( "StarbaseLarge") ) {
			OverrideRelativeStrengthInCaps = (FInt)2;
			// Only player-allied large starbases get free build-assist and repair support within
			// range 4000.
			if ( MinorFactionStance == MinorFactionStance.PlayerAlly ) {
				BuildAssistBoostRate = FInt.FromParts( 1, 0 );
				RepairBoostRate = FInt.FromParts( 1, 0 );
				EngineeringRange = 4000;
				IsChampionOrNebulaUnitThatShouldCheckTryAssistEvenWithOrders = true;
				RepairsAndAssistsForFree = true;
			}
		}
		else if ( typeString.Contains( "StarbaseSmall" ) ) {
			OverrideRelativeStrengthInCaps = (FInt)1;
		}
		else if ( typeString.Contains( "NormalCombatShip" ) ) {
			OverrideRelativeStrengthInCaps = FInt.FromParts( 0, 83 );
		}
		else if ( typeString.Contains( "AdvancedCombatShip" ) ) {
			OverrideRelativeStrengthInCaps = FInt.FromParts( 0, 83 );
		}
		else if ( typeString.Contains( "CommandShip" ) ) {
			OverrideRelativeStrengthInCaps = FInt.FromParts( 0, 250 );
		}

		// Parses the stripped name as another ForegroundObjectType and, if it is in the valid
		// range, shows that type's name and description instead. A name that does not parse
		// throws, and the empty catch leaves the loaded name and description unchanged.
		if ( prerequisiteStr != null ) {
			try {
				ForegroundObjectType foType = (ForegroundObjectType)Enum.Parse( typeof( ForegroundObjectType ), prerequisiteStr );
				if ( (int)foType <= 0 || (int)foType >= (int)ForegroundObjectType.Length ) { 
					return;
				}
                LoadedDescriptionType = foType;
                LoadedNameType = foType;
			}
			catch {
			}
		}
	}
	/// <summary>
	/// Returns true when any one defender immunity flag matches the attacker's shot flag, for
	/// example a Bulletproof defender against a shell shot. Only these six flag pairs are checked,
	/// and nothing else about the attacker is read.
	/// </summary>
	public static bool GetIsImmune( ForegroundUnitTypeImmutable AttackingUnitImmutable, ForegroundUnitTypeImmutable DefendingUnitImmutable ) {
		if ( DefendingUnitImmutable.Bulletproof && AttackingUnitImmutable.ShotIsShell ) return true;
		else if ( DefendingUnitImmutable.IsImmuneToMissiles && AttackingUnitImmutable.ShotIsMissile ) return true;
		else if ( DefendingUnitImmutable.IsImmuneToSnipers && AttackingUnitImmutable.ShotIsSniperBlockable ) return true;
		else if ( DefendingUnitImmutable.IsImmuneToBlades && AttackingUnitImmutable.ShotIsBlades ) return true;
		else if ( DefendingUnitImmutable.ImmuneToElectricShots && AttackingUnitImmutable.ShotIsElectric ) return true;
		else if ( DefendingUnitImmutable.IsImmuneToFusionCutter && AttackingUnitImmutable.ShotIsFusionCutter ) return true;
		else return false;
	}
	/// <summary>
	/// Builds the text lazily: "N" marks it as not yet built, and once built, even as an empty
	/// string, later calls return it without reading the bonus table or renderer again.
	/// </summary>
	public string GetAttackHullBonusesString( UnityRenderer R ) {
		if ( attackHullBonusesString == "N" ) {
			attackHullBonusesString = "";
			int bonusLines = 0;
			int currentWidth = 0;
			for ( int i = 0; i < HullTypeData.List.Count; i++ ) {
				HullTypeData curType = HullTypeData.List[i];
				FInt amount = AttackAgainstHullTypeBonuses[ (int)curType.Type ];
				// Multipliers of exactly one are neutral and left out, so a type with no bonuses
				// ends with an empty string.
				if ( amount == Mat.One ) continue;

				// The first entry is preceded by the localized heading and each later entry by
				// four spaces; all pieces share one running width against the 650 limit.
				if ( attackHullBonusesString != "" )
					Configuration.AddStringIfFits( R, ref attackHullBonusesString, "    ", ref currentWidth, FontType.MediumTooltip, 650, true );
				else
					Configuration.AddStringIfFits( R, ref attackHullBonusesString, Language.Current.GetValue("AttackMultipliers"), ref currentWidth, FontType.MediumTooltip, 650, false );

				// Rounds to three places and the "0.###" format drops trailing zeros, so a
				// multiplier of 1.5 shows as "1.5" and 2 as "2".
				Configuration.AddStringIfFits( R, ref attackHullBonusesString, curType.Name + " " + Math.Round( amount.ToDoubleNonSim(), 3 ).ToString( "0.###" ), ref currentWidth, FontType.MediumTooltip, 650, false );

				bonusLines++;
			}
		}
		return attackHullBonusesString;
	}
	/// <summary>
	/// The public overloads all replace the stored multiplier rather than multiplying into it.
	/// </summary>
	public void SetHullTypeAttackBonus( HullType Type, int PreDecimal, int PostDecimal ) {
		SetHullTypeAttackBonus( Type, FInt.FromParts( PreDecimal, PostDecimal ), false );
	}
	public void SetHullTypeAttackBonus( HullType Type, int PreDecimal ) {
		SetHullTypeAttackBonus( Type, (FInt)PreDecimal, false );
	}
	public void SetHullTypeAttackBonus( HullType Type, FInt Value ) {
		SetHullTypeAttackBonus( Type, Value, false );
	}
	/// <summary>
	/// Values above 50 are only logged and are still stored. With MultiplyPreviousValue the new
	/// value scales the existing entry, for example 2 on an existing 3 stores 6.
	/// </summary>
	private void SetHullTypeAttackBonus( HullType Type, FInt Value, bool MultiplyPreviousValue ) {
		if ( Value > 50 )
			UnityEngine.Debug.Log( this.Type + " " + Value.ToDoubleNonSim() + " x " + Type + " - inadvisable." );
		if ( MultiplyPreviousValue ) Value *= AttackAgainstHullTypeBonuses[ (int)Type ];
		AttackAgainstHullTypeBonuses[ (int)Type ] = Value;
	}
#endregion

#region rather hacky helper methods
	/// <summary>
	/// Needs BaseMaxHealth set first. Regen per second is max health divided by seconds and
	/// truncated: 1000 health over 300 seconds gives 3, so the 10X value is 30. Results below one,
	/// such as 100 health over 300 seconds, are raised to 1.
	/// </summary>
	public void SetRegenRate( int SecondsToTake ) {
		InternalRegenSecondsToTake = SecondsToTake;

		BaseRegenPerSecond = ((FInt)BaseMaxHealth / (FInt)SecondsToTake).IntValue;

		if ( BaseRegenPerSecond < 1 )
			BaseRegenPerSecond = 1;
		BaseRegenPerSecond10X = BaseRegenPerSecond * 10;
	}
	/// <summary>
	/// Reads ShipLevel, so it must run after the mark is known. Marks 2 to 5 give caps 4, 3, 2 and
	/// 1, and any other level gives 5; mark 3 with multiplier 2 yields 6.
	/// </summary>
	public void SetShipcap54321( int Multiplier ) {
		switch ( ShipLevel ) {
			case 2: BaseShipCap = 4; break;
			case 3: BaseShipCap = 3; break;
			case 4: BaseShipCap = 2; break;
			case 5: BaseShipCap = 1; break;
			default: BaseShipCap = 5; break;
		}
		BaseShipCap *= Multiplier;
	}
	/// <summary>
	/// Same as SetShipcap54321 with caps 6, 4, 2 and 1 for marks 2 to 5, and 8 for any other level.
	/// </summary>
	public void SetShipcap86421( int Multiplier ) {
		switch ( ShipLevel ) {
			case 2: BaseShipCap = 6; break;
			case 3: BaseShipCap = 4; break;
			case 4: BaseShipCap = 2; break;
			case 5: BaseShipCap = 1; break;
			default: BaseShipCap = 8; break;
		}
		BaseShipCap *= Multiplier;
	}
	private void SetMetalCost( int Metal, int OtherMetal ) {
		SetMetalCost( Metal, OtherMetal, ShipLevel );
	}
	/// <summary>
	/// Both costs are scaled by the given mark: ×2 at mark 2, ×4 at mark 3, ×6 at mark 4 and ×8 at
	/// mark 5. Any other mark, including 1, keeps the base costs, so 100 metal at mark 3 becomes
	/// 400.
	/// </summary>
	public void SetMetalCost( int Metal, int OtherMetal, int ActAsIfMarkIsThis ) {
		BaseMetalCost = Metal;
		BaseOtherMetalCost = OtherMetal;

	    switch (ActAsIfMarkIsThis)
	    {
	        case 2:
                BaseMetalCost *= 2;
                BaseOtherMetalCost *= 2;
	            break;
                case 3:
                BaseMetalCost *= 4;
                BaseOtherMetalCost *= 4;
                break;
                case 4:
                BaseMetalCost *= 6;
                BaseOtherMetalCost *= 6;
                break;
                case 5:
                BaseMetalCost *= 8;
                BaseOtherMetalCost *= 8;
                break;

	    }
	}
	/// <summary>
	/// Only Normal and the carrier-option level can ever be picked automatically; any unlisted
	/// level throws.
	/// </summary>
	public bool GetIsEverAutoTargetable() {
		switch ( PlayerAutoTargetLevel ) {
			case PlayerAutoTargetLevel.Normal: return true;
			case PlayerAutoTargetLevel.None: return false;
			case PlayerAutoTargetLevel.DirectOnly: return false;
			case PlayerAutoTargetLevel.AccordingToPlayerOptionForTargetingCarriers: return true;
			default: throw new Exception( "GetIsEverAutoTargetable:unexpected PlayerAutoTargetLevel:" + PlayerAutoTargetLevel );
		}
	}
	public bool GetIsEverTargetable() {
		switch ( PlayerAutoTargetLevel ) {
			case PlayerAutoTargetLevel.Normal: return true;
			case PlayerAutoTargetLevel.None: return false;
			case PlayerAutoTargetLevel.DirectOnly: return true;
			case PlayerAutoTargetLevel.AccordingToPlayerOptionForTargetingCarriers: return true;
			default: throw new Exception( "GetIsEverTargetable:unexpected PlayerAutoTargetLevel:" + PlayerAutoTargetLevel );
		}
	}
	/// <summary>
	/// The player argument is not read; the answer depends only on the level, and only None refuses
	/// manual targeting.
	/// </summary>
	public bool GetIsManuallyTargetable(Player PlayerDoingTheTargeting) {
		switch ( PlayerAutoTargetLevel ) {
			case PlayerAutoTargetLevel.Normal: return true;
			case PlayerAutoTargetLevel.None: return false;
			case PlayerAutoTargetLevel.DirectOnly: return true;
			case PlayerAutoTargetLevel.AccordingToPlayerOptionForTargetingCarriers: return true;
			default: throw new Exception( "GetIsManuallyTargetable:unexpected PlayerAutoTargetLevel:" + PlayerAutoTargetLevel );
		}
	}
	/// <summary>
	/// Answers for one specific shooter and player, unlike the "Ever" checks above.
	/// </summary>
	public bool GetIsAutoTargetable(ForegroundObject ShipDoingTheTargetingOrNull, Player PlayerDoingTheTargeting) {
		switch ( PlayerAutoTargetLevel ) {
			case PlayerAutoTargetLevel.Normal:
				return true;
			case PlayerAutoTargetLevel.AccordingToPlayerOptionForTargetingCarriers:
				// A null player or an AI player always may; a human player needs a known shooter
				// in Normal action status, and then the galaxy's carrier option decides.
				if ( PlayerDoingTheTargeting == null ) return true;
				else if ( PlayerDoingTheTargeting.Type == PlayerType.AI ) return true;
				else if ( ShipDoingTheTargetingOrNull == null ) return false; //we don't know who is doing the targeting, so no
				else if ( ShipDoingTheTargetingOrNull.ActionStatus != ActionStatus.Normal ) return false; //reinforcements/repairs aren't auto targeting this
				else if ( PlayerDoingTheTargeting.GalaxySettings.AutoTargetCarriers ) return true;
				else return false;
			// AI players always may. For everyone else, only a shooter whose action status is not
			// Normal can auto-target, and then only according to that shooter's minor faction
			// stance.
			case PlayerAutoTargetLevel.DirectOnly:
				if ( PlayerDoingTheTargeting != null && PlayerDoingTheTargeting.Type == PlayerType.AI ) return true;
				else {
					if ( ShipDoingTheTargetingOrNull != null && ShipDoingTheTargetingOrNull.ActionStatus != ActionStatus.Normal ) {
						switch ( ShipDoingTheTargetingOrNull.UnitData.Immutable.MinorFactionStance ) {
							case MinorFactionStance.AIAlly:
								return true;
							case MinorFactionStance.AllyToAll:
								return false;
							case MinorFactionStance.EnemyToAll:
								// Enemy-to-all shooters skip command stations that have no foldout
								// entries, and all gates, but may auto-target anything else at
								// this level.
								if ( ShipType == ShipType.Command_Station && ! (FoldsOutIntoOneOfThesePerExtraPlayerOnceCaptured.Count > 0) )
									return false;
								if ( ShipType == ShipType.Gate )
									return false;
								return true;
							case MinorFactionStance.PlayerAlly:
								return false;
							default:
								return false;
						}
					}
					return false;
				}
			case PlayerAutoTargetLevel.None:
				return false;
			default: throw new Exception( "GetIsAutoTargetable:unexpected PlayerAutoTargetLevel:" + PlayerAutoTargetLevel );
		}
	}
	/// <summary>
	/// Every output starts at its default: no explosion, no downshift, -1 secondary targets and no
	/// explosion type. Shot types not listed below return those defaults.
	/// </summary>
	public static void GetShotTypeData(ForegroundObjectType ShotObjType, out int explosionRange, out int numberOfSecondaryTargetsToDamage, out ForegroundObjectType explosionType, out int secondaryDamageDownShift) {
        secondaryDamageDownShift = 0;
		explosionRange = 0;
		numberOfSecondaryTargetsToDamage = -1;
		explosionType = ForegroundObjectType.None;
		switch( ShotObjType ) {
			case ForegroundObjectType.ShotGrenade:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 8;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotGrenadeII:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 10;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotGrenadeIII:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 12;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotGrenadeIV:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 14;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotGrenadeV:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 16;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;



			// Flak grenades use the same explosion with half as many secondary targets, rising by
			// one per mark from 4 to 8.
			case ForegroundObjectType.ShotFlakGrenade:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 4;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotFlakGrenadeII:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 5;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotFlakGrenadeIII:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 6;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotFlakGrenadeIV:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 7;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
			case ForegroundObjectType.ShotFlakGrenadeV:
				explosionRange = 500;
				numberOfSecondaryTargetsToDamage = 8;
				explosionType = ForegroundObjectType.ExplosionGrenade;
				break;
            // Siege plasma alone has a wider range, a lightning-ball explosion and a nonzero
            // damage downshift.
            case ForegroundObjectType.ShotSiegePlasma:
                explosionRange = 1000;
                numberOfSecondaryTargetsToDamage = 14;
                explosionType = ForegroundObjectType.ExplosionLightningBall;
                secondaryDamageDownShift = 4;
			break;
		}
	}
	/// <summary>
	/// Carrier-list scaling takes precedence over transported-unit scaling, and the quotient is
	/// truncated: 2 base shots with contained strength 7 at one shot per 3 gives 2 + 2 = 4. If
	/// neither divisor is set, swallowed-ship units add one shot each.
	/// </summary>
	public int GetEffectiveNumberOfSecondaryShots( FInt ContainedStrength, int TransportedUnitCount ) {
		if ( ContainedStrength > 0 ) {
			if ( GainsOneSecondaryShotPerThisManyCarrierListEntries > 0 ) {
				return NumberSecondaryShots + (ContainedStrength / GainsOneSecondaryShotPerThisManyCarrierListEntries).IntValue;
			}
			else if ( GainsOneSecondaryShotPerThisManyTransportedUnits > 0 ) {
				return NumberSecondaryShots + (ContainedStrength / GainsOneSecondaryShotPerThisManyTransportedUnits).IntValue;
			}
		}
		if ( TransportedUnitCount > 0 ) {
			if ( DrawsPowerFromSwallowedEnemyShips ) return NumberSecondaryShots + TransportedUnitCount;
		}
		return NumberSecondaryShots;
	}
	/// <summary>
	/// The cost line is hidden for special module types flagged to hide it when both costs are at
	/// most 1000 and the unit is not free to build, and always for hero ships and free builds.
	/// </summary>
	public bool GetEffectiveHasCostLine() {
		if ( SpecialModuleType.GetShouldNotShowCostLine() && !IsActuallyFreeToBuild && BaseMetalCost <= 1000 && BaseOtherMetalCost <= 1000 ) return false;
		else if ( IsHeroShip ) return false;
		else if ( IsActuallyFreeToBuild ) return false;
		else return true;
	}
	public Tech HeroModulesOnly_GetSupersedingTech() {
		if ( Prerequisite != TechType.None ) {
			foreach ( Tech curTech in DatabaseContent.TechPrototypes ) {
				if ( curTech == null ) continue;
				if ( curTech.Prerequisite == this.Prerequisite ) return curTech;
			}
		}
		else if ( ShipLevel == 1 ) {
			string toFind = Type + "II";
			try {
				ForegroundObjectType bbm = (ForegroundObjectType)System.Enum.Parse( typeof( ForegroundObjectType ), toFind );
				if ( (int)bbm <= 0 || (int) bbm >= (int)ForegroundObjectType.Length ) { 
					return null;
				}
				ForegroundUnitType ut = DatabaseContent.UnitTypes[ (int)bbm ];
				if ( ut.Immutable.Prerequisite != TechType.None ) return DatabaseContent.TechPrototypes[ (int) ut.Immutable.Prerequisite ];
			}
			catch {
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the first hero-ability category in list order, or null when the list is null or has
	/// none.
	/// </summary>
	public Buy GetAbilityBuyCategoryObject() {
		if ( BuyCategories == null ) return null;
		foreach ( BuyCategory curType in BuyCategories ) {
			Buy bb = DatabaseContent.BuyCategories[ (int) curType ];
			if ( !bb.IsHeroAbilityCategory ) continue;
			return bb;
		}
		return null;
	}
	/// <summary>
	/// Explicit ship-type lists are checked before capability fields, so a listed type gets its
	/// role even if it also has tractor beams.
	/// </summary>
	public SpecialForcesShipRole GetSpecialForcesRole() {
		switch ( ShipType ) {
			case ShipType.TackleDroneLauncher:
			case ShipType.LightningTorpedoFrigate:
				return SpecialForcesShipRole.CopperPlatedBastard;
		}
		switch ( ShipType ) {
			case ShipType.Sniper:
			case ShipType.Spider:
			case ShipType.ZenithBombardment:
			case ShipType.SentinelFrigate:
			case ShipType.SpireBladeSpawner:
				return SpecialForcesShipRole.LongRange;
		}
		switch ( ShipType ) {
			case ShipType.Tank:
			case ShipType.Bomber:
			case ShipType.ZenithElectricBomber:
			case ShipType.ZenithBeamFrigate:
			case ShipType.ZenithChameleon:
			case ShipType.SpireStealthBattleship:
			case ShipType.ZenithSiegeEngine:
			case ShipType.SpireCorvette:
				return SpecialForcesShipRole.DefenseCracker;
		}
		// Capability checks run in this order, and the first hit wins; the anti-bomber role needs
		// at least a 4× multiplier against the FighterBomberCurve hull type.
		if ( NumberTractorBeams > 0 ) return SpecialForcesShipRole.Tractor;
		if ( GravitationalBeamRange > 0 ) return SpecialForcesShipRole.Gravity;
		if ( IsReclamator ) return SpecialForcesShipRole.Reclamator;
		if ( AttackAgainstHullTypeBonuses[ (int)HullType.FighterBomberCurve ] >= (FInt)4 ) return SpecialForcesShipRole.AntiBomber;
		return SpecialForcesShipRole.None;
	}
	public bool GetDoesPlayerHavePrerequisite(Player Player) {
		if ( Prerequisite == TechType.None ) return true;
		// The player's own unlocked techs are checked first; the shared rule then checks the first
		// eight player slots.
		if ( Player.UnlockedTechTypes.Contains( Prerequisite ) ) return true;
		if ( TechPrereqSatisfiedByAnyHumanPlayerHavingIt ) {
			for ( int i = 0; i < 8; i++ ) {
				if ( Game.Instance.players[i].UnlockedTechTypes.Contains( Prerequisite ) )
					return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Mirrors GetDoesPlayerHavePrerequisite for the obsoleting tech, but a None tech means the
	/// design is never obsoleted.
	/// </summary>
	public bool ShipDesignOnly_GetDoesPlayerHaveUnlockedThatWhichObsoletesThis(Player Player) {
		if ( ShipDesignOnly_ObsoletedBy == TechType.None ) return false;
		if ( Player.UnlockedTechTypes.Contains( ShipDesignOnly_ObsoletedBy ) ) return true;
		if ( TechPrereqSatisfiedByAnyHumanPlayerHavingIt ) {
			for ( int i = 0; i < 8; i++ ) {
				if ( Game.Instance.players[i].UnlockedTechTypes.Contains( ShipDesignOnly_ObsoletedBy ) )
					return true;
			}
		}
		return false;
	}
	/// <summary>
	/// An override other than -1 wins and is converted from caps using the per-cap constant.
	/// Without one, strength is NewStandardShipCap divided by this type's cap, so a cap one quarter
	/// of the standard gives 4; scaled and unscaled caps compute the same value and differ only in
	/// the reported type.
	/// </summary>
	private FInt ComputeStrength( bool MultiplyByMarkLevel, out RelativeStrengthComputationType ComputationType ) {
		FInt toReturn;
		if ( OverrideRelativeStrengthInCaps != (FInt)(-1) ) {
			toReturn = OverrideRelativeStrengthInCaps * Configuration.RelativeStrengthPerStandardMarkICap;
			ComputationType = RelativeStrengthComputationType.OverrideRelativeStrengthInCaps;
		}
		else {
			if ( !UsesShipCap ) {
				toReturn = Mat.One;
				ComputationType = RelativeStrengthComputationType.UsesShipCap;
			}
			else if ( IsAlwaysTreatedAsStrengthOneForReinforcementPurposes ) {
				toReturn = Mat.One;
				ComputationType = RelativeStrengthComputationType.IsAlwaysTreatedAsStrengthOneForReinforcementPurposes;
			}
			else if ( BaseShipCap != 0 ) {
				if ( UsesScaledShipCaps ) {
					toReturn = (FInt)NewStandardShipCap / (FInt)BaseShipCap;
					ComputationType = RelativeStrengthComputationType.BaseShipCapScaled;
				}
				else {
					toReturn = (FInt)NewStandardShipCap / (FInt)BaseShipCap;
					ComputationType = RelativeStrengthComputationType.BaseShipCapUnscaled;
				}
			}
			else {
				toReturn = Mat.One;
				ComputationType = RelativeStrengthComputationType.Default;
			}
			// Turrets triple only the cap-based results, never an override.
			if ( IsTurret )
				toReturn *= 3;
		}

		// The special multiplier applies on both paths, and the mark multiplier comes last:
		// strength 2 at mark 3 becomes 6.
		if ( RelativeStrengthSpecialMultiplier != Mat.One )
			toReturn *= RelativeStrengthSpecialMultiplier;

		if ( MultiplyByMarkLevel && ShipLevel > 0 )
			toReturn *= ShipLevel;

		return toReturn;
	}
	/// <summary>
	/// The inverse of strength, so strength one half means two fit; zero strength returns zero
	/// rather than dividing.
	/// </summary>
	private FInt GetNumberThatFitInOneStrengthIgnoringMark() {
		if ( BaseStrengthIgnoringMark == Mat.Zero ) return Mat.Zero;
		else return Mat.One / BaseStrengthIgnoringMark;
	}
	/// <summary>
	/// Writes into another type's immutable data, so every immutable must already exist. If several
	/// fabricators name the same type, the last one processed sets its flag.
	/// </summary>
	public void DoPostAllImmutableCreationChecks() {
		CalculateUnhittableTypes();
		//do basic checks for fabricators
		if ( BuildLimitedToType != ForegroundObjectType.None
			&& ! IsFoldout
			&& MustBeBuiltOnAndConsumes == ForegroundObjectType.None ) { //ignore clone labs and similar things
			ForegroundUnitTypeImmutable otherType = DatabaseContent.ImmutableUnitTypes[ (int) BuildLimitedToType ];
			otherType.ShipCapIsAlwaysZeroUnlessThisFabricatorIsHeld = Type;
		}
	}
#endregion
}
