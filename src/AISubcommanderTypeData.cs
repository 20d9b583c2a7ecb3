/*
 * Describes each AI subcommander style: which command station and guard post types it may place at
 * each of five marks, whether it needs an expansion, and how it positions those structures on a
 * planet. Initialize fills Lookup with one instance per enum value and must run before
 * GetEligibleList, which filters requested types by expansion availability. For a planet, the mark
 * is 5 on core worlds and the original tech level elsewhere, and it indexes the per-mark lists.
 * GetCommandStationType and GetNonCoreGuardPostTypes choose types from those lists, and the two
 * GetPointToTry methods place them.
 */
using System;
using System.Collections.Generic;


public class AISubcommanderTypeData {
  /// <summary>
  /// Shared result list returned by GetEligibleList; each call clears and refills it, so a caller
  /// holding an earlier result sees it change.
  /// </summary>
  public static List<AISubcommanderTypeData> WorkingList = new List<AISubcommanderTypeData>();
  /// <summary>
  /// Indexed by enum value; entries stay null until Initialize runs.
  /// </summary>
  public static AISubcommanderTypeData[] Lookup = new AISubcommanderTypeData[(int)AISubcommanderType.Length];

  public readonly AISubcommanderType Type = AISubcommanderType.None;
  private readonly Expansion AssociatedExpansion = Expansion.None;


  private readonly bool PlacesCommandStationFarFromWormholes = false;
  private readonly bool PlacesCommandStationInAttackRangeOfWormholes = false;

  private readonly bool PlacesGuardPostsFarFromWormholesAndEachOther = false;
  private readonly bool PlacesGuardPostsInAttackRangeOfWormholes = false;
  private readonly bool PlacesGuardPostsVeryNearCommandStation = false;

  private readonly bool TriesToNotPlaceStuffMuchCloserThanAttackRangeOfWormholes = false;


  /// <summary>
  /// One list per mark, at index mark - 1; an entry repeated in a list is more likely to be chosen
  /// by the random pick in GetCommandStationType.
  /// </summary>
  private readonly List<ForegroundObjectType>[] EligibleCommandStationTypesByMark = new List<ForegroundObjectType> [5];
  /// <summary>
  /// Entries can repeat (see the TimesToAdd overload), and each repeat gives a repeat in the result
  /// of GetNonCoreGuardPostTypes.
  /// </summary>
  private readonly List<ForegroundObjectType>[] EligibleGuardPostTypesByMark = new List<ForegroundObjectType> [5];

  /// <summary>
  /// Handed out unchanged through the out parameter of GetNonCoreGuardPostTypes; only RudeGesture
  /// sets it, to 4.
  /// </summary>
  private readonly int CanOnlyPickFirstTypeBeforeGuardPostCount = 0;

  /// <summary>
  /// All flags and lists are fixed here by type; None and Length get empty lists and no flags.
  /// </summary>
  public AISubcommanderTypeData(AISubcommanderType Type) {
    this.Type = Type;
    for (int i = 0; i < 5; i++) {
      EligibleCommandStationTypesByMark[i] = new List<ForegroundObjectType>();
      EligibleGuardPostTypesByMark[i] = new List<ForegroundObjectType>();
    }

    switch (this.Type) {
      case AISubcommanderType.None:
      case AISubcommanderType.Length:
        break;
      case AISubcommanderType.Normal:
        // Marks 1 and 2 share the first orbital station type, and marks 4 and 5 share the third.
        AddEligibleCommandStationTypesForMark(1, ForegroundObjectType.OrbitalCommandStationAI);
        AddEligibleCommandStationTypesForMark(2, ForegroundObjectType.OrbitalCommandStationAI);
        AddEligibleCommandStationTypesForMark(3, ForegroundObjectType.OrbitalCommandStationIIAI);
        AddEligibleCommandStationTypesForMark(4, ForegroundObjectType.OrbitalCommandStationIIIAI);
        AddEligibleCommandStationTypesForMark(5, ForegroundObjectType.OrbitalCommandStationIIIAI);
        AddStandardGuardPosts();
        break;
      case AISubcommanderType.Obstructionist:
        AssociatedExpansion = Expansion.Vengeance;

        PlacesCommandStationFarFromWormholes = true;
        PlacesGuardPostsInAttackRangeOfWormholes = true;

        // These types put the same command stations at every mark, with no mark suffix.
        AddEligibleCommandStationTypesForAllMarks(ForegroundObjectType.AICommandStation_Gravity, ForegroundObjectType.AICommandStation_MunitionsBoosting, ForegroundObjectType.AICommandStation_TroopAccelerating, ForegroundObjectType.AICommandStation_Translocator);
        AddStandardGuardPosts();
        // Adding this set ten times makes these posts ten entries each per mark, against one entry
        // for each standard post.
        AddEligibleGuardPostTypes_UseMarkInference(10, ForegroundObjectType.AIGuardPost_Spider, ForegroundObjectType.AIGuardPost_Tractor, ForegroundObjectType.AIGuardPost_Widow, ForegroundObjectType.AIGuardPost_Disassembler, ForegroundObjectType.AISpireShieldSphereGuardPost);
        break;
      case AISubcommanderType.KnifeFighter:
        AssociatedExpansion = Expansion.Vengeance;

        PlacesCommandStationInAttackRangeOfWormholes = true;
        PlacesGuardPostsInAttackRangeOfWormholes = true;


        AddEligibleCommandStationTypesForAllMarks(ForegroundObjectType.AICommandStation_Missile, ForegroundObjectType.AICommandStation_MunitionsBoosting, ForegroundObjectType.AICommandStation_PhotonLance, ForegroundObjectType.AICommandStation_TroopAccelerating, ForegroundObjectType.AICommandStation_Laser, ForegroundObjectType.AICommandStation_MLRS, ForegroundObjectType.AICommandStation_Needler);
        // KnifeFighter has no standard set: its short-range posts appear once per mark and the two
        // Vengeance posts ten times.
        AddEligibleGuardPostTypes_UseMarkInference(1, ForegroundObjectType.AIShortRangeGuardPost, ForegroundObjectType.AIMLRSGuardPost, ForegroundObjectType.AIMissileGuardPost, ForegroundObjectType.AIPassiveGuardPost, ForegroundObjectType.AIArachnidGuardPost);
        AddEligibleGuardPostTypes_UseMarkInference(10, ForegroundObjectType.AIGuardPost_Enclave, ForegroundObjectType.AIGuardPost_MunitionsBoosting);
        break;
      case AISubcommanderType.Lobber:
        AssociatedExpansion = Expansion.Vengeance;

        PlacesCommandStationInAttackRangeOfWormholes = true;
        TriesToNotPlaceStuffMuchCloserThanAttackRangeOfWormholes = true;
        PlacesGuardPostsInAttackRangeOfWormholes = true;
        

        AddEligibleCommandStationTypesForAllMarks(ForegroundObjectType.AICommandStation_Missile, ForegroundObjectType.AICommandStation_MunitionsBoosting, ForegroundObjectType.AICommandStation_Sniper, ForegroundObjectType.AICommandStation_TroopAccelerating);
        AddEligibleGuardPostTypes_UseMarkInference(10, ForegroundObjectType.AIGuardPost_Implosion, ForegroundObjectType.AIGuardPost_Plasma, ForegroundObjectType.AIGuardPost_Sniper);
        break;
      case AISubcommanderType.Bunkerer:
        AssociatedExpansion = Expansion.Vengeance;

        PlacesCommandStationFarFromWormholes = true;
        PlacesGuardPostsVeryNearCommandStation = true;

        AddEligibleCommandStationTypesForAllMarks(ForegroundObjectType.AICommandStation_TroopAccelerating, ForegroundObjectType.AICommandStation_MunitionsBoosting, ForegroundObjectType.AICommandStation_Gravity, ForegroundObjectType.AICommandStation_Translocator);
        AddStandardGuardPosts();
        AddVengeanceGuardPosts(4);
        break;
      case AISubcommanderType.RudeGesture:
        AssociatedExpansion = Expansion.Vengeance;

        PlacesCommandStationFarFromWormholes = true;
        PlacesGuardPostsVeryNearCommandStation = true;

        AddEligibleCommandStationTypesForAllMarks(ForegroundObjectType.AICommandStation_TroopAccelerating, ForegroundObjectType.AICommandStation_MunitionsBoosting, ForegroundObjectType.AICommandStation_Gravity, ForegroundObjectType.AICommandStation_Translocator, ForegroundObjectType.AICommandStation_Missile, ForegroundObjectType.AICommandStation_Tachyon);
        // Order matters here, because GetNonCoreGuardPostTypes sorts its result by position in
        // this list, so the warp counterattack post comes first when the player's buy category
        // contains it.
        AddEligibleGuardPostTypes_UseMarkInference(ForegroundObjectType.AIWarpCounterattackGuardPost, ForegroundObjectType.AISpireShieldSphereGuardPost, ForegroundObjectType.AIGuardPost_Implosion, ForegroundObjectType.AIArachnidGuardPost);
        this.CanOnlyPickFirstTypeBeforeGuardPostCount = 4;
        break;
      case AISubcommanderType.Paranoid:
        AssociatedExpansion = Expansion.Vengeance;

        PlacesCommandStationFarFromWormholes = true;
        PlacesGuardPostsFarFromWormholesAndEachOther = true;

        AddEligibleCommandStationTypesForAllMarks(ForegroundObjectType.AICommandStation_Tachyon, ForegroundObjectType.AICommandStation_Gravity, ForegroundObjectType.AICommandStation_Translocator);
        AddEligibleGuardPostTypes_UseMarkInference(ForegroundObjectType.AICommandStationShieldGuardPost);
        break;
    }
  }

  /// <summary>
  /// Adds the nine standard posts with mark suffixes, plus SpecialForcesCommandPost with no suffix
  /// at every mark.
  /// </summary>
  private void AddStandardGuardPosts() {
    AddEligibleGuardPostTypes_UseMarkInference(ForegroundObjectType.AISpireShieldSphereGuardPost, ForegroundObjectType.AIShortRangeGuardPost, ForegroundObjectType.AIStealthGuardPost, ForegroundObjectType.AIMLRSGuardPost, ForegroundObjectType.AIMissileGuardPost, ForegroundObjectType.AIArachnidGuardPost, ForegroundObjectType.AIPassiveGuardPost, ForegroundObjectType.AICommandStationShieldGuardPost, ForegroundObjectType.AIWarpCounterattackGuardPost);
    for (int i = 1; i <= 5; i++)
      AddEligibleGuardPostTypesForMark(i, ForegroundObjectType.SpecialForcesCommandPost);
  }

  /// <summary>
  /// Each Vengeance post is added Times times per mark; Bunkerer passes 4.
  /// </summary>
  private void AddVengeanceGuardPosts(int Times) {
    AddEligibleGuardPostTypes_UseMarkInference(Times, ForegroundObjectType.AIGuardPost_Disassembler, ForegroundObjectType.AIGuardPost_Enclave, ForegroundObjectType.AIGuardPost_Gravity, ForegroundObjectType.AIGuardPost_Implosion, ForegroundObjectType.AIGuardPost_MunitionsBoosting, ForegroundObjectType.AIGuardPost_Plasma, ForegroundObjectType.AIGuardPost_Sniper, ForegroundObjectType.AIGuardPost_Spider, ForegroundObjectType.AIGuardPost_Tachyon, ForegroundObjectType.AIGuardPost_Tractor, ForegroundObjectType.AIGuardPost_Widow);
  }

  /// <summary>
  /// Mark is 1-based; a value outside 1..5 throws IndexOutOfRangeException.
  /// </summary>
  private void AddEligibleCommandStationTypesForMark(int Mark, params ForegroundObjectType[] Types) {
    int ListIndex = Mark - 1;
    foreach (ForegroundObjectType Type in Types)
      EligibleCommandStationTypesByMark[ListIndex].Add(Type);
  }
  private void AddEligibleCommandStationTypesForAllMarks(params ForegroundObjectType[] Types) {
    for (int Mark = 1; Mark <= 5; Mark++)
      AddEligibleCommandStationTypesForMark(Mark, Types);
  }
  private void AddEligibleGuardPostTypesForMark(int Mark, params ForegroundObjectType[] Types) {
    int ListIndex = Mark - 1;
    foreach (ForegroundObjectType Type in Types)
      EligibleGuardPostTypesByMark[ListIndex].Add(Type);
  }
  /// <summary>
  /// Runs the whole inference TimesToAdd times, so each type lands in every mark's list that many
  /// times; zero or less adds nothing.
  /// </summary>
  private void AddEligibleGuardPostTypes_UseMarkInference(int TimesToAdd, params ForegroundObjectType[] Types) {
    for (int i = 0; i < TimesToAdd; i++)
      AddEligibleGuardPostTypes_UseMarkInference(Types);
  }
  /// <summary>
  /// Each mark's enum value is built from the base name plus a roman suffix, with mark 1 using the
  /// bare name. For example, AIMissileGuardPost becomes AIMissileGuardPostII for mark 2 and
  /// AIMissileGuardPostV for mark 5. Enum.Parse throws ArgumentException if that name is not a
  /// member.
  /// </summary>
  private void AddEligibleGuardPostTypes_UseMarkInference(params ForegroundObjectType[] Types) {
    string MarkString;
    for (int Mark = 0; Mark < 5; Mark++) {
      switch (Mark) {
        case 0:
          MarkString = "";
          break;
        case 1:
          MarkString = "II";
          break;
        case 2:
          MarkString = "III";
          break;
        case 3:
          MarkString = "IV";
          break;
        case 4:
        default:
          MarkString = "V";
          break;
      }

      foreach (ForegroundObjectType X in Types) {
        EligibleGuardPostTypesByMark[Mark].Add((ForegroundObjectType)Enum.Parse(typeof(ForegroundObjectType), X.ToString() + MarkString));
      }
    }
  }

  private static bool HasInitialized = false;
  /// <summary>
  /// Builds Lookup only once; later calls return at once. Each enum value from None up to, but not
  /// including, Length gets an instance.
  /// </summary>
  public static void Initialize() {
    if (HasInitialized) return;
    HasInitialized = true;

    AISubcommanderTypeData NewObject;
    for (AISubcommanderType i = AISubcommanderType.None; i < AISubcommanderType.Length; i++) {
      NewObject = new AISubcommanderTypeData(i);
      Lookup[(int)i] = NewObject;
    }
  }

  /// <summary>
  /// A type with no associated expansion is eligible. Otherwise the expansion must be enabled in
  /// the game options and its status must be TrialOnly or Available.
  /// </summary>
  private bool GetIsEligible() {
    bool Eligible = false;
    if (this.AssociatedExpansion != Expansion.None) {
      if (!Game.Instance.Options.EnabledExpansions[(int)this.AssociatedExpansion])
        return false; //was not turned on in the options.  Can happen for existing galaxies in progress...
    }
    if (this.AssociatedExpansion != Expansion.None) {
      Eligible = false;
      switch (Game.GetExpansionStatus(this.AssociatedExpansion)) {
        case ExpansionsStatus.TrialOnly:
        case ExpansionsStatus.Available:
          Eligible = true;
          break;
      }
      if (!Eligible) return false;
    }
    return true;
  }

  /// <summary>
  /// Keeps the input order and skips ineligible types; it relies on Lookup already being filled by
  /// Initialize.
  /// </summary>
  public static List<AISubcommanderTypeData> GetEligibleList(List<AISubcommanderType> TypesToTry) {
    WorkingList.Clear();
    AISubcommanderType Type;
    AISubcommanderTypeData Data;
    for (int ListIndex = 0; ListIndex < TypesToTry.Count; ListIndex++) {
      Type = TypesToTry[ListIndex];
      Data = Lookup[(int)Type];
      if (!Data.GetIsEligible())
        continue;

      WorkingList.Add(Data);
    }
    return WorkingList;
  }
  
  /// <summary>
  /// Static scratch list, cleared before and after each use.
  /// </summary>
  private static readonly List<ForegroundObjectType> tempTypeList = new List<ForegroundObjectType>();
  /// <summary>
  /// The planet's mark must be in 1..5 or the list index fails. Types disabled in DatabaseContent
  /// are dropped before the random pick, and None is returned if nothing is left.
  /// </summary>
  public ForegroundObjectType GetCommandStationType(Planet Planet, MersenneTwister RandomToUse) {
    tempTypeList.Clear();

    int MarkCodedByPlanet = Planet.IsCoreAIPlanet ? 5 : Planet.AIOriginalTechLevel;
    int PlanetMarkIndex = MarkCodedByPlanet-1;

    ForegroundObjectType Type;
    for (int i = 0; i < EligibleCommandStationTypesByMark[PlanetMarkIndex].Count; i++) {
      Type = EligibleCommandStationTypesByMark[PlanetMarkIndex][i];

      if (DatabaseContent.IsShipDisabledForNonTriangleOrBonusRelatedReason(false, Type))
        continue;

      tempTypeList.Add(Type);
    }


    ForegroundObjectType ResultType = tempTypeList.Count <= 0 ? ForegroundObjectType.None : tempTypeList[RandomToUse.Next(0, tempTypeList.Count)];
    tempTypeList.Clear();
    return ResultType;
  }

  /// <summary>
  /// The nested loops keep a buy subtype once for each time it appears in the mark's eligible list,
  /// and the sort then orders the result by first position in that list. Example: eligible [A, B,
  /// A] with buy subtypes [B, A] builds [B, A, A], which sorts to [A, A, B].
  /// </summary>
  public List<ForegroundObjectType> GetNonCoreGuardPostTypes(Planet Planet, MersenneTwister RandomToUse, out int CanOnlyPickFirstTypeBeforeGuardPostCount) {
    // The buy category comes from the planet's controlling player, so ControllingPlayer must index
    // an existing player.
    Player Player = Game.Instance.players[Planet.ControllingPlayer];
    int MarkCodedByPlanet = Planet.IsCoreAIPlanet ? 5 : Planet.AIOriginalTechLevel;
    int PlanetMarkIndex = MarkCodedByPlanet-1;
    BuyCategory Category;
    switch (MarkCodedByPlanet) {
      case 1: Category = BuyCategory.AIGuardPostsI; break;
      case 2: Category = BuyCategory.AIGuardPostsII; break;
      case 3: Category = BuyCategory.AIGuardPostsIII; break;
      case 4: Category = BuyCategory.AIGuardPostsIV; break;
      case 5: default: Category = BuyCategory.AIGuardPostsV; break;
    }

    List<ForegroundObjectType> AIBuyCategories = Player.AIBuyCategoriesBase[(int)Category].SubTypes;
    List<ForegroundObjectType> PostTypesForPlanet = new List<ForegroundObjectType>();
    ForegroundObjectType AIBuyCategorySubType, CurrentPostType;
    for (int index = 0; index < AIBuyCategories.Count; index++) {
      AIBuyCategorySubType = AIBuyCategories[index];
      //don't trim it if it's disabled here! We don't want AI players to lose stuff!
      for (int index2 = 0; index2 < EligibleGuardPostTypesByMark[PlanetMarkIndex].Count; index2++) {
        CurrentPostType = EligibleGuardPostTypesByMark[PlanetMarkIndex][index2];
        if (CurrentPostType != AIBuyCategorySubType)
          continue;

        PostTypesForPlanet.Add(AIBuyCategorySubType);
      }
    }
    PostTypesForPlanet.Sort((Left, Right) => {
      return EligibleGuardPostTypesByMark[PlanetMarkIndex].IndexOf(Left).CompareTo(EligibleGuardPostTypesByMark[PlanetMarkIndex].IndexOf(Right));
    });
    
    CanOnlyPickFirstTypeBeforeGuardPostCount = this.CanOnlyPickFirstTypeBeforeGuardPostCount;
    return PostTypesForPlanet;
  }

  /// <summary>
  /// The flags are checked in order, so a type with both station flags set would use the
  /// far-from-wormhole placement. With neither flag, the point is random around the origin, with
  /// bounds 600 and 51100.
  /// </summary>
  public ZenmevelPoint GetPointToTryForCommandStation(ForegroundObjectType StationType, Planet planet, MersenneTwister RandomToUse) {
    if (PlacesCommandStationFarFromWormholes) {
      return AIStartup.GetLocationForIrreplaceableThatShouldNotGoNearWormhole(planet, true /*Command Station*/, RandomToUse);
    }
    else if (PlacesCommandStationInAttackRangeOfWormholes) {
      return GetLocationForObjectThatIsInAttackRangeOfWormholes(StationType, planet, TriesToNotPlaceStuffMuchCloserThanAttackRangeOfWormholes, RandomToUse);
    }
    else {
      return Mat.GetRandomPointFromCircleCenter(RandomToUse, ZenmevelPoint.Create(0, 0), 600, 51100, false);
    }
  }
  /// <summary>
  /// Very-near placement falls back to the origin point when the planet has no command station, the
  /// same result as having no placement flag.
  /// </summary>
  public ZenmevelPoint GetPointToTryForGuardPost(ForegroundObjectType PostType, Planet planet, MersenneTwister RandomToUse) {
    if (PlacesGuardPostsFarFromWormholesAndEachOther) {
      return AIStartup.GetLocationForIrreplaceableThatShouldNotGoNearWormhole(planet, true, true /*IsSupposedToBeFarAwayFromOtherUnitsCodedForWormholes*/, RandomToUse);
    }
    else if (PlacesGuardPostsInAttackRangeOfWormholes) {
      return GetLocationForObjectThatIsInAttackRangeOfWormholes(PostType, planet, TriesToNotPlaceStuffMuchCloserThanAttackRangeOfWormholes, RandomToUse);
    }
    else if (PlacesGuardPostsVeryNearCommandStation && planet.OrbitalCommandStation != null) {
      return planet.OrbitalCommandStation.LocationCenter;
    }
    else {
      return ZenmevelPoint.ZeroZeroInstance;
    }
  }
  /// <summary>
  /// Places a structure on a ring around one randomly chosen wormhole of the planet, with the ring
  /// radius taken from the type's reach.
  /// </summary>
  private static ZenmevelPoint GetLocationForObjectThatIsInAttackRangeOfWormholes(ForegroundObjectType PostType, Planet planet, bool NotMuchCloserThanAttackRange, MersenneTwister RandomToUse) {
    ForegroundUnitTypeImmutable Immutable = DatabaseContent.ImmutableUnitTypes[(int)PostType];

    // Starts from attack range minus 1000; the first matching special reach below overrides it,
    // and the result is clamped to 1000..30000. For example, attack range 9000 gives 8000, and
    // attack range 500 gives 1000.
    int MaxRangeFromWormhole = Immutable.AttackRange - 1000;

    if (Immutable.TractorBeamRange > 0)
      MaxRangeFromWormhole = Immutable.TractorBeamRange - 1000;
    else if (Immutable.CreatesForceField && Immutable.MaxForceFieldRadius > 0)
      MaxRangeFromWormhole = Immutable.MaxForceFieldRadius / 2;
    else if (Immutable.GravitationalBeamRange > 0 && Immutable.GravitationalBeamRange < 100000)
      MaxRangeFromWormhole = Immutable.GravitationalBeamRange / 2;
    else if (Immutable.MunitionsBoostRange > 0 && Immutable.GravitationalBeamRange < 100000)
      MaxRangeFromWormhole = Immutable.MunitionsBoostRange / 2;
    else if (Immutable.SwallowsEnemyShips && Immutable.SecondaryEngineeringRange > 0)
      MaxRangeFromWormhole = Immutable.SecondaryEngineeringRange - 1000;

    
    if (MaxRangeFromWormhole < 1000) MaxRangeFromWormhole = 1000;
    if (MaxRangeFromWormhole > 30000) MaxRangeFromWormhole = 30000;

    List<OtherObject> fgWormholes = planet.FgWormholes;
    OtherObject ChosenWormhole = fgWormholes[RandomToUse.Next(0, fgWormholes.Count)];

    // The ring sits 500 inside the allowed range. With the spacing flag, any wormhole closer than
    // half the ring radius marks a candidate as in conflict; e.g. a range of 8000 gives a ring of
    // 7500 and a spacing of 3750.
    int TryMinRange = MaxRangeFromWormhole - 500;
    int MinDistanceFromSameTypeOfObject = 0;
    if (NotMuchCloserThanAttackRange) {
      MinDistanceFromSameTypeOfObject = TryMinRange / 2;
    }

    // If every candidate is skipped as outside the galaxy, the chosen wormhole's own center is
    // returned.
    ZenmevelPoint BestSpotSoFar = ChosenWormhole.LocationCenter;

    int FewestConflictsSeenSoFar = -1;
    bool FoundViableSpotWithNoMinimumConflicts = false;

    ZenmevelPoint PointToConsider;
    // Tries 36 points on the ring, one every 10 degrees; points 60000 or more from the origin are
    // skipped.
    for (int Angle = 0; Angle < 360; Angle += 10) {
      PointToConsider = Mat.GetPointFromCircleCenter(ChosenWormhole.LocationCenter, (FInt)TryMinRange, (FInt)Angle);
      if (Mat.ApproxDistanceBetweenPointsFast(PointToConsider, ZenmevelPoint.ZeroZeroInstance, 60000) >= 60000)
        continue; //never spawn outside galaxy

      int ConflictsWithWormholesAlreadyPresent = 0;
      
      bool InConflictRangeOfAnObjectOfMyType = false;
      
      foreach (OtherObject OtherWormhole in fgWormholes) {
        // Counts wormholes within the range, which can include the chosen wormhole itself, and
        // flags any within the spacing distance.
        int Distance = Mat.ApproxDistanceBetweenPointsFast(PointToConsider, OtherWormhole.LocationCenter, MaxRangeFromWormhole);
        if (Distance < MaxRangeFromWormhole)
          ConflictsWithWormholesAlreadyPresent++;
        if (Distance < MinDistanceFromSameTypeOfObject)
          InConflictRangeOfAnObjectOfMyType = true;
      }
      
      // A candidate replaces the stored spot in three cases: it is the first in-bounds point, it
      // has more conflicts than the stored count, or the stored spot was flagged and this one is
      // not. The stored flag then takes this candidate's flag.
      if (!(FewestConflictsSeenSoFar != -1 && ConflictsWithWormholesAlreadyPresent <= FewestConflictsSeenSoFar) ||
        (FoundViableSpotWithNoMinimumConflicts && !InConflictRangeOfAnObjectOfMyType)) {
        BestSpotSoFar = PointToConsider;
        FewestConflictsSeenSoFar = ConflictsWithWormholesAlreadyPresent;
        FoundViableSpotWithNoMinimumConflicts = InConflictRangeOfAnObjectOfMyType;
      }
    }

    return BestSpotSoFar;
  }
}
