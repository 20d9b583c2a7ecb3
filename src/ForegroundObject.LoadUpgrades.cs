/*
 * Decides, while saved objects are loaded, whether each object's stored type should be dropped or
 * replaced, and rewrites replaced types in place through the ref Type parameter. The AI-only
 * checks return false at once for non-AI owners; the other two apply to any owner. The remove
 * check returns true to mean "drop this object", while the three upgrade checks return true only
 * when they changed Type. Random replacements are seeded with this object's FGObjectNumber, so a
 * given object gets the same pick on every load. The module check also relies on the
 * parent-to-module number mapping and the parent object already being available from
 * Game.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using UnityEngine;

public partial class ForegroundObject
{
	/// <summary>
	/// Returns true when an AI-owned object of this type should be discarded on load; Type is only
	/// read here. The outcome depends on the owner, the destination planet, the game options and
	/// FGVersion, the format version the object was saved with.
	/// </summary>
	private bool CheckAIRemoveUnusedFGTypeOnLoad(Planet PlanetToBe, ref ForegroundObjectType Type, int PlayerNumber, int FGVersion)
	{
		// PlayerNumber is used as a direct index with no range check, so it must be a valid index
		// into Game.Instance.players.
		if (Game.Instance.players[PlayerNumber].Type != PlayerType.AI)
		{
			return false;
		}
		// The long case list below (turrets, drones and every "Remains" type) is removed for an AI
		// owner whatever the planet or version. The later groups return true only under their own
		// conditions and otherwise break to the final table check.
		switch (Type)
		{
		case ForegroundObjectType.Turret:
		case ForegroundObjectType.SniperTurret:
		case ForegroundObjectType.MissileTurret:
		case ForegroundObjectType.TractorBeamTurret:
		case ForegroundObjectType.EngineerDrone:
		case ForegroundObjectType.MLRSTurret:
		case ForegroundObjectType.MLRSTurretII:
		case ForegroundObjectType.TractorBeamTurretII:
		case ForegroundObjectType.CounterSniperTurret:
		case ForegroundObjectType.TachyonBeamEmitter:
		case ForegroundObjectType.StealthTachyonBeamEmitter:
		case ForegroundObjectType.CounterMissileTurret:
		case ForegroundObjectType.CoreTurret:
		case ForegroundObjectType.LightningTurret:
		case ForegroundObjectType.LazerTurret:
		case ForegroundObjectType.MineLayer:
		case ForegroundObjectType.TurretII:
		case ForegroundObjectType.TurretIII:
		case ForegroundObjectType.CounterNegativeEnergyTurret:
		case ForegroundObjectType.MobileRepairStation:
		case ForegroundObjectType.EngineerDroneII:
		case ForegroundObjectType.EngineerDroneIII:
		case ForegroundObjectType.MLRSTurretIII:
		case ForegroundObjectType.SpiderTurret:
		case ForegroundObjectType.MissileTurretII:
		case ForegroundObjectType.MissileTurretIII:
		case ForegroundObjectType.LazerTurretII:
		case ForegroundObjectType.LazerTurretIII:
		case ForegroundObjectType.TractorBeamTurretIII:
		case ForegroundObjectType.LightningTurretII:
		case ForegroundObjectType.LightningTurretIII:
		case ForegroundObjectType.GravitationalTurret:
		case ForegroundObjectType.GravitationalTurretII:
		case ForegroundObjectType.GravitationalTurretIII:
		case ForegroundObjectType.ExperimentalEngineer:
		case ForegroundObjectType.CleanupDrone:
		case ForegroundObjectType.TurretRemains:
		case ForegroundObjectType.TurretIIRemains:
		case ForegroundObjectType.TurretIIIRemains:
		case ForegroundObjectType.SniperTurretRemains:
		case ForegroundObjectType.SpiderTurretRemains:
		case ForegroundObjectType.MLRSTurretRemains:
		case ForegroundObjectType.MLRSTurretIIRemains:
		case ForegroundObjectType.MLRSTurretIIIRemains:
		case ForegroundObjectType.MissileTurretRemains:
		case ForegroundObjectType.MissileTurretIIRemains:
		case ForegroundObjectType.MissileTurretIIIRemains:
		case ForegroundObjectType.LazerTurretRemains:
		case ForegroundObjectType.LazerTurretIIRemains:
		case ForegroundObjectType.LazerTurretIIIRemains:
		case ForegroundObjectType.LightningTurretRemains:
		case ForegroundObjectType.LightningTurretIIRemains:
		case ForegroundObjectType.LightningTurretIIIRemains:
		case ForegroundObjectType.CounterSniperTurretRemains:
		case ForegroundObjectType.CounterNegativeEnergyTurretRemains:
		case ForegroundObjectType.CounterMissileTurretRemains:
		case ForegroundObjectType.TractorBeamTurretRemains:
		case ForegroundObjectType.TractorBeamTurretIIRemains:
		case ForegroundObjectType.TractorBeamTurretIIIRemains:
		case ForegroundObjectType.GravitationalTurretRemains:
		case ForegroundObjectType.GravitationalTurretIIRemains:
		case ForegroundObjectType.GravitationalTurretIIIRemains:
		case ForegroundObjectType.TachyonBeamEmitterRemains:
		case ForegroundObjectType.StealthTachyonBeamEmitterRemains:
		case ForegroundObjectType.CoreTurretRemains:
		case ForegroundObjectType.HeavyBeamTurret:
		case ForegroundObjectType.HeavyBeamTurretII:
		case ForegroundObjectType.HeavyBeamTurretIII:
		case ForegroundObjectType.HeavyBeamTurretRemains:
		case ForegroundObjectType.HeavyBeamTurretIIRemains:
		case ForegroundObjectType.HeavyBeamTurretIIIRemains:
		case ForegroundObjectType.FlakTurret:
		case ForegroundObjectType.FlakTurretII:
		case ForegroundObjectType.FlakTurretIII:
		case ForegroundObjectType.FlakTurretRemains:
		case ForegroundObjectType.FlakTurretIIRemains:
		case ForegroundObjectType.FlakTurretIIIRemains:
		case ForegroundObjectType.FortressIRemains:
		case ForegroundObjectType.FortressIIRemains:
		case ForegroundObjectType.FortressIIIRemains:
		case ForegroundObjectType.ForcefieldIRemains:
		case ForegroundObjectType.ForcefieldIIRemains:
		case ForegroundObjectType.ForcefieldIIIRemains:
		case ForegroundObjectType.HardenedForcefieldIRemains:
		case ForegroundObjectType.HardenedForcefieldIIRemains:
		case ForegroundObjectType.HardenedForcefieldIIIRemains:
		case ForegroundObjectType.EconICommandStationRemains:
		case ForegroundObjectType.EconIICommandStationRemains:
		case ForegroundObjectType.EconIIICommandStationRemains:
		case ForegroundObjectType.LogisticsICommandStationRemains:
		case ForegroundObjectType.LogisticsIICommandStationRemains:
		case ForegroundObjectType.LogisticsIIICommandStationRemains:
		case ForegroundObjectType.MilitaryICommandStationRemains:
		case ForegroundObjectType.MilitaryIICommandStationRemains:
		case ForegroundObjectType.MilitaryIIICommandStationRemains:
		case ForegroundObjectType.WarpJammerCommandStationRemains:
		case ForegroundObjectType.MiniFortressRemains:
			return true;
		case ForegroundObjectType.DataCenter:
			// A DataCenter is dropped only on a core AI planet; a null planet or any other planet
			// falls through to the table check.
			if (PlanetToBe != null && PlanetToBe.IsCoreAIPlanet)
			{
				return true;
			}
			break;
		case ForegroundObjectType.CoreShieldGeneratorGroupAPrime:
		case ForegroundObjectType.CoreShieldGeneratorGroupBSecondary:
		case ForegroundObjectType.CoreShieldGeneratorGroupCSecondary:
		case ForegroundObjectType.CoreShieldGeneratorGroupDSecondary:
		case ForegroundObjectType.CoreShieldGeneratorGroupESecondary:
			// A core shield generator is dropped on a planet that was originally, or currently is,
			// a home planet (PlayerHomePlanet of 0 or more). It is also dropped anywhere when the
			// game options have core shield generators turned off.
			if (PlanetToBe != null && (PlanetToBe.WasOriginallyHomePlanet || PlanetToBe.PlayerHomePlanet >= 0))
			{
				return true;
			}
			if (!Game.Instance.Options.HasCoreShieldGenerators)
			{
				return true;
			}
			break;
		case ForegroundObjectType.SpireBladeSpawner:
		case ForegroundObjectType.SpireBladeSpawnerII:
		case ForegroundObjectType.SpireBladeSpawnerIII:
		case ForegroundObjectType.SpireBladeSpawnerIV:
		case ForegroundObjectType.CoreSpireBladeSpawner:
			// These version gates drop objects saved before their format version. A spire blade
			// spawner saved at FGVersion 7 is removed, while one saved at 8 reaches the table
			// check.
			if (FGVersion < 8)
			{
				return true;
			}
			break;
		case ForegroundObjectType.AstroTrain:
		case ForegroundObjectType.AstroTrainII:
		case ForegroundObjectType.AstroTrainIII:
		case ForegroundObjectType.TurretTrain:
		case ForegroundObjectType.TurretTrainII:
		case ForegroundObjectType.TurretTrainIII:
		case ForegroundObjectType.BoosterTrain:
		case ForegroundObjectType.BoosterTrainII:
		case ForegroundObjectType.BoosterTrainIII:
		case ForegroundObjectType.RegeneratorTrain:
		case ForegroundObjectType.RegeneratorTrainII:
		case ForegroundObjectType.RegeneratorTrainIII:
			if (FGVersion < 9)
			{
				return true;
			}
			break;
		case ForegroundObjectType.LightningTorpedoFrigate:
		case ForegroundObjectType.LightningTorpedoFrigateII:
		case ForegroundObjectType.LightningTorpedoFrigateIII:
		case ForegroundObjectType.LightningTorpedoFrigateIV:
		case ForegroundObjectType.CoreLightningTorpedoFrigate:
			if (FGVersion < 10)
			{
				return true;
			}
			break;
		}
		// Any type not settled above is removed when its FgObjectIsPlayerUnit entry is false and
		// kept when it is true. The enum value is the array index, so the table must have an entry
		// for every type value.
		return !DatabaseContent.FgObjectIsPlayerUnit[(int)Type];
	}

	/// <summary>
	/// For AI owners, swaps old, player-side or retired types for their AI counterparts. It returns
	/// true only if Type ends up different from the value it came in with; non-AI owners return
	/// false untouched.
	/// </summary>
	private bool CheckAIUpgradeOnLoad(Planet PlanetToBe, ref ForegroundObjectType Type, int PlayerNumber)
	{
		Player player = Game.Instance.players[PlayerNumber];
		if (player.Type != PlayerType.AI)
		{
			return false;
		}
		// The incoming type is kept so the final comparison can report whether any of the remaps
		// below changed it.
		ForegroundObjectType foregroundObjectType = Type;
		switch (Type)
		{
		case ForegroundObjectType.OrbitalCommandStation:
			// Seeding with FGObjectNumber makes the chosen station type repeatable for this object
			// across loads.
			Type = player.AIPlayersOnly_GetNormalOrbitalCommandStationType(PlanetToBe, new MersenneTwister(FGObjectNumber));
			break;
		case ForegroundObjectType.FortressII:
			Type = ForegroundObjectType.AIFortressII;
			break;
		case ForegroundObjectType.RaidStarship:
			Type = ForegroundObjectType.AIRaidStarship;
			break;
		case ForegroundObjectType.Fortress:
			Type = ForegroundObjectType.AIFortressI;
			break;
		case ForegroundObjectType.FlyingFortress:
			Type = ForegroundObjectType.AIFortressIII;
			break;
		case ForegroundObjectType.ArmoredGolem:
			Type = ForegroundObjectType.ArmoredGolemAI;
			break;
		case ForegroundObjectType.ArtilleryGolem:
			Type = ForegroundObjectType.ArtilleryGolemAI;
			break;
		case ForegroundObjectType.BlackWidowGolem:
			Type = ForegroundObjectType.BlackWidowGolemAI;
			break;
		case ForegroundObjectType.RegeneratorGolem:
			Type = ForegroundObjectType.RegeneratorGolemAI;
			break;
		case ForegroundObjectType.BotnetGolem:
			Type = ForegroundObjectType.BotnetGolemAI;
			break;
		case ForegroundObjectType.ForceFieldGenerator:
			Type = ForegroundObjectType.AIForceFieldII;
			break;
		case ForegroundObjectType.MobileForceFieldGenerator:
			Type = ForegroundObjectType.AIForceFieldIII;
			break;
		case ForegroundObjectType.UnusedPermaMineOld:
			Type = ForegroundObjectType.Mine;
			break;
		case ForegroundObjectType.LightForceFieldGenerator:
			Type = ForegroundObjectType.AIForceField;
			break;
		case ForegroundObjectType.SuperFortress:
			Type = ForegroundObjectType.AISuperFortress;
			break;
		case ForegroundObjectType.UnusedCommandPostOld:
		case ForegroundObjectType.UnusedStealthCommandPostOld:
		{
			// Picks a buy category by planet. A home planet reads 72, a core AI planet or tech
			// level 5 reads 78, and tech levels 2, 3 and 4 read 75, 76 and 77. Any other tech
			// level, such as 1, reads 74. PlanetToBe is dereferenced here without a null check, so
			// it must be set for these two types.
			List<ForegroundObjectType> list = null;
			if (PlanetToBe.PlayerHomePlanet >= 0)
			{
				list = player.AIBuyCategoriesBase[72].SubTypes;
			}
			else if (PlanetToBe.IsCoreAIPlanet)
			{
				list = player.AIBuyCategoriesBase[78].SubTypes;
			}
			else
			{
				switch (PlanetToBe.AIOriginalTechLevel)
				{
				case 2:
					list = player.AIBuyCategoriesBase[75].SubTypes;
					break;
				case 3:
					list = player.AIBuyCategoriesBase[76].SubTypes;
					break;
				case 4:
					list = player.AIBuyCategoriesBase[77].SubTypes;
					break;
				case 5:
					list = player.AIBuyCategoriesBase[78].SubTypes;
					break;
				default:
					list = player.AIBuyCategoriesBase[74].SubTypes;
					break;
				}
			}
			// The replacement is one entry of the chosen list, selected by a generator seeded from
			// FGObjectNumber. The list must not be empty.
			Type = list[new MersenneTwister(FGObjectNumber).Next(0, list.Count)];
			break;
		}
		case ForegroundObjectType.UnusedCoreCommandStationOld:
			Type = player.AIPlayersOnly_GetHomeCommandStationType();
			break;
		case ForegroundObjectType.UnusedCoreCommandPostOld:
		case ForegroundObjectType.UnusedCoreCommandPostStealthOld:
		{
			List<ForegroundObjectType> subTypes = player.AIBuyCategoriesBase[72].SubTypes;
			// Core command posts always draw from category 72, whatever the planet.
			Type = subTypes[new MersenneTwister(FGObjectNumber).Next(0, subTypes.Count)];
			break;
		}
		case ForegroundObjectType.RaidStarshipII:
			Type = ForegroundObjectType.AIRaidStarshipII;
			break;
		case ForegroundObjectType.RaidStarshipIII:
			Type = ForegroundObjectType.AIRaidStarshipIII;
			break;
		case ForegroundObjectType.SpirecraftShieldBearer:
			Type = ForegroundObjectType.AISpirecraftShieldBearer;
			break;
		case ForegroundObjectType.SpirecraftShieldBearerII:
			Type = ForegroundObjectType.AISpirecraftShieldBearerII;
			break;
		case ForegroundObjectType.SpirecraftShieldBearerIII:
			Type = ForegroundObjectType.AISpirecraftShieldBearerIII;
			break;
		case ForegroundObjectType.SpirecraftShieldBearerIV:
			Type = ForegroundObjectType.AISpirecraftShieldBearerIV;
			break;
		case ForegroundObjectType.SpirecraftShieldBearerV:
			Type = ForegroundObjectType.AISpirecraftShieldBearerV;
			break;
		case ForegroundObjectType.PlanetaryShieldInhibitor:
			Type = ForegroundObjectType.NewPlanetaryArmorInhibitor;
			break;
		}
		// This runs after the first switch so that types produced by it also get the home-planet
		// override. For example, ForceFieldGenerator becomes AIForceFieldII and then, on an
		// original home planet, CoreAIForceField.
		if (PlanetToBe != null)
		{
			if (PlanetToBe.WasOriginallyHomePlanet)
			{
				switch (Type)
				{
				case ForegroundObjectType.AIForceField:
				case ForegroundObjectType.AIForceFieldII:
				case ForegroundObjectType.AIForceFieldIII:
					Type = ForegroundObjectType.CoreAIForceField;
					break;
				}
			}
		}
		// Reports a change only; an object whose type needed no mapping returns false.
		return foregroundObjectType != Type;
	}

	/// <summary>
	/// Maps deprecated types to their current equivalents for objects of any owner, returning true
	/// when Type was changed. PlanetToBe does not affect the result.
	/// </summary>
	private bool CheckNonAIUpgradeOnLoad(Planet PlanetToBe, ref ForegroundObjectType Type, int PlayerNumber)
	{
		Player player = Game.Instance.players[PlayerNumber];
		ForegroundObjectType foregroundObjectType = Type;
		switch (Type)
		{
		case ForegroundObjectType.DeprecatedDoNotRemove_CrystalDeposit:
			Type = ForegroundObjectType.EnergyCapsule;
			break;
		case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvester:
			Type = ForegroundObjectType.MetalHarvester;
			break;
		case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvesterII:
			Type = ForegroundObjectType.MetalHarvesterII;
			break;
		case ForegroundObjectType.DeprecatedDoNotRemove_CrystalHarvesterIII:
			Type = ForegroundObjectType.MetalHarvesterIII;
			break;
		// The same inhibitor mapping appears in the AI check, so an AI-owned inhibitor is remapped
		// by either check.
		case ForegroundObjectType.PlanetaryShieldInhibitor:
			Type = ForegroundObjectType.NewPlanetaryArmorInhibitor;
			break;
		}
		return foregroundObjectType != Type;
	}

	/// <summary>
	/// Remaps module types according to the module's parent object and its owner, returning true
	/// when Type changed. The parent is found through the temporary mapping keyed by this object's
	/// FGObjectNumber. If there is no entry, or the parent cannot be fetched, only the owner rule
	/// below can apply.
	/// </summary>
	public bool CheckModuleUpgradeOnLoad(ref ForegroundObjectType Type, int PlayerNumber)
	{
		ForegroundObject foregroundObject = null;
		if (Game.Instance.ClientReceivingData_tempParentToModuleFGNumberMappings.ContainsKey(FGObjectNumber))
		{
			foregroundObject = Game.Instance.TryGetFgObject(Game.Instance.ClientReceivingData_tempParentToModuleFGNumberMappings[FGObjectNumber]);
		}
		ForegroundObjectType foregroundObjectType = Type;
		bool ownerIsNotAI = false;
		bool parentIsSpireCity = false;
		bool parentIsSpireCapitalShip = false;
		// Parent types are sorted into two groups: spire city structures and spire capital ships.
		// Any other parent sets neither flag.
		if (foregroundObject != null)
		{
			switch (foregroundObject.UnitData.Immutable.Type)
			{
			case ForegroundObjectType.FallenSpire_SpireShardReactor:
			case ForegroundObjectType.FallenSpire_SpireHabitationCenter:
				parentIsSpireCity = true;
				break;
			case ForegroundObjectType.SpireDestroyer:
			case ForegroundObjectType.SpireCruiser:
			case ForegroundObjectType.SpireBattleship:
			case ForegroundObjectType.SpireDreadnought:
			case ForegroundObjectType.SpireSuperDreadnought:
				parentIsSpireCapitalShip = true;
				break;
			}
		}
		// Unlike the other checks, this one range-checks PlayerNumber and null-checks the player.
		// An invalid number or a missing player counts as AI-owned, so ownerIsNotAI stays false.
		if (PlayerNumber >= 0 && PlayerNumber < Game.Instance.players.Length)
		{
			Player player = Game.Instance.players[PlayerNumber];
			if (player != null && player.Type != PlayerType.AI)
			{
				ownerIsNotAI = true;
			}
		}
		// Laser and heavy beam modules under a spire city parent become the matching spire city
		// variants, tier for tier.
		if (parentIsSpireCity)
		{
			switch (Type)
			{
			case ForegroundObjectType.LaserCannonModule:
				Type = ForegroundObjectType.SpireCityLaserCannonModule;
				break;
			case ForegroundObjectType.LaserCannonModuleII:
				Type = ForegroundObjectType.SpireCityLaserCannonModuleII;
				break;
			case ForegroundObjectType.LaserCannonModuleIII:
				Type = ForegroundObjectType.SpireCityLaserCannonModuleIII;
				break;
			case ForegroundObjectType.LaserCannonModuleIV:
				Type = ForegroundObjectType.SpireCityLaserCannonModuleIV;
				break;
			case ForegroundObjectType.HeavyBeamCannonModuleI:
				Type = ForegroundObjectType.SpireCityHeavyBeamCannonModule;
				break;
			case ForegroundObjectType.HeavyBeamCannonModuleII:
				Type = ForegroundObjectType.SpireCityHeavyBeamCannonModuleII;
				break;
			case ForegroundObjectType.HeavyBeamCannonModuleIII:
				Type = ForegroundObjectType.SpireCityHeavyBeamCannonModuleIII;
				break;
			}
		}
		// Forcefield modules become spire capital ship shield generators under a spire capital
		// ship parent, or for any non-AI owner even with no parent found. For example, a
		// human-owned ForcefieldModuleII with no mapped parent becomes
		// SpireCapitalShipShieldGeneratorII.
		if (parentIsSpireCapitalShip || ownerIsNotAI)
		{
			switch (Type)
			{
			case ForegroundObjectType.ForcefieldModule:
				Type = ForegroundObjectType.SpireCapitalShipShieldGenerator;
				break;
			case ForegroundObjectType.ForcefieldModuleII:
				Type = ForegroundObjectType.SpireCapitalShipShieldGeneratorII;
				break;
			case ForegroundObjectType.ForcefieldModuleIII:
				Type = ForegroundObjectType.SpireCapitalShipShieldGeneratorIII;
				break;
			case ForegroundObjectType.ForcefieldModuleIV:
				Type = ForegroundObjectType.SpireCapitalShipShieldGeneratorIV;
				break;
			}
		}
		// Compares against the type captured before either remap, so a module touched by both
		// switches still reports a single change.
		return Type != foregroundObjectType;
	}
}
