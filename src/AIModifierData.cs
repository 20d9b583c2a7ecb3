/*
 * Builds one descriptor per AI modifier and reads its name and description from the current
 * language. It stores the descriptors in a table indexed by the modifier's integer value, and in a
 * list that leaves out deprecated entries. GetShouldBeShown decides whether a descriptor is
 * visible from the expansion it requires.
 */
using System;
using System.Collections.Generic;

public class AIModifierData
{
    public readonly AIModifier Type;
    public readonly string Name = "";
    public readonly string Description = "";

    private readonly bool IsDeprecated;
    private readonly Expansion RequiresExpansion;

    public AIModifierData(AIModifier Type)
    {
        this.Type = Type;
        // Only the deprecated modifier gets a case. It is marked deprecated so its text lookup is
        // skipped and its Name and Description stay empty. Expansion.Length marks it so that
        // GetShouldBeShown returns false.
        switch (this.Type)
        {
            case AIModifier.DeprecatedDoNotRemove_NonNebulaChampions:
                RequiresExpansion = Expansion.Length;
                IsDeprecated = true;
                break;
        }

        if (!IsDeprecated)
        {
            Name = Language.Current.GetValue("AIModifier_Name_" + Type.ToString());
            Description = Language.Current.GetValue("AIModifier_Desc_" + Type.ToString());
        }
    }

    public static readonly AIModifierData[] Dictionary = new AIModifierData[11];
    public static readonly List<AIModifierData> List = new List<AIModifierData>();
    public static void Initialize()
    {
        // Walks upward from Schizophrenic while the integer value is below 11, the Dictionary
        // length; deprecated entries still fill their slot.
        for (AIModifier Modifier = AIModifier.Schizophrenic; (int)Modifier < 11; Modifier++)
        {
            AIModifierData Data = new AIModifierData(Modifier);
            if (!Data.IsDeprecated)
                List.Add(Data);
            Dictionary[(int)Modifier] = Data;
        }
    }
    public bool GetShouldBeShown()
    {
        if (RequiresExpansion == Expansion.None)
            return true;
        else if (RequiresExpansion == Expansion.Length)
            return false;
        else if (Game.Instance.Options.EnabledExpansions[(int)RequiresExpansion])
            return true;
        return false;
    }
}
