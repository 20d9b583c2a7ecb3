/*
 * Parses a pipe-separated turn record. Fields 0 to 2 and 4 to 7 are scalar turn settings. Field 3
 * is a compressed block of commands, one per line.
 */
using System;
using System.Collections.Generic;

public class NextTurnData
{
  public int Turn = 0;
  public int GameSecond = 0;
  public int NextRandom = 0;
  public int CyclesPerTurn = 0;
  public int GameSpeed = 0;
  public int AddedNetwork = 0;
  public bool DoFullRun = true;
  
  public List<GameCommand> TurnCommands = new List<GameCommand>();

  public NextTurnData(string TurnTimerData)
  {
    // Fields are read by fixed index, so the sender and this parser must use the same order.
    // DoFullRun needs text that Convert.ToBoolean accepts.
    string[] SplitC = TurnTimerData.Split(Constants.PipeChar);
    Turn = Convert.ToInt32(SplitC[0]);
    GameSecond = Convert.ToInt32(SplitC[1]);
    NextRandom = Convert.ToInt32(SplitC[2]);
    DoFullRun = Convert.ToBoolean(SplitC[4]);
    CyclesPerTurn = Convert.ToInt32(SplitC[5]);
    GameSpeed = Convert.ToInt32(SplitC[6]);
    AddedNetwork = Convert.ToInt32(SplitC[7]);
    // An empty field 3 means the turn has no commands. Otherwise it is decompressed and each line
    // is parsed, and only commands whose Data is not null are kept.
    if (SplitC[3] != "")
    {
      string Decompressed = Compressor.DecompressStringGZip(SplitC[3], true);
      string[] Lines = Decompressed.Split(Constants.NewlineChar);
      foreach (string Line in Lines)
      {
        GameCommand Command = GameCommand.CreateFromStateString(Line);
        if (Command.Data != null)
          TurnCommands.Add(Command);
      }
    }
  }
}
