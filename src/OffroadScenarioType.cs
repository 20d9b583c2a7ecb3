/// <summary>
/// Lists the scenarios an offroad game can use; ScenarioNotYetSelected is 0, the default value, and
/// Length equals 10, the count of members before it.
/// </summary>
public enum OffroadScenarioType
{
    ScenarioNotYetSelected,
    HumanMinersVsHumanMarauders,
    ZenithRefugeesVsNeinzulAstridsVsDarkSpire,
    MournersArcade,
    GraySpireArcade,
    ZenithRefugeesVZenithArchitectsAndColonyShips,
    HumanRebelsRoamingEnclaveRescue,
    HumanRebelsAndNeinzulMournersVsZenithArchitectsAndDarkSpire,
    HumanMinersAndZenithRefugeesAndGraySpireVsHumanMaraudersAndNeinzulAstrids,
    BrawlRoyale,
    Length
}
