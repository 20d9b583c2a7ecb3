/*
 * Loads taunt voice lines for each AI voice command from the current language and plays them
 * without repeating too often. Initialization fills the full list per command. Playback refills a
 * shuffled partial list from it and draws lines one at a time without replacement. Game-second
 * timestamps enforce one line per second overall and a cooldown per command. Chosen lines go out
 * as a game command carrying the sound name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VoiceCommands
{
    /// <summary>
    /// The complete set of lines per command, filled by Intialize.
    /// </summary>
    public static Dictionary<AIVoiceCommand, List<VoiceLineItem>> AICommandListsFull = new Dictionary<AIVoiceCommand, List<VoiceLineItem>>();
    /// <summary>
    /// Lines still unplayed in the current cycle, consumed by ExecuteAIVoiceCommand and refilled
    /// from the full list when empty.
    /// </summary>
    public static Dictionary<AIVoiceCommand, List<VoiceLineItem>> AICommandListsPartial = new Dictionary<AIVoiceCommand, List<VoiceLineItem>>();
    /// <summary>
    /// The game second each command last played, used for its cooldown.
    /// </summary>
    public static Dictionary<AIVoiceCommand, int> AICommandsLastPlayed = new Dictionary<AIVoiceCommand, int>();
    public static Dictionary<String, VoiceLineItem> VoiceItemsByFilename = new Dictionary<string, VoiceLineItem>();

    public static int LastVoiceGameSecond = 0;
    /// <summary>
    /// Runs only once, since a non-empty full dictionary means it already ran. For each command it
    /// probes keys "Taunt_&lt;command&gt;_1", then _2 and so on, stopping at the first missing key.
    /// The path "AI/" plus the key is stored as the sound name.
    /// </summary>
    public static void Intialize()
    {
        if (VoiceCommands.AICommandListsFull.Count > 0)
            return;
        for (AIVoiceCommand list = AIVoiceCommand.HumanPlanetLost; list < AIVoiceCommand.TypeCount; list++)
        {
            VoiceCommands.AICommandListsFull[list] = new List<VoiceLineItem>();
            VoiceCommands.AICommandListsPartial[list] = new List<VoiceLineItem>();
            int tauntNumber = 0;
            bool foundAnother = true;
            while (foundAnother)
            {
                foundAnother = false;
                tauntNumber++;
                string languageKey = "Taunt_" + list.ToString() + "_" + tauntNumber;
                string filePath = "AI/" + languageKey;
                if (Language.Current.Contains(languageKey) && VoiceCommands.AddFileToLists(filePath, Language.Current.GetValue(languageKey), new List<VoiceLineItem>[]{VoiceCommands.AICommandListsFull[list]}))
                    foundAnother = true;
            }
        }
    }

    /// <summary>
    /// Adds the same item to every given list and indexes it by sound name. A repeated name
    /// replaces the earlier index entry. It returns true in every case.
    /// </summary>
    public static bool AddFileToLists(String Filename, String RelatedText, params List<VoiceLineItem>[] Lists)
    {
        VoiceLineItem voiceLineItem = new VoiceLineItem(Filename, RelatedText);
        for (int i = 0; i < Lists.Length; i++)
        {
            Lists[i].Add(voiceLineItem);
        }
        VoiceCommands.VoiceItemsByFilename[voiceLineItem.SoundName] = voiceLineItem;
        return true;
    }

    /// <summary>
    /// Forgets cooldowns and empties the partial lists, so the next play of each command starts a
    /// fresh shuffled cycle. Full lists are kept, and UI-less games skip the reset.
    /// </summary>
    public static void ResetAIVoiceHistory()
    {
        if (Game.IsUILess)
            return;
        VoiceCommands.AICommandsLastPlayed.Clear();
        VoiceCommands.LastVoiceGameSecond = 0;
        for (AIVoiceCommand aivoiceCommand = AIVoiceCommand.HumanPlanetLost; aivoiceCommand < AIVoiceCommand.TypeCount; aivoiceCommand++)
        {
            if (VoiceCommands.AICommandListsPartial.ContainsKey(aivoiceCommand))
                VoiceCommands.AICommandListsPartial[aivoiceCommand].Clear();
        }
    }

    /// <summary>
    /// Only the host picks a line, and at most one per game second across all commands. The default
    /// cooldown is 300 seconds, while HumanPlanetLost and HumanFailedAttack use 60. For example,
    /// one played at second 100 can replay at 160 but not at 159.
    /// </summary>
    public static void ExecuteAIVoiceCommand(AIVoiceCommand Command)
    {
        if (!Game.Instance.IsGameHostNonSim)
            return;
        if (VoiceCommands.LastVoiceGameSecond == Game.Instance.GameSecond)
            return;
        if (VoiceCommands.AICommandsLastPlayed.ContainsKey(Command))
        {
            int cooldownSeconds = 300;
            switch (Command)
            {
                case AIVoiceCommand.HumanPlanetLost:
                    cooldownSeconds = 60;
                    break;
                case AIVoiceCommand.HumanFailedAttack:
                    cooldownSeconds = 60;
                    break;
            }
            if (VoiceCommands.AICommandsLastPlayed[Command] + cooldownSeconds > Game.Instance.GameSecond)
                return;
        }
        if (!VoiceCommands.AICommandListsPartial.ContainsKey(Command) || !VoiceCommands.AICommandListsFull.ContainsKey(Command))
            return;
        VoiceCommands.LastVoiceGameSecond = Game.Instance.GameSecond;
        VoiceCommands.AICommandsLastPlayed[Command] = Game.Instance.GameSecond;
        List<VoiceLineItem> list = VoiceCommands.AICommandListsPartial[Command];
        if (list.Count == 0)
        {
            List<VoiceLineItem> fullList = VoiceCommands.AICommandListsFull[Command];
            if (fullList.Count <= 0)
                return;
            // Each line goes in twice, once appended and once prepended. Three full lines give a
            // partial list of six, so a cycle can play each line up to two times.
            for (int i = 0; i < fullList.Count; i++)
            {
                list.Add(fullList[i]);
                list.Insert(0, fullList[i]);
            }
            Configuration.Randomize<VoiceLineItem>(list, Configuration.NonSimRandom);
            Configuration.Randomize<VoiceLineItem>(list, Configuration.NonSimRandom);
            Configuration.Randomize<VoiceLineItem>(list, Configuration.NonSimRandom);
        }
        if (list.Count <= 0)
            return;
        // A random index on top of the shuffle, removed so the line cannot recur until the list is
        // refilled.
        int index = Configuration.NonSimRandom.Next(0, list.Count);
        VoiceLineItem voiceLineItem = list[index];
        list.RemoveAt(index);
        GameCommand gameCommand = GameCommand.Create(GameCommandType.PlayAIVoiceCommandClient, false);
        gameCommand.Fill(new object[]
                         {
                             voiceLineItem.SoundName
                         });
        Game.Instance.RequestGameCommand(gameCommand);
    }
}
