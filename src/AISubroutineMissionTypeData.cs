/*
 * Keeps one rule object per AI mission type and answers three questions for it: whether the
 * mission can be taken now, which planets qualify, and how much each planet is worth. Initialize
 * must run first. It fills ListOfAll and Lookup, which is indexed by the enum's integer value, and
 * until then every Lookup entry is null. GetIsMissionAllowedByCurrentGalaxyState does one of three
 * things: scans the shared global planet list through GetIsPlanetValidTarget, answers yes
 * outright, or checks galaxy-wide Dyson object counts. Types that no switch handles raise an
 * assertion failure and yield false or 0.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;

public class AISubroutineMissionTypeData
{
  /// <summary>
  /// Length serves only as a default here; the constructor always replaces it.
  /// </summary>
  public readonly AISubroutineMissionType Type = AISubroutineMissionType.Length;
	public static readonly List<AISubroutineMissionTypeData> ListOfAll = new List<AISubroutineMissionTypeData>();
	/// <summary>
	/// Sized by Length, so every value from None up to Length minus one has its own slot.
	/// </summary>
	public static readonly AISubroutineMissionTypeData[] Lookup = new AISubroutineMissionTypeData[(int)AISubroutineMissionType.Length];

  #region Static Initialize, constructor
	/// <summary>
	/// Makes repeat calls do nothing; without it ListOfAll would gain duplicate entries on each
	/// call.
	/// </summary>
	private static bool HasInitialized = false;
	public static void Initialize()
	{
		if ( HasInitialized )
			return;
		HasInitialized = true;

		AISubroutineMissionTypeData data;
		// Steps through every integer from None up to, but not including, Length, so each value
		// gets exactly one instance at index (int)type.
		for (AISubroutineMissionType type = AISubroutineMissionType.None; type < AISubroutineMissionType.Length; type++)
		{
			data = new AISubroutineMissionTypeData(type);
			ListOfAll.Add( data );
			Lookup[(int)type] = data;
		}
  }
  public AISubroutineMissionTypeData(AISubroutineMissionType Type)
  {
    this.Type = Type;
  }
  #endregion


  public bool GetIsMissionAllowedByCurrentGalaxyState( int ShipLookingForMissionBasicTeamNumber )
  {
    switch ( Type )
    {
      case AISubroutineMissionType.AttackPlanet:
      case AISubroutineMissionType.DefendPlanet:
      case AISubroutineMissionType.BuildSubroutineFacility:
      case AISubroutineMissionType.BuildDefensiveStructure:
      case AISubroutineMissionType.ColonizePlanet:
        // Planet-based missions are allowed when at least one planet passes GetIsPlanetValidTarget
        // for this team; the scan stops at the first match, and an empty planet list gives false.
        for ( int i = 0; i < AILoop.Instance.globalPlanetsList.Count; i++ )
          if ( GetIsPlanetValidTarget( AILoop.Instance.globalPlanetsList[i], ShipLookingForMissionBasicTeamNumber ) )
            return true;

        return false;//none was eligible

      case AISubroutineMissionType.ReplenishDrones:
      case AISubroutineMissionType.RefitModules:
      case AISubroutineMissionType.LevelUp:
      case AISubroutineMissionType.ReinforcePlanet:
      case AISubroutineMissionType.NukePlanet:
      case AISubroutineMissionType.RecoverArtifact:
        return true;//always eligible

      
      
      // Counts are galaxy-wide, which forces an order: an Antagonizer only when no Antagonizer or
      // Converter exists, a Converter only once an Antagonizer exists and no Converter does, and
      // an Annihilator only once a Converter exists. All three also need at least one
      // DysonSphereGolem.
      case AISubroutineMissionType.BuildDysonAntagonizer:
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonAntagonizer ) > 0 )
          return false;
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonConverter ) > 0 )
          return false;
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonSphereGolem ) <= 0 )
          return false;
        return true; //is valid only if currently eligible
      case AISubroutineMissionType.BuildDysonConverter:
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonAntagonizer ) <= 0 )
          return false;
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonConverter ) > 0 )
          return false;
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonSphereGolem ) <= 0 )
          return false;
        return true; //is valid only if currently eligible
      case AISubroutineMissionType.BuildDysonAnnihilator:
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonConverter ) <= 0 )
          return false;
        if ( AILoop.Instance.GetGalaxyWideCountOfSpecialType( ForegroundObjectType.DysonSphereGolem ) <= 0 )
          return false;
        return true; //is valid only if currently eligible
    }
    // Reached by any type without a case, None included.
    ZenmevelDebugging.ProcessAssertionFailure("AISubroutineMissionTypeData.GetIsMissionAllowedByCurrentGalaxyState: unexpected mission type " + Type);
    return false; //unknown type, so say no
  }
  public bool GetIsPlanetValidTarget( AIPlanet Planet, int ShipLookingForMissionBasicTeamNumber )
  {
    switch ( Type )
    {
      // Frontier rule: the planet must belong to the asking team and link to a non-offroad planet
      // on another team. For example, a planet linked to one friendly and one enemy planet passes;
      // one with only friendly links fails.
      case AISubroutineMissionType.DefendPlanet:
      case AISubroutineMissionType.BuildSubroutineFacility:
      case AISubroutineMissionType.BuildDefensiveStructure:
        if ( ShipLookingForMissionBasicTeamNumber != AIPlayer.PlayerToTeam( Planet.ControllingPlayer ) )
          return false;
        AIPlanet LinkedPlanet;
        // Links marked IsOffroad are skipped in every loop of this method.
        for ( int i = 0; i < Planet.LinkedPlanets.Count; i++ )
        {
          LinkedPlanet = Planet.LinkedPlanets[i];
          if ( LinkedPlanet.IsOffroad ) continue;
          if ( !AIPlayer.AreSameTeam( Planet.ControllingPlayer, LinkedPlanet.ControllingPlayer ) )
            return true;
        }
        return false;

      // A negative ControllingPlayer is rejected first. Otherwise the planet must be held by
      // another team and touch at least one non-offroad planet of the asking team.
      case AISubroutineMissionType.AttackPlanet:
        if ( Planet.ControllingPlayer < 0 )
          return false;
        if ( ShipLookingForMissionBasicTeamNumber == AIPlayer.PlayerToTeam( Planet.ControllingPlayer ) )
          return false;
        AIPlanet FriendlyPlanet;
        for ( int i = 0; i < Planet.LinkedPlanets.Count; i++ )
        {
          FriendlyPlanet = Planet.LinkedPlanets[i];
          if ( FriendlyPlanet.IsOffroad ) continue;
          if ( ShipLookingForMissionBasicTeamNumber == AIPlayer.PlayerToTeam( FriendlyPlanet.ControllingPlayer ) )
            return true;
        }
        return false;

      // The planet's own owner is never checked, so a planet the team already holds can also pass
      // if it borders a team planet.
      case AISubroutineMissionType.ColonizePlanet:
        if ( Planet.WasOriginallyHomePlanet )
          return false;
        AIPlanet AdjacentPlanet;
        for ( int i = 0; i < Planet.LinkedPlanets.Count; i++ )
        {
          AdjacentPlanet = Planet.LinkedPlanets[i];
          if ( AdjacentPlanet.IsOffroad ) continue;
          if ( ShipLookingForMissionBasicTeamNumber == AIPlayer.PlayerToTeam( AdjacentPlanet.ControllingPlayer ) )
            return true;
        }
        return false;

      // The planet must be the team's own and not an original home, and no non-offroad neighbour
      // may be an original home. A planet with no links passes.
      case AISubroutineMissionType.RecoverArtifact:
        if ( ShipLookingForMissionBasicTeamNumber != AIPlayer.PlayerToTeam( Planet.ControllingPlayer ) )
          return false;
        if ( Planet.WasOriginallyHomePlanet )
          return false;
        AIPlanet LinkedPlanetToCheck;
        for ( int i = 0; i < Planet.LinkedPlanets.Count; i++ )
        {
          LinkedPlanetToCheck = Planet.LinkedPlanets[i];
          if ( LinkedPlanetToCheck.IsOffroad ) continue;
          if ( LinkedPlanetToCheck.WasOriginallyHomePlanet )
            return false;
        }
        return true;

      // Uses exactly the same test as RecoverArtifact.
      case AISubroutineMissionType.BuildDysonAntagonizer:
        if ( ShipLookingForMissionBasicTeamNumber != AIPlayer.PlayerToTeam( Planet.ControllingPlayer ) )
          return false;
        if ( Planet.WasOriginallyHomePlanet )
          return false;
        AIPlanet LinkedPlanetToCheck2;
        for ( int i = 0; i < Planet.LinkedPlanets.Count; i++ )
        {
          LinkedPlanetToCheck2 = Planet.LinkedPlanets[i];
          if ( LinkedPlanetToCheck2.IsOffroad ) continue;
          if ( LinkedPlanetToCheck2.WasOriginallyHomePlanet )
            return false;
        }
        return true;
      case AISubroutineMissionType.BuildDysonConverter:
        // TeamUnits is indexed directly by the team number, so that number must lie within the
        // array's range.
        AIUnitRollup TeamUnitsForConverter = Planet.TeamUnits[ShipLookingForMissionBasicTeamNumber];
        // Valid only where this team already has an allied DysonAntagonizer on the planet, which
        // is the previous step of the Dyson chain.
        if ( TeamUnitsForConverter.AlliedShipTypeCounts[(int)ForegroundObjectType.DysonAntagonizer] > 0 )
          return true;
        return false;
      case AISubroutineMissionType.BuildDysonAnnihilator:
        AIUnitRollup TeamUnitsForAnnihilator = Planet.TeamUnits[ShipLookingForMissionBasicTeamNumber];
        if ( TeamUnitsForAnnihilator.AlliedShipTypeCounts[(int)ForegroundObjectType.DysonConverter] > 0 )
          return true;
        return false;
    }
    ZenmevelDebugging.ProcessAssertionFailure("AISubroutineMissionTypeData.GetIsPlanetValidTarget: unexpected mission type " + Type);
    return false; //unknown type, so say no
  }
  public int GetPriorityValueForPlanet( AIPlanet Planet, bool DoesOpponentTeamHaveReplaceableMkIVCapacity )
  {
    switch (Type)
    {
      case AISubroutineMissionType.AttackPlanet:
      case AISubroutineMissionType.DefendPlanet:
      case AISubroutineMissionType.BuildSubroutineFacility:
      case AISubroutineMissionType.BuildDefensiveStructure:
      case AISubroutineMissionType.ColonizePlanet:
        // Planet-based types hand off to SpecialAISubroutineLogic.AssignPlanetPriority with tiers
        // 1000, 100 and 20. Only these cases use the MkIV flag.
        int HighestPriority = 1000;
        int SecondHighestPriority = 100;
        int LowestPriority = 20;
        return SpecialAISubroutineLogic.AssignPlanetPriority( DoesOpponentTeamHaveReplaceableMkIVCapacity, HighestPriority, SecondHighestPriority, LowestPriority, Planet );
      case AISubroutineMissionType.RecoverArtifact:
        // Distance maps as 3→1000, 4→100, 5→10 (a leading zero in C# is still decimal), any other
        // value below 6 →1, and 6 or more →0. For example, a distance of 2 scores 1.
        int Distance = Planet.GetDistanceToBorderOfFriendlyTerritory(6);
        switch ( Distance )
        {
          case 3: return 1000;
          case 4: return 100;
          case 5: return 010;
          default: if (Distance < 6) return 1; else return 0;
        }
      case AISubroutineMissionType.BuildDysonAntagonizer:
        int Distance2 = Planet.GetDistanceToBorderOfFriendlyTerritory(7);
        // Only a distance of exactly 2 scores 1000; every other distance returns 0.
        switch ( Distance2 )
        {
          case 2: return 1000;
          case 3: return 0;
          case 4: return 0;
          case 5: return 0;
          default: if (Distance2 < 7) return 0; else return 0;
        }
      case AISubroutineMissionType.BuildDysonConverter:
        // Every valid planet scores the same, so this method does not rank one Converter or
        // Annihilator site above another.
        return 1000;
      case AISubroutineMissionType.BuildDysonAnnihilator:
        return 1000;
    }
    // ReplenishDrones, RefitModules, LevelUp, ReinforcePlanet, NukePlanet and None all land here
    // and score 0.
    ZenmevelDebugging.ProcessAssertionFailure("AISubroutineMissionTypeData.GetPriorityValueForPlanet: unexpected mission type " + Type);
    return 0;
  }
}
