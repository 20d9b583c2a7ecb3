/// <summary>
/// Lists the achievements; LENGTH, the last value, equals how many come before it, here five.
/// </summary>
public enum AchievementType
{
    EXP6_WonViaExodianBlade_Gold,
    EXP6_DestroyedAIHWWithNomad_Gold,
    ExtremeKSaver_Ingame_Gold,
    MaxedOutResources_Ingame_Gold,
    EXP3_IHaveABadFeelingAboutThis_Bronze,
    LENGTH
}
