/*
 * Removes a ForegroundObject from the per-player tracking lists and unit counters, builds the
 * "give units" command from the local selection, and writes the player's state as a pipe-delimited
 * string of two-character-prefixed records. RemoveShip undoes, one list at a time, the
 * categorisation of a unit: which lists it leaves is chosen by its immutable unit data, its action
 * status and whether this player is AI. CreateStateString always emits records "00", "09", "12",
 * "13", "15"–"20", "26" and "28", adds the others only when their data is present, and routes
 * every record through the three AddStateString helpers. Those helpers share a starting length so
 * that only records after the first get a leading "|".
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

    public partial class Player
    { 
        #region Methods

        /// <summary>
        /// Returns at once for a Zombie; otherwise it may leave Repairers, and only a JustCreated
        /// object goes on to the other lists and counters below. An object can be removed from
        /// several lists in one call, because each check and switch below runs independently of the
        /// others.
        /// </summary>
        public void RemoveShip(ForegroundObject FGObject)
        {
            if (FGObject.ActionStatus == ActionStatus.Zombie)
                return;

            // Repairers use the same test as Engineers further down, but this removal runs before
            // the status gate at the next step, so it happens for every non-Zombie status.
            if (FGObject.UnitData.Immutable.EngineeringRange > 0 || FGObject.UnitData.Immutable.RepairsAllNearby)
                this.Repairers.Remove(FGObject);

            // Beyond this point the method proceeds only for an object whose status is
            // JustCreated; any other status returns with just the Repairers removal done.
            if ( FGObject.ActionStatus != ActionStatus.JustCreated )
                return;

            if (FGObject.UnitData.Immutable.IsStarship)
            {
                this.StarshipsAttacked.Remove(FGObject);
                this.StarshipsIdle.Remove(FGObject);
            }

            // Chosen by ShipType; the two switches below are keyed on LoadedNameType and then
            // Type, so one object can match a case in each.
            switch (FGObject.UnitData.Immutable.ShipType)
            {
                case ShipType.Colony_Ship:
                case ShipType.Transport:
                case ShipType.SpirecraftJumpship:
                    this.ColonyShips.Remove(FGObject);
                    break;
                case ShipType.Command_Station:
                case ShipType.Command_Station_Core:
                    this.CommandStations.Remove(FGObject);
                    break;
                case ShipType.BrokenGolem:
                    this.BrokenGolems.Remove(FGObject);
                    break;
                case ShipType.Astro_Train:
                    this.AstroTrains.Remove(FGObject);
                    break;
                case ShipType.FreeAgentMainShip:
                    this.Champions.Remove(FGObject);
                    break;
            }

            // The six fabricator kinds leave both SpaceDocks and Fabricators, while the needler
            // turret controller leaves only Fabricators.
            switch (FGObject.UnitData.Immutable.LoadedNameType)
            {
                case ForegroundObjectType.CoreArmorShipFabricator:
                case ForegroundObjectType.BeamStarshipFabricator:
                case ForegroundObjectType.DecoyDroneFabricator:
                case ForegroundObjectType.CoreArmorShipFabricatorFoldout:
                case ForegroundObjectType.BeamStarshipFabricatorFoldout:
                case ForegroundObjectType.DecoyDroneFabricatorFoldout:
                    SpaceDocks.Remove(FGObject);
                    Fabricators.Remove(FGObject);
                    break;
                case ForegroundObjectType.CoreNeedlerTurretController:
                    Fabricators.Remove(FGObject);
                    break;
            }

            // Home command stations are recognised by either of two immutable flags or by the
            // OrbitalCommandStationHome type.
            if (FGObject.UnitData.Immutable.IsAIHomeCommandStation || FGObject.UnitData.Immutable.IsMobileAIHomeCommand || FGObject.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
                this.CommandStationsHome.Remove(FGObject);
            
            // Several types leave two lists at once, such as the advanced research station
            // (AdvancedResearchStations and ScienceLabs) and the advanced factories and
            // constructors (their own list plus SpaceDocks).
            switch (FGObject.UnitData.Immutable.Type)
            {
                case ForegroundObjectType.OrbitalCommandStationHomeCore: this.CommandStationCores.Remove(FGObject); break;
               case ForegroundObjectType.OrbitalCommandStationHomeCoreII: this.CommandStationCores.Remove(FGObject); break;
               case ForegroundObjectType.OrbitalCommandStationHomeCoreIII: this.CommandStationCores.Remove(FGObject); break;
               case ForegroundObjectType.DataCenter: DataCenters.Remove(FGObject); break;
                case ForegroundObjectType.CaptiveHumanSettlement: CaptiveSettlements.Remove(FGObject); break;
                case ForegroundObjectType.AstroTrainStation: AstroTrainStations.Remove(FGObject); break;
                case ForegroundObjectType.AstroTrainStationNoAIP: AstroTrainStations.Remove(FGObject); break;
                case ForegroundObjectType.AdvancedResearchStation: AdvancedResearchStations.Remove(FGObject); ScienceLabs.Remove(FGObject); break;
                case ForegroundObjectType.AdvancedFactory: AdvancedFactories.Remove(FGObject); SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.AdvancedFactoryCore: AdvancedFactories.Remove(FGObject); SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.AdvancedStarshipConstructor: AdvancedStarshipConstructors.Remove(FGObject); SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.AdvancedStarshipConstructorFoldout: AdvancedStarshipConstructors.Remove(FGObject); SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.MobileBuilder: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.OrbitalCommandStationMobileBuilderFoldout: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.CleanupDrone: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.CleanupDroneNonCloaked: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.RemainsRebuilderNonCloaked: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.ScienceLab: ScienceLabs.Remove(FGObject); break;
                case ForegroundObjectType.ScienceLabII: ScienceLabs.Remove(FGObject); break;
                case ForegroundObjectType.MineLayer: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.SpireMiningShip: MobileBuilders.Remove(FGObject); break;
                case ForegroundObjectType.SpaceDock: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.MercenarySpaceDock: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.StarshipConstructor: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.MissileSilo: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.FallenSpire_RefugeeOutpost: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.FallenSpire_SpireShipyard: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.FallenSpire_RefugeeOutpostFoldout: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.FallenSpire_SpireShipyardFoldout: SpaceDocks.Remove(FGObject); break;
                case ForegroundObjectType.SpireArchive: ScienceLabs.Remove(FGObject); break;
                // Each intragalactic warp gate variant leaves IntragalacticWarpGates and also
                // ColonyShips.
                case ForegroundObjectType.IntragalacticWarpGateSpaceDock:
                case ForegroundObjectType.IntragalacticWarpGateMercenarySpaceDock:
                case ForegroundObjectType.IntragalacticWarpGateFabricator:
                case ForegroundObjectType.IntragalacticWarpGateStarshipConstructor:
                case ForegroundObjectType.IntragalacticWarpGateAdvancedFactory:
                case ForegroundObjectType.IntragalacticWarpGateMissileSilo:
                    this.IntragalacticWarpGates.Remove(FGObject);
                    this.ColonyShips.Remove(FGObject);
                    break;
                case ForegroundObjectType.ZenithReserveShipsI: this.ReserveCaches.Remove(FGObject); break;
                case ForegroundObjectType.ZenithReserveShipsII: this.ReserveCaches.Remove(FGObject); break;
                case ForegroundObjectType.ZenithReserveShipsIII: this.ReserveCaches.Remove(FGObject); break;
                case ForegroundObjectType.ZenithReserveShipsIV: this.ReserveCaches.Remove(FGObject); break;
                case ForegroundObjectType.ZenithReserveShipsV: this.ReserveCaches.Remove(FGObject); break;
                case ForegroundObjectType.DistributionNode: this.DistributionNodes.Remove(FGObject); break;
                case ForegroundObjectType.AISuperTerminal: this.AISuperTerminals.Remove(FGObject); break;
                case ForegroundObjectType.AICoProcessor: this.AICoProcessors.Remove(FGObject); break;
            }

            if (FGObject.UnitData.Immutable.IsScoutForListings) //probe
                this.Scouts.Remove(FGObject);

            // Scouts leave both Scouts and ScoutsAndMissiles; a Launched_Missile leaves only
            // ScoutsAndMissiles.
            if (FGObject.UnitData.Immutable.IsScoutForListings || FGObject.UnitData.Immutable.ShipType == ShipType.Launched_Missile) //probe or missiles
                this.ScoutsAndMissiles.Remove(FGObject);

            // The human-only lists are touched only when this player is not AI and the object is
            // not in MinorFaction status.
            if (this.Type != PlayerType.AI && FGObject.ActionStatus != ActionStatus.MinorFaction)
            {
                // Each producer list is matched by the unit's current production value, so a list
                // is skipped whenever that value is zero at removal time.
                if (FGObject.UnitData.FinalMetalProduction != 0)
                    this.HumanMetalProducers.Remove(FGObject);
                if (FGObject.UnitData.EffectiveKnowledgeProduction != 0)
                    this.HumanKnowledgeProducers.Remove(FGObject);
                if (FGObject.UnitData.EnergyProduction != 0)
                    this.HumanEnergyProducers.Remove(FGObject);
                if (FGObject.UnitData.Immutable.HackerType != HackerType.None)
                    this.HumanHackers.Remove(FGObject);

                if (FGObject.UnitData.Immutable.IsHeroShip)
                    this.HumanHeroShips.Remove(FGObject);

                switch (FGObject.UnitData.Immutable.Type)
                {
                    case ForegroundObjectType.ZenithPowerGenerator: case ForegroundObjectType.EnergyCollector: case ForegroundObjectType.MatterConverter:
                        this.HumanReactors.Remove(FGObject);
                        break;
                }

                // Both conditions are required: a build queue with an empty BuyCategories array is
                // not looked up in HumanBuildQueues.
                if (FGObject.UnitData.Immutable.HasBuildQueue && FGObject.UnitData.Immutable.BuyCategories.Length > 0)
                    this.HumanBuildQueues.Remove(FGObject);

                // Ten control-group slots are checked; a null ControlGroup skips them all, and a
                // slot whose flag is set has the object removed from the matching list only if
                // that list contains it.
                for (int i = 0; i < 10; i++)
                {
                    if (FGObject.ControlGroup != null && FGObject.ControlGroup[i])
                    {
                        List<ForegroundObject> list = this.HumanControlGroups[i];
                        if (list.Contains(FGObject))
                            list.Remove(FGObject);
                    }
                }
                    
                this.HumanAllShips.Remove(FGObject);
            }
            
            // SelfBuilders is keyed on the object's own IsSelfBuilding state rather than on its
            // immutable data.
            if (FGObject.IsSelfBuilding)
                this.SelfBuilders.Remove(FGObject);

            // Same test as the Repairers check above, but this one only runs for JustCreated
            // objects.
            if ( FGObject.UnitData.Immutable.EngineeringRange > 0 || FGObject.UnitData.Immutable.RepairsAllNearby )
                this.Engineers.Remove(FGObject);

            // An object flagged as swallowed is excluded from the per-type counts, so those two
            // arrays are decremented only when the flag is clear.
            if (!FGObject.HasFlag(ForegroundObjectFlags.IsCurrentlyNotCountingForUnitCountsDueToSwallowed))
            {
                // Both arrays are indexed by the enum's integer value, so each enum value needs
                // its own slot in the array.
                this.UnitTypeCounts[(int)FGObject.UnitData.Immutable.Type]--;
                this.ShipTypeCounts[(int)FGObject.UnitData.Immutable.ShipType]--;
            }

            // AllMyShipCount is decremented for every object that reached this point, whether or
            // not it was swallowed.
            this.AllMyShipCount--;
            // Only ship levels 1 to 5 have a Mark counter; any other level leaves all five
            // unchanged.
            switch ( FGObject.UnitData.Immutable.ShipLevel )
            {
                case 1:
                    this.MarkIShipCount--;
                    break;
                case 2:
                    this.MarkIIShipCount--;
                    break;
                case 3:
                    this.MarkIIIShipCount--;
                    break;
                case 4:
                    this.MarkIVShipCount--;
                    break;
                case 5:
                    this.MarkVShipCount--;
                    break;
            }
        }

        #region Gifting

        /// <summary>
        /// Gathers the units selected on the locally viewed planet and requests one GiveUnits
        /// command for all of them, or plays a buzz when none qualify.
        /// </summary>
        public void GiftingToCallback()
        {
            List<ForegroundObject> selecteds = new List<ForegroundObject>();

            List<ForegroundObject> list = Game.Instance.LocalCurrentPlanetNonSim.FgPlayerUnits;
            for ( int i = 0; i < list.Count; i++ )
            {
                ForegroundObject fgo = list[i];
                if (fgo.IsSelectedNonSim)
                {
                    // A unit is skipped when it belongs neither to the player this process shows
                    // the UI for nor to a NeutralObservers player.
                    if (fgo.UnitData.PlayerNumber != Game.Instance.GetLocalPlayerNumber(GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor) &&
                        fgo.UnitData.Player.Type != PlayerType.NeutralObservers)
                        continue;

                    if (fgo.Health <= 0) //don't give them if they're about to blow up
                        continue;

                    selecteds.Add(fgo);
                }
            }

            // An empty selection sends no command and only gives the interface buzz as feedback.
            if (selecteds.Count == 0)
            {
                Game.Instance.PlaySound("Buzz", SoundType.Interface);
            }
            else
            {
                // Builds a comma-separated list of object numbers; for three units numbered 12, 40
                // and 7 the string is "12,40,7" and count ends at 3.
                StringBuilder sb = new StringBuilder();
                int count = 0;
                foreach (ForegroundObject fgo in selecteds)
                {
                    if (count > 0)
                        sb.Append(",");
                    sb.Append(fgo.FGObjectNumber);
                    count++;
                }

                if (count > 0)
                {
                    GameCommand command = GameCommand.Create(GameCommandType.GiveUnits, false);
                    // The unit count is passed negated (-3 in the example above), together with
                    // the id list and this player's Number.
                    command.Fill(-count, sb.ToString(), Number, 0 );
                    Game.Instance.RequestGameCommand(command);
                }
            }
        }

        #endregion

        // "00" - core data
        // "01" - unlocked tech types
        // "02" - knowledge from planets
        // "03" - AI unit capturable population types
        // "04" - unlocked bonus ship types
        // "05" - unlocked core bonus types
        // "06" - just the AI data
        // "07" - handicap data
        // "08" - Human metal and knowledge
        // "09" - reinforcements data
        // "10" - Stats
        // "11" - human constructor and movement settings, home core data
        // "12" - clock-driven cadences and fleet counters
        // "13" - galaxy settings
        // "14" - per-planet settings
        // "15" - human player role
        // "16" - XP/Experience Level
        // "17" - Hide info on galaxy stats
        // "18" - slot is reserved in the lobby
        // "19" - Spent Module Unlock Points
        // "20" - Currently Selected Hero Unit Type
        // "21" - Last chosen Hero Unit Loadout types, colon delimited
        // "22" - Stored Shadow Capacitor
        // "23" - Control Group Settings
        // "24" - The Special Types Unlocked
        // "25" - Corrupted Ship Types 
        // "26" - AI Salvage, Last Time Salvage Was Zero, Last Salvage Wave Time
        // "28" - Save data for the salvage wave system
        // "29" - AI Mime Salvage Types 
        public void CreateStateString(StringBuilder Builder )
        {
            // Length of Builder before this call; the helpers compare against it, so the first
            // record written here gets no leading "|" even if Builder already holds earlier text.
            int startingBuilderLength = Builder.Length;

            // Record "00" always comes first and begins with the literal value 3, followed by
            // number, score, type, name, colour as an int and team, all colon-separated.
            AddStateStringValues(Builder, startingBuilderLength, "00", 3, Number, Score, (int)Type, Name, ColorMath.SerializeToInt(Color), Team);
            // The id lists for "01", "03", "04", "05", "24" and "25" are written only when
            // non-empty, as enum integers joined by ':'.
            if ( this.UnlockedTechTypes.Count > 0 )
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.UnlockedTechTypes.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)this.UnlockedTechTypes[i]);
                }
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "01", sb);
            }
            // Only planets with positive knowledge are written, as index,value pairs; for [0, 500,
            // 0, 20] this gives "021,500:3,20", and all-zero knowledge emits no "02" record.
            if ( this.KnowledgeFromPlanets.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.KnowledgeFromPlanets.Length; i++)
                {
                    if (this.KnowledgeFromPlanets[i] <= 0)
                        continue;
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append(i).Append(',').Append(this.KnowledgeFromPlanets[i]);
                }
                if (sb.Length > 0)
                    AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "02", sb);
            }
            if ( this.AIUnitCapturablePopulation.Count > 0 )
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.AIUnitCapturablePopulation.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)this.AIUnitCapturablePopulation[i]);
                }
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "03", sb);
            }
            if ( this.UnlockedBonusShipTypes.Count > 0 )
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.UnlockedBonusShipTypes.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)this.UnlockedBonusShipTypes[i]);
                }
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "04", sb);
            }
            if ( this.UnlockedCoreBonusTypes.Count > 0 )
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.UnlockedCoreBonusTypes.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)this.UnlockedCoreBonusTypes[i]);
                }
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "05", sb);
            }

            // Only an AI player gets "06"; its AI types are joined by commas inside the
            // colon-separated record, so difficulty raw 7 with types 4 and 9 becomes "067:4,9:0".
            if ( this.Type == PlayerType.AI )
            {
                string types = "";
                for (int i = 0; i < this.AITypeData.AITypes.Count; i++)
                {
                    if (i != 0)
                        types += ",";
                    types += (int)this.AITypeData.AITypes[i];
                }
                AddStateStringValues(Builder, startingBuilderLength, "06", AIDifficulty.RawValue, types, 0);
            }

            //Handicap
            if ( this.HandicapInteger != 0 )
                AddStateStringValue(Builder, startingBuilderLength, "07", HandicapInteger );

            //Human Bonus Metal and Knowledge
            if ( this.Type != PlayerType.AI )
                AddStateStringValues(Builder, startingBuilderLength, "08", StoredMetal.RawValue, StoredKnowledge, 0);

            //Reinforcements
            AddStateStringValues(Builder, startingBuilderLength, "09", 0, ReinforcementCounter, this.AIProgressionLevelTotal, this.NegativeAIProgressionOffset, extraAIPFloor);
            
            // Galaxy Settings = 11
            if (this.Type != PlayerType.AI)
                AddStateStringValues(Builder, startingBuilderLength, "11", GalaxySettings.PauseAllConstructors, GalaxySettings.IsShipMovementGrouped, LastHomeCoreLevel, LastHomeCoreCreatedSecond);
            
            // Clock-driven repeatable cadences ("mining" golem, "rebel" colony) = 12
            // The Enclaves add MarauderCounter and ResistanceFighterCounter to their existing usage, which dictates how many fleets have been sent thus far
            AddStateStringValues(Builder, startingBuilderLength, "12", this.LastCrossPlanetGameSecond_FirstAIPlayerOnly, this.ResistanceFighterCounter, this.MarauderCounter, LastMiningGolemGameSecond, LastRebelColonyGameSecond, LastAutoAIProgressIncrementGameSecond, LastAIScrapWaveGameSecond, this.PreservationWardenCounter, this.RoamingEnclaveCounter, this.ChampionCounter, this.NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly);

            // Galaxy Settings = 13
            AddStateStringValue(Builder, startingBuilderLength, "13", GalaxySettings.SerializeToString());

            // Settings For Planets
            if (PerPlanetSettings.Count > 0)
            {
                // Each planet entry is key, ':', then its settings serialized in place, with
                // entries separated by ';'.
                var sb = new StringBuilder();
                bool first = true;
                foreach ( var pair in PerPlanetSettings )
                {
                    if ( first )
                        first = false;
                    else
                        sb.Append(';');

                    sb.Append(pair.Key).Append(':');
                    pair.Value.SerializeToStringBuilder(sb);
                }

                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "14", sb);
            }

            // Human Player Role
            AddStateStringValue(Builder, startingBuilderLength, "15", (int)HumanPlayerRole);

            //Back to 16
            AddStateStringValues(Builder, startingBuilderLength, "16", ExperiencePoints, ExperienceLevel);

            // "17" and "18" write their flags through Configuration.WriteBool, and "19" and "20"
            // are always written.
            AddStateStringValues(Builder, startingBuilderLength, "17", Configuration.WriteBool(HideAITypeOnGalaxyStats), Configuration.WriteBool(HideAIDifficultyOnGalaxyStats), Configuration.WriteBool(HideHandicapOnGalaxyStats) );
            AddStateStringValue(Builder, startingBuilderLength, "18", Configuration.WriteBool(SlotIsReservedInLobby) );
            AddStateStringValue(Builder, startingBuilderLength, "19", SpentModuleUnlockPoints );
            AddStateStringValue(Builder, startingBuilderLength, "20", (int)CurrentlySelectedHeroUnitType );
            {
                // The hero loadout is colon-joined into a character buffer, and "21" is omitted
                // when the loadout is empty.
                ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                for ( int i = 0; i < LastChosenHeroUnitModuleLoadout.Count; i++ )
                {
                    if ( buffer.GetLength() > 0 )
                        buffer.Add(':');
                    buffer.Add((int)LastChosenHeroUnitModuleLoadout[i]);
                }
                if ( buffer.GetLength() > 0 )
                    AddStateStringValue(Builder, startingBuilderLength, "21", buffer.ToString() ); //doing ToString here because we don't have an overload to skip straight over to the builder
            }

            // The shadow capacitor record is written only for a positive stored value.
            if (StoredShadowCapacitor > 0)
                AddStateStringValue(Builder, startingBuilderLength, "22", StoredShadowCapacitor );

            // Control Group Settings
            {
                // Every control group's settings are written in array order and separated by ';';
                // the record is skipped only when nothing at all was serialized.
                StringBuilder sb = new StringBuilder();
                bool first = true;
                for (int i = 0; i < PerControlGroupSettings.Length; i++)
                {
                    if (first)
                        first = false;
                    else
                        sb.Append(';');

                    this.PerControlGroupSettings[i].SerializeToStringBuilder(sb);
                }

                if (sb.Length > 0)
                    AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "23", sb);
            }

            if (UnlockedSpecialTypes.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < UnlockedSpecialTypes.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)UnlockedSpecialTypes[i]);
                }
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "24", sb);
            }
            if (CorruptedBonusShipTypes.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.CorruptedBonusShipTypes.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)this.CorruptedBonusShipTypes[i]);
                }
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "25", sb);
            }
            // "26" and "28" are always written; there is no "27" record, and the fixed-point
            // fields in "28" are stored by their RawValue.
            AddStateStringValues(Builder, startingBuilderLength, "26", this.AISalvage, this.GameSecondOfLastTimeAISalvageIncreasedFromZero, this.GameSecondOfLastSalvageWave);
            AddStateStringValues(Builder, startingBuilderLength, "28", this.SurplusWaveStrengthDonatedFromReinforcements.RawValue, this.AccumulatedStrengthForNextWave.RawValue, this.NumberOfEntryPointsDetectedAfterAnnouncingLastWave, this.WaitingBasedMultiplierForNextNormalWave.RawValue, this.CannotBuildWarheadFlaggedThingsUntil, this.SurplusCPAStrengthDonatedFromReinforcements.RawValue, this.TotalNormalWavesSentThusFar);
            // Mimic salvage is written only when AITypeData exists and sends mimic reprisals, as
            // typeInt,count pairs for positive counts only.
            if ( this.AITypeData != null && this.AITypeData.SendsMimicReprisals )
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.MimeSalvagedTypes.GetPairCount(); i++)
                {
                    ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = this.MimeSalvagedTypes.GetPairByIndex(i);
                    if (pair.Value <= 0)
                        continue;
                    if (sb.Length > 0)
                        sb.Append(':');
                    sb.Append((int)pair.Key).Append(",").Append(pair.Value);
                }
                if (sb.Length > 0)
                    AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "29", sb);
            }
            // Stats are written last even though their prefix is "10", so record order in the
            // string does not follow prefix order.
            if (this.Stats != null)
                AddStateStringValueByStringBuilder(Builder, startingBuilderLength, "10", Stats.GetCommaString());
        }
        /// <summary>
        /// Appends a record whose value is already built; the separator is added before the prefix
        /// is checked, so a prefix that is not two characters long throws after a trailing "|" may
        /// already be in Builder.
        /// </summary>
        void AddStateStringValueByStringBuilder(StringBuilder Builder, int StartingBuilderLength, string Prefix, StringBuilder Value)
        {
            if (StartingBuilderLength < Builder.Length)
                Builder.Append("|");
            if (Prefix.Length != 2)
                throw new Exception("Invalid prefix '" + Prefix + "'!");

            Builder.Append(Prefix);
            Builder.Append(Value);
        }
        /// <summary>
        /// Writes a single value with ToString, so a null Value throws NullReferenceException.
        /// </summary>
        void AddStateStringValue(StringBuilder Builder, int StartingBuilderLength, string Prefix, object Value)
        {
            if (StartingBuilderLength < Builder.Length)
                Builder.Append("|");
            if (Prefix.Length != 2)
                throw new Exception("Invalid prefix '" + Prefix + "'!");

            Builder.Append(Prefix);
            Builder.Append(Value.ToString());
        }
        /// <summary>
        /// Writes the values colon-separated after the prefix; for prefix "16" with 250 and 3 the
        /// record is "16250:3".
        /// </summary>
        void AddStateStringValues(StringBuilder Builder, int StartingBuilderLength, string Prefix, params object[] Values)
        {
            if (StartingBuilderLength < Builder.Length )
                Builder.Append("|");
            if (Prefix.Length != 2)
                throw new Exception("Invalid prefix '" + Prefix + "'!");

            Builder.Append(Prefix);
            // The separator goes before every value except the first, so there is no trailing ':'
            // and a single value is written bare.
            bool first = true;
            foreach (var separateValue in Values)
            {
                if (first)
                    first = false;
                else
                    Builder.Append(":");
                // Each element is converted with ToString, so any null element throws partway
                // through, after part of the record is already in Builder.
                Builder.Append(separateValue.ToString());
            }
        }

        #endregion

    }
