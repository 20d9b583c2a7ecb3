/// <summary>
/// Story order, as SpecialLogic_FallenSpire's city hub switch lists it; that file compares stage numbers
/// (10, 27, 31, 32, 33), so the values must stay in this order. FallenSpireCampaignFinished comes after the last stage.
/// </summary>
public enum FallenSpireStoryStage
{
    StoryNotActive,
    SurveyInitialSignal,
    SurveyForFirstShard,
    RecoverFirstShard,
    SurveyForRefugeeShipSignal,
    SurveyForRefugeeShip,
    RecoverRefugeeShip,
    SurveyForFirstCityShardSignal,
    SurveyForFirstCityShard,
    RecoverFirstCityShard,
    BuildFirstCityToLevel2,
    SurveyForSecondCityShardSignal,
    SurveyForSecondCityShard,
    RecoverSecondCityShard,
    BuildSecondCity,
    SurveyForThirdCityShardSignal,
    SurveyForThirdCityShard,
    RecoverThirdCityShard,
    BuildThirdCity,
    SurveyForFourthCityShardSignal,
    SurveyForFourthCityShard,
    RecoverFourthCityShard,
    BuildFourthCity,
    SurveyForFifthCityShardSignal,
    SurveyForFifthCityShard,
    RecoverFifthCityShard,
    BuildFifthCity,
    BuildGalacticCapitol,
    SurveyForCoreShardSignal,
    SurveyForCoreShard,
    RecoverCoreShard,
    BuildExoGalacticTransceiver,
    EstablishExoGalacticTransit,
    FinalShowdown,
    FallenSpireCampaignFinished
}
