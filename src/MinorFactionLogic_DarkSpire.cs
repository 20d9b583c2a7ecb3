/*
 * Runs the Dark Spire minor faction as a single shared instance. It banks the strength of non-Dark
 * Spire units that die on planets holding a vengeance spawner. Once the bank reaches 200, it
 * spends it on vengeance ships at every planet that has ever triggered a spawn, pricing each ship
 * through GetSpawnCostFor and keeping any overspend as a negative balance.
 * PerformPerGameSecondMainThreadLogic rebuilds the list of spawner planets when it is empty. Every
 * 297 game seconds it also recounts vengeance ships, which sets the ship mix of later spawns, and
 * links and directs them. The serialize and read methods carry the bank, spawn count, trigger
 * planets, per-type death counts and ship count as one comma-separated string.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

public class MinorFactionLogic_DarkSpire
{
    /// <summary>
    /// Spawn prices as multiples of the normal combat ship's strength. A wraith falls through to a
    /// multiplier of one, so if that strength were 10 the costs would be wraith 10, normal 50,
    /// advanced 250 and command 1250.
    /// </summary>
    private const int COST_MULTIPLIER_NORMAL_COMBAT_SHIP = 5;
    private const int COST_MULTIPLIER_ADVANCED_COMBAT_SHIP = 25;
    private const int COST_MULTIPLIER_COMMAND_SHIP = 125;

    /// <summary>
    /// Written first by SerializeStateToStringBuilder; ReadStateFromString reads the trailing ship
    /// count only when this is 2 or more.
    /// </summary>
    private const int CurrentSerializationVersion = 2;
    /// <summary>
    /// The strength bank. It can go below zero after a spawn that cost more than its budget, and
    /// later deaths must pay that debt off before the 200 threshold can be reached again.
    /// </summary>
    FInt AccumulatedDeadStrength = Mat.Zero;
    int NumberOfSpawnsThusFar = 0;
    /// <summary>
    /// Set by the periodic recount and raised by one for each ship spawned, so it also shifts the
    /// type odds partway through a single spawn.
    /// </summary>
    int NumberOfDarkSpireVengeanceShipsLastCheck = 0;
    /// <summary>
    /// Every planet whose deaths have ever crossed the threshold. Contains guards against
    /// duplicates, and only a full clear shrinks the list, so each spawn reaches more planets over
    /// time.
    /// </summary>
    readonly List<int> PlanetIDsThatSpawnsHaveBeenTriggeredFrom = new List<int>();
    /// <summary>
    /// Count of dead units per type since the last spawn; it only feeds the advanced log and is
    /// cleared after each spawn.
    /// </summary>
    readonly ZenmevelSparseLookup<ForegroundObjectType, int> TypesGainedStrengthFromSinceLastTrigger = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

    /// <summary>
    /// Not serialized; the per-second logic rebuilds it from the planets whenever it is empty.
    /// </summary>
    readonly List<int> PlanetIDsThatHaveDarkSpireBasesOnThem = new List<int>();

    /// <summary>
    /// Per-type spawn tallies for the whole trigger and for the current planet, used only by the
    /// log summaries and cleared around each use.
    /// </summary>
    readonly ZenmevelSparseLookup<ForegroundObjectType, int> TypesSpawnedByTrigger = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();
    readonly ZenmevelSparseLookup<ForegroundObjectType, int> TypesSpawnedByTriggerOnThisPlanet = ZenmevelSparseLookup<ForegroundObjectType, int>.Create();

    /// <summary>
    /// Collects one spawn's log text; cleared at the start of each spawn and written to the info
    /// file only when advanced logging is on.
    /// </summary>
    readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();

    /// <summary>
    /// The private constructor makes this field the only instance.
    /// </summary>
    public static MinorFactionLogic_DarkSpire Instance = new MinorFactionLogic_DarkSpire();
    private MinorFactionLogic_DarkSpire()
    {
    }


    /// <summary>
    /// Resets the bank, counters and planet lists. Both spawn-tally lookups are left alone because
    /// the spawn code clears them itself.
    /// </summary>
    public void PerformClearEntireGameLogic()
    {
        AccumulatedDeadStrength = Mat.Zero;
        NumberOfSpawnsThusFar = 0;
        NumberOfDarkSpireVengeanceShipsLastCheck = 0;
        PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Clear();
        this.PlanetIDsThatHaveDarkSpireBasesOnThem.Clear();
        TypesGainedStrengthFromSinceLastTrigger.Clear();
    }
    /// <summary>
    /// Layout: version, raw fixed-point bank, spawn count, planet-ID count then the IDs, pair count
    /// then type/count pairs, then the ship count. For example, one planet 4 and one recorded death
    /// gives "2,raw,n,1,4,1,type,1,ships".
    /// </summary>
    public void SerializeStateToStringBuilder(StringBuilder Builder)
    {
        Builder.Append(CurrentSerializationVersion);

        Builder.Append(",").Append(AccumulatedDeadStrength.RawValue);
        Builder.Append(",").Append(NumberOfSpawnsThusFar);
        Builder.Append(",").Append(PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Count);
        for ( int i = 0; i < PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Count; i++ )
            Builder.Append(",").Append(PlanetIDsThatSpawnsHaveBeenTriggeredFrom[i]);
        Builder.Append(",").Append(TypesGainedStrengthFromSinceLastTrigger.GetPairCount());
        for ( int i = 0; i < TypesGainedStrengthFromSinceLastTrigger.GetPairCount(); i++ )
        {
            Builder.Append(",").Append((int)TypesGainedStrengthFromSinceLastTrigger.GetPairByIndex(i).Key );
            Builder.Append(",").Append(TypesGainedStrengthFromSinceLastTrigger.GetPairByIndex(i).Value );
        }

        Builder.Append(",").Append(NumberOfDarkSpireVengeanceShipsLastCheck);
    }


    /// <summary>
    /// Fields must be read in the exact order they were written, advancing index once per value.
    /// The lists are appended to, not cleared, so they should be emptied first through
    /// PerformClearEntireGameLogic.
    /// </summary>
    public void ReadStateFromString(string SerializedString)
    {
        string[] splitString = SerializedString.Split(ZenmevelSerializationUtility.CommaAsArray);
        int version = Convert.ToInt32(splitString[0]);
        int index = 1;

        // Only the raw fixed-point value is restored, matching the RawValue written by the
        // serializer.
        AccumulatedDeadStrength.RawValue = Convert.ToInt64(splitString[index++]);
        NumberOfSpawnsThusFar = Convert.ToInt32(splitString[index++]);
        int count = Convert.ToInt32(splitString[index++]);
        for (int i = 0; i < count; i++)
            PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Add(Convert.ToInt32(splitString[index++]));
        count = Convert.ToInt32(splitString[index++]);
        for (int i = 0; i < count; i++)
        {
            TypesGainedStrengthFromSinceLastTrigger.SetItemForKey((ForegroundObjectType)Convert.ToInt32(splitString[index++]), Convert.ToInt32(splitString[index++]));
        }

        // Strings of version 1 end before this field, so the count keeps its current value when
        // loading them.
        if ( version >= 2 )
            NumberOfDarkSpireVengeanceShipsLastCheck = Convert.ToInt32(splitString[index++]);
    }

    /// <summary>
    /// Static scratch lists reused for every planet; they are cleared both before and after each
    /// planet so no ship carries over to the next.
    /// </summary>
    private static readonly List<ForegroundObject> tempStatic_CommandShips = new List<ForegroundObject>();
    private static readonly List<ForegroundObject> tempStatic_NonCommandShips = new List<ForegroundObject>();
    /// <summary>
    /// Runs once per game second. It does nothing unless the Ancient Shadows expansion is on and
    /// the Dark Spire intensity option is above zero.
    /// </summary>
    public void PerformPerGameSecondMainThreadLogic()
    {
        if ( !Game.Instance.Options.EnabledExpansions[(int)Expansion.AncientShadows] ) return; //without this you will have a Dark Spire presence in the early age even without the expansion.
        if ( Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.DarkSpire ] <= 0 ) return;

        // Scans for planets holding a vengeance spawner only while the list is empty, which covers
        // a new game and a load, since the list is not saved.
        if ( this.PlanetIDsThatHaveDarkSpireBasesOnThem.Count <= 0 )
        {
            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet planet = Game.Instance.planets[i];
                if ( planet.IsObstacle )
                    continue;

                if ( PlanetIDsThatHaveDarkSpireBasesOnThem.Contains( planet.PlanetNumber ) )
                    continue;
                if ( planet.GetCountOfType( ForegroundObjectType.DarkSpireVengeanceSpawner ) <= 0 )
                    continue;

                PlanetIDsThatHaveDarkSpireBasesOnThem.Add( planet.PlanetNumber );
            }
        }


        // Fires when GameSecond mod 297 equals 29, so at seconds 29, 326, 623 and so on.
        int spawnInterval = 297;
        int offset = 29;
        if ( Game.Instance.GameSecond % spawnInterval == offset )
        {
            // Rebuilt from scratch by counting the listed Dark Spire types among each planet's
            // units.
            this.NumberOfDarkSpireVengeanceShipsLastCheck = 0;

            for ( int i = 0; i < Game.Instance.planets.Count; i++ )
            {
                Planet planet = Game.Instance.planets[i];
                if ( planet.IsObstacle )
                    continue;

                tempStatic_CommandShips.Clear();
                tempStatic_NonCommandShips.Clear();

                // Command ships are gathered whether or not they are coordinated. Other vengeance
                // types are collected only when they have no coordinator yet.
                for ( int j = 0; j < planet.FgPlayerUnits.Count; j++ )
                {
                    ForegroundObject fg = planet.FgPlayerUnits[j];
                    switch ( fg.UnitData.Immutable.Type )
                    {
                        case ForegroundObjectType.DarkSpireWraith:
                        case ForegroundObjectType.VengeanceDarkSpireNormalCombatShip:
                        case ForegroundObjectType.VengeanceDarkSpireAdvancedCombatShip:
                            NumberOfDarkSpireVengeanceShipsLastCheck++;
                            if ( fg.CoordinatingShip == null )
                                tempStatic_NonCommandShips.Add( fg );
                            break;
                        case ForegroundObjectType.VengeanceDarkSpireCommandShip:
                            NumberOfDarkSpireVengeanceShipsLastCheck++;
                            tempStatic_CommandShips.Add( fg );
                            break;
                    }
                }

                // Spreads the free ships round-robin over the planet's command ships. With five
                // free ships and two command ships, they go to command ships 0, 1, 0, 1, 0.
                if ( tempStatic_NonCommandShips.Count > 0 && tempStatic_CommandShips.Count > 0 )
                {
                    int index = 0;
                    for ( int j = 0; j < tempStatic_NonCommandShips.Count; j++ )
                    {
                        ForegroundObject fg = tempStatic_NonCommandShips[j];
                        fg.AssignToCoordinator( tempStatic_CommandShips[index] );
                        index++;
                        if ( index >= tempStatic_CommandShips.Count )
                            index = 0;
                    }
                }

                if ( tempStatic_CommandShips.Count > 0 )
                {
                    for ( int j = 0; j < tempStatic_CommandShips.Count; j++ )
                    {
                        ForegroundObject fg = tempStatic_CommandShips[j];
                        // Command ships that already have a galaxy-wide chase target keep it.
                        if ( fg.TargetOfGalaxyWideChase != null ) continue;

                        // The object number splits idle command ships into thirds: remainder 0
                        // hunts a human command station, remainder 1 an AI guard post, and
                        // remainder 2 does nothing here.
                        switch ( fg.FGObjectNumber % 3 )
                        {
                            case 0:
                                {
                                    fg.TryToFindHumanCommandStationToChase();
                                }
                                break;
                            case 1:
                                {
                                    fg.TryToFindAIGuardPostToChase();
                                }
                                break;
                            case 2:
                                break;
                            default:
                                break;
                        }

                    }
                }


                tempStatic_CommandShips.Clear();
                tempStatic_NonCommandShips.Clear();
            }
        }
    }

    public void CheckForAlertsToAdd( List<IncomingWaveInfo> AlertList )
    {
    }
    /// <summary>
    /// Called for each unit death; it returns early for a null planet, planets without a spawner,
    /// and Dark Spire units.
    /// </summary>
    public void ProcessDeathOfUnitOn( ForegroundObject Unit, Planet Planet )
    {
        if ( Planet == null ) return;

        if ( !this.PlanetIDsThatHaveDarkSpireBasesOnThem.Contains( Planet.PlanetNumber ) ) return;
        if ( Unit.UnitData.Immutable.SplinterFactionType == SplinterFactionType.DarkSpire ) return;

        // The per-type count starts from whatever GetItemForKey gives for an unseen type and is
        // only used in the log.
        this.TypesGainedStrengthFromSinceLastTrigger.SetItemForKey( Unit.UnitData.Immutable.Type, this.TypesGainedStrengthFromSinceLastTrigger.GetItemForKey( Unit.UnitData.Immutable.Type ) + 1 );

        FInt strength = Unit.UnitData.Strength;
        // Units on a galaxy-wide chase add a tenth of their strength, so a chasing unit of
        // strength 50 adds 5.
        if ( Unit.TargetOfGalaxyWideChase != null ) strength /= (FInt)10;
        this.AccumulatedDeadStrength += strength;

        FInt threshold = (FInt)200;

        // The bank is compared against 200 after each death. When it passes, all of it is spent
        // here and the spending planets are chosen.
        if ( this.AccumulatedDeadStrength >= threshold )
        {
            loggingBuffer.Clear();
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            {
                loggingBuffer.Add( "AccumulatedDeadStrength has reached " ).Add( this.AccumulatedDeadStrength.ReadableString ).Add( ", exceeding spawn threshold of " ).Add( threshold.ReadableString ).Add( ", contributing deaths since last spawn:").Add( Environment.NewLine );
                int countTotal = 0;
                FInt strengthTotal = Mat.Zero;
                FInt thisStrengthTotal = Mat.Zero;
                for ( int i = 0; i < TypesGainedStrengthFromSinceLastTrigger.GetPairCount(); i++ )
                {
                    var pair = TypesGainedStrengthFromSinceLastTrigger.GetPairByIndex(i);
                    countTotal += pair.Value;

                    FInt oneStrength = DatabaseContent.UnitTypes[(int)pair.Key].Strength;
                    thisStrengthTotal = pair.Value * oneStrength;
                    strengthTotal += thisStrengthTotal;

                    loggingBuffer.Add( pair.Value ).Add( " " ).Add( pair.Key.ToString() ).Add( " @ " ).Add( oneStrength.ReadableString ).Add( " each, so total for line = " ).Add( thisStrengthTotal.ReadableString ).Add( Environment.NewLine );
                }
                loggingBuffer.Add( "Dark Spire spawn response:" ).Add( Environment.NewLine );
            }
            // The planet whose death crossed the threshold joins the spawn list before the loop,
            // so it always receives ships this time.
            if ( !this.PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Contains( Planet.PlanetNumber ) )
                this.PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Add( Planet.PlanetNumber );


            this.TypesSpawnedByTrigger.Clear();
            FInt totalAmountSpentOnSpawning = Mat.Zero;
            FInt totalAmountRefundedFromOverspending = Mat.Zero;

            // Every planet that has ever triggered gets its own budget from the same bank, so the
            // total spent grows with the number of such planets.
            for ( int i = 0; i < this.PlanetIDsThatSpawnsHaveBeenTriggeredFrom.Count; i++ )
            {
                // The stored PlanetNumber is used directly as an index into Game.Instance.planets.
                Planet planetToSpawnAt = Game.Instance.planets[this.PlanetIDsThatSpawnsHaveBeenTriggeredFrom[i]];
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    loggingBuffer.Add( "Spawning on planet " ).Add( planetToSpawnAt.Name ).Add( Environment.NewLine );

                // Budget trace: with a bank of 200 and intensity 3, the triggering planet gets
                // 200/40 × 2 × 3 = 30 and each other listed planet gets 15.
                FInt baseStrengthForPlanet = this.AccumulatedDeadStrength / (FInt)40;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    loggingBuffer.Add( "baseStrengthForPlanet = this.AccumulatedDeadStrength / (FInt)40 = " ).Add( baseStrengthForPlanet.ReadableString ).Add( Environment.NewLine );

                FInt isPlanetCausingSpawnMultiplier = Mat.One;
                if ( planetToSpawnAt == Planet )
                    isPlanetCausingSpawnMultiplier += Mat.One;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    loggingBuffer.Add( "isPlanetCausingSpawnMultiplier = (2 if the same planet as triggered this spawn, 1 otherwise) = " ).Add( isPlanetCausingSpawnMultiplier.ReadableString ).Add( Environment.NewLine );

                FInt factionIntensityMultiplier = (FInt)Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.DarkSpire ];
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    loggingBuffer.Add( "factionIntensityMultiplier = " ).Add( factionIntensityMultiplier.ReadableString ).Add( Environment.NewLine );

                FInt strengthForPlanet = baseStrengthForPlanet * isPlanetCausingSpawnMultiplier * factionIntensityMultiplier;
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                    loggingBuffer.Add( "strengthForPlanet = baseStrengthForPlanet * isPlanetCausingSpawnMultiplier * factionIntensityMultiplier = " ).Add( strengthForPlanet.ReadableString ).Add( Environment.NewLine );

                // The full budget is added to the spent total, and each ship's cost is added to
                // the refund total. Their difference after the loop is the new bank.
                totalAmountSpentOnSpawning += strengthForPlanet;

                this.TypesSpawnedByTriggerOnThisPlanet.Clear();
                int failsafe = 1000;
                // Keeps buying until the budget is zero or below, so the last ship can push it
                // negative. The failsafe caps each planet at 1000 ships.
                while ( strengthForPlanet > Mat.Zero && failsafe > 0 )
                {
                    failsafe--;

                    int rand = Game.Instance.GameRandomSim.Next(0,100);
                    ForegroundObjectType type;

                    // Percent thresholds by current ship count. Below 100 ships, a roll of 0–1
                    // gives a command ship, 2–6 advanced, 7–16 normal and 17–99 a wraith. From
                    // 1000 ships on, normal ships fill the rest of the range and wraiths stop
                    // appearing; from 5000 on, only command and advanced ships remain.
                    int totalCompensatedForAIEndgameComps = NumberOfDarkSpireVengeanceShipsLastCheck;
                    int command;
                    int advanced;
                    int normal;
                    if ( totalCompensatedForAIEndgameComps < 100 )
                    {
                        command = 2;
                        advanced = 5;
                        normal = 10;
                    }
                    else if ( totalCompensatedForAIEndgameComps < 500 )
                    {
                        command = 4;
                        advanced = 10;
                        normal = 20;
                    }
                    else if ( totalCompensatedForAIEndgameComps < 1000 )
                    {
                        command = 8;
                        advanced = 20;
                        normal = 40;
                    }
                    else if ( totalCompensatedForAIEndgameComps < 5000 )
                    {
                        command = 16;
                        advanced = 40;
                        normal = 100 - command - advanced;
                    }
                    else if ( totalCompensatedForAIEndgameComps < 10000 )
                    {
                        command = 32;
                        advanced = 100 - command;
                        normal = 0;
                    }
                    else
                    {
                        command = 64;
                        advanced = 100 - command;
                        normal = 0;
                    }
                    
                    // rand is in 0–99, and each branch tests a running sum of the tier's
                    // percentages.
                    if ( rand < command )
                        type = ForegroundObjectType.VengeanceDarkSpireCommandShip;
                    else if ( rand < command + advanced )
                        type = ForegroundObjectType.VengeanceDarkSpireAdvancedCombatShip;
                    else if ( rand < command + advanced + normal )
                        type = ForegroundObjectType.VengeanceDarkSpireNormalCombatShip;
                    else
                        type = ForegroundObjectType.DarkSpireWraith;

                    ForegroundUnitType unitType = DatabaseContent.UnitTypes[(int)type];
                    // Random position at a distance of 1000–49999 from the planet's origin and an
                    // angle of 0–359.
                    ZenmevelPoint spawnAt = Mat.GetPointFromCircleCenter( ZenmevelPoint.ZeroZeroInstance, (FInt)Game.Instance.GameRandomSim.Next( 1000, 50000 ), (FInt)Game.Instance.GameRandomSim.Next( 0, 360 ) );
                    // The random draws above happen on every instance, but only the non-sim host
                    // sends the AIBuyShip command that creates the ship.
                    if ( Game.Instance.IsGameHostNonSim )
                    {
                        GameCommand command2 = GameCommand.Create( GameCommandType.AIBuyShip, false );
                        command2.Fill( -1, (int)type, 0, planetToSpawnAt.PlanetNumber, spawnAt.X, spawnAt.Y, -97 );
                        Game.Instance.RequestGameCommand( command2 );
                    }

                    // Raising the count here lets a large spawn climb into richer tiers for its
                    // remaining ships.
                    NumberOfDarkSpireVengeanceShipsLastCheck++;

                    // The cost is taken from the budget and added to the refund total in the same
                    // step, so the two totals track each other.
                    strengthForPlanet -= this.GetSpawnCostFor( type );
                    totalAmountRefundedFromOverspending += this.GetSpawnCostFor( type );

                    this.TypesSpawnedByTriggerOnThisPlanet.SetItemForKey( type, this.TypesSpawnedByTriggerOnThisPlanet.GetItemForKey( type ) + 1 );
                    this.TypesSpawnedByTrigger.SetItemForKey( type, this.TypesSpawnedByTrigger.GetItemForKey( type ) + 1 );
                }

                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                {
                    loggingBuffer.Add( "This-Planet Spawn Summary: " ).Add( Environment.NewLine );
                    int countTotal = 0;
                    FInt strengthTotal = Mat.Zero;
                    FInt thisStrengthTotal = Mat.Zero;
                    for ( int j = 0; j < this.TypesSpawnedByTriggerOnThisPlanet.GetPairCount(); j++ )
                    {
                        var pair = this.TypesSpawnedByTriggerOnThisPlanet.GetPairByIndex( j );
                        countTotal += pair.Value;

                        FInt oneStrength = this.GetSpawnCostFor( pair.Key );
                        thisStrengthTotal = pair.Value * oneStrength;
                        strengthTotal += thisStrengthTotal;

                        loggingBuffer.Add( pair.Value ).Add( " " ).Add( pair.Key.ToString() ).Add( " @ " ).Add( oneStrength.ReadableString ).Add( " each, so total for line = " ).Add( thisStrengthTotal.ReadableString ).Add( Environment.NewLine );
                    }
                    loggingBuffer.Add( "Planet total: " ).Add( countTotal ).Add( " ships, " ).Add( strengthTotal.ReadableString ).Add( " strength "  ).Add( Environment.NewLine );
                }
                this.TypesSpawnedByTriggerOnThisPlanet.Clear();
            }

            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
            {
                loggingBuffer.Add( "All-Planets Spawn Summary: ").Add( Environment.NewLine );
                int countTotal = 0;
                FInt strengthTotal = Mat.Zero;
                FInt thisStrengthTotal = Mat.Zero;
                for ( int i = 0; i < this.TypesSpawnedByTrigger.GetPairCount(); i++ )
                {
                    var pair = this.TypesSpawnedByTrigger.GetPairByIndex(i);
                    countTotal += pair.Value;

                    FInt oneStrength = this.GetSpawnCostFor( pair.Key );
                    thisStrengthTotal = pair.Value * oneStrength;
                    strengthTotal += thisStrengthTotal;

                    loggingBuffer.Add( pair.Value ).Add( " " ).Add( pair.Key.ToString() ).Add( " @ " ).Add( oneStrength.ReadableString ).Add( " each, so total for line = " ).Add( thisStrengthTotal.ReadableString ).Add( Environment.NewLine );
                }
                loggingBuffer.Add( "Grand total: " ).Add( countTotal ).Add( " ships, " ).Add( strengthTotal.ReadableString ).Add( " strength " ).Add( Environment.NewLine );
            }

            //Any overspending is carried over as a debt against the accumulated total
            AccumulatedDeadStrength = totalAmountSpentOnSpawning - totalAmountRefundedFromOverspending;
            // After a normal loop, spending meets or exceeds the budget and the result is zero or
            // a debt. A positive remainder, which can follow a failsafe stop, is dropped rather
            // than kept.
            if ( AccumulatedDeadStrength > Mat.Zero )
                AccumulatedDeadStrength = Mat.Zero;
            else
            {
                if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                {
                    loggingBuffer.Add( "Now in debt, balance: " ).Add( AccumulatedDeadStrength.ReadableString ).Add( Environment.NewLine );
                }
            }
            this.TypesGainedStrengthFromSinceLastTrigger.Clear();
            this.TypesSpawnedByTrigger.Clear();
            // Counted and saved, but not read anywhere here.
            this.NumberOfSpawnsThusFar++;
            if ( Game.Instance.GameSettings.EnableAdvancedLogging )
                Configuration.WriteToInfoFile( "LogicLog_MinorFaction_DarkSpire.txt", "During on-death Dark Spire logic check, faction intensity set at " + Game.Instance.Options.AIMinorFactions[ (int)AIMinorFaction.DarkSpire ] + "; Game Time: " + Configuration.ToTimespanString( Game.Instance.GameSecond ) + Environment.NewLine + loggingBuffer.ToString() );
        }
    }

    /// <summary>
    /// Every price is based on the normal combat ship's database strength, whatever the spawn type.
    /// Unlisted types, including wraiths, cost exactly that base.
    /// </summary>
    private FInt GetSpawnCostFor(ForegroundObjectType SpawnType)
    {
        FInt strength = DatabaseContent.UnitTypes[(int)ForegroundObjectType.VengeanceDarkSpireNormalCombatShip].Strength;
        switch ( SpawnType )
        {
            case ForegroundObjectType.VengeanceDarkSpireNormalCombatShip:
                strength *= COST_MULTIPLIER_NORMAL_COMBAT_SHIP;
                break;
            case ForegroundObjectType.VengeanceDarkSpireAdvancedCombatShip:
                strength *= COST_MULTIPLIER_ADVANCED_COMBAT_SHIP;
                break;
            case ForegroundObjectType.VengeanceDarkSpireCommandShip:
                strength *= COST_MULTIPLIER_COMMAND_SHIP;
                break;
        }

        return strength;
    }
}
