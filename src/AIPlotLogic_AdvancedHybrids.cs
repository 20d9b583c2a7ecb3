using System;

/// <summary>
/// The advanced hybrids plot: when called for, every hybrid defender is sent to attack for a
/// while (hybrid spawners also eject new hybrids much faster meanwhile).
/// </summary>
public class AIPlotLogic_AdvancedHybrids {
  public static AIPlotLogic_AdvancedHybrids Instance = new AIPlotLogic_AdvancedHybrids();

  private const int MobilizationSeconds = 300;
  public int ConvertDefendersToAttackersUntilGameSecond = 0;

  private AIPlotLogic_AdvancedHybrids() {
  }

  public void CallForGlobalMobilizationOfDefendersIfEnabled() {
    if (Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.Plot5_AdvancedHybrids] <= 0 &&
      Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Plot5_AdvancedHybrids] <= 0) {
      return;
    }
    ConvertDefendersToAttackersUntilGameSecond = Game.Instance.GameSecond + MobilizationSeconds;
  }
}
