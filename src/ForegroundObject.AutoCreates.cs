/*
 * Decides whether a unit counts as hostile to the human team, spawns the units a ship is set to
 * auto-create, and keeps per-player "foldout" units on a planet in line with the players who
 * should have them. The auto-create method turns each batch into game commands that only the host
 * requests. It creates inside the ship while it lives and at its position on the planet when it is
 * dying. The foldout method scans the current planet's FgFoldouts into the shared
 * workingPlayerHasThisFoldoutOnThisPlanet array. It then buys missing foldouts through
 * Cheats.BuyShip and kills duplicate or unwanted ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class ForegroundObject {
    /// <summary>
    /// A minor faction's stance overrides the player number; a stance not listed in the switch
    /// falls through to that same check.
    /// </summary>
    public bool GetEffectiveIsHostileToHumanTeam() {
        if (this.ActionStatus == global::ActionStatus.MinorFaction) {
            switch (this.UnitData.Immutable.MinorFactionStance) {
                case MinorFactionStance.PlayerAlly:
                case MinorFactionStance.AllyToAll:
                    return false;
                case MinorFactionStance.EnemyToAll:
                case MinorFactionStance.AIAlly:
                    return true;
            }
        }
        // Player numbers 8 and up count as hostile, so a unit owned by player 8 with no
        // minor-faction override returns true.
        return this.UnitData.PlayerNumber >= 8;
    }

    /// <summary>
    /// Every configured entry spawns batchSize units, while the category list spawns one batch of a
    /// single randomly chosen type.
    /// </summary>
    private void DoOneExecutionOfAutoCreatesInsideLogic(Boolean ThisShipIsInProcessOfDying, Planet Planet) {
        int batchSize = this.UnitData.Immutable.AutoCreatesInsideBatchSize;

        //Scale the batch size by the stored build points, used as a multiplier
        if (this.UnitData.Immutable.GainsBuildPointsWhenTakesDamage) { //This is imperfect, since it will also scale up if they gain build points without being
            //fired upon.
            if (this.InternalBuildPoints > this.UnitData.AutoCreateAtBuildPointCount && this.UnitData.AutoCreateAtBuildPointCount > 0) {
                // Worked example: a batch size of 2, 35 build points and a threshold of 10 give a
                // multiplier of 3 (integer division), so 6 units per entry.
                int multiplier = this.InternalBuildPoints / this.UnitData.AutoCreateAtBuildPointCount;
                if (multiplier >= 1)
                    batchSize *= multiplier;
            }
        }

        if (this.UnitData.Immutable.AutoCreatesInside.Count > 0) {
            foreach (Pair<TechType, ForegroundObjectType> AutoCreatesInside in this.UnitData.Immutable.AutoCreatesInside) {
                // A LeftItem of TechType.None means no tech is required, and AI players skip the
                // tech check entirely.
                if (AutoCreatesInside.LeftItem != TechType.None && this.UnitData.Player.Type != PlayerType.AI && !this.UnitData.Player.UnlockedTechTypes.Contains(AutoCreatesInside.LeftItem))
                    continue;
                for (int i = 0; i < batchSize; i++) {
                    // Commands are requested only when IsGameHostNonSim is true; on any other
                    // instance the loop runs without effect.
                    if (Game.Instance.IsGameHostNonSim) {
                        // A living ship gets the unit inside itself by FGObjectNumber, while a
                        // dying ship has it bought for its owner on Planet at its centre position.
                        if (!ThisShipIsInProcessOfDying) {
                            GameCommand autoCreateCommand = GameCommand.Create(GameCommandType.AutoCreateUnitInside, false);
                            autoCreateCommand.Fill(new object[] { -1, this.FGObjectNumber, (int)AutoCreatesInside.RightItem });
                            Game.Instance.RequestGameCommand(autoCreateCommand);
                        } else {
                            GameCommand gameCommand = GameCommand.Create(GameCommandType.AIBuyShip, false);
                            gameCommand.Fill(new object[] { -1, (int)AutoCreatesInside.RightItem, this.UnitData.PlayerNumber, Planet.PlanetNumber, this.LocationCenter.X, this.LocationCenter.Y, -33 });
                            Game.Instance.RequestGameCommand(gameCommand);
                        }
                    }
                }
            }
        }

        //Lastly, is the BuyCategory overload for this unit
        if (this.UnitData.Immutable.AutoCreatesOneFromCategoryInside.Count > 0) {
            // Only categories whose tech gate passes, under the same rule as above, go into the
            // random pick.
            List<BuyCategory> availableCategories = new List<BuyCategory>();
            foreach (Pair<TechType, BuyCategory> AutoCreatesInside in this.UnitData.Immutable.AutoCreatesOneFromCategoryInside) {
                if (AutoCreatesInside.LeftItem != TechType.None && this.UnitData.Player.Type != PlayerType.AI && !this.UnitData.Player.UnlockedTechTypes.Contains(AutoCreatesInside.LeftItem))
                    continue;

                availableCategories.Add(AutoCreatesInside.RightItem);
            }

            if (availableCategories.Count > 0) {
                // The category and then its subtype are each chosen uniformly with GameRandomSim,
                // and the whole batch uses that one type.
                BuyCategory selectedCategory = availableCategories[Game.Instance.GameRandomSim.Next(0, availableCategories.Count)];
                // AIBuyCategoriesBase is indexed by the enum value cast to int.
                Buy buy = this.UnitData.Player.AIBuyCategoriesBase[(int)selectedCategory];
                if (buy != null && buy.SubTypes != null && buy.SubTypes.Count > 0) {
                    ForegroundObjectType type = buy.SubTypes[Game.Instance.GameRandomSim.Next(0, buy.SubTypes.Count)];
                    if (type != ForegroundObjectType.None) {
                        for (int i = 0; i < batchSize; i++) {
                            if (Game.Instance.IsGameHostNonSim) {
                                if (!ThisShipIsInProcessOfDying) {
                                    GameCommand autoCreateCommand = GameCommand.Create(GameCommandType.AutoCreateUnitInside, false);
                                    autoCreateCommand.Fill(new object[] { -1, this.FGObjectNumber, (int)type });
                                    Game.Instance.RequestGameCommand(autoCreateCommand);
                                } else {
                                    GameCommand gameCommand = GameCommand.Create(GameCommandType.AIBuyShip, false);
                                    gameCommand.Fill(new object[] { -1, (int)type, this.UnitData.PlayerNumber, Planet.PlanetNumber, this.LocationCenter.X, this.LocationCenter.Y, -33 });
                                    Game.Instance.RequestGameCommand(gameCommand);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each configured foldout type, leaves at most one per player on the current planet, one
    /// for each player who should have it and none for any other.
    /// </summary>
    private void EnsureOneFoldoutPerHumanPlayerForCapturable() { //Necessary for multiplayer campaigns, especially saves
        if (this.CurrentPlanet == null || this.UnitData.Player.Type == PlayerType.AI) //the Planet will be null between Create and Add, so this function must be safe to call then.
            return;   //Also, the player will not be set before CreateStructureFromPartial has been called, so it'll break if you use that.

        //First up, our 'per player' framework
        foreach (Pair<TechType, ForegroundObjectType> entry in this.UnitData.Immutable.FoldsOutIntoOneOfThesePerExtraPlayerOnceCaptured) {
            if (entry.RightItem == ForegroundObjectType.None)
                continue;

            //Second up, allow the hidden foldouts to opt to also not show up in certain circumstances
            bool skipIfPlayerNumberMatches = false;
            // With no tech gate the owner is skipped and other eligible players get one; with an
            // unlocked tech gate only the owner gets one.
            bool skipIfPlayerNumberDoesNotMatch = true;
            if (entry.LeftItem != TechType.None) {
                if (!this.UnitData.Player.UnlockedTechTypes.Contains(entry.LeftItem))
                    continue;
                skipIfPlayerNumberMatches = true;
                skipIfPlayerNumberDoesNotMatch = false;
            }

            ForegroundObjectType unitTypeToCheckFor = entry.RightItem;
            // workingPlayerHasThisFoldoutOnThisPlanet is shared state indexed by player number, so
            // it is cleared before each scan and again afterwards to leave no stale references.
            for (int i = 0; i < workingPlayerHasThisFoldoutOnThisPlanet.Length; i++)
                workingPlayerHasThisFoldoutOnThisPlanet[i] = null;
            // The first foldout found for a player is kept and any later one of the same type and
            // player is killed as a duplicate.
            for (int i = 0; i < this.CurrentPlanet.FgFoldouts.Count; i++) {
                ForegroundObject fg = this.CurrentPlanet.FgFoldouts[i];
                if (fg.UnitData.Immutable.Type == unitTypeToCheckFor) {
                    if (workingPlayerHasThisFoldoutOnThisPlanet[fg.UnitData.PlayerNumber] == null)
                        workingPlayerHasThisFoldoutOnThisPlanet[fg.UnitData.PlayerNumber] = fg;
                    else //this is definitely a duplicate
                        fg.Die(DeathCause.ExcessOrOrphanFoldoutBeingRemoved, null); //so slay it
                }
            }
            // Example without a tech gate: owner 1 and eligible players 2 and 3 give foldouts for
            // 2 and 3, while an existing one for player 1 is killed.
            for (int index = 0; index < Game.Instance.players.Length; index++) {
                Player p = Game.Instance.players[index];
                bool shouldBeHere;
                if (!skipIfPlayerNumberMatches && p.Number == this.UnitData.PlayerNumber)
                    shouldBeHere = false;
                else if (!skipIfPlayerNumberDoesNotMatch && p.Number != this.UnitData.PlayerNumber)
                    shouldBeHere = false;
                else if (!p.GetIsEligibleForFoldouts())
                    shouldBeHere = false;
                else
                    shouldBeHere = true;
                // A player who should have a foldout but has none gets one bought at this unit's
                // location; a player who should not have one loses it.
                if (shouldBeHere && workingPlayerHasThisFoldoutOnThisPlanet[p.Number] == null)
                    Cheats.BuyShip(unitTypeToCheckFor, p.Number, this.CurrentPlanet.PlanetNumber, this.LocationCenter, -35);
                else if (!shouldBeHere && workingPlayerHasThisFoldoutOnThisPlanet[p.Number] != null)
                    workingPlayerHasThisFoldoutOnThisPlanet[p.Number].Die(DeathCause.ExcessOrOrphanFoldoutBeingRemoved, null);
            }
            for (int i = 0; i < workingPlayerHasThisFoldoutOnThisPlanet.Length; i++)
                workingPlayerHasThisFoldoutOnThisPlanet[i] = null;
        }

        //Lastly, the 'per player' framework, but only for non-player areas
        if (this.UnitData.Immutable.FoldsOutIntoOneOfThesePerPlayerInWonOffroadSpace != ForegroundObjectType.None) {
            // Because this flag is true, the checks below reduce shouldBeHere to
            // GetIsEligibleForFoldouts, with the owner included.
            bool skipIfPlayerNumberMatches = true;
            ForegroundObjectType unitTypeToCheckFor = this.UnitData.Immutable.FoldsOutIntoOneOfThesePerPlayerInWonOffroadSpace;

            // Same clearing of the shared array as in the per-entry loop above.
            for (int i = 0; i < workingPlayerHasThisFoldoutOnThisPlanet.Length; i++)
                workingPlayerHasThisFoldoutOnThisPlanet[i] = null;
            // Duplicates of the offroad foldout type are removed the same way, keeping the first
            // one seen per player.
            for (int i = 0; i < this.CurrentPlanet.FgFoldouts.Count; i++) {
                ForegroundObject fg = this.CurrentPlanet.FgFoldouts[i];
                if (fg.UnitData.Immutable.Type == unitTypeToCheckFor) {
                    if (workingPlayerHasThisFoldoutOnThisPlanet[fg.UnitData.PlayerNumber] == null)
                        workingPlayerHasThisFoldoutOnThisPlanet[fg.UnitData.PlayerNumber] = fg;
                    else //this is definitely a duplicate
                        fg.Die(DeathCause.ExcessOrOrphanFoldoutBeingRemoved, null); //so slay it
                }
            }
            for (int index = 0; index < Game.Instance.players.Length; index++) {
                Player p = Game.Instance.players[index];
                Boolean shouldBeHere;
                if ((skipIfPlayerNumberMatches || p.Number != this.UnitData.PlayerNumber) && p.GetIsEligibleForFoldouts())
                    shouldBeHere = true;
                else if ((!skipIfPlayerNumberMatches && p.Number == this.UnitData.PlayerNumber || !p.GetIsEligibleForFoldouts()))
                    shouldBeHere = false;
                else
                    shouldBeHere = true;
                // Reconciles the offroad foldout the same way as the per-entry loop: buy if
                // missing, kill if unwanted.
                if (shouldBeHere && workingPlayerHasThisFoldoutOnThisPlanet[p.Number] == null)
                    Cheats.BuyShip(unitTypeToCheckFor, p.Number, this.CurrentPlanet.PlanetNumber, this.LocationCenter, -35);
                else if (!shouldBeHere && workingPlayerHasThisFoldoutOnThisPlanet[p.Number] != null)
                    workingPlayerHasThisFoldoutOnThisPlanet[p.Number].Die(DeathCause.ExcessOrOrphanFoldoutBeingRemoved, null);
            }
            // Clearing again leaves the shared array empty for the next caller.
            for (int i = 0; i < workingPlayerHasThisFoldoutOnThisPlanet.Length; i++)
                workingPlayerHasThisFoldoutOnThisPlanet[i] = null;
        }
    }
}
