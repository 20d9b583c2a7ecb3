/*
 * Collects maturity points in one shared bank and, once enough have built up and a cooldown has
 * passed, requests a single SuperHybridInvestigator spawn at an AI home or core planet.
 * AddToCentralMaturityPointsBank does the work. It checks that Dusk is enabled and a HybridHives
 * plot is active, scales the deposit by the Capitalist plot, adds it to the bank, and may pay for
 * a spawn. The bank total and the game second of the last request are the persisted state, saved
 * as a versioned comma-separated string.
 */
using System;

//NOT a hot path, but keep it low garbage anyway!
public class AIPlotLogic_StandardHybrids {
  public static AIPlotLogic_StandardHybrids Instance = new AIPlotLogic_StandardHybrids();

  /// <summary>
  /// Version 2 added the last-request second; ReadStateFromString branches on this number so
  /// version 1 strings still load.
  /// </summary>
  private const int CurrentSerializationVersion = 2; // rev this when changing the serialization method
  public int AccumulatedCentralBankMaturityPoints = 0;
  /// <summary>
  /// Starts at zero, so the first spawn request can only happen once GameSecond passes 600.
  /// </summary>
  public int GameSecondLastSuperHybridInvestigatorWasRequested = 0;

  private AIPlotLogic_StandardHybrids() {
  }
  public void PerformClearEntireGameLogic() {
    AccumulatedCentralBankMaturityPoints = 0;
    GameSecondLastSuperHybridInvestigatorWasRequested = 0;
  }
  public void SerializeStateToStringBuilder(System.Text.StringBuilder Builder) {
    Builder.Append(CurrentSerializationVersion);
    Builder.Append(',').Append(AccumulatedCentralBankMaturityPoints);
    Builder.Append(',').Append(GameSecondLastSuperHybridInvestigatorWasRequested);
  }
  /// <summary>
  /// Version 1 strings hold only the bank value, and in that case the last-request second keeps
  /// whatever value it already had.
  /// </summary>
  public void ReadStateFromString(string SerializedString) {
    string[] Vars = SerializedString.Split(',');
    int SerializationVersion = Convert.ToInt32(Vars[0]);

    int VarsIndex = 1; // start at 1 after serialization version
    AccumulatedCentralBankMaturityPoints = Convert.ToInt32(Vars[VarsIndex++]);
    if (SerializationVersion >= 2) {
      GameSecondLastSuperHybridInvestigatorWasRequested = Convert.ToInt32(Vars[VarsIndex++]);
    }

  }

  public void PerformPerGameSecondMainThreadLogic() {
    if (!Game.Instance.Options.EnabledExpansions[(int)Expansion.Dusk]) return;

    if (Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.HybridHives] <= 0 &&
      Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.HybridHives] <= 0) {
      return;
    }
    
  }

  public void CheckForAlertsToAdd(System.Collections.Generic.List<IncomingWaveInfo> AlertList) {
  }
  
  public void AddToCentralMaturityPointsBank(int AmountToAdd) {
    if (!Game.Instance.Options.EnabledExpansions[(int)Expansion.Dusk]) return;
    if (!Game.Instance.Options.EnabledExpansions[(int)Expansion.Dusk]) return;

    if (Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.HybridHives] <= 0 &&
      Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.HybridHives] <= 0) {
      return;
    }

    // The Capitalist bonus applies only when both players have that plot. The higher level scales
    // the deposit by 1 + 0.25 per level; e.g. 1000 points at levels 2 and 3 become 1000 * 1.75 =
    // 1750.
    if (Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.Capitalist] > 0 && Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Capitalist] > 0) {
      int Level = Game.Instance.Options.FirstAIPlayerPlots[(int)AIPlot.Capitalist];
      if (Level < Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Capitalist])
        Level = Game.Instance.Options.SecondAIPlayerPlots[(int)AIPlot.Capitalist];
      //funky math
      AmountToAdd = ( ((FInt)AmountToAdd) * (Mat.One + (FInt.FromParts(0,250) * Level)) ).IntValue;
    }

    AccumulatedCentralBankMaturityPoints += AmountToAdd;

    // A purchase is checked at most once per 600 game seconds after the last request; deposits
    // made in between still go into the bank.
    if (GameSecondLastSuperHybridInvestigatorWasRequested < Game.Instance.GameSecond - 600) {
      //maybe enough for a new purchase?
      ForegroundObjectType TypeToActuallySpawn = ForegroundObjectType.None;
      int CostToActuallySubtract = 0;
      // The cost is 720000 points normally, or 3000 when the testing flag is set; a purchase also
      // needs zero SuperHybridInvestigators anywhere in the galaxy.
      int SuperHybridInvestigatorCost = 720000;
      if (SpecialAISubroutineLogic.USE_TESTING_VALUES_FOR_HYBRIDS)
        SuperHybridInvestigatorCost = 3000;
      if (AccumulatedCentralBankMaturityPoints >= SuperHybridInvestigatorCost &&
        Game.Instance.GetGalaxyWideCountOfSpecialType(ForegroundObjectType.SuperHybridInvestigator) <= 0) {
        TypeToActuallySpawn = ForegroundObjectType.SuperHybridInvestigator;
        CostToActuallySubtract = SuperHybridInvestigatorCost;
      }
      //ok, did we actually do anything?
      if (TypeToActuallySpawn != ForegroundObjectType.None) {
        //great, find out where we want to spawn it
        Planet PlanetToSpawn = null;

        Planet FirstAIPlanet = null;
        Planet SecondAIPlanet = null;

        // Scans for planets whose ControllingPlayer is at or above the Player8 index, that are
        // neither obstacles nor offroad, and that have a PlayerHomePlanet of 0 or more or are core
        // AI planets; the scan stops at the second match.
        for (int i = 0; i < Game.Instance.planets.Count; i++) {
          Planet planet = Game.Instance.planets[i];
          if (planet.ControllingPlayer < (int)PlayerIndex.Player8 || planet.IsObstacle || planet.IsOffroad)
            continue;
          if (planet.PlayerHomePlanet >= 0 || planet.IsCoreAIPlanet) {
            if (FirstAIPlanet == null)
              FirstAIPlanet = planet;
            else {
              SecondAIPlanet = planet;
              break; //fast exit - we don't need to fully know both players
            }
          }
        }

        // With two candidates GameRandomSim picks one; with only one, that planet is used; with
        // none, no command is requested.
        if (FirstAIPlanet != null) {
          if (SecondAIPlanet != null)
            PlanetToSpawn = Game.Instance.GameRandomSim.NextBool() ? FirstAIPlanet : SecondAIPlanet;
          else
            PlanetToSpawn = FirstAIPlanet;
        }
        
        if (PlanetToSpawn != null) {
          // The timestamp is set on every instance, but only the host issues the command; its two
          // coordinates are each drawn from NonSimRandom.Next(4000,10000).
          GameSecondLastSuperHybridInvestigatorWasRequested = Game.Instance.GameSecond;
          if (Game.Instance.IsGameHostNonSim) {
            
            if (Game.Instance.GameSettings.EnableAdvancedLogging)
              Configuration.WriteToInfoFile("LogicLog_AIPlot_HybridHives_MainThread.txt", true, true, Configuration.ToTimespanString(Game.Instance.GameSecond)+"\tSpawning from central bank:"+TypeToActuallySpawn.ToString()+" previous balance: "+AccumulatedCentralBankMaturityPoints+" and spending "+CostToActuallySubtract);


            //Issue the spawn if we need to
            GameCommand Command = GameCommand.Create(GameCommandType.AIBuyShip, false);
            Command.Fill(-1, (int)TypeToActuallySpawn, 8, PlanetToSpawn.PlanetNumber,
              Configuration.NonSimRandom.Next(4000,10000), Configuration.NonSimRandom.Next(4000,10000), -1 );
            Game.Instance.RequestGameCommand(Command);
          }

        }
        AccumulatedCentralBankMaturityPoints -= CostToActuallySubtract;

      }
    }
  }

  public void DoPostLoadExistingGameDataPatchup() {
  }
}
