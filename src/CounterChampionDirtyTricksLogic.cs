/*
 * Runs a once-per-second money bank that lets the AI send extra ships against players while
 * champions are in the game. PerformPerGameSecondMainThreadLogic checks its gates, then calls
 * CheckForSpendingDirtyTricksPoints. That method adds points once per game minute and may spend
 * them every five minutes to queue an AIBuyShip command at the AI homeworld. A wave counter and
 * wave size are owned here but passed by ref to MinorFactionLogic_AltChampNemesis, both for the
 * per-second check and for alerts. The bank, counter and wave size are saved and loaded as
 * comma-separated text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class CounterChampionDirtyTricksLogic
{
	/// <summary>
	/// Single shared instance with a private constructor; a new game resets it through
	/// PerformClearEntireGameLogic, not by replacing the object.
	/// </summary>
	public static CounterChampionDirtyTricksLogic Instance = new CounterChampionDirtyTricksLogic();

	private CounterChampionDirtyTricksLogic()
	{
	}

	/// <summary>
	/// Stored as its raw fixed-point value when saved. It can go below zero, because a spawn is
	/// allowed at any non-negative total and then subtracts the full cost.
	/// </summary>
	public FInt CurrentAccumulatedPoints = Mat.Zero;

	private const int StartingRawEventWaveSize = 26000;
	/// <summary>
	/// Loaded wave sizes above this are clamped down in ReadStateFromString.
	/// </summary>
	private const int MaximumAllowableRawEventWaveSize = 110000;

	/// <summary>
	/// Both fields are changed only through the ref arguments given to
	/// MinorFactionLogic_AltChampNemesis, each second and when alerts are built.
	/// </summary>
	private int AccumulatedEventWaveCounter = 0;
	private int NextRawEventWaveSize = StartingRawEventWaveSize;

	/// <summary>
	/// Static and shared; cleared at the start and end of each second so a log write only holds
	/// that second's lines.
	/// </summary>
	private static readonly ZenmevelCharacterBuffer tempLogging_Buffer = new ZenmevelCharacterBuffer();

	private static readonly FInt DirtyTricksPointsPerMinuteBaseValue = (FInt)100;

	/// <summary>
	/// 100 * 60 = 6000 points spent for each spawn.
	/// </summary>
	private static readonly FInt DirtyTricksPointsNeededForSpecialForcesSpawn = DirtyTricksPointsPerMinuteBaseValue * 60;

	public void PerformClearEntireGameLogic()
	{
		CurrentAccumulatedPoints = Mat.Zero;
		AccumulatedEventWaveCounter = 0;
		NextRawEventWaveSize = StartingRawEventWaveSize;
		tempLogging_Buffer.Clear();
	}

	private const int CurrentSerializationVersion = 2;

	/// <summary>
	/// Writes "version,rawPoints,counter,waveSize"; ReadStateFromString reads the fields back in
	/// this order.
	/// </summary>
	public void SerializeStateToStringBuilder(StringBuilder Builder)
	{
		Builder.Append(CurrentSerializationVersion);
		Builder.Append(',').Append(CurrentAccumulatedPoints.RawValue);
		Builder.Append(',').Append(AccumulatedEventWaveCounter);
		Builder.Append(',').Append(NextRawEventWaveSize);
	}
	public void ReadStateFromString(string SerializedString)
	{
		string[] split = SerializedString.Split(',');
		int serializationVersion = System.Convert.ToInt32(split[0]);
		CurrentAccumulatedPoints = FInt.Create(System.Convert.ToInt64(split[1]), false);
		// Version 1 text only holds the points, so the counter and wave size keep their current
		// values.
		if (serializationVersion >= 2)
		{
			AccumulatedEventWaveCounter = System.Convert.ToInt32(split[2]);
			NextRawEventWaveSize = System.Convert.ToInt32(split[3]);
		}

		// Example: a saved size of 120000 becomes 110000, and a saved counter of 115000 then
		// becomes 109999, so the counter always stays below the size.
		if (NextRawEventWaveSize > MaximumAllowableRawEventWaveSize)
			NextRawEventWaveSize = MaximumAllowableRawEventWaveSize;
		if (AccumulatedEventWaveCounter >= NextRawEventWaveSize)
			AccumulatedEventWaveCounter = NextRawEventWaveSize - 1;
	}

	public void PerformPerGameSecondMainThreadLogic()
	{
		tempLogging_Buffer.Clear();

		// Each early return also skips the nemesis check further down.
		if (Game.Instance.CurrentTutorial != null)
			return;
		if (Game.Instance.GameSecond < 3600)
			return; //wait an hour, not sure how much this is for balance but it seems reasonable to me
		if (OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame() <= 0)
			return; //they're not in this game at all
		if (Game.Instance.Options.AIMinorFactions[25] > 0)
			return;

		//if any scenario has been completed, or if we had more than three hours
		if (OffroadScenarioLogic.Instance.GetNumberOfScenariosCompletedSuccessfullyOrUnsuccessfully() > 0
			|| Game.Instance.GameSecond >= 60 * 3 * 60)
		{
			//so, here, we intentionally use the UI thread
			//because it's nice and simple and also this really doesn't need to be 100% accurate
			//like in co-op, maybe it slows down by a frame or so; who cares
			CheckForSpendingDirtyTricksPoints();
		}

		// Runs every second once the gates above pass, whether or not points were spent.
		MinorFactionLogic_AltChampNemesis.CheckForNemesisExo(5, ref AccumulatedEventWaveCounter, ref NextRawEventWaveSize);

		tempLogging_Buffer.Clear();
	}

	private void CheckForSpendingDirtyTricksPoints()
	{
		// Example: points are added at game seconds 3609, 3669, 3729 and so on, and spawns are
		// tried at 3617, 3917 and so on.
		bool checkIfWeShouldAddPoints = Game.Instance.GameSecond % 60 == 9; //working it out this way because it means it won't consistently happen on "second zero", just to mix things up randomly a bit
		bool checkIfWeShouldSpawnSomething = Game.Instance.GameSecond % (5 * 60) == 17;

		if (checkIfWeShouldAddPoints)
		{
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("Checking for adding points to dirty tricks bank.").Add(System.Environment.NewLine);

			FInt baseValue = DirtyTricksPointsPerMinuteBaseValue;
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("baseValue = ").Add(baseValue.ReadableString).Add(System.Environment.NewLine);

			FInt numberOfChampionsInGame = (FInt)OffroadScenarioLogic.Instance.GetNumberOfChampionsInGame();
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("numberOfChampionsInGame = ").Add(numberOfChampionsInGame.ReadableString).Add(System.Environment.NewLine);

			FInt humanChampionHullSizeFactor = (FInt)OffroadScenarioLogic.Instance.GetHighestChampionMarkUnlocked();
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("humanChampionHullSizeFactor = ").Add(humanChampionHullSizeFactor.ReadableString).Add(System.Environment.NewLine);

			FInt difficultyFactor = Game.Instance.Options.GetDifficultyCausedSpecialDifficultyModifier(false);
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("difficultyFactor = (standard non-linear difficulty factor for special threats) = ").Add(difficultyFactor.ReadableString).Add(System.Environment.NewLine);

			Player aiPlayer = Game.Instance.players[8];
			FInt lowAIPFactor;
			// Tiers are checked from highest to lowest, so the first match wins. Example: an
			// effective AIP of 60 skips the tiers from 150 down to 70 and lands on 0.8.
			if (aiPlayer.AIProgressionLevelEffective >= 150) lowAIPFactor = FInt.FromParts(0, 300);
			else if (aiPlayer.AIProgressionLevelEffective >= 130) lowAIPFactor = FInt.FromParts(0, 400);
			else if (aiPlayer.AIProgressionLevelEffective >= 110) lowAIPFactor = FInt.FromParts(0, 500);
			else if (aiPlayer.AIProgressionLevelEffective >= 90) lowAIPFactor = FInt.FromParts(0, 600);
			else if (aiPlayer.AIProgressionLevelEffective >= 70) lowAIPFactor = FInt.FromParts(0, 700);
			else if (aiPlayer.AIProgressionLevelEffective >= 50) lowAIPFactor = FInt.FromParts(0, 800);
			else if (aiPlayer.AIProgressionLevelEffective >= 30) lowAIPFactor = FInt.FromParts(0, 900);
			else lowAIPFactor = Mat.One;

			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("lowAIPFactor = (if AIP < 30, then 1, else if AIP < 50, then 0.9, and so on until 0.3 for AIP >= 150) = ").Add(lowAIPFactor.ReadableString).Add(System.Environment.NewLine);

			// Example: 2 champions, highest mark 3, difficulty factor 1, AIP 60 gives 100 * 2 * 3
			// * 1 * 0.8 = 480 points per minute, so a 6000-point spawn takes about 12.5 minutes to
			// earn.
			FInt dirtyTricksPointsToAdd = baseValue * numberOfChampionsInGame * humanChampionHullSizeFactor * difficultyFactor * lowAIPFactor;
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("dirtyTricksPointsToAdd = baseValue * numberOfChampionsInGame * humanChampionHullSizeFactor * difficultyFactor * lowAIPFactor = ").Add(dirtyTricksPointsToAdd.ReadableString).Add(System.Environment.NewLine);

			CurrentAccumulatedPoints += dirtyTricksPointsToAdd;
			if (Game.Instance.GameSettings.EnableAdvancedLogging)
				tempLogging_Buffer.Add("CurrentAccumulatedPoints = CurrentAccumulatedPoints + dirtyTricksPointsToAdd = ").Add(CurrentAccumulatedPoints.ReadableString).Add(System.Environment.NewLine);
		}

		if (checkIfWeShouldSpawnSomething)
		{
			if (CurrentAccumulatedPoints >= Mat.Zero)
			{
				Player aiPlayer = Game.Instance.players[8];
				// Both values take the same branch; the value only picks the last command argument
				// (-45 or -570) and the log label.
				int waveType = Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(1, 2);
				switch (waveType)
				{
					case 1:
					case 2:
					{
						Planet homeworld = aiPlayer.AIPlayerOnly_GetHomeworld();
						if (homeworld == null)
							break;

						//try spawning
						ForegroundObjectType ut;
						// One of four ship types, chosen with even odds.
						switch (Game.Instance.GameRandomSim.NextWithInclusiveUpperBound(1, 4))
						{
							case 1:
								ut = ForegroundObjectType.AIFreeAgentBasicCommandShip;
								break;
							case 2:
								ut = ForegroundObjectType.AIHeroZenithFrigate;
								break;
							case 3:
								ut = ForegroundObjectType.AIHeroNeinzulFrigate;
								break;
							case 4:
							default:
								ut = ForegroundObjectType.AIHeroSpireFrigate;
								break;
						}
						if(ut != ForegroundObjectType.None)
						{
							// Only the host requests the command, but the deduction below is
							// outside this check, so it runs wherever this method runs.
							if (Game.Instance.IsGameHostNonSim)
							{
								GameCommand command = GameCommand.Create(GameCommandType.AIBuyShip, false);
								command.Fill(
									-1,
									(int)ut,
									aiPlayer.Number,
									homeworld.PlanetNumber,
									Configuration.NonSimRandom.Next(4000, 10000),
									Configuration.NonSimRandom.Next(4000, 10000),
									waveType == 1 ? -45 : -570
								);
								Game.Instance.RequestGameCommand(command);
							}
							CurrentAccumulatedPoints -= DirtyTricksPointsNeededForSpecialForcesSpawn;
							if (Game.Instance.GameSettings.EnableAdvancedLogging)
								tempLogging_Buffer.Add("Spent ").Add(DirtyTricksPointsNeededForSpecialForcesSpawn.IntValue).Add(" points to spawn a ").Add(waveType == 1 ? "special-forces" : "threatfleet").Add(" nemesis unit; remaining total = ").Add(CurrentAccumulatedPoints.ReadableString).Add(System.Environment.NewLine);
						}

						break;
					}
				}
			}
		}

		// The log file is written only when this second produced lines and advanced logging is on.
		if(!tempLogging_Buffer.GetIsEmpty() && Game.Instance.GameSettings.EnableAdvancedLogging)
			Configuration.WriteToInfoFile("LogicLog_AIMechanic_CounterChampionDirtyTricks.txt", "Doing Counter-Champion-Dirty-Tricks check; Game Time: " + Configuration.ToTimespanString(Game.Instance.GameSecond) + System.Environment.NewLine + tempLogging_Buffer.ToString());
	}

	public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
	{
		MinorFactionLogic_AltChampNemesis.CheckForExoAlert(AlertList, ref AccumulatedEventWaveCounter, ref NextRawEventWaveSize);
	}
}
