/*
 * Handles a unit's selection rules, its sources of temporary invincibility, its death bookkeeping,
 * how a carrier or barracks releases the ships it holds, and all damage and healing through
 * SetHealth. SetHealth is the central path: it applies the invincibility checks, lets an exo
 * shield or a carrier's stored ships absorb damage, and bounces damage across overlapping allied
 * force fields. Only then does it clamp and store the new health. After any health change,
 * HealthCalculations and RecalculateHealthAfter refresh the force field radius and the projected
 * health values. Carrier deployment and the plasma splash both use static scratch collections, so
 * each run clears them before and after use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class ForegroundObject
{
  #region BigData
  /// <summary>
  /// Setting a different value raises the redraw and selection-changed flags before the value is
  /// checked against CanBeSelectedNonSim. A request for true on an unselectable unit therefore
  /// still raises the flags, but the stored value becomes false.
  /// </summary>
  public bool IsSelectedNonSim
  {
    get { return isSelectedNonSim; }
    set
    {
      if ( value != isSelectedNonSim )
      {
        Game.IsThereAnyReasonToDrawAFrameRightNow = true;
        Game.Instance.SelectedChangedNonSim = true;
      }
      if ( value && !this.CanBeSelectedNonSim )
        value = false;
      isSelectedNonSim = value;
    }
  }
  /// <summary>
  /// A unit that can take player commands and has Normal action status is selectable if the local
  /// player owns it, or if its owner allows local control. Any other unit is selectable only when
  /// it is a selectable minor faction, the local player sees metal and energy knowledge, and its
  /// stance is PlayerAlly or AllyToAll.
  /// </summary>
  public bool CanBeSelectedNonSim
  {
    get
    {
      if ( !UnitData.Immutable.CanBeIssuedPlayerCommands || ActionStatus != ActionStatus.Normal )
      {
        if ( UnitData.Immutable.IsMinorFactionSelectable )
        {
          Player localPlayer = Game.Instance.GetLocalPlayer( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor );
          if ( localPlayer.GetShouldShowMetalEnergyKnowledgeOnResourceWindow() ) //effectively: are you a spectator and/or all aware
          {
            switch ( UnitData.Immutable.MinorFactionStance )
            {
              case MinorFactionStance.PlayerAlly:
              case MinorFactionStance.AllyToAll: return true;
            }
          }
        }
        return false;
      }
      // This is only reached by commandable units in Normal status. A unit owned by another player
      // becomes selectable only if that player allows local control.
      if ( this.UnitData.PlayerNumber != Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor ) )
        if ( !this.UnitData.Player.GetEffectiveAllowsLocalControl() )
          return false;
      return true;
    }
  }

  /// <summary>
  /// A unit counts as invincible whenever at least one of the external sources summed below is
  /// active.
  /// </summary>
  public bool GetHasTemporaryInvincibility() { return GetTemporaryExternalInvincibilityCount() > 0; }
  /// <summary>
  /// Adds up independent sources of invincibility, and any positive total blocks damage in
  /// SetHealth. For example, an AI command station on a planet with 3 shielding guard posts scores
  /// 3. A unit whose barracks are not empty, sitting in a rollup of 2,350 allied units, adds 350.
  /// </summary>
  public int GetTemporaryExternalInvincibilityCount()
  {
    int result = 0;
    switch ( UnitData.Immutable.ShipType )
    {
      case ShipType.Command_Station:
        if ( this.UnitData.Player.Type == PlayerType.AI )
          if ( this.CurrentPlanet != null && this.CurrentPlanet.FgAICommandShieldingGuardPosts.Count > 0 )
            result += this.CurrentPlanet.FgAICommandShieldingGuardPosts.Count;
        break;
    }

    // This applies only to AI units that have the flag and sit on a planet whose orbital command
    // station is an AI home station. Each entry in the game-wide list of AI protecting core guard
    // posts adds one.
    if ( this.UnitData.Immutable.AIGetsExternalInvincibilityWhenCoreAIGuardPostProtectorsExist )
      if ( this.UnitData.Player.Type == PlayerType.AI )
        if ( this.CurrentPlanet != null && this.CurrentPlanet.OrbitalCommandStation != null && this.CurrentPlanet.OrbitalCommandStation.UnitData.Immutable.IsAIHomeCommandStation )
          if ( Game.Instance.LastAIProtectingCoreAIGuardPostsSim.Count > 0 )
            result += Game.Instance.LastAIProtectingCoreAIGuardPostsSim.Count;

    // The unit stays protected unless it is at a planet whose command station belongs to a
    // different team. No planet or no station also counts as protection.
    if ( this.UnitData.Immutable.IsInvulnerableExceptInPresenceOfEnemyCommandStation )
      if ( this.CurrentPlanet == null || this.CurrentPlanet.OrbitalCommandStation == null || Player.AreSameTeam( this.CurrentPlanet.OrbitalCommandStation.UnitData.PlayerNumber, this.UnitData.PlayerNumber ) )
        result++;

    // Only units holding barracks contents that do not use the special carrier deployment gain
    // this bonus. The bonus grows by one for each allied unit beyond 2000 in the rollup.
    if ( this.BarracksContainedUnits != null && this.BarracksContainedUnits.Count > 0 && !this.UnitData.Immutable.DoesReallyWeirdStuffWhenDeployingBarracksUnitsInsteadOfGettingInvincibility &&
         this.CurrentRollup != null && this.CurrentRollup.AlliedUnits.Count > 2000 )
      result += this.CurrentRollup.AlliedUnits.Count - 2000;
    return result;
  }


  /// <summary>
  /// Returns the result of the reclamation check, which only runs when there is a killer and
  /// reclamation amounts exist. Reprocessing runs whether or not there is a killer. A killer
  /// flagged as not contributing kills relabels this unit's scrapped type.
  /// </summary>
  public bool DoJustGotKilledCheckingForReclamationReprocessingEtc( ForegroundObject Killer )
  {
    bool result = false;
    if ( Killer != null )
      if ( this.PlayerReclamationAmounts != null )
        result = OtherObject.CheckForReclamationOnDeath( Killer, this );
    if ( this.PlayerReprocessingAmounts != null )
      OtherObject.CheckForReprocessingOnDeath( this );
    if ( Killer != null )
      if ( Killer.UnitData.Immutable.ShouldNotContributeKillsToDarkSpire )
        WasScrapped = ScrappedType.KilledByDevourerOrEnemyToAllEnclave;
    return result;
  }

  /// <summary>
  /// Releases stored ships by requesting AIBuyShip commands at the carrier's location. It returns
  /// true once no contents remain. Normal deployment pops up to MaxToDeploy entries, where zero or
  /// less means all of them. Special carriers in crowded systems instead compress everything into a
  /// capped population, deploy it all at once and empty the carrier.
  /// </summary>
  private bool CarrierOrBarracksDeploy( Planet Planet, PlanetUnitRollup Rollup, Player Player, int MaxToDeploy, bool ForceNormalDeployment )
  {
    if ( Planet == null )
      return false;

    // The value depends on the AI behavior type and is passed as the last argument of every buy
    // command below.
    int moneyCost = -33;
    if ( this.AIBehaviorType == AIBehaviorType.ThreatFleet )
      moneyCost = -570;
    else if ( AIBehaviorType == AIBehaviorType.SpecialForces )
      moneyCost = -45;

    int actualDeployed = 0;
    // Normal one-by-one deployment is used unless this is a special carrier that is not forced to
    // deploy normally, its rollup exists, and either 1400 or more allies are present or fewer than
    // 2 game seconds have passed since the planet's last special deployment.
    if ( ( !this.UnitData.Immutable.DoesReallyWeirdStuffWhenDeployingBarracksUnitsInsteadOfGettingInvincibility ) ||
         ForceNormalDeployment ||
         Rollup == null ||
         ( Rollup.AlliedUnits.Count < 1400 && Game.Instance.GameSecond - Planet.LastCarrierDeployedSecondSim >= 2 ) )
    {
      // The loop walks from the end so that RemoveAt never shifts an entry that has not been
      // visited yet.
      for ( int i = BarracksContainedUnits.Count - 1; i >= 0; i-- )
      {
        ForegroundObjectType FGUnitTypeID = BarracksContainedUnits[i];
        // Only the host requests buy commands, but every process removes the entry below, so the
        // stored contents stay the same everywhere.
        if ( Game.Instance.IsGameHostNonSim )
        {
          GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
          command.Fill( -1,
                        ( int ) FGUnitTypeID,
                        Player.Number,
                        Planet.PlanetNumber,
                        this.LocationCenter.X, this.LocationCenter.Y,
                        moneyCost );
          Game.Instance.RequestGameCommand( command );
        }
        
        BarracksContainedUnits.RemoveAt( i );

        actualDeployed++;
        // For example, with MaxToDeploy 5 and 12 stored ships, the loop removes the last 5 and
        // leaves 7, so the method returns false.
        if ( MaxToDeploy > 0 && actualDeployed >= MaxToDeploy )
          break;
      }

      // Stamping the planet makes the next special deployment there wait at least 2 game seconds
      // before it can take the normal path again.
      if ( this.UnitData.Immutable.DoesReallyWeirdStuffWhenDeployingBarracksUnitsInsteadOfGettingInvincibility )
        Planet.LastCarrierDeployedSecondSim = Game.Instance.GameSecond;
    }
    else
    {
      // Both the log builder and the count lookup are static scratch objects shared by every call,
      // so they must start empty.
      logStatic_CarrierOrBarracksDeploy.Clear();

      static_CarrierOrBarracksDeploy_InputCounts.Clear();

      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        logStatic_CarrierOrBarracksDeploy.Add( "Doing special carrier deployment logic for carrier " ).Add( this.FGObjectNumber ).Add( " (" ).Add( this.UnitData.Immutable.Type.ToString() ).Add( ")" )
        .Add( "; Game Time: " ).Add( Configuration.ToTimespanString( Game.Instance.GameSecond ) ).Add( System.Environment.NewLine )
        .Add( "On planet " ).Add( Planet == null ? "null" : Planet.Name ).Add( System.Environment.NewLine );

      // The stored list is tallied into one count per unit type, and the count is then paired with
      // the type's strength to get the total strength.
      FInt totalStrength = Mat.Zero;
      for ( int i = 0; i < this.BarracksContainedUnits.Count; i++ )
      {
        ForegroundObjectType FGUnitTypeID = this.BarracksContainedUnits[i];
        ForegroundUnitType unitType = DatabaseContent.FgPrototypes[( int ) FGUnitTypeID].UnitData;
        static_CarrierOrBarracksDeploy_InputCounts.SetItemForKey( FGUnitTypeID, static_CarrierOrBarracksDeploy_InputCounts.GetItemForKey( FGUnitTypeID ) + 1 );
      }

      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        logStatic_CarrierOrBarracksDeploy.Add( "pouring these internal contents into chipper shredder: " ).Add( System.Environment.NewLine );

      int totalCount = 0;
      FInt lineStrength = Mat.Zero;
      for ( int i = 0; i < static_CarrierOrBarracksDeploy_InputCounts.GetPairCount(); i++ )
      {
        ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = static_CarrierOrBarracksDeploy_InputCounts.GetPairByIndex( i );
        totalCount += pair.Value;
        FInt strength = DatabaseContent.UnitTypes[( int ) pair.Key].Strength;
        // The line strength for each type is its count multiplied by its strength. Its sum becomes
        // the total strength, which is later tripled for the fallback armada.
        lineStrength = ( FInt ) pair.Value * strength;
        totalStrength += lineStrength;

        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
          logStatic_CarrierOrBarracksDeploy.Add( pair.Value ).Add( " " ).Add( pair.Key.ToString() ).Add( " @ " ).Add( strength.ReadableString ).Add( " each, so total for line = " ).Add( lineStrength.ReadableString ).Add( System.Environment.NewLine );
      }

      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        logStatic_CarrierOrBarracksDeploy.Add( "Grand total: " ).Add( totalCount ).Add( " ships, " ).Add( totalStrength.ReadableString ).Add( " strength " ).Add( System.Environment.NewLine );

      EventAttackCompositionType baseType;
      int maxPopulation;
      // The cap depends on how many allies are already on the planet. Fewer than 2000 allows 150
      // ships, fewer than 3000 allows 50, fewer than 4000 allows 25, and anything else allows 10.
      // The base composition for the fallback changes along the same tiers.
      if ( Rollup == null || Rollup.AlliedUnits.Count < 2000 )
      {
        maxPopulation = 150;
        baseType = EventAttackCompositionType.SmallPicketForce;
      }
      else if ( Rollup == null || Rollup.AlliedUnits.Count < 3000 )
      {
        maxPopulation = 50;
        baseType = EventAttackCompositionType.TinyPicketForce;
      }
      else if ( Rollup == null || Rollup.AlliedUnits.Count < 4000 )
      {
        maxPopulation = 25;
        baseType = EventAttackCompositionType.NoPicketForce;
      }
      else
      {
        maxPopulation = 10;
        baseType = EventAttackCompositionType.NoPicketForce;
      }

      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        logStatic_CarrierOrBarracksDeploy.Add( "Due to current AI-ally count on planet being " ).Add( Rollup == null ? "null" : Rollup.AlliedUnits.Count.ToString() ).Add( " max ships for this spawn = " ).Add( maxPopulation ).Add( System.Environment.NewLine );

      // The contents are reduced in stages only when they exceed the cap. First lower marks are
      // merged into the highest mark, then the counts are scaled down, and as a last resort a
      // generated armada replaces them.
      if ( totalCount > maxPopulation )
      {
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
          logStatic_CarrierOrBarracksDeploy.Add( "Since carrier contains " ).Add( totalCount ).Add( " units, need to combine them" ).Add( System.Environment.NewLine );

        // The count is rebuilt from the mark-upgraded counts.
        totalCount = 0;
        FInt lostStrengthFromMarkUpgrades = Mat.Zero;
        for ( int i = 0; i < static_CarrierOrBarracksDeploy_InputCounts.GetPairCount(); i++ )
        {
          ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = static_CarrierOrBarracksDeploy_InputCounts.GetPairByIndex( i );
          ForegroundUnitType unitType = DatabaseContent.UnitTypes[( int ) pair.Key];
          FInt strength = unitType.Strength;
          lineStrength = ( FInt ) pair.Value * strength;
          ForegroundUnitType higherMarkType = DatabaseContent.GetHighestMarkDatabaseUnitDataForTriangleOrBonusShipTypeAndShipLevel( unitType.Immutable.ShipType );
          // For example, 10 units of level 1 against a highest mark of level 4 give a ratio of
          // 0.25, which makes 2.5. That becomes 2 units of the higher type, and the lost half unit
          // times the lower type's strength is kept in lostStrengthFromMarkUpgrades.
          if ( higherMarkType != null && higherMarkType.Immutable.ShipLevel > unitType.Immutable.ShipLevel )
          {
            FInt shipLevelRatio = ( FInt ) unitType.Immutable.ShipLevel / ( FInt ) higherMarkType.Immutable.ShipLevel;
            FInt int_numUnitsWillBeExpresedAs = ( FInt ) pair.Value * shipLevelRatio;
            int convertedInt = int_numUnitsWillBeExpresedAs.IntValue;
            FInt fractionalLeftovers = int_numUnitsWillBeExpresedAs - convertedInt;
            if ( fractionalLeftovers > Mat.Zero )
              lostStrengthFromMarkUpgrades += fractionalLeftovers * strength;
            // This sets the pair's key and count to the higher mark type and its truncated count.
            pair.Value = convertedInt;
            pair.Key = higherMarkType.Immutable.Type;
          }
          totalCount += pair.Value;
        }

        if ( totalCount <= maxPopulation )
        {
          if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            logStatic_CarrierOrBarracksDeploy.Add( "Simple mark-upgrading combination resulted in " ).Add( totalCount ).Add( " units with " ).Add( lostStrengthFromMarkUpgrades.ReadableString ).Add( " leftover strength, so just deploy with that" ).Add( System.Environment.NewLine );
        }
        else
        {
          // The multiplier shrinks as the overshoot doubles. For example, with a cap of 150 and
          // 400 units, 400 is above 300 but within 600, so the 250-part multiplier is used. Beyond
          // 1024 times the cap the multiplier stays zero.
          FInt fractionalMultiplier = Mat.Zero;
          if ( totalCount <= maxPopulation << 1 )
            fractionalMultiplier = FInt.FromParts( 0, 500 );
          else if ( totalCount <= maxPopulation << 2 )
            fractionalMultiplier = FInt.FromParts( 0, 250 );
          else if ( totalCount <= maxPopulation << 3 )
            fractionalMultiplier = FInt.FromParts( 0, 125 );
          else if ( totalCount <= maxPopulation << 4 )
            fractionalMultiplier = FInt.FromParts( 0, 63 );
          else if ( totalCount <= maxPopulation << 5 )
            fractionalMultiplier = FInt.FromParts( 0, 32 );
          else if ( totalCount <= maxPopulation << 6 )
            fractionalMultiplier = FInt.FromParts( 0, 16 );
          else if ( totalCount <= maxPopulation << 7 )
            fractionalMultiplier = FInt.FromParts( 0, 8 );
          else if ( totalCount <= maxPopulation << 8 ) //256, should only be needed on really high counts on bigger worlds
            fractionalMultiplier = FInt.FromParts( 0, 4 );
          else if ( totalCount <= maxPopulation << 9 ) //512
            fractionalMultiplier = FInt.FromParts( 0, 2 );
          else if ( totalCount <= maxPopulation << 10 ) //1024
            fractionalMultiplier = FInt.FromParts( 0, 1 );
          if ( fractionalMultiplier > Mat.Zero )
          {
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
              logStatic_CarrierOrBarracksDeploy.Add( "Simple mark-upgrading combination resulted in " ).Add( totalCount ).Add( " units with " ).Add( lostStrengthFromMarkUpgrades.ReadableString ).Add( " leftover strength, so need to trim more; multiplying mark-upgraded counts by " ).Add( fractionalMultiplier.ToDoubleNonSim().ToString( "0.####" ) ).Add(" and converting the strength into mkV combat guardians ").Add( System.Environment.NewLine );

            totalCount = 0;
            for ( int i = 0; i < static_CarrierOrBarracksDeploy_InputCounts.GetPairCount(); i++ )
            {
              ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = static_CarrierOrBarracksDeploy_InputCounts.GetPairByIndex( i );
              ForegroundUnitType unitType = DatabaseContent.UnitTypes[( int ) pair.Key];
              FInt strength = unitType.Strength;
              lineStrength = ( FInt ) pair.Value * strength;

              FInt int_numUnitsWillBeExpresedAs = ( FInt ) pair.Value * fractionalMultiplier;
              int convertedInt = int_numUnitsWillBeExpresedAs.IntValue;
              // The lost amount includes both the units dropped by scaling and the fractional
              // remainder. Its strength is later respawned as standard ships.
              FInt fractionalLeftovers = ( FInt ) ( pair.Value - convertedInt ) + ( int_numUnitsWillBeExpresedAs - convertedInt );
              if ( fractionalLeftovers > Mat.Zero )
                lostStrengthFromMarkUpgrades += fractionalLeftovers * strength;
              pair.Value = convertedInt;
              totalCount += pair.Value;
            }
          }
          else
          {
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
              logStatic_CarrierOrBarracksDeploy.Add( "Simple mark-upgrading combination resulted in " ).Add( totalCount ).Add( " units with " ).Add( lostStrengthFromMarkUpgrades.ReadableString ).Add( " leftover strength, so need to trim more; falling back on exo-like population " ).Add( System.Environment.NewLine );

            // This replaces the scratch lookup with the generated contents, built from the cap,
            // triple the total strength, the base type and the game's sim random source. The
            // generated contents have no leftover strength to make up.
            static_CarrierOrBarracksDeploy_InputCounts = EventAttackLogic.Instance.GetQuasiExoArmadaContents( maxPopulation, ( totalStrength * 3 ).IntValue, baseType, Game.Instance.GameRandomSim );
            lostStrengthFromMarkUpgrades = Mat.Zero;
          }
        }

        // Any strength lost while merging or scaling is returned as standard ships. Their count is
        // the lost strength divided by the strength of a Mk1 standard combat guardian group.
        if ( lostStrengthFromMarkUpgrades > Mat.Zero )
        {
          //we have more strength than we can spawn due to that ship having to be uniform, so give some other ships
          ForegroundUnitType strengthShip = DatabaseContent.UnitTypes[( int ) ForegroundObjectType.AICombatGuardian_Group_Standard_Mk1];
          FInt strength = strengthShip.Strength;
          FInt numStrengthShips = lostStrengthFromMarkUpgrades / strength;
          // Three subtypes are drawn at random from the player's standard defense-and-offense buy
          // category, and they can repeat. When they repeat, their counts add to the same key.
          List<ForegroundObjectType> subTypes = this.UnitData.Player.AIBuyCategoriesBase[(int)BuyCategory.DefenseAndOffenseStandard].SubTypes;
          ForegroundObjectType subType1 = subTypes[Game.Instance.GameRandomSim.Next( 0, subTypes.Count )];
          ForegroundObjectType subType2 = subTypes[Game.Instance.GameRandomSim.Next( 0, subTypes.Count )];
          ForegroundObjectType subType3 = subTypes[Game.Instance.GameRandomSim.Next( 0, subTypes.Count )];
          // Each share is the ship count times a 333-part fraction, truncated. If 10 ships each
          // truncate to 3, the remainder of 1 plus one more goes to the first subtype, giving 5, 3
          // and 3.
          int normalMoneyCount1 = ( numStrengthShips * FInt.FromParts( 0, 333 ) ).IntValue;
          int normalMoneyCount2 = ( numStrengthShips * FInt.FromParts( 0, 333 ) ).IntValue;
          int normalMoneyCount3 = ( numStrengthShips * FInt.FromParts( 0, 333 ) ).IntValue;
          FInt normalMoneyCountTotal = ( FInt ) ( normalMoneyCount1 + normalMoneyCount2 + normalMoneyCount3 );
          FInt remainder = numStrengthShips - normalMoneyCountTotal;
          normalMoneyCount1 += remainder.IntValue + 1;
          static_CarrierOrBarracksDeploy_InputCounts.SetItemForKey( subType1, static_CarrierOrBarracksDeploy_InputCounts.GetItemForKey( subType1 ) + normalMoneyCount1 );
          static_CarrierOrBarracksDeploy_InputCounts.SetItemForKey( subType2, static_CarrierOrBarracksDeploy_InputCounts.GetItemForKey( subType2 ) + normalMoneyCount2 );
          static_CarrierOrBarracksDeploy_InputCounts.SetItemForKey( subType3, static_CarrierOrBarracksDeploy_InputCounts.GetItemForKey( subType3 ) + normalMoneyCount3 );
        }
      }
      else
      {
        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
          logStatic_CarrierOrBarracksDeploy.Add( "Since carrier only contains " ).Add( totalCount ).Add( " units, just deploy as-is" ).Add( System.Environment.NewLine );
      }

      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        logStatic_CarrierOrBarracksDeploy.Add( "carrier spawn settled, actually spawning: " ).Add( System.Environment.NewLine );

      totalStrength = Mat.Zero;
      actualDeployed = 0;
      // This spawns from the settled lookup. The total count and strength are recomputed for the
      // log, and actualDeployed becomes the alert count.
      for ( int i = 0; i < static_CarrierOrBarracksDeploy_InputCounts.GetPairCount(); i++ )
      {
        ZenmevelSparseLookupPair<ForegroundObjectType, int> pair = static_CarrierOrBarracksDeploy_InputCounts.GetPairByIndex( i );
        int count = pair.Value;
        // Scaling or mark merging can leave zero counts, and those types are skipped.
        if ( count <= 0 )
          continue;

        actualDeployed += count;

        FInt strength = DatabaseContent.UnitTypes[( int ) pair.Key].Strength;

        lineStrength = ( FInt ) pair.Value * strength;
        totalStrength += lineStrength;

        if ( Game.Instance.GameSettings.EnableAdvancedLogging )
          logStatic_CarrierOrBarracksDeploy.Add( pair.Value ).Add( " " ).Add( pair.Key.ToString() ).Add( " @ " ).Add( strength.ReadableString ).Add( " each, so total for line = " ).Add( lineStrength.ReadableString ).Add( System.Environment.NewLine );

        // One buy command is requested per unit, and only on the host.
        for ( int j = 0; j < count; j++ )
        {
          if ( Game.Instance.IsGameHostNonSim )
          {
            GameCommand command = GameCommand.Create( GameCommandType.AIBuyShip, false );
            command.Fill( -1,
                          ( int ) pair.Key,
                          Player.Number,
                          Planet.PlanetNumber,
                          this.LocationCenter.X, this.LocationCenter.Y,
                          moneyCost );
            Game.Instance.RequestGameCommand( command );
          }
        }
      }

      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        logStatic_CarrierOrBarracksDeploy.Add( "Grand total: " ).Add( actualDeployed ).Add( " ships, " ).Add( totalStrength.ReadableString ).Add( " strength " ).Add( System.Environment.NewLine );

      // With advanced logging on, the whole trace for this deployment is written to an info file.
      if ( Game.Instance.GameSettings.EnableAdvancedLogging )
        Configuration.WriteToInfoFile( "LogicLog_AIMechanic_CarrierEarlyPopCombination.txt", logStatic_CarrierOrBarracksDeploy.ToString() );

      logStatic_CarrierOrBarracksDeploy.Clear();
      static_CarrierOrBarracksDeploy_InputCounts.Clear();
      // This path always empties the carrier, whatever MaxToDeploy asked for, so the method
      // returns true.
      this.BarracksContainedUnits.Clear();
    }

    // The player receives an alert that uses a different localized text for barracks and for
    // carriers, followed by the count and the planet name.
    if ( this.UnitData.Immutable.Type == ForegroundObjectType.AIBarracks )
      Player.AddGeneralTextAlert( Language.Current.GetValue( "AIBarracksDeployed" ) + actualDeployed.ToString( "#,##0" ) + " - " + Planet.Name );
    else
      Player.AddGeneralTextAlert( Language.Current.GetValue( "AICarrierDeployed" ) + actualDeployed.ToString( "#,##0" ) + " - " + Planet.Name );

    return this.BarracksContainedUnits.Count <= 0;
  }

  public int Health { get { return this.health; } }
  #endregion

#region Movement and collision
  /// <summary>
  /// This overload discards the carrier damage output and returns only the plasma splash damage.
  /// </summary>
  public int SetHealth( int NewHealth, bool CanAngerSelf, bool CanAngerGuardedObject = false, bool DisallowChainEffects = false, ForegroundObject ShipResponsibleForChange = null )
  {
    int ignoredValue;
    return this.SetHealth( NewHealth, CanAngerSelf, CanAngerGuardedObject, DisallowChainEffects, ShipResponsibleForChange, out ignoredValue );
  }
  /// <summary>
  /// Returns the amount of damage done to various friendly units by plasma siege burst.
  /// </summary>
  /// <param name="SpecialCarrierDamageDone">Using the old base damage field for carriers, how much damage have they taken?</param>
  public int SetHealth( int NewHealth, bool CanAngerSelf, bool CanAngerGuardedObject, bool DisallowChainEffects, ForegroundObject ShipResponsibleForChange, out int SpecialCarrierDamageDone )
  {
    // The returned total covers only damage dealt to allied force fields and units by the bounce
    // below. Every early exit returns 0.
    SpecialCarrierDamageDone = 0;
    if ( this.health == NewHealth )
      return 0;

    int plasmaSiegeSplashDamage = 0;
  
    // Checks and side effects in this block apply only to real damage, meaning a lower value that
    // is also below max health. Healing skips straight to clamping.
    if ( NewHealth < health && NewHealth < UnitData.MaxHealth )
    {
      if ( UnitData.Immutable.IsInvincible ) //This is on the main data object, like never meant to despawn
        return 0;
      // Any invincibility or low-priority rule exits here without touching health, so the damage
      // is simply ignored.
      if ( this.GetHasTemporaryInvincibility() )
        return 0;
      // A very low priority target ignores anger-causing damage from non-AI owners' sources and
      // all damage from AI-owned ships.
      if ( this.UnitData.Immutable.VeryLowPriorityTarget && ( ( CanAngerSelf && UnitData.Player.Type != PlayerType.AI ) || ( ShipResponsibleForChange != null && ShipResponsibleForChange.UnitData.Player.Type == PlayerType.AI ) ) ) //so AI vs ai never is in danger, and human can happen to save ai
        return 0;
      if ( this.UnitData.Immutable.VeryLowPriorityTargetToChivalricAI && ShipResponsibleForChange != null && ShipResponsibleForChange.ActionStatus != ActionStatus.MinorFaction && ShipResponsibleForChange.UnitData.Player.AITypeData.DoesNotTargetNonGameWinningIrreplaceables ) //so an AI that doesn't target objective stuff cannot target these unless there is no objective stuff
        return 0;

      // An active exo shield with health left absorbs the full damage amount through its own
      // SetHealth, and this unit's health stays unchanged.
      if ( this.CurrentExoShield != null && this.CurrentExoShield.IsForceFieldOn && this.CurrentExoShield.Health > 0 )
      {
        this.CurrentExoShield.SetHealth( this.CurrentExoShield.Health - ( this.health - NewHealth ), CanAngerSelf, CanAngerGuardedObject, DisallowChainEffects, ShipResponsibleForChange );
        return 0;
      }

      // A carrier's damage goes into stored ships first. Its own health drops to zero only once it
      // is empty, and until then it returns without any change.
      if ( this.UnitData.Immutable.ShipType == ShipType.Carrier )
      {
        if ( this.BarracksContainedUnits != null )
        {
          int inbound = this.health - NewHealth;
          if ( inbound > 0 )
          {
            this.CarrierOnly_PartialDamageDone += inbound;
            SpecialCarrierDamageDone += inbound;
            // Damage accumulates across calls. A ship is popped from the end once the stored
            // damage reaches its effective max health, and any excess carries over to the next
            // ship.
            while ( this.BarracksContainedUnits.Count > 0 && this.CarrierOnly_PartialDamageDone > 0 )
            {
              ForegroundObjectType type = this.BarracksContainedUnits[this.BarracksContainedUnits.Count - 1];
              ForegroundUnitType unitData = this.UnitData.Player.UnitTypes[(int)type];
              if ( unitData == null )
                break; //error case!

              // A global attack bonus above one lowers the damage needed. For example, 1000 health
              // with a bonus of 2 needs only 500.
              int maxHealth = unitData.MaxHealth;
              if ( unitData.Immutable.GlobalAttackBonusAgainstThis > Mat.One )
                maxHealth = ( maxHealth / unitData.Immutable.GlobalAttackBonusAgainstThis ).IntValue;
              if ( maxHealth > this.CarrierOnly_PartialDamageDone )
                break;

              this.CarrierOnly_PartialDamageDone -= maxHealth;

            //check for salvage on death - have to do that manually
            if ( this.GetEligibleForSalvage( ShipResponsibleForChange ) )
              this.CurrentPlanet.CheckForAddingSalvageOnDeath( unitData, ShipResponsibleForChange );

              this.BarracksContainedUnits.RemoveAt( this.BarracksContainedUnits.Count - 1 );
            }
          }
        }
        // This also applies when the carrier has no contents list at all, so such a carrier dies
        // from any damage.
        if ( this.BarracksContainedUnits == null || this.BarracksContainedUnits.Count <= 0 )
          NewHealth = 0;
        else
          return 0;
      }

      // Units with this flag gain build points equal to the damage taken.
      if ( UnitData.Immutable.GainsBuildPointsWhenTakesDamage )
        this.InternalBuildPoints += ( this.health - NewHealth );

      // A hit on an enemy force field spreads damage across allied force fields and self-building
      // force fields that overlap it. Those recursive calls pass DisallowChainEffects as true, so
      // they never re-enter this block or touch the shared static lists.
      if ( UnitData.Immutable.MaxForceFieldRadius > 0 && !DisallowChainEffects && ShipResponsibleForChange != null && this.IsEnemyOf( ShipResponsibleForChange ) && this.CurrentRollup != null )
      {
        int splashDamageFinalValue = 0, splashDamageCountdown = 0;
        if ( ShipResponsibleForChange.UnitData.Immutable.DoesSplashDamageToAllEnemyUnitsUnderHitForcefieldNet )
        {
          // For plasma siege attackers, the splash is one sixteenth of the hit, so 1600 damage
          // gives 100. The first 25 overlapping force fields take it and are recorded.
          splashDamageFinalValue = ( this.health - NewHealth ) >> 4; //must hit a forcefield to cause siege damage
          splashDamageCountdown = 25;
          tempStatic_SplashDamageForcefieldList.Clear();
          tempStatic_SplashDamageTargetList.Clear();
        }
        ZenmevelPoint thisLocation = this.LocationCenter;
        int thisCurrentInternalRadius = this.CurrentForceFieldRadius;
        for ( int i = 0; i < this.CurrentRollup.AlliedForceFields.Count; i++ )
        {
          ForegroundObject ffTest = this.CurrentRollup.AlliedForceFields[i];
          // Two force fields overlap when their centre distance is within the sum of both current
          // radii.
          int colliderRadius = thisCurrentInternalRadius + ffTest.CurrentForceFieldRadius;
          if ( Mat.ApproxDistanceBetweenPointsFast( thisLocation, ffTest.LocationCenter, colliderRadius ) > colliderRadius )
            continue;

          if ( ffTest.Health > 0 )
          {
            // Every overlapping force field loses at least 1 health. The first 25 also take the
            // siege splash.
            int damageToDeal = 1;
            if ( splashDamageCountdown > 0 )
            {
              damageToDeal += splashDamageFinalValue;
              splashDamageCountdown--;
              tempStatic_SplashDamageForcefieldList.Add( ffTest );
            }

            int originalHealth = ffTest.Health;
            ffTest.SetHealth( ffTest.Health - damageToDeal, CanAngerSelf, CanAngerGuardedObject, true, ShipResponsibleForChange );
            int inflictedDamage = originalHealth - ffTest.Health;
            if ( inflictedDamage > 0 )
              plasmaSiegeSplashDamage += inflictedDamage;
            if ( ffTest.Health <= 0 )
              ffTest.Die( DeathCause.SetHealth_PlasmaSiegeBounce, ShipResponsibleForChange );
          }
        }

        // For self-building force fields, only this field's radius is used as the reach, and each
        // one in reach loses 1 health.
        for ( int i = 0; i < this.CurrentRollup.AlliedSelfBuildingUnits.Count; i++ )
        {
          ForegroundObject ffTest = this.CurrentRollup.AlliedSelfBuildingUnits[i];
          if ( ffTest.UnitData.Immutable.MaxForceFieldRadius <= 0 )
            continue;

          int colliderRadius = thisCurrentInternalRadius;
          if ( Mat.ApproxDistanceBetweenPointsFast( thisLocation, ffTest.LocationCenter, colliderRadius ) > colliderRadius )
            continue;

          if ( ffTest.Health > 0 )
          {
            int originalHealth = ffTest.Health;
            ffTest.SetHealth( ffTest.Health - 1, CanAngerSelf, CanAngerGuardedObject, true, ShipResponsibleForChange );
            int inflictedDamage = originalHealth - ffTest.Health;
            if ( inflictedDamage > 0 )
              plasmaSiegeSplashDamage += inflictedDamage;
            if ( ffTest.Health <= 0 )
              ffTest.Die( DeathCause.SetHealth_PlasmaSiegeBounce, ShipResponsibleForChange );
          }
        }

        // Units under the recorded force fields share whatever count of the 25 was left unused. If
        // 25 or more force fields were hit, no count remains and this step is skipped.
        if ( ShipResponsibleForChange.UnitData.Immutable.DoesSplashDamageToAllEnemyUnitsUnderHitForcefieldNet && tempStatic_SplashDamageForcefieldList.Count > 0 && splashDamageCountdown > 0 )
        {
          for ( int i = 0; i < this.CurrentRollup.AlliedUnits.Count; i++ )
          {
            ForegroundObject target = this.CurrentRollup.AlliedUnits[i];
            // A unit qualifies only if a recorded force field protects it. Force fields that were
            // already hit, this unit itself, dead or fading units, units that cannot be
            // auto-targeted, invincible units and immune units are all excluded.
            if ( target.ProtectingForceField == null || !tempStatic_SplashDamageForcefieldList.Contains( target.ProtectingForceField ) )
              continue;
            if ( tempStatic_SplashDamageForcefieldList.Contains( target ) )
              continue;
            if ( target.FGObjectNumber == this.FGObjectNumber )
              continue;
            if ( target.Health < 0 || target.ToBeRemoved || target.FadeInAmount < 255 )
              continue;
            if ( ShipResponsibleForChange.UnitData.Player != null && !target.UnitData.Immutable.GetIsAutoTargetable( ShipResponsibleForChange, ShipResponsibleForChange.UnitData.Player ) )
              continue;

            if ( target.UnitData.Immutable.IsInvincible ) //This is on the main data object, like never meant to despawn
              continue;
            if ( target.GetHasTemporaryInvincibility() )
              continue;
            if ( target.UnitData.Immutable.ImmuneToPlasmaSiegeSplashDamage )
              continue;
            if ( target.UnitData.Immutable.VeryLowPriorityTarget && ShipResponsibleForChange.UnitData.Player != null && ShipResponsibleForChange.UnitData.Player.Type == PlayerType.AI ) //so AI vs ai never is in danger, and human can happen to save ai
              continue;
            if ( target.UnitData.Immutable.VeryLowPriorityTargetToChivalricAI && ShipResponsibleForChange.ActionStatus != ActionStatus.MinorFaction && ShipResponsibleForChange.UnitData.Player.AITypeData.DoesNotTargetNonGameWinningIrreplaceables ) //so an AI that doesn't target objective stuff cannot target these unless there is no objective stuff
              continue;

            tempStatic_SplashDamageTargetList.Add( target );
          }

          if ( tempStatic_SplashDamageTargetList.Count > 0 )
          {
            // The candidates are shuffled with the sim random source, so which units receive the
            // limited splash is chosen the same way on every process.
            Configuration.Randomize( tempStatic_SplashDamageTargetList, Game.Instance.GameRandomSim );
            for ( int i = 0; i < tempStatic_SplashDamageTargetList.Count; i++ )
            {
              ForegroundObject target = tempStatic_SplashDamageTargetList[i];
              if ( target.Health > 0 )
              {
                int originalHealth = target.Health;
                target.SetHealth( target.Health - splashDamageFinalValue, CanAngerSelf, CanAngerGuardedObject, true, ShipResponsibleForChange );
                int inflictedDamage = originalHealth - target.Health;
                if ( inflictedDamage > 0 )
                  plasmaSiegeSplashDamage += inflictedDamage;
                if ( target.Health <= 0 )
                  target.Die( DeathCause.SetHealth_PlasmaSiegeBounce, ShipResponsibleForChange );

                // Only units that still had health use up the countdown.
                splashDamageCountdown--;
                if ( splashDamageCountdown <= 0 )
                  break;
              }
            }
          }

          tempStatic_SplashDamageForcefieldList.Clear();
          tempStatic_SplashDamageTargetList.Clear();
        }
      }

      // Units created in the current game second do not record damage or anger.
      if ( this.ExistedSinceGameSecond < Game.Instance.GameSecond )
      {
        this.LastDamagedGameSecond = Game.Instance.GameSecond;
        
        // AI units become angered only when the responsible ship has Normal status. Other owners
        // become angered whenever CanAngerSelf or CanAngerGuardedObject allows it.
        if ( this.UnitData.Player.Type != PlayerType.AI ||
             ( ShipResponsibleForChange != null && ShipResponsibleForChange.ActionStatus == ActionStatus.Normal)  //likely only true for Player Command Shuttles
           )
        {
          if ( CanAngerSelf )
            this.LastAngeredGameSecond = Game.Instance.GameSecond;
          if ( CanAngerGuardedObject && this.GuardingObject != null )
            this.GuardingObject.LastAngeredGameSecond = Game.Instance.GameSecond;
        }
      }

      // A self-building unit converts the damage into lost stored metal at its per-hit-point rate.
      // It returns before health is stored, so its health stays unchanged.
      if ( IsSelfBuilding )
      {
        this.SetStoredBuildResources( this.StoredBuildMetal - ( health - NewHealth ) * UnitData.BuildMetalLostPerHitPoint, true );
        return plasmaSiegeSplashDamage;
      }

      // A hit on the local player's orbital command station stamps the planet's last-hit second
      // for the UI.
      if ( CurrentPlanet != null && this == CurrentPlanet.OrbitalCommandStation && NewHealth < UnitData.MaxHealth &&
           UnitData.PlayerNumber == Game.Instance.GetLocalPlayerNumber( GetLocalPlayerCallType.WhichPlayerIsThisProcessShowingTheUIFor )
         )
        CurrentPlanet.LastLocalPlayerCommandHitNonSim = Game.Instance.GameSecond;
    }

    // Health is clamped to the range from 0 to MaxHealth. A negative value becomes 0 and does not
    // trigger Die here, which callers handle themselves.
    if ( NewHealth < 0 )
      NewHealth = 0;
    if ( NewHealth > UnitData.MaxHealth )
      NewHealth = UnitData.MaxHealth;
    this.health = NewHealth;
    HealthCalculations();

    return plasmaSiegeSplashDamage;
  }

  /// <summary>
  /// This runs after every stored health change. It refreshes the projected health, flags an AI
  /// refresh and resizes any force field.
  /// </summary>
  private void HealthCalculations()
  {
    RecalculateHealthAfter();
    this.IsAIRefreshNeededNonSim = true;
    if ( this.UnitData.Immutable.MaxForceFieldRadius > 0 )
    {
      // A damaged, shrinking force field scales with health. For example, 500 of 1000 health with
      // a maximum radius of 2000 gives a radius of 1000.
      if ( this.Health == this.UnitData.MaxHealth || UnitData.Immutable.IsNonShrinkingForceField )
        this.CurrentForceFieldRadius = this.UnitData.Immutable.MaxForceFieldRadius;
      else
        this.CurrentForceFieldRadius = ( ( FInt ) this.Health / ( FInt ) this.UnitData.MaxHealth * ( FInt ) this.UnitData.Immutable.MaxForceFieldRadius ).IntValue;
    }
  }

  public int HealthPercentAsInteger
  {
    get
    {
      if ( this.health >= UnitData.MaxHealth )
        return 100;

      // The product is computed as a long so that large health values cannot overflow before the
      // division. For example, 2,500,000 times 100 is beyond the range of an int.
      return ( int ) ( ( this.health * 100L ) / UnitData.MaxHealth );
    }
  }

  /// <summary>
  /// Projects health after the shots already in flight, adjusted by the overkill margin. Carriers
  /// keep their previous values. Engine values update only when engine health is finite and above
  /// zero, which also keeps the division below away from zero.
  /// </summary>
  public void RecalculateHealthAfter()
  {
    if ( UnitData.Immutable.ShipType != ShipType.Carrier )
    {
      // The sniper projection subtracts both sniper and non-sniper incoming damage, while the
      // non-sniper projection subtracts only non-sniper damage.
      this.HealthAfterSniperShots = this.health + this.UnitData.EnemiesWillOverkillBy - this.SniperIncomingShotDamage - this.NonSniperIncomingShotDamage;
      this.HealthAfterNonSniperShots = this.health + this.UnitData.EnemiesWillOverkillBy - this.NonSniperIncomingShotDamage;
    }
    if ( UnitData.EngineHealth < INFINITE_ENGINE_HEALTH && UnitData.EngineHealth > 0 )
    {
      this.EngineHealthAfterShots = UnitData.EngineHealth - this.engineDamage - this.IncomingEngineDamage;
      this.EngineHealthPercentageAfterShots = ( FInt ) this.EngineHealthAfterShots / ( FInt ) UnitData.EngineHealth;
    }
  }

  #endregion

}
