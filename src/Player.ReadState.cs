/*
 * Restores one player's saved state from a '|'-delimited state string and answers, from that
 * player's type and human role, what the player may do. ReadStateString splits strings by whether
 * they start with "00". Other strings go to PlayerNumberFromStateString to pick the player, then
 * to ReadStateStringOld, which reads fixed field positions. Strings starting with "00" are read as
 * segments tagged with two-digit codes, and the first segment selects the player that later
 * segments write into. AI players then get core bonus and guardian unlocks, and both paths end
 * with ResetUnitTypes and DatabaseContent.ResetUnlockedShipTypes. Each role getter switches on
 * HumanPlayerRole and throws for a role it does not list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#region enums

/// <summary>
/// The integer values are what state strings hold: both readers below cast a parsed number straight
/// to this enum, so changing a member's number changes how every existing state string is read.
/// </summary>
public enum PlayerType
{
	/// <summary>
	/// This player is a human player.
	/// If this Player is on the Host client,
	/// it is an actual player, so all the
	/// Actions they take should be sent to the
	/// server. If it isn't on the Host,
	/// they still represent an actual player,
	/// so their actions should be enacted rather
	/// than sent to the server. Their actions
	/// SHOULD, however, be *received* by the
	/// server, so that the non-Host client
	/// passes them along to the other clients.
	/// </summary>
	Player = 0,
	/// <summary>
	/// This player is an AI, so any actions
	/// they Want to take should not be enacted
	/// or sent, because it will be calculated
	/// on all the clients.
	/// </summary>
	AI = 1,
	/// <summary>A lobby slot nobody has taken yet, and one that is shut.</summary>
	Open = 2,
	Closed = 3,
	NeutralObservers = 4,
	/// <summary>
	/// Callers pass this as the player number of the AI team, so it is the first AI player's number.
	/// </summary>
	MajorAliens = 8,
}

#endregion

/// <summary>
/// Information about a Player in the game.
/// Each Player has a Number, which is stored
/// to seed any random numbers used for that
/// player AND for the space this player starts on.
/// However, the order of the players in Game.players
/// *must* be the same for each client in a game,
/// because PlayerController.PlayerIndex is the
/// index of this Player in Game.players.
/// </summary>
public partial class Player
{
	/// <summary>
	/// Sets the state of a player
	/// </summary>
	/// <param name="StateString">String with data about the player's state</param>
    public static void ReadStateString(string StateString)
    {
		// don't crash for no reason...
		if (StateString == "")
			return;
		
		// first figure out if it's a new style or an old style state string...
		if (!StateString.StartsWith("00"))
		{
			// The first '|' field is the player number, and that number is used directly as an
			// index into Game.Instance.players, so it must fall inside that list. The -1 answer
			// only comes back for an empty string, which has already returned above.
			int PIndex = PlayerNumberFromStateString(StateString);
			if (PIndex >= 0)
			{
				// The positional reader fills the fields of the player object it is called on, so
				// picking the index first decides whose state is overwritten.
				Game.Instance.players[PIndex].ReadStateStringOld(StateString);

                // AI players get the same three core bonus types here as on the segment path at
                // the end of this method, so both string forms leave AIs with equal unlocks.
                if (Game.Instance.players[PIndex].Type == PlayerType.AI)
                {
                    Game.Instance.players[PIndex].UnlockCoreBonusType(ForegroundObjectType.CoreFighter);
                    Game.Instance.players[PIndex].UnlockCoreBonusType(ForegroundObjectType.CoreBomber);
                    Game.Instance.players[PIndex].UnlockCoreBonusType(ForegroundObjectType.CoreBattleCruiser);
                }
            }
			return;
		}
		
		// Segments are separated by '|', and inside a segment the fields use ':', ';' or ','. A
		// value such as the player name therefore cannot hold those characters without moving
		// every later field.
		string[] CommandSplit = StateString.Split(new char[]{'|'});
		string Command = "";
        string[] Parameters = null;
		// Read from the "00" segment and checked after the loop: a value below 2 adds the first
		// guardian unlocks, and a value below 3 adds the dire guardians.
		int DetailLevel = 0;
        // Set only by the "00" segment. The string starts with "00", so that segment comes first
        // and sets this before any other segment writes through it.
        Player p_player = null;
		
		// Records whether a "15" segment set the role. Without one, a human-type player is given
		// the Normal role after the loop.
		bool HumanPlayerRoleSeen = false;

        foreach (string s_CommandSplit in CommandSplit)
        {
            try
            {
                // Empty pieces, such as the one after a trailing '|', and one-character pieces are
                // skipped instead of failing Substring.
                if (s_CommandSplit.Length < 2)
                {
                    continue;
                }
                // Example: the segment "0812345:30:0" gives the code "08" and the command
                // "12345:30:0".
                string CommandCode = s_CommandSplit.Substring(0, 2);
                Command = s_CommandSplit.Substring(2);
                Parameters = null;

                switch (CommandCode)
                {
                    #region "00"
                    // standard
                    case "00":
                        // The field order is detail level : player index : score : type :
                        // color-free name ... precisely detail, index, score, type, name, color,
                        // team. All seven fields are required, and a missing one throws and is
                        // rethrown below.
                        Parameters = Command.Split(new char[] { ':' });
                        DetailLevel = Convert.ToInt32(Parameters[0]);
                        // The player is chosen by list index, not by searching on Number, which is
                        // why every client must hold the players in the same order.
                        p_player = Game.Instance.players[Convert.ToInt32(Parameters[1])];
                        p_player.score = Convert.ToInt32(Parameters[2]);
                        p_player.Type = (PlayerType)Convert.ToInt32(Parameters[3]);
                        p_player.Name = Parameters[4];
                        p_player.Color = ColorMath.DeserializeFromInt(Convert.ToInt32(Parameters[5]));
                        p_player.Team = Convert.ToInt32(Parameters[6]);

                        // A player with a real name, or any human-type player, never keeps a score
                        // of 0 and is raised to 1. Other checks in this class test Score against 0
                        // and 1.
                        if ((p_player.Name != "" && p_player.Name != "???") ||
                            p_player.Type == PlayerType.Player)
                            if (p_player.score == 0) p_player.score = 1;
                        break;
                    #endregion

                    #region "01"
                    // research techs
                    case "01":
                        Parameters = Command.Split(new char[] { ':' });
                        
                        foreach (string s_Parameter in Parameters)
                        {
                            // Each ':'-separated number is a TechType, researched in listed order
                            // through the same call the positional reader uses for its tech field.
                            p_player.ResearchTech((TechType)Convert.ToInt32(s_Parameter), true, false, true);
                        }
                        break;
                    #endregion

                    #region "02"
                    // knowledge from planets
                    case "02":
                        Parameters = Command.Split(new char[] { ':' });
                        
                        foreach (string s_Parameter in Parameters)
                        {
                            string[] IndexAmountPair = s_Parameter.Split(new char[] { ',' });
                            // Each entry is "index,amount" and writes amount at that index, so a
                            // repeated index keeps its last amount. For example "4,10:4,25" leaves
                            // 25 at index 4.
                            p_player.KnowledgeFromPlanets[Convert.ToInt32(IndexAmountPair[0])] = Convert.ToInt32(IndexAmountPair[1]);
                        }
                        break;
                    #endregion
                    #region "03"
                    // AIUnitCapturablePopulation
                    case "03":
                        Parameters = Command.Split(new char[] { ':' });
                        
                        foreach (string s_Parameter in Parameters)
                        {
                            // Values are appended to whatever the collection already holds and
                            // nothing clears it first. The same holds for segments "04", "05",
                            // "21", "24" and "25".
                            p_player.AIUnitCapturablePopulation.Add((ForegroundObjectType)Convert.ToInt32(s_Parameter));
                        }
                        break;
                    #endregion
                    #region "04"
                    // shiptypes
                    case "04":
                        Parameters = Command.Split(new char[] { ':' });
                        
                        foreach (string s_Parameter in Parameters)
                        {
                            p_player.UnlockedBonusShipTypes.Add((ShipType)Convert.ToInt32(s_Parameter));
                        }
                        break;
                    #endregion

                    #region "05"
                    // core bonus types
                    case "05":
                        Parameters = Command.Split(new char[] { ':' });
                        
                        foreach (string s_Parameter in Parameters)
                        {
                            p_player.UnlockedCoreBonusTypes.Add((ForegroundObjectType)Convert.ToInt32(s_Parameter));
                        }
                        break;
                    #endregion
                    #region "06"
                    // AI settings
                    case "06":
                        Parameters = Command.Split(new char[] { ':' });
                        // The stored number is passed to FInt.Create with false, the same form
                        // this reader uses for every fixed-point field it restores.
                        p_player.AIDifficulty = FInt.Create(Convert.ToInt64(Parameters[0]), false);
                        string[] AITypesVals = Parameters[1].Split(new char[] { ',' });
                        // A single value such as "5" looks up a shared entry in
                        // AITypeData.Dictionary. A list such as "5,7" builds a new AITypeData from
                        // the AIType values in their order, and AITypes[0] later feeds the
                        // guardian seed.
                        if (AITypesVals.Length == 1)
                            p_player.AITypeData = AITypeData.Dictionary[Convert.ToInt32(Parameters[1])];
                        else
                        {
                            List<AIType> AITypes = new List<AIType>();
                            for (int i = 0; i < AITypesVals.Length; i++)
                                AITypes.Add((AIType)Convert.ToInt32(AITypesVals[i]));
                            p_player.AITypeData = new AITypeData(AITypes);
                        }
                        break;
                    #endregion
                    #region "07"
                        case "07":
                        // The whole command is the number, with no ':' splitting.
                        p_player.HandicapInteger = Convert.ToInt32(Command);
                        break;
                    #endregion
                    #region "08"
                    // resources
                    case "08":
                        Parameters = Command.Split(new char[] { ':' });
                        // The field order is metal : knowledge : more metal. The two metal values
                        // are added, so "1000:30:500" leaves storedMetal holding the sum of the
                        // raw values 1000 and 500, and storedKnowledge 30.
                        p_player.storedMetal = FInt.Create(Convert.ToInt64(Parameters[0]), false);
                        p_player.storedKnowledge = Convert.ToInt32(Parameters[1]);

                        p_player.storedMetal += FInt.Create(Convert.ToInt64(Parameters[2]), false);
                        break;
                    #endregion
                    #region "09"
                    // counters
                    case "09":
                        Parameters = Command.Split(new char[] { ':' });
                        // Field 0 is not read. Fields 1 to 3 are required, and field 4 is optional
                        // for strings written without it.
                        p_player.ReinforcementCounter = Convert.ToInt32(Parameters[1]);
                        p_player.AIProgressionLevelTotal = Convert.ToInt32(Parameters[2]);
                        p_player.NegativeAIProgressionOffset = Convert.ToInt32(Parameters[3]);
                        if (Parameters.Length > 4) p_player.extraAIPFloor = Convert.ToInt32(Parameters[4]);

                        break;
                    #endregion
                    #region "10"
                    // player stats
                    case "10":
                        // Replaces Stats outright. If no "10" segment appears, Stats keeps its
                        // earlier value and is only filled in after the loop when null.
                        p_player.Stats = PlayerStats.ReadCommaString(Command);
                        break;
                    #endregion
                    #region "11"
                    // more stuff
                    case "11":
                        Parameters = Command.Split(new char[] { ':' });
                        // Convert.ToBoolean accepts only "True" or "False", in any case, and
                        // throws otherwise. A later "13" segment replaces the whole GalaxySettings
                        // object and discards these two values.
                        p_player.GalaxySettings.PauseAllConstructors = Convert.ToBoolean(Parameters[0]);
                        p_player.GalaxySettings.IsShipMovementGrouped = Convert.ToBoolean(Parameters[1]);
                        // LastHomeCoreLevel picks the respawned home core tier, and
                        // LastHomeCoreCreatedSecond keeps a home station from respawning until
                        // game time passes it. Both checks are in the role getters below.
                        p_player.LastHomeCoreLevel = Convert.ToInt32(Parameters[2]);
                        p_player.LastHomeCoreCreatedSecond = Convert.ToInt32(Parameters[3]);
                        break;
                    #endregion
                    #region "12"
                    // more counters & numbers
                    case "12":
                        Parameters = Command.Split(new char[] { ':' });
                        // Fields 0 to 6 are required. Fields 7 to 10 are each read only when the
                        // segment is long enough, so shorter segments keep the current values of
                        // those counters.
                        p_player.LastCrossPlanetGameSecond_FirstAIPlayerOnly = Convert.ToInt32(Parameters[0]);
                        p_player.ResistanceFighterCounter = Convert.ToInt32(Parameters[1]);
                        p_player.MarauderCounter = Convert.ToInt32(Parameters[2]);
                        p_player.LastMiningGolemGameSecond = Convert.ToInt32(Parameters[3]);
                        p_player.LastRebelColonyGameSecond = Convert.ToInt32(Parameters[4]);
                        p_player.LastAutoAIProgressIncrementGameSecond = Convert.ToInt32(Parameters[5]);
                        p_player.LastAIScrapWaveGameSecond = Convert.ToInt32(Parameters[6]);
                        if (Parameters.Length > 7) p_player.PreservationWardenCounter = Convert.ToInt32(Parameters[7]);
                        if (Parameters.Length > 8) p_player.RoamingEnclaveCounter = Convert.ToInt32(Parameters[8]);
                        if (Parameters.Length > 9) p_player.ChampionCounter = Convert.ToInt32(Parameters[9]);
                        if (Parameters.Length > 10) p_player.NextCrossPlanetAnnounceInterval_FirstAIPlayerOnly = Convert.ToInt32(Parameters[10]);
                        break;
                    #endregion
                    #region "13"
                    // galaxy settings
                    case "13":
                        // Replaces the player's whole settings object with the parsed one.
                        p_player.GalaxySettings = PlayerGalaxySettings.DeserializeFromString(Command);
                        break;
                    #endregion
                    #region "14"
                    // per-planet settings
                    case "14":
                        // Entries are ';'-separated, and each is "index:settings". Clearing first
                        // means planets missing from the string lose any earlier settings. An
                        // empty command gives one empty entry, whose index fails to parse and is
                        // rethrown below.
                        Parameters = Command.Split(new char[] { ';' });
                        p_player.PerPlanetSettings.Clear();
                        foreach (string s_entry in Parameters)
                        {
                            string[] IndexAndValues = s_entry.Split(new char[] { ':' });
                            int Index = Convert.ToInt32(IndexAndValues[0]);
                            // Only the text after the first ':' is passed on as the settings.
                            p_player.PerPlanetSettings[Index] = PlayerPlanetSettings.DeserializeFromString(IndexAndValues[1]);
                        }
                        break;
                    #endregion
                    #region "15"
                    // human player role
                    case "15":
                        p_player.HumanPlayerRole = (HumanPlayerRole)Convert.ToInt32(Command);
                        // The flag is set even when the player turns out to be an AI, whose role
                        // is reset to None after the loop anyway.
                        HumanPlayerRoleSeen = true;
                        break;
                    #endregion
                    #region "16"
                    // experience stuff
                    case "16":
                        Parameters = Command.Split(new char[] { ':' });
                        p_player.ExperiencePoints = Convert.ToInt32(Parameters[0]);
                        p_player.ExperienceLevel = Convert.ToInt32(Parameters[1]);
                        break;
                    #endregion
                    #region "17"
                    // stats hiding
                    case "17":
                        Parameters = Command.Split(new char[] { ':' });
                        // The three ':'-separated flags are required and read in order: AI type,
                        // AI difficulty, handicap.
                        p_player.HideAITypeOnGalaxyStats = Configuration.ReadBool(Parameters[0]);
                        p_player.HideAIDifficultyOnGalaxyStats = Configuration.ReadBool(Parameters[1]);
                        p_player.HideHandicapOnGalaxyStats = Configuration.ReadBool(Parameters[2]);
                        break;
                    #endregion
                    #region "18"
                    // multiplayer slot reservations
                    case "18":
                        p_player.SlotIsReservedInLobby = Configuration.ReadBool(Command);
                        break;
                    #endregion
                    #region "19"
                    // new stuff for units & modules
                    case "19":
                        p_player.SpentModuleUnlockPoints = Convert.ToInt32(Command);
                        break;
                    #endregion
                    #region "20"
                    // new new stuff for units & modules
                    case "20":
                        // This type is what GetStartingHeroUnitType and GetRespawnHeroType return
                        // for free-agent roles.
                        p_player.CurrentlySelectedHeroUnitType = (ForegroundObjectType)Convert.ToInt32(Command);
                        break;
                    #endregion
                    #region "21"
                    // new module loadout stuff
                    case "21":
                        Parameters = Command.Split(new char[] { ':' });

                        for (int i = 0; i < Parameters.Length; i++)
                        {
                            // Each ':'-separated number is added as a module type in string order.
                            p_player.LastChosenHeroUnitModuleLoadout.Add((ForegroundObjectType)Convert.ToInt32(Parameters[i]));
                        }
                        break;
                    #endregion
                    #region "22"
                    // stored shadow capacitor
                    case "22":
                        // GetShouldRespawnHeroUnit needs this value to be at least 100.
                        p_player.StoredShadowCapacitor = Convert.ToInt32(Command);
                        break;
                    #endregion
                    #region "23"
                    // control group armies
                    case "23":
                        Parameters = Command.Split(new char[] { ';' });

                        // The loop runs over the settings array, not over the parsed entries. A
                        // string with fewer ';' entries than the array throws, and extra entries
                        // are ignored.
                        for (int i = 0; i < p_player.PerControlGroupSettings.Length; i++)
                        {
                            p_player.PerControlGroupSettings[i] = PlayerControlGroupSettings.DeserializeFromString(Parameters[i]);
                        }
                        break;
                        #endregion
                    #region "24"
                        // unlocked special ColonizationTypes as of v1.26
                        case "24":
                        Parameters = Command.Split(new char[] { ':' });

                        for (int i = 0; i < Parameters.Length; i++)
                        {
                            // Types added here count toward the three-type minimum that AI players
                            // are filled up to after the loop.
                            p_player.UnlockedSpecialTypes.Add((ForegroundObjectType)Convert.ToInt32(Parameters[i]));
                        }
                        break;
                    #endregion
                    #region "25"
                        // corruptedbonustypes as of v1.26
                        case "25":
                        Parameters = Command.Split(new char[] { ':' });

                        for (int i = 0; i < Parameters.Length; i++)
                        {
                            p_player.CorruptedBonusShipTypes.Add((ShipType)Convert.ToInt32(Parameters[i]));
                        }
                        break;
                    #endregion
                    #region "26"
                        // AI salvage
                        case "26":
                        Parameters = Command.Split(new char[] { ':' });
                        // Read as a plain Int64, not through FInt.Create, unlike the fixed-point
                        // fields.
                        p_player.AISalvage = Convert.ToInt64(Parameters[0]);
                        p_player.GameSecondOfLastTimeAISalvageIncreasedFromZero = Convert.ToInt32(Parameters[1]);
                        if (Parameters.Length > 2) p_player.GameSecondOfLastSalvageWave = Convert.ToInt32(Parameters[2]);
                        break;
                    #endregion
                    #region "27"
                        // no longer used
                        case "27":
                            // The segment is consumed without effect. It still parses and raises
                            // no error.
                            break;
                    #endregion
                    #region "28"
                        // reinforcements financial status
                        case "28":
                        Parameters = Command.Split(new char[] { ':' });
                        // Field 0 is required. Fields 1 and 2 are read together only when at least
                        // three fields exist, so a two-field segment ignores field 1. Fields 3 to
                        // 6 are each optional.
                        p_player.SurplusWaveStrengthDonatedFromReinforcements = FInt.Create(Convert.ToInt64(Parameters[0]), false);
                        if (Parameters.Length > 2)
                        {
                            p_player.AccumulatedStrengthForNextWave = FInt.Create(Convert.ToInt64(Parameters[1]), false);
                            p_player.NumberOfEntryPointsDetectedAfterAnnouncingLastWave = Convert.ToInt32(Parameters[2]);
                        }
                        if (Parameters.Length > 3) p_player.WaitingBasedMultiplierForNextNormalWave = FInt.Create(Convert.ToInt64(Parameters[3]), false);
                        if (Parameters.Length > 4) p_player.CannotBuildWarheadFlaggedThingsUntil = Convert.ToInt32(Parameters[4]);
                        if (Parameters.Length > 5) p_player.SurplusCPAStrengthDonatedFromReinforcements = FInt.Create(Convert.ToInt64(Parameters[5]), false);
                        if (Parameters.Length > 6) p_player.TotalNormalWavesSentThusFar = Convert.ToInt32(Parameters[6]);
                        break;
                    #endregion
                    #region "29"
                        // mime units
                        case "29":
                            // An empty command adds nothing, and entries that are empty or lack a
                            // ',' are skipped instead of throwing.
                            if (Command.Length > 0)
                            {
                                Parameters = Command.Split(new char[] { ':' });
                                for (int i = 0; i < Parameters.Length; i++)
                                {
                                    string s_Parameter = Parameters[i];

                                    if (s_Parameter.Length <= 0) continue;

                                    string[] InnerParameters = s_Parameter.Split(new char[] { ',' });

                                    if (InnerParameters.Length < 2) continue;

                                    // Each "type,count" entry writes count for that type, so a
                                    // repeated type keeps its last count.
                                    p_player.MimeSalvagedTypes[(ForegroundObjectType)Convert.ToInt32(InnerParameters[0])] = Convert.ToInt32(InnerParameters[1]);
                                }
                            }
                        break;
                    #endregion
                    // Unknown codes are ignored, so a string with extra segment kinds still loads.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Any parse failure stops the whole read and rethrows with the segment text, its
                // command and the original exception. Segments applied before it stay applied, and
                // the post-processing below does not run.
                throw new Exception(s_CommandSplit + "\n" + Command + "\n" + e.ToString());
            }
        }

		// Runs once after every segment is applied, so it sees the final Type, AITypeData,
		// progression total and unlocked lists.
		if (p_player.Type == PlayerType.AI) {
            p_player.UnlockCoreBonusType(ForegroundObjectType.CoreFighter);
            p_player.UnlockCoreBonusType(ForegroundObjectType.CoreBomber);
            p_player.UnlockCoreBonusType(ForegroundObjectType.CoreBattleCruiser);

            // An AI never keeps a human role, even if a "15" segment set one.
            p_player.HumanPlayerRole = HumanPlayerRole.None;

            // the new special colonization types as of v1.26:
            if (DetailLevel < 2)
            {
                // The seed comes only from saved values, so clients reading the same string make
                // the same random picks. Example: Number 9, first AIType value 3 and
                // aIProgressionLevelTotal 60 give a seed of 90 + 30 + 60 = 180.
                int RandomSeed = p_player.Number * 10 + (int)p_player.AITypeData.AITypes[0] * 10 + p_player.aIProgressionLevelTotal;
                MersenneTwister R = new MersenneTwister(RandomSeed);
                // Discards Number × 10 values, 90 for player 9. The block below uses Number × 13
                // from the same seed, so the two blocks draw from different points.
                for (int i = p_player.Number * 10; i-- > 0; ) R.Next();

                // Counts types from "24" segments and from the positional data. Only when none
                // exist is a MainCombatGuardiansI pick made first.
                if (p_player.UnlockedSpecialTypes.Count <= 0)
                {
                    // there were none, so we need to add a tier 1 main combat guardian, to not break AIs saved
                    // in previous versions...
                    p_player.UnlockRandomSpecialType(BuyCategory.MainCombatGuardiansI, R);
                }

                // The loop start is read once after the branch above, so it makes 3 − Count calls.
                // With one type already unlocked, two AIGuardiansI calls follow, and with three or
                // more it makes none.
                for (int i = p_player.UnlockedSpecialTypes.Count; i < 3; i++)
                {
                    p_player.UnlockRandomSpecialType(BuyCategory.AIGuardiansI, R);
                }
            }

            // When DetailLevel is 0 or 1, both this block and the one above run, each with its own
            // generator.
            if (DetailLevel < 3)
            {
                int RandomSeed = p_player.Number * 10 + (int)p_player.AITypeData.AITypes[0] * 10 + p_player.aIProgressionLevelTotal;
                MersenneTwister R = new MersenneTwister(RandomSeed);
                for (int i = p_player.Number * 13; i-- > 0; ) R.Next();
                // DIRE...

                for (int i = 0; i < 3; i++)
                {
                    // Three DireGuardians picks are made regardless of how many special types the
                    // player already has.
                    p_player.UnlockRandomSpecialType(BuyCategory.DireGuardians, R);
                }
            }
        }
        else
        {
            // Only strings that set no role are adjusted. An explicit "15" value is kept for every
            // non-AI type.
            if (!HumanPlayerRoleSeen)
            {
                // is this an old save that was a Helper-only game?
                if (p_player.Type == PlayerType.Player || (p_player.Type == PlayerType.Player && p_player.Score > 0))
                {
                    // Any Player-type entry gets the Normal role. Open, closed and other non-AI
                    // types keep whatever role they already had.
                    p_player.HumanPlayerRole = HumanPlayerRole.Normal;
                }
            }
        }

        // Guarantees a non-null Stats even when no "10" segment appeared.
        if (p_player.Stats == null)
            p_player.Stats = new PlayerStats();

        // Runs after all fields are restored, so the reset sees the final loaded data. The
        // database-wide reset follows it, as in ReadStateStringOld.
        p_player.ResetUnitTypes();

        DatabaseContent.ResetUnlockedShipTypes();
    }

    /// <summary>
    /// Positional form: field 0 is the player number, read by PlayerNumberFromStateString. Fields
    /// 1–5 and 7–12 are required, with fields 6 and 13 not read. Fields from 14 on are optional and
    /// get defaults when missing. Fewer than 13 fields throws.
    /// </summary>
    public void ReadStateStringOld(string StateString)
    {
        // don't crash for no reason...
        if (StateString == "")
            return;

        string[] SubSplit = StateString.Split(new char[] { '|' });

        // The score, type, name and color fields mirror those of the "00" segment, and the same
        // rule raising a score of 0 to 1 follows.
        score = Convert.ToInt32(SubSplit[1]);
        Type = (PlayerType)Convert.ToInt32(SubSplit[2]);
        Name = SubSplit[3];
        Color = ColorMath.DeserializeFromInt(Convert.ToInt32(SubSplit[4]));

        if ((Name != "" && Name != "???") || Type == PlayerType.Player)
			if (score == 0) score = 1;

		// modulestates

        if (SubSplit[5] != "")
        {
            string[] ModuleSplitStates = SubSplit[5].Split(new char[] { ':' });
            foreach (string s_ModSplt in ModuleSplitStates)
                ResearchTech((TechType)Convert.ToInt32(s_ModSplt), true, false, true);
        }
        // A value with an "A" is a raw fixed-point number for FInt.Create, and one without is a
        // whole number assigned directly. So "A12345" and "7" are read differently. The metal
        // fields 10 and 15 follow the same rule.
        if (SubSplit[7].IndexOf("A") < 0) AIDifficulty = Convert.ToInt32(SubSplit[7]);
        else AIDifficulty = FInt.Create(Convert.ToInt64(SubSplit[7].Replace("A", "")), false);
        if (SubSplit[10].IndexOf("A") < 0) storedMetal = Convert.ToInt32(SubSplit[10]);
        else storedMetal = FInt.Create(Convert.ToInt64(SubSplit[10].Replace("A", "")), false);
        // Field 15 adds more metal to field 10. When the string has no field 15, 5000 is added
        // instead.
        if (SubSplit.Length > 15)
            if (SubSplit[15].IndexOf("A") < 0) storedMetal += Convert.ToInt32(SubSplit[15]);
            else storedMetal += FInt.Create(Convert.ToInt64(SubSplit[15].Replace("A", "")), false);
        else storedMetal += 5000;
        // Only a single dictionary lookup exists here. The list form of AI types is read only in
        // the "06" segment.
        this.AITypeData = AITypeData.Dictionary[Convert.ToInt32(SubSplit[8])];
        HandicapInteger = Convert.ToInt32(SubSplit[9]);
        storedKnowledge = Convert.ToInt32(SubSplit[11]);

        if (SubSplit[12] != "")
        {
            string[] ProxyGateSplitStates = SubSplit[12].Split(new char[] { ':' });
            foreach (string s_ProxSplit in ProxyGateSplitStates)
            {
                string[] ProxyGateSplitParms = s_ProxSplit.Split(new char[] { ',' });
                // Each entry is "index,amount", written at that index just as in the "02" segment.
                KnowledgeFromPlanets[Convert.ToInt32(ProxyGateSplitParms[0])] = Convert.ToInt32(ProxyGateSplitParms[1]);
            }
        }

        // Without field 14, ReinforcementCounter keeps its current value.
        if (SubSplit.Length > 14) ReinforcementCounter = Convert.ToInt32(SubSplit[14]);

        // A plain value is scaled by 10, and an "A"-marked value is used as it stands. So "3"
        // gives 30, "A35" gives 35, and a missing field gives 0.
        if (SubSplit.Length > 20) 
            if (SubSplit[20].IndexOf("A") < 0) NegativeAIProgressionOffset = Convert.ToInt32(SubSplit[20]) * 10;
            else NegativeAIProgressionOffset = Convert.ToInt32(SubSplit[20].Replace("A", ""));
        else NegativeAIProgressionOffset = 0;

        // Same scaling as field 20. "6" gives 60, "A65" gives 65, and a missing field defaults to
        // 60.
        if (SubSplit.Length > 16)
            if (SubSplit[16].IndexOf("A") < 0) AIProgressionLevelTotal = Convert.ToInt32(SubSplit[16]) * 10;
            else AIProgressionLevelTotal = Convert.ToInt32(SubSplit[16].Replace("A", ""));
        else AIProgressionLevelTotal = 60;
        if (SubSplit.Length > 17) Stats = PlayerStats.ReadCommaString(SubSplit[17]);
        else Stats = new PlayerStats();
        if (SubSplit.Length > 18 && SubSplit[18] != "")
        {
            string[] SplitColLines = SubSplit[18].Split(new char[] { ':' });
            foreach (string s_ColUnitStr in SplitColLines)
            {
                AIUnitCapturablePopulation.Add((ForegroundObjectType)Convert.ToInt32(s_ColUnitStr));
            }
        }
        // A value of "0" in field 19 counts as an empty list.
        if (SubSplit.Length > 19 && SubSplit[19] != "" && SubSplit[19] != "0")
        {
            string[] SplitColLines = SubSplit[19].Split(new char[] { ':' });
            foreach (string x in SplitColLines)
            {
                UnlockedBonusShipTypes.Add((ShipType)Convert.ToInt32(x));
            }
        }
        // Without field 21, the player goes on team 1.
        if (SubSplit.Length > 21) Team = Convert.ToInt32(SubSplit[21]);
        else Team = 1;

        if (SubSplit.Length > 22 && SubSplit[22] != "")
        {
            string[] SplitCoreLines = SubSplit[22].Split(new char[] { ':' });
            foreach (string x in SplitCoreLines)
            {
                UnlockedCoreBonusTypes.Add((ForegroundObjectType)Convert.ToInt32(x));
            }
        }

        // A fresh settings object replaces the old one, and only the two flags below are restored
        // into it.
        GalaxySettings = new PlayerGalaxySettings();
        if (SubSplit.Length > 24) GalaxySettings.PauseAllConstructors = Convert.ToBoolean(SubSplit[24]);
        else GalaxySettings.PauseAllConstructors = false;
        if (SubSplit.Length > 25) GalaxySettings.IsShipMovementGrouped = Convert.ToBoolean(SubSplit[25]);
        else GalaxySettings.IsShipMovementGrouped = false;
        if (SubSplit.Length > 28) LastCrossPlanetGameSecond_FirstAIPlayerOnly = Convert.ToInt32(SubSplit[28]);
        // A missing field 29 or a count below 1 leaves SaveCount at 0, and the block below then
        // adds 25000 metal and 9000 knowledge on top of the loaded amounts.
        int SaveCount = 0;
        if (SubSplit.Length > 29) SaveCount = Convert.ToInt32(SubSplit[29]);
        if (SaveCount < 1)
        {
            StoredMetal += 25000;
            StoredKnowledge += 9000;
        }

        // Fields 30 to 37 are each optional, and a missing one leaves the current value in place.
        // Field 37 is also skipped when it is empty.
        if (SubSplit.Length > 30) LastHomeCoreLevel = Convert.ToInt32(SubSplit[30]);
        if (SubSplit.Length > 31) LastHomeCoreCreatedSecond = Convert.ToInt32(SubSplit[31]);
        if (SubSplit.Length > 32) MarauderCounter = Convert.ToInt32(SubSplit[32]);
        if (SubSplit.Length > 33) ResistanceFighterCounter = Convert.ToInt32(SubSplit[33]);
        if (SubSplit.Length > 34) LastMiningGolemGameSecond = Convert.ToInt32(SubSplit[34]);
        if (SubSplit.Length > 35) LastRebelColonyGameSecond = Convert.ToInt32(SubSplit[35]);
        if (SubSplit.Length > 36) LastAutoAIProgressIncrementGameSecond = Convert.ToInt32(SubSplit[36]);
        if (SubSplit.Length > 37 && SubSplit[37].Length > 0) LastAIScrapWaveGameSecond = Convert.ToInt32(SubSplit[37]);

        // The role is set to Normal for every Player-type entry, whatever its score.
        if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 0))
        {
            // Should role by "normal", because that role enables the old campaign to work as designed:
            HumanPlayerRole = HumanPlayerRole.Normal;
        }

        // Same closing resets as the segment reader, in the same order.
        ResetUnitTypes();

        DatabaseContent.ResetUnlockedShipTypes();
    }

	/// <summary>
	/// Determines which player number a given state string is for
	/// </summary>
	/// <param name="StateString">The state of the player</param>
	/// <returns>the player number of that state</returns>
	public static int PlayerNumberFromStateString(string StateString)
	{
        // don't crash for no reason...
        if (StateString == "")
            return -1;

        // Only the first '|' field is parsed. A non-numeric first field makes Convert.ToInt32
        // throw instead of returning -1.
        string[] SubSplit = StateString.Split(new char[] { '|' });

		return Convert.ToInt32(SubSplit[0]);
	}
	#region human player role stuff
	/// <summary>
	/// Only a non-AI proposed type can be accepted. Allowed moves are: from None to any role; from
	/// Normal only to NormalAndFreeAgent; from HelperOnly to Normal, FreeAgent or
	/// NormalAndFreeAgent. FreeAgent and NormalAndFreeAgent accept no change. The AI test looks at
	/// the proposed type, not this player's Type.
	/// </summary>
	public bool GetMayChangeToRole(HumanPlayerRoleData ProposedRole, PlayerType ProposedPlayerType)
	{
		if (ProposedPlayerType == PlayerType.AI)
			return false;

		switch (this.HumanPlayerRole)
		{
			case HumanPlayerRole.None:
				return true;
			case HumanPlayerRole.Normal:
				switch (ProposedRole.Role)
				{
				case HumanPlayerRole.NormalAndFreeAgent:
					return true;
                default:
					return false;
                }
			case HumanPlayerRole.FreeAgent:
				return false;
			case HumanPlayerRole.NormalAndFreeAgent:
				return false;
			case HumanPlayerRole.HelperOnly:
				switch (ProposedRole.Role)
				{
					case HumanPlayerRole.Normal:
					case HumanPlayerRole.FreeAgent:
					case HumanPlayerRole.NormalAndFreeAgent:
						return true;
					case HumanPlayerRole.HelperOnly:
					default:
						return false;
				}
		}

		throw new Exception("Player.MayChangeToRole: unexpected current role: " + this.HumanPlayerRole);
	}

	/// <summary>
	/// True only for a Normal or NormalAndFreeAgent role on a Player-type entry. AI, open and
	/// closed entries always get false.
	/// </summary>
	public bool GetMayBeGivenResourcesOrShips()
	{
		if (Type == PlayerType.AI)
			return false;

		switch (this.HumanPlayerRole)
		{
			case HumanPlayerRole.None:
				return false;
			case HumanPlayerRole.Normal:
			case HumanPlayerRole.NormalAndFreeAgent:
				if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 1))
					return true;
				else
					return false;
			case HumanPlayerRole.FreeAgent:
				return false;
			case HumanPlayerRole.HelperOnly:
				return false;
		}

		throw new Exception("Player.MayBeGivenResourcesOrShips: unexpected current role: " + this.HumanPlayerRole);
	}

	/// <summary>
	/// Unlike the resource check above, this does not test for Player type. Any non-AI entry in the
	/// Normal or NormalAndFreeAgent role starts with a home station.
	/// </summary>
	public bool GetStartsWithHumanHomeCommandStation()
	{
		if (Type == PlayerType.AI)
			return false;

		switch (this.HumanPlayerRole)
		{
			case HumanPlayerRole.None:
				return false;
			case HumanPlayerRole.Normal:
			case HumanPlayerRole.NormalAndFreeAgent:
				return true;
			case HumanPlayerRole.FreeAgent:
				return false;
			case HumanPlayerRole.HelperOnly:
				return false;
		}

		throw new Exception("Player.GetsHumanHomeCommandStation: unexpected current role: " + this.HumanPlayerRole);
	}

    /// <summary>
    /// Free-agent roles start with the hero type chosen in segment "20". Every other role, and any
    /// AI, gets None.
    /// </summary>
    public ForegroundObjectType GetStartingHeroUnitType()
    {
        if (Type == PlayerType.AI)
            return ForegroundObjectType.None;

        switch (this.HumanPlayerRole)
        {
            case HumanPlayerRole.None:
                return ForegroundObjectType.None;
            case HumanPlayerRole.Normal:
                return ForegroundObjectType.None;
            case HumanPlayerRole.FreeAgent:
            case HumanPlayerRole.NormalAndFreeAgent:
                return CurrentlySelectedHeroUnitType;
            case HumanPlayerRole.HelperOnly:
                return ForegroundObjectType.None;
        }

        throw new Exception("Player.GetStartingHeroUnitType: unexpected current role: " + this.HumanPlayerRole);
    }

    /// <summary>
    /// Only Normal-type human roles on Player entries respawn. The player must have no cores and no
    /// home stations, the game second must be past the last home core's creation second, the game
    /// must not be over, and the campaign must not be in defender mode.
    /// </summary>
    public bool GetShouldRespawnHumanHomeCommandStation()
	{
		if (Type == PlayerType.AI)
			return false;

		switch (this.HumanPlayerRole)
		{
			case HumanPlayerRole.None:
				return false;
			case HumanPlayerRole.Normal:
			case HumanPlayerRole.NormalAndFreeAgent:
                if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 1))
                {
                    if (CommandStationCores.Count == 0 &&
                    CommandStationsHome.Count == 0 &&
                    LastHomeCoreCreatedSecond < Game.Instance.GameSecond &&
                    !Game.Instance.IsGameOver &&
                    !Game.Instance.Options.Campaign.IsDefender)
                    {
                        return true;
                    }
                }

				return false;
            case HumanPlayerRole.FreeAgent:
				return false;
			case HumanPlayerRole.HelperOnly:
				return false;
		}

		throw new Exception("Player.GetShouldRespawnHumanHomeCommandStation: unexpected current role: " + this.HumanPlayerRole);
	}

    /// <summary>
    /// For free-agent roles, a respawn needs no hero ships alive and a stored capacitor of at least
    /// 100. So 99 gives false, and 100 with no heroes gives true.
    /// </summary>
    public bool GetShouldRespawnHeroUnit()
    {
        if (Type == PlayerType.AI)
            return false;

        switch (this.HumanPlayerRole)
        {
            case HumanPlayerRole.None:
                return false;
            case HumanPlayerRole.Normal:
                return false;
            case HumanPlayerRole.FreeAgent:
            case HumanPlayerRole.NormalAndFreeAgent:
                if (HumanHeroShips.Count > 0)
                    return false;
                if (StoredShadowCapacitor < 100)
                    return false;
                return true;
            case HumanPlayerRole.HelperOnly:
                return false;
        }

        throw new Exception("Player.GetShouldRespawnHeroUnit: unexpected current role: " + this.HumanPlayerRole);
    }

    /// <summary>
    /// This getter also writes state: it raises LastHomeCoreLevel to the highest AI tech level,
    /// with a minimum of 1, and never lowers it. Example: AI tech levels 2 and 4 with a stored
    /// level of 1 raise it to 4, which picks the tier III core.
    /// </summary>
    public ForegroundObjectType GetRespawnHomeCommandStationType()
	{
		if (Type == PlayerType.AI)
			return ForegroundObjectType.None;

		switch (this.HumanPlayerRole)
		{
			case HumanPlayerRole.None:
				return ForegroundObjectType.None;
			case HumanPlayerRole.Normal:
            case HumanPlayerRole.NormalAndFreeAgent:
                if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 1))
                {
                    ForegroundObjectType rtn = ForegroundObjectType.OrbitalCommandStationHomeCore;

                    int Level = 1;
                    foreach (Player p in Game.Instance.players)
                    {
                        if (p.Type == PlayerType.AI)
                        {
                            if (p.AITechLevel > Level)
                                Level = p.AITechLevel;
                        }
                    }

                    if (LastHomeCoreLevel < Level)
                        LastHomeCoreLevel = Level;

                    // Level 3 or higher picks tier III, level 2 picks tier II, and level 1 keeps
                    // the base home core.
                    if (LastHomeCoreLevel >= 3)
                        rtn = ForegroundObjectType.OrbitalCommandStationHomeCoreIII;
                    else if (LastHomeCoreLevel == 2)
                        rtn = ForegroundObjectType.OrbitalCommandStationHomeCoreII;

                    return rtn;
                }
                else
                    return ForegroundObjectType.None;
			case HumanPlayerRole.FreeAgent:
				return ForegroundObjectType.None;
			case HumanPlayerRole.HelperOnly:
				return ForegroundObjectType.None;
		}

		throw new Exception("Player.GetRespawnUnitType: unexpected current role: " + this.HumanPlayerRole);
	}

    /// <summary>
    /// Gives the same answers as GetStartingHeroUnitType, so a respawned hero matches the currently
    /// selected type.
    /// </summary>
    public ForegroundObjectType GetRespawnHeroType()
    {
        if (Type == PlayerType.AI)
            return ForegroundObjectType.None;

        switch (this.HumanPlayerRole)
        {
            case HumanPlayerRole.None:
                return ForegroundObjectType.None;
            case HumanPlayerRole.Normal:
                return ForegroundObjectType.None;
            case HumanPlayerRole.FreeAgent:
            case HumanPlayerRole.NormalAndFreeAgent:
                return CurrentlySelectedHeroUnitType;
            case HumanPlayerRole.HelperOnly:
                return ForegroundObjectType.None;
        }

        throw new Exception("Player.GetRespawnUnitType: unexpected current role: " + this.HumanPlayerRole);
    }

    /// <summary>
    /// Uses the same rule as GetMayBeGivenResourcesOrShips: a Normal or NormalAndFreeAgent role on
    /// a Player-type entry.
    /// </summary>
    public bool GetIsEligibleForFoldouts()
	{
		if (Type == PlayerType.AI)
			return false;

		switch (this.HumanPlayerRole)
		{
			case HumanPlayerRole.None:
				return false;
			case HumanPlayerRole.Normal:
            case HumanPlayerRole.NormalAndFreeAgent:
                if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 1))
                    return true;
                else
                    return false;
            case HumanPlayerRole.FreeAgent:
				return false;
			case HumanPlayerRole.HelperOnly:
				return false;
		}

		throw new Exception("Player.GetIsEligibleForFoldouts: unexpected current role: " + this.HumanPlayerRole);
	}

    /// <summary>
    /// Only the Normal role also needs Player type. FreeAgent, NormalAndFreeAgent and HelperOnly
    /// count as in the game for any non-AI type, and None never does.
    /// </summary>
    public bool GetIsHumanPlayerInTheGame()
    {
        if (Type == PlayerType.AI)
            return false;

        switch (this.HumanPlayerRole)
        {
            case HumanPlayerRole.None:
                return false;
            case HumanPlayerRole.Normal:
                if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 1))
                    return true;
                else
                    return false;
            case HumanPlayerRole.FreeAgent:
            case HumanPlayerRole.NormalAndFreeAgent:
                return true;
            case HumanPlayerRole.HelperOnly:
                return true;
        }

        throw new Exception("Player.GetIsHumanPlayerInTheGame: unexpected current role: " + this.HumanPlayerRole);
    }

    /// <summary>
    /// Answers like GetIsHumanPlayerInTheGame, except that AI players count as in the game.
    /// </summary>
    public bool GetIsHumanOrAIPlayerInTheGame()
    {
        if (Type == PlayerType.AI)
            return true;

        switch (this.HumanPlayerRole)
        {
            case HumanPlayerRole.None:
                return false;
            case HumanPlayerRole.Normal:
                if (Type == PlayerType.Player || (Type == PlayerType.Player && Score > 1))
                    return true;
                else
                    return false;
            case HumanPlayerRole.FreeAgent:
            case HumanPlayerRole.NormalAndFreeAgent:
                return true;
            case HumanPlayerRole.HelperOnly:
                return true;
        }

        throw new Exception("Player.GetIsHumanOrAIPlayerInTheGame: unexpected current role: " + this.HumanPlayerRole);
    }

    #endregion
}
