using System;
using System.Collections.Generic;

/// <summary>
/// An achievement the local profile can earn. Its level comes from the end of its type name
/// (_Gold, _Silver, otherwise bronze), its texts from the language entries Achievement_TYPE_Name
/// and Achievement_TYPE_Description. Completing one records the date in the profile and saves it.
/// </summary>
public class Achievement
{
    private static Dictionary<AchievementType, Achievement> achievements = null;

    public readonly AchievementType Type;
    public readonly AchievementLevel Level;
    public readonly bool IsToBeDisplayed = true;
    private readonly Func<bool> isSatisfied;

    private Achievement( AchievementType Type, Func<bool> IsSatisfied )
    {
        this.Type = Type;
        string name = Type.ToString();
        this.Level = name.EndsWith( "_Gold" ) ? AchievementLevel.Gold : name.EndsWith( "_Silver" ) ? AchievementLevel.Silver : AchievementLevel.Bronze;
        this.isSatisfied = IsSatisfied;
    }

    public string Name { get { return Language.Current.GetValue( "Achievement_" + Type + "_Name" ); } }
    public string Description { get { return Language.Current.GetValue( "Achievement_" + Type + "_Description" ); } }
    public string OrderName { get { return Type.ToString(); } }

    /// <summary>
    /// Every achievement type with the test that tells it is earned; the expansion ones are
    /// marked complete by the code that sees them happen.
    /// </summary>
    public static Dictionary<AchievementType, Achievement> Achievements
    {
        get
        {
            if ( achievements == null )
            {
                achievements = new Dictionary<AchievementType, Achievement>();
                for ( AchievementType type = (AchievementType)0; type < AchievementType.LENGTH; type++ )
                    achievements[type] = new Achievement( type, null );
                achievements[AchievementType.ExtremeKSaver_Ingame_Gold] = new Achievement( AchievementType.ExtremeKSaver_Ingame_Gold, HasKnowledgeForEveryLockedTech );
                achievements[AchievementType.MaxedOutResources_Ingame_Gold] = new Achievement( AchievementType.MaxedOutResources_Ingame_Gold, () =>
                    LocalPlayer.StoredMetal >= LocalPlayer.GetEffectiveResourceCap() );
                achievements[AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze] = new Achievement( AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze, () =>
                    SpecialLogic_FallenSpire.Instance.SatisfiedAchievements.Contains( AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze ) );
            }
            return achievements;
        }
    }

    private static Player LocalPlayer
    {
        get { return Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessLoggedInAs ); }
    }

    /// <summary>
    /// Knowledge banked is at least what every tech the player still lacks would cost.
    /// </summary>
    private static bool HasKnowledgeForEveryLockedTech()
    {
        Player player = LocalPlayer;
        int needed = 0;
        foreach ( Tech tech in DatabaseContent.TechPrototypes )
        {
            if ( tech != null && !tech.IsCategory && tech.Type != TechType.None && !player.UnlockedTechTypes.Contains( tech.Type ) )
                needed += tech.PurchaseCost;
        }
        return needed > 0 && player.StoredKnowledge >= needed;
    }

    public static void ImmediatelyMarkComplete( AchievementType Type )
    {
        PlayerProfile profile = Game.Instance.GameSettings.CurrentProfile;
        if ( profile == null || profile.CompletedAchievements.ContainsKey( Type ) )
            return;
        profile.CompletedAchievements[Type] = DateTime.Now;
        Game.Instance.GameSettings.SaveToDisk();
    }

    public static void CheckSpecificIngameCompletion( AchievementType Type )
    {
        Achievement achievement = Achievements[Type];
        if ( achievement.isSatisfied != null && achievement.isSatisfied() )
            ImmediatelyMarkComplete( Type );
    }

    public static void CheckAllIngameCompletion()
    {
        foreach ( AchievementType type in Achievements.Keys )
            CheckSpecificIngameCompletion( type );
    }

    /// <summary>
    /// At game over the same tests are made once more, for the state the game ended in.
    /// </summary>
    public static void CheckAllEndGameCompletion()
    {
        CheckAllIngameCompletion();
    }
}
