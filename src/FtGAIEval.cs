using System;
using System.Collections.Generic;
/// <summary>
/// Collects, for one attacker unit type, its best recorded result against each defender ShipType of
/// the same relative level, then ranks them so rank 1 is the class it beats most easily.
/// </summary>
public class RelativeStrengths
{
    public ForegroundObjectType AttackerType;
    private ForegroundUnitType attackerUnitType;
    public Dictionary<ShipType, RelativeStrength> AgainstTypes = new Dictionary<ShipType, RelativeStrength>();
    public List<RelativeStrength> AgainstTypesList = new List<RelativeStrength>();
    public RelativeStrengths(ForegroundObjectType AttackerType)
    {
        this.AttackerType = AttackerType;
        this.attackerUnitType = DatabaseContent.FgPrototypes[(int)AttackerType].UnitData;
    }

    /// <summary>
    /// Starships, turrets, dead attackers and runs at or past Game.MAX_RELATIVE_TIME are dropped;
    /// when two results exist for one ShipType, only the one leaving the attacker the most health
    /// is kept.
    /// </summary>
    public void AddAgainstType(ForegroundObjectType DefenderType, int AttackerHealthPercentRemaining, int AttackerTimeTaken)
    {
        if (DatabaseContent.FgPrototypes[(int)DefenderType] == null)
            return;

        ForegroundUnitType defenderUnitType = DatabaseContent.FgPrototypes[(int)DefenderType].UnitData;

        if(defenderUnitType.Immutable.IsStarship || defenderUnitType.Immutable.IsTurret)
            return;

        if (this.attackerUnitType.Immutable.RelativeShipLevel != defenderUnitType.Immutable.RelativeShipLevel)
            return;

        if (AttackerHealthPercentRemaining <= 0 || AttackerTimeTaken >= Game.MAX_RELATIVE_TIME)
            return; //it died, so it isn't a valid source to count here

        if (this.AgainstTypes.ContainsKey(defenderUnitType.Immutable.ShipType))
        {
            // An equal health result replaces the stored one, so for ties the latest call wins
            // regardless of time taken.
            if (this.AgainstTypes[defenderUnitType.Immutable.ShipType].AttackerHealthPercentRemaining > AttackerHealthPercentRemaining) //this is a worse solution than we have
                return; //no need to bother saving it
            else //it is better than the one we have, remove the old one from the list
            {
                RelativeStrength old = this.AgainstTypes[defenderUnitType.Immutable.ShipType];
                // The dictionary and the list must stay in step; removing from only one would
                // leave a stale entry that RankAgainstTypes would still number.
                this.AgainstTypes.Remove(old.DefenderType);
                this.AgainstTypesList.Remove(old);
            }
        }

        RelativeStrength RS = new RelativeStrength();
        RS.AttackerType = AttackerType;
        RS.DefenderType = defenderUnitType.Immutable.ShipType;
        RS.AttackerHealthPercentRemaining = AttackerHealthPercentRemaining;
        RS.AttackerTimeTaken = AttackerTimeTaken;
        this.AgainstTypes.Add(RS.DefenderType, RS);
        this.AgainstTypesList.Add(RS);
    }

    /// <summary>
    /// Orders by health remaining descending, then by time ascending, and numbers from 1; for
    /// example (80%, 30s), (80%, 20s), (95%, 50s) rank as 95/50 first, 80/20 second, 80/30 third.
    /// </summary>
    public void RankAgainstTypes()
    {
        this.AgainstTypesList.Sort(delegate(RelativeStrength rs1, RelativeStrength rs2)
        {
            int result = rs2.AttackerHealthPercentRemaining.CompareTo(rs1.AttackerHealthPercentRemaining); //sort highest first because more HP remaining is better
            if (result == 0) //the AHP %s were the same, so let's sort by time
                return rs1.AttackerTimeTaken.CompareTo(rs2.AttackerTimeTaken);
            return result;
        });

        int currentRank = 1;
        foreach (RelativeStrength rs in this.AgainstTypesList)
        {
            rs.Rank = currentRank++;
        }
    }
}

public class RelativeStrength
{
    public ForegroundObjectType AttackerType = ForegroundObjectType.None;
    public ShipType DefenderType = ShipType.None;
    public int AttackerHealthPercentRemaining = 0;
    public int AttackerTimeTaken = 0;
    public int Rank = 0;
}

/// <summary>
/// Mirror of RelativeStrengths from the defender's side: which attacker ShipTypes of the same level
/// can beat this defender.
/// </summary>
public class RelativeWeaknesses
{
    public ForegroundObjectType DefenderType;
    private ForegroundUnitType defenderUnitType;
    public Dictionary<ShipType, RelativeWeakness> AgainstTypes = new Dictionary<ShipType, RelativeWeakness>();
    public List<RelativeWeakness> AgainstTypesList = new List<RelativeWeakness>();
    public RelativeWeaknesses(ForegroundObjectType DefenderType)
    {
        this.DefenderType = DefenderType;
        this.defenderUnitType = DatabaseContent.FgPrototypes[(int)DefenderType].UnitData;
    }

    /// <summary>
    /// Unlike RelativeStrengths, the first result stored for an attacker ShipType is kept and later
    /// ones are ignored, however much better.
    /// </summary>
    public void AddAgainstType(ForegroundObjectType AttackerType, int AttackerHealthPercentRemaining, int AttackerTimeTaken)
    {
        if (DatabaseContent.FgPrototypes[(int)AttackerType] == null)
            return;

        ForegroundUnitType attackerUnitType = DatabaseContent.FgPrototypes[(int)AttackerType].UnitData;
        
        if (this.defenderUnitType.Immutable.RelativeShipLevel != attackerUnitType.Immutable.RelativeShipLevel)
            return;

        if (AttackerHealthPercentRemaining <= 0 || AttackerTimeTaken >= Game.MAX_RELATIVE_TIME)
            return; //it died, so it isn't a valid source to count here

        if (this.AgainstTypes.ContainsKey(attackerUnitType.Immutable.ShipType))
            return;
        
        // An Astro_Train taking exactly 60 is still counted; only times above 60 are dropped.
        if (attackerUnitType.Immutable.ShipType == ShipType.Astro_Train && AttackerTimeTaken > 60)
            return; //astrotrains can work their way up to the slow asteroids, and that's fine, but they shouldn't count for other eval purposes because they take too long an pollute the info
        if (attackerUnitType.Immutable.IsStarship || attackerUnitType.Immutable.IsTurret)
            return; //can't count these, don't make them able to build / upgrade beyond the actual caps

        RelativeWeakness RW = new RelativeWeakness();
        RW.DefenderType = this.DefenderType;
        RW.AttackerType = attackerUnitType.Immutable.ShipType;
        RW.AttackerHealthPercentRemaining = AttackerHealthPercentRemaining;
        RW.AttackerTimeTaken = AttackerTimeTaken;
        this.AgainstTypes.Add(RW.AttackerType, RW);
        this.AgainstTypesList.Add(RW);
    }

    public void RankAgainstTypes()
    {
        this.AgainstTypesList.Sort(delegate(RelativeWeakness rw1, RelativeWeakness rw2)
        {
            // Same ordering as RelativeStrengths: healthiest attacker first, faster win breaks
            // ties.
            int result = rw2.AttackerHealthPercentRemaining.CompareTo(rw1.AttackerHealthPercentRemaining); //sort highest first because more HP remaining is better
            if (result == 0) //the AHP %s were the same, so let's sort by time
                return rw1.AttackerTimeTaken.CompareTo(rw2.AttackerTimeTaken);
            return result;
        });

        int currentRank = 1;
        foreach (RelativeWeakness rw in this.AgainstTypesList)
        {
            rw.Rank = currentRank++;
        }
    }
}

public class RelativeWeakness
{
    public ForegroundObjectType DefenderType = ForegroundObjectType.None;
    public ShipType AttackerType = ShipType.None;
    public int AttackerHealthPercentRemaining = 0;
    public int AttackerTimeTaken = 0;
    public int Rank = 0;
}
