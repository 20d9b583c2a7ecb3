/*
 * Records the outcome of a matchup between an attacking and a defending unit type. It stores the
 * time taken, the health percent remaining and the ships remaining. It saves as one
 * comma-separated line of five integers and loads back from such a line.
 */
using System;
using System.Text;

public class UnitRelativeStrengthResult
{
    public ForegroundObjectType AttackingType = ForegroundObjectType.None;
    public ForegroundObjectType DefendingType = ForegroundObjectType.None;
    public int TimeTaken = 0;
    public int HealthPercentRemaining = 0;
    public int ShipsRemaining = 0;

    public UnitRelativeStrengthResult(ForegroundObjectType AttackingType, ForegroundObjectType DefendingType)
    {
        this.AttackingType = AttackingType;
        this.DefendingType = DefendingType;
    }

    #region Save/Load
    #region CreateStateString
    /// <summary>
    /// Puts a line break before the record unless the builder is empty, so that successive records
    /// share one string one per line. For example, it writes "2,5,120,40,3", with enum values cast
    /// to int.
    /// </summary>
    public void CreateStateString(StringBuilder Builder)
    {
        if (Builder.Length > 0)
            Builder.AppendLine();
        Builder.Append(((int)this.AttackingType).ToString());
        Builder.Append(",");
        Builder.Append(((int)this.DefendingType).ToString());
        Builder.Append(",");
        Builder.Append(TimeTaken.ToString());
        Builder.Append(",");
        Builder.Append(HealthPercentRemaining.ToString());
        Builder.Append(",");
        Builder.Append(ShipsRemaining.ToString());
    }
    #endregion
    #region CreateFromStateString
    /// <summary>
    /// Expects exactly the five-field order written above. An empty string returns null, and fields
    /// are parsed with Convert.ToInt32.
    /// </summary>
    public static UnitRelativeStrengthResult CreateFromStateString(String StateString)
    {
        if (StateString == "")
            return null;

        String[] parts = StateString.Split(',');
        UnitRelativeStrengthResult toReturn = new UnitRelativeStrengthResult((ForegroundObjectType)Convert.ToInt32(parts[0]), (ForegroundObjectType)Convert.ToInt32(parts[1]));
        toReturn.TimeTaken = Convert.ToInt32(parts[2]);
        toReturn.HealthPercentRemaining = Convert.ToInt32(parts[3]);
        toReturn.ShipsRemaining = Convert.ToInt32(parts[4]);
        return toReturn;
    }
    #endregion
    #endregion
}
