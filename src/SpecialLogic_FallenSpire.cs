/*
 * Runs a multi-stage story minor faction for the whole game through one shared instance. Objects
 * join and leave a story registry through the post-create and pre-removal hooks. The per-second
 * main-thread method first applies any pending save-format corrections. It then advances the story
 * stage and turns the accumulated wave counter into event attacks and the defense counter into
 * event defenses, and after that runs per-object logic over the registry. That logic surveys
 * markers, moves the stage forward, sets planet development levels, launches timed attacks and
 * steers Imperial Spire ships. Spawns go out as game commands requested only by the non-sim host.
 * The state round-trips through a comma-separated string, and the reader sets flags that the next
 * active game second consumes.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Held as one static Instance; the private constructor keeps other code from creating a second
/// one, so all callers share the same counters, stage and registry. PerformClearEntireGameLogic
/// resets that instance rather than replacing it.
/// </summary>
public class SpecialLogic_FallenSpire
{
  /// <summary>
  /// Starting and reset value for NextRawEventWaveSize. It is also the floor applied after the
  /// version-0 rescale on load, and the value forced back in whenever a loaded stage is below 10.
  /// </summary>
  private const int StartingRawEventWaveSize = 10000;
  /// <summary>
  /// Save format version. ReadStateFromString treats saves below 3 as needing the attack-counter
  /// correction and saves below 4 as needing the defense-counter correction.
  /// </summary>
  private const int CurrentSerializationVersion = 4;
  public static SpecialLogic_FallenSpire Instance = new SpecialLogic_FallenSpire();
  /// <summary>
  /// Shared scratch list of FG object numbers already matched while one development tier is
  /// checked. Because a matched object is skipped afterwards, a tier listing the same type twice
  /// needs two distinct objects of that type. The list is cleared before and after each tier.
  /// </summary>
  private static readonly List<int> PerformPerSecondLogicForObject_TempFGNumberList = new List<int>();
  /// <summary>
  /// Shared scratch list of completed city buildings that are candidates for extra attack targets.
  /// It is cleared at the start and end of GetTargetsForFallenSpireEventAttack, so nothing carries
  /// over between calls.
  /// </summary>
  private static readonly List<ForegroundObject> GetTargetsForFallenSpireEventAttack_tempList = new List<ForegroundObject>();
  /// <summary>
  /// When true, survey durations are divided by 60 with a floor of 1 second. For example, a
  /// 3600-second survey takes 60 seconds and a 30-second survey takes 1.
  /// </summary>
  public bool UseTestTimingValues = false;
  /// <summary>
  /// Current story stage. Several checks cast it to int and compare it with fixed numbers, so the
  /// declared order of the enum members decides which stages pass those checks.
  /// </summary>
  public FallenSpireStoryStage Stage = FallenSpireStoryStage.StoryNotActive;
  /// <summary>
  /// Grows once per game minute from completed story objects, from stage 10 onward. When it exceeds
  /// NextRawEventWaveSize, or a CPA sync is in progress, an event attack is sent and the counter
  /// returns to 0.
  /// </summary>
  private int AccumulatedEventWaveCounter = 0;
  /// <summary>
  /// Threshold the wave counter must pass. After each non-sync attack it is rescaled by a
  /// fixed-point factor: growth below stage 33 and shrinkage from stage 33 on. It is then capped by
  /// the story objects' threshold contributions, or by 2097151 from stage 31 on.
  /// </summary>
  private int NextRawEventWaveSize = StartingRawEventWaveSize;
  /// <summary>
  /// Gains a fifth of each sent wave's strength and is spent in full on the first planet that
  /// qualifies for an event defense.
  /// </summary>
  private int AccumulatedDefenseCounter = 0;
  /// <summary>
  /// Planet numbers already chosen as Imperial Spire fleet targets during the current pass. Fleets
  /// spread over different planets until every candidate has been used. The list is saved as field
  /// 5 of the state string.
  /// </summary>
  private readonly List<int> planetNumbersAlreadyAccountedForAttackWiseThisPass = new List<int>();
  /// <summary>
  /// Registry of story objects, filled by PerformPostCreateLogicForObject and emptied by
  /// PerformPreRemovalLogicForObject. Almost every method here scans it, so its order decides which
  /// object wins wherever a loop stops at the first match.
  /// </summary>
  private readonly List<ForegroundObject> StoryRelatedObjects = new List<ForegroundObject>();
  /// <summary>
  /// Surveyable markers that gained a survey point during the latest game second. The list is
  /// rebuilt every second before the per-object loop and read afterwards by CheckForAlertsToAdd and
  /// GetLabelForRenderHealthPhaseOfStoryRelatedObject.
  /// </summary>
  public readonly List<ForegroundObject> SurveyableObjectsSurveyedThisGameSecond = new List<ForegroundObject>();
  /// <summary>
  /// Achievements satisfied in this game. Each type is added at most once because it is checked
  /// with Contains before Add.
  /// </summary>
  public readonly List<AchievementType> SatisfiedAchievements = new List<AchievementType>();
  /// <summary>
  /// Set by ReadStateFromString for saves older than version 3. It is consumed and cleared on the
  /// first active game second.
  /// </summary>
  private bool needToCheckForCorrectingOldVersionEventAttackCounter = false;
  /// <summary>
  /// Set by ReadStateFromString for saves older than version 4, so every save that sets the attack
  /// flag also sets this one. It is consumed and cleared together with the attack flag.
  /// </summary>
  private bool needToCheckForCorrectingOldVersionEventDefenseCounter = false;
  /// <summary>
  /// True on game seconds divisible by 60. It is set at the start of each active second and read by
  /// the per-object loop for per-minute counter growth and showdown fleet spawns.
  /// </summary>
  private bool isFirstGameSecondOfGameMinute = false;

  private SpecialLogic_FallenSpire()
  {
  }

  /// <summary>
  /// Returns every field to its starting value while keeping the same Instance object.
  /// isFirstGameSecondOfGameMinute is left alone because the next active game second recomputes it
  /// before anything reads it.
  /// </summary>
  public void PerformClearEntireGameLogic()
  {
    this.Stage = FallenSpireStoryStage.StoryNotActive;
    this.AccumulatedEventWaveCounter = 0;
    this.AccumulatedDefenseCounter = 0;
    this.NextRawEventWaveSize = StartingRawEventWaveSize;
    for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
      this.StoryRelatedObjects[index] = null;
    this.StoryRelatedObjects.Clear();
    this.SurveyableObjectsSurveyedThisGameSecond.Clear();
    this.SatisfiedAchievements.Clear();
    this.UseTestTimingValues = false;
    this.needToCheckForCorrectingOldVersionEventAttackCounter = false;
    this.needToCheckForCorrectingOldVersionEventDefenseCounter = false;
    this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Clear();
  }

  /// <summary>
  /// Writes seven comma-separated fields in the order that ReadStateFromString reads by index:
  /// stage, wave counter, wave size, version, placeholder, planet list and defense counter. For
  /// example, stage 12, counter 3500, size 12500, planets 3 and 7 and defense 900 produce
  /// "12,3500,12500,4,unused,3$7,900".
  /// </summary>
  public void SerializeStateToStringBuilder(StringBuilder Builder)
  {
    Builder.Append((int) this.Stage);
    Builder.Append(",").Append(this.AccumulatedEventWaveCounter);
    Builder.Append(",").Append(this.NextRawEventWaveSize);
    Builder.Append(",").Append(4);
    // Field 4 is a placeholder; the reader never looks at index 4.
    Builder.Append(",unused");
    Builder.Append(",");
    // isFirstEntry puts '$' only between entries. Three planets 3, 7 and 12 are written as "3$7$12",
    // and an empty list gives an empty field.
    bool isFirstEntry = true;
    for (int index = 0; index < this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Count; ++index)
    {
      if (isFirstEntry)
        isFirstEntry = false;
      else
        Builder.Append("$");
      Builder.Append(this.planetNumbersAlreadyAccountedForAttackWiseThisPass[index]);
    }
    // The defense counter is written last, as field 6, so strings without it still parse the first
    // six fields.
    Builder.Append(",").Append(this.AccumulatedDefenseCounter);
  }

  /// <summary>
  /// Restores state from the serializer's string. An empty string returns at once and leaves
  /// current values alone. Fields missing from a shorter string keep whatever the instance already
  /// holds. Planet numbers are appended to the existing list rather than replacing it, so the
  /// result depends on the list being empty beforehand. Non-numeric fields make Convert.ToInt32
  /// throw FormatException.
  /// </summary>
  public void ReadStateFromString(string SerializedString)
  {
    if (SerializedString.Length <= 0)
      return;
    string[] strArray = SerializedString.Split(',');
    // Field 0 is read without a length check; any non-empty string yields at least one element
    // from Split.
    this.Stage = (FallenSpireStoryStage) Convert.ToInt32(strArray[0]);
    if (strArray.Length > 1)
      this.AccumulatedEventWaveCounter = Convert.ToInt32(strArray[1]);
    if (strArray.Length > 2)
      this.NextRawEventWaveSize = Convert.ToInt32(strArray[2]);
    // savedVersion stays 0 when field 3 is absent, so a string of three or fewer fields is treated
    // as version 0: it is rescaled below and gets both correction flags.
    int savedVersion = 0;
    if (strArray.Length > 3)
      savedVersion = Convert.ToInt32(strArray[3]);
    // An empty field 5 is skipped because splitting it would yield one empty element, which
    // Convert.ToInt32 rejects.
    if (strArray.Length > 5 && strArray[5].Length > 0)
    {
      string[] planetNumberFields = strArray[5].Split('$');
      for (int index = 0; index < planetNumberFields.Length; ++index)
        this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Add(Convert.ToInt32(planetNumberFields[index]));
    }
    if (strArray.Length > 6)
    {
      this.AccumulatedDefenseCounter = Convert.ToInt32(strArray[6]);
    }
    // Version-0 saves have both wave values multiplied by the fixed-point factor FInt.FromParts(0,
    // 350), and the size is then raised back to at least 10000. If the rescale leaves 4000, the
    // size becomes 10000.
    if (savedVersion == 0)
    {
      this.AccumulatedEventWaveCounter = ((FInt) this.AccumulatedEventWaveCounter * FInt.FromParts(0, 350)).IntValue;
      this.NextRawEventWaveSize = ((FInt) this.NextRawEventWaveSize * FInt.FromParts(0, 350)).IntValue;
      if (this.NextRawEventWaveSize < StartingRawEventWaveSize)
        this.NextRawEventWaveSize = StartingRawEventWaveSize;
    }
    // Stages numbered below 10 discard any loaded wave values and restart from size 10000 and
    // counter 0. This applies after the version-0 rescale, so it overrides that result.
    if ((int)this.Stage < 10)
    {
      this.NextRawEventWaveSize = StartingRawEventWaveSize;
      this.AccumulatedEventWaveCounter = 0;
    }
    // Versions 0 to 2 get both flags, version 3 only the defense flag, and version 4 or later
    // neither. The early return only skips setting the defense flag.
    if (savedVersion < 3)
      this.needToCheckForCorrectingOldVersionEventAttackCounter = true;
    if (savedVersion >= 4)
      return;
    this.needToCheckForCorrectingOldVersionEventDefenseCounter = true;
  }

  /// <summary>
  /// Fixes loaded counters using StoryRelatedObjects. When the attack flag is set, the first branch
  /// runs and the else branch does not, so a pre-3 save keeps its loaded defense counter. Only a
  /// version-3 save reaches the branch that rebuilds the defense counter.
  /// </summary>
  private void CorrectForChangesFromOlderVersions()
  {
    if (this.needToCheckForCorrectingOldVersionEventAttackCounter)
    {
      // The cap is the sum of the positive threshold contributions of registered objects. With
      // objects adding 20000 and 30000, a loaded size of 60000 is lowered to 50000; with no
      // contributing objects the cap is 0.
      int thresholdSum = 0;
      for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
      {
        ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
        if (storyRelatedObject.UnitData.Immutable.AddsThisToMaximumEventAttackThreshold > 0)
          thresholdSum += storyRelatedObject.UnitData.Immutable.AddsThisToMaximumEventAttackThreshold;
      }
      if (this.NextRawEventWaveSize > thresholdSum)
        this.NextRawEventWaveSize = thresholdSum;
      // Removes signal markers whose companion building is not on their planet. A refugee-ship
      // signal marker needs a subspace receiver on its planet, and a first-city-shard signal
      // marker needs a refugee outpost on its planet.
      for (int index1 = 0; index1 < this.StoryRelatedObjects.Count; ++index1)
      {
        ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index1];
        if (storyRelatedObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_RefugeeShipSignalSurveyMarker)
        {
          bool receiverOnPlanet = false;
          for (int index2 = 0; index2 < this.StoryRelatedObjects.Count; ++index2)
          {
            ForegroundObject foregroundObject = this.StoryRelatedObjects[index2];
            if (foregroundObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SubspaceReceiver && foregroundObject.CurrentPlanet == storyRelatedObject.CurrentPlanet)
            {
              receiverOnPlanet = true;
              break;
            }
          }
          if (!receiverOnPlanet)
            storyRelatedObject.Die(DeathCause.FallenSpireObjectNoLongerNeeded, null);
        }
        if (storyRelatedObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FirstCityShardSignalSurveyMarker)
        {
          bool outpostOnPlanet = false;
          for (int index2 = 0; index2 < this.StoryRelatedObjects.Count; ++index2)
          {
            ForegroundObject foregroundObject = this.StoryRelatedObjects[index2];
            if (foregroundObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_RefugeeOutpost && foregroundObject.CurrentPlanet == storyRelatedObject.CurrentPlanet)
            {
              outpostOnPlanet = true;
              break;
            }
          }
          if (!outpostOnPlanet)
            storyRelatedObject.Die(DeathCause.FallenSpireObjectNoLongerNeeded, null);
        }
      }
    }
    else
    {
      // Version-3 saves get the defense counter set, not added to, to the same threshold sum the
      // attack branch computes.
      int thresholdSum = 0;
      for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
      {
        ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
        if (storyRelatedObject.UnitData.Immutable.AddsThisToMaximumEventAttackThreshold > 0)
          thresholdSum += storyRelatedObject.UnitData.Immutable.AddsThisToMaximumEventAttackThreshold;
      }
      this.AccumulatedDefenseCounter = thresholdSum;
    }
  }

  /// <summary>
  /// Called once per game second on the main thread. It returns at once unless EnabledExpansions[3]
  /// is set and AIMinorFactions[10] is positive; that same value later picks the strength
  /// multiplier. The order is: corrections, minute flag, stage start or showdown, wave attack,
  /// defense, then per-object logic.
  /// </summary>
  public void PerformPerGameSecondMainThreadLogic()
  {
    if (!Game.Instance.Options.EnabledExpansions[3])
      return;
    if (Game.Instance.Options.AIMinorFactions[10] <= 0)
      return;
    // Runs here rather than in the loader because it reads StoryRelatedObjects. Clearing both
    // flags afterwards makes it run once per load.
    if (this.needToCheckForCorrectingOldVersionEventAttackCounter || this.needToCheckForCorrectingOldVersionEventDefenseCounter)
    {
      this.CorrectForChangesFromOlderVersions();
      this.needToCheckForCorrectingOldVersionEventAttackCounter = false;
      this.needToCheckForCorrectingOldVersionEventDefenseCounter = false;
    }
    // Must be set before the per-object loop at the end, which uses it for per-minute work.
    // Seconds 0, 60 and 120 set it; second 61 does not.
    this.isFirstGameSecondOfGameMinute = Game.Instance.GameSecond % 60 == 0;
    switch (this.Stage)
    {
      // The stage advances even when no human home command station with a planet is found. In that
      // case no initial marker spawns and no journal entry is made, and later seconds do not retry
      // because the stage is no longer StoryNotActive.
      case FallenSpireStoryStage.StoryNotActive:
        this.Stage = FallenSpireStoryStage.SurveyInitialSignal;
        int homePlanetNumber = -1;
        ForegroundObject humanHomeCommandStation = EventAttackLogic.Instance.GetHumanHomeCommandStation();
        if (humanHomeCommandStation != null && humanHomeCommandStation.CurrentPlanet != null)
          homePlanetNumber = humanHomeCommandStation.CurrentPlanet.PlanetNumber;
        if (homePlanetNumber != -1)
        {
          this.SpawnMarker(ForegroundObjectType.FallenSpire_InitialSurveyMarker, homePlanetNumber);
          JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_0_IntialSignalDetected, homePlanetNumber);
          break;
        }
        break;
      // Every game second in FinalShowdown, each guard post in LastAIProtectingCoreAIGuardPostsSim
      // not already marked for removal is killed. The message appears only on a second when at
      // least one post died.
      case FallenSpireStoryStage.FinalShowdown:
        bool anyGuardPostDestroyed = false;
        List<ForegroundObject> protectingCoreAiGuardPostsSim = Game.Instance.LastAIProtectingCoreAIGuardPostsSim;
        int index1 = 0;
        for (int count = protectingCoreAiGuardPostsSim.Count; index1 < count; ++index1)
        {
          ForegroundObject guardPost = protectingCoreAiGuardPostsSim[index1];
          if (!guardPost.ToBeRemoved)
          {
            guardPost.Die(DeathCause.CoreShieldGenPlotNukedByEndOfFallenSpire, null);
            anyGuardPostDestroyed = true;
          }
        }
        if (anyGuardPostDestroyed)
        {
          string text = Configuration.ToTimespanString(Game.Instance.GameSecond) + ": " + Language.Current.GetValue("AICoreShieldNetworkDestroyed");
          ZenmevelGUIManager.Instance.AddLocalMessage(new TextLine("", text, FontType.ChatText, ColorMath.LightRed));
          break;
        }
        break;
    }
    // Fires when the counter strictly exceeds the size, or during a CPA sync. A counter of 10001
    // against a size of 10000 fires; a counter of 10000 does not.
    bool isSynchronizingWithCPA = MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA(true, this.AccumulatedEventWaveCounter, this.NextRawEventWaveSize);
    if (this.AccumulatedEventWaveCounter > this.NextRawEventWaveSize || isSynchronizingWithCPA)
    {
      // While the warp grid is shut down, the counter is neither spent nor reset and keeps
      // growing. The wave fires on the first second after the grid comes back.
      if (!MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown())
      {
        // The wave is at least the full threshold even during an early sync. A counter of 3000
        // with a size of 12000 under sync gives strength 12000.
        int waveStrength = Math.Max(this.NextRawEventWaveSize, this.AccumulatedEventWaveCounter);
        this.AccumulatedEventWaveCounter -= waveStrength;
        ForegroundObject humanHomeCommandStation = EventAttackLogic.Instance.GetHumanHomeCommandStation();
        // Without a home command station no attack is sent, yet the defense counter still gains a
        // fifth of the unadjusted strength and the wave counter still resets.
        if (humanHomeCommandStation != null)
        {
          List<ForegroundObject> attackTargets = this.GetTargetsForFallenSpireEventAttack(humanHomeCommandStation, true, Game.Instance.GameRandomSim);
          waveStrength = this.GetEventAttackStrengthAdjustedByFactionIntensity(waveStrength);
          EventAttackLogic.Instance.SendEventAttack(attackTargets, waveStrength, false, null, ArmadaCoordinationType.CoordinateAgainstAllTargets, EventAttackCompositionType.Normal, Game.Instance.GameRandomSim, null);
        }
        // When an attack was sent, waveStrength already holds the intensity-adjusted value. An
        // adjusted 12000 adds 2400 to the defense counter; integer division drops remainders, so
        // 12004 also adds 2400.
        this.AccumulatedDefenseCounter += waveStrength / 5;
        this.AccumulatedEventWaveCounter = 0;
        // Sync-triggered waves leave the threshold unchanged; only waves triggered by the counter
        // rescale it.
        if (!isSynchronizingWithCPA)
        {
          // From stage 33 on, the size is multiplied by FInt.FromParts(0, 900); below stage 33, by
          // FInt.FromParts(1, 250). The result is truncated to an int by IntValue.
          this.NextRawEventWaveSize = (int)this.Stage >= 33 ? ((FInt) this.NextRawEventWaveSize * FInt.FromParts(0, 900)).IntValue : ((FInt) this.NextRawEventWaveSize * FInt.FromParts(1, 250)).IntValue;
          int max = 0;
          // Below stage 31 the cap is the sum of positive threshold contributions from story
          // objects, so the threshold cannot outgrow what the built objects allow. From stage 31
          // on the cap is the fixed value 2097151.
          if ((int)this.Stage < 31)
          {
            for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
            {
              ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
              if (storyRelatedObject.UnitData.Immutable.AddsThisToMaximumEventAttackThreshold > 0)
                max += storyRelatedObject.UnitData.Immutable.AddsThisToMaximumEventAttackThreshold;
            }
          }
          else
            max = 2097151;
          if (this.NextRawEventWaveSize > max)
            this.NextRawEventWaveSize = max;
        }
      }
    }
    // Sends at most one event defense per second, to the first planet in Game.Instance.planets
    // order that passes every check. It receives the whole intensity-adjusted defense counter,
    // which then drops to 0. With no qualifying planet the counter carries over.
    if (this.AccumulatedDefenseCounter > 0 && !MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown())
    {
      for (int index = 0; index < Game.Instance.planets.Count; ++index)
      {
        Planet planet = Game.Instance.planets[index];
        // The planet must not be an obstacle or offroad, must have PlayerHomePlanet and
        // ControllingPlayer of at least 8, and must have an orbital command station owned by an AI
        // player that has a unit rollup.
        if (!planet.IsObstacle && !planet.IsOffroad && planet.PlayerHomePlanet >= 8 && (planet.ControllingPlayer >= 8 && planet.OrbitalCommandStation != null) && (planet.OrbitalCommandStation.UnitData.Player != null && planet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI && planet.OrbitalCommandStation.CurrentRollup != null))
        {
          PlanetUnitRollup currentRollup = planet.OrbitalCommandStation.CurrentRollup;
          // The check is met when human strength exceeds half the AI allied strength, halved by a
          // right shift. With allied strength 1001 the half is 500, so human strength 501
          // qualifies and 500 does not.
          if (currentRollup.AIEnemyHumanStrength > (currentRollup.AIAlliedStrength >> 1))
          {
            int defenseStrength = this.GetEventAttackStrengthAdjustedByFactionIntensity(this.AccumulatedDefenseCounter);
            EventAttackLogic.Instance.SendEventDefense(planet, defenseStrength, Game.Instance.GameRandomSim);
            this.AccumulatedDefenseCounter = 0;
            break;
          }
        }
      }
    }
    // Cleared before the loop so the list holds only markers that advanced this second; the alerts
    // and labels read it until the next call.
    this.SurveyableObjectsSurveyedThisGameSecond.Clear();
    for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
    {
      ForegroundObject Obj = this.StoryRelatedObjects[index];
      this.PerformPerSecondLogicForObject(Obj);
    }
  }

  /// <summary>
  /// Scales a strength by AIMinorFactions[10]. Level 1 gives a quarter, 2 a half, 3 three quarters,
  /// 4 no change, 5 one and a half, and 6 to 10 give 2, 3, 4, 5 and 6 times. Values outside 1 to 10
  /// pass through unchanged. Integer division truncates: 10001 at level 3 becomes 30003 / 4 = 7500.
  /// </summary>
  private int GetEventAttackStrengthAdjustedByFactionIntensity(int PreAdjustmentStrength)
  {
    int x = PreAdjustmentStrength;
    switch (Game.Instance.Options.AIMinorFactions[10])
    {
      case 1:
        x /= 4;
        break;
      case 2:
        x /= 2;
        break;
      case 3:
        x = x * 3 / 4;
        break;
      case 4:
        break;
      case 5:
        x = x * 3 / 2;
        break;
      case 6:
        x *= 2;
        break;
      case 7:
        x *= 3;
        break;
      case 8:
        x *= 4;
        break;
      case 9:
        x *= 5;
        break;
      case 10:
        x *= 6;
        break;
    }
    return x;
  }

  /// <summary>
  /// Runs the per-second work for one registered object, in this order: per-minute counter growth,
  /// planet development level, building-driven journal entries and stage changes, survey progress,
  /// timed attacks or recovery transitions, Imperial ship targeting, and showdown reinforcements.
  /// Objects without a current planet are skipped entirely.
  /// </summary>
  private void PerformPerSecondLogicForObject(ForegroundObject Obj)
  {
    if (Obj.CurrentPlanet == null)
      return;
    // Counter growth starts at stage 10 and happens once per game minute, only for completed
    // objects.
    if ((int)this.Stage >= 10)
    {
      if (this.isFirstGameSecondOfGameMinute && !Obj.IsSelfBuilding)
      {
        if (Obj.UnitData.Immutable.IncrementsEventWaveCounterByThisPerMinute > 0 && !Obj.IsSelfBuilding)
          this.AccumulatedEventWaveCounter += Obj.UnitData.Immutable.IncrementsEventWaveCounterByThisPerMinute;
        // The transceiver multiplies the whole counter by FInt.FromParts(1, 500) after adding its
        // own increment. Objects processed later in the same minute add their increments unscaled,
        // so registry order affects the total.
        if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireExoGalacticTransceiver)
          this.AccumulatedEventWaveCounter = ((FInt) this.AccumulatedEventWaveCounter * FInt.FromParts(1, 500)).IntValue;
      }
    }
    // Computes the planet's development level from tiered requirements. Tier i is met when each
    // required type is matched by a distinct completed object of that type on the same planet; a
    // null tier counts as met. Scanning stops at the first failing tier, and the level is the last
    // tier index that passed. A failure at tier 0 and a pass at tier 0 alone both give level 0.
    if (Obj.UnitData.Immutable.LocalTypesRequiredForAdvancementByDevelopmentTier != null && !Obj.IsSelfBuilding)
    {
      int developmentLevel = 0;
      for (int index1 = 0; index1 < Obj.UnitData.Immutable.LocalTypesRequiredForAdvancementByDevelopmentTier.Length; ++index1)
      {
        ForegroundObjectType[] objectRequirements = Obj.UnitData.Immutable.LocalTypesRequiredForAdvancementByDevelopmentTier[index1];
        if (objectRequirements != null)
        {
          bool allRequirementsMet = true;
          // Cleared per tier, so one object can satisfy requirements in several tiers but only one
          // requirement within a tier.
          SpecialLogic_FallenSpire.PerformPerSecondLogicForObject_TempFGNumberList.Clear();
          for (int index2 = 0; index2 < objectRequirements.Length; ++index2)
          {
            ForegroundObjectType foregroundObjectType = objectRequirements[index2];
            bool requirementFound = false;
            for (int index3 = 0; index3 < this.StoryRelatedObjects.Count; ++index3)
            {
              ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index3];
              if (!(storyRelatedObject.CurrentPlanet != Obj.CurrentPlanet) && !storyRelatedObject.IsSelfBuilding && (!SpecialLogic_FallenSpire.PerformPerSecondLogicForObject_TempFGNumberList.Contains(storyRelatedObject.FGObjectNumber) && storyRelatedObject.UnitData.Immutable.Type == foregroundObjectType))
              {
                requirementFound = true;
                SpecialLogic_FallenSpire.PerformPerSecondLogicForObject_TempFGNumberList.Add(storyRelatedObject.FGObjectNumber);
                break;
              }
            }
            if (!requirementFound)
            {
              allRequirementsMet = false;
              break;
            }
          }
          SpecialLogic_FallenSpire.PerformPerSecondLogicForObject_TempFGNumberList.Clear();
          if (!allRequirementsMet)
            break;
        }
        // Tiers 2 and up also look at the surroundings. An AI-owned command station on this planet
        // stops the scan. A linked AI-owned planet stops it when neither planet is nomad. From
        // tier 3 on, any linked planet stops it unless one of the two is nomad. For example, tiers
        // 0 to 2 met with an AI neighbour leaves the level at 1.
        if (index1 >= 2)
        {
          if (Obj.CurrentPlanet.OrbitalCommandStation != null && Obj.CurrentPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
            break;
          bool blockedByLink = false;
          for (int index2 = 0; index2 < Obj.CurrentPlanet.LinkedPlanets.Count; ++index2)
          {
            Planet linkedPlanet = Obj.CurrentPlanet.LinkedPlanets[index2];
            if (!linkedPlanet.IsNomad && !Obj.CurrentPlanet.IsNomad)
            {
              if (linkedPlanet.OrbitalCommandStation != null && linkedPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
              {
                blockedByLink = true;
                break;
              }
              if (index1 >= 3)
              {
                blockedByLink = true;
                break;
              }
            }
          }
          if (blockedByLink)
            break;
        }
        developmentLevel = index1;
      }
      // Written every second by each object that has tier data, overwriting the previous value.
      // The city-hub checks below read this value in the same call.
      Obj.CurrentPlanet.DevelopmentLevel = developmentLevel;
    }
    // A completed subspace receiver drives three things. It tries the achievement when the profile
    // lacks it, the receiver journal entry is generated once, and during
    // SurveyForRefugeeShipSignal it spawns the signal marker on its planet when no registered
    // marker of that type exists.
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SubspaceReceiver && !Obj.IsSelfBuilding)
    {
      PlayerProfile currentProfile = Game.Instance.GameSettings.CurrentProfile;
      if (!currentProfile.CompletedAchievements.ContainsKey(AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze))
      {
        // Null player slots are skipped. The achievement needs every AI player at difficulty 10 or
        // above and TotalHumanPlayerPlusExtraHomeworldsCount of at least 8.
        bool anyAIBelowDifficulty10 = false;
        for (int index = 0; index < Game.Instance.players.Length; ++index)
        {
          Player player = Game.Instance.players[index];
          if (player != null && player.Type == PlayerType.AI && player.AIDifficulty < (FInt) 10)
            anyAIBelowDifficulty10 = true;
        }
        if (!anyAIBelowDifficulty10 && Game.Instance.Options.TotalHumanPlayerPlusExtraHomeworldsCount >= 8)
        {
          if (!this.SatisfiedAchievements.Contains(AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze))
            this.SatisfiedAchievements.Add(AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze);
          Achievement.CheckSpecificIngameCompletion(AchievementType.EXP3_IHaveABadFeelingAboutThis_Bronze);
        }
      }
      if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_4_ReceiverConstructed))
        JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_4_ReceiverConstructed, Obj.CurrentPlanet.PlanetNumber);
      if (this.Stage == FallenSpireStoryStage.SurveyForRefugeeShipSignal && this.FindPlanetWithStoryRelatedObjectOfType(ForegroundObjectType.FallenSpire_RefugeeShipSignalSurveyMarker) == null)
        this.SpawnMarker(ForegroundObjectType.FallenSpire_RefugeeShipSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
    }
    // A completed refugee outpost plays the same part for the first-city-shard signal that the
    // receiver plays for the refugee-ship signal.
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_RefugeeOutpost && !Obj.IsSelfBuilding)
    {
      if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_8_RefugeeOutpostConstructed))
        JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_8_RefugeeOutpostConstructed, Obj.CurrentPlanet.PlanetNumber);
      if (this.Stage == FallenSpireStoryStage.SurveyForFirstCityShardSignal && this.FindPlanetWithStoryRelatedObjectOfType(ForegroundObjectType.FallenSpire_FirstCityShardSignalSurveyMarker) == null)
        this.SpawnMarker(ForegroundObjectType.FallenSpire_FirstCityShardSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
    }
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireColonyShip && !Obj.IsSelfBuilding && !JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_12_ColonyShipConstructed))
      JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_12_ColonyShipConstructed, Obj.CurrentPlanet.PlanetNumber);
    // A completed city hub ends RecoverFirstCityShard directly. Once its planet's development
    // level reaches 2 during BuildFirstCityToLevel2, the story moves to the second shard's signal
    // survey with a marker on the hub's planet.
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireCityHub && !Obj.IsSelfBuilding)
    {
      if (this.Stage == FallenSpireStoryStage.RecoverFirstCityShard)
        this.Stage = FallenSpireStoryStage.BuildFirstCityToLevel2;
      if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_13_CityHubConstructed))
        JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_13_CityHubConstructed, Obj.CurrentPlanet.PlanetNumber);
      if (Obj.CurrentPlanet.DevelopmentLevel >= 2)
      {
        if (this.Stage == FallenSpireStoryStage.BuildFirstCityToLevel2)
        {
          this.Stage = FallenSpireStoryStage.SurveyForSecondCityShardSignal;
          this.SpawnMarker(ForegroundObjectType.FallenSpire_SecondCityShardSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
        }
        if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_15_CityReachedLevel2))
          JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_15_CityReachedLevel2, Obj.CurrentPlanet.PlanetNumber);
      }
      // expectedCityCount is the city count the current stage expects. Enough built hubs moves Recover to
      // Build. Enough hubs with a habitation center and no linked AI planet moves Build to the
      // next signal survey.
      switch (this.Stage)
      {
        case FallenSpireStoryStage.RecoverSecondCityShard:
        case FallenSpireStoryStage.BuildSecondCity:
        case FallenSpireStoryStage.RecoverThirdCityShard:
        case FallenSpireStoryStage.BuildThirdCity:
        case FallenSpireStoryStage.RecoverFourthCityShard:
        case FallenSpireStoryStage.BuildFourthCity:
        case FallenSpireStoryStage.RecoverFifthCityShard:
        case FallenSpireStoryStage.BuildFifthCity:
          int expectedCityCount = 0;
          switch (this.Stage)
          {
            case FallenSpireStoryStage.RecoverSecondCityShard:
            case FallenSpireStoryStage.BuildSecondCity:
              expectedCityCount = 2;
              break;
            case FallenSpireStoryStage.RecoverThirdCityShard:
            case FallenSpireStoryStage.BuildThirdCity:
              expectedCityCount = 3;
              break;
            case FallenSpireStoryStage.RecoverFourthCityShard:
            case FallenSpireStoryStage.BuildFourthCity:
              expectedCityCount = 4;
              break;
            case FallenSpireStoryStage.RecoverFifthCityShard:
            case FallenSpireStoryStage.BuildFifthCity:
              expectedCityCount = 5;
              break;
          }
          if (expectedCityCount > 0)
          {
            // builtHubs counts completed hubs anywhere. growableHubs counts only those with a
            // completed habitation center on their planet and no linked AI-owned planet, as
            // reported by GetCityGrowthBlockingFlags.
            int builtHubs = 0;
            int growableHubs = 0;
            for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
            {
              ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
              if (!storyRelatedObject.IsSelfBuilding)
              {
                if (storyRelatedObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireCityHub && !storyRelatedObject.IsSelfBuilding)
                {
                  ++builtHubs;
                  bool adjacentAIPlanetFound;
                  bool habCenterFoundOnPlanet;
                  this.GetCityGrowthBlockingFlags(storyRelatedObject, out adjacentAIPlanetFound, out habCenterFoundOnPlanet);
                  if (!adjacentAIPlanetFound && habCenterFoundOnPlanet)
                    ++growableHubs;
                }
              }
            }
            // Both checks can fire in one call. In RecoverThirdCityShard, three built hubs switch
            // the stage to BuildThirdCity; if all three are also growable, the following check
            // moves straight on to SurveyForFourthCityShardSignal.
            if (builtHubs >= expectedCityCount)
            {
              switch (expectedCityCount)
              {
                case 2:
                  if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_19_SecondCityHubConstructed))
                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_19_SecondCityHubConstructed, Obj.CurrentPlanet.PlanetNumber);
                  if (this.Stage == FallenSpireStoryStage.RecoverSecondCityShard)
                  {
                    this.Stage = FallenSpireStoryStage.BuildSecondCity;
                    break;
                  }
                  break;
                case 3:
                  if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_23_ThirdCityHubConstructed))
                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_23_ThirdCityHubConstructed, Obj.CurrentPlanet.PlanetNumber);
                  if (this.Stage == FallenSpireStoryStage.RecoverThirdCityShard)
                  {
                    this.Stage = FallenSpireStoryStage.BuildThirdCity;
                    break;
                  }
                  break;
                case 4:
                  if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_27_FourthCityHubConstructed))
                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_27_FourthCityHubConstructed, Obj.CurrentPlanet.PlanetNumber);
                  if (this.Stage == FallenSpireStoryStage.RecoverFourthCityShard)
                  {
                    this.Stage = FallenSpireStoryStage.BuildFourthCity;
                    break;
                  }
                  break;
                // With five hubs, RecoverFifthCityShard becomes BuildFifthCity and then, in the
                // same call, BuildGalacticCapitol. The growable check has no case for five.
                case 5:
                  if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_31_FifthCityHubConstructed))
                    JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_31_FifthCityHubConstructed, Obj.CurrentPlanet.PlanetNumber);
                  if (this.Stage == FallenSpireStoryStage.RecoverFifthCityShard)
                  {
                    this.Stage = FallenSpireStoryStage.BuildFifthCity;
                  }
                  if (this.Stage == FallenSpireStoryStage.BuildFifthCity)
                  {
                    this.Stage = FallenSpireStoryStage.BuildGalacticCapitol;
                    break;
                  }
                  break;
              }
            }
            if (growableHubs >= expectedCityCount)
            {
              switch (expectedCityCount)
              {
                case 2:
                  if (this.Stage == FallenSpireStoryStage.BuildSecondCity)
                  {
                    this.Stage = FallenSpireStoryStage.SurveyForThirdCityShardSignal;
                    this.SpawnMarker(ForegroundObjectType.FallenSpire_ThirdCityShardSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
                    break;
                  }
                  break;
                case 3:
                  if (this.Stage == FallenSpireStoryStage.BuildThirdCity)
                  {
                    this.Stage = FallenSpireStoryStage.SurveyForFourthCityShardSignal;
                    this.SpawnMarker(ForegroundObjectType.FallenSpire_FourthCityShardSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
                    break;
                  }
                  break;
                case 4:
                  if (this.Stage == FallenSpireStoryStage.BuildFourthCity)
                  {
                    this.Stage = FallenSpireStoryStage.SurveyForFifthCityShardSignal;
                    this.SpawnMarker(ForegroundObjectType.FallenSpire_FifthCityShardSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
                    break;
                  }
                  break;
              }
            }
          }
          break;
      }
    }
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireHabitationCenter && (!Obj.IsSelfBuilding && !JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_14_CityHabitationCenterConstructed)))
      JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_14_CityHabitationCenterConstructed, Obj.CurrentPlanet.PlanetNumber);
    // A completed galactic capitol ends BuildGalacticCapitol and places the core shard signal
    // marker on its own planet; its journal entry is made once.
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireGalacticCapitol && !Obj.IsSelfBuilding)
    {
      if (this.Stage == FallenSpireStoryStage.BuildGalacticCapitol)
      {
        this.Stage = FallenSpireStoryStage.SurveyForCoreShardSignal;
        this.SpawnMarker(ForegroundObjectType.FallenSpire_CoreShardSignalSurveyMarker, Obj.CurrentPlanet.PlanetNumber);
      }
      if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_32_GalacticCapitolConstructed))
        JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_32_GalacticCapitolConstructed, Obj.CurrentPlanet.PlanetNumber);
    }
    // While the transceiver is still building, only the construction-begun entry is made. Once it
    // is complete during BuildExoGalacticTransceiver, the stage becomes
    // EstablishExoGalacticTransit and the transit marker spawns on its planet.
    if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireExoGalacticTransceiver)
    {
      if (Obj.IsSelfBuilding)
      {
        if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_36_ExogalacticTransceiverConstructionBegun))
          JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_36_ExogalacticTransceiverConstructionBegun, Obj.CurrentPlanet.PlanetNumber);
      }
      else
      {
        if (this.Stage == FallenSpireStoryStage.BuildExoGalacticTransceiver)
        {
          this.Stage = FallenSpireStoryStage.EstablishExoGalacticTransit;
          this.SpawnMarker(ForegroundObjectType.FallenSpire_EstablishingExoGalacticTransitMarker, Obj.CurrentPlanet.PlanetNumber);
        }
        if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_37_ExogalacticTransceiverConstructionCompleted))
          JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_37_ExogalacticTransceiverConstructionCompleted, Obj.CurrentPlanet.PlanetNumber);
      }
    }
    // Survey progress: InternalBuildPoints gains one point per second while a completed object of
    // the marker's CanBeSurveyedByType shares its planet. Extra surveyors do not speed it up
    // because the loop stops at the first one. The marker is listed as surveyed this second only
    // when it advanced.
    if (Obj.UnitData.Immutable.GameSecondsToSurvey > 0)
    {
      ForegroundObject surveyor = null;
      int secondsToSurvey = Obj.UnitData.Immutable.GameSecondsToSurvey;
      if (this.UseTestTimingValues)
      {
        secondsToSurvey /= 60;
        if (secondsToSurvey < 1)
          secondsToSurvey = 1;
      }
      if (Obj.InternalBuildPoints < secondsToSurvey)
      {
        for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
        {
          ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
          if (storyRelatedObject.CurrentPlanet == Obj.CurrentPlanet && storyRelatedObject.UnitData.Immutable.Type == Obj.UnitData.Immutable.CanBeSurveyedByType && !storyRelatedObject.IsSelfBuilding)
          {
            ++Obj.InternalBuildPoints;
            this.SurveyableObjectsSurveyedThisGameSecond.Add(Obj);
            surveyor = storyRelatedObject;
            break;
          }
        }
      }
      // On completion the stage switch advances only when the marker's type matches the current
      // stage. The marker dies afterwards in every case, so a completed marker for the wrong stage
      // is removed without any stage change.
      if (Obj.InternalBuildPoints >= secondsToSurvey)
      {
        switch (this.Stage)
        {
          case FallenSpireStoryStage.SurveyInitialSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_InitialSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForFirstShard;
              // When GetPlanetForFallenSpireSignalSpawn returns -1, the stage still advances but
              // no marker or journal entry appears.
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(2, Game.Instance.GameRandomSim, true);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_FirstShardSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_1_FirstShardDetected, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFirstShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FirstShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverFirstShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_FirstShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_2_FirstShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              // Unless DisableDangerousEventAutoPause is set, a pause request is sent to the
              // server and the journal opens at the new entry.
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForRefugeeShipSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_RefugeeShipSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForRefugeeShip;
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(2, Game.Instance.GameRandomSim, true);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_RefugeeShipSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_5_RefugeeShipSingalSurveyed, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForRefugeeShip:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_RefugeeShipSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverRefugeeShip;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_RefugeeShip, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_6_RefugeeShipSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFirstCityShardSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FirstCityShardSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForFirstCityShard;
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(3, Game.Instance.GameRandomSim, false);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_FirstCityShardSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_9_FirstCityShardSignalSurveyed, planetForFallenSpireSignalSpawn);
                if (OffroadScenarioLogic.Instance.GetDoesGameHaveAnyChampionPlayers())
                  JournalEntry.GenerateNewJournalEntry(JournalEntryType.Flavor_ImperialSpireTalkAboutShadowSpireChampionShip, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFirstCityShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FirstCityShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverFirstCityShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_FirstCityShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_10_FirstCityShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForSecondCityShardSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SecondCityShardSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForSecondCityShard;
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(4, Game.Instance.GameRandomSim, false);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_SecondCityShardSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_16_SecondCityShardSignalSurveyed, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForSecondCityShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SecondCityShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverSecondCityShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_SecondCityShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_17_SecondCityShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForThirdCityShardSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_ThirdCityShardSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForThirdCityShard;
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(4, Game.Instance.GameRandomSim, false);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_ThirdCityShardSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_20_ThirdCityShardSignalSurveyed, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForThirdCityShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_ThirdCityShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverThirdCityShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_ThirdCityShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_21_ThirdCityShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFourthCityShardSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FourthCityShardSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForFourthCityShard;
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(4, Game.Instance.GameRandomSim, false);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_FourthCityShardSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_24_FourthCityShardSignalSurveyed, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFourthCityShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FourthCityShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverFourthCityShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_FourthCityShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_25_FourthCityShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFifthCityShardSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FifthCityShardSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForFifthCityShard;
              int planetForFallenSpireSignalSpawn = EventAttackLogic.Instance.GetPlanetForFallenSpireSignalSpawn(4, Game.Instance.GameRandomSim, false);
              if (planetForFallenSpireSignalSpawn != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_FifthCityShardSurveyMarker, planetForFallenSpireSignalSpawn);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_28_FifthCityShardSignalSurveyed, planetForFallenSpireSignalSpawn);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForFifthCityShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_FifthCityShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverFifthCityShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_FifthCityShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_29_FifthCityShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForCoreShardSignal:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_CoreShardSignalSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.SurveyForCoreShard;
              // The core shard marker goes on a random AI core planet. As with the other signals,
              // a result of -1 advances the stage without spawning anything.
              int coreAiPlanet = EventAttackLogic.Instance.GetNumberOfRandomAICorePlanet(Game.Instance.GameRandomSim);
              if (coreAiPlanet != -1)
              {
                this.SpawnMarker(ForegroundObjectType.FallenSpire_CoreShardSurveyMarker, coreAiPlanet);
                JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_33_CoreShardSignalSurveyed, coreAiPlanet);
                break;
              }
              break;
            }
            break;
          case FallenSpireStoryStage.SurveyForCoreShard:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_CoreShardSurveyMarker)
            {
              this.Stage = FallenSpireStoryStage.RecoverCoreShard;
              this.SpawnRecoverable(ForegroundObjectType.FallenSpire_CoreShard, Obj.CurrentPlanet.PlanetNumber);
              JournalEntry journalEntry = JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_34_CoreShardSurveyed, Obj.CurrentPlanet.PlanetNumber);
              if (!Game.Instance.GameSettings.DisableDangerousEventAutoPause)
              {
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReportPause, "1");
                InGameStatsWindow.Instance.ShowJournal(journalEntry);
                break;
              }
              break;
            }
            break;
          // Completing the transit marker starts FinalShowdown. Fleets spawn from the object that
          // surveyed it, or from the marker itself when none did. Two super dreadnought fleets
          // pick their own targets, one battleship fleet targets each registered city hub, and
          // four battleship fleets target each home command station of every non-AI player.
          case FallenSpireStoryStage.EstablishExoGalacticTransit:
            if (Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_EstablishingExoGalacticTransitMarker)
            {
              this.Stage = FallenSpireStoryStage.FinalShowdown;
              ForegroundObject exogalacticTransceiver = surveyor;
              if (exogalacticTransceiver == null)
                exogalacticTransceiver = Obj;
              this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireSuperDreadnought, exogalacticTransceiver, -1);
              this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireSuperDreadnought, exogalacticTransceiver, -1);
              for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
              {
                if (this.StoryRelatedObjects[index].UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireCityHub)
                  this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireBattleship, exogalacticTransceiver, this.StoryRelatedObjects[index].FGObjectNumber);
              }
              for (int index1 = 0; index1 < Game.Instance.players.Length; ++index1)
              {
                Player player = Game.Instance.players[index1];
                if (player.Type != PlayerType.AI)
                {
                  for (int index2 = 0; index2 < player.CommandStationsHome.Count; ++index2)
                  {
                    ForegroundObject homeStation = player.CommandStationsHome[index2];
                    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireBattleship, exogalacticTransceiver, homeStation.FGObjectNumber);
                    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireBattleship, exogalacticTransceiver, homeStation.FGObjectNumber);
                    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireBattleship, exogalacticTransceiver, homeStation.FGObjectNumber);
                    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireBattleship, exogalacticTransceiver, homeStation.FGObjectNumber);
                  }
                }
              }
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_38_ExogalacticTransitEstablished, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
        }
        // Reached only when the survey is complete, whatever the stage switch did.
        Obj.Die(DeathCause.FallenSpireObjectNoLongerNeeded, null);
      }
    }
    // Chooses a timed attack for this object's type; a budget of 0 means no timed attack. Shards
    // attack at a fixed budget. City hubs, the capitol and the transceiver attack only while still
    // building. A building hub's 50000 is multiplied by 1, 4, 6, 8 or 10 depending on the stage
    // band, so a hub under construction during BuildThirdCity has a budget of 300000 before
    // intensity.
    int eventAttackBudget = 0;
    int sleepMultiplierSecondsForEventAttack = 60;
    bool playerSpawnBufferPeriod = false;
    ArmadaCoordinationType coordination = ArmadaCoordinationType.NoCoordination;
    switch (Obj.UnitData.Immutable.Type)
    {
      case ForegroundObjectType.FallenSpire_FirstShard:
        eventAttackBudget = 2000;
        sleepMultiplierSecondsForEventAttack = 60;
        break;
      case ForegroundObjectType.FallenSpire_RefugeeShip:
        eventAttackBudget = 4500;
        sleepMultiplierSecondsForEventAttack = 60;
        break;
      case ForegroundObjectType.FallenSpire_FirstCityShard:
        eventAttackBudget = 9000;
        sleepMultiplierSecondsForEventAttack = 35;
        playerSpawnBufferPeriod = true;
        coordination = ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget;
        break;
      case ForegroundObjectType.FallenSpire_SpireCityHub:
        if (Obj.IsSelfBuilding)
        {
          eventAttackBudget = 50000;
          switch (this.Stage)
          {
            case FallenSpireStoryStage.StoryNotActive:
            case FallenSpireStoryStage.SurveyInitialSignal:
            case FallenSpireStoryStage.SurveyForFirstShard:
            case FallenSpireStoryStage.RecoverFirstShard:
            case FallenSpireStoryStage.SurveyForRefugeeShipSignal:
            case FallenSpireStoryStage.SurveyForRefugeeShip:
            case FallenSpireStoryStage.RecoverRefugeeShip:
            case FallenSpireStoryStage.SurveyForFirstCityShardSignal:
            case FallenSpireStoryStage.SurveyForFirstCityShard:
            case FallenSpireStoryStage.RecoverFirstCityShard:
            case FallenSpireStoryStage.BuildFirstCityToLevel2:
              break;
            case FallenSpireStoryStage.SurveyForSecondCityShardSignal:
            case FallenSpireStoryStage.SurveyForSecondCityShard:
            case FallenSpireStoryStage.RecoverSecondCityShard:
            case FallenSpireStoryStage.BuildSecondCity:
              eventAttackBudget *= 4;
              break;
            case FallenSpireStoryStage.SurveyForThirdCityShardSignal:
            case FallenSpireStoryStage.SurveyForThirdCityShard:
            case FallenSpireStoryStage.RecoverThirdCityShard:
            case FallenSpireStoryStage.BuildThirdCity:
              eventAttackBudget *= 6;
              break;
            case FallenSpireStoryStage.SurveyForFourthCityShardSignal:
            case FallenSpireStoryStage.SurveyForFourthCityShard:
            case FallenSpireStoryStage.RecoverFourthCityShard:
            case FallenSpireStoryStage.BuildFourthCity:
              eventAttackBudget *= 8;
              break;
            case FallenSpireStoryStage.SurveyForFifthCityShardSignal:
            case FallenSpireStoryStage.SurveyForFifthCityShard:
            case FallenSpireStoryStage.RecoverFifthCityShard:
            case FallenSpireStoryStage.BuildFifthCity:
            case FallenSpireStoryStage.BuildGalacticCapitol:
            case FallenSpireStoryStage.SurveyForCoreShardSignal:
            case FallenSpireStoryStage.SurveyForCoreShard:
            case FallenSpireStoryStage.RecoverCoreShard:
            case FallenSpireStoryStage.BuildExoGalacticTransceiver:
            case FallenSpireStoryStage.EstablishExoGalacticTransit:
            case FallenSpireStoryStage.FinalShowdown:
              eventAttackBudget *= 10;
              break;
          }
          sleepMultiplierSecondsForEventAttack = 7200;
          playerSpawnBufferPeriod = true;
          coordination = ArmadaCoordinationType.CoordinateAgainstAllTargets;
          break;
        }
        break;
      case ForegroundObjectType.FallenSpire_SecondCityShard:
        eventAttackBudget = 40000;
        sleepMultiplierSecondsForEventAttack = 32;
        playerSpawnBufferPeriod = true;
        coordination = ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget;
        break;
      case ForegroundObjectType.FallenSpire_ThirdCityShard:
        eventAttackBudget = 50000;
        sleepMultiplierSecondsForEventAttack = 27;
        playerSpawnBufferPeriod = true;
        coordination = ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget;
        break;
      case ForegroundObjectType.FallenSpire_FourthCityShard:
        eventAttackBudget = 60000;
        sleepMultiplierSecondsForEventAttack = 30;
        playerSpawnBufferPeriod = true;
        coordination = ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget;
        break;
      case ForegroundObjectType.FallenSpire_FifthCityShard:
        eventAttackBudget = 70000;
        sleepMultiplierSecondsForEventAttack = 34;
        playerSpawnBufferPeriod = true;
        coordination = ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget;
        break;
      case ForegroundObjectType.FallenSpire_CoreShard:
        eventAttackBudget = 80000;
        sleepMultiplierSecondsForEventAttack = 36;
        playerSpawnBufferPeriod = true;
        coordination = ArmadaCoordinationType.CoordinateAgainstAllButFirstTarget;
        break;
      case ForegroundObjectType.FallenSpire_SpireGalacticCapitol:
        if (Obj.IsSelfBuilding)
        {
          eventAttackBudget = 240000;
          sleepMultiplierSecondsForEventAttack = 10800;
          playerSpawnBufferPeriod = true;
          coordination = ArmadaCoordinationType.CoordinateAgainstAllTargets;
          break;
        }
        break;
      case ForegroundObjectType.FallenSpire_SpireExoGalacticTransceiver:
        if (Obj.IsSelfBuilding)
        {
          eventAttackBudget = 360000;
          sleepMultiplierSecondsForEventAttack = 10800;
          playerSpawnBufferPeriod = true;
          coordination = ArmadaCoordinationType.CoordinateAgainstAllTargets;
          break;
        }
        break;
    }
    // Attacks run only when the object is not on a planet with a home orbital command station; the
    // transceiver is exempt from that check. Otherwise the else branch handles recovery.
    // Zero-budget types such as the receiver and the outpost always take the else branch, and
    // shards take it once they sit on a home command station planet.
    if (eventAttackBudget > 0 && (Obj.CurrentPlanet.OrbitalCommandStation == null || Obj.CurrentPlanet.OrbitalCommandStation.UnitData.Immutable.Type != ForegroundObjectType.OrbitalCommandStationHome || Obj.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireExoGalacticTransceiver))
    {
      if (!MinorFactionLogic_ShowdownDevices.Instance.GetIsWarpGridShutDown())
      {
        // Fires when the object's age modulo the interval equals 2. An object created at second
        // 100 with a 60-second interval fires at 102, 162 and 222. A tick that lands while the
        // warp grid is shut down is skipped, not delayed.
        int ageSeconds = Game.Instance.GameSecond - Obj.ExistedSinceGameSecond;
        int secondsIntoInterval = ageSeconds % sleepMultiplierSecondsForEventAttack;
        int firingOffsetSeconds = 2;
        if (secondsIntoInterval == firingOffsetSeconds)
        {
          List<ForegroundObject> attackTargets = this.GetTargetsForFallenSpireEventAttack(Obj, playerSpawnBufferPeriod, Game.Instance.GameRandomSim);
          int adjustedBudget = this.GetEventAttackStrengthAdjustedByFactionIntensity(eventAttackBudget);
          EventAttackLogic.Instance.SendEventAttack(attackTargets, adjustedBudget, false, null, coordination, EventAttackCompositionType.Normal, Game.Instance.GameRandomSim, null);
        }
      }
    }
    else
    {
      // Recovery transitions: each recoverable type, or its companion building, moves the matching
      // Recover stage to the next stage. The recovery journal entry is made once.
      switch (Obj.UnitData.Immutable.Type)
      {
        case ForegroundObjectType.FallenSpire_FirstShard:
        case ForegroundObjectType.FallenSpire_SubspaceReceiver:
          if (this.Stage == FallenSpireStoryStage.RecoverFirstShard)
          {
            this.Stage = FallenSpireStoryStage.SurveyForRefugeeShipSignal;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_3a_FirstShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_3a_FirstShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_RefugeeShip:
        case ForegroundObjectType.FallenSpire_RefugeeOutpost:
          if (this.Stage == FallenSpireStoryStage.RecoverRefugeeShip)
          {
            this.Stage = FallenSpireStoryStage.SurveyForFirstCityShardSignal;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_7a_RefugeeShipRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_7a_RefugeeShipRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_FirstCityShard:
          if (this.Stage == FallenSpireStoryStage.RecoverFirstCityShard)
          {
            this.Stage = FallenSpireStoryStage.BuildFirstCityToLevel2;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_11a_FirstCityShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_11a_FirstCityShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_SecondCityShard:
          if (this.Stage == FallenSpireStoryStage.RecoverSecondCityShard)
          {
            this.Stage = FallenSpireStoryStage.BuildSecondCity;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_18a_SecondCityShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_18a_SecondCityShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_ThirdCityShard:
          if (this.Stage == FallenSpireStoryStage.RecoverThirdCityShard)
          {
            this.Stage = FallenSpireStoryStage.BuildThirdCity;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_22a_ThirdCityShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_22a_ThirdCityShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_FourthCityShard:
          if (this.Stage == FallenSpireStoryStage.RecoverFourthCityShard)
          {
            this.Stage = FallenSpireStoryStage.BuildFourthCity;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_26a_FourthCityShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_26a_FourthCityShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_FifthCityShard:
          if (this.Stage == FallenSpireStoryStage.RecoverFifthCityShard)
          {
            this.Stage = FallenSpireStoryStage.BuildFifthCity;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_30a_FifthCityShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_30a_FifthCityShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
        case ForegroundObjectType.FallenSpire_CoreShard:
          if (this.Stage == FallenSpireStoryStage.RecoverCoreShard)
          {
            this.Stage = FallenSpireStoryStage.BuildExoGalacticTransceiver;
            if (!JournalEntry.CheckForExistenceOfJournalEntry(JournalEntryType.FallenSpire_35a_CoreShardRecovered))
            {
              JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_35a_CoreShardRecovered, Obj.CurrentPlanet.PlanetNumber);
              break;
            }
            break;
          }
          break;
      }
    }
    // Dreadnought and super dreadnought leaders with no chase target pick one. They take the first
    // non-invincible AI warp gate on their planet, or else the AI command station of the nearest
    // planet not yet chosen this pass. Each follower gets the same target.
    switch (Obj.UnitData.Immutable.Type)
    {
      case ForegroundObjectType.ImperialSpireDreadnought:
      case ForegroundObjectType.ImperialSpireSuperDreadnought:
        if (Obj.CoordinatingShip == null && Obj.TargetOfGalaxyWideChase == null)
        {
          ForegroundObject chaseTarget = null;
          for (int index = 0; index < Obj.CurrentPlanet.FgWarpGates.Count; ++index)
          {
            ForegroundObject fgWarpGate = Obj.CurrentPlanet.FgWarpGates[index];
            if (!fgWarpGate.UnitData.Immutable.IsInvincible && fgWarpGate.UnitData.Player.Type == PlayerType.AI)
            {
              chaseTarget = fgWarpGate;
              break;
            }
          }
          if (chaseTarget == null)
          {
            int number = this.PickAIPlanetThatHasNotBeenAccountedForFromList(EventAttackLogic.Instance.GetListOfPlanetsSortedByDistanceFromPlanet(Obj.CurrentPlanet));
            // The picker returns an FG object number, or -1 when no AI planet exists;
            // TryGetFgObject turns it back into an object, and a null result leaves the ship
            // without a chase target.
            chaseTarget = Game.Instance.TryGetFgObject(number);
          }
          if (chaseTarget != null)
          {
            Obj.TargetOfGalaxyWideChase = chaseTarget;
            if (Obj.CoordinatedShips != null)
            {
              for (int index = 0; index < Obj.CoordinatedShips.Count; ++index)
                Obj.CoordinatedShips[index].TargetOfGalaxyWideChase = chaseTarget;
            }
            break;
          }
          break;
        }
        break;
      // Battleship leaders that are not wormholing, have no kill target and see enemies pick one
      // AI target that is not invincible, is auto-targetable, not fully cloaked and not of an
      // unhittable type. Priority goes first to units attacking this planet's command station,
      // then to units leading coordinated groups, then to the shorter range; a candidate that
      // loses on an earlier rule is skipped.
      case ForegroundObjectType.ImperialSpireBattleship:
        if (Obj.CoordinatingShip == null && (Obj.CurrentCommands == null || Obj.CurrentCommands.Count <= 0 || (Obj.CurrentCommands[0] == null || Obj.CurrentCommands[0].Type != UnitCommandType.Wormhole)) && (Obj.ObjectToKill == null && Obj.CurrentRollup != null && Obj.CurrentRollup.EnemyUnits.Count > 0))
        {
          ForegroundObject attackTarget = null;
          int targetRange = 0;
          bool targetLeadsCoordinatedShips = false;
          bool targetAttacksCommandStation = false;
          for (int index = 0; index < Obj.CurrentRollup.EnemyUnits.Count; ++index)
          {
            ForegroundObject enemyUnit = Obj.CurrentRollup.EnemyUnits[index];
            if (!enemyUnit.UnitData.Immutable.IsInvincible && enemyUnit.UnitData.Player.Type == PlayerType.AI && (enemyUnit.UnitData.Immutable.GetIsAutoTargetable(Obj, Obj.UnitData.Player) && enemyUnit.CloakingLevel != CloakingLevel.Full && !Obj.UnitData.Immutable.UnhittableTypes[(int) enemyUnit.UnitData.Immutable.Type]))
            {
              bool isBetterTarget = false;
              bool attacksCommandStation = enemyUnit.ObjectToKill != null && enemyUnit.ObjectToKill == Obj.CurrentPlanet.OrbitalCommandStation;
              bool leadsCoordinatedShips = enemyUnit.CoordinatedShips != null && enemyUnit.CoordinatedShips.Count > 0;
              int range = Mat.VeryBasicWrongRange(Obj.LocationCenter, enemyUnit.LocationCenter);
              if (attackTarget == null)
                isBetterTarget = true;
              else if (targetAttacksCommandStation != attacksCommandStation)
              {
                if (attacksCommandStation)
                  isBetterTarget = true;
                else
                  continue;
              }
              if (!isBetterTarget)
              {
                if (targetLeadsCoordinatedShips != leadsCoordinatedShips)
                {
                  if (leadsCoordinatedShips)
                    isBetterTarget = true;
                  else
                    continue;
                }
              }
              if (!isBetterTarget)
              {
                range = Mat.VeryBasicWrongRange(Obj.LocationCenter, enemyUnit.LocationCenter);
                if (range < targetRange)
                  isBetterTarget = true;
              }
              if (isBetterTarget)
              {
                targetAttacksCommandStation = attacksCommandStation;
                targetLeadsCoordinatedShips = leadsCoordinatedShips;
                targetRange = range;
                attackTarget = enemyUnit;
              }
            }
          }
          if (attackTarget != null)
          {
            // The leader's commands are replaced with a single Attack order on the chosen FG
            // number. Each follower gets its own command object with the same order.
            Obj.ClearCommands(true, false, false, true);
            UnitCommand unitCommand = UnitCommand.Create();
            unitCommand.Fill(UnitCommandType.Attack, new object[5]
            {
              attackTarget.FGObjectNumber,
              0,
              0,
              0,
              0
            });
            Obj.AddCommand(unitCommand, false, false);
            if (Obj.CoordinatedShips != null)
            {
              for (int index = 0; index < Obj.CoordinatedShips.Count; ++index)
              {
                Obj.CoordinatedShips[index].ClearCommands(true, false, false, true);
                unitCommand = UnitCommand.Create();
                unitCommand.Fill(UnitCommandType.Attack, new object[5]
                {
                  attackTarget.FGObjectNumber,
                  0,
                  0,
                  0,
                  0
                });
                Obj.CoordinatedShips[index].AddCommand(unitCommand, false, false);
              }
              break;
            }
            break;
          }
          break;
        }
        break;
    }
    // During FinalShowdown the transceiver adds two dreadnought fleets every game minute. Once it
    // has existed for 3600 game seconds it adds four per minute.
    if (Obj.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireExoGalacticTransceiver || this.Stage != FallenSpireStoryStage.FinalShowdown || !this.isFirstGameSecondOfGameMinute)
      return;
    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireDreadnought, Obj, -1);
    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireDreadnought, Obj, -1);
    if (Game.Instance.GameSecond - Obj.ExistedSinceGameSecond < 3600)
      return;
    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireDreadnought, Obj, -1);
    this.SpawnImperialSpireAssaultFleet(ForegroundObjectType.ImperialSpireDreadnought, Obj, -1);
  }

  /// <summary>
  /// Reports the two things that keep a city hub from counting as growable. A linked AI-owned
  /// planet is ignored when either planet is nomad, and a habitation center counts only when it is
  /// completed and on the same planet. Both flags stay false when the object has no planet.
  /// </summary>
  public void GetCityGrowthBlockingFlags(ForegroundObject storyRelatedObject, out bool adjacentAIPlanetFound, out bool habCenterFoundOnPlanet)
  {
    adjacentAIPlanetFound = false;
    habCenterFoundOnPlanet = false;
    if (storyRelatedObject.CurrentPlanet != null)
    {
      if (!storyRelatedObject.CurrentPlanet.IsNomad)
      {
        for (int index = 0; index < storyRelatedObject.CurrentPlanet.LinkedPlanets.Count; ++index)
        {
          Planet linkedPlanet = storyRelatedObject.CurrentPlanet.LinkedPlanets[index];
          if (!linkedPlanet.IsNomad && linkedPlanet.OrbitalCommandStation != null && linkedPlanet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
          {
            adjacentAIPlanetFound = true;
            break;
          }
        }
      }
      for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
      {
        ForegroundObject otherStoryObject = this.StoryRelatedObjects[index];
        if (!(otherStoryObject.CurrentPlanet != storyRelatedObject.CurrentPlanet) && (otherStoryObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_SpireHabitationCenter && !otherStoryObject.IsSelfBuilding))
        {
          habCenterFoundOnPlanet = true;
          break;
        }
      }
    }
  }

  /// <summary>
  /// Returns the planet of the first registered object of the given type that has a planet, or null
  /// when none exists. Callers use null to decide whether a marker still needs spawning.
  /// </summary>
  private Planet FindPlanetWithStoryRelatedObjectOfType(ForegroundObjectType FGType)
  {
    for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
    {
      ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
      if (storyRelatedObject.UnitData.Immutable.Type == FGType && storyRelatedObject.CurrentPlanet != null)
        return storyRelatedObject.CurrentPlanet;
    }
    return null;
  }

  /// <summary>
  /// Registration skips objects already present, so repeated calls leave one entry.
  /// </summary>
  public void PerformPostCreateLogicForObject(ForegroundObject Obj)
  {
    if (this.StoryRelatedObjects.Contains(Obj))
      return;
    this.StoryRelatedObjects.Add(Obj);
  }

  /// <summary>
  /// Removes the object if it is registered; unregistered objects are ignored.
  /// </summary>
  public void PerformPreRemovalLogicForObject(ForegroundObject Obj)
  {
    if (!this.StoryRelatedObjects.Contains(Obj))
      return;
    this.StoryRelatedObjects.Remove(Obj);
  }

  /// <summary>
  /// Only the non-sim host requests the spawn command; on every other instance this does nothing,
  /// and the host's command creates the marker.
  /// </summary>
  private void SpawnMarker(ForegroundObjectType Type, int PlanetNumber)
  {
    if (!Game.Instance.IsGameHostNonSim)
      return;
    GameCommand gameCommand = GameCommand.Create(GameCommandType.AIBuyShip, false);
    gameCommand.Fill(-1, (int) Type, 0, PlanetNumber, 100000, 100000, -97);
    Game.Instance.RequestGameCommand(gameCommand);
  }

  /// <summary>
  /// Spawns a recoverable at a random offset on the planet. Each axis is drawn from Next(5000,
  /// 50000) with a random sign. Values are drawn only on the host and travel inside the command.
  /// </summary>
  private void SpawnRecoverable(ForegroundObjectType Type, int PlanetNumber)
  {
    if (!Game.Instance.IsGameHostNonSim)
      return;
    int offsetX = Configuration.NonSimRandom.Next(5000, 50000);
    if (Configuration.NonSimRandom.Next(0, 2) == 1)
      offsetX = -offsetX;
    int offsetY = Configuration.NonSimRandom.Next(5000, 50000);
    if (Configuration.NonSimRandom.Next(0, 2) == 1)
      offsetY = -offsetY;
    // Player 0 receives the object unless it may not be given ships; then the first player that
    // may is used. If none may, player 0 is kept.
    Player player = Game.Instance.players[0];
    if (!player.GetMayBeGivenResourcesOrShips())
    {
      for (int index = 0; index < Game.Instance.players.Length; ++index)
      {
        Player toGetProductionReceipt = Game.Instance.players[index];
        if (toGetProductionReceipt.GetMayBeGivenResourcesOrShips())
        {
          player = toGetProductionReceipt;
          break;
        }
      }
    }
    GameCommand gameCommand = GameCommand.Create(GameCommandType.AIBuyShip, false);
    gameCommand.Fill(-1, (int) Type, player.Number, PlanetNumber, offsetX, offsetY, -33);
    Game.Instance.RequestGameCommand(gameCommand);
  }

  /// <summary>
  /// Builds a fleet composition for the flagship type, picks a target FG number when none was
  /// passed, and has the host request a SpawnEventAttack at the transceiver. counter is advanced by
  /// each composition call and passed negated. Nothing spawns when counter stays 0 or no target is
  /// found.
  /// </summary>
  public void SpawnImperialSpireAssaultFleet(ForegroundObjectType FlagshipType, ForegroundObject ExogalacticTransceiver, int TargetFGNumber)
  {
    if (ExogalacticTransceiver == null || ExogalacticTransceiver.CurrentPlanet == null)
      return;
    int counter = 0;
    StringBuilder stringBuilder = new StringBuilder();
    int targetNumber = TargetFGNumber;
    switch (FlagshipType)
    {
      case ForegroundObjectType.ImperialSpireSuperDreadnought:
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireSuperDreadnought, 1, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireDreadnought, 8, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireBattleship, 16, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireCruiser, 16, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireDestroyer, 32, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireFrigate, 64, ref counter);
        if (targetNumber < 0)
        {
          ForegroundObject targetStation = null;
          Planet targetPlanet = null;
          bool targetAlreadyAccountedFor = true;
          // Super dreadnoughts aim at the home command stations of players 8 and 9. The first
          // station found is kept as a fallback, and a station on a planet not yet chosen replaces
          // it. The break leaves only the current player's list, so an unchosen station of player
          // 9 can replace one already picked from player 8.
          for (int index = 8; index <= 9; ++index)
          {
            Player player = Game.Instance.players[index];
            for (int index1 = 0; index1 < player.CommandStationsHome.Count; ++index1)
            {
              ForegroundObject commandStation = player.CommandStationsHome[index1];
              if (!(commandStation.CurrentPlanet == null))
              {
                bool accountedForAttackWise = this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Contains(commandStation.CurrentPlanet.PlanetNumber);
                if (targetPlanet == null || !accountedForAttackWise)
                {
                  targetStation = commandStation;
                  targetPlanet = commandStation.CurrentPlanet;
                  targetAlreadyAccountedFor = accountedForAttackWise;
                  if (!targetAlreadyAccountedFor)
                    break;
                }
              }
            }
          }
          if (targetStation != null && targetPlanet != null)
          {
            targetNumber = targetStation.FGObjectNumber;
            // Unlike the picker below, this path never clears the chosen-planet list when every
            // candidate is already in it.
            this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Add(targetPlanet.PlanetNumber);
            break;
          }
          break;
        }
        break;
      case ForegroundObjectType.ImperialSpireDreadnought:
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireDreadnought, 1, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireBattleship, 8, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireCruiser, 16, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireDestroyer, 16, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireFrigate, 32, ref counter);
        if (targetNumber < 0)
        {
          targetNumber = this.PickAIPlanetThatHasNotBeenAccountedForFromList(EventAttackLogic.Instance.GetListOfPlanetsSortedByDistanceFromPlanet(ExogalacticTransceiver.CurrentPlanet));
          break;
        }
        break;
      case ForegroundObjectType.ImperialSpireBattleship:
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireBattleship, 1, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireCruiser, 16, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireDestroyer, 16, ref counter);
        EventAttackLogic.AddEntryToCompositionStringBuilder(stringBuilder, ForegroundObjectType.ImperialSpireFrigate, 32, ref counter);
        if (targetNumber < 0)
        {
          targetNumber = this.PickAIPlanetThatHasNotBeenAccountedForFromList(EventAttackLogic.Instance.GetListOfPlanetsSortedByDistanceFromPlanet(ExogalacticTransceiver.CurrentPlanet));
          break;
        }
        break;
    }
    // counter stays 0 only for flagship types with no composition case.
    if (counter == 0 || targetNumber == -1)
      return;
    int TargetX = ExogalacticTransceiver.LocationCenter.X;
    int TargetY = ExogalacticTransceiver.LocationCenter.Y;
    if (Game.Instance.IsGameHostNonSim)
    {
      GameCommand gameCommand = GameCommand.Create(GameCommandType.SpawnEventAttack, false);
      gameCommand.Fill(-counter, ExogalacticTransceiver.UnitData.PlayerNumber, ExogalacticTransceiver.CurrentPlanet.PlanetNumber, TargetX, TargetY, targetNumber, stringBuilder.ToString(), (int) FlagshipType);
      Game.Instance.RequestGameCommand(gameCommand);
    }
  }

  /// <summary>
  /// Builds the attack's target list. The primary target comes first unless it is a city hub. With
  /// AlsoChaseSpireAndHumanSettlements set, every non-AI player's home command stations and every
  /// completed refugee outpost are added, plus one random completed reactor, habitation center or
  /// shipyard per completed city hub, without repeats. Two hubs and three such buildings add two
  /// distinct buildings.
  /// </summary>
  private List<ForegroundObject> GetTargetsForFallenSpireEventAttack(ForegroundObject PrimaryTarget, bool AlsoChaseSpireAndHumanSettlements, MersenneTwister RandomToUse)
  {
    List<ForegroundObject> foregroundObjectList = new List<ForegroundObject>();
    if (PrimaryTarget.UnitData.Immutable.Type != ForegroundObjectType.FallenSpire_SpireCityHub)
      foregroundObjectList.Add(PrimaryTarget);
    int extraTargetsToPick = 0;
    SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.Clear();
    if (AlsoChaseSpireAndHumanSettlements)
    {
      for (int index1 = 0; index1 < Game.Instance.players.Length; ++index1)
      {
        Player player = Game.Instance.players[index1];
        if (player.Type != PlayerType.AI)
        {
          for (int index2 = 0; index2 < player.CommandStationsHome.Count; ++index2)
            foregroundObjectList.Add(player.CommandStationsHome[index2]);
        }
      }
      for (int index1 = 0; index1 < this.StoryRelatedObjects.Count; ++index1)
      {
        ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index1];
        if (!storyRelatedObject.IsSelfBuilding)
        {
          switch (storyRelatedObject.UnitData.Immutable.Type)
          {
            case ForegroundObjectType.FallenSpire_RefugeeOutpost:
              foregroundObjectList.Add(storyRelatedObject);
              continue;
            case ForegroundObjectType.FallenSpire_SpireCityHub:
              ++extraTargetsToPick;
              continue;
            case ForegroundObjectType.FallenSpire_SpireShardReactor:
            case ForegroundObjectType.FallenSpire_SpireHabitationCenter:
            case ForegroundObjectType.FallenSpire_SpireShipyard:
              SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.Add(storyRelatedObject);
              continue;
            default:
              continue;
          }
        }
      }
    }
    // Each pick reshuffles the remaining candidates three times and takes the last one, so picks
    // use RandomToUse and stay in step with the game's random sequence.
    while (extraTargetsToPick > 0 && SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.Count > 0)
    {
      Configuration.Randomize<ForegroundObject>(SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList, RandomToUse);
      Configuration.Randomize<ForegroundObject>(SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList, RandomToUse);
      Configuration.Randomize<ForegroundObject>(SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList, RandomToUse);
      foregroundObjectList.Add(SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList[SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.Count - 1]);
      SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.RemoveAt(SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.Count - 1);
      --extraTargetsToPick;
    }
    SpecialLogic_FallenSpire.GetTargetsForFallenSpireEventAttack_tempList.Clear();
    return foregroundObjectList;
  }

  /// <summary>
  /// Walks the list in order and takes the first AI-owned planet not chosen this pass; when every
  /// AI planet has been chosen, it falls back to the first AI planet found. The pick is recorded. A
  /// repeat pick clears the list right after, which starts a new pass. It returns the planet's
  /// command station FG number, or -1 when the list holds no AI planet.
  /// </summary>
  private int PickAIPlanetThatHasNotBeenAccountedForFromList(List<Planet> planetList)
  {
    Planet targetPlanet = null;
    bool targetAlreadyAccountedFor = true;
    for (int index = 0; index < planetList.Count; ++index)
    {
      Planet planet = planetList[index];
      if (!(planet.OrbitalCommandStation == null) && planet.OrbitalCommandStation.UnitData.Player.Type == PlayerType.AI)
      {
        bool accountedForAttackWise = this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Contains(planet.PlanetNumber);
        if (targetPlanet == null || !accountedForAttackWise)
        {
          targetPlanet = planet;
          targetAlreadyAccountedFor = accountedForAttackWise;
          if (!targetAlreadyAccountedFor)
            break;
        }
      }
    }
    int targetNumber = -1;
    if (targetPlanet != null && targetPlanet.OrbitalCommandStation != null)
    {
      targetNumber = targetPlanet.OrbitalCommandStation.FGObjectNumber;
      this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Add(targetPlanet.PlanetNumber);
      if (targetAlreadyAccountedFor)
        this.planetNumbersAlreadyAccountedForAttackWiseThisPass.Clear();
    }
    return targetNumber;
  }

  /// <summary>
  /// Makes the win journal entry for the stage reached. Stage values 1 to 27 give the guerilla
  /// entry, 28 to 32 the empire entry and 33 the alliance entry. Stages at 0 or below, or above 33,
  /// return false without an entry.
  /// </summary>
  public bool GenerateAppropriateWinJournalEntryIfAny()
  {
    if ((int)this.Stage <= 0)
      return false;
    if ((int)this.Stage <= 27)
    {
      JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_Win_AssistedGuerilla, -1);
      return true;
    }
    if ((int)this.Stage <= 32)
    {
      JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_Win_Empire, -1);
      return true;
    }
    if ((int)this.Stage <= 33)
    {
      JournalEntry.GenerateNewJournalEntry(JournalEntryType.FallenSpire_Win_Alliance, -1);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Counts registered objects of the type that are complete; objects still self-building are left
  /// out.
  /// </summary>
  public int GetStoryRelatedUnitTypeCountExcludingSelfBuildingUnits(ForegroundObjectType Type)
  {
    int count = 0;
    for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
    {
      ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
      if (storyRelatedObject.UnitData.Immutable.Type == Type && !storyRelatedObject.IsSelfBuilding)
        ++count;
    }
    return count;
  }

  /// <summary>
  /// Adds the wave alert to AlertList: during a CPA sync it shows minutes until the target second,
  /// clamped at 0; otherwise it appears once the counter reaches half the threshold. Survey alerts
  /// go to Game.Instance.incomingWaveInfo instead. Markers that did not advance this second show as
  /// signals, and advancing ones show their remaining time.
  /// </summary>
  public void CheckForAlertsToAdd(List<IncomingWaveInfo> AlertList)
  {
    bool isSynchronizingWithCPA = MinorFactionLogic_BrokenGolems.CalculateIsSynchronizingWithCPA(false, this.AccumulatedEventWaveCounter, this.NextRawEventWaveSize);
    if (isSynchronizingWithCPA)
    {
      int secondsUntilSync = MinorFactionLogic_BrokenGolems.Instance.SynchronizingWithCPATargetGameSecond - Game.Instance.GameSecond;
      if (secondsUntilSync < 0)
        secondsUntilSync = 0;
      AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttackSyncCPA") + " " + Configuration.ToMinutesString(secondsUntilSync) + Language.Current.GetValue("IncomingEventAttack_FallenSpireRelated"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
    }
    else
    {
      int halfWaveSize = this.NextRawEventWaveSize >> 1;
      if (this.AccumulatedEventWaveCounter >= halfWaveSize)
      {
        // A counter of 6000 against a size of 12000 shows 50%. A size of 0 makes the half 0, so
        // the alert shows 0% instead of dividing by zero.
        int percent = this.NextRawEventWaveSize == 0 ? 0 : this.AccumulatedEventWaveCounter * 100 / this.NextRawEventWaveSize;
        AlertList.Add(new IncomingWaveInfo(Language.Current.GetValue("IncomingEventAttack") + " (" + percent + "%)" + Language.Current.GetValue("IncomingEventAttack_FallenSpireRelated"), AlertsWindow.WARP_ME, Game.Instance.LocalCurrentPlanetNonSim));
      }
    }
    for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
    {
      ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
      if (storyRelatedObject.CurrentPlanet != null)
      {
        if (storyRelatedObject.UnitData.Immutable.GameSecondsToSurvey > 0)
        {
          if (!this.SurveyableObjectsSurveyedThisGameSecond.Contains(storyRelatedObject))
          {
            Game.Instance.incomingWaveInfo.Add(new IncomingWaveInfo(Language.Current.GetValue("SubspaceSignalOn") + " " + storyRelatedObject.CurrentPlanet.Name, AlertsWindow.HARMLESS_TEXT_MESSAGE, storyRelatedObject.CurrentPlanet));
          }
          else
          {
            string text;
            if (storyRelatedObject.UnitData.Immutable.Type == ForegroundObjectType.FallenSpire_EstablishingExoGalacticTransitMarker)
              text = Language.Current.GetValue("ExogalacticTransitNetworkEstablishedIn") + " " + Configuration.ToTimespanString(storyRelatedObject.UnitData.Immutable.GameSecondsToSurvey - storyRelatedObject.InternalBuildPoints);
            else
              text = Language.Current.GetValue("SurveyOperationOn") + " " + storyRelatedObject.CurrentPlanet.Name + " " + Language.Current.GetValue("CompletesIn") + " " + Configuration.ToTimespanString(storyRelatedObject.UnitData.Immutable.GameSecondsToSurvey - storyRelatedObject.InternalBuildPoints);
            Game.Instance.incomingWaveInfo.Add(new IncomingWaveInfo(text, AlertsWindow.HARMLESS_TEXT_MESSAGE, storyRelatedObject.CurrentPlanet));
          }
        }
      }
    }
  }

  /// <summary>
  /// Gives a completed surveyor a label with the time left on a marker on its planet that its type
  /// can survey. Only markers that advanced this second are considered, so the label returns null
  /// when no survey is running.
  /// </summary>
  public string GetLabelForRenderHealthPhaseOfStoryRelatedObject(ForegroundObject Obj)
  {
    if (Obj.CurrentPlanet == null)
      return null;
    if (Obj.IsSelfBuilding)
      return null;
    ForegroundObject surveyedMarker = null;
    for (int index = 0; index < this.SurveyableObjectsSurveyedThisGameSecond.Count; ++index)
    {
      ForegroundObject surveyableObject = this.SurveyableObjectsSurveyedThisGameSecond[index];
      if (!(surveyableObject.CurrentPlanet != Obj.CurrentPlanet) && surveyableObject.UnitData.Immutable.CanBeSurveyedByType == Obj.UnitData.Immutable.Type)
      {
        surveyedMarker = surveyableObject;
        break;
      }
    }
    return surveyedMarker == null ? null : Configuration.ToTimespanString(surveyedMarker.UnitData.Immutable.GameSecondsToSurvey - surveyedMarker.InternalBuildPoints);
  }

  /// <summary>
  /// Sums IncrementsEventWaveCounterByThisPerMinute over all registered objects, including ones
  /// still building, and divides by 4000 in fixed point. Objects totalling 6000 per minute give
  /// 6000 / 4000.
  /// </summary>
  public FInt GetSuperweaponMultiplierBasedOnCurrentState()
  {
    int incrementsPerMinute = 0;
    for (int index = 0; index < this.StoryRelatedObjects.Count; ++index)
    {
      ForegroundObject storyRelatedObject = this.StoryRelatedObjects[index];
      if (storyRelatedObject.UnitData.Immutable.IncrementsEventWaveCounterByThisPerMinute > 0)
        incrementsPerMinute += storyRelatedObject.UnitData.Immutable.IncrementsEventWaveCounterByThisPerMinute;
    }
    FInt multiplierBasedOnCurrentState = (FInt) incrementsPerMinute / (FInt) 4000;
    return multiplierBasedOnCurrentState;
  }
}
