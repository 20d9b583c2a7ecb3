/*
 * Runs a chain of one-on-one test fights between ship types and records how each one ends.
 * StartExportUnitRelativeChart builds the type list and resets the shared state.
 * StartNextUnitRelativeFight then moves the attacker/defender index pair on and places the two
 * ships. CheckExportUnitRelative runs on every simulation step: it ends a fight once one side is
 * gone or time runs out, stores a result, removes survivors and starts the next pair. The two
 * indexes and the two placed objects are the state these methods share, and the chain stops once
 * the attacker index runs past the end of the list.
 */
using System;
using System.Collections.Generic;

public partial class Game {
    /// <summary>
    /// Both indexes point into this one list, so every type meets every type, itself included.
    /// </summary>
    private readonly List<ForegroundObjectType> unitRelativeTypes = new List<ForegroundObjectType>();
    private int unitRelativeAttackerIndex = 0;
    private int unitRelativeDefenderIndex = 0;
    private int unitRelativeFightStartGameSecond = 0;
    private ForegroundObject unitRelativeAttacker = null;
    private ForegroundObject unitRelativeDefender = null;

    #region unit relative chart export
    /// <summary>
    /// Fights one ship of every armed mobile type of player 0 against one ship of every mobile
    /// type of the first AI, pair by pair on the first planet, timing each fight up to
    /// MAX_RELATIVE_TIME game seconds. FinishExportUnitRelativeChart writes the results.
    /// </summary>
    public void StartExportUnitRelativeChart( bool IncludeUnarmedDefenders ) {
        // The fights need planets[0], and a second start while one is running would reset the
        // indexes mid-chain.
        if ( this.planets.Count == 0 || this.IsExportingUnitRelativeChart ) return;
        this.unitRelativeTypes.Clear();
        foreach ( ForegroundUnitType unitType in this.players[0].UnitTypes ) {
            // Null entries and types that cannot move never enter the list.
            if ( unitType == null || unitType.MoveSpeed <= 0 ) continue;
            // Unarmed types enter only when asked; they can still defend but are skipped as
            // attackers in StartNextUnitRelativeFight.
            if ( unitType.AttackPower > 0 || IncludeUnarmedDefenders )
                this.unitRelativeTypes.Add( unitType.Immutable.Type );
        }
        this.UnitRelativeStrengthResults.Clear();
        this.UnitRelativeHasFinished = false;
        this.UnitTypesCoreIndex = 0;
        this.UnitTypesNumberOfCores = 1;
        this.unitTypesForExportTimer = this.MapRandomSeed;
        this.unitRelativeAttackerIndex = 0;
        // Starting at -1 makes the first increment in StartNextUnitRelativeFight give the pair (0,
        // 0).
        this.unitRelativeDefenderIndex = -1;
        this.IsExportingUnitRelativeChart = true;
        this.DebugText = "Exporting unit relative chart...";
        this.StartNextUnitRelativeFight();
    }

    /// <summary>
    /// Runs each simulation step during the export. A fight ends when one side is gone or time is
    /// up; its result is kept and the next pair is placed.
    /// </summary>
    public void CheckExportUnitRelative() {
        // A side counts as gone when it failed to spawn (null), has no health left, or is already
        // marked for removal.
        bool attackerAlive = this.unitRelativeAttacker != null && this.unitRelativeAttacker.Health > 0 && !this.unitRelativeAttacker.ToBeRemoved;
        bool defenderAlive = this.unitRelativeDefender != null && this.unitRelativeDefender.Health > 0 && !this.unitRelativeDefender.ToBeRemoved;
        int timeTaken = this.GameSecond - this.unitRelativeFightStartGameSecond;
        if ( attackerAlive && defenderAlive && timeTaken < MAX_RELATIVE_TIME )
            return;
        UnitRelativeStrengthResult result = new UnitRelativeStrengthResult( this.unitRelativeTypes[this.unitRelativeAttackerIndex], this.unitRelativeTypes[this.unitRelativeDefenderIndex] );
        result.TimeTaken = timeTaken;
        result.ShipsRemaining = attackerAlive ? 1 : 0;
        // Integer percent: 350 of 1000 health gives 35; a lost attacker gives 0.
        result.HealthPercentRemaining = attackerAlive ? this.unitRelativeAttacker.Health * 100 / this.unitRelativeAttacker.UnitData.MaxHealth : 0;
        this.UnitRelativeStrengthResults.Add( result );
        // Only survivors are removed here; the ones already dead or marked are left to the usual
        // removal.
        if ( attackerAlive ) this.RemoveFgObject( this.unitRelativeAttacker, false );
        if ( defenderAlive ) this.RemoveFgObject( this.unitRelativeDefender, false );
        this.StartNextUnitRelativeFight();
    }

    private void StartNextUnitRelativeFight() {
        // With three types, the pair (0, 2) steps to (1, 0).
        this.unitRelativeDefenderIndex++;
        if ( this.unitRelativeDefenderIndex >= this.unitRelativeTypes.Count ) {
            this.unitRelativeDefenderIndex = 0;
            this.unitRelativeAttackerIndex++;
        }
        // The unit type is looked up in player 0's array by the type's numeric value, and
        // attackers without attack power are passed over.
        while ( this.unitRelativeAttackerIndex < this.unitRelativeTypes.Count &&
                this.players[0].UnitTypes[(int)this.unitRelativeTypes[this.unitRelativeAttackerIndex]].AttackPower <= 0 )
            this.unitRelativeAttackerIndex++;
        if ( this.unitRelativeAttackerIndex >= this.unitRelativeTypes.Count ) {
            // The flag is cleared before FinishExportUnitRelativeChart runs, so
            // CheckExportUnitRelative is no longer driven by a finished chain.
            this.IsExportingUnitRelativeChart = false;
            this.unitRelativeAttacker = null;
            this.unitRelativeDefender = null;
            this.FinishExportUnitRelativeChart();
            return;
        }
        Planet planet = this.planets[0];
        int defenderPlayer = 8;
        // The attacker belongs to player 0 and the defender to player 8, placed at x -2000 and
        // +2000, which puts them 4000 apart.
        this.unitRelativeAttacker = this.AddFgObject( this.GetNextFGObjectNumber(), -2000, 0, planet, this.unitRelativeTypes[this.unitRelativeAttackerIndex], 0,
            false, false, false, false, true, true, true );
        this.unitRelativeDefender = this.AddFgObject( this.GetNextFGObjectNumber(), 2000, 0, planet, this.unitRelativeTypes[this.unitRelativeDefenderIndex], defenderPlayer,
            false, false, false, false, true, true, true );
        // If either spawn fails, no kill order is given; the next check sees the null side as gone
        // and records the fight at once.
        if ( this.unitRelativeAttacker != null && this.unitRelativeDefender != null )
            this.unitRelativeAttacker.SetObjectToKill( this.unitRelativeDefender, true, "export", false );
        // TimeTaken in the result is measured from here.
        this.unitRelativeFightStartGameSecond = this.GameSecond;
    }
    #endregion
}
