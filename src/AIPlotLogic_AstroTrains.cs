/*
 * Runs the astro-train AI plot for the two AI players, numbers 8 and 9. Trains are kept in groups
 * of object IDs that are routed together. Once a minute each group whose live trains are all
 * parked at a station is sent to a random station of its owner. Cargo trains that change planet
 * add to a per-player delivery counter, and a counter above the intensity threshold triggers a
 * superfortress and threat-fleet spawn, then resets. Every twenty minutes a new group is bought if
 * the population is below the supported size. Groups and counters survive save/load through the
 * serialize/read pair and the post-load patchup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class AIPlotLogic_AstroTrains
{
	public static AIPlotLogic_AstroTrains Instance = new AIPlotLogic_AstroTrains();

	#region Local Vars

	/// <summary>
	/// Shared log buffer for one pass of logic; it is cleared at the start and end of each
	/// per-second call, and the spawn helpers write into it while that pass runs.
	/// </summary>
	private static readonly ZenmevelCharacterBuffer tempLogging_AstroTrainBuffer = new ZenmevelCharacterBuffer();

	//I know that this is ugly but I need to make this a list of lists, and I do not want to create a class for it
	private readonly List<List<int>> TrainIDGroups = new List<List<int>>();

	/// <summary>
	/// Cargo deliveries counted for player 8 since its last cargo-triggered spawn; reset to 0 only
	/// when Helper_DoCargoDeliverySpawnCheck returns true.
	/// </summary>
	private int FirstPlayerCargoTrainDeliveryCounter = 0;
	private int SecondPlayerCargoTrainDeliveryCounter = 0;
	private const int CurrentSerializationVersion = 1;

	#endregion

	#region constr/destr

	private AIPlotLogic_AstroTrains() { }

	#endregion

	#region public functions

	/// <summary>
	/// Empties the groups and zeroes both counters. ReadStateFromString appends to TrainIDGroups,
	/// so this clear must run before a load to avoid duplicate groups.
	/// </summary>
	public void PerformClearEntireGameLogic()
	{
		this.TrainIDGroups.Clear();
		this.FirstPlayerCargoTrainDeliveryCounter = 0;
		this.SecondPlayerCargoTrainDeliveryCounter = 0;
	}

	public void SerializeStateToStringBuilder(StringBuilder Builder)
	{
		// Comma-separated layout: version, group count, then each group's size followed by its
		// IDs, then the two counters. For example, groups [5,7] and [12] with counters 3 and 0
		// become "1,2,2,5,7,1,12,3,0".
		Builder.Append(CurrentSerializationVersion);
		Builder.Append(',').Append(this.TrainIDGroups.Count);
		for (int x = 0; x < this.TrainIDGroups.Count; x++)
		{
			Builder.Append(',').Append(this.TrainIDGroups[x].Count);
			for (int y = 0; y < this.TrainIDGroups[x].Count; y++)
			{
				Builder.Append(',').Append(this.TrainIDGroups[x][y]);
			}
		}
		Builder.Append(',').Append(this.FirstPlayerCargoTrainDeliveryCounter);
		Builder.Append(',').Append(this.SecondPlayerCargoTrainDeliveryCounter);
	}

	public void ReadStateFromString(string SerializedString)
	{
		string[] stringArray = SerializedString.Split(',');

		// Starts at 1 to skip the version field. Only one layout exists, so the version is not
		// checked.
		int Index = 1;

		// Fields are consumed in the exact order SerializeStateToStringBuilder writes them. A
		// short or malformed string throws from the array index or from Convert.
		int TrainIDGroupCount = Convert.ToInt32(stringArray[Index++]);
		for (int i = 0; i < TrainIDGroupCount; i++)
		{
			int ListCounter = Convert.ToInt32(stringArray[Index++]);
			List<int> ChildList = new List<int>();
			for (int j = 0; j < ListCounter; j++)
			{
				ChildList.Add(Convert.ToInt32(stringArray[Index++]));
			}
			this.TrainIDGroups.Add(ChildList);
		}

		this.FirstPlayerCargoTrainDeliveryCounter = Convert.ToInt32(stringArray[Index++]);
		this.SecondPlayerCargoTrainDeliveryCounter = Convert.ToInt32(stringArray[Index++]);
	}

	public void PerformPerGameSecondMainThreadLogic()
	{
		tempLogging_AstroTrainBuffer.Clear();
		int FirstPlayerIntensity = Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.AstroTrains];
		int SecondPlayerIntensity = Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.AstroTrains];
		// Both players' intensities are read again inside the helpers. A plot that is off for both
		// players does nothing, and a player at 0 intensity spawns nothing.
		if (FirstPlayerIntensity + SecondPlayerIntensity <= 0)
			return;

		//every 20 minutes - spawn new train group if needed
		//every minute - do path check and potential cargo/threat spawn steps

		int divBy20 = Game.Instance.GameSecond % 1200;
		// With 1200-second and 60-second periods, the population check runs at game seconds 57,
		// 1257, 2457 and so on, and routing runs at 53, 113, 173 and so on. The two offsets never
		// coincide, so a tick does one kind of check or neither.
		int divBy60 = Game.Instance.GameSecond % 60;

		bool DoPopulationIncreaseCheck = divBy20 == 57;
		bool DoRoutingCheck = divBy60 == 53;

		if (!DoPopulationIncreaseCheck && !DoRoutingCheck)
			return;

		// Player 9 passes true so that its new group number differs from player 8's when both read
		// the same group count in one tick.
		Helper_PerPlayerLogic(DoPopulationIncreaseCheck, DoRoutingCheck, Game.Instance.players[8], FirstPlayerIntensity, false);
		Helper_PerPlayerLogic(DoPopulationIncreaseCheck, DoRoutingCheck, Game.Instance.players[9], SecondPlayerIntensity, true);

		//actual routing logic
		if (DoRoutingCheck)
		{
			if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("*** Doing Routing Check " + Environment.NewLine);

			for (int i = 0; i < this.TrainIDGroups.Count; i++)
			{
				List<int> CurrentChildList = this.TrainIDGroups[i];

				if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("* Routing for group index ").Add(i).Add(" of original size ").Add(CurrentChildList.Count).Add(Environment.NewLine);

				// First pass over the group: decides whether any live train is still travelling,
				// nudges stragglers back to their local station, and records the owner from the
				// first live train.
				bool AnyTrainAwayFromStation = false;
				Player Owner = null;
				for (int q = 0; q < CurrentChildList.Count; q++)
				{
					// Destroyed trains stay in the list and resolve to null here, so they are
					// skipped instead of removed.
					ForegroundObject CurrentTrain = Game.Instance.TryGetFgObject(CurrentChildList[q]);
					if (CurrentTrain == null)
						continue;

					if (Owner == null)
						Owner = CurrentTrain.UnitData.Player;

					if (CurrentTrain.GetHasCommandOfType(UnitCommandType.Wormhole))
					{
						AnyTrainAwayFromStation = true;
					}

					if (CurrentTrain.CurrentPlanet == null)
					{
						AnyTrainAwayFromStation = true;
					}

					ForegroundObject StationOnPlanet = Helper_GetStationOnPlanet(CurrentTrain);
					//there may be no station here (no planet, or a destruction order in the queue), so we don't want this to crash
					if (StationOnPlanet == null)
						continue;

					// A train more than 10000 units from its planet's station counts as away. It
					// is re-ordered only when it has no destination or its destination is more
					// than 9000 from the station. This avoids re-issuing a move that is already
					// heading there.
					if (Mat.VeryBasicWrongRange(CurrentTrain.LocationCenter, StationOnPlanet.LocationCenter) > 10000)
					{
						AnyTrainAwayFromStation = true;
						if (Mat.IsPointEmpty(CurrentTrain.DestinationPoint) || Mat.VeryBasicWrongRange(CurrentTrain.DestinationPoint, StationOnPlanet.LocationCenter) > 9000)
						{
							CurrentTrain.SetDestination(StationOnPlanet.LocationCenter, false, true);
						}
						continue;
					}
				}

				// One unsettled train holds back the whole group, so the group leaves together on
				// a later minute.
				if (AnyTrainAwayFromStation)
				{
					if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("group still has train enroute to station, so not doing further routing for it now " + Environment.NewLine);
					continue;
				}

				//at this point all of the astro trains are at a station with no wormhole, so we want to move all of them at once
				if (Owner == null)
					continue;

				// Reached only when no live train is away. A group whose trains all died has no
				// owner and was skipped just above.
				if (Owner.AstroTrainStations.Count <= 0)
				{
					//if they have no remaining stations, don't do anything
					if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("group ready for routing, but owner has no remaining stations, so no routing" + Environment.NewLine);
					continue;
				}

				// Every train in the group gets the same destination station, chosen from all the
				// owner's stations, which can include the station they are at.
				ForegroundObject RandomlyChosenStation = Owner.AstroTrainStations[Game.Instance.GameRandomSim.Next(0, Owner.AstroTrainStations.Count)];
				if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("group ready for routing, randomly chose ").Add(RandomlyChosenStation.CurrentPlanet.Name).Add(" station as destination ").Add(Environment.NewLine);

				int DeliveryCounter = 0;

				for (int q = 0; q < CurrentChildList.Count; q++)
				{
					ForegroundObject CurrentTrain = Game.Instance.TryGetFgObject(CurrentChildList[q]);
					if (CurrentTrain == null)
						continue;

					// Only the host issues the wormhole-path command. The delivery counting below
					// runs everywhere so the counters stay in step.
					if (Game.Instance.IsGameHostNonSim)
					{
						GameCommand Command = GameCommand.Create(GameCommandType.SetWormholePath, false);
						Command.Fill(CurrentTrain.FGObjectNumber, "A" + RandomlyChosenStation.CurrentPlanet.PlanetNumber, 0, 0, 0, 0);
						Game.Instance.RequestGameCommand(Command);
					}

					// A cargo train counts one delivery only if it is on a planet and the chosen
					// station is on a different planet. Staying put delivers nothing.
					if (CurrentTrain.UnitData.Immutable.Type == ForegroundObjectType.AstroTrain_Cargo && CurrentTrain.CurrentPlanet != null
						&& RandomlyChosenStation.CurrentPlanet != null && CurrentTrain.CurrentPlanet.PlanetNumber != RandomlyChosenStation.CurrentPlanet.PlanetNumber)
					{
						DeliveryCounter++;
						if (CurrentTrain.UnitData.PlayerNumber == 8) this.FirstPlayerCargoTrainDeliveryCounter++;
						else if (CurrentTrain.UnitData.PlayerNumber == 9) this.SecondPlayerCargoTrainDeliveryCounter++;
					}
				}

				if (DeliveryCounter > 0 && Game.Instance.GameSettings.EnableAdvancedLogging)
				{
					tempLogging_AstroTrainBuffer.Add("Before leaving dropped off ").Add(DeliveryCounter).Add(" cargo deliveries, bringing owner's counter up to ");
					int Intensity;
					int Counter;
					if (Owner.Number == 8)
					{
						Intensity = Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.AstroTrains];
						Counter = this.FirstPlayerCargoTrainDeliveryCounter;
					}
					else
					{
						Intensity = Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.AstroTrains];
						Counter = this.SecondPlayerCargoTrainDeliveryCounter;
					}
					int ActiveThreshold = Helper_GetCargoThresholdForIntensity(Intensity);

					// Example: intensity 5 gives a threshold of 360, so a counter of 90 logs "25".
					tempLogging_AstroTrainBuffer.Add(Counter).Add(".  Threshold is ").Add(ActiveThreshold).Add(" so percent is ").Add((Counter * 100f / ActiveThreshold).ToString("0.##")).Add(Environment.NewLine);
				}
			}

			//cargo check per player
			if (Helper_DoCargoDeliverySpawnCheck(8, FirstPlayerIntensity, this.FirstPlayerCargoTrainDeliveryCounter))
				this.FirstPlayerCargoTrainDeliveryCounter = 0;
			// The counter resets only when the check reports that the threshold was exceeded, even
			// if no planet was found to spawn on.
			if (Helper_DoCargoDeliverySpawnCheck(9, SecondPlayerIntensity, this.SecondPlayerCargoTrainDeliveryCounter))
				this.SecondPlayerCargoTrainDeliveryCounter = 0;
		}

		if (Game.Instance.GameSettings.EnableAdvancedLogging) Configuration.WriteToInfoFile("LogicLog_AIPlot_AstroTrains.txt", "Doing Astro Train Logic; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine + tempLogging_AstroTrainBuffer.ToString());
		tempLogging_AstroTrainBuffer.Clear();
	}

	private static int Helper_GetCargoThresholdForIntensity(int intensity)
	{
		// Intensity 1 needs 520 deliveries, intensity 5 needs 360 and intensity 10 needs 160, so a
		// higher intensity triggers sooner. At intensity 14 the threshold is 0.
		return 40 * (14 - intensity);
	}

	/// <summary>
	/// Spawns a superfortress and a threat fleet for one player when its delivery counter exceeds
	/// the threshold. Returns whether the threshold was exceeded, which is the caller's signal to
	/// reset the counter.
	/// </summary>
	private static bool Helper_DoCargoDeliverySpawnCheck(int PlayerNumberToCheck, int IntensityToCheck, int CounterToCheck)
	{
		bool Returnable = false;

		if (IntensityToCheck > 0)
		{
			int desiredCargoThreshold = Helper_GetCargoThresholdForIntensity(IntensityToCheck);

			// The comparison is strict, so at intensity 5 a counter of 360 waits and 361 triggers.
			if (CounterToCheck > desiredCargoThreshold)
			{
				if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("** Doing Cargo-Delivery-generated spawn for player ").Add(PlayerNumberToCheck).Add(Environment.NewLine);
				Returnable = true;

				// Candidate planets must have a command station owned by this player and must not
				// already hold a superfortress.
				List<Planet> CandidatesForSuperfort = new List<Planet>();
				for (int i = 0; i < Game.Instance.planets.Count; i++)
				{
					Planet Candidate = Game.Instance.planets[i];
					if (Candidate.OrbitalCommandStation == null)
						continue;

					if (Candidate.OrbitalCommandStation.UnitData.PlayerNumber != PlayerNumberToCheck)
						continue;

					//only original capitals, core AI planets, or planets with core shields or advanced structures
					if (!(Candidate.WasOriginallyHomePlanet || Candidate.IsCoreAIPlanet
						|| Candidate.GetCountOfTypes(ForegroundObjectType.CoreShieldGeneratorGroupAPrime, ForegroundObjectType.CoreShieldGeneratorGroupBSecondary,
						ForegroundObjectType.CoreShieldGeneratorGroupCSecondary, ForegroundObjectType.CoreShieldGeneratorGroupDSecondary,
						ForegroundObjectType.CoreShieldGeneratorGroupESecondary, ForegroundObjectType.AdvancedResearchStation,
						ForegroundObjectType.AdvancedFactory, ForegroundObjectType.AdvancedStarshipConstructor) > 0))
						continue;

					//we don't want to stack superforts
					if (Candidate.GetCountOfType(ForegroundObjectType.AISuperFortress) > 0)
						continue;

					CandidatesForSuperfort.Add(Candidate);
				}
				// If no planet qualifies, no superfortress is spawned for this trigger and none is
				// saved for later.
				if (CandidatesForSuperfort.Count > 0)
				{
					Planet RandomlyChosenPlanet = CandidatesForSuperfort[Game.Instance.GameRandomSim.Next(0, CandidatesForSuperfort.Count)];

					if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("spawning superfort on ").Add(RandomlyChosenPlanet.Name).Add(Environment.NewLine);
					if (Game.Instance.IsGameHostNonSim)
					{
						GameCommand Command = GameCommand.Create(GameCommandType.AIBuyShip, false);
						Command.Fill(-1, (int)ForegroundObjectType.AISuperFortress, PlayerNumberToCheck, RandomlyChosenPlanet.PlanetNumber, RandomlyChosenPlanet.OrbitalCommandStation.LocationCenter.X, RandomlyChosenPlanet.OrbitalCommandStation.LocationCenter.Y, -33);
						Game.Instance.RequestGameCommand(Command);
					}
				}

				// The scan stops at the first owned original home planet and uses it. Otherwise a
				// random owned planet from the scan is chosen. A player with no owned command
				// stations gets no fleet.
				Planet CapitalToLiveAt = null;
				List<Planet> CandidatesForThreatFleet = new List<Planet>();
				for (int i = 0; i < Game.Instance.planets.Count; i++)
				{
					Planet Candidate = Game.Instance.planets[i];
					if (Candidate.OrbitalCommandStation == null)
						continue;

					if (Candidate.OrbitalCommandStation.UnitData.PlayerNumber != PlayerNumberToCheck)
						continue;

					if (Candidate.WasOriginallyHomePlanet)
					{
						CapitalToLiveAt = Candidate;
						break;
					}
					else
					{
						CandidatesForThreatFleet.Add(Candidate);
					}
				}
				if (CapitalToLiveAt != null || CandidatesForThreatFleet.Count > 0)
				{
					Planet PlanetToLiveAt = CapitalToLiveAt ?? CandidatesForThreatFleet[Game.Instance.GameRandomSim.Next(0, CandidatesForThreatFleet.Count)];

					List<ForegroundObjectType> TypesToSpawnForThreat = new List<ForegroundObjectType>();

					Player Player = Game.Instance.players[PlayerNumberToCheck];
					Buy GenericCategory = Player.AIBuyCategoriesBase[(int)BuyCategory.GenericDefensive];
					if (GenericCategory.SubTypes.Count > 0)
					{
						// The fleet size scales with intensity. For example, intensity 10 gives 10
						// generic defensive ships, 5 core starships if starships are on, 2 golems
						// if the expansion is on, and 1 hunter-killer. Intensity 7 gives 7, 3, 1
						// and 0.
						for (int i = 0; i < IntensityToCheck; i++)
						{
							// Generic ships are added only when the player's generic defensive buy
							// category has subtypes.
							TypesToSpawnForThreat.Add(GenericCategory.SubTypes[Game.Instance.GameRandomSim.Next(0, GenericCategory.SubTypes.Count)]);
						}
					}

					if (Game.Instance.Options.HasStarships)
					{
						for (int i = 0; i < IntensityToCheck >> 1; i++) TypesToSpawnForThreat.Add(ForegroundObjectType.CoreStarship);
					}

					if (Game.Instance.Options.EnabledExpansions[(int)Expansion.ZenithRemnant])
					{
						List<ForegroundObjectType> golemsToSpawn = new List<ForegroundObjectType>();
						golemsToSpawn.Add(ForegroundObjectType.ArmoredGolemAIAdvanced);
						golemsToSpawn.Add(ForegroundObjectType.ArtilleryGolemAIAdvanced);
						if (Game.Instance.Options.HasTractorBeams)
						{
							golemsToSpawn.Add(ForegroundObjectType.BlackWidowGolemAIAdvanced);
						}

						for (int i = 0; i < IntensityToCheck >> 2; i++) TypesToSpawnForThreat.Add(golemsToSpawn[Game.Instance.GameRandomSim.Next(0, golemsToSpawn.Count)]);
					}

					for (int i = 0; i < IntensityToCheck >> 3; i++) TypesToSpawnForThreat.Add(ForegroundObjectType.AIHunterKiller);

					if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("doing threatfleet spawn on ").Add(PlanetToLiveAt.Name).Add(":").Add(Environment.NewLine);

					for (int i = 0; i < TypesToSpawnForThreat.Count; i++)
					{

						if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add(TypesToSpawnForThreat[i].ToString()).Add(Environment.NewLine);
						if (Game.Instance.IsGameHostNonSim)
						{
							GameCommand Command = GameCommand.Create(GameCommandType.AIBuyShip, false);
							Command.Fill(-1, (int)TypesToSpawnForThreat[i], PlayerNumberToCheck, PlanetToLiveAt.PlanetNumber, PlanetToLiveAt.OrbitalCommandStation.LocationCenter.X, PlanetToLiveAt.OrbitalCommandStation.LocationCenter.Y, -570);
							Game.Instance.RequestGameCommand(Command);
						}
					}
				}
			}
		}

		return Returnable;
	}
	/// <summary>
	/// Returns the first station owned by the train's player that is on the same planet as the
	/// train, or null if there is none.
	/// </summary>
	private ForegroundObject Helper_GetStationOnPlanet(ForegroundObject Train)
	{
		for (int x = 0; x < Train.UnitData.Player.AstroTrainStations.Count; x++)
		{
			ForegroundObject Station = Train.UnitData.Player.AstroTrainStations[x];
			if (Station.CurrentPlanet != Train.CurrentPlanet)
				continue;
			return Station;
		}
		return null;
	}

	private void Helper_PerPlayerLogic(bool DoPopulationIncreaseCheck, bool DoRoutingCheck, Player PlayerToCheck, int PlayerToCheckIntensity, bool IncrementGroupNumberBy1)
	{
		// Runs only on the twenty-minute tick, and only when the player still has a station to
		// spawn at.
		if (DoPopulationIncreaseCheck && PlayerToCheck.AstroTrainStations.Count > 0)
		{
			int currentPopulation = PlayerToCheck.AstroTrains.Count;
			// Example: intensity 3 supports 30 trains, or 60 for a train master AI. With 25
			// trains, one new group of 3 (or 6) is bought, which can push the total past the cap.
			int supportedPopulation = PlayerToCheckIntensity * 10;
			if (PlayerToCheck.AITypeData.GetsTrainMasterLogic)
				supportedPopulation *= 2;

			if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("*** Doing Population Increase check for player ").Add(PlayerToCheck.Number).Add(Environment.NewLine)
					.Add("currentPopulation = ").Add(currentPopulation).Add(Environment.NewLine)
					.Add("supportedPopulation = intensity * 10 ( * 2 if train master AI ) = ").Add(supportedPopulation).Add(Environment.NewLine);

			if (currentPopulation < supportedPopulation)
			{
				ForegroundObject RandomStation = PlayerToCheck.AstroTrainStations[Game.Instance.GameRandomSim.Next(0, PlayerToCheck.AstroTrainStations.Count)];

				int trainsToSpawnAsGroup = PlayerToCheckIntensity;
				if (PlayerToCheck.AITypeData.GetsTrainMasterLogic)
					trainsToSpawnAsGroup *= 2;

				// For example, with 4 groups, player 8 uses 4 and player 9 uses 5. If only player
				// 9 spawns, HandleCreationOfTrainForGroup pads index 4 with an empty list.
				int newGroupNumber = this.TrainIDGroups.Count;
				if (IncrementGroupNumberBy1)
					newGroupNumber++;

				if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add("* spawning new group with ID # ").Add(newGroupNumber).Add(Environment.NewLine)
							.Add("trainsToSpawnAsGroup = intensity ( * 2 if train master AI ) = ").Add(trainsToSpawnAsGroup).Add(Environment.NewLine);

				for (int i = 0; i < trainsToSpawnAsGroup; i++)
				{
					//it's entirely possible that the below types don't exist in the submitted buy list so we implement some safety here
					ForegroundObjectType BuildType;
					// Next(0,100) yields 0 to 99, so values 0 through 30 give about a 31% chance
					// of a cargo train. This applies only at intensity 5 and above, so lower
					// intensities never make cargo trains here.
					if (PlayerToCheckIntensity >= 5 && Game.Instance.GameRandomSim.Next(0, 100) <= 30)
						BuildType = ForegroundObjectType.AstroTrain_Cargo;
					else
					{
						BuyCategory AstroTrainBuyCategory = BuyCategory.AstroTrainsI;

						// Intensity picks the tier of buy category. Values above 10 fall to the
						// default and use tier X.
						switch (PlayerToCheckIntensity)
						{
							case 1: AstroTrainBuyCategory = BuyCategory.AstroTrainsI; break;
							case 2: AstroTrainBuyCategory = BuyCategory.AstroTrainsII; break;
							case 3: AstroTrainBuyCategory = BuyCategory.AstroTrainsIII; break;
							case 4: AstroTrainBuyCategory = BuyCategory.AstroTrainsIV; break;
							case 5: AstroTrainBuyCategory = BuyCategory.AstroTrainsV; break;
							case 6: AstroTrainBuyCategory = BuyCategory.AstroTrainsVI; break;
							case 7: AstroTrainBuyCategory = BuyCategory.AstroTrainsVII; break;
							case 8: AstroTrainBuyCategory = BuyCategory.AstroTrainsVIII; break;
							case 9: AstroTrainBuyCategory = BuyCategory.AstroTrainsIX; break;
							case 10:
							default: AstroTrainBuyCategory = BuyCategory.AstroTrainsX; break;
						}
						Buy buyCat = PlayerToCheck.AIBuyCategoriesBase[(int)AstroTrainBuyCategory];
						// A tier with no subtypes yields None, and that slot is skipped, so the
						// group ends up smaller than planned.
						if (buyCat.SubTypes.Count > 0)
							BuildType = buyCat.SubTypes[Game.Instance.GameRandomSim.Next(0, buyCat.SubTypes.Count)];
						else
							BuildType = ForegroundObjectType.None;
					}
					if (Game.Instance.GameSettings.EnableAdvancedLogging) tempLogging_AstroTrainBuffer.Add(BuildType.ToString()).Add(Environment.NewLine);

					if (BuildType != ForegroundObjectType.None)
					{
						if (Game.Instance.IsGameHostNonSim)
						{
							GameCommand Command = GameCommand.Create(GameCommandType.AIBuyShip, false);
							// The trailing group number goes with the buy request.
							// HandleCreationOfTrainForGroup then files each created train under
							// that index.
							Command.Fill(-1, (int)BuildType, RandomStation.UnitData.PlayerNumber, RandomStation.CurrentPlanet.PlanetNumber, RandomStation.LocationCenter.X, RandomStation.LocationCenter.Y, -1, newGroupNumber);
							Game.Instance.RequestGameCommand(Command);
						}
					}
				}
			}
		}
	}
	#endregion

	#region AlertHandling

	/// <summary>
	/// Adds an early warning to the alert list for each AI player whose delivery counter has
	/// reached half its spawn threshold.
	/// </summary>
	public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
	{
		Helper_CheckForAlertsToAddForPlayer(AlertList, Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.AstroTrains], 8, this.FirstPlayerCargoTrainDeliveryCounter);
		Helper_CheckForAlertsToAddForPlayer(AlertList, Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.AstroTrains], 9, this.SecondPlayerCargoTrainDeliveryCounter);
	}

	private static void Helper_CheckForAlertsToAddForPlayer(List<IncomingWaveInfo> AlertList, int IntensityToCheck, int PlayerNumberToCheck, int CounterToCheck)
	{
		if (IntensityToCheck > 0)
		{
			// Halving the threshold makes the alert appear halfway to the spawn. The threshold is
			// always a multiple of 40, so half of it times 2 equals the full threshold.
			int desiredCargoThreshold = Helper_GetCargoThresholdForIntensity(IntensityToCheck) >> 1;
			bool ThisPlotWillBeDoingAnAttackSoon = CounterToCheck >= desiredCargoThreshold;

			if (ThisPlotWillBeDoingAnAttackSoon)
			{
				// The percent is measured against the full threshold. Example: intensity 4 gives a
				// threshold of 400 and a half of 200, so a counter of 250 shows 62. The zero guard
				// covers intensity 14.
				int Percent = desiredCargoThreshold == 0 ? 0 : CounterToCheck * 100 / (desiredCargoThreshold * 2);
				AlertList.Add(new IncomingWaveInfo(string.Format(Language.Current.GetValue(PlayerNumberToCheck == 8 ? "CargoTrainBuildup_FirstAIPlayer" : "CargoTrainBuildup_SecondAIPlayer"), Percent), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
			}
		}
	}
	#endregion

	#region Prewritten API

	public void HandleCreationOfTrainForGroup(ForegroundObject NewTrain, int GroupNumber)
	{
		// Pads the list with empty groups up to the requested index. For example, with 2 groups
		// and group number 4, lists are added at indices 2, 3 and 4.
		while (this.TrainIDGroups.Count <= GroupNumber)
			this.TrainIDGroups.Add(new List<int>());//making sure there's a List at the given group number index

		this.TrainIDGroups[GroupNumber].Add(NewTrain.FGObjectNumber);
	}

	/// <summary>
	/// After a load, gives every train of players 8 and 9 that is not in any group a group of its
	/// own, so it is still routed.
	/// </summary>
	public void DoPostLoadExistingGameDataPatchup()
	{
		this.Helper_DoPostLoadExistingGameDataPatchupForPlayer(Game.Instance.players[8]);
		this.Helper_DoPostLoadExistingGameDataPatchupForPlayer(Game.Instance.players[9]);
	}

	private void Helper_DoPostLoadExistingGameDataPatchupForPlayer(Player PlayerToCheck)
	{
		for (int i = 0; i < PlayerToCheck.AstroTrains.Count; i++)
		{
			ForegroundObject Train = PlayerToCheck.AstroTrains[i];
			// A linear search over all groups for each train. Trains already grouped are left
			// where they are.
			List<int> ExistingChildList = this.HelperFindGroupForTrainID(Train.FGObjectNumber);
			if (ExistingChildList != null)
				continue;//child list already has this ID - no need to add it!

			List<int> NewChildList = new List<int>();
			NewChildList.Add(Train.FGObjectNumber);
			this.TrainIDGroups.Add(NewChildList);
		}
	}

	private List<int> HelperFindGroupForTrainID(int TrainID)
	{
		for (int i = 0; i < this.TrainIDGroups.Count; i++)
		{
			List<int> ChildList = this.TrainIDGroups[i];
			if (!ChildList.Contains(TrainID))
				continue;
			return ChildList;
		}
		return null;
	}

	#endregion
}
