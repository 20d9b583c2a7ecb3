/*
 * Rebuilds the objectives panel from scratch: it empties objectivesTextlineSet and, once the
 * tutorial gate is passed, gathers game state into many local lists and counters before writing
 * any line. Gathering runs in three passes: over each AI player's tracked structure lists, over
 * the core guard posts, and over every planet's ships. Each pass usually sorts a unit into a seen
 * or unseen list by how its planet has been scouted. The writing phase then opens nested sections
 * with BeginNewObjectivesSection and closes them with EndCurrentObjectivesSection, so the two
 * calls must stay paired.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public partial class InGameStatsWindow : AbstractZenmevelWindow {
/// <summary>
/// All the lists it fills are locals, so each call starts from empty collections and reads the game
/// state fresh; its only output is the rebuilt line set.
/// </summary>
private void RefreshObjectivesContent() {
		// Clearing comes first, so when the tutorial gate below holds, the panel is simply left
		// empty.
		objectivesTextlineSet.ClearItems();
		// Only a current tutorial whose InternalTutorialNumber is below 2 blocks the panel; with
		// no tutorial at all, or number 2 and up, the full build runs.
		if (Game.Instance.CurrentTutorial != null && (int)Game.Instance.CurrentTutorial.InternalTutorialNumber < 2) {
			//Don't show anything until the first *real* tutorial is available
		}
		else {
			// Filled in the planet pass from PlayerHomePlanet values 8 and 9. They stay null until
			// such a planet is known, intact and scouted (or fog is off), and that switches the
			// home-station lines from find to destroy.
			Planet homeWarrenPlanet = null;
			Planet capturedWarrenPlanet = null;
			// unknownPlanets counts known but never-scouted planets. unknownWormholes counts
			// wormholes on scouted planets whose far end is not yet known, and it is only counted
			// when ShowsNonScoutedWormholeLinks is off.
			int unknownPlanets = 0;
			int unknownWormholes = 0;
			// Assigned only after the planet pass, as both counters being zero; it then gates the
			// scout-for fallback lines.
			bool allPlanetsScouted = false;
			// Holds known, intact planets not controlled by player 8 or above whose knowledge for
			// the local player is below 3000. An unclaimed planet can sit in both this list and
			// unclaimedScoutedPlanets.
			List<Planet> planetsWeCouldGatherKnowledgeFor = new List<Planet>();
			List<Planet> unclaimedScoutedPlanets = new List<Planet>();
			// Set when any known, intact planet is controlled by player 8 or above. It only
			// matters for the take-more-territory line, when nothing is left to research or
			// colonize.
			bool haveFreePlanets = false;
			
			// totalARSAvailable counts every advanced research station across AI players, while
			// the list keeps only those on a known, scouted planet. Comparing the two decides
			// between a find line and capture lines.
			List<ForegroundObject> arsAvailableButNotCaptured = new List<ForegroundObject>();
			int totalARSAvailable = 0;

			List<ForegroundObject> designBackupsNotCaptured = new List<ForegroundObject>();
			List<ForegroundObject> spireArchives = new List<ForegroundObject>();
			// True as soon as the local player owns any advanced factory, which suppresses the
			// whole advanced-factory objective pair.
			bool alreadyHasAdvancedFactory = false;
			List<ForegroundObject> advFactoriesNotCaptured = new List<ForegroundObject>();
			// advFactoriesNotCaptured takes AI advanced factories on known, scouted planets and
			// unscoutedAdvFactories takes every other one, including those with no planet at all,
			// so together they hold all of them.
			List<ForegroundObject> unscoutedAdvFactories = new List<ForegroundObject>();
			bool alreadyHasAdvancedStarshipBuilder = false;
			List<ForegroundObject> advStarshipBuildersNotCaptured = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedAdvStarshipBuilders = new List<ForegroundObject>();
            List<ForegroundObject> fabricators = new List<ForegroundObject>();
            List<ForegroundObject> brokenGolems = new List<ForegroundObject>();
            List<ForegroundObject> reserveCaches = new List<ForegroundObject>();
            List<ForegroundObject> zenithPowerGenerators = new List<ForegroundObject>();
            List<ForegroundObject> distributionNodes = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedNomadBeaconBroken = new List<ForegroundObject>();
			List<ForegroundObject> nomadBeaconBroken = new List<ForegroundObject>();
			List<ForegroundObject> scoutedNomadBeaconBroken = new List<ForegroundObject>();
			List<ForegroundObject> scoutedNomadBeacon = new List<ForegroundObject>();
			List<ForegroundObject> scoutedExodianBladeBroken = new List<ForegroundObject>();
			List<ForegroundObject> scoutedExodianBlade = new List<ForegroundObject>();
            List<ForegroundObject> dataCenters = new List<ForegroundObject>();
            List<ForegroundObject> scoutedCoprocessors = new List<ForegroundObject>();
            // Counts every AI coprocessor, seen or not; it is compared with
            // scoutedCoprocessors.Count to tell a partly found set from a fully found one.
            int totalCoprocessors = 0;
            List<ForegroundObject> supercomputerServers = new List<ForegroundObject>();
            // Set when any AI data center, coprocessor or super terminal fails the scouting test;
            // only the points-of-vulnerability fallback reads it.
            bool haveSeenOtherAIDataCenters = false;
			List<ForegroundObject> superHybrids = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedSuperHybrids = new List<ForegroundObject>();
			List<ForegroundObject> dysonAntagonizers = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedDysonAntagonizers = new List<ForegroundObject>();
			List<ForegroundObject> dysonConverters = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedDysonConverters = new List<ForegroundObject>();
            List<ForegroundObject> defendedOrbitals = new List<ForegroundObject>();
            List<ForegroundObject> captiveSettlements = new List<ForegroundObject>();
			List<ForegroundObject> spireCivilianLeaders = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedSpireCivilianLeaders = new List<ForegroundObject>();
			List<ForegroundObject> aiDysonSpheres = new List<ForegroundObject>();
			List<ForegroundObject> ownedDysonSpheres = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedDysonSpheres = new List<ForegroundObject>();
			// The two survey lists are split on membership in SpecialLogic_FallenSpire's
			// SurveyableObjectsSurveyedThisGameSecond, not on scouting. Markers outside that set
			// go to surveyMarker and those inside it go to scoutedSurveyMarker.
			List<ForegroundObject> surveyMarker = new List<ForegroundObject>();
			List<ForegroundObject> scoutedSurveyMarker = new List<ForegroundObject>();
			List<ForegroundObject> shards = new List<ForegroundObject>();
			List<ForegroundObject> scoutedFirstShard = new List<ForegroundObject>();
			List<ForegroundObject> scoutedRefugeeMothership = new List<ForegroundObject>();
			List<ForegroundObject> scoutedCityShards = new List<ForegroundObject>();
			List<ForegroundObject> scoutedCoreShard = new List<ForegroundObject>();
			List<ForegroundObject> scoutedSpireColonyShip = new List<ForegroundObject>();
			List<ForegroundObject> scoutedSpireCity = new List<ForegroundObject>();
			List<ForegroundObject> scoutedBlockedSpireCity = new List<ForegroundObject>();
			List<ForegroundObject> completedSpireCity = new List<ForegroundObject>();
			List<ForegroundObject> scoutedCapitols = new List<ForegroundObject>();
			List<ForegroundObject> exogalacticTransceiver = new List<ForegroundObject>();
			List<ForegroundObject> scoutedExogalacticTransceiver = new List<ForegroundObject>();
			List<ForegroundObject> showdownDevices = new List<ForegroundObject>();
			List<ForegroundObject> unscoutedShowdownDevices = new List<ForegroundObject>();
            List<ForegroundObject> scoutedCores = new List<ForegroundObject>();
			// Each planet with a SubroutineFacility of PlayerNumber 8 or above lands in exactly
			// one of these three lists: spawner or attack if scouted, unknown otherwise.
			List<Planet> subroutineSpawnerWars = new List<Planet>();
			List<Planet> subroutineAttackWars = new List<Planet>();
			List<Planet> subroutineUnknownWars = new List<Planet>();
			// Offroad planets only ever reach these two lists; they skip every other check in the
			// planet pass.
			List<Planet> potentialOffroadNebulas = new List<Planet>();
			List<Planet> unsolvedOffroadNebulas = new List<Planet>();
			// The local player is the one this process draws UI for. Its fabricators, advanced
			// factories, knowledge, champion and win state shape the lines below.
			Player player = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
            alreadyHasAdvancedFactory = player.AdvancedFactories.Count > 0;

			// Each fabricator type the local player already owns is stored once; owning two
			// fabricators of one type adds that type a single time. AI fabricators of those types
			// are left out later, so only types the player lacks get a capture line.
			List<ForegroundObjectType> addedFabricatorTypes = new List<ForegroundObjectType>();
            foreach ( ForegroundObject fabricator in player.Fabricators ) //used to figure out which fabricators are already know
			{
                if ( !addedFabricatorTypes.Contains( fabricator.UnitData.Immutable.Type ) )
					addedFabricatorTypes.Add( fabricator.UnitData.Immutable.Type );
			}
			
			// Only players of PlayerType.AI are scanned, and every list filled here mixes units
			// from all such players.
			for ( int i = 0; i < Game.Instance.players.Length; i++ )
			{
				Player aiPlayer = Game.Instance.players[i];
				if ( aiPlayer.Type != PlayerType.AI )
					continue;
				
				// Each ARS is counted before the visibility test, so totalARSAvailable includes
				// ones on unknown planets or with no planet at all.
				for ( int j = 0; j < aiPlayer.AdvancedResearchStations.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.AdvancedResearchStations[j];
					totalARSAvailable++;

					// A unit with no CurrentPlanet falls back to its ColdStoragePlanet. The test
					// then passes when that planet exists, is KnownToHumans, and either fog is
					// FogOfWarType.None or LastScoutedGameSecond is above 0. The same lookup
					// recurs in every loop here and in the line-writing loops, where a null planet
					// means no line.
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						arsAvailableButNotCaptured.Add( fgObj );
				}
                for (int j = 0; j < aiPlayer.AdvancedFactories.Count; j++)
                {
                    ForegroundObject fgObj = aiPlayer.AdvancedFactories[j];

                    Planet containingPlanet;
                    if (fgObj.CurrentPlanet != null)
                        containingPlanet = fgObj.CurrentPlanet;
                    else
                        containingPlanet = fgObj.ColdStoragePlanet;

                    //It must have been seen, unless they're using short fog of war
                    if (containingPlanet != null && containingPlanet.KnownToHumans() && (Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0))
                        advFactoriesNotCaptured.Add(fgObj);
                    else
                        unscoutedAdvFactories.Add(fgObj);
                }
				// A visible fabricator is dropped when its type is in addedFabricatorTypes.
				// Invisible fabricators are ignored rather than kept in an unscouted list.
				for ( int j = 0; j < aiPlayer.Fabricators.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.Fabricators[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
                    {
                        if ( !addedFabricatorTypes.Contains(fgObj.UnitData.Immutable.Type) )
						    fabricators.Add( fgObj );
                    }
				}
				// Broken golems from the DestroyerOfWorlds expansion are skipped before their
				// planet is even looked up; the rest are kept only when visible.
				for ( int j = 0; j < aiPlayer.BrokenGolems.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.BrokenGolems[j];
					Planet containingPlanet;
					if (fgObj.UnitData.Immutable.AssociatedExpansion == Expansion.DestroyerOfWorlds)
						continue;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						brokenGolems.Add( fgObj );
				}
				// Reserve caches and distribution nodes use the plain visible-only filter and have
				// no unscouted counterpart.
				for ( int j = 0; j < aiPlayer.ReserveCaches.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.ReserveCaches[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						reserveCaches.Add( fgObj );
				}
				for ( int j = 0; j < aiPlayer.DistributionNodes.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.DistributionNodes[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						distributionNodes.Add( fgObj );
				}
				// Visible data centers become destroy targets; any that fail the test only raise
				// haveSeenOtherAIDataCenters.
				for ( int j = 0; j < aiPlayer.DataCenters.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.DataCenters[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						dataCenters.Add( fgObj );
					else
						haveSeenOtherAIDataCenters = true;
				}
				// Coprocessors follow the data-center pattern but are totalled first, so a later
				// check can tell some seen from all seen.
				for ( int j = 0; j < aiPlayer.AICoProcessors.Count; j++ )
				{
					totalCoprocessors++;

					ForegroundObject fgObj = aiPlayer.AICoProcessors[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
                        scoutedCoprocessors.Add(fgObj);
                    else
                        haveSeenOtherAIDataCenters = true;
				}
				// Super terminals feed the hack lines; an unseen one also sets
				// haveSeenOtherAIDataCenters.
				for ( int j = 0; j < aiPlayer.AISuperTerminals.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.AISuperTerminals[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						supercomputerServers.Add( fgObj );
					else
						haveSeenOtherAIDataCenters = true;
				}
				// Visible captive settlements are collected here and later only help decide
				// whether the economic-facilities section opens.
				for ( int j = 0; j < aiPlayer.CaptiveSettlements.Count; j++ )
				{
					ForegroundObject fgObj = aiPlayer.CaptiveSettlements[j];
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					
					//It must have been seen, unless they're using short fog of war
					if ( containingPlanet != null && containingPlanet.KnownToHumans() && ( Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0 ) )
						captiveSettlements.Add( fgObj );
				}
            }
            // Every core guard post goes into coreShieldGenerators whatever its scouting, and
            // posts are also sorted by type into five groups. Each group has a Seen sublist for
            // posts that passed the scouting test.
            List<ForegroundObject> coreShieldGenerators = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenA = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenB = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenC = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenD = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenE = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenASeen = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenBSeen = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenCSeen = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenDSeen = new List<ForegroundObject>();
            List<ForegroundObject> shieldGenESeen = new List<ForegroundObject>();
            // Reads Game.Instance.LastAIProtectingCoreAIGuardPostsSim without changing it.
            for (int i = 0; i < Game.Instance.LastAIProtectingCoreAIGuardPostsSim.Count; i++)
            {
                ForegroundObject fgObj = Game.Instance.LastAIProtectingCoreAIGuardPostsSim[i];
                Planet containingPlanet;
                if (fgObj.CurrentPlanet != null)
                    containingPlanet = fgObj.CurrentPlanet;
                else
                    containingPlanet = fgObj.ColdStoragePlanet;

                //It must have been seen, unless they're using short fog of war
                bool hasScouted = containingPlanet != null && containingPlanet.KnownToHumans() && (Game.Instance.Options.FowType == FogOfWarType.None || containingPlanet.LastScoutedGameSecond > 0);

                // Added before the type switch, so a post of a type outside the five cases still
                // counts toward coreShieldGenerators.Count and still blocks the home-station
                // destroy lines.
                coreShieldGenerators.Add( fgObj );
                if (hasScouted)
                    scoutedCores.Add(fgObj);
                // Group A matches the Prime type and B to E the Secondary types; hasScouted
                // decides whether the post also joins the matching Seen list.
                switch (fgObj.UnitData.Immutable.Type)
                {
                    case ForegroundObjectType.CoreShieldGeneratorGroupAPrime:
                        shieldGenA.Add( fgObj );
                        if (hasScouted)
                            shieldGenASeen.Add(fgObj);
                        break;
                    case ForegroundObjectType.CoreShieldGeneratorGroupBSecondary:
                        shieldGenB.Add( fgObj );
                        if (hasScouted)
                            shieldGenBSeen.Add(fgObj);
                        break;
                    case ForegroundObjectType.CoreShieldGeneratorGroupCSecondary:
                        shieldGenC.Add(fgObj);
                        if (hasScouted)
                            shieldGenCSeen.Add(fgObj);
                        break;
                    case ForegroundObjectType.CoreShieldGeneratorGroupDSecondary:
                        shieldGenD.Add( fgObj );
                        if (hasScouted)
                            shieldGenDSeen.Add(fgObj);
                        break;
                    case ForegroundObjectType.CoreShieldGeneratorGroupESecondary:
                        shieldGenE.Add( fgObj );
                        if (hasScouted)
                            shieldGenESeen.Add(fgObj);
                        break;
                }
            }
			// Walks every planet once. The filters up to the KnownToHumans test run on all
			// non-obstacle, non-offroad planets, while the steps after it need a known, intact
			// planet.
			foreach ( Planet planet in Game.Instance.planets )
			{
				// Obstacle planets contribute nothing at all.
				if ( planet.IsObstacle )
					continue;

				if ( planet.IsOffroad )
				{
					// A nebula whose scenario is still unselected is offered for exploring, and
					// one with a chosen scenario that has neither succeeded nor failed is listed
					// as unsolved. A finished one, or an offroad planet with no scenario, adds
					// nothing.
					OffroadScenario scenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet( planet );
					if ( scenario != null )
                    {
                        if ( scenario.TypeData.Type == OffroadScenarioType.ScenarioNotYetSelected )
							potentialOffroadNebulas.Add( planet );
                        else if ( !scenario.GetHasBeenCompletedSuccessfully() && !scenario.GetHasBeenCompletedUnsuccessfully() )
                            unsolvedOffroadNebulas.Add( planet );
                    }
					// This continue keeps offroad planets out of every unit filter, counter and
					// home-planet check below.
					continue;
				}

				// True when the planet has any LastScoutedGameSecond above 0 or fog is off; no
				// time window is involved.
				bool scoutedAt10Seconds = planet.LastScoutedGameSecond > 0 || Game.Instance.Options.FowType == FogOfWarType.None;
				// Requires a scout within the last few seconds. With GameSecond 200, a
				// LastScoutedGameSecond of 196 gives true and 195 gives false. Only the super
				// hybrid pair uses it.
				bool scoutedRecently = planet.LastScoutedGameSecond > Game.Instance.GameSecond - 5 || Game.Instance.Options.FowType == FogOfWarType.None;

				// The seven filters in this block only collect from planets that pass the scouting
				// test and have no unscouted counterpart, so a design backup on an unscouted
				// planet produces no line at all.
				if ( scoutedAt10Seconds )
                {
				    // Each delegate picks the ships of one type and one PlayerNumber range for the
				    // given list; this one keeps design backup servers with PlayerNumber 8 or
				    // above.
				    planet.AddMatchingShipsToList( designBackupsNotCaptured, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.AIDesignBackupServer )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber < 8 )
				    		return false;
				    	return true;
				    } );
				    planet.AddMatchingShipsToList( zenithPowerGenerators, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.ZenithPowerGenerator )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber < 8 )
				    		return false;
				    	return true;
				    } );
				    planet.AddMatchingShipsToList( spireArchives, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.SpireArchive )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber < 8 )
				    		return false;
				    	return true;
				    } );
				    // The nomad beacon and Exodian blade filters here take the opposite range,
				    // PlayerNumber below 8, and feed the repair and use lines.
				    planet.AddMatchingShipsToList( scoutedNomadBeaconBroken, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.NomadBeaconBroken )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber >= 8 )
				    		return false;
				    	return true;
				    } );
				    planet.AddMatchingShipsToList( scoutedNomadBeacon, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.NomadBeacon )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber >= 8 )
				    		return false;
				    	return true;
				    } );
				    planet.AddMatchingShipsToList( scoutedExodianBladeBroken, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.ExodianBladeBroken )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber >= 8 )
				    		return false;
				    	return true;
				    } );
				    planet.AddMatchingShipsToList( scoutedExodianBlade, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.ExodianBlade )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber >= 8 )
				    		return false;
				    	return true;
				    } );
                }
				// From here the ternary picks the destination by scouting state, so one filter
				// fills either the seen or the unseen half of a pair.
				planet.AddMatchingShipsToList( scoutedAt10Seconds ? advStarshipBuildersNotCaptured : unscoutedAdvStarshipBuilders, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.AdvancedStarshipConstructor )
						return false;
					if ( unit.UnitData.PlayerNumber < 8 )
						return false;
					return true;
				} );
				// Broken nomad beacons with PlayerNumber 8 or above are split by scouting,
				// separately from the below-8 ones gathered above; one beacon can only match one
				// range.
				planet.AddMatchingShipsToList( scoutedAt10Seconds ? nomadBeaconBroken : unscoutedNomadBeaconBroken, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.NomadBeaconBroken )
						return false;
					if ( unit.UnitData.PlayerNumber < 8 )
						return false;
					return true;
				} );
				
				// Any advanced starship constructor with PlayerNumber below 8 on a scanned planet
				// sets the flag, whether or not that planet is scouted.
				if ( planet.GetHasAnyShipsMatching( delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.AdvancedStarshipConstructor )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber >= 8 )
				    		return false;
				    	return true;
				    } ) )
				{
					alreadyHasAdvancedStarshipBuilder = true;
				}
				
				// Super hybrids use scoutedRecently, so one on a planet last scouted more than a
				// few seconds ago is listed as unscouted even if the planet was seen before.
				planet.AddMatchingShipsToList( scoutedRecently ? superHybrids : unscoutedSuperHybrids, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.SuperHybridInvestigator )
						return false;
					if ( unit.UnitData.PlayerNumber < 8 )
						return false;
					return true;
				} );
				planet.AddMatchingShipsToList( scoutedAt10Seconds ? dysonAntagonizers : unscoutedDysonAntagonizers, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.DysonAntagonizer )
						return false;
					if ( unit.UnitData.PlayerNumber < 8 )
						return false;
					return true;
				} );
				planet.AddMatchingShipsToList( scoutedAt10Seconds ? dysonConverters : unscoutedDysonConverters, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.DysonConverter )
						return false;
					if ( unit.UnitData.PlayerNumber < 8 )
						return false;
					return true;
				} );
				
				// Dire guardian lairs are only collected on planets flagged IsLikelyToReinforce,
				// with no scouting test.
				if ( planet.IsLikelyToReinforce )
				{
					planet.AddMatchingShipsToList( defendedOrbitals, delegate( ForegroundObject unit ) {
						if ( unit.UnitData.Immutable.Type != ForegroundObjectType.DireGuardianLair )
							return false;
						if ( unit.UnitData.PlayerNumber < 8 )
							return false;
						return true;
					} );
				}

				// Spire civilian leader outposts are only looked for when the planet's command
				// station has PlayerNumber 8 or above.
				if ( planet.OrbitalCommandStation != null && planet.OrbitalCommandStation.UnitData.PlayerNumber >= 8 )
                {
                    planet.AddMatchingShipsToList(scoutedAt10Seconds ? spireCivilianLeaders : unscoutedSpireCivilianLeaders, delegate(ForegroundObject unit)
                    {
                        if (unit.UnitData.Immutable.Type != ForegroundObjectType.SpireCivilianLeaderOutpost)
                            return false;
                        if (unit.UnitData.PlayerNumber < 8)
                            return false;
                        return true;
                    });
                }
				// Dyson sphere golems are sorted three ways by the command station, not by the
				// golem's own owner: unscouted planet, scouted with a station at 8 or above, or
				// scouted with a lower station. Planets without a command station add none.
				if ( planet.OrbitalCommandStation != null )
					planet.AddMatchingShipsToList( scoutedAt10Seconds ? ( planet.OrbitalCommandStation.UnitData.PlayerNumber >= 8 ? aiDysonSpheres : ownedDysonSpheres ) : unscoutedDysonSpheres, delegate( ForegroundObject unit ) {
						if ( unit.UnitData.Immutable.Type != ForegroundObjectType.DysonSphereGolem )
							return false;
						return true;
					} );
				
				planet.AddMatchingShipsToList( surveyMarker, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.ShipType != ShipType.SurveyMarker )
						return false;
					if ( SpecialLogic_FallenSpire.Instance.SurveyableObjectsSurveyedThisGameSecond.Contains( unit ) )
						return false;
					return true;
				} );
				// A survey marker lands in exactly one of the two survey lists, since both filters
				// test the same set with opposite results.
				planet.AddMatchingShipsToList( scoutedSurveyMarker, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.ShipType != ShipType.SurveyMarker )
						return false;
					if ( !SpecialLogic_FallenSpire.Instance.SurveyableObjectsSurveyedThisGameSecond.Contains( unit ) )
						return false;
					return true;
				} );
				// A planet without a command station, or whose station is not
				// OrbitalCommandStationHome, yields generic shard and refugee ships. The home
				// planet instead yields the specific Fallen Spire pieces in the else branch.
				if ( planet.OrbitalCommandStation == null || planet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome )
				{
					//Check only if it's not the home planet
					planet.AddMatchingShipsToList( shards, delegate( ForegroundObject unit ) {
						// Matches on ShipType rather than the exact unit type, so any Shard or
						// RefugeeShip counts.
						if ( unit.UnitData.Immutable.ShipType != ShipType.Shard && unit.UnitData.Immutable.ShipType != ShipType.RefugeeShip )
							return false;
						return true;
					} );
				}
				else
				{
					planet.AddMatchingShipsToList( scoutedFirstShard, delegate( ForegroundObject unit ) {
						if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_FirstShard )
							return false;
						return true;
					} );
					planet.AddMatchingShipsToList( scoutedRefugeeMothership, delegate( ForegroundObject unit ) {
						if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_RefugeeShip )
							return false;
						return true;
					} );
					// The five city shard types fall through to the shared return true, and every
					// other type returns false.
					planet.AddMatchingShipsToList( scoutedCityShards, delegate( ForegroundObject unit ) {
						switch ( unit.UnitData.Immutable.Type )
						{
							case ForegroundObjectType.FallenSpire_FirstCityShard:
						    case ForegroundObjectType.FallenSpire_SecondCityShard:
						    case ForegroundObjectType.FallenSpire_ThirdCityShard:
						    case ForegroundObjectType.FallenSpire_FourthCityShard:
						    case ForegroundObjectType.FallenSpire_FifthCityShard:
								break;
							default:
								return false;
						}
						return true;
					} );
					planet.AddMatchingShipsToList( scoutedCoreShard, delegate( ForegroundObject unit ) {
						if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_CoreShard )
							return false;
						return true;
					} );
				}
				
				// The remaining Fallen Spire filters run on every scanned planet, home or not, and
				// apply no scouting test.
				planet.AddMatchingShipsToList( scoutedSpireColonyShip, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireColonyShip )
						return false;
					return true;
				} );
				planet.AddMatchingShipsToList( scoutedSpireCity, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireCityHub )
						return false;
					// Both out flags come from GetCityGrowthBlockingFlags. This filter reads only
					// needsClearWarpGrid and the next one only needsHabCenter, so a hub can land
					// in both lists or in neither.
					bool needsHabCenter;
					bool needsClearWarpGrid;
					SpecialLogic_FallenSpire.Instance.GetCityGrowthBlockingFlags( unit, out needsHabCenter, out needsClearWarpGrid );
					if ( needsClearWarpGrid )
						return false;
					return true;
				} );
				planet.AddMatchingShipsToList( scoutedBlockedSpireCity, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireCityHub )
						return false;
					bool needsHabCenter;
					bool needsClearWarpGrid;
					SpecialLogic_FallenSpire.Instance.GetCityGrowthBlockingFlags( unit, out needsHabCenter, out needsClearWarpGrid );
					if ( !needsHabCenter )
						return false;
					return true;
				} );
				// Finished city hubs are only counted on planets at DevelopmentLevel 2 or higher;
				// the count is compared with five when the capitol line is written.
				if ( planet.DevelopmentLevel >= 2)
                {
				    planet.AddMatchingShipsToList( completedSpireCity, delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireCityHub )
				    		return false;
				    	if ( unit.IsSelfBuilding )
				    		return false;
				    	return true;
				    } );
                }
				// Capitols and transceivers that are still self-building are ignored, so they
				// appear only once built.
				planet.AddMatchingShipsToList( scoutedCapitols, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireGalacticCapitol )
						return false;
					if ( unit.IsSelfBuilding )
						return false;
					return true;
				} );
				planet.AddMatchingShipsToList( scoutedExogalacticTransceiver, delegate( ForegroundObject unit ) {
					if ( unit.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireExoGalacticTransceiver )
						return false;
					if ( unit.IsSelfBuilding )
						return false;
					return true;
				} );
                // Showdown devices count only when they sit on a planet whose command station has
                // PlayerNumber 8 or above.
                planet.AddMatchingShipsToList(scoutedAt10Seconds ? showdownDevices : unscoutedShowdownDevices, delegate(ForegroundObject unit)
                {
                    if (unit.UnitData.Immutable.Type != ForegroundObjectType.ShowdownDevice)
                        return false;
                    // These null checks reject a device with no current planet or a planet with no
                    // station before its owner is read.
                    if (unit.CurrentPlanet == null)
                        return false;
                    if (unit.CurrentPlanet.OrbitalCommandStation == null)
                        return false;
                    if (unit.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber < 8)
                        return false;
                    return true;
                });
				// A planet with any subroutine facility at PlayerNumber 8 or above is a subroutine
				// war. Scouted ones are split on whether an avatar spawner is also present.
				if ( planet.GetHasAnyShipsMatching( delegate( ForegroundObject unit ) {
				    	if ( unit.UnitData.Immutable.ShipType != ShipType.SubroutineFacility )
				    		return false;
				    	if ( unit.UnitData.PlayerNumber < 8 )
				    		return false;
				    	return true;
				    } ) )
				{
					if ( scoutedAt10Seconds )
					{
						if ( planet.GetHasAnyShipsMatching( delegate( ForegroundObject unit ) {
					    	if ( unit.UnitData.Immutable.Type != ForegroundObjectType.SubroutineAvatarSpawner )
					    		return false;
					    	if ( unit.UnitData.PlayerNumber < 8 )
					    		return false;
					    	return true;
					    } ) )
							subroutineSpawnerWars.Add( planet );
						else
							subroutineAttackWars.Add( planet );
					}
					else
					{
						subroutineUnknownWars.Add( planet );
					}
				}
				
				//Beyond this point is player-relative stuff where we need to know the planet to know what they know
				if ( !planet.KnownToHumans() )
					continue;
				
				// Destroyed planets are dropped only here, after the unit filters, so their units
				// were already collected above.
				if ( planet.IsDestroyed )
					continue;
				
				// ControllingPlayer below 0 marks an unclaimed planet. It is listed for colonizing
				// even if never scouted, because this test comes before the unscouted-planet
				// continue.
				if ( planet.ControllingPlayer < 0 )
					unclaimedScoutedPlanets.Add( planet );
				// The else pairs with the 8-or-above test, so unclaimed planets and planets held
				// by a lower player are checked against the 3000 knowledge threshold, indexed by
				// PlanetNumber.
				if ( planet.ControllingPlayer >= 8 )
					haveFreePlanets = true;
				else if ( player.KnowledgeFromPlanets[planet.PlanetNumber] < 3000 )
					planetsWeCouldGatherKnowledgeFor.Add( planet );
				
				// With fog on, a known but never-scouted planet adds to unknownPlanets and stops
				// here, so it cannot add wormhole counts or be picked as a home planet.
				if ( planet.LastScoutedGameSecond <= 0 && Game.Instance.Options.FowType != FogOfWarType.None )
				{
					unknownPlanets++;
					continue; //If we don't know what's here, we don't get to tell where to find it
				}
				
				// Only counted when unscouted wormhole links are hidden; otherwise
				// unknownWormholes stays 0 and never blocks allPlanetsScouted.
				if ( !Game.Instance.Options.ShowsNonScoutedWormholeLinks )
				{
					//If the player has set a preference to not see unknown wormholes, then toss off unknown wormholes beyond these from here
					for ( int l = 0; l < planet.FgWormholes.Count; l++ )
					{
						OtherObject obj = planet.FgWormholes[l];
						// A wormhole counts when its endpoint exists and is not KnownToHumans. Two
						// scouted planets that each link to the same unknown planet add 2.
						if ( obj.MobileData.WormholeData.WormholeEndpoint != null && !obj.MobileData.WormholeData.WormholeEndpoint.KnownToHumans() )
							unknownWormholes++;
					}
				}

				// If several planets carry the same PlayerHomePlanet value, the last one iterated
				// wins.
				if ( planet.PlayerHomePlanet == 8 )
				{
					homeWarrenPlanet = planet;
				}
				
				if ( planet.PlayerHomePlanet == 9 )
				{
					capturedWarrenPlanet = planet;
				}
			}
			
			// For example, 0 unknown planets and 2 unknown wormholes still leave this false, so
			// the scout-for fallbacks can show.
			allPlanetsScouted = unknownPlanets == 0 && unknownWormholes == 0;
			
			WorkingObjectiveFontType = FontType.MediumSmallerInfo;
			WorkingObjectiveColor = ColorMath.Yellow;
			
			// Hard Core Objectives
			BeginNewObjectivesSection("Objective_PrimaryObjectives");
			// In a defender campaign the primary section holds only the survive line, and even
			// that disappears once the game is over.
			if (Game.Instance.Options.Campaign.IsDefender)
			{
				if (!Game.Instance.IsGameOver)
					AddObjectiveLineWithStandardTooltip("Objective_Survive");
			}
			else
			{
				if (!Game.Instance.IsGameOver)
					AddObjectiveLineWithStandardTooltip("Objective_Survive");
				// The shield subsection only opens while at least one core guard post remains;
				// groups A to E are written in fixed order.
				if ( coreShieldGenerators.Count > 0 )
				{
					
					//In order of core shield generator build order, display proper core shield objective
					//This has to be done in a very explicit non-loop manner because things have to display in a very specific order
					
					BeginNewObjectivesSection("Objective_DestroyAICoreShieldNetwork");
					// Each call gets the full group list, its seen sublist, a destroy key and a
					// find key, and AddDestroyOrFindObjectivesIfApplicable chooses among them from
					// those lists.
					AddDestroyOrFindObjectivesIfApplicable(shieldGenA, shieldGenASeen, "Objective_DestroyCoreShieldGenerator_A", "Objective_FindCoreShieldGenerator_A");
					AddDestroyOrFindObjectivesIfApplicable(shieldGenB, shieldGenBSeen, "Objective_DestroyCoreShieldGenerator_B", "Objective_FindCoreShieldGenerator_B");
					AddDestroyOrFindObjectivesIfApplicable(shieldGenC, shieldGenCSeen, "Objective_DestroyCoreShieldGenerator_C", "Objective_FindCoreShieldGenerator_C");
					AddDestroyOrFindObjectivesIfApplicable(shieldGenD, shieldGenDSeen, "Objective_DestroyCoreShieldGenerator_D", "Objective_FindCoreShieldGenerator_D");
					AddDestroyOrFindObjectivesIfApplicable(shieldGenE, shieldGenESeen, "Objective_DestroyCoreShieldGenerator_E", "Objective_FindCoreShieldGenerator_E");
					EndCurrentObjectivesSection();
				}
				// Each AI home station gets one of three outcomes: a find line while its planet is
				// unknown, a destroy line with tooltip and click target when no core guard posts
				// remain, or a cannot-destroy-yet line while any remain.
				BeginNewObjectivesSection("Objective_DestroyAIHomeCommandStations");
				if (homeWarrenPlanet == null)
				{
					AddObjectiveLine("Objective_FindFirstAIHomeCommandStation");
					SetMouseoverLocaKeyOfLastAddedObjectiveTextLine("Objective_FindAIHomeCommandStation_Tooltip", "");
				}
				else if (homeWarrenPlanet.OrbitalCommandStation != null &&
						homeWarrenPlanet.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation)
				{
					if( coreShieldGenerators.Count == 0 )
					{
						AddObjectiveLine("Objective_DestroyFirstAIHomeCommandStation");
						SetMouseoverLocaKeyOfLastAddedObjectiveTextLine("Objective_DestroyAIHomeCommandStation_Tooltip", "");
						SetClickPlanetOfLastAddedObjectiveTextLine( homeWarrenPlanet.OrbitalCommandStation );
					}
					else
					{
						AddObjectiveLineWithStandardTooltip("Objective_CannotDestroyFirstAIHomeCommandStationUntilCoreShieldNetworkDisabled");
					}
				}
				
				// The second station mirrors the first using capturedWarrenPlanet. For either one,
				// a found planet whose station is null or not an AI home station gets no line.
				if (capturedWarrenPlanet == null)
				{
					AddObjectiveLine("Objective_FindSecondAIHomeCommandStation");
					SetMouseoverLocaKeyOfLastAddedObjectiveTextLine("Objective_FindAIHomeCommandStation_Tooltip", "");
				}
				else if (capturedWarrenPlanet.OrbitalCommandStation != null &&
						capturedWarrenPlanet.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation)
				{
					if (coreShieldGenerators.Count == 0)
					{
						AddObjectiveLine("Objective_DestroySecondAIHomeCommandStation");
						SetMouseoverLocaKeyOfLastAddedObjectiveTextLine("Objective_DestroyAIHomeCommandStation_Tooltip", "");
						SetClickPlanetOfLastAddedObjectiveTextLine( capturedWarrenPlanet.OrbitalCommandStation );
					}
					else
					{
						AddObjectiveLineWithStandardTooltip("Objective_CannotDestroySecondAIHomeCommandStationUntilCoreShieldNetworkDisabled");
					}
				}
				// Closes the home-station subsection; the next End closes the primary section.
				EndCurrentObjectivesSection();
			}
			// A green completion line appears only when haveAddedObjective is still false here;
			// the same check recurs before several section ends below.
			if (!haveAddedObjective)
                AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
			EndCurrentObjectivesSection();
			AddObjectiveSpacer();
			
			// SecondaryGoals stays open until the final EndCurrentObjectivesSection, so every
			// category below is nested inside it.
			BeginNewObjectivesSection("Objective_SecondaryGoals");
			
			// Scouting Objectives
			BeginNewObjectivesSection("Objective_Scouting");
			// Counts are appended to the text, so three unknown wormholes give " (3)".
			if ( unknownWormholes > 0 )
				AddObjectiveLineWithStandardTooltip("Objective_ScoutUnexploredWormholes", " (" + unknownWormholes + ")");
			if ( unknownPlanets > 0 )
				AddObjectiveLineWithStandardTooltip("Objective_ScoutUnscoutedPlanets", " (" + unknownPlanets + ")");
			if (!haveAddedObjective)
            	AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
			EndCurrentObjectivesSection();
			
			// BuildUpForces is closed only after the alien technology section, so territory,
			// research, enemy technology, production and alien technology all nest inside it.
			BeginNewObjectivesSection("Objective_BuildUpForces");
			// ClaimTerritory is only opened when at least one unclaimed planet is listed.
			if ( unclaimedScoutedPlanets.Count > 0 )
			{
				BeginNewObjectivesSection("Objective_ClaimTerritory");
				foreach ( Planet planet in unclaimedScoutedPlanets )
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_ColonizePlanet", " " + planet.Name, planet);
				EndCurrentObjectivesSection();
			}
			
			BeginNewObjectivesSection("Objective_ResearchTechnolgy");
			foreach ( Planet planet in planetsWeCouldGatherKnowledgeFor )
				AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_GatherKnowledgeFromPlanet", " " + planet.Name, planet);
			// The territory hint appears only when no planet is left to research or colonize and
			// some planet is held by player 8 or above.
			if ( planetsWeCouldGatherKnowledgeFor.Count == 0 && unclaimedScoutedPlanets.Count == 0 && haveFreePlanets )
				AddObjectiveLineWithStandardTooltip("Objective_TakeMoreTerritory");
			if (!haveAddedObjective)
            	AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
			EndCurrentObjectivesSection();

			BeginNewObjectivesSection("Objective_CaptureEnemyTechnology");
			// With three ARS in the galaxy and none on a known, scouted planet, only the find line
			// appears. Once one is visible, its capture line replaces that line and the unseen
			// ones go unmentioned.
			if ( totalARSAvailable > 0 && arsAvailableButNotCaptured.Count == 0 )
			{
				AddObjectiveLineWithStandardTooltip("Objective_FindARS");
			}
			// Each ARS line names the resolved planet and clicks to the unit itself; a unit with
			// no planet is skipped.
			foreach ( ForegroundObject fgObj in arsAvailableButNotCaptured )
			{
				Planet containingPlanet;
				if ( fgObj.CurrentPlanet != null )
					containingPlanet = fgObj.CurrentPlanet;
				else
					containingPlanet = fgObj.ColdStoragePlanet;
				if ( containingPlanet != null )
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_CaptureARSOnPlanet", " " + containingPlanet.Name, fgObj);
			}
			// Design backups only come from scouted planets, so there is no matching find line.
			Helper_DoStandardSingleObjectiveForEachFromUnitList( designBackupsNotCaptured, "Objective_HackDesignBackupOnPlanet" );
			if (!haveAddedObjective)
            	AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
			EndCurrentObjectivesSection();
			
			BeginNewObjectivesSection("Objective_CaptureAdvancedProductionFacilities");
			// Each production pair is skipped entirely once the local player owns one of that
			// kind. For constructors, any constructor at PlayerNumber below 8 on a scanned planet
			// counts.
			if (!alreadyHasAdvancedFactory)
				Helper_StandardUnknownAndKnownObjectivePair( advFactoriesNotCaptured, unscoutedAdvFactories, "Objective_FindAdvancedFactory", "Objective_CaptureAdvancedFactoryOnPlanet" );
			if (!alreadyHasAdvancedStarshipBuilder)
				Helper_StandardUnknownAndKnownObjectivePair( advStarshipBuildersNotCaptured, unscoutedAdvStarshipBuilders, "Objective_FindAdvancedStarshipConstructor", "Objective_CaptureAdvancedStarshipConstructorOnPlanet" );
            Helper_DoStandardSingleObjectiveForEachFromUnitList(fabricators, "Objective_CaptureFabricatorOnPlanet");
            // The scouting hint stands in only when no production line was added and unscouted
            // places remain; if everything is scouted, the completion line shows instead.
            if (!haveAddedObjective && !allPlanetsScouted )
				AddObjectiveLineWithStandardTooltip("Objective_ScoutForProductionFacilities");
			if (!haveAddedObjective)
            	AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
			EndCurrentObjectivesSection();
			
			BeginNewObjectivesSection("Objective_AcquireAlienTechnology", true);
			foreach ( ForegroundObject fgObj in brokenGolems )
            {
				Planet containingPlanet;
				if ( fgObj.CurrentPlanet != null )
					containingPlanet = fgObj.CurrentPlanet;
				else
					containingPlanet = fgObj.ColdStoragePlanet;
				if (containingPlanet != null)
                {
                    // The golem line depends on who controls its planet: 8 or above means capture,
                    // below 0 means colonize, and anything else means repair and activate.
                    if (containingPlanet.ControllingPlayer >= 8)
                        AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_CaptureBrokenGolemOnPlanet", " " + containingPlanet.Name, fgObj);
                    else if (containingPlanet.ControllingPlayer < 0)
                        AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_ClaimBrokenGolemByColonizingPlanet", " " + containingPlanet.Name, fgObj);
                    else
                        AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_RepairAndActivateBrokenGolemOnPlanet", " " + containingPlanet.Name, fgObj);
                }
            }
			// Broken beacons at 8 or above get a find or capture line, while below-8 broken and
			// intact beacons seen on scouted planets get repair and use lines.
			Helper_StandardUnknownAndKnownObjectivePair( nomadBeaconBroken, unscoutedNomadBeaconBroken, "Objective_FindBrokenNomadBeacon", "Objective_CaptureBrokenNomadBeacon" );
			Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedNomadBeaconBroken, "Objective_RepairNomadBeacon" );
			Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedNomadBeacon, "Objective_UseNomadBeacon" );
			// These lines show only while the faction is enabled and the blade has not been
			// deployed to win. The chain adds at most one kind of line: find the signal, capture,
			// repair each broken blade seen, or use each intact one. Once the blade is repaired
			// and none is seen, nothing is added.
			if (Game.Instance.Options.GetHasMinorFaction(AIMinorFaction.ExodianBlade) && !MinorFactionLogic_ExodianBlade.Instance.ExodianBladeHasBeenDeployedToWinTheGame )
			{
				if ( !MinorFactionLogic_ExodianBlade.Instance.ExileSignalHasBeenFound )
					AddObjectiveLine("Objective_FindExodianBladeSignal");
				else if ( scoutedExodianBladeBroken.Count <= 0 && !MinorFactionLogic_ExodianBlade.Instance.ExodianBladeHasBeenRepaired )
					AddObjectiveLine("Objective_CaptureExodianBlade");
				else if ( scoutedExodianBladeBroken.Count > 0 )
		            Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedExodianBladeBroken, "Objective_RepairExodianBlade" );
				else if ( scoutedExodianBlade.Count > 0 )
		            Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedExodianBlade, "Objective_UseExodianBlade" );
			}
			Helper_DoStandardSingleObjectiveForEachFromUnitList( zenithPowerGenerators, "Objective_CaptureZenithPowerGeneratorOnPlanet" );
			Helper_DoStandardSingleObjectiveForEachFromUnitList( reserveCaches, "Objective_OpenZenithReserveOnPlanet" );
			Helper_DoStandardSingleObjectiveForEachFromUnitList( spireArchives, "Objective_CaptureSpireArchiveOnPlanet" );
			EndCurrentObjectivesSection();
			
			// Closes BuildUpForces; SecondaryGoals is still open.
			EndCurrentObjectivesSection();
			
			// Destroy lines for each visible data center and hack lines for each visible super
			// terminal come first, then coprocessors and subroutine facilities.
			BeginNewObjectivesSection("Objective_DisruptEnemyOperations");
			foreach ( ForegroundObject fgObj in dataCenters )
			{
				Planet containingPlanet;
				if ( fgObj.CurrentPlanet != null )
					containingPlanet = fgObj.CurrentPlanet;
				else
					containingPlanet = fgObj.ColdStoragePlanet;
				if ( containingPlanet != null )
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_DestroyDataCenterOnPlanet", " " + containingPlanet.Name, fgObj);
			}
			foreach ( ForegroundObject fgObj in supercomputerServers )
			{
				Planet containingPlanet;
				if ( fgObj.CurrentPlanet != null )
					containingPlanet = fgObj.CurrentPlanet;
				else
					containingPlanet = fgObj.ColdStoragePlanet;
				if ( containingPlanet != null )
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_HackSuperTerminalOnPlanet", " " + containingPlanet.Name, fgObj);
			}
			// Coprocessor lines need all of them seen. With 2 of 3 seen, only the find-others line
			// appears; with 3 of 3, three destroy lines appear; with none seen, nothing is added.
			if ( scoutedCoprocessors.Count > 0 && scoutedCoprocessors.Count < totalCoprocessors )
			{
				AddObjectiveLineWithStandardTooltip("Objective_FindOtherCoProcessors");
			}
			else
			{
				foreach ( ForegroundObject fgObj in scoutedCoprocessors )
				{
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					if ( containingPlanet != null )
						AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_DestroyCoProcessorOnPlanet", " " + containingPlanet.Name, fgObj);
				}
			}
			// The find hint appears only when every subroutine war is of unknown kind. Once one
			// scouted war exists, the unscouted ones are left out and only spawner and attack
			// lines show.
			if ( subroutineAttackWars.Count <= 0 && subroutineSpawnerWars.Count <= 0 && subroutineUnknownWars.Count > 0 )
			{
				AddObjectiveLineWithStandardTooltip("Objective_FindHybridFacilities");
			}
			else
			{
				foreach ( Planet planet in subroutineSpawnerWars )
                {
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_DestroyHybridSpawner", " " + planet.Name, planet);
                }
				foreach ( Planet planet in subroutineAttackWars )
                {
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_DestroyHybridFacilities", " " + planet.Name, planet);
                }
			}
            // Argument order for these pairs is seen list, unseen list, find key, act key.
            Helper_StandardUnknownAndKnownObjectivePair(superHybrids, unscoutedSuperHybrids, "Objective_FindSuperHybrid", "Objective_KillSuperHybrid");
            Helper_StandardUnknownAndKnownObjectivePair(dysonAntagonizers, unscoutedDysonAntagonizers, "Objective_FindDysonAntagonizer", "Objective_KillDysonAntagonizer");
            Helper_StandardUnknownAndKnownObjectivePair(dysonConverters, unscoutedDysonConverters, "Objective_FindDysonConverter", "Objective_KillDysonConverter");
            foreach (ForegroundObject fgObj in defendedOrbitals)
            {
                Planet containingPlanet;
                if (fgObj.CurrentPlanet != null)
                    containingPlanet = fgObj.CurrentPlanet;
                else
                    containingPlanet = fgObj.ColdStoragePlanet;
                if (containingPlanet != null)
                    AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_DealWithDireGuardianLair", " " + containingPlanet.Name, fgObj);
			}
			// This hint needs an empty section, unscouted places left, and at least one data
			// center, coprocessor or super terminal that failed the scouting test.
			if ( !haveAddedObjective && !allPlanetsScouted && haveSeenOtherAIDataCenters )
				AddObjectiveLineWithStandardTooltip("Objective_ScoutForPointsOfVulnerability");
			if (!haveAddedObjective)
            	AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
			EndCurrentObjectivesSection();
			
			// The section opens when either captive settlements or distribution nodes were seen,
			// and writes one line per distribution node that has a planet.
			if ( captiveSettlements.Count > 0 || distributionNodes.Count > 0 )
			{
				BeginNewObjectivesSection("Objective_CaptureEnemyHeldEconomicFacilities");
				foreach ( ForegroundObject fgObj in distributionNodes )
				{
					Planet containingPlanet;
					if ( fgObj.CurrentPlanet != null )
						containingPlanet = fgObj.CurrentPlanet;
					else
						containingPlanet = fgObj.ColdStoragePlanet;
					if ( containingPlanet != null )
						AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_OpenDistributionNodeOnPlanet", " " + containingPlanet.Name, fgObj);
				}
				EndCurrentObjectivesSection();
			}
			
			// Civilian leaders and Dyson spheres at stations of 8 or above come as find-or-act
			// pairs; spheres on lower stations get release lines.
			BeginNewObjectivesSection("Objective_TurnMinorFactionsToYourAdvantage", true);
            
            Helper_StandardUnknownAndKnownObjectivePair(spireCivilianLeaders, unscoutedSpireCivilianLeaders, "Objective_FindSpireCivilianLeader", "Objective_DealWithSpireCivilianLeader");
            Helper_StandardUnknownAndKnownObjectivePair(aiDysonSpheres, unscoutedDysonSpheres, "Objective_FindDysonSphere", "Objective_LiberateDysonSphere");
            Helper_DoStandardSingleObjectiveForEachFromUnitList( ownedDysonSpheres, "Objective_ReleaseDysonSphere" );
			
			EndCurrentObjectivesSection();

            BeginNewObjectivesSection("Objective_EnhanceYourChampion", true);
			// Champion lines appear only for a player that should receive experience points. The
			// early-XP line stops after level 3, and the hull line shows while the champion's
			// ShipLevel is below the highest unlocked mark.
			if ( player.GetShouldReceiveExperiencePoints() )
			{
				ForegroundObject champion = player.GetChampionUnit();
				
				if ( player.ExperienceLevel <= 3 )
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_GetEarlyChampXP", "", champion);
				
				if ( champion.UnitData.Immutable.ShipLevel < OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked() )
					AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_UpgradeChampToHighestAvailableHull", "", champion);
				
				// Unsolved nebulas take priority, and potential ones are listed only when no
				// chosen scenario is still open.
				if ( unsolvedOffroadNebulas.Count > 0 )
				{
					foreach ( Planet planet in unsolvedOffroadNebulas )
						AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_ResolveNebula", " " + planet.Name, planet);
				}
				else if ( potentialOffroadNebulas.Count > 0 )
				{
					foreach ( Planet planet in potentialOffroadNebulas )
						AddObjectiveLineWithStandardTooltipAndClickDelegate("Objective_ExploreNebula", " " + planet.Name, planet);
				}
			}
			EndCurrentObjectivesSection();
			
			// Fallen Spire lines show only when that faction's option entry is above 0.
			if (Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.FallenSpire] > 0)
			{
				BeginNewObjectivesSection("Objective_FallenSpireCampaign");
				Helper_DoStandardSingleObjectiveForEachFromUnitList( surveyMarker, "Objective_StartScanSignal" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedSurveyMarker, "Objective_FinishScanSignal" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( shards, "Objective_RescueObject" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedFirstShard, "Objective_BuildSubspaceReceiver" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedRefugeeMothership, "Objective_BuildRefugeeOutpost" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedCityShards, "Objective_BuildSpireColonyShip" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedSpireColonyShip, "Objective_BuildSpireCity" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedSpireCity, "Objective_BuildHabCenterForCity" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedBlockedSpireCity, "Objective_ClearWarpGridForCity" );
				// The capitol line needs at least five finished city hubs on planets at
				// development level 2 or higher, and no built capitol anywhere.
				if ( completedSpireCity.Count >= 5 && scoutedCapitols.Count <= 0 )
					AddObjectiveLineWithStandardTooltip("Objective_BuildGalacticCapitol");
				Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedCoreShard, "Objective_BuildExogalacticTransceiver" );
				Helper_DoStandardSingleObjectiveForEachFromUnitList( exogalacticTransceiver, "Objective_CompleteExogalacticTransceiver" );
				// Before FallenSpireCampaignFinished, each built transceiver gets a defend line.
				// After it, each gets an assist line until the player has won, and then a
				// completion line shows.
				if ( SpecialLogic_FallenSpire.Instance.Stage < FallenSpireStoryStage.FallenSpireCampaignFinished )
					Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedExogalacticTransceiver, "Objective_DefendExogalacticTransceiver" );
				else if ( !player.HasWon )
					Helper_DoStandardSingleObjectiveForEachFromUnitList( scoutedExogalacticTransceiver, "Objective_AssistImperialVictory" );
				else
					AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
					
				EndCurrentObjectivesSection();
			}
			
			// Showdown lines follow a single priority chain: find while any device is unscouted,
			// capture the scouted ones, defend until the warp grid shuts down, win while the game
			// runs, and a completion line once won. A finished game the player did not win adds
			// nothing.
			if (Game.Instance.Options.AIMinorFactions[(int)AIMinorFaction.ShowdownDevices] > 0)
			{
				BeginNewObjectivesSection("Objective_ShowdownDevices");
				if ( unscoutedShowdownDevices.Count > 0 )
					AddObjectiveLineWithStandardTooltip("Objective_FindShowdownDevices");
				else if ( showdownDevices.Count > 0 )
					Helper_DoStandardSingleObjectiveForEachFromUnitList( showdownDevices, "Objective_CaptureShowdownDevice" );
				else if ( !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() )
					AddObjectiveLineWithStandardTooltip("Objective_DefendShowdownDevices");
				else if ( !Game.Instance.IsGameOver )
					AddObjectiveLineWithStandardTooltip("Objective_WinShowdown");
				else if ( player.HasWon )
					AddObjectiveLine("Objective_CategoryComplete", FontType.MediumInfo, ColorMath.Green);
					
				EndCurrentObjectivesSection();
			}
			
			EndCurrentObjectivesSection(); //End the total in objectives

		}
	}
}
