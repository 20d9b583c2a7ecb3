/*
 * Queues AI ship purchases that place new units at a chosen planet and an offset point, and resets
 * or rolls over per-player metal tallies used around construction events. Each spawn method picks
 * or receives a target planet, works out an offset point from the origin, and sends an AIBuyShip
 * game command through Game.Instance.RequestGameCommand. Random choices come from
 * Game.Instance.GameRandomSim and are drawn before the host check, so the sequence advances on
 * every instance while only the non-sim host sends commands. The two construction-event methods
 * share one guard: they do nothing for a non-AI player that has not yet had a resource event.
 */
using System;
using System.Collections.Generic;

public partial class Player
{
    /// <summary>
    /// Collects candidate planets for the given stance, then requests SpawnCount ships of
    /// TypeToSpawn owned by PlayerNumberToSpawnUnder, all at one shared point, and resets
    /// RoamingEnclaveCounter only when at least one candidate existed.
    /// </summary>
    private void Helper_SpawnRoamingEnclave(MinorFactionStance MinorFactionStance, ForegroundObjectType TypeToSpawn, int PlayerNumberToSpawnUnder )
    {

        // Reuses a list field and clears it first so entries left from an earlier call are not
        // counted.
        List<Planet> PossibleSpawnPlanets = CheckForRoamingEnclaveSpawn_PossibleSpawnPlanets;
        PossibleSpawnPlanets.Clear();
        Planet p = null;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            p = Game.Instance.planets[i];

            if (p.IsObstacle || p.IsOffroad )
                continue; //skip capheuses

            // A planet qualifies when its controlling player is 8 or higher and at least one
            // linked planet is controlled below 8. For example, a planet held by 9 next to one
            // held by 2 qualifies, but one whose neighbours are all 8 or higher does not.
            if ( MinorFactionStance == MinorFactionStance.EnemyToAll )
            {
                if (p.ControllingPlayer >= 8)
                {
                    foreach (Planet Adj in p.LinkedPlanets)
                    {
                        if (Adj.ControllingPlayer < 8)
                        {
                            PossibleSpawnPlanets.Add(p);
                            break;
                        }
                    }
                }
            }
            else if ( MinorFactionStance == MinorFactionStance.AIAlly )
            {
                if (p.ControllingPlayer >= 8)
                    PossibleSpawnPlanets.Add(p);
            }
            else if ( MinorFactionStance == MinorFactionStance.PlayerAlly )
            {
                // Only planets holding a home-type orbital command station qualify; any other
                // stance value adds no candidates, so nothing spawns.
                if (p.OrbitalCommandStation != null && p.OrbitalCommandStation.UnitData.Immutable.Type == ForegroundObjectType.OrbitalCommandStationHome)
                    PossibleSpawnPlanets.Add(p);
            }

        }

        // With no candidates, no ships spawn and RoamingEnclaveCounter keeps its value.
        if ( PossibleSpawnPlanets.Count > 0 )
        {
            // Integer division gives one ship below level 75; level 150 gives 1 + 2 = 3 ships.
            int SpawnCount = 1 + this.AIProgressionLevelEffective / 75;

            //keep them in same place to spawn together
            ZenmevelPoint RandomPlace = Mat.GetRandomPointFromCircleCenter(Game.Instance.GameRandomSim, ZenmevelPoint.ZeroZeroInstance, 50000, 70000, false);
            for ( int i = 0; i < SpawnCount; i++ )
            {
                Planet p2;
                // With a single candidate no random number is drawn. Otherwise each ship picks its
                // planet separately, so ships can land at different planets while sharing the same
                // point.
                if (PossibleSpawnPlanets.Count == 1)
                    p2 = PossibleSpawnPlanets[0];
                else
                    p2 = PossibleSpawnPlanets[Game.Instance.GameRandomSim.Next(0, PossibleSpawnPlanets.Count)];
                if ( Game.Instance.IsGameHostNonSim )
                {
                    GameCommand Command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                    // The array carries the type, the owning player number, the chosen planet's
                    // number and the shared point's X and Y. Its other entries match the fixed
                    // values used by every spawn method here.
                    Command.Fill(new object[] { -1, (int)TypeToSpawn, PlayerNumberToSpawnUnder, p2.PlanetNumber, RandomPlace.X, RandomPlace.Y, -97 });
                    Game.Instance.RequestGameCommand( Command );
                }
            }
            PossibleSpawnPlanets.Clear();
            this.RoamingEnclaveCounter = 0;
        }

    }
    #region RaiderMarauderResistance Spawning
    /// <summary>
    /// Early returns leave PointsToSpend untouched. Otherwise each ship costs one point and the
    /// count is capped by the points left: DesiredNumber 5 with 3 points spawns 3 and leaves 0.
    /// </summary>
    public void SpawnMarauders(Planet TargetPlanet, ref int PointsToSpend, int DesiredNumber, int DeepSpaceDistanceUsed)
    {
        Buy B = this.AIBuyCategoriesBase[56];
        if (B.SubTypes.Count == 0)
            return;
        if (TargetPlanet == null)
            return;
        int Count = DesiredNumber;
        if (Count > PointsToSpend)
            Count = PointsToSpend;
        PointsToSpend -= Count;


        // The point lies DeepSpaceDistanceUsed from the origin at a whole-degree random angle, and
        // every ship in this call uses it. A distance of 10000 at 90 degrees gives about (0,
        // 10000), since IntValue truncates.
        FInt Angle = Mat.DegreesToRadiansF(Game.Instance.GameRandomSim.Next(0, 360));

        ZenmevelPoint point = ZenmevelPoint.Create(0, 0);
        point.Y += (DeepSpaceDistanceUsed * Mat.Sin(Angle)).IntValue;

        point.X += (DeepSpaceDistanceUsed * Mat.Cos(Angle)).IntValue;


        for ( int j = 0; j < Count; j++ )
        {
            // Each ship draws its own random subtype from buy category 56.
            ForegroundObjectType O = B.SubTypes[Game.Instance.GameRandomSim.Next(0, B.SubTypes.Count)];
            if ( Game.Instance.IsGameHostNonSim )
            {
                GameCommand Command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                Command.Fill(new object[] { -1, (int)O, 0, TargetPlanet.PlanetNumber, point.X, point.Y, -97 });

                Game.Instance.RequestGameCommand( Command );
            }
        }
    }

    /// <summary>
    /// Works the same way as SpawnMarauders, but uses buy category 57 and cycles through its
    /// subtypes instead of drawing them at random.
    /// </summary>
    public void SpawnResistanceFighters(Planet TargetPlanet, ref int PointsToSpend, int DesiredNumber, int DeepSpaceDistanceUsed)
    {
        Buy B = this.AIBuyCategoriesBase[57];
        if (B.SubTypes.Count == 0)
            return;
        if (TargetPlanet == null)
            return;
        int Count = DesiredNumber;
        if ( Count > PointsToSpend )
            Count = PointsToSpend;
        PointsToSpend -= Count;


        FInt Angle = Mat.DegreesToRadiansF(Game.Instance.GameRandomSim.Next(0, 360));

        ZenmevelPoint point = ZenmevelPoint.Create(0, 0);
        point.Y += (DeepSpaceDistanceUsed * Mat.Sin(Angle)).IntValue;

        point.X += (DeepSpaceDistanceUsed * Mat.Cos(Angle)).IntValue;


        for (int j = 0; j < Count; j++ )
        {
            // Round-robin choice: with 3 subtypes and Count 5 the indices are 0, 1, 2, 0, 1, and
            // no random draw is made per ship.
            ForegroundObjectType O = B.SubTypes[j % B.SubTypes.Count];
            if ( Game.Instance.IsGameHostNonSim )
            {
                GameCommand Command = GameCommand.Create( GameCommandType.AIBuyShip, false );
                Command.Fill(new object[] { -1, (int)O, 0, TargetPlanet.PlanetNumber, point.X, point.Y, -97 });

                Game.Instance.RequestGameCommand( Command );
            }
        }
    }
    #endregion

    public void SpawnMiningGolem(Planet TargetPlanet)
    {
        // The timestamp is set before any check, so it updates even when the spawn is skipped.
        LastMiningGolemGameSecond = Game.Instance.GameSecond;

        if ( !Game.Instance.Options.EnabledExpansions[1] )
            return;
        int PlanetCount = 0;
        Planet p;
        for ( int i = 0; i < Game.Instance.planets.Count; i++ )
        {
            p = Game.Instance.planets[i];
            if ( p.IsObstacle || p.IsOffroad ) continue;
            PlanetCount++;
        }
        // Only planets that are neither obstacles nor offroad count, and at least 30 are needed.
        if ( PlanetCount < 30 ) return;

        // The distance falls between 26666 and 80000. The resulting point is offset from the
        // origin and sent alongside TargetPlanet's number.
        int DistanceFromTarget = Game.Instance.GameRandomSim.Next( 26666, 80000 );
        FInt Angle = Mat.DegreesToRadiansF(Game.Instance.GameRandomSim.Next(0, 360));
        ZenmevelPoint point = ZenmevelPoint.Create(0, 0);
        point.Y += (DistanceFromTarget * Mat.Sin(Angle)).IntValue;
        point.X += (DistanceFromTarget * Mat.Cos(Angle)).IntValue;
        if ( Game.Instance.IsGameHostNonSim )
        {
            GameCommand Command = GameCommand.Create( GameCommandType.AIBuyShip, false );
            // The type and owner are fixed values here, not parameters.
            Command.Fill(new object[] { -1, 562, 8, TargetPlanet.PlanetNumber, point.X, point.Y, -97 });
            Game.Instance.RequestGameCommand( Command );
        }
    }
    /// <summary>
    /// Follows the same pattern as SpawnMiningGolem but has no expansion check, uses a shorter
    /// distance range, and spawns a fixed type under player 0.
    /// </summary>
    public void SpawnRebelColony(Planet TargetPlanet)
    {
        LastRebelColonyGameSecond = Game.Instance.GameSecond;

        int PlanetCount = 0;
        Planet p;
        for (int i = 0; i < Game.Instance.planets.Count; i++)
        {
            p = Game.Instance.planets[i];
            if (p.IsObstacle || p.IsOffroad) continue;
            PlanetCount++;
        }
        if (PlanetCount < 30) return;

        //100 - 40000

        int DistanceFromTarget = Game.Instance.GameRandomSim.Next(100, 40000);
        FInt Angle = Mat.DegreesToRadiansF(Game.Instance.GameRandomSim.Next(0, 360));
        ZenmevelPoint point = ZenmevelPoint.Create(0, 0);
        point.Y += (DistanceFromTarget * Mat.Sin(Angle)).IntValue;
        point.X += (DistanceFromTarget * Mat.Cos(Angle)).IntValue;
        if (Game.Instance.IsGameHostNonSim)
        {
            GameCommand Command = GameCommand.Create(GameCommandType.AIBuyShip, false);
            Command.Fill(new object[] { -1, 566, 0, TargetPlanet.PlanetNumber, point.X, point.Y, -97 });
            Game.Instance.RequestGameCommand(Command);
        }
    }






    /// <summary>
    /// AI players always pass the guard. This resets PerSecondMetalGathered on repairers,
    /// self-builders and human build queues, plus the assisting objects of the last two; repairers'
    /// assisting objects are not touched.
    /// </summary>
    public void PreCompileConstructionEventData()
    {
        if ( !this.HasHadResourceEvent && this.Type != PlayerType.AI )
            return; //no point in doing this until we've actually hit the first one


        ForegroundObject ShipTypeData;
        for (int i = 0; i < Repairers.Count; i++)
        {
            ShipTypeData = Repairers[i];
            ShipTypeData.PerSecondMetalGathered = Mat.Zero;
        }
        for (int i = 0; i < SelfBuilders.Count; i++)
        {
            ShipTypeData = SelfBuilders[i];
            ShipTypeData.PerSecondMetalGathered = Mat.Zero;


            if ( ShipTypeData.AssistingObjects != null )
                for ( int j = 0; j < ShipTypeData.AssistingObjects.Count; j++ )
                    ShipTypeData.AssistingObjects[j].PerSecondMetalGathered = Mat.Zero;
        }
        for (int i = 0; i < HumanBuildQueues.Count; i++)
        {
            ShipTypeData = HumanBuildQueues[i];
            ShipTypeData.PerSecondMetalGathered = Mat.Zero;
            if ( ShipTypeData.AssistingObjects != null )
                for ( int j = 0; j < ShipTypeData.AssistingObjects.Count; j++ )
                    ShipTypeData.AssistingObjects[j].PerSecondMetalGathered = Mat.Zero;
        }
    }
    /// <summary>
    /// AI players pass the guard but do nothing further. For other players, the current metal-out
    /// tally becomes the last one and is zeroed.
    /// </summary>
    public void PostCompileConstructionEventData()
    {
        if (!this.HasHadResourceEvent && this.Type != PlayerType.AI)
            return;

        if ( this.Type != PlayerType.AI )
        {
            // The rollover happens at most once per game second: of several calls in second 12,
            // only the first rolls over, and the next happens once GameSecond reaches 13.
            if ( LastConstructionEventGameSecond < Game.Instance.GameSecond )
            {
                LastConstructionEventGameSecond = Game.Instance.GameSecond;
                //only then should we do the switcharoo
                LastActualMetalOutPerEvent = CurrentActualMetalOutPerEvent;
                CurrentActualMetalOutPerEvent = Mat.Zero;
            }
        }
        
    }

}
