using System.Collections.Generic;

/// <summary>
/// Lobby entry and per-second hook for one AI plot. Name and description come from the AI plots
/// language table under the enum name and the enum name followed by "_Desc". A plot named "EXPn_..."
/// belongs to expansion n. Dictionary is indexed by the plot's value and has an entry for every
/// slot below Length.
/// </summary>
public class AIPlotData
{
    public readonly AIPlot Type;
    public readonly string Name;
    public readonly string Description;
    public readonly Expansion AssociatedExpansion = Expansion.None;
    public readonly int DefaultIntensity = 1;
    public readonly int MaximumIntensity = 1;

    public static readonly AIPlotData[] Dictionary = new AIPlotData[(int)AIPlot.Length];
    public static readonly List<AIPlotData> List = new List<AIPlotData>();

    private AIPlotData(AIPlot Type)
    {
        this.Type = Type;
        string name = Type.ToString();
        this.Name = Language.CurrentAIPlots.GetValue(name);
        this.Description = Language.CurrentAIPlots.GetValue(name + "_Desc");
        if (name.StartsWith("EXP"))
            this.AssociatedExpansion = (Expansion)(name[3] - '0');
        // The subroutine tables ask for this plot at magnitudes up to 2 * 3 + 1.
        if (Type == AIPlot.EXP2_AdvancedSubroutines)
            this.MaximumIntensity = 7;
    }

    public static void Initialize()
    {
        if (List.Count > 0)
            return;
        for (int i = 0; i < Dictionary.Length; i++)
        {
            Dictionary[i] = new AIPlotData((AIPlot)i);
            List.Add(Dictionary[i]);
        }
    }

    /// <summary>
    /// The intensity the first (player 8) or second (player 9) AI player has this plot at, 0 when
    /// it is off.
    /// </summary>
    public FInt GetAIPlotIntensityMultiplier(int PlayerNumber)
    {
        int[] plots = PlayerNumber == 8 ? Game.Instance.Options.FirstAIPlayerPlots : Game.Instance.Options.SecondAIPlayerPlots;
        return (FInt)plots[(int)this.Type];
    }

    public void PerformPerGameSecondLogic()
    {
        switch ((int)this.Type)
        {
            case (int)AIPlot.AstroTrains:
                AIPlotLogic_AstroTrains.Instance.PerformPerGameSecondMainThreadLogic();
                break;
            case (int)AIPlot.HybridHives:
                AIPlotLogic_StandardHybrids.Instance.PerformPerGameSecondMainThreadLogic();
                break;
            case (int)AIPlot.Shark:
                AIPlotLogic_Shark.Instance.PerformPerGameSecondMainThreadLogic();
                break;
            case 9:
                AIPlotLogic_Shark_B.Instance.PerformPerGameSecondMainThreadLogic();
                break;
        }
    }

    public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
    {
        switch ((int)this.Type)
        {
            case (int)AIPlot.AstroTrains:
                AIPlotLogic_AstroTrains.Instance.CheckForAlertsToAdd(AlertList);
                break;
            case (int)AIPlot.HybridHives:
                AIPlotLogic_StandardHybrids.Instance.CheckForAlertsToAdd(AlertList);
                break;
            case (int)AIPlot.Shark:
                AIPlotLogic_Shark.Instance.CheckForAlertsToAdd(AlertList);
                break;
            case 9:
                AIPlotLogic_Shark_B.Instance.CheckForAlertsToAdd(AlertList);
                break;
        }
    }
}
