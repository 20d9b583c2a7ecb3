/// <summary>
/// AlertsWindow walks KnowledgeHacker up to LastHackerType; NoHacker is None under another name.
/// </summary>
public enum HackerType
{
    None,
    KnowledgeHacker,
    SensorHacker,
    ShipDesignHacker,
    ShipDesignCorruptor,
    ShipDesignDownloader,
    FabricatorHacker,
    AdvancedConstructorHacker,
    UnitSabotageHacker,
    NomadBeaconHacker,
    ExileSurveyHacker,
    LastHackerType,
    NoHacker = None
}
