/*
 * Builds the planetary summary, a sorted list of per-group unit tallies for the planet the local
 * player is viewing. Recalculate first calls Reset(false) to age out stale summaries. It then
 * fills the CurrentPlanetShipGroups grid, indexed by allegiance row and group identifier, in one
 * of two ways: from every unit prototype of one mark (guide mode), or from the planet's live units
 * plus the local player's control groups 0 to 9. Finally it flattens the grid into
 * CurrentPlanetShipTypes and sorts it. The grid and list persist between calls, so each summary
 * keeps its timestamps and flags from one recalculation to the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PlanetarySummary		
{
	/// <summary>
	/// These are row indexes into CurrentPlanetShipGroups. SetGroupTypeIntegers can set all three
	/// to 0, which merges every allegiance into row 0, the same row as Allegiance_All.
	/// </summary>
	public static int Me = 1;
	public static int Allies = 2;
	public static int Enemies = 3;
	public static int Allegiance_All = 0;

	/// <summary>
	/// These images are static and shared by all instances, but every constructor call loads them
	/// again.
	/// </summary>
	public static GameImage Inner = null;
	public static GameImage InnerFixedMilitary = null;
	public static GameImage InnerFixedNonMilitary = null;
	public static GameImage InnerMobileMilitary = null;
	public static GameImage InnerMobileNonMilitary = null;
	public static GameImage InnerFixedMilitaryMy = null;
	public static GameImage InnerFixedNonMilitaryMy = null;
	public static GameImage InnerMobileMilitaryMy = null;
	public static GameImage InnerMobileNonMilitaryMy = null;
	public static GameImage InnerFixedMilitaryAllied = null;
	public static GameImage InnerFixedNonMilitaryAllied = null;
	public static GameImage InnerMobileMilitaryAllied = null;
	public static GameImage InnerMobileNonMilitaryAllied = null;
	public static GameImage InnerFixedMilitaryEnemy = null;
	public static GameImage InnerFixedNonMilitaryEnemy = null;
	public static GameImage InnerMobileMilitaryEnemy = null;
	public static GameImage InnerMobileNonMilitaryEnemy = null;

	public List<ShipTypeSummary> CurrentPlanetShipTypes = new List<ShipTypeSummary>();
	/// <summary>
	/// The first index is the allegiance row (0 to 3). Loops here only visit second indexes up to
	/// GroupIdentifier.HighestExistingIdentifier. Indexes 0 to 9 in row Me also hold the local
	/// player's control groups, and index 10 in row Enemies holds the pooled cloaked enemies, so
	/// those slots share the group-identifier range.
	/// </summary>
	public ShipTypeSummary[,] CurrentPlanetShipGroups = new ShipTypeSummary[4,3110];	
	/// <summary>
	/// Recalculate sets this to true when human-allied scouts are on the planet, when a teammate
	/// controls the planet, or when fog of war is off.
	/// </summary>
	public bool HasScouts = false;
	
	public PlanetarySummary () {
		Inner = Game.Instance.GetGameImage("PlanetarySummary/Inner", TextureWrapMode.Clamp);
		
		InnerFixedMilitary = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedMilitary", TextureWrapMode.Clamp);
		InnerFixedNonMilitary = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedNonMilitary", TextureWrapMode.Clamp);
		InnerMobileMilitary = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileMilitary", TextureWrapMode.Clamp);
		InnerMobileNonMilitary = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileNonMilitary", TextureWrapMode.Clamp);

		InnerFixedMilitaryMy = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedMilitaryMy", TextureWrapMode.Clamp);
		InnerFixedNonMilitaryMy = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedNonMilitaryMy", TextureWrapMode.Clamp);
		InnerMobileMilitaryMy = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileMilitaryMy", TextureWrapMode.Clamp);
		InnerMobileNonMilitaryMy = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileNonMilitaryMy", TextureWrapMode.Clamp);
		
		InnerFixedMilitaryAllied = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedMilitaryAllied", TextureWrapMode.Clamp);
		InnerFixedNonMilitaryAllied = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedNonMilitaryAllied", TextureWrapMode.Clamp);
		InnerMobileMilitaryAllied = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileMilitaryAllied", TextureWrapMode.Clamp);
		InnerMobileNonMilitaryAllied = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileNonMilitaryAllied", TextureWrapMode.Clamp);

		InnerFixedMilitaryEnemy = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedMilitaryEnemy", TextureWrapMode.Clamp);
		InnerFixedNonMilitaryEnemy = Game.Instance.GetGameImage("PlanetarySummary/InnerFixedNonMilitaryEnemy", TextureWrapMode.Clamp);
		InnerMobileMilitaryEnemy = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileMilitaryEnemy", TextureWrapMode.Clamp);
		InnerMobileNonMilitaryEnemy = Game.Instance.GetGameImage("PlanetarySummary/InnerMobileNonMilitaryEnemy", TextureWrapMode.Clamp);
	}
	
	/// <summary>
	/// Reset(true) drops every summary and sets the game's last-types second to -1. Reset(false)
	/// only ages out summaries and then resets the survivors.
	/// </summary>
	public void Reset (bool ClearAll) {
		if (ClearAll) {
			Game.Instance.LastCurrentPlanetShipTypesGameSecond = -1;
			
			CurrentPlanetShipTypes.Clear();
			for (int AllegianceIndex = 0; AllegianceIndex < 4; AllegianceIndex += 1) {
				for (int InnerIndex = 0; InnerIndex <= GroupIdentifier.HighestExistingIdentifier; InnerIndex += 1) {
					CurrentPlanetShipGroups[AllegianceIndex, InnerIndex] = null;
				}
			}
		} else {
			for (int CurrentPlanetShipTypesIndex = 0; CurrentPlanetShipTypesIndex < CurrentPlanetShipTypes.Count; CurrentPlanetShipTypesIndex += 1) {
				ShipTypeSummary ShipTypeSummaryTmp = CurrentPlanetShipTypes[CurrentPlanetShipTypesIndex];
				
				// A summary is a purge candidate once it has been stamped (LastHadGameSecond is
				// non-zero) and it has collected no mine, allied, enemy or elsewhere units since
				// the last reset. Any other summary has its timestamp refreshed instead.
				bool Purge = (
					ShipTypeSummaryTmp.LastHadGameSecond != 0
					&& !ShipTypeSummaryTmp.HasAllySinceReset
					&& !ShipTypeSummaryTmp.HasEnemySinceReset
					&& !ShipTypeSummaryTmp.HasMySinceReset
					&& !ShipTypeSummaryTmp.HasElsewhereSinceReset
				);
				
				if (!Purge) {
					ShipTypeSummaryTmp.LastHadGameSecond = Game.Instance.GameSecond;
				} else if (
					(
						Game.Instance.GameSecond - ShipTypeSummaryTmp.LastHadGameSecond > 60
					)
					|| (ShipTypeSummaryTmp.ControlGroupNumber == 10 && ShipTypeSummaryTmp.TotalEnemy == 0)
				) {
					// RemoveAt shifts later entries down, so the decrement below keeps the loop
					// from skipping one. The grid slot is cleared at this group identifier in all
					// four rows, not only the row that owned the summary.
					CurrentPlanetShipTypes.RemoveAt(CurrentPlanetShipTypesIndex);
					for (int AllegianceIndex = 0; AllegianceIndex < 4; AllegianceIndex += 1) {
						CurrentPlanetShipGroups[AllegianceIndex, ShipTypeSummaryTmp.GroupIdentifierNumber] = null;
					}
					CurrentPlanetShipTypesIndex -= 1;
				}				
			}
			
			// Each surviving summary is reset before the new tally, so its since-reset flags
			// reflect only the coming Recalculate.
			foreach (ShipTypeSummary ShipTypeSummaryTmp in CurrentPlanetShipTypes) {
				ShipTypeSummaryTmp.Reset();
			}
		}
	}

	/// <summary>
	/// When the flag is set, all three rows collapse to 0, so mine, allied and enemy units of the
	/// same group share one summary. The cloaked-enemy pool at [Enemies, 10] then becomes [0, 10].
	/// </summary>
	public static void SetGroupTypeIntegers (bool combinePlanetarySummaryIconColors) {
		if (!combinePlanetarySummaryIconColors) {
			Me = 1;
			Allies = 2;
			Enemies = 3;
		} else {
			Me = 0;
			Allies = 0;
			Enemies = 0;
		}
	}
	
	public void Recalculate () {
		// This aging step runs before the null-planet check, so stale summaries still expire while
		// no planet is shown.
		Reset(false);
		
		if (Game.Instance.LocalCurrentPlanetNonSim == null) {
			return;
		}
		
		int PlayerNumberOfLocalPlayer = Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor);
		PlanetUnitRollup PlanetUnitRollupTmp = Game.Instance.LocalCurrentPlanetNonSim.TeamUnits[0];

		// Each later test runs only if the earlier ones failed, so any single condition is enough
		// to grant HasScouts.
		HasScouts = PlanetUnitRollupTmp.HumanAlliedScouts.Count > 0;
		if (!HasScouts) {
			HasScouts = Player.AreSameTeam(Game.Instance.LocalCurrentPlanetNonSim.ControllingPlayer, PlayerNumberOfLocalPlayer);
		}
		if (!HasScouts) {
			HasScouts = Game.Instance.Options.FowType == FogOfWarType.None;
		}
		
		// Having any human-allied unit that is not blind counts as scanned, even when HasScouts is
		// false.
		bool AtLeastOneActiveScannedShip = HasScouts || PlanetUnitRollupTmp.HumanAlliedNonBlind.Count > 0;
		
		// Planetary Summary Guide
		
		if (Game.Instance.ShowGuideForMark >= 0) {
			// Guide mode (ShowGuideForMark of 0 or more) wipes the grid and builds one summary per
			// group identifier in row Me from prototypes of that ship level. It skips null
			// entries, omitted prototypes, those tagged Expansion.Length, and those from disabled
			// expansions; Base is always allowed.
			Reset(true);

			foreach (ForegroundObject ProtoFgt in DatabaseContent.FgPrototypes) {
				if (ProtoFgt == null) {
					continue;
				}
				if (ProtoFgt.UnitData.Immutable.IsOmittedFromPlanetarySummaryGuide) {
					continue;
				}
				if (ProtoFgt.UnitData.Immutable.ShipLevel != Game.Instance.ShowGuideForMark) {
					continue;
				}
				if (ProtoFgt.UnitData.Immutable.AssociatedExpansion == Expansion.Length) {
					continue;
				}
				if (ProtoFgt.UnitData.Immutable.AssociatedExpansion != Expansion.Base && !Game.Instance.Options.EnabledExpansions[(int)ProtoFgt.UnitData.Immutable.AssociatedExpansion]) {
					continue;
				}
				
				ShipTypeSummary ShipTypeSummaryTmp;				
				if (CurrentPlanetShipGroups[Me, ProtoFgt.UnitData.Immutable.GroupIdentifierField] == null) {
					ShipTypeSummaryTmp = new ShipTypeSummary(ProtoFgt.UnitData.Immutable.Type, ProtoFgt.UnitData.Immutable.GroupIdentifierField, Me);
					CurrentPlanetShipGroups[Me, ProtoFgt.UnitData.Immutable.GroupIdentifierField] = ShipTypeSummaryTmp;
				} else {
					ShipTypeSummaryTmp = CurrentPlanetShipGroups[Me, ProtoFgt.UnitData.Immutable.GroupIdentifierField];
				}
				
				ShipTypeSummaryTmp.SetTypePresent(ProtoFgt);
			}
		} else {
			List<ForegroundObject>[] FgoLists = Game.Instance.LocalCurrentPlanetNonSim.AllUnitLists;
			for (int FgoListsIndex = 0; FgoListsIndex < FgoLists.Length; FgoListsIndex += 1) {
				List<ForegroundObject> ThisFgoList = FgoLists[FgoListsIndex];
				
				foreach (ForegroundObject fgo in ThisFgoList) {
					bool IAmTheEnemy;
					bool ThisIsMe;
					// A minor-faction unit is never counted as mine. It is an enemy unless its
					// stance is PlayerAlly or AllyToAll. Any other unit is judged by its player
					// number and team.
					if (fgo.ActionStatus == ActionStatus.MinorFaction) {
						ThisIsMe = false;
						IAmTheEnemy = !(
							fgo.UnitData.Immutable.MinorFactionStance == MinorFactionStance.PlayerAlly
							|| fgo.UnitData.Immutable.MinorFactionStance == MinorFactionStance.AllyToAll
						);
					} else {
						ThisIsMe = fgo.UnitData.PlayerNumber == PlayerNumberOfLocalPlayer;
						IAmTheEnemy = !Player.AreSameTeam(fgo.UnitData.PlayerNumber, PlayerNumberOfLocalPlayer);
					}
					
					// Without scouts, enemies and every minor-faction unit are hidden, including
					// minor factions that are friendly.
					if (!HasScouts && (IAmTheEnemy || fgo.ActionStatus == ActionStatus.MinorFaction)) {
						continue;
					}
					
					if (fgo.Health <= 0 || fgo.ToBeRemoved) {
						continue;
					}
					
					if (fgo.UnitData.Immutable.ShipType == ShipType.ShipModule) {
						continue;
					}
					
					// A flagged unit stays hidden when nothing scanned is present and the planet
					// was last scouted before the unit existed. For example, with a scout at
					// second 50, a unit existing since 80 is hidden and one existing since 40 is
					// shown.
					if (
						!AtLeastOneActiveScannedShip
						&& fgo.UnitData.Immutable.DoesNotShowOnPlanetarySummaryUnlessPlayerHasSomeVisibility
						&& Game.Instance.LocalCurrentPlanetNonSim.LastScoutedGameSecond < fgo.ExistedSinceGameSecond
					) {
						continue;
					}
					
					// Mine is tested first, so a unit matching both mine and enemy would land in
					// row Me. That cannot happen for minor factions, since ThisIsMe is false for
					// them.
					int AllegianceType;
					if (ThisIsMe) {
						AllegianceType = Me;
					} else if (IAmTheEnemy) {
						AllegianceType = Enemies;
					} else {
						AllegianceType = Allies;
					}
					
					ShipTypeSummary ShipTypeObj;
					// Cloaked enemies are pooled into one summary at [Enemies, 10] with type 10.
					// SetTypePresent is not called for them, so their individual types are not
					// recorded.
					if (IAmTheEnemy && fgo.CloakingLevel != CloakingLevel.None) {
						if (CurrentPlanetShipGroups[Enemies, 10] == null) {
							ShipTypeObj = new ShipTypeSummary(10, 10, Enemies);
							CurrentPlanetShipGroups[Enemies, 10] = ShipTypeObj;
						} else {
							ShipTypeObj = CurrentPlanetShipGroups[Enemies, 10];
						}
						ShipTypeObj.AddEnemy(fgo);
					} else {
						if (CurrentPlanetShipGroups[AllegianceType, fgo.UnitData.Immutable.GroupIdentifierField] == null) {
							ShipTypeObj = new ShipTypeSummary(fgo.UnitData.Immutable.Type, fgo.UnitData.Immutable.GroupIdentifierField, AllegianceType);
							CurrentPlanetShipGroups[AllegianceType, fgo.UnitData.Immutable.GroupIdentifierField] = ShipTypeObj;
						} else {
							ShipTypeObj = CurrentPlanetShipGroups[AllegianceType, fgo.UnitData.Immutable.GroupIdentifierField];
						}
						
						if (IAmTheEnemy) {
							ShipTypeObj.AddEnemy(fgo);
						} else if (ThisIsMe) {
							ShipTypeObj.AddMy(fgo);
						} else {
							ShipTypeObj.AddAlly(fgo);
						}
						
						ShipTypeObj.SetTypePresent(fgo);
					}
				}
			}
			
			Player PlayerTmp;
			
			PlayerTmp = Game.Instance.players[PlayerNumberOfLocalPlayer];
			// Control groups 0 to 9 use their own number as the grid index in row Me. An existing
			// summary has its type presence cleared and rebuilt. Units on other planets are
			// counted through AddMyElsewhere. Null or empty groups are left alone, so their old
			// summary ages out in Reset.
			for (int ControlGroupNumber = 0; ControlGroupNumber <= 9; ControlGroupNumber += 1) {
				List<ForegroundObject> UnitList = PlayerTmp.HumanControlGroups[ControlGroupNumber];
				if (UnitList != null && UnitList.Count > 0) {
					ShipTypeSummary ShipTypeSummaryTmp;				
					if (CurrentPlanetShipGroups[Me, ControlGroupNumber] == null) {
						ShipTypeSummaryTmp = new ShipTypeSummary(ControlGroupNumber, ControlGroupNumber, Me);
						CurrentPlanetShipGroups[Me, ControlGroupNumber] = ShipTypeSummaryTmp;
					} else {
						ShipTypeSummaryTmp = CurrentPlanetShipGroups[Me, ControlGroupNumber];
						ShipTypeSummaryTmp.ClearObjectTypePresence();
					}
					
					foreach (ForegroundObject fgo in UnitList) {
						if (fgo.CurrentPlanet == Game.Instance.LocalCurrentPlanetNonSim) {
							ShipTypeSummaryTmp.AddMy(fgo);
						} else {
							ShipTypeSummaryTmp.AddMyElsewhere(fgo);
						}
						
						ShipTypeSummaryTmp.SetTypePresent(fgo);
					}
				}
			}
		}
		
		// A grid entry is listed if its last add happened on this planet, if guide mode is on, or
		// if it is a control group. Entries last filled on another planet stay in the grid but are
		// not shown.
		CurrentPlanetShipTypes.Clear();
		for (int AllegianceIndex = 0; AllegianceIndex < 4; AllegianceIndex += 1) {
			for (int InnerIndex = 0; InnerIndex <= GroupIdentifier.HighestExistingIdentifier; InnerIndex += 1) {
				if (CurrentPlanetShipGroups[AllegianceIndex, InnerIndex] != null) {
					if (
						(
							CurrentPlanetShipGroups[AllegianceIndex, InnerIndex].PlanetNumberOfLastAdd == Game.Instance.LocalCurrentPlanetNonSim.PlanetNumber
							|| Game.Instance.ShowGuideForMark >= 0
						)
						|| CurrentPlanetShipGroups[AllegianceIndex, InnerIndex].IsControlGroup
					) {
						CurrentPlanetShipTypes.Add(CurrentPlanetShipGroups[AllegianceIndex, InnerIndex]);
					}
				}
			}
		}
		// bool.CompareTo ranks true above false, so comparing f2 to f1 puts true first. The order
		// is: control groups first, in ascending group number. Then groups with any of my units,
		// then allied, then enemy. Then non-control groups by ControlGroupNumber descending, then
		// summary icon type descending, then the three mobile-military flags.
		CurrentPlanetShipTypes.Sort(
			delegate (ShipTypeSummary f1, ShipTypeSummary f2) {
				int ReturnValue;
				
				ReturnValue = f2.IsControlGroup.CompareTo(f1.IsControlGroup);
				if (ReturnValue == 0 && f2.IsControlGroup) {
					ReturnValue = f1.ControlGroupNumber.CompareTo(f2.ControlGroupNumber);
				}
				if (ReturnValue == 0) {
					ReturnValue = (f2.MaxTotalMy > 0).CompareTo(f1.MaxTotalMy > 0);
				}
				if (ReturnValue == 0) {
					ReturnValue = (f2.MaxTotalAllies > 0).CompareTo(f1.MaxTotalAllies > 0);
				}
				if (ReturnValue == 0) {
					ReturnValue = (f2.MaxTotalEnemy > 0).CompareTo(f1.MaxTotalEnemy > 0);
				}
				if (ReturnValue == 0 && !f2.IsControlGroup) {
					ReturnValue = f2.ControlGroupNumber.CompareTo(f1.ControlGroupNumber);
				}
				if (ReturnValue == 0) {
					ReturnValue = f2.LocalPlayerUnitData.Immutable.SummaryIconType.CompareTo(f1.LocalPlayerUnitData.Immutable.SummaryIconType);
				}
				if (ReturnValue == 0) {
					ReturnValue = f2.LocalPlayerUnitData.Immutable.IsOfficialMobileMilitary.CompareTo(f1.LocalPlayerUnitData.Immutable.IsOfficialMobileMilitary);
				}
				if (ReturnValue == 0) {
					ReturnValue = f2.LocalPlayerUnitData.Immutable.IsExtendedMobileMilitary.CompareTo(f1.LocalPlayerUnitData.Immutable.IsExtendedMobileMilitary);
				}
				if (ReturnValue == 0) {
					ReturnValue = f2.LocalPlayerUnitData.Immutable.IsUnofficialMobileMilitary.CompareTo(f1.LocalPlayerUnitData.Immutable.IsUnofficialMobileMilitary);
				}
				// This block is reached only when every earlier key ties. It puts starships first,
				// then turrets, missiles, heavy defenses or force fields, and then non-economic
				// types. After those come resource, constructor, command station, command post and
				// wormhole guard post, in that order.
				if (ReturnValue == 0) {
					ReturnValue = f2.LocalPlayerUnitData.Immutable.IsStarship.CompareTo(f1.LocalPlayerUnitData.Immutable.IsStarship);
					if (ReturnValue == 0) {
						ReturnValue = f2.LocalPlayerUnitData.Immutable.IsTurret.CompareTo(f1.LocalPlayerUnitData.Immutable.IsTurret);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Launched_Missile).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Launched_Missile);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Heavy_Defense || f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Force_Field).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Heavy_Defense || f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Force_Field);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType != ShipType.Resource && f2.LocalPlayerUnitData.Immutable.ShipType != ShipType.Constructor && f2.LocalPlayerUnitData.Immutable.ShipType != ShipType.Command_Post && f2.LocalPlayerUnitData.Immutable.ShipType != ShipType.WormholeGuardPost && f2.LocalPlayerUnitData.Immutable.ShipType != ShipType.Command_Station).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType != ShipType.Resource && f1.LocalPlayerUnitData.Immutable.ShipType != ShipType.Constructor && f1.LocalPlayerUnitData.Immutable.ShipType != ShipType.Command_Post && f1.LocalPlayerUnitData.Immutable.ShipType != ShipType.WormholeGuardPost && f1.LocalPlayerUnitData.Immutable.ShipType != ShipType.Command_Station);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Resource).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Resource);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Constructor).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Constructor);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Command_Station).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Command_Station);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.Command_Post).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.Command_Post);
					}
					if (ReturnValue == 0) {
						ReturnValue = (f2.LocalPlayerUnitData.Immutable.ShipType == ShipType.WormholeGuardPost).CompareTo(f1.LocalPlayerUnitData.Immutable.ShipType == ShipType.WormholeGuardPost);
					}
					if (ReturnValue == 0) {
						// The final tiebreak is the short name, compared f1 to f2 so that it sorts
						// ascending, unlike the descending keys above.
						ReturnValue = f1.LocalPlayerUnitData.Immutable.ShortName.CompareTo(f2.LocalPlayerUnitData.Immutable.ShortName);
					}
				}
				
				return ReturnValue;
			}
		);
	}
}
