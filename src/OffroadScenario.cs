public partial class OffroadScenario
{
  public OffroadScenarioTypeData TypeData;
  /// <summary>
  /// Changes go through the Stage property so that the start and conclusion timestamps get
  /// recorded; assigning this field directly skips that.
  /// </summary>
  private OffroadScenarioStage _Stage = OffroadScenarioStage.NotActive;
  public readonly System.Collections.Generic.List<int> InvolvedPlanetIDs = new System.Collections.Generic.List<int>();
  private readonly System.Collections.Generic.List<OffroadScenarioObjectEntry> ObjectEntries = new System.Collections.Generic.List<OffroadScenarioObjectEntry>();
  private int HighestExperienceValueOfEnemiesAtOnce = 0;
  private int EnemySpawnCounter = 0;
  private int TimePassedCounter = 0;
  private int EnclaveSpawnsLeft = 0;
  private int NumberOfEnclavesSaved = 0;
  /// <summary>
  /// A value of -1 means not yet recorded. The Stage setter stamps this and GameSecondConcluded
  /// only while they still hold -1.
  /// </summary>
  public int GameSecondStarted = -1;
  public int GameSecondConcluded = -1;
  private FInt logging_lastAllyMultiplier = Mat.Zero;
  private FInt logging_lastEnemyMultiplier = Mat.Zero;
  private int temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_AttackingFGObjectNumber = -1;
  private int temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_GameSecond = -1;
  private int temp_GetShouldThisUnitTargetThisOtherUnit_LastCalled_NearestStarbaseFGObjectNumber = -1;
  private OffroadScenario(OffroadScenarioTypeData TypeData)
  {
    this.TypeData = TypeData;
  }
  /// <summary>
  /// The lookup table is indexed by the enum's integer value, so each OffroadScenarioType needs a
  /// matching slot in OffroadScenarioTypeData.Lookup.
  /// </summary>
  public static OffroadScenario Create(OffroadScenarioType Type)
  {
    return new OffroadScenario(OffroadScenarioTypeData.Lookup[(int) Type]);
  }
  public void SerializeTo(ZenmevelSerializationBuffer Buffer)
  {
    // Unused entries are pruned before the count is written, so the count and the entries that
    // follow it always match.
    this.CleanOutUnusedObjectEntries();
    Buffer.Add((int) this.TypeData.Type);
    Buffer.AddDelimiterAnd((int) this.Stage);
    Buffer.AddDelimiterAnd(this.InvolvedPlanetIDs.Count);
    for (int index = 0; index < this.InvolvedPlanetIDs.Count; ++index)
      Buffer.AddDelimiterAnd(this.InvolvedPlanetIDs[index]);
    Buffer.AddDelimiterAnd(this.ObjectEntries.Count);
    for (int index = 0; index < this.ObjectEntries.Count; ++index)
    {
      Buffer.AddDelimiter();
      this.ObjectEntries[index].SerializeTo(Buffer);
    }
    // The write order must mirror the read order in DeserializeFrom field for field, including
    // GameSecondConcluded coming before GameSecondStarted.
    Buffer.AddDelimiterAnd(this.HighestExperienceValueOfEnemiesAtOnce);
    Buffer.AddDelimiterAnd(this.EnemySpawnCounter);
    Buffer.AddDelimiterAnd(this.TimePassedCounter);
    Buffer.AddDelimiterAnd(this.EnclaveSpawnsLeft);
    Buffer.AddDelimiterAnd(this.NumberOfEnclavesSaved);
    Buffer.AddDelimiterAnd(this.GameSecondConcluded);
    Buffer.AddDelimiterAnd(this.GameSecondStarted);
  }

  public static OffroadScenario DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int ScenarioDataVersion)
  {
    OffroadScenario DeserializedScenario = OffroadScenario.Create((OffroadScenarioType) InputBuffer.ReadInt32());
    // Fields that an older ScenarioDataVersion lacks are not read and keep their defaults, so each
    // new field is appended at the end behind a higher version check.
    if (ScenarioDataVersion >= 2)
      DeserializedScenario.Stage = (OffroadScenarioStage) InputBuffer.ReadInt32();
    int planetCount = InputBuffer.ReadInt32();
    for (int index = 0; index < planetCount; ++index)
      DeserializedScenario.InvolvedPlanetIDs.Add(InputBuffer.ReadInt32());
    if (ScenarioDataVersion >= 3)
    {
      int entryCount = InputBuffer.ReadInt32();
      for (int index = 0; index < entryCount; ++index)
        DeserializedScenario.ObjectEntries.Add(OffroadScenarioObjectEntry.DeserializeFrom(InputBuffer, ScenarioDataVersion));
    }
    if (ScenarioDataVersion >= 5)
      DeserializedScenario.HighestExperienceValueOfEnemiesAtOnce = InputBuffer.ReadInt32();
    if (ScenarioDataVersion >= 6)
    {
      DeserializedScenario.EnemySpawnCounter = InputBuffer.ReadInt32();
      DeserializedScenario.TimePassedCounter = InputBuffer.ReadInt32();
    }
    if (ScenarioDataVersion >= 7)
    {
      DeserializedScenario.EnclaveSpawnsLeft = InputBuffer.ReadInt32();
      DeserializedScenario.NumberOfEnclavesSaved = InputBuffer.ReadInt32();
    }
    if (ScenarioDataVersion >= 8)
      DeserializedScenario.GameSecondConcluded = InputBuffer.ReadInt32();
    if (ScenarioDataVersion >= 9)
      DeserializedScenario.GameSecondStarted = InputBuffer.ReadInt32();
    return DeserializedScenario;
  }

  private OffroadScenarioStage Stage
  {
    get
    {
      return this._Stage;
    }
    set
    {
      // Assigning the same stage again returns here, so no timestamps are touched.
      if (this._Stage == value)
        return;
      this._Stage = value;
      // The completion checks see the new stage. Each timestamp is recorded once and then kept.
      if (this.GameSecondConcluded == -1)
      {
        if (this.GetHasBeenCompletedSuccessfully() || this.GetHasBeenCompletedUnsuccessfully())
          this.GameSecondConcluded = Game.Instance.GameSecond;
      }
      if (this.GameSecondStarted == -1 && value != OffroadScenarioStage.NotActive)
        this.GameSecondStarted = Game.Instance.GameSecond;
    }
  }

  public void MapGenOnly_DoPlanetSeeding(
    Planet NormalSpaceEntrancePlanet,
    MapGenerator MapGenerator,
    MersenneTwister Random)
  {
    OffroadScenarioType scenarioType = this.TypeData.Type;
    // Seeding goes ahead only for the ScenarioNotYetSelected type; every other type returns
    // without placing a planet.
    if (scenarioType != OffroadScenarioType.ScenarioNotYetSelected)
      return;
    FInt baseAngle = Mat.Zero;
    ZenmevelPoint location = ZenmevelPoint.ZeroZeroInstance;
    bool conflicts = true;
    int extraDistance = 0;
    bool rotating = false;
    int angleOffset = 0;
    // The search starts at a random angle 20 units from the entrance planet. After a conflict it
    // steps the angle 10 degrees at a time, and after 36 conflicting angles it adds 4 units of
    // distance and draws a new random angle.
    while (conflicts)
    {
      if (!rotating)
        baseAngle = (FInt) Random.Next(1, 359);
      FInt angle = baseAngle + angleOffset;
      // The angle wraps past 360. For example, a base of 355 with an offset of 20 gives 375, which
      // becomes 15.
      if (angle > (FInt) 360)
        angle -= (FInt) 360;
      int distance = 20 + extraDistance;
      location = NormalSpaceEntrancePlanet.GalaxyLocationOriginalCenter;
      location.X += (Mat.Cos(Mat.DegreesToRadiansF(angle)) * distance).IntValue;
      location.Y += (Mat.Sin(Mat.DegreesToRadiansF(angle)) * distance).IntValue;
      location = global::MapGenerator.ConstrainPlanetLocationToMapArea(location, 20);
      // Distances are measured from the location after it has been constrained to the map area,
      // not from the raw offset point.
      conflicts = OffroadScenario.GetDoesProposedPlanetLocationConflictWithExistingPlanet(location, 40);
      if (conflicts)
      {
        if (rotating && angleOffset >= 350)
        {
          extraDistance += 4;
          rotating = false;
          angleOffset = 0;
        }
        else
        {
          rotating = true;
          angleOffset += 10;
        }
      }
      // Once extraDistance passes 1000 (after 251 rings), the loop stops even if a conflict
      // remains, and placement goes ahead at the last proposed location.
      if (extraDistance > 1000)
        break;
    }
    // The found point is shifted by 16 on both axes before PlacePlanet, so the conflict check was
    // made against the unshifted point.
    location.X -= 16;
    location.Y -= 16;
    Planet planetInstance = MapGenerator.PlacePlanet(location);
    planetInstance.IsOffroad = true;
    NormalSpaceEntrancePlanet.AddLinkedPlanet(planetInstance);
    planetInstance.SetRandomName(Random, false);
    this.MapGenOnly_AddPlanet(planetInstance.PlanetNumber);
  }

  private static bool GetDoesProposedPlanetLocationConflictWithExistingPlanet(
    ZenmevelPoint ProposedLocation,
    int RoomNeeded)
  {
    for (int index = 0; index < Game.Instance.planets.Count; ++index)
    {
      Planet planet = Game.Instance.planets[index];
      // Obstacle planets are ignored. A distance exactly equal to RoomNeeded does not count as a
      // conflict.
      if (!planet.IsObstacle && Mat.DistanceBetweenPoints(planet.GalaxyLocationOriginalCenter, ProposedLocation) < RoomNeeded)
        return true;
    }
    return false;
  }

  private void MapGenOnly_AddPlanet(int PlanetID)
  {
    this.InvolvedPlanetIDs.Add(PlanetID);
  }
}
