/*
 * Feeds buyable unit subtypes into this class through AddSubType, with one helper per ship family.
 * Each module helper asks ForegroundUnitTypeImmutable for level-1 and level-2 hardpoint lists,
 * filtered by ship mark and, for heroes and fortresses, by four faction flags. It then passes
 * every entry on in list order, level 1 first. Hero abilities are picked straight from the flags
 * rather than from a lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public partial class Buy
	{
		/// <summary>
		/// The flags are passed through unchanged, so which factions' modules appear is decided
		/// entirely by the two lookup methods.
		/// </summary>
		private void Helper_AddHeroModules(int ShipMark, Boolean IncludeHumanStuff, Boolean IncludeZenithStuff, Boolean IncludeNeinzulStuff, Boolean IncludeSpireStuff)
		{
			List<ForegroundObjectType> TempList1 =
				ForegroundUnitTypeImmutable.GetListOfLevel1HardpointModulesForHero(ShipMark, IncludeHumanStuff, IncludeZenithStuff, IncludeNeinzulStuff, IncludeSpireStuff);

			List<ForegroundObjectType> TempList2 =
				ForegroundUnitTypeImmutable.GetListOfLevel2HardpointModulesForHero(ShipMark, IncludeHumanStuff, IncludeZenithStuff, IncludeNeinzulStuff, IncludeSpireStuff);

			for (int i = 0; i < TempList1.Count; i++)
				AddSubType(TempList1[i]);

			for (int i = 0; i < TempList2.Count; i++)
				AddSubType(TempList2[i]);
		}

		private void Helper_AddHeroAbilities(int ShipMark, Boolean IncludeHumanStuff, Boolean IncludeZenithStuff, Boolean IncludeNeinzulStuff, Boolean IncludeSpireStuff)
		{
			// Each flag adds its own set. Human alone gives shield and attack booster, Spire alone
			// gives shield and tachyon emitter, and Neinzul alone gives repair field and decoy but
			// no shield. With every flag false nothing is added.
			if (IncludeHumanStuff || IncludeZenithStuff || IncludeSpireStuff)
				AddSubType(ForegroundObjectType.ProjectedShadowShield);

			if (IncludeHumanStuff)
				AddSubType(ForegroundObjectType.ProjectedShadowAttackBooster);

			if (IncludeZenithStuff || IncludeSpireStuff)
				AddSubType(ForegroundObjectType.ProjectedShadowTachyonPulseEmitter);

			if (IncludeNeinzulStuff)
				AddSubType(ForegroundObjectType.ProjectedShadowRepairField);

			if (IncludeNeinzulStuff)
				AddSubType(ForegroundObjectType.ProjectedShadowDecoy);
		}

		/// <summary>
		/// Unlike the hero and fortress helpers, this takes no faction flags, so only the mark
		/// filters the two lists.
		/// </summary>
		private void Helper_AddCorvetteModules(int ShipMark)
		{
			List<ForegroundObjectType> TempList1 =
				ForegroundUnitTypeImmutable.GetListOfLevel1HardpointModulesForCorvette(ShipMark);
			List<ForegroundObjectType> TempList2 =
				ForegroundUnitTypeImmutable.GetListOfLevel2HardpointModulesForCorvette(ShipMark);

			for (int i = 0; i < TempList1.Count; i++)
				AddSubType(TempList1[i]);

			for (int i = 0; i < TempList2.Count; i++)
				AddSubType(TempList2[i]);
		}

		private void Helper_AddFortressModules(int ShipMark, Boolean IncludeHumanStuff, Boolean IncludeZenithStuff, Boolean IncludeNeinzulStuff, Boolean IncludeSpireStuff)
		{
			List<ForegroundObjectType> TempList1 =
				ForegroundUnitTypeImmutable.GetListOfLevel1HardpointOptionsForFortress(ShipMark, IncludeHumanStuff, IncludeZenithStuff, IncludeNeinzulStuff, IncludeSpireStuff);

			List<ForegroundObjectType> TempList2 =
				ForegroundUnitTypeImmutable.GetListOfLevel2HardpointOptionsForFortress(ShipMark, IncludeHumanStuff, IncludeZenithStuff, IncludeNeinzulStuff, IncludeSpireStuff);

			for (int i = 0; i < TempList1.Count; i++)
				AddSubType(TempList1[i]);

			for (int i = 0; i < TempList2.Count; i++)
				AddSubType(TempList2[i]);
		}

		/// <summary>
		/// Neither mark nor faction filters apply here, and the whole list is added in one pass.
		/// </summary>
		private void Helper_AddProtectorStarshipModules()
		{
			List<ForegroundObjectType> TempList =
				ForegroundUnitTypeImmutable.GetListOfModulesForProtectorStarship();

			for (int i = 0; i < TempList.Count; i++)
				AddSubType(TempList[i]);
		}
	}
