using System.Collections.Generic;

/// <summary>
/// One entry per offroad scenario type. Lookup is indexed by the type's value; WorkingList is the
/// shared list of types a new scenario may be picked from.
/// </summary>
public class OffroadScenarioTypeData
{
    /// <summary>
    /// Set to a scenario type to balance-test that scenario; ScenarioNotYetSelected means no test
    /// is running.
    /// </summary>
    public static readonly OffroadScenarioType TESTING_THIS_SCENARIO_TYPE = OffroadScenarioType.ScenarioNotYetSelected;

    public readonly OffroadScenarioType Type;
    /// <summary>Win count a balance test of this scenario assumes.</summary>
    public readonly int TestOnly_BalanceTestAssumeThisManyPreviousWins = 0;

    public static readonly OffroadScenarioTypeData[] Lookup = new OffroadScenarioTypeData[(int)OffroadScenarioType.Length];
    public static readonly List<OffroadScenarioTypeData> WorkingList = new List<OffroadScenarioTypeData>();

    private OffroadScenarioTypeData(OffroadScenarioType Type)
    {
        this.Type = Type;
    }

    public static void Initialize()
    {
        if (Lookup[0] != null)
            return;
        for (OffroadScenarioType type = OffroadScenarioType.ScenarioNotYetSelected; type < OffroadScenarioType.Length; type++)
            Lookup[(int)type] = new OffroadScenarioTypeData(type);
    }

    /// <summary>
    /// Before the game every offroad planet gets a scenario not yet selected; its type is picked
    /// when a hero arrives, from the real types the game does not have yet (any real type while
    /// duplicates are allowed).
    /// </summary>
    public static void FillWorkingList(bool IsForPreGame)
    {
        WorkingList.Clear();
        if (IsForPreGame)
        {
            WorkingList.Add(Lookup[(int)OffroadScenarioType.ScenarioNotYetSelected]);
            return;
        }
        for (int i = 0; i < Lookup.Length; i++)
        {
            if (Lookup[i].Type == OffroadScenarioType.ScenarioNotYetSelected)
                continue;
            if (!OffroadScenarioLogic.Instance.AllowDuplicateScenarios && OffroadScenarioLogic.Instance.GetDoesGameAlreadyHaveScenarioOfType(Lookup[i].Type))
                continue;
            WorkingList.Add(Lookup[i]);
        }
    }
}
