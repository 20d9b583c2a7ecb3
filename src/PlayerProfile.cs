/*
 * Keeps a per-player profile of name, color, best result per map seed and achievement unlock
 * times, and turns it to and from a delimited text line. PlayerGameResult is built once from the
 * live Player array when a game ends, freezing scores, kill ratios, AI opponents, handicaps and a
 * separate copy of the game options. PlayerProfile.LogGameResult stores that result under its map
 * seed, keeping whichever is better. AdjustedScore folds the frozen fields into one comparable
 * integer. Profile serialization embeds each result's own serialized text, and each
 * DeserializeFromString reads fields back by the positions its writer used.
 */
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

public class PlayerProfile
{
	public string PlayerName = "";
	public Color PreferredColor = ColorMath.Blue;

	// the first key is MapSeed
	public Dictionary<int,PlayerGameResult> BestMapResults = new Dictionary<int,PlayerGameResult> ();
	
	/// <summary>
	/// Unlock time for each achievement; each value is written with DateTime.ToBinary and read back
	/// with DateTime.FromBinary.
	/// </summary>
	public Dictionary<AchievementType,DateTime> CompletedAchievements = new Dictionary<AchievementType, DateTime>();
	public Dictionary<AchievementType,bool> CompletedAchievementsSteam = new Dictionary<AchievementType, bool>();

	/// <summary>
	/// Saved as the sixth profile field, which the reader treats as optional.
	/// </summary>
	public bool HasSeenLobbyWelcomeMessage = false;

	// Private default for Deserialize
	private PlayerProfile() {}
	// Public constructor
	public PlayerProfile (string PlayerName, Color PreferredColor)
	{
		this.PlayerName = PlayerName;
		this.PreferredColor = PreferredColor;
	}

	/// <summary>
	/// A finished result always replaces an unfinished one, and an unfinished result never replaces
	/// a finished one. When both are finished, or both are unfinished, the higher AdjustedScore
	/// wins. A seed with no entry yet simply takes the new result.
	/// </summary>
	public void LogGameResult(PlayerGameResult Result)
	{
		// For now we'll just go with the best "adjusted score"
		if (BestMapResults.ContainsKey(Result.MapSeed))
		{
			PlayerGameResult previousBest = BestMapResults[Result.MapSeed];
			if (previousBest.IsGameOver && !Result.IsGameOver)
			{
				return;
			}
			else if (previousBest.IsGameOver || !Result.IsGameOver)
			{
				// Only a strictly higher previous score keeps the old entry, so a tie is replaced
				// by the newer result.
				if (previousBest.AdjustedScore > Result.AdjustedScore)
				{
					return;
				}
			}
		}
		BestMapResults[Result.MapSeed] = Result;
	}



	public override string ToString ()
	{
		// Appends the localized "Current" label only when this instance is the profile held in
		// GameSettings.CurrentProfile.
		return PlayerName + ((this == Game.Instance.GameSettings.CurrentProfile) ? "    " + Language.Current.GetValue("Current") : "");
	}

	public void WriteStateToStringBuilder (StringBuilder Builder)
	{
		// Fields are joined by '°'. Field 0 is a format number that the reader skips, followed by
		// name, color, map results, achievements and the welcome flag.
		Builder.Append(0).Append('°');// version
		
		// Assigns the sanitized name back to PlayerName, so writing also changes the in-memory
		// name.
		PlayerName = Configuration.GetSanitizedStringForStringBasedSerialization (PlayerName);
		Builder.Append(PlayerName).Append('°');
		Builder.Append(ColorMath.SerializeToInt(PreferredColor).ToString()).Append('°');
		//BestMapResults
		bool notFirstTime = true;
		foreach (KeyValuePair<int, PlayerGameResult> pair in BestMapResults)
		{
			if (notFirstTime)
				notFirstTime = false;
			else
				Builder.Append('±');
			
			// Each map entry is written as "seed²" followed by that result's own '³'-separated
			// text.
			Builder.Append (pair.Key.ToString() + "²");
			pair.Value.WriteStateToStringBuilder(Builder);
		}

		Builder.Append('°');
		notFirstTime = true;
		foreach (KeyValuePair<AchievementType, DateTime> pair in CompletedAchievements)
		{
			if (notFirstTime)
				notFirstTime = false;
			else
				Builder.Append('±');
			
			// Each entry is "achievementNumber²binaryDateTime".
			Builder.Append(((int) pair.Key).ToString() + "²").Append(pair.Value.ToBinary().ToString());
		
		}
		
		Builder.Append('°').Append(Configuration.WriteBool(HasSeenLobbyWelcomeMessage));
		//Steam Achievements need not be saved
	}

	/// <summary>
	/// Splits on '°' and reads by position. Field 0 is never read, fields 1 through 4 must be
	/// present, and the two collection fields are skipped when they are blank.
	/// </summary>
	public static PlayerProfile DeserializeFromString (string SerializedString)
	{
		PlayerProfile retval = new PlayerProfile();
		string [] tokensOfFields = SerializedString.Split ('°');
		
		retval.PlayerName = tokensOfFields[1];
		retval.PreferredColor = ColorMath.DeserializeFromInt(Convert.ToInt32 (tokensOfFields[2]));
		
		if (tokensOfFields[3].Trim ().Length > 0)
		{
			string [] tokensOfCompletedChallenges = tokensOfFields[3].Split ('±');
			foreach (string singlePair in tokensOfCompletedChallenges)
			{
				string [] tokensOfRecord = singlePair.Split ('²');
				int key = Convert.ToInt32 (tokensOfRecord[0]);
				PlayerGameResult value = PlayerGameResult.DeserializeFromString(tokensOfRecord[1]);
				// Dictionary.Add throws if the same seed appears twice in the string.
				retval.BestMapResults.Add(key, value);
			}
		}
		
		if (tokensOfFields[4].Trim().Length > 0)
		{
			string [] tokensOfCompletedAchievements = tokensOfFields[4].Split ('±');
			foreach (string singlePair in tokensOfCompletedAchievements)
			{
				string [] tokensOfRecord = singlePair.Split ('²');
				
				AchievementType key = (AchievementType) Convert.ToInt32 (tokensOfRecord[0]);
				DateTime value = DateTime.FromBinary(Convert.ToInt64 (tokensOfRecord[1]));
				retval.CompletedAchievements.Add(key, value);
			}
		}

		// A string with only five fields leaves HasSeenLobbyWelcomeMessage at false.
		if (tokensOfFields.Length > 5)
			retval.HasSeenLobbyWelcomeMessage = Configuration.ReadBool(tokensOfFields[5]);
		//Steam Achievements need not be parsed
		
		return retval;
	}

	/// <summary>
	/// Returns true only for a profile with no recorded map results that has not yet marked the
	/// welcome message as seen.
	/// </summary>
	public bool GetShouldShowLobbyWelcomeMessage ()
	{
		if (BestMapResults.Count > 0)
			return false;
		return !HasSeenLobbyWelcomeMessage;
	}
}

public class PlayerGameResult
{
	/// <summary>
	/// Score per game second, with a floor of 1. For example, 5000 points over 1000 seconds gives
	/// 5. A TotalGameTime of zero or less returns the raw score instead of dividing.
	/// </summary>
	public int PScoreOverTime { get { return TotalGameTime <= 0 ? TotalPlayerScore : Math.Max(1, TotalPlayerScore / TotalGameTime); } }

	/// <summary>
	/// Starts from ten times PScoreOverTime, then applies bonuses, a cheat factor, difficulty, fog,
	/// AI modifiers, minor factions and handicap in a fixed order. Example: PScoreOverTime 5 gives
	/// 50. A kill ratio of 1000 gives amount 20, so 50 becomes 100. A 3000-second game adds 10,
	/// making 110. A victory without cheats adds 300 (410) and is then multiplied by 75 (30750).
	/// Difficulties of 7 and 7 multiply by 49, and a game under 3600 seconds is then capped at
	/// 100000.
	/// </summary>
	public int AdjustedScore 
	{ 
		get
		{
		    long value = PScoreOverTime * 10;
			// The ratio is a percentage, so only ratios of 550 or more (amount 11 and up) raise
			// the score. The cap of 400 limits the gain to forty times.
			if (PlayerKillToLossRatio > 0)
			{
				int amount = PlayerKillToLossRatio / 50;
				if (amount > 400) amount = 400;
				if (amount > 10)
				{
					value *= amount;
					value /= 10;
				}
			}
			// Adds one point per five minutes of play, but only once that reaches at least 2, so
			// games under ten minutes add nothing.
			int AddedFromSurvivalTime = TotalGameTime / 60 / 5;
				if (AddedFromSurvivalTime > 1)
					value += AddedFromSurvivalTime;
			if (!Options.HasUsedCheats && IsVictory)
				value += 300;

			// A clean game is multiplied by 75. A game with cheats is divided by 1000 with a floor
			// of 1, so cheated games shrink sharply.
			if (!Options.HasUsedCheats)
				value *= 75;
			else
			{
				value /= 1000; // for cheat games we need a larger penalty
				if (value < 1) value = 1; // never zero once we have an actual game
			}

			value *= AIDifficulty1.IntValue;
			value *= AIDifficulty2.IntValue;

			// No fog quarters the score, always-visible planet ownership halves it, Extra fog
			// doubles it, and any other fog type leaves it unchanged.
			switch (Options.FowType)
			{
			case FogOfWarType.None: value /= 4; break;
			case FogOfWarType.PlanetOwnershipAlwaysVisible: value /= 2; break;
			case FogOfWarType.Extra: value *= 2; break;
			}

			// Only the first of Temporal, Volatile and Rush that is set takes effect, because they
			// are checked as an else-if chain.
			if (Options.AIMods[(int) AIModifier.Temporal])
				value /= 50;
			else if (Options.AIMods[(int) AIModifier.Volatile])
				value /= 25;
			else if (Options.AIMods[(int) AIModifier.Rush])
				value *= 25;

			// Each enabled minor faction halves the score on its own, so all three together divide
			// it by 8.
			if (Options.AIMinorFactions[(int) AIMinorFaction.ZenithTraders] > 0)
				value /= 2;
			if (Options.AIMinorFactions[(int) AIMinorFaction.SpireCivilianLeaders] > 0)
				value /= 2;
			if (Options.AIMinorFactions[(int) AIMinorFaction.FallenSpire] > 0)
				value /= 2;

			// Snowball (×3/2) and Recovery (×7/6) are checked independently and can both apply.
			if (Options.AIMods[(int) AIModifier.Snowball])
				value = (value * 3) / 2;
			if (Options.AIMods[(int) AIModifier.Recovery])
				value = (value * 7) / 6;

			// A HandicapDiff of at least one divides by its integer value, and a negative one scales down
			// by its magnitude as a percent.
			if (HandicapDiff > Mat.Zero && HandicapDiff.IntValue > 0)
				value = (value * 100) / HandicapDiff.IntValue; // reward effort more than being the stomping force
			else if (HandicapDiff < Mat.Zero)
				value = (value * -HandicapDiff.IntValue) / 100; 

			// The nested if caps the score at 100000 only for games shorter than 3600 game
			// seconds. Longer games are limited only by the int range below.
			if (TotalGameTime < 3600)
			if (value > 100000)
				value = 100000;
			if (value > 2147483647L)
				return int.MaxValue;
			return (int) value;
		}
	}

	public int MapSeed = 0;
	public CurrentOptions Options = null;
	public string PlayerNames = "";
	public int TotalTeamScore = 0; // any humans in player's team (including the player) add their scores to create this total
	public int TotalPlayerScore = 0; // only local player's score attribute to this total
	public int TotalPlayers = 0;
	public int TotalGameTime = 0; // Game's GameSecond when the game ends
	public bool IsVictory = false;
	public bool IsGameOver = false; // Game's GameOver value when got to the final gameover menu
	public AIType AIType1 = AIType.Fortress_Baron;
	public AIType AIType2 = AIType.Fortress_Baron;
	public FInt AIDifficulty1 = Mat.One;
	public FInt AIDifficulty2 = Mat.One;
	public FInt HandicapDiff = Mat.Zero;
	public int PlayerKillToLossRatio = 0;
	public int TeamKillToLossRatio = 0;
	public int TotalPlayerKills = 0;
	public ForegroundObjectType MostBuiltPlayerShip = ForegroundObjectType.None;
	public int MostBuiltPlayerShipCount = 0;

	// Private default for Deserialize
	private PlayerGameResult()
	{
		Options = new CurrentOptions();
	}

	// Public constructor
	public PlayerGameResult(int MapSeed, CurrentOptions InGameOptions, Player[] Players, int LocalPlayer, int GameSecond, bool IsGameOver)
	{
		// Captures a finished or in-progress game from the local player's point of view.
		// Players[LocalPlayer] supplies the personal fields, and the other humans and the AIs feed
		// the team totals, handicaps and AI slots.
		this.MapSeed = MapSeed;
		Options = new CurrentOptions ();

		// Writes InGameOptions to a state string and reads it into a new CurrentOptions, so
		// Options becomes its own object that later in-game changes do not reach.
		var OptionsString = new StringBuilder (3000);
		InGameOptions.CreateStateString (OptionsString);
		Options.ReadStateString (OptionsString.ToString (), false);

		Player LPlayer = Players [LocalPlayer];
		PlayerNames = LPlayer.Name;
		TotalGameTime = GameSecond;
		TotalPlayerScore = LPlayer.Score; // owning player earned the score
		TotalTeamScore = LPlayer.Score;
		PlayerKillToLossRatio = LPlayer.Stats.KillToLossRatio;

		// The local player counts as lost with no home command stations, if the game is a skirmish
		// or no command stations of any kind remain. Any surviving human teammate clears this flag
		// in the loop below.
		bool PlayerHasLost = LPlayer.CommandStationsHome.Count == 0 && (InGameOptions.Campaign.Type == CampaignType.Skirmish || LPlayer.CommandStations.Count == 0);
		TotalPlayerKills = LPlayer.Stats.TotalShipsKilled;

		// Only ship types that have a "_Short" entry in Language.CurrentShips are counted. Because
		// the comparison is strict, the first type to reach the top count wins a tie.
		foreach (var shipBuiltRow in LPlayer.Stats.ShipsBuilt)
		{
			if (!Language.CurrentShips.Contains(shipBuiltRow.Key + "_Short"))
				continue;

			if (shipBuiltRow.Value > MostBuiltPlayerShipCount)
			{
				MostBuiltPlayerShipCount = shipBuiltRow.Value;
				MostBuiltPlayerShip = shipBuiltRow.Key;
			}
		}

		FInt playerHandicapTotal = (FInt) LPlayer.HandicapInteger;
		TotalPlayers = 1;
		FInt aiHandicapTotal = Mat.Zero;
		int aiPlayerCount = 0;

		int totalEfficiency = LPlayer.Stats.TotalShipsKilled;
		int totalEfficiencyBase = LPlayer.Stats.TotalShipsLost;
		
		bool FirstTime = true;
		foreach (Player currentPlayer in Players)
		{
			// The player whose Number equals LocalPlayer is skipped, because it was already
			// counted from Players[LocalPlayer] above.
			if (currentPlayer.Number == LocalPlayer)
			{
				continue;
			} 
			else if (currentPlayer.Type == PlayerType.Player)
			{
				playerHandicapTotal += (FInt) currentPlayer.HandicapInteger;
				TotalPlayers++;
				totalEfficiency += currentPlayer.Stats.TotalShipsKilled;
				totalEfficiencyBase += currentPlayer.Stats.TotalShipsLost;
				TotalTeamScore += currentPlayer.Score;
				PlayerNames += ", " + currentPlayer.Name;

				if (currentPlayer.CommandStationsHome.Count > 0 || (InGameOptions.Campaign.Type != CampaignType.Skirmish && currentPlayer.CommandStations.Count > 0))
				{
					PlayerHasLost = false; // if there is a human player with surviving command stations, the game was a team win
				}
			} 
			else if (currentPlayer.Type == PlayerType.AI)
			{
				aiHandicapTotal += (FInt) currentPlayer.HandicapInteger;
				aiPlayerCount++;

				// The first AI found fills AIType1 and AIDifficulty1, and every later AI
				// overwrites slot 2, so with three AIs the third one ends up there. With a single
				// AI, slot 2 keeps its default of Fortress_Baron and Mat.One.
				if (FirstTime)
				{
					FirstTime = false;
					AIType1 = currentPlayer.AITypeData.AITypes[0];
					AIDifficulty1 = currentPlayer.AIDifficulty;
				} 
				else
				{
					AIType2 = currentPlayer.AITypeData.AITypes[0];
					AIDifficulty2 = currentPlayer.AIDifficulty;
				}
			}
		}


		// TotalPlayers is at least 1, so this division is always safe. The AI average is taken
		// only when there are AIs, and stays zero otherwise.
		playerHandicapTotal /= TotalPlayers;
		if (aiPlayerCount > 0)
			aiHandicapTotal /= aiPlayerCount;

		// Average human handicap minus average AI handicap. For example, humans at 3 and 1 with
		// one AI at 0 give 2.
		HandicapDiff = playerHandicapTotal - aiHandicapTotal;

		IsVictory = !PlayerHasLost;
		this.IsGameOver = IsGameOver;

		// Team kills over team losses, as a percentage. For example, 30 kills against 20 losses
		// gives 150. No losses at all gives 100.
		if (totalEfficiencyBase == 0)
			TeamKillToLossRatio = 100;
		else
			TeamKillToLossRatio = ((FInt)totalEfficiency / (FInt)totalEfficiencyBase * 100).IntValue;
	}

	/// <summary>
	/// Writes 19 fields, each followed by '³', and then the options state string. Readers depend on
	/// this exact order.
	/// </summary>
	public void WriteStateToStringBuilder (StringBuilder Builder)
	{
		Builder.Append (Configuration.WriteBool (IsVictory)).Append('³');
		Builder.Append (Configuration.WriteBool(IsGameOver)).Append('³');

		Builder.Append (MapSeed.ToString()).Append('³');
		Builder.Append (TotalTeamScore.ToString()).Append('³');
		Builder.Append (TotalPlayerScore.ToString()).Append('³');
		Builder.Append (TotalPlayers.ToString()).Append('³');
		Builder.Append (TotalGameTime.ToString()).Append('³');

		Builder.Append (PlayerKillToLossRatio.ToString()).Append('³');
		Builder.Append (TeamKillToLossRatio.ToString()).Append('³');
		Builder.Append (TotalPlayerKills.ToString()).Append('³');
		Builder.Append (MostBuiltPlayerShipCount.ToString()).Append('³');

		// MapSeed is written a second time here, as field 11. The reader assigns both copies, so
		// the value in field 11 is the one kept.
		Builder.Append (MapSeed.ToString()).Append('³');
		PlayerNames = Configuration.GetSanitizedStringForStringBasedSerialization (PlayerNames);
		Builder.Append (PlayerNames).Append('³');
		Builder.Append (((int)AIType1).ToString()).Append('³');
		Builder.Append (((int)AIType2).ToString()).Append('³');

		Builder.Append (((int)MostBuiltPlayerShip).ToString()).Append('³');
		// FInt values are stored by RawValue and rebuilt with FInt.Create(raw, false).
		Builder.Append (AIDifficulty1.RawValue.ToString()).Append('³');
		Builder.Append (AIDifficulty2.RawValue.ToString()).Append('³');
		Builder.Append (HandicapDiff.RawValue.ToString()).Append('³');

		Options.CreateStateString (Builder);
	}


	/// <summary>
	/// Reads fields by the fixed positions used in WriteStateToStringBuilder. The private
	/// constructor has already created the Options object that field 19 fills.
	/// </summary>
	public static PlayerGameResult DeserializeFromString (string SerializedString)
	{
		PlayerGameResult retval = new PlayerGameResult();
		string [] lines = SerializedString.Split ('³');

		retval.IsVictory = Configuration.ReadBool(lines [0]);
		retval.IsGameOver = Configuration.ReadBool(lines [1]);

		retval.MapSeed = Convert.ToInt32 (lines [2]);
		retval.TotalTeamScore = Convert.ToInt32 (lines [3]);
		retval.TotalPlayerScore = Convert.ToInt32(lines [4]);
		retval.TotalPlayers = Convert.ToInt32(lines [5]);
		retval.TotalGameTime = Convert.ToInt32(lines [6]);
		
		retval.PlayerKillToLossRatio = Convert.ToInt32 (lines [7]);
		retval.TeamKillToLossRatio = Convert.ToInt32(lines [8]);
		retval.TotalPlayerKills = Convert.ToInt32(lines [9]);
		retval.MostBuiltPlayerShipCount = Convert.ToInt32(lines [10]);

		retval.MapSeed = Convert.ToInt32 (lines [11]);
		retval.PlayerNames = lines [12];
		retval.AIType1 = (AIType) (Convert.ToInt32 (lines [13]));
		retval.AIType2 = (AIType) (Convert.ToInt32(lines [14]));
		retval.MostBuiltPlayerShip = (ForegroundObjectType) (Convert.ToInt32(lines [15]));
		retval.AIDifficulty1 = FInt.Create (Convert.ToInt64 (lines [16]), false);
		retval.AIDifficulty2 = FInt.Create(Convert.ToInt64 (lines [17]), false);
		retval.HandicapDiff = FInt.Create(Convert.ToInt64 (lines [18]), false);

		retval.Options.ReadStateString(lines [19], false);

		return retval;
	}
}
