/*
 * Handles the shark AI plot. The visible effect is in ProcessDeathOf, which raises AI progression
 * when a unit with a shark-plot on-death value dies, scaled by each AI player's plot intensity
 * multiplier. The class keeps no game state, so serialization writes only the version number, and
 * the clear, alert and patchup hooks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class AIPlotLogic_Shark
{
	public static AIPlotLogic_Shark Instance = new AIPlotLogic_Shark();

#region Local Vars
	private static readonly ZenmevelCharacterBuffer tempLogging_SharkBuffer = new ZenmevelCharacterBuffer();
	/// <summary>
	/// Version 2 writes nothing after the version. Version 1 saves had one extra integer, which the
	/// reader still consumes.
	/// </summary>
	private const int CurrentSerializationVersion = 2;
#endregion

#region constr/destr

	private AIPlotLogic_Shark() { }

#endregion

#region public functions

	public void PerformClearEntireGameLogic()
	{
	}

	public void SerializeStateToStringBuilder(StringBuilder Builder)
	{
		Builder.Append(CurrentSerializationVersion);
	}

	public void ReadStateFromString(string SerializedString)
	{
		string[] stringArray = SerializedString.Split(',');
		int SerializationVersion = Convert.ToInt32(stringArray[0]);
		//this was removed from serialization in version 2 - number not reused
		int Index = 1;
		// For a version 1 string, the obsolete field is parsed and discarded.
		if (SerializationVersion < 2)
			Convert.ToInt32(stringArray[Index++]);
	}

	public void PerformPerGameSecondMainThreadLogic()
	{
		tempLogging_SharkBuffer.Clear();
		int FirstPlayerIntensity = Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.Shark];
		int SecondPlayerIntensity = Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Shark];
		if (FirstPlayerIntensity + SecondPlayerIntensity <= 0)
			return;

		if (Game.Instance.GameSettings.EnableAdvancedLogging && tempLogging_SharkBuffer.GetLength() > 0) Configuration.WriteToInfoFile("LogicLog_AIPlot_Shark.txt", "Doing Shark Logic; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine + tempLogging_SharkBuffer.ToString());
		tempLogging_SharkBuffer.Clear();
	}

#endregion

#region AlertHandling
	public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
	{

	}
	 
#endregion

#region Prewritten API
	
	public void DoPostLoadExistingGameDataPatchup()
	{

	}
	
	#endregion

	/// <summary>
	/// Applies the AI progression increase for one dead unit, once for each AI player whose shark
	/// multiplier is positive.
	/// </summary>
	public void ProcessDeathOf(ForegroundObject Unit)
	{
		tempLogging_SharkBuffer.Clear();
		FInt FirstPlayerMultiplier = AIPlotData.Dictionary[(int)AIPlot.Shark].GetAIPlotIntensityMultiplier(8);
		FInt SecondPlayerMultiplier = AIPlotData.Dictionary[(int)AIPlot.Shark].GetAIPlotIntensityMultiplier(9);
		// Skips all work when neither AI player has the plot active.
		if (FirstPlayerMultiplier <= 0 && SecondPlayerMultiplier <= 0)
			return;

		if (Game.Instance.GameSettings.EnableAdvancedLogging)
		{
			tempLogging_SharkBuffer.Add("First AI Player Intensity:").Add(Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.Shark]).Add(" so has multiplier:").Add(FirstPlayerMultiplier.ReadableString).Add(".").Add(Environment.NewLine);
			tempLogging_SharkBuffer.Add("Second AI Player Intensity:").Add(Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Shark]).Add(" so has multiplier:").Add(SecondPlayerMultiplier.ReadableString).Add(".").Add(Environment.NewLine);
		}

		// Only units whose immutable data has a positive on-death value trigger an increase. Other
		// deaths only log the multipliers.
		if (Unit.UnitData.Immutable.OnDeathAIPIncreaseIfSharkPlotIsOn > 0)
		{
			FInt BaseValue = Unit.UnitData.Immutable.OnDeathAIPIncreaseIfSharkPlotIsOn;
			tempLogging_SharkBuffer.Add("Unit's OnDeathAIPIncreaseIfSharkPlotIsOn:").Add(BaseValue.IntValue).Add(Environment.NewLine);
			if (FirstPlayerMultiplier > 0)
			{
				FInt MultiplyResult = BaseValue * FirstPlayerMultiplier;
				int FinalValue = MultiplyResult.IntValue;
				// Any positive multiplier gives at least 1 point. For example, a base of 2 times a
				// multiplier of 0.25 gives 0.5, which is raised to 1.
				if (FinalValue < 1)
					FinalValue = 1;
				Player.IncrementAIProgression(FinalValue, Language.Current.GetValue("AIPChangeDescription_DeathFirstPlayerShark") + " " + Unit.UnitData.Immutable.ShortName);
				tempLogging_SharkBuffer.Add("_floor(baseValue,firstPlayerMultiplier) = ").Add(FinalValue).Add(".").Add(Environment.NewLine);
			}
			// When both players have the plot on, each multiplier is applied to the base
			// separately, so the death adds two increases.
			if (SecondPlayerMultiplier > 0)
			{
				FInt MultiplyResult = BaseValue * SecondPlayerMultiplier;
				int FinalValue = MultiplyResult.IntValue;
				if (FinalValue < 1)
					FinalValue = 1;
				Player.IncrementAIProgression(FinalValue, Language.Current.GetValue("AIPChangeDescription_DeathSecondPlayerShark") + " " + Unit.UnitData.Immutable.ShortName);
				tempLogging_SharkBuffer.Add("_floor(baseValue,secondPlayerMultiplier) = ").Add(FinalValue).Add(".").Add(Environment.NewLine);
			}
		}

		if (Game.Instance.GameSettings.EnableAdvancedLogging && tempLogging_SharkBuffer.GetLength() > 0) Configuration.WriteToInfoFile("LogicLog_AIPlot_Shark.txt", "Shark Plot Processing Death Of " + Unit.UnitData.Immutable.Type + " (#" + Unit.FGObjectNumber + "); Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + Environment.NewLine + tempLogging_SharkBuffer.ToString());
		tempLogging_SharkBuffer.Clear();
	}
}
