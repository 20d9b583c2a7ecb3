/*
 * Runs the side effects of a ForegroundObject's death and several per-second behaviours for
 * auto-factories, enclaves and galaxy-wide chasers. DyingActions goes through a series of
 * independent checks in turn: feedback amplification, scenario notification, ship or resource
 * spawns for the killer, a command station rebuild stall, an alarm, and a drop-on-death unit.
 * Anything that creates units goes through a GameCommand that only the host requests, while random
 * draws and local state changes run on every machine. The recharge setters only ever raise timers,
 * and they extend cloaking recharge on the unit and its parent. Planet searches reuse shared temp
 * lists, which are cleared before and after each use.
 */
using System;
using System.Collections.Generic;

public partial class ForegroundObject
{
	/// <summary>
	/// Walks ProtectingFiniteCounters and each one's Modules in order and returns the first module
	/// that has MaxFiniteCounterLasers above zero and InternalBuildPoints of at least the shots
	/// needed. It outputs that shot count with the module, or null and -1 when no module qualifies.
	/// </summary>
	private
	ForegroundObject GetEffectiveCounterLaserShooterToActuallyDeflectShot(out int CounterShooterIsFinite_ShotsNeeded, ForegroundObject ObjectFiring)
	{
		if (ProtectingFiniteCounters != null)
		{
			// -1 marks "not computed yet". ComputeShotDamage fills it through the ref argument
			// only when the first eligible module is reached, so the damage math is skipped when
			// nothing qualifies.
			int ShotsNeeded = -1;
			for(int i=0;i<ProtectingFiniteCounters.Count;i++)
			{
				ForegroundObject candidate = ProtectingFiniteCounters[i];
				if(candidate.Modules == null) continue;

				for(int j=0;j<candidate.Modules.Length;j++)
				{
					ForegroundObject module = candidate.Modules[j];
					if(module == null) continue;

					if (module.UnitData.Immutable.MaxFiniteCounterLasers <= 0) continue;//no need to worry about or compute this

					if (ShotsNeeded == -1)//only do this once, the first time; it's the same value every time. And there's a little bit of math for this
					{
						// A class instance cannot pass this by ref, so ComputeShotDamage gets a
						// local copy of the reference as its target.
						ForegroundObject o = this;
						int unused_DamageMulti = 0;
						int unused_DamageMulti2 = 0;
						//we don't care about any multipliers here, so we can use 0 out of laziness
						bool unused_WouldBeSniperStrike = false;
						ObjectFiring.ComputeShotDamage(ref o, null, ref unused_DamageMulti, ref unused_DamageMulti2, ref unused_WouldBeSniperStrike, ref ShotsNeeded, true, true);
					}

					// For example, if 3 shots are needed, a module with 2 build points is skipped
					// and the search goes on to the next module or candidate.
					if (module.InternalBuildPoints < ShotsNeeded) continue;//not enough to actually do anything interesting

					CounterShooterIsFinite_ShotsNeeded = ShotsNeeded;
					return module;
				}
				
			}
		}
		
		CounterShooterIsFinite_ShotsNeeded = -1;
		return null;
	}
	/// <summary>
	/// Same search as the laser version, but it keys on MaxFiniteCounterEnergyShots.
	/// </summary>
	private
	ForegroundObject GetEffectiveCounterEnergyShotShooterToActuallyDeflectShot(out int CounterShooterIsFinite_ShotsNeeded, ForegroundObject ObjectFiring)
	{
		if (ProtectingFiniteCounters != null)
		{
			int ShotsNeeded = -1;
			for(int i=0;i<ProtectingFiniteCounters.Count;i++)
			{
				ForegroundObject candidate = ProtectingFiniteCounters[i];
				if(candidate.Modules == null) continue;

				for(int j=0;j<candidate.Modules.Length;j++)
				{
					ForegroundObject module = candidate.Modules[j];
					if(module == null) continue;

					if (module.UnitData.Immutable.MaxFiniteCounterEnergyShots <= 0) continue;

					if (ShotsNeeded == -1)//only do this once, the first time; it's the same value every time. And there's a little bit of math for this
					{
						ForegroundObject o = this;
						int unused_DamageMulti = 0;
						int unused_DamageMulti2 = 0;
						//we don't care about any multipliers here, so we can use 0 out of laziness
						bool unused_WouldBeSniperStrike = false;
						ObjectFiring.ComputeShotDamage(ref o, null, ref unused_DamageMulti, ref unused_DamageMulti2, ref unused_WouldBeSniperStrike, ref ShotsNeeded, true, true);
					}

					if (module.InternalBuildPoints < ShotsNeeded) continue;//not enough to actually do anything interesting

					CounterShooterIsFinite_ShotsNeeded = ShotsNeeded;
					return module;
				}
				
			}
		}
		
		CounterShooterIsFinite_ShotsNeeded = -1;
		return null;
	}

	/// <summary>
	/// Each block below is independent and can fire alongside the others. Units without a planet,
	/// and any death while the unit relative chart is being exported, skip all of them.
	/// </summary>
	public void DyingActions(int KillingPlayer, bool CanDropOnDeath, DeathCause CauseOfDeath)
	{
		if(CurrentPlanet == null || Game.Instance.IsExportingUnitRelativeChart) return;

		// Each attrition emitter with a positive multiplier adds MaxHealth times that multiplier
		// to the rollup total. For example, MaxHealth 1000 and multiplier 0.5 add 500; two such
		// emitters add 1000.
		if (CurrentRollup != null && CurrentRollup.EnemyAttritionEmitters.Count > 0)
		{
			for(int i=0;i<CurrentRollup.EnemyAttritionEmitters.Count;i++)
			{
				ForegroundObject attritionEmitter = CurrentRollup.EnemyAttritionEmitters[i];
				
				if (attritionEmitter.UnitData.Immutable.FeedbackAmplificationMultiplier > Mat.Zero)
					CurrentRollup.TotalAmountOfFeedbackAmplificationToReceive += (UnitData.MaxHealth * attritionEmitter.UnitData.Immutable.FeedbackAmplificationMultiplier).IntValue;
			}
		}

		// Splinter faction units report their death to the offroad scenario that holds their
		// planet, if there is one.
		if (UnitData.Immutable.SplinterFactionType != SplinterFactionType.None)
		{
			OffroadScenario scenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet(CurrentPlanet);
			if (scenario != null)
				scenario.HandleDeathOf(this);
		}
		
		if(UnitData.Immutable.SpawnsShipsOnDeath)
		{
			// A negative KillingPlayer leaves player null, which blocks the spawn below unless a
			// case assigns a player. DimensionalPrisonController does that by using player 0.
			Player player = KillingPlayer < 0 ? null : Game.Instance.players[KillingPlayer];
			// A killer that may not be given ships hands them to the first player in the list who
			// may. If no player may, the original killer stays.
			if(player != null && !player.GetMayBeGivenResourcesOrShips())
			{
				foreach(Player candidate in Game.Instance.players)
				{
					if(!candidate.GetMayBeGivenResourcesOrShips()) continue;
					player = candidate;
					break;
				}
			}
			Buy category = null;
			// stock is the strength budget to spend. The defaults are 800, the death location and
			// request id -33, and the case below can override all three.
			FInt stock = (FInt)800;
			ZenmevelPoint location = LocationCenter;
			int requestID = -33;
			// Types not listed here leave category null, so no ships spawn for them.
			switch(UnitData.Immutable.Type)
			{
				case ForegroundObjectType.ZenithReserveShipsI:
					category = DatabaseContent.BuyCategories[49];
					break;
				case ForegroundObjectType.ZenithReserveShipsII:
					category = DatabaseContent.BuyCategories[50];
					break;
				case ForegroundObjectType.ZenithReserveShipsIII:
					category = DatabaseContent.BuyCategories[51];
					break;
				case ForegroundObjectType.ZenithReserveShipsIV:
					category = DatabaseContent.BuyCategories[52];
					break;
				case ForegroundObjectType.ZenithReserveShipsV:
					category = DatabaseContent.BuyCategories[53];
					break;
				case ForegroundObjectType.DimensionalPrisonController:
				{
					// The inclusive bound gives 1, 2 or 3, and each value picks one of the three
					// categories.
					switch(Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(1,3))
					{
						case 1:
						category = DatabaseContent.BuyCategories[146];
						break;
						case 2:
						category = DatabaseContent.BuyCategories[147];
						break;
						case 3:
						category = DatabaseContent.BuyCategories[148];
						break;
					}
					player = Game.Instance.players[0];
					requestID = -97;
					
					// Unlike the reserve ships, these appear at a random point on a 60000 circle
					// around the origin, not where the unit died. Their budget starts at 100 and
					// is scaled by the scenario's difficulty multiplier.
					location = Mat.GetRandomPointFromCircleCenter(Game.Instance.GameRandomSim, ZenmevelPoint.ZeroZeroInstance, 60000, 60000, false);
					stock = (FInt)100;

					OffroadScenario scenario = OffroadScenarioLogic.Instance.GetScenarioContainingPlanet(CurrentPlanet);
					if (scenario != null)
						stock *= scenario.GetDifficultyMultiplier();
					break;
				}
			}
			if(player != null && category != null)
			{
				ForegroundUnitType type = null;
				FInt subtract = Mat.One;
				// Each pass draws a random subtype and pays for it until the budget is no longer
				// positive, so the last ship may overshoot. Example: 800 stock and capped ships of
				// strength 300 go 800, 500, 200, -100, which gives three ships. The draw and
				// subtraction run on every machine; only the host sends the command.
				while(stock > 0)
				{
					type = player.UnitTypes[(int)category.SubTypes[Game.Instance.GameRandomSim.Next(0,category.SubTypes.Count)]];
					// Ships outside the ship cap cost a flat 1 each. Capped ships cost their
					// strength.
					if(!type.Immutable.UsesShipCap) stock -= subtract;
					else stock -= type.StrengthIgnoringMark;
					if(Game.Instance.IsGameHostNonSim)
					{
						// The AIBuyShip payload is -1, unit type, player, planet, x, y and request
						// id.
						GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
						command.Fill(new object[]{-1, (int)type.Immutable.Type, player.Number, CurrentPlanet.PlanetNumber, location.X, location.Y, requestID});
						Game.Instance.RequestGameCommand(command);
					}
				}
			}
		}
		
		// Resources need a killer. Only DistributionNode sets an amount, so other types add 0
		// metal. The alert is raised before any redirection of the recipient.
		if (UnitData.Immutable.SpawnsResourcesOnDeath && KillingPlayer >= 0)
		{
			int amount = 0;
			switch (UnitData.Immutable.Type) {
				case ForegroundObjectType.DistributionNode:
					amount = Game.Instance.GameRandomSim.Next(600000, 700000);
					Player.AddGeneralTextAlert(Language.Current.GetValue("DistributionFound") + amount.ToString("#,##0") + " " + Language.Metal, ColorMath.Gold);
					break;
			}

			// Uses the same redirection rule as the ship spawn: the first player who may receive
			// resources takes them.
			Player player = Game.Instance.players[KillingPlayer];
			if (!player.GetMayBeGivenResourcesOrShips())
			{
				foreach(Player candidate in Game.Instance.players)
				{
					if(!candidate.GetMayBeGivenResourcesOrShips()) continue;
					player = candidate;
					break;
				}
			}
			player.StoredMetal += amount;
		}

		// Deaths caused by SabotageHackered skip both the rebuild stall and the alarm roll.
		if (CauseOfDeath != DeathCause.SabotageHackered)
		{
			DyingAction_CheckForStallingHumanCommandStationRebuild();
			switch(UnitData.Immutable.Type)
			{
				case ForegroundObjectType.AlarmPost:
					// 50 in 100 chance to trigger the alarm.
					if (Game.Instance.GameRandomSim.Next(0,100) < 50)
						TriggerAlarm(CurrentPlanet);
					break;
			}
		}


		// The drop goes to the dying unit's own player at its death location with request id -1.
		// It needs the host and CanDropOnDeath.
		if (UnitData.Immutable.DropsOnDeath != ForegroundObjectType.None && Game.Instance.IsGameHostNonSim && CanDropOnDeath)
		{
			GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
			command.Fill(new object[]{-1, (int)UnitData.Immutable.DropsOnDeath, UnitData.PlayerNumber, CurrentPlanet.PlanetNumber, LocationCenter.X, LocationCenter.Y, -1});
			Game.Instance.RequestGameCommand(command);
		}
	}
	/// <summary>
	/// Only ever extends the stall. The time remaining is StalledUntil minus GameSecond, and it is
	/// replaced only if this unit's seconds are larger. Example: second 100, stalled until 110 (10
	/// left); a 30 pushes it to 130, while a 5 leaves it unchanged.
	/// </summary>
	public void DyingAction_CheckForStallingHumanCommandStationRebuild()
	{
		if (UnitData.Immutable.OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds > CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil - Game.Instance.GameSecond)
			CurrentPlanet.HumanCommandStationDeathRebuildStalledUntil = Game.Instance.GameSecond + UnitData.Immutable.OnDeathPreventsConstructionProgressOnHumanCommandStationForThisManySeconds;
	}
	public void SetAttackRecharge(bool SetLastShotFired, bool ShouldSuspendCloaking, bool SetToHalfRechargeInsteadOfFull)
	{
		if (SetLastShotFired)
		{
			// HasBeenFiringAtSameTargetSinceSecond is set only while zero, so it keeps the start
			// second of the current firing streak.
			LastShotFiredGameSecond = Game.Instance.GameSecond;
			
			if (HasBeenFiringAtSameTargetSinceSecond == 0)
				HasBeenFiringAtSameTargetSinceSecond = Game.Instance.GameSecond;
		}
		// Reaimable photon lance units skip both the attack recharge and the cloak suspension
		// below.
		if (!UnitData.Immutable.BeamWeaponUsesReaimablePhotonLanceLogic)
		{
			int SpaceToNotMove = UnitData.AttackRechargeSeconds;
			if (SetToHalfRechargeInsteadOfFull)
			{
				// Halving uses a shift, so 7 becomes 3; a result of 0 (from 1) is clamped to 1.
				SpaceToNotMove = SpaceToNotMove >> 1;
				if (SpaceToNotMove < 1) SpaceToNotMove = 1;
			}

			// Never shortens a longer pending recharge. FullAttackRechargeSeconds is refreshed
			// only when the value is raised here.
			if (AttackRechargeSeconds < SpaceToNotMove)
			{
				AttackRechargeSeconds = SpaceToNotMove;
				FullAttackRechargeSeconds = UnitData.AttackRechargeSeconds;
			}

			if (ShouldSuspendCloaking)
			{
				if (!UnitData.Immutable.IsAbsolutelyPositivelyAlwaysCloaked)
				{
					//we want to avoid thrashing the cloak wearing
					//off and on, so we add a bit of cushion here; combined with the lockouts at the end of second processing
					//this works pretty solidly
					int CloakingRechargeSecondsToUse = FullAttackRechargeSeconds + 8;
					if (CloakingRechargeSecondsToUse > CloakingRechargeSeconds)
						CloakingRechargeSeconds = CloakingRechargeSecondsToUse;

					// The parent ship gets the same cushion, but only if that lengthens its own
					// cloak recharge.
					if (ParentShip != null && CloakingRechargeSecondsToUse > ParentShip.CloakingRechargeSeconds)
						ParentShip.CloakingRechargeSeconds = CloakingRechargeSecondsToUse;
				}
			}
		}
	}
	/// <summary>
	/// Raises AbilityRechargeSeconds to the type's value, never lowers it. The cloak cushion is
	/// based on the current value, which may be larger than the type's value.
	/// </summary>
	public void SetAbilityRecharge(bool ShouldSuspendCloaking)
	{
		if (AbilityRechargeSeconds < UnitData.Immutable.AbilityRechargeSeconds)
		{
			AbilityRechargeSeconds = UnitData.Immutable.AbilityRechargeSeconds;
		}
		
		if (ShouldSuspendCloaking)
		{
			if (!UnitData.Immutable.IsAbsolutelyPositivelyAlwaysCloaked)
			{
				//we want to avoid thrashing the cloak wearing
				//off and on, so we add a bit of cushion here; combined with the lockouts at the end of second processing
				//this works pretty solidly
				int CloakingRechargeSecondsToUse = AbilityRechargeSeconds + 8;
				if (CloakingRechargeSecondsToUse > CloakingRechargeSeconds)
					CloakingRechargeSeconds = CloakingRechargeSecondsToUse;

				if (ParentShip != null && CloakingRechargeSecondsToUse > ParentShip.CloakingRechargeSeconds)
					ParentShip.CloakingRechargeSeconds = CloakingRechargeSecondsToUse;
			}
		}
	}
	public void ProcessAbstractedAutoFactoryLogic()
	{
		if(CurrentPlanet == null) return;
		// Points keep growing until the stored maximum is reached, and the last increment may pass
		// it. Example: a warden in full cold storage with 5 extractors gains 100 + 10 = 110 per
		// call; elsewhere it gains 50 + 5.
		if (InternalBuildPoints < UnitData.AbstractedAutoFactoryMaxBuildPointsStored)
		{
			if (CurrentPlanet.IsFullColdStorage)
			{
				InternalBuildPoints += 100;
                if (UnitData.Immutable.IsPreservationWarden)
                    InternalBuildPoints += Game.Instance.LastNumberOfHumanControlledExtractors << 1; // * 2
            }
            else
			{
				InternalBuildPoints += 50;
                if (UnitData.Immutable.IsPreservationWarden)
                    InternalBuildPoints += Game.Instance.LastNumberOfHumanControlledExtractors;
            }
			
		}
		
		// Integer division, so 350 points at 100 per ship make 3 ships.
		int NumberOfShipsWeCouldMake = InternalBuildPoints / UnitData.AbstractedAutoFactoryBuildPointsPerShip;

		if (NumberOfShipsWeCouldMake >= UnitData.AbstractedAutoFactoryMinimumShipsForSpawn)
		{
			if (CurrentRollup == null) return;
			
			// When the rollup has enemies that provoke auto-building, units with none of these
			// anger flags do not spawn.
			if (CurrentRollup.GetHasAnyEnemiesThatShouldProvokeAutoBuilding() &&
				!UnitData.Immutable.IsAngeredByAllyDeathOnPlanetOrLinkedPlanet &&
                !UnitData.Immutable.IsAngeredByAdjacentNonAIPlanet &&
                !UnitData.Immutable.IsAngeredByScoutProximity &&
                !UnitData.Immutable.IsPreservationWarden &&
                !UnitData.Immutable.IsRoamingEnclave)
				return;

			bool TriggerIt = false;
			// Player-allied roaming enclaves leave the decision to the roaming enclave logic and
			// skip every other check.
			if (UnitData.Immutable.IsRoamingEnclave && UnitData.Immutable.MinorFactionStance == MinorFactionStance.PlayerAlly)
			{
				TriggerIt = MinorFactionLogic_RoamingEnclaves.Instance.GetShouldEnclaveLaunchSquadrons(this);
			}
			else
			{
				if (UnitData.Immutable.IsAlwaysAngry)
					TriggerIt = true;
                if (!TriggerIt && Game.Instance.GameSecond > FgVersionToWrite)
                {
                    // Anger felt by this unit or by its guarding object within
                    // OLD_TARGET_LIST_THRESHOLD_IN_SECONDS keeps the trigger on.
                    if ((Game.Instance.GameSecond - LastAngeredGameSecond) < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)
                        TriggerIt = true;
                    if (GuardingObject != null && (Game.Instance.GameSecond - GuardingObject.LastAngeredGameSecond) < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)
                        TriggerIt = true;
                }

                if (UnitData.Immutable.IsRoamingEnclave || UnitData.Immutable.IsPreservationWarden)
				{
					if (ObjectToKill != null) //it will tend to remove this when it can't be killed, thus turning us off
					{
						TriggerIt = true;
						LastAngeredGameSecond = Game.Instance.GameSecond;
					}

					// A kill target on the guarding object also triggers. Refreshing
					// LastAngeredGameSecond restarts the anger window.
					if (GuardingObject != null && GuardingObject.ObjectToKill != null)
					{
						TriggerIt = true;
						LastAngeredGameSecond = Game.Instance.GameSecond;
					}
				}


				if (!TriggerIt)
				{
					// The first enemy counts only if it is in normal status, is not fully cloaked,
					// is not a listing scout (unless this unit is angered by scouts), and is
					// within 4000 of this unit.
					for (int i = 0; i < CurrentRollup.EnemyUnits.Count; i++)
					{
						ForegroundObject enemy = CurrentRollup.EnemyUnits[i];
						if (enemy.ActionStatus != ActionStatus.Normal) continue;
						if (enemy.CloakingLevel == CloakingLevel.Full) continue;
						if (enemy.UnitData.Immutable.IsScoutForListings && !UnitData.Immutable.IsAngeredByScoutProximity) continue;
						if (Mat.BasicRangeCheck(enemy.LocationCenter, LocationCenter, 4000))
						{
							TriggerIt = true;
							LastAngeredGameSecond = Game.Instance.GameSecond;
							break;
						}
					}
				}

				//check if the point is in an adjacent AI or player field
				if (!TriggerIt && (UnitData.Immutable.IsAngeredByAllyDeathOnPlanetOrLinkedPlanet ||
                              UnitData.Immutable.IsAngeredByAdjacentNonAIPlanet || UnitData.Immutable.IsPreservationWarden))
				{
					// The team used for comparison is the unit's own player number when its
					// ActionStatus is normal. Otherwise it is 8 for the three listed stances and 0
					// for any other.
					int syscomparison;
					if (ActionStatus == ActionStatus.Normal)
					{
						syscomparison = UnitData.PlayerNumber;
					}
					else
					{
						if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly || UnitData.Immutable.MinorFactionStance == MinorFactionStance.EnemyToAll || UnitData.Immutable.MinorFactionStance == MinorFactionStance.AllyToAll)
						{
							syscomparison = 8;
						}
						else syscomparison = 0;
					}

					bool AngeredByAdjacentNonAI = UnitData.Immutable.IsAngeredByAdjacentNonAIPlanet;
					Planet target;
					// i = -1 checks the current planet first, then each linked planet; offroad
					// planets are skipped.
					for (int i = -1; i < CurrentPlanet.LinkedPlanets.Count; i++)
					{
						if (i == -1) target = CurrentPlanet;
						else target = CurrentPlanet.LinkedPlanets[i];
						if (target.IsOffroad) continue; // ignore offroad planets!

						
						// Triggers on the first checked planet whose controller is not on the same
						// team as syscomparison.
						if (AngeredByAdjacentNonAI && !Player.AreSameTeam(syscomparison, target.ControllingPlayer))
						{
							TriggerIt = true;
							LastAngeredGameSecond = Game.Instance.GameSecond;
							break;
						}
						if (UnitData.Immutable.IsAngeredByAllyDeathOnPlanetOrLinkedPlanet)
						{
							if (UnitData.Player.Type == PlayerType.AI)
							{
								// Only slots 8 and 9 of the last-violent-death table are read. A
								// positive entry inside the threshold window counts.
								for (int j = 8; j < 10; j++)
								{
									int lastDeath = target.GameSecondOfLastViolentUnitDeathByControllingPlayer[j];
									if (lastDeath > 0 && 
											(Game.Instance.GameSecond - lastDeath) < OLD_TARGET_LIST_THRESHOLD_IN_SECONDS)
									{
										TriggerIt = true;
										LastAngeredGameSecond = Game.Instance.GameSecond;
										break;
									}
								}
								// The break above leaves only the slot loop; this one also stops
								// the planet loop.
								if (TriggerIt) break;//don't bother with the rest if we found one
							}
						}
						else if (UnitData.Immutable.IsPreservationWarden)
						{
							// This branch is an else, so a warden that also has the ally-death
							// flag never reaches the metal producer check.
							if (target.FgMetalProducers.Count > 0)
							{
								TriggerIt = true;
								LastAngeredGameSecond = Game.Instance.GameSecond;
								break;
							}
						}
						
					}
				}
			}
			
			if (TriggerIt)
			{
				TriggerSpawnOfInternalSquadrons();
			}
			
		}
	}
	/// <summary>
	/// Caps the ship count at AbstractedAutoFactoryMaxShipsQuasiStored and sends it negated in the
	/// command. Points are zeroed on every machine, and any surplus is lost. Example: 900 points at
	/// 100 per ship with a cap of 5 gives 5 ships and 0 points left.
	/// </summary>
	private void TriggerSpawnOfInternalSquadrons()
	{
		if(CurrentPlanet == null) return;
		int NumberOfShipsWeCouldMake = InternalBuildPoints / UnitData.AbstractedAutoFactoryBuildPointsPerShip;
		if (NumberOfShipsWeCouldMake <= 0) return;//just in case

		
		if (NumberOfShipsWeCouldMake > UnitData.AbstractedAutoFactoryMaxShipsQuasiStored)
			NumberOfShipsWeCouldMake = UnitData.AbstractedAutoFactoryMaxShipsQuasiStored;

		if (Game.Instance.IsGameHostNonSim)
		{
			GameCommand command = GameCommand.Create( GameCommandType.AutoCreateUnitOutside, false );
			command.Fill( new object[]{	-NumberOfShipsWeCouldMake,
				CurrentPlanet.PlanetNumber,
				UnitData.PlayerNumber,
				(int)UnitData.Immutable.Type,
				(int)ActionStatus,
				LocationCenter.X,
				LocationCenter.Y
			} );
			Game.Instance.RequestGameCommand( command );
		}
		InternalBuildPoints = 0;
	}

	public void ProcessMinorFactionNeinzulEnclaveMainThreadLogic()
	{
		if(CurrentPlanet == null) return;
		if (UnitData.Immutable.IsPreservationWarden)
		{
			if (CurrentCommands != null && CurrentCommands.Count > 0)
			{
				// On a planet controlled by players 0 to 7, a warden keeps its route only if one
				// of its leading wormhole commands targets a planet with PlayerHomePlanet of 8 or
				// more. If its first command is not a wormhole, its commands are always cleared.
				if (CurrentCommands[0].Type == UnitCommandType.Wormhole)
				{
					if (CurrentPlanet.ControllingPlayer >= 0 && CurrentPlanet.ControllingPlayer < 8)
					{
						bool headingToNonHomePlanet = false;
						for (int i = 0; i < CurrentCommands.Count; i++)
						{
							UnitCommand existing = CurrentCommands[i];
							if (existing.Type != UnitCommandType.Wormhole) break;
							if (existing.TargetPlanet.PlayerHomePlanet >= 8)
							{
								headingToNonHomePlanet = true;
								break;
							}
						}
						if (!headingToNonHomePlanet)
							ClearCommands(true, false, false, true);
					}
				}
				else
					ClearCommands(true, false, false, true);
			}
			// With no route left, a warden on a planet controlled by players 0 to 7 picks among
			// planets with PlayerHomePlanet of 8 or more. Anywhere else it picks among planets
			// controlled by 0 to 7. Obstacles and offroad planets are excluded.
			if (CurrentCommands == null || CurrentCommands.Count == 0)
			{
				bool ambushPlayerPlanets;
				if (CurrentPlanet.ControllingPlayer >= 0 && CurrentPlanet.ControllingPlayer < 8)
					ambushPlayerPlanets = false;
				else
					ambushPlayerPlanets = true;

				ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Clear();
				foreach (Planet target in Game.Instance.planets)
				{
					if (target.IsObstacle) continue;
					if (target.IsOffroad) continue;
					if (ambushPlayerPlanets)
					{
						if (target.ControllingPlayer >= 0 && target.ControllingPlayer < 8)
							ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Add(target);
					}
					else
					{
						if (target.PlayerHomePlanet >= 8)
							ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Add(target);
					}
				}
				if (ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Count <= 0) return;
				Planet destination;
				if (ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Count == 1)
					destination = ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList[0];
				else
					destination = ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList[Game.Instance.GameRandomSim.Next(0, ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Count)];
				// Each planet on the path becomes a wormhole command, appended in order.
				List<Planet> path = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(CurrentPlanet, destination, UnitData.PlayerNumber, false, false, false, false, false);
				foreach (Planet wormholePlanet in path)
				{
					UnitCommand command = UnitCommand.Create();
					command.Fill(UnitCommandType.Wormhole, new object[]{ wormholePlanet.PlanetNumber, 0,0,0 });
					AddCommand(command, false, false);
				}
			}
		}
		else if(UnitData.Immutable.IsControlledByHumanFriendlyRoamingEnclaveLogic)
		{
			MinorFactionLogic_RoamingEnclaves.Instance.DoPerSecondLogicForFriendlyEnclave(this);
		}
		else
		{
			// command_is_safe decides whether the roaming route further down may replace or add
			// commands.
			bool command_is_safe;
			if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly || UnitData.Immutable.MinorFactionStance == MinorFactionStance.PlayerAlly)
			{
				ForegroundObject ourCommandStation = CurrentPlanet.OrbitalCommandStation;
				bool planetIsSafe;
				// A planet counts as safe only if it has a command station whose player number is
				// on the stance's side: 8 or more for AIAlly, below 8 for PlayerAlly.
				if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly)
					planetIsSafe = ourCommandStation != null && ourCommandStation.UnitData.PlayerNumber >= 8;
				else
					planetIsSafe = ourCommandStation != null && ourCommandStation.UnitData.PlayerNumber < 8;

				// Example: 100 points per ship, a maximum of 10 and a minimum of 3 mean the
				// pouches count as full only above 700 points.
				bool thisDoesNotNeedToRestockItsSurvivalPillPouches = InternalBuildPoints > (UnitData.AbstractedAutoFactoryBuildPointsPerShip * (UnitData.AbstractedAutoFactoryMaxShipsQuasiStored - UnitData.AbstractedAutoFactoryMinimumShipsForSpawn));
				// Uses the lowest of current health and the two projected after-shot healths, so
				// incoming sniper or regular shots can trigger a retreat early.
				int healthToUseForThreshold = health;
				if (healthToUseForThreshold > HealthAfterSniperShots) healthToUseForThreshold = HealthAfterSniperShots;
				if (healthToUseForThreshold > HealthAfterNonSniperShots) healthToUseForThreshold = HealthAfterNonSniperShots;
				// Example: MaxHealth 1000 gives 1000 - 250 = 750.
				int RetreatThresholdHealth = UnitData.MaxHealth - (UnitData.MaxHealth >> 2);//basically 75%, but being careful with floating point not to do equality checks with floats
				bool thisIsInADangerZoneAndMayNeedToRetreat = healthToUseForThreshold < RetreatThresholdHealth;

				if (planetIsSafe && (!thisDoesNotNeedToRestockItsSurvivalPillPouches || thisIsInADangerZoneAndMayNeedToRetreat))
				{
					if (Mat.IsPointEmpty(DestinationPoint))
					{
						// Heads back only when the unit is more than 6000 from the station; with a
						// destination set, that destination must also be that far away.
						if (Mat.VeryBasicWrongRange(LocationCenter, ourCommandStation.LocationCenter) > 6000)
						{
							ClearCommands(true, false, false, true);
							SetDestination(ourCommandStation.LocationCenter, false, true);
						}
					}
					else
					{
						if (Mat.VeryBasicWrongRange(LocationCenter, ourCommandStation.LocationCenter) > 6000 &&
							Mat.VeryBasicWrongRange(DestinationPoint, ourCommandStation.LocationCenter) > 6000)
						{
							ClearCommands(true, false, false, true);
							SetDestination(ourCommandStation.LocationCenter, false, true);
						}
					}
					command_is_safe = false;
				}
				else if (!planetIsSafe && thisIsInADangerZoneAndMayNeedToRetreat)
				{
					if (CurrentCommands != null && CurrentCommands.Count > 0)
					{
						UnitCommand command;
						bool must_clear = false;
						bool target_ally_command_station = false;
						// target_ally_command_station is overwritten on each pass, so the last
						// wormhole target decides. Any non-wormhole command or a null target
						// forces a clear.
						for (int i = 0; i < CurrentCommands.Count; i++)
						{
							command = CurrentCommands[i];
							if (command.Type != UnitCommandType.Wormhole)
							{//something that isn't moving, like an attack order or whatever or a line command; clear those first
								must_clear = true;
								break;
							}

							//we are always moving, so the question is if the destination is towards our favored command station, or towards an enemy command
							//station...

							if (command.TargetPlanet == null)//not sure if this if valid, since the command is still active...
							{
								must_clear = true;//clear them out and start over
								break;
							}
							else if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly)
							{
								target_ally_command_station = command.TargetPlanet.OrbitalCommandStation != null && command.TargetPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI;
							}
							else
							{
								target_ally_command_station = command.TargetPlanet.OrbitalCommandStation != null && command.TargetPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI;
							}

						}

						if (must_clear || !target_ally_command_station)
							ClearCommands(true, false, false, true);
					}
					command_is_safe = true;
				}
				else
				{
					command_is_safe = true;
				}
			}
			else
			{
				// Other stances are safe only while HealthPercentAsInteger is above the retreat
				// threshold.
				if (HealthPercentAsInteger > ProcessMinorFactionNeinzulEnclaveMainThreadLogic_RetreatThresholdPercent)
					command_is_safe = true;
				else
				{
					command_is_safe = false;
				}
			}

			// When safe, a first command that is not a wormhole is dropped, so only movement
			// orders remain.
			if (command_is_safe && CurrentCommands != null && CurrentCommands.Count > 0 && CurrentCommands[0].Type != UnitCommandType.Wormhole)
				ClearCommands(true, false, false, true);
			if (CurrentCommands == null || (CurrentCommands.Count == 0 && Mat.IsPointEmpty(DestinationPoint) && command_is_safe))
			{
				// AIAlly and PlayerAlly units seek an enemy planet while healthy and an ally
				// planet once hurt; every other stance seeks an ally planet.
				bool findAllyPlanet;
				if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly)
				{
					if (HealthPercentAsInteger > ProcessMinorFactionNeinzulEnclaveMainThreadLogic_RetreatThresholdPercent)
						findAllyPlanet = false;//find an enemy planet
					else
						findAllyPlanet = true;
				}
				else if (UnitData.Immutable.MinorFactionStance == MinorFactionStance.PlayerAlly)
				{
					if (HealthPercentAsInteger > ProcessMinorFactionNeinzulEnclaveMainThreadLogic_RetreatThresholdPercent)
						findAllyPlanet = false;//find an enemy planet
					else
						findAllyPlanet = true;
				}
				else
				{
					findAllyPlanet = true;
				}


				ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Clear();
				ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Add(CurrentPlanet);
				Planet target_of_the_day = null;
				// A breadth-first search over planet links, with the list growing while it is
				// iterated. A match stops the search 70 times in 100; otherwise later matches
				// replace it. Once a match exists, only matching planets expand their neighbours.
				for (int i = 0; i < ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Count; i++)
				{
					Planet hopPlanet = ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList[i];
					bool this_one_is_a_match = false;
					if(hopPlanet.OrbitalCommandStation != null)
					{
						// An AI ally's allies are the AI's planets, as in the route check above.
						if (findAllyPlanet != (UnitData.Immutable.MinorFactionStance == MinorFactionStance.AIAlly))
							this_one_is_a_match = hopPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI;
						else
							this_one_is_a_match = hopPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI;
					}
					if (this_one_is_a_match)
					{
						target_of_the_day = hopPlanet;
						if (Game.Instance.GameRandomSim.Next(0, 100) < 70) break;//most of the time, but it hops around sometimes
					}
					
					if (target_of_the_day == null || this_one_is_a_match)
					{
						for (int j = 0; j < hopPlanet.LinkedPlanets.Count; j++)
						{
							Planet linked = hopPlanet.LinkedPlanets[j];
							if (!ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Contains(linked))
								ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Add(linked);
						}
					}
					
				}
				// Clears the shared list so that no stale planets are left for the next caller.
				ProcessMinorFactionNeinzulEnclaveMainThreadLogic_tempPlanetList.Clear();

				if (target_of_the_day != null)
				{
					
					List<Planet> path = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(CurrentPlanet, target_of_the_day, UnitData.PlayerNumber, false, false, false, false, false);
					foreach (Planet wormholePlanet in path)
					{
						UnitCommand command = UnitCommand.Create();
						command.Fill(UnitCommandType.Wormhole, new object[]{ wormholePlanet.PlanetNumber, 0,0,0 });
						AddCommand(command, false, false);
					}
				}
			}
		}
	}
	/// <summary>
	/// Only PlayerAlly and EnemyToAll units without a CoordinatingShip chase. While the first
	/// command is a wormhole, nothing is recalculated, so the current route runs on.
	/// </summary>
	public void ProcessGalaxyWideChaseLogicForNonAIUnits()
	{
		if(TargetOfGalaxyWideChase == null || CurrentPlanet == null) return;

		if (UnitData.Immutable.MinorFactionStance != MinorFactionStance.PlayerAlly && UnitData.Immutable.MinorFactionStance != MinorFactionStance.EnemyToAll)
			return;

		if (CoordinatingShip != null) return;//only top level control should figure this out

		bool ForOrbitalCommandStations;
		List<ForegroundObject> guard_posts = CurrentPlanet.FgAICommandShieldingGuardPosts;
		bool use_guard_posts = guard_posts.Count > 0;
		if(CurrentCommands != null && CurrentCommands.Count > 0 && CurrentCommands[0].Type == UnitCommandType.Wormhole)
		{
		}
		else
		{
			// Guard posts are targeted instead when the planet has any and the chased unit is a
			// command station.
			ForOrbitalCommandStations = use_guard_posts && TargetOfGalaxyWideChase.UnitData.Immutable.ShipType == ShipType.Command_Station;

			if (TargetOfGalaxyWideChase.CurrentPlanet != null && TargetOfGalaxyWideChase.CurrentPlanet == CurrentPlanet)
			{//arrived
				if (ForOrbitalCommandStations)
				{
					// Keeps attacking a target that provides external invincibility for AI command
					// stations instead of retargeting.
					if (ObjectToKill != null && ObjectToKill.UnitData.Immutable.AIProvidesExternalInvincibilityForAICommandStations) return;

					ForegroundObject bestTarget = null;
					int bestValue = 0;
					// Picks the guard post nearest by VeryBasicWrongRange; on a tie the first one
					// in the list wins.
					for (int i = 0; i < guard_posts.Count; i++)
					{
						ForegroundObject candidate = guard_posts[i];
						int range = Mat.VeryBasicWrongRange(LocationCenter, candidate.LocationCenter);
						if (bestTarget == null || range < bestValue)
						{
							bestTarget = candidate;
							bestValue = range;
						}
					}

					if (bestTarget != null)
					{
						ClearCommands(true, false, false, true);

						UnitCommand command = UnitCommand.Create();
						command.Fill(UnitCommandType.Attack, new object[]{ bestTarget.FGObjectNumber, 0,0,0,0 });
						AddCommand(command, false, false);
					}
				}
				else
				{
					// Gives no new order if the chased unit is already the kill target or is fully
					// cloaked.
					if (ObjectToKill != null && ObjectToKill == TargetOfGalaxyWideChase) return;
					if (TargetOfGalaxyWideChase.CloakingLevel == CloakingLevel.Full) return;
					ClearCommands(true, false, false, true);

					UnitCommand command = UnitCommand.Create();
					command.Fill(UnitCommandType.Attack, new object[]{ TargetOfGalaxyWideChase.FGObjectNumber, 0,0,0,0 });
					AddCommand(command, false, false);
				}

				return; //don't recalculate the path
			}
			else
			{
				if (CoordinatingShip != null) return;

				// Existing commands are cleared after the path is found, and each planet on the
				// path becomes a wormhole command.
				List<Planet> path = Game.Instance.FindShortestPathBetweenPlanetsSimOrNonSim(CurrentPlanet, TargetOfGalaxyWideChase.CurrentPlanet, UnitData.PlayerNumber, false, true, false, false, false);

				ClearCommands(true, false, false, true);
				foreach (Planet wormholePlanet in path)
				{
					UnitCommand command = UnitCommand.Create();
					command.Fill(UnitCommandType.Wormhole, new object[]{ wormholePlanet.PlanetNumber, 0,0,0 });
					AddCommand(command, false, false);
				}
			}
		}

	}
	/// <summary>
	/// A breadth-first search from the current planet for planets with a non-AI command station.
	/// Each match stops the search 50 times in 100; otherwise the search goes on and later matches
	/// replace it. TargetOfGalaxyWideChase changes only if some match is found.
	/// </summary>
	public void TryToFindHumanCommandStationToChase()
	{
		if(CurrentPlanet == null) return;
		TryToFindHumanCommandStationToChase_tempList.Clear();
		TryToFindHumanCommandStationToChase_tempList.Add(CurrentPlanet);
		Planet target_of_the_day = null;
		for (int i = 0; i < TryToFindHumanCommandStationToChase_tempList.Count; i++)
		{
			Planet hopPlanet = TryToFindHumanCommandStationToChase_tempList[i];
			if (hopPlanet.OrbitalCommandStation != null && hopPlanet.OrbitalCommandStation.UnitData.Player.Type != PlayerType.AI)
			{
				target_of_the_day = hopPlanet;
				if (Game.Instance.GameRandomSim.Next(0, 100) < 50) break;
			}
			for (int j = 0; j < hopPlanet.LinkedPlanets.Count; j++)
			{
				Planet linked = hopPlanet.LinkedPlanets[j];
				if (!TryToFindHumanCommandStationToChase_tempList.Contains(linked))
					TryToFindHumanCommandStationToChase_tempList.Add(linked);
			}
		}
		if(target_of_the_day != null) TargetOfGalaxyWideChase = target_of_the_day.OrbitalCommandStation;
		TryToFindHumanCommandStationToChase_tempList.Clear();
	}
}
