/*
 * Tracks one counter that grows when certain units die under this AI plot, and turns it into CPA
 * timing and extra-ship values; dying units can also trigger quick exo attacks. ProcessDeathOf
 * reads two intensity multipliers, fires exos scaled by AI progression, and adds to
 * ExtraCPAStrengthCounter. GetCPAWarningTimeAndAnnounceIntervalMultiplier and GetExtraShipsForCPA
 * read the counter, and ClearExtraCPAStrength or PerformClearEntireGameLogic reset it. The counter
 * is the only persisted state, saved as a comma-separated string whose first field is a version
 * number.
 */
using System;

//NOT a hot path, but keep it low garbage anyway!
public class AIPlotLogic_Shark_B {
  /// <summary>
  /// One shared instance, since the constructor is private; the counter lives on it until a clear
  /// method or ReadStateFromString replaces it.
  /// </summary>
  public static AIPlotLogic_Shark_B Instance = new AIPlotLogic_Shark_B();
  /// <summary>
  /// Static scratch buffer for log text; each method that uses it clears it on entry and again at
  /// the end, so lines from one call never carry into the next.
  /// </summary>
  private static readonly ZenmevelCharacterBuffer tempLogging_SharkBuffer = new ZenmevelCharacterBuffer();

  private const int CurrentSerializationVersion = 1; // rev this when changing the serialization method
  /// <summary>
  /// Increased only by ProcessDeathOf, and by at least 1 for each positive multiplier; it drives
  /// CPA timing and size.
  /// </summary>
  private int ExtraCPAStrengthCounter = 0;


  private AIPlotLogic_Shark_B() {
  }
  public void PerformClearEntireGameLogic() {
    ExtraCPAStrengthCounter = 0;
  }
  /// <summary>
  /// Writes "version,counter", e.g. "1,250" for a counter of 250; ReadStateFromString expects this
  /// field order.
  /// </summary>
  public void SerializeStateToStringBuilder(System.Text.StringBuilder Builder) {
    Builder.Append(CurrentSerializationVersion);
    Builder.Append(',').Append(ExtraCPAStrengthCounter);
  }
  /// <summary>
  /// A string with fewer than two fields throws IndexOutOfRangeException, and a non-numeric field
  /// makes Convert.ToInt32 throw FormatException.
  /// </summary>
  public void ReadStateFromString(string SerializedString) {
    string[] Vars = SerializedString.Split(',');
    // ignore serialization version for now
    int VarsIndex = 1; // start at 1 after serialization version
    ExtraCPAStrengthCounter = Convert.ToInt32(Vars[VarsIndex++]);
  }

  public void PerformPerGameSecondMainThreadLogic() {
    tempLogging_SharkBuffer.Clear();

    int FirstIntensity = Game.Instance.Options.FirstAIPlayerPlots[9];
    int SecondIntensity = Game.Instance.Options.SecondAIPlayerPlots[9];
    if (FirstIntensity + SecondIntensity <= 0) return;

    if (Game.Instance.GameSettings.EnableAdvancedLogging && tempLogging_SharkBuffer.GetLength() > 0)
      Configuration.WriteToInfoFile("LogicLog_AIPlot_Shark.txt",
                                    "Doing Shark Logic; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine +
                                    tempLogging_SharkBuffer.ToString());
    tempLogging_SharkBuffer.Clear();
  }

  public void CheckForAlertsToAdd(System.Collections.Generic.List<IncomingWaveInfo> AlertList) {
  }

  public void DoPostLoadExistingGameDataPatchup() {
  }

  /// <summary>
  /// Applies the unit's two on-death values independently, each once per positive multiplier, so
  /// with both multipliers positive one death can trigger two exos and two counter increases.
  /// </summary>
  public void ProcessDeathOf(ForegroundObject Unit) {
    tempLogging_SharkBuffer.Clear();

    // Both multipliers come from this plot's entry (9), one per AI player; if both are zero or
    // less the death has no effect and nothing is logged.
    FInt FirstMultiplier = AIPlotData.Dictionary[9].GetAIPlotIntensityMultiplier(8);
    FInt SecondMultiplier = AIPlotData.Dictionary[9].GetAIPlotIntensityMultiplier(9);
    if (FirstMultiplier <= 0 && SecondMultiplier <= 0)
      return;

    // Only these header lines depend on the logging setting; the region lines below are always
    // buffered but are written out only when logging is on.
    if (Game.Instance.GameSettings.EnableAdvancedLogging) {
      tempLogging_SharkBuffer.Add("First AI Player Intensity:").Add(Game.Instance.Options.FirstAIPlayerPlots[9]).Add(" so has multiplier:").Add(FirstMultiplier.ReadableString).Add(".").Add(Environment.NewLine);
      tempLogging_SharkBuffer.Add("Second AI Player Intensity:").Add(Game.Instance.Options.SecondAIPlayerPlots[9]).Add(" so has multiplier:").Add(SecondMultiplier.ReadableString).Add(".").Add(Environment.NewLine);
    }

    #region OnDeathTriggersExoOfThisBudgetTimesAIPIfSharkPlotIsOn
    // Exos need a positive per-unit budget and a warp grid that is not shut down; the counter
    // increase further down has no warp-grid condition.
    if (Unit.UnitData.Immutable.OnDeathTriggersExoOfThisBudgetTimesAIPIfSharkPlotIsOn > 0 &&
      !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown() ) {
      FInt BaseValue = Unit.UnitData.Immutable.OnDeathTriggersExoOfThisBudgetTimesAIPIfSharkPlotIsOn;

      int AIP = Game.Instance.players[(int)PlayerIndex.Player8].AIProgressionLevelEffective;
      // Half the effective AIP of the Player8 slot, e.g. AIP 200 gives a factor of 100.
      FInt AIPFactor = Game.Instance.players[(int)PlayerIndex.Player8].AIProgressionLevelEffective * FInt.FromParts(0,500);
      
      tempLogging_SharkBuffer.Add("Unit's OnDeathTriggersExoOfThisBudgetTimesAIPIfSharkPlotIsOn:").Add(BaseValue.IntValue).
        Add(", AIP:").Add(AIP).
        Add(", effective AIP factor=AIP*0.5=").Add(AIPFactor.ReadableString).
        Add(Environment.NewLine);


      if (FirstMultiplier > 0) {
        // Example: base 3, AIP factor 100 and multiplier 1.5 give 450; an IntValue below 1 is
        // raised to 1, so a positive multiplier always triggers an exo of budget 1 or more.
        FInt FinalValue = BaseValue * AIPFactor * FirstMultiplier;
        int IntValue = FinalValue.IntValue;
        if (IntValue < 1) IntValue = 1;
        EventAttackLogic.Instance.TriggerQuickExo(IntValue, false, null);

        tempLogging_SharkBuffer.Add("_floor(baseValue*aipFactor,firstPlayerMultiplier) = ").Add(IntValue).Add(".").Add(Environment.NewLine);
      }
      // The second multiplier fires a separate exo with its own budget; it is not added to the
      // first.
      if (SecondMultiplier > 0) {
        FInt FinalValue = BaseValue * AIPFactor * SecondMultiplier;
        int IntValue = FinalValue.IntValue;
        if (IntValue < 1) IntValue = 1;
        EventAttackLogic.Instance.TriggerQuickExo(IntValue, false, null);

        tempLogging_SharkBuffer.Add("_floor(baseValue*aipFactor,secondPlayerMultiplier) = ").Add(IntValue).Add(".").Add(Environment.NewLine);
      }
    }
    #endregion OnDeathTriggersExoOfThisBudgetTimesAIPIfSharkPlotIsOn

    #region OnDeathSharkPointIncreaseIfSharkPlotIsOn
    // Example: a unit value of 4 with multipliers 1.5 and 0.5 adds 6 and then 2 to the counter,
    // and each part is raised to 1 if it comes out lower.
    if (Unit.UnitData.Immutable.OnDeathSharkPointIncreaseIfSharkPlotIsOn > 0) {
      int OldValue = ExtraCPAStrengthCounter;
      FInt BaseValue = Unit.UnitData.Immutable.OnDeathSharkPointIncreaseIfSharkPlotIsOn;
      
      tempLogging_SharkBuffer.Add("Unit's OnDeathSharkPointIncreaseIfSharkPlotIsOn:").Add(BaseValue.IntValue).Add(Environment.NewLine);

      if (FirstMultiplier > 0) {
        FInt FinalValue = BaseValue*FirstMultiplier;
        int IntValue = FinalValue.IntValue;
        if (IntValue < 1) IntValue = 1;
        ExtraCPAStrengthCounter += IntValue;

        tempLogging_SharkBuffer.Add("_floor(baseValue,firstPlayerMultiplier) = ").Add(IntValue).Add(".").Add(Environment.NewLine);
      }
      if (SecondMultiplier > 0) {
        FInt FinalValue = BaseValue*SecondMultiplier;
        int IntValue = FinalValue.IntValue;
        if (IntValue < 1) IntValue = 1;
        ExtraCPAStrengthCounter += IntValue;

        tempLogging_SharkBuffer.Add("_floor(baseValue,secondPlayerMultiplier) = ").Add(IntValue).Add(".").Add(Environment.NewLine);
      }

      tempLogging_SharkBuffer.Add("Total impact on ExtraCPAStrengthCounter: from ").Add(OldValue).Add(" => ").Add(ExtraCPAStrengthCounter).Add(Environment.NewLine);
    }
    #endregion OnDeathSharkPointIncreaseIfSharkPlotIsOn

    // Written only when logging is on and something was buffered, with the unit type and object
    // number in the header; the buffer is cleared either way.
    if (Game.Instance.GameSettings.EnableAdvancedLogging && tempLogging_SharkBuffer.GetLength() > 0)
      Configuration.WriteToInfoFile("LogicLog_AIPlot_Shark.txt", 
                                    "Shark Plot Processing Death Of " + Unit.UnitData.Immutable.Type + " (#" + Unit.FGObjectNumber + "); Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine + 
                                    tempLogging_SharkBuffer.ToString());
    tempLogging_SharkBuffer.Clear();
  }

  /// <summary>
  /// Strict thresholds map the counter to a factor: above 100 gives 0.9, above 1000 gives 0.8, and
  /// so on down to 0.5 above 1000000. For example, 5000 gives 0.8, while exactly 100, or any value
  /// at or below it, gives Mat.One.
  /// </summary>
  public FInt GetCPAWarningTimeAndAnnounceIntervalMultiplier() {
    if (ExtraCPAStrengthCounter <= 0)
      return Mat.One; //not much, so don't hurry at all!
    if (ExtraCPAStrengthCounter > 1000000)
      return FInt.FromParts(0, 500); //YES IT'S THE END
    if (ExtraCPAStrengthCounter > 100000)
      return FInt.FromParts(0, 600);
    if (ExtraCPAStrengthCounter > 10000)
      return FInt.FromParts(0, 700);
    if (ExtraCPAStrengthCounter > 1000)
      return FInt.FromParts(0, 800);
    if (ExtraCPAStrengthCounter > 100)
      return FInt.FromParts(0, 900);

    return Mat.One;
  }
  
  /// <summary>
  /// Half the counter as an FInt, e.g. a counter of 300 gives 150.
  /// </summary>
  public FInt GetExtraShipsForCPA() {
    return (FInt)ExtraCPAStrengthCounter / 2;
  }
  
  /// <summary>
  /// After this the multiplier goes back to Mat.One and the extra ships to zero.
  /// </summary>
  public void ClearExtraCPAStrength() {
    ExtraCPAStrengthCounter = 0;
  }
}
